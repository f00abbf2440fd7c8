/*
 * Registers PF_HALF, which returns one phase's fundamental power factor from the a-phase fields of
 * a half-period Calc3PhaseVector run.
 */
namespace MelviRix.Math
{
	public class PF_HALF : Function
	{
		public PF_HALF()
		{
			this.OrderNo = 35;
			this.Name = "PF_HALF";
			this.InterfaceDesc = "PF_HALF(U1,I1,REF,ACR)";
			this.Description = "计算半周期的单项基波功率因数";
			this.Category = "POWER Half";

			PowerCalculator.Make1PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			Context.Calculator.AddFunction("PF_HALF", (double U1, double I1, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, false, out r);
				var P = (r.Uacos * r.Iacos + r.Uasin * r.Iasin) * 3 / 2;
				var Q = (r.Uacos * r.Iasin - r.Uasin * r.Iacos) * 3 / 2;
				var S = System.Math.Sqrt(P * P + Q * Q);
				// The 3/2 factors cancel between P and S. For example, U (10,0) and I (4,3) give
				// 40·1.5 over 50·1.5, which is 0.8.
				return P / S;
			});
		}
	}
}

namespace MelviRix.Math
{

	/// <summary>
	/// Registers IQ_HALF, which returns the part of one phase's fundamental current at right angles
	/// to its voltage. It uses only the a-phase fields of a half-period Calc3PhaseVector run.
	/// </summary>
	public class IQ_HALF : Function
	{
		public IQ_HALF()
		{
			this.OrderNo = 34;
			this.Name = "IQ_HALF";
			this.InterfaceDesc = "IQ_HALF(U1,I1,REF,ACR)";
			this.Description = "计算半周期的单项基波无功电流";
			this.Category = "POWER Half";

			PowerCalculator.Make1PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("IQ_HALF", (double U1, double I1, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, false, out r);
				// The reactive cross product of the one phase, scaled by 1/2 as in IQ_FULL.
				var q = (r.Uacos * r.Iasin - r.Uasin * r.Iacos) / 2;
				var u = System.Math.Sqrt((r.Uacos * r.Uacos + r.Uasin * r.Uasin) / 2);
				// For example, U (10,0) and I (4,3) give q 15 and u 7.07, so the result is 2.12,
				// which is 3/√2. Swapping the factor order in q would flip the sign.
				return q / u;
			});
		}
	}
}

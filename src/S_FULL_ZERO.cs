/*
 * Registers S_FULL_ZERO. It averages a full-period Calc3PhaseVector result over the three phases
 * into zero-sequence voltage and current, and returns the magnitude of their active and reactive
 * products.
 */
namespace MelviRix.Math
{
	public class S_FULL_ZERO : Function
	{
		public S_FULL_ZERO()
		{
			this.OrderNo = 20;
			this.Name = "S_FULL_ZERO";
			this.InterfaceDesc = "S_FULL_ZERO(U1,U2,U3,I1,I2,I3,REF,ACR)";
			this.Description = "计算单周期的基波零序有功功率";
			this.Category = "POWER Full";

			PowerCalculator.Make3PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("S_FULL_ZERO", (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out r);
				var zero_Ucos =  (r.Uacos + r.Ubcos + r.Uccos) / 3;
				var zero_Usin =  (r.Uasin + r.Ubsin + r.Ucsin) / 3;
				var zero_Icos =  (r.Iacos + r.Ibcos + r.Iccos) / 3;
				var zero_Isin =  (r.Iasin + r.Ibsin + r.Icsin) / 3;
				var zero_p = (zero_Ucos * zero_Icos + zero_Usin * zero_Isin) * 3 / 2;
				var zero_q = (zero_Ucos * zero_Isin - zero_Usin * zero_Icos) * 3 / 2;
				// The result is never negative. It is 0 whenever either average is zero, for
				// example when the three phases are balanced.
				return System.Math.Sqrt(zero_p * zero_p + zero_q * zero_q);
			});
		}
	}
}

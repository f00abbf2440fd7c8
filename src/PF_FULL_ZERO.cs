/*
 * Registers PF_FULL_ZERO. It averages a full-period Calc3PhaseVector result into zero-sequence
 * voltage and current, and returns the ratio of their active product to its magnitude together
 * with the reactive product.
 */
namespace MelviRix.Math
{
	public class PF_FULL_ZERO : Function
	{
		public PF_FULL_ZERO()
		{
			this.OrderNo = 17;
			this.Name = "PF_FULL_ZERO";
			this.InterfaceDesc = "PF_FULL_ZERO(U1,U2,U3,I1,I2,I3,REF,ACR)";
			this.Description = "计算单周期的基波零序功率因数";
			this.Category = "POWER Full";

			PowerCalculator.Make3PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("PF_FULL_ZERO", (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out r);
				var zero_Ucos =  (r.Uacos + r.Ubcos + r.Uccos) / 3;
				var zero_Usin =  (r.Uasin + r.Ubsin + r.Ucsin) / 3;
				var zero_Icos =  (r.Iacos + r.Ibcos + r.Iccos) / 3;
				var zero_Isin =  (r.Iasin + r.Ibsin + r.Icsin) / 3;
				var zero_p = (zero_Ucos * zero_Icos + zero_Usin * zero_Isin) * 3 / 2;
				var zero_q = (zero_Ucos * zero_Isin - zero_Usin * zero_Icos) * 3 / 2;
				var zero_S = System.Math.Sqrt(zero_p * zero_p + zero_q * zero_q);
				// The ratio stays within -1 to 1. If the average voltage or current is zero, both
				// p and q are 0 and the result is NaN.
				return zero_p / zero_S;
			});
		}
	}
}

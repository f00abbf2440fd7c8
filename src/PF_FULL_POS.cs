/*
 * Registers PF_FULL_POS. It derives positive-sequence voltage and current parts from a full-period
 * Calc3PhaseVector run, forms their active and reactive products, and returns active over apparent
 * power.
 */
namespace MelviRix.Math
{
	public class PF_FULL_POS : Function
	{
		public PF_FULL_POS() 
		{
			this.OrderNo = 15;
			this.Name = "PF_FULL_POS";
			this.InterfaceDesc = "PF_FULL_POS(U1,U2,U3,I1,I2,I3,REF,ACR)";
			this.Description = "计算单周期的基波正序功率因数";
			this.Category = "POWER Full";

			PowerCalculator.Make3PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("PF_FULL_POS", (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out r);
				// This uses the minus-√3 sequence form, the same as S_FULL_POS.
				var pos_Ucos = (2 * r.Uacos - r.Ubcos - r.Uccos - PowerCalculator.SQRT3 * (r.Ucsin - r.Ubsin)) / 6;
				var pos_Usin = (2 * r.Uasin - r.Ubsin - r.Ucsin - PowerCalculator.SQRT3 * (r.Ubcos - r.Uccos)) / 6;
				var pos_Icos = (2 * r.Iacos - r.Ibcos - r.Iccos - PowerCalculator.SQRT3 * (r.Icsin - r.Ibsin)) / 6;
				var pos_Isin = (2 * r.Iasin - r.Ibsin - r.Icsin - PowerCalculator.SQRT3 * (r.Ibcos - r.Iccos)) / 6;
				var pos_p = (pos_Ucos * pos_Icos + pos_Usin * pos_Isin) * 3 / 2;
				var pos_q = (pos_Ucos * pos_Isin - pos_Usin * pos_Icos) * 3 / 2;
				var pos_S = System.Math.Sqrt(pos_p * pos_p + pos_q * pos_q);
				// The 3/2 factors cancel in this ratio, which stays between -1 and 1. For example,
				// p 3 and q 4 give 0.6. A zero pos_S yields NaN.
				return pos_p / pos_S;
			});
		}
	}
}

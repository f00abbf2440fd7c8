/*
 * Registers S_FULL_POS. It derives positive-sequence voltage and current parts from a full-period
 * Calc3PhaseVector run and returns the apparent power built from their active and reactive
 * products.
 */
namespace MelviRix.Math
{
	public class S_FULL_POS : Function
	{
		public S_FULL_POS() 
		{
			this.OrderNo = 18;
			this.Name = "S_FULL_POS";
			this.InterfaceDesc = "S_FULL_POS(U1,U2,U3,I1,I2,I3,REF,ACR)";
			this.Description = "计算单周期的基波正序视在功率";
			this.Category = "POWER Full";

			PowerCalculator.Make3PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("S_FULL_POS", (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out r);
				// These lines use the minus-√3 form. If only phase a is set, each part is one
				// third of that phase's values.
				var pos_Ucos = (2 * r.Uacos - r.Ubcos - r.Uccos - PowerCalculator.SQRT3 * (r.Ucsin - r.Ubsin)) / 6;
				var pos_Usin = (2 * r.Uasin - r.Ubsin - r.Ucsin - PowerCalculator.SQRT3 * (r.Ubcos - r.Uccos)) / 6;
				var pos_Icos = (2 * r.Iacos - r.Ibcos - r.Iccos - PowerCalculator.SQRT3 * (r.Icsin - r.Ibsin)) / 6;
				var pos_Isin = (2 * r.Iasin - r.Ibsin - r.Icsin - PowerCalculator.SQRT3 * (r.Ibcos - r.Iccos)) / 6;
				var pos_p = (pos_Ucos * pos_Icos + pos_Usin * pos_Isin) * 3 / 2;
				var pos_q = (pos_Ucos * pos_Isin - pos_Usin * pos_Icos) * 3 / 2;
				return System.Math.Sqrt(pos_p * pos_p + pos_q * pos_q);
			});
		}
	}
}

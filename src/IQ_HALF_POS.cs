/*
 * Registers IQ_HALF_POS. It builds positive-sequence voltage and current parts from the three
 * phase vectors of a half-period Calc3PhaseVector run, and returns the current part perpendicular
 * to the voltage part.
 */
namespace MelviRix.Math
{
	public class IQ_HALF_POS : Function
	{
		public IQ_HALF_POS()
		{
			//初始化构造函数
			this.OrderNo = 12;
			this.Name = "IQ_HALF_POS";
			this.InterfaceDesc = "IQ_HALF_POS(U1,U2,U3,I1,I2,I3,REF,ACR)";
			this.Description = "计算半周期的基波正序无功电流";
			this.Category = "POWER Half";

			PowerCalculator.Make3PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("IQ_HALF_POS", (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out r);

				// The √3 term is subtracted here, which is the only difference from IQ_HALF_NEG.
				// With only phase a set, each part is one third of that phase's values.
				var U_pos_cos = (2 * r.Uacos - r.Ubcos - r.Uccos - PowerCalculator.SQRT3 * (r.Ucsin - r.Ubsin)) / 6;
				var U_pos_sin = (2 * r.Uasin - r.Ubsin - r.Ucsin - PowerCalculator.SQRT3 * (r.Ubcos - r.Uccos)) / 6;
				var I_pos_cos = (2 * r.Iacos - r.Ibcos - r.Iccos - PowerCalculator.SQRT3 * (r.Icsin - r.Ibsin)) / 6;
				var I_pos_sin = (2 * r.Iasin - r.Ibsin - r.Icsin - PowerCalculator.SQRT3 * (r.Ibcos - r.Iccos)) / 6;

				var Q_pos = (U_pos_cos * I_pos_sin - U_pos_sin * I_pos_cos) * 3 / 2;
				var pos_U = System.Math.Sqrt((U_pos_sin * U_pos_sin + U_pos_cos * U_pos_cos) * 3 / 2);
				return Q_pos / (pos_U * PowerCalculator.SQRT3);
			});
		}
	}
}

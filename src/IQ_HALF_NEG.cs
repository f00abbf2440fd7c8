/*
 * Registers IQ_HALF_NEG. It builds negative-sequence voltage and current parts from the three
 * phase vectors of a half-period Calc3PhaseVector run, and returns the current part perpendicular
 * to the voltage part.
 */
namespace MelviRix.Math
{
	public class IQ_HALF_NEG : Function
	{
		public IQ_HALF_NEG()
		{
			//初始化构造函数
			this.OrderNo = 13;
			this.Name = "IQ_HALF_NEG";
			this.InterfaceDesc = "IQ_HALF_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
			this.Description = "计算半周期的基波负序无功电流";
			this.Category = "POWER Half";

			PowerCalculator.Make3PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("IQ_HALF_NEG", (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out r);

				// These four lines use the same plus-√3 form as IP_HALF_NEG. Only the product
				// taken below differs.
				var U_neg_cos = (2 * r.Uacos - r.Ubcos - r.Uccos + PowerCalculator.SQRT3 * (r.Ucsin - r.Ubsin)) / 6;
				var U_neg_sin = (2 * r.Uasin - r.Ubsin - r.Ucsin + PowerCalculator.SQRT3 * (r.Ubcos - r.Uccos)) / 6;
				var I_neg_cos = (2 * r.Iacos - r.Ibcos - r.Iccos + PowerCalculator.SQRT3 * (r.Icsin - r.Ibsin)) / 6;
				var I_neg_sin = (2 * r.Iasin - r.Ibsin - r.Icsin + PowerCalculator.SQRT3 * (r.Ibcos - r.Iccos)) / 6;

				// The cross product uses cos·sin minus sin·cos. Its factors of 3/2, √(3/2) and √3
				// net to 1/√2, so the result is the perpendicular current over √2. A zero neg_U
				// gives infinity or NaN.
				var Q_neg = (U_neg_cos * I_neg_sin - U_neg_sin * I_neg_cos) * 3 / 2;
				var neg_U = System.Math.Sqrt((U_neg_sin * U_neg_sin + U_neg_cos * U_neg_cos) * 3 / 2);
				return Q_neg / (neg_U * PowerCalculator.SQRT3);
			});
		}
	}
}

/*
 * Registers IQ_HALF_ZERO. It averages the three phase vectors of a half-period Calc3PhaseVector
 * run into zero-sequence voltage and current parts, and returns the current part perpendicular to
 * the voltage part.
 */
namespace MelviRix.Math 
{
	public class IQ_HALF_ZERO : Function
	{
		public IQ_HALF_ZERO() : base()
		{
			OrderNo = 14;
			Name = "IQ_HALF_ZERO";
			InterfaceDesc = "IQ_HALF_ZERO(U1,U2,U3,I1,I2,I3,REF,ACR)";
			Description = "计算半周期的基波零序无功电流";
			Category = "POWER Half";

			PowerCalculator.Make3PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			Context.Calculator.AddFunction("IQ_HALF_ZERO", (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out r);
				var zero_cosu = (r.Uacos + r.Ubcos + r.Uccos) / 3;
				var zero_sinu = (r.Uasin + r.Ubsin + r.Ucsin) / 3;
				var zero_cosi = (r.Iacos + r.Ibcos + r.Iccos) / 3;
				var zero_sini = (r.Iasin + r.Ibsin + r.Icsin) / 3;
				// The cross product over zero_U·√3 nets to the perpendicular current over √2. A
				// balanced set whose voltages average to zero makes zero_U 0, and the result
				// becomes infinity or NaN.
				var zero_Q = (zero_cosu * zero_sini - zero_sinu * zero_cosi) * 3 / 2;
				var zero_U = System.Math.Sqrt((zero_sinu * zero_sinu + zero_cosu * zero_cosu) * 3/2);
				return zero_Q / (zero_U * PowerCalculator.SQRT3);
			}
			);
		}
	}
}

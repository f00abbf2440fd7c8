/*
 * Registers IP_HALF_ZERO. It averages the three phase vectors from a half-period Calc3PhaseVector
 * run into zero-sequence voltage and current, and returns the current's component along that
 * voltage, scaled like the other sequence current functions.
 */
namespace MelviRix.Math 
{
	public class IP_HALF_ZERO : Function
	{
		public IP_HALF_ZERO() : base()
		{
			OrderNo = 11;
			Name = "IP_HALF_ZERO";
			InterfaceDesc = "IP_HALF_ZERO(U1,U2,U3,I1,I2,I3,REF,ACR)";
			Description = "计算半周期的基波零序有功电流";
			Category = "POWER Half";

			PowerCalculator.Make3PhaseVariable(Variables);
		}

		public override void RegisteFunction()
		{
			Context.Calculator.AddFunction("IP_HALF_ZERO", (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) => {
				PowerCalcResult cr;
				PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out cr);
				// Zero-sequence components are plain three-phase averages.
				var U1zcos = (cr.Uacos + cr.Ubcos + cr.Uccos) / 3;
				var U1zsin = (cr.Uasin + cr.Ubsin + cr.Ucsin) / 3;
				var I1zcos = (cr.Iacos + cr.Ibcos + cr.Iccos) / 3;
				var I1zsin = (cr.Iasin + cr.Ibsin + cr.Icsin) / 3;
				// The 3/2 against √(3/2)·√3 leaves a factor of 1/√2. If all three phases cancel to
				// a zero average voltage, the division yields infinity or NaN.
				var invP1z = (U1zcos * I1zcos + U1zsin * I1zsin) * 3 / 2;
				var U1z = System.Math.Sqrt((U1zsin * U1zsin + U1zcos * U1zcos) * 3 / 2);
				return invP1z / (U1z * PowerCalculator.SQRT3);
			}
			);
		}
	}
}

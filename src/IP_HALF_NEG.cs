/*
 * Registers IP_HALF_NEG. It splits the three-phase voltage and current vectors from a half-period
 * Calc3PhaseVector run into negative-sequence cos and sin parts. It returns the part of the
 * sequence current that lies along the sequence voltage.
 */
namespace MelviRix.Math
{
	public class IP_HALF_NEG : Function
	{
		public IP_HALF_NEG() : base()
		{
			OrderNo = 10;
			Name = "IP_HALF_NEG";
			InterfaceDesc = "IP_HALF_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
			Description = "计算半周期的基波负序有功电流";
			Category = "POWER Half";

			PowerCalculator.Make3PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			Context.Calculator.AddFunction("IP_HALF_NEG", (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) => {
				PowerCalcResult cr;
				PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out cr);
				// Each part is one sixth of twice phase a, minus b and c, plus a √3-weighted b/c
				// difference. Only the sign of that √3 term separates these four lines from
				// IP_HALF_POS.
				var U1ncos = (2 * cr.Uacos - cr.Ubcos - cr.Uccos + PowerCalculator.SQRT3 * (cr.Ucsin - cr.Ubsin)) / 6;
				var U1nsin = (2 * cr.Uasin - cr.Ubsin - cr.Ucsin + PowerCalculator.SQRT3 * (cr.Ubcos - cr.Uccos)) / 6;
				var I1ncos = (2 * cr.Iacos - cr.Ibcos - cr.Iccos + PowerCalculator.SQRT3 * (cr.Icsin - cr.Ibsin)) / 6;
				var I1nsin = (2 * cr.Iasin - cr.Ibsin - cr.Icsin + PowerCalculator.SQRT3 * (cr.Ibcos - cr.Iccos)) / 6;
				// The 3/2 here, together with the √(3/2) in U1n and the √3 divisor, nets to 1/√2.
				// The result is therefore the projection of the current part onto the voltage
				// part, divided by √2.
				var invP1n = (U1ncos * I1ncos + U1nsin * I1nsin) * 3 / 2;
				var U1n = System.Math.Sqrt((U1nsin * U1nsin + U1ncos * U1ncos) * 3 / 2);
				// Dividing by U1n·√3 gives the current. Zero sequence voltage yields infinity or
				// NaN.
				return invP1n / (U1n * PowerCalculator.SQRT3);
			});
		}
	}
}

namespace MelviRix.Math
{
	public class PF_HALF_NEG : Function
	{
		public PF_HALF_NEG()
		{
			OrderNo = 16;
			Name = "PF_HALF_NEG";
			InterfaceDesc = "PF_HALF_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
			Description = "计算半周期的基波负序功率因数";
			Category = "POWER Half";

			PowerCalculator.Make3PhaseVariable(Variables);
		}

		public override void RegisteFunction()
		{
			Context.Calculator.AddFunction("PF_HALF_NEG", (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) => {
				PowerCalcResult cr;
				// Half-cycle mode, three phases.
				PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out cr);
				// The cross terms carry a plus sign, as in the other _NEG half-cycle functions.
				var U1ncos = (2 * cr.Uacos - cr.Ubcos - cr.Uccos + PowerCalculator.SQRT3 * (cr.Ucsin - cr.Ubsin)) / 6;
				var U1nsin = (2 * cr.Uasin - cr.Ubsin - cr.Ucsin + PowerCalculator.SQRT3 * (cr.Ubcos - cr.Uccos)) / 6;
				var I1ncos = (2 * cr.Iacos - cr.Ibcos - cr.Iccos + PowerCalculator.SQRT3 * (cr.Icsin - cr.Ibsin)) / 6;
				var I1nsin = (2 * cr.Iasin - cr.Ibsin - cr.Icsin + PowerCalculator.SQRT3 * (cr.Ibcos - cr.Iccos)) / 6;
				var P1n = (U1ncos * I1ncos + U1nsin * I1nsin) * 3 / 2;
				var Q1n = (U1ncos * I1nsin - U1nsin * I1ncos) * 3 / 2;
				// S1n is the magnitude of P1n and Q1n, so the result stays between -1 and 1.
				var S1n = System.Math.Sqrt(P1n * P1n + Q1n * Q1n);
				// When there is no sequence flow, S1n is 0 and the result is NaN.
				return P1n / S1n;
			});
		}
	}
}

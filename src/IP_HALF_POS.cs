/*
 * Registers IP_HALF_POS. It takes the positive-sequence cos and sin parts of the voltage and
 * current vectors from a half-period Calc3PhaseVector run, and returns the sequence current's
 * component along the sequence voltage.
 */
namespace MelviRix.Math
{
	public class IP_HALF_POS : Function
	{
		public IP_HALF_POS() : base()
		{
			OrderNo = 9;
			Name = "IP_HALF_POS";
			InterfaceDesc = "IP_HALF_POS(U1,U2,U3,I1,I2,I3,REF,ACR)";
			Description = "计算半周期的基波正序有功电流";
			Category = "POWER Half";

			PowerCalculator.Make3PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			Context.Calculator.AddFunction("IP_HALF_POS", (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) => {
				PowerCalcResult cr;
				PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out cr);
				// The √3 term is subtracted here. For example, if only phase a carries values,
				// with U (10,0) and I (4,0), then U1pcos is 3.33 and I1pcos is 1.33.
				var U1pcos = (2 * cr.Uacos - cr.Ubcos - cr.Uccos - PowerCalculator.SQRT3 * (cr.Ucsin - cr.Ubsin)) / 6;
				var U1psin = (2 * cr.Uasin - cr.Ubsin - cr.Ucsin - PowerCalculator.SQRT3 * (cr.Ubcos - cr.Uccos)) / 6;
				var I1pcos = (2 * cr.Iacos - cr.Ibcos - cr.Iccos - PowerCalculator.SQRT3 * (cr.Icsin - cr.Ibsin)) / 6;
				var I1psin = (2 * cr.Iasin - cr.Ibsin - cr.Icsin - PowerCalculator.SQRT3 * (cr.Ibcos - cr.Iccos)) / 6;
				var invP1p = (U1pcos * I1pcos + U1psin * I1psin) * 3 / 2;
				var U1p = System.Math.Sqrt((U1psin * U1psin + U1pcos * U1pcos) * 3 / 2);
				// In that example, 6.67 / (4.08·√3) = 0.943, which is 1.33/√2. A zero U1p gives
				// infinity or NaN.
				return invP1p / (U1p * PowerCalculator.SQRT3);
			});
		}
	}
}

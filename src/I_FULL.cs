/*
 * Registers I_FULL, which returns one phase's fundamental current magnitude from a
 * Calc3PhaseVector run with the flag set to true. Only the current input matters to the formula.
 */
namespace MelviRix.Math
{
	public class I_FULL : Function
	{
		public I_FULL()
		{
			this.OrderNo = 37;
			this.Name = "I_FULL";
			this.InterfaceDesc = "I_FULL(U1,I1,REF,ACR)";
			this.Description = "计算单周期的单项基波电流";
			this.Category = "POWER Full";

			PowerCalculator.Make1PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("I_FULL", (double U1, double I1, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, true, out r);
				// This is the a-phase current magnitude over √2. For example, (4,3) gives 5/√2,
				// which is 3.54.
				return System.Math.Sqrt((r.Iacos * r.Iacos + r.Iasin * r.Iasin) / 2);
			});
		}
	}
}

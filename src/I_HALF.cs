/*
 * Registers I_HALF. It is the same current magnitude as I_FULL, but taken from a Calc3PhaseVector
 * run with the flag set to false, which every HALF function here passes.
 */
namespace MelviRix.Math
{
	public class I_HALF : Function
	{
		public I_HALF()
		{
			this.OrderNo = 37;
			this.Name = "I_HALF";
			this.InterfaceDesc = "I_HALF(U1,I1,REF,ACR)";
			this.Description = "计算半周期的单项基波电流";
			this.Category = "POWER Half";

			PowerCalculator.Make1PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("I_HALF", (double U1, double I1, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, false, out r);
				// The current magnitude over √2 is taken. For example, (4,3) gives 3.54.
				return System.Math.Sqrt((r.Iacos * r.Iacos + r.Iasin * r.Iasin) / 2);
			});
		}
	}
}

/*
 * Registers the expression function FREQ_HALF. It passes the one voltage tag index it receives to
 * the shared PowerCalculator frequency routine with the flag set to false, and returns that
 * routine's result unchanged.
 */
namespace MelviRix.Math
{
	public class FREQ_HALF : Function
	{
		public FREQ_HALF()
		{
			this.OrderNo = 91;
			this.Name = "FREQ_HALF";
			this.InterfaceDesc = "FREQ_HALF(U1)";
			this.Description = "计算半周期的频率";
			this.Category = "POWER Half";

			this.Variables.Add(new Parameter("U1", "C1", "单相电压的标记序号", ParamTypes.TagIndex));
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("FREQ_HALF", (double U1) => {
				//测量频率
				return PowerCalculator.Instance.GetFreq(U1, false);
			});
		}
	}
}

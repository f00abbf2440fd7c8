/*
 * Registers RMS_FULL, which returns the fundamental RMS value of a single input channel from a
 * full-period Calc3PhaseVector run.
 */
namespace MelviRix.Math 
{
	/// <summary>
	/// 单周期单项有效值
	/// </summary>
	public class RMS_FULL : Function
	{
		public RMS_FULL()
		{
			this.OrderNo = 90;
			this.Name = "RMS_FULL";
			this.InterfaceDesc = "RMS_FULL(I1,REF,ACR)";
			this.Description = "计算单周期的单项基波RMS均值";
			this.Category = "POWER Full";

			PowerCalculator.Make1PhaseVariable(this.Variables);
			// This drops the first entry that Make1PhaseVariable added, leaving the parameter list
			// for the three-argument lambda.
			this.Variables.RemoveAt(0);
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("RMS_FULL", (double I1, double REF, double ACR) => {
				PowerCalcResult r;
				// I1 goes into the first voltage slot, so the result below is read from the Ua
				// fields.
				PowerCalculator.Instance.Calc3PhaseVector(I1, -1, -1, -1, -1, -1, REF, ACR, true, out r);
				return System.Math.Sqrt((r.Uacos * r.Uacos + r.Uasin * r.Uasin) / 2);
			});
		}
	}
}

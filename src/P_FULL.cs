/*
 * Registers P_FULL, which returns one phase's fundamental active power from the a-phase fields of
 * a full-period Calc3PhaseVector run.
 */
namespace MelviRix.Math 
{
	/// <summary>
	/// 单周期单项有功功率
	/// </summary>
	public class P_FULL : Function
	{
		public P_FULL()
		{
			this.OrderNo = 31;
			this.Name = "P_FULL";
			this.InterfaceDesc = "P_FULL(U1,I1,REF,ACR)";
			this.Description = "计算单周期的单项基波有功功率";
			this.Category = "POWER Full";

			PowerCalculator.Make1PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			Context.Calculator.AddFunction("P_FULL", (double U1, double I1, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, true, out r);
				// The dot product over 2 is taken. For example, U (10,0) and I (4,3) give 20.
				return (r.Uacos * r.Iacos + r.Uasin * r.Iasin) / 2;
			});
		}
	}
}

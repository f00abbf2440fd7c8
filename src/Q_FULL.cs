/*
 * Registers Q_FULL, which returns one phase's fundamental reactive power from the a-phase fields
 * of a full-period Calc3PhaseVector run.
 */
namespace MelviRix.Math 
{
	/// <summary>
	/// 单周期单项无功功率
	/// </summary>
	public class Q_FULL : Function
	{
		public Q_FULL()
		{
			this.OrderNo = 32;
			this.Name = "Q_FULL";
			this.InterfaceDesc = "Q_FULL(U1,I1,REF,ACR)";
			this.Description = "计算单周期的单项基波无功功率";
			this.Category = "POWER Full";

			PowerCalculator.Make1PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			Context.Calculator.AddFunction("Q_FULL", (double U1, double I1, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, true, out r);
				// The cross product over 2 is taken. For example, U (10,0) and I (4,3) give 15,
				// and the sign follows the order of the factors.
				return (r.Uacos * r.Iasin - r.Uasin * r.Iacos) / 2;
			});
		}
	}
}

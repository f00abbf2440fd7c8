/*
 * Registers PF_HALF_PHASE, which returns P over S from one half-period CalcPhaseRms run on a
 * single voltage and current pair, without the vector components.
 */
namespace MelviRix.Math
{
	public class PF_HALF_PHASE : Function
	{
		public PF_HALF_PHASE():base()
		{
			OrderNo = 44;
			Name = "PF_HALF_PHASE";
			InterfaceDesc = "PF_HALF_PHASE(U1,I1,REF,ACR)";
			Description = "计算半周期的单相功率因数";
			Category = "POWER Half";

			PowerCalculator.Make1PhaseVariable(this.Variables);
		}
        
		public override void RegisteFunction()
		{
			Context.Calculator.AddFunction("PF_HALF_PHASE", (double U1, double I1, double REF, double ACR) => {
				RmsCalcResult r;
				PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, false, out r);
				
				return r.P/r.S;
			}
			);
		}
	}
}

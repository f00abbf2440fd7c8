/*
 * Registers I_HALF_PHASE, which returns the Irms field of a half-period CalcPhaseRms run on one
 * voltage and current pair. It uses the RMS routine rather than the vector components.
 */
namespace MelviRix.Math 
{
	public class I_HALF_PHASE : Function
	{
		public I_HALF_PHASE() : base()
		{
			OrderNo = 43;
			Name = "I_HALF_PHASE";
			InterfaceDesc = "I_HALF_PHASE(U1,I1,REF,ACR)";
			Description = "计算半周期的单相电流有效值";
			Category = "POWER Half";

			PowerCalculator.Make1PhaseVariable(this.Variables);
		}
        
		public override void RegisteFunction()
		{
			Context.Calculator.AddFunction("I_HALF_PHASE", (double U1, double I1, double REF, double ACR) => {
				RmsCalcResult rr;
				PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, false, out rr);
				
				return rr.Irms;
			}
			);
		}
	}
}

/*
 * Registers I_HALF_TOTAL, which runs CalcPhaseRms once per phase for half-period values and
 * combines the three current RMS values.
 */
namespace MelviRix.Math
{
	public class I_HALF_TOTAL : Function
	{
		public I_HALF_TOTAL():base()
		{
			OrderNo = 53;
			Name = "I_HALF_TOTAL";
			InterfaceDesc = "I_HALF_TOTAL(U1,I1,U2,I2,U3,I3,REF,ACR)";
			Description = "计算半周期的三相总电流有效值";
			Category = "POWER Half";
			
			PowerCalculator.Make3PhaseVariable(this.Variables);
		}
        
		public override void RegisteFunction()
		{
			// The arguments come in voltage/current pairs per phase. Each pair goes to its own
			// CalcPhaseRms call, and all three calls share REF and ACR.
			Context.Calculator.AddFunction("I_HALF_TOTAL", (double U1, double I1, double U2, double I2, double U3, double I3, double REF, double ACR) => {
				RmsCalcResult r1,r2,r3;
				
				PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, false, out r1);
				PowerCalculator.Instance.CalcPhaseRms(U2, I2, REF, ACR, false, out r2);
				PowerCalculator.Instance.CalcPhaseRms(U3, I3, REF, ACR, false, out r3);
				// The result is the mean of the three RMS values, as in I_FULL_TOTAL. For example,
				// 4, 5 and 6 give 5.
				return (r1.Irms+r2.Irms+r3.Irms) / 3;
			}
			);
		}
	}
}

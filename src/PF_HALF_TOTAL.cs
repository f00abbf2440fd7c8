/*
 * Registers PF_HALF_TOTAL, which runs CalcPhaseRms per phase on half-period data and returns a
 * single three-phase power factor.
 */
namespace MelviRix.Math
{
	public class PF_HALF_TOTAL : Function
	{
		public PF_HALF_TOTAL():base()
		{
			OrderNo = 54;
			Name = "PF_HALF_TOTAL";
			InterfaceDesc = "PF_HALF_TOTAL(U1,I1,U2,I2,U3,I3,REF,ACR)";
			Description = "计算半周期的三相总功率因数";
			Category = "POWER Half";
			
			PowerCalculator.Make3PhaseVariable(this.Variables);
		}
        
		public override void RegisteFunction()
		{
			Context.Calculator.AddFunction("PF_HALF_TOTAL", (double U1, double I1, double U2, double I2, double U3, double I3, double REF, double ACR) => {
				RmsCalcResult r1,r2,r3;
				
				PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, false, out r1);
				PowerCalculator.Instance.CalcPhaseRms(U2, I2, REF, ACR, false, out r2);
				PowerCalculator.Instance.CalcPhaseRms(U3, I3, REF, ACR, false, out r3);
				// This is summed P over summed S, not the mean of the three ratios. For example,
				// (P 4, S 5), (1, 10) and (1, 10) give 6/25, which is 0.24, rather than 0.33.
				return (r1.P+r2.P+r3.P)/(r1.S+r2.S+r3.S);
			}
			);
		}
	}
}

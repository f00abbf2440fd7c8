/*
 * Adds PF_FULL_TOTAL to the expression engine. It calls CalcPhaseRms once for each phase and
 * returns the summed active power over the summed apparent power.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class PF_FULL_TOTAL : Function
    {
        public PF_FULL_TOTAL()
            : base()
        {
            OrderNo = 54;
            Name = "PF_FULL_TOTAL";
            InterfaceDesc = "PF_FULL_TOTAL(U1,I1,U2,I2,U3,I3,REF,ACR)";
            Description = "计算半周期的三相总功率因数";
            Category = "POWER Full";

            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            // Voltage and current alternate per phase in the argument list.
            Context.Calculator.AddFunction(Name, (double U1, double I1, double U2, double I2, double U3, double I3,
                double REF, double ACR) =>
            {
                RmsCalcResult pr1;
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, true, out pr1);

                RmsCalcResult pr2;
                PowerCalculator.Instance.CalcPhaseRms(U2, I2, REF, ACR, true, out pr2);

                RmsCalcResult pr3;
                PowerCalculator.Instance.CalcPhaseRms(U3, I3, REF, ACR, true, out pr3);

                // This is a ratio of sums, not a mean of per-phase factors. Phases with P/S of
                // 8/10, 0/10 and 10/10 give 18/30 = 0.6, whereas the mean of the factors would
                // also be 0.6 only by chance.
                return (pr1.P + pr2.P + pr3.P) / (pr1.S + pr2.S + pr3.S);
            });
        }
    }
}

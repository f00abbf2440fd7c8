/*
 * Adds I_FULL_TOTAL to the expression engine. It calls CalcPhaseRms once for each phase, taking
 * parameters in U1,I1,U2,I2,U3,I3 order, and returns the mean of the three RMS currents.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class I_FULL_TOTAL : Function
    {
        public I_FULL_TOTAL()
            : base()
        {
            OrderNo = 53;
            Name = "I_FULL_TOTAL";
            InterfaceDesc = "I_FULL_TOTAL(U1,I1,U2,I2,U3,I3,REF,ACR)";
            Description = "计算单周期的三相总电流有效值";
            Category = "POWER Full";

            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            // The arguments interleave voltage and current per phase, unlike the U1,U2,U3,I1,I2,I3
            // order of the sequence functions.
            Context.Calculator.AddFunction(Name, (double U1, double I1, double U2, double I2, double U3, double I3,
                double REF, double ACR) =>
            {
                RmsCalcResult pr1;
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, true, out pr1);

                RmsCalcResult pr2;
                PowerCalculator.Instance.CalcPhaseRms(U2, I2, REF, ACR, true, out pr2);

                RmsCalcResult pr3;
                PowerCalculator.Instance.CalcPhaseRms(U3, I3, REF, ACR, true, out pr3);

                // This is an arithmetic mean, not a sum. For example, 10, 10 and 13 give 11.
                return (pr1.Irms + pr2.Irms + pr3.Irms) / 3;
            });
        }
    }
}

/*
 * Adds P_FULL_TOTAL to the expression engine. It calls CalcPhaseRms once for each phase and
 * returns the plain sum of the three active powers.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class P_FULL_TOTAL : Function
    {
        public P_FULL_TOTAL()
            : base()
        {
            OrderNo = 51;
            Name = "P_FULL_TOTAL";
            InterfaceDesc = "P_FULL_TOTAL(U1,I1,U2,I2,U3,I3,REF,ACR)";
            Description = "计算单周期的三相总有功功率";
            Category = "POWER Full";

            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            // The per-phase pairs are interleaved as U1,I1,U2,I2,U3,I3, followed by REF and ACR.
            Context.Calculator.AddFunction(Name, (double U1, double I1, double U2, double I2, double U3, double I3,
                double REF, double ACR) =>
            {
                RmsCalcResult pr1;
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, true, out pr1);

                RmsCalcResult pr2;
                PowerCalculator.Instance.CalcPhaseRms(U2, I2, REF, ACR, true, out pr2);

                RmsCalcResult pr3;
                PowerCalculator.Instance.CalcPhaseRms(U3, I3, REF, ACR, true, out pr3);

                // This is a sum, not a mean, so phases of 100, 100 and 50 give 250. Negative phase
                // powers reduce the total.
                return pr1.P + pr2.P + pr3.P;
            });
        }
    }
}

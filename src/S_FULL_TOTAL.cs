/*
 * Adds S_FULL_TOTAL to the expression engine. It calls CalcPhaseRms once for each phase and
 * returns the arithmetic sum of the three apparent powers.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class S_FULL_TOTAL : Function
    {
        public S_FULL_TOTAL()
            : base()
        {
            OrderNo = 55;
            Name = "S_FULL_TOTAL";
            InterfaceDesc = "S_FULL_TOTAL(U1,I1,U2,I2,U3,I3,REF,ACR)";
            Description = "计算单周期的三相总视在功率";
            Category = "POWER Full";

            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            // Arguments alternate per phase as U1,I1,U2,I2,U3,I3, followed by REF and ACR.
            Context.Calculator.AddFunction(Name, (double U1, double I1, double U2, double I2, double U3, double I3,
                double REF, double ACR) =>
            {
                RmsCalcResult pr1;
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, true, out pr1);

                RmsCalcResult pr2;
                PowerCalculator.Instance.CalcPhaseRms(U2, I2, REF, ACR, true, out pr2);

                RmsCalcResult pr3;
                PowerCalculator.Instance.CalcPhaseRms(U3, I3, REF, ACR, true, out pr3);

                // This is a plain sum, so phases of 10, 10 and 12 give 32. It is the same total S
                // that PF_FULL_TOTAL and Q_FULL_TOTAL use.
                return pr1.S + pr2.S + pr3.S;
            });
        }
    }
}

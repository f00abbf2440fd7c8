/*
 * Adds Q_FULL_PHASE to the expression engine. It takes the reactive magnitude from the RMS results
 * as √(S² − P²) and the sign from the cross product of the a-phase cos and sin components.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{    
    public class Q_FULL_PHASE : Function
    {
        public Q_FULL_PHASE()
            : base()
        {
            OrderNo = 42;
            Name = "Q_FULL_PHASE";
            InterfaceDesc = "Q_FULL_PHASE(U1,I1,REF,ACR)";
            Description = "计算单周期的单相无功功率";
            Category = "POWER Full";

            PowerCalculator.Make1PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (double U1, double I1, double REF, double ACR) =>
            {
                RmsCalcResult pr1;
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, true, out pr1);

                PowerCalcResult pc;
                // This second calculation is used only for the sign of UI; its magnitude is
                // discarded.
                PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, true, out pc);
                double UI = (pc.Uacos * pc.Iasin - pc.Uasin * pc.Iacos) / 2;
                // S² − P² can round slightly below zero when the factor is near one; that counts as
                // zero.
                double q = System.Math.Sqrt(System.Math.Max(0, pr1.S * pr1.S - pr1.P * pr1.P));
                // For example, S 10 and P 6 give 8. A negative UI turns this into −8, and a UI of
                // exactly zero leaves it positive.
                if (UI < 0)
                {
                    q = -q;
                }
                return q;
            });
        }
    }
}

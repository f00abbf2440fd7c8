/*
 * Adds PF_FULL_PHASE to the expression engine. It returns P/S from the RMS-based results of
 * CalcPhaseRms, rather than from the cos/sin components that PF_FULL uses.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class PF_FULL_PHASE : Function
    {
        public PF_FULL_PHASE()
            : base()
        {
            OrderNo = 44;
            Name = "PF_FULL_PHASE";
            InterfaceDesc = "PF_FULL_PHASE(U1,I1,REF,ACR)";
            Description = "计算单周期的单相功率因数";
            Category = "POWER Full";

            PowerCalculator.Make1PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (double U1, double I1, double REF, double ACR) =>
            {
                RmsCalcResult pr1;
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, true, out pr1);

                // For example, P 6 and S 10 give 0.6. An S of zero makes the division yield NaN or
                // infinity.
                return pr1.P / pr1.S;
            });
        }
    }
}

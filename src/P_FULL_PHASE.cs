/*
 * Adds P_FULL_PHASE to the expression engine. It returns the active power P that CalcPhaseRms
 * computes for one voltage/current pair.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class P_FULL_PHASE : Function
    {
        public P_FULL_PHASE()
            : base()
        {
            OrderNo = 41;
            Name = "P_FULL_PHASE";
            InterfaceDesc = "P_FULL_PHASE(U1,I1,REF,ACR)";
            Description = "计算单周期的单相有功功率";
            Category = "POWER Full";

            PowerCalculator.Make1PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (double U1, double I1, double REF, double ACR) =>
            {
                RmsCalcResult pr1;
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, true, out pr1);

                // Only P is read; the RMS and apparent-power fields are ignored. The same
                // CalcPhaseRms call also feeds S_FULL_PHASE and PF_FULL_PHASE.
                return pr1.P;
            });
        }
    }
}

/*
 * Adds S_FULL_PHASE to the expression engine. It returns the apparent power S that CalcPhaseRms
 * computes for one voltage/current pair, rather than rebuilding it from components as S_FULL does.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class S_FULL_PHASE : Function
    {
        public S_FULL_PHASE()
            : base()
        {
            OrderNo = 45;
            Name = "S_FULL_PHASE";
            InterfaceDesc = "S_FULL_PHASE(U1,I1,REF,ACR)";
            Description = "计算单周期的单相视在功率";
            Category = "POWER Full";

            PowerCalculator.Make1PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (double U1, double I1, double REF, double ACR) =>
            {
                RmsCalcResult pr1;
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, true, out pr1);

                // Only S is read here. The same S is the divisor in PF_FULL_PHASE and feeds
                // Q_FULL_PHASE's magnitude.
                return pr1.S;
            });
        }
    }
}

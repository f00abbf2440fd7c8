/*
 * Adds U_FULL_PHASE to the expression engine. It runs CalcPhaseRms on one voltage/current pair and
 * returns only the RMS voltage; the current is passed along but not read from the result.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class U_FULL_PHASE : Function
    {
        public U_FULL_PHASE()
            : base()
        {
            OrderNo = 40;
            Name = "U_FULL_PHASE";
            InterfaceDesc = "U_FULL_PHASE(U1,I1,REF,ACR)";
            Description = "计算单周期的单相电压有效值";
            Category = "POWER Full";

            PowerCalculator.Make1PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (double U1, double I1, double REF, double ACR) =>
            {
                RmsCalcResult pr1;
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, true, out pr1);

                // Only Urms is read. The current-dependent fields of pr1 are ignored.
                return pr1.Urms;
            });
        }
    }
}

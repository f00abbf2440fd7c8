/*
 * Adds I_FULL_PHASE to the expression engine. It runs CalcPhaseRms on one voltage/current pair and
 * returns only the RMS current; the voltage is passed along but not read from the result.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class I_FULL_PHASE : Function
    {
        public I_FULL_PHASE()
            : base()
        {
            OrderNo = 43;
            Name = "I_FULL_PHASE";
            InterfaceDesc = "I_FULL_PHASE(U1,I1,REF,ACR)";
            Description = "计算单周期的单相电流有效值";
            Category = "POWER Full";

            PowerCalculator.Make1PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (double U1, double I1, double REF, double ACR) =>
            {
                // pr1 is filled by the out parameter of CalcPhaseRms. Its other fields are ignored
                // here.
                RmsCalcResult pr1;
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, true, out pr1);

                return pr1.Irms;
            });
        }
    }
}

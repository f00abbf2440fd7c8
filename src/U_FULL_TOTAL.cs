/*
 * Adds U_FULL_TOTAL to the expression engine. It calls CalcPhaseRms once for each phase, taking
 * parameters in U1,I1,U2,I2,U3,I3 order, and returns the mean of the three RMS voltages.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{ 
    public class U_FULL_TOTAL : Function
    {
        public U_FULL_TOTAL()
            : base()
        {
            OrderNo = 50;
            Name = "U_FULL_TOTAL";
            InterfaceDesc = "U_FULL_TOTAL(U1,I1,U2,I2,U3,I3,REF,ACR)";
            Description = "计算单周期的三相总电压有效值";
            Category = "POWER Full";

            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            // Each current is passed only because CalcPhaseRms takes a pair; none of the current
            // results are used.
            Context.Calculator.AddFunction(Name, (double U1, double I1, double U2, double I2, double U3, double I3,
                double REF, double ACR) =>
            {
                RmsCalcResult pr1;
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, true, out pr1);

                RmsCalcResult pr2;
                PowerCalculator.Instance.CalcPhaseRms(U2, I2, REF, ACR, true, out pr2);

                RmsCalcResult pr3;
                PowerCalculator.Instance.CalcPhaseRms(U3, I3, REF, ACR, true, out pr3);

                // This is an arithmetic mean, not a sum. For example, 220, 230 and 240 give 230.
                return (pr1.Urms + pr2.Urms + pr3.Urms) / 3;
            });
        }
    }
}

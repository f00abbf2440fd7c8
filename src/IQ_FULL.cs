/*
 * Adds IQ_FULL to the expression engine. It returns the a-phase reactive current: the cross
 * product of the a-phase voltage and current components, halved for peak values, divided by the
 * RMS voltage.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class IQ_FULL : Function
    {
        public IQ_FULL()
            : base()
        {
            OrderNo = 34;
            Name = "IQ_FULL";
            InterfaceDesc = "IQ_FULL(U1,I1,REF,ACR)";
            Description = "计算单周期的单项基波无功电流";
            Category = "POWER Full";

            PowerCalculator.Make1PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (double U1, double I1, double REF, double ACR) =>
            {
                PowerCalcResult rst;
                PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, true, out rst);
                // The sign follows the cross product. U (1,0) with I (0,1) gives +0.5, and I
                // (0,−1) gives −0.5.
                double Q = (rst.Uacos * rst.Iasin - rst.Uasin * rst.Iacos) / 2;

                // For example, U (10,0) and I (0,4) give Q 20, U 7.07 and a result of 2.83.
                double U = System.Math.Sqrt((rst.Uacos * rst.Uacos + rst.Uasin * rst.Uasin) / 2);

                return Q / U;
            });
        }
    }
}

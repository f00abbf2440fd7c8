/*
 * Adds IP_FULL to the expression engine. It returns the a-phase active current: active power
 * divided by RMS voltage, both built from the cos and sin components that Calc3PhaseVector
 * produces.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class IP_FULL : Function
    {
        public IP_FULL()
            : base()
        {
            OrderNo = 33;
            Name = "IP_FULL";
            InterfaceDesc = "IP_FULL(U1,I1,REF,ACR)";
            Description = "计算单周期的单项基波有功电流";
            Category = "POWER Full";

            PowerCalculator.Make1PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (double U1, double I1, double REF, double ACR) =>
            {
                PowerCalcResult rst;
                // The b and c inputs are passed as -1, and only the a-phase fields of rst are read
                // afterwards.
                PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, true, out rst);

                // Halving turns peak products into RMS ones. For example, U (10,0) with I (4,0)
                // gives P 20, U 7.07 and a result of 2.83.
                double P = (rst.Uacos * rst.Iacos + rst.Uasin * rst.Iasin) / 2;

                double U = System.Math.Sqrt((rst.Uacos * rst.Uacos + rst.Uasin * rst.Uasin) / 2);

                return P / U;
            });
        }
    }
}

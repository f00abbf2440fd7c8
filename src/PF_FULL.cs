/*
 * Adds PF_FULL to the expression engine. It returns the a-phase power factor as active power over
 * apparent power, where the apparent power is rebuilt from the active and reactive cross products
 * of the a-phase cos and sin components.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class PF_FULL : Function
    {
        public PF_FULL()
            : base()
        {
            OrderNo = 35;
            Name = "PF_FULL";
            InterfaceDesc = "PF_FULL(U1,I1,REF,ACR)";
            Description = "计算单周期的单项基波功率因数";
            Category = "POWER Full";

            PowerCalculator.Make1PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (double U1, double I1, double REF, double ACR) =>
            {
                PowerCalcResult rst;
                PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, true, out rst);

                double P = (rst.Uacos * rst.Iacos + rst.Uasin * rst.Iasin) / 2;
                double Q = (rst.Uacos * rst.Iasin - rst.Uasin * rst.Iacos) / 2;
                // S equals |U|·|I|/2, so P/S is the cosine of the angle between the phasors. For
                // example, U (1,0) and I (1,1) give P 0.5, Q 0.5, S 0.707 and a result of 0.707.
                double S = System.Math.Sqrt(P * P + Q * Q);

                // The sign follows P. A zero voltage or zero current makes this 0/0.
                return P / S;
            });
        }
    }
}

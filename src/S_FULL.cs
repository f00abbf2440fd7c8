/*
 * Adds S_FULL to the expression engine. It returns the a-phase apparent power as √(P² + Q²) from
 * the halved dot and cross products of the cos/sin components, which equals |U|·|I|/2.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class S_FULL : Function
    {
        public S_FULL()
            : base()
        {
            OrderNo = 36;
            Name = "S_FULL";
            InterfaceDesc = "S_FULL(U1,I1,REF,ACR)";
            Description = "计算单周期的单项基波视在功率";
            Category = "POWER Full";

            PowerCalculator.Make1PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (double U1, double I1, double REF, double ACR) =>
            {
                PowerCalcResult rst;
                PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, true, out rst);
                // For example, U (10,0) and I (3,4) give P 15, Q 20 and S 25, which matches
                // 10·5/2.
                double P = (rst.Uacos * rst.Iacos + rst.Uasin * rst.Iasin) / 2;
                double Q = (rst.Uacos * rst.Iasin - rst.Uasin * rst.Iacos) / 2;
                // The result is never negative, whatever the signs of P and Q.
                return System.Math.Sqrt(P * P + Q * Q);
            });
        }
    }
}

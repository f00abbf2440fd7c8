/*
 * Adds PF_FULL_NEG to the expression engine. It uses the same component extraction as IP_FULL_NEG,
 * forms that component's active and reactive power, and returns their ratio to the apparent power.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class PF_FULL_NEG : Function
    {
        public PF_FULL_NEG()
            : base()
        {
            OrderNo = 16;
            Name = "PF_FULL_NEG";
            InterfaceDesc = "PF_FULL_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算单周期的基波负序功率因数";
            Category = "POWER Full";

            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (double U1, double U2, double U3,
                double I1, double I2, double I3,
                double REF, double ACR) =>
            {
                PowerCalcResult rst;
                PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out rst);

                // These rotations match IP_FULL_NEG. With a at (1,0), b at (−0.5,−0.866) and c at
                // (−0.5,0.866), the result is (1,0).
                double Uacos = (2 * rst.Uacos - rst.Ubcos - rst.Uccos - PowerCalculator.SQRT3 * (rst.Ubsin - rst.Ucsin)) / 6;
                double Uasin = (2 * rst.Uasin - rst.Ubsin - rst.Ucsin - PowerCalculator.SQRT3 * (rst.Uccos - rst.Ubcos)) / 6;
                double Iacos = (2 * rst.Iacos - rst.Ibcos - rst.Iccos - PowerCalculator.SQRT3 * (rst.Ibsin - rst.Icsin)) / 6;
                double Iasin = (2 * rst.Iasin - rst.Ibsin - rst.Icsin - PowerCalculator.SQRT3 * (rst.Iccos - rst.Ibcos)) / 6;

                // The 3/2 factors appear in P, Q and S alike and cancel in P/S, so only the angle
                // between the component phasors matters.
                double P = (Uacos * Iacos + Uasin * Iasin) * 3 / 2;
                double Q = (Uacos * Iasin - Uasin * Iacos) * 3 / 2;
                double S = System.Math.Sqrt(P * P + Q * Q);

                // For example, V (1,0) and I (1,1) give P 1.5, Q 1.5, S 2.12 and a result of
                // 0.707. A zero voltage or zero current component gives 0/0.
                return P / S;
            });
        }
    }
}

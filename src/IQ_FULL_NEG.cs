/*
 * Adds IQ_FULL_NEG to the expression engine. It uses the same component extraction as IP_FULL_NEG,
 * but returns the reactive current: the three-phase cross-product power of that component divided
 * by √3 times U, where U is √3 times its RMS voltage.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class IQ_FULL_NEG : Function
    {
        public IQ_FULL_NEG()
            : base()
        {
            OrderNo = 13;
            Name = "IQ_FULL_NEG";
            InterfaceDesc = "IQ_FULL_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算单周期的基波负序无功电流";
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

                // These are the same rotations as in IP_FULL_NEG. With a at (1,0), b at
                // (−0.5,−0.866) and c at (−0.5,0.866), the result is (1,0).
                double Uacos = (2 * rst.Uacos - rst.Ubcos - rst.Uccos - PowerCalculator.SQRT3 * (rst.Ubsin - rst.Ucsin)) / 6;
                double Uasin = (2 * rst.Uasin - rst.Ubsin - rst.Ucsin - PowerCalculator.SQRT3 * (rst.Uccos - rst.Ubcos)) / 6;
                double Iacos = (2 * rst.Iacos - rst.Ibcos - rst.Iccos - PowerCalculator.SQRT3 * (rst.Ibsin - rst.Icsin)) / 6;
                double Iasin = (2 * rst.Iasin - rst.Ibsin - rst.Icsin - PowerCalculator.SQRT3 * (rst.Iccos - rst.Ibcos)) / 6;
                
                // The sign comes from the cross product. For example, V (1,0) and I (0,2) give Q
                // 3, U 1.22 and a result of 1.414, while I (0,−2) gives −1.414. A zero voltage
                // component gives 0/0.
                double Q = (Uacos * Iasin - Uasin * Iacos) * 3 / 2;
                double U = System.Math.Sqrt((Uasin * Uasin + Uacos * Uacos) * 3 / 2);

                return Q / (U * PowerCalculator.SQRT3);
            });
        }
    }
}

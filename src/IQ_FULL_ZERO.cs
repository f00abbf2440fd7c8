/*
 * Adds IQ_FULL_ZERO to the expression engine. It averages the three phasors of voltage and of
 * current into one component each, then returns that component's reactive current with the same
 * scaling as IQ_FULL_POS.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class IQ_FULL_ZERO : Function
    {
        public IQ_FULL_ZERO()
            : base()
        {
            OrderNo = 14;
            Name = "IQ_FULL_ZERO";
            InterfaceDesc = "IQ_FULL_ZERO(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算单周期的基波零序无功电流";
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

                // A plain average, so a balanced 120° set of phases cancels to zero.
                double Uacos = (rst.Uacos + rst.Ubcos + rst.Uccos) / 3;
                double Uasin = (rst.Uasin + rst.Ubsin + rst.Ucsin) / 3;
                double Iacos = (rst.Iacos + rst.Ibcos + rst.Iccos) / 3;
                double Iasin = (rst.Iasin + rst.Ibsin + rst.Icsin) / 3;

                // The sign follows the cross product of the averaged components. When the averaged
                // voltage is zero, both Q and U vanish and the result is 0/0, which is NaN.
                double Q = (Uacos * Iasin - Uasin * Iacos) * 3 / 2;
                double U = System.Math.Sqrt((Uasin * Uasin + Uacos * Uacos) * 3 / 2);

                return Q / (U * PowerCalculator.SQRT3);
            });
        }
    }
}

/*
 * Adds IP_FULL_ZERO to the expression engine. It averages the three voltage phasors and the three
 * current phasors into one component each, then returns that component's active current using the
 * same power and voltage scaling as IP_FULL_POS.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class IP_FULL_ZERO : Function
    {
        public IP_FULL_ZERO()
            : base()
        {
            OrderNo = 11;
            Name = "IP_FULL_ZERO";
            InterfaceDesc = "IP_FULL_ZERO(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算单周期的基波零序有功电流";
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

                // A plain average of the three phases. Three equal phasors (1,0) give (1,0), while
                // a balanced 120° set cancels to (0,0).
                double Uacos = (rst.Uacos + rst.Ubcos + rst.Uccos) / 3;
                double Uasin = (rst.Uasin + rst.Ubsin + rst.Ucsin) / 3;
                double Iacos = (rst.Iacos + rst.Ibcos + rst.Iccos) / 3;
                double Iasin = (rst.Iasin + rst.Ibsin + rst.Icsin) / 3;

                double P = (Uacos * Iacos + Uasin * Iasin) * 3 / 2;
                double U = System.Math.Sqrt((Uasin * Uasin + Uacos * Uacos) * 3 / 2);

                // When the three voltages cancel, P and U are both zero and the result is 0/0,
                // which is NaN in double arithmetic.
                return P / (U * PowerCalculator.SQRT3);
            });
        }
    }
}

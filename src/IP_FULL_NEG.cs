/*
 * Adds IP_FULL_NEG to the expression engine. It extracts one symmetrical component from the three
 * voltage phasors and the three current phasors, then returns that component's three-phase active
 * power divided by √3 times U, where U is itself √3 times the component's RMS voltage.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class IP_FULL_NEG : Function
    {
        public IP_FULL_NEG()
            : base()
        {
            OrderNo = 10;
            Name = "IP_FULL_NEG";
            InterfaceDesc = "IP_FULL_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算单周期的基波负序有功电流";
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

                // The √3 terms turn the b and c phasors by 120° in opposite senses before the
                // three are averaged, mirroring IP_FULL_POS. With a at (1,0), b at (−0.5,−0.866)
                // and c at (−0.5,0.866), this gives (1,0) here and (0,0) there.
                double Uacos = (2 * rst.Uacos - rst.Ubcos - rst.Uccos - PowerCalculator.SQRT3 * (rst.Ubsin - rst.Ucsin)) / 6;
                double Uasin = (2 * rst.Uasin - rst.Ubsin - rst.Ucsin - PowerCalculator.SQRT3 * (rst.Uccos - rst.Ubcos)) / 6;
                double Iacos = (2 * rst.Iacos - rst.Ibcos - rst.Iccos - PowerCalculator.SQRT3 * (rst.Ibsin - rst.Icsin)) / 6;
                double Iasin = (2 * rst.Iasin - rst.Ibsin - rst.Icsin - PowerCalculator.SQRT3 * (rst.Iccos - rst.Ibcos)) / 6;
                
                // Multiplying by 3 covers three phases and dividing by 2 converts peak values. The
                // result is the component's RMS current in phase with its voltage: V (1,0) and I
                // (2,0) give P 3, U 1.22 and 1.414. A zero voltage component makes both P and U
                // zero, so the result is 0/0.
                double P = (Uacos * Iacos + Uasin * Iasin) * 3 / 2;
                double U = System.Math.Sqrt((Uasin * Uasin + Uacos * Uacos) * 3 / 2);

                return P / (U * PowerCalculator.SQRT3);
            });
        }
    }
}

/*
 * Registers U_HALF_ZERO, an eight-argument three-phase function evaluated over half periods. It
 * averages the three voltage phases' cos coefficients and sin coefficients separately, then
 * returns the square root of 3/2 times the squared magnitude of that average.
 */
using Jace;
using System;

namespace MelviRix.Math
{
    public class U_HALF_ZERO : Function
    {
        public U_HALF_ZERO()
        {
            OrderNo = 2;
            Name = "U_HALF_ZERO";
            InterfaceDesc = "U_HALF_ZERO(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算半周期的基波负序电压";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("U_HALF_ZERO",
                (U1, U2, U3, I1, I2, I3, REF, ACR) =>
                {
                    PowerCalcResult result;
                    PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out result);
                    double Ucos = (result.Uacos + result.Ubcos + result.Uccos) / 3;
                    double Usin = (result.Uasin + result.Ubsin + result.Ucsin) / 3;

                    // Example: averages Ucos 1 and Usin 0 give sqrt(1.5) ≈ 1.22. Any NaN
                    // coefficient, as when no window exists, makes the result NaN.
                    return System.Math.Sqrt((Usin * Usin + Ucos * Ucos) * 3 / 2);
                });
        }
    }
}

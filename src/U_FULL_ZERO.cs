/*
 * Registers an eight-argument function that computes three-phase vectors through the shared
 * PowerCalculator and returns a scaled magnitude of the mean of the three voltage cos and sin
 * parts.
 */
using System;

namespace MelviRix.Math
{
    public class U_FULL_ZERO : Function
    {
        public U_FULL_ZERO()
        {
            OrderNo = 2;
            Name = "U_FULL_ZERO";
            InterfaceDesc = "U_FULL_ZERO(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算单周期的基波负序电压";
            Category = "POWER Full";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        #region 函数

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("U_FULL_ZERO",
                (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) =>
                {
                    PowerCalcResult result;
                    PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out result);
                    // With Uacos, Ubcos and Uccos all 1 and every sin part 0, cos is 1, sin is 0
                    // and the return is sqrt(1.5), about 1.22.
                    var cos = (result.Uacos + result.Ubcos + result.Uccos) / 3;
                    var sin = (result.Uasin + result.Ubsin + result.Ucsin) / 3;
                    return System.Math.Sqrt((sin * sin + cos * cos) * 3 / 2);
                });
        }

        #endregion
    }
}

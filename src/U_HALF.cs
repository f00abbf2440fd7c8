/*
 * Registers U_HALF, which returns the RMS voltage of U1's fundamental from the phase-a components
 * of a vector calculation.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期功率计算
    /// </summary>
    public class U_HALF : Function
    {
        public U_HALF()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 30;
            //函数名称
            Name = "U_HALF";
            InterfaceDesc = "U_HALF(U1,I1,REF,ACR)";
            Description = "计算半周期的单项基波电压";
            Category = "POWER Half";
            PowerCalculator.Make1PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("U_HALF", (U1, I1, REF, ACR) =>
            {
                PowerCalcResult result;
                //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, false, out result);

                // Only the voltage components are read, so I1 does not affect the result. Halving
                // the squared magnitude converts amplitude to RMS; for example, Uacos=3 and
                // Uasin=4 give ≈ 3.54.
                return System.Math.Sqrt((result.Uacos * result.Uacos + result.Uasin * result.Uasin) / 2d);
            });
        }
    }
}

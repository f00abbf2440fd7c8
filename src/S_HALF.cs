/*
 * Registers S_HALF, which computes apparent power as the magnitude of the P_HALF and Q_HALF
 * expressions, both built from the same phase-a components of one vector calculation.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期视在功率计算
    /// </summary>
    public class S_HALF : Function
    {
        public S_HALF()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 36;
            //函数名称
            Name = "S_HALF";
            InterfaceDesc = "S_HALF(U1,I1,REF,ACR)";
            Description = "计算半周期的单项基波视在功率";
            Category = "POWER Half";
            PowerCalculator.Make1PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("S_HALF", (U1, I1, REF, ACR) =>
            {
                PowerCalcResult result;

                //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, false, out result);

                double WP = (result.Uacos * result.Iacos + result.Uasin * result.Iasin) * 3 / 2;
                double WQ = (result.Uacos * result.Iasin - result.Uasin * result.Iacos) * 3 / 2;

                // Squaring drops the signs of WP and WQ, so the result is never negative. For
                // example, WP=30 and WQ=40 give 50.
                return System.Math.Sqrt(WP * WP + WQ * WQ);
            });
        }
    }
}

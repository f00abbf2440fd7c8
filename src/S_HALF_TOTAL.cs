/*
 * Registers S_HALF_TOTAL, which runs the single-phase RMS calculation once per voltage/current
 * pair and returns the sum of the three S values.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期视在功率计算
    /// 按极性计算
    /// </summary>
    public class S_HALF_TOTAL : Function
    {
        public S_HALF_TOTAL()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 55;
            //函数名称
            Name = "S_HALF_TOTAL";
            InterfaceDesc = "S_HALF_TOTAL(U1,I1,U2,I2,U3,I3,REF,ACR)";
            Description = "计算半周期的三相总视在功率";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("S_HALF_TOTAL", (U1, I1, U2, I2, U3, I3, REF, ACR) =>
            {
                // Arguments come as per-phase voltage/current pairs (U1,I1,U2,I2,U3,I3), matching
                // InterfaceDesc.
                RmsCalcResult result;
                RmsCalcResult result2;
                RmsCalcResult result3;

                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, false, out result);
                PowerCalculator.Instance.CalcPhaseRms(U2, I2, REF, ACR, false, out result2);
                PowerCalculator.Instance.CalcPhaseRms(U3, I3, REF, ACR, false, out result3);

                // The three values are added directly. For example, 100 + 110 + 90 gives 300.
                return result.S + result2.S + result3.S;
            });
        }
    }
}

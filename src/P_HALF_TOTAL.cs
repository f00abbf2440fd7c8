/*
 * Registers P_HALF_TOTAL, which runs the single-phase RMS calculation once for each
 * voltage/current pair and returns the sum of the three P values.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期功率计算
    /// 按极性计算
    /// </summary>
    public class P_HALF_TOTAL : Function
    {
        public P_HALF_TOTAL()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 51;
            //函数名称
            Name = "P_HALF_TOTAL";
            InterfaceDesc = "P_HALF_TOTAL(U1,I1,U2,I2,U3,I3,REF,ACR)";
            Description = "计算半周期的三相总有功功率";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("P_HALF_TOTAL",
                    (U1, I1, U2, I2, U3, I3, REF, ACR) =>
                    {
                        // The lambda takes its arguments as voltage/current pairs per phase
                        // (U1,I1,U2,I2,U3,I3), matching InterfaceDesc, and each pair feeds its own
                        // CalcPhaseRms call.
                        RmsCalcResult result;
                        RmsCalcResult result2;
                        RmsCalcResult result3;

                        //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                        PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, false, out result);
                        PowerCalculator.Instance.CalcPhaseRms(U2, I2, REF, ACR, false, out result2);
                        PowerCalculator.Instance.CalcPhaseRms(U3, I3, REF, ACR, false, out result3);

                        // This is a signed sum, so a phase with negative P lowers the total. For
                        // example, 100 + 120 + (-20) gives 200.
                        return result.P + result2.P + result3.P;
                    });
        }
    }
}

using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期电压计算
    /// </summary>
    public class U_HALF_TOTAL : Function
    {
        /// <summary>
        /// Mean of the three phase-voltage RMS values.
        /// </summary>
        public U_HALF_TOTAL()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 50;
            //函数名称
            Name = "U_HALF_TOTAL";
            InterfaceDesc = "U_HALF_TOTAL(U1,I1,U2,I2,U3,I3,REF,ACR)";
            Description = "计算半周期的三相总电压有效值";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("U_HALF_TOTAL", (U1, I1, U2, I2, U3, I3, REF, ACR) =>
            {
                RmsCalcResult result;
                RmsCalcResult result2;
                RmsCalcResult result3;

                //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, false, out result);
                PowerCalculator.Instance.CalcPhaseRms(U2, I2, REF, ACR, false, out result2);
                PowerCalculator.Instance.CalcPhaseRms(U3, I3, REF, ACR, false, out result3);

                // The mean, as in U_FULL_TOTAL. Example: three phases at 220 V return 220.
                return (result.Urms + result2.Urms + result3.Urms) / 3;
            });
        }
    }
}

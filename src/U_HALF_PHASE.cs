/*
 * Registers U_HALF_PHASE, which returns the Urms field of the single-phase RMS calculation on U1
 * and I1 without further arithmetic.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期电压计算
    /// </summary>
    public class U_HALF_PHASE : Function
    {
        public U_HALF_PHASE()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 40;
            //函数名称
            Name = "U_HALF_PHASE";
            InterfaceDesc = "U_HALF_PHASE(U1,I1,REF,ACR)";
            Description = "计算半周期的单相电压有效值";
            Category = "POWER Half";
            PowerCalculator.Make1PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("U_HALF_PHASE", (U1, I1, REF, ACR) =>
            {
                RmsCalcResult result;

                //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, false, out result);

                // Urms comes from CalcPhaseRms, not from the cos/sin components that U_HALF uses.
                return result.Urms;
            });
        }
    }
}

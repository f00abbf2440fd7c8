/*
 * Registers P_HALF_PHASE, which returns the P field of the single-phase RMS calculation
 * PowerCalculator performs on U1 and I1, with no further arithmetic here.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期功率计算
    /// 按极性计算
    /// </summary>
    public class P_HALF_PHASE : Function
    {
        public P_HALF_PHASE()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 41;
            //函数名称
            Name = "P_HALF_PHASE";
            InterfaceDesc = "P_HALF_PHASE(U1,I1,REF,ACR)";
            Description = "计算半周期的单相有功功率";
            Category = "POWER Half";
            PowerCalculator.Make1PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("P_HALF_PHASE",
                (U1, I1, REF, ACR) =>
                {
                    // This uses RmsCalcResult from CalcPhaseRms, not the cos/sin components of
                    // PowerCalcResult that P_HALF works from.
                    RmsCalcResult result;

                    //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                    PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, false, out result);

                    return result.P;
                });
        }
    }
}

/*
 * Registers S_HALF_PHASE, which returns the S field of the single-phase RMS calculation on U1 and
 * I1 without further arithmetic.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期视在功率计算
    /// 按极性计算
    /// </summary>
    public class S_HALF_PHASE : Function
    {
        public S_HALF_PHASE()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 45;
            //函数名称
            Name = "S_HALF_PHASE";
            InterfaceDesc = "S_HALF_PHASE(U1,I1,REF,ACR)";
            Description = "计算半周期的单相视在功率";
            Category = "POWER Half";
            PowerCalculator.Make1PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("S_HALF_PHASE", (U1, I1, REF, ACR) =>
            {
                RmsCalcResult result;

                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, false, out result);

                // S comes from CalcPhaseRms, not from the cos/sin components that S_HALF uses.
                return result.S;
            });
        }
    }
}

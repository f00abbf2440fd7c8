/*
 * Registers Q_HALF, which computes reactive power from the phase-a cos/sin components of a vector
 * calculation on U1 and I1, using the same 3/2 scale as P_HALF.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期功率计算
    /// </summary>
    public class Q_HALF : Function
    {
        public Q_HALF()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 32;
            //函数名称
            Name = "Q_HALF";
            InterfaceDesc = "Q_HALF(U1,I1,REF,ACR)";
            Description = "计算半周期的单项基波无功功率";
            Category = "POWER Half";
            PowerCalculator.Make1PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("Q_HALF", (U1, I1, REF, ACR) =>
            {
                PowerCalcResult result;

                //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, false, out result);

                // Cross product of the voltage and current vectors. For example, Uacos=10 and
                // Iasin=2 with the other terms zero give 20·3/2 = 30; in-phase vectors give 0.
                return (result.Uacos * result.Iasin - result.Uasin * result.Iacos) * 3d / 2;
            });
        }
    }
}

/*
 * Registers P_HALF, which computes the active power of one channel pair from the cos/sin
 * components that PowerCalculator returns for a single voltage and a single current.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期功率计算
    /// </summary>
    public class P_HALF : Function
    {
        public P_HALF()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 31;
            //函数名称
            Name = "P_HALF";
            InterfaceDesc = "P_HALF(U1,I1,REF,ACR)";
            Description = "计算半周期的单项基波有功功率";
            Category = "POWER Half";
            PowerCalculator.Make1PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            
            Context.Calculator.AddFunction("P_HALF",
                                                                (U1, I1, REF, ACR) =>
                                                                {
                                                                    // U1 and I1 go into the phase-a voltage and current
                                                                    // slots, and -1 fills the b and c slots, so only the
                                                                    // phase-a fields of result are read below.
                                                                    PowerCalcResult result;

                                                                    //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                                                                    PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, false, out result);
                                                                    // Dot product of the voltage and current vectors,
                                                                    // scaled by 3/2. For example, Uacos=10 and Iacos=2
                                                                    // with zero sines give 20·3/2 = 30, and vectors 90°
                                                                    // apart give 0.
                                                                    return ((result.Uacos*result.Iacos + result.Uasin*result.Iasin)* 3d / 2);
                                                                });
        }
    }
}

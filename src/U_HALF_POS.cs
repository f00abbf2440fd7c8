/*
 * Registers U_HALF_POS. After one three-phase vector calculation, it folds the three voltages into
 * the same sequence phasor as P_HALF_POS and returns that phasor's length scaled by √(3/2). The
 * current channels are passed along but not read.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期功率计算 正序
    /// 按极性计算 正序
    /// </summary>
    public class U_HALF_POS : Function
    {
        public U_HALF_POS()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 0;
            //函数名称
            Name = "U_HALF_POS";
            InterfaceDesc = "U_HALF_POS(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算半周期的基波正序电压";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            
            Context.Calculator.AddFunction("U_HALF_POS", 
                                                                (U1, U2, U3, I1, I2, I3, REF, ACR) =>
                                                                {
                                                                    PowerCalcResult result;

                                                                    //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                                                                    PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out result);

                                                                    // Differs from U_HALF_NEG only in the sign of the √3
                                                                    // term. For example, Uacos=6 alone gives UAa=2, and
                                                                    // adding Ubsin=√3 gives UAa=2.5.
                                                                    double UAa = (2 * result.Uacos - result.Ubcos - result.Uccos - PowerCalculator.SQRT3 * (result.Ucsin - result.Ubsin)) / 6.0;
                                                                    double UAb = (2 * result.Uasin - result.Ubsin - result.Ucsin - PowerCalculator.SQRT3 * (result.Ubcos - result.Uccos)) / 6.0;
                                                                   
                                                                    // With UAa=2 and UAb=0 the result is √(4·3/2) = √6 ≈
                                                                    // 2.45. The result is never negative.
                                                                    return System.Math.Sqrt((UAb * UAb + UAa * UAa) * 3 / 2);

                                                                });
        }
    }
}

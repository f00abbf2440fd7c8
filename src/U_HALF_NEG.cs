/*
 * Registers U_HALF_NEG. After one three-phase vector calculation, it folds the three voltages into
 * the same sequence phasor as P_HALF_NEG and returns its length scaled by √(3/2). The current
 * channels are passed along but not read.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期功率计算 负序
    /// 按极性计算 负序
    /// </summary>
    public class U_HALF_NEG : Function
    {
        public U_HALF_NEG()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 1;
            //函数名称
            Name = "U_HALF_NEG";
            InterfaceDesc = "U_HALF_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算半周期的基波负序电压";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            
            Context.Calculator.AddFunction("U_HALF_NEG", 
                                                                (U1, U2, U3, I1, I2, I3, REF, ACR) =>
                                                                {
                                                                    PowerCalcResult result;
                                                                    //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                                                                    PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out result);
                                                                    // Example: Uacos=6 with every other component zero
                                                                    // gives UAa=2 and UAb=0.
                                                                    double UAa = (2 * result.Uacos - result.Ubcos - result.Uccos - PowerCalculator.SQRT3 * (result.Ubsin - result.Ucsin)) / 6.0;
                                                                    double UAb = (2 * result.Uasin - result.Ubsin - result.Ucsin - PowerCalculator.SQRT3 * (result.Uccos - result.Ubcos)) / 6.0;

                                                                    // Continuing the example, √(4·3/2) = √6 ≈ 2.45. The
                                                                    // result is never negative.
                                                                    return System.Math.Sqrt((UAb * UAb + UAa * UAa) * 3 / 2);

                                                                });
        }
    }
}

/*
 * Registers S_HALF_POS. It builds the same sequence phasors as P_HALF_POS, forms their 3/2-scaled
 * dot and cross products, and returns the length of that pair as apparent power. WP and WQ match
 * what P_HALF_POS and Q_HALF_POS return for the same inputs.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期视在功率计算 正序
    /// 按极性计算 正序
    /// </summary>
    public class S_HALF_POS : Function
    {
        public S_HALF_POS()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 18;
            //函数名称
            Name = "S_HALF_POS";
            InterfaceDesc = "S_HALF_POS(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算半周期的基波正序视在功率";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            
            Context.Calculator.AddFunction("S_HALF_POS", 
                                                                (U1, U2, U3, I1, I2, I3, REF, ACR) =>
                                                                {
                                                                    PowerCalcResult result;
                                                                    //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                                                                    PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false,out result);

                                                                    // Same expression as in P_HALF_POS. For example,
                                                                    // Uacos=6 alone gives UAa=2, and adding Ubsin=√3
                                                                    // raises UAa to 2.5.
                                                                    double UAa = (2*result.Uacos - result.Ubcos - result.Uccos - PowerCalculator.SQRT3*(result.Ucsin - result.Ubsin))/6.0;
                                                                    double UAb = (2*result.Uasin - result.Ubsin - result.Ucsin - PowerCalculator.SQRT3*(result.Ubcos - result.Uccos))/6.0;
                                                                    double IAa = (2*result.Iacos - result.Ibcos - result.Iccos - PowerCalculator.SQRT3*(result.Icsin - result.Ibsin))/6.0;
                                                                    double IAb = (2*result.Iasin - result.Ibsin - result.Icsin - PowerCalculator.SQRT3*(result.Ibcos - result.Iccos))/6.0;
                                                                    // Example: UAa=2, UAb=0 with IAa=1, IAb=1 give WP =
                                                                    // 2·1·3/2 = 3 and WQ = 2·1·3/2 = 3.
                                                                    double WP = (UAa*IAa + UAb*IAb)*3/2;
                                                                    double WQ = (UAa*IAb - UAb*IAa)*3/2;

                                                                    // Continuing the example, √(9 + 9) ≈ 4.24. Squaring
                                                                    // discards the signs of WP and WQ, so the result is
                                                                    // never negative.
                                                                    return System.Math.Sqrt(WP*WP + WQ*WQ);
                                                                });
        }
    }
}

/*
 * Registers Q_HALF_POS. Using the same sequence phasors as P_HALF_POS, it returns their 3/2-scaled
 * cross product, whose sign tells which phasor leads.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期功率计算 正序
    /// 按极性计算 正序
    /// </summary>
    public class Q_HALF_POS : Function
    {
        public Q_HALF_POS()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 6;
            //函数名称
            Name = "Q_HALF_POS";
            InterfaceDesc = "Q_HALF_POS(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算半周期的基波正序无功功率";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            
            Context.Calculator.AddFunction("Q_HALF_POS",
                (U1, U2, U3, I1, I2, I3, REF, ACR) =>
                    {
                        PowerCalcResult result;
                        //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                        PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false,out result);

                        // This is the same expression as in P_HALF_POS and S_HALF_POS, so Uacos=6
                        // alone gives UAa=2 and UAb=0.
                        double UAa = (2*result.Uacos - result.Ubcos - result.Uccos - PowerCalculator.SQRT3*
                                      (result.Ucsin - result.Ubsin))/
                                     6.0;
                        double UAb = (2*result.Uasin - result.Ubsin - result.Ucsin - PowerCalculator.SQRT3*
                                      (result.Ubcos - result.Uccos))/
                                     6.0;
                        double IAa = (2*result.Iacos - result.Ibcos - result.Iccos - PowerCalculator.SQRT3*
                                      (result.Icsin - result.Ibsin))/
                                     6.0;
                        double IAb = (2*result.Iasin - result.Ibsin - result.Icsin - PowerCalculator.SQRT3*
                                      (result.Ibcos - result.Iccos))/
                                     6.0;
                        // Example: UAa=2, UAb=0, IAa=0 and IAb=1 give 3. Swapping the roles of
                        // voltage and current flips the sign, and parallel phasors give 0.
                        return ((UAa*IAb - UAb*IAa)*3/2);
                    });
        }
    }
}

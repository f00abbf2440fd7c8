/*
 * Registers P_HALF_NEG. One three-phase vector calculation yields cos/sin components for all three
 * voltages and currents. Each set of three is folded into a single sequence phasor by the formula
 * below, and the result is the 3/2-scaled dot product of the voltage and current phasors.
 * Q_HALF_NEG, S_HALF_NEG and U_HALF_NEG use the same phasor formula, and the _POS files differ
 * from it only in the sign of the √3 term.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期功率计算 负序
    /// 按极性计算 负序
    /// </summary>
    public class P_HALF_NEG : Function
    {
        public P_HALF_NEG()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 4;
            //函数名称
            Name = "P_HALF_NEG";
            InterfaceDesc = "P_HALF_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算半周期的基波负序有功功率";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            
            Context.Calculator.AddFunction("P_HALF_NEG", 
                                                                (U1, U2, U3, I1, I2, I3, REF, ACR) =>
                                                                {
                                                                    PowerCalcResult result;
                                                                    //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                                                                    PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out result);

                                                                    // Real part: twice phase a minus phases b and c,
                                                                    // minus √3 times the b-minus-c difference of the
                                                                    // sine components, all over 6. For example, Uacos=6
                                                                    // with every other component zero gives UAa=2 and
                                                                    // UAb=0.
                                                                    double UAa = (2 * result.Uacos - result.Ubcos - result.Uccos - PowerCalculator.SQRT3 * (result.Ubsin - result.Ucsin)) / 6.0;
                                                                    double UAb = (2 * result.Uasin - result.Ubsin - result.Ucsin - PowerCalculator.SQRT3 * (result.Uccos - result.Ubcos)) / 6.0;
                                                                    double IAa = (2 * result.Iacos - result.Ibcos - result.Iccos - PowerCalculator.SQRT3 * (result.Ibsin - result.Icsin)) / 6.0;
                                                                    double IAb = (2 * result.Iasin - result.Ibsin - result.Icsin - PowerCalculator.SQRT3 * (result.Iccos - result.Ibcos)) / 6.0;
                                                                    // With that example voltage and a current of only
                                                                    // Iacos=3 (IAa=1, IAb=0), the return is 2·1·3/2 = 3.
                                                                    return ((UAa * IAa + UAb * IAb) * 3 / 2);

                                                                });
        }
    }
}

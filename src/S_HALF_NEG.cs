/*
 * Registers S_HALF_NEG. It builds the same sequence phasors as P_HALF_NEG, forms both the dot
 * product (active part) and the cross product (reactive part) with the 3/2 scale, and returns the
 * length of that pair.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期视在功率计算 负序
    /// 按极性计算 负序
    /// </summary>
    public class S_HALF_NEG : Function
    {
        public S_HALF_NEG()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 19;
            //函数名称
            Name = "S_HALF_NEG";
            InterfaceDesc = "S_HALF_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算半周期的基波负序视在功率";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            
            Context.Calculator.AddFunction("S_HALF_NEG", 
                 (U1, U2, U3, I1, I2, I3, REF, ACR) =>
                 {
                     PowerCalcResult result;
                     //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                     PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out result);

                     double UAa = (2 * result.Uacos - result.Ubcos - result.Uccos - PowerCalculator.SQRT3 * (result.Ubsin - result.Ucsin)) / 6.0;
                     double UAb = (2 * result.Uasin - result.Ubsin - result.Ucsin - PowerCalculator.SQRT3 * (result.Uccos - result.Ubcos)) / 6.0;
                     double IAa = (2 * result.Iacos - result.Ibcos - result.Iccos - PowerCalculator.SQRT3 * (result.Ibsin - result.Icsin)) / 6.0;
                     double IAb = (2 * result.Iasin - result.Ibsin - result.Icsin - PowerCalculator.SQRT3 * (result.Iccos - result.Ibcos)) / 6.0;
                     // WP and WQ equal what P_HALF_NEG and Q_HALF_NEG return for the same inputs.
                     double WP = (UAa * IAa + UAb * IAb) * 3 / 2;
                     double WQ = (UAa * IAb - UAb * IAa) * 3 / 2;

                     // Example: WP=3 and WQ=4 give 5. The result is zero only when both parts are
                     // zero.
                     return System.Math.Sqrt(WP * WP + WQ * WQ);
                 });
        }
    }
}

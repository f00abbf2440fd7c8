/*
 * Registers S_HALF_ZERO. After one three-phase vector calculation, it averages the three phases'
 * cos and sin components into zero-sequence voltage and current phasors. It then returns the
 * length of their 3/2-scaled dot and cross products, the same PP and QQ that PF_HALF_ZERO divides.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期视在功率计算 零序
    /// </summary>
    public class S_HALF_ZERO : Function
    {
        public S_HALF_ZERO()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 20;
            //函数名称
            Name = "S_HALF_ZERO";
            InterfaceDesc = "S_HALF_ZERO(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算半周期的基波零序有功功率";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("S_HALF_ZERO", (U1, U2, U3, I1, I2, I3, REF, ACR) =>
                {
                    PowerCalcResult result;
                    //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                    PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out result);

                    //零序
                    double Ua = (result.Uacos + result.Ubcos + result.Uccos) / 3;
                    double Ub = (result.Uasin + result.Ubsin + result.Ucsin) / 3;
                    double Ia = (result.Iacos + result.Ibcos + result.Iccos) / 3;
                    double Ib = (result.Iasin + result.Ibsin + result.Icsin) / 3;

                    // PP and QQ equal what P_HALF_ZERO and Q_HALF_ZERO return for the same inputs.
                    double PP = (Ua * Ia + Ub * Ib) * 3d / 2;
                    double QQ = (Ua * Ib - Ub * Ia) * 3d / 2;
                    // Example: PP=3 and QQ=4 give 5. The result is 0 whenever either zero-sequence
                    // average is zero.
                    return System.Math.Sqrt(PP * PP + QQ * QQ);
                });
        }
    }
}

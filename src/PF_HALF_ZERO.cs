/*
 * Registers PF_HALF_ZERO with the calculator. Each call runs one three-phase vector calculation
 * and averages the three voltage and the three current cos/sin components into one zero-sequence
 * phasor each. It then divides the active power of those phasors by their apparent power, so the
 * value carries the sign of the active power and lies between -1 and 1.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期极性计算的零序功率因数
    /// </summary>
    public class PF_HALF_ZERO : Function
    {
        public PF_HALF_ZERO()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 17;
            //函数名称
            Name = "PF_HALF_ZERO";
            InterfaceDesc = "PF_HALF_ZERO(U1,U2,U3,I1,I2,I3,REF,ACR)";
            Description = "计算半周期的基波零序功率因数";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("PF_HALF_ZERO", 
                (U1, U2, U3, I1, I2, I3, REF, ACR) =>
                {
                    PowerCalcResult result;
                    //2015年3月19日18:18:45 半周期计算，需要进行半周期相位补偿
                    PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out result);

                    //零序
                    double Ua = (result.Uacos + result.Ubcos + result.Uccos)/3;
                    double Ub = (result.Uasin + result.Ubsin + result.Ucsin)/3;
                    
                    double Ia = (result.Iacos + result.Ibcos + result.Iccos)/3;
                    double Ib = (result.Iasin + result.Ibsin + result.Icsin)/3;

                    // PP and QQ share the 3/2 factor, so it cancels in PP/SS. If the zero-sequence
                    // voltage or current is zero, PP and SS are both 0 and the division yields
                    // NaN.
                    double PP = ((Ua*Ia + Ub*Ib)*3)/2;
                    double QQ = ((Ua*Ib - Ub*Ia)*3)/2;
                    double SS = System.Math.Sqrt(PP*PP + QQ*QQ);
                    return PP/SS; //功率因数
                });
        }
    }
}

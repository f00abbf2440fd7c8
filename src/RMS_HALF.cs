/*
 * Registers RMS_HALF, which returns the RMS value of a single channel's fundamental, computed from
 * its cos/sin components.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期有效值计算
    /// 单相
    /// 用于计算电压半周期最高RMS值
    /// </summary>
    public class RMS_HALF : Function
    {
        public RMS_HALF()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 90;
            //函数名称
            Name = "RMS_HALF";
            InterfaceDesc = "RMS_HALF(I1,REF,ACR)";
            Description = "计算半周期的单项基波RMS均值";
            Category = "POWER Half";
            PowerCalculator.Make1PhaseVariable(Variables);
            // After this removal the lambda takes three arguments, one fewer than the other
            // Make1PhaseVariable functions in this family.
            Variables.RemoveAt(0);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("RMS_HALF", 
                (I1, REF, ACR) =>
                {
                    PowerCalcResult result;
                    // I1 goes into the phase-a voltage slot, so its components appear in Uacos and
                    // Uasin.
                    PowerCalculator.Instance.Calc3PhaseVector(I1, -1, -1, -1, -1, -1, REF, ACR, false, out result);
                    // Halving the squared magnitude before the root turns amplitude into RMS. For
                    // example, Uacos=3 and Uasin=4 give √(25/2) ≈ 3.54.
                    return System.Math.Sqrt((result.Uacos*result.Uacos + result.Uasin*result.Uasin)/2d);
                });
        }
    }
}

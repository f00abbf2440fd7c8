/*
 * Declares the POST_HALF expression with a tag-index parameter U and two string parameters, T1 and
 * T2, and registers it with the calculator under the same name.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期数据的增强运算
    /// 
    /// </summary>
    public class POST_HALF : Function
    {
        public POST_HALF()
        {                
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 99;
            //函数名称
            Name = "POST_HALF";
            InterfaceDesc = "POST_HALF(U,T1,T2)";
            Description = "低穿数据半周期的增强运算";
            Category = "POWER Half";

            Variables.Add(new Parameter("U", "A1", "半周期基波正序电压的演算通道编号", ParamTypes.TagIndex));
            Variables.Add(new Parameter("T1", "T1", "电压跌落时刻数据编号", ParamTypes.String));
            Variables.Add(new Parameter("T2", "T2", "电压恢复时刻数据编号", ParamTypes.String));
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("POST_HALF", (U, T1, T2) =>
            {
                // The registered body ignores U, T1 and T2 and yields NaN on every call, so any
                // expression using POST_HALF evaluates to NaN.
                return double.NaN;
            });
        }
    }
}

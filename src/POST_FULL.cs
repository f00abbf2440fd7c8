/*
 * Defines a function named POST_FULL with a voltage channel and two string parameters, in the
 * POWER Full category. RegisteFunction binds a three-argument body under that name in the
 * context's calculation engine.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 这个类型用来计算低穿曲线的全周期电压量
    /// </summary>
    public class POST_FULL : Function
    {
        public POST_FULL()
        {
            // The POST_ prefix makes PowerMathCalculation.IsPowerFunction reject this function, so
            // its arguments are not rewritten and its channels are not collected.
            OrderNo = 99;
            Name = "POST_FULL";
            InterfaceDesc = "POST_FULL(U,T1,T2)";
            Description = "低穿数据单周期的增强运算";
            Category = "POWER Full";

            //注册运算时的参数变量
            Variables.Add(new Parameter("U", "A1", "基波正序电压的演算通道编号", ParamTypes.TagIndex));
            Variables.Add(new Parameter("T1", "T1", "电压跌落时刻数据编号", ParamTypes.String));
            Variables.Add(new Parameter("T2", "T2", "电压恢复时刻数据编号", ParamTypes.String));
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("POST_FULL",
                (U, T1, T2) =>
                {
                    return double.NaN;
                });
        }
    }
}

/*
 * Defines SQRT, which takes one value parameter defaulting to 0 and returns System.Math.Sqrt of
 * it, giving NaN for negative input.
 */
using System;

namespace MelviRix.Math
{
    public class SQRT : Function
    {
        public SQRT()
            : base()
        {
            Name = "SQRT";
            InterfaceDesc = "SQRT(x)";
            Description = "返回x的平方根";
            Category = "Basic";
            Variables.Add(new Parameter("x", "0", "输入参数x", ParamTypes.Value));
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (x) =>
            {
                return System.Math.Sqrt(x);
            });
        }
    }
}

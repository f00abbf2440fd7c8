/*
 * Registers a one-argument sine under the name SIN with the shared calculator, and lists x, with
 * default "0", as its only input.
 */
using System;

namespace MelviRix.Math
{
    public class SIN : Function
    {
        public SIN()
        {
            Name = "SIN";
            InterfaceDesc = "SIN(x)";
            Description = "返回x的正弦函数值";
            Category = "Trigonometric";
            Variables.Add(new Parameter("x", "0", "输入参数x", ParamTypes.Value));
        }
        #region 函数

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name,
                (double x) =>
                {
                    // Math.Sin takes x in radians, so an input of 90 yields about 0.894, not 1.
                    return System.Math.Sin(x);
                });
        }
        #endregion
    }
}

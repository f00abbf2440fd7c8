/*
 * Defines ABS, which takes one value parameter defaulting to 0. Once it is registered on the
 * context's calculator under its name, it returns System.Math.Abs of that value.
 */
using System;

namespace MelviRix.Math
{
    public class ABS : Function
    {
        public ABS()
            : base()
        {
            Name = "ABS";
            InterfaceDesc = "ABS(x)";
            Description = "返回x的绝对值";
            Category = "Basic";
            Variables.Add(new Parameter("x", "0", "输入参数x", ParamTypes.Value));
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (x) =>
                {
                    return System.Math.Abs(x);
                });
        }
    }
}

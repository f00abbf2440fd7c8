/*
 * Registers FREQ_FULL, whose single argument is the tag index of a single-phase voltage channel
 * (default C1). It returns whatever frequency the shared PowerCalculator instance reports for that
 * channel.
 */
using System;

namespace MelviRix.Math
{
    public class FREQ_FULL : Function
    {
        public FREQ_FULL()
            : base()
        {
            OrderNo = 91;
            Name = "FREQ_FULL";
            InterfaceDesc = "FREQ_FULL(U1)";
            Description = "计算单周期的频率";
            Category = "POWER Full";
            Variables.Add(new Parameter("U1", "C1", "单相电压的标记序号", ParamTypes.TagIndex));
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("FREQ_FULL", (U1) =>
            {
                return PowerCalculator.Instance.GetFreq(U1);
            });
        }
    }
}

/*
 * Lets expressions apply a Butterworth filter to the newest value of the channel given by a tag
 * index. Filter state is kept separately for each combination of tag, filter type and cutoff pair.
 * Initialize must run before the registered function is evaluated, because it creates the shared
 * filter store from the context's data interval. Reset discards all filter state.
 */
using System;

namespace MelviRix.Math
{
    public class BUTTER : Function
    {
        private ButterworthFilterCalculation butterworthFilterCalc;
        public BUTTER()
            : base()
        {
            Name = "BUTTER";
            InterfaceDesc = "BUTTER(tagNo, filterType, freq1, freq2)";
            Description = "对tagNo指定的通道进行巴特沃斯滤波";
            Category = "Filter";
            Variables.Add(new Parameter("tagIndex", "0", "标记序号", ParamTypes.TagIndex));
            Variables.Add(new Parameter("filterType", "0", "滤波类型：0, 1, 2，依次为低通，高通，带通", ParamTypes.Value));
            Variables.Add(new Parameter("freq1", "50", "第一截止频率", ParamTypes.Value));
            Variables.Add(new Parameter("freq2", "200", "第二截止频率，仅当滤波类型为带通时有效", ParamTypes.Value));
        }

        public override void Initialize()
        {
            this.butterworthFilterCalc = new ButterworthFilterCalculation(Context.DataInterval);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("BUTTER", (tagIndex, filterType, freq1, freq2) =>
                {
                    // Reads the channel's newest value and the newest data time on every call. The
                    // time lets a second call within the same scan return the same output.
                    return butterworthFilterCalc.Calc(tagIndex, filterType, freq1, freq2, Context.DataAccess.GetNewestTagData((int)tagIndex), Context.DataAccess.GetNewestDataTime());
                });
        }

        public override void Reset()
        {
            butterworthFilterCalc.Reset();
        }
    }
}

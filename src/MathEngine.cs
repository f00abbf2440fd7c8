using System;
using System.Collections.Generic;

using MelviRix.Data.Core;
using MelviRix.Data.Provider;

namespace MelviRix.Math
{
    /// <summary>
    /// Runs math tags scan by scan: the full provider holds the measured tags then one tag per
    /// math tag, the math provider the newest scans of both.
    /// </summary>
    public abstract class MathEngine
    {
        protected IDataProvider measDataProvider;
        protected IDataProvider fullDataProvider;
        protected IDataProvider mathDataProvider;
        protected MathConfig mathConfig;
        protected MathCalculation mathCalc;
        protected IDataAccess dataAccess;
        protected Dictionary<string, double> variableDict = new Dictionary<string, double>();
        protected List<string> variableKeyList = new List<string>();

        /// <summary>
        /// Math tag i gets channel number TagConfig.MakeMathChNo(i), after the measured tags.
        /// </summary>
        protected IDataProvider CreateFullDataProvider(IDataProvider provider, MathConfig config, int maxDataNum)
        {
            List<TagInfo> tags = new List<TagInfo>(provider.Tags);
            for (int index = 0; index < config.TagList.Count; index++)
            {
                TagInfo tagInfo = config.TagList[index].tagInfo.Clone() as TagInfo;
                tagInfo.index = (short)index;
                tagInfo.devChNo = TagConfig.MakeMathChNo(index);
                tagInfo.channelInfo.no = tagInfo.devChNo;
                tags.Add(tagInfo);
            }
            return new MemDataProvider(tags, provider.OriginNo, provider.OriginTime, provider.Interval, maxDataNum, provider.GetChannel(0).DataStatusExist, false);
        }

        /// <summary>
        /// One variable per tag of the math provider: C&lt;no&gt; for a measured channel, A&lt;n&gt;
        /// for math channel number DataFlag.Math + n.
        /// </summary>
        protected virtual void ConstructVariableList()
        {
            variableDict = new Dictionary<string, double>();
            variableKeyList = new List<string>();
            foreach (TagInfo tag in mathDataProvider.Tags)
            {
                int no = tag.channelInfo.no;
                string key = (no > (int)DataFlag.Math) ? "A" + (no - (int)DataFlag.Math) : "C" + no;
                variableKeyList.Add(key);
                variableDict[key] = double.NaN;
            }
        }

        /// <summary>
        /// Sets every tag variable to the tag's newest value.
        /// </summary>
        protected void UpdateVariableList()
        {
            for (int index = 0; index < variableKeyList.Count; index++)
            {
                variableDict[variableKeyList[index]] = dataAccess.GetNewestTagData(index);
            }
        }

        protected abstract byte[] Calculate(long dataNo, byte[] measDataBuffer);

        protected abstract void UpdateTagData(int tagIndex, long dataNo, double chValue, ushort chStatus);

        /// <summary>
        /// Forgets the newest scans and resets the calculation, so a run starts fresh.
        /// </summary>
        public virtual void ResetMath()
        {
            (mathDataProvider as MemDataProvider)?.Clear();
            mathCalc?.ResetMath();
        }

        /// <summary>
        /// realTime starts the calculation for a recording in progress (Running), otherwise for a
        /// recorded range (Ready).
        /// </summary>
        public virtual void StartMath(bool realTime)
        {
            ResetMath();
            mathCalc.Status = realTime ? MathStatus.Running : MathStatus.Ready;
        }

        public virtual void StopMath()
        {
            mathCalc.Status = MathStatus.Stop;
        }
    }
}

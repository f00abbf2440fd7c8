using System;
using System.Collections.Generic;

using MelviRix.Data.Core;

namespace MelviRix.Math
{
    /// <summary>
    /// What the calculations read of the data: tags by channel number, the newest scan, ranges.
    /// </summary>
    public interface IDataAccess
    {
        int GetTagIndex(int channelNo);
        int GetTagIndex(string variableName);
        DateTime GetNewestDataTime();
        double GetNewestTagData(int tagIndex);
        double GetInterval();
        void GetTagData(int tagIndex, long startNo, long endNo, ref List<double> dataList);
    }

    public class DataProviderAccess : IDataAccess
    {
        private IDataProvider provider;

        public DataProviderAccess(IDataProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// -1 when no tag has that channel number.
        /// </summary>
        public int GetTagIndex(int channelNo)
        {
            return provider.Tags.FindIndex(t => t.channelInfo.no == channelNo);
        }

        /// <summary>
        /// C&lt;no&gt; names measured channel no, A&lt;n&gt; the n-th math channel; -1 otherwise.
        /// </summary>
        public int GetTagIndex(string variableName)
        {
            int number;
            if (variableName.Length > 1 && int.TryParse(variableName.Substring(1), out number))
            {
                if (variableName[0] == 'C' || variableName[0] == 'c')
                    return GetTagIndex(number);
                if (variableName[0] == 'A' || variableName[0] == 'a')
                    return GetTagIndex(TagConfig.MakeMathChNo(number - 1));
            }
            return -1;
        }

        public DateTime GetNewestDataTime()
        {
            DateTime time;
            provider.GetTime(provider.NextNo - 1, out time);
            return time;
        }

        public double GetNewestTagData(int tagIndex)
        {
            double value;
            ushort status;
            provider.GetData(tagIndex, provider.NextNo - 1, out value, out status);
            return value;
        }

        public double GetInterval()
        {
            return provider.Interval;
        }

        /// <summary>
        /// The tag's values from startNo through endNo, as far as the channel holds them.
        /// </summary>
        public void GetTagData(int tagIndex, long startNo, long endNo, ref List<double> dataList)
        {
            IChannel ch = provider.GetChannel(tagIndex);
            dataList = new List<double>();
            for (long no = System.Math.Max(startNo, ch.GetOriginNo()); no <= endNo && no < ch.GetNextNo(); no++)
            {
                double value;
                ushort status;
                ch.GetData(no, out value, out status);
                dataList.Add(value);
            }
        }
    }
}

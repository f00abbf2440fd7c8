using System;
using System.Collections.Generic;

namespace MelviRix.Data.Core
{
    /// <summary>
    /// Scans of every tag by data number. A scan is the records of all channels in tag order.
    /// </summary>
    public interface IDataProvider
    {
        List<TagInfo> Tags { get; }
        int TagNum { get; }
        long OriginNo { get; }
        long NextNo { get; }
        long DataNum { get; }
        DateTime OriginTime { get; }
        double Interval { get; }
        IChannel GetChannel(int tagIndex);
        int GetScanSize();
        /// <summary>
        /// A number outside the data gives a scan of missing values.
        /// </summary>
        byte[] GetScanData(long dataNo);
        void AppendData(long dataNo, byte[] scanData);
        void GetTime(long dataNo, out DateTime time);
        void GetData(int tagIndex, long dataNo, out double value, out ushort status);
    }

    /// <summary>
    /// One tag's values. A record is a 2-byte status then a 4-byte float when DataStatusExist,
    /// else the float alone.
    /// </summary>
    public interface IChannel
    {
        bool DataStatusExist { get; }
        int GetScanSize();
        long GetOriginNo();
        long GetNextNo();
        /// <summary>
        /// Writes the record at dataNo, or appends it after the last one, and moves offset past it.
        /// </summary>
        void UpdateData(long dataNo, byte[] buffer, ref int offset);
        void AppendData(long startNo, List<float> dataList, List<ushort> statusList);
        /// <summary>
        /// A number outside the data gives NaN with lost and null status.
        /// </summary>
        void GetData(long dataNo, out double value, out ushort status);
        /// <summary>
        /// The channel's own list: writing into it changes the channel.
        /// </summary>
        List<float> GetDataList();
        void CompressData();
        void CompressData(long startNo, long endNo);
        void GetMinMax(long startNo, long endNo, out double min, out double max, out DataStatus status, out byte alarm);
    }

    public class ChannelInfo
    {
        public int no;
        public double min;
        public double max;
    }

    public class TagInfo
    {
        public short index;
        public int devChNo;
        public ChannelInfo channelInfo = new ChannelInfo();

        public object Clone()
        {
            TagInfo tag = (TagInfo)MemberwiseClone();
            tag.channelInfo = new ChannelInfo() { no = channelInfo.no, min = channelInfo.min, max = channelInfo.max };
            return tag;
        }
    }

    /// <summary>
    /// The high byte of a status is the data state (2: no value); the low byte holds one bit per
    /// alarm level.
    /// </summary>
    [Flags]
    public enum DataStatus : ushort
    {
        _LOST = 0x0100,
        _NULL = 0x0200,
    }

    public enum DataFlag
    {
        /// <summary>
        /// Math channel numbers are Math plus the 1-based position of the math tag.
        /// </summary>
        Math = 0x10000,
    }

    public class DisplaySetting
    {
        public int xDivision;
        public int yDivision;

        public DisplaySetting(int xDivision, int yDivision)
        {
            this.xDivision = xDivision;
            this.yDivision = yDivision;
        }
    }

    public static class DataUtility
    {
        /// <summary>
        /// Widens the value range by a tenth of its span on each side; a flat range is widened by
        /// its own size, or by 1 around zero.
        /// </summary>
        public static void CalcScaleMinMax(double min, double max, out double minScale, out double maxScale)
        {
            double span = max - min;
            if (span <= 0)
            {
                span = System.Math.Abs(max) > 0 ? System.Math.Abs(max) : 1;
            }
            minScale = min - span * 0.1;
            maxScale = max + span * 0.1;
        }
    }
}

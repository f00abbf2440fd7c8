using System;
using System.Collections.Generic;

using MelviRix.Data.Core;

namespace MelviRix.Data.Provider
{
    /// <summary>
    /// Channels held in memory. The provider's numbers come from its first channel, so a provider
    /// assembled from other providers' channels (SetChannel) takes their numbers.
    /// </summary>
    public class MemDataProvider : IDataProvider
    {
        protected List<IChannel> channels = new List<IChannel>();
        protected long startNo;
        protected DateTime startTime;
        protected int maxDataNum;
        protected bool statusExist;

        /// <summary>
        /// Each channel keeps at most maxDataNum scans and drops the oldest beyond that; the data
        /// is held as it comes, compressed or not.
        /// </summary>
        public MemDataProvider(List<TagInfo> tags, long startNo, DateTime startTime, double interval, int maxDataNum, bool statusExist, bool compressed)
        {
            Tags = tags;
            Interval = interval;
            this.startNo = startNo;
            this.startTime = startTime;
            this.maxDataNum = maxDataNum;
            this.statusExist = statusExist;
            for (int index = 0; index < tags.Count; index++)
            {
                channels.Add(new MemChannel(startNo, maxDataNum, statusExist));
            }
        }

        public List<TagInfo> Tags { get; private set; }

        public int TagNum { get { return Tags.Count; } }

        public long OriginNo { get { return channels.Count > 0 ? channels[0].GetOriginNo() : startNo; } }

        public long NextNo { get { return channels.Count > 0 ? channels[0].GetNextNo() : startNo; } }

        public long DataNum { get { return NextNo - OriginNo; } }

        public DateTime OriginTime
        {
            get
            {
                DateTime time;
                GetTime(OriginNo, out time);
                return time;
            }
        }

        public double Interval { get; private set; }

        public IChannel GetChannel(int tagIndex)
        {
            return channels[tagIndex];
        }

        public void SetChannel(int tagIndex, IChannel channel)
        {
            channels[tagIndex] = channel;
        }

        public int GetScanSize()
        {
            int size = 0;
            foreach (IChannel ch in channels)
                size += ch.GetScanSize();
            return size;
        }

        public byte[] GetScanData(long dataNo)
        {
            byte[] scanData = new byte[GetScanSize()];
            int offset = 0;
            foreach (IChannel ch in channels)
            {
                double value;
                ushort status;
                ch.GetData(dataNo, out value, out status);
                if (ch.DataStatusExist)
                {
                    Array.Copy(BitConverter.GetBytes(status), 0, scanData, offset, 2);
                    offset += 2;
                }
                Array.Copy(BitConverter.GetBytes((float)value), 0, scanData, offset, 4);
                offset += 4;
            }
            return scanData;
        }

        public void AppendData(long dataNo, byte[] scanData)
        {
            int offset = 0;
            foreach (IChannel ch in channels)
                ch.UpdateData(dataNo, scanData, ref offset);
        }

        public void GetTime(long dataNo, out DateTime time)
        {
            time = startTime.AddTicks((long)System.Math.Round((dataNo - startNo) * Interval * TimeSpan.TicksPerSecond));
        }

        public void GetData(int tagIndex, long dataNo, out double value, out ushort status)
        {
            channels[tagIndex].GetData(dataNo, out value, out status);
        }

        /// <summary>
        /// Replaces every channel by an empty one; the next record starts the data again.
        /// </summary>
        public void Clear()
        {
            for (int index = 0; index < channels.Count; index++)
                channels[index] = new MemChannel(NextNo, maxDataNum, statusExist);
        }
    }

    /// <summary>
    /// The math cache's channels: one record per scan of the data file's range, kept in full in
    /// memory (SaveCacheFile writes them out); the compression, read-only and display settings of
    /// a data file do not apply to them.
    /// </summary>
    public class FileDataProvider : MemDataProvider
    {
        public FileDataProvider(List<TagInfo> tags, long startNo, DateTime startTime, double interval, int dataNum, bool statusExist, bool compressed, bool readOnly, DisplaySetting displaySetting)
            : base(tags, startNo, startTime, interval, int.MaxValue, statusExist, compressed)
        {
        }
    }

    public class MemChannel : IChannel
    {
        private const ushort lackStatus = (ushort)(DataStatus._LOST | DataStatus._NULL);

        private long originNo;
        private int maxDataNum;
        private List<float> dataList = new List<float>();
        private List<ushort> statusList;

        public MemChannel(long originNo, int maxDataNum, bool statusExist)
        {
            this.originNo = originNo;
            this.maxDataNum = maxDataNum;
            if (statusExist)
                statusList = new List<ushort>();
        }

        public bool DataStatusExist { get { return statusList != null; } }

        public int GetScanSize()
        {
            return DataStatusExist ? 6 : 4;
        }

        public long GetOriginNo()
        {
            return originNo;
        }

        public long GetNextNo()
        {
            return originNo + dataList.Count;
        }

        public void UpdateData(long dataNo, byte[] buffer, ref int offset)
        {
            ushort status = 0;
            if (DataStatusExist)
            {
                status = BitConverter.ToUInt16(buffer, offset);
                offset += 2;
            }
            float value = BitConverter.ToSingle(buffer, offset);
            offset += 4;
            SetData(dataNo, value, status);
        }

        /// <summary>
        /// Writes the values from startNo on; in an empty channel the data starts at startNo.
        /// </summary>
        public void AppendData(long startNo, List<float> dataList, List<ushort> statusList)
        {
            for (int index = 0; index < dataList.Count; index++)
            {
                SetData(startNo + index, dataList[index], statusList == null ? (ushort)0 : statusList[index]);
            }
        }

        public void GetData(long dataNo, out double value, out ushort status)
        {
            value = double.NaN;
            status = lackStatus;
            if (dataNo >= originNo && dataNo < GetNextNo())
            {
                int index = (int)(dataNo - originNo);
                value = dataList[index];
                status = DataStatusExist ? statusList[index] : (ushort)0;
            }
        }

        public List<float> GetDataList()
        {
            return dataList;
        }

        public void CompressData()
        {
            CompressData(originNo, GetNextNo() - 1);
        }

        /// <summary>
        /// Releases the spare room of the lists once the range is complete.
        /// </summary>
        public void CompressData(long startNo, long endNo)
        {
            dataList.TrimExcess();
            statusList?.TrimExcess();
        }

        /// <summary>
        /// NaN values are skipped; with none left, min and max are NaN and the status is null.
        /// The alarm is every alarm bit seen in the range.
        /// </summary>
        public void GetMinMax(long startNo, long endNo, out double min, out double max, out DataStatus status, out byte alarm)
        {
            min = double.NaN;
            max = double.NaN;
            alarm = 0;
            for (long no = System.Math.Max(startNo, originNo); no <= endNo && no < GetNextNo(); no++)
            {
                int index = (int)(no - originNo);
                float value = dataList[index];
                if (DataStatusExist)
                    alarm |= (byte)statusList[index];
                if (!float.IsNaN(value))
                {
                    if (double.IsNaN(min) || value < min)
                        min = value;
                    if (double.IsNaN(max) || value > max)
                        max = value;
                }
            }
            status = double.IsNaN(min) ? DataStatus._NULL : 0;
        }

        /// <summary>
        /// Overwrites a kept record, or appends after the last one, filling a gap with missing
        /// records. A number before the data, or any number in an empty channel, starts the
        /// channel there.
        /// </summary>
        private void SetData(long dataNo, float value, ushort status)
        {
            if (dataList.Count == 0 || dataNo < originNo)
            {
                dataList.Clear();
                statusList?.Clear();
                originNo = dataNo;
            }
            while (GetNextNo() < dataNo)
            {
                dataList.Add(float.NaN);
                statusList?.Add(lackStatus);
            }
            int index = (int)(dataNo - originNo);
            if (index < dataList.Count)
            {
                dataList[index] = value;
                if (DataStatusExist)
                    statusList[index] = status;
            }
            else
            {
                dataList.Add(value);
                statusList?.Add(status);
                if (dataList.Count > maxDataNum)
                {
                    int removeSize = dataList.Count - maxDataNum;
                    dataList.RemoveRange(0, removeSize);
                    statusList?.RemoveRange(0, removeSize);
                    originNo += removeSize;
                }
            }
        }
    }
}

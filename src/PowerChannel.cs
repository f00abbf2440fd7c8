/*
 * Keeps a bounded list of one channel's recent samples and maps list positions to absolute data
 * numbers through originNo, the number of the first kept sample. AppendData trims the oldest
 * samples once the list exceeds its capacity. TakeLastDataList and GetNewestDataNo serve the
 * windowing in PowerCalculator.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelviRix.Math { 

    /// <summary>
    /// 保存运算结果数据
    /// </summary>
    public class PowerChannel
    {
        public const double cacheDataTimeLength = 0.2;

        protected List<double> rawDataList;

        protected long originNo;

        protected int cacheDataNum;

        public PowerChannel(int cacheDataNum)
        {
            this.rawDataList = new List<double>();
            this.originNo = 0;
            this.cacheDataNum = cacheDataNum;
        }

        public void AppendData(double rawValue)
        {
            this.rawDataList.Add(rawValue);
            if (this.GetDataNum() > cacheDataNum)
            {
                // Example: with cacheDataNum 2000, adding the 2001st sample removes the oldest
                // 400, which leaves 1601 samples and advances originNo by 400.
                int removeSize = (int)(cacheDataNum * cacheDataTimeLength);
                this.rawDataList.RemoveRange(0, removeSize);
                this.originNo += removeSize;
            }
        }

        public void UpdateData(double rawValue)
        {
            // Needs at least one stored sample, and only the newest one is replaced.
            this.rawDataList[this.rawDataList.Count - 1] = rawValue;
        }

        public List<double> TakeLastDataList(int num)
        {
            int n = this.GetDataNum();
            List<double> result = null;
            // Returns null when num is zero, negative or larger than the number of samples held.
            if (num > 0 && num <= n)
            {
                result = this.rawDataList.Skip(n - num).ToList();
            }
            return result;
        }

        public long GetNewestDataNo()
        {
            // Returns -1 when nothing has been appended since construction.
            return this.GetNextNo() - 1;
        }

        public long GetNextNo()
        {
            return this.originNo + this.rawDataList.Count;
        }

        public int GetDataNum()
        {
            return this.rawDataList.Count;
        }
    }
}

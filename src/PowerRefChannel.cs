/*
 * Keeps the crossing points of a reference waveform, fed in chunks, as absolute sample numbers and
 * answers period and frequency queries from them. AppendData low-pass filters each chunk with a
 * filter state kept across calls and appends it to a working buffer. It then either gets crossings
 * from MathTest.CalcCyclePoints or, once two are known and the chunk's peak drops well below
 * range, extends the list at the average spacing. calcFirstDataNo maps buffer positions to sample
 * numbers, and the other methods read zeroIndexList, which is expected to be in ascending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelviRix.Power.Math;
using MelviRix.LibPQAnalyzerProxy;

namespace MelviRix.Math
{
    public class PowerRefChannel
    {
        public const double calcFilterDataTimeLength = 0.04; //滤波数据预备时间，至少一个周波
        public const double calcZeroDataTimeLength = 0.3; //与计算过零点时所用数据时间，至少一个半周波
        public const double validZeroDataTimeLength = 0.2; //经过验证的过零点数据时间，要求小于calcZeroDataTime

        /// <summary>
        /// 滤波器的截止频率
        /// </summary>
        protected const int cutOffFreq = 70;

        protected MathTest calc = new MathTest();
        /// <summary>
        /// Starts at round(0.04 * sampleRate), for example 40 at 1000 Hz.
        /// </summary>
        protected long calcFirstDataNo;
        protected FilterConnectInfo filterInfo;
        protected List<long> zeroIndexList = new List<long>();
        protected List<double> calcDataList = new List<double>();
        protected double freq = 50.0;
        protected int sampleRate = 1000;   //采样率
        protected double range;
        protected double compensate;
        protected int avgHalfPointsCnt;  //半个周波的数据点

        protected double tmpDiff;
        protected bool isFirstPeriod = true;

        /// <summary>
        /// Only the exact setting "1" turns this on; the value is passed to CalcCyclePoints.
        /// </summary>
        private bool isDcOff = System.Configuration.ConfigurationManager.AppSettings["IsDcOff"] == "1";

        public PowerRefChannel(int sampleRate, double range)
        {
            filterInfo = calc.Filter_Init();
            freq = 50.0;
            this.sampleRate = sampleRate;
            this.range = range;
            calcFirstDataNo = (int)System.Math.Round(calcFilterDataTimeLength * sampleRate);
        }

        /// <summary>
        /// 增加数据
        /// </summary>
        /// <param name="dataList"></param>
        public void AppendData(List<double> dataList)
        {
            // After the first successful pass, the buffer begins with five kept samples, so buffer
            // index i is sample calcFirstDataNo + i - 5; before that pass the offset is 0.
            int overlapLen = 0;
            if (!isFirstPeriod)
            {
                overlapLen = 5;
            }

            double[] dataArray = dataList.ToArray();
            double[] calcDataArray = new double[dataArray.Length];
            calc.Filter_Exec(sampleRate, BandType.低通, cutOffFreq, 0, filterInfo, dataArray, ref calcDataArray);

            calcDataList.AddRange(calcDataArray);
            List<double> filteredList = calcDataList.ToList();

            double rangeOfChange = GetAbsMax(calcDataArray.ToList());
            // Example: range 10 and a chunk peak of 8.5 give 0.15 > 0.1, so crossings are extended
            // instead of detected.
            if (zeroIndexList.Count >= 2 && (range - rangeOfChange) / range > 0.1) //特殊波形处理：梯形波等模拟
            {
                #region 基本模拟的方波

                if (avgHalfPointsCnt == 0)
                {
                    avgHalfPointsCnt = GetAvgDiff(zeroIndexList, ref compensate);
                }

                // Adds points one average spacing apart while they stay before calcFirstDataNo
                // plus the buffer length, recomputing the spacing after each one.
                long t = zeroIndexList[zeroIndexList.Count - 1];
                while (t + avgHalfPointsCnt < calcFirstDataNo + filteredList.Count)
                {
                    zeroIndexList.Add(t + avgHalfPointsCnt);

                    t = zeroIndexList[zeroIndexList.Count - 1];
                    avgHalfPointsCnt = GetAvgDiff(zeroIndexList, ref compensate);
                }

                calcFirstDataNo += calcDataList.Count - overlapLen;
                calcDataList.RemoveRange(0, calcDataList.Count - 5);
                #endregion
            }
            else
            {
                #region 正弦：梯形波等数据处理
                //特殊处理：
                //如触发方式设置为1 会出现补抖动数据
                //或者启零方式设置为电平时会出现两个同样的过零点
                //解决方法：根据上一次的过零点信息，判断此次的过零点信息是否准确，如与上一次比不准确则把此次计算的过零点信息剔除，用上一次的数据代替。

                //注意：老版的DataInsert,不能计算波形数据范围小的数据，如pdc数据删至1/13覆盖光线数据时，再覆盖原来pdc数据时，导致波形也跟着光线变化
                if (range == 0)
                {
                    range = GetAbsMax(filteredList);
                }

                List<long> newZeroIndexList = calc.CalcCyclePoints(range, filteredList.ToArray(), sampleRate, isDcOff, ref freq);

                if (newZeroIndexList.Count > 0)
                {
                    for (int j = 0; j < newZeroIndexList.Count; j++)
                    {
                        // Positions inside the five kept samples give i < 0 and were already
                        // recorded by the previous call.
                        int i = (int)newZeroIndexList[j] - overlapLen;

                        if (i >= 0) //每次计算过零点时会从前保留5个数据点
                        {
                            this.zeroIndexList.Add(calcFirstDataNo + i);
                        }
                    }
                    //老版的DataInsert只处理一个newDataList中的所有周期，如果calcFirstDataNo直接加上newDataList.Count会导致过零点计算时漏算一部分数据
                    calcFirstDataNo += calcDataList.Count - overlapLen;
                    // Five samples stay as overlap; when no crossing was found nothing is trimmed,
                    // so the next chunk is searched together with this one.
                    calcDataList.RemoveRange(0, calcDataList.Count - 5);

                    if (isFirstPeriod)
                    {
                        isFirstPeriod = false;
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// The output is dropped and no crossing is recorded; only what Filter_Exec keeps in
        /// filterInfo carries over into later AppendData calls.
        /// </summary>
        public void PrepareFliter(List<double> dataList)
        {
            double[] dataArray = dataList.ToArray();
            double[] calcDataArray = new double[dataArray.Length];
            calc.Filter_Exec(sampleRate, BandType.低通, cutOffFreq, 0, filterInfo, dataArray, ref calcDataArray);
        }

        /// <summary>
        /// Crossings 100, 200, 300 and dataNo 350 give 300 - 100 = 200; fewer than three crossings
        /// up to dataNo give 0.
        /// </summary>
        public int GetFullPeriodDataNum(long dataNo)
        {
            int iIndex = FindZeroIndex(dataNo);
            int refDataNum = 0;
            if (iIndex > 1)
            {
                refDataNum = (int)this.zeroIndexList[iIndex] - (int)this.zeroIndexList[iIndex - 2];
            }

            return refDataNum;
        }

        /// <summary>
        /// With the same crossings, dataNo 250 gives 200 - 100 = 100.
        /// </summary>
        public int GetHalfPeriodDataNum(long dataNo)
        {
            int iIndex = FindZeroIndex(dataNo);
            int refDataNum = 0;
            if (iIndex > 0)
            {
                refDataNum = (int)this.zeroIndexList[iIndex] - (int)this.zeroIndexList[iIndex - 1];
            }

            return refDataNum;
        }

        /// <summary>
        /// Crossings 0 and 20 span ten full periods, so 1000 Hz and a span of 200 give 50;
        /// otherwise the local 50 is returned, not the freq field.
        /// </summary>
        public double GetAvearageFreq()
        {
            double freq = 50;
            if (this.zeroIndexList.Count > 20)
            {
                int diff = (int)zeroIndexList[20] - (int)zeroIndexList[0];
                if (diff > 0)
                {
                    freq = sampleRate * 10.0 / diff;
                }
            }

            return freq;
        }

        public int FindZeroIndex(long dataNo)
        {
            // Returns the last crossing at or before dataNo. A result of -1 means none is known.
            int iIndex = this.zeroIndexList.FindIndex(z => z > dataNo);
            // With crossings 100, 200, 300: dataNo 250 gives 1, 400 gives 2 and 50 gives -1.
            return (iIndex < 0 ? this.zeroIndexList.Count : iIndex) - 1;
        }

        private double GetAbsMax(List<double> list)
        {
            double max = list.Max();
            double absMin = System.Math.Abs(list.Min());

            if (absMin > max)
            {
                max = absMin;
            }

            return max;
        }

        private double GetAbsAvg(List<double> list)
        {
            return list.Select(c => System.Math.Abs(c)).Average();
        }

        /// <summary>
        /// Crossings 0, 100, 201 give 100.5, so the result is 100 and compensate becomes 0.5; the
        /// same spread next time gives 101 and brings compensate back to 0, alternating to keep the
        /// average. Fewer than two entries give 0.
        /// </summary>
        private int GetAvgDiff(List<long> list, ref double compensate)
        {
            int avgDiff = 0;
            if (list.Count >= 2)
            {
                double diff = ((double)list[list.Count - 1] - (double)list[0]) / (list.Count - 1);
                avgDiff = (int)System.Math.Truncate(diff);

                if (compensate > 0)
                {
                    avgDiff++;
                }

                compensate = compensate + (diff - avgDiff);
            }

            return avgDiff;
        }
    }
}

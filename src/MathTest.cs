using System;
using System.Collections.Generic;
using System.Linq;

using MelviRix.Math;
using MelviRix.Power.Math;

namespace MelviRix.Power.Math
{
    /// <summary>
    /// A filter's state between blocks of one stream.
    /// </summary>
    public class FilterConnectInfo
    {
        public FilterInfo filterInfo;
    }
}

namespace MelviRix.LibPQAnalyzerProxy
{
    /// <summary>
    /// Filtering and half-cycle detection of the power calculator's REF channels.
    /// </summary>
    public class MathTest
    {
        /// <summary>
        /// Samples within this part of the range around zero neither make nor undo a crossing.
        /// </summary>
        private const double noiseBand = 0.05;

        public FilterConnectInfo Filter_Init()
        {
            FilterConnectInfo info = new FilterConnectInfo();
            FilterProxy.Filter_Init(ref info.filterInfo);
            return info;
        }

        /// <summary>
        /// Filters one block through the same native filter as FilterProxy; the state stays in
        /// info for the next block.
        /// </summary>
        public void Filter_Exec(int sampleRate, BandType band, int cutOff1, int cutOff2, FilterConnectInfo info, double[] data, ref double[] output)
        {
            FilterProxy.Filter(data, data.Length, sampleRate, (ushort)band, (uint)cutOff1, (uint)cutOff2, output, ref info.filterInfo);
        }

        /// <summary>
        /// The half-cycle crossings of data, each at the first sample past zero, in both
        /// directions. With isDcOff the block mean stands for zero. A crossing counts only after
        /// the signal has left the noise band on the side it crosses from. freq becomes the
        /// frequency of the crossings' spacing when there are two or more.
        /// </summary>
        public List<long> CalcCyclePoints(double range, double[] data, int sampleRate, bool isDcOff, ref double freq)
        {
            List<long> points = new List<long>();
            double zero = (isDcOff && data.Length > 0) ? data.Average() : 0;
            double band = System.Math.Abs(range) * noiseBand;
            // 1 after leaving the band above zero, -1 below, 0 after a crossing until it leaves it
            int side = 0;
            for (int index = 0; index < data.Length; index++)
            {
                double value = data[index] - zero;
                if ((side > 0 && value < 0) || (side < 0 && value >= 0))
                {
                    points.Add(index);
                    side = 0;
                }
                if (value > band)
                    side = 1;
                else if (value < -band)
                    side = -1;
            }
            if (points.Count >= 2)
            {
                freq = sampleRate * (points.Count - 1) / (2.0 * (points[points.Count - 1] - points[0]));
            }
            return points;
        }
    }
}

/*
 * Keeps one Butterworth filter for each combination of channel, filter type and cutoff
 * frequencies, creates it on first use and feeds it one sample per call. The public Calc overloads
 * build a BFKey from a tag index or a tag name. The private Calc then finds or creates the
 * matching ButterworthFilterCalculator, which passes the sample to the native filter along with
 * its own state. Reset drops every filter, so the next call starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelviRix.Math
{
    public class ButterworthFilterCalculation
    {
        private int sampleRate;
        private Dictionary<BFKey, ButterworthFilterCalculator> calcDict = new Dictionary<BFKey, ButterworthFilterCalculator>();

        public ButterworthFilterCalculation(double interval)
        {
            // The sample rate is the rounded inverse of the interval, with a floor of 1. For
            // example, 0.001 s gives 1000 and 0.01 s gives 100, while 2 s rounds 0.5 to 0, which
            // becomes 1.
            this.sampleRate = System.Math.Max((int)System.Math.Round(1 / interval), 1);
        }

        public double Calc(double tagIndex, double filterType, double freq1, double freq2, double value, DateTime dataTime)
        {
            // Frequencies are truncated to whole numbers, so 50 and 50.7 share one filter. The tag
            // name is empty for index-based keys.
            BFKey key = new BFKey((int)tagIndex, "", (ushort)filterType, (uint)freq1, (uint)freq2);
            return Calc(key, value, dataTime);
        }

        public double Calc(string tagNo, double filterType, double freq1, double freq2, double value, DateTime dataTime)
        {
            // Name-based keys use -1 as the index.
            BFKey key = new BFKey(-1, tagNo, (ushort)filterType, (uint)freq1, (uint)freq2);
            return Calc(key, value, dataTime);
        }

        public void Reset()
        {
            calcDict.Clear();
        }

        private double Calc(BFKey key, double value, DateTime dataTime)
        {
            double filtedValue = Double.NaN;
            // A new key gets a new filter, so changing any parameter starts from fresh filter
            // state rather than reusing the state of another combination.
            if (!calcDict.ContainsKey(key))
            {
                ButterworthFilterCalculator calculator = new ButterworthFilterCalculator(sampleRate, key.GetFilterType(), key.GetFreq1(), key.GetFreq2());
                calcDict.Add(key, calculator);
            }
            if (calcDict.ContainsKey(key))
                filtedValue = calcDict[key].Calc(value, dataTime);
            return filtedValue;
        }
    }

    /// <summary>
    /// Dictionary key that compares all five fields. Calls with equal keys share one filter and its
    /// history.
    /// </summary>
    class BFKey : IEquatable<BFKey>
    {
        int tagIndex;
        string tagNo;
        ushort filterType;
        uint freq1;
        uint freq2;

        public BFKey(int tagIndex, string tagNo, ushort filterType, uint freq1, uint freq2)
        {
            this.tagIndex = tagIndex;
            this.tagNo = tagNo;
            this.filterType = filterType;
            this.freq1 = freq1;
            this.freq2 = freq2;
        }

        public bool Equals(BFKey other)
        {
            bool isEqual = false;
            if (this != null && other != null)
                isEqual = this.tagIndex == other.tagIndex == true &&
                    this.tagNo.CompareTo(other.tagNo) == 0 && this.filterType == other.filterType &&
                    this.freq1 == other.freq1 && this.freq2 == other.freq2;
            else if (this == null && other == null)
                isEqual = true;
            return isEqual;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !GetType().Equals(obj.GetType()))
                return false;
            else
                return Equals((BFKey)obj);
        }

        /// <summary>
        /// XOR of the five field hashes, which is consistent with Equals because equal fields give
        /// equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;
            hashCode = hashCode ^ tagIndex.GetHashCode();
            hashCode = hashCode ^ tagNo.GetHashCode();
            hashCode = hashCode ^ filterType.GetHashCode();
            hashCode = hashCode ^ freq1.GetHashCode();
            hashCode = hashCode ^ freq2.GetHashCode();
            return hashCode;
        }

        public ushort GetFilterType()
        {
            return filterType;
        }

        public uint GetFreq1()
        {
            return freq1;
        }

        public uint GetFreq2()
        {
            return freq2;
        }
    }

    class ButterworthFilterCalculator
    {
        private int sampleRate;
        private ushort filterType;
        private uint freq1;
        private uint freq2;
        /// <summary>
        /// Time of the last sample fed to the filter. It starts at DateTime.MinValue, so the first
        /// sample with any other timestamp is filtered.
        /// </summary>
        private DateTime preProcessDataTime;
        private FilterInfo filterInfo;
        private double[] filterSrcData = new double[1];
        /// <summary>
        /// Holds the last filter output, which is NaN until the first sample has been filtered.
        /// </summary>
        private double[] filterDstData = new double[] { Double.NaN };
        public ButterworthFilterCalculator(int sampleRate, ushort filterType, uint freq1, uint freq2)
        {
            this.sampleRate = sampleRate;
            this.filterType = filterType;
            this.freq1 = freq1;
            this.freq2 = freq2;
            preProcessDataTime = DateTime.MinValue;
            filterInfo = new FilterInfo();
            // The state structure is initialised once here and then passed by reference on every
            // Filter call, so it carries the filter's history from one sample to the next.
            FilterProxy.Filter_Init(ref filterInfo);
        }

        public double Calc(double value, DateTime dataTime)
        {
            // A call with the same timestamp as the previous one returns the previous output
            // without filtering again, so one sample is never fed twice.
            if (dataTime != preProcessDataTime)
            {
                filterSrcData[0] = value;
                FilterProxy.Filter(filterSrcData, 1, sampleRate, filterType,
                    freq1, freq2, filterDstData, ref filterInfo);
                preProcessDataTime = dataTime;
            }
            return filterDstData[0];
        }
    }
}

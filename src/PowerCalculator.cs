/*
 * Computes per-sample power quantities from cached channel samples, through a single shared
 * PowerCalculator instance. Setup creates one PowerChannel cache per tag and one PowerRefChannel
 * period tracker per reference channel. PrepareCalculate then feeds the reference trackers the
 * whole data range in 10 ms blocks, so their period lengths are known before the per-sample pass.
 * For each sample, PrevCalculate appends the newest value of every cached channel and clears the
 * per-sample memo tables, and UpdateChValue overwrites that value for math channels once they are
 * computed. Function bodies then call Calc3PhaseVector or CalcPhaseRms. Each of these asks
 * CalcDataNum for the sample count of the last full or half period, takes that many samples from
 * each channel, and memoizes the cos/sin coefficients or RMS values until the next PrevCalculate.
 */
using MelviRix.Data.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MelviRix.Math
{
    /// <summary>
    /// 三相电计算的计算器，这个计算器以采样数据为源，以能量为目的，不同的功率计算器的实现本质上就是变换这两个元素
    /// </summary>
    public class PowerCalculator
    {
        /// <summary>
        /// The only instance, because the constructor is private. Every registered power function
        /// reads and writes the same caches, and each Setup call replaces its whole configuration.
        /// </summary>
        protected static PowerCalculator _instance = new PowerCalculator();

        public static PowerCalculator Instance { get { return _instance; } }

        /// <summary>
        /// Seconds per sample, taken from dataAccess in Setup. SampleRate is the rounded inverse,
        /// for example 0.0001 s gives 10000 samples per second.
        /// </summary>
        public double Interval { get; private set; }

        public int SampleRate { get; private set; }

        /// <summary>
        /// Absolute number of the sample being calculated. It is -1 after Setup until the first
        /// PrevCalculate.
        /// </summary>
        public long CurrentDataNo { get; private set; }

        /// <summary>
        /// Sample caches keyed by global tag index: one per raw tag, plus each math channel that a
        /// power function reads.
        /// </summary>
        protected Dictionary<int, PowerChannel> chDict = new Dictionary<int, PowerChannel>();

        /// <summary>
        /// Period trackers keyed by the tag index of each reference channel. CalcDataNum and
        /// GetFreq look up period lengths here.
        /// </summary>
        protected Dictionary<int, PowerRefChannel> refChDict = new Dictionary<int, PowerRefChannel>();

        protected List<int> refChannelList;

        private List<int> powerChannelList;

        protected IDataAccess dataAccess;

        /// <summary>
        /// Per-sample memo for Calc3PhaseVector. PrevCalculate clears it, so a result is reused
        /// only within one sample.
        /// </summary>
        protected Dictionary<PowerCalcKey, PowerCalcResult> phaseVectorDict = new Dictionary<PowerCalcKey, PowerCalcResult>();

        /// <summary>
        /// Per-sample memo for CalcPhaseRms, cleared together with phaseVectorDict.
        /// </summary>
        protected Dictionary<RmsCalcKey, RmsCalcResult> phaseRmsDict = new Dictionary<RmsCalcKey, RmsCalcResult>();

        protected IDataProvider rawDataProvider;

        private PowerCalculator()
        {
        }

        /// <summary>
        /// Must run before PrepareCalculate and PrevCalculate, because it sets Interval and builds
        /// the caches they use. Each cache holds cacheDataTimeLength / Interval samples, for
        /// example 0.2 / 0.0001 = 2000.
        /// </summary>
        public void Setup(IDataAccess dataAccess, IDataProvider rawDataProvider, List<int> refChannelList, List<int> powerChannelList)
        {
            this.dataAccess = dataAccess;
            this.rawDataProvider = rawDataProvider;
            this.refChannelList = refChannelList;
            this.powerChannelList = powerChannelList;
            this.Interval = dataAccess.GetInterval();
            this.SampleRate = (int)System.Math.Round(1 / this.Interval);
            this.chDict.Clear();
            for (int i = 0; i < rawDataProvider.TagNum; i++)
            {
                // Raw tags occupy indexes 0 to TagNum - 1, so math channels, which come after
                // them, cannot collide with these keys.
                this.chDict.Add(i, new PowerChannel((int)System.Math.Round(PowerChannel.cacheDataTimeLength / Interval)));
            }
            // A math channel read by a power function is cached too; UpdateChValue keeps it current.
            foreach (int chIndex in powerChannelList.Where(ch => !chDict.ContainsKey(ch)))
            {
                this.chDict.Add(chIndex, new PowerChannel((int)System.Math.Round(PowerChannel.cacheDataTimeLength / Interval)));
            }
            this.refChDict.Clear();
            for (int i = 0; i < refChannelList.Count; i++)
            {
                // Each reference channel gets its own tracker, built from SampleRate, that later
                // answers period lengths in samples.
                this.refChDict.Add(refChannelList[i], new PowerRefChannel(SampleRate, 0));
            }
            // Setting the table sizes to -1 makes the next cos and sin integration rebuild its
            // tables.
            cacheCosN = -1;
            cacheSinN = -1;
            cacheCosDict = new Dictionary<int, double>();
            cacheSinDict = new Dictionary<int, double>();
            // No sample has been processed yet, until PrevCalculate sets the current number.
            CurrentDataNo = -1;
        }

        /// <summary>
        /// Runs once per range, before the per-sample pass. If a reference channel is a math
        /// channel, the math tags are first evaluated over the range, so the trackers can read that
        /// channel's values. In that case chDict is rebuilt with one cache per tag of the math
        /// provider.
        /// </summary>
        public void PrepareCalculate(List<TagConfig> tagList, long startNo, long endNo, List<string> variableNames, List<double> variableValues)
        {
            IDataAccess access = null;
            if (IsRefChOutOfRawDataProvider())
            {
                IDataProvider mathProvider = ExecRawDataProviderMath(tagList, rawDataProvider, startNo, endNo, variableNames, variableValues);
                access = new DataProviderAccess(mathProvider);
                chDict.Clear();
                for (int i = 0; i < mathProvider.TagNum; i++)
                {
                    chDict.Add(i, new PowerChannel((int)System.Math.Round(PowerChannel.cacheDataTimeLength / Interval)));
                }
            }
            else
            {
                access = new DataProviderAccess(rawDataProvider);
            }
            // Number of samples used to initialize each tracker's filter before block feeding
            // starts.
            int historyDataNum = (int)System.Math.Round(PowerRefChannel.calcFilterDataTimeLength / Interval);
            // Block size is the number of samples in 10 ms, for example 100 at 10000 samples per
            // second. If this rounds to 0, no tracker is fed here.
            long kernelDataNum = (long)System.Math.Round(SampleRate * 0.01);
            if (kernelDataNum > 0)
            {
                foreach (KeyValuePair<int, PowerRefChannel> kv in refChDict)
                {
                    PowerRefChannel ch = kv.Value;
                    List<double> history = null;
                    // The first historyDataNum samples from startNo prime the filter. Blocks then
                    // start at startNo + historyDataNum and step by kernelDataNum, and the last
                    // block's end can pass endNo.
                    access.GetTagData(kv.Key, startNo, startNo + historyDataNum - 1, ref history);
                    ch.PrepareFliter(history);
                    for (long i = startNo + historyDataNum; i <= endNo; i += kernelDataNum)
                    {
                        List<double> rawData = null;
                        access.GetTagData(kv.Key, i, i + kernelDataNum - 1, ref rawData);
                        ch.AppendData(rawData);
                    }
                }
            }
        }

        /// <summary>
        /// Call once per sample, before any power function is evaluated. Every cache advances by
        /// exactly one value, so the newest data number stays the same across channels. The memo
        /// tables are cleared so results from the previous sample are not returned.
        /// </summary>
        public void PrevCalculate(long dataNo)
        {
            this.CurrentDataNo = dataNo;
            foreach (KeyValuePair<int, PowerChannel> kv in chDict)
            {
                // Values come from the dataAccess given to Setup, not from the provider chosen in
                // PrepareCalculate.
                double value = dataAccess.GetNewestTagData(kv.Key);
                kv.Value.AppendData(value);
            }
            phaseVectorDict.Clear();
            phaseRmsDict.Clear();
        }

        /// <summary>
        /// A math channel's value appended by PrevCalculate is replaced here by its computed value.
        /// Unknown indexes are ignored. The channel must already hold a sample, which PrevCalculate
        /// provides.
        /// </summary>
        public void UpdateChValue(int tagIndex, double value)
        {
            if (chDict.ContainsKey(tagIndex))
            {
                chDict[tagIndex].UpdateData(value);
            }
        }

        /// <summary>
        /// ACR is given in milliseconds. A result is produced only on data numbers that are
        /// multiples of ACR in samples; every other sample returns 0. Example: ACR 1 at Interval
        /// 0.0001 gives a window every 10 samples. An ACR below one sample period gives a window
        /// every sample.
        /// </summary>
        public int CalcDataNum(double tagIndex, double refTagIndex, double ACR, bool fullPeriod)
        {
            int dataNum = 0;
            int sampleNum = System.Math.Max(1, (int)System.Math.Round(ACR / 1000 / Interval));
            if (sampleNum > 0)
            {
                PowerChannel ch = GetPowerItem(tagIndex);
                PowerRefChannel refCh = this.GetPowerRefCh(refTagIndex);
                // Absolute data number of the newest cached sample of the channel. The reference
                // tracker gives the length of the last full or half period ending at that number.
                long dataNo = ch.GetNewestDataNo();
                // Data number 0 never yields a window. For ACR 2 ms at 0.0001 s, sampleNum is 20,
                // so windows fall on numbers 20, 40, 60 and so on.
                if (dataNo > 0 && dataNo % sampleNum == 0)
                {
                    dataNum = fullPeriod ? refCh.GetFullPeriodDataNum(dataNo) : refCh.GetHalfPeriodDataNum(dataNo);
                }
            }
            return dataNum;
        }

        /// <summary>
        /// Returns null when the channel has no cache or holds fewer than dataNum samples, and
        /// callers leave the matching result fields NaN in that case.
        /// </summary>
        public List<double> GetDataList(double tagIndex, int dataNum)
        {
            PowerChannel ch = this.GetPowerItem(tagIndex);
            return ch?.TakeLastDataList(dataNum);
        }

        /// <summary>
        /// The frequency of the last full period, or with fullPeriod false of the last half period.
        /// </summary>
        public double GetFreq(double tagIndex, bool fullPeriod = true)
        {
            PowerChannel ch = this.GetPowerItem(tagIndex);
            // The same index selects both the sample cache and the tracker, so tagIndex must be a
            // reference channel.
            PowerRefChannel refCh = this.GetPowerRefCh(tagIndex);
            long dataNo = ch.GetNewestDataNo();
            // A half period is doubled to a full one. For example, 100 half-period samples at
            // 10000 samples per second give 200 and 50 Hz, the same as a 200-sample full period.
            int dataNum = fullPeriod ? refCh.GetFullPeriodDataNum(dataNo) : refCh.GetHalfPeriodDataNum(dataNo) * 2;
            if (dataNum <= 0)
            {
                return double.NaN;
            }
            else
            {
                return SampleRate * 1.0 / dataNum;
            }
        }

        /// <summary>
        /// Returns 50 when there is no reference channel. Otherwise it returns the average
        /// frequency of the first key that refChDict.Keys lists.
        /// </summary>
        public double GetRefAverageFreq()
        {
            double freq = 50;
            if (refChDict.Count > 0)
            {
                freq = refChDict[refChDict.Keys.ToList()[0]].GetAvearageFreq();
            }
            return freq;
        }

        public static readonly double SQRT3 = System.Math.Sqrt(3);

        /// <summary>
        /// Adds the eight parameters in the order U1, U2, U3, I1, I2, I3, REF, ACR. Three-phase
        /// function lambdas take their arguments in this same order. PrepareExpression reads the
        /// second-to-last argument as the reference channel and copies the last one unchanged.
        /// </summary>
        public static void Make3PhaseVariable(ObservableCollection<Parameter> Variables)
        {
            Variables.Add(new Parameter("U1", "C1", "A相电压的标记序号", ParamTypes.TagIndex));
            Variables.Add(new Parameter("U2", "C3", "B相电压的标记序号", ParamTypes.TagIndex));
            Variables.Add(new Parameter("U3", "C5", "C相电压的标记序号", ParamTypes.TagIndex));
            Variables.Add(new Parameter("I1", "C2", "A相电流的标记序号", ParamTypes.TagIndex));
            Variables.Add(new Parameter("I2", "C4", "B相电流的标记序号", ParamTypes.TagIndex));
            Variables.Add(new Parameter("I3", "C6", "C相电流的标记序号", ParamTypes.TagIndex));
            Variables.Add(new Parameter("REF", "C1", "周期的判定通道的标记序号。所谓周期判定通道，是针对实际测试中三相电周期不可能完全一致的情况，必须选择其中一个通道的实际周期作为统计标准周期，所选的通道叫做周期判定通道", ParamTypes.TagIndex));
            Variables.Add(new Parameter("ACR", "1", "运算采样周期精度，单位为毫秒（ms），当ACR大于设备采样周期时，运算周期为ACR，当ACR小于设备采样周期时，运算周期为设备采样周期", ParamTypes.Value));
        }

        /// <summary>
        /// Single-phase layout U1, I1, REF, ACR, again with REF second-to-last and ACR last.
        /// </summary>
        public static void Make1PhaseVariable(ObservableCollection<Parameter> Variables)
        {
            Variables.Add(new Parameter("U1", "C1", "单相电压的标记序号", ParamTypes.TagIndex));
            Variables.Add(new Parameter("I1", "C2", "单相电流的标记序号", ParamTypes.TagIndex));
            Variables.Add(new Parameter("REF", "C1", "周期的判定通道的标记序号。所谓周期判定通道，是针对实际测试中三相电周期不可能完全一致的情况，必须选择其中一个通道的实际周期作为统计标准周期，所选的通道叫做周期判定通道", ParamTypes.TagIndex));
            Variables.Add(new Parameter("ACR", "1", "运算采样周期精度，单位为毫秒（ms），当ACR大于设备采样周期时，运算周期为ACR，当ACR小于设备采样周期时，运算周期为设备采样周期", ParamTypes.Value));
        }

        #region 积分函数

        /// <summary>
        /// Signature of the current cos and sin tables. The starting value of -1 matches no real
        /// count, so the first call builds the table.
        /// </summary>
        int cacheCosN = -1;
        int cacheSinN = -1;
        bool cacheCosFullPeriod;
        bool cacheSinFullPeriod;

        Dictionary<int, double> cacheCosDict = new Dictionary<int, double>();
        Dictionary<int, double> cacheSinDict = new Dictionary<int, double>();

        /// <summary>
        /// Returns 2/N · Σ data[k]·cos(k·step), where step spans 2π over the window for a full
        /// period or π for a half period. Example: full period with N = 4 gives step π/2 and
        /// cosines 1, 0, -1, 0, so data 1, 0, -1, 0 yields (1 + 1)·2/4 = 1. An empty list gives
        /// 0/0, which is NaN.
        /// </summary>
        public double CalcCosIntegration(List<double> data, bool fullPeriod)
        {
            double integration = 0;
            int N = data.Count;
            double step = fullPeriod ? 2 * System.Math.PI / N : System.Math.PI / N;
            // The table is rebuilt only when N or the period kind changes. It is shared across
            // all channels and calls.
            if (N != cacheCosN || fullPeriod != cacheCosFullPeriod)
            {
                cacheCosDict.Clear();
                for (int k = 0; k < N; k++)
                {
                    cacheCosDict[k] = System.Math.Cos(k * step);
                }
                cacheCosN = N;
                cacheCosFullPeriod = fullPeriod;
            }
            for (int k = 0; k < N; k++)
            {
                integration += data[k] * cacheCosDict[k];
            }

            return integration * 2 / N;
        }

        /// <summary>
        /// The sine counterpart of CalcCosIntegration. Its table is kept apart from the cosine
        /// table, so alternating cos and sin calls on one window size never rebuild each other.
        /// Example: full period with N = 4 gives sines 0, 1, 0, -1, so data 0, 1, 0, -1 yields 1.
        /// </summary>
        public double CalcSinIntegration(List<double> data, bool fullPeriod)
        {
            double integration = 0;
            int N = data.Count;
            double step = fullPeriod ? 2 * System.Math.PI / N : System.Math.PI / N;
            if (N != cacheSinN || fullPeriod != cacheSinFullPeriod)
            {
                cacheSinDict.Clear();
                for (int k = 0; k < N; k++)
                {
                    cacheSinDict[k] = System.Math.Sin(k * step);
                }
                cacheSinN = N;
                cacheSinFullPeriod = fullPeriod;
            }
            for (int k = 0; k < N; k++)
            {
                integration += data[k] * cacheSinDict[k];
            }
            return integration * 2 / N;
        }

        #endregion

        #region 积分封装函数

        /// <summary>
        /// The window length comes from U1 and REF alone and is applied to all six channels. A
        /// channel with no cache or too few samples keeps its NaN fields. Upcos, Upsin, Ipcos and
        /// Ipsin are never set here. A result is stored only when a window exists; otherwise a
        /// fresh all-NaN result is returned and recomputed on the next call.
        /// </summary>
        public void Calc3PhaseVector(double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR, bool fullPeriod, out PowerCalcResult result)
        {
            PowerCalcKey key = new PowerCalcKey(U1, U2, U3, I1, I2, I3, REF, ACR, fullPeriod);
            if (!phaseVectorDict.ContainsKey(key))
            {
                result = new PowerCalcResult();
                int dataNum = this.CalcDataNum(U1, REF, ACR, fullPeriod);
                if (dataNum > 0)
                {
                    List<double> dataList1 = this.GetDataList(U1, dataNum);
                    List<double> dataList2 = this.GetDataList(U2, dataNum);
                    List<double> dataList3 = this.GetDataList(U3, dataNum);
                    List<double> dataList4 = this.GetDataList(I1, dataNum);
                    List<double> dataList5 = this.GetDataList(I2, dataNum);
                    List<double> dataList6 = this.GetDataList(I3, dataNum);
                    if (dataList1 != null)
                    {
                        result.Uacos = CalcCosIntegration(dataList1, fullPeriod);
                        result.Uasin = CalcSinIntegration(dataList1, fullPeriod);
                    }
                    if (dataList2 != null)
                    {
                        result.Ubcos = CalcCosIntegration(dataList2, fullPeriod);
                        result.Ubsin = CalcSinIntegration(dataList2, fullPeriod);
                    }
                    if (dataList3 != null)
                    {
                        result.Uccos = CalcCosIntegration(dataList3, fullPeriod);
                        result.Ucsin = CalcSinIntegration(dataList3, fullPeriod);
                    }
                    if (dataList4 != null)
                    {
                        result.Iacos = CalcCosIntegration(dataList4, fullPeriod);
                        result.Iasin = CalcSinIntegration(dataList4, fullPeriod);
                    }
                    if (dataList5 != null)
                    {
                        result.Ibcos = CalcCosIntegration(dataList5, fullPeriod);
                        result.Ibsin = CalcSinIntegration(dataList5, fullPeriod);
                    }
                    if (dataList6 != null)
                    {
                        result.Iccos = CalcCosIntegration(dataList6, fullPeriod);
                        result.Icsin = CalcSinIntegration(dataList6, fullPeriod);
                    }
                    phaseVectorDict.Add(key, result);
                }
            }
            else
            {
                result = phaseVectorDict[key];
            }
        }

        /// <summary>
        /// Root of the mean square. Example: 3, -3, 3, -3 gives sqrt(36/4) = 3. An empty list gives
        /// NaN.
        /// </summary>
        public double CalcRms(List<double> data)
        {
            double rms = double.NaN;
            if (data.Count > 0)
            {
                rms = 0;
                for (int i = 0; i < data.Count; i++)
                {
                    rms += data[i] * data[i];
                }
                rms /= data.Count;
                rms = System.Math.Sqrt(rms);
            }
            return rms;
        }

        /// <summary>
        /// Mean of the sample-wise products U[i]·I[i]. Example: U 2, 2 and I 3, -1 give (6 - 2)/2 =
        /// 2. The result is NaN when either list is empty or the lengths differ.
        /// </summary>
        public double CalcActivePower(List<double> U, List<double> I)
        {
            double p = double.NaN;
            if (U.Count > 0 && I.Count > 0 && U.Count == I.Count)
            {
                p = 0;
                for (int i = 0; i < U.Count; i++)
                {
                    p += U[i] * I[i];
                }
                p /= U.Count;
            }
            return p;
        }

        /// <summary>
        /// The window comes from the reference channel's own cache and period, not from U or I. P
        /// and S are filled only when both lists exist, and S is the product of the two RMS values.
        /// </summary>
        public void CalcPhaseRms(double U, double I, double REF, double ACR, bool fullPeriod, out RmsCalcResult result)
        {
            RmsCalcKey key = new RmsCalcKey(U, I, REF, ACR, fullPeriod);
            if (!phaseRmsDict.ContainsKey(key))
            {
                result = new RmsCalcResult();
                int dataNum = this.CalcDataNum(REF, REF, ACR, fullPeriod);
                if (dataNum > 0)
                {
                    List<double> dataList1 = this.GetDataList(U, dataNum);
                    List<double> dataList2 = this.GetDataList(I, dataNum);
                    if (dataList1 != null)
                    {
                        result.Urms = CalcRms(dataList1);
                    }
                    if (dataList2 != null)
                    {
                        result.Irms = CalcRms(dataList2);
                    }
                    if (dataList1 != null && dataList2 != null)
                    {
                        result.P = CalcActivePower(dataList1, dataList2);
                        result.S = result.Urms * result.Irms;
                    }
                    phaseRmsDict.Add(key, result);
                }
            }
            else
            {
                result = phaseRmsDict[key];
            }
        }

        #endregion

        #region 组合函数

        /// <summary>
        /// The cast truncates, so 2.9 selects cache 2. The result is null when no cache exists for
        /// that index.
        /// </summary>
        protected PowerChannel GetPowerItem(double tagIndex)
        {
            int index = (int)tagIndex;
            PowerChannel result = null;
            chDict.TryGetValue(index, out result);
            return result;
        }

        protected PowerRefChannel GetPowerRefCh(double tagIndex)
        {
            int index = (int)tagIndex;
            PowerRefChannel result = null;
            refChDict.TryGetValue(index, out result);
            return result;
        }

        /// <summary>
        /// True when any reference channel index is at or beyond the raw tag count, which means it
        /// names a math channel that the raw provider cannot supply.
        /// </summary>
        protected bool IsRefChOutOfRawDataProvider()
        {
            bool isOut = false;
            int n = this.rawDataProvider.TagNum;
            foreach(KeyValuePair<int,PowerRefChannel> kv in this.refChDict)
            {
                if(kv.Key >= n)
                {
                    isOut = true;
                }
            }
            return isOut;
        }

        /// <summary>
        /// Math channels are indexed after the raw tags. Every math tag up to the last one that a
        /// power function reads is computed, so the math channels keep their numbering and the
        /// earlier channels they read. The engine runs over the whole range synchronously.
        /// </summary>
        protected IDataProvider ExecRawDataProviderMath(List<TagConfig> tagList, IDataProvider provider, long startNo, long endNo, List<string> variableNames, List<double> variableValues)
        {
            // Example: with 8 raw tags and 10 as the highest power channel, the first 10 - 8 + 1 =
            // 3 math tags are taken, that is tag indexes 8, 9 and 10.
            MathConfig mathConfig = new MathConfig();
            int tagNum = this.rawDataProvider.TagNum;
            mathConfig.TagList.AddRange(tagList.Take(this.powerChannelList.Max() - tagNum + 1));
            HistoryMathEngine engine = new HistoryMathEngine(true, false);
            MathCalculationEx m = new MathCalculationEx();
            // Fast mode is used when channel 0 carries no data status. In fast mode, TLOG
            // calculation is turned off and NA data takes the previous value.
            m.FastMode = !provider.GetChannel(0).DataStatusExist;
            IDataProvider mathProvider = engine.Setup("", startNo, endNo, variableNames, variableValues, provider, mathConfig, m, 10000);
            engine.TLOGCalcEnable = !m.FastMode;
            engine.NADataUsePreValue = m.FastMode;
            engine.StartMath(false);
            engine.Execute(null,startNo,endNo);
            engine.StopMath();
            return mathProvider;
        }

        #endregion
    }

    /// <summary>
    /// Identifies one three-phase computation within a sample by its channel indexes, reference,
    /// ACR and period kind.
    /// </summary>
    public class PowerCalcKey : System.IEquatable<PowerCalcKey>
    {
        private double U1;
        private double U2;
        private double U3;
        private double I1;
        private double I2;
        private double I3;
        private double REF;
        private double ACR;
        private bool fullPeriod;

        public PowerCalcKey(double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR, bool fullPeriod)
        {
            this.U1 = U1;
            this.U2 = U2;
            this.U3 = U3;
            this.I1 = I1;
            this.I2 = I2;
            this.I3 = I3;
            this.REF = REF;
            this.ACR = ACR;
            this.fullPeriod = fullPeriod;
        }

        /// <summary>
        /// A field equal to -1 in other matches any value on this side. REF, ACR and fullPeriod
        /// must always match exactly, so they alone make the hash.
        /// </summary>
        public bool Equals(PowerCalcKey other)
        {
            bool isEqual = false;
            if (this != null && other != null)
            {
                isEqual =
                    (this.U1 == other.U1 || other.U1 == -1) &&
                    (this.U2 == other.U2 || other.U2 == -1) &&
                    (this.U3 == other.U3 || other.U3 == -1) &&
                    (this.I1 == other.I1 || other.I1 == -1) &&
                    (this.I2 == other.I2 || other.I2 == -1) &&
                    (this.I3 == other.I3 || other.I3 == -1) &&
                    (this.REF == other.REF && this.ACR == other.ACR) &&
                    this.fullPeriod == other.fullPeriod;
            }
            else if (this == null && other == null)
            {
                isEqual = true;
            }
            return isEqual;
        }

        /// <summary>
        /// Any other runtime type, including a subclass, compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }
            return this.Equals((PowerCalcKey)obj);
        }

        public override int GetHashCode()
        {
            int hash = this.REF.GetHashCode();
            hash ^= this.ACR.GetHashCode();
            hash ^= this.fullPeriod.GetHashCode();
            return hash;
        }
    }

    /// <summary>
    /// Cos and sin coefficients per voltage and current phase. NaN marks a value that was not
    /// computed.
    /// </summary>
    public class PowerCalcResult
    {
        public double Uacos;
        public double Uasin;

        public double Ubcos;
        public double Ubsin;

        public double Uccos;
        public double Ucsin;

        public double Upcos;
        public double Upsin;

        public double Iacos;
        public double Iasin;

        public double Ibcos;
        public double Ibsin;

        public double Iccos;
        public double Icsin;

        public double Ipcos;
        public double Ipsin;

        public PowerCalcResult()
        {
            this.Uacos = this.Uasin = this.Ubcos = this.Ubsin = this.Uccos = this.Ucsin = this.Upcos = this.Upsin = double.NaN;
            this.Iacos = this.Iasin = this.Ibcos = this.Ibsin = this.Iccos = this.Icsin = this.Ipcos = this.Ipsin = double.NaN;
        }
    }

    /// <summary>
    /// Identifies one single-phase RMS computation by its voltage and current channels, reference,
    /// ACR and period kind.
    /// </summary>
    public class RmsCalcKey : System.IEquatable<RmsCalcKey>
    {
        private double U;
        private double I;
        private double REF;
        private double ACR;
        private bool fullPeriod;

        public RmsCalcKey(double U, double I, double REF, double ACR, bool fullPeriod)
        {
            this.U = U;
            this.I = I;
            this.REF = REF;
            this.ACR = ACR;
            this.fullPeriod = fullPeriod;
        }

        public bool Equals(RmsCalcKey other)
        {
            bool isEqual = false;
            if (this != null && other != null)
            {
                isEqual =
                    (this.U == other.U || other.U == -1) &&
                    (this.I == other.I || other.I == -1) &&
                    (this.REF == other.REF && this.ACR == other.ACR) &&
                    this.fullPeriod == other.fullPeriod;
            }
            else if (this == null && other == null)
            {
                isEqual = true;
            }
            return isEqual;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }
            return this.Equals((RmsCalcKey)obj);
        }

        public override int GetHashCode()
        {
            int hash = this.REF.GetHashCode();
            hash ^= this.ACR.GetHashCode();
            hash ^= this.fullPeriod.GetHashCode();
            return hash;
        }
    }

    /// <summary>
    /// RMS voltage and current, mean product power P and product of RMS values S. NaN marks a value
    /// that was not computed.
    /// </summary>
    public class RmsCalcResult
    {
        public double Urms;
        public double Irms;
        public double P;
        public double S;

        public RmsCalcResult()
        {
            this.Urms = this.Irms = this.P = this.S = double.NaN;
        }
    }
}

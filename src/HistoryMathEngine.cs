/*
 * Recomputes math channels over a range of recorded scans and keeps their results in a cache that
 * can be written beside the data file. Setup joins measured and math channels into one full
 * provider, builds a 20-scan working provider that expressions read, and registers TLOG and alarm
 * tracking. Execute then runs PrepareExecute, Calculate for each scan and PostExecute, in that
 * order. A per-expression flag list decides which math channels are recomputed and which are taken
 * from the cache, based on the previous config and the previous run range. Setup only turns loaded
 * cache data into a provider when the file path changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

using MelviRix.Data.Core;
using MelviRix.Data.Provider;
using MelviRix.Log;

namespace MelviRix.Math
{
    public class HistoryMathEngine : MathEngine
    {
        /// <summary>
        /// Holds the math channels for the current range. PrepareFullDataProvider plugs these
        /// channels into the full provider after the measured ones. When it is null at Setup, every
        /// expression is flagged for recompute.
        /// </summary>
        protected FileDataProvider cacheFileDataProvider;

        [Serializable]
        private class CacheData
        {
            public long startNo = -1;
            public long endNo = -1;
            public DateTime startTime = DateTime.MinValue;
            public double interval = 1.0;
            public List<List<float>> dataListList = new List<List<float>>();
        }
        /// <summary>
        /// Cache loaded by LoadCacheFile or rebuilt by every PrepareCacheDataFile; null means there
        /// is no cache.
        /// </summary>
        private CacheData cacheData;
        
        protected string dataFilePath = "";
        protected List<string> variableNames;
        protected List<double> variableValues;
        /// <summary>
        /// Range of the last prepared run. A value of -1 means no run yet, which lets the next run
        /// reuse the cache without a range check.
        /// </summary>
        protected long mathStartNo = -1;
        protected long mathEndNo = -1;
        /// <summary>
        /// One flag per math expression, in config order. True means the channel is recomputed;
        /// false means its values are taken from the cache channel.
        /// </summary>
        protected List<bool> mathChList = new List<bool>();
        /// <summary>
        /// Copy of the config from the previous Setup. It is compared with the new config to find
        /// expressions that changed.
        /// </summary>
        protected MathConfig mathConfigBk;

        /// <summary>
        /// When false, Calculate skips feeding the TLOG accumulators.
        /// </summary>
        public bool TLOGCalcEnable;
        /// <summary>
        /// When true, a result whose status has a high byte of 2 is not written, so the channel
        /// keeps the value carried over from the previous scan.
        /// </summary>
        public bool NADataUsePreValue;
        public HistoryMathEngine(bool TLOGCalcEnable = true, bool NADataUsePreValue = false)
        {
            this.TLOGCalcEnable = TLOGCalcEnable;
            this.NADataUsePreValue = NADataUsePreValue;
        }

        public IDataProvider Setup(string filePath, long startNo, long endNo, List<string> variableNames, List<double> variableValues, IDataProvider provider, MathConfig config, MathCalculation mathCalc, int maxDataNum = 10000)
        {
            // A new, non-empty path turns any loaded cache data into a provider and clears the
            // last range. This keeps the first run on this file from being forced to recompute by
            // a range mismatch.
            if (dataFilePath != filePath && filePath.Length > 0)
            {
                this.cacheFileDataProvider = MakeCacheDataProvider(cacheData, config, provider.GetChannel(0).DataStatusExist);
                mathStartNo = -1;
                mathEndNo = -1;
            }
            dataFilePath = filePath;
            // Without loaded cache data there is nothing to reuse, so every expression is flagged
            // for recompute below.
            if (cacheData == null)
            {
                this.cacheFileDataProvider = null;
            }

            mathChList.Clear();
            // 5.0.1014: 计算项判定可使用缓存文件修正
            foreach (var tag in config.TagList)
            {
                // Runs before mathConfigBk and mathConfig are overwritten, because both must still
                // hold the previous setup's config at this point.
                var configTag = this.mathConfigBk?.TagList.Where(t =>
                    t.tagInfo.index == tag.tagInfo.index &&
                    t.tagInfo.channelInfo.no == tag.tagInfo.channelInfo.no &&
                    t.expression == tag.expression && t.isInUse == tag.isInUse).FirstOrDefault();
                // Since && binds tighter than ||, a channel is recomputed when there is no cache
                // provider, or when a previous config exists and no old tag matches its index,
                // channel number, expression and in-use flag. After LoadCacheFile, mathConfig is
                // null, so every cached channel is reused.
                mathChList.Add(this.cacheFileDataProvider == null || this.mathConfig != null && configTag == null);
            }

            this.mathConfigBk =  config.Clone();
            measDataProvider = provider;
            fullDataProvider = CreateFullDataProvider(provider, config, maxDataNum);
            // Working buffer of the last 20 scans, starting at startNo. dataAccess reads from it,
            // so expressions see the scan that is being built.
            mathDataProvider = CreateMathDataProvider(fullDataProvider, startNo, 20);
            this.mathConfig = config.Clone();
            this.mathCalc = mathCalc;
            this.mathCalc.ResetMathEvent += (sender, args) =>
            {
                this.ResetMath();
            };

            dataAccess = new DataProviderAccess(mathDataProvider);

            this.variableNames = variableNames;
            this.variableValues = variableValues;

            // for math engine
            ConstructVariableList();

            TLOGCalculation tlogCalc = new TLOGCalculation();
            AlarmCalculator alarmCalc = new AlarmCalculator();
            this.mathCalc.Setup(mathConfig.TagList, dataAccess, tlogCalc, alarmCalc, measDataProvider.TagNum);

            // register math'ed channel
            string errMsg = "";
            for (int index = 0; index < mathConfig.TagList.Count; index++)
            {
                TagConfig tag = mathConfig.TagList[index];
                bool hasUnitTime = false;
                object unitTime = null;
                tag.expressionValid = (tag.expression.Length > 0 && mathCalc.ValidMathExpression(tag.expression, ref errMsg, ref hasUnitTime, ref unitTime));
                // TLOG?
                if (tag.expressionValid && hasUnitTime && unitTime != null)
                {
                    // The TLOG unit-time source comes back either as a tag index or as a tag name,
                    // and a name is resolved through dataAccess. Any other type registers nothing.
                    if (unitTime is string || unitTime is int)
                    {
                        int unitTimeTagIndex = 0;
                        if (unitTime is int)
                        {
                            unitTimeTagIndex = (int)unitTime;
                        }
                        else
                        {
                            unitTimeTagIndex = dataAccess.GetTagIndex((string)unitTime);
                        }
                        // TLOG is keyed by expression index, while alarms below use the absolute
                        // channel index.
                        tlogCalc.RegisteTLOG(index, unitTimeTagIndex, tag.tlogTime);
                    }
                }
                // alarm
                bool isAlarm = false;
                // Stops at the first non-zero alarm type; if all types are zero, the tag has no
                // alarm.
                for (int alarmIndex = 0; alarmIndex < tag.alarmTypes.Length && !isAlarm; alarmIndex++)
                    isAlarm = (tag.alarmTypes[alarmIndex] != 0) ? true : false;
                if (tag.expressionValid && isAlarm)
                {
                    // Math channels follow the measured ones, so with 8 measured tags, expression
                    // 2 is channel 10.
                    alarmCalc.RegisteAlarm(measDataProvider.TagNum + index, tag.alarmTypes, tag.alarmValues, tag.alarmHysteresis, tag.alarmDelays);
                }
            }

            
            return fullDataProvider;
        }

        public void Execute(BackgroundWorker work, long startNo, long endNo)
        {
            // PrepareExecute returns true when every math channel was taken from the cache, and in
            // that case the scan loop is skipped.
            bool skip = PrepareExecute(startNo, endNo);
            work?.ReportProgress(10);
            if (!skip)
            {
                int measScanSize = measDataProvider.GetScanSize();
                int calExprCount = mathConfig.TagList.Count;
                // Byte size of one math channel's scan. It is taken from the first math channel
                // and used as the size for every math channel.
                int mathScanSize = fullDataProvider.GetChannel(measDataProvider.TagNum).GetScanSize();
                byte[] buffer = new byte[mathScanSize];
                // Progress runs from 10 up to about 90 in at most 80 steps and then jumps to 100.
                // For 800 scans, progWidth is 10 and the reports go from 10 to 89. A range of
                // fewer than 80 scans gives no intermediate reports.
                long progWidth = (endNo - startNo + 1) / 80;
                int progValue = 10;
                for (long dataNo = startNo; dataNo <= endNo; dataNo++)
                {
                    byte[] measDataBuffer = measDataProvider.GetScanData(dataNo);
                    // calculate all
                    byte[] mathDataBuffer = Calculate(dataNo, measDataBuffer);
                    // update math data
                    for (int i = 0; i < calExprCount; i++)
                    {
                        // Only recomputed channels are written back, because cached channels
                        // already hold their values.
                        if (mathChList[i])
                        {
                            // The scan returned by Calculate holds the measured bytes first, then
                            // one slice per math channel. With 24 measured bytes and 6-byte
                            // slices, expression 2 starts at byte 36.
                            Array.Copy(mathDataBuffer, measScanSize + i * mathScanSize, buffer, 0, mathScanSize);
                            int offset = 0;
                            fullDataProvider.GetChannel(measDataProvider.TagNum + i).UpdateData(dataNo, buffer, ref offset);
                        }
                    }
                    if (progWidth > 0 && (dataNo - startNo + 1) % progWidth == 0)
                        work?.ReportProgress(progValue++);
                }
            }
            // PostExecute runs even when the loop was skipped, so channel scales are also
            // refreshed from cached data.
            PostExecute(skip);
            work?.ReportProgress(100);
        }

        /// <summary>
        /// Writes the current cache to the given stream, or otherwise to the data file path with a
        /// .cache extension, replacing any file already there. It returns false, and logs the
        /// error, when there is no cache or when writing throws.
        /// </summary>
        public bool SaveCacheFile(Stream s = null)
        {
            bool result = false;
            if (cacheData != null)
            {
                string path = MakeCacheFilePath(dataFilePath);
                try
                {
                    if (s == null)
                    {
                        using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                        {
                            WriteCacheData(fs, cacheData);
                            fs.Close();
                        }
                    }
                    else
                    {
                        // A stream passed in by the caller is flushed but left open.
                        WriteCacheData(s, cacheData);
                    }
                    result = true;
                }
                catch (Exception ex)
                {
                    result = false;
                    LogWriter.Instance.WriteToLog(EventLogEntryType.Error, $"Failed to SaveCacheFile, path:{path}, s:{s != null}, Exception:{ex.Message}");
                }
            }
            return result;
        }

        /// <summary>
        /// Reads a cache from the stream, or otherwise from the data file's .cache path if that
        /// file exists. Success requires a non-null channel list, so a saved channel count of -1
        /// makes the load fail.
        /// </summary>
        public bool LoadCacheFile(string filePath, Stream s = null)
        {
            bool result = false;
            try
            {
                CacheData cache = new CacheData();
                if (s == null)
                {
                    string path = MakeCacheFilePath(filePath);
                    if (File.Exists(path))
                    {
                        using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                        {
                            cache = ReadCacheData(fs);
                            fs.Close();
                        }
                    }
                }
                else
                {
                    cache = ReadCacheData(s);
                }

                result = (cache != null && cache.dataListList != null);
                if (result)
                {
                    cacheData = cache;
                    // Clearing both configs makes the next Setup reuse every cached channel
                    // instead of comparing against an older config.
                    mathConfigBk = null;
                    mathConfig = null;
                }
            }
            catch (Exception ex)
            {
                result = false;
                LogWriter.Instance.WriteToLog(EventLogEntryType.Error, $"Failed to LoadCacheFile, path:{filePath}, s:{s != null}, Exception:{ex.Message}");
            }
            return result;
        }

        /// <summary>
        /// Drops only the in-memory cache and the configs; any cache file on disk is left in place.
        /// </summary>
        public void ClearCacheFile()
        {
            cacheData = null;
            mathConfigBk = null;
            mathConfig = null;
        }

        /// <summary>
        /// Layout: start and end scan numbers as Int64, start time as a DateTime.ToBinary Int64,
        /// interval as a double, and the channel count as an Int32. Each channel then follows as an
        /// Int32 count plus its floats, and a count of -1 marks a null list.
        /// </summary>
        private static void WriteCacheData(Stream s, CacheData cache)
        {
            BinaryWriter writer = new BinaryWriter(s);
            writer.Write(cache.startNo);
            writer.Write(cache.endNo);
            writer.Write(cache.startTime.ToBinary());
            writer.Write(cache.interval);
            int listCount = (cache.dataListList == null) ? -1 : cache.dataListList.Count;
            writer.Write(listCount);
            for (int index = 0; index < listCount; index++)
            {
                List<float> dataList = cache.dataListList[index];
                writer.Write((dataList == null) ? -1 : dataList.Count);
                if (dataList != null)
                {
                    foreach (float value in dataList)
                        writer.Write(value);
                }
            }
            writer.Flush();
        }

        private static CacheData ReadCacheData(Stream s)
        {
            // Mirrors WriteCacheData field for field, and a negative count restores a null list. A
            // truncated stream throws, and LoadCacheFile catches that.
            BinaryReader reader = new BinaryReader(s);
            CacheData cache = new CacheData();
            cache.startNo = reader.ReadInt64();
            cache.endNo = reader.ReadInt64();
            cache.startTime = DateTime.FromBinary(reader.ReadInt64());
            cache.interval = reader.ReadDouble();
            int listCount = reader.ReadInt32();
            cache.dataListList = (listCount < 0) ? null : new List<List<float>>();
            for (int index = 0; index < listCount; index++)
            {
                int dataCount = reader.ReadInt32();
                List<float> dataList = null;
                if (dataCount >= 0)
                {
                    dataList = new List<float>();
                    for (int dataIndex = 0; dataIndex < dataCount; dataIndex++)
                        dataList.Add(reader.ReadSingle());
                }
                cache.dataListList.Add(dataList);
            }
            return cache;
        }

        protected virtual bool PrepareExecute(long startNo, long endNo)
        {
            // Reads the time of the first scan in the range, which anchors the new cache provider.
            DateTime time = DateTime.MinValue;
            measDataProvider.GetTime(startNo, out time);
            // Must run before mathStartNo and mathEndNo are updated, because it compares the old
            // range with the new one. It must also run before PrepareFullDataProvider, which uses
            // the cache provider built here.
            bool skip = PrepareCacheDataFile(startNo, endNo, time, measDataProvider.Interval);
            mathStartNo = startNo;
            mathEndNo = endNo;
            PrepareFullDataProvider(startNo, endNo);
            if (!skip)
            {
                // Calculation state is prepared only when at least one channel will actually be
                // recomputed.
                mathCalc.PrepareCalculate(startNo, endNo);
            }
            return skip;
        }

        protected virtual void PostExecute(bool skip)
        {
            // Walks the math channels, which sit after the measured ones in the full provider.
            for (int index = measDataProvider.TagNum; index < fullDataProvider.TagNum; index++)
            {
                var mathCh = fullDataProvider.GetChannel(index);
                if (mathChList[index- measDataProvider.TagNum] && !skip)
                {
                    // Only channels written during this run are compressed.
                    mathCh.CompressData(mathCh.GetOriginNo(), mathCh.GetNextNo() - 1);
                }
                TagInfo tagInfo = fullDataProvider.Tags[index];
                double min, max;
                DataStatus status;
                byte alarm;
                // Scale limits come from the min and max over the channel's whole stored range,
                // whether the data was cached or recomputed.
                mathCh.GetMinMax(mathCh.GetOriginNo(), mathCh.GetNextNo() - 1, out min, out max, out status, out alarm);
                double minScale, maxScale;
                DataUtility.CalcScaleMinMax(min, max, out minScale, out maxScale);
                tagInfo.channelInfo.min = minScale;
                tagInfo.channelInfo.max = maxScale;
            }
        }

        /// <summary>
        /// The full provider must be a MemDataProvider. Its first TagNum channels are the measured
        /// channels and the rest are the cache provider's channels, so Execute's updates land in
        /// the cache channels.
        /// </summary>
        protected void PrepareFullDataProvider(long startNo, long endNo)
        {
            for (int index = 0; index < measDataProvider.TagNum; index++)
            {
                IChannel ch = measDataProvider.GetChannel(index);
                ((MemDataProvider)fullDataProvider).SetChannel(index, ch);
            }
            for (int index = measDataProvider.TagNum; index < fullDataProvider.TagNum; index++)
            {
                IChannel ch = cacheFileDataProvider.GetChannel(index - measDataProvider.TagNum);
                ((MemDataProvider)fullDataProvider).SetChannel(index, ch);
            }
        }

        protected override byte[] Calculate(long dataNo, byte[] measDataBuffer)
        {
            byte[] mathDataBuffer = null;
            // On the first scan of a run the working buffer is empty, so the template is the
            // stored previous scan, for example scan 99 when the run starts at 100. Later scans
            // copy the newest working scan, which carries over any values that are not
            // overwritten.
            if (mathDataProvider.DataNum <= 0)
                mathDataBuffer = fullDataProvider.GetScanData(dataNo - 1);
            else
                mathDataBuffer = mathDataProvider.GetScanData(mathDataProvider.NextNo - 1);

            // measure ch update
            for (int i = 0; i < measDataBuffer.Length; i++)
            {
                // Measured bytes occupy the front of the scan, so copying the measured buffer
                // replaces them and leaves the math slices from the template.
                mathDataBuffer[i] = measDataBuffer[i];
            }

            // Appended before any expression runs, so dataAccess reports this scan as the newest.
            mathDataProvider.AppendData(dataNo, mathDataBuffer);
            UpdateVariableList();

            DateTime dataTime = dataAccess.GetNewestDataTime();

            // TLOG
            if(TLOGCalcEnable)
            for (int index = 0; index < mathChList.Count ; index++)
            {
                // TLOG accumulators are fed before PrevCalculate, and only for recomputed channels
                // when TLOGCalcEnable is set.
                if (mathChList[index])
                    mathCalc.CalculateTLOG(index, dataAccess.GetNewestTagData(index), dataTime);
            }

            mathCalc.PrevCalculate(dataNo);

            // calculate math per ch
            for (int index = 0; index < mathConfig.TagList.Count; index++)
            {
                // Expressions run in config order, and UpdateTagData stores each result in
                // variableDict, so a later expression in the same scan sees the earlier results.
                if (mathChList[index])
                {
                    Tuple<double, ushort> result = mathCalc.CalculateExpression(index, dataTime, variableDict);
                    UpdateTagData(measDataProvider.TagNum + index, dataNo, result.Item1, result.Item2);
                }
                else
                {
                    double value;
                    ushort status;
                    // Cached channels are read from the full provider and written into the working
                    // scan, so the returned scan and the variables stay complete.
                    fullDataProvider.GetData(measDataProvider.TagNum + index, dataNo, out value, out status);
                    UpdateTagData(measDataProvider.TagNum + index, dataNo, value, status);
                }
            }

            mathCalc.PostCalculate();

            return mathDataProvider.GetScanData(dataNo);
        }

        protected override void UpdateTagData(int tagIndex, long dataNo, double chValue, ushort chStatus)
        {
            IChannel ch = mathDataProvider.GetChannel(tagIndex);

            byte[] scanData = null;
            // Channels that store status use 6 bytes: a 2-byte status followed by a 4-byte float.
            // Other channels store only the float. In both cases the double result is narrowed to
            // single precision.
            if (ch.DataStatusExist)
            {
                scanData = new byte[4 + 2];

                Array.Copy(BitConverter.GetBytes(chStatus), scanData, 2);
                Array.Copy(BitConverter.GetBytes((float)chValue), 0, scanData, 2, 4);
            }
            else
            {
                scanData = new byte[4];

                Array.Copy(BitConverter.GetBytes((float)chValue), scanData, 4);
            }

            int offset = 0;
            // With NADataUsePreValue set, a status whose high byte is 2 (for example 0x0200) skips
            // the write and leaves the previous scan's value that Calculate copied in. The
            // variable below is still set to the new value.
            if (!NADataUsePreValue || ((chStatus >> 8) != 2))
                ch.UpdateData(dataNo, scanData, ref offset);

            // update variable
            variableDict[variableKeyList[tagIndex]] = chValue;
        }

        protected override void ConstructVariableList()
        {
            // Base entries are built first, so a user variable is added only if its name is not
            // already taken. Names or values beyond the shorter list are ignored; for example,
            // names a, b, c with values 1, 2 add only a and b.
            base.ConstructVariableList();

            // variable
            for (int index = 0; index < variableNames.Count && index < variableValues.Count; index++)
            {
                if (!variableDict.ContainsKey(variableNames[index]))
                    variableDict[variableNames[index]] = variableValues[index];
            }
        }

        private static IDataProvider CreateMathDataProvider(IDataProvider dataProvider, long startNo, int maxDataNum)
        {
            // The start time is the origin plus the interval times the scan offset. For example,
            // origin scan 0, an interval of 0.5 s and startNo 10 give origin + 5 s.
            DateTime startTime = dataProvider.OriginTime.AddSeconds(dataProvider.Interval*(startNo - dataProvider.OriginNo));
            List<TagInfo> mathTags = dataProvider.Tags;
            bool statusExist = dataProvider.GetChannel(0).DataStatusExist;
            return new MemDataProvider(mathTags, startNo, startTime, dataProvider.Interval, maxDataNum, statusExist, false);
        }

        public static string MakeCacheFilePath(string path)
        {
            // For example, run.dat becomes run.cache in the same folder.
            return Path.ChangeExtension(path, "cache");
        }

        private bool PrepareCacheDataFile(long startNo, long endNo, DateTime startTime, double interval)
        {
            // A range that differs from the last run invalidates the whole cache, so every
            // expression is flagged for recompute.
            if (mathStartNo != -1 && mathEndNo != -1)
            {
                if (mathStartNo != startNo || mathEndNo != endNo)
                {
                    this.cacheFileDataProvider = null;
                    for(int index=0; index < this.mathChList.Count; index++)
                    {
                        this.mathChList[index] = true;
                    }
                }
            }

            List<TagInfo> mathTags = new List<TagInfo>();
            for (int index = measDataProvider.TagNum; index < fullDataProvider.TagNum; index++)
                mathTags.Add(fullDataProvider.Tags[index]);
            bool statusExist = measDataProvider.GetChannel(0).DataStatusExist;
            // The range is inclusive, so scans 100 to 199 make 100 scans.
            int dataNum = (int)(endNo - startNo + 1);
            FileDataProvider newCacheFileDataProvider = new FileDataProvider(mathTags, startNo, startTime, interval, dataNum, statusExist, false, false, new DisplaySetting(50, 50));
            bool skip = true;
            for (int index = 0; index < newCacheFileDataProvider.TagNum; index++)
            {
                TagInfo tag = newCacheFileDataProvider.Tags[index];
                // Old cache channels are matched by channel number, not by position.
                TagInfo cacheTag = cacheFileDataProvider?.Tags.Where(t => t.channelInfo.no == tag.channelInfo.no).FirstOrDefault();
                // A channel is reused only when the old cache has a channel with the same number
                // and this expression is not flagged for recompute.
                if(cacheTag != null && !mathChList[index])
                {
                    int cacheIndex = cacheFileDataProvider.Tags.IndexOf(cacheTag);
                    IChannel ch = cacheFileDataProvider.GetChannel(cacheIndex);
                    newCacheFileDataProvider.SetChannel(index, ch);
                }
                else
                {
                    List<float> dataList = null;
                    List<ushort> statusList = null;
                    MakeLackDataList(dataNum, statusExist, out dataList, out statusList);
                    // Channels to be recomputed start as NaN with lost and null status, appended
                    // from the range's start.
                    newCacheFileDataProvider.GetChannel(index).AppendData(startNo, dataList, statusList);
                    // If any channel needs recomputing, the scan loop must run.
                    skip = false;
                }
            }
            cacheFileDataProvider = newCacheFileDataProvider;
            if (cacheFileDataProvider != null)
            {
                // The cache is rebuilt from the new provider on every run, so SaveCacheFile writes
                // the current range and the current channel lists.
                this.cacheData = new CacheData();
                this.cacheData.startNo = cacheFileDataProvider.OriginNo;
                this.cacheData.endNo = cacheFileDataProvider.NextNo - 1;
                this.cacheData.startTime = cacheFileDataProvider.OriginTime;
                this.cacheData.interval = cacheFileDataProvider.Interval;
                for (int index = 0; index < cacheFileDataProvider.TagNum; index++)
                {
                    List<float> dataList = cacheFileDataProvider.GetChannel(index).GetDataList();
                    this.cacheData.dataListList.Add(dataList);
                }
            }
            return skip;
        }

        private void MakeLackDataList(int dataNum, bool dataStatusExist, out List<float> dataList, out List<ushort> statusList)
        {
            // The filler marks every scan as both lost and null. The status list stays null when
            // the channels store no status.
            ushort status = (ushort)(DataStatus._LOST | DataStatus._NULL);

            dataList = new List<float>(dataNum);
            statusList = null;
            if (dataStatusExist)
            {
                statusList = new List<ushort>(dataNum);
                for (int index = 0; index < dataNum; index++)
                {
                    dataList.Add(Single.NaN);
                    statusList.Add(status);
                }
            }
            else
            {
                for (int index = 0; index < dataNum; index++)
                {
                    dataList.Add(Single.NaN);
                }
            }
        }

        private FileDataProvider MakeCacheDataProvider(CacheData cache, MathConfig config, bool statusExist)
        {
            FileDataProvider provider = null;
            if(cache != null && cache.dataListList != null)
            {
                // A cache whose channel count differs from the config is ignored and null is
                // returned, so every expression is recomputed.
                if(cache.dataListList.Count == config.TagList.Count)
                {
                    int dataNum = (int)(cache.endNo - cache.startNo + 1);
                    int tagIndex = 1;
                    var tagInfoList = new List<TagInfo>();
                    foreach (var tagConfig in config.TagList)
                    {
                        var tagInfo = tagConfig.tagInfo.Clone() as TagInfo;
                        // Positions become 0-based indexes, while device and channel numbers count
                        // from 1 above DataFlag.Math; the third tag gets index 2 and number Math +
                        // 3. PrepareCacheDataFile matches cached channels by this number.
                        tagInfo.index = (short)(tagIndex - 1);
                        tagInfo.devChNo = (int)DataFlag.Math + tagIndex++;
                        tagInfo.channelInfo.no = tagInfo.devChNo;
                        tagInfoList.Add(tagInfo);
                    }
                    provider = new FileDataProvider(tagInfoList, cache.startNo, cache.startTime, cache.interval, dataNum, statusExist, false, false, new DisplaySetting(50, 50));
                    for (int index = 0; index < provider.TagNum; index++)
                    {
                        IChannel ch = provider.GetChannel(index);
                        // Cached values are loaded without status, starting at the cache's first
                        // scan.
                        ch.AppendData(cache.startNo, cache.dataListList[index], null);
                        ch.CompressData();
                    }
                }
            }
            return provider;
        }
    }
}

/*
 * Builds in-memory recordings from functions of time and runs math expressions over them through
 * the program's engines, then reads the results back. Measured and ThreePhase fill a
 * MemDataProvider whose channel C(i+1) is sampled every Interval seconds; Config turns expression
 * strings into tags in order. RunPower and RunHistory set up an engine, execute it over every scan
 * and return its result provider, which Value, Status and Values read, with math tags numbered
 * after the measured channels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using MelviRix.Data.Core;
using MelviRix.Data.Provider;
using MelviRix.Math;
using Xunit;

// PowerCalculator is one instance for the process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelviRix.Math.Tests
{
    /// <summary>
    /// Measured recordings as the recording program builds them, and the example's run.
    /// </summary>
    public static class Recording
    {
        /// <summary>
        /// Sampling period in seconds: 1 ms, so a 50 Hz period is 20 samples.
        /// </summary>
        public const double Interval = 0.001;
        public static readonly double Sqrt2 = System.Math.Sqrt(2);

        /// <summary>
        /// Channel C(i+1) holds channels[i](t) for t = n * 1 ms.
        /// </summary>
        public static MemDataProvider Measured(int count, bool statusExist, params Func<double, double>[] channels)
        {
            List<TagInfo> tags = new List<TagInfo>();
            for (int index = 0; index < channels.Length; index++)
                tags.Add(new TagInfo() { index = (short)index, devChNo = index + 1, channelInfo = new ChannelInfo() { no = index + 1 } });
            MemDataProvider provider = new MemDataProvider(tags, 0, new DateTime(2020, 1, 1), Interval, count, statusExist, false);
            for (int index = 0; index < channels.Length; index++)
            {
                // Each channel is sampled at n·Interval and stored as float.
                List<float> values = Enumerable.Range(0, count).Select(n => (float)channels[index](n * Interval)).ToList();
                // Every channel is filled from scan 0, with a zero status per value when
                // statusExist and null otherwise.
                provider.GetChannel(index).AppendData(0, values, statusExist ? values.Select(v => (ushort)0).ToList() : null);
            }
            return provider;
        }

        /// <summary>
        /// A balanced 50 Hz set: 220 V rms phases on C1, C3, C5 (B lagging by 120°, C by 240°)
        /// and 10 A rms currents lagging their voltage by 30° on C2, C4, C6.
        /// </summary>
        public static MemDataProvider ThreePhase(int count, Func<double, double> scale = null)
        {
            List<Func<double, double>> channels = new List<Func<double, double>>();
            for (int phase = 0; phase < 3; phase++)
            {
                // shift is declared inside the loop, so each lambda captures its own angle: 0,
                // 2π/3 and 4π/3.
                double shift = phase * 2 * System.Math.PI / 3;
                // scale multiplies only the voltages; with a null scale the factor is 1.
                channels.Add(t => (scale == null ? 1 : scale(t)) * 220 * Sqrt2 * System.Math.Sin(2 * System.Math.PI * 50 * t - shift));
                // Each voltage is followed by its current, 10·√2 peak lagging by π/6 = 30°, so
                // C1..C6 run voltage, current for each phase.
                channels.Add(t => 10 * Sqrt2 * System.Math.Sin(2 * System.Math.PI * 50 * t - shift - System.Math.PI / 6));
            }
            return Measured(count, false, channels.ToArray());
        }

        public static MathConfig Config(params string[] expressions)
        {
            MathConfig config = new MathConfig();
            // One tag per expression in order, so math tag i computes expressions[i].
            foreach (string expression in expressions)
                config.TagList.Add(new TagConfig() { expression = expression });
            return config;
        }

        /// <summary>
        /// The example's flow: PowerMathEngine with PowerMathCalculation over the whole recording.
        /// </summary>
        public static IDataProvider RunPower(IDataProvider provider, List<double> variableValues, params string[] expressions)
        {
            return RunPower(new PowerMathEngine(), "", provider, variableValues, Config(expressions));
        }

        public static IDataProvider RunPower(PowerMathEngine engine, string filePath, IDataProvider provider, List<double> variableValues, MathConfig config)
        {
            // variableValues gives the values of these two names in this order.
            List<string> variableNames = new List<string>() { PowerMathEngine.VarT1, PowerMathEngine.VarT2 };
            PowerMathCalculation calc = new PowerMathCalculation();
            calc.SetVaraible(variableNames, variableValues);
            // SetVaraible is called before Setup and AttachRawDataProvider after it; Setup's
            // provider is the one returned.
            IDataProvider result = engine.Setup(filePath, provider.OriginNo, provider.NextNo - 1, variableNames, variableValues, provider, config, calc);
            calc.AttachRawDataProvider(provider);
            engine.StartMath(false);
            // Execute covers every scan from OriginNo to NextNo − 1, with no worker.
            engine.Execute(null, provider.OriginNo, provider.NextNo - 1);
            engine.StopMath();
            return result;
        }

        /// <summary>
        /// HistoryMathEngine with MathCalculationEx over the whole recording.
        /// </summary>
        public static IDataProvider RunHistory(IDataProvider provider, MathConfig config, BackgroundWorker worker = null)
        {
            HistoryMathEngine engine = new HistoryMathEngine();
            // No variables are named; MathCalculationEx does the calculation.
            IDataProvider result = engine.Setup("", provider.OriginNo, provider.NextNo - 1, new List<string>(), new List<double>(), provider, config, new MathCalculationEx());
            engine.StartMath(false);
            // worker is passed through to Execute and is null by default.
            engine.Execute(worker, provider.OriginNo, provider.NextNo - 1);
            engine.StopMath();
            return result;
        }

        public static double Value(IDataProvider provider, int tagIndex, long dataNo)
        {
            double value;
            ushort status;
            // GetData gives value and status together; Value keeps the value and Status the
            // status.
            provider.GetData(tagIndex, dataNo, out value, out status);
            return value;
        }

        public static ushort Status(IDataProvider provider, int tagIndex, long dataNo)
        {
            double value;
            ushort status;
            provider.GetData(tagIndex, dataNo, out value, out status);
            return status;
        }

        /// <summary>
        /// Math tag mathIndex's values over the recording.
        /// </summary>
        public static List<double> Values(IDataProvider result, IDataProvider measured, int mathIndex)
        {
            List<double> values = new List<double>();
            for (long no = measured.OriginNo; no < measured.NextNo; no++)
                values.Add(Value(result, measured.TagNum + mathIndex, no));
            return values;
        }
    }
}

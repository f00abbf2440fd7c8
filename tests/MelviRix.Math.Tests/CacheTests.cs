/*
 * Tests the result cache of PowerMathEngine. SaveCacheFile writes data.cache beside the data file,
 * and LoadCacheFile lets a fresh engine take those results over. Reuse shows when a rerun over
 * different measured values still returns the old results for unchanged expressions, while a
 * changed expression or a changed range is recomputed. Other tests cover ClearCacheFile, a missing
 * cache, damaged cache files that fail with a log entry, saving into a stream, and a path that
 * cannot be written. Each test instance gets its own temporary folder, which Dispose deletes with
 * its contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using MelviRix.Data.Core;
using Xunit;

namespace MelviRix.Math.Tests
{
    public class CacheTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps every test instance in its own folder, so the cache files of different
        /// tests never meet.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "MelviRixCacheTests" + Guid.NewGuid().ToString("N"));
        private readonly string dataPath;

        public CacheTests()
        {
            Directory.CreateDirectory(folder);
            dataPath = Path.Combine(folder, "data.csv");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static IDataProvider Measured(double gain, bool statusExist = false)
        {
            // C1 is gain * t and C2 is the constant gain, so a run with another gain changes both
            // inputs; a result that still matches the old gain can only have come from the cache.
            return Recording.Measured(300, statusExist, t => gain * t, t => gain);
        }

        private static List<double> Run(PowerMathEngine engine, string path, IDataProvider measured, int mathIndex, params string[] expressions)
        {
            // The two zeros are the T1 and T2 times passed to the run; mathIndex picks which math
            // channel's values come back.
            return Recording.Values(Recording.RunPower(engine, path, measured, new List<double>() { 0, 0 }, Recording.Config(expressions)), measured, mathIndex);
        }

        private static List<double> Expected(IDataProvider measured, Func<double, double, double> expression)
        {
            // Each expected value is rounded to float, as the tests compare it exactly with the
            // values read back from the result channels.
            return Enumerable.Range(0, 300).Select(n => (double)(float)expression(Recording.Value(measured, 0, n), Recording.Value(measured, 1, n))).ToList();
        }

        private static string LogText()
        {
            // A missing log reads as empty, so the tests can take the length before a call and
            // look only at the text added after it.
            string path = Path.Combine(AppContext.BaseDirectory, "MelviRix.Math.log");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        [Fact]
        public void SavedCacheIsReusedByANewEngine()
        {
            var engine = new PowerMathEngine();
            var first = Run(engine, dataPath, Measured(1), 1, "C1*2", "C1+C2");
            Assert.True(engine.SaveCacheFile());
            Assert.True(File.Exists(Path.Combine(folder, "data.cache")));

            var next = new PowerMathEngine();
            Assert.True(next.LoadCacheFile(dataPath));
            // Gain 5 would give different values if anything were computed, so equality with the
            // gain-1 run shows the new engine used the loaded cache.
            Assert.Equal(first, Run(next, dataPath, Measured(5), 1, "C1*2", "C1+C2"));
        }

        [Fact]
        public void ChangedTagAloneIsRecomputedAndAChangedRangeRecomputesAll()
        {
            var engine = new PowerMathEngine();
            var before = Measured(1);
            var after = Measured(3);
            // With an empty path there is no cache file, so reuse in this test comes from what the
            // engine keeps between runs.
            Run(engine, "", before, 0, "C1*2", "C1+C2");

            // Only the second expression differs from the first run, so channel 0 keeps the old
            // input's results and channel 1 follows the new input.
            var result = Recording.RunPower(engine, "", after, new List<double>() { 0, 0 }, Recording.Config("C1*2", "C1+C2+1"));
            Assert.Equal(Expected(before, (c1, c2) => c1 * 2), Recording.Values(result, after, 0));
            Assert.Equal(Expected(after, (c1, c2) => c1 + c2 + 1), Recording.Values(result, after, 1));

            List<string> names = new List<string>() { PowerMathEngine.VarT1, PowerMathEngine.VarT2 };
            List<double> times = new List<double>() { 0, 0 };
            PowerMathCalculation calc = new PowerMathCalculation();
            calc.SetVaraible(names, times);
            // A range of 0 to 249 is narrower than the previous run, and the assertion below
            // expects this change to recompute channel 0 from the new input.
            result = engine.Setup("", 0, 249, names, times, after, Recording.Config("C1*2", "C1+C2+1"), calc);
            calc.AttachRawDataProvider(after);
            engine.StartMath(false);
            engine.Execute(null, 0, 249);
            Assert.Equal(Expected(after, (c1, c2) => c1 * 2).Take(250), Recording.Values(result, after, 0).Take(250));

            // a range that starts after the recording's first scan is recomputed from its start
            result = engine.Setup("", 50, 249, names, times, after, Recording.Config("C1*2", "C1+C2+1"), calc);
            engine.Execute(null, 50, 249);
            // The math channels are expected to start at scan 50, the range's first scan.
            Assert.Equal(50, result.GetChannel(after.TagNum).GetOriginNo());
            Assert.Equal(Expected(after, (c1, c2) => c1 * 2).Skip(50).Take(200), Recording.Values(result, after, 0).Skip(50).Take(200));
        }

        [Fact]
        public void TagChangedAfterARunFromTheLoadedCacheIsRecomputedOnStatusChannels()
        {
            var engine = new PowerMathEngine();
            var before = Measured(1, true);
            var first = Run(engine, dataPath, before, 0, "C1*2", "C1+C2");
            engine.SaveCacheFile();

            var next = new PowerMathEngine();
            next.LoadCacheFile(dataPath);
            var after = Measured(3, true);
            Run(next, dataPath, after, 0, "C1*2", "C1+C2");
            var result = Recording.RunPower(next, dataPath, after, new List<double>() { 0, 0 }, Recording.Config("C1*2", "C1+C2+1"));
            Assert.Equal(first, Recording.Values(result, after, 0));
            Assert.Equal(Expected(after, (c1, c2) => c1 + c2 + 1), Recording.Values(result, after, 1));
        }

        [Fact]
        public void ClearCacheFileRecomputesEveryChannel()
        {
            var engine = new PowerMathEngine();
            Run(engine, dataPath, Measured(1), 0, "C1*2");
            engine.ClearCacheFile();
            var after = Measured(3);
            Assert.Equal(Expected(after, (c1, c2) => c1 * 2), Run(engine, dataPath, after, 0, "C1*2"));
        }

        [Fact]
        public void MissingCacheLoadsEmptyAndBadCacheFailsWithALogEntry()
        {
            var engine = new PowerMathEngine();
            Assert.True(engine.LoadCacheFile(dataPath));
            var measured = Measured(2);
            Assert.Equal(Expected(measured, (c1, c2) => c1 * 2), Run(engine, dataPath, measured, 0, "C1*2"));

            // Two damaged caches are tried: three bytes, and a valid cache cut to its first 40
            // bytes.
            foreach (byte[] content in new[] { new byte[] { 1, 2, 3 }, File.ReadAllBytes(WriteCache()).Take(40).ToArray() })
            {
                File.WriteAllBytes(Path.Combine(folder, "data.cache"), content);
                int logLength = LogText().Length;
                var next = new PowerMathEngine();
                // A failed load must still leave the engine usable: it logs the data path and
                // computes everything from scratch.
                Assert.False(next.LoadCacheFile(dataPath));
                Assert.Contains("Failed to LoadCacheFile, path:" + dataPath, LogText().Substring(logLength));
                Assert.Equal(Expected(measured, (c1, c2) => c1 * 2), Run(next, dataPath, measured, 0, "C1*2"));
            }
        }

        private string WriteCache()
        {
            var engine = new PowerMathEngine();
            Run(engine, dataPath, Measured(1), 0, "C1*2");
            engine.SaveCacheFile();
            return Path.Combine(folder, "data.cache");
        }

        [Fact]
        public void SaveIntoAStreamLeavesItOpenAndAnUnwritablePathFails()
        {
            var engine = new PowerMathEngine();
            var saved = Run(engine, dataPath, Measured(1), 0, "C1*2");
            using (MemoryStream stream = new MemoryStream())
            {
                Assert.True(engine.SaveCacheFile(stream));
                // SaveCacheFile given a stream leaves it open, so the same stream can be rewound
                // and loaded.
                Assert.True(stream.CanWrite);
                stream.Position = 0;
                var next = new PowerMathEngine();
                Assert.True(next.LoadCacheFile(dataPath, stream));
                Assert.Equal(saved, Run(next, dataPath, Measured(4), 0, "C1*2"));
            }

            // The folder named missing is never created, so the cache beside this data path cannot
            // be written.
            string unwritable = Path.Combine(folder, "missing", "data.csv");
            var other = new PowerMathEngine();
            Run(other, unwritable, Measured(1), 0, "C1*2");
            int logLength = LogText().Length;
            Assert.False(other.SaveCacheFile());
            // The log names the cache path, which is the data path with the extension changed to
            // .cache.
            Assert.Contains("Failed to SaveCacheFile, path:" + Path.Combine(folder, "missing", "data.cache"), LogText().Substring(logLength));
        }
    }
}

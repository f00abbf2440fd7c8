/*
 * Tests the BUTTER math function and the native filter behind FilterProxy. A single-frequency
 * amplitude measure checks which tones survive the low-, high- and band-pass modes. Another test
 * checks that StartMath restarts the filter from fresh state, and another that filtering one
 * sample at a time, with the state carried in FilterInfo, matches filtering the whole block at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MelviRix.Math;
using Xunit;

namespace MelviRix.Math.Tests
{
    public class FilterTests
    {
        private static double Sine(double freq, double t)
        {
            return System.Math.Sin(2 * System.Math.PI * freq * t);
        }

        /// <summary>
        /// The amplitude of the freq part of the values from scan 1000 on (after settling).
        /// </summary>
        private static double Amplitude(List<double> values, double freq)
        {
            // Correlates samples 1000 to 1999 with a cosine and a sine of freq; the length of that
            // pair times 2 / 1000 gives the tone's amplitude, so a pure unit sine gives about 1.
            double cos = 0, sin = 0;
            for (int n = 1000; n < 2000; n++)
            {
                cos += values[n] * System.Math.Cos(2 * System.Math.PI * freq * n * Recording.Interval);
                sin += values[n] * Sine(freq, n * Recording.Interval);
            }
            return System.Math.Sqrt(cos * cos + sin * sin) * 2 / 1000;
        }

        [Fact]
        public void ButterFiltersAChannelAtTheRecordingsRate()
        {
            var twoTones = Recording.Measured(2000, false, t => Sine(10, t) + Sine(300, t));
            // As the assertions show, the second argument picks the band: 0 keeps 10 Hz and
            // removes 300 Hz with cut-off 50, while 1 keeps 300 Hz and removes 10 Hz with cut-off
            // 100.
            var result = Recording.RunPower(twoTones, new List<double>() { 0, 0 }, "BUTTER(0,0,50,200)", "BUTTER(0,1,100,0)");
            var lowPass = Recording.Values(result, twoTones, 0);
            var highPass = Recording.Values(result, twoTones, 1);
            Assert.InRange(Amplitude(lowPass, 10), 0.95, 1.05);
            Assert.True(Amplitude(lowPass, 300) < 0.1);
            Assert.InRange(Amplitude(highPass, 300), 0.95, 1.05);
            Assert.True(Amplitude(highPass, 10) < 0.1);

            var threeTones = Recording.Measured(2000, false, t => Sine(10, t) + Sine(100, t) + Sine(400, t));
            // Band 2 with cut-offs 50 and 200 is expected to pass 100 Hz and to damp 10 Hz and 400
            // Hz.
            var bandPass = Recording.Values(Recording.RunPower(threeTones, new List<double>() { 0, 0 }, "BUTTER(0,2,50,200)"), threeTones, 0);
            Assert.InRange(Amplitude(bandPass, 100), 0.9, 1.05);
            Assert.True(Amplitude(bandPass, 10) < 0.1);
            Assert.True(Amplitude(bandPass, 400) < 0.2);
        }

        [Fact]
        public void StartMathStartsButterFromFreshState()
        {
            // The offset of 1 makes the first output show the filter's state: a fresh state gives
            // nearly 0 at scan 0, while state carried over from an earlier run would not.
            var measured = Recording.Measured(500, false, t => 1 + Sine(10, t));
            var engine = new PowerMathEngine();
            var result = Recording.RunPower(engine, "", measured, new List<double>() { 0, 0 }, Recording.Config("BUTTER(0,0,50,200)"));
            var first = Recording.Values(result, measured, 0);

            engine.StartMath(false);
            engine.Execute(null, 0, 499);
            engine.StopMath();
            // Rerunning after StartMath must give exactly the first run's values, which holds only
            // if the filter state was reset.
            Assert.Equal(first, Recording.Values(result, measured, 0));
            Assert.True(first[0] < 0.01);
        }

        [Fact]
        public void NativeFilterGivesTheSameOutputSampleBySampleAsInOneBlock()
        {
            // The samples are 0.001 apart, which matches the sample rate of 1000 passed to the
            // filter, and carry an offset of 0.5.
            double[] data = Enumerable.Range(0, 300).Select(n => Sine(10, n * 0.001) + Sine(150, n * 0.001) + 0.5).ToArray();
            foreach (ushort band in new ushort[] { 0, 1, 2 })
            {
                FilterInfo blockInfo = new FilterInfo();
                FilterProxy.Filter_Init(ref blockInfo);
                double[] block = new double[data.Length];
                FilterProxy.Filter(data, data.Length, 1000, band, 40, 200, block, ref blockInfo);

                FilterInfo sampleInfo = new FilterInfo();
                FilterProxy.Filter_Init(ref sampleInfo);
                double[] output = new double[1];
                for (int n = 0; n < data.Length; n++)
                {
                    FilterProxy.Filter(new[] { data[n] }, 1, 1000, band, 40, 200, output, ref sampleInfo);
                    // Equality must be exact, so the state kept in sampleInfo between calls must
                    // carry everything the block run keeps internally.
                    Assert.Equal(block[n], output[0]);
                }
                // Guards against a filter that just copies its input, which would pass the
                // comparison above.
                Assert.NotEqual(data.Last(), block.Last());
            }
        }
    }
}

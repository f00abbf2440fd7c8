/*
 * Tests the POST_FULL and POST_HALF functions over a positive-sequence tag of a three-phase
 * recording. With a dip, the run is expected to write T1 and T2 into the caller's times and to
 * shift the POST channels ahead of their source around both dip edges. Without a dip, the times
 * take their default values and the channels match the source. Other tests reach the engine's
 * protected helpers for edge search and expression parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MelviRix.Data.Core;
using Xunit;

namespace MelviRix.Math.Tests
{
    public class PostTests
    {
        /// <summary>
        /// Makes the engine's protected helpers callable from the tests; DipEdges drops the lvrt
        /// result.
        /// </summary>
        private class InspectedEngine : PowerMathEngine
        {
            public void DipEdges(out long t1, out long t2, out long t3, out long t4)
            {
                bool lvrt;
                CalcU_POST1T2(out t1, out t2, out t3, out t4, out lvrt);
            }

            public int NearestPoint(List<float> values, double value, int start) { return FindNearestPoint(values, value, start); }

            public void MinMax(List<float> values, out float min, out int minIndex, out float max, out int maxIndex) { FindMinMaxValue(values, out min, out minIndex, out max, out maxIndex); }

            public int ValidIndex(List<float> values) { return FindValidValueIndex(values); }

            public bool ParsePost(string expression, string functionName, out int refTagIndex) { return ParsePostExpression(dataAccess, expression, functionName, out refTagIndex); }
        }

        private const string Positive = "U_FULL_POS(C1,C3,C5,C2,C4,C6,C1,1)";

        private static IDataProvider Run(InspectedEngine engine, List<double> times, bool dip)
        {
            // Every phase drops to 0.2 from 0.5 s to 1.0 s when dip is set, giving the two edges
            // that the tests look for.
            var measured = Recording.ThreePhase(2000, t => dip && t >= 0.5 && t < 1.0 ? 0.2 : 1);
            // A1 is the positive-sequence tag; A2 and A3 read it through POST_FULL and POST_HALF,
            // and appear as result tags 7 and 8 after A1 at tag 6.
            return Recording.RunPower(engine, "", measured, times, Recording.Config(Positive, "POST_FULL(A1,T1,T2)", "POST_HALF(A1,T1,T2)"));
        }

        /// <summary>
        /// How far ahead the POST channel reads its source at no: one period from t1 through the
        /// edge (t2) and a period more, then a period less by period/8 over each of 8 periods; the
        /// same from t3 through t4.
        /// </summary>
        private static int Lead(long no, int period, long t1, long t2, long t3, long t4)
        {
            foreach (var edge in new[] { Tuple.Create(t1, t2), Tuple.Create(t3, t4) })
            {
                // With period 20, a scan after t1 and before t2 + 20 reads 20 scans ahead; over
                // the next 8 periods the lead drops by 20 / 8 = 2 each period (18, 16, ... 4), and
                // after that it is 0.
                if (no > edge.Item1 && no < edge.Item2 + period)
                    return period;
                for (int n = 0; n < 8; n++)
                {
                    if (no >= edge.Item2 + period + n * period && no < edge.Item2 + period + (n + 1) * period)
                        return period - (n + 1) * (period / 8);
                }
            }
            return 0;
        }

        [Fact]
        public void DipSetsT1AndT2AndShiftsThePostChannels()
        {
            var engine = new InspectedEngine();
            var times = new List<double>() { 0, 0 };
            var result = Run(engine, times, true);

            // The times are written back into the caller's list, near the dip's start and end.
            Assert.InRange(times[0], 480, 520);
            Assert.InRange(times[1], 980, 1020);
            long t1, t2, t3, t4;
            engine.DipEdges(out t1, out t2, out t3, out t4);
            // The first and third edges returned by the helper are expected to equal the two times
            // the run wrote back.
            Assert.Equal(times[0], t1);
            Assert.Equal(times[1], t3);
            Assert.True(t1 < t2 && t2 < t3 && t3 < t4);

            for (long no = 0; no < 1800; no++)
            {
                // POST_FULL is checked with a period of 20 scans and POST_HALF with 10; with
                // period 10 the lead falls by 1 per period, from 9 to 2.
                Assert.Equal(Recording.Value(result, 6, no + Lead(no, 20, t1, t2, t3, t4)), Recording.Value(result, 7, no));
                Assert.Equal(Recording.Value(result, 6, no + Lead(no, 10, t1, t2, t3, t4)), Recording.Value(result, 8, no));
            }
        }

        [Fact]
        public void NoDipGivesTheDefaultTimesAndUnshiftedPostChannels()
        {
            var times = new List<double>() { 0, 0 };
            var result = Run(new InspectedEngine(), times, false);
            // Without a dip the times are expected to become 500 and 1500, and the POST channels
            // to equal their source at every scan.
            Assert.Equal(new List<double>() { 500, 1500 }, times);
            for (long no = 0; no < 2000; no++)
            {
                Assert.Equal(Recording.Value(result, 6, no), Recording.Value(result, 7, no));
                Assert.Equal(Recording.Value(result, 6, no), Recording.Value(result, 8, no));
            }
        }

        [Fact]
        public void TimesSetByTheCallerAreKept()
        {
            var times = new List<double>() { 700, 1200 };
            Run(new InspectedEngine(), times, true);
            // Nonzero times from the caller are expected to be kept rather than replaced by
            // detected edges.
            Assert.Equal(new List<double>() { 700, 1200 }, times);
        }

        [Fact]
        public void EdgeSearchHelpers()
        {
            var engine = new InspectedEngine();
            Run(engine, new List<double>() { 0, 0 }, false);

            var values = new List<float>() { float.NaN, 1, 2, 3, 1, float.NaN };
            // The expected index is the sample before the crossing of the value, searching from
            // start: 2.5 lies between indexes 2 and 3 when rising, and between 3 and 4 when
            // falling from 3.
            Assert.Equal(2, engine.NearestPoint(values, 2.5, 1));
            Assert.Equal(3, engine.NearestPoint(values, 2.5, 3));
            Assert.Equal(2, engine.NearestPoint(values, 2, 1));
            // no crossing after the start, the last sample on the value
            Assert.Equal(-1, engine.NearestPoint(new List<float>() { 1, 2, 3, 2.5f }, 2.5, 2));

            float min, max;
            int minIndex, maxIndex;
            engine.MinMax(values, out min, out minIndex, out max, out maxIndex);
            // NaN samples are expected to be skipped, so the minimum and maximum are 1 at index 1
            // and 3 at index 3.
            Assert.Equal(new object[] { 1f, 1, 3f, 3 }, new object[] { min, minIndex, max, maxIndex });
            Assert.Equal(1, engine.ValidIndex(values));

            var empty = new List<float>() { float.NaN, float.NaN };
            engine.MinMax(empty, out min, out minIndex, out max, out maxIndex);
            // A list of only NaN is expected to give -1 for both indexes and for the first valid
            // index.
            Assert.Equal(new[] { -1, -1 }, new[] { minIndex, maxIndex });
            Assert.Equal(-1, engine.ValidIndex(empty));
        }

        [Fact]
        public void PostExpressionTakesAChannelThenT1AndT2()
        {
            var engine = new InspectedEngine();
            Run(engine, new List<double>() { 0, 0 }, false);
            int refTagIndex;
            // The function name is expected to match in any case, with spaces allowed after the
            // commas; A1 maps to tag 6 and C3 to tag 2.
            Assert.True(engine.ParsePost("POST_FULL(A1, t1, T2)", "post_full", out refTagIndex));
            Assert.Equal(6, refTagIndex);
            Assert.True(engine.ParsePost("post_half(C3,T1,T2)", "POST_HALF", out refTagIndex));
            Assert.Equal(2, refTagIndex);

            // A space before the bracket, swapped times, a missing time, an unknown prefix and a
            // math tag that does not exist are each expected to fail.
            Assert.False(engine.ParsePost("POST_FULL (A1,T1,T2)", "post_full", out refTagIndex));
            Assert.False(engine.ParsePost("POST_FULL(A1,T2,T1)", "post_full", out refTagIndex));
            Assert.False(engine.ParsePost("POST_FULL(A1,T1)", "post_full", out refTagIndex));
            Assert.False(engine.ParsePost("POST_FULL(X1,T1,T2)", "post_full", out refTagIndex));
            Assert.False(engine.ParsePost("POST_FULL(A9,T1,T2)", "post_full", out refTagIndex));
            Assert.True(engine.ParsePost("POST_FULL(C1,T1,T2)", "post_full", out refTagIndex));
            Assert.Equal(0, refTagIndex);
        }
    }
}

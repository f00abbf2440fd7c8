/*
 * Checks the power functions of math expressions against a synthetic 50 Hz three-phase recording
 * sampled every 1 ms, so a period is 20 samples and a half period 10. Most tests build expression
 * strings from the channel-list constants, run them through Recording.RunPower and compare each
 * returned tag with hand-computed figures. The rest call PowerCalculator, its cache keys, the
 * crossing search and PowerRefChannel directly, feeding data in the order the engine does.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MelviRix.Data.Provider;
using MelviRix.LibPQAnalyzerProxy;
using Xunit;

namespace MelviRix.Math.Tests
{
    public class PowerTests
    {
        /// <summary>
        /// Argument list for one phase: voltage C1, current C2, then the REF channel whose
        /// crossings set the periods (C1 here), then a trailing 1.
        /// </summary>
        private const string Single = "(C1,C2,C1,1)";
        /// <summary>
        /// Voltages C1, C3, C5 first, then currents C2, C4, C6, then REF C1.
        /// </summary>
        private const string Sequence = "(C1,C3,C5,C2,C4,C6,C1,1)";
        /// <summary>
        /// Each voltage paired with its current, (C1,C2), (C3,C4), (C5,C6), then REF C1.
        /// </summary>
        private const string Total = "(C1,C2,C3,C4,C5,C6,C1,1)";

        /// <summary>
        /// Runs the expressions over 2 s of the balanced set and returns each tag's values from
        /// the fifth period to the one before the last.
        /// </summary>
        private static List<List<double>> Run(params string[] expressions)
        {
            // 2000 scans at 1 ms are 100 periods; skipping 100 drops the first five 20-sample
            // periods, and taking 1880 leaves out the last period.
            var measured = Recording.ThreePhase(2000);
            // The two zeros are the values of the two variables that Recording.RunPower names.
            var result = Recording.RunPower(measured, new List<double>() { 0, 0 }, expressions);
            // Math tag i holds expression i, so list i lines up with expressions[i].
            return Enumerable.Range(0, expressions.Length).Select(i => Recording.Values(result, measured, i).Skip(100).Take(1880).ToList()).ToList();
        }

        private static void AssertNear(double expected, List<double> values, string name)
        {
            // The tolerance is 1% of |expected|, so an expected 0 demands exactly 0; callers that
            // expect 0 round values to 3 decimals first.
            foreach (double value in values)
                Assert.True(System.Math.Abs(value - expected) <= System.Math.Abs(expected) * 0.01, $"{name}: {value} is not {expected}");
        }

        [Fact]
        public void SinglePhaseFullCycle()
        {
            // With 220 V and 10 A lagging 30°: P = 220·10·cos30° ≈ 1905.3, Q = 220·10·sin30° =
            // 1100, S = 2200, PF = cos30° ≈ 0.866, and IP = 10·0.866, IQ = 10·0.5 are the in-phase
            // and quadrature parts of the current.
            var expected = new Dictionary<string, double>()
            {
                { "U_FULL" + Single, 220 }, { "I_FULL" + Single, 10 }, { "P_FULL" + Single, 1905.3 },
                { "Q_FULL" + Single, 1100 }, { "S_FULL" + Single, 2200 }, { "PF_FULL" + Single, 0.866 },
                { "IP_FULL" + Single, 8.66 }, { "IQ_FULL" + Single, 5 }, { "RMS_FULL(C1,C1,1)", 220 }, { "FREQ_FULL(C1)", 50 },
            };
            var values = Run(expected.Keys.ToArray());
            for (int index = 0; index < expected.Count; index++)
            {
                // Keys is enumerated in the same order here as for ToArray above, so name matches
                // values[index].
                string name = expected.Keys.ElementAt(index);
                // Q and IQ are compared by magnitude, so the check holds whatever sign the lagging
                // current gives them.
                AssertNear(expected[name], name.StartsWith("Q") || name.StartsWith("IQ") ? values[index].Select(System.Math.Abs).ToList() : values[index], name);
            }
        }

        [Fact]
        public void SequenceFullCycle()
        {
            // Positive-sequence figures of the balanced set: U = 220·√3 ≈ 381.05, and P, Q, S
            // three times the single-phase 1905.3, 1100 and 2200; PF, IP and IQ equal one phase's.
            var positive = new Dictionary<string, double>()
            {
                { "U", 381.05 }, { "P", 5715.8 }, { "Q", 3300 }, { "S", 6600 }, { "PF", 0.866 }, { "IP", 8.66 }, { "IQ", 5 },
            };
            List<string> expressions = new List<string>();
            // Each name adds POS, NEG and ZERO in that order, so name i's values sit at 3i, 3i+1
            // and 3i+2.
            foreach (string name in positive.Keys)
                expressions.AddRange(new[] { name + "_FULL_POS" + Sequence, name + "_FULL_NEG" + Sequence, name + "_FULL_ZERO" + Sequence });
            // C3 and C5 swap places, and so do their currents C4 and C6, reversing the phase
            // order.
            expressions.Add("U_FULL_POS(C1,C5,C3,C2,C6,C4,C1,1)");
            expressions.Add("U_FULL_NEG(C1,C5,C3,C2,C6,C4,C1,1)");
            var values = Run(expressions.ToArray());

            for (int index = 0; index < positive.Count; index++)
            {
                string name = positive.Keys.ElementAt(index);
                AssertNear(positive[name], values[3 * index].Select(System.Math.Abs).ToList(), name + "_FULL_POS");
                // PF of the negative and zero sequences is not checked; every other quantity must
                // be zero there for a balanced set.
                if (name != "PF")
                {
                    AssertNear(0, values[3 * index + 1].Select(v => System.Math.Round(v, 3)).ToList(), name + "_FULL_NEG");
                    AssertNear(0, values[3 * index + 2].Select(v => System.Math.Round(v, 3)).ToList(), name + "_FULL_ZERO");
                }
            }
            // B and C swapped: the set turns negative
            AssertNear(0, values[expressions.Count - 2].Select(v => System.Math.Round(v, 3)).ToList(), "swapped U_FULL_POS");
            // The swapped set carries the full 381.05 in its negative sequence.
            AssertNear(381.05, values[expressions.Count - 1], "swapped U_FULL_NEG");
        }

        [Fact]
        public void PerPhaseAndTotalsFullCycle()
        {
            string[] names = { "U", "I", "P", "Q", "S", "PF" };
            // Three blocks of six: _FULL and _FULL_PHASE on one phase, then _FULL_TOTAL on all
            // three, so name i sits at i, 6 + i and 12 + i.
            var values = Run(names.Select(n => n + "_FULL" + Single).Concat(names.Select(n => n + "_FULL_PHASE" + Single)).Concat(names.Select(n => n + "_FULL_TOTAL" + Total)).ToArray());
            double[] totals = { 220, 10, 5715.8, 3300, 6600, 0.866 };
            for (int index = 0; index < names.Length; index++)
            {
                // The per-phase form must give exactly the same series, element by element, as the
                // plain single-phase one.
                Assert.Equal(values[index], values[names.Length + index]);
                AssertNear(totals[index], values[2 * names.Length + index].Select(System.Math.Abs).ToList(), names[index] + "_FULL_TOTAL");
            }
        }

        [Fact]
        public void HalfCycleGivesWhatItsFormulasGive()
        {
            string[] single = { "U", "I", "P", "Q", "S", "PF", "IP", "IQ" };
            string[] sequence = { "U", "P", "Q", "S", "PF", "IP", "IQ" };
            string[] total = { "U", "I", "P", "Q", "S", "PF" };
            // full lists every FULL expression and half repeats it with _FULL replaced by _HALF,
            // so full[i] and half[i] are the same function, read at i and full.Count + i.
            List<string> full = new List<string>();
            full.AddRange(single.Select(n => n + "_FULL" + Single));
            full.AddRange(sequence.Select(n => n + "_FULL_POS" + Sequence));
            full.AddRange(total.Select(n => n + "_FULL_PHASE" + Single));
            full.AddRange(total.Select(n => n + "_FULL_TOTAL" + Total));
            full.Add("RMS_FULL(C1,C1,1)");
            full.Add("FREQ_FULL(C1)");
            var half = full.Select(e => e.Replace("_FULL", "_HALF")).ToList();
            var values = Run(full.Concat(half).ToArray());

            // The single-phase P, Q and S scale the power by 3/2 instead of 1/2; IP and IQ give the
            // phase's currents and the U and I totals the mean of the phases, as the full-cycle ones.
            string[] tripled = { "P_HALF(", "Q_HALF(", "S_HALF(" };
            for (int index = 0; index < full.Count; index++)
            {
                // StartsWith on "P_HALF(" and the like matches only the single-phase forms; the
                // _HALF_POS, _HALF_PHASE and _HALF_TOTAL forms keep factor 1.
                double factor = tripled.Any(t => half[index].StartsWith(t)) ? 3 : 1;
                // values[index][900] is the full-cycle result at scan 1000 (900 after the 100
                // skipped); every half-cycle value must be within 1% of it times the factor.
                AssertNear(values[index][900] * factor, values[full.Count + index], half[index]);
            }
        }

        [Fact]
        public void FreqHalfIsTheFrequencyOfTheLastHalfCycle()
        {
            // with an offset the positive half cycles last about 12 ms and the negative ones 8 ms
            var measured = Recording.Measured(2000, false, t => 311 * System.Math.Sin(2 * System.Math.PI * 50 * t) + 100);
            var result = Recording.RunPower(measured, new List<double>() { 0, 0 }, "FREQ_FULL(C1)", "FREQ_HALF(C1)");
            // Here all values from scan 100 to the end are checked, not just 1880.
            AssertNear(50, Recording.Values(result, measured, 0).Skip(100).ToList(), "FREQ_FULL");
            var half = Recording.Values(result, measured, 1).Skip(100).ToList();
            // Half cycles of 12 and 8 samples read as 1000/24 ≈ 41.7 Hz and 1000/16 = 62.5 Hz,
            // which puts the minimum and maximum in these ranges.
            Assert.InRange(half.Min(), 40, 43);
            Assert.InRange(half.Max(), 60, 63);
        }

        [Fact]
        public void ReactivePowerOfAResistivePhaseIsZeroNotNaN()
        {
            // currents in phase with their voltages on C2 and C4, leading by 30° on C6; the
            // amplitude changes, so S² - P² rounds below zero at some scans
            var measured = Recording.Measured(2000, false,
                t => (1 + t) * 311 * System.Math.Sin(2 * System.Math.PI * 50 * t),
                t => (1 + t) * 311 * System.Math.Sin(2 * System.Math.PI * 50 * t) / 2,
                t => (1 + t) * 311 * System.Math.Sin(2 * System.Math.PI * 50 * t - 2 * System.Math.PI / 3),
                t => (1 + t) * 311 * System.Math.Sin(2 * System.Math.PI * 50 * t - 2 * System.Math.PI / 3) / 2,
                t => 311 * System.Math.Sin(2 * System.Math.PI * 50 * t - 4 * System.Math.PI / 3),
                t => 14.14 * System.Math.Sin(2 * System.Math.PI * 50 * t - 4 * System.Math.PI / 3 + System.Math.PI / 6));
            // The first four use only C1–C4, whose currents are in phase with their voltages; the
            // TOTAL forms repeat C3,C4 in the third pair to leave C5 and C6 out. The last two
            // include the leading C6.
            string[] expressions = { "Q_FULL_PHASE(C1,C2,C1,1)", "Q_HALF_PHASE(C1,C2,C1,1)", "Q_FULL_TOTAL(C1,C2,C3,C4,C3,C4,C1,1)", "Q_HALF_TOTAL(C1,C2,C3,C4,C3,C4,C1,1)",
                "Q_FULL_TOTAL(C1,C2,C3,C4,C5,C6,C1,1)", "Q_HALF_TOTAL(C1,C2,C3,C4,C5,C6,C1,1)" };
            var result = Recording.RunPower(measured, new List<double>() { 0, 0 }, expressions);
            // Assert.Equal with tolerance 0.1 also fails on NaN, so a slightly negative S² - P²
            // has to come out as 0.
            for (int index = 0; index < 4; index++)
                Assert.All(Recording.Values(result, measured, index).Skip(100).Take(1880), v => Assert.Equal(0, v, 0.1));
            // the leading phase alone gives the sign of the total
            for (int index = 4; index < 6; index++)
                Assert.All(Recording.Values(result, measured, index).Skip(100).Take(1880), v => Assert.True(v < 0, expressions[index]));
        }

        [Fact]
        public void RefOnMathChannelFindsThePeriodThere()
        {
            // Expression 0 makes A1 a copy of C1 for the next two to use as REF; the single-phase
            // P_HALF gives 3 × 1905.3 = 5715.8, as the half-cycle test scales it.
            var values = Run("C1", "U_FULL(C1,C2,A1,1)", "P_HALF(C1,C2,A1,1)");
            AssertNear(220, values[1], "U_FULL with REF A1");
            AssertNear(5715.8, values[2], "P_HALF with REF A1");
        }

        [Fact]
        public void RefOnALaterMathChannelKeepsItsNumbering()
        {
            // A2 reads A1, so the run that prepares the REF data computes both
            AssertNear(220, Run("C1*1", "A1*2", "U_FULL(C1,C2,A2,1)")[2], "U_FULL with REF A2");
        }

        [Fact]
        public void MathChannelReadAsVoltageGivesItsPower()
        {
            // A1 = 2·C1, so its rms is 440 V and its power with the unchanged 10 A current doubles
            // to 2·1905.3 = 3810.5.
            var values = Run("C1*2", "U_FULL(A1,C2,C1,1)", "P_FULL(A1,C2,C1,1)");
            AssertNear(440, values[1], "U_FULL of A1");
            AssertNear(3810.5, values[2], "P_FULL of A1");
        }

        /// <summary>
        /// C2*0 adds nothing, so the sum must stay the 220 V rms.
        /// </summary>
        [Fact]
        public void PowerFunctionFollowedByAnotherTermGivesThePowerValue()
        {
            // the rewritten expression is lower case, so c2 has to find C2
            AssertNear(220, Run("U_FULL(C1,C2,C1,1)+C2*0")[0], "U_FULL plus C2*0");
        }

        [Fact]
        public void RefNamingNoChannelGivesNoValue()
        {
            // Only C1–C6 exist, so REF C9 yields NaN at every scan while the next expression still
            // computes normally.
            var values = Run("U_FULL(C1,C2,C9,1)", "U_FULL(C1,C2,C1,1)");
            Assert.True(values[0].All(double.IsNaN));
            AssertNear(220, values[1], "U_FULL");
        }

        [Fact]
        public void PowerValuesFollowTheSignalScanByScan()
        {
            // The amplitude doubles at 1 s: two periods after it (the REF filter's lag) the window
            // holds only the new amplitude, so no result is kept from an earlier scan.
            var measured = Recording.ThreePhase(2000, t => t < 1 ? 1 : 2);
            // Result tags follow the six measured ones, so the three expressions are tags 6, 7 and
            // 8.
            var result = Recording.RunPower(measured, new List<double>() { 0, 0 }, "U_FULL" + Single, "P_FULL" + Single, "U_HALF" + Single);
            for (long no = 100; no < 2000; no++)
            {
                if (no < 1000)
                    Assert.Equal(220, Recording.Value(result, 6, no), 0.5);
                // 1040 is 1000 plus two 20-sample periods; scans 1000–1039 are not checked.
                if (no >= 1040)
                {
                    Assert.Equal(440, Recording.Value(result, 6, no), 0.5);
                    // P doubles with the voltage, 2 · 1905.3 = 3810.5; the single-phase U_HALF is
                    // not scaled and also reads 440.
                    Assert.Equal(3810.5, Recording.Value(result, 7, no), 1.0);
                    Assert.Equal(440, Recording.Value(result, 8, no), 0.5);
                }
            }
        }

        [Fact]
        public void ResultsAreKeptWithinOneScanAndKeysMatchUnusedPhasesOnly()
        {
            // the calculator fed scan by scan as the engine feeds it
            var measured = Recording.ThreePhase(400);
            // newest receives the measured scans one at a time below, so the calculator sees only
            // scans appended so far.
            var newest = new MemDataProvider(measured.Tags, 0, measured.OriginTime, Recording.Interval, 20, false, false);
            PowerCalculator.Instance.Setup(new DataProviderAccess(newest), measured, new List<int>() { 0 }, new List<int>() { 0, 1, 2, 3, 4, 5 });
            // Prepared for scans 0–399; each scan is then appended before PrevCalculate is called
            // for it.
            PowerCalculator.Instance.PrepareCalculate(new List<TagConfig>(), 0, 399, null, null);
            for (long no = 0; no <= 200; no++)
            {
                newest.AppendData(no, measured.GetScanData(no));
                PowerCalculator.Instance.PrevCalculate(no);
            }
            PowerCalcResult vector, sameVector;
            // Tag indices 0, 2, 4 are the voltages C1, C3, C5 and 1, 3, 5 their currents; the last
            // three match the keys tested below.
            PowerCalculator.Instance.Calc3PhaseVector(0, 2, 4, 1, 3, 5, 0, 1, true, out vector);
            PowerCalculator.Instance.Calc3PhaseVector(0, 2, 4, 1, 3, 5, 0, 1, true, out sameVector);
            // A second call with the same arguments in the same scan returns the same cached
            // object.
            Assert.Same(vector, sameVector);
            // The Ubcos/Ubsin pair has the magnitude of a 220 V rms peak, 220·√2 ≈ 311.13, to 2
            // decimals.
            Assert.Equal(220 * Recording.Sqrt2, System.Math.Sqrt(vector.Ubcos * vector.Ubcos + vector.Ubsin * vector.Ubsin), 2);
            RmsCalcResult rms, sameRms;
            PowerCalculator.Instance.CalcPhaseRms(0, 1, 0, 1, false, out rms);
            PowerCalculator.Instance.CalcPhaseRms(0, 1, 0, 1, false, out sameRms);
            Assert.Same(rms, sameRms);
            newest.AppendData(201, measured.GetScanData(201));
            PowerCalculator.Instance.PrevCalculate(201);
            // After scan 201 is calculated the same call returns a new object, so cached results
            // last one scan.
            PowerCalculator.Instance.Calc3PhaseVector(0, 2, 4, 1, 3, 5, 0, 1, true, out sameVector);
            Assert.NotSame(vector, sameVector);

            var stored = new PowerCalcKey(0, 2, 4, 1, 3, 5, 0, 1, true);
            // The stored key accepts a query whose second and third voltage and current slots are
            // -1, but the -1 key does not accept the stored one; the bool and the seventh argument
            // must match.
            Assert.True(stored.Equals(new PowerCalcKey(0, -1, -1, 1, -1, -1, 0, 1, true)));
            Assert.False(new PowerCalcKey(0, -1, -1, 1, -1, -1, 0, 1, true).Equals(stored));
            Assert.False(stored.Equals(new PowerCalcKey(0, 2, 4, 1, 3, 5, 0, 1, false)));
            Assert.False(stored.Equals(new PowerCalcKey(0, 2, 4, 1, 3, 5, 2, 1, true)));
            // Equal keys give equal hash codes; hashes of -1 queries are not checked here.
            Assert.Equal(stored.GetHashCode(), new PowerCalcKey(0, 2, 4, 1, 3, 5, 0, 1, true).GetHashCode());

            var rmsKey = new RmsCalcKey(0, 1, 0, 1, true);
            // The RMS key likewise accepts -1 in its second slot, while its first and fourth must
            // match.
            Assert.True(rmsKey.Equals(new RmsCalcKey(0, -1, 0, 1, true)));
            Assert.False(rmsKey.Equals(new RmsCalcKey(2, 1, 0, 1, true)));
            Assert.False(rmsKey.Equals(new RmsCalcKey(0, 1, 0, 2, true)));
        }

        [Fact]
        public void CosSinIntegrationGivesTheFundamentalOverFullAndHalfPeriods()
        {
            // the same number of samples over a full and then over a half period
            foreach (bool fullPeriod in new[] { true, false })
            {
                int n = 20;
                // 20 samples of 10·cos(θ + 0.5) span one period (θ = 2πk/20) or half a period (θ =
                // πk/20).
                List<double> data = Enumerable.Range(0, n).Select(k => 10 * System.Math.Cos((fullPeriod ? 2 : 1) * System.Math.PI * k / 20 + 0.5)).ToList();
                // 10·cos(θ + 0.5) = 10·cos0.5·cosθ − 10·sin0.5·sinθ, so the cos and sin parts are
                // 10·cos0.5 and −10·sin0.5, matched to 9 decimals.
                Assert.Equal(10 * System.Math.Cos(0.5), PowerCalculator.Instance.CalcCosIntegration(data, fullPeriod), 9);
                Assert.Equal(-10 * System.Math.Sin(0.5), PowerCalculator.Instance.CalcSinIntegration(data, fullPeriod), 9);
            }
            // 20 samples of 10·sin(πk/10) are one period, so the rms is 10/√2.
            Assert.Equal(10 / System.Math.Sqrt(2), PowerCalculator.Instance.CalcRms(Enumerable.Range(0, 20).Select(k => 10 * System.Math.Sin(System.Math.PI * k / 10)).ToList()), 9);
        }

        [Fact]
        public void CrossingsAreTheFirstSamplesPastZeroAndNoiseIsNoCrossing()
        {
            var math = new MathTest();
            double freq = 0;
            double[] data = { 5, 3, 1, -1, -3, -5, -3, -1, 1, 3, 5 };
            // Crossings are the first samples past zero, index 3 (−1) and 8 (+1); 5 samples apart
            // at 1000 samples/s is a 5 ms half period, so freq becomes 100 Hz.
            Assert.Equal(new List<long>() { 3, 8 }, math.CalcCyclePoints(5, data, 1000, false, ref freq));
            Assert.Equal(100, freq);

            // flicker around zero inside the band, then a real crossing
            double[] noisy = { 5, 3, 0.1, -0.1, 0.1, -0.1, -3, -5, -0.1, 0.1, -0.1, 3, 5 };
            // Only indices 3 and 9 count; the sign changes at 4, 5 and 10 are not crossings.
            Assert.Equal(new List<long>() { 3, 9 }, math.CalcCyclePoints(5, noisy, 1000, false, ref freq));

            // with isDcOff the block mean (10) is zero
            Assert.Equal(new List<long>() { 3, 8 }, math.CalcCyclePoints(5, data.Select(v => v + 10).ToArray(), 1000, true, ref freq));
            // Without DC removal every sample is at least 5, so no crossing is found.
            Assert.Empty(math.CalcCyclePoints(5, data.Select(v => v + 10).ToArray(), 1000, false, ref freq));
        }

        /// <summary>
        /// Feeds the REF channel as PowerCalculator does: 40 samples to prime the filter, then
        /// blocks of 10.
        /// </summary>
        private static PowerRefChannel FeedRef(Func<int, double> signal, int count)
        {
            var ch = new PowerRefChannel(1000, 0);
            ch.PrepareFliter(Enumerable.Range(0, 40).Select(signal).ToList());
            // With count 1000 the last block starts at 990, so samples up to 999 are fed.
            for (int start = 40; start < count; start += 10)
                ch.AppendData(Enumerable.Range(start, 10).Select(signal).ToList());
            return ch;
        }

        [Fact]
        public void CrossingsAcrossBlockBoundariesAreFoundOnce()
        {
            // shifting the phase puts a crossing at every place in the blocks
            for (int shift = 0; shift < 10; shift++)
            {
                var ch = FeedRef(n => 311 * System.Math.Sin(2 * System.Math.PI * 50 * (n + shift) / 1000.0), 1000);
                for (int no = 100; no < 980; no++)
                {
                    // At 50 Hz and 1000 samples/s a half period is 10 samples.
                    Assert.Equal(10, ch.GetHalfPeriodDataNum(no));
                    // Ten samples on lies the next crossing, one index further, so no crossing is
                    // counted twice or skipped at a block edge.
                    Assert.Equal(ch.FindZeroIndex(no) + 1, ch.FindZeroIndex(no + 10));
                }
            }
        }

        [Fact]
        public void PeriodGoesOnThroughADip()
        {
            // The amplitude falls to 0.2 for samples 500–999 and returns at 1000.
            var ch = FeedRef(n => (n >= 500 && n < 1000 ? 0.2 : 1) * 311 * System.Math.Sin(2 * System.Math.PI * 50 * n / 1000.0), 2000);
            // the filter's lag shifts the crossings at the edges: one period may come out short
            // right after the recovery
            for (int no = 100; no < 1980; no++)
                Assert.InRange(ch.GetFullPeriodDataNum(no), no >= 1000 && no < 1050 ? 15 : 19, 21);
            // With precision 1 the average must round to 50.0.
            Assert.Equal(50, ch.GetAvearageFreq(), 1);
        }
    }
}

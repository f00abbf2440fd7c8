/*
 * Tests that expressions in math tags are evaluated scan by scan over the measured channels,
 * including a math tag that reads an earlier one (A1). Other tests check that an invalid
 * expression yields NaN while valid tags still compute, that progress reaches a BackgroundWorker,
 * and that the function list holds every IFunction type, sorted by category and order, with its
 * composed text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;

using MelviRix.Data.Core;
using Xunit;

namespace MelviRix.Math.Tests
{
    public class ExpressionTests
    {
        /// <summary>
        /// Exposes the engine's protected mathConfig, so a test can read the validity flags the
        /// engine set.
        /// </summary>
        private class InspectedEngine : PowerMathEngine
        {
            public MathConfig Config { get { return mathConfig; } }
        }

        [Fact]
        public void ExpressionOverMeasuredChannelsIsComputedForEveryScan()
        {
            var measured = Recording.Measured(1000, false, t => 5 * System.Math.Sin(2 * System.Math.PI * 3 * t) - 1, t => 100 * t);
            List<int> progress = new List<int>();
            BackgroundWorker worker = new BackgroundWorker() { WorkerReportsProgress = true };
            // The lock is taken because progress reports can arrive on another thread while the
            // assertions read the list.
            worker.ProgressChanged += (sender, args) => { lock (progress) progress.Add(args.ProgressPercentage); };

            // The second expression reads the first math tag as A1, calls sin in lower case and
            // uses a unary minus after a plus.
            var result = Recording.RunHistory(measured, Recording.Config("ABS(C1)*2+SQRT(C2)", "A1-sin(0.5)+-C2/4"), worker);

            for (long no = 0; no < 1000; no++)
            {
                // The inputs are rounded to float before the expected values are computed, as the
                // result channels are expected to hold them.
                double c1 = (float)(5 * System.Math.Sin(2 * System.Math.PI * 3 * no * Recording.Interval) - 1);
                double c2 = (float)(100 * no * Recording.Interval);
                double a1 = (float)(System.Math.Abs(c1) * 2 + System.Math.Sqrt(c2));
                // Result tags 2 and 3 are A1 and A2, placed after the two measured channels.
                Assert.Equal(a1, Recording.Value(result, 2, no), 4);
                Assert.Equal(a1 - System.Math.Sin(0.5) - c2 / 4, Recording.Value(result, 3, no), 3);
            }
            // 10 after preparation, one step per 1000 / 80 = 12 scans, 100 at the end
            SpinWait.SpinUntil(() => { lock (progress) return progress.Count == 85; }, 5000);
            // The expected list has 85 entries: 10 once, then 10 to 92 (83 values), then 100.
            List<int> expected = new List<int>() { 10 }.Concat(Enumerable.Range(10, 83)).Concat(new[] { 100 }).ToList();
            Assert.Equal(expected, progress.OrderBy(p => p).ToList());
        }

        [Fact]
        public void InvalidExpressionHoldsNoValueWhileOtherTagsCompute()
        {
            var measured = Recording.Measured(100, true, t => t * 10 - 0.5);
            var engine = new InspectedEngine();
            // The tags are an empty expression, an unknown function, a valid SQRT, a missing
            // closing bracket and one argument too many; only SQRT is expected to be valid.
            var config = Recording.Config("", "FOO(C1)", "SQRT(C1)", "ABS(C1", "ABS(C1, 2)");
            var result = Recording.RunPower(engine, "", measured, new List<double>() { 0, 0 }, config);

            Assert.Equal(new[] { false, false, true, false, false }, engine.Config.TagList.Select(t => t.expressionValid));
            // The config passed in keeps every flag false, so the engine is expected to set
            // validity on its own config rather than on the caller's.
            Assert.True(config.TagList.All(t => !t.expressionValid));
            for (long no = 0; no < 100; no++)
            {
                Assert.True(double.IsNaN(Recording.Value(result, 1, no)));
                Assert.True(double.IsNaN(Recording.Value(result, 2, no)));
                double c1 = (float)(no * Recording.Interval * 10 - 0.5);
                if (c1 < 0)
                {
                    Assert.True(double.IsNaN(Recording.Value(result, 3, no)));
                    // SQRT of a negative value is expected to give NaN with 2 in the status's high
                    // byte; a valid result gives status 0.
                    Assert.Equal(2, Recording.Status(result, 3, no) >> 8);
                }
                else
                {
                    Assert.Equal(System.Math.Sqrt(c1), Recording.Value(result, 3, no), 5);
                    Assert.Equal(0, Recording.Status(result, 3, no));
                }
            }
        }

        [Fact]
        public void FunctionListHoldsEveryFunctionSortedAndComposesItsText()
        {
            var calc = new MathCalculationEx();
            var types = typeof(IFunction).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(IFunction).IsAssignableFrom(t) && t != typeof(Function)).ToList();

            Assert.Equal(types.Count, calc.FunctionList.Count);
            Assert.Equal(types.OrderBy(t => t.Name), calc.FunctionList.Select(f => f.GetType()).OrderBy(t => t.Name));
            // The function list must already be in the order of category (by current culture),
            // then order number.
            Assert.Equal(calc.FunctionList.OrderBy(f => f.Category, StringComparer.CurrentCulture).ThenBy(f => f.OrderNo).Select(f => f.Category + f.OrderNo),
                calc.FunctionList.Select(f => f.Category + f.OrderNo));
            Assert.Equal("BUTTER(0,0,50,200)", calc.FunctionList.Single(f => f.Name == "BUTTER").CompositeFunction());
            Assert.Equal("U_FULL_POS(C1,C3,C5,C2,C4,C6,C1,1)", calc.FunctionList.Single(f => f.Name == "U_FULL_POS").CompositeFunction());
        }
    }
}

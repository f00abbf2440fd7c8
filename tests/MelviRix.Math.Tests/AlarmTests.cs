/*
 * Checks the alarm bits that a history run writes into the low byte of a math tag's status. The
 * first math tag (tag 1 of the result) follows a triangle wave and has a high level at 5 (alarm
 * type 1) and a low level at -5 (type 2); the second has both alarm types set to 0. Each test
 * works out from the triangle's own values which bits each scan should hold, for plain levels, for
 * hysteresis and for a delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MelviRix.Data.Core;
using Xunit;

namespace MelviRix.Math.Tests
{
    public class AlarmTests
    {
        /// <summary>
        /// A triangle between -10 and 10 in steps of 0.5, one period every 80 scans.
        /// </summary>
        private static double Triangle(long no)
        {
            // Falls from 10 at scan 0 to -10 at scan 40 and rises back to 10 at scan 80; for
            // example, scan 20 gives |20 - 40| * 0.5 - 10 = 0.
            return System.Math.Abs(no % 80 - 40) * 0.5 - 10;
        }

        private static IDataProvider Run(double hysteresis, double delay)
        {
            // Rounding the time back to a scan number makes the measured value at each scan equal
            // Triangle of that scan, so the expected bits can be computed from Triangle(no).
            var measured = Recording.Measured(400, true, t => Triangle((long)System.Math.Round(t / Recording.Interval)));
            var config = Recording.Config("C1", "C1");
            var alarmed = config.TagList[0];
            alarmed.alarmTypes = new[] { 1, 2 };
            alarmed.alarmValues = new[] { 5.0, -5.0 };
            alarmed.alarmHysteresis = new[] { hysteresis, hysteresis };
            alarmed.alarmDelays = new[] { delay, delay };
            config.TagList[1].alarmTypes = new[] { 0, 0 };
            return Recording.RunHistory(measured, config);
        }

        private static int Alarm(IDataProvider result, int tagIndex, long no)
        {
            // The tests expect the first alarm (high) in bit 0 and the second (low) in bit 1, so
            // the masked value is 0 to 3.
            return Recording.Status(result, tagIndex, no) & 0xFF;
        }

        [Fact]
        public void HighAndLowLevelsSetTheirBitsExactlyPastTheLevel()
        {
            var result = Run(0, 0);
            for (long no = 0; no < 400; no++)
            {
                int expected = (Triangle(no) > 5 ? 1 : 0) | (Triangle(no) < -5 ? 2 : 0);
                Assert.Equal(expected, Alarm(result, 1, no));
                Assert.Equal(0, Alarm(result, 2, no));
            }
            double min, max;
            DataStatus status;
            byte alarm;
            // Over the whole range the reported alarm is expected to combine both bits (3) for the
            // alarmed tag and to be 0 for the tag whose alarm types are 0.
            result.GetChannel(1).GetMinMax(0, 399, out min, out max, out status, out alarm);
            Assert.Equal(3, alarm);
            result.GetChannel(2).GetMinMax(0, 399, out min, out max, out status, out alarm);
            Assert.Equal(0, alarm);
        }

        [Fact]
        public void HysteresisKeepsTheAlarmUntilTheValueIsBackByIt()
        {
            var result = Run(1, 0);
            for (long no = 1; no < 400; no++)
            {
                // With hysteresis 1, a high alarm set above 5 holds on the falling side until the
                // value reaches 4; for example, 4.5 while falling still counts as high. The low
                // alarm mirrors this at -5 and -4.
                bool rising = Triangle(no) > Triangle(no - 1);
                bool high = rising ? Triangle(no) > 5 : Triangle(no) > 4;
                bool low = rising ? Triangle(no) < -4 : Triangle(no) < -5;
                Assert.Equal((high ? 1 : 0) | (low ? 2 : 0), Alarm(result, 1, no));
            }
        }

        [Fact]
        public void DelayRaisesTheAlarmThatManySecondsLater()
        {
            var plain = Run(0, 0);
            var delayed = Run(0, 0.01);
            for (long no = 0; no < 400; no++)
            {
                // A delay of 0.01 is expected to raise the alarm only where the plain alarm held
                // at this scan and at the ten scans before it, so no alarm is expected in the
                // first ten scans.
                bool stayedPast = Enumerable.Range(0, 11).All(k => no - k >= 0 && (Alarm(plain, 1, no - k) & 1) == 1);
                Assert.Equal(stayedPast ? 1 : 0, Alarm(delayed, 1, no) & 1);
            }
            // Guards against a run that never raises the alarm, which would pass the loop above.
            Assert.Contains(Enumerable.Range(0, 400), no => (Alarm(delayed, 1, no) & 1) == 1);
        }
    }
}

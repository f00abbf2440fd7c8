using System;
using System.Collections.Generic;

namespace MelviRix.Math
{
    /// <summary>
    /// Alarm states of the math tags, one bit per alarm level. Type 1 rises above the level, type
    /// 2 below it, once the value has stayed past it for the delay (seconds of data time); a raised
    /// alarm clears when the value comes back past the level by the hysteresis.
    /// </summary>
    public class AlarmCalculator
    {
        private class AlarmItem
        {
            public int[] types;
            public double[] values;
            public double[] hysteresis;
            public double[] delays;
            public bool[] raised;
            public DateTime?[] pastSince;
        }

        private Dictionary<int, AlarmItem> alarmDict = new Dictionary<int, AlarmItem>();

        public void RegisteAlarm(int tagIndex, int[] alarmTypes, double[] alarmValues, double[] alarmHysteresis, double[] alarmDelays)
        {
            alarmDict[tagIndex] = new AlarmItem()
            {
                types = alarmTypes,
                values = alarmValues,
                hysteresis = alarmHysteresis,
                delays = alarmDelays,
                raised = new bool[alarmTypes.Length],
                pastSince = new DateTime?[alarmTypes.Length]
            };
        }

        /// <summary>
        /// Takes the tag's new value at its data time and returns the raised levels, level i at
        /// bit i; 0 for a tag with no alarm.
        /// </summary>
        public byte CalcAlarm(int tagIndex, double value, DateTime time)
        {
            byte alarm = 0;
            AlarmItem item;
            if (alarmDict.TryGetValue(tagIndex, out item))
            {
                for (int level = 0; level < item.types.Length; level++)
                {
                    double limit = item.values[level];
                    double back = item.hysteresis[level];
                    bool high = item.types[level] == 1;
                    bool past = high ? value > limit : value < limit;
                    bool held = high ? value > limit - back : value < limit + back;
                    if (item.types[level] == 0 || !past && !(item.raised[level] && held))
                    {
                        item.raised[level] = false;
                        item.pastSince[level] = null;
                    }
                    else if (!item.raised[level])
                    {
                        if (item.pastSince[level] == null)
                            item.pastSince[level] = time;
                        item.raised[level] = (time - item.pastSince[level].Value).TotalSeconds >= item.delays[level];
                    }
                    if (item.raised[level])
                        alarm |= (byte)(1 << level);
                }
            }
            return alarm;
        }

        /// <summary>
        /// Lowers every alarm, as at the start of a run.
        /// </summary>
        public void Reset()
        {
            foreach (AlarmItem item in alarmDict.Values)
            {
                Array.Clear(item.raised, 0, item.raised.Length);
                Array.Clear(item.pastSince, 0, item.pastSince.Length);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

using MelviRix.Data.Core;

namespace MelviRix.Math
{
    /// <summary>
    /// The math tags of a run, in order: the first tag is A1.
    /// </summary>
    public class MathConfig
    {
        public List<TagConfig> TagList = new List<TagConfig>();

        /// <summary>
        /// A deep copy, so that rewriting the copy's expressions leaves this config as it is.
        /// </summary>
        public MathConfig Clone()
        {
            return new MathConfig() { TagList = TagList.Select(t => t.Clone()).ToList() };
        }
    }

    /// <summary>
    /// One math tag: its expression and, one entry per alarm level, the alarm settings (type 0
    /// off, 1 high, 2 low; the level; the hysteresis; the delay in seconds).
    /// </summary>
    public class TagConfig
    {
        public TagInfo tagInfo = new TagInfo();
        public string expression = "";
        public bool isInUse = true;
        public bool expressionValid;
        public int[] alarmTypes = new int[0];
        public double[] alarmValues = new double[0];
        public double[] alarmHysteresis = new double[0];
        public double[] alarmDelays = new double[0];
        public double tlogTime;

        /// <summary>
        /// The channel number of the math tag at position index (0 for A1).
        /// </summary>
        public static int MakeMathChNo(int index)
        {
            return (int)DataFlag.Math + index + 1;
        }

        public TagConfig Clone()
        {
            TagConfig tag = (TagConfig)MemberwiseClone();
            tag.tagInfo = tagInfo.Clone() as TagInfo;
            tag.alarmTypes = (int[])alarmTypes.Clone();
            tag.alarmValues = (double[])alarmValues.Clone();
            tag.alarmHysteresis = (double[])alarmHysteresis.Clone();
            tag.alarmDelays = (double[])alarmDelays.Clone();
            return tag;
        }
    }
}

/*
 * Locates a fall and a rise through the mid level of a reference channel and uses those sample
 * numbers to rebuild the post_full and post_half math channels after a history calculation.
 * PostExecute gets four edge points from CalcU_POST1T2 and falls back to quarter positions where
 * needed. It stores two of the points in variable slots 0 and 1 and, when required, runs
 * CalcPOSTFuncs, which resolves each post tag's source with ParsePostExpression and writes the
 * channel through CalcPOSTFunc. Tag indexes from FindTag count the measured tags first, so lookups
 * into mathConfig.TagList and mathChList subtract measDataProvider.TagNum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using MelviRix.Data.Core;

namespace MelviRix.Math
{
    /// <summary>
    /// 功率运算引擎
    /// </summary>
    public class PowerMathEngine : HistoryMathEngine
    {
        /// <summary>
        /// T1时间变量名
        /// </summary>
        public const string VarT1 = "T1";

        /// <summary>
        /// T2时间变量名
        /// </summary>
        public const string VarT2 = "T2";

        public PowerMathEngine()
            : base(true, false)
        {
        }

        #region HistoryMathEngine实现

        /// <summary>
        /// 执行后处理
        /// </summary>
        /// <param name="skip"></param>
        protected override void PostExecute(bool skip)
        {
            long t1No = -1;
            long t2No = -1;
            long t3No = -1;
            long t4No = -1;
            bool lvrt = true;

            // t1..t4 come back as absolute sample numbers, or -1 where a search failed; lvrt is
            // false when the channel starts and ends below its mid level.
            CalcU_POST1T2(out t1No, out t2No, out t3No, out t4No, out lvrt);

            // In that case the edge searched from the first valid sample sits in t3/t4, so the
            // pairs are swapped to put it in t1/t2.
            if (!lvrt)
            {
                long temp1 = t1No;
                t1No = t3No;
                t3No = temp1;

                long temp2 = t2No;
                t2No = t4No;
                t4No = temp2;
            }

            // Fallback when no t1 was detected: OriginNo 0 and DataNum 4000 give 1000 here and
            // 3000 for t3; t2 and t4 have no fallback and may stay -1.
            if (t1No < 0)
            {
                t1No = fullDataProvider.OriginNo + fullDataProvider.DataNum / 4;
            }

            if (t3No < 0)
            {
                t3No = fullDataProvider.OriginNo + fullDataProvider.DataNum * 3 / 4; //改用整数除法运算
            }

            // isChanged is false only when both slots already hold values above 1 that equal t1No
            // and t3No.
            bool isChanged = !(variableValues[0] > 1 && variableValues[0] == t1No && variableValues[1] > 1 && variableValues[1] == t3No);

            variableNames[0] = VarT1;//先把变量名赋值，后续会用到(在DST_TEST时需要导出此配置，但是此时没有变量名是不行的)
            // Values of 1 or below count as unset; a larger stored value is kept even when
            // detection found a different sample.
            if (variableValues[0] <= 1)
            {
                variableValues[0] = t1No;
            }
            variableNames[1] = VarT2;//先把变量名赋值，后续会用到(在DST_TEST时需要导出此配置，但是此时没有变量名是不行的)
            if (variableValues[1] <= 1)
            {
                variableValues[1] = t3No;
            }

            // Even when skipping, the post channels are rebuilt if a post tag exists, the points
            // changed and both t2 and t4 were found.
            int postTagIdx = FindPostMathTag();
            if (!skip || ((postTagIdx >= 0) && isChanged && t2No > 0 && t4No > 0))
            {
                // The slot values are passed as t1 and t3, so a stored T1 or T2 wins over t1No and
                // t3No.
                CalcPOSTFuncs((long)variableValues[0], t2No, (long)variableValues[1], t4No);
                // Passes skip = false on to the base once the channels have been rebuilt.
                skip = false;
            }

            base.PostExecute(skip);
        }

        #endregion

        /// <summary>
        /// Edge search on the channel from FindU_POSTag: t1 is the last flat sample near the
        /// maximum before a falling crossing of the mid level, and t2 is the first flat sample near
        /// the minimum after it. t3/t4 are the same pair around a rising crossing. Outputs stay -1
        /// when no channel exists or a search fails.
        /// </summary>
        protected void CalcU_POST1T2(out long t1No, out long t2No, out long t3No, out long t4No, out bool lvrt)
        {
            t1No = -1;
            t2No = -1;
            t3No = -1;
            t4No = -1;
            lvrt = true;

            int u_full_idx = FindU_POSTag();

            if (u_full_idx >= 0)
            {
                IChannel ch = fullDataProvider.GetChannel(u_full_idx);
                List<float> valueList = ch.GetDataList();
                long firstNo = ch.GetOriginNo();
                long lastNo = ch.GetNextNo() - 1;

                int minIndex = -1;
                int maxIndex = -1;
                float min;
                float max;
                // NaN samples are ignored; the indexes are list positions, turned into sample
                // numbers by adding firstNo.
                FindMinMaxValue(valueList, out min, out minIndex, out max, out maxIndex);
                int validIndex = FindValidValueIndex(valueList);
                int lastValidIndex = valueList.FindLastIndex(v => !float.IsNaN(v));

                long maxNo = maxIndex + firstNo;
                long minNo = minIndex + firstNo;

                // Example: min 0 and max 100 give middle 50 and leastV 0.5.
                double middle = (max + min) / 2.0f;
                //允许差值0.5%
                double leastV = System.Math.Abs(max - min) * 0.005;

                //T1,T2的值不超过中值
                //T3,T4的值低于中值
                long maxT1No = -1;
                long maxT3No = -1;
                // A constant channel has nothing above or below middle, so no branch runs and the
                // later divisions by max - min are never reached.
                if (valueList.Count > 2 && validIndex >= 0)
                {
                    // High at both ends: the drop is searched from the first valid sample and the
                    // recovery from the minimum.
                    if ((valueList[validIndex] > middle) && (valueList[lastValidIndex] > middle))
                    {
                        // FindNearestPoint returns -1 when there is no crossing, giving firstNo -
                        // 1, which fails the range checks below.
                        maxT1No = firstNo + FindNearestPoint(valueList, middle, validIndex);
                        maxT3No = firstNo + FindNearestPoint(valueList, middle, (int)(minNo - firstNo));
                    }
                    else if ((valueList[validIndex] < middle) && (valueList[lastValidIndex] < middle))
                    {
                        maxT3No = firstNo + FindNearestPoint(valueList, middle, validIndex);
                        maxT1No = firstNo + FindNearestPoint(valueList, middle, (int)(maxNo - firstNo));
                        lvrt = false;
                    }
                    else if (valueList[validIndex] > middle)
                    {
                        // Only one end above middle: one edge is searched from the first valid
                        // sample and the other pair stays -1.
                        maxT1No = firstNo + FindNearestPoint(valueList, middle, validIndex);
                    }
                    else if (valueList[lastValidIndex] > middle)
                    {
                        maxT3No = firstNo + FindNearestPoint(valueList, middle, validIndex);
                    }
                }

                //一般情况下，T3,T4的值会比T1,T2小1，为了使T1,T2在T3,T4之前且同一个周期，所以此处的T一般不取0.01/sample_rate;0.001更合理。
                int movePoints = (int)(0.001 / fullDataProvider.Interval);

                if (movePoints < 1)
                {
                    movePoints = 1;
                }

                //搜寻半轴T1,T2
                if (maxT1No > firstNo && maxT1No < lastNo)
                {
                    // Walks back from the crossing by movePoints for at most 50 steps. It takes
                    // the first no whose value differs from the one a step earlier by less than
                    // leastV, while that earlier value lies within 10% of the range below max.
                    // Leaving the list ends the walk.
                    for (int i = 0; i < 50 && t1No < 0; i++)
                    {
                        long no = maxT1No - i * movePoints;
                        long t = no - movePoints;

                        if (((t - firstNo) < 0) || ((t - firstNo) >= valueList.Count)
                            || ((no - firstNo) < 0) || ((no - firstNo) >= valueList.Count))
                        {
                            break;
                        }

                        float t1Value = valueList[(int)(t - firstNo)];
                        float t2Value = valueList[(int)(no - firstNo)];
                        if ((System.Math.Abs(t1Value - t2Value) < leastV) && ((max - t1Value) / (max - min) <= 0.1))
                        {
                            t1No = no;
                        }
                    }

                    // Forward walk for t2: with min 0, max 100 and leastV 0.5, the values 9.8 then
                    // 9.9 qualify, but 9.8 then 10.5 do not.
                    for (int i = 0; i < 50 && t2No < 0; i++)
                    {
                        long m = maxT1No + i * movePoints;
                        long n = m + movePoints;
                        if (((m - firstNo) < 0) || ((m - firstNo) >= valueList.Count)
                            || ((n - firstNo) < 0) || ((n - firstNo) >= valueList.Count))
                        {
                            break;
                        }

                        float t1Value = valueList[(int)(m - firstNo)];
                        float t2Value = valueList[(int)(n - firstNo)];
                        if ((System.Math.Abs(t1Value - t2Value) < leastV) && ((t2Value - min) / (max - min) <= 0.1))
                        {
                            t2No = n;
                        }
                    }
                }

                //半轴：T3,T4
                if (maxT3No > firstNo && maxT3No < lastNo)
                {
                    // Same walks around the rise, with the near-min test on the backward side and
                    // the near-max test on the forward side.
                    for (int i = 0; i < 50 && t3No < 0; i++)
                    {
                        long no = maxT3No - i * movePoints;
                        long t = no - movePoints;

                        if (((t - firstNo) < 0) || ((t - firstNo) >= valueList.Count)
                            || ((no - firstNo) < 0) || ((no - firstNo) >= valueList.Count))
                        {
                            break;
                        }

                        float t1Value = valueList[(int)(t - firstNo)];
                        float t2Value = valueList[(int)(no - firstNo)];
                        if ((System.Math.Abs(t1Value - t2Value) < leastV) && ((t1Value - min) / (max - min) <= 0.1))
                        {
                            t3No = no;
                        }
                    }

                    for (int i = 0; i < 50 && t4No < 0; i++)
                    {
                        long m = maxT3No + i * movePoints;
                        long n = m + movePoints;

                        if (((m - firstNo) < 0) || ((m - firstNo) >= valueList.Count)
                            || ((n - firstNo) < 0) || ((n - firstNo) >= valueList.Count))
                        {
                            break;
                        }

                        float t1Value = valueList[(int)(m - firstNo)];
                        float t2Value = valueList[(int)(n - firstNo)];
                        if ((System.Math.Abs(t1Value - t2Value) < leastV) && ((max - t2Value) / (max - min) <= 0.1))
                        {
                            t4No = n;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 1/average frequency times the sample rate gives one full cycle, periodDataNum, and
        /// post_half uses half of it. For example, 50 Hz at 10000 Hz gives 200 samples, and 100 for
        /// post_half.
        /// </summary>
        protected void CalcPOSTFuncs(long t1, long t2, long t3, long t4)
        {
            // Period in samples, taken from the PowerCalculator singleton; a result of 1 or less
            // writes no post channel.
            int periodDataNum = (int)((1.0 / PowerCalculator.Instance.GetRefAverageFreq()) * PowerCalculator.Instance.SampleRate);
            if (periodDataNum > 1)
            {
                // Triples of source tag, destination tag and samples per shift are collected
                // first; tags whose expression fails to parse are left as they are.
                List<Tuple<int, int, int>> tagTuples = new List<Tuple<int, int, int>>();
                foreach (int postFullTagIdx in FindTag("post_full"))
                {
                    // Subtracting TagNum turns a FindTag index into a TagList position.
                    TagConfig config = mathConfig.TagList[postFullTagIdx - measDataProvider.TagNum];
                    int refTagIdx;
                    if (ParsePostExpression(dataAccess, config.expression, "post_full", out refTagIdx))
                    {
                        tagTuples.Add(new Tuple<int, int, int>(refTagIdx, postFullTagIdx, periodDataNum));
                    }
                }

                foreach (int postHalfTagIdx in FindTag("post_half"))
                {
                    TagConfig config = mathConfig.TagList[postHalfTagIdx - measDataProvider.TagNum];
                    int refTagIdx;
                    if (ParsePostExpression(dataAccess, config.expression, "post_half", out refTagIdx))
                    {
                        tagTuples.Add(new Tuple<int, int, int>(refTagIdx, postHalfTagIdx, periodDataNum / 2));
                    }
                }

                tagTuples.ForEach(f =>
                    {
                        CalcPOSTFunc(f.Item1, f.Item2, f.Item3, t1, t2, t3, t4);
                    });
            }
        }

        /// <summary>
        /// Copies the source into the destination by absolute sample number, with each list indexed
        /// from its own origin. It copies plainly up to t1, then takes the value one period later
        /// through t2 + period - 1, then writes eight one-period segments whose shift shrinks. The
        /// same is done for t3/t4, followed by a plain copy to the end.
        /// </summary>
        protected void CalcPOSTFunc(int srcTagIndex, int dstTagIndex, int periodDataNum, long t1, long t2, long t3, long t4)
        {
            IChannel srcCh = fullDataProvider.GetChannel(srcTagIndex);
            IChannel dstCh = fullDataProvider.GetChannel(dstTagIndex);

            List<float> srcList = srcCh.GetDataList();
            List<float> dstList = dstCh.GetDataList();

            long srcFirstNo = srcCh.GetOriginNo();
            long dstFirstNo = dstCh.GetOriginNo();
            long dstLastNo = dstCh.GetNextNo();

            int ripplerCnt = 8;
            // no is shared by all loops, so the t3/t4 part continues where the first part stopped;
            // a pair with a point at 0 or below is skipped.
            long no = dstFirstNo;
            if (t1 > 0 && t2 > 0)
            {
                for (; no <= t1; no++)
                {
                    dstList[(int)(no - dstFirstNo)] = srcList[(int)(no - srcFirstNo)];
                }

                for (; no < t2 + periodDataNum; no++)
                {
                    dstList[(int)(no - dstFirstNo)] = srcList[(int)(no - srcFirstNo + periodDataNum)];
                }

                for (int n = 0; n < ripplerCnt; n++)
                {
                    for (; no < t2 + periodDataNum + (n + 1) * periodDataNum; no++)
                    {
                        // The offset is period - (n+1)*(period/8): for 200 it runs 175, 150, ...,
                        // 25, 0; for 203 the last offset is 3.
                        dstList[(int)(no - dstFirstNo)] = srcList[(int)(no - srcFirstNo + periodDataNum - (n + 1) * (periodDataNum / ripplerCnt))];
                    }
                }
            }

            if (t3 > 0 && t4 > 0)
            {
                for (; no <= t3; no++)
                {
                    dstList[(int)(no - dstFirstNo)] = srcList[(int)(no - srcFirstNo)];
                }

                for (; no < t4 + periodDataNum; no++)
                {
                    dstList[(int)(no - dstFirstNo)] = srcList[(int)(no - srcFirstNo + periodDataNum)];
                }

                for (int n = 0; n < ripplerCnt; n++)
                {
                    for (; no < t4 + periodDataNum + (n + 1) * periodDataNum; no++)
                    {
                        dstList[(int)(no - dstFirstNo)] = srcList[(int)(no - srcFirstNo + periodDataNum - (n + 1) * (periodDataNum / ripplerCnt))];
                    }
                }
            }

            for (; no < dstLastNo; no++)
            {
                dstList[(int)(no - dstFirstNo)] = srcList[(int)(no - srcFirstNo)];
            }

            // Marks the destination as computed.
            mathChList[dstTagIndex - measDataProvider.TagNum] = true;
        }

        /// <summary>
        /// Returns the first index for the first prefix, in this order, that any expression starts
        /// with, or -1; this order decides the reference channel when several exist.
        /// </summary>
        protected int FindU_POSTag()
        {
            List<int> tagIndexList = FindTag("u_full_pos");
            if (tagIndexList.Count <= 0)
            {
                tagIndexList = FindTag("u_half_pos");
            }

            if (tagIndexList.Count <= 0)
            {
                tagIndexList = FindTag("u_full");
            }

            if (tagIndexList.Count <= 0)
            {
                tagIndexList = FindTag("u_half");
            }

            if (tagIndexList.Count <= 0)
            {
                tagIndexList = FindTag("u_full_e1");
            }

            if (tagIndexList.Count <= 0)
            {
                tagIndexList = FindTag("u_full_e2");
            }

            if (tagIndexList.Count <= 0)
            {
                tagIndexList = FindTag("u_full_e3");
            }

            if (tagIndexList.Count <= 0)
            {
                tagIndexList = FindTag("u_half_e1");
            }

            if (tagIndexList.Count <= 0)
            {
                tagIndexList = FindTag("u_half_e2");
            }

            if (tagIndexList.Count <= 0)
            {
                tagIndexList = FindTag("u_half_e3");
            }

            int idx = -1;
            if (tagIndexList.Count > 0)
            {
                idx = tagIndexList[0];
            }

            return idx;
        }

        /// <summary>
        /// post_full is tried before post_half; the result is -1 when neither exists.
        /// </summary>
        protected int FindPostMathTag()
        {
            List<int> tagIndexList = FindTag("post_full");
            if (tagIndexList.Count <= 0)
            {
                tagIndexList = FindTag("post_half");
            }

            int idx = -1;
            if (tagIndexList.Count > 0)
            {
                idx = tagIndexList[0];
            }

            return idx;
        }

        /// <summary>
        /// Expressions are lowercased and trimmed before matching, so prefix must be lower case;
        /// results follow TagList order, offset by measDataProvider.TagNum.
        /// </summary>
        protected List<int> FindTag(string prefix)
        {
            List<int> tagIndexes = new List<int>();
            mathConfig.TagList.Where(t => t.expression.ToLower().Trim().StartsWith(prefix)).ToList().ForEach(t =>
            {
                tagIndexes.Add(mathConfig.TagList.IndexOf(t) + measDataProvider.TagNum);
            });

            return tagIndexes;
        }

        /// <summary>
        /// Returns the index i where the samples from i to i+1 cross value, or -1 if there is none.
        /// </summary>
        protected int FindNearestPoint(List<float> valueList, double value, int startIndex)
        {
            // Example: value 50 and samples 80, 60, 40 from index 0 give 1; a sample equal to
            // value counts as a crossing from either side.
            int resultIndex = -1;
            for (int idx = startIndex; (idx < valueList.Count - 1) && (resultIndex < 0); idx++)
            {
                if ((valueList[idx] >= value && valueList[idx + 1] < value)
                    || (valueList[idx] <= value && valueList[idx + 1] > value))
                {
                    resultIndex = idx;
                }
            }

            return resultIndex;
        }

        protected void FindMinMaxValue(List<float> valueList, out float min, out int minIndex, out float max, out int maxIndex)
        {
            // The first non-NaN sample sets both extremes; with only NaN samples both indexes stay
            // -1, and ties keep the first index.
            min = float.MaxValue;
            max = float.MinValue;
            minIndex = -1;
            maxIndex = -1;

            for (int idx = 0; idx < valueList.Count; idx++)
            {
                if (!float.IsNaN(valueList[idx]))
                {
                    if (valueList[idx] > max)
                    {
                        max = valueList[idx];
                        maxIndex = idx;
                    }

                    if (valueList[idx] < min)
                    {
                        min = valueList[idx];
                        minIndex = idx;
                    }
                }
            }
        }

        protected int FindValidValueIndex(List<float> valueList)
        {
            int validIndex = -1;
            for (int idx = 0; (idx < valueList.Count) && (validIndex < 0); idx++)
            {
                if (!float.IsNaN(valueList[idx]))
                {
                    validIndex = idx;
                }
            }

            return validIndex;
        }

        /// <summary>
        /// Requires '(' right after the name and exactly three comma-separated arguments;
        /// refTagIndex can be set even when false is returned, and CalcPOSTFuncs uses it only on
        /// true.
        /// </summary>
        protected bool ParsePostExpression(IDataAccess access, string expression, string functionName, out int refTagIndex)
        {
            bool bSuccess = false;
            refTagIndex = -1;

            string expr = expression.ToLower();
            string funcName = functionName.ToLower();

            //例如：expression="POST_FULL(U_A,T1,T2)"
            int funcNameIdx = expr.IndexOf(funcName);
            if (funcNameIdx >= 0)
            {
                int bracketIdx = expr.IndexOf('(', funcNameIdx);
                if (bracketIdx == funcNameIdx + funcName.Length && expr.IndexOf(')', funcNameIdx) > bracketIdx)
                {
                    // The closing ')' is searched from the name, which assumes there are no nested
                    // parentheses inside the arguments; without one the expression is rejected.
                    int closeBracketIdx = expr.IndexOf(')', funcNameIdx);

                    //获取函数参数数据(源数据、起始时间、终止时间)
                    string dataString = expr.Substring(bracketIdx + 1, closeBracketIdx - bracketIdx - 1);
                    string[] parameters = dataString.Split(',');
                    if (parameters.Length == 3)
                    {
                        refTagIndex = GetTagIndex(parameters[0].Trim(), access);
                        // Only the exact argument names t1 and t2 are accepted.
                        bSuccess = ((refTagIndex >= 0) && (parameters[1].Trim().ToLower() == "t1") && (parameters[2].Trim().ToLower() == "t2"));
                    }
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// C&lt;n&gt; maps to channel n and A&lt;n&gt; to MakeMathChNo(n - 1), so "a2" passes 1;
        /// any other first letter, a non-number or a one-character string gives -1.
        /// </summary>
        protected static int GetTagIndex(string chNo, IDataAccess access)
        {
            int index = -1;
            if (chNo.Length > 1)
            {
                int chNumber = -1;
                if ((chNo[0] == 'C' || chNo[0] == 'c') && int.TryParse(chNo.Substring(1), out chNumber))
                {
                    index = access.GetTagIndex(chNumber);
                }

                if ((chNo[0] == 'A' || chNo[0] == 'a') && int.TryParse(chNo.Substring(1), out chNumber))
                {
                    index = access.GetTagIndex(TagConfig.MakeMathChNo(chNumber - 1));
                }
            }
            return index;
        }
    }
}

/*
 * Evaluates math tags and routes power functions through the shared PowerCalculator. In Setup,
 * every tag expression is scanned: the arguments of a power function are rewritten from channel
 * names to tag indexes, and the reference and power channels are collected. AttachRawDataProvider
 * passes those lists to PowerCalculator.Setup. PrepareCalculate and PrevCalculate forward to
 * PowerCalculator for each range and sample. In fast mode, each evaluated math value is also
 * pushed back into PowerCalculator's cache, so later expressions can read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MelviRix.Data.Core;

namespace MelviRix.Math
{
    /// <summary>
    /// 这个库是用来计算三相量、半周期的数学运算的集合。目前包括：长期、低穿两个转换器所需要的的各种电压电流量
    /// 由于这些量对底层数据的需求，这个辅助库的代码稍微复杂一些。
    /// </summary>
    public class PowerMathCalculation : MathCalculationEx
    {
        public PowerMathCalculation()
        {
        }

        #region 辅助库的对外接口

        public override void Setup(List<TagConfig> tagList, IDataAccess dataAccess, TLOGCalculation tlogCalc, AlarmCalculator alarmCalc, int mathTagIndexOffset)
        {
            // The offset is stored first because OnTagValueChanged converts relative math indexes
            // into PowerCalculator's global tag indexes.
            this.mathTagIndexOffset = mathTagIndexOffset;
            // Fills refChannelList and powerChannelList and rewrites the power-function arguments,
            // before the base setup receives tagList.
            PrepareSetup(tagList, dataAccess);
            base.Setup(tagList, dataAccess, tlogCalc, alarmCalc, mathTagIndexOffset);
        }

        /// <summary>
        /// 需要在包含辅助库的BLOCK启动运算前执行
        /// </summary>
        public void AttachRawDataProvider(IDataProvider rawDataProvider)
        {
            // Uses the dataAccess and channel lists from Setup, so it must be called after Setup.
            PowerCalculator.Instance.Setup(dataAccess, rawDataProvider, refChannelList, powerChannelList);
        }

        /// <summary>
        /// 需要在每次运算时执行
        /// </summary>
        public void SetVaraible(List<string> variableNames, List<double> variableValues)
        {
            // These are kept for PrepareCalculate, which hands them to the math engine run when a
            // reference channel is itself a math channel.
            this.variableNames = variableNames;
            this.variableValues = variableValues;
        }

        public override void PrepareCalculate(long startNo, long endNo)
        {
            PowerCalculator.Instance.PrepareCalculate(tagList, startNo, endNo, variableNames, variableValues);
        }

        public override void PrevCalculate(long dataNo)
        {
            PowerCalculator.Instance.PrevCalculate(dataNo);
        }

        #endregion

        #region 覆盖的MathCalculatorEx业务

        public override void OnTagValueChanged(int mathTagIndex, double value)
        {
            // Example: with offset 8, math tag 2 updates channel 10 in PowerCalculator.
            PowerCalculator.Instance.UpdateChValue(mathTagIndexOffset + mathTagIndex, value);
        }

        public override Tuple<double, ushort> CalculateExpression(int mathTagIndex, DateTime time, IDictionary<string, double> variables)
        {
            Tuple<double, ushort> result = new Tuple<double, ushort>(double.NaN, 0);
            // Fast mode evaluates here and reports the value to PowerCalculator on every path,
            // including NaN values. Otherwise evaluation goes to the base class.
            if (FastMode)
            {
                if (this.Status == MathStatus.Running)
                {
                    TagConfig tagConfig = tagList[mathTagIndex];
                    if (tagConfig.expressionValid && tagConfig.expression.Length > 0)
                    {
                        double value = double.NaN;
                        ushort status = 0;
                        this.currentMathTagIndex = mathTagIndex;
                        try
                        {
                            value = calculator.Calculate(tagConfig.expression, variables);

                            if (double.IsNaN(value))
                            {
                                // A NaN result, like a failed evaluation, is returned with status
                                // _NULL. A finite result gets status 0.
                                status = (ushort)DataStatus._NULL;
                            }
                            else
                            {
                                status = 0;
                            }
                        }
                        catch (Exception)
                        {
                            status = (ushort)DataStatus._NULL;
                        }
                        result = new Tuple<double, ushort>(value, status);
                    }
                    else
                    {
                        // An invalid or empty expression gives NaN with status 0, not _NULL.
                        result = new Tuple<double, ushort>(result.Item1, 0);
                    }
                }
                else
                {
                    // Outside the Running status the value is likewise NaN with status 0.
                    result = new Tuple<double, ushort>(result.Item1, 0);
                }
                // The cache entry for this math channel then matches the value just returned,
                // before the next expression reads it.
                OnTagValueChanged(mathTagIndex, result.Item1);
            }
            else
            {
                result = base.CalculateExpression(mathTagIndex, time, variables);
            }
            return result;
        }

        #endregion

        #region 内部实现细节

        /// <summary>
        /// Collects the distinct reference and power channel indexes, in first-seen order, from
        /// every tag whose expression holds a power function.
        /// </summary>
        protected void PrepareSetup(List<TagConfig> tagList, IDataAccess access)
        {
            refChannelList = new List<int>();
            powerChannelList = new List<int>();
            tagList.ForEach(
                tag =>
                {
                    bool hasPowerFunc = false;
                    int refChIndex = -1;
                    List<int> powerChIndex = new List<int>();
                    this.PrepareExpression(access, ref tag.expression, out hasPowerFunc, out refChIndex, out powerChIndex);
                    if (hasPowerFunc)
                    {
                        if (refChIndex >= 0 && !refChannelList.Contains(refChIndex))
                        {
                            refChannelList.Add(refChIndex);
                        }
                        foreach (int chIndex in powerChIndex)
                        {
                            if (!powerChannelList.Contains(chIndex))
                            {
                                powerChannelList.Add(chIndex);
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Only the first power function, in FunctionList order, that matches is handled, and only
        /// when the lowercased expression starts with its name followed at once by '('. The
        /// rewritten expression is lowercase. Example: u_half_zero(c1,c3,c5,c2,c4,c6,c1,1) becomes
        /// u_half_zero(i,…,i,1), where each i is that channel's tag index or -1 if it is unknown,
        /// the seventh name sets the reference channel, and the final 1 is copied as written.
        /// </summary>
        protected void PrepareExpression(IDataAccess access, ref string expression, out bool hasPowerFunc, out int refChannelIndex, out List<int> powerChannelIndexes)
        {
            hasPowerFunc = false;
            refChannelIndex = -1;
            powerChannelIndexes = new List<int>();
            for (int i = 0; i < FunctionList.Count && !hasPowerFunc; i++)
            {
                if (IsPowerFunction(FunctionList[i]))
                {
                    string exp = expression.ToLower();
                    string funcName = FunctionList[i].Name.ToLower();
                    int startIndex = exp.IndexOf(funcName);
                    int leftBracket = -1;
                    int rightBracket = -1;
                    string remain = "";
                    if (startIndex == 0)
                    {
                        leftBracket = exp.IndexOf('(', startIndex);
                        if (leftBracket == startIndex + funcName.Length && exp.IndexOf(')', startIndex) > leftBracket)
                        {
                            // The arguments end at the first ')' after the name. Text after it is
                            // kept as remain. Without a ')' the call is left unchanged.
                            rightBracket = exp.IndexOf(')', startIndex);
                            remain = exp.Substring(rightBracket + 1);
                            string[] variableNames = exp.Substring(leftBracket + 1, rightBracket - leftBracket - 1).Split(',');
                            if (variableNames.Length > 0)
                            {
                                if (variableNames.Length < 2)
                                {
                                    // With a single argument, that channel serves as both the
                                    // reference and the data channel.
                                    int chIndex = GetTagIndex(variableNames[0].Trim(), access);
                                    if (chIndex >= 0)
                                    {
                                        refChannelIndex = chIndex;
                                        if (!powerChannelIndexes.Contains(chIndex))
                                        {
                                            powerChannelIndexes.Add(chIndex);
                                        }
                                    }
                                    // The expression is rewritten even when the name resolves to
                                    // -1.
                                    expression = string.Format("{0}({1})", funcName, chIndex) + remain;
                                }
                                else
                                {
                                    expression = funcName + "(";
                                    // The second-to-last argument is the reference channel,
                                    // matching the REF position in Make3PhaseVariable and
                                    // Make1PhaseVariable.
                                    int refIndex = GetTagIndex(variableNames[variableNames.Length - 2].Trim(), access);
                                    if (refIndex >= 0)
                                    {
                                        refChannelIndex = refIndex;
                                    }
                                    // Every argument up to and including REF is converted, and
                                    // only the resolved ones are collected as power channels.
                                    for (int j = 0; j <= variableNames.Length - 2; j++)
                                    {
                                        int chIndex = GetTagIndex(variableNames[j].Trim(), access);
                                        if (chIndex >= 0)
                                        {
                                            if (!powerChannelIndexes.Contains(chIndex))
                                            {
                                                powerChannelIndexes.Add(chIndex);
                                            }
                                        }
                                        expression += string.Format("{0},", chIndex);
                                    }
                                    expression += string.Format("{1})", refIndex, variableNames[variableNames.Length - 1]) + remain;
                                }
                                // Marking the function as found stops the search, so only one
                                // power function per expression is handled.
                                hasPowerFunc = true;
                            }
                        }
                    }
                }
            }
        }

        protected bool IsPowerFunction(IFunction func)
        {
            // Example: POST_FULL has category POWER Full but is excluded by its prefix, while
            // U_HALF_ZERO with category POWER Half qualifies.
            return (func.Category == "POWER Full" || func.Category == "POWER Half") && !(func.Name.StartsWith("POST_"));
        }

        /// <summary>
        /// 将表达式中形如Cn（采样通道）或An（演算通道）的通道编号转换为对应的tagIndex，无法识别时返回-1
        /// </summary>
        /// <param name="chNo"></param>
        /// <param name="access"></param>
        /// <returns></returns>
        protected static int GetTagIndex(string chNo, IDataAccess access)
        {
            int index = -1;
            if (chNo.Length > 1)
            {
                int number = -1;
                // A C number is passed unchanged, so C3 asks access for tag 3.
                if (chNo[0] == 'C' || chNo[0] == 'c')
                {
                    if (int.TryParse(chNo.Substring(1), out number))
                    {
                        index = access.GetTagIndex(number);
                    }
                }
                // An A number is one-based, so A1 is looked up as math channel number 0.
                if (chNo[0] == 'A' || chNo[0] == 'a')
                {
                    if (int.TryParse(chNo.Substring(1), out number))
                    {
                        index = access.GetTagIndex(TagConfig.MakeMathChNo(number - 1));
                    }
                }
            }
            return index;
        }

        #endregion

        #region 内部变量和组件

        /// <summary>
        /// Filled by PrepareSetup and null before Setup. They define which channels PowerCalculator
        /// caches and tracks.
        /// </summary>
        List<int> refChannelList;
        List<int> powerChannelList;
        int mathTagIndexOffset;
        protected List<string> variableNames;
        protected List<double> variableValues;

        #endregion
    }
}

using System;
using System.Collections.Generic;

using Jace;
using MelviRix.Data.Core;

namespace MelviRix.Math
{
    public enum MathStatus
    {
        Stop,
        /// <summary>
        /// Started for a recorded range.
        /// </summary>
        Ready,
        /// <summary>
        /// Started while recording.
        /// </summary>
        Running,
    }

    /// <summary>
    /// Evaluates the math tags' expressions with the calculator; a derived class creates the
    /// calculator and registers its functions.
    /// </summary>
    public class MathCalculation
    {
        protected CalculationEngine calculator;
        protected IDataAccess dataAccess;
        protected List<TagConfig> tagList;
        protected int currentMathTagIndex = -1;

        private bool alarmEnable;
        private AlarmCalculator alarmCalc;
        private TLOGCalculation tlogCalc;
        private int mathTagIndexOffset;

        public MathStatus Status { get; set; }

        /// <summary>
        /// Raised when the calculation needs the engine to reset its run: after every Setup.
        /// </summary>
        public event EventHandler ResetMathEvent;

        /// <summary>
        /// With alarmEnable, every result carries its tag's alarm state.
        /// </summary>
        public MathCalculation(bool alarmEnable)
        {
            this.alarmEnable = alarmEnable;
            Status = MathStatus.Stop;
        }

        /// <summary>
        /// Math tag i is tag mathTagIndexOffset + i of the data, which is also its alarm key.
        /// </summary>
        public virtual void Setup(List<TagConfig> tagList, IDataAccess dataAccess, TLOGCalculation tlogCalc, AlarmCalculator alarmCalc, int mathTagIndexOffset)
        {
            this.tagList = tagList;
            this.dataAccess = dataAccess;
            this.tlogCalc = tlogCalc;
            this.alarmCalc = alarmCalc;
            this.mathTagIndexOffset = mathTagIndexOffset;
            RegisteConsts();
            RegisteFunctions();
            ResetMathEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A stopped calculation, an invalid expression or a failed evaluation gives NaN. A NaN
        /// result has the no-value status (high byte 2); the low byte holds the alarm bits.
        /// </summary>
        public virtual Tuple<double, ushort> CalculateExpression(int mathTagIndex, DateTime time, IDictionary<string, double> variables)
        {
            double value = double.NaN;
            TagConfig tag = tagList[mathTagIndex];
            if (Status != MathStatus.Stop && tag.expressionValid)
            {
                currentMathTagIndex = mathTagIndex;
                try
                {
                    value = calculator.Calculate(tag.expression, variables);
                }
                catch (Exception)
                {
                }
            }
            ushort status = 0;
            if (double.IsNaN(value))
                status = (ushort)DataStatus._NULL;
            else if (alarmEnable && alarmCalc != null)
                status = alarmCalc.CalcAlarm(mathTagIndexOffset + mathTagIndex, value, time);
            OnTagValueChanged(mathTagIndex, value);
            return new Tuple<double, ushort>(value, status);
        }

        public virtual void ResetMath()
        {
            alarmCalc?.Reset();
        }

        /// <summary>
        /// Syntax, function names and argument counts are checked; nothing is evaluated.
        /// </summary>
        public bool ValidMathExpression(string expression, ref string errMsg, ref bool hasUnitTime, ref object unitTime)
        {
            bool valid = false;
            try
            {
                calculator.Build(expression);
                valid = true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            return valid;
        }

        /// <summary>
        /// TLOG functions are not part of this library, so no tag has a TLOG to update.
        /// </summary>
        public virtual void CalculateTLOG(int tagIndex, double value, DateTime time)
        {
        }

        protected virtual void RegisteFunctions()
        {
        }

        protected virtual void RegisteConsts()
        {
        }

        public virtual void OnTagValueChanged(int mathTagIndex, double value)
        {
        }

        public virtual void PrepareCalculate(long startNo, long endNo)
        {
        }

        public virtual void PrevCalculate(long dataNo)
        {
        }

        public virtual void PostCalculate()
        {
        }
    }
}

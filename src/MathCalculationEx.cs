/*
 * Extends MathCalculation with a Jace engine and a set of named functions found by reflection in
 * this assembly. The constructor builds the engine, then MakeFunctionList creates each function,
 * hands it one shared MathContext and initializes it. Setup later pushes the data access and
 * interval into each function's context and initializes every function again. RegisteFunctions and
 * ResetMath pass the base calls on to each listed function in Category, then OrderNo order.
 * CalculateExpression either defers to the base or, in FastMode, evaluates the tag's expression
 * directly.
 */
using Jace;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace MelviRix.Math
{
    public class MathCalculationEx : MathCalculation
    {
        /// <summary>
        /// This is the interval reported by the data access. It stays 1.0 until Setup runs.
        /// </summary>
        public double DataInterval
        {
            get;
            private set;
        }

        /// <summary>
        /// The functions kept after the name and category checks, sorted by Category and then
        /// OrderNo.
        /// </summary>
        public List<IFunction> FunctionList
        {
            get;
            private set;
        }

        /// <summary>
        /// When true, CalculateExpression bypasses the base and runs the expression with Jace
        /// itself.
        /// </summary>
        public Boolean FastMode
        {
            get;
            set;
        }

        public MathCalculationEx() :base(true)
        {
            // The engine must exist before MakeFunctionList, because the context built there holds
            // this engine for every function's registration.
            calculator = new Jace.CalculationEngine(CultureInfo.CurrentCulture, Jace.Execution.ExecutionMode.Interpreted, true, false, false, true, false, false);
            MakeFunctionList();
            DataInterval = 1.0;
            FastMode = false;
        }

        public override void Setup(List<TagConfig> tagList, IDataAccess dataAccess, TLOGCalculation tlogCalc, AlarmCalculator alarmCalc, int mathTagIndexOffset)
        {
            // The base setup runs before the functions are refreshed below.
            base.Setup(tagList, dataAccess, tlogCalc, alarmCalc, mathTagIndexOffset);

            // The context was built in the constructor before the interval was known, so the new
            // interval is pushed to the functions below and they are initialized again with it.
            DataInterval = dataAccess.GetInterval();

            foreach (IFunction func in FunctionList)
            {
                func.Context.DataAccess = dataAccess;
                func.Context.DataInterval = DataInterval;
                func.Initialize();
            }
        }


        public override Tuple<double, ushort> CalculateExpression(int mathTagIndex, DateTime time, IDictionary<string, double> variables)
        {
            var rst = new Tuple<double, ushort>(double.NaN, 0);

            // In fast mode the result is NaN with quality 0, unless Status is Ready and the tag
            // has a valid, non-empty expression.
            if (FastMode)
            {
                if (Status != MathStatus.Ready)
                {
                    rst = new Tuple<double, ushort>(rst.Item1, 0);

                }
                else
                {
                    var tag = tagList[mathTagIndex];
                    if (tag.expressionValid && tag.expression.Length > 0)
                    {
                        double val = double.NaN;
                        ushort quality = 0;

                        // This is set before Calculate, so it refers to this tag for the whole
                        // evaluation.
                        currentMathTagIndex = mathTagIndex;

                        // Any exception from parsing or running the expression is swallowed and
                        // leaves val as NaN. Quality stays 0 even on success.
                        try
                        {
                            val = calculator.Calculate(tag.expression, variables);
                        }
                        catch (Exception)
                        {
                        }
                        rst = new Tuple<double, ushort>(val, quality);
                    }
                    else
                    {
                        rst = new Tuple<double, ushort>(rst.Item1, 0);
                    }

                }

                // This is raised in every fast-mode case, including not-ready and NaN results.
                OnTagValueChanged(mathTagIndex, rst.Item1);
            }
            else
            {
                // The base handles the non-fast path, which is the only path that receives time.
                rst = base.CalculateExpression(mathTagIndex, time, variables);
            }
            return rst;
        }

        public override void ResetMath()
        {
            // Base state is reset before each function's own Reset.
            base.ResetMath();
            foreach (IFunction func in FunctionList)
            {
                func.Reset();
            }
        }

        protected override void RegisteFunctions()
        {
            // Base functions are added first, then each listed function adds its own in sorted
            // list order.
            base.RegisteFunctions();
            foreach (IFunction func in FunctionList)
            {
                func.RegisteFunction();
            }
        }

        /// <summary>
        /// The body is empty, so no constants are registered through this hook.
        /// </summary>
        protected override void RegisteConsts()
        {
        }

        private void MakeFunctionList()
        {
            FunctionList = new List<IFunction>();

            // All functions are given this one context object. FuncList is the live list, so
            // entries added later in this loop are visible through it. DataAccess is whatever the
            // field holds during construction, and Setup overwrites it.
            MathContext context = new MathContext()
            {
                Calculator = calculator,
                DataAccess = dataAccess,
                DataInterval = this.DataInterval,
                FuncList = this.FunctionList
            };

            // Each type in the executing assembly that has an interface named IFunction is created
            // with its parameterless constructor. Types whose instance has an empty Name or
            // Category are dropped.
            Type[] types = Assembly.GetExecutingAssembly().GetTypes();
            for (int i = 0; i < types.Length; i++)
            {
                if (types[i].GetInterface("IFunction") != null)
                {
                    IFunction func = Activator.CreateInstance(types[i]) as IFunction;
                    if (func != null)
                    {
                        if (func.Name.Length > 0 && CheckFunctionCategory(func.Category))
                        {
                            func.Context = context;
                            // Each function is initialized with the shared context before it joins
                            // the list.
                            func.Initialize();
                            FunctionList.Add(func);
                        }
                    }
                }
            }

            // The sort orders by Category string, then OrderNo. Within POWER Full this gives
            // IP_FULL_POS (9), IP_FULL_NEG (10), IP_FULL_ZERO (11) and so on. List.Sort is not
            // stable, so equal keys may come out in either order.
            FunctionList.Sort((IFunction func1, IFunction func2) =>
            {
                int rst = func1.Category.CompareTo(func2.Category);
                if (rst == 0)
                {
                    rst = func1.OrderNo.CompareTo(func2.OrderNo);
                }
                return rst;
            });
        }

        private bool CheckFunctionCategory(string category)
        {
            // Any non-empty category passes.
            return category.Length > 0;
        }
    }
}

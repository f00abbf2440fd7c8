// Stand-in for the Jace expression engine, which no registry serves: only the members that the
// math library calls, written from its callers. Parsing and evaluation are handed on to NCalc
// (package NCalcSync); only the functions added with AddFunction can be called, by name in any
// case, and variables are looked up by name in any case unless the engine is case sensitive.
using System;
using System.Collections.Generic;
using System.Globalization;

using NCalc;
using NCalc.Handlers;

namespace Jace.Execution
{
    public enum ExecutionMode
    {
        Interpreted,
    }
}

namespace Jace
{
    public class CalculationEngine
    {
        private readonly CultureInfo culture;
        private readonly bool caseSensitive;
        private readonly Dictionary<string, Delegate> functions = new Dictionary<string, Delegate>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The mode and the first five flags are taken as the library passes them; every expression
        /// is interpreted by NCalc, which keeps parsed expressions cached.
        /// </summary>
        public CalculationEngine(CultureInfo culture, Execution.ExecutionMode executionMode, bool flag1, bool flag2, bool flag3, bool flag4, bool flag5, bool caseSensitive)
        {
            this.culture = culture;
            this.caseSensitive = caseSensitive;
        }

        public void AddFunction(string functionName, Func<double, double> function)
        {
            functions[functionName] = function;
        }

        public void AddFunction(string functionName, Func<double, double, double, double> function)
        {
            functions[functionName] = function;
        }

        public void AddFunction(string functionName, Func<double, double, double, double, double> function)
        {
            functions[functionName] = function;
        }

        public void AddFunction(string functionName, Func<double, double, double, double, double, double, double, double, double> function)
        {
            functions[functionName] = function;
        }

        /// <summary>
        /// Throws on a syntax error, an unknown function or variable, or a wrong argument count.
        /// </summary>
        public double Calculate(string expression, IDictionary<string, double> variables)
        {
            return Evaluate(expression, variables, true);
        }

        /// <summary>
        /// Checks the expression as Calculate would, without calling any function: every
        /// variable and every function result counts as 0.
        /// </summary>
        public Func<IDictionary<string, double>, double> Build(string expression)
        {
            Evaluate(expression, null, false);
            return variables => Calculate(expression, variables);
        }

        private double Evaluate(string expression, IDictionary<string, double> variables, bool callFunctions)
        {
            Expression expr = new Expression(expression, culture);
            expr.EvaluateParameter += (name, args) =>
            {
                double value;
                if (variables == null)
                    args.Result = 0.0;
                else if (variables.TryGetValue(name, out value))
                    args.Result = value;
                else if (!caseSensitive)
                    foreach (KeyValuePair<string, double> variable in variables)
                        if (string.Equals(variable.Key, name, StringComparison.OrdinalIgnoreCase))
                            args.Result = variable.Value;
            };
            expr.EvaluateFunction += (name, args) =>
            {
                args.Result = CallFunction(name, args.Parameters, callFunctions);
            };
            return Convert.ToDouble(expr.Evaluate(), culture);
        }

        private double CallFunction(string name, FunctionData parameters, bool call)
        {
            Delegate function;
            if (!functions.TryGetValue(name, out function))
                throw new ArgumentException($"The function \"{name}\" is not defined.");
            int count = function.GetType().GetGenericArguments().Length - 1;
            if (parameters.Count != count)
                throw new ArgumentException($"The function \"{name}\" takes {count} arguments, not {parameters.Count}.");

            double[] a = new double[count];
            for (int index = 0; index < count; index++)
                a[index] = Convert.ToDouble(parameters.Evaluate(index), culture);
            if (!call)
                return 0.0;

            switch (function)
            {
                case Func<double, double> f:
                    return f(a[0]);
                case Func<double, double, double, double> f:
                    return f(a[0], a[1], a[2]);
                case Func<double, double, double, double, double> f:
                    return f(a[0], a[1], a[2], a[3]);
                default:
                    return ((Func<double, double, double, double, double, double, double, double, double>)function)(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7]);
            }
        }
    }
}

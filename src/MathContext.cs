/*
 * Groups a Jace calculation engine, a data access object, a data interval and a function list into
 * one settable context object.
 */
using Jace;
using MelviRix.Math;
using System;
using System.Collections.Generic;

namespace MelviRix.Math
{
    public class MathContext
    {

        public CalculationEngine Calculator { get; set; }

        public IDataAccess DataAccess { get; set; }

        public double DataInterval { get; set; }

        public List<IFunction> FuncList { get; set; }
    }
}

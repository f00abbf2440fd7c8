/*
 * Reads a numeric CSV recording into an in-memory provider, runs the math engine once over every
 * scan, and writes each expression's result per scan as CSV to standard output. Main builds a
 * MathConfig with one tag per expression. It hands the calculation and engine the provider, the
 * config and the T1/T2 variable lists, then calls start, execute, stop and cache save in that
 * sequence. Results are read back from the provider that Setup returns, after which each
 * expression is checked and any invalid one is reported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using MelviRix.Data.Core;
using MelviRix.Data.Provider;
using MelviRix.Math;

namespace MelviRix.Math.Example
{
    /// <summary>
    /// The recording program's part: reads a CSV recording (time in seconds, then C1, C2, ...),
    /// computes one math channel per expression (A1, A2, ...) and prints them per scan.
    /// Usage: MathExample data.csv "ABS(C1)*2" "U_FULL(C1,C2,C1,1)" ...
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The CSV path and at least one expression are required; otherwise the exit code is 1.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: MathExample <data.csv> <expression> [<expression> ...]");
                return 1;
            }
            string csvPath = args[0];
            IDataProvider provider = ReadCsv(csvPath);

            MathConfig config = new MathConfig();
            // Each argument after the path becomes one math tag in order, so the first is A1 and
            // the second A2.
            foreach (string expression in args.Skip(1))
                config.TagList.Add(new TagConfig() { expression = expression });

            // Both variables start at zero, and their values are printed after the run.
            List<string> variableNames = new List<string>() { PowerMathEngine.VarT1, PowerMathEngine.VarT2 };
            List<double> variableValues = new List<double>() { 0, 0 };
            long startNo = provider.OriginNo;
            // The end number is inclusive: three rows stored from number 0 give origin 0, next 3
            // and end 2.
            long endNo = provider.NextNo - 1;

            PowerMathEngine engine = new PowerMathEngine();
            PowerMathCalculation calc = new PowerMathCalculation();
            calc.SetVaraible(variableNames, variableValues);
            engine.LoadCacheFile(csvPath);
            IDataProvider result = engine.Setup(csvPath, startNo, endNo, variableNames, variableValues, provider, config, calc);
            calc.AttachRawDataProvider(provider);
            engine.StartMath(false);
            engine.Execute(null, startNo, endNo);
            engine.StopMath();
            engine.SaveCacheFile();

            // The header reads scan,A1,A2 for two expressions.
            Console.WriteLine("scan," + string.Join(",", config.TagList.Select((t, i) => "A" + (i + 1))));
            for (long no = startNo; no <= endNo; no++)
            {
                List<string> row = new List<string>() { no.ToString() };
                for (int index = 0; index < config.TagList.Count; index++)
                {
                    double value;
                    ushort status;
                    // Math tags are read after the measured tags, so with channels C1 and C2, A1
                    // is read at tag index 2 of the result.
                    result.GetData(provider.TagNum + index, no, out value, out status);
                    // The invariant culture keeps '.' as the decimal separator, and a missing
                    // value prints as NaN.
                    row.Add(value.ToString(CultureInfo.InvariantCulture));
                }
                Console.WriteLine(string.Join(",", row));
            }
            Console.WriteLine($"T1={variableValues[0]}");
            Console.WriteLine($"T2={variableValues[1]}");

            for (int index = 0; index < config.TagList.Count; index++)
            {
                string errMsg = "";
                bool hasUnitTime = false;
                object unitTime = null;
                string expression = config.TagList[index].expression;
                // An empty expression is reported as invalid without being passed to the
                // validator.
                if (expression.Length == 0 || !calc.ValidMathExpression(expression, ref errMsg, ref hasUnitTime, ref unitTime))
                    Console.WriteLine($"invalid: A{index + 1} \"{expression}\" {errMsg}");
            }
            return 0;
        }

        /// <summary>
        /// Lines that do not start with a number (a header) are skipped; the interval is the
        /// spacing of the first two times.
        /// </summary>
        private static IDataProvider ReadCsv(string path)
        {
            List<double[]> rows = new List<double[]>();
            // A row is kept only when it has two or more cells and its first cell parses as a
            // number; every other cell of such a row must then parse, or double.Parse throws.
            foreach (string line in File.ReadLines(path))
            {
                string[] cells = line.Split(',');
                double time;
                if (cells.Length > 1 && double.TryParse(cells[0], NumberStyles.Float, CultureInfo.InvariantCulture, out time))
                    rows.Add(cells.Select(c => double.Parse(c, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray());
            }
            // At least two data rows are needed; times 0 and 0.5 give an interval of 0.5.
            double interval = rows[1][0] - rows[0][0];
            // The channel count is taken from the first data row.
            int channelCount = rows[0].Length - 1;

            List<TagInfo> tags = new List<TagInfo>();
            for (int index = 0; index < channelCount; index++)
                tags.Add(new TagInfo() { index = (short)index, devChNo = index + 1, channelInfo = new ChannelInfo() { no = index + 1 } });
            // Capacity equals the row count, so no row is dropped; with no status, each record is
            // a bare float.
            MemDataProvider provider = new MemDataProvider(tags, 0, new DateTime(2000, 1, 1).AddSeconds(rows[0][0]), interval, rows.Count, false, false);
            for (int index = 0; index < channelCount; index++)
                provider.GetChannel(index).AppendData(0, rows.Select(r => (float)r[index + 1]).ToList(), null);
            return provider;
        }
    }
}

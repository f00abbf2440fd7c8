/*
 * Adds Q_FULL_TOTAL to the expression engine. The per-phase RMS results supply the magnitudes, and
 * the cos/sin cross products from one three-phase Calc3PhaseVector call supply a sign for each
 * phase. The signed per-phase values are summed only to choose the sign. The returned magnitude
 * comes from the summed S and P.
 */
using System;
using MelviRix.Math;
using Jace;

namespace MelviRix.Math
{
    public class Q_FULL_TOTAL : Function
    {
        public Q_FULL_TOTAL()
            : base()
        {
            OrderNo = 52;
            Name = "Q_FULL_TOTAL";
            InterfaceDesc = "Q_FULL_TOTAL(U1,I1,U2,I2,U3,I3,REF,ACR)";
            Description = "计算单周期的三相总无功功率";
            Category = "POWER Full";

            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(Name, (double U1, double I1, double U2, double I2, double U3, double I3,
                double REF, double ACR) =>
            {
                RmsCalcResult pr1;
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, true, out pr1);

                RmsCalcResult pr2;
                PowerCalculator.Instance.CalcPhaseRms(U2, I2, REF, ACR, true, out pr2);

                RmsCalcResult pr3;
                PowerCalculator.Instance.CalcPhaseRms(U3, I3, REF, ACR, true, out pr3);


                PowerCalcResult pc;
                // Calc3PhaseVector takes its voltages first and then its currents, unlike this
                // function's interleaved parameters.
                PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out pc);
                // Each phase's cross product decides the sign of that phase's q. Its magnitude is
                // not used.
                double UaIa = (pc.Uacos * pc.Iasin - pc.Uasin * pc.Iacos) / 2;
                double UbIb = (pc.Ubcos * pc.Ibsin - pc.Ubsin * pc.Ibcos) / 2;
                double UcIc = (pc.Uccos * pc.Icsin - pc.Ucsin * pc.Iccos) / 2;
                // Magnitude includes harmonics because S and P come from RMS values; rounding can
                // make S² − P² slightly negative, which counts as zero.
                double q1 = System.Math.Sqrt(System.Math.Max(0, pr1.S * pr1.S - pr1.P * pr1.P));
                double q2 = System.Math.Sqrt(System.Math.Max(0, pr2.S * pr2.S - pr2.P * pr2.P));
                double q3 = System.Math.Sqrt(System.Math.Max(0, pr3.S * pr3.S - pr3.P * pr3.P));
                if (UaIa < 0)
                {
                    q1 = -q1;
                }
                if (UbIb < 0)
                {
                    q2 = -q2;
                }
                if (UcIc < 0)
                {
                    q3 = -q3;
                }
                // q4 serves only as a sign vote, and its magnitude is dropped.
                double q4 = q1 + q2 + q3;
                double s = pr1.S + pr2.S + pr3.S;
                double p = pr1.P + pr2.P + pr3.P;
                // The magnitude comes from totals. For example, three phases each with S 10 and P
                // 6 give s 30, p 18 and q 24. If q1 and q2 are +8 and q3 is −8, then q4 is 8 and
                // the result is +24, not the 8 that the signed per-phase sum would give.
                double q = System.Math.Sqrt(System.Math.Max(0, s * s - p * p));
                // A q4 of exactly zero leaves the result positive.
                if (q4 < 0)
                    q = -q;
                return q;
            });
        }
    }
}

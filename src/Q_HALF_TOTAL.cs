/*
 * Registers Q_HALF_TOTAL. Each phase gets its own RMS calculation, and one three-phase vector
 * calculation supplies per-phase cross products. The result's magnitude is √(s² − p²) from the
 * summed S and P values. Its sign is the sign of the sum of the per-phase signed reactive
 * magnitudes.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期功率计算 总无功功率
    /// 按极性计算
    /// </summary>
    public class Q_HALF_TOTAL : Function
    {
        public Q_HALF_TOTAL()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 52;
            //函数名称
            Name = "Q_HALF_TOTAL";
            InterfaceDesc = "Q_HALF_TOTAL(U1,I1,U2,I2,U3,I3,REF,ACR)";
            Description = "计算半周期的三相总无功功率";
            Category = "POWER Half";
            PowerCalculator.Make3PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("Q_HALF_TOTAL", (U1, I1, U2, I2, U3, I3, REF, ACR) =>
            {
                RmsCalcResult r1;
                RmsCalcResult r2;
                RmsCalcResult r3;

                //by 2016-11-23 半周期计算，需要进行相位补偿
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, false, out r1);
                PowerCalculator.Instance.CalcPhaseRms(U2, I2, REF, ACR, false, out r2);
                PowerCalculator.Instance.CalcPhaseRms(U3, I3, REF, ACR, false, out r3);

                PowerCalcResult powerresult;

                //by 2016-11-23 半周期计算，需要进行相位补偿
                PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, false, out powerresult);

                // a, b and c are per-phase cross products. Only their signs are used, each copied
                // onto that phase's √(S² − P²) magnitude.
                double a = (powerresult.Uacos * powerresult.Iasin - powerresult.Uasin * powerresult.Iacos) / 2;
                double b = (powerresult.Ubcos * powerresult.Ibsin - powerresult.Ubsin * powerresult.Ibcos) / 2;
                double c = (powerresult.Uccos * powerresult.Icsin - powerresult.Ucsin * powerresult.Iccos) / 2;
                // If rounding makes P exceed S, the square root argument counts as zero.
                double qa = System.Math.Sqrt(System.Math.Max(0, r1.S * r1.S - r1.P * r1.P));
                double qb = System.Math.Sqrt(System.Math.Max(0, r2.S * r2.S - r2.P * r2.P));
                double qc = System.Math.Sqrt(System.Math.Max(0, r3.S * r3.S - r3.P * r3.P));

                if (a < 0) qa = -qa;
                if (b < 0) qb = -qb;
                if (c < 0) qc = -qc;

                // Q only decides the sign of the final result; its magnitude is not returned. For
                // example, qa=4, qb=3 and qc=-1 give Q=6, so the result stays positive.
                double Q = qa + qb + qc;

                double s = r1.S + r2.S + r3.S;
                double p = r1.P + r2.P + r3.P;
                // The magnitude comes from the totals rather than from Q. For example, s=15 and
                // p=9 give q=12, which need not equal the absolute value of qa+qb+qc.
                double q = System.Math.Sqrt(System.Math.Max(0, s * s - p * p));

                if (Q < 0)
                {
                    q = -q;
                }

                return q;
            });
        }
    }
}

/*
 * Registers Q_HALF_PHASE, which takes the magnitude of reactive power from the RMS calculation as
 * √(S² − P²). The sign comes from a separate vector calculation on the same U1 and I1, and that
 * vector result is used for nothing else.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 半周期功率计算 单相
    /// </summary>
    public class Q_HALF_PHASE : Function
    {
        public Q_HALF_PHASE()
        {
            //orderNo  由于是低穿使用的功能，没有测试，因此放到最后
            OrderNo = 42;
            //函数名称
            Name = "Q_HALF_PHASE";
            InterfaceDesc = "Q_HALF_PHASE(U1,I1,REF,ACR)";
            Description = "计算半周期的单相无功功率";
            Category = "POWER Half";
            PowerCalculator.Make1PhaseVariable(Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction("Q_HALF_PHASE", (U1, I1, REF, ACR) =>
            {
                RmsCalcResult rmsresult;

                //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿
                PowerCalculator.Instance.CalcPhaseRms(U1, I1, REF, ACR, false, out rmsresult);

                PowerCalcResult powerresult;

                //by 2015年3月19日18:15:28 半周期计算，需要进行相位补偿

                PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, false, out powerresult);

                // Only the sign of Q is used, so the /2 scaling does not change the result. A Q of
                // exactly 0 leaves q positive.
                double Q = (powerresult.Uacos * powerresult.Iasin - powerresult.Uasin * powerresult.Iacos) / 2;
                // If rounding makes P exceed S, the square root argument counts as zero.
                double q = System.Math.Sqrt(System.Math.Max(0, rmsresult.S * rmsresult.S - rmsresult.P * rmsresult.P));

                if(Q < 0)
                {
                    // Example: S=5 and P=3 give q=4, and a negative Q turns that into -4.
                    q = -q;
                }

                return q;
            });
        }
    }
}

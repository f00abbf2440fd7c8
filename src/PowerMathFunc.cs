/*
 * Registers calculator functions for single-cycle fundamental quantities: each class sets its
 * metadata in the constructor and, in RegisteFunction, adds a lambda to Context.Calculator under
 * its Name, with parameters in the order given in InterfaceDesc. Each lambda calls
 * PowerCalculator.Instance.Calc3PhaseVector to get per-phase cos and sin parts of voltage and
 * current. It combines these into positive, negative or zero sequence parts, or uses the a phase
 * alone for U_FULL. Active power is cos·cos + sin·sin and reactive power is cos·sin − sin·cos,
 * both times 3/2; voltages take the square root of a squared magnitude.
 */
using System;

namespace MelviRix.Math
{
    /// <summary>
    /// 单周期负序有功
    /// </summary>
    public class P_FULL_NEG : Function
    {
        /// <summary>
        /// Only metadata is set here; Variables is handed to PowerCalculator.Make3PhaseVariable,
        /// which all eight-argument functions here share.
        /// </summary>
        public P_FULL_NEG()
        {
            this.OrderNo = 4;
            this.Name = "P_FULL_NEG";
            this.InterfaceDesc = "P_FULL_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
            this.Description = "计算单周期的基波负序有功功率";
            this.Category = "POWER Full";
            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            // Each call runs Calc3PhaseVector on its own arguments and reads the phase parts from
            // pr.
            Context.Calculator.AddFunction(this.Name, (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) =>
            {
                PowerCalcResult pr;
                PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out pr);

                // Negative-sequence parts: dividing by 6 equals (a - (b + c)/2 - √3/2 times the
                // sin or cos difference)/3, which averages phase a with b and c turned by 120
                // degrees; the positive-sequence form differs only in the sign of the √3 term.
                double UcosNEG = (2.0 * pr.Uacos - pr.Ubcos - pr.Uccos - PowerCalculator.SQRT3 * (pr.Ubsin - pr.Ucsin)) / 6.0;
                double UsinNEG = (2.0 * pr.Uasin - pr.Ubsin - pr.Ucsin - PowerCalculator.SQRT3 * (pr.Uccos - pr.Ubcos)) / 6.0;

                double IcosNEG = (2.0 * pr.Iacos - pr.Ibcos - pr.Iccos - PowerCalculator.SQRT3 * (pr.Ibsin - pr.Icsin)) / 6.0;
                double IsinNEG = (2.0 * pr.Iasin - pr.Ibsin - pr.Icsin - PowerCalculator.SQRT3 * (pr.Iccos - pr.Ibcos)) / 6.0;

                // Example: voltage parts (100, 0) and current parts (10, 0) give 1000 times 3/2 =
                // 1500.
                return (UcosNEG * IcosNEG + UsinNEG * IsinNEG) * 3 / 2;
            });
        }
    }

    /// <summary>
    /// 单周期正序有功
    /// </summary>
    public class P_FULL_POS : Function
    {
        public P_FULL_POS()
        {
            this.OrderNo = 3;
            this.Name = "P_FULL_POS";
            this.InterfaceDesc = "P_FULL_POS(U1,U2,U3,I1,I2,I3,REF,ACR)";
            this.Description = "计算单周期的基波正序有功功率";
            this.Category = "POWER Full";
            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(this.Name, (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) =>
            {
                PowerCalcResult pr;
                PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out pr);

                // Same as the negative-sequence parts with the √3 term reversed; with only phase a
                // nonzero, both sequences give a/3 in each part, so 300 becomes 100.
                double UcosPOS = (2.0 * (pr.Uacos) - pr.Ubcos - pr.Uccos - PowerCalculator.SQRT3 * (pr.Ucsin - pr.Ubsin)) / 6.0;
                double UsinPOS = (2.0 * pr.Uasin - pr.Ubsin - pr.Ucsin - PowerCalculator.SQRT3 * (pr.Ubcos - pr.Uccos)) / 6.0;

                double IcosPOS = (2.0 * pr.Iacos - pr.Ibcos - pr.Iccos - PowerCalculator.SQRT3 * (pr.Icsin - pr.Ibsin)) / 6.0;
                double IsinPOS = (2.0 * pr.Iasin - pr.Ibsin - pr.Icsin - PowerCalculator.SQRT3 * (pr.Ibcos - pr.Iccos)) / 6.0;

                // Same 3/2 scaling as P_FULL_NEG, here applied to the positive-sequence parts.
                return (UcosPOS * IcosPOS + UsinPOS * IsinPOS) * 3 / 2;
            });
        }
    }

    /// <summary>
    /// 单周期零序有功
    /// </summary>
    public class P_FULL_ZERO : Function
    {
        public P_FULL_ZERO()
        {
            this.OrderNo = 5;
            this.Name = "P_FULL_ZERO";
            this.InterfaceDesc = "P_FULL_ZERO(U1,U2,U3,I1,I2,I3,REF,ACR)";
            this.Description = "计算单周期的基波零序有功功率";
            this.Category = "POWER Full";
            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(this.Name, (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) =>
            {
                PowerCalcResult pr;
                PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out pr);

                // Zero-sequence parts are the plain average: phase parts 90, 90, 90 give 90, while
                // parts summing to 0 give 0.
                double UcosZero = (pr.Uacos + pr.Ubcos + pr.Uccos) / 3.0;
                double UsinZero = (pr.Uasin + pr.Ubsin + pr.Ucsin) / 3.0;

                double IcosZero = (pr.Iacos + pr.Ibcos + pr.Iccos) / 3.0;
                double IsinZero = (pr.Iasin + pr.Ibsin + pr.Icsin) / 3.0;

                // Same 3/2 scaling as the other active-power functions.
                return (UcosZero * IcosZero + UsinZero * IsinZero) * 3 / 2;
            });
        }
    }

    /// <summary>
    /// 单周期负序无功
    /// </summary>
    public class Q_FULL_NEG : Function
    {
        public Q_FULL_NEG()
        {
            this.OrderNo = 7;
            this.Name = "Q_FULL_NEG";
            this.InterfaceDesc = "Q_FULL_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
            this.Description = "计算单周期的基波负序无功功率";
            this.Category = "POWER Full";
            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(this.Name, (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) =>
            {
                PowerCalcResult pr;
                PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out pr);

                double UcosNEG = (2.0 * pr.Uacos - pr.Ubcos - pr.Uccos - PowerCalculator.SQRT3 * (pr.Ubsin - pr.Ucsin)) / 6.0;
                double UsinNEG = (2.0 * pr.Uasin - pr.Ubsin - pr.Ucsin - PowerCalculator.SQRT3 * (pr.Uccos - pr.Ubcos)) / 6.0;

                double IcosNEG = (2.0 * pr.Iacos - pr.Ibcos - pr.Iccos - PowerCalculator.SQRT3 * (pr.Ibsin - pr.Icsin)) / 6.0;
                double IsinNEG = (2.0 * pr.Iasin - pr.Ibsin - pr.Icsin - PowerCalculator.SQRT3 * (pr.Iccos - pr.Ibcos)) / 6.0;

                // Cross product times 3/2: voltage (100, 0) with current (0, 10) gives 1500, and
                // with current (10, 0) gives 0.
                return (UcosNEG * IsinNEG - UsinNEG * IcosNEG) * 3 / 2;
            });
        }
    }

    /// <summary>
    /// 单周期正序无功
    /// </summary>
    public class Q_FULL_POS : Function
    {
        public Q_FULL_POS()
        {
            this.OrderNo = 6;
            this.Name = "Q_FULL_POS";
            this.InterfaceDesc = "Q_FULL_POS(U1,U2,U3,I1,I2,I3,REF,ACR)";
            this.Description = "计算单周期的基波正序无功功率";
            this.Category = "POWER Full";
            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(this.Name, (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) =>
            {
                PowerCalcResult pr;
                PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out pr);

                double UcosPOS = (2.0 * (pr.Uacos) - pr.Ubcos - pr.Uccos - PowerCalculator.SQRT3 * (pr.Ucsin - pr.Ubsin)) / 6.0;
                double UsinPOS = (2.0 * pr.Uasin - pr.Ubsin - pr.Ucsin - PowerCalculator.SQRT3 * (pr.Ubcos - pr.Uccos)) / 6.0;

                double IcosPOS = (2.0 * pr.Iacos - pr.Ibcos - pr.Iccos - PowerCalculator.SQRT3 * (pr.Icsin - pr.Ibsin)) / 6.0;
                double IsinPOS = (2.0 * pr.Iasin - pr.Ibsin - pr.Icsin - PowerCalculator.SQRT3 * (pr.Ibcos - pr.Iccos)) / 6.0;

                // Same cross-product form as Q_FULL_NEG, applied to the positive-sequence parts.
                return (UcosPOS * IsinPOS - UsinPOS * IcosPOS) * 3 / 2;
            });
        }
    }

    /// <summary>
    /// 单周期零序无功
    /// </summary>
    public class Q_FULL_ZERO : Function
    {
        public Q_FULL_ZERO()
        {
            this.OrderNo = 8;
            this.Name = "Q_FULL_ZERO";
            this.InterfaceDesc = "Q_FULL_ZERO(U1,U2,U3,I1,I2,I3,REF,ACR)";
            this.Description = "计算单周期的基波零序无功功率";
            this.Category = "POWER Full";
            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(this.Name, (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) =>
            {
                PowerCalcResult pr;
                PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out pr);

                double UcosZero = (pr.Uacos + pr.Ubcos + pr.Uccos) / 3.0;
                double UsinZero = (pr.Uasin + pr.Ubsin + pr.Ucsin) / 3.0;

                double IcosZero = (pr.Iacos + pr.Ibcos + pr.Iccos) / 3.0;
                double IsinZero = (pr.Iasin + pr.Ibsin + pr.Icsin) / 3.0;

                // Same cross-product form, applied to the zero-sequence averages.
                return (UcosZero * IsinZero - UsinZero * IcosZero) * 3 / 2;
            });
        }
    }

    /// <summary>
    /// 计算单周期电压
    /// </summary>
    public class U_FULL : Function
    {
        /// <summary>
        /// Uses Make1PhaseVariable for the four-argument form.
        /// </summary>
        public U_FULL()
        {
            this.OrderNo = 30;
            this.Name = "U_FULL";
            this.InterfaceDesc = "U_FULL(U1,I1,REF,ACR)";
            this.Description = "计算单周期的单项基波电压";
            this.Category = "POWER Full";
            PowerCalculator.Make1PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(this.Name, (double U1, double I1, double REF, double ACR) =>
            {
                PowerCalcResult pr;
                // -1 fills the b and c inputs; only the a-phase voltage parts are read afterwards.
                PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, true, out pr);

                // Parts (100, 0) give sqrt(5000) ≈ 70.71, which is the magnitude divided by √2.
                double UU = (pr.Uacos * pr.Uacos + pr.Uasin * pr.Uasin) / 2.0;
                return System.Math.Sqrt(UU);
            });
        }
    }

    /// <summary>
    /// 单周期负序电压
    /// </summary>
    public class U_FULL_NEG : Function
    {
        public U_FULL_NEG()
        {
            this.OrderNo = 1;
            this.Name = "U_FULL_NEG";
            this.InterfaceDesc = "U_FULL_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
            this.Description = "计算单周期的基波负序电压";
            this.Category = "POWER Full";
            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(this.Name, (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) =>
            {
                PowerCalcResult pr;
                PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out pr);

                // Same negative-sequence parts as P_FULL_NEG.
                double UcosNEG = (2.0 * pr.Uacos - pr.Ubcos - pr.Uccos - PowerCalculator.SQRT3 * (pr.Ubsin - pr.Ucsin)) / 6.0;
                double UsinNEG = (2.0 * pr.Uasin - pr.Ubsin - pr.Ucsin - PowerCalculator.SQRT3 * (pr.Uccos - pr.Ubcos)) / 6.0;

                // The 3/2 goes inside the root: a sequence magnitude of 100 gives sqrt(15000) ≈
                // 122.47.
                double UU = UcosNEG * UcosNEG + UsinNEG * UsinNEG;
                return System.Math.Sqrt(UU * 3 / 2);
            });
        }
    }

    /// <summary>
    /// 单周期正序电压
    /// </summary>
    public class U_FULL_POS : Function
    {
        public U_FULL_POS()
        {
            this.OrderNo = 0;
            this.Name = "U_FULL_POS";
            this.InterfaceDesc = "U_FULL_POS(U1,U2,U3,I1,I2,I3,REF,ACR)";
            this.Description = "计算单周期的基波正序电压";
            this.Category = "POWER Full";
            PowerCalculator.Make3PhaseVariable(this.Variables);
        }

        public override void RegisteFunction()
        {
            Context.Calculator.AddFunction(this.Name, (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) =>
            {
                PowerCalcResult pr;
                PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out pr);

                // Same positive-sequence parts as P_FULL_POS.
                double UcosPOS = (2.0 * (pr.Uacos) - pr.Ubcos - pr.Uccos - PowerCalculator.SQRT3 * (pr.Ucsin - pr.Ubsin)) / 6.0;
                double UsinPOS = (2.0 * pr.Uasin - pr.Ubsin - pr.Ucsin - PowerCalculator.SQRT3 * (pr.Ubcos - pr.Uccos)) / 6.0;

                // Same scaling as U_FULL_NEG, applied to the positive-sequence parts.
                double UU = UcosPOS * UcosPOS + UsinPOS * UsinPOS;
                return System.Math.Sqrt(UU * 3 / 2);
            });
        }
    }
}

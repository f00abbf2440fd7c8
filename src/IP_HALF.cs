/*
 * Registers IP_HALF, which returns the part of one phase's fundamental current that lies along its
 * voltage. It reads only the a-phase cos and sin fields from a half-period Calc3PhaseVector run.
 */
namespace MelviRix.Math
{
	public class IP_HALF : Function
	{
		public IP_HALF()
		{
			OrderNo = 33;
			Name = "IP_HALF";
			InterfaceDesc = "IP_HALF(U1,I1,REF,ACR)";
			Description = "计算半周期的单项基波有功电流";
			Category = "POWER Half";

			PowerCalculator.Make1PhaseVariable(Variables);
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("IP_HALF", (double U1, double I1, double REF, double ACR) => {
				PowerCalcResult r;
				// The -1 values fill the b and c channel arguments, and no b or c fields are read
				// afterwards.
				PowerCalculator.Instance.Calc3PhaseVector(U1, -1, -1, I1, -1, -1, REF, ACR, false, out r);
				// Active power of the one phase, scaled by 1/2 as in IP_FULL.
				double p = (r.Uacos * r.Iacos + r.Uasin * r.Iasin) / 2;
				double u = System.Math.Sqrt((r.Uacos * r.Uacos + r.Uasin * r.Uasin) / 2);
				// The in-phase power over the RMS voltage gives the current. For example, U (10,0)
				// and I (4,3) give p 20, u 7.07 and a result of 2.83, which is 4/√2.
				return p / u;
			}
			);
		}
	}
}

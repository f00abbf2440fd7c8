/*
 * Registers S_FULL_NEG. It derives negative-sequence voltage and current parts from a full-period
 * Calc3PhaseVector run and returns the magnitude of their active and reactive products.
 */
namespace MelviRix.Math
{
	public class S_FULL_NEG : Function
	{
		public S_FULL_NEG() 
		{
			this.OrderNo = 19;
			this.Name = "S_FULL_NEG";
			this.InterfaceDesc = "S_FULL_NEG(U1,U2,U3,I1,I2,I3,REF,ACR)";
			this.Description = "计算单周期的基波负序视在功率";
			this.Category = "POWER Full";

			PowerCalculator.Make3PhaseVariable(this.Variables);
		}

		public override void RegisteFunction()
		{
			//增加计算函数
			Context.Calculator.AddFunction("S_FULL_NEG", (double U1, double U2, double U3, double I1, double I2, double I3, double REF, double ACR) => {
				PowerCalcResult r;
				PowerCalculator.Instance.Calc3PhaseVector(U1, U2, U3, I1, I2, I3, REF, ACR, true, out r);
				// The √3 term is written as minus a reversed difference, which is algebraically
				// the same plus-√3 form used by IP_HALF_NEG.
				var neg_Ucos = (2 * r.Uacos - r.Ubcos - r.Uccos - PowerCalculator.SQRT3 * (r.Ubsin - r.Ucsin)) / 6;
				var neg_Usin = (2 * r.Uasin - r.Ubsin - r.Ucsin - PowerCalculator.SQRT3 * (r.Uccos - r.Ubcos)) / 6;
				var neg_Icos = (2 * r.Iacos - r.Ibcos - r.Iccos - PowerCalculator.SQRT3 * (r.Ibsin - r.Icsin)) / 6;
				var neg_Isin = (2 * r.Iasin - r.Ibsin - r.Icsin - PowerCalculator.SQRT3 * (r.Iccos - r.Ibcos)) / 6;
				var neg_p = (neg_Ucos * neg_Icos + neg_Usin * neg_Isin) * 3 / 2;
				var neg_q = (neg_Ucos * neg_Isin - neg_Usin * neg_Icos) * 3 / 2;
				// The result is never negative. With parts U (3.33,0) and I (1.33,0), p is 6.67, q
				// is 0, and the result is 6.67.
				return System.Math.Sqrt(neg_p * neg_p + neg_q * neg_q);
			});
		}
	}
}

/*
 * Computes a remainder from two numeric arguments as number minus divisor times WJu.m of their
 * quotient. A failed conversion of either argument returns WJR.F.
 */
namespace rxo220u
{
	internal sealed class WdM : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			double[] number, divisor;
			object result;
			number = new double[] { 0 };
			divisor = new double[] { 0 };
			bool ok = WJO.n(args[0], number, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			ok = WJO.n(args[1], divisor, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			// A zero divisor returns WJR.X here, before the division inside the formula can run.
			ok = !(divisor[0] == 0);
			if (!ok)
			{
				result = WJR.X;
				return result;
			}
			result = number[0] - divisor[0] * WJu.m(number[0] / divisor[0]);
			return result;
		}

		public override int Py()
		{
			int count = 2;
			return count;
		}

		public override int Pa()
		{
			int count = 2;
			return count;
		}

		public override string PD()
		{
			string name = "MOD";
			return name;
		}
	}
}

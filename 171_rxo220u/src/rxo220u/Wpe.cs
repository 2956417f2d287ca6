/*
 * Computes the inverse hyperbolic cosine as ln(x + sqrt(x² − 1)). Input below 1 returns WJR.w,
 * since the square root would be of a negative number. Example: 1 gives ln 1 = 0.
 */
using System;

namespace rxo220u
{
	internal sealed class Wpe : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			double[] number;
			object result;
			number = new double[] { 0 };
			bool ok = WJO.n(args[0], number, flag);
			if (!ok)
			{
				result = WJR.F;
			}
			else
			{
				ok = !(number[0] < 1);
				if (!ok)
				{
					result = WJR.w;
					return result;
				}
				result = WJO.j(System.Math.Log(number[0] + System.Math.Sqrt(number[0] * number[0] - 1)));
			}
			return result;
		}

		public override int Py()
		{
			int count = 1;
			return count;
		}

		public override int Pa()
		{
			int count = 1;
			return count;
		}

		public override string PD()
		{
			string name = "ACOSH";
			return name;
		}
	}
}

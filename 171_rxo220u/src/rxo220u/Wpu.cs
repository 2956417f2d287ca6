/*
 * Computes the inverse hyperbolic tangent as half of ln((1 + x)/(1 − x)). Only the open interval
 * from −1 to 1 is accepted. Example: 0 gives ln 1 / 2 = 0.
 */
using System;

namespace rxo220u
{
	internal sealed class Wpu : WAX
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
				// At −1 the log argument becomes 0, and at 1 the denominator becomes 0, so both
				// endpoints return WJR.w.
				ok = !(number[0] <= -1) && !(number[0] >= 1);
				if (!ok)
				{
					result = WJR.w;
					return result;
				}
				result = WJO.j(System.Math.Log((1 + number[0]) / (1 - number[0])) / 2);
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
			string name = "ATANH";
			return name;
		}
	}
}

/*
 * Computes the arcsine, in radians, of one numeric argument through Math.Asin. Values outside −1
 * to 1 return WJR.w, and a failed conversion returns WJR.F.
 */
using System;

namespace rxo220u
{
	internal sealed class WpR : WAX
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
				ok = !(number[0] < -1) && !(number[0] > 1);
				if (!ok)
				{
					result = WJR.w;
					return result;
				}
				result = WJO.j(System.Math.Asin(number[0]));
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
			string name = "ASIN";
			return name;
		}
	}
}

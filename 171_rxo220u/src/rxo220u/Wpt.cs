/*
 * Computes the absolute value of one numeric argument through Math.Abs and WJO.j. A failed
 * conversion returns WJR.F.
 */
using System;

namespace rxo220u
{
	internal sealed class Wpt : WAX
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
				result = WJO.j(System.Math.Abs(number[0]));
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
			string name = "ABS";
			return name;
		}
	}
}

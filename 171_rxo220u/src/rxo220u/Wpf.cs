/*
 * Computes the inverse hyperbolic sine as ln(x + sqrt(x² + 1)), which needs no range check.
 * Example: 0 gives ln 1 = 0. A failed conversion returns WJR.F.
 */
using System;

namespace rxo220u
{
	internal sealed class Wpf : WAX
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
				result = WJO.j(System.Math.Log(number[0] + System.Math.Sqrt(number[0] * number[0] + 1)));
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
			string name = "ASINH";
			return name;
		}
	}
}

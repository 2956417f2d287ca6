/*
 * Computes a logarithm of one number in an optional base. The base defaults to 10 when only one
 * argument is supplied, which matches Py and Pa returning 2 and 1. Non-positive number or base
 * returns WJR.w, and base 1 returns WJR.X.
 */
using System;

namespace rxo220u
{
	internal sealed class Wdh : WAX
	{
		public override bool tt(int index)
		{
			bool accepted = index == 1;
			return accepted;
		}

		public override object ov(object[] args, bool flag)
		{
			double[] number, logBase;
			object result;
			number = new double[] { 0 };
			logBase = new double[] { 0 };
			logBase[0] = 10;
			bool ok = WJO.n(args[0], number, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			if (args.Length > 1)
			{
				ok = WJO.n(args[1], logBase, flag);
				if (!ok)
				{
					result = WJR.F;
					return result;
				}
			}
			ok = !(number[0] <= 0) && !(logBase[0] <= 0);
			if (!ok)
			{
				result = WJR.w;
				return result;
			}
			// Base 1 is checked after the sign test because log base 1 would divide by ln 1, which
			// is 0.
			ok = !(logBase[0] == 1);
			if (!ok)
			{
				result = WJR.X;
				return result;
			}
			result = WJO.j(System.Math.Log(number[0], logBase[0]));
			return result;
		}

		public override int Py()
		{
			int count = 2;
			return count;
		}

		public override int Pa()
		{
			int count = 1;
			return count;
		}

		public override string PD()
		{
			string name = "LOG";
			return name;
		}
	}
}

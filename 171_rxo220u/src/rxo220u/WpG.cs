using System;

namespace rxo220u
{
	internal sealed class WpG : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			double[] first, second;
			object result;
			first = new double[] { 0 };
			second = new double[] { 0 };
			bool ok = WJO.n(args[0], first, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			ok = WJO.n(args[1], second, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			// When both coordinates are zero, the angle is undefined and WJR.X is returned.
			ok = first[0] != 0 || second[0] != 0;
			if (!ok)
			{
				result = WJR.X;
				return result;
			}
			// The first argument is passed to Atan2 as its x parameter and the second as its y
			// parameter.
			result = WJO.j(System.Math.Atan2(second[0], first[0]));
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
			string name = "ATAN2";
			return name;
		}
	}
}

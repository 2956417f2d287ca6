/*
 * Rounds a number by a significance as WJu.R of number/significance times significance, passed
 * through WJO.j. A failed conversion returns WJR.F.
 */
namespace rxo220u
{
	internal sealed class WpZ : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			double[] number, significance;
			object result;
			number = new double[] { 0 };
			significance = new double[] { 0 };
			bool ok = WJO.n(args[0], number, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			ok = WJO.n(args[1], significance, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			// A negative number with a positive significance, or a positive number with a negative
			// significance, returns WJR.w. Zero and same-sign pairs pass.
			ok = (!(number[0] < 0) || !(significance[0] > 0)) && (!(significance[0] < 0) || !(number[0] > 0));
			if (!ok)
			{
				result = WJR.w;
				return result;
			}
			result = WJO.j(WJu.R(number[0] / significance[0]) * significance[0]);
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
			string name = "CEILING";
			return name;
		}
	}
}

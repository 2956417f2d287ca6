/*
 * Rounds a number by a significance as WJu.m of number/significance times significance. A failed
 * conversion returns WJR.F. When either value is zero the result is a plain 0.
 */
namespace rxo220u
{
	internal sealed class Wdd : WAX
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
			ok = number[0] != 0 && significance[0] != 0;
			if (!ok)
			{
				result = 0;
				return result;
			}
			// Rejects a negative number with a positive significance, and a positive number with a
			// negative significance, by returning WJR.w. Pairs with the same sign pass.
			ok = (!(number[0] < 0) || !(significance[0] > 0)) && (!(significance[0] < 0) || !(number[0] > 0));
			if (!ok)
			{
				result = WJR.w;
				return result;
			}
			result = WJu.m(number[0] / significance[0]) * significance[0];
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
			string name = "FLOOR";
			return name;
		}
	}
}

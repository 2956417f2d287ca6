/*
 * Computes the factorial of one integer argument, which WJO.V converts from args[0]. It multiplies
 * 1 through n into a double. Only 0 to 170 are accepted, and any other value returns WJR.w.
 */
namespace rxo220u
{
	internal sealed class WdB : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			int[] number;
			double product;
			int i;
			object result;
			number = new int[] { 0 };
			product = 1;
			bool ok = WJO.V(args[0], number, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			// 170 is the largest n whose factorial fits in a double, since 171! is above
			// double.MaxValue. For 0 the loop never runs and the product stays 1.
			ok = number[0] >= 0 && !(number[0] > 170);
			if (!ok)
			{
				result = WJR.w;
				return result;
			}
			for (i = 1; i <= number[0]; i++)
			{
				product *= i;
			}
			result = WJO.j(product);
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
			string name = "FACT";
			return name;
		}
	}
}

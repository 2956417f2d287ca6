/*
 * Computes the double factorial of one integer argument, accepted only from 0 to 300. Values
 * outside that range return WJR.w.
 */
namespace rxo220u
{
	internal sealed class Wdp : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			int[] number;
			int value;
			double product;
			int i;
			object result;
			number = new int[] { 0 };
			bool ok = WJO.V(args[0], number, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			value = number[0];
			product = 1;
			ok = value >= 0 && !(value > 300);
			if (!ok)
			{
				result = WJR.w;
				return result;
			}
			// Multiplies n, n−2, n−4 and so on while above 1. Example: 7 gives 7*5*3=105. For 0
			// and 1 the loop never runs and the product stays 1.
			for (i = value; i > 1; i -= 2)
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
			string name = "FACTDOUBLE";
			return name;
		}
	}
}

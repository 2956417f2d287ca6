/*
 * Computes the number of ways to choose k items from n, both converted by WJO.n. A failed
 * conversion returns WJR.F. Negative n, negative k, or k greater than n returns WJR.w.
 */
using System;

namespace rxo220u
{
	internal sealed class WdY : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			double[] total, chosen;
			double combinations, i;
			object result;
			total = new double[] { 0 };
			chosen = new double[] { 0 };
			combinations = 1;
			bool ok = WJO.n(args[0], total, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			ok = WJO.n(args[1], chosen, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			ok = !(total[0] < 0) && !(chosen[0] < 0) && !(total[0] < chosen[0]);
			if (!ok)
			{
				result = WJR.w;
				return result;
			}
			// C(n,k) equals C(n,n−k), so the smaller one keeps the loop short. Example: n=5, k=3
			// becomes k=2. Then i=1 gives 5/1=5, and i=2 gives 5*4/2=10.
			chosen[0] = System.Math.Min(total[0] - chosen[0], chosen[0]);
			for (i = 1; i <= chosen[0]; i++)
			{
				combinations *= total[0] - i + 1;
				combinations /= i;
			}
			result = WJO.j(combinations);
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
			string name = "COMBIN";
			return name;
		}
	}
}

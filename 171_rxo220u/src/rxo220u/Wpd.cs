/*
 * Returns the Second property of a date converted from args[0], a value from 0 to 59. A failed
 * conversion returns WJR.F.
 */
using System;

namespace rxo220u
{
	internal sealed class Wpd : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			DateTime[] dates;
			object result;
			dates = new DateTime[] { default(DateTime) };
			if (!WJO.m(args[0], dates, flag, true))
			{
				result = WJR.F;
			}
			else
			{
				result = dates[0].Second;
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
			string name = "Second";
			return name;
		}
	}
}

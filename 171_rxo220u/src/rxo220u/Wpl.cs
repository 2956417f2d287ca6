/*
 * Shifts a date converted from args[0] by a month count converted from args[1]. It loads the date
 * into WJG.W with U, applies i(months) and returns R(). A failed conversion returns WJR.F.
 */
using System;

namespace rxo220u
{
	internal sealed class Wpl : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			DateTime[] dates;
			int[] months;
			object result;
			dates = new DateTime[] { default(DateTime) };
			bool ok = WJO.m(args[0], dates, flag, true);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			months = new int[] { 0 };
			ok = WJO.V(args[1], months, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			WJG.W.U(dates[0]);
			WJG.W.i(months[0]);
			result = WJG.W.R();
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
			string name = "EDATE";
			return name;
		}
	}
}

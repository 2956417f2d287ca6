/*
 * Loads a converted date into WJG.W with U and applies the month count with i. It then calls l
 * with Y() minus q() and returns R().
 */
using System;

namespace rxo220u
{
	internal sealed class WpQ : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			DateTime[] dates;
			int[] months;
			WJG calendar;
			object result;
			dates = new DateTime[] { default(DateTime) };
			bool ok = WJO.m(args[0], dates, flag, true);
			if (!ok)
			{
				// A date that WJO.m rejects returns WJR.w here, while a month count WJO.V rejects
				// returns WJR.F.
				result = WJR.w;
				return result;
			}
			months = new int[] { 0 };
			ok = WJO.V(args[1], months, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			calendar = WJG.W;
			calendar.U(dates[0]);
			calendar.i(months[0]);
			calendar.l(calendar.Y() - calendar.q());
			result = calendar.R();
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
			string name = "EOMONTH";
			return name;
		}
	}
}

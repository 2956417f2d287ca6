using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for DateNameFunction.
	/// </summary>
	internal class DateNameFunction : ud
	{
		private static BBv partList;

		static DateNameFunction()
		{
			partList = new BBv();
			partList.T("year", 0);
			partList.T("yy", 0);
			partList.T("yyyy", 0);
			partList.T("quarter", 1);
			partList.T("qq", 1);
			partList.T("q", 1);
			partList.T("month", 2);
			partList.T("mm", 2);
			partList.T("m", 2);
			partList.T("dayofyear", 3);
			partList.T("dy", 3);
			partList.T("y", 3);
			partList.T("day", 4);
			partList.T("dd", 4);
			partList.T("d", 4);
			partList.T("week", 5);
			partList.T("wk", 5);
			partList.T("ww", 5);
			partList.T("weekday", 6);
			partList.T("dw", 6);
			partList.T("hour", 7);
			partList.T("hh", 7);
			partList.T("minute", 8);
			partList.T("mi", 8);
			partList.T("n", 8);
			partList.T("second", 9);
			partList.T("ss", 9);
			partList.T("s", 9);
			partList.T("millisecond", 10);
			partList.T("ms", 10);
			partList.T("microsecond", 11);
			partList.T("mcs", 11);
			partList.T("nanosecond", 12);
			partList.T("ns", 12);
			partList.T("tzoffset", 13);
			partList.T("tz", 13);
		}

		public DateNameFunction()
			: base("DATENAME", 16, 2, 2)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);
			if (U(args[0]) || ud.E.ln(args[0], null).Length <= 0)
			{
				throw ABB.w("Function", ABB.D("The date part cannot be null.", new object[0]), new object[0]);
			}

			if (U(args[1]))
			{
				return null;
			}

			String dtStr = ud.E.ln(args[1], null);
			fT dt = ud.E.lE(dtStr, new fT());

			// Looks ugly but this is more efficient than the if-then-else
			// general coding style.
			int i = -1;
			if (partList.ContainsKey(ud.E.ln(args[0], null).ToLower()))
				i = (int)partList.x(ud.E.ln(args[0], null).ToLower());
			switch (i)
			{
				case 0:							// Year
					return "" + dt.g();
				case 1:							// quarter (1-based)
					return "" + ((dt.D() - 1) / 3 + 1);
				case 2:
					// month of year:
					// Can't use CultureInfo.DateTimeFormat.LongDateString because it contains the
					// the year, and, in some countries (e.g., China), it may be
					// encapsulated with characters. Actually, they should be in national
					// languages, but if they're shown in the client don't shown properly.
					return dt.ta("MMMM");
				case 3:							// day of year(1-based)
					return "" + dt.mp();
				case 4:							// day of month (1-based)
					return "" + dt.V();
				case 5:							// week of year (1-based)
					return new System.Globalization.GregorianCalendar().GetWeekOfYear(dt.mX(), System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday) + "";
				case 6:							// day of week
					return dt.ta("dddd");
				case 7:							// hour (0-23)
					return "" + dt.mC();
				case 8:							// minute (0-59)
					return "" + dt.mT();
				case 9:							// second (0-59)
					return "" + dt.mj();
				case 10:						// millisecond (0-999)
					return "" + dt.mE();
				case 11:						// microsecond (0-999)
					// MS SS2008 actually returns 1, because dt is DATE
					return dt.ta("");
				case 12:						// nanosecond(0-999)
					// MS SS2008 actually returns 1, because dt is DATE
					return dt.ta("");
				case 13:
					throw ABB.w("Function", ABB.D("TZoffset is not yet supported.", new object[0]), new object[0]);
				default:
					throw ABB.w("Function", ABB.D("Invalid date-part string.", new object[0]), new object[0]);
			}
		}
	}
}

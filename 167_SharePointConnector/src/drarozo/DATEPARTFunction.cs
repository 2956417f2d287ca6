using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for DatePartFunction.
	/// </summary>
	internal class DatePartFunction : ud
	{
		private static BBv partList;

		static DatePartFunction()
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
			partList.T("iso_week", 14);
			partList.T("isowk", 14);
			partList.T("isoww", 14);
			partList.T("isoweek", 14);
			partList.T("isodow", 15);
			partList.T("isoyear", 16);
		}

		public DatePartFunction()
			: base("DATEPART", 11, 2, 3)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);
			if (U(args[0]) || ud.E.ln(args[0], null).Length <= 0)
			{
				throw ABB.w("Function", ABB.D("The date part cannot be null.", new object[0]), new object[0]);
			}

			String part = ud.E.ln(args[0], null).ToLower();

			if (U(args[1]))
			{
				return null;
			}

			fT dt;
			if (args[1] is fT)
			{
				dt = (fT)args[1];
			}
			else
			{
				String dtStr = ud.E.ln(args[1], null);
				if (lT.ks(dtStr))
					return null;
				dt = ud.E.lE(dtStr, new fT());
			}

			String dsStr = "";
			if (args.Length > 2)
				dsStr = ud.E.ln(args[2], null);

			// MS SS2000 doc: The DATEFIRST setting must be an integer from 1 through 7
			int defFirst = 7;
			bool v = false;
			try
			{
				if ((dsStr != null) && (dsStr.Length > 0))
					defFirst = Int32.Parse(dsStr);
				if ((defFirst >= 1) && (defFirst <= 7))
					v = true;
			}
			catch (Exception)
			{
				v = false;
			}

			if (!v)
				throw ABB.w("Function", ABB.D("The datefirst parameter must be an integer from 1 to 7.", new object[0]), new object[0]);

			defFirst = (defFirst % 7) + 1;	// SS2000 7 really means 1, and 1 really means 2, 2 -> 3 ... 6 -> 7

			// Looks ugly but this is more efficient than the if-then-else
			// general coding style.
			int i = -1;
			if (partList.ContainsKey(part))
				i = (int)partList.x(part);
			switch (i)
			{
				case 0:							// Year
				    return dt.g();
				case 1:							// quarter (1-based)
					return ((dt.D() - 1) / 3) + 1;
				case 2:							// month of year(1-based)
					return dt.D();
				case 3:							// day of year(1-based)
					return dt.mp();
				case 4:							// day of month (1-based)
					return dt.V();
				case 5:							// week of year (1-based)
					return System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(dt.mX(), System.Globalization.CalendarWeekRule.FirstDay, (DayOfWeek)(defFirst - 1)) + "";
				case 6:							// day of week

					// sunday is 1 in MSSS2008, so that t lines up with DOW values specified
					// get day of week: 0 - 6 with sunday = 0
					// adjust for specified "datefirst"
					int dayOfWeek = dt.B() + 1;		// adjust to 1 - 7 with sunday = 1

					if (dayOfWeek >= defFirst)
						return dayOfWeek - defFirst + 1;
					else
						return dayOfWeek - defFirst + 8;
				case 7:							// hour (0-23)
					return dt.mC();
				case 8:							// minute (0-59)
					return dt.mT();
				case 9:							// second (0-59)
					return dt.mj();
				case 10:						// millisecond (0-999)
					return dt.mE();
				case 11:						// microsecond (0-999)
					// MS SS2008 actually returns 1, because dt is DATE
					return lT.z(dt.ta(""), 0);
				case 12:						// nanosecond(0-999)
					// MS SS2008 actually returns 1, because dt is DATE
					return lT.z(dt.ta(""), 0);
				case 13:
					throw ABB.w("Function", ABB.D("TZoffset is not yet supported.", new object[0]), new object[0]);
				case 14: // isowk, isoww, isoweek, iso_week
					return dt.mm();
				case 15: // isodow
					return dt.z();
				case 16:
					return dt.U();
				default:
					throw ABB.w("Function", ABB.D("Invalid date-part string.", new object[0]), new object[0]);
			}
		}
	}
}

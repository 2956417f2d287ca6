/*
 * Handles DATEDIFF by calling F on the third argument's date with the second argument's date and a
 * code chosen from the date part. The part table matches DateAddFunction's, but here its codes
 * only index the switch, which maps them onto different F codes. Both dates fall back to new
 * fT(0L) through lE.
 */
using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for DateDiffFunction.
	/// </summary>
	internal class DateDiffFunction : ud
	{
		private static BBv partList;

		static DateDiffFunction()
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
		}

		public DateDiffFunction()
			: base("DATEDIFF", 12, 3, 3)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);
			if (U(args[1]) || U(args[2]))
			{
				return null;
			}
			else
			{
				fT d = ud.E.lE(args[1], new fT(0L));
				fT d2 = ud.E.lE(args[2], new fT(0L));

				if (U(args[0]))
				{
					throw ABB.w("Function", ABB.D("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", new object[0]), new object[] { Xa() });
				}

				// Lowercasing lets "YY" and "yy" match the same entry; an unknown name leaves i at
				// -1 and reaches the default error.
				String part = ud.E.ln(args[0], "").ToLower();

				// Looks ugly but this is more efficient than the if-then-else
				// general coding style.
				int i = -1;
				if (partList.ContainsKey(part))
					i = (int)partList.x(part);
				// Year, quarter, month, week, hour, minute, second and millisecond map to F codes
				// 8, 7, 6, 5, 1, 2, 3 and 4; dayofyear, day and weekday all share code 0.
				switch (i)
				{
					case 0:
						return d2.F(d, 8);
					case 1:
						return d2.F(d, 7);
					case 2:
						return d2.F(d, 6);
					case 3:
						return d2.F(d, 0);
					case 4:
						return d2.F(d, 0);
					case 5:
						return d2.F(d, 5);
					case 6:
						return d2.F(d, 0);
					case 7:
						return d2.F(d, 1);
					case 8:
						return d2.F(d, 2);
					case 9:
						return d2.F(d, 3);
					case 10:
						return d2.F(d, 4);
					case 11:
						// Microsecond and nanosecond names are recognized but throw.
						throw ABB.w("Function", ABB.D("Microsecond is not yet supported.", new object[0]), new object[0]);
					case 12:
						throw ABB.w("Function", ABB.D("Nanosecond is not yet supported.", new object[0]), new object[0]);
					default:
						throw ABB.w("Function", ABB.D("Invalid date part string [{0}],", new object[] { part }), new object[0]);
				}
			}
		}
	}
}

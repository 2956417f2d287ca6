/*
 * Adds a count of date parts to a date. A static table maps each part name and its short forms to
 * a code from 0 to 12, and Ha lowercases the name, looks up the code and picks an fT method by it.
 * The date is built as a new fT before any change, so the changing calls never act on args[2]
 * itself.
 */
using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for DateAddFunction.
	/// </summary>
	internal class DateAddFunction : ud
	{
		/// <summary>
		/// Shared array returned by Xu; every instance hands out this same array.
		/// </summary>
		private static int[] property = new int[] { -99, -99, 6 };

		private static BBv partList;

		static DateAddFunction()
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

		public DateAddFunction()
			: base("DATEADD", 6, 3, 3)
		{
		}

		public override int[] Xu()
		{
			return property;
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
				// The count is kept as a long; cases 0 to 8 cast it to int, which drops the high
				// bits of values beyond the int range, while cases 9 and 10 take it whole.
				long number = ud.E.lM(args[1], 0);

				fT m;
				if (args[2] is fT)
				{
					fT dt = (fT)args[2];
					m = new fT(dt.F());
				}
				else
				{
					m = ud.E.lE(args[2], new fT());
				}

				// The date part is checked only after the date is built, so any error from
				// building the date comes first.
				if (U(args[0]))
				{
					throw ABB.w("Function", ABB.D("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", new object[0]), new object[] { Xa() });
				}

				String part = ud.E.ln(args[0], "").ToLower();

				// Looks ugly but this is more efficient than the if-then-else
				// general coding style.
				int i = -1;
				if (partList.ContainsKey(part))
					i = (int)partList.x(part);
				switch (i)
				{
					case 0:
						m.L((int)number);
						break;
					case 1:
						// Quarters become months: 2 quarters gives U(6).
						m.U((int)number * 3);
						break;
					case 2:
						m.U((int)number);
						break;
					case 3:
						m.w((int)number);
						break;
					case 4:
						m.w((int)number);
						break;
					case 5:
						// Weeks are passed to w as 7 times the count, so 2 gives w(14); cases 3, 4
						// and 6 call the same w.
						m.w(7 * (int)number);
						break;
					case 6:
						m.w((int)number);
						break;
					case 7:
						m.g((int)number);
						break;
					case 8:
						m.F((int)number);
						break;
					case 9:
						m.T(number);
						break;
					case 10:
						m.x(number);
						break;
					case 11:
						throw ABB.w("Function", ABB.D("Microsecond is not yet supported.", new object[0]), new object[0]);
					case 12:
						throw ABB.w("Function", ABB.D("Nanosecond is not yet supported.", new object[0]), new object[0]);
					default:
						throw ABB.w("Function", ABB.D("Invalid date part string [{0}],", new object[] { part }), new object[0]);
				}

				return m;
			}
		}
	}
}

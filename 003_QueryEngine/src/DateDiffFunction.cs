/*
 * Implements DATEDIFF(part, start, end). The lower-cased part name is looked up in a static map of
 * names and abbreviations to codes 0 to 12. Only day, hour, minute, second and millisecond are
 * computed, by calling end.l(start, n). Every other known part raises a not-supported error, and a
 * name missing from the map raises the invalid-part error.
 */
using System;

using QueryEngine;
namespace QueryEngine
{
	internal class DateDiffFunction : FixedArityFunction
	{
		/// <summary>
		/// The field initializer runs before the static constructor body, so the map exists when
		/// the entries below are added.
		/// </summary>
		private static ColumnOptions datePartMap = new ColumnOptions();

		public DateDiffFunction() : base("DATEDIFF", 12, 3, 3)
		{
		}

		static DateDiffFunction()
		{
			DateDiffFunction.datePartMap.r("year", 0);
			DateDiffFunction.datePartMap.r("yy", 0);
			DateDiffFunction.datePartMap.r("yyyy", 0);
			DateDiffFunction.datePartMap.r("quarter", 1);
			DateDiffFunction.datePartMap.r("qq", 1);
			DateDiffFunction.datePartMap.r("q", 1);
			DateDiffFunction.datePartMap.r("month", 2);
			DateDiffFunction.datePartMap.r("mm", 2);
			DateDiffFunction.datePartMap.r("m", 2);
			DateDiffFunction.datePartMap.r("dayofyear", 3);
			DateDiffFunction.datePartMap.r("dy", 3);
			DateDiffFunction.datePartMap.r("y", 3);
			DateDiffFunction.datePartMap.r("day", 4);
			DateDiffFunction.datePartMap.r("dd", 4);
			DateDiffFunction.datePartMap.r("d", 4);
			DateDiffFunction.datePartMap.r("week", 5);
			DateDiffFunction.datePartMap.r("wk", 5);
			DateDiffFunction.datePartMap.r("ww", 5);
			DateDiffFunction.datePartMap.r("weekday", 6);
			DateDiffFunction.datePartMap.r("dw", 6);
			DateDiffFunction.datePartMap.r("hour", 7);
			DateDiffFunction.datePartMap.r("hh", 7);
			DateDiffFunction.datePartMap.r("minute", 8);
			DateDiffFunction.datePartMap.r("mi", 8);
			DateDiffFunction.datePartMap.r("n", 8);
			DateDiffFunction.datePartMap.r("second", 9);
			DateDiffFunction.datePartMap.r("ss", 9);
			DateDiffFunction.datePartMap.r("s", 9);
			DateDiffFunction.datePartMap.r("millisecond", 10);
			DateDiffFunction.datePartMap.r("ms", 10);
			DateDiffFunction.datePartMap.r("microsecond", 11);
			DateDiffFunction.datePartMap.r("mcs", 11);
			DateDiffFunction.datePartMap.r("nanosecond", 12);
			DateDiffFunction.datePartMap.r("ns", 12);
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			// Start comes from the second argument and end from the third, each read through
			// converter.k with new DateTimeValue(0L) as second argument.
			DateTimeValue start = FixedArityFunction.converter.k(parameters[1], new DateTimeValue(0L));
			DateTimeValue end = FixedArityFunction.converter.k(parameters[2], new DateTimeValue(0L));
			// The name is lower-cased before the lookup, so "HH" and "hh" both reach the hour
			// case.
			string text = FixedArityFunction.converter.h(parameters[0], "").ToLower();
			int num = -1;
			bool flag = DateDiffFunction.datePartMap.ContainsKey(text);
			if (flag)
			{
				num = (int)DateDiffFunction.datePartMap.a(text);
			}
			int num2 = num;
			// The number passed to l is local to this switch and is not the map code. Day passes
			// 0, hour 1, minute 2, second 3 and millisecond 4, so DATEDIFF('mi', s, e) calls
			// e.l(s, 2).
			switch (num2)
			{
			case 0:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Year is not yet supported.", new object[0]), new object[0]);
			case 1:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Quarter is not yet supported.", new object[0]), new object[0]);
			case 2:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Month is not yet supported.", new object[0]), new object[0]);
			case 3:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Dayofyear is not yet supported.", new object[0]), new object[0]);
			case 4:
				return end.l(start, 0);
			case 5:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Week is not yet supported.", new object[0]), new object[0]);
			case 6:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Weekday is not yet supported.", new object[0]), new object[0]);
			case 7:
				return end.l(start, 1);
			case 8:
				return end.l(start, 2);
			case 9:
				return end.l(start, 3);
			case 10:
				return end.l(start, 4);
			case 11:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Microsecond is not yet supported.", new object[0]), new object[0]);
			case 12:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Nanosecond is not yet supported.", new object[0]), new object[0]);
			default:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Invalid date part string [{0}],", new object[]
				{
					text
				}), new object[0]);
			}
		}
	}
}

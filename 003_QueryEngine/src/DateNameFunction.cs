/*
 * Implements DATENAME(part, date). The part name is required and is matched in lower case against
 * a static map of names and abbreviations to codes 0 to 13, and the matching case returns a string
 * built from the date. Numeric parts become text by appending "". The month, weekday and
 * sub-millisecond parts go through Af with a format pattern.
 */
using System;
using System.Globalization;

using QueryEngine;
namespace QueryEngine
{
	internal class DateNameFunction : FixedArityFunction
	{
		private static ColumnOptions datePartMap;

		public DateNameFunction() : base("DATENAME", 16, 2, 2)
		{
		}

		static DateNameFunction()
		{
			DateNameFunction.datePartMap = new ColumnOptions();
			DateNameFunction.datePartMap.r("year", 0);
			DateNameFunction.datePartMap.r("yy", 0);
			DateNameFunction.datePartMap.r("yyyy", 0);
			DateNameFunction.datePartMap.r("quarter", 1);
			DateNameFunction.datePartMap.r("qq", 1);
			DateNameFunction.datePartMap.r("q", 1);
			DateNameFunction.datePartMap.r("month", 2);
			DateNameFunction.datePartMap.r("mm", 2);
			DateNameFunction.datePartMap.r("m", 2);
			DateNameFunction.datePartMap.r("dayofyear", 3);
			DateNameFunction.datePartMap.r("dy", 3);
			DateNameFunction.datePartMap.r("y", 3);
			DateNameFunction.datePartMap.r("day", 4);
			DateNameFunction.datePartMap.r("dd", 4);
			DateNameFunction.datePartMap.r("d", 4);
			DateNameFunction.datePartMap.r("week", 5);
			DateNameFunction.datePartMap.r("wk", 5);
			DateNameFunction.datePartMap.r("ww", 5);
			DateNameFunction.datePartMap.r("weekday", 6);
			DateNameFunction.datePartMap.r("dw", 6);
			DateNameFunction.datePartMap.r("hour", 7);
			DateNameFunction.datePartMap.r("hh", 7);
			DateNameFunction.datePartMap.r("minute", 8);
			DateNameFunction.datePartMap.r("mi", 8);
			DateNameFunction.datePartMap.r("n", 8);
			DateNameFunction.datePartMap.r("second", 9);
			DateNameFunction.datePartMap.r("ss", 9);
			DateNameFunction.datePartMap.r("s", 9);
			DateNameFunction.datePartMap.r("millisecond", 10);
			DateNameFunction.datePartMap.r("ms", 10);
			DateNameFunction.datePartMap.r("microsecond", 11);
			DateNameFunction.datePartMap.r("mcs", 11);
			DateNameFunction.datePartMap.r("nanosecond", 12);
			DateNameFunction.datePartMap.r("ns", 12);
			DateNameFunction.datePartMap.r("tzoffset", 13);
			DateNameFunction.datePartMap.r("tz", 13);
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			// A null or empty part text raises an error before the date is read.
			bool flag = parameters[0] == null || FixedArityFunction.converter.h(parameters[0], null).Length <= 0;
			if (flag)
			{
				throw ErrorFactory3.w("Function", ErrorFactory3.a("The date part cannot be null.", new object[0]), new object[0]);
			}
			// The date argument is turned into text first, and that text is passed to converter.k
			// with a new DateTimeValue as second argument.
			string datestr = FixedArityFunction.converter.h(parameters[1], null);
			DateTimeValue date = FixedArityFunction.converter.k(datestr, new DateTimeValue());
			int num = -1;
			bool flag2 = DateNameFunction.datePartMap.ContainsKey(FixedArityFunction.converter.h(parameters[0], null).ToLower());
			if (flag2)
			{
				num = (int)DateNameFunction.datePartMap.a(FixedArityFunction.converter.h(parameters[0], null).ToLower());
			}
			int num2 = num;
			switch (num2)
			{
			case 0:
				return date.l() + "";
			case 1:
				// The quarter comes from C() by integer division, so 11 gives (11 - 1) / 3 + 1 = 4
				// and 3 gives 1.
				return (date.C() - 1) / 3 + 1 + "";
			case 2:
				// "MMMM" here and "dddd" below are the .NET custom patterns for the full month
				// name and the full weekday name.
				return date.Af("MMMM");
			case 3:
				return date.T() + "";
			case 4:
				return date.f() + "";
			case 5:
				// A new GregorianCalendar with the FirstDay rule counts the week holding the first
				// day of the year as week 1 and starts each later week on a Sunday. This holds
				// whatever the current culture's calendar is.
				return new GregorianCalendar().GetWeekOfYear(date.Wr(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday) + "";
			case 6:
				return date.Af("dddd");
			case 7:
				return date.s() + "";
			case 8:
				return date.B() + "";
			case 9:
				return date.M() + "";
			case 10:
				return date.Z() + "";
			case 11:
				// Microsecond and nanosecond both pass an empty pattern to Af.
				return date.Af("");
			case 12:
				return date.Af("");
			case 13:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("TZoffset is not yet supported.", new object[0]), new object[0]);
			default:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Invalid date-part string.", new object[0]), new object[0]);
			}
		}
	}
}

/*
 * Implements DATEPART(part, date[, datefirst]) and returns as a string the number for one date
 * part. The lower-cased part name is matched against a static map of names and abbreviations to
 * codes 0 to 14. An optional third argument sets the first day of the week and defaults to 7. It
 * is checked before the part is looked up, so a bad value fails even for parts that ignore it.
 */
using System;
using System.Globalization;

using QueryEngine;
namespace QueryEngine
{
	internal class DatePartFunction : FixedArityFunction
	{
		/// <summary>
		/// Created by the field initializer, which runs before the static constructor adds the
		/// entries.
		/// </summary>
		private static ColumnOptions datePartMap = new ColumnOptions();

		public DatePartFunction() : base("DATEPART", 16, 2, 3)
		{
		}

		static DatePartFunction()
		{
			DatePartFunction.datePartMap.r("year", 0);
			DatePartFunction.datePartMap.r("yy", 0);
			DatePartFunction.datePartMap.r("yyyy", 0);
			DatePartFunction.datePartMap.r("quarter", 1);
			DatePartFunction.datePartMap.r("qq", 1);
			DatePartFunction.datePartMap.r("q", 1);
			DatePartFunction.datePartMap.r("month", 2);
			DatePartFunction.datePartMap.r("mm", 2);
			DatePartFunction.datePartMap.r("m", 2);
			DatePartFunction.datePartMap.r("dayofyear", 3);
			DatePartFunction.datePartMap.r("dy", 3);
			DatePartFunction.datePartMap.r("y", 3);
			DatePartFunction.datePartMap.r("day", 4);
			DatePartFunction.datePartMap.r("dd", 4);
			DatePartFunction.datePartMap.r("d", 4);
			DatePartFunction.datePartMap.r("week", 5);
			DatePartFunction.datePartMap.r("wk", 5);
			DatePartFunction.datePartMap.r("ww", 5);
			DatePartFunction.datePartMap.r("weekday", 6);
			DatePartFunction.datePartMap.r("dw", 6);
			DatePartFunction.datePartMap.r("hour", 7);
			DatePartFunction.datePartMap.r("hh", 7);
			DatePartFunction.datePartMap.r("minute", 8);
			DatePartFunction.datePartMap.r("mi", 8);
			DatePartFunction.datePartMap.r("n", 8);
			DatePartFunction.datePartMap.r("second", 9);
			DatePartFunction.datePartMap.r("ss", 9);
			DatePartFunction.datePartMap.r("s", 9);
			DatePartFunction.datePartMap.r("millisecond", 10);
			DatePartFunction.datePartMap.r("ms", 10);
			DatePartFunction.datePartMap.r("microsecond", 11);
			DatePartFunction.datePartMap.r("mcs", 11);
			DatePartFunction.datePartMap.r("nanosecond", 12);
			DatePartFunction.datePartMap.r("ns", 12);
			DatePartFunction.datePartMap.r("tzoffset", 13);
			DatePartFunction.datePartMap.r("tz", 13);
			DatePartFunction.datePartMap.r("iso_week", 14);
			DatePartFunction.datePartMap.r("isowk", 14);
			DatePartFunction.datePartMap.r("isoww", 14);
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			bool flag = parameters[0] == null || FixedArityFunction.converter.h(parameters[0], null).Length <= 0;
			if (flag)
			{
				throw ErrorFactory3.w("Function", ErrorFactory3.a("The date part cannot be null.", new object[0]), new object[0]);
			}
			string datestr = FixedArityFunction.converter.h(parameters[1], null);
			string text = "";
			string text2 = FixedArityFunction.converter.h(parameters[0], null).ToLower();
			bool flag2 = parameters.Length > 2;
			if (flag2)
			{
				text = FixedArityFunction.converter.h(parameters[2], null);
			}
			DateTimeValue date = FixedArityFunction.converter.k(datestr, new DateTimeValue());
			int num = 7;
			bool flag3 = false;
			try
			{
				// An empty or absent text keeps the default 7. int.Parse accepts surrounding
				// spaces but rejects "1.5" or "abc", and its exception is caught and turned into
				// the range error.
				bool flag4 = text != null && text.Length > 0;
				if (flag4)
				{
					num = int.Parse(text);
				}
				bool flag5 = num < 1 || num > 7;
				if (flag5)
				{
					flag3 = true;
				}
			}
			catch (Exception)
			{
				flag3 = true;
			}
			bool flag7 = flag3;
			if (flag7)
			{
				throw ErrorFactory3.w("Function", ErrorFactory3.a("The datefirst parameter must be an integer from 1 to 7.", new object[0]), new object[0]);
			}
			// Maps 1 to 6 onto 2 to 7 and maps 7 onto 1. So num - 1, read as a DayOfWeek, is
			// Sunday for datefirst 7 and Monday for datefirst 1.
			num = num % 7 + 1;
			int num2 = -1;
			bool flag8 = DatePartFunction.datePartMap.ContainsKey(text2);
			if (flag8)
			{
				num2 = (int)DatePartFunction.datePartMap.a(text2);
			}
			int num3 = num2;
			switch (num3)
			{
			case 0:
				return date.l() + "";
			case 1:
				return (date.C() - 1) / 3 + 1 + "";
			case 2:
				// Unlike DATENAME, this returns the month as its number.
				return date.C() + "";
			case 3:
				return date.T() + "";
			case 4:
				return date.f() + "";
			case 5:
				// Uses the current culture's calendar with the FirstDay rule, and the week starts
				// on the day chosen by datefirst. The iso_week case below runs the same
				// computation.
				return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.Wr(), CalendarWeekRule.FirstDay, (DayOfWeek)(num - 1)) + "";
			case 6:
			{
				// Counts from the chosen first day. With num 2 (datefirst 1), num4 = 1 gives 1 - 2
				// + 8 = 7 and num4 = 3 gives 3 - 2 + 1 = 2. With the default num of 1 the result
				// equals num4.
				int num4 = date.a() + 1;
				bool flag9 = num4 >= num;
				if (flag9)
				{
					return num4 - num + 1 + "";
				}
				return num4 - num + 8 + "";
			}
			case 7:
				return date.s() + "";
			case 8:
				return date.B() + "";
			case 9:
				return date.M() + "";
			case 10:
				return date.Z() + "";
			case 11:
				return date.Af("");
			case 12:
				return date.Af("");
			case 13:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("TZoffset is not yet supported.", new object[0]), new object[0]);
			case 14:
				return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.Wr(), CalendarWeekRule.FirstDay, (DayOfWeek)(num - 1)) + "";
			default:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Invalid date-part string.", new object[0]), new object[0]);
			}
		}
	}
}

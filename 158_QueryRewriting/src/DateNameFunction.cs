/*
 * Returns one part of a date as text. Invoke throws when the date-part argument fails the
 * IsValidArgument or empty-text check, and returns null when IsValidArgument is true for the date.
 * Otherwise it converts the date text through pn and pb, then switches on the part resolved from
 * the static alias table. Numeric parts become text through string.Concat, while Month and Weekday
 * come from np with a format pattern.
 */
using System;
using System.Globalization;

namespace QueryRewriting
{
    /// <remarks> https://docs.microsoft.com/en-us/sql/t-sql/functions/datename-transact-sql?view=sql-server-ver15 </remarks>
	internal class DateNameFunction : ScalarFunctionBase
	{
		/// <summary>
		/// Holds the DATEADD aliases plus "tzoffset" and "tz" for TzOffset. It is filled once in
		/// the static constructor.
		/// </summary>
		private static LookupTable<string, DatePart> dateParts;

		public DateNameFunction() : base("DATENAME", 16, 2, 2)
		{
		}

        static DateNameFunction()
        {
            dateParts = new LookupTable<string, DatePart>();
            dateParts.j("year", DatePart.Year);
            dateParts.j("yy", DatePart.Year);
            dateParts.j("yyyy", DatePart.Year);
            dateParts.j("quarter", DatePart.Quarter);
            dateParts.j("qq", DatePart.Quarter);
            dateParts.j("q", DatePart.Quarter);
            dateParts.j("month", DatePart.Month);
            dateParts.j("mm", DatePart.Month);
            dateParts.j("m", DatePart.Month);
            dateParts.j("dayofyear", DatePart.DayOfYear);
            dateParts.j("dy", DatePart.DayOfYear);
            dateParts.j("y", DatePart.DayOfYear);
            dateParts.j("day", DatePart.Day);
            dateParts.j("dd", DatePart.Day);
            dateParts.j("d", DatePart.Day);
            dateParts.j("week", DatePart.Week);
            dateParts.j("wk", DatePart.Week);
            dateParts.j("ww", DatePart.Week);
            dateParts.j("weekday", DatePart.Weekday);
            dateParts.j("dw", DatePart.Weekday);
            dateParts.j("hour", DatePart.Hour);
            dateParts.j("hh", DatePart.Hour);
            dateParts.j("minute", DatePart.Minute);
            dateParts.j("mi", DatePart.Minute);
            dateParts.j("n", DatePart.Minute);
            dateParts.j("second", DatePart.Second);
            dateParts.j("ss", DatePart.Second);
            dateParts.j("s", DatePart.Second);
            dateParts.j("millisecond", DatePart.Millisecond);
            dateParts.j("ms", DatePart.Millisecond);
            dateParts.j("microsecond", DatePart.Microsecond);
            dateParts.j("mcs", DatePart.Microsecond);
            dateParts.j("nanosecond", DatePart.Nanosecond);
            dateParts.j("ns", DatePart.Nanosecond);
            dateParts.j("tzoffset", DatePart.TzOffset);
            dateParts.j("tz", DatePart.TzOffset);
        }

        public override object Invoke(EvaluationContext context, object[] args)
		{
			ValidateArgumentCount(args);
			// An empty date-part text fails the Length <= 0 test and is an error, whereas a date
			// that IsValidArgument flags only yields null.
			bool flag = this.IsValidArgument(args[0]) || ScalarFunctionBase.ValueConverter.pn(args[0], null).Length <= 0;
			if (flag)
			{
				throw FunctionErrors.CreateException("Function", "Function '{0}': The date part cannot be null.", new object[]
				{
					this.GetName()
				});
			}
			bool flag2 = this.IsValidArgument(args[1]);
			object result;
			if (flag2)
			{
				result = null;
			}
			else
			{
				string dateText = ScalarFunctionBase.ValueConverter.pn(args[1], null);
				// The date always goes through pn as text first, even when it is already a
				// DateTimeParameterValue. A new DateTimeParameterValue is passed as the second
				// argument of pb.
				DateTimeParameterValue date = ScalarFunctionBase.ValueConverter.pb(dateText, new DateTimeParameterValue());
				DatePart part = DatePart.None;
				// The date-part text is converted and lowercased again for both ContainsKey and t.
				// An alias not in the table leaves DatePart.None and reaches the default branch.
				bool flag3 = DateNameFunction.dateParts.ContainsKey(ScalarFunctionBase.ValueConverter.pn(args[0], null).ToLower());
				if (flag3)
				{
					part = DateNameFunction.dateParts.t(ScalarFunctionBase.ValueConverter.pn(args[0], null).ToLower());
				}
				switch (part)
				{
				case DatePart.Year:
					result = string.Concat(date.u());
					break;
				case DatePart.Quarter:
					// Integer division maps v() to a quarter: 1 to 3 give 1, 5 gives 2, and 12
					// gives 4.
					result = string.Concat((date.v() - 1) / 3 + 1);
					break;
				case DatePart.Month:
					result = date.np("MMMM");
					break;
				case DatePart.DayOfYear:
					result = string.Concat(date.ss());
					break;
				case DatePart.Day:
					result = string.Concat(date.o());
					break;
				case DatePart.Week:
					// GregorianCalendar with CalendarWeekRule.FirstDay and Sunday makes the week
					// containing the first day of the year week 1 and starts a new week each
					// Sunday. So if that first day is a Saturday, the following day is already
					// week 2. The current culture does not affect this result.
					result = string.Concat(new GregorianCalendar().GetWeekOfYear(date.sf(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday));
					break;
				case DatePart.Weekday:
					result = date.np("dddd");
					break;
				case DatePart.Hour:
					result = string.Concat(date.sr());
					break;
				case DatePart.Minute:
					result = string.Concat(date.sH());
					break;
				case DatePart.Second:
					result = string.Concat(date.sI());
					break;
				case DatePart.Millisecond:
					result = string.Concat(date.sp());
					break;
				case DatePart.Microsecond:
					// Microsecond and Nanosecond both call np with an empty pattern, so both parts
					// give the same text.
					result = date.np("");
					break;
				case DatePart.Nanosecond:
					result = date.np("");
					break;
				case DatePart.TzOffset:
					// "tz" resolves through the table but throws here, with a different message
					// from the one an unknown alias gets.
					throw FunctionErrors.CreateException("Function", "Function '{0}': TZoffset is not yet supported.", new object[]
					{
						this.GetName()
					});
				default:
					throw FunctionErrors.CreateException("Function", "Function '{0}': Invalid date-part string.", new object[]
					{
						this.GetName()
					});
				}
			}
            return result;
		}
	}
}

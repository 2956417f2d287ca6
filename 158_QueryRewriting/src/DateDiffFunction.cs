/*
 * Computes the difference between two dates in a named unit. Invoke returns null when
 * IsValidArgument is true for either date, otherwise converts both dates through GetOrConvertNode
 * and resolves the lowercased date-part text through the static alias table. GetDiffUnit maps the
 * part to a numeric unit. Both endpoints then pass through DateTruncFunction.Truncate at the same
 * part before end.G(start, unit) produces the result.
 */
using System;

namespace QueryRewriting
{
    /// <remarks>
    /// https://docs.microsoft.com/pt-br/sql/t-sql/functions/datediff-transact-sql?view=sql-server-ver15
    /// </remarks>
	internal class DateDiffFunction : ScalarFunctionBase
	{
		/// <summary>
		/// Holds the same aliases as the DATEADD table, including "y" for DayOfYear, and is filled
		/// once in the static constructor.
		/// </summary>
		private static LookupTable<string, DatePart> dateParts;

		public DateDiffFunction() : base("DATEDIFF", 12, 3, 3)
		{
		}

        static DateDiffFunction()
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
        }

        public override object Invoke(EvaluationContext context, object[] args)
		{
			ValidateArgumentCount(args);
			object startArg = args[1];
			object endArg = args[2];
			bool flag = this.IsValidArgument(startArg) || this.IsValidArgument(endArg);
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// Both dates are converted before the date-part argument is checked, so anything
				// GetOrConvertNode throws for a date surfaces ahead of any date-part error.
				DateTimeParameterValue start = this.GetOrConvertNode(context, startArg, new DateTimeParameterValue(0L));
				DateTimeParameterValue end = this.GetOrConvertNode(context, endArg, new DateTimeParameterValue(0L));
				bool flag2 = this.IsValidArgument(args[0]);
				if (flag2)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': The first parameter is invalid, please make sure the first parameter is quoted.", new object[]
					{
						this.GetName()
					});
				}
				string text = ScalarFunctionBase.ValueConverter.pn(args[0], "").ToLower();
				DatePart part = DatePart.None;
				bool flag3 = DateDiffFunction.dateParts.ContainsKey(text);
				if (flag3)
				{
					part = DateDiffFunction.dateParts.t(text);
				}
				// DayOfYear and Weekday are replaced by Day for truncation only. The variable part
				// keeps its original value for GetDiffUnit, which gives all three parts unit 0;
				// for example, "dw" truncates at Day and counts with unit 0.
				DatePart truncatePart = part;
				bool flag4 = truncatePart == DatePart.DayOfYear || truncatePart == DatePart.Weekday;
				if (flag4)
				{
					truncatePart = DatePart.Day;
				}
				// GetDiffUnit runs before truncation, so Microsecond, Nanosecond and unknown
				// aliases (which leave part at DatePart.None) throw before Truncate is called.
				int unit = GetDiffUnit(part, text);
				start = DateTruncFunction.Truncate(start, truncatePart, this.GetName());
				end = DateTruncFunction.Truncate(end, truncatePart, this.GetName());
				result = end.G(start, unit);
			}
			return result;
		}

		/// <summary>
		/// Translates a DatePart into the number passed to G. The three day parts share 0, and the
		/// other units run from 1 for Hour up to 8 for Year. Changing a number here changes what G
		/// is asked to compute.
		/// </summary>
		private int GetDiffUnit(DatePart part, string text)
		{
			int result;
			switch (part)
			{
			case DatePart.Year:
				result = 8;
				break;
			case DatePart.Quarter:
				result = 7;
				break;
			case DatePart.Month:
				result = 6;
				break;
			case DatePart.Week:
				result = 5;
				break;
			case DatePart.DayOfYear:
			case DatePart.Day:
			case DatePart.Weekday:
				result = 0;
				break;
			case DatePart.Hour:
				result = 1;
				break;
			case DatePart.Minute:
				result = 2;
				break;
			case DatePart.Second:
				result = 3;
				break;
			case DatePart.Millisecond:
				result = 4;
				break;
			case DatePart.Microsecond:
				throw FunctionErrors.CreateException("Function", "Function '{0}': Microsecond is not yet supported.", new object[]
				{
					this.GetName()
				});
			case DatePart.Nanosecond:
				throw FunctionErrors.CreateException("Function", "Function '{0}': Nanosecond is not yet supported.", new object[]
				{
					this.GetName()
				});
			default:
				throw FunctionErrors.CreateException("Function", "Function '{0}': Invalid date part string [{1}],", new object[]
				{
					this.GetName(),
					text
				});
			}
			return result;
		}
	}
}

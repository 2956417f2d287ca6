/*
 * Builds a date from a year and a day number within that year, giving null for out-of-range input.
 */
namespace DataProvider
{
	internal class MakeDateFunction : ScalarFunction
	{
		public MakeDateFunction() : base("MAKEDATE", 5, 2, 2) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			object result;

			if (IsTrueValue(arg[0]) || IsTrueValue(arg[1]))
			{
				result = null;
			}
			else
			{
				int year = StringUtil.tk(string.Concat(arg[0]), -1);
				int day = StringUtil.tk(string.Concat(arg[1]), -1);
				if (day < 1 || year < 0 || year > 9999)
				{
					result = null;
				}
				else
				{
					// Two-digit years are widened, so 5 becomes 2005 and 85 becomes 1985, while
					// 100 and above stay as given.
					if (year < 70)
					{
						year = year + 2000;
					}
					if (70 <= year && year <= 99)
					{
						year = year + 1900;
					}
					DateTimeParser yearLimit = new DateTimeParser(9999, 12, 31);
					DateTimeParser dateTime = new DateTimeParser(year, 1, 1);
					// Day 1 applies j(0) to January 1. A larger day minus one must not exceed the
					// value m yields against the 9999-12-31 limit.
					if (day - 1 > yearLimit.m(dateTime, 0))
					{
						result = null;
					}
					else
					{
						dateTime.j(day-1);
						result = dateTime;
					}
				}
			}

			return result;
		}
	}
}

/*
 * Builds a ValueNormalizer from three integer strings for year, month and day and returns the text
 * from its Q call.
 */
using System;

namespace Formatters
{
	internal class DateFromPartsFunction : IFunction, IFormatter
	{
		public string Describe()
		{
			string result = "<rsb:info title='DATEFROMPARTS(integer_year, integer_month, integer_day)' desc='Returns the datetime value for the specified year, month, and day.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><output desc='The datetime expression for the specified year, month, and day.' xs:type='datetime'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 3)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You must set three parameters.");
			}
			int year;
			try
			{
				// Each part is parsed on its own so the error names the part that failed; a null,
				// empty or non-integer text such as "12x" lands in the matching catch.
				year = int.Parse(args[0]);
			}
			catch (Exception)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Year is not a valid value.");
			}
			int month;
			try
			{
				month = int.Parse(args[1]);
			}
			catch (Exception)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Month is not a valid value.");
			}
			int day;
			try
			{
				day = int.Parse(args[2]);
			}
			catch (Exception)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Day is not a valid value.");
			}
			// Only parsing is checked here; whether a month of 13 or a day of 31 in February is
			// accepted depends on the ValueNormalizer constructor.
			return new ValueNormalizer(year, month, day).Q();
		}
	}
}

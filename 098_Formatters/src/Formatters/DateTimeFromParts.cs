/*
 * Builds a DATETIMEFROMPARTS-style string from seven integer arguments. After an exact count
 * check, each argument is parsed in order with int.Parse, and all seven go to one ValueNormalizer.
 * The result is rendered with a pattern carrying three fractional-second digits. Unlike the
 * DATETIME2 variant, milliseconds are passed into the ValueNormalizer itself instead of being
 * appended as text.
 */
using System;

namespace Formatters
{
	internal class DateTimeFromParts : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='DATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, integer_milliseconds)' desc='Returns the datetime value for the specified date parts.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req=true/><input name='month' desc='The integer expression specifying the month.' req=true/><input name='day' desc='The integer expression specifying the day.' req=true/><input name='hour' desc='The integer expression specifying the hour.' req=true/><input name='minute' desc='The integer expression specifying the minute.' req=true/><input name='seconds' desc='The integer expression specifying the seconds.' req=true/><input name='milliseconds' desc='The integer expression specifying the milliseconds.' req=true/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			// All seven parts are required; six or eight arguments fail before any parsing
			// happens.
			if (args.Length != 7)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You must set seven parameters.");
			}
			int year;
			// Parsing stops at the first argument int.Parse rejects, such as empty text, "1.5" or
			// a number beyond the int range, and that part's own message replaces the parse
			// exception.
			try
			{
				year = int.Parse(args[0]);
			}
			catch (Exception ex)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Year is not a valid value.");
			}
			int month;
			try
			{
				month = int.Parse(args[1]);
			}
			catch (Exception ex2)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Month is not a valid value.");
			}
			int day;
			try
			{
				day = int.Parse(args[2]);
			}
			catch (Exception ex3)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Day is not a valid value.");
			}
			int hour;
			try
			{
				hour = int.Parse(args[3]);
			}
			catch (Exception ex4)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Hour is not a valid value.");
			}
			int minute;
			try
			{
				minute = int.Parse(args[4]);
			}
			catch (Exception ex5)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Minutes is not a valid value.");
			}
			int second;
			try
			{
				second = int.Parse(args[5]);
			}
			catch (Exception ex6)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Seconds is not a valid value.");
			}
			int millisecond;
			try
			{
				millisecond = int.Parse(args[6]);
			}
			catch (Exception ex7)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Milliseconds are not a valid value.");
			}
			ValueNormalizer date = new ValueNormalizer(year, month, day, hour, minute, second, millisecond);
			// The "fff" specifier always yields three fractional digits, so the output width does
			// not depend on the millisecond value.
			string dateString = date.sT("yyyy-MM-dd HH:mm:ss.fff");
			return dateString;
		}
	}
}

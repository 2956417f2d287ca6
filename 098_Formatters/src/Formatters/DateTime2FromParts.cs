/*
 * Builds a DATETIME2FROMPARTS-style string from eight integer arguments. It checks the count and
 * parses each argument in positional order with int.Parse, so the first bad argument decides which
 * error message is raised. The first six parts go to a ValueNormalizer and are rendered with a
 * fixed date-time pattern. A fraction string, whose length is set by the precision argument, is
 * then appended as text.
 */
using System;

namespace Formatters
{
	internal class DateTime2FromParts : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='DATETIME2FROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the datetime value for the specified date parts.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req=true/><input name='month' desc='The integer expression specifying the month.' req=true/><input name='day' desc='The integer expression specifying the day.' req=true/><input name='hour' desc='The integer expression specifying the hour.' req=true/><input name='minute' desc='The integer expression specifying the minute.' req=true/><input name='seconds' desc='The integer expression specifying the seconds.' req=true/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req=true/><input name='precision' desc='The integer expression specifying the precision of the fraction.' req=true/><output desc='The datetime value for the specified date and time and with the specified precision.' xs:type='datetime'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			// Exactly eight arguments are required and none is optional, so precision must be
			// given even when no fraction is wanted.
			if (args.Length != 8)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Eight parameters are required.");
			}
			int year;
			// int.Parse rejects decimal text such as "1.5" and values beyond the int range; each
			// such failure is reported with a message naming the part instead of the parse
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
			int fraction;
			try
			{
				fraction = int.Parse(args[6]);
			}
			catch (Exception ex7)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Fraction is not valid.");
			}
			int precision;
			try
			{
				precision = int.Parse(args[7]);
			}
			catch (Exception ex8)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Precision parameter is not valid.");
			}
			// Only six parts reach the ValueNormalizer; fraction and precision are applied to the
			// rendered text afterwards, so they never pass through its date handling.
			ValueNormalizer date = new ValueNormalizer(year, month, day, hour, minute, second);
			string dateString = date.sT("yyyy-MM-dd HH:mm:ss");
			// string.Concat on the boxed int gives its decimal digits, e.g. fraction 42 becomes
			// "42", whose length of 2 is compared with precision below.
			string fractionStr = string.Concat(new object[]
			{
				fraction
			});
			// When precision is longer than the fraction, the fraction is left-padded with zeros.
			// For example, fraction 5 with precision 3 gives "005", so the output ends in ".005".
			if (precision > fractionStr.Length)
			{
				for (int num = precision - fractionStr.Length; (num > 0); num--)
				{
					fractionStr = "0" + fractionStr;
				}
			}
			else if (precision <= 0)
			{
				// A precision of zero or below drops the fraction entirely, so no dot is appended
				// and the output ends at the seconds.
				fractionStr = "";
			}
			else
			{
				// This branch is reached when precision is positive and not above the digit count,
				// e.g. fraction 12345 with precision 3, or fraction 42 with precision 2; the
				// digits go through StringUtil.Q with 0 and precision.
				fractionStr = StringUtil.Q(fractionStr, 0, precision);
			}
			// The dot is added only for a non-empty fraction string, so the output never ends in a
			// bare dot.
			if (fractionStr.Length > 0)
			{
				dateString = dateString + "." + fractionStr;
			}
			return dateString;
		}
	}
}

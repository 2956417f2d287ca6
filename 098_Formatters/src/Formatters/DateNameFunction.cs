/*
 * Returns one part of a parsed date as text, chosen by a lower-cased date-part alias looked up in
 * a static table of integer codes. Most cases turn the result of a ValueNormalizer member into
 * text, while month and weekday go through sT with the patterns "MMMM" and "dddd". The week number
 * comes from a GregorianCalendar rather than from ValueNormalizer; the time-zone offset and
 * unknown aliases raise errors.
 */
using System;
using System.Globalization;

namespace Formatters
{
	internal class DateNameFunction : IFunction, IFormatter
	{
		/// <summary>
		/// Built once by the static constructor; it adds tzoffset (code 13) to the codes used by
		/// DateAddFunction.
		/// </summary>
		private static NameMap datePartCodes;

		static DateNameFunction()
		{
			datePartCodes = new NameMap();
			datePartCodes.K("year", 0);
			datePartCodes.K("yy", 0);
			datePartCodes.K("yyyy", 0);
			datePartCodes.K("quarter", 1);
			datePartCodes.K("qq", 1);
			datePartCodes.K("q", 1);
			datePartCodes.K("month", 2);
			datePartCodes.K("mm", 2);
			datePartCodes.K("m", 2);
			datePartCodes.K("dayofyear", 3);
			datePartCodes.K("dy", 3);
			datePartCodes.K("y", 3);
			datePartCodes.K("day", 4);
			datePartCodes.K("dd", 4);
			datePartCodes.K("d", 4);
			datePartCodes.K("week", 5);
			datePartCodes.K("wk", 5);
			datePartCodes.K("ww", 5);
			datePartCodes.K("weekday", 6);
			datePartCodes.K("dw", 6);
			datePartCodes.K("hour", 7);
			datePartCodes.K("hh", 7);
			datePartCodes.K("minute", 8);
			datePartCodes.K("mi", 8);
			datePartCodes.K("n", 8);
			datePartCodes.K("second", 9);
			datePartCodes.K("ss", 9);
			datePartCodes.K("s", 9);
			datePartCodes.K("millisecond", 10);
			datePartCodes.K("ms", 10);
			datePartCodes.K("microsecond", 11);
			datePartCodes.K("mcs", 11);
			datePartCodes.K("nanosecond", 12);
			datePartCodes.K("ns", 12);
			datePartCodes.K("tzoffset", 13);
			datePartCodes.K("tz", 13);
		}

		public string Describe()
		{
			string result = "<rsb:info title='DATENAME(datepart , date)' desc='Returns the character string that represents the specified date part of the specified date.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='datepart' desc='The part of the date to return. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), millisecond (ms), microsecond (mcs), nanosecond (ns), and TZoffset (tz).' req='true'/><input name='date' desc='The datetime expression.' req='true'/><output desc='The string that represents the specified date part of the specified date.' /></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Two parameters are required.");
			}
			// The date part is checked for null or empty before the date is parsed, so a missing
			// date part is reported first.
			if (args[0] == null || args[0].Length <= 0)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "The date part cannot be null.");
			}
			string dateText = args[1];
			ValueNormalizer date;
			try
			{
				date = ValueNormalizer.s(dateText);
			}
			catch (Exception)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Invalid date-time string.");
			}
			int code = -1;
			// The alias is lower-cased for the lookup, so "YEAR" and "yy" both reach case 0.
			if (datePartCodes.ContainsKey(args[0].ToLower()))
			{
				code = (int)datePartCodes.h(args[0].ToLower());
			}
			string result;
			switch (code)
			{
			case 0:
				result = string.Concat(date.L());
				break;
			case 1:
				// Integer division groups F's values in threes: 5 gives (5 - 1) / 3 + 1 = 2, and
				// 12 gives 4.
				result = ((date.F() - 1) / 3 + 1).ToString();
				break;
			case 2:
				result = date.sT("MMMM");
				break;
			case 3:
				result = string.Concat(date.G());
				break;
			case 4:
				result = string.Concat(date.P());
				break;
			case 5:
				// CalendarWeekRule.FirstDay makes week 1 the week holding January 1, and each week
				// starts on Sunday; if January 1 is a Saturday, it is week 1 and Sunday, January 2
				// begins week 2.
				result = new GregorianCalendar().GetWeekOfYear(date.t(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday).ToString();
				break;
			case 6:
				result = date.sT("dddd");
				break;
			case 7:
				result = string.Concat(date.s());
				break;
			case 8:
				result = string.Concat(date.e());
				break;
			case 9:
				result = string.Concat(date.W());
				break;
			case 10:
				result = string.Concat(date.A());
				break;
			case 11:
				result = date.sT("");
				break;
			case 12:
				result = date.sT("");
				break;
			case 13:
				throw ErrorFactory.L(HttpUtil.pL(this), "TZoffset is not yet supported.");
			default:
				// Unknown aliases leave code at -1 and end here, with a ConnectorException instead
				// of the ErrorFactory.L exceptions used elsewhere.
				throw new ConnectorException(ErrorFactory.P("Invalid date-part string."));
			}
			return result;
		}
	}
}

/*
 * Returns one part of a parsed date as text, with an optional third argument naming the first day
 * of the week from 1 to 7, where 7 (Sunday) is the default. Date-part aliases are lower-cased and
 * looked up in a static table of integer codes; most cases read a ValueNormalizer member, while
 * week, weekday and ISO week use the first-day setting. The first-day value is remapped once
 * before the switch, so it can serve both as a DayOfWeek index and in the weekday arithmetic.
 */
using System;
using System.Globalization;

namespace Formatters
{
	internal class DatePartFunction : IFunction, IFormatter
	{
		/// <summary>
		/// Built once by the static constructor; it extends DateNameFunction's codes with the
		/// iso_week aliases under code 14.
		/// </summary>
		private static NameMap datePartCodes;

		static DatePartFunction()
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
			datePartCodes.K("iso_week", 14);
			datePartCodes.K("isowk", 14);
			datePartCodes.K("isoww", 14);
		}

		public string Describe()
		{
			string result = "<rsb:info title='DATEPART(datepart, date [,integer_datefirst])' desc='Returns a character string that represents the specified date part of the specified date.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='datepart' desc='The part of the date to return. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), millisecond (ms), microsecond (mcs), nanosecond (ns), TZoffset (tz), and ISO_WEEK (isowk,isoww).' req=true/><input name='date' desc='The datetime string.' req=true/><input name='datefirst' desc='The optional integer representing the first day of the week. The default is 7, Sunday.' /><output desc='The string that represents the specified date part of the specified date. '/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length < 2)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You must set at least two parameters.");
			}
			if (args.Length > 3)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You can set at most three parameters.");
			}
			// A null or empty date part is rejected before any parsing.
			if (args[0] == null || args[0].Length <= 0)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "The date part cannot be null.");
			}
			string dateText = args[1];
			string dateFirstText = "";
			string datePart = args[0].ToLower();
			if (args.Length > 2)
			{
				dateFirstText = args[2];
			}
			ValueNormalizer date;
			try
			{
				date = ValueNormalizer.s(dateText);
			}
			catch (Exception)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Invalid date-time string.");
			}
			// The default of 7 applies when the third argument is missing, null or empty; a
			// non-integer or a value outside 1 to 7 leaves valid false and raises the datefirst
			// error.
			int firstDay = 7;
			bool valid = false;
			try
			{
				if (dateFirstText != null && dateFirstText.Length > 0)
				{
					firstDay = int.Parse(dateFirstText);
				}
				if (firstDay >= 1 && firstDay <= 7)
				{
					valid = true;
				}
			}
			catch (Exception)
			{
				valid = false;
			}
			if (!valid)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "The datefirst parameter must be an integer from 1 to 7.");
			}
			// Remaps 1 to 6 onto 2 to 7 and 7 onto 1, so 7 becomes 1 and 1 becomes 2; firstDay - 1
			// below is then 0 for Sunday and 1 for Monday in the DayOfWeek enumeration.
			firstDay = firstDay % 7 + 1;
			int code = -1;
			if (datePartCodes.ContainsKey(datePart))
			{
				code = (int)datePartCodes.h(datePart);
			}
			string result;
			switch (code)
			{
			case 0:
				result = string.Concat(date.L());
				break;
			case 1:
				result = ((date.F() - 1) / 3 + 1).ToString();
				break;
			case 2:
				// Unlike DateNameFunction, the month case returns F's value rather than a name.
				result = string.Concat(date.F());
				break;
			case 3:
				result = string.Concat(date.G());
				break;
			case 4:
				result = string.Concat(date.P());
				break;
			case 5:
				// Weeks start on the chosen first day and week 1 contains January 1, using the
				// current culture's calendar.
				result = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.t(), CalendarWeekRule.FirstDay, (DayOfWeek)(firstDay - 1)).ToString();
				break;
			case 6:
			{
				// Counts from the first day with wrap-around: with firstDay 2 (datefirst 1), a
				// dayOfWeek of 3 gives 3 - 2 + 1 = 2, and a dayOfWeek of 1 gives 1 - 2 + 8 = 7.
				int dayOfWeek = date.N() + 1;
				if (dayOfWeek >= firstDay)
				{
					result = (dayOfWeek - firstDay + 1).ToString();
				}
				else
				{
					result = (dayOfWeek - firstDay + 8).ToString();
				}
				break;
			}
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
			case 14:
				result = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.t(), CalendarWeekRule.FirstDay, (DayOfWeek)(firstDay - 1)).ToString();
				break;
			default:
				throw new ConnectorException(ErrorFactory.P("Invalid date-part string."));
			}
			return result;
		}
	}
}

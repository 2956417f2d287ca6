/*
 * Implements a DATEPART-style function that returns numeric date parts. Execute accepts a part
 * name, a date string and an optional datefirst value from 1 to 7, and validates the count and
 * each value in that order. It then turns datefirst into a 1-based week start where 1 is Sunday.
 * The part name maps to a code through a static alias table, and a switch builds the result; the
 * week, ISO week and weekday cases use the converted week start. Errors are created through
 * FnTextAlert.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace fn240G
{
	using System.Globalization;

	internal class DatePart : FunctionBase, IDynamic {
		/// <summary>
		/// Same alias table shape as the date-name function, plus code 14 for the ISO week aliases.
		/// Keys are lowercase and must be unique, because SortedList.Add throws on duplicates.
		/// </summary>
		static SortedList<string, object> datepartsMap = new SortedList<string, object>();
		static DatePart() {
			datepartsMap.Add("year", 0);
			datepartsMap.Add("yy", 0);
			datepartsMap.Add("yyyy", 0);

			datepartsMap.Add("quarter", 1);
			datepartsMap.Add("qq", 1);
			datepartsMap.Add("q", 1);

			datepartsMap.Add("month", 2);
			datepartsMap.Add("mm", 2);
			datepartsMap.Add("m", 2);

			datepartsMap.Add("dayofyear", 3);
			datepartsMap.Add("dy", 3);
			datepartsMap.Add("y", 3);

			datepartsMap.Add("day", 4);
			datepartsMap.Add("dd", 4);
			datepartsMap.Add("d", 4);

			datepartsMap.Add("week", 5);
			datepartsMap.Add("wk", 5);
			datepartsMap.Add("ww", 5);

			datepartsMap.Add("weekday", 6);
			datepartsMap.Add("dw", 6);

			datepartsMap.Add("hour", 7);
			datepartsMap.Add("hh", 7);

			datepartsMap.Add("minute", 8);
			datepartsMap.Add("mi", 8);
			datepartsMap.Add("n", 8);

			datepartsMap.Add("second", 9);
			datepartsMap.Add("ss", 9);
			datepartsMap.Add("s", 9);

			datepartsMap.Add("millisecond", 10);
			datepartsMap.Add("ms", 10);

			datepartsMap.Add("microsecond", 11);
			datepartsMap.Add("mcs", 11);

			datepartsMap.Add("nanosecond", 12);
			datepartsMap.Add("ns", 12);

			datepartsMap.Add("tzoffset", 13);
			datepartsMap.Add("tz", 13);

			datepartsMap.Add("iso_week", 14);
			datepartsMap.Add("isowk", 14);
			datepartsMap.Add("isoww", 14);
		}

		public string Info() {
			string str = "<rsb:info title='DATEPART(datepart, date [,datefirst])' desc='Returns a character string that represents the specified date part of the specified date.'><ns prefix=SqlDate         name=http://www.vendor.example/formatters/string /><input name='datepart' desc='The part of the date to return. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), millisecond (ms), microsecond (mcs), nanosecond (ns), TZoffset (tz), and ISO_WEEK (isowk,isoww).' req=true/><input name='date' desc='The datetime string.' req=true/><input name='datefirst' desc='The optional datetime string.' /><output desc='The string that represents the specified date part of the specified date.'/></rsb:info>";
			return str;
		}

		public override string Execute(string[] parameters) {
			if (parameters.Length < 2) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "You must set at least two parameters.");
			}

			if (parameters.Length > 3) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "You can set at most three parameters.");
			}

			if (parameters[0] == null || parameters[0].Length <= 0) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "The date part cannot be null.");
			}

			string dateValue = parameters[1];
			String datefirst = "";
			// Lowercased once here so mixed-case names such as Week match the lowercase keys.
			String datepart = parameters[0].ToLower();

			if (parameters.Length > 2) {
				datefirst = parameters[2];
			}

			MDateTime d;
			try {
				d = MDateTime.Parse(dateValue);
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Invalid date-time string.");
			}

			// Stays 7 when datefirst is missing or empty, and the later conversion turns 7 into
			// Sunday.
			int firstDow = 7;  // default to Sunday being the first day of the week
			bool success = false;
			try {
				if (datefirst != null && datefirst.Length > 0) {
					firstDow = Int32.Parse(datefirst);
				}

				if (firstDow >= 1 && firstDow <= 7) {
					success = true;
				} else {
					success = false;
				}
			}
			catch (Exception e) {
				success = false;
			}

			if (!success) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "The datefirst parameter must be an integer from 1 to 7.");
			}
			// Turns the 1..7 input into a 1-based week start counted from Sunday: 7 becomes 1
			// (Sunday), 1 becomes 2 (Monday), and 6 becomes 7 (Saturday). Subtracting one then
			// gives the matching DayOfWeek value.
			firstDow = (firstDow % 7) + 1;
			int ipart = -1;
			if (datepartsMap.ContainsKey(datepart)) {
				ipart = (int)datepartsMap[datepart];
			}
			String ret;
			switch (ipart) {

				case 0:
					ret = "" + d.GetYear();
					break;
				case 1:
					ret = "" + (((d.GetMonth() - 1) / 3) + 1);
					break;
				case 2:
					ret = "" + d.GetMonth();
					break;
				case 3:
					ret = "" + d.GetDayOfYear();
					break;
				case 4:
					ret = "" + d.GetDay();
					break;
				case 5:
					// With datefirst 1, firstDow is 2 and the cast gives DayOfWeek.Monday, so
					// weeks are counted from Monday and week 1 is the one that contains January 1.
					ret = "" + CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(d.ToDateTime(), CalendarWeekRule.FirstDay, (DayOfWeek)(firstDow - 1));
					break;
				case 6:
					{
						// The weekday is shifted so that firstDow counts as 1. With firstDow 2, a
						// cDow of 3 gives 3 - 2 + 1 = 2, and a cDow of 1 wraps to 1 - 2 + 7 + 1 =
						// 7, which keeps the result in 1..7.
						int cDow = d.GetDayOfWeek() + 1;
						if (cDow >= firstDow) {
							ret = "" + (cDow - firstDow + 1);
						} else {
							ret = "" + (cDow - firstDow + 7 + 1);
						}

						break;
					}
				case 7:
					ret = "" + d.GetHour();
					break;
				case 8:
					ret = "" + d.GetMinute();
					break;
				case 9:
					ret = "" + d.GetSecond();
					break;
				case 10:
					ret = "" + d.GetMillisecond();
					break;
				case 11:
					ret = d.ToString("");
					break;
				case 12:
					ret = d.ToString("");
					break;
				case 13:
					throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "TZoffset is not yet supported.");
				case 14:
					// Uses the same calendar rule and week start as the week case, so both parts
					// give the same number for a given date and datefirst.
					ret = "" + CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(d.ToDateTime(), CalendarWeekRule.FirstDay, (DayOfWeek)(firstDow - 1));
					break;
				default:
					throw new FunctionArgumentException(FnTextAlert.GetText("Invalid date-part string."));
			}

			return ret;
		}

	}
}

/*
 * Implements a DATENAME-style function. Execute takes a date-part name and a date string, parses
 * the date with MDateTime.Parse, maps the part name to a numeric code through a static alias
 * table, and switches on that code to build the text result. Month and weekday come back as names
 * from custom formats; the other parts come back as numbers turned into strings. Info returns the
 * descriptive markup for the function, and errors are raised through FnTextAlert so their messages
 * can be localized.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace fn240G
{
	internal class DateName : FunctionBase, IDynamic {
		/// <summary>
		/// Maps each lowercase part name and alias to a code from 0 to 13, stored as boxed ints
		/// that Execute unboxes. SortedList.Add throws on a repeated key, so each alias may appear
		/// only once.
		/// </summary>
		static SortedList<string, object> datepartsMap = new SortedList<string, object>();
		static DateName() {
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
		}

		public string Info() {
			string str = "<rsb:info title='DATENAME(datepart , date)' desc='Returns the character string that represents the specified date part of the specified date.'><ns prefix=SqlDate         name=http://www.vendor.example/formatters/string /><input name='datepart' desc='The part of the date to return. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), millisecond (ms), microsecond (mcs), nanosecond (ns), and TZoffset (tz).' req='true'/><input name='date' desc='The datetime expression.' req='true'/><output desc='The string that represents the specified date part of the specified date.' /></rsb:info>";
			return str;
		}

		public override string Execute(string[] parameters) {
			if (parameters.Length != 2) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Two parameters are required.");
			}

			if (parameters[0] == null || parameters[0].Length <= 0) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "The date part cannot be null.");
			}

			string dateValue = parameters[1];
			MDateTime d;
			try {
				// The date is parsed before the part name is checked, so a bad date reports the
				// date error even when the part name is also unknown.
				d = MDateTime.Parse(dateValue);
			}
			catch (Exception) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Invalid date-time string.");
			}

			int ipart = -1;
			// The part is lowercased before the lookup because every key is lowercase, so YY and
			// yy both give 0. A name not in the table leaves ipart at -1 and falls to the default
			// case.
			if (datepartsMap.ContainsKey(parameters[0].ToLower())) {
				ipart = (int)datepartsMap[parameters[0].ToLower()];
			}

			String ret;
			switch (ipart) {
				case 0:
					ret = "" + d.GetYear();
					break;
				case 1:
					// Integer division groups months in threes: May is (5 - 1) / 3 + 1 = 2, and
					// December is 11 / 3 + 1 = 4.
					ret = "" + (((d.GetMonth() - 1) / 3) + 1);
					break;
				case 2:
					ret = d.ToString("MMMM");
					break;
				case 3:
					ret = "" + d.GetDayOfYear();
					break;
				case 4:
					ret = "" + d.GetDay();
					break;
				case 5:
					// Week 1 is the week that contains January 1, and weeks start on Sunday.
					ret = "" + new GregorianCalendar().GetWeekOfYear(d.ToDateTime(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
					break;
				case 6:
					ret = d.ToString("dddd");
					break;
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
				default:
					throw new FunctionArgumentException(FnTextAlert.GetText("Invalid date-part string."));
			}
			return ret;
		}
	}
}

/*
 * Implements DATEPART: it checks for two or three string arguments, hands the date text to
 * DateValue.d, validates the optional week-start number, and then looks up the requested keyword
 * in a static table to choose a switch case that builds the result string. The table is filled
 * once in the static constructor and only read afterwards, so every instance shares it. The checks
 * run in a fixed order: argument count, empty date part, date text, datefirst, and only then the
 * keyword, so with several bad inputs the earliest check decides the message.
 */
using System;
using System.Globalization;

namespace Ldap.Scripts
{
	class DatePartFunction : FunctionBase, IFunction
	{
		/// <summary>
		/// Keyword-to-index table read by Evaluate; its indices 0 to 14 match the switch cases, and
		/// several spellings share one index, so year, yy and yyyy all lead to case 0.
		/// </summary>
		private static NameValueMap datePartMap;
		/// <summary>
		/// A static constructor runs once before the class is first used, so the table is complete
		/// before any Evaluate call.
		/// </summary>
		static DatePartFunction()
		{
			DatePartFunction.datePartMap = new NameValueMap();
			DatePartFunction.datePartMap.g("year", 0);
			DatePartFunction.datePartMap.g("yy", 0);
			DatePartFunction.datePartMap.g("yyyy", 0);
			DatePartFunction.datePartMap.g("quarter", 1);
			DatePartFunction.datePartMap.g("qq", 1);
			DatePartFunction.datePartMap.g("q", 1);
			DatePartFunction.datePartMap.g("month", 2);
			DatePartFunction.datePartMap.g("mm", 2);
			DatePartFunction.datePartMap.g("m", 2);
			DatePartFunction.datePartMap.g("dayofyear", 3);
			DatePartFunction.datePartMap.g("dy", 3);
			DatePartFunction.datePartMap.g("y", 3);
			DatePartFunction.datePartMap.g("day", 4);
			DatePartFunction.datePartMap.g("dd", 4);
			DatePartFunction.datePartMap.g("d", 4);
			DatePartFunction.datePartMap.g("week", 5);
			DatePartFunction.datePartMap.g("wk", 5);
			DatePartFunction.datePartMap.g("ww", 5);
			DatePartFunction.datePartMap.g("weekday", 6);
			DatePartFunction.datePartMap.g("dw", 6);
			DatePartFunction.datePartMap.g("hour", 7);
			DatePartFunction.datePartMap.g("hh", 7);
			DatePartFunction.datePartMap.g("minute", 8);
			DatePartFunction.datePartMap.g("mi", 8);
			DatePartFunction.datePartMap.g("n", 8);
			DatePartFunction.datePartMap.g("second", 9);
			DatePartFunction.datePartMap.g("ss", 9);
			DatePartFunction.datePartMap.g("s", 9);
			DatePartFunction.datePartMap.g("millisecond", 10);
			DatePartFunction.datePartMap.g("ms", 10);
			DatePartFunction.datePartMap.g("microsecond", 11);
			DatePartFunction.datePartMap.g("mcs", 11);
			DatePartFunction.datePartMap.g("nanosecond", 12);
			DatePartFunction.datePartMap.g("ns", 12);
			DatePartFunction.datePartMap.g("tzoffset", 13);
			DatePartFunction.datePartMap.g("tz", 13);
			DatePartFunction.datePartMap.g("iso_week", 14);
			DatePartFunction.datePartMap.g("isowk", 14);
			DatePartFunction.datePartMap.g("isoww", 14);
		}
		/// <summary>
		/// Returns fixed help markup; Evaluate never reads it, so editing the listed abbreviations
		/// here does not change which keywords are accepted.
		/// </summary>
		public string GetDescription()
		{
			string text = "<rsb:info title='DATEPART(datepart, date [,integer_datefirst])' desc='Returns a character string that represents the specified date part of the specified date.'><ns prefix=SqlDate         name=http://www.scripts.example/formatters/string /><input name='datepart' desc='The part of the date to return. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), millisecond (ms), microsecond (mcs), nanosecond (ns), TZoffset (tz), and ISO_WEEK (isowk,isoww).' req=true/><input name='date' desc='The datetime string.' req=true/><input name='datefirst' desc='The optional integer representing the first day of the week. The default is 7, Sunday.' /><output desc='The string that represents the specified date part of the specified date. '/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length >= 2;
			// Inside checked, integer overflow in the arithmetic below raises OverflowException
			// instead of wrapping.
			checked
			{
				if (!flag)
				{
					throw ErrorFactory.c(Xor.EQ(this), "You must set at least two parameters.", new object[0]);
				}
				flag = (args.Length <= 3);
				if (!flag)
				{
					throw ErrorFactory.c(Xor.EQ(this), "You can set at most three parameters.", new object[0]);
				}
				// A null or empty date part skips the whole body and reaches the throw at the end
				// of the block, before the date text is looked at.
				flag = (args[0] == null || args[0].Length <= 0);
				if (!flag)
				{
					string dateText = args[1];
					string dateFirstText = "";
					// Lowercasing makes the keyword lookup case-insensitive, so YYYY finds the
					// yyyy entry; ToLower follows the current culture.
					string datePart = args[0].ToLower();
					flag = (args.Length > 2);
					if (flag)
					{
						dateFirstText = args[2];
					}
					DateValue date;
					try
					{
						// Any exception here is replaced by one fixed message, so the underlying
						// cause is not passed on.
						date = DateValue.d(dateText);
					}
					catch (Exception)
					{
						throw ErrorFactory.c(Xor.EQ(this), "Invalid date-time string.", new object[0]);
					}
					int dateFirst = 7;
					bool isValid = false;
					try
					{
						// An empty or missing third argument keeps the default 7; an int.Parse
						// failure and a value outside 1 to 7 both end in the same error.
						flag = !(dateFirstText == null || dateFirstText.Length <= 0);
						if (flag)
						{
							dateFirst = int.Parse(dateFirstText);
						}
						flag = (dateFirst >= 1 && dateFirst <= 7);
						if (flag)
						{
							isValid = true;
						}
					}
					catch (Exception)
					{
						isValid = false;
					}
					flag = !isValid;
					if (flag)
					{
						throw ErrorFactory.c(Xor.EQ(this), "The datefirst parameter must be an integer from 1 to 7.", new object[0]);
					}
					// Turns the accepted value into a number whose value minus 1 is cast to
					// DayOfWeek: the default 7 becomes 7 % 7 + 1 = 1 and so DayOfWeek 0 (Sunday),
					// while 1 becomes 2 and so DayOfWeek 1 (Monday).
					dateFirst = dateFirst % 7 + 1;
					// -1 is never a key, so an unknown keyword falls through to the default case.
					int partIndex = -1;
					flag = DatePartFunction.datePartMap.ContainsKey(datePart);
					if (flag)
					{
						partIndex = (int)DatePartFunction.datePartMap.g(datePart);
					}
					switch (partIndex)
					{
						case 0:
							return date.q().ToString();
						case 1:
							// Groups the value that the month keywords return into quarters of
							// three using integer division: 5 gives (5 - 1) / 3 + 1 = 2, and 12
							// gives 4.
							return ((date.X() - 1) / 3 + 1).ToString();
						case 2:
							return date.X().ToString();
						case 3:
							return date.s().ToString();
						case 4:
							return date.O().ToString();
						case 5:
							// The week number comes from the current culture's calendar with
							// CalendarWeekRule.FirstDay and the chosen first weekday, so week 1 is
							// the one holding the first day of the year and may be short.
							return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.K(), CalendarWeekRule.FirstDay, (DayOfWeek)(dateFirst - 1)).ToString();
						case 6:
						{
							// Adds one to date.T() and then rotates so that dateFirst maps to 1:
							// with weekDay 1 and dateFirst 2 the first branch gives 1 - 2 + 8 = 7,
							// and with weekDay 3 and dateFirst 2 the second gives 3 - 2 + 1 = 2.
							int weekDay = date.T() + 1;
							flag = (weekDay < dateFirst);
							if (flag)
							{
								return (weekDay - dateFirst + 8).ToString();
							}
							return (weekDay - dateFirst + 1).ToString();
						}
						case 7:
							return date.I().ToString();
						case 8:
							return date.C().ToString();
						case 9:
							return date.y().ToString();
						case 10:
							return date.U().ToString();
						case 11:
							return date.ud("");
						case 12:
							return date.ud("");
						case 13:
							throw ErrorFactory.c(Xor.EQ(this), "TZoffset is not yet supported.", new object[0]);
						case 14:
							return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.K(), CalendarWeekRule.FirstDay, (DayOfWeek)(dateFirst - 1)).ToString();
						default:
							// Unlike the other errors, this one is built by ErrorFactory.O and
							// wrapped in a FunctionException.
							throw new FunctionException(ErrorFactory.O("Invalid date-part string.", new object[0]));
					}
				}
				throw ErrorFactory.c(Xor.EQ(this), "The date part cannot be null.", new object[0]);
			}
		}
	}
}

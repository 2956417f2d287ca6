/*
 * Converts spreadsheet cell values to DateTime and renders them through a fixed table of
 * spreadsheet number-format strings, and separately classifies a format string as datetime,
 * decimal, time, date or string. Numeric values are treated as day serials: t dispatches on the
 * value's type, FromSerial adjusts for the 1904 system and the early-1900 day shift, and Y turns
 * the serial into ticks. p chains O, t and the format table. C drives the nested QK tokenizer,
 * which yields QF tokens, and checks them against the static token lists that the static
 * constructor fills.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace lordaro
{
	internal sealed class VfS
	{
		private static string[] dateFormats;

		private static string[] monthNames;

		private static string[] monthAbbreviations;

		/// <summary>
		/// Sunday comes first, matching p's dayOfWeek, which runs 1 to 7 from Sunday.
		/// </summary>
		private static string[] dayNames;

		private static string[] amPmTokens;

		/// <summary>
		/// C checks tokens against this list; QK keeps its own copy with the same entries for
		/// matching.
		/// </summary>
		private static string[] exponentTokens;

		private static long unixEpochTicks;

		private static long ticksPerMillisecond;


		/// <summary>
		/// Writes the converted date into output[0] and returns whether conversion succeeded, so
		/// output needs at least one slot. Every numeric type, and bool as 0 or 1, goes through
		/// ConvertSerial as a day serial. Strings go through DateTime.Parse with the current
		/// culture, and a DateTime is stored as is. Any other type returns false without touching
		/// output.
		/// </summary>
		public static bool t(object value, DateTime[] output, bool use1904, bool nullAsZero)
		{
			bool result;
			
			// A null value fails unless nullAsZero is set, in which case it is treated as serial
			// 0.
			if (value == null)
			{
				if (!nullAsZero)
				{
					result = false;
					return result;
				}
				value = 0.0;
			}
			if (value is double)
			{
				result = VfS.ConvertSerial((double)value, output, use1904);
				return result;
			}
			if (value is float)
			{
				result = VfS.ConvertSerial((double)((float)value), output, use1904);
				return result;
			}
			if (value is short)
			{
				result = VfS.ConvertSerial((double)((short)value), output, use1904);
				return result;
			}
			if (value is int)
			{
				result = VfS.ConvertSerial((double)((int)value), output, use1904);
				return result;
			}
			if (value is byte)
			{
				result = VfS.ConvertSerial((double)((byte)value), output, use1904);
				return result;
			}
			if (value is char)
			{
				result = VfS.ConvertSerial((double)((char)value), output, use1904);
				return result;
			}
			if (value is long)
			{
				result = VfS.ConvertSerial((double)((long)value), output, use1904);
				return result;
			}
			bool matches = value is bool;
			if (matches)
			{
				result = VfS.ConvertSerial((double)(((bool)value) ? 1 : 0), output, use1904);
				return result;
			}
			
			if (value is string)
			{
				try
				{
					// Parse failures of any kind are caught and reported as false.
					output[0] = DateTime.Parse((string)value, CultureInfo.CurrentCulture);
					result = true;
					return result;
				}
				catch (Exception)
				{
					result = false;
					return result;
				}
			}
			if (value is DateTime)
			{
				output[0] = (DateTime)value;
				result = true;
				return result;
			}
			bool isDecimal = value is decimal;
			if (isDecimal)
			{
				result = VfS.ConvertSerial((double)((decimal)value), output, use1904);
				return result;
			}
			if (value is sbyte)
			{
				result = VfS.ConvertSerial((double)((sbyte)value), output, use1904);
				return result;
			}
			if (value is uint)
			{
				result = VfS.ConvertSerial((double)((uint)value), output, use1904);
				return result;
			}
			if (value is ushort)
			{
				result = VfS.ConvertSerial((double)((ushort)value), output, use1904);
				return result;
			}
			matches = value is ulong;
			if (matches)
			{
				result = VfS.ConvertSerial((double)((ulong)value), output, use1904);
				return result;
			}
			
			result = false;
			return result;
		}

		/// <summary>
		/// Wraps FromSerial so that a result DateTime cannot hold, such as a serial far enough
		/// below zero to make Y's constructor throw, yields false instead of an exception; output
		/// keeps its previous value then.
		/// </summary>
		private static bool ConvertSerial(double serial, DateTime[] output, bool use1904)
		{
			bool result = true;
			try
			{
				output[0] = VfS.FromSerial(serial, use1904);
			}
			catch
			{
				result = false;
			}
			return result;
		}

		private static DateTime FromSerial(double serial, bool use1904)
		{
			
			// Serials past the last day DateTime can hold are returned as DateTime.MaxValue before
			// any offset is added.
			if (serial > 2958465.99)
			{
				return DateTime.MaxValue;
			}
			if (use1904)
			{
				// Shifts a 1904-system serial onto the scale Y expects: serial 0 becomes 1462,
				// which Y maps to 1 January 1904.
				serial += 1462.0;
			}
			// Y's scale has no 29 February 1900, which the 1900 numbering counts as serial 60, so
			// serials below 60 move one day later: serial 1 becomes 2, which is 1 January 1900,
			// and 59 becomes 60, which is 28 February, while 61 stays 1 March 1900.
			bool beforeLeapDay = serial < 60.0;
			if (beforeLeapDay)
			{
				serial += 1.0;
			}
			return VfS.Y(serial);
		}

		/// <summary>
		/// Formats a numeric string as a date or time for one of the format strings below. If the
		/// text does not parse as a number through O, if the date conversion fails, or if the
		/// format is not listed, value is returned unchanged. Matching is exact and case-sensitive,
		/// so a format that differs only by a locale prefix or a trailing ";@" falls through.
		/// </summary>
		public static string p(string value, string format, bool use1904)
		{
			int day = 0;
			int month = 0;
			int year = 0;
			int hour12 = 0;
			int hour = 0;
			int minute = 0;
			int second = 0;
			int dayOfWeek = 0;
			string amPm = "";
			double[] serial;
			DateTime[] dates;

			double[] serialHolder = new double[1];
			serial = serialHolder;
			if (!VfS.O(value, serial))
			{
				return value;
			}
			DateTime[] dateHolder = new DateTime[1];
			dateHolder[0] = default(DateTime);
			dates = dateHolder;
			// The boxed double is never null, so nullAsZero plays no part and t always takes the
			// serial path.
			if (!VfS.t(serial[0], dates, use1904, false))
			{
				return value;
			}

			day = dates[0].Day;
			month = dates[0].Month;
			year = dates[0].Year;
			hour = dates[0].Hour;
			minute = dates[0].Minute;
			second = dates[0].Second;
			// DayOfWeek counts Sunday as 0; adding one gives 1 to 7, so dayNames[dayOfWeek - 1]
			// picks Sunday first.
			dayOfWeek = (int)dates[0].DayOfWeek + 1;
			// The designator and the 12-hour value come from DateTime formatting in the current
			// culture, so amPm may be empty in a culture without designators. A lone custom
			// specifier needs the % prefix, or it would be read as a standard format.
			amPm = dates[0].ToString("tt");
			hour12 = int.Parse(dates[0].ToString("%h"));

			string result;
			if (format.Equals("m/d/yyyy") || format.Equals("m/d/yyyy;@"))
			{
				result = month.ToString() + "/" + day.ToString() + "/" + year.ToString();
			}
			else if (format.Equals("m/d;@"))
			{
				result = month.ToString() + "/" + day.ToString();
			}
			else if (format.Equals("m/d/yy;@"))
			{
				string shortYear = year.ToString();
				// VSV.l gets the bounds of the last two characters of the year text; every
				// two-digit-year branch below makes the same call.
				shortYear = VSV.l(shortYear, shortYear.Length - 2, shortYear.Length);
				result = string.Concat(new object[]
				{
					month,
					"/",
					day,
					"/",
					shortYear
				});
			}
			else if (format.Equals("[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy"))
			{
				// Weekday and month are spelled out from the static tables; only the day is
				// zero-padded.
				string dayName = VfS.dayNames[dayOfWeek - 1];
				string monthName = VfS.monthNames[month - 1];
				string dayText = day.ToString();
				if (dayText.Length < 2)
				{
					dayText = "0" + dayText;
				}
				result = string.Concat(new object[]
				{
					dayName,
					",",
					monthName,
					" ",
					dayText,
					",",
					year.ToString()
				});
			}
			else if (format.Equals("mm/dd/yy;@"))
			{
				string shortYear = year.ToString();
				shortYear = VSV.l(shortYear, shortYear.Length - 2, shortYear.Length);
				string monthText = month.ToString();
				string dayText = day.ToString();
				if (monthText.Length < 2)
				{
					monthText = "0" + monthText;
				}
				if (dayText.Length < 2)
				{
					dayText = "0" + dayText;
				}
				result = string.Concat(new string[]
				{
					monthText,
					"/",
					dayText,
					"/",
					shortYear
				});
			}
			else if (format.Equals("[$-409]d\\-mmm;@") || format.Equals("d-mmm") || format.Equals("[$-40C]d\\-mmm;@"))
			{
				string monthName = VfS.monthAbbreviations[month - 1];
				result = string.Concat(new string[]
				{
					day.ToString(),
					"-",
					monthName
				});
			}
			else if (format.Equals("[$-409]d\\-mmm\\-yy;@") || format.Equals("d-mmm-yy"))
			{
				string monthName = VfS.monthAbbreviations[month - 1];
				string shortYear = year.ToString();
				shortYear = VSV.l(shortYear, shortYear.Length - 2, shortYear.Length);
				result = string.Concat(new object[]
				{
					day,
					"-",
					monthName,
					"-",
					shortYear
				});
			}
			else if (format.Equals("[$-409]dd\\-mmm\\-yy;@"))
			{
				string monthName = VfS.monthAbbreviations[month - 1];
				string shortYear = year.ToString();
				shortYear = VSV.l(shortYear, shortYear.Length - 2, shortYear.Length);
				string dayText = day.ToString();
				if (dayText.Length < 2)
				{
					dayText = "0" + dayText;
				}
				result = string.Concat(new string[]
				{
					dayText,
					"-",
					monthName,
					"-",
					shortYear
				});
			}
			else if (format.Equals("[$-409]mmm\\-yy;@") || format.Equals("mmm-yy"))
			{
				string monthName = VfS.monthAbbreviations[month - 1];
				string shortYear = year.ToString();
				shortYear = VSV.l(shortYear, shortYear.Length - 2, shortYear.Length);
				result = monthName + "-" + shortYear;
			}
			else if (format.Equals("[$-409]mmmm\\-yy;@"))
			{
				string monthName = VfS.monthNames[month - 1];
				string shortYear = year.ToString();
				shortYear = VSV.l(shortYear, shortYear.Length - 2, shortYear.Length);
				result = monthName + "-" + shortYear;
			}
			else if (format.Equals("[$-409]mmmm\\ d\\,\\ yyyy;@"))
			{
				string monthName = VfS.monthNames[month - 1];
				result = string.Concat(new object[]
				{
					monthName,
					" ",
					day,
					", ",
					year
				});
			}
			else if (format.Equals("[$-409]mmmmm;@"))
			{
				// The single letter is the first character of the abbreviation, so January, June
				// and July all give J.
				string monthLetter = VfS.monthAbbreviations[month - 1].Substring(0, 1);
				result = monthLetter;
			}
			else if (format.Equals("[$-409]mmmmm\\-yy;@"))
			{
				string monthLetter = VfS.monthAbbreviations[month - 1].Substring(0, 1);
				string shortYear = year.ToString();
				shortYear = VSV.l(shortYear, shortYear.Length - 2, shortYear.Length);
				result = monthLetter + "-" + shortYear;
			}
			else if (format.Equals("[$-409]d\\-mmm\\-yyyy;@"))
			{
				string monthName = VfS.monthAbbreviations[month - 1];
				result = string.Concat(new object[]
				{
					day,
					"-",
					monthName,
					"-",
					year
				});
			}
			else if (format.Equals("[$-409]m/d/yy\\ h:mm\\ AM/PM;@"))
			{
				string shortYear = year.ToString();
				shortYear = VSV.l(shortYear, shortYear.Length - 2, shortYear.Length);
				string minuteText = minute.ToString();
				if (minuteText.Length < 2)
				{
					minuteText = "0" + minuteText;
				}
				result = string.Concat(new object[]
				{
					month,
					"/",
					day,
					"/",
					shortYear,
					" ",
					hour12,
					":",
					minuteText,
					" ",
					amPm
				});
			}
			else if (format.Equals("m/d/yy\\ h:mm;@"))
			{
				string shortYear = year.ToString();
				shortYear = VSV.l(shortYear, shortYear.Length - 2, shortYear.Length);
				string minuteText = minute.ToString();
				if (minuteText.Length < 2)
				{
					minuteText = "0" + minuteText;
				}
				result = string.Concat(new object[]
				{
					month,
					"/",
					day,
					"/",
					shortYear,
					" ",
					hour,
					":",
					minuteText
				});
			}
			else if (format.Equals("m/d/yyyy h:mm"))
			{
				string minuteText = minute.ToString();
				if (minuteText.Length < 2)
				{
					minuteText = "0" + minuteText;
				}
				result = string.Concat(new object[]
				{
					month,
					"/",
					day,
					"/",
					year,
					" ",
					hour,
					":",
					minuteText
				});
			}
			else if (format.Equals("[$-409]h:mm\\ AM/PM;@") || format.Equals("h:mm AM/PM"))
			{
				string minuteText = minute.ToString();
				if (minuteText.Length < 2)
				{
					minuteText = "0" + minuteText;
				}
				result = string.Concat(new object[]
				{
					hour12,
					":",
					minuteText,
					" ",
					amPm
				});
			}
			else if (format.Equals("h:mm:ss;@") || format.Equals("h:mm:ss"))
			{
				string minuteText = minute.ToString();
				if (minuteText.Length < 2)
				{
					minuteText = "0" + minuteText;
				}
				string secondText = second.ToString();
				if (secondText.Length < 2)
				{
					secondText = "0" + secondText;
				}
				result = string.Concat(new object[]
				{
					hour,
					":",
					minuteText,
					":",
					secondText
				});
			}
			else if (format.Equals("h:mm") || format.Equals("h:mm;@"))
			{
				string minuteText = minute.ToString();
				if (minuteText.Length < 2)
				{
					minuteText = "0" + minuteText;
				}
				result = hour.ToString() + ":" + minuteText;
			}
			else if (format.Equals("[$-409]h:mm:ss\\ AM/PM;@") || format.Equals("h:mm:ss AM/PM") || format.Equals("[$-F400]h:mm:ss\\ AM/PM"))
			{
				string minuteText = minute.ToString();
				if (minuteText.Length < 2)
				{
					minuteText = "0" + minuteText;
				}
				string secondText = second.ToString();
				if (secondText.Length < 2)
				{
					secondText = "0" + secondText;
				}
				result = string.Concat(new object[]
				{
					hour12,
					":",
					minuteText,
					":",
					secondText,
					" ",
					amPm
				});
			}
			else if (format.Equals("mm:ss.0;@"))
			{
				string minuteText = minute.ToString();
				if (minuteText.Length < 2)
				{
					minuteText = "0" + minuteText;
				}
				string secondText = second.ToString();
				if (secondText.Length < 2)
				{
					secondText = "0" + secondText;
				}
				// Tenths of a second are not computed; the fraction is written as a fixed ".0".
				result = minuteText + ":" + secondText + ".0";
			}
			else if (format.Equals("[h]:mm:ss;@") || format.Equals("[h]:mm:ss"))
			{
				string minuteText = minute.ToString();
				if (minuteText.Length < 2)
				{
					minuteText = "0" + minuteText;
				}
				string secondText = second.ToString();
				if (secondText.Length < 2)
				{
					secondText = "0" + secondText;
				}
				// Adds 24 for each whole day of the raw serial to the hour of day: serial 1.5
				// gives hour 12 plus 24, shown as 36:00:00. The unshifted serial is used, so the
				// 1904 and early-1900 adjustments do not reach this count.
				int totalHours = hour + (int)serial[0] * 24;
				result = string.Concat(new object[]
				{
					totalHours,
					":",
					minuteText,
					":",
					secondText
				});
			}
			else
			{
				// Unrecognized formats return the input text, not the parsed number.
				result = value;
			}
			return result;
		}

		/// <summary>
		/// Parses text with any number style under the invariant culture into output[0] and returns
		/// TryParse's result; on failure output[0] is set to 0.
		/// </summary>
		public static bool O(string text, double[] output)
		{
			bool result = double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out output[0]);
			return result;
		}

		

		/// <summary>
		/// Counts days from day 693593 of DateTime's calendar, which is 30 December 1899, so serial
		/// 2 is 1 January 1900 and the fraction is the time of day. The serial is first rounded to
		/// whole milliseconds, half away from zero.
		/// </summary>
		public static DateTime Y(double serial)
		{
			int millisecondsPerDay = 86400000;
			long ticksPerMs = 10000L;
			long ticksPerDay = 864000000000L;
			int daysTo1899 = 693593;
			long offsetTicks = (long)daysTo1899 * ticksPerDay;
			long milliseconds = (long)(serial * (double)millisecondsPerDay + ((serial >= 0.0) ? 0.5 : -0.5));
			
			bool negative = milliseconds < 0L;
			if (negative)
			{
				// Keeps the fraction of a negative serial as a time after midnight. For example,
				// -1.25 gives -108000000 ms; the remainder -21600000, doubled and subtracted,
				// leaves -64800000 ms, or -0.75 days, which is 29 December 1899 at 06:00.
				milliseconds -= milliseconds % (long)millisecondsPerDay * 2L;
			}
			// The base offset is added in milliseconds and then scaled to 100-nanosecond ticks, so
			// the result is whole milliseconds. Ticks below zero or past DateTime's range make the
			// constructor throw, which ConvertSerial catches.
			milliseconds += offsetTicks / ticksPerMs;
			milliseconds *= ticksPerMs;
			DateTime result = new DateTime(milliseconds);
			return result;
		}

		/// <summary>
		/// Linear search using string.Equals, so case matters; an empty tokens array returns false.
		/// </summary>
		private static bool ContainsToken(string token, string[] tokens)
		{
			int index = 0;
			while (index < tokens.Length)
			{
				bool found = tokens[index].Equals(token);
				if (found)
				{
					return true;
				}
				index++;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds a string from the tokenizer's characters by appending each one to a VSg
		/// builder.
		/// </summary>
		private static string JoinChars(char[] chars)
		{
			VSg builder = new VSg();
			char[] array = chars;
			for (int i = 0; i < array.Length; i++)
			{
				char ch = array[i];
				builder.oo(ch);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Classifies a number-format string by scanning its kind-3 tokens from QK, so bracketed,
		/// quoted, escaped and padding tokens are skipped. Each token may set a flag, and the flags
		/// are ranked at the end: datetime, then decimal, then time, then date, else string.
		/// </summary>
		public static string C(string format)
		{
			bool isNumber = false;
			bool isDateTime = false;
			bool isDate = false;
			bool isTime = false;
			try
			{
				VfS.QK tokenizer = new VfS.QK(format);
				VfS.QF token = default(VfS.QF);
				// Kind 4 is the end marker QF.D, but the tokenizer also returns it for an empty
				// quoted or bracketed section and for a trailing backslash, underscore or
				// asterisk, which ends the scan there.
				while ((token = tokenizer.I()).u != 4)
				{
					bool matches = token.u != 3;
					if (!matches)
					{
						// The character tests below use only the token's first character.
						char first = token.O.ToCharArray()[0];
						// The systime and sysdate tests look at the whole format rather than the
						// token, so they answer alike for every token; while one holds, the
						// per-token tests after it are never reached.
						matches = (dN.LT(format, "systime", true) && !dN.LT(format, "d", true));
						if (matches)
						{
							isTime = true;
						}
						else
						{
							matches = ((dN.LT(format, "sysdate", true) && !dN.LT(format, "h", true) && dN.LT(format, "d", true)) || (dN.LT(format, "yyyy", true) && dN.LT(format, "m", true) && dN.LT(format, "d", true) && !dN.LT(format, "h", true)));
							if (matches)
							{
								isDate = true;
							}
							else
							{
								// Numeric placeholder characters, digits and exponent tokens mark
								// a number.
								matches = ("#0?%,.Ee".IndexOf(first) >= 0 || char.IsDigit(first) || VfS.ContainsToken(token.O, VfS.exponentTokens));
								if (matches)
								{
									isNumber = true;
								}
								else
								{
									// A date or time letter or an AM/PM token sets isDateTime only
									// when the dN.LT checks on the format for "d" and "h" both
									// hold; otherwise the token sets no flag.
									matches = ("ymdhsYMDHS".IndexOf(first) >= 0 || VfS.ContainsToken(token.O, VfS.amPmTokens));
									if (matches)
									{
										matches = (dN.LT(format, "d", true) && dN.LT(format, "h", true));
										if (matches)
										{
											isDateTime = true;
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			// A swallowed exception only ends the scan, so flags already set still decide the
			// result.
			string result;
			if (isDateTime)
			{
				result = "datetime";
			}
			else if (isNumber)
			{
				result = "decimal";
			}
			else if (isTime)
			{
				result = "time";
			}
			else if (isDate)
			{
				result = "date";
			}
			else
			{
				result = "string";
			}
			return result;
		}

		public VfS()
		{
		}

		/// <summary>
		/// Fills the lookup tables. monthNames and monthAbbreviations run January to December and p
		/// indexes them with month - 1, so each must keep twelve entries in calendar order.
		/// </summary>
		static VfS()
		{
			string[] array = new string[19];
			array[0] = "EEE, d MMM yy HH:mm:ss Z";
			array[1] = "EEE, d MMM yyyy HH:mm:ss Z";
			array[2] = "d MMM yy HH:mm:ss Z";
			array[3] = "d MMM yyyy HH:mm:ss Z";
			array[4] = "MM/dd/yyyy HH:mm:ss";
			array[5] = "EEEE, MMMM dd, yyyy h:mm:ss a";
			array[6] = "yyyy'-'MM'-'dd'T'HH':'mm':'ss";
			array[7] = "yyyy'-'MM'-'dd HH':'mm':'ss'Z'";
			array[8] = "M/d/yyyy hh:mm:ss a";
			array[9] = "M/d/yyyy hh:mm a";
			array[10] = "EEEE, MMMM dd, yyyy h:mm:ss a";
			array[11] = "EEEE, MMMM dd yyyy h:mm a";
			array[12] = "yyMMddHHmmssZ";
			array[13] = "yyyyMMddHHmmssZ";
			array[14] = "yyyyMMddHHmmss'Z'";
			array[15] = "yyMMddHHmmss'Z'";
			array[16] = "yyMMddHHmmsszzzz";
			array[17] = "yyyyMMddHHmmsszzzz";
			array[18] = "dd-MMM-yyyy HH:mm:ss";
			VfS.dateFormats = array;
			array = new string[12];
			array[0] = "January";
			array[1] = "February";
			array[2] = "March";
			array[3] = "April";
			array[4] = "May";
			array[5] = "June";
			array[6] = "July";
			array[7] = "August";
			array[8] = "September";
			array[9] = "October";
			array[10] = "November";
			array[11] = "December";
			VfS.monthNames = array;
			array = new string[12];
			array[0] = "Jan";
			array[1] = "Feb";
			array[2] = "Mar";
			array[3] = "Apr";
			array[4] = "May";
			array[5] = "Jun";
			array[6] = "Jul";
			array[7] = "Aug";
			array[8] = "Sep";
			array[9] = "Oct";
			array[10] = "Nov";
			array[11] = "Dec";
			VfS.monthAbbreviations = array;
			array = new string[7];
			array[0] = "Sunday";
			array[1] = "Monday";
			array[2] = "Tuesday";
			array[3] = "Wednesday";
			array[4] = "Thursday";
			array[5] = "Friday";
			array[6] = "Saturday";
			VfS.dayNames = array;
			array = new string[4];
			array[0] = "AM/PM";
			array[1] = "am/pm";
			array[2] = "A/P";
			array[3] = "a/p";
			VfS.amPmTokens = array;
			array = new string[6];
			array[0] = "E+";
			array[1] = "E-";
			array[2] = "e+";
			array[3] = "e-";
			array[4] = "E";
			array[5] = "e";
			VfS.exponentTokens = array;
			unixEpochTicks = 621355968000000000L;
			ticksPerMillisecond = 10000L;
		}

		/// <summary>
		/// A token, with u as its kind and O as its text. QK produces kind 1 for bracket contents,
		/// 2 for literal text, 3 for formatting codes and 4 for end of input.
		/// </summary>
		public sealed class QF
		{
			public int u;

			public string O;

			public QF(int kind, string text)
			{
				u = kind;
				this.O = text;
			}

			/// <summary>
			/// Shared end-of-input token, tested by its kind 4 rather than by reference. Its fields
			/// are public, so changing them would affect every tokenizer.
			/// </summary>
			public static VfS.QF D = new VfS.QF(4, "");
		}

		/// <summary>
		/// Walks a format string left to right, one token per call to I. position is the only state
		/// that advances, and current holds the last token returned.
		/// </summary>
		public sealed class QK
		{
			private char[] chars;

			private int position;

			private VfS.QF current;

			private string[] amPmPatterns = new string[]
			{
				"AM/PM",
				"am/pm",
				"A/P",
				"a/p"
			};

			/// <summary>
			/// Two-character patterns come before their one-letter forms, so "E+" is matched whole
			/// rather than as "E".
			/// </summary>
			private string[] exponentPatterns = new string[]
			{
				"E+",
				"E-",
				"e+",
				"e-",
				"E",
				"e"
			};


			public QK(string format)
			{
				chars = format.ToCharArray();
				position = 0;
				this.current = VfS.QF.D;
			}
		
			
			/// <summary>
			/// Returns the next token, or QF.D once the input is used up; later calls keep
			/// returning QF.D.
			/// </summary>
			public VfS.QF I()
			{
				VfS.QF result;
				if (this.C())
				{
					this.current = VfS.QF.D;
					result = VfS.QF.D;
				}
				else
				{
					char c = this.Peek();
					this.current = VfS.QF.D;
					// A backslash makes the next character a kind-2 literal; a backslash at the
					// very end yields QF.D.
					if (c == '\\')
					{
						this.Next();
						if (!this.C())
						{
							this.current = new VfS.QF(2, this.Next().ToString());
						}
					}
					else if (c == '"')
					{
						this.Next();
						this.current = this.N();
					}
					else if (c == '[')
					{
						this.Next();
						this.current = this.M();
					}
					else if (c == '_')
					{
						this.Next();
						if (!this.C())
						{
							this.Next();
							this.current = new VfS.QF(2, " ");
						}
					}
					else if (c == '*')
					{
						this.Next();
						if (!this.C())
						{
							this.current = new VfS.QF(3, (c + this.Next()).ToString());
						}
					}
					else if (char.IsDigit(c))
					{
						// A run of digits becomes one kind-3 token via Y.
						this.current = this.Y();
					}
					else
					{
						// e does not move position, so a matched AM/PM or exponent pattern is
						// consumed here by its length. Any other character becomes a one-character
						// kind-3 token.
						this.current = this.e();
						if (this.current.u == 3)
						{
							this.position += this.current.O.Length;
						}
						else
						{
							this.Next();
							this.current = new VfS.QF(3, c.ToString());
						}
					}
					result = this.current;
				}
				return result;
			}


			/// <summary>
			/// Tests each AM/PM pattern, then each exponent pattern, against what VYN.Y returns for
			/// the joined text at the current position. The first match comes back as a kind-3
			/// token without being consumed; if none matches, the result is QF.D.
			/// </summary>
			public VfS.QF e()
			{
				for (int i = 0; i < this.amPmPatterns.Length; i++)
				{
					string text = this.amPmPatterns[i];
					bool skip = this.position >= this.chars.Length || !VYN.Y(VfS.JoinChars(this.chars), this.position).StartsWith(text);
					if (!skip)
					{
						return new VfS.QF(3, text);
					}
				}
				for (int i = 0; i < this.exponentPatterns.Length; i++)
				{
					string text = this.exponentPatterns[i];
					bool skip = this.position >= this.chars.Length || !VYN.Y(VfS.JoinChars(this.chars), this.position).StartsWith(text);
					if (!skip)
					{
						return new VfS.QF(3, text);
					}
				}
				return VfS.QF.D;
			}

			/// <summary>
			/// Reads a quoted section after the opening quote, consuming the closing quote; an
			/// unclosed quote runs to the end. An empty section returns QF.D.
			/// </summary>
			public VfS.QF N()
			{
				VSg builder = new VSg();
				while (!this.C())
				{
					char c = this.Next();
					if (c == '"')
					{
						break;
					}
					builder.oo(c);
				}
				return (builder.M() > 0) ? new VfS.QF(2, builder.ToString()) : VfS.QF.D;
			}

			public bool C()
			{
				bool result = this.position >= this.chars.Length;
				return result;
			}

			public VfS.QF Y()
			{
				VSg builder = new VSg();
				while (!this.C())
				{
					char c = this.Next();
					if (char.IsDigit(c))
					{
						builder.oo(c);
					}
					else
					{
						this.r();
						break;
					}
				}
				return (builder.M() > 0) ? new VfS.QF(3, builder.ToString()) : VfS.QF.D;
			}

			/// <summary>
			/// Reads bracket contents as a kind-1 token, consuming the closing bracket; empty
			/// brackets give QF.D.
			/// </summary>
			public VfS.QF M()
			{
				VSg builder = new VSg();
				while (!this.C())
				{
					char c = this.Next();
					if (c == ']')
					{
						break;
					}
					builder.oo(c);
				}
				return (builder.M() > 0) ? new VfS.QF(1, builder.ToString()) : VfS.QF.D;
			}

			/// <summary>
			/// Throws at end of input; every call in this class comes after a C check.
			/// </summary>
			private char Next()
			{
				if (this.C())
				{
					throw new Exception("End of input text was reached.");
				}
				char result = this.chars[this.position++];
				return result;
			}

			private char Peek()
			{
				char result = this.chars[this.position];
				return result;
			}

			/// <summary>
			/// In this class only Y calls it, right after a Next, so position stays non-negative.
			/// </summary>
			public void r()
			{
				this.position--;
			}
		}
	}
}

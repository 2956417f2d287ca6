using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace AttributeFormatters
{
	internal class DateElement
	{
		private DateTime date;

		public DateElement()
		{
			// DateTime.Now gives local time with kind Local, and the value is taken once at
			// construction.
			date = DateTime.Now;
		}

		public DateElement(long ticks) : this(ticks, false)
		{
		}

		public DateElement(long ticks, bool isFileTime)
		{
			if (isFileTime)
			{
				// File time is read as UTC (100 ns units from 1601) and then shown in local time,
				// so the same number gives a different wall-clock time on machines in other zones.
				date = DateTime.FromFileTimeUtc(ticks).ToLocalTime();
			}
			else
			{
				date = new DateTime(ticks);
			}
		}

		public DateElement(long ticks, bool isFileTime, bool asLocal) : this(ticks, isFileTime)
		{
			if (asLocal)
			{
				date = DateTime.SpecifyKind(date, DateTimeKind.Local);
			}
			else
			{
				// The value is first shifted to local time and then labelled as UTC. The clock
				// reading and the kind label therefore disagree by the local offset.
				date = date.ToLocalTime();
				date = DateTime.SpecifyKind(date, DateTimeKind.Utc);
			}
		}

		public DateElement(DateTime value)
		{
			date = value;
		}

		public DateElement(int year, int month, int day)
		{
			date = new DateTime(year, month, day);
		}

		public DateElement(int year, int month, int day, int hour, int minute, int second)
		{
			date = new DateTime(year, month, day, hour, minute, second);
		}

		public DateElement(int year, int month, int day, int hour, int minute, int second, int millisecond)
		{
			date = new DateTime(year, month, day, hour, minute, second, millisecond);
		}

		/// <summary>Parses the given date/time value (in local time).</summary>
		/// <param name="value">Date value.</param>
		/// <returns>Date element.</returns>
		public static DateElement Parse(string value)
		{
			DateElement result = Parse(value, false);
			return result;
		}

		/// <summary>Parses the given date/time value in the current culture.</summary>
		/// <param name="value">Date value.</param>
		/// <param name="returnAsUtc">When true, the value is assumed to be in Coordinated Universal Time (UTC) (=GMT).</param>
		/// <param name="returnMinValueOnError">Not used.</param>
		/// <returns>Date element.</returns>
		public static DateElement ParseInCurrentCulture(string value, bool returnAsUtc, bool returnMinValueOnError)
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			DateElement result = ParseInCulture(value, returnAsUtc, culture);
			return result;
		}

		/// <summary>Parses the given date/time value in the invariant (not culture-specific)
		/// culture.</summary>
		/// <param name="value">Date value.</param>
		/// <param name="returnAsUtc">When true, the value is assumed to be in Coordinated Universal Time (UTC) (=GMT).</param>
		/// <returns>Date element.</returns>
		public static DateElement Parse(string value, bool returnAsUtc)
		{
			DateElement result = ParseInCulture(value, returnAsUtc, CultureInfo.InvariantCulture);
			return result;
		}

		/// <summary>Parses the given date/time value in the provided culture.</summary>
		/// <param name="value">Date value.</param>
		/// <param name="returnAsUtc">When true, the value is assumed to be in Coordinated Universal Time (UTC) (=GMT).</param>
		/// <param name="culture">Culture information providing the used locale.</param>
		/// <returns>Date element.</returns>
		public static DateElement ParseInCulture(string value, bool returnAsUtc, CultureInfo culture)
		{
			// A throwaway instance holding the current time is created only to call the instance
			// parser. Its own value is never part of the result.
			DateElement parser = new DateElement();
			DateElement result = parser.ParseFlexible(value, returnAsUtc, culture);
			return result;
		}

		/// <summary>Parses the given date/time value (in local time) using the provided format.</summary>
		/// <param name="value">Date value.</param>
		/// <param name="format">Value date-time format.</param>
		/// <returns>Date element.</returns>
		public static DateElement ParseWithFormat(string value, string format)
		{
			DateElement result = ParseWithFormatOptions(value, format, false);
			return result;
		}

		/// <summary>Parses the given date/time value using the provided format.</summary>
		/// <param name="value">Date value.</param>
		/// <param name="format">Value date-time format.</param>
		/// <param name="returnAsUtc">When true, the value will be returned in Coordinated Universal Time (UTC) (=GMT).</param>
		/// <returns>Date element.</returns>
		public static DateElement ParseWithFormatOptions(string value, string format, bool returnAsUtc)
		{
			DateElement result = ParseWithFormatFlags(value, format, returnAsUtc, true);
			return result;
		}

		/// <summary>Parses the given date/time value using the provided format.</summary>
		/// <param name="value">Date value.</param>
		/// <param name="format">Value date-time format.</param>
		/// <param name="returnAsUtc">When true, the value will be returned in Coordinated Universal Time (UTC) (=GMT).</param>
		/// <param name="returnCurTimeOnError">Not used.</param>
		/// <returns>Date element.</returns>
		public static DateElement ParseWithFormatFlags(string value, string format, bool returnAsUtc, bool returnCurTimeOnError)
		{
			DateElement result = ParseWithFormatList(value, format, returnAsUtc, returnCurTimeOnError, true, CultureInfo.InvariantCulture);
			return result;
		}

		/// <summary>Parses the given date/time value using the provided format and culture.</summary>
		/// <param name="value">Date value.</param>
		/// <param name="format">(Multi-) value date-time format, separated by semi-colons.</param>
		/// <param name="returnAsUtc">When true, the value will be returned in Coordinated Universal Time (UTC) (=GMT).</param>
		/// <param name="returnCurTimeOnError">Not used.</param>
		/// <param name="throwOnError">When true, an exception is thrown if the value does not match the last listed format.</param>
		/// <param name="culture">Culture information providing the used locale.</param>
		/// <returns>Date element.</returns>
		public static DateElement ParseWithFormatList(string value, string format, bool returnAsUtc, bool returnCurTimeOnError, bool throwOnError, CultureInfo culture)
		{
			DateElement result = null;
			if (!ParseHelper.IsNullOrEmpty(format))
			{
				string[] formats = ParseHelper.Split(format, true, ';');
				int index = 0;
				while (index < formats.Length)
				{
					try
					{
						string currentFormat = formats[index];
						value = CleanTimeZone(value);
						// This compares the current entry. When the value is not numeric, the
						// loop runs on and no format is recorded.
						if (currentFormat.Equals("UNIX"))
						{
							// The 0.5 default acts as a "not a number" marker, because a
							// whole-second Unix value is never 0.5. A real fractional value of
							// exactly 0.5 would be treated as a failure. Fractions are truncated
							// by the long cast.
							double seconds = ParseHelper.ParseDouble(value, 0.5);
							if (seconds != 0.5)
							{
								DateElement unixResult = FromUnixSeconds((long)seconds);
								return unixResult;
							}
						}
						else
						{
							if (returnAsUtc)
							{
								result = new DateElement(DateTime.ParseExact(value, currentFormat, culture, DateTimeStyles.AssumeUniversal));
							}
							else
							{
								result = new DateElement(DateTime.ParseExact(value, currentFormat, culture));
							}

							// Records which format matched for this value length. ParseFlexible
							// later tries that format first for any value of the same length.
							AddParseFormat(value.Length, currentFormat);
							break;
						}
					}
					catch (Exception)
					{
						// Only a failure on the last listed format can throw. Earlier failures
						// move on to the next format. When throwOnError is false, all failures
						// drop through to the flexible parser below.
						if ((index + 1) == formats.Length && throwOnError)
						{
							throw new ParseException("Error parsing Date value [" + value + "].");
						}
					}

					++index;
				}
			}

			if (result == null)
			{
				// The flexible parser also runs when format is null or empty, or when "UNIX"
				// failed. In those cases value may already have had its zone suffix rewritten.
				DateElement fallback = ParseInCulture(value, returnAsUtc, culture);
				return fallback;
			}

			return result;
		}

		/// <summary>Parses the given date/time value (in local time).</summary>
		/// <param name="value">Date value.</param>
		public DateElement ParseFlexible(string value)
		{
			DateElement result = ParseFlexible(value, false);
			return result;
		}

		/// <summary>
		/// Attempts to parse the date value from the given string in the invariant culture.
		/// </summary>
		/// <param name="value">Date value.</param>
		/// <param name="returnAsUtc">When true, the value will be returned in Coordinated Universal Time (UTC) (=GMT).</param>
		/// <returns>Date element.</returns>
		public DateElement ParseFlexible(string value, bool returnAsUtc)
		{
			DateElement result = ParseFlexible(value, returnAsUtc, CultureInfo.InvariantCulture);
			return result;
		}

		/// <summary>
		/// Attempts to parse the date value from the given string using the provided culture.
		/// </summary>
		/// <param name="value">Date value.</param>
		/// <param name="returnAsUtc">When true, the value will be returned in Coordinated Universal Time (UTC) (=GMT).</param>
		/// <param name="culture">Culture information providing the used locale.</param>
		/// <returns>Date element.</returns>
		public DateElement ParseFlexible(string value, bool returnAsUtc, CultureInfo culture)
		{
			if (ParseHelper.IsNullOrEmpty(value))
			{
				throw new ParseException("Date value is null or empty");
			}

			DateElement result = null;

			try
			{
				if (returnAsUtc)
				{
					// AssumeUniversal applies only when the text carries no zone of its own.
					// Without AdjustToUniversal the result is still converted to local time.
					result = new DateElement(DateTime.Parse(value, culture, DateTimeStyles.AssumeUniversal));
				}
				else
				{
					result = new DateElement(DateTime.Parse(value, culture));
				}
				return result;
			}
			catch (Exception)
			{
			}

			// The cache is keyed only by character count, so one format is tried for every value
			// of this length. A miss simply falls through to the next step.
			string cachedFormat = (string) ParseCache.Get(value.Length);
			if (!ParseHelper.IsNullOrEmpty(cachedFormat))
			{
				try
				{
					return this.ParseExact(value, cachedFormat, returnAsUtc, false);
				}
				catch (Exception)
				{
				}
			}

			try
			{
				// A purely numeric value is read as a Windows file time, not as Unix seconds.
				// Zero, negative values and values the parser cannot read (default -1) skip this
				// step.
				if (ParseHelper.IsNumeric(value))
				{
					long fileTime = ParseHelper.ParseLong(value, -1L);
					if (fileTime > 0L)
					{
						return new DateElement(fileTime, true);
					}
				}
			}
			catch (Exception)
			{
			}

			try
			{
				// Text from the first '(' onward is removed, along with one trailing space. For
				// example, "Tue, 15 Apr 2008 16:50:32 +0200 (CEST)" becomes "Tue, 15 Apr 2008
				// 16:50:32 +0200" before it is parsed again.
				string cleaned = StripComments(value);
				if (returnAsUtc)
				{
					result = new DateElement(DateTime.Parse(cleaned, culture, DateTimeStyles.AssumeUniversal));
				}
				else
				{
					result = new DateElement(DateTime.Parse(cleaned, culture));
				}

				return result;
			}
			catch (Exception)
			{
			}

			// FallbackFormats are tried in array order and the first match wins. Adding or moving
			// an entry can change which format a value matches, and so which format gets cached
			// for its length.
			for (int index = 0; index < FallbackFormats.Length; ++index)
			{
				try
				{
					return this.ParseExact(value, FallbackFormats[index], returnAsUtc, false);
				}
				catch (Exception)
				{
				}
			}

			// Reached only when every step above has thrown or been skipped. Result is still null
			// here, so this always throws.
			if (result == null)
			{
				throw new ParseException("Error parsing Date value [" + value + "].");
			}

			return result;
		}

		/// <summary>
		/// Attempts to parse the given string using the provided date format in the invariant culture.
		/// </summary>
		/// <param name="value">Date value.</param>
		/// <param name="format">Date time format.</param>
		/// <param name="returnAsUtc">When true, the value will be returned in Coordinated Universal Time (UTC) (=GMT).</param>
		/// <param name="returnMinValueOnError">Not used; parsing errors are thrown.</param>
		/// <returns>Date element.</returns>
		public DateElement ParseExact(string value, string format, bool returnAsUtc, bool returnMinValueOnError)
		{
			DateElement result = this.ParseExact(value, format, returnAsUtc, returnMinValueOnError, CultureInfo.InvariantCulture);
			return result;
		}

		/// <summary>
		/// Attempts to parse the given string using the provided date format and culture.
		/// </summary>
		/// <param name="value">Date value.</param>
		/// <param name="format">Date time format.</param>
		/// <param name="returnAsUtc">When true, the value will be returned in Coordinated Universal Time (UTC) (=GMT).</param>
		/// <param name="returnMinValueOnError">Not used; parsing errors are thrown.</param>
		/// <param name="culture">Culture information providing the used locale.</param>
		/// <returns>Date element.</returns>
		public DateElement ParseExact(string value, string format, bool returnAsUtc, bool returnMinValueOnError, CultureInfo culture)
		{
			DateElement parsed = null;
			// The value is cleaned before parsing and before its length is used as the cache key.
			// The cached length is therefore the length after the zone suffix has been replaced.
			value = CleanTimeZone(value);

			if (returnAsUtc)
			{
				parsed = new DateElement(DateTime.ParseExact(value, format, culture,
					DateTimeStyles.AssumeUniversal));
			}
			else
			{
				parsed = new DateElement(DateTime.ParseExact(value, format, culture));
			}

			AddParseFormat(value.Length, format);
			DateElement result = parsed;
			return result;
		}

		/// <summary>
		/// Adds a date time parsing format to the cache, used to quickly decide how to parse based on the length of the value passed in.
		/// </summary>
		/// <param name="length">Length of dates to add for a format.</param>
		/// <param name="format">Date format that works with the length given.</param>
		private static void AddParseFormat(int length, string format)
		{
			// Adds an entry only when the length is missing or the format is not stored under any
			// length. Whether Add replaces or rejects an existing key depends on FormatCache.
			if (!(ParseCache.ContainsKey(length) && ParseCache.ContainsValue(format)))
			{
				ParseCache.Add(length, format);
			}
		}

		/// <summary>
		/// Attempts to clean up string input such as parenthesized comments.
		/// </summary>
		/// <param name="input">String value.</param>
		/// <returns>Cleaned string value.</returns>
		private static string StripComments(string input)
		{
			string cleaned = input;
			if (input.IndexOf('(') > -1)
			{
				cleaned = NameMatcher.Substring(input, 0, input.IndexOf("("));
				if (cleaned.EndsWith(" "))
				{
					cleaned = NameMatcher.Substring(cleaned, 0, cleaned.Length - 1);
				}
			}

			return cleaned;
		}

		/// <returns>Current date and time (Now).</returns>
		public static DateElement Now()
		{
			DateElement result = new DateElement();
			return result;
		}

		/// <summary>
		/// Is the given year a leap year?
		/// </summary>
		/// <param name="year">Checking year.</param>
		/// <returns>True if the given year is a leap year, otherwise false.</returns>
		public static bool IsLeapYear(int year)
		{
			// DateTime only supports years 1 to 9999. This range is checked here so that an
			// out-of-range year raises ParseException rather than the framework's own exception.
			if (year < 1 || year > 9999)
			{
				throw new ParseException("The year is out of range. (0 < year < 9999)");
			}

			bool result = DateTime.IsLeapYear(year);
			return result;
		}

		/// <param name="days">Day to add.</param>
		public void AddDays(int days)
		{
			date = date.AddDays((double)days);
		}

		/// <param name="hours">Hour to add.</param>
		public void AddHours(int hours)
		{
			date = date.AddHours((double)hours);
		}

		/// <param name="milliseconds">Millisecond to add.</param>
		public void AddMilliseconds(int milliseconds)
		{
			date = date.AddMilliseconds((double)milliseconds);
		}

		/// <param name="minutes">Minute to add.</param>
		public void AddMinutes(int minutes)
		{
			date = date.AddMinutes((double)minutes);
		}

		/// <param name="months">Month to add.</param>
		public void AddMonths(int months)
		{
			date = date.AddMonths(months);
		}

		/// <param name="seconds">Second to add.</param>
		public void AddSeconds(int seconds)
		{
			date = date.AddSeconds((double)seconds);
		}

		/// <param name="seconds">Second to add.</param>
		public void AddSeconds(long seconds)
		{
			date = date.AddSeconds((double)seconds);
		}

		/// <param name="years">Year to add.</param>
		public void AddYears(int years)
		{
			date = date.AddYears(years);
		}

		/// <param name="other">A date with which to compare.</param>
		public int CompareTo(DateElement other)
		{
			int result = date.CompareTo(other.date);
			return result;
		}

		public long DifferenceIn(DateElement other, int interval)
		{
			// The difference is this date minus other, so it is negative when this date is
			// earlier. The kinds of the two dates are ignored, so a Local and a UTC value are
			// compared by clock reading alone.
			TimeSpan difference = date.Subtract(other.date);

			long result;

			// Interval codes: 0 is days, 1 hours, 2 minutes, 3 seconds, 4 milliseconds. Fractions
			// are truncated toward zero, so 1.9 days gives 1.
			switch (interval)
			{
                case 0:
                    result = (long) difference.TotalDays;
                    break;
                case 1:
                    result = (long) difference.TotalHours;
                    break;
                case 2:
                    result = (long) difference.TotalMinutes;
                    break;
                case 3:
                    result = (long) difference.TotalSeconds;
                    break;
                case 4:
                    result = (long) difference.TotalMilliseconds;
                    break;
                default:
                    throw new ParseException("Unsupport interval type specified.");
            }

			return result;
		}

		public string Format(string format)
		{
			string result = Format(format, false);
			return result;
		}

		/// <returns>The value of the current date in the specified CLR format type.</returns>
		/// <param name="format">Format type to output.</param>
		/// <param name="enforceUniversal">When true, will force the output to be universal time.</param>
		/// <param name="culture">Culture information providing the locale.</param>
		public string FormatWith(string format, bool enforceUniversal, CultureInfo culture)
		{
			string result;

			// A null or empty format falls back to the ISO pattern with a numeric offset.
			if (ParseHelper.IsNullOrEmpty(format))
			{
				format = IsoFormat;
			}

			// "file" in any letter case gives the Windows file time as a decimal string, not a
			// formatted date.
			if (format.ToLower().Equals("file"))
			{
				result = ParseHelper.LongToString(date.ToUniversalTime().ToFileTimeUtc());
			}
			else
			{
				// "r" is matched in any case, but "u" only in lower case. Both, or
				// enforceUniversal, convert to UTC first and format in the current culture.
				if (format.ToLower().Equals("r") || format.Equals("u") || enforceUniversal)
				{
					result = date.ToUniversalTime().ToString(format);
				}
				else
				{
					if (culture != null)
					{
						result = date.ToString(format, culture);
					}
					else
					{
						result = date.ToString(format);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Presents the current date and time element in the defined CLR format type.
		/// </summary>
		/// <param name="format">Format type to output.</param>
		/// <param name="enforceUniversal">When true, will force the output to be universal time.</param>
		/// <returns>The value of the current date in the specified CLR format type.</returns>
		public string Format(string format, bool enforceUniversal)
		{
			string result = this.FormatWith(format, enforceUniversal, null);
			return result;
		}

		/// <returns>ISO 8601 style string with offset (i.e. "2008-04-15T16:50:32 +02:00").</returns>
		public override string ToString()
		{
			string result = Format(IsoFormat);
			return result;
		}

		/// <returns>Short date string in the current culture.</returns>
		public string ToShortDateString()
		{
			string result = Format("d");
			return result;
		}

		/// <returns>Ticks of the date.</returns>
		public long GetTicks()
		{
			long result = date.Ticks;
			return result;
		}

		/// <returns>Year.</returns>
		public int GetYear()
		{
			int result = date.Year;
			return result;
		}

		/// <returns>Month.</returns>
		public int GetMonth()
		{
			int result = date.Month;
			return result;
		}

		/// <returns>Day.</returns>
		public int GetDay()
		{
			int result = date.Day;
			return result;
		}

		/// <returns>Day of week.</returns>
		public int GetDayOfWeek()
		{
			int result = (int) date.DayOfWeek;
			return result;
		}

		/// <returns>Day of year.</returns>
		public int GetDayOfYear()
		{
			int result = date.DayOfYear;
			return result;
		}

		/// <returns>Hour.</returns>
		public int GetHour()
		{
			int result = date.Hour;
			return result;
		}

		/// <returns>Minute.</returns>
		public int GetMinute()
		{
			int result = date.Minute;
			return result;
		}

		/// <returns>Second.</returns>
		public int GetSecond()
		{
			int result = date.Second;
			return result;
		}

		/// <returns>Millisecond.</returns>
		public int GetMillisecond()
		{
			int result = date.Millisecond;
			return result;
		}

		/// <returns>The .NET DateTime object.</returns>
		public DateTime GetDateTime()
		{
			DateTime result = date;
			return result;
		}

		/// <summary>
		/// Cleans up timezones seen within the W3C formats
		/// </summary>
		private static string CleanTimeZone(string value)
		{
			if (ParseHelper.IsNullOrEmpty(value))
			{
				return value;
			}

			// Only a trailing name preceded by a space is replaced. Everything up to and including
			// that space is kept and a numeric offset is appended. Example: "10:00:00 PST" becomes
			// "10:00:00 -08:00".
			value = value.Trim();
			if (value.EndsWith(" UT", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" UT", StringComparison.OrdinalIgnoreCase) + 1) + "+00:00";
			}
			else if (value.EndsWith(" GMT", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" GMT", StringComparison.OrdinalIgnoreCase) + 1) + "+00:00";
			}
			else if (value.EndsWith(" EST", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" EST", StringComparison.OrdinalIgnoreCase) + 1) + "-05:00";
			}
			else if (value.EndsWith(" EDT", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" EDT", StringComparison.OrdinalIgnoreCase) + 1) + "-04:00";
			}
			else if (value.EndsWith(" CST", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" CST", StringComparison.OrdinalIgnoreCase) + 1) + "-06:00";
			}
			else if (value.EndsWith(" CDT", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" CDT", StringComparison.OrdinalIgnoreCase) + 1) + "-05:00";
			}
			else if (value.EndsWith(" MST", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" MST", StringComparison.OrdinalIgnoreCase) + 1) + "-07:00";
			}
			else if (value.EndsWith(" MDT", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" MDT", StringComparison.OrdinalIgnoreCase) + 1) + "-06:00";
			}
			else if (value.EndsWith(" PST", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" PST", StringComparison.OrdinalIgnoreCase) + 1) + "-08:00";
			}
			else if (value.EndsWith(" PDT", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" PDT", StringComparison.OrdinalIgnoreCase) + 1) + "-07:00";
			}
			else if (value.EndsWith(" Z", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" Z", StringComparison.OrdinalIgnoreCase) + 1) + "+00:00";
			}
			else if (value.EndsWith(" A", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" A", StringComparison.OrdinalIgnoreCase) + 1) + "-01:00";
			}
			else if (value.EndsWith(" M", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" M", StringComparison.OrdinalIgnoreCase) + 1) + "-12:00";
			}
			else if (value.EndsWith(" N", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" N", StringComparison.OrdinalIgnoreCase) + 1) + "+01:00";
			}
			else if (value.EndsWith(" Y", StringComparison.OrdinalIgnoreCase))
			{
				value = value.Substring(0, value.LastIndexOf(" Y", StringComparison.OrdinalIgnoreCase) + 1) + "+12:00";
			}

			return value;
		}

		/// <summary>
		/// Creates a date element from UNIX time.
		/// </summary>
		/// <param name="unixTime">Whole seconds elapsed since the epoch
		/// of 1/1/1970 00:00:00 GMT.</param>
		/// <returns>The date element in local time.</returns>
		public static DateElement FromUnixSeconds(long unixTime)
		{
			// The epoch is labelled UTC before the seconds are added, so the sum is a UTC instant.
			// It is then converted to local time. Example: 86400 gives 1970-01-02 00:00 UTC, shown
			// in local time.
			DateElement epoch = new DateElement(1970, 1, 1, 0, 0, 0, 0);
			epoch.date = DateTime.SpecifyKind(epoch.date, DateTimeKind.Utc);
			epoch.AddSeconds(unixTime);
			epoch.date = epoch.date.ToLocalTime();
			DateElement result = epoch;
			return result;
		}

		/// <summary>
		/// Create a date element from the format /Date(*)/, where * is the time in milliseconds and +()
		/// is the timezone's offset.
		/// </summary>
		/// <param name="input">String input in the format /Date(*)/</param>
		/// <returns>The date element.</returns>
		public static DateElement ParseJsonDate(string input)
		{
			DateElement parsed;

			try
			{
				String content = input;
				int start = input.IndexOf("Date(");
				if (start >= 0)
				{
					content = NameMatcher.Substring(input, start + 5, input.IndexOf(")"));
				}

				// A negative offset is marked with '-' when no '+' is present.
				int offsetIndex = content.LastIndexOf("+");
				if (offsetIndex < 0)
				{
					offsetIndex = content.LastIndexOf("-");
					if (offsetIndex == 0)
					{
						offsetIndex = -1;
					}
				}
				long ticks = 0;
				if (offsetIndex > -1)
				{
					ticks = ParseHelper.ParseLong(NameMatcher.Substring(content, 0, offsetIndex), 0L);
				}
				else
				{
					ticks = ParseHelper.ParseLong(content, 0L);
				}

				// Shifts milliseconds from the 1970 epoch to milliseconds from 0001-01-01, then
				// multiplies by 10,000 to get DateTime ticks. Example: input 0 gives
				// 62135596800000 ms, or 621355968000000000 ticks, which is 1970-01-01 00:00:00.
				ticks += 62135596800000L;
				ticks *= 10000L;

				// The asLocal flag set to true only relabels the kind as Local, without shifting
				// the clock value.
				parsed = new DateElement(ticks, false, true);
				if (offsetIndex > -1)
				{
					// The offset text is read as a whole number and divided by 100, so only whole
					// hours are applied. Example: "+0530" gives 530 / 100 = 5 hours, and the 30
					// minutes are dropped.
					parsed.AddHours(ParseHelper.ParseInt(NameMatcher.SubstringFrom(content, offsetIndex)) / 100);
				}
			}
			catch (Exception)
			{
				// Any failure during parsing yields tick 0, shifted to local time and marked UTC,
				// instead of throwing. Callers cannot tell this result apart from a real value at
				// that instant.
				parsed = new DateElement(0L, false, false);
			}

			DateElement result = parsed;
			return result;
		}

		/// <summary>Assumes/sets the ISO 8601 string format.</summary>
		private static string IsoFormat = "yyyy-MM-dd'T'HH:mm:ss zzz";

		/// <summary>DateTime formats tried in order when parsing.</summary>
		protected internal static string[] FallbackFormats = new String[] { "ddd, dd MMM yyyy HH:mm:ss.fffffff zzzz", "ddd, dd MMM yyyy HH:mm:ss.ffffff zzzz", "ddd, dd MMM yyyy HH:mm:ss.fffff zzzz", "ddd, dd MMM yyyy HH:mm:ss.ffff zzzz", "ddd, dd MMM yyyy HH:mm:ss.fff zzzz", "ddd, dd MMM yyyy HH:mm:ss.ff zzzz", "ddd, dd MMM yyyy HH:mm:ss.f zzzz", "ddd, dd MMM yyyy HH:mm:ss.f zzz",
			"ddd, dd MMM yyyy HH:mm:ss.f zz", "ddd, dd MMM yyyy HH:mm:ss zzzz", "ddd, dd MMM yyyy HH:mm:ss zzz", "ddd, dd MMM yyyy HH:mm:ss zz", "ddd, dd MMM yy HH:mm:ss.fffffff zzzz", "ddd, dd MMM yy HH:mm:ss.ffffff zzzz", "ddd, dd MMM yy HH:mm:ss.fffff zzzz", "ddd, dd MMM yy HH:mm:ss.ffff zzzz", "ddd, dd MMM yy HH:mm:ss.fff zzzz", "ddd, dd MMM yy HH:mm:ss.fff zzz", "ddd, dd MMM yy HH:mm:ss.fff zz",
			"ddd, dd MMM yy HH:mm:ss.ff zzzz", "ddd, dd MMM yy HH:mm:ss.f zzzz", "ddd, dd MMM yy HH:mm:ss zzzz", "ddd, dd MMM yy HH:mm:ss zzz", "ddd, dd MMM yy HH:mm:ss zz", "ddd, d MMM yyyy HH:mm:ss.fffffff zzzz", "ddd, d MMM yyyy HH:mm:ss.ffffff zzzz", "ddd, d MMM yyyy HH:mm:ss.fffff zzzz", "ddd, d MMM yyyy HH:mm:ss.ffff zzzz", "ddd, d MMM yyyy HH:mm:ss.fff zzzz", "ddd, d MMM yyyy HH:mm:ss.fff zzz", "ddd, d MMM yyyy HH:mm:ss.fff zz",
			"ddd, d MMM yyyy HH:mm:ss.ff zzzz", "ddd, d MMM yyyy HH:mm:ss.f zzzz", "ddd, d MMM yyyy HH:mm:ss zzzz", "ddd, d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zz", "ddd, d MMM yy HH:mm:ss.fffffff zzzz", "ddd, d MMM yy HH:mm:ss.ffffff zzzz", "ddd, d MMM yy HH:mm:ss.fffff zzzz", "ddd, d MMM yy HH:mm:ss.ffff zzzz", "ddd, d MMM yy HH:mm:ss.fff zzzz", "ddd, d MMM yy HH:mm:ss.fff zzz", "ddd, d MMM yy HH:mm:ss.fff zz",
			"ddd, d MMM yy HH:mm:ss.ff zzzz", "ddd, d MMM yy HH:mm:ss.f zzzz", "ddd, d MMM yy HH:mm:ss zzzz", "ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yy HH:mm:ss zz", "ddd dd MMM yyyy HH:mm:ss zzzz", "ddd dd MMM yyyy HH:mm:ss zzz", "ddd dd MMM yyyy HH:mm:ss zz", "ddd dd MMM yyyy HH:mm:ss z", "ddd dd MMM yyyy HH:mm:ss", "ddd, dd MMM yy HH:mm zzzz", "ddd, dd MMM yy HH:mm zzz", "ddd, dd MMM yy HH:mm zz", "ddd, dd MMM yy HH:mm z",
			"ddd, dd MMM yy HH:mm:ss zzzz", "ddd, dd MMM yy HH:mm:ss zzz", "ddd, dd MMM yy HH:mm:ss zz", "ddd, dd MMM yy HH:mm:ss z", "ddd, dd MMM yyyy HH:mm:ss zzzz", "ddd, dd MMM yyyy HH:mm:ss zzz", "ddd, dd MMM yyyy HH:mm:ss zz", "ddd, dd MMM yyyy HH:mm:ss z", "ddd, dd MMM yy HH:mm:ss zzz", "ddd, dd MMM yy HH:mm:ss zz", "ddd, dd MMM yy HH:mm:ss z", "ddd, dd MMM yy HH:mm:ss", "ddd, MMM dd yy HH:mm:ss zzz", "ddd, MMM dd yy HH:mm:ss zz",
			"ddd, MMM dd yy HH:mm:ss z", "ddd, MMM dd yy HH:mm:ss", "dd MMM yyyy HH:mm:ss zzzz", "dd MMM yyyy HH:mm:ss zzz", "dd MMM yyyy HH:mm:ss zz", "dd MMM yyyy HH:mm:ss z", "dd MMM yyyy HH:mm zzzz", "dd MMM yyyy HH:mm zzz", "dd MMM yyyy HH:mm zz", "dd MMM yyyy HH:mm z", "dd MMM yy HH:mm:ss zzz", "dd MMM yy HH:mm:ss zz", "dd MMM yy HH:mm:ss z", "dd MMM yy HH:mm zzzz", "dd MMM yy HH:mm zzz", "dd MMM yy HH:mm zz",
			"dd MMM yy HH:mm z", "yyyy-MM-dd'T'HH:mm:ss zzzz", "yyyy-MM-dd'T'HH:mm:ss zzz", "yyyy-MM-dd'T'HH:mm:ss zz", "yyyy-MM-dd'T'HH:mm:ss z", "yyyy-MM-dd'T'HH:mm:ss'Z'", "yyyy-MM-dd'T'HH:mm:sszzzz", "yyyy-MM-dd'T'HH:mm:sszzz", "yyyy-MM-dd'T'HH:mm:sszz", "yyyy-MM-dd'T'HH:mm:ssz", "yyyy-MM-dd'T'HH:mm:ss.fffzzzz", "yyyy-MM-dd'T'HH:mm:ss.fffzzz", "yyyy-MM-dd'T'HH:mm:ss.fffzz",
			"yyyy-MM-dd'T'HH:mm:ss.fffz", "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", "yyyy-MM-dd'T'HH:mm:ss.fff", "yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd'T'HHmmss.fffzzzz", "yyyy-MM-dd'T'HHmmss.fffzzz", "yyyy-MM-dd'T'HHmmss.fffzz", "yyyy-MM-dd'T'HHmmss.fffz", "yyyy-MM-dd'T'HHmmss.fff", "yyyy-MM-dd'T'HH:mmzzzz", "yyyy-MM-dd'T'HH:mmzzz", "yyyy-MM-dd'T'HH:mmzz", "yyyy-MM-dd'T'HH:mmz", "yyyy-MM-dd'T'HH:mm'Z'", "yyyy-MM-dd'T'HH:mm",
			"yyyy-MM-dd hh:mm:ss a", "MM/dd/yy HH:mm:ss t", "MM/dd/yy HH:mm:ss", "MM/dd/yy", "MM/dd/yyyy hh:mm:ss a", "MM/dd/yyyy HH:mm:ss t", "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy", "MMM dd, yyyy", "MMM dd HH:mm", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss'Z'", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd", "yyyy/MM/dd HH:mm:ss zzz", "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd",
			"MM-dd-yy HH:mm:ss t", "MM-dd-yy HH:mm:ss", "MM-dd-yy", "MM-dd-yyyy hh:mm:ss a", "MM-dd-yyyy HH:mm:ss t", "MM-dd-yyyy HH:mm:ss", "MM-dd-yyyy", "EEE MMM d HH:mm:ss zzz yyyy" };

		/// <summary>Caches DateTime formats by value length.</summary>
		protected internal static FormatCache ParseCache = new FormatCache();
	}
}

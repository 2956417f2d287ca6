using System;
using System.Globalization;

namespace QueryRewriting
{
	internal sealed class DateTimeValue
	{
		/// <summary>
		/// Supported date formats for parsing.
		/// This is string array. </summary>
public static string[] KnownFormats = new string[] {"ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz", "d MMM yy HH:mm:ss zzz", "d MMM yyyy HH:mm:ss zzz", "MM/dd/yyyy HH:mm:ss", "ddd, d MMM yy HH:mm:ss zz", "ddd, d MMM yyyy HH:mm:ss zz", "ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yy HH:mm:ss z", "ddd, d MMM yyyy HH:mm:ss z", "ddd, dd MMM yyyy HH:mm:ss 'GMT'", "dddd, MMMM dd, yyyy h:mm:ss tt", "dddd, MMMM dd yyyy h:mm tt", "R", "s", "U", "u", "G", "g", "F", "f", "yyMMddHHmmssZ", "yyyyMMddHHmmssZ", "yyMMddHHmmsszzzz", "yyyyMMddHHmmsszzzz", "yyyyMMddHHmmssffff", "dd-MMM-yyyy HH:mm:ss", "yyyy'-'MM'-'dd HH':'mm':'ss", "MMM dd yyyy HH:mm:ss"};

		/// <summary>
		/// Version of DateTimeFormatInfo class which uses en_US locale </summary>
        private static DateTimeFormatInfo dfi = null;
        private static DateTimeFormatInfo dtfi_en_US()
		{
			if (dfi == null)
			{
				dfi = (new CultureInfo("en-US")).DateTimeFormat;
			}

			return dfi;
		}

		/// <summary>
		/// Null date value. </summary>
		private static DateTime DATE_NULL = new DateTime(0L);

		/// <summary>
		/// Determine if a date is null.
		/// </summary>
		/// <param name="dt"> date to compare </param>
		/// <returns> true if date is null, false otherwise </returns>
		private static bool isNull(DateTime dt)
		{
			return dt == DATE_NULL;
		}

		/// <summary>
		/// Date represented by this class. </summary>
		private DateTime dt;

		private TimeZoneInfo timeZone = null;

		/// <summary>
		/// Create a Date instance representing the current time.
		/// </summary>
		public DateTimeValue() : this(DateTime.Now)
		{
		}

		/// <summary>
		/// Create a Date instance representing the time indicated
		/// by the value provided.
		/// </summary>
		/// <param name="dt"> The value to set the Date to. </param>
		public DateTimeValue(DateTime dt)
		{
			this.dt = dt;
            this.timeZone = null;
		}

		/// <summary>
		/// Create a Date instance representing the time expressed
		/// in the date String provided.
		/// </summary>
		/// <param name="date_string"> The date as a String. </param>
		public DateTimeValue(string date_string) : this(ParseDateTime(date_string))
		{
		}

		/// <summary>
		/// Create a Date instance representing the time indicated
		/// by the long value provided. The long value represents
		/// the number of milliseconds since 1/1/1970 GMT.
		/// </summary>
		/// <param name="millisecs"> Milliseconds from 1/1/1970 GMT to use. </param>
		public DateTimeValue(long millisecs)
		{
			DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			dt = epoch.AddMilliseconds(millisecs);
			dt = dt.ToLocalTime();
		}

		public DateTimeValue(string date_string, string format)
		{
		    DateTimeValue genDt = DateTimeValue.ParseWithZoneSuffix(format, date_string);
		    dt = genDt.dt;
            this.timeZone = genDt.timeZone;
		}

		/// <summary>
		/// Parse a date from a string using the given format and return a Date
		/// object instance representing the date. An invalid date or format throws an
		/// Exception. </summary>
		/// <param name="format"> Format of the date string. </param>
		/// <param name="date_string"> String to read the date from. </param>
		/// <returns> New instance of Date for the given string. </returns>
		public static DateTimeValue ParseWithZoneSuffix(string format, string date_string)
		{
			string date_string_orig = date_string;
			if (format.EndsWith("zzz", StringComparison.Ordinal))
			{
				format = format.Substring(0, format.Length - 3) + "-XXxx";
			}
			string tz = "";
			bool utc = false; // whether date is GMT/ZULU time
			DateTimeValue retDate = null;
			if (format.EndsWith("-XXxx", StringComparison.Ordinal))
			{
				format = format.Substring(0, format.Length - 5);
				tz = date_string.Substring(date_string.Length - 5);
				date_string = date_string.Substring(0, date_string.Length - 5);
			}
			else if (format.EndsWith("Z", StringComparison.Ordinal))
			{
				if (date_string.EndsWith("Z", StringComparison.Ordinal))
				{
					date_string = date_string.Substring(0, date_string.Length - 1);
				}
				format = format.Substring(0, format.Length - 1);
				utc = true;
			}
			else if (format.EndsWith("GMT", StringComparison.Ordinal))
			{
				if (date_string.EndsWith("GMT", StringComparison.Ordinal))
				{
					date_string = date_string.Substring(0, date_string.Length - 3).Trim();
				}
				format = format.Substring(0, format.Length - 3).Trim();
				utc = true;
			}

			try
			{
				retDate = new DateTimeValue(DateTime.ParseExact(date_string, format, DateTimeValue.dtfi_en_US(),
                    DateTimeStyles.AllowWhiteSpaces));
			}
			catch (Exception e)
			{
				throw new PgpException(202, "Failed to parse date string '" + date_string_orig + "'");
			}

			if (utc)
			{
				retDate.timeZone = TimeZoneInfo.Utc;
			}
			else if (tz.Length > 0)
			{
				try
				{
					int hours = int.Parse(tz.Substring(1, 2));
					int minutes = int.Parse(tz.Substring(3, 2));
					bool neg = (tz[0] == '-');
					minutes = (hours * (60)) + minutes;//convert to minutes
					if (neg)
					{
						minutes = -minutes;
					}
				    retDate.timeZone = TimeZoneInfo.CreateCustomTimeZone(tz,
                        TimeSpan.FromMinutes(minutes),tz,tz);

                    if (retDate.timeZone.BaseUtcOffset == TimeZoneInfo.Local.BaseUtcOffset)
				    {
				        retDate.timeZone = TimeZoneInfo.Local;
				    }
				}
				catch (Exception ignore)
				{
				}
			}

		    return retDate;
		}

		/// <summary>
		/// Parse a certificate-style time value. A two digit year is expanded
		/// to 19xx or 20xx when <paramref name="utcTime"/> is set.
		/// </summary>
		/// <param name="date_string"> String to read the time from. </param>
		/// <param name="utcTime"> Whether the value carries a two digit year. </param>
		/// <returns> New instance of Date for the given string. </returns>
		public static DateTimeValue ParseAsn1Time(string date_string, bool utcTime)
		{
			string date_string_orig = date_string;
			int length;

			if (utcTime)
			{
				int year = int.Parse(StringHelper2.Cg(date_string, 0, 2));
				date_string = (year <= 50 ? "20" : "19") + date_string;
				length = date_string.Length;

				if (date_string.EndsWith("Z", StringComparison.Ordinal))
				{
					if (length == 13 || length == 15)
					{
						return ParseWithZoneSuffix("", date_string);
					}
				}
				else if (date_string.Contains("-") || date_string.Contains("+"))
				{
					if (length == 17 || length == 19)
					{
						return ParseWithZoneSuffix("", date_string);
					}
				}
			}
			else
			{
				length = date_string.Length;

				if (!date_string.Contains("-") && !date_string.Contains("+"))
				{
					if (length == 11 || length == 13 || length == 15 || length == 17 || length == 18 || length == 19)
					{
						return ParseWithZoneSuffix("", date_string);
					}
				}
				else if (length == 15 || length == 17 || length == 19 || length == 21 || length == 22 || length == 23)
				{
					return ParseWithZoneSuffix("", date_string);
				}
			}

			throw new PgpException(202, "Invalid UTCTime '" + date_string_orig + "'");
		}

		/// <summary>
		/// Format the GMT time of this Date as a certificate-style time value.
		/// </summary>
		/// <param name="utcTime"> Whether to drop the century from the year. </param>
		/// <returns> Formatted time value. </returns>
		public string FormatAsn1Time(bool utcTime)
		{
			string formatted = ToUtc().FormatLocalTime("");
			if (utcTime)
			{
				return StringHelper2.Gb(formatted, 2);
			}
			return formatted;
		}

		public static string GetCurrentTimestamp()
		{
			return FormatNow("MM/dd/yyyy HH:mm:ss");
		}

		public static string FormatNow(string format)
		{
			return new DateTimeValue().FormatLocalTime(format);
		}

		/// <summary>
		/// Parse a date from a string using the supported date formats. An invalid
		/// date format throws an Exception. </summary>
		/// <param name="date_string"> String to read the date from. </param>
		/// <returns> Parsed date. </returns>
		internal static DateTime ParseDateTime(string date_string)
		{
			return ParseDateTimeLenient(date_string, true);
		}

		internal static DateTime ParseDateTimeLenient(string date_string, bool lenient)
		{
			return ParseWithAbbreviations(date_string, KnownFormats, lenient);
		}

		/// <summary>
		/// Parse a date string with the given formats. Three character time zone
		/// abbreviations are replaced by their offsets when the first attempt fails.
		/// </summary>
		/// <param name="date_string"> Date string to parse. </param>
		/// <param name="formats"> Accepted formats. </param>
		/// <param name="lenient"> Whether to correct for daylight saving time. </param>
		/// <returns> Parsed date. </returns>
		/// <exception cref="PgpException"> If an error occurs parsing. </exception>
		internal static DateTime ParseWithAbbreviations(string date_string, string[] formats, bool lenient)
		{
		    try
		    {
		        DateTime ret_date;

		        try
		        {
		            ret_date = DateTime.ParseExact(date_string, formats, DateTimeValue.dtfi_en_US(),
                        DateTimeStyles.AllowWhiteSpaces);
		        }
		        catch (Exception)
		        {
				    string[] knownZones = new string[] {"ACDT", "+10:30", "ACST", "+09:30", "ADT", "-03:00", "AEDT", "+11:00", "AEST", "+10:00", "AHDT", "-09:00", "AHST", "-10:00", "AST", "-04:00", "AT", "-02:00", "AWDT", "+09:00", "AWST", "+08:00", "BAT", "+03:00", "BDST", "+02:00", "BET", "-11:00", "BST", "-03:00", "BT", "+03:00", "BZT2", "-03:00", "CADT", "+10:30", "CAST", "+09:30", "CAT", "-10:00", "CCT", "+08:00", "CDT", "-05:00", "CED", "+02:00", "CET", "+01:00", "CEST", "+02:00", "CST", "-06:00", "EAST", "+10:00", "EDT", "-04:00", "EED", "+03:00", "EET", "+02:00", "EEST", "+03:00", "EST", "-05:00", "FST", "+02:00", "FWT", "+01:00", "GMT", "+00:00", "GST", "+10:00", "HDT", "-09:00", "HST", "-10:00", "IDLE", "+12:00", "IDLW", "-12:00", "IST", "+05:30", "IT", "+03:30", "JST", "+09:00", "JT", "+07:00", "MDT", "-06:00", "MED", "+02:00", "MET", "+01:00", "MEST", "+02:00", "MEWT", "+01:00", "MST", "-07:00", "MT", "+08:00", "NDT", "-02:30", "NFT", "-03:30", "NT", "-11:00", "NST", "+06:30", "NZ", "+11:00", "NZST", "+12:00", "NZDT", "+13:00", "NZT", "+12:00", "PDT", "-07:00", "PST", "-08:00", "ROK", "+09:00", "SAD", "+10:00", "SAST", "+09:00", "SAT", "+09:00", "SDT", "+10:00", "SST", "+02:00", "SWT", "+01:00", "USZ3", "+04:00", "USZ4", "+05:00", "USZ5", "+06:00", "USZ6", "+07:00", "UT", "-00:00", "UTC", "-00:00", "UZ10", "+11:00", "WAT", "-01:00", "WET", "-00:00", "WST", "+08:00", "YDT", "-08:00", "YST", "-09:00", "ZP4", "+04:00", "ZP5", "+05:00", "ZP6", "+06:00", "Z", "+00:00"};

				    bool found = false;
				    int i;

				    for (i = 0; i < knownZones.Length; i += 2)
				    {
					    if (date_string.ToUpper().EndsWith(knownZones[i], StringComparison.Ordinal))
					    {
						    found = true;
						    break;
					    }
				    }

				    if (found)
				    {
					    date_string = date_string.Substring(0, date_string.Length - knownZones[i].Length) + knownZones[i+1];

					    ret_date = DateTime.ParseExact(date_string, formats, DateTimeValue.dtfi_en_US(),
                            DateTimeStyles.AllowWhiteSpaces);
				    }
				    else
				    {
					    throw;
				    }
		        }

		        if (lenient)
		        {
		           if (CryptoSettings.N())
		           {
		               try
		               {
		                   if (!dEX.N())
		                   {
		                       TimeZone tz = TimeZone.CurrentTimeZone;
		                       if (tz.IsDaylightSavingTime(ret_date) && !tz.IsDaylightSavingTime(DateTime.Now))
		                       {
		                           //must have DST- adjust
		                           ret_date = ret_date.AddHours(-1);
		                       }
		                       else if (!tz.IsDaylightSavingTime(ret_date) && tz.IsDaylightSavingTime(DateTime.Now))
		                       {
		                           ret_date = ret_date.AddHours(1);
		                       }
		                   }
		               }
		               catch
		               {
		               }
		           }
		        }

		        return ret_date;
		    }
		    catch(Exception)
		    {
				throw new PgpException(202, "Date string is in an unknown format.");
			}
		}
		
		/// <summary>
		/// Format a date and strip the colon from a numeric offset.
		/// </summary>
		/// <param name="dt">Date to format</param>
		/// <param name="format">Date format string</param>
		/// <returns>Date formatted as a string</returns>
		/// <exception cref="PgpException"> if formatting fails. </exception>
		internal static string FormatDateWithOffset(DateTime dt, string format)
	    {
			try
			{
			    string dateString = dt.ToString(format, DateTimeValue.dtfi_en_US());
                return PatternMatcher.D(dateString, @"([+-]\d\d):(\d\d)", "$1$2");

			}
			catch (Exception e)
			{
				throw new PgpException(202, "Could not parse date format string. (" + e.Message + ")");
			}
		}
		
		/// <summary>
		/// Utility function to deal with other forms of dates that the parser cannot
		/// currently deal with.
		/// </summary>
		/// <param name="date_string"> Input string in potentially unsupported date formats. </param>
		/// <returns> Transformed date_string in a supported format. </returns>
		internal static string NormalizeDateString(string date_string)
		{
			int start_of_timezone_info = date_string.IndexOf('(');
			int end_of_timezone_info = date_string.IndexOf(')');

			if (start_of_timezone_info > -1 && end_of_timezone_info > start_of_timezone_info)
			{
				date_string = StringHelper2.Cg(date_string, 0, start_of_timezone_info) + StringHelper2.Gb(date_string,end_of_timezone_info+1);
			}

			DateTime dt = DateTime.Parse(date_string);
			DateTimeValue d = new DateTimeValue(dt);

			return d.ToLocal().FormatWithZone("MM/dd/yyyy HH:mm:ss");
		}

		public static string FormatCurrentDefault()
		{
			return FormatNow("");
		}

		/// <summary>
		/// The current UTC offset
		/// </summary>
		/// <returns></returns>
		public static int GetUtcOffsetHours(DateTime dateTime)
		{
			TimeZoneInfo timeZoneInfo = TimeZoneInfo.Local;
			int offset = timeZoneInfo.GetUtcOffset(isNull(dateTime) ? DateTime.Now : dateTime).Hours;
			int retVal = offset;
			return retVal;
		}
		
		/// <summary>
		/// Return Date object corresponding to the current time.
		/// </summary>
		/// <returns> New instance of Date for the current time. </returns>
		public static DateTimeValue CreateNow()
		{
			return new DateTimeValue();
		}

		/// <summary>
		/// Return Date object corresponding to the current GMT time.
		/// </summary>
		/// <returns> New instance of Date for the current GMT. </returns>
		public static DateTimeValue CreateUtcNow()
		{
			return CreateNow().ToUtc();
		}

		private TimeZoneInfo getTimeZone() {
		    TimeZoneInfo tz;
			if (timeZone == null) {
				if (dt.Kind == DateTimeKind.Utc) {
					tz = TimeZoneInfo.Utc;
				} else {
					tz = TimeZoneInfo.Local;
				}
			} else
			{
				tz = timeZone;
			}
			return tz;
		}

		public override string ToString()
		{
			return FormatLocalTime("MM/dd/yyyy HH:mm:ss");
		}

		/// <summary>
		/// Get the string value for a date object.
		/// </summary>
		/// <param name="format"> Desired format of the date string. </param>
		/// <returns> String value of the Date formatted according to the format string. </returns>
		public string FormatLocalTime(string format)
		{
			return FormatDateWithOffset(GetDateTime(), format);
		}

		/// <summary>
		/// Get the string value for a date object.
		/// </summary>
		/// <param name="format"> Desired format of the date string. </param>
		/// <returns> String value of the Date formatted according to the format string. </returns>
		public string FormatWithZone(string format)
		{
		    return formatInZone(format);
		}

		private string formatInZone(string format)
		{
			if (format.EndsWith("zzz", StringComparison.Ordinal))
			{
				format = format.Substring(0, format.Length - 3) + "-XXxx";
			}

			try
			{
				DateTime dateStr=GetDateTime();
				string timeZoneOffset = "";
				if (format.EndsWith("-XXxx", StringComparison.Ordinal))
				{
					format = format.Substring(0, format.Length - 5);
					int offsetMillis = (int)getTimeZone().BaseUtcOffset.TotalMilliseconds;
					if (offsetMillis >= 0)
					{
						int hr = (offsetMillis / 3600000);
						int mn = ((offsetMillis % 3600000) / 60000);
						timeZoneOffset = "+" + ( hr < 10 ? ("0" + hr) : (""+hr)) + (mn < 10 ? ("0" + mn) : (""+mn));
					}
					else
					{
						offsetMillis = -offsetMillis;
						int hr = (offsetMillis / 3600000);
						int mn = ((offsetMillis % 3600000) / 60000);
						timeZoneOffset = "-" + ( hr < 10 ? ("0" + hr) : (""+hr)) + (mn < 10 ? ("0" + mn) : (""+mn));
					}
				}
				else if (format.EndsWith("Z", StringComparison.Ordinal))
				{
					dateStr = ToUtc().GetDateTime();
				}

				string formattedDate = dateStr.ToString(format, DateTimeValue.dtfi_en_US());

				return formattedDate + timeZoneOffset;
			}
			catch (Exception ex)
			{
				throw new PgpException(202, "Could not parse date format string.");
			}
		}

		/// <summary>
		/// Get the GMT time of this Date object. </summary>
		/// <returns> The time value in milliseconds since 1970 GMT. </returns>
		public long GetUtcUnixMilliseconds()
		{
		    return ToUtc().GetUnixMilliseconds();
        }

		/// <summary>
		/// Get the stored date as milliseconds since January 1, 1970.
		/// </summary>
		/// <returns> Milliseconds since 1970. </returns>
		public long GetUnixMilliseconds()
		{
			DateTime zeroDate = new DateTime(1970, 1, 1, 0, 0, 0);
			return (long)((dt - zeroDate).TotalMilliseconds);
		}

		/// <summary>
		/// Get the GMT offset (time zone) in hours. </summary>
		/// <returns> GMT offset. </returns>
		public int GetLocalOffsetHours()
		{
			return GetUtcOffsetHours(GetDateTime());
		}

		/// <summary>
		/// Get the String value of the GMT offset (time zone). </summary>
		/// <returns> GMT offset. </returns>
		public string GetOffsetString()
		{
			int hours = GetLocalOffsetHours();

			string h = hours>0?(""+hours):(""+(-hours));
			if (hours <= -10)
			{
				return "-" + h + ":00";
			}
			else if (hours < 0)
			{
				return "-0" + h + ":00";
			}
			else if (hours < 10)
			{
				return "+0" + h + ":00";
			}
			else
			{
				return "+" + h + ":00";
			}
		}

		/// <summary>
		/// Get the numeric equivalent of the day of this date object.
		/// </summary>
		/// <returns> Numeric value for the day of this date. </returns>
		public int GetDayOfMonth()
		{
			return dt.Day;
		}

		/// <summary>
		/// Get the numeric equivalent of the year of this date object.
		/// </summary>
		/// <returns> Numeric value for the year of this date. </returns>
		public int GetYear()
		{
			return dt.Year;
		}

		/// <summary>
		/// Add hours to the date object.
		/// </summary>
		/// <param name="hours"></param>
		/// <returns> this object for chaining. </returns>
		public DateTimeValue AddHours(int hours)
		{
			dt = dt.AddHours(hours);

			return this;
		}

		/// <summary>
		/// Add ms to the date object.
		/// </summary>
		/// <param name="ms"></param>
		/// <returns> this object for chaining. </returns>
		public DateTimeValue AddMilliseconds(long ms)
		{
		    dt = dt.AddMilliseconds(ms);
		    return this;
		}

		/// <summary>
		/// Add minutes to the date object.
		/// </summary>
		/// <param name="minutes"></param>
		/// <returns> this object for chaining. </returns>
		public DateTimeValue AddMinutes(int minutes)
		{
			dt = dt.AddMinutes(minutes);

			return this;
		}

		/// <summary>
		/// Add seconds to the date object.
		/// </summary>
		/// <param name="seconds"></param>
		/// <returns> this object for chaining. </returns>
		public DateTimeValue AddSeconds(int seconds)
		{
			dt = dt.AddSeconds(seconds);

			return this;
		}

		/// <summary>
		/// Compare the Date to the Date passed as a parameter.
		/// </summary>
		/// <param name="comparedTo"> The Date to compare to.
		/// </param>
		/// <returns> -1 if date is less, 0 if date is equal, 1 if date is greater.
		/// </returns>

		public int CompareTo2(DateTimeValue comparedTo)
		{
			int retVal = GetDateTime().CompareTo(comparedTo.GetDateTime());
		    return retVal;
		}

		public DateTime GetDateTime()
		{
		    DateTime dt;
		    if (timeZone != null)
		    {
		        if (timeZone.BaseUtcOffset.TotalMinutes == TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes)
		        {
		            if (this.dt.Kind == DateTimeKind.Local)
		            {
		                dt = this.dt;
		            }
		            else
		            {
		                dt = DateTime.SpecifyKind(this.dt, DateTimeKind.Local);
		            }
		        }
		        else if (timeZone.BaseUtcOffset.TotalMinutes == TimeZoneInfo.Utc.BaseUtcOffset.TotalMinutes)
		        {
                    if (this.dt.Kind == DateTimeKind.Utc)
		            {
		                dt = this.dt;
                    }
		            else
		            {
		                dt = DateTime.SpecifyKind(this.dt, DateTimeKind.Utc);
                    }
		        }
		        else
		        {
		            dt = ToUtc().GetDateTime();
		        }
		    }
		    else
		    {
		        dt = this.dt;
		    }
		    return dt;
		}

		public string FormatUtc(string format)
		{
			return FormatDateWithOffset(dt.ToUniversalTime(), format);
		}
		
		/// <summary>
		/// Return a Date object corresponding to the GMT time of this Date. </summary>
		/// <returns> New instance of Date for the GMT time of this Date. </returns>
		public DateTimeValue ToUtc()
		{
		    DateTimeValue ret = new DateTimeValue();
		    if (timeZone == null)
		    {
		        ret.dt = dt.ToUniversalTime();
		    }
		    else
		    {
		        DateTime localT = DateTime.SpecifyKind(dt, DateTimeKind.Unspecified);
		        ret.dt = localT.AddMinutes(-getZoneOffset());
		        ret.timeZone = TimeZoneInfo.Utc;
		    }
		    return ret;
		}

		public DateTimeValue ToLocal()
		{
		    DateTimeValue ret = new DateTimeValue();
		    if (timeZone == null)
		    {
		        ret.dt = dt.ToLocalTime();
		    }
		    else
		    {
		        DateTimeValue ret1 = ToUtc();
		        ret.dt =  DateTime.SpecifyKind(ret1.dt, DateTimeKind.Utc).ToLocalTime();
                ret.timeZone = TimeZoneInfo.Local;
		    }
		    return ret;
		}

		/// <summary>
		/// Get the offset (in minutes) from UTC (essentially GMT) of this
		/// date instance.
		/// </summary>
		private int getZoneOffset()
		{
		    int ret;
		    if (timeZone == null)
		    {
		        if (dt.Kind == DateTimeKind.Utc)
		        {
		            ret = 0;
		        }
		        else if (dt.Kind == DateTimeKind.Local)
		        {
		            ret = (int)TimeZoneInfo.Local.GetUtcOffset(dt).TotalMinutes;
		        }
		        else
		        {
		            ret = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;
		        }
		    }
		    else
		    {
            DateTime localT = DateTime.SpecifyKind(dt, DateTimeKind.Unspecified);
		        ret = (int)timeZone.GetUtcOffset(localT).TotalMinutes;
		    }
            return ret;
		}
	}
}

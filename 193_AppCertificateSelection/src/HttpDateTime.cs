/*
 * Parses HTTP-style and other date strings against a fixed list of patterns, formats dates with
 * en-US culture, and wraps a mutable local DateTime in an instance type. Parsing flows
 * TryParseDate or ParseDate → ParseDateAdjusted → ParseWithFormats, which can shift the result by
 * an hour when daylight-saving state differs from now. Formatting flows Format/ToString/FormatNow
 * → FormatDate, which raises CertificateException 202 on failure. Instances hold one DateTime that
 * the Add* methods change in place and return for chaining, so a shared instance is changed for
 * every holder.
 */
using System;
using System.Globalization;
using Microsoft.Win32;




namespace App.CertificateSelection
{
    internal sealed class HttpDateTime
    {
        /// <summary>
        /// Default pattern used by ToString, FormatNowDefault and NormalizeDateString, e.g.
        /// "04/10/2011 14:22:20".
        /// </summary>
        public const string UsFormat = "MM/dd/yyyy HH:mm:ss";
        public const string RfcShortYearFormat = "ddd, d MMM yy HH:mm:ss zzz";
        public const string Rfc1123Format = "ddd, d MMM yyyy HH:mm:ss zzz";
        public const string DayFirstShortYearFormat = "d MMM yy HH:mm:ss zzz";
        public const string DayFirstFormat = "d MMM yyyy HH:mm:ss zzz";
        public const string DashedFormat = "dd-MMM-yyyy HH:mm:ss";
        public const string CompactTimestampFormat = "yyyyMMddHHmmssffff";
        public const string IsoUtcFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

        /// <summary>
        /// Tried by DateTime.ParseExact as a set; the first pattern that matches the whole string
        /// wins, so a string accepted by several patterns gives the same moment either way. The
        /// array is public and writable, so changes affect every later parse.
        /// </summary>
        public static string[] ParseFormats = new string[] {
      "ddd, d MMM yy HH:mm:ss zzz",
      "ddd, d MMM yyyy HH:mm:ss zzz",

      "d MMM yy HH:mm:ss zzz",
      "d MMM yyyy HH:mm:ss zzz",

      "MM/dd/yyyy HH:mm:ss",

      "ddd, d MMM yy HH:mm:ss zz",
      "ddd, d MMM yyyy HH:mm:ss zz",
      "ddd, d MMM yy HH:mm:ss zzz",
      "ddd, d MMM yyyy HH:mm:ss zzz",
      "ddd, d MMM yy HH:mm:ss z",
      "ddd, d MMM yyyy HH:mm:ss z",
      "ddd, dd MMM yyyy HH:mm:ss 'GMT'",

      "dddd, MMMM dd, yyyy h:mm:ss tt",
      "dddd, MMMM dd yyyy h:mm tt",

      "R",    //Sun, 10 Apr 2011 14:22:20 GMT
      "s",    //2011-04-10T14:22:20
      "U",    //Sunday, April 10, 2011 2:25:09 PM
      "u",    //2011-04-10 14:22:20Z
      "G",    //4/10/2011 2:23:07 PM
      "g",    //4/10/2011 2:23 PM
      "F",    //Sunday, April 10, 2011 2:23:16 PM
      "f",    //Sunday, April 10, 2011 2:24 PM

      "yyMMddHHmmssZ",
      "yyyyMMddHHmmssZ",
      "yyMMddHHmmsszzzz",
      "yyyyMMddHHmmsszzzz",
      "yyyyMMddHHmmssffff",
      
      "dd-MMM-yyyy HH:mm:ss"
       };

        /// <summary>
        /// Fixed culture so day and month names and AM/PM parse and format the same on any machine
        /// culture.
        /// </summary>
        private static DateTimeFormatInfo EnUsFormat = new CultureInfo("en-US").DateTimeFormat;
        private DateTime moment;

        /// <summary>
        /// Returns a boxed DateTime on success and null on any failure, instead of throwing; it
        /// applies no daylight-saving adjustment.
        /// </summary>
        internal static object TryParseDate(string text)
        {
            try
            {
                return DateTime.ParseExact(text, ParseFormats, EnUsFormat,
                  DateTimeStyles.AllowWhiteSpaces);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Zero ticks; GetOffsetHours treats this value as "no date given" and uses the current
        /// time instead.
        /// </summary>
        private static System.DateTime EmptyDate = new System.DateTime(0); //0001-01-01 00:00:00

        private static bool IsEmptyDate(System.DateTime value)
        {
            bool isEmpty = value == EmptyDate;
            return isEmpty;
        }
        public static string FormatNowDefault()
        {
            string text = FormatNow(UsFormat);
            return text;
        }

        public static string FormatNow(string format)
        {
            // Builds an instance set to DateTime.Now and formats it; with an empty format,
            // DateTime.ToString falls back to the general "G" pattern.
            string text = new HttpDateTime().Format(format);
            return text;
        }

        internal static DateTime ParseDate(string text)
        {
            // Always asks for the daylight-saving adjustment done in ParseWithFormats.
            System.DateTime result = ParseDateAdjusted(text, true);
            return result;
        }
        internal static DateTime ParseDateAdjusted(string text, bool adjustForDaylight)
        {
            System.DateTime result = ParseWithFormats(text, ParseFormats, adjustForDaylight);
            return result;
        }

        /// <summary>
        /// Any parse failure, including null text, becomes CertificateException 202. The adjustment
        /// is skipped when not requested, when the registry key is absent, or when
        /// DisableAutoDaylightTimeSet is 1.
        /// </summary>
        internal static DateTime ParseWithFormats(string text, string[] formats, bool adjustForDaylight)
        {
            System.DateTime result;
            try
            {
                result = DateTime.ParseExact(text, formats, EnUsFormat,
                DateTimeStyles.AllowWhiteSpaces);
                bool skip = !adjustForDaylight;
                if (!skip)
                {
                    // Errors in this adjustment block are swallowed by the empty catch, so the
                    // parsed date is still returned.
                    try
                    {

                        RegistryKey timeZoneKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
                        skip = timeZoneKey == null;
                        if (!skip)
                        {
                            bool autoDaylightDisabled = (int)timeZoneKey.GetValue("DisableAutoDaylightTimeSet", 0) == 1;
                            skip = autoDaylightDisabled;
                            if (!skip)
                            {
                                TimeZone zone = TimeZone.CurrentTimeZone;
                                // Case one: the parsed date falls in daylight time but now does
                                // not, so one hour is taken off; e.g. a parsed July 14:00 becomes
                                // 13:00 when parsed in January.
                                skip = !zone.IsDaylightSavingTime(result) || zone.IsDaylightSavingTime(DateTime.Now);
                                if (!skip)
                                {
                                    result = result.AddHours(-1);
                                }
                                else
                                {
                                    // Case two, the mirror image: the parsed date is in standard
                                    // time while now is in daylight time, so one hour is added.
                                    // When both share the same state neither branch changes the
                                    // result.
                                    skip = zone.IsDaylightSavingTime(result) || !zone.IsDaylightSavingTime(DateTime.Now);
                                    if (!skip)
                                    {
                                        result = result.AddHours(1);
                                    }
                                }
                            }
                            timeZoneKey.Close();
                        }

                    }
                    catch { }
                }
            }
            catch (Exception)
            {
                throw new CertificateException(202, "Date string is in an unknown format.");
            }

            return result;
        }

        /// <summary>
        /// Formats with en-US, then passes the text with a pattern matching a signed two-digit
        /// hour, a colon and two digits (as in "+02:00") to TextPatterns.Q. An invalid format
        /// string lands in the catch and becomes CertificateException 202.
        /// </summary>
        internal static string FormatDate(System.DateTime value, string format)
        {
            try
            {
                string text = value.ToString(format, EnUsFormat);
                return TextPatterns.Q(text, "([+-]\\d\\d):(\\d\\d)", "$1$2");

            }
            catch (Exception)
            {
            }

            throw new CertificateException(202, "Could not understand date format string.");
        }
        /// <summary>
        /// Only acts on a comment when a '(' exists and the first ')' lies after it; otherwise the
        /// text is parsed as is. The parsed date gets the daylight adjustment, is converted to
        /// local time and returned in UsFormat. Unparseable text throws CertificateException 202.
        /// </summary>
        internal static string NormalizeDateString(string text)
        {
            int open = text.IndexOf('(');
            int close = text.IndexOf(')');
            bool noComment = open <= -1 || !(close > open);
            if (!noComment)
            {
                text = StringSlicer.R(text, 0, open) + StringSlicer.o(text, close + 1);
            }
            DateTime parsed = ParseDate(text);
            parsed = parsed.ToLocalTime();
            string result = FormatDate(parsed, UsFormat);
            return result;
        }
        public static string FormatNowEmpty()
        {
            string text = FormatNow("");
            return text;
        }

        public static string FormatNowWith(string format)
        {
            string text = FormatNow(format);
            return text;
        }
        /// <summary>
        /// Uses the machine's current time zone; a zero-tick value means "now". Only the whole-hour
        /// part is returned, so an offset of +05:30 gives 5.
        /// </summary>
        public static int GetOffsetHours(DateTime value)
        {
            System.TimeZone zone = System.TimeZone.CurrentTimeZone;
            TimeSpan offset = zone.GetUtcOffset(IsEmptyDate(value) ? DateTime.Now : value);
            int hours = offset.Hours;
            int result = hours;
            return result;
        }
        public static HttpDateTime CreateNow()
        {
            HttpDateTime result = new HttpDateTime();
            return result;
        }
    


        

        /// <summary>
        /// Captures DateTime.Now once; the instance does not follow the clock afterwards.
        /// </summary>
        public HttpDateTime() : this(DateTime.Now)
        {
        }
        public HttpDateTime(DateTime value)
        {
            moment = value;
        }
        /// <summary>
        /// Throws CertificateException 202 when the text matches no pattern.
        /// </summary>
        public HttpDateTime(string text) : this(ParseDate(text))
        {
        }
        /// <summary>
        /// Interprets the number as milliseconds since 1970-01-01 UTC and stores the local
        /// equivalent; e.g. 0 gives midnight 1 January 1970 UTC shown in local time.
        /// </summary>
        public HttpDateTime(long unixMilliseconds)
        {

            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            epoch = epoch.AddMilliseconds(unixMilliseconds);
            moment = epoch.ToLocalTime();

        }

        public override string ToString()
        {
            string text = Format(UsFormat);
            return text;
        }

        public string Format(string format)
        {
            string text = FormatDate(this.GetMoment(), format);
            return text;
        }
        public DateTime GetMoment()
        {
            System.DateTime value = moment;
            return value;
        }
        /// <summary>
        /// Inverse of the long constructor: converts to UTC, subtracts the epoch and truncates
        /// fractional milliseconds toward zero.
        /// </summary>
        public long ToUnixMilliseconds()
        {
            var t = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var ts = moment.ToUniversalTime() - t;
            var v = (long)ts.TotalMilliseconds;
            return v;
        }
        public string FormatUtc(string format)
        {
            string text = FormatDate(moment.ToUniversalTime(), format);
            return text;
        }
        public int GetUtcOffsetHours()
        {
            int hours = GetOffsetHours(this.GetMoment());
            return hours;
        }
        /// <summary>
        /// Builds "±hh:00" from whole hours only. Traces: -12 gives "-12:00"; -5 gives "-05:00"; 0
        /// gives digits "0" and "+00:00"; 9 gives "+09:00"; 10 gives "+10:00".
        /// </summary>
        public string GetOffsetString()
        {
            int hours = GetUtcOffsetHours();
            string digits = (hours > 0 ? "" + hours : "" + (-hours));
            string result;
            bool check = hours > -10;
            if (!check)
            {
                result = "-" + digits + ":00";
            }
            else
            {
                check = hours >= 0;
                if (!check)
                {
                    result = "-0" + digits + ":00";
                }
                else
                {
                    check = hours >= 10;
                    if (!check)
                    {
                        result = "+0" + digits + ":00";
                    }
                    else
                    {
                        result = "+" + digits + ":00";
                    }
                }
            }
            return result;
        }
        public int Day()
        {
            int value = moment.Day;
            return value;
        }
        public int DayOfWeekIndex()
        {
            int value = (int)moment.DayOfWeek;
            return value;
        }
        public int DayOfYear()
        {
            int value = moment.DayOfYear;
            return value;
        }
        public int Hour()
        {
            int value = moment.Hour;
            return value;
        }
        /// <summary>
        /// Returns the same value as Hour.
        /// </summary>
        public int HourValue()
        {
            int value = moment.Hour;
            return value;
        }
        public int Millisecond()
        {
            int value = moment.Millisecond;
            return value;
        }
        public int Minute()
        {
            int value = moment.Minute;
            return value;
        }
        public int Month()
        {
            int value = moment.Month;
            return value;
        }
        public int Second()
        {
            int value = moment.Second;
            return value;
        }
        public int Year()
        {
            int value = moment.Year;
            return value;
        }
        /// <summary>
        /// This and the other Add* methods replace the stored moment and return the same instance,
        /// so calls can be chained; DateTime rules apply, e.g. AddMonths(1) on 31 January gives the
        /// last day of February.
        /// </summary>
        public HttpDateTime AddDays(int count)
        {
            moment = moment.AddDays(count);
            HttpDateTime self = this;
            return self;
        }
        public HttpDateTime AddHours(int count)
        {
            moment = moment.AddHours(count);
            HttpDateTime self = this;
            return self;
        }
        public HttpDateTime AddMilliseconds(long count)
        {
            moment = moment.AddMilliseconds(count);
            HttpDateTime self = this;
            return self;
        }
        public HttpDateTime AddMinutes(int count)
        {
            moment = moment.AddMinutes(count);
            HttpDateTime self = this;
            return self;
        }
        public HttpDateTime AddMonths(int count)
        {
            moment = moment.AddMonths(count);
            HttpDateTime self = this;
            return self;
        }
        public HttpDateTime AddSeconds(int count)
        {
            moment = moment.AddSeconds(count);
            HttpDateTime self = this;
            return self;
        }
        public HttpDateTime AddYears(int count)
        {
            moment = moment.AddYears(count);
            HttpDateTime self = this;
            return self;
        }
        /// <summary>
        /// Compares by DateTime.CompareTo, which uses ticks alone and ignores DateTimeKind; a null
        /// other throws.
        /// </summary>
        public int CompareTo2(HttpDateTime other)
        {
            int result = this.GetMoment().CompareTo(other.GetMoment());
            return result;
        }
    }
}

/*
 * Parses and formats date strings with en-US culture rules. Parsing tries the patterns in
 * DateFormats. It can also shift the result by an hour when the parsed date and the current time
 * fall on different sides of daylight saving, unless the Windows registry marks automatic daylight
 * adjustment as disabled. Formatting removes the colon from numeric UTC offsets. An instance wraps
 * one DateTime, which defaults to now or is built from Unix milliseconds, and formats it through
 * FormatDate.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace QueryEngine
{
    internal sealed class HttpDate
    {
        private DateTime date;

        public static string FormatCurrent(string format)
        {
            return new HttpDate().Format(format);
        }

        /// <summary>
        /// Same as ParseDate with daylight adjustment turned on.
        /// </summary>
        internal static DateTime ParseHttpDate(string text)
        {
            return ParseDate(text, true);
        }

        internal static DateTime ParseDate(string text, bool adjustDaylight)
        {
            return ParseWithFormats(text, DateFormats, adjustDaylight);
        }

        internal static DateTime ParseWithFormats(string text, string[] formats, bool adjustDaylight)
        {
            DateTime result;
            try
            {
                // Leading, trailing and inner whitespace are allowed. Any failure here, including
                // a null text or no matching pattern, is reported as error 202.
                result = DateTime.ParseExact(text, formats, formatInfo, DateTimeStyles.AllowWhiteSpaces);
                if (adjustDaylight)
                {
                    try
                    {
                        // Adjustment runs only when this key exists and DisableAutoDaylightTimeSet
                        // is not 1; a missing value counts as 0. Errors while reading it, such as
                        // a value that is not an int, are swallowed and leave the parsed date
                        // unchanged.
                        RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
                        if (key != null)
                        {
                            bool autoAdjustDisabled = (int)key.GetValue("DisableAutoDaylightTimeSet", 0) == 1;
                            if (!autoAdjustDisabled)
                            {
                                TimeZone zone = TimeZone.CurrentTimeZone;
                                // For example, a date that falls in daylight saving, parsed at a
                                // time when daylight saving is not in effect, loses one hour; the
                                // opposite case gains one.
                                if (zone.IsDaylightSavingTime(result) && !zone.IsDaylightSavingTime(DateTime.Now))
                                {
                                    result = result.AddHours(-1);
                                }
                                else if (!zone.IsDaylightSavingTime(result) && zone.IsDaylightSavingTime(DateTime.Now))
                                {
                                    result = result.AddHours(1);
                                }
                            }
                            key.Close();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception)
            {
                throw new CryptoException(202, "Date string is in an unknown format.");
            }
            return result;
        }

        internal static string FormatDate(DateTime value, string format)
        {
            try
            {
                string text = value.ToString(format, formatInfo);
                // Turns offsets such as "+05:00" into "+0500". Any formatting error, such as an
                // invalid format string, is reported as error 202.
                return RegexUtil.Replace(text, "([+-]\\d\\d):(\\d\\d)", "$1$2");
            }
            catch (Exception)
            {
            }
            throw new CryptoException(202, "Could not understand date format string.");
        }

        public HttpDate() : this(DateTime.Now)
        {
        }

        public HttpDate(DateTime value)
        {
            date = value;
        }

        /// <summary>
        /// Milliseconds since the Unix epoch in UTC, converted to local time.
        /// </summary>
        public HttpDate(long milliseconds)
        {
            DateTime value = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            value = value.AddMilliseconds(milliseconds);
            date = value.ToLocalTime();
        }

        public override string ToString()
        {
            return Format("MM/dd/yyyy HH:mm:ss");
        }

        public string Format(string format)
        {
            return FormatDate(GetDate(), format);
        }

        public DateTime GetDate()
        {
            return date;
        }

        /// <summary>
        /// Candidate patterns for ParseExact. Single letters such as "R", "s" and "u" are .NET
        /// standard format strings, and "zzz" matches offsets like "+05:00". The array is public
        /// and writable, and ParseDate reads it on every call.
        /// </summary>
        public static string[] DateFormats = new string[] {"ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz", "d MMM yy HH:mm:ss zzz", "d MMM yyyy HH:mm:ss zzz", "MM/dd/yyyy HH:mm:ss", "ddd, d MMM yy HH:mm:ss zz", "ddd, d MMM yyyy HH:mm:ss zz", "ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yy HH:mm:ss z", "ddd, d MMM yyyy HH:mm:ss z", "ddd, dd MMM yyyy HH:mm:ss 'GMT'", "dddd, MMMM dd, yyyy h:mm:ss tt", "dddd, MMMM dd yyyy h:mm tt", "R", "s", "U", "u", "G", "g", "F", "f", "yyMMddHHmmssZ", "yyyyMMddHHmmssZ", "yyMMddHHmmsszzzz", "yyyyMMddHHmmsszzzz", "yyyyMMddHHmmssffff", "dd-MMM-yyyy HH:mm:ss"};
        /// <summary>
        /// The en-US conventions keep month names, day names and field order independent of the
        /// machine's culture.
        /// </summary>
        private static DateTimeFormatInfo formatInfo = new CultureInfo("en-US").DateTimeFormat;
    }
}

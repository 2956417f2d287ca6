/*
 * Converts between date text and DateTime using en-US culture data. Parse tries a fixed list of
 * exact formats. If the parsed moment and the current moment fall on different sides of daylight
 * saving time, it shifts the result by one hour, unless the registry says automatic adjustment is
 * disabled. Format writes a DateTime with a given pattern, then passes the text to WSV.d with a
 * pattern for a signed hour, a colon and minutes, and the replacement "$1$2". Failures in either
 * direction surface as WSH 202.
 */
using System;
using Microsoft.Win32;
namespace rro150C
{
    internal sealed class DateText
    {
        private DateTime value;
        public static string FormatNow(string format)
        {
            return new DateText().FormatAs(format);
        }
        internal static DateTime Parse(string text)
        {
            DateTime result;
            try
            {
                // Every entry in Formats is tried, with surrounding whitespace allowed. Any
                // failure, including null text, becomes WSH 202.
                result = DateTime.ParseExact(text, Formats, EnUsFormat, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
            }
            catch (Exception)
            {
                throw new WSH(202, "Date string is in an unknown format.");
            }
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
                if (key != null)
                {
                    // A missing DisableAutoDaylightTimeSet value counts as 0, so adjustment goes
                    // ahead; only the value 1 skips it. A non-integer value throws here, and the
                    // catch below returns the result unadjusted.
                    bool autoAdjustDisabled = (int) key.GetValue("DisableAutoDaylightTimeSet", (object)0) == 1;
                    if (!autoAdjustDisabled)
                    {
                        TimeZone zone = TimeZone.CurrentTimeZone;
                        // A time parsed inside daylight saving time moves one hour earlier when
                        // the current time is outside it. The opposite case moves one hour later,
                        // and matching sides leave the time unchanged.
                        if (zone.IsDaylightSavingTime(result) && !zone.IsDaylightSavingTime(DateTime.Now))
                        {
                            result = result.AddHours(-1d);
                        }
                        else if (!zone.IsDaylightSavingTime(result) && zone.IsDaylightSavingTime(DateTime.Now))
                        {
                            result = result.AddHours(1d);
                        }
                    }
                    key.Close();
                }
            }
            catch
            {
            }
            // Registry and time-zone errors are ignored, and the result is returned with any shift
            // already applied.
            return result;
        }
        /// <summary>
        /// Any exception from ToString or WSV.d, such as one for an invalid pattern, falls through
        /// to WSH 202.
        /// </summary>
        internal static string Format(DateTime date, string format)
        {
            try
            {
                string text = date.ToString(format, EnUsFormat);
                return WSV.d(text, "([+-]\\d\\d):(\\d\\d)", "$1$2");
            }
            catch (Exception)
            {
            }
            throw new WSH(202, "Could not understand date format string.");
        }
        /// <summary>
        /// Captures the moment of construction, so FormatNow formats the current local time.
        /// </summary>
        public DateText() : this(DateTime.Now)
        {
        }
        public DateText(DateTime date)
        {
            value = date;
        }
        public override string ToString()
        {
            // This pattern is also in Formats, so ToString output can be read back by Parse.
            return this.FormatAs("MM/dd/yyyy HH:mm:ss");
        }
        public string FormatAs(string format)
        {
            return Format(GetValue(), format);
        }
        public DateTime GetValue()
        {
            return value;
        }
        /// <summary>
        /// Includes the patterns that ToString and CheckValidity write, plus standard single-letter
        /// .NET patterns such as "R", "s" and "u".
        /// </summary>
        public static string[] Formats = new string[]{"ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz", "d MMM yy HH:mm:ss zzz", "d MMM yyyy HH:mm:ss zzz", "MM/dd/yyyy HH:mm:ss", "ddd, d MMM yy HH:mm:ss zz", "ddd, d MMM yyyy HH:mm:ss zz", "ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yy HH:mm:ss z", "ddd, d MMM yyyy HH:mm:ss z", "ddd, dd MMM yyyy HH:mm:ss 'GMT'", "dddd, MMMM dd, yyyy h:mm:ss tt", "dddd, MMMM dd yyyy h:mm tt", "R", "s", "U", "u", "G", "g", "F", "f", "yyMMddHHmmssZ", "yyyyMMddHHmmssZ", "yyMMddHHmmsszzzz", "yyyyMMddHHmmsszzzz", "dd-MMM-yyyy HH:mm:ss"};
        private static System.Globalization.DateTimeFormatInfo EnUsFormat = new System.Globalization.CultureInfo("en-US").DateTimeFormat;
    }
}

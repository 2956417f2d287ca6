/*
 * Parses date text against a fixed list of exact patterns with en-US rules, and formats a wrapped
 * DateTime back to text. Parse calls ParseWithFallback with adjust set, which calls ParseCore with
 * the shared pattern list. ParseCore may then shift the result by one hour, depending on a
 * registry value and on daylight-saving state. Any parse or format failure is rethrown as
 * TextCodecException with code 202. The static constructor fills FormatNames and formatInfo before
 * any of these members runs.
 */
using System;
using System.Globalization;
using System.Security;
using Microsoft.Win32;

namespace Ciphers
{
    internal sealed class DateTimeValue
    {
        public static string[] FormatNames;
        private static System.Globalization.DateTimeFormatInfo formatInfo;
        private static DateTime emptyDate;
        private System.DateTime value;

        [SecuritySafeCritical]
        static DateTimeValue()
        {
            ResourceProvider.RegisterResourceResolver();
            // ParseExact accepts text that matches any one of these patterns. Whitespace is
            // tolerated because ParseCore passes DateTimeStyles.AllowWhiteSpaces.
            DateTimeValue.FormatNames = new string[28]
            {
        "yyyy-MM-ddTHH:mm:ss.FFFFFFFKK:mm",
        "yyyy-MM-dd",
        "yyyy-MM-ddTHH:mm:ss.FFFFFFFK",
        "D",
        "yyyy-MM',' dd",
        "yyyy-MM-dd HH:mm:ss 'GMT'K",
        "yyyy-MM'T'HH:mm:ss.FFFFFFFK",
        "yyyy-MM-dd HH:mm:ss",
        "yyyy-MM-ddTHH:mm:ss.FFFFFFFzzz",
        "yyyy-MM-ddTHH:mm:ssHH:mm",
        "yyyy-MM-ddTHH:mm:ss K",
        "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
        "d",
        "yyyy-MM-dd HH:mm:ss (K)",
        "yyyy-MM'T'HH:mmK",
        "yyyy-MM-dd HH:mmK",
        "h:mm tt",
        "yyyy-MM-ddTHH:mm:ssK",
        "yyyy-MM-ddTHH:mm:ss.FFFFFFFz",
        "yyyy-MM-dd HH:mm:ss (z)",
        "O",
        "yyyy-M-d",
        "yyyy-MM'T'HH:mm:ss",
        "yyyy-MM-dd HH:mm:ss.FFFK",
        "T",
        "yyyy-M-d HH:mm:ss",
        "yyyy-MM-dd HH:mm:ss 'GMT'",
        "yyyy-MM-ddTHH:mmK"
            };
            // A fixed culture keeps parsing and output independent of the machine's regional
            // settings, for example the AM/PM designators used by the "h:mm tt" pattern.
            DateTimeValue.formatInfo = new CultureInfo("en-US").DateTimeFormat;
            DateTimeValue.emptyDate = new System.DateTime();
        }

        internal static DateTime Parse(string text)
        {
            return DateTimeValue.ParseWithFallback(text, true);
        }

        internal static System.DateTime ParseWithFallback(string text, bool adjust)
        {
            return DateTimeValue.ParseCore(text, DateTimeValue.FormatNames, adjust);
        }

        internal static System.DateTime ParseCore(string text, string[] formats, bool adjust)
        {
            try
            {
                DateTime dateTime = DateTime.ParseExact(text, formats, (IFormatProvider)DateTimeValue.formatInfo, DateTimeStyles.AllowWhiteSpaces);
                if (adjust)
                {
                    try
                    {
                        // The registry lookup only affects the result when it succeeds. A missing
                        // key leaves the date unchanged. Any exception, including a stored value
                        // that is not an int failing the cast, is swallowed by the empty catch
                        // below.
                        RegistryKey key = Registry.LocalMachine.OpenSubKey(ConfigWriter.DecodeString(1221375734, 3L, 1));
                        if (key != null)
                        {
                            if ((int)key.GetValue(CertificateSlot.ResolveString(15L, 1, 417224536), 0) == 1)
                            {
                                TimeZone zone = TimeZone.CurrentTimeZone;
                                // When the parsed date and the current moment differ in
                                // daylight-saving state, the hour moves toward the current offset.
                                // A summer date parsed in winter loses one hour, and a winter date
                                // parsed in summer gains one.
                                if (zone.IsDaylightSavingTime(dateTime) && !zone.IsDaylightSavingTime(DateTime.Now))
                                    dateTime = dateTime.AddHours(-1.0);
                                else if (!zone.IsDaylightSavingTime(dateTime) && zone.IsDaylightSavingTime(DateTime.Now))
                                    dateTime = dateTime.AddHours(1.0);
                            }
                            key.Close();
                        }
                    }
                    catch
                    {
                    }
                }
                return dateTime;
            }
            catch (Exception)
            {
                // Catching Exception also covers FormatException from ParseExact and
                // ArgumentNullException for null text, so callers see a single exception type.
                throw new TextCodecException(202, SecureBlobLoader.DecodeString(2, 1889559803, '¨'));
            }
        }

        internal static string FormatDate(System.DateTime date, string format)
        {
            try
            {
                string text = date.ToString(format, (System.IFormatProvider)DateTimeValue.formatInfo);
                // The formatted text is passed through a pattern replacement, and one of the
                // strings built for it takes format as an argument.
                return Pattern.Replace(text, StringResolver.DecodeString(null, 8, null, 985241984), Program.DecryptString(620699510, typeof(TextHelpers.LayoutBlock48), 7, format));
            }
            catch (Exception)
            {
                throw new TextCodecException(202, EncodedRecord.DecodeString(null, 2130591175, 4, 6));
            }
        }

        /// <summary>
        /// Local time is captured when the object is constructed, not when it is later formatted.
        /// </summary>
        public DateTimeValue()
          : this(DateTime.Now)
        {
        }

        public DateTimeValue(DateTime date)
        {
            this.value = date;
        }

        public override string ToString()
        {
            return this.FormatWith(ConfigWriter.DecodeString(1221375601, 13L, 5));
        }

        public string FormatWith(string format)
        {
            return DateTimeValue.FormatDate(this.GetValue(), format);
        }

        public DateTime GetValue()
        {
            return this.value;
        }
    }
}

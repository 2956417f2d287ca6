/*
 * Implements dateadd(). The attribute value is parsed as a date, shifted by a signed amount of a
 * chosen unit, and written back as text. The parameters are interval, amount, output format and
 * input format, all optional. Any failure, including an unknown interval, is rethrown as a
 * CacheException carrying this formatter's name.
 */
using System;
namespace CodeMessages
{
    internal class DateAddFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the DATEADD() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | " + StringUtil.GetName(this) + "([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'><ns prefix='Date'           name=http://formatters.example/date /><input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='String representation of the modified date and time.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of DATEADD() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for DATEADD()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            string result;
            try
            {
                // These defaults apply when parameters is null or short: one minute forward, a
                // detected input format and the default output format.
                string interval = "Minute";
                int amount = 1;
                string outputFormat = null;
                string inputFormat = null;
                if (parameters != null)
                {
                    if (parameters.Length > 0)
                    {
                        // An empty interval parameter also falls back to Minute.
                        interval = StringUtil.DefaultIfEmpty(parameters[0], "Minute");
                    }
                    if (parameters.Length > 1)
                    {
                        // A non-numeric amount falls back to 1. A negative amount moves the date
                        // into the past.
                        amount = StringUtil.ToInt(parameters[1], 1);
                    }
                    if (parameters.Length > 2)
                    {
                        outputFormat = parameters[2];
                    }
                    if (parameters.Length > 3)
                    {
                        inputFormat = parameters[3];
                    }
                    // Without an output format the input format is reused, so a date read as
                    // "MM/dd/yy" is written back in the same pattern. This fallback runs only when
                    // parameters is non-null.
                    if (StringUtil.IsNullOrEmpty(outputFormat))
                    {
                        outputFormat = inputFormat;
                    }
                }
                // DateParser.Now() is passed to ToDate as the fallback date. A null inputFormat
                // leaves the format to be detected.
                DateParser date = StringUtil.ToDate(value, DateParser.Now(), inputFormat);
                // Lower-casing first makes the interval names below match case-insensitively, so
                // "Day", "DAY" and "day" are equivalent.
                interval = interval.ToLower();
                if (interval.Equals("year"))
                {
                    // The return values of the Add methods are not used, so the shift takes effect
                    // only through the date object itself. For example, an amount of -2 with "day"
                    // moves the date two days back.
                    date.AddYears(amount);
                }
                else if (interval.Equals("month"))
                {
                    date.AddMonths(amount);
                }
                else if (interval.Equals("day"))
                {
                    date.AddDays(amount);
                }
                else if (interval.Equals("hour"))
                {
                    date.AddHours(amount);
                }
                else if (interval.Equals("minute"))
                {
                    date.AddMinutes(amount);
                }
                else if (interval.Equals("second"))
                {
                    date.AddSeconds(amount);
                }
                else if (interval.Equals("millisecond"))
                {
                    date.AddMilliseconds(amount);
                }
                else
                {
                    // Any other interval, such as "week", lands here, and the catch below rewraps
                    // the exception.
                    throw new CacheException(StringUtil.GetName(this), "Wrong interval specified.");
                }
                // A null output format is passed through when neither format was given.
                result = date.Format(outputFormat);
            }
            catch (Exception e)
            {
                throw new CacheException(StringUtil.GetName(this), StringUtil.GetMessage(e));
            }
            return result;
        }
    }
}

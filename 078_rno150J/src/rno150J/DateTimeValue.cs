/*
 * Wraps a System.DateTime and exposes its parts, text parsing and formatting. Values from the int
 * constructors or ParseExact have whole seconds, while the parameterless constructor, Now and
 * Parse keep the milliseconds of the underlying DateTime. Parse reports failure as XeW and
 * ParseExact as System.Exception, and ColumnTypeHelper.ParseDate catches both alike.
 */
namespace rno150J
{
    using System;
    using System.Globalization;

    internal sealed class DateTimeValue
    {
        private System.DateTime value;

        /// <summary>
        /// Captures the local current time, milliseconds included.
        /// </summary>
        public DateTimeValue()
        {
            value = System.DateTime.Now;
        }

        /// <summary>
        /// Invalid components, such as a month of 13 or day 31 in a 30-day month, make the DateTime
        /// constructor throw ArgumentOutOfRangeException, which is not caught here.
        /// </summary>
        public DateTimeValue(int year, int month, int day)
        {
            value = new System.DateTime(year, month, day);
        }

        public DateTimeValue(int year, int month, int day, int hour, int minute, int second)
        {
            value = new System.DateTime(year, month, day, hour, minute, second);
        }

        private DateTimeValue(System.DateTime value)
        {
            this.value = value;
        }

        public static DateTimeValue Parse(string text)
        {
            try
            {
                // Parses with the current culture's rules; any failure is rethrown as XeW carrying
                // the original exception's message.
                return new DateTimeValue(System.DateTime.Parse(text));
            }
            catch (System.Exception error)
            {
                throw new XeW("Parse", ServerError.GetExceptionMessage(error));
            }
        }

        public static DateTimeValue ParseExact(string text, string format)
        {
            DateTimeValue parsed;
            System.DateTime dateTime;
            DateTimeValue result;
            bool noFormat = format == null || !(format.Length > 0);
            if (!noFormat)
            {
                parsed = null;
                try
                {
                    // Parsing is culture-invariant and the text must match format exactly. The
                    // result is rebuilt from its components, which drops milliseconds.
                    dateTime = System.DateTime.ParseExact(text, format, System.Globalization.CultureInfo.InvariantCulture);
                    parsed = new DateTimeValue(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
                }
                catch (System.Exception)
                {
                    throw new System.Exception("Error parsing Date value [" + text + "].");
                }
                result = parsed;
            }
            else
            {
                // A null or empty format is rejected outright instead of falling back to Parse.
                throw new System.Exception("Error parsing Date value with no format.");
            }
            return result;
        }

        public static DateTimeValue Now()
        {
            DateTimeValue result = new DateTimeValue();
            return result;
        }

        public string ToDateTimeString()
        {
            string result = Format("yyyy-MM-dd HH:mm:ss");
            return result;
        }

        public string ToDateString()
        {
            string result = Format("yyyy-MM-dd");
            return result;
        }

        public int GetYear()
        {
            int result = value.Year;
            return result;
        }

        public int GetMonth()
        {
            int result = value.Month;
            return result;
        }

        public int GetDay()
        {
            int result = value.Day;
            return result;
        }

        public int GetHour()
        {
            int result = value.Hour;
            return result;
        }

        public int GetMinute()
        {
            int result = value.Minute;
            return result;
        }

        public int GetSecond()
        {
            int result = value.Second;
            return result;
        }

        public int GetMillisecond()
        {
            int result = value.Millisecond;
            return result;
        }

        public string Format(string format)
        {
            string result;
            bool hasFormat = format != null && format.Length > 0;
            // A null or empty format falls back to the same pattern that ToDateTimeString uses.
            if (!hasFormat)
            {
                format = "yyyy-MM-dd HH:mm:ss";
            }
            result = value.ToString(format);
            return result;
        }
    }
}

/*
 * Implements FROM_UNIXTIME: turns a count since the 1970-01-01 UTC epoch into a DateFormatter. The
 * count is read as seconds unless a second argument converts to false, in which case it is read as
 * milliseconds. A null first argument returns null, and a value that cannot be converted falls
 * back to -1.
 */
using System;

namespace DataProvider
{
    class FromUnixTimeFunction : FunctionBase
    {
        public FromUnixTimeFunction()
            : base("FROM_UNIXTIME", 6, 1, 2)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);

            if (b[0] == null) {
                return null;
            }
            long time = Converter.K(b[0], -1L);

            bool inSeconds = true;
            if (b.Length > 1) {
                inSeconds = Converter.v(b[1], true);
            }

            // For example, seconds mode turns 86400 into 86,400,000 milliseconds, which gives 2
            // January 1970 00:00 UTC.
            if (inSeconds) {
                time = time * 1000;
            }
            DateFormatter result = ToDate(time);

            return result;
        }
        /// <summary>
        /// DateTime.AddMilliseconds throws ArgumentOutOfRangeException when the result lies outside
        /// DateTime's range. That exception is re-thrown as a function error carrying its message.
        /// </summary>
        private DateFormatter ToDate(long b) {
            try {
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                return new DateFormatter(epoch.AddMilliseconds(b));
            } catch (Exception e) {
                throw SqlErrors.r("Function", e.Message);
            }
        }
    }
}

/*
 * Converts between date text, "seconds,increment" timestamp pairs and millisecond counts since
 * 1970-01-01 UTC.
 */
using System;
using System.Text;

namespace mivavik170S
{
    internal class Ism
    {
        public static Encoding j = Encoding.UTF8;

        public static long i(String a)
        {
            // Ticks are 100-nanosecond units, so their difference from the epoch divided by 10000
            // gives milliseconds; 1970-01-01T00:00:01Z gives 1000.
            long tResult = (DateTime.Parse(a, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal).Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks) / 10000;
            return tResult;
        }

        public static long u(String a)
        {
            String[] tValues = AEl.c(a, ",");
            if (tValues.Length != 2)
            {
                throw new RP("The parameter of timestamp is not valid");
            }
            long ts = Rz.bd(tValues[0]);
            long inc = Rz.bd(tValues[1]);
            // Seconds go in the high 32 bits and the increment in the low 32, so "1,2" gives
            // 4294967298. Any number of parts other than two throws RP.
            long tResult = (ts << 32) + inc;
            return tResult;
        }

        public static string t(object a)
        {
            DateTime result = h(a);
            string resultStr = result.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            return resultStr;
        }
        /// <summary>
        /// A value that is neither Int64 nor convertible by HH.B.D, including null, leaves the
        /// count at 0, so the result falls back to the epoch.
        /// </summary>
        private static DateTime h(object a)
        {
            long date = 0;
            try
            {
                if (a is Int64)
                {
                    date = (Int64)a;
                }
                else
                {
                    date = (long)HH.B.D((string)a, 12, 255);
                }
            }
            catch (Exception)
            {

            }
            DateTime result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            result=result.AddMilliseconds(date);
            return result;
        }


        /// <summary>
        /// Same conversion as h, but the time is shifted to the local time zone before it is
        /// wrapped in RF.
        /// </summary>
        public static RF Y(object a)
        {
            long date = 0;
            try
            {
                if (a is Int64)
                {
                    date = (Int64)a;
                }
                else
                {
                    date = (long)HH.B.D((string)a, 12, 255);
                }
            }
            catch (Exception)
            {

            }
            DateTime result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            result=result.AddMilliseconds(date);
            DateTime localTime = result.ToLocalTime();
            RF date2 = new RF(localTime);
            return date2;
        }
    }
}

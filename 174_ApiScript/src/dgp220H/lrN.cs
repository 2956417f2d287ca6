using System;
using System.Text;
using System.ComponentModel.Design;
using System.Transactions;
using System.Web.Security;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Linq.Expressions;
using Microsoft.VisualBasic;
using System.Management;
using System.Management.Instrumentation;
using System.Runtime.CompilerServices;
namespace dgp220H
{
    /// <summary>
    /// Conversion helpers between date strings, epoch milliseconds and timestamp values.
    /// </summary>
    internal class lrN
    {

        public static long S(string text)
        {
            //parse standard utc string format 
            long millis = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
            //milliseconds passed since the epoch in UTC time zone
            millis /= 10000L;
            return millis;
        }

        public static long I(string text)
        {
            string[] parts = aKX.Y(text, ",");
            bool invalid = parts.Length != 2;
            if (invalid)
            {
                throw new wc("The parameter of timestamp is not valid");
            }
            long seconds = yh.bv(parts[0]);
            long increment = yh.bv(parts[1]);

            // Rely on bit operation to combine two parts of timestamp into a single long value
            long result = (seconds << 32) + increment;
            return result;
        }

        /// <summary>
        /// Packs the seconds of the given date into the high 32 bits of a long value.
        /// </summary> 
        public static long Q(jg date)
        {
            // The high 4 bytes hold the seconds of the timestamp.
            long seconds = date.RJ() / 1000L;
            int overflow = 0;
            int high = 0;
            bool tooLarge = seconds > int.MaxValue;
            if (tooLarge)
            {
                high = int.MaxValue;
                //0x7fffffff
                overflow = (int)(seconds - int.MaxValue);
            }
            else
            {
                high = (int)seconds;
            }
            long result = ((long)high << 32) + (int)overflow;
            return result;
        }

        /// <summary>
        /// Formats a number of milliseconds since the epoch as a timestamp string.
        /// </summary>
        public static string I(long millis, aXs formatter)
        {
            jg value = null;
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime time = epoch.AddMilliseconds(millis);
            value = new jg(time);
            value.KV(0);
            string result = formatter.OP(value, null);
            return result;
        }
        public static jg e(long millis)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime utcTime = epoch.AddMilliseconds(millis);
            DateTime localTime = utcTime.ToLocalTime();
            jg result = new jg(localTime);
            return result;
        }

        public static Encoding f = System.Text.Encoding.UTF8;
    }
}

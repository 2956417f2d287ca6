/*
 * Static helpers that convert between date and timestamp text and the numeric forms used in BSON.
 * K turns a date string into milliseconds since 1970 UTC, and p packs a "time, increment" pair
 * into one 64-bit value. n and J turn a millisecond count back into a UTC text or an Hv holding
 * local time. b sets UTF-8 as the encoding aGu uses to decode strings.
 */
using System;
using System.Text;

namespace mivavik170g
{
    /// <summary>
    /// The class contains all static methods for manipulate the data with bytes.
    /// </summary>
    class aGL
    {
        public static System.Text.Encoding b = System.Text.Encoding.UTF8; //UTF8 is the default string encoding of BSON

        //"2013-11-11T01:22:11.993Z"
        public static long K(string date_string)
        {
            // DateTime ticks are 100 ns, so dividing the difference by 10000 gives milliseconds.
            // For example, "1970-01-01T00:00:01Z" gives 1000, and dates before 1970 give negative
            // values.
            long r = ( System.DateTime.Parse(date_string, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal ).Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks ) / ( 10000 );
            return r;
        }

        /// <summary>
        /// Convert the data format from Timestamp structure to Bson data format.
        /// </summary>
        /// <param name="timestamp">The time and the increment separated by a comma.</param>
        /// <returns>A timestamp </returns>
        public static long p(System.String timestamp)
        {
            var timestamp_array = CSP.e(timestamp, ",");
            // timestamp_array must hold exactly two entries, or HP is thrown.
            if ( timestamp_array.Length != 2 )
            {
                throw new HP( "The parameter of timestamp is not valid");
            }

            long t_int = XE.kN( timestamp_array[0] );
            long i_int = XE.kN( timestamp_array[1] );

            // The time fills the high 32 bits and the increment is added below them. Time 2 and
            // increment 10 give 8589934592 + 10 = 8589934602.
            var r = ( t_int << 32 ) + i_int;

            return r;
        }

        //"2013-11-11T01:22:11.993Z"
        public static string n( Object elem )
        {
            var date_object = ToDateTime(elem);

            var datetime_string = date_object.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            return datetime_string;
        }

        private static System.DateTime ToDateTime(Object t)
        {
            // Any failure while reading the value is swallowed and leaves itemp at 0, so
            // unreadable input gives 1970-01-01 UTC.
            long itemp = 0;
            try
            {
                if (t is Int64)
                {
                    itemp = (Int64)t;
                }
                else
                {
                    itemp = (long)kJ.v.n((String)t, 12, 255);
                }
            }
            catch (Exception)
            {
            }
            DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            DateTime d = dtStart.AddMilliseconds(itemp);

            return d;
        }
        
        public static Hv J(Object t)
        {
            long itemp = 0;
            try
            {
                if (t is Int64)
                {
                    itemp = (Int64)t;
                }
                else
                {
                    itemp = (long)kJ.v.n((String)t, 12, 255);
                }
            }
            catch (Exception)
            {
            }
            DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            DateTime d = dtStart.AddMilliseconds(itemp);
            // Unlike n, which formats the UTC time, J converts to local time before wrapping it in
            // Hv.
            DateTime dLocal = d.ToLocalTime();
            Hv dExt = new Hv(dLocal);

            return dExt;
        }
    }
}

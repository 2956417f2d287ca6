/*
 * Turns As values into text for a connection and shifts date-times into the connection's time
 * zone. The form depends on value.iJ(). A value of 0 converts from local time to the zone from
 * connection.K().v(), and 1 keeps only the date. Any other value writes hours, il() and iT()
 * separated by colons.
 */
namespace dmp230t
{
    using System;

    internal sealed class NjW
    {
        private static readonly string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private static string ConvertToZone(As value, TimeZoneInfo zone, string format) {
            string text = TimeZoneInfo.ConvertTime(value.iR(), TimeZoneInfo.Local, zone).ToString(format);
            return text;
        }
        public static string K(As value, Njd connection)
        {
            string s;
            if (value.iJ() == 0)
            {
                TimeZoneInfo zone = connection.K().v();
                s = NjW.ConvertToZone(value, zone, NjW.DateTimeFormat);
            }
            else if (value.iJ() == 1)
            {
                s = value.Qp("yyyy-MM-dd");
            }
            else
            {
                // Folds io() into the hour count: with io() of 3 and ik() of 5, this gives 2*24+5
                // = 53.
                int hours = (value.io() - 1) * 0x18 + value.ik();
                s = string.Concat(new object[] { hours, ":", value.il(), ":", value.iT() });
            }
            return s;
        }
        public static As x(As value, Njd connection)
        {
            if (value.iJ() == 0)
            {
                TimeZoneInfo zone = connection.K().v();
                string text = NjW.ConvertToZone(value, zone, NjW.DateTimeFormat);
                // Round-tripping through the millisecond format drops anything finer than a
                // millisecond from the ticks.
                DateTime parsed = DateTime.ParseExact(text, NjW.DateTimeFormat, null);
                return new As(parsed.Ticks);
            }
            return value;
        }
    }
}

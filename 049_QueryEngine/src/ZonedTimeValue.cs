/*
 * Represents a time of day with a UTC offset stored as hhmm in a short, such as 530 for +05:30.
 * The constructor subtracts the offset so the stored seconds are UTC, and the component getters
 * add it back to report local time. Formatting instead converts from UTC through a TimeZoneInfo
 * taken from a shared cache. Comparisons with values of the same type use the UTC seconds and then
 * nanoseconds, so the same instant in different zones compares equal.
 */
namespace QueryEngine
{
    using System;

    [Serializable]
    internal sealed class ZonedTimeValue : TimeValue
    {
        /// <summary>
        /// Shared by all instances; supplies the TimeZoneInfo for an offset when formatting.
        /// </summary>
        private static TimeZoneCache timeZones;
        private static long SecondsPerDay = 0x15180L;
        private static DateTime Epoch;
        /// <summary>
        /// UTC seconds from midnight; these can be negative or exceed a day when the offset moves
        /// the time across midnight, so 01:00 at +0200 stores 3600 - 7200 = -3600.
        /// </summary>
        private int seconds;
        private int nanoseconds;
        private short zoneOffset;

        static ZonedTimeValue()
        {
            timeZones = new TimeZoneCache();
            Epoch = new DateTime(0x8a0cee3b3a70000L, DateTimeKind.Utc);
        }

        protected internal ZonedTimeValue(int hours, int minutes, int seconds, int nanoseconds, short zone)
        {
            // 10:00:00 at +0530 stores 36000 - 19800 = 16200; for a negative offset both / and %
            // are negative, so -0530 adds 19800.
            this.seconds = (((hours * 0xe10) + (minutes * 60)) + seconds) - (((zone / 100) * 0xe10) + ((zone % 100) * 60));
            this.nanoseconds = nanoseconds;
            this.zoneOffset = zone;
        }

        public override int GetDays()
        {
            int num = this.seconds + this.GetZoneSeconds();
            // Local seconds divided by 24 * 3600, which is zero for any value within one day.
            return (int) ((num / 0x18) / 0xe10);
        }

        public override int GetHours()
        {
            int num = this.seconds + this.GetZoneSeconds();
            // Restores the local hour: (16200 + 19800) / 3600 % 24 = 10.
            return (num / 0xe10) % 0x18;
        }

        public override int GetMinutes()
        {
            int num = this.seconds + this.GetZoneSeconds();
            return ((int) ((num / 60))) % 60;
        }

        public override int GetSeconds()
        {
            int num = this.seconds + this.GetZoneSeconds();
            return (num % 60);
        }

        /// <summary>
        /// Whole milliseconds, with the rest of the nanoseconds truncated.
        /// </summary>
        public override int GetMilliseconds() => 
            (this.nanoseconds / 0xf4240);

        public override long GetNanoseconds() => 
            this.nanoseconds;

        public override TimeSpan ToTimeSpan()
        {
            // Adds the value's own offset, so the result is the local time as parsed.
            TimeSpan utcOffset = TimeSpan.FromSeconds((double) this.GetZoneSeconds());
            return TimeSpan.FromMilliseconds((double) ((this.seconds * 0x3e8) + (this.nanoseconds / 0xf4240))).Add(utcOffset);
        }

        public override string FormatWith(TimeValue.FormatOptions format)
        {
            TextBuilder builder = new TextBuilder(0x16);
            TimeZoneInfo info = timeZones.GetTimeZone(this.zoneOffset);
            // The seconds are added to the fixed UTC Epoch and converted through the cached zone,
            // and the hour, minute and second are each padded to two digits.
            DateTime time = Epoch.AddSeconds((double) this.seconds);
            time = TimeZoneInfo.ConvertTime(time, info);
            int num = time.Hour;
            int num2 = time.Minute;
            int num3 = time.Second;
            builder.Append((num < 10) ? "0" : "").Append((object) num).Append((num2 < 10) ? ":0" : ":").Append((object) num2).Append((num3 < 10) ? ":0" : ":").Append((object) num3);
            bool flag = this.nanoseconds > 0;
            if (flag)
            {
                TimeValue.AppendFraction(builder, this.nanoseconds);
            }
            flag = this.zoneOffset != 0;
            if (!flag)
            {
                // A zero offset prints as "Z" when format.State has bit 2 set and as "+00:00"
                // otherwise; the default State of 1 gives "+00:00".
                flag = (format.State & 2) != 0;
                if (!flag)
                {
                    builder.Append("+00:00");
                }
                else
                {
                    builder.Append("Z");
                }
            }
            else
            {
                builder.Append((this.zoneOffset < 0) ? "-" : "+");
                // Other offsets print as a sign plus hh:mm, so -530 gives "-05:30".
                int num4 = Math.Abs((int) this.zoneOffset);
                int num5 = num4 / 100;
                int num6 = num4 % 100;
                builder.Append((num5 < 10) ? "0" : "").Append((object) num5).Append(":").Append((num6 < 10) ? "0" : "").Append((object) num6);
            }
            return builder.ToString();
        }

        public override int GetHashCode()
        {
            int secondsValue = this.seconds;
            int nanosValue = this.nanoseconds;
            // Mixes UTC seconds and nanoseconds and leaves out the zone, matching comparison by
            // instant.
            return (secondsValue ^ nanosValue);
        }

        public override int CompareTo2(TimeValue other)
        {
            bool flag = other is ZonedTimeValue;
            if (flag)
            {
                // Compares UTC seconds, then nanoseconds.
                int num = this.seconds;
                int num2 = ((ZonedTimeValue) other).seconds;
                flag = num > num2;
                if (flag)
                {
                    return 1;
                }
                flag = num >= num2;
                if (!flag)
                {
                    return -1;
                }
                int num3 = this.nanoseconds - ((ZonedTimeValue) other).nanoseconds;
                flag = num3 > 0;
                if (flag)
                {
                    return 1;
                }
                flag = num3 >= 0;
                if (!flag)
                {
                    return -1;
                }
                return 0;
            }
            // Other types use the base TimeSpan comparison, which sees local time through
            // ToTimeSpan.
            return base.CompareTo2(other);
        }

        public override int CompareTo3(DateTimeValue other)
        {
            // Compares time of day only: both sides are wrapped into one day, the other value's
            // zone offset (when non-zero) is subtracted from its seconds first, and ties are
            // broken by whole milliseconds.
            long num = WrapDay((long) this.seconds);
            long num2 = ((other.GetHour() * 0xe10) + (other.GetMinute() * 60)) + other.GetSecond();
            int num3 = other.GetZoneOffset();
            if (num3 != 0)
            {
                num2 = WrapDay(num2 - ((long) num3));
            }
            if (num == num2)
            {
                int num4 = this.nanoseconds / 0xf4240;
                int num5 = other.GetMillisecond();
                return ((num4 != num5) ? ((num4 <= num5) ? -1 : 1) : 0);
            }
            return ((num <= num2) ? -1 : 1);
        }

        /// <summary>
        /// Converts the hhmm offset to seconds: 530 gives 5 * 3600 + 30 * 60 = 19800, and -530
        /// gives -19800.
        /// </summary>
        private int GetZoneSeconds() => 
            (((int) (this.zoneOffset / 100)) * 0xe10) + ((int) (this.zoneOffset % 100)) * 60;

        /// <summary>
        /// Moves a value by at most one day: -3600 becomes 82800 and 90000 becomes 3600, while
        /// exactly 86400 is left as it is.
        /// </summary>
        private static long WrapDay(long value)
        {
            long num;
            bool flag1 = value < 0L;
            if (flag1)
            {
                value += SecondsPerDay;
            }
            else
            {
                flag1 = value > SecondsPerDay;
                if (flag1)
                {
                    value -= SecondsPerDay;
                }
            }
            num = value;
            return num;
        }
    }
}

/*
 * Represents a time of day or a duration as one count of milliseconds. The constructor builds that
 * count from day, hour, minute, second and millisecond parts, and the getters split it back into
 * those parts by division and remainder. Formatting turns the count into DateTime ticks.
 * Comparison with another value of this type subtracts the two counts; comparison with a
 * DateTimeValue first rebuilds that value's time of day in milliseconds.
 */
namespace QueryEngine
{
    using System;

    [Serializable]
    internal sealed class DurationValue2 : TimeValue
    {
        /// <summary>
        /// Milliseconds from zero; every getter derives its component from this one field.
        /// </summary>
        protected internal long TotalMilliseconds;

        protected internal DurationValue2(int days, int hours, int minutes, int seconds, int milliseconds)
        {
            // Uses 24 hours per day, 3600 seconds per hour, 60 per minute and 1000 ms per second;
            // for example 1 day, 2 h, 0 min, 5 s and 7 ms gives ((86400 + 7200 + 5) * 1000) + 7 =
            // 93605007.
            this.TotalMilliseconds = ((((((days * 0x18) * 0xe10) + (hours * 0xe10)) + (minutes * 60)) + seconds) * 0x3e8) + milliseconds;
        }

        /// <summary>
        /// Whole days: the count divided by 24, 3600 and 1000 in turn, so 93605007 gives 1.
        /// </summary>
        public override int GetDays() => 
            ((int) this.TotalMilliseconds) / 0x18 / 0xe10 / 0x3e8;

        /// <summary>
        /// Hours within the day: 93605007 / 3600 / 1000 = 26, and 26 % 24 = 2.
        /// </summary>
        public override int GetHours() => 
            ((int) this.TotalMilliseconds) / 0xe10 / 0x3e8 % 0x18;

        public override int GetMinutes() => 
            (((int) (this.TotalMilliseconds / 60L / 0x3e8L)) % 60);

        public override int GetSeconds() => 
            (((int) (this.TotalMilliseconds / 0x3e8)) % 60);

        public override int GetMilliseconds() => 
            (((int) this.TotalMilliseconds) % 0x3e8);

        /// <summary>
        /// Only the millisecond remainder carries sub-second data; multiplying by a million turns
        /// it into nanoseconds.
        /// </summary>
        public override long GetNanoseconds() => 
            ((this.TotalMilliseconds % 0x3e8L) * 0xf4240L);

        public override TimeSpan ToTimeSpan() => 
            TimeSpan.FromMilliseconds((double) this.TotalMilliseconds);

        public override string FormatWith(TimeValue.FormatOptions format)
        {
            string pattern = format.Pattern;
            // With no pattern given, milliseconds are shown only when they are non-zero.
            bool flag = pattern == null;
            if (flag)
            {
                flag = this.GetMilliseconds() == 0;
                if (flag)
                {
                    pattern = "HH:mm:ss";
                }
                else
                {
                    pattern = "HH:mm:ss.fff";
                }
            }
            // A DateTime tick is 100 ns, so milliseconds times 10000 gives ticks; the pattern's
            // HH, mm and ss then show the time within the day.
            DateTime time = DateTime.FromBinary(this.TotalMilliseconds * 0x2710L);
            return time.ToString(pattern);
        }

        public override int GetHashCode()
        {
            long value = this.TotalMilliseconds;
            // Folds the high 32 bits onto the low 32 so that both halves affect the hash.
            return (int) (value ^ (value >> 0x20));
        }

        public override int CompareTo2(TimeValue other)
        {
            bool flag = other is DurationValue2;
            if (flag)
            {
                // Values of the same type are ordered by the sign of the difference; other types
                // fall back to the base TimeSpan comparison.
                long num = this.TotalMilliseconds - ((DurationValue2) other).TotalMilliseconds;
                flag = num > 0L;
                if (flag)
                {
                    return 1;
                }
                flag = num >= 0L;
                if (!flag)
                {
                    return -1;
                }
                return 0;
            }
            return base.CompareTo2(other);
        }

        public override int CompareTo3(DateTimeValue other)
        {
            // Days are fixed at zero, so only the DateTimeValue's time of day is compared, against
            // a count that may include whole days.
            int num = 0;
            int num2 = other.GetHour();
            int num3 = other.GetMinute();
            int num4 = other.GetSecond();
            int num5 = other.GetMillisecond();
            long num6 = ((((num * 0x18) * 0xe10) + (num2 * 0xe10)) + (num3 * 60)) + num4;
            num6 *= 0x3e8;
            num6 += num5;
            bool flag = this.TotalMilliseconds == num6;
            if (!flag)
            {
                flag = this.TotalMilliseconds <= num6;
                if (flag)
                {
                    return -1;
                }
                return 1;
            }
            return 0;
        }
    }
}

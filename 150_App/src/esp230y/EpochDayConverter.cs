/*
 * Turns a whole-day offset from the Unix epoch into a UTC DateTime, boxed as object; negative
 * offsets give earlier dates.
 */
namespace esp230y
{
    using System;

    internal sealed class EpochDayConverter
    {
        private static long DaysToEpoch = 719528L;
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static object ToDate(int days)
        {
            object date = Epoch.AddDays(days);
            return date;
        }
    }
}

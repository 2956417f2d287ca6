/*
 * Turns a count of days since 1970-01-01 UTC into a DateTime; 1 gives 1970-01-02, and negative
 * counts give earlier dates.
 */
namespace fi240Q {
    using System;

    internal sealed class EpochDayConverter {
        public static object I(int days) {
            object date = EpochDayConverter.Epoch.AddDays(days);
            return date;
        }
        public EpochDayConverter() {
        }

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }
}

/*
 * Holds a time value as days, sign, hours, minutes, seconds and fraction; CdcResultSet builds a
 * TimeOfDay from the last four. ToString also uses only those four, so 1 day and 2:3:4.5 prints
 * "2:3:4.5" with no sign. The shared Zero instance has IsNegative set to true.
 */
namespace DataProvider {
    internal sealed class TimeValue {
        public readonly int Days;

        public readonly bool IsNegative;

        public readonly int Hours;

        public readonly int Minutes;

        public readonly int Seconds;

        public readonly int Fraction;

        public TimeValue(int days, bool isNegative, int hours, int minutes, int seconds, int fraction) {
            Days = days;
            IsNegative = isNegative;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
            Fraction = fraction;
        }

        public override string ToString() {
            string text;
            object[] parts = new object[7];
            parts[0] = Hours;
            parts[1] = ":";
            parts[2] = Minutes;
            parts[3] = ":";
            parts[4] = Seconds;
            parts[5] = ".";
            parts[6] = Fraction;
            text = string.Join("", parts);
            return text;
        }

        public static TimeValue Zero = new TimeValue(0, true, 0, 0, 0, 0);
    }
}

/*
 * Holds the date and time parts of one binlog value as read-only integers; CdcResultSet turns it
 * into a DateTimeParser using either only the date parts or all seven. ToString joins the parts
 * without padding: colons within date and time, a space between them, a dot before microseconds.
 * Parts 1 through 7 print "1:2:3 4:5:6.7". Zero is a shared instance with every part 0.
 */
namespace DataProvider {
    internal sealed class DateTimeValue {
        public readonly int Year;

        public readonly int Month;

        public readonly int Day;

        public readonly int Hour;

        public readonly int Minute;

        public readonly int Second;

        public readonly int Microsecond;

        public DateTimeValue(int year, int month, int day, int hour, int minute, int second, int microsecond) {
            Year = year;
            Month = month;
            Day = day;
            Hour = hour;
            Minute = minute;
            Second = second;
            Microsecond = microsecond;
        }

        public override string ToString() {
            string text;
            object[] parts = new object[13];
            parts[0] = Year;
            parts[1] = ":";
            parts[2] = Month;
            parts[3] = ":";
            parts[4] = Day;
            parts[5] = " ";
            parts[6] = Hour;
            parts[7] = ":";
            parts[8] = Minute;
            parts[9] = ":";
            parts[10] = Second;
            parts[11] = ".";
            parts[12] = Microsecond;
            text = string.Join("", parts);
            return text;
        }

        public static DateTimeValue Zero = new DateTimeValue(0, 0, 0, 0, 0, 0, 0);
    }
}

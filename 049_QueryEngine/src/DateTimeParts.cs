/*
 * Holds a date and time as seven read-only integer parts, with a text form for logs and a shared
 * all-zero instance. CdcResultSet turns these parts into DateTimeValue objects and uses only year,
 * month and day for date columns.
 */
namespace QueryEngine
{
	// A date and time split into its parts.
	internal sealed class DateTimeParts {
		public readonly int Year;
		public readonly int Month;
		public readonly int Day;
		public readonly int Hour;
		public readonly int Minute;
		public readonly int Second;
		public readonly int Microseconds;

		/// <summary>
		/// The arguments are stored in the order declared: Year, Month, Day, Hour, Minute, Second,
		/// Microseconds.
		/// </summary>
		public DateTimeParts(int theType, int theDays, int theSecond, int theHour,
		                   int theMinute, int theSingleSecond, int theMicrosecond) {
			this.Year = theType;
			this.Month = theDays;
			this.Day = theSecond;
			this.Hour = theHour;
			this.Minute = theMinute;
			this.Second = theSingleSecond;
			this.Microseconds = theMicrosecond;
		}

		// For debug and log.
		public override string ToString() {
			string kS = "" + this.Year
			            + ":" + this.Month
			            + ":" + this.Day + " "
			            + this.Hour + ":" + this.Minute + ":"
			            + this.Second + "." + this.Microseconds;
			return kS;
		}

		// Zero date and time.
		public static DateTimeParts Zero = new DateTimeParts(0, 0, 0, 0, 0, 0, 0);
	}
}

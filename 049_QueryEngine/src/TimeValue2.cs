/*
 * Holds a signed time span as read-only parts, filled in constructor order: Days, IsNegative,
 * Hours, Minutes, Seconds, Fraction. CdcResultSet builds a TimeValue from Hours through Fraction,
 * and ToString likewise leaves out Days and IsNegative.
 */
namespace QueryEngine
{
	// A time span of days, hours, minutes, seconds and fraction.
	internal sealed class TimeValue2
	{
		public readonly int Days;
		public readonly bool IsNegative;
		public readonly int Hours;
		public readonly int Minutes;
		public readonly int Seconds;
		public readonly int Fraction;

		public TimeValue2(int theType, bool thePositive, int theDay, int theHour,
		                   int theMin, int theMicroSec) {
			this.Days = theType;
			this.IsNegative = thePositive;
			this.Hours = theDay;
			this.Minutes = theHour;
			this.Seconds = theMin;
			this.Fraction = theMicroSec;
		}

		// For debug and log.
		public override string ToString() {
			string kS = this.Hours + ":" + this.Minutes + ":"
			            + this.Seconds + "." + this.Fraction;
			return kS;
		}

		// Zero time.
		public static TimeValue2 Zero = new TimeValue2(0, true, 0, 0, 0, 0);
	}
}

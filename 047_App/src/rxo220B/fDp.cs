using System;
using System.Globalization;

namespace rxo220B {
	///
	/// This class wraps a mutable date.
	///
	internal sealed class fDp {

		private Calendar calendar;
		private DateTime date;

		private fDp() {
			calendar = CultureInfo.InvariantCulture.Calendar;
		}

        ///
        /// Get the year
        ///
        /// @return year
        ///
        public int q() {
    		return date.Year;
    	}

    	///
    	/// Get the day
    	///
    	/// @return day
    	///
    	public int j() {
    		return date.Day;
    	}

    	///
    	/// Get the month
    	///
    	/// @return month
    	///
    	public int P() {
    		return date.Month;
    	}

    	///
    	/// Get the week of year of the current date
    	///
    	/// @return week of year
    	///
    	public int O(int weekRule, int firstDayOfWeek) {
    		return calendar.GetWeekOfYear(date, (CalendarWeekRule) weekRule, (DayOfWeek) firstDayOfWeek);
    	}

    	///
    	/// Get the number of day of current week
    	///
    	/// @return day of current week
    	///
    	public int Y() {
    		// DayOfWeek numbers Sunday as 0, so this yields 1 for Sunday through 7 for Saturday.
    		return ((int) date.DayOfWeek) + 1;
    	}

		///
		/// Set the current date to the specified DateTime .net object.
		///
		/// @param value .net object
		/// @return the current date
		///
		public DateTime q(DateTime value) {
			date =  value;
			return date;
		}

		///
		/// Set the current date.
		///
		/// @param year
		/// @param month
		/// @param day
		/// @param hours
		/// @param min
		/// @param sec
		///
		public DateTime C(int year, int month, int day, int hours, int min, int sec) {
			date = new DateTime(year, month, day, hours, min, sec);
			return date;
		}

		///
		/// Add months.
		///
		///	@param months Amount of months.
		///
		public void j(int months) {
			date = date.AddMonths(months);
		}

		///
		/// Add days.
		///
		///	@param days Amount of days.
		///
		public void P(int days) {
			date = date.AddDays(days);
		}

		///
		/// Get the time in ticks (100 nanoseconds).
		///
		/// @return Time.
		///
		public long k() {
			long r = ToTicks(S());
			// 864000000000 ticks make one day, so the remainder is the time of day.
			long d = r % 864000000000L;
			return d;
		}

		///
		/// Get the date in ticks (100 nanoseconds).
		///
		/// @return Date
		///
		public long X() {
			long d = ToTicks(S());
			return (d);
		}

		///
		/// Get the current DateTime in .net Date
		///
		/// @return .net DateTime object
		///
		public DateTime S() {
			return date;
		}

		///
		/// Date at midnight.
		///
		/// @return Date with no time component.
		///
		public DateTime N() {
			// Subtracting the time-of-day ticks from the full ticks leaves midnight of the same
			// date.
			DateTime dateTime = FromTicks(X() - k());
			return dateTime;
		}

		///
		/// Current date and time.
		///
		public static DateTime G() {
			DateTime now = DateTime.Now;
			return now;
		}

		///
		/// Get the number of days in current month
		///
		/// @return number of days in current month
		///
		public int M() {
			return calendar.GetDaysInMonth(date.Year, date.Month);
		}

		///
		/// Converts an Excel serial date (or time) into .net object
		///
		/// @param serialDate	the Excel time expressed in days.
		/// @param date1904		True if the excel workbook supports 1904 as the first year.
		/// @return .net object
		///
		public static DateTime R(double serialDate, bool date1904) {
			// Serials above the last representable spreadsheet day collapse to DateTime.MaxValue
			// instead of being converted.
			if (serialDate > 2958465.99d) {
				return DateTime.MaxValue;
			} else {
				if (date1904) {
					// 1462 days separate the 1904 epoch from the 1900 epoch, so a 1904-system
					// serial is shifted onto the 1900 scale first.
					serialDate += 1462d;
				}
				// Serials below 60 precede the nonexistent 29 Feb 1900 that the 1900 system
				// counts, so they are moved up one day to stay aligned with later dates.
				if (serialDate < 60) {
					serialDate++;
				}
				return fbE.xe(serialDate);
			}
		}

		///
		/// Convert a .net DataTime into an Excel serial date (or time).
		///
		/// @param dotnetDate .net date
		/// @param date1904		True if the excel workbook supports 1904 as the first year.
		/// @return a double number
		///
		public static double l(DateTime dotnetDate, bool date1904) {
			fDp me = new fDp();
			if (date1904) {
    			long dateLong = ToTicks(me.C(1904, 1, 1, 0, 0, 0));
				long specDateLong = ToTicks(dotnetDate);
				double result = Y(specDateLong - dateLong);
				// Dates before 1 Jan 1904 cannot be expressed in the 1904 system and return -1.
				if (result < 0) {
					return -1;
				} else {
					return result;
				}
			}
			else {
    			long dateLong = ToTicks(me.C(1900, 3, 1, 0, 0, 0));
				long specDateLong = ToTicks(dotnetDate);
				double result = Y(specDateLong - dateLong);
				// From 1 Mar 1900 on, the base is 30 Dec 1899, which absorbs the phantom leap day;
				// earlier dates count from 31 Dec 1899. Example: 1 Jan 1900 gives serial 1.
				if (result > 0) {
					dateLong = ToTicks(me.C(1899, 12, 30, 0, 0, 0));
				}
				else {
					dateLong = ToTicks(me.C(1899, 12, 31, 0, 0, 0));
				}
				long maxDataLong = ToTicks(me.C(9999, 12, 31, 23, 59, 59));
				result = Y(maxDataLong - specDateLong);
				// Dates past the last second of 9999 return -1.
				if (result < 0) {
					return -1;
				}
				else {
					long ticks = specDateLong - dateLong;
					result = Y(ticks);
					if (result < 0) {
						return -1;
					}
					else {
						double dotnetDateDouble = result;
						me.q(dotnetDate);
						// 1 Mar 1900 lies exactly on the boundary, where the difference is 0 and
						// the 31 Dec base was chosen, so one day is added to give serial 61.
						if (me.q() == 1900 && me.P() == 3 && me.j() == 1) {
							dotnetDateDouble++;
						}
						return dotnetDateDouble;
					}
				}
			}
		}

		///
		/// Convert ticks to a fraction of a day.
		///
		/// @param startTicks Time in ticks
		/// @return Fraction of a day for the specified duration/time span.
		///
		public static double Y(long startTicks) {
			// This factor is 1 / 864000000000, turning ticks into days; half a day of ticks gives
			// 0.5.
			double days = startTicks * 1.1574074074074074e-12;
			return days;
		}

		private static int[] cumulativeDays = { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334, 365 };

		private static int[] leapCumulativeDays = { 0, 31, 60, 91, 121, 152, 182, 213, 244, 274, 305, 335, 366 };

		private static long unixEpochTicks = 621355968000000000L;
		private static long ticksPerMillisecond = 10000L;

		///
		/// A shared instance
		///
		public static fDp hkd = new fDp();

		#region Conversions

		private static long ToTicks(DateTime value) {
			return value.Ticks;
		}

		private static DateTime FromTicks(long ticks) {
			return new DateTime(ticks);
		}
		#endregion
	}
}

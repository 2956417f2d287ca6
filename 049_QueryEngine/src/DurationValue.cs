/*
 * Holds a signed duration as whole seconds plus a nanosecond part, and offers day, hour, minute
 * and second accessors, a TimeSpan conversion, text formatting and ordering against other
 * durations. The first constructor puts the sign on both fields, so for a negative duration every
 * accessor yields zero or negative parts.
 */
using System;

namespace QueryEngine {
	internal sealed class DurationValue : TimeValue {
		private int seconds;
		private int nanos;

		protected internal DurationValue(bool negative, int days, int hours, int minutes, int secs, int nanoseconds) {
			// Folds all parts into one second count; the total must fit in an int, which limits
			// days to about 24855.
			seconds = (days * 24 * 3600) + (hours * 3600) + (minutes * 60) + secs;
			nanos = nanoseconds;
			if (negative) {
				seconds = 0 - seconds;
				nanos = 0 - nanos;
			}
		}

		protected internal DurationValue(int totalSeconds, int nanoseconds) {
			seconds = totalSeconds;
			nanos = nanoseconds;
		}

		public override int GetDays() { return seconds / 24 / 3600; }
		public override int GetHours() { return seconds / 3600 % 24; }
		public override int GetMinutes() { return seconds / 60 % 60; }
		public override int GetSeconds() { return seconds % 60; }
		public override int GetMilliseconds() { return nanos / 1000000; }
		public override long GetNanoseconds() { return (long) nanos; }
		public override System.TimeSpan ToTimeSpan() { return System.TimeSpan.FromMilliseconds((double) ((seconds * 1000L) + (nanos / 1000000))); }

		public override string FormatWith(FormatOptions options) {
			TextBuilder builder = new TextBuilder(23);
			int days;
			int hours;
			// A minus sign is written when either field is negative; the digits that follow use
			// absolute values.
			if (seconds < 0 || nanos < 0) {
				builder.NV("-");
			}

			int total = Math.Abs(seconds);
			// Bit 1 of Position chooses the layout: with it set, 90061 seconds prints as 1, the
			// separator, then 01:01:01; without it, hours are not wrapped at 24 and it prints
			// 25:01:01.
			if ((options.Position & 1) != 0) {
				days = total / 24 / 3600;
				hours = total / 3600 % 24;
				builder.NV(days).NV(options.Separator);
			} else {
				hours = total / 3600;
			}

			int minutes = total / 60 % 60;
			int secs = total % 60;
			builder.NV((hours < 10) ? "0" : "").NV(hours).NV((minutes < 10) ? ":0" : ":").NV(minutes).NV((secs < 10) ? ":0" : ":").NV(secs);
			int fraction = Math.Abs(nanos);
			if (fraction > 0) {
				AppendFraction(builder, fraction);
			}

			return builder.ToString();
		}

		public override int GetHashCode() {
			int i = seconds;
			int j = nanos;
			return i ^ j;
		}

		public override int CompareTo2(TimeValue other) {
			if (other is DurationValue) {
				int i = seconds;
				int j = ((DurationValue) other).seconds;
				int k;
				if (i > j) {
					return 1;
				} else if (i < j) {
					return -1;
				} else {
					// Equal seconds fall back to the nanosecond difference, and only its sign is
					// used.
					k = nanos - ((DurationValue) other).nanos;
					if (k > 0) {
						return 1;
					} else if (k < 0) {
						return -1;
					} else {
						return 0;
					}
				}
			} else {
				return base.CompareTo2(other);
			}
		}
	}
}

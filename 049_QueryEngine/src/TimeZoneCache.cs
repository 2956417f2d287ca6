/*
 * Builds and caches one fixed-offset TimeZoneInfo per offset written as hhmm. The table is checked
 * once without the lock and again inside it, so each zone is created only once.
 */
using System;

namespace QueryEngine {
	internal sealed class TimeZoneCache {
		private SynchronizedTable<int, TimeZoneInfo> zones;

		public TimeZoneCache() {
			zones = new SynchronizedTable<int, TimeZoneInfo>();
		}

		public TimeZoneInfo GetTimeZone(int offset) {
			TimeZoneInfo timeZoneInfo = zones.GetItem(offset);
			if (timeZoneInfo != null) {
				return timeZoneInfo;
			}

			lock (zones) {
				timeZoneInfo = zones.GetItem(offset);
				if (timeZoneInfo != null) {
					return timeZoneInfo;
				}

				int hhmm = offset;
				// An offset of 530 gives 19800 seconds (+05:30), and -530 gives -19800, because C#
				// remainders keep the sign.
				int totalSeconds = ((hhmm / 100) * 3600) + ((hhmm % 100) * 60);
				string s = "UTC " + hhmm;
				timeZoneInfo = TimeZoneInfo.CreateCustomTimeZone(s, TimeSpan.FromSeconds((double) totalSeconds), s, s);
				zones.Swap(offset, timeZoneInfo);
			}

			return timeZoneInfo;
		}
	}
}

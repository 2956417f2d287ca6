namespace QueryEngine
{
	/// <summary>
	/// A custom GMT offset timezone provider so as not to be dependent on Zulu.
	/// </summary>
	internal sealed class TimeZoneCache
	{
		/// <summary>
		/// Keyed by the hhmm offset; each custom zone is created once and reused.
		/// </summary>
		private SyncHashtable<int, System.TimeZoneInfo> zones;

		internal static byte[] ScratchBuffer;

		public TimeZoneCache()
		{
			zones = new SyncHashtable<int, System.TimeZoneInfo>();
		}

		/// <param name="o"> s </param>
		public System.TimeZoneInfo GetZone(int o)
		{
			object m = null;
			System.TimeZoneInfo tz = zones.Get(o);
			if (tz != null)
			{
				return tz;
			}

			// Checks again under the lock so two threads missing at the same time do not both
			// create the zone.
			lock (m = zones)
			{
				tz = zones.Get(o);
				if (tz != null)
				{
					return tz;
				}

				int r = o;
				// The variable holds seconds despite its name: 530 gives 5 * 3600 + 30 * 60 =
				// 19800.
				int min = (r / 100 * 3600) + (r % 100) * 60;
				string rp = "UTC " + o;
				tz = System.TimeZoneInfo.CreateCustomTimeZone(rp, System.TimeSpan.FromSeconds(min), rp, rp);
				zones.Put(o, tz);
			}
			return tz;
		}
	}

}

/*
 * Tracks when a cache entry was created and whether a lifetime in seconds has passed; -1 means it
 * never expires.
 */
namespace DataProviderSettings
{
	internal class CacheEntry
	{
		private long createdAt;
		private int lifetimeSeconds;
		public CacheEntry(int a)
		{
			createdAt = Clock.CurrentMillis();
			lifetimeSeconds = a;
		}

		public bool IsExpired()
		{
			if (lifetimeSeconds == -1)
			{
				return false;
			}

			long a = Clock.CurrentMillis();
			// Seconds become milliseconds: a lifetime of 60 expires once more than 60000 ms have
			// passed.
			return a - createdAt > lifetimeSeconds * 1000;
		}

		public bool IsExpired(int a)
		{
			if (a == -1)
			{
				return false;
			}

			long b = Clock.CurrentMillis();
			return b - createdAt > a * 1000;
		}
	}
}

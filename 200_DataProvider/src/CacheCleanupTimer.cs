/*
 * Purges expired entries from a QueryCacheStore on a timer. StartTimer creates a timer that fires
 * at once and then every 15000 ms, and each tick invalidates every key whose entry reports K()
 * true. StopTimer disposes the timer, so a later StartTimer creates a new one.
 */
namespace DataProvider
{
	internal sealed class CacheCleanupTimer
	{
		private QueryCacheStore store;

		private System.Threading.Timer timer = null;
		
		public CacheCleanupTimer(QueryCacheStore cache)
		{
			store = cache;
		}

		public void StartTimer()
		{
			// locked by the QueryCacheStore.
			if (timer != null) {
				return;
			}
			
			timer = new System.Threading.Timer(new System.Threading.TimerCallback(this.OnTimer), null, 0, 15000);
		}

		private void PurgeExpired()
		{
			string[] tables = store.GetKeys();

			foreach (string table in tables) {
				
                CacheEntry entry = store.GetEntry(table);
				
				// A key removed between GetKeys and GetEntry yields null and is skipped.
				if (entry != null && entry.K()) {
					store.Invalidate(table);
				}
			}
		}

		public void StopTimer()
		{
			if (timer != null) {
				timer.Dispose();
			}

			timer = null;
		}

		private void OnTimer(object state)
		{
			PurgeExpired();
		}
	}
}

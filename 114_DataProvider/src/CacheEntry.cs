/*
 * Pairs a cached value with its millisecond timestamp and checks its age against seconds.
 */
namespace DataProvider
{
	sealed class CacheEntry
	{
		public long Timestamp;
		public object Value;
		public bool IsExpired(int seconds)
		{
			long elapsed = Clock.CurrentMillis() - Timestamp;
			bool expired = ((elapsed > (seconds * 1000)));
			return expired;
		}
	}
}

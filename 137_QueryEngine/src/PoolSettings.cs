/*
 * Plain holder of the limits ConnectionPool reads: MinSize for prefill, MaxSize for the open count
 * and the semaphore, Lifetime and IdleTimeout for expiry, ConnectionTimeout for waits, plus the
 * pooling and validation switches.
 */
namespace QueryEngine
{
	internal class PoolSettings
	{
		public int MinSize;

		public int MaxSize;

		public int Lifetime;

		public int IdleTimeout;

		public int ConnectionTimeout;

		public bool IsPooled;

		public bool ValidateOnGet;

		public PoolSettings(int minSize, int maxSize, int lifetime, int idleTimeout, int connectionTimeout, bool isPooled, bool validateOnGet)
		{
			MinSize = minSize;
			MaxSize = maxSize;
			Lifetime = lifetime;
			IdleTimeout = idleTimeout;
			ConnectionTimeout = connectionTimeout;
			IsPooled = isPooled;
			ValidateOnGet = validateOnGet;
		}
	}
}

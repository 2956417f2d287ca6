/*
 * Holds the limits and switches read by ConnectionPool2.
 */
namespace DataProvider {

	/// <summary>
	/// MaxPoolSize caps both live sessions and semaphore permits, and MinPoolSize sessions are
	/// created at startup and by EnsureMinimumConnections.
	/// </summary>
	internal class PoolOptions {
		public int MinPoolSize;
		public int MaxPoolSize;
		public int LifetimeSeconds;
		public int IdleTimeout;
		public int AcquireTimeout;
		public bool PoolingEnabled;
		public bool ValidateOnAcquire;

		public PoolOptions(int minPoolSize, int maxPoolSize, int lifetimeSeconds, int idleTimeout, int acquireTimeout, bool poolingEnabled, bool validateOnAcquire) {
			MinPoolSize = minPoolSize;
			MaxPoolSize = maxPoolSize;
			LifetimeSeconds = lifetimeSeconds;
			IdleTimeout = idleTimeout;
			AcquireTimeout = acquireTimeout;
			PoolingEnabled = poolingEnabled;
			ValidateOnAcquire = validateOnAcquire;
		}
	}
}

/*
 * Process-wide singleton that maps pool keys to ConnectionGroup instances, creating a group the
 * first time a key is used. Callers acquire pooled or unpooled profiles, then return them for
 * reuse or discard them. Profiles whose connection string is empty bypass the groups and are only
 * disconnected. A timer started by the static constructor calls CleanupIdle every 2000 ms, and
 * CleanupIdle prunes every group while holding the same lock GetGroup uses.
 */
namespace QueryRewriting
{
    using System;
    using System.Collections;
    using System.Threading;

    internal class ConnectionPool
    {
        /// <summary>
        /// Guards the groups dictionary for GetGroup and CleanupIdle.
        /// </summary>
        private readonly object syncRoot = new object();

        private PropertyDictionary<string, ConnectionGroup> groups = new PropertyDictionary<string, ConnectionGroup>();

        private static readonly int CleanupInterval = 2000;

        private static readonly int MaxConnectionsPerGroup = 3000;

        /// <summary>
        /// Milliseconds added at release time to form a connection's expiry; passed to every new
        /// group.
        /// </summary>
        private static long IdleTimeout = 180000L;

        private static ConnectionPool instance = null;

        private static object instanceLock = new object(); 

        /// <summary>
        /// Kept in a static field so the timer stays referenced for the life of the process.
        /// </summary>
        private static Timer cleanupTimer = null;

        private static int nextId = 0;

        static ConnectionPool()
        {
            // First tick comes after 2000 ms, then every 2000 ms; the callback is bound to the
            // singleton created here.
            cleanupTimer = new Timer(new TimerCallback(ConnectionPool.GetInstance().CleanupIdle), null, ConnectionPool.CleanupInterval, ConnectionPool.CleanupInterval);
        }

        private ConnectionPool()
        {
        }

        public static ConnectionPool GetInstance()
        {
            // Double-checked locking: the unlocked test skips the lock once the instance exists,
            // and the test inside the lock stops two threads from both constructing one.
            if (ConnectionPool.instance == null)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(ConnectionPool.instanceLock, ref lockTaken);
                    if (ConnectionPool.instance == null)
                    {
                        ConnectionPool.instance = new ConnectionPool();
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(ConnectionPool.instanceLock);
                    }
                }
            }

            ConnectionPool result = ConnectionPool.instance;
            return result;
        }

        /// <summary>
        /// Only the scheme, host and port of the url feed the key, so urls that differ only in path
        /// or query share a group. A port the url leaves out takes the Uri default for its scheme.
        /// The Uri constructor throws for a string it cannot parse.
        /// </summary>
        public static string BuildKey(string url, string authentication, string credentials, string certificate, bool useSsl)
        {
            TextBuilder builder = new TextBuilder();
            builder.Md("U>");
            Uri uri = new Uri(url);
            builder.Md(uri.Scheme).Md("://").Md(uri.Host).Md(":").Md(uri.Port);
            if (authentication != null && authentication.Length > 0)
            {
                builder.Md("&A>").Md(authentication);
            }

			if (credentials != null && credentials.Length > 0)
			{
				// Credentials and certificate contribute only their string hash codes, which .NET
				// may randomize per process, so keys cannot be compared across processes.
				builder.Md("&C>").Md(credentials.GetHashCode());
			}

			if (certificate != null && certificate.Length > 0)
			{
				builder.Md("&CS>").Md(certificate.GetHashCode());
			}

			if (useSsl)
			{
				builder.Md("&ISSL>");
			}

            string key = builder.ToString();
            return key;
        }

        public static int NextId()
        {
            // Interlocked.Increment keeps ids unique across threads; the first id is 1, and after
            // int.MaxValue the counter wraps to int.MinValue.
            int id = Interlocked.Increment(ref ConnectionPool.nextId);
            return id;
        }

        /// <summary>
        /// Pooled requests go through the key's group and may return null when that group is full;
        /// unpooled ones get a fresh profile with a null key. In both cases ClearTransfer runs on
        /// the profile before it is handed out.
        /// </summary>
        public ConnectionProfile Acquire(string key, bool pooled)
        {
            ConnectionProfile connection = null;
            if (pooled)
            {
                ConnectionGroup group = this.GetGroup(key);
                connection = group.Acquire();
            }
            else
            {
                connection = new ConnectionProfile(null, ConnectionPool.NextId());
            }

            if (connection != null)
            {
                connection.ClearTransfer();
            }

            ConnectionProfile result = connection;
            return result;
        }

        /// <summary>
        /// The profile's connection string serves as the group key; a null or empty one means the
        /// profile has no group, so it is simply disconnected.
        /// </summary>
        public void ReturnConnection(ConnectionProfile connection)
        {
            string key = connection.GetConnectionString();
            if (key == null || key.Length == 0)
            {
                connection.TryDisconnect();
            }
            else
            {
                ConnectionGroup group = this.GetGroup(key);
                group.Release(connection);
            }
        }

        public void DiscardConnection(ConnectionProfile connection)
        {
            string key = connection.GetConnectionString();
            if (key == null || key.Length == 0)
            {
                connection.TryDisconnect();
            }
            else
            {
                ConnectionGroup group = this.GetGroup(key);
                group.Discard(connection);
            }
        }

        /// <summary>
        /// Lookup and insert share one lock, so two threads asking for a new key get the same
        /// group. Each new group allows 3000 connections.
        /// </summary>
        private ConnectionGroup GetGroup(string key)
        {
            ConnectionGroup group;
            lock (this.syncRoot)
            {
                if (this.groups.ContainsKey(key))
                {
                    ConnectionGroup existing = this.groups.Y(key);
                    return existing;
                }

                group = new ConnectionGroup(key, ConnectionPool.IdleTimeout, ConnectionPool.MaxConnectionsPerGroup);
                this.groups.W(key, group);
            }

            ConnectionGroup result = group;
            return result;
        }

        /// <summary>
        /// Runs on a timer thread. Holding syncRoot across all groups blocks GetGroup until every
        /// PruneIdle call has finished.
        /// </summary>
        public void CleanupIdle(object state)
        {
            lock (this.syncRoot)
            {
                if (this.groups.Count == 0)
                {
                    return;
                }

                ICollection values = this.groups.Values;
                foreach (ConnectionGroup group in values)
                {
                    group.PruneIdle();
                }
            }
        }
	}
}

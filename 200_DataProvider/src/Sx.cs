using System;
using System.Collections.Generic;
using System.Threading;

namespace DataProvider
{
    /// <summary>
    /// A class that manages http connections and returns pre-allocated and cached
    /// connections.
    /// </summary>
    /// <exclude />
	internal class ConnectionPool
    {
        /// <summary>
        /// The polling interval in miliseconds for the cached connection eviction thread.
        /// </summary>
        private static readonly int PollInterval = 2000;

        /// <summary>
        /// The default maximum number of connections to keep alive to a single url.
        /// </summary>
        private static readonly int MaxConnectionsPerHost = 3000;

        /// <summary>
        /// The default maximum time to keep a connection alive in miliseconds, 3 minutes.
        /// </summary>
        private static long MaxIdleTime = 180000;

        /// <summary>
        /// Singleton instance of the ConnectionManager.
        /// </summary>
        private static ConnectionPool instance = null;

        /// <summary>
		/// Singleton lock object.
		/// </summary>
        private static object instanceLock = new Object();

        /// <summary>
        /// The periodic timer that checks for and closes expired connections.
        /// </summary>
        private static System.Threading.Timer evictionTimer = new System.Threading.Timer(
            ConnectionPool.GetInstance().CloseIdle, // callback invoked once per timer interval
            null,                                   // callback param to periodic callback
            ConnectionPool.PollInterval,            // the delay of first timer callback
            ConnectionPool.PollInterval);           // the timer interval in milliseconds

        /// <summary>
        /// Get the instance of the Connection Manager.
        /// </summary>
        /// <returns>The connection manager.</returns>
        public static ConnectionPool GetInstance()
        {
            bool locked;
            // Double-checked locking, where the second null test inside the lock stops two threads
            // that both saw null from creating two pools.
            if (instance == null)
            {
                locked = false;
                try
                {
                    // The ref-flag form of Enter lets the finally block release the lock only when
                    // it was actually taken.
                    System.Threading.Monitor.Enter(instanceLock, ref locked);
                    if (instance == null)
                    {
                        instance = new ConnectionPool();
                    }
                }
                finally
                {
                    if (locked)
                    {
                        System.Threading.Monitor.Exit(instanceLock);
                    }
                }
            }

            ConnectionPool result = instance;
            return result;
        }

        /// <summary>
        /// Connection manager lock object.
        /// </summary>
        private readonly Object syncRoot = new Object();

        /// <summary>
        /// Map of HttpUrlGroup caches is protected by 'syncRoot'
        /// </summary>
        private KeyValueMap<string, HostConnectionQueue> groups = new KeyValueMap<string, HostConnectionQueue>();

        /// <summary>
        /// singleton constructor
        /// </summary>
        private ConnectionPool()
        {
        }

        /// <summary>
        /// Build a unique key for a http url connection.
        /// </summary>
        /// <returns>Unique string key for an http url connection.</returns>
		/// <param name="url">The http URL.</param>
        /// <param name="user">The basic auth user.</param>
        /// <param name="password">The basic auth password.</param>
        /// <param name="certificate">The ClientCertificate hash code.</param>
        /// <param name="ssl">If this is an ssl connection.</param>
        public static string BuildKey(string url, string user, string password, string certificate, bool ssl)
        {
            SqlBuilder builder = new SqlBuilder();
            builder.NM("U>");
            Uri uri = new Uri(url);
            // Only scheme, host and port go into the key, so every path on the same endpoint
            // shares one connection group.
            builder.NM(uri.Scheme).NM("://").NM(uri.Host).NM(":").NM(uri.Port);
            if (user != null && user.Length > 0)
            {
                builder.NM("&A>").NM(user);
            }

            if (password != null && password.Length > 0)
            {
                // Only the password's hash code goes into the key, so the plain password never
                // appears in it, but different passwords can collide on the same key.
                builder.NM("&C>").NM(password.GetHashCode() + "");
            }

            if (certificate != null && certificate.Length > 0)
            {
                builder.NM("&CS>").NM(certificate.GetHashCode());
            }

            if (ssl)
            {
                builder.NM("&ISSL>");
            }

            string key = builder.ToString();
            return key;
        }

        /// <summary>
        /// Returns the next 32 bit connection id.
        /// </summary>
        /// <returns>The connection id.</returns>
        public static int NextId()
        {
            // Interlocked keeps ids unique across threads, and they wrap to negative values after
            // int.MaxValue increments.
            int id = Interlocked.Increment(ref nextId);
            return id;
        }
		
		static int nextId = 0; // connection id generator
        /// <summary>
        /// Get a connection for the supplied URL, from the cache if requested.
        /// </summary>
        /// <returns>HTTP connection object.</returns>
        /// <param name="url">The http url.</param>
        /// <param name="cached">If this is a cached connection.</param>
        public KeepAliveConnection Acquire(string url, bool cached)
        {
            KeepAliveConnection connection = null;
            if (cached)
            {
                HostConnectionQueue group = GetGroup(url);
                // The whole URL is used as the group key here, while Release looks up by the
                // endpoint a pooled connection was created with, so the two only meet when callers
                // pass keys from BuildKey.
                connection = group.Acquire();
            }
            else
            {
                // An uncached connection has a null endpoint, so Release and Discard later just
                // disconnect it instead of pooling it.
                connection = new KeepAliveConnection(null, NextId());
            }

            if (connection != null)
            {
                // Every connection handed out is reset first, whether it is new or reused from the
                // pool.
                connection.Reset();
            }

            KeepAliveConnection result = connection;
            return result;
        }

        /// <summary>
        /// Release, or close a URL connection by class, based on cache attributes.
        /// </summary>
        /// <param name="connection">The http url connection to release.</param>
        public void Release(KeepAliveConnection connection)
        {
            string key = connection.GetEndpoint();
            // Connections without an endpoint never belonged to a group and are closed directly.
            if (key == null || key.Length == 0)
            {
                connection.Disconnect();
                return;
            }
            HostConnectionQueue group = GetGroup(key);
            group.Release(connection);
        }

        /// <summary>
        /// Close an http url connection by class, used for a connection that went bad.
        /// </summary>
        /// <param name="connection">The http url connection to close.</param>
        /// <exclude />
        public void Discard(KeepAliveConnection connection)
        {
            string key = connection.GetEndpoint();
            if (key == null || key.Length == 0)
            {
                connection.Disconnect();
                return;
            }
            HostConnectionQueue group = GetGroup(key);
            group.Discard(connection);
        }

        /// <summary>
        /// Get a cached http url group, creating it when missing.
        /// </summary>
        /// <returns>Cached http url group object.</returns>
        /// <param name="key">The http url key.</param>
        private HostConnectionQueue GetGroup(string key)
        {
            HostConnectionQueue group;
            bool locked = false;
            try
            {
                // The lookup and the insert run under one lock so two threads asking for a new key
                // get the same group.
                System.Threading.Monitor.Enter(syncRoot, ref locked);
                if (groups.ContainsKey(key))
                {
                    HostConnectionQueue existing = groups.j(key);
                    // Returning inside the try still runs the finally, so the lock is released on
                    // this path as well.
                    return existing;
                }
                group = new HostConnectionQueue(key, MaxIdleTime, MaxConnectionsPerHost);
                groups.I(key, group);
            }
            finally
            {
                if (locked)
                {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }

            return group;
        }

        /// <exclude />
        public void CloseIdle(object state)
        {
            bool locked = false;
            try
            {
                System.Threading.Monitor.Enter(syncRoot, ref locked);
                // The timer fires every two seconds even when nothing is pooled, and this keeps
                // the empty case cheap.
                if (groups.Count == 0)
                {
                    return;
                }

                System.Collections.ICollection values = groups.Values;
                // Pruning runs while the pool lock is held, so GetGroup calls wait until every
                // group has been scanned.
                foreach (object group in values)
                {
                    ((HostConnectionQueue)group).PruneIdle();
                }
            }
            finally
            {
                if (locked)
                {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
        }
    }

    /// <summary>
    /// Internal class for caching one or more connections for a unique URL.
    /// </summary>
    internal sealed class HostConnectionQueue
    {
        /// <summary>
		/// The http url to the connection group.
        /// </summary>
        private string key;

        /// <summary>
        /// The max connection idle time in miliseconds.
        /// </summary>
        private long maxIdleTime;

        /// <summary>
        /// The maximum number of connections per url.
        /// </summary>
        private int maxConnections;

        /// <summary>
        /// The amont of time to wait for a connection to become available.
        /// </summary>
        private int waitTimeout;

        /// <summary>
        /// The number of available connections.
        /// </summary>
        private int availableCount = 0;

        /// <summary>
        /// The number of opened connections.
        /// </summary>
        private int openCount;

        /// <summary>
        /// The ticket for synchronization.
        /// </summary>
        private System.Threading.Semaphore semaphore = null;

        /// <summary>
        /// Collection of available http connections protected by 'this'
        /// </summary>
        private readonly Queue<KeepAliveConnection> available = new Queue<KeepAliveConnection>();

        /// <summary>
        /// Initialize the http url group.
        /// </summary>
        /// <param name="groupKey">The http url for the group.</param>
        /// <param name="idleTime">The connection idle time.</param>
        /// <param name="maximum">The maximum number of connections to one url.</param>
        public HostConnectionQueue(string groupKey, long idleTime, int maximum)
        {
            key = groupKey;
            maxIdleTime = idleTime;
            maxConnections = maximum;
            this.availableCount = 0;
            openCount = 0;
            // The semaphore count tracks the queued connections, so it starts at zero and can
            // never exceed the per-host maximum.
            semaphore = new Semaphore(0, maximum);
            waitTimeout = 1000;
        }

        /// <summary>
        /// Get the connection http uri.
        /// </summary>
        /// <returns>The connection uri.</returns>
        public string GetKey()
        {
            string result = key;
            return result;
        }

        /// <summary>
        /// Get an idle connection from the pool or create one if the pool is empty.
        /// </summary>
        /// <returns>A available connection object.</returns>
        public KeepAliveConnection Acquire()
        {
            KeepAliveConnection connection = null;
            // A new connection is created only when nothing is queued and the open count is under
            // the limit, otherwise the caller waits for a returned one.
            if (this.availableCount == 0)
            {
                // The check and the later increment are separate steps, so concurrent callers can
                // briefly push the open count past the maximum.
                if (openCount < maxConnections)
                {
                    connection = CreateConnection();
                }
            }

            if (connection == null)
            {
                // Waits up to waitTimeout, one second, for a released connection to be signaled.
                connection = TakeAvailable(waitTimeout);
            }

            if (connection != null && !connection.IsReady())
            {
                // A dead pooled connection is closed, which also lowers the open count and makes
                // room for a fresh one below.
                CloseConnection(connection);
                connection = null;
            }

            if (connection == null)
            {
                // The result is null when the wait timed out and the host is already at its
                // connection limit.
                if (openCount < maxConnections)
                {
                    connection = CreateConnection();
                }
            }

            KeepAliveConnection result = connection;
            return result;
        }

        /// <summary>
        /// Close or cache an available connection.
        /// </summary>
        /// <param name="connection">The connection to close.</param>
        public void Release(KeepAliveConnection connection)
        {
            ReturnToPool(connection, true);
        }

        /// <summary>
        /// Remove the connection from the set of available connections.
        /// </summary>
        /// <param name="connection">The connection to close.</param>
        public void Discard(KeepAliveConnection connection)
        {
            CloseConnection(connection);
        }

        /// <summary>
        /// Close any available connections which have exceeded the max idle time.
        /// </summary>
        public void PruneIdle()
        {
            // The count is taken once up front so connections returned during the scan are not
            // examined again in the same pass.
            int count = this.availableCount;
            for (int index = 0; index < count; index++)
            {
                if (this.availableCount <= 0)
                {
                    break;
                }

                try
                {
                    // The one-millisecond wait keeps the pruner from blocking when another thread
                    // has just taken the connection.
                    KeepAliveConnection connection = TakeAvailable(1);
                    if (connection != null)
                    {
                        // The value from GetTransferredBytes is compared with the clock, so a
                        // connection whose stored value is in the past, or a dead one, is closed.
                        if (!connection.IsReady() || (connection.GetTransferredBytes() < Clock.r()))
                        {
                            CloseConnection(connection);
                        }
                        else
                        {
                            // Passing false returns the connection without refreshing its expiry,
                            // so pruning never extends a connection's idle life.
                            ReturnToPool(connection, false);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Add the connection to the collection of available connections.
        /// </summary>
        /// <param name="connection">The connection to add.</param>
        /// <param name="refresh">Indicator for refreshing the cached connection timeout.</param>
        private void ReturnToPool(KeepAliveConnection connection, bool refresh)
        {
            // Request text, response text and status line are captured before the connection is
            // reset, so they can be restored on it when it is queued.
            string url = connection.GetRequestText();
            string header = connection.GetResponseText();
            string line = connection.GetStatusLine();
            // A refreshed connection expires maxIdleTime after now, for example 180000 ms after it
            // is returned, while -1 leaves the stored expiry unchanged.
            long expiry = refresh ? Clock.r() + maxIdleTime : -1;
            if (!connection.IsReady())
            {
                CloseConnection(connection);
                return;
            }
            connection.MarkNegotiated();
            connection.ResetNegotiation(expiry);
            bool sameKey = true;
            try
            {
                // A connection whose request URL now points at a different endpoint, such as after
                // a redirect, is closed instead of being queued under this group.
                string connectionKey = ConnectionPool.BuildKey(url, null, null, null, false);
                if (!StringUtil.tU(key, connectionKey, true))
                {
                    sameKey = false;
                }
            }
            catch (Exception)
            {
                // A URL that cannot be parsed is treated as a key mismatch, so the connection is
                // closed.
                sameKey = false;
            }
            if (!sameKey)
            {
                CloseConnection(connection);
                return;
            }
            bool locked = false;
            try
            {
                System.Threading.Monitor.Enter(this.available, ref locked);
                connection.AddHeader(header);
                connection.AddLine(line);
                connection.SetUrl(url);
                // Enqueue, the count increment and the semaphore release happen under the queue
                // lock so the count and the semaphore always match the queue.
                this.available.Enqueue(connection);
                Interlocked.Increment(ref this.availableCount);
                try
                {
                    // The semaphore throws once it would pass the maximum, which is wrapped with
                    // context and rethrown after the lock is released.
                    semaphore.Release();
                }
                catch (Exception ex)
                {
                    throw new Exception("[HttpUrlGroup] Failed to release semaphore, error: " + StringUtil.xB(ex), ex);
                }
            }
            finally
            {
                if (locked)
                {
                    System.Threading.Monitor.Exit(this.available);
                }
            }
        }

        /// <summary>
        /// Takes a connection from the available pool, waiting for one to become available.
        /// </summary>
        /// <returns>An available http url connection object, or null.</returns>
        /// <param name="timeout">The maximum amount of time to wait for a connection, 0 means 
        /// forever.</param>
        private KeepAliveConnection TakeAvailable(int timeout)
        {
            bool signaled = false;
            KeepAliveConnection connection = null;
            // The deadline is computed once, so a wait that is interrupted part way through does
            // not restart the full timeout.
            long end = timeout + Clock.r();
            // A timeout of zero or less loops forever, polling in 20 ms steps until a connection
            // is signaled.
            while ((timeout <= 0) || ((timeout > 0) && (end > Clock.r())))
            {
                try
                {
                    if (timeout <= 0)
                    {
                        signaled = semaphore.WaitOne(20);
                    }
                    else
                    {
                        signaled = semaphore.WaitOne(timeout);
                    }
                    if (signaled)
                    {
                        break;
                    }
                }
                catch (System.Threading.ThreadInterruptedException)
                {
                }
            }

            if (signaled)
            {
                // A successful wait reserves exactly one queued item, so this dequeue cannot find
                // the queue empty.
                System.Threading.Monitor.Enter(this.available);
                try
                {
                    Interlocked.Decrement(ref this.availableCount);
                    connection = this.available.Dequeue();
                }
                finally
                {
                    System.Threading.Monitor.Exit(this.available);
                }
            }

            KeepAliveConnection result = connection;
            return result;
        }

        /// <summary>
        /// Close an available connection and decrement the number of total open connections.
        /// </summary>
        /// <param name="connection">The connection to close.</param>
        private void CloseConnection(KeepAliveConnection connection)
        {
            // Every path that drops a connection goes through here, so the open count stays
            // matched with CreateConnection.
            Interlocked.Decrement(ref openCount);
            connection.Disconnect();
        }

        /// <summary>
        /// Allocates a new connection object.
        /// </summary>
        /// <returns>A connection, which may or may not be connected to the host.</returns>
        private KeepAliveConnection CreateConnection()
        {
            // The new connection carries the group key, so Release and Discard can find this group
            // again later.
            Interlocked.Increment(ref openCount);
            KeepAliveConnection connection = new KeepAliveConnection(GetKey(), ConnectionPool.NextId());
            return connection;
        }
    }
}

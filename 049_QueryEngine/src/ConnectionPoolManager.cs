/*
 * Keeps one process-wide set of session pools, keyed by a string built from a URL's scheme, host
 * and port plus optional user, credential and certificate hash codes. Callers take sessions
 * through Acquire and hand them back with Release or Discard, and these two use the session's
 * GetUrl value as the pool key. A pool's Return only re-queues a session whose body rebuilds that
 * pool's own key. A timer started by the static constructor calls Cleanup every 2000 ms, and
 * Cleanup sweeps each pool's idle queue under the same lock that GetPool uses. Each pool counts
 * its open sessions against a limit and hands out idle ones through a semaphore paired with a
 * queue.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Threading;

namespace QueryEngine
{
    internal class ConnectionPoolManager
    {
        static readonly int cleanupInterval;
        static readonly int maxConnections;
        static readonly long idleTimeout;
        static ConnectionPoolManager instance;
        static object syncRoot;
        static System.Threading.Timer cleanupTimer;
        static int lastId;

        /// <summary>
        /// syncRoot must be assigned before GetInstance runs on the last line, because GetInstance
        /// locks on it. The singleton therefore exists as soon as the type is first touched, and
        /// the timer's first Cleanup fires 2000 ms later.
        /// </summary>
        static ConnectionPoolManager()
        {
            cleanupInterval = 2000;
            maxConnections = 1000;
            idleTimeout = 180000L;
            syncRoot = new object();
            lastId = 0;
            cleanupTimer = new System.Threading.Timer(new System.Threading.TimerCallback(GetInstance().Cleanup), null, cleanupInterval, cleanupInterval);
        }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both saw null from each building one.
        /// Monitor.Enter with the ref flag lets finally release the lock only if it was really
        /// taken.
        /// </summary>
        public static ConnectionPoolManager GetInstance()
        {
            bool locked;
            ConnectionPoolManager result;
            if (instance == null)
            {
                locked = false;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot, ref locked);
                    if (instance == null)
                    {
                        instance = new ConnectionPoolManager();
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
            result = instance;
            return result;
        }

        private readonly object poolsLock = new object();
        private SynchronizedTable<string, ConnectionPool> pools = new SynchronizedTable<string, ConnectionPool>();

        private ConnectionPoolManager() { }

        public static string BuildCacheKey(string url, string user, string credential, string certificate)
        {
            TextBuilder builder = new TextBuilder();
            builder.NV("U>");
            System.Uri uri = new System.Uri(url);
            builder.NV(uri.Scheme).NV("://").NV(uri.Host).NV(":").NV(uri.Port);
            string key;
            if (user != null && user.Length > 0)
            {
                builder.NV("&A>").NV(user);
            }
            if (credential != null && credential.Length > 0)
            {
                builder.NV("&C>").NV(string.Concat(credential.GetHashCode()));
            }
            if (certificate != null && certificate.Length > 0)
            {
                builder.NV("&CS>").NV(certificate.GetHashCode());
            }
            key = builder.ToString();
            return key;
        }

        /// <summary>
        /// Interlocked.Increment keeps ids unique across threads. lastId starts at 0, so the first
        /// id is 1, and after int.MaxValue the value wraps to int.MinValue.
        /// </summary>
        public static int NextId()
        {
            int id = System.Threading.Interlocked.Increment(ref lastId);
            return id;
        }

        /// <summary>
        /// With pooled true, the session comes from the pool for key. It can be null when that pool
        /// is at its limit and nothing comes back within the wait, and Reset is skipped in that
        /// case. With pooled false, a new session with a null first argument is made outside any
        /// pool and is not counted against a limit.
        /// </summary>
        public ConnectionSession Acquire(string key, bool pooled)
        {
            ConnectionSession session = null;
            if (pooled)
            {
                ConnectionPool pool = GetPool(key);
                session = pool.Take();
            }
            else
            {
                session = new ConnectionSession(null, NextId());
            }
            if (session != null)
            {
                session.Reset();
            }
            return session;
        }

        /// <summary>
        /// A session whose GetUrl is null or empty is closed outright. Otherwise its URL picks or
        /// creates the pool, and Put re-queues the session with a renewed expiry.
        /// </summary>
        public void Release(ConnectionSession session)
        {
            string url = session.GetUrl();
            if (url == null || url.Length == 0)
            {
                session.Close();
            }
            else
            {
                ConnectionPool pool = GetPool(url);
                pool.Put(session);
            }
        }

        /// <summary>
        /// Routes the session the same way as Release, but a pooled session is closed and taken off
        /// its pool's open count instead of being re-queued.
        /// </summary>
        public void Discard(ConnectionSession session)
        {
            string url = session.GetUrl();
            if (url == null || url.Length == 0)
            {
                session.Close();
            }
            else
            {
                ConnectionPool pool = GetPool(url);
                pool.Destroy(session);
            }
        }

        /// <summary>
        /// Lookup and creation both happen under poolsLock, so two callers with a new key get the
        /// same pool. A new pool uses the 180000 idle timeout and the 1000-session limit.
        /// </summary>
        private ConnectionPool GetPool(string key)
        {
            bool exists;
            ConnectionPool pool;
            ConnectionPool result;
            lock (poolsLock)
            {
                exists = pools.ContainsKey(key);
                if (exists)
                {
                    pool = pools.GetItem(key);
                }
                else
                {
                    pool = new ConnectionPool(key, idleTimeout, maxConnections);
                    pools.Swap(key, pool);
                }
                result = pool;
            }
            return result;
        }

        /// <summary>
        /// Runs on a timer thread. Because poolsLock is held for the whole sweep, GetPool calls
        /// wait until every pool's Evict has finished.
        /// </summary>
        public void Cleanup(object state)
        {
            lock (poolsLock)
            {
                if (pools.Count == 0)
                    return;

                foreach (ConnectionPool item in pools.Values)
                    item.Evict();
            }
        }
    }

    /// <summary>
    /// Holds the sessions for one key. openCount counts sessions made by CreateConnection and not
    /// yet passed to CloseConnection, and it is checked against maxSize. Idle sessions sit in
    /// queue, and the semaphore count, availableCount and the queue length rise together in Return
    /// and fall together in Poll.
    /// </summary>
    internal sealed class ConnectionPool
    {
        string key;
        long idleTimeout;
        int maxSize;
        int waitTimeout;
        readonly System.Collections.Generic.Queue<ConnectionSession> queue = new System.Collections.Generic.Queue<ConnectionSession>();
        int availableCount;
        int openCount;
        System.Threading.Semaphore available;
        public ConnectionPool(string poolKey, long timeout, int size)
        {
            key = poolKey;
            idleTimeout = timeout;
            maxSize = size;
            availableCount = 0;
            openCount = 0;
            // Because the semaphore starts at 0, Poll blocks until Return releases it. Its maximum
            // equals the pool size.
            available = new System.Threading.Semaphore(0, size);
            waitTimeout = 1000;
        }
        public string GetKey()
        {
            string result = key;
            return result;
        }
        /// <summary>
        /// First makes a new session when none are idle and the limit allows. Otherwise it waits up
        /// to waitTimeout (1000) for one to be returned. A returned session that fails IsReady is
        /// closed, which frees a slot, and a new one is made if there is room. When the pool is
        /// full and nothing arrives, the result is null.
        /// </summary>
        public ConnectionSession Take()
        {
            ConnectionSession session = null;
            if (availableCount == 0)
            {
                if (openCount < maxSize)
                {
                    session = CreateConnection();
                }
            }
            if (session == null)
            {
                session = Poll(waitTimeout);
            }
            if (session != null && !session.IsReady())
            {
                CloseConnection(session);
                session = null;
            }
            if (session == null)
            {
                if (openCount < maxSize)
                {
                    session = CreateConnection();
                }
            }
            ConnectionSession result = session;
            return result;
        }
        public void Put(ConnectionSession session)
        {
            Return(session, true);
        }
        public void Destroy(ConnectionSession session)
        {
            CloseConnection(session);
        }
        /// <summary>
        /// count is read once, so at most that many sessions are examined even though Return puts
        /// survivors back on the queue. Each idle session is taken with a timeout of 1. It is then
        /// either closed or handed back through Return with renew false, which gives it an expiry
        /// of -1. An exception on one session is swallowed, so the rest of the sweep continues.
        /// </summary>
        public void Evict()
        {
            int count = availableCount;
            for (int index = 0; index < count; ++index)
            {
                if (availableCount <= 0)
                {
                    continue;
                }
                try
                {
                    ConnectionSession session = Poll(1);
                    if (session != null)
                    {
                        if (!session.IsReady() || session.GetTransferredBytes() < Clock.O())
                        {
                            CloseConnection(session);
                        }
                        else
                        {
                            Return(session, false);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        /// <summary>
        /// renew true gives an expiry of Clock.O() plus idleTimeout, and false gives -1. Body,
        /// status line and headers are read before MarkAuthenticated and Reset, then written back
        /// just before queuing. The body is run through BuildCacheKey and must match this pool's
        /// key according to StringUtil.FS. A mismatch, or a body the Uri constructor rejects,
        /// closes the session instead of pooling it.
        /// </summary>
        void Return(ConnectionSession session, bool renew)
        {
            string body = session.GetBody();
            string statusLine = session.GetStatusLine();
            string headers = session.GetHeaders();
            long expires = renew ? (Clock.O() + idleTimeout) : -1L;
            if (!session.IsReady())
            {
                CloseConnection(session);
                return;
            }
            session.MarkAuthenticated();
            session.Reset(expires);
            bool matches = true;
            try
            {
                string sessionKey = ConnectionPoolManager.BuildCacheKey(body, null, null, null);
                bool same = StringUtil.FS(key, sessionKey, true);
                if (!same)
                {
                    matches = false;
                }
            }
            catch (System.Exception)
            {
                matches = false;
            }
            if (!matches)
            {
                CloseConnection(session);
                return;
            }
            // Enqueue, the availableCount increment and the semaphore Release all happen under the
            // queue lock, so a Poll that wakes always finds an item to dequeue.
            bool locked = false;
            try
            {
                System.Threading.Monitor.Enter(queue, ref locked);
                session.SetProxy(statusLine);
                session.SetHost(headers);
                session.SetUrl(body);
                this.queue.Enqueue(session);
                System.Threading.Interlocked.Increment(ref availableCount);
                available.Release();
            }
            finally
            {
                if (locked)
                {
                    System.Threading.Monitor.Exit(queue);
                }
            }
        }
        /// <summary>
        /// A timeout of zero or less waits in 20 ms slices, with no end, until a session is
        /// signalled. A positive timeout keeps waiting while end stays above Clock.O(), and the
        /// result is null if nothing is returned in time. An interrupt is caught and the wait is
        /// retried.
        /// </summary>
        ConnectionSession Poll(int timeout)
        {
            bool signaled = false;
            ConnectionSession session = null;
            long end = timeout + Clock.O();
            for (; timeout <= 0 || (timeout > 0 && (end > Clock.O()));)
            {
                try
                {
                    if (timeout <= 0)
                    {
                        signaled = available.WaitOne(20);
                    }
                    else
                    {
                        signaled = available.WaitOne(timeout);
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
            // Winning the semaphore reserves one queued item, so the Dequeue under the queue lock
            // does not find the queue empty.
            if (signaled)
            {
                bool locked = false;
                try
                {
                    System.Threading.Monitor.Enter(queue, ref locked);
                    System.Threading.Interlocked.Decrement(ref availableCount);
                    session = this.queue.Dequeue();
                }
                finally
                {
                    if (locked)
                    {
                        System.Threading.Monitor.Exit(queue);
                    }
                }
            }
            ConnectionSession result = session;
            return result;
        }
        void CloseConnection(ConnectionSession session)
        {
            // openCount is changed with Interlocked because Take, Evict and Return can run on
            // different threads.
            System.Threading.Interlocked.Decrement(ref openCount);
            session.Close();
        }
        ConnectionSession CreateConnection()
        {
            System.Threading.Interlocked.Increment(ref openCount);
            ConnectionSession session = new ConnectionSession(GetKey(), ConnectionPoolManager.NextId());
            return session;
        }
    }
}

/*
 * Keeps reusable PooledRequest objects in groups keyed by URL scheme, host and port plus auth,
 * certificate and SSL markers. ConnectionPool2 is a process-wide singleton that maps each key to a
 * HostConnectionPool, creating a group on first use. A static timer calls OnCleanupTimer every
 * 2000 ms to expire idle entries in all groups. Acquire either takes a request from a group or,
 * without reuse, creates a PooledRequest with a null first argument. ReturnRequest and
 * DiscardRequest find the group from request.B(). Each HostConnectionPool keeps an idle queue with
 * a semaphore counting queued entries, plus Interlocked counters of idle and open requests capped
 * at 3000.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace QueryRewriting {

    internal class ConnectionPool2
    {
        private static readonly int CleanupInterval = 2000;
        private static readonly int MaxConnections = 3000;
        /// <summary>
        /// Added to ArrayUtil.h() to form the expiry of a request returned to its group.
        /// </summary>
        private static long idleTimeout = 180000;

        private static ConnectionPool2 instance = null;
        private readonly object syncRoot = new Object();
        private LookupTable<string, HostConnectionPool> groups = new LookupTable<string, HostConnectionPool>();
        private static object instanceLock = new object();
        /// <summary>
        /// This static initializer calls GetInstance, so the singleton exists as soon as the type
        /// initializes. System.Threading.Timer takes milliseconds, so it first fires after 2000 ms
        /// and then every 2000 ms.
        /// </summary>
        private static Timer cleanupTimer = new Timer(ConnectionPool2.GetInstance().OnCleanupTimer, null, CleanupInterval, CleanupInterval);
        private static int requestCounter = 0;

        private ConnectionPool2()
        {
        }

        public static ConnectionPool2 GetInstance()
        {
            // Double-checked lock, so only callers racing on first use contend for instanceLock.
            if (instance == null) {
                lock (instanceLock) {
                    if (instance == null) {
                        instance = new ConnectionPool2();
                    }
                }
            }

            return instance;
        }

        public static string BuildPoolKey(string url, string auth, string cert, string certStore, bool ssl)
        {
            TextBuilder key = new TextBuilder();
            key.ZT("U>");
            Uri uri = new Uri(url);

            key.ZT(uri.Scheme).ZT("://").ZT(uri.Host).ZT(":").ZT(uri.Port);
            
            if (auth != null && auth.Length > 0) {
                key.ZT("&A>").ZT(auth);
            } 
            
            if (cert != null && cert.Length > 0) {
                key.ZT("&C>").ZT(cert.GetHashCode() + "");
            } 
            
            if (certStore != null && certStore.Length > 0) {
                key.ZT("&CS>").ZT(certStore.GetHashCode() + "");
            }

            if (ssl) {
                key.ZT("&ISSL>");
            }

            string result = key.ToString();
            return result;
        }

        public static int NextRequestId()
        {
            // Interlocked gives distinct ids across threads; after int.MaxValue the counter wraps
            // to negative values.
            int id = Interlocked.Increment(ref requestCounter);
            return id;
        }

        /// <summary>
        /// With reuse, the group returns null when its limit stays reached through the wait. u()
        /// runs only on a non-null request.
        /// </summary>
        public PooledRequest Acquire(string poolKey, bool reuse)
        {
            PooledRequest request = null;

            // try to get a session from the cache.
            if (reuse) {
                HostConnectionPool group = GetGroup(poolKey);
                request = group.Acquire();
            } else {
                request = new PooledRequest(null, ConnectionPool2.NextRequestId());
            }

            if (request != null) {
                request.u();
            }

            return request;
        }

        public void ReturnRequest(PooledRequest request)
        {
            string key = request.B();

            if (key == null || key.Length == 0) {
                request.i();
            } else {
                // need to find the group id and do enqueue here.
                HostConnectionPool group = GetGroup(key);
                group.Return(request);
            }
        }

        public void DiscardRequest(PooledRequest request)
        {
            string key = request.B();

            if (key == null || key.Length == 0) {
                request.i();
            } else {
                HostConnectionPool group = GetGroup(key);
                group.Discard(request);
            }
        }

        /// <summary>
        /// The lock makes concurrent first callers for a new key share one HostConnectionPool.
        /// </summary>
        private HostConnectionPool GetGroup(string key)
        {
            lock (this.syncRoot) {
                if (this.groups.ContainsKey(key)) {
                    return this.groups.t(key);
                } else {
                    HostConnectionPool group = new HostConnectionPool(key, idleTimeout, MaxConnections);
                    this.groups.j(key, group);
                    return group;
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread and holds syncRoot throughout, so GetGroup callers wait until
        /// every group's ExpireIdle finishes.
        /// </summary>
        public void OnCleanupTimer(object state)
        {
            lock (this.syncRoot) {
                if (this.groups.Count == 0) {
                    return;
                }

                ICollection pools = this.groups.Values;

                foreach (HostConnectionPool pool in pools) {
                    pool.ExpireIdle();
                }
            }
        }
    }

    internal sealed class HostConnectionPool
    {
        private string key;
        private long idleTimeout;
        private int maxConnections;
        private readonly Queue<PooledRequest> idleQueue = new Queue<PooledRequest>();
        private int acquireTimeout;
        /// <summary>
        /// Tracks the queue length and the semaphore count. Acquire and ExpireIdle read it without
        /// taking the queue lock.
        /// </summary>
        private int idleCount;
        /// <summary>
        /// Counts requests created by Create and not yet passed to Close.
        /// </summary>
        private int openCount;
        private Semaphore available;
        public HostConnectionPool(string poolKey, long timeout, int limit)
        {
            key = poolKey;
            idleTimeout = timeout;
            maxConnections = limit;
            idleCount = 0;
            openCount = 0;
            // Starts at zero. Each Enqueue releases one slot and each successful WaitForIdle takes
            // one, so waits succeed only while entries are queued. A release past the limit throws
            // SemaphoreFullException, which Enqueue wraps.
            available = new Semaphore(0, limit);
            acquireTimeout = 1000;
        }

        public string GetKey()
        {
            string result = key;
            return result;
        }

        /// <summary>
        /// Creates at once when nothing is idle and the limit allows. Otherwise it waits up to
        /// acquireTimeout (1000) for an idle request and closes it if t() is false. It then tries
        /// Create once more and returns null if the limit is still reached.
        /// </summary>
        public PooledRequest Acquire()
        {
            PooledRequest request = null;

            // create a new connection when none is idle and the limit is not reached.
            if (idleCount == 0) {
                if (openCount < maxConnections) {
                    request = Create();
                }
            }

            if (request == null) {
                // try to get the connection until we reach a specific max wait timeout.
                request = WaitForIdle(acquireTimeout);
            }

            if (request != null && !request.t()) {
                Close(request);
                request = null;
            }

            if (request == null) {
                if (openCount < maxConnections) {
                    request = Create();
                }
            }

            return request;
        }

        public void Return(PooledRequest request)
        {
            this.Enqueue(request, true);
        }

        public void Discard(PooledRequest request)
        {
            this.Close(request);
        }

        /// <summary>
        /// Takes each entry present at the start with a 1 ms wait. It closes entries failing t() or
        /// whose P() is below ArrayUtil.h(), and requeues the rest with keepAlive false, which
        /// passes -1 to G. A failure on one entry is swallowed, so the sweep continues.
        /// </summary>
        public void ExpireIdle()
        {
            int count = idleCount;

            for (int n = 0; n < count; n++) {
                if (idleCount > 0) {
                    try {
                        PooledRequest request = WaitForIdle(1);

                        if (request != null) {
                            if (!request.t() || request.P() < ArrayUtil.h()) {
                                Close(request);
                            } else {
                                this.Enqueue(request, false);
                            }
                        }
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Closes the request when t() is false, or when a key rebuilt from request.s() alone, with
        /// no auth, certificate or SSL parts, does not match this group's key by StringUtil.aD.
        /// Host, certificate and URL are read before F() and G() run, and written back inside the
        /// queue lock.
        /// </summary>
        private void Enqueue(PooledRequest request, bool keepAlive)
        {
            string url = request.s();
            string host = request.r();
            string certificate = request.C();
            long expires = keepAlive ? (ArrayUtil.h() + idleTimeout) : -1;

            if (!request.t()) {
                Close(request);
                return;
            }

            request.F();
            request.G(expires);

            // check that the connection still belongs to this pool.
            bool reusable = true;
            
            try {
                string poolKey = ConnectionPool2.BuildPoolKey(url, null, null, null, false);
                
                if (!StringUtil.aD(this.key, poolKey, true)) {
                    reusable = false;
                }
            } catch  (Exception) {
                reusable = false;
            }

            // connection cannot be reused - dispose connection.
            if (!reusable) {
                Close(request);
                return;
            }

            // re-enqueue the session.
            lock (idleQueue) {
                request.B(host);
                request.P(certificate);
                request.h(url);

                idleQueue.Enqueue(request);
                Interlocked.Increment(ref idleCount);

                try {
                    available.Release();
                } catch (Exception e) {
                    throw new Exception("[HttpUrlGroup] Failed to release semaphore, error: " + StringUtil.hR(e), e);
                }
            }
        }

        /// <summary>
        /// With timeout &gt; 0, it waits on the semaphore until the deadline passes, and after an
        /// interrupt it waits the full timeout again. With timeout &lt;= 0 it polls every 20 ms
        /// with no end. On a signal, one entry is dequeued under the queue lock; otherwise the
        /// result is null.
        /// </summary>
        private PooledRequest WaitForIdle(int timeout)
        {
            bool signaled = false;
            PooledRequest request = null;

            // set the max wait timeout.
            long deadline = timeout + ArrayUtil.h();

            while (timeout <= 0 || (timeout > 0 && deadline > ArrayUtil.h())) {
                try {
                    if (timeout <= 0) {
                        signaled = available.WaitOne(20);
                    } else {
                        signaled = available.WaitOne(timeout);
                    }

                    if (signaled) {
                        break;
                    }
                } catch (ThreadInterruptedException ex) {
                    ExceptionScope.Log(ex);
                }
            }

            if (signaled) {
                lock (idleQueue) {
                    Interlocked.Decrement(ref idleCount);
                    request = idleQueue.Dequeue();
                }
            }

            return request;
        }

        private void Close(PooledRequest request)
        {
            Interlocked.Decrement(ref openCount);
            request.i();
        }

        private PooledRequest Create()
        {
            Interlocked.Increment(ref openCount);
            PooledRequest request = new PooledRequest(this.GetKey(), ConnectionPool2.NextRequestId());

            return request;
        }
    }

    /// <summary>
    /// Stores client connection settings given at construction. The parameterless form passes empty
    /// strings, isSsl false and usePool true.
    /// </summary>
    internal class ClientOptions
    {
        private string clientCertStore = null;
        private string clientCert = null;
        private string url = null;
        private string clientCertPassword = null;
        private bool isSsl = false;
        private string authScheme = null;
        private bool usePool = false;

        public ClientOptions() : this("", "", "", "", "", false, true)
        {
        }

        public ClientOptions(string url, string authScheme, string clientCert, string clientCertStore, string clientCertPassword, bool isSsl, bool usePool)
        {
            this.url = url;
            this.authScheme = authScheme;
            this.clientCert = clientCert;
            this.clientCertStore = clientCertStore;
            this.clientCertPassword = clientCertPassword;
            this.isSsl = isSsl;
            this.usePool = usePool;
        }
    }
}

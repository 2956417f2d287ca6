/*
 * Supplies the HTTP layer's supporting pieces: a catalog of error texts with factories that wrap
 * them into LogException values, a writer that forwards response events to an HttpRequestHandler
 * while watching an optional deadline, a process-wide set of connection pools keyed by endpoint, a
 * Set-Cookie parser, and a handler that turns an error response body into a LogException.
 * ConnectionPoolManager creates one ConnectionPool per key on first use. A timer prunes every pool
 * every 2000 ms while holding the manager's lock. Each ConnectionPool pairs a queue of idle
 * sessions with a semaphore that is released once per enqueue and waited on once per dequeue, so
 * takers wait on the semaphore before dequeuing. Cookie.Parse relies on CookieParser to split a
 * header into name/value parts. ResponseHandler reads JSON or XML bodies against rules and paths
 * taken from ResponseSettings, accumulating a message across calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Archiving {
    /// <summary>
    /// Singleton catalog of error message texts; CreateBuilder passes the one instance to
    /// SetResourceMessage together with the message text and its arguments.
    /// </summary>
    internal class ErrorMessages : ErrorMessageBase {
        public static readonly String InvalidUrlMessage = "The url must begin with " + "http://" + " or " + "https://";
        public static readonly String IdleConnectionMessage = "Unable to get an idle " + "HTTPS" + " connection from the pool.";
        public static readonly String TrustStoreMessage = "Could not initialize platform trust store. Error: " + "{0}";
        public static readonly String
            PoolKeyMessage = "Unable to retrieve a connection from the pool. The connection pool key is not set.";
        public static readonly String ProxyHostMessage =
            "The ProxyServer property is invalid. Please remove " + "{0}" + " from the value.";
        public static readonly String ProxyPortMessage = "The ProxyServer property is invalid. Please remove the port from the value.";
        public static readonly String CertTypeMessage = "The SSLClientCertType value '" + "{0}" + "' is invalid.";
        public static readonly String ProtocolVersionMessage = "Unknown HTTP Protocol version: " + "{0}" + "";
        public static readonly String FileOpenMessage = "Unable to open the file.";
        
        // Singleton instance
        private static ErrorMessages instance = new ErrorMessages();
        
        /// <summary>
        /// Per-message replacements consulted by ResolveValue; filled only in the private
        /// constructor.
        /// </summary>
        private KeyedStore<String, String> overrides = null;
        
        private ErrorMessages() {
            overrides = new KeyedStore<String, String>();
            // The only entry given to overrides.e is InvalidUrlMessage paired with an empty
            // string.
            overrides.e(InvalidUrlMessage, "");
        }
        
        /// <summary>
        /// Returns message unchanged unless key equals HttpConstants.t. In that case
        /// overrides.e(message) is looked up, and the found text replaces message only when
        /// StringUtil.lS(found) is false; otherwise the original message comes back.
        /// </summary>
        public String ResolveValue(String key, String message) {
            String result = message;
            bool skip = !key.Equals(HttpConstants.t);
            if (!skip) {
                String found = overrides.e(message);
                skip = StringUtil.lS(found);
                if (!skip) {
                    result = found;
                }
            }
            String resolved = result;
            return resolved;
        }
        
        /// <summary>
        /// Every report built here starts in category ErrorCode.EMPTY and carries this catalog
        /// instance, message and args, so callers can still add a code or details before Build.
        /// </summary>
        public static ErrorReport.ErrorReportBuilder CreateBuilder(string message, params object[] args) {
            ErrorReport.ErrorReportBuilder builder = new ErrorReport.ErrorReportBuilder().SetCategory(ErrorCode.EMPTY).SetResourceMessage(instance, message, args);
            return builder;
        }

        /// <summary>
        /// Same as CreateRequest, but the report is stamped with code 327683 before it is built.
        /// </summary>
        public static LogException CreateRequestFlags(string message, params object[] args) {
            LogException error = ExceptionFactory.CreateDefaultError(CreateBuilder(message, args).SetCode(327683).Build());
            return error;
        }

        /// <summary>
        /// Builds the report with no code set and wraps it through
        /// ExceptionFactory.CreateDefaultError; the exception is returned, not thrown, so the
        /// caller decides what to do with it.
        /// </summary>
        public static LogException CreateRequest(string message, params object[] args) {
            LogException error = ExceptionFactory.CreateDefaultError(CreateBuilder(message, args).Build());
            return error;
        }
        
    }
    
    /// <summary>
    /// Adapter that forwards each write to the HttpRequestHandler it was built with, and after most
    /// of them checks whether an optional deadline has passed.
    /// </summary>
    internal class TimedBufferWriter : BufferWriterBase, IBufferWriter {
        private HttpRequestHandler handler;
        /// <summary>
        /// Compared against Clock.j(); -1 means no deadline, which is the value until SetTimeout is
        /// called.
        /// </summary>
        private long deadline;
        /// <summary>
        /// Latches to true once the deadline is passed and is never cleared, so
        /// ReleaseAuthenticators runs at most once per writer.
        /// </summary>
        private bool timedOut;

        public TimedBufferWriter(HttpRequestHandler requestHandler) {
            handler = requestHandler;
            deadline = -1L;
        }

        /// <summary>
        /// Passing -1 turns the check off again; a deadline already missed stays reported because
        /// timedOut is not cleared.
        /// </summary>
        public void SetTimeout(long time) {
            deadline = time;
        }

        public bool IsTimedOut() {
            bool result = timedOut;
            return result;
        }

        /// <summary>
        /// Does nothing when no deadline is set or the timeout has already fired. Otherwise, once
        /// Clock.j() is no longer below deadline, it marks the writer timed out and calls
        /// ReleaseAuthenticators. Callers run this after forwarding, so the event that crosses the
        /// deadline is still delivered.
        /// </summary>
        private void CheckTimeout() {
            bool active = deadline != -1L && !timedOut;
            if (!active) {
            }
            else {
                active = Clock.j() < deadline;
                if (!active) {
                    timedOut = true;
                    handler.ReleaseAuthenticators();
                }
            }
        }

        public void WriteStatusLine(int code, string text) {
            handler.SetStatus(code, text);
            CheckTimeout();
        }

        public void WriteHeader(string name, int code, string text) {
            handler.ForwardEvent(name, code, text);
            CheckTimeout();
        }
        /// <summary>
        /// Forwarded without a deadline check, as are WriteRaw, the byte[]-first WriteBlock and
        /// WriteMessage.
        /// </summary>
        public void WriteTrailer(int code, string text) {
            handler.ForwardProgress(code, text);
        }

        public void WriteRaw(int code, string text) {
            handler.ForwardTrace(code, text);
        }
        public void WriteField(string name, string value) {
            handler.AddResponseHeader(name, value);
            CheckTimeout();
        }

        public void WriteFlags(string text, bool[] flags) {
            handler.BeginResponse(text, flags);
            CheckTimeout();
        }

        public void WriteRecord(string name, string value, string expires, string domain, string path, bool secure) {
            handler.AddResponseCookie(name, value, expires, domain, path, secure);
            CheckTimeout();
        }

        public void WriteEntry(string name, int code, string text) {
            handler.HandleResponseStatus(name, code, text);
            CheckTimeout();
        }

        public void WriteCode(int code) {
            handler.NotifyRequestProgress(code);
            CheckTimeout();
        }

        /// <summary>
        /// Progress counts are always forwarded, but the deadline is checked only on a zero count;
        /// e.g. the sequence 512, 512, 0 checks once, after the 0.
        /// </summary>
        public void WriteCount(int count) {
            handler.NotifyResponseProgress(count);
            bool nonZero = !(count == 0);
            if (!nonZero) {
                CheckTimeout();
            }
        }

        public void WriteBlock(int code, long position, int length, byte[] data) {
            handler.ForwardChunk(code, position, length, data);
            CheckTimeout();
        }

        public void WriteText(string text) {
            handler.ForwardMessage(text);
            CheckTimeout();
        }

        public void WriteBlock(byte[] data, string first, string second, string third, bool[] flags) {
            handler.ProcessResponseBody(data, first, second, third, flags);
        }

        public void WriteMessage(int code, string first, string second) {
            handler.LogKerberosEvent(code, first, second);
        }
    }
    
    /// <summary>
    /// Process-wide registry of ConnectionPool objects keyed by the string from BuildPoolKey.
    /// Pooled sessions come from, and go back to, the pool named by their connection string, while
    /// unpooled ones carry no key and are closed on release.
    /// </summary>
    internal class ConnectionPoolManager {
        /// <summary>
        /// Milliseconds between cleanup timer runs, and also the delay before the first run.
        /// </summary>
        private static readonly int CleanupInterval;
        /// <summary>
        /// Upper bound handed to every pool, used both as its open-connection cap and as its
        /// semaphore maximum.
        /// </summary>
        private static readonly int MaxConnections;
        /// <summary>
        /// Idle lifetime in milliseconds that each pool adds to Clock.j() when a session is
        /// returned.
        /// </summary>
        private static long IdleTimeout;
        private static ConnectionPoolManager instance;
        private static readonly object instanceLock;
        private static Timer cleanupTimer;
        /// <summary>
        /// Shared by all pools so that session ids are distinct across the process; changed only
        /// through Interlocked.
        /// </summary>
        private static int connectionCounter;

        /// <summary>
        /// instanceLock must be assigned before the timer line, because building the timer calls
        /// GetInstance, which locks on it. The timer first fires 2000 ms after type initialization
        /// and then every 2000 ms on a thread-pool thread.
        /// </summary>
        static ConnectionPoolManager() {
            CleanupInterval = 2000;
            MaxConnections = 3000;
            IdleTimeout = 180000L;
            instanceLock = new object();
            connectionCounter = 0;
            cleanupTimer = new Timer(ConnectionPoolManager.GetInstance().CleanupIdle, null, CleanupInterval, CleanupInterval);
        }

        /// <summary>
        /// Double-checked lazy creation: the unlocked null test keeps later calls lock-free, and
        /// the second test under instanceLock stops two racing threads from both creating an
        /// instance. The finally releases the monitor only if Monitor.Enter reported it as taken.
        /// </summary>
        public static ConnectionPoolManager GetInstance() {
            bool taken;
            ConnectionPoolManager result;
            bool exists = !(instance == null);
            object gate = null;
            if (!exists) {
                taken = false;
                try {
                    Monitor.Enter(gate = ConnectionPoolManager.instanceLock, ref taken);
                    exists = !(instance == null);
                    if (!exists) {
                        instance = new ConnectionPoolManager();
                    }
                }
                finally {
                    exists = !taken;
                    if (!exists) {
                        Monitor.Exit(gate);
                    }
                }
            }

            result = instance;
            return result;
        }

        private readonly object syncRoot = new object();
        private KeyedStore<string, ConnectionPool> pools = new KeyedStore<string, ConnectionPool>();

        private ConnectionPoolManager() {
        }

        public static string BuildPoolKey(string url, string user, string password, string certificate, bool useSsl) {
            HtmlWriter builder = new HtmlWriter();
            builder.pF("U>");
            System.Uri uri = new System.Uri(url);
            builder.pF(uri.Scheme).pF("://").pF(uri.Host).pF(":").pF(uri.Port);
            // Each optional piece is skipped when it is null or empty, so a null user and an empty
            // user give the same key.
            bool skip = user == null || !(user.Length > 0);
            if (!skip) {
                builder.pF("&A>").pF(user);
            }
            // Only hash codes of password and certificate enter the key. String hash codes in .NET
            // can differ between process runs, so keys are only comparable within one process.
            skip = password == null || !(password.Length > 0);
            if (!skip) {
                builder.pF("&C>").pF(password.GetHashCode().ToString());
            }
            skip = certificate == null || !(certificate.Length > 0);
            if (!skip) {
                builder.pF("&CS>").pF(certificate.GetHashCode());
            }
            skip = !useSsl;
            if (!skip) {
                builder.pF("&ISSL>");
            }
            string key = builder.ToString();
            return key;
        }

        /// <summary>
        /// The Interlocked increment gives each caller a distinct id, starting at 1.
        /// </summary>
        public static int NextConnectionId() {
            int id = Interlocked.Increment(ref connectionCounter);
            return id;
        }

        /// <summary>
        /// With pooled set, the session comes from the key's pool and may be null when that pool is
        /// at its cap and no idle session turns up within its wait. Otherwise a fresh session with
        /// a null connection string is made, which Release and Remove later recognize and close
        /// instead of pooling. Any non-null session gets ResetTransferDefault before it is handed
        /// out.
        /// </summary>
        public ConnectionSession Acquire(string key, bool pooled) {
            ConnectionSession session = null;
            bool notPooled = !pooled;
            if (!notPooled) {
                ConnectionPool pool = this.GetPool(key);
                session = pool.TryAcquire();
            }
            else {
                session = new ConnectionSession(null, ConnectionPoolManager.NextConnectionId());
            }

            notPooled = session == null;
            if (!notPooled) {
                session.ResetTransferDefault();
            }

            ConnectionSession result = session;
            return result;
        }

        /// <summary>
        /// Routes by the session's own connection string rather than a caller-supplied key; a null
        /// or empty one means the session never belonged to a pool, so it is closed.
        /// </summary>
        public void Release(ConnectionSession session) {
            string key = session.GetConnectionString();
            bool hasKey = key != null && key.Length != 0;
            if (!hasKey) {
                session.CloseSettings();
            }
            else {
                ConnectionPool pool = this.GetPool(key);
                pool.Return(session);
            }
        }

        /// <summary>
        /// Like Release, but a pooled session is closed, and its pool's open count lowered, instead
        /// of being made available again.
        /// </summary>
        public void Remove(ConnectionSession session) {
            string key = session.GetConnectionString();
            bool hasKey = key != null && key.Length != 0;
            if (!hasKey) {
                session.CloseSettings();
            }
            else {
                ConnectionPool pool = this.GetPool(key);
                pool.Discard(session);
            }
        }

        /// <summary>
        /// Creates pools lazily under syncRoot, so two threads asking for a new key share one pool,
        /// and gives each pool IdleTimeout and MaxConnections. The same lock is held for the whole
        /// of CleanupIdle, so lookups wait while pools are pruned.
        /// </summary>
        private ConnectionPool GetPool(string key) {
            object gate = null;
            bool taken = false;
            ConnectionPool pool;
            bool missing;
            try {
                Monitor.Enter(gate = this.syncRoot, ref taken);
                missing = !pools.ContainsKey(key);
                if (!missing) {
                    pool = pools.e(key);
                }
                else {
                    ConnectionPool created = new ConnectionPool(key, IdleTimeout, MaxConnections);
                    pools.e(key, created);
                    pool = created;
                }
            }
            finally {
                missing = !taken;
                if (!missing) {
                    Monitor.Exit(gate);
                }
            }

            ConnectionPool result = pool;
            return result;
        }

        /// <summary>
        /// Timer callback that prunes each known pool in turn while holding syncRoot. The early
        /// return on an empty registry still passes through the finally, so the monitor is
        /// released.
        /// </summary>
        public void CleanupIdle(object state) {
            object gate = null;
            bool taken = false;
            bool flag;
            try {
                Monitor.Enter(gate = this.syncRoot, ref taken);
                flag = !(pools.Count == 0);
                if (!flag) {
                    return;
                }

                System.Collections.ICollection values = pools.Values;
                foreach (ConnectionPool pool in values) {
                    pool.PruneExpired();
                }
            }
            finally {
                flag = !taken;
                if (!flag) {
                    Monitor.Exit(gate);
                }
            }
        }
    }
    
    /// <summary>
    /// Bounded set of sessions for one key. openCount counts sessions created and not yet closed,
    /// and idle holds returned sessions. The semaphore available is released once per enqueue and
    /// waited on once per dequeue, so its count follows idle's length.
    /// </summary>
    internal sealed class ConnectionPool {
        public ConnectionPool(String poolKey, long timeout, int maxCount) {
            key = poolKey;
            this.idleTimeout = timeout;
            maxConnections = maxCount;
            idleCount = 0;
            openCount = 0;
            // Starts at 0 because nothing is idle yet; its maximum equals maxCount, and
            // Semaphore.Release throws SemaphoreFullException when asked to go past it.
            available = new Semaphore(0, maxCount);
            // TryAcquire waits up to this many milliseconds for an idle session.
            waitTimeout = 1000;
        }

        public string GetKey() {
            string result = key;
            return result;
        }

        /// <summary>
        /// Creates a session at once only when nothing is idle and the cap is not reached;
        /// otherwise it waits up to waitTimeout for an idle one. An idle session whose HasSettings
        /// is false is closed and dropped, and one more creation is then tried if there is room.
        /// With cap 3000: idleCount 0 and openCount 10 creates session 11 at once; idleCount 0 and
        /// openCount 3000 waits up to 1000 ms and returns null if nothing is returned meanwhile.
        /// </summary>
        public ConnectionSession TryAcquire() {
            ConnectionSession session = null;
            bool flag = !(idleCount == 0);
            if (!flag) {
                flag = openCount >= maxConnections;
                if (!flag) {
                    session = CreateConnection();
                }
            }

            flag = session != null;
            if (!flag) {
                session = WaitForIdle(waitTimeout);
            }

            flag = session == null || session.HasSettings();
            if (!flag) {
                CloseConnection(session);
                session = null;
            }

            flag = session != null;
            if (!flag) {
                flag = openCount >= maxConnections;
                if (!flag) {
                    session = CreateConnection();
                }
            }

            ConnectionSession result = session;
            return result;
        }

        /// <summary>
        /// A returned session gets a fresh expiry of idleTimeout past Clock.j().
        /// </summary>
        public void Return(ConnectionSession session) {
            this.ReturnToPool(session, true);
        }

        /// <summary>
        /// Closes rather than requeues, which also lowers openCount.
        /// </summary>
        public void Discard(ConnectionSession session) {
            this.CloseConnection(session);
        }

        /// <summary>
        /// The loop is bounded by the idle count taken at the start, so sessions put back during
        /// the pass, which join the end of the queue, do not keep it running. Each step waits about
        /// 1 ms for the semaphore. A session is closed when HasSettings is false or its
        /// GetTransferLimit() is below Clock.j(); otherwise it goes back with keepAlive false. Any
        /// exception in a step, including one from ReturnToPool, is swallowed and the loop moves
        /// on.
        /// </summary>
        public void PruneExpired() {
            int count = idleCount;
            for (int index = 0; index < count; index++) {
                bool flag = idleCount <= 0;
                if (!flag) {
                    try {
                        ConnectionSession session = this.WaitForIdle(1);
                        flag = session == null;
                        if (!flag) {
                            flag = session.HasSettings() && !(session.GetTransferLimit() < Clock.j());
                            if (!flag) {
                                this.CloseConnection(session);
                            }
                            else {
                                this.ReturnToPool(session, false);
                            }
                        }
                    }
                    catch (System.Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Reads user name, password and domain first, then writes them back onto the session under
        /// the idle lock just before queuing it. Sessions without settings are closed; others are
        /// marked open and given expiry Clock.j() + idleTimeout, or -1 when keepAlive is false. The
        /// session is queued only if StringUtil.da accepts this pool's key against a key built from
        /// the user name alone, with no credentials and SSL off. If da rejects it or BuildPoolKey
        /// throws, the session is closed.
        /// </summary>
        private void ReturnToPool(ConnectionSession session, bool keepAlive) {
            String url = session.GetUserName();
            String password = session.GetPassword();
            String domain = session.GetDomain();
            long expiry = keepAlive ? (Clock.j() + this.idleTimeout) : -1;
            bool matches;
            String sessionKey;
            Exception error;
            bool taken;
            bool flag = session.HasSettings();
            Queue<ConnectionSession> gate = null;
            if (!flag) {
                this.CloseConnection(session);
                return;
            }

            session.MarkOpen();
            session.ResetTransfer(expiry);
            matches = true;
            try {
                sessionKey = ConnectionPoolManager.BuildPoolKey(url, null, null, null, false);
                flag = StringUtil.da(key, sessionKey, true);
                if (!flag) {
                    matches = false;
                }
            }
            catch (Exception ex) {
                error = ex;
                matches = false;
            }

            flag = !matches;
            if (flag) {
                this.CloseConnection(session);
            }
            else {
                taken = false;
                try {
                    // The enqueue and the idleCount increment come before the semaphore release,
                    // so a thread woken by that release finds a session to dequeue.
                    Monitor.Enter(gate = idle, ref taken);
                    session.SetScheme(password);
                    session.SetProxy(domain);
                    session.SetHost(url);
                    idle.Enqueue(session);
                    Interlocked.Increment(ref idleCount);
                    try {
                        available.Release();
                    }
                    catch (Exception ex) {
                        error = ex;
                        throw new Exception("[HttpUrlGroup] Failed to release semaphore, error: " + StringUtil.Bl(error), error);
                    }
                }
                finally {
                    flag = !taken;
                    if (!flag) {
                        Monitor.Exit(gate);
                    }
                }
            }
        }

        /// <summary>
        /// Waits for a semaphore slot, then dequeues under the idle lock. With a positive timeout,
        /// each pass calls WaitOne(timeout), and passes repeat only while Clock.j() is below the
        /// entry value plus timeout. With zero or less, it waits in 20 ms slices with no end.
        /// Thread interrupts are swallowed and the wait resumes, and null is returned when no slot
        /// was obtained.
        /// </summary>
        private ConnectionSession WaitForIdle(int timeout) {
            Queue<ConnectionSession> gate = null;
            bool acquired = false;
            ConnectionSession session = null;
            long end = (long) timeout + (long) Clock.j();
            bool taken;
            ConnectionSession result;
            bool flag;
            while (timeout <= 0 || (timeout > 0 && end > Clock.j())) {
                try {
                    flag = timeout > 0;
                    if (!flag) {
                        acquired = available.WaitOne(20);
                    }
                    else {
                        acquired = available.WaitOne(timeout);
                    }

                    if (acquired) {
                        break;
                    }
                }
                catch (ThreadInterruptedException) {
                }
            }

            flag = !acquired;
            if (!flag) {
                taken = false;
                try {
                    Monitor.Enter(gate = idle, ref taken);
                    // idleCount drops as the session leaves the queue, matching the increment in
                    // ReturnToPool.
                    Interlocked.Decrement(ref idleCount);
                    session = idle.Dequeue();
                }
                finally {
                    flag = !taken;
                    if (!flag) {
                        Monitor.Exit(gate);
                    }
                }
            }

            result = session;
            return result;
        }

        /// <summary>
        /// Each close lowers openCount, pairing with the increment in CreateConnection; the session
        /// itself is shut through CloseSettings.
        /// </summary>
        private void CloseConnection(ConnectionSession session) {
            Interlocked.Decrement(ref openCount);
            session.CloseSettings();
        }

        /// <summary>
        /// openCount rises before the session exists, so a concurrent TryAcquire already counts the
        /// slot as taken. The session carries this pool's key, which is how the manager routes it
        /// back here later.
        /// </summary>
        private ConnectionSession CreateConnection() {
            Interlocked.Increment(ref openCount);
            ConnectionSession session = new ConnectionSession(this.GetKey(), ConnectionPoolManager.NextConnectionId());
            return session;
        }

        private String key;
        private long idleTimeout;
        private int maxConnections;
        private int waitTimeout;
        private int idleCount;
        private int openCount;
        private Semaphore available;
        private readonly Queue<ConnectionSession> idle = new Queue<ConnectionSession>();
    }

    /// <summary>
    /// Value holder for one Set-Cookie header: name, value, expires, domain, path, the secure flag,
    /// and whether it is the empty default.
    /// </summary>
    internal class Cookie {
        /// <summary>
        /// Returns null when the header yields no name/value part. Name and value come from the
        /// first part, while expires, domain and path are looked up by attribute name and are ""
        /// when absent.
        /// </summary>
        public static Cookie Parse(string header) {
            CookieCollection parts = CookieParser.ParseSetCookie(header);
            bool empty = parts.aR() <= 0;
            Cookie cookie;
            if (!empty) {
                CookieParser first = (CookieParser) parts.q(0);
                string cookieName = first.GetName();
                string cookieValue = first.GetValue();
                string cookieExpires = CookieParser.GetCookieValue(parts, "expires");
                string cookieDomain = CookieParser.GetCookieValue(parts, "domain");
                string cookiePath = CookieParser.GetCookieValue(parts, "path");
                // A bare attribute such as Secure has no '=', and ParseCookieHeader never records
                // it as a part. So besides HasCookie, the raw header is split on ';' and each
                // piece is compared to "secure", ignoring case and surrounding spaces. Example:
                // "id=42; Path=/; Secure" yields only the parts id and Path, and the split finds "
                // Secure", so secure is true.
                bool cookieSecure = CookieParser.HasCookie(parts, "secure") || Array.Exists(header.Split(';'),
                    s => string.Equals(s.Trim(), "secure", StringComparison.OrdinalIgnoreCase));
                // initializing a Cookie instance
                cookie = new Cookie(cookieName, cookieValue, cookieExpires, cookieDomain, cookiePath, cookieSecure, false);
            }
            else {
                cookie = null;
            }

            Cookie result = cookie;
            return result;
        }

        /// <summary>
        /// Default cookie: every text field empty, not secure, and isDefault set.
        /// </summary>
        public Cookie()
            : this("", "", "", "", "", false, true) {
        }

        public Cookie(string cookieName, string cookieValue, string cookieExpires, string cookieDomain, string cookiePath, bool cookieSecure, bool isDefaultCookie) {
            name = cookieName;
            this.value = cookieValue;
            this.expires = cookieExpires;
            this.domain = cookieDomain;
            this.path = cookiePath;
            secure = cookieSecure;
            this.isDefault = isDefaultCookie;
        }

        public string GetValue() {
            string result = this.value;
            return result;
        }

        public string GetExpires() {
            string result = this.expires;
            return result;
        }

        private string domain;
        private string expires;
        private string name;
        private string path;
        private bool secure;
        private string value;
        private bool isDefault;
    }
    
    /// <summary>
    /// One name/value part of a cookie-style header, plus the static routines that split a header
    /// into such parts, merge continuation parts and decode encoded values.
    /// </summary>
    internal sealed class CookieParser {
        /// <summary>
        /// Cuts chars from start up to end into a string, optionally trimming whitespace and then
        /// removing one double quote at each end. Example: the chars of ' "abc" ' with trim and
        /// unquote give abc. A lone '"' yields "" because stripping the first quote leaves start
        /// equal to end.
        /// </summary>
        private static string ExtractToken(char[] chars, int start, int end, bool trim, bool unquote) {
            bool flag = !trim;
            if (!flag) {
                while (start < chars.Length && char.IsWhiteSpace(chars[start])) {
                    start++;
                }

                while (end > start && char.IsWhiteSpace(chars[end - 1])) {
                    end--;
                }
            }

            flag = !unquote;
            if (!flag) {
                flag = start >= end || !(chars[start] == '"');
                if (!flag) {
                    start++;
                }

                flag = start >= end || !(chars[end - 1] == '"');
                if (!flag) {
                    end--;
                }
            }

            string token = new string(chars, start, end - start);
            return token;
        }

        /// <summary>
        /// Set-Cookie attributes are separated by ';', so that is the separator used for values.
        /// </summary>
        public static CookieCollection ParseSetCookie(string header) {
            CookieCollection parts = ParseCookieHeader(header, ';');
            return parts;
        }

        /// <summary>
        /// Walks the bytes from StringUtil.Bk(text). When byte 37 has at least two bytes after it,
        /// StringUtil.lY(bytes, index) supplies the byte passed to buffer.oS, and the two following
        /// bytes are skipped. Other bytes, including a 37 too near the end, are passed as they are;
        /// e.g. in 5 bytes a 37 at index 3 is kept because index 4 + 1 is not below 5. buffer.e()
        /// then goes to StringUtil.lo with charset, and language is not used.
        /// </summary>
        private static string DecodeValue(string text, string charset, string language) {
            byte[] bytes = StringUtil.Bk(text);
            ByteBuffer2 buffer = new ByteBuffer2();
            int index = 0;
            while (index < bytes.Length) {
                byte current = bytes[index++];
                bool plain = !(current == 37 && index + 1 < bytes.Length);
                if (!plain) {
                    current = StringUtil.lY(bytes, index);
                    index += 2;
                }

                buffer.oS(current);
            }

            string decoded = StringUtil.lo(buffer.e(), charset);
            return decoded;
        }

        /// <summary>
        /// Two-state scanner. State 0 reads a name up to '=', and a ';' there drops the pending
        /// text, so valueless attributes disappear; the name side always ends at ';', whatever
        /// separator is. State 1 reads a value up to separator, ignoring separators between double
        /// quotes, which toggle inQuotes. A null or empty header gives an empty collection.
        /// Afterwards, continuation names are merged and encoded values decoded.
        /// </summary>
        public static CookieCollection ParseCookieHeader(string header, char separator) {
            CookieCollection parts = new CookieCollection();
            int state = 0;
            int start = 0;
            int index = 0;
            string partName = "";
            string partValue = "";
            bool inQuotes = false;
            char[] chars = new char[0];
            bool flag = header != null && header.Length > 0;
            if (flag) {
                chars = header.ToCharArray();
            }

            start = index = 0;
            for (; index < chars.Length; index++) {
                char current = chars[index];
                switch (state) {
                    case 0:
                        flag = current == ';';
                        if (flag) {
                            start = index + 1;
                        }
                        else {
                            flag = current == '=';
                            if (flag) {
                                partName = CookieParser.ExtractToken(chars, start, index, true, false);
                                start = index + 1;
                                state = 1;
                            }
                        }

                        break;
                    case 1:
                        flag = current == '"';
                        if (flag) {
                            inQuotes = !inQuotes;
                        }
                        else {
                            flag = current == separator && !inQuotes;
                            if (flag) {
                                partValue = CookieParser.ExtractToken(chars, start, index, true, true);
                                parts.y(new CookieParser(partName, partValue));
                                start = index + 1;
                                state = 0;
                            }
                        }

                        break;
                }
            }

            // The loop leaves index at chars.Length, so the last value runs to the end of the
            // header. Example: a=1; b="x;y" records a=1 at the first ';', then the quoted ';' is
            // skipped and b is flushed here as x;y with the quotes stripped.
            flag = state == 1;
            if (flag) {
                partValue = CookieParser.ExtractToken(chars, start, index, true, true);
                parts.y(new CookieParser(partName, partValue));
            }

            string prefix = "";
            string partCharset = "";
            string partLanguage = "";
            CookieParser head = null;
            CookieParser part;
            // Second pass over continued names. A name with "*0" after its first character starts
            // a run: prefix comes from StringHelper.b(partName, 0, marker + 1), the part becomes
            // head, and its name is cut at marker; for "title*0*" marker is 5 and the bound 6.
            // Later parts without "*0" whose names start with prefix have their value added to
            // head's.
            for (int position = 0; position < parts.aR(); position++) {
                part = (CookieParser) parts.q(position);
                partName = part.GetName();
                partValue = part.GetValue();
                int marker = partName.IndexOf("*0");
                flag = marker <= 0;
                if (!flag) {
                    prefix = StringHelper.b(partName, 0, marker + 1);
                    head = part;
                    part.SetName(StringHelper.b(partName, 0, marker));
                }

                // A name ending in '*' is marked encoded, and it loses that trailing '*' only when
                // it has no "*0" marker.
                flag = !partName.EndsWith("*");
                if (!flag) {
                    flag = marker >= 0;
                    if (!flag) {
                        part.SetName(StringHelper.b(partName, 0, partName.Length - 1));
                    }

                    // Both quotes are needed and the first must not be at index 0. "utf-8'en'abc"
                    // has quotes at 5 and 8, so charset and language are split off, while
                    // "'en'abc" is kept whole as the value.
                    int firstQuote = partValue.IndexOf('\'', 0);
                    int secondQuote = partValue.IndexOf('\'', firstQuote + 1);
                    flag = firstQuote <= 0 || !(secondQuote > firstQuote);
                    if (!flag) {
                        partCharset = StringHelper.b(partValue, 0, firstQuote);
                        partLanguage = StringHelper.b(partValue, firstQuote + 1, secondQuote);
                        partValue = StringHelper.e(partValue, secondQuote + 1);
                        part.charset = partCharset;
                        part.language = partLanguage;
                    }

                    part.encoded = true;
                    part.SetValue(partValue);
                }

                flag = head == null || !(marker < 0);
                if (!flag) {
                    flag = !partName.StartsWith(prefix);
                    if (!flag) {
                        head.SetValue(head.GetValue() + partValue);
                        parts.G(position);
                    }
                    else {
                        head = null;
                        prefix = "";
                    }

                    // The same index is examined again: after parts.G(position) in the merge
                    // branch, or, after a mismatch, with head and prefix cleared first, so the
                    // revisit treats that part as a plain one.
                    position--;
                }
            }

            // Decoding runs only after merging, so a value spread over continuation parts is
            // decoded as one string with the head part's charset.
            for (int position = 0; position < parts.aR(); position++) {
                part = (CookieParser) parts.q(position);
                flag = !part.encoded;
                if (!flag) {
                    part.DecodeIfEncoded();
                }
            }

            CookieCollection result = parts;
            return result;
        }

        /// <summary>
        /// True as soon as any part's MatchesName accepts partName.
        /// </summary>
        public static bool HasCookie(CookieCollection parts, string partName) {
            for (int index = 0; index < parts.aR(); index++) {
                CookieParser part = (CookieParser) parts.q(index);
                bool differs = !part.MatchesName(partName);
                if (!differs) {
                    bool found = true;
                    return found;
                }
            }

            bool missing = false;
            return missing;
        }

        /// <summary>
        /// Value of the first part accepted by MatchesName, or "" when none is; Cookie.Parse stores
        /// that "" as is for a missing attribute.
        /// </summary>
        public static string GetCookieValue(CookieCollection parts, string partName) {
            for (int index = 0; index < parts.aR(); index++) {
                CookieParser part = (CookieParser) parts.q(index);
                bool differs = !part.MatchesName(partName);
                if (!differs) {
                    string found = part.GetValue();
                    return found;
                }
            }

            string missing = "";
            return missing;
        }

        public CookieParser(string partName, string partValue) {
            name = partName;
            value = partValue;
        }

        public void SetName(string partName) {
            name = partName;
        }

        public string GetName() {
            string result = name;
            return result;
        }

        public void SetValue(string partValue) {
            value = partValue;
        }

        public string GetValue() {
            string result = value;
            return result;
        }

        public bool MatchesName(string partName) {
            bool matches = StringHelper.w(partName, name);
            return matches;
        }

        /// <summary>
        /// Renders name="value" with the value in double quotes and no escaping.
        /// </summary>
        public override string ToString() {
            string text = name + "=\"" + value + "\"";
            return text;
        }

        /// <summary>
        /// Replaces value with its decoded form, using the charset and language found during
        /// parsing; charset stays null when the value had no charset'language' prefix.
        /// </summary>
        private void DecodeIfEncoded() {
            bool flag = encoded;
            if (!flag) {
                return;
            }

            value = CookieParser.DecodeValue(value, charset, language);
        }

        private string name = "";
        private string value = "";
        private bool encoded = false;
        private string charset;
        private string language;
    }
    
    /// <summary>
    /// Turns an error response body into a LogException. The constructor picks a JSON or XML reader
    /// from the content type, ParseBody loads the text and matches it, and BuildResult wraps the
    /// first matching rule with the accumulated message and code.
    /// </summary>
    internal class ResponseHandler {
        /// <summary>
        /// Among the pieces StringUtil.Wh returns for ';', any that starts with "charset" and
        /// splits on '=' into exactly two supplies the charset, and the last such piece wins. After
        /// StringUtil.li, a type containing "json" gets the JSON parser, else one containing "xml"
        /// gets the XML reader; any other type leaves both null. ApplySettings runs even when
        /// StringUtil.lS rejects the content type.
        /// </summary>
        public ResponseHandler(string contentType, ResponseSettings settings) {
            bool flag = StringUtil.lS(contentType);
            if (!flag) {
                string[] parts = StringUtil.Wh(contentType, true, ";");
                string found = null;
                for (int index = 0; index < parts.Length; index++) {
                    flag = !parts[index].StartsWith("charset");
                    if (!flag) {
                        string[] pair = StringUtil.Wh(parts[index], true, "=");
                        flag = !(pair.Length == 2);
                        if (!flag) {
                            found = pair[1];
                        }
                    }
                }

                flag = StringUtil.lS(found);
                if (!flag) {
                    this.charset = found;
                }

                contentType = StringUtil.li(contentType);
                flag = contentType.IndexOf("json") > -1;
                if (flag) {
                    this.jsonParser = new JsonTextParser();
                    this.jsonParser.SetEnabled(true);
                    this.jsonParser.ResolveReference("CacheContent=False");
                    this.jsonParser.ResolveReference("Charset=" + this.charset);
                }
                else {
                    flag = contentType.IndexOf("xml") > -1;
                    if (flag) {
                        this.xmlReader = new InterchangeReader();
                        this.xmlReader.SetTrimEnabled(true);
                        this.xmlReader.DecodeValue("CacheContent=False");
                        this.xmlReader.DecodeValue("Charset=" + this.charset);
                    }
                }
            }

            this.ApplySettings(settings);
        }

        /// <summary>
        /// The builder serves one error only: TakeBuilder hands it out and clears it.
        /// </summary>
        public void SetRequest(ErrorReport.ErrorReportBuilder builder) {
            pendingBuilder = builder;
        }

        public string GetMessage() {
            string text = message.ToString();
            return text;
        }

        /// <summary>
        /// Falls back to a fresh builder in category ErrorCode.EMPTY when none is pending, or when
        /// the pending one was already used.
        /// </summary>
        private ErrorReport.ErrorReportBuilder TakeBuilder() {
            ErrorReport.ErrorReportBuilder taken, result;
            bool present = pendingBuilder != null;
            if (!present) {
                result = new ErrorReport.ErrorReportBuilder().SetCategory(ErrorCode.EMPTY);
            }
            else {
                taken = pendingBuilder;
                pendingBuilder = null;
                result = taken;
            }

            return result;
        }

        /// <summary>
        /// Returns null when the body matched no rule. Otherwise the accumulated message text
        /// becomes the report message, code passed through StringUtil.No with an empty fallback
        /// becomes the exception.code detail, and ExceptionFactory.ApplyOptions applies the matched
        /// rule.
        /// </summary>
        public LogException BuildResult(byte[] data, int offset, int length) {
            MatchRule rule = this.ParseBody(data, offset, length);
            bool matched = rule != null;
            LogException result;
            if (!matched) {
                result = null;
            }
            else {
                string errorCode = StringUtil.No(this.code, "");
                LogException error = ExceptionFactory.CreateBareError(this.TakeBuilder().SetMessage(this.message.ToString()).AddDetailIfNotNull("exception.code", errorCode).Build());
                ExceptionFactory.ApplyOptions(error, rule);
                result = error;
            }

            return result;
        }

        /// <summary>
        /// Decodes the bytes with the content-type charset and feeds the text to whichever reader
        /// exists. Any exception from decoding, parsing or matching returns null, as does having no
        /// reader. message, code and seenHosts persist across calls, so a second body adds to the
        /// first one's text.
        /// </summary>
        public MatchRule ParseBody(byte[] data, int offset, int length) {
            try {
                string text = StringUtil.du(data, offset, length, this.charset);
                bool flag = this.jsonParser != null;
                if (!flag) {
                    flag = this.xmlReader != null;
                    if (!flag) {
                        return null;
                    }

                    this.xmlReader.RemoveKey(text);
                }
                else {
                    this.jsonParser.ReadAndReset(text);
                }

                return this.MatchResponse();
            }
            catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Both the http.status_code and exception.code details carry the status number. The
        /// report's code comes from HttpFailure.MapErrorCode with 0 as second argument, and cause
        /// is attached.
        /// </summary>
        private LogException CreateStatusError(int status, string text, Exception cause) {
            LogException error = ExceptionFactory.CreateErrorWithCause(this.TakeBuilder().SetCode(HttpFailure.MapErrorCode(status, 0)).AddDetailIfNotNull("http.status_code", status.ToString()).AddDetailIfNotNull("exception.code", status.ToString())
                .SetMessage(text).Build(), cause);
            return error;
        }

        /// <summary>
        /// Only 429, 502, 503, 504 and 524 produce an error, each with a fixed text; any other
        /// status, such as 500, returns null.
        /// </summary>
        public LogException MapStatusCode(int status, Exception cause) {
            LogException error = null;
            bool other = status != 429;
            if (!other) {
                error = CreateStatusError(status, "HTTP 429: Too many requests", cause);
            }
            else {
                other = status != 502;
                if (!other) {
                    error = CreateStatusError(status, "HTTP 502: Bad Gateway", cause);
                }
                else {
                    other = status != 503;
                    if (!other) {
                        error = CreateStatusError(status, "HTTP 503: Service Unavailable", cause);
                    }
                    else {
                        other = status != 504;
                        if (!other) {
                            error = CreateStatusError(status, "HTTP 504: Gateway Timeout", cause);
                        }
                        else {
                            other = status != 524;
                            if (!other) {
                                error = CreateStatusError(status, "HTTP 524: A Timeout Occurred", cause);
                            }
                        }
                    }
                }
            }

            LogException result = error;
            return result;
        }

        /// <summary>
        /// JSON is used when both readers exist, though the constructor creates at most one.
        /// </summary>
        private MatchRule MatchResponse() {
            MatchRule rule;
            bool flag = jsonParser != null;
            if (!flag) {
                flag = xmlReader != null;
                if (!flag) {
                    return null;
                }

                rule = this.MatchXml();
            }
            else {
                rule = this.MatchJson();
            }

            return rule;
        }

        /// <summary>
        /// Three passes over the parsed JSON. First, the first rule whose label path exists and
        /// whose Matches accepts the text there is chosen, and later rules are not tried. Second,
        /// each primaryHosts path with text gives a "[text] " tag: it goes to message.pF while
        /// message.al() is not above 0, and to message.Su at 0 afterwards; the last such text
        /// becomes code. Third, each messagePaths text is added once, ending in ". " unless it
        /// already ends in '.'.
        /// </summary>
        private MatchRule MatchJson() {
            MatchRule rule = null;
            bool flag;
            string text;
            for (int index = 0; index < responses.n(); index++) {
                MatchRule candidate = responses.w(index);
                flag = jsonParser.HasProperty(candidate.GetLabel());
                if (flag) {
                    jsonParser.SetCurrentTag(candidate.GetLabel());
                    text = StringUtil.WR(jsonParser.GetErrorText(), true);
                    flag = !candidate.Matches(text);
                    if (!flag) {
                        rule = candidate;
                        break;
                    }
                }
            }

            for (int index = 0; index < primaryHosts.n(); index++) {
                string path = primaryHosts.w(index);
                flag = jsonParser.HasProperty(path);
                if (flag) {
                    jsonParser.SetCurrentTag(path);
                    // A node whose GetTokenType() is 5 yields no text, so it adds no tag and
                    // leaves code unchanged.
                    text = jsonParser.GetTokenType() != 5 ? StringUtil.WR(jsonParser.GetErrorText(), true) : null;
                    flag = StringUtil.lS(text);
                    if (!flag) {
                        flag = message.al() > 0;
                        if (!flag) {
                            message.pF("[" + text + "] ");
                        }
                        else {
                            message.Su(0, "[" + text + "] ");
                        }

                        code = text;
                    }
                }
            }

            for (int index = 0; index < messagePaths.n(); index++) {
                string path = messagePaths.w(index);
                flag = jsonParser.HasProperty(path);
                if (flag) {
                    jsonParser.SetCurrentTag(path);
                    text = StringUtil.WR(jsonParser.GetErrorText(), true);
                    flag = !StringUtil.lS(text);
                    if (!flag) {
                        // When StringUtil.lS rejects the node's own text, its children are
                        // searched instead; joinAll, which starts false, selects joining every
                        // child text rather than taking the first.
                        text = this.joinAll ? ResponseHandler.JoinText(jsonParser) : ResponseHandler.FindFirstText(jsonParser);
                    }

                    // seenHosts holds texts already added, so the same message found under two
                    // paths, or in two bodies, is added once.
                    flag = StringUtil.lS(text) || this.seenHosts.Contains(text);
                    if (!flag) {
                        message.pF(text + (text.EndsWith(".") ? " " : ". "));
                        this.seenHosts.Add(text);
                    }
                }
            }

            MatchRule result = rule;
            return result;
        }

        /// <summary>
        /// Depth-first search of the current node's children, addressed as path/[1], path/[2] and
        /// so on. It descends into a child whose own text StringUtil.lS rejects, and stops at the
        /// first accepted text. The tag is set back to path before returning so the caller's
        /// position is unchanged. With no children it returns null.
        /// </summary>
        private static string FindFirstText(JsonTextParser parser) {
            string found = null;
            string path = parser.GetNodeValue();
            for (int index = 0; index < parser.GetItemCount(); index++) {
                parser.SetCurrentTag(path + "/[" + (index + 1) + "]");
                bool blank = StringUtil.lS(parser.GetErrorText());
                if (!blank) {
                    found = parser.GetErrorText();
                }
                else {
                    found = ResponseHandler.FindFirstText(parser);
                }

                blank = StringUtil.lS(found);
                if (!blank) {
                    break;
                }
            }

            parser.SetCurrentTag(path);
            string result = found;
            return result;
        }

        /// <summary>
        /// Same walk as FindFirstText, but instead of stopping it hands each accepted child text,
        /// followed by " ", to builder.pF. A nested JoinText result is handed over the same way,
        /// and builder.ToString() is returned after the tag is set back to path.
        /// </summary>
        private static string JoinText(JsonTextParser parser) {
            HtmlWriter builder = new HtmlWriter();
            string path = parser.GetNodeValue();
            int count = parser.GetItemCount();
            for (int index = 0; index < count; index++) {
                parser.SetCurrentTag(path + "/[" + (index + 1) + "]");
                bool blank = StringUtil.lS(parser.GetErrorText());
                if (!blank) {
                    builder.pF(parser.GetErrorText()).pF(" ");
                }
                else {
                    builder.pF(ResponseHandler.JoinText(parser));
                }
            }

            parser.SetCurrentTag(path);
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Mirrors MatchJson for XML, using IsPresent and SetDelimiter to locate nodes and
        /// StringUtil.la instead of StringUtil.WR for tag texts. primaryHosts and messagePaths
        /// entries may also name an attribute after '@', read through ExtractValue instead of the
        /// element text from GetQuoteChar.
        /// </summary>
        private MatchRule MatchXml() {
            MatchRule rule = null;
            bool flag;
            string text;
            string path;
            string attribute;
            for (int index = 0; index < responses.n(); index++) {
                MatchRule candidate = responses.w(index);
                flag = this.xmlReader.IsPresent(candidate.GetLabel());
                if (flag) {
                    this.xmlReader.SetDelimiter(candidate.GetLabel());
                    text = StringUtil.WR(this.xmlReader.GetQuoteChar(), true);
                    flag = !candidate.Matches(text);
                    if (!flag) {
                        rule = candidate;
                        break;
                    }
                }
            }

            for (int index = 0; index < primaryHosts.n(); index++) {
                string entry = primaryHosts.w(index);
                path = entry;
                attribute = null;
                // The '@' split applies only when '@' occurs and is not the last character. For
                // "error@code" the '@' is at index 5 of 10, so the bounds 0 to 5 and 6 onward are
                // used, while "error@" is used whole as a path.
                flag = entry.IndexOf('@') <= -1 || (!(entry.IndexOf('@') < entry.Length - 1));
                if (!flag) {
                    path = StringHelper.b(entry, 0, entry.IndexOf('@'));
                    attribute = StringHelper.e(entry, entry.IndexOf('@') + 1);
                }

                flag = this.xmlReader.IsPresent(path);
                if (flag) {
                    this.xmlReader.SetDelimiter(path);
                    text = "";
                    flag = attribute != null;
                    if (!flag) {
                        text = StringUtil.la(this.xmlReader.GetQuoteChar());
                    }
                    else {
                        text = StringUtil.la(this.xmlReader.ExtractValue(attribute));
                    }

                    flag = StringUtil.lS(text);
                    if (!flag) {
                        flag = message.al() <= 0;
                        if (!flag) {
                            message.Su(0, "[" + text + "] ");
                        }
                        else {
                            message.pF("[" + text + "] ");
                        }

                        code = text;
                    }
                }
            }

            for (int index = 0; index < messagePaths.n(); index++) {
                string entry = messagePaths.w(index);
                // For message paths, the full entry must be present before the '@' split, and the
                // element part is then checked again.
                flag = !this.xmlReader.IsPresent(entry);
                if (!flag) {
                    path = entry;
                    attribute = null;
                    flag = entry.IndexOf('@') <= -1 || (!(entry.IndexOf('@') < entry.Length - 1));
                    if (!flag) {
                        path = StringHelper.b(entry, 0, entry.IndexOf('@'));
                        attribute = StringHelper.e(entry, entry.IndexOf('@') + 1);
                    }

                    flag = !this.xmlReader.IsPresent(path);
                    if (!flag) {
                        this.xmlReader.SetDelimiter(path);
                        text = "";
                        flag = attribute != null;
                        if (!flag) {
                            text = StringUtil.la(this.xmlReader.GetQuoteChar());
                        }
                        else {
                            text = StringUtil.la(this.xmlReader.ExtractValue(attribute));
                        }

                        flag = StringUtil.lS(text) || this.seenHosts.Contains(text);
                        if (!flag) {
                            message.pF(text + (text.EndsWith(".") ? " " : ". "));
                            this.seenHosts.Add(text);
                        }
                    }
                }
            }

            MatchRule result = rule;
            return result;
        }

        /// <summary>
        /// Takes the tag paths, message paths and match rules from settings through gT, gb and TZ.
        /// </summary>
        private void ApplySettings(ResponseSettings settings) {
            this.primaryHosts = settings.gT();
            this.messagePaths = settings.gb();
            responses = settings.TZ();
        }

        /// <summary>
        /// Kept when the content type names no usable charset; also passed to the reader as its
        /// Charset setting.
        /// </summary>
        private string charset = "utf-8";
        private InterchangeReader xmlReader = null;
        protected internal ValueList<string> primaryHosts;
        protected internal ValueList<string> messagePaths;
        private JsonTextParser jsonParser = null;
        protected internal ValueList<MatchRule> responses;
        /// <summary>
        /// Last tag text found through a primaryHosts path; null until then, and reported through
        /// the exception.code detail.
        /// </summary>
        private string code = null;
        private HtmlWriter message = new HtmlWriter();
        private ErrorReport.ErrorReportBuilder pendingBuilder = null;
        /// <summary>
        /// Message texts already added to message, used to suppress repeats across all paths and
        /// calls.
        /// </summary>
        internal ValueList<string> seenHosts = new ValueList<string>();
        private bool joinAll = false;
    }
}

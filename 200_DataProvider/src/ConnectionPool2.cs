/*
 * Keeps a bounded pool of ConnectionSession objects for one provider, catalog and schema.
 * totalCount counts every live session and is capped by MaxPoolSize. Idle sessions sit in a queue,
 * and the semaphore holds one permit per queued session. AcquireConnection creates a session when
 * none is idle and the cap allows it, and otherwise waits for a permit and dequeues a session.
 * ReleaseConnection either destroys the session or queues it and adds a permit. The first session
 * created applies the stored properties, and the pool keeps the properties that session reports
 * for every later session.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;

namespace DataProvider {

	internal class ConnectionPool2 {
		/// <summary>
		/// One Random per thread, created lazily, which supplies the jitter in IsIdleExpired.
		/// </summary>
		[ThreadStatic]
		private static Random random;

		private string providerName;
		private string initialCatalog;
		private string initialSchema;
		private PoolOptions options;
		private Semaphore semaphore;
		private int idleCount;
		private int totalCount;
		private bool shutdown;
		private IKeyLookup sessionFactory;
		internal DbConnectionStringBuilder connectionStringBuilder;
		/// <summary>
		/// Starts as a copy of the constructor settings and is replaced after the first session
		/// opens.
		/// </summary>
		private CookieJar properties = new CookieJar();
		private object syncRoot = new object();
		private ResultList<ConnectionSession> sessions = new ResultList<ConnectionSession>();
		private Queue<ConnectionSession> idleSessions = new Queue<ConnectionSession>();

		public ConnectionPool2(string providerName, string initialSchema, string initialCatalog, CookieJar settings, PoolOptions options, IKeyLookup sessionFactory, IOptionWriter listener) {
			this.options = options;
			this.sessionFactory = sessionFactory;
			if (StringUtil.vO(providerName)) {
				this.providerName = "Data Provider";
			} else {
				this.providerName = providerName;
			}
			this.initialCatalog = initialCatalog;
			this.initialSchema = initialSchema;
			ConnectionStringEnumerator keys = settings.W();
			while (keys.ie()) {
				string key = (string)keys.ib();
				properties.U(key, settings.Y(key));
			}
			idleCount = 0;
			totalCount = 0;
			// The semaphore starts with no permits because the idle queue starts empty, and it can
			// hold at most MaxPoolSize permits.
			semaphore = new Semaphore(0, options.MaxPoolSize);
			shutdown = false;
			CreateInitialConnections(listener);
		}

		public ConnectionSession AcquireConnection(IOptionWriter listener) {
			if (shutdown) {
				return null;
			}
			ConnectionSession session = null;
			lock (syncRoot) {
				// The wait for an idle session happens inside syncRoot, so other callers of
				// AcquireConnection block on the lock until it ends.
				if (idleCount == 0 && totalCount < options.MaxPoolSize) {
					session = CreateSession(listener);
				}
				if (session == null) {
					session = WaitForIdleSession(options.AcquireTimeout);
				}
			}
			// Shutdown is checked again because it may have been set during the wait, and a
			// session obtained by then is destroyed.
			if (shutdown) {
				if (session != null) {
					DestroySession(session);
				}
				return null;
			}
			if (session != null) {
				bool failed = false;
				if (options.ValidateOnAcquire) {
					try {
						session.Flush2();
					} catch (Exception) {
						failed = true;
					}
				}
				// A session in StateReady, a dirty session, or one that failed validation is
				// swapped for a freshly opened replacement.
				if (session.GetState() == ConnectionSession.StateReady || session.IsDirty() || failed) {
					session = ReplaceSession(session, listener);
				}
			}
			if (session == null) {
				throw new DetailedException("EvdeFenPooledConnection", "Timeout exceeded when opening pooled connection.");
			}
			session.SetState(ConnectionSession.StateLoading);
			// The stored time is the current clock plus LifetimeSeconds.
			session.SetLastUsed(options.LifetimeSeconds + Clock.r());
			return session;
		}

		public void ReleaseConnection(ConnectionSession session) {
			if (shutdown) {
				DestroySession(session);
				return;
			}
			if (!options.PoolingEnabled) {
				DestroySession(session);
				return;
			}
			// Sessions in StateReady, sessions past the idle timeout, and every session when
			// pooling is off or the pool is shut down are closed instead of being reused.
			if (session.GetState() == ConnectionSession.StateReady) {
				DestroySession(session);
				return;
			}
			if (options.IdleTimeout > 0 && IsIdleExpired(session, options.IdleTimeout)) {
				DestroySession(session);
				return;
			}
			session.SetLastUsed(options.LifetimeSeconds + Clock.r());
			session.SetState(ConnectionSession.StateNone);
			session.GetHeaderInfo().eM();
			// The session is queued and counted before the permit is released, so a waiter that
			// gets the permit always finds a session to dequeue.
			lock (idleSessions) {
				idleSessions.Enqueue(session);
				Interlocked.Increment(ref idleCount);
			}
			try {
				semaphore.Release();
			} catch (Exception ex) {
				throw new Exception("[ConnectionPool] Failed to release semaphore, error: " + StringUtil.xB(ex), ex);
			}
		}

		public bool IsShutdown() {
			return shutdown;
		}

		public void Shutdown() {
			shutdown = true;
		}

		public void Clear() {
			// Each destroyed session also takes its semaphore permit, so the count stays matched
			// with the queue.
			lock (idleSessions) {
				// WaitOne(0) does not block, so the loop stops as soon as no permit is free, even
				// if sessions remain in the queue.
				while (idleSessions.Count > 0 && semaphore.WaitOne(0)) {
					ConnectionSession session = idleSessions.Dequeue();
					Interlocked.Decrement(ref idleCount);
					try {
						DestroySession(session);
					} catch (Exception) {
					}
				}
			}
		}

		public int PruneIdleConnections() {
			if (options.LifetimeSeconds <= 0) {
				return 0;
			}
			int count = idleCount;
			if (options == null || !options.PoolingEnabled || count == 0) {
				return 0;
			}
			// Takes each currently idle session once, with a wait timeout of 1. Sessions whose
			// Open() value is earlier than the clock are destroyed, and the rest go to the back of
			// the queue. Exceptions are ignored, and the method returns the remaining idle count.
			for (int n = 0; n < count; n++) {
				if (idleCount > 0) {
					try {
						ConnectionSession session = WaitForIdleSession(1);
						if (session != null) {
							if (session.Open() < Clock.r()) {
								DestroySession(session);
							} else {
								ReturnToIdle(session);
							}
						}
					} catch (Exception) {
					}
				}
			}
			return idleCount;
		}

		private static bool IsIdleExpired(ConnectionSession session, int idleTimeout) {
			// Adds up to 20% random jitter so that idle sessions do not all expire at once. For
			// example, an idle timeout of 100 gives a timeout from 100 to 119. Below 5, the jitter
			// is always 0 because Random.Next(0) returns 0.
			int timeout = idleTimeout + GetRandom().Next((int)(idleTimeout * 0.2));
			return session.GetCreationTime() + timeout < Clock.r();
		}

		private static Random GetRandom() {
			if (random == null) {
				random = new Random();
			}
			return random;
		}

		private void ReturnToIdle(ConnectionSession session) {
			lock (idleSessions) {
				idleSessions.Enqueue(session);
				Interlocked.Increment(ref idleCount);
			}
			semaphore.Release();
		}

		private ConnectionSession WaitForIdleSession(int timeout) {
			bool acquired = false;
			ConnectionSession session = null;
			long deadline = timeout + Clock.r();
			// A timeout of zero or less waits in 20 ms slices until a permit arrives, without
			// checking shutdown in the loop. A positive timeout stops when the deadline passes or
			// shutdown is set.
			while (timeout <= 0 || (deadline > Clock.r() && !shutdown)) {
				try {
					if (timeout > 0) {
						acquired = semaphore.WaitOne(timeout);
					} else {
						acquired = semaphore.WaitOne(20);
					}
					if (acquired) {
						break;
					}
				} catch (ThreadInterruptedException) {
				}
			}
			if (shutdown) {
				return null;
			}
			if (acquired) {
				lock (idleSessions) {
					Interlocked.Decrement(ref idleCount);
					session = idleSessions.Dequeue();
				}
			}
			return session;
		}

		private ConnectionSession CreateSession() {
			return CreateSession(null);
		}

		private ConnectionSession CreateSession(IOptionWriter listener) {
			bool first = false;
			ConnectionSession session = null;
			// The slot is reserved under the sessions lock, so concurrent creators cannot exceed
			// MaxPoolSize. Only the creator that raises the count to 1 treats its session as the
			// first.
			lock (sessions) {
				if (totalCount >= options.MaxPoolSize) {
					return null;
				}
				int count = Interlocked.Increment(ref totalCount);
				if (count == 1) {
					first = true;
				}
				if (sessionFactory == null) {
					session = new ConnectionSession(providerName);
				} else {
					session = sessionFactory.c(providerName);
				}
				sessions.Add(session);
			}
			try {
				session.SetInitialSchema(initialSchema);
				session.SetLastUsed(options.LifetimeSeconds + Clock.r());
				session.SetCatalog(this);
				session.SetInitialCatalog(initialCatalog);
				session.SetTraceListener(listener);
				// The key is lowercased before the lookup.
				bool configOnly = StringUtil.tX((string)properties.Y("DriverConfigOnly".ToLower()), false);
				if (configOnly) {
					session.GetSettings().B(true);
				}
				if (first) {
					ApplyProperties(session);
					properties = session.RollbackTransaction();
				} else {
					session.ImportProperties(properties);
				}
				((ConnectionContext)session).Open();
			} catch (Exception) {
				// DestroySession also gives back the slot reserved above before the exception is
				// rethrown.
				DestroySession(session);
				throw;
			}
			return session;
		}

		private void DestroySession(ConnectionSession session) {
			try {
				session.Close();
			} catch (Exception) {
			}
			lock (sessions) {
				sessions.Remove(session);
				Interlocked.Decrement(ref totalCount);
			}
		}

		/// <summary>
		/// The replacement copies the pool properties and one setting from the old session. If the
		/// open fails, the new session is closed, the old one is destroyed and the exception is
		/// rethrown. On success, the old session's slot is released and a new one is counted, so
		/// totalCount ends where it started.
		/// </summary>
		private ConnectionSession ReplaceSession(ConnectionSession oldSession, IOptionWriter listener) {
			ConnectionSession session;
			if (sessionFactory == null) {
				session = new ConnectionSession(providerName);
			} else {
				session = sessionFactory.c(providerName);
			}
			session.SetInitialSchema(initialSchema);
			session.SetLastUsed(options.LifetimeSeconds + Clock.r());
			session.SetCatalog(this);
			session.SetInitialCatalog(initialCatalog);
			session.ImportProperties(properties);
			session.GetSettings().B(oldSession.GetSettings().s());
			session.SetTraceListener(listener);
			// If the open fails, the new session is closed and the old one destroyed.
			try {
				((ConnectionContext)session).Open();
			} catch (Exception) {
				try {
					session.Close();
				} catch (Exception) {
				}
				DestroySession(oldSession);
				throw;
			}
			lock (sessions) {
				DestroySession(oldSession);
				sessions.Add(session);
				Interlocked.Increment(ref totalCount);
			}
			return session;
		}

		/// <summary>
		/// Each startup session goes through ReleaseConnection, so it enters the idle queue with a
		/// permit only when pooling is enabled.
		/// </summary>
		private void CreateInitialConnections(IOptionWriter listener) {
			for (int n = 0; n < options.MinPoolSize; n++) {
				ConnectionSession session = CreateSession(listener);
				if (session != null) {
					ReleaseConnection(session);
				}
			}
		}

		private void ApplyProperties(ConnectionSession session) {
			ConnectionStringEnumerator keys = properties.W();
			while (keys.ie()) {
				string key = (string)keys.ib();
				session.SetConnectionProperty(key, properties.Y(key));
			}
		}

		public int EnsureMinimumConnections() {
			if (options.MinPoolSize <= 0) {
				return 0;
			}
			if (totalCount >= options.MinPoolSize) {
				return 0;
			}
			// For example, MinPoolSize 5 with 3 live sessions tries to create 2. Failures are
			// ignored, so the returned count is the number attempted, not the number created.
			int missing = options.MinPoolSize - totalCount;
			for (int n = 0; n < missing; n++) {
				try {
					ConnectionSession session = CreateSession();
					if (session != null) {
						ReleaseConnection(session);
					}
				} catch (Exception) {
				}
			}
			return missing;
		}

		internal void SetConnectionStringBuilder(DbConnectionStringBuilder builder) {
			// Only the first builder supplied is kept, and later calls are ignored.
			if (connectionStringBuilder == null) {
				connectionStringBuilder = builder;
			}
		}
	}
}

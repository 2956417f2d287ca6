/*
 * Runs a bounded pool of DefaultConnectionContext objects, plus a timer that maintains every pool
 * in the process. GetConnection waits on an optional semaphore, then TakeConnection reuses the
 * newest idle connection or creates one. ReturnConnection puts the connection back at the head of
 * the idle list or closes it. One static PruneScheduler runs each registered pool's PruneTask
 * every 3000 ms. Prune closes idle connections past their lifetime or idle limits and refills the
 * pool. The idle list's monitor guards both the list and connectionCount. Callers must call
 * Initialize before GetConnection, and Shutdown stops new checkouts and closes idle connections.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;

namespace QueryRewriting
{
	internal sealed partial class ConnectionPool
	{
		/// <summary>
		/// Shared timer driver for all pools. The timer exists only while at least one registration
		/// is outstanding, and the first Register starts it.
		/// </summary>
		private sealed class PruneScheduler
		{
			/// <summary>
			/// Creates the timer on the first registration, firing immediately and then every 3000
			/// ms. Each call counts once toward the registrations that Unregister later reverses.
			/// </summary>
			public void Register(ConnectionPool.PruneTask task)
			{
				bool lockTaken = false;
				object syncObject = default(object);
				try {
					Monitor.Enter(syncObject = this.syncRoot, ref lockTaken);
					if (this.timer == null)
						this.timer = new Timer(new TimerCallback(this.OnTimer), null, 0, 3000);
					this.registrationCount++;
					if (task != null)
						this.tasks.AddLast(task);
				}
				finally {
					if (lockTaken)
						Monitor.Exit(syncObject);
				}
			}

			/// <summary>
			/// The cancel flag is set before the lock is taken, so a tick already running skips and
			/// removes this task. The count is clamped at zero, so extra Unregister calls cannot
			/// make it negative. The timer is disposed only when the last registration goes away.
			/// </summary>
			public void Unregister(ConnectionPool.PruneTask task)
			{
				if (task != null)
					task.MarkCancelled();
				bool lockTaken = false;
				object syncObject = default(object);
				try {
					Monitor.Enter(syncObject = this.syncRoot, ref lockTaken);
					this.registrationCount = Math.Max(0, this.registrationCount - 1);
					if (this.registrationCount > 0) {
						return;
					}
					if (this.timer != null) {
						this.timer.Dispose();
						this.timer = null;
					}
				}
				finally {
					if (lockTaken)
						Monitor.Exit(syncObject);
				}
			}

			/// <summary>
			/// Timer callback. The running flag makes an overlapping tick return at once instead of
			/// walking the list twice at the same time.
			/// </summary>
			private void OnTimer(object state)
			{
				object syncObject = default(object);
				bool lockTaken = false;
				try {
					Monitor.Enter(syncObject = this.syncRoot, ref lockTaken);
					if (this.running) {
						return;
					}
					this.running = true;
				}
				finally {
					if (lockTaken)
						Monitor.Exit(syncObject);
				}
				// The list is walked without holding the lock, and the lock is taken only to move
				// to the next node or unlink one. RunPrune therefore runs without holding
				// syncRoot. The walk stops early once Unregister has cleared the timer.
				var node = this.tasks.First;
				LinkedListNode<ConnectionPool.PruneTask> removed = null;
				try {
					while (this.timer != null && node != null) {
						if (node.Value.IsCancelled()) {
							bool removeLockTaken = false;
							try {
								Monitor.Enter(syncObject = this.syncRoot, ref removeLockTaken);
								// The next node is read before Remove, because a removed node's
								// Next is no longer usable.
								removed = node;
								node = node.Next;
								this.tasks.Remove(removed);
							}
							finally {
								if (removeLockTaken)
									Monitor.Exit(syncObject);
							}
						}
						else {
							node.Value.RunPrune();
							bool advanceLockTaken = false;
							try {
								Monitor.Enter(syncObject = this.syncRoot, ref advanceLockTaken);
								node = node.Next;
							}
							finally {
								if (advanceLockTaken)
									Monitor.Exit(syncObject);
							}
						}
					}
				}
				finally {
					// Clears running in a finally block, so an exception during the walk does not
					// stop every later tick from running.
					bool resetLockTaken = false;
					try {
						Monitor.Enter(syncObject = this.syncRoot, ref resetLockTaken);
						this.running = false;
					}
					finally {
						if (resetLockTaken)
							Monitor.Exit(syncObject);
					}
				}
			}

			private static readonly int Interval = 3000;
			private readonly object syncRoot = new object();
			private Timer timer;
			private int registrationCount;
			private bool running;
			private LinkedList<ConnectionPool.PruneTask> tasks = new LinkedList<ConnectionPool.PruneTask>();
		}

		/// <summary>
		/// Parsed pool limits filled in by LoadSettings. RetriesLeft counts down from MaxRetries in
		/// Prune's refill loop and resets after each successful creation.
		/// </summary>
		public sealed class PoolSettings
		{
			public PoolSettings()
			{
			}

			public static readonly String PoolMaxSizeKey = "poolmaxsize";
			public static readonly String PoolMinSizeKey = "poolminsize";
			public static readonly String PoolWaitTimeKey = "poolwaittime";
			public static readonly String ConnectionLifetimeKey = "connectionlifetime";
			public static readonly String PoolIdleTimeoutKey = "poolidletimeout";
			public static readonly String TestPooledConnectionKey = "testpooledconnection";
			public static readonly int DefaultMaxRetries = 4;
			public int MaxSize;
			public int MinSize;
			public int WaitTime;
			public int LifeTime;
			public int IdleTimeout;
			public int MaxRetries;
			public int RetriesLeft;
			public bool TestOnRelease;
		}

		/// <summary>
		/// Links one pool to the scheduler. The scheduler drops it on the first tick after
		/// MarkCancelled.
		/// </summary>
		private sealed class PruneTask
		{
			private readonly ConnectionPool pool;
			private bool cancelled;
			public PruneTask(ConnectionPool owner)
			{
				pool = owner;
			}
			/// <summary>
			/// Swallows every exception, so a failing pool cannot end the scheduler's walk over the
			/// other pools.
			/// </summary>
			public void RunPrune()
			{
				try {
					ConnectionPool.Prune(pool);
				}
				catch (Exception) {
				}
			}

			public void MarkCancelled()
			{
				this.cancelled = true;
			}

			public bool IsCancelled()
			{
				var result = this.cancelled;
				return result;
			}
		}

		/// <summary>
		/// When StringUtil.uu(name) holds, the provider name falls back to "Data Provider". The
		/// semaphore and parsed limits are not set up until Initialize runs.
		/// </summary>
		public ConnectionPool(string name, string connectionString, string poolIdentity, ColumnEncodings settings)
		{
			if (StringUtil.uu(name))
				this.providerName = "Data Provider";
			else
				this.providerName = name;
			this.connectionString = connectionString;
			this.poolIdentity = poolIdentity;
			this.settings = settings;
			this.poolSettings = new ConnectionPool.PoolSettings();
			this.connectionFactory = null;
			this.idleConnections = new LinkedList<DefaultConnectionContext>();
			this.connectionCount = 0;
			this.pruneTask = new ConnectionPool.PruneTask(this);
		}

		/// <summary>
		/// Must run before GetConnection. The semaphore's initial and maximum count are both
		/// MinSize, so MinSize 5 allows five holders at once. With MinSize 0 there is no semaphore,
		/// and acquisition is never blocked here.
		/// </summary>
		public void Initialize()
		{
			ConnectionPool.LoadSettings(this.poolSettings, this.settings);
			if (poolSettings.MinSize > 0)
				this.semaphore = new Semaphore(poolSettings.MinSize, poolSettings.MinSize);
			else
				this.semaphore = null;
			Scheduler.Register(this.pruneTask);
		}

		/// <summary>
		/// Loops until it returns a connection, returns null on shutdown, or throws on timeout. The
		/// deadline is derived from IdleTimeout, and with IdleTimeout 0 the loop has no deadline.
		/// </summary>
		public DefaultConnectionContext GetConnection()
		{
			long deadline = 0L;
			if (this.poolSettings.IdleTimeout > 0)
				deadline = ArrayUtil.h() + (long)this.poolSettings.IdleTimeout;
			if (this.observer != null)
				this.observer.v(this);
			while (true) {
				if (this.observer != null)
					this.observer.r(this, this.shuttingDown ? "SHUTDOWN" : "OK");
				if (this.shuttingDown) {
					if (this.observer != null)
						this.observer.j(this, null, "SHUTDOWN");
					return null;
				}
				if (deadline > 0L && ArrayUtil.h() > deadline) {
					if (this.observer != null)
						this.observer.j(this, null, "TIMEOUT");
					throw CacheErrorFactory.W(ErrorCode.GeneralError, "Timeout exceeded when opening pooled connection.", new object[]{
					});
				}
				// The wait is the time left plus one, so it is at least 1. Example: 400 left gives
				// WaitOne(401). Without a deadline each attempt waits 20 and retries.
				long wait;
				if (deadline > 0L)
					wait = System.Math.Max(0L, deadline - (long)ArrayUtil.h()) + 1L;
				else
					wait = (long)20;
				var acquired = true;
				if (this.semaphore != null) {
					if (this.observer != null)
						this.observer.x(this, wait, "OK");
					acquired = this.semaphore.WaitOne((int)wait);
					if (this.observer != null)
						this.observer.F(this, wait, acquired ? "OK" : "TIMEOUT");
				}
				// A failed semaphore wait just loops again, and the deadline check at the top then
				// decides between a timeout and another try.
				if (acquired == false) {
					continue;
				}
				try {
					if (this.shuttingDown) {
						if (this.observer != null)
							this.observer.j(this, null, "ACQUIRE_SHUTDOWN");
						return null;
					}
					var connection = this.TakeConnection();
					// Shutdown may have begun while TakeConnection ran. The connection just taken
					// is then closed instead of handed out.
					if (this.shuttingDown) {
						if (this.observer != null)
							this.observer.t(this, connection, "ACQUIRE_SHUTDOWN");
						ConnectionPool.CloseQuietly(connection);
						if (this.observer != null)
							this.observer.O(this, connection, "ACQUIRE_SHUTDOWN");
						if (this.observer != null)
							this.observer.j(this, connection, "ACQUIRE_SHUTDOWN");
						return null;
					}
					// Null means the pool is at its size limit, so the loop tries again.
					if (connection == null)
						continue;
					connection.k(DefaultConnectionContext.w);
					connection.Ml();
					if (this.observer != null)
						this.observer.j(this, connection, "OK");
					return connection;
				}
				catch (Exception ex) {
					ExceptionScope.Log(ex);
					if (this.observer != null)
						this.observer.j(this, null, "FAILED");
					if (this.semaphore != null)
						this.semaphore.Release();
					throw;
				}
			}
		}

		/// <summary>
		/// A null connection is only reported. During shutdown the connection is closed directly. A
		/// connection already in state DefaultConnectionContext.e is ignored. Every other
		/// connection is stamped, processed, and either recycled or closed.
		/// </summary>
		public void ReturnConnection(DefaultConnectionContext connection)
		{
			if (this.observer != null)
				this.observer.f(this, connection);
			if (connection == null) {
				if (this.observer != null)
					this.observer.N(this, connection, "NULL_CONN");
			}
			else if (this.shuttingDown) {
				if (this.observer != null)
					this.observer.t(this, connection, "RELEASE_SHUTDOWN");
				connection.v();
				if (this.observer != null)
					this.observer.O(this, connection, "RELEASE_SHUTDOWN");
				if (this.observer != null)
					this.observer.N(this, connection, "SHUTDOWN");
			}
			else if (connection.t() == DefaultConnectionContext.e) {
				if (this.observer != null)
					this.observer.N(this, connection, "IDLE_CONN");
			}
			else {
				var discard = false;
				// Records the return time from ArrayUtil.h(). If Up().KH() throws, M(true) is
				// called. The i() check below then decides whether the connection is discarded.
				connection.u(ArrayUtil.h());
				try {
					connection.Up().KH();
				}
				catch (Exception) {
					connection.M(true);
				}
				connection.MC();
				var lockTaken = false;
				try {
					Monitor.Enter(this.idleConnections, ref lockTaken);
					connection.k(DefaultConnectionContext.e);
					// A discarded connection leaves connectionCount at once under the lock. It is
					// closed only after the lock is released, so closing never blocks other
					// threads using the pool.
					if (connection.i() || ConnectionPool.IsLifetimeExpired(connection, this.poolSettings.WaitTime)) {
						discard = true;
						connectionCount--;
					}
					else {
						if (observer != null)
							observer.U(this, connection, "RELEASE");
						// Added at the head, so TakeConnection reuses the most recently returned
						// connection and the oldest ones drift to the tail, where Prune scans
						// first.
						this.idleConnections.AddFirst(connection);
						if (this.observer != null)
							this.observer.m(this, connection, "RELEASE");
					}
				}
				finally {
					if (lockTaken)
						Monitor.Exit(this.idleConnections);
				}
				// Released whether the connection was kept or discarded, matching the acquire made
				// in GetConnection.
				if (this.semaphore != null) {
					this.semaphore.Release();
					if (this.observer != null)
						this.observer.W(this, 1, "RELEASE");
				}
				if (discard) {
					if (this.observer != null)
						this.observer.t(this, connection, connection.i() ? "RESET_CONN" : "LIFE_TIME");
					ConnectionPool.CloseQuietly(connection);
					if (this.observer != null)
						this.observer.O(this, connection, connection.i() ? "RESET_CONN" : "LIFE_TIME");
				}
				if (observer != null)
					observer.N(this, connection, discard ? connection.i() ? "RESET_CONN" : "LIFE_TIME" : "RECYCLED");
			}
		}

		public void SetConnectionFactory(ConnectionFactory factory)
		{
			connectionFactory = factory;
		}

		public void SetObserver(IRecordWriter value)
		{
			observer = value;
		}

		/// <summary>
		/// Unregisters from the scheduler before setting shuttingDown, so no new prune starts after
		/// this point. Idle connections are copied out and the count is reset under the lock, then
		/// closed outside it. Connections still checked out are closed later, when ReturnConnection
		/// sees shuttingDown.
		/// </summary>
		public void Shutdown()
		{
			if (observer != null)
				observer.u(this);
			Scheduler.Unregister(this.pruneTask);
			if (this.observer != null)
				this.observer.b(this, "SHUTDOWN");
			this.shuttingDown = true;
			ValueList<DefaultConnectionContext> pending = null;
			var lockTaken = false;
			try {
				Monitor.Enter(this.idleConnections, ref lockTaken);
				if (this.idleConnections.Count > 0) {
					pending = new ValueList<DefaultConnectionContext>(this.idleConnections.Count);
					pending.N(this.idleConnections);
				}
				this.connectionCount = 0;
				this.idleConnections.Clear();
			}
			finally {
				if (lockTaken)
					Monitor.Exit(this.idleConnections);
			}
			if (pending != null) {
				if (observer != null)
					observer.C(this, "CONNECTION_CLOSING");
				using (Enumerator2<DefaultConnectionContext> items = pending.M()) {
					while (items.MoveNext()) {
						var connection = items.Current;
						if (this.observer != null)
							this.observer.t(this, connection, "SHUTDOWN");
						ConnectionPool.CloseQuietly(connection);
						if (this.observer != null)
							this.observer.O(this, connection, "SHUTDOWN");
					}
				}
				if (observer != null)
					observer.C(this, "CONNECTION_CLOSED");
			}
			if (this.observer != null)
				this.observer.p(this);
		}

		public bool IsShuttingDown()
		{
			var result = this.shuttingDown;
			return result;
		}

		internal string GetConnectionString()
		{
			var result = this.connectionString;
			return result;
		}

		internal string GetPoolIdentity()
		{
			var result = this.poolIdentity;
			return result;
		}

		internal ColumnEncodings GetSettings()
		{
			var result = this.settings;
			return result;
		}

		internal ColumnEncodings GetOwnerSettings()
		{
			var result = this.ownerSettings;
			return result;
		}

		internal void SetOwnerSettings(ColumnEncodings value)
		{
			this.ownerSettings = value;
		}

		/// <summary>
		/// Decides under the lock and does slow work outside it. Possible results are the head idle
		/// connection, a reserved slot for a new connection, or null when MinSize is positive and
		/// connectionCount has reached it.
		/// </summary>
		private DefaultConnectionContext TakeConnection()
		{
			bool create = false;
			DefaultConnectionContext connection = null;
			var lockTaken = false;
			try {
				Monitor.Enter(this.idleConnections, ref lockTaken);
				if (this.idleConnections.Count > 0) {
					if (observer != null)
						observer.x(this);
					connection = this.idleConnections.First.Value;
					this.idleConnections.RemoveFirst();
					if (this.observer != null)
						this.observer.V(this, connection);
				}
				else if (this.poolSettings.MinSize <= 0 || this.connectionCount < this.poolSettings.MinSize) {
					create = true;
					// The slot is counted before creation, so concurrent callers cannot overshoot
					// the limit. A failed creation below gives the slot back.
					this.connectionCount++;
				}
				else {
					if (observer != null)
						observer.u(this, "NORMAL_EXCEEDED");
					return null;
				}
			}
			finally {
				if (lockTaken)
					Monitor.Exit(this.idleConnections);
			}
			if (create) {
				try {
					if (observer != null)
						observer.H(this, "NORMAL");
					var created = ConnectionPool.CreatePooledConnection(this);
					if (this.observer != null)
						this.observer.q(this, created, "NORMAL");
					return created;
				}
				catch (Exception) {
					if (observer != null)
						observer.u(this, "FAILED");
					var countLockTaken = false;
					try {
						Monitor.Enter(this.idleConnections, ref countLockTaken);
						this.connectionCount--;
					}
					finally {
						if (countLockTaken)
							Monitor.Exit(this.idleConnections);
					}
					throw;
				}
			}
			// A reused connection is checked before it is handed out. If it fails the check, it is
			// closed and replaced by a new connection in the same counted slot. If that
			// replacement also fails, the slot is released and the exception propagates.
			var reason = ConnectionPool.GetPruneReason(connection, this.poolSettings);
			if (reason != PruneReason.None) {
				string reasonText = null;
				if (observer != null) {
					switch (reason) {
						case PruneReason.ResetConnection:
							reasonText = "RESET_CONN";
							break;
						case PruneReason.LifeTime:
							reasonText = "LIFE_TIME";
							break;
						case PruneReason.IdleTime:
							reasonText = "IDLE_TIME";
							break;
						case PruneReason.TestFailed:
							reasonText = "TEST_CONN";
							break;
						default:
							reasonText = "UNKNOWN";
							break;
					}
					observer.t(this, connection, reasonText);
				}
				ConnectionPool.CloseQuietly(connection);
				if (this.observer != null)
					this.observer.O(this, connection, reasonText);
				try {
					if (this.observer != null)
						this.observer.H(this, reasonText);
					connection = ConnectionPool.CreatePooledConnection(this);
					if (this.observer != null)
						this.observer.q(this, connection, reasonText);
				}
				catch (Exception) {
					if (observer != null)
						observer.u(this, "INVALIDATED");
					var countLockTaken = false;
					try {
						Monitor.Enter(this.idleConnections, ref countLockTaken);
						this.connectionCount--;
					}
					finally {
						if (countLockTaken)
							Monitor.Exit(this.idleConnections);
					}
					throw;
				}
			}
			return connection;
		}

		/// <summary>
		/// Reads each field from the key passed to nJ, using the default shown. The three time
		/// values are multiplied by 1000, so a stored 60 becomes 60000. A negative MinSize becomes
		/// 0, and MaxSize is then capped at MinSize. Example: MaxSize 10 with MinSize 4 becomes 4.
		/// </summary>
		private static void LoadSettings(ConnectionPool.PoolSettings target, ColumnEncodings source)
		{
			target.MaxSize = StringUtil.nJ((string)source.i(ConnectionPool.PoolSettings.PoolMinSizeKey), 1);
			target.MinSize = StringUtil.nJ((string)source.i(ConnectionPool.PoolSettings.PoolMaxSizeKey), 100);
			target.WaitTime = StringUtil.nJ((string)source.i(ConnectionPool.PoolSettings.ConnectionLifetimeKey), 0) * 1000;
			target.LifeTime = StringUtil.nJ((string)source.i(ConnectionPool.PoolSettings.PoolIdleTimeoutKey), 60) * 1000;
			target.IdleTimeout = StringUtil.nJ((string)source.i(ConnectionPool.PoolSettings.PoolWaitTimeKey), 60) * 1000;
			target.TestOnRelease = StringUtil.nw((string)source.i(ConnectionPool.PoolSettings.TestPooledConnectionKey), false);
			// MaxRetries and RetriesLeft start at the same value.
			target.MaxRetries = (target.RetriesLeft = ConnectionPool.GetMaxRetries(source));
			if (target.MinSize >= 0 == false)
				target.MinSize = 0;
			if (target.MaxSize <= target.MinSize == false)
				target.MaxSize = target.MinSize;
		}

		/// <summary>
		/// The factory may supply the instance. Otherwise a plain DefaultConnectionContext is
		/// built. The pool is attached through i and G before M() runs. If M() throws, the
		/// half-built connection is closed and the exception rethrown.
		/// </summary>
		private static DefaultConnectionContext CreatePooledConnection(ConnectionPool pool)
		{
			DefaultConnectionContext connection = null;
			if (pool.connectionFactory != null)
				connection = pool.connectionFactory.lc(pool.providerName);
			if (connection == null)
				connection = new DefaultConnectionContext(pool.providerName);
			connection.i(pool);
			connection.G(pool);
			if (pool.connectionFactory != null)
				pool.connectionFactory.lX(connection);
			try {
				connection.M();
			}
			catch (Exception) {
				ConnectionPool.CloseQuietly(connection);
				throw;
			}
			return connection;
		}

		/// <summary>
		/// Close errors are swallowed, so callers can always finish their bookkeeping.
		/// </summary>
		private static void CloseQuietly(DefaultConnectionContext connection)
		{
			try {
				connection.v();
			}
			catch (Exception) {
			}
		}

		/// <summary>
		/// Runs in three phases. It drops lifetime-expired idle connections, drops idle-expired
		/// ones, and then creates connections until connectionCount reaches MaxSize. All closes are
		/// deferred to the end, outside the lock. Each phase is skipped once shuttingDown is set.
		/// </summary>
		private static void Prune(ConnectionPool pool)
		{
			if (pool != null) {
				if (pool.observer != null)
					pool.observer.G(pool, "OK");
				if (pool.shuttingDown)
					return;
				var expiredCount = 0;
				var idleCount = 0;
				ValueList<DefaultConnectionContext> discarded = new ValueList<DefaultConnectionContext>();
				if (pool.poolSettings.WaitTime > 0 && !pool.shuttingDown) {
					var lifeLockTaken = false;
					try {
						Monitor.Enter(pool.idleConnections, ref lifeLockTaken);
						// Scans from the tail, where the oldest returns sit. The previous node is
						// saved before removal so the walk can continue.
						var node = pool.idleConnections.Last;
						while (pool.shuttingDown == false && node != null) {
							var previous = node.Previous;
							var connection = node.Value;
							if (ConnectionPool.IsLifetimeExpired(connection, pool.poolSettings.WaitTime)) {
								if (pool.observer != null)
									pool.observer.B(pool, connection, "LIFE_TIME");
								discarded.Add(connection);
								expiredCount++;
								pool.idleConnections.Remove(node);
								pool.connectionCount--;
							}
							node = previous;
						}
					}
					finally {
						if (lifeLockTaken)
							Monitor.Exit(pool.idleConnections);
					}
				}
				if (pool.poolSettings.LifeTime > 0 && !pool.shuttingDown) {
					var idleLockTaken = false;
					try {
						Monitor.Enter(pool.idleConnections, ref idleLockTaken);
						var node = pool.idleConnections.Last;
						while (pool.shuttingDown == false && node != null) {
							var previous = node.Previous;
							var connection = node.Value;
							if (ConnectionPool.IsIdleExpired(connection, pool.poolSettings.LifeTime)) {
								if (pool.observer != null)
									pool.observer.B(pool, connection, "IDLE_TIME");
								discarded.Add(connection);
								idleCount++;
								pool.idleConnections.Remove(node);
								pool.connectionCount--;
							}
							node = previous;
						}
					}
					finally {
						if (idleLockTaken)
							Monitor.Exit(pool.idleConnections);
					}
				}
				if (pool.poolSettings.MaxSize > 0 && !pool.shuttingDown) {
					while (pool.shuttingDown == false) {
						var sizeLockTaken = false;
						try {
							Monitor.Enter(pool.idleConnections, ref sizeLockTaken);
							// The count is read under the lock because GetConnection and
							// ReturnConnection change it at the same time.
							if (pool.connectionCount >= pool.poolSettings.MaxSize)
								break;
						}
						finally {
							if (sizeLockTaken)
								Monitor.Exit(pool.idleConnections);
						}
						// Once retries run out, ConnectionPoolManager.i().Qy receives this pool's
						// connection string and refilling stops for this tick.
						if (pool.poolSettings.RetriesLeft <= 0) {
							ConnectionPoolManager.i().Qy(pool.connectionString);
							break;
						}
						DefaultConnectionContext created = null;
						try {
							if (pool.observer != null)
								pool.observer.H(pool, "MIN_SIZE");
							created = ConnectionPool.CreatePooledConnection(pool);
							if (pool.observer != null)
								pool.observer.q(pool, created, "MIN_SIZE");
						}
						catch (Exception) {
							if (pool.observer != null)
								pool.observer.u(pool, "MIN_SIZE");
							// A failure spends one retry. created stays null, so the loop ends
							// below, and the next tick tries again.
							pool.poolSettings.RetriesLeft--;
						}
						if (created != null) {
							pool.poolSettings.RetriesLeft = pool.poolSettings.MaxRetries;
							var addLockTaken = false;
							try {
								Monitor.Enter(pool.idleConnections, ref addLockTaken);
								// Rechecked after creation because other threads may have filled
								// the pool meanwhile. A surplus connection is queued for closing
								// instead.
								if (pool.connectionCount < pool.poolSettings.MaxSize && !pool.shuttingDown) {
									if (pool.observer != null)
										pool.observer.U(pool, created, "MIN_SIZE");
									pool.idleConnections.AddFirst(created);
									pool.connectionCount++;
									if (pool.observer != null)
										pool.observer.m(pool, created, "MIN_SIZE");
								}
								else {
									discarded.Add(created);
								}
							}
							finally {
								if (addLockTaken)
									Monitor.Exit(pool.idleConnections);
							}
						}
						else {
							break;
						}
						if (pool.connectionCount >= pool.poolSettings.MaxSize) {
							break;
						}
					}
				}
				// The close reason is derived from the order connections were added. Example: with
				// expiredCount 2 and idleCount 1, indexes 0 and 1 are LIFE_TIME, index 2 is
				// IDLE_TIME, and index 3 onward is ABANDON_CONN.
				var index = 0;
				while (discarded.Count > 0) {
					var connection = discarded.RX(0);
					discarded.B(0);
					string reason = null;
					if (pool.observer != null) {
						if (index < expiredCount)
							reason = "LIFE_TIME";
						else if (index < expiredCount + idleCount)
							reason = "IDLE_TIME";
						else
							reason = "ABANDON_CONN";
						pool.observer.t(pool, connection, reason);
					}
					ConnectionPool.CloseQuietly(connection);
					if (pool.observer != null)
						pool.observer.O(pool, connection, reason);
					index++;
				}
				if (pool.observer != null)
					pool.observer.p(pool, "OK");
			}
		}

		/// <summary>
		/// Expires once N() plus the lifetime plus StringUtil.AL of a fifth of it is earlier than
		/// ArrayUtil.h(). Example: lifetime 30000 passes 6000 to AL. A lifetime of 0 or less never
		/// expires.
		/// </summary>
		private static bool IsLifetimeExpired(DefaultConnectionContext connection, int lifetime)
		{
			if (lifetime <= 0)
				return false;
			int jittered = lifetime + StringUtil.AL((int)(lifetime * 0.20));
			return connection.N() + jittered < ArrayUtil.h();
		}

		/// <summary>
		/// Expires when D() plus the timeout is earlier than ArrayUtil.h(). A timeout of 0 or less
		/// disables the check.
		/// </summary>
		private static bool IsIdleExpired(DefaultConnectionContext connection, int idleTimeout)
		{
			if (idleTimeout <= 0)
				return false;
			return connection.D() + idleTimeout < ArrayUtil.h();
		}

		/// <summary>
		/// Checks in a fixed order: the i() flag, then the WaitTime lifetime, then the LifeTime
		/// idle limit, then, if TestOnRelease is set, a B() call that must not throw. The first
		/// match wins.
		/// </summary>
		private static PruneReason GetPruneReason(DefaultConnectionContext connection, ConnectionPool.PoolSettings settings)
		{
			if (connection.i())
				return PruneReason.ResetConnection;
			if (settings.WaitTime > 0 && ConnectionPool.IsLifetimeExpired(connection, settings.WaitTime))
				return PruneReason.LifeTime;
			if (settings.LifeTime > 0 && ConnectionPool.IsIdleExpired(connection, settings.LifeTime))
				return PruneReason.IdleTime;
			if (settings.TestOnRelease) {
				try {
					connection.B();
				}
				catch (Exception) {
					return PruneReason.TestFailed;
				}
			}
			return PruneReason.None;
		}

		/// <summary>
		/// A value of 0 or more from MaximumRequestRetries is used as is, including 0. A missing
		/// value, -1, or a CodedException falls back to the LdapConnectionFactory option, then to
		/// DefaultMaxRetries (4).
		/// </summary>
		private static int GetMaxRetries(ColumnEncodings source)
		{
			int retries = 0;
			try {
				retries = StringUtil.nJ((string)source.i("MaximumRequestRetries"), -1);
			}
			catch (CodedException) {
				retries = -1;
			}
			if (retries > -1)
				return retries;
			if (LdapConnectionFactory.Options.r(ConnectionFlag.MaximumRequestRetries) > -1) {
				return LdapConnectionFactory.Options.r(ConnectionFlag.MaximumRequestRetries);
			}
			return ConnectionPool.PoolSettings.DefaultMaxRetries;
		}

		/// <summary>
		/// Only the first non-null builder is kept, and later calls are ignored.
		/// </summary>
		internal void SetConnectionStringBuilder(System.Data.Common.DbConnectionStringBuilder builder)
		{
			if (ConnectionStringBuilder == null) {
				this.ConnectionStringBuilder = builder;
			}
		}

		/// <summary>
		/// Static, so every pool in the process shares one timer.
		/// </summary>
		private static readonly ConnectionPool.PruneScheduler Scheduler = new ConnectionPool.PruneScheduler();
		private readonly ConnectionPool.PruneTask pruneTask;
		private readonly string providerName;
		private readonly string connectionString;
		private readonly string poolIdentity;
		private readonly ColumnEncodings settings;
		private readonly ConnectionPool.PoolSettings poolSettings;
		private System.Threading.Semaphore semaphore;
		private ConnectionFactory connectionFactory;
		private IRecordWriter observer;
		private bool shuttingDown;
		private ColumnEncodings ownerSettings;
		private readonly LinkedList<DefaultConnectionContext> idleConnections;
		/// <summary>
		/// Counts connections this pool owns, both idle and checked out. It is changed only while
		/// holding the idleConnections lock, except in the reset done at shutdown.
		/// </summary>
		private int connectionCount;
		internal System.Data.Common.DbConnectionStringBuilder ConnectionStringBuilder;
	}
}

/*
 * Pools provider connections for one connection string. Initialize reads size and time limits from
 * the options, creates a counting semaphore of MaxSize slots and registers the pool with one
 * timer-driven scheduler that all pools share. GetConnection waits for a slot, then takes the most
 * recently released idle connection, replacing it if stale, or opens a new one. Release puts a
 * connection back at the head of the idle list and frees its slot. A cleanup every 3 seconds
 * closes idle connections past their lifetime or idle timeout and tops the pool up to MinSize. The
 * monitor on idleConnections guards both that list and connectionCount.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Threading;
using QueryRewriting;

namespace QueryRewriting
{
	internal sealed partial class ConnectionPool3
	{
		/// <summary>
		/// Links one pool to the shared scheduler. The stopped flag lets Unregister retire the
		/// handle without touching the scheduler's list; the scheduler drops stopped handles on its
		/// next pass.
		/// </summary>
		private sealed class CleanupHandle
		{
			private readonly ConnectionPool3 pool;

			private bool stopped = false;

			public CleanupHandle(ConnectionPool3 e)
			{
				this.pool = e;
			}

			/// <summary>
			/// Swallows every exception, so a failing cleanup in one pool cannot end the timer pass
			/// for the pools that follow it.
			/// </summary>
			public void Run()
			{
				try
				{
					ConnectionPool3.Cleanup(this.pool);
				}
				catch (Exception)
				{
				}
			}

			/// <summary>
			/// Only sets the flag. The handle stays in the scheduler list until OnTimer next
			/// reaches it and removes it.
			/// </summary>
			public void Stop()
			{
				this.stopped = true;
			}

			public bool IsStopped()
			{
				bool result = this.stopped;
				return result;
			}
		}

		/// <summary>
		/// One instance is shared by all pools. It owns a single timer that calls OnTimer every
		/// 3000 ms for as long as at least one registration is outstanding.
		/// </summary>
		private sealed class CleanupScheduler
		{
			private readonly object syncRoot = new object();

			private Timer timer;

			/// <summary>
			/// Counts Register calls minus Unregister calls. It is counted separately from handles,
			/// so a null registration still keeps the timer alive.
			/// </summary>
			private int registrations = 0;

			/// <summary>
			/// Set while a pass is in progress. A tick that arrives while a slow pass is still
			/// running returns at once instead of running cleanups at the same time.
			/// </summary>
			private bool isRunning = false;

			private LinkedList<ConnectionPool3.CleanupHandle> handles = new LinkedList<ConnectionPool3.CleanupHandle>();

			private static readonly int IntervalMs = 3000;

			public void Register(ConnectionPool3.CleanupHandle d)
			{
				bool flag = false;
				try
				{
					Monitor.Enter(this.syncRoot, ref flag);
					bool flag2 = this.timer == null;
					if (flag2)
					{
						// The timer is created on the first registration with a due time of 0, so
						// the first cleanup (including the MinSize fill) starts immediately.
						this.timer = new Timer(new TimerCallback(this.OnTimer), null, 0, ConnectionPool3.CleanupScheduler.IntervalMs);
					}
					this.registrations++;
					flag2 = (d != null);
					if (flag2)
					{
						this.handles.AddLast(d);
					}
				}
				finally
				{
					bool flag4 = flag;
					if (flag4)
					{
						Monitor.Exit(this.syncRoot);
					}
				}
			}

			public void Unregister(ConnectionPool3.CleanupHandle d)
			{
				bool flag = d != null;
				if (flag)
				{
					d.Stop();
				}
				bool flag2 = false;
				try
				{
					Monitor.Enter(this.syncRoot, ref flag2);
					// Clamped at 0, so an extra Unregister cannot drive the count negative and
					// leave later registrations unable to reach zero.
					this.registrations = Math.Max(0, this.registrations - 1);
					// When the last registration goes away, the timer is disposed and nulled.
					// OnTimer checks this.timer in its loop, so a pass already running stops at
					// the next handle.
					flag = (this.registrations > 0);
					if (!flag)
					{
						flag = (this.timer != null);
						if (flag)
						{
							this.timer.Dispose();
							this.timer = null;
						}
					}
				}
				finally
				{
					bool flag4 = flag2;
					if (flag4)
					{
						Monitor.Exit(this.syncRoot);
					}
				}
			}

			/// <summary>
			/// The lock is held only to claim the running flag and to step or unlink nodes. Each
			/// handle's Run executes outside the lock, so Register and Unregister are not blocked
			/// by a slow cleanup.
			/// </summary>
			private void OnTimer(object d)
			{
				object obj = this.syncRoot;
				lock (obj)
				{
					bool flag = this.isRunning;
					if (flag)
					{
						return;
					}
					this.isRunning = true;
				}
				LinkedListNode<ConnectionPool3.CleanupHandle> linkedListNode = this.handles.First;
				LinkedListNode<ConnectionPool3.CleanupHandle> linkedListNode2 = null;
				try
				{
					while (this.timer != null && linkedListNode != null)
					{
						bool flag2 = linkedListNode.Value.IsStopped();
						if (flag2)
						{
							object obj2 = this.syncRoot;
							lock (obj2)
							{
								// The next node is captured before Remove, because a removed
								// LinkedListNode no longer links to its neighbours.
								linkedListNode2 = linkedListNode;
								linkedListNode = linkedListNode.Next;
								this.handles.Remove(linkedListNode2);
							}
						}
						else
						{
							linkedListNode.Value.Run();
							object obj3 = this.syncRoot;
							lock (obj3)
							{
								linkedListNode = linkedListNode.Next;
							}
						}
					}
				}
				finally
				{
					object obj4 = this.syncRoot;
					// Clearing the flag in finally keeps later ticks from being skipped forever if
					// a pass ends with an exception.
					lock (obj4)
					{
						this.isRunning = false;
					}
				}
			}
		}

		/// <summary>
		/// Holds the option keys that are looked up in the FPS options and the values LoadSettings
		/// derives from them. Time values are kept in milliseconds.
		/// </summary>
		public sealed class PoolSettings
		{
			public static readonly string MaxSizeKey = "poolmaxsize";

			public static readonly string MinSizeKey = "poolminsize";

			public static readonly string WaitTimeKey = "poolwaittime";

			public static readonly string LifetimeKey = "connectionlifetime";

			public static readonly string IdleTimeoutKey = "poolidletimeout";

			public static readonly string TestOnReleaseKey = "testpooledconnection";

			/// <summary>
			/// Last fallback in GetMaxRetries, used when neither the connection option nor the
			/// global option gives a value above -1.
			/// </summary>
			public static readonly int DefaultRetries = 4;

			public int MinSize;

			public int MaxSize;

			public int LifetimeMs;

			public int IdleTimeoutMs;

			public int WaitTimeMs;

			public int InitialRetries;

			/// <summary>
			/// Counts down on each failed MinSize creation in Cleanup and is reset to
			/// InitialRetries after each success. At 0, Cleanup stops creating connections.
			/// </summary>
			public int RetriesLeft;

			public bool TestOnRelease;
		}

		private readonly ConnectionPool3.CleanupHandle cleanupHandle;

		private readonly string providerName;

		private readonly string connectionString;

		private readonly string poolKey;

		private readonly FPS connectionOptions;

		private readonly ConnectionPool3.PoolSettings settings;

		/// <summary>
		/// Null when MaxSize is 0. In that case GetConnection never waits and AcquireConnection
		/// never refuses.
		/// </summary>
		private Semaphore semaphore;

		private IItemStore2 connectionFactory;

		private ILogEventWriter tracer;

		private bool isShutdown;

		private FPS activeOptions;

		private static readonly ConnectionPool3.CleanupScheduler scheduler = new ConnectionPool3.CleanupScheduler();

		/// <summary>
		/// Used LIFO: Release and the MinSize fill add at the front, AcquireConnection takes from
		/// the front, and Cleanup scans from the back, where the longest-unused connections sit.
		/// </summary>
		private readonly LinkedList<ProviderConnection> idleConnections;

		/// <summary>
		/// Counts every open connection the pool owns, both idle and handed out. It is raised
		/// before a creation starts and lowered when a connection is dropped or a creation fails.
		/// </summary>
		private int connectionCount;

		internal DbConnectionStringBuilder ConnectionStringBuilder;

		public ConnectionPool3(string d, string e, string h, FPS j)
		{
			// Falls back to the fixed provider name "Data Provider" when StringUtil2.CZ(d) returns
			// true.
			bool flag = !StringUtil2.CZ(d);
			if (flag)
			{
				this.providerName = d;
			}
			else
			{
				this.providerName = "Data Provider";
			}
			this.connectionString = e;
			this.poolKey = h;
			this.connectionOptions = j;
			this.settings = new ConnectionPool3.PoolSettings();
			this.connectionFactory = null;
			this.idleConnections = new LinkedList<ProviderConnection>();
			this.connectionCount = 0;
			this.cleanupHandle = new ConnectionPool3.CleanupHandle(this);
		}

		/// <summary>
		/// Until this runs, every setting is zero: there is no semaphore, no wait deadline and no
		/// size limit. The semaphore starts with all MaxSize slots free.
		/// </summary>
		public void Initialize()
		{
			ConnectionPool3.LoadSettings(this.settings, this.connectionOptions);
			bool flag = this.settings.MaxSize > 0;
			if (flag)
			{
				this.semaphore = new Semaphore(this.settings.MaxSize, this.settings.MaxSize);
			}
			else
			{
				this.semaphore = null;
			}
			ConnectionPool3.scheduler.Register(this.cleanupHandle);
		}

		/// <summary>
		/// Loops until it returns a connection, returns null on shutdown, or throws on timeout. A
		/// semaphore slot is taken before each acquisition and given back if the acquisition
		/// throws.
		/// </summary>
		public ProviderConnection GetConnection()
		{
			long num = 0L;
			bool flag = this.settings.WaitTimeMs > 0;
			if (flag)
			{
				// num stays 0 when WaitTimeMs is 0, which means there is no deadline and the loop
				// waits without limit.
				num = ArrayCopier.E() + (long)this.settings.WaitTimeMs;
			}
			flag = (this.tracer != null);
			if (flag)
			{
				this.tracer.d(this);
			}
			while (true)
			{
				flag = (this.tracer != null);
				if (flag)
				{
					this.tracer.WriteName(this, this.isShutdown ? "SHUTDOWN" : "OK");
				}
				flag = this.isShutdown;
				if (flag)
				{
					flag = (this.tracer != null);
					if (flag)
					{
						this.tracer.WriteValue(this, null, "SHUTDOWN");
					}
					return null;
				}
				flag = (num > 0L && ArrayCopier.E() > num);
				if (flag)
				{
					flag = (this.tracer != null);
					if (flag)
					{
						this.tracer.WriteValue(this, null, "TIMEOUT");
					}
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "Timeout exceeded when opening pooled connection.", new object[0]);
				}
				long timeout;
				flag = (num > 0L);
				if (flag)
				{
					// The wait is whatever time remains plus 1. For example, 500 left gives a wait
					// of 501, and a passed deadline gives 1, so WaitOne is never handed 0 or a
					// negative value.
					timeout = Math.Max(0L, num - ArrayCopier.E()) + 1L;
				}
				else
				{
					// Without a deadline the semaphore is polled in 20 ms slices, so a shutdown is
					// noticed within one slice.
					timeout = 20L;
				}
				bool flag2 = true;
				flag = (this.semaphore != null);
				if (flag)
				{
					flag = (this.tracer != null);
					if (flag)
					{
						this.tracer.WriteInt64(this, timeout, "OK");
					}
					// A false result skips the acquisition and goes round the loop again, where
					// the deadline check can throw.
					flag2 = this.semaphore.WaitOne((int)timeout);
					flag = (this.tracer != null);
					if (flag)
					{
						this.tracer.WriteCount(this, timeout, (flag2 ? "OK" : "TIMEOUT"));
					}
				}
				flag = flag2;
				if (flag)
				{
					try
					{
						// Shutdown is checked again after the wait, because it may have started
						// while this thread was blocked.
						flag = this.isShutdown;
						if (flag)
						{
							flag = (this.tracer != null);
							if (flag)
							{
								this.tracer.WriteValue(this, null, "ACQUIRE_SHUTDOWN");
							}
							return null;
						}
						ProviderConnection connection = this.AcquireConnection();
						// If shutdown began while the connection was being acquired, the new
						// connection is closed rather than handed to a pool that is shutting down.
						flag = this.isShutdown;
						if (flag)
						{
							flag = (this.tracer != null);
							if (flag)
							{
								this.tracer.Append(this, connection, "ACQUIRE_SHUTDOWN");
							}
							ConnectionPool3.CloseQuietly(connection);
							flag = (this.tracer != null);
							if (flag)
							{
								this.tracer.WriteFlag(this, connection, "ACQUIRE_SHUTDOWN");
							}
							flag = (this.tracer != null);
							if (flag)
							{
								this.tracer.WriteValue(this, connection, "ACQUIRE_SHUTDOWN");
							}
							return null;
						}
						// Null comes from AcquireConnection when nothing is idle and
						// connectionCount has reached MaxSize; the loop then retries.
						flag = (connection == null);
						if (flag)
						{
							continue;
						}
						// Marks the connection as handed out. Release compares against PrimaryMode
						// to tell a returned connection apart from one already released.
						connection.SetTimeout(ProviderConnection.SecondaryMode);
						flag = (this.tracer != null);
						if (flag)
						{
							this.tracer.WriteValue(this, connection, "OK");
						}
						return connection;
					}
					catch (Exception ex)
					{
						DisposableGuard.Observe(ex);
						flag = (this.tracer != null);
						if (flag)
						{
							this.tracer.WriteValue(this, null, "FAILED");
						}
						// Gives back the slot taken above, so a failed open does not permanently
						// shrink the number of connections that can be obtained.
						flag = (this.semaphore != null);
						if (flag)
						{
							this.semaphore.Release();
						}
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Null is only traced. After shutdown the connection is closed directly. A connection
		/// already marked PrimaryMode is not returned twice. Otherwise it goes back to the idle
		/// list, or is dropped when disposed or past its lifetime, and its semaphore slot is freed
		/// in both cases.
		/// </summary>
		public void Release(ProviderConnection d)
		{
			bool flag = (this.tracer != null);
			if (flag)
			{
				this.tracer.WriteNull(this, d);
			}
			flag = d == null;
			if (flag)
			{
				flag = (this.tracer != null);
				if (flag)
				{
					this.tracer.WriteRaw(this, d, "NULL_CONN");
				}
			}
			else
			{
				flag = this.isShutdown;
				if (flag)
				{
					flag = (this.tracer != null);
					if (flag)
					{
						this.tracer.Append(this, d, "RELEASE_SHUTDOWN");
					}
					d.Close();
					flag = (this.tracer != null);
					if (flag)
					{
						this.tracer.WriteFlag(this, d, "RELEASE_SHUTDOWN");
					}
					flag = (this.tracer != null);
					if (flag)
					{
						this.tracer.WriteRaw(this, d, "SHUTDOWN");
					}
				}
				else
				{
					// PrimaryMode is the value this method itself sets below. A second Release of
					// the same connection therefore neither re-adds it nor frees another slot.
					flag = (d.GetCredentials() == ProviderConnection.PrimaryMode);
					if (flag)
					{
						flag = (this.tracer != null);
						if (flag)
						{
							this.tracer.WriteRaw(this, d, "IDLE_CONN");
						}
					}
					else
					{
						bool flag2 = false;
						bool flag3 = false;
						// The release time set here is what IsIdleExpired later compares against.
						d.SetLastUsed(ArrayCopier.E());
						d.GetConnectionHandle().na();
						try
						{
							Monitor.Enter(this.idleConnections, ref flag3);
							d.SetTimeout(ProviderConnection.PrimaryMode);
							// A dropped connection is uncounted while the lock is held but closed
							// only after the lock is released, so a slow close does not block
							// other callers.
							flag = (d.IsDisposed() || ConnectionPool3.IsLifetimeExpired(d, this.settings.LifetimeMs));
							if (flag)
							{
								flag2 = true;
								this.connectionCount--;
							}
							else
							{
								flag = (this.tracer != null);
								if (flag)
								{
									this.tracer.WriteWide(this, d, "RELEASE");
								}
								// Added at the front, so the next GetConnection reuses the
								// connection released most recently.
								this.idleConnections.AddFirst(d);
								flag = (this.tracer != null);
								if (flag)
								{
									this.tracer.WriteNumber(this, d, "RELEASE");
								}
							}
						}
						finally
						{
							flag = flag3;
							if (flag)
							{
								Monitor.Exit(this.idleConnections);
							}
						}
						// The slot is freed whether the connection was kept or dropped, because it
						// is no longer handed out in either case.
						flag = (this.semaphore != null);
						if (flag)
						{
							this.semaphore.Release();
							flag = (this.tracer != null);
							if (flag)
							{
								this.tracer.WriteMarker(this, 1, "RELEASE");
							}
						}
						flag = flag2;
						if (flag)
						{
							flag = (this.tracer != null);
							if (flag)
							{
								this.tracer.Append(this, d, (d.IsDisposed() ? "RESET_CONN" : "LIFE_TIME"));
							}
							ConnectionPool3.CloseQuietly(d);
							flag = (this.tracer != null);
							if (flag)
							{
								this.tracer.WriteFlag(this, d, (d.IsDisposed() ? "RESET_CONN" : "LIFE_TIME"));
							}
						}
						flag = (this.tracer != null);
						if (flag)
						{
							this.tracer.WriteRaw(this, d, (flag2 ? (d.IsDisposed() ? "RESET_CONN" : "LIFE_TIME") : "RECYCLED"));
						}
					}
				}
			}
		}

		public void SetConnectionFactory(IItemStore2 d)
		{
			this.connectionFactory = d;
		}

		public void SetTracer(ILogEventWriter d)
		{
			this.tracer = d;
		}

		/// <summary>
		/// Unregisters from the scheduler first, then marks the pool as shut down, then empties the
		/// idle list. Connections still handed out are closed later by Release once it sees
		/// isShutdown. The semaphore is left as it is.
		/// </summary>
		public void Shutdown()
		{
			bool flag = (this.tracer != null);
			if (flag)
			{
				this.tracer.Reset(this);
			}
			ConnectionPool3.scheduler.Unregister(this.cleanupHandle);
			flag = (this.tracer != null);
			if (flag)
			{
				this.tracer.WriteComment(this, "SHUTDOWN");
			}
			this.isShutdown = true;
			ResultList<ProviderConnection> list = null;
			bool flag2 = false;
			try
			{
				Monitor.Enter(this.idleConnections, ref flag2);
				flag = (this.idleConnections.Count > 0);
				if (flag)
				{
					// The idle connections are copied so they can be closed after the lock is
					// released.
					list = new ResultList<ProviderConnection>(this.idleConnections.Count);
					list.c((ICollection<ProviderConnection>)this.idleConnections);
				}
				// The count drops straight to 0, even though handed-out connections still exist;
				// those are closed on release without touching the count.
				this.connectionCount = 0;
				this.idleConnections.Clear();
			}
			finally
			{
				flag = flag2;
				if (flag)
				{
					Monitor.Exit(this.idleConnections);
				}
			}
			flag = (list != null);
			if (flag)
			{
				flag = (this.tracer != null);
				if (flag)
				{
					this.tracer.WriteTag(this, "CONNECTION_CLOSING");
				}
				RowEnumerator<ProviderConnection> enumerator = list.c();
				try
				{
					while (enumerator.MoveNext())
					{
						ProviderConnection current = enumerator.get_Current();
						flag = (this.tracer != null);
						if (flag)
						{
							this.tracer.Append(this, current, "SHUTDOWN");
						}
						ConnectionPool3.CloseQuietly(current);
						flag = (this.tracer != null);
						if (flag)
						{
							this.tracer.WriteFlag(this, current, "SHUTDOWN");
						}
					}
				}
				finally
				{
					flag = (enumerator != null);
					if (flag)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				flag = (this.tracer != null);
				if (flag)
				{
					this.tracer.WriteTag(this, "CONNECTION_CLOSED");
				}
			}
			flag = (this.tracer != null);
			if (flag)
			{
				this.tracer.Flush(this);
			}
		}

		public bool IsShuttingDown()
		{
			bool result = this.isShutdown;
			return result;
		}

		internal string GetConnectionString()
		{
			string result = this.connectionString;
			return result;
		}

		internal string GetPoolKey()
		{
			string result = this.poolKey;
			return result;
		}

		internal FPS GetConnectionOptions()
		{
			FPS result = this.connectionOptions;
			return result;
		}

		internal FPS GetActiveOptions()
		{
			FPS result = this.activeOptions;
			return result;
		}

		internal void SetActiveOptions(FPS d)
		{
			this.activeOptions = d;
		}

		/// <summary>
		/// While the lock is held, it either pops the first idle connection or reserves a count
		/// slot for a new one. The slow work (creating, testing or replacing a connection) runs
		/// outside the lock. Returns null only when there is nothing idle and the pool is full.
		/// </summary>
		private ProviderConnection AcquireConnection()
		{
			bool createNew = false;
			ProviderConnection connection = null;
			bool flag = false;
			bool flag2;
			try
			{
				Monitor.Enter(this.idleConnections, ref flag);
				flag2 = (this.idleConnections.Count > 0);
				if (flag2)
				{
					flag2 = (this.tracer != null);
					if (flag2)
					{
						this.tracer.Close(this);
					}
					connection = this.idleConnections.First.Value;
					this.idleConnections.RemoveFirst();
					flag2 = (this.tracer != null);
					if (flag2)
					{
						this.tracer.Y(this, connection);
					}
				}
				else
				{
					// Only checked when nothing is idle. For example, with MaxSize 3 and a count
					// of 3, the method returns null instead of opening a fourth connection.
					flag2 = (this.settings.MaxSize > 0 && this.connectionCount >= this.settings.MaxSize);
					if (flag2)
					{
						flag2 = (this.tracer != null);
						if (flag2)
						{
							this.tracer.d(this, "NORMAL_EXCEEDED");
						}
						return null;
					}
					createNew = true;
					// The count is raised before creation so that concurrent callers see the
					// reservation and cannot exceed MaxSize together.
					this.connectionCount++;
				}
			}
			finally
			{
				flag2 = flag;
				if (flag2)
				{
					Monitor.Exit(this.idleConnections);
				}
			}
			flag2 = createNew;
			if (flag2)
			{
				try
				{
					flag2 = (this.tracer != null);
					if (flag2)
					{
						this.tracer.WriteKey(this, "NORMAL");
					}
					ProviderConnection created = ConnectionPool3.CreateConnection(this);
					flag2 = (this.tracer != null);
					if (flag2)
					{
						this.tracer.Y(this, created, "NORMAL");
					}
					return created;
				}
				catch (Exception)
				{
					flag2 = (this.tracer != null);
					if (flag2)
					{
						this.tracer.d(this, "FAILED");
					}
					bool flag3 = false;
					try
					{
						Monitor.Enter(this.idleConnections, ref flag3);
						// Undoes the reservation, so a failed open does not keep a phantom entry
						// in connectionCount.
						this.connectionCount--;
					}
					finally
					{
						flag2 = flag3;
						if (flag2)
						{
							Monitor.Exit(this.idleConnections);
						}
					}
					throw;
				}
			}
			// A reused idle connection is validated before it is handed out. New connections skip
			// this check.
			ConnectionPool3.RecycleReason reason = ConnectionPool3.GetRecycleReason(connection, this.settings);
			flag2 = (reason != ConnectionPool3.RecycleReason.None);
			if (flag2)
			{
				string msg = null;
				flag2 = (this.tracer != null);
				if (flag2)
				{
					switch (reason)
					{
					case ConnectionPool3.RecycleReason.ResetConnection:
						msg = "RESET_CONN";
						break;
					case ConnectionPool3.RecycleReason.Lifetime:
						msg = "LIFE_TIME";
						break;
					case ConnectionPool3.RecycleReason.IdleTime:
						msg = "IDLE_TIME";
						break;
					case ConnectionPool3.RecycleReason.TestFailed:
						msg = "TEST_CONN";
						break;
					default:
						msg = "UNKNOWN";
						break;
					}
					this.tracer.Append(this, connection, msg);
				}
				// A stale connection is closed and replaced by a new one in the same count slot,
				// so connectionCount is unchanged. msg stays null when no tracer is set, and it is
				// only passed to the tracer.
				ConnectionPool3.CloseQuietly(connection);
				flag2 = (this.tracer != null);
				if (flag2)
				{
					this.tracer.WriteFlag(this, connection, msg);
				}
				try
				{
					flag2 = (this.tracer != null);
					if (flag2)
					{
						this.tracer.WriteKey(this, msg);
					}
					connection = ConnectionPool3.CreateConnection(this);
					flag2 = (this.tracer != null);
					if (flag2)
					{
						this.tracer.Y(this, connection, msg);
					}
				}
				catch (Exception)
				{
					flag2 = (this.tracer != null);
					if (flag2)
					{
						this.tracer.d(this, "INVALIDATED");
					}
					bool flag3 = false;
					try
					{
						Monitor.Enter(this.idleConnections, ref flag3);
						// The replacement failed and the stale connection is already closed, so
						// its slot is given up.
						this.connectionCount--;
					}
					finally
					{
						flag2 = flag3;
						if (flag2)
						{
							Monitor.Exit(this.idleConnections);
						}
					}
					throw;
				}
			}
			return connection;
		}

		/// <summary>
		/// Time options are multiplied by 1000, so poolidletimeout "30" becomes 30000 ms. A
		/// negative MaxSize becomes 0 (no limit), and MinSize is capped at MaxSize: min 5 and max 3
		/// give min 3, and max 0 forces min 0, which turns off the prefill.
		/// </summary>
		private static void LoadSettings(ConnectionPool3.PoolSettings d, FPS e)
		{
			d.MinSize = StringUtil2.uB((string)e.S(ConnectionPool3.PoolSettings.MinSizeKey), 1);
			d.MaxSize = StringUtil2.uB((string)e.S(ConnectionPool3.PoolSettings.MaxSizeKey), 100);
			d.LifetimeMs = StringUtil2.uB((string)e.S(ConnectionPool3.PoolSettings.LifetimeKey), 0) * 1000;
			d.IdleTimeoutMs = StringUtil2.uB((string)e.S(ConnectionPool3.PoolSettings.IdleTimeoutKey), 60) * 1000;
			d.WaitTimeMs = StringUtil2.uB((string)e.S(ConnectionPool3.PoolSettings.WaitTimeKey), 60) * 1000;
			d.TestOnRelease = StringUtil2.uD((string)e.S(ConnectionPool3.PoolSettings.TestOnReleaseKey), false);
			// Both fields get the same start value, so RetriesLeft can later be restored to
			// InitialRetries after a success.
			d.InitialRetries = (d.RetriesLeft = ConnectionPool3.GetMaxRetries(e));
			bool flag = d.MaxSize < 0;
			if (flag)
			{
				d.MaxSize = 0;
			}
			flag = (d.MinSize > d.MaxSize);
			if (flag)
			{
				d.MinSize = d.MaxSize;
			}
		}

		/// <summary>
		/// Prefers a connection from the factory keyed by provider name and otherwise constructs
		/// one. It applies this pool's settings, stores the connection back into the factory, and
		/// opens it last. A connection that fails to open is closed and the exception is rethrown.
		/// The caller adjusts connectionCount.
		/// </summary>
		private static ProviderConnection CreateConnection(ConnectionPool3 d)
		{
			ProviderConnection connection = null;
			bool flag = d.connectionFactory != null;
			if (flag)
			{
				connection = d.connectionFactory.Find(d.providerName);
			}
			flag = (connection == null);
			if (flag)
			{
				connection = new ProviderConnection(d.providerName);
			}
			connection.ApplySettings(d);
			connection.LoadConfiguration(d);
			flag = (d.connectionFactory != null);
			if (flag)
			{
				d.connectionFactory.Store(connection);
			}
			try
			{
				connection.Open();
			}
			catch (Exception)
			{
				ConnectionPool3.CloseQuietly(connection);
				throw;
			}
			return connection;
		}

		/// <summary>
		/// Every exception from Close is discarded, so one bad connection does not stop a cleanup,
		/// shutdown or replacement loop.
		/// </summary>
		private static void CloseQuietly(ProviderConnection d)
		{
			try
			{
				d.Close();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Runs on the scheduler thread. It removes expired idle connections in two passes,
		/// lifetime first and then idle time, and then fills up to MinSize. Everything removed or
		/// surplus is gathered in resultList and closed only after every lock is released. Each
		/// pass stops early if shutdown begins.
		/// </summary>
		private static void Cleanup(ConnectionPool3 d)
		{
			bool flag = d != null;
			if (flag)
			{
				flag = (d.tracer != null);
				if (flag)
				{
					d.tracer.WriteLabel(d, "OK");
				}
				flag = d.isShutdown;
				if (!flag)
				{
					int num = 0;
					int num2 = 0;
					ResultList<ProviderConnection> resultList = new ResultList<ProviderConnection>();
					flag = (d.settings.LifetimeMs > 0 && !d.isShutdown);
					if (flag)
					{
						bool flag2 = false;
						try
						{
							Monitor.Enter(d.idleConnections, ref flag2);
							// The walk goes from the back, so the connections that have gone
							// unused longest are examined first.
							LinkedListNode<ProviderConnection> linkedListNode = d.idleConnections.Last;
							while (linkedListNode != null)
							{
								flag = !d.isShutdown;
								if (!flag)
								{
									break;
								}
								// Previous is saved before Remove, because a removed node no
								// longer links back into the list.
								LinkedListNode<ProviderConnection> previous = linkedListNode.Previous;
								ProviderConnection value = linkedListNode.Value;
								flag = ConnectionPool3.IsLifetimeExpired(value, d.settings.LifetimeMs);
								if (flag)
								{
									flag = (d.tracer != null);
									if (flag)
									{
										d.tracer.WriteFormat(d, value, "LIFE_TIME");
									}
									resultList.Add(value);
									num++;
									d.idleConnections.Remove(linkedListNode);
									d.connectionCount--;
								}
								linkedListNode = previous;
							}
						}
						finally
						{
							flag = flag2;
							if (flag)
							{
								Monitor.Exit(d.idleConnections);
							}
						}
					}
					flag = (d.settings.IdleTimeoutMs > 0 && !d.isShutdown);
					if (flag)
					{
						bool flag3 = false;
						try
						{
							Monitor.Enter(d.idleConnections, ref flag3);
							LinkedListNode<ProviderConnection> linkedListNode2 = d.idleConnections.Last;
							while (linkedListNode2 != null)
							{
								flag = !d.isShutdown;
								if (!flag)
								{
									break;
								}
								LinkedListNode<ProviderConnection> previous2 = linkedListNode2.Previous;
								ProviderConnection value2 = linkedListNode2.Value;
								flag = ConnectionPool3.IsIdleExpired(value2, d.settings.IdleTimeoutMs);
								if (flag)
								{
									flag = (d.tracer != null);
									if (flag)
									{
										d.tracer.WriteFormat(d, value2, "IDLE_TIME");
									}
									resultList.Add(value2);
									num2++;
									d.idleConnections.Remove(linkedListNode2);
									d.connectionCount--;
								}
								linkedListNode2 = previous2;
							}
						}
						finally
						{
							flag = flag3;
							if (flag)
							{
								Monitor.Exit(d.idleConnections);
							}
						}
					}
					flag = (d.settings.MinSize > 0 && !d.isShutdown);
					if (flag)
					{
						// Each iteration rechecks the count under the lock, creates a connection
						// outside it, and then takes the lock again before adding. The count can
						// change meanwhile through GetConnection or Release.
						while (d.connectionCount < d.settings.MinSize)
						{
							flag = !d.isShutdown;
							if (flag)
							{
								bool flag4 = false;
								try
								{
									Monitor.Enter(d.idleConnections, ref flag4);
									flag = (d.connectionCount >= d.settings.MinSize);
									if (flag)
									{
										break;
									}
								}
								finally
								{
									flag = flag4;
									if (flag)
									{
										Monitor.Exit(d.idleConnections);
									}
								}
								// Retries are used up, so ConnectionPool2's RunQueryByName is
								// called with the connection string and filling stops. RetriesLeft
								// is not reset on this branch, so every later tick takes it again.
								flag = (d.settings.RetriesLeft <= 0);
								if (flag)
								{
									ConnectionPool2.GetInstance().RunQueryByName(d.connectionString);
									break;
								}
								ProviderConnection connection = null;
								try
								{
									flag = (d.tracer != null);
									if (flag)
									{
										d.tracer.WriteKey(d, "MIN_SIZE");
									}
									connection = ConnectionPool3.CreateConnection(d);
									flag = (d.tracer != null);
									if (flag)
									{
										d.tracer.Y(d, connection, "MIN_SIZE");
									}
								}
								catch (Exception)
								{
									flag = (d.tracer != null);
									if (flag)
									{
										d.tracer.d(d, "MIN_SIZE");
									}
									// A failure leaves connection null and ends this tick through
									// the break below, so each tick makes at most one failed
									// attempt. With 4 retries, the fifth tick after four straight
									// failures reaches the exhausted branch.
									d.settings.RetriesLeft--;
								}
								flag = (connection != null);
								if (flag)
								{
									d.settings.RetriesLeft = d.settings.InitialRetries;
									bool flag5 = false;
									try
									{
										Monitor.Enter(d.idleConnections, ref flag5);
										// If the pool filled up or shut down while this connection
										// was opening, the extra connection is queued for closing
										// instead.
										flag = (d.connectionCount < d.settings.MinSize && !d.isShutdown);
										if (flag)
										{
											flag = (d.tracer != null);
											if (flag)
											{
												d.tracer.WriteWide(d, connection, "MIN_SIZE");
											}
											d.idleConnections.AddFirst(connection);
											d.connectionCount++;
											flag = (d.tracer != null);
											if (flag)
											{
												d.tracer.WriteNumber(d, connection, "MIN_SIZE");
											}
										}
										else
										{
											resultList.Add(connection);
										}
									}
									finally
									{
										flag = flag5;
										if (flag)
										{
											Monitor.Exit(d.idleConnections);
										}
									}
								}
								else
								{
									break;
								}
							}
							else
							{
								break;
							}
						}
					}
					// resultList holds the num lifetime entries first, then num2 idle entries,
					// then surplus ones. For example, with num=2 and num2=1, indices 0 and 1 are
					// traced LIFE_TIME, index 2 IDLE_TIME, and index 3 onward ABANDON_CONN.
					int num3 = 0;
					while (resultList.get_Count() > 0)
					{
						ProviderConnection connection2 = resultList.LB(0);
						resultList.U(0);
						string text = null;
						flag = (d.tracer != null);
						if (flag)
						{
							flag = (num3 < num);
							if (flag)
							{
								text = "LIFE_TIME";
							}
							else
							{
								flag = (num3 < num + num2);
								if (flag)
								{
									text = "IDLE_TIME";
								}
								else
								{
									text = "ABANDON_CONN";
								}
							}
							d.tracer.Append(d, connection2, text);
						}
						ConnectionPool3.CloseQuietly(connection2);
						flag = (d.tracer != null);
						if (flag)
						{
							d.tracer.WriteFlag(d, connection2, text);
						}
						num3++;
					}
					flag = (d.tracer != null);
					if (flag)
					{
						d.tracer.WriteSection(d, "OK");
					}
				}
			}
		}

		/// <summary>
		/// A limit of 0 or less never expires. Otherwise the limit is widened by StringUtil2.NK of
		/// 20% of it before being compared with the open time. For example, 30000 ms is widened by
		/// NK(6000).
		/// </summary>
		private static bool IsLifetimeExpired(ProviderConnection d, int e)
		{
			bool result;
			bool flag = e <= 0;
			if (flag)
			{
				result = false;
			}
			else
			{
				int num = e + StringUtil2.NK((int)((double)e * 0.2));
				result = (d.GetOpenedAt() + (long)num < ArrayCopier.E());
			}
			return result;
		}

		/// <summary>
		/// True only when a positive timeout has passed since the last release time recorded by
		/// Release.
		/// </summary>
		private static bool IsIdleExpired(ProviderConnection d, int e)
		{
			bool result = e > 0 && d.GetLastUsed() + (long)e < ArrayCopier.E();
			return result;
		}

		/// <summary>
		/// Checks are made in a fixed order (disposed, lifetime, idle time, then a test Flush when
		/// TestOnRelease is set), and the first match decides the reason. Any exception from Flush
		/// counts as a failed test.
		/// </summary>
		private static ConnectionPool3.RecycleReason GetRecycleReason(ProviderConnection d, ConnectionPool3.PoolSettings e)
		{
			bool flag = d.IsDisposed();
			ConnectionPool3.RecycleReason result;
			if (flag)
			{
				result = ConnectionPool3.RecycleReason.ResetConnection;
			}
			else
			{
				flag = (e.LifetimeMs > 0);
				if (flag)
				{
					flag = ConnectionPool3.IsLifetimeExpired(d, e.LifetimeMs);
					if (flag)
					{
						result = ConnectionPool3.RecycleReason.Lifetime;
						return result;
					}
				}
				flag = (e.IdleTimeoutMs > 0);
				if (flag)
				{
					flag = ConnectionPool3.IsIdleExpired(d, e.IdleTimeoutMs);
					if (flag)
					{
						result = ConnectionPool3.RecycleReason.IdleTime;
						return result;
					}
				}
				flag = e.TestOnRelease;
				if (flag)
				{
					try
					{
						d.Flush();
					}
					catch (Exception)
					{
						result = ConnectionPool3.RecycleReason.TestFailed;
						return result;
					}
				}
				result = ConnectionPool3.RecycleReason.None;
			}
			return result;
		}

		/// <summary>
		/// The first value above -1 wins, in this order: the connection option
		/// "MaximumRequestRetries", then the global configuration value, then DefaultRetries. A
		/// LogException while reading the option counts as unset. An explicit 0 is kept and stops
		/// the MinSize fill at once.
		/// </summary>
		private static int GetMaxRetries(FPS d)
		{
			int num = 0;
			try
			{
				num = StringUtil2.uB((string)d.S("MaximumRequestRetries"), -1);
			}
			catch (LogException)
			{
				num = -1;
			}
			int result;
			bool flag = num > -1;
			if (flag)
			{
				result = num;
			}
			else
			{
				flag = (SapCommandRegistry.ConfigurationOptions.S(OptionKey.MaximumRequestRetries) > -1);
				if (flag)
				{
					result = SapCommandRegistry.ConfigurationOptions.S(OptionKey.MaximumRequestRetries);
				}
				else
				{
					result = ConnectionPool3.PoolSettings.DefaultRetries;
				}
			}
			return result;
		}

		/// <summary>
		/// Only the first builder is kept; later calls are ignored.
		/// </summary>
		internal void InitializeBuilder(DbConnectionStringBuilder d)
		{
			bool flag = this.ConnectionStringBuilder == null;
			if (flag)
			{
				this.ConnectionStringBuilder = d;
			}
		}
	}
}

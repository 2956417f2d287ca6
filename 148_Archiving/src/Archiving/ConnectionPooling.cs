/*
 * Converts string column values into date and time objects according to a column's type code, and
 * keeps a bounded pool of reusable connections that is pruned in the background.
 * DateValueReader.CreateReader picks and configures a reader from the column's Precision code, and
 * ReadValue then dispatches on the requested type code. ConnectionPool2 loads its options and
 * registers for pruning in Initialize; Acquire takes a semaphore slot and then reuses the most
 * recently released idle connection or creates one, and Release puts a connection back at the
 * front of the idle list or closes it. One static timer, shared by every pool, runs Maintain to
 * evict expired idle connections and refill to the minimum size. OperationFlags holds single-bit
 * masks and operation name strings.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Threading;

namespace Archiving
{
	/// <summary>
	/// Base for the value readers. Initialize stores the column, the formatter and the source that
	/// subclasses use in ReadValue, and the static helpers pull per-connection values and settings.
	/// </summary>
	internal abstract class ValueReaderBase
	{
		public abstract object ReadValue(string value, int type, int flags);

		protected internal void Initialize(ColumnDefinition column, DataValue formatter, DataValue source)
		{
			this.Context = column;
			this.Formatter = formatter;
			this.Source = source;
		}

		protected internal void SetRaw(bool raw)
		{
			this.IsRaw = raw;
		}

		/// <summary>
		/// Uses the connection's hB() value, or DataValue.l.V() when no connection is given.
		/// </summary>
		protected internal static DataValue GetConnectionValue(ConnectionBase2 connection)
		{
			DataValue result;
			if (connection != null)
			{
				result = connection.hB();
			}
			else
			{
				result = DataValue.l.V();
			}
			return result;
		}

		/// <summary>
		/// Same fallback as GetConnectionValue, but takes hS() from the connection; CreateReader
		/// uses it as the formatter.
		/// </summary>
		protected internal static DataValue GetSettingsValue(ConnectionBase2 connection)
		{
			DataValue result;
			if (connection != null)
			{
				result = connection.hS();
			}
			else
			{
				result = DataValue.l.V();
			}
			return result;
		}

		/// <summary>
		/// Tests whether item matches an entry of a comma-separated list, with spaces trimmed from
		/// both ends of each entry. If StringUtil.lS holds for either argument, the result is
		/// false. Example with list "DATE, TIME" and item "TIME": the first entry spans 0..3 and
		/// passes the length test but is compared by dm against "TIME"; i then moves to 5, the
		/// leading space is skipped so i is 6, last is 9, and "TIME" is compared again.
		/// </summary>
		protected internal static bool ContainsItem(string list, string item)
		{
			bool result;
			if (StringUtil.lS(list) || StringUtil.lS(item))
			{
				result = false;
			}
			else
			{
				int i = 0;
				while (i < list.Length)
				{
					// A missing comma means the rest of the string is the final entry.
					int end = list.IndexOf(",", i);
					if (end == -1)
					{
						end = list.Length;
					}
					int last = end - 1;
					while (i < end && list[i] == ' ')
					{
						i++;
					}
					while (last > i && list[last] == ' ')
					{
						last--;
					}
					// The length test requires the trimmed entry, which spans i..last, to have
					// exactly item.Length characters before dm compares the text.
					if (item.Length - 1 == (last - i) && StringUtil.dm(item, 0, list, i, item.Length))
					{
						return true;
					}
					// Skips past the comma. On the final entry this moves i beyond the string
					// length and ends the loop.
					i = end + 1;
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Parser used through iW to turn input strings into values.
		/// </summary>
		protected internal DataValue Source;

		/// <summary>
		/// Converts or formats parsed values through BC, gg and Tb.
		/// </summary>
		protected internal DataValue Formatter;

		protected internal ColumnDefinition Context;

		/// <summary>
		/// Set through SetRaw from the RawDateTime context flag when the precision code is 6.
		/// </summary>
		protected internal bool IsRaw;
	}

	/// <summary>
	/// Reader for columns whose Precision code is 5, 6 or 17; code 17 is handled by the
	/// TimeValueReader subclass.
	/// </summary>
	internal class DateValueReader : ValueReaderBase
	{
		/// <summary>
		/// Requires a non-null connection. Precision codes 5, 6 and 17 are the ones handled; each
		/// applies its own adjustments to the formatter or source before Initialize stores them
		/// together with the column.
		/// </summary>
		public static DateValueReader CreateReader(ConnectionBase2 connection, ColumnDefinition column)
		{
			if (connection == null)
			{
				throw new ArgumentException("Parameter conn is null");
			}
			DataValue formatter = ValueReaderBase.GetSettingsValue(connection);
			DataValue source = ValueReaderBase.GetConnectionValue(connection);
			bool useMinimum = connection.il("MinimumDateTime", false);
			DateValueReader result = null;
			switch (column.Precision())
			{
			case 5:
				result = new DateValueReader();
				formatter = formatter.V();
				formatter.Tb("yyyy-MM-dd");
				break;
			case 6:
				result = new DateValueReader();
				// The useIndependentTime column value switches the source to a derived value on
				// which n(false) is called.
				result.SetRaw(connection.iQ(ContextKey.RawDateTime, false));
				if (StringUtil.NR(column.LookupValue("useIndependentTime"), false))
				{
					source = source.V();
					source.n(false);
				}
				break;
			case 17:
				result = new TimeValueReader();
				formatter = formatter.V();
				formatter.Tb("HH:mm:ss.fff");
				// TimeValueReader returns strings untouched for type 16 when "TIME" appears in the
				// comma-separated KeepRawStringDataTypes setting.
				result.KeepRawStrings = ValueReaderBase.ContainsItem(connection.lv("KeepRawStringDataTypes"), "TIME");
				break;
			}
			result.Initialize(column, formatter, source);
			// Decides what ReadValue returns for empty input. The MinimumDateTime setting forces
			// 0001-01-01 00:00; otherwise unique columns get null and all other columns get that
			// minimum.
			if (useMinimum)
			{
				result.nullValue = DateValueReader.MinimumValue;
			}
			else if (column != null)
			{
				result.nullValue = (column.IsUnique() ? null : DateValueReader.MinimumValue);
			}
			return result;
		}

		/// <summary>
		/// Dispatches on the requested type code together with the column's Precision code. The
		/// order of the branches matters: the empty-input test comes third, so the type 16 path and
		/// the 6-to-17 path pass empty strings to Source.iW.
		/// </summary>
		public override object ReadValue(string value, int type, int flags)
		{
			int columnType = this.Context.Precision();
			object result;
			// Type 16 parses with the column's own code and then hands the result to Formatter.BC.
			if (type == 16)
			{
				object raw = this.Source.iW(value, columnType, flags);
				result = this.Formatter.BC(raw);
			}
			else if (columnType == 6 && type == 17)
			{
				// Datetime column read as type 17. The parsed parts are rebuilt into a tick count
				// within one day, and whole days are passed separately to c.
				DateTimeValue time = (DateTimeValue)this.Source.iW(value, 6, flags);
				int hours = time.wj();
				int hourOfDay = hours % 24;
				// Scaling is 10^7 per second, so hourOfDay is multiplied by 36,000,000,000, the
				// next part by 600,000,000, the next by 10,000,000 and the fourth by 10,000, then
				// Source.H() is added. Example: hours 26 gives hourOfDay 2, contributing
				// 72,000,000,000 ticks, and c receives 26 / 24 = 1.
				long ticks = hourOfDay * 10000000L * 3600L + time.wE() * 10000000L * 60L + time.wR() * 10000000L + time.wx() * 10000L + this.Source.H();
				DateTimeValue adjusted = new DateTimeValue(ticks, false);
				adjusted.c(hours / 24);
				adjusted.ac(2);
				result = adjusted;
			}
			else if (StringUtil.lS(value))
			{
				result = this.nullValue;
			}
			else if (columnType == 5 && type == 6)
			{
				// Date column read as type 6 is still parsed as type 5.
				result = this.Source.iW(value, 5, flags);
			}
			else if (columnType == 17 && type == 6)
			{
				// Time column read as type 6 is anchored on 1900-01-01 with the parsed time parts,
				// whether the parser returns a DateTimeValue or a TimeInterval; any other result
				// is returned as it came.
				object timeValue = this.Source.iW(value, 17, flags);
				if (timeValue is DateTimeValue)
				{
					DateTimeValue timeOfDay = (DateTimeValue)timeValue;
					result = new DateTimeValue(1900, 1, 1, timeOfDay.wj(), timeOfDay.wE(), timeOfDay.wR(), timeOfDay.wx());
				}
				else if (timeValue is TimeInterval)
				{
					TimeInterval interval = (TimeInterval)timeValue;
					result = new DateTimeValue(1900, 1, 1, interval.Wd(), interval.WW(), interval.Wi(), interval.Wg());
				}
				else
				{
					result = timeValue;
				}
			}
			else if (columnType == 17 && type == 5)
			{
				throw ErrorFactory3.I(ErrorCode.General, "The conversion from time to DATE is unsupported.", new object[0]);
			}
			else
			{
				// Every remaining combination parses with the requested type code.
				result = this.Source.iW(value, type, flags);
			}
			return result;
		}

		/// <summary>
		/// Static instance for 0001-01-01 00:00:00.000, shared by all readers that use it as their
		/// empty-input value.
		/// </summary>
		private static DateTimeValue MinimumValue = new DateTimeValue(1, 1, 1, 0, 0, 0, 0);

		private DateTimeValue nullValue;

		protected internal bool KeepRawStrings;
	}

	/// <summary>
	/// Adds a type 16 path for time columns; all other type codes go to DateValueReader.ReadValue.
	/// </summary>
	internal sealed class TimeValueReader : DateValueReader
	{
		public override object ReadValue(string value, int type, int flags)
		{
			object result;
			if (type == 16)
			{
				if (this.KeepRawStrings)
				{
					// Raw mode returns the input string exactly as given, without parsing it.
					result = value;
				}
				else
				{
					object parsed = this.Source.iW(value, this.Context.Precision(), flags);
					string fmt = "HH:mm:ss";
					// Milliseconds are printed only when wx() on a DateTimeValue or Wg() on a
					// TimeInterval is above zero; otherwise the output stops at seconds.
					if ((parsed is DateTimeValue && ((DateTimeValue)parsed).wx() > 0) || (parsed is TimeInterval && ((TimeInterval)parsed).Wg() > 0))
					{
						fmt = "HH:mm:ss.fff";
					}
					result = this.Formatter.gg(parsed, fmt);
				}
			}
			else
			{
				result = base.ReadValue(value, type, flags);
			}
			return result;
		}
	}

	/// <summary>
	/// Holds idle connections in a LIFO list and counts live connections in connectionCount. Both
	/// are guarded by locking idleConnections, and the optional semaphore limits how many callers
	/// can hold a connection at once to MaxSize.
	/// </summary>
	internal sealed class ConnectionPool2
	{
		/// <summary>
		/// Options are not read here. Until Initialize runs, the PoolOptions fields keep their zero
		/// values and there is no semaphore.
		/// </summary>
		public ConnectionPool2(string providerName, string connectionString, string key, ConnectionSettings settings)
		{
			if (StringUtil.lS(providerName))
			{
				this.providerName = "Data Provider";
			}
			else
			{
				this.providerName = providerName;
			}
			this.connectionString = connectionString;
			this.key = key;
			this.settings = settings;
			this.options = new PoolOptions();
			this.manager = null;
			this.idleConnections = new LinkedList<PooledConnection>();
			this.connectionCount = 0;
			this.pruneTarget = new PruneTarget(this);
		}

		/// <summary>
		/// Must run before Acquire. A MaxSize of 0 leaves the pool without a semaphore, so Acquire
		/// never blocks on capacity. Registering starts the shared prune timer if it is not already
		/// running.
		/// </summary>
		public void Initialize()
		{
			ConnectionPool2.LoadOptions(this.options, this.settings);
			if (this.options.MaxSize > 0)
			{
				this.semaphore = new Semaphore(this.options.MaxSize, this.options.MaxSize);
			}
			else
			{
				this.semaphore = null;
			}
			ConnectionPool2.Scheduler.Register(this.pruneTarget);
		}

		/// <summary>
		/// Loops until it gets a connection, the pool shuts down (returns null) or the deadline
		/// passes (throws). A successful return keeps its semaphore slot until Release gives it
		/// back.
		/// </summary>
		public PooledConnection Acquire()
		{
			long deadline = 0L;
			// A WaitTimeMs of 0 leaves deadline at 0, so the loop never times out.
			if (this.options.WaitTimeMs > 0)
			{
				deadline = Clock.j() + this.options.WaitTimeMs;
			}
			if (this.tracer != null)
			{
				this.tracer.q(this);
			}
			while (true)
			{
				if (this.tracer != null)
				{
					this.tracer.Y(this, this.shutdown ? "SHUTDOWN" : "OK");
				}
				if (this.shutdown)
				{
					if (this.tracer != null)
					{
						this.tracer.m(this, null, "SHUTDOWN");
					}
					return null;
				}
				if (deadline > 0L && Clock.j() > deadline)
				{
					if (this.tracer != null)
					{
						this.tracer.m(this, null, "TIMEOUT");
					}
					throw ErrorFactory3.I(ErrorCode.General, "Timeout exceeded when opening pooled connection.", new object[0]);
				}
				long wait;
				if (deadline > 0L)
				{
					// With a deadline, each wait is the remaining time plus 1 ms, so WaitOne never
					// gets 0. Example: 59,990 ms left gives a wait of 59,991 ms. Without a
					// deadline the loop polls every 20 ms.
					wait = Math.Max(0L, deadline - Clock.j()) + 1L;
				}
				else
				{
					wait = 20L;
				}
				bool acquired = true;
				if (this.semaphore != null)
				{
					if (this.tracer != null)
					{
						this.tracer.d(this, wait, "OK");
					}
					acquired = this.semaphore.WaitOne((int)wait);
					if (this.tracer != null)
					{
						this.tracer.W(this, wait, acquired ? "OK" : "TIMEOUT");
					}
				}
				// A timed-out WaitOne loops back so the shutdown and deadline checks run again.
				if (!acquired)
				{
					continue;
				}
				try
				{
					if (this.shutdown)
					{
						if (this.tracer != null)
						{
							this.tracer.m(this, null, "ACQUIRE_SHUTDOWN");
						}
						return null;
					}
					PooledConnection connection = this.TakeConnection();
					// Shutdown can run while TakeConnection is working, so the flag is checked
					// again and a connection taken in that window is closed instead of being
					// returned.
					if (this.shutdown)
					{
						if (this.tracer != null)
						{
							this.tracer.h(this, connection, "ACQUIRE_SHUTDOWN");
						}
						ConnectionPool2.CloseQuietly(connection);
						if (this.tracer != null)
						{
							this.tracer.k(this, connection, "ACQUIRE_SHUTDOWN");
						}
						if (this.tracer != null)
						{
							this.tracer.m(this, connection, "ACQUIRE_SHUTDOWN");
						}
						return null;
					}
					if (connection == null)
					{
						continue;
					}
					// Release skips a connection whose K() equals PooledConnection.D, which
					// Release itself sets, so the state set here is what lets the connection be
					// returned once.
					connection.BT(PooledConnection.p);
					if (this.tracer != null)
					{
						this.tracer.m(this, connection, "OK");
					}
					return connection;
				}
				catch (Exception)
				{
					if (this.tracer != null)
					{
						this.tracer.m(this, null, "FAILED");
					}
					if (this.semaphore != null)
					{
						this.semaphore.Release();
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Ignores null, closes the connection directly once the pool is shut down, and ignores a
		/// connection that is already idle. Otherwise it either keeps the connection or discards
		/// it, and in both cases it returns the semaphore slot.
		/// </summary>
		public void Release(PooledConnection connection)
		{
			if (this.tracer != null)
			{
				this.tracer.N(this, connection);
			}
			if (connection == null)
			{
				if (this.tracer != null)
				{
					this.tracer.i(this, connection, "NULL_CONN");
				}
				return;
			}
			if (this.shutdown)
			{
				if (this.tracer != null)
				{
					this.tracer.h(this, connection, "RELEASE_SHUTDOWN");
				}
				// Unlike the other close paths, this calls H() directly, so an exception it throws
				// reaches the caller.
				connection.H();
				if (this.tracer != null)
				{
					this.tracer.k(this, connection, "RELEASE_SHUTDOWN");
				}
				if (this.tracer != null)
				{
					this.tracer.i(this, connection, "SHUTDOWN");
				}
				return;
			}
			if (connection.K() == PooledConnection.D)
			{
				if (this.tracer != null)
				{
					this.tracer.i(this, connection, "IDLE_CONN");
				}
				return;
			}
			bool discard = false;
			connection.Bl(Clock.j());
			connection.hg().Wu();
			lock (this.idleConnections)
			{
				connection.BT(PooledConnection.D);
				// A connection flagged by f() or past its lifetime is dropped from the count here,
				// under the lock. It is closed later, outside the lock.
				if (connection.f() || ConnectionPool2.IsLifetimeExceeded(connection, this.options.LifetimeMs))
				{
					discard = true;
					this.connectionCount--;
				}
				else
				{
					if (this.tracer != null)
					{
						this.tracer.T(this, connection, "RELEASE");
					}
					// Goes to the front, so TakeConnection reuses the most recently released
					// connection first while older ones drift to the tail, where Maintain starts
					// its scan.
					this.idleConnections.AddFirst(connection);
					if (this.tracer != null)
					{
						this.tracer.l(this, connection, "RELEASE");
					}
				}
			}
			if (this.semaphore != null)
			{
				this.semaphore.Release();
				if (this.tracer != null)
				{
					this.tracer.S(this, 1, "RELEASE");
				}
			}
			if (discard)
			{
				if (this.tracer != null)
				{
					this.tracer.h(this, connection, connection.f() ? "RESET_CONN" : "LIFE_TIME");
				}
				ConnectionPool2.CloseQuietly(connection);
				if (this.tracer != null)
				{
					this.tracer.k(this, connection, connection.f() ? "RESET_CONN" : "LIFE_TIME");
				}
			}
			if (this.tracer != null)
			{
				this.tracer.i(this, connection, discard ? (connection.f() ? "RESET_CONN" : "LIFE_TIME") : "RECYCLED");
			}
		}

		public void SetManager(ConnectionFactory manager)
		{
			this.manager = manager;
		}

		public void SetTracer(PoolTracer tracer)
		{
			this.tracer = tracer;
		}

		/// <summary>
		/// Unregisters from pruning, sets the flag, and then empties the idle list under the lock
		/// but closes the connections outside it. Connections still handed out are closed later by
		/// Release because the flag is set.
		/// </summary>
		public void Shutdown()
		{
			if (this.tracer != null)
			{
				this.tracer.j(this);
			}
			ConnectionPool2.Scheduler.Unregister(this.pruneTarget);
			if (this.tracer != null)
			{
				this.tracer.J(this, "SHUTDOWN");
			}
			this.shutdown = true;
			ItemList2<PooledConnection> connections = null;
			lock (this.idleConnections)
			{
				if (this.idleConnections.Count > 0)
				{
					connections = new ItemList2<PooledConnection>(this.idleConnections.Count);
					connections.AddRange(this.idleConnections);
				}
				// The count is reset even though handed-out connections may still exist.
				this.connectionCount = 0;
				this.idleConnections.Clear();
			}
			if (connections != null)
			{
				if (this.tracer != null)
				{
					this.tracer.x(this, "CONNECTION_CLOSING");
				}
				foreach (PooledConnection connection in connections)
				{
					if (this.tracer != null)
					{
						this.tracer.h(this, connection, "SHUTDOWN");
					}
					ConnectionPool2.CloseQuietly(connection);
					if (this.tracer != null)
					{
						this.tracer.k(this, connection, "SHUTDOWN");
					}
				}
				if (this.tracer != null)
				{
					this.tracer.x(this, "CONNECTION_CLOSED");
				}
			}
			if (this.tracer != null)
			{
				this.tracer.E(this);
			}
		}

		public bool IsShutdown()
		{
			return this.shutdown;
		}

		internal string GetConnectionString()
		{
			return this.connectionString;
		}

		internal string GetKey()
		{
			return this.key;
		}

		internal ConnectionSettings GetSettings()
		{
			return this.settings;
		}

		internal ConnectionSettings GetOverrideSettings()
		{
			return this.overrideSettings;
		}

		internal void SetOverrideSettings(ConnectionSettings settings)
		{
			this.overrideSettings = settings;
		}

		/// <summary>
		/// Under the lock, takes the head of the idle list, reserves a count for a new connection
		/// (MaxSize 0 means no limit), or returns null when the pool is full. Creating and
		/// validating happen outside the lock.
		/// </summary>
		private PooledConnection TakeConnection()
		{
			bool create = false;
			PooledConnection connection = null;
			lock (this.idleConnections)
			{
				if (this.idleConnections.Count > 0)
				{
					if (this.tracer != null)
					{
						this.tracer.w(this);
					}
					connection = this.idleConnections.First.Value;
					this.idleConnections.RemoveFirst();
					if (this.tracer != null)
					{
						this.tracer.f(this, connection);
					}
				}
				else if (this.options.MaxSize <= 0 || this.connectionCount < this.options.MaxSize)
				{
					create = true;
					this.connectionCount++;
				}
				else
				{
					if (this.tracer != null)
					{
						this.tracer.l(this, "NORMAL_EXCEEDED");
					}
					return null;
				}
			}
			if (create)
			{
				try
				{
					if (this.tracer != null)
					{
						this.tracer.W(this, "NORMAL");
					}
					PooledConnection created = ConnectionPool2.CreateConnection(this);
					if (this.tracer != null)
					{
						this.tracer.g(this, created, "NORMAL");
					}
					return created;
				}
				catch (Exception)
				{
					if (this.tracer != null)
					{
						this.tracer.l(this, "FAILED");
					}
					// Rolls back the count reserved above.
					lock (this.idleConnections)
					{
						this.connectionCount--;
					}
					throw;
				}
			}
			// A reused connection that fails Check is closed and replaced. The replacement takes
			// over the old connection's count, so the count changes only if creation fails.
			ConnectionCheck check = ConnectionPool2.Check(connection, this.options);
			if (check != ConnectionCheck.Valid)
			{
				string reason = null;
				if (this.tracer != null)
				{
					switch (check)
					{
					case ConnectionCheck.ResetRequired:
						reason = "RESET_CONN";
						break;
					case ConnectionCheck.LifetimeExceeded:
						reason = "LIFE_TIME";
						break;
					case ConnectionCheck.IdleTimeExceeded:
						reason = "IDLE_TIME";
						break;
					case ConnectionCheck.TestFailed:
						reason = "TEST_CONN";
						break;
					default:
						reason = "UNKNOWN";
						break;
					}
					this.tracer.h(this, connection, reason);
				}
				ConnectionPool2.CloseQuietly(connection);
				if (this.tracer != null)
				{
					this.tracer.k(this, connection, reason);
				}
				try
				{
					if (this.tracer != null)
					{
						this.tracer.W(this, reason);
					}
					connection = ConnectionPool2.CreateConnection(this);
					if (this.tracer != null)
					{
						this.tracer.g(this, connection, reason);
					}
				}
				catch (Exception)
				{
					if (this.tracer != null)
					{
						this.tracer.l(this, "INVALIDATED");
					}
					lock (this.idleConnections)
					{
						this.connectionCount--;
					}
					throw;
				}
			}
			return connection;
		}

		/// <summary>
		/// Lifetime, idle and wait values are multiplied by 1000 into the Ms fields, so 60 becomes
		/// 60000. A negative MaxSize becomes 0, meaning unbounded, and MinSize is capped at
		/// MaxSize; for example poolmaxsize -5 sets both to 0, which also turns off the refill in
		/// Maintain.
		/// </summary>
		private static void LoadOptions(PoolOptions options, ConnectionSettings settings)
		{
			options.MinSize = StringUtil.Nc((string)settings.O(PoolOptions.MinSizeKey), 1);
			options.MaxSize = StringUtil.Nc((string)settings.O(PoolOptions.MaxSizeKey), 100);
			options.LifetimeMs = StringUtil.Nc((string)settings.O(PoolOptions.LifetimeKey), 0) * 1000;
			options.IdleTimeoutMs = StringUtil.Nc((string)settings.O(PoolOptions.IdleTimeoutKey), 60) * 1000;
			options.WaitTimeMs = StringUtil.Nc((string)settings.O(PoolOptions.WaitTimeKey), 60) * 1000;
			options.TestOnRelease = StringUtil.NR((string)settings.O(PoolOptions.TestKey), false);
			if (options.MaxSize < 0)
			{
				options.MaxSize = 0;
			}
			if (options.MinSize > options.MaxSize)
			{
				options.MinSize = options.MaxSize;
			}
		}

		/// <summary>
		/// The manager, when set, may supply the connection and is called with it before n() runs.
		/// If n() throws, the connection is closed quietly and the exception is rethrown so callers
		/// can roll back connectionCount.
		/// </summary>
		private static PooledConnection CreateConnection(ConnectionPool2 pool)
		{
			PooledConnection connection = null;
			if (pool.manager != null)
			{
				connection = pool.manager.Sp(pool.providerName);
			}
			if (connection == null)
			{
				connection = new PooledConnection(pool.providerName);
			}
			connection.BS(pool);
			connection.BB(pool);
			if (pool.manager != null)
			{
				pool.manager.Sv(connection);
			}
			try
			{
				connection.n();
			}
			catch (Exception)
			{
				ConnectionPool2.CloseQuietly(connection);
				throw;
			}
			return connection;
		}

		/// <summary>
		/// Swallows any exception from H(), so cleanup paths never replace the exception already
		/// being handled.
		/// </summary>
		private static void CloseQuietly(PooledConnection connection)
		{
			try
			{
				connection.H();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Runs on the shared timer thread. One pass removes idle connections past their lifetime
		/// and a second removes those past the idle timeout, each walking from the tail and
		/// decrementing the count. The pool is then refilled to MinSize, and everything collected
		/// is closed at the end, outside the lock.
		/// </summary>
		private static void Maintain(ConnectionPool2 pool)
		{
			if (pool == null)
			{
				return;
			}
			if (pool.tracer != null)
			{
				pool.tracer.v(pool, "OK");
			}
			if (pool.shutdown)
			{
				return;
			}
			int lifetimeCount = 0;
			int idleCount = 0;
			ItemList2<PooledConnection> expired = new ItemList2<PooledConnection>();
			if (pool.options.LifetimeMs > 0 && !pool.shutdown)
			{
				lock (pool.idleConnections)
				{
					LinkedListNode<PooledConnection> node = pool.idleConnections.Last;
					while (node != null)
					{
						if (pool.shutdown)
						{
							break;
						}
						// Saves the previous node before Remove, so the walk can go on after the
						// current node is unlinked.
						LinkedListNode<PooledConnection> previous = node.Previous;
						PooledConnection connection = node.Value;
						if (ConnectionPool2.IsLifetimeExceeded(connection, pool.options.LifetimeMs))
						{
							if (pool.tracer != null)
							{
								pool.tracer.R(pool, connection, "LIFE_TIME");
							}
							expired.Add(connection);
							lifetimeCount++;
							pool.idleConnections.Remove(node);
							pool.connectionCount--;
						}
						node = previous;
					}
				}
			}
			if (pool.options.IdleTimeoutMs > 0 && !pool.shutdown)
			{
				lock (pool.idleConnections)
				{
					LinkedListNode<PooledConnection> node = pool.idleConnections.Last;
					while (node != null)
					{
						if (pool.shutdown)
						{
							break;
						}
						LinkedListNode<PooledConnection> previous = node.Previous;
						PooledConnection connection = node.Value;
						if (ConnectionPool2.IsIdleExceeded(connection, pool.options.IdleTimeoutMs))
						{
							if (pool.tracer != null)
							{
								pool.tracer.R(pool, connection, "IDLE_TIME");
							}
							expired.Add(connection);
							idleCount++;
							pool.idleConnections.Remove(node);
							pool.connectionCount--;
						}
						node = previous;
					}
				}
			}
			if (pool.options.MinSize > 0 && !pool.shutdown)
			{
				while (pool.connectionCount < pool.options.MinSize)
				{
					if (pool.shutdown)
					{
						break;
					}
					// The count is checked again under the lock because Acquire and Release change
					// it from other threads.
					lock (pool.idleConnections)
					{
						if (pool.connectionCount >= pool.options.MinSize)
						{
							break;
						}
					}
					PooledConnection created = null;
					try
					{
						if (pool.tracer != null)
						{
							pool.tracer.W(pool, "MIN_SIZE");
						}
						created = ConnectionPool2.CreateConnection(pool);
						if (pool.tracer != null)
						{
							pool.tracer.g(pool, created, "MIN_SIZE");
						}
					}
					catch (Exception)
					{
						if (pool.tracer != null)
						{
							pool.tracer.l(pool, "MIN_SIZE");
						}
					}
					// A failed creation stops the refill until the next timer tick.
					if (created == null)
					{
						break;
					}
					lock (pool.idleConnections)
					{
						if (pool.connectionCount < pool.options.MinSize && !pool.shutdown)
						{
							if (pool.tracer != null)
							{
								pool.tracer.T(pool, created, "MIN_SIZE");
							}
							pool.idleConnections.AddFirst(created);
							pool.connectionCount++;
							if (pool.tracer != null)
							{
								pool.tracer.l(pool, created, "MIN_SIZE");
							}
						}
						else
						{
							// A connection created while the pool had already reached MinSize, or
							// had shut down, is closed instead of added.
							expired.Add(created);
						}
					}
				}
			}
			// The expired list holds lifetime evictions first, then idle evictions, then surplus
			// creations, so the index picks the trace reason. Example: with 2 lifetime and 1 idle
			// eviction, indexes 0 and 1 are LIFE_TIME, 2 is IDLE_TIME and 3 is ABANDON_CONN.
			for (int index = 0; expired.Count > 0; index++)
			{
				PooledConnection connection = expired.GetItem(0);
				expired.RemoveAtPosition(0);
				string reason = null;
				if (pool.tracer != null)
				{
					if (index < lifetimeCount)
					{
						reason = "LIFE_TIME";
					}
					else if (index < lifetimeCount + idleCount)
					{
						reason = "IDLE_TIME";
					}
					else
					{
						reason = "ABANDON_CONN";
					}
					pool.tracer.h(pool, connection, reason);
				}
				ConnectionPool2.CloseQuietly(connection);
				if (pool.tracer != null)
				{
					pool.tracer.k(pool, connection, reason);
				}
			}
			if (pool.tracer != null)
			{
				pool.tracer.H(pool, "OK");
			}
		}

		/// <summary>
		/// A lifetime of 0 or less disables the check. Otherwise the limit is the lifetime plus
		/// StringUtil.Bp of one fifth of it; with 300000 ms the argument to Bp is 60000.
		/// </summary>
		private static bool IsLifetimeExceeded(PooledConnection connection, int lifetime)
		{
			if (lifetime <= 0)
			{
				return false;
			}
			int limit = lifetime + StringUtil.Bp((int)(lifetime * 0.2));
			return connection.b() + limit < Clock.j();
		}

		private static bool IsIdleExceeded(PooledConnection connection, int timeout)
		{
			if (timeout <= 0)
			{
				return false;
			}
			return connection.V() + timeout < Clock.j();
		}

		/// <summary>
		/// Checks run in a fixed order: f(), lifetime, idle time, then X() when TestOnRelease is
		/// set, where any exception means TestFailed. This runs only from TakeConnection, so the
		/// test applies when an idle connection is reused.
		/// </summary>
		private static ConnectionCheck Check(PooledConnection connection, PoolOptions options)
		{
			if (connection.f())
			{
				return ConnectionCheck.ResetRequired;
			}
			if (options.LifetimeMs > 0 && ConnectionPool2.IsLifetimeExceeded(connection, options.LifetimeMs))
			{
				return ConnectionCheck.LifetimeExceeded;
			}
			if (options.IdleTimeoutMs > 0 && ConnectionPool2.IsIdleExceeded(connection, options.IdleTimeoutMs))
			{
				return ConnectionCheck.IdleTimeExceeded;
			}
			if (options.TestOnRelease)
			{
				try
				{
					connection.X();
				}
				catch (Exception)
				{
					return ConnectionCheck.TestFailed;
				}
			}
			return ConnectionCheck.Valid;
		}

		/// <summary>
		/// The first builder given is kept, and later calls do nothing once one is stored.
		/// </summary>
		internal void SetStringBuilder(DbConnectionStringBuilder builder)
		{
			if (this.stringBuilder == null)
			{
				this.stringBuilder = builder;
			}
		}

		private readonly PruneTarget pruneTarget;

		private readonly string providerName;

		private readonly string connectionString;

		private readonly string key;

		private readonly ConnectionSettings settings;

		private readonly PoolOptions options;

		private Semaphore semaphore;

		private ConnectionFactory manager;

		private PoolTracer tracer;

		private bool shutdown;

		private ConnectionSettings overrideSettings;

		private readonly LinkedList<PooledConnection> idleConnections;

		private int connectionCount;

		internal DbConnectionStringBuilder stringBuilder;

		/// <summary>
		/// Static, so every pool shares one timer and one target list.
		/// </summary>
		private static readonly ConnectionPool2.PruneScheduler Scheduler = new ConnectionPool2.PruneScheduler();

		private enum ConnectionCheck
		{
			Valid,
			ResetRequired,
			LifetimeExceeded,
			IdleTimeExceeded,
			TestFailed
		}

		public sealed class PoolOptions
		{
			public static readonly string MaxSizeKey = "poolmaxsize";

			public static readonly string MinSizeKey = "poolminsize";

			public static readonly string WaitTimeKey = "poolwaittime";

			public static readonly string LifetimeKey = "connectionlifetime";

			public static readonly string IdleTimeoutKey = "poolidletimeout";

			public static readonly string TestKey = "testpooledconnection";

			public int MinSize;

			public int MaxSize;

			public int LifetimeMs;

			public int IdleTimeoutMs;

			public int WaitTimeMs;

			public bool TestOnRelease;
		}

		/// <summary>
		/// Creates the timer on the first Register, with no initial delay and a 3000 ms period, and
		/// disposes it when the registration count drops to zero. Unregister only marks the target
		/// expired; OnTimer unlinks expired targets while it walks the list.
		/// </summary>
		private sealed class PruneScheduler
		{
			public void Register(PruneTarget target)
			{
				bool flag = false;
				try
				{
					Monitor.Enter(this.syncRoot, ref flag);
					if (this.timer == null)
					{
						this.timer = new Timer(new TimerCallback(this.OnTimer), null, 0, PruneScheduler.IntervalMs);
					}
					this.registrations++;
					if (target != null)
					{
						this.targets.AddLast(target);
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(this.syncRoot);
					}
				}
			}

			public void Unregister(PruneTarget target)
			{
				if (target != null)
				{
					target.MarkExpired();
				}
				bool flag = false;
				try
				{
					Monitor.Enter(this.syncRoot, ref flag);
					// The count never drops below zero, even when Unregister is called more often
					// than Register.
					this.registrations = Math.Max(0, this.registrations - 1);
					if (this.registrations > 0)
					{
						return;
					}
					if (this.timer != null)
					{
						this.timer.Dispose();
						this.timer = null;
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(this.syncRoot);
					}
				}
			}

			/// <summary>
			/// The running flag lets only one walk run at a time, so an overlapping tick returns at
			/// once. The lock is held only while moving along the list or unlinking a node, never
			/// during Prune, so Register can append targets mid-walk. The walk stops early once the
			/// timer has been disposed.
			/// </summary>
			private void OnTimer(object state)
			{
				bool flag = false;
				try
				{
					Monitor.Enter(this.syncRoot, ref flag);
					if (this.running)
					{
						return;
					}
					this.running = true;
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(this.syncRoot);
					}
				}
				LinkedListNode<PruneTarget> node = this.targets.First;
				LinkedListNode<PruneTarget> removed = null;
				try
				{
					while (this.timer != null && node != null)
					{
						if (node.Value.IsExpired())
						{
							flag = false;
							try
							{
								Monitor.Enter(this.syncRoot, ref flag);
								removed = node;
								node = node.Next;
								this.targets.Remove(removed);
							}
							finally
							{
								if (flag)
								{
									Monitor.Exit(this.syncRoot);
								}
							}
						}
						else
						{
							node.Value.Prune();
							flag = false;
							try
							{
								Monitor.Enter(this.syncRoot, ref flag);
								node = node.Next;
							}
							finally
							{
								if (flag)
								{
									Monitor.Exit(this.syncRoot);
								}
							}
						}
					}
				}
				finally
				{
					bool flag2 = false;
					try
					{
						Monitor.Enter(this.syncRoot, ref flag2);
						// Cleared in finally so an exception during the walk does not block later
						// ticks.
						this.running = false;
					}
					finally
					{
						if (flag2)
						{
							Monitor.Exit(this.syncRoot);
						}
					}
				}
			}

			private static readonly int IntervalMs = 3000;

			private readonly object syncRoot = new object();

			private LinkedList<ConnectionPool2.PruneTarget> targets = new LinkedList<ConnectionPool2.PruneTarget>();

			private Timer timer;

			private int registrations;

			private bool running;
		}

		/// <summary>
		/// Links a pool to the scheduler. Prune swallows any exception from Maintain so the timer
		/// callback never throws, and the expired flag tells OnTimer to unlink this target.
		/// </summary>
		private sealed class PruneTarget
		{
			public PruneTarget(ConnectionPool2 pool)
			{
				this.pool = pool;
			}

			public void Prune()
			{
				try
				{
					ConnectionPool2.Maintain(this.pool);
				}
				catch (Exception)
				{
				}
			}

			public void MarkExpired()
			{
				this.expired = true;
			}

			public bool IsExpired()
			{
				bool result = this.expired;
				return result;
			}

			private readonly ConnectionPool2 pool;

			private bool expired;
		}
	}

	/// <summary>
	/// Single-bit masks from 1 up to 16384, plus AllBits with all 32 bits set, and lowercase
	/// operation name strings.
	/// </summary>
	internal class OperationFlags
	{
		public static readonly uint AllBits = uint.MaxValue;

		public static readonly uint Bit0 = 1u;

		public static readonly uint Bit1 = 2u;

		public static readonly uint Bit2 = 4u;

		public static readonly uint Bit3 = 8u;

		public static readonly uint Bit4 = 16u;

		public static readonly uint Bit5 = 32u;

		public static readonly uint Bit6 = 64u;

		public static readonly uint Bit7 = 128u;

		public static readonly uint Bit8 = 256u;

		public static readonly uint Bit9 = 512u;

		public static readonly uint Bit10 = 1024u;

		public static readonly uint Bit11 = 2048u;

		public static readonly uint Bit12 = 4096u;

		public static readonly uint Bit13 = 8192u;

		public static readonly uint Bit14 = 16384u;

		public static readonly string Everything = "all";

		public static readonly string Ddl = "ddl";

		public static readonly string Insert = "insert";

		public static readonly string Update = "update";

		public static readonly string Upsert = "upsert";

		public static readonly string Delete = "delete";

		public static readonly string Execute = "execute";

		public static readonly string Replicate = "replicate";

		public static readonly string Cache = "cache";

		public static readonly string SysConnectionProps = "sysconnectionprops";

		public static readonly string SelectInto = "selectinto";

		public static readonly string LoggingToFile = "loggingtofile";

		public static readonly string CreateSchema = "createschema";

		public static readonly string LocalViewDdl = "localviewddl";

		public static readonly string DiskIo = "diskio";

		public static readonly string HttpTestFile = "httptestfile";
	}
}

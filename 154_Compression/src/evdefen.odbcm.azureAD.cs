/*
 * Routes the calls on a database connection through an optional interceptor, which retries a call
 * on another cluster channel or server after a failure the cluster manager accepts as recoverable.
 * ConnectionProxyBase forwards each operation to an inner handle. It either calls the handle
 * directly or hands the interceptor a delegate bound to it. ClusterConnection supplies an
 * interceptor that re-runs the delegate and rebuilds statement arguments between attempts; it also
 * tracks a connection state and an in-transaction flag, and its interceptor never retries while
 * that flag is set. ClusterConnectionWrapper sits in front of a settings source, answers "Server"
 * and "Port" from comma-separated lists, and moves round-robin to the next server that passes a
 * connection test.
 */
using System;

namespace Compression
{
	/// <summary>
	/// Subclasses supply Inner, Context and Interceptor. While Interceptor is null, each call goes
	/// straight to Inner. Once it is set, the call is bound as a delegate to Inner's method and its
	/// arguments are boxed into an array, so the interceptor can run the call again or swap an
	/// argument; value-type results come back boxed and the cast unboxes them.
	/// </summary>
	internal abstract class ConnectionProxyBase : ConnectionHandle
	{
		/// <summary>
		/// Expected to assign Interceptor; until it runs, every call forwards to Inner with no
		/// retry.
		/// </summary>
		public abstract void AttachInterceptor();

		public ConnectionHandle GetInner()
		{
			ConnectionHandle result = Inner;
			return result;
		}

		public int GetCount()
		{
			int result;
			if (Interceptor != null)
			{
				// The delegate captures the Inner instance of this moment, so reassigning Inner
				// later does not change a retry that is already running.
				result = (int)Interceptor.Invoke(new GetCountCallback(Inner.GetCount), null);
			}
			else
			{
				result = Inner.GetCount();
			}
			return result;
		}

		public bool IsOpen()
		{
			bool result;
			if (Interceptor != null)
			{
				result = (bool)Interceptor.Invoke(new IsOpenCallback(Inner.IsOpen), null);
			}
			else
			{
				result = Inner.IsOpen();
			}
			return result;
		}

		public CatalogInfo[] GetColumns()
		{
			CatalogInfo[] result;
			if (Interceptor != null)
			{
				result = (CatalogInfo[])Interceptor.Invoke(new GetColumnsCallback(Inner.GetColumns), null);
			}
			else
			{
				result = Inner.GetColumns();
			}
			return result;
		}

		public SchemaTableInfo[] GetTableInfo(string cataloguePattern)
		{
			SchemaTableInfo[] result;
			if (Interceptor != null)
			{
				// The array order must match the delegate's parameter order, because the
				// interceptor passes the array to DynamicInvoke as it is.
				result = (SchemaTableInfo[])Interceptor.Invoke(new GetTableInfoCallback(Inner.GetTableInfo), new object[1] { cataloguePattern });
			}
			else
			{
				result = Inner.GetTableInfo(cataloguePattern);
			}
			return result;
		}

		public ODataRequest[] ExecuteRows(string catalogue, string schemaPattern, string tablePattern, string[] types)
		{
			ODataRequest[] result;
			if (Interceptor != null)
			{
				result = (ODataRequest[])Interceptor.Invoke(new ExecuteRowsCallback(Inner.ExecuteRows), new object[4] { catalogue, schemaPattern, tablePattern, types });
			}
			else
			{
				result = Inner.ExecuteRows(catalogue, schemaPattern, tablePattern, types);
			}
			return result;
		}

		public ColumnInfo[] ExecuteQuery(string catalogue, string schemaPattern, string tablePattern, string columnPattern)
		{
			ColumnInfo[] result;
			if (Interceptor != null)
			{
				result = (ColumnInfo[])Interceptor.Invoke(new ExecuteQueryCallback(Inner.ExecuteQuery), new object[4] { catalogue, schemaPattern, tablePattern, columnPattern });
			}
			else
			{
				result = Inner.ExecuteQuery(catalogue, schemaPattern, tablePattern, columnPattern);
			}
			return result;
		}

		public ForeignKeyInfo[] ListIndexes(string catalogue, string schemaPattern, string table)
		{
			ForeignKeyInfo[] result;
			if (Interceptor != null)
			{
				result = (ForeignKeyInfo[])Interceptor.Invoke(new ListIndexesCallback(Inner.ListIndexes), new object[3] { catalogue, schemaPattern, table });
			}
			else
			{
				result = Inner.ListIndexes(catalogue, schemaPattern, table);
			}
			return result;
		}

		public global::IndexInfo[] QueryTable(string catalogue, string schemaPattern, string tablePattern, int unique)
		{
			global::IndexInfo[] result;
			if (Interceptor != null)
			{
				// The int travels boxed in the object array and is unboxed again when
				// DynamicInvoke matches the int parameter.
				result = (global::IndexInfo[])Interceptor.Invoke(new QueryTableCallback(Inner.QueryTable), new object[4] { catalogue, schemaPattern, tablePattern, unique });
			}
			else
			{
				result = Inner.QueryTable(catalogue, schemaPattern, tablePattern, unique);
			}
			return result;
		}

		public IndexInfo[] ListKeys(string catalogue, string schemaPattern, string table)
		{
			IndexInfo[] result;
			if (Interceptor != null)
			{
				result = (IndexInfo[])Interceptor.Invoke(new ListKeysCallback(Inner.ListKeys), new object[3] { catalogue, schemaPattern, table });
			}
			else
			{
				result = Inner.ListKeys(catalogue, schemaPattern, table);
			}
			return result;
		}

		public ParameterInfo[] ListViews(string catalogue, string schemaPattern, string table)
		{
			ParameterInfo[] result;
			if (Interceptor != null)
			{
				result = (ParameterInfo[])Interceptor.Invoke(new ListViewsCallback(Inner.ListViews), new object[3] { catalogue, schemaPattern, table });
			}
			else
			{
				result = Inner.ListViews(catalogue, schemaPattern, table);
			}
			return result;
		}

		public ProcedureInfo[] ListProcedures(string catalogue, string schemaPattern, string table)
		{
			ProcedureInfo[] result;
			if (Interceptor != null)
			{
				result = (ProcedureInfo[])Interceptor.Invoke(new ListProceduresCallback(Inner.ListProcedures), new object[3] { catalogue, schemaPattern, table });
			}
			else
			{
				result = Inner.ListProcedures(catalogue, schemaPattern, table);
			}
			return result;
		}

		public ParameterInfo[] ListTriggers(string catalogue, string schemaPattern, string table)
		{
			ParameterInfo[] result;
			if (Interceptor != null)
			{
				result = (ParameterInfo[])Interceptor.Invoke(new ListTriggersCallback(Inner.ListTriggers), new object[3] { catalogue, schemaPattern, table });
			}
			else
			{
				result = Inner.ListTriggers(catalogue, schemaPattern, table);
			}
			return result;
		}

		public ProcedureInfo[] ListSchemas(string catalogue, string schemaPattern, string table)
		{
			ProcedureInfo[] result;
			if (Interceptor != null)
			{
				result = (ProcedureInfo[])Interceptor.Invoke(new ListSchemasCallback(Inner.ListSchemas), new object[3] { catalogue, schemaPattern, table });
			}
			else
			{
				result = Inner.ListSchemas(catalogue, schemaPattern, table);
			}
			return result;
		}

		public IStatement GetStatement(IStatementOptions lsrStatement)
		{
			IStatement result;
			if (Interceptor != null)
			{
				// When ClusterInterceptor rebuilds a statement for a retried CloseStatement or
				// OpenSession, it calls this method, so creating the replacement also goes through
				// the interceptor.
				result = (IStatement)Interceptor.Invoke(new GetStatementCallback(Inner.GetStatement), new object[1] { lsrStatement });
			}
			else
			{
				result = Inner.GetStatement(lsrStatement);
			}
			return result;
		}

		public IStatementInfo CloseStatement(IStatement stmtKey)
		{
			IStatementInfo result;
			if (Interceptor != null)
			{
				// After a recoverable failure the interceptor overwrites element 0 of this array
				// with a new statement, so the attempt that finally succeeds may close a different
				// statement than stmtKey.
				result = (IStatementInfo)Interceptor.Invoke(new CloseStatementCallback(Inner.CloseStatement), new object[1] { stmtKey });
			}
			else
			{
				result = Inner.CloseStatement(stmtKey);
			}
			return result;
		}

		public IResultReader OpenSession(IStatement stmtKey, SchemaContext parameterBuffer, int suppressConnectionInfo)
		{
			IResultReader result;
			if (Interceptor != null)
			{
				// stmtKey must stay at index 0: on a retry the interceptor throws if that element
				// is not an IStatement, and otherwise replaces it with a rebuilt statement.
				result = (IResultReader)Interceptor.Invoke(new OpenSessionCallback(Inner.OpenSession), new object[3] { stmtKey, parameterBuffer, suppressConnectionInfo });
			}
			else
			{
				result = Inner.OpenSession(stmtKey, parameterBuffer, suppressConnectionInfo);
			}
			return result;
		}

		public virtual void TestConnection()
		{
			if (Interceptor != null)
			{
				Interceptor.Invoke(new TestCallback(Inner.TestConnection), null);
			}
			else
			{
				Inner.TestConnection();
			}
		}

		public virtual void Connect()
		{
			if (Interceptor != null)
			{
				Interceptor.Invoke(new ConnectCallback(Inner.Connect), null);
			}
			else
			{
				Inner.Connect();
			}
		}

		public virtual void Disconnect()
		{
			// Disconnecting never goes through the interceptor, so a failure here is not retried.
			Inner.Disconnect();
		}

		public virtual void Flush()
		{
			if (Interceptor != null)
			{
				Interceptor.Invoke(new ReleaseCallback(Inner.Flush), null);
			}
			else
			{
				Inner.Flush();
			}
		}

		public void SetAutoCommit(bool autoCommit)
		{
			if (Interceptor != null)
			{
				Interceptor.Invoke(new SetAutoCommitCallback(Inner.SetAutoCommit), new object[1] { autoCommit });
			}
			else
			{
				Inner.SetAutoCommit(autoCommit);
			}
		}

		public virtual void BeginTransaction()
		{
			if (Interceptor != null)
			{
				Interceptor.Invoke(new BeginCallback(Inner.BeginTransaction), null);
			}
			else
			{
				Inner.BeginTransaction();
			}
		}

		public virtual void CommitTransaction()
		{
			if (Interceptor != null)
			{
				Interceptor.Invoke(new CommitCallback(Inner.CommitTransaction), null);
			}
			else
			{
				Inner.CommitTransaction();
			}
		}

		public virtual void RollbackTransaction()
		{
			if (Interceptor != null)
			{
				Interceptor.Invoke(new RollbackCallback(Inner.RollbackTransaction), null);
			}
			else
			{
				Inner.RollbackTransaction();
			}
		}

		public void SetIsolationLevel(int transactionIsolation)
		{
			if (Interceptor != null)
			{
				Interceptor.Invoke(new SetIsolationCallback(Inner.SetIsolationLevel), new object[1] { transactionIsolation });
			}
			else
			{
				Inner.SetIsolationLevel(transactionIsolation);
			}
		}

		public void SetStatement(IStatement stmtKey)
		{
			if (Interceptor != null)
			{
				Interceptor.Invoke(new SetStatementCallback(Inner.SetStatement), new object[1] { stmtKey });
			}
			else
			{
				Inner.SetStatement(stmtKey);
			}
		}

        /// <summary>
        /// The handle every operation is forwarded to; the delegates built above are bound to it.
        /// </summary>
        protected internal ConnectionHandle Inner;

        /// <summary>
        /// Supplies the log sink used by ClusterConnection and its interceptor.
        /// </summary>
        protected internal ServiceContext Context;

        /// <summary>
        /// Null means direct forwarding; ClusterConnection fills it in AttachInterceptor.
        /// </summary>
        protected MethodInvoker Interceptor;

        /// <summary>
        /// Each delegate type mirrors one Inner signature so a method group can be bound to it; the
        /// interceptor reads the bound method's name back through Method.Name.
        /// </summary>
        private delegate int GetCountCallback();
        private delegate bool IsOpenCallback();
        private delegate CatalogInfo[] GetColumnsCallback();
        private delegate SchemaTableInfo[] GetTableInfoCallback(string p0);
        private delegate ODataRequest[] ExecuteRowsCallback(string p0, string p1, string p2, string[] p3);
        private delegate ColumnInfo[] ExecuteQueryCallback(string p0, string p1, string p2, string p3);
        private delegate ForeignKeyInfo[] ListIndexesCallback(string p0, string p1, string p2);
        private delegate global::IndexInfo[] QueryTableCallback(string p0, string p1, string p2, int p3);
        private delegate IndexInfo[] ListKeysCallback(string p0, string p1, string p2);
        private delegate ParameterInfo[] ListViewsCallback(string p0, string p1, string p2);
        private delegate ProcedureInfo[] ListProceduresCallback(string p0, string p1, string p2);
        private delegate ParameterInfo[] ListTriggersCallback(string p0, string p1, string p2);
        private delegate ProcedureInfo[] ListSchemasCallback(string p0, string p1, string p2);
        private delegate IStatement GetStatementCallback(IStatementOptions p0);
        private delegate IStatementInfo CloseStatementCallback(IStatement p0);
        private delegate IResultReader OpenSessionCallback(IStatement p0, SchemaContext p1, int p2);
        private delegate void TestCallback();
        private delegate void ConnectCallback();
        private delegate void ReleaseCallback();
        private delegate void SetAutoCommitCallback(bool p0);
        private delegate void BeginCallback();
        private delegate void CommitCallback();
        private delegate void RollbackCallback();
        private delegate void SetIsolationCallback(int p0);
        private delegate void SetStatementCallback(IStatement p0);
    }
	/// <summary>
	/// The overrides below (test, connect, disconnect, flush, begin, commit, rollback) skip the
	/// interceptor and handle failures themselves. The non-virtual operations inherited from the
	/// base still go through it.
	/// </summary>
	internal class ClusterConnection : ConnectionProxyBase, IClusterRouting
	{
		/// <summary>
		/// Connect moves the state from 0 to 1 after Inner.Connect, and to 2 once the count has
		/// been read; Disconnect sets it back to 0.
		/// </summary>
		private static readonly int StateDisconnected = 0, StateConnected = 1, StateReady = 2;

		private static readonly string LogPrefix = "[Cluster]";

		/// <summary>
		/// Must be set before Connect, which throws ClusterException when it is null. X(Exception)
		/// returns a non-null cause only for failures that are retried; o records that cause
		/// together with the operation name.
		/// </summary>
		private IClusterManager manager;

		private int state;

		/// <summary>
		/// Set after a successful BeginTransaction and cleared by commit, rollback, Connect and
		/// every applied channel switch. While it is true, intercepted calls are rethrown instead
		/// of retried.
		/// </summary>
		private bool inTransaction;

		/// <summary>
		/// Holds the value of Inner.GetCount() read during the last successful Connect.
		/// </summary>
		private int connectionCount;

		public override void AttachInterceptor()
		{
			// The interceptor keeps the Inner and Context of this moment in its own fields.
			Interceptor = new ClusterInterceptor(this, Inner, Context);
		}

		public override void TestConnection()
		{
			// While connected, the test is repeated after each recoverable failure, with a channel
			// switch in between. While disconnected, a full Connect serves as the test, and the
			// finally block disconnects again even when Connect throws.
			if (state != StateDisconnected)
			{
				while (true)
				{
					try
					{
						Inner.TestConnection();
					}
					catch (Exception e)
					{
						Exception e2;
						// A null cause marks the failure as not recoverable. The bare throw keeps
						// the original stack trace.
						if ((e2 = manager.X(e)) == null)
						{
							throw;
						}
						manager.o(e2, "testConnection");
						SwitchChannel();
						continue;
					}
					break;
				}
			}
			else
			{
				try
				{
					Connect();
				}
				finally
				{
					Disconnect();
				}
			}
		}

		public override void Connect()
		{
			if (manager == null)
			{
				throw new ClusterException(LogPrefix, "The instance of ClusterManager cannot be empty.");
			}
			// i and B run once per Connect call, before the first attempt.
			manager.i();
			manager.B();
			// The loop ends only when the state reaches Ready or on a failure for which manager.X
			// returns null. If Inner.Connect succeeded but GetCount failed, the state is already
			// Connected, so the next pass skips Inner.Connect and only reads the count again. No
			// channel switch happens between these attempts.
			while (true)
			{
				try
				{
					if (state == StateDisconnected)
					{
						Inner.Connect();
						state = StateConnected;
					}
					// Read directly from Inner, not through the interceptor.
					connectionCount = Inner.GetCount();
					inTransaction = false;
					state = StateReady;
				}
				catch (Exception e)
				{
					Exception e2;
					if ((e2 = manager.X(e)) == null)
					{
						throw;
					}
					manager.o(e2, "connect");
				}
				if (state == StateReady)
				{
					break;
				}
			}
		}

		public override void Disconnect()
		{
			// The finally block sets the state to Disconnected and calls manager.m even when
			// Inner.Disconnect throws, so a failed disconnect still needs a full Connect
			// afterwards.
			try
			{
				Inner.Disconnect();
			}
			catch (Exception e)
			{
				WriteLog(1, "Failed to execute method disconnect, error message: {0}", StringUtil.yF(e));
				throw;
			}
			finally
			{
				state = StateDisconnected;
				manager.m();
			}
		}

		public override void Flush()
		{
			// Goes straight to Inner, so a failed flush is not retried.
			Inner.Flush();
		}

		public override void BeginTransaction()
		{
			while (true)
			{
				// The flag is set only after Inner.BeginTransaction returns. A recoverable failure
				// switches the channel and begins again on the new one.
				try
				{
					Inner.BeginTransaction();
					inTransaction = true;
				}
				catch (Exception e)
				{
					Exception e2;
					if ((e2 = manager.X(e)) == null)
					{
						throw;
					}
					manager.o(e2, "beginTransaction");
					SwitchChannel();
					continue;
				}
				break;
			}
		}

		public override void CommitTransaction()
		{
			// A failed commit is logged at level 5 and rethrown with no retry, and inTransaction
			// keeps its value.
			try
			{
				Inner.CommitTransaction();
			}
			catch (Exception e)
			{
				WriteLog(5, "Failed to commit transaction, error message: {0}", StringUtil.yF(e));
				throw e;
			}
			// Only a successful commit reaches here. The flag is cleared and manager.T notified,
			// and then any pending switch is applied, at the transaction boundary.
			inTransaction = false;
			manager.T();
			SwitchChannel();
		}

		public override void RollbackTransaction()
		{
			try
			{
				// Same handling as a commit: a failure is logged at level 5 and rethrown without
				// clearing the flag.
				Inner.RollbackTransaction();
			}
			catch (Exception e)
			{
				WriteLog(5, "Failed to rollback transaction, error message: {0}", StringUtil.yF(e));
				throw e;
			}
			inTransaction = false;
			manager.T();
			SwitchChannel();
		}

		private void SwitchChannel()
		{
			// Each pass asks the manager for a pending switch; a() returning false means there is
			// nothing to apply. If applying a switch fails with a recoverable cause, the failure
			// is logged and the manager is asked again. The loop ends when no switch is pending,
			// when one is applied, or when a failure that is not recoverable is rethrown.
			while (true)
			{
				ISwitchResult switchResult = manager.X();
				if (!switchResult.a())
				{
					break;
				}
				try
				{
					// Cleared before the switch is applied, so it stays false even if X() throws.
					inTransaction = false;
					switchResult.X();
				}
				catch (Exception ex)
				{
					Exception ex2;
					if ((ex2 = manager.X(ex)) != null)
					{
						WriteLog(1, "Switch successfully, but failed to update the transaction status, error message: {0}", StringUtil.yF(ex2));
						manager.o(ex2, "onChannelSwitched");
						continue;
					}
					throw;
				}
				break;
			}
		}

		private void WriteLog(int level, string format, params object[] args)
		{
			// Messages are dropped when Context has no log sink, and the format is prefixed with
			// "[Cluster]". Context itself must be non-null.
			if (Context.GetLogSink() != null)
			{
				Context.GetLogSink().b(level, LogCategory.QU, LogPrefix + format, args);
			}
		}

		/// <summary>
		/// Forwards only when Inner implements IClusterRouting, and returns null otherwise. Neither
		/// path goes through the interceptor.
		/// </summary>
		public IResultReader OpenCursor(string cursorName)
		{
			IResultReader result;
			if (Inner is IClusterRouting)
			{
				result = ((IClusterRouting)Inner).OpenCursor(cursorName);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public IResultReader CloseCursor(string cursorName)
		{
			IResultReader result;
			if (Inner is IClusterRouting)
			{
				result = ((IClusterRouting)Inner).CloseCursor(cursorName);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Does nothing when Inner does not implement IClusterRouting.
		/// </summary>
		public void ReleaseCursor(string cursorName)
		{
			if (Inner is IClusterRouting)
			{
				((IClusterRouting)Inner).ReleaseCursor(cursorName);
			}
		}

		/// <summary>
		/// Uses the owner's manager, its in-transaction flag and SwitchChannel to decide whether to
		/// retry a bound call, and how.
		/// </summary>
		internal sealed class ClusterInterceptor : MethodInvoker
		{
			private ClusterConnection owner;

			private ConnectionHandle connection;

			private ServiceContext context;

			public ClusterInterceptor(ClusterConnection owner, ConnectionHandle connection, ServiceContext context)
			{
				this.owner = owner;
				this.connection = connection;
				this.context = context;
			}

			/// <summary>
			/// DynamicInvoke wraps an exception from the target in a TargetInvocationException. The
			/// wrapper is what goes to manager.X, while the original exception, InnerException, is
			/// what gets rethrown. The loop returns on the first successful attempt.
			/// </summary>
			public override object Invoke(Delegate method, object[] args)
			{
				object result = null;
				while (true)
				{
					try
					{
						result = method.DynamicInvoke(args);
						return result;
					}
					catch (Exception ex)
					{
						// Inside a transaction nothing is retried; the original exception is
						// rethrown at once.
						if (this.owner.inTransaction)
						{
							throw ex.InnerException;
						}
						Exception cause = this.owner.manager.X(ex);
						if (cause == null)
						{
							throw ex.InnerException;
						}
						// This is the name of the method the delegate is bound to, such as
						// "OpenSession" for the delegate built in ConnectionProxyBase.OpenSession.
						// It labels the failure for the manager and picks the statement branch
						// below.
						string name = method.Method.Name;
						this.owner.manager.o(cause, name);
						this.owner.SwitchChannel();
						// For these two calls the old statement is closed through CU after the
						// switch, and a failure to close is only logged at level 3. A statement is
						// then built from its CC result and put in its place, so the next pass
						// runs on that statement.
						if (StringUtil.HV(name, "CloseStatement") || StringUtil.HV(name, "OpenSession"))
						{
							if (!(args[0] is IStatement))
							{
								throw new Exception(StringUtil.kY("Invalid method name: {0}", name));
							}
							try
							{
								((IStatement)args[0]).CU();
							}
							catch (Exception ex2)
							{
								if (this.context.GetLogSink() != null)
								{
									this.context.GetLogSink().b(3, LogCategory.QU.KS(ClusterConnection.LogPrefix), "Failed to close current statement, error message: {0}", StringUtil.yF(ex2));
								}
							}
							// owner.GetStatement goes through this same interceptor, so building
							// the replacement can itself retry and switch channel.
							args[0] = this.owner.GetStatement(((IStatement)args[0]).CC());
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// Invoke receives the bound delegate and its arguments (null for parameterless methods). It
	/// returns the method's result as an object, which is null for void methods.
	/// </summary>
	internal abstract class MethodInvoker
	{
		public abstract object Invoke(Delegate method, object[] args);
	}

	/// <summary>
	/// Delegates almost everything to source, except the cluster server and port lists, the client
	/// name, a few no-op callbacks and the failover decision used by IsRetryable.
	/// </summary>
	internal class ClusterConnectionWrapper : SourceContext, ServiceContext, IConnectionSwitch
	{
		/// <summary>
		/// Every setting and service not handled here is read from this context.
		/// </summary>
		private SourceContext source;

		private string clientName;

		/// <summary>
		/// Indexes servers, and also ports when in range. Only SwitchServer changes it, and it
		/// starts at 0.
		/// </summary>
		private int serverIndex;

		/// <summary>
		/// Becomes true once a Server or Port value with more than one entry is configured. While
		/// it is false, IsRetryable returns false and GetSetting defers to source.
		/// </summary>
		private bool clusterEnabled;

		private RowList<string> ports, servers;

		/// <summary>
		/// OnDisconnected sets it to a FailoverException, and only a successful SwitchServer clears
		/// it. It lets a later error whose own chain has no failover cause still trigger a switch.
		/// </summary>
		private Exception lastError;

		public bool IsRetryable(Exception error, ConnectionHandle connection)
		{
			// Without cluster mode no error is retryable, whatever its type.
			if (!clusterEnabled)
			{
				return false;
			}
			Exception cause = error;
			// Walks the InnerException chain looking for a FailoverException. A
			// ConnectionRefusedException also stops the walk, but only when its own
			// message contains "actively refused".
			while (cause != null && !(cause is FailoverException))
			{
				if (cause is ConnectionRefusedException && cause.Message.ToLower().Contains("actively refused"))
				{
					break;
				}
				cause = cause.InnerException;
			}
			// A non-null cause means the walk stopped on a failover or refused connection; the
			// switch is reported under the original error.
			if (cause != null)
			{
				return SwitchServer(error, connection);
			}
			if (this.lastError != null && this.lastError is FailoverException)
			{
				return SwitchServer(this.lastError, connection);
			}
			return false;
		}

		public string GetUser()
		{
			string result = source.GetUser();
			return result;
		}

		public string GetDatabase()
		{
			string result = source.GetDatabase();
			return result;
		}

		public RowList<string> GetWarnings()
		{
			RowList<string> result = source.GetWarnings();
			return result;
		}

		public ConnectionHandle GetMetadata()
		{
			ConnectionHandle result = source.GetMetadata();
			return result;
		}

		public ConnectionHandle GetInnerConnection()
		{
			ConnectionHandle result = source.GetInnerConnection();
			return result;
		}

		public IConnectionOptions GetTypes()
		{
			IConnectionOptions result = source.GetTypes();
			return result;
		}

		public DbSession CreateCommand(bool flag)
		{
			DbSession result = source.CreateCommand(flag);
			return result;
		}

		public IConnectionState2 GetSchemaTable()
		{
			IConnectionState2 result = source.GetSchemaTable();
			return result;
		}

		public string GetSetting(string name)
		{
			string result;
			// Server is read at serverIndex without a range check on servers. Example: with
			// servers a,b,c and ports 1,2 at index 1, Server gives b and Port gives 2.
			if (clusterEnabled && servers != null && StringUtil.HV(name, "Server"))
			{
				result = servers.pM(this.serverIndex);
			}
			else if (clusterEnabled && ports != null && this.serverIndex < ports.bC() && StringUtil.HV(name, "Port"))
			{
				result = ports.pM(this.serverIndex);
			}
			else
			{
				result = source.GetSetting(name);
			}
			return result;
		}

		public object GetParameter(ColumnKind kind)
		{
			object result = source.GetParameter(kind);
			return result;
		}

		public bool GetFlag(string name, bool defaultValue)
		{
			bool result = source.GetFlag(name, defaultValue);
			return result;
		}

		public int GetIntSetting(string name, int defaultValue)
		{
			int result = source.GetIntSetting(name, defaultValue);
			return result;
		}

		public string GetStringSetting(ColumnKind kind, string defaultValue)
		{
			string result = source.GetStringSetting(kind, defaultValue);
			return result;
		}

		public bool GetBoolSetting(ColumnKind kind, bool defaultValue)
		{
			bool result = source.GetBoolSetting(kind, defaultValue);
			return result;
		}

		public int GetIntOption(ColumnKind kind, int defaultValue)
		{
			int result = source.GetIntOption(kind, defaultValue);
			return result;
		}

		public string GetClientName()
		{
			// Held locally and never passed to source.
			string result = this.clientName;
			return result;
		}

		public void SetClientName(string clientName)
		{
			this.clientName = clientName;
		}

		public bool IsSupported(string feature)
		{
			bool result = source.IsSupported(feature);
			return result;
		}

		public string GetSessionKey()
		{
			string result = source.GetSessionKey();
			return result;
		}

		public string[] GetStringArray(ColumnKind kind, string[] defaultValue)
		{
			string[] result = source.GetStringArray(kind, defaultValue);
			return result;
		}

		public IConnectionPool GetLogger()
		{
			IConnectionPool result = source.GetLogger();
			return result;
		}

		public IDiagnostics GetRowSet()
		{
			IDiagnostics result = source.GetRowSet();
			return result;
		}

		public IDiagnostics GetDiagnostics()
		{
			IDiagnostics result = source.GetDiagnostics();
			return result;
		}

		public IDiagnostics GetResultSet()
		{
			IDiagnostics result = source.GetResultSet();
			return result;
		}

		public void ConfigureServers(string name, string value)
		{
			// The value is split on commas. Only a list with more than one entry is stored here
			// and turns on cluster mode, and such a value is not passed to source. Example: Server
			// "h1,h2" stores two servers, while Server "h1" goes to source.ConfigureServers like
			// any other name.
			if (StringUtil.HV(name, "Server"))
			{
				string[] array = StringUtil.VS(value, true, ",");
				if (array.Length > 1)
				{
					this.servers = new RowList<string>();
					for (int i = 0; i < array.Length; i++)
					{
						this.servers.Add(array[i]);
					}
					if (this.servers.bC() > 0 && !this.clusterEnabled)
					{
						this.clusterEnabled = true;
					}
					return;
				}
			}
			else if (StringUtil.HV(name, "Port"))
			{
				string[] array = StringUtil.VS(value, true, ",");
				if (array.Length > 1)
				{
					this.ports = new RowList<string>();
					for (int i = 0; i < array.Length; i++)
					{
						this.ports.Add(array[i]);
					}
					if (this.ports.bC() > 0 && !this.clusterEnabled)
					{
						this.clusterEnabled = true;
					}
					return;
				}
			}
			source.ConfigureServers(name, value);
		}

		public CatalogInfo[] GetPools()
		{
			CatalogInfo[] result = source.GetPools();
			return result;
		}

		public SchemaTableInfo[] GetColumnsFor(string catalog)
		{
			SchemaTableInfo[] result = ((ServiceContext)source).GetColumnsFor(catalog);
			return result;
		}

		public ODataRequest[] FetchIndexes(string catalog, string schema, string table)
		{
			ODataRequest[] result = source.FetchIndexes(catalog, schema, table);
			return result;
		}

		public ODataRequest[] FetchColumns(string catalog, string schema, string table)
		{
			ODataRequest[] result = source.FetchColumns(catalog, schema, table);
			return result;
		}

		public ColumnInfo[] FetchTests(string catalog, string schema, string table)
		{
			ColumnInfo[] result = source.FetchTests(catalog, schema, table);
			return result;
		}

		public ProcedureInfo[] FetchPermissions(string catalog, string schema, string table)
		{
			ProcedureInfo[] result = source.FetchPermissions(catalog, schema, table);
			return result;
		}

		public ParameterInfo[] FetchTriggers(string catalog, string schema, string table)
		{
			ParameterInfo[] result = source.FetchTriggers(catalog, schema, table);
			return result;
		}

		public object GetOption(ColumnKind kind)
		{
			object result = ((ServiceContext)source).GetOption(kind);
			return result;
		}

		public IAsyncState GetAsyncState()
		{
			IAsyncState result = source.GetAsyncState();
			return result;
		}

		public ICache GetCache()
		{
			ICache result = source.GetCache();
			return result;
		}

		public IMetrics GetMetrics()
		{
			IMetrics result = source.GetMetrics();
			return result;
		}

		public void SetTransport(ITransport transport)
		{
			((ServiceContext)source).SetTransport(transport);
		}

		public IResolver GetValue(IOperation operation)
		{
			IResolver result = source.GetValue(operation);
			return result;
		}

		public IConfig GetConfig()
		{
			IConfig result = source.GetConfig();
			return result;
		}

		public IRowSource GetEventSource()
		{
			IRowSource result = source.GetEventSource();
			return result;
		}

		public object ConvertTo(Type type)
		{
			object result = source.ConvertTo(type);
			return result;
		}

		public void WriteLog(int level, global::LogCategory category, string format, params object[] args)
		{
			source.WriteLog(level, category, format, args);
		}

		/// <summary>
		/// Close, Validate and Reset do nothing here and are not forwarded.
		/// </summary>
		public void Close()
		{
		}

		public void Validate(string catalog, string schema, string table)
		{
		}

		public LookupTable<string, ColumnFilter> GetEventSourceFor(IOperation operation)
		{
			LookupTable<string, ColumnFilter> result = source.GetEventSourceFor(operation);
			return result;
		}

		public IBatch GetBatch()
		{
			IBatch result = source.GetBatch();
			return result;
		}

		public uint GetFlags()
		{
			// Always 0 here, whatever flags source would report.
			uint result = 0u;
			return result;
		}

		public DriverConnection GetCancelToken()
		{
			DriverConnection result = source.GetCancelToken();
			return result;
		}

		public void Reset()
		{
		}

		public BatchSession GetFallbackCert()
		{
			// Always null; source is not consulted.
			BatchSession result = null;
			return result;
		}

		public RowList<string> GetNames(string name)
		{
			RowList<string> result = source.GetNames(name);
			return result;
		}

		public ProviderLog GetLogSink()
		{
			ProviderLog result = source.GetLogSink();
			return result;
		}

		/// <summary>
		/// All event callbacks are ignored here, except OnDisconnected.
		/// </summary>
		public void OnWarning(int code, string message)
		{
		}

		public void OnMessage(string source, int code, string message)
		{
		}

		public void OnData(byte[] data, bool last)
		{
		}

		public void OnDisconnected(int code, string message)
		{
			// Records a failover so the next IsRetryable call can switch server even when the
			// error it receives has no failover cause.
			this.lastError = new FailoverException("ClusterConnection", "Connection disconnected.");
		}

		public void OnTimeout(int code, string message)
		{
		}

		public void OnClosed()
		{
		}

		public void OnPacket(byte[] data, string host, string address, string name, bool[] flags)
		{
		}

		public void OnError(string message)
		{
		}

		private bool SwitchServer(Exception cause, ConnectionHandle connection)
		{
			// Tries each other server once, starting after the current index and wrapping around.
			// serverIndex is set before each test, so GetSetting reports the candidate while it is
			// tested. Example: with three servers at index 0, it tests 1 and then 2, stopping when
			// num reaches 3; if both fail, false is returned and serverIndex stays at 2. With
			// servers null or a single server, no test runs.
			bool flag = false;
			int i = this.serverIndex;
			for (int num = i + 1; this.servers != null && num % this.servers.bC() != i % this.servers.bC(); num++)
			{
				this.serverIndex = num % this.servers.bC();
				try
				{
					connection.TestConnection();
				}
				catch (Exception)
				{
					continue;
				}
				flag = true;
				string serverName = this.servers.pM(this.serverIndex);
				// Ports are read with the same index as servers; past the end of a shorter ports list
				// the source's Port setting is used.
				string portNumber = this.GetSetting("Port");
				ProviderLog log = this.source.GetLogSink();
				if (log != null)
				{
					// Logged at level 2 with the chosen server, its port and the cause.
					log.b(2, LogCategory.p.KS("Cluster"), "Switch to Server [{0}:{1}], caused by [{2}]", serverName, portNumber, StringUtil.yF(cause));
				}
				break;
			}
			if (flag)
			{
				// Clearing lastError keeps an old disconnect from causing another switch later.
				this.lastError = null;
			}
			return flag;
		}
	}
}

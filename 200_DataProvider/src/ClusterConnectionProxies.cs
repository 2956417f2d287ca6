/*
 * Wraps a statement builder and a database connection so that a failed call can be retried on
 * another cluster channel or server. ConnectionProxyBase forwards each IStatementBuilder call to
 * Inner, and sends it through a DelegateInvoker when one is installed. ClusterManagedConnection
 * installs ClusterInvocationHandler, which retries failed calls after the cluster manager reports
 * a switchable cause, unless its in-transaction flag is set. MultiServerConnection forwards almost
 * everything to an inner IDatabaseEx. It also keeps comma-separated Server and Port lists with a
 * current index, and moves to the next server that opens when ShouldFailover finds a qualifying
 * exception or a recorded disconnect.
 */
using System;
using System.Reflection;
using System.Diagnostics;

namespace DataProvider {
  /// <summary>
  /// Base proxy in which each forwarding method has two paths: when Interceptor is null it calls
  /// Inner directly, otherwise it binds Inner's method to a private delegate and lets
  /// Interceptor.Invoke decide how and how often to run it.
  /// </summary>
  internal abstract class ConnectionProxyBase : IStatementBuilder {

    /// <summary>
    /// The delegate types below are matched to the wrapped methods by signature alone; each wrapper
    /// picks whichever type has the right parameter and return types, whatever its name.
    /// </summary>
    private delegate void TestConnectionCallback();
    private delegate ProviderEntry[] GetTablesCallback();
    private delegate DescriptorSet ExecuteStatementCallback(EvdeFenStatement p1);
    private delegate ColumnDescriptor3[] GetForeignKeysCallback(string p1, string p2, string p3, int p4);
    private delegate ColumnInfo2[] GetSequencesCallback(string p1, string p2, string p3);
    private delegate ParameterDescriptor[] GetTriggersCallback(string p1, string p2, string p3);
    private delegate void BeginTransactionCallback();
    private delegate void ClearStateCallback();
    private delegate SchemaEntry[] GetFunctionsCallback(string p1, string p2, string p3);
    private delegate void RollbackTransactionCallback();
    private delegate int GetSessionIdCallback();
    private delegate void ConnectCallback();
    private delegate SchemaEntry[] GetSynonymsCallback(string p1, string p2, string p3);
    private delegate ColumnKey[] FindIndexesCallback(string p1, string p2, string p3, string[] p4);
    private delegate FieldGroup[] GetColumnsCallback(string p1);
    private delegate ColumnInfo2[] GetPackagesCallback(string p1, string p2, string p3);
    private delegate ConnectionDescriptor[] GetViewsCallback(string p1, string p2, string p3);
    private delegate EvdeFenStatement PrepareStatementCallback(NamedItem p1);
    private delegate ResultSet ExecuteQueryCallback(EvdeFenStatement p1, TypedValueList p2, int p3);
    private delegate ConnectionSettings5[] GetProceduresCallback(string p1, string p2, string p3, string p4);
    private delegate Boolean IsConnectedCallback();
    private delegate void SetAutoCommitCallback(Boolean p1);
    private delegate void CommitTransactionCallback();
    private delegate void SetTimeoutCallback(Int32 p1);
    private delegate void CancelStatementCallback(EvdeFenStatement p1);

    /// <summary>
    /// Target of every forwarded call; it must be set before any method runs, since both paths
    /// dereference it.
    /// </summary>
    protected internal IStatementBuilder Inner;
    /// <summary>
    /// Passed to the interceptor so it can write to the host's event log; the base class itself
    /// only stores it.
    /// </summary>
    protected internal IDatabase Host;
    /// <summary>
    /// Null until CreateInterceptor runs; while null, every call goes straight to Inner.
    /// </summary>
    protected DelegateInvoker Interceptor;

    protected ConnectionProxyBase() {
    }

    /// <summary>
    /// Subclasses build the interceptor here from the current Inner and Host, so both should be
    /// assigned before this is called.
    /// </summary>
    public abstract void CreateInterceptor();

    public IStatementBuilder GetInner() {
      return Inner;
    }

    public Int32 GetTransactionDepth() {
      if (Interceptor != null) {
        GetSessionIdCallback f0 = new GetSessionIdCallback(Inner.GetTransactionDepth);
        // Interceptor.Invoke returns object, so value results such as this Int32 come back boxed
        // and are unboxed by the cast.
        return (Int32)Interceptor.Invoke(f0, null);
      }
      else
        return Inner.GetTransactionDepth();
    }

    public bool IsRoot() {
      if (Interceptor != null) {
        IsConnectedCallback f0 = new IsConnectedCallback(Inner.IsRoot);
        return (bool)Interceptor.Invoke(f0, null);
      }
      else
        return Inner.IsRoot();
    }

    public ProviderEntry[] GetDatabases() {
      if (Interceptor != null) {
        GetTablesCallback f0 = new GetTablesCallback(Inner.GetDatabases);
        return (ProviderEntry[])Interceptor.Invoke(f0, null);
      }
      else
        return Inner.GetDatabases();
    }

    public FieldGroup[] GetSchemas(string p0) {
      if (Interceptor != null) {
        GetColumnsCallback f0 = new GetColumnsCallback(Inner.GetSchemas);

        // Arguments are packed in declaration order because the interceptor replays them with
        // DynamicInvoke, which needs them in that order.
        return (FieldGroup[])Interceptor.Invoke(f0, new object[] { p0 });
      }
      else
        return Inner.GetSchemas(p0);
    }

    public ColumnKey[] GetTables(string p0, string p1, string p2, string[] p3) {
      if (Interceptor != null) {
        FindIndexesCallback f0 = new FindIndexesCallback(Inner.GetTables);

        return (ColumnKey[])Interceptor.Invoke(f0, new object[] { p0, p1, p2, p3 });
      }
      else
        return Inner.GetTables(p0, p1, p2, p3);
    }

    public ConnectionSettings5[] GetColumns(string p0, string p1, string p2, string p3) {
      if (Interceptor != null) {
        GetProceduresCallback f0 = new GetProceduresCallback(Inner.GetColumns);

        return (ConnectionSettings5[])Interceptor.Invoke(f0, new object[] { p0, p1, p2, p3 });
      }
      else
        return Inner.GetColumns(p0, p1, p2, p3);
    }

    public ConnectionDescriptor[] GetIndexes(string p0, string p1, string p2) {
      if (Interceptor != null) {
        GetViewsCallback f0 = new GetViewsCallback(Inner.GetIndexes);

        return (ConnectionDescriptor[])Interceptor.Invoke(f0, new object[] { p0, p1, p2 });
      }
      else
        return Inner.GetIndexes(p0, p1, p2);
    }

    public ColumnDescriptor3[] GetProcedures(string p0, string p1, string p2, int p3) {
      if (Interceptor != null) {
        GetForeignKeysCallback f0 = new GetForeignKeysCallback(Inner.GetProcedures);

        return (ColumnDescriptor3[])Interceptor.Invoke(f0, new object[] { p0, p1, p2, p3 });
      }
      else
        return Inner.GetProcedures(p0, p1, p2, p3);
    }

    public ParameterDescriptor[] GetKeys(string p0, string p1, string p2) {
      if (Interceptor != null) {
        GetTriggersCallback f0 = new GetTriggersCallback(Inner.GetKeys);

        return (ParameterDescriptor[])Interceptor.Invoke(f0, new object[] { p0, p1, p2 });
      }
      else
        return Inner.GetKeys(p0, p1, p2);
    }

    public ColumnInfo2[] GetConstraints(string p0, string p1, string p2) {
      if (Interceptor != null) {
        GetSequencesCallback f0 = new GetSequencesCallback(Inner.GetConstraints);

        return (ColumnInfo2[])Interceptor.Invoke(f0, new object[] { p0, p1, p2 });
      }
      else
        return Inner.GetConstraints(p0, p1, p2);
    }

    public SchemaEntry[] GetSequences(string p0, string p1, string p2) {
      if (Interceptor != null) {
        GetSynonymsCallback f0 = new GetSynonymsCallback(Inner.GetSequences);

        return (SchemaEntry[])Interceptor.Invoke(f0, new object[] { p0, p1, p2 });
      }
      else
        return Inner.GetSequences(p0, p1, p2);
    }

    public ColumnInfo2[] GetUniqueKeys(string p0, string p1, string p2) {
      if (Interceptor != null) {
        GetPackagesCallback f0 = new GetPackagesCallback(Inner.GetUniqueKeys);

        return (ColumnInfo2[])Interceptor.Invoke(f0, new object[] { p0, p1, p2 });
      }
      else
        return Inner.GetUniqueKeys(p0, p1, p2);
    }

    public SchemaEntry[] GetTriggers(string p0, string p1, string p2) {
      if (Interceptor != null) {
        GetFunctionsCallback f0 = new GetFunctionsCallback(Inner.GetTriggers);

        return (SchemaEntry[])Interceptor.Invoke(f0, new object[] { p0, p1, p2 });
      }
      else
        return Inner.GetTriggers(p0, p1, p2);
    }

    /// <summary>
    /// The cluster handler also calls this to rebuild a statement after a switch, so that rebuild
    /// passes through the interceptor too.
    /// </summary>
    public EvdeFenStatement CreateTableHandle(NamedItem p0) {
      if (Interceptor != null) {
        PrepareStatementCallback f0 = new PrepareStatementCallback(Inner.CreateTableHandle);

        return (EvdeFenStatement)Interceptor.Invoke(f0, new object[] { p0 });
      }
      else
        return Inner.CreateTableHandle(p0);
    }

    public DescriptorSet BeginScope(EvdeFenStatement p0) {
      if (Interceptor != null) {
        ExecuteStatementCallback f0 = new ExecuteStatementCallback(Inner.BeginScope);

        return (DescriptorSet)Interceptor.Invoke(f0, new object[] { p0 });
      }
      else
        return Inner.BeginScope(p0);
    }

    public ResultSet CreateTable(EvdeFenStatement p0, TypedValueList p1, int p2) {
      if (Interceptor != null) {
        ExecuteQueryCallback f0 = new ExecuteQueryCallback(Inner.CreateTable);

        return (ResultSet)Interceptor.Invoke(f0, new object[] { p0, p1, p2 });
      }
      else
        return Inner.CreateTable(p0, p1, p2);
    }

    public virtual void Open() {
      if (Interceptor != null) {
        TestConnectionCallback f0 = new TestConnectionCallback(Inner.Open);
        Interceptor.Invoke(f0, null);
      }
      else
        Inner.Open();
    }

    public virtual void Initialize() {
      if (Interceptor != null) {
        ConnectCallback f0 = new ConnectCallback(Inner.Initialize);
        Interceptor.Invoke(f0, null);
      }
      else
        Inner.Initialize();
    }

    /// <summary>
    /// Close never goes through the interceptor, so a failing close is not retried on another
    /// channel.
    /// </summary>
    public virtual void Close() {
      Inner.Close();
    }

    public virtual void Reset3() {
      if (Interceptor != null) {
        ClearStateCallback f0 = new ClearStateCallback(Inner.Reset3);
        Interceptor.Invoke(f0, null);
      }
      else
        Inner.Reset3();
    }

    /// <summary>
    /// The bool is boxed into the argument array; DynamicInvoke unboxes it for the bound method.
    /// </summary>
    public void SetAutoCommit(bool p0) {
      if (Interceptor != null) {
        SetAutoCommitCallback f0 = new SetAutoCommitCallback(Inner.SetAutoCommit);
        Interceptor.Invoke(f0, new object[] { p0 });
      }
      else
        Inner.SetAutoCommit(p0);
    }

    public virtual void BeginTransaction() {
      if (Interceptor != null) {
        BeginTransactionCallback f0 = new BeginTransactionCallback(Inner.BeginTransaction);
        Interceptor.Invoke(f0, null);
      }
      else
        Inner.BeginTransaction();
    }

    public virtual void Commit() {
      if (Interceptor != null) {
        CommitTransactionCallback f0 = new CommitTransactionCallback(Inner.Commit);
        Interceptor.Invoke(f0, null);
      }
      else
        Inner.Commit();
    }

    public virtual void Rollback() {
      if (Interceptor != null) {
        RollbackTransactionCallback f0 = new RollbackTransactionCallback(Inner.Rollback);
        Interceptor.Invoke(f0, null);
      }
      else
        Inner.Rollback();
    }

    public void SetTimeout(Int32 p0) {
      if (Interceptor != null) {
        SetTimeoutCallback f0 = new SetTimeoutCallback(Inner.SetTimeout);
        Interceptor.Invoke(f0, new object[] { p0 });
      }
      else
        Inner.SetTimeout(p0);
    }

    public void Attach(EvdeFenStatement p0) {
      if (Interceptor != null) {
        CancelStatementCallback f0 = new CancelStatementCallback(Inner.Attach);
        Interceptor.Invoke(f0, new object[] { p0 });
      }
      else
        Inner.Attach(p0);
    }
  }

  /// <summary>
  /// Cluster-aware proxy that reconnects through clusterManager when a call fails with a cause the
  /// manager recognizes. inTransaction is shared with ClusterInvocationHandler, which refuses to
  /// retry while it is set.
  /// </summary>
  internal class ClusterManagedConnection : ConnectionProxyBase, IDictionaryStore {

    /// <summary>
    /// Connection states go 0 disconnected, 1 connected, 2 ready; Initialize loops until state
    /// reaches ready, and Close resets it to disconnected.
    /// </summary>
    private static readonly int StateDisconnected = 0;
    private static readonly int StateConnected = (StateDisconnected + 1);
    private static readonly int StateReady = (StateConnected + 1);
    private static readonly string LogPrefix = "[Cluster]";
    private ClusterConnectionBase clusterManager;
    private int state;
    /// <summary>
    /// Set after BeginTransaction succeeds and cleared by a successful Commit or Rollback, by
    /// Initialize, and when a stopped channel is handled in ApplyChannelSwitch.
    /// </summary>
    private bool inTransaction;
    /// <summary>
    /// Read from Inner during Initialize; no method of this class reads it again.
    /// </summary>
    private int transactionDepth;

    /// <summary>
    /// Retry loop used for every intercepted call; it reads and changes the owner's state through
    /// the owner reference.
    /// </summary>
    internal sealed class ClusterInvocationHandler : DelegateInvoker {
      private ClusterManagedConnection owner;
      private IStatementBuilder inner;
      private IDatabase host;

      public ClusterInvocationHandler(ClusterManagedConnection c, IStatementBuilder f, IDatabase g) {
        owner = c;
        inner = f;
        host = g;
      }

      /// <summary>
      /// Runs d with p until it returns. A failure whose cause clusterManager recognizes leads to a
      /// switch and another attempt, and any other failure is rethrown, so the loop has no retry
      /// limit of its own.
      /// </summary>
      public override object Invoke(Delegate d, object[] p) {
        object result = null;

        while (true) {
          try {
            // DynamicInvoke wraps exceptions thrown by the target in a TargetInvocationException,
            // which is why the rethrows below use e.InnerException.
            result = d.DynamicInvoke(p);
          }
          catch (Exception e) {
            // Inside a transaction a retry on another channel cannot carry over the open
            // transaction, so the error is passed on at once.
            if (owner.inTransaction)
              throw e.InnerException;

            // A null cause means the failure is not one that calls for a switch, and the original
            // inner exception is rethrown.
            Exception cause = owner.clusterManager.UnwrapException(e);
            if (cause != null) {
              String m = d.Method.Name;
              owner.clusterManager.HandleSwitchFailure(cause, m);

              // Must follow HandleSwitchFailure so that a channel the manager has just stopped is
              // acknowledged before the call is tried again.
              owner.ApplyChannelSwitch();

              // The name comes from the method bound into the delegate. For these two statement
              // methods, the old statement belongs to the failed channel and is replaced before
              // the retry.
              if (StringUtil.EqualsIgnoreCase(m, "BeginScope") || StringUtil.EqualsIgnoreCase(m, "CreateTable")) {
                // Both methods take the statement as their first argument; any other first
                // argument for these names ends the call with an exception instead of a retry.
                if (p[0] is EvdeFenStatement) {
                  try {
                    ((EvdeFenStatement)p[0]).Close();
                  }
                  catch (Exception closeError) {
                    if (host.GetEventLog() != null) {
                      host.GetEventLog().Log(3, LogEntry.CoreLog.WithMessage(LogPrefix), "Failed to close current statement, error message: {0}", StringUtil.GetExceptionMessage(closeError));
                    }
                  }

                  // Overwrites p[0] in place, so the next DynamicInvoke in the loop runs with the
                  // new statement built from the old one's definition. The failure to close the
                  // old statement was already logged at level 3.
                  p[0] = owner.CreateTableHandle(((EvdeFenStatement)p[0]).GetDefinition());
                }
                else {
                  throw new Exception(StringUtil.Format("Invalid method name: {0}", m));
                }
              }
              // Goes back to the top of the loop to repeat the call; only a successful call
              // reaches the break below.
              continue;
            }
            else
              throw e.InnerException;
          }

          break;
        }

        return result;
      }
    }

    /// <summary>
    /// Hands the handler the current Inner and Host; reassigning them later does not update an
    /// existing handler.
    /// </summary>
    public override void CreateInterceptor() {
      Interceptor = new ClusterInvocationHandler(this, Inner, Host);
    }

    /// <summary>
    /// On a disconnected proxy, Open connects through Initialize and then always closes again, even
    /// if Initialize throws. Otherwise it calls Inner.Open, switching channels and retrying on
    /// recognized failures.
    /// </summary>
    public override void Open() {
      if (state == StateDisconnected) {
        try {
          Initialize();
        }
        finally {
          // Close sets state back to disconnected and closes the channels, so this path leaves the
          // proxy as it found it.
          Close();
        }
      }
      else {
        // Calls Inner directly rather than through the interceptor and repeats the
        // switch-and-retry steps here with the name "testConnection".
        while (true) {
          try {
            Inner.Open();
          }
          catch (Exception exc) {
            Exception cause = clusterManager.UnwrapException(exc);
            if (cause != null) {
              clusterManager.HandleSwitchFailure(cause, "testConnection");
              ApplyChannelSwitch();
              continue;
            }
            throw;
          }

          break;
        }
      }
    }

    /// <summary>
    /// Throws when clusterManager is null. Otherwise it loads configuration, opens the default
    /// channel, and loops through the states until ready.
    /// </summary>
    public override void Initialize() {
      if (clusterManager == null)
        throw new ProviderException(LogPrefix, "The instance of ClusterManager cannot be empty.");

      clusterManager.LoadConfiguration();
      clusterManager.OpenDefaultChannel();

      while (state != StateReady) {
        try {
          // Inner.Initialize runs only from the disconnected state. If it succeeded but the depth
          // read failed, the retry after a switch skips straight to reading the depth again.
          if (state == StateDisconnected) {
            Inner.Initialize();
            state = StateConnected;
          }

          // Example: Inner.Initialize succeeds (state 1), GetTransactionDepth throws a recognized
          // error, HandleSwitchFailure runs, and the next pass only repeats this read before
          // setting state 2.
          transactionDepth = Inner.GetTransactionDepth();
          inTransaction = false;
          state = StateReady;
        }
        catch (Exception exc) {
          Exception cause = clusterManager.UnwrapException(exc);
          if (cause != null) {
            clusterManager.HandleSwitchFailure(cause, "connect");
            // Unlike the other retry loops, this one does not call ApplyChannelSwitch before
            // retrying.
            continue;
          }
          throw;
        }
      }
    }

    /// <summary>
    /// Logs and rethrows a failing Inner.Close, but the finally block still marks the proxy
    /// disconnected and closes every channel.
    /// </summary>
    public override void Close() {
      try {
        Inner.Close();
      }
      catch (Exception exc) {
        LogMessage(1, "Failed to execute method disconnect, error message: {0}", StringUtil.GetExceptionMessage(exc));
        throw;
      }
      finally {
        state = StateDisconnected;
        clusterManager.CloseChannels();
      }
    }

    /// <summary>
    /// Goes straight to Inner, bypassing the interceptor and any retry.
    /// </summary>
    public override void Reset3() {
      Inner.Reset3();
    }

    /// <summary>
    /// Retries on recognized failures like Open; inTransaction is set only after
    /// Inner.BeginTransaction returns, so a failed begin leaves the flag clear and retries stay
    /// allowed.
    /// </summary>
    public override void BeginTransaction() {
      while (true) {
        try {
          Inner.BeginTransaction();
          // From here on, the handler rethrows failures instead of switching until Commit or
          // Rollback clears the flag.
          inTransaction = true;
        }
        catch (Exception exc) {
          Exception cause = clusterManager.UnwrapException(exc);
          if (cause != null) {
            clusterManager.HandleSwitchFailure(cause, "beginTransaction");
            ApplyChannelSwitch();
            continue;
          }
          throw;
        }

        break;
      }
    }

    /// <summary>
    /// Not retried. A failed commit is logged at level 5 and rethrown with inTransaction still set,
    /// so later intercepted calls keep passing failures straight through.
    /// </summary>
    public override void Commit() {
      try {
        Inner.Commit();
      }
      catch (Exception exc) {
        LogMessage(5, "Failed to commit transaction, error message: {0}", StringUtil.GetExceptionMessage(exc));
        throw exc;
      }

      // The manager is told about the finished transaction before the pending switch is applied,
      // in that order.
      inTransaction = false;
      clusterManager.OnCommitted();
      ApplyChannelSwitch();
    }

    /// <summary>
    /// Same sequence as Commit: no retry, flag kept on failure, and on success the flag is cleared,
    /// OnCommitted runs, and any stopped channel is handled.
    /// </summary>
    public override void Rollback() {
      try {
        Inner.Rollback();
      }
      catch (Exception exc) {
        LogMessage(5, "Failed to rollback transaction, error message: {0}", StringUtil.GetExceptionMessage(exc));
        throw exc;
      }
      inTransaction = false;
      clusterManager.OnCommitted();
      ApplyChannelSwitch();
    }

    /// <summary>
    /// Does nothing unless the current channel reports stopped. A stopped channel is acknowledged
    /// with MarkStopped after clearing inTransaction.
    /// </summary>
    private void ApplyChannelSwitch() {
      while (true) {
        BackoffScheduler channel = clusterManager.GetCurrentChannel();

        if (channel.IsStopped()) {
          try {
            // Cleared before MarkStopped so the flag is already false even if MarkStopped throws.
            inTransaction = false;

            channel.MarkStopped();
          }
          catch (Exception exc) {
            Exception cause = clusterManager.UnwrapException(exc);
            if (cause != null) {
              LogMessage(1, "Switch successfully, but failed to update the transaction status, error message: {0}", StringUtil.GetExceptionMessage(cause));

              clusterManager.HandleSwitchFailure(cause, "onChannelSwitched");
              // After the manager handles the failure, the loop fetches the current channel again,
              // which may differ from the one just tried.
              continue;
            }
            throw;
          }
        }
        break;
      }
    }

    /// <summary>
    /// Adds LogPrefix to the message text and writes nothing when the host has no event log.
    /// </summary>
    private void LogMessage(int p, string p1, params object[] p2) {
      if (Host.GetEventLog() != null) {
        Host.GetEventLog().Log(p, LogEntry.CoreLog, LogPrefix + p1, p2);
      }
    }

    /// <summary>
    /// Passes through only when Inner also implements IDictionaryStore; otherwise returns null
    /// without error.
    /// </summary>
    public ResultSet ResolvePrimary(string p0) {
      if (Inner is IDictionaryStore)
        return ((IDictionaryStore)Inner).ResolvePrimary(p0);
      else
        return null;
    }

    public ResultSet ResolveSecondary(string p0) {
      if (Inner is IDictionaryStore)
        return ((IDictionaryStore)Inner).ResolveSecondary(p0);
      else
        return null;
    }

    /// <summary>
    /// When Inner does not implement IDictionaryStore this does nothing.
    /// </summary>
    public void SwitchRoute(string p0) {
      if (Inner is IDictionaryStore) {
        ((IDictionaryStore)Inner).SwitchRoute(p0);
      }
    }
  }

  /// <summary>
  /// Strategy for running a bound delegate with its argument array; ConnectionProxyBase uses it for
  /// every intercepted call.
  /// </summary>
  internal abstract class DelegateInvoker {

    protected DelegateInvoker() {
    }

    /// <summary>
    /// Implementations return the delegate's result boxed as object, or null for void methods.
    /// </summary>
    public abstract object Invoke(Delegate p0, object[] p1);
  }

  /// <summary>
  /// Decorator over an IDatabaseEx that adds a list of servers and ports and a failover step; most
  /// members just forward to inner.
  /// </summary>
  internal class MultiServerConnection : IDatabaseEx, IDatabase, IByteWriter {

    /// <summary>
    /// Target of almost every call. catalogName, the server and port lists and the write methods
    /// are handled here instead.
    /// </summary>
    private IDatabaseEx inner;
    private String catalogName;
    /// <summary>
    /// Index into servers and ports; it starts at 0 and only TrySwitchServer moves it.
    /// </summary>
    private Int32 serverIndex;
    /// <summary>
    /// Becomes true the first time a Server or Port value with more than one comma-separated part
    /// is set, and nothing here sets it back to false.
    /// </summary>
    private bool multiServer;

    private RecordList2<String> ports;
    private RecordList2<String> servers;
    /// <summary>
    /// Set by WriteHeaderEntry and cleared by a successful switch; ShouldFailover uses it when the
    /// current exception does not qualify.
    /// </summary>
    private Exception lastDisconnect;


    public String GetServerName() {
      return inner.GetServerName();
    }

    public String GetDatabaseName() {
      return inner.GetDatabaseName();
    }

    public RecordList2<String> GetWarningMessages() {
      return inner.GetWarningMessages();
    }

    public IStatementBuilder GetHeaderInfo() {
      return inner.GetHeaderInfo();
    }

    public IStatementBuilder GetConnectionInfo() {
      return inner.GetConnectionInfo();
    }

    public CacheConnectionProvider GetTableMetadata() {
      return inner.GetTableMetadata();
    }

    public ITransactionalDatabase GetCommandHandle(bool p0) {
      return inner.GetCommandHandle(p0);
    }

    public ISessionFactory GetTransaction() {
      return inner.GetTransaction();
    }

    public String GetConnectionOption(String p0) {
      // After a comma-separated list has been set, Server and Port come from the list entry at the
      // current index; past the end of a shorter ports list, Port comes from the inner connection.
      if (this.multiServer && this.servers != null && StringUtil.EqualsIgnoreCase(p0, "Server")) {
        // Example: Server set to "a,b,c" and serverIndex 2 returns "c" without asking inner.
        return this.servers.GetAt(this.serverIndex);
      }
      else if (this.multiServer && this.ports != null && this.serverIndex < this.ports.Length()
               && StringUtil.EqualsIgnoreCase(p0, "Port")) {
        return this.ports.GetAt(this.serverIndex);
      }
      else {
        return inner.GetConnectionOption(p0);
      }
    }

    public object GetRawSetting(ConnectionOption p0) {
      return inner.GetRawSetting(p0);
    }

    public bool GetBoolValue(string p0, bool p1) {
      return inner.GetBoolValue(p0, p1);
    }

    public Int32 GetIntValue(string p0, Int32 p1) {
      return inner.GetIntValue(p0, p1);
    }

    public String GetStringSetting(ConnectionOption p0, String p1) {
      return inner.GetStringSetting(p0, p1);
    }

    public bool GetBoolSetting(ConnectionOption p0, bool p1) {
      return inner.GetBoolSetting(p0, p1);
    }

    public Int32 GetIntSetting(ConnectionOption p0, Int32 p1) {
      return inner.GetIntSetting(p0, p1);
    }

    /// <summary>
    /// The catalog name is kept only here; SetCurrentSchema stores it and does not pass it to
    /// inner.
    /// </summary>
    public String GetCatalogName() {
      return catalogName;
    }

    public void SetCurrentSchema(string p0) {
      catalogName = p0;
    }

    public bool HasOption(string p0) {
      return inner.HasOption(p0);
    }

    public String GetSqlState() {
      return inner.GetSqlState();
    }

    public String[] GetStringArraySetting(ConnectionOption p0, String[] p1) {
      return inner.GetStringArraySetting(p0, p1);
    }

    public DateFormats GetTypeInfo() {
      return inner.GetTypeInfo();
    }

    public ValueConverter3 GetStatistics() {
      return inner.GetStatistics();
    }

    public ValueConverter3 GetDiagnostics() {
      return inner.GetDiagnostics();
    }

    public ValueConverter3 GetCounters() {
      return inner.GetCounters();
    }

    /// <summary>
    /// A list value for Server or Port is kept locally and never given to inner. A single value
    /// goes to inner and leaves any list set earlier in place.
    /// </summary>
    public void SetConnectionOption(String p0, String p1) {
      if (StringUtil.EqualsIgnoreCase(p0, "Server")) {
        string[] parts = StringUtil.Split(p1, true, ",");

        // Example: "a,b" gives two parts, so servers becomes [a, b]; "a" gives one part and is
        // forwarded unchanged.
        if (parts.Length > 1) {
          // Each list value replaces the previous list outright, but serverIndex is not reset.
          servers = new RecordList2<String>();

          for (int i = 0; i < parts.Length; i++) {
            servers.Add(parts[i]);
          }

          if (!this.multiServer && servers.Length() > 0) {
            this.multiServer = true;
          }
        }
        else
          inner.SetConnectionOption(p0, p1);
      }
      else if (StringUtil.EqualsIgnoreCase(p0, "Port")) {
        // Same handling as Server, but for the ports list; a ports list alone is enough to turn on
        // multiServer.
        string[] parts = StringUtil.Split(p1, true, ",");

        if (parts.Length > 1) {
          ports = new RecordList2<String>();

          for (int i = 0; i < parts.Length; i++) {
            ports.Add(parts[i]);
          }

          if (!this.multiServer && ports.Length() > 0) {
            this.multiServer = true;
          }
        }
        else
          inner.SetConnectionOption(p0, p1);
      }
      else
        inner.SetConnectionOption(p0, p1);
    }

    public ProviderEntry[] GetColumnDescriptors() {
      return inner.GetColumnDescriptors();
    }

    public FieldGroup[] GetTableColumns(string p0) {
      return ((IDatabase)inner).GetTableColumns(p0);
    }

    public ColumnKey[] GetProcedures(String p0, String p1, String p2) {
      return inner.GetProcedures(p0, p1, p2);
    }

    public ColumnKey[] GetProcedureColumns(String p0, String p1, String p2) {
      return inner.GetProcedureColumns(p0, p1, p2);
    }

    public ConnectionSettings5[] GetIndexes(String p0, String p1, String p2) {
      return inner.GetIndexes(p0, p1, p2);
    }

    public SchemaEntry[] GetForeignKeys(String p0, String p1, String p2) {
      return inner.GetForeignKeys(p0, p1, p2);
    }

    public ColumnInfo2[] GetPrimaryKeys(String p0, String p1, String p2) {
      return inner.GetPrimaryKeys(p0, p1, p2);
    }

    public Object GetSettingValue(ConnectionOption p0) {
      return ((IDatabase)inner).GetSettingValue(p0);
    }

    public EngineContextBase GetSchemaFactory() {
      return inner.GetSchemaFactory();
    }

    public ColumnNames GetRowReader() {
      return inner.GetRowReader();
    }

    public TypeMap GetTypeMap() {
      return inner.GetTypeMap();
    }

    public void SetCommandOptions(IDataNode p0) {
      ((IDatabase)inner).SetCommandOptions(p0);
    }

    public INodeFactory GetQueryPlan(ColumnSchemaRow p0) {
      return inner.GetQueryPlan(p0);
    }

    public ICursorFactory GetResultSetFactory() {
      return inner.GetResultSetFactory();
    }

    public ChangeTracker GetCursor() {
      return inner.GetCursor();
    }

    public Object GetValueAs(System.Type p0) {
      return inner.GetValueAs(p0);
    }

    public void WriteLog(Int32 p0, IStringBuilderChain p1, String p2, params Object[] p3) {
      inner.WriteLog(p0, p1, p2, p3);
    }

    /// <summary>
    /// This method and SetRecordFilter, Flush and the Write methods below, except WriteHeaderEntry,
    /// do nothing and are not forwarded to inner.
    /// </summary>
    public void ClearState() {
    }

    public void SetRecordFilter(string p0, string p1, string p2) {
    }

    public ConnectionProperties<string, ColumnInfoCollection> GetColumnMappings(ColumnSchemaRow p0) {
      return inner.GetColumnMappings(p0);
    }

    /// <summary>
    /// Switching is considered only for multi-server setups. It happens when the exception chain
    /// holds a LabeledException or an AbortException whose own message contains "actively refused",
    /// or when a disconnect was recorded earlier.
    /// </summary>
    public bool ShouldFailover(System.Exception p0, IStatementBuilder p1) {
      // With no list ever set there is only one server, so no failover is attempted.
      if (!multiServer)
        return false;

      Exception current = p0;
      // Walks the InnerException chain from the given exception and stops at the first qualifying
      // link; current is null afterwards if none was found.
      while (current != null && !(current is LabeledException)) {
        if (current is LabeledException)
          break;

        // The text is checked on the current exception in the chain.
        if ((current is AbortException) && (current.Message).ToLower().Contains("actively refused"))
          break;

        current = current.InnerException;
      }

      // The original exception, not the qualifying inner link, is passed on and appears in the
      // switch log message.
      if (current != null)
        return TrySwitchServer(p0, p1);
      else if (lastDisconnect != null && lastDisconnect is LabeledException)
        return TrySwitchServer(lastDisconnect, p1);
      else
        return false;
    }

    public ConnectionOptionsReader GetBatchInfo() {
      return inner.GetBatchInfo();
    }

    /// <summary>
    /// Returns 0 here instead of asking inner.
    /// </summary>
    public uint GetTimeoutSeconds() {
      return 0u;
    }

    public ConnectionContext GetOwnerConnection() {
      return inner.GetOwnerConnection();
    }

    public void Flush() {
    }

    /// <summary>
    /// Returns null here instead of asking inner.
    /// </summary>
    public BulkRowsTableManager GetSessionInfo() {
      return null;
    }

    public RecordList2<String> GetValuesFor(string p0) {
      return inner.GetValuesFor(p0);
    }

    public Logger GetEventLog() {
      return inner.GetEventLog();
    }

    /// <summary>
    /// Tries each other server once, in order after the current one and wrapping around. It returns
    /// true at the first Open that succeeds, and false when servers is null or every other server
    /// fails.
    /// </summary>
    private bool TrySwitchServer(Exception p0, IStatementBuilder p1) {
      bool switched = false;

      Int32 i = serverIndex;
      // Example with three servers and serverIndex 1: j=2 tries index 2, j=3 tries index 0, j=4
      // gives 4%3=1 which equals the start, so the loop ends without retrying index 1.
      for (Int32 j = (i + 1); servers != null && (j % servers.Length()) != (i % servers.Length()); j++) {
        // Set before Open so that any GetConnectionOption("Server") read during the attempt
        // returns the candidate. If every candidate fails, the index stays on the last one tried.
        serverIndex = (j % servers.Length());

        try {
          p1.Open();
        }
        catch (Exception) {
          // Any failure of a candidate simply moves on to the next one; the error is not logged or
          // kept.
          continue;
        }

        switched = true;

        String s = servers.GetAt(serverIndex);
        // Ports are read with the same index as servers; past the end of a shorter ports list the
        // inner Port setting is used.
        String p = GetConnectionOption("Port");

        Logger logger = inner.GetEventLog();
        if (logger != null) {
          logger.Log(2, LogEntry.InfoConnectionLog.WithMessage("Cluster"), "Switch to Server [{0}:{1}], caused by [{2}]", s, p, StringUtil.GetExceptionMessage(p0));
        }

        break;
      }

      // A successful switch clears the recorded disconnect so it cannot trigger another switch
      // later.
      if (switched) {
        lastDisconnect = null;
      }

      return switched;
    }


    public void WriteWide(Int32 p0, string p1) {
    }

    public void WriteFramed(string p0, Int32 p1, string p2) {
    }

    public void WriteFlagged(byte[] p0, bool p1) {
    }

    /// <summary>
    /// The only write method with an effect: it records a disconnect, so a later ShouldFailover can
    /// switch even when its own exception chain has no qualifying link.
    /// </summary>
    public void WriteHeaderEntry(Int32 p0, string p1) {
      lastDisconnect = new LabeledException("ClusterConnection", "Connection disconnected.");
    }

    public void WriteExtended(int p0, string p1) {
    }

    public void Finish() {
    }

    public void WriteSegment(byte[] blf, String p0, String p1, String p2, bool[] p3) {
    }

    public void WriteString(string p0) {
    }
  }
}

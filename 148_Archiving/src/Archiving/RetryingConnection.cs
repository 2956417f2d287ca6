/*
 * Decorator over an inner ConnectionCore. Before most calls it authenticates through its
 * OAuthTokenManager base. It retries a call that fails with a network error while the initiate
 * mode is nonzero. A retry recurses into the same method after MarkForRefresh, so each retry
 * authenticates again; Open alone limits itself to a single retry. Without an inner core, calls do
 * nothing and return a fixed value: true, -1, an empty array or null, depending on the method.
 * Metadata and transaction calls authenticate in Default mode; Query, Open and the child/parent
 * lookups use Data mode.
 */
using System.Data.Common;

namespace Archiving {
  internal sealed class RetryingConnection : OAuthTokenManager, ConnectionCore, CreateProvider, IRoutineLookup, IRetryState {
    private ConnectionCore inner;

    /// <summary>
    /// The connection goes to the token-manager base. The inner argument is the next core in the
    /// chain, and FindInstance walks that chain through GetInner.
    /// </summary>
    public RetryingConnection(DbConnection2 connection, ConnectionCore inner)
      : base(connection) {
      this.inner = inner;
    }

    /// <summary>
    /// Walks from the connection's store through GetInner links. Returns the first
    /// RetryingConnection found, or null at the end of the chain.
    /// </summary>
    public static RetryingConnection FindInstance(EvdeFenConnection connection) {
      for (ConnectionCore core = connection.GetStore(); core != null; core = core.GetInner()) {
        if (core is RetryingConnection) {
          return (RetryingConnection)core;
        }
      }
      return null;
    }

    /// <summary>
    /// Retries only when the exception carries a network cause and the initiate mode is not 0. In
    /// that case it also calls MarkForRefresh before the caller retries.
    /// </summary>
    private bool ShouldRetry(LogException ex) {
      if (ExceptionFactory.GetNetworkException(ex) != null && GetInitiateMode() != 0) {
        MarkForRefresh();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Marks for refresh, then authenticates in Data mode right away.
    /// </summary>
    public void Restart() {
      MarkForRefresh();
      Authenticate(AuthRequestMode.Data);
    }

    /// <summary>
    /// Returns true when there is no inner core. On a retryable error it re-enters Connect2, which
    /// authenticates again before calling the inner core.
    /// </summary>
    public bool Connect2() {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          return inner.Connect2();
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          return Connect2();
        }
        throw;
      }
      return true;
    }

    /// <summary>
    /// SetAutoCommit, Begin, Commit, Rollback and SetTimeout follow the same pattern without a
    /// result. A retry that succeeds means the original exception is not seen by the caller.
    /// </summary>
    public void SetAutoCommit(bool autoCommit) {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          inner.SetAutoCommit(autoCommit);
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          SetAutoCommit(autoCommit);
        } else {
          throw;
        }
      }
    }

    public void Begin() {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          inner.Begin();
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          Begin();
        } else {
          throw;
        }
      }
    }

    public void Commit() {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          inner.Commit();
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          Commit();
        } else {
          throw;
        }
      }
    }

    public void Rollback() {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          inner.Rollback();
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          Rollback();
        } else {
          throw;
        }
      }
    }

    public ConnectionCore GetInner() {
      return inner;
    }

    /// <summary>
    /// Returns -1 when there is no inner core.
    /// </summary>
    public int ExecuteUpdate() {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          return inner.ExecuteUpdate();
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          return ExecuteUpdate();
        }
        throw;
      }
      return -1;
    }

    public void SetTimeout(int timeout) {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          inner.SetTimeout(timeout);
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          SetTimeout(timeout);
        } else {
          throw;
        }
      }
    }

    /// <summary>
    /// Passes straight through, with no authentication and no retry.
    /// </summary>
    public void SetParameters(QueryRequest request) {
      if (inner != null) {
        inner.SetParameters(request);
      }
    }

    /// <summary>
    /// Has no effect; the inner core is not released by this call.
    /// </summary>
    public void Release() {
    }

    /// <summary>
    /// The metadata calls from here to GetSynonyms share the retry pattern and return an empty
    /// array of their result type when there is no inner core. GetProcedures and
    /// GetProcedureParameters are the exceptions.
    /// </summary>
    public NamedValueSet[] GetSchemas() {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          return inner.GetSchemas();
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          return GetSchemas();
        }
        throw;
      }
      return new NamedValueSet[0];
    }

    public RoutineInfo[] GetTableNames(string catalog) {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          return inner.GetTableNames(catalog);
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          return GetTableNames(catalog);
        }
        throw;
      }
      return new RoutineInfo[0];
    }

    public TableInfo[] GetColumns(string catalog, string schema, string table, string[] types) {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          return inner.GetColumns(catalog, schema, table, types);
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          return GetColumns(catalog, schema, table, types);
        }
        throw;
      }
      return new TableInfo[0];
    }

    public ColumnDefinition[] GetIndexes(string catalog, string schema, string table, string column) {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          return inner.GetIndexes(catalog, schema, table, column);
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          return GetIndexes(catalog, schema, table, column);
        }
        throw;
      }
      return new ColumnDefinition[0];
    }

    /// <summary>
    /// These two pass straight through with no authentication and no retry. Without an inner core
    /// they return null rather than an empty array.
    /// </summary>
    public KeyInfo[] GetProcedures(string catalog, string schema, string name) {
      if (inner != null) {
        return inner.GetProcedures(catalog, schema, name);
      }
      return null;
    }

    public ColumnMetadata2[] GetProcedureParameters(string catalog, string schema, string name, int mode) {
      if (inner != null) {
        return inner.GetProcedureParameters(catalog, schema, name, mode);
      }
      return null;
    }

    public TableSchema[] GetForeignKeys(string catalog, string schema, string table) {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          return inner.GetForeignKeys(catalog, schema, table);
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          return GetForeignKeys(catalog, schema, table);
        }
        throw;
      }
      return new TableSchema[0];
    }

    public ProcedureInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          return inner.GetPrimaryKeys(catalog, schema, table);
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          return GetPrimaryKeys(catalog, schema, table);
        }
        throw;
      }
      return new ProcedureInfo[0];
    }

    public ParameterInfo2[] GetTableTypes(string catalog, string schema, string table) {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          return inner.GetTableTypes(catalog, schema, table);
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          return GetTableTypes(catalog, schema, table);
        }
        throw;
      }
      return new ParameterInfo2[0];
    }

    public ProcedureInfo[] GetViews(string catalog, string schema, string table) {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          return inner.GetViews(catalog, schema, table);
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          return GetViews(catalog, schema, table);
        }
        throw;
      }
      return new ProcedureInfo[0];
    }

    public ParameterInfo2[] GetSynonyms(string catalog, string schema, string table) {
      Authenticate(AuthRequestMode.Default);
      try {
        if (inner != null) {
          return inner.GetSynonyms(catalog, schema, table);
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          return GetSynonyms(catalog, schema, table);
        }
        throw;
      }
      return new ParameterInfo2[0];
    }

    /// <summary>
    /// PrepareStatement and CreateReader pass straight through with no authentication and no retry.
    /// They return null when there is no inner core.
    /// </summary>
    public QueryRequest PrepareStatement(PlanOwner plan) {
      if (inner != null) {
        return inner.PrepareStatement(plan);
      }
      return null;
    }

    public QueryResult CreateReader(QueryRequest request) {
      if (inner != null) {
        return inner.CreateReader(request);
      }
      return null;
    }

    /// <summary>
    /// A reader returned by the inner core is attached to this connection before being handed back.
    /// </summary>
    public CacheReader Query(QueryRequest request, CommandParameterList parameters, int behavior) {
      Authenticate(AuthRequestMode.Data);
      try {
        if (inner != null) {
          CacheReader reader = inner.Query(request, parameters, behavior);
          if (reader != null) {
            reader.Attach(this);
          }
          return reader;
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          return Query(request, parameters, behavior);
        }
        throw;
      }
      return null;
    }

    /// <summary>
    /// Set while the nested Open runs, so a second failure short-circuits before ShouldRetry and is
    /// rethrown. ShouldRetry, and so MarkForRefresh, is not called again. The flag is cleared in
    /// finally, so later Open calls can retry again.
    /// </summary>
    private bool openRetrying;

    /// <summary>
    /// Unlike the calls above, a failed open is retried only once; if the retry fails again, that
    /// error is thrown.
    /// </summary>
    public void Open() {
      Authenticate(AuthRequestMode.Data);
      try {
        if (inner != null) {
          inner.Open();
        }
      } catch (LogException ex) {
        if (!openRetrying && ShouldRetry(ex)) {
          openRetrying = true;
          try {
            Open();
          } finally {
            openRetrying = false;
          }
        } else {
          throw;
        }
      }
    }

    /// <summary>
    /// Calls RefreshIfEnabled instead of Authenticate before closing.
    /// </summary>
    public void Close() {
      RefreshIfEnabled();
      try {
        if (inner != null) {
          inner.Close();
        }
      } catch (LogException ex) {
        if (ShouldRetry(ex)) {
          Close();
        } else {
          throw;
        }
      }
    }

    public void Flush() {
      if (inner != null) {
        inner.Flush();
      }
    }

    /// <summary>
    /// Calls Connect unless the _nextpage_ensureoauth setting parses to false; true is the default
    /// passed to ParseBool.
    /// </summary>
    public void EnsureOAuth(object state) {
      if (StringUtil.ParseBool(GetSetting("_nextpage_ensureoauth"), true)) {
        Connect();
      }
    }

    public void Apply(RequestState state) {
    }

    /// <summary>
    /// These lookups authenticate in Data mode but never retry. They forward only when the inner
    /// core implements IRoutineLookup. Otherwise FindChild and FindParent return null and SetChild
    /// does nothing.
    /// </summary>
    public CacheReader FindChild(string name) {
      Authenticate(AuthRequestMode.Data);
      if (inner is IRoutineLookup) {
        return ((IRoutineLookup)inner).FindChild(name);
      }
      return null;
    }

    public CacheReader FindParent(string name) {
      Authenticate(AuthRequestMode.Data);
      if (inner is IRoutineLookup) {
        return ((IRoutineLookup)inner).FindParent(name);
      }
      return null;
    }

    public void SetChild(string name) {
      Authenticate(AuthRequestMode.Data);
      if (inner is IRoutineLookup) {
        ((IRoutineLookup)inner).SetChild(name);
      }
    }
  }
}

/*
 * Forwards every connection operation to a wrapped ConnectionCore held in inner. When invoker is
 * null, each member calls inner directly. Otherwise it wraps the matching inner method in a
 * private delegate, packs the arguments into an object array in parameter order, hands both to
 * Invoker.Invoke and casts the returned object back to the result type. Nothing here assigns inner
 * or invoker, so a subclass must set them before any forwarding call. Callers that want to skip
 * the dispatch, such as QueryExecutor2.Execute, fetch the wrapped object through GetInner.
 */
namespace Archiving {
  internal abstract class DispatchingDataAccess : ConnectionCore {
    /// <summary>
    /// Each private delegate type matches the signature of one ConnectionCore method used below,
    /// which lets that method reach Invoker.Invoke as a Delegate; pair them by the constructor
    /// calls, not by the type names.
    /// </summary>
    private delegate RoutineInfo[] CatalogsGetter(string name);

    private delegate bool BoolGetter();

    private delegate NamedValueSet[] TablesGetter();

    private delegate TableInfo[] ProcedureColumnsGetter(string catalog, string schema, string procedure, string[] columns);

    private delegate ColumnDefinition[] IndexesGetter(string catalog, string schema, string table, string field);

    private delegate KeyInfo[] ForeignKeysGetter(string catalog, string schema, string pattern);

    private delegate int IntGetter();

    private delegate ColumnMetadata2[] PrimaryKeysGetter(string catalog, string schema, string pattern, int columnType);

    private delegate void BoolSetter(bool value);

    private delegate void ReaderSetter(QueryRequest request);

    private delegate void ReleaseAction();

    private delegate void DisposeAction();

    private delegate void ResetAction();

    private delegate CacheReader ExecuteReaderCall(QueryRequest request, CommandParameterList parameters, int dataCollect);

    private delegate void CloseAction();

    private delegate void BeginAction();

    private delegate ProcedureInfo[] StatisticsGetter(string catalog, string schema, string pattern);

    private delegate ParameterInfo2[] ViewColumnsGetter(string catalog, string schema, string pattern);

    private delegate ProcedureInfo[] TableTypesGetter(string catalog, string schema, string pattern);

    private delegate QueryRequest ReaderFactory(PlanOwner plan);

    private delegate ParameterInfo2[] TableColumnsGetter(string catalog, string schema, string pattern);

    private delegate QueryResult SchemaRowsGetter(QueryRequest request);

    private delegate void CommitAction();

    private delegate void RollbackAction();

    private delegate TableSchema[] UniqueKeysGetter(string catalog, string schema, string pattern);

    private delegate void IntSetter(int value);

    /// <summary>
    /// Target of all forwarding; it must be non-null before any member other than GetInner is used.
    /// </summary>
    protected internal ConnectionCore inner;

    protected internal DbConnection2 context;

    /// <summary>
    /// Optional dispatcher; null means every call goes straight to inner.
    /// </summary>
    protected Invoker invoker;

    public abstract void Open();

    /// <summary>
    /// Returns the wrapped connection so callers can call it directly and bypass the invoker;
    /// QueryExecutor2.Execute prefers this object whenever it is non-null.
    /// </summary>
    public ConnectionCore GetInner() {
      return inner;
    }

    public int GetCommandTimeout() {
      // Value-type results come back from Invoke boxed as object, so the cast here unboxes them,
      // and the invoker must return a boxed int or the cast throws.
      if (invoker != null) {
        IntGetter d = new IntGetter(inner.GetCommandTimeout);
        return (int)invoker.Invoke(d, null);
      }

      return inner.GetCommandTimeout();
    }

    public bool GetIsReadOnly() {
      if (invoker != null) {
        BoolGetter d = new BoolGetter(inner.GetIsReadOnly);
        return (bool)invoker.Invoke(d, null);
      }

      return inner.GetIsReadOnly();
    }

    public NamedValueSet[] GetTables() {
      if (invoker != null) {
        TablesGetter d = new TablesGetter(inner.GetTables);
        return (NamedValueSet[])invoker.Invoke(d, null);
      }

      return inner.GetTables();
    }

    public RoutineInfo[] GetCatalogs(string procname) {
      if (invoker != null) {
        CatalogsGetter d = new CatalogsGetter(inner.GetCatalogs);
        // Arguments travel as an object array whose order must match the delegate's parameter
        // list, because Invoke receives them positionally.
        return (RoutineInfo[])invoker.Invoke(d, new object[1] { procname });
      }

      return inner.GetCatalogs(procname);
    }

    public TableInfo[] GetProcedureColumns(string catName, string schName, string procPtrn, string[] colPtrns) {
      if (invoker != null) {
        ProcedureColumnsGetter d = new ProcedureColumnsGetter(inner.GetProcedureColumns);
        // colPtrns is one element of the outer array, so the string array reaches the inner method
        // as a single argument rather than spread out.
        return (TableInfo[])invoker.Invoke(d, new object[4] { catName, schName, procPtrn, colPtrns });
      }

      return inner.GetProcedureColumns(catName, schName, procPtrn, colPtrns);
    }

    public ColumnDefinition[] GetIndexes(string catName, string schName, string tbName, string fdPtrn) {
      if (invoker != null) {
        IndexesGetter d = new IndexesGetter(inner.GetIndexes);
        return (ColumnDefinition[])invoker.Invoke(d, new object[4] { catName, schName, tbName, fdPtrn });
      }

      return inner.GetIndexes(catName, schName, tbName, fdPtrn);
    }

    public KeyInfo[] GetForeignKeys(string catName, string schName, string procPtrn) {
      if (invoker != null) {
        ForeignKeysGetter d = new ForeignKeysGetter(inner.GetForeignKeys);
        return (KeyInfo[])invoker.Invoke(d, new object[3] { catName, schName, procPtrn });
      }

      return inner.GetForeignKeys(catName, schName, procPtrn);
    }

    public ColumnMetadata2[] GetPrimaryKeys(string procCat, string procSch, string procPtrn, int columnType) {
      if (invoker != null) {
        PrimaryKeysGetter d = new PrimaryKeysGetter(inner.GetPrimaryKeys);
        // columnType is boxed as an int inside the argument array.
        return (ColumnMetadata2[])invoker.Invoke(d, new object[4] { procCat, procSch, procPtrn, columnType });
      }

      return inner.GetPrimaryKeys(procCat, procSch, procPtrn, columnType);
    }

    public TableSchema[] GetUniqueKeys(string catName, string schName, string tbPtrn) {
      if (invoker != null) {
        UniqueKeysGetter d = new UniqueKeysGetter(inner.GetUniqueKeys);
        return (TableSchema[])invoker.Invoke(d, new object[3] { catName, schName, tbPtrn });
      }

      return inner.GetUniqueKeys(catName, schName, tbPtrn);
    }

    public ParameterInfo2[] GetViewColumns(string catName, string schName, string tbPtrn) {
      if (invoker != null) {
        ViewColumnsGetter d = new ViewColumnsGetter(inner.GetViewColumns);
        return (ParameterInfo2[])invoker.Invoke(d, new object[3] { catName, schName, tbPtrn });
      }

      return inner.GetViewColumns(catName, schName, tbPtrn);
    }

    public ProcedureInfo[] GetStatistics(string catName, string schName, string tbPtrn) {
      if (invoker != null) {
        StatisticsGetter d = new StatisticsGetter(inner.GetStatistics);
        return (ProcedureInfo[])invoker.Invoke(d, new object[3] { catName, schName, tbPtrn });
      }

      return inner.GetStatistics(catName, schName, tbPtrn);
    }

    public ParameterInfo2[] GetTableColumns(string catName, string schName, string tbPtrn) {
      if (invoker != null) {
        TableColumnsGetter d = new TableColumnsGetter(inner.GetTableColumns);
        return (ParameterInfo2[])invoker.Invoke(d, new object[3] { catName, schName, tbPtrn });
      }

      return inner.GetTableColumns(catName, schName, tbPtrn);
    }

    public ProcedureInfo[] GetTableTypes(string catName, string schName, string tbPtrn) {
      if (invoker != null) {
        TableTypesGetter d = new TableTypesGetter(inner.GetTableTypes);
        return (ProcedureInfo[])invoker.Invoke(d, new object[3] { catName, schName, tbPtrn });
      }

      return inner.GetTableTypes(catName, schName, tbPtrn);
    }

    public QueryRequest CreateReader(PlanOwner o) {
      if (invoker != null) {
        ReaderFactory d = new ReaderFactory(inner.CreateReader);
        // QueryExecutor2 passes the request returned here straight to ExecuteReader.
        return (QueryRequest)invoker.Invoke(d, new object[1] { o });
      }

      return inner.CreateReader(o);
    }

    public QueryResult GetSchemaRows(QueryRequest p) {
      if (invoker != null) {
        SchemaRowsGetter d = new SchemaRowsGetter(inner.GetSchemaRows);
        return (QueryResult)invoker.Invoke(d, new object[1] { p });
      }

      return inner.GetSchemaRows(p);
    }

    public CacheReader ExecuteReader(QueryRequest p, CommandParameterList parameters, int dataCollect) {
      if (invoker != null) {
        ExecuteReaderCall d = new ExecuteReaderCall(inner.ExecuteReader);
        // dataCollect is boxed into the argument array, and the reader comes back as object and is
        // cast back.
        return (CacheReader)invoker.Invoke(d, new object[3] { p, parameters, dataCollect });
      }

      return inner.ExecuteReader(p, parameters, dataCollect);
    }

    /// <summary>
    /// Transaction and lifecycle members are virtual so subclasses can wrap them; in the invoker
    /// path any value Invoke returns for these void delegates is discarded.
    /// </summary>
    public virtual void BeginTransaction() {
      if (invoker != null) {
        BeginAction d = new BeginAction(inner.BeginTransaction);
        invoker.Invoke(d, null);
      } else {
        inner.BeginTransaction();
      }
    }

    public virtual void CommitTransaction() {
      if (invoker != null) {
        CommitAction d = new CommitAction(inner.CommitTransaction);
        invoker.Invoke(d, null);
      } else {
        inner.CommitTransaction();
      }
    }

    /// <summary>
    /// Like the other members, rollback is routed through the invoker when one is set.
    /// </summary>
    public virtual void RollbackTransaction() {
      if (invoker != null) {
        RollbackAction d = new RollbackAction(inner.RollbackTransaction);
        invoker.Invoke(d, null);
      } else {
        inner.RollbackTransaction();
      }
    }

    public virtual void CloseConnection() {
      if (invoker != null) {
        CloseAction d = new CloseAction(inner.CloseConnection);
        invoker.Invoke(d, null);
      } else {
        inner.CloseConnection();
      }
    }

    public void SetAutoCommit(bool o) {
      if (invoker != null) {
        BoolSetter d = new BoolSetter(inner.SetAutoCommit);
        invoker.Invoke(d, new object[1] { o });
      } else {
        inner.SetAutoCommit(o);
      }
    }

    /// <summary>
    /// Dispose only forwards; it does not clear inner or invoker, so this object stays bound to the
    /// same inner connection.
    /// </summary>
    public virtual void Dispose() {
      if (invoker != null) {
        DisposeAction d = new DisposeAction(inner.Dispose);
        invoker.Invoke(d, null);
      } else {
        inner.Dispose();
      }
    }

    public virtual void Reset() {
      if (invoker != null) {
        ResetAction d = new ResetAction(inner.Reset);
        invoker.Invoke(d, null);
      } else {
        inner.Reset();
      }
    }

    public virtual void Release() {
      if (invoker != null) {
        ReleaseAction d = new ReleaseAction(inner.Release);
        invoker.Invoke(d, null);
      } else {
        inner.Release();
      }
    }

    /// <summary>
    /// The int is boxed into a one-element array before dispatch, the same way SetAutoCommit boxes
    /// its bool.
    /// </summary>
    public void SetTimeout(int maxLength) {
      if (invoker != null) {
        IntSetter d = new IntSetter(inner.SetTimeout);
        invoker.Invoke(d, new object[1] { maxLength });
      } else {
        inner.SetTimeout(maxLength);
      }
    }

    public void SetReader(QueryRequest p) {
      if (invoker != null) {
        ReaderSetter d = new ReaderSetter(inner.SetReader);
        invoker.Invoke(d, new object[1] { p });
      } else {
        inner.SetReader(p);
      }
    }
  }
}

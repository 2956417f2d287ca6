using System;

namespace QueryEngine
{
  /// <summary>
  /// A super simple test data access object.
  /// </summary>
  internal class MockDataAccess : DatabaseMetaDataBase
  {
    /// <summary>
    /// The name of this mock data access object.
    /// </summary>
    private string mockName;


    /// <summary>
    /// Gets the test data access class corresponding to the given test dataAccess.
    /// </summary>
    /// <param name="name">The name of the test dataAccess object.</param>
    /// <returns>An instance of the test data access object.</returns>
    public static MockDataAccess GetInstanceByName(string name)
    {
      // Keys are lower-cased, so names that differ only in case share one instance; a null name
      // throws here.
      string key = name.ToLower();
      if (instances.ContainsKey(key))
      {
        return instances.Get(key);
      }

      MockDataAccess result = new MockDataAccess(null);
      result.mockName = name;
      // Instances are created on first request and cached for the life of the process, so tests
      // that use the same name share their state.
      instances.Put(name.ToLower(), result);

      return result;
    }

    /// <summary>
    /// Gets the test data access class corresponding to the connection.
    /// </summary>
    /// <param name="source">The connection.</param>
    /// <returns>An instance of the test data access object.</returns>
    public static MockDataAccess GetInstance(IResultSource source)
    {
      string name = (GetMockName(source) ?? string.Empty).ToLower();

      MockDataAccess instance = GetInstanceByName(name);
      // GetInstanceByName never returns null, so this branch is not reached; the source is
      // attached in every case below.
      if (instance == null)
      {
        instance = new MockDataAccess(source);
        instance.mockName = name;
        instances.Put(name.ToLower(), instance);
      }

      // The latest connection always replaces the previous one on the shared instance.
      instance.connection = source;

      return instance;
    }

    /// <summary>
    /// Gets the data from simulated sqlCommand output.
    /// </summary>
    public TableAlterResult lastReader;

    /// <summary>
    /// Gets the columns.
    /// </summary>
    public IColumnInfo[] columnsResult;

    /// <summary>
    /// Gets the indexes.
    /// </summary>
    public ITableEntry[] indexesResult;

    /// <summary>
    /// Gets the foreign keys.
    /// </summary>
    public ColumnRef[] keysResult;

    /// <summary>
    /// Gets the SQL info.
    /// </summary>
    public ConnectionContext reservedWords;

    /// <summary>
    /// Is the data access enabled?
    /// </summary>
    private bool enabled;

    /// <summary>
    /// A hashtable holding similar data access objects.
    /// </summary>
    private static SyncHashtable<string, MockDataAccess> instances = new SyncHashtable<string, MockDataAccess>();

    /// <summary>
    /// Gets the list of active statements.
    /// </summary>
    public SyncHashtable<string, DataReader> cachedResults = new SyncHashtable<string, DataReader>();

    /// <summary>
    /// Creates a MockDataAccess using the given connection.    Do not use this
    /// constructor if the created class will be cached (call the GetInstance method
    /// to search for a cached object).
    /// </summary>
    /// <param name="source">Connection</param>
    protected internal MockDataAccess(IResultSource source) : base(source)
    {
      reservedWords = new ConnectionContext();
      reservedWords.Keywords = new string[] { "CREATE", "ALTER", "DROP", "INSERT", "UPDATE", "DELETE", "MERGE", "BULKINSERT", "BULKUPDATE", "BULKDELETE", "ORDERBY", "LIMIT" };
      enabled = true;
    }

    /// <summary>
    /// Dummy operation for the mock dataAccess.
    /// </summary>
    public override void ResetState()
    {
    }

    /// <summary>
    /// Gets the list of columns for the given table, from the parametes.
    /// </summary>
    /// <param name="catalog">The catalog name to fetch the columns
    /// for.</param>
    /// <param name="schema">The schema name to fetch the columns
    /// for.</param>
    /// <param name="table">The table name to fetch the columns for.</param>
    /// <param name="column">The column name.</param>
    /// <returns>An array of columns for the given table.</returns>
    public override IColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
    {
      CallLog.Record("getColumns", catalog, schema, table);
      return columnsResult;
    }

    /// <summary>
    /// Returns the list of foreign keys for the given catalog, schema and table name.
    /// </summary>
    /// <param name="catalog">The catalog.</param>
    /// <param name="schema">The schema name.</param>
    /// <param name="table">The table name.</param>
    /// <returns>An array of foreign keys.</returns>
    public virtual ColumnRef[] GetForeignKeys(string catalog, string schema, string table)
    {
      return keysResult;
    }

    /// <summary>
    /// Gets the indexes from the given database connection/parameters.
    /// </summary>
    /// <param name="catalog">The catalog name.</param>
    /// <param name="schema">The schema name.</param>
    /// <param name="table">The table name.</param>
    /// <param name="columnNames">The array of column names.</param>
    /// <returns>The indexes from the database.</returns>
    public override ITableEntry[] GetIndexes(string catalog, string schema, string table, string[] columnNames)
    {
      return indexesResult;
    }

    /// <summary>
    /// Executes a query on the parameters, with the given limits.
    /// </summary>
    /// <param name="cursor">The query.</param>
    /// <param name="parameters">The query parameters.</param>
    /// <param name="limit">The query limit.</param>
    /// <returns>The query result.</returns>
    public override DataReader ExecuteQuery(IResultCursor cursor, ExecutionContext parameters, int limit)
    {
      string query = cursor.GetTable().GetStatement().GetSql();
      CallLog.Record("executeQuery", cursor.GetTable().GetStatement().GetSql(), parameters);

      // Results are looked up by the exact SQL text; a query with no entry yields null rather than
      // an error.
      if (cachedResults.ContainsKey(query))
      {
        return cachedResults.Get(query);
      }

      return null;
    }

    public override string GetProviderName()
    {
      string providerName = "TestDataAccess";
      return providerName;
    }

    protected internal override string GetProcedureText(SyncHashtable<string, string> settings)
    {
      string text = null;
      return text;
    }

    protected internal override ConnectionProvider CreateQueryBuilder(string groupText, string varsText, SyncHashtable<string, string> settings)
    {
      ConnectionProvider provider = null;
      return provider;
    }

    protected internal override SchemaRenamingRewriter CreateLimitContext()
    {
      SchemaRenamingRewriter rewriter = null;
      return rewriter;
    }

    public override ConnectionContext GetKeywords()
    {
      ConnectionContext keywords = reservedWords;
      return keywords;
    }

    /// <summary>
    /// Reads all results from the given reader and returns the simulated output.
    /// </summary>
    /// <param name="reader">The reader.</param>
    /// <param name="table">The table.</param>
    /// <param name="options">The options.</param>
    /// <returns>The simulated output.</returns>
    public override TableAlterResult ReadAll(DataReader reader, TableInfo table, SyncOptions options)
    {
      // loop, moving to the next row, while there are more rows, so the reader is drained
      while (reader.HasRows())
      {
      }

      return lastReader;
    }

    /// <summary>
    /// Cancels the running query.
    /// </summary>
    /// <param name="cursor">THe query to cancel.</param>
    /// <exception cref="CdcException">Thrown if anything goes wrong during the cancel operation.</exception>
    public override void CancelQuery(IResultCursor cursor)
    {
      CallLog.Record("cancelQuery", cursor.GetTable().GetStatement().GetSql());
      base.CancelQuery(cursor);
    }

    public override void SetEnabled(bool value)
    {
      enabled = value;
    }

    public override bool IsEnabled()
    {
      bool result = enabled;
      return result;
    }

    /// <summary>
    /// Checks for the test data access via the protocol.
    /// </summary>
    /// <param name="provider">The string to check.</param>
    /// <returns>Whether the given string contains the test protocol.</returns>
    public static bool IsTestConnection(string provider)
    {
      return !(StringUtil.IsNullOrEmpty(provider)) && (StringUtil.EqualsIgnoreCase(provider, "test"));
    }

    /// <summary>
    /// Gets the name from the connection, by looking
    /// for a mockname in the client info.
    /// </summary>
    /// <param name="source">The connection object.</param>
    /// <returns>The mock name.</returns>
    private static string GetMockName(IResultSource source)
    {
      string result = null;
      string connectionString;
      // Any failure while reading the connection string is swallowed, and null is returned.
      try
      {
        connectionString = source.GetOptionString(@"connectionstring");
        var parser = new ConnectionStringParser((string)connectionString);

        QualifiedObjectName entry = null;
        while ((entry = parser.Next()) != null)
        {
          // When the connection string holds several mockname entries, the last one wins, and its
          // value is lower-cased.
          if ((StringUtil.AreEqual(@"mockname", entry.SchemaName)))
          {
            result = entry.TableName.ToLower();
          }
        }
      }
      catch (Exception)
      {
      }

      return result;
    }
  }
}

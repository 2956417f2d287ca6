  /*
   * Connects the program's reader, batch and lookup interfaces to a Teradata database through the
   * ADO.NET provider factory. ReadToken or SkipToken opens the connection and creates the data
   * adapter. Until then the connection is null, so every method that calls GetSchema returns an
   * empty array. Those metadata methods pass restriction arrays to DbConnection.GetSchema and hand
   * the tables to SchemaMetadataReader. GetTokenRange rewrites a command to positional markers,
   * binds its values and runs it at once. RunWith queues rows in an in-memory DataTable that
   * GetResults sends through the adapter's insert command, which is built on the first queued row
   * and reused until Reset.
   */
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Text;

namespace ConnectionProperties
{

  internal sealed class TeradataConnection : ITokenReader, IBatchRunner, IItemLookup
  {
    /// <summary>
    /// The session is set only when the handle is a DataConnection; otherwise it stays null and
    /// GetStatementWriter falls back to SqlStatementWriter.w().
    /// </summary>
    public TeradataConnection(ConnectionHandle handle) {
      this.handle = handle;

      if (handle is DataConnection) {
        session = ((DataConnection)handle).z();
      }
    }

    /// <summary>
    /// The order matters: OpenConnection sets the factory that CreateAdapter needs, and the catalog
    /// and schema names are read only after both succeed, for use by the metadata methods.
    /// </summary>
    private void Connect() {
      OpenConnection();
      CreateAdapter();

      this.catalogName = handle.qZ();
      this.schemaName = handle.MO();
    }

    private void OpenConnection() {
      try {
        // GetFactory looks up the provider by its invariant name. Any failure is reported with the
        // runtime version and process bitness, because a provider registered for one of them is
        // not found by the other.
        this.factory = DbProviderFactories.GetFactory(ProviderName);
      } catch (System.Exception e0) {
        System.Text.StringBuilder description = new System.Text.StringBuilder();
        description.Append("The ");

        // For example, a 64-bit process on runtime version 4 produces the prefix "The .NET 4.0
        // 64-bit ".
        if (System.Environment.Version.Major >= 4) {
          description.Append(".NET 4.0 ");
        } else {
          description.Append(".NET 2.0 ");
        }

        // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one.
        if (4 == System.IntPtr.Size) {
          description.Append("32-bit ");
        } else {
          description.Append("64-bit ");
        }
        throw ResourceMessages.CreateError("Connect", "{0} official Teradata ADO driver is not installed!", new object[] { description.ToString() });
      }

      this.connection = this.factory.CreateConnection();

      this.connection.ConnectionString = ConnectionStringBuilder.BuildConnectionString(handle);
		string message;
      try {
        // A failed login is reported as a ProviderException tagged "Login", with the driver's
        // message passed through StringUtil2 before it is thrown.
        this.connection.Open();
      } catch (System.Exception e0) {
		message = StringUtil2.IY(e0);
		message = StringUtil2.gm(message, "UserId", "User");

        throw new ProviderException("Login", message);
      }
    }

    /// <summary>
    /// The insert command starts with no text or parameters. RunWith fills it on the first queued
    /// row, and Reset empties it again.
    /// </summary>
    private void CreateAdapter() {
      // create adapter
      this.adapter = factory.CreateDataAdapter();

      // insert command
      this.adapter.InsertCommand = connection.CreateCommand();
    }

    public bool HasNext() {
      bool result = false;
      return result;
    }

    public void SetFlag(bool flag) {
      // do nothing
    }

    public void MarkToken() {
      // Later commits or rollbacks act only on a transaction begun here; without one, CommitToken
      // and RollbackToken do nothing.
      this.transaction = connection.BeginTransaction();
    }

    public void CommitToken() {
      if (null != this.transaction) {
        this.transaction.Commit();
      }
    }

    public void RollbackToken() {
      if (null != this.transaction) {
        this.transaction.Rollback();
      }
    }

    public int GetDepth(){
      int depth = 0;
      return depth;
    }

    public void SeekToken(int position) {
    }

    public void ResetToken() {

    }

    public CatalogInfo[] GetAllTokens() {
      // Returns exactly one entry, built from the handle's qZ() value, without querying the
      // database.
      CatalogInfo[] catalogs = new CatalogInfo[] { new CatalogInfo(handle.qZ(), null) };
	  return catalogs;
    }

    public SchemaInfo[] GetTokensNamed(string catalog) {
      SchemaInfo[] schemas = new SchemaInfo[0];
      if (connection != null) {
        // A single null restriction asks for all schemata; SchemaMetadataReader then works from
        // the catalog name read at connect time.
        DataTable table = connection.GetSchema("Schemata", new string[] { null });

        schemas = SchemaMetadataReader.GetCatalogs(table, catalogName);
      }
      return schemas;
    }

    public ColumnInfo[] GetTokensPair(string catalog, string schema, string table, string column) {
      ColumnInfo[] columns = new ColumnInfo[0];
      if (connection != null) {
        // Three metadata tables are combined: columns of the given table, foreign keys for the
        // whole schema, and primary keys of the table.
        DataTable columnTable = connection.GetSchema("Columns", new string[] { schema, table, null });
		DataTable foreignKeyTable = connection.GetSchema("ForeignKeys", new string[] { schema, null, null });
		DataTable primaryKeyTable = connection.GetSchema("PrimaryKeys", new string[] { schema, table });
        columns = SchemaMetadataReader.GetColumns(handle, columnTable, foreignKeyTable, primaryKeyTable, catalogName, schemaName);
      }
      return columns;
    }

    public ColumnInfo2[] GetTokensQuad(string catalog, string schema, string table) {
      ColumnInfo2[] indexes = new ColumnInfo2[0];
      if (connection != null) {
        // Indexes are requested for the given schema and table.
        DataTable indexTable = connection.GetSchema("Indexes", new string[] { schema, table });
        indexes = SchemaMetadataReader.GetIndexes(indexTable, catalogName, schemaName);
      }
      return indexes;
    }

    public ProcedureInfo[] GetTokensFirst(string catalog, string schema, string procedure) {
      ProcedureInfo[] procedures = new ProcedureInfo[0];
      if (connection != null) {
        DataTable procedureTable = connection.GetSchema("Procedures", new string[] { schema, procedure, null });
        procedures = SchemaMetadataReader.GetProcedures(procedureTable, catalogName, schemaName);
      }
      return procedures;
    }

    public ProcedureParameterInfo[] GetTokensLast(string catalog, string schema, string procedure) {
      ProcedureParameterInfo[] parameters = new ProcedureParameterInfo[0];
      if (connection != null) {
        DataTable parameterTable = connection.GetSchema("ProcedureParameters", new string[] { schema, procedure, null });
        parameters = SchemaMetadataReader.GetProcedureParameters(parameterTable, catalogName, schemaName);
      }
      return parameters;
    }

    public ProcedureInfo[] GetTokensAlt(string catalog, string schema, string function) {
      ProcedureInfo[] functions = new ProcedureInfo[0];
      if (connection != null) {
        DataTable functionTable = connection.GetSchema("UserDefinedFunctions", new string[] { schema, function, null });
        functions = SchemaMetadataReader.GetUserFunctions(functionTable, catalogName, schemaName);
      }
      return functions;
    }

    public ProcedureParameterInfo[] GetTokensAltLast(string catalog, string schema, string function) {
      ProcedureParameterInfo[] parameters = new ProcedureParameterInfo[0];
      if (connection != null) {
        DataTable parameterTable = connection.GetSchema("UserDefinedFunctionParameters", new string[] { schema, function, null });
        parameters = SchemaMetadataReader.GetFunctionParameters(parameterTable, catalogName, schemaName);
      }
      return parameters;
    }

    public RewriteResult GetTokenValue(CommandHandle command) {
      RewriteResult result = null;
      return result;
    }

    public CommandHandle AdvanceToken(CommandRequest request) {
      // The factory's native query wins; a NativeQueryReader is built over the same request only
      // when the factory returns null.
      CommandHandle nativeQuery = NativeQueryFactory.CreateNativeQuery(handle, request);
	  CommandHandle result;
      if (nativeQuery != null) {
        result = nativeQuery;
      }
      else {
        result = new NativeQueryReader(handle, request);
      }
      return result;
    }

    public QueryResult GetTokenRange(CommandHandle command, ParameterCollection parameters, int index) {
      CommandRequest request = command.ss();
      DbCommand dbCommand = connection.CreateCommand();

      ColumnKind kind = request.o().B();


      // compose command text
      string text;
      if (request.o().N() != null) {
        // When the request's N() part is present, the statement writer renders the SQL from it;
        // otherwise the request's own i() text is used as given.
        text = GetStatementWriter().QW(request.o().N());
      } else {
        text = request.o().i();
      }

      // Named markers become positional "?" markers, so from here on values must be added to the
      // command in the order their markers appear.
      dbCommand.CommandText = RewriteParameterMarkers(text);

      if (parameters != null) {

        int count = parameters.get_Count();
        if (count > 0) {
          // Stored procedure values are bound in collection order, with directions taken from each
          // item.
          if (kind == ColumnKind.StoredProcedure) {
            using (ColumnEnumerator<Use> items = parameters.N()) {
              while (items.MoveNext()) {
                BindParameter(dbCommand, items.get_Current());
              }
            }
          } else {
            // For other statements, the marker names are listed in text order. For each name, the
            // first item whose G() matches is bound. A name used twice binds that item twice, and
            // a name with no match binds nothing.
            ElementList<string> names = SchemaMetadataReader.BuildParameterList(text, parameters);
            for (int i = 0; i < names.fs(); ++i) {
              using (ColumnEnumerator<Use> items = parameters.N()) {
                while (items.MoveNext()) {
                  Use item = items.get_Current();
                  if (StringUtil2.gM(names.get_Item(i), item.G())) {
                    BindParameter(dbCommand, item);
                    break;
                  }
                }
              }
            }
          }
        }
      }

      QueryResult result = null;

      try {
        // Select and any kind not listed below return a reader. Update, Delete and Insert return
        // an EmptyReader built from the affected-row count.
        if (kind == ColumnKind.Select) {
          result = new ReaderAdapter(this.handle, dbCommand.ExecuteReader());
        } else if (kind == ColumnKind.Update
                   || kind == ColumnKind.Delete
                   || kind == ColumnKind.Insert) {
          result = new EmptyReader(dbCommand.ExecuteNonQuery());
        } else if (kind == ColumnKind.StoredProcedure) {
          // CommandType is switched only for stored procedures, just before execution; the text is
          // then treated as the procedure name.
          dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
          result = new EmptyReader(dbCommand.ExecuteNonQuery());
        } else {
          result = new ReaderAdapter(this.handle, dbCommand.ExecuteReader());
        }
      }

      catch (System.Exception e0) {
        // Every driver error, whatever its type, reaches the caller as a ProviderException tagged
        // "Execute".
        throw new ProviderException("Execute", ExceptionHelper.u(e0));
      }

	  QueryResult executed = result;
      return executed;
    }

    public void SkipToken() {
      try {
        // Connects first when no connection exists. A schemata query then serves as a round-trip
        // check, and any failure is wrapped with the "Test Connection failed" message.
        if (connection == null) Connect();

        connection.GetSchema("Schemata", new string[] { null });
      }
      catch (System.Exception e0) {
        throw new ProviderException("TestConnection",
         StringUtil2.oc("Test Connection failed: {0}.", StringUtil2.IY(e0)), e0);
      }
    }

    public void ReadToken() {
      // connect to database

      Connect();
    }

    public void PeekToken() {
      if (connection != null) {
        connection.Close();
      }
      if (transaction != null) {
        transaction.Dispose();
      }
    }

    public ITokenReader Clone() {
      ITokenReader reader = null;
      return reader;
    }

    public void PushToken(CommandHandle command) {

    }

    public void Run(CommandHandle command, ResultMetadata metadata) {
      // Queues the row with an empty parameter collection.
      RunWith(command, metadata, new ParameterCollection());
    }

    public void RunWith(CommandHandle command, ResultMetadata metadata, ParameterCollection parameters) {
      DbCommand insertCommand = null;

	  int i;
      // If all three of metadata's t(), z() and Q() are null, no command is taken and nothing is
      // queued.
      if (metadata.t() != null || metadata.z() != null || metadata.Q() != null) {
        insertCommand = adapter.InsertCommand;
      }
      if (null == insertCommand) {
        return;
      }

      // The command is built only once per batch. Its column list and parameters stay fixed until
      // Reset, so every later row must match the same statement.
      if (insertCommand.Parameters.Count == 0) {
        insertCommand.CommandText = RewriteParameterMarkers(GetStatementWriter().QW(metadata.N()));

        ColumnCollection<ColumnEntry> columns = metadata.N().WL();
        for (i = 0; i < columns.get_Count(); ++i) {
          // Column i is paired with collection item i for the parameter's name and type, and the
          // column name is added to the changes table so the adapter can map it by SourceColumn.
          Use item = parameters.r(i);

          DbParameter parameter = insertCommand.CreateParameter();
          parameter.ParameterName = item.G();
          parameter.SourceColumn = columns.r(i).V();
          parameter.DbType = (System.Data.DbType)item.u();

          // A freshly created parameter has no value, so it starts as DBNull.Value; the real value
          // comes from the row through SourceColumn.
          if (parameter.Value == null) {
            parameter.Value = System.DBNull.Value;
          }
          insertCommand.Parameters.Add(parameter);

          changes.Columns.Add(columns.r(i).V());
        }

        // identity
        if (metadata.N().WK() != null) {
          ConfigReader.i(metadata, parameters, (Credentials)null);
          AddIdentityParameters(insertCommand, changes.Columns, metadata.N().WK());
        }
      }

      DataRow row = changes.NewRow();
      // Row values are read by position, so the collection must hold at least one item for each
      // insert parameter, including any identity parameters added above.
      for (i = 0; i < insertCommand.Parameters.Count; i++) {
        if (DbType.Time == insertCommand.Parameters[i].DbType && parameters.r(i).t() is DecimalRange) {
          row[insertCommand.Parameters[i].SourceColumn] = new TimeSpan(((DecimalRange)(parameters.r(i).t())).B());
        } else if (DbType.DateTime == insertCommand.Parameters[i].DbType && parameters.r(i).t() is DecimalRange) {
          row[insertCommand.Parameters[i].SourceColumn] = ((DecimalRange)(parameters.r(i).t())).cF();
        } else {
          row[insertCommand.Parameters[i].SourceColumn] = parameters.r(i).t();
        }
      }
      changes.Rows.Add(row);

      // Each call adds one row, so batchCount equals the number of rows in the changes table since
      // the last Reset.
      batchCount++;
    }

    /// <summary>
    /// Clears the queued rows, the command text, the parameters and the columns together, so the
    /// next RunWith builds a new insert command.
    /// </summary>
    public void Reset() {
      changes.Clear();

      adapter.InsertCommand.CommandText = null;
      adapter.InsertCommand.Parameters.Clear();
      changes.Columns.Clear();

      batchCount = 0;
      // Clearing results means GetCountAt needs a new GetResults call first.
      results = null;
    }

    public int[] GetResults() {
      // Update runs the insert command once per added row. Rows it stores successfully are
      // accepted and become Unchanged, which the loop below reads as a count of 1.
      adapter.Update(changes);

      results = new int[batchCount];
      // For example, three queued rows that are all stored give [1, 1, 1]; a row left in any other
      // state gives 0.
      for (int i = 0; i < batchCount; i++) {
        if (DataRowState.Unchanged == changes.Rows[i].RowState) {
          results[i] = 1;
        } else {
          results[i] = 0;
        }
      }
	  int[] counts = results;
      return counts;
    }

    public int GetCountAt(int index) {
      // The index must lie between 0 and batchCount - 1 of the last GetResults call.
      int count = results[index];
      return count;
    }

    public System.Exception GetErrorAt(int index) {
      System.Exception error = null;
      return error;
    }

    /// <summary>
    /// The number of rows queued by RunWith since the last Reset.
    /// </summary>
    public int GetTotal() { return batchCount; }

    public void SetLabel(string name, string value) {
      // Do nothing
    }

    private void BindParameter(DbCommand dbCommand, Use item) {
      DbParameter parameter;

      System.Data.ParameterDirection direction = System.Data.ParameterDirection.Input;

	  int mode = item.y();
      // Mode 0 is Input, 1 is Output and 2 is InputOutput; any other value keeps the Input default
      // set above.
      switch (mode) {
        case 0:
          direction = System.Data.ParameterDirection.Input; break;
        case 1:
          direction = System.Data.ParameterDirection.Output; break;
        case 2:
          direction = System.Data.ParameterDirection.InputOutput; break;
      }

      parameter = dbCommand.CreateParameter();
      // The item's u() value is cast straight to the DbType enumeration, so its numbers must match
      // DbType's members.
      parameter.DbType = (System.Data.DbType)item.u();
      parameter.Direction = direction;

      // The value is converted only when the type is Time or DateTime and the value is a
      // DecimalRange.
      if (DbType.Time == parameter.DbType && item.t() is DecimalRange)
        parameter.Value = new TimeSpan(((DecimalRange)(item.t())).B());
      else if (DbType.DateTime == parameter.DbType && item.t() is DecimalRange)
        parameter.Value = ((DecimalRange)(item.t())).cF();
      else
        parameter.Value = item.t();

      // ADO.NET sends a database NULL only for DBNull.Value, so a null value is replaced before
      // the parameter is added.
      if (parameter.Value == null) {
        parameter.Value = System.DBNull.Value;
      }
      dbCommand.Parameters.Add(parameter);
    }

    /// <summary>
    /// Walks a binary expression tree depth-first, left side before right. Each BinaryExpression2
    /// leaf adds one parameter and one column of the same name, with a number suffix when the name
    /// is taken. Other node types add nothing.
    /// </summary>
    private static void AddIdentityParameters(DbCommand insertCommand, DataColumnCollection columns, IParameterValue value) {
      if (value is BinaryExpression2) {
        BinaryExpression2 expression = (BinaryExpression2)value;
        ColumnSpec spec = (ColumnSpec)expression.u();
        DbParameter parameter = insertCommand.CreateParameter();
        string sourceColumn = expression.t();
        // The suffix grows until the name is free. For example, if "id" and "id_1" already exist,
        // the column becomes "id_2".
        for (int suffix = 1; columns.Contains(sourceColumn); suffix++)
          sourceColumn = expression.t() + "_" + suffix;
        parameter.SourceColumn = sourceColumn;
        parameter.ParameterName = spec.Q();
        parameter.Value = spec.G();
        parameter.DbType = (System.Data.DbType)spec.i();

        if (parameter.Value == null) {
          parameter.Value = System.DBNull.Value;
        }

        insertCommand.Parameters.Add(parameter);
        // The column is added under the same unique name as SourceColumn, so the row fill in
        // RunWith finds it.
        columns.Add(parameter.SourceColumn);
      } else if (value is BinaryExpression) {
        IParameterValue left = ((BinaryExpression)value).j();
        AddIdentityParameters(insertCommand, columns, left);

        IParameterValue right = ((BinaryExpression)value).H();
        AddIdentityParameters(insertCommand, columns, right);
      }
    }

    private string RewriteParameterMarkers(string text) {
      StringBuilder builder = new StringBuilder();

      Tokenizer tokenizer = new Tokenizer(text);
      // Each token for which N() holds has its text dropped from the end of the preceding text
      // returned by i() and replaced by "?". A space is inserted when the builder does not already
      // end in one.
      int markerCount = 1;
      while (!tokenizer.j()) {
        try {
          // replace named parameter markers with positional ones
          Token token = tokenizer.k();
          if (token.N()) {
            string name = token.J;
            if (name.StartsWith("@")) name = name.Substring(1);

            if ("?" == name) markerCount++;

            // The length removed is that of the marker token's full text, including any leading
            // "@", so the whole named marker is cut out.
            int markerLength = token.J.Length;
            string preceding = tokenizer.i();
            if (builder.Length > 0 && builder[builder.Length - 1] != ' ')
              builder.Append(" ");
            builder.Append(preceding.Substring(0, preceding.Length - markerLength));
            builder.Append("?");

            tokenizer.e();
          }
        } catch (System.Exception e0) {
          // Any tokenizer failure is reported as a ProviderException tagged "Resolver", carrying
          // the original message.
          throw new ProviderException("Resolver", e0.Message);
        }
      }
      // The text after the last marker is appended unchanged.
      builder.Append(tokenizer.i());

      // concatenate string builder
      text = builder.ToString();

	  string result = text;
      return result;
    }

    private SqlStatementWriter GetStatementWriter(){
		SqlStatementWriter result;
      // The writer is created on first use and cached for the life of this connection object.
      if (null == statementWriter) {
        if (session != null) {
          statementWriter = SqlStatementWriter.Q(session);
        } else {
          statementWriter = SqlStatementWriter.w();
        }
      }

      result = statementWriter;
      return result;
    }

    public TableInfo[] GetTokensMatching(string catalog, string schema, string table, string[] types) {
      TableInfo[] tables = new TableInfo[0];
      DataTable tableSchema;
      TableInfo[] result;
      if (connection != null) {
		// The type filter is used only for a single-entry array. {"view"} becomes "V", {"TABLE"}
		// becomes "T", and null, {"TABLE","VIEW"} or any other list requests every table type.
		if (types == null)
		  tableSchema = connection.GetSchema("Tables", new string[] { schema, table, null });
		else if (types.Length == 1 && string.Compare("VIEW", types[0], true) == 0) {
		  tableSchema = connection.GetSchema("Tables", new string[] { schema, table, "V" });
		} else if (types.Length == 1 && string.Compare("TABLE", types[0], true) == 0) {
		  tableSchema = connection.GetSchema("Tables", new string[] { schema, table, "T" });
		} else {
          tableSchema = connection.GetSchema("Tables", new string[] { schema, table, null });
        }
        tables = SchemaMetadataReader.GetTables(tableSchema, catalogName, schemaName);
      }

      result = tables;
      return result;
    }

    public QueryResult FindItem(string name) {
		throw new cLt(StringUtil2.oc("The method '{0}' is not supported yet.", "GetRelationalCatalogs"));
    }
    public QueryResult FindItemByName(string name) {
		throw new cLt(StringUtil2.oc("The method '{0}' is not supported yet.", "GetRelationalUsers"));
    }
    public PrimaryKeyInfo[] GetTokensTriple(string catalog, string schema, string table) {
      PrimaryKeyInfo[] keys = null;
      return keys;
    }
    
    public ForeignKeyInfo[] GetTokensIndexed(string catalog, string schema, string table, int kind) {
		throw new cLt(StringUtil2.oc("The method '{0}' is not supported yet.", "GetForeignKeys"));
    }

    public void RemoveItem(string name) {
      // Changing catalogs only writes a level-2 log entry when a logger exists; otherwise the call
      // has no effect.
      ILogSink2 log = handle.GetLogger();
      if (log != null) {
        log.WriteLog(2, LogCategory.bO, StringUtil2.oc("The method '{0}' is not supported yet.", "changeCatalog"), new object[0]);
      }
    }

    #region Class members

    private ConnectionHandle handle;


    private SessionHandle session;

    private SqlStatementWriter statementWriter;

    private const string ProviderName = "Teradata.Client.Provider";

    /// <summary>
    /// Null until ReadToken or SkipToken connects; the metadata methods check it before calling
    /// GetSchema.
    /// </summary>
    private DbConnection connection;

    private DbProviderFactory factory;
    
    private DbDataAdapter adapter;

    /// <summary>
    /// Read from the handle at connect time and passed to SchemaMetadataReader by every metadata
    /// method.
    /// </summary>
    private string catalogName;

    private string schemaName;

    private IDbTransaction transaction;

    /// <summary>
    /// changes for the current work batch
    /// </summary>
    private DataTable changes = new DataTable();

    /// <summary>
    /// Rows queued since the last Reset; GetResults sizes its array from it.
    /// </summary>
    private int batchCount = 0;
    private int[] results;

    #endregion
  }
}

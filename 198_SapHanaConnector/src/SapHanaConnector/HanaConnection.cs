using System;
namespace SapHanaConnector {
   ///  <summary>
   /// Represents the open connection to the database.
   ///  </summary>
internal class HanaConnection : IAdapter, IBatch, IDataProvider {
   ///  <summary>
   /// Data context.
   ///  </summary>
private ConnectionInfo context;
   ///  <summary>
   /// Internal connection object.
   ///  </summary>
private HanaConnection2 connection;
   private bool passThrough;
   ///  <summary>
   /// The connection settings.
   ///  </summary>
private ConnectionSettings2 settings;
   ///  <summary>
   /// The metadata manager.
   ///  </summary>
private ColumnTypeMapper typeMapper;
   ///  <summary>
   /// batch params.
   ///  </summary>
private IBatch batch;
   ///  <param name="context">
   /// Data context to set.
   ///  </param>
   /// Constructor for HanaConnection instance.
public HanaConnection(ConnectionInfo context) {
      this.context = context;
      bool isProvider = this.context is IProviderInfo;
      if (isProvider) {
         passThrough = ((IProviderInfo)this.context).AU();
         settings = ((IProviderInfo)this.context).DP();
         this.typeMapper = ((IProviderInfo)this.context).AC();
      } else {
         passThrough = false;
         settings = ConnectionSettings2.r;
         this.typeMapper = new NullConverter(null);
      }
   }
   ///  <returns>
   /// Always false.
   ///  </returns>
   ///  <summary>
   /// Return if a transaction is active.
   ///  </summary>
public bool IsInTransaction() {
      bool result = false;
      return result;
   }
   ///  <param name="value">
   /// Setting value.
   ///  </param>
   ///  <summary>
   /// Setting for auto commit; not supported.
   ///  </summary>
public void SetAutoCommit(bool value) {
   }
   ///  <summary>
   /// Commit; not supported.
   ///  </summary>
public void Commit() {
   }
   ///  <summary>
   /// Rollback; not supported.
   ///  </summary>
public void Rollback() {
   }
   ///  <summary>
   /// Cancel; not supported.
   ///  </summary>
public void Cancel() {
   }
   ///  <returns>
   /// Always return 0.
   ///  </returns>
   ///  <summary>
   /// Get the transaction isolation level.
   ///  </summary>
public int GetIsolationLevel() {
      int level = 0;
      return level;
   }
   ///  <param name="level">
   /// The isolation level.
   ///  </param>
   ///  <summary>
   /// Set the transaction isolation level.
   ///  </summary>
public void SetIsolationLevel(int level) {
   }
   ///  <param name="session">
   /// Connection.
   ///  </param>
   ///  <exception cref="System.Exception">
   /// When the connection is not open.
   ///  </exception>
   ///  <summary>
   /// Check if the connection is open.
   ///  </summary>
private void EnsureOpen(ISessionState session) {
      bool open = session != null && session.IsConnected();
      if (!open) {
         throw new System.Exception("The connection is not open.");
      }
   }
   ///  <returns>
   /// Available catalogs, never return null.
   ///  </returns>
   ///  <summary>
   /// Retrieves list of catalogs.
   ///  </summary>
public CatalogInfo[] GetSchemas() {
      EnsureOpen(this.connection);
      
      var provider = new MetaDataProvider(this.connection, this.settings, this.typeMapper);

      CatalogInfo[] catalogs = provider.GetCatalogs();
      return catalogs;
   }
   ///  <param name="schema">
   /// Schema name.
   ///  </param>
   ///  <returns>
   /// Available schemas, never return null.
   ///  </returns>
   ///  <summary>
   /// Retrieve the schemas.
   ///  </summary>
public SchemaInfo[] GetDatabases(string schema) {
      EnsureOpen(this.connection);
      var provider = new MetaDataProvider(this.connection, this.settings, this.typeMapper);
      provider.SetEnvironment(ConnectionSettings.FromProperties(context));

      SchemaInfo[] schemas = provider.GetSchemas(schema);
      return schemas;
   }
   ///  <param name="catalog">
   /// The catalog; null means the configured database.
   ///  </param>
   ///  <param name="schema">
   /// Table schema.
   ///  </param>
   ///  <param name="tablePattern">
   /// Table pattern.
   ///  </param>
   ///  <param name="types">
   /// Table type array, null or empty means tables and views.
   ///  </param>
   ///  <returns>
   /// return tables that match specified types.
   ///  </returns>
   ///  <summary>
   /// Returns a list of tables that match the specified search criteria.
   ///  </summary>
public TableInfo[] GetTables(string catalog, string schema, string tablePattern, string[] types) {
      EnsureOpen(this.connection);
      bool matches;
      bool useDefaults = types == null || types.Length == 0;
      if (useDefaults) {
         var defaults = new string[2];
         defaults[0] = "TABLE";
         defaults[1] = "VIEW";
         types = defaults;
      }

      var tables = new TableList();
      string[] typeList = types;
      int index = 0;
      while (index < typeList.Length) {
         string type = typeList[index];
         matches = !SettingMatcher.Af(type, "TABLE");
         if (!matches) {
            tables.s(GetTableList(catalog, schema, tablePattern));
         }

         matches = !SettingMatcher.Af(type, "VIEW");
         if (!matches) {
            tables.s(GetViewList(catalog, schema, tablePattern));
         }

         index++;
      }

      var result = tables.t();
      return result;
   }
   ///  <param name="catalog">
   /// The catalog; null means the configured database.
   ///  </param>
   ///  <param name="schema">
   /// The schema.
   ///  </param>
   ///  <param name="tablePattern">
   /// Table name pattern.
   ///  </param>
   ///  <returns>
   /// available tables.
   ///  </returns>
   ///  <summary>
   /// get tables.
   ///  </summary>
private TableInfo[] GetTableList(string catalog, string schema, string tablePattern) {
      var provider = new MetaDataProvider(connection, settings, this.typeMapper);
      var options = ConnectionSettings.FromProperties(context);

      provider.SetEnvironment(options);

      TableInfo[] tables = provider.GetTables(catalog == null ? options.Database : catalog, schema);
      return tables;
   }
   ///  <param name="catalog">
   /// The catalog; null means the configured database.
   ///  </param>
   ///  <param name="schema">
   /// The schema.
   ///  </param>
   ///  <param name="tablePattern">
   /// Table name pattern.
   ///  </param>
   ///  <returns>
   /// available views.
   ///  </returns>
   ///  <summary>
   /// Get views.
   ///  </summary>
private TableInfo[] GetViewList(string catalog, string schema, string tablePattern) {
      var provider = new MetaDataProvider(connection, settings, this.typeMapper);
      var options = ConnectionSettings.FromProperties(context);

      provider.SetEnvironment(options);

      TableInfo[] views = provider.GetViews(catalog == null ? options.Database : catalog, schema);
      return views;
   }
   ///  <param name="catalog">
   /// Catalog to search; null means the configured database.
   ///  </param>
   ///  <param name="schema">
   /// Schema name.
   ///  </param>
   ///  <param name="tablePattern">
   /// Table to search for.
   ///  </param>
   ///  <param name="columnPattern">
   /// Column pattern.
   ///  </param>
   ///  <returns>
   /// An array of columns.
   ///  </returns>
   ///  <summary>
   /// Returns a list of table columns that match the specified search criteria.
   ///  </summary>
public ColumnInfo[] GetColumns(string catalog, string schema, string tablePattern, string columnPattern) {
      EnsureOpen(this.connection);

      var provider = new MetaDataProvider(this.connection, this.settings, this.typeMapper);
      var options = ConnectionSettings.FromProperties(context);

      provider.SetEnvironment(options);

      ColumnInfo[] columns = provider.GetColumns(catalog == null ? options.Database : catalog, schema, tablePattern);
      return columns;
   }
   ///  <returns>
   /// The index information of a table.
   ///  </returns>
   ///  <summary>
   /// Retrieves the index information of a table.
   ///  </summary>
public IndexInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
      EnsureOpen(this.connection);
      var provider = new MetaDataProvider(this.connection, this.settings, this.typeMapper);

      IndexInfo[] indexes = provider.GetIndexInfo(catalog, schema, table);
      return indexes;
   }
   ///  <returns>
   /// The procedures of a schema.
   ///  </returns>
   ///  <summary>
   /// Get the procedures of a schema.
   ///  </summary>
public ProcedureInfo[] GetForeignKeys(string catalog, string schema, string table) {
      var provider = new MetaDataProvider(this.connection, this.settings, this.typeMapper);

      ProcedureInfo[] procedures = provider.GetProcedures(catalog, schema);
      return procedures;
   }
   ///  <returns>
   /// The procedure parameters.
   ///  </returns>
   ///  <summary>
   /// Get the parameters of a procedure.
   ///  </summary>
public ProcedureColumnInfo[] GetProcedureColumns(string catalog, string schema, string procedure) {
      var provider = new MetaDataProvider(this.connection, this.settings, this.typeMapper);
      
      ProcedureColumnInfo[] columns = provider.GetProcedureColumns(catalog, schema, procedure);
      return columns;
   }
   ///  <returns>
   /// The functions of a schema.
   ///  </returns>
   ///  <summary>
   /// Get the functions of a schema.
   ///  </summary>
public ProcedureInfo[] GetForeignKeysInSchema(string catalog, string schema, string function) {
      var provider = new MetaDataProvider(this.connection, this.settings, this.typeMapper);
      var options = ConnectionSettings.FromProperties(context);

      provider.SetEnvironment(options);

      ProcedureInfo[] functions = provider.GetFunctions(catalog == null ? options.Database : catalog, schema, function);
      return functions;
   }
   ///  <returns>
   /// The function parameters.
   ///  </returns>
   ///  <summary>
   /// Get the parameters of a function.
   ///  </summary>
public ProcedureColumnInfo[] GetProcedureColumnsInSchema(string catalog, string schema, string function) {
      var provider = new MetaDataProvider(this.connection, this.settings, this.typeMapper);
      var options = ConnectionSettings.FromProperties(context);

      provider.SetEnvironment(options);

      ProcedureColumnInfo[] parameters = provider.GetFunctionParameters(catalog == null ? options.Database : catalog, schema, function);
      return parameters;
   }
   ///  <param name="request">
   /// The request that contains command info for the query.
   ///  </param>
   ///  <returns>
   /// A query engine for the request.
   ///  </returns>
   ///  <summary>
   /// Creates a query engine from a command request.
   ///  </summary>
public QueryEngine CreateCommand(CommandRequest request) {
      QueryEngine engine = new ML(this.context, request);
      return engine;
   }
   ///  <returns>
   /// null.
   ///  </returns>
   ///  <summary>
   /// Convert the specified query engine into its serialized form.
   ///  </summary>
public Nkp TranslateCommand(QueryEngine engine) {
   Nkp result = null;

      return result;
   }
   ///  <param name="engine">
   /// The query engine.
   ///  </param>
   ///  <param name="parameters">
   /// The query parameters.
   ///  </param>
   ///  <param name="mode">
   /// The execution mode; 2 returns no rows.
   ///  </param>
   ///  <returns>
   /// The result of the query.
   ///  </returns>
   ///  <exception cref="System.Exception">
   /// If command fields are invalid.
   ///  </exception>
   ///  <summary>
   /// Execute a query.
   ///  </summary>
public DataReader ExecuteQuery(QueryEngine engine, SqlParameterCollection parameters, int mode) {
      EnsureOpen(this.connection);

      CommandRequest request = engine.AA();

      CheckNativeQuery(request);
      string sql = request.t().U();

      bool skipTranslation = passThrough && request.p() != 4;
      SqlExpression expression = request.t().d();
      ConnectionSettings options;
      NNN visitor;
      SqlText text;
      SqlFormatter formatter;
      if (skipTranslation || expression == null) {
         if (parameters != null) {
            if (parameters.Count > 0 && expression != null) {
               formatter = SqlFormatter.f(IdentifierDialect.Instance);
               formatter.yw(IdentifierDialect.PlainFormat);
               sql = formatter.ya(request.t().d());
            }
         }
      } else {
         options = ConnectionSettings.FromProperties(context);
         if (options.IgnoreAliasInMerge && expression is SelectQuery) {
            expression = QueryTreeCloner.CloneQuery((SelectQuery)expression);
         }

         if (options.IgnoreDatabase) {
            visitor = new NNN();
            visitor.J(3);
            text = new SqlText(expression);
            visitor.un(text);
            expression = text.d();
         }

        
         formatter = SqlFormatter.f(IdentifierDialect.Instance);
         formatter.yw(IdentifierDialect.QuotedFormat);
         sql = formatter.ya(expression);

      }

      if (mode == 2 && request.t().d() != null) {
         formatter = SqlFormatter.f(IdentifierDialect.Instance);
         SqlText limited = SqlText.t(sql);
         formatter.N(limited.d());
         formatter.Y(new SqlLiteral(SqlLiteralKind.Number, "0"), null);
         sql = formatter.TX();
      }

     
      CommandBase command = null;
      if (parameters != null && parameters.L() > 0) {
         var prepared = new PreparedCommand(this.connection, sql, this.settings);
         prepared.Prepare();
         int index = 0;
         while (index < parameters.L()) {
            prepared.SetParameter(index, parameters.d(index).a(), prepared.GetParameter(index).Value);
            index++;
         }

         command = prepared;
      } else {
         command = new SqlCommand(sql, this.connection, this.settings);
      }

      DataReader reader = command.Execute();
      return reader;
   }
   ///  <param name="request">
   /// Command to check.
   ///  </param>
   ///  <exception cref="System.Exception">
   /// If command fields are invalid.
   ///  </exception>
   ///  <summary>
   /// Check a NativeQuery command and replace it with its native SQL.
   ///  </summary>
private void CheckNativeQuery(CommandRequest request) {
      bool isNative = !passThrough && request.t() != null && request.t().c() != null && request.t().c().Tm() != null && request.t().c().Tm().wa() && SettingMatcher.Af(request.t().c().Tm().G(), "NativeQuery");
      if (isNative) {
         czo query = request.t().c();
         isNative = query as SelectStatement == null || query.Tq() != null || query.TP() || query.Tn().L() != 1 || !query.a() || query.lH() != null && query.lH().L() != 0 || ((SelectStatement)query).f() != null || query.TF() != null && query.TF().L() != 0 || query.t() != null && query.t().L() != 0 || query.d() != null || query.W() != null || query.Tm().Y().d().L() != 1;
         if (!isNative) {
            string sql = query.Tm().Y().d().d(0).Tl().o("");
            request.t(new SqlText(sql, null, Nyo.Native));
         } else {
            throw new System.Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
         }
      }
   }
   ///  <exception cref="System.Exception">
   /// Test connection failed.
   ///  </exception>
   ///  <summary>
   /// This is for making a test connection.
   ///  </summary>
public void TestConnection() {
      HanaConnection2 testConnection = null;

      ConnectionSettings options;
      SessionAuthenticator authenticator;
      bool check;
      try {
         check = connection != null && connection.IsConnected();
         if (check) {
            this.GetServerVersion();
            return;
         }

         options = ConnectionSettings.FromProperties(context);
         testConnection = new HanaConnection2(options.Server, options.Port, options);
         testConnection.SetProxySettings(context);
         testConnection.Connect();

         authenticator = new SessionAuthenticator(testConnection, options);
         authenticator.Start();

         GetServerVersion(testConnection);
      } catch (System.Exception error) {
         throw new System.Exception("Test connection failed, error: " + SettingMatcher.qv(error));
      } finally {
         check = testConnection != null;
         if (check) {
            testConnection.Close();
         }
      }
   }
   ///  <returns>
   /// The version of the hana server.
   ///  </returns>
   ///  <exception cref="System.Exception">
   /// The query sql execute failed.
   ///  </exception>
   ///  <summary>
   /// Execute version query to get hana server version.
   ///  </summary>
private string GetServerVersion() {
      return GetServerVersion(connection);
   }
private string GetServerVersion(HanaConnection2 target) {
      DataReader reader = null;

      CommandBase command;
      try {
         command = new SqlCommand("SELECT VERSION FROM SYS.M_DATABASE;",target,this.settings);
         reader = command.Execute();

         if (reader.HasRows()) {
            return (string)reader.GetValue(0);
         }
      } finally {
         if (reader != null) {
            reader.Close();
         }
      }

      return null;
   }
   ///  <exception cref="LocalizedException">
   /// Open operation failed.
   ///  </exception>
   ///  <summary>
   /// This method sets up the opened connection to the Hana server.
   ///  </summary>
public void Connect() {
      ConnectionSettings options = ConnectionSettings.FromProperties(context);
      connection = new HanaConnection2(options.Server, options.Port, options);

      connection.SetLogger(context.DO());
      connection.SetProxySettings(context);
      connection.Connect();

      RedirectorBase session = null;
      CommandBase command;
      DataReader reader;
      ResultList<string> databases;
      string database;
      bool check = SettingMatcher.Af("Password", options.Dsn);
      if (check) {
         session = new SessionAuthenticator(this.connection, options);
      } else {
         check = SettingMatcher.Af("OKTA", options.Dsn);
         if (check) {
            check = context is IProviderInfo;
            if (check) {
               session = new OktaSamlSession(options, (IProviderInfo)context);
            } else {
               throw new LocalizedException("HanaDataContext", "Invalid connection.");
            }
         } else {
            check = SettingMatcher.Af("Kerberos", options.Dsn);
            if (check) {
               session = new KerberosSession(connection, context, options);
            } else {
               throw new LocalizedException("HanaDataContext", "This authScheme is not supported.");
            }
         }
      }

      session.Start();
      HanaConnection2 opened = connection;
      connection = session.GetConnection();
      if (opened != null && !object.ReferenceEquals(opened, connection)) {
         opened.Close();
      }

      check = SettingMatcher.yr(options.Schema);
      if (!check) {
         command = new SqlCommand("SET SCHEMA \"" + options.Schema.Replace("\"", "\"\"") + "\"", connection, this.settings);
         reader = null;
         try {
            reader = command.Execute();
         } finally {
            check = reader != null;
            if (check) {
               reader.Close();
            }
         }
      }

      check = SettingMatcher.yr(options.Database);
      if (check) {
         command = new SqlCommand("SELECT DATABASE_NAME FROM \"M_DATABASES\"", connection, this.settings);
         reader = null;
         try {
            reader = command.Execute();

            databases = new ResultList<string>();
            while (reader.HasRows()) {
               databases.Add((string)reader.GetTypedValue(0, 16));
            }

            check = databases.PA() == 1;
            if (check) {
               database = databases.qP(0).ToUpper();
            } else {
               check = databases.PA() > 1 && databases.IndexOf("SYSTEMDB") > -1;
               if (check) {
                  database = "SYSTEMDB";
               } else {
                  throw new LocalizedException("ODBC Failure", "Unable to determine which database is connected");
               }   
            }

            options.Database = database;
            connection.SetHost(database);
            context.jZ("database",database);
         } finally {
            check = reader != null;
            if (check) {
               reader.Close();
            }
         }
      }
   }
   ///  <summary>
   /// This method closes the connection.
   ///  </summary>
public void Disconnect() {
      bool open = this.connection != null;
      if (open) {
         this.connection.Close();
      }
   }
public void ClearErrors() {
   }
   ///  <returns>
   /// null.
   ///  </returns>
   ///  <summary>
   /// Get the batch.
   ///  </summary>
public IAdapter CreateBatch() {
      IAdapter result = null;
      return result;
   }
public void CancelCommand(QueryEngine engine) {
   }
   ///  <param name="engine">
   /// The query engine.
   ///  </param>
   ///  <param name="text">
   /// The statement to add.
   ///  </param>
   ///  <exception cref="System.Exception">
   /// Operation failed.
   ///  </exception>
   ///  <summary>
   /// Add a statement to the batch.
   ///  </summary>
public void AddToBatch(QueryEngine engine, SqlText text) {
      EnsureOpen(this.connection);

      bool missing = this.batch == null;
      if (missing) {
         this.batch = new ParameterBatch(this.connection, this.settings);
      }

      this.batch.AddStatement(engine, text);
   }
   ///  <param name="engine">
   /// The query engine.
   ///  </param>
   ///  <param name="text">
   /// The statement to execute.
   ///  </param>
   ///  <param name="parameters">
   /// The batch parameters.
   ///  </param>
   ///  <exception cref="System.Exception">
   /// Operation failed.
   ///  </exception>
   ///  <summary>
   /// Add a row of parameters to the batch.
   ///  </summary>
public void RunBatch(QueryEngine engine, SqlText text, SqlParameterCollection parameters) {
      EnsureOpen(this.connection);

      bool missing = this.batch == null;
      if (missing) {
         this.batch = new ParameterBatch(this.connection, this.settings);
      }

      this.batch.Execute(engine, text, parameters);
   }
   ///  <summary>
   /// Clear the batch.
   ///  </summary>
public void ClearBatch() {
      bool exists = this.batch != null;
      if (exists) {
         this.batch.Reset();
      }
   }
   ///  <returns>
   /// The affected rows of the batch.
   ///  </returns>
   ///  <summary>
   /// Execute the batch and get the affected rows.
   ///  </summary>
public int[] GetBatchCounts() {
      EnsureOpen(this.connection);

      int[] counts;
      bool exists = this.batch != null;
      if (exists) {
         counts = this.batch.GetCounts();
      } else {
         var empty = new int[0];
         counts = empty;
      }

      return counts;
   }
   ///  <param name="index">
   /// The index of the batch row.
   ///  </param>
   ///  <returns>
   /// the affected rows of the batch row.
   ///  </returns>
   ///  <summary>
   /// Get the affected rows of the batch row by index.
   ///  </summary>
public int GetBatchCount(int index) {
      int count;
      bool exists = this.batch != null;
      if (exists) {
         count = this.batch.GetRowCount(index);
      } else {
         count = 0;
      }

      return count;
   }
   ///  <summary>
   /// Get the error of the specified row; null means executed successfully.
   ///  </summary>
public System.Exception GetBatchError(int index) {
      System.Exception error;
      bool exists = this.batch != null;
      if (exists) {
         error = this.batch.GetError(index);
      } else {
         error = null;
      }

      return error;
   }
   ///  <returns>
   /// The count of the batch rows.
   ///  </returns>
   ///  <summary>
   /// Get the count of the batch rows.
   ///  </summary>
public int GetBatchSize() {
      int count;
      bool exists = this.batch != null;
      if (exists) {
         count = this.batch.GetExecutedCount();
      } else {
         count = 0;
      }

      return count;
   }
public void SetClientInfo(string commandName,string tableName) {

   }
   ///  <param name="name">
   /// The procedure name.
   ///  </param>
   ///  <returns>
   /// null.
   ///  </returns>
public DataReader PrepareCall(string name) {
      DataReader result = null;
      return result;
   }
   ///  <param name="sql">
   /// The statement.
   ///  </param>
   ///  <returns>
   /// null.
   ///  </returns>
public DataReader PrepareStatement(string sql) {
      DataReader result = null;     
      return result;
   }
   ///  <param name="catalog">
   /// The catalog.
   ///  </param>
   ///  <summary>
   /// The catalog cannot be changed; this only logs it.
   ///  </summary>
public void SetCatalog(string catalog) {
      Logger logger = context.DO();
      bool hasLogger = logger != null;
      if (hasLogger) {
         logger.P(3, LogCategories.ra, "Catalog cannot be changed");
      }
   }
   ///  <returns>
   /// The primary keys.
   ///  </returns>
   ///  <summary>
   /// Get the primary keys with the catalog, schema and table given.
   ///  </summary>
public PrimaryKeyInfo[] GetFunctionColumns(string catalog, string schema, string table) {
      EnsureOpen(this.connection);

      var provider = new MetaDataProvider(this.connection, this.settings, this.typeMapper);
      var options = ConnectionSettings.FromProperties(context);

      provider.SetEnvironment(options);

      PrimaryKeyInfo[] keys = provider.GetPrimaryKeys(catalog == null ? options.Database : catalog, schema, table);
      return keys;
   }
   ///  <returns>
   /// The imported keys when kind is 1, else the exported keys.
   ///  </returns>
   ///  <summary>
   /// Get the imported or exported keys of a table.
   ///  </summary>
public ForeignKeyInfo[] GetBestRowIdentifier(string catalog, string schema, string table, int kind) {
      EnsureOpen(this.connection);

      var provider = new MetaDataProvider(this.connection, this.settings, this.typeMapper);

      ForeignKeyInfo[] keys;
      bool imported = kind == 1;
      if (imported) {
         keys = provider.GetImportedKeys(catalog, schema, table);
      } else {
         keys = provider.GetExportedKeys(catalog, schema, table);
      }

      return keys;
   }
}
}

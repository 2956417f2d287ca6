/*
 * Serves as the shared base for ADO.NET-backed data providers. It opens a DbConnection from
 * configured settings, reads catalog metadata through DbConnection.GetSchema into info objects,
 * runs queries and stored procedures with bound parameters, and tracks one transaction. The
 * expected order is SetConnectionInfo, then EnsureConnection, which builds the dialect, opens the
 * connection and creates queryRewriter and sqlOptions. After that come the metadata, query and
 * transaction calls, which check the connection through EnsureOpen. They all share the connection,
 * transaction, autoCommit, dialect and sqlOptions fields. Subclasses supply the provider name,
 * connection-string building, dialect, rewriter and value conversion, and can override the per-row
 * metadata readers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;

using Microsoft.ReportingServices.QueryDesigners;

namespace DataProvider
{
  /// <summary>
  /// This class encapsulate common methods for all the database APIs.
  /// </summary>
  abstract internal class SchemaProviderBase : Database, IMetaDataListener, ISchemaProvider
  {
    /// <summary>
    /// Filled from connectionInfo.GetConfiguration in SetConnectionInfo; while it is null,
    /// LogMessage and LogWithArguments write nothing.
    /// </summary>
    protected internal ILogger logger;
    /// <summary>
    /// Holds the command most recently built by ExecuteQuery; each call replaces it and hands it to
    /// the returned cursor.
    /// </summary>
    private System.Data.Common.DbCommand currentCommand = null;
    /// <summary>
    /// Created on the first GenerateMergeStatement call through CreateSchemaProvider and reused
    /// after that.
    /// </summary>
    private ISchemaProvider schemaProvider = null;
    protected internal static readonly string EvdefenMarker = "(EVDEFEN)";
    protected internal static readonly string ToUpperFunction = "ToUpper";
    protected internal static readonly string ToLowerFunction = "ToLower";
    /// <summary>
    /// Passed to ConvertValue as its replaceInvalidDatesWithNull argument when the
    /// ReplaceInvalidDatesWithNull connection option is true; otherwise 0 is passed.
    /// </summary>
    public static readonly int InvalidDateReplacementMode = 1;
    /// <summary>
    /// Levels handed to the logger with each message; VerboseTraceLevel and WarningTraceLevel share
    /// the value 2.
    /// </summary>
    public static readonly int VerboseTraceLevel = 2;
    public static readonly int ErrorTraceLevel = 1;
    public static readonly int WarningTraceLevel = 2;
    public static readonly int InfoTraceLevel = 5;
    #region  Abstract Methods

    /// <summary>
    /// Used as the prefix of every log line, in DataAccessException source names and in error
    /// texts.
    /// </summary>
    protected internal abstract String ProviderName();

    /// <summary>
    /// Receives the settings collected by CreateConnectionContext under normalized keys; the
    /// returned string is stored there as the "connectionstring" setting.
    /// </summary>
    protected internal abstract String BuildConnectionString(TypedHashtable<String, String> parms);// to get a full connection string

    /// <summary>
    /// EnsureConnection calls this with the resolved provider name and connection string and always
    /// passes null parameters.
    /// </summary>
    protected internal abstract DataProvider2 CreateDialect(String providerName, String connectionString, TypedHashtable<String, String> parameters);

    /// <summary>
    /// The result is stored as queryRewriter, through which BuildQueryString rewrites statements
    /// before formatting them.
    /// </summary>
    protected internal abstract NameNormalizingRewriter CreateResultFactory();

    /// <summary>
    /// ConvertParameterValue calls this before its own per-type checks; the last argument is 0 or
    /// InvalidDateReplacementMode.
    /// </summary>
    protected internal abstract object ConvertValue(object value, int dataTypeInt, int replaceInvalidDatesWithNull);


    #endregion Abstract Methods

    #region  Overriding Methods

    /// <summary>
    /// Reads the catalog from the current metadata row. CreateSchemaInfo, CreateTableInfo,
    /// CollectCatalogs, CollectTables and CollectColumns all read the catalog through this, so an
    /// override changes all of them.
    /// </summary>
    protected internal virtual String GetCatalogName(DataReaderWrapper metaData)
    {
      String catalog = metaData.GetString("TABLE_CATALOG");
      return catalog;
    }

    protected internal virtual String GetSchemaName(DataReaderWrapper metaData)
    {
      String schema = metaData.GetString("TABLE_SCHEMA");
      return schema;
    }

    /// <summary>
    /// Used by CollectProcedures and CollectProcedureParameters, which replace the caller's
    /// catalogName with this value for each row.
    /// </summary>
    protected internal virtual String GetSpecificCatalogName(DataReaderWrapper metaData)
    {
      String schema = metaData.GetString("specific_catalog");
      return schema;
    }

    /// <summary>
    /// Checks a few integer and numeric names case-insensitively first, then leaves every other
    /// name to ResultMapper2. Example: "NUMERIC" gives 7, which GetSqlTypeName renders as
    /// "decimal"; "bigint" gives 12, rendered as "bigint".
    /// </summary>
    protected internal virtual int GetDbTypeFromName(string typeName)
    {
      int dataType;
      if (NameUtil.EqualsIgnoreCase(typeName, "bigint"))
      {
        dataType = 12;
      }
      else if (NameUtil.EqualsIgnoreCase(typeName, "smallint"))
      {
        dataType = 10;
      }
      else if (NameUtil.EqualsIgnoreCase(typeName, "tinyint"))
      {
        dataType = 2;
      }
      else if (NameUtil.EqualsIgnoreCase(typeName, "number") || NameUtil.EqualsIgnoreCase(typeName, "numeric"))
      {
        dataType = 7;
      }
      else
      {
        dataType = ResultMapper2.GetDataType(typeName);
      }
      return dataType;
    }

    /// <summary>
    /// Maps a CLR type to the same integer codes. Signed and unsigned types of one width share a
    /// code: Int32 and UInt32 both give 11. DateTime and DateTimeOffset both give 6. DBNull, Object
    /// and any unlisted type fall to 13.
    /// </summary>
    protected internal virtual int GetDbTypeFromClrType(Type typeName)
    {
      int dataType;
      if (typeName == typeof(String))
      {
        dataType = 16;
      }
      else if (typeName == typeof(TimeSpan))
      {
        dataType = 17;
      }
      else if (typeName == typeof(SByte))
      {
        dataType = 2;
      }
      else if (typeName == typeof(System.UInt16))
      {
        dataType = 10;
      }
      else if (typeName == typeof(System.UInt32))
      {
        dataType = 11;
      }
      else if (typeName == typeof(System.UInt64))
      {
        dataType = 12;
      }
      else if (typeName == typeof(Boolean))
      {
        dataType = 3;
      }
      else if (typeName == typeof(Byte))
      {
        dataType = 2;
      }
      else if (typeName == typeof(Int16))
      {
        dataType = 10;
      }
      else if (typeName == typeof(Int32))
      {
        dataType = 11;
      }
      else if (typeName == typeof(Int64))
      {
        dataType = 12;
      }
      else if (typeName == typeof(Single))
      {
        dataType = 15;
      }
      else if (typeName == typeof(Double))
      {
        dataType = 8;
      }
      else if (typeName == typeof(Decimal))
      {
        dataType = 7;
      }
      else if (typeName == typeof(DateTime))
      {
        dataType = 6;
      }
      else if (typeName == typeof(DateTimeOffset))
      {
        dataType = 6;
      }
      else if (typeName == typeof(DBNull))
      {
        dataType = 13;
      }
      else if (typeName == typeof(Object))
      {
        dataType = 13;
      }
      else
      {
        dataType = 13;
      }
      return dataType;
    }

    /// <summary>
    /// Returns the transaction started by BeginTransaction. It is null before that and again after
    /// a commit, a rollback or CloseConnection.
    /// </summary>
    protected internal DbTransaction GetTransaction()
    {
      DbTransaction currentTransaction = transaction;
      return currentTransaction;
    }

    /// <summary>
    /// The default ignores both arguments; CreateColumnInfo stores the result in the column
    /// properties under "isSearchable".
    /// </summary>
    protected internal virtual string GetSearchableValue(int typeKind, string typeName)
    {
      string nullable = "true";
      return nullable;
    }

    protected internal virtual string GetDateTimeFormat()
    {
      string format = "yyyy-MM-dd HH:mm:ss.SSS";
      return format;
    }

    protected internal virtual string GetLocalDateTimeFormat()
    {
      string format = "MM/dd/yyyy HH:mm:ss";
      return format;
    }

    protected internal virtual string GetDateFormat()
    {
      string format = "yyyy-MM-dd";
      return format;
    }

    protected internal virtual string GetTimeFormat()
    {
      string format = "HH:mm:ss";
      return format;
    }

    /// <summary>
    /// ExecuteQuery and ExecuteSchemaQuery apply commandTimeout through this hook, so a subclass
    /// can change how the timeout is set on its command type.
    /// </summary>
    protected internal virtual void SetCommandTimeout(DbCommand statement, int timeout)
    {
      statement.CommandTimeout = timeout;
    }

    /// <summary>
    /// Maps the metadata parameter_mode text case-insensitively: IN gives 1, OUT gives 4, INOUT or
    /// IN/OUT gives 2, and any other text gives 0. ToParameterKind later turns these modes into
    /// query parameter directions.
    /// </summary>
    protected internal virtual int GetParameterModeCode(String str)
    {
      int dir;
      if (NameUtil.EqualsIgnoreCase("IN", str))
      {
        dir = 1;
      }
      else if (NameUtil.EqualsIgnoreCase("OUT", str))
      {
        dir = 4;
      }
      else if (NameUtil.EqualsIgnoreCase("INOUT", str) || NameUtil.EqualsIgnoreCase("IN/OUT", str))
      {
        dir = 2;
      }
      else
      {
        dir = 0;
      }
      return dir;
    }

    /// <summary>
    /// When a catalogPattern is given and differs from the row's catalog, this returns null and
    /// CollectSchemas skips the row. A null pattern accepts every row.
    /// </summary>
    protected internal virtual SchemaInfo CreateSchemaInfo(DataReaderWrapper metaData, String catalogPattern)
    {
      String catalog = this.GetCatalogName(metaData);
      String schema = this.GetSchemaName(metaData);
      SchemaInfo schemaInfo;
      if (catalogPattern == null || NameUtil.AreEqual(catalogPattern, catalog))
      {
        schemaInfo = new SchemaInfo(catalog, schema, null);
      }
      else
      {
        schemaInfo = null;
      }
      return schemaInfo;
    }

    /// <summary>
    /// The catalogName and schemaName arguments are not used here; catalog and schema are read
    /// again from the row. The type label is "TABLE" or "VIEW", chosen by isTable.
    /// </summary>
    protected internal virtual TableInfo CreateTableInfo(DataReaderWrapper metaData, String catalogName, String schemaName, bool isTable)
    {
      String catalog = this.GetCatalogName(metaData);
      String schema = this.GetSchemaName(metaData);
      TableInfo table = new TableInfo(catalog, schema, metaData.GetString("table_name"), isTable ? "TABLE" : "VIEW", null, null, false, null);
      return table;
    }

    /// <summary>
    /// CollectPrimaryKeys calls this once per row and drops empty results.
    /// </summary>
    protected internal virtual String GetKeyColumnName(DataReaderWrapper metaData, String catalogName, String schemaName, String tableName)
    {
      String columnName = metaData.GetString("column_name");
      return columnName;
    }

    /// <summary>
    /// Catalog, schema and table fall back to the arguments when the row has no such column, but
    /// column_name and data_type must be present.
    /// </summary>
    protected internal virtual ColumnInfo CreateColumnInfo(DataReaderWrapper metaData, ItemList<String> primaryKeys, String catalogName, String schemaName, String tableName)
    {
      String catalog = metaData.GetOptional("table_catalog", catalogName);
      String schema = metaData.GetOptional("table_schema", schemaName);
      String table = metaData.GetOptional("table_name", tableName);
      String columnName = metaData.GetString("column_name");
      int dataType = this.GetDbTypeFromName(metaData.GetString("data_type"));
      bool isIdentity = metaData.GetInt32OrDefault("is_identity", 0) > 0;
      // Size is the first present value among datetime_precision, numeric_precision and
      // character_maximum_length, else 2000. Example: a row with no precision values and
      // character_maximum_length 50 gives size 50.
      int size = metaData.GetInt32OrDefault("datetime_precision", metaData.GetInt32OrDefault("numeric_precision", metaData.GetInt32OrDefault("character_maximum_length", 2000)));
      String searchable = this.GetSearchableValue(-99, metaData.GetString("data_type"));
      ColumnConverter properties = new ColumnConverter();
      properties.Set("isSearchable", searchable);
      // Code 3, which GetSqlTypeName renders as "boolean", always gets size 1, whatever the row
      // reported.
      if (dataType == 3)
      {
        size = 1;
      }
      int ordinal = metaData.GetInt32("ordinal_position");
      // Builds the bracketed four-part name. Example: catalog c, schema s, table t and column x
      // give [c].[s].[t].[x].
      String fullName = NameUtil.Format("[{0}].[{1}].[{2}].[{3}]", catalog, schema, table, columnName);
      // The column counts as part of the key when its exact name is in primaryKeys. is_nullable
      // text is parsed as a boolean and defaults to false.
      ColumnInfo column = new ColumnInfo(ordinal, fullName, catalog, schema, table, (string)null, columnName, (string)null, dataType, size, TypeSizes.GetDisplaySize(dataType, size), metaData.GetInt32("numeric_scale"), GetSqlTypeName(dataType), false, true, false, NameUtil.ToBoolean(metaData.GetString("is_nullable"), false), metaData.GetOptional("ISREADONLY"), primaryKeys.Contains(columnName), isIdentity, (string)null, (string)null, properties);
      return column;
    }

    protected internal virtual ProcedureInfo CreateProcedureInfo(DataReaderWrapper metaData, String catalogName, String schemaName)
    {
      String name = metaData.GetString("specific_name");
      // The catalog comes from the argument, which CollectProcedures sets from the row's
      // specific_catalog; the schema falls back to schemaName when the row has no specific_schema
      // column.
      ProcedureInfo procedure = new ProcedureInfo(catalogName, metaData.GetOptional("specific_schema", schemaName), name, metaData.GetString("routine_type"), null, null);
      return procedure;
    }

    protected internal virtual ParameterInfo2 CreateProcedureParameterInfo(DataReaderWrapper metaData, String catalogName, String schemaName, String specificName)
    {
      String procedureName = metaData.GetString("specific_name");
      String schema = metaData.GetOptional("specific_schema", schemaName);
      String parameterName = metaData.GetString("parameter_name");
      int dataType = this.GetDbTypeFromName(metaData.GetString("data_type"));
      // Uses the same size fallback chain as CreateColumnInfo, ending at 2000.
      int size = metaData.GetInt32OrDefault("datetime_precision", metaData.GetInt32OrDefault("numeric_precision", metaData.GetInt32OrDefault("character_maximum_length", 2000)));
      if (dataType == 3)
      {
        size = 1;
      }
      // The mode code from GetParameterModeCode is stored on the definition.
      // ResolveProcedureParameters later reads it to decide which parameters take caller values
      // and which direction each one gets.
      int mode = GetParameterModeCode(metaData.GetString("parameter_mode"));
      int ordinal = metaData.GetInt32("ordinal_position");
      // The parameter part carries an "@" prefix. Example: [c].[s].[p].[@x] for parameter x of
      // procedure p.
      String fullName = NameUtil.Format("[{0}].[{1}].[{2}].[@{3}]", catalogName, schema, procedureName, parameterName);
      ParameterInfo2 parameter = new ParameterInfo2(ordinal, fullName, catalogName, schema, procedureName, parameterName, mode, dataType, size, TypeSizes.GetDisplaySize(dataType, size), metaData.GetInt32("numeric_scale"), false, GetSqlTypeName(dataType), null, null);
      return parameter;
    }

    /// <summary>
    /// The default returns null, so after an INSERT UpdateLastResultSet finds no identity lookup
    /// and returns null unless a subclass overrides this.
    /// </summary>
    protected internal virtual String GetIdentityColumnSql(String identityColumn, String catalogName, String schemaName, String tableName)
    {
      String sql = null;
      return sql;
    }

    /// <summary>
    /// Picks the name in order: the parameter's own name, then the definition's name, then "p" plus
    /// index. A parameter that had no name gets the chosen name written back. The value is
    /// converted through ConvertParameterValue using the mapped DbType as the type code.
    /// </summary>
    protected internal virtual DbParameter CreateDbParameter(DbCommand statement, QueryParameter param, ParameterInfo2 definition, int index)
    {
      this.LogMessage(NameUtil.Format("Invoking createStatement. Name:{0}, Value:{1}", param.GetName(), param.GetStringValue()), InfoTraceLevel);
      DbParameter parameter = statement.CreateParameter();
      string name = param.GetName();
      if (NameUtil.IsNullOrEmpty(name) && definition != null)
      {
        name = definition.GetName();
      }
      if (NameUtil.IsNullOrEmpty(name))
      {
        name = "p" + index;
      }
      if (NameUtil.IsNullOrEmpty(param.GetName()))
      {
        param.SetName(name);
      }
      DbType dbType = dialect.MapDbType((DbType)param.GetDataType());
      object value = ConvertParameterValue(param, (int)dbType);
      // Direction 0 or 2 carries a value, with null sent as DBNull. Direction 1 or 2 sets Output
      // or InputOutput, so direction 1 gets no value.
      if (param.GetDirection() == 0 || param.GetDirection() == 2)
      {
        parameter.Value = value == null ? System.DBNull.Value : value;
      }
      if (param.GetDirection() == 1 || param.GetDirection() == 2)
      {
        parameter.Direction = param.GetDirection() == 2 ? ParameterDirection.InputOutput : ParameterDirection.Output;
      }
      // FormatParameterName lets a subclass add a driver-specific name form; the base leaves the
      // name as it is.
      parameter.ParameterName = FormatParameterName(name);
      if (definition != null)
      {
        // Size comes only from a metadata definition. The RETURN_VALUE pass in
        // FillProcedureParameters passes none, so that parameter keeps the driver's default size.
        parameter.Size = definition.GetSize();
      }
      parameter.DbType = dbType;
      // For that dialect type, DateTime parameters are switched to the OleDb Date type after
      // DbType is set.
      if (parameter.DbType == DbType.DateTime && dialect is JetOleDbProvider)
      {
        (parameter as System.Data.OleDb.OleDbParameter).OleDbType = System.Data.OleDb.OleDbType.Date;
      }
      statement.Parameters.Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Stores the connection settings. The logger is refreshed only for a non-null source, so
    /// passing null keeps the previous logger.
    /// </summary>
    public void SetConnectionInfo(IDataSource connection)
    {
      connectionInfo = connection;
      if (connectionInfo != null)
      {
        logger = connectionInfo.GetConfiguration();
      }
    }

    /// <summary>
    /// Does nothing when a connection already exists. Otherwise it resolves the settings, creates
    /// the dialect, opens the connection and prepares the rewriter and SQL options. The order
    /// matters because CreateSqlOptions reads the dialect.
    /// </summary>
    public virtual void EnsureConnection()
    {
      /* declarations */ String dbVersion;
      /* declarations */ String connectionString;
      /* declarations */ String parameterList;
      /* declarations */ String[] parameters;
      /* declarations */ DataTable table = null;
      if (connection != null)
        return;
      if (connectionInfo == null)
      {
        throw CreateDataAccessException("IDataConnection must be set.");
      }
      // A source of this type is rewritten into a ConnectionContext whose connection string comes
      // from BuildConnectionString. Its cachecommandtimeout setting becomes commandtimeout.
      if (connectionInfo is MongoConnection)
      {
        connectionInfo = CreateConnectionContext((MongoConnection)connectionInfo);
      }
      // A missing or unusable commandtimeout setting leaves 30. The provider name falls back to
      // "cacheprovider", and the connection string falls back to "cacheconnection" below.
      commandTimeout = NameUtil.ToInt32(connectionInfo.GetSetting("commandtimeout"), 30);
      dbVersion = connectionInfo.GetSetting("providername");

      if (NameUtil.IsNullOrEmpty(dbVersion))
      {
        dbVersion = connectionInfo.GetSetting("cacheprovider");
      }

      connectionString = connectionInfo.GetSetting("connectionstring");

      if (NameUtil.IsNullOrEmpty(connectionString))
      {
        connectionString = connectionInfo.GetSetting("cacheconnection");
      }
      dialect = CreateDialect(dbVersion, connectionString, null);
      //这里获取驱动的初始化参数
      parameterList = ProviderBootstrap.Settings.GetValue(ConfigKey.dataSourceParameterList);
      if (parameterList.Length > 0)
      {
        // The configured list is split on semicolons and handed to the dialect as fallback
        // providers.
        parameters = NameUtil.Split(parameterList, true, ';');
        dialect.SetFallbackProviders(parameters);
      }

      // A freshly created connection is opened only if it is Closed. If opening fails, connection
      // is reset to null so the next EnsureConnection tries again, and the driver's message is
      // wrapped in a DataAccessException.
      connection = dialect.CreateConnection2(connectionString);
      if (((System.Data.Common.DbConnection)connection).State == System.Data.ConnectionState.Closed)
      {
        try
        {
          ((System.Data.Common.DbConnection)connection).Open();
        }
        catch (Exception err)
        {
          connection = null;
          throw new DataAccessException("EnsureConnection", NameUtil.Format("Connection open failed: {0}", err.Message));
        }
      }

      // Reads DataSourceInformation only to log the product name and version. Any failure is
      // swallowed, so this logging never blocks connecting.
      try
      {
        table = ((System.Data.Common.DbConnection)connection).GetSchema("DataSourceInformation");
        if (logger != null)
        {
          logger.LogFormat(InfoTraceLevel, "", "RealDB Connected. Driver Name: '{0}', Driver Version: '{1}'", new string[] { string.Concat(table.Rows[0]["DataSourceProductName"]), string.Concat(table.Rows[0]["DataSourceProductVersion"]) });
        }
      }
      catch
      {
      }
      // After connecting, autoCommit is on. CloseConnection therefore commits a pending
      // transaction, and ExecuteQuery may run follow-up selects.
      autoCommit = true;
      queryRewriter = CreateResultFactory();
      sqlOptions = CreateSqlOptions();
      return;
    }

    /// <summary>
    /// Settles a pending transaction first: it commits when autoCommit is on and rolls back
    /// otherwise, then clears the field.
    /// </summary>
    public void CloseConnection()
    {
      if (transaction != null)
      {
        if (autoCommit)
        {
          transaction.Commit();
        }
        else
        {
          transaction.Rollback();
        }
        transaction = null;
      }
      try
      {
        if ((connection != null) && (((System.Data.Common.DbConnection)connection).State != System.Data.ConnectionState.Closed))
        {
          ((System.Data.Common.DbConnection)connection).Close();
        }
      }
      finally
      {
        // The finally block clears connection even if Close throws, so a later EnsureConnection
        // reconnects instead of reusing a broken object.
        connection = null;
      }
    }

    /// <summary>
    /// Needs an open connection. Through reflection it calls a public TestConnection method on the
    /// connection's runtime type, if that type has one.
    /// </summary>
    public void TestConnection()
    {
      Exception error = null;
      try
      {
        EnsureOpen();
        LogMessage("Invoking testConnection", InfoTraceLevel);
        MethodInfo method = connection.GetType().GetMethod("TestConnection");
        if (method != null)
        {
          method.Invoke(connection, new object[0]);
        }
        LogMessage("Success testConnection. ", InfoTraceLevel);
      }
      catch (Exception err)
      {
        // A TargetInvocationException from the reflected call is unwrapped so the driver's own
        // error text is reported.
        if (err is TargetInvocationException)
        {
          error = err.InnerException;
        }
        else
        {
          error = err;
        }
      }
      finally
      {
        // Any captured error is logged and rethrown from the finally block as a
        // ConnectionTestException.
        if (error != null)
        {
          LogMessage("Error testConnection. ERROR:" + NameUtil.GetMessage(error), InfoTraceLevel);
          throw new ConnectionTestException("Test Connection: " + NameUtil.GetMessage(error));
        }
      }
    }

    /// <summary>
    /// The base has no reserved-word list and returns null.
    /// </summary>
    public virtual String[] GetReservedWords()
    {
      String[] strArray = null;
      return strArray;
    }

    /// <summary>
    /// The base returns null instead of querying schemas.
    /// </summary>
    public virtual SchemaInfo[] GetSchemas(String catalogName)
    {
      SchemaInfo[] schemaArray = null;
      return schemaArray;
    }

    /// <summary>
    /// Delegates to GetTablesFromSchema with isTable true, which restricts the Tables collection to
    /// base tables.
    /// </summary>
    public TableInfo[] GetTables(String catalogName, String schemaName, String objType)
    {
      /* declarations */ TableInfo[] tables;
      EnsureOpen();
      LogMessage(NameUtil.Format("Invoking getTables({0}, {1})", catalogName, schemaName), InfoTraceLevel);
      tables = GetTablesFromSchema(catalogName, schemaName, true);
      return tables;
    }

    /// <summary>
    /// Same path as GetTables with isTable false, so only the "VIEW" table type is requested.
    /// </summary>
    public TableInfo[] GetViews(String catalogName, String schemaName, String viewName)
    {
      /* declarations */ TableInfo[] views;
      EnsureOpen();
      LogMessage(NameUtil.Format("Invoking getViews({0}, {1})", catalogName, schemaName), InfoTraceLevel);
      views = GetTablesFromSchema(catalogName, schemaName, false);
      return views;
    }

    /// <summary>
    /// Primary keys are fetched first so CreateColumnInfo can flag key columns. The base
    /// GetColumnNameList returns an empty list, so no column is flagged unless it is overridden.
    /// Null entries in the restriction array leave that level unfiltered.
    /// </summary>
    public virtual ColumnInfo[] GetColumns(String catalogName, String schemaName, String tableName)
    {
      /* declarations */ ItemList<String> primaryKeys;
      /* declarations */ DataReaderWrapper table;
      /* declarations */ ColumnInfo[] columns;
      EnsureOpen();
      LogMessage(NameUtil.Format("Invoking getColumns({0}, {1}, {2})", catalogName, schemaName, tableName), InfoTraceLevel);
      primaryKeys = GetColumnNameList(catalogName, schemaName, tableName);
      table = new DataReaderWrapper(((System.Data.Common.DbConnection)connection).GetSchema("Columns", new string[] { catalogName, schemaName, tableName }));
      columns = this.CollectColumns(table, primaryKeys, catalogName, schemaName, tableName);
      return columns;
    }

    /// <summary>
    /// Always throws in the base; a provider that supports indexes must override it.
    /// </summary>
    public virtual IndexInfo[] GetIndexes(String catalogName, String schemaName, String tableName)
    {
      throw new CommandException("Get_indexes is not supported.");
    }

    /// <summary>
    /// Restricts the Procedures schema collection by catalog and schema.
    /// </summary>
    public virtual ProcedureInfo[] GetProcedures(String catalogName, String schemaName, String objectName)
    {
      /* declarations */ DataReaderWrapper table;
      /* declarations */ ProcedureInfo[] procedures;
      EnsureOpen();
      LogMessage(NameUtil.Format("Invoking getProcedures({0}, {1})", catalogName, schemaName), InfoTraceLevel);
      table = new DataReaderWrapper(((System.Data.Common.DbConnection)connection).GetSchema("Procedures", new string[] { catalogName, schemaName }));
      procedures = CollectProcedures(table, catalogName, schemaName);
      return procedures;
    }

    /// <summary>
    /// Restricts ProcedureParameters by catalog, schema and specific procedure name.
    /// ResolveProcedureParameters relies on this to reshape call parameters.
    /// </summary>
    public virtual ParameterInfo2[] GetProcedureParameters(String catalogName, String schemaName, String specificName)
    {
      /* declarations */ DataReaderWrapper table;
      /* declarations */ ParameterInfo2[] parameters;
      EnsureOpen();
      LogMessage(NameUtil.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalogName, schemaName, specificName), InfoTraceLevel);
      table = new DataReaderWrapper(((System.Data.Common.DbConnection)connection).GetSchema("ProcedureParameters", new string[] { catalogName, schemaName, specificName }));
      parameters = CollectProcedureParameters(table, catalogName, schemaName, specificName);
      return parameters;
    }

    /// <summary>
    /// Rejects empty statement text. With QueryPassthrough on, the text is sent unchanged and
    /// parameters are not reshaped. Otherwise ResolveSqlText rebuilds the SQL, and for procedure
    /// requests (kind 4) the parameters are matched to the procedure's metadata.
    /// </summary>
    public virtual IRecordCursor ExecuteQuery(CommandRequest query, QueryParameters parameters, int behavior)
    {
      EnsureOpen();
      /* declarations */ string sql = null;
      if (NameUtil.IsNullOrEmpty(query.GetStatement().GetText()))
      {
        throw ErrorMessages.CreateException(ProviderName(), "The query string is empty.");
      }
      if (NameUtil.ToBoolean(connectionInfo.GetSetting(PropertyNames.QueryPassthrough), false))
      {
        sql = query.GetStatement().GetText();
      }
      else
      {
        sql = ResolveSqlText(query);

        if (query.GetKind() == 4)
        {
          parameters = ResolveProcedureParameters(sql, parameters);
        }
      }
      // The command joins the open transaction, if any, and gets the configured timeout before
      // parameters are bound.
      currentCommand = connection.CreateCommand();
      currentCommand.CommandText = sql;
      if (query.GetKind() == 4)
      {
        currentCommand.CommandType = System.Data.CommandType.StoredProcedure;
      }

      if (transaction != null)
      {
        currentCommand.Transaction = transaction;
      }

      SetCommandTimeout(currentCommand, commandTimeout);

      // Procedure requests and statements that are procedure calls bind through
      // FillProcedureParameters, which uses metadata definitions. Everything else binds through
      // FillQueryParameters.
      if ((parameters != null) && (parameters.Count() > 0))
      {
        if ((query.GetKind() == 4) || query.GetStatement().IsProcedureCall())
        {
          FillProcedureParameters(currentCommand, query, parameters);
        }
        else
        {
          FillQueryParameters(currentCommand, parameters);
        }
      }

      // For procedures the prepared command is wrapped in a CommandParameterReader together with
      // the parameters; it is not executed in this method.
      if ((query.GetKind() == 4) || query.GetStatement().IsProcedureCall())
      {
        return new CommandParameterReader(currentCommand, parameters, this);
      }
      else
      {
        // A statement with no SELECT part, or one of the listed data- or schema-changing kinds,
        // runs through ExecuteNonQuery instead of a reader.
        bool isNonQuery = (query.GetStatement().GetSelect() == null) || (query.GetStatement().GetKind() == SqlTypeCode.Insert) || (query.GetStatement().GetKind() == SqlTypeCode.Update) || (query.GetStatement().GetKind() == SqlTypeCode.Delete) || (query.GetStatement().GetKind() == SqlTypeCode.Create) || (query.GetStatement().GetKind() == SqlTypeCode.Drop) || (query.GetStatement().GetKind() == SqlTypeCode.Alter) || (query.GetStatement().GetKind() == SqlTypeCode.Upsert) || (query.GetStatement().GetKind() == SqlTypeCode.Cache) || (query.GetStatement().GetKind() == SqlTypeCode.Replicate) || (query.GetStatement().GetKind() == SqlTypeCode.Truncate);

        if (isNonQuery)
        {
          int num2 = 0;
          try
          {
            // A failure is logged at error level together with the SQL, then rethrown.
            num2 = currentCommand.ExecuteNonQuery();
          }
          catch (Exception err)
          {
            this.LogMessage(NameUtil.Format("Failed to execute {0}, {1}.", sql, NameUtil.GetMessage(err)), ErrorTraceLevel);
            throw err;
          }

          /* declarations */ IRecordCursor result = null;
          // The follow-up select runs only when the statement has a SELECT part, autoCommit is on
          // and no transaction is open. Otherwise the result is an EmptyResultSet carrying the
          // affected-row count.
          if ((query.GetStatement().GetSelect() != null) && (autoCommit && (transaction == null)))
          {
            result = UpdateLastResultSet(query, parameters);
          }
          this.LogMessage(NameUtil.Format("Succeed to execute {0}, RowsAffected: {1}.", sql, num2 + ""), InfoTraceLevel);
          return (IRecordCursor)((result == null) ? new EmptyResultSet(num2) : result);
        }
        else
        {
          /* declarations */ DbDataReader reader = currentCommand.ExecuteReader((CommandBehavior)behavior);

          // A null reader becomes an EmptyResultSet with -1 rows instead of a cursor.
          if (reader == null)
          {
            return new EmptyResultSet(-1);
          }

          this.LogMessage(NameUtil.Format("Succeed to execute {0}.", sql), InfoTraceLevel);
          // The cursor keeps the reader, the statement's SELECT part and this provider.
          return new ResultSetCursor(reader, query.GetStatement().GetSelect(), -1, this);
        }
      }
    }

    /// <summary>
    /// The base prepares nothing and returns null.
    /// </summary>
    public IRecordCursor PrepareQuery(CommandRequest query)
    {
      IRecordCursor cursor = null;
      return cursor;
    }

    /// <summary>
    /// Delegates to a schema provider that is created on the first call and reused.
    /// </summary>
    public virtual BatchTotals GenerateMergeStatement(IRecordCursor queryResult, TableRef from, BatchOptions tableInfo)
    {
      if (schemaProvider == null)
      {
        schemaProvider = CreateSchemaProvider();
      }
      return schemaProvider.GenerateMergeStatement(queryResult, from, tableInfo);
    }

    /// <summary>
    /// Returns true only when autoCommit is on and no explicit transaction is open, the same test
    /// ExecuteQuery uses before running a follow-up select.
    /// </summary>
    public bool IsTransactionActive()
    {
      return (autoCommit && (transaction == null));
    }

    /// <summary>
    /// The flag decides whether CloseConnection commits or rolls back a pending transaction, and
    /// whether ExecuteQuery runs follow-up selects.
    /// </summary>
    public void SetAutoCommit(bool autocommit)
    {
      EnsureOpen();
      autoCommit = autocommit;
    }

    /// <summary>
    /// Uses the stored isolationLevel, which stays -1 until SetIsolationLevel is called. The new
    /// transaction is attached to later commands by ExecuteQuery and ExecuteSchemaQuery.
    /// </summary>
    public void BeginTransaction()
    {
      EnsureOpen();
      LogMessage("Invoking beginTransaction. SQL: ", InfoTraceLevel);
      transaction = ((System.Data.Common.DbConnection)connection).BeginTransaction((IsolationLevel)isolationLevel);
      return;
    }

    /// <summary>
    /// Does nothing when no transaction is open. Clearing the field afterwards keeps
    /// CloseConnection from committing it a second time.
    /// </summary>
    public void CommitTransaction()
    {
      EnsureOpen();
      LogMessage("Invoking commitTransaction. ", InfoTraceLevel);
      if (transaction != null)
      {
        transaction.Commit();
        transaction = null;
      }
      return;
    }

    /// <summary>
    /// Like CommitTransaction, this does nothing without an open transaction, and it clears the
    /// field after the rollback.
    /// </summary>
    public void RollbackTransaction()
    {
      EnsureOpen();
      LogMessage("Invoking rollbackTransaction. ", InfoTraceLevel);

      if (transaction != null)
      {
        transaction.Rollback();
        transaction = null;
      }

    }

    /// <summary>
    /// Reports the live transaction's level when one is open, else the stored value, which may be
    /// -1.
    /// </summary>
    public int GetIsolationLevel()
    {
      EnsureOpen();
      return (transaction != null ? (int)transaction.IsolationLevel : isolationLevel);
    }

    /// <summary>
    /// Affects only transactions begun after this call, not one already open.
    /// </summary>
    public void SetIsolationLevel(int level)
    {
      EnsureOpen();
      isolationLevel = level;
    }

    public void ClearState()
    {
      return;
    }

    /// <summary>
    /// Created on first use with no parent or source and cached in options.
    /// </summary>
    public virtual ProviderOptions2 GetOptions()
    {
      if (options == null)
      {
        OptionsSource rootBuilder = new OptionsSource();
        options = new ProviderOptions2(rootBuilder);
        options.Parent = null;
        options.Source = null;
      }
      return options;
    }

    /// <summary>
    /// The base keeps no listener, so the argument is dropped.
    /// </summary>
    public void SetListener(IMetaDataListener pre)
    {
      return;
    }

    public IMetaDataListener GetListener()
    {
      IMetaDataListener nothing = null;
      return nothing;
    }

    public Database GetParentSource()
    {
      Database driver = null;
      return driver;
    }
    #endregion Overriding Methods

    #region  Utility Methods

    /// <summary>
    /// The public metadata, query and transaction methods call this first; it throws when
    /// EnsureConnection has not set a connection.
    /// </summary>
    public void EnsureOpen()
    {
      if (connection == null)
      {
        throw ErrorMessages.CreateException(ProviderName(), "The '{0}' connection is not opened", ProviderName());
      }
      return;
    }

    /// <summary>
    /// The base returns an empty list, so GetColumns marks no primary keys. A subclass can fill it,
    /// for example through CollectPrimaryKeys.
    /// </summary>
    public virtual ItemList<String> GetColumnNameList(String catalogName, String schemaName, String tableName)
    {
      /* declarations */ ItemList<String> primaryKeys = new ItemList<String>();
      return primaryKeys;
    }

    public DbConnection GetConnection()
    {
      return connection;
    }

    public DataProvider2 GetDialect()
    {
      return dialect;
    }

    /// <summary>
    /// Merge and temp-table support are off in the base; these members throw with the provider name
    /// in the message.
    /// </summary>
    public virtual void MergeTable(TableRef from, TableRef targetTable)
    {
      throw new CommandException(ErrorMessages.Format("The merge operation is not supported in {0} data base.", ProviderName()));
    }

    public virtual TableRef CreateTempTable(TableRef from, TableRef targetTable, bool forUpsert)
    {
      throw new CommandException(ErrorMessages.Format("The create temp table operation is not supported in {0} data base.", ProviderName()));
    }

    public virtual DbCommand PrepareUpsertCommand(TableRef targetTable, ColumnInfo[] columns, out DataTable schema)
    {
      throw new CommandException(ErrorMessages.Format("'{0}' operation is not supported in '{1}' database.", "Prepare Upsert Statement", ProviderName()));
    }

    public virtual void SetUpsertParameters(DataTable schema, ColumnInfo[] columns, Object[] data)
    {
      throw new CommandException(ErrorMessages.Format("'{0}' operation is not supported in '{1}' database.", "Set Upsert Statement Parameters", ProviderName()));
    }

    /// <summary>
    /// Rewrites the select through queryRewriter, then formats it with a clone of sqlOptions that
    /// forces quoted and qualified identifiers. Cloning leaves the shared options unchanged. The
    /// built text is parsed again and passed to the dialect for its final form.
    /// </summary>
    public virtual String BuildQueryString(CacheScope select)
    {
      CommandText dbSelect = new CommandText(select);
      if (queryRewriter != null)
      {
        queryRewriter.RewriteStatement(dbSelect);
      }

      SqlDialect2 builder = SqlDialect2.CreateDefault();

      SqlDialect formater = sqlOptions.Clone();

      formater.SetQuoteIdentifiers(true);
      formater.SetQualifyNames(true);

      builder.ApplyProfile(formater);
      builder.ApplyTableReference(dbSelect.GetSelect());
      String strQuery = builder.GetStatement();
      String strSql = dialect.FormatStatement(CommandText.Parse(strQuery));
      return strSql;
    }

    #endregion Utility Methods

    #region  Other Methods

    /// <summary>
    /// Runs the SQL inside the current transaction with the configured timeout and returns a
    /// wrapper over the open reader. This method does not call EnsureOpen; the Collect* methods
    /// close the reader once they have read it.
    /// </summary>
    protected internal DataReaderWrapper ExecuteSchemaQuery(String sql, QueryParameters param)
    {
      System.Data.Common.DbCommand statement = connection.CreateCommand();
      statement.CommandText = sql;

      if (transaction != null)
      {
        statement.Transaction = transaction;
      }

      SetCommandTimeout(statement, commandTimeout);
      FillQueryParameters(statement, param);

      System.Data.Common.DbDataReader reader = statement.ExecuteReader();
      DataReaderWrapper metaData = new DataReaderWrapper(reader);
      return metaData;
    }

    protected internal virtual TableInfo[] GetTablesFromSchema(String catalogName, String schemaName, bool isTable)
    {
      // The four restrictions are catalog, schema, any name (null) and the table type "BASE TABLE"
      // or "VIEW".
      DataReaderWrapper table = new DataReaderWrapper(((DbConnection)connection).GetSchema("Tables", new string[] { catalogName, schemaName, null, isTable ? "BASE TABLE" : "VIEW" }));
      TableInfo[] tables = CollectTables(table, catalogName, schemaName, isTable);
      return tables;
    }

    /// <summary>
    /// The base returns the raw reader value and ignores typeKind; subclasses can convert per type.
    /// </summary>
    protected internal virtual Object GetColumnValue(IDataReader reader, int columnIndex, int typeKind)
    {
      object value = reader.GetValue(columnIndex);
      object valueEx = value;
      return valueEx;
    }

    /// <summary>
    /// Starts from the dialect's options and sets the lower- and upper-case identifier flags from
    /// connection settings, both defaulting to false. It needs both dialect and connectionInfo to
    /// be set.
    /// </summary>
    protected internal virtual SqlDialect CreateSqlOptions()
    {
      SqlDialect formater = dialect.GetDialect();
      formater.SetStoresLowerCase(NameUtil.ToBoolean(GetConnectionOption("StoresLowerCaseIdentifiers"), false));
      formater.SetStoresUpperCase(NameUtil.ToBoolean(GetConnectionOption("StoresUpperCaseIdentifiers"), false));
      SqlDialect formatterEx = formater;
      return formatterEx;
    }

    protected internal virtual string FormatParameterName(String paramName)
    {
      return paramName;
    }

    /// <summary>
    /// Procedure requests (kind 4) have their name parsed and rebuilt as a quoted name through
    /// BuildSqlFromName. Parsed statements with a SELECT go through BuildQueryString, and all other
    /// statements keep their text.
    /// </summary>
    protected internal String ResolveSqlText(CommandRequest query)
    {
      String strSql = null;
      CommandText dbSelect = query.GetStatement();
      LogMessage("Invoking resolveSQLText. SQL: " + dbSelect.GetText(), InfoTraceLevel);
      if (query.GetKind() == 4)
      {
        if (NameUtil.IsNullOrEmpty(strSql))
        {
          strSql = dbSelect.GetText();
        }

        /* declarations */ String[] names = IdentifierParser.ParseName(new IdentifierInput(strSql));
        /* declarations */ TableRef objName;
        // Three parts map to catalog, schema and name; two parts to schema and name; any other
        // count uses only the first part. Example: "s.p" gives TableRef(null, "s", "p", "p").
        if (names.Length == 3)
        {
          objName = new TableRef(names[0], names[1], names[2]);
        }
        else if (names.Length == 2)
        {
          objName = new TableRef(null, names[0], names[1], names[1]);
        }
        else
        {
          objName = new TableRef(null, null, names[0], names[0]);
        }
        strSql = this.BuildSqlFromName(objName);
      }
      else if (dbSelect.GetParsedQuery() != null)
      {
        if (dbSelect.GetSelect() != null)
        {
          strSql = this.BuildQueryString(dbSelect.GetSelect());
        }
        else
        {
          strSql = dbSelect.GetText();
        }
      }
      else
      {
        strSql = dbSelect.GetText();
      }
      this.LogMessage("Success build query string. SQL:" + strSql, InfoTraceLevel);
      /* declarations */ String strSqlEx = strSql;
      return strSqlEx;
    }

    /// <summary>
    /// Returns null when no connection settings have been set.
    /// </summary>
    protected internal String GetConnectionOption(String propName)
    {
      string text1 = connectionInfo != null ? connectionInfo.GetSetting(propName) : null;
      return text1;
    }

    /// <summary>
    /// Collects distinct, non-empty catalog names in first-seen order and closes the reader
    /// afterwards. A null reader gives an empty array.
    /// </summary>
    protected internal String[] CollectCatalogs(DataReaderWrapper metaData)
    {
      ItemList<String> catalogList = new ItemList<String>();
      if (metaData != null)
      {
        /* declarations */ String catalogName;
        while (metaData.Read())
        {
          catalogName = this.GetCatalogName(metaData);
          if (!(NameUtil.IsNullOrEmpty(catalogName) || catalogList.Contains(catalogName)))
          {
            this.LogMessage(NameUtil.Format("CatalogInfo Catalog:{0}", catalogName), InfoTraceLevel);
            catalogList.Add(catalogName);
          }
        }
        metaData.Close();
      }
      this.LogMessage("Success getCatalogs. CatalogCount:" + catalogList.GetCount(), InfoTraceLevel);
      /* declarations */ String[] catalogListEx = catalogList.ToArray(typeof(String));
      return catalogListEx;
    }

    /// <summary>
    /// Keeps one SchemaInfo per catalog and schema pair, skipping rows that CreateSchemaInfo
    /// rejects with null. The duplicate check scans the list, so cost grows with the square of the
    /// row count.
    /// </summary>
    protected internal SchemaInfo[] CollectSchemas(DataReaderWrapper metaData, String strPattern2)
    {
      ItemList<SchemaInfo> schemaList = new ItemList<SchemaInfo>();
      if (metaData != null)
      {
        /* declarations */ SchemaInfo schemaInfo;
        while (metaData.Read())
        {
          schemaInfo = CreateSchemaInfo(metaData, strPattern2);
          if (schemaInfo != null)
          {
            /* declarations */ bool bExsit = false;
            for (int j = 0; j < schemaList.GetCount(); j++)
            {
              /* declarations */ SchemaInfo s = schemaList.Get(j);
              if (NameUtil.AreEqual(schemaInfo.GetCatalog(), s.GetCatalog()) && NameUtil.AreEqual(schemaInfo.GetSchema(), s.GetSchema()))
              {
                this.LogMessage(NameUtil.Format("SchemaInfo Catalog:{0}, Schema:{1}", schemaInfo.GetCatalog(), schemaInfo.GetSchema()), InfoTraceLevel);
                bExsit = true;
              }
            }
            if (!bExsit)
            {
              schemaList.Add(schemaInfo);
            }
          }
        }
        metaData.Close();
      }
      this.LogMessage("Success getSchemas. SchemaCount:" + schemaList.GetCount(), InfoTraceLevel);
      /* declarations */ SchemaInfo[] schemaListEx = schemaList.ToArray(typeof(SchemaInfo));
      return schemaListEx;
    }

    /// <summary>
    /// Reads each row's catalog and schema through the overridable getters and adds every non-null
    /// TableInfo. The reader is closed when the loop ends.
    /// </summary>
    protected internal TableInfo[] CollectTables(DataReaderWrapper metaData, String catalogName, String schemaName, bool isTable)
    {
      this.LogMessage(NameUtil.Format("Invoking getTables({0}, {1}, {2})", catalogName, schemaName, isTable + ""), InfoTraceLevel);
      ItemList<TableInfo> tableList = new ItemList<TableInfo>();
      if (metaData != null)
      {
        /* declarations */ String catalog;
        /* declarations */ String schema;
        /* declarations */ TableInfo newVar;
        while (metaData.Read())
        {
          catalog = this.GetCatalogName(metaData);
          schema = this.GetSchemaName(metaData);
          newVar = CreateTableInfo(metaData, catalog, schema, isTable);
          if (newVar != null)
          {
            string dbVersion = "TableInfo Catalog:{0}, Schema:{1}, Name:{2}";
            this.LogMessage(NameUtil.Format(dbVersion, newVar.GetCatalog(), newVar.GetSchema(), newVar.GetName()), InfoTraceLevel);
            tableList.Add(newVar);
          }
        }
        metaData.Close();
      }
      this.LogMessage("Success getTables. tableCount:" + tableList.GetCount(), InfoTraceLevel);
      /* declarations */ TableInfo[] tableListEx = tableList.ToArray(typeof(TableInfo));
      return tableListEx;
    }

    /// <summary>
    /// Catalog and schema come from each row, but the caller's tableName is passed on, and
    /// CreateColumnInfo uses it when the row has no table_name column.
    /// </summary>
    protected internal ColumnInfo[] CollectColumns(DataReaderWrapper metaData, ItemList<String> primaryKeys, String catalogName, String schemaName, String tableName)
    {
      ItemList<ColumnInfo> columnList = new ItemList<ColumnInfo>();
      if (metaData != null)
      {
        /* declarations */ String catalog;
        /* declarations */ String schema;
        /* declarations */ ColumnInfo newVar;
        while (metaData.Read())
        {
          catalog = this.GetCatalogName(metaData);
          schema = this.GetSchemaName(metaData);
          newVar = CreateColumnInfo(metaData, primaryKeys, catalog, schema, tableName);
          if (newVar != null)
          {
            string dbVersion = "ColumnInfo Name:{0}, Type:{1}, TypeCode:{2}";
            this.LogMessage(NameUtil.Format(dbVersion, newVar.GetName(), newVar.GetTypeName(), newVar.GetDataType() + ""), InfoTraceLevel);
            columnList.Add(newVar);
          }
        }
        metaData.Close();
      }
      this.LogMessage("Success getColumns. columnCount:" + columnList.GetCount(), InfoTraceLevel);
      /* declarations */ ColumnInfo[] columnListEx = columnList.ToArray(typeof(ColumnInfo));
      return columnListEx;
    }

    /// <summary>
    /// The catalogName argument is replaced on every row by that row's specific_catalog, so the
    /// passed value only reaches the log lines.
    /// </summary>
    protected internal ProcedureInfo[] CollectProcedures(DataReaderWrapper metaData, String catalogName, String schemaName)
    {
      ItemList<ProcedureInfo> procedureList = new ItemList<ProcedureInfo>();
      if (metaData != null)
      {
        while (metaData.Read())
        {
          catalogName = this.GetSpecificCatalogName(metaData);
          /* declarations */ ProcedureInfo newVar = CreateProcedureInfo(metaData, catalogName, schemaName);
          if (newVar != null)
          {
            string dbVersion = "SpInfo Catalog:{0}, Schema:{1}, Name:{2}";
            this.LogMessage(NameUtil.Format(dbVersion, newVar.GetCatalog(), newVar.GetSchema(), newVar.GetName()), InfoTraceLevel);
            procedureList.Add(newVar);
          }
        }
        metaData.Close();
      }
      this.LogMessage("Success getProcedures. Count:" + procedureList.GetCount(), InfoTraceLevel);
      /* declarations */ ProcedureInfo[] procedureListEx = procedureList.ToArray(typeof(ProcedureInfo));
      return procedureListEx;
    }

    /// <summary>
    /// Like CollectProcedures, this takes the catalog from each row. specificName is passed to
    /// CreateProcedureParameterInfo, whose base version takes the procedure name from the row
    /// instead.
    /// </summary>
    protected internal ParameterInfo2[] CollectProcedureParameters(DataReaderWrapper metaData, String catalogName, String schemaName, String specificName)
    {
      ItemList<ParameterInfo2> paramList = new ItemList<ParameterInfo2>();
      if (metaData != null)
      {
        while (metaData.Read())
        {
          catalogName = this.GetSpecificCatalogName(metaData);
          /* declarations */ ParameterInfo2 newVar = CreateProcedureParameterInfo(metaData, catalogName, schemaName, specificName);
          if (newVar != null)
          {
            string dbVersion = "SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}";
            this.LogMessage(NameUtil.Format(dbVersion, newVar.GetProcedureName(), newVar.GetName(), newVar.GetTypeName(), newVar.GetDataType() + ""), InfoTraceLevel);
            paramList.Add(newVar);
          }
        }
        metaData.Close();
      }
      this.LogMessage("Success getProcedureParameters. Count:" + paramList.GetCount(), InfoTraceLevel);
      /* declarations */ ParameterInfo2[] paramListEx = paramList.ToArray(typeof(ParameterInfo2));
      return paramListEx;
    }

    /// <summary>
    /// Adds every non-empty key column name in reader order and closes the reader. A null reader
    /// gives an empty list.
    /// </summary>
    protected internal ItemList<String> CollectPrimaryKeys(DataReaderWrapper metaData, String catalogName, String schemaName, String tableName)
    {
      ItemList<String> primaryKeys = new ItemList<String>();
      if (metaData != null)
      {
        /* declarations */ String primaryKey;
        while (metaData.Read())
        {
          primaryKey = this.GetKeyColumnName(metaData, catalogName, schemaName, tableName);
          if (!NameUtil.IsNullOrEmpty(primaryKey))
          {
            this.LogMessage("PrimaryKey: " + primaryKey, InfoTraceLevel);
            primaryKeys.Add(primaryKey);
          }
        }
        metaData.Close();
      }
      this.LogMessage("Success getPrimaryKeys. Count:" + primaryKeys.GetCount(), InfoTraceLevel);
      /* declarations */ ItemList<String> primaryKeysEx = primaryKeys;
      return primaryKeysEx;
    }

    /// <summary>
    /// Gives the same mapping as GetParameterModeCode (IN 1, OUT 4, INOUT or IN/OUT 2, else 0), but
    /// subclasses cannot override it.
    /// </summary>
    protected internal int GetParameterDirection(String str)
    {
      int dir;
      if (NameUtil.EqualsIgnoreCase("IN", str))
      {
        dir = 1;
      }
      else if (NameUtil.EqualsIgnoreCase("OUT", str))
      {
        dir = 4;
      }
      else if (NameUtil.EqualsIgnoreCase("INOUT", str) || NameUtil.EqualsIgnoreCase("IN/OUT", str))
      {
        dir = 2;
      }
      else
      {
        dir = 0;
      }
      return dir;
    }

    /// <summary>
    /// Returns false when the dialect builds no merge SQL. Otherwise it compares the server's
    /// major.minor version with the version from dialect.GetExtraClause. Example: server "12.5.1"
    /// against "12.4" has equal majors and 5 ≥ 4, so true; "11.9" against "12.0" is false.
    /// </summary>
    protected internal bool IsServerVersionSupported()
    {
      /* declarations */ string mergeSql = dialect.BuildMergeStatement("dummy", "dummy", new ItemList<string>(), new int[0]);
      if (NameUtil.IsNullOrEmpty(mergeSql))
      {
        return false;
      }
      else
      {
        try
        {
          /* declarations */ String driverVersion = dialect.GetExtraClause();
          if (driverVersion == null)
          {
            return false;
          }
          /* declarations */ String serverVersion = null;
          serverVersion = ((DbConnection)connection).ServerVersion;
          /* declarations */ string[] versions1 = NameUtil.Split(serverVersion, true, ".");
          /* declarations */ string[] versions2 = NameUtil.Split(driverVersion, true, ".");
          /* declarations */ int v1_1 = NameUtil.ParseInt(versions1[0]);
          /* declarations */ int v2_1 = NameUtil.ParseInt(versions2[0]);
          if (v1_1 > v2_1)
          {
            return true;
          }
          else if (v1_1 == v2_1)
          {
            if (NameUtil.ParseInt(versions1[1]) >= NameUtil.ParseInt(versions2[1]))
            {
              return true;
            }
          }
          return false;
        }
        catch (Exception)
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Uses the shared sqlOptions directly, without cloning, to quote and join the name parts.
    /// </summary>
    protected internal string BuildSqlFromName(TableRef tableName)
    {
      /* declarations */ SqlDialect2 builder = SqlDialect2.CreateDefault();
      builder.ApplyProfile(sqlOptions);
      /* declarations */ string text1 = builder.BuildTableName(tableName);
      return text1;
    }

    protected internal string QuoteIdentifier(string name)
    {
      return sqlOptions.QuoteIdentifier(name);
    }

    #endregion Other Methods

    /// <summary>
    /// Created on demand by GetOptions.
    /// </summary>
    protected internal ProviderOptions2 options = null;
    /// <summary>
    /// Set by SetConnectionInfo, or replaced in EnsureConnection by a ConnectionContext built from
    /// it.
    /// </summary>
    protected internal IDataSource connectionInfo = null;
    /// <summary>
    /// Stays false until EnsureConnection succeeds; SetAutoCommit changes it after that.
    /// </summary>
    private bool autoCommit = false;
    /// <summary>
    /// Replaced in EnsureConnection by the commandtimeout setting.
    /// </summary>
    private int commandTimeout = 30;
    private NameNormalizingRewriter queryRewriter = null;
    /// <summary>
    /// -1 until SetIsolationLevel is called; GetIsolationLevel returns it when no transaction is
    /// open.
    /// </summary>
    private int isolationLevel = -1;
    private System.Data.Common.DbTransaction transaction = null;
    /// <summary>
    /// Formatting options from CreateSqlOptions. BuildQueryString and UpdateLastResultSet clone
    /// them before changing flags.
    /// </summary>
    protected internal SqlDialect sqlOptions = null;
    protected internal DataProvider2 dialect = null;
    /// <summary>
    /// Null until EnsureConnection opens it and again after CloseConnection; EnsureOpen checks it.
    /// </summary>
    public DbConnection connection = null;

    /// <summary>
    /// Hook for GenerateMergeStatement; the factory receives this provider and its logger.
    /// </summary>
    protected internal virtual ISchemaProvider CreateSchemaProvider()
    {
      ISchemaProvider provider = new SchemaProviderFactory(this, logger);
      return provider;
    }

    #region  Other APIs
    /// <summary>
    /// When the command type has a public BindByName property, it is set to true. Parameters
    /// without a name are called "p" plus their 1-based position. Only direction 0 gets a value
    /// here, and null is sent as DBNull.
    /// </summary>
    private void FillQueryParameters(DbCommand statement, QueryParameters param)
    {
      if (param != null && param.Count() > 0)
      {
        PropertyInfo bindByName = statement.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
        if (bindByName != null)
        {
          bindByName.SetValue(statement, true, new object[0]);
        }
        int count = 0;
        for (int i = 0; i < param.Count(); i++)
        {
          QueryParameter item = param.Get(i);
          count++;
          string dbVersion = "Invoking fillQueryParams. Name:{0}, Value:{1}";
          this.LogMessage(NameUtil.Format(dbVersion, item.GetName(), item.GetStringValue()), SchemaProviderBase.InfoTraceLevel);
          System.Data.Common.DbParameter parameter = statement.CreateParameter();
          DbType dbType = dialect.MapDbType((DbType)item.GetDataType());
          // The value is converted with the parameter's own type code, while DbType is set from
          // the dialect's mapping of that code.
          object value = ConvertParameterValue(item, item.GetDataType());
          if (item.GetDirection() == 0)
          {
            parameter.Value = value == null ? System.DBNull.Value : value;
          }
          string name = item.GetName();
          if (NameUtil.IsNullOrEmpty(name))
          {
            name = "p" + count;
          }
          parameter.ParameterName = FormatParameterName(name);
          parameter.DbType = dbType;
          if (parameter.DbType == DbType.DateTime && dialect is JetOleDbProvider)
          {
            (parameter as System.Data.OleDb.OleDbParameter).OleDbType = System.Data.OleDb.OleDbType.Date;
          }
          statement.Parameters.Add(parameter);
        }
      }
    }

    /// <summary>
    /// Binds in two passes. First, RETURN_VALUE parameters with direction 1 are added as
    /// ReturnValue, so they come first in the collection. Then every other parameter is added with
    /// the definition at the same index. outIndex runs across both passes, so fallback names
    /// continue in sequence.
    /// </summary>
    private void FillProcedureParameters(DbCommand statement, CommandRequest query, QueryParameters param)
    {
      if (param != null && param.Count() > 0)
      {
        PropertyInfo bindByName = statement.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
        if (bindByName != null)
        {
          bindByName.SetValue(statement, true, new object[0]);
        }
        /* declarations */ int outIndex = 0;

        /* declarations */ ParameterInfo2[] managedSpParams = this.GetProcedureParameterDefinitions(query, param);

        for (int paramIndex = 0; paramIndex < param.Count(); paramIndex++)
        {
          /* declarations */ QueryParameter ps = param.Get(paramIndex);
          /* declarations */ string paramName = ps.GetName();
          if ("RETURN_VALUE".Equals(paramName) && (ps.GetDirection() == 1))
          {
            outIndex++;
            /* declarations */ DbParameter newVar = CreateDbParameter(statement, ps, null, outIndex);
            newVar.Direction = ParameterDirection.ReturnValue;
          }
        }
        for (int paramIndex = 0; paramIndex < param.Count(); paramIndex++)
        {
          /* declarations */ QueryParameter ps = param.Get(paramIndex);
          /* declarations */ string paramName = ps.GetName();
          // managedSpParams is indexed by the parameter's position, so it must hold at least as
          // many entries as param. ResolveProcedureParameters keeps this by producing one
          // parameter per definition.
          if (!"RETURN_VALUE".Equals(paramName) || (ps.GetDirection() != 1))
          {
            outIndex++;
            CreateDbParameter(statement, ps, managedSpParams[paramIndex], outIndex);
          }
        }
      }
    }

    /// <summary>
    /// Returns null for a missing parameter or value. Otherwise it runs the subclass ConvertValue
    /// first, then checks or coerces by type code. Example: code 11 with the string "42" gives
    /// NameUtil.ToInt32("42", 0) = 42.
    /// </summary>
    protected internal object ConvertParameterValue(QueryParameter param, int displayTypeInt)
    {
      if (param == null || param.GetValue() == null)
      {
        return null;
      }

      /* declarations */ object value = param.GetValue();
      /* declarations */ int replaceInvalidDatesWithNull = 0;
      if (NameUtil.ToBoolean(GetConnectionOption("ReplaceInvalidDatesWithNull"), false))
      {
        replaceInvalidDatesWithNull = InvalidDateReplacementMode;
      }
      value = ConvertValue(value, displayTypeInt, replaceInvalidDatesWithNull);

      switch (displayTypeInt)
      {
        // Codes 1 and 13 need a byte array after conversion; anything else throws a
        // DataAccessException naming the parameter.
        case 1:
          if (!(value is byte[]))
          {
            throw CreateDataAccessException("The value of parameter '" + param.GetName() + "' is not a valid binaray data.");
          }
          break;
        case 13:
          if (!(value is byte[]))
          {
            throw CreateDataAccessException("The value of parameter '" + param.GetName() + "' is not a valid blob data.");
          }
          break;
        // A non-boolean value is replaced by parsing the parameter's string form, with false as
        // the fallback.
        case 3:
          if (!(value is bool))
          {
            value = NameUtil.ToBoolean(param.GetStringValue(), false);
          }
          break;
        case 5:
          break;
        case 6:
          break;
        // For the numeric and integer codes below, a value not already of the target type is
        // parsed again from the parameter's string form, not from the converted value. An empty
        // string gives null.
        case 7:
        case 8:
          if (!(value is double))
          {
            /* declarations */ string tmpStrValue = param.GetStringValue();
            if (NameUtil.IsNullOrEmpty(tmpStrValue))
            {
              value = null;
            }
            else
            {
              value = NameUtil.ToDouble(tmpStrValue, 0.0);
            }
          }
          break;
        case 15:
          if (!(value is float))
          {
            /* declarations */ string tmpStrValue = param.GetStringValue();
            if (NameUtil.IsNullOrEmpty(tmpStrValue))
            {
              value = null;
            }
            else
            {
              value = NameUtil.ToSingle(tmpStrValue, 0.0f);
            }
          }
          break;
        case 2:
        case 10:
        case 11:
          // For codes 2, 10 and 11, a boolean becomes 1 or 0 before the int check.
          if (value is bool)
          {
            value = ((bool)value) ? 1 : 0;
          }
          else if (!(value is int))
          {
            /* declarations */ string tmpStrValue = param.GetStringValue();
            if (NameUtil.IsNullOrEmpty(tmpStrValue))
            {
              value = null;
            }
            else
            {
              value = NameUtil.ToInt32(tmpStrValue, 0);
            }
          }
          break;
        case 12:
          if (!(value is int || value is long))
          {
            /* declarations */ string tmpStrValue = param.GetStringValue();
            if (NameUtil.IsNullOrEmpty(tmpStrValue))
            {
              value = null;
            }
            else
            {
              // Int64.Parse throws on text that is not a whole number, unlike the NameUtil
              // conversions above, which have defaults.
              value = Int64.Parse(tmpStrValue);
            }
          }
          break;
        case 17:
          break;
        // Code 16 always takes the parameter's string form, whatever ConvertValue returned.
        case 16:
          value = param.GetStringValue();
          break;
        case 9:
          break;
        // Codes 5, 6, 9 and 17 pass through unchanged; any code not listed throws.
        default:
          throw CreateDataAccessException("Does not support data type: " + param.GetDataType() + ".");
      }

      /* declarations */ object valueEx = value;
      return valueEx;
    }

    /// <summary>
    /// After an INSERT, it finds the first identity column of the target table and runs the
    /// provider's identity SQL. After an UPDATE, it selects every column of the updated table with
    /// the same WHERE clause. Other statements give null.
    /// </summary>
    protected internal IRecordCursor UpdateLastResultSet(CommandRequest query, QueryParameters parameters)
    {
      this.LogMessage("Invoking updateLastResultSet. ", InfoTraceLevel);
      /* declarations */ TableRef targetTable = query.GetStatement().GetSelect().GetTable();
      if (query.GetStatement().GetInsert() != null)
      {
        /* declarations */ ColumnInfo[] newVar = GetColumns(targetTable.GetCatalog(), targetTable.GetSchema(), targetTable.GetName());
        /* declarations */ string identityColumn = null;
        for (int i = 0; (newVar != null && i < newVar.Length); i++)
        {
          if (newVar[i].IsIdentity())
          {
            identityColumn = newVar[i].GetName();
            break;
          }
        }

        if (!NameUtil.IsNullOrEmpty(identityColumn))
        {
          string identityLookupSql = GetIdentityColumnSql(identityColumn, targetTable.GetCatalog(), targetTable.GetSchema(), targetTable.GetName());
          this.LogMessage("getIdentityValueSql: " + identityLookupSql, InfoTraceLevel);
          if (!NameUtil.IsNullOrEmpty(identityLookupSql))
          {
            // The lookup runs as a new request of kind 1 with no parameters, through ExecuteQuery
            // again.
            return ExecuteQuery(new CommandRequest(CommandText.Parse(identityLookupSql), 1), null, 0);
          }
        }
      }
      else if (query.GetStatement().GetUpdate() != null)
      {
        /* declarations */ CacheScope select = query.GetStatement().GetUpdate();
        /* declarations */ SqlDialect2 builder = SqlDialect2.CreateWithMapper(dialect.GetDialectOptions());
        // The options are cloned with inline parameters on, and the statement's parameter values
        // are bound into it first. This lets the generated select run without separate parameters.
        SqlDialect formater = sqlOptions.Clone();
        formater.SetInlineParameters(true);
        builder.ApplyProfile(formater);
        builder.ApplyTableReference(new SelectStatement(builder.GetTypeMapper()));
        BulkInserter.BindParameters(query.GetStatement(), parameters, ProviderBootstrap.Settings.GetValue(ConfigKey.DateTimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
        /* declarations */ Collection<ColumnDefinition> fields = new Collection<ColumnDefinition>();
        fields.Add(new WildcardColumn());
        builder.ApplyColumns(fields);
        builder.ApplyIndex(select.GetWhere());
        builder.ApplyTableName(select.GetTable());
        this.LogMessage("Select SQL: " + builder.GetStatement(), InfoTraceLevel);
        return ExecuteQuery(new CommandRequest(CommandText.Parse(builder.GetStatement()), 1), null, 0);
      }
      return null;
    }

    /// <summary>
    /// Rebuilds the caller's parameters into the shape of the procedure's metadata: one entry per
    /// definition, with name, direction and type taken from the definition. The procedure name is
    /// parsed from the resolved SQL as up to three parts. A two-part name is read as schema.name
    /// and one part as the name alone.
    /// </summary>
    private QueryParameters ResolveProcedureParameters(string sql, QueryParameters parameters)
    {
      String catalog = null;
      String schema = null;
      String name = null;
      String[] names = IdentifierParser.ParseName(new IdentifierInput(sql));

      if (names.Length >= 3)
      {
        catalog = names[0];
        schema = names[1];
        name = names[2];
      }
      else if (names.Length == 2)
      {
        schema = names[0];
        name = names[1];
      }
      else
        name = names[0];
      ParameterInfo2[] definitions = GetProcedureParameters(catalog, schema, name);
      /* declarations */ bool allNoValue = true;
      if (parameters != null)
      {
        // If no caller parameter has a name, parameters are matched to definitions by position;
        // otherwise by name.
        using (Enumerator2<QueryParameter> enumerator = parameters.Enumerate())
        {
          while (enumerator.MoveNext())
          {
            QueryParameter param = enumerator.Current;
            if (!NameUtil.IsNullOrEmpty(param.GetName()))
            {
              allNoValue = false;
              break;
            }
          }
        }
      }
      /* declarations */ bool hasRetValue = false;
      // A first definition named RETURN_VALUE with mode 5 shifts positional matching back by one,
      // since callers do not pass a value for it.
      if (definitions.Length > 0)
      {
        hasRetValue = NameUtil.AreEqual(definitions[0].GetName(), "RETURN_VALUE") && (definitions[0].GetMode() == 5);
      }

      QueryParameters standardParameters = new QueryParameters();
      int specificParamPos = 0;
      for (int i = 0; i < definitions.Length; i++)
      {
        specificParamPos = i;
        ParameterInfo2 specificParamInfo = definitions[i];
        object paramValue = null;
        // Only modes 1 and 2 take caller values; every other definition gets a null value.
        // Example: definitions [RETURN_VALUE(5), a(1), b(2)] with unnamed caller values [x, y]
        // give a = x and b = y.
        if (specificParamInfo.GetMode() == 2 || specificParamInfo.GetMode() == 1)
        {
          QueryParameter value;
          if (allNoValue)
          {
            /* declarations */ int index = specificParamPos;
            if (hasRetValue)
            {
              index = specificParamPos - 1;
            }
            value = (index >= 0 && parameters != null && index < parameters.Count()) ? parameters.Get(index) : null;
          }
          else
          {
            value = FindParameter(parameters, specificParamInfo.GetName());
          }

          paramValue = (value == null) ? null : value.GetValue();
        }

        /* declarations */ QueryParameter newParam = new QueryParameter(specificParamInfo.GetName(), paramValue);
        // Direction and data type always come from the metadata definition, not from the caller's
        // parameter.
        newParam.SetDirection(ToParameterKind(specificParamInfo.GetMode()));
        newParam.SetDataType(specificParamInfo.GetDataType());
        standardParameters.Add(newParam);
      }


      /* declarations */
      QueryParameter retParam = (parameters == null) ? null : FindParameter(parameters, "RETURN_VALUE");
      // A caller-supplied RETURN_VALUE with direction 1 is added after the definition-based
      // entries, so the result can hold one more entry than there are definitions.
      if ((retParam != null) && (retParam.GetDirection() == 1))
      {
        standardParameters.Add(retParam);
      }

      /* declarations */ QueryParameters standardParametersEx = standardParameters;
      return standardParametersEx;
    }

    /// <summary>
    /// Returns the first parameter whose name matches under NameUtil.AreEqual, or null. The
    /// collection must not be null.
    /// </summary>
    private QueryParameter FindParameter(QueryParameters parameters, string paramName)
    {
      for (int i = 0; i < parameters.Count(); i++)
      {
        QueryParameter param = parameters.Get(i);
        if (NameUtil.AreEqual(param.GetName(), paramName))
        {
          return param;
        }
      }
      return null;
    }

    /// <summary>
    /// The source name is the provider name followed by "DataAccess".
    /// </summary>
    protected internal DataAccessException CreateDataAccessException(string message)
    {
      DataAccessException exception = new DataAccessException(this.ProviderName() + "DataAccess", message);
      return exception;
    }

    /// <summary>
    /// Adds the provider name to each message; without a logger nothing is written.
    /// </summary>
    protected internal void LogMessage(string message, int logLevel)
    {
      if (logger != null)
      {
        logger.Log(logLevel, "", "[RealDB:" + this.ProviderName() + "] " + message);
      }
    }

    protected internal void LogWithArguments(int logLevel, String format, params String[] para)
    {
      if (logger != null)
      {
        logger.LogFormat(logLevel, "RealDB", format, para);
      }
    }

    #endregion Other APIs

    #region  Static Methods

    /// <summary>
    /// Matches whole type names through NameUtil.AreEqual. VARCHAR and every unknown name give 16,
    /// which GetSqlTypeName renders as "string".
    /// </summary>
    protected internal static int GetDbTypeFromSqlType(string typeName)
    {
      int dataTypeInt;
      if (NameUtil.AreEqual(typeName, "BINARY"))
      {
        dataTypeInt = 1;
      }
      else if (NameUtil.AreEqual(typeName, "BIT"))
      {
        dataTypeInt = 3;
      }
      else if (NameUtil.AreEqual(typeName, "DATE"))
      {
        dataTypeInt = 5;
      }
      else if (NameUtil.AreEqual(typeName, "TIMESTAMP"))
      {
        dataTypeInt = 6;
      }
      else if (NameUtil.AreEqual(typeName, "TIME"))
      {
        dataTypeInt = 17;
      }
      else if (NameUtil.AreEqual(typeName, "DECIMAL"))
      {
        dataTypeInt = 7;
      }
      else if (NameUtil.AreEqual(typeName, "DOUBLE"))
      {
        dataTypeInt = 8;
      }
      else if (NameUtil.AreEqual(typeName, "SMALLINT"))
      {
        dataTypeInt = 10;
      }
      else if (NameUtil.AreEqual(typeName, "INTEGER"))
      {
        dataTypeInt = 11;
      }
      else if (NameUtil.AreEqual(typeName, "BIGINT"))
      {
        dataTypeInt = 12;
      }
      else if (NameUtil.AreEqual(typeName, "FLOAT"))
      {
        dataTypeInt = 15;
      }
      else if (NameUtil.AreEqual(typeName, "VARCHAR"))
      {
        dataTypeInt = 16;
      }
      else
      {
        dataTypeInt = 16;
      }
      return dataTypeInt;
    }

    /// <summary>
    /// Null and DBNull give the default; any other value goes through Convert.ToInt32, which throws
    /// when it cannot convert.
    /// </summary>
    public static int ToInt32OrDefault(object intValue, int defaultValue)
    {
      int value = (intValue == null || ((intValue == System.DBNull.Value)) ? defaultValue : System.Convert.ToInt32(intValue));
      return value;
    }

    public static bool ToBooleanOrDefault(object boolValue, bool defaultValue)
    {
      bool value = (boolValue == null || ((boolValue == System.DBNull.Value)) ? defaultValue : System.Convert.ToBoolean(boolValue));
      return value;
    }

    public static string ToStringOrDefault(object strValue, string defaultValue)
    {
      string value = (strValue == null || ((strValue == System.DBNull.Value)) ? defaultValue : System.Convert.ToString(strValue));
      return value;
    }

    /// <summary>
    /// Inverse naming for the integer type codes used throughout this class; an unknown code gives
    /// an empty string.
    /// </summary>
    public static string GetSqlTypeName(int dataTypeInt)
    {
      string typeName;
      switch (dataTypeInt)
      {
        case 1:
          typeName = "binary";
          break;
        case 3:
          typeName = "boolean";
          break;
        case 5:
          typeName = "date";
          break;
        case 6:
          typeName = "datetime";
          break;
        case 17:
          typeName = "time";
          break;
        case 7:
          typeName = "decimal";
          break;
        case 8:
          typeName = "double";
          break;
        case 2:
          typeName = "tinyint";
          break;
        case 10:
          typeName = "smallint";
          break;
        case 11:
          typeName = "integer";
          break;
        case 12:
          typeName = "bigint";
          break;
        case 15:
          typeName = "float";
          break;
        case 16:
          typeName = "string";
          break;
        case 13:
          typeName = "object";
          break;
        case 9:
          typeName = "UUID";
          break;
        default:
          typeName = "";
          break;
      }
      return typeName;
    }

    /// <summary>
    /// Maps metadata modes to query parameter directions: 1 gives 0 (input), 2 gives 2 (in/out), 4
    /// or 5 gives 1 (output), anything else gives 0. Example: an OUT parameter (mode 4) becomes 1,
    /// which CreateDbParameter sets as ParameterDirection.Output.
    /// </summary>
    private static int ToParameterKind(int typeKind)
    {
      int parameterKind;
      if (typeKind == 1)
      {
        parameterKind = 0;
      }
      else if (typeKind == 2)
      {
        parameterKind = 2;
      }
      else if (typeKind == 4 || typeKind == 5)
      {
        parameterKind = 1;
      }
      else
      {
        parameterKind = 0;
      }
      return parameterKind;
    }

    /// <summary>
    /// Returns null when there are no parameters. Otherwise it finds the procedure name in the
    /// request text, the execute target or the call target, and loads its definitions. If no name
    /// is found, it returns an array of nulls, one per parameter, so CreateDbParameter gets no
    /// definitions.
    /// </summary>
    private ParameterInfo2[] GetProcedureParameterDefinitions(CommandRequest query, QueryParameters param)
    {
      /* declarations */ ParameterInfo2[] standardParams;
      if (param == null || param.Count() <= 0)
      {
        standardParams = null;
      }
      else
      {
        /* declarations */ string catalog = null;
        /* declarations */ string schema = null;
        /* declarations */ string name = null;
        /* declarations */ CommandText select = query.GetStatement();
        if (query.GetKind() == 4)
        {
          String[] names = IdentifierParser.ParseName(new IdentifierInput(select.GetText()));
          if (names.Length >= 3)
          {
            catalog = names[0];
            schema = names[1];
            name = names[2];
          }
          else if (names.Length == 2)
          {
            schema = names[0];
            name = names[1];
          }
          else
            name = names[0];
        }
        else if (query.GetStatement().GetExecuteTarget() != null)
        {
          /* declarations */ TableRef table = select.GetExecuteTarget().GetTable();
          catalog = table.GetCatalog();
          schema = table.GetSchema();
          name = table.GetName();
        }
        else if (select.GetCallTarget() != null)
        {
          /* declarations */ TableRef table = select.GetCallTarget().GetTable();
          catalog = table.GetCatalog();
          schema = table.GetSchema();
          name = table.GetName();
        }

        if (name != null)
        {
          standardParams = GetProcedureParameters(catalog, schema, name);
        }
        else
        {
          standardParams = new ParameterInfo2[param.Count()];
        }
      }
      return standardParams;
    }

    /// <summary>
    /// Copies every setting under a normalized key and builds a connection string from them. It
    /// then builds new settings that carry only the listed options, the built string and
    /// cachecommandtimeout as commandtimeout, and keeps the logger configuration of the current
    /// source.
    /// </summary>
    private IDataSource CreateConnectionContext(MongoConnection connection)
    {
      /* declarations */ TypedHashtable<string, string> parms = new TypedHashtable<string, string>();
      ItemList<string> propertyNames = connection.GetPropertyNames();
      using (Cursor<string> cursor = propertyNames.Iterate())
      {
        while (cursor.MoveNext())
        {
          string orgKey = cursor.Current;
          /* declarations */ string value = connection.GetSetting(orgKey);
          parms.Replace(NameUtil.NormalizeKey(orgKey), value);
        }
      }
      /* declarations */ string connectionString = BuildConnectionString(parms);
      ColumnConverter xParms = new ColumnConverter();
      SetOrRemove(xParms, "convertdatetimetogmt", connection.GetSetting("convertdatetimetogmt"));
      SetOrRemove(xParms, "DateTimeStringFormat", connection.GetSetting("DateTimeStringFormat"));
      SetOrRemove(xParms, "BooleanAsBit", connection.GetSetting("BooleanAsBit"));
      SetOrRemove(xParms, "QueryPassthrough", connection.GetSetting(PropertyNames.QueryPassthrough));
      SetOrRemove(xParms, "ignoretypeerrors", connection.GetSetting("ignoretypeerrors"));
      SetOrRemove(xParms, "connectionstring", connectionString);
      SetOrRemove(xParms, "commandtimeout", connection.GetSetting("cachecommandtimeout"));

      return new ConnectionContext(xParms, connectionInfo.GetConfiguration());
    }

    /// <summary>
    /// Keys are stored lower-cased, so "DateTimeStringFormat" is kept as "datetimestringformat". A
    /// null value removes any existing entry instead of storing null.
    /// </summary>
    private static void SetOrRemove(ColumnConverter pars, string key, string value)
    {
      key = key.ToLower();
      if (value == null)
      {
        if (pars.ContainsKey(key))
        {
          pars.Remove(key);
        }
      }
      else
      {
        pars.Set(key, value);
      }
      return;
    }

    #endregion Static Methods
  }
}

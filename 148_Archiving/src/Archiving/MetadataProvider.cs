/*
 * Answers metadata, transaction and DDL requests by running named script files (.rsd, plus
 * CreateSchema.rsb) and turning the returned rows into info objects, falling back to or merging
 * with parentSource when a script is absent. Most operations follow one path: GetScriptPath
 * resolves "name.rsd", a ConnectionSettings carries the inputs (Verb, CatalogName, SchemaName,
 * TableName and so on), ExecuteSelect runs the script, and each returned row is read into a
 * TableInfo, ColumnDefinition, TableSchema, ProcedureInfo or similar. CreateCommand routes
 * statements either to ExecuteCreateTable, ExecuteDropTable and ExecuteAlterTable, which drive
 * sys_tables, or to sys_data or sys_call. Schema files are generated from GetIndexes or Flush,
 * depending on the GenerateSchemaFiles setting, and the instance flag generatingSchema keeps that
 * generation from nesting.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Archiving {
/// <summary>
/// Manages meta information for the MySQL Data Provider.
///
/// This class contains implementation for all methods used to obtain meta data
/// for a given server.
/// </summary>
internal class MetadataProvider : DataProviderBase {

  /// <summary>
  /// Static and shared by every instance; it is filled lazily by EnsureColumnKeys and handed to the
  /// PropertyReader in BuildColumns, so it must be filled before BuildColumns builds its reader.
  /// </summary>
  static string[] columnKeys;

  /// <summary>
  /// Set to true while GetIndexes or Flush runs its schema-generation block, and reset in their
  /// finally blocks; while it is true, a nested call to either method skips generation instead of
  /// starting it again.
  /// </summary>
  private bool generatingSchema = false;

  /// <summary>
  /// Cached result of GetHttpMethodFlags; -1 means not computed yet. CreateCommand fills it at most
  /// once per instance, from the first script that declares methods, and afterwards reuses it for
  /// ValidateDml. If no such script is found it stays -1 and the lookup is retried on the next
  /// call.
  /// </summary>
  private int methodFlags = -1;

  /// <summary>
  /// The cast through object makes the compiler accept the conversion; at run time it throws
  /// InvalidCastException if dbConnection is not a ConnectionBase2.
  /// </summary>
  public MetadataProvider(DbConnection2 dbConnection, ConnectionCore core) : base((ConnectionBase2)(object)dbConnection, core) {

  }

  /// <summary>
  /// Returns the path to the RSD file for the specified object.
  /// </summary>
  /// <param name="objectName">The name of the object.</param>
  private string GetScriptPath(string objectName) {
    string fileName = objectName + ".rsd";
    // A null result here means the query runner has no entry for the file, and GetScriptPath then
    // returns null.
    RequestInfo2 info = this.GetQueryRunner().X(fileName);
    // Callers test the result with StringUtil.IsBlank, so a null or blank path is treated as
    // "script absent" and leads either to the parentSource fallback or to an error.
    return info == null ? null : StringUtil.No(info.Location, fileName);
  }

  public override bool IsConnected() {
    // The result comes from the script's GETAUTOCOMMIT verb, not from a network check. With no
    // sys_transaction script the parent answers, and with neither a script nor a parent the method
    // returns true.
    string path = GetScriptPath("sys_transaction");
    if (!StringUtil.IsBlank(path)) {
      ConnectionSettings settings = new ConnectionSettings();
      settings.V("Verb", "GETAUTOCOMMIT");
      ItemList2<IConfigSource> rows = ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)1);
      if ((rows != null) && (rows.GetLength() > 0)) {
        // Only the first row counts. Its "autocommit" entry is parsed with true as the default, so
        // an empty or unparsable value yields true, and a null or empty row list falls through to
        // the final return true.
        return StringUtil.ParseBool(rows.GetItem(0).pi("autocommit"), true);
      }
    } else if (parentSource != null) {
      return parentSource.IsConnected();
    }
    return true;
  }

  public override void SetAutoCommit(bool autoCommit) {
    string path = GetScriptPath("sys_transaction");
    if (!StringUtil.IsBlank(path)) {
      ConnectionSettings settings = new ConnectionSettings();
      settings.V("Verb", "SETAUTOCOMMIT");
      // The flag reaches the script as the lowercase text "true" or "false", not as a boolean
      // object.
      settings.V("AutoCommit", autoCommit ? "true" : "false");
      ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)1);
    } else if (parentSource != null) {
      parentSource.SetAutoCommit(autoCommit);
    }
  }

  public override void Open() {
    string path = GetScriptPath("sys_transaction");
    if (!StringUtil.IsBlank(path)) {
      ConnectionSettings settings = new ConnectionSettings();
      // Open asks the transaction script to start a transaction with the BEGIN verb; without the
      // script the call is forwarded to the parent only.
      settings.V("Verb", "BEGIN");
      ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)1);
    } else if (parentSource != null) {
      parentSource.Open();
    }
  }

  public override void Close() {
    string path = GetScriptPath("sys_transaction");
    if (!StringUtil.IsBlank(path)) {
      ConnectionSettings settings = new ConnectionSettings();
      // Close ends the transaction through the COMMIT verb of the same script.
      settings.V("Verb", "COMMIT");
      ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)1);
    } else if (parentSource != null) {
      parentSource.Close();
    }
  }

  public override void Commit() {
    string path = GetScriptPath("sys_transaction");
    if (!StringUtil.IsBlank(path)) {
      ConnectionSettings settings = new ConnectionSettings();
      settings.V("Verb", "ROLLBACK");
      ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)1);
    } else if (parentSource != null) {
      parentSource.Commit();
    }
  }

  public override int GetTransactionLevel() {
    // No script is consulted here; -1 is returned when there is no parent.
    return (parentSource == null) ? -1 : parentSource.GetTransactionLevel();
  }

  public override void SetIsolationLevel(int level) {
    string path = GetScriptPath("sys_transaction");
    if (!StringUtil.IsBlank(path)) {
      ConnectionSettings settings = new ConnectionSettings();
      settings.V("Verb", "SETISOLATIONLEVEL");
      // Only four level codes are accepted, and -1 is treated like 65536. For example, 4096 sends
      // "READ COMMITTED" and -1 sends "REPEATABLE READ". Any other code throws before the script
      // runs. When the script is missing, the level is passed to the parent unchecked.
      switch (level) {
        case 256:
          settings.V("IsolationLevel", "READ UNCOMMITTED");
          break;
        case -1:
        case 65536:
          settings.V("IsolationLevel", "REPEATABLE READ");
          break;
        case 4096:
          settings.V("IsolationLevel", "READ COMMITTED");
          break;
        case 1048576:
          settings.V("IsolationLevel", "SERIALIZABLE");
          break;
        default:
          throw ErrorFactory3.I((ErrorCode)9, "Feature is not supported.");
      }

      ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)1);
    } else if (parentSource != null) {
      parentSource.SetIsolationLevel(level);
    }
  }

  public override void Rollback() {
  }

  public override NamedValueSet[] GetProcedures() {
    ItemList2<NamedValueSet> result = new ItemList2<NamedValueSet>();
    // Parent entries come first in the result, followed by the catalogs read from the sys_catalogs
    // script.
    if (parentSource != null) {
      NamedValueSet[] parentItems = parentSource.GetProcedures();
      if (parentItems != null) {
        foreach (NamedValueSet item in parentItems) {
          result.Add(item);
        }
      }
    }
    string path = GetScriptPath("sys_catalogs");
    if (!StringUtil.IsBlank(path)) {
      // Each row gives one NamedValueSet: its BaseCatalogName plus the attribute list that the
      // PropertyReader builds from that row.
      ItemList2<IConfigSource> rows = ExecuteSelect(null, null, null, 0, path, null, 0, (AuthRequestMode)4);
      if (rows != null) {
        PropertyReader reader = new PropertyReader(null);
        foreach (IConfigSource row in rows) {
          string catalogName = row.pi("BaseCatalogName");
          ItemList2<string> attributes = (ItemList2<string>)reader.e(row);
          result.Add(new NamedValueSet(catalogName, attributes));
        }
      }
    } else {
      // The method throws when sys_catalogs is missing, even if the parent already supplied
      // entries.
      throw ErrorFactory3.I((ErrorCode)9, "Invalid object name '{0}'.", "sys_catalogs.rsd");
    }

    return result.ToTypedArray(typeof(NamedValueSet));
  }

  public override RoutineInfo[] GetTables(string catalog) {
    ItemList2<RoutineInfo> result = new ItemList2<RoutineInfo>();
    if (parentSource != null) {
      RoutineInfo[] parentItems = parentSource.GetTables(catalog);
      if (parentItems != null) {
        foreach (RoutineInfo item in parentItems) {
          result.Add(item);
        }
      }
    }
    // Despite the method name, the rows come from the sys_schemas script. Each one becomes a
    // RoutineInfo holding BaseCatalogName, BaseSchemaName and the name/value pairs from
    // CollectAttributes. Parent entries are placed first.
    string path = GetScriptPath("sys_schemas");
    if (!StringUtil.IsBlank(path)) {
      ConnectionSettings settings = new ConnectionSettings();
      if (catalog != null) {
        // CatalogName is set only for a non-null catalog, so a null argument leaves the script
        // without a catalog filter.
        settings.V("CatalogName", catalog);
      }

      ItemList2<IConfigSource> rows = ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)4);
      if (rows != null) {
        foreach (IConfigSource row in rows) {
          ItemList2<string> attributes = CollectAttributes(row);
          result.Add(new RoutineInfo(row.pi("BaseCatalogName"), row.pi("BaseSchemaName"), attributes));
        }
      }
    } else {
      // A missing sys_schemas script throws even when the parent returned items.
      throw ErrorFactory3.I((ErrorCode)9, "Invalid object name '{0}'.", "sys_schemas.rsd");
    }

    return result.ToTypedArray(typeof(RoutineInfo));
  }

  public override TableInfo[] GetColumns(string catalog, string schema, string table, string[] tableTypes) {
    string sources = this.connection.lv("MetadataSources");
    // When the MetadataSources setting contains "User", the script is skipped and the answer comes
    // from the parent. A null from LoadTablesFromScript (script missing) also falls through to the
    // parent, but an empty array from the script is returned as it is.
    TableInfo[] tables = StringUtil.ContainsItem(sources, "User") ? null : LoadTablesFromScript(catalog, schema, table, tableTypes);
    return tables != null ? tables : ((parentSource != null) ? parentSource.GetColumns(catalog, schema, table, tableTypes) : new TableInfo[0]);
  }

  public override ColumnDefinition[] GetIndexes(string catalog, string schema, string table, string column) {
    string sources = this.connection.lv("MetadataSources");
    // Columns come from sys_tablecolumns unless MetadataSources contains "User". A null from
    // LoadColumnsFromScript means the script is missing and sends the request to the parent, whose
    // result may itself be null.
    ColumnDefinition[] columns = StringUtil.ContainsItem(sources, "User") ? null : LoadColumnsFromScript(catalog, schema, table);
    if (null == columns) {
      if (parentSource != null) {
        columns = parentSource.GetIndexes(catalog, schema, table, column);
      }
    }
    if (!generatingSchema) {
      bool writerStarted = false;
      try {
        generatingSchema = true;
        string generateMode = this.connection.lv("GenerateSchemaFiles");
        bool ignoreGenerate = this.connection.il("_ignore_generateschemafiles", false);
        // Schema files are generated here only in "OnUse" mode, and only when the internal
        // _ignore_generateschemafiles setting is false.
        if (StringUtil.NS("OnUse", generateMode) && !ignoreGenerate) {
          if (GetSchemaWriter().Wi() != null) {
            GetSchemaWriter().Wd();
            // writerStarted records that Wd was called in this invocation, so the finally block
            // calls WW only in that case.
            writerStarted = true;
          }

          string lastCatalog = null;
          string lastSchema = null;
          string lastTable = null;
          foreach (ColumnDefinition current in columns ?? new ColumnDefinition[0]) {
            // A file is generated whenever any of the three values differs from the previous
            // column's values, as judged by StringUtil.ContainsItem. Only consecutive repeats are
            // collapsed. The values passed as catalog, schema and table are the column's Name(),
            // TypeName() and TableName().
            if (!StringUtil.ContainsItem(lastTable, current.TableName()) || !StringUtil.ContainsItem(lastSchema, current.TypeName()) || !StringUtil.ContainsItem(lastCatalog, current.Name())) {
              GenerateSchemaFile(current.Name(), current.TypeName(), current.TableName());
              lastCatalog = current.Name();
              lastSchema = current.TypeName();
              lastTable = current.TableName();
            }
          }
        }
      } finally {
        if (writerStarted) {
          GetSchemaWriter().WW();
        }

        // generatingSchema is cleared even when generation throws, so later calls can generate
        // again.
        generatingSchema = false;
      }
    }
    // A null from both the script and the parent becomes an empty array here, so callers of
    // GetIndexes never receive null.
    return (columns != null) ? columns : new ColumnDefinition[0];
  }

  public override KeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
    // Unlike most lookups here, this one returns null rather than an empty array when there is no
    // parent.
    return (parentSource != null) ? parentSource.GetPrimaryKeys(catalog, schema, table) : null;
  }

  public override ColumnMetadata2[] GetForeignKeys(string catalog, string schema, string table, int kind) {
    ColumnMetadata2[] keys = null;
    if (parentSource != null) {
      // Like GetPrimaryKeys, this yields null when there is no parent.
      keys = parentSource.GetForeignKeys(catalog, schema, table, kind);
    }
    return keys;
  }

  public override TableSchema[] GetViews(string catalog, string schema, string table) {
    ItemList2<TableSchema> indexes = new ItemList2<TableSchema>();
    string sources = this.connection.lv("MetadataSources");
    // Despite the method name, the rows come from the sys_indexes script, one row per index
    // column. Each non-null argument becomes a filter setting for the script.
    string path = StringUtil.ContainsItem(sources, "User") ? null : GetScriptPath("sys_indexes");
    if (!StringUtil.IsBlank(path)) {
      ItemList2<IConfigSource> rows = null;
      ConnectionSettings settings = new ConnectionSettings();
      if (catalog != null) {
        settings.V("CatalogName", catalog);
      }

      if (schema != null) {
        settings.V("SchemaName", schema);
      }

      if (table != null) {
        settings.V("TableName", table);
      }

      try {
        rows = ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)1);
      } catch (LogException ex) {
        // A LogException whose error code contains "404" is rethrown as a converted error with a
        // case-sensitivity hint appended, but only when the ContextKey 27 option is on. Every
        // other failure is rethrown unchanged.
        bool caseHint = this.connection.iQ((ContextKey)27, false);
        if (caseHint && StringUtil.ContainsItem("404", ExceptionFactory.GetErrorCode(null, ex))) {
          throw ExceptionFactory.ConvertException(ex, new ErrorReport.ErrorReportBuilder().SetCategory((ErrorCode)9).SetMessage(ex.GetMessageText() + "\r\n" + MessageFormatter2.gg("Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", DriverSettings.DataSourceName)).AddDetailIfNotNull("exception.code", "404").GetReport());
        } else {
          throw;
        }
      }

      bool useSchema = this.connection.Bz((ContextKey)160);
      bool useCatalog = this.connection.Bz((ContextKey)159);
      KeyedStore<string, int> positions = new KeyedStore<string, int>();
      int position = 0;
      foreach (IConfigSource row in rows) {
        // catalogName and schemaName start from the connection's gz() and hm() values on every
        // row. The row's BaseCatalogName replaces the first when either flag is set;
        // BaseSchemaName replaces the second only when useSchema is set.
        string catalogName = this.connection.gz();
        string schemaName = this.connection.hm();
        if (useSchema || useCatalog) {
          if (row.pi("BaseCatalogName") != null) {
            catalogName = row.pi("BaseCatalogName");
          }

          if (useSchema && (row.pi("BaseSchemaName") != null)) {
            schemaName = row.pi("BaseSchemaName");
          }
        }

        if (row.pi("TableName") != null) {
          // This assigns to the table parameter itself, so a row without a TableName inherits the
          // table of the row before it, or the caller's argument for the first row.
          table = row.pi("TableName");
        }

        string columnName = row.pi("ColumnName");
        string indexName = row.pi("IndexName");
        int indexType = StringUtil.Nc(row.pi("IndexType"), 3);
        bool isKey = StringUtil.ParseBool(row.pi("IsKey"), false);
        // A key row is reported as unique even when its IsUnique entry is false or missing.
        bool isUnique = isKey || StringUtil.ParseBool(row.pi("IsUnique"), false);
        if (StringUtil.IsBlank(indexName)) {
          // A row without an index name gets one built by ConnectionFactory3.X from catalog,
          // schema and table, plus "PRIMARYKEY" for key rows or the column name otherwise. All key
          // columns of one table therefore share one synthesized name.
          indexName = ConnectionFactory3.X(catalogName, schemaName, table, isKey ? "PRIMARYKEY" : columnName);
        }

        // Position is 0 the first time an index name appears; for a name already in positions it
        // is derived from the stored value and then stored again. This numbers the columns within
        // each index.
        if (positions.ContainsKey((object)indexName)) {
          position = positions.e(indexName) + 1;
        } else {
          position = 0;
        }

        string sortOrder = row.pi("IndexSortOrder");
        if (sortOrder == null) {
          // A missing sort order defaults to "A".
          sortOrder = "A";
        }

        positions.e(indexName, position);
        indexes.Add(new TableSchema(this.GetDefaultSchema(catalogName), this.GetDefaultSource(schemaName), table, indexName, columnName, isUnique, isKey, indexType, sortOrder, position, null));
      }

      return indexes.ToTypedArray(typeof(TableSchema));
    } else {
      // The method throws when the script is missing or MetadataSources contains "User"; there is
      // no parent fallback.
      throw ExceptionFactory.CreateMessageError(new ErrorReport((ErrorCode)9, 0, "Get_indexes is not supported."));
    }
  }

  public override ProcedureInfo[] GetProcedureColumns(string catalog, string schema, string procedure) {
    ItemList2<ProcedureInfo> procedures = new ItemList2<ProcedureInfo>();
    string sources = this.connection.lv("MetadataSources");
    // Despite the method name, the rows come from the sys_sps script, one row per procedure. A
    // missing script does not throw; the result then holds only the parent's procedures.
    string path = StringUtil.ContainsItem(sources, "User") ? null : GetScriptPath("sys_sps");
    if (!StringUtil.IsBlank(path)) {
      ItemList2<IConfigSource> rows = null;
      ConnectionSettings settings = new ConnectionSettings();
      if (catalog != null) {
        settings.V("CatalogName", catalog);
      }

      if (schema != null) {
        settings.V("SchemaName", schema);
      }

      if (procedure != null) {
        settings.V("ProcedureName", procedure);
      }

      try {
        rows = ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)1);
      } catch (LogException ex) {
        bool caseHint = this.connection.iQ((ContextKey)27, false);
        if (caseHint && StringUtil.ContainsItem("404", ExceptionFactory.GetErrorCode(null, ex))) {
          throw ExceptionFactory.ConvertException(ex, new ErrorReport.ErrorReportBuilder().SetCategory((ErrorCode)9).SetMessage(ex.GetMessageText() + "\r\n" + MessageFormatter2.gg("Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", DriverSettings.DataSourceName)).AddDetailIfNotNull("exception.code", "404").GetReport());
        } else {
          throw;
        }
      }

      PropertyReader reader = new PropertyReader(null);
      foreach (IConfigSource row in rows) {
        string catalogName = row.pi("BaseCatalogName");
        string schemaName = row.pi("BaseSchemaName");
        string procedureName = row.pi("ProcedureName");
        string procedureType = row.pi("ProcedureType");
        if (StringUtil.IsBlank(procedureType)) {
          // A blank ProcedureType defaults to "PROCEDURE".
          procedureType = "PROCEDURE";
        }

        string description = row.pi("Description");
        // A row is kept when the requested filter is null, when the row has no value, or when
        // StringHelper.w accepts the pair. The same test applies to schema on the next line.
        bool catalogMatches = (catalog == null) || (catalogName == null) || StringHelper.w(catalog, catalogName);
        bool schemaMatches = (schema == null) || (schemaName == null) || StringHelper.w(schema, schemaName);
        if (catalogMatches && schemaMatches) {
          ItemList2<string> attributes = (ItemList2<string>)reader.e(row);
          procedures.Add(new ProcedureInfo(this.GetDefaultSchema(catalogName), this.GetDefaultSource(schemaName), procedureName, procedureType, description, (IList<string>)attributes));
        }
      }
    }

    // Parent procedures are appended after the script's rows, the reverse of the order used by
    // GetProcedures and GetTables.
    if (parentSource != null) {
      ProcedureInfo[] parentProcedures = parentSource.GetProcedureColumns(catalog, schema, procedure);
      if (parentProcedures != null) {
        foreach (ProcedureInfo item in parentProcedures) {
          procedures.Add(item);
        }
      }
    }

    return procedures.ToTypedArray(typeof(ProcedureInfo));
  }

  public override ParameterInfo2[] GetTablePrivileges(string catalog, string schema, string procedure) {
    string sources = this.connection.lv("MetadataSources");
    // Despite the method name, the rows come from the sys_spparams script and describe
    // stored-procedure parameters. When the script is present, the parent is never consulted.
    string path = StringUtil.ContainsItem(sources, "User") ? null : GetScriptPath("sys_spparams");
    if (!StringUtil.IsBlank(path)) {
      ConnectionSettings settings = new ConnectionSettings();
      IConfigSource listing = ConnectionFactory2.CreateConnection();
      listing.Sl("description", "Stored procedure listing from sys script.");
      if (procedure != null) {
        settings.V("ProcedureName", procedure);
      }

      if (catalog != null) {
        settings.V("CatalogName", catalog);
      }

      if (schema != null) {
        settings.V("SchemaName", schema);
      }

      ItemList2<IConfigSource> rows = null;
      try {
        rows = ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)1);
      } catch (LogException ex) {
        bool caseHint = this.connection.iQ((ContextKey)27, false);
        if (caseHint && StringUtil.ContainsItem("404", ExceptionFactory.GetErrorCode(null, ex))) {
          throw ExceptionFactory.ConvertException(ex, new ErrorReport.ErrorReportBuilder().SetCategory((ErrorCode)9).SetMessage(ex.GetMessageText() + "\r\n" + MessageFormatter2.gg("Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", DriverSettings.DataSourceName)).AddDetailIfNotNull("exception.code", "404").GetReport());
        } else {
          throw;
        }
      }

      int ordinal = 0;
      ItemList2<ParameterInfo2> parameters = new ItemList2<ParameterInfo2>();
      PropertyReader reader = new PropertyReader(null);
      foreach (IConfigSource row in rows) {
        string catalogName = row.pi("BaseCatalogName");
        string schemaName = row.pi("BaseSchemaName");
        string procedureName = row.pi("ProcedureName");
        // Rows without a ProcedureName are skipped and do not use up an ordinal.
        if (!StringUtil.IsBlank(procedureName)) {
          string parameterName = row.pi("ParameterName");
          string direction = row.pi("Direction");
          string dataTypeName = row.pi("DataTypeName");
          string columnSize = row.pi("ColumnSize");
          if (StringUtil.IsBlank(columnSize)) {
            // A missing ColumnSize is passed on as "2000". IsNullable defaults to true, while
            // IsRequired and IsSensitive default to false.
            columnSize = "2000";
          }

          string numericScale = row.pi("NumericScale");
          string description = row.pi("Description");
          bool isNullable = StringUtil.ParseBool(row.pi("IsNullable"), true);
          bool isRequired = StringUtil.ParseBool(row.pi("IsRequired"), false);
          bool isSensitive = StringUtil.ParseBool(row.pi("IsSensitive"), false);
          ItemList2<string> attributes = (ItemList2<string>)reader.e(row);
          // The ordinal keeps counting across every procedure in the result and is not reset per
          // procedure. For example, two procedures with two parameters each receive 0, 1, 2 and 3.
          parameters.Add(MetadataHelpers.BuildProcedureParameter(this.GetDefaultSchema(catalogName), this.GetDefaultSource(schemaName), procedureName, parameterName, direction, isNullable, isRequired, isSensitive, dataTypeName, columnSize, numericScale, description, ordinal++, attributes));
        }
      }

      return parameters.ToTypedArray(typeof(ParameterInfo2));
    } else if (parentSource != null) {
      return parentSource.GetTablePrivileges(catalog, schema, procedure);
    } else {
      // With neither a script nor a parent, the result is an empty array, not null.
      return new ParameterInfo2[0];
    }
  }

  public override ProcedureInfo[] GetColumnPrivileges(string catalog, string schema, string table) {
    // Pure delegation; with no parent an empty array is returned.
    return (parentSource != null) ? parentSource.GetColumnPrivileges(catalog, schema, table) : new ProcedureInfo[0];
  }

  public override ParameterInfo2[] GetSpecialColumns(string catalog, string schema, string table) {
    // Pure delegation; with no parent an empty array is returned.
    return (parentSource != null) ? parentSource.GetSpecialColumns(catalog, schema, table) : new ParameterInfo2[0];
  }

  public override CacheReader CreateCommand(QueryRequest request, CommandParameterList parameters, int flags) {
    CacheReader result = null;
    PlanOwner plan = request.kk();
    SqlStatement statement = plan.O();
    if (!ArgumentChecks.e(flags)) {
      // Unless ArgumentChecks.e accepts the flags, the statement and parameters are first passed
      // to ConnectionFactory3.r.
      ConnectionFactory3.r(statement, parameters, this.connection.hl());
    }

    // Statements that expose AsCall, AsThrow or AsContinue go to the create, drop and alter
    // handlers. Those handlers return null when sys_tables is missing, which then leads to the
    // parent fallback at the end of this method.
    if (statement.AsCall() != null) {
      result = ExecuteCreateTable(plan);
    } else if (statement.AsThrow() != null) {
      result = ExecuteDropTable(plan);
    } else if (statement.AsContinue() != null) {
      result = ExecuteAlterTable(plan);
    } else {
      int kind = plan.q();
      string tableName = DataProviderBase.GetCallerName(plan, kind);
      // When NameValidator.j accepts the caller name, MetadataHelpers.StripTableSuffix shortens it
      // before it is used as the table name.
      if (NameValidator.j(tableName)) {
        tableName = MetadataHelpers.StripTableSuffix(tableName);
      }

      // A kind of 1 that is not a command is treated as a data query and uses sys_data.rsd; every
      // other case uses sys_call.rsd. Both paths are built from the connection's nb() location.
      bool isDataQuery = (kind == 1) && !statement.IsCommand();
      string scriptPath;
      if (isDataQuery) {
        scriptPath = StringUtil.I(this.connection.nb(), "sys_data.rsd");
      } else {
        scriptPath = StringUtil.I(this.connection.nb(), "sys_call.rsd");
      }

      ConnectionSettings settings;
      // Settings are built in one of three ways: empty when ConnectionFactory3.L accepts the plan,
      // procedure parameters for kind 4 or for commands, and table settings otherwise.
      if (ConnectionFactory3.L(this.connection, plan)) {
        settings = new ConnectionSettings();
      } else if ((plan.q() == 4) || statement.IsCommand()) {
        ParameterCollection2 procedureParameters = null;
        // Declared input parameters are taken only when the request carries a cached
        // StoredProcedureStatement; otherwise BuildParameters receives null for them.
        if (request is IProcedureAware) {
          IProcedureAware procedureRequest = (IProcedureAware)request;
          CacheStatementBase cachedStatement = procedureRequest.w();
          if ((cachedStatement != null) && (cachedStatement is StoredProcedureStatement)) {
            procedureParameters = ((StoredProcedureStatement)cachedStatement).GetInputParameters();
          }
        }

        int entryFlags = MetadataStore.O | MetadataStore.bxk | MetadataStore.J;
        // Whether a missing script entry is rejected depends on ContextKey 186, which defaults to
        // the ValidateStoredProcedureParameters connection setting (itself false when unset).
        if ((this.LookupEntry(scriptPath, entryFlags) == null) && this.connection.iQ((ContextKey)186, this.connection.il("ValidateStoredProcedureParameters", false))) {
          throw ErrorFactory3.I((ErrorCode)9, "<{0}> is not a valid stored procedure.", tableName);
        }

        settings = BuildParameters(plan, parameters, procedureParameters);
      } else {
        RequestInfo2 scriptInfo = this.GetQueryRunner().X(scriptPath);
        if (scriptInfo == null) {
          // The table path requires the data or call script to exist in the query runner.
          throw ErrorFactory3.I((ErrorCode)9, "<{0}> is not a valid table.", tableName);
        }

        if (this.connection.iQ((ContextKey)124, false)) {
          // Statement parameters are turned into script settings only when ContextKey 124 is on;
          // otherwise the script receives an empty set apart from Table.
          settings = new CommandParameterBuilder(this.connection).BuildParameters(plan, parameters);
        } else {
          settings = new ConnectionSettings();
        }

        if (this.methodFlags == -1) {
          MetadataStore store = this.GetQueryRunner();
          RequestInfo2 info = store.X(scriptPath);
          ScriptBlock script = store.t(info);
          // Method flags are cached only when the script defines the methods information. The
          // statement is checked with ValidateDml against the flags whether they were just
          // computed or already cached.
          if ((script != null) && (script.Yx().I() != null)) {
            IConfigSource methods = ConnectionFactory2.CreateConnection();
            methods.Sl("rsb:methods", script.Yx().I().S);
            this.methodFlags = GetHttpMethodFlags(methods);
            this.ValidateDml(plan.O(), this.methodFlags);
          }
        } else {
          this.ValidateDml(plan.O(), this.methodFlags);
        }
      }

      if (settings != null) {
        // Every script run from here receives the resolved table name under "Table".
        settings.V("Table", tableName);
      }

      result = base.CreateReader(request, plan, parameters, flags, scriptPath, settings);
    }

    if (result == null) {
      if (parentSource != null) {
        // A null result, from a missing DDL script or from base.CreateReader, is retried through
        // the parent when there is one.
        result = parentSource.CreateCommand(request, parameters, flags);
      }
    }

    return result;
  }

  /// <summary>
  /// The parent is asked first. Then either a configured request handler or the sys_connect script
  /// performs the check. When neither exists, the method throws an error with code 600 whose text
  /// says testing connections is not supported.
  /// </summary>
  public override void BeginTransaction() {
    if (parentSource != null) {
      parentSource.BeginTransaction();
    }

    System.Type handlerType = (System.Type)this.connection.Sg((ContextKey)168);
    // The handler type comes from ContextKey 168; when it is null, or StringUtil.Ng yields null,
    // the code falls back to the sys_connect script.
    IRequestHandler handler = (handlerType == null) ? null : (IRequestHandler)StringUtil.Ng(handlerType);
    if (handler != null) {
      IConnectionContext context = this.GetQueryRunner().t((PlanBuilder)null, (BatchCollector)null);
      context.oY(handler);
    } else {
      string path = GetScriptPath("sys_connect");
      if (!StringUtil.IsBlank(path)) {
        ExecuteSelect(null, null, null, 0, path, null, 0, (AuthRequestMode)4);
      } else {
        throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetCategory((ErrorCode)9).SetResourceKeyMessage(MessageFormatter2.blj, "This provider does not support testing connections.").AddDetailIfNotNull("exception.code", "600").GetReport());
      }
    }
  }

  public override void Flush() {
    if (parentSource != null) {
      parentSource.Flush();
    }

    // When ContextKey 172 is on, sys_connect.rsd is run if either the file check on the resolved
    // path or GetDatabaseKind().a accepts the file name.
    if (this.connection.Bz((ContextKey)172)) {
      string fileName = "sys_connect.rsd";
      if (StringUtil.TW(StringUtil.I(this.connection.nb(), fileName)) || GetDatabaseKind().a(fileName)) {
        string path = StringUtil.I(this.connection.nb(), fileName);
        ExecuteSelect(null, null, null, 0, path, null, 0, (AuthRequestMode)4);
      }
    }

    if (!generatingSchema) {
      bool writerStarted = false;
      try {
        generatingSchema = true;
        string generateMode = this.connection.lv("GenerateSchemaFiles");
        bool ignoreGenerate = this.connection.il("_ignore_generateschemafiles", false);
        // "OnStart" mode generates files for every table and view here, while GetIndexes handles
        // "OnUse". The guard and the writer handling follow the same pattern as in GetIndexes.
        if (StringUtil.NS("OnStart", generateMode) && !ignoreGenerate) {
          if (GetSchemaWriter().Wi() != null) {
            GetSchemaWriter().Wd();
            writerStarted = true;
          }

          GenerateSchemaFiles(null, null);
        }
      } finally {
        if (writerStarted) {
          GetSchemaWriter().WW();
        }

        generatingSchema = false;
      }
    }
  }

  public override void Reset() {
    if (parentSource != null) {
      parentSource.Reset();
    }

    // The parent's Reset runs outside this try, so its exceptions propagate. Failures of the
    // sys_disconnect script are only logged and never escape.
    try {
      string path = GetScriptPath("sys_disconnect");
      if (!StringUtil.IsBlank(path)) {
        ConnectionSettings settings = new ConnectionSettings();
        ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)3);
      }
    } catch (System.Exception ex) {
      this.connection.@do(0, LogEntry.InfoConnection, ExceptionFormatter.A(ex));
    }
  }

  protected override CacheReader CreateReader(QueryRequest request, PlanOwner plan, CommandParameterList parameters, int flags, string scriptPath, ConnectionSettings settings) {
    // Adds nothing to the base behaviour; it is the hook that CreateCommand's base.CreateReader
    // call bypasses.
    CacheReader reader = base.CreateReader(request, plan, parameters, flags, scriptPath, settings);
    return reader;
  }

  /// <summary>
  /// Builds the column list from script rows. Visible columns come first with consecutive ordinals;
  /// hidden columns, kept only when includeHidden is true, follow with ordinals that continue the
  /// same count.
  /// </summary>
  public ColumnDefinition[] BuildColumns(string tableName, ItemList2<IConfigSource> rows, bool includeHidden) {
    ItemList2<ColumnDefinition> columns = new ItemList2<ColumnDefinition>();
    ItemList2<ColumnDefinition> hiddenColumns = new ItemList2<ColumnDefinition>();
    int ordinal = 0;
    bool useSchema = this.connection.Bz((ContextKey)160);
    bool useCatalog = this.connection.Bz((ContextKey)159);
    bool normalizeSchema = this.connection.il("Normalizeschema", false);
    string catalogName = this.connection.gz();
    string schemaName = this.connection.hm();
    bool upperCase = this.connection.dn();
    EnsureColumnKeys();
    PropertyReader reader = new PropertyReader(columnKeys);
    ITypeMapping typeMapping = this.connection.ku();
    for (int i = 0; i < rows.GetLength(); i++) {
      IConfigSource row = rows.GetItem(i);
      // Each row slot is set to null once read, so the caller's list contains only nulls after
      // this method returns.
      rows.SetItem(i, null);
      string dataTypeName = row.pi("DataTypeName");
      // SystemDataType is the fallback type name when DataTypeName is blank.
      string typeName = StringUtil.IsBlank(dataTypeName) ? row.pi("SystemDataType") : dataTypeName;
      string references = row.pi("References");
      bool hasReferences = !StringUtil.IsBlank(references);
      bool isKey = StringUtil.ParseBool(row.pi("IsKey"), false);
      bool isReadOnly = StringUtil.ParseBool(row.pi("IsReadOnly"), false);
      bool isGenerated = StringUtil.ParseBool(row.pi("IsDBGenerated"), false);
      bool isAutoIncrement = StringUtil.ParseBool(row.pi("IsAutoIncrement"), false);
      string scale = row.pi("NumericScale");
      if (scale == null) {
        scale = row.pi("NumericScale");
      }

      if (scale == null) {
        // Scale is looked up under several keys in turn, NumericScale, then decimal_digits, then
        // scale; precision falls back from NumericPrecision to precision.
        scale = row.pi("decimal_digits");
      }

      if (scale == null) {
        scale = row.pi("scale");
      }

      string precision = row.pi("NumericPrecision");
      if (precision == null) {
        precision = row.pi("precision");
      }

      string mappedType = FilterIgnoredTypes(typeName);
      string columnSizeText = row.pi("ColumnSize");
      // A longvarchar type takes defaultLongVarCharSize. A missing ColumnSize becomes -1, and text
      // that cannot be read is passed to StringUtil.Nc with -1 as its second argument.
      int columnSize = StringUtil.ContainsItem("longvarchar", typeName) ? defaultLongVarCharSize : ((columnSizeText == null) ? -1 : StringUtil.Nc(columnSizeText, -1));
      int dataType;
      ColumnMetadata metadata;
      int size;
      int numericPrecision;
      int numericScale;
      // When FilterIgnoredTypes returns null, the column is exposed as a "string" with data type
      // 16 and zero precision and scale. Its size still comes from the type mapping of the
      // original type.
      if (mappedType == null) {
        dataType = MetadataHelpers.GetDataTypeCode(typeName);
        try {
          metadata = typeMapping.c(dataType, (object)columnSize, precision, scale, isKey || hasReferences);
        } catch (System.Exception ex) {
          // Mapping failures are rethrown wrapped with error category 9. Key and reference columns
          // pass true as the last argument in both branches.
          throw ExceptionFactory.WrapWithOption(ex, (ErrorCode)9);
        }

        size = typeMapping.WJ(dataType, metadata.d, isKey || hasReferences);
        numericPrecision = 0;
        numericScale = 0;
        mappedType = "string";
        dataType = 16;
      } else {
        dataType = MetadataHelpers.GetDataTypeCode(mappedType);
        try {
          metadata = typeMapping.c(dataType, (object)columnSize, precision, scale, isKey || hasReferences);
        } catch (System.Exception ex) {
          throw ExceptionFactory.WrapWithOption(ex, (ErrorCode)9);
        }

        size = metadata.d;
        numericPrecision = metadata.W;
        numericScale = metadata.i;
      }

      string nullableText = row.pi("IsNullable");
      if (nullableText == null) {
        nullableText = row.pi("is_nullable");
      }

      // Nullability defaults to true except for key columns. IsOwnedByDB defaults to IsReadOnly
      // for key columns and to false otherwise.
      bool isNullable = StringUtil.ParseBool(nullableText, !isKey);
      bool isOwned = StringUtil.ParseBool(row.pi("IsOwnedByDB"), !isKey ? false : isReadOnly);
      bool isHidden = StringUtil.ParseBool(row.pi("IsHidden"), false);
      if (!isHidden && normalizeSchema) {
        string normalized = row.pi("Normalized");
        // With Normalizeschema on, a non-blank Normalized value that parses as false hides the
        // column.
        if (!StringUtil.IsBlank(normalized) && !StringUtil.ParseBool(normalized, true)) {
          isHidden = true;
        }
      }

      if (!includeHidden && isHidden) {
        continue;
      }

      // Unlike GetViews, catalogName and schemaName are not reset per row here, so a row without
      // BaseCatalogName or BaseSchemaName keeps the value set by an earlier row.
      if (useSchema || useCatalog) {
        if (row.pi("BaseCatalogName") != null) {
          catalogName = row.pi("BaseCatalogName");
        }

        if (useSchema && (row.pi("BaseSchemaName") != null)) {
          schemaName = row.pi("BaseSchemaName");
        }
      }

      string columnTable = row.pi("TableName");
      if (columnTable == null) {
        columnTable = tableName;
      }

      string columnName = row.pi("ColumnName");
      // When this.connection.dn() is true, catalog, schema, table and column names are
      // upper-cased.
      if (upperCase) {
        if (catalogName != null) {
          catalogName = catalogName.ToUpper();
        }

        if (schemaName != null) {
          schemaName = schemaName.ToUpper();
        }

        if (columnTable != null) {
          columnTable = columnTable.ToUpper();
        }

        if (columnName != null) {
          columnName = columnName.ToUpper();
        }
      }

      int columnOrdinal;
      if (!isHidden) {
        // Only visible columns advance the shared ordinal. For rows visible, hidden, visible, the
        // visible columns get 0 and 1 and the hidden one gets 2 in the loop below.
        columnOrdinal = ordinal++;
      } else {
        columnOrdinal = 0;
      }

      int binaryFormat = MetadataHelpers.GetBinaryFormat(mappedType);
      string description = row.pi("Description");
      ItemList2<string> attributes = (ItemList2<string>)reader.e(row);
      if (isHidden) {
        ColumnDefinition hiddenColumn = new ColumnDefinition(0, catalogName, schemaName, columnTable, columnName, dataType, binaryFormat, size, numericPrecision, numericScale, isGenerated, isOwned, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, (IList<string>)attributes);
        hiddenColumns.Add(hiddenColumn);
      } else {
        ColumnDefinition visibleColumn = new ColumnDefinition(columnOrdinal++, catalogName, schemaName, columnTable, columnName, dataType, binaryFormat, size, numericPrecision, numericScale, isGenerated, isOwned, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, (IList<string>)attributes);
        columns.Add(visibleColumn);
      }
    }

    // Hidden columns are rebuilt with ColumnDefinition.CreateWith so that they carry the next
    // ordinals, and they are appended after all visible columns.
    foreach (ColumnDefinition hidden in hiddenColumns) {
      ColumnDefinition reordered = ColumnDefinition.CreateWith(hidden, ordinal++, hidden.Name(), hidden.TypeName(), hidden.TableName(), hidden.DefaultValue(), hidden.AliasName(), hidden.DefaultExpression(), hidden.Precision(), hidden.Scale(), hidden.Length(), hidden.Digits(), hidden.Rank(), hidden.IsUnsigned(), hidden.IsAutoIncrement(), hidden.IsKey(), hidden.IsUnique(), hidden.IsHidden(), hidden.IsReadOnly(), hidden.IsExpression(), hidden.CollationName(), hidden.Remarks());
      columns.Add(reordered);
    }

    return columns.ToTypedArray(typeof(ColumnDefinition));
  }

  private ColumnDefinition[] LoadColumnsFromScript(string catalog, string schema, string table) {
    ItemList2<IConfigSource> rows = new ItemList2<IConfigSource>();
    // A null return when sys_tablecolumns is missing is what makes GetIndexes consult the parent.
    string path = GetScriptPath("sys_tablecolumns");
    if (!StringUtil.IsBlank(path)) {
      ConnectionSettings settings = new ConnectionSettings();
      if (table != null) {
        settings.V("TableName", table);
      }

      if (catalog != null) {
        settings.V("CatalogName", catalog);
      }

      if (schema != null) {
        settings.V("SchemaName", schema);
      }

      // The script is skipped when this.connection.ny() is true; BuildColumns then receives the
      // empty list and returns an empty array.
      if ((rows.GetLength() == 0) && !this.connection.ny()) {
        try {
          rows = ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)1);
        } catch (LogException ex) {
          bool caseHint = this.connection.iQ((ContextKey)27, false);
          if (caseHint && StringUtil.ContainsItem("404", ExceptionFactory.GetErrorCode(null, ex))) {
            throw ExceptionFactory.ConvertException(ex, new ErrorReport.ErrorReportBuilder().SetCategory((ErrorCode)9).SetMessage(ex.GetMessageText() + "\r\n" + MessageFormatter2.gg("Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", DriverSettings.DataSourceName)).AddDetailIfNotNull("exception.code", "404").GetReport());
          } else {
            throw;
          }
        }
      }

      // Hidden columns are always included for the script path.
      return BuildColumns(table, rows, true);
    } else {
      return null;
    }
  }

  private TableInfo[] LoadTablesFromScript(string catalog, string schema, string table, string[] tableTypes) {
    // Returns null when sys_tables is missing, which GetColumns treats as "ask the parent". An
    // empty array, by contrast, is returned to the caller as it is.
    string path = GetScriptPath("sys_tables");
    if (!StringUtil.IsBlank(path)) {
      ConnectionSettings settings = new ConnectionSettings();
      if (catalog != null) {
        settings.V("CatalogName", catalog);
      }

      if (schema != null) {
        settings.V("SchemaName", schema);
      }

      if (table != null) {
        settings.V("TableName", table);
      }

      if (tableTypes != null) {
        // The requested table types are passed to the script as a List<string>, not as the raw
        // array.
        settings.V("TableType", new List<string>(tableTypes));
      }

      ItemList2<IConfigSource> rows = null;
      ItemList2<TableInfo> tables = new ItemList2<TableInfo>();
      if (rows == null || rows.GetLength() < 1) {
        try {
          rows = ExecuteSelect(null, null, null, 0, path, settings, 0, (AuthRequestMode)1);
        } catch (LogException ex) {
          bool caseHint = this.connection.iQ((ContextKey)27, false);
          if (caseHint && StringUtil.ContainsItem("404", ExceptionFactory.GetErrorCode(null, ex))) {
            throw ExceptionFactory.ConvertException(ex, new ErrorReport.ErrorReportBuilder().SetCategory((ErrorCode)9).SetMessage(ex.GetMessageText() + "\r\n" + MessageFormatter2.gg("Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", DriverSettings.DataSourceName)).AddDetailIfNotNull("exception.code", "404").GetReport());
          } else {
            throw;
          }
        }
      }

      ConnectionSettings excludedTables = new ConnectionSettings();
      string[] excludedNames = this.connection.Bv((ContextKey)117);
      // Names from ContextKey 117 are stored lowercased as keys, so the exclusion check below
      // works on lowercased table names.
      foreach (string excludedName in excludedNames) {
        excludedTables.V(excludedName.ToLower(), (object)true);
      }

      PropertyReader reader = new PropertyReader(null);
      foreach (IConfigSource row in rows) {
        string tableType = row.pi("TableType");
        if (tableTypes != null) {
          // When types are requested, rows with a blank TableType or a type that StringUtil.NQ
          // does not find in tableTypes are dropped.
          if (StringUtil.IsBlank(tableType) || !StringUtil.NQ(tableTypes, tableType)) {
            continue;
          }
        }

        string catalogName = row.pi("BaseCatalogName");
        string schemaName = row.pi("BaseSchemaName");
        string tableName = row.pi("TableName");
        string description = row.pi("Description");
        bool isHidden = StringUtil.ParseBool(row.pi("IsHidden"), false);
        bool catalogMatches = (catalog == null) || (catalogName == null) || StringHelper.w(catalog, catalogName);
        bool schemaMatches = (schema == null) || (schemaName == null) || StringHelper.w(schema, schemaName);
        if (catalogMatches && schemaMatches) {
          // SupportGetDeleted defaults to true and is forced to false for tables in the exclusion
          // set.
          bool supportGetDeleted = StringUtil.ParseBool(row.pi("SupportGetDeleted"), true);
          if (supportGetDeleted) {
            string key = StringUtil.ld(tableName);
            if (excludedTables.ContainsKey((object)key)) {
              supportGetDeleted = false;
            }
          }

          // The row is rewritten before the reader runs, so the attribute list carries the
          // adjusted SupportGetDeleted value.
          row.Sl("SupportGetDeleted", supportGetDeleted ? "true" : "false");
          ItemList2<string> attributes = (ItemList2<string>)reader.e(row);
          tables.Add(new TableInfo(this.GetDefaultSchema(catalogName), this.GetDefaultSource(schemaName), tableName, tableType, null, description, isHidden, attributes));
        }
      }

      return tables.ToTypedArray(typeof(TableInfo));
    } else {
      return null;
    }
  }

  /// <summary>
  /// Returns null when sys_tables is missing, letting CreateCommand fall back to the parent.
  /// </summary>
  private CacheReader ExecuteCreateTable(PlanOwner plan) {
    SqlStatement statement = plan.O();
    string path = GetScriptPath("sys_tables");
    if (!StringUtil.IsBlank(path)) {
      CallStatement create = statement.AsCall();
      ConnectionSettings settings = new ConnectionSettings();
      settings.V("table", create.t());
      settings.V("query", statement.GetSourceText());
      AddColumnDefinitions(settings, create.V(), false);
      bool skipChecks = false;
      // The checks below are skipped when the connection's Sh("create") returns true.
      if (this.connection.Sh("create")) {
        skipChecks = true;
      }

      if (!skipChecks) {
        IConfigSource info = this.ExecuteSchemaQuery(path, true).GetItem(0);
        string methods = info.pi("info:methods");
        // The script's declared methods must include "post", compared case-insensitively, or
        // CREATE TABLE is rejected.
        if ((methods == null) || !methods.ToLower().Contains("post")) {
          throw ErrorFactory3.I((ErrorCode)9, "The query cannot be executed: [CREATE TABLE] is not supported.");
        }

        TableCollection existing = this.connection.M((string)null, (string)null, create.t());
        if (existing.G() > 0) {
          // For an existing table, create.f() selects an empty result instead of the "already
          // exists" error.
          if (create.f()) {
            return new CommandResultBuilder(this.connection, null).n(new ColumnDefinition[0], new ValueList<CookieCollection>()).O();
          } else {
            throw ErrorFactory3.I((ErrorCode)9, "The table [{0}] already exists.", create.t());
          }
        }
      }

      QueryRequest request = new IProcedureAware(this.connection, new PlanOwner(statement, 1, (string)null, (string)null));
      try {
        ExecuteSelect(request, request.kk(), null, 0, path, settings, 1, (AuthRequestMode)2);
        return new CommandResultBuilder(this.connection, null).V(0).O();
      } finally {
        // request.kT() runs in finally, so it happens whether or not the script throws.
        request.kT();
      }
    } else {
      return null;
    }
  }

  private CacheReader ExecuteDropTable(PlanOwner plan) {
    SqlStatement statement = plan.O();
    string path = GetScriptPath("sys_tables");
    if (!StringUtil.IsBlank(path)) {
      LocalViewDefinition drop = statement.AsThrow();
      ConnectionSettings settings = new ConnectionSettings();
      settings.V("table", drop.t());
      settings.V("query", statement.GetSourceText());
      bool skipChecks = false;
      if (this.connection.Sh("drop")) {
        skipChecks = true;
      }

      if (!skipChecks) {
        IConfigSource info = this.ExecuteSchemaQuery(path, true).GetItem(0);
        string methods = info.pi("info:methods");
        // DROP TABLE requires "delete" among the script's declared methods.
        if ((methods == null) || !methods.ToLower().Contains("delete")) {
          throw ErrorFactory3.I((ErrorCode)9, "The query cannot be executed: [DROP TABLE] is not supported.");
        }

        ObjectName name = drop.NN();
        TableCollection existing = this.connection.M(name.V(), name.n(), name.H());
        if (existing.G() <= 0) {
          if (drop.f()) {
            // For a missing table, drop.f() selects a result built with -1 instead of the "does
            // not exist" error.
            return new CommandResultBuilder(this.connection, null).V(-1).O();
          } else {
            throw ErrorFactory3.I((ErrorCode)9, "The table [{0}] does not exist.", drop.t());
          }
        }
      }

      QueryRequest request = new IProcedureAware(this.connection, new PlanOwner(statement, 1, (string)null, (string)null));
      try {
        ExecuteSelect(request, request.kk(), null, 0, path, settings, 3, (AuthRequestMode)2);
        return new CommandResultBuilder(this.connection, null).V(0).O();
      } finally {
        request.kT();
      }
    } else {
      return null;
    }
  }

  private CacheReader ExecuteAlterTable(PlanOwner plan) {
    SqlStatement statement = plan.O();
    string fileName = "sys_tables.rsd";
    string path = StringUtil.I(this.connection.nb(), fileName);
    // Unlike create and drop, this handler checks the file itself through ContentDetector and the
    // database kind, not through GetScriptPath.
    if (new ContentDetector(path).w() || GetDatabaseKind().a(fileName)) {
      ContinueStatement alter = statement.AsContinue();
      ConnectionSettings settings = new ConnectionSettings();
      settings.V("table", alter.t());
      settings.V("query", statement.GetSourceText());
      isy change = alter.w();
      // Only the three change kinds 0, 1 and 2 set alteroption; any other kind leaves it unset.
      switch (change.Nu()) {
        case (ilM)0:
          settings.V("alteroption", "ADD COLUMN");
          break;
        case (ilM)1:
          settings.V("alteroption", "ALTER COLUMN");
          break;
        case (ilM)2:
          settings.V("alteroption", "DROP COLUMN");
          break;
      }

      AddColumnDefinitions(settings, change.NB(), change.Nu() == (ilM)2);
      bool skipChecks = false;
      if (this.connection.Sh("alter")) {
        skipChecks = true;
      }

      if (!skipChecks) {
        IConfigSource info = this.ExecuteSchemaQuery(fileName, true).GetItem(0);
        string methods = info.pi("info:methods");
        // ALTER TABLE requires "merge" among the script's declared methods.
        if ((methods == null) || !methods.ToLower().Contains("merge")) {
          throw ErrorFactory3.I((ErrorCode)9, "The query cannot be executed: [ALTER TABLE] is not supported.");
        }

        ObjectName name = alter.NN();
        TableCollection existing = this.connection.M(name.V(), name.n(), name.H());
        if (existing.G() <= 0) {
          // For a missing table, alter.s() selects an empty result instead of the error.
          if (alter.s()) {
            return new CommandResultBuilder(this.connection, null).n(new ColumnDefinition[0], new ValueList<CookieCollection>()).O();
          } else {
            throw ErrorFactory3.I((ErrorCode)9, "The table [{0}] does not exist.", alter.t());
          }
        }
      }

      QueryRequest request = new IProcedureAware(this.connection, new PlanOwner(statement, 1, (string)null, (string)null));
      try {
        ExecuteSelect(request, request.kk(), null, 0, fileName, settings, 2, (AuthRequestMode)2);
        return new CommandResultBuilder(this.connection, null).V(0).O();
      } finally {
        request.kT();
      }
    } else {
      return null;
    }
  }

  /// <summary>
  /// Fields of each ColumnSpec are copied into nine parallel lists, where index i in every list
  /// describes the same column. Boolean fields become "true" or "false". A null column list leaves
  /// the settings untouched.
  /// </summary>
  private static void AddColumnDefinitions(ConnectionSettings settings, BufferList<ColumnSpec> columns, bool isDrop) {
    if (columns != null) {
      ItemList2<string> columnNames = new ItemList2<string>();
      ItemList2<string> dataTypes = new ItemList2<string>();
      ItemList2<string> scriptTypes = new ItemList2<string>();
      ItemList2<string> keyFlags = new ItemList2<string>();
      ItemList2<string> columnSizes = new ItemList2<string>();
      ItemList2<string> scales = new ItemList2<string>();
      ItemList2<string> nullableFlags = new ItemList2<string>();
      ItemList2<string> defaults = new ItemList2<string>();
      ItemList2<string> autoIncrements = new ItemList2<string>();
      foreach (ColumnSpec column in columns) {
        columnNames.Add(column.C);
        dataTypes.Add(column.d);
        scriptTypes.Add(column.A);
        keyFlags.Add(column.ccy ? "true" : "false");
        columnSizes.Add(column.e);
        scales.Add(column.b);
        nullableFlags.Add(column.V ? "true" : "false");
        defaults.Add(column.q);
        autoIncrements.Add(column.M);
      }

      settings.V("columnname", columnNames);
      settings.V("datatype", dataTypes);
      settings.V("rsbdatatype", scriptTypes);
      settings.V("iskey", keyFlags);
      settings.V("columnsize", columnSizes);
      settings.V("scale", scales);
      settings.V("isnullable", nullableFlags);
      settings.V("columndefault", defaults);
      settings.V("autoincrement", autoIncrements);
    }
  }

  /// <summary>
  /// Builds a flat list of alternating names and values from the names returned by YY(). A name is
  /// included only when ST(name, 0) is not null, so the list always has even length.
  /// </summary>
  private static ItemList2<string> CollectAttributes(IConfigSource source) {
    string[] names = source.YY();
    ItemList2<string> result = new ItemList2<string>();
    foreach (string name in names) {
      if (source.ST(name, 0) != null) {
        result.Add(name);
        result.Add(source.ST(name, 0));
      }
    }

    return result;
  }

  /// <summary>
  /// Lazy initialization of the shared key list used by BuildColumns.
  /// </summary>
  private static void EnsureColumnKeys() {
    if (columnKeys == null) {
      columnKeys = new string[]{"IsKey", "IsReadOnly", "IsDBGenerated", "IsAutoIncrement", "NumericScale", "ColumnSize", "IsNullable", "TableName", "IsOwnedByDB", "IsHidden", "ColumnName", "BaseCatalogName", "BaseSchemaName", "Description", "References", "DataTypeName", "decimal_digits", "scale"};
    }
  }

  private void GenerateSchemaFile(string catalog, string schema, string table) {
    // The operation is refused outright unless option bit 11 is set. This check sits outside the
    // try blocks, so its exception reaches the caller.
    if ((options.hF() & OperationFlags.Bit11) == 0) {
      throw ErrorFactory3.I((ErrorCode)9, "The provider does not allow the \"{0}\" operation.", "CREATE SCHEMA");
    }

    string operation = "CreateSchema";
    string fileName = table + ".rsd";
    try {
      ColumnSourceKind sourceKind = MetadataHelpers.GetColumnSourceKind(this.connection.nb(), GetDatabaseKind(), table);
      // When MetadataHelpers.GetColumnSourceKind returns kind 2, nothing is generated. An
      // exception from that lookup is swallowed, and generation then goes ahead.
      if (sourceKind == (ColumnSourceKind)2) {
        return;
      }
    } catch (System.Exception) {
    }

    ConnectionSettings settings = new ConnectionSettings();
    string fileNameKey = "FileName";
    string location = this.connection.nb();
    // When StringUtil.TW rejects the location, StringUtil.Td is called with it before the file
    // name is set.
    if (!StringUtil.TW(location)) {
      StringUtil.Td(location);
    }

    settings.V("TableName", table);
    settings.V(fileNameKey, StringUtil.I(location, fileName));
    if (this.connection.Bz((ContextKey)160)) {
      if (StringUtil.IsBlank(schema)) {
        // When schema use is on, a blank schema falls back to the connection's "schema" setting,
        // and it is sent only if still non-blank. Catalog is handled the same way below.
        schema = this.connection.lv("schema");
      }

      if (!StringUtil.IsBlank(schema)) {
        settings.V("SchemaName", schema);
      }
    }

    if (this.connection.Bz((ContextKey)159)) {
      if (StringUtil.IsBlank(catalog)) {
        catalog = this.connection.lv("catalog");
      }

      if (!StringUtil.IsBlank(catalog)) {
        settings.V("CatalogName", catalog);
      }
    }

    try {
      // Failures of the CreateSchema.rsb run are logged and not rethrown, so one failing table
      // does not stop a batch in GenerateSchemaFiles.
      ExecuteSelect(null, null, null, 0, operation + ".rsb", settings, 1, (AuthRequestMode)2);
    } catch (System.Exception ex) {
      this.connection.@do(0, LogEntry.InfoConnection, StringUtil.GetExceptionMessage(ex));
    }
  }

  private void GenerateSchemaFiles(string catalog, string schema) {
    TableCollection tables = new TableCollection();
    TableCollection views = new TableCollection();
    try {
      // A failure to list tables or views is logged, and the empty collection created above is
      // kept, so generation continues with what was listed.
      tables = this.connection.V(catalog, schema, null, false);
    } catch (System.Exception ex) {
      this.connection.hi().dh(0, LogEntry.InfoGeneral, ex);
    }

    try {
      views = this.connection.n(catalog, schema, null, false);
    } catch (System.Exception ex) {
      this.connection.hi().dh(0, LogEntry.InfoGeneral, ex);
    }

    for (int i = 0; i < tables.G(); i++) {
      TableInfo table = tables.GetTableAt(i);
      // Only entries whose type StringUtil.NS matches against "TABLE" are generated in this loop;
      // the views loop below does the same with "VIEW".
      if (StringUtil.NS("TABLE", table.D())) {
        GenerateSchemaFile(table.G(), table.r(), table.M());
      }
    }

    for (int i = 0; i < views.G(); i++) {
      TableInfo view = views.GetTableAt(i);
      if (StringUtil.NS("VIEW", view.D())) {
        GenerateSchemaFile(view.G(), view.r(), view.M());
      }
    }
  }
}
}

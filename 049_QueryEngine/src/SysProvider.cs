/*
 * Implements connection, transaction and metadata operations by running named .rsd scripts
 * (sys_transaction, sys_catalogs, sys_tables, sys_tablecolumns and others) and turning the rows
 * they return into descriptor arrays. FindScript turns each script name into a path. When a script
 * is absent, most methods hand the call to the fallback object, and several metadata methods merge
 * rows from both. CREATE, DROP and ALTER TABLE statements go to the sys_tables script, and other
 * statements go to sys_data or sys_call. GetIndexes and EnsureOpen can also write per-table schema
 * files, guarded by the generatingSchema flag and an optional schema lock.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine {
  internal class SysProvider : CredentialManagerBase {
    /// <summary>
    /// Key names handed to the NameCollector in BuildColumns. The field is static, so
    /// EnsureColumnKeys fills it once and every instance then shares the same array.
    /// </summary>
    private static string[] columnKeys;
    /// <summary>
    /// Re-entrancy guard for schema-file generation. While it is true, GetIndexes and EnsureOpen
    /// skip their generation step, so a nested call reached while files are being written does not
    /// start generation again. Both methods clear it in a finally block.
    /// </summary>
    private bool generatingSchema = false;

    /// <summary>
    /// The options object is cast to IConnectionSettings before it reaches the base constructor, so
    /// it must implement that interface or construction throws InvalidCastException.
    /// </summary>
    public SysProvider(AdapterOptions options, BaseProvider provider) : base((IConnectionSettings)options, provider) {
    }

    /// <summary>
    /// Appends ".rsd" to the name and asks the synchronized source for its location; for example
    /// "sys_tables" is looked up as "sys_tables.rsd". It returns null when no location is found,
    /// and callers treat a null or empty result as "script not available", which usually sends them
    /// to the fallback.
    /// </summary>
    private string FindScript(string name) {
      string fileName = name + ".rsd";
      SourceLocation location = AcquireLockAndSync().FindSource(fileName);
      if (location == null) return null;
      return StringUtil.ResolvePath(location.Content, fileName);
    }
    
    /// <summary>
    /// Reports the autocommit state rather than testing a session. With sys_transaction present it
    /// runs the script with Verb GETAUTOCOMMIT and reads "autocommit" from the first row. An empty
    /// or null row set yields true, and so does a missing script with no fallback.
    /// </summary>
    public override bool HasValidSession() {
      string script = FindScript("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(script)) {
        HeaderCollection parameters = new HeaderCollection();
        parameters.Set("Verb", "GETAUTOCOMMIT");
        TypedList<ColumnSpec2> rows = this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Query);
        // The second argument to ToBool is used when the value is absent or cannot be read, so an
        // unreadable autocommit column counts as enabled.
        if ((rows != null) && (rows.CountItems() > 0)) return StringUtil.ToBool(rows.GetAt(0).GetValue("autocommit"), true);
      } else {
        // The fallback is consulted only when the script is missing. When the script exists, its
        // answer is final even if it returned no rows.
        if (fallback != null) return fallback.HasValidSession();
      }
      return true;
    }
    
    /// <summary>
    /// Switches autocommit through sys_transaction with Verb SETAUTOCOMMIT. The flag is passed as
    /// the literal string "true" or "false", because the script receives only string parameters
    /// here.
    /// </summary>
    public override void SetEnabled(bool enabled) {
      string script = FindScript("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(script)) {
        HeaderCollection parameters = new HeaderCollection();
        parameters.Set("Verb", "SETAUTOCOMMIT");
        parameters.Set("AutoCommit", enabled ? "true" : "false");
        this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Query);
      } else {
        if (fallback != null) fallback.SetEnabled(enabled);
      }
    }
    
    /// <summary>
    /// Despite the name, this starts a transaction: sys_transaction is run with Verb BEGIN. As in
    /// the sibling methods, the fallback is called only when the script cannot be found, never in
    /// addition to it.
    /// </summary>
    public override void Reconnect() {
      string script = FindScript("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(script)) {
        HeaderCollection parameters = new HeaderCollection();
        parameters.Set("Verb", "BEGIN");
        this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Query);
      } else {
        if (fallback != null) fallback.Reconnect();
      }
    }
    
    /// <summary>
    /// Commits the current transaction by running sys_transaction with Verb COMMIT, or delegates to
    /// the fallback when no script exists.
    /// </summary>
    public override void Disconnect() {
      string script = FindScript("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(script)) {
        HeaderCollection parameters = new HeaderCollection();
        parameters.Set("Verb", "COMMIT");
        this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Query);
      } else {
        if (fallback != null) fallback.Disconnect();
      }
    }
    
    /// <summary>
    /// Rolls back by running sys_transaction with Verb ROLLBACK. With neither a script nor a
    /// fallback, the call does nothing.
    /// </summary>
    public override void Close() {
      string script = FindScript("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(script)) {
        HeaderCollection parameters = new HeaderCollection();
        parameters.Set("Verb", "ROLLBACK");
        this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Query);
      } else {
        if (fallback != null) fallback.Close();
      }
    }
    
    /// <summary>
    /// No script is consulted. The id comes only from the fallback, and -1 is returned when there
    /// is none.
    /// </summary>
    public override int GetSessionId() {
      if (fallback != null) return fallback.GetSessionId();
      return -1;
    }
    
    /// <summary>
    /// Maps an isolation level code to the name the sys_transaction script expects, for example
    /// 4096 to READ COMMITTED and 1048576 to SERIALIZABLE. The mapping happens before RunScript, so
    /// an unsupported code throws without the script ever running.
    /// </summary>
    public override void SetTimeout(int level) {
      string script = FindScript("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(script)) {
        HeaderCollection parameters = new HeaderCollection();
        parameters.Set("Verb", "SETISOLATIONLEVEL");
        switch (level) {
        case 256: parameters.Set("IsolationLevel", "READ UNCOMMITTED"); break;
        // -1 shares the branch of 65536, so passing -1 requests REPEATABLE READ.
        case -1:
        case 65536: parameters.Set("IsolationLevel", "REPEATABLE READ"); break;
        case 4096: parameters.Set("IsolationLevel", "READ COMMITTED"); break;
        case 1048576: parameters.Set("IsolationLevel", "SERIALIZABLE"); break;
        // Any other code fails here with a ConnectionException-coded error, and the fallback is
        // not tried because the script exists.
        default: throw new SinkException("ConnectionException", ErrorFactory.Format("Feature is not supported.", new object[0]));
        }
        this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Query);
      } else {
        if (fallback != null) fallback.SetTimeout(level);
      }
    }
    
    /// <summary>
    /// Intentionally empty: there is no script verb or fallback call behind this operation.
    /// </summary>
    public override void Reset() {
    }
    
    /// <summary>
    /// Builds the catalog list. Fallback entries come first, then one TypeNameKey per sys_catalogs
    /// row, made of its BaseCatalogName and the collected attributes. The script runs in Metadata
    /// mode with no parameters.
    /// </summary>
    public override TypeNameKey[] GetColumns() {
      TypedList<TypeNameKey> result = new TypedList<TypeNameKey>();
      if (fallback != null) {
        TypeNameKey[] inherited = fallback.GetColumns();
        if (inherited != null) foreach (TypeNameKey item in inherited) result.Add(item);
      }
      // The script is mandatory here: if it is missing, the method throws even when the fallback
      // already supplied entries, and those entries are discarded.
      string script = FindScript("sys_catalogs");
      if (!StringUtil.IsNullOrEmpty(script)) {
        TypedList<ColumnSpec2> rows = this.RunScript(null, null, null, 0, script, null, 0, AccessMode.Metadata);
        if (rows != null) {
          NameCollector collector = new NameCollector(null);
          using (Cursor2<ColumnSpec2> cursor = rows.CreateEnumerator()) while (cursor.MoveNext()) {
            ColumnSpec2 row = cursor.Current;
            string catalog = row.GetValue("BaseCatalogName");
            TypedList<string> attributes = collector.CollectNames(row);
            result.Add(new TypeNameKey(catalog, attributes));
          }
        }
      } else throw ErrorFactory.CreateException("ConnectionException", "Invalid object name '{0}'.", new object[] {"sys_catalogs.rsd"});
      return result.ToTypedArray(typeof(TypeNameKey));
    }
    
    /// <summary>
    /// Builds the schema list. Fallback entries come first, then one NamedDescriptor per
    /// sys_schemas row. The catalog filter is sent to the script only when it is non-null, so a
    /// null catalog asks for schemas of every catalog.
    /// </summary>
    public override NamedDescriptor[] GetTables(string catalog) {
      TypedList<NamedDescriptor> result = new TypedList<NamedDescriptor>();
      if (fallback != null) {
        NamedDescriptor[] inherited = fallback.GetTables(catalog);
        if (inherited != null) foreach (NamedDescriptor item in inherited) result.Add(item);
      }
      // The attributes here come from CollectAttributes as alternating name/value pairs, unlike
      // GetColumns, which uses NameCollector. As in GetColumns, a missing script throws.
      string script = FindScript("sys_schemas");
      if (!StringUtil.IsNullOrEmpty(script)) {
        HeaderCollection parameters = new HeaderCollection();
        if (catalog != null) parameters.Set("CatalogName", catalog);
        TypedList<ColumnSpec2> rows = this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Metadata);
        if (rows !=null) {
          using (Cursor2<ColumnSpec2> cursor = rows.CreateEnumerator()) while (cursor.MoveNext()) {
            ColumnSpec2 row = cursor.Current;
            TypedList<string> attributes = CollectAttributes(row);
            result.Add(new NamedDescriptor(row.GetValue("BaseCatalogName"), row.GetValue("BaseSchemaName"), attributes));
          }
        }
      } else throw ErrorFactory.CreateException("ConnectionException", "Invalid object name '{0}'.", new object[] {"sys_schemas.rsd"});
      return result.ToTypedArray(typeof(NamedDescriptor));
    }

    /// <summary>
    /// Lists tables through QueryTables. Any non-null array from the script wins, even an empty
    /// one. The fallback is asked only when sys_tables is missing and QueryTables therefore returns
    /// null, and the result is an empty array when neither source exists.
    /// </summary>
    public override CacheKey[] GetProcedures(string catalog, string schema, string table, string[] tableTypes) {
      CacheKey[] tables = QueryTables(catalog, schema, table, tableTypes);
      if (tables !=null) return tables;
      if (fallback != null) return fallback.GetProcedures(catalog, schema, table, tableTypes);
      return new CacheKey[] {};
    }
    
    /// <summary>
    /// Returns column metadata for one table, or for all tables when table is null. It then may
    /// write schema files when GenerateSchemaFiles is "OnUse" and _ignore_generateschemafiles is
    /// false. The caller never receives null; an empty array stands for no columns.
    /// </summary>
    public override ColumnMetadata[] GetIndexes(string catalog, string schema, string table) {
      ColumnMetadata[] columns = QueryTableColumns(catalog, schema, table);
      if (null == columns) {
        if (fallback != null) columns = fallback.GetIndexes(catalog, schema, table);
      }
      // The guard keeps a nested metadata call made while schema files are being written from
      // generating them a second time.
      if (generatingSchema == false) {
        bool locked = false;
        try {
          generatingSchema = true;
          string mode = Connection.GetProperty("GenerateSchemaFiles");
          bool ignore = Connection.GetBoolProperty("_ignore_generateschemafiles", false);
          if (StringUtil.EqualsIgnoreCase("OnUse", mode) && ignore == false) {
            // The lock is entered only when GetHolder returns non-null. The locked flag records
            // whether Exit is owed, so the finally block never exits a lock that was not entered.
            if (GetSchemaLock().GetHolder() != null) {
              GetSchemaLock().Enter();
              locked = true;
            }
            // With no table named, the column list covers many tables, and the loop writes one
            // file per table instead of one per column.
            if (table == null) {
              string lastName = null;
              string lastQualifier = null;
              string lastSchema = null;
              // columns can be null here when neither the script nor the fallback produced a
              // result; that is read as an empty list.
              foreach (ColumnMetadata column in columns ?? new ColumnMetadata[0]) {
                // Only consecutive duplicates are collapsed, by comparing schema name, qualifier
                // and name with the previous column. Column groups A, A, B, A therefore produce
                // calls for A, B and A, and the second call for A relies on CreateSchemaFile
                // returning early when the file already exists.
                if (!(StringUtil.AreEqual(lastSchema, column.GetSchemaName()) && StringUtil.AreEqual(lastQualifier, column.GetQualifier()) && StringUtil.AreEqual(lastName, column.GetName()))) {
                  CreateSchemaFile(column.GetName(), column.GetQualifier(), column.GetSchemaName());
                  lastName = column.GetName();
                  lastQualifier = column.GetQualifier();
                  lastSchema = column.GetSchemaName();
                }
              }
            } else CreateSchemaFile(catalog, schema, table);
          }
        } finally {
          // Runs even when CreateSchemaFile throws, for example when the provider lacks the
          // create-schema flag, so the lock is released and later calls can generate files again.
          if (locked) GetSchemaLock().Exit();
          generatingSchema = false;
        }
      }
      // Converts a null from both the script and the fallback into an empty array.
      if (columns != null) return columns;
      else return new ColumnMetadata[] {};
    }
    
    /// <summary>
    /// No sys script supplies foreign keys. The answer comes only from the fallback, and null is
    /// returned when there is none.
    /// </summary>
    public override IndexDefinition[] GetForeignKeys(string catalog, string schema, string table) {
      if (fallback != null) return fallback.GetForeignKeys(catalog, schema, table);
      return null;
    }
    
    /// <summary>
    /// Statistics come only from the fallback, and the method returns null without one.
    /// </summary>
    public override FieldDefinition[] GetStatistics(string catalog, string schema, string table, int kind) {
      FieldDefinition[] result = null;
      if (fallback != null)  result = fallback.GetStatistics(catalog, schema, table, kind);
      return result;
    }
    
    /// <summary>
    /// Lists index columns from the sys_indexes script, not views. Each non-null filter argument
    /// becomes a script parameter. Without the script the method throws a DataException and never
    /// consults the fallback.
    /// </summary>
    public override ColumnSpec[] GetViews(string catalog, string schema, string table) {
      TypedList<ColumnSpec> result = new TypedList<ColumnSpec>();
      string script = FindScript("sys_indexes");
      if (!StringUtil.IsNullOrEmpty(script)) {
        TypedList<ColumnSpec2> rows = null;
        HeaderCollection parameters = new HeaderCollection();
        if (catalog != null) parameters.Set("CatalogName", catalog);
        if (schema != null) parameters.Set("SchemaName", schema);
        if (table != null) parameters.Set("TableName", table);
        try {
          rows = this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Query);
        } catch (SinkException error) {
          // A "404" error code is rewrapped with a hint about identifier case only when the
          // connection treats identifiers as case-sensitive. Every other failure is rethrown
          // unchanged. The same handling appears in each query method below.
          bool caseSensitive = Connection.GetBool(SettingKey.CaseSensitiveIdentifiers, false);
          if (caseSensitive && StringUtil.AreEqual("404", error.GetCode())) throw ErrorFactory.Wrap(error.GetCode(), error.GetFullMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", error, new object[] {ProviderConfig.DataSource});
          throw;
        }
        bool supportsSchemas = Connection.IsEnabled(SettingKey.SupportsSchemas);
        bool supportsCatalogs = Connection.IsEnabled(SettingKey.SupportsCatalogs);
        // Maps each index name to the last column position given to it, so consecutive columns of
        // one index are numbered 0, 1, 2 and so on. For rows idx1/a, idx1/b, idx2/c the positions
        // are 0, 1 and 0.
        SynchronizedTable<string, int> positions = new SynchronizedTable<string, int>();
        int position = 0;
        using (Cursor2<ColumnSpec2> cursor = rows.CreateEnumerator()) while (cursor.MoveNext()) {
          ColumnSpec2 row = cursor.Current;
          // Each row starts from the connection defaults. The row's catalog replaces the default
          // when schemas or catalogs are supported, but the row's schema replaces it only when
          // schemas are supported.
          string rowCatalog = Connection.GetDefaultCatalog();
          string rowSchema = Connection.GetDefaultSchema();
          if (supportsSchemas || supportsCatalogs) {
            if (row.GetValue("BaseCatalogName") != null) rowCatalog = row.GetValue("BaseCatalogName");
            if (supportsSchemas &&  row.GetValue("BaseSchemaName")  != null) rowSchema = row.GetValue("BaseSchemaName");
          }
          // This overwrites the table parameter itself, so a row without TableName inherits the
          // name from the previous row that had one, or the caller's argument if no row had one
          // yet.
          if (row.GetValue("TableName") != null) table = row.GetValue("TableName");
          string columnName = row.GetValue("ColumnName");
          string indexName = row.GetValue("IndexName");
          // 3 is the index type used when IndexType is missing or cannot be parsed as an integer.
          int indexType = StringUtil.ParseInt(row.GetValue("IndexType"), 3);
          bool isKey = StringUtil.ToBool(row.GetValue("IsKey"), false);
          // A key column is always reported as unique, whatever IsUnique says.
          bool isUnique = isKey || StringUtil.ToBool(row.GetValue("IsUnique"), false);
          // For an unnamed index, key columns all receive the same generated name built with
          // "PRIMARYKEY", so they share one index and get consecutive positions. Each non-key
          // column gets a name built from its own column name.
          if (StringUtil.IsNullOrEmpty(indexName)) indexName = ColumnBinder.BuildIndexName(rowCatalog, rowSchema, table, isKey ? "PRIMARYKEY" : columnName);
          if (positions.ContainsKey(indexName)) position = positions.GetItem(indexName) + 1;
          else position = 0;
          string sortOrder = row.GetValue("IndexSortOrder");
          // A missing sort order is reported as "A".
          if (sortOrder == null) sortOrder = "A";
          // Stores the position just assigned, so the next row with the same index name reads it
          // back and continues the count.
          positions.Swap(indexName, position);
          result.Add(new ColumnSpec(NormalizeCatalog(rowCatalog), NormalizeSchema(rowSchema), table, indexName, columnName, isUnique, isKey, indexType, sortOrder, position, null));
        }

        return result.ToTypedArray(typeof(ColumnSpec));
      } 
      else throw new DataException("Get_indexes is not supported.");
      
    }
    
    /// <summary>
    /// Lists procedures from sys_sps and then appends the fallback's entries. The order is the
    /// reverse of GetColumns and GetTables, and a missing script is not an error here; the result
    /// is then only the fallback's list, or empty.
    /// </summary>
    public override ModuleDescriptor[] GetFunctions(string catalog, string schema, string procedure) {
      TypedList<ModuleDescriptor> result = new TypedList<ModuleDescriptor>();
      string script = FindScript("sys_sps");
      if (!StringUtil.IsNullOrEmpty(script)) {
        TypedList<ColumnSpec2> rows = null;
        HeaderCollection parameters = new HeaderCollection();
        if (catalog != null) parameters.Set("CatalogName", catalog);
        if (schema != null) parameters.Set("SchemaName", schema);
        if (procedure != null) parameters.Set("ProcedureName", procedure);
        try {
          rows = this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Query);
        } catch (SinkException error) {
          bool caseSensitive = Connection.GetBool(SettingKey.CaseSensitiveIdentifiers, false);
          if (caseSensitive && StringUtil.AreEqual("404", error.GetCode())) throw ErrorFactory.Wrap(error.GetCode(), error.GetFullMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", error, new object[] {ProviderConfig.DataSource});
          throw;
        }
        NameCollector collector = new NameCollector(null);
        using (Cursor2<ColumnSpec2> cursor = rows.CreateEnumerator()) while (cursor.MoveNext()) {
          ColumnSpec2 row = cursor.Current;
          string rowCatalog = row.GetValue("BaseCatalogName");
          string rowSchema = row.GetValue("BaseSchemaName");
          string name = row.GetValue("ProcedureName");
          string type = row.GetValue("ProcedureType");
          if (StringUtil.IsNullOrEmpty(type)) type = "PROCEDURE";
          string description = row.GetValue("Description");
          // The catalog and schema filters are applied again to the returned rows: a row passes
          // when either the filter or the row's value is null, or when the two match as
          // identifiers.
          bool catalogMatches = catalog == null || rowCatalog == null || StringUtil2.EqualsIdentifier(catalog, rowCatalog);
          bool schemaMatches = schema == null || rowSchema == null || StringUtil2.EqualsIdentifier(schema, rowSchema);
          if (catalogMatches && schemaMatches) {
            TypedList<string> attributes = collector.CollectNames(row);
            result.Add(new ModuleDescriptor(NormalizeCatalog(rowCatalog), NormalizeSchema(rowSchema), name, type, description, attributes));
          }
        }
      }
      // The fallback's procedures are added without removing duplicates, so a procedure known to
      // both sources appears twice.
      if (fallback != null) {
        ModuleDescriptor[] inherited = fallback.GetFunctions(catalog, schema, procedure);
        if (inherited !=null) foreach (ModuleDescriptor item in inherited) result.Add(item);
      }
      return result.ToTypedArray(typeof(ModuleDescriptor));
    }
    
    /// <summary>
    /// Lists procedure parameters from sys_spparams. When the script exists its rows are final, and
    /// the fallback is used only when the script is missing. The result is empty when neither
    /// exists.
    /// </summary>
    public override ScanSettings[] GetTypes(string catalog, string schema, string procedure) {
      string script = FindScript("sys_spparams");
      if (!StringUtil.IsNullOrEmpty(script)) {
        HeaderCollection parameters = new HeaderCollection();
        ColumnSpec2 info = SchemaFactory.CreateReader();
        info.SetValue("description", "Stored procedure listing from sys script.");
        if (procedure != null) parameters.Set("ProcedureName", procedure);
        if (catalog != null) parameters.Set("CatalogName", catalog);
        if (schema != null) parameters.Set("SchemaName", schema);
        TypedList<ColumnSpec2> rows = null;
        try {
          rows = this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Query);
        } catch (SinkException error) {
          bool caseSensitive = Connection.GetBool(SettingKey.CaseSensitiveIdentifiers, false);
          if (caseSensitive && StringUtil.AreEqual("404", error.GetCode())) throw ErrorFactory.Wrap(error.GetCode(), error.GetFullMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", error, new object[] {ProviderConfig.DataSource});
          throw;
        }
        // ordinal counts only accepted rows across the whole result and is not reset per
        // procedure. Two parameters of P1 followed by one of P2 receive 0, 1 and 2.
        int ordinal = 0;
        TypedList<ScanSettings> result = new TypedList<ScanSettings>();
        NameCollector collector = new NameCollector(null);
        using (Cursor2<ColumnSpec2> cursor = rows.CreateEnumerator()) while (cursor.MoveNext()) {
          ColumnSpec2 row = cursor.Current;
          string rowCatalog = row.GetValue("BaseCatalogName");
          string rowSchema = row.GetValue("BaseSchemaName");
          string procedureName = row.GetValue("ProcedureName");
          // Rows without a procedure name are skipped and do not advance the ordinal.
          if (!StringUtil.IsNullOrEmpty(procedureName)) {
            string parameterName = row.GetValue("ParameterName");
            string direction = row.GetValue("Direction");
            string dataType = row.GetValue("DataTypeName");
            string columnSize = row.GetValue("ColumnSize");
            // A missing column size is passed on as "2000".
            if (StringUtil.IsNullOrEmpty(columnSize)) columnSize = "2000";
            string scale = row.GetValue("NumericScale");
            string description = row.GetValue("Description");
            // Parameters default to nullable and not required when these values are absent or
            // cannot be read.
            bool isNullable = StringUtil.ToBool(row.GetValue("IsNullable"), true);
            bool isRequired = StringUtil.ToBool(row.GetValue("IsRequired"), false);
            TypedList<string> attributes = collector.CollectNames(row);
            result.Add(SchemaHelper.CreateProcedureParameter(NormalizeCatalog(rowCatalog), NormalizeSchema(rowSchema), procedureName, parameterName, direction, isNullable, isRequired, dataType, columnSize, scale, description, ordinal++, attributes));
          }
        }

        return result.ToTypedArray(typeof(ScanSettings));
      }

      if (fallback != null)
      {
          return fallback.GetTypes(catalog, schema, procedure);
      }
      return new ScanSettings[] {};

    }
    
    /// <summary>
    /// Runs a parsed statement. CREATE, DROP and ALTER TABLE go to their own handlers. Everything
    /// else goes through the base ExecuteCommand with either sys_data.rsd or sys_call.rsd from the
    /// connection location. A null result from any branch, including a handler whose sys_tables
    /// script is missing, is retried on the fallback.
    /// </summary>
    public override DbConnection2 CreateStatement(ConnectionHandle handle, DataValueCollection values, int flags) {
      DbConnection2 result = null;
      SessionContext context = handle.GetOwner();
      SqlText statement = context.GetSession();
      // Values are bound into the statement unless TestFlagTwo reports the flag set. Binding
      // happens before any branch reads the statement, so the DDL handlers see the bound text too.
      if (!ColumnFlagHelper.TestFlagTwo(flags)) ColumnBinder.BindParameters(statement, values, Connection.GetBindOptions());
      if (statement.GetCreateTable() != null) result = ExecuteCreateTable(context);
      else if (statement.GetDropTable() != null) result = this.ExecuteDropTable(context);
      else if (statement.GetAlterTable() != null) result = ExecuteAlterTable(context);
      else {
        int kind = context.GetId();
        string tableName = GetTargetTableName(statement, kind);
        if (DataTypeMapper.IsObjectName(tableName)) tableName = SchemaHelper.StripObjectSuffix(tableName);
        // Only kind 1 statements that are not complex use sys_data.rsd. Complex statements and all
        // other kinds go to sys_call.rsd.
        bool useDataScript = (kind == 1) && !statement.IsComplex();
        string scriptPath;
        if (useDataScript) scriptPath = StringUtil.CombinePath(Connection.GetLocation(), "sys_data.rsd");
        else scriptPath = StringUtil.CombinePath(Connection.GetLocation(), "sys_call.rsd");
        HeaderCollection parameters;
        // Parameter source in order of precedence: passthrough gives an empty set; a simple
        // statement whose kind is not 4 gets parameters built from the values, plus the bindings
        // when the handle is a QueryInfo; with PushCriteria enabled, criteria are built from the
        // statement; otherwise the set is empty.
        if (ColumnBinder.IsPassthrough(Connection, context)) parameters = new HeaderCollection();
        else if ((context.GetId() != 4) && !statement.IsComplex()) {
          ParameterCollection bindings = null;
          if (handle is QueryInfo) {
            bindings = ((QueryInfo) handle).GetBinding();
          }
          parameters = this.BuildParameters(context, values, bindings);
        } else if (Connection.GetBool(SettingKey.PushCriteria, false)) parameters = new QueryCriteriaBuilder(Connection).BuildCriteria(context, values);
        else parameters = new HeaderCollection();
        // The target table is added to every non-null parameter set, so scripts can always read
        // "Table". A null from a builder leaves no parameters at all.
        if (parameters != null) parameters.Set("Table", tableName);
        result = base.ExecuteCommand(handle, context, values, flags, scriptPath, parameters);
      }
      // The fallback is tried only when this provider produced no result.
      if (result == null) {
        if (fallback != null) result = fallback.CreateStatement(handle, values, flags);
      }
      return result;
    }
    
    /// <summary>
    /// Tests the connection. The fallback is called first, then either a command of the configured
    /// TestCommandType type is executed in a new context, or sys_connect is run. With neither
    /// available, the method throws error "600".
    /// </summary>
    public override void BeginTransaction() {
      if (fallback != null) fallback.BeginTransaction();
      System.Type commandType = (System.Type) Connection.GetValue(SettingKey.TestCommandType);
      ICommand command = (commandType == null) ? null : (ICommand) StringUtil.CreateInstance(commandType);
      if (command != null) {
        // When a test command type is configured, the command takes the place of sys_connect
        // entirely, even if that script exists.
        RequestContext2 context = AcquireLockAndSync().CreateContext(null, null);
        context.Execute(command);
      } else {
        string script = FindScript("sys_connect");
        if (!StringUtil.IsNullOrEmpty(script)) {
          this.RunScript(null, null, null, 0, script, null, 0, AccessMode.Metadata);
        } else throw ErrorFactory.CreateException("600", "This provider does not support testing connections.", new object[0]);
      }
    }
    
    /// <summary>
    /// Opens the connection. The fallback opens first. When RunConnectScript is enabled,
    /// sys_connect.rsd runs if it exists under the connection location or among the resources.
    /// Finally, schema files may be generated when GenerateSchemaFiles is "OnStart".
    /// </summary>
    public override void EnsureOpen() {
      if (fallback != null) fallback.EnsureOpen();
      if (Connection.IsEnabled(SettingKey.RunConnectScript)) {
        string fileName = "sys_connect.rsd";
        // The path and the resource names are checked directly rather than through FindScript, and
        // the script is run by its location-based path.
        if (StringUtil.PathExists(StringUtil.CombinePath(Connection.GetLocation(), fileName)) || GetResources().Contains(fileName)) {
          string path = StringUtil.CombinePath(Connection.GetLocation(), fileName);
          this.RunScript(null, null, null, 0, path, null, 0, AccessMode.Metadata);
        }
      }
      // The same guard and lock pattern as GetIndexes, except that every table and view is covered
      // through GenerateSchemaFiles with no catalog or schema filter.
      if (generatingSchema == false) {
        bool locked = false;
        try {
          generatingSchema = true;
          string mode = Connection.GetProperty("GenerateSchemaFiles");
          bool ignore = Connection.GetBoolProperty("_ignore_generateschemafiles", false);
          if (StringUtil.EqualsIgnoreCase("OnStart", mode) && ignore == false) {
            if (GetSchemaLock().GetHolder() != null) {
              GetSchemaLock().Enter();
              locked = true;
            }
            GenerateSchemaFiles(null, null);
          }
        } finally {
          if (locked) GetSchemaLock().Exit();
          generatingSchema = false;
        }
      }
    }

    /// <summary>
    /// Despite the name, this runs the sys_disconnect script in Disconnect mode after the
    /// fallback's Commit. A missing script is silently skipped.
    /// </summary>
    public override void Commit() {
      if (fallback != null) fallback.Commit();
      try {
        string script = FindScript("sys_disconnect");
        if (!StringUtil.IsNullOrEmpty(script)) {
          HeaderCollection parameters = new HeaderCollection();
          this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Disconnect);
        }
      } catch (System.Exception error) {
        // Any failure of the disconnect script is logged at INFO and swallowed, so this method
        // throws only if the fallback's Commit does.
        Connection.Log(ExceptionFormatter.Describe(error), 0, "INFO", "Connec");
      }
    }

    /// <summary>
    /// Passes through to the base implementation unchanged. CreateStatement calls
    /// base.ExecuteCommand directly, so this override is not on that path.
    /// </summary>
    protected override DbConnection2 ExecuteCommand(ConnectionHandle handle, SessionContext context, DataValueCollection values, int flags, string scriptPath, HeaderCollection parameters) {
      DbConnection2 result = base.ExecuteCommand(handle, context, values, flags, scriptPath, parameters);
      return result;
    }
    
    /// <summary>
    /// Converts column rows into ColumnMetadata. Visible columns are numbered 0 to n-1 in row
    /// order. Hidden columns are kept only when includeHidden is set, and they are appended after
    /// the visible ones with numbering that continues. Type, size, precision and scale come from
    /// the connection's type mapper.
    /// </summary>
    internal ColumnMetadata[] BuildColumns(string tableName, TypedList<ColumnSpec2> rows, bool includeHidden) {
      TypedList<ColumnMetadata> visible = new TypedList<ColumnMetadata>();
      TypedList<ColumnMetadata> hidden = new TypedList<ColumnMetadata>();
      int ordinal = 0;
      bool supportsSchemas = Connection.IsEnabled(SettingKey.SupportsSchemas);
      bool supportsCatalogs = Connection.IsEnabled(SettingKey.SupportsCatalogs);
      bool normalize = Connection.GetBoolProperty("Normalizeschema", false);
      string catalog = Connection.GetDefaultCatalog();
      string schema = Connection.GetDefaultSchema();
      bool upperCase = Connection.UseUpperCase();
      EnsureColumnKeys();
      NameCollector collector = new NameCollector(columnKeys);
      DataTypeMapper2 mapper = Connection.GetTypeMapper();
      // catalog and schema are declared outside the loop, so a value taken from one row carries
      // over to later rows that lack BaseCatalogName or BaseSchemaName, instead of reverting to
      // the connection default.
      for (int index = 0; index < rows.CountItems(); index++) {
        ColumnSpec2 row = rows.GetAt(index);
        string dataTypeName = row.GetValue("DataTypeName");
        string typeName;
        // DataTypeName is preferred, and SystemDataType is read only when DataTypeName is null or
        // empty.
        if (StringUtil.IsNullOrEmpty(dataTypeName)) typeName = row.GetValue("SystemDataType");
        else typeName = dataTypeName;
        string references = row.GetValue("References");
        bool hasReferences = !StringUtil.IsNullOrEmpty(references);
        bool isKey = StringUtil.ToBool(row.GetValue("IsKey"), false);
        bool isReadOnly = StringUtil.ToBool(row.GetValue("IsReadOnly"), false);
        bool isGenerated = StringUtil.ToBool(row.GetValue("IsDBGenerated"), false);
        bool isAutoIncrement = StringUtil.ToBool(row.GetValue("IsAutoIncrement"), false);
        // The scale is the first non-null value among NumericScale, decimal_digits and scale. The
        // precision is likewise NumericPrecision, then precision.
        string scale = row.GetValue("NumericScale");
        if (scale == null) scale = row.GetValue("NumericScale");
        if (scale == null) scale = row.GetValue("decimal_digits");
        if (scale == null) scale = row.GetValue("scale");
        string precision = row.GetValue("NumericPrecision");
        if (precision == null) precision = row.GetValue("precision");
        string mappedType = ResolveDataType(typeName);
        string sizeText = row.GetValue("ColumnSize");
        // A "longvarchar" column always uses longVarCharSize. Otherwise a missing or unreadable
        // ColumnSize becomes -1.
        int size = StringUtil.AreEqual("longvarchar", typeName) ? longVarCharSize : ((sizeText == null) ? -1 : StringUtil.ParseInt(sizeText, -1));
        int typeCode, columnSize, columnPrecision, columnScale;
        // When ResolveDataType knows no mapping, the mapper is still run for the column size, but
        // the column is reported as "string" with type code 16 and precision and scale set to 0.
        if (mappedType == null) {
          typeCode = SchemaHelper.GetTypeCode(typeName);
          ColumnMapping mapping;
          try {
            // The last argument is true for key columns and otherwise tells whether the column has
            // a References value.
            mapping = mapper.ResolveFromObjects(typeCode, size, precision, scale, isKey ? true : hasReferences);
          } catch (System.Exception caught) {
            System.Exception error = caught;
            // Any mapper failure is rethrown as a DataTypeDescriptor SinkException that keeps the
            // original exception as its cause, which stops the whole column build.
            throw new SinkException("DataTypeDescriptor", StringUtil.GetMessage(error), error);
          }
          columnSize = mapping.ColumnSize;
          columnPrecision = 0;
          columnScale = 0;
          mappedType = "string";
          typeCode = 16;
        } else {
          typeCode = SchemaHelper.GetTypeCode(mappedType);
          ColumnMapping mapping;
          try {
            mapping = mapper.ResolveFromObjects(typeCode, size, precision, scale, isKey ? true : hasReferences);
          } catch (System.Exception caught) {
            System.Exception error = caught;
            throw new SinkException("DataTypeDescriptor", StringUtil.GetMessage(error), error);
          }
          columnSize = mapping.ColumnSize;
          columnPrecision = mapping.Precision;
          columnScale = mapping.Scale;
        }
        string nullableText = row.GetValue("IsNullable");
        if (nullableText == null) nullableText = row.GetValue("is_nullable");
        // IsNullable is read first, then is_nullable. When neither can be read, key columns
        // default to not nullable and other columns to nullable.
        bool isNullable = StringUtil.ToBool(nullableText, !isKey);
        // IsOwnedByDB defaults to false for non-key columns and to the IsReadOnly value for key
        // columns.
        bool isOwned = StringUtil.ToBool(row.GetValue("IsOwnedByDB"), (!isKey) ? false : isReadOnly);
        bool isHidden = StringUtil.ToBool(row.GetValue("IsHidden"), false);
        if (!isHidden) {
          // With Normalizeschema enabled, a row whose Normalized value is present and reads as
          // false is hidden. "false" hides the column, while an empty or missing value leaves it
          // visible.
          if (normalize) {
            string normalized = row.GetValue("Normalized");
            if (!(StringUtil.IsNullOrEmpty(normalized) || StringUtil.ToBool(normalized, true))) isHidden = true;
          }
        }
        if (includeHidden || !isHidden) {
          string rowTable;
          string columnName;
          // The catalog override applies when either schemas or catalogs are supported, and the
          // schema override only when schemas are.
          if (supportsSchemas || supportsCatalogs) {
            if (row.GetValue("BaseCatalogName") != null) catalog = row.GetValue("BaseCatalogName");
            if (supportsSchemas && row.GetValue("BaseSchemaName") != null) schema = row.GetValue("BaseSchemaName");
          }
          // A row without TableName falls back to the tableName argument, which may itself be
          // null.
          rowTable = row.GetValue("TableName");
          if (rowTable == null) rowTable = tableName;
          columnName = row.GetValue("ColumnName");
          if (upperCase) {
            if (catalog != null) catalog = catalog.ToUpper();
            if (schema != null) schema = schema.ToUpper();
            if (rowTable != null) rowTable = rowTable.ToUpper();
            if (columnName != null) columnName = columnName.ToUpper();
          }
          int position;
          // Only visible columns take a number from ordinal here. Hidden columns get 0 for now and
          // are renumbered when appended below.
          if (!isHidden) 
          {
              position = ordinal;
              ordinal = position + 1;
          } 
          else 
          {
            position = 0;
          }
          int binaryMode = SchemaHelper.ParseBinaryMode(mappedType);
          string description = row.GetValue("Description");
          TypedList<string> attributes = collector.CollectNames(row);
          if (isHidden)
          {
              ColumnMetadata column = new ColumnMetadata(0, catalog, schema, rowTable, columnName, typeCode, binaryMode, columnSize, columnPrecision, columnScale, isGenerated, isOwned, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, attributes);
              hidden.Add(column);
          } 
          else 
          {
              ColumnMetadata column = new ColumnMetadata(position++, catalog, schema, rowTable, columnName, typeCode, binaryMode, columnSize, columnPrecision, columnScale, isGenerated, isOwned, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, attributes);
              visible.Add(column);
          }
        }
      }
      // Hidden columns go after all visible ones and continue the numbering. With visible a and b
      // and hidden h, h receives ordinal 2.
      using (Cursor2<ColumnMetadata> cursor = hidden.CreateEnumerator()) while (cursor.MoveNext()) {
        ColumnMetadata source = cursor.Current;
        ColumnMetadata column = ColumnMetadata.WithValues(source, ordinal++, source.GetName(), source.GetQualifier(), source.GetSchemaName(), source.GetCatalogName(), source.GetDisplayName(), source.GetTableName(), source.GetPrecision(), source.GetScale(), source.GetMaxLength(), source.GetFieldSize(), source.GetStoreIndex(), source.IsAutoIncrement(), source.IsReadOnly(), source.IsNullable(), source.IsUnique(), source.IsIndexed(), source.IsHidden(), source.IsComputed(), source.GetStoreTypeName(), source.GetCollationName());
        visible.Add(column);
      }
      ColumnMetadata[] columns = visible.ToTypedArray(typeof(ColumnMetadata));
      return columns;
    }
    
    /// <summary>
    /// Returns null only when sys_tablecolumns is missing, which is the signal for GetIndexes to
    /// use the fallback. Hidden columns are always included.
    /// </summary>
    private ColumnMetadata[] QueryTableColumns(string catalog, string schema, string table) {
      TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();
      string script = FindScript("sys_tablecolumns");
      if (!StringUtil.IsNullOrEmpty(script)) {
        HeaderCollection parameters = new HeaderCollection();
        if (table != null) parameters.Set("TableName", table);
        if (catalog != null) parameters.Set("CatalogName", catalog);
        if (schema != null) parameters.Set("SchemaName", schema);
        // When the connection is offline the script is not run. The empty row list still goes to
        // BuildColumns and yields an empty array, not null, so the fallback is not consulted.
        if (rows.CountItems() == 0 && !Connection.IsOffline()) {
          try {
            rows = this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Query);
          } catch (SinkException error) {
            bool caseSensitive = Connection.GetBool(SettingKey.CaseSensitiveIdentifiers, false);
            if (caseSensitive && StringUtil.AreEqual("404", error.GetCode())) throw ErrorFactory.Wrap(error.GetCode(), error.GetFullMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", error, new object[] {ProviderConfig.DataSource});
            throw;
          }
        }
        return this.BuildColumns(table, rows, true);
      }
      return null;
    }
    
    /// <summary>
    /// Returns null when sys_tables is missing, so that GetProcedures can fall back. Otherwise it
    /// returns the script's rows as CacheKeys, filtered by table type, catalog and schema. The
    /// requested table types are sent to the script as a list parameter.
    /// </summary>
    private CacheKey[] QueryTables(string catalog, string schema, string table, string[] tableTypes) {
      string script = FindScript("sys_tables");
      if (!StringUtil.IsNullOrEmpty(script)) {
        HeaderCollection parameters = new HeaderCollection();
        if (catalog != null) parameters.Set("CatalogName", catalog);
        if (schema != null) parameters.Set("SchemaName", schema);
        if (table != null) parameters.Set("TableName", table);
        if (tableTypes != null) parameters.Set("TableType", new System.Collections.Generic.List<string>(tableTypes));
        TypedList<ColumnSpec2> rows = null;
        TypedList<CacheKey> result = new TypedList<CacheKey>();
        if ((rows==null) || (rows.CountItems() < 1)) {
          try {
            // Uses the same case-sensitivity hint handling as the other query methods.
            rows = this.RunScript(null, null, null, 0, script, parameters, 0, AccessMode.Query);
          } catch (SinkException error) {
            bool caseSensitive = Connection.GetBool(SettingKey.CaseSensitiveIdentifiers, false);
            if (caseSensitive && StringUtil.AreEqual("404", error.GetCode())) throw ErrorFactory.Wrap(error.GetCode(), error.GetFullMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", error, new object[] {ProviderConfig.DataSource});
            throw;
          }
        }
        HeaderCollection excluded = new HeaderCollection();

        // Excluded names are stored in lower case so that the lookup against
        // StringUtil.Lower(tableName) below ignores case.
        string[] excludedTables = Connection.GetStringArray(SettingKey.TablesWithoutDeletedSupport);
        for (int index = 0; index < excludedTables.Length; index++)
        {
            string excludedName = excludedTables[index];
            excluded.Set(excludedName.ToLower(), true);
        }

        NameCollector collector = new NameCollector(null);
        using (Cursor2<ColumnSpec2> cursor = rows.CreateEnumerator()) while (cursor.MoveNext()) {
          ColumnSpec2 row = cursor.Current;
          string tableType = row.GetValue("TableType");
          // When table types are requested, rows with an empty type or a type outside the list
          // (compared without case) are dropped before any other check.
          if (tableTypes != null) {
            if (StringUtil.IsNullOrEmpty(tableType) || StringUtil.ContainsIgnoreCase(tableTypes, tableType) == false) continue;
          }
          string rowCatalog = row.GetValue("BaseCatalogName");
          string rowSchema = row.GetValue("BaseSchemaName");
          string tableName = row.GetValue("TableName");
          string description = row.GetValue("Description");
          bool isHidden = StringUtil.ToBool(row.GetValue("IsHidden"), false);
          bool catalogMatches = catalog == null || rowCatalog == null || StringUtil2.EqualsIdentifier(catalog, rowCatalog);
          bool schemaMatches = schema == null || rowSchema == null || StringUtil2.EqualsIdentifier(schema, rowSchema);
          if (catalogMatches && schemaMatches) {
            // SupportGetDeleted defaults to true and is forced to false for tables named in
            // TablesWithoutDeletedSupport.
            bool supportsDeleted = StringUtil.ToBool(row.GetValue("SupportGetDeleted"), true);
            if (supportsDeleted) {
              string key = StringUtil.Lower(tableName);
              if (excluded.ContainsKey(key)) supportsDeleted = false;
            }
            // The adjusted flag is written back into the row before CollectNames runs, so the
            // attribute list carries the corrected value and not the script's original.
            row.SetValue("SupportGetDeleted", supportsDeleted ? "true" : "false");
            TypedList<string> attributes = collector.CollectNames(row);
            result.Add(new CacheKey(NormalizeCatalog(rowCatalog), NormalizeSchema(rowSchema), tableName, tableType, null, description, isHidden, attributes));
          }
        }

        return result.ToTypedArray(typeof(CacheKey));
      } 
      return null;
      
    }
    
    /// <summary>
    /// Handles CREATE TABLE through sys_tables, passing the target name, the statement text and
    /// per-column list parameters. It returns null when the script is missing so that
    /// CreateStatement can try the fallback.
    /// </summary>
    private DbConnection2 ExecuteCreateTable(SessionContext context) {
      SqlText statement = context.GetSession();
      string script = FindScript("sys_tables");
      if (!StringUtil.IsNullOrEmpty(script)) {
        CreateTableStatement2 createTable = statement.GetCreateTable();
        HeaderCollection parameters = new HeaderCollection();
        parameters.Set("table", createTable.GetTargetName());
        parameters.Set("query", statement.GetText());
        AddColumnParameters(parameters, createTable.GetColumnDefinitions(), false);
        // Creation is allowed either by the connection's "create" permission or by the script
        // declaring "post" in info:methods. The existence check runs only in the second case, so
        // an explicitly allowed create goes straight to the script.
        bool allowed = false;
        if (Connection.IsOperationAllowed("create")) allowed = true;
        if (allowed == false) {
          ColumnSpec2 info = this.ReadScriptInfo(script, true).GetAt(0);
          string methods = info.GetValue("info:methods");
          if (methods == null || !methods.ToLower().Contains("post")) throw ErrorFactory.CreateException("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", new object[] {});
          TableInfoCollection tables = Connection.FindTables(null, null, createTable.GetTargetName());
          // An existing table with IF NOT EXISTS yields an empty result set instead of an error.
          if (tables.Count() > 0) {
            if (createTable.IsIfNotExists()) return new ResultSetBuilder(Connection ,null).ApplyFilter(new ColumnMetadata[] {}, new ValueList<CellBatch>()).GetResultSet();
            else throw ErrorFactory.CreateException("ExecuteException", "The table [{0}] already exists.", new object[] {createTable.GetTargetName()});
          }
        }
        // A dedicated QueryInfo over a kind 1 context carries the script run, and it is closed in
        // finally even when the script throws.
        QueryInfo query = new QueryInfo(Connection, new SessionContext(statement, 1, null, null));
        try {
          this.RunScript(query, query.GetOwner(), null, 0, script, parameters, 1, AccessMode.Modify);
          return new ResultSetBuilder(Connection ,null).ApplyLimit(0).GetResultSet();
        } finally {
          query.OnClose();
        }
      }
      return null;
    }
    
    /// <summary>
    /// Handles DROP TABLE through sys_tables in the same shape as create. Without the "drop"
    /// permission the script must declare "delete" in info:methods and the table must exist, unless
    /// IF EXISTS was given.
    /// </summary>
    private DbConnection2 ExecuteDropTable(SessionContext context) {
      SqlText statement = context.GetSession();
      string script = FindScript("sys_tables");
      if (!StringUtil.IsNullOrEmpty(script)) {
        DropStatement dropTable = statement.GetDropTable();
        HeaderCollection parameters = new HeaderCollection();
        parameters.Set("table", dropTable.GetTargetName());
        parameters.Set("query", statement.GetText());
        bool allowed = false;
        if (Connection.IsOperationAllowed("drop")) allowed = true;
        if (allowed == false) {
          ColumnSpec2 info = this.ReadScriptInfo(script, true).GetAt(0);
          string methods = info.GetValue("info:methods");
          if (methods == null || !methods.ToLower().Contains("delete")) throw ErrorFactory.CreateException("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", new object[] {});
          QueryField target = dropTable.GetTargetField();
          TableInfoCollection tables = Connection.FindTables(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
          if (tables.Count() <= 0) {
            // A missing table with IF EXISTS returns a result set built with limit -1 instead of
            // the limit 0 used after a successful drop.
            if (dropTable.IsIfExists()) return new ResultSetBuilder(Connection ,null).ApplyLimit(-1).GetResultSet();
            else throw ErrorFactory.CreateException("ExecuteException", "The table [{0}] does not exist.", new object[] {dropTable.GetTargetName()});
          }
        }
        QueryInfo query = new QueryInfo(Connection, new SessionContext(statement, 1, null, null));
        try {
          this.RunScript(query, query.GetOwner(), null, 0, script, parameters, 3, AccessMode.Modify);
          return new ResultSetBuilder(Connection ,null).ApplyLimit(0).GetResultSet();
        } finally {
          query.OnClose();
        }
      }
      return null;
    }
    
    /// <summary>
    /// Handles ALTER TABLE through sys_tables. Unlike create and drop, the file is located by its
    /// path under the connection location or among the resources, and both ReadScriptInfo and
    /// RunScript receive the bare file name.
    /// </summary>
    private DbConnection2 ExecuteAlterTable(SessionContext context) {
      SqlText statement = context.GetSession();
      string fileName = "sys_tables.rsd";
      string path = StringUtil.CombinePath(Connection.GetLocation(), fileName);
      if ((new FileSource(path)).Exists() || GetResources().Contains(fileName)) {
        AlterTableStatement2 alterTable = statement.GetAlterTable();
        HeaderCollection parameters = new HeaderCollection();
        parameters.Set("table", alterTable.GetTargetName());
        parameters.Set("query", statement.GetText());
        QueryNode action = alterTable.GetAction();
        // Only add, alter and drop column actions set "alteroption". Any other action leaves it
        // unset and still goes to the script.
        switch (action.GetKind()) {
        case ActionKind.AddColumn:
          parameters.Set("alteroption", "ADD COLUMN");
          break;
        case ActionKind.AlterColumn:
          parameters.Set("alteroption", "ALTER COLUMN");
          break;
        case ActionKind.DropColumn:
          parameters.Set("alteroption", "DROP COLUMN");
          break;
        }
        AddColumnParameters(parameters, action.GetItems(), action.GetKind() == ActionKind.DropColumn);
        bool allowed = false;
        if (Connection.IsOperationAllowed("alter")) allowed = true;
        if (allowed == false) {
          ColumnSpec2 info = this.ReadScriptInfo(fileName, true).GetAt(0);
          string methods = info.GetValue("info:methods");
          // Without the "alter" permission, the script must declare "merge" in info:methods, and
          // the target table must exist unless IF EXISTS was given.
          if (methods == null || !methods.ToLower().Contains("merge")) throw ErrorFactory.CreateException("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.", new object[] {});
          QueryField target = alterTable.GetTargetField();
          TableInfoCollection tables = Connection.FindTables(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
          if (tables.Count() <= 0) {
            if (alterTable.IsIfExists()) return new ResultSetBuilder(Connection ,null).ApplyFilter(new ColumnMetadata[] {}, new ValueList<CellBatch>()).GetResultSet();
            else throw ErrorFactory.CreateException("ExecuteException", "The table [{0}] does not exist.", new object[] {alterTable.GetTargetName()});
          }
        }
        QueryInfo query = new QueryInfo(Connection, new SessionContext(statement, 1, null, null));
        try {
          this.RunScript(query, query.GetOwner(), null, 0, fileName, parameters, 2, AccessMode.Modify);
          return new ResultSetBuilder(Connection ,null).ApplyLimit(0).GetResultSet();
        } finally {
          query.OnClose();
        }
      }
      return null;
    }

    /// <summary>
    /// Turns column definitions into parallel list parameters, one entry per column in the same
    /// order, so index i in each list describes column i. Nothing is set when the column list is
    /// null.
    /// </summary>
    private static void AddColumnParameters(HeaderCollection parameters, ColumnList<ColumnDefinition2> columns, bool dropOnly) {
      if (columns != null) {
        TypedList<string> names = new TypedList<string>();
        TypedList<string> dataTypes = new TypedList<string>();
        TypedList<string> providerTypes = new TypedList<string>();
        TypedList<string> keys = new TypedList<string>();
        TypedList<string> sizes = new TypedList<string>();
        TypedList<string> scales = new TypedList<string>();
        TypedList<string> nullables = new TypedList<string>();
        TypedList<string> defaults = new TypedList<string>();
        TypedList<string> autoIncrements = new TypedList<string>();
        // Booleans are stored as the strings "true" and "false". Other values are added as they
        // are, including nulls, which keeps the lists aligned.
        using (ItemSequence<ColumnDefinition2> cursor = columns.OpenEnumerator()) while (cursor.MoveNext()) {
          ColumnDefinition2 column = cursor.Current;
          names.Add(column.Name);
          dataTypes.Add(column.DataType);
          providerTypes.Add(column.ProviderDataType);
          keys.Add(column.IsKey ? "true" : "false");
          sizes.Add(column.ColumnSize);
          scales.Add(column.Scale);
          nullables.Add(column.IsNullable ? "true" : "false");
          defaults.Add(column.DefaultValue);
          autoIncrements.Add(column.AutoIncrement);
        }
        parameters.Set("columnname", names);
        parameters.Set("datatype", dataTypes);
        parameters.Set("rsbdatatype", providerTypes);
        parameters.Set("iskey", keys);
        parameters.Set("columnsize", sizes);
        parameters.Set("scale", scales);
        parameters.Set("isnullable", nullables);
        parameters.Set("columndefault", defaults);
        parameters.Set("autoincrement", autoIncrements);
      }
    }
    
    /// <summary>
    /// Flattens a row into an alternating name/value list, keeping only names whose first value is
    /// non-null. For A="x" and B null the result is ["A", "x"].
    /// </summary>
    private static TypedList<string> CollectAttributes(ColumnSpec2 row) {
      string[] names = row.GetNames();
      TypedList<string> attributes = new TypedList<string>();
      foreach (string name in names) {
        if (row.GetIndexedValue(name, 0) != null) {
          attributes.Add(name);
          attributes.Add(row.GetIndexedValue(name, 0));
        }
      }

      return attributes;
    }
    
    /// <summary>
    /// Fills the shared key array on first use. The array is fully built before it is assigned, so
    /// a reader never sees a partly filled array.
    /// </summary>
    private static void EnsureColumnKeys() {
      if (columnKeys == null) {
        string[] keys = new string[] {
        "IsKey",
        "IsReadOnly",
        "IsDBGenerated",
        "IsAutoIncrement",
        "NumericScale",
        "ColumnSize",
        "IsNullable",
        "TableName",
        "IsOwnedByDB",
        "IsHidden",
        "ColumnName",
        "BaseCatalogName",
        "BaseSchemaName",
        "Description",
        "References",
        "DataTypeName",
        "decimal_digits",
        "scale"};
        columnKeys = keys;
      }
    }

    /// <summary>
    /// Writes a schema file for one table by running the CreateSchema.rsb script. It throws first
    /// when the provider lacks the create-schema flag. It returns early when a schema source for
    /// the table already exists.
    /// </summary>
    private void CreateSchemaFile(string catalog, string schema, string table) {
      if ((Provider.GetOperationFlags() & CacheOperationFlags.CreateSchemaFlag) == 0) throw ErrorFactory.CreateException("CreateSchema", "The provider does not allow the \"{0}\" operation.", new object[] {"CREATE SCHEMA"});
        
      string scriptName = "CreateSchema";
      string fileName = table + ".rsd";
      try {
        // Errors while checking for an existing schema source are swallowed, so generation is
        // attempted anyway.
        SchemaStatus status = SchemaHelper.ResolveSchemaSource(Connection.GetLocation(), GetResources(), table);
        if (status == SchemaStatus.Exists) return;
      } catch (System.Exception) {}
      HeaderCollection parameters = new HeaderCollection();
      string fileNameKey = "FileName";
      string directory = Connection.GetLocation();
      // The location directory is created if needed. The output path is location/table.rsd, so
      // table "Orders" becomes Orders.rsd there.
      if (!StringUtil.PathExists(directory)) StringUtil.CreateDirectory(directory);
      parameters.Set("TableName", table);
      parameters.Set(fileNameKey, StringUtil.CombinePath(directory, fileName));
      // Schema and catalog parameters are sent only when the connection supports them. Empty
      // arguments are replaced by the connection's "schema" or "catalog" property.
      if (Connection.IsEnabled(SettingKey.SupportsSchemas)) {
        if (StringUtil.IsNullOrEmpty(schema)) schema = Connection.GetProperty("schema");
        if (!StringUtil.IsNullOrEmpty(schema)) parameters.Set("SchemaName", schema);
      }
      if (Connection.IsEnabled(SettingKey.SupportsCatalogs)) {
        if (StringUtil.IsNullOrEmpty(catalog)) catalog = Connection.GetProperty("catalog");
        if (!StringUtil.IsNullOrEmpty(catalog)) parameters.Set("CatalogName", catalog);
      }
      try {
        // Script failures are logged at INFO and not rethrown, so one failing table does not stop
        // generation for the rest.
        this.RunScript(null, null, null, 0, scriptName + ".rsb", parameters, 1, AccessMode.Modify);
      } catch (System.Exception caught) {
        System.Exception error = caught;
        Connection.Log(StringUtil.GetMessage(error), 0, "INFO", "Connec");
      }
    }

    /// <summary>
    /// Generates schema files for every listed table and view in the given catalog and schema.
    /// </summary>
    private void GenerateSchemaFiles(string catalog, string schema) {
      CacheKey[] tables = new CacheKey[] {};
      CacheKey[] views = new CacheKey[] {};
      // Tables and views are listed in separate try blocks. A failure is logged and leaves that
      // list empty, so views are still processed when listing tables fails, and the other way
      // round.
      try {
        OptionSetOne options = new OptionSetOne();
        options.IsEnabled = Connection.GetBool(SettingKey.CacheMetadata, true);
        options.AllowNull = false;
        tables = Connection.ListTables(catalog, schema, null, options);
      } catch (System.Exception error) {
        Connection.LogException(error, 0);
      }
      try {
        OptionSetOne options = new OptionSetOne();
        options.IsEnabled = Connection.GetBool(SettingKey.CacheMetadata, true);
        options.AllowNull = false;
        views = Connection.ListViews(catalog, schema, null, options);
      } catch (System.Exception error) {
        Connection.LogException(error, 0);
      }

      // Only entries whose alias is "TABLE" in the table list, or "VIEW" in the view list
      // (compared without case), get a schema file.
      for (int index = 0; index < tables.Length; index++)
      {
        CacheKey table = tables[index];
        if (StringUtil.EqualsIgnoreCase("TABLE", table.GetAlias())) CreateSchemaFile(table.GetSchema(), table.GetTable(), table.GetColumn());
      }

      for (int index = 0; index < views.Length; index++)
      {
        CacheKey view = views[index];
        if (StringUtil.EqualsIgnoreCase("VIEW", view.GetAlias())) CreateSchemaFile(view.GetSchema(), view.GetTable(), view.GetColumn());
      }
    }
  }
}

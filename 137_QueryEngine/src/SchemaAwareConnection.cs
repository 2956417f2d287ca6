/*
 * Runs transaction control, metadata lookups and DDL statements for a data provider by executing
 * named scripts through GetRsdData, and either falls back to or merges results from the
 * sys_transaction object when a script is missing. GetSchemaPath turns a script name such as
 * "sys_tables" into a resolved path, and each public override branches on whether that path is
 * null or empty. CreateStatement sends CREATE, DROP and ALTER TABLE to ExecRdt, DropDrt and
 * ExecRda, and all other statements to sys_data.rsd or sys_call.rsd through the base BuildCommand.
 * GetColumns and OpenConnection can write per-table schema files through GenerateFileSchema when
 * the GenerateSchemaFiles option asks for it. The m_GenerationInProgress flag guards that work, so
 * a nested call on the same instance while generation runs skips it instead of starting another
 * round.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine {

  internal class SchemaAwareConnection : DataProviderBase {
    /// <summary>
    /// Column names handed to the RowAttributeReader in BuildColumns. The array is static, so every
    /// instance shares it, and SetupNormalizedSchemaColumns creates it on first use.
    /// </summary>
    private static string[] SCHEMA_COLUMNS;
    /// <summary>
    /// Re-entrancy guard for schema-file generation. It is set while GetColumns or OpenConnection
    /// generates files, so any nested call on this instance skips generation. Both methods clear it
    /// in a finally block, so an exception does not leave it set.
    /// </summary>
    private bool m_GenerationInProgress;

    /// <summary>
    /// The source is cast to ISessionContext through object. Construction therefore succeeds only
    /// if the passed object also implements ISessionContext; otherwise the cast throws
    /// InvalidCastException.
    /// </summary>
    public SchemaAwareConnection(IResultSource source, IExecutionSource executor) : base((ISessionContext)(object)source, executor) {
      m_GenerationInProgress = false;
    }

    /// <summary>
    /// Appends ".rsd" to the name and asks the script resolver for a binding, then derives the file
    /// path from the binding's StorageUri. Example: "sys_tables" looks up "sys_tables.rsd". It
    /// returns null when no binding exists, and every caller treats a null or empty result as
    /// "script not available".
    /// </summary>
    private string GetSchemaPath(string tableName) {
      string schemaFile = tableName + ".rsd";
      Binding rst = GetScriptResolver().FindBinding(schemaFile);
      if (rst == null) {
        return (null);
      }
      return(StringUtil.DetermineSchemaFilePath(rst.StorageUri, schemaFile));
    }

    /// <summary>
    /// Runs sys_transaction.rsd with the GETAUTOCOMMIT verb and parses the autocommit field of the
    /// first returned row, with true as the parse default. A null or empty result, or having
    /// neither the script nor sys_transaction, also gives true. sys_transaction is asked only when
    /// the script path does not resolve.
    /// </summary>
    public override bool GetAutoCommit() {
      string path = GetSchemaPath("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(path)) {
        ConnectionContext3 props = new ConnectionContext3();
        props.Add("Verb","GETAUTOCOMMIT");
        ItemList<IDocumentNode> t = GetRsdData(null, null, null, 0, path, props, 0, AuthMode.None);
        if ( t != null && t.CountItems() > 0) {
          return(StringUtil.ParseBool(t.GetAt(0).GetValue("autocommit"), true));
        }
      } else if (sys_transaction != null) {
        return(sys_transaction.GetAutoCommit());
      }
      return(true);
    }

    /// <summary>
    /// The flag is sent as the literal string "true" or "false" in the AutoCommit property. Any
    /// rows the script returns are discarded.
    /// </summary>
    public override void SetAutoCommit(bool autocommit) {
      string path = GetSchemaPath("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(path)) {
        ConnectionContext3 props = new ConnectionContext3();
        props.Add("Verb","SETAUTOCOMMIT");
        props.Add("AutoCommit",(autocommit?"true":"false"));
        GetRsdData(null, null, null, 0, path, props, 0, AuthMode.None);
      } else if (sys_transaction != null) {
        sys_transaction.SetAutoCommit(autocommit);
      }
    }

    /// <summary>
    /// Same dispatch as Commit and Rollback: the script verb when sys_transaction.rsd resolves,
    /// otherwise the sys_transaction object. With neither, the call does nothing and raises no
    /// error.
    /// </summary>
    public override void BeginTransaction() {
      string path = GetSchemaPath("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(path)) {
        ConnectionContext3 props = new ConnectionContext3();
        props.Add("Verb","BEGIN");
        GetRsdData(null, null, null, 0, path, props, 0, AuthMode.None);
      } else if (sys_transaction != null) {
        sys_transaction.BeginTransaction();
      }
    }

    /// <summary>
    /// Sends the COMMIT verb. Script results are ignored, and errors from GetRsdData propagate to
    /// the caller.
    /// </summary>
    public override void Commit() {
      string path = GetSchemaPath("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(path)) {
        ConnectionContext3 props = new ConnectionContext3();
        props.Add("Verb","COMMIT");
        GetRsdData(null, null, null, 0, path, props, 0, AuthMode.None);
      } else if (sys_transaction != null) {
        sys_transaction.Commit();
      }
    }

    /// <summary>
    /// Sends the ROLLBACK verb and has the same fallback order as BeginTransaction.
    /// </summary>
    public override void Rollback() {
      string path = GetSchemaPath("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(path)) {
        ConnectionContext3 props = new ConnectionContext3();
        props.Add("Verb","ROLLBACK");
        GetRsdData(null, null, null, 0, path, props, 0, AuthMode.None);
      } else if (sys_transaction != null) {
        sys_transaction.Rollback();
      }
    }

    /// <summary>
    /// This getter has no script path. The level comes only from sys_transaction, and -1 means none
    /// is available, even if SetIsolationLevel earlier sent a level to the script.
    /// </summary>
    public override int GetIsolationLevel() {
      if (sys_transaction != null) {
        return(sys_transaction.GetIsolationLevel());
      } else {
        return(-1);
      }
    }

    /// <summary>
    /// Maps a System.Data.IsolationLevel integer to the text passed to the script. Any value
    /// outside the listed cases, for example Snapshot, throws "Feature is not supported." before
    /// the script runs. Without the script, the raw integer goes to sys_transaction with no such
    /// check.
    /// </summary>
    public override void SetIsolationLevel(int level) {
      string path = GetSchemaPath("sys_transaction");
      if (!StringUtil.IsNullOrEmpty(path)) {
        ConnectionContext3 props = new ConnectionContext3();
        props.Add("Verb","SETISOLATIONLEVEL");
        switch(level) {
          case (int)System.Data.IsolationLevel.ReadUncommitted:
            props.Add("IsolationLevel","READ UNCOMMITTED");
            break;
          // Unspecified falls through to the same branch as RepeatableRead, so the script receives
          // "REPEATABLE READ" for it.
          case (int)System.Data.IsolationLevel.Unspecified:
          case (int)System.Data.IsolationLevel.RepeatableRead:
            props.Add("IsolationLevel","REPEATABLE READ");
            break;
          case (int)System.Data.IsolationLevel.ReadCommitted:
            props.Add("IsolationLevel","READ COMMITTED");
            break;
          case (int)System.Data.IsolationLevel.Serializable:
            props.Add("IsolationLevel","SERIALIZABLE");
            break;
          default:
            throw new CdcException("ConnectionException", ErrorFactory2.Format("Feature is not supported.", new object[0]));
        }
        GetRsdData(null, null, null, 0, path, props, 0, AuthMode.None);
      } else if (sys_transaction != null) {
        sys_transaction.SetIsolationLevel(level);
      }
    }

    /// <summary>
    /// Does nothing. m_GenerationInProgress is not touched here; only the finally blocks of
    /// GetColumns and OpenConnection reset it.
    /// </summary>
    public override void ResetState() {
    }

    /// <summary>
    /// Collects catalogs from sys_transaction first, then adds one entry per row of
    /// sys_catalogs.rsd, named by BaseCatalogName and carrying the row's attributes as extra
    /// properties. A missing sys_catalogs.rsd raises an "Invalid object name" error regardless of
    /// what sys_transaction returned.
    /// </summary>
    public override DataTypeEntry[] GetCatalogs() {
      ItemList<DataTypeEntry> schemaCatalogs = new ItemList<DataTypeEntry>();

      if (sys_transaction != null) {
        DataTypeEntry[] transactionCatalogs = sys_transaction.GetCatalogs();
        if (transactionCatalogs != null) {
          foreach (DataTypeEntry catalog in transactionCatalogs) {
            schemaCatalogs.Add(catalog);
          }
        }
      }

      string tableName = GetSchemaPath("sys_catalogs");
      if (!StringUtil.IsNullOrEmpty(tableName)) {
        // Uses AuthMode.DOMTable, unlike the AuthMode.None used by GetTables, GetIndexes and the
        // procedure lookups. A null result leaves the list holding only the sys_transaction
        // catalogs.
        ItemList<IDocumentNode> t = GetRsdData(null, null, null, 0, tableName, null, 0, AuthMode.DOMTable);
        if ( t != null) {
          // The reader is built with a null column list here, whereas BuildColumns passes
          // SCHEMA_COLUMNS.
          RowAttributeReader attributeReader = new RowAttributeReader(null);
          ColumnEnumerator<IDocumentNode> parsedAttributes = t.CreateEnumerator();
          try {
            while (parsedAttributes.MoveNext()) {
              IDocumentNode row = parsedAttributes.Current;
              string catalogName = row.GetValue("BaseCatalogName");
              ItemList<string> catProperties = (ItemList<string>)attributeReader.ReadAttributes(row);
              schemaCatalogs.Add(new DataTypeEntry(catalogName, catProperties));
            }
          } finally {
            // The enumerator is disposed in finally, so it is released even when reading a row
            // throws.
            if (parsedAttributes != null) {
              ((IDisposable)parsedAttributes).Dispose();
            }
          }
        }
      } else {
        throw ErrorFactory2.Create("ConnectionException", "Invalid object name '{0}'.", new object[] { "sys_catalogs.rsd" });
      }

      return(schemaCatalogs.ToArrayOf(typeof(DataTypeEntry)));
    }

    /// <summary>
    /// Uses the same merge as GetCatalogs: sys_transaction schemas first, then rows from
    /// sys_schemas.rsd. Extra properties come from GetExtraProperties, which pairs each name with
    /// its first attribute value, rather than from a RowAttributeReader.
    /// </summary>
    public override IIndexInfo[] GetSchemas(string catalog) {
      ItemList<IIndexInfo> schemaSchemas = new ItemList<IIndexInfo>();

      if (sys_transaction != null) {
        IIndexInfo[] transactionSchemas = sys_transaction.GetSchemas(catalog);
        if (transactionSchemas != null) {
          foreach (IIndexInfo schema in transactionSchemas) {
            schemaSchemas.Add(schema);
          }
        }
      }

      string tableName = GetSchemaPath("sys_schemas");
      if (!StringUtil.IsNullOrEmpty(tableName)) {
        ConnectionContext3 catalogProps = new ConnectionContext3();
        // A null catalog adds no CatalogName property, so the script receives no catalog filter.
        if (catalog != null) {
          catalogProps.Add("CatalogName", catalog);
        }
        ItemList<IDocumentNode> t = GetRsdData(null, null, null, 0, tableName, catalogProps, 0, AuthMode.DOMTable);
        if ( t != null) {
          ColumnEnumerator<IDocumentNode> parsedAttributes = t.CreateEnumerator();
          try {
            while (parsedAttributes.MoveNext()) {
              IDocumentNode row = parsedAttributes.Current;
              ItemList<string> colProperties = GetExtraProperties(row);
              schemaSchemas.Add(new IIndexInfo(row.GetValue("BaseCatalogName"), row.GetValue("BaseSchemaName"), colProperties));
            }
          } finally {
            if (parsedAttributes != null) {
              ((IDisposable)parsedAttributes).Dispose();
            }
          }
        }
      } else {
        throw ErrorFactory2.Create("ConnectionException", "Invalid object name '{0}'.", new object[] { "sys_schemas.rsd" });
      }

      return(schemaSchemas.ToArrayOf(typeof(IIndexInfo)));
    }

    /// <summary>
    /// The sys_tables.rsd result is used whenever that script resolves, even if it is empty,
    /// because GetSchemaTablesInternal returns null only when the path is missing. Only then is
    /// sys_transaction asked, and with neither an empty array is returned.
    /// </summary>
    public override ITableEntry[] GetTables(string catalog, string schema, string tableName, string[] tableTypes) {
      ITableEntry[] schemaTables = GetSchemaTablesInternal(catalog, schema, tableName, tableTypes);

      if (schemaTables != null) {
        return(schemaTables);
      } else if (sys_transaction != null) {
        return(sys_transaction.GetTables(catalog, schema, tableName, tableTypes));
      } else {
        return(new ITableEntry[0]);
      }
    }

    /// <summary>
    /// Columns come from sys_tablecolumns.rsd through GetSchemaColumnsInternal, or from
    /// sys_transaction when that script is missing. The columnName argument reaches only
    /// sys_transaction; the script path does not use it.
    /// </summary>
    public override IColumnInfo[] GetColumns(string catalog, string schema, string table, string columnName) {
      IColumnInfo[] schemaColumns = GetSchemaColumnsInternal(catalog, schema, table);

      if (schemaColumns == null && sys_transaction != null) {
        schemaColumns = sys_transaction.GetColumns(catalog, schema, table, columnName);
      }

      // Generation runs only when GenerateSchemaFiles equals "OnUse", ignoring case, and
      // _ignore_generateschemafiles is false. The schema generator is locked only when it has a
      // writer, and the finally block unlocks only if it locked, so Lock and Unlock stay paired.
      if (!m_GenerationInProgress) {
        bool locked = false;
        try {
          m_GenerationInProgress = true;
          string generateSchemaFiles = Session.GetOptionString("GenerateSchemaFiles");
          bool ignoreGenerate = Session.GetBoolOption("_ignore_generateschemafiles", false);
          if (StringUtil.EqualsIgnoreCase("OnUse", generateSchemaFiles) && !ignoreGenerate) {
            if (GetSchemaGenerator().GetWriter() != null) {
              GetSchemaGenerator().Lock();
              locked = true;
            }
            // With no table filter the columns can span many tables. Each column is compared only
            // with the previous one, and a file is generated whenever the (catalog, schema, table)
            // triple changes. Example: columns A.x, A.y, B.z, A.w trigger generation for A, then
            // B, then A again; the second A call returns early if the file check reports Exists.
            if (table == null) {
              string lastCatalog = null;
              string lastSchema = null;
              string lastTable = null;
              // A null column array, which occurs when there is neither a script nor
              // sys_transaction, is treated as empty.
              foreach (IColumnInfo column in schemaColumns ?? new IColumnInfo[0]) {
                if (!(StringUtil.AreEqual(lastTable, column.GetTableName()) && StringUtil.AreEqual(lastSchema, column.GetSchema()) && StringUtil.AreEqual(lastCatalog, column.GetCatalog()))) {
                  GenerateFileSchema(column.GetCatalog(), column.GetSchema(), column.GetTableName());
                  lastCatalog = column.GetCatalog();
                  lastSchema = column.GetSchema();
                  lastTable = column.GetTableName();
                }
              }
            } else {
              // A named table gets its file generated even when no columns were found. If the
              // provider lacks the CreateSchema capability, GenerateFileSchema throws, and the
              // exception leaves GetColumns after the finally block unlocks and clears the flag.
              GenerateFileSchema(catalog, schema, table);
            }
          }
        } finally {
          if (locked) {
            GetSchemaGenerator().Unlock();
          }
          m_GenerationInProgress = false;
        }
      }

      // Never returns null: an empty array stands in for "no columns".
      if (schemaColumns != null) {
        return(schemaColumns);
      } else {
        return(new IColumnInfo[0]);
      }
    }

    /// <summary>
    /// Only sys_transaction can supply primary keys. Without it the result is null rather than an
    /// empty array, so callers must check for null.
    /// </summary>
    public override ColumnRef[] GetPrimaryKeys(string catalog, string schema, string table) {
      if (sys_transaction != null) {
        return(sys_transaction.GetPrimaryKeys(catalog, schema, table));
      } else {
        return(null);
      }
    }

    /// <summary>
    /// Like GetPrimaryKeys, the result is null when sys_transaction is absent or itself returns
    /// null.
    /// </summary>
    public override IForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind) {
      IForeignKeyInfo[] keys = null;
      if (sys_transaction != null) {
        keys = sys_transaction.GetForeignKeys(catalog, schema, table, kind);
      }
      return(keys);
    }

    /// <summary>
    /// Reads sys_indexes.rsd, filtered by each non-null argument, and produces one IIndexEntry per
    /// indexed column row. Without the script it throws UnsupportedException and does not consult
    /// sys_transaction.
    /// </summary>
    public override IIndexEntry[] GetIndexes(string catalog, string schema, string table) {
      ItemList<IIndexEntry> indexes = new ItemList<IIndexEntry>();
      string path = GetSchemaPath("sys_indexes");
      if (!StringUtil.IsNullOrEmpty(path)) {
        ItemList<IDocumentNode> rows = null;
        ConnectionContext3 props = new ConnectionContext3();
        if (catalog != null) {
          props.Add("CatalogName",catalog);
        }
        if (schema != null) {
          props.Add("SchemaName",schema);
        }
        if (table != null) {
          props.Add("TableName",table);
        }
        try {
          rows = GetRsdData(null, null, null, 0, path, props, 0, AuthMode.None);
        } catch (CdcException ex) {
          // When identifiers are case-sensitive and the code is 404, the error is rethrown with a
          // spelling hint that names the data source. Any other CdcException is rethrown unchanged
          // by the bare throw, which keeps its stack.
          bool iscasesensitive = Session.GetOptionBool(ConnectionOption.IdentifiersCaseSensitive, false);
          if (iscasesensitive && StringUtil.AreEqual("404", ex.GetCode())) { // "404" indicates the exception is about the error of object not found, including catalog, schema, table.
            throw ErrorFactory2.Create(ex.GetCode(), ex.GetDetails() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[] { ProviderInfo.DataSourceName });
          }
          throw;
        }

        bool retrieveCatalog = Session.HasOption(ConnectionOption.SupportsSchemas);
        bool retrieveSchema = Session.HasOption(ConnectionOption.SupportsCatalogs);
        // Records, per index name, the last column position handed out, so the columns of one
        // index number 0, 1, 2 in row order. Example: rows for IX_A, IX_A, IX_B get positions 0,
        // 1, 0.
        SyncHashtable<string, int> positions = new SyncHashtable<string, int>();
        int position = 0;
        ColumnEnumerator<IDocumentNode> parsedAttributes = rows.CreateEnumerator();
        try {
          while (parsedAttributes.MoveNext()) {
            IDocumentNode row = parsedAttributes.Current;
            // Catalog and schema are reset to the session defaults for every row, so one row's
            // BaseCatalogName does not carry into the next.
            string cat = Session.GetCatalogName();
            string sch = Session.GetSchemaName();
            // Row values replace the defaults only when one of the two options is present.
            // BaseSchemaName is taken only when retrieveCatalog is true.
            if (retrieveCatalog || retrieveSchema) {
              if (row.GetValue("BaseCatalogName") != null) {
                cat = row.GetValue("BaseCatalogName");
              }
              if (retrieveCatalog && row.GetValue("BaseSchemaName") != null) {
                sch = row.GetValue("BaseSchemaName");
              }
            }
            // table is the method parameter and is overwritten here. A row without TableName
            // therefore reuses the previous row's table, or the caller's argument for the first
            // row.
            if (row.GetValue("TableName") != null) {
              table = row.GetValue("TableName");
            }
            string columnName = row.GetValue("ColumnName");
            string indexName = row.GetValue("IndexName");
            // IndexType falls back to 3 when the value is absent or does not parse.
            int indexType = StringUtil.ParseInt(row.GetValue("IndexType"), 3);
            bool isKey = StringUtil.ParseBool(row.GetValue("IsKey"), false);
            // A key column counts as unique whatever IsUnique says.
            bool isUnique = isKey || StringUtil.ParseBool(row.GetValue("IsUnique"), false);
            // An unnamed index gets a name built from catalog, schema, table and either
            // "PRIMARYKEY" for key columns or the column name. As a result, all key columns of one
            // table share a single index name and are numbered consecutively.
            if (StringUtil.IsNullOrEmpty(indexName)) {
              indexName = DbUtilities.BuildIndexName(cat, sch, table, isKey ? "PRIMARYKEY" : columnName);
            }
            if (positions.ContainsKey(indexName)) {
              position = positions.Get(indexName) + 1;
            } else {
              position = 0;
            }
            string sortOrder = row.GetValue("IndexSortOrder");
            if (sortOrder == null) {
              sortOrder = "A";
            }
            // Stored after the lookup, so the next column of the same index continues from this
            // position.
            positions.Put(indexName, position);
            indexes.Add(new IIndexEntry(NormalizeCatalog(cat), NormalizeSchema(sch), table, indexName, columnName, isUnique, isKey, indexType, sortOrder, position, null));
          }
        } finally {
          if (parsedAttributes != null) {
            ((IDisposable)parsedAttributes).Dispose();
          }
        }
        return(indexes.ToArrayOf(typeof(IIndexEntry)));
      } else {
        throw new UnsupportedException("Get_indexes is not supported.");
      }
    }

    /// <summary>
    /// Collects procedures from sys_sps.rsd first, then appends whatever sys_transaction returns.
    /// Unlike GetIndexes, a missing script is not an error. Script rows are filtered again here
    /// with LikeMatcher on catalog and schema, where a null argument or a null row value counts as
    /// a match; the procedure name is filtered only by the script.
    /// </summary>
    public override IProcedureInfo[] GetProcedures(string catalog, string schema, string procedure) {
      ItemList<IProcedureInfo> procedures = new ItemList<IProcedureInfo>();
      string path = GetSchemaPath("sys_sps");
      if (!StringUtil.IsNullOrEmpty(path)) {
        ItemList<IDocumentNode> rows = null;
        ConnectionContext3 props = new ConnectionContext3();
        if (catalog != null) {
          props.Add("CatalogName",catalog);
        }
        if (schema != null) {
          props.Add("SchemaName",schema);
        }
        if (procedure != null) {
          props.Add("ProcedureName",procedure);
        }
        try {
          rows = GetRsdData(null, null, null, 0, path, props, 0, AuthMode.None);
        } catch (CdcException ex) {
          // Applies the same 404 case-sensitivity hint as GetIndexes.
          bool iscasesensitive = Session.GetOptionBool(ConnectionOption.IdentifiersCaseSensitive, false);
          if (iscasesensitive && StringUtil.AreEqual("404", ex.GetCode())) { // "404" indicates the exception is about the error of object not found, including catalog, schema, table.
            throw ErrorFactory2.Create(ex.GetCode(), ex.GetDetails() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[] { ProviderInfo.DataSourceName });
          }
          throw;
        }

        RowAttributeReader attributeReader = new RowAttributeReader(null);
        ColumnEnumerator<IDocumentNode> parsedAttributes = rows.CreateEnumerator();
        try {
          while (parsedAttributes.MoveNext()) {
            IDocumentNode row = parsedAttributes.Current;
            string procCatalog = row.GetValue("BaseCatalogName");
            string procSchema = row.GetValue("BaseSchemaName");
            string procName = row.GetValue("ProcedureName");
            string procType = row.GetValue("ProcedureType");
            // A missing or empty ProcedureType is reported as "PROCEDURE".
            if (StringUtil.IsNullOrEmpty(procType)) {
              procType = "PROCEDURE";
            }
            string procDescription = row.GetValue("Description");
            bool matchesCatalog = (catalog == null || procCatalog == null || LikeMatcher.Matches(catalog, procCatalog));
            bool matchesSchema = (schema == null || procSchema == null || LikeMatcher.Matches(schema, procSchema));
            if (matchesCatalog && matchesSchema) {
              ItemList<string> extra = (ItemList<string>)attributeReader.ReadAttributes(row);
              procedures.Add(new IProcedureInfo(NormalizeCatalog(procCatalog), NormalizeSchema(procSchema), procName, procType, procDescription, extra));
            }
          }
        } finally {
          if (parsedAttributes != null) {
            ((IDisposable)parsedAttributes).Dispose();
          }
        }
      }

      if (sys_transaction != null) {
        IProcedureInfo[] transactionProcedures = sys_transaction.GetProcedures(catalog, schema, procedure);
        if (transactionProcedures != null) {
          foreach (IProcedureInfo proc in transactionProcedures) {
            procedures.Add(proc);
          }
        }
      }
      return(procedures.ToArrayOf(typeof(IProcedureInfo)));
    }

    /// <summary>
    /// Parameters from sys_spparams.rsd take precedence. sys_transaction is used only when that
    /// script is missing, and with neither an empty array is returned.
    /// </summary>
    public override IProcedureParameter[] GetProcedureParameters(string catalog, string schema, string procedure) {
      string path = GetSchemaPath("sys_spparams");
      if (!StringUtil.IsNullOrEmpty(path)) {
        ConnectionContext3 props = new ConnectionContext3();
        if (procedure != null) {
          props.Add("ProcedureName",procedure);
        }
        if (catalog != null) {
          props.Add("CatalogName",catalog);
        }
        if (schema != null) {
          props.Add("SchemaName",schema);
        }
        ItemList<IDocumentNode> rows = null;
        try {
          rows = GetRsdData(null, null, null, 0, path, props, 0, AuthMode.None);
        } catch (CdcException ex) {
          bool iscasesensitive = Session.GetOptionBool(ConnectionOption.IdentifiersCaseSensitive, false);
          // Applies the same 404 case-sensitivity hint as GetIndexes.
          if (iscasesensitive && StringUtil.AreEqual("404", ex.GetCode())) { // "404" indicates the exception is about the error of object not found, including catalog, schema, table.
            throw ErrorFactory2.Create(ex.GetCode(), ex.GetDetails() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[] { ProviderInfo.DataSourceName });
          }
          throw;
        }

        // ordinal counts accepted rows across the whole result and is never reset per procedure.
        // Example: procedures P(a, b) and Q(c) give ordinals 0, 1 and 2.
        int ordinal = 0;
        ItemList<IProcedureParameter> parameters = new ItemList<IProcedureParameter>();
        RowAttributeReader attributeReader = new RowAttributeReader(null);
        ColumnEnumerator<IDocumentNode> parsedAttributes = rows.CreateEnumerator();
        try {
          while (parsedAttributes.MoveNext()) {
            IDocumentNode row = parsedAttributes.Current;
            string procCatalog = row.GetValue("BaseCatalogName");
            string procSchema = row.GetValue("BaseSchemaName");
            string procName = row.GetValue("ProcedureName");
            // Rows without a ProcedureName are skipped and do not consume an ordinal.
            if (!StringUtil.IsNullOrEmpty(procName)) {
              string paramName = row.GetValue("ParameterName");
              string direction = row.GetValue("Direction");
              string dataType = row.GetValue("DataTypeName");
              string columnSize = row.GetValue("ColumnSize");
              // An empty ColumnSize becomes the string "2000", which is passed on without parsing.
              if (StringUtil.IsNullOrEmpty(columnSize)) {
                columnSize = "2000";
              }
              string numericScale = row.GetValue("NumericScale");
              string description = row.GetValue("Description");
              // IsNullable falls back to true and IsRequired to false when they are absent.
              bool isNullable = StringUtil.ParseBool(row.GetValue("IsNullable"), true);
              bool isRequired = StringUtil.ParseBool(row.GetValue("IsRequired"), false);
              ItemList<string> extra = (ItemList<string>)attributeReader.ReadAttributes(row);
              parameters.Add(MetaHelper.CreateProcedureParameter(NormalizeCatalog(procCatalog), NormalizeSchema(procSchema), procName, paramName, direction, isNullable, isRequired, dataType, columnSize, numericScale, description, ordinal++, extra));
            }
          }
        } finally {
          if (parsedAttributes != null) {
            ((IDisposable)parsedAttributes).Dispose();
          }
        }
        return(parameters.ToArrayOf(typeof(IProcedureParameter)));
      } else if (sys_transaction != null) {
        return(sys_transaction.GetProcedureParameters(catalog, schema, procedure));
      } else {
        return(new IProcedureParameter[0]);
      }
    }

    /// <summary>
    /// Binds parameters unless the flags say to skip binding. DDL then goes to ExecRdt, DropDrt or
    /// ExecRda, chosen by the parsed command, and everything else goes to the base BuildCommand. If
    /// any branch yields a null reader, for example a DDL helper that finds no sys_tables script,
    /// the statement is retried through sys_transaction.
    /// </summary>
    public override DataReader CreateStatement(IResultCursor cursor, ExecutionContext parameters, int flags) {
      DataReader gret = null;
      DbRequest request = cursor.GetTable();
      CommandParameter command = request.GetStatement();

      if (!PageOps.SkipsParameterBinding(flags)) {
        DbUtilities.BindStatementParameters(command, parameters, Session.GetDefaultNames());
      }

      if (command.GetCreateTable() != null) {
        gret = ExecRdt(request);
      } else if (command.GetDropTable() != null) {
        gret = DropDrt(request);
      } else if (command.GetAlterTable() != null) {
        gret = ExecRda(request);
      } else {
        int kind = request.GetKind();
        string target = DataProviderBase.GetTargetName(request, kind);
        // Quoted target names are unquoted, so the Table property carries the bare name.
        if (IdentifierValidator.IsQuoted(target)) {
          target = MetaHelper.Unquote(target);
        }
        // A kind-1 request that is not a procedure call uses sys_data.rsd; procedure calls and
        // other kinds use sys_call.rsd. Both paths are built directly from the session location,
        // not through GetSchemaPath.
        bool isDataQuery = kind == 1 && !command.IsProcedureCall();
        string schemaPath;
        if (isDataQuery) {
          schemaPath = StringUtil.CombinePath(Session.GetLocation(), "sys_data.rsd");
        } else {
          schemaPath = StringUtil.CombinePath(Session.GetLocation(), "sys_call.rsd");
        }
        ConnectionContext3 properties;
        // The property set is chosen in priority order. Single-column binding gets an empty set;
        // kind 4 or a procedure call gets procedure inputs; the BuildColumnList option gets a
        // built column list; anything else gets an empty set.
        if (DbUtilities.IsSingleColumnBinding(Session, request)) {
          properties = new ConnectionContext3();
        } else if (request.GetKind() == 4 || command.IsProcedureCall()) {
          ParameterNameList inputParameters = null;
          // Input parameter names are available only when the cursor is a ConnectionContext2
          // holding a StoredProcedureStatement. Otherwise null is passed to BuildProcedureInputs.
          if (cursor is ConnectionContext2) {
            QueryCommandBase statement = ((ConnectionContext2)cursor).GetCommand();
            if (statement != null && statement is StoredProcedureStatement) {
              inputParameters = ((StoredProcedureStatement)statement).GetInputParameters();
            }
          }
          int scriptFlags = ICommandFactory.Query | ICommandFactory.Modify | ICommandFactory.Call;
          // With ValidateStoredProcedureParameters on, the call fails before execution when
          // FindScript finds no script with query, modify or call capability at the chosen path.
          if (FindScript(schemaPath, scriptFlags) == null && Session.GetBoolOption("ValidateStoredProcedureParameters", false)) {
            throw new CdcException("CoreException", StringUtil.Format("<{0}> is not a valid stored procedure.", target));
          }
          properties = BuildProcedureInputs(request, parameters, inputParameters);
        } else if (Session.GetOptionBool(ConnectionOption.BuildColumnList, false)) {
          properties = new ColumnListBuilder(Session).Build(request, parameters);
        } else {
          properties = new ConnectionContext3();
        }
        // If the builder returned null, no Table entry is added and null is passed on to
        // BuildCommand.
        if (properties != null) {
          properties.Add("Table", target);
        }
        // Only non-DDL statements reach the base BuildCommand from this method.
        gret = base.BuildCommand(cursor, request, parameters, flags, schemaPath, properties);
      }

      if (gret == null && sys_transaction != null) {
        gret = sys_transaction.CreateStatement(cursor, parameters, flags);
      }
      return(gret);
    }

    /// <summary>
    /// Tests sys_transaction first. Then either an instance of the configured ConnectionTesterType
    /// is attached to a new script editor, or sys_connect.rsd is run. When neither a tester type
    /// nor the script exists, error 600 is thrown even if the sys_transaction test passed.
    /// </summary>
    public override void TestConnection() {
      if (sys_transaction != null) {
        sys_transaction.TestConnection();
      }
      Type testerType = (Type)Session.GetOptionObject(ConnectionOption.ConnectionTesterType);
      // The created instance is cast to IReportWriter, so a configured type that does not
      // implement it throws InvalidCastException here.
      IReportWriter tester = testerType == null ? null : (IReportWriter)StringUtil.CreateInstance(testerType);
      if (tester != null) {
        IDocumentEditor editor = GetScriptResolver().CreateEditor((ResourceKey)null, (ItemBatch)null);
        editor.Attach(tester);
      } else {
        string schemaPath = GetSchemaPath("sys_connect");
        if (!StringUtil.IsNullOrEmpty(schemaPath)) {
          GetRsdData(null, null, null, 0, schemaPath, null, 0, AuthMode.DOMTable);
        }
        else {
          throw ErrorFactory2.Create("600", "This provider does not support testing connections.", new object[0]);
        }
      }
    }

    /// <summary>
    /// Opens sys_transaction, then runs sys_connect.rsd when RunConnectScript is set and the script
    /// exists. Finally, when GenerateSchemaFiles is "OnStart", it generates schema files for all
    /// tables and views through FakePostOpen, using the same lock and re-entrancy guard as
    /// GetColumns.
    /// </summary>
    public override void OpenConnection() {
      if (sys_transaction != null) {
        sys_transaction.OpenConnection();
      }
      if (Session.HasOption(ConnectionOption.RunConnectScript)) {
        string tableName = "sys_connect.rsd";
        // Existence is checked both on disk under the session location and in the script store.
        // Either way, the location-based path is the one passed to GetRsdData.
        if (StringUtil.PathExists(StringUtil.CombinePath(Session.GetLocation(), tableName)) ||
            GetScriptStore().Contains(tableName)) {
          string schemaFile = StringUtil.CombinePath(Session.GetLocation(), tableName);
          GetRsdData(null, null, null, 0, schemaFile, null, 0, AuthMode.DOMTable);
        }
      }
      if (!m_GenerationInProgress) {
        bool locked = false;
        try {
          m_GenerationInProgress = true;
          string generateSchemaFiles = Session.GetOptionString("GenerateSchemaFiles");
          bool ignoreGenerate = Session.GetBoolOption("_ignore_generateschemafiles", false);
          if (StringUtil.EqualsIgnoreCase("OnStart", generateSchemaFiles) && !ignoreGenerate) {
            if (GetSchemaGenerator().GetWriter() != null) {
              GetSchemaGenerator().Lock();
              locked = true;
            }
            FakePostOpen((string)null, (string)null);
          }
        } finally {
          if (locked) {
            GetSchemaGenerator().Unlock();
          }
          m_GenerationInProgress = false;
        }
      }
    }

    /// <summary>
    /// sys_transaction is closed first, then sys_disconnect.rsd runs with AuthMode.Silent. Any
    /// exception from resolving or running that script is only logged at INFO level, so the
    /// disconnect script never makes CloseConnection throw.
    /// </summary>
    public override void CloseConnection() {
      if (sys_transaction != null) {
        this.sys_transaction.CloseConnection();
      }
      try {
        string tableName = GetSchemaPath("sys_disconnect");
        if (!StringUtil.IsNullOrEmpty(tableName)) {
          ConnectionContext3 props = new ConnectionContext3();
          GetRsdData(null, null, null, 0, tableName, props, 0, AuthMode.Silent);
        }
      } catch (System.Exception x) {
        Session.WriteLog(ExceptionFormatter.Format(x), 0, "INFO", "Connec");
      }
    }

    /// <summary>
    /// Delegates unchanged to the base implementation. CreateStatement calls base.BuildCommand
    /// directly, so an override of this method in a subclass does not affect that path.
    /// </summary>
    protected override DataReader BuildCommand(IResultCursor cursor, DbRequest request, ExecutionContext parameters, int flags, string schemaPath, ConnectionContext3 properties) {
      DataReader gret = base.BuildCommand(cursor, request, parameters, flags, schemaPath, properties);
      return(gret);
    }

    /// <summary>
    /// Turns sys_tablecolumns.rsd rows into IColumnInfo entries. Visible columns get ordinals
    /// 0..n-1 in row order. Hidden columns are kept only when isIndexed is true and are appended
    /// after all visible ones with ordinals continuing from n. Example: rows a, h (hidden), b give
    /// a=0, b=1, h=2.
    /// </summary>
    internal IColumnInfo[] BuildColumns(string schemaName, ItemList<IDocumentNode> schema, bool isIndexed) {
      ItemList<IColumnInfo> schemaColumns = new ItemList<IColumnInfo>();
      ItemList<IColumnInfo> indexColumns = new ItemList<IColumnInfo>();
      int cols = 0;
      bool retrieveCatalog = Session.HasOption(ConnectionOption.SupportsSchemas);
      bool retrieveSchema = Session.HasOption(ConnectionOption.SupportsCatalogs);
      bool normalizeSchema = Session.GetBoolOption("Normalizeschema", false);
      // Unlike GetIndexes, cat and sch are not reset per row. A BaseCatalogName or BaseSchemaName
      // from one row therefore carries over to later rows that lack one.
      string cat = Session.GetCatalogName();
      string sch = Session.GetSchemaName();
      bool uppercaseSchemas = Session.UseUppercaseIdentifiers();
      // Must run before SCHEMA_COLUMNS is read on the next line, because the array is created
      // lazily.
      SetupNormalizedSchemaColumns();
      RowAttributeReader scp = new RowAttributeReader(SCHEMA_COLUMNS);
      TypeDescriptorBase dataTypeDescriptors = Session.GetTypeDescriptors();
      for (int i=0; i < schema.CountItems(); i++) {
        IDocumentNode parsedColumn = schema.GetAt(i);
        string typeName = parsedColumn.GetValue("DataTypeName");
        // DataTypeName wins; SystemDataType is used only when DataTypeName is null or empty.
        typeName = StringUtil.IsNullOrEmpty(typeName) ? parsedColumn.GetValue("SystemDataType") : typeName;
        string refs = parsedColumn.GetValue("References");
        bool isReference = (!StringUtil.IsNullOrEmpty(refs));
        bool isKey = StringUtil.ParseBool(parsedColumn.GetValue("IsKey"), false);
        bool isReadOnly = StringUtil.ParseBool(parsedColumn.GetValue("IsReadOnly"), false);
        bool isDbGenerated = StringUtil.ParseBool(parsedColumn.GetValue("IsDBGenerated"), false);
        bool isAutoIncrement = StringUtil.ParseBool(parsedColumn.GetValue("IsAutoIncrement"), false);
        // Scale is looked up under alternative names in turn: NumericScale, then decimal_digits,
        // then scale. Precision likewise falls back from NumericPrecision to precision.
        string numscale = parsedColumn.GetValue("NumericScale");
        if (numscale == null) {
          numscale = parsedColumn.GetValue("NumericScale");
        }
        if (numscale == null) {
          numscale = parsedColumn.GetValue("decimal_digits");
        }
        if (numscale == null) {
          numscale = parsedColumn.GetValue("scale");
        }
        string numprec = parsedColumn.GetValue("NumericPrecision");
        if (numprec == null) {
          numprec = parsedColumn.GetValue("precision");
        }
        // A mapped type takes size, precision and scale from the descriptor of the mapped type
        // code. An unmapped type keeps only the descriptor's size and is reported as "string" with
        // type code 16 and zero precision and scale.
        string mappedType = MapDataTypeName(typeName);
        string colsizeraw = parsedColumn.GetValue("ColumnSize");
        // "longvarchar" always gets MaxColumnSize. Otherwise a missing ColumnSize becomes -1, as
        // does any value ParseInt cannot read. Example: "50" gives 50, and an absent value gives
        // -1.
        int colsize = StringUtil.AreEqual("longvarchar", typeName) ? MaxColumnSize : (colsizeraw != null ? StringUtil.ParseInt(colsizeraw, -1) : -1);
        int typeCode;
        ColumnDescriptor desc;
        int size;
        int precision;
        int scale;
        if (mappedType == null) {
          typeCode = MetaHelper.GetTypeCode(typeName);
          try {
            // Key columns always pass true as the last descriptor argument; other columns pass
            // whether they have References. A descriptor failure is rethrown as a
            // DataTypeDescriptor CdcException wrapping the original.
            desc = dataTypeDescriptors.CreateDescriptor(typeCode, colsize, numprec, numscale, (isKey ? true : isReference));
          } catch (System.Exception ex) {
            throw new CdcException("DataTypeDescriptor", StringUtil.GetMessage(ex), ex);
          }
          size = desc.Size;
          precision = 0;
          scale = 0;
          mappedType = "string";
          typeCode = 16;
        } else {
          typeCode = MetaHelper.GetTypeCode(mappedType);
          try {
            desc = dataTypeDescriptors.CreateDescriptor(typeCode, colsize, numprec, numscale, (isKey ? true : isReference));
          } catch (System.Exception ex) {
            throw new CdcException("DataTypeDescriptor", StringUtil.GetMessage(ex), ex);
          }
          size = desc.Size;
          precision = desc.Precision;
          scale = desc.Scale;
        }
        string nullable = parsedColumn.GetValue("IsNullable");
        if (nullable == null) {
          nullable = parsedColumn.GetValue("is_nullable");
        }
        // Nullability falls back to the opposite of IsKey, so keys are non-nullable unless the row
        // says otherwise. IsOwnedByDB falls back to isReadOnly for key columns and to false for
        // all others.
        bool isNullable = StringUtil.ParseBool(nullable, !isKey);
        bool isOwnedByDb = StringUtil.ParseBool(parsedColumn.GetValue("IsOwnedByDB"), (isKey ? isReadOnly : false));
        bool isHidden = StringUtil.ParseBool(parsedColumn.GetValue("IsHidden"), false);
        // With the Normalizeschema option on, a row whose Normalized value is present and parses
        // as false becomes hidden. A value that does not parse falls back to true and leaves the
        // column visible.
        if (!isHidden && normalizeSchema) {
          string normalized = parsedColumn.GetValue("Normalized");
          if (!StringUtil.IsNullOrEmpty(normalized) && !StringUtil.ParseBool(normalized, true)) {
            isHidden = true;
          }
        }
        // Hidden columns are dropped entirely unless isIndexed is true; GetSchemaColumnsInternal
        // passes true.
        if (!isIndexed && isHidden) {
          continue;
        }
        if (retrieveCatalog || retrieveSchema) {
          if (parsedColumn.GetValue("BaseCatalogName") != null) {
            cat = parsedColumn.GetValue("BaseCatalogName");
          }
          if (retrieveCatalog && parsedColumn.GetValue("BaseSchemaName") != null) {
            sch = parsedColumn.GetValue("BaseSchemaName");
          }
        }
        // Rows without TableName take schemaName, which GetSchemaColumnsInternal supplies as the
        // requested table and which can be null.
        string tableName = parsedColumn.GetValue("TableName");
        if (tableName == null) {
          tableName=schemaName;
        }
        string columnName = parsedColumn.GetValue("ColumnName");
        // With uppercase identifiers on, the names are upper-cased with culture-sensitive ToUpper.
        // The carried-over cat and sch values are upper-cased too.
        if (uppercaseSchemas) {
          if (cat != null) {
            cat = cat.ToUpper();
          }
          if (sch != null) {
            sch = sch.ToUpper();
          }
          if (tableName != null) {
            tableName = tableName.ToUpper();
          }
          if (columnName != null) {
            columnName = columnName.ToUpper();
          }
        }
        int ordinalVal;
        if (!isHidden) {
          // Only visible columns consume ordinals here. Hidden ones get a placeholder 0 and are
          // renumbered in the second pass below.
          ordinalVal = cols++;
        } else {
          ordinalVal = 0;
        }
        int dotnetType = MetaHelper.GetDotNetTypeCode(mappedType);
        string description = parsedColumn.GetValue("Description");
        ItemList<string> addColProp = (ItemList<string>)scp.ReadAttributes(parsedColumn);
        if (isHidden) {
          IColumnInfo indexcol = new IColumnInfo(0, cat, sch, tableName, columnName, typeCode, dotnetType, size, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, refs, addColProp);
          indexColumns.Add(indexcol);
        } else {
          IColumnInfo col = new IColumnInfo(ordinalVal, cat, sch, tableName, columnName, typeCode, dotnetType, size, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, refs, addColProp);
          schemaColumns.Add(col);
        }
      }

      // Second pass: each hidden column is cloned with the next ordinal after the visible ones,
      // copying every other field unchanged.
      ColumnEnumerator<IColumnInfo> hiddenColumns = indexColumns.CreateEnumerator();
      try {
        while (hiddenColumns.MoveNext()) {
          IColumnInfo col = hiddenColumns.Current;
          IColumnInfo newcol = IColumnInfo.CloneWithOrdinal(col, cols++, col.GetCatalog(), col.GetSchema(), col.GetTableName(), col.GetColumnName(), col.GetDataType(), col.GetDotNetType(), col.GetColumnSize(), col.GetPrecision(), col.GetScale(), col.IsDbGenerated(), col.IsOwnedByDb(), col.IsHidden(), col.IsNullable(), col.IsReadOnly(), col.IsKey(), col.IsAutoIncrement(), col.GetDescription(), col.GetReferences(), col.GetExtraProperties(), col.GetDefaultValue());
          schemaColumns.Add(newcol);
        }
      } finally {
        if (hiddenColumns != null) {
          ((IDisposable)hiddenColumns).Dispose();
        }
      }
      return(schemaColumns.ToArrayOf(typeof(IColumnInfo)));
    }

    /// <summary>
    /// Returns null only when sys_tablecolumns.rsd cannot be resolved, which is what lets
    /// GetColumns fall back to sys_transaction. When the script exists but the session has metadata
    /// disabled, the script is not run and BuildColumns receives an empty list, giving an empty
    /// array.
    /// </summary>
    private IColumnInfo[] GetSchemaColumnsInternal(string catalog, string schema, string table) {
      ItemList<IDocumentNode> schemaTable = new ItemList<IDocumentNode>();

      string tableName = GetSchemaPath("sys_tablecolumns");

      if (!StringUtil.IsNullOrEmpty(tableName)) {
        ConnectionContext3 props = new ConnectionContext3();
        if (table != null) {
          props.Add("TableName",table);
        }
        if (catalog != null) {
          props.Add("CatalogName",catalog);
        }
        if (schema != null) {
          props.Add("SchemaName",schema);
        }

        if (schemaTable.CountItems() == 0 && !Session.IsMetadataDisabled()) {
          try {
            schemaTable = GetRsdData(null, null, null, 0, tableName, props, 0, AuthMode.None);
          } catch (CdcException ex) {
            bool iscasesensitive = Session.GetOptionBool(ConnectionOption.IdentifiersCaseSensitive, false);
            // Applies the same 404 case-sensitivity hint as GetIndexes.
            if (iscasesensitive && StringUtil.AreEqual("404", ex.GetCode())) { // "404" indicates the exception is about the error of object not found, including catalog, schema, table.
              throw ErrorFactory2.Create(ex.GetCode(), ex.GetDetails() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[] { ProviderInfo.DataSourceName });
            }
            throw;
          }
        }

        return(BuildColumns(table,schemaTable,true));
      } else {
        return(null);
      }
    }

    /// <summary>
    /// Runs sys_tables.rsd with a filter for each non-null argument, then filters the rows again
    /// here. When tableTypes is given, rows whose TableType is empty or not in the list are
    /// skipped. Catalog and schema are matched with LikeMatcher, where null on either side counts
    /// as a match. Returns null only when the script path does not resolve.
    /// </summary>
    private ITableEntry[] GetSchemaTablesInternal(string catalog, string schema, string tableName, string[] tableTypes) {
      string tablePath = GetSchemaPath("sys_tables");
      if (!StringUtil.IsNullOrEmpty(tablePath)) {
        ConnectionContext3 props = new ConnectionContext3();
        if (catalog != null) {
          props.Add("CatalogName",catalog);
        }
        if (schema != null) {
          props.Add("SchemaName",schema);
        }
        if (tableName != null) {
          props.Add("TableName",tableName);
        }
        if (tableTypes != null) {
          // The table types are sent as a List<string>, not as a joined string.
          props.Add("TableType",new List<string>(tableTypes));
        }
        ItemList<IDocumentNode> t = null;
        ItemList<ITableEntry> schemaTables = new ItemList<ITableEntry>();

        if (t == null || t.CountItems() < 1) {
          try {
            t = GetRsdData(null, null, null, 0, tablePath, props, 0, AuthMode.None);
          } catch (CdcException ex) {
            bool iscasesensitive = Session.GetOptionBool(ConnectionOption.IdentifiersCaseSensitive, false);
            // Applies the same 404 case-sensitivity hint as GetIndexes.
            if (iscasesensitive && StringUtil.AreEqual("404", ex.GetCode())) { // "404" indicates the exception is about the error of object not found, including catalog, schema, table.
              throw ErrorFactory2.Create(ex.GetCode(), ex.GetDetails() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[] { ProviderInfo.DataSourceName });
            }
            throw;
          }
        }

        // Names from HiddenTables are lower-cased into a lookup. A table listed there has its
        // SupportGetDeleted flag forced to false.
        ConnectionContext3 hidden = new ConnectionContext3();
        string[] hclist = Session.GetOptionList(ConnectionOption.HiddenTables);
        for (int i=0; i < hclist.Length; i++) {
          string part = hclist[i];
          hidden.Add(part.ToLower(), true);
        }

        RowAttributeReader attributeReader = new RowAttributeReader(null);
        ColumnEnumerator<IDocumentNode> parsedAttributes = t.CreateEnumerator();
        try {
          while (parsedAttributes.MoveNext()) {
            IDocumentNode row = parsedAttributes.Current;
            string tblType = row.GetValue("TableType");
            if (tableTypes != null) {
              if (StringUtil.IsNullOrEmpty(tblType) || !StringUtil.Contains(tableTypes, tblType)) {
                continue;
              }
            }
            string tblCatalog = row.GetValue("BaseCatalogName");
            string tblSchema = row.GetValue("BaseSchemaName");
            string tblName = row.GetValue("TableName");
            string tblDescription = row.GetValue("Description");
            // IsHidden only marks the entry; hidden tables are still returned.
            bool isTableHidden = StringUtil.ParseBool(row.GetValue("IsHidden"), false);
            bool matchesCatalog = (catalog == null || tblCatalog == null || LikeMatcher.Matches(catalog, tblCatalog));
            bool matchesSchema = (schema == null || tblSchema == null || LikeMatcher.Matches(schema, tblSchema));
            if (matchesCatalog && matchesSchema) {
              // SupportGetDeleted falls back to true when absent. The row's name is passed through
              // NormalizeIdentifier before it is checked against the lower-cased hidden list.
              bool cancountrows = StringUtil.ParseBool(row.GetValue("SupportGetDeleted"), true);
              if (cancountrows) {
                string tbln = StringUtil.NormalizeIdentifier(tblName);
                if (hidden.ContainsKey(tbln)) {
                  cancountrows = false;
                }
              }
              // The row is modified in place before ReadAttributes runs, so the reader sees the
              // rewritten SupportGetDeleted value.
              row.SetValue("SupportGetDeleted", (cancountrows ? "true" : "false"));
              ItemList<string> extra = (ItemList<string>)attributeReader.ReadAttributes(row);
              schemaTables.Add(new ITableEntry(NormalizeCatalog(tblCatalog), NormalizeSchema(tblSchema), tblName, tblType, null, tblDescription, isTableHidden, extra));
            }
          }
        } finally {
          if (parsedAttributes != null) {
            ((IDisposable)parsedAttributes).Dispose();
          }
        }
        return(schemaTables.ToArrayOf(typeof(ITableEntry)));
      }
      return(null);
    }

    /// <summary>
    /// Handles CREATE TABLE. The table name, query text and column definitions are packed into
    /// properties, and sys_tables.rsd is run with AuthMode.Execute. Unless the session enables the
    /// "create" feature, info:methods must mention "post", and an existing table is either a no-op
    /// (IF NOT EXISTS, returning an empty result with no columns) or an error. Returns null when
    /// the script is missing, so CreateStatement can try sys_transaction.
    /// </summary>
    private DataReader ExecRdt(DbRequest request) {
      CommandParameter command = request.GetStatement();
      string path = GetSchemaPath("sys_tables");
      if (!StringUtil.IsNullOrEmpty(path)) {
        TableIdentifier ct = command.GetCreateTable();
        ConnectionContext3 properties = new ConnectionContext3();
        properties.Add("table", ct.GetName());
        properties.Add("query", command.GetText());
        _rExecuteAlterTable(properties, ct.GetColumns(), false);
        bool foundMethod = false;
        if (Session.IsFeatureEnabled("create")) {
          foundMethod = true;
        }
        if (!foundMethod) {
          IDocumentNode info = GetScriptInfo(path, true).GetAt(0);
          string methods = info.GetValue("info:methods");
          // This is a case-insensitive substring check, so any methods value containing "post",
          // such as "GET,POST", passes.
          if (methods == null || (!methods.ToLower().Contains("post"))) {
            throw ErrorFactory2.Create("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", new object[0]);
          }

          // The existence lookup uses the name only, with null catalog and schema.
          TableList existing = Session.FindTables((string)null, (string)null, ct.GetName());
          if (existing.GetCount() > 0) {
            if (ct.IfNotExists()) {
              return new QueryBuilder(Session, null).WithColumns(new IColumnInfo[0], new JsonColumnList<JsonArray>()).Build();
            } else {
              throw ErrorFactory2.Create("ExecuteException", "The table [{0}] already exists.", new object[] { ct.GetName() });
            }
          }
        }
        // A temporary cursor wraps the command for the script run. The finally block resets it
        // whether the script succeeds or throws, and the reported affected-row count is 0.
        IResultCursor maybeCreateTable = new ConnectionContext2(Session, new DbRequest(command, 1, (string)null, (string)null));
        try {
          GetRsdData(maybeCreateTable, maybeCreateTable.GetTable(), null, 0, path, properties, 1, AuthMode.Execute);
          return(new QueryBuilder(Session, null).WithAffectedRows(0).Build());
        } finally {
          maybeCreateTable.Reset();
        }
      }
      else {
        return(null);
      }
    }

    /// <summary>
    /// Handles DROP TABLE much like ExecRdt, but requires "delete" in info:methods and searches by
    /// the target's catalog, schema and name. IF EXISTS on a missing table returns an affected-row
    /// count of -1 instead of an error. The script call passes 3 where ExecRdt passes 1.
    /// </summary>
    private DataReader DropDrt(DbRequest request) {
      CommandParameter command = request.GetStatement();
      string path = GetSchemaPath("sys_tables");
      if (!StringUtil.IsNullOrEmpty(path)) {
        DropTableCommand dt = command.GetDropTable();
        ConnectionContext3 properties = new ConnectionContext3();
        properties.Add("table", dt.GetName());
        properties.Add("query", command.GetText());
        bool foundMethod = false;
        if (Session.IsFeatureEnabled("drop")) {
          foundMethod = true;
        }
        if (!foundMethod) {
          IDocumentNode info = GetScriptInfo(path, true).GetAt(0);
          string methods = info.GetValue("info:methods");
          if (methods == null || (!methods.ToLower().Contains("delete"))) {
            throw ErrorFactory2.Create("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", new object[0]);
          }

          TableInfo dropDeleteTable = dt.GetTable();
          TableList table = Session.FindTables(dropDeleteTable.GetCatalog(), dropDeleteTable.GetSchema(), dropDeleteTable.GetName());
          if (table.GetCount() <= 0) {
            if (dt.IfExists()) {
              return new QueryBuilder(Session, null).WithAffectedRows(-1).Build();
            } else {
              throw ErrorFactory2.Create("ExecuteException", "The table [{0}] does not exist.", new object[] { dt.GetName() });
            }
          }
        }

        IResultCursor bulkdelete = new ConnectionContext2(Session, new DbRequest(command, 1, (string)null, (string)null));
        try {
          GetRsdData(bulkdelete, bulkdelete.GetTable(), null, 0, path, properties, 3, AuthMode.Execute);
          return(new QueryBuilder(Session, null).WithAffectedRows(0).Build());
        } finally {
          bulkdelete.Reset();
        }
      }
      else {
        return(null);
      }
    }

    /// <summary>
    /// Handles ALTER TABLE. Unlike the other DDL helpers, it checks for sys_tables.rsd by file
    /// existence or the script store rather than GetSchemaPath, and passes the bare file name to
    /// GetScriptInfo and GetRsdData. It requires the "alter" feature or "merge" in info:methods. IF
    /// EXISTS on a missing table yields an empty column result.
    /// </summary>
    private DataReader ExecRda(DbRequest request) {
      CommandParameter command = request.GetStatement();
      string dataFileName = "sys_tables.rsd";
      string dataPath = StringUtil.CombinePath(Session.GetLocation(), dataFileName);
      ConnectionStringBuilder dataFilePresentTest = new ConnectionStringBuilder(dataPath);
      if (!(dataFilePresentTest.Exists() || GetScriptStore().Contains(dataFileName))) {
        // DML support has to be present
        return(null);
      }

      ColumnAlteration alter = command.GetAlterTable();
      ConnectionContext3 alterActionProperties = new ConnectionContext3();
      alterActionProperties.Add("table", alter.GetName());
      alterActionProperties.Add("query", command.GetText());
      ColumnChange change = alter.GetChange();
      // The alteroption names ADD, ALTER or DROP COLUMN; any other action adds no alteroption
      // property.
      switch (change.GetAction()) {
        case ColumnCategory.Add:
          alterActionProperties.Add("alteroption", "ADD COLUMN");
          break;
        case ColumnCategory.Modify:
          alterActionProperties.Add("alteroption", "ALTER COLUMN");
          break;
        case ColumnCategory.Drop:
          alterActionProperties.Add("alteroption", "DROP COLUMN");
          break;
      }

      _rExecuteAlterTable(alterActionProperties, change.GetColumns(), change.GetAction() == ColumnCategory.Drop);

      bool foundMethod = false;
      if (Session.IsFeatureEnabled("alter")) {
        foundMethod = true;
      }
      if (!foundMethod) {
        IDocumentNode info = GetScriptInfo(dataFileName, true).GetAt(0);
        string methods = info.GetValue("info:methods");
        if (methods == null || (!methods.ToLower().Contains("merge"))) {
          throw ErrorFactory2.Create("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.", new object[0]);
        }

        TableInfo alteredTable = alter.GetTable();
        TableList table = Session.FindTables(alteredTable.GetCatalog(), alteredTable.GetSchema(), alteredTable.GetName());
        if (table.GetCount() <= 0) {
          if (alter.IfExists()) {
            return new QueryBuilder(Session, null).WithColumns(new IColumnInfo[0], new JsonColumnList<JsonArray>()).Build();
          } else {
            throw ErrorFactory2.Create("ExecuteException", "The table [{0}] does not exist.", new object[] { alter.GetName() });
          }
        }
      }

      // Same temporary-cursor pattern as ExecRdt, passing 2 where ExecRdt passes 1. The cursor is
      // reset in finally.
      IResultCursor alterTable = new ConnectionContext2(Session, new DbRequest(command, 1, (string)null, (string)null));
      try {
        GetRsdData(alterTable, alterTable.GetTable(), null, 0, dataFileName, alterActionProperties, 2, AuthMode.Execute);
        return(new QueryBuilder(Session, null).WithAffectedRows(0).Build());
      } finally {
        alterTable.Reset();
      }
    }

    /// <summary>
    /// Flattens the column definitions into nine parallel string lists, one entry per column in
    /// order, so index i in every list describes column i. The booleans become "true" or "false".
    /// When columns is null, no properties are added at all.
    /// </summary>
    private static void _rExecuteAlterTable(ConnectionContext3 properties, NodeList<ColumnDefinition> columns, bool isDrop) {
      if (columns != null) {
        ItemList<string> names = new ItemList<string>();
        ItemList<string> types = new ItemList<string>();
        ItemList<string> rbstypes = new ItemList<string>();
        ItemList<string> iskeys = new ItemList<string>();
        ItemList<string> sizes = new ItemList<string>();
        ItemList<string> scales = new ItemList<string>();
        ItemList<string> nullables = new ItemList<string>();
        ItemList<string> defaults = new ItemList<string>();
        ItemList<string> autoincrements = new ItemList<string>();
        IExpressionEnumerator<ColumnDefinition> ipn = columns.CreateEnumerator();
        try {
          while (ipn.MoveNext()) {
            ColumnDefinition parsedColumn = ipn.Current;
            names.Add(parsedColumn.Name);
            types.Add(parsedColumn.DataType);
            rbstypes.Add(parsedColumn.NativeDataType);
            iskeys.Add(parsedColumn.IsKey ? "true" : "false");
            sizes.Add(parsedColumn.Size);
            scales.Add(parsedColumn.Scale);
            nullables.Add(parsedColumn.IsNullable ? "true" : "false");
            defaults.Add(parsedColumn.DefaultValue);
            autoincrements.Add(parsedColumn.AutoIncrement);
          }
        } finally { if (ipn != null) ((IDisposable)ipn).Dispose(); }
        properties.Add("columnname", names);
        properties.Add("datatype", types);
        properties.Add("rsbdatatype", rbstypes);
        properties.Add("iskey", iskeys);
        properties.Add("columnsize", sizes);
        properties.Add("scale", scales);
        properties.Add("isnullable", nullables);
        properties.Add("columndefault", defaults);
        properties.Add("autoincrement", autoincrements);
      }
    }

    /// <summary>
    /// Returns a flat list of name, value, name, value for every node name whose first attribute
    /// (index 0) is non-null. Example: names A with "x" and B with null give [A, x].
    /// </summary>
    private static ItemList<string> GetExtraProperties(IDocumentNode node) {
      string[] names = node.GetNames();
      ItemList<string> properties = new ItemList<string>();
      foreach (string name in names) {
        if (node.GetAttribute(name, 0) != null) {
          properties.Add(name);
          properties.Add(node.GetAttribute(name, 0));
        }
      }
      return(properties);
    }

    /// <summary>
    /// Creates the shared array on the first call; later calls keep the existing array.
    /// </summary>
    private static void SetupNormalizedSchemaColumns() {
      if (SCHEMA_COLUMNS == null) {
        SCHEMA_COLUMNS = new string[] {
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
          "scale"
        };
      }
    }

    /// <summary>
    /// Writes "&lt;table&gt;.rsd" under the session location by running CreateSchema.rsb with the
    /// table name and target file path. It throws up front when the provider flags lack
    /// CreateSchema, and returns early when the schema check reports Exists. An exception from that
    /// check is swallowed and generation goes ahead. Failures of the script itself are only logged,
    /// so a failed generation does not interrupt the metadata call that triggered it.
    /// </summary>
    private void GenerateFileSchema(string catalog, string schema, string table) {
      if ((ProviderCapabilities.GetProviderFlags() & ProviderFeature.CreateSchema) == 0u) {
        throw ErrorFactory2.Create("CreateSchema", "The provider does not allow the \"{0}\" operation.", new object[] { "CREATE SCHEMA" });
      }
      string scriptName = "CreateSchema";
      string schemaFile = table + ".rsd";
      try {
        SchemaCheckResult check = MetaHelper.CheckSchemaFile(Session.GetLocation(), GetScriptStore(), table);
        if (check == SchemaCheckResult.Exists) {
          return;
        }
      } catch (System.Exception) {
      }
      ConnectionContext3 props = new ConnectionContext3();
      string fileNameKey = "FileName";
      string location = Session.GetLocation();
      // The location directory is created when missing, so the script has a directory to write the
      // file into.
      if (!StringUtil.PathExists(location)) {
        StringUtil.CreateDirectory(location);
      }
      props.Add("TableName", table);
      props.Add(fileNameKey, StringUtil.CombinePath(location, schemaFile));
      // An empty schema argument falls back to the session's "schema" option, and SchemaName is
      // omitted if both are empty. Catalog follows the same rule with the "catalog" option.
      if (Session.HasOption(ConnectionOption.SupportsSchemas)) {
        if (StringUtil.IsNullOrEmpty(schema)) {
          schema = Session.GetOptionString("schema");
        }
        if (!StringUtil.IsNullOrEmpty(schema)) {
          props.Add("SchemaName", schema);
        }
      }
      if (Session.HasOption(ConnectionOption.SupportsCatalogs)) {
        if (StringUtil.IsNullOrEmpty(catalog)) {
          catalog = Session.GetOptionString("catalog");
        }
        if (!StringUtil.IsNullOrEmpty(catalog)) {
          props.Add("CatalogName", catalog);
        }
      }
      try {
        // The script name is passed directly as CreateSchema.rsb, not resolved through
        // GetSchemaPath.
        GetRsdData(null, null, null, 0, scriptName + ".rsb", props, 1, AuthMode.Execute);
      } catch (System.Exception x) {
        Session.WriteLog(StringUtil.GetMessage(x), 0, "INFO", "Connec");
      }
    }

    /// <summary>
    /// Lists tables and views for the given catalog and schema (both null when called from
    /// OpenConnection). It generates a schema file for each entry whose type is "TABLE" or "VIEW",
    /// ignoring case. A failure in either listing is logged and leaves that list empty, so the
    /// other list is still processed.
    /// </summary>
    private void FakePostOpen(string catalogName, string schemaName) {
      ITableEntry[] schemaTables = new ITableEntry[0];
      ITableEntry[] views = new ITableEntry[0];
      try {
        MetadataRequest args = new MetadataRequest();
        args.RemoveTableType = Session.GetOptionBool(ConnectionOption.RemoveTableType, true);
        args.GetTables = false;
        schemaTables = Session.GetTableEntries(catalogName, schemaName, (string)null, args);
      } catch (System.Exception x) {
        Session.LogError(x, 0);
      }

      try {
        MetadataRequest args = new MetadataRequest();
        args.RemoveTableType = Session.GetOptionBool(ConnectionOption.RemoveTableType, true);
        args.GetTables = false;
        views = Session.GetViewEntries(catalogName, schemaName, (string)null, args);
      } catch (System.Exception x) {
        Session.LogError(x, 0);
      }

      int i = 0;
      // Only entries typed TABLE are generated from the table list; other types returned here are
      // skipped.
      for (i = 0; i < schemaTables.Length; i++) {
        if (StringUtil.EqualsIgnoreCase("TABLE", schemaTables[i].GetTableType())) {
          GenerateFileSchema(schemaTables[i].GetCatalog(), schemaTables[i].GetSchema(), schemaTables[i].GetTableName());
        }
      }
      // Views are filtered the same way, accepting only the "VIEW" type.
      for (i = 0; i < views.Length; i++) {
        if (StringUtil.EqualsIgnoreCase("VIEW", views[i].GetTableType())) {
          GenerateFileSchema(views[i].GetCatalog(), views[i].GetSchema(), views[i].GetTableName());
        }
      }
    }
  }
}

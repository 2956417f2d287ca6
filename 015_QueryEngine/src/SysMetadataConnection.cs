/*
 * Serves catalog, schema, table, column, index and procedure metadata, plus transaction verbs, by
 * running named .rsd scripts through ExecuteAndFetch and turning the returned rows into metadata
 * arrays. Most methods first run the same two-part availability test on their script. When the
 * script is unavailable they defer to the parent, throw, or return null or an empty array,
 * depending on the method. Some listings merge parent results with their own rows: GetLocks and
 * GetProcedureList put the parent first, and GetPrivilegeList puts it last. Column and table loads
 * go through LoadTableColumns and BuildColumns, and through LoadTables and LoadTablesOrViews.
 * GetColumnList and Rollback can also write per-table schema files through GenerateSchemaFile,
 * guarded by the per-instance generatingSchemaFiles flag.
 */
using System;

namespace QueryEngine
{
  internal class SysMetadataConnection : OperationBase
  {
    /// <summary>
    /// Static and shared by all instances. InitColumnPropertyNames fills it once, and BuildColumns
    /// hands it to the NameValueCollector it creates for column rows.
    /// </summary>
    private static string[] columnPropertyNames;
    /// <summary>
    /// Per-instance re-entry guard. It is set while GetColumnList or Rollback is generating schema
    /// files and cleared in their finally blocks. Any nested call to either method on this same
    /// instance while it is set skips generation.
    /// </summary>
    private bool generatingSchemaFiles = false;

    public SysMetadataConnection(IConnectionContext context, ITransaction parentTransaction)
      : base(context, parentTransaction)
    {
    }

    /// <summary>
    /// Runs the transaction script with the GETAUTOCOMMIT verb and reads the autocommit field of
    /// the first row through StringHelper.mg, with true as the fallback. With no rows it returns
    /// true. With the script unavailable it asks the parent, and with no parent it also returns
    /// true.
    /// </summary>
    public override bool IsActive()
    {
      string script = "sys_transaction.rsd";
      // scriptMissing is true only when both checks fail: the StringHelper.o test on the resolved
      // script and the dialect's o test on the bare name. Either check passing is enough to run
      // the script, and the same two-part test recurs in most methods below.
      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
      if (!scriptMissing)
      {
        ConnectionParams parameters = new ConnectionParams();
        parameters.S("Verb", "GETAUTOCOMMIT");
        string scriptPath = StringHelper.F(connection.Ea(), script);
        ObjectList<IEntry> rows = ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Query);

        // Both a null result and an empty one fall through to the final return true instead of
        // reading PQ(0).
        if (rows != null && rows.S() > 0)
        {
          return StringHelper.mg(rows.PQ(0).hA("autocommit"), true);
        }
      }
      else
      if (parent != null)
      {
        return parent.IsActive();
      }

      return true;
    }

    /// <summary>
    /// Sends SETAUTOCOMMIT with AutoCommit as the literal text "true" or "false", and the result of
    /// the run is not read. Without the script the call is forwarded to the parent, and with
    /// neither it does nothing.
    /// </summary>
    public override void SetReadOnly(bool autoCommit)
    {
      string script = "sys_transaction.rsd";
      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
      if (!scriptMissing)
      {
        ConnectionParams parameters = new ConnectionParams();
        parameters.S("Verb", "SETAUTOCOMMIT");
        parameters.S("AutoCommit", (autoCommit ? "true" : "false"));

        string scriptPath = StringHelper.F(connection.Ea(), script);
        ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Query);
      }
      else
      if (parent != null)
      {
        parent.SetReadOnly(autoCommit);
      }
    }

    /// <summary>
    /// Sends the BEGIN verb through the transaction script. Without the script it forwards to the
    /// parent, and with neither it returns without doing anything.
    /// </summary>
    public override void Detach()
    {
      string script = "sys_transaction.rsd";
      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));

      if (!scriptMissing)
      {
        ConnectionParams parameters = new ConnectionParams();
        parameters.S("Verb", "BEGIN");
        string scriptPath = StringHelper.F(connection.Ea(), script);
        ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Query);
      }
      else
      if (parent != null)
      {
        parent.Detach();
      }
    }

    /// <summary>
    /// Sends the COMMIT verb through the transaction script, with the same parent fallback as
    /// Detach.
    /// </summary>
    public override void Suspend()
    {
      string script = "sys_transaction.rsd";
      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
      if (!scriptMissing)
      {
        ConnectionParams parameters = new ConnectionParams();
        parameters.S("Verb", "COMMIT");
        string scriptPath = StringHelper.F(connection.Ea(), script);
        ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Query);
      }
      else
      if (parent != null)
      {
        parent.Suspend();
      }
    }

    /// <summary>
    /// Sends the ROLLBACK verb through the transaction script, with the same parent fallback as
    /// Detach.
    /// </summary>
    public override void Resume()
    {
      string script = "sys_transaction.rsd";
      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
      if (!scriptMissing)
      {
        ConnectionParams parameters = new ConnectionParams();
        parameters.S("Verb", "ROLLBACK");
        string scriptPath = StringHelper.F(connection.Ea(), script);
        ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Query);
      }
      else
      if (parent != null)
      {
        parent.Resume();
      }
    }

    /// <summary>
    /// Never consults the transaction script. The value comes only from the parent, and is -1 when
    /// there is none.
    /// </summary>
    public override int GetIsolationLevel()
    {
      if (parent != null)
      {
        return parent.GetIsolationLevel();
      }

      return -1;
    }

    /// <summary>
    /// Maps the numeric level to a SETISOLATIONLEVEL text before running the script. For example,
    /// 0x1000 sends READ COMMITTED and 0x100000 sends SERIALIZABLE. -1, the value GetIsolationLevel
    /// returns without a parent, maps to REPEATABLE READ, the same as 0x10000.
    /// </summary>
    public override void SetTimeout(int isolationLevel)
    {
      string script = "sys_transaction.rsd";
      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));

      if (!scriptMissing)
      {
        ConnectionParams parameters = new ConnectionParams();
        parameters.S("Verb", "SETISOLATIONLEVEL");

        switch (isolationLevel)
        {
            case -1:
                parameters.S("IsolationLevel", "REPEATABLE READ");
                break;
            case 0x0100:
                parameters.S("IsolationLevel", "READ UNCOMMITTED");
                break;
            case 0x1000:
                parameters.S("IsolationLevel", "READ COMMITTED");
                break;
            case 0x10000:
                parameters.S("IsolationLevel", "REPEATABLE READ");
                break;
            case 0x100000:
                parameters.S("IsolationLevel", "SERIALIZABLE");
                break;
            default:
                // Any other number, such as 2, throws here, so the script never runs without an
                // IsolationLevel value.
                throw new ConnectionException("ConnectionException", ErrorFactory.y("Feature is not supported.", new object[0]));
        }
        string scriptPath = StringHelper.F(connection.Ea(), script);
        ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Query);
      }
      else
      if (parent != null)
      {
        // Validation happens only on the script path. Without the script, the raw number goes to
        // the parent unmapped.
        parent.SetTimeout(isolationLevel);
      }
    }

    /// <summary>
    /// Does nothing and does not consult the parent.
    /// </summary>
    public override void ReleaseSavepoint()
    {
    }

    /// <summary>
    /// Builds the catalog list with the parent's entries first and this connection's sys_catalogs
    /// rows appended after them. A null parent result is skipped. A missing sys_catalogs script
    /// still throws "Invalid object name", even when the parent already supplied entries.
    /// </summary>
    public override CatalogInfo[] GetLocks()
    {
      ObjectList<CatalogInfo> catalogs = new ObjectList<CatalogInfo>();
      if (parent != null)
      {
        CatalogInfo[] parentCatalogs = parent.GetLocks();
        if (parentCatalogs != null)
        {
          foreach (CatalogInfo catalog in parentCatalogs)
          {
            catalogs.Add(catalog);
          }
        }
      }

      string script = "sys_catalogs.rsd";
      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
      if (!scriptMissing)
      {
        string scriptPath = StringHelper.F(connection.Ea(), script);
        // Runs with ExecuteKind.Fetch and no parameters, so nothing filters the rows before they
        // become CatalogInfo entries.
        ObjectList<IEntry> rows = ExecuteAndFetch(null, null, 0, scriptPath, null, 0, ExecuteKind.Fetch);
        if (rows != null)
        {
          // Constructed with null, whereas BuildColumns passes columnPropertyNames to its
          // collector.
          NameValueCollector collector = new NameValueCollector(null);
          ItemEnumerator<IEntry> rowEnumerator = rows.d();
          try
          {
            while (rowEnumerator.MoveNext())
            {
              IEntry row = rowEnumerator.Current;
              string catalogName = row.hA("BaseCatalogName");
              ObjectList<string> properties = (ObjectList<string>)collector.CollectNames(row);
              catalogs.Add(new CatalogInfo(catalogName, properties));
            }
          }
          finally
          {
            // Disposal sits in finally, so an exception from CollectNames or a constructor still
            // releases the enumerator. The same pattern recurs in every row loop below.
            if (rowEnumerator != null)
            {
              ((IDisposable)rowEnumerator).Dispose();
            }
          }
        }
      }
      else
      {
        throw ErrorFactory.q("ConnectionException", "Invalid object name '{0}'.", new object[] { script });
      }

      return catalogs.a(typeof(CatalogInfo));
    }

    /// <summary>
    /// Returns schemas for catalogName: the parent's entries first, then rows from sys_schemas.rsd.
    /// CatalogName is sent only when it is non-null, so a null catalogName leaves the parameter out
    /// entirely. Each row's non-null values are copied by ToParams and stored in the CatalogItem
    /// alongside its BaseCatalogName and BaseSchemaName.
    /// </summary>
    public override CatalogItem[] GetProcedureList(string catalogName)
    {
      ObjectList<CatalogItem> schemas = new ObjectList<CatalogItem>();
      if (parent != null)
      {
        CatalogItem[] parentSchemas = parent.GetProcedureList(catalogName);
        if (parentSchemas != null)
        {
          // Array.ForEach appends in array order, which keeps the parent's order ahead of this
          // connection's rows.
          Array.ForEach(parentSchemas, delegate(CatalogItem schema) { schemas.Add(schema); });
        }
      }

      string script = "sys_schemas.rsd";
      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
      if (!scriptMissing)
      {
        string scriptPath = StringHelper.F(connection.Ea(), script);
        ConnectionParams parameters = new ConnectionParams();
        if (catalogName != null)
        {
          parameters.S("CatalogName", catalogName);
        }

        ObjectList<IEntry> rows = ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Fetch);
        if (rows != null)
        {
          ItemEnumerator<IEntry> rowEnumerator = rows.d();
          try
          {
            while (rowEnumerator.MoveNext())
            {
              IEntry row = rowEnumerator.Current;
              ConnectionParams rowValues = ToParams(row);
              schemas.Add(new CatalogItem(row.hA("BaseCatalogName"), row.hA("BaseSchemaName"), rowValues));
            }
          }
          finally
          {
            if (rowEnumerator != null)
            {
              ((IDisposable)rowEnumerator).Dispose();
            }
          }
        }
      }
      else
      {
        // As in GetLocks, a missing script throws after the parent has already been queried.
        throw ErrorFactory.q("ConnectionException", "Invalid object name '{0}'.", new object[] { script });
      }

      return schemas.a(typeof(CatalogItem));
    }

    /// <summary>
    /// Prefers this connection's sys_tables rows filtered by tableTypes. LoadTables returns null
    /// only when its script is unavailable, so an empty array from the script is returned as is and
    /// the parent is not asked. Otherwise the parent's BuildQuery is used when it implements
    /// IQueryBuilder. If it does not, the parent's GetIndexList is used, which receives no
    /// tableTypes.
    /// </summary>
    public override MetadataRecord[] BuildQuery(string catalog, string schema, string table, string[] tableTypes)
    {
      MetadataRecord[] tables = LoadTables(catalog, schema, table, tableTypes);
      if (tables != null)
      {
        return tables;
      }

      if (parent != null)
      {
        return (parent is IQueryBuilder) ? ((IQueryBuilder)parent).BuildQuery(catalog, schema, table, tableTypes) : parent.GetIndexList(catalog, schema, table);
      }
      else
      {
        return new MetadataRecord[0];
      }
    }

    /// <summary>
    /// Reads sys_tables.rsd through the TABLE branch of LoadTablesOrViews. It falls back to the
    /// parent only on null, which means the script is unavailable, and returns an empty array when
    /// there is no parent.
    /// </summary>
    public override MetadataRecord[] GetIndexList(string catalog, string schema, string table)
    {
      MetadataRecord[] records = LoadTablesOrViews(catalog, schema, table, TableKind.Table);
      if (records != null)
      {
        return records;
      }

      if (parent != null)
      {
        return parent.GetIndexList(catalog, schema, table);
      }
      else
      {
        return new MetadataRecord[0];
      }
    }

    /// <summary>
    /// The VIEW branch of LoadTablesOrViews reads sys_views.rsd, with the same null-only fallback
    /// as GetIndexList.
    /// </summary>
    public override MetadataRecord[] GetKeyList(string catalog, string schema, string table)
    {
      MetadataRecord[] records = LoadTablesOrViews(catalog, schema, table, TableKind.View);
      if (records != null)
      {
        return records;
      }

      if (parent != null)
      {
        return parent.GetKeyList(catalog, schema, table);
      }
      else
      {
        return new MetadataRecord[0];
      }
    }

    /// <summary>
    /// Loads columns from sys_tablecolumns.rsd, or from the parent when that script is unavailable.
    /// Unless generation is already running on this instance, it may then write schema files for
    /// the tables involved. The columns are returned whether or not generation runs, and a null
    /// result becomes an empty array.
    /// </summary>
    public override ColumnDefinition[] GetColumnList(string catalog, string schema, string table)
    {
      ColumnDefinition[] columns = LoadTableColumns(catalog, schema, table);

      if (null == columns)
      {
         if (parent != null)
         {
            columns = parent.GetColumnList(catalog, schema, table);
         }
      }

      // The flag is set before generation starts and cleared in finally. A nested GetColumnList or
      // Rollback call on this instance while it is set skips this whole block.
      if (!generatingSchemaFiles)
      {
        try
        {
          generatingSchemaFiles = true;
          // GenerateSchemaFilesOp.r and GenerateSchemaFilesOp.y are paired: r runs before the
          // work, and y runs in finally even when generation throws.
          OperationBase.GenerateSchemaFilesOp.r();
          string mode = connection.ResolveConnection("GenerateSchemaFiles");
          bool ignore = connection.JX("_ignore_generateschemafiles", false);
          // Generation runs only when the GenerateSchemaFiles setting passes StringHelper.mW
          // against "OnUse" and the _ignore_generateschemafiles flag, read with default false, is
          // not set.
          if (StringHelper.mW("OnUse", mode) && !ignore)
          {
            // With no table named, a column is skipped only when all three StringHelper.mK checks
            // pass against the catalog, schema and table saved from the last column that triggered
            // generation. The comparison is therefore only with the most recent generation, not
            // with every table seen so far.
            if (table == null)
            {
              string lastCatalog = null, lastSchema = null, lastTable = null;
              // A null columns array is iterated as empty, so no file is generated when neither
              // the script nor the parent produced columns.
              foreach (ColumnDefinition column in (columns ?? new ColumnDefinition[0]))
              {
                if (!(StringHelper.mK(lastTable, column.d()) &&
                    StringHelper.mK(lastSchema, column.a()) &&
                    StringHelper.mK(lastCatalog, column.o())))
                {
                  GenerateSchemaFile(column.o(), column.a(), column.d());
                  lastCatalog = column.o();
                  lastSchema = column.a();
                  lastTable = column.d();
                }
              }
            }
            else
            {
               // With a table named, the file is generated from the caller's arguments, even if no
               // columns were found.
               GenerateSchemaFile(catalog, schema, table);
            }
          }
        }
        finally
        {
          OperationBase.GenerateSchemaFilesOp.y();
          generatingSchemaFiles = false;
        }
      }

      if (columns != null)
      {
        return columns;
      }
      else
      {
        return new ColumnDefinition[0];
      }
    }

    /// <summary>
    /// Runs sys_indexes.rsd with any non-null catalog, schema and table filters and turns each row
    /// into one IndexSchemaRow. A missing script throws ProviderException, and the parent is never
    /// consulted. Each row's ordinal is 1 for an index name not yet in ordinals, and one more than
    /// ordinals.U for a name already present.
    /// </summary>
    public override IndexSchemaRow[] GetConstraintList(string catalog, string schema, string table)
    {
        ObjectList<IndexSchemaRow> indexes = new ObjectList<IndexSchemaRow>();

        string script = "sys_indexes.rsd";
        bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
        if (!scriptMissing)
        {
          string scriptPath = StringHelper.F(connection.Ea(), script);

          ObjectList<IEntry> rows = null;
          ConnectionParams parameters = new ConnectionParams();
          if (catalog != null)
          {
            parameters.S("CatalogName", catalog);
          }
          if (schema != null)
          {
            parameters.S("SchemaName", schema);
          }
          if (table != null)
          {
            parameters.S("TableName", table);
          }

          // Only ConnectionException is intercepted. When CaseSensitiveHint is enabled and ex.j()
          // passes StringHelper.mK with "404", it is rethrown with a case-sensitivity hint
          // formatted with ShortProductName. Otherwise, throw; rethrows it with its original stack
          // trace.
          try
          {
            rows = ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Query);
          }
          catch (ConnectionException ex)
          {
            bool addHint = connection.JJ(SettingKey.CaseSensitiveHint, false);
            if (addHint && StringHelper.mK("404", ex.j()))
            {
              throw ErrorFactory.e(ex.j()
                  , ex.C()
                  + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case."
                  , ex, new object[] { ProviderDefaults.ShortProductName });
            }
            throw;
          }

          // Row values override the connection defaults for catalog and schema only when the
          // connection supports schemas or catalogs. The schema override additionally requires
          // schema support.
          bool supportsSchemas, supportsCatalogs;
          supportsSchemas = connection.M(SettingKey.SupportsSchemas);
          supportsCatalogs = connection.M(SettingKey.SupportsCatalogs);
          AliasMap<string, int> ordinals = new AliasMap<string, int>();
          int ordinal = 0;

          ItemEnumerator<IEntry> rowEnumerator = rows.d();
          try
          {
            while (rowEnumerator.MoveNext())
            {
              IEntry row = rowEnumerator.Current;

              // The defaults are reset for each row from GetConnectionName and GetDatabaseName, so
              // one row's catalog or schema never carries to the next row.
              string catalogName = connection.GetConnectionName(), schemaName = connection.GetDatabaseName();
              if (supportsSchemas || supportsCatalogs)
              {
                if (row.hA("BaseCatalogName") != null)
                {
                  catalogName = row.hA("BaseCatalogName");
                }
                if (supportsSchemas && row.hA("BaseSchemaName") != null)
                {
                  schemaName = row.hA("BaseSchemaName");
                }
              }
              // Unlike catalog and schema, the table parameter itself is overwritten. A row
              // without TableName takes the table of the last earlier row that had one, or the
              // caller's table if no earlier row had one.
              if (row.hA("TableName") != null)
              {
                table = row.hA("TableName");
              }

              string columnName = row.hA("ColumnName");
              string indexName = row.hA("IndexName");
              // IndexType falls back to 3 through StringHelper.S, and IsKey and IsUnique fall back
              // to false.
              int indexType = StringHelper.S(row.hA("IndexType"), 3);
              bool isKey = StringHelper.mg(row.hA("IsKey"), false);
              bool isUnique = StringHelper.mg(row.hA("IsUnique"), false);
              // An unnamed index entry is named after its column; for example, column Id gives
              // Id_Index.
              if (StringHelper.Ev(indexName))
              {
                indexName = columnName + "_Index";
              }
              if (ordinals.Contains(indexName))
              {
                ordinal = ordinals.U(indexName) + 1;
              }
              else
              {
                ordinal = 1;
              }
              ordinals.j(indexName, ordinal);
              ConnectionParams properties = new ConnectionParams();
              // The sort direction is always "A" and the property set is always empty here.
              // Catalog and schema pass through ResolveCatalog and ResolveOwner.
              indexes.Add(new IndexSchemaRow(ResolveCatalog(catalogName), ResolveOwner(schemaName), table, indexName, columnName, isUnique, isKey, indexType, "A", ordinal, properties));
            }
          }
          finally
          {
            if (rowEnumerator != null)
            {
              ((IDisposable)rowEnumerator).Dispose();
            }
          }
        }
        else
        {
          throw new ProviderException("Get_indexes is not supported.");
        }

      return indexes.a(typeof(IndexSchemaRow));
    }

    /// <summary>
    /// Lists procedures from sys_sps.rsd first and appends the parent's entries after them. Unlike
    /// the catalog and schema lists, a missing script is not an error: only the parent's entries,
    /// or an empty array, are returned.
    /// </summary>
    public override ProcedureInfo[] GetPrivilegeList(string catalog, string schema, string procedure)
    {
      ObjectList<ProcedureInfo> procedures = new ObjectList<ProcedureInfo>();

      string script = "sys_sps.rsd";
      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
      if (!scriptMissing)
      {
        string scriptPath = StringHelper.F(connection.Ea(), script);

        ObjectList<IEntry> rows = null;
        ConnectionParams parameters = new ConnectionParams();
        if (catalog != null)
        {
          parameters.S("CatalogName", catalog);
        }
        if (schema != null)
        {
          parameters.S("SchemaName", schema);
        }
        if (procedure != null)
        {
          parameters.S("ProcedureName", procedure);
        }

        try
        {
          rows = ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Query);
        }
        catch (ConnectionException ex)
        {
          bool addHint = connection.JJ(SettingKey.CaseSensitiveHint, false);
          if (addHint && StringHelper.mK("404", ex.j()))
          {
            throw ErrorFactory.e(ex.j()
                , ex.C()
                + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case."
                , ex, new object[] { ProviderDefaults.ShortProductName });
          }
          throw;
        }

        NameValueCollector collector = new NameValueCollector(null);
        ItemEnumerator<IEntry> rowEnumerator = rows.d();
        try
        {
          while (rowEnumerator.MoveNext())
          {
            IEntry row = rowEnumerator.Current;
            string catalogName = row.hA("BaseCatalogName");
            string schemaName = row.hA("BaseSchemaName");
            string procedureName = row.hA("ProcedureName");
            string procedureType = row.hA("ProcedureType");
            // An empty ProcedureType is reported as PROCEDURE.
            if (StringHelper.Ev(procedureType))
            {
              procedureType = "PROCEDURE";
            }
            string description = row.hA("Description");

            // Rows are filtered again here even though the filters were sent to the script. A row
            // is kept when the caller gave no value, when the row has no value, or when TextUtil.e
            // matches. For example, catalog "Sales" keeps a row whose BaseCatalogName is null. The
            // procedure name is not rechecked.
            bool catalogMatches = (catalog == null || catalogName == null || TextUtil.e(catalog, catalogName));
            bool schemaMatches = (schema == null || schemaName == null || TextUtil.e(schema, schemaName));
            if (catalogMatches && schemaMatches)
            {
              ObjectList<string> properties = (ObjectList<string>)collector.CollectNames(row);
              procedures.Add(new ProcedureInfo(ResolveCatalog(catalogName), ResolveOwner(schemaName), procedureName, procedureType, description, properties));
            }
          }
        }
        finally
        {
          if (rowEnumerator != null)
          {
            ((IDisposable)rowEnumerator).Dispose();
          }
        }
      }

      if (parent != null)
      {
        ProcedureInfo[] parentProcedures = parent.GetPrivilegeList(catalog, schema, procedure);
        if (parentProcedures != null)
        {
          foreach (ProcedureInfo parentProcedure in parentProcedures)
          {
            procedures.Add(parentProcedure);
          }
        }
      }

      return procedures.a(typeof(ProcedureInfo));
    }

    /// <summary>
    /// Lists procedure parameters from sys_spparams.rsd. It replaces the parent's results rather
    /// than merging with them: the parent is asked only when the script is unavailable, and an
    /// empty array is returned when there is neither.
    /// </summary>
    public override ProcedureParameterInfo[] GetSequenceList(string catalog, string schema, string procedure)
    {
      string script = "sys_spparams.rsd";
      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
      if (!scriptMissing)
      {
        ConnectionParams parameters = new ConnectionParams();
        IEntry info = ConfigurationFactory.CreateSession();
        info.sh("description", "Stored procedure listing from sys script.");
        string scriptPath = StringHelper.F(connection.Ea(), script);

        if (procedure != null)
        {
          parameters.S("ProcedureName", procedure);
        }
        if (catalog != null)
        {
          parameters.S("CatalogName", catalog);
        }
        if (schema != null)
        {
          parameters.S("SchemaName", schema);
        }
        ObjectList<IEntry> rows = null;
        try
        {
          rows = ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Query);
        }
        catch (ConnectionException ex)
        {
          bool addHint = connection.JJ(SettingKey.CaseSensitiveHint, false);
          if (addHint && StringHelper.mK("404", ex.j()))
          {
            throw ErrorFactory.e(ex.j()
                , ex.C()
                    + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case."
                , ex, new object[] { ProviderDefaults.ShortProductName });
          }
          throw;
        }
        int ordinal = 0;
        ObjectList<ProcedureParameterInfo> procedureParameters = new ObjectList<ProcedureParameterInfo>();
        NameValueCollector collector = new NameValueCollector(null);
        ItemEnumerator<IEntry> rowEnumerator = rows.d();
        try
        {
          while (rowEnumerator.MoveNext())
          {
            IEntry row = rowEnumerator.Current;
            string catalogName = row.hA("BaseCatalogName");
            string schemaName = row.hA("BaseSchemaName");
            string procedureName = row.hA("ProcedureName");
            // Rows with an empty ProcedureName are dropped without consuming an ordinal. For
            // example, if the second of three rows is dropped, the other two get 0 and 1.
            if (!StringHelper.Ev(procedureName))
            {
              string parameterName = row.hA("ParameterName");
              string direction = row.hA("Direction");
              string dataTypeName = row.hA("DataTypeName");
              string columnSize = row.hA("ColumnSize");
              // An empty ColumnSize is passed on as "2000".
              if (StringHelper.Ev(columnSize))
              {
                columnSize = "2000";
              }
              string numericScale = row.hA("NumericScale");
              string description = row.hA("Description");
              bool isRequired = StringHelper.mg(row.hA("IsRequired"), false);
              ObjectList<string> properties = (ObjectList<string>)collector.CollectNames(row);
              // The ordinal runs across all returned parameters, not per procedure, so parameters
              // of two procedures in one result share one sequence.
              procedureParameters.Add(SchemaUtil.F(ResolveCatalog(catalogName), ResolveOwner(schemaName), procedureName, parameterName, direction, isRequired, dataTypeName,
                  columnSize, numericScale, description, ordinal++, properties));
            }
          }
        }
        finally
        {
          if (rowEnumerator != null)
          {
            ((IDisposable)rowEnumerator).Dispose();
          }
        }
        return procedureParameters.a(typeof(ProcedureParameterInfo));
      }
      else
      if (parent != null)
      {
        return parent.GetSequenceList(catalog, schema, procedure);
      }
      else
      {
        return new ProcedureParameterInfo[0];
      }
    }

    /// <summary>
    /// Routes the statement to CreateTable, DropTable or AlterTable when the matching x, y or rP
    /// part is non-null. Otherwise it runs the statement through sys_data.rsd or sys_call.rsd with
    /// the target name as the Table parameter. A null result from any path, including a DDL helper
    /// whose script is unavailable, hands the whole request to the parent.
    /// </summary>
    public override IResultSet CreateCommandWith(DbCommandRequest request, ParameterList options, int flags)
    {
      IResultSet result = null;

      ColumnCheck statement = request.M();
      // ConnectionHelper.W runs only when ExecutionFlags.j(flags) is false. It receives the
      // ColumnSchemaOption setting, looked up with ColumnSchema.P as the fallback.
      if (!ExecutionFlags.j(flags))
      {
        ConnectionHelper.W(statement, options
            , ConfigurationLookup.v.o(SettingKey.ColumnSchemaOption, ColumnSchema.P));
      }

      if (statement.x() != null)
      {
        result = CreateTable(request);
      }
      else
      if (statement.y() != null)
      {
        result = DropTable(request);
      }
      else
      if (statement.rP() != null)
      {
        result = AlterTable(request);
      }
      else
      {
        int commandKind = request.C();
        string tableName = OperationBase.GetSchemaName(statement, commandKind);
        // When TableNameHelper.n accepts the name, the value returned by SchemaUtil.r is sent
        // instead.
        if (TableNameHelper.n(tableName))
        {
          tableName = SchemaUtil.r(tableName);
        }

        // Only command kind 1 with statement.q() false goes through sys_data.rsd. Every other
        // kind, and kind 1 with q() true, goes to sys_call.rsd. Unlike most methods, neither
        // script's availability is checked first.
        bool isQuery = (commandKind == 1 && !statement.q());
        string scriptPath;
        if (isQuery)
        {
          scriptPath = StringHelper.F(connection.Ea(), "sys_data.rsd");
        }
        else
        {
          scriptPath = StringHelper.F(connection.Ea(), "sys_call.rsd");
        }

        ConnectionParams parameters;
        // When ConnectionHelper.Ok returns true, the request's parameters are not mapped, and an
        // empty set is sent with only Table filled in.
        if (ConnectionHelper.Ok(connection, request))
        {
          parameters = new ConnectionParams();
        }
        else
        {
          CommandParameterMapper mapper = new CommandParameterMapper(connection);
          parameters = mapper.BuildParameters(request, options);
        }

        // Table is added only to a non-null set, because the result of BuildParameters is passed
        // on as it is.
        if (parameters != null)
        {
          parameters.S("Table", tableName);
        }
        result = base.ExecuteQuery(request, options, flags, scriptPath, parameters);
      }

      if (result == null)
      {
        if (parent != null)
        {
          result = parent.CreateCommandWith(request, options, flags);
        }
      }
      return result;
    }

    /// <summary>
    /// Runs the parent's Commit first. It then either hands a statement builder to a node from
    /// GetRequestFactory, or executes sys_connect.rsd. The builder is created with StringHelper.KC
    /// from the StatementBuilderType setting. A null type or a null instance falls to the script
    /// path, and an unavailable script throws code "600".
    /// </summary>
    public override void Commit()
    {
      if (parent != null)
      {
        parent.Commit();
      }

      Type builderType = (Type)connection.G(SettingKey.StatementBuilderType);
      IStatementBuilder builder = (builderType == null ? null : (IStatementBuilder)StringHelper.KC(builderType));
      if (builder != null)
      {
        IDocumentNode node = this.GetRequestFactory().d((IDataSource)null, (IScriptContext)null);
        node.hw(builder);
      }
      else
      {
        string script = "sys_connect.rsd";
        bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
        if (!scriptMissing)
        {
          string scriptPath = StringHelper.F(connection.Ea(), script);
          ExecuteAndFetch(null, null, 0, scriptPath, null, 0, ExecuteKind.Fetch);
        }
        else
        {
          throw ErrorFactory.q("600", "This provider does not support testing connections.", new object[0]);
        }
      }
    }

    /// <summary>
    /// Runs the parent's Rollback first, then sys_connect.rsd, but only when ConnectOnRollback is
    /// set; an unavailable script is skipped silently. Finally, unless generation is already
    /// running on this instance, it writes schema files for the tables and views
    /// GenerateSchemaFiles finds, when the setting passes StringHelper.mW against "OnStart".
    /// </summary>
    public override void Rollback()
    {
      if (parent != null)
      {
        parent.Rollback();
      }

      if (connection.M(SettingKey.ConnectOnRollback))
      {
        string script = "sys_connect.rsd";
        bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
        if (!scriptMissing)
        {
          string scriptPath = StringHelper.F(connection.Ea(), script);
          ExecuteAndFetch(null, null, 0, scriptPath, null, 0, ExecuteKind.Fetch);
        }
      }

      if (!generatingSchemaFiles)
      {
        try
        {
          generatingSchemaFiles = true;
          OperationBase.GenerateSchemaFilesOp.r();
          string mode = connection.ResolveConnection("GenerateSchemaFiles");
          bool ignore = connection.JX("_ignore_generateschemafiles", false);
          if (StringHelper.mW("OnStart", mode) && !ignore)
          {
            // Null catalog and schema are passed straight through to the GetRelations and
            // GetTriggers calls.
            this.GenerateSchemaFiles(null, null);
          }
        }
        finally
        {
          OperationBase.GenerateSchemaFilesOp.y();
          generatingSchemaFiles = false;
        }
      }
    }

    /// <summary>
    /// Runs the parent's Savepoint first, then sys_disconnect.rsd with ExecuteKind.Disconnect and
    /// an empty parameter set. Any exception from the availability check or the run goes through
    /// CryptoException.e to connection.Ju instead of being thrown.
    /// </summary>
    public override void Savepoint()
    {
      if (parent != null)
      {
        parent.Savepoint();
      }

      try
      {
        string script = "sys_disconnect.rsd";
        bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
        if (!scriptMissing)
        {
          string scriptPath = StringHelper.F(connection.Ea(), script);
          ConnectionParams parameters = new ConnectionParams();
          ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Disconnect);
        }
      }
      catch (Exception ex)
      {
        connection.Ju(CryptoException.e(ex), 0);
      }
    }

    /// <summary>
    /// Only delegates to the base ExecuteQuery. CreateCommandWith calls base.ExecuteQuery directly
    /// rather than this override.
    /// </summary>
    protected override IResultSet ExecuteQuery(DbCommandRequest request, ParameterList options, int flags, string scriptPath, ConnectionParams parameters)
    {
      IResultSet result = base.ExecuteQuery(request, options, flags, scriptPath, parameters);
      return result;
    }

    /// <summary>
    /// Turns script rows into ColumnDefinition entries in two passes. Visible columns are numbered
    /// from 0 in row order and added at once. Hidden ones are held back and appended afterwards,
    /// with ordinals continuing. For example, rows A (visible), H (hidden) and B (visible) give A=0
    /// and B=1, then H is rebuilt with 2. With includeHidden false, hidden rows are dropped
    /// entirely.
    /// </summary>
    internal ColumnDefinition[] BuildColumns(string tableName, ObjectList<IEntry> rows, bool includeHidden)
    {
      ObjectList<ColumnDefinition> columns = new ObjectList<ColumnDefinition>();
      ObjectList<ColumnDefinition> hiddenColumns = new ObjectList<ColumnDefinition>();
      int ordinal = 0;
      bool supportsSchemas = connection.M(SettingKey.SupportsSchemas);
      bool supportsCatalogs = connection.M(SettingKey.SupportsCatalogs);
      bool normalizeSchema = connection.JX("Normalizeschema", false);
      string catalogName = connection.GetConnectionName(), schemaName = connection.GetDatabaseName();
      bool upperCase = connection.Ek();
      InitColumnPropertyNames();

      NameValueCollector collector = new NameValueCollector(columnPropertyNames);
      for (int i = 0; i < rows.S(); i++)
      {
        IEntry row = rows.PQ(i);
        string dataTypeName = row.hA("DataTypeName");
        // An empty DataTypeName falls back to SystemDataType.
        string typeName = StringHelper.Ev(dataTypeName) ? row.hA("SystemDataType") : dataTypeName;
        string references = row.hA("References");
        bool hasReferences = !StringHelper.Ev(references);
        bool isKey = StringHelper.mg(row.hA("IsKey"), false);
        bool isReadOnly = StringHelper.mg(row.hA("IsReadOnly"), false);
        bool isDbGenerated = StringHelper.mg(row.hA("IsDBGenerated"), false);
        bool isAutoIncrement = StringHelper.mg(row.hA("IsAutoIncrement"), false);
        string scale = row.hA("NumericScale");
        if (scale == null)
        {
            scale = row.hA("NumericScale");
        }
        if (scale == null)
        {
            scale = row.hA("decimal_digits");
        }
        if (scale == null)
        {
            scale = row.hA("scale");
        }
        string precision = null;
        int[] sizes;
        int typeCode;
        // A null from FilterIgnoredTypes sends the column down the string path. Sizes come from
        // the original type, precision and scale are zeroed, typeCode is forced to 16, and
        // mappedType becomes "string". Otherwise NumericPrecision, then precision, is read, but
        // only when SchemaUtil.p accepts the type code.
        string mappedType = FilterIgnoredTypes(typeName);
        if (mappedType == null)
        {
            typeCode = SchemaUtil.a(typeName);
            sizes = SchemaUtil.B((IConnectionContext)connection, typeCode, row.hA("ColumnSize"), null, null, isKey || hasReferences);
            sizes[1] = 0;
            sizes[2] = 0;
            mappedType = "string";
            typeCode = 16;
        }
        else
        {
            typeCode = SchemaUtil.a(mappedType);
            if (SchemaUtil.p(typeCode))
            {
              precision = row.hA("NumericPrecision");
              if (precision == null)
              {
                  precision = row.hA("precision");
              }
            }
            sizes = SchemaUtil.B((IConnectionContext)connection, typeCode, row.hA("ColumnSize"), precision, scale, isKey || hasReferences);
        }

        // sizes is read by position as column size, precision and scale.
        int columnSize = sizes[0], numericPrecision = sizes[1], numericScale = sizes[2];
        string nullableText = row.hA("IsNullable");
        if (nullableText == null)
        {
         nullableText = row.hA("is_nullable");
        }
        // Without IsNullable or is_nullable, a key column defaults to not nullable and any other
        // column to nullable.
        bool isNullable = StringHelper.mg(nullableText, !isKey);

        string rowTableName;
        if (supportsSchemas || supportsCatalogs)
        {
          rowTableName = row.hA("TableName");
          if (StringHelper.Ev(rowTableName))
          {
             rowTableName = tableName;
          }
        }
        else
        {
          rowTableName = tableName;
        }

        // IsOwnedByDB defaults to IsReadOnly for key columns and to false otherwise.
        bool isOwnedByDb = StringHelper.mg(row.hA("IsOwnedByDB"), (!isKey ? false : isReadOnly));
        bool isHidden = StringHelper.mg(row.hA("IsHidden"), false);
        // With Normalizeschema on, a row not already hidden becomes hidden when its Normalized
        // value is non-empty and fails StringHelper.mg with default true.
        if (!isHidden && normalizeSchema)
        {
          string normalized = row.hA("Normalized");
          if (!(StringHelper.Ev(normalized) || StringHelper.mg(normalized, true)))
          {
            isHidden = true;
          }
        }
        // With includeHidden false, hidden rows are dropped before any ordinal is taken, so the
        // numbering of visible columns is unaffected.
        if (includeHidden || !isHidden)
        {

          string columnName = row.hA("ColumnName");
          if (upperCase)
          {
            if (columnName != null)
            {
                columnName = columnName.ToUpper();
            }
            if (rowTableName != null)
            {
                // The names read from the row again below are upper-cased in the same way.
                rowTableName = rowTableName.ToUpper();
            }
          }

          // catalogName and schemaName live outside the loop. A row without BaseCatalogName or
          // BaseSchemaName keeps the value set by an earlier row, not the connection default.
          if (supportsSchemas || supportsCatalogs)
          {
            if (row.hA("BaseCatalogName") != null)
            {
                catalogName = row.hA("BaseCatalogName");
            }
            if (supportsSchemas && row.hA("BaseSchemaName") != null)
            {
                schemaName = row.hA("BaseSchemaName");
            }
          }

          // The tableName parameter is likewise overwritten and carries to later rows that lack
          // TableName. Names are upper-cased when connection.Ek() is true.
          if (row.hA("TableName") != null)
          {
              tableName = upperCase ? row.hA("TableName").ToUpper() : row.hA("TableName");
          }

          if (row.hA("ColumnName") != null)
          {
               columnName = upperCase ? row.hA("ColumnName").ToUpper() : row.hA("ColumnName");
          }

          int position;
          // Hidden rows get 0 here; their real ordinal is assigned only after all visible rows.
          if (!isHidden)
          {
              position = ordinal++;
          }
          else
          {
              position = 0;
          }
          int columnOrdinal = position;
          int typeValue = SchemaUtil.L(mappedType);
          string description = row.hA("Description");
          ObjectList<string> properties = (ObjectList<string>)collector.CollectNames(row);

          if (isHidden)
          {
            ColumnDefinition column = new ColumnDefinition(0, catalogName, schemaName, tableName, columnName, typeCode, typeValue, columnSize, numericPrecision, numericScale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, properties);
            hiddenColumns.Add(column);
          }
          else
          {
            // columnOrdinal++ passes the value before the increment, which equals position.
            ColumnDefinition column = new ColumnDefinition(columnOrdinal++, catalogName, schemaName, tableName, columnName, typeCode, typeValue, columnSize, numericPrecision, numericScale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, references, properties);
            columns.Add(column);
          }
        }
      }

      // In the second pass, the hidden columns go after all visible ones. Each is rebuilt through
      // ColumnDefinition.d with the next value of ordinal and the hidden column's other values.
      ItemEnumerator<ColumnDefinition> hiddenEnumerator = hiddenColumns.d();
      try
      {
        while (hiddenEnumerator.MoveNext())
        {
          ColumnDefinition hidden = hiddenEnumerator.Current;
          ColumnDefinition reordered = ColumnDefinition.d(hidden, ordinal++, hidden.o(), hidden.a(), hidden.d(), hidden.Pb(), hidden.H(), hidden.Pc(), hidden.G(), hidden.n(), hidden.y(), hidden.S(), hidden.W(), hidden.F(), hidden.k(), hidden.L(), hidden.M(), hidden.q(), hidden.ce(), hidden.co(), hidden.ca(), hidden.cd());
          columns.Add(reordered);
        }
      }
      finally
      {
        if (hiddenEnumerator != null)
        {
          ((IDisposable)hiddenEnumerator).Dispose();
        }
      }
      return columns.a(typeof(ColumnDefinition));
    }

    /// <summary>
    /// Returns null only when sys_tablecolumns.rsd is unavailable, which GetColumnList reads as the
    /// signal to ask the parent. Filters are sent only when non-null. The fetch is also guarded by
    /// connection.EQ(): when it returns true, BuildColumns receives the list created empty above.
    /// </summary>
    private ColumnDefinition[] LoadTableColumns(string catalog, string schema, string table)
    {
      ObjectList<IEntry> rows = new ObjectList<IEntry>();
      string script = "sys_tablecolumns.rsd";
      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
      if (!scriptMissing)
      {
        string scriptPath = StringHelper.F(connection.Ea(), script);
        ConnectionParams parameters = new ConnectionParams();
        if (table != null)
        {
          parameters.S("TableName", table);
        }
        if (catalog != null)
        {
          parameters.S("CatalogName", catalog);
        }

        if (schema != null)
        {
          parameters.S("SchemaName", schema);
        }

        if (!(rows.S() != 0) && !connection.EQ())
        {
          try
          {
            rows = ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Query);
          }
          catch (ConnectionException ex)
          {
            bool addHint = connection.JJ(SettingKey.CaseSensitiveHint, false);
            if (addHint && StringHelper.mK("404", ex.j()))
            {
              throw ErrorFactory.e(ex.j()
                  , ex.C()
                      + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case."
                  , ex, new object[] { ProviderDefaults.ShortProductName });
            }
            throw;
          }
        }
        // The caller's table name is passed so that rows without TableName still get a table.
        // includeHidden is true, so hidden columns are kept and placed last.
        return BuildColumns(table, rows, true);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Works like LoadTablesOrViews, but keeps each row's own TableType. When tableTypes is
    /// non-null, it drops rows whose type is empty or fails StringHelper.mF against the list; for
    /// example, {"VIEW"} drops a row with an empty type. Null means only that sys_tables.rsd is
    /// unavailable.
    /// </summary>
    private MetadataRecord[] LoadTables(string catalog, string schema, string table, string[] tableTypes)
    {
      string script = "sys_tables.rsd";
      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
      if (!scriptMissing)
      {
        string scriptPath = StringHelper.F(connection.Ea(), script);
        ConnectionParams parameters = new ConnectionParams();

        if (catalog != null)
        {
          parameters.S("CatalogName", catalog);
        }

        if (schema != null)
        {
          parameters.S("SchemaName", schema);
        }

        if (table != null)
        {
          parameters.S("TableName", table);
        }

        ObjectList<IEntry> rows = null;
        ObjectList<MetadataRecord> tables = new ObjectList<MetadataRecord>();
        if (rows == null || rows.S() < 1)
        {
          try
          {
            rows = ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Query);
          }
          catch (ConnectionException ex)
          {
            bool addHint = connection.JJ(SettingKey.CaseSensitiveHint, false);
            if (addHint && StringHelper.mK("404", ex.j()))
            {
              throw ErrorFactory.e(ex.j()
                  , ex.C()
                      + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case."
                  , ex, new object[] { ProviderDefaults.ShortProductName });
            }
            throw;
          }
        }

        // Names configured under TablesWithoutDeletedSupport are stored lowercased. Each row is
        // looked up by the key StringHelper.EY makes from its table name.
        ConnectionParams tablesWithoutDeleted = new ConnectionParams();
        string[] names = ConfigurationLookup.v.G(SettingKey.TablesWithoutDeletedSupport);
        for (int i = 0; i < names.Length; i++)
        {
            string name = names[i];
            tablesWithoutDeleted.S(name.ToLower(), (object)true);
        }

        NameValueCollector collector = new NameValueCollector(null);
        ItemEnumerator<IEntry> rowEnumerator = rows.d();
        try
        {
          while (rowEnumerator.MoveNext())
          {
            IEntry row = rowEnumerator.Current;
            string tableType = row.hA("TableType");
            if (tableTypes != null)
            {
              if (StringHelper.Ev(tableType) || !StringHelper.mF(tableTypes, tableType))
              {
                continue;
              }
            }
            string catalogName = row.hA("BaseCatalogName");
            string schemaName = row.hA("BaseSchemaName");
            string tableName = row.hA("TableName");
            string description = row.hA("Description");
            bool isHidden = StringHelper.mg(row.hA("IsHidden"), false);

            // Same rule as GetPrivilegeList: a missing caller value or a missing row value keeps
            // the row, and otherwise TextUtil.e must match.
            bool catalogMatches = (catalog == null || catalogName == null || TextUtil.e(catalog, catalogName));
            bool schemaMatches = (schema == null || schemaName == null || TextUtil.e(schema, schemaName));
            if (catalogMatches && schemaMatches)
            {
               // SupportGetDeleted defaults to true, and a listed table forces it to false. A row
               // that already says false stays false, whatever the list holds. The resolved value
               // is written with row.sh before CollectNames reads the row.
               bool supportsDeleted = StringHelper.mg(row.hA("SupportGetDeleted"), true);
               if (supportsDeleted)
               {
                 string key = StringHelper.EY(tableName);
                 if (tablesWithoutDeleted.ContainsKey(key))
                 {
                     supportsDeleted = false;
                 }
               }
               row.sh("SupportGetDeleted", (supportsDeleted ? "true" : "false"));
              ObjectList<string> properties = (ObjectList<string>)collector.CollectNames(row);
              tables.Add(new MetadataRecord(ResolveCatalog(catalogName), ResolveOwner(schemaName), tableName, tableType, null, description, isHidden, properties));
            }
          }
        }
        finally
        {
          if (rowEnumerator != null)
          {
            ((IDisposable)rowEnumerator).Dispose();
          }
        }
        return tables.a(typeof(MetadataRecord));
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Shared by GetIndexList (TableKind.Table, sys_tables.rsd) and GetKeyList (TableKind.View,
    /// sys_views.rsd). Each record gets the fixed TABLE or VIEW type rather than the row's
    /// TableType, and no type filtering is applied. Null is returned only when the chosen script is
    /// unavailable.
    /// </summary>
    private MetadataRecord[] LoadTablesOrViews(string catalog, string schema, string table, TableKind kind)
    {
      string script, type;
      // Any kind other than View takes the table branch.
      if (kind == TableKind.View)
      {
        script = "sys_views.rsd";
        type = "VIEW";
      }
      else
      {
        script = "sys_tables.rsd";
        type = "TABLE";
      }

      bool scriptMissing = (!StringHelper.o(StringHelper.F(connection.Ea(), script)) && !this.GetDialect().o(script));
      if (!scriptMissing)
      {
        string scriptPath = StringHelper.F(connection.Ea(), script);
        ConnectionParams parameters = new ConnectionParams();
        if (catalog != null)
        {
          parameters.S("CatalogName", catalog);
        }

        if (schema != null)
        {
          parameters.S("SchemaName", schema);
        }

        if (table != null)
        {
          parameters.S("TableName", table);
        }

        ObjectList<IEntry> rows = null;
        ObjectList<MetadataRecord> records = new ObjectList<MetadataRecord>();
        if (rows == null || rows.S() < 1)
        {
          try
          {
            rows = ExecuteAndFetch(null, null, 0, scriptPath, parameters, 0, ExecuteKind.Query);
          }
          catch (ConnectionException ex)
          {
            bool addHint = connection.JJ(SettingKey.CaseSensitiveHint, false);
            if (addHint && StringHelper.mK("404", ex.j()))
            {
              throw ErrorFactory.e(ex.j()
                  , ex.C()
                      + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case."
                  , ex, new object[] { ProviderDefaults.ShortProductName });
            }
            throw;
          }
        }

        // Same deleted-support rule as LoadTables: a listed name turns a true value false, and the
        // result is written back to the row.
        ConnectionParams tablesWithoutDeleted = new ConnectionParams();
        string[] names = ConfigurationLookup.v.G(SettingKey.TablesWithoutDeletedSupport);
        for (int i = 0; i < names.Length; i++)
        {
            string name = names[i];
            tablesWithoutDeleted.S(name.ToLower(), (object)true);
        }

        NameValueCollector collector = new NameValueCollector(null);
        ItemEnumerator<IEntry> rowEnumerator = rows.d();
        try
        {
          while (rowEnumerator.MoveNext())
          {
            IEntry row = rowEnumerator.Current;
            string catalogName = row.hA("BaseCatalogName");
            string schemaName = row.hA("BaseSchemaName");
            string tableName = row.hA("TableName");
            string description = row.hA("Description");
            bool isHidden = StringHelper.mg(row.hA("IsHidden"), false);

            bool catalogMatches = (catalog == null || catalogName == null || TextUtil.e(catalog, catalogName));
            bool schemaMatches = (schema == null || schemaName == null || TextUtil.e(schema, schemaName));
            if (catalogMatches && schemaMatches)
            {
               bool supportsDeleted = StringHelper.mg(row.hA("SupportGetDeleted"), true);
               if (supportsDeleted)
               {
                 string key = StringHelper.EY(tableName);
                 if (tablesWithoutDeleted.ContainsKey(key))
                 {
                     supportsDeleted = false;
                 }
               }
               row.sh("SupportGetDeleted", (supportsDeleted ? "true" : "false"));
              ObjectList<string> properties = (ObjectList<string>)collector.CollectNames(row);
              records.Add(new MetadataRecord(ResolveCatalog(catalogName), ResolveOwner(schemaName), tableName, type, null, description, isHidden, properties));
            }
          }
        }
        finally
        {
          if (rowEnumerator != null)
          {
            ((IDisposable)rowEnumerator).Dispose();
          }
        }
        return records.a(typeof(MetadataRecord));
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Sends the table name, the statement text from H() and the per-column lists to
    /// sys_tables.rsd. Unless connection.IW("create") is true, two checks run first. The script's
    /// info:methods must contain "post", and the table must not exist. Null is returned when the
    /// script is unavailable, which lets CreateCommandWith defer to the parent.
    /// </summary>
    private ITransport CreateTable(DbCommandRequest request)
    {
      ColumnCheck statement = request.M();
      string script = "sys_tables.rsd";
      string scriptPath = StringHelper.F(connection.Ea(), script);
      // Availability here uses ConfigFile.p on the resolved path instead of StringHelper.o, with
      // the same dialect fallback.
      bool scriptAvailable = (new ConfigFile(scriptPath).p() || this.GetDialect().o(script));
      if (scriptAvailable)
      {
        ConnectionOption create = statement.x();
        ConnectionParams parameters = new ConnectionParams();
        parameters.S("table", create.vT());
        parameters.S("query", statement.H());

        AddColumnParameters(parameters, create.C(), false);

        bool skipChecks = false;
        if (connection.IW("create"))
        {
          skipChecks = true;
        }
        if (!skipChecks)
        {
          IEntry info = ReadRecords(script, true).PQ(0);
          string methods = info.hA("info:methods");
          // ToLower makes the check case-insensitive, so POST and Post both pass; a null methods
          // value fails.
          if (!(methods != null && methods.ToLower().Contains("post")))
          {
            throw ErrorFactory.q("ExecuteException",
                "The query cannot be executed: [CREATE TABLE] is not supported."
                , new object[0]);
          }

          MetadataRecordSet existing = connection.t(null, null, create.vT());
          // A k() above 0 takes the "already exists" branch. There, create.S() true returns
          // EmptyResult without running the script, and false throws.
          if (existing.k() > 0)
          {
            if (create.S())
            {
              return new EmptyResult();
            }
            else
            {
              throw ErrorFactory.q("ExecuteException", "The table [{0}] already exists.", new object[] { create.vT() });
            }
          }
        }
        ExecuteAndFetch(new DbCommandRequest(statement, 1, null, null), null, 0, script, parameters, 1, ExecuteKind.Modify);
        // Success always reports CountCursor(0); the script's result is not inspected.
        return new CountCursor(0);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Mirrors CreateTable: info:methods must contain "delete", and the existence lookup uses the
    /// target's t, L and a parts. A table the lookup does not find returns EmptyResult when
    /// drop.y() is true, and throws "does not exist" otherwise.
    /// </summary>
    private ITransport DropTable(DbCommandRequest request)
    {
      ColumnCheck statement = request.M();
      string script = "sys_tables.rsd";
      string scriptPath = StringHelper.F(connection.Ea(), script);
      bool scriptAvailable = (new ConfigFile(scriptPath).p() || this.GetDialect().o(script));
      if (scriptAvailable)
      {
        RemoveRequest drop = statement.y();

        ConnectionParams parameters = new ConnectionParams();
        parameters.S("table", drop.vT());
        parameters.S("query", statement.H());

        bool skipChecks = false;
        if (connection.IW("drop"))
        {
          skipChecks = true;
        }
        if (!skipChecks)
        {
          IEntry info = ReadRecords(script, true).PQ(0);
          string methods = info.hA("info:methods");
          if (!(methods != null && methods.ToLower().Contains("delete")))
          {
            throw ErrorFactory.q("ExecuteException",
                "The query cannot be executed: [DROP TABLE] is not supported."
                , new object[0]);
          }

          IQueryClause target = drop.vK();
          MetadataRecordSet existing = connection.t(target.t(), target.L(), target.a());
          if (existing.k() <= 0)
          {
            if (drop.y())
            {
              return new EmptyResult();
            }
            else
            {
              throw ErrorFactory.q("ExecuteException",
                "The table [{0}] does not exist.", new object[] { drop.vT() });
            }
          }
        }
        ExecuteAndFetch(new DbCommandRequest(statement, 1, null, null), null, 0, script, parameters, 3, ExecuteKind.Modify);
        return new CountCursor(0);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Mirrors DropTable, but info:methods must contain "merge". alteroption is set from the action
    /// kind, AddColumn, AlterColumn or DropColumn. Any other kind leaves alteroption unset and
    /// still proceeds. A missing table returns EmptyResult when alter.t() is true.
    /// </summary>
    private ITransport AlterTable(DbCommandRequest request)
    {
      ColumnCheck statement = request.M();
      string script = "sys_tables.rsd";
      string scriptPath = StringHelper.F(connection.Ea(), script);
      bool scriptAvailable = (new ConfigFile(scriptPath).p() || this.GetDialect().o(script));
      if (scriptAvailable)
      {
        AlterTableStatement alter = statement.rP();
        ConnectionParams parameters = new ConnectionParams();
        parameters.S("table", alter.vT());
        parameters.S("query", statement.H());

        AlterAction action = alter.L();
        switch (action.F())
        {
            case AlterActionKind.AddColumn:
                parameters.S("alteroption", "ADD COLUMN");
                break;
            case AlterActionKind.AlterColumn:
                parameters.S("alteroption", "ALTER COLUMN");
                break;
            case AlterActionKind.DropColumn:
                parameters.S("alteroption", "DROP COLUMN");
                break;
        }

        AddColumnParameters(parameters, action.t(), action.F() == AlterActionKind.DropColumn);

        bool skipChecks = false;
        if (connection.IW("alter"))
        {
          skipChecks = true;
        }
        if (!skipChecks)
        {
          IEntry info = ReadRecords(script, true).PQ(0);
          string methods = info.hA("info:methods");
          if (!(methods != null && methods.ToLower().Contains("merge")))
          {
            throw ErrorFactory.q("ExecuteException",
                "The query cannot be executed: [ALTER TABLE] is not supported."
                , new object[0]);
          }

          IQueryClause target = alter.vK();
          MetadataRecordSet existing = connection.t(target.t(), target.L(), target.a());
          if (existing.k() <= 0)
          {
            if (alter.t())
            {
              return new EmptyResult();
            }
            else
            {
              throw ErrorFactory.q("ExecuteException",
                "The table [{0}] does not exist.",
                new object[] { alter.vT() });
            }
          }
        }
        ExecuteAndFetch(new DbCommandRequest(statement, 1, null, null), null, 0, script, parameters, 2, ExecuteKind.Modify);
        return new CountCursor(0);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Builds nine parallel lists with one entry per column in enumeration order, so index i in
    /// every list describes the same column. Boolean fields become "true" or "false". A null column
    /// collection adds none of these keys.
    /// </summary>
    private static void AddColumnParameters(ConnectionParams parameters, IReferenceList<global::ColumnDefinition> columns, bool dropping)
    {
      if (columns != null)
      {
        ObjectList<string> columnNames = new ObjectList<string>();
        ObjectList<string> dataTypes = new ObjectList<string>();
        ObjectList<string> rsbDataTypes = new ObjectList<string>();
        ObjectList<string> keyFlags = new ObjectList<string>();
        ObjectList<string> columnSizes = new ObjectList<string>();
        ObjectList<string> scales = new ObjectList<string>();
        ObjectList<string> nullableFlags = new ObjectList<string>();
        ObjectList<string> defaults = new ObjectList<string>();
        ObjectList<string> autoIncrements = new ObjectList<string>();
        IReferenceEnumerator<global::ColumnDefinition> columnEnumerator = columns.S();
        try
        {
          while (columnEnumerator.MoveNext())
          {
            global::ColumnDefinition column = columnEnumerator.Current;
            columnNames.Add(column.N);
            dataTypes.Add(column.H);
            rsbDataTypes.Add(column.F);
            keyFlags.Add(column.h ? "true" : "false");
            columnSizes.Add(column.r);
            scales.Add(column.U);
            nullableFlags.Add(column.J ? "true" : "false");
            defaults.Add(column.s);
            autoIncrements.Add(column.cxw);
          }
        }
        finally
        {
          if (columnEnumerator != null)
          {
            ((IDisposable)columnEnumerator).Dispose();
          }
        }
        parameters.S("columnname", columnNames);
        parameters.S("datatype", dataTypes);
        parameters.S("rsbdatatype", rsbDataTypes);
        parameters.S("iskey", keyFlags);
        parameters.S("columnsize", columnSizes);
        parameters.S("scale", scales);
        parameters.S("isnullable", nullableFlags);
        parameters.S("columndefault", defaults);
        parameters.S("autoincrement", autoIncrements);
      }
    }

    /// <summary>
    /// Copies each key from hO() whose sQ(key, 0) value is non-null. Keys with a null value are
    /// left out rather than stored as null.
    /// </summary>
    private static ConnectionParams ToParams(IEntry entry)
    {
      ConnectionParams values = new ConnectionParams();
      string[] keys = entry.hO();
      foreach (string key in keys)
      {
        if (entry.sQ(key, 0) != null)
        {
          values.S(key, entry.sQ(key, 0));
        }
      }
      return values;
    }

    /// <summary>
    /// Builds the 18-name array on the first call only; later calls keep the existing array.
    /// </summary>
    private static void InitColumnPropertyNames()
    {
      if (columnPropertyNames == null)
      {
        string[] names = new string[18];
        names[0] = "IsKey";
        names[1] = "IsReadOnly";
        names[2] = "IsDBGenerated";
        names[3] = "IsAutoIncrement";
        names[4] = "NumericScale";
        names[5] = "ColumnSize";
        names[6] = "IsNullable";
        names[7] = "TableName";
        names[8] = "IsOwnedByDB";
        names[9] = "IsHidden";
        names[10] = "ColumnName";
        names[11] = "BaseCatalogName";
        names[12] = "BaseSchemaName";
        names[13] = "Description";
        names[14] = "References";
        names[15] = "DataTypeName";
        names[16] = "decimal_digits";
        names[17] = "scale";
        columnPropertyNames = names;
      }
    }

    /// <summary>
    /// Writes one schema file by running CreateSchema.rsb, with the table name plus ".rsd" as
    /// FileName; for example, Orders gives Orders.rsd. It returns early when SchemaUtil.L reports
    /// SchemaFileState.Exists. An exception from that check is swallowed and generation proceeds.
    /// </summary>
    private void GenerateSchemaFile(string catalog, string schema, string table)
    {
      string script = "CreateSchema";
      string fileName = table + ".rsd";
      try
      {
        SchemaFileState state = SchemaUtil.L(connection.Ea(), this.GetDialect(), table);
        if (state == SchemaFileState.Exists)
        {
          return;
        }
      }
      catch (Exception)
      {
      }
      ConnectionParams parameters = new ConnectionParams();
      string fileKey = "FileName";
      parameters.S("TableName", table);
      parameters.S(fileKey, StringHelper.F(connection.Ea(), fileName));

      // Schema and catalog are sent only when the connection supports them. An empty value falls
      // back to the schema or catalog connection setting.
      if (connection.M(SettingKey.SupportsSchemas))
      {
        if (StringHelper.Ev(schema))
        {
          schema = connection.ResolveConnection("schema");
        }

        parameters.S("SchemaName", schema);
      }

      if (connection.M(SettingKey.SupportsCatalogs))
      {
        if (StringHelper.Ev(catalog))
        {
          catalog = connection.ResolveConnection("catalog");
        }

        parameters.S("CatalogName", catalog);
      }

      try
      {
        ExecuteAndFetch(null, null, 0, script + ".rsb", parameters, 1, ExecuteKind.Modify);
      }
      catch (Exception ex)
      {
        // Run errors go to connection.Ju instead of being thrown, so one failing table does not
        // stop the loops in GetColumnList or GenerateSchemaFiles.
        connection.Ju(StringHelper.Cd(ex), 0);
      }
    }

    /// <summary>
    /// Lists tables through GetRelations and views through GetTriggers. A failure in either listing
    /// is reported to connection.Ju and leaves that array empty, so one failure does not block the
    /// other. Only records whose j() passes StringHelper.mW against "TABLE", or "VIEW" for the
    /// second list, get a file.
    /// </summary>
    private void GenerateSchemaFiles(string catalog, string schema)
    {
      MetadataRecord[] tables = new MetadataRecord[0];
      MetadataRecord[] views = new MetadataRecord[0];

      try
      {
        tables = connection.GetRelations(catalog, schema, null);
      }
      catch (Exception ex)
      {
        connection.Ju(ex, 0);
      }

      try
      {
        views = connection.GetTriggers(catalog, schema, null);
      }
      catch (Exception ex)
      {
        connection.Ju(ex, 0);
      }

      for (int i = 0; i < tables.Length; i++)
      {
        MetadataRecord record = tables[i];
        if (StringHelper.mW("TABLE", record.j()))
        {
          GenerateSchemaFile(record.W(), record.F(), record.S());
        }
      }

      for (int i = 0; i < views.Length; i++)
      {
        MetadataRecord record = views[i];
        if (StringHelper.mW("VIEW", record.j()))
        {
          GenerateSchemaFile(record.W(), record.F(), record.S());
        }
      }
    }
  }
}

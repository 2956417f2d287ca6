/*
 * Implements SQL Server behavior for a generic data access layer. It reads metadata through
 * INFORMATION_SCHEMA views, sys catalog views, system stored procedures and ADO.NET GetSchema, and
 * maps SQL Server type names to the layer's integer type codes and back through a list of
 * TypeMapping entries. It also converts values before they are sent as parameters and generates
 * statements: MERGE, change-capture updates, temp-table copies and lock queries. Many methods
 * branch on GetServerVersion().Major: major 8 and below use sysconstraints, syscolumns and
 * sysusers, newer servers use sys.* views. m_edition is filled by OnOpened and read by GetColumns;
 * m_autoCommit is saved by LockTables and restored by RestoreLockState, so those two calls form a
 * pair. Query text is rewritten by the nested SqlQueryRewriter, which reorders CHARINDEX
 * arguments, turns INDEXOF and SEARCH into CHARINDEX and CONTAINS forms, and attaches the
 * connection collation to character casts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace ConnectionProperties {

  /// <summary>
  /// Provides SQL Server specific metadata access, type mapping and statement
  /// generation (merge, change capture updates, temporary tables, locks).
  /// </summary>
  class SqlServerDataAccess : GenericDataAccess {

    /// <summary>
    /// Upper sentinel date: ConvertValue compares each converted date-like value for exact equality
    /// with it and, only when OP_SET_INVALID_DATE_NULL is in the flags, replaces the value with
    /// null.
    /// </summary>
    private static DateTime BAD_DATE_VALUE = new DateTime(9999, 12, 31, 23, 59, 59, 0);
    /// <summary>
    /// Lower bound used by ConvertValue: any converted date strictly before it (IsBefore) is
    /// treated like BAD_DATE_VALUE and nulled when OP_SET_INVALID_DATE_NULL is set; otherwise it is
    /// passed on unchanged.
    /// </summary>
    private static DateTime BAD_DATE_VALUE_FOR_SYBASE = new DateTime(1753, 1, 1, 0, 0, 0, 0);
    /// <summary>
    /// Starts at 0 and is set by OnOpened from GetServerEdition, which returns 1 only for an
    /// edition string equal to "SQL Azure". GetColumns reads it to decide whether sys.columns
    /// supplies IS_HIDDEN on servers whose major version is below 13.
    /// </summary>
    private int m_edition = 0;

    /// <summary>
    /// Auto-commit state captured by LockTables before it turns auto-commit off and opens a
    /// transaction; RestoreLockState puts this value back after committing.
    /// </summary>
    private bool m_autoCommit = false;

    /// <summary>
    /// Creates a new access to a SQLServer data store given the specific connection
    /// information.
    /// </summary>
    /// <param name="info">the ConnectionInfo required for data store connectivity
    /// </param>
    public SqlServerDataAccess(ConnectionInfo info) : base(info) {

    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override void Reset() {
      base.Reset();
      // After the base reset, the metadata source is set back to NEED_PRIMARY_KEY_INFO, the same
      // flag GetColumns tests through GetMetadataFlags before looking up primary key columns.
      m_metadataSource = GenericDataAccess.NEED_PRIMARY_KEY_INFO;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override ProviderCapabilities GetCapabilities() {
      // Each call starts from the base capabilities and stores the result in m_capabilities, so
      // the shared field is replaced with the SQL Server overrides every time.
      m_capabilities = base.GetCapabilities();
      // Connection property keys whose value names the catalog. Both the "database" / "initial
      // catalog" spellings and the "data source" / "server" spellings are listed, matching the
      // keys BuildConnectionString accepts.
      String[] catalogKeys = {
          "database", "data source", "initial catalog", "server"
      };
      m_capabilities.ConnectionPropertyKeysForCatalog = catalogKeys;
      // Declares support for TOP (with and without parentheses), LIMIT, LIMIT with OFFSET and
      // EXCEPT. FormatStatement is what turns LIMIT plus OFFSET into a ROW_NUMBER query for this
      // server.
      m_capabilities.IsTopSupported = true;
      m_capabilities.IsTopWithParenthesesSupported = true;
      m_capabilities.IsLimitSupported = true;
      m_capabilities.IsLimitOffsetSupported = true;
      m_capabilities.IsExceptSupported = true;

      return m_capabilities;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override String GetProviderName() {
      return "SQLServerDataAccess";
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override CatalogInfo[] GetCatalogs() {
      // Catalogs come from the ADO.NET GetSchema("DataBases") collection of the open connection
      // rather than from a SQL query, so the connection is ensured first.
      EnsureConnected();

      Log("Invoking getCatalogs()", GenericDataAccess.LOG_VERBOSE);
      DataTable databaseResult = ConnectionStringInfo.GetSchema("DataBases");
      // The array is sized to the row count, so every row yields exactly one CatalogInfo and an
      // empty collection returns an empty array.
      CatalogInfo[] catalogs = new CatalogInfo[databaseResult.Rows.Count];
      for (int i = 0; i < databaseResult.Rows.Count; i++) {
        DataRow row = databaseResult.Rows[i];
        // The "as string" cast yields null instead of throwing when database_name holds DBNull or
        // a non-string value.
        catalogs[i] = new CatalogInfo(row["database_name"] as string, null);
        Log(PropertyNameValidator.Format("CatalogInfo Catalog:{0}", new String[] { catalogs[i].GetName() }), GenericDataAccess.LOG_VERBOSE);
      }
      Log("Success getCatalogs. CatalogCount:" + catalogs.Length, GenericDataAccess.LOG_VERBOSE);
      return catalogs;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override SchemaInfo[] GetSchemas(String catalog) {
      EnsureConnected();
      Log(PropertyNameValidator.Format("Invoking getSchemas({0})", new String[] { catalog }), GenericDataAccess.LOG_VERBOSE);

      // The catalog is quoted because BuildSchemasQuery prefixes it to sys.schemas and passes it
      // to PARSENAME. A null catalog leaves the query against the current database.
      String quotedCatalog = catalog == null ? null : QuoteIdentifier(catalog);
      // No parameters are used because the catalog is embedded in the text. If ExecuteQuery yields
      // null, the loop is skipped and an empty array is returned.
      DataRowReader rs = ExecuteQuery(BuildSchemasQuery(quotedCatalog), (ParameterCache)null);
      ItemList2<SchemaInfo> schemas = new ItemList2<SchemaInfo>();
      if (rs != null) {
        while (rs.Read()) {
          String localCatalog = rs.GetString("TABLE_CATALOG");
          String schemaName = rs.GetString("TABLE_SCHEMA");
          // Rows whose TABLE_CATALOG differs case-insensitively from the requested catalog are
          // dropped. With a null catalog every row is kept.
          if (catalog != null && !PropertyNameValidator.EqualsIgnoreCase(catalog, localCatalog)) {
            continue;
          }
          SchemaInfo thisSchema = new SchemaInfo(localCatalog, schemaName, null);
          // Duplicate check by catalog and schema name, both case-insensitive, over every schema
          // collected so far, which makes the loop quadratic in the number of schemas. The log
          // line inside the loop is written only when a duplicate is found.
          bool exists = false;
          for (int j = 0; j < schemas.Size(); j++) {
            SchemaInfo schema = schemas.Get(j);
            if (PropertyNameValidator.EqualsIgnoreCase(thisSchema.GetCatalog(), schema.GetCatalog())
                && PropertyNameValidator.EqualsIgnoreCase(thisSchema.GetName(), schema.GetName())) {
              Log(PropertyNameValidator.Format("SchemaInfo Catalog:{0}, Schema:{1}", new String[] { thisSchema.GetCatalog(), thisSchema.GetName() }), GenericDataAccess.LOG_VERBOSE);
              exists = true;
            }
          }
          if (!exists) {
            schemas.Add(thisSchema);
          }
        }

        // The reader is closed only on the non-null path; no try/finally guards it, so an
        // exception while reading leaves it open.
        rs.Close();
      }

      Log("Success getSchemas. SchemaCount:" + schemas.Size(), GenericDataAccess.LOG_VERBOSE);

      return schemas.ToTypedArray(typeof(SchemaInfo));
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override RoutineInfo[] GetProcedures(String catalog, String schema, String pattern) {
      // Filters the base result. When no schema is requested, routines whose schema matches "sys"
      // or "INFORMATION_SCHEMA" are dropped; an explicit schema returns everything the base
      // returned.
      RoutineInfo[] procedures = base.GetProcedures(catalog, schema, pattern);
      ResultList<RoutineInfo> correctProcedures = new ResultList<RoutineInfo>();
      for (int i = 0; i < procedures.Length; i++) {
        RoutineInfo procedure = procedures[i];
        if (PropertyNameValidator.IsNullOrEmpty(schema) && (PropertyNameValidator.MatchesIgnoreCase("sys", procedure.GetSchema()) || PropertyNameValidator.MatchesIgnoreCase("INFORMATION_SCHEMA", procedure.GetSchema()))) {
          continue;
        }
        correctProcedures.Add(procedure);
      }

      return (RoutineInfo[])correctProcedures.ToArray(typeof(RoutineInfo));
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override ProcedureArgument[] GetProcedureParameters(String catalog, String schema, String pattern) {
      // Applies the same system-schema filter as GetProcedures, then rebuilds each remaining
      // parameter with cleaned names.
      ProcedureArgument[] parameters = base.GetProcedureParameters(catalog, schema, pattern);
      ResultList<ProcedureArgument> correctParameters = new ResultList<ProcedureArgument>();
      for (int i = 0; i < parameters.Length; i++) {
        ProcedureArgument parameter = parameters[i];
        if (PropertyNameValidator.IsNullOrEmpty(schema) && (PropertyNameValidator.MatchesIgnoreCase("sys", parameter.GetSchema()) || PropertyNameValidator.MatchesIgnoreCase("INFORMATION_SCHEMA", parameter.GetSchema()))) {
          continue;
        }
        // Drops a leading "@" from the parameter name, for example "@id" becomes "id", while names
        // without it are kept as they are.
        String name = parameter.GetName().StartsWith("@") ? parameter.GetName().Substring(1) : parameter.GetName();
        // Replace copies every field from the original except the routine name, which
        // GetRoutineName cuts at the first ';' ("proc;1" becomes "proc"), and the cleaned
        // parameter name.
        correctParameters.Add(ProcedureArgument.Replace(parameter, parameter.GetOrdinal(), parameter.GetFullName(), parameter.GetCatalog(), parameter.GetSchema(),
            GetRoutineName(parameter.GetProcedureName()), name, parameter.GetDirection(), parameter.GetDataType(), parameter.GetPrecision(),
            parameter.GetLength(), parameter.GetScale(), parameter.IsReturnValue(), parameter.IsNullable(), parameter.IsLong(), parameter.GetRemarks()));
      }
      return (ProcedureArgument[])correctParameters.ToArray(typeof(ProcedureArgument));
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override ColumnInfo[] GetColumns(String catalog, String schema, String table, String columnPattern) {
      EnsureConnected();
      // Names starting with "##" are looked up in tempdb with no schema. GetPrimaryKeyColumns
      // applies the same rule, so column and key lookups agree for the copies CreateTempCopy
      // makes.
      if (table != null && table.StartsWith("##")) {
        catalog = "tempdb";
        schema = null;
      }
      Log(PropertyNameValidator.Format("Invoking getColumns({0}, {1}, {2})", new String[] { catalog, schema, table }), GenericDataAccess.LOG_DEBUG);
      // Non-empty catalogs become a quoted prefix plus "." in front of INFORMATION_SCHEMA.COLUMNS
      // and sys.columns, so another database's views are read. A null or empty catalog leaves the
      // views unprefixed.
      String catalogSeparator = PropertyNameValidator.IsNullOrEmpty(catalog) ? "" : QuoteIdentifier(catalog) + ".";
      ParameterCache catalogSchemaParams = new ParameterCache();
      ItemList2<String> primaryKeys = new ItemList2<String>();
      // Primary key names are fetched only when the metadata flags ask for them and a table name
      // is given. Otherwise the list stays empty and ReadColumnInfo falls back to the IS_KEY value
      // from the query.
      if ((GetMetadataFlags() & GenericDataAccess.NEED_PRIMARY_KEY_INFO) > 0 && !PropertyNameValidator.IsNullOrEmpty(table)) {
        primaryKeys = GetPrimaryKeyColumns(catalog, schema, table);
      }
      SqlTextBuilder where = new SqlTextBuilder();
      // All three parameters are always added, even when null. In the WHERE text, a null argument
      // becomes "@X is null", which is true for a null parameter and so removes that filter. For
      // catalog "db", schema null and table "t" the text is "TABLE_CATALOG=@TABLE_CATALOG AND
      // @TABLE_SCHEMA is null AND TABLE_NAME=@TABLE_NAME", which matches "t" in any schema of
      // "db".
      catalogSchemaParams.Add(new ParameterDefinition("TABLE_CATALOG", catalog));
      catalogSchemaParams.Add(new ParameterDefinition("TABLE_SCHEMA", schema));
      catalogSchemaParams.Add(new ParameterDefinition("TABLE_NAME", table));
      where.Append(catalog == null ? "@TABLE_CATALOG is null " : "TABLE_CATALOG=@TABLE_CATALOG ");
      where.Append(" AND ");
      where.Append(schema == null ? "@TABLE_SCHEMA is null " : "TABLE_SCHEMA=@TABLE_SCHEMA ");
      where.Append(" AND ");
      where.Append(table == null ? "@TABLE_NAME is null " : "TABLE_NAME=@TABLE_NAME ");
      // The major version selects between the old system-table query (8 and below) and the
      // sys.columns query.
      int version = GetServerVersion().Major;
      SqlTextBuilder sb = new SqlTextBuilder();
      if (version <= 8) {
        // Legacy path: IS_IDENTITY is 1 when syscolumns.status has bit 128 set, else null. IS_KEY
        // is 1 only when sysconstraints.status has bit 1 set while bits 2 and 4 are clear, because
        // the earlier CASE arms return 0 first. Both derived tables are joined by column name and
        // by the OBJECT_ID of the quoted three-part table name.
        sb.Append("SELECT ")
            .Append("c.*, ")
            .Append("pk.IS_IDENTITY AS IS_IDENTITY, ")
            .Append("pk.IS_KEY AS IS_KEY, ")
            .Append("cc.IS_COMPUTED AS IS_COMPUTED ")
            .Append("FROM ")
            .Append(catalogSeparator + "INFORMATION_SCHEMA.COLUMNS c ")
            .Append("WITH (NOLOCK) ")
            .Append("LEFT JOIN ")
            .Append("(SELECT * FROM ")
            .Append("(SELECT c.id AS TABLE_ID, ")
            .Append("c.name AS COLUMN_NAME, ")
            .Append("CASE WHEN c.status & 128 = 128 THEN 1 ")
            .Append("ELSE null ")
            .Append("END AS IS_IDENTITY, ")
            .Append("CASE WHEN cs.status & 5 = 5 THEN 0 ")
            .Append("WHEN cs.status & 4 = 4 THEN 0 ")
            .Append("WHEN cs.status & 3 = 3 THEN 0 ")
            .Append("WHEN cs.status & 2 = 2 THEN 0 ")
            .Append("WHEN cs.status & 1 = 1 THEN 1 ")
            .Append("END AS IS_KEY ")
            .Append("FROM sysconstraints AS cs ")
            .Append("WITH (NOLOCK) ")
            .Append("INNER JOIN sysindexkeys AS ik ")
            .Append("WITH (NOLOCK) ")
            .Append("ON cs.id = ik.id ")
            .Append("INNER JOIN syscolumns AS c ")
            .Append("WITH (NOLOCK) ")
            .Append("ON ik.id = c.id ")
            .Append("AND ik.colid = c.colid) AS ccs ")
            .Append("WHERE ccs.IS_KEY = 1) AS pk ")
            .Append("ON pk.COLUMN_NAME = c.COLUMN_NAME ")
            .Append("AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
            .Append("LEFT JOIN ")
            .Append("(SELECT c.id AS TABLE_ID, ")
            .Append("c.name AS COLUMN_NAME, ")
            .Append("c.iscomputed AS IS_COMPUTED ")
            .Append("FROM syscolumns AS c ")
            .Append("WITH (NOLOCK) ")
            .Append("WHERE c.iscomputed = 1) AS cc ")
            .Append("ON cc.COLUMN_NAME = c.COLUMN_NAME ")
            .Append("AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
            .Append("WHERE ")
            .Append(where);
      } else {
        // Newer path: one LEFT JOIN to sys.columns in the same catalog, matched by column name and
        // OBJECT_ID, supplies the computed and identity flags. IS_KEY is always NULL here, so key
        // detection relies on the primary key list.
        sb.Append("SELECT")
            .Append("  c.*,")
            .Append("  cc.IS_COMPUTED AS IS_COMPUTED,");
        // IS_HIDDEN comes from sys.columns only when the major version is at least 13 or the
        // connection reported the "SQL Azure" edition; otherwise the constant 0 is selected so the
        // result still has the column ReadColumnInfo reads.
        if (version >= 13 || m_edition == 1) {
          sb.Append("cc.IS_HIDDEN AS IS_HIDDEN,");
        } else {
          sb.Append("0 AS IS_HIDDEN,");
        }
        sb.Append("  cc.is_identity AS IS_IDENTITY,")
            .Append("  NULL as IS_KEY")
            .Append(" FROM " + catalogSeparator + "INFORMATION_SCHEMA.COLUMNS c WITH (NOLOCK)")
            .Append(" LEFT JOIN " + catalogSeparator + "sys.columns cc WITH (NOLOCK)")
            .Append("  ON cc.name = c.COLUMN_NAME")
            .Append("  AND cc.object_id = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
            .Append("WHERE ")
            .Append(where);
      }
      // Runs with the three named parameters. ReadColumns receives the primary key list together
      // with the requested catalog, schema and table, which ReadColumnInfo uses as fallbacks.
      DataRowReader rs = ExecuteQuery(sb.ToString(), catalogSchemaParams);
      ColumnInfo[] columns = ReadColumns(rs, primaryKeys, catalog, schema, table);
      return columns;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override TypeMapping MapDataType(String dbSpecificStringType, int maxLength, int precision, int scale, bool isAutoIncrement) {
      String columnType = dbSpecificStringType;
      // Only "BINARY", compared case-insensitively, is renamed to "VARBINARY" before the base
      // lookup; every other type name is passed through unchanged.
      if (PropertyNameValidator.EqualsIgnoreCase(dbSpecificStringType, "BINARY")) {
        columnType = "VARBINARY";
      }
      return base.MapDataType(columnType, maxLength, precision, scale, isAutoIncrement);
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override void MergeTables(TableName source, TableName target, SyncOptions options) {
      if (!IsMergeSupported()) {
        // Fails early when merge is unsupported; the message names the database type.
        throw new SchemaWarningException(ErrorFactory.Format("The merge operation is not supported in {0} data base.", new object[] { GetDatabaseType() }));
      }
      // Both table names are resolved and normalized before metadata lookup, so GetColumns and the
      // quoted names in the statement use the same form.
      String targetTableName = ResolveName(target.GetName());
      TableName targetTable = TableName.Create(ResolveName(target.GetCatalog()), ResolveName(target.GetSchema()), targetTableName).Normalize();

      String sourceTableName = ResolveName(source.GetName());
      TableName sourceTable = TableName.Create(ResolveName(source.GetCatalog()), ResolveName(source.GetSchema()), sourceTableName).Normalize();

      // GetColumns runs one metadata query per table.
      ColumnInfo[] targetMetadata = GetColumns(targetTable.GetCatalog(), targetTable.GetSchema(), targetTable.GetName(), null);
      ColumnInfo[] sourceMetadata = GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName(), null);
      ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();
      // Only source columns that also exist in the target, compared with the case sensitivity in
      // options, take part. For source (id, name, extra) and target (id, name), the merge uses id
      // and name.
      for (int i = 0; i < sourceMetadata.Length; i++) {
        if (ColumnLookup.IndexOf(targetMetadata, sourceMetadata[i].GetName(), options.CaseSensitive) != -1) {
          columns.Add(sourceMetadata[i]);
        }
      }
      ItemList2<String> columnNames = new ItemList2<String>();
      ItemList2<int> keyIndexes = new ItemList2<int>();
      int count = columns.Size();
      for (int i = 0; i < count; i++) {
        ColumnInfo column = columns.Get(i);
        ColumnInfo targetColumn = targetMetadata[ColumnLookup.IndexOf(targetMetadata, column.GetName(), options.CaseSensitive)];
        // Columns that are computed or read-only in either table are left out unless they are a
        // primary key in either table, which keeps every key column in the ON clause.
        if ((column.IsComputed() || column.IsReadOnly() || targetColumn.IsComputed() || targetColumn.IsReadOnly())
            && !column.IsPrimaryKey() && !targetColumn.IsPrimaryKey()) {
          continue;
        }
        columnNames.Add(column.GetName());
        // keyIndexes records positions in columnNames, not in columns, because skipped columns
        // shift positions. For id (key), calc (computed, skipped) and name, columnNames is [id,
        // name] and keyIndexes is [0], which BuildMergeStatement compares against its loop index.
        if (ColumnLookup.IsMergeKey(column, options) || ColumnLookup.IsMergeKey(targetColumn, options)) {
          keyIndexes.Add(columnNames.Size() - 1);
        }
      }
      int[] keys = new int[keyIndexes.Size()];
      for (int i = 0; i < keys.Length; i++) {
        keys[i] = keyIndexes.Get(i);
      }

      // The statement is run as a single command inside options.Transaction.
      String sql = BuildMergeStatement(QuoteTableName(targetTable), QuoteTableName(sourceTable), columnNames, keys);
      ExecuteNonQuery(new CommandRequest(new SqlParser(sql, (ParameterSetSource)null, SqlNodeKind.Statement), 1), (ParameterCache)null, 0, options.Transaction);
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override void BuildMergeCommand(TableName source, TableName target, ColumnInfo[] columns, ColumnInfo[] keyColumns, SyncOptions options) {
      // Unlike MergeTables, the caller supplies the column and key lists. Table names are
      // qualified with m_tableDefaults, and the statement runs without an explicit transaction
      // argument.
      String sourceTable = QuoteTableName(GenericDataAccess.QualifyTable(source, m_tableDefaults));
      String targetTable = QuoteTableName(GenericDataAccess.QualifyTable(target, m_tableDefaults));
      SqlTextBuilder sbOn = new SqlTextBuilder();
      SqlTextBuilder sbUpdate = new SqlTextBuilder();
      SqlTextBuilder sbColumns = new SqlTextBuilder();
      SqlTextBuilder sbValues = new SqlTextBuilder();
      // One pass fills four builders: the INSERT column list, the ON equalities for key columns,
      // the UPDATE SET pairs for non-key columns, and the VALUES list read from alias B.
      foreach (ColumnInfo column in columns) {
        String columnName = column.GetName();
        if (sbColumns.GetLength() > 0) {
          sbColumns.Append(",");
        }
        sbColumns.Append(QuoteIdentifier(columnName));

        bool isKey = ColumnLookup.IndexOf(keyColumns, columnName, options.CaseSensitive) != -1;
        if (isKey) {
          if (sbOn.GetLength() > 0) {
            sbOn.Append(" AND ");
          }
          sbOn.Append("A.").Append(QuoteIdentifier(columnName)).Append("=B.").Append(QuoteIdentifier(columnName));
        } else {
          if (sbUpdate.GetLength() > 0) {
            sbUpdate.Append(",");
          }
          sbUpdate.Append("A.").Append(QuoteIdentifier(columnName)).Append("=B.").Append(QuoteIdentifier(columnName));
        }

        if (sbValues.GetLength() > 0) {
          sbValues.Append(",");
        }
        sbValues.Append("B.").Append(QuoteIdentifier(columnName));
      }
      // For columns (id, name) with key id the result is "MERGE T AS A USING S AS B ON (A.id=B.id)
      // WHEN MATCHED THEN UPDATE SET A.name=B.name WHEN NOT MATCHED THEN INSERT (id,name) VALUES
      // (B.id,B.name);", with identifiers quoted. When every column is a key, the WHEN MATCHED
      // clause is omitted.
      String sql = String.Concat(new String[] {
          "MERGE ", targetTable, " AS A USING ", sourceTable, " AS B ON (", sbOn.ToString(), ")",
          sbUpdate.GetLength() > 0 ? " WHEN MATCHED THEN UPDATE SET " + sbUpdate.ToString() : "",
          " WHEN NOT MATCHED THEN INSERT (", sbColumns.ToString(), ") VALUES (", sbValues.ToString(), ");"
      });
      ExecuteNonQuery(new CommandRequest(new SqlParser(sql, (ParameterSetSource)null, SqlNodeKind.Statement), 1), (ParameterCache)null, 0);
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override void ApplyCdcChanges(TableName source, TableName target, SyncOptions options) {
      // Names are resolved and normalized first because the join variant passes the TableName
      // objects to GetColumns, while the plain variant gets already quoted and qualified strings.
      String targetTableName = ResolveName(target.GetName());
      TableName targetTable = TableName.Create(ResolveName(target.GetCatalog()), ResolveName(target.GetSchema()), targetTableName).Normalize();

      String sourceTableName = ResolveName(source.GetName());
      TableName sourceTable = TableName.Create(ResolveName(source.GetCatalog()), ResolveName(source.GetSchema()), sourceTableName).Normalize();

      // The key names come straight from options. BuildCdcUpdateSql embeds them as given, while
      // BuildCdcUpdateJoinSql quotes each with QuoteName.
      String[] pkColumnNames = options.PrimaryKeys;
      String targetTableStr = QuoteTableName(GenericDataAccess.QualifyTable(targetTable, m_tableDefaults));
      String sourceTableStr = QuoteTableName(GenericDataAccess.QualifyTable(sourceTable, m_tableDefaults));

      String sql = "";
      // When options are both iterating and soft-deleting, the join variant inserts only the
      // latest source row per key. Otherwise the plain variant runs, and its INSERT part is left
      // out when options.HasFlag(4) is true.
      if (options.IsIterate && options.IsSoftDelete) {
        sql = BuildCdcUpdateJoinSql(targetTable, sourceTable, pkColumnNames);
      } else {
        sql = BuildCdcUpdateSql(targetTableStr, sourceTableStr, pkColumnNames, !options.HasFlag(4));
      }
      ExecuteNonQuery(new CommandRequest(new SqlParser(sql, (ParameterSetSource)null, SqlNodeKind.Statement), 1), (ParameterCache)null, 0, options.Transaction);
    }

    /// <summary>
    /// Generates the statement that closes the active rows of the target matched by
    /// the source and, if requested, inserts all source rows into the target.
    /// </summary>
    protected internal String BuildCdcUpdateSql(String targetTable, String sourceTable, String[] pkColumnNames, bool insertRows) {
      SqlTextBuilder sb = new SqlTextBuilder();
      // For key id this produces "UPDATE T SET T._cdatasync_active = 0, T._cdatasync_end =
      // S._cdatasync_start FROM S WHERE T.id = S.id AND T._cdatasync_active = 1;" and then, if
      // requested, "INSERT INTO T SELECT * FROM S". The UPDATE is placed before the INSERT so it
      // only closes rows that were in the target before this batch.
      sb.Append("UPDATE ").Append(targetTable).Append(" SET ").Append(targetTable).Append("._cdatasync_active = 0, ").Append(targetTable).Append("._cdatasync_end = ").Append(sourceTable).Append("._cdatasync_start FROM ").Append(sourceTable).Append(" WHERE ");
      for (int i = 0; i < pkColumnNames.Length; i++) {
        if (i != 0) {
          sb.Append(" AND ");
        }
        sb.Append(targetTable).Append(".").Append(pkColumnNames[i]).Append(" = ").Append(sourceTable).Append(".").Append(pkColumnNames[i]);
      }
      sb.Append(" AND ").Append(targetTable).Append("._cdatasync_active = 1;");
      if (insertRows) {
        // SELECT * with no column list inserts by position, so source and target must have the
        // same columns in the same order.
        sb.Append("INSERT INTO ").Append(targetTable).Append(" SELECT * FROM ").Append(sourceTable);
      }
      return sb.ToString();
    }

    /// <summary>
    /// Generates the statement that closes the active rows of the target matched by
    /// the source and inserts the latest source row of every primary key.
    /// </summary>
    protected internal String BuildCdcUpdateJoinSql(TableName target, TableName source, String[] pkColumnNames) {
      // Target column metadata is read so the INSERT can name its columns explicitly and select
      // them from the source by name rather than by position.
      ColumnInfo[] targetMetadata = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
      String targetTableName = QuoteTableName(GenericDataAccess.QualifyTable(target, m_tableDefaults));
      String sourceTableName = QuoteTableName(GenericDataAccess.QualifyTable(source, m_tableDefaults));

      SqlTextBuilder sbColumns = new SqlTextBuilder();
      // Same closing UPDATE as BuildCdcUpdateSql, except every identifier goes through QuoteName.
      sbColumns.Append("UPDATE ").Append(targetTableName).Append(" SET ").Append(targetTableName).Append(".").Append(QuoteName("_cdatasync_active")).Append(" = 0, ")
          .Append(targetTableName).Append(".").Append(QuoteName("_cdatasync_end")).Append(" = ").Append(sourceTableName).Append(".").Append(QuoteName("_cdatasync_start"))
          .Append(" FROM ").Append(sourceTableName).Append(" WHERE ");
      for (int i = 0; i < pkColumnNames.Length; i++) {
        if (i != 0) {
          sbColumns.Append(" AND ");
        }
        sbColumns.Append(targetTableName).Append(".").Append(QuoteName(pkColumnNames[i])).Append(" = ").Append(sourceTableName).Append(".").Append(QuoteName(pkColumnNames[i]));
      }
      sbColumns.Append(" AND ").Append(targetTableName).Append(".").Append(QuoteName("_cdatasync_active")).Append(" = 1;");

      // Table name
      sbColumns.Append("INSERT INTO ").Append(targetTableName).Append(" (");

      // Build column list
      for (int i = 0; i < targetMetadata.Length; i++) {
        // Names are separated by ", " and the list is closed with ")" after the last target
        // column.
        sbColumns.Append(QuoteName(targetMetadata[i].GetName()));
        if (i != targetMetadata.Length - 1) {
          sbColumns.Append(", ");
        } else {
          sbColumns.Append(")");
        }
      }

      // The SELECT list reads the same target column names from source alias [A], in the same
      // order as the insert list.
      sbColumns.Append(" SELECT ");
      for (int i = 0; i < targetMetadata.Length; i++) {
        sbColumns.Append("[A].");
        sbColumns.Append(QuoteName(targetMetadata[i].GetName()));
        if (i != targetMetadata.Length - 1) {
          sbColumns.Append(", ");
        }
      }
      sbColumns.Append(" FROM ").Append(sourceTableName).Append(" AS [A] ");

      // inner join
      sbColumns.Append("INNER JOIN (SELECT ");

      // Primary key columns.
      for (int i = 0; i < pkColumnNames.Length; i++) {
        if (i != 0) {
          sbColumns.Append(", ");
        }
        sbColumns.Append(QuoteName(pkColumnNames[i]));
      }
      // Derived table [B] groups the source by the key columns and keeps max(_cdatasync_start) as
      // [T].
      sbColumns.Append(", max(").Append(QuoteName("_cdatasync_start")).Append(") AS [T] FROM ").Append(sourceTableName).Append(" GROUP BY ");

      // Group by columns.
      for (int i = 0; i < pkColumnNames.Length; i++) {
        if (i != 0) {
          sbColumns.Append(", ");
        }
        sbColumns.Append(QuoteName(pkColumnNames[i]));
      }
      sbColumns.Append(") AS [B] ");

      // Join conditions
      sbColumns.Append("ON ");
      for (int i = 0; i < pkColumnNames.Length; i++) {
        if (i != 0) {
          sbColumns.Append(" AND ");
        }
        sbColumns.Append("[A].").Append(QuoteName(pkColumnNames[i])).Append(" = [B].").Append(QuoteName(pkColumnNames[i]));
      }
      // Joining back on the keys and on [A]._cdatasync_start = [B].[T] keeps only the newest
      // source row per key. Rows for id 7 with start values 1 and 5 insert only the row with 5;
      // two rows sharing the maximum start would both be inserted.
      sbColumns.Append(" AND [A].").Append(QuoteName("_cdatasync_start")).Append(" = [B].[T]");

      return sbColumns.ToString();
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override String GetPrefix(bool force_drop) {
      // Returns an empty prefix for both values of force_drop.
      return "";
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override void CreateTempTable(TableName source, String sql, String alias, bool newTransaction) {
      String qualifiedTargetName = QuoteTableName(source);
      // The caller's SQL becomes derived table "sub", and SELECT INTO creates the named table from
      // its columns and rows in one statement.
      String query = String.Concat(new String[] { "SELECT * INTO ", qualifiedTargetName, " FROM (", sql, ") AS sub" });
      try {
        ExecuteNonQuery(new CommandRequest(new SqlParser(query, (ParameterSetSource)null, SqlNodeKind.Statement), 1), (ParameterCache)null, 0);
      } catch (Exception ex) {
        // Any failure is rethrown as a QueueException that carries the quoted table name and the
        // message, and keeps the original exception as the inner one.
        throw new QueueException("[CDC Destination]", "Failed to create the temp table, table: '" + qualifiedTargetName + "', error: " + PropertyNameValidator.GetExceptionMessage(ex), ex);
      }
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override TableName CreateTempCopy(TableName source, TableName target, bool dropIfExist, SyncOptions context) {
      // By default the copy is a "##" table in tempdb with an empty schema; this is also the
      // result when context is null.
      String tempTargetTableName = "##" + target.GetName();
      String catalog = "tempdb";
      String schema = "";

      // With a context that turns off global temporary tables, the copy uses the target's own
      // name, catalog and schema without the "##" prefix.
      if (context != null && !context.CreateGlobalTemporaryTable) {
        tempTargetTableName = target.GetName();
        catalog = ResolveName(target.GetCatalog());
        schema = ResolveName(target.GetSchema());
      }

      String quotedTempTargetName = ResolveName(tempTargetTableName);

      // The normalized name is returned so callers can address the copy. GetColumns and
      // GetPrimaryKeyColumns send "##" names to tempdb.
      TableName temporaryTable = TableName.Create(catalog, schema, quotedTempTargetName).Normalize();

      // The script builds the empty copy and adds the source's primary key. It runs in the
      // context's transaction when a context is given.
      SqlTextBuilder sb = BuildTempTableScript(source, temporaryTable, dropIfExist);

      ExecuteNonQuery(new CommandRequest(new SqlParser(sb.ToString(), (ParameterSetSource)null, SqlNodeKind.Statement), 1), (ParameterCache)null, 0, context != null ? context.Transaction : null);
      return temporaryTable;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override PrimaryKeyInfo[] GetPrimaryKeys(String catalog, String schema, String pattern) {
      // sp_pkeys yields one row per key column. Parameters are bound by name in the order table,
      // owner, qualifier, matching the EXEC text.
      String sql = "EXEC sp_pkeys @table_name, @table_owner, @table_qualifier; ";

      ParameterCache pkParams = new ParameterCache();
      pkParams.Add(new ParameterDefinition("table_name", pattern));
      pkParams.Add(new ParameterDefinition("table_owner", schema));
      pkParams.Add(new ParameterDefinition("table_qualifier", catalog));
      DataRowReader rs = ExecuteQuery(sql, pkParams);
      ItemList2<PrimaryKeyInfo> keys = new ItemList2<PrimaryKeyInfo>();
      // The try/finally closes the reader even when reading a row throws.
      try {
        while (rs.Read()) {
          PrimaryKeyInfo key = ReadPrimaryKey(rs);
          keys.Add(key);
        }
      } finally {
        if (rs != null) {
          rs.Close();
        }
      }
      return keys.ToTypedArray(typeof(PrimaryKeyInfo));
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override ForeignKeyInfo[] GetForeignKeys(String catalog, String schema, String pattern, int direction) {
      // All six sp_fkeys parameters are always supplied, with the unused side set to null.
      String query = "EXEC sp_fkeys @pktable_name, @pktable_owner, @pktable_qualifier, @fktable_name, @fktable_owner, @fktable_qualifier; ";

      ParameterCache foreignKeyParams = new ParameterCache();
      // Direction 1 passes the table as the foreign-key side, returning the keys it declares
      // toward other tables. Any other value passes it as the primary-key side, returning the keys
      // in other tables that reference it.
      if (direction == 1) {
        foreignKeyParams.Add(new ParameterDefinition("pktable_name", null));
        foreignKeyParams.Add(new ParameterDefinition("pktable_owner", null));
        foreignKeyParams.Add(new ParameterDefinition("pktable_qualifier", null));
        foreignKeyParams.Add(new ParameterDefinition("fktable_name", pattern));
        foreignKeyParams.Add(new ParameterDefinition("fktable_owner", schema));
        foreignKeyParams.Add(new ParameterDefinition("fktable_qualifier", catalog));
      } else {
        foreignKeyParams.Add(new ParameterDefinition("pktable_name", pattern));
        foreignKeyParams.Add(new ParameterDefinition("pktable_owner", schema));
        foreignKeyParams.Add(new ParameterDefinition("pktable_qualifier", catalog));
        foreignKeyParams.Add(new ParameterDefinition("fktable_name", null));
        foreignKeyParams.Add(new ParameterDefinition("fktable_owner", null));
        foreignKeyParams.Add(new ParameterDefinition("fktable_qualifier", null));
      }
      DataRowReader rs = ExecuteQuery(query, foreignKeyParams);
      ForeignKeyInfo[] foreignKeys = ReadForeignKeys(rs, catalog, schema);
      return foreignKeys;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override ITypeMapper CreateOptions() {
      ConsoleLogger options = (ConsoleLogger)base.CreateOptions();
      return options;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override ColumnAlterResult QualifyTableName(ResultSet change, TableName table, SyncOptions options) {
      String catalog = table.GetCatalog();
      String schema = table.GetSchema();

      // A missing catalog is filled from the connection's Database and a missing schema with "dbo"
      // before the base is called. (null, null, "orders") becomes (current database, "dbo",
      // "orders"). A fully qualified name is passed on untouched.
      if (PropertyNameValidator.IsNullOrEmpty(catalog) || PropertyNameValidator.IsNullOrEmpty(schema)) {
        if (PropertyNameValidator.IsNullOrEmpty(catalog)) {
          catalog = ConnectionStringInfo.Database;
        }
        if (PropertyNameValidator.IsNullOrEmpty(schema)) {
          schema = "dbo";
        }
        table = TableName.Create(catalog, schema, table.GetName()).Normalize();
      }
      return base.QualifyTableName(change, table, options);
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override BulkCopyBase CreateBulkCopy(SyncOptions options) {
      // Initialization failures are logged at debug level and turned into a null result, so
      // callers must be ready for null instead of an exception.
      BulkCopyWriter writer = new BulkCopyWriter();
      try {
        writer.Initialize(this, options);
        return writer;
      } catch (Exception ex) {
        Log("Creating the SQLServerBulkCopy is failed. Exception: " + PropertyNameValidator.GetExceptionMessage(ex), GenericDataAccess.LOG_DEBUG);
        return null;
      }
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override void LockTables(ItemList2<TableName> tables, int lockType) {
      // A null or empty list returns at once, without touching auto-commit or starting a
      // transaction.
      if (tables == null || tables.Size() == 0) {
        return;
      }
      SqlTextBuilder sb = null;
      String hint;
      // The shared flag is tested first, so a lockType with both bits set gets HOLDLOCK. A value
      // with neither bit throws.
      if ((lockType & GenericDataAccess.LOCK_SHARED) != 0) {
        hint = "HOLDLOCK";
      } else if ((lockType & GenericDataAccess.LOCK_EXCLUSIVE) != 0) {
        hint = "TABLOCKX";
      } else {
        throw new QueueException("SQLServerDataAccess", "The lockType is not supported.");
      }
      // All tables go into one SELECT as a comma-separated FROM list, each with the hint, ending
      // in "WHERE 0 = 1" so no rows come back but the locks are taken. Two tables give "SELECT *
      // FROM T1 WITH (HOLDLOCK),T2 WITH (HOLDLOCK) WHERE 0 = 1".
      for (int i = 0; i < tables.Size(); i++) {
        if (sb == null) {
          sb = new SqlTextBuilder();
          sb.Append("SELECT * FROM ");
        }
        sb.Append(QuoteTableName(tables.Get(i))).Append(" WITH (").Append(hint).Append(")");
        if (i != tables.Size() - 1) {
          sb.Append(",");
        } else {
          sb.Append(" WHERE 0 = 1");
        }
      }
      if (sb != null) {
        // The current auto-commit state is saved and turned off, and a transaction is opened, so
        // the locks stay held until RestoreLockState commits.
        m_autoCommit = GetAutoCommit();
        if (m_autoCommit) {
          SetAutoCommit(false);
        }
        BeginTransaction();
        ExecuteNonQuery(new CommandRequest(SqlParser.Parse(sb.ToString()), 1), (ParameterCache)null, 0, m_transaction, true);
      }
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override void RestoreLockState() {
      // Committing releases the locks taken by LockTables; auto-commit is then set back only if it
      // differs from the saved value.
      CommitTransaction();
      if (m_autoCommit != GetAutoCommit()) {
        SetAutoCommit(m_autoCommit);
      }
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override void OnOpened(bool opened) {
      // The base runs first so the connection is usable; the edition query is only attempted when
      // it reports a connection.
      base.OnOpened(opened);
      if (IsConnected) {
        m_edition = GetServerEdition();
      }
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override String GetDatabaseType() {
      return "SQLServer";
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override DriverFactory GetDbProviderFactory(String providerName, String assemblyPath, ContextVariables<String, String> variables) {
      // Only a case-insensitive match on "Microsoft.Data.SqlClient" selects that provider; any
      // other name, null included, gets System.Data.SqlClient.
      if (PropertyNameValidator.EqualsIgnoreCase(providerName, "Microsoft.Data.SqlClient")) {
        return DriverFactory.Create("Microsoft.Data.SqlClient");
      }
      return DriverFactory.Create("System.Data.SqlClient");
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override DbCommand2 CreateQueryRewriter() {
      // Built with both flags true, the same arguments SerializeStatement uses for its own
      // rewriter pass.
      DbCommand2 rewriter = new SqlQueryRewriter(this, true, true);
      return rewriter;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override TableInfo CreateUserTable(DataRowReader p_rs, String p_catalog, String p_schema, bool p_flag) {
      // Catalog and schema are read from the row. When no schema filter was requested, tables in
      // sys or INFORMATION_SCHEMA yield null instead of a TableInfo.
      String catalog = ReadCatalogName(p_rs);
      String schema = ReadSchemaName(p_rs);
      TableInfo table = new TableInfo(catalog, schema, p_rs.GetString("table_name"), p_rs.GetString("table_type"), null, null, false, null);
      if (PropertyNameValidator.IsNullOrEmpty(p_schema) && (PropertyNameValidator.MatchesIgnoreCase("sys", table.GetSchema()) || PropertyNameValidator.MatchesIgnoreCase("INFORMATION_SCHEMA", table.GetSchema()))) {
        return null;
      }
      return table;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override String BuildConnectionString(ContextVariables<String, String> properties) {
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      // "server" takes precedence over "datasource". The fallback is used only when the key is
      // absent (null), so an empty "server" is not replaced and triggers the exception below.
      String server = properties.Get("server");
      if (server == null) {
        server = properties.Get("datasource");
      }
      if (PropertyNameValidator.IsNullOrEmpty(server)) {
        throw CreateException("You must provide a value for the database to connect to.");
      }
      builder["Data Source"] = server;
      // Optional values follow the same pattern: "database" before "initialcatalog", "user" before
      // "userid". Each entry is written only when non-empty, so properties {datasource, userid,
      // password} yield Data Source, User Id and Password entries and nothing else.
      String database = properties.Get("database");
      if (database == null) {
        database = properties.Get("initialcatalog");
      }
      if (!PropertyNameValidator.IsNullOrEmpty(database)) {
        builder["Initial Catalog"] = database;
      }
      String integratedSecurity = properties.Get("integratedsecurity");
      if (!PropertyNameValidator.IsNullOrEmpty(integratedSecurity)) {
        builder["Integrated Security"] = integratedSecurity;
      }
      String user = properties.Get("user");
      if (user == null) {
        user = properties.Get("userid");
      }
      if (!PropertyNameValidator.IsNullOrEmpty(user)) {
        builder["User Id"] = user;
      }
      String password = properties.Get("password");
      if (!PropertyNameValidator.IsNullOrEmpty(password)) {
        builder["Password"] = password;
      }
      return builder.ConnectionString;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override ColumnInfo ReadColumnInfo(DataRowReader rs, ItemList2<String> primaryKeys, String p_catalog, String p_schema, String p_table) {
      // Each name comes from the row, falling back to the requested value when the row lacks it.
      String catalog = rs.GetString("table_catalog", p_catalog);
      String schema = rs.GetString("table_schema", p_schema);
      String tableName = rs.GetString("table_name", p_table);
      String columnName = rs.GetString("column_name");
      String dataType = rs.GetString("data_type");
      // Any positive value counts as true. is_identity uses 0 as its fallback, while IS_COMPUTED
      // and IS_HIDDEN are read without one.
      bool isIdentity = rs.GetInt32("is_identity", 0) > 0;
      bool isComputed = rs.GetInt32("IS_COMPUTED") > 0;
      bool isHidden = rs.GetInt32("IS_HIDDEN") > 0;
      // A datetime_precision value (at least 0) means a date or time column, and that precision
      // also becomes the scale: datetime2(3) gives precision 3 and scale 3. Otherwise precision
      // comes from numeric_precision, then character_maximum_length, then 2000; nvarchar(50) gives
      // 50.
      int precision = rs.GetInt32("datetime_precision", -1);
      int scale = rs.GetInt32("numeric_scale");
      if (precision > -1) {
        scale = precision;
      } else {
        precision = rs.GetInt32("numeric_precision", rs.GetInt32("character_maximum_length", 2000));
      }
      int colType = GetTypeCode(dataType);
      // IS_KEY from the query is used only when no primary key list was fetched; a non-empty list
      // decides key status by whether it contains the column name.
      bool isKey = rs.GetInt32("IS_KEY", 0) == 1;
      if (primaryKeys != null && primaryKeys.Size() > 0) {
        isKey = primaryKeys.Contains(columnName);
      }
      // GetTypeCode returns 16 or 23 for the character types, and for those codes a negative
      // precision becomes int.MaxValue. INFORMATION_SCHEMA reports -1 as the maximum length of
      // (max) types.
      if ((colType == 16 || colType == 23) && precision < 0) {
        precision = int.MaxValue;
      }
      bool isReadOnly = rs.GetBoolean("ISREADONLY");
      // Identity columns are always reported read-only, whatever ISREADONLY says.
      if (isIdentity) {
        isReadOnly = true;
      }
      // helperTypes holds name/value pairs. The isSearchable value comes from FormatLiteral, which
      // returns "false" for xml.
      String searchable = FormatLiteral(-99, rs.GetString("data_type"));
      ItemList2<String> helperTypes = new ItemList2<String>();
      helperTypes.Add("SystemDataType");
      helperTypes.Add(dataType);
      helperTypes.Add("isSearchable");
      helperTypes.Add(searchable);
      // Only datetime and datetime2 (IsDateTimeType) with code 6 get the IsLocalDateTime marker;
      // datetimeoffset and smalldatetime also map to 6 but are not marked.
      if (colType == 6 && IsDateTimeType(dataType)) {
        helperTypes.Add("IsLocalDateTime");
        helperTypes.Add("true");
      }
      // GetTypeCode assigns code 3 to bit, and bit columns always report precision 1.
      if (colType == 3) {
        precision = 1;
      }
      return new ColumnInfo(rs.GetInt32("ordinal_position"), catalog, schema, tableName, columnName, colType, 0, precision,
          DefaultNames.GetColumnSize(colType, precision), scale, isComputed, true, isHidden,
          PropertyNameValidator.ParseBool(rs.GetString("is_nullable"), false), isReadOnly, isKey, isIdentity,
          (String)null, (String)null, (IList<String>)helperTypes);
    }

    protected internal override bool IsDateTimeType(String p) {
      // Exact case-insensitive match on "datetime" or "datetime2" only.
      bool z = PropertyNameValidator.EqualsIgnoreCase(p, "datetime") || PropertyNameValidator.EqualsIgnoreCase(p, "datetime2");
      return z;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override ForeignKeyInfo ReadForeignKeyInfo(DataRowReader p_rs, String p_catalog, String p_schema) {
      // Each field is taken from the identically named sp_fkeys result column.
      ForeignKeyInfo key = new ForeignKeyInfo(p_rs.GetInt16("KEY_SEQ"),
                  p_rs.GetString("PKTABLE_QUALIFIER"),
                  p_rs.GetString("PKTABLE_OWNER"),
                  p_rs.GetString("PKTABLE_NAME"),
                  p_rs.GetString("PKCOLUMN_NAME"),
                  p_rs.GetString("FKTABLE_QUALIFIER"),
                  p_rs.GetString("FKTABLE_OWNER"),
                  p_rs.GetString("FKTABLE_NAME"),
                  p_rs.GetString("FKCOLUMN_NAME"),
                  p_rs.GetString("PK_NAME"),
                  p_rs.GetString("FK_NAME"),
                  p_rs.GetInt32("DEFERRABILITY"),
                  null);

      return key;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override RoutineInfo ReadRoutineInfo(DataRowReader p_rs, String p_catalog, String p_schema) {
      String name = p_rs.GetString("specific_name");
      // specific_name is cut at its first ';'. The schema falls back to p_schema, and the catalog
      // comes from the argument rather than the row.
      name = GetRoutineName(name);
      RoutineInfo metadata = new RoutineInfo(p_catalog,
                                   p_rs.GetString("specific_schema", p_schema),
                                   name,
                                   p_rs.GetString("routine_type"),
                                   (String)null,
                                   (IList<String>)null);

      return metadata;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override String GetIdentityQuery(String p_catalog, String p_schema, String p_tableName, String p_identityColumnName) {
      SqlFormatter2 buf = SqlFormatter2.Create("Sqlite");
      buf.SetQuoting(IdentifierCaseSettings.Default);
      buf.SetStatement(new FetchContext(buf.GetDialect()));
      buf.SetWhere(new ColumnDefinition(FilterOperator.Integer, "1"), (FilterNode)null);
      ColumnCollection<ColumnDefinition2> columns = new ColumnCollection<ColumnDefinition2>();
      AliasedColumn identity = new AliasedColumn(p_catalog, new ColumnDefinition("@@IDENTITY"));
      columns.Add(identity);
      buf.SetColumns(columns);
      string sql = buf.ToSql();
      return sql;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override String FormatLiteral(int p_dataType, String p_typeName) {
      // xml yields "false", which ReadColumnInfo stores as the isSearchable helper value; all
      // other types use the base.
      if (PropertyNameValidator.EqualsIgnoreCase("xml", p_typeName)) {
        return "false";
      }
      return base.FormatLiteral(p_dataType, p_typeName);
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override Object ReadValue(IDataReader rs, int i, int colType) {
      // Code 6 goes through ReadDateTime with the connection time zone, and code 1 through
      // ReadString. Code 17 returns the provider value as is when it is a TimeSpan and otherwise
      // falls to the base.
      if (colType == 6) {
        return ReadDateTime(rs, i, m_timeZone);
      }
      if (colType == 1) {
        return ReadString(rs, i);
      }
      if (colType == 17) {
        Object value = rs.GetValue(i);
        if (value is TimeSpan) {
          return value;
        }
      }
      return base.ReadValue(rs, i, colType);
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override int MapSqlTypeName(String p_type) {
      int type;
      // Only the listed names are handled here; everything else, including plain datetime, date
      // and the integer types, goes to the base mapping. GetTypeCode, by contrast, covers those
      // names itself.
      if (PropertyNameValidator.MatchesIgnoreCase(p_type, "bit")) {
        type = 3;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "datetimeoffset")) {
        type = 6;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "datetime2")) {
        type = 6;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "smalldatetime")) {
        type = 6;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "money")) {
        type = 7;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "smallmoney")) {
        type = 7;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "varbinary")) {
        type = 1;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "binary")) {
        type = 1;
      } else if (PropertyNameValidator.StringEquals(p_type, "hierarchyid", true)) {
        type = 1;
      } else {
        type = base.MapSqlTypeName(p_type);
      }
      return type;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override int MapSqlType(Type p_type) {
      // Recognizes the hierarchyid CLR type by its simple Type.Name, case-insensitively, and gives
      // it the same code 1 that MapSqlTypeName gives the hierarchyid type name.
      if (PropertyNameValidator.EqualsIgnoreCase(p_type.Name, "sqlhierarchyid")) {
        return 1;
      }
      return base.MapSqlType(p_type);
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override ProcedureArgument ReadParameterInfo(DataRowReader p_rs, String p_catalog, String p_schema, String p_pattern) {
      int ordinalPosition;
      String specificName = p_rs.GetString("specific_name");
      String schemaName = p_rs.GetString("specific_schema", p_schema);
      String name = p_rs.GetString("parameter_name");
      int type = MapSqlTypeName(p_rs.GetString("data_type"));
      // Precision starts as character_maximum_length (2000 if absent) and is then replaced by the
      // column that fits the type code.
      int precision = p_rs.GetInt32("character_maximum_length", 2000);

      // Codes 17, 6 and 5 read datetime_precision; the listed numeric codes read
      // numeric_precision. Each read keeps the earlier value as its fallback. "money" maps to 7
      // and so takes numeric_precision.
      if (type == 17 || type == 6 || type == 5) {
        precision = p_rs.GetInt32("datetime_precision", precision);
      } else if (type == 11 || type == 10 || type == 14 || type == 12 || type == 8 || type == 15 || type == 7 || type == 21) {
        precision = p_rs.GetInt32("numeric_precision", precision);
      }

      // Bit parameters always report precision 1, as in ReadColumnInfo.
      if (type == 3) {
        precision = 1;
      }

      // ParseParameterMode turns the parameter_mode text into the direction value stored on the
      // argument.
      int inoutparam = ParseParameterMode(p_rs.GetString("parameter_mode"));
      ordinalPosition = p_rs.GetInt32("ordinal_position");
      // The full name wraps each part in brackets and adds "@" before the parameter name: catalog
      // "db", schema "dbo", routine "p" and name "x" give "[db].[dbo].[p].[@x]".
      ProcedureArgument metadata = new ProcedureArgument(
                                  ordinalPosition, PropertyNameValidator.Format("[{0}].[{1}].[{2}].[@{3}]", new String[] { p_catalog, schemaName, specificName, name }),
                                  p_catalog,
                                  schemaName,
                                  specificName,
                                  name,
                                  inoutparam,
                                  type, // type
                                  precision, // precision
                                  DefaultNames.GetColumnSize(type, precision), // length
                                  p_rs.GetInt32("numeric_scale"), //scale
                                  false,
                                  false,
                                  GenericDataAccess.IsLongType(type),
                                  (String)null, // remarks
                                  (IList<String>)null);

      return metadata;
    }

    /// <summary>
    /// Determine the type of the column based on the type string
    /// </summary>
    /// <param name="p_type">   string representation of the type </param>
    /// <returns> the type code; string types and unknown types map to 16 </returns>
    protected internal int GetTypeCode(String p_type) {
      int type;
      // Ordered chain: the first match wins. Names not listed fall to the final else and get the
      // same 16 as varchar. image, binary, hierarchyid, geography and timestamp all map to 1.
      if (PropertyNameValidator.MatchesIgnoreCase(p_type, "bit")) {
        type = 3;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "datetimeoffset") || PropertyNameValidator.MatchesIgnoreCase(p_type, "datetime2") || PropertyNameValidator.MatchesIgnoreCase(p_type, "datetime") || PropertyNameValidator.MatchesIgnoreCase(p_type, "smalldatetime")) {
        type = 6;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "date")) {
        type = 5;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "time")) {
        type = 17;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "decimal") || PropertyNameValidator.MatchesIgnoreCase(p_type, "money") || PropertyNameValidator.MatchesIgnoreCase(p_type, "smallmoney") || PropertyNameValidator.MatchesIgnoreCase(p_type, "numeric")) {
        type = 7;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "varbinary") || PropertyNameValidator.MatchesIgnoreCase(p_type, "image")) {
        type = 1;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "binary") || PropertyNameValidator.MatchesIgnoreCase(p_type, "hierarchyid") || PropertyNameValidator.MatchesIgnoreCase(p_type, "geography") || PropertyNameValidator.MatchesIgnoreCase(p_type, "timestamp")) {
        type = 1;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "bigint")) {
        type = 12;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "int")) {
        type = 11;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "smallint")) {
        type = 10;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "tinyint")) {
        type = 14;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "real")) {
        type = 15;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "float")) {
        type = 8;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "uniqueidentifier")) {
        type = 9;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "char") || PropertyNameValidator.MatchesIgnoreCase(p_type, "nchar")) {
        type = 23;
      } else if (PropertyNameValidator.MatchesIgnoreCase(p_type, "varchar") || PropertyNameValidator.MatchesIgnoreCase(p_type, "nvarchar") || PropertyNameValidator.MatchesIgnoreCase(p_type, "text") || PropertyNameValidator.MatchesIgnoreCase(p_type, "ntext")) {
        type = 16;
      } else {
        type = 16;
      }
      return type;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override DbType MapDbType(DbType p_dbType) {
      // Only Boolean is changed, to Int32. SqlQueryRewriter uses this to spot boolean literals
      // that need converting.
      switch (p_dbType) {
        case DbType.Boolean:
          return DbType.Int32;
      }
      return p_dbType;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override Object ConvertValue(Object p_value, int p_targetType, int p_operatorsFlag) {
      Object returnObj = p_value;
      switch (p_targetType) {
        // Codes 5, 6 and 27 are converted by the base first. A resulting DateTime equal to
        // BAD_DATE_VALUE or earlier than the lower bound becomes null only when
        // OP_SET_INVALID_DATE_NULL is set.
        case 5:
        case 6:
        case 27:
          returnObj = base.ConvertValue(p_value, p_targetType, p_operatorsFlag);

          // Set the "bad" datetime values to null if the update has an ignore option.
          if (returnObj is DateTime) {
            DateTime dateValue = (DateTime)returnObj;
            if (PropertyNameValidator.DatesEqual(dateValue, BAD_DATE_VALUE)
                || PropertyNameValidator.IsBefore(dateValue, BAD_DATE_VALUE_FOR_SYBASE)) {
              if ((p_operatorsFlag & GenericDataAccess.OP_SET_INVALID_DATE_NULL) > 0) {
                returnObj = null;
              }
            }
          }
          break;

        case 3:
          // A bool becomes int 1 or 0; any other value for code 3 is passed through without
          // calling the base.
          if (p_value is bool) {
            returnObj = ((bool)p_value == true) ? 1 : 0;
          }
          break;

        case 1:
          // Null becomes SqlBinary.Null, a typed binary null; non-null values for code 1 are left
          // unchanged.
          if (p_value == null) {
            returnObj = System.Data.SqlTypes.SqlBinary.Null;
          }
          break;

        default:
          returnObj = base.ConvertValue(p_value, p_targetType, p_operatorsFlag);
          break;
      }

      // Applies to a TimeSpan produced by any branch. With OP_USE_TIMESTAMP the span becomes text
      // without its days, so 1.02:03:04.005 gives "02:03:04.005". Otherwise it becomes a DateTime
      // on day Days + 1 of the fixed base month: the same span gives day 2 at 02:03:04.005. A span
      // of 31 days or more, or with negative parts, makes the DateTime constructor throw
      // ArgumentOutOfRangeException.
      if (returnObj is TimeSpan) {
        TimeSpan timeValue = (TimeSpan)returnObj;
        if ((p_operatorsFlag & GenericDataAccess.OP_USE_TIMESTAMP) > 0) {
          returnObj = timeValue.ToString("hh':'mm':'ss'.'fff");
        } else {
          returnObj = new DateTime(1753, 1, timeValue.Days + 1,
                          timeValue.Hours, timeValue.Minutes,
                          timeValue.Seconds, timeValue.Milliseconds);
        }
      }

      return returnObj;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override TableInfo[] GetTables(String pCatalog, String pSchema, String pPattern, bool pFlag) {
      TableInfo[] tables = base.GetTables(pCatalog, pSchema, pPattern, pFlag);
      return tables;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override String BuildRenameStatement(ParameterSetSource p_node) {
      // Rename nodes are turned into sp_rename calls directly, with single quotes doubled inside
      // the N'' literals: a new name it's becomes N'it''s'.
      if (p_node != null && p_node is RenameTarget) {
        RenameTarget rename = (RenameTarget)p_node;
        if (rename.GetTarget() is TableObject) {
          TableObject newTable = (TableObject)rename.GetTarget();
          return PropertyNameValidator.Format("EXEC sp_rename N'{0}', N'{1}'", new String[] {
              EscapeQuotes(QuoteTableName(rename.GetTable())),
              EscapeQuotes(ResolveName(newTable.GetTableName().GetName()))
          });
        }
        if (rename.GetTarget() is ColumnObject) {
          ColumnObject column = (ColumnObject)rename.GetTarget();
          // A column rename passes the quoted table name plus the encoded, quoted column as the
          // old name and 'COLUMN' as the object type.
          String oldColumnName = EscapeQuotes(QuoteTableName(rename.GetTable()) + "." + IdentifierQuoter.Quote(EncodeIdentifier(column.GetOldColumn().GetName())));
          return PropertyNameValidator.Format("EXEC sp_rename N'{0}', N'{1}', 'COLUMN'", new String[] {
              oldColumnName,
              EscapeQuotes(ResolveName(column.GetNewColumn().GetName()))
          });
        }
      } else if (p_node != null && p_node is FetchContext) {
        // A fetch with a positive offset is rejected when the server major version is below 10.
        if (((FetchContext)p_node).GetOffset() > 0 && GetServerVersion().Major < 10) {
          throw CreateException("The SQLServer 2005 and below does not support OFFSET keyword.");
        }
      }

      // The collation property is copied into Collation before the rewriter runs, because
      // SqlQueryRewriter's cast rewrite reads it.
      String collation = GetConnectionProperty("collation");
      if (!PropertyNameValidator.IsNullOrEmpty(collation)) {
        Collation = GetConnectionProperty("collation");
      }

      // Other nodes are rewritten and formatted with bracketed, always-quoted identifiers. That
      // text is parsed again and passed to SerializeStatement, which applies the LIMIT/OFFSET rule
      // and a second rewriter pass before the final formatting.
      SqlParser parser = new SqlParser(p_node);
      if (null != m_queryRewriter) {
        m_queryRewriter.Apply(parser);
      }

      SqlFormatter2 formatter = SqlFormatter2.Create(SystemVariableFormatter.Instance);
      // The bracket and always-quote settings are applied to the object returned by Clone, not to
      // IdentifierQuoter itself.
      IdentifierCaseSettings quoting = IdentifierQuoter.Clone();
      quoting.SetAlwaysQuote(true);
      quoting.SetUseBrackets(true);
      formatter.SetQuoting(quoting);
      formatter.SetStatement(parser.GetStatement());

      String resultQuery = formatter.ToSql();
      String strResult = SerializeStatement(SqlParser.Parse(resultQuery));
      return strResult;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    public override String QuoteTableName(TableName table) {
      // Formats the catalog, schema and table parts with the encoder's translator and the
      // connection's identifier quoting.
      SqlFormatter2 formatter = SqlFormatter2.Create(IdentifierEncoder.GetTranslator());
      formatter.SetQuoting(IdentifierQuoter);
      String name = formatter.FormatTableName(table);
      return name;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override void SetParameter(DbCommand p_pstmt, int p_counter, String p_columnName, int p_dataType, Object p_columnValue, int p_direction) {
      base.SetParameter(p_pstmt, p_counter, p_columnName, p_dataType, p_columnValue, p_direction);
      // For code 16 when m_unicodeStrings is false, the provider parameter's SqlDbType is set
      // through reflection, so the same code serves whichever SqlClient parameter class is loaded.
      // It relies on the base having appended the new parameter last.
      if (p_dataType == 16 && !m_unicodeStrings) {
        DbParameter sqlDataTypeParameter = p_pstmt.Parameters[p_pstmt.Parameters.Count - 1];
        sqlDataTypeParameter.GetType().GetProperty("SqlDbType").SetValue(sqlDataTypeParameter, 22, null);
      }
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override ItemList GetTypeInfos() {
      ItemList map = new ItemList();

      // Despite its name, this holds the server major version. If reading it fails, it stays 0 and
      // the entries for major version 8 and below are used.
      int edition = 0;
      try {
        edition = GetServerVersion().Major;
      } catch (Exception ex) {
        LogFormat(GenericDataAccess.LOG_DEBUG, "[Sql Server] Retrieveing server version is failed. Error:{0}", new object[] { PropertyNameValidator.GetExceptionMessage(ex) });
      }

      // Entries are added in a fixed order; several share a Name, such as the bounded and max
      // nvarchar, and differ in DataType, MaxLength and FormatMask.
      TypeMapping mNVarChar = new TypeMapping();
      mNVarChar.Name = "nvarchar";
      mNVarChar.DataType = 16;
      mNVarChar.MaxLength = 4000;
      mNVarChar.TypeFormat = "nvarchar({0})";
      mNVarChar.FormatMask = "length";
      mNVarChar.Sql92Type = "VARCHAR";
      mNVarChar.IsLong = false;
      mNVarChar.isSearchable = true;
      mNVarChar.MinPrecision = null;
      mNVarChar.MinScale = null;
      mNVarChar.TypeExceptions = new String[] {
          "nvarchar", "varchar"
      };
      map.Add(mNVarChar);

      TypeMapping mNChar = new TypeMapping();
      mNChar.Name = "nchar";
      mNChar.DataType = 23;
      mNChar.MaxLength = 4000;
      mNChar.TypeFormat = "nchar({0})";
      mNChar.FormatMask = "length";
      mNChar.Sql92Type = "CHAR";
      mNChar.IsLong = false;
      mNChar.isSearchable = true;
      mNChar.MinPrecision = null;
      mNChar.MinScale = null;
      mNChar.TypeExceptions = new String[] {
          "char", "nchar"
      };
      map.Add(mNChar);

      // Servers above major 8 get max-length nvarchar entries for codes 16 and 23 and an XML
      // entry; older servers get none of them.
      if (edition > 8) {
        TypeMapping mNVarCharMAX = new TypeMapping();
        mNVarCharMAX.Name = "nvarchar";
        mNVarCharMAX.DataType = 16;
        mNVarCharMAX.MaxLength = int.MaxValue;
        mNVarCharMAX.TypeFormat = "nvarchar";
        mNVarCharMAX.FormatMask = "max length";
        mNVarCharMAX.Sql92Type = "VARCHAR";
        mNVarCharMAX.IsLong = true;
        mNVarCharMAX.isSearchable = true;
        mNVarCharMAX.MinPrecision = null;
        mNVarCharMAX.MinScale = null;
        mNVarCharMAX.TypeExceptions = new String[] {
            "nvarchar", "varchar", "char", "nchar"
        };
        map.Add(mNVarCharMAX);

        TypeMapping mNVarCharMAX2 = new TypeMapping();
        mNVarCharMAX2.Name = "nvarchar";
        mNVarCharMAX2.LiteralPrefix = 16;
        mNVarCharMAX2.DataType = 23;
        mNVarCharMAX2.MaxLength = int.MaxValue;
        mNVarCharMAX2.TypeFormat = "nvarchar";
        mNVarCharMAX2.FormatMask = "max length";
        mNVarCharMAX2.Sql92Type = "CHAR";
        mNVarCharMAX2.IsLong = true;
        mNVarCharMAX2.isSearchable = true;
        mNVarCharMAX2.MinPrecision = null;
        mNVarCharMAX2.MinScale = null;
        mNVarCharMAX2.TypeExceptions = new String[] {
            "nvarchar", "varchar", "char", "nchar"
        };
        map.Add(mNVarCharMAX2);

        TypeMapping xml = new TypeMapping();
        xml.Name = "XML";
        xml.LiteralPrefix = 65537;
        xml.DataType = 65537;
        xml.MaxLength = int.MaxValue;
        xml.TypeFormat = "XML";
        xml.FormatMask = null;
        xml.Sql92Type = "XML";
        xml.IsLong = true;
        xml.isSearchable = true;
        xml.MinPrecision = null;
        xml.MinScale = null;
        map.Add(xml);
      }

      TypeMapping bit = new TypeMapping();
      bit.Name = "bit";
      bit.DataType = 3;
      bit.MaxLength = 1;
      bit.TypeFormat = "bit";
      bit.FormatMask = null;
      bit.Sql92Type = "BIT";
      bit.IsLong = true;
      bit.isSearchable = true;
      bit.MinPrecision = null;
      bit.MinScale = null;
      bit.TypeExceptions = new String[] {
          "bit"
      };
      map.Add(bit);

      // Above major 8, binary data uses binary and varbinary entries, both bounded and max; older
      // servers get only image entries.
      if (edition > 8) {
        TypeMapping binary = new TypeMapping();
        binary.Name = "binary";
        binary.DataType = 1;
        binary.MaxLength = 8000;
        binary.TypeFormat = "binary({0})";
        binary.FormatMask = "length";
        binary.Sql92Type = "BINARY";
        binary.IsLong = false;
        binary.isSearchable = true;
        binary.MinPrecision = null;
        binary.MinScale = null;
        map.Add(binary);

        TypeMapping varbinaryMAX = new TypeMapping();
        varbinaryMAX.Name = "varbinary";
        varbinaryMAX.DataType = 1;
        varbinaryMAX.MaxLength = int.MaxValue;
        varbinaryMAX.TypeFormat = "varbinary";
        varbinaryMAX.FormatMask = "max length";
        varbinaryMAX.Sql92Type = "BINARY";
        varbinaryMAX.IsLong = true;
        varbinaryMAX.isSearchable = true;
        varbinaryMAX.MinPrecision = null;
        varbinaryMAX.MinScale = null;
        map.Add(varbinaryMAX);

        TypeMapping varbinary = new TypeMapping();
        varbinary.Name = "varbinary";
        varbinary.DataType = 1;
        varbinary.MaxLength = 4000;
        varbinary.TypeFormat = "varbinary({0})";
        varbinary.FormatMask = "length";
        varbinary.Sql92Type = "VARBINARY";
        varbinary.IsLong = false;
        varbinary.isSearchable = true;
        varbinary.MinPrecision = null;
        varbinary.MinScale = null;
        varbinary.TypeExceptions = new String[] {
            "varbinary"
        };
        map.Add(varbinary);

        TypeMapping varbinaryMAX2 = new TypeMapping();
        varbinaryMAX2.Name = "varbinary";
        varbinaryMAX2.DataType = 1;
        varbinaryMAX2.MaxLength = int.MaxValue;
        varbinaryMAX2.TypeFormat = "varbinary";
        varbinaryMAX2.FormatMask = "max length";
        varbinaryMAX2.Sql92Type = "VARBINARY";
        varbinaryMAX2.IsLong = true;
        varbinaryMAX2.isSearchable = true;
        varbinaryMAX2.MinPrecision = null;
        varbinaryMAX2.MinScale = null;
        varbinaryMAX2.TypeExceptions = new String[] {
            "varbinary"
        };
        map.Add(varbinaryMAX2);
      } else {
        TypeMapping image = new TypeMapping();
        image.Name = "image";
        image.DataType = 1;
        image.MaxLength = int.MaxValue;
        image.TypeFormat = "image";
        image.FormatMask = null;
        image.Sql92Type = "BINARY";
        image.IsLong = true;
        image.isSearchable = true;
        image.MinPrecision = null;
        image.MinScale = null;
        image.TypeExceptions = new String[] {
            "image"
        };
        map.Add(image);

        TypeMapping image2 = new TypeMapping();
        image2.Name = "image";
        image2.DataType = 1;
        image2.MaxLength = int.MaxValue;
        image2.TypeFormat = "image";
        image2.FormatMask = null;
        image2.Sql92Type = "VARBINARY";
        image2.IsLong = true;
        image2.isSearchable = true;
        image2.MinPrecision = null;
        image2.MinScale = null;
        image2.TypeExceptions = new String[] {
            "image"
        };
        map.Add(image2);
      }

      TypeMapping bigint = new TypeMapping();
      bigint.Name = "bigint";
      bigint.DataType = 12;
      bigint.MaxLength = 19;
      bigint.TypeFormat = "bigint";
      bigint.FormatMask = null;
      bigint.Sql92Type = "BIGINT";
      bigint.IsLong = true;
      bigint.isSearchable = true;
      bigint.MinPrecision = null;
      bigint.MinScale = null;
      map.Add(bigint);

      TypeMapping integer = new TypeMapping();
      integer.Name = "int";
      integer.DataType = 11;
      integer.MaxLength = 10;
      integer.TypeFormat = "int";
      integer.FormatMask = null;
      integer.Sql92Type = "INTEGER";
      integer.IsLong = true;
      integer.isSearchable = true;
      integer.MinPrecision = null;
      integer.MinScale = null;
      map.Add(integer);

      TypeMapping smallint = new TypeMapping();
      smallint.Name = "smallint";
      smallint.DataType = 10;
      smallint.MaxLength = 5;
      smallint.TypeFormat = "smallint";
      smallint.FormatMask = null;
      smallint.Sql92Type = "SMALLINT";
      smallint.IsLong = true;
      smallint.isSearchable = true;
      smallint.MinPrecision = null;
      smallint.MinScale = null;
      map.Add(smallint);

      TypeMapping tinyint = new TypeMapping();
      tinyint.Name = "tinyint";
      tinyint.LiteralPrefix = 14;
      tinyint.DataType = 1014;
      tinyint.MaxLength = 5;
      tinyint.TypeFormat = "tinyint";
      tinyint.FormatMask = null;
      tinyint.Sql92Type = "UNSIGNED TINYINT";
      tinyint.IsLong = true;
      tinyint.isSearchable = true;
      tinyint.MinPrecision = null;
      tinyint.MinScale = null;
      map.Add(tinyint);

      TypeMapping floatMp = new TypeMapping();
      floatMp.Name = "float";
      floatMp.DataType = 15;
      floatMp.MaxLength = 24;
      floatMp.TypeFormat = "float({0})";
      floatMp.FormatMask = "precision";
      floatMp.Sql92Type = "FLOAT";
      floatMp.IsLong = true;
      floatMp.isSearchable = true;
      floatMp.MinPrecision = null;
      floatMp.MinScale = null;
      floatMp.TypeExceptions = new String[] {
          "float", "real"
      };
      map.Add(floatMp);

      TypeMapping doubleMp = new TypeMapping();
      doubleMp.Name = "float";
      doubleMp.DataType = 8;
      doubleMp.MaxLength = 53;
      doubleMp.TypeFormat = "float({0})";
      doubleMp.FormatMask = "precision";
      doubleMp.Sql92Type = "DOUBLE";
      doubleMp.IsLong = true;
      doubleMp.isSearchable = true;
      doubleMp.MinPrecision = null;
      doubleMp.MinScale = null;
      doubleMp.TypeExceptions = new String[] {
          "double", "float"
      };
      map.Add(doubleMp);

      // decimal is the only entry with MinPrecision and MinScale set ("38" and "0"), and its
      // TypeExceptions also cover money and numeric.
      TypeMapping decimalMp = new TypeMapping();
      decimalMp.Name = "decimal";
      decimalMp.DataType = 7;
      decimalMp.MaxLength = 38;
      decimalMp.TypeFormat = "decimal({0},{1})";
      decimalMp.FormatMask = "precision, scale";
      decimalMp.Sql92Type = "DECIMAL";
      decimalMp.IsLong = true;
      decimalMp.isSearchable = false;
      decimalMp.MinPrecision = "38";
      decimalMp.MinScale = "0";
      decimalMp.TypeExceptions = new String[] {
          "decimal", "money", "numeric"
      };
      map.Add(decimalMp);

      // Above major 8, codes 5 and 17 use date and time; older servers use datetime2 entries for
      // both codes.
      if (edition > 8) {
        TypeMapping date = new TypeMapping();
        date.Name = "date";
        date.DataType = 5;
        date.MaxLength = 3;
        date.TypeFormat = "date";
        date.FormatMask = null;
        date.Sql92Type = "DATE";
        date.IsLong = true;
        date.isSearchable = true;
        date.MinPrecision = null;
        date.MinScale = null;
        date.TypeExceptions = new String[] {
            "date"
        };
        map.Add(date);

        TypeMapping time = new TypeMapping();
        time.Name = "time";
        time.DataType = 17;
        time.MaxLength = 7;
        time.TypeFormat = "time({0})";
        time.FormatMask = "scale";
        time.Sql92Type = "TIME";
        time.IsLong = true;
        time.isSearchable = false;
        time.MinPrecision = null;
        time.MinScale = null;
        time.TypeExceptions = new String[] {
            "time"
        };
        map.Add(time);
      } else {
        TypeMapping datetime2 = new TypeMapping();
        datetime2.Name = "datetime2";
        datetime2.DataType = 5;
        datetime2.MaxLength = 7;
        datetime2.TypeFormat = "datetime2({0})";
        datetime2.FormatMask = "scale";
        datetime2.Sql92Type = "DATE";
        datetime2.IsLong = true;
        datetime2.isSearchable = false;
        datetime2.MinPrecision = null;
        datetime2.MinScale = null;
        datetime2.TypeExceptions = new String[] {
            "date"
        };
        map.Add(datetime2);

        TypeMapping datetime22 = new TypeMapping();
        datetime22.Name = "datetime2";
        datetime22.DataType = 17;
        datetime22.MaxLength = 7;
        datetime22.TypeFormat = "datetime2({0})";
        datetime22.FormatMask = "scale";
        datetime22.Sql92Type = "TIME";
        datetime22.IsLong = true;
        datetime22.isSearchable = false;
        datetime22.MinPrecision = null;
        datetime22.MinScale = null;
        datetime22.TypeExceptions = new String[] {
            "time"
        };
        map.Add(datetime22);
      }

      // Code 6 always maps to datetime2 with a scale argument, whatever the version, and covers
      // datetime, datetime2 and smalldatetime.
      TypeMapping timestamp = new TypeMapping();
      timestamp.Name = "datetime2";
      timestamp.DataType = 6;
      timestamp.MaxLength = 7;
      timestamp.TypeFormat = "datetime2({0})";
      timestamp.FormatMask = "scale";
      timestamp.Sql92Type = "TIMESTAMP";
      timestamp.IsLong = true;
      timestamp.isSearchable = false;
      timestamp.MinPrecision = null;
      timestamp.MinScale = null;
      timestamp.TypeExceptions = new String[] {
          "datetime", "datetime2", "smalldatetime"
      };
      map.Add(timestamp);

      TypeMapping uniqueidentifier = new TypeMapping();
      uniqueidentifier.Name = "uniqueidentifier";
      uniqueidentifier.DataType = 9;
      uniqueidentifier.MaxLength = 16;
      uniqueidentifier.TypeFormat = "uniqueidentifier";
      uniqueidentifier.FormatMask = null;
      uniqueidentifier.Sql92Type = "UUID";
      uniqueidentifier.IsLong = false;
      uniqueidentifier.isSearchable = false;
      uniqueidentifier.MinPrecision = null;
      uniqueidentifier.MinScale = null;
      uniqueidentifier.TypeExceptions = new String[] {
          "uniqueidentifier"
      };
      map.Add(uniqueidentifier);

      return map;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    internal override ItemList2<String> GetPrimaryKeyColumns(String catalog, String schema, String pattern) {
      // Same "##" to tempdb rule as GetColumns, so key lookups for temp copies look in the same
      // place.
      if (pattern != null && pattern.StartsWith("##")) {
        catalog = "tempdb";
        schema = null;
      }
      ParameterCache pkParams = new ParameterCache();
      SqlTextBuilder where = new SqlTextBuilder();
      // Same null-means-no-filter predicate as GetColumns: each null argument becomes "@X is
      // null", which is always true.
      pkParams.Add(new ParameterDefinition("TABLE_CATALOG", catalog));
      pkParams.Add(new ParameterDefinition("TABLE_SCHEMA", schema));
      pkParams.Add(new ParameterDefinition("TABLE_NAME", pattern));
      where.Append(" ");
      where.Append(catalog == null ? "@TABLE_CATALOG is null " : "TABLE_CATALOG=@TABLE_CATALOG ");
      where.Append(" AND ");
      where.Append(schema == null ? "@TABLE_SCHEMA is null " : "TABLE_SCHEMA=@TABLE_SCHEMA ");
      where.Append(" AND ");
      where.Append(pattern == null ? "@TABLE_NAME is null " : "TABLE_NAME=@TABLE_NAME ");
      Log(PropertyNameValidator.Format("Invoking getPrimaryKeysInternal({0}, {1}, {2})", new String[] { catalog, schema, pattern }), GenericDataAccess.LOG_VERBOSE);
      String catalogSeparator = PropertyNameValidator.IsNullOrEmpty(catalog) ? "" : QuoteIdentifier(catalog) + ".";
      // Walks sys.index_columns, sys.indexes and sys.all_columns, limited to indexes with
      // is_primary_key = 1. INFORMATION_SCHEMA.COLUMNS is joined by the OBJECT_ID of the quoted
      // three-part name so the catalog, schema and table filters apply. Only the column names are
      // returned, in result order.
      String sql = String.Concat(new String[] {
          "SELECT c.name as COLUMN_NAME FROM ", catalogSeparator,
          "sys.index_columns ic WITH (NOLOCK) LEFT JOIN ", catalogSeparator,
          "sys.indexes i WITH (NOLOCK) ON ic.object_id = i.object_id AND ic.index_id = i.index_id LEFT JOIN ", catalogSeparator,
          "sys.all_columns c WITH (NOLOCK) ON c.object_id = i.object_id AND c.column_id = ic.column_id LEFT JOIN ", catalogSeparator,
          "INFORMATION_SCHEMA.COLUMNS sc WITH (NOLOCK) ON ic.object_id = OBJECT_ID(QUOTENAME(sc.TABLE_CATALOG) + '.' + QUOTENAME(sc.TABLE_SCHEMA) + '.' + QUOTENAME(sc.TABLE_NAME)) AND c.name = sc.COLUMN_NAME  WHERE  i.is_primary_key = 1 AND ",
          where.ToString()
      });
      ItemList2<String> primaryKeys = new ItemList2<String>();
      DataRowReader rs = ExecuteQuery(sql, pkParams);
      // The reader is closed in finally even when a read fails.
      try {
        while (rs.Read()) {
          primaryKeys.Add(rs.GetString("COLUMN_NAME"));
        }
      } finally {
        if (rs != null) {
          rs.Close();
        }
      }
      return primaryKeys;
    }

    /// <summary>
    /// {@inheritDoc}
    /// </summary>
    protected internal override int GetSqlDbTypeSize(String p_typeName, int p_dataType) {
      int colSize;
      // XML gets size 65537, the same value used as its DataType in GetTypeInfos; other types use
      // the base size.
      if (PropertyNameValidator.EqualsIgnoreCase("XML", p_typeName)) {
        colSize = 65537;
      } else {
        colSize = base.GetSqlDbTypeSize(p_typeName, p_dataType);
      }
      return colSize;
    }

    /// <summary>
    /// Encodes and quotes the given identifier.
    /// </summary>
    protected internal String QuoteIdentifier(String p_string) {
      // The name is encoded first and then quoted with the connection's IdentifierQuoter.
      String encoded = EncodeIdentifier(p_string);
      return IdentifierQuoter.Quote(encoded);
    }

    /// <summary>
    /// Determines whether the given provider name denotes a SQL Server provider.
    /// </summary>
    public static bool IsSqlServerProvider(String providerName) {
      // False for null or empty names; otherwise true for any of the three provider names, matched
      // case-insensitively.
      return !PropertyNameValidator.IsNullOrEmpty(providerName)
          && (PropertyNameValidator.MatchesIgnoreCase(providerName, "microsoft sql server")
              || PropertyNameValidator.MatchesIgnoreCase(providerName, "System.Data.SqlClient")
              || PropertyNameValidator.MatchesIgnoreCase(providerName, "Microsoft.Data.SqlClient"));
    }

    private int GetServerEdition() {
      DataRowReader rs = null;
      try {
        // Reads serverproperty('Edition') as text in a single-row query.
        rs = ExecuteQuery("select convert(varchar(200), serverproperty('Edition')) as [edition];", (ParameterCache)null);
        rs.Read();
        String edition = rs.GetString("edition");
        Log("SQLServer edition: " + edition, GenericDataAccess.LOG_INFO);
        // Only an exact case-insensitive "SQL Azure" yields 1. Any other edition, and any failure
        // (which is logged), yields 0.
        if (PropertyNameValidator.EqualsIgnoreCase(edition, "SQL Azure")) {
          return 1;
        }
      } catch (Exception) {
        Log("Unable to get SQLServer edition.", GenericDataAccess.LOG_DEBUG);
        return 0;
      } finally {
        if (rs != null) {
          try {
            // Errors while closing are swallowed so they cannot replace the edition result.
            rs.Close();
          } catch (Exception) {
          }
        }
      }
      return 0;
    }

    private String BuildSchemasQuery(String catalog) {
      String systemSchemas;
      String source;
      String nameColumn;
      // Major 8 and below read sysusers, whose system list also includes 'public', and never use
      // the catalog prefix. Newer servers read sys.schemas, prefixed with the already quoted
      // catalog when one is given.
      if (GetServerVersion().Major <= 8) {
        systemSchemas = " ('guest','INFORMATION_SCHEMA','sys','db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin'  ,'db_backupoperator','db_datareader','db_datawriter','db_denydatareader','db_denydatawriter','public') ";
        source = "sysusers";
        nameColumn = "sysusers.name";
      } else {
        systemSchemas = " ('guest','INFORMATION_SCHEMA','sys','db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin'  ,'db_backupoperator','db_datareader','db_datawriter','db_denydatareader','db_denydatawriter') ";
        source = "sys.schemas";
        nameColumn = "sys.schemas.name";
        if (!PropertyNameValidator.IsNullOrEmpty(catalog)) {
          source = catalog + "." + source;
          nameColumn = catalog + "." + nameColumn;
        }
      }
      String sql = "select " + nameColumn + " 'TABLE_SCHEMA',";
      // An empty-string catalog selects only the system schemas, each with a null catalog column.
      // Otherwise system schemas get a null catalog and all others get the catalog name.
      if (PropertyNameValidator.EqualsIgnoreCase(catalog, "")) {
        sql += "null 'TABLE_CATALOG' ";
      } else {
        sql = String.Concat(new String[] { sql, " CASE WHEN ", nameColumn, "  IN ", systemSchemas, " THEN null ELSE " });
        if (!PropertyNameValidator.IsNullOrEmpty(catalog) && GetServerVersion().Major > 8) {
          // PARSENAME(..., 1) on the quoted catalog returns the bare name without brackets, for
          // example '[sales]' gives sales. A null catalog or a major 8 server uses DB_NAME()
          // instead.
          sql = sql + "PARSENAME('" + EscapeQuotes(catalog) + "', 1) ";
        } else {
          sql += " DB_NAME() ";
        }
        sql += " END 'TABLE_CATALOG' ";
      }
      sql = sql + "   from " + source;
      if (PropertyNameValidator.EqualsIgnoreCase(catalog, "")) {
        sql = String.Concat(new String[] { sql, " where ", nameColumn, " in ", systemSchemas });
      }
      // Ordered by the TABLE_CATALOG column, then by schema name.
      sql += " order by 2, 1";
      return sql;
    }

    private String BuildMergeStatement(String targetTable, String sourceTable, ItemList2<String> columnNames, int[] keyIndexes) {
      SqlTextBuilder sbOn = new SqlTextBuilder();
      SqlTextBuilder sbUpdate = new SqlTextBuilder();
      SqlTextBuilder sbColumns = new SqlTextBuilder();
      SqlTextBuilder sbValues = new SqlTextBuilder();
      for (int i = 0; i < columnNames.Size(); i++) {
        String columnName = columnNames.Get(i);
        if (sbColumns.GetLength() > 0) {
          sbColumns.Append(",");
        }
        sbColumns.Append(QuoteIdentifier(columnName));

        bool isKey = false;
        // A column counts as a key when its index in columnNames appears in keyIndexes. Keys go
        // into the ON clause and the other columns into UPDATE SET, producing the same shape as
        // BuildMergeCommand.
        for (int j = 0; j < keyIndexes.Length; j++) {
          if (keyIndexes[j] == i) {
            isKey = true;
            if (sbOn.GetLength() > 0) {
              sbOn.Append(" AND ");
            }
            sbOn.Append("A.").Append(QuoteIdentifier(columnName)).Append("=B.").Append(QuoteIdentifier(columnName));
          }
        }

        if (!isKey) {
          if (sbUpdate.GetLength() > 0) {
            sbUpdate.Append(",");
          }
          sbUpdate.Append("A.").Append(QuoteIdentifier(columnName)).Append("=B.").Append(QuoteIdentifier(columnName));
        }

        if (sbValues.GetLength() > 0) {
          sbValues.Append(",");
        }
        sbValues.Append("B.").Append(QuoteIdentifier(columnName));
      }
      String sql = String.Concat(new String[] {
          "MERGE ", targetTable, " AS A USING ", sourceTable, " AS B ON (", sbOn.ToString(), ")",
          sbUpdate.GetLength() > 0 ? " WHEN MATCHED THEN UPDATE SET " + sbUpdate.ToString() : "",
          " WHEN NOT MATCHED THEN INSERT (", sbColumns.ToString(), ") VALUES (", sbValues.ToString(), ");"
      });
      return sql;
    }

    private String EncodeIdentifier(String p_string) {
      try {
        // Passes "[" and "]" to the translator's FormatReplacement. If it throws, the failure is
        // logged at debug level and the name is returned unchanged.
        return IdentifierEncoder.GetTranslator().FormatReplacement(p_string, "[", "]");
      } catch (Exception ex) {
        LogFormat(GenericDataAccess.LOG_DEBUG, "Unable to encode identity '{0}' string. Error: {1}", new object[] { p_string, ex.Message });
        return p_string;
      }
    }

    private String EscapeQuotes(String p_value) {
      // Null or empty input is returned as is. Otherwise each single quote is doubled for use
      // inside a T-SQL literal, so it's becomes it''s.
      if (PropertyNameValidator.IsNullOrEmpty(p_value)) {
        return p_value;
      }
      SqlTextBuilder sb = new SqlTextBuilder();
      for (int i = 0; i < p_value.Length; i++) {
        char ch = p_value[i];
        if (ch == '\'') {
          sb.Append(ch);
        }
        sb.Append(ch);
      }
      return sb.ToString();
    }

    private String GetRoutineName(String p_name) {
      if (!PropertyNameValidator.IsNullOrEmpty(p_name)) {
        // Cuts the name at its first ';', so "proc;1" becomes "proc". Names without ';', null and
        // empty are returned unchanged.
        int index = p_name.IndexOf(';');
        if (index >= 0) {
          p_name = StringHelper.Substring(p_name, 0, index);
        }
      }
      return p_name;
    }

    private String SerializeStatement(SqlParser p_parser) {
      // Only FetchContext statements get the LimitOffset rule and a fresh rewriter pass before
      // formatting.
      if (p_parser.GetStatement() != null && p_parser.GetStatement() is FetchContext) {
        RuleSet rules = new RuleSet();
        rules.Set(RuleKind.LimitOffset, true);
        p_parser.ApplyRules(rules.Build(), (ConnectionInfo)null);
        SqlQueryRewriter rewriter = new SqlQueryRewriter(this, true, true);
        rewriter.Apply(p_parser);
      }
      return FormatStatement(p_parser, IdentifierQuoter, IdentifierEncoder.GetTranslator());
    }

    private String FormatStatement(SqlParser p_parser, IdentifierCaseSettings p_quoting, SqlTranslatorBase p_translator) {
      ElementNode select = p_parser.GetSelect();
      SqlFormatter2 formatter = SqlFormatter2.Create(p_translator);
      formatter.SetQuoting(p_quoting);
      String result;
      // A query with both a positive limit and a positive offset is rewritten as a ROW_NUMBER
      // query; a limit alone or an offset alone goes straight to the formatter.
      if (select != null && select.GetLimit() > 0 && select.GetOffset() > 0) {
        // ROW_NUMBER needs an ORDER BY, so such a query without one throws.
        if (select.GetOrderBy().Count() <= 0) {
          throw new Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
        }
        int offset = select.GetOffset();
        int limit = select.GetLimit();
        select.SetLimit(new ColumnDefinition(FilterOperator.Integer, (select.GetLimit() + offset).ToString()));
        select.SetLimit(new ColumnDefinition(FilterOperator.Integer, limit.ToString()));
        SqlTextBuilder sb = new SqlTextBuilder();
        ColumnCollection<ColumnDefinition2> columns = select.GetColumns();
        // Outer and inner column lists use each column's alias, qualified with the derived table
        // names RowConstrainedResult and InnerQueryResult, so every selected column needs an
        // alias.
        sb.Append("SELECT ").Append(BuildColumnList(columns, "RowConstrainedResult", p_quoting)).Append(" FROM (SELECT ROW_NUMBER() OVER (").Append(BuildOrderByClause(select, p_quoting)).Append(") AS RowNum, ");
        sb.Append(BuildColumnList(columns, "InnerQueryResult", p_quoting)).Append(" FROM ");
        // The inner query is a clone with ORDER BY, LIMIT and OFFSET removed, because ordering and
        // paging are applied through ROW_NUMBER OVER and the RowNum filter.
        ElementNode inner = (ElementNode)select.Clone();
        inner.SetOrderBy(null);
        inner.SetLimit(null);
        inner.SetOffset(null);
        sb.Append("(").Append(formatter.Format(inner)).Append(") AS InnerQueryResult");
        // Offset 20 with limit 10 gives "RowNum >= 21 AND RowNum < 31", so rows 21 to 30 are
        // returned in RowNum order.
        sb.Append(") AS RowConstrainedResult WHERE RowNum >= ").Append(offset + 1).Append(" AND RowNum < ").Append(limit + offset + 1).Append(" ORDER BY RowNum");
        result = sb.ToString();
      } else {
        result = formatter.Format(p_parser.GetStatement());
      }
      return result;
    }

    private String BuildOrderByClause(ElementNode p_select, IdentifierCaseSettings p_quoting) {
      String clause = "ORDER BY ";
      // Items are joined by "," with no separator before the first. Ascending items get " ASC "
      // and all other directions " DESC ", so (a asc, b desc) gives "ORDER BY a ASC ,b DESC " with
      // the names quoted.
      for (int i = 0; i < p_select.GetOrderBy().Count(); i++) {
        String separator = ",";
        OrderByItem item = p_select.GetOrderBy().Get(i);
        String column = p_quoting.Quote(item.GetColumnName());
        bool ascending = item.GetDirection() == SortDirection.Ascending;
        if (i == 0) {
          separator = "";
        }
        clause = clause + separator + column + (ascending ? " ASC " : " DESC ");
      }
      return clause;
    }

    private String BuildColumnList(ColumnCollection<ColumnDefinition2> p_columns, String p_alias, IdentifierCaseSettings p_quoting) {
      SqlTextBuilder sb = new SqlTextBuilder();
      foreach (ColumnDefinition2 column in p_columns) {
        if (sb.GetLength() > 0) {
          sb.Append(", ");
        }
        // Each entry is the quoted alias, ".", and the column's quoted alias, separated by ", ".
        sb.Append(p_quoting.Quote(p_alias)).Append(".").Append(p_quoting.Quote(column.GetAlias()));
      }
      return sb.ToString();
    }

    private PrimaryKeyInfo ReadPrimaryKey(DataRowReader p_rs) {
      // Each field is taken from the identically named sp_pkeys result column.
      PrimaryKeyInfo key = new PrimaryKeyInfo(p_rs.GetInt16("KEY_SEQ"),
                  p_rs.GetString("PK_NAME"),
                  p_rs.GetString("TABLE_QUALIFIER"),
                  p_rs.GetString("TABLE_OWNER"),
                  p_rs.GetString("TABLE_NAME"),
                  p_rs.GetString("COLUMN_NAME"),
                  null);
      return key;
    }

    private SqlTextBuilder BuildTempTableScript(TableName source, TableName temporaryTable, bool forceNew) {
      String tempTableName;
      // A catalog with no schema is written as catalog..name, which uses the default schema;
      // tempdb with ##orders gives the quoted tempdb, "..", and the quoted ##orders. Other names
      // go through QuoteTableName.
      if (!PropertyNameValidator.IsNullOrEmpty(temporaryTable.GetCatalog()) && PropertyNameValidator.IsNullOrEmpty(temporaryTable.GetSchema())) {
        tempTableName = QuoteName(temporaryTable.GetCatalog()) + ".." + QuoteName(temporaryTable.GetName());
      } else {
        tempTableName = QuoteTableName(temporaryTable);
      }
      SqlTextBuilder sb = new SqlTextBuilder();
      // Major 8 and below declare the dynamic SQL and key list as nvarchar(4000); newer servers
      // use nvarchar(max).
      if (GetServerVersion().Major <= 8) {
        sb.Append("DECLARE @column_name nvarchar(255), @query nvarchar(4000), @table_name nvarchar(255), @temp_table_name nvarchar(255), @primarykeys nvarchar(4000), @force_new BIT\n");
      } else {
        sb.Append("DECLARE @column_name nvarchar(255), @query nvarchar(max), @table_name nvarchar(255), @temp_table_name nvarchar(255), @primarykeys nvarchar(max), @force_new BIT\n");
      }
      // Both names are embedded as N'' literals with doubled quotes and then run through
      // sp_executesql as dynamic SQL.
      sb.Append("SET @table_name = N'").Append(EscapeQuotes(QuoteTableName(source))).Append("'\n");
      sb.Append("SET @temp_table_name = N'").Append(EscapeQuotes(tempTableName)).Append("'\n");
      sb.Append("SET @force_new = ").Append(forceNew ? "1" : "0").Append("\n");
      sb.Append("\n");
      // An existing copy is dropped only when force_new is 1. Without it, the SELECT INTO that
      // follows fails if the table already exists.
      sb.Append("IF (@force_new = 1) AND (OBJECT_ID(@temp_table_name, 'U') IS NOT NULL)\n");
      sb.Append("BEGIN\n");
      sb.Append("   SET @query = N'DROP TABLE ' + @temp_table_name\n");
      sb.Append("   EXEC sp_executesql @query;\n");
      sb.Append("END\n");
      sb.Append("\n");
      // "WHERE 1=0" copies the column structure without any rows.
      sb.Append("SET @query = N'SELECT * INTO ' + @temp_table_name + ' FROM ' + @table_name + ' WHERE 1=0'\n");
      sb.Append("EXEC sp_executesql @query;\n");
      sb.Append("\n");
      // The cursor lists the source's primary key columns, through sysconstraints on major 8 and
      // below and through sys.key_constraints with type 'PK' on newer servers.
      sb.Append("DECLARE contact_cursor CURSOR FOR\n");
      if (GetServerVersion().Major <= 8) {
        sb.Append("SELECT ccs.COLUMN_NAME FROM\n");
        sb.Append("(SELECT c.name as COLUMN_NAME,\n");
        sb.Append("CASE WHEN cs.status & 5 = 5 THEN 0\n");
        sb.Append("WHEN cs.status & 4 = 4 THEN 0\n");
        sb.Append("WHEN cs.status & 3 = 3 THEN 0\n");
        sb.Append("WHEN cs.status & 2 = 2 THEN 0\n");
        sb.Append("WHEN cs.status & 1 = 1 THEN 1\n");
        sb.Append("END AS IS_KEY\n");
        sb.Append("FROM sysconstraints cs\n");
        sb.Append("INNER JOIN sysindexkeys ik ON cs.id = ik.id\n");
        sb.Append("INNER JOIN syscolumns c ON ik.id = c.id AND ik.colid = c.colid\n");
        sb.Append("WHERE c.id = OBJECT_ID(@table_name)) AS ccs\n");
        sb.Append("WHERE ccs.is_KEY = 1;\n");
      } else {
        sb.Append("SELECT c.name as COLUMN_NAME FROM sys.key_constraints kc\n");
        sb.Append("  INNER JOIN sys.index_columns ic ON kc.parent_object_id = ic.object_id  and kc.unique_index_id = ic.index_id\n");
        sb.Append("  INNER JOIN sys.columns c ON ic.object_id = c.object_id AND ic.column_id = c.column_id WHERE kc.type = 'PK' and c.object_id = OBJECT_ID(@table_name);\n");
      }
      sb.Append("\n");
      sb.Append("OPEN contact_cursor;\n");
      sb.Append("FETCH NEXT FROM contact_cursor\n");
      sb.Append("INTO @column_name;\n");
      sb.Append("\n");
      // The loop builds a comma-separated QUOTENAME list, for example [id],[line], which is then
      // used to add the same primary key to the copy.
      sb.Append("SET @primarykeys = NULL\n");
      sb.Append("WHILE @@FETCH_STATUS = 0\n");
      sb.Append("BEGIN\n");
      sb.Append("  IF @primarykeys IS NULL");
      sb.Append("  BEGIN");
      sb.Append("    SET @primarykeys = QUOTENAME(@column_name)");
      sb.Append("  END");
      sb.Append("  ELSE");
      sb.Append("  BEGIN");
      sb.Append("    SET @primarykeys = @primarykeys + ',' + QUOTENAME(@column_name)");
      sb.Append("  END");
      sb.Append("  FETCH NEXT FROM contact_cursor\n");
      sb.Append("    INTO @column_name;\n");
      sb.Append("END\n");
      sb.Append("\n");
      sb.Append("CLOSE contact_cursor;\n");
      sb.Append("DEALLOCATE contact_cursor;");
      sb.Append("SET @query = N'ALTER TABLE ' + @temp_table_name + ' ADD PRIMARY KEY (' + @primarykeys + ')'\n");
      sb.Append("EXEC sp_executesql @query;\n");
      return sb;
    }

    /// <summary>
    /// DbCommand2 calls these Rewrite overrides for each node kind while walking a parsed
    /// statement.
    /// </summary>
    internal sealed class SqlQueryRewriter : DbCommand2 {

      public SqlQueryRewriter(GenericDataAccess p_dataAccess, bool p_sybase, bool p_autoDetectDate)
        : base(p_dataAccess, p_sybase, p_autoDetectDate) {
      }

      protected override ColumnDefinition2 Rewrite(ColumnDefinition2 p_expr) {
        if (p_expr is AggregateNode) {
          AggregateNode func = (AggregateNode)p_expr;
          // charindex keeps its name but has its first two arguments swapped. The list is changed
          // in place, and at least two arguments must exist.
          if (PropertyNameValidator.MatchesIgnoreCase(func.GetName(), "charindex")) {
            ColumnCollection<FilterNode> theExprList = func.GetArguments();
            FilterNode oldParam1 = theExprList.Get(0);
            FilterNode oldParam2 = theExprList.Get(1);
            theExprList.Set(0, oldParam2);
            theExprList.Set(1, oldParam1);
            return new AggregateNode(func.GetName(), ((ColumnDefinition2)func).GetAlias(), theExprList);
          } else if (PropertyNameValidator.EqualsIgnoreCase(func.GetName(), "INDEXOF")) {
            ColumnCollection<FilterNode> theExprList = func.GetArguments();
            FilterNode oldParam1 = theExprList.Get(0);
            FilterNode oldParam2 = theExprList.Get(1);
            theExprList.Set(0, oldParam2);
            theExprList.Set(1, oldParam1);
            AggregateNode charIndexFunc = new AggregateNode("CHARINDEX", ((ColumnDefinition2)func).GetAlias(), theExprList, func.IsDistinct(), func.IsAggregate());
            return new ExpressionArithmetic(new MathOperatorAtom(MathOpType.Plus, charIndexFunc, new ColumnDefinition(FilterOperator.Integer, "1")));
          }
        }
        return p_expr;
      }

      protected override DeclInfo Rewrite(DeclInfo p_expr) {
        DeclInfo newExpr = null;
        // ColumnFilter predicates go through ConvertPredicate; when it returns a different object,
        // that object replaces the predicate and the base rewrite is skipped.
        if (p_expr is ColumnFilter) {
          newExpr = ConvertPredicate((ColumnFilter)p_expr);
        }
        if (newExpr != null && !ReferenceEquals(newExpr, p_expr)) {
          return newExpr;
        }
        return base.Rewrite(p_expr);
      }

      protected override FilterNode Rewrite(FilterNode p_expr) {
        if (p_expr is ColumnDefinition) {
          ColumnDefinition constant = (ColumnDefinition)p_expr;
          if (constant.IsLiteral() && !constant.IsNull()) {
            FilterOperand operand = constant.GetOperand();
            DbType dbType = DataAccess.MapDbType(TypeMapper.ToDbType(operand.GetTypeCode()));
            // A non-null boolean literal (code 3) whose DbType MapDbType turns into the DbType of
            // code 11 is replaced by a literal of that DbType holding the ConvertValue result. The
            // replaceinvaliddateswithnull property adds OP_SET_INVALID_DATE_NULL to the flags.
            if (dbType == TypeMapper.ToDbType(11) && operand.GetTypeCode() == 3) {
              Object value = operand.AsBoolean(false);
              int flags = 0;
              if (PropertyNameValidator.ParseBool(DataAccess.GetConnectionProperty("replaceinvaliddateswithnull"), false)) {
                flags = GenericDataAccess.OP_SET_INVALID_DATE_NULL;
              }
              Object converted = DataAccess.ConvertValue(value, (int)TypeMapper.ToDbType(operand.GetTypeCode()), flags);
              return new ColumnDefinition(new FilterOperand((int)dbType, converted, (ValueFormat)null));
            }
          }
        } else if (p_expr is AggregateNode) {
          AggregateNode func = (AggregateNode)p_expr;
          // In expression position INDEXOF gets the same argument swap and is returned as a bare
          // MathOperatorAtom adding 1 to CHARINDEX.
          if (PropertyNameValidator.EqualsIgnoreCase(func.GetName(), "INDEXOF")) {
            ColumnCollection<FilterNode> theExprList = func.GetArguments();
            FilterNode oldParam1 = theExprList.Get(0);
            FilterNode oldParam2 = theExprList.Get(1);
            theExprList.Set(0, oldParam2);
            theExprList.Set(1, oldParam1);
            AggregateNode charIndexFunc = new AggregateNode("CHARINDEX", ((ColumnDefinition2)func).GetAlias(), func.GetArguments(), func.IsDistinct(), func.IsAggregate());
            return new MathOperatorAtom(MathOpType.Plus, charIndexFunc, new ColumnDefinition(FilterOperator.Integer, "1"));
          }
        }
        return base.Rewrite(p_expr);
      }

      protected override CastExpression Rewrite(CastExpression p_expr) {
        // Only casts to varchar, char, text, nvarchar, nchar or ntext get the connection
        // collation, and only when a collation is set.
        if (!PropertyNameValidator.IsNullOrEmpty(p_expr.TypeName)) {
          String collation = DataAccess.Collation;
          if (!PropertyNameValidator.IsNullOrEmpty(collation)
              && (PropertyNameValidator.EqualsIgnoreCase(p_expr.TypeName, "varchar") || PropertyNameValidator.EqualsIgnoreCase(p_expr.TypeName, "char") || PropertyNameValidator.EqualsIgnoreCase(p_expr.TypeName, "text") || PropertyNameValidator.EqualsIgnoreCase(p_expr.TypeName, "nvarchar") || PropertyNameValidator.EqualsIgnoreCase(p_expr.TypeName, "nchar") || PropertyNameValidator.EqualsIgnoreCase(p_expr.TypeName, "ntext"))) {
            p_expr.Collation = collation;
          }
        }
        return base.Rewrite(p_expr);
      }

      /// <summary>
      /// Converts a SEARCH function into a CONTAINS function
      /// </summary>
      /// <param name="p_exprfunction"> </param>
      /// <returns> a CONTAINS function without nested arguments, or null if the function is not SEARCH. </returns>
      private AggregateNode ConvertSearch(AggregateNode p_exprfunction) {
        AggregateNode funcCallAtom;
        // Non-SEARCH functions yield null, which ConvertPredicate reads as "not converted".
        if (PropertyNameValidator.MatchesIgnoreCase(p_exprfunction.GetName(), "search")) {
          if (p_exprfunction.IsDistinct()) {
            funcCallAtom = new AggregateNode("CONTAINS", ((ColumnDefinition2)p_exprfunction).GetAlias(), MergeArguments(p_exprfunction.GetArguments()), p_exprfunction.IsAggregate());
          } else {
            funcCallAtom = new AggregateNode("CONTAINS", MergeArguments(p_exprfunction.GetArguments()), p_exprfunction.IsAggregate());
          }
        } else {
          funcCallAtom = null;
        }
        return funcCallAtom;
      }

      /// <summary>
      /// Concatenates all but the last argument of the CONTAINS function
      /// </summary>
      /// <param name="p_exprList"> </param>
      /// <returns> extracted arguments </returns>
      private ColumnCollection<FilterNode> MergeArguments(ColumnCollection<FilterNode> p_exprList) {
        ColumnCollection<FilterNode> extractedList;
        // More than two arguments are merged: all but the last become one concatenation, and the
        // last is kept. SEARCH(a, b, c, 'term') gives CONTAINS(concat(a, b, c), 'term'). Two or
        // fewer arguments are returned unchanged.
        if (p_exprList != null && p_exprList.Count() > 2) {
          int length = p_exprList.Count();
          FilterNode[] nestedArguments = new FilterNode[length - 1];

          for (int i = 0; i < length - 1; i++) {
            nestedArguments[i] = p_exprList.Get(i);
          }

          ColumnCollection<FilterNode> newExprList = new ColumnCollection<FilterNode>();
          newExprList.Add(new ConcatenationFunctionAtom(nestedArguments));
          newExprList.Add(p_exprList.Get(length - 1));
          extractedList = newExprList;
        } else {
          extractedList = p_exprList;
        }
        return extractedList;
      }

      /// <summary>
      /// Converts SEARCH functions used in a predicate into CONTAINS functions,
      /// negating the predicate when it is compared to false
      /// </summary>
      /// <param name="p_predictExpr">   the predicate </param>
      /// <returns> processed predicate </returns>
      private DeclInfo ConvertPredicate(ColumnFilter p_predictExpr) {
        ColumnFilter expr = p_predictExpr;
        FilterNode firstArg = p_predictExpr.GetLeft();
        FilterNode secondArg = p_predictExpr.GetRight();

        bool isfirst = false;
        bool issecond = false;
        bool isnotTestNeeded = false;
        string predictWord = expr.GetPredicate();

        // A SEARCH on either side is converted. When the other side is a boolean constant, the
        // predicate word becomes "PREDICT TRUE", and a false constant marks the result for
        // negation. A non-SEARCH function on that side is replaced by null.
        if (firstArg is AggregateNode) {
          firstArg = ConvertSearch((AggregateNode)firstArg);
          isfirst = (firstArg != null);
          if (isfirst && secondArg is ColumnDefinition) {
            FilterOperand constArg = secondArg.GetOperand();
            if (constArg.GetOperator() == FilterOperator.Boolean) {
              predictWord = "PREDICT TRUE";
              isnotTestNeeded = !constArg.AsBoolean(false);
            }
          }
        }
        if (secondArg is AggregateNode) {
          secondArg = ConvertSearch((AggregateNode)secondArg);
          issecond = (secondArg != null);
          if (issecond && firstArg is ColumnDefinition) {
            FilterOperand constArg = firstArg.GetOperand();
            if (constArg.GetOperator() == FilterOperator.Boolean) {
              predictWord = "PREDICT TRUE";
              isnotTestNeeded = !constArg.AsBoolean(false);
            }
          }
        }

        DeclInfo newExpr = null;
        // The new filter is built from the converted sides, and any side that was not converted is
        // taken from the original predicate.
        if (isfirst && issecond) {
          newExpr = new ColumnFilter(secondArg, expr.GetTable(), predictWord, firstArg, expr.GetColumn());
        } else if (isfirst) {
          newExpr = new ColumnFilter(expr.GetRight(), expr.GetTable(), predictWord, firstArg, expr.GetColumn());
        } else if (issecond) {
          newExpr = new ColumnFilter(secondArg, expr.GetTable(), predictWord, expr.GetLeft(), expr.GetColumn());
        }

        // Comparing SEARCH to false wraps the result in NOT. When nothing was converted, the
        // original predicate is returned so Rewrite falls back to the base.
        if (isnotTestNeeded && newExpr != null) {
          return new NotExpression(newExpr);
        } else if (isnotTestNeeded) {
          return new NotExpression(p_predictExpr);
        } else if (newExpr != null) {
          return newExpr;
        } else {
          return p_predictExpr;
        }
      }
    }
  }
}

/*
 * Adapts the shared data-access base to Google BigQuery: it names the provider, recognises
 * connection names, lists reserved columns and column types, and shapes writes. ApplyWriteOptions
 * always turns transactions off before the base writer runs. Temp-table loads go through
 * CreateTempTable, which builds a fresh table from the source's writable columns, and then
 * SyncTempTable, which closes matching active target rows with a MERGE and then appends every
 * staged row with an INSERT. OnSettingsChanged rebuilds Options on every settings change so that
 * temp tables and merge stay enabled. GetColumnTypes adds UUID only when the connection's schema
 * reports it.
 */
using System;

namespace DataProviders {
  internal class GoogleBigQueryAccess: DataAccessBase {
    public GoogleBigQueryAccess(ConnectionProperties properties)
    : base(properties) {
    }

    public override string ProviderName() {
      string name = "GoogleBigQuery";
      return name;
    }

    /// <summary>
    /// Base handling runs first, and ConfigureOptions then swaps in a new Options object, so its
    /// values are the ones left in place after every settings change.
    /// </summary>
    protected internal override void OnSettingsChanged(bool force) {
      base.OnSettingsChanged(force);
      ConfigureOptions();
    }

    public override string DataAccessClassName() {
      string name = "CDATAGoogleBigQueryDataAccess";
      return name;
    }

    /// <summary>
    /// Case-insensitive substring test, and null or empty names return false. Any name containing
    /// googlebigquery matches, including a fully qualified provider name.
    /// </summary>
    public static bool IsGoogleBigQueryName(string name) {
      bool matches = !KeywordValidator.IsNullOrEmpty(name) && (KeywordValidator.ContainsIgnoreCase(name, "googlebigquery") || KeywordValidator.ContainsIgnoreCase(name, "System.Data.CData.GoogleBigQuery"));
      return matches;
    }

    /// <summary>
    /// Builds a new options object instead of editing the current one, then turns on temp tables
    /// and merge support.
    /// </summary>
    private void ConfigureOptions() {
      Options = CreateConnectionOptions();

      Options.UseTempTables = true;
      Options.SupportsMerge = true;
    }

    /// <summary>
    /// Returns a new list on each call, holding the five names reported as reserved columns.
    /// </summary>
    public override IVisitor GetReservedColumns() {
      string[] names = new string[] { "_PARTITION", "_TABLE_", "_ROW_TIMESTAMP", "__ROOT__", "_COLIDENTIFIER" };
      ReservedColumnList columns = new ReservedColumnList();
      columns.AddNames(names);
      IVisitor result = columns;
      return result;
    }

    /// <summary>
    /// Works on a clone, so the caller's options are left untouched. Transactions are always off
    /// here, and a WriteMode of 0 is replaced by 2, while any other mode passes through unchanged.
    /// </summary>
    public override WriteResult ApplyWriteOptions(IBlockReader reader, Mid table, ColumnOptions options) {
      ColumnOptions writeOptions = options.Clone();
      writeOptions.UseTransactions = false;
      WriteResult result;
      bool hasWriteMode = !(writeOptions.WriteMode == 0);
      if (!hasWriteMode) {
        writeOptions.WriteMode = 2;
      }

      result = base.ApplyWriteOptions(reader, table, writeOptions);
      return result;
    }

    /// <summary>
    /// Derives the temp table's qualifier, alias and name from target through NormalizeName,
    /// optionally drops it, then creates it with the source's writable columns. A failed drop is
    /// only logged as a warning, so a table that does not exist yet does not stop creation. Any
    /// later failure, including missing names or columns, is rethrown as a provider exception that
    /// names the temp table.
    /// </summary>
    public override Mid CreateTempTable(Mid source, Mid target, bool dropExisting, ColumnOptions options) {
      string tableName = base.NormalizeName(target.GetTableName());
      Mid tempTable = Mid.ForQualified(base.NormalizeName(target.GetRawText()), base.NormalizeName(target.GetAliasName()), tableName).Build();
      ColumnInfo[] columns;
      ItemList<ColumnInfo> writableColumns;
      object[] args;
      if (dropExisting) {
        string tempName = tempTable.Render();
        string sql = KeywordValidator.Format("DROP TABLE IF EXISTS {0}", this.Quote(tempName));
        ExecuteCommand command = new ExecuteCommand(sql, (CommandParameters)null, CommandType.NonQuery);
        try {
          this.Execute(new CommandExecution(command, 1), (CommandSink)null, 0);
        } catch (System.Exception ex) {
          string message = "Unable to drop the temp table[{0}], error: {1}";
          args = new object[] { tempName, KeywordValidator.GetMessage(ex) };
          Log(ProviderBase.LevelWarning, message, args);
        }
      }

      try {
        // Both the source and the temp table need a non-empty table name, because the columns are
        // read from the source by name.
        bool hasNames = source != null && !KeywordValidator.IsNullOrEmpty(source.GetTableName()) && tempTable != null && !KeywordValidator.IsNullOrEmpty(tempTable.GetTableName());
        if (!hasNames) {
          throw new System.Exception("Lack of the original table name or temp table name.");
        }

        // Columns come from the source, not the target, so the temp table mirrors the source
        // layout.
        columns = GetColumns(source.GetRawText(), source.GetAliasName(), source.GetTableName(), null);
        bool hasColumns = columns != null && !(columns.Length < 1);
        if (!hasColumns) {
          throw new System.Exception("Lack of the column information.");
        }

        // Read-only columns are dropped and logged at debug level. For example, a source with A, B
        // (read-only) and C yields a temp table with only A and C.
        writableColumns = new ItemList<ColumnInfo>();
        for (int i = 0; i < columns.Length; i++) {
          ColumnInfo column = columns[i];
          if (!column.IsReadOnly()) {
            writableColumns.Add(column);
          } else {
            Log(ProviderBase.LevelDebug, "Discard the readOnly column: " + column.GetName());
          }
        }

        columns = writableColumns.ToTypedArray(typeof(ColumnInfo));
        TempTableWriter.Create(this, tempTable, columns, null, null, options);
      } catch (System.Exception ex) {
        string provider = ProviderName();
        string message = "Failed to create the temp table '{0}'. Error message: [{1}].";
        args = new object[] { tempTable == null ? "" : tempTable.Render(), KeywordValidator.GetMessage(ex) };
        throw ExceptionFactory.Create(provider, message, args);
      }

      return tempTable;
    }

    /// <summary>
    /// Runs two statements in this order: the MERGE closes the active target rows whose keys match
    /// staged rows, and the INSERT then appends every staged row. The insert must come second,
    /// otherwise the merge's ON clause could also match the rows just inserted.
    /// </summary>
    public override void SyncTempTable(Mid source, Mid target, ColumnOptions options) {
      string[] keyColumns = options.KeyColumns;
      string mergeSql = BuildMergeStatement(target, source, keyColumns);
      this.Execute(new CommandExecution(new ExecuteCommand(mergeSql, (CommandParameters)null, CommandType.NonQuery), 1), (CommandSink)null, 0);
      string insertSql = BuildInsertStatement(target, source);
      this.Execute(new CommandExecution(new ExecuteCommand(insertSql, (CommandParameters)null, CommandType.NonQuery), 1), (CommandSink)null, 0);
    }

    /// <summary>
    /// For keys Id and Region this produces MERGE INTO target AS D USING source AS S ON (D.Id=S.Id
    /// AND D.Region=S.Region AND D.[_cdatasync_active] = true) WHEN MATCHED THEN UPDATE SET
    /// D._cdatasync_active=false, D._cdatasync_end=S._cdatasync_start. Table names are qualified
    /// with DefaultCatalog, and the key and sync column names go through Quote.
    /// </summary>
    private string BuildMergeStatement(Mid target, Mid source, string[] keyColumns) {
      string targetName = this.QuoteTableName(ProviderBase.Qualify(target, DefaultCatalog));
      string sourceAlias = "S";
      string sourceName = this.QuoteTableName(ProviderBase.Qualify(source, DefaultCatalog));
      string targetAlias = "D";
      SqlStringBuilder sql = new SqlStringBuilder();
      sql.Append("MERGE INTO ").Append(targetName).Append(" AS ").Append(targetAlias).Append(" USING ").Append(sourceName).Append(" AS ").Append(sourceAlias);
      for (int i = 0; i < keyColumns.Length; i++) {
        if (i == 0) {
          sql.Append(" ON (");
        } else {
          sql.Append(" AND ");
        }

        sql.Append(targetAlias).Append(".").Append(this.Quote(keyColumns[i])).Append("=").Append(sourceAlias).Append(".").Append(this.Quote(keyColumns[i]));
      }

      // Only target rows still marked active are matched. Each one is closed by clearing the flag
      // and stamping its end with the staged row's start value.
      sql.Append(" AND ").Append(targetAlias).Append(".[_cdatasync_active] = true)").Append(" WHEN MATCHED THEN").Append(" UPDATE SET ").Append(targetAlias).Append(".").Append(this.Quote("_cdatasync_active")).Append("=false, ").Append(targetAlias).Append(".").Append(this.Quote("_cdatasync_end")).Append("=").Append(sourceAlias).Append(".").Append(this.Quote("_cdatasync_start"));
      return sql.ToString();
    }

    /// <summary>
    /// The column list is read from the target, and the same names are selected from the source, so
    /// the source must carry every target column by name. For target columns A and B the result is
    /// INSERT INTO target SELECT A, B FROM source.
    /// </summary>
    private string BuildInsertStatement(Mid target, Mid source) {
      ColumnInfo[] columns = GetColumns(target.GetRawText(), target.GetAliasName(), target.GetTableName(), null);
      SqlStringBuilder sql = new SqlStringBuilder();
      sql.Append("INSERT INTO ").Append(this.QuoteTableName(ProviderBase.Qualify(target, DefaultCatalog)));
      sql.Append(" SELECT ");
      for (int i = 0; i < columns.Length; i++) {
        if (i != 0) {
          sql.Append(", ");
        }

        sql.Append(this.Quote(columns[i].GetName()));
      }

      sql.Append(" FROM ").Append(this.QuoteTableName(ProviderBase.Qualify(source, DefaultCatalog)));
      return sql.ToString();
    }

    /// <summary>
    /// The temp name is t_temp_delete_ plus a suffix from GetTempTableSuffix, in the same qualifier
    /// as table. Any existing table of that name is dropped first, and the table is then created
    /// and filled from query through CreateTableAs.
    /// </summary>
    public override Mid CreateDeleteTable(Mid table, string query, ItemList<string> keyColumns) {
      string tempName = "t_temp_delete_" + GetTempTableSuffix(table.GetRawText(), table.GetAliasName(), table.GetTableName());
      Mid tempTable = Mid.ForQualified(table.GetRawText(), table.GetAliasName(), tempName).Build();
      DropTable(tempTable, true);
      CreateTableAs(tempTable, query, null, false);
      return tempTable;
    }

    /// <summary>
    /// Builds a MERGE whose ON clause joins D and S on every key with AND, so keys Id and Region
    /// give D.Id = S.Id AND D.Region = S.Region. Matched rows get markerColumn set to a true
    /// literal from FormatLiteral. Key names, markerColumn and sourceName are inserted as given;
    /// only the table name goes through QuoteTableName.
    /// </summary>
    public override string BuildUpsertStatement(Mid table, string markerColumn, string sourceName, ItemList<string> keyColumns) {
      SqlStringBuilder condition = new SqlStringBuilder();
      for (int i = 0; i < keyColumns.CountItems(); i++) {
        string key = keyColumns.GetItemAt(i);
        if (i > 0) {
          condition.Append(" AND ");
        }

        condition.Append("D.").Append(key).Append(" = S.").Append(key);
      }

      SqlStringBuilder sql = new SqlStringBuilder().Append("MERGE INTO ").Append(this.QuoteTableName(table)).Append(" AS D").Append(" USING ").Append(sourceName).Append(" AS S").Append(" ON ").Append(condition).Append(" WHEN MATCHED THEN").Append(" UPDATE SET ").Append(markerColumn).Append(" = ").Append(FormatLiteral((object)true, 3, 0));
      return sql.ToString();
    }

    /// <summary>
    /// Starts from a fixed list of fourteen types, then asks the connection for its DATATYPES
    /// schema. If that call throws, the fixed list is returned as it is.
    /// </summary>
    protected internal override ColumnTypeList GetColumnTypes() {
      ColumnTypeList types = new ColumnTypeList();
      types.Add(CreateTypeInfo("VARCHAR", System.Data.DbType.String, int.MaxValue, "VARCHAR({0})", "length", false, true, null, null));
      types.Add(CreateTypeInfo("CHAR", System.Data.DbType.StringFixedLength, int.MaxValue, "CHAR({0})", "length", false, true, null, null));
      types.Add(CreateTypeInfo("BIT", System.Data.DbType.Boolean, 1, "BIT", null, true, true, null, null));
      types.Add(CreateTypeInfo("BINARY", System.Data.DbType.Binary, int.MaxValue, "BINARY({0})", "length", false, true, null, null));
      types.Add(CreateTypeInfo("VARBINARY", System.Data.DbType.Binary, int.MaxValue, "VARBINARY({0})", "length", false, true, null, null));
      types.Add(CreateTypeInfo("BIGINT", System.Data.DbType.Int64, 19, "BIGINT", null, true, true, null, null));
      types.Add(CreateTypeInfo("INTEGER", System.Data.DbType.Int32, 10, "INTEGER", null, true, true, null, null));
      types.Add(CreateTypeInfo("SMALLINT", System.Data.DbType.Int16, 5, "SMALLINT", null, true, true, null, null));
      types.Add(CreateTypeInfo("FLOAT", System.Data.DbType.Single, 24, "FLOAT", null, true, true, null, null));
      types.Add(CreateTypeInfo("DOUBLE", System.Data.DbType.Double, 53, "DOUBLE", null, true, true, null, null));
      types.Add(CreateTypeInfo("DECIMAL", System.Data.DbType.Decimal, 38, "DECIMAL({0},{1})", "precision, scale", true, false, "38", "0"));
      types.Add(CreateTypeInfo("DATE", System.Data.DbType.Date, 3, "DATE", null, true, true, null, null));
      types.Add(CreateTypeInfo("TIME", System.Data.DbType.Time, 5, "TIME", null, true, true, null, null));
      types.Add(CreateTypeInfo("TIMESTAMP", System.Data.DbType.DateTime, 8, "TIMESTAMP", null, true, true, null, null));

      System.Data.DataTable dataTypes;
      try {
        dataTypes = Connection.GetSchema("DATATYPES");
      } catch (System.Exception) {
        return types;
      }

      // The first field of each schema row is read as a type name and upper-cased, so the UUID
      // check below matches whatever case the driver reports.
      ItemList<string> typeNames = new ItemList<string>();
      if (dataTypes != null) {
        for (int i = 0; i < dataTypes.Rows.Count; i++) {
          typeNames.Add(((string)dataTypes.Rows[i].ItemArray[0]).ToUpper());
        }
      }

      // UUID is added only when the schema lists it, and it is not marked as a best match.
      if (typeNames.Contains("UUID")) {
        types.Add(CreateTypeInfo("UUID", System.Data.DbType.Guid, 16, "UUID", null, false, false, null, null));
      }

      return types;
    }

    /// <summary>
    /// Copies its arguments into a new ColumnTypeInfo. LocalTypeName gets the same value as
    /// TypeName, and the DbType is stored as its integer value.
    /// </summary>
    private static ColumnTypeInfo CreateTypeInfo(string name, System.Data.DbType providerType, int columnSize, string createFormat, string createParameters, bool isFixedSize, bool isBestMatch, string defaultPrecision, string defaultScale) {
      ColumnTypeInfo info = new ColumnTypeInfo();
      info.TypeName = name;
      info.ProviderType = (int)providerType;
      info.ColumnSize = columnSize;
      info.CreateFormat = createFormat;
      info.CreateParameters = createParameters;
      info.LocalTypeName = name;
      info.IsFixedSize = isFixedSize;
      info.IsBestMatch = isBestMatch;
      info.DefaultPrecision = defaultPrecision;
      info.DefaultScale = defaultScale;
      return info;
    }

    /// <summary>
    /// Every type name is accepted.
    /// </summary>
    protected internal override bool SupportsDataType(string typeName) {
      bool supported = true;
      return supported;
    }
  }
}

/*
 * Adapts the generic connection base to a database reached through OLE DB. Metadata calls report
 * one fixed catalog holding one schema named by GetProviderName, and read tables, columns and
 * primary keys from the connection's schema collections. TransferRows strips the column alteration
 * flags and the rows backup mode from a copy of the options before delegating to the base. On the
 * merge path, CreateTempTableFrom creates an empty table shaped like the backup table, and
 * ExecuteMerge writes one table into another with a single UPDATE over a RIGHT JOIN. Value
 * handling remaps DateTime parameters, rejects dates before year 1753 and lists the DDL type names
 * offered.
 */
namespace QueryEngine {
  using System;
  using System.Data;
  using System.Data.Common;

  /// <summary>
  /// Microsoft Access specific database access provider.
  /// </summary>
  class AccessSchemaProvider : RealDbConnectionBase {

    
    /// <summary>
    /// Passes relyingDB straight to the base constructor; this class declares no fields of its own.
    /// </summary>
    public AccessSchemaProvider(AdapterOptions relyingDB) : base(relyingDB) { }

    /// <see cref="RealDbConnectionBase.GetConnectionOptions"/>
    public override QueryOptions GetConnectionOptions() {
      // Built on the first call and cached in parserOptions, so every later call returns that same
      // instance, including any changes made to it.
      if (parserOptions == null) {
        parserOptions = new QueryOptions();
        parserOptions.Keys = new string[] { "CREATE", "DROP", "INSERT"
                                          , "UPDATE", "DELETE", "MERGE"
                                          , "BULKINSERT", "BULKUPDATE", "BULKDELETE" };
        parserOptions.Aliases = new string[] { "data source" };
      }

      return parserOptions;
    }
    
    /// <see cref="RealDbConnectionBase.GetCatalogs"/>
    public override TypeNameKey[] GetCatalogs() {
      // An open connection is required before any metadata is answered.
      this.EnsureOpened();

      LogInfo("Invoking getCatalogs()", InfoLogLevel);

      LogInfo("Single Catalog:CData", InfoLogLevel);

      // Exactly one catalog, with the fixed name that GetCatalogName also reports; its second
      // argument is null.
      return new TypeNameKey[]{ new TypeNameKey("CData", null) };
    }

    /// <see cref="RealDbConnectionBase.GetSchemas(string)"/>
    public override NamedDescriptor[] GetSchemas(string dbName) {
      this.EnsureOpened();

      LogInfo(StringUtil.FormatMessage("Invoking getSchemas({0})", new string[] { dbName }), InfoLogLevel);

      // A null name, or the fixed catalog name in any letter case, passes. Any other catalog has
      // no schemas: GetSchemas("other") returns an empty array, while GetSchemas(null) returns one
      // entry.
      if(dbName != null && !StringUtil.EqualsIgnoreCase(dbName, "CData")) {
        return new NamedDescriptor[0];
      }
      
      LogInfo(StringUtil.FormatMessage("Single Schema. Catalog:{0}, Schema:{1}", new string[] { "CData", GetProviderName() }), InfoLogLevel);
      // The single schema is named by GetProviderName, the same value GetSchemaName reports for
      // table rows.
      return new NamedDescriptor[]{ new NamedDescriptor("CData", GetProviderName(), null) };
    }

    /// <see cref="RealDbConnectionBase.TransferRows"/>
    public override AlterResult TransferRows(DbConnection2 cacheLogger, QueryField config, AlterOptions mutConfigOptions) {
      // All edits below go to the Copy() result; mutConfigOptions itself is never modified here.
      AlterOptions adjustedMutConfigOptions = mutConfigOptions.Copy();
      
      // Per its warning, bit 32 is column type alteration. &= ~32 clears only that bit, e.g. Flags
      // 48 becomes 16 here and 0 after the next check.
      if(adjustedMutConfigOptions.HasFlag(32)) {
        adjustedMutConfigOptions.Flags &= ~32;
        WriteLog(WarningLogLevel, "[" + GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "The column type alteration is disabled.", null);
      }
      
      if(adjustedMutConfigOptions.HasFlag(16)) {
        adjustedMutConfigOptions.Flags &= ~16;
        WriteLog(WarningLogLevel, "[" + GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "The column size alteration is disabled.", null);
      }

      // Any non-zero backup mode is forced to 0 with a warning; the message ties that mode to
      // create, drop and rename table support.
      if(adjustedMutConfigOptions.RowsBackupMode != 0) {
        adjustedMutConfigOptions.RowsBackupMode = 0;
        WriteLog(WarningLogLevel, "[" + GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] "
            , "The 'ROWS BACKUP MANAGER' is disabled, because it requires create table, drop table and rename table capabilities.", new string[0]);
      }

      return base.TransferRows(cacheLogger, config, adjustedMutConfigOptions);
    }

    /// <see cref="RealDbConnectionBase.CreateTempTableFrom"/>
    public override QueryField CreateTempTableFrom(QueryField bkpTable, QueryField mainTable, bool existBkp, AlterOptions mutConfigOptions) {
      // The returned table takes mainTable's schema, table and column parts, each passed through
      // ChangeIdentifierCase. Its structure comes from bkpTable.
      QueryField fromTable = new QueryField(ChangeIdentifierCase(mainTable.GetSchemaName()), ChangeIdentifierCase(mainTable.GetTableName()), ChangeIdentifierCase(mainTable.GetColumnName()));
      string fromTableFullName = GetTableQualifiedName(fromTable);
      string tableFullName = GetTableQualifiedName(bkpTable);

      // When existBkp is set and GetTables finds anything under the new name, that table is
      // dropped first so SELECT INTO can create it again. A failed drop is only logged, and the
      // create still runs.
      if (existBkp) {
        CacheKey[] columns = GetTables(fromTable.GetSchemaName(), fromTable.GetTableName(), fromTable.GetColumnName(), null);
        if (columns.Length > 0) { //check if any columns has been added already
          try {
            var dropSql = StringUtil.FormatMessage("DROP TABLE {0}", new string[] { fromTableFullName });
            ExecuteAndRelease(new SessionContext(new SqlText(dropSql, null, CommandKind.RawSql), 1), null, 0);
          } catch (Exception e) {
            LogInfo(StringUtil.FormatMessage("Dropping '{0}' table is failed. {1}", new string[] { fromTableFullName, StringUtil.GetErrorMessage(e) }), InfoLogLevel);
          }
        }
      }

      // WHERE 1=0 copies no rows, so the new table gets bkpTable's columns and no data. For
      // example, name X from backup Y gives SELECT * INTO X FROM Y WHERE 1=0;.
      var createCacheSql = StringUtil.FormatMessage("SELECT * INTO {0} FROM {1} WHERE 1=0;", new string[] { fromTableFullName, tableFullName });
      ExecuteAndRelease(new SessionContext(new SqlText(createCacheSql, null, CommandKind.RawSql), 1), null, 0);

      return fromTable;
    }

    /// <see cref="RealDbConnectionBase.ExecuteMerge"/>
    public override void ExecuteMerge(QueryField sourceTable, QueryField targetTable, AlterOptions mutConfigOptions) {
      // tTable holds the case-adjusted parts used for the column lookup, while the UPDATE text
      // uses targetTable's qualified name as given.
      QueryField tTable = new QueryField(ChangeIdentifierCase(targetTable.GetSchemaName()), ChangeIdentifierCase(targetTable.GetTableName()), ChangeIdentifierCase(targetTable.GetColumnName()));
      string targetTableName = GetTableQualifiedName(targetTable);
      
      // The three name parts go to GetColumns in order as catalog, schema and table. GetColumns
      // sorts by ORDINAL_POSITION, so index i below follows the table's column order.
      ColumnMetadata[] tableDef = GetColumns(tTable.GetSchemaName(), tTable.GetTableName(), tTable.GetColumnName());
      TypedList<string> keys = new TypedList<string>();
      TypedList<int> pkColNum = new TypedList<int>();
      
      // keys gets every column name, and pkColNum the positions accepted by
      // SqlStatements.IsKeyColumn for these options. For example, columns ID, Name with ID a key
      // give keys [ID, Name] and positions [0].
      for(int i=0, size=tableDef.Length; i < size; i++) {
        ColumnMetadata column = tableDef[i];
        keys.Add(column.GetDisplayName());

        if(SqlStatements.IsKeyColumn(column, mutConfigOptions)) {
          pkColNum.Add(i);
        }
      }
      
      // Copies the key positions into a plain array for BuildMergeUpdateSql.
      int[] pkColIndexes = new int[pkColNum.CountItems()];
      for(int i=0; i < pkColIndexes.Length; i++) {
        pkColIndexes[i] = pkColNum.GetAt(i);
      }

      string updatePairwiseSql = BuildMergeUpdateSql(targetTableName, GetTableQualifiedName(sourceTable), keys, pkColIndexes);
      // The whole merge runs as one raw SQL statement, with no result passed back to the caller.
      ExecuteAndRelease(new SessionContext(new SqlText(updatePairwiseSql, null, CommandKind.RawSql), 1), null, 0);
    }

    /// <see cref="RealDbConnectionBase.GetColumns(string,string,string)"/>
    public override ColumnMetadata[] GetColumns(string catalogName, string schemaName, string tableName) {
      this.EnsureOpened();
      
      LogInfo(StringUtil.FormatMessage("Invoking getColumns({0}, {1}, {2})", new string[] { catalogName, schemaName, tableName }), InfoLogLevel);

      // Only tableName narrows the lookups: both the primary key query and the Columns collection
      // are called with null catalog and schema.
      TypedList<string> primaryKeys = GetKeyColumnSet(null, null, tableName);
      DataTable dt = this.Connection.GetSchema("Columns", new string[] { null, null, tableName });
      // Sorting the DefaultView and materialising it with ToTable hands ReadColumns the rows in
      // ordinal order, which ExecuteMerge relies on for key positions.
      dt.DefaultView.Sort = "ORDINAL_POSITION";
      dt = dt.DefaultView.ToTable();
      DataReaderWrapper dr = new DataReaderWrapper(dt);
      ColumnMetadata[] c = ReadColumns(dr, primaryKeys, catalogName, schemaName, tableName);
      
      return c;
    }

    /// <see cref="RealDbConnectionBase.GetKeyColumnSet(string,string,string)"/>
    internal override TypedList<string> GetKeyColumnSet(string cat, string sch, string tbl) {
      TypedList<string> names = new TypedList<string>();
      // Primary keys come from the OLE DB Primary_Keys schema rowset, so any other connection type
      // throws here instead of returning an empty list.
      if(this.Connection is System.Data.OleDb.OleDbConnection) {
        System.Data.OleDb.OleDbConnection conn = this.Connection as System.Data.OleDb.OleDbConnection;
        
        // The restriction values are catalog, schema and table, in that order; a null entry leaves
        // that part unrestricted.
        DataTable dt = conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Primary_Keys
                                              , new object[]{ cat, sch, tbl } );
        foreach(DataRow dr in dt.Rows) {
          // Adds one name per key column: a composite key adds several, and a table without a
          // primary key gives an empty list.
          names.Add(dr["COLUMN_NAME"] as string);
        }
      }
      else {
        throw ErrorMessages.CreateException("AccessDataAccess"
                  , "The Access only support the OleDbConnection.", new object[0]);
      }

      return names;
    }

    /// <see cref="RealDbConnectionBase.GetTablesByType(string,string,bool)"/>
    protected internal override CacheKey[] GetTablesByType(string catalogPattern, string schemaPattern, bool catalogs) {
      // The fourth restriction of the Tables collection is the table type, so catalogs true lists
      // TABLE entries and false lists VIEW entries. The two patterns are handed to ReadTables
      // afterwards.
      DataReaderWrapper dataTable = new DataReaderWrapper(Connection.GetSchema("Tables", new string[] { null, null, null, catalogs ? "TABLE" : "VIEW" }));
      CacheKey[] allCatalogs = ReadTables(dataTable, catalogPattern, schemaPattern, catalogs);
      return allCatalogs;
    }

    /// <see cref="RealDbConnectionBase.GetProviderName()"/>
    protected internal override string GetProviderName() {
      // This name doubles as the single schema name in GetSchemas and GetSchemaName.
      string schemaName = "Access";
      return schemaName;
    }

    /// <summary>
    /// Returns connection string.
    /// </summary>
    protected internal override string BuildConnectionString(SynchronizedTable<string, string> connProp) {
      TextBuilder connStrBldr = new TextBuilder();
      
      // Only Provider and Data Source are read from connProp, and both are required; other entries
      // are left out. For example, Provider p and Data Source d give Provider=p;Data Source=d;.
      string driver = connProp.GetItem("Provider");
      if(StringUtil.IsNullOrEmpty(driver)) {
        throw new SinkException("Access", "You must provide a Provider to connect access.");
      }
      connStrBldr.Append("Provider=").Append(driver).Append(";");
      
      string dbPath = connProp.GetItem("Data Source");
      if(StringUtil.IsNullOrEmpty(dbPath)) {
        throw new SinkException("Access", "You must provide a Data Source to connect access.");
      }
      connStrBldr.Append("Data Source=").Append(dbPath).Append(";");

      string connString = connStrBldr.ToString();
      return connString;
    }

    /// <see cref="RealDbConnectionBase.CreateDriver"/>
    protected internal override DataProviderBase CreateDriver(string domain, string uid, SynchronizedTable<string, string> auth) {
      // The dialect is configured from domain and the bracket quoting of CreateIdentifierCase; uid
      // and auth are not used.
      DataProviderBase aclSec = new SqlDialect(domain, CreateIdentifierCase());
      return aclSec;
    }

    /// <see cref="RealDbConnectionBase.CreateMetaDataFormat()"/>
    protected internal override DdlTypeRewriter CreateMetaDataFormat() {
      DdlTypeRewriter dbHandler = new DdlTypeRewriter(this, false, false);
      return dbHandler;
    }

    /// <summary>
    /// Returns a catalog name.
    /// </summary>
    protected internal override string GetCatalogName(DataReaderWrapper dt) {
      //Do not change this string.
      string catName = "CData";
      // dt is not read, and the value stays equal to the catalog returned by GetCatalogs and
      // accepted by GetSchemas.
      return catName;
    }

    /// <summary>
    /// Returns a schema name.
    /// </summary>
    protected internal override string GetSchemaName(DataReaderWrapper dt) {
      // Every table row reports the provider name as its schema, which matches GetSchemas.
      string schName = GetProviderName();
      return schName;
    }

    protected internal override string GetIdentityQuery(string rowIdName, string catalogName
                                         , string schemaName, string tableName) {
      // Catalog, schema and table are not used; for example, rowIdName RowId gives SELECT
      // @@Identity AS RowId.
      string sql = StringUtil.FormatMessage("SELECT @@Identity AS {0}", new string[] { rowIdName });
      return sql;
    }
    
    protected internal override DbType MapDbType(DbType t) {
      // Only DateTime is remapped, to Object; every other DbType passes through unchanged.
      switch(t) {
        case DbType.DateTime:
          return DbType.Object;
        default: 
          return t;
      }
    }

    protected internal override object ConvertValue(object value, int timeFormat, int flags) {
      // Null stays null and never reaches the base conversion.
      if(value == null) {
        return null;
      }
      
      // A DateTimeValue is converted by GetTimeSpanOrDate using storeGmtDateTime; only a
      // System.DateTime result is range-checked below.
      if(value is DateTimeValue) {
        value = RealDbConnectionBase.GetTimeSpanOrDate((DateTimeValue)value, this.storeGmtDateTime);
      }
      
      if(value is System.DateTime) {
        // Years before 1753 are rejected. With the ReplaceInvalidDates flag set the value becomes
        // null, otherwise an SQLException error is thrown. For example, year 1700 without the flag
        // throws, while year 1753 goes on to the base conversion.
        if(((System.DateTime)value).Year < 1753) {
          if((flags & RealDbConnectionBase.ReplaceInvalidDates) > 0) {
            return null;
          }
          else {
            throw ErrorFactory.Create("SQLException", "Value [{0}] does not fall within the expected range,", new object[]{ value.ToString() });
          }
        }
      }
      
      return base.ConvertValue(value, timeFormat, flags);
    }
    
    protected internal override void SetCommandTimeout(System.Data.Common.DbCommand stmt, int timeout) {
      // The timeout is applied exactly as given, with no conversion or limit here.
      stmt.CommandTimeout = timeout;
    }

    protected internal override ReplacementTemplate CreateIdentifierCase() {
      // Identifiers are wrapped in square brackets and parameters prefixed with @, e.g. Orders
      // becomes [Orders] and Id becomes @Id.
      ReplacementTemplate param = new ReplacementTemplate("[{0}]", "@{0}", false, true, false, false, false);
      return param;
    }

    protected internal override BulkOperationBase2 CreateLogger() {
      // The cast expects the base to return a BulkTransferOperation and throws
      // InvalidCastException otherwise. The logger comes back disabled.
      BulkTransferOperation logger = (BulkTransferOperation)base.CreateLogger();
      logger.SetEnabled(false);
      return logger;
    }

    protected internal override int GetTypeCode(string typeName) {
      // typeName holds a numeric OLE DB type code, as the error text casts it to OleDbType. If
      // ToInt yields 0, no case matches and the default branch throws.
      int type = StringUtil.ToInt(typeName, 0);
      
      //https://msdn.microsoft.com/en-us/library/office/ms714540(v=vs.85).aspx
      switch(type) {
      case 2: return 10;
      case 3: return 11;
      case 7: return 6;
      case 11: return 3;
      case 4: return 15;
      case 5: return 8;
      case 128: return 1;
      case 130: return 16;
      case 6: return 7;
      // Unlisted codes throw; the message shows the OleDbType member name when the code is a
      // defined member, and the number otherwise.
      default: throw CreateException("Does not support data type: "+((System.Data.OleDb.OleDbType)type)+".");
      }
    }

    protected internal override CellBatch CreateDataTypeTable() {
      // Returns a new list of thirteen entries on each call. LONG appears twice and DATETIME three
      // times, told apart only by Description (BIGINT/INTEGER, DATE/TIME/TIMESTAMP).
      CellBatch defaultTypeList = new CellBatch();

      //See https://support.office.com/en-us/article/Data-type-summary-da74ce27-21ef-4777-95ed-c12a81070bd2?ui=en-US&rs=en-US&ad=US
      defaultTypeList.Add(new ConnectionOptions() { Name = "VARCHAR", Length=16, Scale=255, DefaultValue="VARCHAR"
                                    , Caption=null, Description="VARCHAR", IsEnabled=true, IsVisible=true, Format=null, Category=null });
      defaultTypeList.Add(new ConnectionOptions() { Name = "LONGTEXT", Length=16, Scale=int.MaxValue, DefaultValue="LONGTEXT"
                                    , Caption=null, Description="VARCHAR", IsEnabled=true, IsVisible=true, Format=null, Category=null });
      defaultTypeList.Add(new ConnectionOptions() { Name = "BIT", Length=3, Scale=1, DefaultValue="BIT"
                                    , Caption=null, Description="BIT", IsEnabled=true, IsVisible=true, Format=null, Category=null });
      defaultTypeList.Add(new ConnectionOptions() { Name = "LONGBINARY", Length=1, Scale=int.MaxValue, DefaultValue="LONGBINARY"
                                    , Caption=null, Description="BINARY", IsEnabled=true, IsVisible=true, Format=null, Category=null });
      defaultTypeList.Add(new ConnectionOptions() { Name = "LONG", Length=12, Scale=19, DefaultValue="LONG"
                                    , Caption=null, Description="BIGINT", IsEnabled=true, IsVisible=true, Format=null, Category=null });
      defaultTypeList.Add(new ConnectionOptions() { Name = "LONG", Length=11, Scale=19, DefaultValue="LONG"
                                    , Caption=null, Description="INTEGER", IsEnabled=true, IsVisible=true, Format=null, Category=null });
      defaultTypeList.Add(new ConnectionOptions() { Name = "SHORT", Length=10, Scale=5, DefaultValue="SHORT"
                                    , Caption=null, Description="SMALLINT", IsEnabled=true, IsVisible=true, Format=null, Category=null });
      defaultTypeList.Add(new ConnectionOptions() { Name = "SINGLE", Length=15, Scale=24, DefaultValue="SINGLE"
                                    , Caption=null, Description="FLOAT", IsEnabled=true, IsVisible=true, Format=null, Category=null });
      defaultTypeList.Add(new ConnectionOptions() { Name = "DOUBLE", Length=8, Scale=53, DefaultValue="DOUBLE"
                                    , Caption=null, Description="DOUBLE", IsEnabled=true, IsVisible=true, Format=null, Category=null });
      defaultTypeList.Add(new ConnectionOptions() { Name = "CURRENCY", Length=7, Scale=53, DefaultValue="CURRENCY"
                                    , Caption=null, Description="DECIMAL", IsEnabled=true, IsVisible=true, Format=null, Category=null });
      defaultTypeList.Add(new ConnectionOptions() { Name = "DATETIME", Length=5, Scale=8, DefaultValue="DATETIME"
                                    , Caption=null, Description="DATE", IsEnabled=true, IsVisible=true, Format=null, Category=null });
      defaultTypeList.Add(new ConnectionOptions() { Name = "DATETIME", Length=17, Scale=8, DefaultValue="DATETIME"
                                    , Caption=null, Description="TIME", IsEnabled=true, IsVisible=true, Format=null, Category=null });
      defaultTypeList.Add(new ConnectionOptions() { Name = "DATETIME", Length=6, Scale=8, DefaultValue="DATETIME"
                                    , Caption=null, Description="TIMESTAMP", IsEnabled=true, IsVisible=true, Format=null, Category=null });

      return defaultTypeList;
    }
    
    /// <summary>
    /// Modify the data source to handle merge query of Access.
    /// </summary>
    /// <param name="tn">Table name.</param>
    /// <param name="tcn">Temp table name.</param>
    /// <param name="keys">Target table keys.</param>
    /// <param name="pks">Primary key column indexes of the target table.</param>
    /// <returns></returns>
    private string BuildMergeUpdateSql(string tn, string tcn, TypedList<string> keys, int[] pks) {
      // columnEqAB gathers the join condition from key columns only, joined by AND; columnBJoin
      // gathers one assignment per column, joined by commas.
      TextBuilder columnEqAB = new TextBuilder();
      TextBuilder columnBJoin = new TextBuilder();

      for(int i=0, size=keys.CountItems(); i < size; i++) {
        string key = keys.GetAt(i);

        // The inner scan checks whether position i is listed in pks; a position listed twice adds
        // its condition twice.
        for(int j=0; j < pks.Length; j++) {
          if(pks[j] == i) {
            if(columnEqAB.GetLength() > 0) {
              columnEqAB.Append(" AND ");
            }
            columnEqAB.Append("A.").Append(QuoteIdentifier(key)).Append("=B.").Append(QuoteIdentifier(key));
          }
        }

        if(columnBJoin.GetLength() > 0) {
          columnBJoin.Append(",");
        }
        columnBJoin.Append("A.").Append(QuoteIdentifier(key)).Append("=B.").Append(QuoteIdentifier(key));
      }

      // For keys ID, Name and pks [0], this yields UPDATE tn AS A RIGHT JOIN tcn AS B ON
      // (A.ID=B.ID) SET A.ID=B.ID,A.Name=B.Name, with each name run through QuoteIdentifier. An
      // empty pks gives ON (), and empty keys drop the SET clause.
      string sql = "UPDATE " + tn + " AS A RIGHT JOIN " + tcn + " AS B ON (" + columnEqAB + ")" //A,B mean the target, the temp table, respectively.
                 + (columnBJoin.GetLength() > 0 ? " SET " + columnBJoin : "");
      return sql;
    }
    
    /// <summary>
    /// Returns true if connection string includes "sqlite" or "System.Data.OleDb" string; 
    /// otherwise false.
    /// </summary>
    public static bool IsSystemDataTypeTable(string connStr) {
      // Null or empty input returns false. Both substrings match in any letter case, e.g. Data
      // Source=x.sqlite returns true.
      return !StringUtil.IsNullOrEmpty(connStr)
                     && (StringUtil.ContainsIgnoreCase(connStr, "sqlite")
                          || StringUtil.ContainsIgnoreCase(connStr, "System.Data.OleDb"));
    }
  }
}

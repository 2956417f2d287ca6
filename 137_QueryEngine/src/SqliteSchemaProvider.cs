namespace QueryEngine
{
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Data.OleDb;
  using System.Threading;

  internal class SqliteSchemaProvider : DatabaseMetaDataBase
  {
    public SqliteSchemaProvider(IResultSource source): base(source) {
    }
    private string parameterPrefix = null;

    public override void AddRow(DataTable table, object[] values){
      table.Rows.Add(values);
    }

    /// <summary>
    /// Builds the ConnectionContext on the first call and keeps it in drb, so every later call
    /// returns that same instance with the values set here.
    /// </summary>
    public override ConnectionContext GetDataSourceInformation() {
      if (drb == null) {
        drb = new ConnectionContext();
        drb.u = false;
        drb.p = new string[]{"data source"};
        drb.H = true;
        drb.N = true;
      }
      return drb;
    }
       
    public override DataTypeEntry[] GetCatalogs() {
      H();
      W("Invoking getCatalogs()", DatabaseMetaDataBase.dqw);
      W("Single Catalog:EvdeFen", DatabaseMetaDataBase.dqw);
      return new DataTypeEntry[]{new DataTypeEntry("EvdeFen", null)};
    }
       
    public override DbCommand CreateReplaceCommand(TableInfo source, IColumnInfo[] columns, int[] columnMap, out DataTable parameterTable) {
      ReplParamTemplate dialect = drx;
      SqlBuilder columnList = new SqlBuilder();
      SqlBuilder valueList = new SqlBuilder();

      for (int i = 0; i < columnMap.Length; i++) {
        if (columnMap[i] == -1) {
          continue;
        }
        IColumnInfo column = columnMap == null ? null : columns[columnMap[i]];
    
        // Only columnList's length is checked because both builders grow together, so neither gets
        // a leading comma.
        if (columnList.C() > 0) {
          columnList.Py(",");
          valueList.Py(",");
        }
      
        columnList.Py(dialect.H(column.mf()));
        valueList.Py(new BoolConstant("@p" + (i+1)).B(dialect));
      } 

      // bX formats the target table name, and GetColumns uses it the same way for its "Columns"
      // restriction.
      string tableName = bX(source);
     
      string sql = "REPLACE INTO " + tableName + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";
   
      // Placeholders in the SQL text use drx, while ParameterName uses oG(). Both loops must skip
      // the same entries and use the same i+1, or the text and the parameters stop matching.
      ReplParamTemplate parameterDialect = oG();
      
      DbCommand command = M().CreateCommand();
      command.CommandText = sql;
      // None means no output parameters or returned row are copied back into the source row after
      // execution.
      command.UpdatedRowSource = UpdateRowSource.None;
                  
      parameterTable = new DataTable();

      for (int i = 0; i < columnMap.Length; i++) {
        if (columnMap[i] == -1) {
          continue;
        }

        IColumnInfo column = columns[columnMap[i]];
        DbParameter parameter = command.CreateParameter();
        parameter.SourceColumn = column.mf();
        // mm()'s result is cast straight to DbType, so it must hold a DbType value.
        parameter.DbType = (DbType) column.mm();
        parameter.ParameterName = new BoolConstant("@p" + (i+1)).B(parameterDialect); 
        command.Parameters.Add(parameter);

        parameterTable.Columns.Add(new DataColumn(column.mf(), typeof(object)));
      }

      return command;
    }

    public override IIndexInfo[] GetSchemas(string catalog) {
      H();
      W(StringUtil.wn("Invoking getSchemas({0})", new string[]{catalog}), DatabaseMetaDataBase.dqw);
      // A null catalog matches the single catalog. Any other name that is not "EvdeFen" returns
      // an empty result.
      if (catalog != null && !StringUtil.Ay(catalog, "EvdeFen")) {
        return new IIndexInfo[0];
      }
      W(StringUtil.wn("Single Schema. Catalog:{0}, Schema:{1}", new string[]{"EvdeFen", GetProviderName()}), DatabaseMetaDataBase.dqw);
      // The schema name is GetProviderName(), which is "SQLite", the same value GetSchemaName
      // returns.
      return new IIndexInfo[]{new IIndexInfo("EvdeFen", GetProviderName(), null)};
    }

    protected internal override ITableEntry[] GetTables(string catalog, string schema, bool tables) {
      H();
      W(StringUtil.wn("Invoking getTables({0}, {1})", new string[]{catalog, schema}), DatabaseMetaDataBase.dqw);
 
      // The schema collection is "Tables" or "Views" depending on the flag, with a one-element
      // restriction array whose entry is null. The catalog and schema filters are applied
      // afterwards by C.
      ResultRowReader rows = new ResultRowReader(drz.GetSchema((tables? "Tables" : "Views"), new string[1]));
      return C(rows, catalog, schema, tables); 
    }

    public override IColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
      H();
      W(StringUtil.wn("Invoking getColumns({0}, {1}, {2})", new string[]{catalog, schema, table}), DatabaseMetaDataBase.dqw);

      ResultRowReader rows = new ResultRowReader(drz.GetSchema("Columns", new string[]{bX(new TableInfo(table))}));
      // A new empty ItemList is passed on every call, so nothing carries over between lookups.
      return ReadColumnsFromResultSet(rows, new ItemList<string>(), catalog, schema, table); 
    }
     
    public override ColumnRef[] GetPrimaryKeys2(string catalog, string schema, string table) {
      H();
      W(StringUtil.wn("Invoking GetPrimaryKeys({0}, {1}, {2})", new string[]{catalog, schema, table}), DatabaseMetaDataBase.dqw);

      return this.Wh(table); 
    }
 
    public override IForeignKeyInfo[] GetForeignKeys2(string catalog, string schema, string table, int keyType) {
      H();
      W(StringUtil.wn("Invoking GetForeignKeys({0}, {1}, {2})", new string[]{catalog, schema, table}), DatabaseMetaDataBase.dqw);

      return k(table, keyType);
    }
    
    public override IProcedureInfo[] GetProcedures(string catalog, string schema, string procedure){
      H();
      W(StringUtil.wn("Invoking getProcedures({0}, {1})", new string[]{catalog, schema}), DatabaseMetaDataBase.dqw);
      // Procedures and their parameters are never reported, whatever names are passed.
      return new IProcedureInfo[0];
    }

    public override IProcedureParameter[] GetProcedureParameters(string catalog, string schema, string procedure){
      H();
      W(StringUtil.wn("Invoking getProcedureParameters({0}, {1}, {2})", new string[]{catalog, schema, procedure}), DatabaseMetaDataBase.dqw);
      return new IProcedureParameter[0];
    }

    /// <summary>
    /// When A(1) holds on the options from U(), bits 32 and 16 are cleared from T. Each cleared bit
    /// logs its own message saying type or size alteration is disabled. Only then does the base
    /// alteration run with the adjusted options.
    /// </summary>
    public override TableAlterResult AlterColumn(DataReader reader, TableInfo table, SyncOptions options) {
      SyncOptions effectiveOptions = options.U();      
      if (effectiveOptions.A(1)) {
         if (effectiveOptions.M(32)) {
          effectiveOptions.T &= ~32;
          A(DatabaseMetaDataBase.dqv, "", "The column data type alteration is disabled.", (string[])null);
        }
        if (effectiveOptions.M(16)) {
          effectiveOptions.T &= ~16;        
          A(DatabaseMetaDataBase.dqv, "", "The column size alteration is disabled.", (string[])null);
        }
      }

      return base.AlterColumn(reader, table, effectiveOptions);
    }

    protected internal override void ApplyConnectionPragmas(bool open) {
      base.ApplyConnectionPragmas(open);
      O(new DbRequest(new CommandParameter("PRAGMA journal_mode = OFF;", (DbObject) null, (OperationType) 31), 1), new ExecutionContext(), 0);
      O(new DbRequest(new CommandParameter("PRAGMA synchronous = OFF;", (DbObject) null, (OperationType) 31), 1), new ExecutionContext(), 0);
      O(new DbRequest(new CommandParameter("PRAGMA auto_vacuum = 1;", (DbObject) null, (OperationType) 31), 1), new ExecutionContext(), 0);
      O(new DbRequest(new CommandParameter("PRAGMA count_changes = 0;", (DbObject) null, (OperationType) 31), 1), new ExecutionContext(), 0);
    }

    public override string GetProviderName() {
      return "SQLite";
    }

    protected internal override ConnectionProvider GetConnectionType(string dataStore, string connectionName, SyncHashtable<string, string> properties) {
      // The connection type is looked up by the client class's full name as a string.
      return ConnectionProvider.I("Community.CsharpSqlite.SQLiteClient.SqliteConnection");
    }

    protected internal override SchemaRenamingRewriter CreateExpressionTranslator() {
      return new DialectTranslator(this, false, false);
    }
    
    /// <summary>
    /// The catalog name is fixed and ignores the rows.
    /// </summary>
    protected internal override string GetCatalogName(ResultRowReader rows) {
      return "EvdeFen";
    }
    
    protected internal override string GetSchemaName(ResultRowReader rows) {
      return GetProviderName();
    }

    /// <summary>
    /// A non-null but empty "database" value does not fall back to "datasource"; it throws. Only
    /// the path goes into the result, so "a.db" gives "Data Source=a.db" and all other properties
    /// are dropped.
    /// </summary>
    protected internal override string BuildConnectionString(SyncHashtable<string, string> properties) {
      string database = properties.Get("database");
      if (database == null) {
        database = properties.Get("datasource");
      }
      if (database == null || database.Length == 0) {
        throw new CdcException("SQLite", "You must provide a value for the database to connect to.");
      }
      ConnectionStringBuilder databaseFile = new ConnectionStringBuilder(database);
      // The connection string is built only when databaseFile.M() returns true; otherwise a
      // not-found error naming the path is thrown.
      if (!databaseFile.M()) {
        throw new CdcException("SQLite", "The specified database could not be found: " + database + ".");
      }
      SqlBuilder builder = new SqlBuilder();
      builder.Py("Data Source=").Py(database);
      return builder.ToString();
    }

    protected internal ColumnInfoArray ReadColumnsFromResultSetPlaceholder() { return null; }
  }
}

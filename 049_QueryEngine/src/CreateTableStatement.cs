/*
 * Executes CREATE TABLE by one of two paths. The provider's cursor path is the default. When
 * GenerateSchemaFiles is OnCreate and _ignore_generateschemafiles is not set, it instead runs a
 * CreateUserTable.rsb script that takes the table and column definitions as inputs.
 * ValidateOperation must run before ExecuteQuery, because it sets the createQuery flag that picks
 * the path. After either path the cache can be reset on request.
 */
using System;

namespace QueryEngine {

    internal sealed class CreateTableStatement : StatementBase
    {
    private DataSourceSession session;

    protected internal override DbConnection2 ExecuteQuery() {
      SessionContext context = new SessionContext(m_cur, commandOptions, null, null);
      DbConnection2 result;
      if (createQuery) {
        result = GenerateCreateUserTableQuery();
      }
      else {
        BaseProvider provider = GetProvider();
        CurrentHandle = CreateCursorQuery(provider, context);
        result = GetProvider().ExecuteReader(CurrentHandle, parameters, behavior);
      }

      // The reset is opt-in through ResetCacheOnDdl, which defaults to false. An exception from it
      // is logged at level 3, and the result already obtained is still returned.
      bool resetCache = connection.GetBool(SettingKey.ResetCacheOnDdl, false);
      if (resetCache) {
        try {
          ResetCache();
        } catch(Exception e) { connection.Log("Resetting cache in CREATE TABLE statement is failed. Error: " + StringUtil.GetExceptionMessage(e), 3, "META", "Cache "); }
      }
      return result;
    }

    protected internal override void ValidateOperation() {
      base.ValidateOperation();
      if (isDisallowed && !connection.HasCapability(CacheOperationFlags.DdlFlag)) {
        throw ErrorFactory.Create("CreateTableStatement", "The provider does not allow the \"{0}\" operation.",
          new object[] { "CREATE" });
      }
      string generateSchemaFilesOnCreate = connection.GetString("GenerateSchemaFiles");
      bool generateSchemaFilesIgnored = connection.GetBool("_ignore_generateschemafiles", false);
      // Both conditions must hold: an EqualsText match of OnCreate, and the ignore setting off
      // (default false).
      createQuery = StringUtil.EqualsText("OnCreate", generateSchemaFilesOnCreate) && !generateSchemaFilesIgnored;

      // Generating through the script also needs the CREATE SCHEMA capability, on top of the DDL
      // check above, when the operation is disallowed.
      if (createQuery) {
        if (isDisallowed && !connection.HasCapability(CacheOperationFlags.CreateSchemaFlag)) {
          throw ErrorFactory.Create("CreateTableStatement", "The provider does not allow the \"{0}\" operation.",
            new object[] { "CREATE SCHEMA" });
        }
      }
    }

    /// <summary>
    /// Fills one record with the name parts and per-column arrays, then applies the script to it.
    /// If the script file cannot be resolved, nothing runs. Either way an empty result set (limit
    /// 0) is returned.
    /// </summary>
    private DbConnection2 GenerateCreateUserTableQuery() {
      CreateTableStatement2 definition = m_cur.GetCreateTableStatement();
      ColumnList<ColumnDefinition2> cDef = definition.GetColumnDefinitions();
      DataSourceSession dataSession = GetDataSourceSession();
      SourceLocation stmt = dataSession.ResolveFile("CreateUserTable.rsb");
      if (stmt != null) {
        ItemCollection items = new ItemCollection();
        RequestContext2 handle = dataSession.Execute(null, items);
        ResponseMessage it = ((RecordItem)handle.GetTarget()).GetRecord();

        QueryField tableName = definition.GetPrimaryField();
        it.SetValue("CreateNotExist", "" + definition.IsIfNotExists());
        // The name parts shift here. The parsed schema part feeds CatalogName and the table part
        // feeds SchemaName, each falling back to the connection default when empty. The column
        // part becomes TableName.
        if (StringUtil.IsNullOrEmpty(tableName.GetSchemaName()))
          it.SetValue("CatalogName", connection.GetDefaultCatalog());
        else
          it.SetValue("CatalogName", tableName.GetSchemaName());
        if (StringUtil.IsNullOrEmpty(tableName.GetTableName()))
          it.SetValue("SchemaName", connection.GetDefaultSchema());
        else
          it.SetValue("SchemaName", tableName.GetTableName());
        it.SetValue("TableName", tableName.GetColumnName());
        // Every attribute of column i is written at index i, so all the arrays line up by
        // position. A null Scale is sent as empty text.
        for (int i = 0; i < cDef.GetCount(); ++i) {
          ColumnDefinition2 colDef = cDef.GetAt(i);
          it.SetIndexedValue("ColumnNames#", colDef.Name, i);
          it.SetIndexedValue("ColumnDataTypes#", colDef.DataType, i);
          it.SetIndexedValue("ColumnSizes#", colDef.Size, i);
          it.SetIndexedValue("ColumnScales#", colDef.Scale != null ? colDef.Scale : "", i);
          it.SetIndexedValue("ColumnIsKeys#", "" + colDef.IsKey, i);
          it.SetIndexedValue("ColumnIsNulls#", "" + colDef.IsNullable, i);
          it.SetIndexedValue("ColumnDefaults#", colDef.Default, i);
          it.SetIndexedValue("ColumnAutoIncrements#", colDef.AutoIncrement, i);
        }
        it.SetValue("location", connection.GetDefaultPersistLocation());
        dataSession.ApplySource(handle, stmt);
        TypedList<ColumnSpec2> rlist = items.TakeItems();
        // The first output row's AffectedTables is parsed with a default of 0. UnloseCache is
        // called for the table's three name parts only when it is above 0.
        int ntable = 0;
        if (rlist.CountItems() > 0)
          ntable = StringUtil.ToInt(rlist.GetAt(0).GetString("AffectedTables"), 0);
        if (ntable > 0)
          connection.UnloseCache(tableName.GetSchemaName(), tableName.GetTableName(), tableName.GetColumnName());
      }

      DbConnection2 result = new ResultSetBuilder(connection, null).ApplyLimit(0).GetResultSet();
      return result;
    }
    private DataSourceSession GetDataSourceSession() {
      // Creates the session on first use and reuses it on later calls.
      if (session == null) {
        session = new DataSourceSession(defn, GetProvider());
      }
      return session;
    }

    /// <summary>
    /// Set by ValidateOperation; false until that runs.
    /// </summary>
    bool createQuery = false;
  }
}

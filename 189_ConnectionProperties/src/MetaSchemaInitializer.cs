/*
 * Answers meta queries against a connection's catalog in one of two ways, and bzt.k().l() picks
 * the way. If it is true, the rewritten query goes to a MetaStatementExecutor. Otherwise seven
 * asys_* metadata tables are built in a session and the query runs against them. Initialize checks
 * the statement and rewrites it through an IPathFormatter; Execute reads that rewritten text, so
 * Initialize must run first. On the table path, the tables are filled once from the connection's
 * tables, views, procedures and imported foreign keys, and every row goes in through a
 * parameterised INSERT whose @pN placeholders follow the order of the static column arrays.
 * MetaQueryRewriter is a base for formatters that replace any of a fixed list of SELECT statements
 * with text that a subclass supplies.
 */
using System;

namespace ConnectionProperties
{
  class MetaSchemaInitializer : EvdeFenStatement {
    /// <summary>
    /// Created on first use by QuoteIdentifier and then shared by every instance, because the field
    /// is static.
    /// </summary>
    private static SqlStatementWriter identifierWriter;
    /// <summary>
    /// The tables table and the table-columns table are the only two whose presence MetaTablesExist
    /// checks before any population is skipped.
    /// </summary>
    private static string tablesTable;
    private static string tableColumnsTable;
    private static string constraintsTable;
    private static string constraintColumnsTable;
    private static string proceduresTable;
    private static string procedureParametersTable;
    private static string foreignKeysTable;
    /// <summary>
    /// Holds all seven table names; when filling or querying fails, ExecuteWithMetaTables tries to
    /// drop each name in this order.
    /// </summary>
    protected internal static string[] TableNames;
    private static ColumnDefinition[] constraintColumnsColumns;
    private static ColumnDefinition[] constraintsColumns;
    private static ColumnDefinition[] procedureParametersColumns;
    private static ColumnDefinition[] proceduresColumns;
    private static ColumnDefinition[] tableColumnsColumns;
    private static ColumnDefinition[] tablesColumns;
    private static ColumnDefinition[] foreignKeysColumns;

    /// <summary>
    /// Built on the first Initialize only; a later Initialize reuses the same formatter.
    /// </summary>
    private IPathFormatter formatter = null;
    /// <summary>
    /// Stays null until Initialize runs, and both execution paths read it.
    /// </summary>
    private string metaQuery = null;

    protected internal override void Initialize() {
      base.Initialize();
      
      // The raw statement text is parsed, and l() returning null is treated as a statement that is
      // not a valid meta query.
      string query = bzx.gl().j();
      ResultMetadata statement = ResultMetadata.k(query);
      if (statement.l() == null) {
        // The error message repeats the unrewritten query text.
        throw Resources2.X("MetaQueryStatement", "The '{0}' is invalid meta query.", bzx.gl().j());
      }
      
      // The same bzt.k().l() test also picks the branch in Execute, so the formatter's rewriting
      // always matches the execution path that will run the query.
      if (formatter == null) {
        if (bzt.k().l()) {
          formatter = new DefaultMetaQuery(bzt);
        } else {
          formatter = new AlternateMetaQuery(bzt);
        }
      }
      metaQuery = formatter.Format(query);
    }
    
    /// <summary>
    /// Returns whatever the chosen path returns; neither branch catches its exceptions here.
    /// </summary>
    protected internal override QueryResult Execute() {
      QueryResult ret;
      if (bzt.k().l()) {
        ret = ExecuteWithExecutor();
      } else {
        ret = ExecuteWithMetaTables();
      }
      return ret;
    }
    
    private QueryResult ExecuteWithMetaTables() {
      // The session can be null, and then the try block does nothing and the method falls through
      // to the empty result at the end.
      IDbSession session = bzt.GetTransport().m().G();
      try {
        if (session != null) {
          // Must come before the query runs, so that the asys_* tables it reads exist and are
          // filled.
          PopulateMetaTables(session);
          // The prepared handle is stored in bzv, and MU(true) is set on it before the rows are
          // fetched with bzs.
          bzv = session.AdvanceToken(new CommandRequest(new ResultMetadata(metaQuery, null, ColumnKind.Query), 1, null));
          bzv.MU(true);
          return session.GetTokenRange(bzv, bzs, 0);
        }
      } catch (Exception ex) {
        // Each drop runs in its own try with its exceptions swallowed, so a table that was never
        // created does not stop the others from being dropped. The original exception is then
        // rethrown through xz.F.
        for (int i = 0; i < TableNames.Length; i++) {
          CommandHandle handle = null;
          QueryResult result = null;
          try {
            handle = session.AdvanceToken(new CommandRequest(new ResultMetadata("DROP TABLE " + QuoteIdentifier(FilterBuilder.F(TableNames[i]).G()), null, ColumnKind.DropTable), 1));
            result = session.GetTokenRange(handle, null, 0);
          } catch (Exception) {
          } finally {
            if (result != null) {
              result.qE();
            }
            if (handle != null) {
              handle.sL();
            }
          }
        }
        session.PeekToken();
        throw xz.F(ex);
      }
      
      // With no session, the result is an empty set with zero columns, made by QueryPlanner.
      return new QueryPlanner(bzt, null).u(new ColumnInfo[0], new StringList2<ColumnTypeMappings>()).V();
    }
    
    /// <summary>
    /// Parses the rewritten query again and runs it through a MetaStatementExecutor bound to the
    /// same connection, without any session tables.
    /// </summary>
    private QueryResult ExecuteWithExecutor() {
      ResultMetadata statement = ResultMetadata.k(metaQuery);
      MetaStatementExecutor executor = new MetaStatementExecutor();
      executor.l(bzt);
      executor.bzx = statement;
      executor.b = 1;
      return executor.fK(bzs);
    }
    
    private void PopulateMetaTables(IDbSession session) {
      // The tables are created and filled only when the check fails. If both checked tables
      // already exist, the rows from an earlier run are used as they are. If only one exists,
      // CreateMetaTables drops and recreates all seven.
      if (MetaTablesExist(session) == false) {
        CreateMetaTables(session);

        PseudoColumnSet pseudoColumns = bzt.GetPseudoColumns();
        
        // Catalog and schema inclusion come from connection options, and both default to true when
        // the option is not set.
        ConnectionOptions tableOptions = new ConnectionOptions();
        tableOptions.O = false;
        tableOptions.I = bzt.GetBoolOptionOrDefault(ConfigOption.IncludeCatalogs, true);
        tableOptions.t = bzt.GetBoolOptionOrDefault(ConfigOption.IncludeSchemas, true);
        // All three filter arguments are null.
        TableInfo[] tables = bzt.GetTables(null, null, null, tableOptions);

        for (int i = 0; i < tables.Length; i++) {
          string tableName = tables[i].j();
          string catalog = tables[i].y();
          string schema = tables[i].r();
          string tableType = tables[i].k();
          
          // The same column options are built again for every table: w and m are true, T is false,
          // and f comes from the ShowAPICallColumn setting, which defaults to false.
          QueryOptions columnOptions = new QueryOptions();
          columnOptions.w = true;
          columnOptions.T = false;
          columnOptions.m = true;
          columnOptions.f = bzt.JZ("ShowAPICallColumn", false);
          // The raw column list is wrapped and passed through Q together with the connection's
          // pseudo-columns, before any row is written.
          ColumnMetadataSet columns = new ColumnMetadataSet(bzt.GetTableColumns(catalog, schema, tableName, columnOptions)).Q(tableName, false, pseudoColumns);
          
          AddTable(session, catalog, schema, tableName, tableType, columns);
        }
        
        // Views go through the same steps as tables and land in the same tables table, told apart
        // only by the type string that k() returns.
        ConnectionOptions viewOptions = new ConnectionOptions();
        viewOptions.O = false;
        viewOptions.I = bzt.GetBoolOptionOrDefault(ConfigOption.IncludeCatalogs, true);
        viewOptions.t = bzt.GetBoolOptionOrDefault(ConfigOption.IncludeSchemas, true);
        TableInfo[] views = bzt.GetViews(null, null, null, viewOptions);
        
        for (int i = 0; i < views.Length; i++) {
          string viewName = views[i].j();
          string catalog = views[i].y();
          string schema = views[i].r();
          string tableType = views[i].k();
          
          QueryOptions columnOptions = new QueryOptions();
          columnOptions.w = true;
          columnOptions.T = false;
          columnOptions.m = true;
          columnOptions.f = bzt.JZ("ShowAPICallColumn", false);
          ColumnMetadataSet columns = new ColumnMetadataSet(bzt.GetTableColumns(catalog, schema, viewName, columnOptions)).Q(viewName, false, pseudoColumns);
          
          AddTable(session, catalog, schema, viewName, tableType, columns);
        }
        
        // Every procedure found here is recorded with the fixed type "PROCEDURE".
        RowReader procedures = bzt.y(null, null, null);
        for (int i = 0; i < procedures.w(); i++) {
          string procedureName = procedures.p(i);
          string catalog = procedures.k(i);
          string schema = procedures.j(i);
          ProcedureParameterSet parameters = bzt.p(catalog, schema, procedureName);
          CreateProcedure(session, catalog, schema, procedureName, parameters);
        }
        
        // Runs last, after all table and column rows have been written.
        AddForeignKeys(session);
      }
    }
    
    private bool MetaTablesExist(IDbSession session) {
      // The second check runs only if the first one succeeds, because && stops at the first false
      // result.
      return UPm.u(session, FilterBuilder.F(tablesTable).G()) && UPm.u(session, FilterBuilder.F(tableColumnsTable).G());
    }
    
    /// <summary>
    /// Creates the tables in a fixed order; each CreateTable first drops any table already there
    /// with that name.
    /// </summary>
    private void CreateMetaTables(IDbSession session) {
      CreateTable(session, ToIdentifier(tablesTable), tablesColumns);
      CreateTable(session, ToIdentifier(tableColumnsTable), tableColumnsColumns);
      CreateTable(session, ToIdentifier(proceduresTable), proceduresColumns);
      CreateTable(session, ToIdentifier(procedureParametersTable), procedureParametersColumns);
      CreateTable(session, ToIdentifier(constraintsTable), constraintsColumns);
      CreateTable(session, ToIdentifier(constraintColumnsTable), constraintColumnsColumns);
      CreateTable(session, ToIdentifier(foreignKeysTable), foreignKeysColumns);
    }
    
    private void CreateTable(IDbSession session, FilterBuilder table, ColumnDefinition[] columns) {
      // Dropping first means a leftover table with an older layout cannot make the CREATE fail.
      if (UPm.u(session, table)) {
        ExecuteNonQuery(session, "DROP TABLE " + QuoteIdentifier(table), null);
      }

      // A CREATE TABLE statement is built from the column definitions and turned into SQL text by
      // a new writer.
      CreateTableStatement create = new CreateTableStatement(null);
      create.fR(table);
      ColumnCollection<ColumnDefinition> definitions = new ColumnCollection<ColumnDefinition>();
      for (int i = 0; i < columns.Length; ++i) {
        definitions.Add(columns[i]);
      }
      create.l(definitions);

      SqlStatementWriter writer = SqlStatementWriter.w();
      writer.D(create);

      ExecuteNonQuery(session, writer.a(), null);
    }

    /// <summary>
    /// Writes the table row first, then one row per column in index order, then the primary-key
    /// rows.
    /// </summary>
    private void AddTable(IDbSession session, string catalog, string schema, string tableName, string tableType, ColumnMetadataSet columns) {
      InsertTable(session, catalog, schema, tableName, tableType);
      for (int i = 0; i < columns.w(); i++) {
        AddTableColumn(session, tableName, columns, i);
      }
      AddPrimaryKeys(session, tableName, columns);
    }
    
    /// <summary>
    /// Only columns for which bp is true produce rows. Each such column gets its own constraint row
    /// and its own constraint-column row.
    /// </summary>
    private void AddPrimaryKeys(IDbSession session, string tableName, ColumnMetadataSet columns) {
      SqlBuilder builder = new SqlBuilder();
      for (int i = 0; i < columns.w(); i++) {
        if (columns.bp(i) == false) {
          continue;
        }
        // The INSERT text is rebuilt on every iteration, even though it does not change between
        // iterations.
        string sql = BuildInsert(ToIdentifier(constraintsTable), CreateParameterColumns(constraintsColumns));
        ParameterCollection parameters = new ParameterCollection();
        // One builder is shared by all iterations, and i(0) is called on it before each id is
        // appended.
        builder.i(0);
        // Example: for H "C", D "S", G "T" and u "Id", the constraint id is "pk_C_S_T_Id".
        builder.Av("pk_").Av(columns.H(i)).Av("_").Av(columns.D(i)).Av("_").Av(columns.G(i)).Av("_").Av(columns.u(i));
        string pk = builder.ToString();
        parameters.Add(new Use("p0", 16, pk));
        // The table id uses the three-part bracketed form, for example "[C][S][T]".
        parameters.Add(new Use("p1", 16, JoinBracketed(new[] { columns.H(i), columns.D(i), columns.G(i) })));
        parameters.Add(new Use("p2", 16, pk));
        parameters.Add(new Use("p3", 16, "PRIMARY KEY"));
        ExecuteNonQuery(session, sql, parameters);
        
        parameters.Clear();
        sql = BuildInsert(ToIdentifier(constraintColumnsTable), CreateParameterColumns(constraintColumnsColumns));
        parameters.Add(new Use("p0", 16, pk));
        parameters.Add(new Use("p1", 16, pk));
        // The column id adds a fourth part to the table id, for example "[C][S][T][Id]".
        // AddTableColumn writes the same form as its column Id.
        parameters.Add(new Use("p2", 16, JoinBracketed(new[] { columns.H(i), columns.D(i), columns.G(i), columns.u(i) })));
        ExecuteNonQuery(session, sql, parameters);
      }
    }
    
    private void AddTableColumn(IDbSession session, string tableName, ColumnMetadataSet columns, int index) {
      // The ten-plus-one values p0 to p10 map one to one onto the eleven entries of
      // tableColumnsColumns, from Id through Scale.
      string sql = BuildInsert(ToIdentifier(tableColumnsTable), CreateParameterColumns(tableColumnsColumns));
      int m = columns.bT(index);
      ParameterCollection parameters = new ParameterCollection();
      // The column Id is H, D, G and u in brackets; the ParentId on the next line drops u.
      parameters.Add(new Use("p0", 16, JoinBracketed(new[] { columns.H(index), columns.D(index), columns.G(index), columns.u(index) })));
      parameters.Add(new Use("p1", 16, JoinBracketed(new[] { columns.H(index), columns.D(index), columns.G(index) })));
      parameters.Add(new Use("p2", 16, columns.H(index)));
      parameters.Add(new Use("p3", 16, columns.D(index)));
      parameters.Add(new Use("p4", 16, columns.u(index)));
      parameters.Add(new Use("p5", 11, columns.p(index)));
      parameters.Add(new Use("p6", 11, columns.bs(index)));
      // Unknown type codes fall back to "varchar".
      parameters.Add(new Use("p7", 16, GetTypeName(columns.bT(index), "varchar")));
      // Stored in IsDbGenerated.
      parameters.Add(new Use("p8", 11, IsGenerated(index, columns)));
      parameters.Add(new Use("p9", 11, columns.bk(index)));
      // Stored as Scale, and derived from the same type code bT as DataType.
      parameters.Add(new Use("p10", 11, ExtensionColumnFactory.KK(m)));
      ExecuteNonQuery(session, sql, parameters);
    }
    
    /// <summary>
    /// Values p0 to p4 map onto Id, TableName, TableType, CatalogName and SchemaName.
    /// </summary>
    private void InsertTable(IDbSession session, string catalog, string schema, string tableName, string tableType) {
      string sql = BuildInsert(ToIdentifier(tablesTable), CreateParameterColumns(tablesColumns));
      ParameterCollection parameters = new ParameterCollection();
      // Example: catalog "C", schema "S", table "T" give "[C][S][T]".
      string id = JoinBracketed(new[] { catalog, schema, tableName });
      parameters.Add(new Use("p0", 16, id));
      parameters.Add(new Use("p1", 16, tableName));
      parameters.Add(new Use("p2", 16, tableType));
      parameters.Add(new Use("p3", 16, catalog));
      parameters.Add(new Use("p4", 16, schema));
      ExecuteNonQuery(session, sql, parameters);
    }
    
    /// <summary>
    /// Writes the procedure row first, then one parameter row for each distinct parameter name,
    /// ignoring letter case.
    /// </summary>
    public void CreateProcedure(IDbSession session, string catalog, string schema, string procedureName, ProcedureParameterSet parameters) {
      InsertProcedure(session, catalog, schema, procedureName, "PROCEDURE");
      ConnectionProperties2<string, int> positions = new ConnectionProperties2<string, int>();
      for (int i = 0; i < parameters.w(); i++) {
        // Names are compared upper-cased, so "@x" and "@X" count as one parameter.
        string key = parameters.H(i).ToUpper();
        if (positions.ContainsKey(key) == true) {
          int existing = parameters.a(positions.t(key));
          int current = parameters.a(i);
          // The first index seen for a name is kept, unless that entry has a() equal to 1 and the
          // later one does not. Example: "@x" at index 0 with a() 1 and "@X" at index 3 with a() 2
          // leave "@X" mapped to 3, which is then written as INOUT.
          if (existing == 1 && current != 1) {
            positions.w(key, i);
          }
        } else {
          positions.w(key, i);
        }
      }
      
      // Reads the stored keys and writes the parameter at the index kept for each.
      IBoxedSource keys = positions.k();
      while (keys.HasValue() == true) {
        string key = (string)keys.GetBoxed();
        int index = positions.t(key);
        AddProcedureParameter(session, procedureName, parameters, index);
      }
    }
    
    /// <summary>
    /// Values p0 to p9 map onto the ten procedureParametersColumns, Id through Scale. The Id is
    /// H(index), the name that was used for the de-duplication.
    /// </summary>
    private void AddProcedureParameter(IDbSession session, string procedureName, ProcedureParameterSet parameters, int index) {
      string sql = BuildInsert(ToIdentifier(procedureParametersTable), CreateParameterColumns(procedureParametersColumns));
      ParameterCollection values = new ParameterCollection();
      values.Add(new Use("p0", 16, parameters.H(index)));
      // The ParentId has the same bracketed catalog-schema-name form that InsertProcedure uses for
      // its Id.
      values.Add(new Use("p1", 16, JoinBracketed(new[] { parameters.k(index), parameters.w(index), parameters.N(index) })));
      values.Add(new Use("p2", 16, parameters.k(index)));
      values.Add(new Use("p3", 16, parameters.w(index)));
      values.Add(new Use("p4", 16, parameters.N(index)));
      values.Add(new Use("p5", 16, parameters.G(index)));
      values.Add(new Use("p6", 11, string.Concat(parameters.e(index))));
      // An a() value of 1 is written as "IN", and every other value as "INOUT".
      values.Add(new Use("p7", 16, parameters.a(index) == 1 ? "IN" : "INOUT"));
      int m = parameters.r(index);
      values.Add(new Use("p8", 16, GetTypeName(parameters.r(index), "varchar")));
      values.Add(new Use("p9", 11, ExtensionColumnFactory.KK(m)));
      ExecuteNonQuery(session, sql, values);
    }
    
    /// <summary>
    /// Values p0 to p4 map onto Id, CatalogName, SchemaName, ProcedureName and ProcedureType.
    /// </summary>
    private void InsertProcedure(IDbSession session, string catalog, string schema, string procedureName, string procedureType) {
      string sql = BuildInsert(ToIdentifier(proceduresTable), CreateParameterColumns(proceduresColumns));
      ParameterCollection parameters = new ParameterCollection();
      string id = JoinBracketed(new[] { catalog, schema, procedureName });
      parameters.Add(new Use("p0", 16, id));
      parameters.Add(new Use("p1", 16, catalog));
      parameters.Add(new Use("p2", 16, schema));
      parameters.Add(new Use("p3", 16, procedureName));
      parameters.Add(new Use("p4", 16, procedureType));
      ExecuteNonQuery(session, sql, parameters);
    }
    
    /// <summary>
    /// Each call writes three rows: a foreign-key row, a FOREIGN KEY constraint row and a
    /// constraint-column row. All three use the key name as their Id.
    /// </summary>
    private void AddForeignKey(IDbSession session, string name, string catalog, string schema, string table, string column, string refCatalog, string refSchema, string refTable, string refColumn, int ordinal) {
      string sql = BuildInsert(ToIdentifier(foreignKeysTable), CreateParameterColumns(foreignKeysColumns));
      ParameterCollection parameters = new ParameterCollection();
      parameters.Add(new Use("p0", 16, name));
      // ToColumnId is the referenced column, and FromColumnId on the next line is the referencing
      // column, both in the four-part bracketed form.
      parameters.Add(new Use("p1", 16, JoinBracketed(new[] { refCatalog, refSchema, refTable, refColumn })));
      parameters.Add(new Use("p2", 16, JoinBracketed(new[] { catalog, schema, table, column })));
      parameters.Add(new Use("p3", 16, name));
      parameters.Add(new Use("p4", 11, ordinal));
      ExecuteNonQuery(session, sql, parameters);

      // A key that spans several result rows with the same name gets one constraint row per result
      // row, and every one of those rows has the same Id.
      sql = BuildInsert(ToIdentifier(constraintsTable), CreateParameterColumns(constraintsColumns));
      parameters = new ParameterCollection();
      parameters.Add(new Use("p0", 16, name));
      // The constraint's table is the referencing table in three-part form.
      parameters.Add(new Use("p1", 16, JoinBracketed(new[] { catalog, schema, table })));
      parameters.Add(new Use("p2", 16, name));
      parameters.Add(new Use("p3", 16, "FOREIGN KEY"));
      ExecuteNonQuery(session, sql, parameters);

      parameters.Clear();
      sql = BuildInsert(ToIdentifier(constraintColumnsTable), CreateParameterColumns(constraintColumnsColumns));
      parameters.Add(new Use("p0", 16, name));
      parameters.Add(new Use("p1", 16, name));
      parameters.Add(new Use("p2", 16, JoinBracketed(new[] { catalog, schema, table, column })));
      ExecuteNonQuery(session, sql, parameters);
    }
    
    /// <summary>
    /// Reads the imported keys, finds each needed column by name in the result's column list, and
    /// sends each row to AddForeignKey. The result is closed in finally even if an insert throws.
    /// </summary>
    private void AddForeignKeys(IDbSession session) {
      QueryResult result = null;
      try {
        int nameIndex = -1;
        int catalogIndex = -1;
        int schemaIndex = -1;
        int tableIndex = -1;
        int columnIndex = -1;
        int refCatalogIndex = -1;
        int refSchemaIndex = -1;
        int refTableIndex = -1;
        int refColumnIndex = -1;
        
        // This query goes through ExecuteQuery on the connection, not through the session that
        // receives the inserts.
        result = ExecuteQuery("SELECT * FROM sys_foreignkeys WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'", new ParameterCollection());
        ColumnInfo[] infos = result.qc();
        // A column that is not found keeps index -1, and its value then stays null for every row.
        if (infos != null) {
          for (int i = 0; i < infos.Length; ++i) {
            ColumnInfo info = infos[i];
            if (StringUtil2.gM("CatalogName", info.l())) {
              catalogIndex = i;
            } else if (StringUtil2.gM("SchemaName", info.l())) {
              schemaIndex = i;
            } else if (StringUtil2.gM("TableName", info.l())) {
              tableIndex = i;
            } else if (StringUtil2.gM("ColumnName", info.l())) {
              columnIndex = i;
            } else if (StringUtil2.gM("ReferencedCatalogName", info.l())) {
              refCatalogIndex = i;
            } else if (StringUtil2.gM("ReferencedSchemaName", info.l())) {
              refSchemaIndex = i;
            } else if (StringUtil2.gM("ReferencedTableName", info.l())) {
              refTableIndex = i;
            } else if (StringUtil2.gM("ReferencedColumnName", info.l())) {
              refColumnIndex = i;
            } else if (StringUtil2.gM("ForeignKeyName", info.l())) {
              nameIndex = i;
            }
          }
        }

        // The ordinal counts across the whole result and is never reset per key. Three rows get 0,
        // 1 and 2, even if they belong to different keys.
        int ordinal = 0;
        while (result.qn()) {
          string name = null;
          string catalog = null;
          string schema = null;
          string table = null;
          string column = null;
          string refCatalog = null;
          string refSchema = null;
          string refTable = null;
          string refColumn = null;
          
          if (nameIndex != -1) {
            name = (string)result.MO(nameIndex);
          }

          if (catalogIndex != -1) {
            catalog = (string)result.MO(catalogIndex);
          }

          if (schemaIndex != -1) {
            schema = (string)result.MO(schemaIndex);
          }

          if (tableIndex != -1) {
            table = (string)result.MO(tableIndex);
          }

          if (columnIndex != -1) {
            column = (string)result.MO(columnIndex);
          }

          if (refCatalogIndex != -1) {
            refCatalog = (string)result.MO(refCatalogIndex);
          }

          if (refSchemaIndex != -1) {
            refSchema = (string)result.MO(refSchemaIndex);
          }

          if (refTableIndex != -1) {
            refTable = (string)result.MO(refTableIndex);
          }

          if (refColumnIndex != -1) {
            refColumn = (string)result.MO(refColumnIndex);
          }

          // The post-increment passes the current count and then advances it for the next row.
          AddForeignKey(session, name, catalog, schema, table, column, refCatalog, refSchema, refTable, refColumn, ordinal++);
        }
      } finally {
        if (result != null) {
          result.qE();
        }
      }
    }
    
    /// <summary>
    /// Prepares the statement on the session, runs it with the given parameters, and then closes
    /// the result and the handle. Exceptions still reach the caller after the cleanup.
    /// </summary>
    private void ExecuteNonQuery(IDbSession session, string sql, ParameterCollection parameters) {
      CommandHandle handle = null;
      QueryResult result = null;
      try {
        handle = session.AdvanceToken(new CommandRequest(ResultMetadata.k(sql), 1, null, null));
        result = session.GetTokenRange(handle, parameters, 0);
      } finally {
        if (result != null) {
          result.qE();
        }
        if (handle != null) {
          handle.sL();
        }
      }
    }
    
    /// <summary>
    /// Runs the statement through a command made by MetaCommandFactory for the connection. The
    /// caller owns the returned result and must close it, as AddForeignKeys does.
    /// </summary>
    private QueryResult ExecuteQuery(string sql, ParameterCollection parameters) {
      MetaCommandFactory factory = new MetaCommandFactory();
      EvdeFenStatement statement = factory.xJ(bzt, 1, sql);
      return statement.fK(parameters);
    }
    
    private FilterBuilder ToIdentifier(string name) {
      return FilterBuilder.F(name).G();
    }

    /// <summary>
    /// Wraps each part in brackets and joins them with no separator. Parts that StringUtil2.Ak
    /// flags are left out, so with the schema left out, catalog "C" and table "T" give "[C][T]".
    /// </summary>
    private static string JoinBracketed(string[] parts) {
      SqlBuilder builder = new SqlBuilder();
      for (int i = 0; i < parts.Length; ++i) {
        if (StringUtil2.Ak(parts[i]) == false) {
          builder.Av("[").Av(parts[i]).Av("]");
        }
      }

      return builder.ToString();
    }

    /// <summary>
    /// True when either bf or bY is true for the column.
    /// </summary>
    private static bool IsGenerated(int index, ColumnMetadataSet columns) {
      bool first = columns.bY(index);
      bool second = columns.bf(index);
      return second || first ? true : false;
    }

    /// <summary>
    /// Uses the shared static writer, which is created the first time this method is called.
    /// </summary>
    private static string QuoteIdentifier(FilterBuilder name) {
      if (identifierWriter == null) {
        identifierWriter = SqlStatementWriter.w();
      }
      return identifierWriter.QY(name);
    }
    
    /// <summary>
    /// A size of 0 leaves the length unset, as for the INTEGER columns of the table-columns table.
    /// Any other size is stored as text, so 200 becomes "200".
    /// </summary>
    private static ColumnDefinition CreateColumn(string name, string dataType, bool nullable, int size) {
      ColumnDefinition column = new ColumnDefinition();
      column.J = name;
      column.l = dataType;
      column.F = nullable;
      if (size != 0) {
        column.G = string.Concat(size);
      }
      return column;
    }
    
    private static ColumnCollection<ColumnEntry> CreateParameterColumns(ColumnDefinition[] columns) {
      ColumnCollection<ColumnEntry> entries = new ColumnCollection<ColumnEntry>();
      for (int i = 0; i < columns.Length; i++) {
        ColumnEntry entry = new ComputedColumnInfo(columns[i].J, new ColumnSpec("@p" + i));
        entries.Add(entry);
      }
      return entries;
    }
    
    /// <summary>
    /// Builds an INSERT for the given table and column-to-placeholder list, and returns its SQL
    /// text from a new writer.
    /// </summary>
    private static string BuildInsert(FilterBuilder table, ColumnCollection<ColumnEntry> columns) {
      BatchInsertRequest insert = new BatchInsertRequest(null);
      insert.fR(table);
      insert.fn(columns);
      SqlStatementWriter writer = SqlStatementWriter.w();
      writer.D(insert);
      return writer.a();
    }
    
    /// <summary>
    /// Maps the shown integer type codes to type names, and returns defaultName for any other code.
    /// For example, 11 gives "int", 16 gives "varchar", and any unmapped code gives the caller's
    /// "varchar".
    /// </summary>
    private static string GetTypeName(int dataType, string defaultName) {
      switch (dataType) {
        case 12:
          return "bigint";
        case 1:
          return "binary";
        case 3:
          return "bool";
        case 14:
          return "tinyint";
        case 5:
          return "date";
        case 7:
          return "decimal";
        case 8:
          return "real";
        case 11:
          return "int";
        case 15:
          return "float";
        case 10:
          return "smallint";
        case 17:
          return "time";
        case 6:
          return "datetime";
        case 16:
          return "varchar";
        case 9:
          return "uuid";
        default:
          return defaultName;
      }
    }

    /// <summary>
    /// Sets the seven table names and their column layouts before any instance runs. Every column
    /// is declared non-nullable.
    /// </summary>
    static MetaSchemaInitializer() {
      tablesTable = "asys_tables";
      tableColumnsTable = "asys_tablecolumns";
      constraintsTable = "asys_constraints";
      constraintColumnsTable = "asys_constraintcolumns";
      proceduresTable = "asys_procedures";
      procedureParametersTable = "asys_procedureparameters";
      foreignKeysTable = "asys_foreignkeys";
      // Lists all seven tables, and is the order used by the drop attempts after a failure.
      TableNames = new[] {
        tablesTable, 
        tableColumnsTable, 
        proceduresTable, 
        procedureParametersTable, 
        constraintsTable, 
        constraintColumnsTable, 
        foreignKeysTable
      };
      
      constraintColumnsColumns = new[] {
        CreateColumn("Id", "VARCHAR", false, 200), 
        CreateColumn("ConstraintId", "VARCHAR", false, 200), 
        CreateColumn("ColumnId", "VARCHAR", false, 200)
      };

      constraintsColumns = new[] {
        CreateColumn("Id", "VARCHAR", false, 200), 
        CreateColumn("TableName", "VARCHAR", false, 200), 
        CreateColumn("ConstraintName", "VARCHAR", false, 200), 
        CreateColumn("ConstraintType", "VARCHAR", false, 40)
      };

      procedureParametersColumns = new[] {
        CreateColumn("Id", "VARCHAR", false, 200), 
        CreateColumn("ParentId", "VARCHAR", false, 200), 
        CreateColumn("CatalogName", "VARCHAR", false, 200), 
        CreateColumn("SchemaName", "VARCHAR", false, 200), 
        CreateColumn("ProcedureName", "VARCHAR", false, 200), 
        CreateColumn("ParameterName", "VARCHAR", false, 200), 
        CreateColumn("Ordinal", "INTEGER", false, 200), 
        CreateColumn("Direction", "VARCHAR", false, 10), 
        CreateColumn("DataType", "VARCHAR", false, 200), 
        CreateColumn("Scale", "INTEGER", false, 200)
      };

      proceduresColumns = new[] {
        CreateColumn("Id", "VARCHAR", false, 200), 
        CreateColumn("CatalogName", "VARCHAR", false, 200), 
        CreateColumn("SchemaName", "VARCHAR", false, 200), 
        CreateColumn("ProcedureName", "VARCHAR", false, 200), 
        CreateColumn("ProcedureType", "VARCHAR", false, 200)
      };

      // This array has eleven entries, so AddTableColumn must supply exactly p0 through p10 in
      // this order.
      tableColumnsColumns = new[] {
        CreateColumn("Id", "VARCHAR", false, 200), 
        CreateColumn("ParentId", "VARCHAR", false, 200), 
        CreateColumn("CatalogName", "VARCHAR", false, 200), 
        CreateColumn("SchemaName", "VARCHAR", false, 200), 
        CreateColumn("ColumnName", "VARCHAR", false, 200), 
        CreateColumn("Ordinal", "INTEGER", false, 0), 
        CreateColumn("IsNullable", "INTEGER", false, 0), 
        CreateColumn("DataType", "VARCHAR", false, 200), 
        CreateColumn("IsDbGenerated", "INTEGER", false, 0), 
        CreateColumn("IsOwnedByDB", "INTEGER", false, 0), 
        CreateColumn("Scale", "INTEGER", false, 0)
      };

      tablesColumns = new[] {
        CreateColumn("Id", "VARCHAR", false, 200), 
        CreateColumn("TableName", "VARCHAR", false, 200), 
        CreateColumn("TableType", "VARCHAR", false, 200), 
        CreateColumn("CatalogName", "VARCHAR", false, 200), 
        CreateColumn("SchemaName", "VARCHAR", false, 200)
      };

      // Id and ConstraintId both take the foreign-key name; Ordinal takes the running count from
      // AddForeignKeys.
      foreignKeysColumns = new[] {
        CreateColumn("Id", "VARCHAR", false, 200), 
        CreateColumn("ToColumnId", "VARCHAR", false, 200), 
        CreateColumn("FromColumnId", "VARCHAR", false, 200), 
        CreateColumn("ConstraintId", "VARCHAR", false, 200), 
        CreateColumn("Ordinal", "INTEGER", false, 200)
      };
    } 
  }

  /// <summary>
  /// Shared logic for IPathFormatter implementations: Format finds the fixed statements, and each
  /// subclass supplies the replacement text through RewriteStatement.
  /// </summary>
  internal abstract class MetaQueryRewriter : IPathFormatter {
    /// <summary>
    /// The connection given to the constructor, kept for subclasses to use when they build their
    /// replacements.
    /// </summary>
    protected internal DataConnection Context;
    
    /// <summary>
    /// Receives one statement from the fixed list and returns the text that replaces it in the
    /// query.
    /// </summary>
    protected internal abstract string RewriteStatement(string statement);
    
    public MetaQueryRewriter(DataConnection connection) {
      Context = connection;
    }
    
    /// <summary>
    /// The statements are checked in list order, and each check sees the query as already changed
    /// by earlier matches. A query that matches none of them is returned unchanged.
    /// </summary>
    public string Format(string query) {
      for (int i = 0; i < metaQueries.Length; i++) {
        // StringUtil2.t is called with true as its third argument, and a match replaces every
        // occurrence through StringUtil2.gm with that statement's rewritten text.
        if (StringUtil2.t(query, metaQueries[i], true) == true) {
          string rewritten = RewriteStatement(metaQueries[i]);
          query = StringUtil2.gm(query, metaQueries[i], rewritten);
        }
      }
      return query;
    }
    
    /// <summary>
    /// Quotes each value and separates them with ", ". For example, {"a","b"} gives "'a', 'b'". A
    /// null or empty array gives null rather than an empty string. Embedded quotes are doubled, so a
    /// value containing a quote stays inside its literal.
    /// </summary>
    protected internal static string JoinQuoted(string[] values) {
      if (values == null || values.Length == 0) {
        return null;
      }
      SqlBuilder builder = new SqlBuilder();
      for (int i = 0; i < values.Length; ++i) {
        if (builder.k() > 0) {
          builder.Av(", ");
        }
        builder.Av("'").Av(values[i] == null ? values[i] : values[i].Replace("'", "''")).Av("'");
      }

      return builder.ToString();
    }
    
    /// <summary>
    /// Sixteen statements, each a SELECT * from one asys_ name.
    /// </summary>
    private static string[] metaQueries = new[] {
      "SELECT * FROM ASYS_TABLES",
      "SELECT * FROM ASYS_VIEWS",
      "SELECT * FROM ASYS_TABLECOLUMNS",
      "SELECT * FROM ASYS_VIEWCOLUMNS",
      "SELECT * FROM ASYS_PROCEDURES",
      "SELECT * FROM ASYS_FUNCTIONS",
      "SELECT * FROM ASYS_PROCEDUREPARAMETERS",
      "SELECT * FROM ASYS_FUNCTIONPARAMETERS",
      "SELECT * FROM ASYS_CONSTRAINTS",
      "SELECT * FROM ASYS_CHECKCONSTRAINTS",
      "SELECT * FROM ASYS_CONSTRAINTCOLUMNS",
      "SELECT * FROM ASYS_FOREIGNKEYCONSTRAINTS",
      "SELECT * FROM ASYS_FOREIGNKEYS",
      "SELECT * FROM ASYS_VIEWCONSTRAINTS",
      "SELECT * FROM ASYS_VIEWCONSTRAINTCOLUMNS",
      "SELECT * FROM ASYS_VIEWFOREIGNKEYS"
    };
  }
}

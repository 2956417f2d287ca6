/*
 * Adapts the shared schema provider to DB2. It reads metadata through ADO.NET GetSchema
 * collections and SYSCAT.COLUMNS, builds DB2 SQL for renames, merges, temporary tables and table
 * drops, and assembles a Server/Database/UID/PWD connection string. GetColumns is the hub for
 * column metadata: it first stores the table's identity column in the identityColumn field, then
 * reads the Columns collection and the primary key list, and CreateColumnInfo compares each column
 * against that field. MergeTable relies on GetColumns for column order and key flags before
 * BuildMergeSql writes the statement. The nested Db2DdlTypeMapper, returned by
 * CreateResultFactory, turns generic type codes into DB2 DDL type names.
 */
namespace DataProvider {
  internal class Db2SchemaAdapter : SchemaProviderBase {
    /// <summary>
    /// Identity column name of the table most recently passed to GetColumns, or null when it has
    /// none; CreateColumnInfo reads it, so it only fits the table whose columns were last
    /// requested.
    /// </summary>
    private string identityColumn;
    /// <summary>
    /// Database name of the connection, cached by EnsureConnection and reported as the only
    /// catalog; null until EnsureConnection has run, since only that method sets it.
    /// </summary>
    private string catalog;

    public override void EnsureConnection() {
      base.EnsureConnection();
      // Runs after the base call so connection.Database is read from the connection the base has
      // set up.
      catalog = connection.Database;
    }

    /// <summary>
    /// Returns a one-element array holding the cached catalog name, as the log lines show;
    /// EnsureOpen runs before the cached value is read.
    /// </summary>
    public override string[] GetReservedWords() {
      EnsureOpen();
      LogMessage("Invoking getCatalogs()", InfoTraceLevel);
      LogMessage("Single Catalog:" + catalog, InfoTraceLevel);
      return new string[] {catalog};
    }

    public override SchemaInfo[] GetSchemas(string catalogName) {
      EnsureOpen();
      LogMessage(NameUtil.aa("Invoking getSchemas({0})", catalogName), InfoTraceLevel);
      // A null catalogName, or one that NameUtil.TF matches against the cached catalog, lists
      // every row of the Schemas collection; any other catalog name yields an empty array.
      if (catalogName == null || NameUtil.TF(catalogName, catalog)) {
        System.Data.DataTable schemas = connection.GetSchema("Schemas");
        SchemaInfo[] schemaInfos = new SchemaInfo[schemas.Rows.Count];

        for (int schemaIdx = 0; schemaIdx < schemas.Rows.Count; schemaIdx++) {
          System.Data.DataRow schema = schemas.Rows[schemaIdx];
          // The as cast leaves schemaName null when the TABLE_SCHEMA cell is DBNull or not a
          // string; the entry is still created, with the cached catalog.
          string schemaName = schema["TABLE_SCHEMA"] as string;
          schemaInfos[schemaIdx] = new SchemaInfo(catalog, schemaName, null);
          LogMessage(NameUtil.aa("SchemaInfo Catalog:{0}, Schema:{1}", schemaInfos[schemaIdx].D(), schemaInfos[schemaIdx].G()), InfoTraceLevel);
        }

        LogMessage("Success getSchemas. SchemaCount:" + schemaInfos.Length, InfoTraceLevel);
        return schemaInfos;
      } else {
        return new SchemaInfo[0];
      }
    }

    /// <summary>
    /// Reads the PrimaryKeys collection restricted by catalog, schema and table and hands it to
    /// CollectPrimaryKeys; the table restriction goes through QuoteIfMixedCase, so a mixed-case
    /// name is passed wrapped in double quotes.
    /// </summary>
    public override ItemList<string> GetColumnNameList(string catalogName, string schemaName, string tableName) {
      return CollectPrimaryKeys(new DataReaderWrapper(connection.GetSchema("PrimaryKeys",
          new string[] {
              catalogName,
              schemaName,
              QuoteIfMixedCase(tableName)
          })),
          catalogName,
          schemaName,
          tableName);
    }

    /// <summary>
    /// The Tables restriction leaves the table name null so no single table is filtered, and picks
    /// the TABLE or VIEW type from the tables flag.
    /// </summary>
    protected internal override TableInfo[] GetTablesFromSchema(string catalogName, string schemaName, bool tables) {
      return CollectTables(new DataReaderWrapper(connection.GetSchema("Tables",
          new string[] {
              catalogName,
              schemaName,
              null,
              tables ? "TABLE" : "VIEW"
          })),
          catalogName,
          schemaName,
          tables);
    }

    public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) {
      EnsureOpen();
      LogMessage(NameUtil.aa("Invoking getColumns({0}, {1}, {2})", catalogName, schemaName, tableName), InfoTraceLevel);
      // Stored before the Columns collection is read because CreateColumnInfo compares each column
      // with this field; a later GetColumns call for another table replaces it.
      identityColumn = GetIdentityColumnName(schemaName, tableName);
      DataReaderWrapper ds = new DataReaderWrapper(connection.GetSchema("Columns",
          new string[] {
              catalogName,
              schemaName,
              QuoteIfMixedCase(tableName)
          }));
      // Primary key names come from a separate PrimaryKeys query and are passed on so each
      // ColumnInfo is flagged by name through primaryKeys.Contains.
      ItemList<string> primaryKeys = GetColumnNameList(catalogName, schemaName, tableName);
      return CollectColumns(ds, primaryKeys, catalogName, schemaName, tableName);
    }

    public override string BuildQueryString(CacheScope statement) {
      // Only a RenameOperation whose s() is a RenameTarget gets the RENAME TABLE form built from
      // ic() and the target's f(); every other statement, including null, goes to the base
      // builder.
      if (statement != null && statement is RenameOperation) {
        RenameOperation rename = (RenameOperation)statement;

        if (rename.s() is RenameTarget) {
          RenameTarget target = (RenameTarget)rename.s();
          return NameUtil.aa("RENAME TABLE {0} TO {1}", BuildSqlFromName(rename.ic()), BuildSqlFromName(target.f()));
        }
      }

      return base.BuildQueryString(statement);
    }

    public override void MergeTable(TableRef source, TableRef target) {
      // Refuses to run when IsServerVersionSupported is false, before any metadata query is made.
      if (!IsServerVersionSupported()) {
        throw new CommandException(ErrorMessages.Format("The merge operation is not supported in {0} data base.", ProviderName()));
      }

      // Column metadata of the target fixes the column list and its order for the MERGE statement.
      ColumnInfo[] columns = GetColumns(target.D(), target.q(), target.A());
      ItemList<string> keys = new ItemList<string>();
      ItemList<int> keyIndexs = new ItemList<int>();

      // keys collects X() of every column in order and keyIndexs the positions whose bT() is true,
      // so each entry in keyIndexs indexes into keys.
      for (int columnIdx = 0, ccc = columns.Length; columnIdx < ccc; columnIdx++) {
        ColumnInfo column = columns[columnIdx];
        keys.Add(column.X());

        if (column.bT()) {
          keyIndexs.Add(columnIdx);
        }
      }

      // Key positions are copied into a plain int array, which BuildMergeSql scans for each column
      // index.
      int[] pkIndexes = new int[keyIndexs.G()];

      for (int pki = 0; pki < pkIndexes.Length; pki++) {
        pkIndexes[pki] = keyIndexs.iJ(pki);
      }

      // The target is passed first and becomes alias A in the statement; the source becomes alias
      // B.
      string mergeSQL = BuildMergeSql(
          BuildSqlFromName(target),
          BuildSqlFromName(source),
          keys,
          pkIndexes
      );

      ExecuteQuery(new CommandRequest(
          new CommandText(
              mergeSQL,
              null,
              SqlTypeCode.Native
          ),
          1
      ), null, 0);
    }

    public override TableRef CreateTempTable(TableRef source, TableRef target, bool dropExisting) {
      if (dropExisting) {
        // With dropExisting the target is dropped first, through a block that does not fail when
        // the table is absent.
        DropTableIfExists(target);
      }

      // LIKE copies the source's column definitions and INCLUDING IDENTITY COLUMN ATTRIBUTES keeps
      // identity settings; no rows are copied, and the target reference is returned as given.
      string createTableSQL = "CREATE TABLE {0} LIKE {1} INCLUDING IDENTITY COLUMN ATTRIBUTES";
      ExecuteQuery(new CommandRequest(
          new CommandText(
              NameUtil.aa(
                  createTableSQL,
                  BuildSqlFromName(target),
                  BuildSqlFromName(source)
              ),
              null,
              SqlTypeCode.Native
          ),
          1
      ), null, 0);
      return target;
    }

    protected internal override string ProviderName() {
      return "DB2";
    }

    protected internal override DataProvider2 CreateDialect(string providerName, string providerVersion, TypedHashtable<string, string> properties) {
      // Ignores its arguments and returns the provider registered under IBM.Data.DB2.
      return DataProvider2.GetProviderByName("IBM.Data.DB2");
    }

    protected internal override NameNormalizingRewriter CreateResultFactory() {
      // Both flags are true, so NormalizeName keeps the schema and catalog locals as read, and the
      // mapper's work lies in its column type mapping.
      return new Db2DdlTypeMapper(true, true);
    }

    /// <summary>
    /// Server and port are required and joined as host:port; database, user and password are
    /// appended only when non-empty. For example server dbhost, port 1234 and database SALES with
    /// no user or password give Server=dbhost:1234;Database=SALES;.
    /// </summary>
    protected internal override string BuildConnectionString(TypedHashtable<string, string> properties) {
      TextBuilder builder = new TextBuilder();

      string server = properties.Lookup("server");

      // A null or empty server stops the build with a DataAccessException before anything is
      // appended; the port check below works the same way.
      if (server == null || server.Length <= 0) {
        throw new DataAccessException("DB2", "You must provide a server to connect.");
      }

      builder.tx("Server=").tx(server).tx(":");
      string port = properties.Lookup("port");

      if (port == null || port.Length <= 0) {
        throw new DataAccessException("DB2", "To connect please provide a value for port.");
      }

      builder.tx(port).tx(";");
      string database = properties.Lookup("database");

      if (database != null && database.Length > 0) {
        builder.tx("Database=").tx(database).tx(";");
      }

      string user = properties.Lookup("user");

      if (user != null && user.Length > 0) {
        builder.tx("UID=").tx(user).tx(";");
      }

      string password = properties.Lookup("password");

      if (password != null && password.Length > 0) {
        builder.tx("PWD=").tx(password).tx(";");
      }

      return builder.ToString();
    }

    /// <summary>
    /// Builds one column's metadata from a row of the Columns collection; catalog, schema and table
    /// are read through reader.s with the passed names as second argument, and the type code comes
    /// from GetDbTypeFromName on the data_type_name text.
    /// </summary>
    protected internal override ColumnInfo CreateColumnInfo(DataReaderWrapper reader, ItemList<string> primaryKeys, string catalogName, string schemaName, string tableName) {
      string cat = reader.s("table_catalog", catalogName);
      string schema = reader.s("table_schema", schemaName);
      string table = reader.s("table_name", tableName);
      string column = reader.l("column_name");
      string dto = reader.l("data_type_name");
      // The searchable value is derived from the type name alone and carried as an isSearchable
      // custom attribute.
      string isSearchable = GetSearchableValue(-99, dto);
      ColumnConverter customAttributes = new ColumnConverter();
      customAttributes.f("isSearchable", isSearchable);
      int type = GetDbTypeFromName(dto);
      // Identity is true only for an is_identity value above zero.
      bool isIdentity = reader.D("is_identity", 0) > 0;
      int len = reader.D("column_size", 2000);
      int ordinal = reader.W("ordinal_position");
      // The second argument is a bracketed four-part name: catalog SALES, schema APP, table ORDERS
      // and column ID give [SALES].[APP].[ORDERS].[ID]. Nullability comes from is_nullable and key
      // status from primaryKeys containing the column name.
      ColumnInfo tcolumn = new ColumnInfo(
          ordinal,
          NameUtil.aa("[{0}].[{1}].[{2}].[{3}]", cat, schema, table, column),
          cat, 
          schema, 
          table, 
          null,
          column, 
          null, 
          type, 
          len,
          TypeSizes.Y(type, len), 
          reader.W("numeric_scale"), 
          dto, 
          false,
          true, 
          false, 
          NameUtil.TT(reader.l("is_nullable"), false), 
          reader.s("ISREADONLY"), 
          primaryKeys.Contains(column), 
          isIdentity, 
          null, 
          null, 
          customAttributes
      );
      // Compares X() of the built column with the identityColumn field set by GetColumns; the
      // result is kept as isLOB.
      bool isLOB = NameUtil.TF(tcolumn.X(), identityColumn);

      if (isLOB) {
        // Copies every value of tcolumn into a new ColumnInfo, changing only the twentieth
        // argument, which held isIdentity, to isLOB; without a match tcolumn is returned
        // unchanged.
        return new ColumnInfo(
            tcolumn.Y(),
            tcolumn.H(),
            tcolumn.T(),
            tcolumn.l(),
            tcolumn.I(),
            tcolumn.G(),
            tcolumn.X(),
            tcolumn.C(),
            tcolumn.p(),
            tcolumn.f(),
            tcolumn.j(),
            tcolumn.v(),
            tcolumn.N(),
            tcolumn.W(),
            tcolumn.z(),
            tcolumn.bY(),
            tcolumn.bb(),
            tcolumn.bH(),
            tcolumn.bT(),
            isLOB,
            tcolumn.bl(),
            tcolumn.bI(),
            tcolumn.bG()
        );
      } else {
        return tcolumn;
      }
    }

    protected internal override object ConvertValue(object value, int index, int type) {
      // DateFormatter values are swapped for the result of Y().tf(); everything else, including
      // null, is returned unchanged.
      if (value is DateFormatter) {
        value = ((DateFormatter)value).Y().tf();
      }

      return value;
    }

    protected internal override object GetColumnValue(System.Data.IDataReader reader, int index, int type) {
      // Type code 6 is the code Db2DdlTypeMapper writes as TIMESTAMP; its DateTime values are
      // rebuilt with the same ticks but DateTimeKind.Utc, so the clock value is not shifted, only
      // labelled UTC. Other values of that type pass as read, and other types use the base reader.
      if (type == 6) {
        object value = reader.GetValue(index);

        if (value is System.DateTime) {
          return new System.DateTime(((System.DateTime)value).Ticks, System.DateTimeKind.Utc);
        } else {
          return value;
        }
      } else {
        return base.GetColumnValue(reader, index, type);
      }
    }

    /// <summary>
    /// Looks up the identity column of tableName in SYSCAT.COLUMNS ordered by COLNO and returns
    /// COLNAME of the first row when u() is true, otherwise null.
    /// </summary>
    private string GetIdentityColumnName(string schemaName, string tableName) {
      DataReaderWrapper dataService = null;
      QueryParameters parameters = new QueryParameters();
      string schemaFilter = "";
      // The schema condition and its @TABLE_SCHEMA parameter are added only when NameUtil.qp
      // rejects schemaName; otherwise a table of that name in any schema can match.
      if (!NameUtil.qp(schemaName)) {
        parameters.Add(new QueryParameter("TABLE_SCHEMA", schemaName));
        schemaFilter = " AND TABSCHEMA = @TABLE_SCHEMA";
      }

      try {
        // The table name is written into the SQL as a literal with each single quote doubled, so
        // O'Hara becomes O''Hara; a null table name is passed on as null.
        dataService = ExecuteSchemaQuery(NameUtil.aa(
            "SELECT COLNAME, IDENTITY FROM SYSCAT.COLUMNS WHERE TABNAME = '{0}'{1} AND IDENTITY = 'Y' ORDER BY COLNO",
            tableName == null ? null : tableName.Replace("'", "''"),
            schemaFilter
        ), parameters);

        if (dataService.u()) {
          return dataService.l("COLNAME");
        }
      } catch (System.Exception te) {
        // Any failure here is rethrown as a DataAccessException tagged GetIdentityColumn.
        throw new DataAccessException("GetIdentityColumn", ErrorMessages2.Y(te));
      } finally {
        // E() is called on the reader on every path once it exists, including the early return of
        // COLNAME.
        if (dataService != null) {
          dataService.E();
        }
      }
      return null;
    }

    /// <summary>
    /// Catalog and schema are read through reader.s with the passed names as second argument, name
    /// and type name from the row; the last two arguments stay null.
    /// </summary>
    protected internal override ProcedureInfo CreateProcedureInfo(DataReaderWrapper reader, string catalogName, string schemaName) {
      return new ProcedureInfo(
          reader.s("procedure_catalog", catalogName),
          reader.s("procedure_schema", schemaName),
          reader.l("procedure_name"),
          reader.l("procedure_type_name"),
          null,
          null
      );
    }

    protected internal override ParameterInfo2 CreateProcedureParameterInfo(DataReaderWrapper reader, string catalogName, string schemaName, string procedureName) {
      string cat = reader.s("procedure_catalog", catalogName);
      string schema = reader.s("procedure_schema", schemaName);
      string procedure = reader.s("procedure_name", procedureName);
      string param = reader.l("column_name");
      string dto = reader.l("sql_type_name");

      int type = GetDbTypeFromName(dto);
      int len = reader.D("column_size", 2000);
      int io = reader.D("column_type", 0);
      int ordinal = reader.W("ordinal_position");

      return new ParameterInfo2(
          ordinal,
          NameUtil.aa("[{0}].[{1}].[{2}].[@{3}]", cat, schema, procedure, param),
          cat,
          schema,
          procedure,
          param,
          io,
          type,
          len,
          TypeSizes.Y(type, len),
          reader.W("numeric_scale"),
          false,
          SchemaProviderBase.GetSqlTypeName(type),
          null,
          null
      );
    }

    /// <summary>
    /// Names that NameUtil.qp accepts, that already start with a double quote, or that are entirely
    /// upper case pass unchanged; anything else is wrapped in double quotes, so Orders becomes
    /// "Orders" while ORDERS stays as is.
    /// </summary>
    private string QuoteIfMixedCase(string name) {
      if (NameUtil.qp(name) || name.StartsWith("\"") || name.ToUpper().Equals(name)) {
        return name;
      } else {
        return "\"" + name + "\"";
      }
    }

    /// <summary>
    /// Only columnName and tableName are used; catalog and schema are ignored, and the column's
    /// maximum is returned under the column's own name.
    /// </summary>
    protected internal override string GetIdentityColumnSql(string columnName, string catalogName, string schemaName, string tableName) {
      return NameUtil.aa(
          "SELECT MAX({0}) AS {1} FROM {2}",
          columnName,
          columnName,
          tableName
      );
    }

    /// <summary>
    /// Wraps DROP TABLE in a compound block whose empty CONTINUE HANDLER for SQLSTATE '42704' lets
    /// the block finish instead of failing when the DROP raises that state.
    /// </summary>
    private void DropTableIfExists(TableRef table) {
      TextBuilder builder = new TextBuilder();
      builder.tx("BEGIN\n");
      builder.tx("  DECLARE CONTINUE HANDLER FOR SQLSTATE '42704'\n");
      builder.tx("  BEGIN END;\n");
      builder.tx("  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n");
      builder.tx("END\n");
      // The table name is placed into the {0} inside the EXECUTE IMMEDIATE string literal, so the
      // DROP statement is built as text.
      string sql = NameUtil.aa(builder.ToString(), BuildSqlFromName(table));
      CommandRequest request = new CommandRequest(
          new CommandText(sql, null, SqlTypeCode.Native),
          1
      );
      ExecuteQuery(request, new QueryParameters(), 0);
    }

    /// <summary>
    /// Builds one MERGE statement in a single pass over columnNames: every column goes into the
    /// INSERT column list and the VALUES list, key positions into the ON condition joined by AND,
    /// and all others into UPDATE SET. With columns ID and NAME and keyIndexes [0] the shape is
    /// MERGE INTO target A USING source B ON (A.ID=B.ID) WHEN MATCHED THEN UPDATE SET A.NAME=B.NAME
    /// WHEN NOT MATCHED THEN INSERT (ID,NAME) VALUES (B.ID,B.NAME), each name passed through
    /// QuoteIdentifier.
    /// </summary>
    private string BuildMergeSql(string targetName, string sourceName, ItemList<string> columnNames, int[] keyIndexes) {
      TextBuilder on = new TextBuilder();
      TextBuilder sets = new TextBuilder();
      TextBuilder columns = new TextBuilder();
      TextBuilder values = new TextBuilder();

      for (int idx = 0; idx < columnNames.G(); idx++) {
        string column = columnNames.iJ(idx);

        if (columns.f() > 0) {
          columns.tx(",");
        }

        columns.tx(QuoteIdentifier(column));

        bool isKey = false;

        // Linear scan of keyIndexes; break stops at the first match, so a repeated index adds the
        // ON pair only once.
        for (int kdx = 0; kdx < keyIndexes.Length; kdx++) {
          if (keyIndexes[kdx] == idx) {
            isKey = true;

            if (on.f() > 0) {
              on.tx(" AND ");
            }

            on.tx("A.").tx(QuoteIdentifier(column)).tx("=B.").tx(QuoteIdentifier(column));

            break;
          }
        }

        // Key columns never appear in SET, only in ON; the WHEN MATCHED part is appended only when
        // sets.f() is above zero.
        if (!isKey) {
          if (sets.f() > 0) {
            sets.tx(",");
          }

          sets.tx("A.").tx(QuoteIdentifier(column)).tx("=B.")
              .tx(QuoteIdentifier(column));
        }

        if (values.f() > 0) {
          values.tx(",");
        }

        values.tx("B.").tx(QuoteIdentifier(column));
      }

      string mergeSQL = "MERGE INTO " + targetName + " A USING " + sourceName + " B ON (";
      mergeSQL += on.ToString() + ")";
      mergeSQL += sets.f() > 0 ? " WHEN MATCHED THEN UPDATE SET " + sets.ToString() : "";
      mergeSQL += " WHEN NOT MATCHED THEN INSERT (";
      mergeSQL += columns.ToString() + ") VALUES (";
      mergeSQL += values.ToString() + ")";
      return mergeSQL;
    }

    /// <summary>
    /// Requires NameUtil.qp to reject name and NameUtil.TE to match it with db2 or IBM.Data.DB2.
    /// </summary>
    public static bool IsDb2Name(string name) {
      return !NameUtil.qp(name) && (NameUtil.TE(name, "db2") || NameUtil.TE(name, "IBM.Data.DB2"));
    }

    /// <summary>
    /// Overrides the rewriter's type hook so each generic type code becomes a DB2 type name; the
    /// returned array holds type name, length and scale, with empty strings where a part is not
    /// used.
    /// </summary>
    internal sealed class Db2DdlTypeMapper : NameNormalizingRewriter {
      public Db2DdlTypeMapper(bool keepSchema, bool keepCatalog) : base(keepSchema, keepCatalog) {
      }

      protected override string[] GetColumnTypeDefinition(string typeName, string length, string precisionScale, bool allowLongVarChar) {
        string[] res = new string[3];
        res[0] = "";
        res[1] = "";
        res[2] = "";
        int type = SchemaProviderBase.GetDbTypeFromSqlType(typeName);
        // Length and scale text are read through NameUtil.l with -1 as second argument, and -1 is
        // treated below as no value.
        int len = NameUtil.l(length, -1);
        int scale = NameUtil.l(precisionScale, -1);

        switch (type) {
          case 16:
            // && binds tighter than ||, so CLOB is chosen when no length is given, or when long
            // VARCHAR is not allowed and the length exceeds 255: length 300 gives CLOB without
            // allowLongVarChar and VARCHAR 300 with it, while length 50 always gives VARCHAR 50.
            if (len == -1 || !allowLongVarChar && len > 255) {
              res[0] = "CLOB";
            } else {
              res[0] = "VARCHAR";
              res[1] = "" + len;
            }

            break;
          case 11:
            res[0] = "INT";
            break;
          case 8:
            res[0] = "DOUBLE";
            break;
          case 6:
            res[0] = "TIMESTAMP";
            break;
          case 17:
            res[0] = "TIME";
            break;
          case 12:
            res[0] = "BIGINT";
            break;
          case 5:
            res[0] = "DATE";
            break;
          case 7:
            res[0] = "DECIMAL";

            // Precision is clamped to 1..31 and scale to 0..31 and never above precision: length
            // 40 with scale 35 becomes 31 and 31, length 5 with scale 8 becomes 5 and 5, and no
            // length or scale gives 1 and 0.
            if (len < 1) {
              len = 1;
            }

            if (len > 31) {
              len = 31;
            }

            if (scale < 0) {
              scale = 0;
            }

            if (scale > 31) {
              scale = 31;
            }

            if (scale > len) {
              scale = len;
            }

            res[1] = "" + len;
            res[2] = "" + scale;
            break;
          case 1:
            res[0] = "BLOB";
            break;
          case 3:
            res[0] = "SMALLINT";
            break;
          case 15:
            res[0] = "FLOAT";
            break;
          case 10:
            // Codes 3, 10 and 2 all map to SMALLINT.
            res[0] = "SMALLINT";
            break;
          case 2:
            res[0] = "SMALLINT";
            break;
          default:
            // Any code without a case stops the rewrite with an exception naming typeName.
            throw ErrorMessages.CreateException("DB2DataAccess", "The data type {0} is not supported in DDL statement.", typeName);
        }

        return res;
      }
    }
  }
}

/*
 * Adapts the shared schema-provider base to MySQL: it builds the connection string, maps type
 * names and codes, and answers catalog, schema and column queries against sys_ tables. Initialize
 * must run before the other methods, because it fixes tableNameMaxSize, the cap that GetColumns,
 * AlterColumn, MergeTable, CreateTempTable and the nested translator all use to shorten table
 * names. GetColumns builds a parameterised filter and, when the provider flags allow, first loads
 * foreign keys so that ReadColumns can attach a dotted reference to each matching column.
 * MergeTable and CreateTempTable build statements from column metadata or from SHOW CREATE TABLE
 * output, then run them through a.
 */
using System;
using System.Data;

namespace QueryEngine
{
	internal class MySqlSchemaProvider : BaseSchemaProvider {

    #region Members
    /// <summary>
    /// Stays -1 until Initialize replaces it with a value of at most 64. Every caller that shortens
    /// table names reads this field, so any of them that runs before Initialize passes -1 on.
    /// </summary>
    private int tableNameMaxSize = -1;
    #endregion Members

    #region Constructors
    public MySqlSchemaProvider(IConnectionContext context) : base(context) {}
      #endregion Constructors
    
    #region Public Methods
    /// <summary>
    /// The returned options are the same object as the base class's K, so setting P and M here
    /// changes K as well.
    /// </summary>
    public override ConnectionOptions GetConnectionOptions() {
      K = base.GetConnectionOptions();
      K.P = true;
      ConnectionOptions options = K;
      options.M = new string[] {"database", "server"};
      return options;
    }
  
    /// <summary>
    /// Base initialisation runs first, so that t can be used to read the tablenamemaxsize setting.
    /// </summary>
    public override void Initialize() {
      base.Initialize();
      this.tableNameMaxSize = StringHelper.S(t("tablenamemaxsize"), 64);
      // A setting above 64, or exactly -1, becomes 64. For example, 100 becomes 64 and 40 stays
      // 40.
      if (!(this.tableNameMaxSize <= 64 && this.tableNameMaxSize != -1)) {
        this.tableNameMaxSize = 64;
      }
    }
    
    public override CatalogInfo[] GetCatalogs() {
      M();
      S("Invoking getCatalogs()", BaseSchemaProvider.cih);
      CatalogInfo[] catalogs = this.C(base.j("SELECT TABLE_CATALOG FROM sys_catalogs", (ParameterList)null));
      return catalogs;
    }
    
    public override CatalogItem[] GetSchemas(string catalog) {
      M();
      S(StringHelper.gC("Invoking getSchemas({0})", new string[] {catalog}), BaseSchemaProvider.cih);
      // B receives both the sys_schemas rows and the requested catalog, so any narrowing by
      // catalog is done there and not in the SQL.
      CatalogItem[] schemas = B(base.j("SELECT TABLE_SCHEM as TABLE_SCHEMA, TABLE_CAT as TABLE_CATALOG  FROM sys_schemas", (ParameterList)null), catalog);
      return schemas;
    }
    
    public override ColumnDefinition[] GetColumns(string catalog, string schema, string table) {
      M();
      S(StringHelper.gC("Invoking getColumns({0}, {1}, {2})", new string[] {catalog, schema, table}), BaseSchemaProvider.cih);
      try {
        TextBuilder sql = new TextBuilder();
        ParameterList parameters = new ParameterList();
        // The filter is built before the SELECT. The first condition gets WHERE and any later one
        // gets AND, depending on whether sql.p() is still 0. With schema "s" and table "t" the
        // result is " WHERE  SchemaName = @schema AND  TableName = @table".
        if (schema != null) {
          if (sql.p() == 0) {
            sql.Ys(" WHERE ");
          } else {
            sql.Ys(" AND ");
          }

          sql.Ys(" SchemaName = @schema");
          parameters.Add(new QueryParameter2("schema", schema));
        }

        if (table != null) {
          // The table name is shortened to the same cap used elsewhere, so the parameter matches
          // the name under which the table is stored.
          table = BaseSchemaProvider.CC(table, this.tableNameMaxSize);
          if (sql.p() == 0) {
            sql.Ys(" WHERE ");
          } else {
            sql.Ys(" AND ");
          }

          sql.Ys(" TableName = @table");
          parameters.Add(new QueryParameter2("table", table));
        }

        // The SELECT is handed to sE with offset 0 only after the filter text exists, so it comes
        // before the WHERE.
        sql.sE(0, "SELECT * FROM sys_tablecolumns");
        SchemaReader reader = null;
        try {
          ForeignKeyInfo[] foreignKeys = null;
          // Foreign keys are looked up only when bit v is set in x() and a table name is present.
          // Otherwise foreignKeys stays null and ReadColumns attaches no references.
          if ((x() & BaseSchemaProvider.v) > 0) {
            if (!StringHelper.Ev(table)) {
              foreignKeys = GetForeignKeys(catalog, schema, table);
            }
          }
          reader = j(sql.ToString(), parameters);
          return this.ReadColumns(reader, foreignKeys);
        } finally {
          if (reader != null) {
            reader.y();
          }
        }
      } catch(Exception ex) {
        // Any failure, including one from GetForeignKeys, reaches the caller as a
        // ConnectionException that carries the provider label.
        throw new ConnectionException("MySQLDataContext", CryptoException.e(ex));
      }
    }
		
		public override AlterColumnResult AlterColumn(IResultSet results, IQueryClause table, AlterColumnRequest request) {
      AlterColumnRequest alteration = request.U();
      // The value -33 is ~32, so this clears only bit 32 of V. A request with both flags checked
      // here therefore keeps its other changes, and a warning is logged.
      if (alteration.t(1) && alteration.G(32)) {
        alteration.V &= -33;
        L(BaseSchemaProvider.cig, "", "The column data type alteration is disabled.", (string[])null);
      }
      table = BaseSchemaProvider.CS(table, this.tableNameMaxSize);
      AlterColumnResult result = base.AlterColumn(results, table, alteration);
      return result;
    }
    
    public override void MergeTable(IQueryClause source, IQueryClause target) {
      if (!this.U()) {
        throw new ProviderException(ErrorFormatter.B("The merge operation is not supported in {0} data base.", new object[] {GetProviderName()}));
      }
      // Each part of the target (t, L and a) is passed through G before the column lookup. The
      // names used in the statement, however, come from sg applied to the CS-shortened clauses.
      IQueryClause resolvedTarget = new IQueryClause(this.G(target.t()), this.G(target.L()), this.G(target.a()));
      ColumnDefinition[] columns = this.GetColumns(resolvedTarget.t(), resolvedTarget.L(), resolvedTarget.a());
      Off<string> columnNames = new Off<string>();
      Off<int> keyIndexes = new Off<int>();
      int columnCount = columns.Length;
			int i = 0;
      // Collects every column name and the positions of key columns. For columns id (key), name
      // and code (key), the names are [id, name, code] and the keys are [0, 2].
      for (;(i < columnCount);) {
        ColumnDefinition column = columns[i];
        columnNames.Add(column.H());
        if (column.ce()) {
          keyIndexes.Add(i);
        }
				i = (i + 1);
      }

      // Copies the key positions from the growable list into a fixed array for SqlDialect.m.
      int[] keys = new int[keyIndexes.S()];
			i = 0;
      for (;(i < keys.Length);) {
        keys[i] = keyIndexes.PQ(i);
				i = (i + 1);
      }

      string targetName = sg(BaseSchemaProvider.CS(target, this.tableNameMaxSize));
      string sourceName = sg(BaseSchemaProvider.CS(source, this.tableNameMaxSize));
      string statement = SqlDialect.m(targetName, sourceName, columnNames, keys);
      a(new DbCommandRequest(new ColumnCheck(statement, (ColumnSpec)null, StatementKind.MySql), 1), (ParameterList)null, 0);
    }
		
    public override IQueryClause CreateTempTable(IQueryClause original, IQueryClause tempTable, bool dropExisting) {
      IQueryClause result;
      // The temp name is shortened before any statement is built. This means the DROP, the CREATE
      // and the returned clause all use the same name.
      tempTable = BaseSchemaProvider.CS(tempTable, this.tableNameMaxSize);
      IQueryClause resolvedTable = new IQueryClause(this.G(tempTable.t()), this.G(tempTable.L()), this.G(tempTable.a()));
      string tempName = sg(resolvedTable);
      // When dropExisting is true, an existing table with the temp name is removed first, so the
      // CREATE that follows does not collide with it.
      if (dropExisting) {
        a(new DbCommandRequest(new ColumnCheck("DROP TABLE IF EXISTS " + tempName, (ColumnSpec)null, StatementKind.MySql), 1), (ParameterList)null, 0);
      }

      SchemaReader reader = null;
      string createStatement = null;
      try {
        // In MySQL, SHOW CREATE TABLE returns the table's full DDL in a column named "Create
        // Table". That DDL is the template for the copy.
        reader = base.j("SHOW CREATE TABLE " + sg(original), (ParameterList)null);
        if (reader.d()) {
          string originalStatement = reader.H("Create Table");
          // An empty DDL string raises a provider error that names both the temp table and the
          // original table.
          if (StringHelper.Ev(originalStatement)) {
            throw ErrorFormatter.k(GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] {tempName, StringHelper.gL("Unable to retrieve the create table information for the original table '{0}'.", original.S())});
          }

          createStatement = BuildCreateTableStatement(originalStatement, tempName);
        }
      } finally {
        if (reader != null) {
          reader.y();
        }
      }

      // The reader has already been released in finally when the CREATE runs here.
      a(new DbCommandRequest(new ColumnCheck(createStatement, (ColumnSpec)null, StatementKind.MySql), 1), (ParameterList)null, 0);
      result = resolvedTable;
      return result;
    }
		
    protected internal override string GetProviderName() {
      string name = "MySQL";
      return name;
    }
    
    protected internal override ProviderFactory GetProviderFactory(string providerName, string connectionString, AliasMap<string, string> properties) {
      // The factory is chosen by a fixed invariant name. providerName, connectionString and
      // properties are not consulted.
      ProviderFactory factory = ProviderFactory.p("System.Data.CData.MySQL");
      return factory;
    }
    
    protected internal override NameMapperBase CreateTranslator() {
      // The translator receives the current cap, so creating it before Initialize gives it -1.
      NameMapperBase translator = new MySqlSchemaProvider.MySqlValueTranslator(this, this.tableNameMaxSize, false, true);
      return translator;
    }
    
    protected internal override string BuildConnectionString(AliasMap<string, string> properties) {
      TextBuilder builder = new TextBuilder();
      string server = properties.U("server");
      // Server and port are required and throw when null or empty. Database, user and password are
      // appended only when non-empty. For server "db1" and port "3306" with nothing else set, the
      // result is "Server=db1;Port=3306;".
      if (server == null || !(server.Length > 0)) {
        throw new ConnectionException("MySQL", "You must provide a server to connect.");
      }

      builder.Ys("Server=").Ys(server).Ys(";");
      string port = properties.U("port");
      if (port == null || !(port.Length > 0)) {
        throw new ConnectionException("MySQL", "To connect please provide a value for port.");
      }

      builder.Ys("Port=").Ys(port).Ys(";");
      string database = properties.U("database");
      if (database != null && database.Length > 0) {
        builder.Ys("Database=").Ys(database).Ys(";");
      }

      string user = properties.U("user");
      if (user != null && user.Length > 0) {
        builder.Ys("User=").Ys(user).Ys(";");
      }

      string password = properties.U("password");
      if (password != null && password.Length > 0) {
        builder.Ys("Password=").Ys(password).Ys(";");
      }

      string connectionString = builder.ToString();
      return connectionString;
    }
  
    protected internal override string GetLastInsertIdQuery(string columnName, string catalog, string schema, string table) {
      // LAST_INSERT_ID() is MySQL's function for the last generated auto-increment value. It is
      // aliased to the requested column in backticks, so "id" gives SELECT LAST_INSERT_ID() AS
      // `id`.
      string format = "SELECT LAST_INSERT_ID() AS `{0}`";
      return StringHelper.gC(format, new string[] {columnName});
    }
    
    protected internal override object ConvertValue(object value, int typeCode, int index) {
      object result;
      // Only DateTimeValue instances are converted, using the provider's b. All other values pass
      // through unchanged.
      if (value is DateTimeValue) {
        result = BaseSchemaProvider.i((DateTimeValue)value, this.b);
      } else {
        result = value;
      }
      return result;
    }
      
    protected internal override int GetDbTypeCode(string typeName) {
      int typeCode;
      // The codes 12 and 11 match the Port values of the BIGINT and INT entries in
      // BuildTypeMappings. Any other name falls through to the base mapping.
      if (StringHelper.mK(typeName, "bit")) {
        typeCode = 12;
      } else if (StringHelper.mK(typeName, "mediumint")) {
        typeCode = 11;
      } else {
        typeCode = base.GetDbTypeCode(typeName);
      }
      return typeCode;
    }
    
    #endregion Public Methods
    #region Private Methods
    private string BuildCreateTableStatement(string originalStatement, string tableName) {
      // p consumes CREATE and then TABLE, and r advances the parser with SqlDialect.NR(). The text
      // from position q() onward is taken from the original statement and put after the new name,
      // so everything the parser has passed over is replaced.
      ReferenceParser parser = new ReferenceParser(originalStatement);
      parser.p("CREATE");
      parser.p("TABLE");
      TokenRewriter.r(parser, SqlDialect.NR());
      string statement = "CREATE TABLE " + tableName + " " + TextUtil.M(originalStatement, parser.q());
      string result = statement;
      return result;
    }
    #endregion
    #region Protected Methods

    protected internal override object ReadValue(IDataReader reader, int ordinal, int dataType) {
      object value;
      // Code 6 is the Port value of the DATETIME entry below. Those columns are read through i
      // with the provider's b, like DateTimeValue in ConvertValue.
      if (dataType == 6) {
        value = BaseSchemaProvider.i(reader, ordinal, this.b);
      } else {
        value = base.ReadValue(reader, ordinal, dataType);
      }
      return value;
    }
    
    protected internal override NodeList BuildTypeMappings() {
      // Each entry stores the type name in Database, a code in Port, a format in Username, and the
      // names that fill its placeholders in Password. For example, VARCHAR({0}) is filled by
      // "length".
      NodeList mappings = new NodeList();
      SchemaOptions varcharType = new SchemaOptions();
      varcharType.Database = "VARCHAR";
      varcharType.Port = 16;
      varcharType.Flags = 255;
      varcharType.Username = "VARCHAR({0})";
      varcharType.Password = "length";
      varcharType.DataSource = "VARCHAR";
      varcharType.Pooling = false;
      varcharType.Enabled = true;
      varcharType.Alias = null;
      varcharType.Extra = null;
      mappings.Add(varcharType);
      // LONGTEXT shares Port 16 and DataSource VARCHAR with the entry above. It differs in Flags
      // and Pooling.
      SchemaOptions longTextType = new SchemaOptions();
      longTextType.Database = "LONGTEXT";
      longTextType.Port = 16;
      longTextType.Flags = int.MaxValue;
      longTextType.Username = "LONGTEXT";
      longTextType.Password = null;
      longTextType.DataSource = "VARCHAR";
      longTextType.Pooling = true;
      longTextType.Enabled = true;
      longTextType.Alias = null;
      longTextType.Extra = null;
      mappings.Add(longTextType);
      SchemaOptions bitType = new SchemaOptions();
      bitType.Database = "BIT";
      bitType.Port = 3;
      bitType.Flags = 5;
      bitType.Username = "BIT";
      bitType.Password = null;
      bitType.DataSource = "BIT";
      bitType.Pooling = true;
      bitType.Enabled = true;
      bitType.Alias = null;
      bitType.Extra = null;
      mappings.Add(bitType);
      SchemaOptions longBlobType = new SchemaOptions();
      longBlobType.Database = "LONGBLOB";
      longBlobType.Port = 1;
      longBlobType.Flags = int.MaxValue;
      longBlobType.Username = "LONGBLOB";
      longBlobType.Password = null;
      longBlobType.DataSource = "BINARY";
      longBlobType.Pooling = true;
      longBlobType.Enabled = true;
      longBlobType.Alias = null;
      longBlobType.Extra = null;
      mappings.Add(longBlobType);
      SchemaOptions bigIntType = new SchemaOptions();
      bigIntType.Database = "BIGINT";
      bigIntType.Port = 12;
      bigIntType.Flags = 19;
      bigIntType.Username = "BIGINT";
      bigIntType.Password = null;
      bigIntType.DataSource = "BIGINT";
      bigIntType.Pooling = true;
      bigIntType.Enabled = true;
      bigIntType.Alias = null;
      bigIntType.Extra = null;
      mappings.Add(bigIntType);
      SchemaOptions intType = new SchemaOptions();
      intType.Database = "INT";
      intType.Port = 11;
      intType.Flags = 10;
      intType.Username = "INT";
      intType.Password = null;
      intType.DataSource = "INTEGER";
      intType.Pooling = true;
      intType.Enabled = true;
      intType.Alias = null;
      intType.Extra = null;
      mappings.Add(intType);
      SchemaOptions smallIntType = new SchemaOptions();
      smallIntType.Database = "SMALLINT";
      smallIntType.Port = 10;
      smallIntType.Flags = 5;
      smallIntType.Username = "SMALLINT";
      smallIntType.Password = null;
      smallIntType.DataSource = "SMALLINT";
      smallIntType.Pooling = true;
      smallIntType.Enabled = true;
      smallIntType.Alias = null;
      smallIntType.Extra = null;
      mappings.Add(smallIntType);
      SchemaOptions floatType = new SchemaOptions();
      floatType.Database = "FLOAT";
      floatType.Port = 15;
      floatType.Flags = 24;
      floatType.Username = "FLOAT";
      floatType.Password = null;
      floatType.DataSource = "FLOAT";
      floatType.Pooling = true;
      floatType.Enabled = true;
      floatType.Alias = null;
      floatType.Extra = null;
      mappings.Add(floatType);
      SchemaOptions doubleType = new SchemaOptions();
      doubleType.Database = "DOUBLE";
      doubleType.Port = 8;
      doubleType.Flags = 53;
      doubleType.Username = "DOUBLE";
      doubleType.Password = null;
      doubleType.DataSource = "DOUBLE";
      doubleType.Pooling = true;
      doubleType.Enabled = true;
      doubleType.Alias = null;
      doubleType.Extra = null;
      mappings.Add(doubleType);
      // DECIMAL is the only entry with Enabled set to false and with Alias and Extra set. Its
      // format takes two values, precision and scale.
      SchemaOptions decimalType = new SchemaOptions();
      decimalType.Database = "DECIMAL";
      decimalType.Port = 7;
      decimalType.Flags = 65;
      decimalType.Username = "DECIMAL({0}, {1})";
      decimalType.Password = "precision, scale";
      decimalType.DataSource = "DECIMAL";
      decimalType.Pooling = true;
      decimalType.Enabled = false;
      decimalType.Alias = "30";
      decimalType.Extra = "0";
      mappings.Add(decimalType);
      SchemaOptions dateType = new SchemaOptions();
      dateType.Database = "DATE";
      dateType.Port = 5;
      dateType.Flags = 3;
      dateType.Username = "DATE";
      dateType.Password = null;
      dateType.DataSource = "DATE";
      dateType.Pooling = true;
      dateType.Enabled = true;
      dateType.Alias = null;
      dateType.Extra = null;
      mappings.Add(dateType);
      SchemaOptions timeType = new SchemaOptions();
      timeType.Database = "TIME";
      timeType.Port = 17;
      timeType.Flags = 5;
      timeType.Username = "TIME";
      timeType.Password = null;
      timeType.DataSource = "TIME";
      timeType.Pooling = true;
      timeType.Enabled = true;
      timeType.Alias = null;
      timeType.Extra = null;
      mappings.Add(timeType);
      SchemaOptions dateTimeType = new SchemaOptions();
      dateTimeType.Database = "DATETIME";
      dateTimeType.Port = 6;
      dateTimeType.Flags = 8;
      dateTimeType.Username = "DATETIME";
      dateTimeType.Password = null;
      dateTimeType.DataSource = "TIMESTAMP";
      dateTimeType.Pooling = true;
      dateTimeType.Enabled = true;
      dateTimeType.Alias = null;
      dateTimeType.Extra = null;
      mappings.Add(dateTimeType);
      return mappings;
    }
    #endregion
    #region Private Methods

    private ColumnDefinition[] ReadColumns(SchemaReader reader, ForeignKeyInfo[] foreignKeys) {
      // Rows are turned into ColumnDefinition objects in the order the reader returns them.
      Off<ColumnDefinition> columns = new Off<ColumnDefinition>();
      IdentifierCaseSettings quoter = IdentifierCaseSettings.c;
      while (reader.d()) {
        string catalogName = reader.H("CatalogName");
        string schemaName = reader.H("SchemaName");
        string tableName = reader.H("TableName");
        string columnName = reader.H("ColumnName");
        int length = reader.j("Length", 2000);
        int dataType = reader.j("DataType", -99);
        // Code 3 is the Port of the BIT mapping. Such columns always get length 1, whatever the
        // row says.
        if (dataType == 3) {
          length = 1;
        }

        string reference = null;
        if (foreignKeys != null) {
          // Only the first foreign key whose M matches the column name is used. The reference is
          // three quoted parts joined by dots: C or X (depending on useSchemas), then T, then o.
          for (int i = 0; i < foreignKeys.Length; i++) {
            ForeignKeyInfo foreignKey = foreignKeys[i];
            if (StringHelper.mK(foreignKey.M, columnName)) {
              TextBuilder builder = new TextBuilder();
              if (useSchemas) {
                builder.Ys(quoter.a(foreignKey.C));
              } else {
                builder.Ys(quoter.a(foreignKey.X));
              }

              builder.Ys(".").Ys(quoter.a(foreignKey.T));
              builder.Ys(".").Ys(quoter.a(foreignKey.o));
              reference = builder.ToString();
              break;
            }
          }
        }

        // The extra properties form a name-then-value pair: "SystemDataType" followed by the QP
        // form of the numeric type code.
        Off<string> extraProperties = new Off<string>();
        extraProperties.Add("SystemDataType");
        extraProperties.Add(BaseSchemaProvider.QP(dataType));
        // Only IsNullable goes through StringHelper.mg, with false passed in. The other flags come
        // straight from reader.i.
        columns.Add(new ColumnDefinition(reader.B("Ordinal"), catalogName, schemaName, tableName, columnName, dataType, 0, length, reader.B("NumericPrecision"), reader.B("NumericScale"), reader.i("IsGeneratedColumn"), true, reader.i("IsHidden"), StringHelper.mg(reader.H("IsNullable"), false), reader.i("IsReadOnly"), reader.i("IsKey"), reader.i("IsAutoIncrement"), reader.H("Description"), reference, extraProperties));
      }

      ColumnDefinition[] result = columns.a(typeof(ColumnDefinition));
      return result;
    }
    
    private ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table) {
      ForeignKeyInfo[] result;
      TextBuilder sql = new TextBuilder();
      ParameterList parameters = new ParameterList();
      sql.Ys("SELECT * FROM SYS_KEYCOLUMNS WHERE IsForeignKey = TRUE");
      // useSchemas decides whether the lookup is filtered by catalog or by schema. Both filters
      // apply only when their argument is non-null. The same flag decides which referenced name is
      // kept for each key.
      if (!useSchemas) {
        if (catalog != null) {
          sql.Ys(" AND CatalogName = @catalog");
          parameters.Add(new QueryParameter2("catalog", catalog));
        }
      } else if (schema != null) {
        sql.Ys(" AND SchemaName = @schema");
        parameters.Add(new QueryParameter2("schema", schema));
      }

      if (table != null) {
        sql.Ys(" AND TableName = @table");
        parameters.Add(new QueryParameter2("table", table));
      }

      SchemaReader reader = null;
      try {
        reader = j(sql.ToString(), parameters);
        Off<ForeignKeyInfo> keys = new Off<ForeignKeyInfo>();
        while (reader.d()) {
          string columnName = reader.H("ColumnName");
          // Only one of the two referenced names is read; the other is stored as null. ReadColumns
          // later picks C or X according to the same flag.
          string referencedCatalog = useSchemas ? null : reader.H("ReferencedCatalogName");
          string referencedSchema = useSchemas ? reader.H("ReferencedSchemaName") : null;
          string referencedTable = reader.H("ReferencedTableName");
          string referencedColumn = reader.H("ReferencedColumnName");
          keys.Add(new ForeignKeyInfo(columnName, referencedCatalog, referencedSchema, referencedTable, referencedColumn));
        }

        result = keys.a(typeof(ForeignKeyInfo));
      } finally {
        if (reader != null) {
          reader.y();
        }
      }

      return result;
    }
    #endregion Private Methods

    #region Public static Methods

    public static bool IsMySqlProvider(string providerName) {
      // An empty providerName is rejected first. Otherwise the name is tested with mW against
      // "mysql" and against the factory name used in GetProviderFactory.
      bool isMySql = !StringHelper.Ev(providerName) && (StringHelper.mW(providerName, "mysql") || StringHelper.mW(providerName, "System.Data.CData.MySQL"));

      return isMySql;
    }
    #endregion Public static Methods
    #region Fields
    /// <summary>
    /// Static, so its value is shared by every instance. It steers GetForeignKeys and the building
    /// of references in ReadColumns.
    /// </summary>
    private static bool useSchemas = true;

    #endregion Fields
     
    private sealed class MySqlValueTranslator : NameMapperBase {
      
      #region Constructors
      public MySqlValueTranslator(BaseSchemaProvider provider, int maxTableNameSize, bool firstOption, bool secondOption) : base(provider, firstOption, secondOption) {
        this.maxTableNameSize = maxTableNameSize;
      }
      #endregion Constructors

      #region Protected Methods

      protected override INode Translate(INode node) {
        INode result;
        // Only column expressions that have a table clause are rewritten. A new node is built only
        // when CS returns a different object, because the code treats the same reference as
        // meaning the name was not shortened.
        if (node is ColumnExpr && node.vl() != null) {
          IQueryClause table = BaseSchemaProvider.CS(node.vl(), this.maxTableNameSize);
          if (table != node.vl()) {
            if (node is NameAdapter) {
              node = new NameAdapter(table);
            } else if (node.vZ()) {
              node = new ColumnExpr(table, node.C(), node.S(), node.vT());
            } else {
              node = new ColumnExpr(table, node.C(), node.vT());
            }
          }
        }
        
        result = base.Translate(node);
        return result;
      }
      
      protected override IQueryClause Translate(IQueryClause clause) {
        IQueryClause shortened = BaseSchemaProvider.CS(clause, this.maxTableNameSize);
        IQueryClause result;
        // Both branches hand base.Translate the result of CS, because the else branch runs only
        // when that result is the same object as clause.
        if (shortened != clause) {
          result = base.Translate(shortened);
        } else {
          result = base.Translate(clause);
        }
        return result;
      }

      #endregion Protected Methods

      #region Fields
      /// <summary>
      /// Set by the constructor from the provider's tableNameMaxSize when the translator is
      /// created. The -1 initial value is always overwritten there.
      /// </summary>
      private int maxTableNameSize = -1;

      #endregion Fields
    }
	}
}

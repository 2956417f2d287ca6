/*
 * Adapts the generic data access layer to SQL Server reached over ODBC, plus a configurable mock
 * provider and a small int pair holder. SqlServerOdbcProvider reads column metadata with catalog
 * queries whose shape depends on np().G, and turns each result row into a ColumnInfo. It also
 * turns statements into SQL text: renames become sp_rename calls, and other statements are parsed,
 * formatted and, when both limit and offset are set, wrapped in a ROW_NUMBER query.
 * MockDataProvider serves preset results from public fields, records calls through Ha.K and is
 * kept in a static registry keyed by lowercase mock name.
 */
using System;

using ConnectionProperties;

namespace ConnectionProperties
{
	using ConnectionProperties;

	
	/// <summary>
	/// Provider whose metadata and SQL generation target SQL Server, with identifiers quoted in
	/// square brackets.
	/// </summary>
	internal class SqlServerOdbcProvider : HC
	{
		public SqlServerOdbcProvider(ConnectionInfo connection)
			: base(connection)
		{
		}

        /// <summary>
        /// Builds one metadata query, runs it with six positional parameters and converts the rows;
        /// the column argument plays no part in the filter.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            Initialize();
            R(global::ConnectionProperties.PropertyNameValidator.hz("Invoking getColumns({0}, {1}, {2})", new string[] {
            catalog,
            schema,
            table
        }), GenericDataAccess.bmr);
            // With a catalog given, the views are read from that catalog, for example Sales yields
            // the prefix [Sales]. before INFORMATION_SCHEMA.
            string catalogPrefix = global::ConnectionProperties.PropertyNameValidator.aE(catalog) ? "" : FormatIdentifier(catalog) + ".";
            ParameterCache parameters = new ParameterCache();
            // Each filter value is added twice and in this order because every test in the where
            // clause uses two positional placeholders.
            parameters.Add(new ParameterDefinition("", catalog));
            parameters.Add(new ParameterDefinition("", catalog));
            parameters.Add(new ParameterDefinition("", schema));
            parameters.Add(new ParameterDefinition("", schema));
            parameters.Add(new ParameterDefinition("", table));
            parameters.Add(new ParameterDefinition("", table));
            // A null argument makes its own test true, so a null schema returns columns from every
            // schema.
            string whereClause = "where (TABLE_CATALOG=? or ? is null) and (TABLE_SCHEMA=? or ? is null) and (TABLE_NAME=? or ? is null)";
            SqlTextBuilder queryBuilder = new SqlTextBuilder();
            // For np().G of 8 or less the key and identity flags come from sysconstraints,
            // sysindexkeys and syscolumns; this form has no IS_HIDDEN column.
            if(np().G <= 8) {
                queryBuilder
                    .SS("SELECT ")
                    .SS("c.*, ")
                    .SS("pk.IS_IDENTITY AS IS_IDENTITY, ")
                    .SS("pk.IS_KEY AS IS_KEY, ")
                    .SS("cc.IS_COMPUTED AS IS_COMPUTED ")
                    .SS("FROM ").SS(catalogPrefix + "INFORMATION_SCHEMA.COLUMNS c ")
                    .SS("WITH (NOLOCK) ")
                    .SS("LEFT JOIN ")
                    .SS("(SELECT * FROM ")
                        .SS("(SELECT c.id AS TABLE_ID, ")
                        .SS("c.name AS COLUMN_NAME, ")
                        .SS("CASE WHEN c.status & 128 = 128 THEN 1 ")
                            .SS("ELSE null ")
                        .SS("END AS IS_IDENTITY, ")
                        .SS("CASE WHEN cs.status & 5 = 5 THEN 0 ")
                            .SS("WHEN cs.status & 4 = 4 THEN 0 ")
                            .SS("WHEN cs.status & 3 = 3 THEN 0 ")
                            .SS("WHEN cs.status & 2 = 2 THEN 0 ")
                            .SS("WHEN cs.status & 1 = 1 THEN 1 ")
                        .SS("END AS IS_KEY ")
                        .SS("FROM sysconstraints AS cs ")
                        .SS("WITH (NOLOCK) ")
                        .SS("INNER JOIN sysindexkeys AS ik ")
                        .SS("WITH (NOLOCK) ")
                        .SS("ON cs.id = ik.id ")
                        .SS("INNER JOIN syscolumns AS c ")
                        .SS("WITH (NOLOCK) ")
                        .SS("ON ik.id = c.id ")
                        .SS("AND ik.colid = c.colid) AS ccs ")
                    .SS("WHERE ccs.IS_KEY = 1) AS pk ")
                    .SS("ON pk.COLUMN_NAME = c.COLUMN_NAME ")
                    .SS("AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
                    .SS("LEFT JOIN ")
                    .SS("(SELECT c.id AS TABLE_ID, ")
                        .SS("c.name AS COLUMN_NAME, ")
                        .SS("c.iscomputed AS IS_COMPUTED ")
                        .SS("FROM syscolumns AS c ")
                        .SS("WITH (NOLOCK) ")
                        .SS("WHERE c.iscomputed = 1) AS cc ")
                    .SS("ON cc.COLUMN_NAME = c.COLUMN_NAME ")
                    .SS("AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
                    .SS(whereClause);             
            } else {
                // Otherwise keys come from primary key constraints joined to their index columns,
                // and IS_HIDDEN is always reported as 0.
                queryBuilder
                    .SS("SELECT ")
                    .SS("c.*, ")
                    .SS("pk.IS_IDENTITY AS IS_IDENTITY, ")
                    .SS("pk.IS_KEY AS IS_KEY, ")
                    .SS("cc.IS_COMPUTED AS IS_COMPUTED, ")
                    .SS("cc.IS_HIDDEN AS IS_HIDDEN ")
                    .SS("FROM ").SS(catalogPrefix + "INFORMATION_SCHEMA.COLUMNS c ")
                    .SS("WITH (NOLOCK) ")
                    .SS("LEFT JOIN ")
                    .SS("(SELECT ")
                            .SS("c.object_id AS TABLE_ID, ")
                            .SS("c.name AS COLUMN_NAME, ")
                            .SS("c.is_identity AS IS_IDENTITY, ")
                            .SS("1 AS IS_KEY ")
                        .SS("FROM ").SS(catalogPrefix + "sys.key_constraints kc ")
                        .SS("WITH (NOLOCK) ")
                        .SS("INNER JOIN ").SS(catalogPrefix + "sys.index_columns ic ")
                        .SS("WITH (NOLOCK) ")
                        .SS("ON ")
                        .SS("kc.parent_object_id = ic.object_id ")
                        .SS("AND kc.unique_index_id = ic.index_id ")
                        .SS("INNER JOIN ").SS(catalogPrefix + "sys.columns AS c ")
                        .SS("WITH (NOLOCK) ")
                        .SS("ON ")
                        .SS("ic.object_id = c.object_id ")
                        .SS("AND ic.column_id = c.column_id ")
                        .SS("WHERE kc.type = 'PK') AS pk ")
                    .SS("ON ")
                        .SS("pk.COLUMN_NAME = c.COLUMN_NAME ")
                        .SS("AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
                    .SS("LEFT JOIN ")
                    .SS("(SELECT ")
                        .SS("c.object_id AS TABLE_ID, ")
                        .SS("c.name AS COLUMN_NAME, ")
                        .SS("c.is_computed AS IS_COMPUTED, ")
                        .SS("0 AS IS_HIDDEN ")
                        .SS("FROM ")
                        .SS(catalogPrefix).SS("sys.columns c ")
                        .SS("WITH (NOLOCK) ")
                        .SS("WHERE IS_COMPUTED = 1 ")
                        .SS(") AS cc ")
                    .SS("ON ")
                        .SS("cc.COLUMN_NAME = c.COLUMN_NAME ")
                        .SS("AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
                    .SS(whereClause);
            }

            // The reader is handed to s with an empty name list and the caller's catalog, schema
            // and table, which become the defaults in CreateColumnInfo.
            DataRowReader reader = y(queryBuilder.ToString(), parameters);
            return this.s(reader, new ItemList2<string>(), catalog, schema, table);
        }

        /// <summary>
        /// Renames of tables and columns become sp_rename calls; every other statement is parsed,
        /// formatted with SQL Server settings and run through BuildPagedQuery.
        /// </summary>
        public override string GenerateRenameSql(ParameterSetSource statement)
        {
            if(statement != null && statement is RenameTarget) {
                RenameTarget rename = (RenameTarget)statement;
                if(rename.D() is TableObject) {
                    TableObject targetTable = (TableObject)rename.D();
                    // Both names go inside N'...' literals, so EscapeQuotes doubles any single
                    // quote; a table rename passes the quoted old name and the new name through K.
                    return global::ConnectionProperties.PropertyNameValidator.hz("EXEC sp_rename N'{0}', N'{1}'", new string[] {
                        EscapeQuotes(QuoteTableName(rename.uG())),
                        EscapeQuotes(K(targetTable.K().s()))
                    });
                } else if(rename.D() is ColumnObject) {
                    ColumnObject targetColumn = (ColumnObject)rename.D();
                    // The old column is written as table.column, and the third argument tells
                    // sp_rename that a column is being renamed.
                    string sourceColumn = EscapeQuotes(QuoteTableName(rename.uG()) + "." + bod.s(EncodeIdentifier(targetColumn.g().P())));
                    return global::ConnectionProperties.PropertyNameValidator.hz("EXEC sp_rename N'{0}', N'{1}', 'COLUMN'", new string[] {
                        sourceColumn,
                        EscapeQuotes(K(targetColumn.D().P()))
                    });
                }
            } else if(statement != null && statement is FetchContext) {
			    // Rejected up front when y() is above zero and np().G is below 10, matching the
			    // message about OFFSET.
			    if(((ElementNode)(FetchContext)statement).y() > 0 && np().G < 10) throw GD("The SQLServer 2005 and below does not support OFFSET keyword.");
            }

            SqlParser parser = new SqlParser(statement);

            // When CreateQueryContext returns a context, it gets the parser before formatting,
            // letting it act on the parsed statement.
            if(CreateQueryContext() != null) CreateQueryContext().WA(parser);

            // SystemVariableFormatter lets @@ variables pass through as written instead of being
            // treated as ordinary identifiers.
            SqlFormatter2 formatter = SqlFormatter2.R(SystemVariableFormatter.Instance);

            IdentifierCaseSettings settings = bod.s();
            settings.P(true);
            settings.i(true);
            formatter.P(settings);

            formatter.F(parser.U());
            string sql = formatter.R();

            // The formatted text is parsed again so BuildPagedQuery can inspect its limit, offset
            // and ordering.
            return BuildPagedQuery(SqlParser.g(sql), bod, IdentifierEncoder.nk());
        }

        protected internal override DbCommand2 CreateQueryContext()
        {
            return new DbCommand2(this, true, true);
        }

        protected internal override RoutineInfo GetProcedureInfo(DataRowReader row, string catalog, string defaultSchema)
        {
            // Procedures in the sys schema are skipped by returning null; other rows give the
            // routine type and a name without its suffix.
            string schema = row.j("PROCEDURE_SCHEM", defaultSchema);
            
            if(PropertyNameValidator.KR("sys", schema)) return null;
            else {
                string procedureName = row.K("PROCEDURE_NAME");
                string routineType = null;
                // The type is chosen from the last character only: a name ending in 1 is reported
                // as PROCEDURE, any other ending as FUNCTION.
                if(PropertyNameValidator.KS("1", procedureName.ToCharArray()[procedureName.Length - 1].ToString())) {
                    routineType = "PROCEDURE";
                } else {
                    routineType = "FUNCTION";
                }

                // The last two characters are cut off, so a name such as Load;1 of length 6
                // becomes Load.
                return new RoutineInfo(
                    catalog,
                    schema,
                    procedureName.Trim().Substring(0, procedureName.Length - 2), 
                    routineType,
                    null, 
                    null);
            }
        }

        protected internal override ColumnInfo CreateColumnInfo(DataRowReader row, ItemList2<string> columnNames, 
            string defaultCatalog, string defaultSchema, string defaultTable)
        {
            // Row values win over the given defaults, which fill in when the row lacks them.
            string catalog = row.j("table_catalog", defaultCatalog);
            string schema = row.j("table_schema", defaultSchema);
            string table = row.j("table_name", defaultTable);
            string columnName = row.K("column_name");
            string dataTypeName = row.K("data_type");
            // Identity counts only when is_identity is above zero; the older query returns null
            // there, which falls back to 0.
            bool isIdentity = row.E("is_identity", 0) > 0;
            bool isComputed = row.Q("IS_COMPUTED") > 0;
            bool isHidden = row.Q("IS_HIDDEN") > 0;
            // Nested defaults pick the first available precision or length: datetime precision,
            // then numeric precision, then maximum character length, and 2000 when none is
            // present.
            int size = row.E("datetime_precision", 
                row.E("numeric_precision",
                row.E("character_maximum_length", 2000)));
            int dataType = MapDataType(dataTypeName);
            // A key needs exactly 1 in IS_KEY; null from the left join uses the default 0.
            bool isKey = row.E("IS_KEY", 0) == 1;

            // A negative size for code 16, such as -1 from character_maximum_length, is widened to
            // int.MaxValue.
            if(dataType == 16 && size < 0) size = int.MaxValue;

            bool isReadOnly = row.T("ISREADONLY");
            // Identity columns are always read-only, whatever ISREADONLY says.
            if(isIdentity) isReadOnly = true;

            string literalType = FormatLiteral(-99, row.K("data_type"));
            PropertyMap properties = new PropertyMap();

            ItemList2<string> attributes = new ItemList2<string>();
            attributes.Add("SystemDataType");
            attributes.Add(GenericDataAccess.GE(dataType));
            attributes.Add("isSearchable");
            attributes.Add(literalType);
            // Code 3, which bit maps to, always gets size 1, overriding the precision chain.
            if(dataType == 3) size = 1;

            return new ColumnInfo(row.Q("ordinal_position"), catalog, schema, table, columnName,
                dataType, 0, size, DefaultNames.R(dataType, size), row.Q("numeric_scale"), isComputed, 
                true, isHidden, PropertyNameValidator.Kp(row.K("is_nullable"), false), isReadOnly, isKey, isIdentity,
                null, null, attributes);    
        }

        public override string GetProviderName()
        {
            return "SQLServerODBC";
        }

        protected internal override DriverFactory CreateSchemaReader(string provider, string connectionString, ContextVariables<string, string> properties)
        {
            return new aET();
        }

        

        /// <summary>
        /// Brackets the catalog through EncodeIdentifier and then passes the result to bod.s; used
        /// to build the catalog prefix in GetColumns.
        /// </summary>
        public string FormatIdentifier(string catalog)
        {
            string encoded = this.EncodeIdentifier(catalog);
            string quoted = bod.s(encoded);
            return quoted;
        }


        /// <summary>
        /// True only when aE does not hold for the value and KS matches it against
        /// System.Data.Odbc:SQLServer.
        /// </summary>
        public static bool IsSqlServer(string catalog)
        {
            return !PropertyNameValidator.aE(catalog) && PropertyNameValidator.KS(catalog, "System.Data.Odbc:SQLServer");
        }

        /// <summary>
        /// Wraps a select that has both a limit and an offset in a ROW_NUMBER query; any other
        /// statement is formatted as it stands.
        /// </summary>
        private string BuildPagedQuery(SqlParser parser, IdentifierCaseSettings settings, SqlTranslatorBase translator)
        {
            ElementNode select = parser.a();

			SqlFormatter2 formatter = SqlFormatter2.R(translator);
            formatter.P(settings);

            // Both values must be above zero; a limit with no offset, or an offset with no limit,
            // takes the plain path.
            if(select != null && select.T() > 0 && select.y() > 0) {
                // ROW_NUMBER needs an ordering, so a paged select with no order items throws.
                if(select.uV().F() <= 0) throw new Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
                int offset = select.y();
                int limit = select.T();

                // N is called twice; the later call, which sets the limit as an integer literal,
                // is the last value written.
                select.N(new ColumnDefinition(FilterOperator.Integer, ((select.T() + offset)).ToString()));
                select.N(new ColumnDefinition(FilterOperator.Integer, (limit).ToString()));

                SqlTextBuilder queryBuilder = new SqlTextBuilder();

                ColumnCollection<ColumnDefinition2> columnList = select.ut();
                // Every column is listed again under the outer and inner aliases, so both layers
                // expose the same names.
                queryBuilder
                    .SS("SELECT ")
                        .SS(this.BuildColumnList(columnList, "RowConstrainedResult", settings))
                    .SS(" FROM ")
                        .SS("(SELECT ROW_NUMBER() OVER (")
                        .SS(this.BuildOrderByClause(select, settings))
                        .SS(") AS RowNum, ");

                    
                        queryBuilder.SS(this.BuildColumnList(columnList, "InnerQueryResult", settings))
                        .SS(" FROM ");
                        // hp, N and U are set to null on the inner select before it is formatted,
                        // so the row window is applied only by the outer WHERE.
                        ElementNode innerSelect = (ElementNode)select.up();
                        innerSelect.hp(null);
                        innerSelect.N(null);
                        innerSelect.U(null);
                        queryBuilder.SS("(").SS(formatter.Re(innerSelect))
                        .SS(") AS InnerQueryResult");
                        
                    
                    // Offset 20 and limit 10 give RowNum >= 21 AND RowNum < 31, which is rows 21
                    // through 30 in order.
                    queryBuilder.SS(") AS RowConstrainedResult ")
                    .SS("WHERE RowNum >= ").SS((offset + 1))
                    .SS(" AND RowNum < ").SS((limit + offset + 1))
                    .SS(" ORDER BY RowNum");

                return queryBuilder.ToString();
            } else {
			    return formatter.Re(parser.U());
            }
        }

        /// <summary>
        /// Returns the value unchanged when aE holds; otherwise doubles each single quote, so
        /// O'Neil becomes O''Neil for use inside a string literal.
        /// </summary>
        private string EscapeQuotes(string value)
        {
            if(PropertyNameValidator.aE(value)) return value;

            SqlTextBuilder builder = new SqlTextBuilder();

            for(int p = 0; p < value.Length; p++) {
                char current = value[p];
                if(current == '\'') builder.SS(current);
                builder.SS(current);
            }
            
            return builder.ToString();
        }

        private string EncodeIdentifier(string value)
        {
			try {
                // On any error the failure is logged through D and the raw value is returned, so
                // callers always get a string back.
                return IdentifierEncoder.nk().FormatReplacement(value, "[", "]");
            } catch(Exception ex) {
				D(GenericDataAccess.bmr, "Unable to encode identity '{0}' string. Error: {1}", new string[] { value, ex.Message });
				return value;
            }
        }

        /// <summary>
        /// Joins each column as alias.column with comma separators, each part passed through
        /// settings.c; columns a and b under alias T give T.a, T.b.
        /// </summary>
        private string BuildColumnList(ColumnCollection<ColumnDefinition2> columnList, string alias, IdentifierCaseSettings settings)
        {
            SqlTextBuilder builder = new SqlTextBuilder();

            //columns
			ColumnDefinition2 column;
            ColumnEnumerator2<ColumnDefinition2> enumerator = columnList.c();
            try
			{
                while(enumerator.MoveNext())
                {
                    column = enumerator.Current;
                    if(builder.H() > 0) builder.SS(", ");
                    builder.SS(settings.c(alias))
                        .SS(".")
                        .SS(settings.c(column.y()));
                }
            }
			finally
			{
			    // The enumerator is disposed in finally, so it is released even when settings.c
			    // throws partway.
			    if(enumerator!=null) ((IDisposable)enumerator).Dispose();
			}

            return builder.ToString();
        }


        private string BuildOrderByClause(ElementNode select, IdentifierCaseSettings settings)
        {

            string orderBy = "ORDER BY ";
            int p = 0;

            while(p < select.uV().F())
            {
                string separator = ",";
                OrderByItem item = select.uV().x(p);
                string columnName = settings.c(item.a());
                bool ascending = item.M() == SortDirection.Ascending;
                // Only the first item has no comma, so items a ascending and b descending give
                // ORDER BY a ASC ,b DESC with a trailing space.
                if(p == 0) separator = "";

                orderBy += separator + columnName +
                            (ascending ? " ASC " : " DESC ");
                p++;
            }

            return orderBy;
        }

        /// <summary>
        /// Maps a SQL Server type name to an integer code by testing names in a fixed order with
        /// KS; several names share a code, and a name matching none gets the same code as the
        /// character types.
        /// </summary>
        private int MapDataType(string dataTypeName)
        {
            if(PropertyNameValidator.KS(dataTypeName, "bit")) return 3;
            else if(
                PropertyNameValidator.KS(dataTypeName, "datetimeoffset") 
                || PropertyNameValidator.KS(dataTypeName, "datetime2")
                || PropertyNameValidator.KS(dataTypeName, "datetime")
                || PropertyNameValidator.KS(dataTypeName, "smalldatetime")) return 6;
            else if(PropertyNameValidator.KS(dataTypeName, "date")) return 5;
            else if(PropertyNameValidator.KS(dataTypeName, "time")) return 17;
            else if(PropertyNameValidator.KS(dataTypeName, "decimal") 
                || PropertyNameValidator.KS(dataTypeName, "money")
                || PropertyNameValidator.KS(dataTypeName, "smallmoney")
                || PropertyNameValidator.KS(dataTypeName, "numeric")) return 7;
			else if(PropertyNameValidator.KS(dataTypeName, "varbinary")
                || PropertyNameValidator.KS(dataTypeName, "binary")
                || PropertyNameValidator.KS(dataTypeName, "hierarchyid")
                || PropertyNameValidator.KS(dataTypeName, "image")
                || PropertyNameValidator.KS(dataTypeName, "geography")
                || PropertyNameValidator.KS(dataTypeName, "timestamp")) return 1;
            else if(PropertyNameValidator.KS(dataTypeName, "bigint")) return 12;
            else if(PropertyNameValidator.KS(dataTypeName, "int")) return 11;
            else if(PropertyNameValidator.KS(dataTypeName, "smallint")) return 10;
            else if(PropertyNameValidator.KS(dataTypeName, "tinyint")) return 14;
            else if(PropertyNameValidator.KS(dataTypeName, "real")) return 15;
            else if(PropertyNameValidator.KS(dataTypeName, "float")) return 8;
            else if(PropertyNameValidator.KS(dataTypeName, "uniqueidentifier")) return 9;
            else if(PropertyNameValidator.KS(dataTypeName, "char")
                || PropertyNameValidator.KS(dataTypeName, "nchar")
                || PropertyNameValidator.KS(dataTypeName, "varchar")
                || PropertyNameValidator.KS(dataTypeName, "nvarchar")
                || PropertyNameValidator.KS(dataTypeName, "text")
                || PropertyNameValidator.KS(dataTypeName, "ntext")) return 16;
			else return 16;
        }
    }

#region Mock Test Classes

	/// <summary>
	/// Test provider whose results are set through public fields and whose calls are recorded by
	/// Ha.K for later checks.
	/// </summary>
	internal class MockDataProvider : GenericDataAccess {
		private string name = null;

        /// <summary>
        /// Static registry shared by all callers, so a provider set up under one name is found
        /// again by any later lookup of that name.
        /// </summary>
        private static ContextVariables<string, MockDataProvider> instances = new ContextVariables<string, MockDataProvider>();

        public static MockDataProvider GetOrCreate(string mockName)
		{
			// Lookup ignores case, so Orders and ORDERS return the same provider; a new one keeps
			// the casing it was first asked with.
			string key = mockName.ToLower();

			if(instances.ContainsKey(key))
			{
				return instances.g(key);
			}
			else
			{
				// Providers made here start with no connection; CreateFromConnection sets one
				// afterwards.
				MockDataProvider provider = new MockDataProvider(null);
				provider.name = mockName;
                instances.w(mockName.ToLower(), provider);
				return provider;
			}
		}

		public static MockDataProvider CreateFromConnection(ConnectionInfo connection)
		{
			// The name comes from the mockname entry of the connection string and is lowercased
			// before the lookup.
			string key = GetMockName(connection).ToLower();
			MockDataProvider provider = GetOrCreate(key);

			if(provider == null)
			{
				provider = new MockDataProvider(connection);
				provider.name = key;
                instances.w(key.ToLower(), provider);
			}

			// The connection is written on every call, so a shared provider always holds the most
			// recent connection.
			provider.bnb = connection;
			return provider;
		}

		public ColumnAlterResult ResultSet = null;
		public ColumnInfo[] Columns = null;
		public TableInfo[] ProcedureColumns = null;
		public PrimaryKeyInfo[] PrimaryKeys;
		public ProviderCapabilities CapabilityInfo;
		public ContextVariables<string, ResultSet> ResultCache = new ContextVariables<string, ResultSet>();
		private bool enabled;

		protected internal MockDataProvider(ConnectionInfo connection) : base(connection)
		{
			CapabilityInfo = new ProviderCapabilities();
			CapabilityInfo.v = true;
			// Starts with one primary key entry, column id of table account, and a capability list
			// naming the statement kinds in the array.
			PrimaryKeys = new PrimaryKeyInfo[] { new PrimaryKeyInfo(1, "testKey", null, null, "account", "id", null) };
			CapabilityInfo.S = new String[] { "CREATE", "ALTER", "DROP", "INSERT", "UPDATE", "DELETE", "MERGE", "BULKINSERT", "BULKUPDATE", "BULKDELETE", "ORDERBY", "LIMIT"};
			enabled = true;
		}

		public override void Reset()
		{
		}

		public override void Initialize()
		{
		}

		protected internal override bool IsSupportedName(string candidate)
		{
			bool supported = true;
			return supported;
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			// Records the call and its arguments, then returns whatever Columns holds, which may
			// be null.
			Ha.K("getColumns", new object[] {catalog, schema, table});
			return Columns;
		}

        public virtual PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            return PrimaryKeys;
        }

        public override TableInfo[] GetProcedureColumns(string catalog, string schema, string table, string[] types)
		{
			return ProcedureColumns;
		}

        public override ResultSet ExecuteQuery(ConnectionHandle2 handle, ParameterCache parameters, int maxRows)
		{
			string query = handle.pp().K().N();
			Ha.K("executeQuery", new object[] {handle.pp().K().N(), parameters});

			// Results are keyed by exact query text; a query with no stored result returns null.
			if(this.ResultCache.ContainsKey(query))
			{
				return this.ResultCache.g(query);
			}
			else
			{
				return null;
			}
		}

		public override string GetProviderName()
		{
			return "TestDataAccess";
		}

		protected internal override string CreateConnectionOptions(ContextVariables<string, string> properties)
		{
			return null;
		}

		protected internal override DriverFactory CreateSchemaReader(string provider, string connectionString, ContextVariables<string, string> properties)
		{
			return null;
		}

		protected internal override DbCommand2 CreateQueryContext()
		{
			return null;
		}

		public override ProviderCapabilities GetCapabilities()
		{
			return CapabilityInfo;
		}

		public override string GetDefaultSchema()
		{
			return null;
		}

		public override ColumnAlterResult GetResultSet(ResultSet resultSet, TableName table, SyncOptions options)
		{
			// Reads the given result set to its end through WX, then returns the preset ResultSet
			// field rather than anything read.
			while(resultSet.WX()) {}
			return ResultSet;
		}

        public override void CancelQuery(ConnectionHandle2 handle)
        {
            Ha.K("cancelQuery", new object[] { handle.pp().K().N() });
            base.CancelQuery(handle);
        }

		public override void SetEnabled(bool value)
		{
			enabled = value;
		}

		public override bool IsEnabled()
		{
			return enabled;
		}

		public override void BeginSession()
		{
		}

		public override void EndSession()
		{
		}

        protected internal override string[] GetCommandNames()
        {
            // Returns an array of length two whose entries are both null.
            string[] commandNames = new string[2];
            return commandNames;
        }

        public static bool IsTestConnection(string catalog)
        {
            // True only when aE does not hold for the value and KS matches it against test.
            return !ConnectionProperties.PropertyNameValidator.aE(catalog) && ConnectionProperties.PropertyNameValidator.KS(catalog, "test");
        }

        private static string GetMockName(ConnectionInfo connection)
        {
            string mockName = null;
            try
            {
                string connectionString = connection.ll("connectionstring");

                ConnectionStringReader reader = new ConnectionStringReader(connectionString);
                ConnectionStringPair pair;
                // Every pair is read, so when mockname appears more than once the last value wins,
                // lowercased.
                while ((pair = reader.O()) != null)
                {
                    if (ConnectionProperties.PropertyNameValidator.KR("mockname", pair.R))
                    {
                        mockName = pair.y.ToLower();
                    }
                }
            }
            catch(Exception)
            {
            }
            // Any failure while reading the connection string is swallowed, and the method then
            // returns null.
            return mockName;
        }
	}

    #endregion

    /// <summary>
    /// Plain holder of two integers, kept in G and y in the order passed to the constructor.
    /// </summary>
    internal class IntPair
    {
        internal int G;
        internal int y;

        internal IntPair(int first, int second)
        {
            this.G = first;
            this.y = second;
        }
    }
}

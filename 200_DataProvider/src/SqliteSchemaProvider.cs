/*
 * Adapts a shared data-access base to SQLite. It reports one fixed catalog, "EvdeFen", and one
 * schema named after the provider, and it reads tables, views and columns through the connection's
 * GetSchema collections. It also maps SQLite type names and parameter values. Writes use REPLACE
 * INTO commands whose parameters are numbered by position in the column map, and copies are made
 * with CREATE TABLE ... AS SELECT. Table names are quoted without catalog or schema, so each SQL
 * text built here names the bare table. Opening a connection to a network-path data source sets
 * ParseViaFramework through reflection, and a nested rewriter turns INDEXOF calls into INSTR minus
 * one.
 */
using System;
using System.Data.Common;

namespace DataProvider {
    internal class SqliteSchemaProvider : DataAccessBase {
        public SqliteSchemaProvider(IDatabase db) : base(db) {}

        /// <summary>
        /// Builds the settings on the first call and caches them in the inherited capabilities
        /// field, so later calls return the same object and the values below are set only once.
        /// </summary>
        public override ExportSettings CreateCapabilities() {
            if (capabilities == null) {
                capabilities = new ExportSettings();
                capabilities.Verify = false;
                capabilities.Includes = new String[] {"data source"};
                capabilities.AutoCommit = true;
                capabilities.Validate = true;
            }
            return capabilities;
        }

        public override string GetDataAccessName() {
            var name = "SQLiteDataAccess";
            return name;
        }

        public override ProviderEntry[] GetDatabases() {
            EnsureConnected();
            this.Log("Invoking getCatalogs()", LogDebug);

            // Return a single catalog; see GetSchemas for more information.
            this.Log("Single Catalog:EvdeFen", LogDebug);
            // The catalog list never reads the database: after connecting it returns the single
            // name "EvdeFen", the same name GetDatabaseName reports for rows, so catalog values
            // from every source agree.
            return new ProviderEntry[] { new ProviderEntry("EvdeFen", null)};
        }

        public override FieldGroup[] GetSchemas(string catalog) {
            EnsureConnected();
            this.Log(StringUtil.Format("Invoking getSchemas({0})", new string[] { catalog }), LogDebug);

            /* Return a single schema that matches the single catalog so callers don't retrieve
             * duplicate schemas for each catalog.
             */
            if (catalog != null && !StringUtil.EqualsIgnoreCase(catalog, "EvdeFen")) {
                // A catalog other than "EvdeFen", compared ignoring case, yields an empty array,
                // while null counts as a match. For example, "evdefen" or null gives one schema
                // and "main" gives none.
                return new FieldGroup[0];
            } else {
                this.Log(StringUtil.Format("Single Schema. Catalog:{0}, Schema:{1}", new string[] { "EvdeFen", GetProviderName() }), LogDebug);
                // The schema is named by GetProviderName, so it reads "SQLite", the same value
                // ReadSchemaName returns for rows.
                return new FieldGroup[] { new FieldGroup("EvdeFen", this.GetProviderName(), null) };
            }
        }

        public override ConnectionDescriptor[] GetIndexes(string catalog, string schema, string table) {
            // Only the table name reaches LoadIndexes; catalog and schema are not passed on,
            // because the provider has only the one fixed pair.
            ConnectionDescriptor[] result = this.LoadIndexes(table);
            return result;
        }

        public override ColumnDescriptor3[] GetProcedures(string catalog, string schema, string table, int kind) {
            // As with indexes, only the table and the kind are passed on, and catalog and schema
            // are dropped.
            ColumnDescriptor3[] result = LoadProcedures(table, kind);
            return result;
        }

        public override ResultBuffer Synchronize(ResultSet source, QualifiedName target, QueryOptions options) {
            // The flags are cleared on the copy returned by Clone, not on options itself, and only
            // that copy goes to base.Synchronize.
            QueryOptions opts = options.Clone();
            // The two write flags are checked only when style flag 1 is set; otherwise the copy
            // passes through with its write flags as given.
            if (opts.HasStyleFlag(1)) {
                // The "&= ~" steps clear just one bit each and leave the other write flags alone.
                // For example, WriteFlags 48 becomes 16 here, and the next check then clears it to
                // 0.
                if(opts.HasWriteFlag(32)) {
                    // Remove the data type alteration flag
                    opts.WriteFlags &= ~32;
                    this.Log(DataAccessBase.LogInfo, LogEntry.SqlCacheLog.WithPrefix(GetLogPrefix()), "The column data type alteration is disabled.", new object[0]);
                }
                if (opts.HasWriteFlag(16)) {
                    // Remove the size alteration flag
                    opts.WriteFlags &= ~16;
                    this.Log(DataAccessBase.LogInfo, LogEntry.SqlCacheLog.WithPrefix(GetLogPrefix()), "The column size alteration is disabled.", new object[0]);
                }
            }

            // Base synchronization receives the adjusted copy, so the cleared flags take effect
            // there.
            ResultBuffer result = base.Synchronize(source, target, opts);
            return result;
        }

        /**
         * SQLite uses REPLACE INTO instead of INSERT INTO for upsert, so the DbCommand and its parameters are built to match.
         *
         * Also, note the lack of a trailing ';' on the query we're preparing.  That was done since it allows the catch with syntax errors
         * to return the syntax error position in the prescribed SQL statement accurately.
         */
        public override DbCommand CreateUpsertCommand(QualifiedName table, ConnectionSettings5[] columns, int[] columnMap, out System.Data.DataTable dataTable) {

            // Create single reusable formatter for column names.
            var formatter = this.nameOptions;

            // Save column names, param names for use in second loop
            var columnNames = new SqlBuilder();
            var paramNames = new SqlBuilder();
            // The first pass builds the column list and the placeholder list in step, and a comma
            // goes into both whenever the column list is non-empty, so the two stay aligned.
            // Entries of -1 in columnMap are skipped, but each placeholder number is c+1, the
            // position in columnMap, so skipped slots leave gaps. For example, columnMap {2, -1,
            // 0}, where columns[2] and columns[0] give GetPassword values b and a, yields columns
            // "b,a" and placeholders @p1 and @p3 before quoting.
            for (var c = 0; c < columnMap.Length; ++c) {
                if (columnMap[c] != -1) {
                    var columnMetadata = columns[columnMap[c]];

                    if(columnNames.Length() > 0) {
                        columnNames.Append(",");
                        paramNames.Append(",");
                    }
                    columnNames.Append(formatter.FormatName(columnMetadata.GetPassword()));
                    paramNames.Append(new ValueExpression(String.Concat("@p", c+1)).QuoteName(formatter));
                }
            }

            // Create upsert query with parameters @p1, @p2, ... @pn for each field included in the update or insert.
            var tableName = QuoteName(table);
            // QuoteName here is this class's override, so only the bare table name appears, for
            // example REPLACE INTO t (b,a) VALUES (@p1,@p3).
            var upsertSQL = "REPLACE INTO " + tableName + " (" + columnNames.ToString() + ") VALUES (" + paramNames.ToString() + ")";

            // Create new query
            var paramProvider = this.GetNameOptions();
            var cmd = this.GetConnection().CreateCommand();

            cmd.CommandText = upsertSQL;
            // With UpdateRowSource.None, no output values or returned rows are copied back into
            // the DataRow after each execution.
            cmd.UpdatedRowSource = System.Data.UpdateRowSource.None;

            // Create parameters
            dataTable = new System.Data.DataTable();
            // The second pass walks columnMap in the same order with the same skip rule.
            // Parameters are therefore added in placeholder order and get the same c+1 numbers,
            // which must match the names written into the SQL for the provider to bind them.
            for (var c = 0; c < columnMap.Length; ++c) {
                if (columnMap[c] != -1) {
                    var columnMetadata = columns[columnMap[c]];

                    var dbParam = cmd.CreateParameter();
                    // SourceColumn names the DataTable column added below, which ties each
                    // parameter to that column's value in each row pushed through the command.
                    dbParam.SourceColumn = columnMetadata.GetPassword();
                    // The GetPort value is cast straight to DbType, so it must hold a DbType enum
                    // value.
                    dbParam.DbType = (System.Data.DbType)columnMetadata.GetPort();
                    dbParam.ParameterName = new ValueExpression(String.Concat("@p", c+1)).QuoteName(paramProvider);

                    cmd.Parameters.Add(dbParam);

                    // The columns are typed Object, so any value can be stored. The out table gets
                    // one column per mapped field, in placeholder order.
                    dataTable.Columns.Add(new System.Data.DataColumn(columnMetadata.GetPassword(), typeof(Object)));
                }
            }

            return cmd;
        }

        public override void AddRow(System.Data.DataTable table, Object[] values) {
            // Values are placed by position, so the array must follow the column order built in
            // CreateUpsertCommand.
            table.Rows.Add(values);
        }

        /**
         * Creates an empty copy of the source table, optionally dropping an existing table with the new name first.
         */
        public override QualifiedName CreateTempTable(QualifiedName source, QualifiedName target, bool dropExisting, QueryOptions options) {
            // Every part of the target goes through GetTempName, but QuoteName later drops catalog
            // and schema, so only the temporary table name reaches the SQL.
            var cataName = this.GetTempName(target.GetName());
            var newTable = QualifiedName.BeginWithParts(this.GetTempName(target.GetCatalog()), this.GetTempName(target.GetSchema()), cataName).Build();

            String newTableEscaped = QuoteName(newTable);
            String oldTableEscaped = QuoteName(source);

            // Dropping first lets the copy be re-created under the same name. Without
            // dropExisting, an existing table of that name makes the following CREATE TABLE fail
            // in SQLite.
            if (dropExisting) {
                // Drop new table if it exists
                var dropSql = StringUtil.Format("DROP TABLE IF EXISTS {0};\n", new string[] { newTableEscaped });
                Execute(new NamedItem(new ParsedStatement(dropSql, null, CommandKind.Statement), 1), null, 0);
            }

            // Create empty copy
            var createSql = StringUtil.Format("CREATE TABLE {0} AS SELECT * FROM {1} WHERE 1=0;", new string[] { newTableEscaped, oldTableEscaped });
            // WHERE 1=0 selects no rows, so the new table gets the source's columns but no data.
            // SQLite's CREATE TABLE AS also carries over no constraints or indexes.
            Execute(new NamedItem(new ParsedStatement(createSql, null, CommandKind.Create), 1), null, 0);

            // Returns the name with all three temporary parts, even though only the table part was
            // used in the SQL.
            return newTable;
        }

        protected internal override ColumnKey[] GetTableInfoList(string catalog, string schema, string table, bool tables) {
            EnsureConnected();
            this.Log(StringUtil.Format("Invoking getTables({0}, {1}, {2})", new string[] { catalog, schema, table }), DataAccessBase.LogDebug);

            // With tables true, the "Tables" collection is restricted to the given table name and
            // type "TABLE"; otherwise the "Views" collection is restricted by name only. Catalog
            // and schema restrictions stay null, meaning no filter, and the catalog and schema
            // arguments go to ReadTables instead.
            var rs = new ResultSetReader(tables
                ? this.schemaConnection.GetSchema("Tables", new[] { null, null, table, "TABLE" })
                : this.schemaConnection.GetSchema("Views", new[] { null, null, table })
            );

            return ReadTables(rs, catalog, schema, tables);
        }

        protected internal override void OnConnectionOpen(System.Data.Common.DbConnection conn) {
            // Base handling runs first, and then the network-path adjustment is applied to the
            // same connection.
            base.OnConnectionOpen(conn);

            // Work around parameter handling for databases on network paths.
            this.ApplyParseViaFramework(conn);
        }

        public override ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column) {
            EnsureConnected();
            this.Log(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), LogInfo);

            // Only the table name restricts the Columns collection. The column argument is not
            // passed, so all columns of the table are read, and each row goes through
            // ReadColumnInfo.
            ResultSetReader rs = new ResultSetReader(schemaConnection.GetSchema("Columns", new[] { null, null, table }));

            return ReadColumns(rs, new RecordList2<String>(), catalog, schema, table);
        }

        public override SchemaEntry[] GetSequences(String catalog, String schemaPattern, String procedureNamePattern) {
            EnsureConnected();
            this.Log(StringUtil.Format("Invoking getProcedures({0}, {1})", new string[] { catalog, schemaPattern }), LogDebug);

            // No query is issued: after connecting and logging, the result is always empty.
            return new SchemaEntry[0];
        }

        public override ColumnInfo2[] GetConstraints(string catalog, string schemaPattern, string procedureNamePattern) {
            EnsureConnected();
            this.Log(StringUtil.Format("Invoking getProcedureParameters({0}, {1}, {2})", new string[] { catalog, schemaPattern, procedureNamePattern }), LogDebug);

            // As with sequences, the result is always an empty array once the connection is
            // ensured.
            return new ColumnInfo2[0];
        }

        public override String GetProviderName() {
            var apiSystem = "SQLite";
            return apiSystem;
        }

        protected internal override ConnectionFactory CreateIdentifier(string catalog, string schema, ConnectionProperties<String, String> properties) {
            // Catalog, schema and properties are ignored; the factory always comes from the
            // "System.Data.SQLite" provider name.
            return ConnectionFactory.ForProvider("System.Data.SQLite");
        }

        /**
         * Creates the query rewriter for SQLite.
         */
        protected internal override SchemaMappingRewriter CreateRowLoader() {
            return new SqliteQueryRewriter(this, false, false);
        }

        /**
         * Returns the single catalog name.
         */
        protected internal override string GetDatabaseName(ResultSetReader reader) {
            // The reader is not consulted, so every row reports the same catalog as GetDatabases.
            var catalogName = "EvdeFen";
            return catalogName;
        }

        /**
         * Returns the single schema name.
         */
        protected internal override string ReadSchemaName(ResultSetReader reader) {
            // The reader is not consulted; every row gets the "SQLite" schema.
            return this.GetProviderName();
        }

        /**
         * Builds the connection string from the database file setting.
         */
        protected internal override string GetDefaultSetting(ConnectionProperties<String, String> properties) {
            // "database" takes precedence, and "datasource" is read only when "database" is null.
            // An empty "database" is not replaced by "datasource"; it fails the length check
            // below.
            var database = properties.Get("database");
            if (database == null) {
                database = properties.Get("datasource");
            }
            if (database == null || database.Length == 0) {
                throw new DetailedException("SQLite", "You must provide a value for the database to connect to.");
            }
            var file = new PathSeparators(database);
            // A path that does not exist raises a DetailedException naming the given value before
            // any connection string is built.
            if (!file.Exists()) {
                throw new DetailedException("SQLite", "The specified database could not be found: " + database + ".");
            }

            var s = new SqlBuilder();
            // The value is appended as given. For example, database "app.db" yields "Data
            // Source=app.db".
            s.Append("Data Source=").Append(database);
            return s.ToString();
        }

        /**
         * Reads one column's metadata from a row of the provider's Columns schema.
         */
        protected internal override ConnectionSettings5 ReadColumnInfo(ResultSetReader reader, RecordList2<string> columnAttributes, String catalog, String schema, String table) {
            // Catalog, schema and table are taken from the row's columns, with the method
            // arguments as fallbacks.
            var catalogName = reader.GetStringOr("table_catalog", catalog);
            var schemaName = reader.GetStringOr("table_schema", schema);
            var tableName = reader.GetStringOr("table_name", table);
            var columnName = reader.GetString("column_name");
            // The type string goes through GetDbTypeCode, so "blob" takes the override below and
            // other names go to the base mapping.
            var dataType = GetDbTypeCode(reader.GetString("data_type"));

            // Precision takes the first value found in this order: datetime_precision, then
            // numeric_precision, then character_maximum_length, and finally 2000. For example, a
            // column with only character_maximum_length 50 gets 50, and one with none of the three
            // gets 2000.
            var precision = reader.GetIntOr("datetime_precision", reader.GetIntOr("numeric_precision", reader.GetIntOr("character_maximum_length", 2000)));  // Defaults to 2000
            var typeName = this.GetDefaultLiteral(-99, reader.GetString("data_type"));

            // Four strings are added in fixed order, and the list is passed as the constructor's
            // last argument.
            var attributes = new RecordList2<String>();
            attributes.Add("SystemDataType");
            attributes.Add(GetSqlTypeName(dataType));
            attributes.Add("isSearchable");
            attributes.Add(typeName);

            // The 0, the false/true/false flags and the null default and remarks are the same for
            // every column. The remaining booleans come from the row's isnullable, ISREADONLY,
            // PRIMARY_KEY and AUTOINCREMENT columns.
            return new ConnectionSettings5(reader.GetInt("ordinal_position"),
                           catalogName,
                           schemaName,
                           tableName,
                           columnName,
                           dataType,
                           0,
                           precision,
                           ReaderDefaults.GetDisplaySize(dataType, precision),
                           reader.GetInt("numeric_scale"),
                           false,
                           true,
                           false,
                           reader.GetBool("isnullable"),
                           reader.GetBool("ISREADONLY"),
                           reader.GetBool("PRIMARY_KEY"),
                           reader.GetBool("AUTOINCREMENT"),
                           null,    // Default Value
                           null,    // Remarks
                           attributes
                          );
        }

        protected internal override ConnectionDescriptor CreatePrimaryKeyInfo(ResultSetReader reader, String catalog, string schema) {
            // Catalog and schema come from GetDatabaseName and ReadSchemaName, so they are always
            // "EvdeFen" and "SQLite", whatever the row or the arguments hold.
            return new ConnectionDescriptor(reader.GetShort("KEY_SEQ"),
                           reader.GetString("PK_NAME"),
                           GetDatabaseName(reader),
                           ReadSchemaName(reader),
                           reader.GetString("TABLE_NAME"),
                           reader.GetString("COLUMN_NAME"),
                           null
                          );
        }

        protected internal override ColumnDescriptor3 ReadForeignKeyInfo(ResultSetReader reader, String catalog, string schema) {
            // Both the primary and the foreign side get the same fixed catalog and schema. Only
            // table, column and key names, KEY_SEQ and DEFERRABILITY come from the row.
            return new ColumnDescriptor3(reader.GetShort("KEY_SEQ"),
                           GetDatabaseName(reader),
                           ReadSchemaName(reader),
                           reader.GetString("PKTABLE_NAME"),
                           reader.GetString("PKCOLUMN_NAME"),
                           GetDatabaseName(reader),
                           ReadSchemaName(reader),
                           reader.GetString("FKTABLE_NAME"),
                           reader.GetString("FKCOLUMN_NAME"),
                           reader.GetString("PK_NAME"),
                           reader.GetString("FK_NAME"),
                           reader.GetInt("DEFERRABILITY"),
                           null
                          );
        }

        protected internal override string BuildMaxValueQuery(string column, string catalog, string schema, string table) {
            // The column text goes in as given, both inside MAX and as the alias, and QuoteName
            // drops catalog and schema. For example, column id on table t yields SELECT MAX(id) AS
            // id FROM t, with t quoted.
            return StringUtil.Format("SELECT MAX({0}) AS {1} FROM {2}", new string[] { column, column, QuoteName(QualifiedName.BeginWithParts(catalog, schema, table).Build()) });
        }

        protected internal override System.Data.DbType NormalizeDbType(System.Data.DbType type) {
            // The driver takes everything and converts bools to a single byte based on the column type.
            if (type == System.Data.DbType.Boolean) {
                // Only Boolean is changed, to Int32; every other type is returned as given.
                return System.Data.DbType.Int32;
            }
            return type;
        }

        public override object ConvertValue(object value, int dbType, int size) {
            // A null value returns null at once, before any conversion or base.ConvertValue runs.
            if (value == null) {
                return null;
            }

            // Time values are passed as text with millisecond precision.
            if (dbType == 17) {
                if (value is TimeOfDay) {
                    return ((TimeOfDay)value).ToString();
                } else if (value is System.TimeSpan) {
                    // The custom format pads hours, minutes, seconds and milliseconds, so 1 h 2
                    // min 3.5 s gives "01:02:03.500". Because hh is only the Hours component, a
                    // span of 1 day 2 hours gives "02:00:00.000". Values of other types with code
                    // 17 fall through to base.
                    return ((System.TimeSpan)value).ToString("hh':'mm':'ss'.'fff");
                }
            }

            // SQLite - workaround for .NET data provider issue with parameters - binds to bit, not int32
            if (dbType == 3 && value is Boolean) {
                // true becomes 1 and false becomes 0 before base conversion; other values with
                // code 3 pass through unchanged.
                value = ((Boolean)value) ? 1 : 0;
            }

            return base.ConvertValue(value, dbType, size);
        }

        protected internal override IPlanner CreateLogger() {
            String verbosity = database.GetConnectionOption("Verbosity");
            // The level stays at DefaultVerbosity when the Verbosity option is missing or empty,
            // or when ParseInt throws DetailedException.
            var level = DefaultVerbosity;
            if (!StringUtil.IsNullOrEmpty(verbosity)) {
                try {
                    level = StringUtil.ParseInt(verbosity, level);
                } catch (DetailedException) {}
            }
            var writer = new TableWriter(this, database.GetEventLog(), level, 2);
            // Progress reporting is switched off on the writer before it is returned.
            writer.SetProgress(false);
            return writer;
        }

        protected internal override TypeMappingList GetDataTypes() {
            // Each block adds one ColumnSpec, in the order shown. Several TypeName values share
            // one ColumnName: VARCHAR and CHAR map to TEXT; BIT, INTEGER and SMALLINT map to INT;
            // BINARY, VARBINARY and UUID map to BLOB; FLOAT, DOUBLE and DECIMAL map to REAL; and
            // TIME and TIMESTAMP map to DATETIME.
            var dataTypes = new TypeMappingList();
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "TEXT";
                type.DefaultSize      = 16;
                type.Scale        = Int32.MaxValue;
                type.Alias     = "TEXT";
                type.DefaultValue     = null;
                type.TypeName   = "VARCHAR";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "TEXT";
                // The CHAR entry is the only one that sets SizeOverride.
                type.SizeOverride      = 16;
                type.DefaultSize      = 23;
                type.Scale        = Int32.MaxValue;
                type.Alias     = "TEXT";
                type.DefaultValue     = null;
                type.TypeName   = "CHAR";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "INT";
                type.DefaultSize      = 3;
                type.Scale        = 10;
                type.Alias     = "INT";
                type.DefaultValue     = null;
                type.TypeName   = "BIT";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "BLOB";
                type.DefaultSize      = 1;
                type.Scale        = Int32.MaxValue;
                type.Alias     = "BLOB";
                type.DefaultValue     = null;
                type.TypeName   = "BINARY";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "BLOB";
                type.DefaultSize      = 1;
                type.Scale        = Int32.MaxValue;
                type.Alias     = "BLOB";
                type.DefaultValue     = null;
                type.TypeName   = "VARBINARY";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "BIGINT";
                type.DefaultSize      = 12;
                type.Scale        = 10;
                type.Alias     = "BIGINT";
                type.DefaultValue     = null;
                type.TypeName   = "BIGINT";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "INT";
                type.DefaultSize      = 11;
                type.Scale        = 10;
                type.Alias     = "INT";
                type.DefaultValue     = null;
                type.TypeName   = "INTEGER";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "INT";
                type.DefaultSize      = 10;
                type.Scale        = 10;
                type.Alias     = "INT";
                type.DefaultValue     = null;
                type.TypeName   = "SMALLINT";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "REAL";
                type.DefaultSize      = 15;
                type.Scale        = 53;
                type.Alias     = "REAL";
                type.DefaultValue     = null;
                type.TypeName   = "FLOAT";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "REAL";
                type.DefaultSize      = 8;
                type.Scale        = 53;
                type.Alias     = "REAL";
                type.DefaultValue     = null;
                type.TypeName   = "DOUBLE";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "REAL";
                type.DefaultSize      = 7;
                type.Scale        = 53;
                type.Alias     = "REAL";
                type.DefaultValue     = null;
                type.TypeName   = "DECIMAL";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "DATE";
                type.DefaultSize      = 5;
                type.Scale        = 3;
                type.Alias     = "DATE";
                type.DefaultValue     = null;
                type.TypeName   = "DATE";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "DATETIME";
                type.DefaultSize      = 17;
                type.Scale        = 5;
                type.Alias     = "DATETIME";
                type.DefaultValue     = null;
                type.TypeName   = "TIME";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "DATETIME";
                type.DefaultSize      = 6;
                type.Scale        = 8;
                type.Alias     = "DATETIME";
                type.DefaultValue     = null;
                type.TypeName   = "TIMESTAMP";
                type.AllowNull        = true;
                type.Searchable       = true;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            {
                ColumnSpec type = new ColumnSpec();
                type.ColumnName     = "BLOB";
                type.DefaultSize      = 9;
                type.Scale        = 16;
                type.Alias     = "BLOB";
                type.DefaultValue     = null;
                type.TypeName   = "UUID";
                // The UUID entry is the only one with AllowNull and Searchable set to false.
                type.AllowNull        = false;
                type.Searchable       = false;
                type.Tag = null;
                type.Source   = null;
                dataTypes.Add(type);
            }
            return dataTypes;
        }

        protected internal override bool IsDateTimeType(string typeName) {
            bool result = true;
            return result;
        }

        protected internal override int GetDbTypeCode(string typeName) {
            // The match is ordinal and ignores case, so "BLOB" or "Blob" returns 1 here, while
            // "blobs" goes to the base mapping.
            if(StringUtil.EqualsOrdinalIgnoreCase(typeName, "blob")) {
                return 1;
            }
            return base.GetDbTypeCode(typeName);
        }

        /*
         * Quotes only the table name, without catalog or schema.
         */
        public override string QuoteName(QualifiedName name) {
            // Catalog, schema and alias are discarded, and only the table part goes to
            // base.QuoteName. For example, c.s.t quotes as t alone. Each SQL-building method in
            // this class relies on this, which is why upsert, temp-table and max-value statements
            // name the bare table.
            QualifiedName tableOnly  = QualifiedName.BeginWithParts(null, null, name.GetName()).WithAlias(null).Build();
            String tablePath = base.QuoteName(tableOnly);
            return tablePath;
        }

        void ApplyParseViaFramework(System.Data.Common.DbConnection conn) {

            // Check if connection has a file system path.
            var b = new System.Data.Common.DbConnectionStringBuilder();
            // Parsing with DbConnectionStringBuilder lets the keys be matched whatever their order
            // in the string.
            b.ConnectionString = conn.ConnectionString;

            bool isNetworkPath  = false;
            foreach ( string key in b.Keys ) {
                // Both key spellings, "datasource" and "data source", are compared ignoring case.
                if (StringUtil.EqualsIgnoreCase("datasource", key) || StringUtil.EqualsIgnoreCase("data source", key)) {
                    string uri = b[key] as string;
                    // In C#, "\\" is one backslash, so any value starting with a backslash counts,
                    // such as \\server\share\x.db, while a drive-letter path does not. The loop
                    // goes on over all keys even after a match.
                    if (uri != null && uri.StartsWith("\\")) {
                        isNetworkPath = true;
                    }
                }
            }

            // Driver has a bug that causes any DbCommand/Parameter object using parameters to always throw an exception when the
            //  Data Source is a network path.  This can be resolved by setting ParseViaFramework on the connection.
            if (isNetworkPath) {
                // The property may not exist on every provider version, so set it through reflection.
                try {
                    // A public instance property is looked up by name on the connection's runtime
                    // type, and nothing is set when it is absent.
                    var prop = conn.GetType().GetProperty("ParseViaFramework", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                    if (prop != null) {
                        prop.SetValue(conn, true, new Object[0]);
                    }
                } catch (Exception ex) {
                   // Any failure while setting the property is logged at debug level and
                   // swallowed, so opening the connection goes on.
                   this.Log(StringUtil.Format("Setting ParseViaFramework is failed. Error:{0}", new string[] { StringUtil.GetMessage(ex) }), LogDebug);
                }
            }
        }

        /**
         * Whether the provider name refers to SQLite.
         */
        public static bool IsSqliteProvider(string providerName) {
            // For example, "SQLite" and "system.data.sqlite" match, while null, "" and "sqlite3"
            // do not.
            return !StringUtil.IsNullOrEmpty(providerName) && (
                StringUtil.EqualsOrdinalIgnoreCase(providerName, "sqlite") ||
                StringUtil.EqualsOrdinalIgnoreCase(providerName, "System.Data.SQLite"));
        }

        /// <summary>
        /// Rewrites INDEXOF calls in expressions and select items and adjusts each source;
        /// everything else is handed to the base rewriter.
        /// </summary>
        private sealed class SqliteQueryRewriter : SchemaMappingRewriter {
            public SqliteQueryRewriter(DataAccessBase owner, bool option1, bool option2) : base(owner, option1, option2 ) {}

            protected override Expression RewriteExpression(Expression expression) {
                Expression result;
                if (expression is FunctionCall) {
                    FunctionCall call = (FunctionCall)expression;
                    // SQLite's INSTR is 1-based and returns 0 when there is no match, so
                    // subtracting 1 gives a 0-based index and -1 when nothing is found. For
                    // example, INDEXOF('abc','b') becomes INSTR('abc','b') - 1 = 2 - 1 = 1.
                    // Arguments, window, alias and filter are copied unchanged, so the argument
                    // order must already suit INSTR.
                    if (StringUtil.EqualsIgnoreCase(call.GetName(), "INDEXOF")) {
                        FunctionCall instr = new FunctionCall("INSTR", call.GetArguments(), call.GetWindow(), call.GetAlias(), call.GetFilter());
                        result = new BinaryExpression(OperatorKind.Subtract, instr, new ValueExpression(LiteralKind.Number, "1"));
                    } else {
                        result = base.RewriteExpression(expression);
                    }
                } else {
                    result = base.RewriteExpression(expression);
                }
                return result;
            }

            protected override SqlNode RewriteSelectItem(SqlNode node) {
                SqlNode result;
                if (node is FunctionCall) {
                    FunctionCall call = (FunctionCall)node;
                    if (StringUtil.EqualsIgnoreCase(call.GetName(), "INDEXOF")) {
                        FunctionCall instr = new FunctionCall("INSTR", call.GetArguments(), call.GetWindow(), call.GetAlias(), call.GetFilter());
                        // This is the same rewrite as in RewriteExpression, wrapped in
                        // ExpressionWrapper so it can be returned as a select item.
                        result = new ExpressionWrapper(new BinaryExpression(OperatorKind.Subtract, instr, new ValueExpression(LiteralKind.Number, "1")));
                    } else {
                        result = base.RewriteSelectItem(node);
                    }
                } else {
                    result = base.RewriteSelectItem(node);
                }
                return result;
            }

            protected override ColumnSpec3 RewriteSource(ColumnSpec3 source) {
                // The base result is returned only when names are case-sensitive.
                var rewritten = base.RewriteSource(source) as ColumnSpec3;
                var result        = rewritten;

                if (!ProductInfo2.CaseSensitiveNames ) {
                    // When names are not case-sensitive, the clone is taken from the original
                    // source rather than from the base result, and its PrimaryKeyName is set to
                    // "NOCASE".
                    result      = source.Clone2() as ColumnSpec3;
                    result.PrimaryKeyName = "NOCASE";
                }
                
                return result;
            }
        }
    }
}

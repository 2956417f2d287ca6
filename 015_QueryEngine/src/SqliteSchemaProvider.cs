/*
 * Adapts the shared schema provider to SQLite. It builds a connection string from a database file
 * path, reports one fixed catalog and one schema named after the provider, and reads tables and
 * columns through ADO.NET GetSchema collections. Writes go through a REPLACE INTO command whose
 * parameters are bound by source column to a DataTable that AddRow fills. Values are converted on
 * the way in and out, for example booleans to integers and dates through DateTimeSettings. The
 * options map and the identifier prefix are each computed once per instance and then reused.
 */
namespace QueryEngine
{
    internal class SqliteSchemaProvider : BaseSchemaProvider
    {
        /// <summary>
        /// Null means the prefix has not been worked out yet, while an empty string means it was
        /// worked out and there is no prefix, so the configuration lookup runs only once.
        /// </summary>
        private string identifierPrefix = null;

        public SqliteSchemaProvider(IConnectionContext context) : base(context)
        {
        }

        public override TypeMap CreateOptions()
        {
            // Builds the map lazily on the first call and returns the same instance after that, so
            // a caller that changes it changes it for every later caller of this provider.
            if (this.cachedOptions == null)
            {
                this.cachedOptions = new TypeMap(new DefaultOptions());
                // Defaults are switched off on the shared map, so lookups rely only on entries
                // taken from the DefaultOptions passed in.
                this.cachedOptions.UseDefaults = false;
            }
            return this.cachedOptions;
        }

        public override ConnectionOptions GetConnectionKeywords()
        {
            connectionKeywords = base.GetConnectionKeywords();
            string[] requiredKeywords = new string[1];
            requiredKeywords[0] = "data source";
            // Replaces whatever required list the base returned, so the path given as "data
            // source" is the only keyword a connection must supply.
            connectionKeywords.RequiredKeywords = requiredKeywords;
            return connectionKeywords;
        }

        public override void ApplyPragmaSettings()
        {
            base.ApplyPragmaSettings();
            // Journal mode OFF turns off SQLite's rollback journal, and synchronous OFF skips
            // waiting for writes to reach disk. Both speed up writes but leave the file exposed if
            // the process or machine stops mid-write.
            Execute(new DbCommandRequest(new ColumnCheck("PRAGMA journal_mode = OFF;", (ColumnSpec)null, ColumnKind.Pragma), 1), new ParameterList(), 0);
            Execute(new DbCommandRequest(new ColumnCheck("PRAGMA synchronous = OFF;", (ColumnSpec)null, ColumnKind.Pragma), 1), new ParameterList(), 0);
            // Setting auto_vacuum to 1 selects full auto-vacuum, and count_changes 0 stops
            // statements from returning a row-count result.
            Execute(new DbCommandRequest(new ColumnCheck("PRAGMA auto_vacuum = 1;", (ColumnSpec)null, ColumnKind.Pragma), 1), new ParameterList(), 0);
            Execute(new DbCommandRequest(new ColumnCheck("PRAGMA count_changes = 0;", (ColumnSpec)null, ColumnKind.Pragma), 1), new ParameterList(), 0);
        }

        public override CatalogInfo[] GetCatalogs()
        {
            EnsureOpen();
            Log("Invoking getCatalogs()", BaseSchemaProvider.VerboseLevel);
            Log("Single Catalog:EvdeFen", BaseSchemaProvider.VerboseLevel);
            // SQLite has no catalogs, so the provider reports one fixed name, and GetSchemas and
            // GetCatalogName use the same name.
            CatalogInfo[] catalogs = new CatalogInfo[1];
            catalogs[0] = new CatalogInfo("EvdeFen", null);
            return catalogs;
        }

        public override System.Data.Common.DbCommand CreateReplaceCommand(IQueryClause table, ColumnDefinition[] columns, out System.Data.DataTable rowTable)
        {
            IdentifierCaseSettings identifiers = Identifiers;
            TextBuilder columnList = new TextBuilder();
            TextBuilder valueList = new TextBuilder();
            for (int index = 0; index < columns.Length; index++)
            {
                ColumnDefinition column = columns[index];
                // The first column gets no leading comma because columnList is still empty. The
                // same test adds the separator to valueList, which keeps the two lists aligned.
                if (columnList.GetLength() > 0)
                {
                    columnList.Append(",");
                    valueList.Append(",");
                }
                columnList.Append(identifiers.Quote(column.GetColumnName()));
                // Markers are numbered from 1 by position. For columns A and B this gives roughly
                // "REPLACE INTO t (A,B) VALUES (@p1,@p2)", with quoting applied as Identifiers
                // decides.
                valueList.Append(new ParameterMarker("@p" + (index + 1)).Format(identifiers));
            }
            string tableName = QuoteTable(table);
            // REPLACE deletes any existing row that clashes on a unique key and inserts the new
            // one, so this command serves as an upsert. An empty columns array yields "() VALUES
            // ()".
            string commandText = "REPLACE INTO " + tableName + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";
            // Parameter names are formatted with the parameter identifier settings, which can
            // differ from the ones used for the marker text, so the same "@p1" base may be written
            // differently in the two places.
            IdentifierCaseSettings parameterIdentifiers = this.GetParameterIdentifiers();
            System.Data.Common.DbCommand command = OpenConnection().CreateCommand();
            command.CommandText = commandText;
            // Nothing is copied back from the command into the source row after it runs.
            command.UpdatedRowSource = System.Data.UpdateRowSource.None;
            rowTable = new System.Data.DataTable();
            for (int index = 0; index < columns.Length; index++)
            {
                ColumnDefinition column = columns[index];
                System.Data.Common.DbParameter parameter = command.CreateParameter();
                // SourceColumn links each parameter to the rowTable column of the same name, so a
                // data adapter fills @pN from that column of each row.
                parameter.SourceColumn = column.GetColumnName();
                parameter.ParameterName = new ParameterMarker("@p" + (index + 1)).Format(parameterIdentifiers);
                command.Parameters.Add(parameter);
                // Columns are typed object so that AddRow can store any converted value without
                // the DataTable coercing it.
                rowTable.Columns.Add(new System.Data.DataColumn(column.GetColumnName(), typeof(object)));
            }
            return command;
        }

        public override void AddRow(System.Data.DataTable table, ColumnDefinition[] columns, object[] values)
        {
            // Values go into rowTable by position, so they must follow the same column order that
            // was passed to CreateReplaceCommand.
            table.Rows.Add(values);
        }

        public override CatalogItem[] GetSchemas(string catalog)
        {
            EnsureOpen();
            Log(StringHelper.Format("Invoking getSchemas({0})", new string[1]
            {
            catalog
            }), BaseSchemaProvider.VerboseLevel);
            // A null catalog or the fixed catalog name in any letter case gets the single schema,
            // and any other catalog gets an empty array.
            if (!(catalog == null || StringHelper.EqualsIgnoreCase(catalog, "EvdeFen")))
            {
                return new CatalogItem[0];
            }
            Log(StringHelper.Format("Single Schema. Catalog:{0}, Schema:{1}", new string[2]
            {
            "EvdeFen",
            GetProviderName()
            }), BaseSchemaProvider.VerboseLevel);
            CatalogItem[] schemas = new CatalogItem[1];
            // The schema is named after the provider, so here it is "SQLite", the same value
            // GetSchemaName returns.
            schemas[0] = new CatalogItem("EvdeFen", GetProviderName(), (System.Collections.Hashtable)null);
            return schemas;
        }

        protected internal override MetadataRecord[] GetTables(string catalog, string schema, bool includeTables)
        {
            EnsureOpen();
            Log(StringHelper.Format("Invoking getTables({0}, {1})", new string[2]
            {
            catalog,
            schema
            }), BaseSchemaProvider.VerboseLevel);
            // A one-element restriction array whose only entry is null applies no filter, so every
            // table or view is read and ReadTables narrows the list by catalog and schema.
            SchemaReader reader = new SchemaReader(Connection.GetSchema(includeTables ? "Tables" : "Views", new string[1]));
            return ReadTables(reader, catalog, schema, includeTables);
        }

        public override ColumnDefinition[] GetColumns(string catalog, string schema, string table)
        {
            EnsureOpen();
            Log(StringHelper.Format("Invoking getColumns({0}, {1}, {2})", new string[3]
            {
            catalog,
            schema,
            table
            }), BaseSchemaProvider.VerboseLevel);
            // The restriction holds the quoted table name, so the returned rows describe only that
            // table's columns.
            SchemaReader reader = new SchemaReader(Connection.GetSchema("Columns", new string[1]
            {
            QuoteTable(new IQueryClause(table))
            }));
            // The rows are turned into definitions with an empty key column list, and key flags
            // come from each row's pk value.
            return GetColumnInfos(reader, new TypedList<string>(), catalog, schema, table);
        }

        public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            EnsureOpen();
            Log(StringHelper.Format("Invoking getProcedures({0}, {1})", new string[2]
            {
            catalog,
            schema
            }), BaseSchemaProvider.VerboseLevel);
            // SQLite has no stored procedures, so this and GetProcedureParameters always return
            // empty arrays after logging.
            return new ProcedureInfo[0];
        }

        public override ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            EnsureOpen();
            Log(StringHelper.Format("Invoking getProcedureParameters({0}, {1}, {2})", new string[3]
            {
            catalog,
            schema,
            procedure
            }), BaseSchemaProvider.VerboseLevel);
            return new ProcedureParameterInfo[0];
        }

        public override AlterColumnResult ValidateColumnAlteration(IResultSet resultSet, IQueryClause table, AlterColumnRequest options)
        {
            // The request is cloned so that clearing flags here never changes the caller's options
            // object.
            AlterColumnRequest request = options.Clone();
            if (request.HasMode(1))
            {
                if (request.HasFlag(32))
                {
                    // ANDing with -33, the complement of 32, clears only bit 32. For example,
                    // Flags 48 becomes 16, and the next step takes 16 to 0.
                    request.Flags &= -33;
                    LogEvent(BaseSchemaProvider.WarningLevel, "", "The column data type alteration is disabled.", (string[])null);
                }
                if (request.HasFlag(16))
                {
                    request.Flags &= -17;
                    LogEvent(BaseSchemaProvider.WarningLevel, "", "The column size alteration is disabled.", (string[])null);
                }
            }
            return base.ValidateColumnAlteration(resultSet, table, request);
        }

        protected internal override string GetProviderName()
        {
            return "SQLite";
        }

        protected internal override ConnectionBuilder GetConnectionType(string catalog, string schema, AliasMap<string, string> properties)
        {
            // The connection class is named by its type name and not referenced directly, so it is
            // resolved when this is called.
            return ConnectionBuilder.FromTypeName("Community.CsharpSqlite.SQLiteClient.SqliteConnection");
        }

        protected internal override NameMapperBase CreateMetaDataProvider()
        {
            return new NameMapperBase(this, false, false);
        }

        protected internal override string GetCatalogName(SchemaReader reader)
        {
            return "EvdeFen";
        }

        protected internal override string GetSchemaName(SchemaReader reader)
        {
            return GetProviderName();
        }

        protected internal override string BuildConnectionString(AliasMap<string, string> properties)
        {
            // "database" takes precedence, and "datasource" is read only when "database" is
            // absent.
            string database = properties.Get("database");
            if (database == null)
            {
                database = properties.Get("datasource");
            }
            // A missing value and an empty string both end here with an exception.
            if (!(database != null && database.Length > 0))
            {
                throw new ConnectionException("SQLite", "You must provide a value for the database to connect to.");
            }
            ConfigFile file = new ConfigFile(database);
            // The file must already exist, which keeps the connection from creating a new empty
            // database at a mistyped path.
            if (!file.Exists())
            {
                throw new ConnectionException("SQLite", "The specified database could not be found: " + database + ".");
            }
            TextBuilder builder = new TextBuilder();
            // For database "app.db" the result is "Data Source=app.db".
            builder.Append("Data Source=").Append(database);
            return builder.ToString();
        }

        protected internal ColumnDefinition[] GetColumnInfos(SchemaReader reader, TypedList<string> keyColumns, string catalog, string schema, string table)
        {
            TypedList<ColumnDefinition> columns = new TypedList<ColumnDefinition>();
            if (reader != null)
            {
                while (reader.Read())
                {
                    string catalogName = this.GetCatalogName(reader);
                    string schemaName = this.GetSchemaName(reader);
                    // Reads the name, cid, notnull and pk columns from each row of the column
                    // schema collection.
                    string columnName = reader.GetString("name");
                    // Every column gets type code 16 and size 4000, whatever type the table
                    // declares. Only nullability and primary key membership come from the row.
                    int typeCode = 16;
                    int columnSize = 4000;

                    TypedList<string> extraInfo = new TypedList<string>();
                    extraInfo.Add("SystemDataType");
                    extraInfo.Add(BaseSchemaProvider.GetSystemTypeName(typeCode));
                    ColumnDefinition column = new ColumnDefinition(reader.GetInt32("cid"), catalogName, schemaName, table, columnName, typeCode, 0, columnSize, 0, 0, false, true, false, reader.GetBoolean("notnull"), false, reader.GetBoolean("pk"), false, (string)null, (string)null, (System.Collections.Generic.IList<string>)extraInfo);
                    if (column != null)
                    {
                        Log(StringHelper.Format("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", new string[3]
                        {
                        column.GetName(),
                        column.GetTypeName(),
                        string.Concat (column.GetTypeCode())
                        }), BaseSchemaProvider.VerboseLevel);
                        columns.Add(column);
                    }
                }
                // The reader is closed here, after every row has been consumed.
                reader.Close();
            }
            Log("Success getColumns. columnCount:" + columns.Size(), BaseSchemaProvider.VerboseLevel);
            // A null reader gives an empty array, and the log line reports a count of 0.
            return columns.ToArray(typeof(ColumnDefinition));
        }

        protected internal override System.Data.DbType MapDbType(System.Data.DbType type)
        {
            switch (type)
            {
                case System.Data.DbType.Boolean:
                    // SQLite has no boolean storage type, so boolean parameters are sent as
                    // integers. ConvertParameterValue turns the value itself into 1 or 0.
                    return System.Data.DbType.Int32;
                default:
                    return type;
            }
        }

        protected internal override object ConvertParameterValue(object value, int typeCode, int size)
        {
            if (value == null)
            {
                return null;
            }
            // Date values are checked before the type code, so a DateTimeValue is converted
            // through DateTimeSettings even when the type code is 17 or 3.
            if (value is DateTimeValue)
            {
                return BaseSchemaProvider.ConvertDateValue((DateTimeValue)value, this.DateTimeSettings);
            }
            if (typeCode == 17)
            {
                return value.ToString();
            }
            // A bool is turned into an integer only when the type code is 3. For example, true
            // becomes 1, while a bool with another type code passes through unchanged.
            if (typeCode == 3 && value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            return value;
        }

        protected internal override object ReadValue(System.Data.IDataReader reader, int ordinal, int typeCode)
        {
            // Non-null values of type code 6 are converted as dates. Nulls and every other code go
            // to the base reader.
            if (typeCode == 6 && !reader.IsDBNull(ordinal))
            {
                return BaseSchemaProvider.ConvertDateValue(reader, ordinal, this.DateTimeSettings);
            }
            return base.ReadValue(reader, ordinal, typeCode);
        }

        protected internal override string BuildMaxQuery(string column, string catalog, string schema, string table)
        {
            // The column name is used both inside MAX and as the alias, so the result column can
            // be read by the original column name. For example, "id" gives "SELECT MAX(id) AS id
            // FROM" followed by the quoted table.
            return StringHelper.Format("SELECT MAX({0}) AS {1} FROM {2}", new string[3]
            {
            column,
            column,
            QuoteTable(new IQueryClause(catalog, schema, table))
            });
        }

        protected internal override IExecutionPlanner CreateLogger()
        {
            string verbositySetting = ConnectionContext.ResolveConnection("Verbosity");
            // The default verbosity applies when no "Verbosity" setting exists, when it is empty,
            // or when parsing throws a ConnectionException.
            int verbosity = BaseSchemaProvider.DefaultVerbosity;
            if (!StringHelper.IsNullOrEmpty(verbositySetting))
            {
                try
                {
                    verbosity = StringHelper.ParseInt(verbositySetting, verbosity);
                }
                catch (ConnectionException)
                {
                }
            }
            TableSyncAction logger = new TableSyncAction(this, ConnectionContext.CreateLogger(), verbosity, 2);
            // Progress reporting is switched off for this provider's logger.
            logger.SetProgressEnabled(false);
            return logger;
        }

        protected internal override string PrefixIdentifier(string name)
        {
            if (identifierPrefix == null)
            {
                string prefix = ProviderConfig.GetTablePrefix();
                if (!StringHelper.IsNullOrEmpty(prefix))
                {
                    // Only the first character of the configured table prefix is kept. For
                    // example, prefix "abc" and name "T" give "aT".
                    identifierPrefix = prefix.Substring(0, 1);
                }
                else
                {
                    identifierPrefix = "";
                }
            }
            // Because the prefix is cached in the field, a table prefix changed in the
            // configuration after the first call is not picked up.
            return identifierPrefix + name;
        }

        protected internal override TypedList<ColumnInfo2> ReadColumnSchema(System.Data.IDataReader reader, ColumnSpec spec)
        {
            System.Data.DataTable schemaTable = reader.GetSchemaTable();
            int fieldCount = reader.FieldCount;

            TypedList<ColumnInfo2> result = new TypedList<ColumnInfo2>();
            for (int index = 0; index < fieldCount; index++)
            {
                // Rows of the schema table are taken by field index, so row i is expected to
                // describe field i of the reader.
                System.Data.DataRow row = schemaTable.Rows[index];
                System.Type dataType = (System.Type)row["DataType"];
                string catalogName = row["BaseCatalogName"] as string;
                string schemaName = row["BaseSchemaName"] as string;
                string tableName = null;
                // The spec's source table is trusted only when its column count matches the field
                // count exactly. That keeps index i pointing at spec column i, and otherwise the
                // table name comes from the schema row.
                if (spec != null && spec.GetColumns() != null && spec.GetColumns().GetCount() == fieldCount)
                {
                    IQueryClause sourceTable = BaseSchemaProvider.GetSourceTable(spec, index);
                    if (sourceTable != null)
                    {
                        tableName = sourceTable.GetTableName();
                    }
                }
                if (tableName == null)
                {
                    tableName = row["TableName"] as string;
                }
                string columnName = row["ColumnName"] as string;
                // Optional schema-table columns are checked with IndexOf before reading, and a
                // fallback is used when one is absent. Without a key column, isKey is false.
                bool isKey = schemaTable.Columns.IndexOf("IsKey") > -1 ? BaseSchemaProvider.ToBoolean(row["IsKey"], false) : false;
                int typeCode = GetTypeCode(dataType);
                string typeName = SchemaUtil.GetTypeName(typeCode);
                // When the reader can report declared type names, that name overrides the type
                // code taken from the CLR data type.
                if (reader is DataReaderWithTypeName)
                {
                    DataReaderWithTypeName typedReader = (DataReaderWithTypeName)reader;
                    string dataTypeName = typedReader.GetDataTypeName(index);
                    if (dataTypeName.IndexOf("(") >= 0)
                    {
                        // A declared size is stripped before the lookup. For example,
                        // "VARCHAR(50)" becomes "VARCHAR".
                        dataTypeName = dataTypeName.Substring(0, dataTypeName.IndexOf("("));
                    }
                    typeCode = BaseSchemaProvider.GetTypeCodeFromName(dataTypeName);
                    typeName = SchemaUtil.GetTypeName(typeCode);
                }

                TypedList<string> extraInfo = new TypedList<string>();
                extraInfo.Add("SystemDataType");
                extraInfo.Add(typeName);

                // Nullability falls back to the opposite of isKey, so a key column with no
                // IsNullable entry is reported as not nullable. The table name and the column name
                // are each passed twice.
                result.Add(new ColumnInfo2(schemaTable.Columns.IndexOf("Ordinal") > -1 ? BaseSchemaProvider.ToInt32(row["Ordinal"], index) : index, catalogName, schemaName, tableName, tableName, columnName, columnName, typeCode, 0, schemaTable.Columns.IndexOf("ColumnSize") > -1 ? BaseSchemaProvider.ToInt32(row["ColumnSize"], 0) : 0, schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? BaseSchemaProvider.ToInt32(row["NumericPrecision"], 0) : 0, schemaTable.Columns.IndexOf("NumericScale") > -1 ? BaseSchemaProvider.ToInt32(row["NumericScale"], 0) : 0, false, false, false, schemaTable.Columns.IndexOf("IsNullable") > -1 ? BaseSchemaProvider.ToBoolean(row["IsNullable"], !isKey) : !isKey, schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? BaseSchemaProvider.ToBoolean(row["IsReadOnly"], false) : false, isKey, schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? BaseSchemaProvider.ToBoolean(row["IsAutoIncrement"], false) : false, null, null, extraInfo));
            }
            return result;
        }

        protected internal override System.Data.Common.DbDataAdapter CreateAdapter()
        {
            // The adapter comes from the shared provider factory held in ProviderFactoryHolder.
            return ProviderFactoryHolder.Factory.CreateDataAdapter();
        }

        public static bool IsSqliteConnection(string connectionType)
        {
            // A null or empty type name is never treated as SQLite. Otherwise any name that
            // contains "sqlite", in any letter case, matches.
            return !StringHelper.IsNullOrEmpty(connectionType) && (StringHelper.ContainsIgnoreCase(connectionType, "sqlite") || StringHelper.ContainsIgnoreCase(connectionType, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"));
        }
    }
}

/*
 * Metadata and data-transfer provider for SQLite database files, built on RealDbConnectionBase.
 * Catalog and schema lookups are synthesized: there is one catalog named "EvdeFen", and its one
 * schema carries the provider name "SQLite". Tables, views and columns come from the ADO.NET
 * connection's GetSchema collections and are passed to the base class's ReadTables and
 * ReadColumns. Row writes use REPLACE INTO commands whose parameters are bound by column name from
 * a DataTable that SetUpsertParameters fills. Values are reshaped first by MapDbType and
 * ConvertValue. The nested FunctionRewriter rewrites INDEXOF calls to INSTR minus one and sets
 * NOCASE collation on column definitions when values are not stored case-sensitively.
 */
using System;
using System.Reflection;
using System.Data;
using System.Text;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using QueryEngine;

namespace QueryEngine
{
	internal class SqliteMetaDataProvider : RealDbConnectionBase
	{
        public SqliteMetaDataProvider(AdapterOptions options) : base(options)
        {
        }


        /// <summary>
        /// Builds the options only on the first call and keeps them in parserOptions. Later calls
        /// return that same object, so a change a caller makes to it persists. "data source" is
        /// registered as the single alias.
        /// </summary>
        public override QueryOptions GetConnectionOptions()
        {
            bool flag = parserOptions == null;
            if (flag)
            {
                parserOptions = new QueryOptions();
                parserOptions.Enabled = false;
                parserOptions.Aliases = new string[]
                {
                    "data source"
                };
                parserOptions.Cached = true;
                parserOptions.Debug = true;
            }
            QueryOptions result = parserOptions;
            return result;
        }


        public override TypeNameKey[] GetCatalogs()
        {
            // The connection is ensured open even though the answer below is a constant and does
            // not come from the database.
            this.EnsureOpened();
            this.LogInfo("Invoking getCatalogs()", RealDbConnectionBase.InfoLogLevel);
            this.LogInfo("Single Catalog:EvdeFen", RealDbConnectionBase.InfoLogLevel);
            // Always exactly one catalog, the fixed name "EvdeFen", with a null second argument.
            // It matches what GetCatalogName reports for every row read later.
            TypeNameKey[] result = new TypeNameKey[]
            {
                new TypeNameKey("EvdeFen", null)
            };
            return result;
        }


        public override NamedDescriptor[] GetSchemas(string catalog)
        {
            this.EnsureOpened();
            this.LogInfo(StringUtil.FormatMessage("Invoking getSchemas({0})", new string[]
            {
                        catalog
            }), RealDbConnectionBase.InfoLogLevel);
            // A null catalog, or "EvdeFen" in any letter case, selects the single schema. For
            // example "evdefen" returns one descriptor, while "main" returns an empty array, not
            // null.
            bool flag = catalog == null || StringUtil.EqualsIgnoreCase(catalog, "EvdeFen");
            NamedDescriptor[] result;
            if (flag)
            {
                this.LogInfo(StringUtil.FormatMessage("Single Schema. Catalog:{0}, Schema:{1}", new string[]
                {
                            "EvdeFen",
                            this.GetProviderName()
                }), RealDbConnectionBase.InfoLogLevel);
                NamedDescriptor[] schemas = new NamedDescriptor[1];
                // The schema name is the provider name "SQLite", the same value GetSchemaName
                // returns for reader rows.
                schemas[0] = new NamedDescriptor("EvdeFen", this.GetProviderName(), null);
                result = schemas;
            }
            else
            {
                result = new NamedDescriptor[0];
            }
            return result;
        }


        public override IndexDefinition[] GetPrimaryKeyInfos(string catalog, string schema, string table)
        {
            // Only the table name is passed on; catalog and schema are ignored because this
            // provider models one catalog and one schema.
            IndexDefinition[] result = this.GetSqlitePrimaryKeys(table);
            return result;
        }


        public override FieldDefinition[] GetCrossReferences(string catalog, string schema, string table, int mode)
        {
            // Only table and mode reach the SQLite lookup; catalog and schema are not used.
            FieldDefinition[] result = this.GetSqliteForeignKeys(table, mode);
            return result;
        }


        public override AlterResult TransferRows(DbConnection2 source, QueryField table, AlterOptions options)
        {
            // Flags are changed on the object returned by Clone, not on options itself.
            AlterOptions alterOptions = options.Clone();
            // Only when mode 1 is set are the two alteration flags stripped. In any other mode the
            // options reach the base unchanged.
            bool flag = alterOptions.HasMode(1);
            AlterResult result;
            if (flag)
            {
                flag = alterOptions.HasFlag(32);
                if (flag)
                {
                    // -33 is the bitwise complement of 32, so only bit 32 is cleared. For example,
                    // Flags 49 (32+16+1) becomes 17 here and then 1 after bit 16 is cleared below.
                    alterOptions.Flags &= -33;
                    this.WriteLog(RealDbConnectionBase.WarningLogLevel, "[" + this.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
                }
                flag = alterOptions.HasFlag(16);
                if (flag)
                {
                    alterOptions.Flags &= -17;
                    this.WriteLog(RealDbConnectionBase.WarningLogLevel, "[" + this.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "The column size alteration is disabled.", null);
                }
            }
            // The base transfer runs with the adjusted options whether or not mode 1 was set.
            result = base.TransferRows(source, table, alterOptions);
            return result;
        }


        public override DbCommand PrepareUpsertCommand(QueryField table, ColumnMetadata[] columns, int[] columnIndexes, out DataTable parameterTable)
        {
            // The identifierCase template quotes both the column names and the placeholder tokens
            // inside the SQL text.
            ReplacementTemplate quoteTemplate = identifierCase;
            TextBuilder text = new TextBuilder();
            TextBuilder text2 = new TextBuilder();
            int num = 0;
            while (num < columnIndexes.Length)
            {
                bool flag = columnIndexes[num] == -1;
                if (!flag)
                {
                    ColumnMetadata column = columns[columnIndexes[num]];
                    // A comma is written only once something has been appended, so a skipped first
                    // entry never leaves a leading comma.
                    bool flag2 = text.GetLength() > 0;
                    if (flag2)
                    {
                        text.Append(",");
                        text2.Append(",");
                    }
                    text.Append(quoteTemplate.FormatName(column.GetDisplayName()));
                    // num + 1 makes placeholders 1-based: index 0 becomes @p1.
                    text2.Append(new ColumnRef("@p" + (num + 1)).ToSql(quoteTemplate));
                }
                num++;
            }
            // The table is qualified by the override below, so only its bare name appears in the
            // statement.
            string tableName = this.GetTableQualifiedName(table);
            string commandText = "REPLACE INTO " + tableName + " (" + text.ToString() + ") VALUES (" + text2.ToString() + ")";
            // Parameter names are rendered with a separate template from CreateIdentifierCase, not
            // the one used for the SQL text.
            ReplacementTemplate parameterTemplate = this.CreateIdentifierCase();
            DbCommand dbCommand = this.GetDbConnection().CreateCommand();
            dbCommand.CommandText = commandText;
            // UpdateRowSource.None keeps ADO.NET from copying output parameters or returned rows
            // back into the source row after each execution.
            dbCommand.UpdatedRowSource = UpdateRowSource.None;
            parameterTable = new DataTable();
            num = 0;
            while (num < columnIndexes.Length)
            {
                bool flag = columnIndexes[num] == -1;
                if (!flag)
                {
                    ColumnMetadata column = columns[columnIndexes[num]];
                    DbParameter dbParameter = dbCommand.CreateParameter();
                    // SourceColumn is the display name, and the DataTable column added below has
                    // the same name. That shared name is what binds each parameter to its value
                    // when rows are executed.
                    dbParameter.SourceColumn = column.GetDisplayName();
                    dbParameter.ParameterName = new ColumnRef("@p" + (num + 1)).ToSql(parameterTemplate);
                    dbCommand.Parameters.Add(dbParameter);
                    // Columns are typed object so that any value, including the strings and
                    // integers ConvertValue produces, can be stored without conversion.
                    parameterTable.Columns.Add(new DataColumn(column.GetDisplayName(), typeof(object)));
                }
                num++;
            }
            DbCommand result = dbCommand;
            return result;
        }


        /// <summary>
        /// Values are matched to parameterTable's columns by position, so they must follow the
        /// order of the non-skipped entries in columnIndexes.
        /// </summary>
        public override void SetUpsertParameters(DataTable table, object[] values)
        {
            table.Rows.Add(values);
        }


        public override QueryField CreateTempTableFrom(QueryField source, QueryField destination, bool dropExisting, AlterOptions options)
        {
            // All three name parts go through ChangeIdentifierCase. Only the GetColumnName part
            // reaches the SQL, though, because GetTableQualifiedName here keeps nothing else.
            QueryField target = new QueryField(this.ChangeIdentifierCase(destination.GetSchemaName()), this.ChangeIdentifierCase(destination.GetTableName()), this.ChangeIdentifierCase(destination.GetColumnName()));
            string text = this.GetTableQualifiedName(target);
            string text2 = this.GetTableQualifiedName(source);
            bool flag = dropExisting;
            // With dropExisting, the drop runs before the create, so a table left by an earlier
            // run does not make CREATE TABLE fail. IF EXISTS keeps the drop from erroring when
            // there is no such table.
            if (flag)
            {
                string dropFormat = "DROP TABLE IF EXISTS {0};\n";
                string[] array = new string[1];
                array[0] = text;
                string dropSql = StringUtil.FormatMessage(dropFormat, array);
                this.ExecuteAndRelease(new SessionContext(new SqlText(dropSql, null, CommandKind.DropTable), 1), null, 0);
            }
            // CREATE TABLE ... AS SELECT * copies the source's columns and rows into a new table.
            // The returned target names the table just created.
            string createFormat = "CREATE TABLE {0} AS SELECT * FROM {1};";
            string[] array2 = new string[2];
            array2[0] = text;
            array2[1] = text2;
            string createSql = StringUtil.FormatMessage(createFormat, array2);
            this.ExecuteAndRelease(new SessionContext(new SqlText(createSql, null, CommandKind.CreateTable), 1), null, 0);
            QueryField result = target;
            return result;
        }


        protected internal override CacheKey[] GetTablesByType(string catalog, string schema, bool tables)
        {
            this.EnsureOpened();
            this.LogInfo(StringUtil.FormatMessage("Invoking getTables({0}, {1})", new string[]
            {
                        catalog,
                        schema
            }), RealDbConnectionBase.InfoLogLevel);
            // true reads the "Tables" collection with the fourth restriction, the table type, set
            // to "TABLE". false reads "Views" with no restriction.
            bool flag = tables;
            DataReaderWrapper reader;
            if (flag)
            {
                reader = new DataReaderWrapper(this.Connection.GetSchema("Tables", new string[]
                {
                            null,
                            null,
                            null,
                            "TABLE"
                }));
            }
            else
            {
                reader = new DataReaderWrapper(this.Connection.GetSchema("Views", new string[]
                {
                            null,
                            null,
                            null
                }));
            }
            // Catalog and schema are not used as GetSchema restrictions; they are only logged and
            // handed to ReadTables.
            CacheKey[] result = ReadTables(reader, catalog, schema, tables);
            return result;
        }


        protected internal override void OnConnectionOpened(DbConnection connection)
        {
            // Base handling runs first, then the connection string check for backslash-prefixed
            // data sources.
            base.OnConnectionOpened(connection);
            this.EnableParseViaFramework(connection);
        }


        public override ColumnMetadata[] GetColumns(string catalog, string schema, string table)
        {
            this.EnsureOpened();
            this.LogInfo(StringUtil.FormatMessage("Invoking getColumns({0}, {1}, {2})", new string[]
            {
                        catalog,
                        schema,
                        table
            }), RealDbConnectionBase.InfoLogLevel);
            // Only the third restriction, the table name, is set; a null table leaves the columns
            // of every table in the result.
            DataReaderWrapper reader = new DataReaderWrapper(this.Connection.GetSchema("Columns", new string[]
            {
                        null,
                        null,
                        table
            }));
            // An empty list is passed as the extra-attribute collection.
            ColumnMetadata[] result = ReadColumns(reader, new TypedList<string>(), catalog, schema, table);
            return result;
        }


        public override ModuleDescriptor[] GetProcedures(string catalog, string schema, string procedure)
        {
            this.EnsureOpened();
            this.LogInfo(StringUtil.FormatMessage("Invoking getProcedures({0}, {1})", new string[]
            {
                        catalog,
                        schema
            }), RealDbConnectionBase.InfoLogLevel);
            // Always an empty array after logging; no procedure lookup runs against the
            // connection.
            ModuleDescriptor[] result = new ModuleDescriptor[0];
            return result;
        }


        public override ScanSettings[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            this.EnsureOpened();
            this.LogInfo(StringUtil.FormatMessage("Invoking getProcedureParameters({0}, {1}, {2})", new string[]
            {
                        catalog,
                        schema,
                        procedure
            }), RealDbConnectionBase.InfoLogLevel);
            // Always an empty array after logging, like GetProcedures.
            ScanSettings[] result = new ScanSettings[0];
            return result;
        }


        protected internal override string GetProviderName()
        {
            string result = "SQLite";
            return result;
        }


        protected internal override DataProviderBase CreateDriver(string driver, string catalog, SynchronizedTable<string, string> properties)
		{
			// All three arguments are ignored; the adapter is always looked up under
			// "System.Data.SQLite".
			DataProviderBase result = DataProviderBase.GetAdapterForProvider("System.Data.SQLite");
			return result;
		}


        protected internal override DdlTypeRewriter CreateMetaDataFormat()
        {
            DdlTypeRewriter result = new SqliteMetaDataProvider.FunctionRewriter(this, false, false);
            return result;
        }


        /// <summary>
        /// The fixed catalog name is returned for every row, so metadata rows agree with
        /// GetCatalogs whatever the reader holds.
        /// </summary>
        protected internal override string GetCatalogName(DataReaderWrapper dr)
        {
            string result = "EvdeFen";
            return result;
        }


        protected internal override string GetSchemaName(DataReaderWrapper dr)
        {
            string result = this.GetProviderName();
            return result;
        }


        protected internal override string BuildConnectionString(SynchronizedTable<string, string> properties)
        {
            // "database" wins. "datasource" is consulted only when "database" is null, not when it
            // is empty, so an empty "database" value fails the check below.
            string text = properties.GetItem("database");
            bool flag = text == null;
            if (flag)
            {
                text = properties.GetItem("datasource");
            }
            flag = (text == null || text.Length <= 0);
            if (flag)
            {
                throw new SinkException("SQLite", "You must provide a value for the database to connect to.");
            }
            // The file must already exist, so this path never creates a new database file; a
            // missing file raises SinkException with the path in the message.
            FileSource databaseFile = new FileSource(text);
            flag = !databaseFile.Exists();
            if (flag)
            {
                throw new SinkException("SQLite", "The specified database could not be found: " + text + ".");
            }
            TextBuilder text2 = new TextBuilder();
            // The value is appended as given, so "a.db" yields exactly "Data Source=a.db".
            text2.Append("Data Source=").Append(text);
            string result = text2.ToString();
            return result;
        }


        protected internal override ColumnMetadata CreateColumnInfo(DataReaderWrapper dr, TypedList<string> extra, string catalog, string schema, string table)
        {
            // Catalog, schema and table fall back to the method arguments when the row does not
            // supply them.
            string catalogName = dr.GetStringOrDefault("table_catalog", catalog);
            string schemaName = dr.GetStringOrDefault("table_schema", schema);
            string tableName = dr.GetStringOrDefault("table_name", table);
            string columnName = dr.GetString("column_name");
            // The type code comes from the data_type text through GetTypeCode below, so any type
            // name containing "blob" becomes code 1.
            int num = this.GetTypeCode(dr.GetString("data_type"));
            // Nested defaults choose the precision: datetime_precision, else numeric_precision,
            // else character_maximum_length, else 2000. A text column with only a
            // character_maximum_length of 255 gets 255.
            int num2 = dr.GetIntOrDefault("datetime_precision", dr.GetIntOrDefault("numeric_precision", dr.GetIntOrDefault("character_maximum_length", 2000)));
            string searchable = this.GetIsSearchable(-99, dr.GetString("data_type"));
            // Attributes are stored as alternating key and value strings: "SystemDataType", then
            // the type name for the code, then "isSearchable", then its value.
            TypedList<string> attributes = new TypedList<string>();
            attributes.Add("SystemDataType");
            attributes.Add(RealDbConnectionBase.GetTypeNameForCode(num));
            attributes.Add("isSearchable");
            attributes.Add(searchable);
            // Display size is derived from the type code and precision. The nullability,
            // read-only, primary-key and autoincrement flags are read from their own collection
            // columns.
            ColumnMetadata result = new ColumnMetadata(dr.GetInt("ordinal_position"), catalogName, schemaName, tableName, columnName, num, 0, num2, ColumnTypeMapper.GetDisplaySize(num, num2), dr.GetInt("numeric_scale"), false, true, false, dr.GetBoolean("isnullable"), dr.GetBoolean("ISREADONLY"), dr.GetBoolean("PRIMARY_KEY"), dr.GetBoolean("AUTOINCREMENT"), null, null, attributes);
            return result;
        }


        protected internal override IndexDefinition CreatePrimaryKeyInfo(DataReaderWrapper dr, string catalog, string primaryKey)
        {
            // The key sequence and names come from the row, but catalog and schema always come
            // from the fixed values above.
            IndexDefinition result = new IndexDefinition(dr.GetShort("KEY_SEQ"), dr.GetString("PK_NAME"), this.GetCatalogName(dr), this.GetSchemaName(dr), dr.GetString("TABLE_NAME"), dr.GetString("COLUMN_NAME"), null);
            return result;
        }


        protected internal override FieldDefinition CreateForeignKeyInfo(DataReaderWrapper dr, string catalog, string foreignKey)
        {
            // Both the primary-key side and the foreign-key side get the same fixed catalog and
            // schema.
            FieldDefinition result = new FieldDefinition(dr.GetShort("KEY_SEQ"), this.GetCatalogName(dr), this.GetSchemaName(dr), dr.GetString("PKTABLE_NAME"), dr.GetString("PKCOLUMN_NAME"), this.GetCatalogName(dr), this.GetSchemaName(dr), dr.GetString("FKTABLE_NAME"), dr.GetString("FKCOLUMN_NAME"), dr.GetString("PK_NAME"), dr.GetString("FK_NAME"), dr.GetInt("DEFERRABILITY"), null);
            return result;
        }


        protected internal override string GetIdentityQuery(string column, string catalog, string schema, string table)
        {
            // The identity value is read as MAX of the column, and the column name doubles as the
            // alias. Column id on table t gives SELECT MAX(id) AS id FROM followed by the
            // unqualified, quoted name of t.
            string result = StringUtil.FormatMessage("SELECT MAX({0}) AS {1} FROM {2}", new string[]
            {
                        column,
                        column,
                        this.GetTableQualifiedName(new QueryField(catalog, schema, table))
            });
            return result;
        }


        protected internal override DbType MapDbType(DbType type)
        {
            DbType result;
            // Only Boolean is remapped, to Int32. This pairs with ConvertValue turning bools into
            // 1 or 0.
            if (type != DbType.Boolean)
            {
                result = type;
            }
            else
            {
                result = DbType.Int32;
            }
            return result;
        }


        protected internal override object ConvertValue(object value, int typeCode, int mode)
        {
            bool flag = value == null;
            object result;
            // A null value returns null without reaching the base conversion.
            if (flag)
            {
                result = null;
            }
            else
            {
                flag = (value is DateTimeValue);
                if (flag)
                {
                    // DateTimeValue is turned into a time span or date first, according to
                    // storeGmtDateTime, so the type code 17 checks below can see a TimeSpan.
                    value = RealDbConnectionBase.GetTimeSpanOrDate((DateTimeValue)value, storeGmtDateTime);
                }
                // For type code 17, time values are returned directly as text and skip
                // base.ConvertValue.
                flag = (typeCode == 17);
                if (flag)
                {
                    flag = (value is TimeValue);
                    if (flag)
                    {
                        result = ((TimeValue)value).ToString();
                        return result;
                    }
                    flag = (value is TimeSpan);
                    if (flag)
                    {
                        // A TimeSpan of 1 h 2 min 3.5 s becomes "01:02:03.500".
                        result = ((TimeSpan)value).ToString("hh':'mm':'ss'.'fff");
                        return result;
                    }
                }
                flag = (typeCode == 3 && value is bool);
                if (flag)
                {
                    // For type code 3, bools become 1 or 0 before the base conversion; other types
                    // pass through unchanged.
                    value = ((bool)value) ? 1 : 0;
                }
                result = base.ConvertValue(value, typeCode, mode);
            }
            return result;
        }


        protected internal override BulkOperationBase2 CreateLogger()
        {
            string verbosity = this.connectionInfo.GetSetting("Verbosity");
            int num = RealDbConnectionBase.DefaultLogLevel;
            // An empty or missing Verbosity keeps DefaultLogLevel.
            bool flag = !StringUtil.IsNullOrEmpty(verbosity);
            if (flag)
            {
                try
                {
                    // A SinkException from parsing is swallowed below, so an unparsable value also
                    // leaves the default level.
                    num = StringUtil.ParseInt(verbosity, num);
                }
                catch (SinkException)
                {
                }
            }
            BulkTransferOperation logger = new BulkTransferOperation(this, this.connectionInfo.GetLogTarget(), num, 2);
            // The logger is built with the chosen level but returned disabled.
            logger.SetEnabled(false);
            BulkOperationBase2 result = logger;
            return result;
        }


        protected internal override CellBatch CreateDataTypeTable()
        {
            // Each entry pairs a SQLite storage type, held in Name and DefaultValue, with a
            // generic type named in Description. Several entries share a Name: three map to INT,
            // three to REAL, two to BLOB and two to DATETIME, so a lookup by Name can match more
            // than one row.
            CellBatch types = new CellBatch();
            ConnectionOptions dataType = new ConnectionOptions();
            dataType.Name = "TEXT";
            dataType.Length = 16;
            dataType.Scale = 2147483647;
            dataType.DefaultValue = "TEXT";
            dataType.Caption = null;
            dataType.Description = "VARCHAR";
            dataType.IsEnabled = true;
            dataType.IsVisible = true;
            dataType.Format = null;
            dataType.Category = null;
            types.Add(dataType);
            ConnectionOptions dataType2 = new ConnectionOptions();
            dataType2.Name = "INT";
            dataType2.Length = 3;
            dataType2.Scale = 10;
            dataType2.DefaultValue = "INT";
            dataType2.Caption = null;
            dataType2.Description = "BIT";
            dataType2.IsEnabled = true;
            dataType2.IsVisible = true;
            dataType2.Format = null;
            dataType2.Category = null;
            types.Add(dataType2);
            ConnectionOptions dataType3 = new ConnectionOptions();
            dataType3.Name = "BLOB";
            dataType3.Length = 1;
            dataType3.Scale = 2147483647;
            dataType3.DefaultValue = "BLOB";
            dataType3.Caption = null;
            dataType3.Description = "BINARY";
            dataType3.IsEnabled = true;
            dataType3.IsVisible = true;
            dataType3.Format = null;
            dataType3.Category = null;
            types.Add(dataType3);
            ConnectionOptions dataType4 = new ConnectionOptions();
            dataType4.Name = "BIGINT";
            dataType4.Length = 12;
            dataType4.Scale = 10;
            dataType4.DefaultValue = "BIGINT";
            dataType4.Caption = null;
            dataType4.Description = "BIGINT";
            dataType4.IsEnabled = true;
            dataType4.IsVisible = true;
            dataType4.Format = null;
            dataType4.Category = null;
            types.Add(dataType4);
            ConnectionOptions dataType5 = new ConnectionOptions();
            dataType5.Name = "INT";
            dataType5.Length = 11;
            dataType5.Scale = 10;
            dataType5.DefaultValue = "INT";
            dataType5.Caption = null;
            dataType5.Description = "INTEGER";
            dataType5.IsEnabled = true;
            dataType5.IsVisible = true;
            dataType5.Format = null;
            dataType5.Category = null;
            types.Add(dataType5);
            ConnectionOptions dataType6 = new ConnectionOptions();
            dataType6.Name = "INT";
            dataType6.Length = 10;
            dataType6.Scale = 10;
            dataType6.DefaultValue = "INT";
            dataType6.Caption = null;
            dataType6.Description = "SMALLINT";
            dataType6.IsEnabled = true;
            dataType6.IsVisible = true;
            dataType6.Format = null;
            dataType6.Category = null;
            types.Add(dataType6);
            ConnectionOptions dataType7 = new ConnectionOptions();
            dataType7.Name = "REAL";
            dataType7.Length = 15;
            dataType7.Scale = 53;
            dataType7.DefaultValue = "REAL";
            dataType7.Caption = null;
            dataType7.Description = "FLOAT";
            dataType7.IsEnabled = true;
            dataType7.IsVisible = true;
            dataType7.Format = null;
            dataType7.Category = null;
            types.Add(dataType7);
            ConnectionOptions dataType8 = new ConnectionOptions();
            dataType8.Name = "REAL";
            dataType8.Length = 8;
            dataType8.Scale = 53;
            dataType8.DefaultValue = "REAL";
            dataType8.Caption = null;
            dataType8.Description = "DOUBLE";
            dataType8.IsEnabled = true;
            dataType8.IsVisible = true;
            dataType8.Format = null;
            dataType8.Category = null;
            types.Add(dataType8);
            ConnectionOptions dataType9 = new ConnectionOptions();
            dataType9.Name = "REAL";
            dataType9.Length = 7;
            dataType9.Scale = 53;
            dataType9.DefaultValue = "REAL";
            dataType9.Caption = null;
            dataType9.Description = "DECIMAL";
            dataType9.IsEnabled = true;
            dataType9.IsVisible = true;
            dataType9.Format = null;
            dataType9.Category = null;
            types.Add(dataType9);
            ConnectionOptions dataType10 = new ConnectionOptions();
            dataType10.Name = "DATE";
            dataType10.Length = 5;
            dataType10.Scale = 3;
            dataType10.DefaultValue = "DATE";
            dataType10.Caption = null;
            dataType10.Description = "DATE";
            dataType10.IsEnabled = true;
            dataType10.IsVisible = true;
            dataType10.Format = null;
            dataType10.Category = null;
            types.Add(dataType10);
            ConnectionOptions dataType11 = new ConnectionOptions();
            dataType11.Name = "DATETIME";
            dataType11.Length = 17;
            dataType11.Scale = 5;
            dataType11.DefaultValue = "DATETIME";
            dataType11.Caption = null;
            dataType11.Description = "TIME";
            dataType11.IsEnabled = true;
            dataType11.IsVisible = true;
            dataType11.Format = null;
            dataType11.Category = null;
            types.Add(dataType11);
            ConnectionOptions dataType12 = new ConnectionOptions();
            dataType12.Name = "DATETIME";
            dataType12.Length = 6;
            dataType12.Scale = 8;
            dataType12.DefaultValue = "DATETIME";
            dataType12.Caption = null;
            dataType12.Description = "TIMESTAMP";
            dataType12.IsEnabled = true;
            dataType12.IsVisible = true;
            dataType12.Format = null;
            dataType12.Category = null;
            types.Add(dataType12);
            ConnectionOptions dataType13 = new ConnectionOptions();
            // Of the thirteen entries, this UUID one alone has IsEnabled and IsVisible set to
            // false.
            dataType13.Name = "BLOB";
            dataType13.Length = 9;
            dataType13.Scale = 16;
            dataType13.DefaultValue = "BLOB";
            dataType13.Caption = null;
            dataType13.Description = "UUID";
            dataType13.IsEnabled = false;
            dataType13.IsVisible = false;
            dataType13.Format = null;
            dataType13.Category = null;
            types.Add(dataType13);
            CellBatch result = types;
            return result;
        }


        protected internal override int GetTypeCode(string dataType)
        {
            // The match is a case-insensitive substring test, so "BLOB" and "longblob" both map to
            // code 1 without consulting the base.
            bool flag = StringUtil.ContainsIgnoreCase(dataType, "blob");
            int result;
            if (flag)
            {
                result = 1;
            }
            else
            {
                result = base.GetTypeCode(dataType);
            }
            return result;
        }


        protected internal override string GetTableQualifiedName(QueryField table)
        {
            // Only the part returned by GetColumnName is kept, with catalog and schema set to
            // null, so every table name is rendered unqualified.
            QueryField tableOnly = new QueryField(null, null, table.GetColumnName(), null);
            string result = base.GetTableQualifiedName(tableOnly);
            return result;
        }


        /// <summary>
        /// Scans the opened connection's string and, if a data source value starts with a backslash
        /// (for example a UNC path), sets ParseViaFramework to true on the connection.
        /// </summary>
        private void EnableParseViaFramework(DbConnection connection)
        {
            DbConnectionStringBuilder dbConnectionStringBuilder = new DbConnectionStringBuilder();
            dbConnectionStringBuilder.ConnectionString = connection.ConnectionString;
            bool flag = false;
            IEnumerator enumerator = dbConnectionStringBuilder.Keys.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    string text = (string)enumerator.Current;
                    // Both the "datasource" and "data source" spellings are matched in any letter
                    // case, and every key is checked.
                    bool flag2 = StringUtil.EqualsIgnoreCase("datasource", text) || StringUtil.EqualsIgnoreCase("data source", text);
                    if (flag2)
                    {
                        string text2 = dbConnectionStringBuilder[text] as string;
                        flag2 = (text2 != null && text2.StartsWith("\\"));
                        if (flag2)
                        {
                            flag = true;
                        }
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                bool flag2 = disposable != null;
                if (flag2)
                {
                    disposable.Dispose();
                }
            }
            bool flag3 = flag;
            if (flag3)
            {
                try
                {
                    // The property is looked up by reflection, so a connection type without a
                    // public ParseViaFramework property is left alone with no error.
                    PropertyInfo property = connection.GetType().GetProperty("ParseViaFramework", BindingFlags.Instance | BindingFlags.Public);
                    bool flag2 = property != null;
                    if (flag2)
                    {
                        property.SetValue(connection, true, new object[0]);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while setting the property is only logged at info level; opening
                    // the connection goes on.
                    this.LogInfo(StringUtil.FormatMessage("Setting ParseViaFramework is failed. Error:{0}", new string[]
                    {
                                StringUtil.GetErrorMessage(ex)
                    }), RealDbConnectionBase.InfoLogLevel);
                }
            }
        }


        public static bool IsSqliteName(string name)
        {
            // For example, "System.Data.SQLite" and "MySqliteDriver" give true, while null or ""
            // give false.
            bool result = !StringUtil.IsNullOrEmpty(name) && (StringUtil.ContainsIgnoreCase(name, "sqlite") || StringUtil.ContainsIgnoreCase(name, "System.Data.SQLite"));
            return result;
        }


        /// <summary>
        /// Rewriter that maps INDEXOF to SQLite's INSTR and applies NOCASE collation to column
        /// definitions.
        /// </summary>
        private sealed class FunctionRewriter : DdlTypeRewriter
        {
            public FunctionRewriter(RealDbConnectionBase access, bool c, bool m) : base(access, c, m)
            {
            }


            protected override ExpressionBase Rewrite(ExpressionBase expression)
            {
                ExpressionBase result;
                bool flag = !(expression is RoutineReference);
                if (flag)
                {
                    result = base.Rewrite(expression);
                }
                else
                {
                    RoutineReference routine = (RoutineReference)expression;
                    // The function name is compared ignoring case, so indexOf and INDEXOF are both
                    // rewritten; every other routine goes to the base rewriter.
                    flag = !StringUtil.EqualsIgnoreCase(routine.GetName(), "INDEXOF");
                    if (flag)
                    {
                        result = base.Rewrite(expression);
                    }
                    else
                    {
                        RoutineReference instr = new RoutineReference("INSTR", routine.GetOwner(), routine.GetArguments(), routine.HasExplicitName(), routine.GetOptions());
                        // INSTR is 1-based and returns 0 when nothing is found, so subtracting 1
                        // gives 0-based positions and -1 for no match: INSTR('abc','b') = 2
                        // becomes 1.
                        result = new BinaryExpression(BinaryOperator.Subtract, instr, new ColumnRef(ValueKind.Integer, "1"));
                    }
                }
                return result;
            }


            protected override ColumnBase Rewrite(ColumnBase column)
            {
                ColumnBase result;
                bool flag = !(column is RoutineReference);
                if (flag)
                {
                    result = base.Rewrite(column);
                }
                else
                {
                    RoutineReference routine = (RoutineReference)column;
                    flag = !StringUtil.EqualsIgnoreCase(routine.GetName(), "INDEXOF");
                    if (flag)
                    {
                        result = base.Rewrite(column);
                    }
                    else
                    {
                        RoutineReference instr = new RoutineReference("INSTR", routine.GetOwner(), routine.GetArguments(), routine.HasExplicitName(), routine.GetOptions());
                        // This is the same rewrite as for expressions, wrapped in SchemaNode so
                        // the result can stand where a ColumnBase is expected.
                        result = new SchemaNode(new BinaryExpression(BinaryOperator.Subtract, instr, new ColumnRef(ValueKind.Integer, "1")));
                    }
                }
                return result;
            }


            protected override ColumnDefinition2 Rewrite(ColumnDefinition2 column)
            {
                ColumnDefinition2 rewritten = base.Rewrite(column);
                // When storeValueAsCaseSensitive is false, the result is a clone of the incoming
                // column rather than the base's output, with Collation set to NOCASE.
                bool caseSensitive = this.DataAccess.storeValueAsCaseSensitive;
                if (!caseSensitive)
                {
                    rewritten = (ColumnDefinition2)column.Clone();
                    rewritten.Collation = "NOCASE";
                }
                ColumnDefinition2 result = rewritten;
                return result;
            }
        }
	}
}

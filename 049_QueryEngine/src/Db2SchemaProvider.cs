using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Text;

namespace QueryEngine
{
    // =================================================================================
    // DB2
    // =================================================================================
    internal partial class Db2SchemaProvider : RealDbConnectionBase
    {
        /// <summary>
        /// The catalog name of the current connection.
        /// </summary>
        private string catalogName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connProps">Connection properties</param>
        public Db2SchemaProvider(AdapterOptions connProps)
            : base(connProps)
        {
        }

        /// <summary>
        /// Gets the metadata provider options
        /// </summary>
        /// <returns>
        /// Returns the metadata provider options.
        /// </returns>
        protected internal override ReplacementTemplate CreateIdentifierCase()
        {
            ReplacementTemplate options = base.CreateIdentifierCase();
            // Both flags default to false when the setting is missing or unparseable.
            options.SetStoresLowerCase(StringUtil.ToBoolean(GetConnectionSetting("storeslowercaseidentifiers"), false));
            options.SetStoresUpperCase(StringUtil.ToBoolean(GetConnectionSetting("storesuppercaseidentifiers"), false));
            return options;
        }

        /// <summary>
        /// Provides the DB2 specific grammer information.
        /// </summary>
        /// <returns></returns>
        public override QueryOptions GetConnectionOptions()
        {
            // The options are built once and cached. Later calls return the same instance,
            // including the aliases set here.
            if (this.parserOptions == null)
            {
                this.parserOptions = base.GetConnectionOptions();
                this.parserOptions.Aliases = new string[] { "database", "server" };
                this.parserOptions.Debug = true;
            }

            return this.parserOptions;
        }

        /// <summary>
        /// Returns all catalogs available in the current connection.
        /// </summary>
        /// <returns>All catalogs available in the current connection.</returns>
        public override TypeNameKey[] GetCatalogs()
        {
            this.EnsureOpened();
            LogInfo("Invoking getCatalogs()", RealDbConnectionBase.InfoLogLevel);
            LogInfo("Single Catalog:" + this.catalogName, RealDbConnectionBase.InfoLogLevel);

            // DB2 exposes one catalog per connection, namely the database name captured when the
            // connection was opened.
            TypeNameKey[] result = { new TypeNameKey(this.catalogName, null) };
            return result;
        }

        /// <summary>
        /// Returns all schemas available in the current connection.
        /// </summary>
        /// <param name="catalog">This is used to restrict the schema names matching this catalog.</param>
        /// <returns>All schemas available in the current connection.</returns>
        public override NamedDescriptor[] GetSchemas(string catalog)
        {
            this.EnsureOpened();
            // Lookups are upper-cased when identifiers are stored in upper case, because the
            // catalog views hold names in stored form.
            catalog = identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(catalog) : catalog;
            this.LogInfo(StringUtil.Format("Invoking getSchemas({0})", new string[] { catalog }), RealDbConnectionBase.InfoLogLevel);
            // Only the single catalog of the connection exists, so any other catalog name yields
            // an empty array. A null catalog means all schemas of the current catalog.
            if (catalog != null && !StringUtil.EqualsIgnoreCase(catalog, this.catalogName))
            {
                return new NamedDescriptor[0];
            }

            DataTable dataTable = this.Connection.GetSchema("Schemas");
            NamedDescriptor[] result = new NamedDescriptor[dataTable.Rows.Count];
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow dataRow = dataTable.Rows[i];
                result[i] = new NamedDescriptor(this.catalogName, dataRow["TABLE_SCHEMA"] as string, null);
                this.LogInfo(StringUtil.Format("SchemaInfo Catalog:{0}, Schema:{1}", new string[] { result[i].GetName(), result[i].GetDescription() }), RealDbConnectionBase.InfoLogLevel);
            }

            this.LogInfo("Success getSchemas. SchemaCount:" + result.Length, RealDbConnectionBase.InfoLogLevel);
            return result;
        }

        /// <summary>
        /// Gets the primary key meta rows.
        /// </summary>
        /// <param name="tableCatalog">The table catalog.</param>
        /// <param name="tableSchema">The table schema.</param>
        /// <param name="tableName">The table name.</param>
        /// <returns>An array of the primary key meta rows.</returns>
        internal override TypedList<string> GetKeyColumnSet(string tableCatalog, string tableSchema, string tableName)
        {
            // The table name is quoted when it is not upper case, so a mixed-case table is found
            // by the PrimaryKeys restriction.
            return this.ReadPrimaryKeyNames(new DataReaderWrapper(this.Connection.GetSchema("PrimaryKeys", new string[] { tableCatalog, tableSchema, this.QuoteIfNeeded(tableName) })), tableCatalog, tableSchema, tableName);
        }

        /// <summary>
        /// Gets the list of the tables.
        /// </summary>
        /// <param name="tableCatalog">The table catalog.</param>
        /// <param name="tableSchema">The table schema.</param>
        /// <param name="isTable">isTable=true s for getting table list, isTable=false for view list.</param>
        /// <returns>The table information array.</returns>
        protected internal override CacheKey[] GetTablesByType(string tableCatalog, string tableSchema, bool isTable)
        {
            DataReaderWrapper schemaReader = new DataReaderWrapper(this.Connection.GetSchema("Tables", new string[] { tableCatalog, tableSchema, null, (isTable) ? "TABLE" : "VIEW" }));
            return this.ReadTables(schemaReader, tableCatalog, tableSchema, isTable);
        }

        /// <summary>
        /// Gets the column information list.
        /// </summary>
        /// <param name="catalog">the catalog name.</param>
        /// <param name="schema">null, "", or a valid schema name that conforms to the owner restriction rules of the database.</param>
        /// <param name="table">a table name</param>
        /// <returns>an array of column information</returns>
        public override ColumnMetadata[] GetColumns(string catalog, string schema, string table)
        {
            this.EnsureOpened();

            catalog = identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(catalog) : catalog;
            schema = identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(schema) : schema;
            table = identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(table) : table;
            this.LogInfo(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), RealDbConnectionBase.InfoLogLevel);

            DataValueCollection invSchemaParams = new DataValueCollection();
            TextBuilder sb = new TextBuilder("SELECT TABSCHEMA AS ").Append("TABLE_SCHEMA");
            sb.Append(", TABNAME, COLNAME, TYPENAME, KEYSEQ, LENGTH, COLNO, SCALE, NULLS, IDENTITY FROM SYSCAT.COLUMNS WHERE ");

            // The schema filter is added only for a non-empty schema. With a null or empty schema,
            // columns from every schema with that table name are returned.
            if (!StringUtil.IsNullOrEmpty(schema))
            {
                invSchemaParams.Add(new DataValue("TABLE_SCHEMA", (object)schema));
                sb.Append("TABSCHEMA=").Append("@TABLE_SCHEMA").Append(" AND ");
            }

            invSchemaParams.Add(new DataValue("TABLE_NAME", (object)table));
            // Ordering by COLNO keeps columns in table definition order. ExecuteMerge relies on
            // these positions.
            sb.Append("TABNAME=").Append("@TABLE_NAME").Append(" ORDER BY COLNO");

            DataReaderWrapper schemaReader = this.ExecuteSimpleQuery(sb.ToString(), invSchemaParams);
            return this.ReadColumns(schemaReader, null, catalog, schema, table);
        }

        /// <summary>
        /// Gets a descriptions of foreign key columns that reference a given table's primary key columns (the foreign keys exported by the table).
        /// </summary>
        /// <param name="catalog">a catalog name.</param>
        /// <param name="schema">null, "", or a valid schema name that conforms to the meta schema restriction rules of the database.</param>
        /// <param name="table">a table name.</param>
        /// <param name="by">ForeignKeyResult.BY_PRIMARY_KEY or ForeignKeyResult.BY_FOREIGN_KEY.</param>
        /// <returns>an array of column information</returns>
        public override FieldDefinition[] GetCrossReferences(string catalog, string schema, string table, int by)
        {
            this.EnsureOpened();

            catalog = identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(catalog) : catalog;
            schema = identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(schema) : schema;
            table = identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(table) : table;
            this.LogInfo(StringUtil.Format("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[] { catalog, schema, table, "" + by }), RealDbConnectionBase.InfoLogLevel);

            DataReaderWrapper schemaReader;
            // A value of 1 restricts on the foreign-key table (the last three restrictions). Any
            // other value restricts on the referenced primary-key table (the first three).
            if (by == 1)
            {
                // Foreign keys
                schemaReader = new DataReaderWrapper(this.Connection.GetSchema("ForeignKeys", new string[] { null, null, null, catalog, schema, table }));
            }
            else
            {
                // Primary Keys
                schemaReader = new DataReaderWrapper(this.Connection.GetSchema("ForeignKeys", new string[] { catalog, schema, table, null, null, null }));
            }

            return this.ReadForeignKeys(schemaReader, schema, table);
        }

        /// <summary>
        /// Gets a descriptions of columns that comprise the primary key for a given table.
        /// </summary>
        /// <param name="catalog">a catalog name.</param>
        /// <param name="schema">null, "", or a valid schema name that conforms to the meta schema restriction rules of the database.</param>
        /// <param name="table">a table name.</param>
        /// <returns>an array of column information</returns>
        public override IndexDefinition[] GetPrimaryKeyInfos(string catalog, string schema, string table)
        {
            catalog = identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(catalog) : catalog;
            schema = identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(schema) : schema;
            table = identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(table) : table;
            this.LogInfo(StringUtil.Format("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] { catalog, schema, table }), RealDbConnectionBase.InfoLogLevel);

            DataReaderWrapper schemaReader = new DataReaderWrapper(this.Connection.GetSchema("PrimaryKeys", new string[] { catalog, schema, table }));
            return this.ReadPrimaryKeys(schemaReader, schema, table);
        }

        /// <summary>
        /// Returns the rename table statement.
        /// </summary>
        /// <param name="tableInfo">The modified table.</param>
        /// <returns>
        /// The rename table SQL statement.
        /// </returns>
        public override string GetQueryString(IQueryNode tableInfo)
        {
            if (tableInfo != null && tableInfo is AlterTableStatement2)
            {
                AlterTableStatement2 rrtt = (AlterTableStatement2)tableInfo;
                if (rrtt.GetAction() is ColumnCondition)
                {
                    ColumnCondition tabName = (ColumnCondition)rrtt.GetAction();
                    // Only a rename action on an ALTER TABLE node is turned into DB2's RENAME
                    // TABLE. All other statements fall through to the base syntax.
                    return StringUtil.Format("RENAME TABLE {0} TO {1}", new string[] { this.GetTableQualifiedName(rrtt.GetTable()), this.GetTableQualifiedName(tabName.GetTarget()) });
                }
            }

            return base.GetQueryString(tableInfo);
        }

        /// <summary>
        /// Gets the alter table syntax of the RDBMS.
        /// </summary>
        /// <param name="orgSchemaInfo">The schema information of an existing table.</param>
        /// <param name="newSchemaInfo">The new schema information.</param>
        /// <param name="alterOptions">Spcify adding|dropping|modifying columns and/or primary key.</param>
        /// <returns>The alter table statement.</returns>
        public override AlterResult TransferRows(DbConnection2 orgSchemaInfo, QueryField newSchemaInfo, AlterOptions alterOptions)
        {
            AlterOptions alterSet = alterOptions.Copy();
            // When action 0x0001 is requested, the option bit 32 is cleared and a warning is
            // logged, so column data type alteration never reaches the base implementation for
            // DB2. The caller's options stay untouched, because a copy is modified.
            if (alterSet.HasAction(0x0001))
            {
                if (alterSet.HasOption(32))
                {
                    alterSet.Options &= ~32;
                    this.WriteLog(RealDbConnectionBase.WarningLogLevel, '[' + this.GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
                }
            }

            return base.TransferRows(orgSchemaInfo, newSchemaInfo, alterSet);
        }

        /// <summary>
        /// Merges the data of a staged table to an existing table.
        /// </summary>
        /// <param name="stageTable">The staged table.</param>
        /// <param name="curTable">The table to be mereged.</param>
        /// <param name="option">MergeOption.INSERT_ONLY|MergeOption.UPDATE_ONLY|MergeOption.INSERT_AND_UPDATE</param>
        public override void ExecuteMerge(QueryField stageTable, QueryField curTable, AlterOptions option)
        {
            // MERGE is only issued when the server version check passes. Otherwise a DataException
            // naming the provider is raised before any metadata is read.
            if (!this.IsServerVersionSupported())
            {
                throw new DataException(ErrorMessages.Format("The merge operation is not supported in {0} data base.", new object[] { this.GetProviderName() }));
            }

            // REPLACE can be used INSERT OR UPDATE MODE
            QueryField curTbl = new QueryField(this.ChangeIdentifierCase(curTable.GetSchemaName()), this.ChangeIdentifierCase(curTable.GetTableName()), this.ChangeIdentifierCase(curTable.GetColumnName()));
            // Column order from GetColumns, which is sorted by COLNO, fixes the positions that
            // pkColumnIndices refers to. Both lists are therefore built in this single loop.
            ColumnMetadata[] colInfoList = this.GetColumns(curTbl.GetSchemaName(), curTbl.GetTableName(), curTbl.GetColumnName());
            TypedList<string> colNames = new TypedList<string>();
            TypedList<int> pkColumnIndexList = new TypedList<int>();
            for (int i = 0, count = colInfoList.Length; i < count; i++)
            {
                ColumnMetadata column = colInfoList[i];
                colNames.Add(column.GetDisplayName());
                if (SqlStatements.IsKeyColumn(column, option))
                {
                    pkColumnIndexList.Add(i);
                }
            }

            // This copies the index list into an array for BuildMergeSql. The order follows the
            // column order, so the ON clause lists key columns in table column order.
            int[] pkColumnIndices = new int[pkColumnIndexList.CountItems()];
            for (int i = 0; i < pkColumnIndices.Length; i++)
            {
                pkColumnIndices[i] = pkColumnIndexList.GetAt(i);
            }

            string mergerSql = this.BuildMergeSql(this.GetTableQualifiedName(curTbl), this.GetTableQualifiedName(stageTable), colNames, pkColumnIndices);
            this.ExecuteAndRelease(new SessionContext(new SqlText(mergerSql, null, CommandKind.Native), 1), null, 0);
        }

        /// <summary>
        /// Copies the table schema specified by a source table.
        /// </summary>
        /// <param name="oldTableInfo">The original table.</param>
        /// <param name="newTableInfo">The new table schema information to be created.</param>
        /// <param name="isKeepIdentity">Keep identity of the original table or not.</param>
        /// <param name="opt">The table clone options.</param>
        /// <returns>
        /// The new table created.
        /// </returns>
        public override QueryField CreateTempTableFrom(QueryField oldTableInfo, QueryField newTableInfo, bool isKeepIdentity, AlterOptions opt)
        {
            QueryField newTable = new QueryField(this.ChangeIdentifierCase(newTableInfo.GetSchemaName()), this.ChangeIdentifierCase(newTableInfo.GetTableName()), this.ChangeIdentifierCase(newTableInfo.GetColumnName()));

            // Both names are upper-cased when the server stores upper-case identifiers, so the
            // unquoted DDL resolves to the stored names.
            string newTableName = this.identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(this.GetTableQualifiedName(newTable)) : this.GetTableQualifiedName(newTable);
            string oldTableName = this.identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(this.GetTableQualifiedName(oldTableInfo)) : this.GetTableQualifiedName(oldTableInfo);

            // The target table is dropped first only when the identity is to be kept. Otherwise
            // CREATE TABLE fails if the target already exists.
            if (isKeepIdentity)
            {
                this.DropTableIfExists(newTable);
            }

            // LIKE copies the column definitions of the source table, and INCLUDING IDENTITY
            // COLUMN ATTRIBUTES also carries over the identity settings.
            string cloneTableSql = "CREATE TABLE {0} LIKE {1} INCLUDING IDENTITY COLUMN ATTRIBUTES";
            this.ExecuteAndRelease(new SessionContext(new SqlText(StringUtil.Format(cloneTableSql, new string[] { newTableName, oldTableName }), null, CommandKind.Native), 1), null, 0);

            return newTable;
        }

        /// <summary>
        /// Creates a connection.
        /// </summary>
        /// <param name="isNew">When the connection poolong is enabled, true will return a new conention, false will return a existing connection.</param>
        protected internal override void OpenConnection(bool isNew)
        {
            base.OpenConnection(isNew);

            if (this.usesCustomLogger)
            {
                // The catalog name is captured from the open connection. GetCatalogs and the
                // metadata builders stamp it on every result.
                this.catalogName = this.Connection.Database;
            }
        }

        /// <summary>
        /// Specifies database type as string.
        /// </summary>
        /// <returns>Database type as string</returns>
        protected internal override string GetProviderName()
        {
            return "DB2";
        }

        /// <summary>
        /// Return the driver to use.
        /// </summary>
        /// <param name="vendor">Vendor for the driver to identify</param>
        /// <param name="port">Port number for additional detail</param>
        /// <param name="prop">Properties for additional judgement</param>
        /// <returns>Database driver</returns>
        protected internal override DataProviderBase CreateDriver(string vendor, string port, SynchronizedTable<string, string> prop)
        {
            DataProviderBase vtype = DataProviderBase.GetAdapterForProvider("IBM.Data.DB2");

            return vtype;
        }

        /// <summary>
        /// Gets a new ISqlStmtGenerator object from the DB2.
        /// </summary>
        /// <returns>
        /// The ISqlStmtGenerator object.
        /// </returns>
        protected internal override DdlTypeRewriter CreateMetaDataFormat()
        {
            DdlTypeRewriter generator = new Db2IndexOfRewriter(this, true, true);
            return generator;
        }

        /// <summary>
        /// Make connection string
        /// </summary>
        /// <param name="connProp">Connection property</param>
        /// <returns>Connection string</returns>
        protected internal override string BuildConnectionString(SynchronizedTable<string, string> connProp)
        {
            TextBuilder connStr = new TextBuilder();

            string server = connProp.GetItem("server");
            if (server == null || server.Length <= 0)
            {
                throw new SinkException("DB2", "You must provide a server to connect.");
            }

            // Server and port are required and joined as host:port in the Server keyword.
            // Database, UID and PWD are appended only when they are non-empty.
            connStr.Append("Server=").Append(server).Append(":");
            string port = connProp.GetItem("port");
            if (port == null || port.Length <= 0)
            {
                throw new SinkException("DB2", "To connect please provide a value for port.");
            }

            connStr.Append(port).Append(";");
            string database = connProp.GetItem("database");
            if (database != null && database.Length > 0)
            {
                connStr.Append("Database=").Append(database).Append(";");
            }

            string user = connProp.GetItem("user");
            if (user != null && user.Length > 0)
            {
                connStr.Append("UID=").Append(user).Append(";");
            }

            string password = connProp.GetItem("password");
            if (password != null && password.Length > 0)
            {
                connStr.Append("PWD=").Append(password).Append(";");
            }

            string sResult = connStr.ToString();
            return sResult;
        }

        /// <summary>
        /// Makes the column zero based index for a metaRow.
        /// </summary>
        /// <param name="metaRow">A meta data row.</param>
        /// <param name="metaKeys">The meta key arry.</param>
        /// <param name="catalog">The table catalog.</param>
        /// <param name="schema">The table schema.</param>
        /// <param name="table">The table name.</param>
        /// <returns>
        /// The column zero based index.
        /// </returns>
        protected internal override ColumnMetadata CreateColumnInfo(DataReaderWrapper metaRow, TypedList<string> metaKeys, string catalog, string schema, string table)
        {
            // The schema and table fall back to the requested values when the row lacks them.
            string tableSchema = metaRow.GetStringOrDefault("tabschema", schema);
            string tableName = metaRow.GetStringOrDefault("tabname", table);
            string colName = metaRow.GetString("colname");
            string typeName = metaRow.GetString("typename");

            string iconName = this.GetIsSearchable(-99, typeName);
            TypedList<string> other = new TypedList<string>();
            other.Add("isSearchable");
            other.Add(iconName);
            other.Add("SystemDataType");
            other.Add(typeName);

            int providerType = this.GetSqlTypeCode(typeName);
            bool isAutoIncrement = StringUtil.ToBoolean(metaRow.GetString("identity"), false);
            // A key sequence above 0 marks the column as part of the primary key. A missing value
            // counts as 0.
            bool isKey = metaRow.GetIntOrDefault("keyseq", 0) > 0;

            // A missing length defaults to 2000.
            int columnSize = metaRow.GetIntOrDefault("length", 2000);
            ColumnMetadata result = new ColumnMetadata(metaRow.GetInt("COLNO"), this.catalogName, tableSchema, tableName, colName, providerType, 0, columnSize, ColumnTypeMapper.GetDefaultPrecision(providerType, columnSize), metaRow.GetInt("scale"), false, true, false, StringUtil.ToBoolean(metaRow.GetString("nulls"), false), false, isKey, isAutoIncrement, null, null, other);
            return result;
        }

        /// <summary>
        /// Converts the given meta value to JDBC compliant meta value.
        /// </summary>
        /// <param name="val">The meta value which is not null.</param>
        /// <param name="apiType">The provider performance.</param>
        /// <param name="jdbcType">The conversion target Java type.</param>
        /// <returns>
        /// The converted meta value.
        /// </returns>
        protected internal override object ConvertValue(object val, int apiType, int jdbcType)
        {
            // Dates go through the GMT-aware conversion first. Booleans for API type 3 become 1 or
            // 0, non-null API type 9 values become strings, and a null for binary type 1 becomes the DB2
            // BLOB null.
            if (val is DateTimeValue)
            {
                return RealDbConnectionBase.GetTimeSpanOrDate((DateTimeValue)val, this.storeGmtDateTime);
            }
            else if (apiType == 3)
            {
                if (val is bool)
                {
                    return (bool)val ? 1 : 0;
                }
            }
            else if (apiType == 9 && val != null)
            {
                return val.ToString();
            }
            else if ((val == null) && ((apiType == 1) || (apiType == 1) || (apiType == 1)))
            {
                return this.GetBinaryNull();
            }

            return base.ConvertValue(val, apiType, jdbcType);
        }

        /// <summary>
        /// Converts a column value to a JDBC compliant value.
        /// </summary>
        /// <param name="rdr">The <see cref="IDataReader"/> containing the data.</param>
        /// <param name="i">The column ordinal.</param>
        /// <param name="jdbcType">The provider type.</param>
        /// <returns>
        /// A JDBC compliant value of the <see cref="IDataReader"/> at the specified column.
        /// </returns>
        protected internal override object ReadValue(IDataReader rdr, int i, int jdbcType)
        {
            // Type 6 (timestamp) is read with GMT handling, type 1 (binary) is read as bytes, and
            // everything else uses the base reader.
            if (jdbcType == 6)
            {
                return this.ReadDateTimeValue(rdr, i, this.storeGmtDateTime);
            }
            else if ((jdbcType == 1) || (jdbcType == 1) || (jdbcType == 1))
            {
                return this.ReadBytes(rdr, i);
            }
            else
            {
                return base.ReadValue(rdr, i, jdbcType);
            }
        }

        /// <summary>
        /// Converts the DB2 type name to the JDBC type.
        /// </summary>
        /// <param name="typeName">The native type name.</param>
        /// <returns>
        /// The converted JDBC type.
        /// </returns>
        protected internal int GetSqlTypeCode(string typeName)
        {
            // Matching is case-insensitive, and unknown type names fall back to 16, the string
            // code. The codes here must agree with those in MapProviderType.
            if (StringUtil.MatchesIgnoreCase(typeName, "SMALLINT"))
            {
                return 10;
            }
            else if (StringUtil.MatchesIgnoreCase(typeName, "INT") || StringUtil.MatchesIgnoreCase(typeName, "INTEGER"))
            {
                return 11;
            }
            else if (StringUtil.MatchesIgnoreCase(typeName, "BIGINT"))
            {
                return 12;
            }
            else if (StringUtil.MatchesIgnoreCase(typeName, "DECIMAL") || StringUtil.MatchesIgnoreCase(typeName, "NUMERIC"))
            {
                return 7;
            }
            else if (StringUtil.MatchesIgnoreCase(typeName, "DOUBLE"))
            {
                return 8;
            }
            else if (StringUtil.MatchesIgnoreCase(typeName, "REAL") || StringUtil.MatchesIgnoreCase(typeName, "FLOAT") || StringUtil.MatchesIgnoreCase(typeName, "DECFLOAT"))
            {
                return 15;
            }
            else if (StringUtil.MatchesIgnoreCase(typeName, "DATE"))
            {
                return 5;
            }
            else if (StringUtil.MatchesIgnoreCase(typeName, "TIME"))
            {
                return 17;
            }
            else if (StringUtil.MatchesIgnoreCase(typeName, "TIMESTAMP"))
            {
                return 6;
            }
            else if (StringUtil.MatchesIgnoreCase(typeName, "CHARACTER") || StringUtil.MatchesIgnoreCase(typeName, "VARCHAR") || StringUtil.MatchesIgnoreCase(typeName, "LONG VARCHAR") || StringUtil.MatchesIgnoreCase(typeName, "CLOB"))
            {
                return 16;
            }
            else if (StringUtil.MatchesIgnoreCase(typeName, "BLOB"))
            {
                return 1;
            }

            return 16;
        }

        /// <summary>
        /// Gets the object corresponding to the meta data row.
        /// </summary>
        /// <param name="metaRow">A meta data row.</param>
        /// <param name="catalog">The procedure catalog.</param>
        /// <param name="schema">The procedure schema.</param>
        /// <returns>
        /// The procedure instance.
        /// </returns>
        protected internal override ModuleDescriptor CreateProcedureInfo(DataReaderWrapper metaRow, string catalog, string schema)
        {
            ModuleDescriptor proc = new ModuleDescriptor(metaRow.GetStringOrDefault("procedure_catalog", catalog), metaRow.GetStringOrDefault("procedure_schema", schema), metaRow.GetString("procedure_name"), metaRow.GetString("procedure_type_name"), null, null);
            return proc;
        }

        /// <summary>
        /// Gets the object corresponding to the meta data row.
        /// </summary>
        /// <param name="metaRow">A meta data row.</param>
        /// <param name="catalog">The procedure catalog.</param>
        /// <param name="schema">The procedure schema.</param>
        /// <param name="name">The procedure schema.</param>
        /// <returns>
        /// The procedure parameter instance.
        /// </returns>
        protected internal override ScanSettings CreateProcedureParameterInfo(DataReaderWrapper metaRow, string catalog, string schema, string name)
        {
            string procedureCatalog = metaRow.GetStringOrDefault("procedure_catalog", catalog);
            string procedureSchema = metaRow.GetStringOrDefault("procedure_schema", schema);
            string procedureName = metaRow.GetStringOrDefault("procedure_name", name);
            string paramName = metaRow.GetString("column_name");
            string dataType = metaRow.GetString("sql_type_name");
            int providerType = this.GetTypeCode(dataType);
            int columnSize = metaRow.GetIntOrDefault("column_size", 2000);

            int direction = metaRow.GetIntOrDefault("column_type", 0);

            int type = metaRow.GetInt("ordinal_position");

            // This builds a display name of the form [catalog].[schema].[procedure].[@param], for
            // example [DB].[S].[P].[@X].
            const string columnFmt = "[{0}].[{1}].[{2}].[@{3}]";
            ScanSettings param = new ScanSettings(type, StringUtil.Format(columnFmt, new string[] { procedureCatalog, procedureSchema, procedureName, paramName }), procedureCatalog, procedureSchema, procedureName, paramName, direction, providerType, columnSize, ColumnTypeMapper.GetDefaultPrecision(providerType, columnSize), metaRow.GetInt("numeric_scale"), false, false, RealDbConnectionBase.GetTypeNameForCode(providerType), null, null);
            return param;
        }

        /// <summary>
        /// Quotes the argument if there are some quotation characters needed.
        /// </summary>
        /// <param name="origStr">Original string</param>
        /// <returns>An quoted string</returns>
        private string QuoteIfNeeded(string origStr)
        {
            string quotedName;
            // Names that are empty, already quoted, or entirely upper case are passed through
            // unchanged. Any other name is wrapped in double quotes so DB2 matches its mixed or
            // lower case exactly. For example, "Orders" is quoted and ORDERS is not.
            if (StringUtil.IsNullOrEmpty(origStr) || origStr.StartsWith("\"") || origStr.ToUpper().Equals(origStr))
            {
                quotedName = origStr;
            }
            else
            {
                quotedName = '\"' + origStr + '\"';
            }

            return quotedName;
        }

        /// <summary>
        /// Gets the column max value SQL string.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        /// <param name="catalog">A database name.</param>
        /// <param name="schema">A schema name.</param>
        /// <param name="table">A table name.</param>
        /// <returns>
        /// The column max value SQL string.
        /// </returns>
        protected internal override string GetIdentityQuery(string columnName, string catalog, string schema, string table)
        {
            string tblName = this.GetTableQualifiedName(new QueryField(catalog, schema, table));
            tblName = this.identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(tblName) : tblName;

            columnName = this.identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(columnName) : columnName;

            // The column name is also used as the result alias, so the maximum value is read back
            // under the column's own name.
            string sql = StringUtil.Format("SELECT MAX({0}) AS {1} FROM {2}", new string[] { columnName, columnName, tblName });
            return sql;
        }

        /// <summary>
        /// Returns the JDBC type infomation.
        /// </summary>
        /// <returns>
        /// The JDBC type infomation.
        /// </returns>
        protected internal override CellBatch CreateDataTypeTable()
        {
            // Several rows may share a Name, for example CLOB and BLOB. They differ by Scale and
            // by a template with or without a length placeholder.
            CellBatch metaDataTypeDefs = new CellBatch();
            ConnectionOptions metaDataTypeDef;
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "VARCHAR";
            metaDataTypeDef.Length = 16;
            metaDataTypeDef.Scale = 4000;
            metaDataTypeDef.DefaultValue = "VARCHAR({0})";
            metaDataTypeDef.Caption = "length";
            metaDataTypeDef.Description = "VARCHAR";
            metaDataTypeDef.IsEnabled = false;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "CLOB";
            metaDataTypeDef.Length = 16;
            metaDataTypeDef.Scale = 1048576;
            metaDataTypeDef.DefaultValue = "CLOB";
            metaDataTypeDef.Caption = null;
            metaDataTypeDef.Description = "VARCHAR";
            metaDataTypeDef.IsEnabled = true;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "CLOB";
            metaDataTypeDef.Length = 16;
            metaDataTypeDef.Scale = int.MaxValue;
            metaDataTypeDef.DefaultValue = "CLOB({0})";
            metaDataTypeDef.Caption = "length";
            metaDataTypeDef.Description = "VARCHAR";
            metaDataTypeDef.IsEnabled = false;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "SMALLINT";
            metaDataTypeDef.Length = 3;
            metaDataTypeDef.Scale = 5;
            metaDataTypeDef.DefaultValue = "SMALLINT";
            metaDataTypeDef.Caption = null;
            metaDataTypeDef.Description = "BIT";
            metaDataTypeDef.IsEnabled = true;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "BLOB";
            metaDataTypeDef.Length = 1;
            metaDataTypeDef.Scale = 1048576;
            metaDataTypeDef.DefaultValue = "BLOB";
            metaDataTypeDef.Caption = null;
            metaDataTypeDef.Description = "BINARY";
            metaDataTypeDef.IsEnabled = true;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "BLOB";
            metaDataTypeDef.Length = 1;
            metaDataTypeDef.Scale = int.MaxValue;
            metaDataTypeDef.DefaultValue = "BLOB({0})";
            metaDataTypeDef.Caption = "length";
            metaDataTypeDef.Description = "BINARY";
            metaDataTypeDef.IsEnabled = false;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "BIGINT";
            metaDataTypeDef.Length = 12;
            metaDataTypeDef.Scale = 20;
            metaDataTypeDef.DefaultValue = "BIGINT";
            metaDataTypeDef.Caption = null;
            metaDataTypeDef.Description = "BIGINT";
            metaDataTypeDef.IsEnabled = true;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "INT";
            metaDataTypeDef.Length = 11;
            metaDataTypeDef.Scale = 10;
            metaDataTypeDef.DefaultValue = "INT";
            metaDataTypeDef.Caption = null;
            metaDataTypeDef.Description = "INTEGER";
            metaDataTypeDef.IsEnabled = true;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "SMALLINT";
            metaDataTypeDef.Length = 10;
            metaDataTypeDef.Scale = 5;
            metaDataTypeDef.DefaultValue = "SMALLINT";
            metaDataTypeDef.Caption = null;
            metaDataTypeDef.Description = "SMALLINT";
            metaDataTypeDef.IsEnabled = true;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "REAL";
            metaDataTypeDef.Length = 15;
            metaDataTypeDef.Scale = 24;
            metaDataTypeDef.DefaultValue = "REAL";
            metaDataTypeDef.Caption = null;
            metaDataTypeDef.Description = "FLOAT";
            metaDataTypeDef.IsEnabled = true;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "DOUBLE";
            metaDataTypeDef.Length = 8;
            metaDataTypeDef.Scale = 53;
            metaDataTypeDef.DefaultValue = "DOUBLE";
            metaDataTypeDef.Caption = null;
            metaDataTypeDef.Description = "DOUBLE";
            metaDataTypeDef.IsEnabled = true;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "DECIMAL";
            metaDataTypeDef.Length = 7;
            metaDataTypeDef.Scale = 31;
            metaDataTypeDef.DefaultValue = "DECIMAL({0}, {1})";
            metaDataTypeDef.Caption = "precision, scale";
            metaDataTypeDef.Description = "DECIMAL";
            metaDataTypeDef.IsEnabled = true;
            metaDataTypeDef.IsVisible = false;
            metaDataTypeDef.Format = "31";
            metaDataTypeDef.Category = "0";
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "DATE";
            metaDataTypeDef.Length = 5;
            metaDataTypeDef.Scale = 10;
            metaDataTypeDef.DefaultValue = "DATE";
            metaDataTypeDef.Caption = null;
            metaDataTypeDef.Description = "DATE";
            metaDataTypeDef.IsEnabled = true;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "TIME";
            metaDataTypeDef.Length = 17;
            metaDataTypeDef.Scale = 8;
            metaDataTypeDef.DefaultValue = "TIME";
            metaDataTypeDef.Caption = null;
            metaDataTypeDef.Description = "TIME";
            metaDataTypeDef.IsEnabled = true;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            metaDataTypeDef.Name = "TIMESTAMP";
            metaDataTypeDef.Length = 6;
            metaDataTypeDef.Scale = 32;
            metaDataTypeDef.DefaultValue = "TIMESTAMP";
            metaDataTypeDef.Caption = null;
            metaDataTypeDef.Description = "TIMESTAMP";
            metaDataTypeDef.IsEnabled = true;
            metaDataTypeDef.IsVisible = true;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            metaDataTypeDef = new ConnectionOptions();
            // This entry backs code 9, which maps to VARCHAR(36), the length of a textual UUID. It
            // is hidden and disabled.
            metaDataTypeDef.Name = "VARCHAR(36)";
            metaDataTypeDef.Length = 9;
            metaDataTypeDef.Scale = 36;
            metaDataTypeDef.DefaultValue = "VARCHAR({0})";
            metaDataTypeDef.Caption = null;
            metaDataTypeDef.Description = "UUID";
            metaDataTypeDef.IsEnabled = false;
            metaDataTypeDef.IsVisible = false;
            metaDataTypeDef.Format = null;
            metaDataTypeDef.Category = null;
            metaDataTypeDefs.Add(metaDataTypeDef);
            return metaDataTypeDefs;
        }

        /// <summary>
        /// Gets a new foreign key object corresponding to the current result set row.
        /// </summary>
        /// <param name="rdr">The <see cref="IDataReader"/>.</param>
        /// <param name="catalog">The catalog properties.</param>
        /// <param name="schema">The schema properties.</param>
        /// <returns>
        /// The foreign key object.
        /// </returns>
        protected internal override FieldDefinition CreateForeignKeyInfo(DataReaderWrapper rdr, string catalog, string schema)
        {
            FieldDefinition foreignKey = new FieldDefinition(rdr.GetShort("KEY_SEQ"), this.catalogName, rdr.GetString("PKTABLE_SCHEMA"), rdr.GetString("PKTABLE_NAME"), rdr.GetString("PKCOLUMN_NAME"), this.catalogName, rdr.GetString("FKTABLE_SCHEMA"), rdr.GetString("FKTABLE_NAME"), rdr.GetString("FKCOLUMN_NAME"), rdr.GetString("PK_NAME"), rdr.GetString("FK_NAME"), rdr.GetInt("DEFERRABILITY"), null);
            return foreignKey;
        }

        /// <summary>
        /// Gets a new object corresponding to the current result set row.
        /// </summary>
        /// <param name="rdr">The <see cref="IDataReader"/>.</param>
        /// <param name="catalog">The catalog properties.</param>
        /// <param name="schema">The schema properties.</param>
        /// <returns>
        /// The primary key object.
        /// </returns>
        protected internal override IndexDefinition CreatePrimaryKeyInfo(DataReaderWrapper rdr, string catalog, string schema)
        {
            IndexDefinition primaryKey = new IndexDefinition(rdr.GetShort("KEY_SEQ"), rdr.GetString("PK_NAME"), this.catalogName, rdr.GetString("TABLE_SCHEMA"), rdr.GetString("TABLE_NAME"), rdr.GetString("COLUMN_NAME"), null);
            return primaryKey;
        }

        /// <summary>
        /// Gets a list of column descriptors for the columns in a query.
        /// </summary>
        /// <param name="rdr">The <see cref="IDataReader"/>.</param>
        /// <param name="desiredMetaData">The desired meta data to get a type information.</param>
        /// <returns>
        /// The list of column descriptors.
        /// </returns>
        protected internal override TypedList<ExtendedDescriptor> GetSchemaColumns(IDataReader rdr, IQueryNode desiredMetaData)
        {
            TypedList<ExtendedDescriptor> columns = new TypedList<ExtendedDescriptor>();
            DataTable dataTable = rdr.GetSchemaTable();
            // A reader without a schema table yields an empty list rather than failing.
            if (dataTable == null)
            {
                return columns;
            }

            int colSize = rdr.FieldCount;
            for (int ordinal = 0; ordinal < colSize; ++ordinal)
            {
                DataRow row = dataTable.Rows[ordinal];

                string baseCatalog = null;

                // The base catalog column is read defensively, so a schema table lacking it leaves
                // the catalog null.
                try
                {
                    baseCatalog = row["BaseCatalogName"] as string;
                }
                catch (System.Exception)
                {
                }

                string baseSchema = row["BaseSchemaName"] as string;
                string parentTable = null;
                string sBaseTable = null;
                // Table info from the parsed query is used only when its select-item count equals
                // the reader's field count, so ordinals line up one to one.
                if (desiredMetaData != null && desiredMetaData.GetSelectItems() != null && desiredMetaData.GetSelectItems().GetCount() == colSize)
                {
                    QueryField table = RealDbConnectionBase.GetTableAt(desiredMetaData, ordinal);
                    if (table != null)
                    {
                        parentTable = table.GetColumnName();
                        sBaseTable = table.GetAlias();
                    }
                }

                if (parentTable == null)
                {
                    sBaseTable = parentTable;
                }

                string columnName = row["ColumnName"] as string;
                bool isKey = false;
                // Each optional schema-table column is checked for existence before it is read.
                // Missing ones take defaults, and nullability defaults to not-key.
                if (dataTable.Columns.IndexOf("IsKey") > -1)
                {
                    isKey = RealDbConnectionBase.ToBoolOrDefault(row["IsKey"], false);
                }

                int type = this.MapProviderType((int)row["ProviderType"]);
                string iconProperty = SchemaHelper.GetTypeName(type);

                TypedList<string> other = new TypedList<string>();
                other.Add("SystemDataType");
                other.Add(iconProperty);

                columns.Add(new ExtendedDescriptor(dataTable.Columns.IndexOf("Ordinal") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["Ordinal"], ordinal) : ordinal, baseCatalog, baseSchema, parentTable, sBaseTable, columnName, columnName, type, 0, dataTable.Columns.IndexOf("ColumnSize") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["ColumnSize"], 0) : 0, dataTable.Columns.IndexOf("NumericPrecision") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["NumericPrecision"], 0) : 0, dataTable.Columns.IndexOf("NumericScale") > -1 ? RealDbConnectionBase.ToIntOrDefault(row["NumericScale"], 0) : 0, false, false, false, dataTable.Columns.IndexOf("IsNullable") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsNullable"], !isKey) : !isKey, dataTable.Columns.IndexOf("IsReadOnly") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsReadOnly"], false) : false, isKey, dataTable.Columns.IndexOf("IsAutoIncrement") > -1 ? RealDbConnectionBase.ToBoolOrDefault(row["IsAutoIncrement"], false) : false, null, null, other));
            }

            return columns;
        }

        /// <summary>
        /// Handles the table drop operation.
        /// </summary>
        /// <param name="sourceTable">The table to be deleted.</param>
        private void DropTableIfExists(QueryField sourceTable)
        {
            string tableName = this.GetTableQualifiedName(sourceTable);
            tableName = this.identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(tableName) : tableName;
            // The table name is embedded inside the single-quoted EXECUTE IMMEDIATE string, so
            // each single quote is doubled to keep the literal intact.
            tableName = tableName == null ? null : tableName.Replace("'", "''");

            TextBuilder procedureBuff = new TextBuilder();
            procedureBuff.Append("BEGIN\n");
            // SQLSTATE 42704 means the object is undefined, so the continue handler turns a
            // missing table into a no-op instead of an error. Any other failure of the DROP still
            // propagates.
            procedureBuff.Append("  DECLARE CONTINUE HANDLER FOR SQLSTATE '42704'\n");
            procedureBuff.Append("  BEGIN END;\n");
            procedureBuff.Append("  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n");
            procedureBuff.Append("END\n");

            string dropAtomic = procedureBuff.ToString();
            string dropProc;

            // The format placeholder is filled only after the block text is built. The name must
            // therefore already be escaped and case-adjusted at this point.
            dropProc = StringUtil.Format(dropAtomic, new string[] { tableName });

            SessionContext stmt = new SessionContext(new SqlText(dropProc, null, CommandKind.Native), 1);
            this.ExecuteAndRelease(stmt, new DataValueCollection(), 0);
        }

        /// <summary>
        /// Gets the merge SQL statement into existing table from the stage table.
        /// </summary>
        /// <param name="tableName">The target table.</param>
        /// <param name="stageTableName">The stage table.</param>
        /// <param name="colNames">Column names of the stage table.</param>
        /// <param name="pkColumnIndices">Primary column indices of the stage table.</param>
        /// <returns>The merge SQL statement.</returns>
        private string BuildMergeSql(string tableName, string stageTableName, TypedList<string> colNames, int[] pkColumnIndices)
        {
            TextBuilder pkCondition = new TextBuilder();
            TextBuilder updateColumns = new TextBuilder();
            TextBuilder insertTarget = new TextBuilder();
            TextBuilder insertSource = new TextBuilder();

            tableName = this.identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(tableName) : tableName;
            stageTableName = this.identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(stageTableName) : stageTableName;

            // Each column goes into exactly one of the ON condition or the UPDATE SET list, and
            // into both INSERT lists. Key columns are never updated, because they define the
            // match.
            for (int i = 0, count = colNames.CountItems(); i < count; i++)
            {
                string colName = colNames.GetAt(i);
                colName = this.identifierCase.IsUpperCase() ? StringUtil.ToUpperCase(colName) : colName;
                bool isPK = false;
                // pkColumnIndices holds positions into colNames. A duplicate index is harmless,
                // because the inner loop breaks on the first hit.
                for (int j = 0; j < pkColumnIndices.Length; j++)
                {
                    if (pkColumnIndices[j] == i)
                    {
                        isPK = true;
                        if (pkCondition.GetLength() > 0)
                        {
                            pkCondition.Append(" AND ");
                        }

                        // A and B alias the target table and the stage table respectively. For
                        // example, key ID gives A."ID"=B."ID".
                        pkCondition.Append("A.").Append(this.QuoteIdentifier(colName)).Append("=B.").Append(this.QuoteIdentifier(colName));
                        break;
                    }
                }

                if (!isPK)
                {
                    if (updateColumns.GetLength() > 0)
                    {
                        updateColumns.Append(",");
                    }

                    updateColumns.Append("A.").Append(this.QuoteIdentifier(colName)).Append("=B.").Append(this.QuoteIdentifier(colName));
                }

                if (insertTarget.GetLength() > 0)
                {
                    insertTarget.Append(",");
                }

                insertTarget.Append(this.QuoteIdentifier(colName));

                if (insertSource.GetLength() > 0)
                {
                    insertSource.Append(",");
                }

                insertSource.Append("B.").Append(this.QuoteIdentifier(colName));
            }

            // Matching is done on the key-column equality chain in ON. If no key columns were
            // selected, the ON clause is empty. When every column is a key, the WHEN MATCHED
            // branch is omitted, because an empty UPDATE SET is not valid.
            string mergeSql = "MERGE INTO " + tableName + " A USING " + stageTableName + " B ON (" + pkCondition.ToString() + ")" +
                              ((updateColumns.GetLength() > 0) ? " WHEN MATCHED THEN UPDATE SET " + updateColumns.ToString() : "") +
                              " WHEN NOT MATCHED THEN INSERT (" + insertTarget.ToString() + ") VALUES (" + insertSource.ToString() + ")";
            return mergeSql;
        }

        /// <summary>
        /// Returns the DB2 Binary null value.
        /// </summary>
        /// <returns>The DB2 Binary Null value.</returns>
        private object GetBinaryNull()
        {
            // The DB2Blob.Null value is looked up by reflection from the provider assembly once
            // and then cached in a static field for all instances. A failed lookup is logged and
            // rethrown.
            if (binaryNull == null && Connection != null)
            {
                try
                {
                    binaryNull = Connection.GetType().Assembly.GetType("IBM.Data.DB2Types.DB2Blob").GetField("Null").GetValue(null);
                }
                catch (Exception)
                {
                    this.LogInfo("Getting the DB2 Binrary Null object is failed.", RealDbConnectionBase.DefaultLogLevel);
                    throw new System.Exception("Getting the DB2 Binrary Null object is failed.");
                }
            }

            return binaryNull;
        }


        /// <summary>
        /// Check to see if we can handle this connection string.
        /// </summary>
        /// <param name="connectionString">Connection string</param>
        /// <returns>true if DB2 connection string, false otherwise</returns>
        public static bool IsDb2Provider(string connectionString)
        {
            // The check is case-insensitive and accepts "db2" or "IBM.Data.DB2". Null or empty
            // input returns false.
            return !StringUtil.IsNullOrEmpty(connectionString) && (StringUtil.MatchesIgnoreCase(connectionString, "db2") || StringUtil.MatchesIgnoreCase(connectionString, "IBM.Data.DB2"));
        }

        /// <summary>
        /// Converts the DB2 type to JDBC data type.
        /// </summary>
        /// <param name="dataType">The DB2 type.</param>
        /// <returns>
        /// The converted JDBC data type.
        /// </returns>
        private int MapProviderType(int dataType)
        {
            // Invalid, Datalink and Xml types throw an exception. Unlisted types fall back to 16,
            // the string code, as GetSqlTypeCode does.
            Db2ProviderType dtype = (Db2ProviderType)dataType;
            switch (dtype)
            {
                case Db2ProviderType.SmallInt: return 10;
                case Db2ProviderType.Integer: return 11;
                case Db2ProviderType.BigInt: return 12;
                case Db2ProviderType.Real:
                case Db2ProviderType.Real370:
                    return 15;
                case Db2ProviderType.Double:
                case Db2ProviderType.Float:
                    return 8;
                case Db2ProviderType.Decimal:
                case Db2ProviderType.Numeric:
                case Db2ProviderType.DecimalFloat:
                    return 7;
                case Db2ProviderType.Date: return 5;
                case Db2ProviderType.Time: return 17;
                case Db2ProviderType.Timestamp: return 6;
                case Db2ProviderType.Char:
                case Db2ProviderType.VarChar:
                case Db2ProviderType.LongVarChar:
                case Db2ProviderType.Graphic:
                case Db2ProviderType.VarGraphic:
                case Db2ProviderType.LongVarGraphic:
                case Db2ProviderType.Clob:
                case Db2ProviderType.DbClob:
                    return 16;
                case Db2ProviderType.Binary:
                case Db2ProviderType.VarBinary:
                case Db2ProviderType.LongVarBinary:
                case Db2ProviderType.Blob:
                case Db2ProviderType.RowId:
                    return 1;
                case Db2ProviderType.Invalid:
                case Db2ProviderType.Datalink:
                case Db2ProviderType.Xml:
                    throw new System.Exception("Invalid DataType. Type:" + dtype);
                default:
                    return 16;
            }
        }

        /// <summary>
        /// Static null object
        /// </summary>
        private static object binaryNull = null;
        /// <summary>
        /// Statement generator for DB2
        /// </summary>
        private sealed class Db2IndexOfRewriter : DdlTypeRewriter
        {
            public Db2IndexOfRewriter(RealDbConnectionBase provider, bool supportsString, bool treatDateAsDateTime)
                : base(provider, supportsString, treatDateAsDateTime)
            {
            }

            // [SQL Server][DB2 (09.07.0000)]  The value "INDEXOF" is not a valid argument for the fourth parameter of function "LOCATE".
            protected override ExpressionBase Rewrite(ExpressionBase expr)
            {
                // INDEXOF is zero-based while LOCATE is one-based and takes the search string
                // first, so the first two arguments are swapped in place and one is subtracted
                // from the LOCATE result. For example, INDEXOF('abc', 'b') becomes LOCATE('b',
                // 'abc') - 1, which is 2 - 1 = 1.
                ExpressionBase result;
                if (expr is RoutineReference)
                {
                    RoutineReference func = (RoutineReference)expr;
                    if (StringUtil.EqualsIgnoreCase(func.GetName(), "INDEXOF"))
                    {
                        // The swap changes the argument list that the original function node
                        // holds, so that node must not be reused after this point. At least two
                        // arguments are required, because GetAt(0) and GetAt(1) are read without a
                        // count check.
                        ColumnList<ExpressionBase> param = func.GetArguments();
                        ExpressionBase tmp = param.GetAt(0);
                        ExpressionBase tmp2 = param.GetAt(1);
                        param.SetAt(0, tmp2);
                        param.SetAt(1, tmp);

                        RoutineReference newFunc = new RoutineReference("LOCATE", func.GetOwner(), param, func.HasExplicitName(), func.GetOptions());
                        // The subtraction makes a search that finds nothing yield -1, because
                        // LOCATE returns 0 for no match.
                        result = new BinaryExpression(BinaryOperator.Subtract, newFunc, new ColumnRef(ValueKind.Number, "1"));
                    }
                    else
                    {
                        result = base.Rewrite(expr);
                    }
                }
                else
                {
                    result = base.Rewrite(expr);
                }

                return result;
            }

            protected override ColumnBase Rewrite(ColumnBase exprCond)
            {
                // This applies the same INDEXOF-to-LOCATE rewrite as the expression overload. Here
                // the result is wrapped in a SchemaNode because this overload must return a
                // ColumnBase rather than an expression.
                ColumnBase result;
                if (exprCond is RoutineReference)
                {
                    RoutineReference func = (RoutineReference)exprCond;
                    if (StringUtil.EqualsIgnoreCase(func.GetName(), "INDEXOF"))
                    {
                        // The arguments are swapped in place, as in the expression overload, so
                        // the original node's argument order changes as well.
                        ColumnList<ExpressionBase> param = func.GetArguments();
                        ExpressionBase tmp = param.GetAt(0);
                        ExpressionBase tmp2 = param.GetAt(1);
                        param.SetAt(0, tmp2);
                        param.SetAt(1, tmp);

                        RoutineReference newFunc = new RoutineReference("LOCATE", func.GetOwner(), param, func.HasExplicitName(), func.GetOptions());
                        // For example, INDEXOF(col, 'x') on the value 'axb' gives LOCATE('x', col)
                        // - 1, which is 2 - 1 = 1.
                        result = new SchemaNode(new BinaryExpression(BinaryOperator.Subtract, newFunc, new ColumnRef(ValueKind.Number, "1")));
                    }
                    else
                    {
                        result = base.Rewrite(exprCond);
                    }
                }
                else
                {
                    result = base.Rewrite(exprCond);
                }

                return result;
            }
        }
    }
}

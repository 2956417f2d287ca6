using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace ConnectionProperties
{
    internal class SqliteDataProvider : BaseDataProvider
    {
        public SqliteDataProvider(ConnectionContext context) : base(context)
        {
        }

        public override ConnectionOptions GetOptions()
        {
            // Options are built on the first call, and the same object is returned afterwards to
            // every caller.
            if (OptionsCache == null)
            {
                OptionsCache = new ConnectionOptions { CaseSensitive = false, UnsupportedProperties = new string[] { "data source" }, QuoteIdentifiers = true, SupportsUpsert = true };
            }
            return OptionsCache;
        }

        public override CatalogInfo[] GetCatalogs()
        {
            // Reports a single fixed catalog whatever the database holds. ReadCatalogName returns
            // the same name, so table and column rows agree with it.
            EnsureOpen();
            this.Log("Invoking getCatalogs()", LogLevelDetail);
            this.Log("Single Catalog:EvdeFen", LogLevelDetail);

            return new CatalogInfo[] { new CatalogInfo("EvdeFen", null) };
        }

        protected internal override bool AllowsMultipleResults(string sql) => false;

        public override QualifiedName CloneTableStructure(QualifiedName sourceTbl, QualifiedName destTbl, bool truncFirst, CacheOptions props)
        {
            // Only the destination name is normalised part by part; the source is quoted as given.
            // The normalised name is what the method returns.
            QualifiedName normalizedDestTbl = QualifiedName.Of(NormalizeName(destTbl.GetCatalog()), NormalizeName(destTbl.GetSchema()), NormalizeName(destTbl.GetTable())).Build();
            String quotedDestTbl = QuoteName(normalizedDestTbl);

            String sql;
            // With truncFirst the destination is dropped first, and IF EXISTS keeps that drop from
            // failing when the table is missing. Without truncFirst, the CREATE TABLE fails if the
            // destination already exists.
            if (truncFirst)
            {
                String sqlDrop = "DROP TABLE IF EXISTS {0};\n";
                sql = string.Format(sqlDrop, quotedDestTbl);
                ExecuteCommand(new global::CommandContext(new BoundQuery(sql, null, ApplyKind.DropTable), 1), null, 0);
            }

            // WHERE 1=0 matches no rows, so the new table takes the source's columns but none of
            // its data.
            String sqlCreate = "CREATE TABLE {0} AS SELECT * FROM {1} WHERE 1=0;";
            sql = string.Format(sqlCreate, quotedDestTbl, QuoteName(sourceTbl));
            ExecuteCommand(new global::CommandContext(new BoundQuery(sql, null, ApplyKind.CreateTable), 1), null, 0);

            return normalizedDestTbl;
        }
        
        /// <summary>
        /// Builds one REPLACE INTO command with a parameter per mapped destination column. SQLite's
        /// REPLACE removes a row that conflicts on a unique key before inserting, so it acts as an
        /// upsert. Entry i of colIdxInSameOrderAsDest names the source column for destination
        /// position i, and -1 leaves that position out. Parameters are numbered by destination
        /// position: for [2,-1,0] the statement lists cols[2] and cols[0] with parameters 1 and 3.
        /// </summary>
        public override System.Data.Common.DbCommand BuildUpsertCommand(QualifiedName destTbl, ColumnInfo[] cols, int[] colIdxInSameOrderAsDest, out System.Data.DataTable dumbyDataTableForParmInfo)
        {
            var format = IdentifierFormat;

            SqlBuilder destColNames = new SqlBuilder();
            SqlBuilder destColValues = new SqlBuilder();
            for (int i = 0; i < colIdxInSameOrderAsDest.Length; i++)
            {
                if (colIdxInSameOrderAsDest[i] == -1)
                    continue;
                ColumnInfo sourceCol = cols[colIdxInSameOrderAsDest[i]];
                // The separator is added only after the first kept column, so skipped -1 entries
                // never leave a leading or doubled comma.
                if (destColNames.GetLength() > 0)
                {
                    destColNames.Append(",");
                    destColValues.Append(",");
                }
                destColNames.Append(format.QuoteIdentifier(sourceCol.GetName()));
                destColValues.Append(new ColumnSpec("@p" + (i + 1)).Render(GetParameterFormat()));
            }
            string quotedDestTbl = QuoteName(destTbl);
            string sql = "REPLACE INTO " + quotedDestTbl + " (" + destColNames.ToString() + ") VALUES (" + destColValues.ToString() + ")";

            var paramFormat = GetParameterFormat();

            System.Data.Common.DbCommand insert = GetDbConnection().CreateCommand();
            insert.CommandText = sql;
            insert.UpdatedRowSource = UpdateRowSource.None;
            dumbyDataTableForParmInfo = new DataTable();
            // This loop skips the same entries and uses the same i+1, so each parameter matches
            // its placeholder in the SQL. The data table gets one Object column per parameter,
            // named after its source column.
            for (int i = 0; i < colIdxInSameOrderAsDest.Length; i++)
            {
                if (colIdxInSameOrderAsDest[i] == -1)
                    continue;

                var col = cols[colIdxInSameOrderAsDest[i]];
                var param = insert.CreateParameter();
                param.SourceColumn = col.GetName();
                param.DbType = (DbType)col.GetTypeCode();
                param.ParameterName = new ColumnSpec("@p" + (i + 1)).Render(paramFormat);
                insert.Parameters.Add(param);
                dumbyDataTableForParmInfo.Columns.Add(new DataColumn(col.GetName(), typeof(Object)));
            }
            return insert;
        }

        public override void AddRow(DataTable target, object[] row)
        {
            target.Rows.Add(row);
        }

        public override CatalogInfo2[] GetSchemas(string catalog)
        {
            EnsureOpen();
            this.Log(string.Format("Invoking getSchemas({0})", catalog), LogLevelDetail);

            // A null catalog, or one equal to the fixed catalog ignoring case, gets the single
            // schema. Any other catalog gets an empty array.
            if (catalog != null && !StringHelper.EqualsIgnoreCase(catalog, "EvdeFen")) {
                return new CatalogInfo2[0];
            }

            this.Log(string.Format("Single Schema. Catalog:{0}, Schema:{1}", "EvdeFen", GetProviderName()), LogLevelDetail);

            return new CatalogInfo2[] { new CatalogInfo2("EvdeFen", GetProviderName(), null) };
        }

        protected internal override TableInfo[] GetTables(string catalog, string schema, string tableName, bool tables)
        {
            EnsureOpen();
            this.Log(string.Format("Invoking getTables({0}, {1}, {2})", catalog, schema, tableName), LogLevelDetail);

            // The tables flag chooses the Tables or Views schema collection, with the table name
            // as the only restriction. Catalog and schema are passed to ReadTableInfos rather than
            // to the query.
            ResultRow chp = new ResultRow(NativeConnection.GetSchema(tables ? "Tables" : "Views", new String[] { tableName }));

            TableInfo[] res = ReadTableInfos(chp, catalog, schema, tables);

            return res;
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string tableName, string columnName)
        {
            EnsureOpen();
            this.Log(string.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, tableName), BaseDataProvider.LogLevelMetadata);

            // The table name is parsed and re-quoted before it becomes the restriction for the
            // Columns collection.
            ResultRow colschp = new ResultRow(NativeConnection.GetSchema("Columns", new String[] { QuoteName(QualifiedName.Parse(tableName).Build()) }));

            ColumnInfo[] res = ReadColumnInfos(colschp, new ItemList<String>(), catalog, schema, tableName);

            return res;
        }

        public override KeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            EnsureOpen();
            this.Log(string.Format("Invoking GetPrimaryKeys({0}, {1}, {2})", catalog, schema, table), LogLevelDetail);
            KeyInfo[] pkd = ReadPrimaryKeys(table);
            return pkd;
        }

        public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyKind)
        {
            EnsureOpen();
            this.Log(string.Format("Invoking GetForeignKeys({0}, {1}, {2})", catalog, schema, table), LogLevelDetail);
            ForeignKeyInfo[] fk = ReadForeignKeys(table, keyKind);
            return fk;
        }

        public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            EnsureOpen();
            this.Log(string.Format("Invoking getProcedures({0}, {1})", catalog, schema), LogLevelDetail);

            return new ProcedureInfo[0];
        }

        public override ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            EnsureOpen();
            this.Log(string.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), LogLevelDetail);

            return new ProcedureParameterInfo[0];
        }

        public override AlterResult AlterColumn(AlterContext context, QualifiedName table, CacheOptions options)
        {
            // The clone is what gets changed, so the caller's options keep their flags. When
            // Allows(1) holds, flags 32 and 16 are each cleared with a warning that type or size
            // alteration is disabled. The base alteration then runs with the reduced flags.
            CacheOptions opts = options.Clone();
            if (opts.Allows(1) && opts.Has(32)) ///  clear if permitted, but set and complain
            {
                opts.Flags &= ~32;
                this.LogWarning(BaseDataProvider.LogLevelMetadata, (LogEntry)TraceCategory.Warning, "The column data type alteration is disabled.");
            }
            if (opts.Allows(1) && opts.Has(16)) ///  clear if permitted, but set and complain
            {
                opts.Flags &= ~16;
                this.LogWarning(BaseDataProvider.LogLevelMetadata, (LogEntry)TraceCategory.Warning, "The column size alteration is disabled.");
            }
            return base.AlterColumn(context, table, opts);
        }

        protected internal override void ApplyPragmas(bool reconnect)
        {
            base.ApplyPragmas(reconnect);
            this.ExecuteCommand(new global::CommandContext(new BoundQuery("PRAGMA journal_mode = OFF;", null, ApplyKind.Pragma), 1), new ParameterCollection(), 0);
            this.ExecuteCommand(new global::CommandContext(new BoundQuery("PRAGMA synchronous = OFF;", null, ApplyKind.Pragma), 1), new ParameterCollection(), 0);
            this.ExecuteCommand(new global::CommandContext(new BoundQuery("PRAGMA auto_vacuum = 1;", null, ApplyKind.Pragma), 1), new ParameterCollection(), 0);
            this.ExecuteCommand(new global::CommandContext(new BoundQuery("PRAGMA count_changes = 0;", null, ApplyKind.Pragma), 1), new ParameterCollection(), 0);
        }

        public override string GetProviderName() => "SQLite";

        protected internal override ProviderConnectionType GetConnectionType(string driver, string dataSource, ConfigMap<string, string> props)
            => ProviderConnectionType.FromTypeName("Community.CsharpSqlite.SQLiteClient.SqliteConnection");

        /// <summary>
        /// Created with quoteNames and foldCase both false.
        /// </summary>
        protected internal override SqlRewriter CreateQueryRewriter() => new SqliteExpressionRewriter(this, false, false);

        protected internal override string ReadCatalogName(ResultRow row) => "EvdeFen";

        /// <summary>
        /// Schema names are the provider name, matching the single schema that GetSchemas reports.
        /// </summary>
        protected internal override string ReadSchemaName(ResultRow row) => GetProviderName();

        protected internal override string BuildConnectionString(ConfigMap<string, string> props)
        {
            // The database key is read first, and datasource only when database is absent. An
            // empty value, or a path for which ConfigFile reports no file, throws before any
            // string is built. A database of app.db gives Data Source=app.db.
            string database = props.GetValue("database");
            if (database == null)
                database = props.GetValue("datasource");
            if (database == null || database.Length == 0)
                throw new ProviderException("SQLite", "You must provide a value for the database to connect to.");
            if (!new ConfigFile(database).Exists())
                throw new ProviderException("SQLite", "The specified database could not be found: " + database + ".");
            SqlBuilder connStr = new SqlBuilder();
            connStr.Append("Data Source=").Append(database);
            return connStr.ToString();
        }

        /// <summary>
        /// Turns INDEXOF calls into INSTR(...) - 1 and, when the connection ignores case, gives
        /// collations NOCASE. All other nodes go to the base rewriter.
        /// </summary>
        public sealed class SqliteExpressionRewriter : SqlRewriter
        {
            public SqliteExpressionRewriter(BaseDataProvider provider, bool quoteNames, bool foldCase) : base(provider, quoteNames, foldCase) { }

            protected override IExpression RewriteNode(IExpression k)
            {
                // INSTR returns a 1-based position, or 0 when there is no match. Subtracting 1
                // therefore yields a 0-based index, or -1 for no match: INSTR('abc','b') is 2,
                // giving 1. Alias, arguments, DISTINCT and OVER are carried over unchanged.
                if ((k is FunctionCall2) && StringHelper.EqualsIgnoreCase(((FunctionCall2)k).GetName(), "INDEXOF"))
                {
                    FunctionCall2 fn = (FunctionCall2)k;
                    FunctionCall2 fninstr = new FunctionCall2("INSTR", ((ColumnExpression)fn).GetAlias(), fn.GetArguments(), fn.IsDistinct(), fn.GetOver());
                    return new BinaryArithmetic(ArithmeticOperator.Subtract, fninstr, new ColumnSpec(LiteralKind.Integer, "1"));
                }

                else return base.RewriteNode(k);
            }

            protected override ColumnExpression RewriteExpression(ColumnExpression k)
            {
                // The same INDEXOF rewrite for column-level expressions. The arithmetic is wrapped
                // in ArithmeticColumn so the result is still a ColumnExpression.
                if ((k is FunctionCall2) && StringHelper.EqualsIgnoreCase(((FunctionCall2)k).GetName(), "INDEXOF"))
                {
                    FunctionCall2 fn = (FunctionCall2)k;
                    FunctionCall2 fninstr = new FunctionCall2("INSTR", ((ColumnExpression)fn).GetAlias(), fn.GetArguments(), fn.IsDistinct(), fn.GetOver());
                    return new ArithmeticColumn(new BinaryArithmetic(ArithmeticOperator.Subtract, fninstr, new ColumnSpec(LiteralKind.Integer, "1")));
                }

                else return base.RewriteExpression(k);
            }

		    protected override CollateExpression RewriteCollation(CollateExpression k)
		    {
		        var retVal= base.RewriteCollation(k);
		        // When the connection is not case sensitive, the base rewrite's result is cloned with
		        // NOCASE, so comparisons ignore ASCII case.
		        if (!Options.CaseSensitive)
		        {
			        retVal= (CollateExpression)retVal.Clone();
			        retVal.Collation= "NOCASE";
		        }
		        return retVal;
		    }
        }

        /// <summary>
        /// Null stays null. A DecimalRange becomes formatted text, with false passed to
        /// FormatDateTime for Date and Time codes and the TranslateDateTime setting otherwise.
        /// Other Time values become their ToString text, a Boolean sent with the Boolean code
        /// becomes 1 or 0, and anything else passes through unchanged.
        /// </summary>
        public override Object ToDbValue(object value, int typeCode, int ordinal)  ///  handle SQLite types "DateTime" and "Boolean"
        {
            if (value == null)
                return null;
            if (value is DecimalRange)
            {
                return ((typeCode == (int)DbType.Date || typeCode == (int)DbType.Time) ? FormatDateTime((DecimalRange)value, false) : FormatDateTime((DecimalRange)value, TranslateDateTime));
            }
            else if (typeCode == (int)DbType.Time)
                return value.ToString();
            else
            if (typeCode == (int)DbType.Boolean && value is Boolean)
            return ((Boolean)value) ? 1 : 0;

            return value;
        }

        protected internal override Object ReadValue(IDataReader idr, int field, int typeCode)
        {
            // Only non-null DateTime fields use the custom reader with TranslateDateTime; nulls
            // and all other types go to the base reader.
            if ((typeCode == (int)DbType.DateTime) && !idr.IsDBNull(field))
                return ReadDateTime((IDataReader)idr, field, TranslateDateTime);
            return base.ReadValue(idr, field, typeCode);
        }

        protected internal override string BuildMaxQuery(string column, string catalog, string schema, string table)
        {
            // The column is inserted as given inside MAX and as the alias, while the table is
            // quoted. For a column named id the SQL reads SELECT MAX(id) AS id FROM followed by
            // the quoted table.
            string ixSql = String.Format("SELECT MAX({0}) AS {1} FROM {2}", column, column, QuoteName(QualifiedName.Of(catalog, schema, table).Build()));
            return ixSql;
        }

        protected internal override IQueryExecutor CreateLogWriter()
        {
            // The Verbosity setting replaces DefaultVerbosity only when it is non-empty. ParseInt
            // gets the default as its fallback, and a ProviderException from it also leaves the
            // default in place. The writer logs to the configured file with console echo turned
            // off.
            String strLevel = Settings.GetSetting("Verbosity");
            int verbosity = DefaultVerbosity;
            if (!StringHelper.IsNullOrEmpty(strLevel))
            {
                try
                {
                    verbosity = StringHelper.ParseInt(strLevel, verbosity);
                }
                catch (ProviderException) { }
            }

            BulkOptions logger = new BulkOptions(this, Settings.GetLogFile(), verbosity, 2);

            logger.SetConsoleEcho(false);

            return logger;
        }

        /// <summary>
        /// Caches the first character of the open quote, or an empty string when there is none. It
        /// is filled on the first PrefixIdentifier call.
        /// </summary>
        String pQuot = null;

        protected internal override string PrefixIdentifier(string identifier)
        {
            // The quote format is read only once. With an open quote of [ the identifier name
            // becomes [name, and no closing quote is added.
            if (pQuot == null)
            {
                var v = QuoteFormat.GetOpenQuote();

                if (!StringHelper.IsNullOrEmpty(v))
                    pQuot = v.Substring(0, 1);
                else
                    pQuot = "";
            }

            return pQuot + identifier;
        }

        /// <summary>
        /// Reports every column as a String of size 4000, whatever type it was declared with.
        /// Position, name, not-null and primary-key values come from the cid, name, notnull and pk
        /// fields, and catalog and schema come from the fixed-name overrides. The result set is
        /// closed after the loop, and a null one gives an empty array.
        /// </summary>
        protected internal ColumnInfo[] ReadColumnInfos(ResultRow rsmd, ItemList<String> columnNames, string catalog, string schema, string tableName)
        {
            ItemList<ColumnInfo> col = new ItemList<ColumnInfo>();

            if (rsmd != null)
            {
                while (rsmd.Next())
                {
                    String qtableName = ReadCatalogName(rsmd);
                    String stableName = ReadSchemaName(rsmd);
                    String cname = rsmd.GetString("name");
                    int typeCode = (int)DbType.String;
                    int columnSize = 4000;

                    var typeSystemPLUSLength = new System.Collections.Generic.List<string> { "SystemDataType", BaseDataProvider.GetSystemTypeName(typeCode) };
                    ColumnInfo c = new ColumnInfo(rsmd.GetInt("cid"), qtableName, stableName, tableName, cname, typeCode, 0, columnSize, 0, 0, false, true, false, rsmd.GetBool("notnull"), false, rsmd.GetBool("pk"), false, null, null, typeSystemPLUSLength);
                    if (c != null)
                    {
                        Log(string.Format("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", c.GetName(), c.GetTypeName(), c.GetTypeCode()), LogLevelDetail);
                        col.Add(c);
                    }
                }
                rsmd.Close();
            }
            Log("Success getColumns. columnCount:" + col.GetCount(), LogLevelDetail);

            return col.ToArray(typeof(ColumnInfo)) as ColumnInfo[];
        }

        /// <summary>
        /// Builds one definition per reader field, pairing field i with row i of the schema table
        /// and, when present, with selected expression i of the source.
        /// </summary>
        protected internal override ItemList<global::ColumnDefinition> ReadColumnMetadata(IDataReader reader, CommandSource source)
        {
            DataTable schemaTable = reader.GetSchemaTable();
            int fieldCount = reader.FieldCount;
            ItemList<global::ColumnDefinition> result = new ItemList<global::ColumnDefinition>();
            ExpressionList<ColumnExpression> selected = null;
            if (source != null)
                selected = source.GetColumns();

            for (int i = 0; i < fieldCount; i++)
            {
                ColumnExpression expr = null;
                if (selected != null && selected.Count > i)
                    expr = selected.Get(i);

                DataRow row = schemaTable.Rows[i];
                Type dataType = (Type)row["DataType"];
                string catalog = row["BaseCatalogName"] as string;
                string schema = row["BaseSchemaName"] as string;
                string table = null;
                string baseTable = null;
                string name = row["ColumnName"] as string;
                string label = name;
                // When a selected expression exists and is not a ColumnMarker, label and name come
                // from the expression and the table from the source. Otherwise the schema table's
                // ColumnName and TableName are used, and baseTable falls back to table.
                if (expr != null && !(expr is ColumnMarker))
                {
                    label = expr.GetAlias();
                    name = expr.GetName();
                    QualifiedName sourceTable = BaseDataProvider.GetSourceTable(source, i);
                    if (sourceTable != null)
                    {
                        table = sourceTable.GetTable();
                        baseTable = sourceTable.GetBaseName();
                    }
                }
                if (table == null)
                    table = row["TableName"] as string;
                if (baseTable == null)
                    baseTable = table;

                bool isKey = schemaTable.Columns.IndexOf("IsKey") > -1 ? BaseDataProvider.ToBool(row["IsKey"], false) : false;
                int typeCode = this.TypeCodeOf(dataType);
                string typeName = DataTypeMapper.GetTypeName(typeCode);
                // For a ProviderDataReader, the native type name replaces the type derived from
                // the .NET type. Any length part is cut off before parsing, so VARCHAR(50) is
                // parsed as VARCHAR.
                if (reader is ProviderDataReader)
                {
                    string nativeType = ((ProviderDataReader)reader).GetDataTypeName(i);
                    if (nativeType.IndexOf("(") >= 0)
                        nativeType = nativeType.Substring(0, nativeType.IndexOf("("));
                    typeCode = BaseDataProvider.ParseTypeCode(nativeType);
                    typeName = DataTypeMapper.GetTypeName(typeCode);
                }

                ItemList<string> typeSystem = new ItemList<string>();
                typeSystem.Add("SystemDataType");
                typeSystem.Add(typeName);

                // Each optional schema-table column is read only when the table has it; otherwise
                // a default is used. Nullable defaults to the opposite of isKey, so a key column
                // without IsNullable is reported as not nullable.
                int ordinal = schemaTable.Columns.IndexOf("Ordinal") > -1 ? BaseDataProvider.ToInt(row["Ordinal"], i) : i;
                int size = schemaTable.Columns.IndexOf("ColumnSize") > -1 ? BaseDataProvider.ToInt(row["ColumnSize"], 0) : 0;
                int precision = schemaTable.Columns.IndexOf("NumericPrecision") > -1 ? BaseDataProvider.ToInt(row["NumericPrecision"], 0) : 0;
                int scale = schemaTable.Columns.IndexOf("NumericScale") > -1 ? BaseDataProvider.ToInt(row["NumericScale"], 0) : 0;
                bool nullable = schemaTable.Columns.IndexOf("IsNullable") > -1 ? BaseDataProvider.ToBool(row["IsNullable"], !isKey) : !isKey;
                bool readOnly = schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? BaseDataProvider.ToBool(row["IsReadOnly"], false) : false;
                bool autoIncrement = schemaTable.Columns.IndexOf("IsAutoIncrement") > -1 ? BaseDataProvider.ToBool(row["IsAutoIncrement"], false) : false;

                result.Add(new global::ColumnDefinition(ordinal, catalog, schema, table, baseTable, name, label, typeCode, 0, size, precision, scale, false, false, false, nullable, readOnly, isKey, autoIncrement, null, null, typeSystem));
            }
            return result;
        }

        protected internal override System.Data.DbType MapDbType(System.Data.DbType xtc)
        {
            // Booleans map to Int32, matching ToDbValue, which sends them as 1 or 0. Every other
            // type is returned unchanged.
            return (xtc != System.Data.DbType.Boolean) ? xtc : System.Data.DbType.Int32;
        }

        protected internal override DbDataAdapter CreateDataAdapter() => ProviderFactoryRegistry.Sqlite.CreateDataAdapter();

        /// <summary>
        /// Accepts a non-empty name that matches, ignoring case, either sqlite or the connection
        /// type name that GetConnectionType uses.
        /// </summary>
        public static bool IsSqliteConnection(string typeName) => !StringHelper.IsNullOrEmpty(typeName) && (StringHelper.MatchesIgnoreCase(typeName, "sqlite") || StringHelper.MatchesIgnoreCase(typeName, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"));
    }
}

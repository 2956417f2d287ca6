/*
 * Adapts the connector to SQL Server. It picks a change source per table, prints queries with SQL
 * Server paging, builds a data type table whose entries depend on the server's major version, and
 * maps procedure parameters and reader schema rows into descriptors. ResetTableState checks the
 * table for Change Data Capture first and Change Tracking second, then sets useChangeDataCapture.
 * CreateStatementBuilder reads that flag once to create and keep a single change source.
 * GetQueryString lets an optional metadata rewriter adjust the query before BuildSelectText prints
 * it, rewriting offset-and-limit queries into a ROW_NUMBER window.
 */
using System;
using System.Data;

namespace QueryEngine
{
    /// <summary>
    /// Microsoft SQL Server dialect.
    /// </summary>
    internal class SqlServerConnector : SqlSyncSchemaDriver {
        // Class Properties / Local Declaration
        private ICdcSource cdcSource;
        /// <summary>
        /// Starts true, so without an earlier ResetTableState the Change Data Capture sources are
        /// chosen.
        /// </summary>
        private bool useChangeDataCapture = true;

        // Class Constructor
        public SqlServerConnector(AdapterOptions form) : base(form) { }
        // Static Functions
        public static bool GetDirectionCode(string args)
        {
            // True only for a non-empty argument that StringUtil.IsMatch accepts against the
            // provider name CreateDriver also uses.
            bool flag = !StringUtil.IsNullOrEmpty(args) && StringUtil.IsMatch(args, "System.Data.CData.SQL");

            return flag;
        }
        public override QueryOptions GetConnectionOptions() {
            // Mode is set to ModeAll on the value held in parserOptions, which is also what is
            // returned.
            parserOptions = base.GetConnectionOptions();
            parserOptions.Mode = QueryOptions.ModeAll;

            return parserOptions;
        }
        public override ICdcSource CreateStatementBuilder(bool cdcAvailable) {
            // Only the first call creates a source; later calls return it unchanged even if
            // cdcAvailable or useChangeDataCapture differ. With the flag set, cdcAvailable chooses
            // CdcQueryBuilder, otherwise ChangeTableCdcProvider. With the flag cleared, it chooses
            // CommitTableQueryBuilder, otherwise ChangeTableQueryBuilder.
            if (cdcSource == null) {
                if (useChangeDataCapture) {
                    if (cdcAvailable) {
                        cdcSource = new CdcQueryBuilder(this);
                    } else {
                        cdcSource = new ChangeTableCdcProvider(this);
                    }
                } else {
                    if (cdcAvailable) {
                        cdcSource = new CommitTableQueryBuilder(this);
                    } else {
                        cdcSource = new ChangeTableQueryBuilder(this);
                    }
                }
            }

            return cdcSource;
        }
        public override string GetQueryString(IQueryNode table) {
            SqlText form = new SqlText(table);
            // When a rewriter exists, it works on the SqlText in place before printing, which uses
            // identifierCase as the quoter.
            DdlTypeRewriter i = CreateMetaDataFormat();
            if (i != null) {
                i.ProcessQuery(form);
            }

            SqlServerDialect query = new SqlServerDialect();
            string result = BuildSelectText(form, identifierCase, query);
            return result;
        }
        public override void ResetTableState(QueryField table) {
            // CDC is checked first, so a table with both features uses CDC. Both checks return
            // false on query errors, so a failed check counts as disabled and can lead to the
            // exception below.
            if (IsCdcEnabled(table)) {
                useChangeDataCapture = true;
            } else if (IsChangeTrackingEnabled(table)) {
                useChangeDataCapture = false;
            } else {
                throw new SinkException("Replicate", "Please enable the SQL Server Change Data Capture or SQL Server Change Tracking When ReplicationType is set to ChangeDataCapture");
            }
        }

        protected internal override DataProviderBase CreateDriver(string p1, string p2, SynchronizedTable<string, string> p3) {
            // All three arguments are ignored; the adapter is chosen by provider name alone.
            return DataProviderBase.GetAdapterForProvider("System.Data.CData.SQL");
        }
        protected internal override CellBatch CreateDataTypeTable() {
            // Entries are added in a fixed order: bounded nvarchar, the max nvarchar on newer
            // servers, bit, the binary entries, bigint, int, smallint, both floats, decimal, date,
            // time, timestamp, datetimeoffset and uniqueidentifier.
            CellBatch result = new CellBatch();
            // Stays 0 if the version lookup fails, which picks the same entries as a server with
            // major version 8 or lower.
            int serverVersion = 0;
            try {
				serverVersion = GetServerVersion().Major;
            } catch (Exception e) {
                LogFormatted(RealDbConnectionBase.WarningLogLevel, "[Sql Server] Retrieveing server version is failed. Error:{0}", StringUtil.GetErrorMessage(e));
            }
            // VARCHAR(4000)
            ConnectionOptions type = new ConnectionOptions();
            // This bounded entry is not enabled and has a {0} placeholder in DefaultValue, which
            // Caption names length. The max form below has no placeholder and is enabled.
            type.Name = "nvarchar";
            type.Length = 16;
            type.Scale = 4000;
            type.DefaultValue = "nvarchar({0})";
            type.Caption = "length";
            type.Description = "VARCHAR";
            type.IsEnabled = false;
            type.IsVisible = true;
            type.Format = null;
            type.Category = null;
            type.Tags = new string[] {"nvarchar", "varchar", "char", "nchar"};
            result.Add(type);

            // Servers above major version 8 also get nvarchar with Scale int.MaxValue and the bare
            // name as DefaultValue. It carries the same Tags as the bounded entry.
            if (serverVersion > 8) {
                // VARCHAR(MAX)
                ConnectionOptions type14 = new ConnectionOptions();
                type14.Name = "nvarchar";
                type14.Length = 16;
                type14.Scale = int.MaxValue;
                type14.DefaultValue = "nvarchar";
                type14.Caption = "max length";
                type14.Description = "VARCHAR";
                type14.IsEnabled = true;
                type14.IsVisible = true;
                type14.Format = null;
                type14.Category = null;
                type14.Tags = new string[] { "nvarchar", "varchar", "char", "nchar" };
                result.Add(type14);
            }

            // BOOLEAN
            ConnectionOptions type2 = new ConnectionOptions();
            type2.Name = "bit";
            type2.Length = 3;
            type2.Scale = 1;
            type2.DefaultValue = "bit";
            type2.Caption = null;
            type2.Description = "BIT";
            type2.IsEnabled = true;
            type2.IsVisible = true;
            type2.Format = null;
            type2.Category = null;
            type2.Tags = new string[] {"bit"};
            result.Add(type2);

            // Newer servers get two varbinary entries: a bounded one that is disabled and has a
            // length placeholder, and an enabled max one. Major 8 or lower, or an unknown version,
            // gets a single enabled image entry instead. All carry the same Tags.
            if (serverVersion > 8) {
                ConnectionOptions type3 = new ConnectionOptions();
                type3.Name = "varbinary";
                type3.Length = 1;
                type3.Scale = 1000;
                type3.DefaultValue = "varbinary({0})";
                type3.Caption = "length";
                type3.Description = "BINARY";
                type3.IsEnabled = false;
                type3.IsVisible = true;
                type3.Format = null;
                type3.Category = null;
                type3.Tags = new string[] { "image", "varbinary", "binary" };
                result.Add(type3);

                ConnectionOptions type13 = new ConnectionOptions();
                type13.Name = "varbinary";
                type13.Length = 1;
                type13.Scale = int.MaxValue;
                type13.DefaultValue = "varbinary";
                type13.Caption = "max length";
                type13.Description = "BINARY";
                type13.IsEnabled = true;
                type13.IsVisible = true;
                type13.Format = null;
                type13.Category = null;
                type13.Tags = new string[] { "image", "varbinary", "binary" };
                result.Add(type13);
            } else {
                ConnectionOptions type4 = new ConnectionOptions();
                type4.Name = "image";
                type4.Length = 1;
                type4.Scale = int.MaxValue;
                type4.DefaultValue = "image";
                type4.Caption = null;
                type4.Description = "BINARY";
                type4.IsEnabled = true;
                type4.IsVisible = true;
                type4.Format = null;
                type4.Category = null;
                type4.Tags = new string[] { "image", "varbinary", "binary" };
                result.Add(type4);
            }
            
            // INTEGER
            ConnectionOptions type5 = new ConnectionOptions();
            // Each integer entry lists only its own name in Tags.
            type5.Name = "bigint";
            type5.Length = 12;
            type5.Scale = 19;
            type5.DefaultValue = "bigint";
            type5.Caption = null;
            type5.Description = "BIGINT";
            type5.IsEnabled = true;
            type5.IsVisible = true;
            type5.Format = null;
            type5.Category = null;
            type5.Tags = new string[] {"bigint"};
            result.Add(type5);

            ConnectionOptions type6 = new ConnectionOptions();
            type6.Name = "int";
            type6.Length = 11;
            type6.Scale = 10;
            type6.DefaultValue = "int";
            type6.Caption = null;
            type6.Description = "INTEGER";
            type6.IsEnabled = true;
            type6.IsVisible = true;
            type6.Format = null;
            type6.Category = null;
            type6.Tags = new string[] {"int"};
            result.Add(type6);

            ConnectionOptions type7 = new ConnectionOptions();
            type7.Name = "smallint";
            type7.Length = 10;
            type7.Scale = 5;
            type7.DefaultValue = "smallint";
            type7.Caption = null;
            type7.Description = "SMALLINT";
            type7.IsEnabled = true;
            type7.IsVisible = true;
            type7.Format = null;
            type7.Category = null;
            type7.Tags = new string[] {"smallint"};
            result.Add(type7);

            // FLOAT
            ConnectionOptions type8 = new ConnectionOptions();
            // Both float entries share Name float and DefaultValue float({0}) with a precision
            // placeholder. Scale 24 with Description FLOAT, versus 53 with DOUBLE, tells them
            // apart.
            type8.Name = "float";
            type8.Length = 15;
            type8.Scale = 24;
            type8.DefaultValue = "float({0})";
            type8.Caption = "precision";
            type8.Description = "FLOAT";
            type8.IsEnabled = true;
            type8.IsVisible = true;
            type8.Format = null;
            type8.Category = null;
            type8.Tags = new string[] {"float"};
            result.Add(type8);

            ConnectionOptions type9 = new ConnectionOptions();
            type9.Name = "float";
            type9.Length = 8;
            type9.Scale = 53;
            type9.DefaultValue = "float({0})";
            type9.Caption = "precision";
            type9.Description = "DOUBLE";
            type9.IsEnabled = true;
            type9.IsVisible = true;
            type9.Format = null;
            type9.Category = null;
            type9.Tags = new string[] {"double"};
            result.Add(type9);

            ConnectionOptions type10 = new ConnectionOptions();
            // Decimal is the only entry with two placeholders, which Caption lists as precision
            // then scale. It is also the only one with non-null Format and Category, and it is not
            // visible. Its Tags also cover money and numeric.
            type10.Name = "decimal";
            type10.Length = 7;
            type10.Scale = 38;
            type10.DefaultValue = "decimal({0},{1})";
            type10.Caption = "precision, scale";
            type10.Description = "DECIMAL";
            type10.IsEnabled = true;
            type10.IsVisible = false;
            type10.Format = "38";
            type10.Category = "0";
            type10.Tags = new string[] { "decimal", "money", "numeric"};
            result.Add(type10);
			
            // DATE, TIME and TIMESTAMP
            if (serverVersion > 8) {
                // DATE
                ConnectionOptions type11 = new ConnectionOptions();
                // On newer servers DATE and TIME use the date and time types. Otherwise both fall
                // back to datetime2, keeping the same Length, Scale and Tags.
                type11.Name = "date";
                type11.Length = 5;
                type11.Scale = 3;
                type11.DefaultValue = "date";
                type11.Caption = null;
                type11.Description = "DATE";
                type11.IsEnabled = true;
                type11.IsVisible = true;
                type11.Format = null;
                type11.Category = null;
                type11.Tags = new string[] { "date" };
                result.Add(type11);

                // TIME
                ConnectionOptions type12 = new ConnectionOptions();
                type12.Name = "time";
                type12.Length = 17;
                type12.Scale = 5;
                type12.DefaultValue = "time";
                type12.Caption = null;
                type12.Description = "TIME";
                type12.IsEnabled = true;
                type12.IsVisible = true;
                type12.Format = null;
                type12.Category = null;
                type12.Tags = new string[] { "time" };
                result.Add(type12);
            } else {
                // DATE
                ConnectionOptions type11 = new ConnectionOptions();
                type11.Name = "datetime2";
                type11.Length = 5;
                type11.Scale = 3;
                type11.DefaultValue = "datetime2";
                type11.Caption = null;
                type11.Description = "DATE";
                type11.IsEnabled = true;
                type11.IsVisible = true;
                type11.Format = null;
                type11.Category = null;
                type11.Tags = new string[] { "date" };
                result.Add(type11);

                // TIME
                ConnectionOptions type12 = new ConnectionOptions();
                type12.Name = "datetime2";
                type12.Length = 17;
                type12.Scale = 5;
                type12.DefaultValue = "datetime2";
                type12.Caption = null;
                type12.Description = "TIME";
                type12.IsEnabled = true;
                type12.IsVisible = true;
                type12.Format = null;
                type12.Category = null;
                type12.Tags = new string[] { "time" };
                result.Add(type12);
            }

            // TIMESTAMP
            ConnectionOptions type104 = new ConnectionOptions();
            // The TIMESTAMP entry is added on every server version and gathers datetime, datetime2
            // and smalldatetime under one datetime2 entry.
            type104.Name = "datetime2";
            type104.Length = 6;
            type104.Scale = 8;
            type104.DefaultValue = "datetime2";
            type104.Caption = null;
            type104.Description = "TIMESTAMP";
            type104.IsEnabled = true;
            type104.IsVisible = true;
            type104.Format = null;
            type104.Category = null;
            type104.Tags = new string[] { "datetime", "datetime2", "smalldatetime" };
            result.Add(type104);

            // TIMESTAMP WITH TIME ZONE
            ConnectionOptions type105 = new ConnectionOptions();
            // The precision is fixed in the type name itself, so there is no placeholder and no
            // Description.
            type105.Name = "datetimeoffset(7)";
            type105.Length = -99;
            type105.Scale = 7;
            type105.DefaultValue = "datetimeoffset(7)";
            type105.Caption = null;
            type105.Description = null;
            type105.IsEnabled = true;
            type105.IsVisible = true;
            type105.Format = null;
            type105.Category = null;
            type105.Tags = new string[] { "datetimeoffset" };
            result.Add(type105);

            // UNIQUEIDENTIFIER
            ConnectionOptions type16 = new ConnectionOptions();
            // Neither enabled nor visible, yet still part of the returned table.
            type16.Name = "uniqueidentifier";
            type16.Length = 9;
            type16.Scale = 16;
            type16.DefaultValue = "uniqueidentifier";
            type16.Caption = null;
            type16.Description = "UUID";
            type16.IsEnabled = false;
            type16.IsVisible = false;
            type16.Format = null;
            type16.Category = null;
            type16.Tags = new string[] {"uniqueidentifier"};
            result.Add(type16);

            return result;
        }
        protected internal override ScanSettings CreateProcedureParameterInfo(DataReaderWrapper param, string catalog, string owner, string name)
        {
            // The procedure name comes from specific_name and falls back to PROCEDURE_NAME when
            // that is null or empty. The schema falls back to the owner argument.
            string schema = param.GetString("specific_name");
            if (StringUtil.IsNullOrEmpty(schema)) {
                schema = param.GetString("PROCEDURE_NAME");
            }
            string specificSchema = param.GetStringOrDefault("specific_schema", owner);
            string parameterName = param.GetString("parameter_name");
            // A leading @ is stripped, so @id becomes id. It is added back when the full name is
            // formatted, giving [catalog].[schema].[proc].[@id].
            parameterName = (parameterName.StartsWith("@")) ? parameterName.Substring(1) : parameterName;
            int dataType = GetTypeCode(param.GetString("data_type"));
            // Nested defaults: datetime_precision, else numeric_precision, else
            // character_maximum_length, else 2000. Type code 3 then overrides the result with 1.
            int paramLength = param.GetIntOrDefault("datetime_precision", param.GetIntOrDefault("numeric_precision",  param.GetIntOrDefault("character_maximum_length",  2000)));
            if (dataType == 3) {
                paramLength = 1;
            }

            int paramDirection = this.GetParameterDirection(param.GetString("parameter_mode"));

            int ordinalPosition = param.GetInt("ordinal_position");
            // Type size and type name are both derived from the resolved code and length, so both
            // follow the override above.
            ScanSettings result = new ScanSettings(ordinalPosition, StringUtil.FormatMessage("[{0}].[{1}].[{2}].[@{3}]", catalog, specificSchema, schema, parameterName), catalog, specificSchema, schema, parameterName, paramDirection, dataType, paramLength, ColumnTypeMapper.GetTypeSize(dataType, paramLength), param.GetInt("numeric_scale"), false, false, RealDbConnectionBase.GetTypeNameForCode(dataType), null, null);
            return result;
        }

        protected internal override TypedList<ExtendedDescriptor> GetSchemaColumns(System.Data.IDataReader reader, IQueryNode queryNode) {
            // Schema table rows are read by the reader's field ordinal, giving one descriptor per
            // field.
            System.Data.DataTable dataTable = reader.GetSchemaTable();
            int fieldCount = reader.FieldCount;

            TypedList<ExtendedDescriptor> vector = new TypedList<ExtendedDescriptor>();

            for (int ordinal = 0; ordinal < fieldCount; ordinal++) {
                DataRow dataRow = dataTable.Rows[ordinal];
                string catalogName = null;
                // Read inside a try, so a schema table without this column leaves the catalog null
                // instead of failing.
                try {
                    catalogName = (dataRow["BaseCatalogName"] as string);
                }
                catch (Exception) {
                }

                string baseSchemaName = (dataRow["BaseSchemaName"] as string);
                string tableName = null;
                string originalName = null;

                // Names from the parsed query are used only when its select list has exactly as
                // many columns as the reader has fields, so positions line up. The field's column
                // name becomes the table name and its alias the original name.
                if (queryNode != null && queryNode.GetSelectColumns() != null && queryNode.GetSelectColumns().GetCount() == fieldCount) {
                    QueryField field = RealDbConnectionBase.GetTableAt(queryNode, ordinal);
                    if (field != null) {
                        tableName = field.GetColumnName();
                        originalName = field.GetAlias();
                    }
                }

                // Otherwise BaseTableName is tried, then TableName. The original name is set to
                // the same value, which may be null.
                if (tableName == null) {
                    try {
                        tableName = (dataRow["BaseTableName"] as string);
                    } catch {
                        try {
                            tableName = (dataRow["TableName"] as string);
                        } catch { }
                    }
                    originalName = tableName;
                }

                string alias = dataRow["ColumnName"] as string;
                bool isKey = false;
                // Optional schema columns are checked with IndexOf before reading; a missing one
                // falls back to a default, here false.
                isKey = ((dataTable.Columns.IndexOf("IsKey") > -1) ? RealDbConnectionBase.ToBoolOrDefault(dataRow["IsKey"], false) : false);
                int typeCode = 16;
                // When DataType is present, the code comes from DataTypeName, or 16 when that is
                // null. Without DataType, CompactDataType is parsed with 16 as the default.
                if (!System.DBNull.Value.Equals(dataRow["DataType"])) {
                    if (!System.DBNull.Value.Equals(dataRow["DataTypeName"])) {
                        typeCode = GetTypeCode((string)dataRow["DataTypeName"]);
                    } else {
                        typeCode = 16;
                    }
                } else {
                    typeCode = StringUtil.ToInt((string)dataRow["CompactDataType"], 16);
                }
                string typeName = SchemaHelper.GetTypeName(typeCode);

                // Type code 9 is renamed UUID whatever SchemaHelper returns.
                if (typeCode == 9) {
                    typeName = "UUID";
                }
                // The extended type list pairs the marker SystemDataType with the resolved type
                // name.
                TypedList<string> xDataTypes = new TypedList<string>();
                xDataTypes.Add("SystemDataType");
                xDataTypes.Add(typeName);

                // Ordinal, size, precision, scale, nullability, read-only and auto-increment are
                // read only when present. Nullability defaults to the opposite of isKey, so a key
                // column without IsNullable is reported as not nullable.
                vector.Add(new ExtendedDescriptor(dataTable.Columns.IndexOf("Ordinal") > -1 ? RealDbConnectionBase.ToIntOrDefault(dataRow["Ordinal"], ordinal) : ordinal,   // ordinal
                                    catalogName,                            // catalog
                                    baseSchemaName,                         // schema
                                    tableName,                              // table_name
                                    originalName,
                                    alias,
                                    alias,
                                    typeCode, 0, dataTable.Columns.IndexOf("ColumnSize") > -1 ? RealDbConnectionBase.ToIntOrDefault(dataRow["ColumnSize"], 0) : 0, dataTable.Columns.IndexOf("NumericPrecision") > -1 ? RealDbConnectionBase.ToIntOrDefault(dataRow["NumericPrecision"], 0) : 0, dataTable.Columns.IndexOf("NumericScale") > -1 ? RealDbConnectionBase.ToIntOrDefault(dataRow["NumericScale"], 0) : 0, false, false, false, dataTable.Columns.IndexOf("IsNullable") > -1 ? RealDbConnectionBase.ToBoolOrDefault(dataRow["IsNullable"], !isKey) : (!isKey), dataTable.Columns.IndexOf("IsReadOnly") > -1 ? RealDbConnectionBase.ToBoolOrDefault(dataRow["IsReadOnly"], false) : false, isKey, (dataTable.Columns.IndexOf("IsAutoIncrement") > -1) ? RealDbConnectionBase.ToBoolOrDefault(dataRow["IsAutoIncrement"], false) : false, null, null, xDataTypes));
            }

            return vector;
        }
        private string BuildSelectText(SqlText query, ReplacementTemplate quoter, SqlDialect2 dialect)
        {
            ColumnSource source = query.GetQuery();
            FormulaPrinter printer = FormulaPrinter.Create(dialect);
            printer.SetQuoter(quoter);
            string result;
            
            // Paging is rewritten only when both limit and offset are positive. A limit alone, or
            // neither, prints the query as is through the dialect printer.
            if (source != null && source.GetLimit() > 0 && source.GetOffset() > 0)
            {    
                // The ROW_NUMBER window needs an ordering, so paging without ORDER BY items
                // throws.
                if (source.GetOrderItems().GetCount() <= 0) {
                    throw new Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
                }
                int offset = source.GetOffset();
                int limit = source.GetLimit();
                source.SetLimit(new ColumnRef(ValueKind.Number, string.Empty + (source.GetLimit() + offset)));
                source.SetLimit(new ColumnRef(ValueKind.Number, string.Empty + limit));
                TextBuilder builder = new TextBuilder();
                // The same select columns are listed twice, qualified by the outer and inner
                // derived-table aliases, so both layers expose the original column names.
                ColumnList<ColumnBase> columns = source.GetSelectColumns();
                // Example: offset 20 and limit 10 give an inner ROW_NUMBER ordered by the query's
                // ORDER BY items and an outer filter RowNum >= 21 AND RowNum < 31. That keeps rows
                // 21 to 30, ordered by RowNum.
                builder.Append("SELECT ").Append(BuildColumnList(columns, "RowConstrainedResult", quoter)).Append(" FROM (SELECT ROW_NUMBER() OVER (").Append(BuildOrderByClause(source, quoter)).Append(") AS RowNum, ");
                builder.Append(BuildColumnList(columns, "InnerQueryResult", quoter)).Append(" FROM ");
                // The inner query is a clone with order, limit and offset cleared, because the
                // outer window and filter apply ordering and bounds instead.
                ColumnSource inner = (ColumnSource)source.Clone();
                inner.SetOrderItems(null);
                inner.SetLimit(null);
                inner.SetOffset(null);
                builder.Append("(").Append(printer.Print(inner)).Append(") AS InnerQueryResult");
                builder.Append(") AS RowConstrainedResult WHERE RowNum >= ").Append(offset + 1).Append(" AND RowNum < ")
                    .Append(limit + offset + 1).Append(" ORDER BY RowNum");
                result = builder.ToString();
            } else {
                result = printer.Print(query.GetRoot());
            }

            return result;
        }
        private string BuildColumnList(ColumnList<ColumnBase> columns, string alias, ReplacementTemplate quoter)
        {
            // Each column becomes the quoted alias, a dot and the quoted column name, joined by
            // comma and space. For example, alias InnerQueryResult with columns id and name yields
            // both names prefixed by the quoted alias.
            TextBuilder builder = new TextBuilder();
            foreach (ColumnBase current in columns)
            {
                if (builder.GetLength() > 0)
                {
                    builder.Append(", ");
                }
                builder.Append(quoter.Quote(alias)).Append(".").Append(quoter.Quote(current.GetName()));
            }
            return builder.ToString();
        }
        private string BuildOrderByClause(ColumnSource source, ReplacementTemplate quoter)
        {
            // Items are joined by a bare comma and each ends with a space: a ascending and b
            // descending give ORDER BY a ASC ,b DESC with quoted names. Any direction other than
            // Ascending prints DESC.
            string text = "ORDER BY ";
            for (int i = 0; i < source.GetOrderItems().GetCount(); i++)
            {
                string separator = ",";
                OrderItem item = source.GetOrderItems().GetAt(i);
                string column = quoter.Quote(item.GetColumnName());
                bool ascending = item.GetDirection() == SortDirection.Ascending;
                if (i == 0)
                {
                    separator = "";
                }
                text = text + separator + column + (ascending ? " ASC " : " DESC ");
            }
            return text;
        }
        // is change tracking enabled for this table ?
        private bool IsChangeTrackingEnabled(QueryField field)
        {
            DbConnection2 event_ = null;
            ConnectionHandle connection = null;
            // Stays -1 unless a row is read, so both no row and any error give false.
            int objectId = -1;
            try
            {
                string tableName = field.GetQualifiedName();
                // Single quotes are doubled because the name goes inside a quoted SQL string
                // literal; a'b becomes a''b.
                if (tableName != null) tableName = tableName.Replace("'", "''");
                // OBJECT_ID resolves the qualified name, and sys.change_tracking_tables lists only
                // tables with change tracking enabled, so any returned row means enabled.
                TextBuilder builder = new TextBuilder("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('");
                builder.Append(tableName).Append("')");

                LiteralNode newTable = new LiteralNode(null);
                newTable.SetText(builder.ToString());

                FormulaPrinter printer = FormulaPrinter.Create();
                printer.SetRoot(newTable);

                connection = CreateQueryExecutor(new SessionContext(SqlText.Parse(printer.ToSql()), 1));
                event_ = ExecuteQuery(connection, new DataValueCollection(), 0);
                if (event_.Read())
                {
                    objectId = (int)event_.GetValue(0, 11);
                }
            }
            catch (Exception exception)
            {
                // Errors are logged at level 2 and swallowed, so the method reports false instead
                // of throwing.
                LogInfo(StringUtil.GetErrorMessage(exception), 2);
            }
            finally
            {
                if (event_ != null)
                {
                    // Close and Release failures are ignored, so cleanup cannot turn the answer
                    // into an exception.
                    try
                    {
                        event_.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (connection != null)
                {
                    try
                    {
                        connection.Release();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return objectId != -1;
        }
        // is cdc enabled for this table ?
        private bool IsCdcEnabled(QueryField field)
        {
            DbConnection2 event_ = null;
            ConnectionHandle connection = null;
            try
            {
                string text = field.GetTableName();
                string text2 = field.GetColumnName();
                // The field's table name and column name go in as schema and table, with its
                // schema name as catalog, and an empty type filter. Only a single match replaces
                // the two names.
                CacheKey[] array = GetTables(field.GetSchemaName(), text, text2, new string[] { });
                if (array != null && array.Length == 1)
                {
                    text = array[0].GetTable();
                    text2 = array[0].GetColumn();
                }

                LiteralNode literal = new LiteralNode(null);
                // Runs the same help procedure as CdcProviderBase.GetCdcInfo; CDC counts as
                // enabled when it returns at least one row.
                literal.SetText("sys.sp_cdc_help_change_data_capture");
                DataValueCollection vector = new DataValueCollection();
                vector.Add(new DataValue("@source_schema", text));
                vector.Add(new DataValue("@source_name", text2));

                FormulaPrinter printer = FormulaPrinter.Create();
                printer.SetRoot(literal);
                
                connection = CreateQueryExecutor(new SessionContext(SqlText.Parse(printer.ToSql()), 4));
                event_ = ExecuteQuery(connection, vector, 0);
                if (event_.Read())
                {
                    // Returning here still runs the finally block, so the reader and handle are
                    // released.
                    return true;
                }
            }
            catch (Exception exception)
            {
                // Errors are logged and end in false, which makes ResetTableState move on to the
                // Change Tracking check.
                LogInfo(StringUtil.GetErrorMessage(exception), 2);
            }
            finally
            {
                if (event_ != null)
                {
                    try
                    {
                        event_.Close();
                    }
                    catch (Exception)
                    {
                    }              
                }
                if (connection != null)
                {
                    try
                    {
                        connection.Release();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return false;
        }
    }
}

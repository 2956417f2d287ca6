/*
 * Reads, writes, creates and drops tables addressed by name on behalf of a DataConnection,
 * choosing for each call between a page-based path and a SQL path. Every public operation first
 * passes its TableInfo through ResolveTable, which picks the execution source from a '#' suffix on
 * the name and builds a new TableContext. Operations then test whether that source is a
 * CommandBuilder or IPageLoader, and either work on its pages or send SELECT, INSERT, DELETE,
 * CREATE or DROP text to it. A fixed five-column LastResultInfo layout, optionally extended by the
 * connection's type provider or an option, is built once and reused for the results table.
 */
using System;
using System.Collections;

namespace QueryEngine {
    internal class BulkRowsTable {
        /// <summary>
        /// Pairs the execution source chosen by ResolveTable with the rewritten table, so later
        /// steps work only with the resolved name.
        /// </summary>
        private sealed class TableContext {
            public readonly IExecutionSource Connection;

            public readonly TableInfo Table;

            public readonly string CacheKey;

            public TableContext(IExecutionSource connection, TableInfo table, string cacheKey)
            {
                Connection = connection;
                Table = table;
                CacheKey = cacheKey;
            }
        }

        /// <summary>
        /// Static and shared by every instance; CreateResultsTable and BuildResultSchema both
        /// address the results table through this one object.
        /// </summary>
        public static TableInfo ResultInfoTable = new TableInfo("LastResultInfo");

        /// <summary>
        /// Filled lazily by GetResultInfoColumns and then reused. Because it is public, setting it
        /// to null makes the next call rebuild it and pick up the current provider or option
        /// columns.
        /// </summary>
        public ItemList<IColumnInfo> ResultColumns;

        private DataConnection connection;

        public BulkRowsTable(DataConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Builds the list on the first call only: five fixed columns at positions 0 to 4, then any
        /// extra columns. Extras come from the type provider when GetTypeProvider returns one, and
        /// only otherwise from the BulkResultColumns option. A provider whose t() returns null adds
        /// nothing, and in that case the option is not read either.
        /// </summary>
        public ItemList<IColumnInfo> GetResultInfoColumns()
        {
            if (ResultColumns == null) {
                ResultColumns = new ItemList<IColumnInfo>();
                ResultColumns.Add(new IColumnInfo(0, null, null, "LastResultInfo", "Success", 3, 1,
            1, 0, false, false, false, true, false, false, false,
            null, null, null));
                ResultColumns.Add(new IColumnInfo(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10,
            10, 0, false, false, false, true, false, false, false,
            null, null, null));
                ResultColumns.Add(new IColumnInfo(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000,
            2000, 0, false, false, false, true, false, false, false,
            null, null, null));
                ResultColumns.Add(new IColumnInfo(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000,
            2000, 0, false, false, false, true, false, false, false,
            null, null, null));
                ResultColumns.Add(new IColumnInfo(4, null, null, "LastResultInfo", "AffectedRows", 11, 10,
            11, 0, false, false, false, true, false, false, false,
            null, null, null));

                TableSchema schema = connection.GetTypeProvider();
                if (schema != null) {
                    IColumnInfo[] columns = schema.t();
                    if (columns != null) {
                        for (int index = 0; index < columns.Length; index++) {
                            ResultColumns.Add(columns[index]);
                        }
                    }
                } else {
                    // The option may hold ready column objects, which are appended unchanged, or
                    // plain names. Any other type, including null, adds nothing.
                    object extraColumns = connection.GetOptionObject(ConnectionOption.BulkResultColumns);
                    if (extraColumns is IColumnInfo[]) {
                        IColumnInfo[] columns = (IColumnInfo[]) extraColumns;
                        for (int index = 0; index < columns.Length; index++) {
                            ResultColumns.Add(columns[index]);
                        }
                    } else if (extraColumns is string[]) {
                        string[] names = (string[]) extraColumns;
                        for (int index = 0; index < names.Length; index++) {
                            // Each bare name becomes a column with type code 16 and length 255;
                            // for example, {"Id","Note"} appends two such columns at list
                            // positions 5 and 6, after AffectedRows.
                            ResultColumns.Add(new IColumnInfo(names[index], 16, 255));
                        }
                    }
                }
            }

            return ResultColumns;
        }

        /// <summary>
        /// Exposes the source that ResolveTable picks, so callers reach the same cache or default
        /// source that the table operations here use.
        /// </summary>
        public IExecutionSource GetConnection(TableInfo table)
        {
            TableContext context = ResolveTable(table);
            if (context != null) {
                return context.Connection;
            }

            return null;
        }

        /// <summary>
        /// Always takes the SQL path, even when the resolved source is a CommandBuilder. The text
        /// is SELECT * FROM followed by GetQuotedName's result for the resolved table.
        /// </summary>
        public IResultCursor QueryRows(TableInfo table)
        {
            connection.WriteInfoLog("Query data from BulkRows table:" + table.g(), 3);

            TableContext context = ResolveTable(table);
            SqlBuilder sql = new SqlBuilder();

            sql.Py("SELECT * FROM ").Py(GetQuotedName(context));

            DbRequest request = new DbRequest(CommandParameter.A(sql.ToString()), 1);

            return context.Connection.oG(request);
        }

        public IDocumentNode[] ReadRowsByName(string tableName)
        {
            return ReadRows(new TableInfo(tableName));
        }

        /// <summary>
        /// Requires the resolved source to be a CommandBuilder; for any other source the cast
        /// throws InvalidCastException after the query message has already been logged.
        /// </summary>
        public IDocumentNode[] ReadRows(TableInfo table)
        {
            TableContext context = ResolveTable(table);

            connection.WriteInfoLog("Query data from BulkRows table:" + table.g(), 3);

            CommandBuilder builder = (CommandBuilder) context.Connection;

            return builder.d(context.Table);
        }

        /// <summary>
        /// Unlike ReadRows, this checks the source type first. A CommandBuilder is read through ho
        /// and wrapped in a ResultSetReader, while any other source gets a SELECT * query.
        /// </summary>
        public DataReaderBase OpenReader(TableInfo table)
        {
            TableContext context = ResolveTable(table);

            if (context.Connection is CommandBuilder) {
                connection.WriteInfoLog("Query data from BulkRows table:" + table.g(), 3);

                CommandBuilder builder = (CommandBuilder) context.Connection;

                return new ResultSetReader(builder.ho(context.Table, false));
            }

            connection.WriteInfoLog("Query data from BulkRows table:" + table.g(), 3);

            IResultCursor cursor = context.Connection.oG(new DbRequest(CommandParameter.A("SELECT * FROM " + GetQuotedName(context)), 1));

            // The cursor is read through the same source that produced it.
            IExecutionSource source = context.Connection;

            DataReader reader = source.lu(cursor, null, 0);

            // The CursorReader receives both the cursor and the reader built from it, so whoever
            // consumes the result can reach both.
            return new CursorReader(cursor, reader);
        }

        /// <summary>
        /// Only sources implementing IPageLoader are handled; the whole value array goes to the
        /// loaded page in one call through O. Every other source raises the not-supported error
        /// after resolution.
        /// </summary>
        public void UpdateRows(TableInfo table, JsonArray values)
        {
            TableContext context = ResolveTable(table);

            if (context.Connection is IPageLoader) {
                IPageLoader loader = (IPageLoader) context.Connection;

                BindingContext page = loader.LoadPage(context.Table);

                // A missing page is reported with the caller's original table name, not the
                // resolved one.
                if (page == null) {
                    throw new CdcException("", ErrorFactory2.x("The table [{0}] does not exist.", new object[] { table.A() }));
                }

                page.O(values);

                return;
            }

            throw new CdcException("", ErrorFactory2.x("Feature is not supported.", new object[0]));
        }

        /// <summary>
        /// Takes one of two paths. A CommandBuilder source gets the row copied into its page by
        /// InsertIntoPage. Any other source gets one parameterized INSERT covering every column
        /// that Eq reports for the table.
        /// </summary>
        public void InsertRows(TableInfo table, IDocumentNode row)
        {
            connection.WriteInfoLog("Insert data to BulkRows table:" + table.g(), 3);

            TableContext context = ResolveTable(table);

            if (context.Connection is CommandBuilder) {
                InsertIntoPage(context, row);

                return;
            }

            IColumnInfo[] columns;

            // Any failure while reading the column list is wrapped in a CdcException that keeps
            // the original as its inner exception.
            try {
                columns = context.Connection.Eq(context.Table.I(), context.Table.V(), context.Table.A(), null);
            } catch (Exception ex) {
                throw new CdcException("", ExceptionFormatter.k(ex), ex);
            }

            // A null or empty column list leaves nothing to insert into, so an error naming the
            // resolved table is raised.
            if (columns == null || columns.Length <= 0) {
                throw ErrorFactory2.g("", "Unable to retrieve columns for table [{0}].", new object[] { context.Table.g() });
            }

            SqlBuilder columnList = new SqlBuilder();

            SqlBuilder valueList = new SqlBuilder();

            ExecutionContext parameters = new ExecutionContext();

            // Each column adds a bracketed name to one list and a placeholder to the other.
            // Separators go to both lists at once, so the two stay aligned. The parameter name is
            // read from parameters.fv() before that column's parameter is added.
            foreach (IColumnInfo column in columns) {
                if (columnList.C() > 0) {
                    columnList.Py(", ");

                    valueList.Py(", ");
                }

                string columnName = column.mf();

                columnList.Py("[" + columnName + "]");

                string parameterName = string.Concat(parameters.fv());

                valueList.Py("@" + parameterName);

                int dataType = column.mm();

                // The row value is looked up by column name and passed through ConvertValue with
                // the column's type code, so a column with type code 3 receives a bool.
                object value = ConvertValue(row.Gq(columnName), dataType, 0);

                parameters.Add(new IParameterItem(parameterName, column.mm(), value));
            }

            // For columns A and B the text is INSERT INTO Q ([A], [B]) VALUES (@p1, @p2), where Q
            // is GetQuotedName's result and p1 and p2 are the names fv() gave for each column in
            // turn.
            string sql = "INSERT INTO " + GetQuotedName(context) + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";

            CommandParameter statement = CommandParameter.A(sql);

            IResultCursor cursor = null;

            DataReader reader = null;

            try {
                // Binding sits inside the try, so a binding failure is logged like an execution
                // failure before it is rethrown.
                DbUtilities.BindStatementParameters(statement, parameters, connection.GetDefaultNames());

                cursor = context.Connection.oG(new DbRequest(statement, 1));

                reader = context.Connection.lu(cursor, parameters, -100);
            } catch (Exception ex) {
                connection.WriteInfoLog(ExceptionFormatter.k(ex), 3);

                throw ex;
            } finally {
                if (reader != null) {
                    reader.Close();
                }
                if (cursor != null) {
                    cursor.Reset();
                }
            }
        }

        /// <summary>
        /// A page source is emptied through H on its page, and nothing happens when no page exists.
        /// Other sources get DELETE FROM, whose failures are only logged and not rethrown, unlike
        /// in CreateTable and DropTable.
        /// </summary>
        public void ClearRows(TableInfo table)
        {
            connection.WriteInfoLog("Clear data from BulkRows table:" + table.g(), 3);

            TableContext context = ResolveTable(table);

            if (context.Connection is CommandBuilder) {
                BindingContext page = ((CommandBuilder) context.Connection).LoadPage(context.Table);

                if (page != null) {
                    page.H();
                }
            } else {
                string sql = "DELETE FROM " + GetQuotedName(context);

                IResultCursor cursor = null;

                DataReader reader = null;

                try {
                    cursor = context.Connection.oG(new DbRequest(CommandParameter.A(sql), 1));

                    reader = context.Connection.lu(cursor, null, 0);
                } catch (Exception ex) {
                    connection.WriteInfoLog(ExceptionFormatter.k(ex), 3);
                } finally {
                    if (reader != null) {
                        reader.Close();
                    }
                    if (cursor != null) {
                        cursor.Reset();
                    }
                }
            }
        }

        public void CreateNamedTable(string tableName, IColumnInfo[] columns)
        {
            CreateTable(new TableInfo(tableName), columns);
        }

        /// <summary>
        /// Nothing is built or sent when ColumnSpecFactory.A returns true for the resolved source
        /// and table. Otherwise a TableIdentifier with one ColumnDefinition per column is rendered
        /// to SQL by SqlDialect.U().mt and sent as a single statement.
        /// </summary>
        public void CreateTable(TableInfo table, IColumnInfo[] columns)
        {
            connection.WriteInfoLog("Create BulkRows table:" + table.g(), 3);

            TableContext context = ResolveTable(table);

            if (!ColumnSpecFactory.A(context.Connection, context.Table)) {
                TableIdentifier query = new TableIdentifier(null);

                query.KP(context.Table);

                NodeList<ColumnDefinition> definitions = new NodeList<ColumnDefinition>();

                // Each definition takes the column name, the type code passed through
                // IdentifierValidator.C, and the mr() and mG() values turned into strings;
                // string.Concat yields an empty string for a null value.
                foreach (IColumnInfo column in columns) {
                    ColumnDefinition definition = new ColumnDefinition();

                    definition.Y = column.mf();

                    definition.L = IdentifierValidator.C(column.mm());

                    definition.b = string.Concat(column.mr());

                    definition.I = string.Concat(column.mG());

                    definitions.Add(definition);
                }

                query.cl(definitions);

                CommandParameter statement = CommandParameter.A(SqlDialect.U().mt(query));

                IResultCursor cursor = null;

                DataReader reader = null;

                try {
                    cursor = context.Connection.oG(new DbRequest(statement, 1));

                    reader = context.Connection.lu(cursor, null, 0);
                } catch (Exception ex) {
                    connection.WriteInfoLog(ExceptionFormatter.k(ex), 3);

                    throw ex;
                } finally {
                    if (reader != null) {
                        reader.Close();
                    }
                    if (cursor != null) {
                        cursor.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the cached list from GetResultInfoColumns, so the created table includes any
        /// provider or option columns as they were when that list was first built.
        /// </summary>
        public void CreateResultsTable()
        {
            connection.WriteInfoLog("Create BulkRows Results table.", 3);

            ItemList<IColumnInfo> columns = GetResultInfoColumns();

            CreateTable(ResultInfoTable, columns.ToArrayOf(typeof(IColumnInfo)));
        }

        /// <summary>
        /// Builds a new list on every call and never touches ResultColumns. It holds the same five
        /// fixed columns, then the caller's extras in their given order; a null array adds nothing.
        /// </summary>
        public IColumnInfo[] AppendResultColumns(IColumnInfo[] extraColumns)
        {
            ItemList<IColumnInfo> columns = new ItemList<IColumnInfo>();

            columns.Add(new IColumnInfo(0, null, null, "LastResultInfo", "Success", 3, 1,
            1, 0, false, false, false, true, false, false, false,
            null, null, null));
            columns.Add(new IColumnInfo(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10,
            10, 0, false, false, false, true, false, false, false,
            null, null, null));
            columns.Add(new IColumnInfo(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000,
            2000, 0, false, false, false, true, false, false, false,
            null, null, null));
            columns.Add(new IColumnInfo(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000,
            2000, 0, false, false, false, true, false, false, false,
            null, null, null));
            columns.Add(new IColumnInfo(4, null, null, "LastResultInfo", "AffectedRows", 11, 10,
            11, 0, false, false, false, true, false, false, false,
            null, null, null));

            if (extraColumns != null) {
                foreach (IColumnInfo column in extraColumns) {
                    columns.Add(column);
                }
            }

            return columns.ToArrayOf(typeof(IColumnInfo));
        }

        /// <summary>
        /// Passes the literal name, which goes through ResolveTable just as ResultInfoTable does.
        /// </summary>
        public void CreateResultInfoTable(IColumnInfo[] extraColumns)
        {
            CreateNamedTable("LastResultInfo", AppendResultColumns(extraColumns));
        }

        public bool TableExistsByName(string tableName)
        {
            return TableExists(new TableInfo(tableName));
        }

        /// <summary>
        /// Any exception from the column lookup counts as the table being absent, as does a null or
        /// empty list; true needs at least one column.
        /// </summary>
        public bool TableExists(TableInfo table)
        {
            TableContext context = ResolveTable(table);

            IColumnInfo[] columns;

            try {
                columns = context.Connection.Eq(context.Table.I(), context.Table.V(), context.Table.A(), null);
            } catch (Exception) {
                return false;
            }

            return columns != null && columns.Length > 0;
        }

        /// <summary>
        /// A page source is dropped through the builder's p with its loaded page, and nothing
        /// happens when no page exists. Other sources get DROP TABLE, whose failures are logged and
        /// rethrown.
        /// </summary>
        public void DropTable(TableInfo table)
        {
            connection.WriteInfoLog("Drop BulkRows table:" + table.g(), 3);

            TableContext context = ResolveTable(table);

            if (context.Connection is CommandBuilder) {
                CommandBuilder builder = (CommandBuilder) context.Connection;

                BindingContext page = builder.LoadPage(context.Table);

                if (page != null) {
                    builder.p(page);
                }
            } else {
                string sql = "DROP TABLE " + GetQuotedName(context);

                DataReader reader = null;

                IResultCursor cursor = null;

                try {
                    cursor = context.Connection.oG(new DbRequest(CommandParameter.A(sql), 1));

                    reader = context.Connection.lu(cursor, null, 0);
                } catch (Exception ex) {
                    connection.WriteInfoLog(ExceptionFormatter.k(ex), 3);

                    throw ex;
                } finally {
                    if (reader != null) {
                        reader.Close();
                    }
                    if (cursor != null) {
                        cursor.Reset();
                    }
                }
            }
        }

        public void Release()
        {
        }

        /// <summary>
        /// Returns null for any source that does not implement IPageLoader. For one that does, the
        /// page for ResultInfoTable is fetched through ho with true. When that page's O() is null,
        /// it receives each result-info column through U, in list order. Any exception inside
        /// becomes a CdcException whose message comes from StringUtil.jE.
        /// </summary>
        public ColumnSchemaResult BuildResultSchema()
        {
            try {
                TableContext context = ResolveTable(ResultInfoTable);

                if (context.Connection is IPageLoader) {
                    BindingContext page = ((CommandBuilder) context.Connection).ho(ResultInfoTable, true);

                    if (page.O() == null) {
                        // The columns come from the connection's transaction helper rather than
                        // this instance, so that helper's cached list decides the layout.
                        BulkRowsTable helper = connection.GetTransactionHelper();
                        ItemList<IColumnInfo> columns = helper.GetResultInfoColumns();
                        int count = columns.CountItems();
                        for (int index = 0; index < count; index++) {
                            page.U(columns.GetAt(index));
                        }
                    }

                    return new ColumnSchemaResult(page, connection.GetTransactionHelper().GetResultInfoColumns().ToArrayOf(typeof(IColumnInfo)));
                }
            } catch (Exception ex) {
                throw new CdcException("", StringUtil.jE(ex), ex);
            }

            return null;
        }

        /// <summary>
        /// Splits the name at the last '#'. When the text after it passes the TEMP check, the name
        /// is rewritten through LikeMatcher.R with bounds 0 and the marker index, and the default
        /// source is kept. When it passes the CACHE check, a cache connection becomes the source
        /// and the name is rewritten the same way. Any other suffix leaves the name whole. A name
        /// with no '#' gives markerIndex -1 and skips all of this.
        /// </summary>
        private TableContext ResolveTable(TableInfo table)
        {
            string name = table.A();

            int markerIndex = name.LastIndexOf("#");

            IExecutionSource source = null;

            if (markerIndex > -1) {
                string suffix = LikeMatcher.F(name, markerIndex + 1);

                if (StringUtil.AC(suffix, "TEMP")) {
                    name = LikeMatcher.R(name, 0, markerIndex);
                } else if (StringUtil.Ay(suffix, "CACHE")) {
                    source = connection.CreateCacheConnection(false);

                    name = LikeMatcher.R(name, 0, markerIndex);
                }
            }

            // The default source is the database from the connection's info, used whenever no
            // cache connection was chosen.
            if (source == null) {
                source = connection.GetConnectionInfo().GetDatabase();
            }

            // The rebuilt table keeps the caller's I() and V() parts and uses the possibly
            // shortened name for both name arguments. A new context is made on every call, so each
            // resolution with a CACHE suffix calls CreateCacheConnection again.
            TableInfo resolved = new TableInfo(table.I(), table.V(), name, name);

            string cacheKey = resolved.g();

            return new TableContext(source, resolved, cacheKey);
        }

        /// <summary>
        /// Casts the source to IPageLoader, which throws InvalidCastException for a source that
        /// does not implement it. The method fills one value array from the page and places each
        /// row value at its column's page index, then hands the array to the page's O in one call.
        /// </summary>
        private void InsertIntoPage(TableContext context, IDocumentNode row)
        {
            IPageLoader loader = (IPageLoader) context.Connection;

            BindingContext page = loader.LoadPage(context.Table);

            if (page == null) {
                throw new CdcException("", ErrorFactory2.x("The table [{0}] does not exist.", new object[] { context.Table.A() }));
            }

            // When ND() is true, the row supplies a table mapping column names to positions and
            // values are read by position. Otherwise it supplies a name array and values are read
            // by name.
            if (row.ND()) {
                Hashtable positions = row.Nq();

                // Every column is registered through page.k before page.U() is read to build the
                // value array, so the array reflects all of the row's columns.
                foreach (object key in positions.Keys) {
                    page.k((string) key);
                }

                JsonArray values = new JsonArray(page.U());

                values.C(page.U());

                foreach (object key in positions.Keys) {
                    string columnName = (string) key;

                    int columnIndex = page.Q(columnName);

                    // The position stored under the key is cast to int; a value of any other type
                    // there throws InvalidCastException.
                    string value = row.Gq((int) positions[key]);

                    values.F(columnIndex, value);
                }

                page.O(values);
            } else {
                string[] names = row.Nb();

                int count = names.Length;

                for (int index = 0; index < count; index++) {
                    page.k(names[index]);
                }

                JsonArray values = new JsonArray(page.U());

                values.C(page.U());

                for (int index = 0; index < count; index++) {
                    int columnIndex = page.Q(names[index]);

                    string value = row.Gq(names[index]);

                    values.F(columnIndex, value);
                }

                page.O(values);
            }
        }

        /// <summary>
        /// Passes '[' and ']' to the resolved table's n; every SQL statement in this class uses
        /// this text for the table.
        /// </summary>
        private static string GetQuotedName(TableContext context)
        {
            return context.Table.n('[', ']');
        }

        /// <summary>
        /// Only type code 3 is converted: "1", or a value matched by LikeMatcher.M against y, yes,
        /// true or T, gives true, and anything else, such as "0" or "no", gives false. Every other
        /// type code returns the string unchanged.
        /// </summary>
        private object ConvertValue(string value, int dataType, int flags)
        {
            if (dataType == 3) {
                if (value.Equals("1") || LikeMatcher.M(value, "y") || LikeMatcher.M(value, "yes") || LikeMatcher.M(value, "true") || LikeMatcher.M(value, "T")) {
                    return true;
                }

                return false;
            }

            return value;
        }
    }
}

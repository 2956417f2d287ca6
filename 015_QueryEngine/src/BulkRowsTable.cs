/*
 * Reads, writes, creates, clears and drops bulk-row tables. Every request first goes through
 * ResolveTable, which picks the target: a transaction opened on the connection when the name
 * carries a '#' suffix that StringHelper.mW matches against "CACHE", otherwise the shared cache
 * store. When the target is a CachedTableStore, rows go through its SymbolTable readers. Other
 * targets get bracket-quoted SQL (SELECT, parameterised INSERT, DELETE, DROP TABLE, or CREATE from
 * a generated table definition) run through CreateCommandWith. Each ...ByName method only wraps
 * its string in a new IQueryClause and delegates. The result-table column list is built once in
 * GetResultColumns and then reused.
 */
using System;
using System.Collections;
namespace QueryEngine
{
    /// <summary>
    /// Manages bulk-row tables in the cache store, including the table [LastResultInfo]
    /// that reports the last returned result to the caller. Its columns are as follows:
    /// 
    /// Success
    /// ErrorStatusCode (string limited to 10 characters)
    /// ErrorMessage (string limited to 2000 characters)
    /// ErrorDescription (string limited to 2000 characters)
    /// </summary>
    internal class BulkRowsTable
    {
        /// <summary>
        /// The owning connection. It is used for logging, configuration lookups, the cache settings
        /// that supply the default store, and opening transactions for "CACHE" targets.
        /// </summary>
        private ConnectionBase connection;
        
        /// <summary>
        /// A static clause that all instances share. CreateResultsTable passes it to CreateTable,
        /// while CreateResultsTableWith uses the literal "LastResultInfo" string instead.
        /// </summary>
        public static IQueryClause ResultsTableName = new IQueryClause("LastResultInfo");
        /// <summary>
        /// Null means not built yet. GetResultColumns fills it on first call and returns the same
        /// list afterwards. Because the field is public and writable, setting it back to null
        /// forces a rebuild on the next call.
        /// </summary>
        public Off<ColumnDefinition> ResultColumns = null; 
        
        /// <summary>The resolved target of a bulk-row table request.
        /// </summary>
        private sealed class TableContext
        {
            /// <summary>
            /// Connection is the store or transaction the request runs against. Target is the
            /// clause with any '#' suffix removed. QualifiedName holds S() of that same clause.
            /// </summary>
            public readonly ITransaction Connection;
            public readonly IQueryClause Target;
            public readonly string QualifiedName;
            public TableContext(ITransaction mDriver, IQueryClause tableName, string tablePath)
            {
                this.Connection = mDriver;
                this.Target = tableName;
                this.QualifiedName = tablePath;
            } 
        }

        public BulkRowsTable(ConnectionBase connection) 
        {
            this.connection = connection;
        }

        /// <summary>
        /// Builds the list once. The four fixed columns fill positions 0–3, then extras are
        /// appended. Extras come from the connection's value converter whenever it is non-null.
        /// Only when the converter is null is the BulkResultColumns setting read. That setting may
        /// be a ColumnDefinition[] added as-is, or a string[] in which each name becomes a new
        /// column built with (name, 16, 255). A setting of any other type adds nothing.
        /// </summary>
        public Off<ColumnDefinition> GetResultColumns()
        {
            if (ResultColumns == null)
            {
                ResultColumns = new Off<ColumnDefinition>();
                // These four definitions are repeated unchanged in AppendResultColumns. Changing
                // one list without the other makes the two ways of creating the results table
                // produce different layouts.
                ResultColumns.Add(new ColumnDefinition(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
                ResultColumns.Add(new ColumnDefinition(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
                ResultColumns.Add(new ColumnDefinition(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
                ResultColumns.Add(new ColumnDefinition(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));

                // Add the extra result columns supplied by the connection or the configuration
                IColumnSource columnSource = connection.GetValueConverter();
                // A non-null converter wins even if it returns a null list. In that case no extras
                // are added and the configuration is never consulted.
                if (columnSource != null)
                {
                    ColumnDefinition[] rSchema = columnSource.GetColumnList();
                    
                    if (rSchema != null)
                        for (int i = 0; i < rSchema.Length; i++)
                            ResultColumns.Add(rSchema[i]);
                }
                else 
                {
                    // The runtime type of the setting value decides which of the branches below
                    // runs.
                    Object rResult = ConfigurationLookup.v.q(SettingKey.BulkResultColumns);
                    if (rResult is ColumnDefinition[])
                    {
                        ColumnDefinition[] rSchema = (ColumnDefinition[])rResult;
                        for (int i = 0; i < rSchema.Length; i++)
                            ResultColumns.Add(rSchema[i]);
                    }
                    else if (rResult is string[]) 
                    {                            
                        // Example: a setting of {"Owner", "Notes"} appends two columns at
                        // positions 4 and 5, each created with type code 16 and size 255.
                        string[] columList = (string[])rResult;
                        for (int i = 0; i < columList.Length; i++)
                            ResultColumns.Add(new ColumnDefinition(columList[i], 16, 255));
                    }
                }
            }

            return ResultColumns;
        }

        #region Support Methods

        public IResultSet QueryAllByName(string tableName)
        {
            IResultSet cj = this.QueryAllRows(new IQueryClause(tableName));
            return cj;
        }

        /// <summary>
        /// Returns an open result set for SELECT * over the resolved table, with no parameters. The
        /// caller owns the set and must close it, as SelectRows does in its finally block. The '#'
        /// suffix is already stripped, so "Orders#CACHE" queries the stripped name on a new
        /// transaction.
        /// </summary>
        public IResultSet QueryAllRows(IQueryClause framework)
        {
            connection.LogErrorText("Query data from BulkRows table:" + framework.S(), 3);
            TableContext structure = ResolveTable(framework);
            TextBuilder SQL = new TextBuilder();
            SQL.Ys("SELECT * FROM ").Ys(QuoteTableName(structure));
            return structure.Connection.CreateCommandWith(new DbCommandRequest(ColumnCheck.n(SQL.ToString()), 1), null, 0);
        }
        #endregion

        #region ISQLProvider

        public IEntry[] SelectRowsByName(string tableName)
        {
            IEntry[] rows = this.SelectRows(new IQueryClause(tableName));
            return rows;
        }

        /// <summary>
        /// There are two paths. If the StoreBulkRowsNatively setting is on (default false) and the
        /// target is a CachedTableStore, rows come straight from LoadRows. Otherwise every row is
        /// read through QueryAllRows, and each column value is copied into a new entry per row.
        /// </summary>
        public IEntry[] SelectRows(IQueryClause tableName)
        {
            TableContext structure = ResolveTable(tableName);

            // When the setting is on but the target is not a CachedTableStore, the SQL path is
            // used anyway.
            bool isDataNativelyStored = ConfigurationLookup.v.j(SettingKey.StoreBulkRowsNatively, false);
            if (isDataNativelyStored && structure.Connection is CachedTableStore)
            {
                connection.LogErrorText("Query data from BulkRows table:" + tableName.S(), 3);
                CachedTableStore p = (CachedTableStore)structure.Connection;
                IEntry[] rows = p.LoadRows(structure.Target);
                return rows;
            }
            else
            {
                IResultSet st = QueryAllRows(tableName);
                try
                {
                    Off<IEntry> v = new Off<IEntry>();
                    ColumnDefinition[] schema = st.GetColumns();
                    while (st.IsClosed())
                    {
                        // Each database row gets its own fresh entry from
                        // ConfigurationFactory.CreateSession.
                        IEntry row = ConfigurationFactory.CreateSession();
                        for (int i = 0; i < schema.Length; i++)
                        {
                            ColumnDefinition col = schema[i];
                            string name = col.H();
                            try
                            {
                                // Every column is read with GetValueRange(i, 16) and cast to
                                // string, whatever the column's declared type.
                                string value = (string)st.GetValueRange(i, 16);
                                if (null == value)
                                {
                                    // A null value is recorded through sY under "null:" plus the
                                    // column name with an empty value. A non-null value goes
                                    // through sh under the plain name. This keeps a database NULL
                                    // distinct from an empty string.
                                    row.sY("null:" + name, "");
                                }
                                else
                                {
                                    row.sh(name, value);
                                }
                            }
                            catch (DataRejectException)
                            {
                                // Ignore.
                            }
                        }
                        v.Add(row);
                    }
                    IEntry[] result = v.p();
                    return result;
                }
                finally
                {
                    // The result set is closed whether reading finished or threw. This is why the
                    // caller of SelectRows never sees an open set.
                    if (st != null)
                    {
                        st.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Works only when the resolved target implements IReaderFactory. The given NodeList is
        /// passed to the table's AddCommandEntry, the same call InsertNative uses for each inserted
        /// row. A missing table and an unsupported target both raise ConnectionException.
        /// </summary>
        public void AlterTable(IQueryClause tableName, NodeList entry)
        {
            TableContext structure = ResolveTable(tableName);
            if (structure.Connection is IReaderFactory)
            {
                IReaderFactory driver = (IReaderFactory)structure.Connection;
                SymbolTable table = driver.CreateReader(structure.Target);
                if (table == null)
                {
                    throw new ConnectionException("", ErrorFactory.y("The table [{0}] does not exist.", new object[] { tableName.a() }));
                }
                table.AddCommandEntry(entry);
            }
            else
            {
                throw new ConnectionException("", ErrorFactory.y("Feature is not supported.", new object[0]));
            }
        }

        public void InsertRowByName(String tableName, IEntry row)
        {
            this.InsertRows(new IQueryClause(tableName), row);
        }

        /// <summary>
        /// A CachedTableStore target takes the row through InsertNative. Any other target gets one
        /// parameterised INSERT built from the table's live column list. Every table column
        /// therefore receives a parameter, and its value is looked up in the entry by that column's
        /// name.
        /// </summary>
        public void InsertRows(IQueryClause framework, IEntry update)
        {
            connection.LogErrorText("Insert data to BulkRows table:" + framework.S(), 3);
            TableContext structure = ResolveTable(framework);

            if (structure.Connection is CachedTableStore)
            {
                InsertNative(structure, update);
            }
            else
            {
                ColumnDefinition[] schema;
                try
                {
                    // Any failure while describing the table is wrapped in ConnectionException,
                    // with the original kept as the inner exception.
                    schema = structure.Connection.GetColumnList(structure.Target.t(), structure.Target.L(), structure.Target.a());
                }
                catch (Exception ex)
                {
                    throw new ConnectionException("", CryptoException.e(ex), ex);
                }

                // A null or empty column list raises an error naming the table, rather than
                // running an INSERT with no columns.
                if (schema != null && schema.Length > 0)
                {
                    TextBuilder columnList = new TextBuilder();
                    TextBuilder columnValue = new TextBuilder();

                    ParameterList parameters = new ParameterList();
                    for (int i = 0; i < schema.Length; i++)
                    {
                        ColumnDefinition column = schema[i];
                        // Separators are written to both builders at the same moment, so the
                        // column list and the placeholder list always stay in step.
                        if (columnList.p() > 0)
                        {
                            columnList.Ys(", ");
                            columnValue.Ys(", ");
                        }

                        String columnName = column.H();
                        // Example: a column named a]b becomes [a]]b], because EscapeName doubles
                        // the closing bracket.
                        columnList.Ys("[" + EscapeName(columnName) + "]");

                        // The placeholder name is taken from parameters.H() before this column's
                        // parameter is added. The same name is used for the "@" placeholder and
                        // for the QueryParameter2, which ties each placeholder to its value.
                        String paramName = String.Concat(parameters.H());
                        columnValue.Ys("@" + paramName);
                        int type = column.G();

                        // The entry's value for the column goes through ConvertValue with the
                        // column's type code. For a column of type 3 this binds a bool instead of
                        // the raw string.
                        Object arg2Value = ConvertValue(update.hA(columnName), type, 0);

                        parameters.Add(new QueryParameter2(paramName, column.G(), arg2Value));
                    }

                    // Example: for columns Id and Name this produces "INSERT INTO <quoted table>
                    // ([Id], [Name]) VALUES (@p, @q)", where p and q are the names taken from
                    // parameters.H().
                    String sql = "INSERT INTO " + QuoteTableName(structure) + " (" + columnList.ToString() + ") VALUES (" + columnValue.ToString() + ")";
                    ColumnCheck cStatement = ColumnCheck.n(sql);
                    try
                    {
                        // Before execution, the statement and parameters are passed to
                        // ConnectionHelper.W together with the BulkInsertParameterMode setting,
                        // which defaults to ColumnSchema.P.
                        ConnectionHelper.W(cStatement, parameters, ConfigurationLookup.v.o(SettingKey.BulkInsertParameterMode, ColumnSchema.P));
                        // Only the side effect matters here, so the returned set is closed right
                        // away.
                        IResultSet cbpRS = structure.Connection.CreateCommandWith(new DbCommandRequest(cStatement, 1), parameters, -100);
                        cbpRS.Close();
                    }
                    catch (Exception ex)
                    {
                        // The error text is logged through the connection, then the exception is
                        // rethrown to the caller.
                        connection.LogErrorText(CryptoException.e(ex), 3);
                        throw ex;
                    }
                }
                else
                {
                    throw ErrorFactory.q("", "Unable to retrieve columns for table [{0}].", new object[] { structure.Target.S() });
                }
            }
        }

        /// <summary>
        /// For a CachedTableStore, the table's entries are cleared if the table exists; a missing
        /// table is silently ignored. Other targets run DELETE FROM. A failure there is only
        /// logged, so ClearRows returns normally either way.
        /// </summary>
        public void ClearRows(IQueryClause tableName)
        {
            connection.LogErrorText("Clear data from BulkRows table:" + tableName.S(), 3);
            TableContext structure = ResolveTable(tableName);

            if (structure.Connection is CachedTableStore)
            {
                CachedTableStore nativeTarget = (CachedTableStore)structure.Connection;
                SymbolTable table = nativeTarget.CreateReader(structure.Target);
                if (table != null)
                {
                    table.ClearEntries();
                }
            }
            else
            {
                String sql = "DELETE FROM " + QuoteTableName(structure);
                IResultSet cbpRS = null;
                try
                {
                    cbpRS = structure.Connection.CreateCommandWith(new DbCommandRequest(ColumnCheck.n(sql), 1), null, 0);
                    cbpRS.Close();
                }
                catch (Exception ex)
                {
                    connection.LogErrorText(CryptoException.e(ex), 3);
                }
            }
        }

        public void CreateTableByName(string tableName, ColumnDefinition[] schema)
        {
            CreateTable(new IQueryClause(tableName), schema);
        }

        /// <summary>
        /// Does nothing when TableOperations.y returns true for the target. Otherwise it builds a
        /// ConnectionOption that describes the table, renders it to SQL with
        /// ErrorFormatter2.B().Qv, and runs that SQL. Errors are logged and rethrown.
        /// </summary>
        public void CreateTable(IQueryClause framework, ColumnDefinition[] schema)
        {
            connection.LogErrorText("Create BulkRows table:" + framework.S(), 3);
            TableContext structure = ResolveTable(framework);

            if (!TableOperations.y(structure.Connection, structure.Target))
            {
                ConnectionOption table = new ConnectionOption((IConnectionHelper)null);
                table.vw(structure.Target);

                // The global:: prefix selects the namespace-level ColumnDefinition type. Without
                // it, the name would bind to QueryEngine's own ColumnDefinition, which the schema
                // parameter uses.
                IReferenceList<global::ColumnDefinition> columns = new IReferenceList<global::ColumnDefinition>();
                for (int i = 0; i < schema.Length; i++)
                {
                    ColumnDefinition column = schema[i];
                    global::ColumnDefinition col = new global::ColumnDefinition();
                    col.N = column.H();
                    col.H = TableNameHelper.H(column.G());
                    // The numeric members y() and W() of the source column are stored as strings
                    // through String.Concat.
                    col.r = (String.Concat(column.y()));
                    col.U = (String.Concat(column.W()));
                    columns.Add(col);
                }
                
                table.p(columns);

                String sql = ErrorFormatter2.B().Qv(table);
                ColumnCheck cStatement = ColumnCheck.n(sql);

                try
                {
                    IResultSet cbpRS = structure.Connection.CreateCommandWith(new DbCommandRequest(cStatement, 1), null, 0);
                    cbpRS.Close();
                }
                catch (Exception ex)
                {
                    connection.LogErrorText(CryptoException.e(ex), 3);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Creates the table named by ResultsTableName, using the cached column list: the fixed
        /// four plus whatever extras GetResultColumns added.
        /// </summary>
        public void CreateResultsTable()
        {
            connection.LogErrorText("Create BulkRows Results table.", 3);
            Off<ColumnDefinition> v = GetResultColumns();
            this.CreateTable(ResultsTableName, v.a(typeof(ColumnDefinition)));
        }

        /// <summary>
        /// Returns a new array with the fixed four result columns first, followed by the caller's
        /// columns in order. Nothing is cached, and neither the converter nor the configuration is
        /// consulted. Example: passing two columns gives six, with the caller's at positions 4 and
        /// 5. A null schema gives just the four.
        /// </summary>
        public ColumnDefinition[] AppendResultColumns(ColumnDefinition[] schema)
        {
            Off<ColumnDefinition> build = new Off<ColumnDefinition>();
            build.Add(new ColumnDefinition(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
            build.Add(new ColumnDefinition(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
            build.Add(new ColumnDefinition(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
            build.Add(new ColumnDefinition(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));

            if (schema != null)
            {
                for (int i = 0; i < schema.Length; i++)
                    build.Add(schema[i]);
            }
            ColumnDefinition[] result = build.a(typeof(ColumnDefinition));
            return result;
        }
        
        public void CreateResultsTableWith(ColumnDefinition[] schema)
        {
            // The literal name goes through ResolveTable like any other, so it has no '#' suffix
            // and lands on the default cache store.
            this.CreateTableByName("LastResultInfo", this.AppendResultColumns(schema));
        }

        public bool TableExistsByName(string tableName)
        {
            bool cv = this.TableExists(new IQueryClause(tableName));
            return cv;
        }

        /// <summary>
        /// Existence is judged by asking the target for the table's column list. An exception, a
        /// null list and an empty list all count as absent, so a table that reports no columns is
        /// treated as missing.
        /// </summary>
        public bool TableExists(IQueryClause tableName)
        {
            TableContext structure = ResolveTable(tableName);

            ColumnDefinition[] schema;
            try
            {
                schema = structure.Connection.GetColumnList(structure.Target.t(), structure.Target.L(), structure.Target.a());
            }
            catch (Exception)
            {
                return false;
            }
            if (schema == null || (schema.Length <= 0))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// For a CachedTableStore, the table's reader is fetched and, when non-null, passed to
        /// ContainsTable. Other targets run DROP TABLE, and any failure is logged and rethrown.
        /// </summary>
        public void DropTable(IQueryClause tableName)
        {
            connection.LogErrorText("Drop BulkRows table:" + tableName.S(), 3);
            TableContext structure = ResolveTable(tableName);

            if (structure.Connection is CachedTableStore)
            {
                CachedTableStore driver = (CachedTableStore)structure.Connection;
                SymbolTable table = driver.CreateReader(structure.Target);
                if (null != table)
                {
                        driver.ContainsTable(table);
                }
            }
            else
            {
                String sql = "DROP TABLE " + QuoteTableName(structure);
                IResultSet cbpRS = null;
                try
                {
                    cbpRS = structure.Connection.CreateCommandWith(new DbCommandRequest(ColumnCheck.n(sql), 1), null, 0);
                    cbpRS.Close();
                }
                catch (Exception ex)
                {
                    connection.LogErrorText(CryptoException.e(ex), 3);
                    throw ex;
                }
                finally
                {
                    if (cbpRS != null)
                    {
                        cbpRS.Close();
                    }
                }
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The instance keeps no per-request state, and ResultColumns survives a call to Reset.
        /// </summary>
        public void Reset()
        {
            // no-op
        }

        /// <summary>
        /// Decode the table name parameter to define which table instance the request is being routed to.
        /// </summary>
        private TableContext ResolveTable(IQueryClause framework)
        {
            // Whatever follows the last '#' in the string from a() is treated as a routing suffix
            // and removed from the name. Example: "Orders#CACHE" becomes "Orders" on a new
            // transaction from BeginTransactionWith(false). "Orders#X" and plain "Orders" both
            // resolve to "Orders" on the store from GetCacheSettings().GetCacheStore().
            String framework_str = framework.a();
            // Because LastIndexOf is used, earlier '#' characters stay in the name: "a#b#CACHE"
            // resolves to "a#b".
            int locator = framework_str.LastIndexOf("#");
            ITransaction driver = null;
            if (locator > -1)
            {
                String identifier = (framework_str.Substring((int)((locator + 1))));
                framework_str = (framework_str.Substring((int)(0), (int)(locator)));
                if (StringHelper.mW(identifier, "CACHE"))
                {
                    driver = connection.BeginTransactionWith(false);
                }
            }

            if (driver == null)
            {
                driver = connection.GetCacheSettings().GetCacheStore();
            }

            // The new clause keeps t() and L() from the original and passes the stripped name as
            // both of its last two arguments.
            IQueryClause effective = new IQueryClause(framework.t(), framework.L(), framework_str, framework_str);

            String locator2 = effective.S();
            return new BulkRowsTable.TableContext(driver, effective, locator2);
        }

        /// <summary>
        /// Inserts a row into a natively stored table. Throws an error if the table does not exist.
        /// </summary>
        private void InsertNative(BulkRowsTable.TableContext structure, IEntry row)
        {
            // Every key of the row is registered as a column with TryAddWord before the NodeList
            // is sized. The list therefore uses the LookupCount that already includes any new
            // names, and a row with unseen keys widens the table.
            IReaderFactory driver = (IReaderFactory)structure.Connection;
            SymbolTable table = driver.CreateReader(structure.Target);
            if (null == table)
            {
                throw new ConnectionException("", ErrorFactory.y("The table [{0}] does not exist.", new object[] { structure.Target.a() }));
            }

            if (row.hE())
            {
                // When hE() is true, keys come from the hm() Hashtable, and each value is read
                // with hA using the int stored under that key. Otherwise keys come from hO() and
                // values are read with hA by name.
                System.Collections.Hashtable pairs = row.hm();
                foreach (Object name in pairs.Keys)
                {
                    // Registration has to finish before the NodeList is created. Otherwise IndexOf
                    // could return a slot beyond the list's size.
                    table.TryAddWord((string)name);
                }
                NodeList p = new NodeList(table.LookupCount());
                p.S(table.LookupCount());
                foreach (Object name in pairs.Keys)
                {
                    String col = (String)name;
                    // The slot comes from the table's column order, not the row's key order, so
                    // each value lands in its own column. Columns the row lacks keep whatever the
                    // new NodeList holds.
                    int cIndex = table.IndexOf(col);
                    String value = row.hA((int)(pairs[name]));
                    p.F(cIndex, value);
                }
                table.AddCommandEntry(p);
            }
            else
            {
                string[] keys = row.hO();
                for (int i = 0; i < keys.Length; i++)
                {
                    table.TryAddWord(keys[i]);
                }
                NodeList p = new NodeList(table.LookupCount());
                p.S(table.LookupCount());
                for (int i = 0; i < keys.Length; i++)
                {
                    int cIndex = table.IndexOf(keys[i]);
                    String value = row.hA(keys[i]);
                    p.F(cIndex, value);
                }
                table.AddCommandEntry(p);
            }
        }

        /// <summary>
        /// Quote the table name with brackets.
        /// </summary>
        private static String QuoteTableName(BulkRowsTable.TableContext structure)
        {
            // Uses '[' and ']' as delimiters, matching the bracket quoting used for column names
            // in InsertRows.
            return structure.Target.F('[', ']');
        }

        private static string EscapeName(string name)
        {
            // Example: "a]b" becomes "a]]b", so the name is still closed correctly inside
            // brackets. A null name is returned as null.
            return name == null ? name : name.Replace("]", "]]");
        }

        /// <summary>
        /// Only type 3 is converted. "1" (an exact match), or a value TextUtil.e matches against
        /// "y", "yes", "true" or "T", gives true; anything else gives false. Every other type code,
        /// 16 included, returns the string unchanged.
        /// </summary>
        private object ConvertValue(string value, int type, int scale)
        {
            switch (type)
            {
                case 3:
                    if (value.Equals("1") || TextUtil.e(value, "y")
                        || TextUtil.e(value, "yes")
                        || TextUtil.e(value, "true")
                        || TextUtil.e(value, "T")
                    )
                        return true;
                    else
                        return false;

                case 16:
                    return value;
                default:
                    return value;
            }
        }
        #endregion
    }
}

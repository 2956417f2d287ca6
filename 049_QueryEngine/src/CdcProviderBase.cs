/*
 * Looks up SQL Server change data capture details for a table, caches them, and turns a read
 * request into a change-table query. GetCdcInfo runs sys.sp_cdc_help_change_data_capture once per
 * quoted table key and keeps the resulting ProviderOptions in cdcInfoCache. GetStartPosition,
 * GetEndPosition, CompareReplicationStatus and ReadChanges all read through that cache.
 * ReadChanges adds the captured columns from GetCapturedColumns and takes an optional start
 * position from the query's WHERE clause. It then asks the subclass's BuildChangeQuery for SQL,
 * runs it, and drops the cache entry. The ProviderOptions fields are reused: table name holds the
 * capture instance, database name the start position, and schema name the end position.
 */
using System;
using System.Text.RegularExpressions;

namespace QueryEngine
{
    internal abstract class CdcProviderBase : ICdcSource
    {
        /// <summary>
        /// Keyed by the quoted text from BuildTableName, so the same table named with and without a
        /// catalog gets two entries. Only tables whose help procedure returned a row are stored.
        /// </summary>
        private HeaderCollection cdcInfoCache = new HeaderCollection();
        protected internal RealDbConnectionBase database;

        // Class Constructor
        public CdcProviderBase(RealDbConnectionBase command) {
            database = command;
        }
        // get Latest POS
        public ProviderOptions GetCdcInfo(string catalog, string owner, string table) 
        {
            DbConnection2 reader = null;
            ConnectionHandle handle = null;
            ProviderOptions scnRange = new ProviderOptions(); // return value
            // The key is built from the names as passed, before GetTables resolves them. Later
            // lookups and removals must therefore use the same caller-side names.
            string key = BuildTableName(catalog, owner, table);
            try {
                // A cached entry skips every query below. Only RemoveCachedInfo, reached through
                // ReadChanges or InvalidateCache, makes the next call query again.
                if (!cdcInfoCache.ContainsKey(key))
                {
                    // Convert into db/schema identifier
                    CacheKey[] tables = database.GetTables(catalog, owner, table, new string[] { "table" });
                    // Only a single match renames the parameters; zero or several matches leave
                    // owner and table as the caller gave them.
                    if (tables != null && tables.Length == 1)
                    {
                        owner = tables[0].GetTable();
                        table = tables[0].GetColumn();
                    }

                    // The procedure name is wrapped in a literal node and printed, then run with
                    // session value 4. GetCapturedColumns and IsCdcEnabled follow the same
                    // pattern.
                    LiteralNode literal = new LiteralNode(null);
                    literal.SetText("sys.sp_cdc_help_change_data_capture");
                    DataValueCollection vector = new DataValueCollection();
                    vector.Add(new DataValue("@source_schema", owner));
                    vector.Add(new DataValue("@source_name", table));

                    FormulaPrinter printer = FormulaPrinter.Create();
                    printer.SetRoot(literal);

                    handle = database.CreateQueryExecutor(new SessionContext(SqlText.Parse(printer.ToSql()), 4));
                    reader = database.ExecuteQuery(handle, vector, 0);
                    // Columns are found by name. A missing one gives a negative index, which each
                    // read below checks, so that option is simply left unset.
                    ColumnCollection2 columns = new ColumnCollection2(reader.GetColumns());
                    int startLsnIndex = columns.IndexOfColumn("start_lsn", null);
                    int endLsnIndex = columns.IndexOfColumn("end_lsn", null);
                    int captureInstanceIndex = columns.IndexOfColumn("capture_instance", null);
                    int indexColumnListIndex = columns.IndexOfColumn("index_column_list", null);

                    // Only the first row is read. If it exists, the table is marked enabled and
                    // cached; if there is none, nothing is stored and the check after the try
                    // throws.
                    if (reader.Read())
                    {
                        scnRange.SetEnabled(true);
                        if (captureInstanceIndex >= 0 && reader.GetField(captureInstanceIndex) != null)
                        {
                            scnRange.SetTableName((string)reader.GetField(captureInstanceIndex));
                        }
                        // LSN bytes become 0x followed by uppercase hex, the form that ReadChanges
                        // accepts and CompareReplicationStatus requires.
                        if (startLsnIndex >= 0 && reader.GetField(startLsnIndex) != null)
                        {
                            scnRange.SetDatabaseName("0x" + StringUtil.ToHex((byte[])reader.GetField(startLsnIndex)).ToUpper());
                        }
                        if (endLsnIndex >= 0 && reader.GetField(endLsnIndex) != null)
                        {
                            scnRange.SetSchemaName("0x" + StringUtil.ToHex((byte[])reader.GetField(endLsnIndex)).ToUpper());
                        }
                        else
                        {
                            // Without end_lsn, the end becomes the newest start LSN in the change
                            // table, or the start position when that table is empty. This relies
                            // on the capture instance name having been set above.
                            scnRange.SetSchemaName(QueryEndPosition(scnRange.GetTableName(), scnRange.GetDatabaseName()));
                        }
                        if (indexColumnListIndex >= 0 && reader.GetField(indexColumnListIndex) != null)
                        {
                            // The comma-separated index_column_list is split into names, which
                            // ReadChanges passes as BuildChangeQuery's last list argument.
                            scnRange.SetColumnNames(StringUtil.Split((string)reader.GetField(indexColumnListIndex), ","));
                        }

                        cdcInfoCache.Put(key, scnRange);
                    }
                }
            } catch (Exception exception) {
                // Any failure here, including one from QueryEndPosition, is rethrown as a
                // SinkException with the original as its inner exception.
                throw new SinkException("SQLServerCDC", "Get CDC info failed", exception);
            } finally {
                if (reader != null) reader.Close();
                if (handle != null) handle.Release();
             }

            // No cached entry means the help procedure returned no row: capture is not enabled.
            if (!cdcInfoCache.ContainsKey(key))
            {
                throw new SinkException("SQLServerCDC", "The CDC feature is disabled");
            }
            return (ProviderOptions)cdcInfoCache.Get(key);
        }
        // get Data Records
        public virtual DbConnection2 ReadChanges(ConnectionHandle conn, DataValueCollection args)
        {
            DbConnection2 reader = null;

            // If any link from the handle down to the query is missing, nothing is built or run
            // and null is returned.
            if (conn != null && conn.GetRequest() != null && conn.GetRequest().GetSession() != null && conn.GetRequest().GetSession().GetQuery() != null) {
                QueryField table = conn.GetRequest().GetSession().GetQuery().GetMainTable();
                // The main table's schema, table and column names are passed as catalog, owner and
                // table. The cache removal at the end uses the same three values, so it hits the
                // same key.
                ProviderOptions scnRange = GetCdcInfo(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
                if (scnRange != null && scnRange.GetEnabled()) 
                {
                    TypedList<string> pk_columns = GetCapturedColumns(scnRange.GetTableName());
                    // Index columns stay null when the procedure reported none.
                    // ChangeTableCdcProvider then returns every change instead of the latest
                    // change per key.
                    TypedList<string> ordinal_fields = ((scnRange.GetColumnNames() == null) ? null : StringUtil.ToList(scnRange.GetColumnNames()));

                    Expression whereClause = conn.GetRequest().GetSession().GetQuery().GetWhere();
                    if (whereClause != null) {
                        // The value bound to the WHERE clause's position comparison replaces the
                        // start position. An empty value passes the check and leaves no lower
                        // bound; 0x1F passes, while 1F is rejected for lacking the prefix.
                        DataValue pos = ColumnBinder.FindValue(args, (ColumnRef)ColumnBinder.FindComparand(whereClause, "position", false));
                        string position = pos.ToText();
                        if (!string.IsNullOrEmpty(position) && !Regex.IsMatch(position, "^0x[0-9A-Fa-f]+$"))
                        {
                            throw new SinkException("SQLServerCDC", "Invalid position value");
                        }
                        scnRange.SetDatabaseName(position);
                    }

                    string sql = BuildChangeQuery(scnRange, pk_columns, ordinal_fields);
                    // The generated SQL is parsed and reprinted, and the new session replaces the
                    // caller's request on the same handle before it runs.
                    conn.SetRequest(new SessionContext(SqlText.Parse(NormalizeSql(sql)), 1));
                }
                else {
                    throw new SinkException("SQLServerCDC", "The CDC feature is disabled");
                }

                // execute
                reader = database.ExecuteQuery(conn, null, 0);

                // Dropping the entry after each read makes the next read query start and end
                // positions again, rather than reusing this table's cached ones.
                RemoveCachedInfo(BuildTableName(table.GetSchemaName(), table.GetTableName(), table.GetColumnName()));
            }

            return reader;
        }
        /// <summary>
        /// Receives the options (capture instance, start, end), the captured column names and the
        /// index column list, and returns the change-row SQL text.
        /// </summary>
        protected internal abstract string BuildChangeQuery(ProviderOptions config, TypedList<string> src_columns, TypedList<string> pk_columns);

        public void ObserveValues(object userdata, object param)
        {
        }
        public string GetStartPosition(string catalog, string owner, string table)
        {
            string result = GetCdcInfo(catalog, owner, table).GetDatabaseName();
            return result;
        }
        public string GetEndPosition(string catalog, string owner, string table)
        {
            string result = GetCdcInfo(catalog, owner, table).GetSchemaName();
            return result;
        }
        public string GetPositionColumnName(string catalog, string owner, string table)
        {
            // This is the alias the change query gives the start LSN, and the column ReadChanges
            // looks up in the WHERE clause.
            string result = "position";
            return result;
        }
        public void InvalidateCache(string catalog, string owner, string table, object seq)
        {
            RemoveCachedInfo(BuildTableName(catalog, owner, table));
        }
        public bool SupportsPartialUpdate()
        {
            bool result = false;
            return result;
        }
        public bool SupportsSnapshot()
        {
            bool result = false;
            return result;
        }
        public bool SupportsIncremental()
        {
            bool result = true;
            return result;
        }
        public int CompareReplicationStatus(string catalog, string owner, string table, object value)
        {
            // A null value returns the same result as a value below the start position.
            if (value == null) return RealDbConnectionBase.SecondaryIsolation;
            string requestLSN = GetStartPosition(catalog, owner, table); // Lower bound
            string minLSN = GetEndPosition(catalog, owner, table); // Higher bound

            string targetLSN = (string)value;
            // check range
            if (targetLSN.StartsWith("0x") && requestLSN.StartsWith("0x") && minLSN.StartsWith("0x"))
            {
                int num1 = requestLSN.CompareTo(targetLSN);
                if (num1 > 0)
                {
                    return RealDbConnectionBase.SecondaryIsolation;
                }

                // check min/max_lsn
                int num2 = targetLSN.CompareTo(minLSN);
                if (num2 < 0)
                {
                    return RealDbConnectionBase.DefaultIsolation;
                }
                return RealDbConnectionBase.TertiaryIsolation;
            }
            else
            {
                throw new SinkException("ReplicationCore", "Unsupported status value");
            }
        }
        public void Flush()
        {
        }
        // get captured columns
        public TypedList<string> GetCapturedColumns(string capture_instance)
        {
            DbConnection2 eventobj = null;
            ConnectionHandle conn = null;
            // Runs sys.sp_cdc_get_captured_columns for the capture instance and collects each
            // non-null column_name in row order; no rows yields an empty list. Errors are not
            // wrapped here, but the reader and handle are still released.
            TypedList<string> vector = new TypedList<string>();
            try {
                // bind variable
                LiteralNode literal = new LiteralNode(null);
                literal.SetText("sys.sp_cdc_get_captured_columns");
                DataValueCollection vector2 = new DataValueCollection();
                vector2.Add(new DataValue("@capture_instance", capture_instance));

                FormulaPrinter printer = FormulaPrinter.Create();
                printer.SetRoot(literal);

                conn = database.CreateQueryExecutor(new SessionContext(SqlText.Parse(printer.ToSql()), 4));
                eventobj = database.ExecuteQuery(conn, vector2, 0);
                ColumnCollection2 columns = new ColumnCollection2(eventobj.GetColumns());
                int columnNameIndex = columns.IndexOfColumn("column_name", null);
                while (eventobj.Read()) {
                    if (columnNameIndex >= 0 && eventobj.GetField(columnNameIndex) != null)
                    {
                        vector.Add((string)eventobj.GetField(columnNameIndex));
                    }
                }
            }
            finally {
                if (eventobj != null) eventobj.Close();
                if (conn != null) conn.Release();
            }

            return vector; // return value
        }

        // remove cached info 
        private void RemoveCachedInfo(string key)
        {
            if (cdcInfoCache.ContainsKey(key))
            {
                cdcInfoCache.Remove(key);
            }
        }
        protected internal string BuildTableName(string catalog, string owner, string table)
        {
            // Example: (null, cdc, dbo_T_CT) gives the quoted cdc, a dot, then the quoted
            // dbo_T_CT. Empty catalog or owner parts are skipped, but the table part is always
            // quoted and appended.
            TextBuilder st_b = new TextBuilder();
            if (!StringUtil.IsNullOrEmpty(catalog))
            {
                st_b.Append(database.QuoteIdentifier(catalog)).Append(".");
            }
            if (!StringUtil.IsNullOrEmpty(owner))
            {
                st_b.Append(database.QuoteIdentifier(owner)).Append(".");
            }
            st_b.Append(database.QuoteIdentifier(table));

            string result = st_b.ToString();
            return result;
        }
        private string QueryEndPosition(string table_name, string baseline)
        {
            ConnectionHandle conn = null;
            DbConnection2 eventobj = null;
            string ContVersion = null;
            // The change table is the capture instance name plus _CT in the cdc schema, built the
            // same way ChangeTableCdcProvider builds it.
            string CT_table = BuildTableName(null, "cdc", table_name + "_CT");

            try {
                string sql = "SELECT max(__$start_lsn) FROM " + CT_table;

                conn = database.CreateQueryExecutor(new SessionContext(SqlText.Parse(sql), 1));
                eventobj = database.ExecuteQuery(conn, new DataValueCollection(), 0);
                // An empty change table gives a NULL maximum, so the baseline start position is
                // returned. If no row comes back at all, the result stays null.
                if (eventobj.Read()) {
                    if (eventobj.GetField(0) != null)
                    {
                        ContVersion = "0x" + StringUtil.ToHex((byte[])eventobj.GetField(0)).ToUpper();
                    } else {
                        ContVersion = baseline;
                    }
                }
            } catch (Exception exception) {
                throw new SinkException("SqlServerCDC", "Failed to get the end position", exception);
            } finally {
                if (eventobj != null) eventobj.Close();
                if (conn != null) conn.Release();
            }
            return ContVersion;
        }
        private string NormalizeSql(string ss)
        {
            FormulaPrinter printer = FormulaPrinter.Create();
            string result = printer.Print(SqlText.Parse(ss).GetRoot());
            return result;
        }
    }
}

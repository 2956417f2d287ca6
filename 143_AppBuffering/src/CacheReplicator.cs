/*
 * Keeps a local cache table in step with a source table by running CACHE statements through a
 * query executor, one window of change-tracking values at a time. The constructor reads the
 * SelectQuery and application settings to fix the source and cache table names, the tracking
 * column, the selected column list and the flags for schema change and deleted rows. Replicate
 * drives a run: it makes sure the EVDEFEN_SYNC_STATUS table exists, picks a starting point from
 * that table, the cache, a configured start date or the source's earliest value, optionally
 * applies deleted rows, then copies rows window by window. After each window, and on failure, it
 * writes a status row through UpdateSyncStatus; GetLastSyncTime also queries that table.
 */
namespace App.Buffering {
    using System.Data;
    using System;

    
    /// <summary>
    /// State is fixed by the constructor from one SelectQuery and is not reset between calls;
    /// keyColumns is filled during Replicate.
    /// </summary>
    class CacheReplicator {
        protected internal ISchemaSource host;
        protected internal DataConnection connection;
    	/// <summary>
    	/// Change-tracking column, not a primary key. It is the first name from the
    	/// ReplicationTimeCheckColumn setting that exists in the source schema, or '*' when none
    	/// does. Replicate skips windowed copying while it is '*'.
    	/// </summary>
    	protected internal String keyColumn;
    	/// <summary>
    	/// Table that rows are read from, and the TableName under which UpdateSyncStatus records
    	/// progress.
    	/// </summary>
    	protected internal String sourceTable;
    	protected internal String cacheTable;
    	/// <summary>
    	/// Function name from the ReplicationMinFunction setting, written before keyColumn in
    	/// GetEarliestTimestamp. Replicate calls that method only when this value fails the
    	/// ValueHelper.tq check.
    	/// </summary>
    	protected internal string minFunction;
    	/// <summary>
    	/// Column list placed after SELECT in every CACHE statement: '*' when the query has no i,
    	/// otherwise the text that i.k writes into it.
    	/// </summary>
    	protected internal TextBuilder selectedColumns;
    	protected internal SelectQuery query;
    	/// <summary>
    	/// Read from the ReplicationSupportDeleted setting, default false. Replicate calls
    	/// ApplyDeletedRows only when this is true, skipDeletedFetch is false and the cache table
    	/// already exists.
    	/// </summary>
    	protected internal Boolean replicateDeleted = false;
    	/// <summary>
    	/// When true, ApplyDeletedRows moves its start back with F(-1), but only when the requested
    	/// start is not already older than its limit.
    	/// </summary>
    	protected internal Boolean getDeletedBuffer = true;
    	/// <summary>
    	/// Window size handed to NextWindowEnd, read from the host's ReplicateInterval value with
    	/// 180 as the fallback. Zero or less makes every window open-ended, so the copy loop runs
    	/// once.
    	/// </summary>
    	protected internal int replicateInterval = 0;
    	protected internal Boolean alterSchema = false;
    	protected internal Boolean noTimestamp = false;
    	protected internal Boolean noPrimaryKey = false;
    	protected internal Boolean skipDeletedFetch = false;
        /// <summary>
        /// Exact source table names from the comma-separated ReplicationSkipGetDeleted setting;
        /// ApplyDeletedRows returns 0 for any sourceTable listed here.
        /// </summary>
        internal ItemCollection<String> skipDeletedTables = new ItemCollection<String>();
        /// <summary>
        /// Names flagged isKey in the source schema, collected in Replicate and then required in
        /// selectedColumns by CheckKeyColumnsSelected.
        /// </summary>
        internal ItemCollection<String> keyColumns = new ItemCollection<String>();
        
        
        internal CacheReplicator(ISchemaSource source, SelectQuery selectQuery){
    		this.host = source;
    		this.query = selectQuery;
                
            //Conn
            this.connection = host.dM();
            connection.bdt = host;
            
            // With an i on the query, the source name comes from i.I.O. Without one, the same l
            // that names the cache is used, so source and cache names are equal.
            this.sourceTable = (selectQuery.SO().i == null ? selectQuery.SO().l : selectQuery.SO().i.I.O);
    		this.cacheTable = selectQuery.SO().l;
            // The setting may hold several candidate columns separated by commas, which
            // FindKeyColumn tries in order.
            String[] timeColumns = SplitColumns(AppSettings.ciz.SO("ReplicationTimeCheckColumn"));
    		// FindKeyColumn runs before the null check below; with null candidates it returns '*'
    		// without reading the schema.
    		this.keyColumn = FindKeyColumn(host.IR(sourceTable), timeColumns);
    		this.getDeletedBuffer = AppSettings.ciz.iZ("ReplicationGetDeletedBuffer", true);
            // No configured time columns means this source cannot be replicated, so construction
            // fails here.
            if (timeColumns == null) {
                throw ErrorFactory.k("ReplicationException", "Replication is not currently supported for this data source.");
            }

            //Caps
            if (query.SO().bcb){
    			this.alterSchema = true;
    		}
            
    		if (query.SO().J){
    			this.noTimestamp = true;
    		}
            
    		if (query.SO().n){
    			this.noPrimaryKey = true;
    		}
			if (query.SO().a){
    			this.skipDeletedFetch = true;
    		}

            //Skip Get Deleted
            this.replicateDeleted = AppSettings.ciz.iZ("ReplicationSupportDeleted", false);

            // The skip list is read only when deleted rows will be fetched; otherwise
            // skipDeletedTables stays empty. For example, the setting "A,B" adds the entries A and
            // B.
            if (this.replicateDeleted && !skipDeletedFetch) {
                String[] tables;
                String setting = AppSettings.ciz.SO("ReplicationSkipGetDeleted");
                if (!ValueHelper.tq(setting)) {
                    tables = ValueHelper.VC(setting, ',');
                    foreach (String table in tables) {
                        skipDeletedTables.Add(table);
                    }
                }                
            }

    		this.minFunction = AppSettings.ciz.Gi("ReplicationMinFunction", null);

            this.replicateInterval = ValueHelper.h(host.y("ReplicateInterval"), 180);

            //Columns
    		this.selectedColumns = new TextBuilder();
            if (selectQuery.SO().i == null) {
                this.selectedColumns.ui("*");
            } else {
                selectQuery.SO().i.k(selectedColumns, ColumnFormat.bbm);
            }
        }
        /// <summary>
        /// Runs one statement through a new QueryExecutor2 bound to host with a fresh
        /// ExecutionState. Every CACHE and MIN statement in this class goes through here with null
        /// parameters, while the count and status queries use connection directly.
        /// </summary>
        QueryResult Execute(ItemCollection<QueryParameter> parameters, SelectQuery statement){
            QueryExecutor2 executor = new QueryExecutor2();
    		executor.S = new ExecutionState();
    		executor.axy = host;
    		executor.S.s(host);
    		executor.X(parameters);
    		executor.axz = 1;
    		executor.aya = 0;
    		QueryResult result = executor.C(statement);
    		return result;
        }

        /// <summary>
        /// Replicate uses this answer to decide whether to alter the schema, look up the last sync
        /// point and fetch deleted rows.
        /// </summary>
        public Boolean CacheTableExists() {
            Boolean exists = this.connection.C(cacheTable);
            return exists;
        }
    	/// <summary>
    	/// Counts keyColumn values in the cache table; with keyColumn '*' this becomes COUNT(*),
    	/// which counts every row. On any failure the error text is logged and the method returns
    	/// 0, or the value already read.
    	/// </summary>
    	public int CountCachedRows(){
            IDataReader reader = null;
    		int count = 0;
            TextBuilder log = new TextBuilder();
            long start = Clock.cm();
    		try {
                this.connection.W();
                SqlDialect dialect = this.connection.L().oB();
                String sql = dialect.Sq(SelectQuery.Gc("SELECT COUNT(" + keyColumn + ") AS Count FROM [" + cacheTable + "]", true));
                log.ui("Executed cache query: " + sql);
                reader = this.connection.k(sql, CommandBehavior.Default, null, 3);
                // COUNT yields a single row. A NULL value leaves count at 0, which makes
                // ApplyDeletedRows skip its work.
                while (reader.Read()) {
                    int ordinal = reader.GetOrdinal("Count");
                    if (!reader.IsDBNull(ordinal)) {
                        object value = reader.GetValue(ordinal);
                        count = Convert.ToInt32(value);
                    }
                }
            } catch (Exception error) {
                log.ui("Error: " + ValueHelper.kq(error));
                this.host.im(log.ToString(), 0);
            } finally {
                // Each cleanup call has its own empty catch, so a failure in one neither skips the
                // other nor escapes the method.
                try {
                    this.connection.o();
                } catch (Exception) {
                }
                if (reader != null){
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }
            }
    		long end = Clock.cm();
            log.ui(" Success: ");
            log.ui("(").ui(end - start).ui(" ms)");
            this.host.im(log.ToString(), 1);
    		return count;
        }
        /// <summary>
        /// Finds where the previous run stopped. It first tries the LastModTime stored in
        /// EVDEFEN_SYNC_STATUS under cacheTable, then the MAX of keyColumn in the cache table
        /// itself. An error in the first query is logged and falls through to the second; an error
        /// in the second is logged and null is returned.
        /// </summary>
        public TimeStamp GetLastSyncTime() {
            IDataReader reader = null;
            TimeStamp lastSync = null;
    		TextBuilder log = new TextBuilder();
            long start = Clock.cm();
    		try {
                this.connection.W();
                SqlDialect dialect = this.connection.L().oB();
                ItemCollection<QueryParameter> parameters = new ItemCollection<QueryParameter>();
                parameters.Add(new QueryParameter("table", this.cacheTable));
                String sql = dialect.Sq(SelectQuery.Gc("SELECT LastModTime AS Max FROM EVDEFEN_SYNC_STATUS WHERE TableName=@table", true));
                log.ui("Executed cache query: " + sql);
                try {
                    reader = this.connection.k(sql, CommandBehavior.Default, parameters, 3);
                    while (reader.Read()) {
                        int ordinal = reader.GetOrdinal("Max");
                        if (!reader.IsDBNull(ordinal)) {
                            Object value = reader.GetValue(ordinal);
                            lastSync = TimeStamp.U(ValueHelper.Gr(value));
                        }
                    }
                } catch (Exception error) {
                    log.ui("Error: " + ValueHelper.kq(error));
                    this.host.im(log.ToString(), 0);
                }
                // Runs when no status row exists, the stored value is NULL, or the first query
                // threw.
                if (lastSync == null) {
                    sql = dialect.Sq(SelectQuery.Gc("SELECT MAX(" + keyColumn + ") AS Max FROM [" + cacheTable + "]", true));
                    log.ui("Executed cache query: " + sql);
                    reader = this.connection.k(sql, CommandBehavior.Default, null, 3);
                    while (reader.Read()) {
                        int ordinal = reader.GetOrdinal("Max");
                        if (!reader.IsDBNull(ordinal)) {
                            Object value = reader.GetValue(ordinal);
                            lastSync = TimeStamp.U(ValueHelper.Gr(value));
                        }
                    }
                }
            } catch (Exception error) {
                log.ui("Error: " + ValueHelper.kq(error));
                this.host.im(log.ToString(), 0);
            }finally {
                try {
                    this.connection.o();
                } catch (Exception) {}
                if (reader != null){
                    try {
                        reader.Close();
                    } catch (Exception) {}
                }
            }
    		long end = Clock.cm();
            log.ui(" Success: ");
            log.ui("(").ui((end - start)).ui(" ms)");
            this.host.im(log.ToString(), 1);
            // Only a found value is adjusted with M(-5). Null is returned as is, so Replicate can
            // try its other starting points.
            if (lastSync != null) {
                lastSync.M(-5);
            }
    		return lastSync;
        }
        /// <summary>
        /// Asks the source for minFunction(keyColumn) through Execute. A value is returned only
        /// when result.OO() is 1 and result.OR(0) is a DateTime. A '*' key, any other type, no rows
        /// or any exception all give null.
        /// </summary>
        public TimeStamp GetEarliestTimestamp() {
            if (StringComparer.a(this.keyColumn, "*")){
                return null;
            }
            else {
                SelectQuery statement = SelectQuery.Sq("SELECT " + this.minFunction + "(" + this.keyColumn + ") AS Min FROM [" + this.sourceTable + "]");
                try {
                    QueryResult result = Execute(null, statement);
                    while (result.Oi()){
                        if (result.OO() == 1 && (result.OR(0).GetType() == typeof(DateTime))) {
                            return new TimeStamp((DateTime) result.OR(0));
                        }
                    }
                }catch (Exception) {
                }
            }
            return null;
        }
        /// <summary>
        /// Runs a CACHE ... GETDELETED statement against the source for rows whose keyColumn is at
        /// or after a start derived from since, and returns the count from a RowCountResult. It
        /// returns 0 early for a skipped table, a null since, or a cache with no counted rows.
        /// </summary>
        public int ApplyDeletedRows(TimeStamp since) {
            if (skipDeletedTables.b() > 0) {
                if (skipDeletedTables.Contains(this.sourceTable)) {
                    return 0;
                }
            }
            if (since == null){
            		return 0;
            }
            else {
                if (CountCachedRows() <= 0) {
                    return 0;
                }
        		TimeStamp from = new TimeStamp(since.kv());
    			// The limit is TimeStamp.b() moved by F(-28). When from.jj(limit) is negative, the
    			// limit replaces from. Only a from that is not older gets the extra
    			// getDeletedBuffer step.
    			TimeStamp limit = TimeStamp.b();
    			limit.F(-28);
                if (from.jj(limit) < 0){
                    from = limit;
                }
                else {
                    if ( this.getDeletedBuffer ){
                        from.F(-1);
                    }
                }
                SelectQuery statement = SelectQuery.Sq("CACHE ["+cacheTable+"] GETDELETED FROM [" + this.sourceTable + "] WHERE " + this.keyColumn + " >= '" + from + "'");
                QueryResult result = null;
                try {
                    result = Execute(null, statement);
                }
                catch (Exception error) {
                    // The error is rethrown unless the host's ReplicateIgnoreDeletedErrors passes
                    // ValueHelper.e with default false. When the error is ignored, result stays
                    // null and the method returns 0 after logging a warning.
                    if (!ValueHelper.e(this.host.y("ReplicateIgnoreDeletedErrors"), false)){
                        throw error;
                    }
                    
                    this.host.im("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", 1);
                }
                int deleted = 0;
                if (result is RowCountResult){
                    deleted = ((RowCountResult) result).OS();
                }
                return deleted;
            }
        }
        /// <summary>
        /// Builds "CACHE [cache] SELECT cols FROM [source]" with an optional WHERE on keyColumn and
        /// returns the RowCountResult count, or -1 for any other result. For example, from A, to B
        /// and inclusive false gives "WHERE col &gt; 'A' AND col &lt;= 'B'". With both bounds null
        /// there is no WHERE, so the whole source is copied.
        /// </summary>
        public int CopyChangedRows(TimeStamp from, TimeStamp to, Boolean inclusive){
    		int copied = -1;
    		String sql = "CACHE [" + cacheTable + "]";
    		sql += " SELECT " + this.selectedColumns;
    		sql += " FROM [" + this.sourceTable + "]";
    		if ((from != null || to != null)) {
    			sql += " WHERE ";
    			if (from != null) {
    				if (inclusive) {
    					sql += this.keyColumn + " >= '" + from + "'";
    				}else {
    					sql += this.keyColumn + " > '" + from + "'";
    				}
    			}
    			if (from != null && to != null) {
    				sql += " AND ";
    			}
    			if (to != null) {
    				sql += this.keyColumn + " <= '" + to + "'";
    			}
    		}
    		SelectQuery statement = SelectQuery.Sq(sql);
            QueryResult result = Execute(null, statement);
            if (result is RowCountResult) {
                copied = ((RowCountResult) result).OS();
            }
    		return copied;
    	}
    	/// <summary>
    	/// Uses the same column list and source as CopyChangedRows, so the cache schema matches
    	/// what will be copied. Replicate calls this only for an existing cache with alterSchema
    	/// set, and before any copy.
    	/// </summary>
    	void AlterCacheSchema()
    	{
    		String sql = "CACHE [" + cacheTable + "]";
    		sql += " ALTER SCHEMA";
    		sql += " SCHEMA ONLY";
    		sql += " SELECT " + this.selectedColumns;
            sql += " FROM [" + this.sourceTable + "]";
    		SelectQuery statement = SelectQuery.Sq(sql);
    		Execute(null, statement);
        }
    	public QueryResult Replicate()
    	{
    		// Serves as LastModTime for an open-ended window, as the time recorded on failure, and
    		// as the start for the elapsed-time log.
    		TimeStamp startTime = TimeStamp.b();
            try {
                this.host.im("Executing query: ["+query.Oq()+"].", 2);

                // Runs first because UpdateSyncStatus writes to this table after every window and
                // in the failure path.
                EnsureSyncStatusTable();

                TimeStamp from = null;
                TimeStamp to = null;
                bool cacheExists = CacheTableExists();

                int deleted = 0;
                Boolean inclusive = false;

                if (cacheExists && alterSchema)
                {
                 AlterCacheSchema();
                }

                ItemCollection<SchemaRow> columns = this.host.IR(sourceTable);
                using (NodeEnumerator<SchemaRow> enumerator = columns.N()) {
                    while (enumerator.MoveNext()) {
                        SchemaRow column = enumerator.get_Current();
                        String name = column.cn("columnname");
                        Boolean isKey = ValueHelper.e(column.cn("isKey"), false);
                        if (isKey) {
                            keyColumns.Add(name);
                        }
                    }
                }
                // Only a real tracking column gets a start and end. With '*', from and to stay
                // null, so the loop copies the whole table once and deleted rows are not fetched.
                if (!StringComparer.a(keyColumn, "*")) {
                    this.CheckKeyColumnsSelected();
                    if (cacheExists)
                    {
                    from = GetLastSyncTime();
                    }

                    // The start is chosen in order: the last sync point (existing cache only),
                    // then ReplicateStartDate, then the source's earliest value.
                    if (from == null)
                    {
                        String startDate = this.host.y("ReplicateStartDate");
                        if (!ValueHelper.tq(startDate)) {
                            try {
                                from = TimeStamp.U(startDate);
                            } catch (Exception) {
                                throw ErrorFactory.k("ReplicationException", "Failed to parse ReplicateStartDate.");
                            }
                        }
                    }
                    if (from == null && !ValueHelper.tq(minFunction))
                    {
                        from = GetEarliestTimestamp();
                        // The earliest value is itself a row, so the first lower bound must use
                        // >=.
                        inclusive = true;
                    }

                    // A null end means the first window is unbounded above.
                    to = this.NextWindowEnd(this.replicateInterval, from);
                    if (this.replicateDeleted && !this.skipDeletedFetch && cacheExists)
                    {
                        // Deleted rows are applied from the same start, before anything is copied.
                        deleted = ApplyDeletedRows(from);
                    }
                }

                int copied = 0;
                int total = 0;
                // Each pass copies one window and records its end, or startTime when unbounded, as
                // LastModTime. An empty window keeps from and extends to by one more interval; a
                // non-empty window moves from to the old end. For example, if (T, W1] copies 0
                // rows, the next query is (T, W2] rather than (W1, W2]. The loop ends on a -1 copy
                // result or when to becomes null.
                while (true) {
                    copied = CopyChangedRows(from, to, inclusive);
                    UpdateSyncStatus("", to == null ? startTime : to);

                    //Set to false after the first loop
                    if (inclusive) {
                        inclusive = false;
                    }

                    if (copied <= -1) {
                        break;
                    }
                    else {
                        total += copied;

                        if (to == null) {
                            break;
                        }
                        else {
                            if (copied == 0) {
                                to = NextWindowEnd(replicateInterval, to);
                            }
                            else {
                                from = new TimeStamp(to.kv());
                                to = NextWindowEnd(replicateInterval, from);
                            }
                        }
                    }
                }

                QueryResult result = null;
                result = new RowCountResult(total);
                this.host.Ig(result);
                TimeStamp endTime = TimeStamp.b();

                TextBuilder log = new TextBuilder();
                log.ui("Executed query: ["+query.Oq()+"].");
                log.ui(" Success: ");
                log.ui(""+deleted+" rows deleted ");
                log.ui(""+total+" rows inserted/updated ");
                log.ui("(").ui(ValueHelper.N(endTime.kv(), startTime.kv(), "millisecond")).ui(" ms)");
                this.host.im(log.ToString(), 1);
                return result;
            }
            catch (Exception error) {
                // The failure is recorded with the error text and startTime, then rethrown with
                // its original stack.
                UpdateSyncStatus(ValueHelper.kq(error), startTime);
                throw;
            }
        }
    	/// <summary>
    	/// Probes the status table with a WHERE 0=1 select, which returns no rows, and treats any
    	/// exception as a missing table. A CREATE TABLE failure propagates after the cleanup runs.
    	/// </summary>
    	void EnsureSyncStatusTable(){ 
            IDataReader reader = null;
    		TextBuilder log = new TextBuilder();
            long start = Clock.cm();
            SqlDialect dialect = this.connection.L().oB();
            try {
                this.connection.W();
                String sql = dialect.Sq(SelectQuery.Gc("SELECT * FROM EVDEFEN_SYNC_STATUS WHERE 0=1", true));
                log.ui("Executed cache query: " + sql);
                reader = this.connection.k(sql, CommandBehavior.Default, null, 4);
            } catch (Exception error) {
                log.ui("Error: " + ValueHelper.kq(error));
                // The placeholders {0}, {1} and {2} take dialect.Sn(40), dialect.SG() and
                // dialect.Sn(1) in that order, and {1} types both time columns.
                String template = "CREATE TABLE EVDEFEN_SYNC_STATUS (TableName {0}, LastModTime {1}, LastRunTime {1}, Status {2}, Info text, PRIMARY KEY (TableName))";
                String create = dialect.Sq(SelectQuery.Sq(ValueHelper.Vd(template, new string[] { dialect.Sn(40), dialect.SG(), dialect.Sn(1) })));
                log.ui("Executed cache query: " + create);
                this.connection.X(create, null);
            } finally {
                try {
                    this.connection.o();
                } catch (Exception) {
                }
                if (reader != null) {
                    try {
                        reader.Close();
                    } catch (Exception) {}
                }
            }
    		long end = Clock.cm();
            log.ui(" Success: ");
            log.ui("(").ui(end - start).ui(" ms)");
            this.host.im(log.ToString(), 4);
        }
        /// <summary>
        /// Writes the status row for sourceTable. The method looks the row up, then picks one of
        /// four statements from whether the row exists and whether message passes ValueHelper.tq.
        /// Passing branches store lastModified, a run time, status S and empty Info. The other
        /// branches store status E with the message and never touch LastModTime.
        /// </summary>
        void UpdateSyncStatus(String message, TimeStamp lastModified){
            IDataReader reader = null;
    		TextBuilder log = new TextBuilder();
    		long start = Clock.cm();
            SqlDialect dialect = this.connection.L().oB();
            try {
                this.connection.W();
    			Boolean exists = false;
                ItemCollection<QueryParameter> parameters = new ItemCollection<QueryParameter>();
                String sql = dialect.Sq(SelectQuery.Sq("SELECT * FROM EVDEFEN_SYNC_STATUS WHERE TableName=@table"));
                parameters.Add(new QueryParameter("table", this.sourceTable));
                reader = this.connection.k(sql, CommandBehavior.Default, parameters, 4);
    			exists = reader.Read();
    			if (exists && ValueHelper.tq(message)){
                    sql = dialect.Sq(SelectQuery.Gc("UPDATE EVDEFEN_SYNC_STATUS SET LastModTime=@lastmod, LastRunTime=@lastrun, Status=@status, Info=@info WHERE TableName=@table", true));
                    parameters.Clear();
                    // The T(index) calls mark parameters as datetime by position, so each must
                    // follow the Add it refers to.
                    parameters.Add(new QueryParameter("lastmod", lastModified.kv()));
                    (parameters.T(0)).T = "datetime";

                    parameters.Add(new QueryParameter("lastrun", TimeStamp.b().kv()));
                    (parameters.T(1)).T = "datetime";
                    
                    parameters.Add(new QueryParameter("status", "S"));
                    parameters.Add(new QueryParameter("info", ""));
                    parameters.Add(new QueryParameter("table", this.sourceTable));
                    log.ui("Executed cache query: " + sql + "; @lastmod: " + lastModified + ", @lastrun: " + TimeStamp.b() + ", @status: S, @info: , @table: " + this.sourceTable);
    			} else if (exists) {
                    sql = dialect.Sq(SelectQuery.Gc("UPDATE EVDEFEN_SYNC_STATUS SET LastRunTime=@lastrun, Status=@status, Info=@info WHERE TableName=@table", true));
                    parameters.Clear();
                    parameters.Add(new QueryParameter("lastrun", TimeStamp.b().kv()));
                    (parameters.T(0)).T = "datetime";
                    
                    parameters.Add(new QueryParameter("status", "E"));
                    parameters.Add(new QueryParameter("info", message));
                    parameters.Add(new QueryParameter("table", this.sourceTable));
                    log.ui("Executed cache query: " + sql + "; @lastrun: " + TimeStamp.b() + ", @status: E, @info: " + message + ", @table: " + this.sourceTable);
    			}else if (!exists && ValueHelper.tq(message)){
                    sql = dialect.Sq(SelectQuery.Gc("INSERT INTO EVDEFEN_SYNC_STATUS (TableName, LastModTime, LastRunTime, Status, Info) VALUES (@table, @lastmod, @lastrun, @status, @info)", true));
                    parameters.Clear();
                    parameters.Add(new QueryParameter("table", this.sourceTable));
                    
                    parameters.Add(new QueryParameter("lastmod", lastModified.kv()));
                    (parameters.T(1)).T = "datetime";
                    
                    parameters.Add(new QueryParameter("lastrun", TimeStamp.b().kv()));
                    (parameters.T(2)).T = "datetime";

                    parameters.Add(new QueryParameter("status", "S"));
                    parameters.Add(new QueryParameter("info", ""));
                    log.ui("Executed cache query: " + sql + "; @table: " + this.sourceTable + ", @lastmod: " + lastModified + ", @lastrun: " + TimeStamp.b() + ", @status: S, @info: ''");
    			}else {
                    sql = dialect.Sq(SelectQuery.Gc("INSERT INTO EVDEFEN_SYNC_STATUS (TableName, LastRunTime, Status, Info) VALUES (@table, @lastrun, @status, @info)", true));
                    parameters.Clear();
                    parameters.Add(new QueryParameter("table", this.sourceTable));
                    parameters.Add(new QueryParameter("lastrun", TimeStamp.b().kv()));
                    (parameters.T(1)).T = "datetime";
                    
                    parameters.Add(new QueryParameter("status", "E"));
                    parameters.Add(new QueryParameter("info", message));
                    log.ui("Executed cache query: " + sql + "; @table: " + this.sourceTable + ", @lastrun: " + TimeStamp.b() + ", @status: E, @info: " + message);
    			}
                // There is no catch here, so a failure in this write propagates to the caller,
                // including from Replicate's own catch.
                this.connection.X(sql, parameters);
            } finally {
                try {
                    this.connection.o();
                } catch (Exception) {}
                if (reader != null) {
                    try {
                        reader.Close();
                    } catch (Exception) {}
                }
            }
    		long end = Clock.cm();
            log.ui(" Success: ");
            log.ui("(").ui((end - start)).ui(" ms)");
    		this.host.im(log.ToString(), 4);
        }
    	/// <summary>
    	/// Returns from moved by F(interval) when interval is positive, from is set, and jj against
    	/// TimeStamp.b() is negative. Otherwise it returns null, which Replicate treats as an
    	/// open-ended final window.
    	/// </summary>
    	TimeStamp NextWindowEnd(int interval, TimeStamp from){
    		TimeStamp end, result;
    		if (interval > 0 && from != null){
                end = new TimeStamp(from.kv());
                end.F(interval);
                TimeStamp now = TimeStamp.b();
                if (end.jj(now) >= 0){
                    result = null;
                } else {
                    result = end;
                }
    		}else {
                result = null;
            }
    		return result;
    	}
    	/// <summary>
    	/// Returns null when ValueHelper.tq accepts the setting, a split list when it contains
    	/// commas, and a one-element array otherwise. For example, "Modified,Updated" gives two
    	/// candidates.
    	/// </summary>
    	String[] SplitColumns(String setting){
            string[] columns;
    		if (ValueHelper.tq(setting)){
    			columns = null;
    		}else if (setting.Contains(",")) {
    			columns = ValueHelper.M(setting, true, ',');
    		}else {
    			columns = new string[]{setting};
    		}
    		return columns;
    	}
    	/// <summary>
    	/// Candidate order wins over schema order, and matching against ColumnName uses
    	/// case-sensitive Equals. For example, candidates {Updated, Modified} with both present in
    	/// the schema give Updated.
    	/// </summary>
    	String FindKeyColumn(ItemCollection<SchemaRow> columns, String[] candidates){
    		String found = "*";
            if (candidates != null) {
                foreach (String candidate in candidates){
                    using (NodeEnumerator<SchemaRow> enumerator = columns.N()) {
                        while (enumerator.MoveNext()) {
                            SchemaRow column = enumerator.get_Current();
                            if (candidate.Equals(column.cn("ColumnName"))) {
                                found = candidate;
                                break;
                            }
                        }
                    }
                    if (!found.Equals("*")) {
						break;
                    }
                }
            }
            String result = found;
    		return result;
        }
    	/// <summary>
    	/// Passes when the list is '*'. Otherwise each collected key's lowered name must appear
    	/// within the lowered column list text, or a ReplicationException stops the run before any
    	/// copy.
    	/// </summary>
    	void CheckKeyColumnsSelected(){
    		String columnList = selectedColumns.ToString().ToLower();
    		if (!columnList.Equals("*")){
                using (NodeEnumerator<String> enumerator = keyColumns.N()) {
                    while (enumerator.MoveNext()) {
                        String key = enumerator.get_Current();
                        if (!columnList.Contains(key.ToLower())) {
                            throw new RemotingException("ReplicationException", "You must SELECT the primary key '" + key + "' to replicate this table.");
                        }
                    }
                }
    		}
        }
    }
}

/*
 * Copies one source table into a cache table, either in one pass or in successive slices bounded
 * by a time-check column. The constructor resolves the source and cache table names, picks the
 * time-check column and builds the select list; Execute then uses these fields under a table lock.
 * Execute returns early when the last stored modification time is within a tolerance. Otherwise it
 * creates the cache schema, chooses a start point, optionally replicates deletions, and loops over
 * CACHE statements, recording a status row after each slice. On failure it records an error
 * status, adjusts the stored point and rethrows.
 */
using System;
using System.Data;

namespace gto170b
{
    internal class ReplicateExecutor
    {
        protected internal zC connection;
        protected internal tormeNex cache;
        /// <summary>
        /// Filled by BuildColumnAlias as a reverse list, with each alias mapped back to its source
        /// name. When it is empty, the constructor sets it to "*". GetCacheColumns parses it back
        /// into columns.
        /// </summary>
        protected internal Jih columnAliases;
        /// <summary>
        /// The select list used by CreateCacheSchema and by every CACHE statement. It is either "*"
        /// or a list of source names with optional AS aliases.
        /// </summary>
        protected internal Jih cacheColumns;
        protected internal string tableName;
        /// <summary>
        /// Holds "*" when none of the candidate columns exists on the table. That value switches
        /// off ranged loading and stored-time lookups throughout this class.
        /// </summary>
        protected internal string timeCheckColumn;
        protected internal bGG cacheTable;
        protected internal string cacheTableName;
        protected internal bGb statement;
        /// <summary>
        /// Starts true in the constructor. While it is true, Execute zeroes the tolerance when
        /// hb().n() or hb().C() holds, and rejects an empty cacheprovider when a cachelocation is
        /// set.
        /// </summary>
        private bool isReplicateCommand;

        internal ReplicateExecutor(zC connection, bbG command, bGb statement)
        {
            this.connection = connection;
            bNv session = this.connection.wx();
            this.statement = statement;
            this.cache = session.L();
            this.cache.ckv = this.connection;
            // Prefers kI() and falls back to kF(). BuildCacheColumns makes the same choice, so
            // both read the same query.
            bhy query = statement.kI() == null ? statement.kF() : statement.kI();
            // Uses the name from JO() when it exists; otherwise the query itself is cast to bhh
            // and its own S() is used.
            this.tableName = query.JO() == null ? ((bhh)query).S() : query.JO().S();
            // The cache name comes from the query's own S(), not from tableName, and passes
            // through TruncateName with an empty suffix.
            this.cacheTableName = GetCacheTableName(this.cache, ((bhh)query).S(), "");
            this.cacheTable = new bGG(query.Tu().t(), query.Tu().n(), this.tableName, this.cacheTableName);
            this.timeCheckColumn = GetTimeCheckColumn(connection, this.tableName);
            this.columnAliases = new Jih();
            // BuildCacheColumns fills columnAliases as a side effect. It must run before the
            // emptiness check below.
            this.cacheColumns = this.BuildCacheColumns(this.tableName, this.columnAliases, this.cache.W().X(), this.cache.W().S());
            // The list stays empty when BuildCacheColumns takes its "*" shortcut or every column
            // was excluded. In both cases "*" becomes the alias list.
            if (this.columnAliases.V() == 0)
            {
                this.columnAliases.cq("*");
            }
            this.isReplicateCommand = true;
        }

        public void SetReplicateCommand(bool value)
        {
            isReplicateCommand = value;
        }

        public vE GetLastModifiedTime()
        {
            return ReadLastModifiedTime(cacheTable, cacheTableName, timeCheckColumn);
        }

        /// <summary>
        /// Builds a command for the SQL text and sets the isDataLoad flag on it. The job id is
        /// attached only when it is non-empty and the command is a bbO. The result of vs is
        /// returned, and releasing it with lF is left to the caller.
        /// </summary>
        private bbu ExecuteStatement(string jobId, bON parameters, string sql, bool isDataLoad)
        {
            bbG command = new bNK().qK(this.connection, 1, sql);
            if (!vR.hT(jobId) && (object)command is bbO)
            {
                ((bbO)(object)command).i(jobId);
            }
            command.U().wx().f(isDataLoad);
            if ((object)command is biN)
            {
                ((biN)(object)command).a(false);
            }
            return command.vs(parameters);
        }

        private bool CacheTableExists(bGG table)
        {
            return this.cache.f(table);
        }

        /// <summary>
        /// Runs COUNT(column) against the cache table. Any error is logged at level 0 and
        /// swallowed, so the method returns 0, which ReplicateDeletedRows reads as nothing cached.
        /// </summary>
        public int CountCachedRows(bGG table, string column)
        {
            IDataReader reader = null;
            int count = 0;
            Jih log = new Jih();
            long started = JPG.Q();
            try
            {
                try
                {
                    // Paired with cache.J() in the finally block, so J runs even when the query
                    // throws.
                    this.cache.f();
                    bCJ dialect = this.cache.a().fo();
                    string sql = dialect.Tj(bGb.y("SELECT COUNT(" + column + ") AS Count FROM " + this.cache.a().h(table)));
                    log.cq("Executed cache query: " + sql);
                    reader = this.cache.C(sql, CommandBehavior.Default, (bON)null, 3);
                    // If several rows come back, the last non-null Count wins. A null value leaves
                    // count at 0.
                    while (reader.Read())
                    {
                        int ordinal = reader.GetOrdinal("Count");
                        if (!reader.IsDBNull(ordinal))
                        {
                            count = Convert.ToInt32(reader.GetValue(ordinal));
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.cq("Error: " + vR.dL(ex));
                    this.connection.FO(log.ToString(), 0);
                }
            }
            finally
            {
                try
                {
                    this.cache.J();
                }
                catch (Exception)
                {
                }
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            long finished = JPG.Q();
            log.cq(" Success: ");
            log.cq("(").cq((object)(finished - started)).cq(" ms)");
            this.connection.FO(log.ToString(), 1);
            return count;
        }

        /// <summary>
        /// Returns null right away when the column is "*". Otherwise it first looks for this
        /// table's row in the status table and falls back to MAX(column) over the cache table.
        /// </summary>
        private vE ReadLastModifiedTime(bGG table, string tableName, string column)
        {
            if (Jix.C(column, "*"))
            {
                return null;
            }
            IDataReader reader = null;
            Jih log = new Jih();
            vE lastModified = null;
            long started = JPG.Q();
            try
            {
                try
                {
                    this.cache.f();
                    bCJ dialect = this.cache.a().fo();
                    string sql = dialect.Tj(bGb.y("SELECT LastModTime AS Max FROM "
                        + this.cache.a().h(new bGG(table.t(), table.n(), "EVDEFEN_SYNC_STATUS"))
                        + " WHERE TableName='" + tableName.Replace("'", "''") + "'"));
                    log.cq(bJq.t("Executing cache query: [{0}]", new object[] { sql }));
                    reader = this.cache.C(sql, CommandBehavior.Default, (bON)null, 3);
                    while (reader.Read())
                    {
                        int ordinal = reader.GetOrdinal("Max");
                        if (!reader.IsDBNull(ordinal))
                        {
                            lastModified = new vE((DateTime)((IDataRecord)reader)["Max"]);
                        }
                    }
                    // The MAX fallback runs only when the status table gave no non-null value.
                    if (lastModified == null)
                    {
                        // The first reader is closed here before the variable is reused. The
                        // finally block closes only whichever reader is held last.
                        reader.Close();
                        sql = dialect.Tj(bGb.y("SELECT MAX(" + bCR.U(this.cache.a(), column) + ") AS Max FROM " + this.cache.a().h(table)));
                        log.cq(" ").cq(bJq.t("Executed cache query: [{0}]", new object[] { sql }));
                        reader = this.cache.C(sql, CommandBehavior.Default, (bON)null, 3);
                        while (reader.Read())
                        {
                            int ordinal = reader.GetOrdinal("Max");
                            if (!reader.IsDBNull(ordinal))
                            {
                                // The MAX value is converted to text with vR.FQ and parsed with
                                // vE.e, unlike the status-table path, which casts directly to
                                // DateTime.
                                lastModified = vE.e(vR.FQ(reader.GetValue(ordinal)));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (log.V() > 0)
                    {
                        log.cq(" ");
                    }
                    log.cq(bJq.t("Error: {0}", new object[] { vR.dL(ex) }));
                    this.connection.FO(log.ToString(), 0);
                }
            }
            finally
            {
                try
                {
                    this.cache.J();
                }
                catch (Exception)
                {
                }
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            long finished = JPG.Q();
            log.cq(" ").cq(bJq.t("Success: ({0} ms).", new object[] { finished - started }));
            this.connection.FO(log.ToString(), 1);
            // The result is shifted by k with the negated cache.W().t(), the same W().t() that
            // Execute adds into its tolerance.
            if (lastModified != null)
            {
                lastModified.k(-this.cache.W().t());
            }
            return lastModified;
        }

        /// <summary>
        /// Runs function(column) against the source table through ExecuteStatement, not against the
        /// cache. It returns a value only when ls() is 1 and lq() is true. A "*" column, any other
        /// result shape or any exception yields null.
        /// </summary>
        private vE GetMinimumTimeCheckValue(string jobId, string tableName, string column, string function)
        {
            if (Jix.C(column, "*"))
            {
                return null;
            }
            string sql = "SELECT " + function + "(" + column + ") AS Min FROM " + this.cache.a().W(tableName);
            bbu result = null;
            try
            {
                try
                {
                    result = ExecuteStatement(jobId, (bON)null, sql, false);
                    if (result.ls() == 1 && result.lq())
                    {
                        return vE.e(string.Concat(result.lH(0)));
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                if (result != null)
                {
                    try
                    {
                        result.lF();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns 0 without running anything when the table is listed in excludedTables (compared
        /// lower-cased), when since is null, or when the cache holds no counted rows.
        /// </summary>
        private int ReplicateDeletedRows(string jobId, string tableName, bGG table, bfb<string> excludedTables, string column, vE since)
        {
            if (excludedTables.V() > 0 && excludedTables.Contains(tableName.ToLower()))
            {
                return 0;
            }
            if (since == null)
            {
                return 0;
            }
            if (CountCachedRows(table, column) <= 0)
            {
                return 0;
            }
            // Works on a copy so that since is not changed. A start earlier than the value built
            // from vE.C() moved by C(-28) is replaced by that value.
            vE from = new vE(since.kw());
            vE earliest = vE.C();
            earliest.C(-28);
            if (from.L(earliest) < 0)
            {
                from = earliest;
            }
            string sql = "CACHE " + this.cache.a().h(table) + " GETDELETED FROM [" + tableName + "] WHERE "
                + this.cache.a().fo().TA(column) + " >= '" + from.ToString() + "'";
            bbu result = null;
            int deleted = 0;
            try
            {
                try
                {
                    result = ExecuteStatement(jobId, (bON)null, sql, false);
                    deleted = result.lK();
                }
                catch (Exception ex)
                {
                    // An error is rethrown unless the ReplicateIgnoreDeletedErrors property reads
                    // true or cache.W().ln() is true. In that case a warning is logged and 0 is
                    // returned.
                    bool ignoreErrors = vR.Tf(this.connection.lc("ReplicateIgnoreDeletedErrors"), false) || this.cache.W().ln();
                    if (!ignoreErrors)
                    {
                        throw ex;
                    }
                    this.connection.FO(bJq.t("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", new object[0]), 1);
                }
            }
            finally
            {
                if (result != null)
                {
                    try
                    {
                        result.lF();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return deleted;
        }

        /// <summary>
        /// Used by Execute when the cache dialect is a bCE. It creates the cache table schema-only,
        /// then loads the columns in batches, each batch prefixed by all key columns. The returned
        /// count is the row count of the last batch CacheRows ran.
        /// </summary>
        private int CacheInColumnBatches(string jobId, string tableName, bGG table, string cacheName, string column, vE start, vE end, bool inclusiveStart, bool isDataLoad, Jih columns)
        {
            ExecuteStatement(jobId, (bON)null, "CACHE [" + cacheName + "] SCHEMA ONLY  SELECT * FROM [" + tableName + "]", isDataLoad);
            int maxColumns = 126;
            int rows = 0;
            string keyColumns = "";
            int keyCount = 0;
            byl[] allColumns = this.connection.qR(null, null, tableName);
            bfb<byl> dataColumns = new bfb<byl>();
            // Columns with Td() true are joined into keyColumns. Every column, keys included, is
            // added to dataColumns first and filtered out below.
            for (int index = 0; index < allColumns.Length; index++)
            {
                if (allColumns[index].Td())
                {
                    if (keyColumns.Length > 0)
                    {
                        keyColumns += ",";
                    }
                    keyColumns += bCR.U(this.cache.a(), allColumns[index].n());
                    keyCount++;
                }
                dataColumns.Add(allColumns[index]);
            }
            // A table with no Td() column and more than maxColumns columns cannot be split, so it
            // is rejected here.
            if (keyCount == 0 && allColumns.Length > maxColumns)
            {
                throw new Exception("This table cannot be replicated");
            }
            int position = 0;
            // Removes Td() columns and columns whose ISPSEUDOCOLUMN property equals "true"
            // (case-insensitive). The position advances only when a column is kept, because
            // RemoveAt shifts the later items down.
            while (position < dataColumns.V())
            {
                if (!dataColumns.wK(position).Td()
                    && (vR.hT(dataColumns.wK(position).V("ISPSEUDOCOLUMN")) || !dataColumns.wK(position).V("ISPSEUDOCOLUMN").ToLower().Equals("true")))
                {
                    position++;
                }
                else
                {
                    dataColumns.RemoveAt(position);
                }
            }
            bfb<string> batches = new bfb<string>();
            Jih batch = new Jih();
            for (int index = 0; index < dataColumns.V(); index++)
            {
                if (batch.V() > 0)
                {
                    batch.cq(",");
                }
                batch.cq(bCR.U(this.cache.a(), dataColumns.wK(index).n()));
                // With maxColumns 126 and 2 keys, batches close at index 123, 247 and so on, and
                // the last column always closes the final batch.
                int remainder = (index + 1) % (maxColumns - keyCount);
                if (remainder == 0 || index == dataColumns.V() - 1)
                {
                    batches.Add(batch.ToString());
                    batch.h(0);
                }
            }
            // With no data columns left, a single empty batch still lets CACHE run once with the
            // key columns alone.
            if (dataColumns.V() == 0)
            {
                batches.Add("");
            }
            JPv<string> enumerator = batches.f();
            try
            {
                while (enumerator.MoveNext())
                {
                    string batchColumns = enumerator.Current;
                    // Each batch gets its own select list: the key columns, a comma only when both
                    // parts are non-empty, then the batch columns.
                    columns = new Jih();
                    columns.cq(keyColumns);
                    if (columns.V() > 0 && batchColumns.Length > 0)
                    {
                        columns.cq(",");
                    }
                    columns.cq(batchColumns);
                    rows = this.CacheRows(jobId, tableName, table, column, start, end, inclusiveStart, true, columns);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return rows;
        }

        private int CacheRows(string jobId, string tableName, bGG table, string column, vE start, vE end, bool inclusiveStart, bool isDataLoad, Jih columns)
        {
            string sql = "CACHE";
            if (this.cache.W().lk())
            {
                sql += " TEMP";
            }
            sql = sql + " " + this.cache.a().L(table, true);
            sql = sql + " SELECT " + columns;
            sql = sql + " FROM [" + tableName + "]";
            bON parameters = null;
            if (start != null || end != null)
            {
                // When convertdatetimetogmt is set, the parameters carry start.k() and end.k()
                // instead of the vE values themselves.
                bool convertToGmt = this.connection.P("convertdatetimetogmt", false);
                parameters = new bON();
                sql += " WHERE ";
                if (start != null)
                {
                    if (inclusiveStart)
                    {
                        sql = sql + this.cache.a().fo().TA(column) + " >= @p1";
                    }
                    else
                    {
                        sql = sql + this.cache.a().fo().TA(column) + " > @p1";
                    }
                    parameters.Add(new byz("@p1", 6, convertToGmt ? (object)start.k() : start));
                }
                if (start != null && end != null)
                {
                    sql += " AND ";
                }
                if (end != null)
                {
                    string parameterName = "@p2";
                    if (start == null)
                    {
                        parameterName = "@p1";
                    }
                    sql = sql + this.cache.a().fo().TA(column) + " <= " + parameterName;
                    parameters.Add(new byz(parameterName, 6, convertToGmt ? (object)end.k() : end));
                }
            }
            bbu result = ExecuteStatement(jobId, parameters, sql, isDataLoad);
            try
            {
                // Execute treats a count of -1 or less as the signal to stop its slice loop. lF
                // runs whether or not lK throws.
                return result.lK();
            }
            finally
            {
                result.lF();
            }
        }

        /// <summary>
        /// Chooses ALTER SCHEMA only when kF().P() is not set and either kF().C() or cache.W().k()
        /// holds; otherwise it uses KEEP SCHEMA. DROP EXISTING follows cache.W().n().
        /// </summary>
        private void CreateCacheSchema(string jobId, string tableName, bGG table, Jih columns)
        {
            string sql = "CACHE " + this.cache.a().L(table, true);
            bool keepSchema = statement.kF() != null && statement.kF().P();
            bool alterSchema = statement.kF() != null && statement.kF().C() || this.cache.W().k();
            if (!keepSchema && alterSchema)
            {
                sql += " ALTER SCHEMA";
            }
            else
            {
                sql += " KEEP SCHEMA";
            }
            sql += " SCHEMA ONLY";
            if (this.cache.W().n())
            {
                sql += " DROP EXISTING";
            }
            // Truncation is forced when there is no usable time-check column. In that case
            // CacheRows has no range, so each run starts from an empty cache table and reloads the
            // whole source.
            if (this.cache.W().C() || timeCheckColumn == null || timeCheckColumn.Equals("*"))
            {
                sql += " WITH TRUNCATE";
            }
            sql = sql + " SELECT " + columns;
            sql = sql + " FROM [" + tableName + "]";
            ExecuteStatement(jobId, (bON)null, sql, false);
        }

        public bbt Execute(string jobId)
        {
            vE startTime = vE.C();
            vE lastSynced = null;
            // The tolerance is cache.W().t() plus the CacheTolerance property, which defaults to
            // 600.
            int tolerance = this.cache.W().t() + this.connection.X("CacheTolerance", 600);
            if (isReplicateCommand && (this.connection.wx().hb().n() || this.connection.wx().hb().C()))
            {
                tolerance = 0;
            }
            string cacheProvider = this.connection.lc("cacheprovider");
            string cacheLocation = this.connection.lc("cachelocation");
            if (isReplicateCommand && (cacheProvider == null || cacheProvider.Equals("")) && cacheLocation != null && !cacheLocation.Equals(""))
            {
                throw bJS.k("Replicate", "The CacheProvider property is required for REPLICATE commands.", new object[0]);
            }
            // The checks run in sequence and a later match overrides an earlier one. "min..."
            // gives 1 and "mon..." gives 43200, while a bare "m" matches neither and leaves 0,
            // which turns off slicing in NextIntervalEnd. For example, unit "hours" with z() = 2
            // gives 2 * 60 = 120 minutes.
            string intervalUnit = this.cache.W().lP().ToLower();
            int unitMinutes = 0;
            if (intervalUnit.StartsWith("min"))
            {
                unitMinutes = 1;
            }
            if (intervalUnit.StartsWith("h"))
            {
                unitMinutes = 60;
            }
            if (intervalUnit.StartsWith("d"))
            {
                unitMinutes = 1440;
            }
            if (intervalUnit.StartsWith("w"))
            {
                unitMinutes = 10080;
            }
            if (intervalUnit.StartsWith("mon"))
            {
                unitMinutes = 43200;
            }
            if (intervalUnit.StartsWith("y"))
            {
                unitMinutes = 525600;
            }
            int intervalMinutes = this.cache.W().z();
            intervalMinutes *= unitMinutes;
            string minFunction = JRu.o.k((byv)44, (string)null);
            // Taken with wD() inside the try and released with wm() in finally, so the lock is
            // dropped on every exit path.
            bab tableLock = bat.g(this.connection, cacheTable.t(), cacheTable.n(), cacheTable.P(), (bau)0);
            baN transaction = new baN(this.cache.a(), cacheTable);
            try
            {
                tableLock.wD();
                vE lastModified = GetLastModifiedTime();
                // When the stored time is recent enough by this check, the run does nothing and
                // reports 0 rows, with no status row written.
                if (lastModified != null && vE.C().h(lastModified, 3) < tolerance)
                {
                    return new bmK((bfb<Jtq>)null, 0);
                }
                this.connection.FO(bJq.t("Executed query: [{0}].", new object[] { statement.L() }), 2);
                vE rangeStart = null;
                vE rangeEnd = null;
                bool cacheExists = CacheTableExists(cacheTable);
                // Computed before the block below may reset cacheExists, so it reflects whether
                // the cache existed on entry.
                bool fullLoad = IsFullLoadTable(cacheExists, this.tableName);
                int deletedRows = 0;
                bool inclusiveStart = false;
                transaction.M();
                // When hb().n() or hb().C() holds, syncStatus.e and d run for the cache table and
                // cacheExists is forced false. From there on no stored start is read and deletions
                // are skipped.
                if ((this.connection.wx().hb().n() || this.connection.wx().hb().C()) && cacheExists)
                {
                    bai syncStatus = new bai(this.cache.a());
                    syncStatus.e(cacheTable);
                    syncStatus.d();
                    transaction.J();
                    cacheExists = false;
                }
                CreateCacheSchema(jobId, this.tableName, cacheTable, cacheColumns);
                bJP tableColumns = this.connection.y((string)null, (string)null, this.tableName);
                bfb<string> primaryKeys = new bfb<string>();
                for (int index = 0; index < tableColumns.J(); index++)
                {
                    if (tableColumns.n(index))
                    {
                        primaryKeys.Add(tableColumns.V(index));
                    }
                }
                // The start point is tried in order: the stored time if the cache existed, then
                // the ReplicateStartDate setting, then the source minimum from minFunction, which
                // alone makes the first slice inclusive. A full-load table skips the last two, so
                // rangeStart stays null and everything loads in one unbounded pass.
                if (!Jix.C(timeCheckColumn, "*"))
                {
                    EnsurePrimaryKeysSelected(cacheColumns, primaryKeys);
                    if (cacheExists)
                    {
                        rangeStart = GetLastModifiedTime();
                    }
                    if (!fullLoad && rangeStart == null)
                    {
                        string replicateStartDate = this.cache.W().lX();
                        if (!vR.hT(replicateStartDate))
                        {
                            try
                            {
                                rangeStart = vE.e(replicateStartDate);
                            }
                            catch (Exception)
                            {
                                throw bJS.k("ReplicationException", "Failed to parse ReplicateStartDate.", new object[0]);
                            }
                        }
                    }
                    if (!fullLoad && rangeStart == null && !vR.hT(minFunction))
                    {
                        rangeStart = GetMinimumTimeCheckValue(jobId, this.tableName, timeCheckColumn, minFunction);
                        inclusiveStart = true;
                    }
                    // With a null start or a non-positive interval this is null, so the loop below
                    // runs a single unbounded slice.
                    rangeEnd = NextIntervalEnd(rangeStart, intervalMinutes);
                    // Deletions are replicated only for a cache that already existed, using the
                    // same start point as the load.
                    if (ShouldReplicateDeletes(statement.S()) && cacheExists)
                    {
                        deletedRows = ReplicateDeletedRows(jobId, this.tableName, cacheTable, GetExcludedDeletedTables(), timeCheckColumn, rangeStart);
                    }
                }
                int batchRows = 0;
                int totalRows = 0;
                if (!vR.hT(jobId))
                {
                    biK.e(jobId, true);
                }
                // Each pass loads one slice, adds its count, and writes a status row whose stored
                // time is the slice end, or startTime for the unbounded last slice. The next start
                // is the previous end. Once NextIntervalEnd returns null, one final open-ended
                // slice runs and the loop ends.
                while (true)
                {
                    if (rangeStart != null)
                    {
                        // Keeps a copy of the slice start so the error handler can record how far
                        // the run had got.
                        lastSynced = new vE(rangeStart.kw());
                    }
                    if ((object)this.cache.a().fo() is bCE)
                    {
                        batchRows = this.CacheInColumnBatches(jobId, this.tableName, cacheTable, cacheTableName, timeCheckColumn, rangeStart, rangeEnd, inclusiveStart, true, cacheColumns);
                    }
                    else
                    {
                        batchRows = this.CacheRows(jobId, this.tableName, cacheTable, timeCheckColumn, rangeStart, rangeEnd, inclusiveStart, true, cacheColumns);
                    }
                    // Only the first slice uses >=. Later slices start at the previous end with >,
                    // because that boundary value was already covered by the previous slice's <=.
                    if (inclusiveStart)
                    {
                        inclusiveStart = false;
                    }
                    if (batchRows <= -1)
                    {
                        break;
                    }
                    totalRows += batchRows;
                    WriteSyncStatus("", cacheTable, rangeEnd == null ? startTime : rangeEnd, startTime, totalRows);
                    if (rangeEnd == null)
                    {
                        break;
                    }
                    rangeStart = new vE(rangeEnd.kw());
                    if (batchRows == 0)
                    {
                        rangeEnd = NextIntervalEnd(rangeEnd, intervalMinutes);
                    }
                    else
                    {
                        rangeEnd = NextIntervalEnd(rangeStart, intervalMinutes);
                    }
                }
                vE endTime = vE.C();
                Jih log = new Jih();
                log.cq(bJq.t("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).",
                    new object[] { statement.L(), deletedRows, totalRows, vR.oU(endTime.kw(), startTime.kw(), "millisecond") }));
                this.connection.FO(log.ToString(), 1);
                transaction.a();
                return new bmK((bfb<Jtq>)null, totalRows);
            }
            catch (bax)
            {
                return new bmK((bfb<Jtq>)null, 0);
            }
            catch (Exception ex)
            {
                // When cbw.T exists and neither its q nor its cix flag is set, the recorded point
                // moves forward by one interval. Otherwise it is cleared. The error text is then
                // stored with a row count of -1 and the exception is rethrown.
                if (this.connection.wx().cbw.T != null && !this.connection.wx().cbw.T.q && !this.connection.wx().cbw.T.cix)
                {
                    vE nextEnd = NextIntervalEnd(lastSynced, intervalMinutes);
                    lastSynced = nextEnd != null ? nextEnd : lastSynced;
                }
                else
                {
                    lastSynced = null;
                }
                transaction.M();
                WriteSyncStatus(vR.dL(ex), cacheTable, lastSynced, startTime, -1);
                if (this.connection.wx().cbw.T != null)
                {
                    this.connection.wx().cbw.T.M();
                    this.connection.wx().cbw.T = null;
                }
                throw;
            }
            finally
            {
                // biK.e(jobId, false) pairs with the call that set true before the loop.
                tableLock.wm();
                if (jobId != null)
                {
                    biK.e(jobId, false);
                }
            }
        }

        /// <summary>
        /// Stores status "S" with "Records affected: n" when the error text is empty, and "E" with
        /// the error text otherwise.
        /// </summary>
        private void WriteSyncStatus(string error, bGG table, vE lastModified, vE started, int rows)
        {
            bai syncStatus = new bai(this.cache.a());
            string status = "";
            string message = "";
            if (vR.hT(error))
            {
                status = "S";
                message = "Records affected: " + rows;
            }
            else
            {
                status = "E";
                message = error;
            }
            syncStatus.y(new bai.DV(table, lastModified, started, status, message));
            syncStatus.d();
        }

        public static string GetCacheTableName(tormeNex cache, string name, string suffix)
        {
            return TruncateName(cache.a().fo(), cache.W().S(), name, suffix);
        }

        /// <summary>
        /// Truncates only for a bCP dialect with a positive maxLength. The check uses &gt;=, so
        /// with maxLength 10 and suffix "_X", a 10-character name (12 with the suffix) is cut to
        /// V(name, 0, 8) before "_X" is added.
        /// </summary>
        public static string TruncateName(bCJ dialect, int maxLength, string name, string suffix)
        {
            string result = name + suffix;
            if ((object)dialect is bCP && maxLength > 0 && result.Length >= maxLength)
            {
                result = Jix.V(name, 0, maxLength - suffix.Length) + suffix;
            }
            return result;
        }

        /// <summary>
        /// Returns null when minutes is not positive, when start is null, or when the advanced
        /// value compared with vE.C() through L is not below zero. A null here makes the caller run
        /// an unbounded slice.
        /// </summary>
        private vE NextIntervalEnd(vE start, int minutes)
        {
            if (minutes > 0 && start != null)
            {
                vE end = new vE(start.kw());
                end.f(minutes);
                if (end.L(vE.C()) < 0)
                {
                    return end;
                }
            }
            return null;
        }

        /// <summary>
        /// The setting holds ";"-separated entries of the form table=col1,col2, and the table name
        /// is matched case-insensitively. An empty setting gives null and no match gives an empty
        /// array, which GetTimeCheckColumn treats the same way.
        /// </summary>
        public static string[] ParseTableColumns(string tableName, string setting)
        {
            if (vR.hT(setting))
            {
                return null;
            }
            string[] entries = Jix.f(setting, ";");
            foreach (string entry in entries)
            {
                string name = Jix.f(entry, "=")[0];
                string value = Jix.f(entry, "=")[1];
                if (name.ToLower().Equals(tableName.ToLower()))
                {
                    return Jix.f(value, ",");
                }
            }
            return new string[0];
        }

        private static string[] SplitColumns(string value)
        {
            return vR.hT(value) ? new string[0] : vR.y(value, true, ',');
        }

        /// <summary>
        /// Returns the first candidate for which columns.a is true, or "*" when there is none or
        /// candidates is null.
        /// </summary>
        private static string FindExistingColumn(bJP columns, string[] candidates)
        {
            string found = "*";
            if (candidates != null)
            {
                foreach (string candidate in candidates)
                {
                    if (columns.a(candidate))
                    {
                        found = candidate;
                    }
                    if (!found.Equals("*"))
                    {
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// ReplicateTimeCheckColumns is either a plain list such as "ColA,ColB" or a mapped list of
        /// Table=Col entries. The first entry decides which form applies. In the mapped form,
        /// entries up to the matching one must contain "=". Configured names come before the
        /// defaults from setting 49, or from setting 47 when 49 is empty.
        /// </summary>
        private static string GetTimeCheckColumn(zC connection, string tableName)
        {
            string setting = connection.lc("ReplicateTimeCheckColumns");
            string[] configured = new string[0];
            string[] defaults = null;
            if (!(setting == null || setting.Equals("")))
            {
                string[] entries = vR.TO(setting, ",");
                if (entries[0].Contains("="))
                {
                    foreach (string entry in entries)
                    {
                        if (!entry.Contains("="))
                        {
                            throw new vt("Replicate", "The format for ReplicateTimeCheckColumns is incorrect, accepted formats are 'ReplicateTimeCheckColumns=CustomColumn' and 'ReplicateTimeCheckColumns=Table=CustomColumn,...'.");
                        }
                        string[] parts = Jix.f(entry, "=");
                        if (vR.Tj(parts[0], tableName))
                        {
                            configured = new string[] { parts[1] };
                            break;
                        }
                    }
                }
                else
                {
                    configured = entries;
                }
            }
            string perTableSetting = JRu.o.t((byv)49);
            if (!vR.hT(perTableSetting))
            {
                defaults = ParseTableColumns(tableName, perTableSetting);
            }
            else
            {
                defaults = SplitColumns(JRu.o.t((byv)47));
            }
            if (defaults == null)
            {
                defaults = new string[0];
            }
            string[] candidates = new string[configured.Length + defaults.Length];
            int position = 0;
            foreach (string candidate in configured)
            {
                candidates[position++] = candidate;
            }
            foreach (string candidate in defaults)
            {
                candidates[position++] = candidate;
            }
            return FindExistingColumn(connection.y((string)null, (string)null, tableName), candidates);
        }

        /// <summary>
        /// Skipped when the list is "*". Otherwise each key must appear in the lower-cased list
        /// text, a substring test over the whole text, or a vt is thrown.
        /// </summary>
        private void EnsurePrimaryKeysSelected(Jih columns, bfb<string> primaryKeys)
        {
            string selected = columns.ToString().ToLower();
            if (!selected.Equals("*"))
            {
                JPv<string> enumerator = primaryKeys.f();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string key = enumerator.Current;
                        if (!selected.Contains(key.ToLower()))
                        {
                            throw new vt("ReplicationException", "You must SELECT the primary key '" + key + "' to replicate this table.");
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Returns "*" without touching aliases when maxLength is -1, names are preserved and
        /// nothing is excluded. Brackets are escaped only when the query has no JO().
        /// </summary>
        private Jih BuildCacheColumns(string tableName, Jih aliases, bool preserveNames, int maxLength)
        {
            bhy query = statement.kI() == null ? statement.kF() : statement.kI();
            JPS<string> excluded = query.e();
            if (maxLength == -1 && preserveNames && excluded.n() == 0)
            {
                return new Jih("*");
            }
            return BuildColumnList(GetColumns(query.JO(), tableName), preserveNames, maxLength, query.JO() == null, excluded, aliases);
        }

        /// <summary>
        /// Uses the table's metadata when there is no query or its first select item is "*".
        /// Otherwise it builds one byl per select item from o() and M().
        /// </summary>
        private byl[] GetColumns(bhh query, string tableName)
        {
            if (query == null || query.Tq().i(0).o().Equals("*"))
            {
                return this.connection.y((string)null, (string)null, tableName).M();
            }
            byl[] columns = new byl[query.Tq().a()];
            int index = 0;
            bhC<bhd> enumerator = query.Tq().U();
            try
            {
                while (enumerator.MoveNext())
                {
                    bhd column = enumerator.Current;
                    columns[index++] = new byl(column.o(), column.M());
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return columns;
        }

        /// <summary>
        /// Wraps the alias list in a SELECT over a placeholder table name, parses it with bGb.y,
        /// and reads the select items back through GetColumns.
        /// </summary>
        public byl[] GetCacheColumns()
        {
            return GetColumns(bGb.y("SELECT " + columnAliases.ToString() + " FROM Dummy").a(), this.tableName);
        }

        /// <summary>
        /// usedNames is shared across all columns in one call, so numbering of duplicate aliases
        /// continues through the whole list. Exclusion is a case-insensitive match on n().
        /// </summary>
        public static Jih BuildColumnList(byl[] columns, bool preserveNames, int maxLength, bool escapeBrackets, JPS<string> excluded, Jih aliases)
        {
            Jih list = new Jih();
            bfb<string> usedNames = new bfb<string>();
            foreach (byl column in columns)
            {
                bool isExcluded = false;
                if (excluded != null)
                {
                    foreach (string excludedName in excluded)
                    {
                        if (excludedName.ToLower().Equals(column.n().ToLower()))
                        {
                            isExcluded = true;
                        }
                    }
                }
                if (!isExcluded)
                {
                    if (list.V() != 0)
                    {
                        list.cq(",");
                    }
                    list.cq(BuildColumnAlias(column, preserveNames, maxLength, usedNames, escapeBrackets, aliases));
                }
            }
            return list;
        }

        /// <summary>
        /// An existing cache is never treated as a full load. Otherwise the table must appear,
        /// case-insensitively, in the list from setting 48.
        /// </summary>
        public bool IsFullLoadTable(bool cacheExists, string tableName)
        {
            if (cacheExists)
            {
                return false;
            }
            string name = tableName.ToLower();
            bool found = false;
            string[] tables = JRu.o.n((byv)48);
            if (tables != null)
            {
                foreach (string table in tables)
                {
                    if (table.ToLower().Equals(name))
                    {
                        found = true;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Builds "name AS alias", or just the name when both match ignoring case, and appends the
        /// reverse "alias AS name" to aliases. With names preserved and maxLength -1, two columns
        /// whose d() is "Total" get the aliases "Total" and "Total1".
        /// </summary>
        private static Jih BuildColumnAlias(byl column, bool preserveNames, int maxLength, bfb<string> usedNames, bool escapeBrackets, Jih aliases)
        {
            Jih expression = new Jih();
            string name = column.n();
            string alias = column.d();
            if (!preserveNames)
            {
                foreach (string vowel in Vowels)
                {
                    alias = alias.Replace(vowel, "");
                }
            }
            int duplicates = 0;
            string shortened = alias;
            if (maxLength != -1 && alias.Length > maxLength)
            {
                shortened = Jix.V(alias, 0, maxLength);
            }
            JPv<string> enumerator = usedNames.f();
            try
            {
                while (enumerator.MoveNext())
                {
                    string usedName = enumerator.Current;
                    if (shortened.ToLower().Equals(usedName.ToLower()))
                    {
                        duplicates++;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // The shortened alias, not the final numbered one, is recorded, so later duplicates
            // are counted against the unnumbered form.
            usedNames.Add(shortened);
            // The alias is cut to make room for the number, so the numbered alias stays within
            // maxLength.
            if (maxLength != -1 && alias.Length + duplicates.ToString().Length > maxLength)
            {
                alias = Jix.V(alias, 0, maxLength - duplicates.ToString().Length);
            }
            if (duplicates != 0)
            {
                alias = alias + duplicates;
            }
            // Brackets are backslash-escaped in both the alias and the source name before they are
            // quoted.
            if (escapeBrackets)
            {
                alias = alias.Replace("[", "\\[");
                alias = alias.Replace("]", "\\]");
                name = name.Replace("[", "\\[");
                name = name.Replace("]", "\\]");
            }
            expression.cq(bCJ.b.S(name));
            if (aliases.V() > 0)
            {
                aliases.cq(", ");
            }
            if (!name.ToLower().Equals(alias.ToLower()))
            {
                expression.cq(" AS ").cq(bCJ.b.S(alias));
                aliases.cq(bCJ.b.S(alias)).cq(" AS ").cq(bCJ.b.S(name));
            }
            else
            {
                aliases.cq(bCJ.b.S(name));
            }
            return expression;
        }

        private bfb<string> GetExcludedDeletedTables()
        {
            bfb<string> tables = new bfb<string>();
            // Names are lower-cased so they match the lower-cased table name that
            // ReplicateDeletedRows checks.
            string setting = JRu.o.t((byv)45);
            if (!vR.hT(setting))
            {
                foreach (string table in vR.TK(setting, ','))
                {
                    tables.Add(table.ToLower());
                }
            }
            return tables;
        }

        /// <summary>
        /// Only bhy queries qualify. Setting 46 must be true, and neither the query's G() nor
        /// cache.W().V() may be set.
        /// </summary>
        private bool ShouldReplicateDeletes(bhh query)
        {
            if ((object)query is bhy)
            {
                bool excluded = ((bhy)(object)query).G() || this.cache.W().V();
                bool supported = JRu.o.y((byv)46, false);
                return supported && !excluded;
            }
            return false;
        }

        /// <summary>
        /// Covers both cases and includes "y"; BuildColumnAlias strips these when names are not
        /// preserved.
        /// </summary>
        internal static string[] Vowels = new string[] { "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y" };
    }
}

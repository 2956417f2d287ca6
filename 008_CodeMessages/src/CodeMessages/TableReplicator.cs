/*
 * Copies one source table into a cache table and keeps a per-cache status row so that later runs
 * can resume. The constructor resolves the table names, the timestamp column, the option flags and
 * the window length, and it builds the SELECT list once. Replicate then drives each run in this
 * order: AlterSchema, then picking a start date (GetLastModified, ReplicateStartDate or
 * GetMinDate), then ReplicateDeletes, then a loop of ReplicateRange or ReplicateInChunks windows
 * sized by NextChunkEnd. WriteStatus runs after every window and once more on failure. The static
 * helpers choose the timestamp column and render column lists, with optional vowel stripping and
 * length cutting for aliases.
 */
namespace CodeMessages
{
    using System;

    /// <summary>
    /// Replicates one source table into the local cache and records the outcome per cache table in
    /// EVDEFEN_SYNC_STATUS. The constructor fixes the timestamp column, the cache name and the
    /// select list; the Replicate* methods then issue CACHE statements through the provider.
    /// </summary>
    internal class TableReplicator
    {
        protected internal Statement Context;
        protected internal ConnectionSettings Host;
        protected internal ConnectionWrapper Connection;
        /// <summary>
        /// Column used in every date filter. It is "*" when ResolveColumn matched no candidate in
        /// the table, and that value turns off the date lookups, the primary key check, GETDELETED
        /// and windowing.
        /// </summary>
        protected internal string TimestampColumn;
        /// <summary>
        /// Source table read by each SELECT. It comes from source.Sh().IA() when that is non-null,
        /// and from source.Sh().N() otherwise.
        /// </summary>
        protected internal string TableName;
        /// <summary>
        /// Target cache table. It is always derived from source.Sh().N() through BuildCacheName
        /// with an empty suffix, so it can differ from TableName. It is also the key of the
        /// EVDEFEN_SYNC_STATUS row.
        /// </summary>
        protected internal string CacheName;
        /// <summary>
        /// Function name placed before the timestamp column in GetMinDate. When this option is
        /// blank, Replicate never calls GetMinDate.
        /// </summary>
        protected internal string AggregateFunction;
        /// <summary>
        /// Column text placed after SELECT in AlterSchema and ReplicateRange. It is built once in
        /// the constructor, but ReplicateInChunks replaces it group by group, so after a bulk pass
        /// it holds only the last group.
        /// </summary>
        protected internal TextBuilder SelectList;
        protected internal SelectStatement Source;

        /// <summary>
        /// Does all metadata and option work up front, so the Replicate* methods only assemble and
        /// run statements.
        /// </summary>
        internal TableReplicator(ConnectionSettings host, Statement context, SelectStatement source)
        {
            TrackDeletes = false;
            RetentionMinutes = 0;
            MinutesPerUnit = 0;
            ReplaceAll = false;
            ExcludedTables = new ItemList<string>();
            PrimaryKeys = new ItemList<string>();
            queryTag = null;
            Host = host;
            Context = context;
            ReplicationSettings settings = Host.wN();
            this.Source = source;
            // Every cache query and schema statement in this class goes through this wrapper, and
            // it is handed Host before any use.
            this.Connection = settings.F();
            this.Connection.bry = this.Host;
            this.TableName = source.Sh().IA() == null ? source.Sh().N() : source.Sh().IA().N();
            this.CacheName = BuildCacheName(this.Connection, source.Sh().N(), "");
            this.TimestampColumn = ResolveColumn(host, TableName);
            this.ReplaceAll = this.Source.Sh().j() || settings.z().O();
            // The exclusion list is read only when deletes are tracked and the run is not a full
            // replace, because ReplicateDeletes is never reached otherwise.
            this.TrackDeletes = CommandCatalog.Options.R(OptionKey.TrackDeletes, false);
            if (this.TrackDeletes && !this.ReplaceAll)
            {
                string excluded = CommandCatalog.Options.U(OptionKey.DeleteExcludedTables);
                if (!StringUtil.SB(excluded))
                {
                    string[] tables = StringUtil.Cu(excluded, ',');
                    foreach (string table in tables)
                        ExcludedTables.Add(table);
                }
            }
            this.AggregateFunction = CommandCatalog.Options.H(OptionKey.AggregateFunction, null);
            // The unit is matched by prefix after lowercasing, and each check is independent.
            // Examples: "minutes" matches only "min" (1), "months" matches only "mon" (43200),
            // "hours" gives 60, "days" 1440, "weeks" 10080 and "years" 525600. Any other text, a
            // bare "m" included, leaves MinutesPerUnit at 0.
            string unit = settings.z().Yv().ToLower();
            if (unit.StartsWith("min"))
                MinutesPerUnit = 1;
            if (unit.StartsWith("h"))
                MinutesPerUnit = 60;
            if (unit.StartsWith("d"))
                MinutesPerUnit = 1 * 60 * 24;
            if (unit.StartsWith("w"))
                MinutesPerUnit = 1 * 60 * 24 * 7;
            if (unit.StartsWith("mon"))
                MinutesPerUnit = 1 * 60 * 24 * 30;
            if (unit.StartsWith("y"))
                MinutesPerUnit = 1 * 60 * 24 * 365;
            // Example: a setting of 3 with the unit "days" gives 3 * 1440 = 4320 minutes per
            // window. With MinutesPerUnit at 0 the product is 0 and windowing is off.
            RetentionMinutes = settings.z().YD();
            RetentionMinutes = RetentionMinutes * MinutesPerUnit;
            SelectList = new TextBuilder();
            // plainNames is the case where AppendColumn would neither strip vowels (keepVowels
            // true) nor cut the length (maxLength -1), so names can be emitted unchanged.
            bool plainNames = settings.z().K() && settings.z().H() == -1;
            // First branch: source.Sh().IA() is non-null and the omitted-column list from
            // source.Sh().i(...) reports U() of 0. The list is then rebuilt from the source
            // query's own select items rather than from table metadata.
            if (source.Sh().IA() != null && source.Sh().i(source.S().N()).U() == 0)
            {
                if (!plainNames)
                    AppendSelectList(source.Sh().IA(), SelectList, IdentifierQuoter.bnm, this.Host.x(this.Host.kb(), this.Host.kJ(), TableName), settings.z().H(), settings.z().K());
                else
                    AppendAllColumns(source.Sh().IA(), SelectList, IdentifierQuoter.bnm);
            }
            else
            {
                // The remaining cases list the table's columns through Host. The inner branch
                // drops omitted names, and the else branch (plain names, nothing omitted) takes
                // every column as is.
                if (!(plainNames && source.Sh().i(source.S().N()).U() == 0))
                {
                    ColumnInfo[] columns = this.Host.i((string)null, (string)null, TableName).a();
                    ItemList<string> included = new ItemList<string>();
                    foreach (ColumnInfo column in columns)
                    {
                        bool omitted = false;
                        AggregationList<string> omittedColumns = source.Sh().i(source.S().N());
                        for (int index = 0; index < omittedColumns.U(); index++)
                        {
                            string name = omittedColumns.R(index);
                            // Omitted names match case-insensitively, and a column is dropped when
                            // any entry matches.
                            if (column.V().ToLower().Equals(name.ToLower()))
                                omitted = true;
                        }
                        if (!omitted)
                            included.Add(column.V());
                    }
                    if (!plainNames)
                    {
                        // Renaming is on here, so each included name may come out with its own
                        // alias through AppendColumn.
                        using (ItemEnumerator<string> names = included.U())
                        {
                            while (names.MoveNext())
                            {
                                string name = names.Current;
                                AppendColumn(SelectList, name, settings.z().H(), settings.z().K());
                            }
                        }
                    }
                    else
                    {
                        using (ItemEnumerator<string> names = included.U())
                        {
                            while (names.MoveNext())
                            {
                                string name = names.Current;
                                // Each name is quoted with ReaderHelper.R, and a comma follows
                                // every name except the one at the last index of included.
                                SelectList.Ic(ReaderHelper.R(Connection.B(), name)).Ic(included.IndexOf(name) != included.a() - 1 ? "," : "");
                            }
                        }
                    }
                }
                else
                {
                    ColumnInfo[] columns = this.Host.i((string)null, (string)null, TableName).a();
                    foreach (ColumnInfo column in columns)
                    {
                        // The comma goes before every column but the first, judged by whether the
                        // builder already holds text.
                        if (SelectList.E() > 0)
                            SelectList.Ic(",");
                        SelectList.Ic(ReaderHelper.R(Connection.B(), column.V()));
                    }
                }
            }
        }

        /// <summary>
        /// Comes from the TrackDeletes option. ReplicateDeletes runs only when this is true,
        /// ReplaceAll is false and the cache table already existed.
        /// </summary>
        protected internal bool TrackDeletes;
        /// <summary>
        /// Window length in minutes, equal to the configured count times MinutesPerUnit. A value of
        /// 0, unknown units included, makes NextChunkEnd return null, so the run is a single
        /// open-ended pass.
        /// </summary>
        protected internal int RetentionMinutes;
        protected internal int MinutesPerUnit;
        /// <summary>
        /// True when source.Sh().j() or settings.z().O() is true. It suppresses both the exclusion
        /// list and delete replication.
        /// </summary>
        protected internal bool ReplaceAll;
        /// <summary>
        /// Table names that skip GETDELETED. The list is filled only when delete tracking is on and
        /// ReplaceAll is off.
        /// </summary>
        internal ItemList<string> ExcludedTables;
        /// <summary>
        /// Filled by Replicate from the columns flagged by xH, then checked against SelectList in
        /// ValidatePrimaryKeys. Each Replicate call appends to it.
        /// </summary>
        internal ItemList<string> PrimaryKeys;
        /// <summary>
        /// Tag that Execute applies to each statement supporting it, and that Replicate passes to
        /// TraceScope.V around the copy loop.
        /// </summary>
        private string queryTag;

        /// <summary>
        /// Builds one statement on Host through CommandFactory. flag is forwarded to
        /// statement.g().wN().M before execution. The tag is set only where IQueryTextSettable is
        /// implemented, and IStreamingSettable statements get F(false). The caller owns the
        /// returned reader.
        /// </summary>
        private ResultReader Execute(ItemList<ParameterValue> parameters, string sql, bool flag)
        {
            Statement statement = new CommandFactory().y(this.Host, 1, sql);
            if (!StringUtil.SB(queryTag) && statement is IQueryTextSettable)
                ((IQueryTextSettable)statement).j(queryTag);
            statement.g().wN().M(flag);
            if (statement is IStreamingSettable)
                ((IStreamingSettable)statement).F(false);
            ResultReader reader = statement.mG(parameters);
            return reader;
        }

        /// <summary>
        /// Checks under CacheName, not TableName, because existence concerns the cache copy.
        /// </summary>
        public bool TableExists()
        {
            bool exists = Connection.V(CacheName);
            return exists;
        }

        /// <summary>
        /// Returns the counted value from the cache table, or 0 when the query fails or yields
        /// NULL. ReplicateDeletes uses a result of 0 or less to skip GETDELETED.
        /// </summary>
        public int CountRows()
        {
            System.Data.IDataReader reader = null;
            int count = 0;
            TextBuilder log = new TextBuilder();
            long start = ArrayHelper.M();
            try
            {
                Connection.q();
                CacheFactory factory = Connection.B().CI();
                // In SQL, COUNT over a column counts only non-NULL values. With "*" as the
                // timestamp column this becomes COUNT(*).
                string sql = factory.pJ(SelectStatement.H("SELECT COUNT(" + TimestampColumn + ") AS Count FROM [" + CacheName + "]"));
                log.Ic("Executed cache query: " + sql);
                reader = Connection.g(sql, System.Data.CommandBehavior.Default, null, 3);
                while (reader.Read())
                {
                    int ordinal = reader.GetOrdinal("Count");
                    if (!reader.IsDBNull(ordinal))
                    {
                        object value = reader.GetValue(ordinal);
                        count = Convert.ToInt32(value);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Ic("Error: " + StringUtil.Th(ex));
                Host.uy(log.ToString(), 0);
            }
            finally
            {
                // Connection.U() pairs with Connection.q() at the start. Its failures are
                // swallowed so that the reader close below still runs.
                try
                {
                    Connection.U();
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
            // The timing and "Success" text are logged even after the catch wrote an error, and
            // the caller then receives 0.
            long end = ArrayHelper.M();
            log.Ic(" Success: ");
            log.Ic("(").Ic(end - start).Ic(" ms)");
            Host.uy(log.ToString(), 1);
            return count;
        }

        /// <summary>
        /// Finds the resume date for an existing cache. It first reads the stored LastModTime for
        /// CacheName in EVDEFEN_SYNC_STATUS. If that read throws or finds nothing, it falls back to
        /// the MAX of the timestamp column in the cache table itself.
        /// </summary>
        public DateParser GetLastModified()
        {
            // "*" is what PickSelectColumn yields when no candidate column exists, and then there
            // is no date to read.
            if (JsonUtil.E(TimestampColumn, "*"))
                return null;
            System.Data.IDataReader reader = null;
            DateParser result = null;
            TextBuilder log = new TextBuilder();
            long start = ArrayHelper.M();
            try
            {
                Connection.q();
                CacheFactory factory = Connection.B().CI();
                // Single quotes in CacheName are doubled, so a name such as a'b stays inside the
                // SQL string literal.
                string sql = factory.pJ(SelectStatement.H("SELECT LastModTime AS Max FROM EVDEFEN_SYNC_STATUS WHERE TableName='" + CacheName.Replace("'", "''") + "'"));
                log.Ic(StringFormatter.q("Executing cache query: [{0}]", sql));
                // This inner try lets a missing or unreadable status table fall through to the MAX
                // query instead of aborting the lookup.
                try
                {
                    reader = Connection.g(sql, System.Data.CommandBehavior.Default, null, 3);
                    while (reader.Read())
                    {
                        int ordinal = reader.GetOrdinal("Max");
                        if (!reader.IsDBNull(ordinal))
                        {
                            object value = reader.GetValue(ordinal);
                            result = new DateParser((System.DateTime)reader["Max"]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Ic(" ").Ic(StringFormatter.q("Error: {0}", StringUtil.Th(ex)));
                    Host.uy(log.ToString(), 0);
                }
                if (result == null)
                {
                    // The fallback quotes the column through ReaderHelper.R and parses the value
                    // from its string form, while the status path casts directly to DateTime.
                    sql = factory.pJ(SelectStatement.H("SELECT MAX(" + ReaderHelper.R(Connection.B(), TimestampColumn) + ") AS Max FROM [" + CacheName + "]"));
                    log.Ic(" ").Ic(StringFormatter.q("Executed cache query: [{0}]", sql));
                    reader = Connection.g(sql, System.Data.CommandBehavior.Default, null, 3);
                    while (reader.Read())
                    {
                        int ordinal = reader.GetOrdinal("Max");
                        if (!reader.IsDBNull(ordinal))
                        {
                            object value = reader.GetValue(ordinal);
                            result = DateParser.j(StringUtil.JD(value));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in the fallback query is logged, and the method still returns whatever
                // result held, usually null.
                if (log.E() > 0)
                    log.Ic(" ");
                log.Ic(StringFormatter.q("Error: {0}", StringUtil.Th(ex)));
                Host.uy(log.ToString(), 0);
            }
            finally
            {
                try
                {
                    Connection.U();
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
            long end = ArrayHelper.M();
            log.Ic(" ").Ic(StringFormatter.q("Success: ({0} ms).", end - start));
            Host.uy(log.ToString(), 1);
            // A non-null result goes through B(-5) before it is returned. Replicate uses the
            // returned value directly as the lower bound of the first window.
            if (result != null)
                result.B(-5);
            return result;
        }

        /// <summary>
        /// Applies AggregateFunction to the timestamp column of TableName (the source, not the
        /// cache) and parses the first row's first value as a date. Any exception, or reader.ky()
        /// other than 1, yields null.
        /// </summary>
        public DateParser GetMinDate()
        {
            if (JsonUtil.E(TimestampColumn, "*"))
                return null;
            string sql = "SELECT " + AggregateFunction + "(" + TimestampColumn + ") AS Min FROM [" + TableName + "]";
            ResultReader reader = null;
            try
            {
                reader = this.Execute(null, sql, false);
                if (reader.ky() == 1)
                {
                    while (reader.ke())
                    {
                        return DateParser.j(string.Concat((object)reader.ks(0)));
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.kx();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs GETDELETED for the cache against TableName and returns the count the reader
        /// reports. It returns 0 without any query when TableName is in ExcludedTables, when since
        /// is null, or when CountRows finds nothing.
        /// </summary>
        public int ReplicateDeletes(DateParser since)
        {
            if (ExcludedTables.a() > 0 && ExcludedTables.Contains(TableName))
                return 0;
            if (since == null)
                return 0;
            if (CountRows() <= 0)
                return 0;
            DateParser from = new DateParser(since.F());
            DateParser earliest = DateParser.M();
            earliest.E(-28);
            // from is replaced by earliest when from.a(earliest) is negative, so the GETDELETED
            // window is bounded by the value DateParser.M() gives after E(-28).
            if (from.a(earliest) < 0)
                from = earliest;
            // The date goes into the statement as a quoted literal built from the DateParser's
            // string form, not as a parameter.
            string sql = "CACHE [" + CacheName + "] GETDELETED FROM [" + TableName + "] WHERE " + TimestampColumn + " >= '" + from + "'";
            ResultReader reader = null;
            int deleted = 0;
            try
            {
                reader = this.Execute(null, sql, false);
                deleted = reader.kr();
            }
            catch (Exception ex)
            {
                // The error is rethrown unless StringUtil.Cx of the host's
                // ReplicateIgnoreDeletedErrors value is true. In that case a warning is written
                // and deleted stays 0.
                if (!StringUtil.Cx(Host.ke("ReplicateIgnoreDeletedErrors"), false))
                    throw ex;
                Host.uy(StringFormatter.q("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored."), 1);
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.kx();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return deleted;
        }

        /// <summary>
        /// Path for BulkDialect providers. It first sends a SCHEMA ONLY CACHE built from SELECT *.
        /// It then copies the same window once per group of non-key columns, and every group's
        /// SELECT starts with all columns flagged by UA().
        /// </summary>
        public int ReplicateInChunks(DateParser from, DateParser to, bool inclusive, bool flag)
        {
            this.Execute(null, "CACHE [" + CacheName + "] SCHEMA ONLY  SELECT * FROM [" + TableName + "]", flag);
            // A table with no UA() columns and more than 126 columns throws before any data pass.
            // When such columns exist, wide tables are split into groups instead.
            int maxColumns = 126;
            int affected = 0;
            string keyColumns = "";
            int keyCount = 0;
            ColumnInfo[] columns = this.Host.x(null, null, TableName);
            ItemList<ColumnInfo> others = new ItemList<ColumnInfo>();
            for (int index = 0; index < columns.Length; index++)
            {
                if (columns[index].UA())
                {
                    if (keyColumns.Length > 0)
                        keyColumns = keyColumns + ",";
                    keyColumns = keyColumns + ReaderHelper.R(Connection.B(), columns[index].V());
                    keyCount++;
                }
                // Every column is added here, flagged ones included, and the loop below removes
                // the flagged ones.
                others.Add(columns[index]);
            }
            if (keyCount == 0 && columns.Length > maxColumns)
                throw new System.Exception("This table cannot be replicated");
            int position = 0;
            // After RemoveAt, position is not advanced, so the element that shifted into that slot
            // is also checked.
            while (position < others.a())
            {
                if (others.pr(position).UA())
                    others.RemoveAt(position);
                else
                    position++;
            }
            ItemList<string> chunks = new ItemList<string>();
            TextBuilder chunk = new TextBuilder();
            for (int index = 0; index < others.a(); index++)
            {
                if (chunk.E() > 0)
                    chunk.Ic(",");
                chunk.Ic(ReaderHelper.R(Connection.B(), others.pr(index).V()));
                // Closes a group after every (max - keys) columns, and at the last column. For
                // example, with 2 keys the step is 124: columns 0..123 form the first group (124
                // columns) and later groups hold 124 each.
                int offset = (index + 1) % (maxColumns - keyCount);
                if (offset == 0 || index == others.a() - 1)
                {
                    chunks.Add(chunk.ToString());
                    chunk.Y(0);
                }
            }
            // When every column is flagged, one pass still runs with just the key list.
            if (others.a() == 0)
                chunks.Add("");
            // Example: 300 columns with 2 flagged leaves 298 others, split into groups of 124, 124
            // and 50. ReplicateRange then runs three times over the same window, and affected
            // keeps only the last call's count.
            using (ItemEnumerator<string> parts = chunks.U())
            {
                while (parts.MoveNext())
                {
                    string part = parts.Current;
                    // The SelectList field is overwritten per group because ReplicateRange reads
                    // the field, not a parameter.
                    SelectList = new TextBuilder();
                    SelectList.Ic(keyColumns);
                    if (SelectList.E() > 0 && part.Length > 0)
                        SelectList.Ic(",");
                    SelectList.Ic(part);
                    affected = this.ReplicateRange(from, to, inclusive, true);
                }
            }
            return affected;
        }

        /// <summary>
        /// Builds CACHE [TEMP] [cache] SELECT list FROM [table], with an optional parameterized
        /// window on the timestamp column. It returns the count the reader reports, and Replicate
        /// treats -1 or less as a stop signal.
        /// </summary>
        public int ReplicateRange(DateParser from, DateParser to, bool inclusive, bool flag)
        {
            string sql = "CACHE";
            if (Connection.M().Yc())
                sql = sql + " TEMP";
            sql = sql + " [" + CacheName + "]";
            sql = sql + " SELECT " + SelectList;
            sql = sql + " FROM [" + TableName + "]";
            ItemList<ParameterValue> parameters = null;
            // With neither bound set, no WHERE clause is added and parameters stays null, which
            // covers a table without a timestamp column.
            if (from != null || to != null)
            {
                bool toGmt = Host.B("convertdatetimetogmt", false);
                parameters = new ItemList<ParameterValue>();
                sql += " WHERE ";
                if (from != null)
                {
                    // inclusive switches the lower bound between >= and >. Replicate passes true
                    // only for the first window started from GetMinDate, where > would skip rows
                    // equal to that minimum.
                    if (inclusive)
                        sql = sql + Connection.B().CI().pk(TimestampColumn) + " >= @p1";
                    else
                        sql = sql + Connection.B().CI().pk(TimestampColumn) + " > @p1";
                    // When the host's convertdatetimetogmt value is set, from.O() is bound in
                    // place of from. The same applies to the upper bound.
                    parameters.Add(new ParameterValue("@p1", (object)(toGmt ? from.O() : from)));
                }
                if (from != null && to != null)
                    sql += " AND ";
                if (to != null)
                {
                    // The upper bound takes @p2 only when @p1 is already used. For example, from
                    // null with to set gives "WHERE col <= @p1" and a single parameter.
                    string name = "@p2";
                    if (from == null)
                        name = "@p1";
                    sql = sql + Connection.B().CI().pk(TimestampColumn) + " <= " + name;
                    parameters.Add(new ParameterValue(name, (object)(toGmt ? to.O() : to)));
                }
            }
            ResultReader reader = this.Execute(parameters, sql, flag);
            try
            {
                int affected = reader.kr();
                return affected;
            }
            finally
            {
                // kx() sits in finally, so it runs even if kr() throws.
                reader.kx();
            }
        }

        /// <summary>
        /// Sends the ALTER SCHEMA form of CACHE with the current SelectList. DROP EXISTING and WITH
        /// TRUNCATE are added only when Connection.M().U() and Connection.M().F() are true.
        /// </summary>
        private void AlterSchema()
        {
            string sql = "CACHE [" + CacheName + "]";
            sql = sql + " ALTER SCHEMA";
            sql = sql + " SCHEMA ONLY";
            if (Connection.M().U())
                sql = sql + " DROP EXISTING";
            if (Connection.M().F())
                sql = sql + " WITH TRUNCATE";
            sql = sql + " SELECT " + SelectList;
            sql = sql + " FROM [" + TableName + "]";
            Execute(null, sql, false);
        }

        /// <summary>
        /// Drives one complete run and returns the total row count. Any failure writes an "E"
        /// status row and is rethrown.
        /// </summary>
        public ContextReader Replicate(string tag)
        {
            queryTag = tag;
            DateParser started = DateParser.M();
            DateParser chunkStart = null;
            try
            {
                Host.uy(StringFormatter.q("Executed query: [{0}].", this.Source.l()), 2);
                DateParser from = null;
                DateParser to = null;
                // exists is read before AlterSchema, so it describes the cache table as it was
                // before this run's schema statement.
                bool exists = TableExists();
                int deleted = 0;
                bool inclusive = false;
                AlterSchema();
                // When Host.wN().z().U() or F() is true for an existing cache, its status row is
                // deleted and exists is cleared. The start date then ignores earlier runs, and
                // deletes are not replicated.
                if ((Host.wN().z().U() || Host.wN().z().F()) && exists)
                {
                    SyncStatusTable status = new SyncStatusTable(Connection.B().R(), Connection.B().C());
                    status.DeleteStatus(CacheName);
                    status.Close();
                    exists = false;
                }
                ColumnSet columns = Host.i((string)null, (string)null, TableName);
                for (int index = 0; index < columns.C(); index++)
                {
                    if (columns.xH(index))
                        PrimaryKeys.Add(columns.j(index));
                }
                // With "*" as the timestamp column, from and to stay null and the loop below makes
                // one pass over the whole table.
                if (!JsonUtil.E(TimestampColumn, "*"))
                {
                    ValidatePrimaryKeys();
                    // The start date comes, in order, from GetLastModified for an existing cache,
                    // then from the ReplicateStartDate host value, then from GetMinDate when
                    // AggregateFunction is set.
                    if (exists)
                        from = GetLastModified();
                    if (from == null)
                    {
                        string startDate = Host.ke("ReplicateStartDate");
                        if (!StringUtil.SB(startDate))
                        {
                            try
                            {
                                from = DateParser.j(startDate);
                            }
                            catch (Exception)
                            {
                                // An unparseable ReplicateStartDate aborts the run through the
                                // outer catch, which writes an error status.
                                throw ReplicationFaults.U("ReplicationException", "Failed to parse ReplicateStartDate.");
                            }
                        }
                    }
                    if (from == null && !StringUtil.SB(AggregateFunction))
                    {
                        from = GetMinDate();
                        inclusive = true;
                    }
                    // to is null when NextChunkEnd finds no further window, and that makes the
                    // first pass the last.
                    to = NextChunkEnd(from);
                    if (TrackDeletes && !ReplaceAll && exists)
                    {
                        deleted = ReplicateDeletes(from);
                    }
                }
                int affected = 0;
                int total = 0;
                if (!StringUtil.SB(queryTag))
                    TraceScope.V(queryTag, true);
                // Each pass copies from..to. A pass with rows moves from to the old to, while a
                // pass without rows keeps from and only pushes to forward. Empty stretches
                // therefore widen the next query rather than being stepped over.
                while (true)
                {
                    // chunkStart keeps this pass's lower bound for the error status written in the
                    // catch.
                    if (from != null)
                        chunkStart = new DateParser(from.F());
                    if (Connection.B().CI() is BulkDialect)
                        affected = ReplicateInChunks(from, to, inclusive, true);
                    else
                        affected = this.ReplicateRange(from, to, inclusive, true);
                    // Only the first window may include its lower bound, because later windows
                    // start at an upper bound that was already copied inclusively.
                    if (inclusive)
                        inclusive = false;
                    // A count of -1 or less ends the loop without adding to total or writing a
                    // status row.
                    if (affected <= -1)
                        break;
                    total = total + affected;
                    // The stored LastModTime is the upper bound just copied, or the run's start
                    // time for the final open-ended pass. GetLastModified reads it on the next
                    // run.
                    WriteStatus("", to == null ? started : to, started, total);
                    if (to == null)
                        break;
                    if (affected == 0)
                        to = NextChunkEnd(to);
                    else
                    {
                        from = new DateParser(to.F());
                        to = NextChunkEnd(from);
                    }
                }
                DateParser finished = DateParser.M();
                TextBuilder log = new TextBuilder();
                log.Ic(StringFormatter.q("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", this.Source.l(), deleted, total, StringUtil.z(finished.F(), started.F(), "millisecond")));
                Host.uy(log.ToString(), 1);
                ContextReader result = new CountedSource((ItemList<IRecord>)null, total);
                return result;
            }
            catch (Exception ex)
            {
                // When Host.wN().T.m is set and neither its u nor its E is true, the error row
                // stores NextChunkEnd(chunkStart), or chunkStart if that is null. Otherwise no
                // date is stored.
                if (Host.wN().T.m != null && !Host.wN().T.m.u && !Host.wN().T.m.E)
                {
                    DateParser next = NextChunkEnd(chunkStart);
                    chunkStart = next != null ? next : chunkStart;
                }
                else
                    chunkStart = null;
                // The error row carries the exception text with -1 as the count. T.m is then
                // passed to pv() and cleared before the exception is rethrown.
                WriteStatus(StringUtil.Th(ex), chunkStart, started, -1);
                if (Host.wN().T.m != null)
                {
                    Host.wN().T.m.pv();
                    Host.wN().T.m = null;
                }
                throw;
            }
            finally
            {
                if (queryTag != null)
                    TraceScope.V(queryTag, false);
            }
        }

        /// <summary>
        /// Upserts the row keyed by CacheName, opening and closing its own SyncStatusTable on each
        /// call. On the StringUtil.SB branch of error the status is "S" with, for example, "Records
        /// affected: 42"; otherwise it is "E" with the error text.
        /// </summary>
        private void WriteStatus(string error, DateParser lastModified, DateParser lastRun, int affected)
        {
            SyncStatusTable table = new SyncStatusTable(Connection.B().R(), Connection.B().C());
            string status = "";
            string info = "";
            if (StringUtil.SB(error))
            {
                status = "S";
                info = "Records affected: " + affected;
            }
            else
            {
                status = "E";
                info = error;
            }
            table.Upsert(new SyncStatusTable.SyncStatus(this.CacheName, lastModified, lastRun, status, info));
            table.Close();
        }

        /// <summary>
        /// Joins name and suffix. Only for OracleProvider with Connection.M().H() positive and a
        /// name of 30 or more characters, the name is first cut with JsonUtil.t(name, 0, 30 -
        /// suffix.Length); with the suffix "_X" that length is 28.
        /// </summary>
        public static string BuildCacheName(ConnectionWrapper connection, string name, string suffix)
        {
            string result = name + suffix;
            if (connection.B().CI() is OracleProvider && connection.M().H() > 0)
            {
                if (name.Length >= 30)
                    result = JsonUtil.t(name, 0, 30 - suffix.Length) + suffix;
            }
            return result;
        }

        /// <summary>
        /// Takes a copy of from shifted with B(RetentionMinutes) and returns it only while
        /// end.a(DateParser.M()) is negative. The last window is therefore left open-ended (null)
        /// rather than stopping at a fixed point. It is also null when windowing is off or from is
        /// null.
        /// </summary>
        private DateParser NextChunkEnd(DateParser from)
        {
            if (RetentionMinutes > 0 && from != null)
            {
                DateParser end = new DateParser(from.F());
                end.B(RetentionMinutes);
                if (end.a(DateParser.M()) < 0)
                    return end;
            }
            return null;
        }

        /// <summary>
        /// Reads text such as "orders=updated,modified;items=ts". For name "ORDERS" it returns
        /// {"updated", "modified"}, because keys match case-insensitively and the first matching
        /// entry wins. Blank input returns null.
        /// </summary>
        public static string[] ParseNamedList(string name, string value)
        {
            if (StringUtil.SB(value))
                return null;
            string[] entries = JsonUtil.H(value, ";");
            foreach (string entry in entries)
            {
                string key = JsonUtil.H(entry, "=")[0];
                string list = JsonUtil.H(entry, "=")[1];
                if (key.ToLower().Equals(name.ToLower()))
                {
                    return JsonUtil.H(list, ",");
                }
            }
            // Non-blank input with no entry for name gives an empty array, which is not the same
            // as the null returned for blank input.
            return new string[0];
        }

        /// <summary>
        /// Blank input yields an empty array. Otherwise the text is split on commas by StringUtil.q
        /// with its true flag.
        /// </summary>
        public static string[] SplitList(string value)
        {
            return StringUtil.SB(value) ? new string[0] : StringUtil.q(value, true, ',');
        }

        /// <summary>
        /// Returns the first candidate for which columns.P is true. A null array or no match leaves
        /// "*", the value the rest of the class reads as having no timestamp column.
        /// </summary>
        public static string PickSelectColumn(ColumnSet columns, string[] candidates)
        {
            string result = "*";
            if (candidates != null)
            {
                foreach (string candidate in candidates)
                {
                    if (columns.P(candidate))
                    {
                        result = candidate;
                    }
                    if (!result.Equals("*"))
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// The per-table option wins outright. If it is set but lists nothing for this table,
        /// candidates is empty, the global TimestampColumns option is not consulted, and the result
        /// is "*".
        /// </summary>
        public static string ResolveColumn(ConnectionSettings host, string table)
        {
            string perTable = CommandCatalog.Options.U(OptionKey.TableTimestampColumns);
            string[] candidates = null;
            if (!StringUtil.SB(perTable))
            {
                candidates = ParseNamedList(table, perTable);
            }
            else
                candidates = SplitList(CommandCatalog.Options.U(OptionKey.TimestampColumns));
            return PickSelectColumn(host.i((string)null, (string)null, table), candidates);
        }

        /// <summary>
        /// Requires each name in PrimaryKeys to appear somewhere in the lowercased SelectList text,
        /// checked by substring. A select list of exactly "*" passes without checks.
        /// </summary>
        private void ValidatePrimaryKeys()
        {
            string select = SelectList.ToString().ToLower();
            if (!select.Equals("*"))
            {
                using (ItemEnumerator<string> keys = PrimaryKeys.U())
                {
                    while (keys.MoveNext())
                    {
                        string key = keys.Current;
                        if (!select.Contains(key.ToLower()))
                            throw new CacheException("ReplicationException", "You must SELECT the primary key '" + key + "' to replicate this table.");
                    }
                }
            }
        }

        /// <summary>
        /// Appends the quoted column, then an alias when renaming applies, and returns that alias.
        /// Example: "CustomerName" with keepVowels false becomes "CstmrNm", giving "CustomerName"
        /// AS "CstmrNm" in the quoter's form, before any cut by maxLength.
        /// </summary>
        public static string AppendColumn(TextBuilder builder, string column, int maxLength, bool keepVowels)
        {
            if (builder.E() > 0)
                builder.Ic(",");
            builder.Ic(IdentifierQuoter.bnm.K(column));
            bool aliased = false;
            if (!keepVowels)
            {
                foreach (string vowel in Vowels)
                {
                    column = column.Replace(vowel, "");
                }
                aliased = true;
            }
            // The length cut applies to the name after vowel removal, so stripping can bring a
            // name under maxLength.
            if (maxLength != -1 && column.Length > maxLength)
            {
                column = JsonUtil.t(column, 0, maxLength);
                aliased = true;
            }
            if (aliased)
                builder.Ic(" AS ").Ic(IdentifierQuoter.bnm.K(column));
            // The return value is the final alias, or the unchanged name when no alias was
            // written.
            string alias = column;
            return alias;
        }

        /// <summary>
        /// Renders the source query's select items, separated by ", ". Function calls and computed
        /// items keep their own aliases, while plain columns and their aliases follow
        /// AppendColumn's vowel and length rules whenever keepVowels is false or maxLength is not
        /// -1.
        /// </summary>
        public static void AppendSelectList(Query query, TextBuilder builder, IdentifierQuoter quoter, ColumnInfo[] columns, int maxLength, bool keepVowels)
        {
            bool separate = false;
            using (ExpressionCursor<ISelectItem> items = query.hT().g())
            {
                while (items.MoveNext())
                {
                    ISelectItem item = items.Current;
                    if (separate)
                        builder.Ic(", ");
                    if (item is FunctionCall)
                    {
                        builder.Ic(item);
                        if (item.K() != null && !item.K().Equals(""))
                            builder.Ic(" AS ").Ic(quoter.K(item.K()));
                    }
                    else if (item is ComputedSelectItem)
                    {
                        builder.Ic(ExpressionFormatter.S(item.l())).Ic(" AS ").Ic(quoter.K(item.K()));
                    }
                    else
                    {
                        if (item.g().Equals("*"))
                        {
                            // A "*" item is expanded into every entry of columns only when
                            // renaming is on, so that each name can get its own alias. Otherwise
                            // "*" is kept literally.
                            if (!keepVowels || maxLength != -1)
                            {
                                foreach (ColumnInfo column in columns)
                                {
                                    AppendColumn(builder, column.V(), maxLength, keepVowels);
                                }
                            }
                            else
                                builder.Ic(item.g());
                        }
                        else if (keepVowels && maxLength == -1 || item.K() != null && !item.K().Equals("") && !item.K().Equals(item.g()))
                            builder.Ic(quoter.K(item.g()));
                        else
                        {
                            // An item without a distinct alias is renamed directly by AppendColumn
                            // on a scratch builder, whose text is then appended.
                            TextBuilder column = new TextBuilder();
                            AppendColumn(column, item.g(), maxLength, keepVowels);
                            builder.Ic(column);
                        }
                        // A distinct alias is passed through AppendColumn on a throwaway builder,
                        // so it gets the same vowel and length rules, and only the returned name
                        // is used.
                        if (item.K() != null && !item.K().Equals("") && !item.K().Equals(item.g()))
                        {
                            if (!keepVowels || maxLength != -1)
                            {
                                string alias = AppendColumn(new TextBuilder(), item.K(), maxLength, keepVowels);
                                builder.Ic(" AS ").Ic(quoter.K(alias));
                            }
                            else
                                builder.Ic(" AS ").Ic(quoter.K(item.K()));
                        }
                    }
                    separate = true;
                }
            }
        }

        /// <summary>
        /// Same walk as AppendSelectList but with no renaming: "*" stays literal, names are only
        /// quoted, and aliases are kept as written.
        /// </summary>
        public static void AppendAllColumns(Query query, TextBuilder builder, IdentifierQuoter quoter)
        {
            bool separate = false;
            using (ExpressionCursor<ISelectItem> items = query.hT().g())
            {
                while (items.MoveNext())
                {
                    ISelectItem item = items.Current;
                    if (separate)
                        builder.Ic(", ");
                    if (item is FunctionCall)
                    {
                        builder.Ic(item);
                        if (item.K() != null && !item.K().Equals(""))
                            builder.Ic(" AS ").Ic(quoter.K(item.K()));
                    }
                    else if (item is ComputedSelectItem)
                    {
                        builder.Ic(ExpressionFormatter.S(item.l())).Ic(" AS ").Ic(quoter.K(item.K()));
                    }
                    else
                    {
                        if (item.g().Equals("*"))
                            builder.Ic(item.g());
                        else
                            builder.Ic(quoter.K(item.g()));
                        if (item.K() != null && !item.K().Equals("") && !item.K().Equals(item.g()))
                            builder.Ic(" AS ").Ic(quoter.K(item.K()));
                    }
                    separate = true;
                }
            }
        }

        /// <summary>
        /// Includes y and both letter cases, and AppendColumn removes each of them when keepVowels
        /// is false.
        /// </summary>
        private static string[] Vowels = { "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y" };
    }
}

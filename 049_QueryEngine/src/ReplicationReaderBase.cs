/*
 * Reads PostgreSQL logical replication changes for one table from a named slot through
 * pg_logical_slot_peek_changes, which leaves the changes in place; only ConsumeOldChanges removes
 * any. GetChangeRange resolves the slot's decoding plugin once, then looks up the first and last
 * pending transaction ids and caches them per table key until ReleaseRange drops them. GetChanges
 * takes the caller's saved xid, or else the cached begin xid, and finds a start LSN from it. It
 * asks the subclass's BuildChangeQuery for the plugin-specific query and wraps the open result in
 * a LogicalChangeReader with a matching decoder. ReleaseRange first advances the slot past changes
 * older than five days that come before the checkpoint transaction.
 */
namespace QueryEngine
{
    internal abstract class ReplicationReaderBase : ICdcSource
    {
        /// <summary>
        /// Connection used for every slot query; each query gets its own executor handle from
        /// CreateQueryExecutor.
        /// </summary>
        protected internal ConnectionOptions2 Database;
        /// <summary>
        /// Name of the replication slot; GetChangeRange rejects it when StringUtil.yv reports true,
        /// and it passes through EscapeLiteral before entering any query.
        /// </summary>
        protected internal string SlotName;
        private AdapterOptions options;
        /// <summary>
        /// Looked up from pg_replication_slots on the first GetChangeRange and then kept;
        /// ConsumeOldChanges reads it without looking it up, so it uses whatever an earlier
        /// GetChangeRange stored.
        /// </summary>
        protected internal string DecodingPlugin;
        /// <summary>
        /// Subclasses supply the plugin-specific change query; startLsn is null when the start
        /// transaction had no row in the slot.
        /// </summary>
        protected internal abstract string BuildChangeQuery(string slotName, QueryField table, string plugin, string startLsn);
        /// <summary>
        /// Per-table CdcRange cache keyed by BuildRangeKey; entries stay until ReleaseRange removes
        /// them, so repeated reads of a table reuse the xids found first.
        /// </summary>
        private HeaderCollection rangeCache = new HeaderCollection();
        public ReplicationReaderBase(ConnectionOptions2 database, string slotName, AdapterOptions adapterOptions)
        {

            Database = database;
            SlotName = slotName;
            this.options = adapterOptions;
        }

        /// <summary>
        /// Returns a table's xid range and runs the slot queries only on the first call for its
        /// key. The order matters: the slot name is checked, then the plugin is resolved and
        /// checked, then the first xid is peeked, then the last xid; the range is cached before it
        /// is returned.
        /// </summary>
        public CdcRange GetChangeRange(string catalog, string schema, string table)
        {
            DbConnection2 reader = null;

            ConnectionHandle handle = null;
            
            bool flag = !StringUtil.yv(this.SlotName);
            if (!flag)
            {
                throw new SinkException("[PGSQL CDC]", "The 'LogicalReplicationSlot' property cannot be empty");
            }

            flag = !(this.DecodingPlugin == null);
            if (!flag)
            {
                try
                {
                    // If the slot has no row, DecodingPlugin stays null and this lookup runs again
                    // on the next call.
                    string pluginQuery = "select plugin from pg_replication_slots where slot_name = '" + EscapeLiteral(SlotName) + "'";
                    handle = this.Database.CreateQueryExecutor(new SessionContext(SqlText.g(pluginQuery), 1));
                    reader = this.Database.ExecuteQuery(handle, null, 8);
                    flag = !reader.Read();
                    if (!flag)
                    {
                        DecodingPlugin = (string)reader.GetValue(0);
                    }
                }
                catch (System.Exception ex)
                {
                    // Any failure is rethrown as a SinkException that carries the original
                    // exception; the finally block still closes the reader and the handle.
                    throw new SinkException("[PGSQL CDC]", "Failed to get the plugin, error: " + StringUtil.vb(ex), ex);
                }
                finally
                {
                    // The reader and the handle are released separately, each in its own try, so a
                    // failure on one neither stops the other nor replaces the exception already in
                    // flight.
                    flag = reader == null;
                    if (!flag)
                    {
                        try
                        {
                            reader.Close();
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    flag = handle == null;
                    if (!flag)
                    {
                        try
                        {
                            handle.KU();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }

            flag = !StringUtil.yv(this.DecodingPlugin);
            if (!flag)
            {
                throw new SinkException("[PGSQL CDC]", "The decoding plugin of slot cannot be empty");
            }

            // Only test_decoding and wal2json pass this StringUtil.Qn check; any other plugin
            // stops here, before a range is cached.
            flag = StringUtil.Qn(this.DecodingPlugin, "test_decoding") || StringUtil.Qn(this.DecodingPlugin, "wal2json");
            if (!flag)
            {
                throw new SinkException("[PGSQL CDC]", "Unsupported decoding plugin: " + this.DecodingPlugin);
            }

            // The key is built from the arguments as received; GetChanges passes the QueryField's
            // schema, table and column names into the catalog, schema and table positions.
            string key = this.BuildRangeKey(catalog, schema, table);
            flag = this.rangeCache.ContainsKey((object)key);
            if (!flag)
            {
                CdcRange range = new CdcRange();
                range.Schema = schema;
                range.Table = table;

                try
                {
                    // The first row the peek returns gives the begin xid; the slot's contents are
                    // not changed.
                    string firstXidQuery = "select xid from pg_logical_slot_peek_changes('" + EscapeLiteral(this.SlotName) + "', NULL, NULL) limit 1";
                    handle = this.Database.CreateQueryExecutor(new SessionContext(SqlText.g(firstXidQuery), 1));
                    reader = this.Database.ExecuteQuery(handle, null, 8);
                    flag = !reader.Read();
                    if (!flag)
                    {
                        range.BeginXid = (string)reader.GetValue(0);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new SinkException("[PGSQL CDC]", "Failed to get the CDC info, error: " + StringUtil.vb(ex), ex);
                }
                finally
                {
                    flag = reader == null;
                    if (!flag)
                    {
                        try
                        {
                            reader.Close();
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    flag = handle == null;
                    if (!flag)
                    {
                        try
                        {
                            handle.KU();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                try
                {
                    // When yv reports true for the begin xid, both ends become "-1" and no second
                    // query runs; GetCdcState and ConsumeOldChanges each test for "-1".
                    flag = !StringUtil.yv(range.BeginXid);
                    if (!flag)
                    {
                        range.BeginXid = "-1";
                        range.EndXid = range.BeginXid;
                    }
                    else
                    {
                        // Ordering by lsn descending takes the transaction of the newest pending
                        // change as the end xid.
                        string lastXidQuery = "select xid from pg_logical_slot_peek_changes('" + EscapeLiteral(SlotName) + "', NULL, NULL) order by lsn desc limit 1";
                        handle = this.Database.CreateQueryExecutor(new SessionContext(SqlText.g(lastXidQuery), 1));
                        reader = this.Database.ExecuteQuery(handle, null, 8);
                        flag = !reader.Read();
                        if (!flag)
                        {
                            range.EndXid = (string)reader.GetValue(0);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    throw new SinkException("[PGSQL CDC]", "Failed to get the CDC info, error: " + StringUtil.vb(ex), ex);
                }
                finally
                {
                    flag = reader == null;
                    if (!flag)
                    {
                        try
                        {
                            reader.Close();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    flag = handle == null;
                    if (!flag)
                    {
                        try
                        {
                            handle.KU();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                // This line is logged once per cached key, because the block runs only when the
                // key is not yet cached.
                this.Log("Query CDC information completed. Begin xid: " + range.BeginXid + ", End xid: " + range.EndXid, RealDbConnectionBase.InfoLogLevel);
                rangeCache.C(key, range);
            }

            CdcRange result = (CdcRange)this.rangeCache.M((object)key);
            return result;
        }
        public void OnCheckpoint(object checkpoint, object state)
        {
        }
        /// <summary>
        /// Both xid getters go through GetChangeRange, so on first use they can trigger the slot
        /// queries and the plugin check.
        /// </summary>
        public string GetBeginXid(string catalog, string schema, string table)
        {
            string xid = this.GetChangeRange(catalog, schema, table).BeginXid;
            return xid;
        }
        public string GetEndXid(string catalog, string schema, string table)
        {
            string xid = this.GetChangeRange(catalog, schema, table).EndXid;
            return xid;
        }
        /// <summary>
        /// The same column name is returned for every table.
        /// </summary>
        public string GetXidColumnName(string catalog, string schema, string table)
        {
            string columnName = "xid";
            return columnName;
        }
        /// <summary>
        /// Opens a reader over a table's pending changes. It loads the table's columns and cached
        /// range, works out which columns the request projects and picks the start transaction. It
        /// then finds that transaction's last LSN and runs the subclass query from there; on
        /// success the open handle and reader belong to the returned LogicalChangeReader.
        /// </summary>
        public virtual DbConnection2 GetChanges(ConnectionHandle request, DataValueCollection state)
        {
            // The QueryField comes from the request chain ending in bs(); its schema, table and
            // column names are used throughout this method.
            QueryField table = request.Ke().k().Z().bs();
            ColumnMetadata[] tableColumns = this.Database.GetColumns(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
            CdcRange range = this.GetChangeRange(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());

            bool flag;
            ColumnMetadata[] selectedColumns = null;
            ColumnList<ColumnBase> projection = request.Ke().k().Z().bF();
            // When the projection is null or has no entries, selectedColumns stays null.
            flag = (projection == null) || !((projection.C() > 0));
            if (flag == false)
            {
                // A lone ColumnProjection entry selects every table column, in table order.
                flag = projection.C() != 1 || !((projection.t(0) is ColumnProjection));
                if (flag == false)
                {
                    selectedColumns = tableColumns;
                }
                else
                {
                    // Otherwise each entry is matched by name against the table's columns; an
                    // entry with no match leaves null at its position.
                    selectedColumns = new ColumnMetadata[projection.C()];
                    for (int index = 0; index < selectedColumns.Length; index++)
                    {
                        ColumnBase column = projection.t(index);
                        // A ColumnProjection mixed in with other entries raises a SinkException.
                        flag = !((column is ColumnProjection));
                        if (flag == false)
                        {
                            throw new SinkException("[PGSQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + table.GetQualifiedName());
                        }
                        string columnName = column.h();


                        ColumnMetadata[] candidates = tableColumns;
                        for (int position = 0; position < candidates.Length; position++)
                        {
                            ColumnMetadata candidate = candidates[position];
                            // Names are compared with StringUtil.Qn against the display name, and
                            // the first match wins.
                            flag = (!StringUtil.Qn(candidate.GetDisplayName(), columnName));
                            if (flag == false)
                            {
                                selectedColumns[index] = candidate;
                                break;
                            }
                        }

                    }

                }
            }


            string beginXid = null;
            // A saved state takes priority: its first value becomes the start xid when it exists
            // and yv reports false for it; otherwise the range's begin xid is used.
            flag = (state != null) && (state.C() != 0) && (state.t(0) != null) && (!StringUtil.yv((string)state.t(0).a()));
            if (!flag)
            {
                beginXid = range.BeginXid;
            }
            else
            {
                beginXid = (string)state.t(0).a();
            }
            // Without a begin xid or a complete request chain, no query runs; an empty
            // LogicalChangeReader with no handle, reader or decoder is returned.
            flag = (range.BeginXid != null) && (request != null) && (request.Ke() != null) && (request.Ke().k() != null) && (request.Ke().k().Z() != null);
            if (!flag)
            {
                DbConnection2 emptyReader = new LogicalChangeReader(selectedColumns, tableColumns, null, null, null);
                return emptyReader;
            }
            else
            {


                string startLsn = null;
                DbConnection2 reader = null;
                ConnectionHandle handle = null;
                try
                {
                    long parsedXid;
                    // The xid is concatenated into the SQL text, so only a value that parses as a
                    // long goes on; anything else raises a SinkException, which the catch below
                    // wraps once more.
                    if (!long.TryParse(beginXid, out parsedXid))
                    {
                        throw new SinkException("[PGSQL CDC]", "Invalid transaction id: " + beginXid);
                    }
                    // The newest LSN of the start transaction becomes the lower bound, so the
                    // change query returns only rows after that whole transaction; if there is no
                    // row, BuildChangeQuery receives null.
                    string lsnQuery = "select lsn from pg_logical_slot_peek_changes('" + EscapeLiteral(SlotName) + "', NULL, NULL) where xid=" + beginXid + " order by lsn desc limit 1";
                    handle = this.Database.CreateQueryExecutor(new SessionContext(SqlText.g(lsnQuery), 1));
                    reader = this.Database.ExecuteQuery(handle, null, 8);
                    flag = !reader.Read();
                    if (!flag)
                    {
                        startLsn = (string)reader.GetValue(0);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new SinkException("[PGSQL CDC]", "Failed to get the log lsn, error: " + StringUtil.vb(ex), ex);
                }
                finally
                {
                    flag = reader == null;
                    if (!flag)
                    {
                        try
                        {
                            reader.Close();
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    flag = handle == null;
                    if (!flag)
                    {
                        try
                        {
                            handle.KU();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                // TestDecodingDecoder receives the length of the same prefix the test_decoding
                // query filters on; for example "table public.orders: " is 21 characters when
                // neither name is quoted.
                string prefix = "table " + this.QuoteIdentifier(table.GetTableName()) + "." + this.QuoteIdentifier(table.GetColumnName()) + ": ";
                string changeQuery = null;
                ChangeDecoder decoder = null;
                flag = !StringUtil.Qn(this.DecodingPlugin, "test_decoding");
                if (!flag)
                {
                    changeQuery = BuildChangeQuery(SlotName, table, this.DecodingPlugin, startLsn);
                    decoder = new TestDecodingDecoder(prefix.Length);
                }
                else
                {
                    flag = !StringUtil.Qn(this.DecodingPlugin, "wal2json");
                    if (!flag)
                    {
                        changeQuery = BuildChangeQuery(SlotName, table, this.DecodingPlugin, startLsn);
                        decoder = new Wal2JsonDecoder();
                    }
                }

                try
                {
                    handle = this.Database.CreateQueryExecutor(new SessionContext(SqlText.g(changeQuery), 1));
                    // On success the handle and reader are not closed here; the returned
                    // LogicalChangeReader holds them, and closing it is up to the caller.
                    reader = this.Database.ExecuteQuery(handle, null, 0);
                    DbConnection2 changeReader = new LogicalChangeReader(selectedColumns, tableColumns, handle, reader, decoder);
                    return changeReader;
                }
                catch (System.Exception ex)
                {
                    // On failure both are released here, each in its own try, before the exception
                    // is wrapped.
                    flag = reader == null;
                    if (!flag)
                    {
                        try
                        {
                            reader.Close();
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    flag = handle == null;
                    if (!flag)
                    {
                        try
                        {
                            handle.KU();
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    throw new SinkException("[PGSQL CDC]", "Failed to execute CDC replication, error: " + StringUtil.vb(ex), ex);
                }
            }
        }
        /// <summary>
        /// Consumes old slot changes first and then drops the cached range, so the next
        /// GetChangeRange for the table reads the xids from the slot again; if ConsumeOldChanges
        /// throws, the cached range is kept.
        /// </summary>
        public void ReleaseRange(string catalog, string schema, string table, object state)
        {
            this.ConsumeOldChanges(state);
            string key = this.BuildRangeKey(catalog, schema, table);
            bool flag = !this.rangeCache.ContainsKey((object)key);
            if (!flag)
            {
                this.rangeCache.Remove(key);
            }
        }
        public bool IsEnabled()
        {
            bool result = true;
            return result;
        }
        public bool IsSupported()
        {
            bool result = true;
            return result;
        }
        public bool RequiresReset()
        {
            bool result = false;
            return result;
        }
        /// <summary>
        /// A null state gives SecondaryIsolation and a begin xid of "-1" gives TertiaryIsolation.
        /// Otherwise the result is SecondaryIsolation when state isn't "-1" and the StringUtil.Qj
        /// value of the begin xid minus that of the state exceeds 1, and DefaultIsolation in all
        /// other cases.
        /// </summary>
        public int GetCdcState(string catalog, string schema, string table, object state)
        {
            string beginXid;
            int result;
            bool flag = !(state == null);
            if (!flag)
            {
                result = RealDbConnectionBase.SecondaryIsolation;
            }
            else
            {
                beginXid = this.GetBeginXid(catalog, schema, table);
                flag = !beginXid.Equals("-1");
                if (!flag)
                {
                    result = RealDbConnectionBase.TertiaryIsolation;
                }
                else
                {
                    flag = !state.Equals("-1") && StringUtil.Qj(beginXid, 0) - StringUtil.Qj((string)state, 0) > 1;
                    if (!flag)
                    {
                        result = RealDbConnectionBase.DefaultIsolation;
                    }
                    else
                    {
                        result = RealDbConnectionBase.SecondaryIsolation;
                    }
                }
            }
            return result;
        }
        public void Reset()
        {
        }
        /// <summary>
        /// Lowercases catalog, schema and table and passes them to TextBuilder.NV, with "." after
        /// catalog and schema; catalog or schema is left out when yv reports true for it, and
        /// tables that differ only in case share one cache entry.
        /// </summary>
        private string BuildRangeKey(string catalog, string schema, string table)
        {
            TextBuilder builder = new TextBuilder();
            bool flag = StringUtil.yv(catalog);
            if (!flag)
            {
                builder.NV(catalog.ToLower()).NV(".");
            }

            flag = StringUtil.yv(schema);
            if (!flag)
            {
                builder.NV(schema.ToLower()).NV(".");
            }

            builder.NV(table.ToLower());
            
            string key = builder.ToString();
            return key;
        }
        /// <summary>
        /// Decides quoting byte by byte over StringUtil.vO's output for the name; the returned text
        /// is the original name, either unchanged or wrapped in double quotes.
        /// </summary>
        protected internal string QuoteIdentifier(string name)
        {
            bool needsQuotes = false;
            byte[] bytes = StringUtil.vO(name);
            byte[] buffer = bytes;
            {
                int index = 0;
                while (index < buffer.Length)
                {
                    byte current = buffer[index];
                    // Bytes 97–122 and 95 are allowed at any position and 48–57 only after the
                    // first; any other byte, such as 65 anywhere or 48 at position 0, forces
                    // quoting.
                    bool safe = (current >= 97 && current <= 122) || current == 95
                        || (index > 0 && current >= 48 && current <= 57);
                    if (!safe)
                    {
                        needsQuotes = true;
                        break;
                    }
                    index++;
                }
            }
            string result = needsQuotes ? "\"" + name + "\"" : name;
            return result;
        }
        /// <summary>
        /// Doubles each single quote so the value fits inside a '...' SQL literal, for example
        /// o'brien becomes o''brien; null is returned as null.
        /// </summary>
        protected internal string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Finds the newest LSN whose extracted commit timestamp is more than five days old and
        /// that lies before the checkpoint transaction's last change. It then calls
        /// pg_logical_slot_get_changes up to that LSN, which removes those changes from the slot
        /// for good. A null, "" or "-1" state does nothing.
        /// </summary>
        private void ConsumeOldChanges(object state)
        {
            bool flag = !(state == null);
            if (!flag)
            {
                return;
            }

            string stateText = (string)state;
            flag = !(stateText.Equals("")) && !(stateText.Equals("-1"));
            if (flag)
            {
                string oldLsn = null;
                ConnectionHandle handle = null;
                DbConnection2 reader = null;
                long checkpointXid;
                // If the state text doesn't parse, TryParse leaves checkpointXid at 0 and the
                // filter uses that value.
                long.TryParse(stateText, out checkpointXid);
                // The filter keeps only LSNs below the checkpoint transaction's last change, so
                // nothing at or after the checkpoint is consumed.
                string checkpointFilter = " AND lsn < (SELECT max(lsn) FROM pg_logical_slot_peek_changes('" + EscapeLiteral(this.SlotName) + "', NULL, NULL) WHERE xid=" + checkpointXid + ")";
                try
                {
                    string oldChangesQuery = null;
                    flag = !StringUtil.Qn(this.DecodingPlugin, "test_decoding");
                    if (!flag)
                    {
                        // For test_decoding only COMMIT rows are read; the regex SUBSTRING takes
                        // the date and time after "at ", and the result is compared as text with
                        // CURRENT_TIMESTAMP minus five days cast to varchar.
                        oldChangesQuery = "SELECT lsn, xid, timestamp FROM (SELECT lsn, xid, SUBSTRING(data, 'at (\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) (00|[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') AS timestamp FROM pg_logical_slot_peek_changes('" + EscapeLiteral(this.SlotName) + "', NULL, NULL, 'include-timestamp', 'true') WHERE data LIKE 'COMMIT%') AS S WHERE timestamp < (CURRENT_TIMESTAMP + INTERVAL '-5 day')::varchar" + checkpointFilter + " ORDER BY lsn desc limit 1;";
                    }
                    else
                    {
                        flag = !StringUtil.Qn(this.DecodingPlugin, "wal2json");
                        if (!flag)
                        {
                            // For wal2json the date and time are taken from the "timestamp" JSON
                            // field of every row, not from COMMIT lines.
                            oldChangesQuery = "SELECT lsn, xid, timestamp FROM (SELECT lsn, xid, SUBSTRING(data, '\"timestamp\":\"(\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) (00|[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') AS timestamp FROM pg_logical_slot_peek_changes('" + EscapeLiteral(this.SlotName) + "', NULL, NULL, 'include-timestamp', 'true')) AS S WHERE timestamp < (CURRENT_TIMESTAMP + INTERVAL '-5 day')::varchar" + checkpointFilter + " ORDER BY lsn desc limit 1;";
                        }
                    }

                    handle = this.Database.CreateQueryExecutor(new SessionContext(SqlText.g(oldChangesQuery), 1));
                    reader = this.Database.ExecuteQuery(handle, null, 8);
                    flag = !reader.Read();
                    if (!flag)
                    {
                        oldLsn = (string)reader.GetValue(0);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new SinkException("[PGSQL CDC]", "Failed to query changes older than 5 days, error: " + StringUtil.vb(ex), ex);
                }
                finally
                {
                    flag = reader == null;
                    if (!flag)
                    {
                        try
                        {
                            reader.Close();
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    flag = handle == null;
                    if (!flag)
                    {
                        try
                        {
                            handle.KU();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                // If no change is old enough, there is nothing to consume.
                flag = !(oldLsn == null);
                if (!flag)
                {
                    return;
                }

                // Unlike the peek calls, pg_logical_slot_get_changes removes the returned changes
                // from the slot up to oldLsn; the row read back is not used further.
                string consumeQuery = "select lsn from pg_logical_slot_get_changes('" + EscapeLiteral(this.SlotName) + "', '" + EscapeLiteral(oldLsn) + "', NULL) order by lsn desc limit 1";
                try
                {
                    handle = this.Database.CreateQueryExecutor(new SessionContext(SqlText.g(consumeQuery), 1));
                    reader = this.Database.ExecuteQuery(handle, null, 8);
                    flag = !reader.Read();
                    if (!flag)
                    {
                        string consumedLsn = (string)reader.GetValue(0);
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure here is only logged as a warning, so ReleaseRange still goes on to
                    // drop the cached range.
                    this.Log("Failed to consume slot changes, error: " + StringUtil.vb(ex), RealDbConnectionBase.WarningLogLevel);
                }
                finally
                {
                    flag = reader == null;
                    if (!flag)
                    {
                        try
                        {
                            reader.Close();
                        }
                        catch (System.Exception)
                        {
                        }
                    }

                    flag = handle == null;
                    if (!flag)
                    {
                        try
                        {
                            handle.KU();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes with the "[PGSQL CDC]" tag when both the options and its logger exist; otherwise
        /// the message is dropped.
        /// </summary>
        public void Log(string message, int level)
        {
            bool flag = this.options == null || this.options.GetLogger() == null;
            if (!flag)
            {
                this.options.GetLogger().LogText(level, "[PGSQL CDC]", message);
            }
        }
    }
}

/*
 * Keeps a timed record of tables copied into a cache session, keyed by lower-cased table name, and
 * serves queries from that session. Run serializes every call under one static lock and takes the
 * session from the command's connection manager. ExecuteCached asks EnsureCached for a usable
 * copy, which reuses an unexpired entry in mode 0 and otherwise calls Populate to copy or delete
 * rows. Populate adds an entry only when rows were affected, AddEntry starts the cleanup timer,
 * and Evict drops entries and calls Clear, which stops the timer once no entries remain.
 */
using System;

namespace QueryEngine {
    internal class QueryResultCache {
        private bool useConfiguredSize = true;

        /// <summary>
        /// Used as the timeout only while useConfiguredSize is false.
        /// </summary>
        private int defaultTimeout = -1;

        private SyncHashtable<string, TimeoutWatch> entries = new SyncHashtable<string, TimeoutWatch>();

        private CacheCleanupTimer cleanupTimer = null;

        private QueryResultCache()
        {
            cleanupTimer = new CacheCleanupTimer(this);
        }

        /// <summary>
        /// Runs mode 1, which evicts the table; every exception is swallowed, so removal never
        /// throws to the caller.
        /// </summary>
        public void Remove(string tableName)
        {
            try {
                Run(1, tableName);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Copies keys from a snapshot enumerator, so the cleanup timer can loop over them while
        /// entries change.
        /// </summary>
        public string[] GetKeys()
        {
            ItemList<string> keys = new ItemList<string>();

            KeyEnumerator enumerator = entries.GetKeySnapshot();

            while (enumerator.NN()) {
                keys.Add((string) enumerator.NP());
            }

            return keys.ToArrayOf(typeof(string));
        }

        public TimeoutWatch GetEntry(string tableName)
        {
            return entries.Get(tableName.ToLower());
        }

        private bool Contains(string tableName)
        {
            return entries.ContainsKey(tableName.ToLower());
        }

        /// <summary>
        /// Returns false without touching entries when there is no source or the query has no S()
        /// part.
        /// </summary>
        private bool Populate(IExecutionSource source, int mode, QueryCommandBase command, int timeout)
        {
            if (source == null) {
                return false;
            }

            CommandParameter query = command.GetQuery();

            if (query.S() == null) {
                return false;
            }

            string tableName = query.S().fu().A();

            string schemaName = query.S().fu().V();

            IResultCursor cursor = null;

            DataReader reader = null;

            int rowCount = 0;

            try {
                // Mode 3 builds a DeleteSelect from the query's U() parts and counts affected
                // rows, but only when ColumnSpecFactory.A accepts the source and table; otherwise
                // the count is 0.
                if (mode == 3) {
                    if (ColumnSpecFactory.A(source, new TableInfo(tableName))) {
                        DbObject target = query.U();

                        DeleteSelect delete = new DeleteSelect(null);

                        delete.KP(target.fu());

                        delete.Kr(target.fw());

                        cursor = source.oG(new DbRequest(CommandParameter.A(SqlDialect.U().mt(delete)), 1));

                        reader = source.lu(cursor, command.GetParameters(), 0);

                        rowCount = reader.RowCount();
                    } else {
                        rowCount = 0;
                    }
                } else {
                    int executionFlags = 58;
                    int useCachedTable = 0;

                    CommandParameter statement;

                    // Mode 2 caches the query's own rendered SQL. Other modes cache the whole
                    // table, so schema dbo and table Orders give CACHE SELECT * FROM
                    // [dbo].[Orders], and a schema for which StringUtil.wF holds is left out.
                    if (mode == 2) {
                        statement = CommandParameter.A("CACHE " + SqlDialect.U().mt(query.U()));
                    } else {
                        string[] parts = new string[5];

                        parts[0] = "CACHE SELECT * FROM ";

                        parts[1] = !StringUtil.wF(schemaName) ? "[" + schemaName + "]." : "";
                        parts[2] = "[";
                        parts[3] = tableName;
                        parts[4] = "]";

                        statement = CommandParameter.A(string.Concat(parts));

                        useCachedTable = 1;
                    }

                    CacheStatementExecutor executor = new CacheStatementExecutor(false);

                    executor.Initialize(command.GetConnection());

                    executor.SetQuery(statement);

                    executor.SetPosition(1);

                    executor.RefreshResultName();

                    executor.SetDataAccess(source);

                    executor.Options.T = executionFlags;

                    executor.Options.W = useCachedTable;

                    executor.Options.m = 0;

                    reader = executor.Execute(command.GetParameters());

                    rowCount = reader.RowCount();
                }
            } finally {
                // Cleanup errors are swallowed so they cannot replace an exception from the
                // statement itself.
                if (reader != null) {
                    try {
                        reader.Close();
                    } catch (Exception) {
                    }
                }

                if (cursor != null) {
                    try {
                        cursor.Reset();
                    } catch (Exception) {
                    }
                }
            }

            // When no rows were affected, any old entry is evicted and false is returned, so the
            // caller gets no cached result.
            if (rowCount <= 0) {
                Evict(source, tableName);

                return false;
            }

            AddEntry(tableName, timeout);

            return true;
        }

        /// <summary>
        /// Put replaces any older entry for the table with a new watch, and Start returns at once
        /// when the timer is already running.
        /// </summary>
        private void AddEntry(string tableName, int timeout)
        {
            entries.Put(tableName.ToLower(), new TimeoutWatch(timeout));

            cleanupTimer.Start();
        }

        /// <summary>
        /// The lock is static, so it serializes all instances. Mode 1 only evicts and uses the
        /// existing holder without creating one; every other mode creates the holder if needed and
        /// runs through ExecuteCached.
        /// </summary>
        private object Run(int mode, object state)
        {
            lock (syncRoot) {
                QueryCommandBase command = (QueryCommandBase) state;

                CacheConnectionManager manager = command.GetConnection().GetConnectionInfo();

                IExecutionSource source;
                if (mode == 1) {
                    source = manager.GetConnectionHolder(false).GetConnection();

                    string tableName = (string) state;

                    Evict(source, tableName);

                    return null;
                }

                source = manager.GetConnectionHolder(true).GetConnection();

                return ExecuteCached(source, mode, state);
            }
        }

        /// <summary>
        /// Returns null when no usable copy exists, or when running the query on the cache session
        /// throws. In the second case it also evicts the table, so the next call repopulates it.
        /// </summary>
        private object ExecuteCached(IExecutionSource source, int mode, object state)
        {
            QueryCommandBase command = (QueryCommandBase) state;

            CommandParameter query = command.GetQuery();

            string tableName = query.S().A();

            if (!EnsureCached(source, command, mode)) {
                return null;
            }

            try {
                return source.lu(source.oG(new DbRequest(query, 1)), command.GetParameters(), 0);
            } catch (Exception) {
                Evict(source, tableName);

                return null;
            }
        }

        /// <summary>
        /// If ColumnSpecFactory.I throws while removing the table, every entry is cleared, not only
        /// this one; in both cases the key is then removed. Whenever the map ends up empty, Clear
        /// also stops the timer, even when the key was never present.
        /// </summary>
        private void Evict(IExecutionSource source, string tableName)
        {
            if (source == null) {
                return;
            }

            if (entries.ContainsKey(tableName.ToLower())) {
                try {
                    ColumnSpecFactory.I(source, new TableInfo(tableName));
                } catch (Exception) {
                    Clear();
                }
                entries.Remove(tableName.ToLower());
            }

            if (entries.GetCount() <= 0) {
                Clear();
            }
        }

        /// <summary>
        /// The timeout is the configured query cache size while useConfiguredSize is true. Only
        /// mode 0 can reuse an entry, and only one that has not timed out after that timeout. A
        /// timed-out entry is evicted first, and every other mode repopulates.
        /// </summary>
        private bool EnsureCached(IExecutionSource source, QueryCommandBase command, int mode)
        {
            ColumnSet statement = command.GetQuery().S();

            DataConnection owner = command.GetConnection();

            CacheConnectionManager manager = owner.GetConnectionInfo();

            int timeout = useConfiguredSize ? manager.GetQueryCacheSize() : defaultTimeout;

            if (mode == 0 && Contains(statement.A())) {
                TimeoutWatch entry = GetEntry(statement.A());

                if (!entry.IsTimedOutAfter(timeout)) {
                    return true;
                }

                Evict(source, statement.A());
            }

            return Populate(source, mode, command, timeout);
        }

        private void Clear()
        {
            // The timer is stopped here and restarted by the next AddEntry.
            cleanupTimer.Stop();

            entries.Clear();
        }

        private static object syncRoot = new object();
    }
}

/*
 * Keeps a per-table cache of statement results and tracks each cached table in a lowercased-name
 * table of CacheEntry items. Execute takes the shared lock and sends mode 1 to DropEntry. Other
 * modes go to ExecuteCached, which uses EnsureLoaded to reuse an unexpired entry or call LoadTable
 * to rebuild the table before running the statement. DropEntry removes the table and its entry.
 * When no entries remain, or a drop fails, Reset clears the sweeper and every entry.
 */
using System;
using System.Runtime;

namespace QueryEngine
{
    internal class StatementCache
    {
        private StatementCache()
        {
            sweeper = new CacheSweeper(this);
        }
        /// <summary>
        /// Exceptions from Execute are swallowed, so callers never see a failure.
        /// </summary>
        public void Evict(string tableName)
        {
            try
            {
                Execute(1, tableName);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Copies the keys under the shared lock, so the array is a snapshot that later cache
        /// changes do not alter.
        /// </summary>
        public string[] GetKeys()
        {
            TypedList<string> keys = new TypedList<string>();
            lock (syncRoot)
            {
                AttributeEnumerator enumerator = entries.GetKeyList();
                while (enumerator.UK())
                {
                    keys.Add((string)enumerator.UH());
                }
            }
            string[] result = keys.ToTypedArray(typeof(string));
            return result;
        }
        public CacheEntry GetEntry(string tableName)
        {
            // Keys are stored lowercased, so lookups match table names regardless of case.
            CacheEntry entry = entries.GetItem(tableName.ToLower());
            return entry;
        }
        private bool ContainsEntry(string tableName)
        {
            bool found = entries.ContainsKey(tableName.ToLower());
            return found;
        }
        /// <summary>
        /// Returns true only when the load produced at least one row. An empty or zero result drops
        /// any existing entry and returns false.
        /// </summary>
        private bool LoadTable(BaseProvider provider, int mode, StatementBase statement, int timeout)
        {
            bool flag = provider == null;
            if (flag)
            {
                return false;
            }
            SqlText sql = statement.g();
            flag = sql.Z() == null;
            if (flag)
            {
                return false;
            }
            string tableName = sql.Z().bs().u();
            string schemaName = sql.Z().bs().J();
            ConnectionHandle handle = null;
            DbConnection2 connection = null;
            int rowCount = 0;
            try
            {
                // Mode 3 runs a delete built from the query's source and condition, but only
                // against a table that already exists. Otherwise it counts zero rows.
                flag = mode == 3;
                if (flag)
                {
                    flag = TableHelper.TableExists(provider, new QueryField(tableName));
                    if (flag)
                    {
                        IQueryNode node = sql.B();
                        DeleteStatement2 delete = new DeleteStatement2((SqlDialect2)null);
                        delete.xr(node.bs());
                        delete.SetCondition(node.bx());
                        handle = provider.Pj(new SessionContext(SqlText.g(FormulaPrinter.C().MW(delete)), 1));
                        connection = provider.yj(handle, statement.S(), 0);
                        rowCount = connection.Hm();
                    }
                    else
                    {
                        rowCount = 0;
                    }
                }
                else
                {
                    int optionFlags = 58;
                    int selectAll = 0;
                    SqlText query;
                    if (mode == 2)
                    {
                        query = SqlText.g("CACHE " + FormulaPrinter.C().MW(sql.B()));
                    }
                    else
                    {
                        // For schema "dbo" and table "Orders" this yields "CACHE SELECT * FROM
                        // [dbo].[Orders]". The schema prefix is left out when StringUtil.yv flags
                        // the schema name.
                        query = SqlText.g("CACHE SELECT * FROM " + (!StringUtil.yv(schemaName) ? "[" + schemaName + "]." : "") + "[" + tableName + "]");
                        selectAll = 1;
                    }
                    CacheCommand command = new CacheCommand(false);
                    command.O(statement.k());
                    command.Initialize(query);
                    command.q(1);
                    command.Open();
                    command.SetTransaction(provider);
                    command.Options.R = optionFlags;
                    command.Options.T = selectAll;
                    command.Options.O = 0;
                    connection = command.oF(statement.S());
                    rowCount = connection.Hm();
                }
            }
            finally
            {
                // Each release runs in its own try, so a failing close of the connection still
                // lets the handle be released.
                flag = connection != null;
                if (flag)
                {
                    try
                    {
                        connection.HH();
                    }
                    catch (Exception)
                    {
                    }
                }
                flag = handle != null;
                if (flag)
                {
                    try
                    {
                        handle.KU();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            flag = rowCount > 0;
            if (!flag)
            {
                DropEntry(provider, tableName);
                return false;
            }
            AddEntry(tableName, timeout);
            return true;
        }
        private void AddEntry(string tableName, int timeout)
        {
            // Swap stores the new entry under the lowercased name, restarting its timeout from
            // now.
            entries.Swap(tableName.ToLower(), new CacheEntry(timeout));
            sweeper.E();
        }
        private object Execute(int mode, object argument)
        {
            // syncRoot is static, so the lock serializes cache work across every StatementCache
            // instance.
            lock (syncRoot)
            {
                StatementBase statement = (StatementBase)argument;
                TransactionPool pool = statement.k().HU();
                BaseProvider provider = null;
                switch (mode)
                {
                    // Mode 1 asks the pool with false and only drops the table. All other modes
                    // ask with true and go through the load-and-run path.
                    case 1:
                        provider = pool.d(false).Y();
                        string tableName = (string)argument;
                        DropEntry(provider, tableName);
                        return null;
                    default:
                        provider = pool.d(true).Y();
                        return ExecuteCached(provider, mode, argument);
                }
            }
        }
        private object ExecuteCached(BaseProvider provider, int mode, object argument)
        {
            StatementBase statement = (StatementBase)argument;
            SqlText sql = statement.g();
            string tableName = sql.Z().M();
            // Returns null without running the statement when the table could not be loaded or
            // came back empty.
            bool flag = EnsureLoaded(provider, statement, mode);
            if (!flag)
            {
                return null;
            }
            try
            {
                return provider.yj(provider.Pj(new SessionContext(sql, 1)), statement.S(), 0);
            }
            catch (Exception)
            {
                // A failed run drops the cached table so the next call rebuilds it.
                DropEntry(provider, tableName);
            }
            return null;
        }
        private void DropEntry(BaseProvider provider, string tableName)
        {
            // Does nothing when there is no provider.
            bool flag = provider == null;
            if (!flag)
            {
                flag = entries.ContainsKey(tableName.ToLower());
                if (flag)
                {
                    try
                    {
                        TableHelper.DropTable(provider, new QueryField(tableName));
                    }
                    catch (Exception)
                    {
                        // If the table cannot be dropped, the whole cache is reset, and the entry
                        // is still removed below.
                        this.Reset();
                    }
                    entries.RemoveItem(tableName.ToLower());
                }
                // Once the last entry is gone, Reset also stops tracking in the sweeper.
                flag = entries.GetCount() > 0;
                if (flag)
                {
                    return;
                }
                this.Reset();
            }
        }
        private bool EnsureLoaded(BaseProvider provider, StatementBase statement, int mode)
        {
            ColumnSource source = statement.g().Z();
            DataConnection connection = statement.k();
            TransactionPool pool = connection.HU();
            // The timeout comes from the pool by default, or from timeoutSeconds when
            // usePoolTimeout is false.
            int timeout = usePoolTimeout ? pool.L() : timeoutSeconds;
            // Only mode 0 may reuse an existing entry. Every other mode always reloads.
            bool flag = mode == 0 && ContainsEntry(source.M());
            CacheEntry entry;
            if (flag)
            {
                entry = GetEntry(source.M());
                flag = entry.IsExpired(timeout);
                if (!flag)
                {
                    return true;
                }
                // An expired entry has its table dropped before being reloaded with the current
                // timeout.
                DropEntry(provider, source.M());
            }
            return LoadTable(provider, mode, statement, timeout);
        }
        private void Reset()
        {
            // Calls sweeper.h before clearing the entries.
            sweeper.h();
            entries.Clear();
        }
        private bool usePoolTimeout = true;
        /// <summary>
        /// Used only when usePoolTimeout is false. The value -1 means entries never expire.
        /// </summary>
        private int timeoutSeconds = -1;
        private static SynchronizedTable<string, StatementCache> instances = new SynchronizedTable<string, StatementCache>();
        private static object syncRoot = new object();
        /// <summary>
        /// Maps lowercased table names to their creation time and timeout.
        /// </summary>
        private SynchronizedTable<string, CacheEntry> entries = new SynchronizedTable<string, CacheEntry>();
        private CacheSweeper sweeper = null;
    }
}

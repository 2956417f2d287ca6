/*
 * Tracks which tables have been copied into the primary cache database and when. This lets a
 * command be answered from the copy until it ages out. RefreshEntry is the locked entry point: it
 * gets the primary connection from the command's cache settings and then either removes a table or
 * runs ExecuteCached. ExecuteCached asks EnsureCached to reuse a fresh copy or build one through
 * RefreshTable, then runs the command itself. Each cached table gets a QueryCacheEntry in _tables.
 * The first MarkTable starts a QueryCacheCleaner timer that invalidates expired entries, and
 * ClearAll stops that timer and empties the map.
 */
using System;
using System.Threading;

namespace QueryEngine
{
    internal class QueryCache
    {
        private static AliasMap<String, QueryCache> _cacheRegistry = new AliasMap<String, QueryCache>();
        /// <summary>
        /// Static, so every QueryCache instance serializes on the same lock in RefreshEntry and
        /// GetTableNames.
        /// </summary>
        private static Object _syncRoot = new Object();

        /// <summary>
        /// While this flag is true, EnsureCached takes its limit from the connection's querycache
        /// setting and ignores _cacheAge.
        /// </summary>
        private bool _schemaCacheEnabled = true;
        /// <summary>
        /// -1 is the value QueryCacheEntry treats as never expiring.
        /// </summary>
        private int _cacheAge = -1; // seconds
        private AliasMap<string, QueryCacheEntry> _tables = new AliasMap<string, QueryCacheEntry>();
        /// <summary>
        /// Created in the constructor but not started; the first MarkTable starts it.
        /// </summary>
        private QueryCacheCleaner _timer = null;
        
        private QueryCache()
        {
            _timer = new QueryCacheCleaner(this);
        }


        /// <summary>Remove the dbTable's metadata cache.
        /// The expiry interval is not checked here.
        /// </summary>
        public void InvalidateTable(string dbTable)
        {
            // Goes through RefreshEntry with mode 1 (remove) and swallows any exception, so the
            // cleaner's timer thread never sees a failure from here.
            try
            {
                this.RefreshEntry(1, dbTable);
            }
            catch(Exception)
            {} // No-op
        }

        /// <summary>Query all dbTable names.
        /// </summary>
        public string[] GetTableNames()
        {
            // The names are copied under _syncRoot into a separate array. The cleaner can then
            // walk the snapshot while other threads change _tables.
            Off<String> result = new Off<string>();
            lock (_syncRoot)
            {
                IValueHolder iterator = _tables.q();
            
                while (iterator.YK())
                {
                    result.Add((String)(iterator.Yg()));
                }
            }
            
            string[] retTables = result.a(typeof(String));
            return retTables;
        }
        
        /// <summary>Return the cache entry of a table.
        /// </summary>
        public QueryCacheEntry GetEntry(string dbTable)
        {
            // Keys are lower-cased before lookup, so "Orders" and "orders" share one entry. A name
            // that is not tracked returns whatever U yields for a missing key.
            QueryCacheEntry ret = _tables.U(dbTable.ToLower());
            return ret;
        }
        
        /// <summary> Check if dbTable exists in the tables list.
        /// </summary>
        private bool HasTable(string dbTable)
        {
            bool ret = _tables.ContainsKey(dbTable.ToLower());
            return ret;
        }

        /// <summary>
        /// Returns false without caching when there is no driver or when cStmt.i() is null. Mode 3
        /// runs a statement generated from IBulkDelete, but only if TableOperations.y is true for
        /// dbSchema. Other modes run a CACHE statement built for the table. If the result reports
        /// zero or fewer fields, the table is removed and false is returned. Otherwise the table is
        /// marked with the given timeout.
        /// </summary>
        private bool RefreshTable(ITransaction driver, int refreshMode, CommandBase command, int timeout)
        {
            if (driver == null)
            {
                return false;
            }

            ColumnCheck cStmt = command.cu();
            if (cStmt.i() == null)
            {
                return false;
            }

            String dbSchema = cStmt.i().vK().a();
            String dbTable = cStmt.i().vK().L();

            IResultSet query = null;
            int rows = 0;
            try
            {
                switch (refreshMode)
                {
                    case 3:
                        if (TableOperations.y(driver, new IQueryClause(dbSchema)))
                        {
                            ColumnSpec stmt = cStmt.U();
                            IBulkDelete s = new IBulkDelete((IConnectionHelper)null);
                            s.vw(stmt.vK());
                            s.vI(stmt.vP());

                            String sql = ErrorFormatter2.B().Qv(s);
                            query = driver.CreateCommandWith(new DbCommandRequest(ColumnCheck.n(sql), 1), command.cs(), 0);
                            rows = query.GetFieldCount();
                        }
                        else
                        {
                            rows = 0;
                        }
                        break;

                    default:
                        {
                            Int32 queryType = 0; // the default
                            String aSQL;
                            // Mode 2 wraps the command's own statement from U(). Every other mode
                            // copies the whole table.
                            if (refreshMode == 2)
                            {
                                // wrap the select statement into a cache statement
                                aSQL = "CACHE " + ErrorFormatter2.B().Qv(cStmt.U());
                            }
                            else
                            {
                                // build a cache statement from the table name
                                aSQL = "CACHE SELECT * FROM "
                                + (!StringHelper.Ev(dbTable) ? "[" + EscapeName(dbTable) + "]." : "")
                                + "[" + EscapeName(dbSchema)
                                + "]";
                                // queryType becomes 1 only for this whole-table form; the wrapped
                                // statement keeps 0.
                                queryType = 1;
                            }

                            ColumnCheck cs = ColumnCheck.n(aSQL);
                            QueryCommand stCachePreparer = new QueryCommand(false);
                            stCachePreparer.d(command.y());
                            stCachePreparer.cD(cs);
                            stCachePreparer.G(1);
                            stCachePreparer.cg();
                            stCachePreparer.j(driver);
                            stCachePreparer.D.V = 58; /* always use CACHE */
                            stCachePreparer.D.S = queryType;
                            stCachePreparer.D.Q = 0;
                            query = stCachePreparer.cX(command.cs());
                            rows = query.GetFieldCount();
                        }
                        break;
                }
            }
            finally
            {
                // Errors from closing are ignored, so they cannot hide the result of the refresh
                // or an exception already thrown.
                if (query != null)
                {
                    try
                    {
                        query.Close();
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                }
            }

            // Zero or fewer fields counts as nothing cached. The table stops being tracked, and
            // the false return makes ExecuteCached return null.
            if (rows <= 0)
            {
                this.RemoveTable(driver, dbSchema);
                return false;
            }
            // The entry is keyed by dbSchema, the same string that RemoveTable uses above.
            MarkTable(dbSchema, timeout);
            return true;
        }

       
        /// <summary>Marks a table to stale-expire in this instance's context.
        /// </summary>
        private void MarkTable(string dbTable, int timeout)
        {
            // Put it to the list/dict.
            _tables.j(dbTable.ToLower(), new QueryCacheEntry(timeout));
            // Start the cleanup timer if necessary.
            _timer.Start();
        }

        /// <summary>
        /// Monitor.Enter with lockTaken means the finally block releases the lock only if it was
        /// really acquired. Mode 1 fetches the primary connection without creating it and removes
        /// the table. Every other mode forces the connection to exist and returns ExecuteCached's
        /// result, which is null when nothing could be cached.
        /// </summary>
        private object RefreshEntry(int refreshMode, Object request)
        {
            object value = null;
            object lockObject = null;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObject = _syncRoot, ref lockTaken);
                {
                    CommandBase command = (CommandBase)request;
                    CacheConnectionManager cc = command.y().GetCacheSettings();

                    // get the dbDriver instance
                    ITransaction dbDriver = null;
                    // 1 - remove without refresh
                    switch (refreshMode)
                    {
                        case 1: // remove
                            dbDriver = cc.GetPrimaryConnection(false).GetConnection();
                            {
                                String db_table = (String)request;
                                RemoveTable(dbDriver, db_table);
                                break;
                            }
                        default: // query
                            dbDriver = cc.GetPrimaryConnection(true).GetConnection();
                            value = ExecuteCached(dbDriver, refreshMode, request);
                            break;
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }

            return value;
        }

        /// <summary>
        /// Returns null when the table cannot be cached. Otherwise it runs the command's own
        /// statement against the cache connection. If that throws, the table is forgotten under its
        /// vT() name and null is returned instead of an exception. A successful result is handed
        /// back open for the caller to close.
        /// </summary>
        private object ExecuteCached(ITransaction driver, int refreshMode, Object values)
        {
            CommandBase gd = (CommandBase)values;
            ColumnCheck cs = gd.cu();
            String db_table = cs.i().vT();

            if (!EnsureCached(driver, gd, refreshMode))
            {
                return null;
            }

            object res = null;

            try
            {
                res = driver.CreateCommandWith(new DbCommandRequest(cs, 1), gd.cs(), 0);
            }
            catch (Exception)
            {
                RemoveTable(driver, db_table);
                return null;
            }
            return res;
        }
        
        /// <summary>Clear metadata information of a SQL table.
        /// </summary>
        private void RemoveTable(ITransaction driver, string tableName)
        {
            // For a tracked name, the cached copy is dropped through TableOperations.x and the key
            // is removed. If the drop throws, ClearAll empties all tracking and stops the timer
            // first. Whether or not the name was tracked, ClearAll also runs when _tables.j()
            // reports zero or fewer.
            if (driver == null)
                return;

            if (this._tables.ContainsKey(tableName.ToLower()))
            {
                try
                {
                    TableOperations.x(driver, new IQueryClause(tableName));
                }
                catch (Exception)
                {
                    ClearAll();
                }

                /* remove the dbTable Key at all time */
                _tables.k(tableName.ToLower());
            }

            // no cached tables left
            if (_tables.j() <= 0)
            {
                    ClearAll();
            }
        }

        /// <summary>
        /// Only mode 0 can reuse an existing copy. If the table is tracked and not expired for
        /// cacheTime, true is returned with no database work. An aged entry is removed first, and
        /// every other case falls through to RefreshTable, which uses cacheTime as the new entry's
        /// lifetime. Example: with a limit of 60, an entry whose Clock.F() difference is 30000 is
        /// reused (30000 &gt; 60000 is false), while one at 90000 is rebuilt.
        /// </summary>
        private bool EnsureCached(ITransaction driver, CommandBase command, int refreshMode)
        {
            ColumnDef query = command.cu().i();
            ConnectionBase gg = command.y();
            CacheConnectionManager cc = gg.GetCacheSettings();
            // the cacheTime parameter takes precedence
            int cacheTime = _schemaCacheEnabled ? cc.GetQueryCacheLimit() : _cacheAge;

            if (refreshMode == 0 && HasTable(query.vT()))
            {
                QueryCacheEntry cT = this.GetEntry(query.vT());
                if (!cT.IsExpiredAfter(cacheTime))
                {
                    return true;
                }

                //aged, need to refresh all infos
                RemoveTable(driver, query.vT());
            }

            return RefreshTable(driver, refreshMode, command, cacheTime);
        }

        /// <summary>
        /// The timer is stopped before the map is emptied. Because Stop nulls the timer, the next
        /// MarkTable starts a new one.
        /// </summary>
        private void ClearAll()
        {
            _timer.Stop();
            _tables.Clear();
        }

        /// <summary>
        /// Example: "a]b" becomes "a]]b", so the name stays closed inside brackets. Null is
        /// returned unchanged.
        /// </summary>
        private static string EscapeName(string name)
        {
            return name == null ? name : name.Replace("]", "]]");
        }
    }


    /// <summary>
    /// Runs RemoveExpired on a System.Threading.Timer, first immediately and then every 15000 ms.
    /// Start does nothing while a timer exists. Stop disposes and clears it, so a later Start
    /// creates a fresh one.
    /// </summary>
    internal sealed class QueryCacheCleaner
    {
        private QueryCache _cache;
        private System.Threading.Timer _timer = null;

        public QueryCacheCleaner(QueryCache cache)
        {
            _cache = cache;
        }

        public void Start()
        {
            if(_timer != null)
            {
                return;
            }

           _timer = new Timer(new TimerCallback(OnTimer), null, 0, 15000);
            
        }


        #region TimerTask
        /// <summary>
        /// Each entry is checked against its own stored lifetime through IsExpired, not
        /// EnsureCached's current limit. Names come from a snapshot, so an entry removed in the
        /// meantime returns null from GetEntry and is skipped. Removal goes through
        /// InvalidateTable, which takes the lock and swallows errors.
        /// </summary>
        private void RemoveExpired()
        {
            String[] tables = _cache.GetTableNames();
            
            foreach (String tName in tables)
            {
                QueryCacheEntry thisTimer = _cache.GetEntry(tName);
                if (thisTimer != null && thisTimer.IsExpired())
                {
                    _cache.InvalidateTable(tName);
                    continue;
                }
            }
        }

        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
            }
            
            _timer = null;
        }

        #endregion

        #region TimerTask Members

        /// <summary>
        /// Runs on a thread-pool thread, concurrently with callers of RefreshEntry. Only
        /// InvalidateTable's path takes _syncRoot.
        /// </summary>
        private void OnTimer(object state)
        {
            RemoveExpired();
        }

        #endregion
    }
}

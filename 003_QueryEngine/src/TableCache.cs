using System;
using System.Data;
using System.Threading;
namespace QueryEngine {
    /// <summary>
    /// Manages the repository of query caches, one per key.
    /// </summary>
    internal class TableCache {
        /// <summary>
        /// useDefaultTimeout stays true until SetTimeout is called; while true, EnsureCache takes
        /// the expiration from the connection's query cache limit instead of the timeout field.
        /// </summary>
        private bool useDefaultTimeout = true;
        private int timeout = -1;
        private TypedHashtable<string, CacheEntry> entries = new TypedHashtable<string, CacheEntry>();
        private CacheCleaner cleaner = null;
        private DatabaseConnection connection = null;
        /// <summary>
        /// One TableCache per key, shared across callers; access to this map is guarded by locking
        /// the map itself, not syncRoot.
        /// </summary>
        static private TypedHashtable<string, TableCache> caches = new TypedHashtable<string, TableCache>();
        /// <summary>
        /// Static, so every TableCache instance serialises its reads and removals through this one
        /// lock, not just operations on the same key.
        /// </summary>
        static private object syncRoot = new Object();
        /// <summary>
        /// Private so that instances come only from GetOrCreate and are registered under a key;
        /// each instance owns its own cleaner timer.
        /// </summary>
        private TableCache() {
            cleaner = new CacheCleaner(this);
        }

        /// <summary>
        /// Gets an instance of the cache for the provided key.
        /// </summary>
        /// <param name="aKey">the key for the cache to lookup.</param>
        /// <returns>a reference to the cache.</returns>
        static public TableCache Find(string aKey) {
            // Returns null when no cache was created for aKey; unlike GetOrCreate it never creates
            // one.
            TableCache cache;
            lock (caches) cache = caches.Get(aKey);
            return cache;
        }
        /// <summary>
        /// Sets the expiration for this cache instance to a specified number of seconds.
        /// </summary>
        /// <param name="aExpiration">The number of seconds to set the expiration to for this cache.</param>
        public void SetTimeout(int aExpiration) {
            // Seconds; -1 means entries never expire in IsExpiredFor. Applies to the expiry check
            // on later reads, while entries already stored keep the expiration they were created
            // with for the timer.
            this.timeout = aExpiration;
            this.useDefaultTimeout = false;
        }

        /// <summary>
        /// Obtains a reference to the cache for this key,
        /// and a new instance of the cache if it does not exist.
        /// </summary>
        /// <param name="aKey">The key to use for the cache lookup.</param>
        /// <returns>a reference to the cache</returns>
        static public TableCache GetOrCreate(string aKey) {
            TableCache cache;
            // Check and insert happen under one lock, so two callers with the same new key get the
            // same instance rather than two.
            lock (caches) {
                if (caches.ContainsKey(aKey)) {
                    cache = caches.Get(aKey);
                } else {
                    TableCache temp = new TableCache();
                    caches.Set(aKey, temp);
                    cache = temp;
                }
            }
            return cache;
        }

        /// <summary>
        /// Removes the cached table with this name.
        /// </summary>
        /// <param name="aKey">The name of the table to remove.</param>
        public void InvalidateTable(string aKey) {
            // Errors while dropping are swallowed, so the cleaner timer callback cannot throw on a
            // failed removal.
            try {
                this.RunLocked(1, aKey);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Returns a list of all of the entries in this cache.
        /// </summary>
        /// <returns>A list of strings representing table names.</returns>
        public string[] GetTableNames() {
            ResultList<string> list = new ResultList<string>();
            // The key list is copied under syncRoot, so a fill or removal running at the same time
            // cannot disturb the copy.
            ConnectionStringEntries keys;
            lock (syncRoot) keys = entries.GetKeyList();
            while (keys.cS()) list.Add((string)keys.cY());
            return list.M(typeof(string));
        }

        /// <summary>
        /// Returns a reference to the entry that corresponds to the cached table with this name.
        /// </summary>
        /// <param name="aKey">The name of the cached object.</param>
        /// <returns>a reference to the entry.</returns>
        public CacheEntry GetEntry(string aKey) {
            // Keys are stored in lower case.
            CacheEntry meta = entries.Get(aKey.ToLower());
            return meta;
        }

        /// <summary>
        /// Reads the results of this statement from the cache, filling the cache first when needed.
        /// </summary>
        /// <param name="aConnection">the statement to execute.</param>
        /// <returns>the cached rows, or null if the cache cannot be used.</returns>
        public IRowSet Execute(QueryStatement aConnection) {
            // Phase 0 is the normal read: an existing unexpired entry is used as is, otherwise the
            // table is filled again.
            IRowSet r = ExecuteWith(0, aConnection);
            return r;
        }

        public IRowSet ExecuteWith(int aPhase, QueryStatement aConnection) {
            // Returns null before taking the lock when the query has nothing to cache, so the
            // caller runs the query itself.
            if (!this.IsCacheable(aConnection)) return null;
            Object r = this.RunLocked(aPhase, aConnection);
            if (r == null) return null; else return (IRowSet) r;
        }
        /// <summary>
        /// Returns if this connection is cacheable, it won't request a cache read if it won't require a cache write.
        /// </summary>
        /// <param name="aConnection">the connection to check predicates against</param>
        /// <returns>a boolean if the connection is cacheable.</returns>
        private bool IsCacheable(QueryStatement aConnection) {
            // Cacheable only if, for some name from the connection info, the query target yields a
            // non-empty expression list; no target means not cacheable.
            IQueryTarget pred = aConnection.GetQuery().B();
            if (pred != null) {
                foreach (string s in aConnection.GetContext().CreateConnectionInfo().w()) {
                    ExpressionList<NamedExpression> l = pred.q(s, null);
                    if (l != null && l.r() > 0) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if there is already a cached table of this name.
        /// </summary>
        /// <param name="aName">Name of cache to check for.</param>
        /// <returns>returns a boolean if it already exists.</returns>
        public bool ContainsEntry(string aName) {
            // Lower-cased to match AddEntry, so table names are compared case-insensitively.
            bool r = entries.ContainsKey(aName.ToLower());
            return r;
        }

        private bool FillCache(int aPhase, QueryStatement aConnection, int aExpiration) {
            // No cache connection means nothing can be filled; EnsureCache creates the connection
            // before calling this.
            if (connection == null) return false;
            CacheQuery s = aConnection.GetQuery();
            if (s.B() == null) return false;
            try {
                connection.M();
                string tableName = s.B().FirstSource().GetTableName();
                // Make the cache query.
                CacheQuery cacheQuery = null;
                ResultList<QueryParameter> cacheParms = null;
                // Phases 2 and 3 cache the statement's own query text with its parameters; every
                // other phase caches the whole first source table and truncates it first.
                if (aPhase == 2 || aPhase == 3) {
                    cacheQuery = CacheQuery.h("CACHE " + IDialect.r().Wy(s.T()));
                    cacheParms = aConnection.GetParameters();
                } else {
                    cacheQuery = CacheQuery.h("CACHE WITH TRUNCATE SELECT * FROM [" + tableName + "]");
                }

                // create a temporary cache table, this fills it.
                IRowSet results = null;
                int updateCount = 0;
                try {
                    CacheManager cmd = aConnection.GetContext().GetSchemaCache();
                    // Phase 3 applies the update directly; all other phases go through the cache
                    // update path.
                    if (aPhase == 3) {
                        results = cmd.ApplyDirectUpdate(null, connection, cacheQuery.TL(), cacheParms);
                    }
                    else {
                        results = cmd.ApplyCacheUpdate((string)null, connection, cacheQuery.TL(), cacheParms);
                    }
                    // The column count of the fill result is used as the success measure; zero or
                    // less drops the entry and reports failure.
                    updateCount = results.GetColumnCount();
                } finally {
                    if (results != null) {
                        try {
                            // Reset is attempted even if the update threw, and its own errors are
                            // swallowed so they do not hide the original exception.
                            results.Reset();
                        } catch (Exception) {
                        }
                    }
                }
                if (updateCount <= 0) {
                    // Removes any stale entry of the same name, so a failed fill never leaves an
                    // old table marked as cached.
                    RemoveEntry(tableName);
                    return false;
                }

                // Add the name of the table to the list of tables that are now in the cache.
                this.AddEntry(tableName, aExpiration);
                return true;
            } finally {
                try {
                    // Paired with connection.M() above; errors on release are ignored so a
                    // successful fill still returns true.
                    connection.r();
                } catch (Exception) {
                }
            }
        }
        // This actually does the adding to the cache map.
        private void AddEntry(string aTableName, int aExpiration) {
            // A second fill of the same table replaces the entry and so restarts its expiry clock.
            entries.Set(aTableName.ToLower(), new CacheEntry(aExpiration));
            // Start does nothing if the timer already runs, so this is cheap on every add.
            cleaner.Start();
        }

        /// <summary>
        /// Runs a cache operation while holding the cache lock.
        /// </summary>
        /// <param name="aMethod">1 removes the entry named by anObject; any other value reads the statement in anObject from the cache.</param>
        /// <param name="anObject">the table name or the statement.</param>
        /// <returns>the cached rows for a read, null otherwise.</returns>
        private Object RunLocked(int aMethod, Object anObject) {
            // Removal and reads share this lock, so the cleaner cannot drop a table while a read
            // is filling or querying it.
            lock (syncRoot) {
                switch (aMethod) {
                    case 1:
                        string key = (string)anObject;
                        RemoveEntry(key);
                        break;
                    default:
                        // Any method other than 1 is passed on as the fill phase and the object
                        // must be a QueryStatement.
                        return this.ReadFromCache(aMethod, anObject);
                }
            }
            return null;
        }

        private Object ReadFromCache(int aMethod, Object anObject) {
            QueryStatement statement = (QueryStatement)anObject;
            CacheQuery query = statement.GetQuery();
            // The name of the query's target is used as the cache key for validity checks and for
            // removal on failure.
            string containsFrom = query.B().I();
            // Utilize this connection to ensure that the cache is filled.
            ConnectionBase cnxn = statement.GetContext();

            // Check to see if the cache is now valid.
            if (!EnsureCache(statement, aMethod)) return null;

            IDataReader results = null;
            try {
                connection.M();
                // The query is always rendered in the Sqlite dialect because the cache database is
                // SQLite, whatever dialect the source uses.
                string sqlText = IDialect.y("Sqlite").Wy(query.T());
                results = connection.r(sqlText, (CommandBehavior)statement.GetFlags(), statement.GetParameters());
                ResultList<IRequestParameters> cols = CacheManager.ReadReaderRows(results, cnxn);
                ReaderSchemaBuilder cacheSchemaMgr = new ReaderSchemaBuilder(cnxn, connection, results, containsFrom);
                // Walking the query with the schema builder binds every selected column to the
                // metadata of the reader; an unknown column throws and falls into the catch below.
                query.T().Accept(cacheSchemaMgr);
                // A null row list yields null, so the caller falls back to running the query
                // normally.
                if (cols != null) {
                    return new BufferedResultSet(cols, query.T(), cnxn, statement);
                }
            }
            catch (Exception) {
                // Because we cannot execute, remove the key.
                RemoveEntry(containsFrom);
            } finally {
                // Guarded because RemoveEntry may have purged and cleared the connection in the
                // catch above.
                if (results != null) results.Dispose();
                if (connection != null) connection.r();
            }
            return null;
        }

        /// <summary>
        /// Remove a key from this cache, and purges any associated data.
        /// </summary>
        /// <param name="aKey">the key to remove from this cache.</param>
        private void RemoveEntry(string aKey) {
            if (connection == null) return;
            if (entries.ContainsKey(aKey.ToLower())) {
                try {
                    // Try to remove the table.
                    string tableCommand = "DROP TABLE \"" + aKey.Replace("\"", "\"\"") + "\"";
                    connection.r(tableCommand, (ResultList<QueryParameter>)null);
                } catch (Exception) {
                    // Try to purge.
                    Purge();
                }
                // Now Remove the entry from the metadata as well.
                entries.Remove(aKey.ToLower());
            }

            // Check if we still need our connection.
            if (entries.GetCount() <= 0) Purge();
        }
        /// <summary>
        /// Ensures that the cache connection exists and that the cached table is valid, filling it when needed.
        /// </summary>
        /// <param name="aConnection">the statement whose results are cached.</param>
        /// <param name="aPhase">the fill phase of the cache.</param>
        /// <returns>true if the cache holds the data for this statement.</returns>
        private bool EnsureCache(QueryStatement aConnection, int aPhase) {
            IQueryTarget pred = aConnection.GetQuery().B();
            ConnectionBase cnxn = aConnection.GetContext();
            CacheManager command = cnxn.GetSchemaCache();
            // Example: with a 300 second limit, an entry created 301 seconds ago counts as expired
            // on the next read.
            int defaultExpiration = useDefaultTimeout ? command.GetQueryCacheLimit() : timeout;

            // Only phase 0 reuses an existing entry; other phases always fill again.
            if (aPhase == 0 && this.ContainsEntry(pred.I())) {
                CacheEntry metadata = this.GetEntry(pred.I());
                if (!metadata.IsExpiredFor(defaultExpiration)) return true;
                // Removing here may purge the connection when this was the last entry, so the
                // connection is created again below.
                this.RemoveEntry(pred.I());
            }
            // Look up where to cache this to...
            String cacheLocation = cnxn.GetStringSetting("QueryCacheLocation");
            // With no configured location the cache lives in memory and is lost when the
            // connection is closed in Purge.
            if (cacheLocation == null || cacheLocation.Length == 0) cacheLocation = ":memory:";
            try {
                if (connection == null) {
                    connection = new DatabaseConnection("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + cacheLocation);
                    connection.M();
                    // The cache connection is linked to the first source connection that created
                    // it; later statements reuse it unchanged.
                    connection.brt = cnxn;
                }
            } catch (Exception) {
                // Unable to connect the connection
                Purge();
                throw ErrorFactory.w("ConnectionException", "Unable to establish a connection. The following drivers are supported with QueryCache: [{0}].", new Object[] { "Community.CsharpSqlite.SQLiteClient.SqliteConnection" });
            }
            return this.FillCache(aPhase, aConnection, defaultExpiration);
        }

        // This method is responsible for destroying the SQL Connection to the
        // cache and does its utmost to remove all cache entries as well.
        private void Purge() {
            try {
                // Close errors are ignored; the state below is reset whatever happens.
                if (connection != null) connection.G();
            } catch (Exception) {
            }
            connection = null;
            cleaner.Stop();
            // Entries are cleared after the connection is dropped, since their tables no longer
            // exist without it.
            entries.Clear();
        }
    }

    /// <summary>
    /// This timer task is responsible for keeping the contents of the cache valid, based upon the
    /// expiration times of the cached data.  It removes any cache entries that have timed out.
    /// </summary>
    internal sealed class CacheCleaner {
        private TableCache cache;
        private System.Threading.Timer timer = null;

        public CacheCleaner(TableCache aCache) {
            cache = aCache;
        }

        /// <summary>Starts the cache cleanup timer if it is not running.</summary>
        public void Start() {
            // A running timer is kept, so repeated Start calls do not create extra timers.
            if (this.timer != null) return;
            // This timer is to be done every 15 seconds.
            timer = new Timer(new TimerCallback(this.OnTimer), null, 0, 15000);
        }

        private void RemoveExpired() {
            string[] names = cache.GetTableNames();
            foreach (string name in names) {
                CacheEntry meta = cache.GetEntry(name);
                // Uses the expiration stored at fill time, not the cache's current timeout, so
                // SetTimeout does not change entries already stored.
                if (meta != null && meta.IsExpired()) cache.InvalidateTable(name);
            }
        }

        /// <summary>
        /// Cancels the timer task that cleans out the cache from time to time.
        /// </summary>
        public void Stop() {
            // Disposing does not wait for a callback already running, so RemoveExpired can still
            // run once after Stop.
            if (this.timer != null) timer.Dispose();
            timer = null;
        }

        private void OnTimer(object aObject) {
            this.RemoveExpired();
        }
    }
    /// <summary>
    /// Stores when a table was added to the cache.
    /// </summary>
    internal class CacheEntry {
        /// <summary>
        /// Expirations are in seconds and compared to Clock.l() differences times 1000, so
        /// Clock.l() is taken as milliseconds here.
        /// </summary>
        private const int NoExpiration = -1;
        private long createdAt;
        private int expiration;
        /// <summary>Stores when an element was added to the cache, so we know when it expires.</summary>
        /// <param name="aExpiration">The number of seconds until this instance expires; Use -1 for no expiration.</param>
        public CacheEntry(int aExpiration) {
            this.createdAt = Clock.l();
            this.expiration = aExpiration;
        }
        /// <summary>
        /// Returns if the entry represents a stale query.
        /// </summary>
        /// <returns>True if this entry represents a cache that is stale.</returns>
        public bool IsExpired() {
            if (this.expiration == NoExpiration) return false;
            long t = Clock.l();
            // Strictly greater: an entry exactly at its limit is still fresh. Example: expiration
            // 60, created 60000 ticks ago, not expired; 60001 ticks ago, expired.
            return t - this.createdAt > (this.expiration * 1000);
        }
        /// <summary>
        /// Returns if the entry represents a stale query based on the parameter rather than the expiration.
        /// </summary>
        /// <param name="aExpiration">the number of seconds until this cache expires</param>
        /// <returns>true if this entry represents a cache that is stale.</returns>
        public bool IsExpiredFor(int aExpiration) {
            if (aExpiration == NoExpiration) return false;
            long t = Clock.l();
            // Same rule as IsExpired but with the caller's limit, so the expiry on read can differ
            // from the one used by the timer.
            return t - this.createdAt > (aExpiration * 1000);
        }
    }
}

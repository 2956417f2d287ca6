namespace App.Records
{
    using System;
    using System.Threading;

    ///<summary>
    ///A cache of query results held in a local SQLite database.
    ///</summary>
    ///<remarks>
    ///Instances are shared per location and obtained through
    ///<see cref="GetOrCreate(string)"/>. Each cached table carries an
    ///<see cref="ExpiryStamp"/>; an <see cref="ExpiryWatcher"/> drops
    ///tables whose time to live has passed.
    ///</remarks>
    internal class TableCache
    {
        ///<summary>
        ///True if the time to live is taken from the reader factory.
        ///</summary>
        private bool useProviderExpiry = true;

        /// <summary>
        /// Only read when useProviderExpiry is false. A value of -1 means a table never expires,
        /// because ExpiryStamp.IsExpiredFor treats -1 as "never".
        /// </summary>
        private int fixedExpiry = -1;

        ///<summary>
        ///The expiry of each cached table, keyed by lower-case table name.
        ///</summary>
        private AccessDictionary<string, ExpiryStamp> expiries =
            new AccessDictionary<string, ExpiryStamp>();

        /// <summary>
        /// This is created in the constructor and shared with this cache for its whole life. Its
        /// timer starts on the first RegisterTable and stops in Reset.
        /// </summary>
        private ExpiryWatcher watcher = null;

        ///<summary>
        ///The connection to the local cache database.
        ///</summary>
        private CacheConnection connection = null;

        ///<summary>
        ///The global instances.
        ///</summary>
        private static AccessDictionary<string, TableCache> instances =
            new AccessDictionary<string, TableCache>();

        /// <summary>
        /// This lock is static, so every TableCache instance shares it. Drops and reads on
        /// different locations are serialized against each other, not just within one location.
        /// </summary>
        private static object syncRoot = new object();

        private TableCache()
        {
            // The watcher keeps a reference back to this cache. It does not start a timer until a
            // table is registered.
            this.watcher = new ExpiryWatcher(this);
        }

        ///<summary>
        ///Return the global <c>TableCache</c> instance for a location.
        ///</summary>
        ///<remarks>
        ///Synchronized.
        ///</remarks>
        public static TableCache Find(string location)
        {
            // This locks on the dictionary itself, the same object GetOrCreate locks. It returns
            // null when no cache was created for the location.
            lock (instances)
            {
                return instances.Get(location);
            }
        }

        /// <summary>
        /// Use a fixed time to live instead of the reader factory's.
        /// </summary>
        public void SetFixedExpiry(int timeToLive)
        {
            this.fixedExpiry = timeToLive;
            // After this call every table uses timeToLive, including tables that are already
            // cached. EnsureCached passes the current setting to IsExpiredFor rather than using
            // the value stored in the stamp.
            this.useProviderExpiry = false;
        }

        /// <summary>
        /// Create or return the global <c>TableCache</c> instance.
        /// </summary>
        /// <remarks>
        /// Synchronized.
        /// </remarks>
        public static TableCache GetOrCreate(string location)
        {
            // The check and the insert are done under one lock, so two callers for the same
            // location always get the same instance.
            TableCache result;
            lock (instances)
            {
                if (instances.ContainsKey(location))
                {
                    return instances.Get(location);
                }
                result = new TableCache();
                instances.Put(location, result);
            }
            return result;
        }

        ///<summary>
        ///Drop a cached table, ignoring any failure.
        ///</summary>
        public void TryDropTable(string tableName)
        {
            // Mode 1 goes to DropTable inside Dispatch. Exceptions are swallowed so that the
            // watcher's timer callback cannot throw.
            try
            {
                this.Dispatch(1, tableName);
            }
            catch (Exception)
            {
            }
        }

        ///<summary>
        ///Retrieve the names of all cached tables.
        ///</summary>
        public string[] GetTableNames()
        {
            ItemList<string> cached = new ItemList<string>();
            // The keys are lower-case, because every Put goes through ToLower. The names returned
            // here are therefore lower-case too. They are copied under syncRoot, the lock that
            // every change to the expiries runs under.
            lock (syncRoot)
            {
                ObjectEnumerator keys = this.expiries.GetKeys();
                while (keys.MoveNext())
                {
                    cached.Add((string)keys.GetCurrent());
                }
            }
            return (string[])cached.ToArray(typeof(string));
        }

        ///<summary>
        ///Get the expiry of a cached table.
        ///</summary>
        public ExpiryStamp GetExpiry(string tableName)
        {
            return this.expiries.Get(tableName.ToLower());
        }

        ///<summary>
        ///Read the results of a statement from the cache.
        ///</summary>
        public DataReader Fetch(CacheStatementBase statement)
        {
            return this.FetchCore(0, statement);
        }

        ///<summary>
        ///Read the results of a statement from the cache, filling the
        ///cache first where needed.
        ///</summary>
        ///<param name="mode">The cache operation.</param>
        ///<param name="statement">The statement to answer.</param>
        ///<returns>The cached results, or null if none can be used.</returns>
        public DataReader FetchCore(int mode, CacheStatementBase statement)
        {
            // Statements that touch a table the configuration marks as uncached bypass the cache
            // completely. A null return means "go to the source".
            if (this.ReferencesUncachedTable(statement))
            {
                return null;
            }
            return (DataReader)this.Dispatch(mode, statement);
        }

        private bool ReferencesUncachedTable(CacheStatementBase statement)
        {
            // A statement with no source has no tables, so the check cannot match and the
            // statement is treated as cacheable.
            QueryDefinitionSource source = statement.GetCommand().GetSource();
            if (source != null)
            {
                string[] tableNames =
                    statement.GetSession().GetConfiguration().GetUncachedTables();
                foreach (string tableName in tableNames)
                {
                    ResultSet<QueryNode> references =
                        source.FindReferences(tableName, null);
                    if (references != null && references.GetCount() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        ///<summary>
        ///True if the table is held in the cache.
        ///</summary>
        public bool IsCached(string tableName)
        {
            return this.expiries.ContainsKey(tableName.ToLower());
        }

        ///<summary>
        ///Copy the data a statement needs into the cache database.
        ///</summary>
        ///<returns>True if rows were cached.</returns>
        private bool CacheTable(int mode, CacheStatementBase statement,
            int timeToLive)
        {
            // The connection is null until EnsureCached opens it, and again after any Reset.
            if (this.connection == null)
            {
                return false;
            }
            CacheCommand command = statement.GetCommand();
            if (command.GetSource() == null)
            {
                return false;
            }
            try
            {
                this.connection.Open();
                string tableName = command.GetSource().GetTableReference().GetName();
                string schema = command.GetSource().GetTableReference().GetSchema();
                CacheCommand cacheCommand = null;
                CommandParameters arguments = null;
                // Modes 2 and 3 cache the statement itself, formatted in the default dialect, and
                // keep the caller's arguments. Other modes copy the whole source table, truncating
                // first.
                if (mode == 2 || mode == 3)
                {
                    cacheCommand = CacheCommand.Parse("CACHE " +
                        SqlDialects.GetDefault().Format(command.GetStatement()));
                    arguments = statement.GetArguments();
                }
                else
                {
                    // The schema is prefixed only when present. For example, schema "dbo" and
                    // table "Orders" give CACHE WITH TRUNCATE SELECT * FROM [dbo].[Orders].
                    cacheCommand = CacheCommand.Parse(
                        "CACHE WITH TRUNCATE SELECT * FROM " +
                        (!DataHelper.IsNullOrEmpty(schema) ? "[" + schema + "]." : "") +
                        "[" + tableName + "]");
                }

                DataReader reader = null;
                int rowCount = 0;
                try
                {
                    ReaderFactory factory = statement.GetSession().GetReaderFactory();
                    // Mode 3 runs through ExecuteDirect. Every other mode uses Execute.
                    if (mode == 3)
                    {
                        reader = factory.ExecuteDirect(null, this.connection,
                            cacheCommand.ToSql(), arguments);
                    }
                    else
                    {
                        reader = factory.Execute(null, this.connection,
                            cacheCommand.ToSql(), arguments);
                    }
                    rowCount = reader.GetRowCount();
                }
                finally
                {
                    // The reader is closed on every path. A failure during close is ignored so
                    // that it cannot hide the row count or the original exception.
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
                // An empty result is not kept as a cached table. Dropping it can reset the whole
                // cache when no other table remains.
                if (rowCount <= 0)
                {
                    this.DropTable(tableName);
                    return false;
                }
                // The table is registered only after rows were written, so expiries holds only
                // tables that held data when cached.
                this.RegisterTable(tableName, timeToLive);
                return true;
            }
            finally
            {
                // The connection is closed even when caching fails. Exceptions from the copy
                // itself still propagate to the caller.
                try
                {
                    this.connection.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private void RegisterTable(string tableName, int timeToLive)
        {
            // Registering an existing name replaces its stamp, which restarts its time to live.
            this.expiries.Put(tableName.ToLower(), new ExpiryStamp(timeToLive));
            // StartTimer does nothing if a timer is already running.
            this.watcher.StartTimer();
        }

        ///<summary>
        ///Run a cache operation under the global cache lock.
        ///</summary>
        ///<remarks>Synchronized</remarks>
        private object Dispatch(int mode, object argument)
        {
            // Cache operations across all locations run one at a time. EnsureCached, CacheTable
            // and DropTable depend on this lock, because none of them locks on its own.
            lock (syncRoot)
            {
                if (mode == 1)
                {
                    this.DropTable((string)argument);
                    return null;
                }
                return this.ReadFromCache(mode, argument);
            }
        }

        private object ReadFromCache(int mode, object argument)
        {
            CacheStatementBase statement = (CacheStatementBase)argument;
            CacheCommand command = statement.GetCommand();
            string tableName = command.GetSource().GetTableName();
            CacheHost host = statement.GetSession();
            // This may open the connection, copy data in, or drop an expired table before the
            // read.
            if (!this.EnsureCached(statement, mode))
            {
                return null;
            }
            try
            {
                try
                {
                    this.connection.Open();
                    // Here the statement is formatted in the SQLite dialect, because it runs
                    // against the local cache database, not the source.
                    string sql = SqlDialects.Get("Sqlite").Format(command.GetStatement());
                    System.Data.IDataReader reader = this.connection.ExecuteReader(sql,
                        (System.Data.CommandBehavior)statement.GetOptions(),
                        statement.GetArguments());
                    ItemList<global::ColumnInfo> columns =
                        ReaderFactory.ReadColumns(reader, host);
                    ReaderWrapper wrapper = new ReaderWrapper(host, reader, tableName);
                    // The wrapped reader is attached to the statement before CachedReader is built
                    // from it.
                    command.GetStatement().SetReader(wrapper);
                    if (columns != null)
                    {
                        return new CachedReader(columns, command.GetStatement(),
                            host, statement);
                    }
                }
                catch (Exception)
                {
                    // Any failure while reading drops the table, so the next request re-caches it
                    // instead of reusing a table that may be bad.
                    this.DropTable(tableName);
                }
            }
            finally
            {
                // DropTable, or the Reset it triggers, may have set the connection to null, hence
                // the check.
                if (this.connection != null)
                {
                    this.connection.Close();
                }
            }
            return null;
        }

        private void DropTable(string tableName)
        {
            if (this.connection == null)
            {
                return;
            }
            if (this.expiries.ContainsKey(tableName.ToLower()))
            {
                try
                {
                    // Embedded double quotes are doubled so that the name stays one quoted
                    // identifier. For example, a"b becomes "a""b".
                    string sql = "DROP TABLE \"" + tableName.Replace("\"", "\"\"") + "\"";
                    this.connection.ExecuteNonQuery(sql, null);
                }
                catch (Exception)
                {
                    // A failed DROP shuts the connection down and clears every expiry, not just
                    // this one.
                    this.Reset();
                }
                // The entry is removed even if the DROP failed, so the name is no longer reported
                // as cached.
                this.expiries.Remove(tableName.ToLower());
            }
            // Once the last table is gone, the connection is shut down and the timer is stopped.
            // The next request then reopens a fresh database.
            if (this.expiries.GetCount() <= 0)
            {
                this.Reset();
            }
        }

        ///<summary>
        ///Make sure the table a statement reads is in the cache.
        ///</summary>
        ///<param name="statement">The statement to answer.</param>
        ///<param name="mode">The cache operation.</param>
        ///<returns>True if the cached table can be used.</returns>
        private bool EnsureCached(CacheStatementBase statement, int mode)
        {
            QueryDefinitionSource source = statement.GetCommand().GetSource();
            CacheHost host = statement.GetSession();
            ReaderFactory factory = host.GetReaderFactory();
            // -1 from either source means cached tables never expire.
            int timeToLive = this.useProviderExpiry ? factory.GetCacheTimeout() : this.fixedExpiry;
            // Only mode 0 may reuse an existing table. Other modes always re-run the caching
            // query.
            if (mode == 0 && this.IsCached(source.GetTableName()))
            {
                ExpiryStamp expiry = this.GetExpiry(source.GetTableName());
                if (!expiry.IsExpiredFor(timeToLive))
                {
                    return true;
                }
                this.DropTable(source.GetTableName());
            }

            // With no location configured, the cache lives in memory and is lost when the
            // connection shuts down.
            string cacheLocation = host.GetProperty("QueryCacheLocation");
            if (cacheLocation == null || cacheLocation.Length == 0)
            {
                cacheLocation = ":memory:";
            }
            try
            {
                // The connection is opened once and kept. CacheTable and ReadFromCache then only
                // Open and Close around each use.
                if (this.connection == null)
                {
                    this.connection = new CacheConnection(
                        "Community.CsharpSqlite.SQLiteClient.SqliteConnection",
                        "data source=file:" + cacheLocation);
                    this.connection.Configure(host);
                    this.connection.Open();
                    this.connection.Owner = host;
                }
            }
            catch (Exception)
            {
                // Reset clears state left by a half-made connection before the error is raised.
                // The original exception is not passed on.
                this.Reset();
                throw ExceptionFactory.Create("ConnectionException",
                    "Unable to establish a connection. The " +
                    "following drivers are supported with QueryCache: [{0}].",
                    new object[] { "Community.CsharpSqlite.SQLiteClient.SqliteConnection" });
            }
            return this.CacheTable(mode, statement, timeToLive);
        }

        private void Reset()
        {
            try
            {
                if (this.connection != null)
                {
                    this.connection.Shutdown();
                }
            }
            catch (Exception)
            {
            }

            this.connection = null;
            // Disposing the timer lets a later RegisterTable start a new one.
            this.watcher.StopTimer();
            this.expiries.Clear();
        }
    }

    ///<summary>
    ///Drops expired tables from a <see cref="TableCache"/> every 15 seconds.
    ///</summary>
    internal sealed class ExpiryWatcher
    {
        private TableCache cache;

        private Timer timer = null;

        public ExpiryWatcher(TableCache cache)
        {
            this.cache = cache;
        }

        public void StartTimer()
        {
            if (this.timer == null)
            {
                // The first tick is due at once (due time 0), then repeats every 15000 ms. The
                // timer stays alive until StopTimer.
                this.timer = new Timer(new TimerCallback(this.OnTimer), null, 0, 15000);
            }
        }

        private void DropExpiredTables()
        {
            // A snapshot of the names is taken so that drops during the loop do not change what is
            // being iterated.
            string[] tableNames = this.cache.GetTableNames();
            foreach (string tableName in tableNames)
            {
                ExpiryStamp expiry = this.cache.GetExpiry(tableName);
                // This uses each stamp's own time to live, not the current fixed or provider value
                // that EnsureCached applies.
                if (expiry != null && expiry.IsExpired())
                {
                    this.cache.TryDropTable(tableName);
                }
            }
        }

        public void StopTimer()
        {
            if (this.timer != null)
            {
                this.timer.Dispose();
            }
            this.timer = null;
        }

        private void OnTimer(object state)
        {
            this.DropExpiredTables();
        }
    }

    ///<summary>
    ///The time a table was cached and how long it lives.
    ///</summary>
    internal class ExpiryStamp
    {
        private long created;

        private int timeToLive;

        public ExpiryStamp(int timeToLive)
        {
            this.created = ByteArrayUtility.CurrentTimeMillis();
            this.timeToLive = timeToLive;
        }

        ///<summary>
        ///True if the table's own time to live (in seconds) has passed.
        ///</summary>
        public bool IsExpired()
        {
            if (this.timeToLive == -1)
            {
                return false;
            }
            long now = ByteArrayUtility.CurrentTimeMillis();
            // The time to live is in seconds and the clock is in milliseconds. With a TTL of 60,
            // the table expires once more than 60000 ms have passed. The multiply is done as an
            // int, so it overflows for values above about 2147483 seconds.
            return now - this.created > this.timeToLive * 1000;
        }

        ///<summary>
        ///True if the given time to live (in seconds) has passed.
        ///</summary>
        public bool IsExpiredFor(int timeToLive)
        {
            if (timeToLive == -1)
            {
                return false;
            }
            long now = ByteArrayUtility.CurrentTimeMillis();
            // Same rule as IsExpired, but with the caller's time to live instead of the stored
            // one.
            return now - this.created > timeToLive * 1000;
        }
    }
}

/*
 * Stores and serves metadata rows in six tables of a cache database, whose names come from the
 * cachecatalog and cacheschema settings plus an optional prefix. Each Get method takes the read
 * lock and borrows a read session, then queries the cached rows. When no rows come back, it reads
 * a status row ("F", "E" or absent) to choose between an empty array and null. Each Set method
 * takes the write lock and borrows a write session, runs a keyed query before inserting new rows
 * in a batch, rewrites the status rows and ends with Lock, or calls Unlock and rethrows on
 * failure. Lock objects and shared entries come from a static EntryCache keyed by cacheKey, so
 * LoadSettings must set cacheKey before any lock is requested.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Security;
using System.Security.Cryptography;
using System.Transactions;
using QueryRewriting;


namespace QueryRewriting
{
    /// <summary>
    /// Sealed SchemaReader whose Get and Set overrides all run against the cache database rather
    /// than the source connection; every override that touches the cache follows the pattern of
    /// lock first, then session, and releases them in reverse order through nested finally blocks.
    /// </summary>
    internal sealed class CacheMetadataProvider : SchemaReader
    {
        /// <summary>
        /// Holds one status row per key of (catalog, schema, table, parent type, type); the Get
        /// methods read it to tell "filled" ("F") from "empty" ("E") from never written (null), and
        /// the Set methods rewrite it after changing data rows.
        /// </summary>
        private readonly StatusTable statusTable;
        /// <summary>
        /// Shared by catalogs, schemas, table-like objects, procedures and functions; every Set
        /// method that writes to it also passes its session to the table-lock call together with
        /// the status table.
        /// </summary>
        private readonly ObjectsTable objectsTable;
        /// <summary>
        /// Column rows, written only through WriteColumns, whether from SetProcedures or from the
        /// "TABLE" branch of QueryObjects.
        /// </summary>
        private readonly ColumnsCollection columnsTable;
        /// <summary>
        /// Procedure parameter rows, read by GetColumnsInfo and written by SetColumnsInfo.
        /// </summary>
        private readonly SpParamsTable spParamsTable;
        /// <summary>
        /// Function parameter rows, read by GetParametersInfo and written through
        /// WriteFunctionParameters.
        /// </summary>
        private readonly FunctionsCollection funcParamsTable;
        /// <summary>
        /// Index rows, read by GetForeignKeys and written through WriteIndexes.
        /// </summary>
        private readonly IndexesCollection indexesTable;
        /// <summary>
        /// Catalog and schema that qualify all six cache table names; both are read once in the
        /// constructor and apply to every later query this instance builds.
        /// </summary>
        private string cacheCatalog;
        private string cacheSchema;
        /// <summary>
        /// Cached read and write sessions, used only when pooling is disabled; with pooling enabled
        /// each call opens and releases its own session and these fields stay null.
        /// </summary>
        private IDatabaseSession readSession;
        private IDatabaseSession writeSession;
        /// <summary>
        /// Entries obtained lazily from the static entryCache under cacheKey: sharedEntry answers
        /// ReadObjects and ReadRestrictedObjects, lockEntry yields the read and write lock objects.
        /// Both stay null until EnsureEntries runs.
        /// </summary>
        private RefCountedReader sharedEntry;
        private RefCountedReader lockEntry;
        /// <summary>
        /// Key into the static entryCache, built in LoadSettings from the connection string; any
        /// instance that produces the same key shares the same lock objects and shared entry.
        /// </summary>
        protected internal string cacheKey;
        /// <summary>
        /// Read from the "CacheDbHasPoolingEnabled" setting with a default of false; it decides in
        /// every Acquire and Release method whether sessions are per call or cached in fields.
        /// </summary>
        private bool poolingEnabled;

        /// <summary>
        /// Reads the cache location and pooling setting from the connection, then builds the six
        /// table collections around fully qualified table names rendered by
        /// SelectQuery.StartQualified. No session is opened here; sessions start at null and are
        /// created on first use.
        /// </summary>
        public CacheMetadataProvider(ConnectionBase connection, string prefix)
            : base(connection)
        {
            this.cacheCatalog = Connection.GetSettingString("cachecatalog");
            cacheSchema = Connection.GetSettingString("cacheschema");
            poolingEnabled = Connection.GetSettingBool("CacheDbHasPoolingEnabled", false);
            // When StringUtil2.CZ holds for the prefix no prefix is applied; otherwise the prefix
            // gets an underscore, so a prefix "p1" gives "p1_sys_metadata_status" and so on for
            // the other five tables.
            string tablePrefix = StringUtil2.CZ(prefix) ? "" : prefix + "_";
            statusTable = new StatusTable(SelectQuery.StartQualified(this.cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_status").Render());
            columnsTable = new ColumnsCollection(SelectQuery.StartQualified(this.cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_columns").Render());
            objectsTable = new ObjectsTable(SelectQuery.StartQualified(this.cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_objects").Render());
            this.indexesTable = new IndexesCollection(SelectQuery.StartQualified(this.cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_indexes").Render());
            spParamsTable = new SpParamsTable(SelectQuery.StartQualified(this.cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_spparams").Render());
            funcParamsTable = new FunctionsCollection(SelectQuery.StartQualified(this.cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_funcparams").Render());
            // Both session fields start out null so the first Acquire call with pooling disabled
            // creates them.
            readSession = null;
            writeSession = null;
        }

        /// <summary>
        /// Returns a session on the cache database for reading. With pooling enabled a new session
        /// is created on each call and given the NameMapper.azq timeout; with pooling disabled a
        /// single session is created on first use, kept in readSession and returned on every later
        /// call. Callers hold the read lock and must pass the result to ReleaseReadSession.
        /// </summary>
        private IDatabaseSession AcquireReadSession()
        {
            IDatabaseSession session, result;
            bool flag = !poolingEnabled;
            if (!flag)
            {
                // A per-call session is created and has Close called on it before it is handed
                // out, the same sequence the cached path uses.
                session = Connection.CreateCacheDatabase(true);
                session.Close();
                session.SetTimeout(NameMapper.azq);
                result = session;
            }
            else
            {
                // Only the first call with pooling disabled creates the session; later calls reuse
                // it, so its timeout is never set by this method.
                flag = !(readSession == null);
                if (!flag)
                {
                    readSession = Connection.CreateCacheDatabase(true);
                    readSession.Close();
                }
                result = readSession;
            }
            return result;
        }

        /// <summary>
        /// Gives back a session from AcquireReadSession. Only with pooling enabled is Begin called
        /// on it, because that session was created for this call alone; the cached session of the
        /// non-pooled mode stays open until Initialize.
        /// </summary>
        private void ReleaseReadSession(IDatabaseSession session)
        {
            bool flag = !poolingEnabled;
            if (!flag)
            {
                session.Begin();
            }
        }

        /// <summary>
        /// Returns a session for writing. With pooling enabled each call gets a fresh session from
        /// OpenWriteSession; otherwise the first call stores one in writeSession and every later
        /// call reuses it. Callers pair it with ReleaseWriteSession.
        /// </summary>
        private IDatabaseSession AcquireWriteSession()
        {
            IDatabaseSession session;
            bool flag = !poolingEnabled;
            if (!flag)
            {
                session = this.OpenWriteSession();
            }
            else
            {
                flag = !(writeSession == null);
                if (!flag)
                {
                    writeSession = this.OpenWriteSession();
                }
                session = writeSession;
            }
            return session;
        }

        /// <summary>
        /// Creates a cache session and checks it before use. Connection failures are wrapped with
        /// code 6. If the connection's L flag is false, the message about missing transaction
        /// support is passed to base.Session when present and an exception is thrown.
        /// SetReadOnly(false) is then called, with its failure wrapped as well. The failed flag
        /// makes the finally call Begin on the session only when the method exits by an exception
        /// after the session exists.
        /// </summary>
        private IDatabaseSession OpenWriteSession()
        {
            IDatabaseSession session = null;
            bool failed = true;
            try
            {
                try
                {
                    session = Connection.CreateCacheDatabase(true);
                    session.Close();
                }
                catch (System.Exception ex)
                {
                    // The original exception is kept as the inner exception so the cause of the
                    // connect failure stays visible.
                    throw SqlExceptionFactory.WrapException((ErrorCode)6, ex, "Error while connect to the write realDb.");
                }
                // A session whose connection reports L as false is rejected, so no write session
                // without that property is ever returned.
                bool flag = session.GetConnection().L;
                if (!flag)
                {
                    string message = "The realDB doesn't support transaction! The metadata cache failed!";
                    // base.Session may be null; the message is passed only when one is present,
                    // and the exception below is thrown in both cases.
                    flag = base.Session == null;
                    if (!flag)
                    {
                        base.Session.dd(1, LogCategory.MetaStorage, message);
                    }
                    throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)6, message);
                }
                try
                {
                    // Called after the connection check, so a rejected session never reaches this
                    // step.
                    session.SetReadOnly(false);
                }
                catch (System.Exception ex)
                {
                    throw SqlExceptionFactory.WrapException((ErrorCode)6, ex, "Unable to disable the auto-commit feature.");
                }
                // Set just before the return so that only the success path skips the Begin call in
                // the finally block.
                failed = false;
                IDatabaseSession result = session;
                return result;
            }
            finally
            {
                // Begin runs only when failed is still true and a session was created; if creation
                // itself threw, session is null and nothing is called.
                bool flag = !failed || session == null;
                if (!flag)
                {
                    session.Begin();
                }
            }
        }

        /// <summary>
        /// Counterpart of AcquireWriteSession: Begin is called only for pooled, per-call sessions,
        /// and the cached writeSession is left open for reuse.
        /// </summary>
        private void ReleaseWriteSession(IDatabaseSession session)
        {
            bool flag = !poolingEnabled;
            if (!flag)
            {
                session.Begin();
            }
        }

        /// <summary>
        /// Runs the base settings first, then builds cacheKey and checks that the six cache tables
        /// exist under the read lock. The key must be set before GetReadLock, because GetReadLock
        /// calls EnsureEntries, which looks up entryCache by cacheKey.
        /// </summary>
        public override void LoadSettings()
        {
            base.LoadSettings();
            // The key is derived only from the OAuth connection string passed through QQv, so two
            // providers built on equal connection strings get the same key and share entries and
            // lock objects.
            QQv keyBuilder = new QQv();
            keyBuilder.A(((Connection)(object)Connection).GetOAuthConnectionString());
            this.cacheKey = keyBuilder.b();
            // Lock is taken with Monitor.Enter(obj, ref lockTaken) so the finally block exits only
            // if the enter succeeded.
            object lockObj = GetReadLock();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession session = AcquireReadSession();
                try
                {
                    // All six collections are checked in this order; any that are missing are
                    // created in one pass by CreateCacheTables, which opens its own write session.
                    CreateCacheTables(session, new SchemaCollection[]
                    {
                        statusTable,
                        objectsTable,
                        columnsTable,
                        spParamsTable,
                        funcParamsTable,
                        this.indexesTable
                    });
                }
                finally
                {
                    ReleaseReadSession(session);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Does nothing when pooling is enabled, because no sessions or entries are kept in fields
        /// in that mode. Otherwise it calls Begin on each cached session under the matching lock,
        /// then removes this key's lock and shared entries from the static entryCache and clears
        /// the fields, so the next lock request builds them again.
        /// </summary>
        public override void Initialize()
        {
            // The empty branch is the pooled case; all work below runs only with pooling disabled.
            bool flag = !poolingEnabled;
            if (!flag)
            {
            }
            else
            {
                flag = (readSession != null);
                if (flag)
                {
                    // GetReadLock calls EnsureEntries, so after this point both entry fields are
                    // non-null and the removals below run.
                    object lockObj = GetReadLock();
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(lockObj, ref lockTaken);
                        readSession.Begin();
                    }
                    finally
                    {
                        flag = !lockTaken;
                        if (!flag)
                        {
                            Monitor.Exit(lockObj);
                        }
                    }
                }
                flag = (writeSession != null);
                if (flag)
                {
                    // The write session is handled under the write lock, so a Set method holding
                    // that lock is not interrupted mid-write.
                    object writeLockObj = GetWriteLock();
                    bool writeLockTaken = false;
                    try
                    {
                        Monitor.Enter(writeLockObj, ref writeLockTaken);
                        writeSession.Begin();
                    }
                    finally
                    {
                        flag = !writeLockTaken;
                        if (!flag)
                        {
                            Monitor.Exit(writeLockObj);
                        }
                    }
                }
                // The removals happen after both locks are released; the lock entry is removed
                // through RemoveQueryEntry and the shared entry through RemoveCacheEntry, both
                // keyed by cacheKey.
                flag = (this.lockEntry != null);
                if (flag)
                {
                    entryCache.RemoveQueryEntry(this.cacheKey);
                    this.lockEntry = null;
                }
                flag = (sharedEntry != null);
                if (flag)
                {
                    entryCache.RemoveCacheEntry(this.cacheKey);
                    sharedEntry = null;
                }
            }
        }

        /// <summary>
        /// Runs keyed queries on the cache under the write lock, chosen by level and item. "ROOT"
        /// runs the selector query of all six collections. "TABLE" with item "*", "INDEXES" or
        /// "COLUMNS" calls WriteColumns and WriteIndexes with null arrays, which run their keyed
        /// queries and status clearing without inserting rows or writing "E". Any other level does
        /// nothing before Lock.
        /// </summary>
        public override void QueryObjects(string catalog, string schema, string table, string level, string item)
        {
            object lockObj = GetWriteLock();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireWriteSession();
                try
                {
                    try
                    {
                        // Rollback is the first call on the borrowed session in every write path;
                        // a failure here is wrapped with code 6 and skips the catch below, yet the
                        // finally blocks still release the session and the lock.
                        target.Rollback();
                    }
                    catch (System.Exception ex)
                    {
                        throw SqlExceptionFactory.WrapException((ErrorCode)6, ex, "Error while beginning transaction");
                    }
                    // Level strings are compared with Equals, so "root" in lower case falls
                    // through to the "TABLE" test and, failing that, does nothing.
                    bool flag = !level.Equals("ROOT");
                    if (!flag)
                    {
                        // The six selector queries run one after another on the same session, each
                        // closed in its own finally, so a failure in one stops the rest and
                        // reaches the catch below.
                        QueryExecution query = statusTable.BuildSelectorQuery();
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        query = objectsTable.BuildSelectorQuery();
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        query = columnsTable.BuildSelectorQuery();
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        query = this.indexesTable.BuildSelectorQuery();
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        query = spParamsTable.BuildSelectorQuery();
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        query = funcParamsTable.BuildSelectorQuery();
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                    }
                    else
                    {
                        // A null level throws a NullReferenceException at the "ROOT" test, which
                        // the catch below reports and rethrows.
                        flag = !level.Equals("TABLE");
                        if (!flag)
                        {
                            // For "TABLE", a null item is rejected with "Not Support."; a non-null
                            // item other than "*", "INDEXES" or "COLUMNS" passes with no work
                            // done.
                            flag = (item == null);
                            if (!flag)
                            {
                                flag = !item.Equals("*");
                                if (!flag)
                                {
                                    // Passing null arrays means neither writer inserts rows, and
                                    // both skip their "E" status write because that needs a
                                    // non-null empty array.
                                    this.WriteColumns(target, catalog, schema, table, null);
                                    this.WriteIndexes(target, catalog, schema, table, null);
                                }
                                else
                                {
                                    flag = !item.Equals("INDEXES");
                                    if (!flag)
                                    {
                                        this.WriteIndexes(target, catalog, schema, table, null);
                                    }
                                    else
                                    {
                                        flag = !item.Equals("COLUMNS");
                                        if (!flag)
                                        {
                                            this.WriteColumns(target, catalog, schema, table, null);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Thrown inside the try, so the catch reports it, calls Unlock and
                                // rethrows the same exception.
                                throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)6, "Not Support.");
                            }
                        }
                    }
                    // Reached only when every query above succeeded; the catch path calls Unlock
                    // instead.
                    target.Lock();
                }
                catch (System.Exception ex2)
                {
                    // The message text mentions IndexInfo for every failure in this method,
                    // whatever level was requested.
                    bool flag = (base.Session != null);
                    if (flag)
                    {
                        base.Session.dd(1, LogCategory.MetaStorage, "Error while insert IndexInfo into the cache database. " + StringUtil2.xq(ex2));
                    }
                    // A failure of Unlock is reported but not thrown, so the caller always sees
                    // the first exception through the bare throw below.
                    try
                    {
                        target.Unlock();
                    }
                    catch (System.Exception)
                    {
                        flag = (base.Session != null);
                        if (flag)
                        {
                            base.Session.dd(1, LogCategory.MetaStorage, "Error while rollback transaction. " + StringUtil2.xq(ex2));
                        }
                    }
                    // A bare throw keeps the original stack trace of ex2.
                    throw;
                }
                finally
                {
                    // The session is released before the lock is exited, since this finally is
                    // nested inside the lock's try.
                    this.ReleaseWriteSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Always runs the "ROOT" branch of QueryObjects; the null catalog, schema and table are
        /// not used there.
        /// </summary>
        public override void StartBatch()
        {
            this.QueryObjects(null, null, null, "ROOT", "*");
        }

        /// <summary>
        /// Reads catalog rows from the objects table under the read lock. Non-empty rows are
        /// returned directly. With no rows, the status at ROOT/CATALOG (or the global "Catalogs"
        /// row) decides: if uQ holds for "E" and the status, an empty array is returned, otherwise
        /// null, which tells the caller the cache holds nothing for this request.
        /// </summary>
        public override CatalogInfo[] GetSchemas()
        {
            object lockObj = this.GetReadLock();
            bool lockTaken = false;
            CatalogInfo[] result;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireReadSession();
                try
                {
                    // Rows are read before any status, so a filled table answers without touching
                    // the status table.
                    QueryExecution query = objectsTable.U();
                    IItemCollection rows;
                    CatalogInfo[] array;
                    try
                    {
                        rows = query.Execute(target);
                        array = objectsTable.N(rows);
                    }
                    finally
                    {
                        query.Close();
                    }
                    // A null or zero-length array both fall through to the status lookup.
                    bool flag = array != null && array.Length > 0;
                    if (flag)
                    {
                        result = array;
                    }
                    else
                    {
                        // When ColumnMapRewriter.MB is true for "Catalogs" the status row keyed by
                        // nulls is read through ReadGlobalStatus; otherwise the per-key
                        // ROOT/CATALOG row is read, which also has null catalog, schema and table.
                        flag = !ColumnMapRewriter.MB(this.Connection, "Catalogs");
                        string status;
                        if (!flag)
                        {
                            status = this.ReadGlobalStatus(target, "Catalogs", null, null);
                        }
                        else
                        {
                            status = this.ReadStatus(target, null, null, null, "ROOT", "CATALOG");
                        }
                        // Only the "E" branch yields an empty array; an absent row or any other
                        // status gives null.
                        flag = !StringUtil2.uQ("E", status);
                        if (!flag)
                        {
                            result = new CatalogInfo[0];
                        }
                        else
                        {
                            result = null;
                        }
                    }
                }
                finally
                {
                    this.ReleaseReadSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike GetSchemas, this reads the status first and only queries rows when it is "F".
        /// With a null status the result is null; with "E" it is empty. With "F" the rows from
        /// objectsTable.J(catalog) are returned exactly as parsed, even if that array is empty. Any
        /// other status gives null.
        /// </summary>
        public override SessionInfo[] GetTables(string catalog)
        {
            object lockObj = this.GetReadLock();
            bool lockTaken = false;
            SessionInfo[] result;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireReadSession();
                try
                {
                    // The same MB test on "Schemas" is used by SetTables to decide where it
                    // writes, so reader and writer agree on the status key.
                    bool flag = !ColumnMapRewriter.MB(this.Connection, "Schemas");
                    string status;
                    if (!flag)
                    {
                        status = this.ReadGlobalStatus(target, "Schemas", null, null);
                    }
                    else
                    {
                        status = this.ReadStatus(target, catalog, null, null, "CATALOG", "SCHEMA");
                    }
                    // Null means no status row was found, which is checked before the "E" and "F"
                    // tests.
                    flag = (status == null);
                    if (flag)
                    {
                        result = null;
                    }
                    else
                    {
                        flag = !StringUtil2.uQ("E", status);
                        if (!flag)
                        {
                            result = new SessionInfo[0];
                        }
                        else
                        {
                            // Only the "F" path runs a query, so catalogs recorded as empty cost
                            // one status read.
                            flag = !StringUtil2.uQ("F", status);
                            if (!flag)
                            {
                                QueryExecution query = objectsTable.J(catalog);
                                IItemCollection rows;
                                SessionInfo[] array;
                                try
                                {
                                    rows = query.Execute(target);
                                    array = objectsTable.D(rows);
                                }
                                finally
                                {
                                    query.Close();
                                }
                                result = array;
                            }
                            else
                            {
                                // A status other than "E" or "F" is treated like a missing entry.
                                result = null;
                            }
                        }
                    }
                }
                finally
                {
                    this.ReleaseReadSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves catalog and schema through the base class, then merges the status of every
        /// requested table type with MergeStatus. A merged null with no table name gives null. A
        /// merged null with a table name still queries rows and returns them when non-empty, null
        /// otherwise. "F" returns the queried rows as they are, and "E" returns an empty array.
        /// </summary>
        public override TableInfo[] GetViews(string catalog, string schema, string table, string[] tableTypes)
        {
            object lockObj = this.GetReadLock();
            bool lockTaken = false;
            TableInfo[] result;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireReadSession();
                try
                {
                    // Catalog and schema are resolved before any lookup so status keys match those
                    // written by SetViews, which resolves the same way.
                    catalog = base.ResolveSchema(catalog);
                    schema = base.ResolveTable(schema);
                    // A null list of types is replaced with the full list from
                    // ObjectTypeNames.J(), so status is checked for every type.
                    bool flag = tableTypes == null;
                    if (flag)
                    {
                        tableTypes = ObjectTypeNames.J();
                    }
                    // Status starts at null; with a zero-length type list the loop never runs and
                    // the method takes the null-status branch.
                    string status = null;
                    int index = 0;
                    while (index < tableTypes.Length)
                    {
                        // For example, with types {A, B}: statuses "F" and "E" merge to "F". "E"
                        // and "E" merge to "E". Any null makes the result null and stops the loop.
                        string typeStatus = this.ReadStatus(target, catalog, schema, null, "SCHEMA", tableTypes[index]);
                        if (typeStatus == null)
                        {
                            status = null;
                            break;
                        }
                        status = CacheMetadataProvider.MergeStatus(status, typeStatus);
                        index++;
                    }
                    // A null merged status means at least one type has no status row, or no types
                    // were given.
                    flag = (status == null);
                    if (flag)
                    {
                        // Without a table name there is no narrow query to try, so the answer is
                        // null and the caller must fetch from the source.
                        flag = (table == null);
                        if (flag)
                        {
                            result = null;
                        }
                        else
                        {
                            // A specific table may already be cached through RunBatchItem, which
                            // writes rows without writing status, so rows are looked up even when
                            // status is missing.
                            QueryExecution query = objectsTable.F(catalog, schema, table, tableTypes);
                            IItemCollection rows;
                            TableInfo[] array;
                            try
                            {
                                rows = query.Execute(target);
                                array = objectsTable.H(rows);
                            }
                            finally
                            {
                                query.Close();
                            }
                            flag = (array != null && array.Length > 0);
                            if (flag)
                            {
                                result = array;
                            }
                            else
                            {
                                result = null;
                            }
                        }
                    }
                    else
                    {
                        // With merged "F" the queried rows are returned even if empty, since at
                        // least one type was recorded as filled.
                        flag = StringUtil2.uQ("F", status);
                        if (flag)
                        {
                            QueryExecution query = objectsTable.F(catalog, schema, table, tableTypes);
                            IItemCollection rows;
                            TableInfo[] array;
                            try
                            {
                                rows = query.Execute(target);
                                array = objectsTable.H(rows);
                            }
                            finally
                            {
                                query.Close();
                            }
                            result = array;
                        }
                        else
                        {
                            // Merged "E" means every type was recorded as empty, so no query is
                            // needed.
                            flag = StringUtil2.uQ("E", status);
                            if (flag)
                            {
                                result = new TableInfo[0];
                            }
                            else
                            {
                                result = null;
                            }
                        }
                    }
                }
                finally
                {
                    this.ReleaseReadSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads rows from objectsTable.t for the resolved key and returns them when non-empty.
        /// Otherwise it reads the SCHEMA/PROCEDURE status (or the global "Procedures" row) and
        /// returns an empty array when uQ holds for "E", else null. It is the read side of
        /// SetIndexes, which writes the same status keys.
        /// </summary>
        public override ProcedureInfo[] GetIndexes(string catalog, string schema, string table)
        {
            object lockObj = this.GetReadLock();
            bool lockTaken = false;
            ProcedureInfo[] result;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireReadSession();
                try
                {
                    catalog = base.ResolveSchema(catalog);
                    schema = base.ResolveTable(schema);
                    // The table argument narrows the row query, but the status below is keyed only
                    // by catalog and schema.
                    QueryExecution query = objectsTable.t(catalog, schema, table);
                    IItemCollection rows;
                    ProcedureInfo[] array;
                    try
                    {
                        rows = query.Execute(target);
                        array = objectsTable.V(rows);
                    }
                    finally
                    {
                        query.Close();
                    }
                    // A non-empty result returns at once, so the status lookup runs only when
                    // nothing was cached.
                    bool flag = array != null && array.Length > 0;
                    if (flag)
                    {
                        result = array;
                    }
                    else
                    {
                        // The MB test on "Procedures" matches the one SetIndexes uses to key its
                        // status row.
                        flag = !ColumnMapRewriter.MB(this.Connection, "Procedures");
                        string status;
                        if (!flag)
                        {
                            status = this.ReadGlobalStatus(target, "Procedures", null, null);
                        }
                        else
                        {
                            status = this.ReadStatus(target, catalog, schema, null, "SCHEMA", "PROCEDURE");
                        }
                        // An absent status or "F" with no rows both return null here.
                        flag = !StringUtil2.uQ("E", status);
                        if (!flag)
                        {
                            result = new ProcedureInfo[0];
                        }
                        else
                        {
                            result = null;
                        }
                    }
                }
                finally
                {
                    this.ReleaseReadSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
            return result;
        }

        /// <summary>
        /// Same shape as GetIndexes but for the SCHEMA/FUNCTION status and the objectsTable.k row
        /// query; SetKeysInfo writes the rows and, through WriteFunctionStatus, the status this
        /// method reads.
        /// </summary>
        public override ProcedureInfo[] GetKeysInfo(string catalog, string schema, string table)
        {
            object lockObj = this.GetReadLock();
            bool lockTaken = false;
            ProcedureInfo[] result;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireReadSession();
                try
                {
                    catalog = base.ResolveSchema(catalog);
                    schema = base.ResolveTable(schema);
                    // Rows are queried with the resolved catalog and schema, the same form the
                    // status lookups use.
                    QueryExecution query = objectsTable.k(catalog, schema, table);
                    IItemCollection rows;
                    ProcedureInfo[] array;
                    try
                    {
                        rows = query.Execute(target);
                        array = objectsTable.S(rows);
                    }
                    finally
                    {
                        query.Close();
                    }
                    bool flag = array != null && array.Length > 0;
                    if (flag)
                    {
                        result = array;
                    }
                    else
                    {
                        // The MB test on "Functions" matches WriteFunctionStatus, so the global
                        // and per-schema rows are never mixed.
                        flag = !ColumnMapRewriter.MB(this.Connection, "Functions");
                        string status;
                        if (!flag)
                        {
                            status = this.ReadGlobalStatus(target, "Functions", null, null);
                        }
                        else
                        {
                            status = this.ReadStatus(target, catalog, schema, null, "SCHEMA", "FUNCTION");
                        }
                        flag = !StringUtil2.uQ("E", status);
                        if (!flag)
                        {
                            result = new ProcedureInfo[0];
                        }
                        else
                        {
                            result = null;
                        }
                    }
                }
                finally
                {
                    this.ReleaseReadSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns cached column rows for the resolved key. With no rows, the status at
        /// TABLE/COLUMNS (or the global "Columns" row) decides. "F" returns the row array as it is,
        /// which is null or empty here; "E" returns a new empty array; anything else gives null.
        /// RunBatchWithArgs and CreateCacheTables both call into this shape of lookup.
        /// </summary>
        public override ColumnInfo2[] GetProcedures(string catalog, string schema, string table)
        {
            object lockObj = this.GetReadLock();
            bool lockTaken = false;
            ColumnInfo2[] result;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireReadSession();
                try
                {
                    catalog = base.ResolveSchema(catalog);
                    schema = base.ResolveTable(schema);
                    // Columns use columnsTable with its own query and reader pair.
                    QueryExecution query = columnsTable.GetColumns(catalog, schema, table);
                    IItemCollection rows;
                    ColumnInfo2[] array;
                    try
                    {
                        rows = query.Execute(target);
                        array = columnsTable.ReadColumns(rows);
                    }
                    finally
                    {
                        query.Close();
                    }
                    bool flag = array != null && array.Length > 0;
                    if (flag)
                    {
                        result = array;
                    }
                    else
                    {
                        // The MB test on "Columns" is the same test WriteColumns uses before
                        // writing a global or per-table status.
                        flag = !ColumnMapRewriter.MB(this.Connection, "Columns");
                        string status;
                        if (!flag)
                        {
                            status = this.ReadGlobalStatus(target, "Columns", null, null);
                        }
                        else
                        {
                            status = this.ReadStatus(target, catalog, schema, table, "TABLE", "COLUMNS");
                        }
                        // Unlike the other readers, "F" is tested first and returns the array from
                        // the query rather than a fresh empty one.
                        flag = StringUtil2.uQ("F", status);
                        if (flag)
                        {
                            result = array;
                        }
                        else
                        {
                            // An absent status reaches this test too and, unless uQ holds for it,
                            // leads to null.
                            flag = !StringUtil2.uQ("E", status);
                            if (!flag)
                            {
                                result = new ColumnInfo2[0];
                            }
                            else
                            {
                                result = null;
                            }
                        }
                    }
                }
                finally
                {
                    this.ReleaseReadSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads procedure parameter rows through spParamsTable for the resolved key; with none,
        /// the PROCEDURE/PROCEDUREPARAMETERS status (or the global "SPParameters" row) yields an
        /// empty array when uQ holds for "E", else null.
        /// </summary>
        public override ProcedureParameterInfo[] GetColumnsInfo(string catalog, string schema, string table)
        {
            object lockObj = this.GetReadLock();
            bool lockTaken = false;
            ProcedureParameterInfo[] result;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireReadSession();
                try
                {
                    catalog = base.ResolveSchema(catalog);
                    schema = base.ResolveTable(schema);
                    // spParamsTable.X is called once with the key to build the query and once with
                    // the rows to read them.
                    QueryExecution query = spParamsTable.X(catalog, schema, table);
                    IItemCollection rows;
                    ProcedureParameterInfo[] array;
                    try
                    {
                        rows = query.Execute(target);
                        array = spParamsTable.X(rows);
                    }
                    finally
                    {
                        query.Close();
                    }
                    bool flag = array != null && array.Length > 0;
                    if (flag)
                    {
                        result = array;
                    }
                    else
                    {
                        // SetColumnsInfo tests MB on "SPParameters" in the same way, so the status
                        // written there is the one read here.
                        flag = !ColumnMapRewriter.MB(this.Connection, "SPParameters");
                        string status;
                        if (!flag)
                        {
                            status = this.ReadGlobalStatus(target, "SPParameters", null, null);
                        }
                        else
                        {
                            status = this.ReadStatus(target, catalog, schema, table, "PROCEDURE", "PROCEDUREPARAMETERS");
                        }
                        flag = !StringUtil2.uQ("E", status);
                        if (!flag)
                        {
                            result = new ProcedureParameterInfo[0];
                        }
                        else
                        {
                            result = null;
                        }
                    }
                }
                finally
                {
                    this.ReleaseReadSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads function parameter rows through funcParamsTable; with none, the
        /// FUNCTION/FUNCTIONPARAMETERS status (or the global "FunctionParameters" row) yields an
        /// empty array when uQ holds for "E", else null.
        /// </summary>
        public override ProcedureParameterInfo[] GetParametersInfo(string catalog, string schema, string table)
        {
            object lockObj = this.GetReadLock();
            bool lockTaken = false;
            ProcedureParameterInfo[] result;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireReadSession();
                try
                {
                    catalog = base.ResolveSchema(catalog);
                    schema = base.ResolveTable(schema);
                    // The key is resolved above so it matches the status key written by
                    // WriteFunctionParameterStatus.
                    QueryExecution query = funcParamsTable.GetFunctions(catalog, schema, table);
                    IItemCollection rows;
                    ProcedureParameterInfo[] array;
                    try
                    {
                        rows = query.Execute(target);
                        array = funcParamsTable.ReadFunctions(rows);
                    }
                    finally
                    {
                        query.Close();
                    }
                    bool flag = array != null && array.Length > 0;
                    if (flag)
                    {
                        result = array;
                    }
                    else
                    {
                        // The "FunctionParameters" test pairs with WriteFunctionParameterStatus,
                        // which chooses global or per-function keys by the same call.
                        flag = !ColumnMapRewriter.MB(this.Connection, "FunctionParameters");
                        string status;
                        if (!flag)
                        {
                            status = this.ReadGlobalStatus(target, "FunctionParameters", null, null);
                        }
                        else
                        {
                            status = this.ReadStatus(target, catalog, schema, table, "FUNCTION", "FUNCTIONPARAMETERS");
                        }
                        flag = !StringUtil2.uQ("E", status);
                        if (!flag)
                        {
                            result = new ProcedureParameterInfo[0];
                        }
                        else
                        {
                            result = null;
                        }
                    }
                }
                finally
                {
                    this.ReleaseReadSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns cached rows from the indexes table. When no rows exist, "E" at TABLE/INDEX (or
        /// the global row) gives an empty array; otherwise null.
        /// </summary>
        public override ExtendedConnectionOptions[] GetForeignKeys(string catalog, string schema, string table)
        {
            object lockObj = this.GetReadLock();
            bool lockTaken = false;
            ExtendedConnectionOptions[] result;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireReadSession();
                try
                {
                    catalog = base.ResolveSchema(catalog);
                    schema = base.ResolveTable(schema);
                    // Index rows use indexesTable, which SetForeignKeys fills through
                    // WriteIndexes.
                    QueryExecution query = this.indexesTable.R(catalog, schema, table);
                    IItemCollection rows;
                    ExtendedConnectionOptions[] array;
                    try
                    {
                        rows = query.Execute(target);
                        array = this.indexesTable.ReadColumns(rows);
                    }
                    finally
                    {
                        query.Close();
                    }
                    bool flag = array != null && array.Length > 0;
                    if (flag)
                    {
                        result = array;
                    }
                    else
                    {
                        // WriteIndexes always writes its status under the resolved per-table key,
                        // whichever way MB answers for "Indexes".
                        flag = !ColumnMapRewriter.MB(this.Connection, "Indexes");
                        string status;
                        if (!flag)
                        {
                            status = this.ReadGlobalStatus(target, "Indexes", null, null);
                        }
                        else
                        {
                            status = this.ReadStatus(target, catalog, schema, table, "TABLE", "INDEX");
                        }
                        flag = !StringUtil2.uQ("E", status);
                        if (!flag)
                        {
                            result = new ExtendedConnectionOptions[0];
                        }
                        else
                        {
                            result = null;
                        }
                    }
                }
                finally
                {
                    this.ReleaseReadSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
            return result;
        }

        /// <summary>
        /// No triggers are cached; every call returns a new zero-length array and touches neither
        /// lock nor session.
        /// </summary>
        public override ConnectionDescriptor2[] GetTriggers(string catalog, string schema, string table)
        {
            ConnectionDescriptor2[] result = new ConnectionDescriptor2[0];
            return result;
        }

        /// <summary>
        /// Restrictions are not cached either; the type argument is not used and an empty array
        /// comes back every time.
        /// </summary>
        public override ConnectionOptions2[] GetRestrictions(string catalog, string schema, string table, int type)
        {
            ConnectionOptions2[] result = new ConnectionOptions2[0];
            return result;
        }

        /// <summary>
        /// Replaces the cached catalog list under the write lock. It runs objectsTable.c(), inserts
        /// one row per catalog through the batch writer, clears the ROOT/CATALOG status and writes
        /// it as "F" when catalogs has at least one entry or "E" for null or zero-length input. The
        /// whole sequence ends with Lock, or with Unlock and a rethrow on any failure.
        /// </summary>
        public override void SetSchemas(CatalogInfo[] catalogs)
        {
            object lockObj = this.GetWriteLock();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireWriteSession();
                try
                {
                    try
                    {
                        // Rollback runs before any write so every step below shares one unit of
                        // work on the session.
                        target.Rollback();
                    }
                    catch (System.Exception ex)
                    {
                        throw SqlExceptionFactory.WrapException((ErrorCode)6, ex, "Error while beginning transaction");
                    }
                    try
                    {
                        // The status and objects tables are handed to a call on the session's
                        // NameMapper view with NameMapper.azt; any exception from that call is
                        // discarded so the write goes on.
                        ResultList<SelectQuery> lockedTables = new ResultList<SelectQuery>();
                        lockedTables.Add(statusTable.GetSession());
                        lockedTables.Add(objectsTable.GetSession());
                        try
                        {
                            ((NameMapper)(object)target).nv(lockedTables, NameMapper.azt);
                        }
                        catch (System.Exception)
                        {
                        }
                        // Runs before the insert so the new rows do not sit beside rows left from
                        // an earlier call.
                        QueryExecution query = objectsTable.c();
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        // Null and zero-length arrays skip the insert but still reach the status
                        // write, which then records "E".
                        bool flag = !(catalogs == null || catalogs.Length <= 0);
                        if (flag)
                        {
                            ICommandText command = objectsTable.N();
                            // Rows are inserted only when the session implements IBatchWriter; the
                            // status step below runs either way.
                            flag = (target is IBatchWriter);
                            if (flag)
                            {
                                // The four parameters are created once and reused for every row,
                                // with only their values changed inside the loop; p3 keeps the
                                // value given at creation.
                                BindParameter param0 = new BindParameter("p0", 11);
                                BindParameter param1 = new BindParameter("p1", 16);
                                BindParameter param2 = new BindParameter("p2", 16);
                                BindParameter param3 = new BindParameter("p3", 6, DateValue.c());
                                BindParameterList bindings = new BindParameterList(4);
                                bindings.Add(param0);
                                bindings.Add(param1);
                                bindings.Add(param2);
                                bindings.Add(param3);
                                IBatchWriter writer = (IBatchWriter)target;
                                ValueConverter converter = new ValueConverter();
                                for (int i = 0; i < catalogs.Length; i++)
                                {
                                    // p0 is a 1-based row number, so three catalogs are written
                                    // with p0 = 1, 2 and 3.
                                    param0.SetValue(1 + i);
                                    param1.SetValue(catalogs[i].E());
                                    param2.SetValue(converter.t(catalogs[i]));
                                    writer.WriteBatchWithOptions(null, command, bindings);
                                }
                                // GetCounts and Flush run once after all rows are queued; Flush is
                                // in a finally so it also runs when GetCounts throws.
                                try
                                {
                                    writer.GetCounts();
                                }
                                finally
                                {
                                    writer.Flush();
                                }
                            }
                        }
                        // The first statusTable.U call takes a list of types and the second a
                        // single type and a status value; both run in this order so each call
                        // leaves one ROOT/CATALOG row.
                        ResultList<string> statusTypes = new ResultList<string>();
                        statusTypes.Add("CATALOG");
                        query = statusTable.U(null, null, null, "ROOT", statusTypes);
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        // For example, catalogs of length 2 records "F", while null or length 0
                        // records "E", which GetSchemas turns into an empty array.
                        string status = (catalogs != null && catalogs.Length > 0) ? "F" : "E";
                        query = statusTable.U(null, null, null, "ROOT", "CATALOG", status);
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        // Like the table-lock call, Pi on the NameMapper view may throw without
                        // stopping the write.
                        try
                        {
                            ((NameMapper)(object)target).Pi();
                        }
                        catch (System.Exception)
                        {
                        }
                        // Reached only when every step succeeded; on failure the catch calls
                        // Unlock instead.
                        target.Lock();
                    }
                    catch (System.Exception ex5)
                    {
                        // The message names CatalogInfo; it is passed along only when base.Session
                        // is not null.
                        bool flag = (base.Session != null);
                        if (flag)
                        {
                            base.Session.dd(1, LogCategory.MetaStorage, "Error while insert CatalogInfo into the cache database. " + StringUtil2.xq(ex5));
                        }
                        // If Unlock itself throws, that second failure is only reported and the
                        // original exception still propagates.
                        try
                        {
                            target.Unlock();
                        }
                        catch (System.Exception)
                        {
                            flag = (base.Session != null);
                            if (flag)
                            {
                                base.Session.dd(1, LogCategory.MetaStorage, "Error while rollback transaction. " + StringUtil2.xq(ex5));
                            }
                        }
                        // A bare throw keeps the stack of the first exception for the caller.
                        throw;
                    }
                }
                finally
                {
                    // Released before the lock exits, so another writer never receives a session
                    // this call still uses.
                    this.ReleaseWriteSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Replaces cached schema rows for one catalog the same way SetSchemas does for catalogs.
        /// Rows are written with the objectsTable.F() command and a 1-based p0. The CATALOG/SCHEMA
        /// status is keyed by the resolved catalog, or by null when the global mode applies, and
        /// records "F" or "E" from the length of schemas.
        /// </summary>
        public override void SetTables(string catalog, SessionInfo[] schemas)
        {
            object lockObj = this.GetWriteLock();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireWriteSession();
                try
                {
                    try
                    {
                        target.Rollback();
                    }
                    catch (System.Exception ex)
                    {
                        throw SqlExceptionFactory.WrapException((ErrorCode)6, ex, "Error while beginning transaction");
                    }
                    try
                    {
                        ResultList<SelectQuery> lockedTables = new ResultList<SelectQuery>();
                        lockedTables.Add(statusTable.GetSession());
                        lockedTables.Add(objectsTable.GetSession());
                        try
                        {
                            ((NameMapper)(object)target).nv(lockedTables, NameMapper.azt);
                        }
                        catch (System.Exception)
                        {
                        }
                        // The keyed query takes the catalog as given, while the status below uses
                        // the resolved catalog or null.
                        QueryExecution query = objectsTable.A(catalog);
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        // A null schemas array behaves like an empty one here and in the status
                        // value below.
                        bool flag = !(schemas == null || schemas.Length <= 0);
                        if (flag)
                        {
                            ICommandText command = objectsTable.F();
                            flag = (target is IBatchWriter);
                            if (flag)
                            {
                                BindParameter param0 = new BindParameter("p0", 11);
                                BindParameter param1 = new BindParameter("p1", 16);
                                BindParameter param2 = new BindParameter("p2", 16);
                                BindParameter param3 = new BindParameter("p3", 16);
                                BindParameter param4 = new BindParameter("p4", 6, DateValue.c());
                                BindParameterList bindings = new BindParameterList(5);
                                bindings.Add(param0);
                                bindings.Add(param1);
                                bindings.Add(param2);
                                bindings.Add(param3);
                                bindings.Add(param4);
                                IBatchWriter writer = (IBatchWriter)target;
                                ValueConverter converter = new ValueConverter();
                                for (int i = 0; i < schemas.Length; i++)
                                {
                                    // For two schemas, p0 takes 1 and 2; p1 to p3 carry each
                                    // schema's name, value and the converter output.
                                    param0.SetValue(1 + i);
                                    param1.SetValue(schemas[i].GetName());
                                    param2.SetValue(schemas[i].GetValue());
                                    param3.SetValue(converter.t(schemas[i]));
                                    writer.WriteBatchWithOptions(null, command, bindings);
                                }
                                try
                                {
                                    writer.GetCounts();
                                }
                                finally
                                {
                                    writer.Flush();
                                }
                            }
                        }
                        // The status is stored under a null catalog when ColumnMapRewriter.MB
                        // returns true for "Schemas", the same test GetTables uses when it
                        // chooses where to read.
                        flag = !ColumnMapRewriter.MB(this.Connection, "Schemas");
                        string resolvedCatalog;
                        if (!flag)
                        {
                            resolvedCatalog = null;
                        }
                        else
                        {
                            resolvedCatalog = base.ResolveSchema(catalog);
                        }
                        ResultList<string> statusTypes = new ResultList<string>();
                        statusTypes.Add("SCHEMA");
                        // The list form of U runs before the single-type form so one
                        // CATALOG/SCHEMA status row remains for this key.
                        query = statusTable.U(resolvedCatalog, null, null, "CATALOG", statusTypes);
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        // For example, five schemas give "F" and a zero-length array gives "E",
                        // which GetTables turns into an empty array without a row query.
                        string status = (schemas != null && schemas.Length > 0) ? "F" : "E";
                        query = statusTable.U(resolvedCatalog, null, null, "CATALOG", "SCHEMA", status);
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        try
                        {
                            ((NameMapper)(object)target).Pi();
                        }
                        catch (System.Exception)
                        {
                        }
                        target.Lock();
                    }
                    catch (System.Exception ex5)
                    {
                        bool flag = (base.Session != null);
                        if (flag)
                        {
                            base.Session.dd(1, LogCategory.MetaStorage, "Error while insert CatalogInfo into the cache database. " + StringUtil2.xq(ex5));
                        }
                        try
                        {
                            target.Unlock();
                        }
                        catch (System.Exception)
                        {
                            flag = (base.Session != null);
                            if (flag)
                            {
                                base.Session.dd(1, LogCategory.MetaStorage, "Error while rollback transaction. " + StringUtil2.xq(ex5));
                            }
                        }
                        throw;
                    }
                }
                finally
                {
                    this.ReleaseWriteSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Replaces cached table-like objects for a key and a set of types. It runs objectsTable.t
        /// with the types as passed, then loads the rows through a bulk session when one is
        /// available, or through the batch writer otherwise. Only when table is null are statuses
        /// rewritten per type: first cleared for all types, then set to "F" or "E" when tables is
        /// not null. A call with a table name writes rows but no status.
        /// </summary>
        public override void SetViews(string catalog, string schema, string table, string[] tableTypes, TableInfo[] tables)
        {
            object lockObj = this.GetWriteLock();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireWriteSession();
                try
                {
                    try
                    {
                        target.Rollback();
                    }
                    catch (System.Exception ex)
                    {
                        throw SqlExceptionFactory.WrapException((ErrorCode)6, ex, "Error while beginning transaction");
                    }
                    try
                    {
                        ResultList<SelectQuery> lockedTables = new ResultList<SelectQuery>();
                        lockedTables.Add(statusTable.GetSession());
                        lockedTables.Add(objectsTable.GetSession());
                        try
                        {
                            ((NameMapper)(object)target).nv(lockedTables, NameMapper.azt);
                        }
                        catch (System.Exception)
                        {
                        }
                        // This query receives tableTypes before the null replacement below, so a
                        // null list reaches it as null.
                        QueryExecution query = objectsTable.t(catalog, schema, table, tableTypes);
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        // Both load paths are skipped for null or zero-length input; the status
                        // step below still runs when table is null.
                        bool flag = !(tables == null || tables.Length <= 0);
                        if (flag)
                        {
                            // The values 4000 and 1800 go into CacheOptions and are passed to
                            // GetSession as (bdj, Y); a null result selects the batch writer path
                            // instead.
                            CacheOptions options = new CacheOptions();
                            options.Y = 4000;
                            options.bdj = 1800;
                            IDbSession bulk = target.GetSession(options.bdj, options.Y);
                            flag = (bulk != null);
                            if (flag)
                            {
                                try
                                {
                                    // The bulk session is bound to a transaction from
                                    // BeginTransaction, attached to the objects table and filled
                                    // from the table built by objectsTable.G; Refresh in the
                                    // finally runs even if filling fails.
                                    bulk.BindTransaction(target.BeginTransaction());
                                    bulk.Attach(objectsTable.GetSession());
                                    bulk.FillTable(objectsTable.G(tables));
                                }
                                finally
                                {
                                    bulk.Refresh();
                                }
                            }
                            else
                            {
                                // Fallback when no bulk session is available; like the other Set
                                // methods it writes only when the session is an IBatchWriter.
                                ICommandText command = objectsTable.J();
                                flag = (target is IBatchWriter);
                                if (flag)
                                {
                                    BindParameter param0 = new BindParameter("p0", 11);
                                    BindParameter param1 = new BindParameter("p1", 16);
                                    BindParameter param2 = new BindParameter("p2", 16);
                                    BindParameter param3 = new BindParameter("p3", 16);
                                    BindParameter param4 = new BindParameter("p4", 16);
                                    BindParameter param5 = new BindParameter("p5", 16);
                                    BindParameter param6 = new BindParameter("p6", 16);
                                    BindParameter param7 = new BindParameter("p7", 3);
                                    BindParameter param8 = new BindParameter("p8", 16);
                                    BindParameter param9 = new BindParameter("p9", 6, DateValue.c());
                                    BindParameterList bindings = new BindParameterList(10);
                                    bindings.Add(param0);
                                    bindings.Add(param1);
                                    bindings.Add(param2);
                                    bindings.Add(param3);
                                    bindings.Add(param4);
                                    bindings.Add(param5);
                                    bindings.Add(param6);
                                    bindings.Add(param7);
                                    bindings.Add(param8);
                                    bindings.Add(param9);
                                    IBatchWriter writer = (IBatchWriter)target;
                                    ValueConverter converter = new ValueConverter();
                                    for (int i = 0; i < tables.Length; i++)
                                    {
                                        // p0 is 1-based; p1 to p7 take the TableInfo getters and
                                        // p8 the converter output, so for tables of length 3 the
                                        // rows carry p0 = 1, 2, 3.
                                        param0.SetValue(1 + i);
                                        param1.SetValue(tables[i].W());
                                        param2.SetValue(tables[i].b());
                                        param3.SetValue(tables[i].E());
                                        param4.SetValue(tables[i].Y());
                                        param5.SetValue(tables[i].D());
                                        param6.SetValue(tables[i].q());
                                        param7.SetValue(tables[i].c());
                                        param8.SetValue(converter.t(tables[i]));
                                        writer.WriteBatchWithOptions(null, command, bindings);
                                    }
                                    try
                                    {
                                        // The length test always holds here because the enclosing
                                        // branch required at least one table.
                                        bool hasRows = tables.Length > 0;
                                        if (hasRows)
                                        {
                                            writer.GetCounts();
                                        }
                                    }
                                    finally
                                    {
                                        writer.Flush();
                                    }
                                }
                            }
                        }
                        // Status applies only to a whole schema; a call for one table, as
                        // RunBatchItem makes, leaves the schema status as it was.
                        flag = (table == null);
                        if (flag)
                        {
                            string resolvedCatalog = base.ResolveSchema(catalog);
                            string resolvedSchema = base.ResolveTable(schema);
                            // The replacement with the full type list affects only the status
                            // step, so every type in it gets its status rewritten.
                            flag = (tableTypes == null);
                            if (flag)
                            {
                                tableTypes = ObjectTypeNames.J();
                            }
                            ResultList<string> statusTypes = new ResultList<string>();
                            for (int i = 0; i < tableTypes.Length; i++)
                            {
                                statusTypes.Add(tableTypes[i]);
                            }
                            // All listed types are cleared in one call before new values are
                            // written type by type.
                            query = statusTable.U(resolvedCatalog, resolvedSchema, null, "SCHEMA", statusTypes);
                            try
                            {
                                query.Execute(target);
                            }
                            finally
                            {
                                query.Close();
                            }
                            // With tables null the cleared statuses are not rewritten, so GetViews
                            // later merges a null status for those types.
                            flag = (tables != null);
                            if (flag)
                            {
                                // For example, types {TABLE, VIEW} with zero tables write "E"
                                // twice, and GetViews then merges them to "E" and returns an empty
                                // array.
                                string status = (tables.Length > 0) ? "F" : "E";
                                for (int i = 0; i < tableTypes.Length; i++)
                                {
                                    query = statusTable.U(resolvedCatalog, resolvedSchema, null, "SCHEMA", tableTypes[i], status);
                                    try
                                    {
                                        query.Execute(target);
                                    }
                                    finally
                                    {
                                        query.Close();
                                    }
                                }
                            }
                        }
                        try
                        {
                            ((NameMapper)(object)target).Pi();
                        }
                        catch (System.Exception)
                        {
                        }
                        target.Lock();
                    }
                    catch (System.Exception ex5)
                    {
                        bool flag = (base.Session != null);
                        if (flag)
                        {
                            base.Session.dd(1, LogCategory.MetaStorage, "Error while insert TableInfo into the cache database. " + StringUtil2.xq(ex5));
                        }
                        try
                        {
                            target.Unlock();
                        }
                        catch (System.Exception)
                        {
                            flag = (base.Session != null);
                            if (flag)
                            {
                                base.Session.dd(1, LogCategory.MetaStorage, "Error while rollback transaction. " + StringUtil2.xq(ex5));
                            }
                        }
                        throw;
                    }
                }
                finally
                {
                    this.ReleaseWriteSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Replaces cached procedure rows, using objectsTable.c with the key and objectsTable.p for
        /// inserts; it mirrors WriteFunctions except that procedures are written inline. The
        /// SCHEMA/PROCEDURE status is rewritten only when table is null, keyed globally or per
        /// schema by the same MB test GetIndexes uses.
        /// </summary>
        public override void SetIndexes(string catalog, string schema, string table, ProcedureInfo[] procedures)
        {
            object lockObj = this.GetWriteLock();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireWriteSession();
                try
                {
                    try
                    {
                        target.Rollback();
                    }
                    catch (System.Exception ex)
                    {
                        throw SqlExceptionFactory.WrapException((ErrorCode)6, ex, "Error while beginning transaction");
                    }
                    try
                    {
                        ResultList<SelectQuery> lockedTables = new ResultList<SelectQuery>();
                        lockedTables.Add(statusTable.GetSession());
                        lockedTables.Add(objectsTable.GetSession());
                        try
                        {
                            ((NameMapper)(object)target).nv(lockedTables, NameMapper.azt);
                        }
                        catch (System.Exception)
                        {
                        }
                        // The keyed query uses the raw arguments; the status below uses resolved
                        // or null keys.
                        QueryExecution query = objectsTable.c(catalog, schema, table);
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        bool flag = !(procedures == null || procedures.Length <= 0);
                        if (flag)
                        {
                            // Eight parameters are bound; p0 is the 1-based row number and p1 to
                            // p6 come from each ProcedureInfo.
                            ICommandText command = objectsTable.p();
                            flag = (target is IBatchWriter);
                            if (flag)
                            {
                                BindParameter param0 = new BindParameter("p0", 11);
                                BindParameter param1 = new BindParameter("p1", 16);
                                BindParameter param2 = new BindParameter("p2", 16);
                                BindParameter param3 = new BindParameter("p3", 16);
                                BindParameter param4 = new BindParameter("p4", 16);
                                BindParameter param5 = new BindParameter("p5", 16);
                                BindParameter param6 = new BindParameter("p6", 16);
                                BindParameter param7 = new BindParameter("p7", 6, DateValue.c());
                                BindParameterList bindings = new BindParameterList(10);
                                bindings.Add(param0);
                                bindings.Add(param1);
                                bindings.Add(param2);
                                bindings.Add(param3);
                                bindings.Add(param4);
                                bindings.Add(param5);
                                bindings.Add(param6);
                                bindings.Add(param7);
                                IBatchWriter writer = (IBatchWriter)target;
                                ValueConverter converter = new ValueConverter();
                                for (int i = 0; i < procedures.Length; i++)
                                {
                                    // For procedures of length 2, p0 is 1 then 2, each written
                                    // with the same command and binding list.
                                    param0.SetValue(1 + i);
                                    param1.SetValue(procedures[i].R());
                                    param2.SetValue(procedures[i].p());
                                    param3.SetValue(procedures[i].W());
                                    param4.SetValue(procedures[i].U());
                                    param5.SetValue(procedures[i].k());
                                    param6.SetValue(converter.t(procedures[i]));
                                    writer.WriteBatchWithOptions(null, command, bindings);
                                }
                                try
                                {
                                    writer.GetCounts();
                                }
                                finally
                                {
                                    writer.Flush();
                                }
                            }
                        }
                        // A call for one named table writes rows only and leaves the procedure
                        // status untouched.
                        flag = (table == null);
                        if (flag)
                        {
                            // When MB is true for "Procedures", catalog and schema become null so
                            // the status lands on the global key read by ReadGlobalStatus.
                            bool useGlobalStatus = ColumnMapRewriter.MB(this.Connection, "Procedures");
                            string resolvedCatalog;
                            string resolvedSchema;
                            if (useGlobalStatus)
                            {
                                resolvedCatalog = null;
                                resolvedSchema = null;
                            }
                            else
                            {
                                resolvedCatalog = base.ResolveSchema(catalog);
                                resolvedSchema = base.ResolveTable(schema);
                            }
                            ResultList<string> statusTypes = new ResultList<string>();
                            statusTypes.Add("PROCEDURE");
                            query = statusTable.U(resolvedCatalog, resolvedSchema, null, "SCHEMA", statusTypes);
                            try
                            {
                                query.Execute(target);
                            }
                            finally
                            {
                                query.Close();
                            }
                            // "F" for at least one procedure, "E" for null or zero-length input,
                            // mirroring the reader that returns an empty array for "E".
                            string status = (procedures != null && procedures.Length > 0) ? "F" : "E";
                            query = statusTable.U(resolvedCatalog, resolvedSchema, null, "SCHEMA", "PROCEDURE", status);
                            try
                            {
                                query.Execute(target);
                            }
                            finally
                            {
                                query.Close();
                            }
                        }
                        try
                        {
                            ((NameMapper)(object)target).Pi();
                        }
                        catch (System.Exception)
                        {
                        }
                        target.Lock();
                    }
                    catch (System.Exception ex5)
                    {
                        bool flag = (base.Session != null);
                        if (flag)
                        {
                            base.Session.dd(1, LogCategory.MetaStorage, "Error while insert TableInfo into the cache database. " + StringUtil2.xq(ex5));
                        }
                        try
                        {
                            target.Unlock();
                        }
                        catch (System.Exception)
                        {
                            flag = (base.Session != null);
                            if (flag)
                            {
                                base.Session.dd(1, LogCategory.MetaStorage, "Error while rollback transaction. " + StringUtil2.xq(ex5));
                            }
                        }
                        throw;
                    }
                }
                finally
                {
                    this.ReleaseWriteSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Writes function rows and then their status inside one write-locked unit, through
        /// WriteFunctions and WriteFunctionStatus; failures end in Unlock and a rethrow of the
        /// first exception.
        /// </summary>
        public override void SetKeysInfo(string catalog, string schema, string table, ProcedureInfo[] functions)
        {
            object lockObj = this.GetWriteLock();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireWriteSession();
                try
                {
                    try
                    {
                        target.Rollback();
                    }
                    catch (System.Exception ex)
                    {
                        throw SqlExceptionFactory.WrapException((ErrorCode)6, ex, "Error while beginning transaction");
                    }
                    try
                    {
                        ResultList<SelectQuery> lockedTables = new ResultList<SelectQuery>();
                        lockedTables.Add(statusTable.GetSession());
                        lockedTables.Add(objectsTable.GetSession());
                        try
                        {
                            ((NameMapper)(object)target).nv(lockedTables, NameMapper.azt);
                        }
                        catch (System.Exception)
                        {
                        }
                        // The rows are written before the status, so a failure in either step
                        // skips Lock and reaches the catch.
                        this.WriteFunctions(target, catalog, schema, table, functions);
                        this.WriteFunctionStatus(target, catalog, schema, table, functions);
                        try
                        {
                            ((NameMapper)(object)target).Pi();
                        }
                        catch (System.Exception)
                        {
                        }
                        target.Lock();
                    }
                    catch (System.Exception ex5)
                    {
                        bool flag = (base.Session != null);
                        if (flag)
                        {
                            base.Session.dd(1, LogCategory.MetaStorage, "Error while insert TableInfo into the cache database. " + StringUtil2.xq(ex5));
                        }
                        try
                        {
                            target.Unlock();
                        }
                        catch (System.Exception)
                        {
                            flag = (base.Session != null);
                            if (flag)
                            {
                                base.Session.dd(1, LogCategory.MetaStorage, "Error while rollback transaction. " + StringUtil2.xq(ex5));
                            }
                        }
                        throw;
                    }
                }
                finally
                {
                    this.ReleaseWriteSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Stores column rows for one table through WriteColumns under the write lock; the status
        /// table and columns table are passed to the table-lock call first. RunBatchWithArgs calls
        /// this method when no columns are cached yet.
        /// </summary>
        public override void SetProcedures(string catalog, string schema, string table, ColumnInfo2[] columns)
        {
            object lockObj = this.GetWriteLock();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireWriteSession();
                try
                {
                    try
                    {
                        target.Rollback();
                    }
                    catch (System.Exception ex)
                    {
                        throw SqlExceptionFactory.WrapException((ErrorCode)6, ex, "Error while beginning transaction");
                    }
                    try
                    {
                        // Unlike the object writers, the columns table is passed here together
                        // with the status table.
                        ResultList<SelectQuery> lockedTables = new ResultList<SelectQuery>();
                        lockedTables.Add(statusTable.GetSession());
                        lockedTables.Add(columnsTable.GetSession());
                        try
                        {
                            ((NameMapper)(object)target).nv(lockedTables, NameMapper.azt);
                        }
                        catch (System.Exception)
                        {
                        }
                        // WriteColumns runs its keyed query, inserts the rows and rewrites the
                        // TABLE/COLUMNS status in one step.
                        this.WriteColumns(target, catalog, schema, table, columns);
                        try
                        {
                            ((NameMapper)(object)target).Pi();
                        }
                        catch (System.Exception)
                        {
                        }
                        target.Lock();
                    }
                    catch (System.Exception ex5)
                    {
                        bool flag = (base.Session != null);
                        if (flag)
                        {
                            base.Session.dd(1, LogCategory.MetaStorage, "Error while insert ColumnInfo into the cache database. " + StringUtil2.xq(ex5));
                        }
                        try
                        {
                            target.Unlock();
                        }
                        catch (System.Exception)
                        {
                            flag = (base.Session != null);
                            if (flag)
                            {
                                base.Session.dd(1, LogCategory.MetaStorage, "Error while rollback transaction. " + StringUtil2.xq(ex5));
                            }
                        }
                        throw;
                    }
                }
                finally
                {
                    this.ReleaseWriteSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Replaces cached procedure parameter rows for one procedure key. Rows are written through
        /// the batch writer, then the PROCEDURE/PROCEDUREPARAMETERS status is cleared, globally or
        /// per key by MB on "SPParameters". When parameters has length 0 an "E" status is written
        /// for the same key.
        /// </summary>
        public override void SetColumnsInfo(string catalog, string schema, string table, ProcedureParameterInfo[] parameters)
        {
            object lockObj = this.GetWriteLock();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireWriteSession();
                try
                {
                    try
                    {
                        target.Rollback();
                    }
                    catch (System.Exception ex)
                    {
                        throw SqlExceptionFactory.WrapException((ErrorCode)6, ex, "Error while beginning transaction");
                    }
                    try
                    {
                        ResultList<SelectQuery> lockedTables = new ResultList<SelectQuery>();
                        lockedTables.Add(statusTable.GetSession());
                        lockedTables.Add(spParamsTable.GetSession());
                        try
                        {
                            ((NameMapper)(object)target).nv(lockedTables, NameMapper.azt);
                        }
                        catch (System.Exception)
                        {
                        }
                        // The keyed query on spParamsTable runs with the raw arguments before any
                        // insert.
                        QueryExecution query = spParamsTable.t(catalog, schema, table);
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        bool flag = !(parameters == null || parameters.Length <= 0);
                        if (flag)
                        {
                            // Eighteen parameters are bound; p17 keeps its initial value and is
                            // not set in the loop.
                            ICommandText command = spParamsTable.S();
                            flag = (target is IBatchWriter);
                            if (flag)
                            {
                                BindParameter param0 = new BindParameter("p0", 11);
                                BindParameter param1 = new BindParameter("p1", 11);
                                BindParameter param2 = new BindParameter("p2", 16);
                                BindParameter param3 = new BindParameter("p3", 16);
                                BindParameter param4 = new BindParameter("p4", 16);
                                BindParameter param5 = new BindParameter("p5", 16);
                                BindParameter param6 = new BindParameter("p6", 16);
                                BindParameter param7 = new BindParameter("p7", 11);
                                BindParameter param8 = new BindParameter("p8", 11);
                                BindParameter param9 = new BindParameter("p9", 11);
                                BindParameter param10 = new BindParameter("p10", 11);
                                BindParameter param11 = new BindParameter("p11", 11);
                                BindParameter param12 = new BindParameter("p12", 3);
                                BindParameter param13 = new BindParameter("p13", 3);
                                BindParameter param14 = new BindParameter("p14", 16);
                                BindParameter param15 = new BindParameter("p15", 16);
                                BindParameter param16 = new BindParameter("p16", 16);
                                BindParameter param17 = new BindParameter("p17", 6, DateValue.c());
                                BindParameterList bindings = new BindParameterList(18);
                                bindings.Add(param0);
                                bindings.Add(param1);
                                bindings.Add(param2);
                                bindings.Add(param3);
                                bindings.Add(param4);
                                bindings.Add(param5);
                                bindings.Add(param6);
                                bindings.Add(param7);
                                bindings.Add(param8);
                                bindings.Add(param9);
                                bindings.Add(param10);
                                bindings.Add(param11);
                                bindings.Add(param12);
                                bindings.Add(param13);
                                bindings.Add(param14);
                                bindings.Add(param15);
                                bindings.Add(param16);
                                bindings.Add(param17);
                                IBatchWriter writer = (IBatchWriter)target;
                                ValueConverter converter = new ValueConverter();
                                for (int i = 0; i < parameters.Length; i++)
                                {
                                    ProcedureParameterInfo parameter = parameters[i];
                                    // p0 is the 1-based row number; p1 to p15 come from the
                                    // parameter's getters and p16 from the converter, so the
                                    // second parameter is written with p0 = 2.
                                    param0.SetValue(1 + i);
                                    param1.SetValue(parameter.t());
                                    param2.SetValue(parameter.k());
                                    param3.SetValue(parameter.c());
                                    param4.SetValue(parameter.l());
                                    param5.SetValue(parameter.N());
                                    param6.SetValue(parameter.X());
                                    param7.SetValue(parameter.W());
                                    param8.SetValue(parameter.E());
                                    param9.SetValue(parameter.m());
                                    param10.SetValue(parameter.ut());
                                    param11.SetValue(parameter.uk());
                                    param12.SetValue(parameter.uc());
                                    param13.SetValue(parameter.ul());
                                    param14.SetValue(parameter.uN());
                                    param15.SetValue(parameter.uD());
                                    param16.SetValue(converter.t(parameter));
                                    writer.WriteBatchWithOptions(null, command, bindings);
                                }
                                try
                                {
                                    writer.GetCounts();
                                }
                                finally
                                {
                                    writer.Flush();
                                }
                            }
                        }
                        // Catalog and schema are resolved here because the per-procedure status
                        // key uses the resolved forms that GetColumnsInfo also uses.
                        string resolvedCatalog = base.ResolveSchema(catalog);
                        string resolvedSchema = base.ResolveTable(schema);
                        // This chooses whether the status row is keyed globally (all nulls) or per
                        // procedure. GetColumnsInfo reads the global row by testing "SPParameters"
                        // too.
                        bool useGlobalStatus = ColumnMapRewriter.MB(this.Connection, "SPParameters");
                        if (useGlobalStatus)
                        {
                            // The clearing query uses the list form of statusTable.F with only
                            // PROCEDUREPARAMETERS, keyed by nulls in global mode.
                            query = statusTable.F(null, null, null, "PROCEDURE", new string[] { "PROCEDUREPARAMETERS" });
                        }
                        else
                        {
                            query = statusTable.F(resolvedCatalog, resolvedSchema, table, "PROCEDURE", new string[] { "PROCEDUREPARAMETERS" });
                        }
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        // An "E" row is added only for a zero-length array, which lets
                        // GetColumnsInfo return an empty array instead of null.
                        flag = (parameters.Length == 0);
                        if (flag)
                        {
                            if (useGlobalStatus)
                            {
                                query = statusTable.U(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
                            }
                            else
                            {
                                query = statusTable.U(resolvedCatalog, resolvedSchema, table, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
                            }
                        }
                        try
                        {
                            query.Execute(target);
                        }
                        finally
                        {
                            query.Close();
                        }
                        try
                        {
                            ((NameMapper)(object)target).Pi();
                        }
                        catch (System.Exception)
                        {
                        }
                        target.Lock();
                    }
                    catch (System.Exception ex5)
                    {
                        bool flag = (base.Session != null);
                        if (flag)
                        {
                            base.Session.dd(1, LogCategory.MetaStorage, "Error while insert SpParameterInfo into the cache database. " + StringUtil2.xq(ex5));
                        }
                        try
                        {
                            target.Unlock();
                        }
                        catch (System.Exception)
                        {
                            flag = (base.Session != null);
                            if (flag)
                            {
                                base.Session.dd(1, LogCategory.MetaStorage, "Error while rollback transaction. " + StringUtil2.xq(ex5));
                            }
                        }
                        throw;
                    }
                }
                finally
                {
                    this.ReleaseWriteSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Writes function parameter rows and then their status under the write lock through
        /// WriteFunctionParameters and WriteFunctionParameterStatus; funcParamsTable is passed to
        /// the table-lock call along with the status table.
        /// </summary>
        public override void SetParametersInfo(string catalog, string schema, string table, ProcedureParameterInfo[] parameters)
        {
            object lockObj = this.GetWriteLock();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireWriteSession();
                try
                {
                    try
                    {
                        target.Rollback();
                    }
                    catch (System.Exception ex)
                    {
                        throw SqlExceptionFactory.WrapException((ErrorCode)6, ex, "Error while beginning transaction");
                    }
                    try
                    {
                        ResultList<SelectQuery> lockedTables = new ResultList<SelectQuery>();
                        lockedTables.Add(statusTable.GetSession());
                        lockedTables.Add(funcParamsTable.GetSession());
                        try
                        {
                            ((NameMapper)(object)target).nv(lockedTables, NameMapper.azt);
                        }
                        catch (System.Exception)
                        {
                        }
                        // The rows go in first; the status step then clears and, for zero-length
                        // input, records "E".
                        this.WriteFunctionParameters(target, catalog, schema, table, parameters);
                        this.WriteFunctionParameterStatus(target, catalog, schema, table, parameters);
                        try
                        {
                            ((NameMapper)(object)target).Pi();
                        }
                        catch (System.Exception)
                        {
                        }
                        target.Lock();
                    }
                    catch (System.Exception ex5)
                    {
                        bool flag = (base.Session != null);
                        if (flag)
                        {
                            base.Session.dd(1, LogCategory.MetaStorage, "Error while insert SpParameterInfo into the cache database. " + StringUtil2.xq(ex5));
                        }
                        try
                        {
                            target.Unlock();
                        }
                        catch (System.Exception)
                        {
                            flag = (base.Session != null);
                            if (flag)
                            {
                                base.Session.dd(1, LogCategory.MetaStorage, "Error while rollback transaction. " + StringUtil2.xq(ex5));
                            }
                        }
                        throw;
                    }
                }
                finally
                {
                    this.ReleaseWriteSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Stores index rows for one table through WriteIndexes under the write lock, with
        /// indexesTable and statusTable passed to the table-lock call. GetForeignKeys reads back
        /// what this writes.
        /// </summary>
        public override void SetForeignKeys(string catalog, string schema, string table, ExtendedConnectionOptions[] indexes)
        {
            object lockObj = this.GetWriteLock();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockTaken);
                IDatabaseSession target = this.AcquireWriteSession();
                try
                {
                    try
                    {
                        target.Rollback();
                    }
                    catch (System.Exception ex)
                    {
                        throw SqlExceptionFactory.WrapException((ErrorCode)6, ex, "Error while beginning transaction");
                    }
                    try
                    {
                        ResultList<SelectQuery> lockedTables = new ResultList<SelectQuery>();
                        lockedTables.Add(statusTable.GetSession());
                        lockedTables.Add(this.indexesTable.GetSession());
                        try
                        {
                            ((NameMapper)(object)target).nv(lockedTables, NameMapper.azt);
                        }
                        catch (System.Exception)
                        {
                        }
                        // WriteIndexes both writes the rows and rewrites the TABLE/INDEX status
                        // under the resolved key.
                        this.WriteIndexes(target, catalog, schema, table, indexes);
                        try
                        {
                            ((NameMapper)(object)target).Pi();
                        }
                        catch (System.Exception)
                        {
                        }
                        target.Lock();
                    }
                    catch (System.Exception ex5)
                    {
                        bool flag = (base.Session != null);
                        if (flag)
                        {
                            base.Session.dd(1, LogCategory.MetaStorage, "Error while insert IndexInfo into the cache database. " + StringUtil2.xq(ex5));
                        }
                        try
                        {
                            target.Unlock();
                        }
                        catch (System.Exception)
                        {
                            flag = (base.Session != null);
                            if (flag)
                            {
                                base.Session.dd(1, LogCategory.MetaStorage, "Error while rollback transaction. " + StringUtil2.xq(ex5));
                            }
                        }
                        throw;
                    }
                }
                finally
                {
                    this.ReleaseWriteSession(target);
                }
            }
            finally
            {
                bool flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Triggers are not stored; the call takes no lock and writes nothing.
        /// </summary>
        public override void SetTriggers(string catalog, string schema, string table, ConnectionDescriptor2[] triggers)
        {
        }

        /// <summary>
        /// Restrictions are not stored either, matching GetRestrictions which always returns an
        /// empty array.
        /// </summary>
        public override void SetRestrictions(string catalog, string schema, string table, int type, ConnectionOptions2[] restrictions)
        {
        }

        /// <summary>
        /// No row count is kept; the value returned is NumericConstants.Zero.
        /// </summary>
        public override long GetRowCount()
        {
            long result = NumericConstants.Zero;
            return result;
        }

        /// <summary>
        /// Forwards to the shared entry for this cacheKey; EnsureEntries runs first so the entry
        /// exists even if no lock has been requested yet.
        /// </summary>
        public override object ReadObjects(string catalog, string schema, string table, string name)
        {
            this.EnsureEntries();
            object result = this.sharedEntry.InvokeFirst(catalog, schema, table, name);
            return result;
        }

        /// <summary>
        /// Same as ReadObjects but through the entry's second handler.
        /// </summary>
        public override object ReadRestrictedObjects(string catalog, string schema, string table, string name)
        {
            this.EnsureEntries();
            object result = this.sharedEntry.InvokeSecond(catalog, schema, table, name);
            return result;
        }

        /// <summary>
        /// Lock object used by every Get method and by LoadSettings; it comes from lockEntry, so
        /// all providers with the same cacheKey share it.
        /// </summary>
        private object GetReadLock()
        {
            this.EnsureEntries();
            object result = this.lockEntry.InvokeFirst(null, null, null, null);
            return result;
        }

        /// <summary>
        /// Lock object used by every Set method and QueryObjects, taken from lockEntry in the same
        /// way as the read lock.
        /// </summary>
        private object GetWriteLock()
        {
            this.EnsureEntries();
            object result = this.lockEntry.InvokeSecond(null, null, null, null);
            return result;
        }

        /// <summary>
        /// Fills sharedEntry and lockEntry from the static entryCache on first use, keyed by
        /// cacheKey. With a null cacheKey, as before LoadSettings runs, the lookup uses that null
        /// key. Initialize clears both fields again, so the next call looks them up once more.
        /// </summary>
        private void EnsureEntries()
        {
            bool flag = this.sharedEntry == null;
            if (flag)
            {
                // The shared entry is created with settings from ProfileFactory.I and the default
                // catalog and schema of the base reader.
                ToggleSettings settings = ProfileFactory.I(this.Connection);
                this.sharedEntry = entryCache.GetOrAddEntry(this.cacheKey, settings, DefaultCatalog, DefaultSchema);
            }
            flag = (this.lockEntry == null);
            if (flag)
            {
                // The lock entry needs only the key, so every provider with equal keys serializes
                // on the same lock objects.
                this.lockEntry = entryCache.GetOrAddQuery(this.cacheKey);
            }
        }

        /// <summary>
        /// Caches one table unless it is already present: it queries GetViews with the table's own
        /// type only and writes it through SetViews only when nothing came back. Because table is
        /// not null, SetViews writes no schema status.
        /// </summary>
        public override void RunBatchItem(TableInfo table)
        {
            TableInfo[] array = this.GetViews(table.W(), table.b(), table.E(), new string[]
            {
                table.Y()
            });
            // A null result and an empty one both lead to the write; a non-empty result leaves the
            // cache as it is.
            bool flag = array != null && array.Length > 0;
            if (flag)
            {
            }
            else
            {
                this.SetViews(table.W(), table.b(), table.E(), new string[]
                {
                    table.Y()
                }, new TableInfo[]
                {
                    table
                });
            }
        }

        /// <summary>
        /// Caches columns for a table unless some are already present, using GetProcedures to check
        /// and SetProcedures to write.
        /// </summary>
        public override void RunBatchWithArgs(SelectQuery table, ColumnInfo2[] columns)
        {
            ColumnInfo2[] array = this.GetProcedures(table.GetCatalog(), table.GetSchema(), table.GetName());
            bool flag = array != null && array.Length > 0;
            if (flag)
            {
            }
            else
            {
                this.SetProcedures(table.GetCatalog(), table.GetSchema(), table.GetName(), columns);
            }
        }

        /// <summary>
        /// Combines the status of one table type into the running status for GetViews. A null next
        /// gives null. "E" with no current value gives "E". "F" always gives "F". Anything else
        /// keeps current. Traces: (null, "E") is "E"; ("E", "F") is "F"; ("F", "E") stays "F";
        /// ("E", "E") stays "E".
        /// </summary>
        private static string MergeStatus(string current, string next)
        {
            string result;
            bool flag = next == null;
            if (flag)
            {
                result = null;
            }
            else
            {
                // "E" only sets the result while nothing has been merged yet, so a prior "F" is
                // not overwritten.
                flag = next.Equals("E") && current == null;
                if (flag)
                {
                    result = "E";
                }
                else
                {
                    // "F" wins over any current value, so one filled type makes the whole request
                    // "F".
                    flag = next.Equals("F");
                    if (flag)
                    {
                        result = "F";
                    }
                    else
                    {
                        // Reached for "E" after an earlier value or for a status other than "E"
                        // and "F", and it keeps the earlier value.
                        result = current;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces column rows for a key and rewrites the TABLE/COLUMNS status. Rows load through
        /// a bulk session when one is available, otherwise through the batch writer. Null columns
        /// write no rows and no new status; zero-length columns write an "E" status; non-empty
        /// columns write "F" only to the global row in global mode.
        /// </summary>
        private void WriteColumns(IDatabaseSession session, string catalog, string schema, string table, ColumnInfo2[] columns)
        {
            // Runs first, with the raw arguments, so rows written below are the only ones left for
            // this key.
            QueryExecution query = columnsTable.GetColumnList(catalog, schema, table);
            try
            {
                query.Execute(session);
            }
            finally
            {
                query.Close();
            }
            // Null and zero-length arrays skip the insert; they differ only in the status step
            // below.
            bool flag = columns != null && columns.Length > 0;
            if (flag)
            {
                CacheOptions options = new CacheOptions();
                options.Y = 4000;
                options.bdj = 1800;
                // Same bulk path as SetViews: bound to a transaction from BeginTransaction,
                // attached to the columns table, filled from columnsTable.ToDataTable, with
                // Refresh always run.
                IDbSession bulk = session.GetSession(options.bdj, options.Y);
                flag = (bulk != null);
                if (flag)
                {
                    try
                    {
                        bulk.BindTransaction(session.BeginTransaction());
                        bulk.Attach(columnsTable.GetSession());
                        bulk.FillTable(columnsTable.ToDataTable(columns));
                    }
                    finally
                    {
                        bulk.Refresh();
                    }
                }
                else
                {
                    // The batch fallback inserts only when the session is an IBatchWriter.
                    ICommandText command = columnsTable.BuildQuery();
                    flag = (session is IBatchWriter);
                    if (flag)
                    {
                        BindParameter param0 = new BindParameter("p0", 11);
                        BindParameter param1 = new BindParameter("p1", 16);
                        BindParameter param2 = new BindParameter("p2", 16);
                        BindParameter param3 = new BindParameter("p3", 16);
                        BindParameter param4 = new BindParameter("p4", 16);
                        BindParameter param5 = new BindParameter("p5", 11);
                        BindParameter param6 = new BindParameter("p6", 11);
                        BindParameter param7 = new BindParameter("p7", 11);
                        BindParameter param8 = new BindParameter("p8", 11);
                        BindParameter param9 = new BindParameter("p9", 11);
                        BindParameter param10 = new BindParameter("p10", 3);
                        BindParameter param11 = new BindParameter("p11", 3);
                        BindParameter param12 = new BindParameter("p12", 3);
                        BindParameter param13 = new BindParameter("p13", 3);
                        BindParameter param14 = new BindParameter("p14", 3);
                        BindParameter param15 = new BindParameter("p15", 3);
                        BindParameter param16 = new BindParameter("p16", 3);
                        BindParameter param17 = new BindParameter("p17", 16);
                        BindParameter param18 = new BindParameter("p18", 16);
                        BindParameter param19 = new BindParameter("p19", 16);
                        BindParameter param20 = new BindParameter("p20", 6, DateValue.c());
                        BindParameterList bindings = new BindParameterList(21);
                        bindings.Add(param0);
                        bindings.Add(param1);
                        bindings.Add(param2);
                        bindings.Add(param3);
                        bindings.Add(param4);
                        bindings.Add(param5);
                        bindings.Add(param6);
                        bindings.Add(param7);
                        bindings.Add(param8);
                        bindings.Add(param9);
                        bindings.Add(param10);
                        bindings.Add(param11);
                        bindings.Add(param12);
                        bindings.Add(param13);
                        bindings.Add(param14);
                        bindings.Add(param15);
                        bindings.Add(param16);
                        bindings.Add(param17);
                        bindings.Add(param18);
                        bindings.Add(param19);
                        bindings.Add(param20);
                        IBatchWriter writer = (IBatchWriter)session;
                        ValueConverter converter = new ValueConverter();
                        for (int i = 0; i < columns.Length; i++)
                        {
                            ColumnInfo2 column = columns[i];
                            // Unlike the other writers, p0 here is a value from the column itself
                            // rather than the row position; p20 keeps its initial value.
                            param0.SetValue(column.S());
                            param1.SetValue(column.c());
                            param2.SetValue(column.k());
                            param3.SetValue(column.Y());
                            param4.SetValue(column.J());
                            param5.SetValue(column.l());
                            param6.SetValue(column.H());
                            param7.SetValue(column.U());
                            param8.SetValue(column.m());
                            param9.SetValue(column.X());
                            param10.SetValue(column.R());
                            param11.SetValue(column.G());
                            param12.SetValue(column.O());
                            param13.SetValue(column.Z());
                            param14.SetValue(column.Si());
                            param15.SetValue(column.SS());
                            param16.SetValue(column.Sc());
                            param17.SetValue(column.Sk());
                            param18.SetValue(column.SY());
                            param19.SetValue(converter.t(column));
                            writer.WriteBatchWithOptions(null, command, bindings);
                        }
                        try
                        {
                            writer.GetCounts();
                        }
                        finally
                        {
                            writer.Flush();
                        }
                    }
                }
            }
            // Resolved names key the per-table status, the same form GetProcedures uses when it
            // reads.
            string resolvedCatalog = base.ResolveSchema(catalog);
            string resolvedSchema = base.ResolveTable(schema);
            // The same MB test on "Columns" decides whether GetProcedures reads the global row.
            bool useGlobalStatus = ColumnMapRewriter.MB(this.Connection, "Columns");
            if (useGlobalStatus)
            {
                query = statusTable.F(null, null, null, "TABLE", new string[] { "COLUMNS" });
            }
            else
            {
                query = statusTable.F(resolvedCatalog, resolvedSchema, table, "TABLE", new string[] { "COLUMNS" });
            }
            try
            {
                query.Execute(session);
            }
            finally
            {
                query.Close();
            }
            // Cleared so that, when neither branch below assigns a query, the final execute step
            // is skipped.
            query = null;
            // In global mode the global row gets "E" for zero length and "F" for at least one
            // column; in per-table mode a filled table gets no new status row.
            flag = useGlobalStatus && columns != null;
            if (flag)
            {
                flag = (columns.Length == 0);
                if (flag)
                {
                    query = statusTable.U(null, null, null, "TABLE", "COLUMNS", "E");
                }
                else
                {
                    flag = (columns.Length > 0);
                    if (flag)
                    {
                        query = statusTable.U(null, null, null, "TABLE", "COLUMNS", "F");
                    }
                }
            }
            // A zero-length array records "E" under the per-table key, so GetProcedures can return
            // an empty array for that table.
            flag = (columns != null && columns.Length == 0);
            if (flag)
            {
                query = statusTable.U(resolvedCatalog, resolvedSchema, table, "TABLE", "COLUMNS", "E");
            }
            flag = (query != null);
            if (flag)
            {
                try
                {
                    query.Execute(session);
                }
                finally
                {
                    query.Close();
                }
            }
        }

        /// <summary>
        /// Replaces index rows for a key, inserts through the batch writer and rewrites the
        /// TABLE/INDEX status under the resolved key. The status is cleared for every call and set
        /// to "E" only for a non-null zero-length array; null input clears without recording.
        /// </summary>
        private void WriteIndexes(IDatabaseSession session, string catalog, string schema, string table, ExtendedConnectionOptions[] indexes)
        {
            // The keyed query runs with the raw arguments before any insert.
            QueryExecution query = this.indexesTable.p(catalog, schema, table);
            try
            {
                query.Execute(session);
            }
            finally
            {
                query.Close();
            }
            bool flag = indexes != null && indexes.Length > 0;
            if (flag)
            {
                ICommandText command = this.indexesTable.R();
                flag = (session is IBatchWriter);
                if (flag)
                {
                    // Thirteen parameters are added directly to the list and later reached by
                    // position through bindings.t(n).
                    BindParameterList bindings = new BindParameterList(13);
                    bindings.Add(new BindParameter("p0", 11));
                    bindings.Add(new BindParameter("p1", 11));
                    bindings.Add(new BindParameter("p2", 16));
                    bindings.Add(new BindParameter("p3", 16));
                    bindings.Add(new BindParameter("p4", 16));
                    bindings.Add(new BindParameter("p5", 16));
                    bindings.Add(new BindParameter("p6", 16));
                    bindings.Add(new BindParameter("p7", 16));
                    bindings.Add(new BindParameter("p8", 3));
                    bindings.Add(new BindParameter("p9", 3));
                    bindings.Add(new BindParameter("p10", 11));
                    bindings.Add(new BindParameter("p11", 16));
                    bindings.Add(new BindParameter("p12", 6, DateValue.c()));
                    IBatchWriter writer = (IBatchWriter)session;
                    ValueConverter converter = new ValueConverter();
                    for (int i = 0; i < indexes.Length; i++)
                    {
                        ExtendedConnectionOptions index = indexes[i];
                        // Here position 0 takes the loop index itself, so three indexes are
                        // written with 0, 1 and 2.
                        bindings.t(0).SetValue(i);
                        bindings.t(1).SetValue(index.GetPoolSize());
                        bindings.t(2).SetValue(index.GetAlias());
                        bindings.t(3).SetValue(index.GetHost());
                        bindings.t(4).SetValue(index.GetPath());
                        bindings.t(5).SetValue(index.GetFragment());
                        bindings.t(6).SetValue(index.GetScheme());
                        bindings.t(7).SetValue(index.GetEncoding());
                        bindings.t(8).SetValue(index.IsSecure());
                        bindings.t(9).SetValue(index.IsCompressed());
                        bindings.t(10).SetValue(index.GetRetries());
                        bindings.t(11).SetValue(converter.t(index));
                        writer.WriteBatchWithOptions(null, command, bindings);
                    }
                    try
                    {
                        writer.GetCounts();
                    }
                    finally
                    {
                        writer.Flush();
                    }
                }
            }
            string resolvedCatalog = base.ResolveSchema(catalog);
            string resolvedSchema = base.ResolveTable(schema);
            // This writer always uses the resolved per-table key, with no global-mode test.
            query = statusTable.F(resolvedCatalog, resolvedSchema, table, "TABLE", new string[] { "INDEX" });
            try
            {
                query.Execute(session);
            }
            finally
            {
                query.Close();
            }
            // Only a non-null array of length 0 records "E"; GetForeignKeys then returns an empty
            // array instead of null.
            flag = (indexes != null && indexes.Length == 0);
            if (flag)
            {
                query = statusTable.U(resolvedCatalog, resolvedSchema, table, "TABLE", "INDEX", "E");
                try
                {
                    query.Execute(session);
                }
                finally
                {
                    query.Close();
                }
            }
        }

        /// <summary>
        /// Ensures the cache tables exist. Each collection gets the expiry age and is probed
        /// through source.GetProcedures on its own catalog, schema and name. A probe that returns
        /// no columns or throws marks the table as missing. Missing tables are created by running
        /// their list query in one write unit that ends with Lock, or with Unlock and a wrapped
        /// error.
        /// </summary>
        private void CreateCacheTables(IQuerySource source, SchemaCollection[] tables)
        {
            long maxAge = 0L;
            // "DbCacheExpireTime" is read in minutes; zero or a negative value leaves the age at
            // 0.
            long expireMinutes = this.Connection.GetSettingInt("DbCacheExpireTime", 0);
            bool flag = expireMinutes > 0L;
            if (flag)
            {
                // Minutes become milliseconds: 30 gives 30 × 60 × 1000 = 1,800,000.
                maxAge = expireMinutes * 60L * 1000L;
            }
            ResultList<SchemaCollection> missing = new ResultList<SchemaCollection>();
            for (int i = 0; i < tables.Length; i++)
            {
                bool exists = false;
                SchemaCollection table = tables[i];
                try
                {
                    // The age is set on every collection, whether it exists or not, before the
                    // probe.
                    table.SetMaxAge(maxAge);
                    // A table is taken as present only when the probe returns at least one column.
                    ColumnInfo2[] array = source.GetProcedures(table.GetSession().GetCatalog(), table.GetSession().GetSchema(), table.GetSession().GetName(), null);
                    exists = (array != null && array.Length > 0);
                }
                catch (System.Exception ex)
                {
                    // A failed probe is passed to base.Session with level 2 and the table name,
                    // and the table is then treated as missing.
                    flag = (base.Session != null);
                    if (flag)
                    {
                        base.Session.dd(2, LogCategory.MetaStorage, "Warning. It's unable to find the table " + table.GetSession().Render() + ". \r\n" + StringUtil2.xq(ex));
                    }
                }
                // The null test on missing keeps the list valid if it was ever left unset; here it
                // was created above.
                flag = !exists;
                if (flag)
                {
                    flag = (missing == null);
                    if (flag)
                    {
                        missing = new ResultList<SchemaCollection>();
                    }
                    missing.Add(table);
                }
            }
            // The write session is taken without the write lock; LoadSettings holds only the read
            // lock around this call.
            flag = (missing != null);
            if (flag)
            {
                IDatabaseSession target = this.AcquireWriteSession();
                try
                {
                    try
                    {
                        // A Rollback failure is wrapped through ExceptionConverter.WrapLegacy with
                        // code 6 and the message of the cause.
                        target.Rollback();
                    }
                    catch (System.Exception ex2)
                    {
                        throw ExceptionConverter.WrapLegacy(new EvdeFen.Sql.ErrorRecord((ErrorCode)6, 0, "Unable to create cache tables. " + ex2.Message), ex2);
                    }
                    try
                    {
                        for (int i = 0; i < missing.ra(); i++)
                        {
                            SchemaCollection table = missing.LB(i);
                            // Each missing collection supplies its own query, run and closed in
                            // turn on the same session.
                            QueryExecution query = table.BuildListQuery();
                            try
                            {
                                query.Execute(target);
                            }
                            finally
                            {
                                query.Close();
                            }
                        }
                        // Reached only after every missing table's query succeeded.
                        target.Lock();
                    }
                    catch (System.Exception ex3)
                    {
                        flag = (base.Session != null);
                        if (flag)
                        {
                            base.Session.dd(1, LogCategory.MetaStorage, StringUtil2.xq(ex3));
                        }
                        try
                        {
                            target.Unlock();
                        }
                        catch (System.Exception)
                        {
                            flag = (base.Session != null);
                            if (flag)
                            {
                                base.Session.dd(1, LogCategory.MetaStorage, StringUtil2.xq(ex3));
                            }
                        }
                        // The first exception becomes the inner exception of the wrapped error,
                        // after Unlock has been attempted.
                        throw ExceptionConverter.WrapLegacy(new EvdeFen.Sql.ErrorRecord((ErrorCode)6, 0, "Unable to create cache tables."), ex3);
                    }
                }
                finally
                {
                    this.ReleaseWriteSession(target);
                }
            }
        }

        /// <summary>
        /// Reads one status value for the given key and types. The value is taken from the first
        /// row with GetItemPair(0, 16) only when the result's IsReadOnly() is true; otherwise null
        /// is returned, which callers read as "no status recorded". The query is closed in every
        /// case.
        /// </summary>
        private string ReadStatus(IDatabaseSession session, string catalog, string schema, string table, string parentType, string type)
        {
            QueryExecution query = statusTable.G(catalog, schema, table, parentType, type);
            string result;
            try
            {
                IItemCollection rows = query.Execute(session);
                // The value is read only when IsReadOnly() reports true.
                bool flag = !rows.IsReadOnly();
                if (!flag)
                {
                    result = (string)rows.GetItemPair(0, 16);
                }
                else
                {
                    result = null;
                }
            }
            finally
            {
                query.Close();
            }
            return result;
        }

        /// <summary>
        /// Reads a global status row, keyed with null catalog, schema and table. Any kind not
        /// listed throws "Unsupported." before any query runs.
        /// </summary>
        private string ReadGlobalStatus(IDatabaseSession session, string kind, string type, string name)
        {
            QueryExecution query;
            bool flag = !kind.Equals("Catalogs");
            if (!flag)
            {
                query = statusTable.G(null, null, null, "ROOT", "CATALOG");
            }
            else
            {
                flag = !kind.Equals("Schemas");
                if (!flag)
                {
                    query = statusTable.G(null, null, null, "CATALOG", "SCHEMA");
                }
                else
                {
                    flag = !kind.Equals("Tables");
                    if (!flag)
                    {
                        // "Tables" is the only kind that uses the type argument; the name argument
                        // is not used by any kind.
                        query = statusTable.G(null, null, null, "SCHEMA", type);
                    }
                    else
                    {
                        flag = !kind.Equals("Columns");
                        if (!flag)
                        {
                            query = statusTable.G(null, null, null, "TABLE", "COLUMNS");
                        }
                        else
                        {
                            flag = !kind.Equals("Procedures");
                            if (!flag)
                            {
                                query = statusTable.G(null, null, null, "SCHEMA", "PROCEDURE");
                            }
                            else
                            {
                                flag = !kind.Equals("SPParameters");
                                if (!flag)
                                {
                                    query = statusTable.G(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS");
                                }
                                else
                                {
                                    flag = !kind.Equals("Indexes");
                                    if (!flag)
                                    {
                                        query = statusTable.G(null, null, null, "TABLE", "INDEX");
                                    }
                                    else
                                    {
                                        flag = !kind.Equals("Functions");
                                        if (!flag)
                                        {
                                            query = statusTable.G(null, null, null, "SCHEMA", "FUNCTION");
                                        }
                                        else
                                        {
                                            flag = !kind.Equals("FunctionParameters");
                                            if (!flag)
                                            {
                                                query = statusTable.G(null, null, null, "FUNCTION", "FUNCTIONPARAMETERS");
                                            }
                                            else
                                            {
                                                throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)6, "Unsupported.");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The result is read in the same way as in ReadStatus, so null again means no global
            // row.
            string result;
            try
            {
                IItemCollection rows = query.Execute(session);
                flag = !rows.IsReadOnly();
                if (!flag)
                {
                    result = (string)rows.GetItemPair(0, 16);
                }
                else
                {
                    result = null;
                }
            }
            finally
            {
                query.Close();
            }
            return result;
        }

        /// <summary>
        /// Replaces function rows for a key with objectsTable.l before the insert and
        /// objectsTable.q as the insert command. It writes no status; SetKeysInfo calls
        /// WriteFunctionStatus right after.
        /// </summary>
        private void WriteFunctions(IDatabaseSession session, string catalog, string schema, string table, ProcedureInfo[] functions)
        {
            // Runs with the raw arguments, before any row is inserted.
            QueryExecution query = objectsTable.l(catalog, schema, table);
            try
            {
                query.Execute(session);
            }
            finally
            {
                query.Close();
            }
            // Null and zero-length input only run the query above.
            bool flag = functions != null && functions.Length > 0;
            if (flag)
            {
                ICommandText command = objectsTable.q();
                flag = (session is IBatchWriter);
                if (flag)
                {
                    BindParameter param0 = new BindParameter("p0", 11);
                    BindParameter param1 = new BindParameter("p1", 16);
                    BindParameter param2 = new BindParameter("p2", 16);
                    BindParameter param3 = new BindParameter("p3", 16);
                    BindParameter param4 = new BindParameter("p4", 16);
                    BindParameter param5 = new BindParameter("p5", 16);
                    BindParameter param6 = new BindParameter("p6", 16);
                    BindParameter param7 = new BindParameter("p7", 6, DateValue.c());
                    BindParameterList bindings = new BindParameterList(10);
                    bindings.Add(param0);
                    bindings.Add(param1);
                    bindings.Add(param2);
                    bindings.Add(param3);
                    bindings.Add(param4);
                    bindings.Add(param5);
                    bindings.Add(param6);
                    bindings.Add(param7);
                    IBatchWriter writer = (IBatchWriter)session;
                    ValueConverter converter = new ValueConverter();
                    for (int i = 0; i < functions.Length; i++)
                    {
                        // p0 is the 1-based position and p1 to p6 come from each ProcedureInfo and
                        // the converter, as in SetIndexes.
                        param0.SetValue(1 + i);
                        param1.SetValue(functions[i].R());
                        param2.SetValue(functions[i].p());
                        param3.SetValue(functions[i].W());
                        param4.SetValue(functions[i].U());
                        param5.SetValue(functions[i].k());
                        param6.SetValue(converter.t(functions[i]));
                        writer.WriteBatchWithOptions(null, command, bindings);
                    }
                    try
                    {
                        writer.GetCounts();
                    }
                    finally
                    {
                        writer.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the SCHEMA/FUNCTION status when table is null, first clearing it with the list
        /// form of U and then writing "F" for at least one function or "E" for null or zero-length
        /// input. A call with a table name changes no status.
        /// </summary>
        private void WriteFunctionStatus(IDatabaseSession session, string catalog, string schema, string table, ProcedureInfo[] functions)
        {
            // Computed before the table test; for example, two functions give "F" and null gives
            // "E".
            string status = (functions != null && functions.Length > 0) ? "F" : "E";
            bool flag = table == null;
            if (flag)
            {
                // With MB true for "Functions" the status goes under null catalog and schema,
                // where ReadGlobalStatus("Functions") looks.
                bool useGlobalStatus = ColumnMapRewriter.MB(this.Connection, "Functions");
                string resolvedCatalog;
                string resolvedSchema;
                if (useGlobalStatus)
                {
                    resolvedCatalog = null;
                    resolvedSchema = null;
                }
                else
                {
                    resolvedCatalog = base.ResolveSchema(catalog);
                    resolvedSchema = base.ResolveTable(schema);
                }
                ResultList<string> statusTypes = new ResultList<string>();
                statusTypes.Add("FUNCTION");
                QueryExecution query = statusTable.U(resolvedCatalog, resolvedSchema, null, "SCHEMA", statusTypes);
                try
                {
                    query.Execute(session);
                }
                finally
                {
                    query.Close();
                }
                query = statusTable.U(resolvedCatalog, resolvedSchema, null, "SCHEMA", "FUNCTION", status);
                try
                {
                    query.Execute(session);
                }
                finally
                {
                    query.Close();
                }
            }
        }

        /// <summary>
        /// Replaces function parameter rows for one key, with funcParamsTable.GetFunctionList
        /// before the insert and BuildQuery as the insert command; the status is handled separately
        /// by WriteFunctionParameterStatus.
        /// </summary>
        private void WriteFunctionParameters(IDatabaseSession session, string catalog, string schema, string table, ProcedureParameterInfo[] parameters)
        {
            // Runs with the raw arguments before any insert.
            QueryExecution query = funcParamsTable.GetFunctionList(catalog, schema, table);
            try
            {
                query.Execute(session);
            }
            finally
            {
                query.Close();
            }
            bool flag = parameters != null && parameters.Length > 0;
            if (flag)
            {
                ICommandText command = funcParamsTable.BuildQuery();
                flag = (session is IBatchWriter);
                if (flag)
                {
                    BindParameter param0 = new BindParameter("p0", 11);
                    BindParameter param1 = new BindParameter("p1", 11);
                    BindParameter param2 = new BindParameter("p2", 16);
                    BindParameter param3 = new BindParameter("p3", 16);
                    BindParameter param4 = new BindParameter("p4", 16);
                    BindParameter param5 = new BindParameter("p5", 16);
                    BindParameter param6 = new BindParameter("p6", 16);
                    BindParameter param7 = new BindParameter("p7", 11);
                    BindParameter param8 = new BindParameter("p8", 11);
                    BindParameter param9 = new BindParameter("p9", 11);
                    BindParameter param10 = new BindParameter("p10", 11);
                    BindParameter param11 = new BindParameter("p11", 11);
                    BindParameter param12 = new BindParameter("p12", 3);
                    BindParameter param13 = new BindParameter("p13", 3);
                    BindParameter param14 = new BindParameter("p14", 16);
                    BindParameter param15 = new BindParameter("p15", 16);
                    BindParameter param16 = new BindParameter("p16", 16);
                    BindParameter param17 = new BindParameter("p17", 6, DateValue.c());
                    BindParameterList bindings = new BindParameterList(18);
                    bindings.Add(param0);
                    bindings.Add(param1);
                    bindings.Add(param2);
                    bindings.Add(param3);
                    bindings.Add(param4);
                    bindings.Add(param5);
                    bindings.Add(param6);
                    bindings.Add(param7);
                    bindings.Add(param8);
                    bindings.Add(param9);
                    bindings.Add(param10);
                    bindings.Add(param11);
                    bindings.Add(param12);
                    bindings.Add(param13);
                    bindings.Add(param14);
                    bindings.Add(param15);
                    bindings.Add(param16);
                    bindings.Add(param17);
                    IBatchWriter writer = (IBatchWriter)session;
                    ValueConverter converter = new ValueConverter();
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        ProcedureParameterInfo parameter = parameters[i];
                        // p0 is the 1-based row number and p1 to p16 take the parameter's getters
                        // and the converter output; p17 keeps its initial value.
                        param0.SetValue(1 + i);
                        param1.SetValue(parameter.t());
                        param2.SetValue(parameter.k());
                        param3.SetValue(parameter.c());
                        param4.SetValue(parameter.l());
                        param5.SetValue(parameter.N());
                        param6.SetValue(parameter.X());
                        param7.SetValue(parameter.W());
                        param8.SetValue(parameter.E());
                        param9.SetValue(parameter.m());
                        param10.SetValue(parameter.ut());
                        param11.SetValue(parameter.uk());
                        param12.SetValue(parameter.uc());
                        param13.SetValue(parameter.ul());
                        param14.SetValue(parameter.uN());
                        param15.SetValue(parameter.uD());
                        param16.SetValue(converter.t(parameter));
                        writer.WriteBatchWithOptions(null, command, bindings);
                    }
                    try
                    {
                        writer.GetCounts();
                    }
                    finally
                    {
                        writer.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the FUNCTION/FUNCTIONPARAMETERS status, under null keys when MB is true for
        /// "FunctionParameters" or under the resolved per-function key otherwise, and records "E"
        /// for the same key when parameters has length 0.
        /// </summary>
        private void WriteFunctionParameterStatus(IDatabaseSession session, string catalog, string schema, string table, ProcedureParameterInfo[] parameters)
        {
            string resolvedCatalog = base.ResolveSchema(catalog);
            string resolvedSchema = base.ResolveTable(schema);
            // The global-key choice tests "FunctionParameters", as GetParametersInfo does.
            bool useGlobalStatus = ColumnMapRewriter.MB(this.Connection, "FunctionParameters");
            QueryExecution query;
            if (useGlobalStatus)
            {
                query = statusTable.F(null, null, null, "FUNCTION", new string[] { "FUNCTIONPARAMETERS" });
            }
            else
            {
                query = statusTable.F(resolvedCatalog, resolvedSchema, table, "FUNCTION", new string[] { "FUNCTIONPARAMETERS" });
            }
            try
            {
                query.Execute(session);
            }
            finally
            {
                query.Close();
            }
            // Only a zero-length array gets the "E" row that lets GetParametersInfo return an
            // empty array.
            bool flag = (parameters.Length == 0);
            if (flag)
            {
                if (useGlobalStatus)
                {
                    query = statusTable.U(null, null, null, "FUNCTION", "FUNCTIONPARAMETERS", "E");
                }
                else
                {
                    query = statusTable.U(resolvedCatalog, resolvedSchema, table, "FUNCTION", "FUNCTIONPARAMETERS", "E");
                }
            }
            try
            {
                query.Execute(session);
            }
            finally
            {
                query.Close();
            }
        }

        /// <summary>
        /// Static, so every instance shares one EntryCache; entries are separated only by cacheKey,
        /// and Initialize removes them by that key.
        /// </summary>
        private static EntryCache entryCache = new EntryCache();
    }
}

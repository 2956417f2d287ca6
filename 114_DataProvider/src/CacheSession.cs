/*
 * Keeps a relational cache database in step with query results and records by wrapping a
 * CacheAdapter that holds the real connection, current command and reader. Connection lifetime is
 * reference counted: each Open is meant to be matched by a Release, and the schema helpers pair
 * them in try/finally blocks. A changeset starts with BeginCache, which opens the connection,
 * creates the cache table or reconciles it with the scope's columns, and marks the session as
 * caching. Insert, Update or Persist calls follow, and EndCache then commits or rolls back and
 * releases. ExecuteQuery turns commands into cache SQL and returns cursors. Execution goes through
 * private helpers that log the statement, refuse to run on a closed adapter and load parameters
 * into the adapter before executing.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DataProvider
{

    /// <summary>
    /// The only locking here is the static lock used for ALTER and DROP statements; all other state
    /// belongs to a single session.
    /// </summary>
    internal class CacheSession : Database, IMetaDataListener
    {

        /// <summary>
        /// Optional sink for Log; when it is null every message is discarded.
        /// </summary>
        public IIndexWriter logger;

        public BatchWriter batchWriter;

        // Whether an open changeset is active.
        private bool isCaching;
        /// <summary>
        /// Provider connection string followed by the adapter's masked connection string, built in
        /// Open when the adapter was closed and reused by the release and close log lines.
        /// </summary>
        private string connectionDescription;
        /// <summary>
        /// Created in the constructor and used by every execution helper below; Close is the only
        /// method that tolerates it being null.
        /// </summary>
        private CacheAdapter adapter;
        /// <summary>
        /// When true, EndCache commits even if asked not to; set by BeginCache or SetDeferCommit.
        /// </summary>
        private bool deferCommit;
        /// <summary>
        /// Builds the insert, delete, select and update commands for the active changeset; replaced
        /// on each BeginCache, with its commands disposed in EndCache.
        /// </summary>
        private CacheCommandBuilder commandBuilder;
        /// <summary>
        /// Scope of the current changeset, set by BeginCache and cleared by EndCache.
        /// </summary>
        private CacheScope cacheScope;
        private string cacheProviderName;
        /// <summary>
        /// Set only through SetDriver; the non-passthrough path of ExecuteQuery dereferences it, so
        /// SetDriver must run before such queries.
        /// </summary>
        private MongoConnection connection;
        /// <summary>
        /// Stored and returned by SetOwner and GetOwner; nothing else in this class reads it.
        /// </summary>
        private IMetaDataListener owner;
        /// <summary>
        /// Non-null only between BeginCache and the start of EndCache; EnsureActive treats it as
        /// the marker for an open changeset, and ClearTable uses it as the target table.
        /// </summary>
        private TableRef activeTable = null;
        // The number of times the connection for this cache has been 'opened'.
        private int openCount = 0;
        // Indicates that the connection was opened externally and that this
        // cache should not release the connection.
        private bool externalConnection = false;
        private int acquireTimeout = 5000;
        public bool dropOnClose = true;
        private TypedHashtable<string, ItemList<string>> removedColumns = new TypedHashtable<string, ItemList<string>>();
        /// <summary>
        /// Replaced as a whole by ApplyOptions; supplies UsePrimaryKeys, CommitInterval,
        /// SizeMultiplier and UseCache to the methods below.
        /// </summary>
        private CacheOptions options = new CacheOptions();
        /// <summary>
        /// Counts writes since the last interval commit; see CheckBatchCommit.
        /// </summary>
        private int pendingSubmits = 0;
        /// <summary>
        /// When true, transactions are left to the caller: BeginCache skips SetTransactionMode,
        /// EndCache neither commits nor rolls back, and CheckBatchCommit does nothing.
        /// </summary>
        public bool skipTransaction = false;
        // Lock used during a change set.
        private static object syncRoot = new object();

        /// <summary>
        /// Convenience constructor using the default database type, a fresh CacheOptions and no
        /// provider name.
        /// </summary>
        public CacheSession(string driver, string connectionString) : this(driver, connectionString, CacheDbType.Default, new CacheOptions(), null)
        {
        }

        public CacheSession(string driver, string connectionString, CacheDbType dbType, CacheOptions cacheOptions, string providerName)
        {

            // Both arguments are checked before any adapter is built, so a null or empty driver or
            // connection string fails at once with a CacheException.
            bool valid = driver != null && driver.Length > 0;

            if (!valid)
            {
                throw CacheErrors.Create("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
            }

            valid = connectionString != null && connectionString.Length > 0;

            if (!valid)
            {
                throw CacheErrors.Create("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
            }

            // The adapter has to exist before ApplyOptions, which pushes identifier and cache
            // settings into the adapter's provider and dialect.
            this.adapter = new CacheAdapter(driver, connectionString, dbType, cacheOptions, providerName);
            this.ApplyOptions(cacheOptions);

            // The builder receives this session, so it is created once the adapter is in place;
            // BeginCache replaces it for each changeset.
            commandBuilder = new CacheCommandBuilder(this);
            cacheProviderName = providerName;

        }

        /// <summary>
        /// Returns the native driver of the connection supplied through SetDriver, or null when
        /// none has been set.
        /// </summary>
        public ProviderOptions2 GetResultSource()
        {

            ProviderOptions2 result;

            bool noConnection = this.connection == null;

            if (!noConnection)
            {
                result = this.connection.GetNativeDriver();
            }
            else
            {
                result = null;
            }

            return result;

        }

        public void SetDriver(IDataSource source)
        {
            // Hard cast: a source that is not a MongoConnection throws InvalidCastException here.
            this.connection = (MongoConnection)source;
        }

        public bool IsCommitDeferred()
        {
            bool result = this.deferCommit;
            return result;
        }

        /// <summary>
        /// Keeps the adapter's transaction mode and the local flag in step, skipping the adapter
        /// call when there is no adapter.
        /// </summary>
        public void SetDeferCommit(bool defer)
        {

            bool hasAdapter = this.adapter != null;

            if (hasAdapter)
            {
                this.adapter.SetTransactionMode(defer);
            }

            this.deferCommit = defer;

        }

        public void DeferCommit()
        {
            this.SetDeferCommit(true);
        }

        /// <summary>
        /// Commit and Rollback act on the adapter directly and ignore isCaching and
        /// skipTransaction, unlike EndCache.
        /// </summary>
        public void Commit()
        {
            this.adapter.Commit();
        }

        public void Rollback()
        {
            this.adapter.Rollback();
        }

        public int GetDepth()
        {
            int result = 0;
            return result;
        }

        public void SetLevel(int level)
        {
        }

        public void Reset()
        {
        }

        /// <summary>
        /// The metadata queries from here through GetDataTypes return empty arrays without touching
        /// the connection.
        /// </summary>
        public string[] GetTableNames()
        {
            string[] result = new string[0];
            return result;
        }

        public SchemaInfo[] GetIndexes(string catalog)
        {
            SchemaInfo[] result = new SchemaInfo[0];
            return result;
        }

        public TableInfo[] GetForeignKeys(string catalog, string schema, string table)
        {
            TableInfo[] result = new TableInfo[0];
            return result;
        }

        public TableInfo[] GetConstraints(string catalog, string schema, string table)
        {
            TableInfo[] result = new TableInfo[0];
            return result;
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            ColumnInfo[] result = new ColumnInfo[0];
            return result;
        }

        public IndexInfo[] GetProcedures(string catalog, string schema, string table)
        {
            IndexInfo[] result = new IndexInfo[0];
            return result;
        }

        public ProcedureInfo[] GetParameters(string catalog, string schema, string procedure)
        {
            ProcedureInfo[] result = new ProcedureInfo[0];
            return result;
        }

        public ParameterInfo2[] GetDataTypes(string catalog, string schema, string procedure)
        {
            ParameterInfo2[] result = new ParameterInfo2[0];
            return result;
        }

        public IRecordCursor GetOperation(CommandRequest request)
        {
            IRecordCursor result = null;
            return result;
        }

        /// <summary>
        /// Runs a command against the cache and returns either a cursor or a row count. A
        /// passthrough command runs its own query text. Any other command is normalized: a clone is
        /// bound with identifier and function normalization and rendered to cache SQL by the
        /// adapter. Commands that have a trace-enabled connection, an inner scope, a join or a
        /// union run through a reader, and an inner scope with cached columns gets wrapped in an
        /// AggregateCursor; the rest run through RunCommand and yield a CacheResult.
        /// </summary>
        public IRecordCursor ExecuteQuery(CommandRequest request, QueryParameters parameters, int behavior)
        {

            // Re-applies the stored options so the dialect settings match them before any SQL is
            // generated.
            CacheOptions currentOptions = this.GetOptions();

            this.ApplyOptions(currentOptions);

            CommandText command = request.GetCommandText();
            // Raw SQL kept as a fallback: if normalization below fails, this text is what gets
            // executed.
            string sql = command.GetSql();

            IRecordCursor cursor;
            IDataReader reader;
            OptionsSource optionsSource;
            ProviderOptions2 providerOptions;
            CommandText normalized;
            ParameterBinder binder;
            CacheScope scope;
            TypedHashtable<string, ScriptText> columnMap;
            TableRef table;
            ColumnCache columnCache;
            SchemaUpdater updater;
            int rowsAffected;
            IRecordCursor result;

            bool isPassthrough = command.GetPassthrough() != null;
            if (isPassthrough)
            {

                // The caller's behavior arrives as an int, is cast to CommandBehavior, and always
                // gets KeyInfo added.
                reader = this.ExecuteReader(command.GetPassthrough().GetQuery(), (CommandBehavior)behavior | CommandBehavior.KeyInfo, parameters);
                cursor = new ResultSetCursor(reader, -1, null);

                ((ResultSetCursor)cursor).SetConvertValues(false);

                result = cursor;

            }
            else
            {

                optionsSource = new OptionsSource();
                optionsSource.Set(ConfigKey.NormalizeIdentifiers, true);
                optionsSource.Set(ConfigKey.NormalizeFunctions, true);

                providerOptions = optionsSource.Build();

                try
                {
                    // Binding and rendering work on a clone, while the branch tests further down
                    // inspect the original command.
                    normalized = (CommandText)command.Clone();
                    binder = new ParameterBinder(normalized, new CacheSchemaProvider(), providerOptions);
                    binder.Bind(normalized);
                    sql = this.adapter.ToSql(normalized);
                }
                catch (Exception ex)
                {
                    // A normalization failure is logged at level 1 and swallowed, so sql keeps the
                    // raw text from GetSql.
                    string format = "Normalizing '{0}' query is failed. Error:{1}.";
                    string[] args = new string[2];
                    args[0] = sql;
                    args[1] = ex.Message;
                    Log(NameUtil.Format(format, args), 1);
                }

                // True only when tracing is off and the command has no inner scope, join,
                // passthrough or union; in that case the SQL runs through RunCommand instead of a
                // reader.
                bool isNonQuery = !this.connection.IsTraceEnabled() && command.GetInnerScope() == null && command.GetJoin() == null && command.GetPassthrough() == null && command.GetUnion() == null;

                if (!isNonQuery)
                {

                    reader = this.ExecuteReader(sql, (CommandBehavior)behavior | CommandBehavior.KeyInfo, parameters);

                    scope = command.GetScope();
                    // Groups the reader's columns by name for the outer scope; the map feeds both
                    // alias rewriting and SchemaUpdater.
                    columnMap = ResultSetCursor.GroupByColumnName(reader, command.GetScope(), command.GetScope().GetName());
                    bool hasAliases = command.GetInnerScope() != null && command.GetInnerScope().HasAliases();

                    if (hasAliases)
                    {
                        // When the inner scope has aliases, the cursor uses the inner scope of the
                        // rewritten command instead of the outer scope.
                        scope = SqlQueryRewriter.RewriteWithAliases(command, columnMap, null).GetInnerScope();
                    }

                    cursor = new ResultSetCursor(reader, scope, -1, null);
                    bool hasInnerScope = command.GetInnerScope() != null;
                    if (hasInnerScope)
                    {

                        // A null scope falls back to a TableRef with an empty name.
                        table = (scope == null) ? new TableRef("") : scope.GetTableRef();
                        columnCache = new ColumnCache(this.connection);

                        // Column metadata is loaded for the outer scope; the schema is updated and
                        // the cursor wrapped for aggregation only when some columns were found.
                        columnCache.LoadColumns(command.GetScope());
                        bool hasColumns = columnCache.HasColumns();

                        if (hasColumns)
                        {
                            updater = new SchemaUpdater(this.connection, (ColumnCacheBase)columnCache, table.GetCatalog(), table.GetSchema(), table.GetTableName(), columnMap);
                            updater.Apply(scope);
                            cursor = new AggregateCursor(cursor, scope, this.connection, true);
                        }

                    }

                    result = cursor;

                }
                else
                {

                    // The adapter's row count is wrapped so callers still receive an
                    // IRecordCursor.
                    rowsAffected = this.RunCommand(sql, parameters);
                    result = new CacheResult(rowsAffected);

                }

            }

            return result;

        }

        public void Flush()
        {
        }

        /// <summary>
        /// Opens the adapter unconditionally; Open calls this only when the adapter is closed, and
        /// Open also handles the reference count.
        /// </summary>
        public void PrepareConnection()
        {
            this.adapter.Open();
        }

        /// <summary>
        /// Closes the adapter without touching openCount; Release and Close decide when to call it.
        /// </summary>
        public void Disconnect()
        {
            this.adapter.Close();
        }

        public Database GetParentSession()
        {
            Database result = null;
            return result;
        }

        public void SetOwner(IMetaDataListener listener)
        {
            this.owner = listener;
        }

        public IMetaDataListener GetOwner()
        {
            IMetaDataListener result = this.owner;
            return result;
        }

        /// <summary>
        /// Prepares the table by passing skipPrepare as false.
        /// </summary>
        public void BeginCache(TableRef table, CacheScope scope, ColumnInfo[] columns, bool alterSchema, bool defer)
        {
            this.BeginCache(table, scope, columns, alterSchema, defer, false);
        }

        /// <summary>
        /// Starts a changeset and throws if one is already active. The connection is opened and
        /// stays open until EndCache releases it. The table is then created or reconciled unless
        /// skipPrepare is set, and the transaction mode is set unless skipTransaction is set.
        /// isCaching is set only after those steps return, and a new command builder is created so
        /// commands from an earlier changeset are not reused. deferCommit is assigned directly,
        /// without the adapter call that SetDeferCommit makes.
        /// </summary>
        public void BeginCache(TableRef table, CacheScope scope, ColumnInfo[] columns, bool alterSchema, bool defer, bool skipPrepare)
        {

            bool idle = !this.isCaching;

            if (!idle)
            {
                throw CacheErrors.Create("CacheException", "Cannot cache until the previous caching operation has completed.", new object[0]);
            }

            // Scope and table are stored before Open; later writes find the target through
            // activeTable.
            this.cacheScope = scope;
            this.activeTable = table;

            this.Open();

            if (!skipPrepare)
            {
                this.PrepareTable(table, this.cacheScope, columns, alterSchema);
            }

            if (!this.skipTransaction)
            {
                this.adapter.SetTransactionMode(false);
            }

            this.isCaching = true;
            this.commandBuilder = new CacheCommandBuilder(this);

            this.deferCommit = defer;

        }

        public CacheScope GetCacheScope()
        {
            CacheScope result = this.cacheScope;
            return result;
        }

        /// <summary>
        /// Replaces the stored options and pushes them to the adapter's provider. Upper-casing and
        /// quoting of identifiers are applied only when the matching Set flag is true, so an unset
        /// flag leaves the dialect's current setting alone. UseCache is pushed every time.
        /// </summary>
        internal void ApplyOptions(CacheOptions cacheOptions)
        {

            bool value;

            this.options = cacheOptions;
            bool isSet = this.options.UpperCaseIdentifiersSet;

            if (isSet)
            {
                value = this.options.UpperCaseIdentifiers;
                this.adapter.GetProvider().GetDialect().SetUpperCaseIdentifiers(value);
            }

            isSet = this.options.QuoteIdentifiersSet;

            if (isSet)
            {
                value = this.options.QuoteIdentifiers;
                this.adapter.GetProvider().GetDialect().SetQuoteIdentifiers(value);
            }

            this.adapter.GetProvider().SetUseCache(this.options.UseCache);

        }

        internal CacheOptions GetOptions()
        {
            CacheOptions result = this.options;
            return result;
        }

        public TableRef GetActiveTable()
        {
            TableRef result = this.activeTable;
            return result;
        }

        /// <summary>
        /// Ends a changeset. A rollback happens only when commit is false and deferCommit is false.
        /// For example, EndCache(false) with deferCommit true still commits, while EndCache(false)
        /// with deferCommit false rolls back. With skipTransaction set, or with no active
        /// changeset, neither happens.
        /// </summary>
        public void EndCache(bool commit)
        {

            bool rollback;

            try
            {

                // Cleared first, so EnsureActive rejects writes even if the commit below throws.
                this.activeTable = null;

                bool active = this.isCaching && !this.skipTransaction;
                if (active)
                {

                    rollback = !commit && !this.deferCommit;
                    if (rollback)
                    {
                        this.adapter.Rollback();
                    }
                    else
                    {
                        this.adapter.Commit();
                    }

                }

            }
            finally
            {

                // This finally block always runs. Disposal errors are swallowed so that the state
                // reset and the Release matching BeginCache's Open still happen.
                if (this.commandBuilder != null)
                {
                    try
                    {
                        this.commandBuilder.DisposeCommands();
                    }
                    catch (Exception)
                    {
                    }
                }

                this.isCaching = false;
                this.cacheScope = null;

                // Balances the Open done by BeginCache.
                this.Release();

            }

        }

        /// <summary>
        /// Reference-counted open. When the adapter is closed it is opened, the description is
        /// built with secrets masked, and the count restarts at zero before the increment, so the
        /// first Open leaves openCount at 1. Example: Open twice gives 2; one Release gives 1 and
        /// keeps the connection; a second Release gives 0 and disconnects.
        /// </summary>
        public virtual void Open()
        {

            bool closed = this.adapter.IsClosed();

            if (closed)
            {
                PrepareConnection();
                this.connectionDescription = this.adapter.GetProvider().GetConnectionString() + "[" + NameUtil.MaskSecrets(this.adapter.GetConnectionString()) + "]";
                Log(NameUtil.Format("Opening connection: {0}.", new string[] { this.connectionDescription }), 4);
                this.openCount = 0;
            }

            this.openCount++;
        }

        /// <summary>
        /// Decrements the count only while the adapter is open and the connection is not external;
        /// when the count reaches zero it disconnects and logs. A Release on a closed adapter is
        /// ignored.
        /// </summary>
        public virtual void Release()
        {

            bool closed = this.adapter.IsClosed();

            if (!closed && !this.externalConnection)
            {

                bool stillInUse = (this.openCount = this.openCount - 1) > 0;
                if (!stillInUse)
                {
                    this.Disconnect();
                    Log(NameUtil.Format("Releasing connection: {0}.", new string[] { this.connectionDescription }), 4);
                }

            }

        }

        /// <summary>
        /// Forces the connection shut regardless of outstanding Opens by zeroing the count before
        /// disconnecting; a null or already closed adapter makes it a no-op.
        /// </summary>
        public virtual void Close()
        {

            bool closed = (this.adapter == null) || (this.adapter.IsClosed());

            if (!closed)
            {

                Log(NameUtil.Format("Closing connection: {0}.", new string[] { this.connectionDescription }), 2);
                this.openCount = 0;
                this.Disconnect();

            }

        }

        internal CacheAdapter GetAdapter()
        {
            CacheAdapter result = this.adapter;
            return result;
        }

        /// <summary>
        /// Logs at level 2 through RunReader.
        /// </summary>
        public virtual IDataReader ExecuteReader(string sql, CommandBehavior behavior, QueryParameters parameters)
        {

            IDataReader reader = this.RunReader(sql, behavior, parameters, 2);

            return reader;
        }

        /// <summary>
        /// Converts the parameters, runs them through PrepareReader at the given log level, then
        /// returns the reader the adapter now holds.
        /// </summary>
        public virtual IDataReader RunReader(string sql, CommandBehavior behavior, QueryParameters parameters, int logLevel)
        {
            IDataReader reader = this.OpenReader(sql, behavior, ToParameterList(parameters), logLevel);
            return reader;
        }

        private IDataReader OpenReader(string sql, CommandBehavior behavior, ItemList<CacheParameter> parameters, int logLevel)
        {

            this.PrepareReader(sql, behavior, parameters, logLevel);
            IDataReader reader = this.adapter.GetReader();

            return reader;

        }

        /// <summary>
        /// Like OpenReader, but uses the adapter's streaming command preparation. The query is
        /// logged before the closed check, so a refused query is still logged, and a closed adapter
        /// here raises a plain Exception rather than one from CacheErrors.
        /// </summary>
        public virtual IDataReader StreamReader(string sql, CommandBehavior behavior, QueryParameters parameters)
        {

            ItemList<CacheParameter> list = this.ToParameterList(parameters);

            this.Log(this.FormatQueryLog(sql, list), 2);

            IDataReader reader;

            bool closed = this.adapter.IsClosed();
            if (closed)
            {
                throw new Exception("You must first connect.");
            }

            this.adapter.PrepareStreamingCommand(sql);
            this.adapter.SetBehavior(behavior);

            using (Cursor<CacheParameter> cursor = list.GetCursor())
            {
                while (cursor.MoveNext())
                {
                    this.adapter.AddParameter(cursor.Current);
                }
            }

            this.adapter.ExecuteReader();
            reader = this.adapter.GetReader();

            return reader;

        }

        /// <summary>
        /// Executes through the logging, closed-checking ExecuteNonQuery path at level 4 and
        /// returns the adapter's affected row count.
        /// </summary>
        public virtual int RunCommand(string sql, QueryParameters parameters)
        {
            int rowsAffected = this.ExecuteNonQuery(sql, this.ToParameterList(parameters));
            return rowsAffected;
        }

        /// <summary>
        /// Copies each QueryParameter into a CacheParameter with its name, its value and a DbType
        /// cast from its type code. A null collection yields an empty list rather than null, so the
        /// reader paths can enumerate the result directly.
        /// </summary>
        private ItemList<CacheParameter> ToParameterList(QueryParameters parameters)
        {

            ItemList<CacheParameter> list = new ItemList<CacheParameter>();

            QueryParameter parameter;
            CacheParameter cacheParameter;
            ItemList<CacheParameter> result;

            if (parameters == null)
            {
                result = list;
            }
            else
            {

                using (Enumerator2<QueryParameter> cursor = parameters.GetCursor())
                {
                    while (cursor.MoveNext())
                    {
                        parameter = cursor.Current;

                        cacheParameter = new CacheParameter((DbType)parameter.GetDbType(), parameter.GetValue());

                        cacheParameter.SetName(parameter.GetName());
                        list.Add(cacheParameter);
                    }
                }

                result = list;

            }

            return result;

        }

        /// <summary>
        /// Uses log level 4.
        /// </summary>
        private int ExecuteNonQuery(string sql, ItemList<CacheParameter> parameters)
        {
            int rowsAffected = this.ExecuteNonQuery(sql, parameters, 4);
            return rowsAffected;
        }

        /// <summary>
        /// Shared non-query path: log, refuse on a closed adapter, prepare the text command, add
        /// the parameters in list order, execute, then read the row count back from the adapter. A
        /// null parameter list just means no parameters.
        /// </summary>
        private int ExecuteNonQuery(string sql, ItemList<CacheParameter> parameters, int logLevel)
        {

            this.Log(this.FormatQueryLog(sql, parameters), logLevel);

            int rowsAffected;
            bool closed = this.adapter.IsClosed();

            if (closed)
            {
                throw CacheErrors.Create("ExecuteException", "You must first connect.", new object[0]);
            }

            this.adapter.PrepareCommand(sql, false);

            if (parameters != null)
            {
                using (Cursor<CacheParameter> cursor = parameters.GetCursor())
                {
                    while (cursor.MoveNext())
                    {
                        this.adapter.AddParameter(cursor.Current);
                    }
                }
            }

            this.adapter.ExecuteNonQuery();
            rowsAffected = this.adapter.GetRowsAffected();

            return rowsAffected;

        }

        /// <summary>
        /// Same steps as ExecuteNonQuery, but runs a command built by the command builder instead
        /// of preparing one from text; sql is used only for the log line.
        /// </summary>
        private int ExecuteCommand(DbCommand command, string sql, ItemList<CacheParameter> parameters)
        {

            this.Log(this.FormatQueryLog(sql, parameters), 4);

            int rowsAffected;

            bool closed = this.adapter.IsClosed();
            if (closed)
            {
                throw CacheErrors.Create("ExecuteException", "You must first connect.", new object[0]);
            }

            this.adapter.SetCommand(command);

            if (parameters != null)
            {
                using (Cursor<CacheParameter> cursor = parameters.GetCursor())
                {
                    while (cursor.MoveNext())
                    {
                        this.adapter.AddParameter(cursor.Current);
                    }
                }
            }

            this.adapter.ExecuteNonQuery();
            rowsAffected = this.adapter.GetRowsAffected();

            return rowsAffected;

        }

        /// <summary>
        /// Reader counterpart of ExecuteCommand; callers read rows afterwards through the adapter's
        /// ReadRow. The parameter list is enumerated without a null check, so it must not be null.
        /// </summary>
        private void ExecuteCommandReader(DbCommand command, string sql, CommandBehavior behavior, ItemList<CacheParameter> parameters, int logLevel)
        {

            this.Log(this.FormatQueryLog(sql, parameters), logLevel);

            bool closed = this.adapter.IsClosed();
            if (closed)
            {
                throw CacheErrors.Create("ExecuteException", "You must first connect.", new object[0]);
            }

            this.adapter.SetCommand(command);
            this.adapter.SetBehavior(behavior);

            using (Cursor<CacheParameter> cursor = parameters.GetCursor())
            {
                while (cursor.MoveNext())
                {
                    this.adapter.AddParameter(cursor.Current);
                }
            }

            this.adapter.ExecuteReader();

        }

        private void ExecuteCommandReader(DbCommand command, string sql, CommandBehavior behavior, ItemList<CacheParameter> parameters)
        {
            this.ExecuteCommandReader(command, sql, behavior, parameters, 2);
        }

        /// <summary>
        /// Row count from the adapter's last execution.
        /// </summary>
        public int GetRowsAffected()
        {
            int rowsAffected = this.adapter.GetRowsAffected();
            return rowsAffected;
        }

        /// <summary>
        /// Text-command reader path used by OpenReader; parameters must be non-null, which
        /// ToParameterList ensures for RunReader callers.
        /// </summary>
        private void PrepareReader(string sql, CommandBehavior behavior, ItemList<CacheParameter> parameters, int logLevel)
        {

            this.Log(this.FormatQueryLog(sql, parameters), logLevel);

            bool closed = this.adapter.IsClosed();
            if (closed)
            {
                throw CacheErrors.Create("ExecuteException", "You must first connect.", new object[0]);
            }

            this.adapter.PrepareCommand(sql, false);
            this.adapter.SetBehavior(behavior);

            using (Cursor<CacheParameter> cursor = parameters.GetCursor())
            {
                while (cursor.MoveNext())
                {
                    this.adapter.AddParameter(cursor.Current);
                }
            }

            this.adapter.ExecuteReader();

        }

        /// <summary>
        /// Builds the log line. Parameters are numbered from 1, unnamed ones are shown as p plus
        /// their number, null values as NULL, and every value is quoted. Example: an unnamed 5
        /// followed by x set to null gives Executing cache query: [sql] Args: [p1='5',x='NULL'].
        /// </summary>
        private string FormatQueryLog(string sql, ItemList<CacheParameter> parameters)
        {

            TextBuilder text = new TextBuilder();

            text.Append(MessageFormatter.Format("Executing cache query: [{0}]", new object[1] { sql }));

            bool hasParameters = parameters != null && parameters.Count() > 0;
            if (hasParameters)
            {

                bool first = true;
                TextBuilder args = new TextBuilder();

                // index starts at 1 for the display name, while Get uses index - 1.
                for (int index = 1; index <= parameters.Count(); index++)
                {

                    if (!first)
                    {
                        args.Append(",");
                    }

                    CacheParameter parameter = parameters.Get(index - 1);

                    string name = (parameter.GetName() == null) ? "p" + index : parameter.GetName();
                    string value = (parameter.GetValue() == null) ? "NULL" : parameter.GetValue().ToString();

                    args.Append(name).Append("=").Append("'").Append(value).Append("'");
                    first = false;

                }

                text.Append(" ").Append(MessageFormatter.Format("Args: [{0}].", new object[1] { args.ToString() }));

            }

            string result = text.ToString();

            return result;

        }

        /// <summary>
        /// Transient scopes never touch the database. Otherwise a missing table is created from
        /// columns, and an existing one is reconciled with the scope.
        /// </summary>
        public void PrepareTable(TableRef table, CacheScope scope, ColumnInfo[] columns, bool alterSchema)
        {

            bool isTransient = scope is TransientScope;

            if (!isTransient)
            {

                bool exists = this.TableExists(table);
                if (!exists) {
                  this.CreateTable(table, columns);
                } else {
                  this.UpdateTableSchema(table, scope, columns, alterSchema);
                }

            }

        }

        /// <summary>
        /// Probes for the table and turns any failure into false. For an OracleManagedProvider it
        /// queries USER_TABLES for the upper-cased name with single quotes doubled. Other providers
        /// run a SELECT with WHERE 0=1, which returns no rows but fails when the table is absent.
        /// In finally, its own Open is released and the reader closed, each inside its own try so
        /// one failure doesn't skip the other.
        /// </summary>
        public bool TableExists(TableRef table)
        {

            IDataReader reader = null;
            bool exists = false;
            DataProvider2 provider;
            string oracleSql, sql;
            bool result;

            try
            {

                this.Open();

                provider = this.GetAdapter().GetProvider();
                bool isOracle = provider is OracleManagedProvider;

                if (isOracle)
                {

                    oracleSql = "SELECT table_name FROM USER_TABLES WHERE table_name = '" + table.GetName().ToUpper().Replace("'", "''") + "'";
                    reader = this.RunReader(oracleSql, CommandBehavior.Default, null, 4);

                    if (reader.Read())
                    {
                        exists = true;
                    }
                }

                else
                {

                    sql = "SELECT * FROM " + this.adapter.QuoteTableName(table) + " WHERE 0=1";
                    reader = this.RunReader(sql, CommandBehavior.Default, null, 4);
                    // Reaching this line means the statement executed, which is all the check
                    // needs.
                    exists = true;
                }

            }
            catch (Exception)
            {
                exists = false;
            }
            finally
            {

                try {
                    this.Release();
                } catch (Exception) {
                }

                if (reader != null)
                {
                  try {
                    reader.Close();
                  } catch (Exception) {
                  }

                }

            }

            result = exists;
            return result;

        }

        /// <summary>
        /// Builds and runs one CREATE TABLE. Columns keep their array order, and each key column is
        /// also added to the key list. Example with key id and plain name: CREATE TABLE t (id
        /// &lt;def&gt;, name &lt;def&gt;, PRIMARY KEY (id)). With no key column, or with
        /// UsePrimaryKeys off, the key clause is left out. Open is paired with Release in finally.
        /// </summary>
        private void CreateTable(TableRef table, ColumnInfo[] columns)
        {

            Open();

            TextBuilder sql = new TextBuilder();
            TextBuilder keys = new TextBuilder();

            sql.Append("CREATE TABLE ").Append(this.adapter.FormatTableName(table, false)).Append(" (");

            bool first = true;

            try
            {

                string name, definition;

                for (int index = 0; index < columns.Length; index++)
                {

                    if (!first)
                    {
                        sql.Append(", ");
                    }

                    name = columns[index].GetName();
                    definition = this.adapter.GetColumnDefinition(columns[index].IsKey(), columns[index].GetDbType(), columns[index].GetSize(), columns[index].GetPrecision(), columns[index].GetScale());

                    sql.Append(ColumnAccessor.QuoteColumn(this.adapter, name)).Append(" ").Append(definition);

                    if (columns[index].IsKey())
                    {
                        if (keys.Length() > 0)
                        {
                            keys.Append(", ");
                        }
                        keys.Append(ColumnAccessor.QuoteColumn(this.adapter, name));
                    }

                    first = false;

                }

                bool withPrimaryKey = keys.Length() > 0 && this.options.UsePrimaryKeys;
                if (!withPrimaryKey)
                {
                    sql.Append(")");
                }
                else
                {
                    sql.Append(", PRIMARY KEY (").Append(keys).Append("))");
                }

                this.ExecuteNonQuery(sql.ToString(), new ItemList<CacheParameter>(), 2);

            }
            finally
            {
                Release();
            }

        }

        /// <summary>
        /// Reconciles an existing table with the scope; CompareSchema fills added, dropped and
        /// resized. Adding needs adapter support, and dropping and resizing also need alterSchema.
        /// A non-key added column whose name equals a dropped name, ignoring case, first has the
        /// old column dropped. Without alterSchema, any addable column aborts the method; any
        /// failure inside the try, including that one, is rethrown as EnsureSchemaException with
        /// the original message in its text.
        /// </summary>
        private void UpdateTableSchema(TableRef table, CacheScope scope, ColumnInfo[] columns, bool alterSchema)
        {

            ItemList<ColumnDefinition> added = new ItemList<ColumnDefinition>();
            ItemList<string> dropped = new ItemList<string>();
            ItemList<ColumnDefinition> resized = new ItemList<ColumnDefinition>();

            Collection<ColumnDefinition> scopeColumns = scope.GetColumns();
            this.CompareSchema(table, scope, added, dropped, resized);

            bool canAdd = added.Count() > 0 && this.adapter.SupportsAddColumn();
            bool canDrop = alterSchema && (dropped.Count() > 0 && this.adapter.SupportsDropColumn());
            bool canResize = alterSchema && resized.Count() > 0;

            ColumnDefinition column;
            string columnName, droppedName;
            int index;
            string definition;
            ColumnInfo info;

            using (Cursor<ColumnDefinition> addedCursor = added.GetCursor())
            {
                while (addedCursor.MoveNext())
                {

                    column = addedCursor.Current;
                    columnName = column.GetField().GetColumnInfo().GetColumnName();

                    using (Cursor<string> droppedCursor = dropped.GetCursor())
                    {
                        while (droppedCursor.MoveNext())
                        {

                            droppedName = droppedCursor.Current;

                            bool replace = canDrop && canAdd && columnName.ToLower().Equals(droppedName.ToLower()) && !column.GetField().GetColumnInfo().IsKey();

                            if (replace)
                            {
                                DropColumn(table, droppedName);
                                break;
                            }

                        }
                    }

                }
            }

            try
            {

                if (!alterSchema && canAdd)
                {
                    throw CacheErrors.Create("EnsureSchemaException", "Unable to cache data. The table schema has been modified.", new object[0]);
                }

                if (canAdd)
                {

                    using (Cursor<ColumnDefinition> cursor = added.GetCursor())
                    {
                        while (cursor.MoveNext())
                        {

                            column = cursor.Current;
                            // columns must be indexed like scope.GetColumns(), because the scope
                            // index picks the ColumnInfo used for the definition; a column not
                            // found in the scope is skipped.
                            index = scopeColumns.IndexOf(column);

                            if (index > -1)
                            {
                                definition = adapter.GetColumnDefinition(columns[index].IsKey(), columns[index].GetDbType(), columns[index].GetSize(), columns[index].GetPrecision(), columns[index].GetScale());
                                AddColumn(table, column.GetName(), definition);
                            }

                        }
                    }

                }

                if (canResize)
                {

                    using (Cursor<ColumnDefinition> cursor = resized.GetCursor())
                    {
                        while (cursor.MoveNext())
                        {

                            column = cursor.Current;
                            info = column.GetField().GetColumnInfo();

                            // Key columns are never resized.
                            if (!info.IsKey())
                            {
                                ModifyColumn(table, column.GetName(), adapter.GetTypeDefinition(info.IsKey(), info.GetTypeName(), info.GetSize()));
                            }

                        }
                    }

                }

            }
            catch (Exception ex)
            {
                string errorType = "EnsureSchemaException";
                string message = "Unable to alter the table schema. Error: {0}";
                object[] args = new object[1];
                args[0] = NameUtil.GetMessage(ex);
                throw CacheErrors.Create(errorType, message, args);
            }

        }

        /// <summary>
        /// Compares the cache table's columns, read through ColumnSchemaReader, with the scope's
        /// columns and fills the three lists. Returns 1 if anything was added, else -1 if anything
        /// was dropped, else 0. The type and size checks match names ignoring case, while the added
        /// and dropped passes use StringHelper2.NamesEqual.
        /// </summary>
        internal int CompareSchema(TableRef table, CacheScope scope, ItemList<ColumnDefinition> added, ItemList<string> dropped, ItemList<ColumnDefinition> resized)
        {

            Open();

            ItemList<string> cachedNames;
            ColumnSchemaReader reader;
            bool isPostgres;
            ColumnSchemaReader.ColumnEntry entry;
            ColumnDefinition column;
            ColumnInfo info;
            string typeName;
            int dbType;
            int size;
            string cacheType;
            Collection<ColumnDefinition> scopeColumns;
            string columnName;
            string cachedName;
            bool found;
            object[] args;
            int result;

            try
            {

                cachedNames = new ItemList<string>();
                reader = new ColumnSchemaReader(this, table);
                isPostgres = this.adapter.GetProvider() is PostgresDialect;

                for (int index = 0; index < reader.Count(); index++)
                {

                    entry = reader.GetColumn(index);

                    cachedNames.Add(entry.GetName());

                    using (Enumerator2<ColumnDefinition> cursor = scope.GetColumns().GetCursor())
                    {
                        while (cursor.MoveNext())
                        {

                            column = cursor.Current;

                            info = column.GetField().GetColumnInfo();

                            if (NameUtil.EqualsIgnoreCase(entry.GetName(), column.GetName()))
                            {

                                typeName = info.GetTypeName();
                                dbType = info.GetDbType();
                                // The scope size is scaled by SizeMultiplier before comparing.
                                // Example: size 50 with multiplier 2 gives 100, so for a type 16
                                // column on a provider that is not a PostgresDialect, a cached
                                // size of 80 fails the check and the column is queued for
                                // resizing.
                                size = info.GetSize() * this.options.SizeMultiplier;
                                // Definition the adapter would produce for this type at the cached
                                // size, used only for the prefix match below.
                                cacheType = this.adapter.GetTypeDefinition(info.IsKey(), typeName, entry.GetSize());

                                // Three ways to match: the same type code, or the cached type name
                                // being a case-insensitive prefix of either the generated
                                // definition or the scope's type name. A mismatch is only logged
                                // and the column is not queued.
                                bool typeMatches = dbType == entry.GetDbType() || cacheType.ToLower().StartsWith(entry.GetTypeName().ToLower()) || typeName.ToLower().StartsWith(entry.GetTypeName().ToLower());

                                if (!typeMatches)
                                {
                                    string typeMessage = "Column {0} datatype '{1}' does not match the datatype found in the cache.";
                                    args = new object[2];
                                    args[0] = column.GetName();
                                    args[1] = typeName;

                                    Log(MessageFormatter.Format(typeMessage, args), 1);
                                }
                                else
                                {

                                    // Only type code 16 is size-checked, and never for a
                                    // PostgresDialect provider; a cached size at least as large
                                    // passes.
                                    bool sizeMatches = dbType != 16 || entry.GetSize() >= size || isPostgres;
                                    if (!sizeMatches)
                                    {

                                        resized.Add(column);

                                        string sizeMessage = "Column {0} size ({1}) does not match the column size found in the cache ({2}).";
                                        args = new object[3];
                                        args[0] = column.GetName();
                                        args[1] = size;
                                        args[2] = entry.GetSize();
                                        Log(MessageFormatter.Format(sizeMessage, args), 1);
                                    }

                                }

                            }

                        }
                    }

                }

                // Scope columns missing from the cached names are reported as added.
                scopeColumns = scope.GetColumns();

                using (Enumerator2<ColumnDefinition> cursor = scopeColumns.GetCursor())
                {
                    while (cursor.MoveNext())
                    {

                        column = cursor.Current;
                        columnName = column.GetName();
                        found = false;

                        for (int index = 0; index < cachedNames.Count(); index++)
                        {
                            if (StringHelper2.NamesEqual(cachedNames.Get(index), columnName))
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            Log("The column [" + columnName + "] has been added to the schema.", 1);
                            added.Add(column);
                        }

                    }
                }

                // Cached names missing from the scope are reported as dropped.
                using (Cursor<string> nameCursor = cachedNames.GetCursor())
                {
                    while (nameCursor.MoveNext())
                    {

                        cachedName = nameCursor.Current;

                        found = false;

                        using (Enumerator2<ColumnDefinition> cursor = scopeColumns.GetCursor())
                        {
                            while (cursor.MoveNext())
                            {

                                column = cursor.Current;

                                if (StringHelper2.NamesEqual(cachedName, column.GetName()))
                                {
                                    found = true;
                                    break;
                                }

                            }
                        }

                        if (!found)
                        {
                            Log("The column [" + cachedName + "] is no longer a part of the schema.", 1);
                            dropped.Add(cachedName);
                        }

                    }
                }

            }
            finally
            {
                // Runs before the result is computed, balancing the Open at the top even when
                // reading the schema throws.
                Release();
            }

            if (added.Count() > 0)
            {
                result = 1;
            } else {
              if (dropped.Count() > 0)  {
                result = -1;
              } else {
                result = 0;
              }

            }

            return result;

        }

        private void DropColumn(TableRef table, string column)
        {
            AlterColumn(table, column, null, true);
        }

        private void AddColumn(TableRef table, string column, string definition)
        {
            AlterColumn(table, column, definition, false);
        }

        /// <summary>
        /// Builds ALTER TABLE &lt;table&gt; ADD &lt;column&gt; &lt;definition&gt; or ALTER TABLE
        /// &lt;table&gt; DROP COLUMN &lt;column&gt;; for a drop, the null definition concatenates
        /// as empty and leaves a trailing space. Runs under the shared lock with its own Open and
        /// Release pair.
        /// </summary>
        private void AlterColumn(TableRef table, string column, string definition, bool drop)
        {

            string action = drop ? " DROP COLUMN " : " ADD ";
            string sql = "ALTER TABLE " + this.adapter.QuoteTableName(table) + action + this.adapter.QuoteColumnName(column) + " " + definition;

            lock (syncRoot)
            {

                this.Open();
                try
                {
                    // With null parameters, ExecuteNonQuery adds none.
                    ExecuteNonQuery(sql, null);
                }
                finally
                {
                    this.Release();
                }

            }

        }

        /// <summary>
        /// Assembles the provider-specific column change. Providers other than OracleDialect2,
        /// MySqlDialect2 and JetOleDbProvider get MODIFY, and those three get ALTER.
        /// OracleManagedProvider leaves out the COLUMN keyword, and MySqlDialect2 adds TYPE before
        /// the definition. Example for MySqlDialect2: ALTER TABLE t ALTER COLUMN c TYPE
        /// &lt;def&gt;; for a provider matching none of these: ALTER TABLE t MODIFY COLUMN c
        /// &lt;def&gt;.
        /// </summary>
        private void ModifyColumn(TableRef table, string column, string definition)
        {

            TextBuilder sql = new TextBuilder("ALTER TABLE ");
            sql.Append(this.adapter.QuoteTableName(table));

            bool useModify = !(this.adapter.GetProvider() is OracleDialect2) && !(this.adapter.GetProvider() is MySqlDialect2) && !(this.adapter.GetProvider() is JetOleDbProvider);
            if (useModify)
            {
                sql.Append(" MODIFY");
            }
            else
            {
                sql.Append(" ALTER");
            }

            sql.Append(this.adapter.GetProvider() is OracleManagedProvider ? " " : " COLUMN ");
            sql.Append(this.adapter.QuoteColumnName(column));

            bool needsType = this.adapter.GetProvider() is MySqlDialect2;
            if (needsType)
            {
                sql.Append(" TYPE");
            }

            sql.Append(" ");
            sql.Append(definition);

            lock (syncRoot)
            {

                this.Open();
                try
                {
                    ExecuteNonQuery(sql.ToString(), null, 2);
                }
                finally
                {
                    this.Release();
                }

            }

        }

        /// <summary>
        /// Deletes every row of the active table. It requires an open changeset and opens no
        /// connection itself, so it runs on the one BeginCache opened.
        /// </summary>
        public void ClearTable()
        {

            this.EnsureActive();
            string sql = NameUtil.Format("DELETE FROM {0}", new string[1] { this.adapter.QuoteTableName(this.activeTable) });

            this.ExecuteNonQuery(sql, new ItemList<CacheParameter>());

        }

        /// <summary>
        /// Under the shared lock: open, drop only if TableExists finds the table, release.
        /// TableExists opens and releases its own reference, and the outer Open keeps the
        /// connection from closing between the check and the DROP.
        /// </summary>
        public void DropTable(TableRef table)
        {

            lock (syncRoot)
            {

                this.Open();
                try
                {

                    bool exists = this.TableExists(table);
                    if (exists)
                    {
                        this.ExecuteNonQuery("DROP TABLE " + this.adapter.QuoteTableName(table), null);
                    }

                }
                finally
                {
                    this.Release();
                }

            }

        }

        /// <summary>
        /// Guards every write path; activeTable is the marker because EndCache clears it before
        /// committing.
        /// </summary>
        private void EnsureActive()
        {

            bool active = this.activeTable != null;
            if (!active)
            {
                throw CacheErrors.Create("EnsureChangeSetException", "Can only modify cache while in a changeset that is active", new object[0]);
            }

        }

        /// <summary>
        /// Periodic commit during long changesets, skipped when skipTransaction is set or
        /// CommitInterval is zero or negative. Example with interval 3: the first three calls raise
        /// pendingSubmits to 3. The fourth call finds 3 not below 3, so it commits, resets the
        /// transaction mode, zeroes the count and then counts itself, and each commit covers the
        /// three writes before it.
        /// </summary>
        private void CheckBatchCommit()
        {

            bool skip = this.skipTransaction || !(this.options.CommitInterval > 0);
            if (!skip)
            {

                bool belowInterval = this.pendingSubmits < this.options.CommitInterval;
                if (!belowInterval)
                {
                    this.adapter.Commit();
                    Log("Submitting Transaction: ", 2);

                    this.adapter.SetTransactionMode(false);

                    this.pendingSubmits = 0;
                }

                this.pendingSubmits++;
            }

        }

        /// <summary>
        /// Requires an active changeset. The batch check runs before the command is built, so an
        /// interval commit never includes the row being inserted. Parameters come from the
        /// builder's cached rows, which GetInsertCommand fills.
        /// </summary>
        public void Insert(IRecordCursor record)
        {

            EnsureActive();
            CheckBatchCommit();
            DbCommand command = this.commandBuilder.GetInsertCommand(record);

            ItemList<CacheParameter> parameters = this.commandBuilder.GetCachedRows();
            ExecuteCommand(command, this.commandBuilder.GetInsertSql(), parameters);

        }

        /// <summary>
        /// After the same active and batch checks as Insert, runs the builder's command from
        /// GetDeleteCommand with the SQL from GetDeleteSql for the record.
        /// </summary>
        public void Update(IRecordCursor record)
        {

            EnsureActive();
            CheckBatchCommit();

            DbCommand command = this.commandBuilder.GetDeleteCommand(record);

            ItemList<CacheParameter> parameters = this.commandBuilder.GetCachedRows();
            ExecuteCommand(command, this.commandBuilder.GetDeleteSql(), parameters);

        }

        /// <summary>
        /// Returns false without querying when the builder has no select command or UsePrimaryKeys
        /// is off, and Persist then inserts. Otherwise runs the select at log level 5 and reports
        /// whether the adapter reads a row.
        /// </summary>
        private bool RecordExists(IRecordCursor record)
        {

            DbCommand command = this.commandBuilder.GetSelectCommand(record);

            ItemList<CacheParameter> parameters;
            bool exists;
            bool canCheck = command != null && this.options.UsePrimaryKeys;

            if (!canCheck)
            {
                exists = false;
            }
            else
            {

                parameters = this.commandBuilder.GetCachedRows();
                this.ExecuteCommandReader(command, this.commandBuilder.GetSelectSql(), CommandBehavior.Default, parameters, 5);
                exists = this.adapter.ReadRow();

            }

            return exists;

        }

        /// <summary>
        /// Applies the builder's update. When UpdateHasSetColumns is true, the update runs as a
        /// reader, a returned row counts as one affected row, and the reader is closed right after.
        /// Otherwise the affected row count comes from a non-query execution.
        /// </summary>
        private int UpdateRecord(IRecordCursor record)
        {

            EnsureActive();
            CheckBatchCommit();

            DbCommand command = this.commandBuilder.GetUpdateCommand(record);

            ItemList<CacheParameter> parameters = this.commandBuilder.GetCachedRows();
            bool hasRow;
            int rowsAffected;

            bool useReader = this.commandBuilder.UpdateHasSetColumns();
            if (useReader)
            {

                this.ExecuteCommandReader(command, this.commandBuilder.GetUpdateSql(), CommandBehavior.Default, parameters);
                hasRow = this.adapter.ReadRow();

                this.adapter.CloseReader();
                rowsAffected = hasRow ? 1 : 0;

            }
            else
            {

                rowsAffected = this.ExecuteCommand(command, this.commandBuilder.GetUpdateSql(), parameters);

            }

            return rowsAffected;

        }

        /// <summary>
        /// Renders a command to SQL through the adapter without executing it.
        /// </summary>
        public virtual string GetQueryText(CommandText command)
        {
            string sql = this.adapter.ToSql(command);
            return sql;
        }

        /// <summary>
        /// The adapter produces the dialect-specific rename statement, and the connection is opened
        /// and released around it.
        /// </summary>
        public void RenameTable(TableRef source, TableRef target)
        {

            Open();
            try
            {

                string sql = this.adapter.GetRenameSql(source, target);
                this.ExecuteNonQuery(sql, null);

            }
            finally
            {
                Release();
            }

        }

        /// <summary>
        /// Updates when RecordExists finds the record and inserts otherwise. The batch check runs
        /// once, inside whichever of UpdateRecord or Insert is taken.
        /// </summary>
        public void Persist(IRecordCursor record)
        {

            EnsureActive();

            bool exists = this.RecordExists(record);
            if (exists) {
              this.UpdateRecord(record);
            } else {
              this.Insert(record);
            }

        }

        /// <summary>
        /// Passes the caller's level through unchanged; does nothing when no logger is set.
        /// </summary>
        public void Log(string message, int level)
        {
            if (this.logger != null)
            {
                this.logger.Log(message, level);
            }
        }

        internal static string[] JsonFunctionNames = { "JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM" };

    }
}

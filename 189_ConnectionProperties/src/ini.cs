/*
 * Runs cache statements against a connection. It validates the parsed cache command, chooses a
 * data-access object, and then does one of these: opens, commits or rolls back a named
 * transaction, renames a table, copies rows from a source query into a cache table through a chain
 * of wrapping result sets, or deletes cached rows. LoadOptions builds the options once per bound
 * query from the connection string and the command's own options, and Validate, Execute and the
 * transfer all read them. Named transactions live in a static map that all instances share; BEGIN
 * adds an entry, COMMIT or ROLLBACK removes it, and EnsureTransaction looks up the others.
 * ColumnMappedResultSet lets an event sink rename or reorder columns by remapping column indexes
 * onto the inner result.
 */
using ConnectionProperties;
using System;
using System.Data;

namespace ConnectionProperties {
    /// <summary>
    /// Expected call order is Bind, Initialize, Validate, EnsureTransaction, Execute, Process, then
    /// Complete and Release. Each step depends on state the earlier ones set: Options, the chosen
    /// reader, and the completed flag.
    /// </summary>
    internal class CacheStatementExecutor : EvdeFenStatement {
        /// <summary>
        /// Built by LoadOptions and set back to null by Bind. CreateTempFile, DeleteTempFile and
        /// DeleteFromCache change it during execution.
        /// </summary>
        public CacheOptions Options;
        /// <summary>
        /// Holds either a reader supplied from outside or the reader of a named transaction that
        /// EnsureTransaction found. When it is set, GetBulkTransfer and GetDataAccess use it before
        /// ownTransfer.
        /// </summary>
        private ITokenReader dataAccess;
        /// <summary>
        /// Created by EnsureTransaction only when the command has no transaction id and no reader
        /// was supplied. It belongs to this instance and is let go in Release.
        /// </summary>
        private IQueryExecutor ownTransfer;
        /// <summary>
        /// Optional sink that CreatePipeline may wrap with column-name normalization. A null sink
        /// is allowed.
        /// </summary>
        private IEventSink eventSink;
        /// <summary>
        /// Passed unchanged to the CacheResultSet wrapper in CacheRows.
        /// </summary>
        private ColumnCollection<ColumnDefinition> rowSet;
        /// <summary>
        /// The parameterless form keeps the Caching feature check in Validate switched on.
        /// </summary>
        public CacheStatementExecutor() : this(true) {
        }
        /// <summary>
        /// Per-instance cache of destination-table columns, keyed by the normalized full table
        /// name. Repeat executions on the same statement object skip Connection.ReadColumns for a
        /// table already read.
        /// </summary>
        private ConnectionProperties2<string, ColumnMetadataSet> tableColumns = new ConnectionProperties2<string, ColumnMetadataSet>();
        /// <summary>
        /// Set by Complete. It decides whether the temp file is deleted at the end of Execute
        /// (false) or later in Release (true).
        /// </summary>
        private bool completed = false;
        /// <summary>
        /// Passing false lets Validate accept connections that do not report the Caching feature.
        /// </summary>
        public CacheStatementExecutor(bool checkFeature) {
            CheckFeature = checkFeature;
        }
        /// <summary>
        /// With no transaction id on the command, a reader set here stops EnsureTransaction from
        /// creating its own. With an id, EnsureTransaction replaces it with the transaction's
        /// reader.
        /// </summary>
        public void SetDataAccess(ITokenReader access) {
            dataAccess = access;
        }
        public void SetResultPipeline(IEventSink sink) {
            eventSink = sink;
        }
        public void SetRowSet(ColumnCollection<ColumnDefinition> rows) {
            rowSet = rows;
        }
        /// <summary>
        /// Options is cleared because LoadOptions returns early when Options is already set.
        /// Without this, Initialize would keep the previous query's options.
        /// </summary>
        public override void Bind(ResultMetadata query) {
            base.Bind(query);
            Options = null;
        }
        /// <summary>
        /// LoadOptions does nothing when Connection is null, so Options stays null until a
        /// connection is present.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            LoadOptions();
        }
        /// <summary>
        /// Only the reader this instance created is given PeekToken here. A supplied reader or a
        /// named transaction's reader is left alone, because CommitTransaction or
        /// RollbackTransaction calls PeekToken on it.
        /// </summary>
        public override void Release() {
            ITokenReader reader = ownTransfer as ITokenReader;
            if (reader != null) {
                reader.PeekToken();
            }
            ownTransfer = null;
            // After Complete has run, Execute's finally block skips deleting the temp file, so the
            // deletion happens here instead.
            if (completed) {
                DeleteTempFile(Options.TempFile);
            }
            base.Release();
        }
        public override CommandHandle Complete() {
            // The flag is set before the base call, so the temp file survives Execute's finally
            // block and Release removes it later.
            completed = true;
            CommandHandle handle = base.Complete();
            return handle;
        }
        protected internal override void Validate() {
            base.Validate();
            // Skipped entirely when the instance was built with checkFeature false.
            if (CheckFeature && !Connection.HasFeature(ProviderFeatures.Caching)) {
                throw CreateNotSupportedException("CacheStatement", "CACHE");
            }
            if (Query == null) {
                throw Resources2.CreateException("ExecutionException", "Invalid query [{0}].", new object[] { "<NULL>" });
            }
            if (Query.GetCacheCommand() == null) {
                throw Resources2.CreateException("ExecutionException", "Invalid query [{0}].", new object[] { Query.GetText() });
            }
            CacheCommand command = Query.GetCacheCommand();
            CommandContext target = command.GetTarget();
            // A command without a target is valid only for rename and BEGIN/COMMIT/ROLLBACK.
            // Everything else needs a target.
            if (target == null) {
                if (!command.IsRename() && !command.IsTransactionCommand()) {
                    throw Resources2.CreateException("ExecutionException", "Invalid query [{0}].", new object[] { Query.GetText() });
                }
            } else if (target is DeleteNode || target is NativeCommand) {
                if (Options.BatchSize < 1) {
                    throw new System.Exception(Resources2.Format("Invalid batch size: [{0}]", new object[] { Options.BatchSize }));
                }
                if (Options.UseLocalTransaction && Options.TransactionSize < -1) {
                    throw new System.Exception(Resources2.Format("Invalid transaction size: [{0}]", new object[] { Options.TransactionSize }));
                }
            } else if (!(command.GetTarget() is TableReferenceNode)) {
                throw Resources2.CreateException("ExecutionException", "Unsupported cache query: {0}", new object[] { EvdeFenStatement.GetNodeFormatter().Format(target) });
            }
        }
        /// <summary>
        /// Picks the reader that Execute and its helpers will use. Transaction commands return at
        /// once because BeginTransaction, CommitTransaction and RollbackTransaction manage their
        /// own readers.
        /// </summary>
        protected internal override void EnsureTransaction() {
            CacheCommand command = Query.GetCacheCommand();
            string transactionId = command.GetTransactionId();
            if (command.IsTransactionCommand()) {
                return;
            }
            if (StringUtil2.IsNullOrEmpty(transactionId)) {
                // Creates at most one private reader per instance. The same object is stored as
                // IQueryExecutor, so the connection's reader must implement both interfaces or the
                // cast throws.
                if (dataAccess == null && ownTransfer == null) {
                    ITokenReader reader = Connection.CreateDataAccess(true);
                    ownTransfer = (IQueryExecutor)reader;
                    reader.ReadToken();
                }
            } else {
                // A transaction id must refer to a transaction an earlier BEGIN opened. Its reader
                // replaces any reader supplied through SetDataAccess.
                dataAccess = this.FindTransaction(transactionId);
                if (dataAccess == null) {
                    throw Resources2.CreateException("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
                }
            }
        }
        /// <summary>
        /// Checks run in this order: BEGIN, COMMIT, ROLLBACK, rename, then the target type. Native
        /// commands and table references both go to CacheRows, and delete targets go to
        /// DeleteFromCache.
        /// </summary>
        protected internal override QueryResult Execute() {
            CacheCommand command = PrepareCommand(Query.GetCacheCommand());
            CommandContext target = command.GetTarget();
            string transactionId = command.GetTransactionId();
            // CreateTempFile returns null when Options already holds a path. In that case the
            // finally block deletes nothing, because DeleteTempFile ignores an empty path.
            string tempFile = this.CreateTempFile();
            Log.Trace("Execute Cache", new object[] { Query.GetText() });
            try {
                if (command.IsBegin()) {
                    return BeginTransaction(transactionId);
                }
                if (command.IsCommit()) {
                    return CommitTransaction(transactionId);
                }
                if (command.IsRollback()) {
                    return this.RollbackTransaction(transactionId);
                }
                if (command.IsRename()) {
                    return this.RenameTable(command.GetTableName(), command.GetNewName());
                }
                if (target is NativeCommand || command.GetTarget() is TableReferenceNode) {
                    return this.CacheRows();
                }
                if (target is DeleteNode) {
                    return this.DeleteFromCache();
                }
                throw Resources2.CreateException("CacheStatement", "Unsupported cache query: {0}", new object[] { EvdeFenStatement.GetNodeFormatter().Format(command.GetTarget()) });
            } finally {
                // Once Complete has run, deleting the file is left to Release.
                if (!this.completed) {
                    DeleteTempFile(tempFile);
                }
            }
        }
        /// <summary>
        /// With a cache command the row count is only logged. Without one, execution is recorded
        /// only on a transactional connection. In both cases the processed result is stored in the
        /// connection's fetcher under this statement's id.
        /// </summary>
        protected internal override QueryResult Process(QueryResult result) {
            long rowCount = result.GetRowCount();
            if (Query.GetCacheCommand() != null) {
                Connection.Log(1, LogCategory.Cache, Formatter.Format("Cache: {0} rows inserted or updated.", new object[] { rowCount }), new object[0]);
            } else if (Connection.IsTransactional()) {
                ConfigReader.RecordExecution((BaseConnection)Connection, Query, ResultSetType, rowCount, ExecutionState);
            }
            result = base.Process(result);
            ResultFetcher fetcher = Connection.GetResultFetcher();
            fetcher.Record(this.GetStatementId(), Query, result);
            return result;
        }
        public override void Cancel() {
            // The log entry goes out before base.Cancel and only when a logger is set.
            if (Logger != null) {
                Logger.WriteLog(4, LogCategory.Sql.ForConnection(Connection.GetConnectionId()), "Cancel SQL: '{0}'.", new object[] { Query.GetText() });
            }
            base.Cancel();
        }
        /// <summary>
        /// Builds the options once per bound query. Connection-string settings are parsed together
        /// with the command's option entries, which ToOptionMap lowercases by name.
        /// </summary>
        private void LoadOptions() {
            if (Options != null || Connection == null) {
                return;
            }
            CacheDescriptor descriptor = null;
            try {
                CacheCommand current = Query.GetCacheCommand();
                descriptor = CacheDescriptor.Parse(Connection.BuildRawString(), ToOptionMap(current == null ? null : current.GetOptions()), null);
            } catch (System.Exception ex) {
                // A parse failure is rethrown as a plain exception that carries only the original
                // message.
                throw new System.Exception(StringUtil2.GetMessage(ex));
            }
            // A descriptor without a temp table name falls back to a fixed default.
            if (StringUtil2.IsNullOrEmpty(descriptor.TempTableName)) {
                descriptor.TempTableName = "evdefen_c_temp";
            }
            CacheCommand command = Query.GetCacheCommand();
            // Queries without a cache command get an empty command, so the checks below still run
            // and yield default settings.
            command = command == null ? new CacheCommand((SessionHandle)null) : command;
            CommandContext target = command.GetTarget();
            Options = new CacheOptions();
            // Schema-only wins over the target type. For example, a schema-only command with a
            // native target gets QueryKind 1, not 3.
            if (command.IsSchemaOnly()) {
                Options.QueryKind = 1;
            } else if (target is NativeCommand || target is TableReferenceNode) {
                Options.QueryKind = 3;
            } else if (target is DeleteNode) {
                Options.QueryKind = 4;
            } else {
                Options.QueryKind = 0;
            }
            // The command's no-alter setting overrides the descriptor's AlterTable. The truncate
            // bit below is then OR-ed onto whichever base value was chosen.
            if (!command.IsNoAlter() && descriptor.AlterTable) {
                Options.CreateFlags = 58;
            } else {
                Options.CreateFlags = 0;
            }
            if (command.IsTruncate() || descriptor.TruncateTable) {
                Options.CreateFlags |= 1;
            }
            // Write bits add up independently. For example, drop plus upsert gives 1 | 8 = 9.
            Options.WriteFlags = 0;
            if (command.IsDrop() || descriptor.DropTable) {
                Options.WriteFlags |= 1;
            }
            if (descriptor.AddColumns) {
                Options.WriteFlags |= 2;
            }
            if (descriptor.AlterColumns) {
                Options.WriteFlags |= 4;
            }
            if (descriptor.Upsert) {
                Options.WriteFlags |= 8;
            }
            // ReplicateAll takes priority when both replicate settings are on.
            if (descriptor.ReplicateAll) {
                Options.ReplicationMode = 1;
            } else if (descriptor.ReplicateIncremental) {
                Options.ReplicationMode = 2;
            } else {
                Options.ReplicationMode = 0;
            }
            Options.KeepDeletedRows = false;
            Options.BatchSize = descriptor.BatchSize;
            Options.TransactionSize = descriptor.TransactionSize;
            Options.QueryTimeout = descriptor.QueryTimeout;
            Options.TempFile = null;
            Options.NormalizeColumnNames = !descriptor.KeepColumnNames;
            Options.MaxColumnNameLength = descriptor.MaxColumnNameLength;
            // True only when the command carries no transaction id. Validate checks
            // TransactionSize only in that case.
            Options.UseLocalTransaction = StringUtil2.IsNullOrEmpty(command.GetTransactionId());
            // 0 when nulls are kept, otherwise 1.
            Options.NullHandling = descriptor.KeepNulls ? 0 : 1;
            Options.CacheMetadata = descriptor.CacheMetadata;
            Options.RetryCount = descriptor.RetryCount;
            Options.AutoTruncate = descriptor.AutoTruncate;
            Options.Enabled = true;
            Options.TempTableName = descriptor.TempTableName;
            Options.ColumnPrefix = descriptor.ColumnPrefix;
            Options.StagingTable = descriptor.StagingTable;
            Options.StagingSchema = descriptor.StagingSchema;
            Options.PrimaryKeyColumns = descriptor.PrimaryKeyColumns;
            Options.ReplicateOption = descriptor.ReplicateOption;
            Options.SkipUnchanged = descriptor.SkipUnchanged;
            Options.TimeCheckColumn = descriptor.TimeCheckColumn;
            Options.IncrementalColumn = descriptor.IncrementalColumn;
            Options.StartDate = descriptor.StartDate;
            try {
                // Each setting has three states: 0 when empty, 1 when it parses as true, 2
                // otherwise. If parsing throws, the exception is swallowed. If BulkInsert throws,
                // UseBulkUpdate is never assigned and keeps its CacheOptions default.
                Options.UseBulkInsert = StringUtil2.IsNullOrEmpty(descriptor.BulkInsert) ? 0 : StringUtil2.ParseBool(descriptor.BulkInsert, false) ? 1 : 2;
                Options.UseBulkUpdate = StringUtil2.IsNullOrEmpty(descriptor.BulkUpdate) ? 0 : StringUtil2.ParseBool(descriptor.BulkUpdate, false) ? 1 : 2;
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Replaces each key, in place, with the normalized name of the first column whose name
        /// matches it case-insensitively. For example, the key "Id" against a column named "ID"
        /// becomes that column's normalized name. Unmatched keys stay as they are, and null keys
        /// return null.
        /// </summary>
        private static string[] MapKeyColumns(ColumnInfo[] columns, string[] keys) {
            if (keys == null) {
                return null;
            }
            for (int i = 0; i < keys.Length; i++) {
                int j = 0;
                while (j < columns.Length && !StringUtil2.EqualsIgnoreCase(keys[i], columns[j].GetName())) {
                    j++;
                }
                if (j < columns.Length) {
                    keys[i] = columns[j].GetNormalizedName();
                }
            }
            return keys;
        }
        /// <summary>
        /// Returns the same command instance it receives.
        /// </summary>
        private CacheCommand PrepareCommand(CacheCommand command) {
            QueryRequestBuilder builder = new QueryRequestBuilder();
            builder.SetCatalog(Connection.GetCacheCatalog());
            builder.SetSchema(Connection.GetCacheSchema());
            builder.SetKind(7);
            ResultMetadata query = new ResultMetadata((string)null, (CommandContext)command, ColumnKind.Cache);
            builder.Add(query);
            return command;
        }
        /// <summary>
        /// Opens a named transaction on a new reader and registers it under the normalized id. Ids
        /// that normalize to the same key count as the same transaction.
        /// </summary>
        private QueryResult BeginTransaction(string transactionId) {
            if (StringUtil2.IsNullOrEmpty(transactionId)) {
                throw Resources2.CreateException("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            // The lock covers both the duplicate check and the insert, so two BEGINs with the same
            // id cannot both succeed.
            lock (Transactions) {
                string key = StringUtil2.NormalizeKey(transactionId);
                if (Transactions.ContainsKey(key)) {
                    throw Resources2.CreateException("ExecutionException", "Transaction [{0}] is already open.", new object[] { transactionId });
                }
                ITokenReader reader = Connection.CreateDataAccess(true);
                reader.ReadToken();
                reader.MarkToken();
                Transactions.Put(key, reader);
            }
            if (Logger != null) {
                Logger.WriteLog(3, LogCategory.Session.ForConnection(Connection.GetConnectionId()), "The transaction '{0}' is opened.", new object[] { transactionId });
            }
            // Transaction commands report zero affected rows.
            return new QueryPlanner(Connection, null).SetAffectedRows(0).Build();
        }
        private QueryResult CommitTransaction(string transactionId) {
            if (StringUtil2.IsNullOrEmpty(transactionId)) {
                throw Resources2.CreateException("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            // CommitToken, PeekToken and removal all happen under the lock, so another thread
            // cannot pick up a committed reader through FindTransaction.
            lock (Transactions) {
                string key = StringUtil2.NormalizeKey(transactionId);
                if (!Transactions.ContainsKey(key)) {
                    throw Resources2.CreateException("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
                }
                ITokenReader reader = Transactions.Get(key);
                reader.CommitToken();
                reader.PeekToken();
                Transactions.Remove(key);
            }
            if (Logger != null) {
                Logger.WriteLog(3, LogCategory.Session.ForConnection(Connection.GetConnectionId()), "The transaction '{0}' is committed.", new object[] { transactionId });
            }
            return new QueryPlanner(Connection, null).SetAffectedRows(0).Build();
        }
        private QueryResult RollbackTransaction(string transactionId) {
            if (StringUtil2.IsNullOrEmpty(transactionId)) {
                throw Resources2.CreateException("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            // Same steps as commit, but the reader is rolled back before it is released and
            // removed.
            lock (Transactions) {
                string key = StringUtil2.NormalizeKey(transactionId);
                if (!Transactions.ContainsKey(key)) {
                    throw Resources2.CreateException("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
                }
                ITokenReader reader = Transactions.Get(key);
                reader.RollbackToken();
                reader.PeekToken();
                Transactions.Remove(key);
            }
            if (Logger != null) {
                Logger.WriteLog(3, LogCategory.Session.ForConnection(Connection.GetConnectionId()), "The transaction '{0}' is rollbacked.", new object[] { transactionId });
            }
            return new QueryPlanner(Connection, null).SetAffectedRows(0).Build();
        }
        /// <summary>
        /// Builds and runs a rename statement through GetDataAccess, so it runs on the named
        /// transaction's reader when an id was given.
        /// </summary>
        private QueryResult RenameTable(FilterBuilder table, string newName) {
            if (table == null || StringUtil2.IsNullOrEmpty(table.GetTable()) || StringUtil2.IsNullOrEmpty(newName)) {
                throw new System.Exception("Cannot rename table without original name and new name");
            }
            // Only the last part of the new name is kept. For example, "dbo.Orders2" becomes
            // "Orders2", and the original table reference supplies the rest.
            TableNode newTable = new TableIdentifier(FilterBuilder.Parse(newName).GetLastPart());
            QualifiedStatement statement = new QualifiedStatement((SessionHandle)null);
            statement.SetNewName(newTable);
            statement.SetTable(table);
            SqlStatementWriter writer = SqlStatementWriter.Create();
            writer.Write(statement);
            CommandRequest request = new CommandRequest(ResultMetadata.FromSql(writer.ToSql()), 1, (string)null, (string)null);
            if (Logger != null) {
                Logger.WriteLog(4, LogCategory.Sql.ForConnection(Connection.GetConnectionId()), "Executing SQL: '{0}'.", new object[] { request.GetQuery().GetText() });
            }
            try {
                CurrentHandle = GetDataAccess().AdvanceToken(request);
                QueryResult result = GetDataAccess().GetTokenRange(CurrentHandle, new ParameterCollection(), 0);
                if (Logger != null) {
                    Logger.WriteLog(3, LogCategory.Sql.ForConnection(Connection.GetConnectionId()), "Executed SQL: '{0}'.", new object[] { request.GetQuery().GetText() });
                }
                return result;
            } catch (System.Exception ex) {
                if (Logger != null) {
                    Logger.WriteLog(1, LogCategory.Session.ForConnection(Connection.GetConnectionId()), "Error: " + StringUtil2.GetMessage(ex), new object[0]);
                }
                throw;
            }
        }
        /// <summary>
        /// Table references run through a live statement that is bound and initialized here with
        /// fetch mode 1. Native SQL goes through the factory, and scroll type 1 is applied only
        /// when the created statement is scrollable. Both paths use the options' query timeout.
        /// </summary>
        private QueryResult ExecuteSource(string sql, ParameterCollection parameters, int resultSetType, bool useLiveStatement) {
            EvdeFenStatement statement;
            if (useLiveStatement) {
                statement = new LiveTableStatement();
                statement.SetConnection(Connection);
                statement.Bind(new ResultMetadata(sql, (CommandContext)null, ColumnKind.Sql));
                statement.SetFetchMode(1);
                statement.Initialize();
            } else {
                statement = new MetaCommandFactory().Create(Connection, 1, sql);
                ScrollableStatement scrollable = statement as ScrollableStatement;
                if (scrollable != null) {
                    scrollable.SetScrollType(1);
                }
            }
            statement.SetQueryTimeout(Options.QueryTimeout);
            statement.SetResultSetType(resultSetType);
            return statement.ExecuteQuery(parameters);
        }
        /// <summary>
        /// Copies source rows into the cache table. The source result is wrapped in this order:
        /// pass-through, cache, optional column mapping, delete handling, optional sync, optional
        /// timeout, and caching last. The transfer then writes the outermost wrapper.
        /// </summary>
        private QueryResult CacheRows() {
            long started = Clock.Now();
            IQueryExecutor transfer = GetBulkTransfer();
            CacheCommand command = Query.GetCacheCommand();
            string sql;
            int resultSetType = ResultSetType;
            ColumnMetadataSet knownColumns = null;
            bool useLiveStatement = false;
            CommandContext target = command.GetTarget();
            bool hasExplicitColumns = true;
            FilterBuilder table = target.GetTableName();
            string tableKey = table == null ? null : StringUtil2.NormalizeName(table.ToFullName());
            QueryResult result;
            if (target is NativeCommand) {
                // For a native target, LoadOptions sets QueryKind to 3 unless the command is
                // schema-only, in which case it is 1. So only schema-only commands switch to
                // result set type 2 here.
                if (Options.QueryKind <= 1) {
                    resultSetType = 2;
                }
                // A single-column schema target that is not a computed column counts as having no
                // explicit columns. In that case the cached destination columns are passed to
                // CacheResultSet.
                if (target is SqlTableSchema && ((SqlTableSchema)target).GetColumns().Count() == 1 && !(target is ComputedColumn)) {
                    hasExplicitColumns = false;
                }
                // Destination columns are read once per table key for the life of this instance.
                if (!tableColumns.ContainsKey(tableKey)) {
                    tableColumns.Put(tableKey, new ColumnMetadataSet(Connection.ReadColumns(table.GetCatalog(), table.GetSchema(), table.GetTable())));
                }
                if (!hasExplicitColumns) {
                    knownColumns = tableColumns.Get(tableKey);
                }
                SqlStatementWriter writer = SqlStatementWriter.Create();
                writer.SetFormatter(Connection.GetIdentifierFormatter());
                writer.Write(target);
                sql = writer.ToSql();
            } else {
                // Table references supply their own SQL and always use the live statement path.
                TableReferenceNode reference = (TableReferenceNode)target;
                sql = reference.GetSql();
                useLiveStatement = true;
            }
            result = ExecuteSource(sql, Parameters, resultSetType, useLiveStatement);
            long retrieved = Clock.Now();
            if (Logger != null) {
                Logger.WriteLog(2, LogCategory.Cache.ForConnection(Connection.GetConnectionId()), "Retrieving the live ResultSet is finished. Elapsed time: {0}ms", new object[] { retrieved - started });
            }
            result = new PassThroughResultSet(result);
            ColumnMetadataSet columns = knownColumns;
            // When replicating with row replacement, no known columns are handed to
            // CacheResultSet.
            if (Options.Replicate && Options.ReplaceRows) {
                columns = null;
            }
            result = new CacheResultSet(result, columns, rowSet, Options, hasExplicitColumns);
            IEventSink sink = CreatePipeline(transfer);
            // With a null sink there is no column mapping, and KeyColumns keeps its original
            // names.
            if (sink != null) {
                ResultMetadata mappedQuery = new ResultMetadata(sql, target, ColumnKind.Select);
                result = new ColumnMappedResultSet(sink, mappedQuery, result);
                // After mapping, key names are swapped for the normalized names of the mapped
                // columns that the transfer will see.
                Options.KeyColumns = MapKeyColumns(result.GetColumns(), Options.KeyColumns);
            }
            // Four cases: detect and track use DeletedRowsResultSet with a filter. Detect alone
            // uses SoftDeleteResultSet. Track alone uses DeletedRowsResultSet with the other flag.
            // Neither uses SoftDeleteResultSet only when ReplicateOption equals "SoftDelete",
            // ignoring case.
            if (Options.DetectDeletes) {
                if (Options.TrackDeletedRows) {
                    DeletedRowsResultSet deleted = new DeletedRowsResultSet(result, Options.DeletedColumn, Options.DeletedValue, Options.KeepDeletedRows, false, Options.DeletedTimeColumn);
                    deleted.SetFilter(Options.DeletedFilter);
                    result = deleted;
                } else {
                    result = new SoftDeleteResultSet(result);
                }
            } else if (Options.TrackDeletedRows) {
                result = new DeletedRowsResultSet(result, Options.DeletedColumn, Options.DeletedValue, Options.KeepDeletedRows, true, Options.DeletedTimeColumn);
            } else if (StringUtil2.EqualsIgnoreCase(Options.ReplicateOption, "SoftDelete")) {
                result = new SoftDeleteResultSet(result);
            }
            long transformed = Clock.Now();
            if (Logger != null) {
                Logger.WriteLog(2, LogCategory.Cache.ForConnection(Connection.GetConnectionId()), "Transforming ResultSet is finished. Elapsed time: {0}ms", new object[] { transformed - retrieved });
            }
            // Destination columns are cached only on the native-target path, so table references
            // skip the sync wrapper.
            if (tableKey != null && tableColumns.Get(tableKey) != null) {
                result = new CacheSyncResultSet(result, tableColumns.Get(tableKey), Options.KeyColumns, Logger);
            }
            try {
                // Added only when the connection timeout is positive. Zero or a negative value
                // means no timeout wrapper.
                if (Connection.Timeout > 0) {
                    result = new TimeoutResultSet(result, Connection.Timeout);
                }
                // Caching is the outermost wrapper so that it can report the last record time and
                // last primary key in the status row.
                CachingResultSet caching = new CachingResultSet(result, Options, false);
                result = caching;
                AlterResult alterResult = transfer.Execute(result, command.GetTableName(), Options);
                return CreateStatusResult(alterResult, Connection, caching.GetLastRecordTime(), caching.GetLastPrimaryKey());
            } catch (System.Exception ex) {
                if (Logger != null) {
                    Logger.WriteLog(0, LogCategory.Cache.ForConnection(Connection.GetConnectionId()), "Cache failed: " + StringUtil2.GetMessage(ex), new object[0]);
                }
                throw;
            } finally {
                // Close errors are swallowed so they cannot replace the transfer's exception.
                // Elapsed time is logged whether the copy succeeded or failed.
                try {
                    if (result != null) {
                        result.Close();
                    }
                } catch (System.Exception) {
                }
                long finished = Clock.Now();
                if (Logger != null) {
                    Logger.WriteLog(2, LogCategory.Cache.ForConnection(Connection.GetConnectionId()), "Caching is finished. Elapsed time: {0}ms", new object[] { finished - started });
                }
            }
        }
        /// <summary>
        /// Deletes cached rows that the delete target's query selects. It returns the same
        /// five-column status row as CacheRows.
        /// </summary>
        public QueryResult DeleteFromCache() {
            CacheCommand command = Query.GetCacheCommand();
            ColumnInfo[] existing;
            try {
                FilterBuilder table = command.GetTableName();
                existing = GetDataAccess().GetTokensPair(table.GetCatalog(), table.GetSchema(), table.GetTable(), null);
            } catch (System.Exception) {
                existing = null;
            }
            if (existing == null || existing.Length == 0) {
                if (Logger != null) {
                    Logger.WriteLog(2, LogCategory.Cache.ForConnection(Connection.GetConnectionId()), "Skipping GetDeleted: The Destination table does not exist.", new object[0]);
                }
                // Nothing is deleted. The status comes from a fresh AlterResult, with null time
                // and key.
                return CreateStatusResult(new AlterResult(), Connection, (object)null, (string)null);
            }
            IQueryExecutor transfer = GetBulkTransfer();
            DeleteNode deleteNode = (DeleteNode)command.GetTarget();
            SqlStatementWriter writer = SqlStatementWriter.Create();
            writer.SetFormatter(Connection.GetIdentifierFormatter());
            writer.Write(deleteNode);
            string sql = writer.ToSql();
            QueryResult result = ExecuteSource(sql, Parameters, ResultSetType, false);
            try {
                CachingResultSet caching = new CachingResultSet(result, Options, false);
                result = caching;
                // Bit 1 of DeleteFlags is flipped only for the transfer call and restored in the
                // finally block, even when the transfer throws. For example, 0 becomes 1 during
                // the call and 0 again afterwards.
                int deleteFlags = Options.DeleteFlags;
                Options.DeleteFlags ^= 1;
                AlterResult alterResult;
                try {
                    alterResult = transfer.Execute(result, command.GetTableName(), Options);
                } finally {
                    Options.DeleteFlags = deleteFlags;
                }
                return CreateStatusResult(alterResult, Connection, caching.GetLastRecordTime(), caching.GetLastPrimaryKey());
            } catch (System.Exception ex) {
                if (Logger != null) {
                    Logger.WriteLog(0, LogCategory.Cache.ForConnection(Connection.GetConnectionId()), "Delete from Cache failed: " + StringUtil2.GetMessage(ex), new object[0]);
                }
                throw;
            } finally {
                try {
                    if (result != null) {
                        result.Close();
                    }
                } catch (System.Exception) {
                }
            }
        }
        /// <summary>
        /// Creates and records a new temp file only when none is recorded yet, and returns its
        /// path. Otherwise it returns null, so the caller does not delete a file it did not create.
        /// </summary>
        private string CreateTempFile() {
            if (StringUtil2.IsNullOrEmpty(Options.TempFile)) {
                string path = CacheFileStore.CreatePath((EvdeFenStatement)this, DecimalRange.NewId());
                CacheFileStore.Create(path, true);
                Options.TempFile = path;
                return path;
            }
            return null;
        }
        /// <summary>
        /// Ignores null or empty paths. It clears Options.TempFile so a later call does not delete
        /// the file twice.
        /// </summary>
        private void DeleteTempFile(string path) {
            if (!StringUtil2.IsNullOrEmpty(path)) {
                CacheFileStore.Delete(path);
                Options.TempFile = null;
            }
        }
        /// <summary>
        /// Prefers the supplied or transaction reader, which must also implement IQueryExecutor.
        /// Without either reader, for example before EnsureTransaction has run, it throws.
        /// </summary>
        private IQueryExecutor GetBulkTransfer() {
            if (dataAccess != null) {
                IQueryExecutor transfer = dataAccess as IQueryExecutor;
                if (transfer == null) {
                    throw new System.Exception("Unable to cast the DataContext to IBulkTransfer");
                }
                return transfer;
            }
            if (ownTransfer == null) {
                throw new System.Exception("Unable to cast the DataContext to IBulkTransfer");
            }
            return ownTransfer;
        }
        /// <summary>
        /// Mirrors GetBulkTransfer. The private transfer object must also be an ITokenReader.
        /// </summary>
        private ITokenReader GetDataAccess() {
            if (dataAccess != null) {
                return dataAccess;
            }
            ITokenReader reader = ownTransfer as ITokenReader;
            if (reader == null) {
                throw new System.Exception("Unable to cast the Transfer to IDataAccess");
            }
            return reader;
        }
        /// <summary>
        /// Uses the same key normalization as BeginTransaction. It returns null for an empty or
        /// unknown id.
        /// </summary>
        private ITokenReader FindTransaction(string transactionId) {
            if (!StringUtil2.IsNullOrEmpty(transactionId)) {
                string key = StringUtil2.NormalizeKey(transactionId);
                lock (Transactions) {
                    if (Transactions.ContainsKey(key)) {
                        return Transactions.Get(key);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the existing sink unchanged when names need no normalization and the transfer is
        /// not a BaseDriver. Otherwise it chains a PipelineBuilder after the existing sink, and
        /// after that any sink the transfer itself exposes.
        /// </summary>
        private IEventSink CreatePipeline(IQueryExecutor transfer) {
            IEventSink sink = eventSink;
            // Normalization applies when a positive name length limit is set, or when column names
            // are not kept as they are.
            bool normalize = Options.MaxColumnNameLength > 0 || Options.NormalizeColumnNames;
            bool isDriver = transfer is BaseDriver;
            if (!normalize && !isDriver) {
                return sink;
            }
            PipelineBuilder builder = new PipelineBuilder();
            if (normalize) {
                builder.SetMaxLength(Options.MaxColumnNameLength);
                builder.SetNormalize(Options.NormalizeColumnNames);
            }
            if (isDriver) {
                BaseDriver driver = (BaseDriver)transfer;
                string pattern = null;
                // Only the first row's first column is read. If the query fails, the failure is
                // logged and the builder is used without a pattern.
                string sql = "SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = 'IDENTIFIER_PATTERN'";
                CommandRequest request = new CommandRequest(ResultMetadata.FromSql(sql), 1, (string)null, (string)null);
                CommandHandle handle = null;
                QueryResult result = null;
                try {
                    handle = driver.AdvanceToken(request);
                    result = driver.GetTokenRange(handle, null, 0);
                    if (result.Next()) {
                        pattern = (string)result.GetValueAt(0, 16);
                    }
                } catch (System.Exception ex) {
                    if (Logger != null) {
                        Logger.WriteLog(3, LogCategory.Cache.ForConnection(Connection.GetConnectionId()), " Unable to get the identifier pattern to normalize the column name, error: {0}", new object[] { StringUtil2.GetMessage(ex) });
                    }
                } finally {
                    // Result and handle are closed separately, and their errors are ignored so one
                    // failed close does not skip the other.
                    try {
                        if (result != null) {
                            result.Close();
                        }
                    } catch (System.Exception) {
                    }
                    try {
                        if (handle != null) {
                            handle.Close();
                        }
                    } catch (System.Exception) {
                    }
                }
                if (!StringUtil2.IsNullOrEmpty(pattern)) {
                    builder.SetIdentifierPattern(pattern);
                }
            }
            if (sink != null) {
                sink = new CompositePipeline(sink, builder);
            } else {
                sink = builder;
            }
            if (transfer is DatabaseMetaDataBase && ((DatabaseMetaDataBase)transfer).GetEventSink() != null) {
                sink = new CompositePipeline(sink, ((DatabaseMetaDataBase)transfer).GetEventSink());
            }
            return sink;
        }
        /// <summary>
        /// Builds a one-row result with five columns: last record time, affected rows, last primary
        /// key, error code and error message. On error, the code is an empty string and the message
        /// is the error's text. Otherwise both are null.
        /// </summary>
        private static QueryResult CreateStatusResult(AlterResult alterResult, DataConnection connection, object lastRecordTime, string lastPrimaryKey) {
            ColumnTypeMappings row = new ColumnTypeMappings();
            row.Add(lastRecordTime);
            row.Add(alterResult.AffectedRows);
            row.Add(lastPrimaryKey);
            if (alterResult.Error != null) {
                row.Add("");
                row.Add(StringUtil2.GetMessage(alterResult.Error));
            } else {
                row.Add((object)null);
                row.Add((object)null);
            }
            ColumnInfo[] columns = new ColumnInfo[5];
            columns[0] = CreateColumn(0, "LAST_RECORD_MAX_TIME", 6, 0);
            columns[1] = CreateColumn(1, "AFFECTED_ROWS", 11, 0);
            columns[2] = CreateColumn(2, "LAST_PRIMARY_KEY", 16, 2000);
            columns[3] = CreateColumn(3, "LAST_ERROR_CODE", 16, 50);
            columns[4] = CreateColumn(4, "LAST_ERROR_MESSAGE", 16, 2000);
            StringList2<ColumnTypeMappings> rows = new StringList2<ColumnTypeMappings>();
            rows.Add((object)row);
            StatusResultSet status = new StatusResultSet((BaseConnection)connection, columns, rows);
            // Affected rows appear both in the row and on the result set itself.
            status.SetAffectedRows(alterResult.AffectedRows);
            status.Open();
            return status;
        }
        /// <summary>
        /// Catalog, schema and table are empty strings, and the same name serves as both column
        /// name and label.
        /// </summary>
        private static global::ColumnDefinition CreateColumn(int ordinal, string name, int dataType, int size) {
            global::ColumnDefinition column = new global::ColumnDefinition(ordinal, "", "", "", "", name, name, dataType, 0, size, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return column;
        }
        /// <summary>
        /// Returns null for a null or empty collection. Otherwise it maps each lowercased entry
        /// name to its value after the value is evaluated and converted to a string.
        /// </summary>
        private static ConnectionProperties2<string, string> ToOptionMap(ColumnCollection<ColumnEntry> entries) {
            if (entries == null || !(entries.Count() > 0)) {
                return null;
            }
            ConnectionProperties2<string, string> map = new ConnectionProperties2<string, string>();
            ColumnEnumerator<ColumnEntry> enumerator = entries.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    ColumnEntry entry = enumerator.Current;
                    map.Put(entry.GetName().ToLower(), entry.GetValue().Evaluate().AsString(""));
                }
            } finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            return map;
        }
        /// <summary>
        /// Static, so named transactions can be seen across every instance of this executor. Every
        /// access in this class locks on the map itself.
        /// </summary>
        public static ConnectionProperties2<string, ITokenReader> Transactions = new ConnectionProperties2<string, ITokenReader>();
    }
    /// <summary>
    /// Wraps a result so an event sink can replace its column list. Values are then read through an
    /// index map from each exposed column position to a source column position.
    /// </summary>
    internal sealed class ColumnMappedResultSet : QueryResult {
        private ResultMetadata query;
        private IEventSink sink;
        private QueryResult inner;
        private ColumnInfo[] columns;
        private ColumnMapping mapping;
        private int[] indexMap;
        public ColumnMappedResultSet(IEventSink sink, ResultMetadata query, QueryResult inner) {
            this.query = query;
            this.sink = sink;
            this.inner = inner;
            // indexMap has one slot per source column. Its entries are filled in only on the first
            // GetColumns call.
            mapping = new ColumnMapping(this.query, this.inner.GetColumns());
            indexMap = new int[mapping.SourceColumns.Length];
        }
        /// <summary>
        /// Always reports non-empty, whatever the inner result holds.
        /// </summary>
        public bool IsEmpty() {
            return false;
        }
        public bool Next() {
            return inner.Next();
        }
        /// <summary>
        /// Repositioning is not supported; rows are read forward only through Next.
        /// </summary>
        public bool Absolute(int row) {
            return false;
        }
        public void Close() {
            inner.Close();
        }
        public ColumnInfo[] GetColumns() {
            // Resolved once: the sink handles the mapping first. With no target columns, positions
            // map one to one. With target columns, each one maps to the first source column with
            // the same name, ignoring case.
            if (columns == null) {
                sink.Handle(mapping);
                if (mapping.TargetColumns == null) {
                    columns = inner.GetColumns();
                    for (int i = 0; i < mapping.SourceColumns.Length; i++) {
                        indexMap[i] = i;
                    }
                } else {
                    columns = mapping.TargetColumns;
                    for (int i = 0; i < mapping.TargetColumns.Length; i++) {
                        string name = mapping.TargetColumns[i].GetName();
                        for (int j = 0; j < mapping.SourceColumns.Length; j++) {
                            if (StringUtil2.EqualsIgnoreCase(name, mapping.SourceColumns[j].GetName())) {
                                indexMap[i] = j;
                                break;
                            }
                        }
                    }
                }
            }
            return columns;
        }
        /// <summary>
        /// Depends on GetColumns having filled indexMap first.
        /// </summary>
        public object GetValue(int index) {
            return inner.GetValue(indexMap[index]);
        }
        public object GetValueAt(int index, int type) {
            return inner.GetValueAt(indexMap[index], type);
        }
        public int GetColumnCount() {
            // Any failure while resolving columns is reported as zero columns.
            try {
                return GetColumns().Length;
            } catch (System.Exception) {
                return 0;
            }
        }
        public int GetRowCount() {
            return inner.GetRowCount();
        }
        /// <summary>
        /// The context is ignored.
        /// </summary>
        public void SetContext(IPathWriter context) {
        }
    }
}

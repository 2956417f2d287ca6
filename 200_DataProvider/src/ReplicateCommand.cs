/*
 * Executes a REPLICATE statement by copying rows from source tables, views or a query into target
 * tables, batch by batch, and recording progress in a status table. RefreshSchema merges the
 * option sources into `options` and defers any error. InitializeParameters then rethrows that
 * error, builds one TableReplicator per table, fixes the start and end dates and opens the status
 * table. BuildResult locks each target in turn and calls Replicate on it. Replicate walks a
 * ChangeWindow of time ranges, running a deleted-rows batch and an upsert batch for each range.
 * The command and its nested replicators share `options`, `statusTable`, `endDate` and the
 * connection held in `database`.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// InitializeParameters reads the `options` built by RefreshSchema, and BuildResult reads the
    /// replicators and status table built by InitializeParameters. These hooks must therefore run
    /// in that order on one instance.
    /// </summary>
    internal sealed class ReplicateCommand : DataStatement
    {
        private Logger logger;
        /// <summary>
        /// Holds one entry per table to copy, filled by CreateReplicators. BuildResult visits them
        /// in list order, and a table listed earlier is replicated and committed before the next
        /// one starts.
        /// </summary>
        private ReplicateCommand.TableReplicator[] replicators;
        /// <summary>
        /// Stays null when ReplicateStartDate is not set. A replicator with no status falls back to
        /// it before probing the source for a minimum time, and it is ignored for tables without a
        /// time column.
        /// </summary>
        private DateTimeParser startDate;
        /// <summary>
        /// After InitializeParameters this is never null. It is either the parsed ReplicateEndDate
        /// or the time of initialization, so GetWindowEnd and AdvanceWindow cap every window at it.
        /// </summary>
        private DateTimeParser endDate;
        /// <summary>
        /// Sums rows only from tables whose Replicate returned normally. Locked or failed tables
        /// add nothing, and WrapResult logs both totals.
        /// </summary>
        private int totalUpserted;
        private int totalDeleted;
        /// <summary>
        /// Left null when IgnoreUsingStatusTable is set. Replicate checks for null before it loads
        /// or writes status rows.
        /// </summary>
        private StatusTable statusTable;

        /// <summary>
        /// Opened lazily by GetParameters and then reused for every later call and by
        /// CreateCacheStatement. Release closes it only when it supports transactions.
        /// </summary>
        private ITransactionalDatabase database;
        /// <summary>
        /// Caches the name/value pairs from SYS_SQLINFO. Once created it is never rebuilt, even
        /// when it came out empty because the query failed or was unsupported.
        /// </summary>
        private ConnectionProperties<string, string> sqlInfo;
        /// <summary>
        /// Holds the exception caught in RefreshSchema. InitializeParameters rethrows it, so a bad
        /// option fails the statement at execution rather than during schema refresh.
        /// </summary>
        private Exception initError;
        private StatusStore statusStore;
        /// <summary>
        /// A sentinel compared only by reference. It marks a replicator found to have no time
        /// column, while a null timeColumn means the lookup has not run yet.
        /// </summary>
        private static ColumnExpression NoTimeColumn = new ColumnExpression((string)null);

        public static string StatusDatabaseFile = "evdefen_sync_status.db";
        public ReplicationOptions options;
        /// <summary>
        /// RefreshSchema resets this to zero, and zero makes ShouldReplicate return true. A nonzero
        /// value is compared with DateTimeParser.Now().Difference(lastModified, 3).
        /// </summary>
        public int cacheTolerance;

        public ReplicateCommand() : this(true)
        {
        }

        /// <summary>
        /// The flag is stored as AllowPassThrough. ValidatePassThrough checks the replicate
        /// permission only when it is true, so `new ReplicateCommand(false)` skips that check.
        /// </summary>
        public ReplicateCommand(bool checkPermission)
        {
            this.AllowPassThrough = checkPermission;
        }

        /// <summary>
        /// Builds the effective options from three inputs: the replication section, the options
        /// written in the statement, and the preferred options derived from the server's SQL info.
        /// </summary>
        public override void RefreshSchema()
        {
            base.RefreshSchema();
            // Every failure here is stored in initError instead of being thrown, so refresh itself
            // never fails on option problems.
            try
            {
                ITransactionalDatabase db = this.GetParameters();
                // GetParameters opens (and caches) the connection, so schema refresh already
                // connects to the server in order to read SYS_SQLINFO.
                ReplicationOptions preferred = GetPreferredOptions(this.GetSqlInfo(db));
                ConnectionProperties<string, string> statementOptions = GetStatementOptions(this.Query.AsDelete().GetOptions());

                this.options = ReplicationOptions.CreateFromSection(this.Database.GetReplicationSection(), statementOptions, preferred);
                // A blank suffix is replaced so that ApplyOptions always hands a non-empty
                // Template to the query options.
                if (StringUtil.IsNullOrEmpty(this.options.TempTableSuffix))
                {
                    this.options.TempTableSuffix = "evdefen_r_temp";
                }
                // The connection-level MergeAlways setting replaces whatever the section or the
                // statement said. When the setting is absent it defaults to false.
                this.options.MergeAlways = OperationRegistry.FormatOptions.GetBool(ConnectionOption.MergeAlways, false);
            }
            catch (Exception ex)
            {
                this.initError = ex;
            }
            // Resets the tolerance on every refresh. Unless something sets it between refresh and
            // execution, ShouldReplicate never skips a table.
            this.cacheTolerance = 0;
        }

        protected internal override void ValidatePassThrough()
        {
            base.ValidatePassThrough();
            // The check runs only for commands built with checkPermission true. It raises a
            // read-only error naming REPLICATE when the database lacks the replicate flag.
            if (this.AllowPassThrough && !this.Database.HasPermission(ScriptingOptions.ReplicateFlag))
            {
                throw this.CreateReadOnlyError("ReplicationStatement", "REPLICATE");
            }
        }

        protected internal override void InitializeParameters()
        {
            // Replays the deferred RefreshSchema error before any work is done, so nothing below
            // runs with half-built options.
            if (this.initError != null)
            {
                throw this.initError;
            }
            this.logger = this.Database.GetLogger();
            // CreateReplicators calls Reset on every replicator, which loads column metadata from
            // the server. Schema lookups therefore happen here, before dates are parsed.
            this.replicators = this.CreateReplicators(this.Query.AsDelete());

            // An upgrade-only run needs the status table but no date range. BuildResult's upgrade
            // branch never reads startDate or endDate.
            if (this.options.UpgradeOnly)
            {
                if (!this.options.IgnoreUsingStatusTable)
                {
                    this.statusTable = StatusTable.Open(this.Database, this.options);
                }
                return;
            }

            // Cleared first so that re-initializing without ReplicateStartDate does not keep a
            // date parsed by an earlier run.
            this.startDate = null;
            if (!StringUtil.IsNullOrEmpty(this.options.ReplicateStartDate))
            {
                try
                {
                    this.startDate = DateTimeParser.Parse(this.options.ReplicateStartDate);
                }
                catch (Exception ex)
                {
                    // The two formatted messages are concatenated and the parse exception is kept
                    // as the inner exception, so the offending text reaches the caller.
                    string message = ErrorFactory5.Format("Failed to parse ReplicateStartDate.", new object[0]);
                    string detail = ErrorFactory5.Format("Error parsing date value [{0}].", new object[] { this.options.ReplicateStartDate });
                    throw new Exception(message + detail, ex);
                }
            }

            // Without an explicit end date the range ends at the moment of initialization. Rows
            // stamped after that are left for the next run.
            if (StringUtil.IsNullOrEmpty(this.options.ReplicateEndDate))
            {
                this.endDate = DateTimeParser.Now();
            }
            else
            {
                try
                {
                    this.endDate = DateTimeParser.Parse(this.options.ReplicateEndDate);
                }
                catch (Exception ex)
                {
                    string message = ErrorFactory5.Format("Failed to parse ReplicateEndDate.", new object[0]);
                    string detail = ErrorFactory5.Format("Error parsing date value [{0}].", new object[] { this.options.ReplicateEndDate });
                    throw new Exception(message + detail, ex);
                }
            }

            // When the statement's insert form disallows deletes, both delete switches are forced
            // on. CreateDeletedBatch then returns null for every table.
            if (this.Query.AsInsert().DisallowsDelete())
            {
                this.options.SkipDeleted = true;
                this.options.DeletionBehavior = "SkipDelete";
            }

            if (!this.options.IgnoreUsingStatusTable)
            {
                this.statusTable = StatusTable.Open(this.Database, this.options);
                StatusStore store = this.GetStatusStore();
                // A status store in the old format stops execution. An UpgradeOnly run, which goes
                // through UpgradeStatus, has to convert it first.
                if (store.IsOldVersion())
                {
                    throw ErrorFactory5.CreateError("ReplicationStatement",
                        "The status table is the old version. Please run the upgrade statement first.", new object[0]);
                }
            }
        }

        protected internal override void TrackStatement()
        {
            base.TrackStatement();
            // The logger is assigned in InitializeParameters, so nothing is logged if tracking
            // happens before initialization.
            if (this.logger != null)
            {
                IStringBuilderChain entry = LogEntry.ExecOriginLog.WithPrefix(this.Database.GetLogPrefix());
                string message = LocalizedMessages2.Format("Executing query: [{0}]", new object[] { this.Query.GetText() });
                this.logger.Log(2, entry, message, new object[0]);
            }
        }

        protected internal override ResultSet BuildResult()
        {
            // In upgrade mode each replicator's status query is upgraded in turn. The returned
            // update count is the sum of the per-table upgrade counts.
            if (this.options.UpgradeOnly)
            {
                int upgraded = 0;
                foreach (TableReplicator table in this.replicators)
                {
                    ResultSet result = this.UpgradeStatus(table.query);
                    upgraded += result.GetUpdateCount();
                }

                return new QueryBuilder(this.Database, null).WithUpdateCount(upgraded).Build();
            }

            // The job id is registered as active so that each Replicate loop can check
            // ProgressTracker2.IsActive. Deactivating the job elsewhere stops the next batch with
            // "Operation interrupted.".
            string jobId = null;
            this.totalUpserted = 0;
            this.totalDeleted = 0;
            try
            {
                // If Start throws, jobId stays null and End in the finally block receives null.
                jobId = ProgressTracker2.Start(this, DateTimeParser.Now());
                ProgressTracker2.SetActive(jobId, true);
                foreach (TableReplicator table in this.replicators)
                {
                    TableLock tableLock = null;
                    try
                    {
                        // The lock is named after the target table's qualified name and is held
                        // for the whole Replicate call. The inner finally releases it on success,
                        // skip or failure.
                        tableLock = this.AcquireLock(table.GetTargetTable());
                        table.Replicate(jobId, base.GetParameters());
                    }
                    catch (TableLockedException)
                    {
                        if (this.logger != null)
                        {
                            IStringBuilderChain entry = LogEntry.SqlCacheLog.WithPrefix(this.Database.GetLogPrefix()).WithMessage("Warning");
                            string message = LocalizedMessages2.Format("The [{0}] cache table is locked.", new object[] { table.GetTargetTable().GetName() });
                            this.logger.Log(4, entry, message, new object[0]);
                        }
                        continue;
                    }
                    catch (Exception ex)
                    {
                        if (this.logger != null)
                        {
                            IStringBuilderChain entry = LogEntry.SqlCacheLog.WithPrefix(this.Database.GetLogPrefix());
                            string message = LocalizedMessages2.Format("Cache failed: {0}", new object[] { StringUtil.GetMessage(ex) });
                            this.logger.Log(1, entry, message, new object[0]);
                        }
                        if (this.options.ContinueOnError && this.replicators.Length > 1)
                        {
                            continue;
                        }
                        throw;
                    }
                    finally
                    {
                        this.ReleaseLock(tableLock);
                    }
                    // Reached only after Replicate returns normally, because both catch blocks
                    // either continue or rethrow.
                    this.totalUpserted += table.GetRowsUpserted();
                    this.totalDeleted += table.GetRowsDeleted();
                }

                // The update count reported to the caller is the upserted total only; deleted rows
                // appear only in the log line written by WrapResult.
                return new QueryBuilder(this.Database, null).WithUpdateCount(this.totalUpserted).Build();
            }
            catch (Exception ex)
            {
                if (this.logger != null)
                {
                    IStringBuilderChain entry = LogEntry.SqlTranscriptLog.WithPrefix(this.Database.GetLogPrefix());
                    this.logger.Log(0, entry, "Replication Failed. Error: {0}", new object[] { ExceptionFormatter.Format(ex) });
                }

                throw;
            }
            finally
            {
                // End runs whether the loop finished, was interrupted or threw, and it receives
                // null if Start itself failed.
                ProgressTracker2.End(jobId);
            }
        }

        protected internal override ResultSet WrapResult(ResultSet result)
        {
            if (this.logger != null)
            {
                // The elapsed time is Clock.GetMilliseconds() minus StartTime inherited from
                // DataStatement. For example, a start at 5000 and a finish at 7350 logs 2350 ms.
                string message = LocalizedMessages2.Format(
                    "Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).",
                    new object[] { this.Query.GetText(), this.totalDeleted, this.totalUpserted, Clock.GetMilliseconds() - this.StartTime });
                this.logger.Log(1, LogEntry.SqlTranscriptLog.WithPrefix(this.Database.GetLogPrefix()), message, new object[0]);
            }
            return result;
        }

        public override void Release()
        {
            // Only a connection that supports transactions is closed and cleared here. A
            // non-transactional one opened by GetParameters stays assigned.
            if (this.database != null && this.database.CreateCapabilities().SupportsTransactions)
            {
                this.database.Close();
                this.database = null;
            }
            base.Release();
        }

        /// <summary>
        /// Hides the base GetParameters and returns the shared connection. The first call tries
        /// OpenDatabase(true). If that connection lacks transaction support, it is closed and
        /// OpenDatabase(false) is used instead.
        /// </summary>
        public new ITransactionalDatabase GetParameters()
        {
            if (this.database == null)
            {
                ITransactionalDatabase candidate = this.Database.OpenDatabase(true);
                if (candidate.CreateCapabilities().SupportsTransactions)
                {
                    this.database = candidate;
                    // Initialize is called only on the transactional connection. The fallback from
                    // OpenDatabase(false) is used as returned.
                    this.database.Initialize();
                }
                else
                {
                    candidate.Close();
                    this.database = this.Database.OpenDatabase(false);
                }
            }
            return this.database;
        }

        protected internal ResultSet RunCommand(CacheStatement statement, TypedValueList parameters)
        {
            return statement.Execute(parameters);
        }

        /// <summary>
        /// Writes one status row for a table. On success the last-modified mark is chosen in this
        /// order: the window end, then the batch's last record time, then batchStart when the table
        /// has a time column and the batch affected rows. Otherwise it stays null.
        /// </summary>
        private void WriteStatus(ReplicateQuery query, int totalRows, int affectedRows, DateTimeParser batchStart,
            DateTimeParser windowEnd, DateTimeParser lastRecordTime, string error, SqlNode timeColumn)
        {
            DateTimeParser lastModified = null;
            string status;
            string message;
            if (StringUtil.IsNullOrEmpty(error))
            {
                if (windowEnd != null)
                {
                    lastModified = windowEnd;
                }
                if (lastModified == null && lastRecordTime != null)
                {
                    lastModified = lastRecordTime;
                }
                // For example, an unwindowed batch with no LAST_RECORD_MAX_TIME that affected 5
                // rows on a table with a time column stores batchStart. The same batch with 0
                // affected rows stores null.
                if (lastModified == null && !ReferenceEquals(timeColumn, NoTimeColumn) && affectedRows > 0)
                {
                    lastModified = batchStart;
                }
                // Status "S" carries the cumulative row count in its message, while "E" carries
                // the error text. On error the last-modified mark stays null.
                status = "S";
                message = "Records affected: " + totalRows;
            }
            else
            {
                status = "E";
                message = error;
            }
            this.statusTable.WriteStatus(query, lastModified, batchStart, status, message, totalRows, "");
        }

        /// <summary>
        /// Chooses the tables from one of four forms: ALL, an explicit table list, a source query,
        /// or the single target table. It then resets every replicator and applies table and column
        /// exclusions.
        /// </summary>
        private TableReplicator[] CreateReplicators(ReplicateQuery query)
        {
            RecordList2<TableReplicator> tables = new RecordList2<TableReplicator>();

            string prefix = this.options.TableNamePrefix;
            if (query.IsAll())
            {
                // These connection options decide which name parts are kept. When catalog or
                // schema is dropped, the generated names carry only the parts that remain.
                bool includeCatalog = this.Database.GetBoolOption(ConnectionOption.IncludeCatalog);
                bool includeSchema = this.Database.GetBoolOption(ConnectionOption.IncludeSchema);

                // Tables are listed first and views second into the same list. A non-empty
                // TableNamePrefix turns each entry into a prefixed QueryTable rather than a
                // SimpleTable.
                TableCatalog catalogTables = this.Database.ListTables(null, null, null);
                using (ItemEnumerator<ColumnKey> e = catalogTables.GetItems().CreateEnumerator())
                {
                    while (e.MoveNext())
                    {
                        ColumnKey entry = e.Current;
                        QualifiedName name = QualifiedName.BeginWithParts(includeCatalog ? entry.GetCatalog() : null,
                            includeSchema ? entry.GetSchema() : null, entry.GetTable()).Build();
                        if (!StringUtil.IsNullOrEmpty(prefix))
                        {
                            tables.Add(this.CreatePrefixedTable(name, prefix));
                        }
                        else
                        {
                            tables.Add(new SimpleTable(this, name));
                        }
                    }
                }

                TableCatalog catalogViews = this.Database.ListViews(null, null, null);
                using (ItemEnumerator<ColumnKey> e = catalogViews.GetItems().CreateEnumerator())
                {
                    while (e.MoveNext())
                    {
                        ColumnKey entry = e.Current;
                        QualifiedName name = QualifiedName.BeginWithParts(includeCatalog ? entry.GetCatalog() : null,
                            includeSchema ? entry.GetSchema() : null, entry.GetTable()).Build();
                        if (!StringUtil.IsNullOrEmpty(prefix))
                        {
                            tables.Add(this.CreatePrefixedTable(name, prefix));
                        }
                        else
                        {
                            tables.Add(new SimpleTable(this, name));
                        }
                    }
                }

                // The ExcludeTables connection option is applied only in the ALL branch. Each
                // entry is parsed as a possibly qualified table name and passed to ExcludeTable.
                string[] excluded = OperationRegistry.FormatOptions.GetList(ConnectionOption.ExcludeTables);
                if (excluded != null && excluded.Length > 0)
                {
                    foreach (string entry in excluded)
                    {
                        QualifiedName parsed = NameRules.ParseTableName(new TokenStream(entry));
                        this.ExcludeTable(tables, QualifiedName.BeginWithParts(parsed.GetCatalog(), parsed.GetSchema(), parsed.GetName()).Build());
                    }
                }
            }
            else if (query.GetTables().GetCount() > 0)
            {
                using (ItemListEnumerator<QualifiedName> e = query.GetTables().GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        QualifiedName name = e.Current;
                        if (!StringUtil.IsNullOrEmpty(prefix))
                        {
                            tables.Add(this.CreatePrefixedTable(name, prefix));
                        }
                        else
                        {
                            tables.Add(new SimpleTable(this, name));
                        }
                    }
                }
            }
            else if (query.GetSource() != null)
            {
                // A statement with a source query replicates exactly one QueryTable, named after
                // the statement's result name.
                tables.Add(new QueryTable(this, ((ColumnSchemaRow)query).GetResultName(), query.GetSource()));
            }
            else
            {
                tables.Add(new SimpleTable(this, query.GetTable()));
            }

            // Reset must run before the exclusions and column removals below. SimpleTable.Reset
            // rebuilds the column list that RemoveColumn edits, and it loads metadata even for
            // tables that are excluded afterwards.
            using (ItemEnumerator<TableReplicator> e = tables.CreateEnumerator())
            {
                while (e.MoveNext())
                {
                    e.Current.Reset();
                }
            }

            // Exclusions written in the statement apply to every branch, after the
            // connection-level exclusions of the ALL branch.
            if (query.GetExcludedTables().GetCount() > 0)
            {
                using (ItemListEnumerator<QualifiedName> e = query.GetExcludedTables().GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        this.ExcludeTable(tables, e.Current);
                    }
                }
            }

            // When the statement names columns, SimpleTable.Reset lists every non-pseudo column
            // explicitly instead of using a wildcard. Each named column is then removed from the
            // select list of its table's replicator.
            if (query.GetColumnExpressions().GetCount() > 0)
            {
                using (ItemListEnumerator<SqlNode> e = query.GetColumnExpressions().GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        SqlNode column = e.Current;
                        QualifiedName table = column.GetTable();
                        // Each column must carry a table name, because that name is how its
                        // replicator is found. A bare column name throws.
                        if (table == null || StringUtil.IsNullOrEmpty(table.GetName()))
                        {
                            throw ErrorFactory5.CreateError("ReplicateStatement",
                                "The column '{0}' in the include expression must contain a table name, such as Table1.Column1",
                                new object[] { column.GetName() });
                        }
                        // A column whose table matches no replicator is skipped without a message.
                        // QueryTable's RemoveColumn does nothing, so this only changes SimpleTable
                        // replicators.
                        TableReplicator replicator = FindReplicator(tables, table);
                        if (replicator != null)
                        {
                            replicator.RemoveColumn(column.GetName());
                        }
                    }
                }
            }
            return tables.ToArray();
        }

        private ColumnInfoCollection LoadColumns(QualifiedName table)
        {
            return this.Database.DescribeColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
        }

        /// <summary>
        /// Maps the lower-cased display name of each table referenced by the source to that table's
        /// column metadata. QueryTable.GetColumnInfo reads this map.
        /// </summary>
        private ConnectionProperties<string, ColumnInfoCollection> GetTableColumns(ColumnSchemaRow source)
        {
            ConnectionProperties<string, ColumnInfoCollection> result = new ConnectionProperties<string, ColumnInfoCollection>();
            using (ItemListEnumerator<QualifiedName> e = SqlTypeMapper.CollectAllColumns(source).GetEnumerator())
            {
                while (e.MoveNext())
                {
                    QualifiedName table = e.Current;
                    result.Set(table.GetDisplayName().ToLower(), this.Database.DescribeColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), true));
                }
            }
            return result;
        }

        /// <summary>
        /// Looks for a table first and a view second, and returns the first match. When neither
        /// list has an entry it throws, so callers never receive null from it.
        /// </summary>
        private ColumnKey FindTable(QualifiedName name)
        {
            TableCatalog tables = this.Database.ListTables(name.GetCatalog(), name.GetSchema(), name.GetName());
            if (tables != null && tables.GetCount() > 0)
            {
                return tables.GetItem(0);
            }

            TableCatalog views = this.Database.ListViews(name.GetCatalog(), name.GetSchema(), name.GetName());
            if (views != null && views.GetCount() > 0)
            {
                return views.GetItem(0);
            }
            throw ErrorFactory5.CreateError("ListTables", "A table could not be found that matches {0}.", new object[] { name.GetQualifiedName() });
        }

        /// <summary>
        /// Removes only the first replicator that FindReplicator matches and logs the exclusion at
        /// level 4. A name with no match only logs a warning.
        /// </summary>
        private void ExcludeTable(RecordList2<TableReplicator> tables, QualifiedName name)
        {
            TableReplicator table = FindReplicator(tables, name);
            if (table != null)
            {
                tables.Remove(table);
                if (this.logger != null)
                {
                    IStringBuilderChain entry = LogEntry.SqlTranscriptLog.WithPrefix(this.Database.GetLogPrefix());
                    this.logger.Log(4, entry, "Exclude the table '{0}'", new object[] { name.BuildQualifiedName('[', ']') });
                }
                return;
            }

            if (this.logger != null)
            {
                IStringBuilderChain entry = LogEntry.SqlTranscriptLog.WithPrefix(this.Database.GetLogPrefix()).WithMessage("Warning");
                this.logger.Log(2, entry, "Unable to exclude the table '{0}'. No such table included in the current Replication.",
                    new object[] { name.BuildQualifiedName('[', ']') });
            }
        }

        /// <summary>
        /// Wraps the source table in `SELECT *` and replicates it through a QueryTable whose target
        /// is the prefix plus the bare table name. For example, prefix "c_" and table dbo.Orders
        /// give the target c_Orders.
        /// </summary>
        private TableReplicator CreatePrefixedTable(QualifiedName name, string prefix)
        {
            SelectStatement select = new DerivedTable(new NameResolver());
            ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
            columns.Add(new WildcardSource());
            select.SetTable(name);
            select.SetColumns(columns);
            TableReplicator table = new QueryTable(this, name.GetName(), select);
            ReplicateQuery query = new ReplicateQuery((SqlDialect)null);
            string targetName = prefix + name.GetName();
            QualifiedName target = QualifiedName.Begin(targetName).Build();
            query.SetTable(target);
            query.SetSource(select);
            // The replacement query supplies the target name that QueryTable.Reset later reads
            // through query.GetTable, so it must be set before CreateReplicators calls Reset.
            table.query = query;
            return table;
        }

        /// <summary>
        /// Finds where a table's first window starts when no status or configured date exists. It
        /// tries the MinTimeQuery template, then the MinTimeFunction query, then DefaultStartDate,
        /// and returns null if all three give nothing.
        /// </summary>
        private DateTimeParser GetStartTime(TableReplicator table)
        {
            SqlNode timeColumn = table.GetTimeColumn();
            if (ReferenceEquals(timeColumn, NoTimeColumn))
            {
                return null;
            }

            DateTimeParser value = this.QueryMinTimeWithTemplate(table, timeColumn);
            if (value == null)
            {
                value = this.QueryMinTime(table, timeColumn);
            }
            if (value == null)
            {
                value = this.GetDefaultStartTime();
            }
            return value;
        }

        /// <summary>
        /// Returns null when DefaultStartDate is unset. A value that fails to parse is logged at
        /// level 2 and also yields null rather than an error.
        /// </summary>
        private DateTimeParser GetDefaultStartTime()
        {
            string configured = OperationRegistry.FormatOptions.GetString(ConnectionOption.DefaultStartDate, (string)null);
            if (StringUtil.IsNullOrEmpty(configured))
            {
                return null;
            }

            DateTimeParser value = null;
            try
            {
                value = DateTimeParser.Parse(configured);
            }
            catch (Exception ex)
            {
                if (this.logger != null)
                {
                    this.logger.Log(2, LogEntry.SqlTranscriptLog.WithPrefix(this.Database.GetLogPrefix()), StringUtil.GetMessage(ex), new object[0]);
                }
            }
            return value;
        }

        /// <summary>
        /// Builds `SELECT function(timeColumn)` over the source's table using the configured
        /// MinTimeFunction name. It returns null when that option is unset.
        /// </summary>
        private DateTimeParser QueryMinTime(TableReplicator table, SqlNode timeColumn)
        {
            string function = OperationRegistry.FormatOptions.GetString(ConnectionOption.MinTimeFunction, (string)null);
            if (StringUtil.IsNullOrEmpty(function))
            {
                return null;
            }

            DefaultCacheStatement statement = null;
            ResultSet result = null;
            DateTimeParser value = null;
            try
            {
                ItemList2<Expression> arguments = new ItemList2<Expression>();
                arguments.Add(new ColumnExpression(timeColumn.GetName()));
                ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
                columns.Add(new FunctionCall(function, "Min", arguments));
                DerivedTable select = new DerivedTable((SqlDialect)null);
                select.SetTable(table.GetSource().GetTable());
                select.SetColumns(columns);
                IdentifierFormatter formatter = IdentifierFormatter.Create();
                formatter.Append(select);
                statement = new DefaultCacheStatement();
                statement.Attach(this.Database);
                statement.SetQuery(ParsedStatement.ParseSingle(formatter.ToSql()));
                statement.SetOptions(1);
                statement.RefreshSchema();
                result = this.ExecuteCacheQuery(statement);
                // Only the first column of the first row is read. A DateTime is wrapped and a
                // DateTimeParser is used as is; any other value, such as a string or null, leaves
                // the result null.
                if (result.Read())
                {
                    object raw = result.GetValue(0, 6);
                    if (raw is DateTime)
                    {
                        value = new DateTimeParser((DateTime)raw);
                    }
                    else if (raw is DateTimeParser)
                    {
                        value = (DateTimeParser)raw;
                    }
                }
            }
            catch (Exception ex)
            {
                if (this.logger != null)
                {
                    this.logger.Log(2, LogEntry.SqlTranscriptLog.WithPrefix(this.Database.GetLogPrefix()), StringUtil.GetMessage(ex), new object[0]);
                }
            }
            finally
            {
                // Cleanup errors are swallowed so that closing the result or releasing the
                // statement cannot replace the value already read.
                if (result != null)
                {
                    try
                    {
                        result.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (statement != null)
                {
                    try
                    {
                        statement.Release();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Runs the MinTimeQuery template after replacing its "table" value with the formatted
        /// source table and its "time_check_column" value with the formatted time column. It
        /// returns null when the template is unset or the query fails.
        /// </summary>
        private DateTimeParser QueryMinTimeWithTemplate(TableReplicator table, SqlNode timeColumn)
        {
            string template = OperationRegistry.FormatOptions.GetString(ConnectionOption.MinTimeQuery, (string)null);
            if (StringUtil.IsNullOrEmpty(template))
            {
                return null;
            }

            DefaultCacheStatement statement = null;
            ResultSet result = null;
            DateTimeParser value = null;
            try
            {
                IdentifierFormatter formatter = IdentifierFormatter.Create();
                ItemList2<SqlNode> timeColumns = new ItemList2<SqlNode>();
                timeColumns.Add(timeColumn);
                CookieJar values = new CookieJar();
                values.Set("table", formatter.FormatTable(table.GetSourceTable()));
                values.Set("time_check_column", formatter.FormatColumns(timeColumns));
                template = StringUtil.ReplaceTemplate(template, values);
                ParsedStatement parsed = ParsedStatement.ParseSingle(template);
                statement = new DefaultCacheStatement();
                statement.Attach(this.Database);
                statement.SetQuery(parsed);
                statement.SetOptions(1);
                statement.RefreshSchema();
                result = this.ExecuteCacheQuery(statement);
                if (result.Read())
                {
                    object raw = result.GetValue(0, 6);
                    if (raw is DateTime)
                    {
                        value = new DateTimeParser((DateTime)raw);
                    }
                    else if (raw is DateTimeParser)
                    {
                        value = (DateTimeParser)raw;
                    }
                }
            }
            catch (Exception ex)
            {
                if (this.logger != null)
                {
                    this.logger.Log(2, LogEntry.SqlTranscriptLog.WithPrefix(this.Database.GetLogPrefix()), StringUtil.GetMessage(ex), new object[0]);
                }
            }
            finally
            {
                if (result != null)
                {
                    try
                    {
                        result.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (statement != null)
                {
                    try
                    {
                        statement.Release();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Returns false, meaning skip the table, only when the tolerance is nonzero, the target is
        /// neither dropped nor truncated, a last-modified time exists and the elapsed value is
        /// below the tolerance.
        /// </summary>
        private bool ShouldReplicate(DateTimeParser lastModified)
        {
            if (this.cacheTolerance == 0)
            {
                return true;
            }
            if (this.options.DropExisting || this.options.TruncateTableData)
            {
                return true;
            }
            if (lastModified == null)
            {
                return true;
            }
            try
            {
                // If computing the difference throws, the exception is ignored and the method
                // falls through to true, so the table is replicated.
                long elapsed = DateTimeParser.Now().Difference(lastModified, 3);
                if (elapsed < this.cacheTolerance)
                {
                    return false;
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Returns the statement-level start date only for tables that have a time column. A table
        /// without one gets null and therefore no time filter.
        /// </summary>
        private DateTimeParser GetConfiguredStartDate(TableReplicator table)
        {
            SqlNode timeColumn = table.GetTimeColumn();
            if (ReferenceEquals(timeColumn, NoTimeColumn))
            {
                return null;
            }
            return this.startDate;
        }

        /// <summary>
        /// Adds the interval to start and caps the result at endDate. For example, start 10:00 with
        /// interval 60 gives 11:00, but an endDate of 10:30 gives 10:30. A zero or negative
        /// interval, or a null start, yields null, which means no upper bound.
        /// </summary>
        private DateTimeParser GetWindowEnd(DateTimeParser start, int intervalMinutes)
        {
            if (intervalMinutes > 0 && start != null)
            {
                DateTimeParser end = new DateTimeParser(start.GetDateTime());
                end.AddMinutes(intervalMinutes);
                if (this.endDate != null)
                {
                    return end.CompareTo(this.endDate) >= 0 ? this.endDate : end;
                }
                // This branch is reached only when endDate is null. It returns the computed end
                // only if that end is still in the past; otherwise the window is left open.
                if (end.CompareTo(DateTimeParser.Now()) < 0)
                {
                    return end;
                }
            }
            return null;
        }

        /// <summary>
        /// Created once per command from the status table's connection. Callers must make sure
        /// statusTable was opened first.
        /// </summary>
        private StatusStore GetStatusStore()
        {
            if (this.statusStore == null)
            {
                this.statusStore = new StatusStore(this.Database, this.statusTable.GetConnection(), this.options);
            }
            return this.statusStore;
        }

        private ResultSet UpgradeStatus(ReplicateQuery query)
        {
            StatusStore store = this.GetStatusStore();
            return new QueryBuilder(this.Database, null)
                .WithUpdateCount(store.Upgrade(query, this.statusTable.GetProvider(), this.statusTable.GetStatusTableName()))
                .Build();
        }

        /// <summary>
        /// Runs a single probe query with empty parameters and a fetch size of 1 when the statement
        /// supports it. It logs the text and elapsed milliseconds, and logs then rethrows any
        /// error.
        /// </summary>
        private ResultSet ExecuteCacheQuery(DataStatement statement)
        {
            try
            {
                if (this.logger != null)
                {
                    IStringBuilderChain entry = LogEntry.SqlCacheLog.WithPrefix(this.Database.GetLogPrefix());
                    string message = LocalizedMessages2.Format("Executing cache query: [{0}]", new object[] { statement.GetQuery().GetText() });
                    this.logger.Log(1, entry, message, new object[0]);
                }

                long started = Clock.GetMilliseconds();
                if (statement is CachedStatementBase)
                {
                    ((CachedStatementBase)statement).SetFetchSize(1);
                }
                ResultSet result = statement.Execute(new TypedValueList());
                if (this.logger != null)
                {
                    IStringBuilderChain entry = LogEntry.SqlTranscriptLog.WithPrefix(this.Database.GetLogPrefix());
                    string message = LocalizedMessages2.Format("Success: ({0} ms)", new object[] { Clock.GetMilliseconds() - started });
                    this.logger.Log(1, entry, message, new object[0]);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (this.logger != null)
                {
                    IStringBuilderChain entry = LogEntry.SqlTranscriptLog.WithPrefix(this.Database.GetLogPrefix());
                    string message = LocalizedMessages2.Format("Error: {0}", new object[] { StringUtil.GetMessage(ex) });
                    this.logger.Log(1, entry, message, new object[0]);
                }

                throw;
            }
        }

        /// <summary>
        /// Executes one batch and copies the summary row's last record time, affected rows and
        /// error message onto the batch. WriteStatus reads them from there, and the result set is
        /// closed even if reading fails.
        /// </summary>
        private int ExecuteBatch(CacheStatement statement, ReplicateCommand.SyncBatch batch)
        {
            ResultSet result = null;
            try
            {
                result = this.RunCommand(statement, batch.BuildParameters());
                ReplicateCommand.SyncResult summary = new ReplicateCommand.SyncResult(result);
                summary.ReadResult();
                batch.lastRecordTime = summary.LastRecordTime;
                batch.affectedRows = summary.AffectedRows;
                batch.errorMessage = summary.ErrorMessage;
            }
            catch (Exception ex)
            {
                if (this.logger != null)
                {
                    this.logger.Log(1, LogEntry.SqlCacheLog.WithPrefix(this.Database.GetLogPrefix()), StringUtil.GetMessage(ex), new object[0]);
                }

                throw;
            }
            finally
            {
                if (result != null)
                {
                    try
                    {
                        result.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return batch.affectedRows;
        }

        /// <summary>
        /// Waits for a named lock on the target table. The wait time comes from the
        /// ReplicateWaitTime property and falls back to 1200000 when the property does not parse as
        /// an integer.
        /// </summary>
        private TableLock AcquireLock(QualifiedName table)
        {
            string name = table.GetQualifiedName();
            TableLock tableLock = TableLock.Create(name, 0);
            int waitTime = StringUtil.ParseInt(this.Database.GetProperty("ReplicateWaitTime"), 1200000);
            tableLock.WaitFor(waitTime);
            return tableLock;
        }

        private void ReleaseLock(TableLock tableLock)
        {
            if (tableLock != null)
            {
                tableLock.Release();
            }
        }

        /// <summary>
        /// Binds the new statement to the shared connection only if GetParameters has already
        /// opened one.
        /// </summary>
        private CacheStatement CreateCacheStatement()
        {
            CacheStatement statement = new CacheStatement(false);
            if (this.database != null)
            {
                statement.SetDataAccess(this.database);
            }
            return statement;
        }

        /// <summary>
        /// Runs `SELECT [NAME], [VALUE] FROM [SYS_SQLINFO]` once when the driver supports it, and
        /// skips rows with a null value. Any failure is swallowed, leaving an empty or partial map
        /// that stays cached.
        /// </summary>
        private ConnectionProperties<string, string> GetSqlInfo(ITransactionalDatabase db)
        {
            if (this.sqlInfo == null)
            {
                this.sqlInfo = new ConnectionProperties<string, string>();
                if (db.CreateCapabilities().SupportsSqlInfo)
                {
                    ParsedStatement statement = ParsedStatement.ParseSingle(
                        "SELECT [NAME], [VALUE] FROM [SYS_SQLINFO]");
                    EvdeFenStatement handle = null;
                    ResultSet result = null;
                    try
                    {
                        handle = db.CreateTableHandle(new NamedItem(statement, 1));
                        result = db.CreateTable(handle, null, 0);
                        while (result.Read())
                        {
                            string name = (string)result.GetValue(0, 16);
                            string value = (string)result.GetValue(1, 16);
                            if (value != null)
                            {
                                this.sqlInfo.Set(name, value);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        if (result != null)
                        {
                            try
                            {
                                result.Close();
                            }
                            catch (Exception)
                            {
                            }
                        }

                        if (handle != null)
                        {
                            try
                            {
                                handle.Close();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }

            return this.sqlInfo;
        }

        /// <summary>
        /// Turns server-supplied SQL info into default options. PREFERRED_CACHE_OPTIONS is parsed
        /// as an option string, and a SQL_CAP list without "DELETE" forces deletes to be skipped.
        /// For example, "SELECT,INSERT" sets SkipDeleted.
        /// </summary>
        private static ReplicationOptions GetPreferredOptions(ConnectionProperties<string, string> info)
        {
            ReplicationOptions result;
            if (info.ContainsKey("PREFERRED_CACHE_OPTIONS"))
            {
                ConnectionProperties<string, string> properties = new ConnectionProperties<string, string>();
                string preferred = info.Get("PREFERRED_CACHE_OPTIONS");
                if (!StringUtil.IsNullOrEmpty(preferred))
                {
                    ReplicationOptions.ParseOptionString(preferred, properties);
                }

                // The preferred options are built with an empty section name, so only the parsed
                // properties feed them.
                result = ReplicationOptions.CreateFromSection("", properties, null);
            }
            else
            {
                result = new ReplicationOptions();
            }

            if (info.ContainsKey("SQL_CAP"))
            {
                string capabilities = info.Get("SQL_CAP");
                if (!StringUtil.IsNullOrEmpty(capabilities))
                {
                    string[] parts = StringUtil.Split(capabilities, ',');
                    if (StringUtil.IndexOf(parts, "DELETE") == -1)
                    {
                        result.SkipDeleted = true;
                        result.DeletionBehavior = "SkipDelete";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Catalog and schema are compared only when the searched name has them, while the table
        /// name is always compared, ignoring case. For example, "Orders" matches both dbo.Orders
        /// and sales.Orders, and the first one in list order wins.
        /// </summary>
        private static TableReplicator FindReplicator(RecordList2<TableReplicator> tables, QualifiedName name)
        {
            using (ItemEnumerator<TableReplicator> e = tables.CreateEnumerator())
            {
                while (e.MoveNext())
                {
                    TableReplicator table = e.Current;
                    QualifiedName candidate = table.TableName;
                    bool differs = name.GetCatalog() != null && !StringUtil.EqualsIgnoreCase(name.GetCatalog(), candidate.GetCatalog())
                        || name.GetSchema() != null && !StringUtil.EqualsIgnoreCase(name.GetSchema(), candidate.GetSchema())
                        || !StringUtil.EqualsIgnoreCase(name.GetName(), candidate.GetName());
                    if (!differs)
                    {
                        return table;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the statement has no options, and CreateFromSection receives that
        /// null. Otherwise option names are lower-cased and each value is rendered as a string,
        /// with "" as the fallback.
        /// </summary>
        private static ConnectionProperties<string, string> GetStatementOptions(ItemList2<StatementOption> statementOptions)
        {
            if (statementOptions == null || statementOptions.GetCount() <= 0)
            {
                return null;
            }

            ConnectionProperties<string, string> result = new ConnectionProperties<string, string>();
            using (ItemListEnumerator<StatementOption> e = statementOptions.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    StatementOption option = e.Current;
                    result.Set(option.GetName().ToLower(), option.GetExpression().GetValue().AsString(""));
                }
            }
            return result;
        }

        /// <summary>
        /// Holds one ready-to-run statement with its window bounds. ExecuteBatch writes the
        /// execution outcome back into the mutable fields.
        /// </summary>
        internal sealed class SyncBatch
        {
            public readonly ParsedStatement Statement;
            public readonly DateTimeParser startDate;
            public readonly DateTimeParser endDate;
            public DateTimeParser lastRecordTime;
            public int affectedRows;
            public string errorMessage;
            public TypedValueList parameters;

            public SyncBatch(ParsedStatement statement, DateTimeParser startDate, DateTimeParser endDate, TypedValueList parameters)
            {
                this.Statement = statement;
                this.startDate = startDate;
                this.endDate = endDate;
                this.lastRecordTime = null;
                this.affectedRows = 0;
                this.errorMessage = null;
                this.parameters = parameters;
            }

            public TypedValueList BuildParameters()
            {
                TypedValueList result = new TypedValueList();
                if (this.parameters != null)
                {
                    using (ItemListEnumerator<TypedValue> e = this.parameters.GetEnumerator())
                    {
                        while (e.MoveNext())
                        {
                            result.Add(e.Current);
                        }
                    }
                }

                if (this.startDate != null)
                {
                    result.Add(new TypedValue("replparam1", 6, this.startDate));
                    if (this.endDate != null)
                    {
                        result.Add(new TypedValue("replparam2", 6, this.endDate));
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Replicates one source into one target. Subclasses decide how the source, target, columns
        /// and time column are found, while Replicate drives the windowed batches and status
        /// updates.
        /// </summary>
        internal abstract class TableReplicator
        {
            /// <summary>
            /// The name FindReplicator compares against. ExcludeTable and column removal locate
            /// replicators through it.
            /// </summary>
            public QualifiedName TableName;
            /// <summary>
            /// Serves as the key for this table's status row in Load and WriteStatus, and supplies
            /// the cache handlers used by PrepareUpsert.
            /// </summary>
            public ReplicateQuery query;
            protected QualifiedName sourceTable;
            protected QualifiedName targetTable;
            protected ItemList2<SqlNode> columns;
            protected ReplicateCommand owner;
            protected Logger logger;
            protected ReplicationOptions options;
            protected int rowsUpserted;
            protected int rowsDeleted;
            /// <summary>
            /// Null means not looked up yet, and NoTimeColumn means none was found. Reset clears it
            /// so the next lookup runs against fresh metadata.
            /// </summary>
            protected SqlNode timeColumn;

            public abstract void RemoveColumn(string name);

            public abstract QualifiedName GetSourceTable();

            public abstract ColumnSchemaRow GetSource();

            public abstract QualifiedName GetTargetTable();

            public abstract SqlNode GetTimeColumn();

            protected abstract ColumnInfoCollection GetColumnInfo(QualifiedName table);

            protected TableReplicator(ReplicateCommand owner, QualifiedName tableName)
            {
                this.owner = owner;
                this.TableName = tableName;
                this.logger = this.owner.Database.GetLogger();
                this.options = this.owner.options;
                // Starts from the statement's own query. SimpleTable and CreatePrefixedTable then
                // replace it with a per-table query.
                this.query = owner.GetQuery().AsDelete();
            }

            public int GetRowsUpserted()
            {
                return this.rowsUpserted;
            }

            public int GetRowsDeleted()
            {
                return this.rowsDeleted;
            }

            /// <summary>
            /// Subclasses call this last in their own Reset, after they have reloaded metadata, so
            /// the cleared time column is rediscovered from the new data.
            /// </summary>
            public virtual void Reset()
            {
                this.rowsUpserted = 0;
                this.rowsDeleted = 0;
                this.timeColumn = null;
            }

            /// <summary>
            /// Replicates one table and returns the number of upserted rows, or 0 when the cache
            /// tolerance skips it. One statement object is reused for every batch, and the status
            /// row is written after each successful window.
            /// </summary>
            public int Replicate(string jobId, TypedValueList parameters)
            {
                DateTimeParser batchStart = DateTimeParser.Now();
                this.rowsUpserted = 0;
                this.rowsDeleted = 0;
                DateTimeParser lastModified = null;
                DateTimeParser lastRecordTime = null;
                bool hasStatus = false;
                // Existing status is ignored when the target will be dropped or truncated. The run
                // then starts from no last record time and performs no deleted-rows pass.
                if (this.owner.statusTable != null && !(this.options.DropExisting || this.options.TruncateTableData))
                {
                    this.owner.statusTable.Load(this.query);
                    if (this.owner.statusTable.HasStatus())
                    {
                        hasStatus = true;
                        lastModified = this.owner.statusTable.GetLastModified();
                        lastRecordTime = this.owner.statusTable.GetLastRecordTime();
                    }
                }

                // The skip decision uses the stored last-modified time, which is null when no
                // status was loaded, and null always means replicate.
                if (!this.owner.ShouldReplicate(lastModified))
                {
                    if (this.logger != null)
                    {
                        IStringBuilderChain entry = LogEntry.SqlCacheLog.WithPrefix(this.owner.Database.GetLogPrefix());
                        this.logger.Log(2, entry, "LastModifiedTime, '{0}' is within Cache Tolerance. Skipping Replicate command.",
                            new object[] { lastRecordTime == null ? "" : lastModified.ToString() });
                    }

                    return 0;
                }

                bool repeated = false;
                // The window is computed once up front. Later batches are produced only by
                // advancing it, so the first range decides whether the run is incremental or full.
                ReplicateCommand.TableReplicator.ChangeWindow window = new ReplicateCommand.TableReplicator.ChangeWindow(this, lastRecordTime);
                CacheStatement statement = this.owner.CreateCacheStatement();
                ReplicateCommand.SyncBatch batch = this.CreateSelectBatch(window, parameters);
                ReplicateCommand.SyncBatch deletedBatch = null;
                // Deleted-rows batches are built only when a previous status exists, because a
                // first run has nothing in the target to delete.
                if (hasStatus)
                {
                    deletedBatch = this.CreateDeletedBatch(window);
                }

                try
                {
                    while (batch != null)
                    {
                        // Checked at the start of every window, so an interrupted job stops
                        // between batches and the catch block records an error status.
                        if (jobId != null && !ProgressTracker2.IsActive(jobId))
                        {
                            throw new Exception("Operation interrupted.");
                        }

                        // Deletes for a window run before its upserts on the same statement
                        // object. With ReplicateIgnoreDeletedErrors set, a failed delete pass is
                        // dropped and the upsert still runs.
                        if (deletedBatch != null)
                        {
                            try
                            {
                                this.PrepareDelete(statement, jobId, deletedBatch);
                                this.owner.ExecuteBatch(statement, deletedBatch);
                            }
                            catch (Exception)
                            {
                                if (!this.options.ReplicateIgnoreDeletedErrors)
                                {
                                    throw;
                                }
                            }
                        }

                        this.PrepareUpsert(statement, jobId, batch);
                        // From the second window on, the lowest bit is cleared from the write,
                        // read and (unless Indexed) style flags set in PrepareUpsert, and Cached
                        // is forced back to true. The DropExisting write bit and TruncateTableData
                        // read bit set by ApplyOptions thus apply to the first batch only.
                        if (repeated)
                        {
                            if (!statement.Options2.Indexed)
                            {
                                statement.Options2.StyleFlags &= -2;
                            }

                            statement.Options2.WriteFlags &= -2;
                            statement.Options2.ReadFlags &= -2;
                            statement.Options2.Cached = true;
                        }
                        this.rowsUpserted += this.owner.ExecuteBatch(statement, batch);
                        // An error reported in the summary row, not thrown, is turned into an
                        // exception here so the catch block records it as an "E" status.
                        if (!StringUtil.IsNullOrEmpty(batch.errorMessage))
                        {
                            throw new Exception(batch.errorMessage);
                        }

                        // Status is written after every window. If a later window fails, the
                        // stored mark still reflects the last window that succeeded.
                        if (this.owner.statusTable != null)
                        {
                            this.owner.WriteStatus(this.query, this.rowsUpserted, batch.affectedRows, batchStart, batch.endDate,
                                batch.lastRecordTime, batch.errorMessage, this.timeColumn);
                        }

                        // Stops after a window with no end or one that reached endDate. Otherwise
                        // the next select and delete batches are built for the new range.
                        if (!window.AdvanceWindow())
                        {
                            break;
                        }

                        batch = this.CreateSelectBatch(window, parameters);
                        if (hasStatus)
                        {
                            deletedBatch = this.CreateDeletedBatch(window);
                        }

                        batchStart = DateTimeParser.Now();
                        repeated = true;
                    }
                }
                catch (Exception ex)
                {
                    // On failure the current batch's error is written as an "E" status before
                    // rethrowing. No status is written when the first batch was never built.
                    if (batch != null && this.owner.statusTable != null)
                    {
                        batch.errorMessage = StringUtil.GetMessage(ex);
                        this.owner.WriteStatus(this.query, this.rowsUpserted, batch.affectedRows, batchStart, batch.endDate,
                            batch.lastRecordTime, batch.errorMessage, this.timeColumn);
                    }

                    throw;
                }
                finally
                {
                    // The shared statement is released on every exit, and release errors are
                    // swallowed so they cannot hide the original exception.
                    try
                    {
                        statement.Release();
                    }
                    catch (Exception)
                    {
                    }
                }

                return this.rowsUpserted;
            }

            protected QualifiedName CloneTableName(QualifiedName table)
            {
                return QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), table.GetName()).Build();
            }

            /// <summary>
            /// Places each key column at the position given by its GetTypeCode value, minus one.
            /// For example, ordinals 2 and 1 put the second descriptor's reference first. On any
            /// failure it logs at level 2 and returns null.
            /// </summary>
            protected string[] GetPrimaryKeys(QualifiedName table)
            {
                string[] keys = null;
                try
                {
                    ConnectionDescriptor[] primaryKeys = this.owner.Database.GetPrimaryKeys(table.GetCatalog(), table.GetSchema(), table.GetName());
                    keys = new string[primaryKeys.Length];
                    for (int i = 0; i < primaryKeys.Length; i++)
                    {
                        int ordinal = primaryKeys[i].GetTypeCode();
                        keys[ordinal - 1] = primaryKeys[i].GetReference();
                    }
                }
                catch (Exception ex)
                {
                    if (this.logger != null)
                    {
                        this.logger.Log(2, LogEntry.SqlCacheLog.WithPrefix(this.owner.Database.GetLogPrefix()), "ErrorMessage.ERR_GET_PK" + StringUtil.GetMessage(ex),
                            new object[0]);
                    }
                }

                return keys;
            }

            /// <summary>
            /// Rewrites select-list aliases to the stored identifier case, with upper case winning
            /// over lower case. Plain columns get an alias that defaults to their name, so OrderId
            /// becomes OrderId AS ORDERID. Functions and constants change only if already aliased,
            /// and wildcards never change.
            /// </summary>
            protected SqlNode QualifyColumn(SqlNode column)
            {
                bool upper = this.options.StoreUpperCaseIdentifiers;
                bool lower = this.options.StoreLowerCaseIdentifiers;
                if (!upper && !lower)
                {
                    return column;
                }

                if (column is ColumnExpression && !(column is WildcardSource))
                {
                    string alias = column.GetName();
                    if (column.HasAlias())
                    {
                        alias = column.GetAlias();
                    }

                    alias = this.ApplyCase(alias, upper, lower);
                    column = new ColumnExpression(column.GetTable(), column.GetName(), alias, column.GetDataType(), true);
                }
                else if (column is FunctionCall)
                {
                    FunctionCall function = (FunctionCall)column;
                    if (function.HasAlias())
                    {
                        string alias = this.ApplyCase(column.GetAlias(), upper, lower);
                        if (column is NamedColumn)
                        {
                            column = new NamedColumn(function.GetName(), alias, function.GetArguments(), true, function.IsDistinct(), ((NamedColumn)function).GetOver());
                        }
                        else
                        {
                            column = new FunctionCall(function.GetName(), alias, function.GetArguments(), true, function.IsDistinct());
                        }
                    }
                }
                else if (column is ConstantWrapper)
                {
                    ConstantWrapper constant = (ConstantWrapper)column;
                    if (constant.HasAlias())
                    {
                        string alias = this.ApplyCase(column.GetAlias(), upper, lower);
                        column = new ConstantWrapper(alias, (ValueExpression)constant.GetConstant());
                    }
                }

                return column;
            }

            /// <summary>
            /// Applies the same case rule to catalog, schema and name. Null or empty parts pass
            /// through unchanged because ApplyCase returns them as given.
            /// </summary>
            protected QualifiedName QualifyTable(QualifiedName table)
            {
                bool upper = this.options.StoreUpperCaseIdentifiers;
                bool lower = this.options.StoreLowerCaseIdentifiers;
                if (!upper && !lower)
                {
                    return table;
                }

                string catalog = this.ApplyCase(table.GetCatalog(), upper, lower);
                string schema = this.ApplyCase(table.GetSchema(), upper, lower);
                string name = this.ApplyCase(table.GetName(), upper, lower);
                return QualifiedName.BeginWithParts(catalog, schema, name).Build();
            }

            /// <summary>
            /// Decides whether the table is read in time windows. The answer is false with
            /// IgnorePartialReplicate or with no time column, and true for multi-table queries. A
            /// first run, one with no last record time, of a table listed in FullReplicateTables is
            /// also false; the match is by lower-cased name.
            /// </summary>
            private bool UsesTimeWindow(DateTimeParser lastRecordTime)
            {
                if (this.options.IgnorePartialReplicate)
                {
                    return false;
                }

                SqlNode column = this.GetTimeColumn();
                if (ReferenceEquals(column, ReplicateCommand.NoTimeColumn))
                {
                    return false;
                }

                ColumnSchemaRow source = this.GetSource();
                if (source is DerivedTable && ((DerivedTable)source).GetTables().GetCount() > 1)
                {
                    return true;
                }

                if (lastRecordTime == null)
                {
                    string tableName = source.GetTable().GetName().ToLower();
                    string[] fullTables = OperationRegistry.FormatOptions.GetList(ConnectionOption.FullReplicateTables);
                    if (fullTables != null)
                    {
                        foreach (string entry in fullTables)
                        {
                            if (entry.ToLower().Equals(tableName))
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            }

            /// <summary>
            /// Returns null when the source selects no columns, and Replicate then does no batch at
            /// all. The source is cloned so the window predicates added here do not build up on the
            /// shared select across windows.
            /// </summary>
            private ReplicateCommand.SyncBatch CreateSelectBatch(ReplicateCommand.TableReplicator.ChangeWindow window, TypedValueList parameters)
            {
                if (this.GetSource().GetColumns().GetCount() == 0)
                {
                    return null;
                }

                QueryStatement statement = new QueryStatement((SqlDialect)null);
                statement.SetTable(this.GetTargetTable());
                ColumnSchemaRow source = (ColumnSchemaRow)this.GetSource().Clone2();
                SqlNode column = this.GetTimeColumn();
                if (!ReferenceEquals(column, ReplicateCommand.NoTimeColumn))
                {
                    // The user's WHERE clause may not mention the time column, because the window
                    // predicates added below would conflict with it. CheckWhereClause throws if it
                    // does.
                    this.CheckWhereClause(this.GetSource().GetWhere(), column.GetName());
                    if (window.start != null)
                    {
                        // For example, a window (09:00, 10:00] on column modified adds `modified >
                        // @replparam1 AND modified <= @replparam2`. With no start, no time filter
                        // is added and the whole source is read.
                        source.AddWhere(new ComparePredicate((Expression)column, window.startOperator, new ValueExpression("@replparam1")));
                        if (window.end != null)
                        {
                            source.AddWhere(new ComparePredicate((Expression)column, window.endOperator, new ValueExpression("@replparam2")));
                        }
                    }
                }

                statement.SetSource(source);
                IdentifierFormatter formatter = IdentifierFormatter.Create();
                formatter.Append(statement);
                ParsedStatement parsed = ParsedStatement.ParseSingle(formatter.ToSql());
                return new ReplicateCommand.SyncBatch(parsed, window.start, window.end, parameters);
            }

            /// <summary>
            /// Builds the deleted-rows query for the current window, or null when any guard fails.
            /// The guards are: connection support, a start bound, no skip, drop or truncate, a time
            /// column, a single source table, and table-level support.
            /// </summary>
            private ReplicateCommand.SyncBatch CreateDeletedBatch(ReplicateCommand.TableReplicator.ChangeWindow window)
            {
                if (!OperationRegistry.FormatOptions.GetBool(ConnectionOption.GetDeletedSupported, false))
                {
                    return null;
                }

                if (window.start == null)
                {
                    return null;
                }

                bool skipDeleted = this.options.SkipDeleted || StringUtil.EqualsIgnoreCase(this.options.DeletionBehavior, "SkipDelete");
                if (skipDeleted || this.options.DropExisting || this.options.TruncateTableData)
                {
                    if (skipDeleted && this.logger != null)
                    {
                        this.logger.Log(2, LogEntry.SqlCacheLog.WithPrefix(this.owner.Database.GetLogPrefix()),
                            "The GetDeleted is skipped because the user specifies SKIP_DELETED or the destination provider doesn't support delete operation at all.",
                            new object[0]);
                    }

                    return null;
                }

                SqlNode column = this.GetTimeColumn();
                if (ReferenceEquals(column, ReplicateCommand.NoTimeColumn))
                {
                    return null;
                }

                QualifiedName source = this.GetSourceTable();
                if (source == null)
                {
                    return null;
                }

                ColumnKey tableInfo = this.owner.FindTable(source);
                // A table without a SupportGetDeleted property counts as supporting it, because
                // the parse defaults to true.
                if (tableInfo != null && !StringUtil.ParseBool(tableInfo.ResolveName("SupportGetDeleted"), true))
                {
                    return null;
                }

                // The alias is stripped so the deleted-rows query names the bare
                // catalog.schema.table.
                if (source.HasDistinctAlias())
                {
                    source = QualifiedName.BeginWithParts(source.GetCatalog(), source.GetSchema(), source.GetName()).Build();
                }

                DeletedRowsQuery deleted = new DeletedRowsQuery((SqlDialect)null);
                deleted.SetTable(source);
                deleted.SetWhere(new ComparePredicate((Expression)column, window.startOperator, new ValueExpression("@replparam1")));
                if (window.end != null)
                {
                    deleted.AddWhere(new ComparePredicate((Expression)column, window.endOperator, new ValueExpression("@replparam2")));
                }

                QueryStatement statement = new QueryStatement((SqlDialect)null);
                statement.SetTable(this.GetTargetTable());
                statement.SetSource(deleted);
                return new ReplicateCommand.SyncBatch(ParsedStatement.ParseSingle(IdentifierFormatter.Create().Format(statement)), window.start, window.end, null);
            }

            /// <summary>
            /// Reconfigures the shared statement for an upsert batch with fresh options. Key
            /// columns carry over from the previous options when present; otherwise the source
            /// table's primary keys are read. ShowHeader is on only for batches with an end bound.
            /// </summary>
            private void PrepareUpsert(CacheStatement statement, string jobId, ReplicateCommand.SyncBatch batch)
            {
                if (batch == null)
                {
                    return;
                }

                statement.Attach(this.owner.Database);
                statement.SetQuery(batch.Statement);
                statement.SetCacheHandlers(this.query.GetHandlers());
                statement.SetOptions(1);
                statement.ExecutionMode(this.owner.Database.GetExecutionMode());
                statement.SetDataAccess(this.owner.database);
                QueryOptions queryOptions = new QueryOptions();
                this.ApplyOptions(queryOptions);
                if (this.options.DropExisting || this.options.TruncateTableData)
                {
                    // Dropping or truncating targets turns caching off for the batch that
                    // PrepareUpsert builds. Replicate turns it back on from the second window.
                    queryOptions.Cached = false;
                }

                queryOptions.Prefix = jobId;
                queryOptions.ShowHeader = batch.endDate != null;
                if (statement.Options2 != null && statement.Options2.Columns != null)
                {
                    queryOptions.Columns = statement.Options2.Columns;
                }
                else
                {
                    queryOptions.Columns = this.GetPrimaryKeys(this.GetSourceTable());
                }

                statement.Options2 = queryOptions;
                statement.RefreshSchema();
            }

            /// <summary>
            /// Prepares the deleted-rows batch with the same base options as an upsert, but with
            /// StyleFlags 4, a forced header and no cache handlers or key columns.
            /// </summary>
            private void PrepareDelete(CacheStatement statement, string jobId, ReplicateCommand.SyncBatch batch)
            {
                if (batch == null)
                {
                    return;
                }

                statement.Attach(this.owner.Database);
                statement.SetQuery(batch.Statement);
                statement.SetOptions(1);
                statement.ExecutionMode(this.owner.Database.GetExecutionMode());
                statement.SetDataAccess(this.owner.database);
                QueryOptions queryOptions = new QueryOptions();
                this.ApplyOptions(queryOptions);
                queryOptions.StyleFlags = 4;
                queryOptions.Prefix = jobId;
                queryOptions.ShowHeader = true;
                statement.Options2 = queryOptions;
                statement.RefreshSchema();
            }

            /// <summary>
            /// Walks binary predicates and wrapped predicates recursively and checks both sides of
            /// each comparison. Other expression kinds are not inspected.
            /// </summary>
            private void CheckWhereClause(Expression where, string column)
            {
                if (where == null)
                {
                    return;
                }

                if (where is BinaryPredicate)
                {
                    BinaryPredicate binary = (BinaryPredicate)where;
                    this.CheckWhereClause(binary.GetLeft(), column);
                    this.CheckWhereClause(binary.GetRight(), column);
                }
                else if (where is PredicateWrapper2)
                {
                    PredicateWrapper2 wrapper = (PredicateWrapper2)where;
                    this.CheckWhereClause(wrapper.GetInner(), column);
                }
                else if (where is ComparePredicate)
                {
                    ComparePredicate comparison = (ComparePredicate)where;
                    this.CheckOperand(comparison.GetLeft(), column);
                    this.CheckOperand(comparison.GetRight(), column);
                }
            }

            private void CheckOperand(Expression operand, string column)
            {
                // Matches any operand whose node name equals the time column, ignoring case. A
                // qualified reference such as t.modified is rejected the same way as modified.
                if (operand != null && operand is SqlNode && StringUtil.EqualsIgnoreCase(((SqlNode)operand).GetName(), column))
                {
                    throw ErrorFactory5.CreateError("ReplicationException",
                        "The column [{0}] is not allowed in the WHERE clause of a replication", new object[] { column });
                }
            }

            /// <summary>
            /// Copies the replication options onto the query options. Several fields carry values
            /// under unrelated names: Template holds TempTableSuffix, TableName holds
            /// DeletionBehavior, Suffix holds the time column name, and SchemaName holds the
            /// datetime format.
            /// </summary>
            private void ApplyOptions(QueryOptions queryOptions)
            {
                ReplicationOptions settings = this.options;
                queryOptions.StyleFlags = 3;
                // DropExisting yields 59 whether or not AlterSchema is set, AlterSchema alone
                // yields 58, and neither yields 0.
                if (settings.AlterSchema && settings.DropExisting)
                {
                    queryOptions.WriteFlags = 59;
                }
                else if (settings.AlterSchema && !settings.DropExisting)
                {
                    queryOptions.WriteFlags = 58;
                }
                else if (!settings.AlterSchema && settings.DropExisting)
                {
                    queryOptions.WriteFlags = 59;
                }
                else
                {
                    queryOptions.WriteFlags = 0;
                }

                queryOptions.ReadFlags = 0;
                // Truncation sets read bit 1 only when the table is not also being dropped. The
                // other read bits are independent switches.
                if (settings.TruncateTableData && !settings.DropExisting)
                {
                    queryOptions.ReadFlags |= 1;
                }

                if (settings.AutoTruncateStrings)
                {
                    queryOptions.ReadFlags |= 2;
                }

                if (settings.ReplaceInvalidDatesWithNull)
                {
                    queryOptions.ReadFlags |= 4;
                }

                if (settings.AutoTruncateBinary)
                {
                    queryOptions.ReadFlags |= 8;
                }

                // Encodes the identifier case rule as 1 for upper, 2 for lower and 0 for
                // unchanged. Upper wins when both are set, matching ApplyCase.
                if (settings.StoreUpperCaseIdentifiers)
                {
                    queryOptions.Retries = 1;
                }
                else if (settings.StoreLowerCaseIdentifiers)
                {
                    queryOptions.Retries = 2;
                }
                else
                {
                    queryOptions.Retries = 0;
                }

                if (settings.TreatWarningAsError != null)
                {
                    // Any entry equal to DATA_TRUNCATE, ignoring case, sets the lowest scan bit.
                    // Other entries have no effect here.
                    for (int i = 0; i < settings.TreatWarningAsError.Length; i++)
                    {
                        if (StringUtil.EqualsIgnoreCase(settings.TreatWarningAsError[i], "DATA_TRUNCATE"))
                        {
                            queryOptions.ScanFlags |= 1;
                        }
                    }
                }

                queryOptions.Level = settings.DisableBackup ? 0 : 1;
                queryOptions.BatchSize = settings.BatchSize;
                queryOptions.Verbose = false;
                queryOptions.MaxDepth = settings.ColumnNameMaxSize;
                queryOptions.TimeoutSeconds = settings.CommandTimeout;
                queryOptions.Enabled = true;
                queryOptions.Cached = true;
                queryOptions.Offset = settings.LongTextSize;
                queryOptions.Rank = settings.LongBinarySize;
                queryOptions.Step = settings.BytesPerCharacter;
                queryOptions.Suffix = ReferenceEquals(this.GetTimeColumn(), ReplicateCommand.NoTimeColumn) ? null : this.GetTimeColumn().GetName();
                queryOptions.MaxRows = settings.TransactionSize;
                queryOptions.Prefix = null;
                queryOptions.Compact = !settings.ColumnNameIncludeVowels;
                queryOptions.Template = settings.TempTableSuffix;
                queryOptions.Compressed = settings.MergeAlways;
                queryOptions.SchemaName = settings.CustomizedDatetimeFormat;
                queryOptions.Collation = settings.Culture;
                queryOptions.Unique = settings.StoreGmtDateTime;
                queryOptions.TableName = settings.DeletionBehavior;
                queryOptions.Indexed = settings.UseSourceSchemaInMerge;
            }

            /// <summary>
            /// Leaves null and empty values alone. Otherwise upper case takes precedence over lower
            /// case, so callers passing both flags get upper-case names.
            /// </summary>
            private string ApplyCase(string value, bool upper, bool lower)
            {
                if (StringUtil.IsNullOrEmpty(value))
                {
                    return value;
                }
                if (upper)
                {
                    return value.ToUpper();
                }
                if (lower)
                {
                    return value.ToLower();
                }
                return value;
            }

            /// <summary>
            /// Holds the current time range and its comparison operators. Both bounds stay null for
            /// a full, unfiltered read, and a null end means the range has no upper bound.
            /// </summary>
            private sealed class ChangeWindow
            {
                private ReplicateCommand.TableReplicator table;
                public DateTimeParser start;
                public DateTimeParser end;
                public ComparisonKind startOperator;
                public ComparisonKind endOperator;

                public ChangeWindow(ReplicateCommand.TableReplicator table, DateTimeParser lastRecordTime)
                {
                    this.table = table;
                    this.startOperator = ComparisonKind.GreaterThan;
                    this.endOperator = ComparisonKind.LessThanOrEqual;
                    // A resumed run starts strictly after the stored last record time. A fresh run
                    // starts inclusively (>=) at the configured start date, or else at the
                    // earliest time probed from the source.
                    if (table.UsesTimeWindow(lastRecordTime))
                    {
                        this.start = lastRecordTime;
                        if (this.start == null)
                        {
                            this.startOperator = ComparisonKind.GreaterThanOrEqual;
                            this.start = table.owner.GetConfiguredStartDate(table);
                        }

                        if (this.start == null)
                        {
                            this.start = table.owner.GetStartTime(table);
                        }

                        if (this.start != null)
                        {
                            this.end = table.owner.GetWindowEnd(this.start, table.options.GetIntervalMinutes());
                        }
                    }
                }

                /// <summary>
                /// Moves to the next range and returns false when there is none. For example, a
                /// start of 08:00 with a 60-minute interval and endDate 10:30 gives [08:00,09:00],
                /// then (09:00,10:00], then (10:00,10:30], and then stops.
                /// </summary>
                public bool AdvanceWindow()
                {
                    if (this.end == null)
                    {
                        return false;
                    }

                    if (this.table.owner.endDate != null && this.end.CompareTo(this.table.owner.endDate) >= 0)
                    {
                        return false;
                    }

                    // Later ranges always use a strict lower bound, so a row stamped exactly at
                    // the previous end is not read twice.
                    this.start = this.end;
                    if (this.start != null)
                    {
                        this.startOperator = ComparisonKind.GreaterThan;
                        this.end = this.table.owner.GetWindowEnd(this.start, this.table.options.GetIntervalMinutes());
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Replicates one named table. Its Reset reloads column metadata and rebuilds the select
        /// list, source select and target name.
        /// </summary>
        internal sealed class SimpleTable : ReplicateCommand.TableReplicator
        {
            private ColumnInfoCollection columnInfo;
            private DerivedTable select;

            public SimpleTable(ReplicateCommand owner, QualifiedName table) : base(owner, table)
            {
                // Each table gets its own query carrying the statement's options and handlers, so
                // status rows are kept per table rather than per statement.
                this.query = new ReplicateQuery((SqlDialect)null);
                this.query.SetTable(table);
                this.query.SetOptions(owner.GetQuery().AsDelete().GetOptions());
                this.query.SetHandlers(owner.GetQuery().AsDelete().GetHandlers());
            }

            public override void Reset()
            {
                this.columnInfo = this.owner.LoadColumns(this.TableName);
                this.sourceTable = this.CloneTableName(this.TableName);
                this.columns = new ItemList2<SqlNode>();
                ReplicateQuery statement = (ReplicateQuery)this.owner.GetQuery().GetNode();
                // With no named columns the select uses a wildcard. Otherwise every non-pseudo
                // column is listed by the name from GetPassword, which is the list RemoveColumn
                // later edits.
                if (statement.GetColumnExpressions().Count == 0)
                {
                    this.columns.Add(this.QualifyColumn(new WildcardSource()));
                }
                else
                {
                    ConnectionSettings5[] described = this.columnInfo.ToArray();
                    for (int i = 0; i < described.Length; i++)
                    {
                        ConnectionSettings5 column = described[i];
                        if (!StringUtil.ParseBool(column.ResolveName("IsPseudoColumn"), false))
                        {
                            SqlNode node = this.QualifyColumn(new ColumnExpression(this.CloneTableName(this.TableName), column.GetPassword()));
                            this.columns.Add(node);
                        }
                    }
                }

                this.select = new DerivedTable((SqlDialect)null);
                this.select.SetTable(this.sourceTable);
                this.select.SetColumns(this.columns);
                string name = this.TableName.GetName();
                // The target keeps only the bare table name, with the case rule applied, so
                // catalog and schema of the source do not carry over.
                this.targetTable = this.QualifyTable(QualifiedName.Begin(name).Build());
                base.Reset();
            }

            public override void RemoveColumn(string name)
            {
                SqlNode column = this.FindColumn(name);
                if (column != null)
                {
                    this.columns.Remove(column);
                }
            }

            public override QualifiedName GetSourceTable()
            {
                return this.sourceTable;
            }

            public override ColumnSchemaRow GetSource()
            {
                return this.select;
            }

            public override QualifiedName GetTargetTable()
            {
                return this.targetTable;
            }

            /// <summary>
            /// Picks the first candidate from GetReplicateTimeColumns that exists in the loaded
            /// metadata, or the sentinel if none does. The result is cached until the next Reset.
            /// </summary>
            public override SqlNode GetTimeColumn()
            {
                if (this.timeColumn == null)
                {
                    string[] candidates = ConnectionHelper.GetReplicateTimeColumns(this.owner.Database, this.TableName, this.owner.logger);
                    ColumnInfoCollection info = this.GetColumnInfo(null);
                    foreach (string candidate in candidates)
                    {
                        if (info.HasColumn(candidate))
                        {
                            this.timeColumn = new ColumnExpression(candidate);
                            break;
                        }
                    }

                    if (this.timeColumn == null)
                    {
                        this.timeColumn = ReplicateCommand.NoTimeColumn;
                    }
                }

                return this.timeColumn;
            }

            protected override ColumnInfoCollection GetColumnInfo(QualifiedName table)
            {
                return this.columnInfo;
            }

            private SqlNode FindColumn(string name)
            {
                using (ItemListEnumerator<SqlNode> e = this.columns.GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        SqlNode column = e.Current;
                        if (StringUtil.EqualsIgnoreCase(name, column.GetName()))
                        {
                            return column;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Replicates the result of a select, either from the statement's source query or from a
        /// prefixed SELECT *. Its target name comes from `query`.
        /// </summary>
        internal sealed class QueryTable : ReplicateCommand.TableReplicator
        {
            private ColumnSchemaRow source;
            private ConnectionProperties<string, ColumnInfoCollection> tableColumns;

            public QueryTable(ReplicateCommand owner, string name, ColumnSchemaRow source) : base(owner, QualifiedName.Begin(name).Build())
            {
                this.source = source;
            }

            public override void Reset()
            {
                // Loads metadata for every table the query references, which GetColumnInfo and
                // GetTimeColumn need.
                this.tableColumns = this.owner.GetTableColumns(this.source);
                this.columns = new ItemList2<SqlNode>();
                using (ItemListEnumerator<SqlNode> e = this.source.GetColumns().GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        this.columns.Add(this.QualifyColumn((SqlNode)e.Current.Clone2()));
                    }
                }

                // The target is the query's table after the case rule. For a prefixed table that
                // is the prefixed bare name.
                this.targetTable = this.QualifyTable(this.query.GetTable());
                base.Reset();
            }

            public override void RemoveColumn(string name)
            {
            }

            /// <summary>
            /// Returns null for a query over several tables. CreateDeletedBatch then skips
            /// deleted-row detection for it.
            /// </summary>
            public override QualifiedName GetSourceTable()
            {
                if (this.source is DerivedTable)
                {
                    ItemList2<QualifiedName> tables = ((DerivedTable)this.source).GetTables();
                    if (tables.GetCount() > 1)
                    {
                        return null;
                    }
                }

                return this.source.GetTable();
            }

            public override ColumnSchemaRow GetSource()
            {
                return this.source;
            }

            public override QualifiedName GetTargetTable()
            {
                return this.targetTable;
            }

            /// <summary>
            /// Looks for a time column across each table of the query. Each table stops at its
            /// first candidate present in its metadata, but later tables are still scanned and can
            /// replace the column already chosen.
            /// </summary>
            public override SqlNode GetTimeColumn()
            {
                if (this.timeColumn == null)
                {
                    ColumnSchemaRow select = this.GetSource();
                    ItemList2<QualifiedName> tables;
                    if (select is DerivedTable)
                    {
                        tables = ((DerivedTable)select).GetTables();
                    }
                    else
                    {
                        tables = new ItemList2<QualifiedName>();
                        tables.Add(select.GetTable());
                    }

                    using (ItemListEnumerator<QualifiedName> e = tables.GetEnumerator())
                    {
                        while (e.MoveNext())
                        {
                            QualifiedName table = e.Current;
                            string[] candidates = ConnectionHelper.GetReplicateTimeColumns(this.owner.Database, table, this.logger);
                            ColumnInfoCollection info = this.GetColumnInfo(table);
                            foreach (string candidate in candidates)
                            {
                                if (!info.HasColumn(candidate))
                                {
                                    continue;
                                }

                                bool pseudoColumn = false;
                                try
                                {
                                    pseudoColumn = StringUtil.ParseBool(info.GetRowProperty(candidate, "IsPseudoColumn"), false);
                                }
                                catch (Exception ex)
                                {
                                    if (this.logger != null)
                                    {
                                        this.logger.Log(2, LogEntry.SqlTranscriptLog.WithPrefix(this.owner.Database.GetLogPrefix()), StringUtil.GetMessage(ex), new object[0]);
                                    }
                                }

                                // A pseudo column is used even when it is not in the select list.
                                // A regular column must be selected by alias or covered by a
                                // matching wildcard.
                                if (pseudoColumn)
                                {
                                    this.UseColumn(tables, table, info, candidate);
                                }
                                else
                                {
                                    SqlNode selected = select.FindColumn(table.GetAlias(), candidate);
                                    if (selected != null)
                                    {
                                        // Uses the selected column's name so the window predicate
                                        // refers to the column as it appears in the query.
                                        this.timeColumn = new ColumnExpression(selected.GetName());
                                    }
                                    else if (this.SelectsAllFrom(select, table))
                                    {
                                        this.UseColumn(tables, table, info, candidate);
                                    }
                                }
                                break;
                            }
                        }
                    }

                    if (this.timeColumn == null)
                    {
                        this.timeColumn = ReplicateCommand.NoTimeColumn;
                    }
                }

                return this.timeColumn;
            }

            /// <summary>
            /// Looks up metadata by lower-cased table name and returns null when the table was not
            /// loaded by Reset.
            /// </summary>
            protected override ColumnInfoCollection GetColumnInfo(QualifiedName table)
            {
                string key = table.GetName().ToLower();
                if (this.tableColumns.ContainsKey(key))
                {
                    return this.tableColumns.Get(key);
                }
                return null;
            }

            private void UseColumn(ItemList2<QualifiedName> tables, QualifiedName table, ColumnInfoCollection info, string candidate)
            {
                try
                {
                    string columnName = info.GetColumnNameByName(candidate);
                    // The column is qualified with its table only when the query has several
                    // tables. A lookup error is logged and leaves the time column unchanged.
                    this.timeColumn = new ColumnExpression(tables.GetCount() > 1 ? table : null, columnName);
                }
                catch (DetailedException ex)
                {
                    if (this.logger != null)
                    {
                        this.logger.Log(2, LogEntry.SqlTranscriptLog.WithPrefix(this.owner.Database.GetLogPrefix()), StringUtil.GetMessage(ex), new object[0]);
                    }
                }
            }

            /// <summary>
            /// An unqualified * selects every table. A qualified t.* counts only when its alias
            /// resolves to the given table name, ignoring case.
            /// </summary>
            private bool SelectsAllFrom(ColumnSchemaRow select, QualifiedName table)
            {
                using (ItemListEnumerator<SqlNode> e = select.GetColumns().GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        SqlNode column = e.Current;
                        if (!(column is WildcardSource))
                        {
                            continue;
                        }

                        QualifiedName wildcardTable = column.GetTable();
                        if (wildcardTable == null)
                        {
                            return true;
                        }

                        QualifiedName resolved = select.ResolveAlias(wildcardTable.GetName());
                        if (StringUtil.EqualsIgnoreCase(resolved.GetName(), table.GetName()))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Reads the single summary row of a replication batch. With no row, the defaults stay
        /// null, 0 and null.
        /// </summary>
        internal sealed class SyncResult
        {
            public DateTimeParser LastRecordTime;
            public int AffectedRows;
            public string ErrorMessage;
            private ResultSet result;

            public SyncResult(ResultSet result)
            {
                this.result = result;
            }

            public void ReadResult()
            {
                if (!this.result.Read())
                {
                    return;
                }

                ColumnInfoCollection schema = new ColumnInfoCollection(this.result.GetSchemaTable());
                // Each summary column is optional. A missing column leaves its field at the
                // default rather than raising an error.
                int ordinal = schema.FindOrdinal("LAST_RECORD_MAX_TIME", null);
                if (ordinal > -1)
                {
                    object value = this.result.GetValue(ordinal, 6);
                    if (value != null)
                    {
                        if (value is DateTime)
                        {
                            this.LastRecordTime = new DateTimeParser((DateTime)value);
                        }
                        else if (value is DateTimeParser)
                        {
                            this.LastRecordTime = (DateTimeParser)value;
                        }
                    }
                }

                ordinal = schema.FindOrdinal("AFFECTED_ROWS", null);
                if (ordinal > -1)
                {
                    object value = this.result.GetValue(ordinal, 11);
                    if (value != null)
                    {
                        this.AffectedRows = (int)value;
                    }
                }

                ordinal = schema.FindOrdinal("LAST_ERROR_MESSAGE", null);
                if (ordinal > -1)
                {
                    this.ErrorMessage = (string)this.result.GetValue(ordinal, 16);
                }
            }
        }
    }
}

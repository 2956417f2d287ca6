/*
 * Runs a REPLICATE statement, copying rows from source tables, views or a query into destination
 * cache tables, optionally in time windows keyed on a replicate column, with a status record per
 * command. RefreshResultName combines connection properties, statement options and provider
 * defaults (read from SYS_SQLINFO through the shared session) into options, and keeps any failure
 * in initError. PrepareQuery rethrows that failure, builds one ReplicationTarget per source,
 * parses the date range and opens replication state. ExecuteCore then either counts status rows or
 * locks each destination and calls ReplicationTarget.Replicate, which loops over StartWindow
 * batches, running an optional deleted-rows command and a select command through one
 * CacheStatementExecutor. WrapResult logs the totals, and Release commits the transaction that
 * GetBinder began.
 */
using System;

#pragma warning disable 618
namespace QueryEngine {
  /// <summary>
  /// The lifecycle depends on call order: RefreshResultName before PrepareQuery (which reads
  /// options), PrepareQuery before ExecuteCore (which needs targets, dates and replicationState),
  /// and Release last, so the session transaction is committed after all targets ran.
  /// </summary>
  internal sealed class ReplicateCommand : QueryCommandBase {
    /// <summary>
    /// Marks "no usable key column". Every check compares against this exact instance with ==, so
    /// another ColumnExpression with a null name is not treated as missing. Targets with this key
    /// get no window conditions, no deleted-rows command and no initial start date.
    /// </summary>
    private static ColumnExpression NoKeyColumn = new ColumnExpression((string) null);
    public static string StatusDatabaseName = "evdefen_sync_status.db";
    private ILogSink2 logger;
    private ReplicationTarget[] targets;
    private TimeValueBox startDate;
    private TimeValueBox endDate;
    /// <summary>
    /// Running totals over all targets for one execution. ExecuteCore resets both before
    /// replicating and WrapResult prints them, but only upsertedRows becomes the reported
    /// affected-row count.
    /// </summary>
    private int upsertedRows;
    private int deletedRows;
    /// <summary>
    /// Null when DisableStatus is set. Replicate and its error path test it before calling
    /// UpdateStatus, which writes to it without a check.
    /// </summary>
    private ReplicationState replicationState;
    /// <summary>
    /// Created lazily by GetBinder and handed to every executor. When it supports transactions it
    /// carries an open transaction until Release commits it.
    /// </summary>
    private DbSession session;
    /// <summary>
    /// Cache of NAME/VALUE pairs from SYS_SQLINFO, filled at most once per command. It may stay
    /// empty when the session has no SQL info or the query fails.
    /// </summary>
    private SyncHashtable <string, string> sqlInfo;
    /// <summary>
    /// Holds a failure from RefreshResultName so that it surfaces when PrepareQuery runs rather
    /// than during the result-name refresh.
    /// </summary>
    private Exception initError;
    /// <summary>
    /// Built on first use by GetStatusTable from replicationState's database, so replicationState
    /// must exist before then.
    /// </summary>
    private StatusTable statusTable;
    public ReplicateOptions options;
    /// <summary>
    /// Reset to 0 by every RefreshResultName. While it is 0, ShouldReplicate never skips a target.
    /// </summary>
    public int CacheTolerance;
    /// <summary>
    /// The default constructor keeps the provider feature check in ValidateQuery turned on.
    /// </summary>
    public ReplicateCommand() : this(true) {
    }
    public ReplicateCommand(bool cacheEnabled) {
      CacheEnabled = cacheEnabled;
    }
    /// <summary>
    /// Builds options in three layers: defaults derived from the provider's SQL info, the
    /// statement's own option list, and connection properties, all combined by
    /// ReplicateOptions.Create. GetBinder must run first because GetSqlInfo reads through that
    /// session. If anything throws, options may stay unset; the exception is stored, and
    /// PrepareQuery throws it before options is read.
    /// </summary>
    public override void RefreshResultName() {
      base.RefreshResultName();
      try {
        DbSession binder = GetBinder();
        ReplicateOptions defaults = CreateDefaultOptions(GetSqlInfo(binder));
        // ToOptionMap lowercases option names and returns null when the statement carries no
        // options.
        SyncHashtable <string, string> queryOptions = ToOptionMap(base.CurrentQuery.GetPlan().GetOptions());
        options = ReplicateOptions.Create(Connection.GetProperties(), queryOptions, defaults);
        var hasTempTable = !StringUtil.IsNullOrEmpty(options.TempTableName);
        // A missing or empty temp table name falls back to a fixed default name, so the executor
        // receives a name.
        if (!hasTempTable) {
          options.TempTableName = "evdefen_r_temp";
        }
        // Batch mode comes from the connection-wide option map only and overwrites whatever the
        // layered options held; false is the value passed when the option is absent.
        options.BatchMode = OperationRegistry.OptionMap.GetBool(ConnectionOption.ReplicateBatchMode, false);
      } catch (Exception ex) {
        initError = ex;
      }

      // Runs even when option building failed, because it sits outside the try.
      CacheTolerance = 0;
    }
    protected internal override void ValidateQuery() {
      base.ValidateQuery();
      // The feature check applies only when CacheEnabled is set; with caching disabled any
      // provider is accepted.
      var allowed = !CacheEnabled || Connection.Supports(ProviderFeature.Replicate);
      if (!allowed) {
        var category = "ReplicationStatement";
        var format = "The provider does not allow the \"{0}\" operation.";
        var args = new object[1];
        args[0] = "REPLICATE";
        throw ErrorFactory2.Create(category, format, args);
      }
    }

    /// <summary>
    /// Fetches column metadata for one table by catalog, schema and name. TableTarget.Reset builds
    /// its select list from this.
    /// </summary>
    private ColumnMetadataCollection GetColumns(TableInfo table) {
      ColumnMetadataCollection columns = Connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), true);

      return columns;
    }
    /// <summary>
    /// Maps each table referenced by a query to its column metadata, keyed by the lowercased table
    /// key. A table that appears twice is fetched twice and the later entry replaces the earlier
    /// one. QueryTarget.GetColumnInfo looks entries up by lowercased name.
    /// </summary>
    private SyncHashtable <string, ColumnMetadataCollection> GetColumnsByTable(DbObject query) {
      SyncHashtable <string, ColumnMetadataCollection> columnsByTable = new SyncHashtable <string, ColumnMetadataCollection>();
      foreach (TableInfo table in IdentifierValidator.GetTables(query)) {
        columnsByTable.Put(table.GetKey().ToLower(), Connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), true));
      }
      return columnsByTable;
    }
    protected internal override void PrepareQuery() {
      // Rethrows the stored RefreshResultName failure first, before options is touched.
      var condition = initError == null;
      if (!condition) {
        throw initError;
      }
      logger = Connection.GetLogger();
      // Targets are built, reset and filtered before the mode split, so status-only runs see the
      // same target list as full runs.
      targets = CreateTargets(base.CurrentQuery.GetPlan());
      // Status-only mode skips date parsing and the version check. It only needs replication state
      // for ExecuteStatusQuery, and not even that when status is disabled.
      condition = !options.StatusOnly;
      if (!condition) {
        condition = options.DisableStatus;
        if (!condition) {
          replicationState = ReplicationState.Create(Connection, options);
        }
      } else {
        startDate = null;
        // An empty start date leaves startDate null, so StartWindow falls back to
        // GetInitialStartDate for keyed targets.
        condition = StringUtil.IsNullOrEmpty(options.StartDate);
        object[] args;
        if (!condition) {
          try {
            startDate = TimeValueBox.Parse(options.StartDate);
          } catch (Exception ex) {
            string message = ErrorFactory2.Format("Failed to parse ReplicateStartDate.");
            string format = "Error parsing date value [{0}].";
            args = new object[1];
            args[0] = options.StartDate;
            string detail = ErrorFactory2.Format(format, args);

            // The two messages are formatted separately and concatenated; the parse exception is
            // kept as the inner exception.
            throw new Exception(message + detail, ex);
          }
        }
        // With no end date, the upper limit is the moment PrepareQuery runs, and GetIntervalEnd
        // caps windows at this value. Example: ReplicateEndDate empty, so endDate is the current
        // time taken here, not at batch time.
        condition = !StringUtil.IsNullOrEmpty(options.EndDate);
        if (!condition) {
          endDate = TimeValueBox.Now();
        } else {
          try {
            endDate = TimeValueBox.Parse(options.EndDate);
          } catch (Exception ex) {
            string message = ErrorFactory2.Format("Failed to parse ReplicateEndDate.");
            string format = "Error parsing date value [{0}].";
            args = new object[1];
            args[0] = options.EndDate;
            string detail = ErrorFactory2.Format(format, args);

            throw new Exception(message + detail, ex);
          }
        }

        // An insert-only target cannot delete rows, so deletes are switched off here.
        // CreateDeletedCommand then returns null for every target.
        condition = !base.CurrentQuery.GetTarget().IsInsertOnly();
        if (!condition) {
          options.SkipDeleted = true;
          options.DeleteMode = "SkipDelete";
        }

        // replicationState must be created before GetStatusTable, which reads its database. An
        // old-format status table stops the statement before any data moves.
        condition = options.DisableStatus;
        if (!condition) {
          replicationState = ReplicationState.Create(Connection, options);
          var status = GetStatusTable();
          condition = !status.IsOldVersion();
          if (!condition) {
            throw ErrorFactory2.Create("ReplicationStatement", "The status table is the old version. Please run the upgrade statement first.");
          }
        }
      }
    }
    /// <summary>
    /// Logs the statement text after the base bookkeeping; nothing is logged without a logger.
    /// </summary>
    protected internal override void TrackExecution() {
      base.TrackExecution();
      var condition = logger == null;
      if (!condition) {
        var sink = logger;
        var level = 2;
        var prefix = "[" + Connection.GetId() + "|Q-Id]\t[EXEC|Orignl] ";
        var format = "Executing query: [{0}]";
        var args = new object[1];
        args[0] = base.CurrentQuery.GetText();
        sink.WriteEntry(level, prefix, MessageFormatter.Format(format, args), "EXEC", "Orignl");
      }
    }
    protected internal override DataReader ExecuteCore() {
      // Status-only mode sums the row count of the reader that ExecuteStatusQuery builds for each
      // target and reports that sum as affected rows. No locks or run registrations are taken.
      var condition = !options.StatusOnly;
      if (!condition) {
        var total = 0;
        foreach (ReplicationTarget target in targets) {
          DataReader reader = ExecuteStatusQuery(target.Command);
          total += reader.RowCount();
        }

        return new QueryBuilder(Connection, null).SetAffectedRows(total).Build();
      }
      // runId stays null if Register throws, and the finally block still calls Unregister with it.
      string runId = null;
      upsertedRows = 0;
      deletedRows = 0;
      try {
        runId = QueryStatProvider.Register((QueryCommandBase) this, TimeValueBox.Now());
        QueryStatProvider.SetActive(runId, true);
        // Each target is replicated under a lock on its destination table. The lock is released in
        // finally, and tableLock stays null when AcquireLock itself throws.
        foreach (ReplicationTarget target in targets) {
          TableLock tableLock = null;
          try {
            tableLock = AcquireLock(target.GetDestinationTable());
            target.Replicate(runId, GetParameters());
          } catch (TableLockedException) {
            condition = logger == null;
            if (!condition) {
              ILogSink2 sink = logger;
              var level = 4;
              var prefix = "[" + Connection.GetId() + "|Q-Id]\t[META|Cache ] Warning ";
              var format = "The [{0}] cache table is locked.";
              var args = new object[1];
              args[0] = target.GetDestinationTable().GetName();
              sink.WriteEntry(level, prefix, MessageFormatter.Format(format, args), "META", "Cache ");
            }
            continue;
          } catch (Exception ex) {
            condition = logger == null;
            if (!condition) {
              ILogSink2 sink = logger;
              var level = 1;
              var prefix = "[" + Connection.GetId() + "|Q-Id]\t[META|Cache ] ";
              var format = "Cache failed: {0}";
              var args = new object[1];
              args[0] = StringUtil.GetMessage(ex);
              sink.WriteEntry(level, prefix, MessageFormatter.Format(format, args), "META", "Cache ");
            }

            // Continues only when ContinueOnError is set and more than one target exists. Example:
            // three targets with ContinueOnError, the second fails, and the third still runs; a
            // single failing target rethrows whatever the option says.
            condition = !options.ContinueOnError || !(targets.Length > 1);
            if (!condition) {
              continue;
            }
            throw;
          } finally {
            ReleaseLock(tableLock);
          }

          // Counts are added only after Replicate returns normally, so skipped or failed targets
          // contribute nothing.
          upsertedRows += target.GetUpsertCount();
          deletedRows += target.GetDeleteCount();
        }

        // The statement's affected-row count is the upsert total; deletions appear only in the
        // WrapResult log line.
        return new QueryBuilder(Connection, null).SetAffectedRows(upsertedRows).Build();
      } catch (Exception error) {
        condition = logger == null;
        if (!condition) {
          logger.WriteEntry(0, "[" + Connection.GetId() + "|Q-Id]\t[SQL |Transc] ", "Replication Failed. Error: " + ExceptionFormatter.Format(error), "SQL ", "Transc");
        }

        throw;
      } finally {
        QueryStatProvider.Unregister(runId);
      }
    }
    /// <summary>
    /// Returns the reader as given. It only logs the deleted and upserted totals and the ticks
    /// elapsed since LastExecutionTicks.
    /// </summary>
    protected internal override DataReader WrapResult(DataReader reader) {
      string message;
      var condition = logger == null;
      if (!condition) {
        var format = "Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).";
        var args = new object[4];
        args[0] = base.CurrentQuery.GetText();
        args[1] = deletedRows;
        args[2] = upsertedRows;
        args[3] = ByteCopy.GetTicks() - LastExecutionTicks;
        message = MessageFormatter.Format(format, args);
        logger.WriteEntry(1, "[" + Connection.GetId() + "|Q-Id]\t[SQL |Transc] ", message, "SQL ", "Transc");
      }
      DataReader result = reader;
      return result;
    }
    public override void Release() {
      // Commits only a session that exists and supports transactions, then drops it so a later
      // GetBinder starts a new one. A non-transactional session is kept.
      var condition = session == null || !session.GetCapabilities().SupportsTransactions;
      if (!condition) {
        session.CommitTransaction();
        session = null;
      }
      base.Release();
    }
    /// <summary>
    /// Returns the cached session, creating it on the first call. A session from GetSession(true)
    /// is kept only if it supports transactions, and a transaction is begun on it; otherwise
    /// GetSession(false) is requested instead and no transaction is begun.
    /// </summary>
    public DbSession GetBinder() {
      var condition = !(session == null);
      if (!condition) {
        var candidate = Connection.GetSession(true);
        condition = !candidate.GetCapabilities().SupportsTransactions;
        if (!condition) {
          session = candidate;
          session.BeginTransaction();
        } else {
          session = Connection.GetSession(false);
        }
      }
      var result = session;
      return result;
    }
    /// <summary>
    /// Thin pass-through used by RunCommand; the executor must already be set up by PrepareSelect
    /// or PrepareDelete.
    /// </summary>
    protected internal DataReader ExecuteCommand(CacheStatementExecutor executor, ExecutionContext parameters) {
      var reader = executor.Execute(parameters);
      return reader;
    }
    /// <summary>
    /// Decides which record time to save for one batch. On success the window's upper bound comes
    /// first, then the last record time reported by the executor, and finally runStart when the
    /// target has a key and the batch touched rows. Example: no upper bound, no reported time, key
    /// present and batchRows 5 stores runStart; the same with batchRows 0 stores null. On error the
    /// status is "E", the message is the error text and the record time stays null.
    /// </summary>
    private void UpdateStatus(QueryPlan command, int totalRows, int batchRows, TimeValueBox runStart, TimeValueBox upperBound, TimeValueBox lastRecordTime, string error, Expression keyColumn) {
      TimeValueBox recordTime = null;
      string status;
      string message;

      var condition = !StringUtil.IsNullOrEmpty(error);
      if (!condition) {
        condition = upperBound == null;
        if (!condition) {
          recordTime = upperBound;
        }

        condition = !(recordTime == null);
        if (!condition) {
          condition = lastRecordTime == null;
          if (!condition) {
            recordTime = lastRecordTime;
          }
        }

        // Keyless targets never get runStart as their record time, since they have no windows to
        // resume.
        condition = recordTime != null || keyColumn == NoKeyColumn || !(batchRows > 0);
        if (!condition) {
          recordTime = runStart;
        }

        status = "S";
        message = "Records affected: " + totalRows;
      } else {
        status = "E";
        message = error;
      }

      // Written on every call; callers check replicationState for null first.
      replicationState.Write(command, recordTime, runStart, status, message, totalRows, "");
    }
    /// <summary>
    /// Turns the statement into targets. The ALL form lists every table and view and keeps catalog
    /// and schema only when those options are set. Otherwise the targets are the explicit tables, a
    /// subquery (as one QueryTarget named after the plan), or the plan's single table. A
    /// TablePrefix turns each table into a QueryTarget that writes to the prefixed name. All
    /// targets are then reset, exclusions are removed and include columns are applied.
    /// </summary>
    private ReplicationTarget[] CreateTargets(QueryPlan plan) {
      var list = new ItemList <ReplicationTarget>();
      var prefix = options.TablePrefix;

      var condition = !plan.IsAll();
      if (!condition) {
        var includeCatalog = OperationRegistry.OptionMap.IsSet(ConnectionOption.ReplicateIncludeCatalog);
        var includeSchema = OperationRegistry.OptionMap.IsSet(ConnectionOption.ReplicateIncludeSchema);
        TableList tables = Connection.ListTables(null, null, null);
        using (var entries = tables.GetEntries().CreateEnumerator()) {
          while (entries.MoveNext()) {
            ITableEntry entry = entries.Current;
            TableInfo table = new TableInfo(includeCatalog ? entry.GetCatalog() : null, includeSchema ? entry.GetSchema() : null, entry.GetName());
            condition = StringUtil.IsNullOrEmpty(prefix);
            if (!condition) {
              list.Add(CreatePrefixedTarget(table, prefix));
            } else {
              list.Add(new TableTarget(this, table));
            }
          }
        }

        TableList views = Connection.ListViews(null, null, null);
        using (var entries = views.GetEntries().CreateEnumerator()) {
          while (entries.MoveNext()) {
            ITableEntry entry = entries.Current;
            TableInfo table = new TableInfo(includeCatalog ? entry.GetCatalog() : null, includeSchema ? entry.GetSchema() : null, entry.GetName());
            condition = StringUtil.IsNullOrEmpty(prefix);
            if (!condition) {
              list.Add(CreatePrefixedTarget(table, prefix));
            } else {
              list.Add(new TableTarget(this, table));
            }
          }
        }

        // Connection-level exclusions apply to the ALL form only. Each name is parsed as SQL, so a
        // qualified name is matched on each part it gives.
        string[] excluded = OperationRegistry.OptionMap.GetList(ConnectionOption.ReplicateExcludeTables);
        condition = excluded == null || !(excluded.Length > 0);
        if (!condition) {
          foreach (string name in excluded) {
            TableInfo parsed = SqlParser.ParseTable(new SqlText(name));
            ExcludeTable(list, new TableInfo(parsed.GetCatalog(), parsed.GetSchema(), parsed.GetName()));
          }
        }
      } else {
        condition = plan.GetTables().GetCount() <= 0;
        if (!condition) {
          foreach (TableInfo table in plan.GetTables()) {
            condition = StringUtil.IsNullOrEmpty(prefix);
            if (!condition) {
              list.Add(CreatePrefixedTarget(table, prefix));
            } else {
              list.Add(new TableTarget(this, table));
            }
          }
        } else {
          // Without tables and without a subquery, the plan's own table becomes the single target.
          condition = plan.GetSubquery() != null;
          if (!condition) {
            condition = !(plan.GetSubquery() == null);
            if (!condition) {
              list.Add(new TableTarget(this, plan.GetTable()));
            }
          } else {
            list.Add(new QueryTarget(this, ((DbObject) plan).GetName(), plan.GetSubquery()));
          }
        }
      }

      // Reset loads columns and builds each target's select list. It must come before exclusions
      // and include columns, because RemoveKeyColumn edits that list.
      using (var items = list.CreateEnumerator()) {
        while (items.MoveNext()) {
          items.Current.Reset();
        }
      }

      // Statement-level exclusions apply to every form; a name that matches no target only logs a
      // warning.
      condition = plan.GetExcludedTables().GetCount() <= 0;
      if (!condition) {
        foreach (TableInfo table in plan.GetExcludedTables()) {
          ExcludeTable(list, table);
        }
      }

      // Each include column must name its table, and the column is removed from that target's list
      // through RemoveKeyColumn. A column whose table matches no target is ignored; an unqualified
      // one raises an error.
      condition = plan.GetIncludeColumns().GetCount() <= 0;
      if (!condition) {
        foreach (Expression column in plan.GetIncludeColumns()) {
          TableInfo table = column.GetTable();
          condition = table == null || StringUtil.IsNullOrEmpty(table.GetName());
          if (!condition) {
            ReplicationTarget target = FindTarget(list, table);
            condition = target == null;
            if (!condition) {
              target.RemoveKeyColumn(column.GetName());
            }
          } else {
            var category = "ReplicateStatement";
            var format = "The column '{0}' in the include expression must contain a table name, such as Table1.Column1";
            var args = new object[1];
            args[0] = column.GetName();
            throw ErrorFactory2.Create(category, format, args);
          }
        }
      }

      ReplicationTarget[] result = list.ToArray();
      return result;
    }
    /// <summary>
    /// Looks up the source among tables first, then views, and returns the first match. No match
    /// raises an error instead of returning null.
    /// </summary>
    private ITableEntry FindTable(TableInfo table) {
      var tables = Connection.ListTables(table.GetCatalog(), table.GetSchema(), table.GetName());
      var condition = !(tables != null && tables.GetCount() > 0);
      ITableEntry entry;
      if (!condition) {
        entry = tables.GetEntry(0);
      } else {
        var views = Connection.ListViews(table.GetCatalog(), table.GetSchema(), table.GetName());
        condition = !(views != null && views.GetCount() > 0);
        if (!condition) {
          entry = views.GetEntry(0);
        } else {
          var category = "ListTables";
          var format = "A table could not be found that matches {0}.";
          var args = new object[1];
          args[0] = table.GetFullName();
          throw ErrorFactory2.Create(category, format, args);
        }
      }

      return entry;
    }
    /// <summary>
    /// Removes only the first target that FindTarget matches, and logs either the removal or that
    /// nothing matched.
    /// </summary>
    private void ExcludeTable(ItemList <ReplicationTarget> list, TableInfo table) {
      var target = FindTarget(list, table);
      var condition = target == null;
      if (!condition) {
        list.Remove(target);
        condition = logger == null;
        if (!condition) {
          logger.WriteLine(4, "[" + Connection.GetId() + "|Q-Id]\t[SQL |Transc] ", "Exclude the table '" + table.Quote('[', ']') + "'");
        }
      } else {
        condition = logger == null;
        if (!condition) {
          logger.WriteEntry(2, "[" + Connection.GetId() + "|Q-Id]\t[SQL |Transc] Warning", "Unable to exclude the table '" + table.Quote('[', ']') + "'. No such table included in the current Replication.", "SQL ", "Transc");
        }
      }
    }
    /// <summary>
    /// Builds a SELECT * from the source table wrapped in a QueryTarget, then replaces its Command
    /// with a plan whose table is the prefixed name; QueryTarget.Reset later reads that as the
    /// destination. Example: prefix "bak_" and table Orders read rows from Orders and write them to
    /// bak_Orders, with status kept under that plan.
    /// </summary>
    private ReplicationTarget CreatePrefixedTarget(TableInfo table, string prefix) {
      var select = new JoinStatement(new ReservedWordFilter());
      NodeList <Expression> columns = new NodeList <Expression>();
      columns.Add(new ProjectionClause());
      select.SetTable(table);
      select.SetColumns(columns);
      ReplicationTarget target = new QueryTarget(this, table.GetName(), select);
      var plan = new QueryPlan((EmptyDialect) null);
      var destination = new TableInfo(prefix + table.GetName());
      plan.SetTable(destination);
      plan.SetSource(select);
      target.Command = plan;
      var result = target;
      return result;
    }
    /// <summary>
    /// Start bound for a first incremental run: a custom start-date query, then an aggregate over
    /// the key column, then the configured default date. Returns null when all three give nothing
    /// or the target has no key.
    /// </summary>
    private TimeValueBox GetInitialStartDate(ReplicationTarget target) {
      Expression key = target.GetKeyColumn();
      var condition = !(key == NoKeyColumn);
      if (!condition) {
        TimeValueBox none = null;
        return none;
      } else {
        TimeValueBox start = QueryCustomTime(target, key);
        condition = !(start == null);
        if (!condition) {
          start = QueryMinTime(target, key);
        }

        condition = !(start == null);
        if (!condition) {
          start = GetDefaultStartDate();
        }

        var result = start;
        return result;
      }
    }
    /// <summary>
    /// Parse failures are logged and produce null, so a bad default date leaves the window without
    /// a start instead of failing the run.
    /// </summary>
    private TimeValueBox GetDefaultStartDate() {
      string text = OperationRegistry.OptionMap.GetString(ConnectionOption.ReplicateDefaultStartDate, null);
      var condition = !StringUtil.IsNullOrEmpty(text);
      if (!condition) {
        TimeValueBox none = null;
        return none;
      } else {
        TimeValueBox start = null;
        try {
          start = TimeValueBox.Parse(text);
        } catch (Exception ex) {
          condition = logger == null;
          if (!condition) {
            logger.WriteEntry(2, "[" + Connection.GetId() + "|Q-Id]\t[SQL |Transc] ", StringUtil.GetMessage(ex), "SQL ", "Transc");
          }
        }

        var result = start;
        return result;
      }
    }
    /// <summary>
    /// Runs SELECT fn(key) FROM the source table, where fn is the configured function name, through
    /// a separate AutoCacheSelect command. Only a DateTime or TimeValueBox in the first column is
    /// accepted; any other value, no rows, or any exception yields null. Reader and command are
    /// closed in finally, and errors from closing them are ignored.
    /// </summary>
    private TimeValueBox QueryMinTime(ReplicationTarget target, Expression key) {
      string functionName = OperationRegistry.OptionMap.GetString(ConnectionOption.ReplicateMinFunction, null);
      var condition = !StringUtil.IsNullOrEmpty(functionName);
      if (!condition) {
        TimeValueBox none = null;
        return none;
      } else {
        AutoCacheSelect command = null;
        DataReader reader = null;
        TimeValueBox minTime = null;
        try {
          NodeList <Expr> arguments = new NodeList <Expr>();
          arguments.Add(new ColumnExpression(key.GetName()));
          NodeList <Expression> columns = new NodeList <Expression>();
          columns.Add(new AggregateTerm(functionName, "Min", arguments));
          JoinStatement select = new JoinStatement((EmptyDialect) null);
          // The aggregate reads from the source reference's table, not from the destination.
          select.SetTable(target.GetSourceReference().GetTable());
          select.SetColumns(columns);
          SqlDialect dialect = SqlDialect.Create();
          dialect.Write(select);
          command = new AutoCacheSelect();
          command.Initialize(Connection);
          command.SetQuery(CommandParameter.Parse(dialect.GetText()));
          command.SetPosition(1);
          command.RefreshResultName();
          reader = ExecuteCacheQuery(command);
          condition = !reader.HasRows();
          if (!condition) {
            object value = reader.GetMappedValue(0, 6);
            condition = !(value is DateTime);
            if (!condition) {
              minTime = new TimeValueBox((DateTime) value);
            } else {
              condition = !(value is TimeValueBox);
              if (!condition) {
                minTime = (TimeValueBox) value;
              }
            }
          }
        } catch (Exception ex) {
          condition = logger == null;
          if (!condition) {
            logger.WriteEntry(2, "[" + Connection.GetId() + "|Q-Id]\t[SQL |Transc] ", StringUtil.GetMessage(ex), "SQL ", "Transc");
          }
        } finally {
          condition = reader == null;
          if (!condition) {
            try {
              reader.Close();
            } catch (Exception) {
            }
          }

          condition = command == null;
          if (!condition) {
            try {
              command.Release();
            } catch (Exception) {
            }
          }
        }

        var result = minTime;
        return result;
      }
    }
    /// <summary>
    /// Fills the configured query template, replacing the "table" token with the formatted source
    /// table and "time_check_column" with the formatted key column. It then runs the query like
    /// QueryMinTime and reads the first value the same way; failures are logged and give null.
    /// </summary>
    private TimeValueBox QueryCustomTime(ReplicationTarget target, Expression key) {
      string template = OperationRegistry.OptionMap.GetString(ConnectionOption.ReplicateStartDateQuery, null);
      var condition = !StringUtil.IsNullOrEmpty(template);
      if (!condition) {
        TimeValueBox none = null;
        return none;
      } else {
        AutoCacheSelect command = null;
        DataReader reader = null;
        TimeValueBox startTime = null;
        try {
          SqlDialect dialect = SqlDialect.Create();
          NodeList <Expression> columns = new NodeList <Expression>();
          columns.Add(key);
          ConnectionContext3 tokens = new ConnectionContext3();
          tokens.Set("table", dialect.FormatTable(target.GetSourceTable()));
          tokens.Set("time_check_column", dialect.FormatColumns(columns));
          template = StringUtil.ReplaceTokens(template, tokens);
          CommandParameter query = CommandParameter.Parse(template);
          command = new AutoCacheSelect();
          command.Initialize(Connection);
          command.SetQuery(query);
          command.SetPosition(1);
          command.RefreshResultName();
          reader = ExecuteCacheQuery(command);
          condition = !reader.HasRows();
          if (!condition) {
            object value = reader.GetMappedValue(0, 6);
            condition = !(value is DateTime);
            if (!condition) {
              startTime = new TimeValueBox((DateTime) value);
            } else {
              condition = !(value is TimeValueBox);
              if (!condition) {
                startTime = (TimeValueBox) value;
              }
            }
          }
        } catch (Exception ex) {
          condition = logger == null;
          if (!condition) {
            logger.WriteEntry(2, "[" + Connection.GetId() + "|Q-Id]\t[SQL |Transc] ", StringUtil.GetMessage(ex), "SQL ", "Transc");
          }
        } finally {
          condition = reader == null;
          if (!condition) {
            try {
              reader.Close();
            } catch (Exception) {
            }
          }

          condition = command == null;
          if (!condition) {
            try {
              command.Release();
            } catch (Exception) {
            }
          }
        }

        var result = startTime;
        return result;
      }
    }
    /// <summary>
    /// Returns false only when a tolerance is set, the table is neither dropped nor truncated, a
    /// previous run time is known, and the time elapsed since it is below the tolerance. Example:
    /// tolerance 10 with elapsed 4 skips the target; elapsed 12 replicates it. Errors while
    /// computing the difference fall through to replicating.
    /// </summary>
    private bool ShouldReplicate(TimeValueBox lastRunTime) {
      var condition = !(CacheTolerance == 0);
      if (!condition) {
        var result = true;
        return result;
      } else {
        condition = !options.DropTable && !options.TruncateTable;
        if (!condition) {
          var result = true;
          return result;
        } else {
          condition = !(lastRunTime == null);
          if (!condition) {
            var result = true;
            return result;
          } else {
            try {
              long elapsed = TimeValueBox.Now().Difference(lastRunTime, 3);
              condition = !(elapsed < CacheTolerance);
              if (!condition) {
                var result = false;
                return result;
              }
            } catch (Exception) {
            }

            var replicate = true;
            return replicate;
          }
        }
      }
    }
    /// <summary>
    /// Keyed targets take the command-level start date parsed in PrepareQuery; keyless targets get
    /// null.
    /// </summary>
    private TimeValueBox GetStartDate(ReplicationTarget target) {
      Expression key = target.GetKeyColumn();
      var condition = !(key == NoKeyColumn);
      if (!condition) {
        TimeValueBox none = null;
        return none;
      } else {
        TimeValueBox start = startDate;
        return start;
      }
    }
    /// <summary>
    /// Computes the next window end by adding the interval to start. With endDate set, the result
    /// is capped at endDate: counting in interval units, start 1 with interval 7 and endDate 10
    /// gives 8, and from 8 the sum 15 is capped to 10. Without endDate, an end that is not before
    /// now yields null, which makes the window open-ended. A non-positive interval or a null start
    /// also gives null.
    /// </summary>
    private TimeValueBox GetIntervalEnd(TimeValueBox start, int interval) {
      var condition = !(interval > 0 && start != null);
      if (!condition) {
        TimeValueBox end = new TimeValueBox(start.ToDateTime());
        end.AddInterval(interval);
        condition = !(endDate != null);
        if (!condition) {
          condition = !(end.CompareTo(endDate) < 0);
          if (!condition) {
            var result = end;
            return result;
          }

          var last = endDate;
          return last;
        } else {
          condition = !(end.CompareTo(TimeValueBox.Now()) < 0);
          if (!condition) {
            var result = end;
            return result;
          }
        }
      }

      TimeValueBox none = null;
      return none;
    }
    /// <summary>
    /// Creates the status table helper once; replicationState must be set before the first call.
    /// </summary>
    private StatusTable GetStatusTable() {
      var condition = !(statusTable == null);
      if (!condition) {
        statusTable = new StatusTable(Connection, replicationState.GetDatabase(), options);
      }

      var result = statusTable;
      return result;
    }
    /// <summary>
    /// Wraps the count returned by StatusTable.Query for this plan in a result reader with that
    /// affected-row count.
    /// </summary>
    private DataReader ExecuteStatusQuery(QueryPlan plan) {
      StatusTable status = GetStatusTable();
      DataReader reader = new QueryBuilder(Connection, null).SetAffectedRows(status.Query(plan, replicationState.GetStatusCatalog(), replicationState.GetStatusSchema())).Build();
      return reader;
    }
    /// <summary>
    /// Used for the helper start-date queries. It logs the text, switches AutoCacheQuery instances
    /// to mode 1, executes with an empty context and logs the elapsed ticks; on failure it logs the
    /// message and rethrows.
    /// </summary>
    private DataReader ExecuteCacheQuery(QueryCommandBase command) {
      bool condition;
      try {
        condition = logger == null;
        if (!condition) {
          ILogSink2 sink = logger;
          var level = 1;
          var prefix = "[" + Connection.GetId() + "|Q-Id]\t[META|Cache ] ";
          var format = "Executing cache query: [{0}]";
          var args = new object[1];
          args[0] = command.GetQuery().GetText();
          sink.WriteEntry(level, prefix, MessageFormatter.Format(format, args), "META", "Cache ");
        }

        long started = ByteCopy.GetTicks();
        condition = !(command is AutoCacheQuery);
        if (!condition) {
          ((AutoCacheQuery) command).SetMode(1);
        }

        DataReader reader = command.Execute(new ExecutionContext());
        condition = logger == null;
        if (!condition) {
          ILogSink2 sink = logger;
          var level = 1;
          var prefix = "[" + Connection.GetId() + "|Q-Id]\t[SQL |Transc] ";
          var format = "Success: ({0} ms)";
          var args = new object[1];
          args[0] = ByteCopy.GetTicks() - started;
          sink.WriteEntry(level, prefix, MessageFormatter.Format(format, args), "SQL ", "Transc");
        }

        DataReader result = reader;
        return result;
      } catch (Exception ex) {
        condition = logger == null;
        if (!condition) {
          ILogSink2 sink = logger;
          var level = 1;
          var prefix = "[" + Connection.GetId() + "|Q-Id]\t[SQL |Transc] ";
          var format = "Error: {0}";
          var args = new object[1];
          args[0] = StringUtil.GetMessage(ex);
          sink.WriteEntry(level, prefix, MessageFormatter.Format(format, args), "SQL ", "Transc");
        }

        throw;
      }
    }
    /// <summary>
    /// Executes a prepared batch with parameters from the descriptor, copies the executor's status
    /// row (last record time, affected rows, error message) back into the descriptor, and returns
    /// the affected count. The reader is closed in every case; failures are logged and rethrown.
    /// </summary>
    private int RunCommand(CacheStatementExecutor executor, CommandDescriptor descriptor) {
      DataReader reader = null;
      try {
        reader = ExecuteCommand(executor, descriptor.BuildParameters());
        ResultReader result = new ResultReader(reader);
        result.ReadValues();
        descriptor.resultDate = result.lastRecordTime;
        descriptor.affectedCount = result.affectedRows;
        descriptor.resultMessage = result.lastError;
      } catch (Exception ex) {
        bool condition = logger == null;
        if (!condition) {
          logger.WriteEntry(1, "[" + Connection.GetId() + "|Q-Id]\t[META|Cache ] ", StringUtil.GetMessage(ex), "META", "Cache ");
        }

        throw;
      } finally {
        var condition = reader == null;
        if (!condition) {
          try {
            reader.Close();
          } catch (Exception) {
          }
        }
      }
      int affected = descriptor.affectedCount;
      return affected;
    }
    /// <summary>
    /// Locks are obtained by the destination's full name. The wait comes from the ReplicateWaitTime
    /// connection option, with 1200000 passed as ParseInt's second argument.
    /// </summary>
    private TableLock AcquireLock(TableInfo table) {
      string name = table.GetFullName();
      TableLock tableLock = TableLock.Get(name, 0);
      int waitTime = StringUtil.ParseInt(Connection.GetOptionString("ReplicateWaitTime"), 1200000);
      tableLock.Acquire(waitTime);
      TableLock result = tableLock;
      return result;
    }
    private void ReleaseLock(TableLock tableLock) {
      var condition = tableLock == null;
      if (!condition) {
        tableLock.Release();
      }
    }
    /// <summary>
    /// The executor reuses the command's session when one exists; PrepareSelect and PrepareDelete
    /// bind it again on every batch.
    /// </summary>
    private CacheStatementExecutor CreateExecutor() {
      CacheStatementExecutor executor = new CacheStatementExecutor(false);
      var condition = session == null;
      if (!condition) {
        executor.SetDataAccess((IExecutionSource) session);
      }

      CacheStatementExecutor result = executor;
      return result;
    }
    /// <summary>
    /// Reads NAME/VALUE pairs once per command and skips rows with a null value. Any query failure
    /// is swallowed, keeping whatever was read so far, and reader and cursor are cleaned up with
    /// their own errors ignored.
    /// </summary>
    private SyncHashtable <string, string> GetSqlInfo(DbSession binder) {
      var condition = !(sqlInfo == null);
      if (!condition) {
        sqlInfo = new SyncHashtable <string, string>();
        condition = !binder.GetCapabilities().SupportsSqlInfo;
        if (!condition) {
          CommandParameter query = CommandParameter.Parse("SELECT [NAME], [VALUE] FROM [SYS_SQLINFO]");
          IResultCursor cursor = null;
          DataReader reader = null;
          try {
            cursor = binder.Prepare(new DbRequest(query, 1));
            reader = binder.ExecuteReader(cursor, null, 0);
            while (reader.HasRows()) {
              string name = (string) reader.GetMappedValue(0, 16);
              string value = (string) reader.GetMappedValue(1, 16);
              condition = value == null;
              if (!condition) {
                sqlInfo.Put(name, value);
              }
            }
          } catch (Exception) {
          } finally {
            condition = reader == null;
            if (!condition) {
              try {
                reader.Close();
              } catch (Exception) {
              }
            }

            condition = cursor == null;
            if (!condition) {
              try {
                cursor.Reset();
              } catch (Exception) {
              }
            }
          }
        }
      }

      var result = sqlInfo;
      return result;
    }
    /// <summary>
    /// PREFERRED_CACHE_OPTIONS, when present, is parsed into a map that becomes the default option
    /// set; otherwise plain defaults are used. SQL_CAP is a comma-separated list, and when it lacks
    /// DELETE, deletes are turned off. Example: SQL_CAP "INSERT,UPDATE" gives SkipDeleted true and
    /// DeleteMode "SkipDelete".
    /// </summary>
    private static ReplicateOptions CreateDefaultOptions(SyncHashtable <string, string> info) {
      ReplicateOptions defaults;
      bool condition = info.ContainsKey("PREFERRED_CACHE_OPTIONS");
      if (!condition) {
        defaults = new ReplicateOptions();
      } else {
        var preferred = new SyncHashtable <string, string>();
        var text = info.Get("PREFERRED_CACHE_OPTIONS");
        condition = StringUtil.IsNullOrEmpty(text);
        if (!condition) {
          ReplicateOptions.ParseInto(text, preferred);
        }

        defaults = ReplicateOptions.Create("", preferred, null);
      }

      condition = !info.ContainsKey("SQL_CAP");
      if (!condition) {
        var caps = info.Get("SQL_CAP");
        condition = StringUtil.IsNullOrEmpty(caps);
        if (!condition) {
          var capabilities = StringUtil.Split(caps, ',');
          condition = !(StringUtil.IndexOf(capabilities, "DELETE") == -1);
          if (!condition) {
            defaults.SkipDeleted = true;
            defaults.DeleteMode = "SkipDelete";
          }
        }
      }

      var result = defaults;
      return result;
    }
    /// <summary>
    /// Compares case-insensitively. Catalog and schema are checked only when the searched table
    /// gives them; the name is always checked. Example: searching Orders matches a target
    /// sales.Orders, while searching hr.Orders does not.
    /// </summary>
    private static ReplicationTarget FindTarget(ItemList <ReplicationTarget> list, TableInfo table) {
      using (var items = list.CreateEnumerator()) {
        while (items.MoveNext()) {
          var target = items.Current;
          TableInfo candidate = target.Table;
          bool differs = table.GetCatalog() != null && !StringUtil.EqualsIgnoreCase(table.GetCatalog(), candidate.GetCatalog()) || table.GetSchema() != null && !StringUtil.EqualsIgnoreCase(table.GetSchema(), candidate.GetSchema()) || !StringUtil.EqualsIgnoreCase(table.GetName(), candidate.GetName());
          if (!differs) {
            return target;
          }
        }
      }

      return null;
    }
    /// <summary>
    /// Multiple values of one option are joined with no separator, and names are lowercased so
    /// later lookups do not depend on case.
    /// </summary>
    private static SyncHashtable <string, string> ToOptionMap(NodeList <OptionNode> nodes) {
      var condition = nodes != null && nodes.GetCount() > 0;
      if (!condition) {
        return null;
      } else {
        SyncHashtable <string, string> map = new SyncHashtable <string, string>();
        foreach (OptionNode node in nodes) {
          map.Put(node.GetName().ToLower(), node.GetValues().GetEnumerator().ToText(""));
        }

        SyncHashtable <string, string> result = map;
        return result;
      }
    }
    /// <summary>
    /// One source-to-destination pair with its own counters and cached key column. Reset must run
    /// before the key, select list or destination is used, since subclasses fill those there.
    /// Command identifies the status entry and defaults to the statement's plan.
    /// </summary>
    internal abstract class ReplicationTarget {
      public TableInfo Table;
      public QueryPlan Command;
      protected TableInfo SourceTable;
      protected TableInfo destinationTable;
      protected NodeList <Expression> filters;
      protected ReplicateCommand owner;
      protected ILogSink2 targetLog;
      protected ReplicateOptions replicateOptions;
      protected int upsertCount;
      protected int deleteCount;
      protected Expression keyColumn;
      public abstract void RemoveKeyColumn(string name);
      /// <summary>
      /// Options and logger are captured from the owner, so options must already be built when
      /// targets are created.
      /// </summary>
      protected ReplicationTarget(ReplicateCommand command, TableInfo table) {
        owner = command;
        Table = table;
        targetLog = owner.Connection.GetLogger();
        replicateOptions = owner.options;
        Command = command.GetQuery().GetPlan();
      }
      public int GetUpsertCount() {
        var count = upsertCount;
        return count;
      }
      public int GetDeleteCount() {
        var count = deleteCount;
        return count;
      }
      /// <summary>
      /// Clearing keyColumn makes GetKeyColumn compute it again from freshly loaded metadata;
      /// subclasses call this after rebuilding their lists.
      /// </summary>
      public virtual void Reset() {
        upsertCount = 0;
        deleteCount = 0;
        keyColumn = null;
      }
      public abstract TableInfo GetSourceTable();
      public abstract DbObject GetSourceReference();
      public abstract TableInfo GetDestinationTable();
      public abstract Expression GetKeyColumn();
      protected abstract ColumnMetadataCollection GetColumnInfo(TableInfo table);
      /// <summary>
      /// Replicates one target in batches and returns the upserted row count. Saved status, when
      /// present and the table is not being dropped or truncated, supplies the last run time for
      /// the tolerance check and the last record time where the first window starts. Each loop pass
      /// runs the optional deleted-rows command, then the select, records status and advances the
      /// window, until AdvanceWindow returns false or a null select ends the loop.
      /// </summary>
      public int Replicate(string runId, ExecutionContext parameters) {
        TimeValueBox runStart = TimeValueBox.Now();
        upsertCount = 0;
        deleteCount = 0;
        TimeValueBox lastRunTime = null;
        TimeValueBox lastRecordTime = null;
        bool hasStatus = false;
        var condition = owner.replicationState == null;
        if (!condition) {
          // Dropping or truncating rebuilds the table, so saved progress is ignored and the window
          // starts as for a first run.
          condition = replicateOptions.DropTable || replicateOptions.TruncateTable;
          if (!condition) {
            owner.replicationState.Load(Command);
            condition = !owner.replicationState.HasEntry();
            if (!condition) {
              hasStatus = true;
              lastRunTime = owner.replicationState.GetLastRunTime();
              lastRecordTime = owner.replicationState.GetLastRecordTime();
            }
          }
        }

        condition = owner.ShouldReplicate(lastRunTime);
        if (!condition) {
          condition = targetLog == null;
          if (!condition) {
            targetLog.WriteEntry(2, "[" + owner.Connection.GetId() + "|Q-Id]\t[META|Cache ] ", "LastModifiedTime, '" + (lastRunTime == null ? "" : lastRunTime.ToString()) + "' is within Cache Tolerance. Skipping Replicate command.", "META", "Cache ");
          }

          var skipped = 0;
          return skipped;
        } else {
          var continued = false;
          var window = new StartWindow(this, lastRecordTime);
          var executor = owner.CreateExecutor();
          var select = CreateSelectCommand(window, parameters);
          CommandDescriptor deleted = null;
          // Deleted rows are fetched only when a status entry exists; on a first load the
          // destination has nothing to delete.
          condition = !hasStatus;
          if (!condition) {
            deleted = CreateDeletedCommand(window);
          }

          try {
            while (select != null) {
              condition = deleted == null;
              if (!condition) {
                try {
                  PrepareDelete(executor, runId, deleted);
                  owner.RunCommand(executor, deleted);
                } catch (Exception) {
                  // With IgnoreDeleteErrors a failed delete batch is skipped, and the select for
                  // the same window still runs.
                  condition = replicateOptions.IgnoreDeleteErrors;
                  if (!condition) {
                    throw;
                  }
                }
              }

              PrepareSelect(executor, runId, select);
              // After the first batch, the freshly built options have their lowest bit cleared in
              // the schema and table flags, and in the operation flags unless RepeatCreate is set,
              // and Append is forced on. This must follow PrepareSelect, because PrepareSelect
              // rebuilds the options on each pass.
              condition = !continued;
              if (!condition) {
                condition = executor.Options.RepeatCreate;
                if (!condition) {
                  executor.Options.OperationFlags &= -2;
                }

                executor.Options.SchemaFlags &= -2;
                executor.Options.TableFlags &= -2;
                executor.Options.Append = true;
              }

              upsertCount += owner.RunCommand(executor, select);
              // An error reported in the executor's result row is turned into an exception, so the
              // catch below records status "E" for this window.
              condition = StringUtil.IsNullOrEmpty(select.resultMessage);
              if (!condition) {
                throw new Exception(select.resultMessage);
              }

              condition = owner.replicationState == null;
              if (!condition) {
                // Status is written after every batch, so a later failure still leaves the bounds
                // of completed windows recorded.
                owner.UpdateStatus(Command, upsertCount, select.affectedCount, runStart, select.upperBound, select.resultDate, select.resultMessage, keyColumn);
              }

              condition = window.AdvanceWindow();
              if (!condition) {
                break;
              }

              // A new select and deleted-rows command are built for the advanced window, and
              // runStart is refreshed so each batch's status uses its own start.
              select = CreateSelectCommand(window, parameters);
              condition = !hasStatus;
              if (!condition) {
                deleted = CreateDeletedCommand(window);
              }

              runStart = TimeValueBox.Now();
              continued = true;
            }
          } catch (Exception ex) {
            // The failing window's message is stored and written as an error status before
            // rethrowing; nothing is written when status is disabled.
            condition = !(select != null && owner.replicationState != null);
            if (!condition) {
              select.resultMessage = StringUtil.GetMessage(ex);
              owner.UpdateStatus(Command, upsertCount, select.affectedCount, runStart, select.upperBound, select.resultDate, select.resultMessage, keyColumn);
            }

            throw;
          } finally {
            // Release errors are swallowed so they cannot replace the original outcome.
            try {
              executor.Release();
            } catch (Exception) {
            }
          }
          var total = upsertCount;
          return total;
        }
      }
      /// <summary>
      /// Drops catalog and schema unless the matching include option is set, so by default the
      /// source is addressed by name alone.
      /// </summary>
      protected TableInfo NormalizeTable(TableInfo table) {
        string catalog = null;
        string schema = null;
        var condition = !OperationRegistry.OptionMap.GetBool(ConnectionOption.ReplicateIncludeCatalog, false);
        if (!condition) {
          catalog = table.GetCatalog();
        }

        condition = !OperationRegistry.OptionMap.GetBool(ConnectionOption.ReplicateIncludeSchema, false);
        if (!condition) {
          schema = table.GetSchema();
        }

        var result = new TableInfo(catalog, schema, table.GetName());
        return result;
      }
      /// <summary>
      /// Applies UpperCase or LowerCase (upper wins) to output aliases and leaves the underlying
      /// names untouched. A plain column without an alias gets its cased name as alias, e.g. name
      /// gets alias NAME. Aggregates and ColumnExpr nodes change only if they have an alias, and *
      /// projections are left alone.
      /// </summary>
      protected Expression NormalizeColumn(Expression column) {
        bool upper = replicateOptions.UpperCase;
        bool lower = replicateOptions.LowerCase;
        var condition = !upper && !lower;
        if (!condition) {
          condition = !(column is ColumnExpression) || column is ProjectionClause;
          if (!condition) {
            string alias = column.GetName();
            condition = !column.HasAlias();
            if (!condition) {
              alias = column.GetAlias();
            }

            alias = ApplyCase(alias, upper, lower);
            column = new ColumnExpression(column.GetTable(), column.GetName(), alias, column.GetTypeInfo(), true);
          } else {
            condition = !(column is AggregateTerm);
            if (!condition) {
              var aggregate = (AggregateTerm) column;
              condition = !aggregate.HasAlias();
              if (!condition) {
                string alias = ApplyCase(column.GetAlias(), upper, lower);
                column = new AggregateTerm(aggregate.GetName(), alias, aggregate.GetArguments(), true, aggregate.GetWindow());
              }
            } else {
              condition = !(column is ColumnExpr);
              if (!condition) {
                var named = (ColumnExpr) column;
                condition = !named.HasAlias();
                if (!condition) {
                  string alias = ApplyCase(column.GetAlias(), upper, lower);
                  column = new ColumnExpr(alias, (BoolConstant) named.GetValue());
                }
              }
            }
          }
        }

        var result = column;
        return result;
      }
      /// <summary>
      /// Cases catalog, schema and name alike; without either option the same instance is returned.
      /// </summary>
      protected TableInfo NormalizeTableName(TableInfo table) {
        bool upper = replicateOptions.UpperCase;
        bool lower = replicateOptions.LowerCase;
        var condition = !upper && !lower;
        TableInfo result;
        if (!condition) {
          var catalog = ApplyCase(table.GetCatalog(), upper, lower);
          var schema = ApplyCase(table.GetSchema(), upper, lower);
          var name = ApplyCase(table.GetName(), upper, lower);
          result = new TableInfo(catalog, schema, name);
        } else {
          result = table;
        }

        return result;
      }
      /// <summary>
      /// Incremental loading needs a key column and the Incremental option unset; a set Incremental
      /// option turns it off. A join of more than one table is always incremental. A single table
      /// with no last record time is loaded in full when it appears in the ReplicateFullTables
      /// list; the name is compared in lower case.
      /// </summary>
      private bool SupportsIncremental(TimeValueBox lastRecordTime) {
        bool condition = !replicateOptions.Incremental;
        if (!condition) {
          bool result = false;
          return result;
        } else {
          var key = this.GetKeyColumn();
          condition = !(key == ReplicateCommand.NoKeyColumn);
          if (!condition) {
            var result = false;
            return result;
          } else {
            // A join of one table, or a source that is not a join, falls through to the full-table
            // check.
            var source = GetSourceReference();
            condition = !(source is JoinStatement);
            if (!condition) {
              condition = ((JoinStatement) source).GetTables().GetCount() <= 1;
              if (!condition) {
                var result = true;
                return result;
              }
            }

            condition = !(lastRecordTime == null);
            if (!condition) {
              var table = source.GetTable();
              var tableName = table.GetName().ToLower();
              var fullTables = OperationRegistry.OptionMap.GetList(ConnectionOption.ReplicateFullTables);
              condition = fullTables == null;
              if (!condition) {
                var names = fullTables;
                var index = 0;
                while (index < names.Length) {
                  var name = names[index];
                  condition = !name.ToLower().Equals(tableName);
                  if (!condition) {
                    var result = false;
                    return result;
                  }

                  index += 1;
                }
              }
            }

            var supported = true;
            return supported;
          }
        }
      }
      private CommandDescriptor CreateSelectCommand(StartWindow window, ExecutionContext parameters) {
        var condition = GetSourceReference().GetColumns().GetCount() != 0;
        if (!condition) {
          CommandDescriptor none = null;
          return none;
        } else {
          CacheStatement statement = new CacheStatement((EmptyDialect) null);
          statement.SetTable(GetDestinationTable());
          DbObject source = (DbObject) GetSourceReference().Clone();
          Expression key = this.GetKeyColumn();
          condition = key == ReplicateCommand.NoKeyColumn;
          if (!condition) {
            // A user WHERE condition on the key column would clash with the window bounds, so it
            // is rejected before any data moves.
            CheckWhereClause(GetSourceReference().GetWhere(), key.GetName());
            condition = window.startValue == null;
            if (!condition) {
              source.AddCondition(new ComparisonNode((Expr) key, window.startKind, new BoolConstant("@replparam1")));
              condition = window.endValue == null;
              if (!condition) {
                // An upper bound is added only when a lower bound exists, which matches
                // BuildParameters: it binds replparam2 only together with replparam1.
                source.AddCondition(new ComparisonNode((Expr) key, window.endKind, new BoolConstant("@replparam2")));
              }
            }
          }

          statement.SetSource(source);
          SqlDialect dialect = SqlDialect.Create();
          dialect.Write(statement);
          var query = CommandParameter.Parse(dialect.GetText());
          CommandDescriptor descriptor = new CommandDescriptor(query, window.startValue, window.endValue, parameters);
          return descriptor;
        }
      }
      /// <summary>
      /// Builds the command that fetches rows deleted at the source within the window. It returns
      /// null unless the connection supports GetDeleted, the window has a start, deletes are not
      /// skipped, the table is not dropped or truncated, a key and a single source table exist, and
      /// the table entry does not mark SupportGetDeleted false. A missing property counts as
      /// supported.
      /// </summary>
      private CommandDescriptor CreateDeletedCommand(StartWindow window) {
        bool condition = OperationRegistry.OptionMap.GetBool(ConnectionOption.SupportsGetDeleted, false);
        if (!condition) {
          CommandDescriptor none = null;
          return none;
        } else {
          condition = !(window.startValue == null);
          if (!condition) {
            CommandDescriptor none = null;
            return none;
          } else {
            condition = !replicateOptions.SkipDeleted && !StringUtil.EqualsIgnoreCase(replicateOptions.DeleteMode, "SkipDelete") && !replicateOptions.DropTable && !replicateOptions.TruncateTable;
            if (!condition) {
              // The skip message is logged only when deletes were skipped by option, not when drop
              // or truncate caused the skip.
              condition = !replicateOptions.SkipDeleted && !StringUtil.EqualsIgnoreCase(replicateOptions.DeleteMode, "SkipDelete") || targetLog == null;
              if (!condition) {
                targetLog.WriteEntry(2, "[" + owner.Connection.GetId() + "|Q-Id]\t[META|Cache ] ", "The GetDeleted is skipped because the user specifies SKIP_DELETED or the destination provider doesn't support delete operation at all.", "META", "Cache ");
              }

              CommandDescriptor none = null;
              return none;
            } else {
              var key = this.GetKeyColumn();
              condition = !(key == ReplicateCommand.NoKeyColumn);
              if (!condition) {
                CommandDescriptor none = null;
                return none;
              } else {
                TableInfo table = GetSourceTable();
                condition = !(table == null);
                if (!condition) {
                  CommandDescriptor none = null;
                  return none;
                } else {
                  ITableEntry entry = owner.FindTable(table);
                  condition = entry == null || StringUtil.ToBool(entry.GetProperty("SupportGetDeleted"), true);
                  if (!condition) {
                    CommandDescriptor none = null;
                    return none;
                  } else {
                    // An aliased table is rebuilt without its alias for the deleted-rows query.
                    condition = !table.HasAlias();
                    if (!condition) {
                      table = new TableInfo(table.GetCatalog(), table.GetSchema(), table.GetName());
                    }

                    var deletedQuery = new DeletedRowsQuery((EmptyDialect) null);
                    deletedQuery.SetTable(table);
                    deletedQuery.SetWhere(new ComparisonNode((Expr) key, window.startKind, new BoolConstant("@replparam1")));
                    condition = window.endValue == null;
                    if (!condition) {
                      deletedQuery.AddCondition(new ComparisonNode((Expr) key, window.endKind, new BoolConstant("@replparam2")));
                    }

                    CacheStatement statement = new CacheStatement((EmptyDialect) null);
                    statement.SetTable(GetDestinationTable());
                    statement.SetSource(deletedQuery);
                    // No user parameters are passed, so BuildParameters adds only the window
                    // bounds.
                    var descriptor = new CommandDescriptor(CommandParameter.Parse(SqlDialect.Create().Render(statement)), window.startValue, window.endValue, null);
                    return descriptor;
                  }
                }
              }
            }
          }
        }
      }
      /// <summary>
      /// Initializes the shared executor again for the select batch, with the statement's filters
      /// and a fresh option set. Drop or truncate turns Append off for this pass, and Windowed is
      /// set when the window has an upper bound.
      /// </summary>
      private void PrepareSelect(CacheStatementExecutor executor, string runId, CommandDescriptor descriptor) {
        var condition = !(descriptor != null);
        if (!condition) {
          executor.Initialize(owner.Connection);
          executor.SetQuery(descriptor.command);
          executor.SetFilters(Command.GetFilters());
          executor.SetPosition(1);
          executor.SetColumnMapper(owner.Connection.GetColumnMapper());

          executor.SetDataAccess((IExecutionSource) owner.session);
          SyncOptions syncOptions = new SyncOptions();
          FillSyncOptions(syncOptions);
          condition = !replicateOptions.DropTable && !replicateOptions.TruncateTable;
          if (!condition) {
            syncOptions.Append = false;
          }

          syncOptions.RunId = runId;
          syncOptions.Windowed = descriptor.upperBound != null;
          executor.Options = syncOptions;
          executor.RefreshResultName();
        }
      }
      /// <summary>
      /// Works like PrepareSelect but sets no filters, replaces the operation flags with 4, and
      /// sets Windowed whatever the bounds.
      /// </summary>
      private void PrepareDelete(CacheStatementExecutor executor, string runId, CommandDescriptor descriptor) {
        var condition = !(descriptor != null);
        if (!condition) {
          executor.Initialize(owner.Connection);
          executor.SetQuery(descriptor.command);
          executor.SetPosition(1);
          executor.SetColumnMapper(owner.Connection.GetColumnMapper());

          executor.SetDataAccess((IExecutionSource) owner.session);
          SyncOptions syncOptions = new SyncOptions();
          FillSyncOptions(syncOptions);
          syncOptions.OperationFlags = 4;
          syncOptions.RunId = runId;
          syncOptions.Windowed = true;
          executor.Options = syncOptions;
          executor.RefreshResultName();
        }
      }
      /// <summary>
      /// Walks binary nodes and NOT nodes down to comparisons and checks both sides of each
      /// comparison; other node kinds are not inspected.
      /// </summary>
      private void CheckWhereClause(Expr node, string keyName) {
        var condition = !(node != null);
        if (!condition) {
          condition = !(node is BinaryNode);
          if (!condition) {
            BinaryNode binary = (BinaryNode) node;
            CheckWhereClause(binary.GetLeft(), keyName);
            CheckWhereClause(binary.GetRight(), keyName);
          } else {
            condition = !(node is NotExpr);
            if (!condition) {
              NotExpr negation = (NotExpr) node;
              CheckWhereClause(negation.GetOperand(), keyName);
            } else {
              condition = !(node is ComparisonNode);
              if (!condition) {
                ComparisonNode comparison = (ComparisonNode) node;
                CheckOperand(comparison.GetLeft(), keyName);
                CheckOperand(comparison.GetRight(), keyName);
              }
            }
          }
        }
      }
      /// <summary>
      /// Fails only when an operand is an Expression whose name equals the key column, compared
      /// case-insensitively.
      /// </summary>
      private void CheckOperand(Expr operand, string keyName) {
        var allowed = operand == null || !(operand is Expression) || !StringUtil.EqualsIgnoreCase(((Expression) operand).GetName(), keyName);
        if (!allowed) {
          var category = "ReplicationException";
          var format = "The column [{0}] is not allowed in the WHERE clause of a replication";
          var args = new object[1];
          args[0] = keyName;
          throw ErrorFactory2.Create(category, format, args);
        }
      }
      /// <summary>
      /// Maps replicate options onto executor options. Schema flags are 59 when DropTable is set
      /// (with or without AlterSchema), 58 for AlterSchema alone, and 0 otherwise. Table flags
      /// combine bit 1 for truncate without drop, 2 for AlterIndexes and 4 for AlterKeys; for
      /// example, TruncateTable with AlterKeys gives 5.
      /// </summary>
      private void FillSyncOptions(SyncOptions syncOptions) {
        ReplicateOptions settings = replicateOptions;
        syncOptions.OperationFlags = 3;
        bool condition = settings.AlterSchema && settings.DropTable;
        int index;
        if (!condition) {
          condition = settings.AlterSchema && !settings.DropTable;
          if (!condition) {
            condition = !settings.AlterSchema && settings.DropTable;
            if (!condition) {
              syncOptions.SchemaFlags = 0;
            } else {
              syncOptions.SchemaFlags = 59;
            }
          } else {
            syncOptions.SchemaFlags = 58;
          }
        } else {
          syncOptions.SchemaFlags = 59;
        }

        syncOptions.TableFlags = 0;
        condition = !(settings.TruncateTable && !settings.DropTable);
        if (!condition) {
          syncOptions.TableFlags |= 1;
        }

        condition = !settings.AlterIndexes;
        if (!condition) {
          syncOptions.TableFlags |= 2;
        }

        condition = !settings.AlterKeys;
        if (!condition) {
          syncOptions.TableFlags |= 4;
        }

        // NameCase is 1 for UpperCase, 2 for LowerCase and 0 otherwise; UpperCase wins when both
        // are set.
        condition = !settings.UpperCase;
        if (!condition) {
          syncOptions.NameCase = 1;
        } else {
          condition = !settings.LowerCase;
          if (!condition) {
            syncOptions.NameCase = 2;
          } else {
            syncOptions.NameCase = 0;
          }
        }

        // Any DATA_TRUNCATE entry, in any letter case, sets bit 1 of IgnoreFlags; other entries
        // are not mapped.
        condition = settings.IgnoreErrorTypes == null;
        if (!condition) {
          for (index = 0; index < settings.IgnoreErrorTypes.Length; index++) {
            condition = !StringUtil.EqualsIgnoreCase(settings.IgnoreErrorTypes[index], "DATA_TRUNCATE");
            if (!condition) {
              syncOptions.IgnoreFlags |= 1;
            }
          }
        }

        // Upsert maps to insert mode 0, and plain inserts to 1.
        syncOptions.InsertMode = settings.UseUpsert ? 0 : 1;
        syncOptions.BatchSize = settings.BatchSize;
        syncOptions.Preview = false;
        syncOptions.MaxRetries = settings.MaxRetries;
        syncOptions.RetryInterval = settings.RetryInterval;
        syncOptions.Replicating = true;
        syncOptions.Append = true;
        syncOptions.CacheSchema = settings.CacheSchema;
        syncOptions.CacheConnection = settings.CacheConnection;
        // Keyless targets pass a null key column to the executor.
        string key = GetKeyColumn() == ReplicateCommand.NoKeyColumn ? null : GetKeyColumn().GetName();
        syncOptions.KeyColumn = key;
        syncOptions.ColumnMap = settings.ColumnMap;
        // RunId is cleared here; PrepareSelect and PrepareDelete set the real one afterwards.
        syncOptions.RunId = null;
        syncOptions.StopOnError = !settings.AllowErrors;
        syncOptions.TempTableName = settings.TempTableName;
        syncOptions.BatchMode = settings.BatchMode;
        syncOptions.Script = settings.Script;
        syncOptions.ScriptAfter = settings.ScriptAfter;
        syncOptions.Metadata = settings.Metadata;
        syncOptions.DeleteMode = settings.DeleteMode;
        syncOptions.RepeatCreate = settings.RepeatCreate;
      }
      /// <summary>
      /// Null or empty names are returned unchanged; upper takes precedence over lower.
      /// </summary>
      private string ApplyCase(string name, bool upper, bool lower) {
        string value = name;
        var condition = !StringUtil.IsNullOrEmpty(name);
        string result;
        if (!condition) {
          result = name;
        } else {
          condition = !upper;
          if (!condition) {
            result = value.ToUpper();
          } else {
            condition = !lower;
            if (!condition) {
              result = value.ToLower();
            } else {
              result = value;
            }
          }
        }

        return result;
      }
      /// <summary>
      /// The current window of one target: lower and upper bound values plus their comparison
      /// operators, which start as &gt; for the lower bound and &lt;= for the upper.
      /// </summary>
      private sealed class StartWindow {
        private ReplicationTarget target;
        public TimeValueBox startValue;
        public TimeValueBox endValue;
        public CompareOp startKind;
        public CompareOp endKind;
        /// <summary>
        /// Non-incremental targets keep both bounds null, which gives one pass without bounds and
        /// no deleted-rows command. Otherwise the start is the last record time (exclusive), or
        /// else the statement start date or the initial start date (inclusive, &gt;=), and the end
        /// comes from GetIntervalEnd.
        /// </summary>
        public StartWindow(ReplicationTarget target, TimeValueBox lastRecordTime) {
          this.target = target;
          startKind = CompareOp.GreaterThan;
          endKind = CompareOp.LessThanOrEqual;
          bool condition = !target.SupportsIncremental(lastRecordTime);
          if (!condition) {
            startValue = lastRecordTime;
            condition = !(startValue == null);
            if (!condition) {
              startKind = CompareOp.GreaterThanOrEqual;
              startValue = target.owner.GetStartDate(target);
            }

            condition = !(startValue == null);
            if (!condition) {
              startValue = target.owner.GetInitialStartDate(target);
            }

            condition = startValue == null;
            if (!condition) {
              endValue = target.owner.GetIntervalEnd(startValue, target.replicateOptions.GetInterval());
            }
          }
        }
        /// <summary>
        /// Returns false when there is no upper bound, so open windows run once, or when the end
        /// has reached endDate. Otherwise the old end becomes an exclusive start and a new end is
        /// computed. Example: a window ending at 8 with endDate 10 is followed by the window (8,
        /// 10]; after it, 10 is not before 10 and the loop stops.
        /// </summary>
        public bool AdvanceWindow() {
          var condition = !(endValue == null);
          bool advanced;
          if (!condition) {
            advanced = false;
          } else {
            condition = endValue == null || target.owner.endDate == null;
            if (!condition) {
              condition = endValue.CompareTo(target.owner.endDate) < 0;
              if (!condition) {
                var finished = false;
                return finished;
              }
            }

            startValue = endValue;
            condition = startValue == null;
            if (!condition) {
              startKind = CompareOp.GreaterThan;
              endValue = target.owner.GetIntervalEnd(startValue, target.replicateOptions.GetInterval());
            }

            advanced = true;
          }

          return advanced;
        }
      }
    }
    /// <summary>
    /// Replicates one table. Its Command is a new plan on that table carrying the statement's
    /// options and filters, so status is stored per table.
    /// </summary>
    internal sealed class TableTarget : ReplicationTarget {
      private ColumnMetadataCollection columns;
      private JoinStatement query;
      public TableTarget(ReplicateCommand command, TableInfo table) : base(command, table) {
        Command = new QueryPlan((EmptyDialect) null);
        Command.SetTable(table);
        Command.SetOptions(command.GetQuery().GetPlan().GetOptions());
        Command.SetFilters(command.GetQuery().GetPlan().GetFilters());
      }
      /// <summary>
      /// Loads metadata, drops pseudo columns, and selects the remaining normalized columns from
      /// the normalized source table. The destination is the bare table name in the configured
      /// case. base.Reset runs last and clears the cached key so it is rebuilt from this metadata.
      /// </summary>
      public override void Reset() {
        columns = owner.GetColumns(Table);
        SourceTable = NormalizeTable(Table);
        filters = new NodeList <Expression>();
        foreach (var column in columns.GetAllColumns()) {
          bool pseudo = StringUtil.ToBool(column.GetProperty("IsPseudoColumn"), false);
          if (!pseudo) {
            filters.Add(NormalizeColumn(new ColumnExpression(NormalizeTable(Table), column.GetName())));
          }
        }

        query = new JoinStatement((EmptyDialect) null);
        query.SetTable(SourceTable);
        query.SetColumns(filters);
        destinationTable = NormalizeTableName(new TableInfo(Table.GetName()));
        base.Reset();
      }
      /// <summary>
      /// Removes a matching column (case-insensitive) from the select list; an unknown name is
      /// ignored.
      /// </summary>
      public override void RemoveKeyColumn(string name) {
        Expression column = FindColumn(name);
        var condition = column == null;
        if (!condition) {
          filters.Remove(column);
        }
      }
      public override TableInfo GetSourceTable() {
        var table = SourceTable;
        return table;
      }
      public override DbObject GetSourceReference() {
        DbObject source = query;
        return source;
      }
      public override TableInfo GetDestinationTable() {
        var table = destinationTable;
        return table;
      }
      /// <summary>
      /// Computed once after each Reset: the first replicate candidate that exists in the table's
      /// metadata becomes the key. If none exists, the NoKeyColumn marker is cached.
      /// </summary>
      public override Expression GetKeyColumn() {
        string[] candidates;
        ColumnMetadataCollection metadata;
        bool condition = !(keyColumn == null);
        Expression result;
        if (!condition) {
          candidates = DbUtilities.GetReplicateColumns((IResultSource) owner.Connection, Table, owner.logger);
          metadata = GetColumnInfo(null);
          foreach (var name in candidates) {
            condition = !metadata.ContainsColumn(name);
            if (!condition) {
              keyColumn = new ColumnExpression(name);
              break;
            }
          }

          condition = !(keyColumn == null);
          if (!condition) {
            keyColumn = NoKeyColumn;
          }
        }

        result = keyColumn;
        return result;
      }
      /// <summary>
      /// The table argument is ignored, since a single-table target has one metadata set.
      /// </summary>
      protected override ColumnMetadataCollection GetColumnInfo(TableInfo table) {
        var result = columns;
        return result;
      }
      private Expression FindColumn(string name) {
        foreach (Expression column in filters) {
          bool condition = !StringUtil.EqualsIgnoreCase(name, column.GetName());
          if (!condition) {
            var match = column;
            return match;
          }
        }

        return null;
      }
    }
    /// <summary>
    /// Replicates an arbitrary query; it serves subqueries and prefixed tables, and its destination
    /// comes from Command's table.
    /// </summary>
    internal sealed class QueryTarget : ReplicationTarget {
      private DbObject query;
      private SyncHashtable <string, ColumnMetadataCollection> columnsByTable;
      public QueryTarget(ReplicateCommand command, string name, DbObject query) : base(command, new TableInfo(name)) {
        this.query = query;
      }
      /// <summary>
      /// Loads metadata for every table the query references and builds normalized clones of its
      /// columns; the query itself is not altered here.
      /// </summary>
      public override void Reset() {
        this.columnsByTable = owner.GetColumnsByTable(query);
        filters = new NodeList <Expression>();
        foreach (Expression column in query.GetColumns()) {
          filters.Add(NormalizeColumn((Expression) column.Clone()));
        }

        destinationTable = NormalizeTableName(Command.GetTable());
        base.Reset();
      }
      /// <summary>
      /// Include columns have no effect on query targets.
      /// </summary>
      public override void RemoveKeyColumn(string name) {
      }
      /// <summary>
      /// A join over several tables has no single source table, so this returns null and
      /// CreateDeletedCommand skips deleted rows for it.
      /// </summary>
      public override TableInfo GetSourceTable() {
        bool condition = !(query is JoinStatement);
        NodeList <TableInfo> tables;
        if (!condition) {
          tables = ((JoinStatement) query).GetTables();
          condition = tables.GetCount() <= 1;
          if (!condition) {
            TableInfo none = null;
            return none;
          }
        }

        var table = query.GetTable();
        return table;
      }
      public override DbObject GetSourceReference() {
        DbObject source = query;
        return source;
      }
      public override TableInfo GetDestinationTable() {
        var table = destinationTable;
        return table;
      }
      /// <summary>
      /// Searches each referenced table's replicate candidates in that table's metadata. For the
      /// first candidate present, a pseudo column is used by its metadata name. Otherwise the
      /// query's select list is searched for it by the table alias and its output name is used;
      /// failing that, a * projection covering the table still allows the metadata name. Names are
      /// table-qualified only when the join has several tables, and the break ends the candidate
      /// search for the current table.
      /// </summary>
      public override Expression GetKeyColumn() {
        NodeList <TableInfo> tables;
        DbObject source;
        bool condition = !(keyColumn == null);
        bool pseudo;
        Expression match;
        string[] candidates;
        ColumnMetadataCollection metadata;
        if (!condition) {
          source = GetSourceReference();
          condition = !(source is JoinStatement);
          if (!condition) {
            tables = ((JoinStatement) source).GetTables();
          } else {
            tables = new NodeList <TableInfo>();
            tables.Add(source.GetTable());
          }

          foreach (TableInfo table in tables) {
            candidates = DbUtilities.GetReplicateColumns((IResultSource) owner.Connection, table, targetLog);
            metadata = GetColumnInfo(table);
            foreach (string name in candidates) {
              condition = !metadata.ContainsColumn(name);
              if (!condition) {
                pseudo = false;
                try {
                  pseudo = StringUtil.ToBool(metadata.GetProperty(name, "IsPseudoColumn"), false);
                } catch (Exception ex) {
                  condition = targetLog == null;
                  if (!condition) {
                    targetLog.WriteLine(2, "[" + owner.Connection.GetId() + "|Q-Id]\t[SQL |Transc] ", StringUtil.GetMessage(ex));
                  }
                }

                condition = !pseudo;
                if (!condition) {
                  try {
                    string columnName = metadata.GetColumnNameByName(name);
                    keyColumn = new ColumnExpression(tables.GetCount() > 1 ? table : null, columnName);
                  } catch (CdcException ex) {
                    condition = targetLog == null;
                    if (!condition) {
                      targetLog.WriteLine(2, "[" + owner.Connection.GetId() + "|Q-Id]\t[SQL |Transc] ", StringUtil.GetMessage(ex));
                    }
                  }
                } else {
                  match = source.FindColumn(table.GetAlias(), name);
                  condition = !(match != null);
                  if (!condition) {
                    keyColumn = new ColumnExpression(match.GetName());
                  } else {
                    condition = !SelectsAllFrom(source, table);
                    if (!condition) {
                      try {
                        string columnName = metadata.GetColumnNameByName(name);
                        keyColumn = new ColumnExpression(tables.GetCount() > 1 ? table : null, columnName);
                      } catch (CdcException ex) {
                        condition = targetLog == null;
                        if (!condition) {
                          targetLog.WriteLine(2, "[" + owner.Connection.GetId() + "|Q-Id]\t[SQL |Transc] ", StringUtil.GetMessage(ex));
                        }
                      }
                    }
                  }
                }

                break;
              }
            }
          }

          condition = !(keyColumn == null);
          if (!condition) {
            keyColumn = NoKeyColumn;
          }
        }

        var result = keyColumn;
        return result;
      }
      /// <summary>
      /// Looks up by lowercased table name; null when the table was not loaded.
      /// </summary>
      protected override ColumnMetadataCollection GetColumnInfo(TableInfo table) {
        var key = table.GetName().ToLower();
        bool condition = !this.columnsByTable.ContainsKey(key);
        ColumnMetadataCollection result;
        if (!condition) {
          result = this.columnsByTable.Get(key);
        } else {
          result = null;
        }

        return result;
      }
      /// <summary>
      /// True when the select list has an unqualified *, or a qualified * whose table resolves to
      /// the given table's name.
      /// </summary>
      private bool SelectsAllFrom(DbObject source, TableInfo table) {
        TableInfo columnTable;
        TableInfo resolved;
        foreach (Expression column in source.GetColumns()) {
          bool condition = !(column is ProjectionClause);
          if (!condition) {
            columnTable = column.GetTable();
            condition = !(columnTable == null);
            if (!condition) {
              return true;
            }

            resolved = source.ResolveTable(columnTable.GetName());
            condition = !StringUtil.EqualsIgnoreCase(resolved.GetName(), table.GetName());
            if (!condition) {
              return true;
            }
          }
        }

        return false;
      }
    }
    /// <summary>
    /// One executable batch: SQL text, window bounds and user parameters, plus result fields that
    /// RunCommand fills from the executor's status row.
    /// </summary>
    internal sealed class CommandDescriptor {
      public readonly CommandParameter command;
      public readonly TimeValueBox lowerBound;
      public readonly TimeValueBox upperBound;
      public TimeValueBox resultDate;
      public int affectedCount;
      public string resultMessage;
      public ExecutionContext parameters;
      public CommandDescriptor(CommandParameter command, TimeValueBox lowerBound, TimeValueBox upperBound, ExecutionContext parameters) {
        this.command = command;
        this.lowerBound = lowerBound;
        this.upperBound = upperBound;
        resultDate = null;
        affectedCount = 0;
        resultMessage = null;
        this.parameters = parameters;
      }
      /// <summary>
      /// Copies user parameters first, then binds replparam1 to the lower bound and, only together
      /// with it, replparam2 to the upper bound; with no bounds, no extra parameters are added.
      /// </summary>
      public ExecutionContext BuildParameters() {
        ExecutionContext built = new ExecutionContext();
        bool condition = parameters == null;
        if (!condition) {
          foreach (var parameter in parameters) {
            built.Add(parameter);
          }
        }

        condition = lowerBound == null;
        if (!condition) {
          built.Add(new IParameterItem("replparam1", 6, (object) lowerBound));
          condition = upperBound == null;
          if (!condition) {
            built.Add(new IParameterItem("replparam2", 6, (object) upperBound));
          }
        }

        ExecutionContext result = built;
        return result;
      }
    }
    /// <summary>
    /// Reads the executor's status row by column name; absent columns or values leave the defaults
    /// of null time, zero rows and null error.
    /// </summary>
    internal sealed class ResultReader {
      public TimeValueBox lastRecordTime;
      public int affectedRows;
      public string lastError;
      private DataReader reader;
      public ResultReader(DataReader reader) {
        this.reader = reader;
      }
      public void ReadValues() {
        bool condition = !reader.HasRows();
        if (!condition) {
          // Columns are located by name, so the status row may come in any column order.
          ColumnMetadataCollection columns = new ColumnMetadataCollection(reader.GetColumns());
          int index = columns.IndexOfColumnByName("LAST_RECORD_MAX_TIME", null);
          condition = !(index > -1);
          if (!condition) {
            // Only DateTime or TimeValueBox values are taken as the last record time.
            object value = reader.GetMappedValue(index, 6);
            condition = value == null;
            if (!condition) {
              condition = !(value is DateTime);
              if (!condition) {
                lastRecordTime = new TimeValueBox((DateTime) value);
              } else {
                condition = !(value is TimeValueBox);
                if (!condition) {
                  lastRecordTime = (TimeValueBox) value;
                }
              }
            }
          }

          index = columns.IndexOfColumnByName("AFFECTED_ROWS", null);
          condition = !(index > -1);
          if (!condition) {
            object count = reader.GetMappedValue(index, 11);
            condition = !(count != null);
            if (!condition) {
              this.affectedRows = (int) count;
            }
          }

          index = columns.IndexOfColumnByName("LAST_ERROR_MESSAGE", null);
          condition = !(index > -1);
          if (!condition) {
            lastError = (string) reader.GetMappedValue(index, 16);
          }
        }
      }
    }
  }
}
#pragma warning restore 618

/*
 * Drives replication of source tables, views or one query into a cache through CacheStatement
 * batches, and keeps a status row for each target table. PrepareCache builds one TableReplicator
 * per source and opens the driver and status connections. CreateResult then takes an exclusive
 * lock on each target table and calls Replicate. Replicate reads the saved status and may replay
 * deleted rows. It then runs one or more batches bounded on a time-check column, saving a status
 * row after each one. Each batch returns one summary row that ReplicationResultReader reads, and
 * SyncStatusRecord stores those results in a status table it creates or extends when needed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Reflection;

namespace DataProvider {
   /// <summary>
   /// Runs a REPLICATE request. Initialize parses the options, PrepareCache sets up the replicators
   /// and connections, CreateResult runs them, and ProcessResult logs the totals. Release closes
   /// what PrepareCache opened.
   /// </summary>
   internal sealed class ReplicateCommand : StatementBase {
      /// <summary>
      /// Base for one source to replicate. Subclasses supply the source query, target table and
      /// time-check key column, and this class turns them into status-aware range plans and runs
      /// them. Reset must run before Replicate, because it fills currentTable, the column list and
      /// the cleared key column that the planning methods read.
      /// </summary>
      internal abstract class TableReplicator {

         /// <summary>
         /// Table as named in the REPLICATE request. FindReplicator matches exclusions and column
         /// lists against it.
         /// </summary>
         public TableRef table;

         /// <summary>
         /// Qualified form of table, used as the FROM table. Only SimpleTableSource sets it, in
         /// Reset.
         /// </summary>
         protected TableRef sourceTable;

         /// <summary>
         /// Target table in the cache, rebuilt in Reset from the bare name of table, so its catalog
         /// and schema are dropped.
         /// </summary>
         protected TableRef currentTable;

         /// <summary>
         /// Columns selected from the source. RemoveColumn edits this collection.
         /// </summary>
         protected Collection<ColumnDefinition> includedColumns;

         /// <summary>
         /// Command that owns this replicator. Status, intervals, batches and settings all go
         /// through it.
         /// </summary>
         protected ReplicateCommand owner;

         protected ILogger replicationLogger;

         protected CacheOptions settings;

         /// <summary>
         /// Rows reported by the batches of the last Replicate call, summed across its passes.
         /// </summary>
         protected int insertedCount;

         /// <summary>
         /// Row count returned by the delete step, kept apart from insertedCount.
         /// </summary>
         protected int updatedCount;

         /// <summary>
         /// Cached result of GetKeyColumn. Null means not yet looked up;
         /// ReplicateCommand.NoKeyColumn means no candidate column was found.
         /// </summary>
         protected ColumnDefinition keyColumn;

         /// <summary>
         /// Range query with both bounds. BuildNextPlan builds it once and reuses it for every
         /// later middle interval, since only the bound parameter values change between them.
         /// </summary>
         private CommandText rangeCommand;

         /// <summary>
         /// Takes a column out of the selected columns. QueryTableSource ignores the call.
         /// </summary>
         public abstract void RemoveColumn(string column);

         public abstract TableRef GetSourceTable();

         public abstract CacheScope GetSourceQuery();

         public abstract TableRef GetTargetTable();

         /// <summary>
         /// Must return ReplicateCommand.NoKeyColumn, which callers compare by reference, when the
         /// source has no time-check column.
         /// </summary>
         public abstract ColumnDefinition GetKeyColumn();

         /// <summary>
         /// Column set for a table. SimpleTableSource ignores the argument.
         /// </summary>
         protected abstract ScriptText GetSchema(TableRef reference);

         /// <summary>
         /// Reads the configuration logger from the owner's session and shares the owner's parsed
         /// options, so the owner's Initialize must already have run.
         /// </summary>
         protected TableReplicator(ReplicateCommand owner, TableRef table) {
            this.owner = owner;
            this.table = table;
            replicationLogger = ((StatementBase) this.owner).Session.GetConfiguration();
            settings = this.owner.settings;
         }

         public int GetInsertedCount() {
            return insertedCount;
         }

         public int GetUpdatedCount() {
            return updatedCount;
         }

         /// <summary>
         /// Subclasses fill their column data first and then call this. It clears the counts and
         /// the cached key column, so GetKeyColumn looks the column up again.
         /// </summary>
         public virtual void Reset() {
            currentTable = new TableRef(table.GetName());
            insertedCount = 0;
            updatedCount = 0;
            keyColumn = null;
         }

         /// <summary>
         /// Runs one full replication for this source and returns the inserted-or-updated count.
         /// The order is: load the saved status, skip when inside the tolerance window, run the
         /// delete plan, then run the initial plan and each following interval plan through one
         /// reused statement, saving a status row after every batch. A batch that reports an error
         /// message is turned into an exception, saved with status E and rethrown.
         /// </summary>
         public int Replicate(string replicateId) {
            insertedCount = 0;
            updatedCount = 0;
            TableRef target = GetTargetTable();
            // A status row that can't be read leaves lastModTime null. The initial plan then
            // starts from the configured start date or the source minimum.
            SyncStatusRecord status = owner.LoadStatus(target);
            DateFormatter lastModified = status.lastModTime;
            // ShouldReplicate compares the last run time with the tolerance, not the last modified
            // time.
            if (!owner.ShouldReplicate(status.lastRunTime)) {
               if (replicationLogger != null) {
                  replicationLogger.Log(2, "", "LastModifiedTime, '" + (status.lastModTime == null ? "" : status.lastRunTime.ToString()) + "' is within Cache Tolerance. Skipping Replicate command.");
               }

               return 0;
            }

            // Deletes run before the inserts and use the same saved modified time as their lower
            // bound. No delete plan is built on a first run, when that time is null.
            ReplicationPlan deletePlan = BuildDeletedPlan(lastModified);
            if (deletePlan != null) {
               // The delete count goes into updatedCount, which ProcessResult reports as rows
               // deleted.
               updatedCount = owner.ReplicateDeletes(replicateId, deletePlan);
            }

            ReplicationPlan plan = BuildInitialPlan(lastModified);
            // Taken before the batch runs and saved as LastRunTime. It is also saved as the
            // modified time when the batch returns no better value.
            DateFormatter runTime = DateFormatter.Now();
            CacheStatement statement = owner.CreateCacheStatement();
            statement.SetTransform(((StatementBase) owner).Session.GetQueryExecutor());
            // The first pass keeps the statement's table and load option flags as set. Later
            // passes clear one bit of each.
            ConfigureStatement(statement, replicateId, plan, true);
            try {
               // A null plan means the source query has no columns; the loop is skipped and no
               // status row is saved.
               while (plan != null) {
                  insertedCount += owner.ReplicateBatch(statement, plan);
                  // An error reported in the result row is raised, so the catch below records it
                  // and no further passes run.
                  if (!NameUtil.IsEmpty(plan.error)) {
                     throw new System.Exception(plan.error);
                  }

                  // Saved after each pass, so a failure in a later interval keeps the progress of
                  // the earlier ones.
                  owner.SaveStatus(target, plan, insertedCount, runTime);
                  if (plan.needsSecondPass) {
                     // The next interval starts at this plan's end date.
                     plan = BuildNextPlan(plan);
                     runTime = DateFormatter.Now();
                     ConfigureStatement(statement, replicateId, plan, false);
                  }
                  else {
                     break;
                  }
               }
            }
            catch (System.Exception e) {
               // The error text is stored on the failing plan, so SaveStatus writes status E with
               // that text instead of a new modified time.
               plan.error = NameUtil.GetMessage(e);
               owner.SaveStatus(target, plan, insertedCount, runTime);
               throw e;
            }
            finally {
               // Release errors are swallowed so they can't hide the result or the original
               // exception.
               try {
                  statement.Release();
               } catch (System.Exception) { }
            }

            return insertedCount;
         }

         /// <summary>
         /// Keeps the catalog and schema only when the QualifyCatalog and QualifySchema settings
         /// are on; both default to off. For example, a table with catalog C, schema S and name T
         /// becomes plain T by default, and S.T when only QualifySchema is on.
         /// </summary>
         protected TableRef QualifyTable(TableRef reference) {
            string catalog = null;
            string schema = null;
            if (ProviderBootstrap.Settings.GetBool(ConfigKey.QualifyCatalog, false)) {
               catalog = reference.GetCatalog();
            }

            if (ProviderBootstrap.Settings.GetBool(ConfigKey.QualifySchema, false)) {
               schema = reference.GetSchema();
            }

            return new TableRef(catalog, schema, reference.GetName());
         }

         /// <summary>
         /// Decides whether the initial plan may start at a start date or source minimum and be
         /// split into intervals. No key column gives false. A select over more than one table
         /// gives true without checking the full-replicate list. Otherwise the source table name is
         /// compared, ignoring case, with the FullReplicateTables list, and a match gives false.
         /// </summary>
         private bool SupportsIncremental() {
            ColumnDefinition column = GetKeyColumn();
            if (column == ReplicateCommand.NoKeyColumn) {
               return false;
            }

            CacheScope query = GetSourceQuery();
            if (query is SelectStatement) {
               if (((SelectStatement) query).GetTables().Count() > 1) {
                  return true;
               }
            }

            TableRef source = query.GetTable();
            string name = source.GetName().ToLower();
            string[] fullTables = ProviderBootstrap.Settings.GetList(ConfigKey.FullReplicateTables);
            if (fullTables != null) {
               int index = 0;
               while (index < fullTables.Length) {
                  string fullTable = fullTables[index];
                  if (fullTable.ToLower().Equals(name)) {
                     return false;
                  }

                  index++;
               }
            }

            return true;
         }

         /// <summary>
         /// Builds the delete plan, or returns null when any precondition fails. The preconditions
         /// are a saved modified time, deleted rows enabled in both the provider settings and the
         /// options, a key column, and a single source table. The table's SupportGetDeleted
         /// property must also not be false; a missing property counts as true.
         /// </summary>
         private ReplicationPlan BuildDeletedPlan(DateFormatter lastModified) {
            if (lastModified == null) {
               return null;
            }

            if (!ProviderBootstrap.Settings.GetBool(ConfigKey.SupportsDeletedRows, false)) {
               return null;
            }

            if (!settings.DetectDeletes) {
               return null;
            }

            ColumnDefinition column = GetKeyColumn();
            if (column == ReplicateCommand.NoKeyColumn) {
               return null;
            }

            TableRef source = GetSourceTable();
            if (source == null) {
               return null;
            }

            // FindTableInfo throws when neither a table nor a view matches, so an unknown source
            // fails here.
            TableInfo info = owner.FindTableInfo(source);
            if (info != null && !NameUtil.ToBoolean(info.GetProperty("SupportGetDeleted"), true)) {
               return null;
            }

            // Built from the ticks, so the clamp below works on a separate value. The lower bound
            // is at most 28 days back: a saved time 40 days old becomes now minus 28 days, while
            // one 10 days old is kept.
            DateFormatter since = new DateFormatter(lastModified.GetTicks());
            DateFormatter limit = DateFormatter.Now();
            limit.AddDays(- 28);
            if (since.CompareTo(limit) < 0) {
               since = limit;
            }

            DeletedRowsQuery deleted = new DeletedRowsQuery((DialectOptions) null);
            deleted.SetTable(source);
            // The deleted-rows query uses key column > @p1, strictly greater, unlike the >= of the
            // insert ranges. BuildParameters binds @p1 to since.
            BinaryExpression condition = new BinaryExpression((TableSource) column, OperatorKind.GreaterThan, (TableSource) new BindingExpression("@p1"));
            deleted.SetWhere(condition);
            SqlDialect2 dialect = SqlDialect2.CreateDefault();
            CacheRequest request = new CacheRequest((DialectOptions) null);
            request.SetTable(GetTargetTable());
            request.SetQuery((CacheScope) deleted);
            dialect.ApplyTableReference(request);
            // No end date and no second pass, so BuildParameters binds only @p1.
            return new ReplicationPlan(CommandText.Parse(dialect.GetStatement()), since, null, false);
         }

         /// <summary>
         /// Builds the first batch. It picks the range start and an optional interval end, then
         /// adds the matching bounds on the key column to the source query's WHERE. Returns null
         /// when the source query selects no columns.
         /// </summary>
         private ReplicationPlan BuildInitialPlan(DateFormatter lastModified) {
            if (GetSourceQuery().GetColumns().Count() == 0) {
               return null;
            }

            DateFormatter rangeStart;
            DateFormatter rangeEnd = null;
            bool needsSecondPass = false;
            OperatorKind lowerOperator = OperatorKind.GreaterThanOrEqual;
            if (SupportsIncremental()) {
               // The first run has no saved time: it starts at ReplicateStartDate, or failing that
               // at the source minimum of the key column. Both use ">=", so the earliest rows are
               // read.
               if (lastModified == null) {
                  rangeStart = owner.GetStartDate(this);
                  if (rangeStart == null) {
                     rangeStart = owner.GetMinimumTime(this);
                  }
               }
               else {
                  // Later runs resume from the saved modified time. Because the bound is >=, rows
                  // stamped exactly at that time are read again.
                  rangeStart = lastModified;
               }

               // An interval end is used only when ReplicateInterval is positive and start plus
               // interval is still before the overall end date. For example, with an interval of 7
               // and an end date 20 units after the start, this pass covers start to start+7 and
               // needsSecondPass is set.
               if (rangeStart != null) {
                  DateFormatter intervalEnd = owner.AddInterval(rangeStart, settings.GetReplicateInterval());
                  if (intervalEnd != null) {
                     needsSecondPass = true;
                     rangeEnd = intervalEnd;
                  }
               }
            }
            else {
               // Without incremental support the range is bounded only below, by the saved time,
               // and there is never a second pass. With no key column, no bound is added at all.
               rangeStart = lastModified;
            }

            CacheRequest request = new CacheRequest((DialectOptions) null);
            request.SetTable(GetTargetTable());
            request.SetPageSize(settings.PageSize);
            CacheScope query = GetSourceQuery();
            JoinBase lower = null;
            JoinBase upper = null;
            ColumnDefinition column = GetKeyColumn();
            if (column != ReplicateCommand.NoKeyColumn) {
               // Throws if the user's WHERE already refers to the key column, because the code
               // adds its own bounds on that column.
               ValidateCondition(GetSourceQuery().GetWhere(), column.GetName());
               if (rangeStart != null) {
                  lower = new BinaryExpression((TableSource) column, lowerOperator, (TableSource) new BindingExpression("@p1"));
                  if (rangeEnd != null) {
                     upper = new BinaryExpression((TableSource) column, OperatorKind.LessThan, (TableSource) new BindingExpression("@p2"));
                  }
               }

               // The existing filter and the new bounds are joined with AND, with the user's
               // condition kept first.
               JoinBase where = query.GetWhere();
               if (lower != null && upper != null) {
                  if (where == null) {
                     where = new LogicalExpression(lower, LogicalKind.And, upper);
                  }
                  else {
                     where = new LogicalExpression(where, LogicalKind.And, new LogicalExpression(lower, LogicalKind.And, upper));
                  }
               }
               else if (lower != null) {
                  if (where == null) {
                     where = lower;
                  }
                  else {
                     where = new LogicalExpression(where, LogicalKind.And, lower);
                  }
               }
               else if (upper != null) {
                  if (where == null) {
                     where = upper;
                  }
                  else {
                     where = new LogicalExpression(where, LogicalKind.And, upper);
                  }
               }

               // Stored back on the replicator's own query object, so GetSourceQuery returns the
               // bounded query afterwards.
               query.SetWhere(where);
            }

            request.SetQuery(query);
            SqlDialect2 dialect = SqlDialect2.CreateDefault();
            dialect.ApplyTableReference(request);
            // The plan holds the parsed SQL text. Its bounds are filled in later by
            // BuildParameters as @p1 and @p2.
            CommandText command = CommandText.Parse(dialect.GetStatement());
            return new ReplicationPlan(command, rangeStart, rangeEnd, needsSecondPass);
         }

         /// <summary>
         /// Builds the plan for the interval after previous, or returns null when there is no key
         /// column or previous was the last. Continuing the example of 7 and 20: the second plan
         /// covers start+7 to start+14 with a further pass. The third starts at start+14, finds
         /// that start+21 passes the end date, and so keeps only the lower bound and ends the loop.
         /// </summary>
         private ReplicationPlan BuildNextPlan(ReplicationPlan previous) {
            ColumnDefinition column = GetKeyColumn();
            if (column == ReplicateCommand.NoKeyColumn) {
               return null;
            }

            if (!previous.needsSecondPass) {
               return null;
            }

            DateFormatter rangeStart = previous.endDate;
            DateFormatter intervalEnd = owner.AddInterval(rangeStart, settings.GetReplicateInterval());
            DateFormatter rangeEnd = null;
            bool needsSecondPass = false;
            if (intervalEnd != null) {
               needsSecondPass = true;
               rangeEnd = intervalEnd;
            }

            CommandText command;
            // With both bounds, the cached rangeCommand is used. With a lower bound only, as on
            // the last interval, a fresh query is built each time.
            if (rangeStart != null && rangeEnd != null) {
               if (rangeCommand == null) {
                  JoinBase lower = new BinaryExpression((TableSource) column, OperatorKind.GreaterThanOrEqual, (TableSource) new BindingExpression("@p1"));
                  JoinBase upper = new BinaryExpression((TableSource) column, OperatorKind.LessThan, (TableSource) new BindingExpression("@p2"));
                  rangeCommand = BuildRangeQuery(previous, new LogicalExpression(lower, LogicalKind.And, upper));
               }

               command = rangeCommand;
            }
            else if (rangeStart != null) {
               command = BuildRangeQuery(previous, new BinaryExpression((TableSource) column, OperatorKind.GreaterThanOrEqual, (TableSource) new BindingExpression("@p1")));
            }
            else {
               // Reached only when rangeStart is null, which gives a query with no WHERE.
               command = BuildRangeQuery(previous, null);
            }

            // With the convertdatetimetogmt session setting on, the bound values are converted to
            // UTC here. AddInterval has already compared the unconverted end with the end date.
            if (((StatementBase) owner).Session.GetBoolSetting("convertdatetimetogmt", false)) {
               if (rangeStart != null) {
                  rangeStart = rangeStart.ToUtc();
               }

               if (rangeEnd != null) {
                  rangeEnd = rangeEnd.ToUtc();
               }
            }

            return new ReplicationPlan(command, rangeStart, rangeEnd, needsSecondPass);
         }

         /// <summary>
         /// Works on a clone of the previous plan's request. It replaces the whole WHERE with
         /// condition, where null removes it, sets the page size and renders the SQL with the
         /// default dialect.
         /// </summary>
         private CommandText BuildRangeQuery(ReplicationPlan plan, JoinBase condition) {
            CacheRequest request = (CacheRequest) plan.command.GetNode().Clone();
            request.GetQuery().SetWhere(condition);
            request.SetPageSize(settings.PageSize);
            SqlDialect2 dialect = SqlDialect2.CreateDefault();
            dialect.ApplyTableReference(request);
            return CommandText.Parse(dialect.GetStatement());
         }

         /// <summary>
         /// Re-initializes the shared statement for each plan with the session, the plan's SQL and
         /// the replicate id; a null plan is ignored. The time-check column name is passed on only
         /// when a key column exists.
         /// </summary>
         private void ConfigureStatement(CacheStatement statement, string replicateId, ReplicationPlan plan, bool firstPass) {
            if (plan != null) {
               statement.Initialize(((StatementBase) owner).Session, plan.command, 1);
               statement.CacheSettings.ReplicateId = replicateId;
               statement.CacheSettings.NeedsSecondPass = plan.needsSecondPass;
               ColumnDefinition column = GetKeyColumn();
               if (column != ReplicateCommand.NoKeyColumn) {
                  statement.CacheSettings.TimeCheckColumn = column.GetName();
               }

               if (!firstPass) {
                  // Clears the lowest bit of both option sets for every pass after the first.
                  statement.CacheSettings.TableOptions &= ~ 1;
                  statement.CacheSettings.LoadOptions &= ~ 1;
               }
            }
         }

         /// <summary>
         /// Walks AND/OR trees and NOT operands down to binary comparisons, and throws if either
         /// side of one names the key column, ignoring case. Other expression kinds are not
         /// examined.
         /// </summary>
         private void ValidateCondition(TableSource expression, string column) {
            if (expression != null) {
               if (expression is LogicalExpression) {
                  LogicalExpression logical = (LogicalExpression) expression;
                  ValidateCondition(logical.GetLeft(), column);
                  ValidateCondition(logical.GetRight(), column);
               }
               else if (expression is NotExpression) {
                  NotExpression negation = (NotExpression) expression;
                  ValidateCondition(negation.GetOperand(), column);
               }
               else if (expression is BinaryExpression) {
                  BinaryExpression binary = (BinaryExpression) expression;
                  ValidateOperand(binary.GetLeft(), column);
                  ValidateOperand(binary.GetRight(), column);
               }
            }
         }

         /// <summary>
         /// Only direct column operands are compared; any other operand kind passes.
         /// </summary>
         private void ValidateOperand(TableSource operand, string column) {
            if (operand != null && operand is ColumnDefinition && NameUtil.EqualsIgnoreCase(((ColumnDefinition) operand).GetName(), column)) {
               throw new DataAccessException("ReplicationException", "The " + column + " column is not allowed in the WHERE clause");
            }
         }

      }

      /// <summary>
      /// Replicator for one named table or view. It selects every column the session reports for
      /// the table and looks for the key column among them.
      /// </summary>
      internal sealed class SimpleTableSource : TableReplicator {

         /// <summary>
         /// Column list of the table as the session reports it. Reset loads it, and it also serves
         /// as the schema for the key lookup.
         /// </summary>
         private ScriptText columns;

         private SelectStatement query;

         public SimpleTableSource(ReplicateCommand owner, TableRef table) : base(owner, table) {
         }

         /// <summary>
         /// Fetches the table's columns and builds a select of all of them from the qualified
         /// table. The base Reset then clears the counts and the cached key.
         /// </summary>
         public override void Reset() {
            columns = owner.GetTableColumns(table);
            sourceTable = QualifyTable(table);
            includedColumns = new Collection<ColumnDefinition>();
            ColumnInfo[] infos = columns.GetColumns();
            int index = 0;
            while (index < infos.Length) {
               ColumnInfo info = infos[index];
               // Each column mapping is bound to the qualified table, so its catalog and schema
               // follow the same settings as the FROM table.
               includedColumns.Add(new SourceMapping(QualifyTable(table), info.GetName()));
               index++;
            }

            query = new SelectStatement((DialectOptions) null);
            query.SetTable(sourceTable);
            query.SetColumns(includedColumns);
            base.Reset();
         }

         /// <summary>
         /// Unknown names are ignored; the match ignores case.
         /// </summary>
         public override void RemoveColumn(string column) {
            ColumnDefinition found = FindColumn(column);
            if (found != null) {
               includedColumns.Remove(found);
            }
         }

         public override TableRef GetSourceTable() {
            return sourceTable;
         }

         public override CacheScope GetSourceQuery() {
            return query;
         }

         public override TableRef GetTargetTable() {
            return currentTable;
         }

         /// <summary>
         /// Tries the configured time-check column names in order and keeps the first one that
         /// schema.Contains finds. For example, with candidates ModifiedDate then UpdatedAt and a
         /// table that has only UpdatedAt, the key column is an unqualified UpdatedAt.
         /// </summary>
         public override ColumnDefinition GetKeyColumn() {
            if (keyColumn == null) {
               string[] candidates = owner.GetTimeCheckColumns(table);
               ScriptText schema = GetSchema(null);
               int index = 0;
               while (index < candidates.Length) {
                  string candidate = candidates[index];
                  if (schema.Contains(candidate)) {
                     keyColumn = new SourceMapping(candidate);
                     break;
                  }

                  index++;
               }

               if (keyColumn == null) {
                  keyColumn = ReplicateCommand.NoKeyColumn;
               }
            }

            return keyColumn;
         }

         protected override ScriptText GetSchema(TableRef reference) {
            return columns;
         }

         /// <summary>
         /// Linear, case-insensitive search of the selected columns; returns null when none
         /// matches.
         /// </summary>
         private ColumnDefinition FindColumn(string name) {
            Enumerator2<ColumnDefinition> enumerator = includedColumns.Enumerate();
            try {
               while (enumerator.MoveNext()) {
                  ColumnDefinition column = enumerator.Current;
                  if (NameUtil.EqualsIgnoreCase(name, column.GetName())) {
                     return column;
                  }
               }

               return null;
            } finally {
               if (enumerator != null) {
                  ((System.IDisposable) enumerator).Dispose();
               }
            }
         }

      }

      /// <summary>
      /// Replicator whose source is a query given and named in the REPLICATE request. The query may
      /// join several tables.
      /// </summary>
      internal sealed class QueryTableSource : TableReplicator {

         private CacheScope query;

         /// <summary>
         /// Column sets per source table, as the session reports them for the query, keyed by
         /// lower-cased table name.
         /// </summary>
         private TypedHashtable<string, ScriptText> tableColumns;

         public QueryTableSource(ReplicateCommand owner, string name, CacheScope query) : base(owner, new TableRef(name)) {
            this.query = query;
         }

         /// <summary>
         /// Copies the query's columns into includedColumns as clones, then lets the base clear the
         /// counts and the cached key.
         /// </summary>
         public override void Reset() {
            tableColumns = owner.GetQueryColumns(query);
            includedColumns = new Collection<ColumnDefinition>();
            Enumerator2<ColumnDefinition> enumerator = query.GetColumns().Enumerate();
            try {
               while (enumerator.MoveNext()) {
                  ColumnDefinition column = enumerator.Current;
                  includedColumns.Add((ColumnDefinition) column.Clone());
               }
            } finally {
               if (enumerator != null) {
                  ((System.IDisposable) enumerator).Dispose();
               }
            }

            base.Reset();
         }

         /// <summary>
         /// Column removal isn't applied to query sources.
         /// </summary>
         public override void RemoveColumn(string column) { }

         /// <summary>
         /// True when the source selects a wildcard that covers the given table. An unqualified
         /// wildcard covers every table. A qualified one is resolved through the query's aliases
         /// and compared by table name, ignoring case.
         /// </summary>
         private bool HasWildcardFor(CacheScope source, TableRef reference) {
            Enumerator2<ColumnDefinition> enumerator = source.GetColumns().Enumerate();
            try {
               while (enumerator.MoveNext()) {
                  ColumnDefinition column = enumerator.Current;
                  if (column is WildcardColumn) {
                     TableRef owningTable = column.GetTable();
                     if (owningTable == null) {
                        return true;
                     }

                     TableRef resolved = source.ResolveTable(owningTable.GetName());
                     if (NameUtil.EqualsIgnoreCase(resolved.GetName(), reference.GetName())) {
                        return true;
                     }
                  }
               }

               return false;
            } finally {
               if (enumerator != null) {
                  ((System.IDisposable) enumerator).Dispose();
               }
            }
         }

         /// <summary>
         /// A select over more than one table has no single source table. Null is returned, and
         /// that makes BuildDeletedPlan skip deletes.
         /// </summary>
         public override TableRef GetSourceTable() {
            if (query is SelectStatement) {
               Collection<TableRef> tables = ((SelectStatement) query).GetTables();
               if (tables.Count() > 1) {
                  return null;
               }
            }

            return query.GetTable();
         }

         public override CacheScope GetSourceQuery() {
            return query;
         }

         public override TableRef GetTargetTable() {
            return currentTable;
         }

         /// <summary>
         /// Looks through each table of the query in order. For each table, the first configured
         /// candidate that the table's columns contain decides the outcome. If the query selects
         /// that column explicitly, a clone of it is used; otherwise, if a wildcard covers the
         /// table, a mapping by the schema's resolved name is made, qualified with the table only
         /// when the query has several tables. Either way the remaining candidates of that table
         /// are skipped, and the first table that yields a column ends the search.
         /// </summary>
         public override ColumnDefinition GetKeyColumn() {
            if (keyColumn == null) {
               Collection<TableRef> tables;
               CacheScope source = GetSourceQuery();
               if (source is SelectStatement) {
                  tables = ((SelectStatement) source).GetTables();
               }
               else {
                  tables = new Collection<TableRef>();
                  tables.Add(source.GetTable());
               }

               Enumerator2<TableRef> enumerator = tables.Enumerate();
               try {
                  while (enumerator.MoveNext()) {
                     TableRef current = enumerator.Current;
                     string[] candidates = owner.GetTimeCheckColumns(current);
                     ScriptText schema = GetSchema(current);
                     int index = 0;
                     while (index < candidates.Length) {
                        string candidate = candidates[index];
                        if (schema.Contains(candidate)) {
                           ColumnDefinition column = source.FindColumn(current.GetAlias(), candidate);
                           if (column != null) {
                              keyColumn = (ColumnDefinition) column.Clone();
                           }
                           else if (HasWildcardFor(source, current)) {
                              try {
                                 string name = schema.ResolveName(candidate);
                                 keyColumn = new SourceMapping(tables.Count() > 1 ? current : null, name);
                              }
                              catch (DataAccessException e) {
                                 if (replicationLogger != null) {
                                    replicationLogger.Log(2, "", NameUtil.GetMessage(e));
                                 }
                              }
                           }

                           break;
                        }

                        index++;
                     }

                     if (keyColumn != null) {
                        break;
                     }
                  }
               } finally {
                  if (enumerator != null) {
                     ((System.IDisposable) enumerator).Dispose();
                  }
               }

               if (keyColumn == null) {
                  keyColumn = ReplicateCommand.NoKeyColumn;
               }
            }

            return keyColumn;
         }

         /// <summary>
         /// Looks up the lower-cased name and returns null for a table the session reported no
         /// columns for.
         /// </summary>
         protected override ScriptText GetSchema(TableRef reference) {
            string name = reference.GetName().ToLower();
            if (tableColumns.ContainsKey(name)) {
               return tableColumns.Lookup(name);
            }

            return null;
         }

      }

      /// <summary>
      /// One batch to run: the rendered SQL, its time bounds and whether a further interval
      /// follows, plus the results the batch reports back.
      /// </summary>
      internal sealed class ReplicationPlan {

         public readonly CommandText command;

         public readonly DateFormatter startDate;

         public readonly DateFormatter endDate;

         public readonly bool needsSecondPass;

         public bool isFirstPass;

         /// <summary>
         /// Latest record time the batch reported in LAST_RECORD_MAX_TIME. SaveStatus prefers it as
         /// the new modified time.
         /// </summary>
         public DateFormatter lastRunDate;

         public int count;

         /// <summary>
         /// Error text reported by the batch or set from an exception. Any non-empty value makes
         /// SaveStatus write status E.
         /// </summary>
         public string error;

         public ReplicationPlan(CommandText command, DateFormatter startDate, DateFormatter endDate, bool needsSecondPass) {
            this.command = command;
            this.startDate = startDate;
            this.endDate = endDate;
            this.needsSecondPass = needsSecondPass;
            isFirstPass = false;
            lastRunDate = null;
            count = 0;
            error = null;
         }

         public QueryParameters BuildParameters() {
            QueryParameters parameters = new QueryParameters();
            if (startDate != null) {
               parameters.Add(new QueryParameter("p1", 6, (object) startDate));
               if (endDate != null) {
                  parameters.Add(new QueryParameter("p2", 6, (object) endDate));
               }
            }

            return parameters;
         }

      }

      /// <summary>
      /// Reads the single summary row that a replication batch returns.
      /// </summary>
      internal sealed class ReplicationResultReader {

         public DateFormatter lastRecordTime;

         public int affectedRows;

         public string errorMessage;

         private IRecordCursor cursor;

         public ReplicationResultReader(IRecordCursor cursor) {
            this.cursor = cursor;
         }

         /// <summary>
         /// Reads only the first row. Each value is looked up by column name, and an absent column
         /// leaves its field at the default, null or 0.
         /// </summary>
         public void ReadResult() {
            if (cursor.MoveNext()) {
               ScriptText columns = new ScriptText(cursor.GetColumns());
               int index = columns.IndexOf("LAST_RECORD_MAX_TIME", (string) null);
               if (index > - 1) {
                  object value = cursor.GetTypedValue(index, 6);
                  if (value != null) {
                     lastRecordTime = (DateFormatter) value;
                  }
               }

               index = columns.IndexOf("AFFECTED_ROWS", (string) null);
               if (index > - 1) {
                  object value = cursor.GetTypedValue(index, 11);
                  if (value != null) {
                     affectedRows = (int) value;
                  }
               }

               index = columns.IndexOf("LAST_ERROR_MESSAGE", (string) null);
               if (index > - 1) {
                  errorMessage = (string) cursor.GetTypedValue(index, 16);
               }
            }
         }

      }

      /// <summary>
      /// One row of the status table, keyed by table name. It holds the last modified and run
      /// times, a status letter, info text and the affected row count of a replication.
      /// </summary>
      internal sealed class SyncStatusRecord {

         private Database dataAccess;

         public string tableName;

         public DateFormatter lastModTime;

         public DateFormatter lastRunTime;

         public string status;

         public string info;

         public int affectedCount;

         /// <summary>
         /// Table and column names used to build the status SQL.
         /// </summary>
         private string statusTable = "EVDEFEN_SYNC_STATUS";

         private string tableNameColumn = "TableName";

         private string lastModTimeColumn = "LastModTime";

         private string lastRunTimeColumn = "LastRunTime";

         private string statusColumn = "Status";

         private string infoColumn = "Info";

         private string affectedRowsColumn = "AffectedRows";

         public SyncStatusRecord(Database dataAccess) {
            this.dataAccess = dataAccess;
            affectedCount = 0;
         }

         /// <summary>
         /// Writes this record under the shared lock. It first creates or extends the status table,
         /// then updates the row for tableName if one exists or inserts a new one. When lastModTime
         /// is null that column is left out, so an update keeps the stored value and an insert
         /// leaves it unset.
         /// </summary>
         public void Save() {
            lock (ReplicateCommand.SyncLock) {
               EnsureTable();
               QueryParameters parameters = new QueryParameters();
               CacheScope statement = null;
               // The two branches number their parameters differently, and each parameter list
               // must stay in step with the bindings of its own branch.
               if (Exists(tableName)) {
                  statement = new QueryNode2((DialectOptions) null);
                  statement.SetTable(new TableRef(statusTable));
                  Collection<ColumnDefinition> columns = new Collection<ColumnDefinition>();
                  if (lastModTime != null) {
                     columns.Add(new SourceMapping(lastModTimeColumn, (TableSource) new BindingExpression("@p1")));
                  }

                  columns.Add(new SourceMapping(lastRunTimeColumn, (TableSource) new BindingExpression("@p2")));
                  columns.Add(new SourceMapping(statusColumn, (TableSource) new BindingExpression("@p3")));
                  columns.Add(new SourceMapping(infoColumn, (TableSource) new BindingExpression("@p4")));
                  columns.Add(new SourceMapping(affectedRowsColumn, (TableSource) new BindingExpression("@p5")));
                  statement.SetColumns(columns);
                  BinaryExpression condition = new BinaryExpression((TableSource) new SourceMapping(tableNameColumn), OperatorKind.Equal, (TableSource) new BindingExpression("@p6"));
                  statement.SetWhere(condition);
                  if (lastModTime != null) {
                     parameters.Add(new QueryParameter("p1", 6, (object) lastModTime));
                  }

                  parameters.Add(new QueryParameter("p2", 6, (object) lastRunTime));
                  parameters.Add(new QueryParameter("p3", 16, (object) status));
                  parameters.Add(new QueryParameter("p4", 16, (object) info));
                  parameters.Add(new QueryParameter("p5", 11, (object) affectedCount));
                  parameters.Add(new QueryParameter("p6", 16, (object) tableName));
               }
               else {
                  statement = new ExpressionNode((DialectOptions) null);
                  statement.SetTable(new TableRef(statusTable));
                  Collection<ColumnDefinition> columns = new Collection<ColumnDefinition>();
                  columns.Add(new SourceMapping(tableNameColumn, (TableSource) new BindingExpression("@p1")));
                  if (lastModTime != null) {
                     columns.Add(new SourceMapping(lastModTimeColumn, (TableSource) new BindingExpression("@p2")));
                  }

                  columns.Add(new SourceMapping(lastRunTimeColumn, (TableSource) new BindingExpression("@p3")));
                  columns.Add(new SourceMapping(statusColumn, (TableSource) new BindingExpression("@p4")));
                  columns.Add(new SourceMapping(infoColumn, (TableSource) new BindingExpression("@p5")));
                  columns.Add(new SourceMapping(affectedRowsColumn, (TableSource) new BindingExpression("@p6")));
                  statement.SetColumns(columns);
                  parameters.Add(new QueryParameter("p1", 16, (object) tableName));
                  if (lastModTime != null) {
                     parameters.Add(new QueryParameter("p2", 6, (object) lastModTime));
                  }

                  parameters.Add(new QueryParameter("p3", 6, (object) lastRunTime));
                  parameters.Add(new QueryParameter("p4", 16, (object) status));
                  parameters.Add(new QueryParameter("p5", 16, (object) info));
                  parameters.Add(new QueryParameter("p6", 11, (object) affectedCount));
               }

               SqlDialect2 dialect = SqlDialect2.CreateDefault();
               dialect.ApplyTableReference(statement);
               IRecordCursor cursor = null;
               try {
                  // The cursor of the write is not read, only closed.
                  cursor = dataAccess.Execute(new CommandRequest(CommandText.Parse(dialect.GetStatement()), 1), parameters, 0);
               }
               finally {
                  if (cursor != null) {
                     cursor.Close();
                  }
               }
            }
         }

         /// <summary>
         /// Fills the fields from the row for tableName, if there is one. Every error is swallowed,
         /// so a missing table or row leaves the times null and the next replication starts as a
         /// first run.
         /// </summary>
         public void Load() {
            lock (ReplicateCommand.SyncLock) {
               TextBuilder sql = new TextBuilder();
               // Table and column names come from the fixed fields; only the table name is passed
               // as a parameter.
               sql.Append("SELECT * FROM [").Append(statusTable).Append("] WHERE [").Append(tableNameColumn).Append("] = @p1");
               IRecordCursor cursor = null;
               QueryParameters parameters = new QueryParameters();
               parameters.Add(new QueryParameter("p1", 16, (object) tableName));
               try {
                  cursor = dataAccess.Execute(new CommandRequest(CommandText.Parse(sql.ToString()), 1), parameters, 0);
                  if (cursor.MoveNext()) {
                     ScriptText columns = new ScriptText(cursor.GetColumns());
                     int index = columns.IndexOf(lastModTimeColumn, (string) null);
                     if (index > - 1) {
                        object value = cursor.GetTypedValue(index, 6);
                        if (value != null) {
                           lastModTime = (DateFormatter) value;
                        }
                     }

                     index = columns.IndexOf(lastRunTimeColumn, (string) null);
                     if (index > - 1) {
                        object value = cursor.GetTypedValue(index, 6);
                        if (value != null) {
                           lastRunTime = (DateFormatter) value;
                        }
                     }

                     index = columns.IndexOf(affectedRowsColumn, (string) null);
                     if (index > - 1) {
                        object value = cursor.GetTypedValue(index, 11);
                        if (value != null) {
                           affectedCount = (int) value;
                        }
                     }

                     index = columns.IndexOf(infoColumn, (string) null);
                     if (index > - 1) {
                        info = (string) cursor.GetTypedValue(index, 16);
                     }

                     index = columns.IndexOf(statusColumn, (string) null);
                     if (index > - 1) {
                        status = (string) cursor.GetTypedValue(index, 16);
                     }

                     index = columns.IndexOf(tableNameColumn, (string) null);
                     if (index > - 1) {
                        tableName = (string) cursor.GetTypedValue(index, 16);
                     }
                  }
               }
               catch (System.Exception) { }
               finally {
                  if (cursor != null) {
                     try {
                        cursor.Close();
                     } catch (System.Exception) { }
                  }
               }
            }
         }

         /// <summary>
         /// Creates the status table when its columns can't be read or none are returned. Otherwise
         /// it makes sure the AffectedRows column exists.
         /// </summary>
         private void EnsureTable() {
            ColumnInfo[] columns;
            try {
               columns = dataAccess.GetColumns(null, null, statusTable);
            }
            catch (System.Exception) {
               columns = null;
            }

            if (columns == null || columns.Length == 0) {
               string sql = "CREATE TABLE [" + statusTable + "] ([" + tableNameColumn + "] VARCHAR(250) PRIMARY KEY, [" + lastModTimeColumn + "] TIMESTAMP,[" + lastRunTimeColumn + "] TIMESTAMP, [" + statusColumn + "] VARCHAR(1), [" + infoColumn + "] VARCHAR(4000), [" + affectedRowsColumn + "] INTEGER)";
               dataAccess.Execute(new CommandRequest(CommandText.Parse(sql), 1), null, 0);
            }
            else {
               EnsureColumns(columns);
            }
         }

         /// <summary>
         /// Any error counts as not existing, so Save then tries an insert.
         /// </summary>
         private bool Exists(string name) {
            string sql = "SELECT * FROM [" + statusTable + "] WHERE [" + tableNameColumn + "] = @p1";
            QueryParameters parameters = new QueryParameters();
            parameters.Add(new QueryParameter("p1", 16, (object) name));
            IRecordCursor cursor = null;
            try {
               cursor = dataAccess.Execute(new CommandRequest(CommandText.Parse(sql), 1), parameters, 0);
               return cursor.MoveNext();
            }
            catch (System.Exception) {
               return false;
            }
            finally {
               if (cursor != null) {
                  cursor.Close();
               }
            }
         }

         /// <summary>
         /// A column already found by a case-insensitive name match needs no change. Otherwise
         /// AffectedRows is added with ALTER TABLE when the provider reports CREATE and ALTER
         /// support, and an exception is thrown when it doesn't.
         /// </summary>
         private void EnsureColumns(ColumnInfo[] columns) {
            bool found = false;
            int index = 0;
            while (index < columns.Length) {
               if (NameUtil.EqualsIgnoreCase(affectedRowsColumn, columns[index].GetName())) {
                  found = true;
               }

               index++;
            }

            if (!found) {
               if (ReplicateCommand.SupportsAlter(dataAccess)) {
                  string sql = "ALTER TABLE [" + statusTable + "] ADD COLUMN [" + affectedRowsColumn + "] INT";
                  dataAccess.Execute(new CommandRequest(CommandText.Parse(sql), 1), null, 0);
               }
               else {
                  throw new DataAccessException("ReplicateStatement",
                     "The Cache DataAccess does not support alter column.");
               }
            }
         }

      }

      /// <summary>
      /// Parse errors are kept in initError and rethrown from PrepareCache, so base initialization
      /// still runs. While cacheTolerance stays 0, ShouldReplicate returns true at once.
      /// </summary>
      public override void Initialize(MongoConnection connection, CommandText command, int options) {
         try {
            settings = CacheOptions.Parse(connection.ToConnectionString(false));
            settings.CacheConnection = connection.GetCacheDatabase().GetConnectionString();
            cacheTolerance = 0;
         }
         catch (System.Exception e) {
            initError = e;
         }

         base.Initialize(connection, command, options);
      }

      protected internal override void ValidateQuery() { }

      /// <summary>
      /// Runs before CreateResult. It rethrows any Initialize error, checks the options, builds and
      /// resets the replicators, parses the start and end dates, and opens the driver and status
      /// connections.
      /// </summary>
      protected internal override void PrepareCache() {
         if (initError != null) {
            throw initError;
         }

         if (NameUtil.IsEmpty(settings.CacheProvider) && !NameUtil.IsEmpty(settings.CacheLocation)) {
            throw CacheErrors.Create("Replicate", "The CacheProvider property is required for REPLICATE commands.");
         }

         logger = Session.GetConfiguration();
         // Replicators are built and reset here, so column metadata is read before any table is
         // locked.
         replicators = CreateReplicators(Request.GetStatement());
         startDate = null;
         if (!NameUtil.IsEmpty(settings.ReplicateStartDate)) {
            try {
               startDate = DateFormatter.Parse(settings.ReplicateStartDate);
            }
            catch (System.Exception e) {
               string message = CacheErrors.Localize("Failed to parse ReplicateStartDate.");
               string detail = CacheErrors.Localize("Error parsing date value [{0}].", settings.ReplicateStartDate);
               throw new System.Exception(message + detail, e);
            }
         }

         if (!NameUtil.IsEmpty(settings.ReplicateEndDate)) {
            try {
               endDate = DateFormatter.Parse(settings.ReplicateEndDate);
            }
            catch (System.Exception e) {
               string message = CacheErrors.Localize("Failed to parse ReplicateEndDate.");
               string detail = CacheErrors.Localize("Error parsing date value [{0}].", settings.ReplicateEndDate);
               throw new System.Exception(message + detail, e);
            }
         }

         // The overall end date defaults to now. AddInterval never returns an interval end at or
         // past it.
         if (endDate == null) {
            endDate = DateFormatter.Now();
         }

         if (Session.GetBoolSetting("convertdatetimetogmt", false)) {
            if (startDate != null) {
               startDate = startDate.ToUtc();
            }

            if (endDate != null) {
               endDate = endDate.ToUtc();
            }
         }

         if (Request.GetNode().DetectsDeletes()) {
            settings.DetectDeletes = true;
         }

         // A driver that reports IsAvailable is opened here and closed in Release. Otherwise a
         // second driver, created with false, is used without being opened here.
         Database driver = Session.CreateCacheDriver(true);
         if (driver.GetOptions().IsAvailable) {
            driverDataAccess = driver;
            driverDataAccess.Open();
         }
         else {
            driverDataAccess = Session.CreateCacheDriver(false);
         }

         // Chooses where status rows live. With no status provider or connection set, the driver
         // is used if it can insert, update, delete and create; otherwise an embedded database
         // file in the cache directory is used. When the status settings equal the cache settings,
         // ignoring case, a separate connection is opened if the driver is available, and
         // otherwise the driver is shared. In the remaining case, missing status settings are
         // taken from the cache settings and a new connection is opened.
         ColumnConverter properties;
         if (NameUtil.IsEmpty(settings.StatusProvider) && NameUtil.IsEmpty(settings.StatusConnection)) {
            if (SupportsCache(driverDataAccess)) {
               cacheDataAccess = driverDataAccess;
            }
            else {
               // The fallback provider name and file path are written into settings, so any code
               // reading the settings afterwards sees them as configured.
               settings.StatusProvider = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
               settings.StatusConnection = GetStatusConnectionString();
               properties = new ColumnConverter();
               properties.Set("providername", settings.StatusProvider);
               properties.Set("connectionstring", settings.StatusConnection);
               cacheDataAccess = new DataAccessPool(logger).CreateDataAccess(settings.StatusProvider, properties);
               cacheDataAccess.Open();
            }
         }
         else if (NameUtil.EqualsIgnoreCase(settings.StatusProvider, settings.CacheProvider) && NameUtil.EqualsIgnoreCase(settings.StatusConnection, settings.CacheConnection)) {
            if (driverDataAccess.GetOptions().IsAvailable) {
               properties = new ColumnConverter();
               properties.Set("providername", settings.StatusProvider);
               properties.Set("connectionstring", settings.StatusConnection);
               cacheDataAccess = new DataAccessPool(logger).CreateDataAccess(settings.StatusProvider, properties);
               cacheDataAccess.Open();
            }
            else {
               cacheDataAccess = driverDataAccess;
            }
         }
         else {
            if (NameUtil.IsEmpty(settings.StatusProvider)) {
               settings.StatusProvider = settings.CacheProvider;
            }

            if (NameUtil.IsEmpty(settings.StatusConnection)) {
               settings.StatusConnection = settings.CacheConnection;
            }

            properties = new ColumnConverter();
            properties.Set("providername", settings.StatusProvider);
            properties.Set("connectionstring", settings.StatusConnection);
            cacheDataAccess = new DataAccessPool(logger).CreateDataAccess(settings.StatusProvider, properties);
            cacheDataAccess.Open();
         }
      }

      /// <summary>
      /// Logs the request text after the base starts its timer.
      /// </summary>
      protected internal override void StartTiming() {
         base.StartTiming();
         if (logger != null) {
            logger.Log(2, "", MessageFormatter.Format("Executing query: [{0}].", Request.GetText()));
         }
      }

      /// <summary>
      /// Registers a replicate id, then replicates each source in order under an exclusive lock on
      /// its target table. A source whose table is busy is logged and skipped, but its counts are
      /// still added, as left by its last Reset or run. Any other error is logged and rethrown, and
      /// the id is unregistered in every case.
      /// </summary>
      protected internal override IRecordCursor CreateResult() {
         string replicateId = null;
         insertedTotal = 0;
         updatedTotal = 0;
         try {
            replicateId = RowLimiter.Register(this, DateFormatter.Now());
            RowLimiter.SetActive(replicateId, true);
            TableReplicator[] all = replicators;
            int index = 0;
            while (index < all.Length) {
               TableReplicator replicator = all[index];
               ReplicateLock tableLock = null;
               try {
                  try {
                     // If the lock can't be acquired, tableLock stays null and ReleaseLock does
                     // nothing.
                     tableLock = AcquireLock(replicator.GetTargetTable());
                     replicator.Replicate(replicateId);
                  }
                  catch (ReplicateBusyException) {
                     if (logger != null) {
                        logger.Log(1, "", MessageFormatter.Format("The [{0}] cache table is locked.", replicator.GetTargetTable().GetName()));
                     }
                  }
               }
               finally {
                  ReleaseLock(tableLock);
               }

               insertedTotal += replicator.GetInsertedCount();
               updatedTotal += replicator.GetUpdatedCount();
               index++;
            }

            // The result carries only the inserted total; the delete total is kept for
            // ProcessResult.
            return new CacheResult(insertedTotal);
         }
         catch (System.Exception e) {
            if (logger != null) {
               logger.Log(0, "", "Replication Failed. Error: " + ErrorMessages2.GetMessage(e));
            }

            throw e;
         }
         finally {
            RowLimiter.Unregister(replicateId);
         }
      }

      /// <summary>
      /// Logs the totals and the elapsed time. updatedTotal holds the delete counts, which is why
      /// it fills the deleted slot of the message.
      /// </summary>
      protected internal override IRecordCursor ProcessResult(IRecordCursor result) {
         if (logger != null) {
            string message = MessageFormatter.Format("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", Request.GetText(), updatedTotal, insertedTotal, Clock.GetTicks() - StartTicks);
            logger.Log(1, "", message);
         }

         return result;
      }

      /// <summary>
      /// Closes the status connection only when it is not the driver connection. The driver is
      /// closed only when it reports IsAvailable, the case in which PrepareCache opened it.
      /// </summary>
      public override void Release() {
         if (cacheDataAccess != null && driverDataAccess != cacheDataAccess) {
            try {
               cacheDataAccess.Close();
            }
            catch (System.Exception) {
            }

            cacheDataAccess = null;
         }

         if (driverDataAccess.GetOptions().IsAvailable) {
            driverDataAccess.Close();
            driverDataAccess = null;
         }

         base.Release();
      }

      /// <summary>
      /// Builds the candidate time-check column names for a table. Names from the
      /// ReplicateTimeCheckColumns session setting, separated by commas, come first, then the
      /// configured defaults, separated by semicolons. If either list fails to parse, a warning is
      /// logged and an empty array is returned, because both lists are added only after both parse.
      /// </summary>
      protected internal string[] GetTimeCheckColumns(TableRef table) {
         string configured = NameUtil.ValueOrDefault(Session.GetSetting("ReplicateTimeCheckColumns"), "");
         string defaults = NameUtil.Join(";", ProviderBootstrap.Settings.GetListOrDefault(ConfigKey.TimeCheckColumns, new string[] { "" }));
         ItemList<string> columns = new ItemList<string>();
         try {
            ItemList<string> configuredColumns = ParseColumnList(configured, table.GetName(), ',');
            ItemList<string> defaultColumns = ParseColumnList(defaults, table.GetName(), ';');
            columns.AddAll(configuredColumns);
            columns.AddAll(defaultColumns);
         }
         catch (System.Exception e) {
            if (logger != null) {
               logger.Log(2, "", MessageFormatter.Format("Warning: {0}", NameUtil.GetMessage(e)));
            }
         }

         return (string[]) columns.ToArray(typeof(string));
      }

      protected internal IRecordCursor RunCommand(CacheStatement statement, QueryParameters parameters) {
         return statement.Execute(parameters);
      }

      /// <summary>
      /// Builds and saves the status row after a batch. On success the new modified time is the
      /// batch's last record time, else the plan's end date, else the run time when the table has
      /// time-check columns and the batch reported rows. If none applies it stays null, and Save
      /// keeps the stored value. For example, a middle interval whose batch reports no last time
      /// saves its end date, so the next run resumes there. On error the status is E with the error
      /// text, and no modified time is written.
      /// </summary>
      private void SaveStatus(TableRef table, ReplicationPlan plan, int affected, DateFormatter runTime) {
         SyncStatusRecord status = new SyncStatusRecord(cacheDataAccess);
         if (NameUtil.IsEmpty(plan.error)) {
            if (plan.lastRunDate != null) {
               status.lastModTime = plan.lastRunDate;
            }

            if (status.lastModTime == null) {
               if (plan.endDate != null) {
                  status.lastModTime = plan.endDate;
               }
            }

            if (status.lastModTime == null) {
               string[] columns = GetTimeCheckColumns(table);
               if (columns.Length > 0 && plan.count > 0) {
                  status.lastModTime = runTime;
               }
            }

            status.status = "S";
            status.info = "Records affected: " + affected;
         }
         else {
            status.status = "E";
            status.info = plan.error;
         }

         status.tableName = table.GetName();
         status.affectedCount = affected;
         status.lastRunTime = runTime;
         status.Save();
      }

      private SyncStatusRecord LoadStatus(TableRef table) {
         SyncStatusRecord status = new SyncStatusRecord(cacheDataAccess);
         status.tableName = table.GetName();
         status.Load();
         return status;
      }

      /// <summary>
      /// Builds one replicator per source, taking the first case that applies: all tables and views
      /// of the session, the listed tables, the request's query, or the single request table. Each
      /// replicator is reset, then tables excluded by configuration and by the request are dropped.
      /// Finally, each table-qualified column in the request's column list is passed to
      /// RemoveColumn of its replicator.
      /// </summary>
      private TableReplicator[] CreateReplicators(ReplicateStatement statement) {
         ItemList<TableReplicator> list = new ItemList<TableReplicator>();
         if (statement.IsAllTables()) {
            TableInfo[] tables = Session.GetTables(null, null, null);
            if (tables != null) {
               int index = 0;
               while (index < tables.Length) {
                  TableInfo info = tables[index];
                  TableRef table = new TableRef(info.GetCatalog(), info.GetSchema(), info.GetName());
                  list.Add(new SimpleTableSource(this, table));
                  index++;
               }
            }

            TableInfo[] views = Session.GetViews(null, null, null);
            if (views != null) {
               int index = 0;
               while (index < views.Length) {
                  TableInfo info = views[index];
                  TableRef table = new TableRef(info.GetCatalog(), info.GetSchema(), info.GetName());
                  list.Add(new SimpleTableSource(this, table));
                  index++;
               }
            }
         }
         else if (statement.GetTables().Count() > 0) {
            Enumerator2<TableRef> enumerator = statement.GetTables().Enumerate();
            try {
               while (enumerator.MoveNext()) {
                  TableRef table = enumerator.Current;
                  list.Add(new SimpleTableSource(this, table));
               }
            }
            finally {
               if (enumerator != null) {
                  ((System.IDisposable) enumerator).Dispose();
               }
            }
         }
         else if (statement.GetQuery() != null) {
            list.Add(new QueryTableSource(this, ((CacheScope) statement).GetName(), statement.GetQuery()));
         }
         else {
            list.Add(new SimpleTableSource(this, statement.GetTable()));
         }

         Cursor<TableReplicator> cursor = list.GetCursor();
         try {
            while (cursor.MoveNext()) {
               TableReplicator replicator = cursor.Current;
               // Reset must come before the column step below, which edits the column list Reset
               // creates.
               replicator.Reset();
            }
         }
         finally {
            if (cursor != null) {
               ((System.IDisposable) cursor).Dispose();
            }
         }

         string[] excluded = ProviderBootstrap.Settings.GetList(ConfigKey.ExcludedTables);
         if (excluded != null && excluded.Length > 0) {
            int index = 0;
            while (index < excluded.Length) {
               string entry = excluded[index];
               // Each configured entry is split into catalog, schema and name parts.
               string[] parts = IdentifierParser.Parse(new IdentifierInput(entry));
               ExcludeTable(list, new TableRef(parts[0], parts[1], parts[2]));
               index++;
            }
         }

         if (statement.GetExcludedTables().Count() > 0) {
            Enumerator2<TableRef> enumerator = statement.GetExcludedTables().Enumerate();
            try {
               while (enumerator.MoveNext()) {
                  TableRef table = enumerator.Current;
                  ExcludeTable(list, table);
               }
            }
            finally {
               if (enumerator != null) {
                  ((System.IDisposable) enumerator).Dispose();
               }
            }
         }

         if (statement.GetIncludedColumns().Count() > 0) {
            Enumerator2<ColumnDefinition> enumerator = statement.GetIncludedColumns().Enumerate();
            try {
               while (enumerator.MoveNext()) {
                  ColumnDefinition column = enumerator.Current;
                  TableRef table = column.GetTable();
                  // A column without a table name can't be matched to a replicator, so it is
                  // rejected.
                  if (table == null || NameUtil.IsEmpty(table.GetName())) {
                     throw new DataAccessException("ReplicateStatement", NameUtil.Format("The '{0}' column name in include expression MUST contains tableName. Such as Table1.Column1", new string[] { column.GetName() }));
                  }

                  TableReplicator replicator = FindReplicator(list, table);
                  if (replicator != null) {
                     replicator.RemoveColumn(column.GetName());
                  }
               }
            }
            finally {
               if (enumerator != null) {
                  ((System.IDisposable) enumerator).Dispose();
               }
            }
         }

         return list.ToArray();
      }

      private ScriptText GetTableColumns(TableRef table) {
         return new ScriptText(Session.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName()));
      }

      private TypedHashtable<string, ScriptText> GetQueryColumns(CacheScope query) {
         return Session.GetQueryColumns(query);
      }

      /// <summary>
      /// Tables are searched before views. The first match wins, and no match throws.
      /// </summary>
      private TableInfo FindTableInfo(TableRef table) {
         TableInfo[] tables = Session.GetTables(table.GetCatalog(), table.GetSchema(), table.GetName());
         if (tables != null && tables.Length > 0) {
            return tables[0];
         }

         TableInfo[] views = Session.GetViews(table.GetCatalog(), table.GetSchema(), table.GetName());
         if (views != null && views.Length > 0) {
            return views[0];
         }

         throw CacheErrors.Create("ListTables", "A table could not be found that matches {0}.", table.GetFullName());
      }

      /// <summary>
      /// A table that no replicator matches is only logged as a warning.
      /// </summary>
      private void ExcludeTable(ItemList<TableReplicator> list, TableRef table) {
         TableReplicator replicator = FindReplicator(list, table);
         if (replicator == null) {
            if (logger != null) {
               logger.Log(2, "Warning", "Unable to exclude the table '" + table.Quote('[', ']') + "'. No such table included in the current Replication.");
            }
         }
         else {
            list.Remove(replicator);
            if (logger != null) {
               logger.Log(4, "", "Exclude the table '" + table.Quote('[', ']') + "'");
            }
         }
      }

      /// <summary>
      /// Queries the source for the smallest key value with the function named by the
      /// MinimumFunction setting, for example SELECT f([col]) AS [Min] FROM [table]. Returns null
      /// when there is no key column, no function is configured, the query fails (which is logged),
      /// or no row comes back.
      /// </summary>
      private DateFormatter GetMinimumTime(TableReplicator replicator) {
         ColumnDefinition column = replicator.GetKeyColumn();
         if (column == NoKeyColumn) {
            return null;
         }

         string function = ProviderBootstrap.Settings.GetString(ConfigKey.MinimumFunction, null);
         if (NameUtil.IsEmpty(function)) {
            return null;
         }

         TextBuilder sql = new TextBuilder();
         sql.Append("SELECT ").Append(function).Append("([").Append(column.GetName()).Append("]) AS [Min] FROM ");
         sql.Append(replicator.GetSourceQuery().GetTable().Quote('[', ']'));
         ProviderSelectStatement statement = null;
         IRecordCursor cursor = null;
         DateFormatter minimum = null;
         try {
            statement = new ProviderSelectStatement();
            statement.Initialize(Session, CommandText.Parse(sql.ToString()), 1);
            cursor = ExecuteCacheQuery(statement);
            if (cursor.MoveNext()) {
               minimum = (DateFormatter) cursor.GetTypedValue(0, 6);
            }
         }
         catch (System.Exception e) {
            if (logger != null) {
               logger.Log(2, "", NameUtil.GetMessage(e));
            }
         }
         finally {
            if (cursor != null) {
               try {
                  cursor.Close();
               }
               catch (System.Exception) {
               }
            }

            if (statement != null) {
               try {
                  statement.Release();
               }
               catch (System.Exception) {
               }
            }
         }

         return minimum;
      }

      /// <summary>
      /// Returns true unless a nonzero tolerance is set, neither ForceReplicate nor ReplicateAll is
      /// on, a last run time exists, and the computed time since that run is below cacheTolerance.
      /// A failure while computing the difference counts as due.
      /// </summary>
      private bool ShouldReplicate(DateFormatter lastRun) {
         if (cacheTolerance == 0) {
            return true;
         }

         if (settings.ForceReplicate || settings.ReplicateAll) {
            return true;
         }

         if (lastRun == null) {
            return true;
         }

         try {
            long elapsed = DateFormatter.Now().Difference(lastRun, 3);
            if (elapsed < cacheTolerance) {
               return false;
            }
         }
         catch (System.Exception) {
         }

         return true;
      }

      /// <summary>
      /// The configured start date applies only to sources with a key column.
      /// </summary>
      private DateFormatter GetStartDate(TableReplicator replicator) {
         ColumnDefinition column = replicator.GetKeyColumn();
         if (column == NoKeyColumn) {
            return null;
         }

         return startDate;
      }

      /// <summary>
      /// Returns start plus interval, or null when the interval is not positive, start is null, or
      /// the result reaches the overall end date. For example, with the end date at start+20 and an
      /// interval of 7, start gives start+7, while start+14 gives null because start+21 passes the
      /// end.
      /// </summary>
      private DateFormatter AddInterval(DateFormatter start, int interval) {
         if (interval <= 0 || start == null) {
            return null;
         }

         // A new value built from the ticks, so adding the interval leaves start, often a plan's
         // end date, as it was.
         DateFormatter end = new DateFormatter(start.GetTicks());
         end.Add(interval);
         if (end.CompareTo(endDate) >= 0) {
            return null;
         }

         return end;
      }

      /// <summary>
      /// Logs the SQL and the elapsed ticks around Execute. Errors are logged and rethrown.
      /// </summary>
      private IRecordCursor ExecuteCacheQuery(StatementBase statement) {
         try {
            if (logger != null) {
               logger.Log(1, "", MessageFormatter.Format("Executing cache query: [{0}]", statement.GetRequest().GetText()));
            }

            long started = Clock.GetTicks();
            if (statement is AutoCacheStatement) {
               ((AutoCacheStatement) statement).SetCacheLevel(1);
            }

            IRecordCursor result = statement.Execute(new QueryParameters());
            if (logger != null) {
               logger.Log(1, "", MessageFormatter.Format("Success: ({0} ms).", Clock.GetTicks() - started));
            }

            return result;
         }
         catch (System.Exception e) {
            if (logger != null) {
               logger.Log(1, "", MessageFormatter.Format("Error: {0}", NameUtil.GetMessage(e)));
            }

            throw e;
         }
      }

      /// <summary>
      /// Runs the delete plan with caching off, on its own statement, and returns the affected row
      /// count. Errors are logged and rethrown unless ContinueOnError is set; in that case the
      /// count returned is whatever was stored before the failure, 0 if the command itself failed.
      /// </summary>
      private int ReplicateDeletes(string replicateId, ReplicationPlan plan) {
         CacheStatement statement = CreateCacheStatement();
         statement.Initialize(Session, plan.command, 1);
         statement.CacheSettings.UseCache = false;
         statement.CacheSettings.ReplicateId = replicateId;
         IRecordCursor cursor = null;
         try {
            cursor = RunCommand(statement, plan.BuildParameters());
            ReplicationResultReader reader = new ReplicationResultReader(cursor);
            reader.ReadResult();
            plan.count = reader.affectedRows;
            plan.error = reader.errorMessage;
         }
         catch (System.Exception e) {
            if (logger != null) {
               logger.Log(1, "", NameUtil.GetMessage(e));
            }

            if (!settings.ContinueOnError) {
               throw e;
            }
         }
         finally {
            if (cursor != null) {
               try {
                  cursor.Close();
               }
               catch (System.Exception) { }
            }

            try {
               statement.Release();
            }
            catch (System.Exception) { }
         }

         return plan.count;
      }

      /// <summary>
      /// Runs one pass on the shared statement and copies the summary row into the plan. The
      /// statement stays open for the caller to reinitialize or release.
      /// </summary>
      private int ReplicateBatch(CacheStatement statement, ReplicationPlan plan) {
         IRecordCursor cursor = null;
         try {
            cursor = RunCommand(statement, plan.BuildParameters());
            ReplicationResultReader reader = new ReplicationResultReader(cursor);
            reader.ReadResult();
            plan.lastRunDate = reader.lastRecordTime;
            plan.count = reader.affectedRows;
            plan.error = reader.errorMessage;
         }
         catch (System.Exception e) {
            if (logger != null) {
               logger.Log(1, "", NameUtil.GetMessage(e));
            }

            throw e;
         }
         finally {
            if (cursor != null) {
               try {
                  cursor.Close();
               }
               catch (System.Exception) { }
            }
         }

         return plan.count;
      }

      /// <summary>
      /// Exclusive lock keyed by the target's full name. The wait comes from the ReplicateWaitTime
      /// session setting, or 1200000 when no value is given.
      /// </summary>
      private ReplicateLock AcquireLock(TableRef table) {
         string name = table.GetFullName();
         ReplicateLock replicateLock = ReplicateLockFactory.Create(name, ReplicateMode.Exclusive);
         int waitTime = NameUtil.ToInt(Session.GetSetting("ReplicateWaitTime"), 1200000);
         replicateLock.Acquire(waitTime);
         return replicateLock;
      }

      private void ReleaseLock(ReplicateLock replicateLock) {
         if (replicateLock != null) {
            replicateLock.Release();
         }
      }

      /// <summary>
      /// Statements run against the driver connection when PrepareCache set one up.
      /// </summary>
      private CacheStatement CreateCacheStatement() {
         CacheStatement statement = new CacheStatement();
         if (driverDataAccess != null) {
            statement.SetDataAccess(driverDataAccess);
         }

         return statement;
      }

      /// <summary>
      /// When the cache directory exists, the status file name is appended to it; otherwise the
      /// path is used as given.
      /// </summary>
      private string GetStatusConnectionString() {
         string path = Session.GetCacheDatabase().GetDirectory();
         if (System.IO.Directory.Exists(path)) {
            path = path + PathUtil.GetSeparator() + StatusDatabaseFile;
         }

         path = "data source=file:" + path;
         return path;
      }

      /// <summary>
      /// Finds the first replicator whose table matches. Catalog and schema are compared only when
      /// the lookup gives them; the name is always compared; each comparison ignores case. So a
      /// lookup for plain Orders matches Orders in any schema, and the first one listed wins.
      /// </summary>
      private static TableReplicator FindReplicator(ItemList<TableReplicator> list, TableRef table) {
         Cursor<TableReplicator> cursor = list.GetCursor();
         try {
            while (cursor.MoveNext()) {
               TableReplicator replicator = cursor.Current;
               TableRef current = replicator.table;
               bool mismatch = table.GetCatalog() != null && !NameUtil.EqualsIgnoreCase(table.GetCatalog(), current.GetCatalog()) || table.GetSchema() != null && !NameUtil.EqualsIgnoreCase(table.GetSchema(), current.GetSchema()) || !NameUtil.EqualsIgnoreCase(table.GetName(), current.GetName());
               if (!mismatch) {
                  return replicator;
               }
            }
         }
         finally {
            if (cursor != null) {
               ((System.IDisposable) cursor).Dispose();
            }
         }

         return null;
      }

      /// <summary>
      /// A provider that reports no operation list, or no DDL list, is treated as allowing those
      /// operations. Otherwise it needs INSERT, UPDATE and DELETE, plus CREATE.
      /// </summary>
      private static bool SupportsCache(Database dataAccess) {
         ProviderOptions2 options = dataAccess.GetOptions();
         string operations = NameUtil.ToUpper(options.Operations);
         bool canWrite = operations == null || operations.Contains("INSERT") && operations.Contains("UPDATE") && operations.Contains("DELETE");
         string ddl = NameUtil.ToUpper(options.DdlOperations);
         bool canCreate = ddl == null || ddl.Contains("CREATE");
         return canWrite && canCreate;
      }

      /// <summary>
      /// A missing DDL list allows ALTER; otherwise the list needs both CREATE and ALTER.
      /// </summary>
      private static bool SupportsAlter(Database dataAccess) {
         ProviderOptions2 options = dataAccess.GetOptions();
         string ddl = NameUtil.ToUpper(options.DdlOperations);
         return ddl == null || ddl.Contains("CREATE") && ddl.Contains("ALTER");
      }

      /// <summary>
      /// Splits a list of column names for one table. An entry the parser returns without a value
      /// applies to every table. A key=value entry applies only when the key equals tableName,
      /// ignoring case, and its value may hold several comma-separated names. For example,
      /// "ModifiedDate;Orders=UpdatedAt,ChangedAt" split on ';' gives ModifiedDate, UpdatedAt and
      /// ChangedAt for Orders, and only ModifiedDate for any other table.
      /// </summary>
      private static ItemList<string> ParseColumnList(string value, string tableName, char separator) {
         ItemList<string> columns = new ItemList<string>();
         ConnectionStringParser parser = new ConnectionStringParser(value);
         parser.SetLenient(true);
         parser.SetSeparator(separator);
         ConnectionStringPair pair = parser.Next();
         while (pair != null) {
            if (pair.Value == null) {
               columns.Add(pair.Key);
            }
            else if (NameUtil.EqualsIgnoreCase(tableName, pair.Key)) {
               if (pair.Value.Contains(",")) {
                  string[] parts = NameUtil.Split(pair.Value, true, ",");
                  if (parts != null) {
                     for (int index = 0; index < parts.Length; ++index) {
                        columns.Add(parts[index]);
                     }
                  }
               }
               else {
                  columns.Add(pair.Value);
               }
            }

            pair = parser.Next();
         }

         return columns;
      }

      /// <summary>
      /// Static, so Save and Load of every status record in the process run one at a time.
      /// </summary>
      private static object SyncLock = new object();

      /// <summary>
      /// Sentinel, compared by reference, meaning a source has no time-check column.
      /// </summary>
      private static SourceMapping NoKeyColumn = new SourceMapping((string) null);

      /// <summary>
      /// File name of the status database used when neither the driver nor the status settings
      /// provide one.
      /// </summary>
      private static string StatusDatabaseFile = "evdefen_sync_status.db";

      private ILogger logger;

      /// <summary>
      /// Built in PrepareCache and run in this order by CreateResult.
      /// </summary>
      private TableReplicator[] replicators;

      /// <summary>
      /// Optional ReplicateStartDate, used as the first-run start of sources with a key column.
      /// </summary>
      private DateFormatter startDate;

      /// <summary>
      /// Upper limit for interval ends: ReplicateEndDate, or now when that is unset.
      /// </summary>
      private DateFormatter endDate;

      private int insertedTotal;

      private int updatedTotal;

      /// <summary>
      /// Connection that holds the status table. It may be the same object as driverDataAccess,
      /// which Release checks.
      /// </summary>
      private Database cacheDataAccess;

      private Database driverDataAccess;

      /// <summary>
      /// Kept from Initialize and thrown by PrepareCache.
      /// </summary>
      private System.Exception initError;

      public CacheOptions settings;

      /// <summary>
      /// Tolerance compared by ShouldReplicate; 0 turns the skip off.
      /// </summary>
      public int cacheTolerance;

   }
}

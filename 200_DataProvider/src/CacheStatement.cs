/*
 * Runs cache statements: an insert-style query whose inner part is a select, raw SQL or a
 * get-deleted query is executed against a source, its rows pass through a chain of result
 * adapters, and a planner synchronizes them into the destination table. The same entry point also
 * opens, commits and rolls back named transactions and renames tables. The expected order is
 * SetQuery (which clears Options2), RefreshSchema (which rebuilds Options2 from the query's
 * replication options), ValidatePassThrough, InitializeParameters (which picks a transaction
 * handle or creates a local one), then BuildResult, which dispatches on the statement kind, and
 * WrapResult. Named transactions live in a static map shared by every instance and locked on each
 * access. ColumnMappedResultSet applies a renaming visitor to column metadata and redirects value
 * reads to the original column positions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DataProvider
{
	/// <summary>
	/// Instance fields hold per-query state: the options built from the query, the handle chosen
	/// for data access, and column metadata cached per source table for the life of the instance.
	/// </summary>
	internal class CacheStatement : DataStatement
	{
		/// <summary>
		/// Built by BuildOptions and reset to null by SetQuery; most methods below read it without
		/// a null check, so RefreshSchema must have run first.
		/// </summary>
		public QueryOptions Options2;
		/// <summary>
		/// Handle of an open named transaction found by InitializeParameters, or one injected
		/// through SetDataAccess; it takes precedence over localPlanner in GetPlanner and
		/// GetDataAccess.
		/// </summary>
		private IStatementBuilder dataAccess;
		private IStatementBuilder sourceAccess;
		/// <summary>
		/// Handle created by InitializeParameters when there is no transaction id and no injected
		/// access; closed and dropped in Release.
		/// </summary>
		private IPlanner localPlanner; 
	
		/// <summary>
		/// Optional visitor supplied by the caller; CreateRowDecorator combines it with name
		/// mapping.
		/// </summary>
		private IErrorReporter rowDecorator;
		private ItemList2<ColumnSpec3> cacheHandlers;
		/// <summary>
		/// Column metadata keyed by normalized source table name, filled on first use in CacheData
		/// and never cleared by this class.
		/// </summary>
		private ConnectionProperties<string, ColumnInfoCollection> columnInfoCache = new ConnectionProperties<string, ColumnInfoCollection>();
		private bool useChangeDataCapture = false;
		/// <summary>
		/// Set by Prepare; when true, progress is ended in Release instead of at the end of each
		/// BuildResult.
		/// </summary>
		private bool prepared = false;
		public CacheStatement() : this(true) { }
		/// <summary>
		/// allowPassThrough feeds the cache-flag check in ValidatePassThrough.
		/// </summary>
		public CacheStatement(bool allowPassThrough) {
			this.AllowPassThrough = allowPassThrough;
		} 
		public void SetDataAccess(IStatementBuilder access) {
			dataAccess = access;
		} 
		public void SetRowDecorator(IErrorReporter decorator) {
			rowDecorator = decorator;
		} 
		public void SetCacheHandlers(ItemList2<ColumnSpec3> handlers) {
			cacheHandlers = handlers;
		} 
		public override void SetQuery(ParsedStatement query) {
			base.SetQuery(query);
			// Options depend on the query's option list, so a new query makes the next
			// RefreshSchema rebuild them; BuildOptions returns early while Options2 is set.
			Options2 = null;
		} 
		public override void RefreshSchema() {
			base.RefreshSchema();
			BuildOptions();
		} 
		public override void Release() {
			// localPlanner is closed only when it also implements IStatementBuilder, which is the
			// type InitializeParameters creates it from.
			if (localPlanner is IStatementBuilder) {
				(localPlanner as IStatementBuilder).Close();
			}
			localPlanner = null;
			// A prepared statement may run BuildResult several times, so the progress entry
			// registered under Options2.Prefix is removed once here.
			if (prepared) {
				EndProgress(Options2.Prefix);
			}
			base.Release();
		} 
		public override EvdeFenStatement Prepare() {
			prepared = true;
			EvdeFenStatement command = base.Prepare();
			return command;
		} 
		/// <summary>
		/// Rejects queries the cache path cannot run before any connection work happens; the batch
		/// and transaction size checks read Options2, so BuildOptions must already have produced
		/// it.
		/// </summary>
		protected internal override void ValidatePassThrough() {
			base.ValidatePassThrough();
			// When pass-through is allowed, the database must carry the cache flag or the
			// statement is refused as read-only.
			if (this.AllowPassThrough && !base.Database.HasFlag(ScriptingOptions.CacheFlag)) {
				throw CreateReadOnlyError("CacheStatement", "CACHE");
			} 
			if (Query == null) {
				throw ErrorFactory5.Create("ExecutionException", "Invalid query [{0}].", new object[] {"<NULL>"});
			} 
			if (Query.AsInsert() == null) {
				throw ErrorFactory5.Create("ExecutionException", "Invalid query [{0}].", new object[] {Query.GetText()});
			} 
			QueryStatement statement = Query.AsInsert();
			ColumnSchemaRow inner = statement.GetInnerQuery();
			// A missing inner query is acceptable only for rename and transaction commands, which
			// carry their arguments on the statement itself.
			if (inner == null) {
				if (!statement.IsRename() && !statement.IsTransactionCommand()) {
					throw ErrorFactory5.Create("ExecutionException", "Invalid query [{0}].", new object[] {Query.GetText()});
				} 
			} else if (inner is GetDeletedStatement || inner is SelectStatement) {
				// Batch size must be at least 1. Transaction size is checked only when Enabled (no
				// named transaction), and -1 still passes, so only -2 or lower fails.
				if (Options2.BatchSize < 1) {
					throw new Exception(ErrorFactory5.Format("Invalid batch size: [{0}]", new object[] {Options2.BatchSize}));
				} 
				if (Options2.Enabled && Options2.MaxRows < -1) {
					throw new Exception(ErrorFactory5.Format("Invalid transaction size: [{0}]", new object[] {Options2.MaxRows}));
				} 
			} else if (statement.GetInnerQuery() is RawStatement) {} else {
				throw ErrorFactory5.Create("ExecutionException", "Unsupported cache query: {0}", new object[] {DataStatement.GetDialect().FormatNode(inner)});
			} 
		} 
		/// <summary>
		/// Chooses the handle later used by GetPlanner and GetDataAccess: transaction commands need
		/// none here, an empty transaction id creates a local handle, and a named id must match an
		/// open transaction or the call throws.
		/// </summary>
		protected internal override void InitializeParameters() {
			QueryStatement statement = Query.AsInsert();
			string transactionId = statement.GetTransactionId();
			if (statement.IsTransactionCommand()) {
			} else if (StringUtil.IsNullOrEmpty(transactionId)) {
				// The null checks stop a repeated call from opening another local handle while one
				// is still held.
				if (dataAccess == null && localPlanner == null) {
					IStatementBuilder access = base.Database.GetCommandHandle(true);
					localPlanner = (IPlanner)access;
					access.Initialize();
				} 
			} else {
				// The handle belongs to the transaction map; Release closes only localPlanner, so
				// this handle ends through a commit or rollback with the same id.
				dataAccess = FindTransaction(transactionId);
				if (dataAccess == null) {
					throw ErrorFactory5.Create("ExecutionException", "The transaction [{0}] does not exist.", new object[] {transactionId});
				} 
			} 
		} 
		/// <summary>
		/// Dispatches in a fixed order: begin, commit, rollback, rename, then cache or get-deleted
		/// by the inner query's type; anything else throws. Progress is ended in the finally unless
		/// the statement was prepared.
		/// </summary>
		protected internal override ResultSet BuildResult() {
			QueryStatement statement = RegisterCacheQuery(Query.AsInsert());
			ColumnSchemaRow inner = statement.GetInnerQuery();
			string transactionId = statement.GetTransactionId();
			// Returns null unless Options2.Prefix was already non-empty, so EndProgress then does
			// nothing.
			string progressId = BeginProgress();
			TraceLog.Log("Execute Cache", new object[] {Query.GetText()});
			try {
				if (statement.IsBeginTransaction()) {
					return OpenTransaction(transactionId);
				} if (statement.IsCommit()) {
					return CommitTransaction(transactionId);
				} if (statement.IsRollback()) {
					return RollbackTransaction(transactionId);
				} if (statement.IsRename()) {
					return RenameTable(statement.GetTable(), statement.GetNewName());
				}  if (inner is SelectStatement || statement.GetInnerQuery() is RawStatement) {
					return CacheData();
				} if (inner is GetDeletedStatement) {
					return DeleteFromCache();
				} 
					throw ErrorFactory5.Create("CacheStatement", "Unsupported cache query: {0}", new object[] {DataStatement.GetDialect().FormatNode(statement.GetInnerQuery())});
			} finally {
				// When prepared, the progress entry outlives this call and Release ends it
				// instead.
				if (!prepared) {
					EndProgress(progressId);
				}
			}
		} 
		/// <summary>
		/// Logs the affected row count, lets the base class wrap the result, then hands the schema,
		/// query and wrapped result to the connection's change tracker.
		/// </summary>
		protected internal override ResultSet WrapResult(ResultSet result) {
			long affected = result.GetRowCount();
			// Cache statements log the count as inserted or updated rows; other queries go to the
			// general query log only when caching is enabled.
			if (Query.AsInsert() != null) {
				base.Database.WriteLog(1, LogEntry.SqlCacheLog, LocalizedMessages2.Format("Cache: {0} rows inserted or updated.", new object[] {affected}), new object[0]);
			} else if (base.Database.IsCachingEnabled()) {
				ConnectionHelper.LogQueryEnd(base.Database, Query, ExecutionMode2, affected, StartTime);
			} 
			result = base.WrapResult(result);
			ChangeTracker tracker = base.Database.GetCursor();
			tracker.Track(CreateSchema(), Query, result);
			return result;
		} 
		/// <summary>
		/// Logs the cancel, then either cancels through the base class or, when a source handle is
		/// in use and a command is prepared, marks the statement cancelled and passes the command
		/// to that handle.
		/// </summary>
		public override void Cancel() {
			if (Scope != null) {
				Scope.Log(4, LogEntry.ExecOriginLog.WithPrefix(base.Database.GetUserConnectionId()), "Cancel SQL: '{0}'.", new object[] {Query.GetText()});
			} 
			if (this.sourceAccess == null) {
				base.Cancel();
			} else if (PreparedCommand != null) {
				base.Cancelled = true;
				this.sourceAccess.Attach(PreparedCommand);
			} 
		} 
		/// <summary>
		/// Translates the replication options written in the query into the QueryOptions fields
		/// that the planner, ValidatePassThrough and the adapters in CacheData read.
		/// </summary>
		private void BuildOptions() {
			if (Options2 == null && base.Database != null) {
				ReplicationOptions replication = null;
				try {
					// Option names are lower-cased by ToOptionMap, and a query without options
					// passes a null map. Any parse error is rethrown as a plain exception carrying
					// only its message.
					replication = ReplicationOptions.CreateFromSection(base.Database.GetSqlState(), ToOptionMap(Query.AsInsert().GetOptions()), null);
				} catch (Exception ex) {
					throw new Exception(StringUtil.GetErrorMessage(ex));
				} 
					
				// An empty suffix is replaced with a fixed default.
				if (StringUtil.IsNullOrEmpty(replication.TempTableSuffix)) {
					replication.TempTableSuffix = "evdefen_c_temp";
				} 
				QueryStatement statement = Query.AsInsert();
				// A non-insert query still gets options, computed from an empty statement.
				statement = statement == null ? new QueryStatement((SqlDialect)null) : statement;
				ColumnSchemaRow inner = statement.GetInnerQuery();
				Options2 = new QueryOptions();
				// Schema-only statements get 1 whatever the inner query is; otherwise select and
				// raw give 3, get-deleted 4 and anything else 0. CacheData switches execution mode
				// when this is 1 or less.
				if (!statement.IsSchemaOnly()) {
					if (inner is SelectStatement || inner is RawStatement) {
						Options2.StyleFlags = 3;
					} else if (inner is GetDeletedStatement) {
						Options2.StyleFlags = 4;
					} else {
						Options2.StyleFlags = 0;
					} 
				} else {
					Options2.StyleFlags = 1;
				} 
				// The fixed flag set applies only when the replication option asks for schema
				// changes and the statement has no alter-schema clause of its own; bit 1 is then
				// added for drop-existing from either the statement or the options.
				if (!statement.HasAlterSchema() && replication.AlterSchema) {
					Options2.WriteFlags = 58;
				} else {
					Options2.WriteFlags = 0;
				} 
				if (statement.HasDropExisting() || replication.DropExisting) {
					Options2.WriteFlags |= 1;
				} 
				// ReadFlags is a bit set from four independent options: 1 truncate, 2 string
				// truncation, 4 invalid dates as null, 8 binary truncation; for example truncate
				// plus binary truncation gives 1 | 8 = 9.
				Options2.ReadFlags = 0;
				if (statement.HasTruncate() || replication.TruncateTableData) {
					Options2.ReadFlags |= 1;
				} 
				if (replication.AutoTruncateStrings) {
					Options2.ReadFlags |= 2;
				} 
				if (replication.ReplaceInvalidDatesWithNull) {
					Options2.ReadFlags |= 4;
				} 
				if (replication.AutoTruncateBinary) {
					Options2.ReadFlags |= 8;
				} 
				// Upper-case identifiers win when both case options are set: 1 for upper, 2 for
				// lower, 0 for neither.
				if (replication.StoreUpperCaseIdentifiers) {
					Options2.Retries = 1;
				} else if (replication.StoreLowerCaseIdentifiers) {
					Options2.Retries = 2;
				} else {
					Options2.Retries = 0;
				} 
				Options2.Verbose = false;
				Options2.BatchSize = replication.BatchSize;
				Options2.MaxRows = replication.TransactionSize;
				Options2.TimeoutSeconds = replication.CommandTimeout;
				Options2.Prefix = null;
				Options2.Compact = !replication.ColumnNameIncludeVowels;
				Options2.MaxDepth = replication.ColumnNameMaxSize;
				// True only outside a named transaction, which limits the transaction size check
				// in ValidatePassThrough to that case.
				Options2.Enabled = StringUtil.IsNullOrEmpty(statement.GetTransactionId());
				Options2.Level = replication.DisableBackup ? 0 : 1;
				Options2.Offset = replication.LongTextSize;
				Options2.Rank = replication.LongBinarySize;
				Options2.Step = replication.BytesPerCharacter;
				Options2.Cached = true;
				Options2.Template = replication.TempTableSuffix;
				Options2.Compressed = replication.MergeAlways;
				Options2.SchemaName = replication.CustomizedDatetimeFormat;
				Options2.Collation = replication.Culture;
				Options2.Unique = replication.StoreGmtDateTime;
				Options2.TableName = replication.DeletionBehavior;
				Options2.Persist = replication.UseTempTable;
				Options2.Overwrite = replication.UseLocalDateTime;
				Options2.Encoding = replication.DestinationTimeZone;
				Options2.Format = replication.Collation;
				// Both settings are tri-state: 0 when the text is empty, 1 when it parses as true,
				// 2 otherwise. Any exception is swallowed, and one from the Width line also leaves
				// Depth unassigned.
				try {
					Options2.Width = StringUtil.IsNullOrEmpty(replication.MergeWithSourceKey) ? 0 : StringUtil.ParseBoolean(replication.MergeWithSourceKey, false) ? 1 : 2;
					Options2.Depth = StringUtil.IsNullOrEmpty(replication.CreateWithoutPrimaryKey) ? 0 : StringUtil.ParseBoolean(replication.CreateWithoutPrimaryKey, false) ? 1 : 2;
				} catch (Exception) {}
			} 
		} 
		/// <summary>
		/// Replaces each name that matches a column's GetPassword case-insensitively with that
		/// column's GetUnitName, editing the array in place and returning it; unmatched names stay
		/// as they are and a null array returns null. For example {"a","b"} with one column
		/// matching "A" becomes {that column's unit name,"b"}.
		/// </summary>
		private static string[] MapColumnNames(ConnectionSettings5[] columns, string[] names) {
			if (names == null) {
				return null as string[];
			} 
				for (int i = 0 ; i < names.Length ; i++) {
					int j;
					for (j = 0 ; j < columns.Length ; j++) {
						if (StringUtil.EqualsIgnoreCase(names[i], columns[j].GetPassword())) {
							break;
						} 
					} 
					if (j < columns.Length) {
						names[i] = columns[j].GetUnitName();
					} 
				} 
			return names;
		} 
		/// <summary>
		/// Registers the statement with a cache query context bound to the database's cache catalog
		/// and schema, then returns the same statement object for BuildResult to use.
		/// </summary>
		private QueryStatement RegisterCacheQuery(QueryStatement statement) {
			CacheQueryContext context = new CacheQueryContext();
			context.SetCatalog(base.Database.GetCacheCatalog());
			context.SetSchema(base.Database.GetCacheSchema());
			context.SetMode(7);
			ParsedStatement parsed = new ParsedStatement(null as string, statement as ColumnSchemaRow, CommandKind.Cache);
			context.Register(parsed);
			return statement;
		} 
		/// <summary>
		/// Opens a transaction under a normalized id; the duplicate check, handle creation and
		/// insertion all run under the map lock, so two concurrent opens of the same id cannot both
		/// succeed.
		/// </summary>
		private ResultSet OpenTransaction(string transactionId) {
			if (!StringUtil.IsNullOrEmpty(transactionId)) {
			} else {
				throw ErrorFactory5.Create("ExecutionException", "Transaction Id was missing.", new object[] {});
			} 
			string key;
			IStatementBuilder access;
			lock (openTransactions) {
				key = StringUtil.NormalizeKey(transactionId);
				if (!openTransactions.ContainsKey(key)) {
				} else {
					throw ErrorFactory5.Create("ExecutionException", "Transaction [{0}] is already open.", new object[] {transactionId});
				}
			
				access = base.Database.GetCommandHandle(true);
				access.Initialize();
				access.BeginTransaction();
				// The handle stays open in the static map until a commit or rollback with the same
				// id removes it.
				openTransactions.Set(key, access);
			}
				
			if (Scope != null) {
				Scope.Log(3, LogEntry.SqlTranscriptLog.WithPrefix(base.Database.GetUserConnectionId()), "The transaction '{0}' is opened.", new object[] {transactionId});
			} 
			// Transaction commands return an empty result reporting zero rows.
			return new QueryBuilder(base.Database, null).SetRowCount(0).Build();
		} 
		/// <summary>
		/// Looks up the handle by normalized id under the lock, commits and closes it, then removes
		/// it from the map; an unknown or empty id throws.
		/// </summary>
		private ResultSet CommitTransaction(string transactionId) {
			if (!StringUtil.IsNullOrEmpty(transactionId)) {
			} else {
				throw ErrorFactory5.Create("ExecutionException", "Transaction Id was missing.", new object[] {});
			} 
			IStatementBuilder access;
			string key;
			lock (openTransactions) {
				key = StringUtil.NormalizeKey(transactionId);
				if (openTransactions.ContainsKey(key)) {
					access = openTransactions.Get(key);
				} else {
					throw ErrorFactory5.Create("ExecutionException", "The transaction [{0}] does not exist.", new object[] {transactionId});
				}
			
				access.Commit();
				access.Close();
				openTransactions.Remove(key);
			}
				
			if (Scope != null) {
				Scope.Log(3, LogEntry.SqlTranscriptLog.WithPrefix(base.Database.GetUserConnectionId()), "The transaction '{0}' is committed.", new object[] {transactionId});
			} 
			return new QueryBuilder(base.Database, null).SetRowCount(0).Build();
		} 
		/// <summary>
		/// Same lookup and removal rules as CommitTransaction, but the handle is rolled back.
		/// </summary>
		private ResultSet RollbackTransaction(string transactionId) {
			if (!StringUtil.IsNullOrEmpty(transactionId)) {
			} else {
				throw ErrorFactory5.Create("ExecutionException", "Transaction Id was missing.", new object[] {});
			} 
			IStatementBuilder access;
			string key;
			lock (openTransactions) {
				key = StringUtil.NormalizeKey(transactionId);
				if (openTransactions.ContainsKey(key)) {
					access = openTransactions.Get(key);
				} else {
					throw ErrorFactory5.Create("ExecutionException", "The transaction [{0}] does not exist.", new object[] {transactionId});
				}
			
				access.Rollback();
				access.Close();
				openTransactions.Remove(key);
			}
				
			if (Scope != null) {
				Scope.Log(3, LogEntry.SqlTranscriptLog.WithPrefix(base.Database.GetUserConnectionId()), "The transaction '{0}' is rollbacked.", new object[] {transactionId});
			} 
			return new QueryBuilder(base.Database, null).SetRowCount(0).Build();
		} 
		/// <summary>
		/// Builds a rename statement from the table and new name, renders it to SQL and runs it
		/// through the current data access handle; the command is kept in PreparedCommand so Cancel
		/// can reach it.
		/// </summary>
		private ResultSet RenameTable(QualifiedName table, string newName) {
			if (table == null || StringUtil.IsNullOrEmpty(table.GetName()) || StringUtil.IsNullOrEmpty(newName)) {
				throw new Exception("Cannot rename table without original name and new name");
			} 
			CommandBase2 target = new TableRenameTarget(QualifiedName.Begin(newName).GetAlias());
			RenameSource command = new RenameSource((SqlDialect)null);
			command.SetTarget(target);
			command.SetSource(table);
			IdentifierFormatter formatter = IdentifierFormatter.Create();
			formatter.Append(command);
			NamedItem item = new NamedItem(ParsedStatement.ParseSingle(formatter.ToSql()), 1, null, null);
			if (Scope != null) {
				Scope.Log(4, LogEntry.ExecOriginLog.WithPrefix(base.Database.GetUserConnectionId()), "Executing SQL: '{0}'.", new object[] {item.GetTarget().GetText()});
			} 
			try {
				PreparedCommand = GetDataAccess().CreateTableHandle(item);
				ResultSet result = GetDataAccess().CreateTable(PreparedCommand, new TypedValueList(), 0);
				if (Scope != null) {
					Scope.Log(3, LogEntry.ExecOriginLog.WithPrefix(base.Database.GetUserConnectionId()), "Executed SQL: '{0}'.", new object[] {item.GetTarget().GetText()});
				} 
				return result;
			} catch (Exception ex) {
				if (Scope != null) {
					Scope.Log(1, LogEntry.SqlTranscriptLog.WithPrefix(base.Database.GetUserConnectionId()), "Error: " + StringUtil.GetErrorMessage(ex), new object[0]);
				} 
				throw;
			} 
		} 
		/// <summary>
		/// Runs SQL against the source. Without a source handle a new statement is built on this
		/// database, with the raw text for pass-through or through the factory otherwise. With a
		/// source handle the command is prepared there, and change data capture goes through a sync
		/// strategy when that handle is a DataAccessBase.
		/// </summary>
		private ResultSet ExecuteSource(string sql, TypedValueList parameters, int mode, bool passThrough) {
			DataStatement statement;
			if (this.sourceAccess == null) {
				if (passThrough) {
					statement = new DirectExecuteStatement();
					statement.Attach(base.Database);
					statement.SetQuery(new ParsedStatement(sql, null, CommandKind.Unknown));
					statement.SetOptions(1);
					statement.RefreshSchema();
				} else {
					statement = new StatementFactory().CreateStatement(base.Database, 1, sql);
					if (statement is CachedStatementBase) {
						((CachedStatementBase) statement).SetFetchSize(1);
					} 
				} 
				statement.SetFetchSize(Options2.TimeoutSeconds);
				statement.ExecutionMode(mode);
				return statement.Execute(parameters);
			} 
			if (passThrough) {
				// Pass-through text is wrapped unparsed; otherwise it must parse as a single
				// statement.
				PreparedCommand = this.sourceAccess.CreateTableHandle(new NamedItem(new ParsedStatement(sql, null, CommandKind.Unknown), 1));
			} else {
				PreparedCommand = this.sourceAccess.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(sql), 1));
			} 
			PreparedCommand.SetTimeout(Options2.TimeoutSeconds);
			if (useChangeDataCapture && this.sourceAccess is DataAccessBase) {
				ChangeSyncStrategy strategy = (this.sourceAccess as DataAccessBase).CreateChangeSync(Options2.Flat, Options2.Quoted, Options2.Trim);
				return strategy.Execute(PreparedCommand, parameters);
			} 
				return this.sourceAccess.CreateTable(PreparedCommand, parameters, mode);
			
		} 
		/// <summary>
		/// Pulls rows from the source and synchronizes them into the destination. The live result
		/// is wrapped in this order: FiniteValueAdapter, MetadataColumnAdapter, an optional
		/// ColumnMappedResultSet, a delete or change tracking adapter, PseudoColumnFilterAdapter
		/// when metadata is cached, TrialVersionAdapter when the database's ItemCount is positive,
		/// then CachedRowReader, whose last values fill the summary row.
		/// </summary>
		private ResultSet CacheData() {
			long started = Clock.Now();
			IPlanner planner = GetPlanner();
			QueryStatement statement = Query.AsInsert();
			string sql;
			int mode = ExecutionMode2;
			ColumnInfoCollection columnInfo = null;
			bool passThrough = false;
			ColumnSchemaRow inner = statement.GetInnerQuery();
			bool allColumns = true;
			QualifiedName table = inner.GetTable();
			string tableKey = table == null ? null : StringUtil.NormalizeName(table.GetQualifiedName());
			if (inner is SelectStatement) {
				// With the flags BuildOptions sets, only a schema-only statement reaches 1 or less
				// here, and it runs in execution mode 2.
				if (Options2.StyleFlags <= 1) {
					mode = 2;
				} 
				// A derived table over exactly one source that is not a default node counts as
				// selecting a subset of columns, so the cached source metadata is passed on.
				if (inner is DerivedTable && (inner as DerivedTable).GetSources().GetCount() == 1 && !(inner is IDefaultNode)) {
					allColumns = false;
				} 
				// Metadata comes from the database's index lookup without a source handle, or from
				// the handle's column listing with one; it is fetched once per table key.
				if (!columnInfoCache.ContainsKey(tableKey)) {
					if (this.sourceAccess == null) {
						columnInfoCache.Set(tableKey, new ColumnInfoCollection(base.Database.GetIndexes(table.GetCatalog(), table.GetSchema(), table.GetName())));
					} else {
						columnInfoCache.Set(tableKey, new ColumnInfoCollection(this.sourceAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null)));
					} 
				} 
				if (!allColumns) {
					columnInfo = columnInfoCache.Get(tableKey);
				} 
				IdentifierFormatter formatter = IdentifierFormatter.Create();
				formatter.SetLogWriter(base.Database.GetLogWriter());
				formatter.Append(inner);
				sql = formatter.ToSql();
			} else {
				// Raw statements run their remaining text unparsed, as pass-through SQL.
				RawStatement raw = (RawStatement) inner;
				sql = raw.GetRemainder();
				passThrough = true;
			} 
			ResultSet result = this.ExecuteSource(sql, Parameters2, mode, passThrough);
			Int64 retrieved = Clock.Now();
			if (Scope != null) {
				Scope.Log(2, LogEntry.SqlCacheLog.WithPrefix(base.Database.GetUserConnectionId()), "Retrieving the live ResultSet is finished. Elapsed time: {0}ms", new object[] {(retrieved - started)});
			} 
			result = new FiniteValueAdapter(result);
			ColumnInfoCollection metadata = columnInfo;
			// Metadata is withheld when both Hidden and Nested are set.
			if (Options2.Hidden && Options2.Nested) {
				metadata = null;
			} 
			result = new MetadataColumnAdapter(result, metadata, cacheHandlers, Options2, allColumns);
			IErrorReporter decorator = CreateRowDecorator(planner);
			// With a decorator, column names are rewritten and Options2.Columns is remapped to the
			// rewritten names so the later column filter compares matching names.
			if (decorator != null) {
				ParsedStatement parsed = new ParsedStatement(sql, inner, CommandKind.Select);
				result = new ColumnMappedResultSet(decorator, parsed, result);
				Options2.Columns = MapColumnNames(result.GetColumns(), Options2.Columns);
			} 
			// ReadOnly decides how deletions appear: change data capture keeps its own handling,
			// Flat adds change tracking columns, anything else a deleted marker; outside ReadOnly,
			// Flat or a SoftDelete deletion behavior picks the same adapters, and otherwise none
			// is added.
			if (Options2.ReadOnly) {
				if (useChangeDataCapture) {
					if (Options2.Hidden && Options2.Nested) {
						result = new RowNumberReader(result, Options2.Comment);
					} 
					if (Scope != null) {
						Scope.Log(2, LogEntry.SqlCacheLog.WithPrefix(base.Database.GetUserConnectionId()), "Change data capture is always employing the soft_delete mechanism whatever the ReplicateOption is set to", new object[0]);
					} 
				} else if (Options2.Flat) {
					result = new ChangeTrackingColumnAdapter(result, Options2.Quoted, Options2.Suffix, Options2.Verbose, false, Options2.Trim);
					(result as ChangeTrackingColumnAdapter).SetLabel(Options2.Delimiter);
				} else {
					result = new DeletedMarkerColumnAdapter(result);
				} 
			} else if (Options2.Flat) {
				result = new ChangeTrackingColumnAdapter(result, Options2.Quoted, Options2.Suffix, Options2.Verbose, true, Options2.Trim);
			} else if (StringUtil.EqualsIgnoreCase(Options2.TableName, "SoftDelete")) {
				result = new DeletedMarkerColumnAdapter(result);
			} 
			Int64 transformed = Clock.Now();
			if (Scope != null) {
				Scope.Log(2, LogEntry.SqlCacheLog.WithPrefix(base.Database.GetUserConnectionId()), "Transforming ResultSet is finished. Elapsed time: {0}ms", new object[] {(transformed - retrieved)});
			} 
			// The pseudo-column filter is added only when metadata for the table was cached above.
			if (tableKey != null && columnInfoCache.Get(tableKey) != null) {
				result = new PseudoColumnFilterAdapter(result, columnInfoCache.Get(tableKey), Options2.Columns, Scope);
			} 
			try {
				if (base.Database.ItemCount > 0) {
					result = new TrialVersionAdapter(result, base.Database.ItemCount);
				} 
				// CachedRowReader must be the outermost wrapper, because its cached value and key
				// are read after synchronization for the summary.
				result = new CachedRowReader(result, Options2, useChangeDataCapture);
				ResultBuffer buffer = planner.Synchronize(result, statement.GetTable(), Options2);
				ResultSet summary = CreateResult(buffer, base.Database, (result as CachedRowReader).GetCachedValue(), (result as CachedRowReader).GetCacheKey());
				return summary;
			} catch (Exception ex) {
				if (Scope != null) {
					Scope.Log(0, LogEntry.SqlCacheLog.WithPrefix(base.Database.GetUserConnectionId()), "Cache failed: " + StringUtil.GetErrorMessage(ex), new object[] {});
				} 
				throw;
			} finally {
				try {
					if (result != null) {
						result.Close();
					} 
				} catch (Exception) {}
				Int64 finished = Clock.Now();
				if (Scope != null) {
					Scope.Log(2, LogEntry.SqlCacheLog.WithPrefix(base.Database.GetUserConnectionId()), "Caching is finished. Elapsed time: {0}ms", new object[] {(finished - started)});
				} 
			} 
		} 
		/// <summary>
		/// Runs the get-deleted query against the source and synchronizes the result with LoadFlags
		/// bit 1 flipped. Any failure to read the destination's columns is treated like a missing
		/// table and yields a zero-row summary.
		/// </summary>
		public ResultSet DeleteFromCache() {
			QueryStatement statement = Query.AsInsert();
			ConnectionSettings5[] columns;
			QualifiedName table;
			try {
				table = statement.GetTable();
				columns = GetDataAccess().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
			} catch (Exception) {
				columns = null;
			} 
				
			if (columns != null && columns.Length != 0) {
				IPlanner planner = GetPlanner();
				GetDeletedStatement deleted = (GetDeletedStatement) statement.GetInnerQuery();
				IdentifierFormatter formatter = IdentifierFormatter.Create();
				formatter.SetLogWriter(base.Database.GetLogWriter());
				formatter.Append(deleted);
				string sql = formatter.ToSql();
				ResultSet result = this.ExecuteSource(sql, Parameters2, ExecutionMode2, false);
				try {
					result = new CachedRowReader(result, Options2, useChangeDataCapture);
					int loadFlags = Options2.LoadFlags;
					// XOR flips bit 1 for this call only: 0 becomes 1 and 1 becomes 0. The finally
					// restores the saved value even when Synchronize throws, because Options2 is
					// reused by later executions.
					Options2.LoadFlags ^= 1;
					ResultBuffer buffer;
					try {
						buffer = planner.Synchronize(result, statement.GetTable(), Options2);
					} finally {
						Options2.LoadFlags = loadFlags;
					}
					return CreateResult(buffer, base.Database, (result as CachedRowReader).GetCachedValue(), (result as CachedRowReader).GetCacheKey());
				} catch (Exception ex) {
					if (Scope != null) {
						Scope.Log(0, LogEntry.SqlCacheLog.WithPrefix(base.Database.GetUserConnectionId()), "Delete from Cache failed: " + StringUtil.GetErrorMessage(ex), new object[] {});
					} 
					throw;
				} finally {
					try {
						if (result != null) {
							result.Close();
						} 
					} catch (Exception) {}
				} 
			} else {
				if (Scope != null) {
					Scope.Log(2, LogEntry.SqlCacheLog.WithPrefix(base.Database.GetUserConnectionId()), "Skipping GetDeleted: The Destination table does not exist.", new object[] {});
				} 
				// The summary still has all five columns, with a null time and key.
				return CreateResult(new ResultBuffer(), base.Database, null, null);
			} 
		} 
		/// <summary>
		/// Registers progress only when Options2.Prefix is non-empty, then overwrites Prefix with
		/// the new id so Release can unregister it later.
		/// </summary>
		private string BeginProgress() {
			if (!StringUtil.IsNullOrEmpty(Options2.Prefix)) {
				string progressId = ProgressTracker2.Register(this, DateTimeParser.Now());
				ProgressTracker2.SetActive(progressId, true);
				Options2.Prefix = progressId;
				return progressId;
			} 
				return null as string;
		} 
		private void EndProgress(string progressId) {
			if (!StringUtil.IsNullOrEmpty(progressId)) {
				ProgressTracker2.Unregister(progressId);
			} 
		} 
		/// <summary>
		/// An injected or transaction handle must itself be a planner; otherwise the local handle
		/// from InitializeParameters is used, and having neither throws.
		/// </summary>
		private IPlanner GetPlanner() {
			if (dataAccess != null) {
				if (dataAccess is IPlanner) {
					return dataAccess as IPlanner;
				} 
					throw new Exception("Unable to cast the DataContext to IBulkTransfer");
			} else if (localPlanner == null) {
				throw new Exception("Unable to cast the DataContext to IBulkTransfer");
			} 
				return localPlanner;
			
		} 
		/// <summary>
		/// Same precedence as GetPlanner: dataAccess first, then localPlanner when it is also a
		/// statement builder, otherwise an exception.
		/// </summary>
		private IStatementBuilder GetDataAccess() {
			return dataAccess != null ? dataAccess as IStatementBuilder : localPlanner is IStatementBuilder ? localPlanner as IStatementBuilder : throw new Exception("Unable to cast the Transfer to IDataAccess");
		} 
		/// <summary>
		/// Returns null for an empty id or one not in the map; the caller decides whether that is
		/// an error.
		/// </summary>
		private IStatementBuilder FindTransaction(string transactionId) {
			if (!StringUtil.IsNullOrEmpty(transactionId)) {
				string key = StringUtil.NormalizeKey(transactionId);
				lock (openTransactions) {
					if (openTransactions.ContainsKey(key)) {
						return openTransactions.Get(key);
					} 
				} 
			} 
				return null as IStatementBuilder;
		} 
		/// <summary>
		/// Returns the caller's decorator unchanged unless a name length limit, compaction or a
		/// driver-access planner calls for name mapping; then the mapper is combined with it, and
		/// the planner's internal column names are added when present.
		/// </summary>
		private IErrorReporter CreateRowDecorator(IPlanner planner) {
			IErrorReporter decorator = rowDecorator;
			if (Options2.MaxDepth > 0 || Options2.Compact || planner is EvdeFenDriverAccess) {
				NameMappingVisitor mapper = new NameMappingVisitor();
				if (Options2.MaxDepth > 0 || Options2.Compact) {
					mapper.SetLengthLimit(Options2.MaxDepth);
					mapper.SetIncludeAll(Options2.Compact);
				} 
				if (planner is EvdeFenDriverAccess) {
					string pattern = null;
					// With driver access, the identifier pattern stored in the destination's
					// system table is read and given to the mapper; a failed lookup is logged and
					// mapping proceeds without a pattern.
					string sql = "SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = 'IDENTIFIER_PATTERN'";
					NamedItem item = new NamedItem(ParsedStatement.ParseSingle(sql), 1, null, null);
					EvdeFenStatement command = null;
					ResultSet result = null;
					try {
						command = (planner as EvdeFenDriverAccess).CreateTableHandle(item);
						result = (planner as EvdeFenDriverAccess).CreateTable(command, null, 0);
						if (result.HasRows()) {
							pattern = (string) result.GetValueAt(0, 16);
						} 
					} catch (Exception ex) {
						if (Scope != null) {
							Scope.Log(3, LogEntry.SqlCacheLog.WithPrefix(base.Database.GetUserConnectionId()), " Unable to get the identifier pattern to normalize the column name, error: {0}", new object[] {StringUtil.GetErrorMessage(ex)});
						} 
					} finally {
						try {
							if (result != null) {
								result.Close();
							} 
						} catch (Exception) {}
						try {
							if (command != null) {
								command.Close();
							} 
						} catch (Exception) {}
					} 
					if (!StringUtil.IsNullOrEmpty(pattern)) {
						mapper.SetPattern(pattern);
					} 
				} 
				decorator = (decorator == null) ? (IErrorReporter) mapper : new CompositeVisitor(decorator, mapper);
				if (planner is DataAccessBase && (planner as DataAccessBase).GetInternalColumnNames() != null) {
					decorator = new CompositeVisitor(decorator, (planner as DataAccessBase).GetInternalColumnNames());
				} 
			} 
			return decorator;
		} 
		/// <summary>
		/// Builds a one-row result with five columns: last max time, affected rows, last primary
		/// key, error code and error message. On error the code is an empty string and the message
		/// comes from the buffer's error; otherwise both are null. The known row count is the
		/// buffer count, not the single summary row.
		/// </summary>
		private static ResultSet CreateResult(ResultBuffer buffer, ConnectionContext connection, object lastMaxTime, string lastPrimaryKey) {
			TypeMappingList row = new TypeMappingList();
			row.Add(lastMaxTime);
			row.Add(buffer.Count);
			row.Add(lastPrimaryKey);
			if (buffer.Error != null) {
				row.Add("");
				row.Add(StringUtil.GetErrorMessage(buffer.Error));
			} else {
				row.Add(null);
				row.Add(null);
			} 
			ConnectionSettings5[] columns = new ConnectionSettings5[5];
			int index = 0;
			columns[index++] = CreateColumn(0, "LAST_RECORD_MAX_TIME", 6, 0);
			columns[index++] = CreateColumn(1, "AFFECTED_ROWS", 11, 0);
			columns[index++] = CreateColumn(2, "LAST_PRIMARY_KEY", 16, 2000);
			columns[index++] = CreateColumn(3, "LAST_ERROR_CODE", 16, 50);
			columns[index++] = CreateColumn(4, "LAST_ERROR_MESSAGE", 16, 2000);
			ResultList<TypeMappingList> rows = new ResultList<TypeMappingList>();
			rows.Add(row);
			CachedResultSet cached = new CachedResultSet((IDatabaseEx) connection, columns, rows);
			cached.SetKnownRowCount(buffer.Count);
			cached.Reset();
			ResultSet result = cached;
			return result;
		} 
		/// <summary>
		/// Every other metadata field is fixed; only the ordinal, name, type code and size vary.
		/// </summary>
		private static ExtendedSettings CreateColumn(Int32 ordinal, string name, int dataType, int size) {
			ExtendedSettings column = new ExtendedSettings(ordinal, "", "", "", "", name, name, dataType, 0, size, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return column;
		} 
		/// <summary>
		/// Turns the query's option list into a map keyed by lower-cased name, each value evaluated
		/// as text with "" as the fallback; a null or empty list gives null rather than an empty
		/// map.
		/// </summary>
		private static ConnectionProperties<string, string> ToOptionMap(ItemList2<OptionItem> options) {
			if (options != null && options.GetCount() > 0) {
				ConnectionProperties<string, string> map = new ConnectionProperties<string, string>();
				using (ItemListEnumerator<OptionItem> enumerator = options.GetEnumerator()) {
					while (enumerator.MoveNext()) {
						OptionItem option = enumerator.Current;
						map.Set(option.GetName().ToLower(), option.GetValue().Evaluate().AsString(""));
					} 
				} 
				return map;
			} 
				return null as ConnectionProperties<string, string>;
			
		} 
		/// <summary>
		/// Shared by all instances; every access in this class locks on this object and uses keys
		/// normalized by StringUtil.NormalizeKey.
		/// </summary>
		public static ConnectionProperties<string, IStatementBuilder> openTransactions = new ConnectionProperties<string, IStatementBuilder>();
	} 
	
	
	
	/// <summary>
	/// Result wrapper that lets a visitor rename or reorder columns, then reads values through a
	/// map from the new column positions to the inner ones.
	/// </summary>
	internal sealed class ColumnMappedResultSet : ResultSet
	{
		private ParsedStatement statement;
		private IErrorReporter decorator;
		private ResultSet inner;
		private ConnectionSettings5[] columns;
		private ResultEventArgs2 eventArgs;
		/// <summary>
		/// Entry i holds the inner column for output column i. It is filled only by GetColumns, so
		/// GetColumns must run before any value is read, otherwise every index reads inner column
		/// 0.
		/// </summary>
		private int[] columnMap;
		public ColumnMappedResultSet(IErrorReporter decorator, ParsedStatement statement, ResultSet inner) {
			this.statement = statement;
			this.decorator = decorator;
			this.inner = inner;
			// The map is sized by the inner column count.
			eventArgs = new ResultEventArgs2(this.statement, this.inner.GetColumns());
			columnMap = new int[eventArgs.rows.Length];
		} 
		public bool AtStart() {
			bool result = false;
			return result;
		} 
		public bool HasRows() {
			bool result = inner.HasRows();
			return result;
		} 
		public bool IsNullAt(int index) {
			bool result = false;
			return result;
		} 
		public void Close() {
			inner.Close();
		} 
		/// <summary>
		/// Runs the decorator once and caches the resulting columns. If it supplies updated
		/// columns, each is matched to an inner column by case-insensitive GetPassword; otherwise
		/// the map is the identity. For example, updated columns {B,A} over inner {A,B} give the
		/// map {1,0}.
		/// </summary>
		public ConnectionSettings5[] GetColumns() {
			if (columns == null) {
				decorator.Process(eventArgs);
				if (eventArgs.updatedRows == null) {
					columns = inner.GetColumns();
					for (int i = 0 ; i < eventArgs.rows.Length ; i++) {
						columnMap[i] = i;
					} 
				} else {
					columns = eventArgs.updatedRows;
					for (int i = 0 ; i < eventArgs.updatedRows.Length ; i++) {
						string name = eventArgs.updatedRows[i].GetPassword();
						for (int j = 0 ; j < eventArgs.rows.Length ; j++) {
							if (StringUtil.EqualsIgnoreCase(name, eventArgs.rows[j].GetPassword())) {
								columnMap[i] = j;
								break;
							} 
						} 
					} 
				} 
			} 
				return columns;
		} 
		/// <summary>
		/// Translates the requested position through columnMap before reading from the inner
		/// result.
		/// </summary>
		public object GetValue(int index) {
			object value = inner.GetValue(columnMap[index]);
			return value;
		} 
		public object GetValueAt(int index, int type) {
			object value = inner.GetValueAt(columnMap[index], type);
			return value;
		} 
		/// <summary>
		/// A failure while building the columns is reported as zero columns.
		/// </summary>
		public int GetColumnCount() {
			try {
				return GetColumns().Length;
			} catch (Exception) {
				return 0;
			} 
		} 
		public int GetRowCount() {
			int count = inner.GetRowCount();
			return count;
		} 
		
		public void ApplyVisitor(IConnectionHandler handler) {
		} 
	} 
} 

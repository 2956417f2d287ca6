/*
 * Reconciles a destination table's schema with an incoming ResultSet and then writes the rows
 * through a bulk writer picked from the options and the current action. Synchronize is the entry
 * point. On the first call, or when style flag 1 forces it, Synchronize runs ResolveColumns inside
 * a schema transaction; ResolveColumns may create, drop, back up or alter the table. The resulting
 * columns and key ordinals are kept in a SyncState2, and TransferRows then runs a writer, replays
 * any rows left in that writer's cache through a second writer, and commits. The SyncState2 lives
 * across calls until options.ShowHeader is false, and a failed transfer restores the table from
 * the backup held there.
 */
using System;
namespace DataProvider
{
	/// <summary>
	/// Keeps one SyncState2 between Synchronize calls for the table being written. Every writer it
	/// creates receives this object through SetSettings and the current updateEnabled value through
	/// SetUpdateEnabled.
	/// </summary>
	internal class TableWriter:IPlanner
	{
		protected internal DataAccessBase SourceDb;
		protected internal Logger logger;
		/// <summary>
		/// Passed unchanged to the constructor of every writer that CreateWriter returns.
		/// </summary>
		protected internal int BatchSize;
		/// <summary>
		/// Null until the first Synchronize call, and set back to null when a call ends with
		/// options.ShowHeader false, so the next call resolves the columns again.
		/// </summary>
		protected internal SyncState2 SyncState;
		/// <summary>
		/// Fallback that GetAction returns while no override is set through SetAction.
		/// </summary>
		private int defaultAction;
		/// <summary>
		/// 0 means no override. Any other value wins over defaultAction in GetAction.
		/// </summary>
		private int action;
		/// <summary>
		/// Forwarded to each writer through SetUpdateEnabled and changed only by SetProgress.
		/// </summary>
		private bool updateEnabled;
		/// <summary>
		/// Built lazily by CompareTypes. A type code's position in the list is its rank, so a later
		/// position counts as wider.
		/// </summary>
		private RecordList2<int> numericTypeRanks;
		private RecordList2<int> floatTypeRanks;
		/// <summary>
		/// Uses default action 1, which CreateWriter maps to TempTableMergeWriter when style flag 2
		/// is set.
		/// </summary>
		public TableWriter(DataAccessBase sourceDb, Logger logger, int batchSize):this(sourceDb, logger, batchSize, 1)
		{
		}
		public TableWriter(DataAccessBase sourceDb, Logger logger, int batchSize, int defaultAction)
		{
			SourceDb = sourceDb;
			this.logger = logger;
			BatchSize = batchSize;
			this.defaultAction = defaultAction;
			// Starts with no override, so GetAction returns defaultAction until SetAction is
			// called with a nonzero value.
			action = 0;
			SyncState = null;
			updateEnabled = true;
		}
		public void SetProgress(bool enabled)
		{
			updateEnabled = enabled;
		}
		/// <summary>
		/// With defaultAction 1, GetAction returns 1 after SetAction(0) and 4 after SetAction(4).
		/// Action 4 sends ResolveColumns through MergeCachedColumns and stops TransferRows from
		/// truncating.
		/// </summary>
		public int GetAction()
		{
			int result;
			if (action == 0)
			{
				result = defaultAction;
			}
			else
			{
				result = action;
			}
			return result;
		}
		/// <summary>
		/// Takes effect on the next ResolveColumns or TransferRows call. Passing 0 restores
		/// defaultAction.
		/// </summary>
		public void SetAction(int value)
		{
			action = value;
		}
		/// <summary>
		/// Empty overridable hooks. Synchronize does not call either of them itself.
		/// </summary>
		public virtual void OnBeforeSync(QualifiedName table)
		{
		}
		public virtual void OnAfterSync(QualifiedName table)
		{
		}
		/// <summary>
		/// Returns an empty ResultBuffer unless options.StyleFlags is above 1, in which case it
		/// returns whatever TransferRows returns.
		/// </summary>
		public virtual ResultBuffer Synchronize(ResultSet source, QualifiedName table, QueryOptions options)
		{
			// A fresh state means Columns is null, so the schema is resolved below.
			if (SyncState == null)
			{
				SyncState = new SyncState2();
			}
			ResultBuffer result = new ResultBuffer();
			// Column resolution is skipped on later calls that reuse the state, unless style flag
			// 1 asks for it to run again.
			if (SyncState.Columns == null || options.HasStyleFlag(1))
			{
				ConnectionSettings5[] columns = source.GetColumns();
				// Removes the column whose GetPassword() equals options.Comment, ignoring case.
				// The new array is exactly one shorter, so exactly one column is expected to
				// match: five columns with one match leave four.
				if (options.Hidden && options.Nested)
				{
					ConnectionSettings5[] filtered = new ConnectionSettings5[columns.Length - 1];
					int count = 0;
					for (int index = 0; index < columns.Length; index++)
					{
						if (!StringUtil.EqualsIgnoreCase(columns[index].GetPassword(), options.Comment))
						{
							filtered[count++] = columns[index];
						}
					}
					columns = filtered;
				}
				bool completed = true;
				try
				{
					// The schema changes made by ResolveColumns run inside this begin/commit pair.
					// Any exception rolls them back and is rethrown to the caller.
					SchemaUtilities.BeginTransaction(SourceDb, true, options.Enabled, logger);
					ConnectionSettings5[] resolved = ResolveColumns(SyncState, table, columns, options);
					// If ResolveColumns or FilterColumns throws, this assignment is never reached
					// and Columns keeps its earlier value.
					SyncState.Columns = FilterColumns(resolved, options.Columns, logger);
					SchemaUtilities.CommitTransaction(SourceDb, true, options.Enabled, logger);
				}
				catch (Exception ex)
				{
					SchemaUtilities.RollbackTransaction(SourceDb, true, options.Enabled, logger, ex);
					throw;
				}
				finally
				{
					SchemaUtilities.DoNothing(SourceDb, completed);
				}
			}
			// Recomputed on every call against the current source's columns, even when Columns
			// came from an earlier call. TransferRows reads -1 entries as "no column".
			SyncState.KeyOrdinals = SourceDb.GetColumnIndexMap(source.GetColumns(), SyncState.Columns, options);
			// Rows move only when StyleFlags is above 1. Otherwise only the schema work above has
			// been done.
			if (options.StyleFlags > 1)
			{
				result = TransferRows(source, table, options);
			}
			// With ShowHeader false the session ends: any backup table is dropped and the state is
			// discarded. With ShowHeader true the columns, flags and backup carry over to the next
			// call.
			if (!options.ShowHeader)
			{
				if (SyncState.Backup != null)
				{
					SyncState.Backup.DropBackupTable(table);
					SyncState.Backup = null;
				}
				SyncState = null;
			}
			return result;
		}
		/// <summary>
		/// Runs the main write and then a second pass over the rows the first writer left in its
		/// cache. It commits when options.Enabled is set. On any exception it restores the backup
		/// before rethrowing.
		/// </summary>
		protected internal virtual ResultBuffer TransferRows(ResultSet source, QualifiedName table, QueryOptions options)
		{
			int currentAction = GetAction();
			ResultBuffer result;
			// Truncation happens once per state and only for a table that already existed, was not
			// created in this session (TableAltered) and has not already been truncated. Action 4
			// never truncates.
			if (4 != currentAction)
			{
				if (options.HasReadFlag(1) && SyncState.TableCreated && !SyncState.TableAltered && !SyncState.TableTruncated)
				{
					TruncateTable(SyncState, table, options);
				}
			}
			try
			{
				// Mode optimisation applies only with style flag 2 at Position 0. Otherwise the
				// action from GetAction is used as it stands.
				if (options.HasStyleFlag(2) && options.Position == 0)
				{
					currentAction = ResolveAction(logger, table, SyncState, currentAction, options);
				}
				// CreateWriter throws for an unsupported mode. The catch below then still restores
				// any backup.
				BulkWriterBase writer = CreateWriter(options, currentAction);
				writer.SetSettings(this);
				writer.SetUpdateEnabled(updateEnabled);
				result = writer.Execute(source, table, SyncState.Columns, SyncState.KeyOrdinals, options);
				// The writer's cache holds rows to replay. Only values that are object[] are
				// taken, and the keys are ignored.
				ConnectionProperties<string, object> cache = writer.GetCache();
				if (cache != null && cache.GetCount() > 0)
				{
					long start = Clock.CurrentTimeMillis();
					bool hasRows = false;
					RecordList2<ConnectionSettings5> keyColumns = new RecordList2<ConnectionSettings5>();
					// Collects the columns named by the key ordinals and skips -1. For example,
					// KeyOrdinals {2,-1,0} give Columns[2] followed by Columns[0].
					for (int index = 0; index < SyncState.KeyOrdinals.Length; index++)
					{
						if (SyncState.KeyOrdinals[index] != -1)
						{
							keyColumns.Add(SyncState.Columns[SyncState.KeyOrdinals[index]]);
						}
					}
					ConnectionSettings5[] readerColumns = new ConnectionSettings5[keyColumns.Length()];
					for (int index = 0; index < keyColumns.Length(); index++)
					{
						readerColumns[index] = keyColumns.GetAt(index);
					}
					RecordReader duplicates = new RecordReader(readerColumns, ((IDatabaseEx)SourceDb.Database).GetCounters());
					foreach (object row in cache.Values)
					{
						// Non-array or null cache values are skipped. hasRows stops the second
						// writer from running when nothing usable was found.
						if (row != null && row is object[])
						{
							duplicates.AddRow((object[])row);
							hasRows = true;
						}
					}
					if (hasRows)
					{
						if (logger != null)
						{
							logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(SourceDb.GetLogPrefix()), "Begin updating duplicate rows.");
						}
						ExportSettings settings = SourceDb.CreateCapabilities();
						BulkWriterBase updater;
						// Mode 5 (DuplicateRowUpdater) is chosen when Position is not 3 and the
						// capabilities' Excludes list contains "UPDATE". Otherwise mode 3
						// (BulkInsertWriter) is chosen. These mappings hold only under style flag
						// 2, because style flag 4 ignores the mode in CreateWriter.
						if (options.Position != 3 && StringUtil.ContainsIgnoreCase(settings.Excludes, "UPDATE"))
						{
							updater = CreateWriter(options, 5);
						}
						else
						{
							updater = CreateWriter(options, 3);
						}
						updater.SetSettings(this);
						updater.SetUpdateEnabled(updateEnabled);
						updater.Execute(duplicates, table, SyncState.Columns, SyncState.KeyOrdinals, options);
					}
					// The elapsed time is logged whenever the cache was non-empty, even if no row
					// was replayed.
					long end = Clock.CurrentTimeMillis();
					if (logger != null)
					{
						logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(SourceDb.GetLogPrefix()), "Completed updating Duplicate Rows. Elapsed time: {0}ms", end - start);
					}
				}
				// A commit failure is logged and rethrown, so the outer catch still restores the
				// backup.
				if (options.Enabled)
				{
					try
					{
						SourceDb.Commit();
					}
					catch (Exception ex)
					{
						if (logger != null)
						{
							logger.Log(DataAccessBase.LogLevelInfo, LogEntry.SqlBulkLog.WithPrefix(SourceDb.GetLogPrefix()), "Commit the cleanup actions is failed. Error:" + StringUtil.GetErrorMessage(ex));
						}
						throw;
					}
				}
			}
			catch (Exception)
			{
				// The backup is restored but not cleared here. It stays in SyncState until
				// Synchronize drops it when ShowHeader is false.
				if (SyncState.Backup != null)
				{
					SyncState.Backup.Restore(table);
				}
				throw;
			}
			return result;
		}
		/// <summary>
		/// Returns the column list that later calls write against. Depending on options and action,
		/// it may create, drop, back up or alter the destination table first. The result comes from
		/// the database where possible and falls back to columns built from the source.
		/// </summary>
		protected internal virtual ConnectionSettings5[] ResolveColumns(SyncState2 state, QualifiedName table, ConnectionSettings5[] sourceColumns, QueryOptions options)
		{
			ConnectionSettings5[] existing;
			try
			{
				// A failed lookup is treated the same as a missing table.
				existing = SourceDb.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
			}
			catch (Exception)
			{
				existing = null;
			}
			if (existing != null && existing.Length > 0)
			{
				// Every returned column must report the same GetDatabase() value. If two differ,
				// the table name is ambiguous and the method throws before any change is made.
				string schema = existing[0].GetDatabase();
				foreach (ConnectionSettings5 column in existing)
				{
					if (!StringUtil.EqualsIgnoreCase(schema, column.GetDatabase()))
					{
						throw new Exception("Multiple schemas '" + schema + "', '" + column.GetDatabase() + "' contain a table '" + table.GetName() + "'. There is no schema specified, please write it in the replication SQL or set the connection property 'DestinationSchema'.");
					}
				}
			}
			// With Flat set, the existing table is dropped unless Cached or read flag 1 is set.
			bool dropExisting = options.Flat && !options.Cached && !options.HasReadFlag(1);
			bool exists;
			ConnectionSettings5[] created;
			QualifiedName createdTable;
			// Flat always returns or throws inside this block. An existing table with the three
			// history columns is reused, one without them is rejected unless dropExisting is set,
			// and a missing table is created.
			if (options.Flat)
			{
				exists = existing != null && existing.Length > 0;
				bool hasHistory = exists && HasHistoryColumns(existing);
				if (exists)
				{
					if (hasHistory && !dropExisting)
					{
						return existing;
					}
					if (!hasHistory && !dropExisting)
					{
						throw new Exception("This table has been previously replicated with History Mode off. Set DropExisting to true to start using history mode.");
					}
					if (dropExisting)
					{
						DropTable(table);
						created = SchemaUtilities.BuildColumnInfos(sourceColumns, SourceDb);
						createdTable = CreateTable(table, created, options);
						// Re-reading the table gives the column metadata the database reports for
						// the created table, not the list built from the source.
						return SourceDb.GetColumns(createdTable.GetCatalog(), createdTable.GetSchema(), createdTable.GetName(), null);
					}
				}
				else
				{
					created = SchemaUtilities.BuildColumnInfos(sourceColumns, SourceDb);
					createdTable = CreateTable(table, created, options);
					return SourceDb.GetColumns(createdTable.GetCatalog(), createdTable.GetSchema(), createdTable.GetName(), null);
				}
			}
			// Only non-Flat runs reach this point.
			exists = existing != null && existing.Length > 0;
			// A table that carries history columns is rejected unless Flat, Cached and read flag 1
			// are all off.
			bool incremental = !options.Flat && !options.Cached && !options.HasReadFlag(1);
			if (exists && HasHistoryColumns(existing) && !incremental)
			{
				throw new Exception("This table has been previously replicated with History Mode on. Set DropExisting to true to use Incremental Replication.");
			}
			ConnectionSettings5[] result;
			// Action 4 leaves this method's own drop/backup/create logic to MergeCachedColumns.
			// TableCreated only records whether the table already existed.
			if (4 == GetAction())
			{
				state.TableCreated = exists;
				result = MergeCachedColumns(table, sourceColumns, existing, options);
			}
			else
			{
				// Write flag 1 replaces an existing table. Level 0 drops it when capability 4 is
				// present, and any other Level renames it aside through a backup strategy.
				if (exists && options.HasWriteFlag(1))
				{
					if (options.Level == 0)
					{
						if (SourceDb.HasCapability(4))
						{
							DropTable(table);
							exists = false;
						}
						else
						{
							LogMessage(DataAccessBase.LogLevelInfo, LogEntry.SqlCacheLog.WithPrefix(SourceDb.GetLogPrefix()), "Skipped table dropping operation.");
						}
					}
					else
					{
						if (SyncState.Backup == null)
						{
							// The backup strategy is created once and reused for later backups in
							// the same session.
							state.Backup = new RenameBackupStrategy(SourceDb, options.Enabled, logger);
						}
						LogMessage(4, LogEntry.SqlCacheLog.WithPrefix(SourceDb.GetLogPrefix()), "Backup the table '{0}'", table.GetQualifiedName());
						state.Backup.Backup(table);
						// Marking the table as gone sends control to the create branch below,
						// which builds a new table.
						exists = false;
					}
				}
				bool reload = false;
				if (exists)
				{
					// Capability 2 allows alteration. Re-reading is needed only when
					// AlterTableColumns reports an add, rename or type/size change.
					if (SourceDb.HasCapability(2))
					{
						if (AlterTableColumns(table, sourceColumns, existing, options))
						{
							reload = true;
						}
					}
					else
					{
						LogMessage(DataAccessBase.LogLevelInfo, LogEntry.SqlCacheLog.WithPrefix(SourceDb.GetLogPrefix()), "Skipped table schema alteration operation.");
					}
				}
				else
				{
					// Capability 1 allows creation. Setting TableAltered marks the table as new,
					// which makes ResolveAction choose mode 3 and keeps TransferRows from
					// truncating it.
					if (SourceDb.HasCapability(1))
					{
						created = SchemaUtilities.BuildColumnInfos(sourceColumns, SourceDb);
						table = CreateTable(table, created, options);
						reload = true;
						exists = true;
						state.TableAltered = true;
					}
					else
					{
						LogMessage(DataAccessBase.LogLevelInfo, LogEntry.SqlCacheLog.WithPrefix(SourceDb.GetLogPrefix()), "Skipped table creation operation.");
					}
				}
				// Records whether the table exists after this step. TransferRows truncates only
				// when this is true.
				state.TableCreated = exists;
				if (reload)
				{
					existing = SourceDb.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
				}
				// With no column metadata and no create capability, the columns built from the
				// source are used. Any other empty case is an error that names the table and the
				// provider.
				if (existing == null || existing.Length == 0)
				{
					if (!SourceDb.HasCapability(1) && sourceColumns != null && sourceColumns.Length > 0)
					{
						result = SchemaUtilities.BuildColumnInfos(sourceColumns, SourceDb);
					}
					else
					{
						string message = "Unable to retrieve the column information of '{0}' table from '{1}' cache provider.";
						throw new Exception(StringUtil.FormatMessage(message, new string[] { table.GetName(), SourceDb.GetProviderName() }));
					}
				}
				else
				{
					result = existing;
				}
			}
			return result;
		}
		/// <summary>
		/// Backs up the table first when Level is nonzero, using a copy-based strategy created once
		/// per state. It then runs SchemaUtilities.ExecuteDropTable and marks the state as
		/// truncated so TransferRows does not repeat it.
		/// </summary>
		protected internal void TruncateTable(SyncState2 state, QualifiedName table, QueryOptions options)
		{
			if (options.Level != 0)
			{
				if (state.Backup == null)
				{
					state.Backup = new CopyBackupStrategy(SourceDb, options.Enabled, logger);
				}
				LogMessage(4, LogEntry.SqlCacheLog.WithPrefix(SourceDb.GetLogPrefix()), "Backup the table '{0}'", table.GetQualifiedName());
				state.Backup.Backup(table);
				LogMessage(4, LogEntry.SqlCacheLog.WithPrefix(SourceDb.GetLogPrefix()), "Truncate the table '{0}'.", table.GetQualifiedName());
			}
			try
			{
				SchemaUtilities.ExecuteDropTable(SourceDb, table);
				state.TableTruncated = true;
			}
			catch (Exception)
			{
				LogMessage(4, LogEntry.SqlCacheLog.WithPrefix(SourceDb.GetLogPrefix()), "Unable to truncate the table '{0}'.", table.GetQualifiedName());
				throw;
			}
		}
		/// <summary>
		/// Builds one nullable column spec per column, formats the statement with the "Sqlite"
		/// dialect formatter, logs it and executes it. It throws when the table is null or no
		/// columns are given.
		/// </summary>
		protected internal virtual QualifiedName CreateTable(QualifiedName table, ConnectionSettings5[] columns, QueryOptions options)
		{
			if (table == null || columns == null || columns.Length < 1)
			{
				throw new Exception("Lack of table name or the column information for creating table.");
			}
			ItemList2<ColumnSpec3> specs = new ItemList2<ColumnSpec3>();
			for (int index = 0; index < columns.Length; index++)
			{
				ColumnSpec3 spec = ReplicationTableHelper.CreateColumnInfo(columns[index]);
				spec.Nullable = true;
				if (columns[index].GetPort() == 16 || columns[index].GetPort() == 23)
				{
					// Types 16 and 23 store the source size multiplied by options.Step, so a size
					// of 50 with Step 3 creates width 150; a size of -1 gives int.MaxValue.
					if (columns[index].GetRetryCount() == -1)
					{
						spec.Alias = int.MaxValue.ToString();
					}
					else
					{
						spec.Alias = (columns[index].GetRetryCount() * options.Step).ToString();
					}
				}
				// Depth 1 clears Unsigned on every column spec.
				if (options.Depth == 1)
				{
					spec.Unsigned = false;
				}
				specs.Add(spec);
			}
			InsertBuilder builder = new InsertBuilder((SqlDialect)null);
			builder.SetTable(table);
			builder.SetColumns(specs);
			IdentifierFormatter formatter = IdentifierFormatter.ForDialect("Sqlite");
			NamedItem query = new NamedItem(ParsedStatement.ParseSingle(formatter.Format(builder)), 1);
			LogQuery(logger, 4, query.GetTarget(), null);
			EvdeFenStatement statement = null;
			ResultSet results = null;
			try
			{
				statement = SourceDb.CreateTableHandle(query);
				results = SourceDb.CreateTable(statement, new TypedValueList(), 0);
			}
			finally
			{
				// Cleanup errors are swallowed, so an exception from executing the statement is
				// the one that reaches the caller.
				if (results != null)
				{
					try
					{
						results.Reset();
					}
					catch (Exception)
					{
					}
				}
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			// Returns the same table object it was given. Callers still use the return value as
			// the table to read back.
			return table;
		}
		/// <summary>
		/// Builds a TableRequest for the table, formats it with IdentifierFormatter.Create() rather
		/// than a named dialect, logs it and executes it with the same cleanup pattern as
		/// CreateTable.
		/// </summary>
		protected internal virtual void DropTable(QualifiedName table)
		{
			TableRequest request = new TableRequest((SqlDialect)null);
			request.SetTable(table);
			IdentifierFormatter formatter = IdentifierFormatter.Create();
			formatter.Visit(request);
			NamedItem query = new NamedItem(ParsedStatement.ParseSingle(formatter.GetText()), 1);
			LogQuery(logger, 4, query.GetTarget(), null);
			EvdeFenStatement statement = null;
			ResultSet results = null;
			try
			{
				statement = SourceDb.CreateTableHandle(query);
				results = SourceDb.CreateTable(statement, new TypedValueList(), 0);
			}
			finally
			{
				if (results != null)
				{
					try
					{
						results.Reset();
					}
					catch (Exception)
					{
					}
				}
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}
		/// <summary>
		/// Applies a column plan to the live table in three stages: add the missing columns, then
		/// rename or retype the mismatched ones, then drop the cached columns the source no longer
		/// has. Each change is allowed by its own write flag, and any statement failure is logged
		/// and rethrown. The result is true only if an add, rename or type/size change ran; a drop
		/// alone leaves it false.
		/// </summary>
		protected internal virtual bool AlterTableColumns(QualifiedName table, ConnectionSettings5[] sourceColumns, ConnectionSettings5[] cachedColumns, QueryOptions options)
		{
			if (sourceColumns == null || cachedColumns == null)
			{
				return false;
			}
			ColumnPlan plan = BuildColumnPlan(sourceColumns, cachedColumns, options);
			bool altered = false;
			string name;
			// With the Reverse capability, all missing columns go into one statement, and only the
			// first column's name is logged. Otherwise each column gets its own statement.
			if (SourceDb.CreateCapabilities().Reverse && plan.MissingColumns.Length > 0)
			{
				ConnectionSettings5 first = plan.MissingColumns[0];
				// The name used in log messages is GetUnitName(), or GetPassword() when that is
				// null.
				name = first.GetUnitName() == null ? first.GetPassword() : first.GetUnitName();
				if (logger != null)
				{
					logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.MetaCacheLog.WithPrefix(SourceDb.GetLogPrefix()), "Column [{0}] can't be found in the cache.", name);
				}
				// Without write flag 2, a new source column aborts the whole run instead of being
				// skipped.
				if (!options.HasWriteFlag(2))
				{
					throw ErrorFactory5.Create("", "Unable to cache data. The table schema has been modified.");
				}
				try
				{
					AddColumns(table, plan.MissingColumns, options.Step);
					if (logger != null)
					{
						logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "The column [{0}] has been added to the schema.", name);
					}
					altered = true;
				}
				catch (Exception ex)
				{
					if (logger != null)
					{
						logger.Log(DataAccessBase.LogLevelError, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "Unable to add the column [{0}] to the schema. {1}", name, StringUtil.GetErrorMessage(ex));
					}
					throw;
				}
			}
			else
			{
				foreach (ConnectionSettings5 missing in plan.MissingColumns)
				{
					name = missing.GetUnitName() == null ? missing.GetPassword() : missing.GetUnitName();
					if (logger != null)
					{
						logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.MetaCacheLog.WithPrefix(SourceDb.GetLogPrefix()), "Column [{0}] can't be found in the cache.", name);
					}
					if (!options.HasWriteFlag(2))
					{
						throw ErrorFactory5.Create("", "Unable to cache data. The table schema has been modified.");
					}
					try
					{
						AddColumns(table, new ConnectionSettings5[] { missing }, options.Step);
						if (logger != null)
						{
							logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "The column [{0}] has been added to the schema.", name);
						}
						altered = true;
					}
					catch (Exception ex)
					{
						if (logger != null)
						{
							logger.Log(DataAccessBase.LogLevelError, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "Unable to add the column [{0}] to the schema. {1}", name, StringUtil.GetErrorMessage(ex));
						}
						throw;
					}
				}
			}
			foreach (ColumnBinding diff in plan.ColumnDiffs)
			{
				name = diff.Source.GetUnitName() == null ? diff.Source.GetPassword() : diff.Source.GetUnitName();
				// The rename check runs first. A type change (flag 2) takes precedence over a size
				// change (flag 1), so both are never applied to the same column.
				if (diff.HasFlag(4))
				{
					if (logger != null)
					{
						logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.MetaCacheLog.WithPrefix(SourceDb.GetLogPrefix()), "Column name [{0}] does not match the name [{1}] found in the cache.", name, diff.Target.GetPassword());
					}
					if (!options.HasWriteFlag(8))
					{
						if (logger != null)
						{
							logger.Log(DataAccessBase.LogLevelInfo, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "Skip the rename operation for column [{0}].", diff.Target.GetPassword());
						}
						// Skipping the rename also skips any type or size change for this column.
						continue;
					}
					try
					{
						RenameColumn(table, diff.Target, diff.Source);
						if (logger != null)
						{
							logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "The column [{0}] has been modify from the schema.", name);
						}
						altered = true;
					}
					catch (Exception ex)
					{
						if (logger != null)
						{
							logger.Log(DataAccessBase.LogLevelError, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "Unable to modify the column [{0}] from the schema. {1}", name, StringUtil.GetErrorMessage(ex));
						}
						throw;
					}
				}
				if (diff.HasFlag(2))
				{
					if (logger != null)
					{
						logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.MetaCacheLog.WithPrefix(SourceDb.GetLogPrefix()), "Column [{0}] data type ({1}) mismatches to the data type found in the cache ({2}).", name, diff.Source.GetPort(), diff.Target.GetPort());
					}
					if (!options.HasWriteFlag(32))
					{
						if (logger != null)
						{
							logger.Log(DataAccessBase.LogLevelInfo, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "Skip the data type alteration for column [{0}].", diff.Target.GetPassword());
						}
					}
					else
					{
						try
						{
							// Type and size changes both go through ChangeColumnType, which
							// rebuilds the column definition from the source column.
							ChangeColumnType(table, diff.Target, diff.Source, options.Step);
							if (logger != null)
							{
								logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "The column [{0}] data type has been modified from the schema.", name);
							}
							altered = true;
						}
						catch (Exception ex)
						{
							if (logger != null)
							{
								logger.Log(DataAccessBase.LogLevelError, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "Unable to modify the column [{0}] data type from the schema. {1}", name, StringUtil.GetErrorMessage(ex));
							}
							throw;
						}
					}
				}
				else if (diff.HasFlag(1))
				{
					if (logger != null)
					{
						logger.Log(DataAccessBase.LogLevelInfo, LogEntry.MetaCacheLog.WithPrefix(SourceDb.GetLogPrefix()), "Column [{0}] size ({1}) mismatches the column size found in the cache ({2}).", name, diff.Source.GetRetryCount(), diff.Target.GetRetryCount());
					}
					if (!options.HasWriteFlag(16))
					{
						if (logger != null)
						{
							logger.Log(DataAccessBase.LogLevelInfo, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "Skip the column size alteration for column [{0}].", diff.Target.GetPassword());
						}
					}
					else
					{
						try
						{
							ChangeColumnType(table, diff.Target, diff.Source, options.Step);
							if (logger != null)
							{
								logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "The column [{0}] size has been modify from the schema.", name);
							}
							altered = true;
						}
						catch (Exception ex)
						{
							if (logger != null)
							{
								logger.Log(DataAccessBase.LogLevelError, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "Unable to modify the column [{0}] size from the schema. {1}", name, StringUtil.GetErrorMessage(ex));
							}
							throw;
						}
					}
				}
			}
			// KeptColumns are cached columns that no source column matched. They are dropped only
			// with write flag 4.
			foreach (ConnectionSettings5 cached in plan.KeptColumns)
			{
				name = cached.GetUnitName() == null ? cached.GetPassword() : cached.GetUnitName();
				if (logger != null)
				{
					logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "Column [{0}] in the cache can't be found from the schema.", cached.GetPassword());
				}
				if (!options.HasWriteFlag(4))
				{
					if (logger != null)
					{
						logger.Log(DataAccessBase.LogLevelInfo, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "Skip the drop column operation for column [{0}].", name);
					}
				}
				else
				{
					try
					{
						DropColumn(table, cached);
						if (logger != null)
						{
							logger.Log(DataAccessBase.LogLevelVerbose, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "The column [{0}] has been drop from the schema.", name);
						}
					}
					catch (Exception ex)
					{
						if (logger != null)
						{
							logger.Log(DataAccessBase.LogLevelError, LogEntry.MetaSchemaLog.WithPrefix(SourceDb.GetLogPrefix()), "Unable to drop the column [{0}] from the schema. {1}", name, StringUtil.GetErrorMessage(ex));
						}
						throw;
					}
				}
			}
			return altered;
		}
		/// <summary>
		/// Adds every given column in one statement, each nullable. Types 16 and 23 are sized the
		/// same way as in CreateTable, with sizeFactor in place of options.Step.
		/// </summary>
		protected internal virtual void AddColumns(QualifiedName table, ConnectionSettings5[] columns, int sizeFactor)
		{
			if (table == null || columns == null || columns.Length == 0)
			{
				throw new Exception("Lack of table name or the column information for adding column.");
			}
			ItemList2<ColumnSpec3> specs = new ItemList2<ColumnSpec3>();
			foreach (ConnectionSettings5 column in columns)
			{
				ColumnSpec3 spec = ReplicationTableHelper.CreateColumnInfo(column);
				spec.Nullable = true;
				if (column.GetPort() == 16 || column.GetPort() == 23)
				{
					if (column.GetRetryCount() == -1)
					{
						spec.Alias = int.MaxValue.ToString();
					}
					else
					{
						spec.Alias = (column.GetRetryCount() * sizeFactor).ToString();
					}
				}
				specs.Add(spec);
			}
			BatchCommand command = new BatchCommand(specs, false, false);
			RenameSource alter = new RenameSource(false, (CommandBase2)command);
			alter.SetTable(table);
			// Uses the same "Sqlite" dialect formatter as CreateTable and DropColumn.
			IdentifierFormatter formatter = IdentifierFormatter.ForDialect("Sqlite");
			NamedItem query = new NamedItem(ParsedStatement.ParseSingle(formatter.Format(alter)), 1);
			LogQuery(logger, 4, query.GetTarget(), null);
			EvdeFenStatement statement = null;
			ResultSet results = null;
			try
			{
				statement = SourceDb.CreateTableHandle(query);
				results = SourceDb.CreateTable(statement, new TypedValueList(), 0);
			}
			finally
			{
				if (results != null)
				{
					try
					{
						results.Reset();
					}
					catch (Exception)
					{
					}
				}
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}
		/// <summary>
		/// Redefines the cached column from the source column's definition. The label stays the
		/// cached GetPassword(), so the existing column is the one targeted. For type 7, the larger
		/// of the two values is kept: cached RetryDelay 18 against source 10 sets Alias to "18".
		/// </summary>
		protected internal virtual void ChangeColumnType(QualifiedName table, ConnectionSettings5 cached, ConnectionSettings5 source, int sizeFactor)
		{
			if (table == null || cached == null || source == null)
			{
				throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
			}
			ItemList2<ColumnSpec3> specs = new ItemList2<ColumnSpec3>();
			ColumnSpec3 spec = ReplicationTableHelper.CreateColumnInfo(source);
			spec.Label = cached.GetPassword();
			// Types 16 and 23 scale by sizeFactor: a source size of 40 with factor 3 gives 120.
			if (source.GetPort() == 16 || source.GetPort() == 23)
			{
				spec.Alias = (source.GetRetryCount() * sizeFactor).ToString();
			}
			else if (source.GetPort() == 7)
			{
				if (cached.GetRetryDelay() > source.GetRetryDelay())
				{
					spec.Alias = cached.GetRetryDelay().ToString();
				}
				if (cached.GetPoolSize() > source.GetPoolSize())
				{
					spec.DefaultValue = cached.GetPoolSize().ToString();
				}
			}
			specs.Add(spec);
			SelectCommand command = new SelectCommand(specs);
			RenameSource alter = new RenameSource((SqlDialect)null);
			alter.SetTable(table);
			alter.SetClause(command);
			IdentifierFormatter formatter = IdentifierFormatter.Create();
			formatter.Visit(alter);
			NamedItem query = new NamedItem(ParsedStatement.ParseSingle(formatter.GetText()), 1);
			LogQuery(logger, 4, query.GetTarget(), null);
			EvdeFenStatement statement = null;
			ResultSet results = null;
			try
			{
				statement = SourceDb.CreateTableHandle(query);
				results = SourceDb.CreateTable(statement, new TypedValueList(), 0);
			}
			finally
			{
				if (results != null)
				{
					try
					{
						results.Reset();
					}
					catch (Exception)
					{
					}
				}
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}
		/// <summary>
		/// Renames from the cached column's GetPassword() to the source column's GetUnitName().
		/// Unlike the other schema methods, it does not log the statement.
		/// </summary>
		protected internal virtual void RenameColumn(QualifiedName table, ConnectionSettings5 cached, ConnectionSettings5 source)
		{
			if (table == null || cached == null || source == null)
			{
				throw new Exception("Lack of the table name or the column information for changing column name.");
			}
			SqlNode oldName = new ColumnExpression(cached.GetPassword());
			SqlNode newName = new ColumnExpression(source.GetUnitName());
			ColumnRenameTarget rename = new ColumnRenameTarget(oldName, newName);
			RenameSource alter = new RenameSource((SqlDialect)null);
			alter.SetTable(table);
			alter.SetClause(rename);
			IdentifierFormatter formatter = IdentifierFormatter.Create();
			formatter.Visit(alter);
			NamedItem query = new NamedItem(ParsedStatement.ParseSingle(formatter.GetText()), 1);
			EvdeFenStatement statement = null;
			ResultSet results = null;
			try
			{
				statement = SourceDb.CreateTableHandle(query);
				results = SourceDb.CreateTable(statement, new TypedValueList(), 0);
			}
			finally
			{
				if (results != null)
				{
					try
					{
						results.Reset();
					}
					catch (Exception)
					{
					}
				}
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}
		/// <summary>
		/// Throws when the table is null or the column's GetPassword() is null or empty, before any
		/// statement is built.
		/// </summary>
		protected internal virtual void DropColumn(QualifiedName table, ConnectionSettings5 column)
		{
			string columnName = column.GetPassword();
			if (table == null || StringUtil.IsNullOrEmpty(columnName))
			{
				throw new Exception("Lack of the table name or the column name for dropping column.");
			}
			ColumnSpec3 spec = new ColumnSpec3();
			ItemList2<ColumnSpec3> specs = new ItemList2<ColumnSpec3>();
			specs.Add(spec);
			spec.Label = columnName;
			ScanCommand command = new ScanCommand(specs, false);
			RenameSource alter = new RenameSource(false, (CommandBase2)command);
			alter.SetTable(table);
			IdentifierFormatter formatter = IdentifierFormatter.ForDialect("Sqlite");
			NamedItem query = new NamedItem(ParsedStatement.ParseSingle(formatter.Format(alter)), 1);
			LogQuery(logger, 4, query.GetTarget(), null);
			EvdeFenStatement statement = null;
			ResultSet results = null;
			try
			{
				statement = SourceDb.CreateTableHandle(query);
				results = SourceDb.CreateTable(statement, new TypedValueList(), 0);
			}
			finally
			{
				if (results != null)
				{
					try
					{
						results.Reset();
					}
					catch (Exception)
					{
					}
				}
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}
		/// <summary>
		/// Returns 2 when the source type code ranks after the cached one in the same rank list, or
		/// when the codes differ and the source is 16 or 23. For example, numeric source 12 against
		/// cached 10 is rank 3 against rank 1, so the result is 2. Source 10 against cached 12
		/// gives 0, so narrowing is never flagged.
		/// </summary>
		protected internal virtual int CompareTypes(ConnectionSettings5 source, ConnectionSettings5 cached)
		{
			int sourceType = source.GetPort();
			int cachedType = cached.GetPort();
			if (numericTypeRanks == null)
			{
				numericTypeRanks = new RecordList2<int>();
				numericTypeRanks.Add(14);
				numericTypeRanks.Add(10);
				numericTypeRanks.Add(11);
				numericTypeRanks.Add(12);
				numericTypeRanks.Add(7);
			}
			if (floatTypeRanks == null)
			{
				floatTypeRanks = new RecordList2<int>();
				floatTypeRanks.Add(15);
				floatTypeRanks.Add(8);
			}
			// Equal type codes, or codes from different families other than 16/23, fall through to
			// 0.
			if (sourceType != cachedType)
			{
				if (numericTypeRanks.Contains(sourceType) && numericTypeRanks.Contains(cachedType))
				{
					if (IsWider(sourceType, cachedType, numericTypeRanks))
					{
						return 2;
					}
				}
				else if (floatTypeRanks.Contains(sourceType) && floatTypeRanks.Contains(cachedType))
				{
					if (IsWider(sourceType, cachedType, floatTypeRanks))
					{
						return 2;
					}
				}
				else if (sourceType == 16 || sourceType == 23)
				{
					return 2;
				}
			}
			return 0;
		}
		/// <summary>
		/// Returns 1 when the source needs more room than the cached column of the same type. The
		/// result is 0 when types differ, or when the mapped spec has AllowNull set (types 16 and
		/// 23) or Searchable set (other types).
		/// </summary>
		protected internal virtual int CheckColumnSize(ConnectionSettings5 source, ConnectionSettings5 cached, int sizeFactor, ColumnSpec spec)
		{
			int sourceType = source.GetPort();
			int cachedType = cached.GetPort();
			if (sourceType == cachedType)
			{
				switch (sourceType)
				{
					case 16:
					case 23:
						// The cached size is divided by sizeFactor with integer division. Cached
						// 150 with factor 3 compares as 50, so source 60 is flagged. A source size
						// of -1 is never flagged.
						if (source.GetRetryCount() != -1 && source.GetRetryCount() > cached.GetRetryCount() / sizeFactor)
						{
							return spec == null || !spec.AllowNull ? 1 : 0;
						}
						break;
					case 7:
						if (source.GetRetryDelay() > cached.GetRetryDelay() || source.GetPoolSize() > cached.GetPoolSize())
						{
							return spec == null || !spec.Searchable ? 1 : 0;
						}
						break;
					case 6:
					case 17:
						if (source.GetPoolSize() > cached.GetPoolSize())
						{
							return spec == null || !spec.Searchable ? 1 : 0;
						}
						break;
					case 8:
					case 15:
						if (source.GetRetryDelay() > cached.GetRetryDelay())
						{
							return spec == null || !spec.Searchable ? 1 : 0;
						}
						break;
				}
			}
			return 0;
		}
		/// <summary>
		/// Combines into one flag set: 4 for a name difference, then the results of CompareTypes
		/// and CheckColumnSize. BuildColumnPlan keeps the returned binding only when some flag is
		/// set.
		/// </summary>
		protected internal virtual ColumnBinding BuildColumnDiff(ConnectionSettings5 source, ConnectionSettings5 cached, QueryOptions options)
		{
			int flags = 0;
			string sourceName = source.GetPassword();
			string sourceLabel = source.GetUnitName();
			string cachedName = cached.GetPassword();
			// Flag 4 is set when the source's GetUnitName() differs from the cached GetPassword()
			// while the source's GetPassword() equals it. options.Verbose is passed through as the
			// comparison mode.
			if (!SchemaUtilities.StringsEqual(sourceLabel, cachedName, options.Verbose) && SchemaUtilities.StringsEqual(sourceName, cachedName, options.Verbose))
			{
				flags |= 4;
			}
			ColumnSpec spec = null;
			// A "RealDbExtendDataType" value on the cached column replaces its type code when the
			// type name is looked up. -1 means it is absent.
			int extendedType = StringUtil.ToInt(cached.ResolveName("RealDbExtendDataType"), -1);
			string typeName = extendedType == -1 ? DataAccessBase.GetTypeName(cached.GetPort()) : DataAccessBase.GetTypeName(extendedType);
			try
			{
				bool isUnsigned = StringUtil.ToBool(cached.ResolveName("IsUnsigned"), false);
				spec = SourceDb.MapDataType(typeName, cached.GetRetryCount(), cached.GetRetryDelay(), cached.GetPoolSize(), isUnsigned);
				// For source type 7 mapped to a spec whose DefaultSize is not 7, the source is
				// remapped. RetryDelay 0 gives VARCHAR 129. RetryDelay 40 with PoolSize 2 and max
				// 38 gives VARCHAR 42. RetryDelay 5 with PoolSize 10 gives FLOAT, 10 with 12 gives
				// DOUBLE, and 20 with 25 gives VARCHAR 27.
				if (source.GetPort() == 7 && spec.DefaultSize != 7)
				{
					int maxPrecision = StringUtil.ToInt(spec.Description, 38);
					string newType = null;
					int newSize = -1;
					if (source.GetRetryDelay() <= 0)
					{
						newType = "VARCHAR";
						newSize = 129;
					}
					else if (source.GetRetryDelay() >= source.GetPoolSize())
					{
						if (source.GetRetryDelay() > maxPrecision)
						{
							newType = "VARCHAR";
							newSize = Math.Abs(source.GetRetryDelay()) + 2;
						}
					}
					else if (source.GetRetryDelay() < 7)
					{
						newType = "FLOAT";
					}
					else if (source.GetRetryDelay() < 15)
					{
						newType = "DOUBLE";
					}
					else
					{
						newType = "VARCHAR";
						newSize = Math.Abs(source.GetPoolSize()) + 2;
					}
					if (newType != null)
					{
						spec = SourceDb.MapDataType(newType, newSize, source.GetRetryDelay(), source.GetPoolSize(), isUnsigned);
						// Replaces the local source with a copy carrying the remapped type and
						// size, so the comparisons below use the remapped column.
						source = new ConnectionSettings5(source.GetId(), source.GetUsername(), source.GetDisplayName(), source.GetPassword(), source.GetUnitName(), spec.DefaultSize, newSize);
					}
				}
			}
			catch (Exception)
			{
			}
			// A spec whose Ordinal is 2 skips both the type and size comparisons.
			if (spec == null || spec.Ordinal != 2)
			{
				flags |= CompareTypes(source, cached);
				flags |= CheckColumnSize(source, cached, options.Step, spec);
			}
			return new ColumnBinding(source, cached, flags);
		}
		protected internal void LogMessage(int level, IStringBuilderChain category, string format, params object[] args)
		{
			if (logger != null)
			{
				logger.Log(level, category, format, args);
			}
		}
		/// <summary>
		/// Formats the arguments as name='text' pairs separated by commas. Unnamed values get
		/// positional names and null text becomes NULL, so the output looks like p1='a',p2='NULL'.
		/// A null or empty list gives an empty string.
		/// </summary>
		protected internal static string BuildArgs(TypedValueList values)
		{
			SqlBuilder builder = new SqlBuilder();
			if (values != null)
			{
				int position = 1;
				ItemListEnumerator<TypedValue> enumerator = values.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						TypedValue value = enumerator.Current;
						if (builder.GetLength() > 0)
						{
							builder.Append(",");
						}
						string name = value.GetText() == null ? "p" + position : value.GetText();
						string text = value.ToText();
						if (text == null)
						{
							text = "NULL";
						}
						builder.Append(name).Append("=").Append("'").Append(text).Append("'");
						position++;
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return builder.ToString();
		}
		/// <summary>
		/// Appends the Args part only when BuildArgs returns text. The schema methods in this class
		/// pass null, so their log lines carry only the statement.
		/// </summary>
		protected internal void LogQuery(Logger log, int level, ParsedStatement statement, TypedValueList args)
		{
			if (log != null && statement != null)
			{
				SqlBuilder message = new SqlBuilder();
				message.Append(LocalizedMessages2.Format("Executing cache query: [{0}]", new object[] { statement.GetText() }));
				string argText = BuildArgs(args);
				if (!StringUtil.IsNullOrEmpty(argText))
				{
					message.Append(" ").Append(LocalizedMessages2.Format("Args: [{0}].", new object[] { argText }));
				}
				log.Log(level, LogEntry.MetaCacheLog.WithPrefix(SourceDb.GetLogPrefix()), message.ToString());
			}
		}
		/// <summary>
		/// Turns the requested action into the write mode actually used. Flat gives 3 when Trim is
		/// set and 1 otherwise. A requested 1 or 2 may become 3 or 6. Every other request comes
		/// back unchanged.
		/// </summary>
		private int ResolveAction(Logger log, QualifiedName table, SyncState2 state, int requested, QueryOptions options)
		{
			if (options.Flat)
			{
				if (options.Trim)
				{
					return 3;
				}
				return 1;
			}
			if (requested == 1 || requested == 2)
			{
				// A table created or truncated in this session is written with mode 3 unless
				// Compressed is set.
				if ((state.TableAltered || state.TableTruncated) && !options.Compressed)
				{
					return 3;
				}
				bool hasKey = false;
				// Looks for any column with AllowBatch() set. Without one, and with Width not 1,
				// mode 3 is chosen and logged as an insert-only optimisation.
				foreach (ConnectionSettings5 column in state.Columns)
				{
					if (column.AllowBatch())
					{
						hasKey = true;
						break;
					}
				}
				if (!hasKey && options.Width != 1)
				{
					if (log != null)
					{
						log.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlTranscriptLog.WithPrefix(SourceDb.GetLogPrefix()), "Optimize the action to Insert Only since there's no primary key found in the table '{0}'", table.BuildQualifiedName('[', ']'));
					}
					return 3;
				}
				// Hidden switches modes 1 and 2 to 6, which CreateWriter maps to CdcMergeWriter.
				if (options.Hidden)
				{
					return 6;
				}
			}
			return requested;
		}
		/// <summary>
		/// Matches each source column to a cached column by GetUnitName(), then by GetPassword(). A
		/// matched pair becomes a diff only when BuildColumnDiff sets a flag. An unmatched source
		/// column becomes missing, and a cached column left unmatched becomes kept.
		/// </summary>
		private ColumnPlan BuildColumnPlan(ConnectionSettings5[] sourceColumns, ConnectionSettings5[] cachedColumns, QueryOptions options)
		{
			RecordList2<ConnectionSettings5> missing = new RecordList2<ConnectionSettings5>();
			RecordList2<ColumnBinding> diffs = new RecordList2<ColumnBinding>();
			ColumnInfoCollection remaining = new ColumnInfoCollection(cachedColumns);
			foreach (ConnectionSettings5 column in sourceColumns)
			{
				int index = SchemaUtilities.FindColumnIndex(cachedColumns, column.GetUnitName(), options.Verbose);
				if (index == -1)
				{
					index = SchemaUtilities.FindColumnIndex(cachedColumns, column.GetPassword(), options.Verbose);
				}
				if (index > -1)
				{
					ConnectionSettings5 cached = cachedColumns[index];
					ColumnBinding diff = BuildColumnDiff(column, cached, options);
					// Removing the matched cached column is what leaves only unmatched cached
					// columns in KeptColumns.
					remaining.Remove(cached);
					if (diff.Flags > 0)
					{
						diffs.Add(diff);
					}
				}
				else
				{
					missing.Add(column);
				}
			}
			ColumnPlan plan = new ColumnPlan();
			plan.MissingColumns = missing.ToArray();
			plan.ColumnDiffs = diffs.ToArray();
			plan.KeptColumns = remaining.ToArray();
			return plan;
		}
		/// <summary>
		/// Style flag 2 maps modes 1 to 6 to six writer types and throws on any other mode. Style
		/// flag 4, checked only when flag 2 is absent, ignores the mode: it picks
		/// TempTableMergeWriter for Flat and QueryExecutor otherwise. With neither flag set it
		/// throws.
		/// </summary>
		private BulkWriterBase CreateWriter(QueryOptions options, int writeMode)
		{
			if (options.HasStyleFlag(2))
			{
				switch (writeMode)
				{
					case 1:
						return new TempTableMergeWriter(SourceDb, logger, BatchSize);
					case 6:
						return new CdcMergeWriter(SourceDb, logger, BatchSize);
					case 2:
						return new UpsertWriter(SourceDb, logger, BatchSize);
					case 3:
						return new BulkInsertWriter(SourceDb, logger, BatchSize);
					case 4:
						return new TempTableInsertWriter(SourceDb, logger, BatchSize);
					case 5:
						return new DuplicateRowUpdater(SourceDb, logger, BatchSize);
					default:
						throw new Exception("Unable the transfer rows because the 'Bulk Write Mode' is not supported.");
				}
			}
			if (options.HasStyleFlag(4))
			{
				if (options.Flat)
				{
					return new TempTableMergeWriter(SourceDb, logger, BatchSize);
				}
				return new QueryExecutor(SourceDb, logger, BatchSize);
			}
			throw new Exception("Unable the transfer rows because the 'Bulk Transfer Action' is not supported.");
		}
		/// <summary>
		/// Used for action 4. It builds the column list in memory from the cached columns plus the
		/// source changes the write flags allow, and with capability 2 it also applies those
		/// changes to the live table.
		/// </summary>
		private ConnectionSettings5[] MergeCachedColumns(QualifiedName table, ConnectionSettings5[] sourceColumns, ConnectionSettings5[] cachedColumns, QueryOptions options)
		{
			ConnectionSettings5[] result;
			if (cachedColumns == null || cachedColumns.Length == 0)
			{
				result = SchemaUtilities.BuildColumnInfos(sourceColumns, SourceDb);
			}
			else if (options.HasStyleFlag(1) && options.HasWriteFlag(1))
			{
				result = SchemaUtilities.BuildColumnInfos(sourceColumns, SourceDb);
			}
			else
			{
				ColumnPlan plan = BuildColumnPlan(sourceColumns, cachedColumns, options);
				ColumnInfoCollection merged = new ColumnInfoCollection(cachedColumns);
				foreach (ConnectionSettings5 missing in plan.MissingColumns)
				{
					if (!options.HasWriteFlag(2))
					{
						throw ErrorFactory5.Create("", "Unable to cache data. The table schema has been modified.");
					}
					merged.Add(missing);
				}
				foreach (ColumnBinding diff in plan.ColumnDiffs)
				{
					ConnectionSettings5 target;
					int position;
					// A name difference without write flag 8 skips this column entirely, including
					// any type or size change.
					if (diff.HasFlag(4))
					{
						if (!options.HasWriteFlag(8))
						{
							continue;
						}
						target = diff.Target;
						position = merged.IndexOf(target);
						if (position > -1)
						{
							merged.SetAt(position, ConnectionSettings5.CopyWithFlags(target, target.GetId(), target.GetHost(), target.GetDatabase(), target.GetUsername(), target.GetDisplayName(), target.GetPassword(), target.GetUnitName(), target.GetPort(), target.GetTimeout(), target.GetRetryCount(), target.GetRetryDelay(), target.GetPoolSize(), target.AllowNulls(), target.IsPooled(), target.UseCache(), target.TrackChanges(), target.ForceEncryption(), target.AllowBatch(), target.LogQueries(), target.GetCharset(), target.GetCollation()));
						}
					}
					// Types 16 and 23 store the size scaled by options.Step, so 50 with Step 3 is
					// stored as 150. Other types keep the source size.
					int size;
					if (diff.Source.GetPort() == 16 || diff.Source.GetPort() == 23)
					{
						size = diff.Source.GetRetryCount() * options.Step;
					}
					else
					{
						size = diff.Source.GetRetryCount();
					}
					// A type change takes the source's type, timeout, scaled size, RetryDelay and
					// PoolSize, and keeps the cached name and flags.
					if (diff.HasFlag(2))
					{
						if (!options.HasWriteFlag(32))
						{
							continue;
						}
						target = diff.Target;
						position = merged.IndexOf(target);
						if (position > -1)
						{
							merged.SetAt(position, ConnectionSettings5.CopyWithFlags(target, target.GetId(), target.GetHost(), target.GetDatabase(), target.GetUsername(), target.GetDisplayName(), target.GetPassword(), target.GetUnitName(), diff.Source.GetPort(), diff.Source.GetTimeout(), size, diff.Source.GetRetryDelay(), diff.Source.GetPoolSize(), target.AllowNulls(), target.IsPooled(), target.UseCache(), target.TrackChanges(), target.ForceEncryption(), target.AllowBatch(), target.LogQueries(), target.GetCharset(), target.GetCollation()));
						}
					}
					else if (diff.HasFlag(1))
					{
						if (!options.HasWriteFlag(16))
						{
							continue;
						}
						target = diff.Target;
						position = merged.IndexOf(target);
						if (position > -1)
						{
							// A size-only change replaces just the size slot of the cached entry.
							merged.SetAt(position, ConnectionSettings5.CopyWithFlags(target, target.GetId(), target.GetHost(), target.GetDatabase(), target.GetUsername(), target.GetDisplayName(), target.GetPassword(), target.GetUnitName(), target.GetPort(), target.GetTimeout(), size, target.GetRetryDelay(), target.GetPoolSize(), target.AllowNulls(), target.IsPooled(), target.UseCache(), target.TrackChanges(), target.ForceEncryption(), target.AllowBatch(), target.LogQueries(), target.GetCharset(), target.GetCollation()));
						}
					}
				}
				foreach (ConnectionSettings5 cached in plan.KeptColumns)
				{
					// Cached columns missing from the source are dropped from the list only with
					// write flag 4, matching the drop rule in AlterTableColumns.
					if (options.HasWriteFlag(4))
					{
						merged.Remove(cached);
					}
				}
				if (SourceDb.HasCapability(2))
				{
					// AlterTableColumns builds its own plan from the same inputs. The list
					// returned here is the in-memory merge, not a re-read of the table.
					AlterTableColumns(table, sourceColumns, cachedColumns, options);
				}
				result = merged.ToArray();
			}
			return result;
		}
		/// <summary>
		/// Compares list positions. A type code missing from the list gets -1 from IndexOf, and the
		/// callers here check Contains first.
		/// </summary>
		private bool IsWider(int sourceType, int cachedType, RecordList2<int> ranks)
		{
			int sourceRank = ranks.IndexOf(sourceType);
			int cachedRank = ranks.IndexOf(cachedType);
			return sourceRank > cachedRank;
		}
		/// <summary>
		/// Returns true as soon as any column's GetPassword() matches one of the three history
		/// names, ignoring case. An empty array returns false.
		/// </summary>
		private bool HasHistoryColumns(ConnectionSettings5[] columns)
		{
			for (int index = 0; index < columns.Length; index++)
			{
				string name = columns[index].GetPassword();
				if (StringUtil.EqualsIgnoreCase(name, "_cdatasync_start") || StringUtil.EqualsIgnoreCase(name, "_cdatasync_end") || StringUtil.EqualsIgnoreCase(name, "_cdatasync_active"))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns null for null input. A column is kept unchanged when AllowBatch() is set or when
		/// keyColumns lists it. Otherwise ForceEncryption() columns are dropped and logged, and
		/// columns whose TrackChanges() is false are kept as copies with that flag set to true.
		/// </summary>
		private ConnectionSettings5[] FilterColumns(ConnectionSettings5[] columns, string[] keyColumns, Logger log)
		{
			if (columns == null)
			{
				return columns;
			}
			RecordList2<ConnectionSettings5> kept = new RecordList2<ConnectionSettings5>();
			for (int index = 0; index < columns.Length; index++)
			{
				ConnectionSettings5 column = columns[index];
				if (column.AllowBatch() || StringUtil.ContainsIgnoreCase(keyColumns, column.GetPassword()))
				{
					kept.Add(column);
				}
				else if (column.ForceEncryption())
				{
					if (log != null)
					{
						log.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog, "Discard the readOnly column: " + column.GetPassword());
					}
				}
				else if (!column.TrackChanges())
				{
					kept.Add(ConnectionSettings5.CopyWithFlags(column, column.GetId(), column.GetHost(), column.GetDatabase(), column.GetUsername(), column.GetDisplayName(), column.GetPassword(), column.GetUnitName(), column.GetPort(), column.GetTimeout(), column.GetRetryCount(), column.GetRetryDelay(), column.GetPoolSize(), column.AllowNulls(), column.IsPooled(), column.UseCache(), true, column.ForceEncryption(), column.AllowBatch(), column.LogQueries(), column.GetCharset(), column.GetCollation()));
				}
				else
				{
					kept.Add(column);
				}
			}
			return kept.ToTypedArray(typeof(ConnectionSettings5));
		}
		/// <summary>
		/// Holds the three results of BuildColumnPlan: unmatched source columns, cached columns the
		/// source lacks, and matched pairs that differ.
		/// </summary>
		internal sealed class ColumnPlan
		{
			public ConnectionSettings5[] MissingColumns;
			public ConnectionSettings5[] KeptColumns;
			public ColumnBinding[] ColumnDiffs;
			public ColumnPlan()
			{
			}
		}
		/// <summary>
		/// Per-table session state that Synchronize creates and clears, and that ResolveColumns,
		/// TruncateTable and TransferRows read and update.
		/// </summary>
		internal sealed class SyncState2
		{
			/// <summary>
			/// Set when the table is renamed aside or copied before being replaced or truncated.
			/// TransferRows restores it on failure, and Synchronize drops it when the session ends.
			/// </summary>
			public TableBackupStrategy Backup;
			public ConnectionSettings5[] Columns;
			/// <summary>
			/// For each source column, the index into Columns or -1, as returned by
			/// GetColumnIndexMap.
			/// </summary>
			public int[] KeyOrdinals;
			/// <summary>
			/// TableCreated means the table exists after resolution, TableAltered means this
			/// session created it, and TableTruncated means it has already been truncated.
			/// </summary>
			public bool TableCreated;
			public bool TableAltered;
			public bool TableTruncated;
			public SyncState2()
			{
				Backup = null;
				Columns = null;
				KeyOrdinals = null;
				TableCreated = false;
				TableAltered = false;
				TableTruncated = false;
			}
		}
	}
}

/*
 * Runs a REPLICATE statement by copying each selected table, view or query into the provider's
 * cache. Where a timestamp key column allows it, the copy runs in time-bounded slices, and a
 * status row is written after each slice. Initialize merges the statement's options with preferred
 * options read from a system info table and opens the shared session. PrepareReplication parses
 * the date range and builds the ReplicationTarget list. RunReplication then locks each target's
 * key table through a gate and calls its Replicate loop. That loop uses a ChangeWindow to step
 * through the slices, runs an optional delete-sync command and then an upsert per slice, and reads
 * each command's result row through ExecutionResult. PrepareReplication must run before
 * RunReplication because it fills targets, log and the dates. Cleanup commits the session that
 * GetConnection opened.
 */
using System;

namespace QueryEngine
{
	internal sealed class ReplicationJob : StatementBase
	{
		/// <summary>
		/// Sentinel meaning "no key column", always compared by reference; targets store this exact
		/// instance once key resolution finds nothing, so a different ResultColumn with a null name
		/// would not be treated as "no key".
		/// </summary>
		private static ResultColumn NoKeyColumn = new ResultColumn((string)null);

		/// <summary>
		/// Set in PrepareReplication and may stay null, so every logging call checks it first.
		/// </summary>
		private ILogSink log;

		/// <summary>
		/// Filled by BuildTargets during PrepareReplication; RunReplication walks it in order, once
		/// for status-only runs and once for real replication.
		/// </summary>
		private ReplicationJob.ReplicationTarget[] targets;

		/// <summary>
		/// Null means the options gave no lower bound, so ChangeWindow falls back to stored status
		/// or GetFallbackStartTime.
		/// </summary>
		private DateTimeValue startDate;

		/// <summary>
		/// After a non-status PrepareReplication this is never null: it is either parsed from the
		/// options or set to the preparation time.
		/// </summary>
		private DateTimeValue endDate;

		/// <summary>
		/// Reset at the start of RunReplication and increased only after a target's Replicate
		/// returns normally; LogExecutionSummary reports both counters.
		/// </summary>
		private int rowsAffected;

		private int rowsDeleted;

		public ConnectionOptions Options;

		/// <summary>
		/// Initialize always sets this to 0, and IsOutsideTolerance treats 0 as "always replicate".
		/// </summary>
		public int CacheTolerance;

		private SyncStatusContext statusContext;

		/// <summary>
		/// Opened lazily by GetConnection; only a transactional session is committed and cleared in
		/// Cleanup.
		/// </summary>
		private ConnectionOptions2 session;

		public static string StatusFileName = "evdefen_sync_status.db";

		/// <summary>
		/// Cached NAME/VALUE rows from the system info table, loaded once by LoadSqlInfo.
		/// </summary>
		private SynchronizedTable<string, string> sqlInfo;

		/// <summary>
		/// Holds any failure from Initialize so that it surfaces when PrepareReplication runs
		/// instead.
		/// </summary>
		private Exception initError;

		/// <summary>
		/// Created on first use by GetStatusTables from the status context's connection.
		/// </summary>
		private StatusTableManager statusTables;

		/// <summary>
		/// The default constructor turns on the provider support check.
		/// </summary>
		public ReplicationJob() : this(true)
		{
		}

		/// <summary>
		/// b becomes EnforceSupport; passing false makes CheckProviderSupport skip the REPLICATE
		/// capability test.
		/// </summary>
		public ReplicationJob(bool b) : base()
		{
			this.EnforceSupport = b;
		}

		/// <summary>
		/// Opening the connection first also starts a transaction when the provider supports one.
		/// LoadSqlInfo needs that open connection to read the preferred options, which
		/// ConnectionOptions.Parse combines with the provider cache options and the statement's own
		/// options.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			try
			{
				ConnectionOptions2 connection = this.GetConnection();
				ConnectionOptions preferred = ReplicationJob.BuildPreferredOptions(this.LoadSqlInfo(connection));
				SynchronizedTable<string, string> values = ReplicationJob.ReadOptions(base.Statement.GetCommand().GetOptions());
				this.Options = ConnectionOptions.Parse(base.Provider.GetCacheOptions(), values, preferred);
				// Gives every run a temp table name even when the options leave it empty.
				if (StringUtil.IsNullOrEmpty(this.Options.TempTableName))
				{
					this.Options.TempTableName = "evdefen_r_temp";
				}
				// The staging flag always comes from the feature switch and overwrites any value
				// parsed from the options.
				this.Options.UseStagingTable = FeatureSwitches.Current2.GetBool(SettingKey.UseStagingTable, false);
			}
			catch (Exception ex)
			{
				// Options may be left null here; PrepareReplication rethrows this error before
				// anything reads them.
				this.initError = ex;
			}
			// Runs whether or not the try block failed, so tolerance checking is off unless a
			// caller sets it afterwards.
			this.CacheTolerance = 0;
		}

		protected internal override void CheckProviderSupport()
		{
			base.CheckProviderSupport();
			// Skipped entirely when the job was built with ReplicationJob(false).
			if (this.EnforceSupport && !base.Provider.Supports(CacheOperationFlags.ReplicateFlag))
			{
				throw ErrorFactory.Create("ReplicationStatement", "The provider does not allow the \"{0}\" operation.", new object[]
				{
					"REPLICATE"
				});
			}
		}

		protected internal override void PrepareReplication()
		{
			if (this.initError != null)
			{
				// Stops with the original Initialize failure before Options, which may be null, is
				// touched.
				throw this.initError;
			}
			this.log = base.Provider.GetLogger();
			// Targets are built before the StatusOnly branch because both modes iterate them.
			this.targets = this.BuildTargets(base.Statement.GetCommand());
			// A status-only run parses no dates and moves no data; RunReplication only asks the
			// status tables for each target's record count.
			if (this.Options.StatusOnly)
			{
				if (!this.Options.NoStatusTable)
				{
					this.statusContext = SyncStatusContext.Create(base.Provider, this.Options);
				}
				return;
			}
			// Cleared so that a repeated preparation does not keep a start date from an earlier
			// run.
			this.startDate = null;
			if (!StringUtil.IsNullOrEmpty(this.Options.StartDate))
			{
				try
				{
					this.startDate = DateTimeValue.Parse(this.Options.StartDate);
				}
				catch (Exception ex)
				{
					string message = ErrorFactory.Format("Failed to parse ReplicateStartDate.", new object[0]);
					// The user-facing message names the option and the bad value, and the parse
					// exception is kept as the inner exception.
					throw new Exception(message + ErrorFactory.Format("Error parsing date value [{0}].", new object[]
					{
						this.Options.StartDate
					}), ex);
				}
			}
			if (StringUtil.IsNullOrEmpty(this.Options.EndDate))
			{
				// The end date is captured once here, so every slice of every target is clamped to
				// the same instant.
				this.endDate = DateTimeValue.Now();
			}
			else
			{
				try
				{
					this.endDate = DateTimeValue.Parse(this.Options.EndDate);
				}
				catch (Exception ex)
				{
					string message = ErrorFactory.Format("Failed to parse ReplicateEndDate.", new object[0]);
					throw new Exception(message + ErrorFactory.Format("Error parsing date value [{0}].", new object[]
					{
						this.Options.EndDate
					}), ex);
				}
			}
			// The SKIP DELETED modifier sets the same two options that BuildPreferredOptions sets
			// when the destination does not report DELETE support.
			if (base.Statement.GetModifiers().HasSkipDeleted())
			{
				this.Options.SkipDeleted = true;
				this.Options.DeleteMode = "SkipDelete";
			}
			if (!this.Options.NoStatusTable)
			{
				// The context must exist before GetStatusTables, which opens its connection
				// through it.
				this.statusContext = SyncStatusContext.Create(base.Provider, this.Options);
				StatusTableManager manager = this.GetStatusTables();
				// An outdated status table layout aborts the run before any data is copied.
				if (manager.NeedsUpgrade())
				{
					throw ErrorFactory.Create("ReplicationStatement", "The status table is the old version. Please run the upgrade statement first.", new object[0]);
				}
			}
		}

		protected internal override void LogQueryText()
		{
			base.LogQueryText();
			if (this.log != null)
			{
				this.log.LogDetail(2, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[EXEC|Orignl] ", LogFormat.Format("Executing query: [{0}]", new object[]
				{
					base.Statement.GetText()
				}), "EXEC", "Orignl");
			}
		}

		protected internal override DbConnection2 RunReplication()
		{
			// Status-only mode adds up each target's status record count and returns a result set
			// limited to that total.
			if (this.Options.StatusOnly)
			{
				int num = 0;
				ReplicationJob.ReplicationTarget[] array = this.targets;
				for (int i = 0; i < array.Length; i++)
				{
					ReplicationJob.ReplicationTarget target = array[i];
					DbConnection2 status = this.GetStatusResult(target.Command);
					num += status.GetAffectedRows();
				}
				return new ResultSetBuilder(base.Provider, null).ApplyLimit(num).GetResultSet();
			}
			// The job key stays null if GetOrAddKey throws; the finally block still passes it to
			// Remove.
			string text = null;
			this.rowsAffected = 0;
			this.rowsDeleted = 0;
			try
			{
				// Registers this run under a key stamped with the current time; the key is passed
				// to every target and ends up in AlterOptions.JobKey.
				text = EntryRegistry.GetOrAddKey(this, DateTimeValue.Now());
				EntryRegistry.SetFlag(text, true);
				ReplicationJob.ReplicationTarget[] array = this.targets;
				for (int i = 0; i < array.Length; i++)
				{
					ReplicationJob.ReplicationTarget target = array[i];
					ReplicationGate gate = null;
					try
					{
						// The gate is named after the target's key table, so two runs writing the
						// same cache table are serialized; it is released in the finally block on
						// every path, including continue.
						gate = this.AcquireGate(target.GetKeyTable());
						target.Replicate(text, this.GetParameters());
					}
					catch (ReplicateBusyException)
					{
						// A locked cache table only produces a warning; continue skips the counter
						// updates for this target and moves on.
						if (this.log != null)
						{
							this.log.LogDetail(4, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[META|Cache ] Warning ", LogFormat.Format("The [{0}] cache table is locked.", new object[]
							{
								target.GetKeyTable().GetColumnName()
							}), "META", "Cache ");
						}
						continue;
					}
					catch (Exception ex)
					{
						if (this.log != null)
						{
							this.log.LogDetail(1, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[META|Cache ] ", LogFormat.Format("Cache failed: {0}", new object[]
							{
								StringUtil.GetMessage(ex)
							}), "META", "Cache ");
						}
						// ContinueOnError only helps when more than one target exists; a single
						// failing target always rethrows.
						if (this.Options.ContinueOnError && this.targets.Length > 1)
						{
							continue;
						}
						throw;
					}
					finally
					{
						this.ReleaseGate(gate);
					}
					// Only targets whose Replicate returned normally add to the job counters.
					this.rowsAffected += target.GetDeletedCount();
					this.rowsDeleted += target.GetInsertedCount();
				}
				// The total rows affected is handed back as the result set's limit.
				return new ResultSetBuilder(base.Provider, null).ApplyLimit(this.rowsAffected).GetResultSet();
			}
			catch (Exception ex2)
			{
				if (this.log != null)
				{
					this.log.LogDetail(0, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[SQL |Transc] ", "Replication Failed. Error: " + ExceptionFormatter.Format(ex2), "SQL ", "Transc");
				}
				throw;
			}
			finally
			{
				// The job key is unregistered whether the run succeeded or failed.
				EntryRegistry.Remove(text);
			}
		}

		protected internal override DbConnection2 LogExecutionSummary(DbConnection2 b)
		{
			if (this.log != null)
			{
				// Elapsed time is measured from ExecutionStart, which the base class supplies.
				string text = LogFormat.Format("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", new object[]
				{
					base.Statement.GetText(),
					this.rowsDeleted,
					this.rowsAffected,
					Clock.GetMilliseconds() - this.ExecutionStart
				});
				this.log.LogDetail(1, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[SQL |Transc] ", text, "SQL ", "Transc");
			}
			return b;
		}

		public override void Cleanup()
		{
			// Only a transactional session is committed and cleared; a non-transactional session
			// stays assigned.
			if (this.session != null && this.session.GetCapabilities().SupportsTransactions)
			{
				this.session.Commit();
				this.session = null;
			}
			base.Cleanup();
		}

		/// <summary>
		/// Returns the cached session or opens one. A session opened with true is kept only if it
		/// supports transactions, and a transaction is begun on it; otherwise a second session
		/// opened with false becomes the shared session.
		/// </summary>
		public ConnectionOptions2 GetConnection()
		{
			if (this.session == null)
			{
				ConnectionOptions2 connection = base.Provider.OpenSession(true);
				if (connection.GetCapabilities().SupportsTransactions)
				{
					this.session = connection;
					this.session.BeginTransaction();
				}
				else
				{
					this.session = base.Provider.OpenSession(false);
				}
			}
			return this.session;
		}

		/// <summary>
		/// Runs a prepared cache command with the given parameter values; ExecuteReplicationCommand
		/// calls it for both delete and upsert slices.
		/// </summary>
		protected internal DbConnection2 ExecuteCommand(CacheCommand b, DataValueCollection c)
		{
			DbConnection2 result = b.Execute(c);
			return result;
		}

		/// <summary>
		/// b is the target's command, c its running affected total, h this slice's affected rows, m
		/// the slice start time, p the window end, r the destination's reported last-modified time,
		/// s the error text and ab the key column. On success the time written as the source is the
		/// window end if bounded, else r, else m when a real key exists and h is above 0. For
		/// example, an unbounded slice with no r, a key column and h of 5 records m with status
		/// "S". An error records "E" with the message and no source time.
		/// </summary>
		private void RecordStatus(SqlCommand b, int c, int h, DateTimeValue m, DateTimeValue p, DateTimeValue r, string s, ColumnBase ab)
		{
			DateTimeValue source = null;
			string text;
			string comment;
			if (StringUtil.IsNullOrEmpty(s))
			{
				if (p != null)
				{
					source = p;
				}
				if (source == null && r != null)
				{
					source = r;
				}
				if (source == null && ab != ReplicationJob.NoKeyColumn && h > 0)
				{
					source = m;
				}
				text = "S";
				comment = "Records affected: " + c;
			}
			else
			{
				text = "E";
				comment = s;
			}
			this.statusContext.Upsert(b, source, m, text, comment, c, "");
		}

		/// <summary>
		/// Chooses targets in one of three ways: explicitly listed tables, else the statement's
		/// query, else its primary field; ALL instead lists every provider table and view. A table
		/// prefix turns each table into a QueryTarget that writes to prefix plus name. Each target
		/// is then Reset, which loads its columns, and only after that are the statement's
		/// exclusions and column filters applied, because those need the loaded targets.
		/// </summary>
		private ReplicationJob.ReplicationTarget[] BuildTargets(SqlCommand b)
		{
			TypedList<ReplicationJob.ReplicationTarget> list = new TypedList<ReplicationJob.ReplicationTarget>();
			string prefix = this.Options.TablePrefix;
			if (!b.IsAll())
			{
				if (b.GetTables().GetCount() > 0)
				{
					using (ItemSequence<QueryField> enumerator = b.GetTables().Enumerate())
					{
						while (enumerator.MoveNext())
						{
							QueryField current = enumerator.Current;
							if (!StringUtil.IsNullOrEmpty(prefix))
							{
								list.Add(this.CreatePrefixedTarget(current, prefix));
							}
							else
							{
								list.Add(new ReplicationJob.TableTarget(this, current));
							}
						}
					}
				}
				else
				{
					if (b.GetQuery() != null)
					{
						list.Add(new ReplicationJob.QueryTarget(this, ((IQueryNode)b).GetName(), b.GetQuery()));
					}
					else
					{
						if (b.GetQuery() == null)
						{
							list.Add(new ReplicationJob.TableTarget(this, b.GetPrimaryField()));
						}
					}
				}
			}
			else
			{
				// These switches decide whether the first two name parts of each listed object are
				// kept in the target field; when off, only the last part is used.
				bool useCatalog = FeatureSwitches.Current2.IsEnabled(SettingKey.IncludeCatalog);
				bool useSchema = FeatureSwitches.Current2.IsEnabled(SettingKey.IncludeSchema);
				TableInfoCollection tables = base.Provider.ListTables(null, null, null);
				using (Cursor2<CacheKey> enumerator = tables.GetItems().CreateEnumerator())
				{
					while (enumerator.MoveNext())
					{
						CacheKey current2 = enumerator.Current;
						QueryField field = new QueryField(useCatalog ? current2.GetSchema() : null, useSchema ? current2.GetTable() : null, current2.GetColumn());
						if (!StringUtil.IsNullOrEmpty(prefix))
						{
							list.Add(this.CreatePrefixedTarget(field, prefix));
						}
						else
						{
							list.Add(new ReplicationJob.TableTarget(this, field));
						}
					}
				}
				TableInfoCollection views = base.Provider.ListViews(null, null, null);
				using (Cursor2<CacheKey> enumerator2 = views.GetItems().CreateEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						CacheKey current3 = enumerator2.Current;
						QueryField field = new QueryField(useCatalog ? current3.GetSchema() : null, useSchema ? current3.GetTable() : null, current3.GetColumn());
						if (!StringUtil.IsNullOrEmpty(prefix))
						{
							list.Add(this.CreatePrefixedTarget(field, prefix));
						}
						else
						{
							list.Add(new ReplicationJob.TableTarget(this, field));
						}
					}
				}
				// Tables excluded through the feature setting are removed before Reset, and tables
				// excluded by the statement are removed after it.
				string[] array = FeatureSwitches.Current2.GetList(SettingKey.ReplicateExcludedTables);
				if (array != null && array.Length > 0)
				{
					string[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						string name = array2[i];
						// The parsed name is rebuilt into a plain three-part field so that
						// FindTarget compares only schema, table and column parts.
						QueryField excluded = ColumnRefHelper.Parse(new TokenReader(name));
						this.ExcludeTable(list, new QueryField(excluded.GetSchemaName(), excluded.GetTableName(), excluded.GetColumnName()));
					}
				}
			}
			using (Cursor2<ReplicationJob.ReplicationTarget> enumerator3 = list.CreateEnumerator())
			{
				while (enumerator3.MoveNext())
				{
					ReplicationJob.ReplicationTarget current4 = enumerator3.Current;
					// Reset loads metadata and builds Columns; RemoveColumn below depends on it
					// having run.
					current4.Reset();
				}
			}
			if (b.GetExcludedTables().GetCount() > 0)
			{
				using (ItemSequence<QueryField> enumerator4 = b.GetExcludedTables().Enumerate())
				{
					while (enumerator4.MoveNext())
					{
						this.ExcludeTable(list, enumerator4.Current);
					}
				}
			}
			if (b.GetColumnFilters().GetCount() > 0)
			{
				using (ItemSequence<ColumnBase> enumerator5 = b.GetColumnFilters().Enumerate())
				{
					while (enumerator5.MoveNext())
					{
						ColumnBase current6 = enumerator5.Current;
						QueryField table = current6.GetTable();
						// An include column must name its table, for example Table1.Column1;
						// otherwise the statement is rejected.
						if (table == null || StringUtil.IsNullOrEmpty(table.GetColumnName()))
						{
							throw ErrorFactory.Create("ReplicateStatement", "The column '{0}' in the include expression must contain a table name, such as Table1.Column1", new object[]
							{
								current6.GetName()
							});
						}
						ReplicationJob.ReplicationTarget target = ReplicationJob.FindTarget(list, table);
						// A filter whose table is not among the targets is ignored, and on a
						// QueryTarget RemoveColumn does nothing.
						if (target != null)
						{
							target.RemoveColumn(current6.GetName());
						}
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Fetches the column metadata of one table from the provider, passing true as the final
		/// flag.
		/// </summary>
		private ColumnCollection2 LoadColumns(QueryField b)
		{
			ColumnCollection2 result = base.Provider.GetColumns(b.GetSchemaName(), b.GetTableName(), b.GetColumnName(), true);
			return result;
		}

		/// <summary>
		/// Collects metadata for every table the query reads, keyed by the lowercased display name
		/// of each table.
		/// </summary>
		private SynchronizedTable<string, ColumnCollection2> LoadColumnsByTable(IQueryNode b)
		{
			SynchronizedTable<string, ColumnCollection2> table = new SynchronizedTable<string, ColumnCollection2>();
			using (ItemSequence<QueryField> enumerator = DataTypeMapper.GetTables(b).Enumerate())
			{
				while (enumerator.MoveNext())
				{
					QueryField current = enumerator.Current;
					table.Swap(current.GetDisplayName().ToLower(), base.Provider.GetColumns(current.GetSchemaName(), current.GetTableName(), current.GetColumnName(), true));
				}
			}
			return table;
		}

		/// <summary>
		/// Tables are searched before views and the first match is returned; no match in either
		/// throws.
		/// </summary>
		private CacheKey FindTable(QueryField b)
		{
			TableInfoCollection tables = base.Provider.ListTables(b.GetSchemaName(), b.GetTableName(), b.GetColumnName());
			if (tables != null && tables.GetCount() > 0)
			{
				return tables.GetAt(0);
			}
			TableInfoCollection views = base.Provider.ListViews(b.GetSchemaName(), b.GetTableName(), b.GetColumnName());
			if (views != null && views.GetCount() > 0)
			{
				return views.GetAt(0);
			}
			throw ErrorFactory.Create("ListTables", "A table could not be found that matches {0}.", new object[]
			{
				b.GetQualifiedName()
			});
		}

		/// <summary>
		/// Removes only the first target matching c and logs it, or logs a warning when nothing
		/// matches.
		/// </summary>
		private void ExcludeTable(TypedList<ReplicationJob.ReplicationTarget> b, QueryField c)
		{
			ReplicationJob.ReplicationTarget target = ReplicationJob.FindTarget(b, c);
			if (target != null)
			{
				b.Remove(target);
				if (this.log != null)
				{
					this.log.LogText(4, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[SQL |Transc] ", "Exclude the table '" + c.BuildQualifiedName('[', ']') + "'");
				}
			}
			else
			{
				if (this.log != null)
				{
					this.log.LogDetail(2, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[SQL |Transc] Warning", "Unable to exclude the table '" + c.BuildQualifiedName('[', ']') + "'. No such table included in the current Replication.", "SQL ", "Transc");
				}
			}
		}

		/// <summary>
		/// Wraps a source table in a wildcard select and sends it to a destination named prefix
		/// plus the table's last name part, so prefix "REPL_" and table Orders give REPL_Orders.
		/// The command set here replaces the one the QueryTarget constructor took from the
		/// statement, before BuildTargets calls Reset.
		/// </summary>
		private ReplicationJob.ReplicationTarget CreatePrefixedTarget(QueryField b, string c)
		{
			ColumnSource source = new QueryBlock(new OdbcFunctionResolver());
			source.SetPrimaryField(b);
			source.SetTableSources(new ColumnList<ColumnBase>
			{
				new ColumnProjection()
			});
			ReplicationJob.ReplicationTarget target = new ReplicationJob.QueryTarget(this, b.GetColumnName(), source);
			SqlCommand command = new SqlCommand(null);
			QueryField destination = new QueryField(c + b.GetColumnName());
			command.SetPrimaryField(destination);
			command.SetQuery((IQueryNode)source);
			target.Command = command;
			ReplicationJob.ReplicationTarget result = target;
			return result;
		}

		/// <summary>
		/// Used only when neither stored status nor the options give a start. It tries the
		/// StartTimeQuery template, then the minimum-date routine, then the configured default
		/// date, and returns null for targets without a key.
		/// </summary>
		private DateTimeValue GetFallbackStartTime(ReplicationJob.ReplicationTarget b)
		{
			ColumnBase keyColumn = b.GetKeyColumn();
			if (keyColumn == ReplicationJob.NoKeyColumn)
			{
				return null;
			}
			DateTimeValue value = this.QueryStartTime(b, keyColumn);
			if (value == null)
			{
				value = this.QueryMinTime(b, keyColumn);
			}
			if (value == null)
			{
				value = this.GetDefaultStartDate();
			}
			return value;
		}

		/// <summary>
		/// A missing setting returns null; an unparseable one is logged and also returns null
		/// rather than failing the run.
		/// </summary>
		private DateTimeValue GetDefaultStartDate()
		{
			string c = FeatureSwitches.Current2.GetString(SettingKey.DefaultReplicateStartDate, null);
			if (StringUtil.IsNullOrEmpty(c))
			{
				return null;
			}
			DateTimeValue result = null;
			try
			{
				result = DateTimeValue.Parse(c);
			}
			catch (Exception ex)
			{
				if (this.log != null)
				{
					this.log.LogDetail(2, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[SQL |Transc] ", StringUtil.GetMessage(ex), "SQL ", "Transc");
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a select over the source table's primary field that applies the routine named by
		/// the MinDateFunction setting to the key column. It reads the first value as a date, using
		/// the same type code as the date parameters. Any failure is logged and gives null, and
		/// close errors are swallowed.
		/// </summary>
		private DateTimeValue QueryMinTime(ReplicationJob.ReplicationTarget b, ColumnBase c)
		{
			string text = FeatureSwitches.Current2.GetString(SettingKey.MinDateFunction, null);
			if (StringUtil.IsNullOrEmpty(text))
			{
				return null;
			}
			AutoCacheQuery query = null;
			DbConnection2 reader = null;
			DateTimeValue result = null;
			try
			{
				ColumnList<ExpressionBase> arguments = new ColumnList<ExpressionBase>
				{
					new ResultColumn(c.GetName())
				};
				ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
				columns.Add(new RoutineReference(text, "Min", arguments));
				QueryBlock block = new QueryBlock(null);
				block.SetPrimaryField(b.GetSourceQuery().GetPrimaryField());
				block.SetTableSources(columns);
				FormulaPrinter printer = FormulaPrinter.Create();
				printer.Append(block);
				query = new AutoCacheQuery();
				query.SetProvider(base.Provider);
				query.Initialize(SqlText.Parse(printer.GetText()));
				query.SetMode(1);
				query.Open();
				reader = this.ExecuteCacheQuery(query);
				if (reader.Read())
				{
					result = (DateTimeValue)reader.GetValue(0, 6);
				}
			}
			catch (Exception ex)
			{
				if (this.log != null)
				{
					this.log.LogDetail(2, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[SQL |Transc] ", StringUtil.GetMessage(ex), "SQL ", "Transc");
				}
			}
			finally
			{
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
				if (query != null)
				{
					try
					{
						query.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Fills the StartTimeQuery template by replacing the tokens "table" and
		/// "time_check_column" with the printed destination table and key column, then runs it. The
		/// first value of the first row is the start time; errors are logged and give null.
		/// </summary>
		private DateTimeValue QueryStartTime(ReplicationJob.ReplicationTarget b, ColumnBase c)
		{
			string text = FeatureSwitches.Current2.GetString(SettingKey.StartTimeQuery, null);
			if (StringUtil.IsNullOrEmpty(text))
			{
				return null;
			}
			AutoCacheQuery query = null;
			DbConnection2 reader = null;
			DateTimeValue result = null;
			try
			{
				FormulaPrinter printer = FormulaPrinter.Create();
				ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
				columns.Add(c);
				HeaderCollection tokens = new HeaderCollection();
				tokens.Add("table", printer.PrintTable(b.GetDestinationTable()));
				tokens.Add("time_check_column", printer.PrintColumns(columns));
				text = StringUtil.ReplaceTokens(text, tokens);
				SqlText sql = SqlText.Parse(text);
				query = new AutoCacheQuery();
				query.SetProvider(base.Provider);
				query.Initialize(sql);
				query.SetMode(1);
				query.Open();
				reader = this.ExecuteCacheQuery(query);
				if (reader.Read())
				{
					result = (DateTimeValue)reader.GetValue(0, 6);
				}
			}
			catch (Exception ex)
			{
				if (this.log != null)
				{
					this.log.LogDetail(2, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[SQL |Transc] ", StringUtil.GetMessage(ex), "SQL ", "Transc");
				}
			}
			finally
			{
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
				if (query != null)
				{
					try
					{
						query.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns false, meaning skip this target, only when a tolerance is set, the table is
		/// neither dropped nor truncated, a last run time exists, and the time since it, measured
		/// with DifferenceIn unit 3, is below CacheTolerance. For example, tolerance 10 and a
		/// difference of 4 skips. Any calculation error counts as outside the tolerance.
		/// </summary>
		private bool IsOutsideTolerance(DateTimeValue b)
		{
			if (this.CacheTolerance == 0)
			{
				return true;
			}
			if (this.Options.DropTable || this.Options.TruncateTable || b == null)
			{
				return true;
			}
			try
			{
				long num = DateTimeValue.Now().DifferenceIn(b, 3);
				if (num < (long)this.CacheTolerance)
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
		/// The option start date applies only to targets that have a key column to filter on.
		/// </summary>
		private DateTimeValue GetStartDate(ReplicationJob.ReplicationTarget b)
		{
			ColumnBase keyColumn = b.GetKeyColumn();
			if (keyColumn == ReplicationJob.NoKeyColumn)
			{
				return null;
			}
			return this.startDate;
		}

		/// <summary>
		/// Returns the end of a slice starting at b that is c interval units long, or null for an
		/// unbounded slice when c is not positive or b is null. A computed end at or past endDate
		/// is clamped to endDate, so the last slice ends exactly there. Without an endDate, an end
		/// at or past now becomes null, which leaves the slice open.
		/// </summary>
		private DateTimeValue GetWindowEnd(DateTimeValue b, int c)
		{
			if (c <= 0 || b == null)
			{
				return null;
			}
			DateTimeValue value = new DateTimeValue(b.GetRawValue());
			value.AddInterval(c);
			if (this.endDate != null)
			{
				if (value.CompareTo(this.endDate) >= 0)
				{
					return this.endDate;
				}
				return value;
			}
			else
			{
				if (value.CompareTo(DateTimeValue.Now()) >= 0)
				{
					return null;
				}
				return value;
			}
		}

		/// <summary>
		/// Requires statusContext to be set, which PrepareReplication does unless NoStatusTable is
		/// on.
		/// </summary>
		private StatusTableManager GetStatusTables()
		{
			if (this.statusTables == null)
			{
				this.statusTables = new StatusTableManager(base.Provider, this.statusContext.OpenConnection(), this.Options);
			}
			return this.statusTables;
		}

		/// <summary>
		/// Asks the status tables for the record count stored for one target command and returns it
		/// as a result set limit.
		/// </summary>
		private DbConnection2 GetStatusResult(SqlCommand b)
		{
			StatusTableManager manager = this.GetStatusTables();
			return new ResultSetBuilder(base.Provider, null).ApplyLimit(manager.RecordStatus(b, this.statusContext.GetSourceName(), this.statusContext.GetDestinationValue())).GetResultSet();
		}

		/// <summary>
		/// Runs a metadata query with logging of its text and duration; cacheable queries are
		/// switched to cache mode 1 first. Errors are logged and rethrown.
		/// </summary>
		private DbConnection2 ExecuteCacheQuery(StatementBase b)
		{
			try
			{
				if (this.log != null)
				{
					this.log.LogDetail(1, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[META|Cache ] ", LogFormat.Format("Executing cache query: [{0}]", new object[]
					{
						b.GetStatement().GetText()
					}), "META", "Cache ");
				}
				long num = Clock.GetMilliseconds();
				if (b is CacheableQueryBase)
				{
					((CacheableQueryBase)b).SetCacheMode(1);
				}
				DbConnection2 result = b.Execute(new DataValueCollection());
				if (this.log != null)
				{
					this.log.LogDetail(1, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[SQL |Transc] ", LogFormat.Format("Success: ({0} ms)", new object[]
					{
						Clock.GetMilliseconds() - num
					}), "SQL ", "Transc");
				}
				return result;
			}
			catch (Exception ex)
			{
				if (this.log != null)
				{
					this.log.LogDetail(1, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[SQL |Transc] ", LogFormat.Format("Error: {0}", new object[]
					{
						StringUtil.GetMessage(ex)
					}), "SQL ", "Transc");
				}
				throw;
			}
		}

		/// <summary>
		/// Executes one slice and copies the result row's last record time, affected rows and error
		/// text into c. The result is closed even on failure, and the affected count is returned
		/// for the caller to add up.
		/// </summary>
		private int ExecuteReplicationCommand(CacheCommand b, ReplicationJob.ReplicationCommand c)
		{
			DbConnection2 result = null;
			try
			{
				result = this.ExecuteCommand(b, c.BuildParameters());
				ReplicationJob.ExecutionResult parsed = new ReplicationJob.ExecutionResult(result);
				parsed.Parse();
				c.LastModified = parsed.LastRecordTime;
				c.Affected = parsed.AffectedRows;
				c.ErrorMessage = parsed.ErrorMessage;
			}
			catch (Exception ex)
			{
				if (this.log != null)
				{
					this.log.LogDetail(1, "[" + base.Provider.GetQueryId() + "|Q-Id]\t[META|Cache ] ", StringUtil.GetMessage(ex), "META", "Cache ");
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
			return c.Affected;
		}

		/// <summary>
		/// The wait timeout comes from the provider's ReplicateWaitTime property and defaults to
		/// 1200000 when it cannot be read as a number.
		/// </summary>
		private ReplicationGate AcquireGate(QueryField b)
		{
			string id = b.GetQualifiedName();
			ReplicationGate gate = ReplicationGate.Create(id, 0);
			int timeout = StringUtil.ToInt(base.Provider.GetProperty("ReplicateWaitTime"), 1200000);
			gate.Wait(timeout);
			return gate;
		}

		private void ReleaseGate(ReplicationGate b)
		{
			if (b != null)
			{
				b.Release();
			}
		}

		/// <summary>
		/// A command created before GetConnection has run gets no transaction here; PrepareCommand
		/// assigns the session again anyway.
		/// </summary>
		private CacheCommand CreateCacheCommand()
		{
			CacheCommand command = new CacheCommand(false);
			if (this.session != null)
			{
				command.SetTransaction(this.session);
			}
			return command;
		}

		/// <summary>
		/// Cached after the first call even if empty. Rows are read only when the connection
		/// reports SQL info, rows with a null value are dropped, and read errors are ignored, which
		/// can leave a partial table.
		/// </summary>
		private SynchronizedTable<string, string> LoadSqlInfo(ConnectionOptions2 b)
		{
			if (this.sqlInfo == null)
			{
				this.sqlInfo = new SynchronizedTable<string, string>();
				if (b.GetCapabilities().HasSqlInfo)
				{
					SqlText sql = SqlText.Parse("SELECT [NAME], [VALUE] FROM [SYS_SQLINFO]");
					ConnectionHandle handle = null;
					DbConnection2 reader = null;
					try
					{
						handle = b.Prepare(new SessionContext(sql, 1));
						reader = b.ExecuteReader(handle, null, 0);
						while (reader.Read())
						{
							string key = (string)reader.GetValue(0, 16);
							string value = (string)reader.GetValue(1, 16);
							if (value != null)
							{
								this.sqlInfo.Swap(key, value);
							}
						}
					}
					catch (Exception)
					{
					}
					finally
					{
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
		/// Parses PREFERRED_CACHE_OPTIONS into default options. A SQL_CAP list without DELETE turns
		/// on skipping deleted rows; for example "SELECT,INSERT" sets SkipDelete, while
		/// "SELECT,DELETE" changes nothing.
		/// </summary>
		private static ConnectionOptions BuildPreferredOptions(SynchronizedTable<string, string> b)
		{
			ConnectionOptions options;
			if (b.ContainsKey("PREFERRED_CACHE_OPTIONS"))
			{
				SynchronizedTable<string, string> values = new SynchronizedTable<string, string>();
				string text = b.GetItem("PREFERRED_CACHE_OPTIONS");
				if (!StringUtil.IsNullOrEmpty(text))
				{
					ConnectionOptions.ParseInto(text, values);
				}
				options = ConnectionOptions.Parse("", values, null);
			}
			else
			{
				options = new ConnectionOptions();
			}
			if (b.ContainsKey("SQL_CAP"))
			{
				string capabilities = b.GetItem("SQL_CAP");
				if (!StringUtil.IsNullOrEmpty(capabilities))
				{
					string[] array = StringUtil.Split(capabilities, ',');
					if (StringUtil.IndexOf(array, "DELETE") == -1)
					{
						options.SkipDeleted = true;
						options.DeleteMode = "SkipDelete";
					}
				}
			}
			return options;
		}

		/// <summary>
		/// A null schema or table part in c acts as a wildcard, while the last name part must
		/// always match, ignoring case; for example (null, null, "Orders") matches dbo.Orders. The
		/// first match in list order wins.
		/// </summary>
		private static ReplicationJob.ReplicationTarget FindTarget(TypedList<ReplicationJob.ReplicationTarget> b, QueryField c)
		{
			using (Cursor2<ReplicationJob.ReplicationTarget> enumerator = b.CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ReplicationJob.ReplicationTarget current = enumerator.Current;
					QueryField table = current.Table;
					if ((c.GetSchemaName() == null || StringUtil.EqualsIgnoreCase(c.GetSchemaName(), table.GetSchemaName())) && (c.GetTableName() == null || StringUtil.EqualsIgnoreCase(c.GetTableName(), table.GetTableName())) && StringUtil.EqualsIgnoreCase(c.GetColumnName(), table.GetColumnName()))
					{
						return current;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Option names are lowercased and values evaluated to text; no options gives null rather
		/// than an empty table.
		/// </summary>
		private static SynchronizedTable<string, string> ReadOptions(ColumnList<IContextItem> b)
		{
			if (b != null && b.GetCount() > 0)
			{
				SynchronizedTable<string, string> table = new SynchronizedTable<string, string>();
				using (ItemSequence<IContextItem> enumerator = b.Enumerate())
				{
					while (enumerator.MoveNext())
					{
						IContextItem current = enumerator.Current;
						table.Swap(current.GetName().ToLower(), current.GetValue().Evaluate().ToText(""));
					}
				}
				return table;
			}
			return null;
		}

		/// <summary>
		/// Base for one replication source. It owns the per-target counters, the lazily resolved
		/// key column and the slice loop in Replicate; subclasses supply the source query,
		/// destination, key table and column metadata.
		/// </summary>
		internal abstract class ReplicationTarget
		{
			/// <summary>
			/// The source name as the statement gave it; FindTarget matches exclusions and filters
			/// against it.
			/// </summary>
			public QueryField Table;

			/// <summary>
			/// Identifies this target when loading and writing status rows, and supplies the
			/// parameter bindings.
			/// </summary>
			public SqlCommand Command;

			protected QueryField Destination;

			/// <summary>
			/// The cache table the generated commands write to; its qualified name also names the
			/// replication gate.
			/// </summary>
			protected QueryField KeyTable;

			protected ColumnList<ColumnBase> Columns;

			protected ReplicationJob Owner;

			protected ILogSink Log;

			protected ConnectionOptions Options;

			protected int RowsDeleted;

			protected int RowsInserted;

			/// <summary>
			/// Null means not yet resolved, and NoKeyColumn means resolved to no key.
			/// </summary>
			protected ColumnBase KeyColumn;

			public abstract void RemoveColumn(string p0);

			public abstract QueryField GetDestinationTable();

			public abstract IQueryNode GetSourceQuery();

			public abstract QueryField GetKeyTable();

			public abstract ColumnBase GetKeyColumn();

			protected abstract ColumnCollection2 GetColumnMetadata(QueryField p0);

			/// <summary>
			/// Options is the owner's instance, so changes the owner makes after construction are
			/// seen by every target.
			/// </summary>
			protected ReplicationTarget(ReplicationJob b, QueryField c)
			{
				this.Owner = b;
				this.Table = c;
				this.Log = this.Owner.Provider.GetLogger();
				this.Options = this.Owner.Options;
				this.Command = b.GetStatement().GetCommand();
			}

			public int GetDeletedCount()
			{
				return this.RowsDeleted;
			}

			public int GetInsertedCount()
			{
				return this.RowsInserted;
			}

			/// <summary>
			/// Clearing KeyColumn makes the next GetKeyColumn call resolve the key again from fresh
			/// metadata.
			/// </summary>
			public virtual void Reset()
			{
				this.RowsDeleted = 0;
				this.RowsInserted = 0;
				this.KeyColumn = null;
			}

			/// <summary>
			/// b is the job key and c the statement parameters. Loads the previous status unless
			/// the table is dropped or truncated, checks the cache tolerance, then runs one
			/// delete-sync and one upsert per ChangeWindow slice until the window cannot advance.
			/// Returns the summed affected rows of the upserts.
			/// </summary>
			public int Replicate(string b, DataValueCollection c)
			{
				// Start time of the current slice, written to the status row; it is refreshed for
				// every later slice.
				DateTimeValue source = DateTimeValue.Now();
				this.RowsDeleted = 0;
				this.RowsInserted = 0;
				DateTimeValue lastRun = null;
				DateTimeValue lastModified = null;
				bool hasStatus = false;
				// Drop and truncate rebuild the whole table, so earlier status would only narrow
				// the copy wrongly and is not loaded.
				if (this.Owner.statusContext != null && !this.Options.DropTable && !this.Options.TruncateTable)
				{
					this.Owner.statusContext.Load(this.Command);
					// A status row exists only when Advance returns true, and only then is delete
					// syncing attempted.
					if (this.Owner.statusContext.Advance())
					{
						hasStatus = true;
						lastRun = this.Owner.statusContext.GetLastRunTime();
						lastModified = this.Owner.statusContext.GetLastModTime();
					}
				}
				if (!this.Owner.IsOutsideTolerance(lastRun))
				{
					if (this.Log != null)
					{
						this.Log.LogDetail(2, "[" + this.Owner.Provider.GetQueryId() + "|Q-Id]\t[META|Cache ] ", "LastModifiedTime, '" + ((lastModified == null) ? "" : lastRun.ToString()) + "' is within Cache Tolerance. Skipping Replicate command.", "META", "Cache ");
					}
					return 0;
				}
				bool isFollowUp = false;
				// The window starts from the last modified time stored in status, or from the
				// fallbacks in ChangeWindow when that is null.
				ReplicationJob.ReplicationTarget.ChangeWindow window = new ReplicationJob.ReplicationTarget.ChangeWindow(this, lastModified);
				CacheCommand command = this.Owner.CreateCacheCommand();
				ReplicationJob.ReplicationCommand current = this.BuildCommand(window, c);
				ReplicationJob.ReplicationCommand deleted = null;
				// A first run has no earlier copy whose deletions need syncing.
				if (hasStatus)
				{
					deleted = this.BuildDeleteCommand(window);
				}
				try
				{
					while (current != null)
					{
						// Within a slice, deletes run before the upsert; with IgnoreDeleteErrors a
						// failing delete is skipped and the upsert still runs.
						if (deleted != null)
						{
							try
							{
								this.PrepareDeleteCommand(command, b, deleted);
								this.Owner.ExecuteReplicationCommand(command, deleted);
							}
							catch (Exception)
							{
								if (!this.Options.IgnoreDeleteErrors)
								{
									throw;
								}
							}
						}
						// The same CacheCommand is initialized again for each delete and upsert.
						this.PrepareCommand(command, b, current);
						// Later slices clear the lowest bit of the flags so they append to what
						// the first slice wrote. Operation 3 becomes 2 unless SkipExisting is set,
						// AlterFlags 59 from the drop case becomes 58, the alter-only value, and
						// the truncate bit 1 in TableFlags is cleared.
						if (isFollowUp)
						{
							if (!command.Options.SkipExisting)
							{
								command.Options.Operation &= -2;
							}
							command.Options.AlterFlags &= -2;
							command.Options.TableFlags &= -2;
							command.Options.MergeRows = true;
						}
						// The upsert's affected rows are added up here, and this sum is what
						// Replicate returns.
						this.RowsDeleted += this.Owner.ExecuteReplicationCommand(command, current);
						if (!StringUtil.IsNullOrEmpty(current.ErrorMessage))
						{
							// An error reported in the result row becomes an exception, so the
							// catch below records it as an "E" status.
							throw new Exception(current.ErrorMessage);
						}
						if (this.Owner.statusContext != null)
						{
							// Status is written after every slice, so progress survives a later
							// slice failing.
							this.Owner.RecordStatus(this.Command, this.RowsDeleted, current.Affected, source, current.End, current.LastModified, current.ErrorMessage, this.KeyColumn);
						}
						// The loop ends when the window is unbounded or has reached the end date.
						if (!window.Advance())
						{
							break;
						}
						current = this.BuildCommand(window, c);
						if (hasStatus)
						{
							deleted = this.BuildDeleteCommand(window);
						}
						source = DateTimeValue.Now();
						isFollowUp = true;
					}
				}
				catch (Exception ex)
				{
					// The failing slice's error is stored in status before the exception
					// propagates; a failure before any command was built writes nothing.
					if (current != null && this.Owner.statusContext != null)
					{
						current.ErrorMessage = StringUtil.GetMessage(ex);
						this.Owner.RecordStatus(this.Command, this.RowsDeleted, current.Affected, source, current.End, current.LastModified, current.ErrorMessage, this.KeyColumn);
					}
					throw;
				}
				finally
				{
					try
					{
						// Close errors are swallowed so that they cannot hide the original
						// outcome.
						command.Close();
					}
					catch (Exception)
					{
					}
				}
				return this.RowsDeleted;
			}

			/// <summary>
			/// Keeps the first two name parts only when the catalog and schema switches are on; the
			/// last part is always kept.
			/// </summary>
			protected QueryField BuildTable(QueryField b)
			{
				string schema = null;
				string table = null;
				if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeCatalog, false))
				{
					schema = b.GetSchemaName();
				}
				if (FeatureSwitches.Current2.GetBool(SettingKey.IncludeSchema, false))
				{
					table = b.GetTableName();
				}
				return new QueryField(schema, table, b.GetColumnName());
			}

			/// <summary>
			/// Only the output alias changes case while the source name stays as it is; for example
			/// OrderId with UpperCase gets the alias ORDERID. Wildcard projections are left alone,
			/// and routines and column references change only when they carry an explicit name.
			/// </summary>
			protected ColumnBase ChangeColumnCase(ColumnBase b)
			{
				bool upper = this.Options.UpperCase;
				bool lower = this.Options.LowerCase;
				// Without either case option the column is returned unchanged.
				if (!upper && !lower)
				{
					return b;
				}
				if (b is ResultColumn && !(b is ColumnProjection))
				{
					ResultColumn column = (ResultColumn)b;
					string text = column.GetName();
					if (column.HasExplicitAlias())
					{
						text = column.GetAlias();
					}
					text = this.ApplyCase(text, upper, lower);
					return new ResultColumn(column.GetTable(), column.GetName(), text, column.GetExpression(), true);
				}
				if (b is RoutineReference)
				{
					RoutineReference routine = (RoutineReference)b;
					if (routine.HasExplicitName())
					{
						string name = this.ApplyCase(b.GetAlias(), upper, lower);
						return new RoutineReference(routine.GetName(), name, routine.GetArguments(), true, routine.GetOptions());
					}
				}
				else if (b is ColumnReference2)
				{
					ColumnReference2 reference = (ColumnReference2)b;
					if (reference.HasName())
					{
						string name2 = this.ApplyCase(b.GetAlias(), upper, lower);
						return new ColumnReference2(name2, (ColumnRef)reference.GetTarget());
					}
				}
				return b;
			}

			/// <summary>
			/// Applies the same upper or lower case choice to all three name parts.
			/// </summary>
			protected QueryField ChangeTableCase(QueryField b)
			{
				bool upper = this.Options.UpperCase;
				bool lower = this.Options.LowerCase;
				if (!upper && !lower)
				{
					return b;
				}
				string schema = this.ApplyCase(b.GetSchemaName(), upper, lower);
				string table = this.ApplyCase(b.GetTableName(), upper, lower);
				string column = this.ApplyCase(b.GetColumnName(), upper, lower);
				return new QueryField(schema, table, column);
			}

			/// <summary>
			/// Slicing needs incremental mode and a key column. Multi-table query blocks always
			/// split. When there is no last-modified time, tables listed in NoSplitTables, compared
			/// in lowercase, copy in one pass; otherwise this returns true.
			/// </summary>
			private bool CanSplit(DateTimeValue b)
			{
				if (this.Options.DisableIncremental)
				{
					return false;
				}
				ColumnBase keyColumn = this.GetKeyColumn();
				if (keyColumn == ReplicationJob.NoKeyColumn)
				{
					return false;
				}
				IQueryNode query = this.GetSourceQuery();
				if (query is QueryBlock && ((QueryBlock)query).GetFieldList().GetCount() > 1)
				{
					return true;
				}
				if (b == null)
				{
					QueryField field = query.GetPrimaryField();
					string name = field.GetColumnName().ToLower();
					string[] array = FeatureSwitches.Current2.GetList(SettingKey.NoSplitTables);
					if (array != null)
					{
						string[] array2 = array;
						for (int i = 0; i < array2.Length; i++)
						{
							string entry = array2[i];
							if (entry.ToLower().Equals(name))
							{
								return false;
							}
						}
					}
				}
				return true;
			}

			private ReplicationJob.ReplicationCommand BuildCommand(ReplicationJob.ReplicationTarget.ChangeWindow b, DataValueCollection c)
			{
				if (this.GetSourceQuery().GetTableSources().GetCount() == 0)
				{
					return null;
				}
				ConnectionBuilder builder = new ConnectionBuilder(null);
				builder.SetPrimaryField(this.GetKeyTable());
				IQueryNode query = (IQueryNode)this.GetSourceQuery().Clone();
				ColumnBase keyColumn = this.GetKeyColumn();
				if (keyColumn != ReplicationJob.NoKeyColumn)
				{
					// A user condition on the key column would clash with the generated range
					// filter, so it is rejected.
					this.CheckCondition(this.GetSourceQuery().GetHavingCondition(), keyColumn.GetName());
					if (b.StartTime != null)
					{
						query.AddCondition(new LeafExpression(keyColumn, b.StartMode, new ColumnRef("@replparam1")));
						if (b.EndTime != null)
						{
							query.AddCondition(new LeafExpression(keyColumn, b.EndMode, new ColumnRef("@replparam2")));
						}
					}
				}
				builder.SetQuery(query);
				FormulaPrinter printer = FormulaPrinter.Create();
				printer.Append(builder);
				return new ReplicationJob.ReplicationCommand(SqlText.Parse(printer.GetText()), b.StartTime, b.EndTime, c);
			}

			/// <summary>
			/// Builds a select over the destination for the current key range, used to sync
			/// deletions. It returns null when the feature is off, there is no start time, deletes
			/// are skipped, the table is dropped or truncated, there is no key, there is no single
			/// destination, or the table reports SupportGetDeleted as false.
			/// </summary>
			private ReplicationJob.ReplicationCommand BuildDeleteCommand(ReplicationJob.ReplicationTarget.ChangeWindow b)
			{
				if (!FeatureSwitches.Current2.GetBool(SettingKey.EnableGetDeleted, false))
				{
					return null;
				}
				if (b.StartTime == null)
				{
					return null;
				}
				if (this.Options.SkipDeleted || StringUtil.EqualsIgnoreCase(this.Options.DeleteMode, "SkipDelete") || this.Options.DropTable || this.Options.TruncateTable)
				{
					if ((this.Options.SkipDeleted || StringUtil.EqualsIgnoreCase(this.Options.DeleteMode, "SkipDelete")) && this.Log != null)
					{
						this.Log.LogDetail(2, "[" + this.Owner.Provider.GetQueryId() + "|Q-Id]\t[META|Cache ] ", "The GetDeleted is skipped because the user specifies SKIP_DELETED or the destination provider doesn't support delete operation at all.", "META", "Cache ");
					}
					return null;
				}
				ColumnBase keyColumn = this.GetKeyColumn();
				if (keyColumn == ReplicationJob.NoKeyColumn)
				{
					return null;
				}
				QueryField table = this.GetDestinationTable();
				if (table == null)
				{
					return null;
				}
				CacheKey info = this.Owner.FindTable(table);
				// A missing SupportGetDeleted value counts as true.
				if (info != null && !StringUtil.ToBoolean(info.LookupValue("SupportGetDeleted"), true))
				{
					return null;
				}
				// The alias is dropped so the select names the destination table by its plain
				// name.
				if (table.HasDifferentAlias())
				{
					table = new QueryField(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
				}
				SelectStatement2 select = new SelectStatement2(null);
				select.SetPrimaryField(table);
				select.SetSource(new LeafExpression(keyColumn, b.StartMode, new ColumnRef("@replparam1")));
				if (b.EndTime != null)
				{
					select.AddSource(new LeafExpression(keyColumn, b.EndMode, new ColumnRef("@replparam2")));
				}
				ConnectionBuilder builder = new ConnectionBuilder(null);
				builder.SetPrimaryField(this.GetKeyTable());
				builder.SetQuery(select);
				return new ReplicationJob.ReplicationCommand(SqlText.Parse(FormulaPrinter.Create().Print(builder)), b.StartTime, b.EndTime, null);
			}

			/// <summary>
			/// Upsert setup: the statement's bindings are copied, drop and truncate turn off row
			/// merging, and a slice with an end time is marked as bounded.
			/// </summary>
			private void PrepareCommand(CacheCommand b, string c, ReplicationJob.ReplicationCommand h)
			{
				if (h != null)
				{
					b.SetProvider(this.Owner.Provider);
					b.Initialize(h.Sql);
					b.SetBindings(this.Command.GetBindings());
					b.SetMode(1);
					b.SetColumnMapper(this.Owner.Provider.GetColumnMapper());
					b.SetTransaction(this.Owner.session);
					AlterOptions options = new AlterOptions();
					this.ApplyOptions(options);
					if (this.Options.DropTable || this.Options.TruncateTable)
					{
						options.MergeRows = false;
					}
					options.JobKey = c;
					options.IsBounded = (h.End != null);
					b.Options = options;
					b.Open();
				}
			}

			/// <summary>
			/// Delete setup: Operation 4 replaces the upsert's 3, the command is always bounded,
			/// and no statement bindings are attached.
			/// </summary>
			private void PrepareDeleteCommand(CacheCommand b, string c, ReplicationJob.ReplicationCommand h)
			{
				if (h != null)
				{
					b.SetProvider(this.Owner.Provider);
					b.Initialize(h.Sql);
					b.SetMode(1);
					b.SetColumnMapper(this.Owner.Provider.GetColumnMapper());
					b.SetTransaction(this.Owner.session);
					AlterOptions options = new AlterOptions();
					this.ApplyOptions(options);
					options.Operation = 4;
					options.JobKey = c;
					options.IsBounded = true;
					b.Options = options;
					b.Open();
				}
			}

			/// <summary>
			/// Walks binary and wrapped conditions recursively and checks both operands of every
			/// leaf comparison against the key column name.
			/// </summary>
			private void CheckCondition(ExpressionBase b, string c)
			{
				if (b != null)
				{
					if (b is BinaryExpression)
					{
						BinaryExpression binary = (BinaryExpression)b;
						this.CheckCondition(binary.GetLeft(), c);
						this.CheckCondition(binary.GetRight(), c);
						return;
					}
					if (b is ConditionWrapper)
					{
						ConditionWrapper wrapper = (ConditionWrapper)b;
						this.CheckCondition(wrapper.GetInner(), c);
						return;
					}
					if (b is LeafExpression)
					{
						LeafExpression leaf = (LeafExpression)b;
						this.CheckOperand(leaf.GetLeft(), c);
						this.CheckOperand(leaf.GetRight(), c);
					}
				}
			}

			/// <summary>
			/// Comparison ignores case, so keyid and KeyId both trigger the error.
			/// </summary>
			private void CheckOperand(ExpressionBase b, string c)
			{
				if (b != null && b is ColumnBase && StringUtil.EqualsIgnoreCase(((ColumnBase)b).GetName(), c))
				{
					throw ErrorFactory.Create("ReplicationException", "The column [{0}] is not allowed in the WHERE clause of a replication", new object[]
					{
						c
					});
				}
			}

			/// <summary>
			/// Maps ConnectionOptions onto AlterOptions. Drop gives AlterFlags 59 whether or not
			/// the schema is altered, alter-only gives 58 and neither gives 0. TableFlags bit 1 is
			/// truncate without drop, 2 is keep identity and 4 is bulk, so truncate with bulk gives
			/// 5. Upper case wins over lower.
			/// </summary>
			private void ApplyOptions(AlterOptions b)
			{
				ConnectionOptions options = this.Options;
				b.Operation = 3;
				if (options.AlterSchema && options.DropTable)
				{
					b.AlterFlags = 59;
				}
				else if (options.AlterSchema && !options.DropTable)
				{
					b.AlterFlags = 58;
				}
				else if (!options.AlterSchema && options.DropTable)
				{
					b.AlterFlags = 59;
				}
				else
				{
					b.AlterFlags = 0;
				}
				b.TableFlags = 0;
				if (options.TruncateTable && !options.DropTable)
				{
					b.TableFlags |= 1;
				}
				if (options.KeepIdentity)
				{
					b.TableFlags |= 2;
				}
				if (options.UseBulk)
				{
					b.TableFlags |= 4;
				}
				if (options.UpperCase)
				{
					b.NameCase = 1;
				}
				else if (options.LowerCase)
				{
					b.NameCase = 2;
				}
				else
				{
					b.NameCase = 0;
				}
				if (options.IgnoreErrorTypes != null)
				{
					for (int i = 0; i < options.IgnoreErrorTypes.Length; i++)
					{
						if (StringUtil.EqualsIgnoreCase(options.IgnoreErrorTypes[i], "DATA_TRUNCATE"))
						{
							b.ErrorFlags |= 1;
						}
					}
				}
				// Auto commit maps to mode 0; every other case maps to 1.
				b.CommitMode = (options.AutoCommit ? 0 : 1);
				b.BatchSize = options.BatchSize;
				b.ReturnRows = false;
				b.CommandTimeout = options.CommandTimeout;
				b.MaxRows = options.MaxRows;
				b.TrackChanges = true;
				b.MergeRows = true;
				b.Schema = options.Schema;
				b.RetryCount = options.RetryCount;
				// No key column is passed on as null rather than the sentinel's name.
				b.KeyColumn = ((this.GetKeyColumn() == ReplicationJob.NoKeyColumn) ? null : this.GetKeyColumn().GetName());
				b.Columns = options.Columns;
				// Cleared here; PrepareCommand and PrepareDeleteCommand set the job key
				// afterwards.
				b.JobKey = null;
				b.UseTransaction = !options.DisableTransactions;
				b.TempTableName = options.TempTableName;
				b.UseStagingTable = options.UseStagingTable;
				b.WriteMode = options.WriteMode;
				b.Catalog = options.Catalog;
				b.RunMode = options.RunMode;
				b.DeleteMode = options.DeleteMode;
				b.SkipExisting = options.SkipExisting;
			}

			/// <summary>
			/// Null or empty input is returned unchanged, and c, upper, wins when both flags are
			/// set.
			/// </summary>
			private string ApplyCase(string b, bool c, bool h)
			{
				string text = b;
				if (StringUtil.IsNullOrEmpty(b))
				{
					return b;
				}
				if (c)
				{
					return text.ToUpper();
				}
				if (h)
				{
					return text.ToLower();
				}
				return text;
			}

			/// <summary>
			/// Tracks the key-column time range of the current slice and slides it forward; both
			/// bounds null means one unbounded pass.
			/// </summary>
			private sealed class ChangeWindow
			{
				private ReplicationJob.ReplicationTarget target;

				public DateTimeValue StartTime;

				public DateTimeValue EndTime;

				public AtomKind StartMode;

				public AtomKind EndMode;

				/// <summary>
				/// Without splitting, both times stay null. Otherwise the start is the stored
				/// last-modified time with &gt;=, or else the option start date or the fallback
				/// with a strict &gt;. A start also gives an end through GetWindowEnd.
				/// </summary>
				public ChangeWindow(ReplicationJob.ReplicationTarget b, DateTimeValue c)
				{
					this.target = b;
					this.StartMode = AtomKind.GreaterOrEqual;
					this.EndMode = AtomKind.LessThan;
					if (b.CanSplit(c))
					{
						this.StartTime = c;
						if (this.StartTime == null)
						{
							this.StartMode = AtomKind.GreaterThan;
							this.StartTime = b.Owner.GetStartDate(b);
						}
						if (this.StartTime == null)
						{
							this.StartTime = b.Owner.GetFallbackStartTime(b);
						}
						if (this.StartTime != null)
						{
							this.EndTime = b.Owner.GetWindowEnd(this.StartTime, b.Options.GetInterval());
						}
					}
				}

				/// <summary>
				/// Slides to the next slice: the old end becomes the inclusive start and a new end
				/// is computed. For example, slices [s, s+i) and then [s+i, s+2i) continue until an
				/// end reaches endDate, and the next call returns false.
				/// </summary>
				public bool Advance()
				{
					if (this.EndTime == null)
					{
						return false;
					}
					if (this.EndTime != null && this.target.Owner.endDate != null && this.EndTime.CompareTo(this.target.Owner.endDate) >= 0)
					{
						return false;
					}
					this.StartTime = this.EndTime;
					if (this.StartTime != null)
					{
						this.StartMode = AtomKind.GreaterOrEqual;
						this.EndTime = this.target.Owner.GetWindowEnd(this.StartTime, this.target.Options.GetInterval());
					}
					return true;
				}
			}
		}

		/// <summary>
		/// A target for one plain table; it builds its own command that carries the statement's
		/// options and bindings.
		/// </summary>
		internal sealed class TableTarget : ReplicationJob.ReplicationTarget
		{
			private ColumnCollection2 metadata;

			private QueryBlock query;

			public TableTarget(ReplicationJob b, QueryField c) : base(b, c)
			{
				this.Command = new SqlCommand(null);
				this.Command.SetPrimaryField(c);
				this.Command.SetOptions(b.GetStatement().GetCommand().GetOptions());
				this.Command.SetBindings(b.GetStatement().GetCommand().GetBindings());
			}

			/// <summary>
			/// Reloads metadata, rebuilds the column list without pseudo columns, and selects them
			/// from the trimmed destination name. The key table is the table's last name part with
			/// the configured case, and base.Reset clears the key so it is resolved again.
			/// </summary>
			public override void Reset()
			{
				this.metadata = this.Owner.LoadColumns(this.Table);
				this.Destination = this.BuildTable(this.Table);
				this.Columns = new ColumnList<ColumnBase>();
				ColumnMetadata[] array = this.metadata.GetAllColumns();
				for (int i = 0; i < array.Length; i++)
				{
					ColumnMetadata column = array[i];
					if (!StringUtil.ToBoolean(column.GetFacetValue("IsPseudoColumn"), false))
					{
						this.Columns.Add(this.ChangeColumnCase(new ResultColumn(this.BuildTable(this.Table), column.GetDisplayName())));
					}
				}
				this.query = new QueryBlock(null);
				this.query.SetPrimaryField(this.Destination);
				this.query.SetTableSources(this.Columns);
				this.KeyTable = this.ChangeTableCase(new QueryField(this.Table.GetColumnName()));
				base.Reset();
			}

			/// <summary>
			/// Removes the first column whose name matches, ignoring case; unknown names are
			/// ignored.
			/// </summary>
			public override void RemoveColumn(string b)
			{
				ColumnBase column = this.FindColumn(b);
				if (column != null)
				{
					this.Columns.Remove(column);
				}
			}

			public override QueryField GetDestinationTable()
			{
				return this.Destination;
			}

			public override IQueryNode GetSourceQuery()
			{
				return this.query;
			}

			public override QueryField GetKeyTable()
			{
				return this.KeyTable;
			}

			/// <summary>
			/// The first key candidate present in this table's metadata becomes the key; with no
			/// match the sentinel is stored so the lookup is not repeated.
			/// </summary>
			public override ColumnBase GetKeyColumn()
			{
				if (this.KeyColumn == null)
				{
					string[] candidates = ColumnBinder.GetKeyCandidates(this.Owner.Provider, this.Table, this.Owner.log);
					ColumnCollection2 columns = this.GetColumnMetadata(null);
					string[] array = candidates;
					for (int i = 0; i < array.Length; i++)
					{
						string name = array[i];
						if (columns.Contains(name))
						{
							this.KeyColumn = new ResultColumn(name);
							break;
						}
					}
					if (this.KeyColumn == null)
					{
						this.KeyColumn = ReplicationJob.NoKeyColumn;
					}
				}
				return this.KeyColumn;
			}

			protected override ColumnCollection2 GetColumnMetadata(QueryField b)
			{
				return this.metadata;
			}

			private ColumnBase FindColumn(string b)
			{
				using (ItemSequence<ColumnBase> enumerator = this.Columns.Enumerate())
				{
					while (enumerator.MoveNext())
					{
						ColumnBase column = enumerator.Current;
						if (StringUtil.EqualsIgnoreCase(b, column.GetName()))
						{
							return column;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// A target whose source is a query; the query's columns are copied as written and metadata
		/// is loaded for every table it reads.
		/// </summary>
		internal sealed class QueryTarget : ReplicationJob.ReplicationTarget
		{
			private IQueryNode sourceQuery;

			private SynchronizedTable<string, ColumnCollection2> columnsByTable;

			/// <summary>
			/// The name becomes a single-part Table, so FindTarget matches it by that name alone.
			/// </summary>
			public QueryTarget(ReplicationJob b, string c, IQueryNode h) : base(b, new QueryField(c))
			{
				this.sourceQuery = h;
			}

			/// <summary>
			/// KeyTable comes from Command, which for prefixed targets is the prefixed destination
			/// set by CreatePrefixedTarget before Reset runs.
			/// </summary>
			public override void Reset()
			{
				this.columnsByTable = this.Owner.LoadColumnsByTable(this.sourceQuery);
				this.Columns = new ColumnList<ColumnBase>();
				using (ItemSequence<ColumnBase> enumerator = this.sourceQuery.GetTableSources().Enumerate())
				{
					while (enumerator.MoveNext())
					{
						ColumnBase current = enumerator.Current;
						this.Columns.Add(this.ChangeColumnCase((ColumnBase)current.Clone()));
					}
				}
				this.KeyTable = this.ChangeTableCase(this.Command.GetPrimaryField());
				base.Reset();
			}

			/// <summary>
			/// Include column filters do not change query targets.
			/// </summary>
			public override void RemoveColumn(string b)
			{
			}

			/// <summary>
			/// A query over several tables has no single destination, which also makes
			/// BuildDeleteCommand skip delete syncing.
			/// </summary>
			public override QueryField GetDestinationTable()
			{
				if (this.sourceQuery is QueryBlock && ((QueryBlock)this.sourceQuery).GetFieldList().GetCount() > 1)
				{
					return null;
				}
				return this.sourceQuery.GetPrimaryField();
			}

			public override IQueryNode GetSourceQuery()
			{
				return this.sourceQuery;
			}

			public override QueryField GetKeyTable()
			{
				return this.KeyTable;
			}

			/// <summary>
			/// Checks each table the query reads, taking the first key candidate present in that
			/// table's metadata; a later table that yields a key replaces an earlier one. A
			/// pseudo-column key is used directly and is qualified by table when several tables are
			/// read. Any other key must appear in the select list or be covered by a wildcard for
			/// that table.
			/// </summary>
			public override ColumnBase GetKeyColumn()
			{
				if (this.KeyColumn == null)
				{
					IQueryNode query = this.GetSourceQuery();
					ColumnList<QueryField> tables;
					if (query is QueryBlock)
					{
						tables = ((QueryBlock)query).GetFieldList();
					}
					else
					{
						tables = new ColumnList<QueryField>();
						tables.Add(query.GetPrimaryField());
					}
					using (ItemSequence<QueryField> enumerator = tables.Enumerate())
					{
						while (enumerator.MoveNext())
						{
							QueryField table = enumerator.Current;
							string[] candidates = ColumnBinder.GetKeyCandidates(this.Owner.Provider, table, this.Log);
							ColumnCollection2 columns = this.GetColumnMetadata(table);
							for (int i = 0; i < candidates.Length; i++)
							{
								string name = candidates[i];
								if (!columns.Contains(name))
								{
									continue;
								}
								bool isPseudo = false;
								try
								{
									isPseudo = StringUtil.ToBoolean(columns.GetExtraInfo(name, "IsPseudoColumn"), false);
								}
								catch (Exception ex)
								{
									if (this.Log != null)
									{
										this.Log.LogText(2, "[" + this.Owner.Provider.GetQueryId() + "|Q-Id]\t[SQL |Transc] ", StringUtil.GetMessage(ex));
									}
								}
								if (isPseudo)
								{
									try
									{
										string columnName = columns.IndexOf(name);
										this.KeyColumn = new ResultColumn((tables.GetCount() > 1) ? table : null, columnName);
									}
									catch (SinkException ex2)
									{
										if (this.Log != null)
										{
											this.Log.LogText(2, "[" + this.Owner.Provider.GetQueryId() + "|Q-Id]\t[SQL |Transc] ", StringUtil.GetMessage(ex2));
										}
									}
								}
								else
								{
									ColumnBase column = query.FindColumn(table.GetAlias(), name);
									if (column != null)
									{
										this.KeyColumn = new ResultColumn(column.GetName());
									}
									else
									{
										if (this.HasWildcardFor(query, table))
										{
											try
											{
												string columnName = columns.IndexOf(name);
												this.KeyColumn = new ResultColumn((tables.GetCount() > 1) ? table : null, columnName);
											}
											catch (SinkException ex3)
											{
												if (this.Log != null)
												{
													this.Log.LogText(2, "[" + this.Owner.Provider.GetQueryId() + "|Q-Id]\t[SQL |Transc] ", StringUtil.GetMessage(ex3));
												}
											}
										}
									}
								}
								// Only the first candidate present in a table is considered,
								// whether or not it produced a key.
								break;
							}
						}
					}
					if (this.KeyColumn == null)
					{
						this.KeyColumn = ReplicationJob.NoKeyColumn;
					}
				}
				return this.KeyColumn;
			}

			/// <summary>
			/// Looks up metadata by the lowercased last name part; tables not loaded in Reset give
			/// null.
			/// </summary>
			protected override ColumnCollection2 GetColumnMetadata(QueryField b)
			{
				string key = b.GetColumnName().ToLower();
				if (this.columnsByTable.ContainsKey(key))
				{
					return this.columnsByTable.GetItem(key);
				}
				return null;
			}

			/// <summary>
			/// An unqualified wildcard covers every table, and a qualified one covers c when the
			/// field it names resolves to c's last name part.
			/// </summary>
			private bool HasWildcardFor(IQueryNode b, QueryField c)
			{
				using (ItemSequence<ColumnBase> enumerator = b.GetTableSources().Enumerate())
				{
					while (enumerator.MoveNext())
					{
						ColumnBase column = enumerator.Current;
						if (column is ColumnProjection)
						{
							QueryField table = column.GetTable();
							if (table == null)
							{
								return true;
							}
							QueryField field = b.FindField(table.GetColumnName());
							if (StringUtil.EqualsIgnoreCase(field.GetColumnName(), c.GetColumnName()))
							{
								return true;
							}
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// One generated command with its key range. Execution fills LastModified, Affected and
		/// ErrorMessage from the result row.
		/// </summary>
		internal sealed class ReplicationCommand
		{
			public readonly SqlText Sql;

			public readonly DateTimeValue Start;

			public readonly DateTimeValue End;

			public DateTimeValue LastModified;

			public int Affected;

			public string ErrorMessage;

			public DataValueCollection Parameters;

			public ReplicationCommand(SqlText b, DateTimeValue c, DateTimeValue m, DataValueCollection p)
			{
				this.Sql = b;
				this.Start = c;
				this.End = m;
				this.LastModified = null;
				this.Affected = 0;
				this.ErrorMessage = null;
				this.Parameters = p;
			}

			/// <summary>
			/// Copies the statement parameters and then appends replparam1 and replparam2 as date
			/// values. The end is added only when a start exists, matching the conditions
			/// BuildCommand adds.
			/// </summary>
			public DataValueCollection BuildParameters()
			{
				DataValueCollection values = new DataValueCollection();
				if (this.Parameters != null)
				{
					using (ItemSequence<DataValue> enumerator = this.Parameters.Enumerate())
					{
						while (enumerator.MoveNext())
						{
							values.Add(enumerator.Current);
						}
					}
				}
				if (this.Start != null)
				{
					values.Add(new DataValue("replparam1", 6, this.Start));
					if (this.End != null)
					{
						values.Add(new DataValue("replparam2", 6, this.End));
					}
				}
				return values;
			}
		}

		/// <summary>
		/// Reads the status columns that a cache command returns in its first row.
		/// </summary>
		internal sealed class ExecutionResult
		{
			public DateTimeValue LastRecordTime;

			public int AffectedRows;

			public string ErrorMessage;

			private DbConnection2 result;

			public ExecutionResult(DbConnection2 b)
			{
				this.result = b;
			}

			/// <summary>
			/// Only the first row is read. Each column is looked up by name, and a missing column
			/// or null value leaves the field at its default.
			/// </summary>
			public void Parse()
			{
				if (this.result.Read())
				{
					ColumnCollection2 columns = new ColumnCollection2(this.result.GetSchema());
					int num = columns.IndexOfColumn("LAST_RECORD_MAX_TIME", null);
					if (num > -1)
					{
						object obj = this.result.GetValue(num, 6);
						if (obj != null)
						{
							this.LastRecordTime = (DateTimeValue)obj;
						}
					}
					num = columns.IndexOfColumn("AFFECTED_ROWS", null);
					if (num > -1)
					{
						object obj2 = this.result.GetValue(num, 11);
						if (obj2 != null)
						{
							this.AffectedRows = (int)obj2;
						}
					}
					num = columns.IndexOfColumn("LAST_ERROR_MESSAGE", null);
					if (num > -1)
					{
						this.ErrorMessage = (string)this.result.GetValue(num, 16);
					}
				}
			}
		}
	}
}

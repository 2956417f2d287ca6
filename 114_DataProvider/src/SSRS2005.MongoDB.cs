/*
 * Synchronises a cache table with the columns of an incoming record cursor, then writes the
 * cursor's rows into it through one of several writer strategies. Run is the entry point: it
 * optionally calls PrepareColumns, which creates, backs up or alters the table, and then
 * optionally calls RunAction, which may truncate the table, chooses a writer and caches the rows.
 * A SyncContext kept on the instance carries the backup, the resolved columns and the
 * Recreated/Truncated flags between these steps. If writing fails, the backup is restored; if it
 * succeeds and options are not strict, the backup table is dropped. Schema statements are rendered
 * with the "Sqlite" dialect or built as bracket-quoted ALTER TABLE text and run through
 * Database.ExecuteQuery.
 */
using System;
using System.Collections.ObjectModel;

namespace DataProvider
{
	internal class SchemaProviderFactory : ISchemaProvider
	{
		/// <summary>
		/// Connection used for every schema read, DDL statement and writer; the same instance is
		/// handed to backups and writer strategies.
		/// </summary>
		protected internal SchemaProviderBase Database;

		protected internal ILogger Log2;

		/// <summary>
		/// Created lazily by the first Run and then shared by all later runs on this instance, so
		/// Columns from an earlier run survive when PrepareColumns is skipped.
		/// </summary>
		protected internal SchemaProviderFactory.SyncContext Context;

		/// <summary>
		/// Writer selector used by RunAction and CreateWriter: 0, 1 and 2 map to temp-table merge,
		/// direct upsert and direct insert when log flag 2 is set.
		/// </summary>
		private int defaultAction;

		/// <summary>
		/// Passed to every writer through SetBatchUpdates in RunAction; true unless SetEnabled
		/// turns it off.
		/// </summary>
		private bool batchUpdates;

		/// <summary>
		/// Uses action 0, the temp-table merge strategy, as the default.
		/// </summary>
		public SchemaProviderFactory(SchemaProviderBase database, ILogger logger) : this(database, logger, 0)
		{
		}

		public SchemaProviderFactory(SchemaProviderBase database, ILogger logger, int action)
		{
			this.Database = database;
			this.Log2 = logger;
			this.defaultAction = action;
			this.Context = null;
			this.batchUpdates = true;
		}

		public void SetEnabled(bool enabled)
		{
			this.batchUpdates = enabled;
		}

		/// <summary>
		/// Returns an empty BatchTotals when LogMask is 1 or lower, since RunAction is then never
		/// called.
		/// </summary>
		public virtual BatchTotals Run(IRecordCursor cursor, TableRef table, BatchOptions options)
		{
			// The context is created once and reused by every later Run on this instance, while
			// Backup, Recreated and Truncated are reset for each call.
			if (this.Context == null)
			{
				this.Context = new SchemaProviderFactory.SyncContext();
			}
			this.Context.Backup = null;
			this.Context.Recreated = false;
			this.Context.Truncated = false;
			BatchTotals totals = new BatchTotals();
			if (options.HasLogFlag(1))
			{
				this.Context.Columns = this.PrepareColumns(this.Context, table, cursor.GetColumns(), options);
			}
			if (options.LogMask > 1)
			{
				totals = this.RunAction(cursor, table, options);
			}
			// Reached only when RunAction did not throw; on failure RunAction has already restored
			// the backup and the exception skips this drop.
			if (!options.Strict && this.Context.Backup != null)
			{
				this.Context.Backup.DropBackupTable(table);
			}
			return totals;
		}

		/// <summary>
		/// Truncates if requested, picks the writer action, and caches the rows. Any failure while
		/// choosing or writing triggers a restore of whichever backup this run created before
		/// rethrowing.
		/// </summary>
		protected internal virtual BatchTotals RunAction(IRecordCursor cursor, TableRef table, BatchOptions options)
		{
			int action = this.defaultAction;
			// Truncation is skipped once PrepareColumns has recreated the table, since a new table
			// is already empty. Recreated is reset at the start of each Run.
			if (options.HasFailFlag(1) && !this.Context.Recreated)
			{
				this.TruncateTable(this.Context, table);
			}
			BatchTotals result;
			try
			{
				if (options.HasLogFlag(2))
				{
					// OptimizeAction can downgrade action 0 or 1 to 2 (insert only) depending on
					// the context flags set by PrepareColumns and TruncateTable, so those must run
					// first.
					action = SchemaProviderFactory.OptimizeAction(this.Log2, table, this.Context, action);
				}
				CacheWriterBase writer = this.CreateWriter(options, action);
				writer.SetBatchUpdates(this.batchUpdates);
				result = writer.CacheRows(cursor, table, this.Context.Columns, options);
			}
			catch (Exception ex)
			{
				if (this.Context.Backup != null)
				{
					this.Context.Backup.RestoreTable(table);
				}
				throw ex;
			}
			return result;
		}

		/// <summary>
		/// Returns the table's columns as read from the database, not the cursor's columns. The
		/// incoming columns are only used to create or alter the table, after which the database is
		/// read again.
		/// </summary>
		protected internal virtual ColumnInfo[] PrepareColumns(SchemaProviderFactory.SyncContext context, TableRef table, ColumnInfo[] columns, BatchOptions options)
		{
			ColumnInfo[] existing;
			try
			{
				existing = this.Database.GetColumns(table.GetDatabase(), table.GetSchema(), table.GetTableName());
			}
			catch (Exception)
			{
				// A failed lookup is treated the same as a missing table, so the table will be
				// created.
				existing = null;
			}
			bool exists = existing != null && existing.Length > 0;
			// With merge flag 1 an existing table is renamed away as a backup and then treated as
			// absent, so a fresh table is created from the cursor's columns and Recreated is set.
			if (exists && options.HasMergeFlag(1))
			{
				context.Backup = new TableRenameBackup(this.Database, this.Log2);
				this.Log(4, "", "Backup the table '{0}'", new string[]
				{
					table.GetFullName()
				});
				context.Backup.BackupTable(table);
				exists = false;
			}
			ColumnInfo[] newColumns = columns;
			bool changed = false;
			if (!exists)
			{
				table = this.CreateTable(table, newColumns);
				changed = true;
				context.Recreated = true;
			}
			else if (this.ApplyColumnChanges(table, newColumns, existing, options))
			{
				changed = true;
			}
			if (changed)
			{
				// Re-read after any DDL so the returned columns reflect the table as it now
				// stands; when nothing changed the first read is returned as is.
				existing = this.Database.GetColumns(table.GetDatabase(), table.GetSchema(), table.GetTableName());
			}
			return existing;
		}

		/// <summary>
		/// Takes a copy backup before deleting rows, unless this run already holds a backup, so a
		/// failed write can restore the old contents.
		/// </summary>
		protected internal virtual void TruncateTable(SchemaProviderFactory.SyncContext context, TableRef table)
		{
			if (context.Backup == null)
			{
				context.Backup = new TableCopyBackup(this.Database, this.Log2);
				this.Log(4, "", "Backup the table '{0}'", new string[]
				{
					table.GetFullName()
				});
				context.Backup.BackupTable(table);
			}
			this.Log(4, "", "Truncate the table '{0}'.", new string[]
			{
				table.GetFullName()
			});
			try
			{
				SqlTableHelper.DeleteAllRows(this.Database, table);
				// Recorded so OptimizeAction knows the table is empty and can switch to insert
				// only.
				context.Truncated = true;
			}
			catch (Exception ex)
			{
				this.Log(4, "", "Unable to truncate the table '{0}'.", new string[]
				{
					table.GetFullName()
				});
				throw ex;
			}
		}

		/// <summary>
		/// Builds a CREATE statement with one ColumnSpec per column and executes it; throws when
		/// the table is null or the column list is null or empty.
		/// </summary>
		protected internal virtual TableRef CreateTable(TableRef table, ColumnInfo[] columns)
		{
			if (table == null || columns == null || columns.Length < 1)
			{
				throw new Exception("Lack of table name or the column information for creating table.");
			}
			Collection<ColumnSpec> specs = new Collection<ColumnSpec>();
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnInfo column = columns[i];
				ColumnSpec spec = new ColumnSpec();
				// The column name comes from C(), falling back to X() only when C() is null;
				// AddColumn uses the same rule.
				spec.bai = ((column.C() == null) ? column.X() : column.C());
				spec.S = RelationChecker.s(column.p());
				spec.baj = column.f().ToString();
				spec.i = column.v().ToString();
				spec.bak = column.bb();
				spec.k = column.bT();
				spec.F = false;
				spec.Q = (column.be() ? "AutoIncrement" : "");
				specs.Add(spec);
			}
			CreateStatement statement = new CreateStatement(null);
			statement.RJ(table);
			statement.C(specs);
			SqlDialect2 dialect = SqlDialect2.ForName("Sqlite");
			CommandRequest request = new CommandRequest(CommandText.r(dialect.BuildTableReference(statement)), 1);
			SchemaProviderFactory.LogQuery(this.Log2, 4, request.j(), null);
			IRecordCursor cursor = null;
			try
			{
				// The returned cursor is closed in finally and errors from Close are swallowed, so
				// only the execute call itself can fail this method. AddColumn, ChangeColumnType,
				// RenameColumn and DropColumn follow the same pattern.
				cursor = this.Database.ExecuteQuery(request, new QueryParameters(), 0);
			}
			finally
			{
				if (cursor != null)
				{
					try
					{
						cursor.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return table;
		}

		/// <summary>
		/// Applies the differences found by CompareColumns as DDL, each kind gated by a merge flag:
		/// 2 allows adding, 8 renaming, 16 resizing and 4 dropping. Returns true if any statement
		/// succeeded. Any failing statement is logged and rethrown, leaving earlier changes in
		/// place.
		/// </summary>
		protected internal virtual bool ApplyColumnChanges(TableRef table, ColumnInfo[] columns, ColumnInfo[] cached, BatchOptions options)
		{
			if (columns == null || cached == null)
			{
				return false;
			}
			SchemaProviderFactory.ColumnChanges changes = this.CompareColumns(columns, cached, options.IgnoreErrors);
			bool result = false;
			ColumnInfo[] array = changes.AddedColumns;
			for (int i = 0; i < array.Length; i++)
			{
				ColumnInfo column = array[i];
				// An added column without merge flag 2 aborts the whole run with a schema-modified
				// error rather than being skipped.
				if (!options.HasMergeFlag(2))
				{
					throw CacheErrors.W("", "Unable to cache data. The table schema has been modified.", new object[0]);
				}
				try
				{
					this.AddColumn(table, column);
					if (this.Log2 != null)
					{
						this.Log2.n(SchemaProviderBase.InfoTraceLevel, "", "The column [{0}] has been added to the schema.", new string[]
						{
							column.C()
						});
					}
					result = true;
				}
				catch (Exception exception)
				{
					if (this.Log2 != null)
					{
						this.Log2.n(SchemaProviderBase.ErrorTraceLevel, "", "Unable to add the column [{0}] to the schema. {1}", new string[]
						{
							column.C(),
							NameUtil.Ag(exception)
						});
					}
					throw exception;
				}
			}
			ColumnDiff[] diffs = changes.ChangedColumns;
			for (int i = 0; i < diffs.Length; i++)
			{
				ColumnDiff diff = diffs[i];
				// Branches use diff.s with the values 4, 2 and 1 that MatchColumn ORs together. If
				// 4 is set but merge flag 8 is not, the continue also skips the type and size
				// checks for that column.
				if (diff.s(4))
				{
					if (!options.HasMergeFlag(8))
					{
						continue;
					}
					if (this.Log2 != null)
					{
						this.Log2.n(SchemaProviderBase.WarningTraceLevel, "", "Column name '{0}' does not match the name '{1}' found in the cache.", new string[]
						{
							diff.B.C(),
							diff.c.X()
						});
					}
					try
					{
						this.RenameColumn(table, diff.c, diff.B);
						if (this.Log2 != null)
						{
							this.Log2.n(SchemaProviderBase.InfoTraceLevel, "", "The column [{0}] has been modify from the schema.", new string[]
							{
								diff.B.C()
							});
						}
						result = true;
					}
					catch (Exception exception2)
					{
						if (this.Log2 != null)
						{
							this.Log2.n(SchemaProviderBase.ErrorTraceLevel, "", "Unable to modify the column [{0}] from the schema. {1}", new string[]
							{
								diff.B.C(),
								NameUtil.Ag(exception2)
							});
						}
						throw exception2;
					}
				}
				// The 2 case only logs a warning and runs no statement. Because this is an
				// if/else, a diff carrying both 2 and 1 never reaches the size change below.
				if (diff.s(2))
				{
					if (!options.HasMergeFlag(32))
					{
						continue;
					}
					if (this.Log2 != null)
					{
						this.Log2.n(SchemaProviderBase.WarningTraceLevel, "", "Column {0} datatype '{1}' does not match the datatype found in the cache ({2}).", new string[]
						{
							diff.B.C(),
							diff.B.N(),
							diff.c.N()
						});
					}
				}
				else if (diff.s(1))
				{
					if (!options.HasMergeFlag(16))
					{
						continue;
					}
					if (this.Log2 != null)
					{
						this.Log2.n(SchemaProviderBase.WarningTraceLevel, "", "Column {0} size ({1}) does not match the column size found in the cache ({2}).", new string[]
						{
							diff.B.C(),
							diff.B.f().ToString(),
							diff.c.f().ToString()
						});
					}
					try
					{
						// Example: a diff built from flags 5 (4|1) with merge flags 8 and 16 set
						// is first renamed above and then altered here to the new column's N(),
						// f() and v().
						this.ChangeColumnType(table, diff.c, diff.B);
						if (this.Log2 != null)
						{
							this.Log2.n(SchemaProviderBase.InfoTraceLevel, "", "The column [{0}] has been modify from the schema.", new string[]
							{
								diff.B.C()
							});
						}
						result = true;
					}
					catch (Exception exception3)
					{
						if (this.Log2 != null)
						{
							this.Log2.n(SchemaProviderBase.ErrorTraceLevel, "", "Unable to modify the column [{0}] from the schema. {1}", new string[]
							{
								diff.B.C(),
								NameUtil.Ag(exception3)
							});
						}
						throw exception3;
					}
				}
			}
			array = changes.DroppedColumns;
			for (int i = 0; i < array.Length; i++)
			{
				ColumnInfo column = array[i];
				// Without merge flag 4, columns left over from the cached table are kept
				// untouched.
				if (options.HasMergeFlag(4))
				{
					try
					{
						this.DropColumn(table, column);
						result = true;
						if (this.Log2 != null)
						{
							this.Log2.n(SchemaProviderBase.InfoTraceLevel, "", "The column [{0}] has been drop from the schema.", new string[]
							{
								column.C()
							});
						}
					}
					catch (Exception exception4)
					{
						if (this.Log2 != null)
						{
							this.Log2.n(SchemaProviderBase.ErrorTraceLevel, "", "Unable to drop the column [{0}] from the schema. {1}", new string[]
							{
								column.C(),
								NameUtil.Ag(exception4)
							});
						}
						throw exception4;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a one-column ADD statement from the same ColumnSpec mapping as CreateTable, wraps
		/// it in a RenameOperation for the table, and executes it.
		/// </summary>
		protected internal virtual void AddColumn(TableRef table, ColumnInfo column)
		{
			if (table == null || column == null)
			{
				throw new Exception("Lack of table name or the column information for adding column.");
			}
			ColumnSpec spec = new ColumnSpec();
			spec.bai = ((column.C() == null) ? column.X() : column.C());
			spec.S = RelationChecker.s(column.p());
			spec.baj = column.f().ToString();
			spec.i = column.v().ToString();
			spec.bak = column.bb();
			spec.k = column.bT();
			spec.F = false;
			spec.Q = (column.be() ? "AutoIncrement" : "");
			Collection<ColumnSpec> specs = new Collection<ColumnSpec>();
			specs.Add(spec);
			AddColumnAction addAction = new AddColumnAction(specs, false, false);
			RenameOperation operation = new RenameOperation(false, addAction);
			operation.RJ(table);
			SqlDialect2 dialect = SqlDialect2.ForName("Sqlite");
			CommandRequest request = new CommandRequest(CommandText.r(dialect.BuildTableReference(operation)), 1);
			SchemaProviderFactory.LogQuery(this.Log2, 4, request.j(), null);
			IRecordCursor cursor = null;
			try
			{
				cursor = this.Database.ExecuteQuery(request, new QueryParameters(), 0);
			}
			finally
			{
				if (cursor != null)
				{
					try
					{
						cursor.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Emits ALTER TABLE … ALTER COLUMN with the cached column's X() as the target name and the
		/// new column's N()(f(), v()) as the type. Names are bracket-quoted and escaped by
		/// EscapeIdentifier.
		/// </summary>
		protected internal virtual void ChangeColumnType(TableRef table, ColumnInfo cachedColumn, ColumnInfo column)
		{
			if (table == null || cachedColumn == null || column == null)
			{
				throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
			}
			TextBuilder builder = new TextBuilder();
			builder.tx("ALTER TABLE ").tx(table.BuildQualifiedName('[', ']'));
			builder.tx(" ALTER COLUMN [").tx(SchemaProviderFactory.EscapeIdentifier(cachedColumn.X())).tx("] ");
			builder.tx(column.N()).tx("(").tx(column.f().ToString()).tx(", ").tx(column.v().ToString()).tx(")");
			CommandRequest request = new CommandRequest(CommandText.r(builder.ToString()), 1);
			SchemaProviderFactory.LogQuery(this.Log2, 4, request.j(), null);
			IRecordCursor cursor = null;
			try
			{
				cursor = this.Database.ExecuteQuery(request, new QueryParameters(), 0);
			}
			finally
			{
				if (cursor != null)
				{
					try
					{
						cursor.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Renames the cached column's X() to the new column's C(); unlike the other DDL methods
		/// this one does not log the query.
		/// </summary>
		protected internal virtual void RenameColumn(TableRef table, ColumnInfo cachedColumn, ColumnInfo column)
		{
			if (table == null || cachedColumn == null || column == null)
			{
				throw new Exception("Lack of the table name or the column information for changing column name.");
			}
			TextBuilder builder = new TextBuilder();
			builder.tx("ALTER TABLE ").tx(table.BuildQualifiedName('[', ']'));
			builder.tx(" RENAME COLUMN [").tx(SchemaProviderFactory.EscapeIdentifier(cachedColumn.X())).tx("] TO [").tx(SchemaProviderFactory.EscapeIdentifier(column.C())).tx("]");
			CommandRequest request = new CommandRequest(CommandText.r(builder.ToString()), 1);
			IRecordCursor cursor = null;
			try
			{
				cursor = this.Database.ExecuteQuery(request, new QueryParameters(), 0);
			}
			finally
			{
				if (cursor != null)
				{
					try
					{
						cursor.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Only the name field of the spec is set, since a drop needs nothing else; NameUtil.qp on
		/// the name decides whether the call is rejected.
		/// </summary>
		protected internal virtual void DropColumn(TableRef table, ColumnInfo column)
		{
			string columnName = column.X();
			if (table == null || NameUtil.qp(columnName))
			{
				throw new Exception("Lack of the table name or the column name for dropping column.");
			}
			ColumnSpec spec = new ColumnSpec();
			Collection<ColumnSpec> specs = new Collection<ColumnSpec>();
			specs.Add(spec);
			spec.bai = columnName;
			DropColumnAction dropAction = new DropColumnAction(specs, false);
			RenameOperation operation = new RenameOperation(false, dropAction);
			operation.RJ(table);
			SqlDialect2 dialect = SqlDialect2.ForName("Sqlite");
			CommandRequest request = new CommandRequest(CommandText.r(dialect.BuildTableReference(operation)), 1);
			SchemaProviderFactory.LogQuery(this.Log2, 4, request.j(), null);
			IRecordCursor cursor = null;
			try
			{
				cursor = this.Database.ExecuteQuery(request, new QueryParameters(), 0);
			}
			finally
			{
				if (cursor != null)
				{
					try
					{
						cursor.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Contributes 2 to the diff flags when p() differs; CompareSize contributes 1. Both are
		/// virtual so subclasses can change what counts as a difference.
		/// </summary>
		protected internal virtual int CompareDataType(ColumnInfo column, ColumnInfo cachedColumn)
		{
			if (column.p() != cachedColumn.p())
			{
				return 2;
			}
			return 0;
		}

		protected internal virtual int CompareSize(ColumnInfo column, ColumnInfo cachedColumn)
		{
			// Only for p() equal to 16, and only when the new f() is larger; a shrink yields 0, so
			// sizes are never reduced.
			if (column.p() == 16 && column.f() > cachedColumn.f())
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Example: C()="Total", X()="Amount", cached X()="Amount", same p() of 16, f() 50 versus
		/// 40 gives flags 4|0|1 = 5.
		/// </summary>
		protected internal virtual ColumnDiff MatchColumn(ColumnInfo column, ColumnInfo cachedColumn, bool ignoreCase)
		{
			int flags = 0;
			string name = column.X();
			string alias = column.C();
			string cachedName = cachedColumn.X();
			if (!NameUtil.qp(alias) && !SqlTableHelper.NamesEqual(alias, cachedName, ignoreCase)
				&& SqlTableHelper.NamesEqual(name, cachedName, ignoreCase))
			{
				flags |= 4;
			}
			flags |= this.CompareDataType(column, cachedColumn);
			flags |= this.CompareSize(column, cachedColumn);
			return new ColumnDiff(column, cachedColumn, flags);
		}

		protected internal void Log(int level, string category, string message, string[] args)
		{
			if (this.Log2 != null)
			{
				this.Log2.n(level, category, message, args);
			}
		}

		/// <summary>
		/// Builds a comma-joined list of name='value' pairs for logging. An entry whose N() is null
		/// is named p plus its 1-based position, and a null u() is written as the text NULL inside
		/// quotes; for one unnamed parameter with value 5 the result is p1='5'.
		/// </summary>
		protected internal static string BuildParameterList(QueryParameters parameters)
		{
			TextBuilder builder = new TextBuilder();
			if (parameters != null)
			{
				int index = 1;
				Enumerator2<QueryParameter> enumerator = parameters.Enumerate();
				try
				{
					while (enumerator.MoveNext())
					{
						QueryParameter parameter = enumerator.Current;
						if (builder.f() > 0)
						{
							builder.tx(",");
						}
						string name = (parameter.N() == null) ? ("p" + index) : parameter.N();
						string value = parameter.u();
						if (value == null)
						{
							value = "NULL";
						}
						builder.tx(name).tx("=").tx("'").tx(value).tx("'");
						index++;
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
		/// Logs the statement text and, when BuildParameterList yields text that NameUtil.qp does
		/// not reject, an Args suffix; does nothing without a logger or statement.
		/// </summary>
		protected internal static void LogQuery(ILogger logger, int level, CommandText statement, QueryParameters parameters)
		{
			if (logger != null && statement != null)
			{
				TextBuilder builder = new TextBuilder();
				builder.tx(MessageFormatter.j("Executing cache query: [{0}]", new object[]
				{
					statement.q()
				}));
				string args = SchemaProviderFactory.BuildParameterList(parameters);
				if (!NameUtil.qp(args))
				{
					builder.tx(" ").tx(MessageFormatter.j("Args: [{0}].", new object[]
					{
						args
					}));
				}
				logger.Fd(level, "", builder.ToString());
			}
		}

		private static string EscapeIdentifier(string name)
		{
			// Doubles each closing bracket so the name stays inside its [ ] quoting: a]b becomes
			// a]]b.
			return (name == null) ? null : name.Replace("]", "]]");
		}

		/// <summary>
		/// Actions 0 and 1 become 2 (insert only) when the table was recreated or truncated in this
		/// run, or when no column in Context.Columns has bT() true. Null Columns keeps the action
		/// unchanged, and any other action passes through.
		/// </summary>
		private static int OptimizeAction(ILogger logger, TableRef table, SchemaProviderFactory.SyncContext context, int action)
		{
			if (action == 0 || action == 1)
			{
				if (context.Recreated || context.Truncated)
				{
					return 2;
				}
				bool hasKey = false;
				ColumnInfo[] columns = context.Columns;
				if (columns == null)
				{
					return action;
				}
				for (int i = 0; i < columns.Length; i++)
				{
					ColumnInfo column = columns[i];
					if (column.bT())
					{
						hasKey = true;
						break;
					}
				}
				if (!hasKey)
				{
					if (logger != null)
					{
						logger.Fd(SchemaProviderBase.InfoTraceLevel, "Info", "Optimize the action to Insert Only since there's no primary key found in the table '" + table.BuildQualifiedName('[', ']') + "'");
					}
					return 2;
				}
			}
			return action;
		}

		/// <summary>
		/// Matches each incoming column to a cached one, first by C() and then by X(). Unmatched
		/// incoming columns become AddedColumns, and matches whose diff has a positive O become
		/// ChangedColumns. Each matched cached column is passed to remaining.X, and DroppedColumns
		/// comes from remaining.an().
		/// </summary>
		private SchemaProviderFactory.ColumnChanges CompareColumns(ColumnInfo[] columns, ColumnInfo[] cached, bool ignoreCase)
		{
			ItemList<ColumnInfo> added = new ItemList<ColumnInfo>();
			ItemList<ColumnDiff> changed = new ItemList<ColumnDiff>();
			ScriptText remaining = new ScriptText(cached);
			ColumnInfo[] array = columns;
			for (int i = 0; i < array.Length; i++)
			{
				ColumnInfo column = array[i];
				int index = SqlTableHelper.FindColumnIndex(cached, column.C(), ignoreCase);
				if (index == -1)
				{
					index = SqlTableHelper.FindColumnIndex(cached, column.X(), ignoreCase);
				}
				if (index > -1)
				{
					ColumnInfo cachedColumn = cached[index];
					ColumnDiff diff = this.MatchColumn(column, cachedColumn, ignoreCase);
					remaining.X(cachedColumn);
					if (diff.O > 0)
					{
						changed.Add(diff);
					}
				}
				else
				{
					added.Add(column);
				}
			}
			return new SchemaProviderFactory.ColumnChanges
			{
				AddedColumns = added.o(),
				ChangedColumns = changed.o(),
				DroppedColumns = remaining.an()
			};
		}

		/// <summary>
		/// With log flag 2 the action picks the strategy, and an action outside 0 to 2 falls
		/// through to the temp-table merge. Without it, log flag 4 selects the conditional merge,
		/// and everything else uses the temp-table merge.
		/// </summary>
		private CacheWriterBase CreateWriter(BatchOptions options, int action)
		{
			if (options.HasLogFlag(2))
			{
				switch (action)
				{
				case 0:
					return new TempTableMergeStrategy(this.Database, this.Log2);
				case 1:
					return new DirectUpsertStrategy(this.Database, this.Log2);
				case 2:
					return new DirectInsertStrategy(this.Database, this.Log2);
				}
			}
			else if (options.HasLogFlag(4))
			{
				return new ConditionalMergeStrategy(this.Database, this.Log2);
			}
			return new TempTableMergeStrategy(this.Database, this.Log2);
		}

		/// <summary>
		/// Result of CompareColumns, consumed in order by ApplyColumnChanges: added, then changed,
		/// then dropped.
		/// </summary>
		internal sealed class ColumnChanges
		{
			public ColumnInfo[] AddedColumns;
			public ColumnInfo[] DroppedColumns;
			public ColumnDiff[] ChangedColumns;
		}

		/// <summary>
		/// Per-instance state shared by Run, PrepareColumns, TruncateTable, RunAction and
		/// OptimizeAction; Run resets all fields except Columns at the start of each call.
		/// </summary>
		internal sealed class SyncContext
		{
			/// <summary>
			/// Either a rename backup from PrepareColumns or a copy backup from TruncateTable; used
			/// to restore on failure or drop on success.
			/// </summary>
			public BackupCleanerBase Backup;
			public ColumnInfo[] Columns;
			public bool Recreated;
			public bool Truncated;
			public SyncContext()
			{
				this.Backup = null;
				this.Columns = null;
				this.Recreated = false;
				this.Truncated = false;
			}
		}
	}
}

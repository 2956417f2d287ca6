/*
 * Brings a table held by the schema provider into line with the columns of an incoming result set,
 * then writes that result set's rows into it. PlanExecution is the entry point: it keeps a
 * SyncContext across steps, optionally reconciles the schema through ApplySchemaChanges, which may
 * drop, back up, create or alter the table, optionally moves rows through TransferRows, and
 * finally drops any backup and discards the context. Reconciliation builds a SyncPlan of unmatched
 * incoming columns, changed pairs and leftover stored columns. It then either runs one DDL
 * statement per difference or, in mode 4, only merges the definitions in memory. Row transfer
 * picks a BatchWriter by mode and may run a second, mode-5 pass over rows the first writer left in
 * its row cache.
 */
using System;

namespace QueryEngine
{
	internal class TableSyncAction : IExecutionPlanner
	{
		protected internal BaseSchemaProvider Provider;

		protected internal IErrorLogger Logger;

		/// <summary>
		/// Handed unchanged to every BatchWriter that CreateWriter builds.
		/// </summary>
		protected internal int BatchSize;

		private int defaultMode;

		/// <summary>
		/// Zero means no override; GetMode returns it instead of defaultMode whenever it is
		/// non-zero, so SetOverrideMode(0) restores the constructor's mode.
		/// </summary>
		private int overrideMode;

		/// <summary>
		/// Pushed to each writer through SetEnabled before it writes.
		/// </summary>
		private bool progressEnabled;

		/// <summary>
		/// Created lazily by PlanExecution and kept until a call with options.dbf false;
		/// TransferRows, TruncateTable and ResolveWriteMode read it without a null check, so they
		/// rely on PlanExecution having set it.
		/// </summary>
		protected internal TableSyncAction.SyncContext Context;

		/// <summary>
		/// Uses mode 1 when no mode is given.
		/// </summary>
		public TableSyncAction(BaseSchemaProvider provider, IErrorLogger logger, int batchSize) : this(provider, logger, batchSize, 1)
		{
		}

		public TableSyncAction(BaseSchemaProvider provider, IErrorLogger logger, int batchSize, int mode)
		{
			this.Provider = provider;
			this.Logger = logger;
			this.BatchSize = batchSize;
			this.defaultMode = mode;
			this.overrideMode = 0;
			this.Context = null;
			this.progressEnabled = true;
		}

		public void SetProgressEnabled(bool enabled)
		{
			this.progressEnabled = enabled;
		}

		/// <summary>
		/// Example: constructed with mode 1, no override gives 1; after SetOverrideMode(4) it gives
		/// 4 until the override is set back to 0.
		/// </summary>
		public int GetMode()
		{
			int result;
			bool flag = this.overrideMode == 0;
			if (flag)
			{
				result = this.defaultMode;
			}
			else
			{
				result = this.overrideMode;
			}
			return result;
		}

		public void SetOverrideMode(int mode)
		{
			this.overrideMode = mode;
		}

		/// <summary>
		/// Empty virtual hook; nothing in this class calls it.
		/// </summary>
		public virtual void OnBeforeSync(IQueryClause table)
		{
		}

		/// <summary>
		/// Empty virtual hook; nothing in this class calls it.
		/// </summary>
		public virtual void OnAfterSync(IQueryClause table)
		{
		}

		/// <summary>
		/// Order matters: ApplySchemaChanges stores the reconciled layout in Context.Columns, which
		/// TransferRows hands to the writer. When t(1) is false the columns left by an earlier call
		/// are reused, and on a fresh context they are null.
		/// </summary>
		public virtual AlterColumnResult PlanExecution(IResultSet results, IQueryClause table, AlterColumnRequest options)
		{
			bool flag = this.Context == null;
			if (flag)
			{
				this.Context = new TableSyncAction.SyncContext();
			}
			AlterColumnResult result = new AlterColumnResult();
			flag = !options.t(1);
			if (!flag)
			{
				this.Context.Columns = this.ApplySchemaChanges(this.Context, table, results.GetColumns(), options);
			}
			// Rows move only when options.E is above 1; otherwise the caller gets an empty
			// AlterColumnResult.
			flag = options.E <= 1;
			if (!flag)
			{
				result = this.TransferRows(results, table, options);
			}
			// While dbf is true the context survives into the next call, so TableCreated and
			// Truncated stay set and a later TransferRows will not truncate the table again.
			flag = options.dbf;
			if (!flag)
			{
				flag = this.Context.BackupTable == null;
				if (!flag)
				{
					this.Context.BackupTable.DropBackupTable(table);
					this.Context.BackupTable = null;
				}
				this.Context = null;
			}
			return result;
		}

		protected internal virtual AlterColumnResult TransferRows(IResultSet results, IQueryClause table, AlterColumnRequest options)
		{
			int num = this.GetMode();
			bool flag;
			// Mode 4 never truncates. Other modes truncate only when C(1) is set, the table
			// already had a layout, and that table was neither created nor truncated during this sync.
			if (4 != num)
			{
				flag = (!options.C(1) || !this.Context.HasChanges || this.Context.TableCreated || this.Context.Truncated);
				if (!flag)
				{
					this.TruncateTable(this.Context, table, options);
				}
			}
			AlterColumnResult result;
			try
			{
				// With t(2), ResolveWriteMode may turn mode 1 or 2 into 3; the resolved value then
				// also chooses the writer.
				flag = options.t(2);
				if (flag)
				{
					num = TableSyncAction.ResolveWriteMode(this.Logger, table, this.Context, num, options);
				}
				BatchWriter writer = this.CreateWriter(options, num);
				writer.SetReporter(this);
				writer.SetEnabled(this.progressEnabled);
				AlterColumnResult writeResult = writer.WriteRows(results, table, this.Context.Columns, options);
				// Entries left in the writer's row cache are replayed through a second writer
				// built on the result set's columns; only entries that are object arrays are
				// added.
				AliasMap<string, object> rowCache = writer.GetRowCache();
				flag = (rowCache != null && rowCache.j() > 0);
				if (flag)
				{
					bool hasDuplicates = false;
					yIr duplicates = new yIr(results.GetColumns());
					foreach (object row in rowCache.Values)
					{
						flag = (row != null && row is object[]);
						if (flag)
						{
							duplicates.C((object[])row);
							hasDuplicates = true;
						}
					}
					flag = hasDuplicates;
					if (flag)
					{
						flag = (this.Logger != null);
						if (flag)
						{
							this.Logger.LogText(BaseSchemaProvider.cih, "", "Starting update the duplicated rows.");
						}
						// CreateWriter maps mode 5 to DuplicateRowUpdater only when t(2) is set;
						// without it the mode is ignored and a PredicateQueryExecutor is built.
						BatchWriter duplicateWriter = this.CreateWriter(options, 5);
						duplicateWriter.SetReporter(this);
						duplicateWriter.SetEnabled(this.progressEnabled);
						duplicateWriter.WriteRows(duplicates, table, this.Context.Columns, options);
					}
				}
				// Only the first writer's result is returned; the duplicate pass's result is
				// discarded.
				result = writeResult;
			}
			catch (Exception)
			{
				// On any write failure the backup manager's Finish runs before the exception is
				// rethrown; Context.BackupTable is left set.
				flag = this.Context.BackupTable != null;
				if (flag)
				{
					this.Context.BackupTable.Finish(table);
				}
				throw;
			}
			return result;
		}

		protected internal virtual ColumnDefinition[] ApplySchemaChanges(TableSyncAction.SyncContext context, IQueryClause table, ColumnDefinition[] columns, AlterColumnRequest options)
		{
			ColumnDefinition[] array = null;
			try
			{
				// Any failure to read the stored layout is swallowed and treated like having no
				// stored layout.
				array = this.Provider.Dh(table.t(), table.L(), table.a());
			}
			catch (Exception)
			{
			}
			bool flag = array != null && array.Length > 0;
			ColumnDefinition[] result;
			// Mode 4 never issues DDL: it records whether a stored layout exists and merges the
			// definitions in memory.
			bool flag2 = 4 == this.GetMode();
			if (flag2)
			{
				context.HasChanges = flag;
				result = this.MergeColumns(columns, array, options);
			}
			else
			{
				// With a stored layout and G(1): Q of 0 drops the table when Provider.i(4) allows
				// it; any other Q backs the table up. Both paths clear flag so the table is
				// recreated below, while a refused drop keeps flag and falls through to
				// alteration.
				flag2 = (!flag || !options.G(1));
				if (!flag2)
				{
					flag2 = (0 == options.Q);
					if (flag2)
					{
						flag2 = !this.Provider.i(4);
						if (!flag2)
						{
							this.DropTable(table);
							flag = false;
						}
						else
						{
							this.LogMessage(BaseSchemaProvider.cig, "", "Skipped table dropping operation.", null);
						}
					}
					else
					{
						flag2 = (this.Context.BackupTable == null);
						if (flag2)
						{
							// An existing backup manager is reused so a second call does not
							// replace one already prepared.
							context.BackupTable = new yCb(this.Provider, this.Logger);
						}
						this.LogMessage(4, "", "Backup the table '{0}'", new string[]
						{
							table.S()
						});
						context.BackupTable.Prepare(table);
						flag = false;
					}
				}
				// flag3 marks that DDL ran, which forces the layout to be read again afterwards.
				bool flag3 = false;
				flag2 = flag;
				if (flag2)
				{
					// Provider.i(2) gates alteration; AlterColumns returns true only when it
					// added, renamed or retyped a column.
					flag2 = this.Provider.i(2);
					if (flag2)
					{
						flag2 = this.AlterColumns(table, columns, array, options);
						if (flag2)
						{
							flag3 = true;
						}
					}
					else
					{
						this.LogMessage(BaseSchemaProvider.cig, "", "Skipped table schema alteration operation.", null);
					}
				}
				else
				{
					// Provider.i(1) gates creation; after it, flag and TableCreated are set so
					// TransferRows skips truncation.
					flag2 = this.Provider.i(1);
					if (flag2)
					{
						table = this.CreateTable(table, columns, options.T);
						flag3 = true;
						flag = true;
						context.TableCreated = true;
					}
					else
					{
						this.LogMessage(BaseSchemaProvider.cig, "", "Skipped table creation operation.", null);
					}
				}
				// HasChanges ends true when a stored layout was kept or a table was created, and
				// false when no table exists and creation was skipped.
				context.HasChanges = flag;
				flag2 = flag3;
				if (flag2)
				{
					array = this.Provider.Dh(table.t(), table.L(), table.a());
				}
				bool flag4 = array == null || array.Length == 0;
				if (flag4)
				{
					// With no readable layout, the incoming columns are used only when
					// Provider.i(1) is false and there is at least one column. If creation was
					// allowed and the layout is still unreadable, or no columns were given, it
					// throws.
					bool flag5 = this.Provider.i(1) || columns == null || columns.Length <= 0;
					if (!flag5)
					{
						result = columns;
					}
					else
					{
						throw new Exception(StringHelper.gC("Unable to retrieve the column information of '{0}' table from '{1}' cache provider.", new string[]
						{
							table.a(),
							this.Provider.NK()
						}));
					}
				}
				else
				{
					result = array;
				}
			}
			return result;
		}

		/// <summary>
		/// Called from TransferRows only when the sync kept an existing table it did not create or
		/// already truncate.
		/// </summary>
		protected internal void TruncateTable(TableSyncAction.SyncContext context, IQueryClause table, AlterColumnRequest options)
		{
			// A non-zero Q backs the table up first, reusing any manager already in the context.
			bool flag = 0 != options.Q;
			if (flag)
			{
				flag = (context.BackupTable == null);
				if (flag)
				{
					context.BackupTable = new yCU(this.Provider, this.Logger);
				}
				this.LogMessage(4, "", "Backup the table '{0}'", new string[]
				{
					table.S()
				});
				context.BackupTable.Prepare(table);
				this.LogMessage(4, "", "Truncate the table '{0}'.", new string[]
				{
					table.S()
				});
			}
			try
			{
				TableDdl.TruncateTable(this.Provider, table);
				// Set only after a successful truncate; ResolveWriteMode reads it to switch to
				// mode 3, and TransferRows reads it to avoid truncating twice.
				context.Truncated = true;
			}
			catch (Exception)
			{
				this.LogMessage(4, "", "Unable to truncate the table '{0}'.", new string[]
				{
					table.S()
				});
				throw;
			}
		}

		protected internal virtual IQueryClause CreateTable(IQueryClause table, ColumnDefinition[] columns, int scale)
		{
			// Needs a table and at least one column; an empty array throws rather than creating a
			// table without columns.
			bool flag = table != null && columns != null && columns.Length >= 1;
			if (!flag)
			{
				throw new Exception("Lack of table name or the column information for creating table.");
			}
			ItemList<global::ColumnDefinition> definitions = new ItemList<global::ColumnDefinition>();
			for (int i = 0; i < columns.Length; i++)
			{
				global::ColumnDefinition definition = TableOperations.U(columns[i]);
				definition.J = true;
				flag = (16 == columns[i].G());
				if (flag)
				{
					// Type-16 columns get their size multiplied by scale, e.g. y() of 10 with
					// scale 2 sets r to "20"; other types leave r as TableOperations.U produced
					// it.
					definition.r = string.Concat(columns[i].y() * scale);
				}
				definitions.Add(definition);
			}
			ConnectionOption statement = new ConnectionOption((IConnectionHelper)null);
			statement.vw(table);
			statement.p(definitions);
			ErrorFormatter2 formatter = ErrorFormatter2.o("Sqlite");
			// The statement is rendered with the "Sqlite" formatter and run once through
			// Provider.DT.
			DbCommandRequest request = new DbCommandRequest(ColumnCheck.n(formatter.Qv(statement)), 1);
			TableSyncAction.LogQuery(this.Logger, 4, request.M(), null);
			IResultSet resultSet = null;
			IQueryClause result;
			try
			{
				// The result set is closed in finally even when DT throws; errors from Close are
				// ignored so they cannot hide the original exception.
				resultSet = this.Provider.DT(request, new ParameterList(), 0);
			}
			finally
			{
				flag = (resultSet != null);
				if (flag)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			// The table passed in is returned unchanged.
			result = table;
			return result;
		}

		protected internal virtual void DropTable(IQueryClause table)
		{
			RemoveRequest statement = new RemoveRequest((IConnectionHelper)null);
			statement.vw(table);
			// Unlike CreateTable, this statement is rendered through ErrorFormatter2.B() and x();
			// execution and closing follow the same pattern.
			ErrorFormatter2 formatter = ErrorFormatter2.B();
			formatter.d(statement);
			DbCommandRequest request = new DbCommandRequest(ColumnCheck.n(formatter.x()), 1);
			TableSyncAction.LogQuery(this.Logger, 4, request.M(), null);
			IResultSet resultSet = null;
			try
			{
				resultSet = this.Provider.DT(request, new ParameterList(), 0);
			}
			finally
			{
				bool flag = resultSet != null;
				if (flag)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Returns false without touching the table when either array is null. It applies the plan
		/// in three passes: add unmatched incoming columns, rename or retype changed pairs, then
		/// drop leftover stored columns. The return value is true when any add, rename, type or
		/// size change ran; drops never set it. Each failure is logged and rethrown, leaving
		/// earlier changes in place.
		/// </summary>
		protected internal virtual bool AlterColumns(IQueryClause table, ColumnDefinition[] columns, ColumnDefinition[] cachedColumns, AlterColumnRequest options)
		{
			bool flag2;
			bool flag = columns == null || cachedColumns == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				TableSyncAction.SyncPlan plan = this.BuildSyncPlan(columns, cachedColumns, options);
				bool flag3 = false;
				ColumnDefinition[] array = plan.MissingColumns;
				for (int i = 0; i < array.Length; i++)
				{
					ColumnDefinition column = array[i];
					flag = (this.Logger != null);
					if (flag)
					{
						this.Logger.LogList(BaseSchemaProvider.cih, "", "Column [{0}] can't be found in the cache.", new string[]
						{
							column.Pc()
						});
					}
					// Without G(2) the first unmatched column aborts the sync, after it has been
					// logged.
					flag = !options.G(2);
					if (flag)
					{
						throw ErrorFactory.q("", "Unable to cache data. The table schema has been modified.", new object[0]);
					}
					try
					{
						this.AddColumn(table, column, options.T);
						flag = (this.Logger != null);
						if (flag)
						{
							this.Logger.LogList(BaseSchemaProvider.cih, "", "The column [{0}] has been added to the schema.", new string[]
							{
								column.Pc()
							});
						}
						flag3 = true;
					}
					catch (Exception ex)
					{
						Exception error = ex;
						flag = (this.Logger != null);
						if (flag)
						{
							this.Logger.LogList(BaseSchemaProvider.cif, "", "Unable to add the column [{0}] to the schema. {1}", new string[]
							{
								column.Pc(),
								StringHelper.Cd(error)
							});
						}
						throw;
					}
				}
				ColumnChange[] array2 = plan.ChangedColumns;
				for (int i = 0; i < array2.Length; i++)
				{
					ColumnChange change = array2[i];
					// Bit 4 comes from CompareColumn and means the pair matched by H() but not by
					// Pc().
					flag = change.HasFlag(4);
					if (flag)
					{
						flag = (this.Logger != null);
						if (flag)
						{
							this.Logger.LogList(BaseSchemaProvider.cih, "", "Column name [{0}] does not match the name [{1}] found in the cache.", new string[]
							{
								change.CachedColumn.Pc(),
								change.SchemaColumn.H()
							});
						}
						flag = !options.G(8);
						if (flag)
						{
							flag = (this.Logger != null);
							if (flag)
							{
								this.Logger.LogList(BaseSchemaProvider.cig, "", "Skip the rename operation for column [{0}].", new string[]
								{
									change.SchemaColumn.H()
								});
							}
							// Skipping a rename also skips the type and size checks for that
							// column, because continue ends this iteration.
							continue;
						}
						else
						{
							try
							{
								this.RenameColumn(table, change.SchemaColumn, change.CachedColumn);
								flag = (this.Logger != null);
								if (flag)
								{
									this.Logger.LogList(BaseSchemaProvider.cih, "", "The column [{0}] has been modify from the schema.", new string[]
									{
										change.CachedColumn.Pc()
									});
								}
								flag3 = true;
							}
							catch (Exception ex3)
							{
								Exception error = ex3;
								flag = (this.Logger != null);
								if (flag)
								{
									this.Logger.LogList(BaseSchemaProvider.cif, "", "Unable to modify the column [{0}] from the schema. {1}", new string[]
									{
										change.CachedColumn.Pc(),
										StringHelper.Cd(error)
									});
								}
								throw;
							}
						}
					}
					// A type mismatch takes precedence: size is only checked when bit 2 is clear,
					// and both changes go through ChangeColumnType.
					flag = change.HasFlag(2);
					if (flag)
					{
						flag = (this.Logger != null);
						if (flag)
						{
							this.Logger.LogList(BaseSchemaProvider.cih, "", "Column [{0}] data type ({1}) mismatches to the data type found in the cache ({2}).", new string[]
							{
								change.CachedColumn.Pc(),
								string.Concat(change.CachedColumn.G()),
								string.Concat(change.SchemaColumn.G())
							});
						}
						flag = !options.G(32);
						if (flag)
						{
							flag = (this.Logger != null);
							if (flag)
							{
								this.Logger.LogList(BaseSchemaProvider.cig, "", "Skip the data type alteration for column [{0}].", new string[]
								{
									change.SchemaColumn.H()
								});
							}
						}
						else
						{
							try
							{
								this.ChangeColumnType(table, change.SchemaColumn, change.CachedColumn, options.T);
								flag = (this.Logger != null);
								if (flag)
								{
									this.Logger.LogList(BaseSchemaProvider.cih, "", "The column [{0}] data type has been modified from the schema.", new string[]
									{
										change.CachedColumn.Pc()
									});
								}
								flag3 = true;
							}
							catch (Exception ex4)
							{
								Exception error = ex4;
								flag = (this.Logger != null);
								if (flag)
								{
									this.Logger.LogList(BaseSchemaProvider.cif, "", "Unable to modify the column [{0}] data type from the schema. {1}", new string[]
									{
										change.CachedColumn.Pc(),
										StringHelper.Cd(error)
									});
								}
								throw;
							}
						}
					}
					else
					{
						flag = change.HasFlag(1);
						if (flag)
						{
							flag = (this.Logger != null);
							if (flag)
							{
								this.Logger.LogList(BaseSchemaProvider.cig, "", "Column [{0}] size ({1}) mismatches the column size found in the cache ({2}).", new string[]
								{
									change.CachedColumn.Pc(),
									string.Concat(change.CachedColumn.y()),
									string.Concat(change.SchemaColumn.y())
								});
							}
							flag = !options.G(16);
							if (flag)
							{
								flag = (this.Logger != null);
								if (flag)
								{
									this.Logger.LogList(BaseSchemaProvider.cig, "", "Skip the column size alteration for column [{0}].", new string[]
									{
										change.SchemaColumn.H()
									});
								}
							}
							else
							{
								try
								{
									this.ChangeColumnType(table, change.SchemaColumn, change.CachedColumn, options.T);
									flag = (this.Logger != null);
									if (flag)
									{
										this.Logger.LogList(BaseSchemaProvider.cih, "", "The column [{0}] size has been modify from the schema.", new string[]
										{
											change.CachedColumn.Pc()
										});
									}
									flag3 = true;
								}
								catch (Exception ex5)
								{
									Exception error = ex5;
									flag = (this.Logger != null);
									if (flag)
									{
										this.Logger.LogList(BaseSchemaProvider.cif, "", "Unable to modify the column [{0}] size from the schema. {1}", new string[]
										{
											change.CachedColumn.Pc(),
											StringHelper.Cd(error)
										});
									}
									throw;
								}
							}
						}
					}
				}
				array = plan.MergedColumns;
				for (int i = 0; i < array.Length; i++)
				{
					ColumnDefinition column = array[i];
					flag = (this.Logger != null);
					if (flag)
					{
						this.Logger.LogList(BaseSchemaProvider.cih, "", "Column [{0}] in the cache can't be found from the schema.", new string[]
						{
							column.H()
						});
					}
					// Leftover stored columns are dropped only with G(4); otherwise they stay in
					// the table.
					flag = !options.G(4);
					if (flag)
					{
						flag = (this.Logger != null);
						if (flag)
						{
							this.Logger.LogList(BaseSchemaProvider.cig, "", "Skip the drop column operation for column [{0}].", new string[]
							{
								column.H()
							});
						}
					}
					else
					{
						try
						{
							this.DropColumn(table, column);
							flag = (this.Logger != null);
							if (flag)
							{
								this.Logger.LogList(BaseSchemaProvider.cih, "", "The column [{0}] has been drop from the schema.", new string[]
								{
									column.Pc()
								});
							}
						}
						catch (Exception ex6)
						{
							Exception error = ex6;
							flag = (this.Logger != null);
							if (flag)
							{
								this.Logger.LogList(BaseSchemaProvider.cif, "", "Unable to drop the column [{0}] from the schema. {1}", new string[]
								{
									column.Pc(),
									StringHelper.Cd(error)
								});
							}
							throw;
						}
					}
				}
				flag2 = flag3;
				result = flag2;
			}
			return result;
		}

		protected internal virtual void AddColumn(IQueryClause table, ColumnDefinition column, int scale)
		{
			bool flag = table == null || column == null;
			if (flag)
			{
				throw new Exception("Lack of table name or the column information for adding column.");
			}
			ItemList<global::ColumnDefinition> definitions = new ItemList<global::ColumnDefinition>();
			global::ColumnDefinition definition = TableOperations.U(column);
			definition.J = true;
			// Same size scaling as CreateTable: type-16 columns store y() * scale in r.
			flag = (16 == column.G());
			if (flag)
			{
				definition.r = string.Concat(column.y() * scale);
			}
			definitions.Add(definition);
			yXE addClause = new yXE(definitions, false, false);
			ytt statement = new ytt(false, addClause);
			statement.vw(table);
			ErrorFormatter2 formatter = ErrorFormatter2.o("Sqlite");
			DbCommandRequest request = new DbCommandRequest(ColumnCheck.n(formatter.Qv(statement)), 1);
			TableSyncAction.LogQuery(this.Logger, 4, request.M(), null);
			IResultSet resultSet = null;
			try
			{
				resultSet = this.Provider.DT(request, new ParameterList(), 0);
			}
			finally
			{
				flag = (resultSet != null);
				if (flag)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		protected internal virtual void ChangeColumnType(IQueryClause table, ColumnDefinition schemaColumn, ColumnDefinition column, int scale)
		{
			bool flag = table == null || schemaColumn == null || column == null;
			if (flag)
			{
				throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
			}
			ItemList<global::ColumnDefinition> definitions = new ItemList<global::ColumnDefinition>();
			global::ColumnDefinition definition = new global::ColumnDefinition();
			// The statement names the column by schemaColumn.H() but takes type, size and W() from
			// column. Example: type 16, y() of 8, scale 3 gives r "24"; any other type gives r
			// "8".
			definition.N = schemaColumn.H();
			definition.H = TableNameHelper.H(column.G());
			flag = (16 == column.G());
			if (flag)
			{
				definition.r = string.Concat(column.y() * scale);
			}
			else
			{
				definition.r = string.Concat(column.y());
			}
			definition.U = string.Concat(column.W());
			definitions.Add(definition);
			yXq alterClause = new yXq(definitions);
			ytt statement = new ytt((IConnectionHelper)null);
			statement.vw(table);
			statement.L(alterClause);
			ErrorFormatter2 formatter = ErrorFormatter2.B();
			formatter.d(statement);
			DbCommandRequest request = new DbCommandRequest(ColumnCheck.n(formatter.x()), 1);
			TableSyncAction.LogQuery(this.Logger, 4, request.M(), null);
			IResultSet resultSet = null;
			try
			{
				resultSet = this.Provider.DT(request, new ParameterList(), 0);
			}
			finally
			{
				flag = (resultSet != null);
				if (flag)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		protected internal virtual void RenameColumn(IQueryClause table, ColumnDefinition schemaColumn, ColumnDefinition column)
		{
			bool flag = table == null || schemaColumn == null || column == null;
			if (flag)
			{
				throw new Exception("Lack of the table name or the column information for changing column name.");
			}
			// Renames from schemaColumn.H() to column.Pc(); unlike the other DDL methods, this
			// statement is not passed to LogQuery.
			ColumnExpr leftExpression = new ColumnExpr(schemaColumn.H());
			ColumnExpr rightExpression = new ColumnExpr(column.Pc());
			ytv renameClause = new ytv(leftExpression, rightExpression);
			ytt statement = new ytt((IConnectionHelper)null);
			statement.vw(table);
			statement.L(renameClause);
			ErrorFormatter2 formatter = ErrorFormatter2.B();
			formatter.d(statement);
			DbCommandRequest request = new DbCommandRequest(ColumnCheck.n(formatter.x()), 1);
			IResultSet resultSet = null;
			try
			{
				resultSet = this.Provider.DT(request, new ParameterList(), 0);
			}
			finally
			{
				flag = (resultSet != null);
				if (flag)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		protected internal virtual void DropColumn(IQueryClause table, ColumnDefinition column)
		{
			string s = column.H();
			// Throws when table is null or StringHelper.Ev rejects the name taken from H().
			bool flag = table == null || StringHelper.Ev(s);
			if (flag)
			{
				throw new Exception("Lack of the table name or the column name for dropping column.");
			}
			global::ColumnDefinition item = new global::ColumnDefinition();
			ItemList<global::ColumnDefinition> definitions = new ItemList<global::ColumnDefinition>();
			definitions.Add(item);
			item.N = s;
			ytI dropClause = new ytI(definitions, false);
			ytt statement = new ytt(false, dropClause);
			statement.vw(table);
			ErrorFormatter2 formatter = ErrorFormatter2.o("Sqlite");
			DbCommandRequest request = new DbCommandRequest(ColumnCheck.n(formatter.Qv(statement)), 1);
			TableSyncAction.LogQuery(this.Logger, 4, request.M(), null);
			IResultSet resultSet = null;
			try
			{
				resultSet = this.Provider.DT(request, new ParameterList(), 0);
			}
			finally
			{
				flag = (resultSet != null);
				if (flag)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Contributes bit 2 to the change flags when the two G() values differ.
		/// </summary>
		protected internal virtual int CompareDataType(ColumnDefinition column, ColumnDefinition cachedColumn)
		{
			bool flag = column.G() == cachedColumn.G();
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				result = 2;
			}
			return result;
		}

		/// <summary>
		/// Only type-16 columns are checked, and only growth counts: bit 1 is set when column.y()
		/// exceeds cachedColumn.y() / scale (integer division). Example: 30 against 50 with scale 2
		/// compares 30 &gt; 25 and sets bit 1. A scale of 0 makes this division throw.
		/// </summary>
		protected internal virtual int CompareSize(ColumnDefinition column, ColumnDefinition cachedColumn, int scale)
		{
			int result;
			bool flag = 16 == column.G();
			if (flag)
			{
				flag = (column.y() > cachedColumn.y() / scale);
				if (flag)
				{
					result = 1;
					return result;
				}
			}
			result = 0;
			return result;
		}

		protected internal virtual ColumnChange CompareColumn(ColumnDefinition column, ColumnDefinition cachedColumn, AlterColumnRequest options)
		{
			int num = 0;
			string value = column.H();
			string value2 = column.Pc();
			string value3 = cachedColumn.H();
			// Bit 4 is set only when Pc() fails to match the stored H() while H() does match it,
			// comparing under options.X.
			bool flag = TableDdl.NamesMatch(value2, value3, options.X) || !TableDdl.NamesMatch(value, value3, options.X);
			if (!flag)
			{
				num |= 4;
			}
			// Bits combine by OR, so a change can carry 4, 2 and 1 at once; a Flags value of 0
			// means the pair is identical by these tests.
			num |= this.CompareDataType(column, cachedColumn);
			num |= this.CompareSize(column, cachedColumn, options.T);
			return new ColumnChange(column, cachedColumn, num);
		}

		protected internal void LogMessage(int level, string source, string message, string[] args)
		{
			bool flag = this.Logger != null;
			if (flag)
			{
				this.Logger.LogList(level, source, message, args);
			}
		}

		/// <summary>
		/// Builds a comma-separated list of name='value' pairs. Unnamed parameters are called p
		/// plus their 1-based position, counting named ones too; null values print as 'NULL'.
		/// Example: an unnamed "5" followed by id with a null value gives p1='5',id='NULL'. A null
		/// list gives an empty string.
		/// </summary>
		protected internal static string BuildArgumentText(ParameterList parameters)
		{
			TextBuilder builder = new TextBuilder();
			bool flag = parameters != null;
			if (flag)
			{
				int num = 1;
				foreach (QueryParameter2 parameter in parameters.S())
				{
					flag = (builder.p() > 0);
					if (flag)
					{
						builder.Ys(",");
					}
					string value = (parameter.e() == null) ? ("p" + num) : parameter.e();
					string value2 = parameter.o();
					bool flag2 = value2 == null;
					if (flag2)
					{
						value2 = "NULL";
					}
					builder.Ys(value).Ys("=").Ys("'").Ys(value2).Ys("'");
					num++;
				}
			}
			return builder.ToString();
		}

		protected internal static void LogQuery(IErrorLogger logger, int level, ColumnCheck query, ParameterList parameters)
		{
			// Nothing is logged without both a logger and a query; every call in this class passes
			// null parameters, so the Args part is never appended here.
			bool flag = logger != null && query != null;
			if (flag)
			{
				TextBuilder builder = new TextBuilder();
				TextBuilder header = builder;
				object[] args = new object[]
				{
					query.H()
				};
				header.Ys(MessageFormatter.y("Executing cache query: [{0}]", args));
				string text = TableSyncAction.BuildArgumentText(parameters);
				flag = !StringHelper.Ev(text);
				if (flag)
				{
					TextBuilder argumentBuilder = builder.Ys(" ");
					args = new object[]
					{
						text
					};
					argumentBuilder.Ys(MessageFormatter.y("Args: [{0}].", args));
				}
				logger.LogText(level, "", builder.ToString());
			}
		}

		private static int ResolveWriteMode(IErrorLogger logger, IQueryClause table, TableSyncAction.SyncContext context, int mode, AlterColumnRequest options)
		{
			// Only modes 1 and 2 are changed; any other mode is returned as given.
			bool flag = mode == 1 || 2 == mode;
			int result;
			if (flag)
			{
				// A table created or truncated during this sync gets mode 3 unless options.N is
				// set.
				flag = ((context.TableCreated || context.Truncated) && !options.N);
				if (flag)
				{
					result = 3;
					return result;
				}
				bool flag2 = false;
				// Context.Columns must be non-null here. If no column reports ce(), including when
				// the array is empty, the mode becomes 3 and a message is logged.
				ColumnDefinition[] columns = context.Columns;
				for (int i = 0; i < columns.Length; i++)
				{
					ColumnDefinition column = columns[i];
					flag = column.ce();
					if (flag)
					{
						flag2 = true;
						break;
					}
				}
				flag = flag2;
				if (!flag)
				{
					flag = (logger != null);
					if (flag)
					{
						logger.LogText(BaseSchemaProvider.cih, "", "Optimize the action to Insert Only since there's no primary key found in the table '" + table.F('[', ']') + "'");
					}
					result = 3;
					return result;
				}
			}
			result = mode;
			return result;
		}

		private TableSyncAction.SyncPlan BuildSyncPlan(ColumnDefinition[] columns, ColumnDefinition[] cachedColumns, AlterColumnRequest options)
		{
			Off<ColumnDefinition> missing = new Off<ColumnDefinition>();
			Off<ColumnChange> changes = new Off<ColumnChange>();
			ColumnSet remaining = new ColumnSet(cachedColumns);
			foreach (ColumnDefinition column in columns)
			{
				// Each incoming column is looked up by Pc() first and by H() only when that fails,
				// both under options.X.
				int num = TableDdl.IndexOfColumn(cachedColumns, column.Pc(), options.X);
				bool flag = -1 == num;
				if (flag)
				{
					num = TableDdl.IndexOfColumn(cachedColumns, column.H(), options.X);
				}
				flag = (num > -1);
				if (flag)
				{
					ColumnDefinition cachedColumn = cachedColumns[num];
					ColumnChange change = this.CompareColumn(column, cachedColumn, options);
					// Each matched stored column is handed to remaining.p; what remains in the set
					// afterwards becomes MergedColumns, which AlterColumns and MergeColumns treat
					// as stored columns with no incoming match.
					remaining.p(cachedColumn);
					// Pairs with no difference are not recorded.
					flag = (change.Flags > 0);
					if (flag)
					{
						changes.Add(change);
					}
				}
				else
				{
					missing.Add(column);
				}
			}
			return new TableSyncAction.SyncPlan
			{
				MissingColumns = missing.p(),
				ChangedColumns = changes.p(),
				MergedColumns = remaining.o()
			};
		}

		private BatchWriter CreateWriter(AlterColumnRequest options, int mode)
		{
			// t(2) selects a writer by mode, and any mode outside 1 to 5 throws. Without t(2),
			// t(4) must be set and the mode is ignored.
			bool flag = options.t(2);
			BatchWriter result;
			if (flag)
			{
				int num = mode;
				switch (num)
				{
				case 1:
					result = new TempTableBatchWriter(this.Provider, this.Logger, this.BatchSize);
					break;
				case 2:
					result = new UpsertBatchWriter(this.Provider, this.Logger, this.BatchSize);
					break;
				case 3:
					result = new InsertBatchWriter(this.Provider, this.Logger, this.BatchSize);
					break;
				case 4:
					result = new TemporaryTableInserter(this.Provider, this.Logger, this.BatchSize);
					break;
				case 5:
					result = new DuplicateRowUpdater(this.Provider, this.Logger, this.BatchSize);
					break;
				default:
					throw new Exception("Unable the transfer rows because the 'Bulk Write Mode' is not supported.");
				}
			}
			else
			{
				flag = options.t(4);
				if (!flag)
				{
					throw new Exception("Unable the transfer rows because the 'Bulk Transfer Action' is not supported.");
				}
				result = new PredicateQueryExecutor(this.Provider, this.Logger, this.BatchSize);
			}
			return result;
		}

		private ColumnDefinition[] MergeColumns(ColumnDefinition[] columns, ColumnDefinition[] cachedColumns, AlterColumnRequest options)
		{
			// With no stored layout, the incoming columns are used as they are.
			bool flag = cachedColumns == null || cachedColumns.Length == 0;
			ColumnDefinition[] result;
			if (flag)
			{
				result = columns;
			}
			else
			{
				TableSyncAction.SyncPlan plan = this.BuildSyncPlan(columns, cachedColumns, options);
				// Works in memory only: it starts from the stored layout and applies the same
				// options as AlterColumns, replacing entries in place instead of running DDL.
				ColumnSet merged = new ColumnSet(cachedColumns);
				foreach (ColumnDefinition column in plan.MissingColumns)
				{
					// Same rule as AlterColumns: without G(2) an unmatched incoming column aborts
					// the sync.
					flag = !options.G(2);
					if (flag)
					{
						throw ErrorFactory.q("", "Unable to cache data. The table schema has been modified.", new object[0]);
					}
					merged.y(column);
				}
				ColumnChange[] array = plan.ChangedColumns;
				for (int i = 0; i < array.Length; i++)
				{
					ColumnChange change = array[i];
					flag = change.HasFlag(4);
					if (flag)
					{
						flag = options.G(8);
						if (flag)
						{
							ColumnDefinition cached = change.SchemaColumn;
							int num = merged.C(cached);
							flag = (num > -1);
							if (flag)
							{
								merged.H(num, ColumnDefinition.d(cached, cached.e(), cached.o(), cached.a(), cached.d(), cached.Pb(), change.SchemaColumn.Pc(), change.SchemaColumn.Pc(), cached.G(), cached.n(), cached.y(), cached.S(), cached.W(), cached.F(), cached.k(), cached.L(), cached.M(), cached.q(), cached.ce(), cached.co(), cached.ca(), cached.cd()));
							}
						}
						else
						{
							// Without G(8), a renamed pair skips its type and size handling, as in
							// AlterColumns.
							continue;
						}
					}
					int num2;
					flag = (16 == change.CachedColumn.G());
					if (flag)
					{
						// The size is scaled for type 16, e.g. y() of 10 with T of 4 gives 40;
						// this value feeds both the type and the size replacements.
						num2 = change.CachedColumn.y() * options.T;
					}
					else
					{
						num2 = change.CachedColumn.y();
					}
					flag = change.HasFlag(2);
					if (flag)
					{
						flag = options.G(32);
						if (flag)
						{
							ColumnDefinition cached = change.SchemaColumn;
							int num = merged.C(cached);
							flag = (num > -1);
							if (flag)
							{
								// A type change copies type, size, S() and W() from CachedColumn
								// while keeping the stored entry's names and other attributes.
								merged.H(num, ColumnDefinition.d(cached, cached.e(), cached.o(), cached.a(), cached.d(), cached.Pb(), cached.H(), cached.Pc(), change.CachedColumn.G(), change.CachedColumn.n(), num2, change.CachedColumn.S(), change.CachedColumn.W(), cached.F(), cached.k(), cached.L(), cached.M(), cached.q(), cached.ce(), cached.co(), cached.ca(), cached.cd()));
							}
						}
					}
					else
					{
						flag = change.HasFlag(1);
						if (flag)
						{
							flag = options.G(16);
							if (flag)
							{
								ColumnDefinition cached = change.SchemaColumn;
								int num = merged.C(cached);
								flag = (num > -1);
								if (flag)
								{
									// A size-only change replaces just the size, keeping the
									// stored entry's type.
									merged.H(num, ColumnDefinition.d(cached, cached.e(), cached.o(), cached.a(), cached.d(), cached.Pb(), cached.H(), cached.Pc(), cached.G(), cached.n(), num2, cached.S(), cached.W(), cached.F(), cached.k(), cached.L(), cached.M(), cached.q(), cached.ce(), cached.co(), cached.ca(), cached.cd()));
								}
							}
						}
					}
				}
				ColumnDefinition[] array2 = plan.MergedColumns;
				foreach (ColumnDefinition column in array2)
				{
					// Leftover stored columns leave the merged layout only when G(4) is set.
					flag = options.G(4);
					if (flag)
					{
						merged.p(column);
					}
				}
				result = merged.o();
			}
			return result;
		}

		/// <summary>
		/// Result of comparing incoming columns with the stored layout; AlterColumns and
		/// MergeColumns each read all three arrays.
		/// </summary>
		internal sealed class SyncPlan
		{
			public ColumnDefinition[] MissingColumns;

			public ColumnDefinition[] MergedColumns;

			public ColumnChange[] ChangedColumns;
		}

		internal sealed class SyncContext
		{
			/// <summary>
			/// Backup manager shared by ApplySchemaChanges, TruncateTable and TransferRows;
			/// PlanExecution drops it when the context ends.
			/// </summary>
			public BackupTableManager BackupTable = null;

			/// <summary>
			/// Layout chosen by ApplySchemaChanges and passed to every writer and to
			/// ResolveWriteMode.
			/// </summary>
			public ColumnDefinition[] Columns = null;

			/// <summary>
			/// True when a stored layout was kept or a table was created; TransferRows truncates
			/// only when this is set.
			/// </summary>
			public bool HasChanges = false;

			/// <summary>
			/// Set after CreateTable succeeds; it blocks truncation and lets ResolveWriteMode pick
			/// mode 3.
			/// </summary>
			public bool TableCreated = false;

			public bool Truncated = false;
		}
	}
}

/*
 * Synchronizes a cache table with a source row set and then bulk-writes the rows into it. Each
 * Synchronize call lazily creates a SyncState, resolves the target column list through
 * PrepareColumns, maps source columns onto that list, and hands the rows to a bulk writer chosen
 * by the write mode. Rows that the writer reports as duplicates are written again through a second
 * writer. PrepareColumns may drop, back up, create or ALTER the table, with each step gated by
 * options and provider capability checks. In mode 4 it applies no DDL and only reconciles the
 * column list in memory through MergeColumns. SyncState is shared by all these methods and is
 * discarded at the end of a call unless options.I is set.
 */
using System;
using System.Runtime.CompilerServices;
using vtc;
namespace DataProviderSettings
{
	/// <summary>
	/// Implements IDataDriver. All DDL is sent through Provider.Vm and read back through
	/// Provider.VI, and every resource is closed in a finally block.
	/// </summary>
	internal class TableSynchronizer : IDataDriver
	{
		/// <summary>
		/// Chains to the full constructor with a default write mode of 1.
		/// </summary>
		public TableSynchronizer(CacheProvider provider, ITraceSink logger, int batchSize) : this(provider, logger, batchSize, 1)
		{
		}

		/// <summary>
		/// writeMode starts at 0, which means no override is set, so GetWriteMode falls back to
		/// defaultWriteMode. Verbose output starts enabled.
		/// </summary>
		public TableSynchronizer(CacheProvider provider, ITraceSink logger, int batchSize, int defaultWriteMode)
		{
			this.Provider = provider;
			this.Logger = logger;
			this.BatchSize = batchSize;
			this.defaultWriteMode = defaultWriteMode;
			this.writeMode = 0;
			this.State = null;
			this.verbose = true;
		}

		public void SetVerbose(bool value)
		{
			this.verbose = value;
		}

		/// <summary>
		/// A non-zero override wins over the default. For example, with default 1, SetWriteMode(4)
		/// makes this return 4, and SetWriteMode(0) returns it to 1.
		/// </summary>
		public int GetWriteMode()
		{
			if (this.writeMode != 0)
			{
				return this.writeMode;
			}
			return this.defaultWriteMode;
		}

		public void SetWriteMode(int mode)
		{
			this.writeMode = mode;
		}

		/// <summary>
		/// Empty virtual hook for subclasses. No method in this class calls it or AfterSync.
		/// </summary>
		public virtual void BeforeSync(ClientInfo table)
		{
		}

		public virtual void AfterSync(ClientInfo table)
		{
		}

		/// <summary>
		/// Builds State on first use. Columns are recomputed only when absent or when options.J(1)
		/// is set, but ColumnMap is rebuilt on every call. Rows move only when options.N &gt; 1;
		/// otherwise an empty AlterResult is returned.
		/// </summary>
		public virtual AlterResult Synchronize(IRowSet source, ClientInfo table, AlterOptions options)
		{
			AlterResult result;
			if (this.State == null)
			{
				this.State = new TableSynchronizer.SyncState();
			}
			AlterResult alterResult = new AlterResult();
			if (this.State.Columns == null || options.J(1))
			{
				this.State.Columns = this.PrepareColumns(this.State, table, source.GetColumns(), options);
			}
			// ColumnMap holds, for each source column, an index into State.Columns, or -1 when
			// that column is unmapped. ExecuteBulkTransfer relies on this.
			this.State.ColumnMap = this.Provider.VB(source.GetColumns(), this.State.Columns, options);
			if (options.N > 1)
			{
				alterResult = this.ExecuteBulkTransfer(source, table, options);
			}
			// When options.I is clear, the call finishes the sync: any backup gets O(table) and
			// the state is dropped, so the next call re-reads the schema. When options.I is set,
			// State survives across calls, including the TableCreated and TableTruncated flags.
			if (!options.I)
			{
				if (this.State.BackupTable != null)
				{
					this.State.BackupTable.O(table);
					this.State.BackupTable = null;
				}
				this.State = null;
			}
			result = alterResult;
			return result;
		}

		/// <summary>
		/// Requires State, Columns and ColumnMap to be filled in by Synchronize. After the main
		/// write, any duplicate rows reported by the writer are re-sent through a second writer.
		/// </summary>
		protected internal virtual AlterResult ExecuteBulkTransfer(IRowSet source, ClientInfo table, AlterOptions options)
		{
			int mode = this.GetWriteMode();
			// Mode 4 never truncates. In other modes, truncation needs options.G(1) and a table
			// that existed before and was neither created nor already truncated under this state.
			// That keeps a kept-alive state from truncating twice.
			if (4 != mode)
			{
				if (options.G(1) && this.State.TableExists && !this.State.TableCreated && !this.State.TableTruncated)
				{
					this.TruncateTable(this.State, table, options);
				}
			}
			AlterResult result;
			try
			{
				// The write mode is tuned only when options.J(2) is set and options.bui is 0. The
				// tuned mode applies to this call alone and is not stored back.
				if (options.J(2) && options.bui == 0)
				{
					mode = TableSynchronizer.OptimizeWriteMode(this.Logger, table, this.State, mode, options);
				}
				BulkWriterBase writer = this.CreateWriter(options, mode);
				writer.L(this);
				writer.y(this.verbose);
				// The writer receives this synchronizer and the verbose flag before Write. The
				// same order is repeated for the duplicate writer.
				result = writer.Write(source, table, this.State.Columns, this.State.ColumnMap, options);
				ColumnMap<string, object> duplicates = writer.y();
				if (duplicates != null && duplicates.v() > 0)
				{
					long startTime = Clock.L();
					bool flag = false;
					RowList<ColumnInfo> mappedColumns = new RowList<ColumnInfo>();
					// Gathers the target columns that source columns map to, in source order. For
					// example, ColumnMap [2,-1,0] yields [Columns[2], Columns[0]], which matches
					// the shape of the duplicate rows.
					for (int i = 0; i < this.State.ColumnMap.Length; i++)
					{
						if (this.State.ColumnMap[i] != -1)
						{
							mappedColumns.Add(this.State.Columns[this.State.ColumnMap[i]]);
						}
					}
					ColumnInfo[] columns = new ColumnInfo[mappedColumns.sB()];
					for (int j = 0; j < mappedColumns.sB(); j++)
					{
						columns[j] = mappedColumns.Nx(j);
					}
					ColumnValueSet rows = new ColumnValueSet(columns);
					// Only object[] values are accepted as rows. flag records whether at least one
					// was added, so an empty or mismatched map skips the second write.
					foreach (object obj in duplicates.Values)
					{
						if (obj != null && obj is object[])
						{
							rows.G((object[])obj);
							flag = true;
						}
					}
					if (flag)
					{
						if (this.Logger != null)
						{
							this.Logger.s(CacheProvider.auf, "[ |Q-Id]\t[SQL |Bulk  ] ", "Starting update the duplicated rows.", "SQL ", "Bulk  ");
						}
						ColumnRef columnRef = this.Provider.VD();
						BulkWriterBase duplicateWriter;
						// Mode 3 is used when options.bui is 3, or when the provider's column
						// reference B fails the ny check against "UPDATE". Otherwise mode 5 is
						// used. Under CreateWriter these are BulkInsertWriter and
						// BulkReplaceWriter, but only when options.J(2) is set.
						if (options.bui == 3 || !KeywordHelper.ny(columnRef.B, "UPDATE"))
						{
							duplicateWriter = this.CreateWriter(options, 3);
						}
						else
						{
							duplicateWriter = this.CreateWriter(options, 5);
						}
						duplicateWriter.L(this);
						duplicateWriter.y(this.verbose);
						duplicateWriter.Write(rows, table, this.State.Columns, this.State.ColumnMap, options);
					}
					// The elapsed time is logged whenever duplicates were reported, even if none
					// were usable rows.
					long endTime = Clock.L();
					if (this.Logger != null)
					{
						this.Logger.s(1, "[ |Q-Id]\t[SQL |Bulk  ] ", "Update duplidated rows is finished. Elapsed time: " + (endTime - startTime) + "ms", "SQL ", "Bulk  ");
					}
				}
			}
			catch (Exception)
			{
				// On any failure during truncation-free transfer or duplicate handling, the
				// backup, if one exists, gets Co(table) before the exception is rethrown
				// unchanged.
				if (this.State.BackupTable != null)
				{
					this.State.BackupTable.Co(table);
				}
				throw;
			}
			return result;
		}

		/// <summary>
		/// Returns the column list to write into, which is either the cached schema or the source
		/// columns. It also records in state whether the table exists or was created.
		/// </summary>
		protected internal virtual ColumnInfo[] PrepareColumns(TableSynchronizer.SyncState state, ClientInfo table, ColumnInfo[] sourceColumns, AlterOptions options)
		{
			ColumnInfo[] array;
			try
			{
				// A failure while reading the cached schema is treated the same as an empty
				// schema, meaning the table is missing.
				array = this.Provider.z(table.f(), table.R(), table.v());
			}
			catch (Exception)
			{
				array = null;
			}
			bool flag = array != null && array.Length > 0;
			// Mode 4 makes no schema changes and only merges column lists in memory.
			if (4 == this.GetWriteMode())
			{
				state.TableExists = flag;
				array = this.MergeColumns(sourceColumns, array, options);
			}
			else
			{
				// When the table exists and options.L(1) is set, the table is replaced. With
				// options.t of 0 it is dropped, if the provider allows this through R(4).
				// Otherwise it is backed up with SqliteTableBackup. Either path sets flag to false
				// so that the create branch below runs.
				if (flag && options.L(1))
				{
					if (options.t == 0)
					{
						if (this.Provider.R(4))
						{
							this.DropTable(table);
							flag = false;
						}
						else
						{
							this.Log(CacheProvider.aue, "", "Skipped table dropping operation.", null);
						}
					}
					else
					{
						if (this.State.BackupTable == null)
						{
							state.BackupTable = new SqliteTableBackup(this.Provider, this.Logger);
						}
						this.Log(4, "", "Backup the table '{0}'", new string[]
						{
							table.X()
						});
						state.BackupTable.Cm(table);
						flag = false;
					}
				}
				// flag2 records that DDL ran, so the schema is read again afterwards.
				bool flag2 = false;
				if (flag)
				{
					if (this.Provider.R(2))
					{
						if (this.AlterColumns(table, sourceColumns, array, options))
						{
							flag2 = true;
						}
					}
					else
					{
						this.Log(CacheProvider.aue, "", "Skipped table schema alteration operation.", null);
					}
				}
				else if (this.Provider.R(1))
				{
					table = this.CreateTable(table, sourceColumns, options.v);
					flag2 = true;
					flag = true;
					state.TableCreated = true;
				}
				else
				{
					this.Log(CacheProvider.aue, "", "Skipped table creation operation.", null);
				}
				state.TableExists = flag;
				if (flag2)
				{
					array = this.Provider.z(table.f(), table.R(), table.v());
				}
				// If no schema can be read, the source columns are used only when creation is not
				// permitted. Otherwise the failure is treated as fatal, because a table that
				// should exist has no columns.
				if (array == null || array.Length == 0)
				{
					if (!this.Provider.R(1) && sourceColumns != null && sourceColumns.Length > 0)
					{
						return sourceColumns;
					}
					throw new Exception(KeywordHelper.mJ("Unable to retrieve the column information of '{0}' table from '{1}' cache provider.", new string[]
					{
						table.v(),
						this.Provider.VQ()
					}));
				}
			}
			return array;
		}

		/// <summary>
		/// When options.t is non-zero, the table is copied with TableCopyBackup before being
		/// emptied. TableTruncated is set only if SchemaHelper.L succeeds. On failure the error is
		/// logged and rethrown.
		/// </summary>
		protected internal void TruncateTable(TableSynchronizer.SyncState state, ClientInfo table, AlterOptions options)
		{
			if (options.t != 0)
			{
				if (state.BackupTable == null)
				{
					state.BackupTable = new TableCopyBackup(this.Provider, this.Logger);
				}
				this.Log(4, "", "Backup the table '{0}'", new string[]
				{
					table.X()
				});
				state.BackupTable.Cm(table);
				this.Log(4, "", "Truncate the table '{0}'.", new string[]
				{
					table.X()
				});
			}
			try
			{
				SchemaHelper.L(this.Provider, table);
				state.TableTruncated = true;
			}
			catch (Exception)
			{
				this.Log(4, "", "Unable to truncate the table '{0}'.", new string[]
				{
					table.X()
				});
				throw;
			}
		}

		/// <summary>
		/// Throws when the table or columns are null, or when there are no columns. Returns the
		/// same table object it received.
		/// </summary>
		protected internal virtual ClientInfo CreateTable(ClientInfo table, ColumnInfo[] columns, int sizeFactor)
		{
			if (table == null || columns == null || columns.Length < 1)
			{
				throw new Exception("Lack of table name or the column information for creating table.");
			}
			ColumnList<CacheColumn> columnList = new ColumnList<CacheColumn>();
			for (int i = 0; i < columns.Length; i++)
			{
				// Each column is converted and gets bpt set. For type 16 columns the size text is
				// scaled, so L()=50 with sizeFactor 4 gives V = "200".
				CacheColumn cacheColumn = ColumnFactory.X(columns[i]);
				cacheColumn.bpt = true;
				if (columns[i].b() == 16)
				{
					cacheColumn.V = string.Concat(columns[i].L() * sizeFactor);
				}
				columnList.Add(cacheColumn);
			}
			InsertStatement statement = new InsertStatement((ServiceContext)null);
			statement.NQ(table);
			statement.f(columnList);
			// The statement is rendered for "Sqlite", parsed, logged at level 4, and executed.
			RequestSender sender = RequestSender.d("Sqlite");
			CommandRequest request = new CommandRequest(ParsedStatement.Parse(sender.df(statement)), 1);
			TableSynchronizer.LogQuery(this.Logger, 4, request.L(), null);
			IDocumentContext context = null;
			IRowSet rowSet = null;
			ClientInfo result;
			try
			{
				context = this.Provider.Vm(request);
				rowSet = this.Provider.VI(context, new ColumnBinder(), 0);
				result = table;
			}
			finally
			{
				if (rowSet != null)
				{
					try
					{
						rowSet.CloseSource();
					}
					catch (Exception)
					{
					}
				}
				if (context != null)
				{
					try
					{
						context.Detach();
					}
					catch (Exception)
					{
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Renders the clear statement through the default sender M() rather than the "Sqlite" one.
		/// Cleanup follows the same shape as CreateTable.
		/// </summary>
		protected internal virtual void DropTable(ClientInfo table)
		{
			ClearStatement statement = new ClearStatement((ServiceContext)null);
			statement.NQ(table);
			RequestSender sender = RequestSender.M();
			sender.f(statement);
			CommandRequest request = new CommandRequest(ParsedStatement.Parse(sender.q()), 1);
			TableSynchronizer.LogQuery(this.Logger, 4, request.L(), null);
			IDocumentContext context = null;
			IRowSet rowSet = null;
			try
			{
				context = this.Provider.Vm(request);
				rowSet = this.Provider.VI(context, new ColumnBinder(), 0);
			}
			finally
			{
				if (rowSet != null)
				{
					try
					{
						rowSet.CloseSource();
					}
					catch (Exception)
					{
					}
				}
				if (context != null)
				{
					try
					{
						context.Detach();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Applies the schema diff as ALTER statements, in this order: added columns, then renames,
		/// then type or size changes, then dropped columns. Any DDL failure is logged and rethrown,
		/// which stops the remaining changes. Returns true after a successful add, rename, or type
		/// or size change.
		/// </summary>
		protected internal virtual bool AlterColumns(ClientInfo table, ColumnInfo[] sourceColumns, ColumnInfo[] cachedColumns, AlterOptions options)
		{
			if (sourceColumns == null || cachedColumns == null)
			{
				return false;
			}
			TableSynchronizer.SchemaDiff diff = this.CompareColumns(sourceColumns, cachedColumns, options);
			bool result = false;
			foreach (ColumnInfo column in diff.AddedColumns)
			{
				if (this.Logger != null)
				{
					this.Logger.g(CacheProvider.auf, "", "[ |Q-Id]\t{1}|{2}] Column [{0}] can't be found in the cache.", new string[]
					{
						column.HD(),
						"META",
						"Cache "
					}, "META", "Cache ");
				}
				// A new source column without options.L(2) aborts the whole sync with a
				// schema-modified error.
				if (!options.L(2))
				{
					throw ErrorFactory.h("", "Unable to cache data. The table schema has been modified.", new object[0]);
				}
				try
				{
					this.AddColumn(table, column, options.v);
					if (this.Logger != null)
					{
						this.Logger.g(CacheProvider.auf, "", "[ |Q-Id]\t{1}|{2}] The column [{0}] has been added to the schema.", new string[]
						{
							column.HD(),
							"META",
							"Schema"
						}, "META", "Schema");
					}
					result = true;
				}
				catch (Exception ex)
				{
					if (this.Logger != null)
					{
						this.Logger.g(CacheProvider.aud, "", "[ |Q-Id]\t[{2}|{3}] Unable to add the column [{0}] to the schema. {1}", new string[]
						{
							column.HD(),
							KeywordHelper.WA(ex),
							"META",
							"Schema"
						}, "META", "Schema");
					}
					throw;
				}
			}
			ColumnChange[] changes = diff.ModifiedColumns;
			for (int i = 0; i < changes.Length; i++)
			{
				ColumnChange change = changes[i];
				if (change.W(4))
				{
					if (this.Logger != null)
					{
						this.Logger.g(CacheProvider.auf, "", "[ |Q-Id]\t[{2}|{3}] Column name [{0}] does not match the name [{1}] found in the cache.", new string[]
						{
							change.q.HD(),
							change.n.X(),
							"META",
							"Cache "
						}, "META", "Cache ");
					}
					// Renaming requires options.L(8). The continue also skips the type and size
					// checks for the same column.
					if (!options.L(8))
					{
						if (this.Logger != null)
						{
							this.Logger.g(CacheProvider.aue, "", "[ |Q-Id]\t[{1}|{2}] Skip the rename operation for column [{0}].", new string[]
							{
								change.n.X(),
								"META",
								"Schema"
							}, "META", "Schema");
						}
						continue;
					}
					try
					{
						this.RenameColumn(table, change.n, change.q);
						if (this.Logger != null)
						{
							this.Logger.g(CacheProvider.auf, "", "[ |Q-Id]\t[{1}|{2}] The column [{0}] has been modify from the schema.", new string[]
							{
								change.q.HD(),
								"META",
								"Schema"
							}, "META", "Schema");
						}
						result = true;
					}
					catch (Exception ex)
					{
						if (this.Logger != null)
						{
							this.Logger.g(CacheProvider.aud, "", "[ |Q-Id]\t[{2}|{3}] Unable to modify the column [{0}] from the schema. {1}", new string[]
							{
								change.q.HD(),
								KeywordHelper.WA(ex),
								"META",
								"Schema"
							}, "META", "Schema");
						}
						throw;
					}
				}
				// The type check comes first. A size change, flag 1, is applied only when no type
				// change is flagged. The type and size branches both call ChangeColumnType and are
				// gated by options.L(32) and options.L(16) respectively.
				if (change.W(2))
				{
					if (this.Logger != null)
					{
						this.Logger.g(CacheProvider.auf, "", "[ |Q-Id]\t[{2}|{3}] Column [{0}] data type ({1}) mismatches to the data type found in the cache ({2}).", new string[]
						{
							change.q.HD(),
							change.q.b() + "",
							change.n.b() + "",
							"META",
							"Cache "
						}, "META", "Cache ");
					}
					if (!options.L(32))
					{
						if (this.Logger != null)
						{
							this.Logger.g(CacheProvider.aue, "", "[ |Q-Id]\t[{1}|{2}] Skip the data type alteration for column [{0}].", new string[]
							{
								change.n.X(),
								"META",
								"Schema"
							}, "META", "Schema");
						}
					}
					else
					{
						try
						{
							this.ChangeColumnType(table, change.n, change.q, options.v);
							if (this.Logger != null)
							{
								this.Logger.g(CacheProvider.auf, "", "[ |Q-Id]\t[{1}|{2}] The column [{0}] data type has been modified from the schema.", new string[]
								{
									change.q.HD(),
									"META",
									"Schema"
								}, "META", "Schema");
							}
							result = true;
						}
						catch (Exception ex)
						{
							if (this.Logger != null)
							{
								this.Logger.g(CacheProvider.aud, "", "[ |Q-Id]\t[{2}|{3}] Unable to modify the column [{0}] data type from the schema. {1}", new string[]
								{
									change.q.HD(),
									KeywordHelper.WA(ex),
									"META",
									"Schema"
								}, "META", "Schema");
							}
							throw;
						}
					}
				}
				else if (change.W(1))
				{
					if (this.Logger != null)
					{
						this.Logger.g(CacheProvider.aue, "", "[ |Q-Id]\t[{3}|{4}] Column [{0}] size ({1}) mismatches the column size found in the cache ({2}).", new string[]
						{
							change.q.HD(),
							change.q.L() + "",
							change.n.L() + "",
							"META",
							"Cache "
						}, "META", "Cache ");
					}
					if (!options.L(16))
					{
						if (this.Logger != null)
						{
							this.Logger.g(CacheProvider.aue, "", "[ |Q-Id]\t[{1}|{2}] Skip the column size alteration for column [{0}].", new string[]
							{
								change.n.X(),
								"META",
								"Schema"
							}, "META", "Schema");
						}
					}
					else
					{
						try
						{
							this.ChangeColumnType(table, change.n, change.q, options.v);
							if (this.Logger != null)
							{
								this.Logger.g(CacheProvider.auf, "", "[ |Q-Id]\t[{1}|{2}] The column [{0}] size has been modify from the schema.", new string[]
								{
									change.q.HD(),
									"META",
									"Schema"
								}, "META", "Schema");
							}
							result = true;
						}
						catch (Exception ex)
						{
							if (this.Logger != null)
							{
								this.Logger.g(CacheProvider.aud, "", "[ |Q-Id]\t[{2}|{3}] Unable to modify the column [{0}] size from the schema. {1}", new string[]
								{
									change.q.HD(),
									KeywordHelper.WA(ex),
									"META",
									"Schema"
								}, "META", "Schema");
							}
							throw;
						}
					}
				}
			}
			foreach (ColumnInfo droppedColumn in diff.DroppedColumns)
			{
				if (this.Logger != null)
				{
					this.Logger.g(CacheProvider.auf, "", "[ |Q-Id]\t[{1}|{2}] Column [{0}] in the cache can't be found from the schema.", new string[]
					{
						droppedColumn.X(),
						"META",
						"Schema"
					}, "META", "Schema");
				}
				// Cached columns with no source match are dropped only when options.L(4) is set.
				// Otherwise each one is just logged and kept.
				if (!options.L(4))
				{
					if (this.Logger != null)
					{
						this.Logger.g(CacheProvider.aue, "", "[ |Q-Id]\t[{1}|{2}] Skip the drop column operation for column [{0}].", new string[]
						{
							droppedColumn.X(),
							"META",
							"Schema"
						}, "META", "Schema");
					}
				}
				else
				{
					try
					{
						this.DropColumn(table, droppedColumn);
						if (this.Logger != null)
						{
							this.Logger.g(CacheProvider.auf, "", "[ |Q-Id]\t[{1}|{2}] The column [{0}] has been drop from the schema.", new string[]
							{
								droppedColumn.HD(),
								"META",
								"Schema"
							}, "META", "Schema");
						}
					}
					catch (Exception ex)
					{
						if (this.Logger != null)
						{
							this.Logger.g(CacheProvider.aud, "", "[ |Q-Id]\t[{2}|{3}] Unable to drop the column [{0}] from the schema. {1}", new string[]
							{
								droppedColumn.HD(),
								KeywordHelper.WA(ex),
								"META",
								"Schema"
							}, "META", "Schema");
						}
						throw;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Follows the same steps as CreateTable for a single column. The column has bpt set and
		/// its type 16 size scaled by sizeFactor, and it is sent as an ALTER TABLE add through the
		/// "Sqlite" renderer.
		/// </summary>
		protected internal virtual void AddColumn(ClientInfo table, ColumnInfo column, int sizeFactor)
		{
			if (table == null || column == null)
			{
				throw new Exception("Lack of table name or the column information for adding column.");
			}
			ColumnList<CacheColumn> columnList = new ColumnList<CacheColumn>();
			CacheColumn cacheColumn = ColumnFactory.X(column);
			cacheColumn.bpt = true;
			if (column.b() == 16)
			{
				cacheColumn.V = string.Concat(column.L() * sizeFactor);
			}
			columnList.Add(cacheColumn);
			AddSpec spec = new AddSpec(columnList, false, false);
			AlterTableCommand command = new AlterTableCommand(false, spec);
			command.NQ(table);
			RequestSender sender = RequestSender.d("Sqlite");
			CommandRequest request = new CommandRequest(ParsedStatement.Parse(sender.df(command)), 1);
			TableSynchronizer.LogQuery(this.Logger, 4, request.L(), null);
			IDocumentContext context = null;
			IRowSet rowSet = null;
			try
			{
				context = this.Provider.Vm(request);
				rowSet = this.Provider.VI(context, new ColumnBinder(), 0);
			}
			finally
			{
				if (rowSet != null)
				{
					try
					{
						rowSet.CloseSource();
					}
					catch (Exception)
					{
					}
				}
				if (context != null)
				{
					try
					{
						context.Detach();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Builds the new definition from the source column but keeps the cached name in O, so only
		/// the type, size or scale changes.
		/// </summary>
		protected internal virtual void ChangeColumnType(ClientInfo table, ColumnInfo cachedColumn, ColumnInfo sourceColumn, int sizeFactor)
		{
			if (table == null || cachedColumn == null || sourceColumn == null)
			{
				throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
			}
			ColumnList<CacheColumn> columnList = new ColumnList<CacheColumn>();
			CacheColumn cacheColumn = ColumnFactory.X(sourceColumn);
			cacheColumn.O = cachedColumn.X();
			if (sourceColumn.b() == 16)
			{
				cacheColumn.V = string.Concat(sourceColumn.L() * sizeFactor);
			}
			else if (sourceColumn.b() == 7)
			{
				if (cachedColumn.n() > sourceColumn.n())
				{
					cacheColumn.V = string.Concat(cachedColumn.n());
				}
				if (cachedColumn.J() > sourceColumn.J())
				{
					cacheColumn.N = string.Concat(cachedColumn.J());
				}
			}
			columnList.Add(cacheColumn);
			ModifySpec spec = new ModifySpec(columnList);
			AlterTableCommand command = new AlterTableCommand((ServiceContext)null);
			command.NQ(table);
			command.v(spec);
			RequestSender sender = RequestSender.M();
			sender.f(command);
			CommandRequest request = new CommandRequest(ParsedStatement.Parse(sender.q()), 1);
			TableSynchronizer.LogQuery(this.Logger, 4, request.L(), null);
			IDocumentContext context = null;
			IRowSet rowSet = null;
			try
			{
				context = this.Provider.Vm(request);
				rowSet = this.Provider.VI(context, new ColumnBinder(), 0);
			}
			finally
			{
				if (rowSet != null)
				{
					try
					{
						rowSet.CloseSource();
					}
					catch (Exception)
					{
					}
				}
				if (context != null)
				{
					try
					{
						context.Detach();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Maps the cached name X() to the source display name HD(). This is the only DDL method
		/// here that does not pass its statement to LogQuery.
		/// </summary>
		protected internal virtual void RenameColumn(ClientInfo table, ColumnInfo cachedColumn, ColumnInfo sourceColumn)
		{
			if (table == null || cachedColumn == null || sourceColumn == null)
			{
				throw new Exception("Lack of the table name or the column information for changing column name.");
			}
			CommandNode oldName = new ColumnNode(cachedColumn.X());
			CommandNode newName = new ColumnNode(sourceColumn.HD());
			RenameSpec spec = new RenameSpec(oldName, newName);
			AlterTableCommand command = new AlterTableCommand((ServiceContext)null);
			command.NQ(table);
			command.v(spec);
			RequestSender sender = RequestSender.M();
			sender.f(command);
			CommandRequest request = new CommandRequest(ParsedStatement.Parse(sender.q()), 1);
			IDocumentContext context = null;
			IRowSet rowSet = null;
			try
			{
				context = this.Provider.Vm(request);
				rowSet = this.Provider.VI(context, new ColumnBinder(), 0);
			}
			finally
			{
				if (rowSet != null)
				{
					try
					{
						rowSet.CloseSource();
					}
					catch (Exception)
					{
					}
				}
				if (context != null)
				{
					try
					{
						context.Detach();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Only the cached name is needed. A null table, or a name for which KeywordHelper.Qk is
		/// true, throws before any statement is built.
		/// </summary>
		protected internal virtual void DropColumn(ClientInfo table, ColumnInfo column)
		{
			string columnName = column.X();
			if (table == null || KeywordHelper.Qk(columnName))
			{
				throw new Exception("Lack of the table name or the column name for dropping column.");
			}
			CacheColumn item = new CacheColumn();
			ColumnList<CacheColumn> columnList = new ColumnList<CacheColumn>();
			columnList.Add(item);
			item.O = columnName;
			DropSpec spec = new DropSpec(columnList, false);
			AlterTableCommand command = new AlterTableCommand(false, spec);
			command.NQ(table);
			RequestSender sender = RequestSender.d("Sqlite");
			CommandRequest request = new CommandRequest(ParsedStatement.Parse(sender.df(command)), 1);
			TableSynchronizer.LogQuery(this.Logger, 4, request.L(), null);
			IDocumentContext context = null;
			IRowSet rowSet = null;
			try
			{
				context = this.Provider.Vm(request);
				rowSet = this.Provider.VI(context, new ColumnBinder(), 0);
			}
			finally
			{
				if (rowSet != null)
				{
					try
					{
						rowSet.CloseSource();
					}
					catch (Exception)
					{
					}
				}
				if (context != null)
				{
					try
					{
						context.Detach();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Returns 2 only when the types differ, both belong to the same rank list, and the source
		/// type ranks later in that list. For example, source 11 against cached 10 gives 2 &gt; 1,
		/// so the result is 2. Source 10 against cached 11 gives 0, as do types from different
		/// lists.
		/// </summary>
		protected internal virtual int GetTypeCompatibility(ColumnInfo sourceColumn, ColumnInfo cachedColumn)
		{
			int sourceType = sourceColumn.b();
			int cachedType = cachedColumn.b();
			// The rank lists are built once per instance on first use.
			if (this.numericTypeOrder == null)
			{
				this.numericTypeOrder = new RowList<int>();
				this.numericTypeOrder.Add(2);
				this.numericTypeOrder.Add(10);
				this.numericTypeOrder.Add(11);
				this.numericTypeOrder.Add(12);
			}
			if (this.floatTypeOrder == null)
			{
				this.floatTypeOrder = new RowList<int>();
				this.floatTypeOrder.Add(15);
				this.floatTypeOrder.Add(8);
			}
			if (sourceType != cachedType)
			{
				if (this.numericTypeOrder.Contains(sourceType) && this.numericTypeOrder.Contains(cachedType))
				{
					if (this.IsHigherRank(sourceType, cachedType, this.numericTypeOrder))
					{
						return 2;
					}
				}
				else if (this.floatTypeOrder.Contains(sourceType) && this.floatTypeOrder.Contains(cachedType))
				{
					if (this.IsHigherRank(sourceType, cachedType, this.floatTypeOrder))
					{
						return 2;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns 1 only when the types are equal and the source needs more room. For type 16 the
		/// cached size is divided back by sizeFactor, so source 60 against cached 200 with factor 4
		/// compares 60 &gt; 50 and returns 1. A sizeFactor of 0 would raise DivideByZeroException.
		/// </summary>
		protected internal virtual int CheckSizeChange(ColumnInfo sourceColumn, ColumnInfo cachedColumn, int sizeFactor)
		{
			int sourceType = sourceColumn.b();
			int cachedType = cachedColumn.b();
			if (sourceType == cachedType)
			{
				int type = sourceType;
				if (type != 16)
				{
					if (type != 7)
					{
						if (type == 8 || type == 15)
						{
							if (sourceColumn.n() > cachedColumn.n())
							{
								return 1;
							}
						}
					}
					else if (sourceColumn.n() > cachedColumn.n() || sourceColumn.J() > cachedColumn.J())
					{
						return 1;
					}
				}
				else if (sourceColumn.L() > cachedColumn.L() / sizeFactor)
				{
					return 1;
				}
			}
			return 0;
		}

		/// <summary>
		/// The flags combine as 4 for a name mismatch, 2 for a type upgrade and 1 for a size
		/// growth. A renamed column that also grew gets 5.
		/// </summary>
		protected internal virtual ColumnChange CreateColumnChange(ColumnInfo sourceColumn, ColumnInfo cachedColumn, AlterOptions options)
		{
			int flags = 0;
			string name = sourceColumn.X();
			string displayName = sourceColumn.HD();
			string cachedName = cachedColumn.X();
			// A rename is flagged when the display name HD() differs from the cached name but the
			// name X() matches it. CompareColumns found the match through the X() fallback.
			if (!SchemaHelper.A(displayName, cachedName, options.H) && SchemaHelper.A(name, cachedName, options.H))
			{
				flags |= 4;
			}
			flags |= this.GetTypeCompatibility(sourceColumn, cachedColumn);
			flags |= this.CheckSizeChange(sourceColumn, cachedColumn, options.v);
			return new ColumnChange(sourceColumn, cachedColumn, flags);
		}

		protected internal void Log(int level, string id, string message, string[] args)
		{
			if (this.Logger != null)
			{
				this.Logger.e(level, id, message, args);
			}
		}

		/// <summary>
		/// Produces a string such as "p1='a',city='NULL'". Unnamed parameters are numbered by their
		/// position among all parameters, a null value becomes the quoted text NULL, and null
		/// parameters give an empty string.
		/// </summary>
		protected internal static string BuildAssignmentList(ColumnBinder parameters)
		{
			StringBuffer buffer = new StringBuffer();
			if (parameters != null)
			{
				int num = 1;
				RowValueEnumerator<ColumnValue> enumerator = parameters.M();
				try
				{
					while (enumerator.MoveNext())
					{
						ColumnValue parameter = enumerator.Current;
						if (buffer.L() > 0)
						{
							buffer.PC(",");
						}
						string name = (parameter.T() == null) ? ("p" + num) : parameter.T();
						string value = parameter.A();
						if (value == null)
						{
							value = "NULL";
						}
						buffer.PC(name).PC("=").PC("'").PC(value).PC("'");
						num++;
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
			return buffer.ToString();
		}

		/// <summary>
		/// Args are appended only when the assignment list is non-empty. Every caller in this class
		/// passes null parameters, so only the statement text is logged.
		/// </summary>
		protected internal static void LogQuery(ITraceSink sink, int level, ParsedStatement statement, ColumnBinder parameters)
		{
			if (sink != null && statement != null)
			{
				StringBuffer buffer = new StringBuffer();
				buffer.PC(StringFormatter.S("Executing cache query: [{0}]", new object[]
				{
					statement.GetSourceText()
				}));
				string text = TableSynchronizer.BuildAssignmentList(parameters);
				if (!KeywordHelper.Qk(text))
				{
					buffer.PC(" ").PC(StringFormatter.S("Args: [{0}].", new object[]
					{
						text
					}));
				}
				sink.s(level, "[ |Q-Id]\t[META|Cache ] ", buffer.ToString(), "META", "Cache ");
			}
		}

		/// <summary>
		/// Modes 1 and 2 become mode 3 when the table was created or truncated under this state and
		/// options.Q is clear. They also become mode 3 when no column reports QM(). All other modes
		/// pass through unchanged.
		/// </summary>
		private static int OptimizeWriteMode(ITraceSink sink, ClientInfo table, TableSynchronizer.SyncState state, int mode, AlterOptions options)
		{
			if (mode == 1 || mode == 2)
			{
				if ((state.TableCreated || state.TableTruncated) && !options.Q)
				{
					return 3;
				}
				bool hasKey = false;
				foreach (ColumnInfo column in state.Columns)
				{
					if (column.QM())
					{
						hasKey = true;
						break;
					}
				}
				if (!hasKey)
				{
					if (sink != null)
					{
						sink.s(CacheProvider.auf, "[ |Q-Id]\t[SQL |Transc] ", "Optimize the action to Insert Only since there's no primary key found in the table '" + table.X('[', ']') + "'", "SQL ", "Transc");
					}
					return 3;
				}
			}
			return mode;
		}

		/// <summary>
		/// Each source column is looked up by display name HD() first and then by name X(). The
		/// cached columns that remain unmatched become DroppedColumns. Only changes with non-zero
		/// flags are kept.
		/// </summary>
		private TableSynchronizer.SchemaDiff CompareColumns(ColumnInfo[] sourceColumns, ColumnInfo[] cachedColumns, AlterOptions options)
		{
			RowList<ColumnInfo> addedColumns = new RowList<ColumnInfo>();
			RowList<ColumnChange> changes = new RowList<ColumnChange>();
			ColumnSet remaining = new ColumnSet(cachedColumns);
			foreach (ColumnInfo column in sourceColumns)
			{
				int index = SchemaHelper.q(cachedColumns, column.HD(), options.H);
				if (index == -1)
				{
					index = SchemaHelper.q(cachedColumns, column.X(), options.H);
				}
				if (index > -1)
				{
					ColumnInfo cachedColumn = cachedColumns[index];
					ColumnChange change = this.CreateColumnChange(column, cachedColumn, options);
					// If two source columns match the same cached column, both still yield
					// changes, but it is removed from remaining only once.
					remaining.c(cachedColumn);
					if (change.N > 0)
					{
						changes.Add(change);
					}
				}
				else
				{
					addedColumns.Add(column);
				}
			}
			return new TableSynchronizer.SchemaDiff
			{
				AddedColumns = addedColumns.J(),
				ModifiedColumns = changes.J(),
				DroppedColumns = remaining.L()
			};
		}

		/// <summary>
		/// With options.J(2) set, the mode selects the writer: 1 is temp-table merge, 2 is upsert,
		/// 3 is bulk insert, 4 is insert temp-table and 5 is bulk replace. Any other mode throws.
		/// Without J(2), options.J(4) selects SoftDeleteWriter whatever the mode, and having
		/// neither option throws.
		/// </summary>
		private BulkWriterBase CreateWriter(AlterOptions options, int mode)
		{
			BulkWriterBase result;
			if (options.J(2))
			{
				switch (mode)
				{
				case 1:
					result = new TempTableMergeWriter(this.Provider, this.Logger, this.BatchSize);
					break;
				case 2:
					result = new UpsertWriter(this.Provider, this.Logger, this.BatchSize);
					break;
				case 3:
					result = new BulkInsertWriter(this.Provider, this.Logger, this.BatchSize);
					break;
				case 4:
					result = new InsertTempTableWriter(this.Provider, this.Logger, this.BatchSize);
					break;
				case 5:
					result = new BulkReplaceWriter(this.Provider, this.Logger, this.BatchSize);
					break;
				default:
					throw new Exception("Unable the transfer rows because the 'Bulk Write Mode' is not supported.");
				}
			}
			else
			{
				if (!options.J(4))
				{
					throw new Exception("Unable the transfer rows because the 'Bulk Transfer Action' is not supported.");
				}
				result = new SoftDeleteWriter(this.Provider, this.Logger, this.BatchSize);
			}
			return result;
		}

		/// <summary>
		/// The mode 4 in-memory reconcile. It returns the source columns unchanged when the cache
		/// is empty or when options.J(1) and options.L(1) are not both set. It obeys the same L(2),
		/// L(8), L(32), L(16) and L(4) gates as AlterColumns.
		/// </summary>
		private ColumnInfo[] MergeColumns(ColumnInfo[] sourceColumns, ColumnInfo[] cachedColumns, AlterOptions options)
		{
			if (cachedColumns == null || cachedColumns.Length == 0)
			{
				return sourceColumns;
			}
			if (!options.J(1) || !options.L(1))
			{
				return sourceColumns;
			}
			TableSynchronizer.SchemaDiff diff = this.CompareColumns(sourceColumns, cachedColumns, options);
			ColumnSet columnSet = new ColumnSet(cachedColumns);
			foreach (ColumnInfo addedColumn in diff.AddedColumns)
			{
				if (!options.L(2))
				{
					throw ErrorFactory.h("", "Unable to cache data. The table schema has been modified.", new object[0]);
				}
				columnSet.h(addedColumn);
			}
			foreach (ColumnChange change in diff.ModifiedColumns)
			{
				if (change.W(4))
				{
					if (!options.L(8))
					{
						continue;
					}
					ColumnInfo column = change.n;
					int index = columnSet.k(column);
					if (index > -1)
					{
						columnSet.R(index, ColumnInfo.N(column, column.S(), column.M(), column.f(), column.d(), column.Hw(), column.X(), column.HD(), column.b(), column.v(), column.L(), column.n(), column.J(), column.R(), column.O(), column.Z(), column.QS(), column.QQ(), column.QM(), column.QY(), column.Qf(), column.Qd()));
					}
				}
				// For the replacement entry, type 16 sizes are scaled by options.v, mirroring the
				// stored size that CreateTable writes.
				int size;
				if (change.q.b() == 16)
				{
					size = change.q.L() * options.v;
				}
				else
				{
					size = change.q.L();
				}
				// A type change rebuilds the cached entry with the source type, size, precision
				// and scale, and keeps every other cached field. A size-only change replaces just
				// the size.
				if (change.W(2))
				{
					if (options.L(32))
					{
						ColumnInfo column = change.n;
						int index = columnSet.k(column);
						if (index > -1)
						{
							columnSet.R(index, ColumnInfo.N(column, column.S(), column.M(), column.f(), column.d(), column.Hw(), column.X(), column.HD(), change.q.b(), change.q.v(), size, change.q.n(), change.q.J(), column.R(), column.O(), column.Z(), column.QS(), column.QQ(), column.QM(), column.QY(), column.Qf(), column.Qd()));
						}
					}
				}
				else if (change.W(1) && options.L(16))
				{
					ColumnInfo column = change.n;
					int index = columnSet.k(column);
					if (index > -1)
					{
						columnSet.R(index, ColumnInfo.N(column, column.S(), column.M(), column.f(), column.d(), column.Hw(), column.X(), column.HD(), column.b(), column.v(), size, column.n(), column.J(), column.R(), column.O(), column.Z(), column.QS(), column.QQ(), column.QM(), column.QY(), column.Qf(), column.Qd()));
					}
				}
			}
			foreach (ColumnInfo droppedColumn in diff.DroppedColumns)
			{
				if (options.L(4))
				{
					columnSet.c(droppedColumn);
				}
			}
			return columnSet.L();
		}

		/// <summary>
		/// Compares positions in the rank list. A value that is absent has index -1, which ranks
		/// below every listed value.
		/// </summary>
		private bool IsHigherRank(int first, int second, RowList<int> order)
		{
			int firstIndex = order.IndexOf(first);
			int secondIndex = order.IndexOf(second);
			return firstIndex > secondIndex;
		}

		/// <summary>
		/// Supplies schema reads, capability checks through R(), statement execution, and the
		/// column mapping.
		/// </summary>
		protected internal CacheProvider Provider;

		/// <summary>
		/// May be null. Every logging path here checks it first.
		/// </summary>
		protected internal ITraceSink Logger;

		/// <summary>
		/// Passed unchanged to every writer created.
		/// </summary>
		protected internal int BatchSize;

		/// <summary>
		/// Null between syncs unless options.I kept it alive. Synchronize creates it.
		/// </summary>
		protected internal TableSynchronizer.SyncState State;

		private int defaultWriteMode;

		/// <summary>
		/// 0 means no override is set. See GetWriteMode.
		/// </summary>
		private int writeMode;

		/// <summary>
		/// Forwarded to each writer through y(bool).
		/// </summary>
		private bool verbose;

		/// <summary>
		/// Lazily built rank lists used by GetTypeCompatibility. A later position means a higher
		/// rank.
		/// </summary>
		private RowList<int> numericTypeOrder;

		private RowList<int> floatTypeOrder;

		/// <summary>
		/// Per-sync state shared by Synchronize, PrepareColumns, TruncateTable, ExecuteBulkTransfer
		/// and OptimizeWriteMode.
		/// </summary>
		internal sealed class SyncState
		{
			public SyncState()
			{
				this.BackupTable = null;
				this.Columns = null;
				this.ColumnMap = null;
				this.TableExists = false;
				this.TableCreated = false;
				this.TableTruncated = false;
			}

			/// <summary>
			/// Set when a drop-and-recreate or a truncate is preceded by a backup. It receives O on
			/// success and Co on transfer failure.
			/// </summary>
			public TableBackup BackupTable;

			public ColumnInfo[] Columns;

			/// <summary>
			/// Aligned with the source columns, with values that index Columns or are -1.
			/// </summary>
			public int[] ColumnMap;

			public bool TableExists;

			/// <summary>
			/// Either flag tells OptimizeWriteMode and the truncation check that the table was
			/// emptied or created under this state.
			/// </summary>
			public bool TableCreated;

			public bool TableTruncated;
		}

		/// <summary>
		/// Output of CompareColumns: new source columns, cached columns without a match, and
		/// matched pairs with non-zero change flags.
		/// </summary>
		internal sealed class SchemaDiff
		{
			public ColumnInfo[] AddedColumns;

			public ColumnInfo[] DroppedColumns;

			public ColumnChange[] ModifiedColumns;
		}
	}
}

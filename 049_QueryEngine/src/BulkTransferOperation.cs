/*
 * Copies rows from a source reader into a cache table, first bringing the table's schema in line
 * with the source columns and then handing the rows to a writer chosen by a numeric write mode.
 * TransferRows keeps a TableState across calls, resolves the column list through ResolveColumns
 * when none is held yet or options.B(1) is set, rebuilds the column index mapping on every call,
 * and runs TransferBatch when options.h > 1. ResolveColumns decides whether to reuse, create,
 * drop, back up or alter the table, using the history-column check and the provider's DDL
 * capability codes. TransferBatch may truncate, runs the chosen writer, replays duplicate-key rows
 * through a second writer, commits when options.y is set, and restores any backup if anything
 * throws. The schema helpers each build a statement, print it to SQL, log it and execute it
 * through Provider, then close the reader and handle while ignoring close errors.
 */
using System;

namespace QueryEngine
{
	internal class BulkTransferOperation : BulkOperationBase2
	{
		/// <summary>
		/// Connection used for every schema lookup, DDL statement, commit and writer created here.
		/// </summary>
		protected internal RealDbConnectionBase Provider;
		protected internal ILogSink Logger;
		/// <summary>
		/// Passed unchanged to every writer that CreateWriter builds.
		/// </summary>
		protected internal int BatchSize;
		/// <summary>
		/// Per-table state shared between batches. TransferRows creates it lazily and sets it back
		/// to null when options.fjo is false.
		/// </summary>
		protected internal BulkTransferOperation.TableState State;
		private int bulkWriteMode;
		/// <summary>
		/// Zero means no override, so EffectiveWriteMode falls back to bulkWriteMode.
		/// </summary>
		private int overrideWriteMode;
		/// <summary>
		/// Passed to each writer through SetEnabled before it executes.
		/// </summary>
		private bool enabled;
		/// <summary>
		/// Filled lazily by CompareColumnTypes; a later position in the list counts as a wider
		/// type.
		/// </summary>
		private TypedList<int> integerTypeOrder;
		private TypedList<int> decimalTypeOrder;

		/// <summary>
		/// Uses write mode 1 when no mode is given.
		/// </summary>
		public BulkTransferOperation(RealDbConnectionBase provider, ILogSink logger, int batchSize) : this(provider, logger, batchSize, 1)
		{
		}

		public BulkTransferOperation(RealDbConnectionBase provider, ILogSink logger, int batchSize, int writeMode)
		{
			Provider = provider;
			Logger = logger;
			BatchSize = batchSize;
			bulkWriteMode = writeMode;
			overrideWriteMode = 0;
			State = null;
			enabled = true;
		}

		public void SetEnabled(bool value)
		{
			enabled = value;
		}

		/// <summary>
		/// For example, constructing with mode 2 and then calling SetOverrideMode(4) gives 4, and
		/// SetOverrideMode(0) brings back 2.
		/// </summary>
		public int EffectiveWriteMode()
		{
			if (overrideWriteMode == 0)
			{
				return bulkWriteMode;
			}
			return overrideWriteMode;
		}

		public void SetOverrideMode(int mode)
		{
			overrideWriteMode = mode;
		}

		public virtual void OnBeginTable(QueryField table)
		{
		}

		public virtual void OnEndTable(QueryField table)
		{
		}

		/// <summary>
		/// Returns an empty AlterResult unless options.h &gt; 1 makes it run TransferBatch.
		/// </summary>
		public virtual AlterResult TransferRows(DbConnection2 source, QueryField table, AlterOptions options)
		{
			if (State == null)
			{
				State = new BulkTransferOperation.TableState();
			}
			AlterResult result = new AlterResult();
			// Columns are resolved again, including any schema DDL, only when none are held yet or
			// options.B(1) is set. Otherwise the resolved list from an earlier call is reused.
			if (State.Columns == null || options.B(1))
			{
				ColumnMetadata[] columns = source.HK();
				// With options.fjx and options.g both set, the source column whose display name
				// matches options.fjz under StringUtil.Qn is left out. The new array is sized one
				// slot shorter than the source list.
				if (options.fjx && options.g)
				{
					ColumnMetadata[] filtered = new ColumnMetadata[columns.Length - 1];
					int count = 0;
					for (int i = 0; i < columns.Length; i++)
					{
						if (!StringUtil.Qn(columns[i].GetDisplayName(), options.fjz))
						{
							filtered[count++] = columns[i];
						}
					}
					columns = filtered;
				}
				State.Columns = ResolveColumns(State, table, columns, options);
			}
			// The mapping is rebuilt on every call from a fresh source.HK(), even when the column
			// list was reused.
			State.ColumnIndexes = Provider.BuildColumnMapping(source.HK(), State.Columns, options);
			if (options.h > 1)
			{
				result = TransferBatch(source, table, options);
			}
			// When options.fjo is set, State survives into the next call, keeping flags such as
			// Truncated and TableCreated. When it is not set, any backup table is dropped and the
			// next call starts from scratch.
			if (!options.fjo)
			{
				if (State.Backup != null)
				{
					State.Backup.DropBackupTable(table);
					State.Backup = null;
				}
				State = null;
			}
			return result;
		}

		protected internal virtual AlterResult TransferBatch(DbConnection2 source, QueryField table, AlterOptions options)
		{
			int writeMode = EffectiveWriteMode();
			// Truncation is skipped in mode 4, for a table created in this pass and for a table an
			// earlier batch already truncated, so rows written by earlier batches are kept.
			if (writeMode != 4 && options.n(1) && State.TableExists && !State.TableCreated && !State.Truncated)
			{
				TruncateTable(State, table, options);
			}
			try
			{
				// The write mode is refined from the table state only when options.B(2) is set and
				// options.fjv is 0.
				if (options.B(2) && options.fjv == 0)
				{
					writeMode = ResolveWriteMode(Logger, table, State, writeMode, options);
				}
				BulkOperationBase writer = CreateWriter(options, writeMode);
				writer.SetMapping(this);
				writer.SetEnabled(enabled);
				AlterResult result = writer.Execute(source, table, State.Columns, State.ColumnIndexes, options);
				// Rows the writer reported as duplicate keys are written a second time below
				// through an update or insert writer.
				SynchronizedTable<string, object> duplicateKeys = writer.GetDuplicateKeys();
				if (duplicateKeys != null && duplicateKeys.GetCount() > 0)
				{
					long started = Clock.O();
					bool hasRows = false;
					TypedList<ColumnMetadata> mapped = new TypedList<ColumnMetadata>();
					// Keeps only the mapped columns, in mapping order. For example, ColumnIndexes
					// {2, -1, 0} gives [Columns[2], Columns[0]].
					for (int i = 0; i < State.ColumnIndexes.Length; i++)
					{
						if (State.ColumnIndexes[i] != -1)
						{
							mapped.Add(State.Columns[State.ColumnIndexes[i]]);
						}
					}
					ColumnMetadata[] resultColumns = new ColumnMetadata[mapped.CountItems()];
					for (int i = 0; i < mapped.CountItems(); i++)
					{
						resultColumns[i] = mapped.GetAt(i);
					}
					InMemoryResultSet duplicates = new InMemoryResultSet(resultColumns);
					// Only values stored as object[] become rows, and other values are skipped.
					// With no such rows, no update writer is created.
					foreach (object row in duplicateKeys.Values)
					{
						if (row is object[])
						{
							duplicates.AddRow((object[])row);
							hasRows = true;
						}
					}
					if (hasRows)
					{
						if (Logger != null)
						{
							Logger.LogDetail(RealDbConnectionBase.WarningLogLevel, "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", "Begin updating duplicate rows.", "SQL ", "Bulk  ");
						}
						QueryOptions queryOptions = Provider.GetConnectionOptions();
						BulkOperationBase updater;
						// Uses mode 5 when options.fjv is not 3 and StringUtil.QI matches "UPDATE"
						// against the connection's Keys. Otherwise the duplicates go through the
						// mode 3 writer.
						if (options.fjv != 3 && StringUtil.QI(queryOptions.Keys, "UPDATE"))
						{
							updater = CreateWriter(options, 5);
						}
						else
						{
							updater = CreateWriter(options, 3);
						}
						updater.SetMapping(this);
						updater.SetEnabled(enabled);
						updater.Execute(duplicates, table, State.Columns, State.ColumnIndexes, options);
					}
					long finished = Clock.O();
					if (Logger != null)
					{
						Logger.LogDetail(RealDbConnectionBase.WarningLogLevel, "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", "Completed updating Duplicate Rows. Elapsed time: " + (finished - started) + "ms", "SQL ", "Bulk  ");
					}
				}
				if (options.y)
				{
					try
					{
						// A failed commit is logged and rethrown, so it reaches the outer catch
						// and triggers the backup restore.
						Provider.CommitTransaction();
					}
					catch (Exception ex)
					{
						if (Logger != null)
						{
							Logger.LogDetail(RealDbConnectionBase.WarningLogLevel, "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", "Commit the cleanup actions is failed. Error:" + StringUtil.vb(ex), "SQL ", "Bulk  ");
						}
						throw;
					}
				}
				return result;
			}
			catch (Exception)
			{
				// Any failure in the writers or the commit restores the table from a backup taken
				// earlier in this pass. The Backup reference stays in State afterwards.
				if (State.Backup != null)
				{
					State.Backup.RestoreBackup(table);
				}
				throw;
			}
		}

		/// <summary>
		/// Returns the column list the writers should use for the table, creating or changing the
		/// table when options and provider capabilities allow it.
		/// </summary>
		protected internal virtual ColumnMetadata[] ResolveColumns(BulkTransferOperation.TableState state, QueryField table, ColumnMetadata[] columns, AlterOptions options)
		{
			ColumnMetadata[] existing;
			try
			{
				// Any error while reading the cache's columns is treated the same as a missing
				// table.
				existing = Provider.GetColumns(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
			}
			catch (Exception)
			{
				existing = null;
			}
			bool exists;
			// History mode drops and recreates the table only when options.fjq and options.n(1)
			// are both unset.
			bool dropForHistory = options.f && !options.fjq && !options.n(1);
			if (options.f)
			{
				if (options.B(4))
				{
					// Side effect on options: with options.B(4), options.A is set to the first
					// source column's display name.
					options.A = columns[0].GetDisplayName();
				}
				exists = existing != null && existing.Length > 0;
				bool historyColumns = exists && HasHistoryColumns(existing);
				// Every branch of the history path returns or throws. An existing history table is
				// reused as is, a non-history table throws unless it is being dropped, and a
				// dropped or missing table is created from the source columns.
				if (exists)
				{
					if (historyColumns && !dropForHistory)
					{
						return existing;
					}
					if (!historyColumns && !dropForHistory)
					{
						throw new Exception("This table has been previously replicated with History Mode off. Set DropExisting to true to start using history mode.");
					}
					if (dropForHistory)
					{
						DropTable(table);
						CreateTable(table, columns, options);
						return columns;
					}
				}
				else
				{
					CreateTable(table, columns, options);
					return columns;
				}
			}
			// Reached only when options.f is unset. An existing table with history columns throws
			// here when options.fjq or options.n(1) is set.
			exists = existing != null && existing.Length > 0;
			bool incremental = !options.f && !options.fjq && !options.n(1);
			if (exists && HasHistoryColumns(existing) && !incremental)
			{
				throw new Exception("This table has been previously replicated with History Mode on. Set DropExisting to true to use Incremental Replication.");
			}
			// Mode 4 runs no DDL at all. The column list is merged in memory and TableExists
			// records what was found.
			if (EffectiveWriteMode() == 4)
			{
				state.TableExists = exists;
				return MergeColumnDefinitions(columns, existing, options);
			}
			// With options.q(1) on an existing table, options.O == 0 drops it when capability 4 is
			// available. Any other O backs it up instead. Both the drop and the backup mark the
			// table as missing, so it is recreated below.
			if (exists && options.q(1))
			{
				if (options.O == 0)
				{
					if (Provider.HasDdlCapability(4))
					{
						DropTable(table);
						exists = false;
					}
					else
					{
						Log(RealDbConnectionBase.WarningLogLevel, "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[Bulk  |Cache ] ", "Skipped table dropping operation.", (string[])null);
					}
				}
				else
				{
					if (State.Backup == null)
					{
						state.Backup = new TableBackupRecorder(Provider, Logger);
					}
					Log(4, "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[Bulk  |Cache ] ", "Backup the table '{0}'", new string[] { table.GetQualifiedName() });
					state.Backup.CreateBackup(table);
					exists = false;
				}
			}
			bool changed = false;
			// Altering needs capability 2 and creating needs capability 1. A skipped operation is
			// only logged, so the table may still not match the source.
			if (exists)
			{
				if (Provider.HasDdlCapability(2))
				{
					if (AlterColumns(table, columns, existing, options))
					{
						changed = true;
					}
				}
				else
				{
					Log(RealDbConnectionBase.WarningLogLevel, "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[Bulk  |Cache ] ", "Skipped table schema alteration operation.", (string[])null);
				}
			}
			else
			{
				if (Provider.HasDdlCapability(1))
				{
					table = CreateTable(table, columns, options);
					changed = true;
					exists = true;
					// TableCreated later makes TransferBatch skip truncation and lets
					// ResolveWriteMode switch to insert-only.
					state.TableCreated = true;
				}
				else
				{
					Log(RealDbConnectionBase.WarningLogLevel, "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[Bulk  |Cache ] ", "Skipped table creation operation.", (string[])null);
				}
			}
			state.TableExists = exists;
			if (changed)
			{
				// After DDL the columns are read back, so the returned metadata is the cache's own
				// view of the table.
				existing = Provider.GetColumns(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
			}
			if (existing == null || existing.Length == 0)
			{
				// Without create capability, the normalized source columns stand in for an
				// unreadable table. With create capability, an empty result throws.
				if (!Provider.HasDdlCapability(1) && columns != null && columns.Length > 0)
				{
					return NormalizeColumns(columns);
				}
				throw new Exception(StringUtil.mw("Unable to retrieve the column information of '{0}' table from '{1}' cache provider.", new string[] { table.GetColumnName(), Provider.GetProviderName() }));
			}
			return existing;
		}

		/// <summary>
		/// Only a successful statement sets Truncated, which makes later batches that share this
		/// state skip truncation. When options.O is nonzero, a backup is taken before truncating so
		/// a failed transfer can restore the rows.
		/// </summary>
		protected internal void TruncateTable(BulkTransferOperation.TableState state, QueryField table, AlterOptions options)
		{
			if (options.O != 0)
			{
				if (state.Backup == null)
				{
					state.Backup = new TableBackupWriter(Provider, Logger);
				}
				Log(4, "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[Bulk  |Cache ] ", "Backup the table '{0}'", new string[] { table.GetQualifiedName() });
				state.Backup.CreateBackup(table);
				Log(4, "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[Bulk  |Cache ] ", "Truncate the table '{0}'.", new string[] { table.GetQualifiedName() });
			}
			try
			{
				SqlStatements.ExecuteTableStatement(Provider, table);
				state.Truncated = true;
			}
			catch (Exception)
			{
				Log(4, "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[Bulk  |Cache ] ", "Unable to truncate the table '{0}'.", new string[] { table.GetQualifiedName() });
				// The failure is logged and rethrown to the caller.
				throw;
			}
		}

		/// <summary>
		/// Throws when the table is null or there are no columns. On success it returns the same
		/// table object it was given.
		/// </summary>
		protected internal virtual QueryField CreateTable(QueryField table, ColumnMetadata[] columns, AlterOptions options)
		{
			if (table == null || columns == null || columns.Length < 1)
			{
				throw new Exception("Lack of table name or the column information for creating table.");
			}
			ColumnList<ColumnDefinition2> definitions = new ColumnList<ColumnDefinition2>();
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnMetadata column = columns[i];
				ColumnDefinition2 definition = TableHelper.ReadColumnInfo(column);
				definition.fez = true;
				// Type 16 columns get their length scaled by options.s; for example, 50 with s = 4
				// gives 200, while -1 (unbounded) gives int.MaxValue. CompareColumnSize divides by
				// the same factor.
				if (columns[i].GetPrecision() == 16)
				{
					if (columns[i].GetMaxLength() == -1)
					{
						definition.o = int.MaxValue.ToString();
					}
					else
					{
						definition.o = (columns[i].GetMaxLength() * options.s).ToString();
					}
				}
				// For columns whose isUnsigned facet holds: when connection options have Trace
				// set, the SQL type is converted with ToUnsignedSqlType. Otherwise the precision
				// code is promoted to another type and its length is cleared.
				if (StringUtil.QX(column.GetFacetValue("isUnsigned"), false))
				{
					if (Provider.GetConnectionOptions().Trace)
					{
						definition.fey = SqlStatements.ToUnsignedSqlType(definition.fey);
					}
					else
					{
						int typeCode = SqlStatements.PromoteUnsignedCode(column.GetPrecision());
						definition.fey = DataTypeMapper.n(typeCode);
						definition.o = "";
					}
				}
				// This facet is applied last, so it overrides the type chosen by the unsigned
				// handling above.
				if (column.GetFacetValue("RealDbDataSourceDataType") != null)
				{
					definition.fey = column.GetFacetValue("RealDbDataSourceDataType");
				}
				if (options.k == 1)
				{
					definition.G = false;
				}
				definitions.Add(definition);
			}
			CreateTableStatement2 statement = new CreateTableStatement2((SqlDialect2)null);
			statement.xr(table);
			statement.SetColumns(definitions);
			// Printed with the "Sqlite" printer through MW, while DropTable, AlterColumn and
			// RenameColumn print through FormulaPrinter.C().
			FormulaPrinter printer = FormulaPrinter.B("Sqlite");
			SessionContext context = new SessionContext(SqlText.g(printer.MW(statement)), 1);
			LogCommand(Logger, 4, context.GetSession(), (DataValueCollection)null);
			ConnectionHandle handle = null;
			DbConnection2 reader = null;
			try
			{
				handle = Provider.CreateQueryExecutor(context);
				reader = Provider.ExecuteQuery(handle, new DataValueCollection(), 0);
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.HH();
					}
					catch (Exception)
					{
					}
				}
				if (handle != null)
				{
					try
					{
						handle.KU();
					}
					catch (Exception)
					{
					}
				}
			}
			return table;
		}

		/// <summary>
		/// Drops the whole table with the same execute-then-close pattern as CreateTable.
		/// </summary>
		protected internal virtual void DropTable(QueryField table)
		{
			DropStatement statement = new DropStatement((SqlDialect2)null);
			statement.xr(table);
			FormulaPrinter printer = FormulaPrinter.C();
			printer.g(statement);
			SessionContext context = new SessionContext(SqlText.g(printer.p()), 1);
			LogCommand(Logger, 4, context.GetSession(), (DataValueCollection)null);
			ConnectionHandle handle = null;
			DbConnection2 reader = null;
			try
			{
				handle = Provider.CreateQueryExecutor(context);
				reader = Provider.ExecuteQuery(handle, new DataValueCollection(), 0);
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.HH();
					}
					catch (Exception)
					{
					}
				}
				if (handle != null)
				{
					try
					{
						handle.KU();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Applies source/cache column differences as DDL, one column at a time. The first failed
		/// statement is logged and rethrown, leaving any earlier changes in place. Adds, renames
		/// and type or size changes set the returned flag.
		/// </summary>
		protected internal virtual bool AlterColumns(QueryField table, ColumnMetadata[] columns, ColumnMetadata[] existing, AlterOptions options)
		{
			if (columns == null || existing == null)
			{
				return false;
			}
			BulkTransferOperation.ColumnMatch match = MatchColumns(columns, existing, options);
			bool changed = false;
			// Source columns with no cache counterpart throw unless options.q(2) allows adding
			// them.
			foreach (ColumnMetadata column in match.UnmatchedColumns)
			{
				if (Logger != null)
				{
					Logger.LogListDetail(RealDbConnectionBase.InfoLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t{1}|{2}] Column [{0}] can't be found in the cache.", new string[] { column.GetTableName(), "META", "Cache " }, "META", "Cache ");
				}
				if (!options.q(2))
				{
					throw ErrorFactory.q("", "Unable to cache data. The table schema has been modified.", new object[0]);
				}
				try
				{
					AddColumn(table, column, options.s);
					if (Logger != null)
					{
						Logger.LogListDetail(RealDbConnectionBase.InfoLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t{1}|{2}] The column [{0}] has been added to the schema.", new string[] { column.GetTableName(), "META", "Schema" }, "META", "Schema");
					}
					changed = true;
				}
				catch (Exception ex)
				{
					if (Logger != null)
					{
						Logger.LogListDetail(RealDbConnectionBase.DefaultLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to add the column [{0}] to the schema. {1}", new string[] { column.GetTableName(), StringUtil.vb(ex), "META", "Schema" }, "META", "Schema");
					}
					throw;
				}
			}
			// Flag 4 marks a rename, 2 a wider type and 1 a larger size. A skipped rename skips
			// the type and size checks for that pair too, because of the continue. A type change
			// takes priority over a size change, and both are done with one AlterColumn call.
			foreach (ColumnPair pair in match.ColumnChanges)
			{
				if (pair.HasFlag(4))
				{
					if (Logger != null)
					{
						Logger.LogListDetail(RealDbConnectionBase.InfoLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Column name [{0}] does not match the name [{1}] found in the cache.", new string[] { pair.First.GetTableName(), pair.Second.GetDisplayName(), "META", "Cache " }, "META", "Cache ");
					}
					if (!options.q(8))
					{
						if (Logger != null)
						{
							Logger.LogListDetail(RealDbConnectionBase.WarningLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] Skip the rename operation for column [{0}].", new string[] { pair.Second.GetDisplayName(), "META", "Schema" }, "META", "Schema");
						}
						continue;
					}
					try
					{
						RenameColumn(table, pair.Second, pair.First);
						if (Logger != null)
						{
							Logger.LogListDetail(RealDbConnectionBase.InfoLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] The column [{0}] has been modify from the schema.", new string[] { pair.First.GetTableName(), "META", "Schema" }, "META", "Schema");
						}
						changed = true;
					}
					catch (Exception ex)
					{
						if (Logger != null)
						{
							Logger.LogListDetail(RealDbConnectionBase.DefaultLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to modify the column [{0}] from the schema. {1}", new string[] { pair.First.GetTableName(), StringUtil.vb(ex), "META", "Schema" }, "META", "Schema");
						}
						throw;
					}
				}
				if (pair.HasFlag(2))
				{
					if (Logger != null)
					{
						Logger.LogListDetail(RealDbConnectionBase.InfoLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Column [{0}] data type ({1}) mismatches to the data type found in the cache ({2}).", new string[] { pair.First.GetTableName(), pair.First.GetPrecision().ToString(), pair.Second.GetPrecision().ToString(), "META", "Cache " }, "META", "Cache ");
					}
					if (!options.q(32))
					{
						if (Logger != null)
						{
							Logger.LogListDetail(RealDbConnectionBase.WarningLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] Skip the data type alteration for column [{0}].", new string[] { pair.Second.GetDisplayName(), "META", "Schema" }, "META", "Schema");
						}
					}
					else
					{
						try
						{
							AlterColumn(table, pair.Second, pair.First, options.s);
							if (Logger != null)
							{
								Logger.LogListDetail(RealDbConnectionBase.InfoLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] The column [{0}] data type has been modified from the schema.", new string[] { pair.First.GetTableName(), "META", "Schema" }, "META", "Schema");
							}
							changed = true;
						}
						catch (Exception ex)
						{
							if (Logger != null)
							{
								Logger.LogListDetail(RealDbConnectionBase.DefaultLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to modify the column [{0}] data type from the schema. {1}", new string[] { pair.First.GetTableName(), StringUtil.vb(ex), "META", "Schema" }, "META", "Schema");
							}
							throw;
						}
					}
				}
				else if (pair.HasFlag(1))
				{
					if (Logger != null)
					{
						Logger.LogListDetail(RealDbConnectionBase.WarningLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{3}|{4}] Column [{0}] size ({1}) mismatches the column size found in the cache ({2}).", new string[] { pair.First.GetTableName(), pair.First.GetMaxLength().ToString(), pair.Second.GetMaxLength().ToString(), "META", "Cache " }, "META", "Cache ");
					}
					if (!options.q(16))
					{
						if (Logger != null)
						{
							Logger.LogListDetail(RealDbConnectionBase.WarningLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] Skip the column size alteration for column [{0}].", new string[] { pair.Second.GetDisplayName(), "META", "Schema" }, "META", "Schema");
						}
					}
					else
					{
						try
						{
							AlterColumn(table, pair.Second, pair.First, options.s);
							if (Logger != null)
							{
								Logger.LogListDetail(RealDbConnectionBase.InfoLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] The column [{0}] size has been modify from the schema.", new string[] { pair.First.GetTableName(), "META", "Schema" }, "META", "Schema");
							}
							changed = true;
						}
						catch (Exception ex)
						{
							if (Logger != null)
							{
								Logger.LogListDetail(RealDbConnectionBase.DefaultLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to modify the column [{0}] size from the schema. {1}", new string[] { pair.First.GetTableName(), StringUtil.vb(ex), "META", "Schema" }, "META", "Schema");
							}
							throw;
						}
					}
				}
			}
			// Cache columns that match no source column are dropped only with options.q(4).
			// Otherwise they are logged and kept.
			foreach (ColumnMetadata column in match.RemainingColumns)
			{
				if (Logger != null)
				{
					Logger.LogListDetail(RealDbConnectionBase.InfoLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] Column [{0}] in the cache can't be found from the schema.", new string[] { column.GetDisplayName(), "META", "Schema" }, "META", "Schema");
				}
				if (!options.q(4))
				{
					if (Logger != null)
					{
						Logger.LogListDetail(RealDbConnectionBase.WarningLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] Skip the drop column operation for column [{0}].", new string[] { column.GetDisplayName(), "META", "Schema" }, "META", "Schema");
					}
				}
				else
				{
					try
					{
						DropColumn(table, column);
						if (Logger != null)
						{
							Logger.LogListDetail(RealDbConnectionBase.InfoLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] The column [{0}] has been drop from the schema.", new string[] { column.GetTableName(), "META", "Schema" }, "META", "Schema");
						}
					}
					catch (Exception ex)
					{
						if (Logger != null)
						{
							Logger.LogListDetail(RealDbConnectionBase.DefaultLogLevel, "", "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to drop the column [{0}] from the schema. {1}", new string[] { column.GetTableName(), StringUtil.vb(ex), "META", "Schema" }, "META", "Schema");
						}
						throw;
					}
				}
			}
			return changed;
		}

		/// <summary>
		/// Scales type 16 lengths the same way CreateTable does, with -1 becoming int.MaxValue.
		/// </summary>
		protected internal virtual void AddColumn(QueryField table, ColumnMetadata column, int sizeMultiplier)
		{
			if (table == null || column == null)
			{
				throw new Exception("Lack of table name or the column information for adding column.");
			}
			ColumnList<ColumnDefinition2> definitions = new ColumnList<ColumnDefinition2>();
			ColumnDefinition2 definition = TableHelper.ReadColumnInfo(column);
			definition.fez = true;
			if (column.GetPrecision() == 16)
			{
				if (column.GetMaxLength() == -1)
				{
					definition.o = int.MaxValue.ToString();
				}
				else
				{
					definition.o = (column.GetMaxLength() * sizeMultiplier).ToString();
				}
			}
			definitions.Add(definition);
			ScanNode node = new ScanNode(definitions, false, false);
			AlterTableStatement2 statement = new AlterTableStatement2(false, (QueryNode)node);
			statement.xr(table);
			FormulaPrinter printer = FormulaPrinter.B("Sqlite");
			SessionContext context = new SessionContext(SqlText.g(printer.MW(statement)), 1);
			LogCommand(Logger, 4, context.GetSession(), (DataValueCollection)null);
			ConnectionHandle handle = null;
			DbConnection2 reader = null;
			try
			{
				handle = Provider.CreateQueryExecutor(context);
				reader = Provider.ExecuteQuery(handle, new DataValueCollection(), 0);
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.HH();
					}
					catch (Exception)
					{
					}
				}
				if (handle != null)
				{
					try
					{
						handle.KU();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// The definition comes from the source column but is applied under the cache column's
		/// display name. For type 7 it never shrinks: if the cache field size is 18 and the
		/// source's is 10, o becomes "18", and the store index is handled the same way.
		/// </summary>
		protected internal virtual void AlterColumn(QueryField table, ColumnMetadata existing, ColumnMetadata column, int sizeMultiplier)
		{
			if (table == null || existing == null || column == null)
			{
				throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
			}
			ColumnList<ColumnDefinition2> definitions = new ColumnList<ColumnDefinition2>();
			ColumnDefinition2 definition = TableHelper.ReadColumnInfo(column);
			definition.u = existing.GetDisplayName();
			if (column.GetPrecision() == 16)
			{
				definition.o = (column.GetMaxLength() * sizeMultiplier).ToString();
			}
			else if (column.GetPrecision() == 7)
			{
				if (existing.GetFieldSize() > column.GetFieldSize())
				{
					definition.o = existing.GetFieldSize().ToString();
				}
				if (existing.GetStoreIndex() > column.GetStoreIndex())
				{
					definition.i = existing.GetStoreIndex().ToString();
				}
			}
			definitions.Add(definition);
			OrderNode node = new OrderNode(definitions);
			AlterTableStatement2 statement = new AlterTableStatement2((SqlDialect2)null);
			statement.xr(table);
			statement.R(node);
			FormulaPrinter printer = FormulaPrinter.C();
			printer.g(statement);
			SessionContext context = new SessionContext(SqlText.g(printer.p()), 1);
			LogCommand(Logger, 4, context.GetSession(), (DataValueCollection)null);
			ConnectionHandle handle = null;
			DbConnection2 reader = null;
			try
			{
				handle = Provider.CreateQueryExecutor(context);
				reader = Provider.ExecuteQuery(handle, new DataValueCollection(), 0);
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.HH();
					}
					catch (Exception)
					{
					}
				}
				if (handle != null)
				{
					try
					{
						handle.KU();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// The old name is the cache column's display name and the new name is the source column's
		/// GetTableName(). Unlike the other helpers, it does not log the statement.
		/// </summary>
		protected internal virtual void RenameColumn(QueryField table, ColumnMetadata existing, ColumnMetadata column)
		{
			if (table == null || existing == null || column == null)
			{
				throw new Exception("Lack of the table name or the column information for changing column name.");
			}
			ColumnBase oldName = new ResultColumn(existing.GetDisplayName());
			ColumnBase newName = new ResultColumn(column.GetTableName());
			RenameColumnSpec spec = new RenameColumnSpec(oldName, newName);
			AlterTableStatement2 statement = new AlterTableStatement2((SqlDialect2)null);
			statement.xr(table);
			statement.R(spec);
			FormulaPrinter printer = FormulaPrinter.C();
			printer.g(statement);
			SessionContext context = new SessionContext(SqlText.g(printer.p()), 1);
			ConnectionHandle handle = null;
			DbConnection2 reader = null;
			try
			{
				handle = Provider.CreateQueryExecutor(context);
				reader = Provider.ExecuteQuery(handle, new DataValueCollection(), 0);
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.HH();
					}
					catch (Exception)
					{
					}
				}
				if (handle != null)
				{
					try
					{
						handle.KU();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Throws when the table is null or StringUtil.yv holds for the column's display name.
		/// </summary>
		protected internal virtual void DropColumn(QueryField table, ColumnMetadata column)
		{
			string columnName = column.GetDisplayName();
			if (table == null || StringUtil.yv(columnName))
			{
				throw new Exception("Lack of the table name or the column name for dropping column.");
			}
			ColumnDefinition2 definition = new ColumnDefinition2();
			ColumnList<ColumnDefinition2> definitions = new ColumnList<ColumnDefinition2>();
			definitions.Add(definition);
			definition.u = columnName;
			DropColumnSpec spec = new DropColumnSpec(definitions, false);
			AlterTableStatement2 statement = new AlterTableStatement2(false, (QueryNode)spec);
			statement.xr(table);
			FormulaPrinter printer = FormulaPrinter.B("Sqlite");
			SessionContext context = new SessionContext(SqlText.g(printer.MW(statement)), 1);
			LogCommand(Logger, 4, context.GetSession(), (DataValueCollection)null);
			ConnectionHandle handle = null;
			DbConnection2 reader = null;
			try
			{
				handle = Provider.CreateQueryExecutor(context);
				reader = Provider.ExecuteQuery(handle, new DataValueCollection(), 0);
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.HH();
					}
					catch (Exception)
					{
					}
				}
				if (handle != null)
				{
					try
					{
						handle.KU();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Returns 2 only when both type codes belong to the same list and the source sits later in
		/// it. Otherwise it returns 0. For example, source 11 and cache 10 give indexes 2 and 1, so
		/// the result is 2, while source 10 and cache 11 give 0. In the second list, source 8 over
		/// cache 15 gives 2.
		/// </summary>
		protected internal virtual int CompareColumnTypes(ColumnMetadata column, ColumnMetadata existing)
		{
			int sourceType = column.GetPrecision();
			int cacheType = existing.GetPrecision();
			if (integerTypeOrder == null)
			{
				integerTypeOrder = new TypedList<int>();
				integerTypeOrder.Add(2);
				integerTypeOrder.Add(10);
				integerTypeOrder.Add(11);
				integerTypeOrder.Add(12);
			}
			if (decimalTypeOrder == null)
			{
				decimalTypeOrder = new TypedList<int>();
				decimalTypeOrder.Add(15);
				decimalTypeOrder.Add(8);
			}
			if (sourceType != cacheType)
			{
				if (integerTypeOrder.Contains(sourceType) && integerTypeOrder.Contains(cacheType))
				{
					if (IsWider(sourceType, cacheType, integerTypeOrder))
					{
						return 2;
					}
				}
				else if (decimalTypeOrder.Contains(sourceType) && decimalTypeOrder.Contains(cacheType))
				{
					if (IsWider(sourceType, cacheType, decimalTypeOrder))
					{
						return 2;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns 1 only for equal type codes where the source needs more room. Type 16 cache
		/// lengths are stored already multiplied, so they are divided back: with multiplier 4, a
		/// cache length of 200 means 50, so a source length of 60 returns 1. A source length of -1
		/// never counts as larger.
		/// </summary>
		protected internal virtual int CompareColumnSize(ColumnMetadata column, ColumnMetadata existing, int sizeMultiplier)
		{
			int sourceType = column.GetPrecision();
			int cacheType = existing.GetPrecision();
			if (sourceType == cacheType)
			{
				switch (sourceType)
				{
					case 16:
						if (column.GetMaxLength() != -1 && column.GetMaxLength() > existing.GetMaxLength() / sizeMultiplier)
						{
							return 1;
						}
						break;
					case 7:
						if (column.GetFieldSize() > existing.GetFieldSize() || column.GetStoreIndex() > existing.GetStoreIndex())
						{
							return 1;
						}
						break;
					case 8:
					case 15:
						if (column.GetFieldSize() > existing.GetFieldSize())
						{
							return 1;
						}
						break;
				}
			}
			return 0;
		}

		/// <summary>
		/// Flag 4 is set when the source table name differs from the cache name but the display
		/// name matches it, using options.u for the comparison. Flags 2 and 1 never occur together,
		/// because the type check needs different codes and the size check needs equal ones.
		/// Possible results are therefore 0, 1, 2, 4, 5 or 6.
		/// </summary>
		protected internal virtual ColumnPair CreateColumnChange(ColumnMetadata column, ColumnMetadata existing, AlterOptions options)
		{
			int flags = 0;
			string displayName = column.GetDisplayName();
			string tableName = column.GetTableName();
			string cacheName = existing.GetDisplayName();
			if (!SqlStatements.ValuesMatch(tableName, cacheName, options.u) && SqlStatements.ValuesMatch(displayName, cacheName, options.u))
			{
				flags |= 4;
			}
			flags |= CompareColumnTypes(column, existing);
			flags |= CompareColumnSize(column, existing, options.s);
			return new ColumnPair(column, existing, flags);
		}

		/// <summary>
		/// Does nothing when no Logger is set.
		/// </summary>
		protected internal void Log(int level, string prefix, string format, string[] args)
		{
			if (Logger != null)
			{
				Logger.LogList(level, prefix, format, args);
			}
		}

		/// <summary>
		/// Unnamed values are numbered by their position among all values, and null text prints as
		/// NULL. For example, an unnamed 5 followed by an unnamed null gives "p1='5',p2='NULL'". A
		/// null collection gives an empty string.
		/// </summary>
		protected internal static string FormatParameters(DataValueCollection values)
		{
			TextBuilder builder = new TextBuilder();
			if (values != null)
			{
				int position = 1;
				ItemSequence<DataValue> items = values.n();
				try
				{
					while (items.MoveNext())
					{
						DataValue value = items.Current;
						if (builder.k() > 0)
						{
							builder.NV(",");
						}
						string name = value.GetName() == null ? "p" + position : value.GetName();
						string text = value.ToText();
						if (text == null)
						{
							text = "NULL";
						}
						builder.NV(name).NV("=").NV("'").NV(text).NV("'");
						position++;
					}
				}
				finally
				{
					if (items != null)
					{
						((IDisposable)items).Dispose();
					}
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// The Args part is appended only when FormatParameters returns text. The connection id
		/// comes from Provider, not from the sink.
		/// </summary>
		protected internal void LogCommand(ILogSink sink, int level, SqlText sql, DataValueCollection values)
		{
			if (sink != null && sql != null)
			{
				TextBuilder builder = new TextBuilder();
				builder.NV(LogFormat.k("Executing cache query: [{0}]", new object[] { sql.g() }));
				string args = FormatParameters(values);
				if (!StringUtil.yv(args))
				{
					builder.NV(" ").NV(LogFormat.k("Args: [{0}].", new object[] { args }));
				}
				sink.LogDetail(level, "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[META|Cache ] ", builder.ToString(), "META", "Cache ");
			}
		}

		/// <summary>
		/// Options.f always forces mode 1, and only modes 1 and 2 are adjusted further. Everything
		/// else is returned unchanged.
		/// </summary>
		private int ResolveWriteMode(ILogSink sink, QueryField table, BulkTransferOperation.TableState state, int mode, AlterOptions options)
		{
			if (options.f)
			{
				mode = 1;
				return mode;
			}
			if (mode == 1 || mode == 2)
			{
				// A table created or truncated through this state switches to mode 3 unless
				// options.fjs is set.
				if ((state.TableCreated || state.Truncated) && !options.fjs)
				{
					return 3;
				}
				bool hasKey = false;
				foreach (ColumnMetadata column in state.Columns)
				{
					if (column.IsHidden())
					{
						hasKey = true;
						break;
					}
				}
				// Mode 3 is also chosen when no column reports IsHidden(), parserOptions.J is
				// unset, and options.X == 1 with a non-empty fka does not hold. Otherwise
				// options.fjx selects mode 6.
				if (!(hasKey || Provider.parserOptions.J || options.X == 1 && options.fka != null && options.fka.Length > 0))
				{
					if (sink != null)
					{
						sink.LogDetail(RealDbConnectionBase.InfoLogLevel, "[" + Provider.GetUserConnectionId() + "|Q-Id]\t[SQL |Transc] ", "Optimize the action to Insert Only since there's no primary key found in the table '" + table.BuildQualifiedName('[', ']') + "'", "SQL ", "Transc");
					}
					return 3;
				}
				if (options.fjx)
				{
					return 6;
				}
			}
			return mode;
		}

		/// <summary>
		/// Looks each source column up by table name first, then by display name. A matched cache
		/// column is removed from the remaining set, and a pair is kept only when it has flags. For
		/// example, source [a, b] against cache [a, c] gives unmatched [b] and remaining [c].
		/// </summary>
		private BulkTransferOperation.ColumnMatch MatchColumns(ColumnMetadata[] columns, ColumnMetadata[] existing, AlterOptions options)
		{
			TypedList<ColumnMetadata> unmatched = new TypedList<ColumnMetadata>();
			TypedList<ColumnPair> changes = new TypedList<ColumnPair>();
			ColumnCollection2 remaining = new ColumnCollection2(existing);
			foreach (ColumnMetadata column in columns)
			{
				int index = SqlStatements.FindColumnIndex(existing, column.GetTableName(), options.u);
				if (index == -1)
				{
					index = SqlStatements.FindColumnIndex(existing, column.GetDisplayName(), options.u);
				}
				if (index > -1)
				{
					ColumnMetadata match = existing[index];
					ColumnPair pair = CreateColumnChange(column, match, options);
					remaining.i(match);
					if (pair.Flags > 0)
					{
						changes.Add(pair);
					}
				}
				else
				{
					unmatched.Add(column);
				}
			}
			BulkTransferOperation.ColumnMatch result = new BulkTransferOperation.ColumnMatch();
			result.UnmatchedColumns = unmatched.ToArray();
			result.ColumnChanges = changes.ToArray();
			result.RemainingColumns = remaining.GetAllColumns();
			return result;
		}

		/// <summary>
		/// With options.B(2) the mode picks the writer, and an unknown mode throws. With
		/// options.B(4) the mode is ignored: history mode (options.f) gets the temp-table writer
		/// and other cases get SoftDeleteInsert.
		/// </summary>
		private BulkOperationBase CreateWriter(AlterOptions options, int mode)
		{
			if (options.B(2))
			{
				switch (mode)
				{
					case 1:
						return new TempTableBulkWriter(Provider, Logger, BatchSize);
					case 6:
						return new CdcBulkWriter(Provider, Logger, BatchSize);
					case 2:
						return new UpsertBulkWriter(Provider, Logger, BatchSize);
					case 3:
						return new InsertBulkWriter(Provider, Logger, BatchSize);
					case 4:
						return new TempTableBulkInsert(Provider, Logger, BatchSize);
					case 5:
						return new DuplicateRowUpdater(Provider, Logger, BatchSize);
					default:
						throw new Exception("Unable the transfer rows because the 'Bulk Write Mode' is not supported.");
				}
			}
			if (options.B(4))
			{
				if (options.f)
				{
					return new TempTableBulkWriter(Provider, Logger, BatchSize);
				}
				return new SoftDeleteInsert(Provider, Logger, BatchSize);
			}
			throw new Exception("Unable the transfer rows because the 'Bulk Transfer Action' is not supported.");
		}

		/// <summary>
		/// In-memory counterpart of AlterColumns for mode 4. It uses the same option checks but
		/// runs no DDL. An empty cache, or options.B(1) together with options.q(1), returns the
		/// normalized source columns instead.
		/// </summary>
		private ColumnMetadata[] MergeColumnDefinitions(ColumnMetadata[] columns, ColumnMetadata[] existing, AlterOptions options)
		{
			if (existing == null || existing.Length == 0)
			{
				return NormalizeColumns(columns);
			}
			if (options.B(1) && options.q(1))
			{
				return NormalizeColumns(columns);
			}
			BulkTransferOperation.ColumnMatch match = MatchColumns(columns, existing, options);
			ColumnCollection2 merged = new ColumnCollection2(existing);
			foreach (ColumnMetadata column in match.UnmatchedColumns)
			{
				if (!options.q(2))
				{
					throw ErrorFactory.q("", "Unable to cache data. The table schema has been modified.", new object[0]);
				}
				merged.M(column);
			}
			foreach (ColumnPair pair in match.ColumnChanges)
			{
				ColumnMetadata cached;
				int index;
				// A rename that options.q(8) does not allow skips the type and size updates for
				// this pair too.
				if (pair.HasFlag(4))
				{
					if (!options.q(8))
					{
						continue;
					}
					cached = pair.Second;
					index = merged.R(cached);
					if (index > -1)
					{
						merged.B(index, ColumnMetadata.WithValues(cached, cached.GetOrdinal(), cached.GetName(), cached.GetQualifier(), cached.GetSchemaName(), cached.GetCatalogName(), cached.GetDisplayName(), cached.GetTableName(), cached.GetPrecision(), cached.GetScale(), cached.GetMaxLength(), cached.GetFieldSize(), cached.GetStoreIndex(), cached.IsAutoIncrement(), cached.IsReadOnly(), cached.IsNullable(), cached.IsUnique(), cached.IsIndexed(), cached.IsHidden(), cached.IsComputed(), cached.GetStoreTypeName(), cached.GetCollationName()));
					}
				}
				int size;
				// Type 16 lengths are scaled by options.s to match how lengths are stored in the
				// cache. For example, a source length of 50 with s = 4 is stored as 200.
				if (pair.First.GetPrecision() == 16)
				{
					size = pair.First.GetMaxLength() * options.s;
				}
				else
				{
					size = pair.First.GetMaxLength();
				}
				// A type change copies precision, scale, size, field size and store index from the
				// source. A size-only change copies just the scaled length and keeps the cache's
				// other values.
				if (pair.HasFlag(2))
				{
					if (!options.q(32))
					{
						continue;
					}
					cached = pair.Second;
					index = merged.R(cached);
					if (index > -1)
					{
						merged.B(index, ColumnMetadata.WithValues(cached, cached.GetOrdinal(), cached.GetName(), cached.GetQualifier(), cached.GetSchemaName(), cached.GetCatalogName(), cached.GetDisplayName(), cached.GetTableName(), pair.First.GetPrecision(), pair.First.GetScale(), size, pair.First.GetFieldSize(), pair.First.GetStoreIndex(), cached.IsAutoIncrement(), cached.IsReadOnly(), cached.IsNullable(), cached.IsUnique(), cached.IsIndexed(), cached.IsHidden(), cached.IsComputed(), cached.GetStoreTypeName(), cached.GetCollationName()));
					}
				}
				else if (pair.HasFlag(1))
				{
					if (!options.q(16))
					{
						continue;
					}
					cached = pair.Second;
					index = merged.R(cached);
					if (index > -1)
					{
						merged.B(index, ColumnMetadata.WithValues(cached, cached.GetOrdinal(), cached.GetName(), cached.GetQualifier(), cached.GetSchemaName(), cached.GetCatalogName(), cached.GetDisplayName(), cached.GetTableName(), cached.GetPrecision(), cached.GetScale(), size, cached.GetFieldSize(), cached.GetStoreIndex(), cached.IsAutoIncrement(), cached.IsReadOnly(), cached.IsNullable(), cached.IsUnique(), cached.IsIndexed(), cached.IsHidden(), cached.IsComputed(), cached.GetStoreTypeName(), cached.GetCollationName()));
					}
				}
			}
			foreach (ColumnMetadata column in match.RemainingColumns)
			{
				// Cache columns left unmatched are removed from the result only with options.q(4).
				if (options.q(4))
				{
					merged.i(column);
				}
			}
			return merged.GetAllColumns();
		}

		/// <summary>
		/// Callers check first that both codes are in the list, so neither index is -1 here.
		/// </summary>
		private bool IsWider(int sourceType, int cacheType, TypedList<int> order)
		{
			int sourceIndex = order.IndexOf(sourceType);
			int cacheIndex = order.IndexOf(cacheType);
			return sourceIndex > cacheIndex;
		}

		/// <summary>
		/// Fills both name slots with the table name, or the display name when the table name is
		/// null. Both schema and catalog slots get the catalog name, or the schema name when the
		/// catalog is null. For example, a column with no table name and display name "Id" ends up
		/// with "Id" in both name slots.
		/// </summary>
		private ColumnMetadata[] NormalizeColumns(ColumnMetadata[] columns)
		{
			ColumnMetadata[] result = new ColumnMetadata[columns.Length];
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnMetadata column = columns[i];
				string name = column.GetTableName() == null ? column.GetDisplayName() : column.GetTableName();
				string catalog = column.GetCatalogName() == null ? column.GetSchemaName() : column.GetCatalogName();
				result[i] = ColumnMetadata.WithValues(column, column.GetOrdinal(), column.GetName(), column.GetQualifier(), catalog, catalog, name, name, column.GetPrecision(), column.GetScale(), column.GetMaxLength(), column.GetFieldSize(), column.GetStoreIndex(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsNullable(), column.IsUnique(), column.IsIndexed(), column.IsHidden(), column.IsComputed(), column.GetStoreTypeName(), column.GetCollationName());
			}
			return result;
		}

		/// <summary>
		/// Returns true as soon as any column name matches one of the three names under
		/// StringUtil.Qn.
		/// </summary>
		private bool HasHistoryColumns(ColumnMetadata[] columns)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				string name = columns[i].GetDisplayName();
				if (StringUtil.Qn(name, "_cdatasync_start") || StringUtil.Qn(name, "_cdatasync_end") || StringUtil.Qn(name, "_cdatasync_active"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Result of MatchColumns: source columns with no cache match, cache columns no source
		/// column matched, and matched pairs that carry difference flags.
		/// </summary>
		internal sealed class ColumnMatch
		{
			public ColumnMetadata[] UnmatchedColumns;
			public ColumnMetadata[] RemainingColumns;
			public ColumnPair[] ColumnChanges;

			public ColumnMatch()
			{
			}
		}

		/// <summary>
		/// Survives across batches while options.fjo is set. Columns and ColumnIndexes feed every
		/// writer, and the three flags control truncation and write-mode choice. Backup holds the
		/// table backup until TransferRows drops it.
		/// </summary>
		internal sealed class TableState
		{
			public BackupTableManager Backup;
			public ColumnMetadata[] Columns;
			public int[] ColumnIndexes;
			public bool TableExists;
			public bool TableCreated;
			public bool Truncated;

			public TableState()
			{
				Backup = null;
				Columns = null;
				ColumnIndexes = null;
				TableExists = false;
				TableCreated = false;
				Truncated = false;
			}
		}
	}
}

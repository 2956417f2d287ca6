/*
 * Runs cache statements on a connection: it copies rows from a single-source query into a cache
 * target, pulls deleted rows, renames a cached table, and begins, commits or rolls back named
 * cache transactions. The expected call order is SetQuery, then ResolveSchemaInfo (which builds
 * CacheOptions from the connection's CacheInfo), then ValidateQuery, PrepareSchema and
 * BuildStatement; PrepareSchema either opens a fresh cache context or looks up a named
 * transaction. Open transactions live in a static map shared by every instance, and every access
 * to it locks on the map. On the way to ApplyAlterOptions, source rows are wrapped for limiting,
 * column mapping, soft delete and retry, and CompositeMapper and ColumnMetadataMapper produce the
 * renamed column metadata.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Transactions;
using System.Data.Common;
using DataProviderSettings;
namespace DataProviderSettings
{
	internal class SqlCacheStatement : StatementBase
	{
		/// <summary>
		/// Null until InitializeOptions builds it; SetQuery sets it back to null so that the next
		/// ResolveSchemaInfo rebuilds it for the new query.
		/// </summary>
		public AlterOptions CacheOptions;
		/// <summary>
		/// Either the context of a named transaction (set by PrepareSchema from openTransactions)
		/// or one given through SetPrimaryDataAccess; when set, GetTransfer and GetDataAccess use
		/// it instead of transfer.
		/// </summary>
		private ProviderContext primaryAccess;
		/// <summary>
		/// When null, ExecuteSourceQuery runs the source SQL as a new statement on the connection
		/// and CacheRows reads columns from the connection; otherwise both go through this context.
		/// </summary>
		private ProviderContext secondaryAccess;
		/// <summary>
		/// Cache context that PrepareSchema opens for a statement without a transaction id; Reset
		/// clears it and drops it.
		/// </summary>
		private IDataDriver transfer;
		private IColumnMapper baseMapper;
		/// <summary>
		/// Passed to LimitedResultSet in CacheRows; a non-empty list is enough on its own to cause
		/// that wrapping.
		/// </summary>
		private ColumnList<CacheColumn> deletedKeys;
		public SqlCacheStatement() : this(true)
		{
		}
		/// <summary>
		/// Keyed by normalized full table name and filled on first use in CacheRows, so later
		/// executions on this instance reuse the column lookup.
		/// </summary>
		private ColumnMap<string, ColumnSet> columnSets = new ColumnMap<string, ColumnSet>();
		/// <summary>
		/// allowOperation decides whether ValidateQuery checks the cache permission; the
		/// parameterless constructor passes true.
		/// </summary>
		public SqlCacheStatement(bool allowOperation)
		{
			base.allowOperation = allowOperation;
		}
		public void SetPrimaryDataAccess(ProviderContext dataAccess)
		{
			primaryAccess = dataAccess;
		}
		public void SetBaseMapper(IColumnMapper mapper)
		{
			baseMapper = mapper;
		}
		public void SetDeletedKeys(ColumnList<CacheColumn> keys)
		{
			deletedKeys = keys;
		}
		public override void SetQuery(ParsedStatement statement)
		{
			base.SetQuery(statement);
			CacheOptions = null;
		}
		public override void ResolveSchemaInfo()
		{
			base.ResolveSchemaInfo();
			this.InitializeOptions();
		}
		public override void Reset()
		{
			// Only a ProviderContext transfer has a cache to clear; transfer becomes null either
			// way, so the next PrepareSchema opens a new context.
			if (transfer is ProviderContext)
			{
				((ProviderContext)transfer).ClearCache();
			}
			transfer = null;
			base.Reset();
		}
		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();
			// With allowOperation false, the permission check is skipped entirely.
			if ((base.allowOperation) && (!base.connection.HasPermission(ProviderPermissions.Cache)))
			{
				throw ErrorFactory.Create("CacheStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"CACHE"});
			}
			if (query == null)
			{
				throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", new object[]{"<NULL>"});
			}
			if (query.AsCreateModel() == null)
			{
				throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", new object[]{query.GetSourceText()});
			}
			CacheStatementModel model = query.AsCreateModel();
			CommandBase source = model.GetQuery();
			if (source == null)
			{
				// Without an inner query, only a rename or a transaction command is accepted; both
				// return here, before the batch and transaction size checks.
				if ((!model.IsRename()) && (!model.IsTransactionCommand()))
				{
					throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", new object[]{query.GetSourceText()});
				}
				return;
			}
			// Accepted sources are a DeletedRowsQuery, or a QueryCommand with exactly one source
			// that is not an IUpdateStatement; for example, a QueryCommand over two sources (count
			// 2) is rejected.
			if (!(source is DeletedRowsQuery) && (!(source is QueryCommand) || (((QueryCommand)source).GetSources().GetCount() != 1) || (source is IUpdateStatement)))
			{
				throw ErrorFactory.Create("ExecutionException", "Unsupported cache query: {0}", new object[]{StatementBase.CreateCatalogProvider().FormatNode(source)});
			}
			// A batch size of 0 or less is rejected. The transaction size is checked only for
			// standalone statements, where -1 is the lowest value allowed, so -2 fails.
			if (CacheOptions.BatchSize < 1)
			{
				throw new Exception(ErrorFactory.Format("Invalid batch size: [{0}]", new object[]{CacheOptions.BatchSize}));
			}
			if ((CacheOptions.IsStandalone) && (CacheOptions.TransactionSize < -1))
			{
				throw new Exception(ErrorFactory.Format("Invalid transaction size: [{0}]", new object[]{CacheOptions.TransactionSize}));
			}
		}
		protected internal override void PrepareSchema()
		{
			CacheStatementModel model = query.AsCreateModel();
			string transactionId = model.GetTransactionId();
			// Transaction commands need no context here; BuildStatement creates or looks up the
			// transaction context itself.
			if (model.IsTransactionCommand())
			{
				return;
			}
			if (KeywordHelper.IsNullOrEmpty(transactionId))
			{
				// A new cache context is opened only when none was supplied and none is left over;
				// because Reset nulls transfer, each run after a Reset opens a fresh one.
				if (primaryAccess == null && transfer == null)
				{
					ProviderContext cache = base.connection.CreateCache(true);
					transfer = (IDataDriver)cache;
					cache.Open();
					return;
				}
			}
			else
			{
				// Named transaction: it must already have been registered by BeginTransaction, or
				// execution stops here.
				primaryAccess = FindTransaction(transactionId);
				if (primaryAccess == null)
				{
					throw ErrorFactory.Create("ExecutionException", "The transaction [{0}] does not exist.", new object[]{transactionId});
				}
			}
		}
		protected internal override IRowSet BuildStatement()
		{
			// Transaction commands and rename are tested before the query type, because they carry
			// no inner query.
			CacheStatementModel model = NormalizeCacheStatement(query.AsCreateModel());
			CommandBase source = model.GetQuery();
			string transactionId = model.GetTransactionId();
			// AcquireLock returns null when CacheOptions already holds a lock name; in that case
			// the finally block releases nothing.
			string lockName = AcquireLock();
			try
			{
				if (model.IsBegin())
				{
					return BeginTransaction(transactionId);
				}
				else
				{
					if (model.IsCommit())
					{
						return CommitTransaction(transactionId);
					}
					else
					{
						if (model.IsRollback())
						{
							return this.RollbackTransaction(transactionId);
						}
						else
						{
							if (model.IsRename())
							{
								return RenameTable(model.GetTable(), model.GetNewName());
							}
							else
							{
								if (source is QueryCommand)
								{
									return CacheRows();
								}
								else
								{
									if (source is DeletedRowsQuery)
									{
										return this.RetrieveDeletedRows();
									}
									else
									{
										throw ErrorFactory.Create("CacheStatement", "Unsupported cache query: {0}", new object[]{StatementBase.CreateCatalogProvider().FormatNode(model.GetQuery())});
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				this.ReleaseLock(lockName);
			}
		}
		protected internal override IRowSet WrapResult(IRowSet result)
		{
			long rowCount = ConnectionParser.GetRowCount(result);
			// Cache statements log their row count, while other queries log only when the
			// connection is offline.
			if (query.AsCreateModel() != null)
			{
				base.connection.LogMessage(StringFormatter.Format("Cache: {0} rows inserted or updated.", new object[]{rowCount}), 1, "META", "Cache ");
			}
			else
			{
				if (base.connection.IsOffline())
				{
					ConnectionParser.LogOfflineQuery(base.connection, query, base.offset, rowCount, base.startTicks);
				}
			}
			result = base.WrapResult(result);
			// The wrapped result, not the raw one, is stored in the connection's metadata cache
			// under the catalog name and query.
			IResultCache cache = base.connection.GetMetadataCache();
			cache.Store(GetCatalogName(), query, result);
			return result;
		}
		private void InitializeOptions()
		{
			// Builds options once per query; with no connection it returns early and CacheOptions
			// stays null.
			if (CacheOptions != null || base.connection == null)
			{
				return;
			}
			CacheInfo info = base.connection.GetCacheInfo();
			// An empty temporary table name is replaced on the CacheInfo object returned by the
			// connection, not only on the options.
			if (KeywordHelper.IsNullOrEmpty(info.TemporaryTable))
			{
				info.TemporaryTable = "evdefen_cache_temporary_table";
			}
			CacheStatementModel model = query.AsCreateModel();
			// A model built from null is used when the query is not a cache statement, so the
			// calls below still have a model to read.
			model = model == null?new CacheStatementModel(null):model;
			CommandBase source = model.GetQuery();
			CacheOptions = new AlterOptions();
			// Mode is 1 for schema-only statements; otherwise it is 3 for a RestrictionBag source,
			// 4 for a DeletedRowsQuery and 0 for anything else, with RestrictionBag tested first.
			if (!model.IsSchemaOnly())
			{
				if (source is RestrictionBag)
				{
					CacheOptions.Mode = 3;
				}
				else
				{
					if (source is DeletedRowsQuery)
					{
						CacheOptions.Mode = 4;
					}
					else
					{
						CacheOptions.Mode = 0;
					}
				}
			}
			else
			{
				CacheOptions.Mode = 1;
			}
			// SchemaFlags starts at 58 only when the model does not disable alter and CacheInfo
			// allows it; bit 1 is ORed in separately, so add-columns turns 58 into 59 and 0 into
			// 1.
			if ((!model.DisablesAlter()) && (info.AlterSchema))
			{
				CacheOptions.SchemaFlags = 58;
			}
			else
			{
				CacheOptions.SchemaFlags = 0;
			}
			if ((model.HasAddColumns()) || (info.AddColumns))
			{
				CacheOptions.SchemaFlags |= 1;
			}
			// Write flags combine by OR: replace adds 1, skip duplicates adds 2 and ignore errors
			// adds 4, so all three together give 7.
			CacheOptions.WriteFlags = 0;
			if ((model.HasReplace()) || (info.Replace))
			{
				CacheOptions.WriteFlags |= 1;
			}
			if (info.SkipDuplicates)
			{
				CacheOptions.WriteFlags |= 2;
			}
			if (info.IgnoreErrors)
			{
				CacheOptions.WriteFlags |= 4;
			}
			// UseUpsert takes precedence: with both UseUpsert and UseMerge true, KeyMode is 1.
			if (info.UseUpsert)
			{
				CacheOptions.KeyMode = 1;
			}
			else
			{
				if (info.UseMerge)
				{
					CacheOptions.KeyMode = 2;
				}
				else
				{
					CacheOptions.KeyMode = 0;
				}
			}
			CacheOptions.Preview = false;
			CacheOptions.BatchSize = info.BatchSize;
			CacheOptions.TransactionSize = info.TransactionSize;
			CacheOptions.Timeout = info.Timeout;
			// No lock is held yet; AcquireLock stores the name here.
			CacheOptions.LockName = null;
			// Inverse of KeepColumnNames; when true, CreateMapper always adds a
			// ColumnMetadataMapper.
			CacheOptions.UseFullPattern = !(info.KeepColumnNames);
			CacheOptions.NameLengthLimit = info.NameLengthLimit;
			// Standalone means there is no transaction id; ValidateQuery checks TransactionSize
			// only in this case.
			CacheOptions.IsStandalone = KeywordHelper.IsNullOrEmpty(model.GetTransactionId());
			// AutoCommit true gives CommitMode 0, and false gives 1.
			CacheOptions.CommitMode = (info.AutoCommit)?0:1;
			CacheOptions.MaxRecords = info.MaxRecords;
			CacheOptions.Verbose = info.Verbose;
			CacheOptions.Enabled = true;
			CacheOptions.TemporaryTable = info.TemporaryTable;
			CacheOptions.RetryCount = info.RetryCount;
			CacheOptions.TargetCatalog = info.TargetCatalog;
			CacheOptions.TargetSchema = info.TargetSchema;
			CacheOptions.TablePrefix = info.TablePrefix;
			CacheOptions.DeleteMode = info.DeleteMode;
		}
		private CacheStatementModel NormalizeCacheStatement(CacheStatementModel model)
		{
			// Normalizes against the connection's cache catalog and schema with mode 7, by
			// wrapping the model in a ParsedStatement; the same model object is returned.
			StatementNormalizer normalizer = new StatementNormalizer();
			normalizer.SetCatalog(base.connection.GetCacheCatalog());
			normalizer.SetSchema(base.connection.GetCacheSchema());
			normalizer.SetMode(7);
			ParsedStatement statement = new ParsedStatement(null, model, ParameterKind.Cache);
			normalizer.Normalize(statement);
			return model;
		}
		/// <summary>
		/// Creates, opens and starts a transaction on a new cache context, then registers it.
		/// Holding the map lock across the existence check and the Put means two concurrent begins
		/// with the same id cannot both register. Returns an empty result with row count 0.
		/// </summary>
		private IRowSet BeginTransaction(string transactionId)
		{
			if (KeywordHelper.IsNullOrEmpty(transactionId))
			{
				throw ErrorFactory.Create("ExecutionException", "Transaction Id was missing.", new object[]{});
			}
			bool lockTaken = false;
			try
			{
				Monitor.Enter(openTransactions, ref lockTaken);
				// Commit, rollback and FindTransaction build keys through the same ToKey call, so
				// all four match ids in the same way.
				string key = KeywordHelper.ToKey(transactionId);
				if (openTransactions.ContainsKey(key))
				{
					throw ErrorFactory.Create("ExecutionException", "Transaction [{0}] is already open.", new object[]{transactionId});
				}
				ProviderContext cache = base.connection.CreateCache(true);
				cache.Open();
				cache.BeginTransaction();
				openTransactions.Put(key, cache);
			}
			finally
			{
                if (lockTaken)
				    Monitor.Exit(openTransactions);
			}
			if (driver != null)
			{
				driver.Write(3, "[ |Q-Id]\t[SQL |Transc] ", "The transaction '" + transactionId + "' is opened.", "SQL ", "Transc");
			}
			return new ResultBuilder(base.connection, null).WithRowCount(0).Build();
		}
		/// <summary>
		/// Commits and clears the registered context, then removes it, all under the map lock. If
		/// Commit throws, the entry stays in the map, because Remove comes after it.
		/// </summary>
		private IRowSet CommitTransaction(string transactionId)
		{
			if (KeywordHelper.IsNullOrEmpty(transactionId))
			{
				throw ErrorFactory.Create("ExecutionException", "Transaction Id was missing.", new object[]{});
			}
			ProviderContext cache = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(openTransactions, ref lockTaken);
				string key = KeywordHelper.ToKey(transactionId);
				if (openTransactions.ContainsKey(key))
				{
					cache = openTransactions.Get(key);
				}
				else
				{
					throw ErrorFactory.Create("ExecutionException", "The transaction [{0}] does not exist.", new object[]{transactionId});
				}
				cache.Commit();
				cache.ClearCache();
				openTransactions.Remove(key);
			}
			finally
			{
                if (lockTaken)
				    Monitor.Exit(openTransactions);
			}
			if (driver != null)
			{
				driver.Write(3, "[ |Q-Id]\t[SQL |Transc] ", "The transaction '" + transactionId + "' is committed.", "SQL ", "Transc");
			}
			return new ResultBuilder(base.connection, null).WithRowCount(0).Build();
		}
		/// <summary>
		/// Mirrors CommitTransaction but calls Rollback; a throwing Rollback likewise leaves the
		/// entry registered.
		/// </summary>
		private IRowSet RollbackTransaction(string transactionId)
		{
			if (KeywordHelper.IsNullOrEmpty(transactionId))
			{
				throw ErrorFactory.Create("ExecutionException", "Transaction Id was missing.", new object[]{});
			}
			ProviderContext cache = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(openTransactions, ref lockTaken);
				string key = KeywordHelper.ToKey(transactionId);
				if (openTransactions.ContainsKey(key))
				{
					cache = openTransactions.Get(key);
				}
				else
				{
					throw ErrorFactory.Create("ExecutionException", "The transaction [{0}] does not exist.", new object[]{transactionId});
				}
				cache.Rollback();
				cache.ClearCache();
				openTransactions.Remove(key);
			}
			finally
			{
                if (lockTaken)
				    Monitor.Exit(openTransactions);
			}
			if (driver != null)
			{
				driver.Write(3, "[ |Q-Id]\t[SQL |Transc] ", "The transaction '" + transactionId + "' is rollbacked.", "SQL ", "Transc");
			}
			return new ResultBuilder(base.connection, null).WithRowCount(0).Build();
		}
		/// <summary>
		/// Builds an ALTER TABLE command, renders it to SQL text and parses it back, then runs it
		/// through GetDataAccess, so a rename needs primaryAccess or a ProviderContext transfer.
		/// </summary>
		private IRowSet RenameTable(ClientInfo table, string newName)
		{
			if (table == null || KeywordHelper.IsNullOrEmpty(table.GetName()) || KeywordHelper.IsNullOrEmpty(newName))
			{
				throw new Exception("Cannot rename table without original name and new name");
			}
			ColumnSpec target = new TableSource(new ClientInfo(newName));
			AlterTableCommand command = new AlterTableCommand(null);
			command.SetNewTable(target);
			command.SetTable(table);
			RequestSender sender = RequestSender.Create();
			sender.Append(command);
			CommandRequest request = new CommandRequest(ParsedStatement.Parse(sender.GetText()), 1, null, null);
			if (driver != null)
			{
				driver.Write(4, "[ |Q-Id]\t[EXEC|Orignl] ", "Executing SQL: '" + request.GetStatement().GetSourceText() + "'.", "EXEC", "Orignl");
			}
			try
			{
				dataReader = GetDataAccess().Prepare(request);
				IRowSet result = GetDataAccess().Execute(dataReader, new ColumnBinder(), 0);
				if (driver != null)
				{
					driver.Write(3, "[ |Q-Id]\t[EXEC|Orignl] ", "Executed SQL: '" + request.GetStatement().GetSourceText() + "'.", "EXEC", "Orignl");
				}
				return result;
			}
			catch (Exception ex)
			{
				// The error is logged and then rethrown unchanged.
				if (driver != null)
				{
					driver.Write(1, "[ |Q-Id]\t[SQL |Transc] ", "Error: " + KeywordHelper.GetMessage(ex), "SQL ", "Transc");
				}
				throw ;
			}
		}
		/// <summary>
		/// Runs the generated SQL either as a new statement from ReaderFactory, put into cache mode
		/// 1 when it is a QueryBuilderBase, or through secondaryAccess; rowOffset is applied on
		/// both paths.
		/// </summary>
		private IRowSet ExecuteSourceQuery(string sql, ColumnBinder bindings, int rowOffset)
		{
			StatementBase statement = null;
			if (secondaryAccess == null)
			{
				statement = new ReaderFactory().CreateStatement(base.connection, 1, sql);
				if (statement is QueryBuilderBase)
				{
					((QueryBuilderBase)statement).SetCacheMode(1);
				}
				statement.SetOffset(rowOffset);
				return statement.Execute(bindings);
			}
			else
			{
				dataReader = secondaryAccess.Prepare(new CommandRequest(ParsedStatement.Parse(sql), 1));
				return secondaryAccess.Execute(dataReader, bindings, rowOffset);
			}
		}
		/// <summary>
		/// Fetches the source rows, wraps them, and hands them to the target's ApplyAlterOptions.
		/// The returned one-row result reports the affected rows and the last error.
		/// </summary>
		private IRowSet CacheRows()
		{
			long startTime = Clock.GetTicks();
			IDataDriver target = GetTransfer();
			CacheStatementModel model = query.AsCreateModel();
			RestrictionBag select = (RestrictionBag)model.GetQuery();
			int rowOffset = base.offset;
			// For modes 0 and 1, the statement offset is replaced with 2.
			if (CacheOptions.Mode <= 1)
			{
				rowOffset = 2;
			}
			ColumnSet columns = null;
			// Columns are loaded only when option 1 is set; the first load for a table comes from
			// the connection or from secondaryAccess, and later loads come from columnSets.
			bool needsColumns = CacheOptions.HasOption(1);
			if (needsColumns)
			{
				ClientInfo table = select.GetTable();
				string key = KeywordHelper.Normalize(table.GetFullName());
				if (!columnSets.ContainsKey(key))
				{
					if (secondaryAccess == null)
					{
						columnSets.Put(key, new ColumnSet(base.connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName())));
					}
					else
					{
						columnSets.Put(key, new ColumnSet(secondaryAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName())));
					}
				}
				columns = columnSets.Get(key);
			}
			RequestSender sender = RequestSender.Create();
			sender.SetUrlFactory(base.connection.GetUrlFactory());
			sender.Append(select);
			string sql = sender.GetText();
			IRowSet rows = ExecuteSourceQuery(sql, base.parameters, rowOffset);
			long fetchedTime = Clock.GetTicks();
			if (driver != null)
			{
				driver.Write(2, "[ |Q-Id]\t[SQL |Cache ] ", "Retrieving the live ResultSet is finished. Elapsed time: " + (fetchedTime - startTime) + "ms", "SQL ", "Cache ");
			}
			// Wraps in LimitedResultSet if columns were loaded, MaxRecords is positive, or there
			// are deleted keys; with MaxRecords 0, no column option and null deletedKeys, the rows
			// stay unwrapped.
			if ((needsColumns || CacheOptions.MaxRecords > 0) || (deletedKeys != null && deletedKeys.GetCount() > 0))
			{
				rows = new LimitedResultSet(rows, columns, deletedKeys, CacheOptions.MaxRecords);
			}
			// Wrapping order from inside out: limiting, then mapping, then soft delete, then
			// retry. Each layer reads the one before it.
			IColumnMapper mapper = CreateMapper(target);
			if (mapper != null)
			{
				ParsedStatement statement = new ParsedStatement(sql, (CommandBase)select, ParameterKind.Select);
				rows = new TransformingResultSet(mapper, statement, rows);
			}
			// DeleteMode is matched case-insensitively against "SoftDelete".
			if (KeywordHelper.EqualsIgnoreCase(CacheOptions.DeleteMode, "SoftDelete"))
			{
				rows = new SoftDeleteResultSet(rows);
			}
			long transformedTime = Clock.GetTicks();
			if (driver != null)
			{
				driver.Write(2, "[ |Q-Id]\t[SQL |Cache ] ", "Transforming ResultSet is finished. Elapsed time: " + (transformedTime - fetchedTime) + "ms", "SQL ", "Cache ");
			}
			try
			{
				// The retry wrapper is added only when the connection has a positive attempt
				// count, as the outermost layer.
				if (base.connection.attempts > 0)
				{
					rows = new RetryingResultSet(rows, base.connection.attempts);
				}
				AlterResult result = target.ApplyAlterOptions(rows, model.GetTable(), CacheOptions);
				return CreateResult(result, base.connection);
			}
			catch (Exception ex)
			{
				if (driver != null)
				{
					driver.Write(0, "[ |Q-Id]\t[META|Cache ] ", "Cache failed: " + KeywordHelper.GetMessage(ex), "META", "Cache ");
				}
				throw ;
			}
			finally
			{
				// Closes through the outermost wrapper and swallows close errors, so they cannot
				// replace the result or the original exception; the elapsed time is logged on
				// success and on failure.
				try
				{
					if (rows != null)
					{
						rows.CloseSource();
					}
				}
				catch (Exception)
				{
				}
				long finishedTime = Clock.GetTicks();
				if (driver != null)
				{
					driver.Write(2, "[ |Q-Id]\t[SQL |Cache ] ", "Caching is finished. Elapsed time: " + (finishedTime - startTime) + "ms", "SQL ", "Cache ");
				}
			}
		}
		/// <summary>
		/// Checks first that the destination table exists. Any exception or an empty column list
		/// returns a result built from an empty AlterResult, and the source query is never run.
		/// </summary>
		public IRowSet RetrieveDeletedRows()
		{
			CacheStatementModel model = query.AsCreateModel();
			ColumnInfo[] existingColumns;
			try
			{
				ClientInfo table = model.GetTable();
				existingColumns = GetDataAccess().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
			}
			catch (Exception)
			{
				existingColumns = null;
			}
			if (existingColumns == null || existingColumns.Length == 0)
			{
				if (driver != null)
				{
					driver.Write(2, "[ |Q-Id]\t[META|Cache ] ", "Skipping GetDeleted: The Destination table does not exist.", "META", "Cache ");
				}
				return CreateResult(new AlterResult(), base.connection);
			}
			IDataDriver target = GetTransfer();
			DeletedRowsQuery deletedQuery = (DeletedRowsQuery)model.GetQuery();
			RequestSender sender = RequestSender.Create();
			sender.SetUrlFactory(base.connection.GetUrlFactory());
			sender.Append(deletedQuery);
			string sql = sender.GetText();
			// Uses the statement offset unchanged, unlike CacheRows.
			IRowSet rows = ExecuteSourceQuery(sql, base.parameters, base.offset);
			try
			{
				AlterResult result = target.ApplyAlterOptions(rows, model.GetTable(), CacheOptions);
				return CreateResult(result, base.connection);
			}
			catch (Exception ex)
			{
				if (driver != null)
				{
					driver.Write(0, "[ |Q-Id]\t[META|Cache ] ", "Delete from Cache failed: " + KeywordHelper.GetMessage(ex), "META", "Cache ");
				}
				throw ;
			}
			finally
			{
				try
				{
					if (rows != null)
					{
						rows.CloseSource();
					}
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Only the call that actually acquires a lock stores the name and returns it; nested calls
		/// get null, so only the outer ReleaseLock frees the lock.
		/// </summary>
		private string AcquireLock()
		{
			if (KeywordHelper.IsNullOrEmpty(CacheOptions.LockName))
			{
				string lockName = LockManager.CreateLockName(this, DateConverter.GetTimestamp());
				LockManager.Acquire(lockName, true);
				CacheOptions.LockName = lockName;
				return lockName;
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// A null or empty name is ignored; clearing LockName lets the next AcquireLock take a new
		/// lock.
		/// </summary>
		private void ReleaseLock(string lockName)
		{
			if (!KeywordHelper.IsNullOrEmpty(lockName))
			{
				LockManager.Release(lockName);
				CacheOptions.LockName = null;
			}
		}
		/// <summary>
		/// Prefers primaryAccess, which must also implement IDataDriver; otherwise it uses the
		/// transfer opened by PrepareSchema, and it throws if neither exists.
		/// </summary>
		private IDataDriver GetTransfer()
		{
			IDataDriver result = null;
			if (primaryAccess != null)
			{
				if (primaryAccess is IDataDriver)
				{
					result = (IDataDriver)primaryAccess;
				}
				else
				{
					throw new Exception("Unable to cast the DataContext to IBulkTransfer");
				}
			}
			else
			{
				if (transfer == null)
				{
					throw new Exception("Unable to cast the DataContext to IBulkTransfer");
				}
				else
				{
					result = transfer;
				}
			}
			return result;
		}
		/// <summary>
		/// Same precedence as GetTransfer, but requires a ProviderContext.
		/// </summary>
		private ProviderContext GetDataAccess()
		{
			ProviderContext result = null;
			if (primaryAccess != null)
			{
				result = primaryAccess;
			}
			else
			{
				if (!(transfer is ProviderContext))
				{
					throw new Exception("Unable to cast the Transfer to IDataAccess");
				}
				result = (ProviderContext)transfer;
			}
			return result;
		}
		/// <summary>
		/// Returns null for an empty id or an unregistered one; PrepareSchema turns that null into
		/// an error.
		/// </summary>
		private ProviderContext FindTransaction(string transactionId)
		{
			if (!KeywordHelper.IsNullOrEmpty(transactionId))
			{
				string key = KeywordHelper.ToKey(transactionId);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(openTransactions, ref lockTaken);
					if (openTransactions.ContainsKey(key))
					{
						return openTransactions.Get(key);
					}
				}
				finally
				{
                    if (lockTaken)
					    Monitor.Exit(openTransactions);
				}
			}
			return null;
		}
		/// <summary>
		/// Starts from baseMapper and adds a ColumnMetadataMapper when a name limit or full pattern
		/// is set, or when the target is a MariaDbSchemaProvider. It returns null when there is no
		/// base mapper and neither condition holds, and CacheRows then skips the transform.
		/// </summary>
		private IColumnMapper CreateMapper(IDataDriver target)
		{
			IColumnMapper mapper = baseMapper;
			// Example: with NameLengthLimit 0 but UseFullPattern true, limitNames is still true.
			bool limitNames = CacheOptions.NameLengthLimit > 0 || CacheOptions.UseFullPattern;
			bool isSchemaProvider = target is MariaDbSchemaProvider;
			if (limitNames || isSchemaProvider)
			{
				ColumnMetadataMapper metadataMapper = new ColumnMetadataMapper();
				if (limitNames)
				{
					metadataMapper.SetRowLimit(CacheOptions.NameLengthLimit);
					metadataMapper.SetUseFullPattern(CacheOptions.UseFullPattern);
				}
				if (isSchemaProvider)
				{
					string pattern = null;
					string sql = "SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = 'IDENTIFIER_PATTERN'";
					CommandRequest request = new CommandRequest(ParsedStatement.Parse(sql), 1, null, null);
					IDocumentContext document = null;
					IRowSet rows = null;
					try
					{
						document = ((MariaDbSchemaProvider)target).Prepare(request);
						rows = ((MariaDbSchemaProvider)target).Execute(document, null, 0);
						// Only the first column of the first row is read as the identifier
						// pattern.
						if (rows.MoveNext())
						{
							pattern = (string)rows.GetValueAs(0, 16);
						}
					}
					catch (Exception ex)
					{
						// A failed lookup is only logged; the pattern stays null and the mapper is
						// still built without it.
						if (driver != null)
						{
							driver.WriteFormat(3, "", "[ |Q-Id]\t[{1}|{2}] Unable to get the identifier pattern to normalize the column name, error: {0}", new string[]{KeywordHelper.GetMessage(ex), "META", "Cache "}, "META", "Cache ");
						}
					}
					finally
					{
						// Closing the rows and detaching the document are guarded separately, so a
						// failure in one does not skip the other.
						try
						{
							if (rows != null)
							{
								rows.CloseSource();
							}
						}
						catch (Exception)
						{
						}
						try
						{
							if (document != null)
							{
								document.Detach();
							}
						}
						catch (Exception)
						{
						}
					}
					if (!KeywordHelper.IsNullOrEmpty(pattern))
					{
						metadataMapper.SetIdentifierPattern(pattern);
					}
				}
				// The base mapper goes first, so the metadata renaming runs on its output columns.
				if (mapper != null)
				{
					IColumnMapper composite = new CompositeMapper(mapper, metadataMapper);
					mapper = composite;
				}
				else
				{
					mapper = metadataMapper;
				}
			}
			return mapper;
		}
		/// <summary>
		/// Builds a static single-row result. LAST_ERROR_CODE is an empty string when there was an
		/// error and null otherwise, and the affected row count is also set on the result itself.
		/// </summary>
		private static IRowSet CreateResult(AlterResult alterResult, SageConnection sageConnection)
		{
			CommandBase command = new QueryCommand(null);
			ColumnList<CommandNode> columnNodes = new ColumnList<CommandNode>();
			columnNodes.Add(new ColumnNode("LAST_RECORD_MAX_TIME"));
			columnNodes.Add(new ColumnNode("AFFECTED_ROWS"));
			columnNodes.Add(new ColumnNode("LAST_ERROR_CODE"));
			columnNodes.Add(new ColumnNode("LAST_ERROR_MESSAGE"));
			command.SetColumns(columnNodes);
			command.SetTable(new ClientInfo("dummy"));
			RowValues row = new RowValues();
			row.Add(alterResult.LastRecordMaxTime);
			row.Add(alterResult.AffectedRows);
			if (alterResult.LastError != null)
			{
				row.Add("");
				row.Add(KeywordHelper.GetMessage(alterResult.LastError));
			}
			else
			{
				row.Add(null);
				row.Add(null);
			}
			// Descriptor order must match the order of the values added to the row above.
			ColumnInfo[] columns = new ColumnInfo[4];
			int index = 0;
			columns[index++] = CreateColumn("LAST_RECORD_MAX_TIME", 6, 0);
			columns[index++] = CreateColumn("AFFECTED_ROWS", 11, 0);
			columns[index++] = CreateColumn("LAST_ERROR_CODE", 16, 50);
			columns[index++] = CreateColumn("LAST_ERROR_MESSAGE", 16, 2000);
			IndexedStringList<RowValues> rows = new IndexedStringList<RowValues>();
			rows.Add(row);
			StaticResultSet result = new StaticResultSet((ISession)sageConnection, columns, rows);
			result.SetAffectedRows(alterResult.AffectedRows);
			result.Initialize();
			return result;
		}
		private static ColumnDescriptor2 CreateColumn(string name, int dataType, int length)
		{
			// Only the name, data type and length vary between calls; every other descriptor
			// argument is fixed.
			ColumnDescriptor2 column = new ColumnDescriptor2(-1, "", "", "", "", name, name, dataType, 0, length, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return column;
		}
		/// <summary>
		/// Static, so transactions opened by one statement instance can be committed or rolled back
		/// by another; every access in this class locks on the map.
		/// </summary>
		public static ColumnMap<string, ProviderContext> openTransactions = new ColumnMap<string, ProviderContext>();
	}
	/// <summary>
	/// Forward-only wrapper that lets a mapper rewrite each source row through a shared
	/// MappingContext; one source row can yield zero, one or several rows.
	/// </summary>
	internal sealed class TransformingResultSet : IRowSet
	{
		private ParsedStatement statement;
		private IColumnMapper mapper;
		private IRowSet source;
		private ColumnInfo[] columns;
		private MappedRow[] pendingRows;
		private MappingContext context;
		/// <summary>
		/// Sized from the source column count and reused for every row, so each MappedRow built
		/// from it is overwritten when the next source row is read.
		/// </summary>
		private object[] buffer;
		private int pendingIndex;
		private MappedRow currentRow;
		public TransformingResultSet(IColumnMapper mapper, ParsedStatement statement, IRowSet source)
		{
			this.statement = statement;
			this.mapper = mapper;
			this.source = source;
			context = new MappingContext(this.statement, this.source.GetColumns());
			buffer = new object[this.source.GetColumns().Length];
		}
		public bool SupportsRewind()
		{
			bool result = false;
			return result;
		}
		/// <summary>
		/// Serves queued expanded rows first; once they run out, it reads the next source row and
		/// applies the mapping. Null ExpandedRows returns the row itself, an empty array skips to
		/// the next source row, and a non-empty array returns the first row and queues the rest.
		/// Example: an expansion into 3 rows is served across three calls, and the fourth call
		/// reads a new source row.
		/// </summary>
		public bool MoveNext()
		{
			currentRow = null;
			if (pendingRows != null)
			{
				if ((pendingIndex = pendingIndex + 1) < pendingRows.Length)
				{
					currentRow = pendingRows[pendingIndex];
					return true;
				}
				pendingRows = null;
				pendingIndex = -1;
			}
			if (source.MoveNext())
			{
				if (context.Row == null)
				{
					context.Row = new MappedRow(ReadSourceValues());
				}
				else
				{
					context.Row.Values = ReadSourceValues();
				}
				mapper.ApplyPrimaryMapping(context);
				if (context.ExpandedRows == null)
				{
					currentRow = context.Row;
					return true;
				}
				else
				{
					if (context.ExpandedRows.Length == 0)
					{
						// Each source row that expands to nothing adds one level of recursion.
						return MoveNext();
					}
					else
					{
						pendingRows = context.ExpandedRows;
						pendingIndex = 0;
						currentRow = pendingRows[0];
						return true;
					}
				}
			}
			else
			{
				return false;
			}
		}
		public bool IsColumnNull(int index)
		{
			bool result = false;
			return result;
		}
		public void CloseSource()
		{
			source.CloseSource();
		}
		/// <summary>
		/// Computed once; if the mapper leaves MappedColumns null, the source columns are used.
		/// </summary>
		public ColumnInfo[] GetColumns()
		{
			if (columns == null)
			{
				mapper.MapColumns(context);
				columns = context.MappedColumns == null ? source.GetColumns() : context.MappedColumns;
			}
			return columns;
		}
		/// <summary>
		/// Requires a successful MoveNext first; before that, currentRow is null.
		/// </summary>
		public object GetValue(int index)
		{
			object value = currentRow.Values[index];
			return value;
		}
		public object GetValueAs(int index, int dataType)
		{
			throw new Exception("Transform does not support getting value with specified type");
		}
		/// <summary>
		/// Any exception from column mapping is reported as zero columns.
		/// </summary>
		public int GetColumnCount()
		{
			try
			{
				return GetColumns().Length;
			}
			catch (Exception)
			{
				return 0;
			}
		}
		public int GetSourceRowCount()
		{
			int count = source.GetSourceRowCount();
			return count;
		}
		public void SetState(IWriterSink sink)
		{
		}
		/// <summary>
		/// Copies the current source row by index into the shared buffer.
		/// </summary>
		private object[] ReadSourceValues()
		{
			int count = buffer.Length;
			for (int index = 0 ; index < count ; ++index)
				buffer[index] = source.GetValue(index);
			return buffer;
		}
	}
	/// <summary>
	/// Chains two mappers for column metadata.
	/// </summary>
	internal sealed class CompositeMapper : IColumnMapper
	{
		private RowList<IColumnMapper> mappers;
		public CompositeMapper(IColumnMapper first, IColumnMapper second)
		{
			mappers = new RowList<IColumnMapper>();
			mappers.Add(first);
			mappers.Add(second);
		}
		/// <summary>
		/// Each mapper sees the previous mapper's output as its source columns, and a mapper that
		/// leaves MappedColumns null passes its input through. The final result is the last
		/// non-null output, or null when neither mapper produced one, which makes
		/// TransformingResultSet fall back to the source columns.
		/// </summary>
		public void MapColumns(MappingContext context)
		{
			if (mappers == null)
			{
				return;
			}
			ColumnInfo[] mapped = null;
			MappingContext current = new MappingContext(context.Statement, context.SourceColumns);
			foreach (IColumnMapper mapper in mappers)
			{
				mapper.MapColumns(current);
				if (current.MappedColumns != null)
				{
					mapped = current.MappedColumns;
					current = new MappingContext(context.Statement, mapped);
				}
				else
				{
					current = new MappingContext(context.Statement, current.SourceColumns);
				}
			}
			context.MappedColumns = mapped;
		}
		public void ApplyPrimaryMapping(MappingContext context)
		{
			if (mappers == null)
			{
				return;
			}
			if (mappers.GetCount() > 0)
			{
				// Per-row work calls ApplyPrimaryMapping on the first mapper only, passing the live
				// row context. The second mapper contributes only column metadata through MapColumns
				// above.
				mappers.GetAt(0).ApplyPrimaryMapping(context);
			}
		}
	}
	/// <summary>
	/// Renames column metadata only; its row mapping does nothing, so row values pass through
	/// untouched.
	/// </summary>
	internal sealed class ColumnMetadataMapper : IColumnMapper
	{
		private int rowLimit;
		private bool useFullPattern;
		private string identifierPattern;
		public ColumnMetadataMapper()
		{
			rowLimit = 0;
			useFullPattern = false;
			identifierPattern = null;
		}
		public void SetRowLimit(int limit)
		{
			rowLimit = limit;
		}
		public void SetUseFullPattern(bool value)
		{
			useFullPattern = value;
		}
		public void SetIdentifierPattern(string pattern)
		{
			identifierPattern = pattern;
		}
		/// <summary>
		/// With no limit, no full pattern and no identifier pattern, the source column array itself
		/// is handed back. Otherwise each column uses its alias (or its name when there is no
		/// alias), is shortened first and then normalized with the pattern.
		/// </summary>
		public void MapColumns(MappingContext context)
		{
			if ((rowLimit > 0 || useFullPattern) || !KeywordHelper.IsNullOrEmpty(identifierPattern))
			{
				int count = context.SourceColumns.Length;
				context.MappedColumns = new ColumnInfo[count];
				IdentifierNormalizer normalizer = null;
				ColumnMap<string, string> usedNames = null;
				ClientInfo emptyTable = null;
				for (int index = 0 ; index < count ; ++index)
				{
					ColumnInfo column = context.SourceColumns[index];
					string name = column.GetAlias() == null?column.GetName():column.GetAlias();
					if (rowLimit > 0 || useFullPattern)
					{
						if (usedNames == null)
						{
							usedNames = new ColumnMap<string, string>();
						}
						if (emptyTable == null)
						{
							emptyTable = new ClientInfo("");
						}
						name = ColumnNameShortener.Shorten(usedNames, emptyTable, name, rowLimit, useFullPattern);
						// Records each shortened name in the map that is passed to Shorten, so
						// later columns in the same call are shortened against the names already
						// taken.
						usedNames.Put(emptyTable.GetFullName() + "[" + KeywordHelper.Normalize(name) + "]", name);
					}
					if (!KeywordHelper.IsNullOrEmpty(identifierPattern))
					{
						if (normalizer == null)
						{
							normalizer = new IdentifierNormalizer(identifierPattern);
						}
						name = normalizer.Normalize(name);
					}
					// The renamed descriptor keeps the column's original name alongside the new
					// one.
					context.MappedColumns[index] = ColumnDescriptor2.CreateRenamed(column.GetCatalog(), column.GetSchema(), column.GetTableName(), column.GetName(), name, column);
				}
			}
			else
			{
				context.MappedColumns = context.SourceColumns;
			}
		}
		public void ApplyPrimaryMapping(MappingContext context)
		{
		}
	}
}

/*
 * Runs a CACHE statement that is parsed as an alter-table statement. Initialize builds
 * BatchOptions from the connection string and the statement's options. Validate rejects
 * unsupported shapes, and Prepare picks or opens the store to write through. Build then dispatches
 * to one of these: transaction begin, commit or rollback; a table rename; a cache copy of a
 * query's rows; or a delete write driven by a UseStatement. Open transactions live in the static
 * SharedTransactions map under a normalized id, so later statements naming that id reuse the same
 * connection. The temp context made in Build is released by Build's finally block, or by Cleanup
 * once MarkCommitted has run.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Archiving;

namespace Archiving {
	internal class CacheStatement : CacheStatementBase { 

		/// <summary>
		/// Built once by LoadOptions and cleared by ResetState. Validate, Build and the write paths
		/// all read it, so Initialize must run before them.
		/// </summary>
		public BatchOptions Options;

		/// <summary>
		/// The parameterless form turns RequireSupport on.
		/// </summary>
		public CacheStatement()  : this(true) {
		}
		
		#region Fields
		/// <summary>
		/// When set, this connection serves as the data source, and GetTransfer also uses it as the
		/// write target, which requires it to be a CommandExecutorBase.
		/// </summary>
		private ConnectionCore dataAccess;
		/// <summary>
		/// When null, ExecuteQuery plans queries on Connection and CancelExecution defers to the
		/// base class. When set, requests are prepared on it so they can be cancelled.
		/// </summary>
		private ConnectionCore writeStore;
		/// <summary>
		/// A private cache database that Prepare opens when there is no transaction id and no data
		/// access. Cleanup closes it.
		/// </summary>
		private CommandExecutorBase transfer;
		private IQueryRewriter writeTarget;
		private BufferList<ColumnSpec> changeFilter;
		/// <summary>
		/// Column lists of source tables keyed by normalized full name, fetched at most once per
		/// name for the life of this instance.
		/// </summary>
		private KeyedStore<string, ColumnCollection> columnCache = new KeyedStore<string, ColumnCollection>();
		/// <summary>
		/// Selects the bulk-writer path in ExecuteQuery and the row-number branch of incremental
		/// caching in CacheQuery.
		/// </summary>
		private bool changeDataCapture = false;
		/// <summary>
		/// Set by MarkCommitted. It decides whether Build's finally block or Cleanup releases the
		/// temp context.
		/// </summary>
		private bool committed = false;
		#endregion

		public CacheStatement(bool a)  {
			// When true, Validate demands OperationFlags.Bit7 on the connection.
			this.RequireSupport = a;
		}

		public void SetDataAccess(ConnectionCore a) {
			dataAccess = a;
		}

		public void SetWriteTarget(IQueryRewriter a) {
			writeTarget = a;
		}

		public void SetChangeFilter(BufferList<ColumnSpec> a) {
			changeFilter = a;
		}

		public override void ResetState(SqlStatement a) {
			base.ResetState(a);
			// Clearing Options lets the next LoadOptions rebuild them, because LoadOptions returns
			// early while Options is non-null.
			Options = null;
		}

		public override void Initialize() {
			base.Initialize();
			this.LoadOptions();
		}

		public override void Cleanup() {
			// The transfer is closed only when it is a ConnectionCore. The field is cleared either
			// way, so a later Prepare opens a fresh one.
			bool cT = (transfer is ConnectionCore);
			if (cT) {
				((ConnectionCore)(transfer)).Close();
			}
			
			transfer = null;
			// After a commit, Build's finally block skipped the release, so the temp context is
			// dropped here instead.
			cT = committed;
			if (cT) {
				ReleaseTempContext(Options.TempContext);
			}
			
			base.Cleanup();
		}

		public override QueryRequest MarkCommitted() {
			committed = true;
			QueryRequest a = base.MarkCommitted();
			return a;
		}

		/// <summary>
		/// Checks run in order: support flag, null statement, non-alter statement, then the query
		/// shape. The Options checks below need Initialize to have run.
		/// </summary>
		public override void Validate() {
			base.Validate();
			bool cT;
			cT = this.RequireSupport && !Connection.HasOperationFlag(OperationFlags.Bit7);
			if (cT) {
				throw this.CreateUnsupportedError("CacheStatement", "CACHE");
			}
			
			cT = Statement == null;
			if (cT) {
				throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Invalid query [{0}].", new object[]{"<NULL>"});
			}
			
			cT = Statement.AsAlterTable() == null;
			if (cT) {
				throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Invalid query [{0}].", new object[]{Statement.GetSourceText()});
			}
			
			AlterTableStatement cacheQuery = Statement.AsAlterTable();
			SqlStatement2 query = cacheQuery.GetQuery();
			cT = query == null;
			if (cT) {
				// With no query, only rename and transaction commands pass.
				cT = !cacheQuery.IsRename() && !cacheQuery.IsTransactionCommand();
				if (!cT) {
				} else {
					throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Invalid query [{0}].", new object[]{Statement.GetSourceText()});
				}
			} else {
				cT = query is UseStatement || query is QueryBlock;
				if (cT) {
					// For QueryBlock and UseStatement, a BatchSize of 0 throws. A TransactionSize
					// of -1 is accepted and -2 throws, but only under AutoTransaction.
					cT = Options.BatchSize < 1;
					if (cT) {
						throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Invalid batch size: [{0}]", new object[]{Options.BatchSize});
					}
					
					cT = Options.AutoTransaction && Options.TransactionSize < -1;
					if (cT) {
						throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Invalid transaction size: [{0}]", new object[]{Options.TransactionSize});
					}
				} else {
					// Raw SQL text skips the batch and transaction size checks. Any other node
					// type is rejected.
					cT = query is RawTextNode;
					if (cT) {
					} else {
						throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Unsupported cache query: {0}", new object[]{CacheStatementBase.GetDeletedRows().FormatNode(query)});
					}
				}
			}
		} 

		/// <summary>
		/// Transaction commands need no store. Without a transaction id, a new cache database is
		/// opened as the transfer, unless a data access or transfer already exists. With an id,
		/// dataAccess is bound to the shared transaction's connection, which must already exist.
		/// </summary>
		public override void Prepare() {
			AlterTableStatement cacheQuery = Statement.AsAlterTable();
			string txid = cacheQuery.GetTransactionId();
			bool cT = cacheQuery.IsTransactionCommand();
			if (cT) {
			} else {
				cT = StringUtil.IsBlank(txid);
				if (cT) {
					cT = dataAccess == null && transfer == null;
					if (cT) {
						ConnectionCore store = Connection.CreateCacheDatabase(true);
						// The opened database is held as a CommandExecutorBase, and GetDataAccess
						// later reads it back as a ConnectionCore, so it must be both.
						transfer = (CommandExecutorBase)(store);
						store.Open();
					}
				} else {
					dataAccess = (this.FindTransaction(txid));
					cT = dataAccess == null;
					if (cT) {
						throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "The transaction [{0}] does not exist.", new object[]{txid});
					}
					
				}
			}
		} 

		public override CacheReader Build() {
			AlterTableStatement cacheQuery = Statement.AsAlterTable();
			// RegisterStatement returns the same object it was given.
			cacheQuery = RegisterStatement(cacheQuery);
			SqlStatement2 query = cacheQuery.GetQuery();
			string txid = cacheQuery.GetTransactionId();
			// This is null when Options already holds a temp context, in which case the release in
			// the finally block does nothing.
			string tempContext = CreateTempContext();
			Profiler.Mark("Execute Cache", new object[]{Statement.GetSourceText()});
			CacheReader r;
			bool cT;
			try {
				// Transaction commands and renames are tested before the query type, so they win
				// even when a query is also present.
				cT = cacheQuery.IsBeginTransaction();
				if (cT) {
					r = this.BeginTransaction(txid);
					return r;
				}
				
				cT = cacheQuery.IsCommit();
				if (cT) {
					r = CommitTransaction(txid);
					return r;
				}
				
				cT = cacheQuery.IsRollback();
				if (cT) {
					r = RollbackTransaction(txid);
					return r;
				}
				
				cT = cacheQuery.IsRename();
				if (cT) {
					r = RenameTable(cacheQuery.GetTableName(), cacheQuery.GetNewName());
					return r;
				}
				
				// QueryBlock and raw text both go to CacheQuery, and UseStatement goes to the
				// delete write.
				cT = (query is QueryBlock) || (cacheQuery.GetQuery() is RawTextNode);
				if (cT) {
					r = CacheQuery();
					return r;
				} else {
					cT = query is UseStatement;
					if (cT) {
						r = this.GetDeletedRows();
						return r;
					}
				}
				
				throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Unsupported cache query: {0}", new object[]{CacheStatementBase.GetDeletedRows().FormatNode(cacheQuery.GetQuery())});
			} finally {
				// Without a commit, the context created above is released here. After
				// MarkCommitted it stays registered until Cleanup.
				cT = committed;
				if (cT) {
				} else {
					ReleaseTempContext(tempContext);
				}
			}
		} 

		/// <summary>
		/// Alter-table statements log the affected row count. Other statements are recorded only
		/// when the connection's secondary flag is set. Every result is then passed to base
		/// completion and stored in the metadata cache journal under this statement's key.
		/// </summary>
		protected internal override CacheReader CompleteExecution(CacheReader a) {
			long affected = a.GetAffectedRows();
			bool cT = Statement.AsAlterTable() != null;
			if (cT) {
				Connection.WriteLog(1, LogEntry.SqlCache, MessageTemplates.Format("Cache: {0} rows inserted or updated.", new object[]{affected}), new object[0]);
			} else {
				cT = Connection.IsSecondaryFlagSet();
				if (cT) {
					ConnectionFactory3.RecordExecution(Connection, Statement, ExecutionMode, affected, StartTime, null);
				}
			}
			
			a = base.CompleteExecution(a);
			ResultSet journal = Connection.GetMetadataCache();
			journal.Record(this.GetJournalKey(), Statement, a);
			CacheReader rs = a;
			return rs;
		} 

		public override void CancelExecution() {
			bool cT = Logger != null;
			if (cT) {
				Logger.Log(4, LogEntry.ExecOrigin.WithNode(Connection.GetUserConnectionId()), "Cancel SQL: \'{0}\'.", new object[]{Statement.GetSourceText()});
			}
			
			// With a write store, only a prepared current request can be cancelled. If none exists
			// yet, nothing happens, not even the base cancel.
			cT = this.writeStore == null;
			if (cT) {
				base.CancelExecution();
			} else {
				cT = base.CurrentRequest != null;
				if (cT) {
					Cancelled = true;
					this.writeStore.Cancel(base.CurrentRequest);
				}
			}
		} 

		/// <summary>
		/// Returns early when Options already exist or no connection is set. Parse failures are
		/// rethrown as InvalidOperation errors. Mode is 1 for schema-only statements, 3 for a query
		/// block or raw text, 4 for a UseStatement, and 0 otherwise.
		/// </summary>
		private void LoadOptions() {
			bool cT = Options != null || Connection == null;
			if (cT) {
				return;
			}
			
			CacheSettings ctx = null;
			try {
				ctx = CacheSettings.Parse(Connection.GetLoggableConnectionString(), ToOptionMap(Statement.AsAlterTable().GetOptions()), null);
			} catch (Exception e) {
				throw ExceptionFactory.ToSystemException(ExceptionFactory.WrapWithOption(e, ErrorCode.InvalidOperation));
			}
			
			// A blank temp table name gets the built-in default.
			cT = StringUtil.IsBlank(ctx.TempTableName);
			if (cT) {
				ctx.TempTableName = "evdefen_c_temp";
			}
			
			AlterTableStatement qr = Statement.AsAlterTable();
			// When the statement is not an alter-table statement, an empty AlterTableStatement
			// stands in so the flag reads below still work.
			qr = qr == null ? new AlterTableStatement(null) : qr;
			SqlStatement2 query = qr.GetQuery();
			Options = new BatchOptions();
			cT = !qr.IsSchemaOnly();
			if (cT) {
				cT = (query is QueryBlock) || (query is RawTextNode);
				if (cT) {
					Options.Mode = 3;
				} else {
					cT = query is UseStatement;
					if (cT) {
						Options.Mode = 4;
					} else {
						Options.Mode = 0;
					}
					
				}
				
			} else {
				Options.Mode = 1;
			}
			
			// TableFlags start at 58 when dropping is allowed and the statement does not keep
			// existing data, and at 0 otherwise. Truncate then sets bit 1, so drop plus truncate
			// gives 59.
			cT = !qr.IsKeepExisting() && ctx.DropExisting;
			if (cT) {
				Options.TableFlags = 58;
			} else {
				Options.TableFlags = 0;
			}
			
			cT = qr.IsTruncate() || ctx.Truncate;
			if (cT) {
				Options.TableFlags |= 1;
			}
			
			// The schema bits are alter 1, add 2, drop 4 and change types 8. For example, alter
			// plus add columns gives 3.
			Options.SchemaFlags = 0;
			cT = qr.IsAlterSchema() || ctx.AlterSchema;
			if (cT) {
				Options.SchemaFlags |= 1;
			}
			
			cT = ctx.AddColumns;
			if (cT) {
				Options.SchemaFlags |= 2;
			}
			
			cT = ctx.DropColumns;
			if (cT) {
				Options.SchemaFlags |= 4;
			}
			
			cT = ctx.ChangeTypes;
			if (cT) {
				Options.SchemaFlags |= 8;
			}
			
			// Upper case wins when both upper and lower case are requested.
			cT = ctx.UpperCaseNames;
			if (cT) {
				Options.NameCase = 1;
			} else {
				cT = ctx.LowerCaseNames;
				if (cT) {
					Options.NameCase = 2;
				} else {
					Options.NameCase = 0;
				}
				
			}
			
			Options.IncludeDeleted = false;
			Options.BatchSize = ctx.BatchSize;
			Options.TransactionSize = ctx.TransactionSize;
			Options.Timeout = ctx.Timeout;
			Options.TempContext = null;
			Options.StrictNames = !ctx.KeepColumnNames;
			Options.MaxNameLength = ctx.MaxNameLength;
			// True only when the statement names no transaction id. Validate's transaction-size
			// check depends on it.
			Options.AutoTransaction = StringUtil.IsBlank(qr.GetTransactionId());
			Options.CommitMode = ctx.AutoCommit ? 0 : 1;
			Options.AllowAlter = ctx.AllowAlter;
			Options.CacheMetadata = ctx.CacheMetadata;
			Options.NullHandling = ctx.NullHandling;
			Options.ValidateSchema = true;
			Options.TempTableName = ctx.TempTableName;
			Options.UseBulk = ctx.UseBulk;
			Options.Catalog = ctx.Catalog;
			Options.Schema = ctx.Schema;
			Options.DestinationTable = ctx.DestinationTable;
			Options.ReplicateOption = ctx.ReplicateOption;
			Options.ContinueOnError = ctx.ContinueOnError;
			Options.DateFormat = ctx.DateFormat;
			Options.IdentityColumn = ctx.IdentityColumn;
			Options.RetryCount = ctx.RetryCount;
			try {
				// Blank gives 0, true gives 1 and false gives 2. If parsing throws, the error is
				// swallowed and any mode not yet assigned keeps its BatchOptions default.
				Options.UtcMode = StringUtil.IsBlank(ctx.UtcSetting) ? 0 : StringUtil.ParseBool(ctx.UtcSetting, false) ? 1 : 2;
				Options.TrimMode = StringUtil.IsBlank(ctx.TrimSetting) ? 0 : StringUtil.ParseBool(ctx.TrimSetting, false) ? 1 : 2;
			} catch (Exception e) {
			}
		} 

		/// <summary>
		/// Edits the key array in place. Each key that ContainsItem matches to a column alias is
		/// replaced by the first matching column's default expression, and unmatched keys stay as
		/// they are. A null key array returns null.
		/// </summary>
		private static string[] MapKeyColumns(ColumnDefinition[] a, string[] g) {
			bool cT = g == null;
			string[] os;
			if (cT) {
				os = null;
			} else {
				for (int h = 0; h < g.Length; h++) {
					{
						int j;
						for (j = 0; j < a.Length; j++) {
							{
								cT = StringUtil.ContainsItem(g[h], a[j].AliasName());
								if (cT) {
									break;
								}
							}
						}
						
						// j reaches a.Length only when the inner loop found no match.
						cT = j < a.Length;
						if (cT) {
							g[h] = a[j].DefaultExpression();
						}
						
					}
				}
				
				os = g;
			}
			
			return os;
		} 

		private AlterTableStatement RegisterStatement(AlterTableStatement a) {
			// The scope takes the connection's cache catalog and schema before the statement is
			// registered into it.
			StatementScope vc = new StatementScope();
			vc.SetCatalog(Connection.GetCacheCatalog());
			vc.SetSchema(Connection.GetCacheSchema());
			vc.SetKind(7);
			vc.Register(new SqlStatement(null, a, StatementKind.Cache));
			AlterTableStatement rs = a;
			return rs;
		} 

		/// <summary>
		/// A blank id throws. Duplicate detection uses the normalized id, so two spellings that
		/// normalize alike collide. The result reports 0 affected rows.
		/// </summary>
		private CacheReader BeginTransaction(string txid) {
			bool cT = StringUtil.IsBlank(txid);
			if (cT) {
				throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Transaction Id was missing.", new object[0]);
			}
			
			ConnectionCore store;
			// The lock makes check, open and insert one step for every caller that locks this same
			// map, as FindTransaction, commit and rollback do.
			lock (SharedTransactions) {
				string rtxid = StringUtil.NormalizeId(txid);
				cT = SharedTransactions.ContainsKey(rtxid);
				if (cT) {
					throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Transaction [{0}] is already open.", new object[]{txid});
				}
				
				store = Connection.CreateCacheDatabase(true);
				store.Open();
				store.BeginTransaction();
				SharedTransactions.Put(rtxid, store);
			}
			
			cT = Logger != null;
			if (cT) {
				Logger.Log(3, LogEntry.SqlTransaction.WithNode(Connection.GetUserConnectionId()), "The transaction \'{0}\' is opened.", new object[]{txid});
			}
			
			CacheReader r = (new CommandResultBuilder(Connection, null)).SetAffectedRows(0).Build();
			return r;
		} 

		/// <summary>
		/// Looks up, commits, closes and removes the transaction while holding the map lock. An
		/// exception from Commit propagates before Close and Remove, so the id stays registered.
		/// </summary>
		private CacheReader CommitTransaction(string txid) {
			bool cT = StringUtil.IsBlank(txid);
			ConnectionCore store;
			if (cT) {
				throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Transaction Id was missing.", new object[0]);
			}
			
			lock (SharedTransactions) {
				string rtxid = StringUtil.NormalizeId(txid);
				cT = SharedTransactions.ContainsKey(rtxid);
				if (cT) {
					store = SharedTransactions.Get(rtxid);
				} else {
					throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "The transaction [{0}] does not exist.", new object[]{txid});
				}
				
				store.Commit();
				store.Close();
				SharedTransactions.Remove(rtxid);
			}
			
			cT = Logger != null;
			if (cT) {
				Logger.Log(3, LogEntry.SqlTransaction.WithNode(Connection.GetUserConnectionId()), "The transaction \'{0}\' is committed.", new object[]{txid});
			}
			
			CacheReader r = (new CommandResultBuilder(Connection, null)).SetAffectedRows(0).Build();
			return r;
		} 

		/// <summary>
		/// Has the same shape as CommitTransaction, but rolls back instead. An exception from
		/// Rollback likewise leaves the entry in the map.
		/// </summary>
		private CacheReader RollbackTransaction(string txid) {
			bool cT = StringUtil.IsBlank(txid);
			ConnectionCore store;
			if (cT) {
				throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Transaction Id was missing.", new object[0]);
			}
			
			lock (SharedTransactions) {
				string rtxid = StringUtil.NormalizeId(txid);
				cT = SharedTransactions.ContainsKey(rtxid);
				if (cT) {
					store = SharedTransactions.Get(rtxid);
				} else {
					throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "The transaction [{0}] does not exist.", new object[]{txid});
				}
				
				store.Rollback();
				store.Close();
				SharedTransactions.Remove(rtxid);
			}
			
			cT = Logger != null;
			if (cT) {
				Logger.Log(3, LogEntry.SqlTransaction.WithNode(Connection.GetUserConnectionId()), "The transaction \'{0}\' is rollbacked.", new object[]{txid});
			}
			
			CacheReader r = (new CommandResultBuilder(Connection, null)).SetAffectedRows(0).Build();
			return r;
		} 

		/// <summary>
		/// Requires both an original table name and a new name. The rename node is rendered to SQL,
		/// reparsed, then prepared and executed on the data access with no parameters.
		/// CurrentRequest is set so CancelExecution can reach it, and errors are logged before
		/// being rethrown.
		/// </summary>
		private CacheReader RenameTable(ObjectName a, string g) {
			bool cT = a == null || StringUtil.IsBlank(a.GetName()) || StringUtil.IsBlank(g);
			if (cT) {
				throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Cannot rename table without original name and new name", new object[0]);
			}
			
			TableSource d = (new TableReference(ObjectName.Parse(g).GetNameParts()));
			ContinueStatement justCache = new ContinueStatement(null);
			justCache.SetNewTable(d);
			justCache.SetTable(a);
			DriverProvider builder = DriverProvider.Create();
			builder.Append(justCache);
			PlanOwner vc = (new PlanOwner(SqlStatement.Parse(builder.ToSql()), 1, null, null));
			cT = Logger != null;
			if (cT) {
				Logger.Log(4, LogEntry.ExecOrigin.WithNode(Connection.GetUserConnectionId()), "Executing SQL: \'{0}\'.", new object[]{vc.GetStatement().GetSourceText()});
			}
			
			CacheReader r = null;
			try {
				base.CurrentRequest = GetDataAccess().Prepare(vc);
				r = GetDataAccess().Execute(base.CurrentRequest, (new CommandParameterList()), 0);
				cT = Logger != null;
				if (cT) {
					Logger.Log(3, LogEntry.ExecOrigin.WithNode(Connection.GetUserConnectionId()), "Executed SQL: \'{0}\'.", new object[]{vc.GetStatement().GetSourceText()});
				}
				
			} catch (Exception e) {
				cT = Logger != null;
				if (cT) {
					Logger.Log(1, LogEntry.SqlTransaction.WithNode(Connection.GetUserConnectionId()), "Error: " + StringUtil.GetExceptionMessage(e), new object[0]);
				}
				
				throw;
			}
			
			CacheReader rs = r;
			return rs;
		} 

		/// <summary>
		/// The parameter p marks raw text, which is run without parsing. Without a write store, raw
		/// text runs as a ResultOnlyStatement and other SQL is planned on Connection. With a write
		/// store, the request is stored in CurrentRequest and given the Options timeout. Change
		/// data capture on a TransactionHelper executes through its bulk writer instead.
		/// </summary>
		private CacheReader ExecuteQuery(string a, CommandParameterList g, int h, bool p) {
			CacheStatementBase q;
			CacheReader rs;
			bool cT = this.writeStore == null;
			if (cT) {
				cT = p;
				if (cT) {
					q = (new ResultOnlyStatement());
					q.SetConnection(Connection);
					q.ResetState(new SqlStatement(a, null, StatementKind.None));
					q.SetKind(1);
					q.Initialize();
				} else {
					q = (new ExecutionPlanner().Plan(Connection, 1, a));
					cT = q is QueryStatement;
					if (cT) {
						((QueryStatement)(q)).SetMode(1);
					}
				}
				
				q.SetTimeout(Options.Timeout);
				q.SetExecutionMode(h);
				rs = q.ExecuteWith(g);
				return rs;
			}
			
			cT = p;
			if (cT) {
				base.CurrentRequest = this.writeStore.Prepare((new PlanOwner(new SqlStatement(a, null, StatementKind.None), 1)));
			} else {
				base.CurrentRequest = this.writeStore.Prepare((new PlanOwner(SqlStatement.Parse(a), 1)));
			}
			
			base.CurrentRequest.SetTimeout(Options.Timeout);
			cT = changeDataCapture && this.writeStore is TransactionHelper;
			if (cT) {
				BulkWriter writer = ((TransactionHelper)this.writeStore).CreateBulkWriter(Options.TrackDeletes, Options.DeleteMode, Options.DeletedTimeColumn);
				rs = writer.Execute(base.CurrentRequest, g);
			} else {
				rs = this.writeStore.Execute(base.CurrentRequest, g, h);
			}
			
			return rs;
		} 

		/// <summary>
		/// Builds the source SQL, executes it, and wraps the result in decorators before the
		/// transfer writes it. The order is finite values, filtering, optional name mapping, delete
		/// tracking, pseudo-column filtering, an optional row limit and then keyed reading. The
		/// timestamps atime through dtime feed the elapsed-time logs.
		/// </summary>
		private CacheReader CacheQuery() {
			long atime = Clock.CurrentMillis();
			CommandExecutorBase target = GetTransfer();
			AlterTableStatement qr = Statement.AsAlterTable();
			string qs;
			int s = ExecutionMode;
			ColumnCollection qv = null;
			bool qw = false;
			SqlStatement2 query = qr.GetQuery();
			bool cacheColumns = true;
			ObjectName qu = query.GetTableName();
			string qy = qu == null ? null : StringUtil.NormalizeName(qu.GetFullName());
			bool cT = query is QueryBlock;
			if (cT) {
				// For a query block, LoadOptions gives Mode 1 only to schema-only statements, and
				// that mode forces execution mode 2.
				cT = Options.Mode <= 1;
				if (cT) {
					s = 2;
				}
				
				// A single-item ColumnNode that is not a SelectStatement turns off cacheColumns.
				// Its cached column list is then handed to FilteredResultSet.
				cT = ((query is ColumnNode) && ((ColumnNode)(query)).GetItems().Size() == 1) && !(query is SelectStatement);
				if (cT) {
					cacheColumns = false;
				}
				
				// Column metadata comes from the write store when one is set, and from Connection
				// otherwise.
				cT = this.columnCache.ContainsKey(qy);
				if (cT) {
				} else {
					cT = this.writeStore == null;
					if (cT) {
						this.columnCache.Put(qy, (new ColumnCollection(Connection.GetColumns(qu.GetSchema(), qu.GetQualifier(), qu.GetName()))));
					} else {
						this.columnCache.Put(qy, (new ColumnCollection(this.writeStore.GetColumns(qu.GetSchema(), qu.GetQualifier(), qu.GetName(), null))));
					}
				}
				
				cT = !cacheColumns;
				if (cT) {
					qv = this.columnCache.Get(qy);
				}
				
				DriverProvider builder = DriverProvider.Create();
				builder.SetFormatter(Connection.GetSeparatorFormatter());
				builder.Append(query);
				qs = builder.ToSql();
			} else {
				RawTextNode for_ = (RawTextNode)(query);
				qs = for_.GetText();
				// This flag makes ExecuteQuery run the raw text unparsed.
				qw = true;
			}
			
			CacheReader r = ExecuteQuery(qs, Parameters, s, qw);
			long btime = Clock.CurrentMillis();
			cT = Logger != null;
			if (cT) {
				Logger.Log(2, LogEntry.SqlCache.WithNode(Connection.GetUserConnectionId()), "Retrieving the live ResultSet is finished. Elapsed time: {0}ms", new object[]{btime - atime});
			}
			
			r = (new FiniteValueResultSet(r));
			cT = Options.AddRowNumber && Options.RowNumberOnly;
			if (cT) {
				// Row-number-only output drops the column list, so FilteredResultSet receives
				// null.
				qv = null;
			}
			
			r = (new FilteredResultSet(r, qv, changeFilter, Options, cacheColumns));
			IQueryRewriter rewriter = CreateRewriter(target);
			cT = rewriter == null;
			if (cT) {
			} else {
				SqlStatement ow = (new SqlStatement(qs, query, StatementKind.Select));
				r = (new MappedResultSet(rewriter, ow, r));
				// Key names are remapped to the mapped columns' default expressions. Because
				// MapKeyColumns edits the array in place, Options.KeyColumns itself changes.
				Options.KeyColumns = MapKeyColumns(r.GetColumns(), Options.KeyColumns);
			}
			
			// Incremental mode with change data capture adds only an optional row-number wrapper.
			// Incremental mode without it adds change tracking (with the version set) or soft
			// delete. Non-incremental mode adds change tracking when deletes are tracked, or soft
			// delete only when ReplicateOption contains SoftDelete.
			cT = Options.Incremental;
			if (cT) {
				cT = changeDataCapture;
				if (cT) {
					cT = Options.AddRowNumber && Options.RowNumberOnly;
					if (cT) {
						r = (new RowNumberResultSet(r, Options.RowNumberColumn));
					}
					
					cT = Logger != null;
					if (cT) {
						Logger.Log(2, LogEntry.SqlCache.WithNode(Connection.GetUserConnectionId()), "Change data capture is always employing the soft_delete mechanism whatever the ReplicateOption is set to", new object[0]);
					}
					
				} else {
					cT = Options.TrackDeletes;
					if (cT) {
						r = (new ChangeTrackingResultSet(r, Options.DeleteMode, Options.DeletedFlagColumn, Options.IncludeDeleted, false, Options.DeletedTimeColumn));
						((ChangeTrackingResultSet)(r)).SetVersion(Options.Version);
					} else {
						r = new SoftDeleteResultSet(r);
					}
					
				}
				
			} else {
				cT = Options.TrackDeletes;
				if (cT) {
					r = (new ChangeTrackingResultSet(r, Options.DeleteMode, Options.DeletedFlagColumn, Options.IncludeDeleted, true, Options.DeletedTimeColumn));
				} else {
					cT = StringUtil.ContainsItem(Options.ReplicateOption, "SoftDelete");
					if (cT) {
						r = new SoftDeleteResultSet(r);
					}
					
				}
				
			}
			
			long ctime = Clock.CurrentMillis();
			cT = Logger != null;
			if (cT) {
				Logger.Log(2, LogEntry.SqlCache.WithNode(Connection.GetUserConnectionId()), "Transforming ResultSet is finished. Elapsed time: {0}ms", new object[]{ctime - btime});
			}
			
			// Runs only when the source table's columns were cached. Raw text with no table name
			// skips it.
			cT = qy == null || this.columnCache.Get(qy) == null;
			if (cT) {
			} else {
				r = (new PseudoColumnFilter(r, this.columnCache.Get(qy), Options.KeyColumns, Logger));
			}
			
			long dtime;
			try {
				// Only a positive RowLimit adds the trial wrapper.
				cT = Connection.RowLimit > 0;
				if (cT) {
					r = new TrialLimitedResultSet(r, Connection.RowLimit);
				}
				
				// KeyedRowReader must be the outermost wrapper, because its max value and key
				// string are read after Write to build the result row.
				r = new KeyedRowReader(r, Options, changeDataCapture);
				BatchResult qz = target.Write(r, qr.GetTableName(), Options);
				CacheReader rs2 = CreateResult(qz, Connection, ((KeyedRowReader)(r)).GetMaxValue(), ((KeyedRowReader)(r)).GetKeyString());
				return rs2;
			} catch (Exception x) {
				cT = Logger != null;
				if (cT) {
					Logger.Log(0, LogEntry.SqlCache.WithNode(Connection.GetUserConnectionId()), "Cache failed: " + StringUtil.GetExceptionMessage(x), new object[0]);
				}
				
				throw;
			} finally {
				// Close errors are swallowed so they neither hide a write exception nor skip the
				// elapsed-time log.
				try {
					cT = r != null;
					if (cT) {
						r.Close();
					}
					
				} catch (Exception e) {
				}
				
				dtime = Clock.CurrentMillis();
				cT = Logger != null;
				if (cT) {
					Logger.Log(2, LogEntry.SqlCache.WithNode(Connection.GetUserConnectionId()), "Caching is finished. Elapsed time: {0}ms", new object[]{dtime - atime});
				}
				
			}
		} 

		/// <summary>
		/// Checks that the destination table exists by reading its columns through the data access.
		/// Any exception or an empty column list yields an empty result with only a log entry.
		/// Otherwise the UseStatement is rendered, executed, keyed and written.
		/// </summary>
		public CacheReader GetDeletedRows() {
			AlterTableStatement cacheQuery = Statement.AsAlterTable();
			ColumnDefinition[] meta;
			try {
				ObjectName table = cacheQuery.GetTableName();
				string schema = table.GetSchema();
				string qualifier = table.GetQualifier();
				string name = table.GetName();
				ConnectionCore store = GetDataAccess();
				meta = store.GetColumns(schema, qualifier, name, null);
			} catch (Exception e) {
				meta = null;
			}
			
			bool cT = meta == null || meta.Length == 0;
			if (cT) {
				cT = Logger != null;
				if (cT) {
					Logger.Log(2, LogEntry.SqlCache.WithNode(Connection.GetUserConnectionId()), "Skipping GetDeleted: The Destination table does not exist.", new object[0]);
				}
				
				CacheReader empty = CreateResult(new BatchResult(), Connection, null, null);
				return empty;
			}
			
			CommandExecutorBase target = GetTransfer();
			UseStatement qry = (UseStatement)(cacheQuery.GetQuery());
			DriverProvider builder = DriverProvider.Create();
			builder.SetFormatter(Connection.GetSeparatorFormatter());
			builder.Append(qry);
			string cmd = builder.ToSql();
			CacheReader r = ExecuteQuery(cmd, Parameters, ExecutionMode, false);
			try {
				r = new KeyedRowReader(r, Options, changeDataCapture);
				int writeMode = Options.WriteMode;
				// Bit 1 of WriteMode is flipped only for this delete write and restored
				// afterwards, also when Write throws.
				Options.WriteMode ^= 1;
				BatchResult written;
				try {
					written = target.Write(r, cacheQuery.GetTableName(), Options);
				} finally {
					Options.WriteMode = writeMode;
				}
				CacheReader rs = CreateResult(written, Connection, ((KeyedRowReader)(r)).GetMaxValue(), ((KeyedRowReader)(r)).GetKeyString());
				return rs;
			} catch (Exception e) {
				cT = Logger != null;
				if (cT) {
					Logger.Log(0, LogEntry.SqlCache.WithNode(Connection.GetUserConnectionId()), "Delete from Cache failed: " + StringUtil.GetExceptionMessage(e), new object[0]);
				}
				
				throw;
			} finally {
				try {
					cT = r != null;
					if (cT) {
						r.Close();
					}
					
				} catch (Exception e) {
				}
				
			}
		} 

		/// <summary>
		/// A new context is registered only when Options has none. The name returned here is what
		/// Build later releases.
		/// </summary>
		private string CreateTempContext() {
			bool cT = StringUtil.IsBlank(Options.TempContext);
			if (cT) {
				string r = TempContextRegistry.CreateName(this, DateTimeValue.Now());
				TempContextRegistry.Register(r, true);
				Options.TempContext = r;
				string rs = r;
				return rs;
			}
			
			return null;
		} 

		private void ReleaseTempContext(string a) {
			// A blank name does nothing. Otherwise the context is unregistered and Options is
			// cleared so a later Build can create a new one.
			bool cT = StringUtil.IsBlank(a);
			if (!cT) {
				TempContextRegistry.Remove(a);
				Options.TempContext = null;
			}
			
		} 

		/// <summary>
		/// Data access takes priority and must be a CommandExecutorBase. Otherwise the transfer is
		/// used. Having neither throws.
		/// </summary>
		private CommandExecutorBase GetTransfer() {
			bool cT = dataAccess != null;
			CommandExecutorBase r;
			if (cT) {
				cT = dataAccess is CommandExecutorBase;
				if (cT) {
					r = (CommandExecutorBase)(dataAccess);
				} else {
					throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Unable to cast the DataContext to IBulkTransfer", new object[0]);
				}
				
				return r;
			}
			
			cT = transfer == null;
			if (cT) {
				throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Unable to cast the DataContext to IBulkTransfer", new object[0]);
			}
			
			r = transfer;
			return r;
		} 

		/// <summary>
		/// Data access takes priority. Otherwise the transfer must be a ConnectionCore or this
		/// throws.
		/// </summary>
		private ConnectionCore GetDataAccess() {
			bool cT = dataAccess != null;
			ConnectionCore r;
			if (cT) {
				r = dataAccess;
			} else {
				cT = !(transfer is ConnectionCore);
				if (cT) {
					throw ErrorFactory3.Create(ErrorCode.InvalidOperation, "Unable to cast the Transfer to IDataAccess", new object[0]);
				}
				
				r = (ConnectionCore)(transfer);
			}
			
			return r;
		} 

		/// <summary>
		/// Returns null for a blank id or an id not in the map. The lookup uses the normalized id
		/// under the map lock.
		/// </summary>
		private ConnectionCore FindTransaction(string a) {
			bool cT = StringUtil.IsBlank(a);
			if (!cT) {
				string txid = StringUtil.NormalizeId(a);
				lock (SharedTransactions) {
					cT = SharedTransactions.ContainsKey(txid);
					if (cT) {
						ConnectionCore r = SharedTransactions.Get(txid);
						return r;
					}
				}
			}
			
			return null;
		} 

		/// <summary>
		/// Starts from writeTarget. A pattern rewriter is added only when names are limited or the
		/// target is an ISqlExecutor. Otherwise writeTarget is returned unchanged, and when that is
		/// null CacheQuery skips the mapping step.
		/// </summary>
		private IQueryRewriter CreateRewriter(CommandExecutorBase qr) {
			IQueryRewriter w = writeTarget;
			// For example, MaxNameLength 0 with StrictNames false means no name limit.
			bool limitNames = Options.MaxNameLength > 0 || Options.StrictNames;
			bool isExecutor = qr is ISqlExecutor;
			bool cT = limitNames || isExecutor;
			if (cT) {
				PatternRewriter patternRewriter = new PatternRewriter();
				cT = limitNames;
				if (cT) {
					patternRewriter.SetMaxRows(Options.MaxNameLength);
					patternRewriter.SetStrict(Options.StrictNames);
				}
				
				cT = isExecutor;
				if (cT) {
					string name = null;
					string sql = "SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = 'IDENTIFIER_PATTERN'";
					PlanOwner request = (new PlanOwner(SqlStatement.Parse(sql), 1, null, null));
					QueryRequest pr = null;
					CacheReader rs = null;
					try {
						pr = ((ISqlExecutor)(qr)).Prepare(request);
						rs = ((ISqlExecutor)(qr)).Execute(pr, null, 0);
						// Only the first row of the pattern query is read.
						cT = rs.Read();
						if (cT) {
							name = (string)(rs.GetValue(0, 16));
						}
						
					} catch (Exception e) {
						// A failed pattern lookup is logged and the rewriter keeps no pattern.
						cT = Logger != null;
						if (cT) {
							Logger.Log(3, LogEntry.SqlCache.WithNode(Connection.GetUserConnectionId()), " Unable to get the identifier pattern to normalize the column name, error: {0}", new object[]{StringUtil.GetExceptionMessage(e)});
						}
						
					} finally {
						try {
							cT = rs != null;
							if (cT) {
								rs.Close();
							}
							
						} catch (Exception e) {
						}
						
						try {
							cT = pr != null;
							if (cT) {
								pr.Close();
							}
							
						} catch (Exception e) {
						}
						
					}
					
					cT = StringUtil.IsBlank(name);
					if (cT) {
					} else {
						patternRewriter.SetPattern(name);
					}
					
				}
				
				// Composition order is writeTarget first, then the pattern rewriter.
				w = w != null ? (IQueryRewriter)(new CompositeRewriter(w, patternRewriter)) : patternRewriter;
				// The target's own rewriter is added only when the target is a TransactionHelper.
				cT = qr is TransactionHelper && ((TransactionHelper)(qr)).GetRewriter() != null;
				if (cT) {
					w = new CompositeRewriter(w, ((TransactionHelper)(qr)).GetRewriter());
				}
				
			}
			
			IQueryRewriter result = w;
			return result;
		} 

		/// <summary>
		/// Builds a one-row static result holding the max value, affected rows, last key string,
		/// error code and error message. On error the code is an empty string and the message is
		/// the exception text. Otherwise both are null.
		/// </summary>
		private static CacheReader CreateResult(BatchResult a, EvdeFenConnection g, object h, string p) {
			CookieCollection inputParameter = new CookieCollection();
			inputParameter.Add(h);
			inputParameter.Add(a.AffectedRows);
			inputParameter.Add(p);
			bool cT = a.Error != null;
			if (cT) {
				inputParameter.Add("");
				inputParameter.Add(StringUtil.GetExceptionMessage(a.Error));
			} else {
				inputParameter.Add(null);
				inputParameter.Add(null);
			}
			
			ColumnDefinition[] metadata = new ColumnDefinition[5];
			int index = 0;
			metadata[index++] = CreateColumn(0, "LAST_RECORD_MAX_TIME", 6, 0);
			metadata[index++] = CreateColumn(1, "AFFECTED_ROWS", 11, 0);
			metadata[index++] = CreateColumn(2, "LAST_PRIMARY_KEY", 16, 2000);
			metadata[index++] = CreateColumn(3, "LAST_ERROR_CODE", 16, 50);
			metadata[index++] = CreateColumn(4, "LAST_ERROR_MESSAGE", 16, 2000);
			ValueList<CookieCollection> data = (new ValueList<CookieCollection>());
			data.Add(inputParameter);
			StaticResultSet ac = new StaticResultSet((ConnectionBase2)(g), metadata, data);
			// The affected row count is set on the result set as well as stored in the row.
			ac.SetAffectedRows(a.AffectedRows);
			ac.Open();
			CacheReader rs = ac;
			return rs;
		} 

		private static ColumnMetadata CreateColumn(int a, string g, int h, int p) {
			// The name is passed in two positions. Every other flag is fixed.
			ColumnMetadata f = (new ColumnMetadata(a, "", "", "", "", g, g, h, 0, p, 0, 0, false, false, false, true, true, false, false, null, null, null));
			ColumnMetadata rs = f;
			return rs;
		} 

		private static KeyedStore<string, string> ToOptionMap(BufferList<OptionClause> a) {
			// A null or empty option list returns null, and that null is what CacheSettings.Parse
			// receives. Names are lowercased before being stored.
			bool cT = a != null && a.Size() > 0;
			if (cT) {
				KeyedStore<string, string> d = (new KeyedStore<string, string>());
				BufferEnumerator<OptionClause> w = a.Iterate();
				try {
					while (w.MoveNext()) {
						OptionClause g = w.Current;
						d.Put(g.GetName().ToLower(), g.GetValue().Evaluate().AsString(""));
					}
				} finally {
					// The enumerator is disposed even when evaluating a value throws.
					cT = w == null;
					if (!cT) {
						((System.IDisposable)(w)).Dispose();
					}
				}
				
				KeyedStore<string, string> rs = d;
				return rs;
			}
			
			return null;
		} 

		/// <summary>
		/// A static map shared by every instance in the process, keyed by normalized transaction
		/// id. BeginTransaction adds entries, commit and rollback remove them, and each access in
		/// this class locks the map.
		/// </summary>
		public static KeyedStore<string, ConnectionCore> SharedTransactions = new KeyedStore<string, ConnectionCore>();
	}
}

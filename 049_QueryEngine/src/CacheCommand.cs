/*
 * Runs a CACHE statement and reports its outcome as a result set. The parsed statement picks the
 * action: open, commit or roll back a named transaction kept in the static openTransactions table,
 * rename a table, copy source rows into a target through a bulk transfer, or feed a select's rows
 * to that transfer. Open must come before ValidateCommand and ExecuteCache, because both read the
 * Options that LoadOptions builds there. EnsureTransaction chooses the provider that
 * GetBulkTransfer and GetDataAccess later return. A key is registered in EntryRegistry during
 * execution and is removed by ExecuteCache or by Close.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;


namespace QueryEngine
{
    internal class CacheCommand : StatementBase
    {

        /// <summary>
        /// Built once by LoadOptions and cleared by Initialize. ValidateCommand and CacheRows read
        /// it, and fjn holds the EntryRegistry key while one is registered.
        /// </summary>
        public AlterOptions Options;

        /// <summary>
        /// Provider given through SetTransaction or found by id in EnsureTransaction. When set,
        /// GetBulkTransfer and GetDataAccess return it ahead of ownTransfer, and Close leaves it
        /// open.
        /// </summary>
        private BaseProvider transaction;

        /// <summary>
        /// When non-null, ExecuteSource prepares source SQL on this provider and ReleaseCursor
        /// hands Q back to it instead of using the base release.
        /// </summary>
        private BaseProvider targetAccess;

        /// <summary>
        /// Provider this command creates for itself in EnsureTransaction when the statement names
        /// no transaction; Close calls rP on it and drops the reference.
        /// </summary>
        private BulkOperationBase2 ownTransfer;

        /// <summary>
        /// Optional mapper from SetColumnMapper. BuildColumnMapper returns it unchanged or chains
        /// it ahead of an IdentifierColumnMapper.
        /// </summary>
        private IColumnMapper columnMapper;

        /// <summary>
        /// A non-empty list makes CacheRows wrap the rows in a MappedRowSet even when no other
        /// mapping option is on.
        /// </summary>
        private ColumnList<ColumnDefinition2> bindings;

        /// <summary>
        /// Column metadata per source column, keyed by StringUtil.cH of the qualified name, so
        /// repeated CacheRows calls on one instance skip the metadata lookup.
        /// </summary>
        private SynchronizedTable<string, ColumnCollection2> columnCache = new SynchronizedTable<string, ColumnCollection2>();

        /// <summary>
        /// When true, ExecuteSource reads through an ICdcSource and CacheRows replaces the marker
        /// row sets with the optional RowNumberRowSet.
        /// </summary>
        private bool changeDataCapture = false;

        /// <summary>
        /// Decides who removes the EntryRegistry key: ExecuteCache's finally block when false,
        /// Close when true.
        /// </summary>
        private bool executionStarted = false;

        public CacheCommand()
            :
            this(true)
        {
        }

        /// <summary>
        /// The flag goes into D. When D is true, ValidateCommand requires the provider to allow
        /// CacheFlag; the parameterless constructor passes true.
        /// </summary>
        public CacheCommand(bool b)
        {
            this.D = b;
        }

        public void SetTransaction(BaseProvider b)
        {
            transaction = b;
        }

        public void SetColumnMapper(IColumnMapper b)
        {
            columnMapper = b;
        }

        public void SetBindings(ColumnList<ColumnDefinition2> b)
        {
            bindings = b;
        }

        /// <summary>
        /// Options is cleared because LoadOptions rebuilds only when it is null. Without the reset,
        /// the next Open would keep the options of the previous statement.
        /// </summary>
        public override void Initialize(SqlText b)
        {
            base.Initialize(b);
            Options = null;
        }

        /// <summary>
        /// Options is loaded after base.Open, and only when j is non-null; otherwise Options stays
        /// null.
        /// </summary>
        public override void Open()
        {
            base.Open();
            this.LoadOptions();
        }

        /// <summary>
        /// The self-created provider is released first. The registry key is then removed only if
        /// BeginExecution ran, since ExecuteCache leaves the key in place in that case.
        /// </summary>
        public override void Close()
        {
            if (ownTransfer is BaseProvider)
            {
                ((BaseProvider)ownTransfer).rP();
            }
            ownTransfer = null;
            if (executionStarted)
            {
                ReleaseCacheKey(Options.fjn);
            }
            base.Close();
        }

        public override ConnectionHandle BeginExecution()
        {
            // Set before delegating, so ExecuteCache keeps its cache key registered and leaves the
            // removal to Close.
            executionStarted = true;
            ConnectionHandle handle = base.BeginExecution();
            return handle;
        }

        /// <summary>
        /// Reads Options.w, Options.y and Options.c, so Open must already have run LoadOptions;
        /// otherwise Options is null for select and column-source queries.
        /// </summary>
        protected internal override void ValidateCommand()
        {
            base.ValidateCommand();
            if (this.D && !j.xb(CacheOperationFlags.CacheFlag))
            {
                throw ErrorFactory.q("CacheStatement", "The provider does not allow the \"{0}\" operation.", new object[] {
			"CACHE"
		});
            }
            if (F == null)
            {
                throw ErrorFactory.q("ExecutionException", "Invalid query [{0}].", new object[] {
			"<NULL>"
		});
            }
            if (F.cq() == null)
            {
                throw ErrorFactory.q("ExecutionException", "Invalid query [{0}].", new object[] {
			F.g()
		});
            }
            // A statement with no query node is valid only when hx (the form ExecuteCache sends to
            // RenameTable) or hT reports true.
            ConnectionBuilder statement = F.cq();
            IQueryNode query = statement.q();
            if (query == null)
            {
                if (!statement.hx() && !statement.hT())
                {
                    throw ErrorFactory.q("ExecutionException", "Invalid query [{0}].", new object[] {
				F.g()
			});
                }
            }
            else
            {
                // Batch size must be at least 1: w = 0 is rejected and w = 1 passes. Transaction
                // size is checked only when y is set (the statement names no transaction); c = -1
                // passes and c = -2 is rejected.
                if (query is SelectStatement2 || query is ColumnSource)
                {
                    if (Options.w < 1)
                    {
                        throw (new System.Exception(ErrorFactory.R("Invalid batch size: [{0}]", new object[] {
					Options.w
				})));
                    }
                    if (Options.y && Options.c < -1)
                    {
                        throw (new System.Exception(ErrorFactory.R("Invalid transaction size: [{0}]", new object[] {
					Options.c
				})));
                    }
                }
                else
                {
                    // Any other query node is accepted only if it is a LiteralNode, whose text
                    // CacheRows later runs as a local view.
                    if (!(F.cq().q() is LiteralNode))
                    {
                        throw ErrorFactory.q("ExecutionException", "Unsupported cache query: {0}", new object[] {
					StatementBase.L().MW(query)
				});
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when hT reports true. When the id is the kind the transaction methods
        /// reject as missing, a provider is created and started with rr, but only if neither
        /// transaction nor ownTransfer exists yet, so repeated calls reuse it. The provider from
        /// He(true) must be a BulkOperationBase2, or the cast throws. A named id must already be
        /// open in openTransactions.
        /// </summary>
        protected internal override void EnsureTransaction()
        {
            ConnectionBuilder statement = F.cq();
            string transactionId = statement.O();
            if (!statement.hT())
            {
                if (StringUtil.yv(transactionId))
                {
                    if (transaction == null && ownTransfer == null)
                    {
                        BaseProvider session = j.He(true);
                        ownTransfer = ((BulkOperationBase2)session);
                        session.rr();
                    }
                }
                else
                {
                    transaction = FindTransaction(transactionId);
                    if (transaction == null)
                    {
                        throw ErrorFactory.q("ExecutionException", "The transaction [{0}] does not exist.", new object[] {
					transactionId
				});
                    }
                }
            }
        }

        /// <summary>
        /// The tests run in a fixed order and the first match wins: S open, L commit, E rollback,
        /// hx rename, column source or literal to CacheRows, select to DeleteFromCache. Anything
        /// else throws.
        /// </summary>
        protected internal override DbConnection2 ExecuteCache()
        {
            ConnectionBuilder statement = ApplyAliasOverrides(F.cq());
            IQueryNode query = statement.q();
            string transactionId = statement.O();
            // Taken before the try block so that the finally block can remove it. It is null when
            // a key was already registered, and then nothing is removed here.
            string cacheKey = this.AcquireCacheKey();
            DbConnection2 result;
            DebugTrace.Trace("Execute Cache", new object[] {
		F.g()
	});
            try
            {
                if (statement.S())
                {
                    result = OpenTransaction(transactionId);
                    return result;
                }
                if (statement.L())
                {
                    result = CommitTransaction(transactionId);
                    return result;
                }
                if (statement.E())
                {
                    result = RollbackTransaction(transactionId);
                    return result;
                }
                if (statement.hx())
                {
                    result = RenameTable(statement.bs(), statement.hi());
                    return result;
                }
                if (query is ColumnSource || statement.q() is LiteralNode)
                {
                    result = this.CacheRows();
                    return result;
                }
                if (query is SelectStatement2)
                {
                    result = DeleteFromCache();
                    return result;
                }
                throw ErrorFactory.q("CacheStatement", "Unsupported cache query: {0}", new object[] {
			StatementBase.L().MW(statement.q())
		});
            }
            finally
            {
                // Once BeginExecution has run, the key stays registered until Close, which removes
                // it through Options.fjn.
                if (!executionStarted)
                {
                    ReleaseCacheKey(cacheKey);
                }
            }
        }

        /// <summary>
        /// With a parsed statement, the affected row count is logged as a cache message; otherwise
        /// the ColumnBinder path runs only when j.sP() is true. Both paths then pass through base
        /// processing and ExtraProperties.J.
        /// </summary>
        protected internal override DbConnection2 ProcessResult(DbConnection2 result)
        {
            long affected = result.Hm();
            if (F.cq() != null)
            {
                j.Tl(LogFormat.k("Cache: {0} rows inserted or updated.", new object[] {
			affected
		}), 1, "META", "Cache ");
            }
            else
            {
                if (j.sP())
                {
                    ColumnBinder.R((IConnectionSettings)j, F, G, affected, eqa);
                }
            }
            result = base.ProcessResult(result);
            ExtraProperties properties = j.KG();
            properties.J(this.a(), F, result);
            return result;
        }

        /// <summary>
        /// With no targetAccess the base release is used. Otherwise Q, which was prepared on
        /// targetAccess, goes back through PV after base.x is set; a null Q does nothing.
        /// </summary>
        public override void ReleaseCursor()
        {
            if (targetAccess == null)
            {
                base.ReleaseCursor();
                return;
            }
            if (Q != null)
            {
                base.x = true;
                targetAccess.PV(Q);
            }
        }

        /// <summary>
        /// Merges connection options from j.Kj() with the statement's own items, converted by
        /// ToPropertyMap, and with statement flags into a new AlterOptions. A parse failure is
        /// rethrown with only StringUtil.vb's text of the error.
        /// </summary>
        private void LoadOptions()
        {
            if (Options == null && j != null)
            {
                ConnectionOptions connectionOptions = null;
                try
                {
                    connectionOptions = ConnectionOptions.L(j.Kj(), ToPropertyMap(F.cq().hM()), null);
                }
                catch (System.Exception e)
                {
                    throw new System.Exception(StringUtil.vb(e));
                }
                // Supplies the fixed default for fks when the configured value is rejected by yv,
                // so fjr below always carries a value.
                if (StringUtil.yv(connectionOptions.fks))
                {
                    connectionOptions.fks = "evdefen_c_temp";
                }
                ConnectionBuilder statement = F.cq();
                // A null builder is replaced by an empty one, so the flag tests below run on
                // defaults instead of failing.
                statement = (statement == null) ? new ConnectionBuilder(null) : statement;
                IQueryNode query = statement.q();
                Options = new AlterOptions();
                // h is 1 when M() is true. Otherwise it is 3 for column source or literal, 4 for
                // select, and 0 for anything else. CacheRows treats h <= 1 as a reason to force
                // mode 2.
                if (!statement.M())
                {
                    if (query is ColumnSource || query is LiteralNode)
                    {
                        Options.h = 3;
                    }
                    else
                    {
                        if (query is SelectStatement2)
                        {
                            Options.h = 4;
                        }
                        else
                        {
                            Options.h = 0;
                        }
                    }
                }
                else
                {
                    Options.h = 1;
                }
                // R starts as 56 | 2 only when fke is set and the statement's k() is false, else
                // as 0. The h() flag or option C then adds bit 1; for example, fke with C gives 56
                // | 2 | 1.
                if (!statement.k() && connectionOptions.fke)
                {
                    Options.R = 56 | 2;
                }
                else
                {
                    Options.R = 0;
                }
                if (statement.h() || connectionOptions.C)
                {
                    Options.R = Options.R | 1;
                }
                // T collects independent bits: 1 from i() or o, 2 from F, and 4 from fkj. For
                // example, o and fkj together give 5.
                Options.T = 0;
                if (statement.i() || connectionOptions.o)
                {
                    Options.T = Options.T | 1;
                }
                if (connectionOptions.F)
                {
                    Options.T = Options.T | 2;
                }
                if (connectionOptions.fkj)
                {
                    Options.T = Options.T | 4;
                }
                // fkm takes precedence: a is 1 whenever fkm is set, 2 only when fkn alone is set,
                // and otherwise 0.
                if (connectionOptions.fkm)
                {
                    Options.a = 1;
                }
                else
                {
                    if (connectionOptions.fkn)
                    {
                        Options.a = 2;
                    }
                    else
                    {
                        Options.a = 0;
                    }
                }
                Options.u = false;
                Options.w = connectionOptions.k;
                Options.c = connectionOptions.fko;
                Options.F = connectionOptions.a;
                Options.fjn = null;
                Options.x = !connectionOptions.j;
                Options.V = connectionOptions.V;
                // y is true when the statement carries no transaction id by the yv test;
                // ValidateCommand checks transaction size only then.
                Options.y = StringUtil.yv(statement.O());
                Options.O = connectionOptions.W ? 0 : 1;
                Options.fjp = connectionOptions.i;
                Options.s = connectionOptions.y;
                Options.fjq = true;
                Options.fjr = connectionOptions.fks;
                Options.fjs = connectionOptions.fki;
                Options.fjt = connectionOptions.w;
                Options.G = connectionOptions.Q;
                Options.i = connectionOptions.fkr;
                Options.N = connectionOptions.e;
                Options.S = connectionOptions.fkp;
                // Each value is 0 when the text is rejected by yv, otherwise 1 or 2 depending on
                // QX. An exception is swallowed, and if it comes while computing X, k is left
                // unassigned as well.
                try
                {
                    Options.X = (StringUtil.yv(connectionOptions.flb) ? 0 : (StringUtil.QX(connectionOptions.flb, false) ? 1 : 2));
                    Options.k = (StringUtil.yv(connectionOptions.flc) ? 0 : (StringUtil.QX(connectionOptions.flc, false) ? 1 : 2));
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs AliasOverrideRewriter with the connection's schema and alias overrides and replace
        /// flags 7 over a Cache SqlText wrapping the statement. It returns the same object it
        /// received, so whatever ProcessQuery changes through that wrapper is what ExecuteCache
        /// sees.
        /// </summary>
        private ConnectionBuilder ApplyAliasOverrides(ConnectionBuilder statement)
        {
            AliasOverrideRewriter rewriter = new AliasOverrideRewriter();
            rewriter.SetSchemaOverride(j.Dl());
            rewriter.SetAliasOverride(j.Da());
            rewriter.SetReplaceFlags(7);
            SqlText text = new SqlText(null, (IQueryNode)statement, CommandKind.Cache);
            rewriter.ProcessQuery(text);
            return statement;
        }

        /// <summary>
        /// Under the lock on openTransactions, the id is normalised with cI and rejected if already
        /// present. A new provider is created with He(true), prepared with rr and rK, and stored
        /// under that key. The result set is empty.
        /// </summary>
        private DbConnection2 OpenTransaction(string transactionId)
        {
            if (StringUtil.yv(transactionId))
            {
                throw ErrorFactory.q("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            bool lockTaken = false;
            SynchronizedTable<string, BaseProvider> table = default(SynchronizedTable<string, BaseProvider>);
            try
            {
                // Enter with ref lockTaken lets the finally block call Exit only when the lock was
                // actually acquired.
                Monitor.Enter(table = openTransactions, ref lockTaken);
                string key = StringUtil.cI(transactionId);
                if (openTransactions.ContainsKey(key))
                {
                    throw ErrorFactory.q("ExecutionException", "Transaction [{0}] is already open.", new object[] {
				transactionId
			});
                }
                BaseProvider session = j.He(true);
                session.rr();
                session.rK();
                openTransactions.Swap(key, session);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(table);
                }
            }
            if (epq != null)
            {
                epq.LogDetail(3, "[" + j.t() + "|Q-Id]\t[SQL |Transc] ", "The transaction \'" + transactionId + "\' is opened.", "SQL ", "Transc");
            }
            // Transaction commands return rows, not data, so the builder with limit 0 yields an
            // empty result set.
            DbConnection2 result = new ResultSetBuilder(j, null).ApplyLimit(0).GetResultSet();
            return result;
        }

        /// <summary>
        /// Looks up the normalised id under the lock; an unknown id throws before anything changes.
        /// ro and then rP run on the provider before the entry is removed, so an exception from
        /// either leaves the entry in the table.
        /// </summary>
        private DbConnection2 CommitTransaction(string transactionId)
        {
            if (StringUtil.yv(transactionId))
            {
                throw ErrorFactory.q("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            bool lockTaken = false;
            SynchronizedTable<string, BaseProvider> table = default(SynchronizedTable<string, BaseProvider>);
            BaseProvider session;
            try
            {
                Monitor.Enter(table = openTransactions, ref lockTaken);
                string key = StringUtil.cI(transactionId);
                if (openTransactions.ContainsKey(key))
                {
                    session = openTransactions.GetItem(key);
                }
                else
                {
                    throw ErrorFactory.q("ExecutionException", "The transaction [{0}] does not exist.", new object[] {
				transactionId
			});
                }
                session.ro();
                session.rP();
                openTransactions.RemoveItem(key);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(table);
                }
            }
            if (epq != null)
            {
                epq.LogDetail(3, "[" + j.t() + "|Q-Id]\t[SQL |Transc] ", "The transaction \'" + transactionId + "\' is committed.", "SQL ", "Transc");
            }
            DbConnection2 result = new ResultSetBuilder(j, null).ApplyLimit(0).GetResultSet();
            return result;
        }

        /// <summary>
        /// Same sequence as CommitTransaction except that rm is called instead of ro. The entry is
        /// removed only after rm and rP both return.
        /// </summary>
        private DbConnection2 RollbackTransaction(string transactionId)
        {
            if (StringUtil.yv(transactionId))
            {
                throw ErrorFactory.q("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            bool lockTaken = false;
            SynchronizedTable<string, BaseProvider> table = default(SynchronizedTable<string, BaseProvider>);
            BaseProvider session;
            try
            {
                Monitor.Enter(table = openTransactions, ref lockTaken);
                string key = StringUtil.cI(transactionId);
                if (openTransactions.ContainsKey(key))
                {
                    session = openTransactions.GetItem(key);
                }
                else
                {
                    throw ErrorFactory.q("ExecutionException", "The transaction [{0}] does not exist.", new object[] {
				transactionId
			});
                }
                session.rm();
                session.rP();
                openTransactions.RemoveItem(key);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(table);
                }
            }
            if (epq != null)
            {
                epq.LogDetail(3, "[" + j.t() + "|Q-Id]\t[SQL |Transc] ", "The transaction \'" + transactionId + "\' is rollbacked.", "SQL ", "Transc");
            }
            DbConnection2 result = new ResultSetBuilder(j, null).ApplyLimit(0).GetResultSet();
            return result;
        }

        /// <summary>
        /// Builds an AlterTableStatement2 whose condition holds the new name and whose target is
        /// source, prints it to SQL, prepares it on GetDataAccess, and runs it with no parameters.
        /// Q is kept so ReleaseCursor can release it. Failures are logged and rethrown.
        /// </summary>
        private DbConnection2 RenameTable(QueryField source, string newName)
        {
            if (source == null || StringUtil.yv(source.GetColumnName()) || StringUtil.yv(newName))
            {
                throw new System.Exception("Cannot rename table without original name and new name");
            }
            ColumnCondition condition = new ColumnCondition(new QueryField(newName));
            AlterTableStatement2 alter = new AlterTableStatement2(null);
            alter.R(condition);
            alter.xr(source);
            FormulaPrinter printer = FormulaPrinter.C();
            printer.g(alter);
            SessionContext context = new SessionContext(SqlText.g(printer.p()), 1, null, null);
            if (epq != null)
            {
                epq.LogDetail(4, "[" + j.t() + "|Q-Id]\t[EXEC|Orignl] ", "Executing SQL: \'" + context.GetSession().g() + "\'.", "EXEC", "Orignl");
            }
            DbConnection2 result;
            try
            {
                Q = GetDataAccess().Pj(context);
                DbConnection2 executed = GetDataAccess().yj(Q, new DataValueCollection(), 0);
                if (epq != null)
                {
                    epq.LogDetail(3, "[" + j.t() + "|Q-Id]\t[EXEC|Orignl] ", "Executed SQL: \'" + context.GetSession().g() + "\'.", "EXEC", "Orignl");
                }
                result = executed;
            }
            catch (System.Exception e)
            {
                if (epq != null)
                {
                    epq.LogDetail(1, "[" + j.t() + "|Q-Id]\t[SQL |Transc] ", "Error: " + StringUtil.vb(e), "SQL ", "Transc");
                }
                throw;
            }
            return result;
        }

        /// <summary>
        /// Without targetAccess, a new statement runs the SQL: a LocalViewStatement for literal
        /// text, or one from CommandFactory otherwise, each given f() and mode. With targetAccess,
        /// the SQL is prepared there as Q and executed directly, or through the CDC source when
        /// changeDataCapture applies.
        /// </summary>
        private DbConnection2 ExecuteSource(string sql, DataValueCollection values, int mode, bool localView)
        {
            StatementBase statement;
            if (targetAccess == null)
            {
                if (localView)
                {
                    LocalViewStatement view = new LocalViewStatement();
                    view.O(j);
                    view.Initialize(new SqlText(sql, null, CommandKind.None));
                    view.q(1);
                    view.Open();
                    statement = view;
                }
                else
                {
                    CommandFactory factory = new CommandFactory();
                    statement = (factory
					.VV(j, 1, sql));
                    // Statements that support it are put in cache mode 1 before they run.
                    if (statement is CacheableQueryBase)
                    {
                        ((CacheableQueryBase)statement).SetCacheMode(1);
                    }
                }
                statement.g(f());
                statement.L(mode);
                DbConnection2 result = statement.oF(values);
                return result;
            }
            if (localView)
            {
                // Literal text is wrapped as-is with CommandKind.None; generated SQL goes through
                // SqlText.g.
                Q = targetAccess.Pj(new SessionContext(new SqlText(sql, null, CommandKind.None), 1));
            }
            else
            {
                Q = targetAccess.Pj(new SessionContext(SqlText.g(sql), 1));
            }
            Q.Ky(f());
            // The CDC path needs a RealDbConnectionBase target. Otherwise the plain yj execution
            // below runs even when changeDataCapture is set.
            if (changeDataCapture && targetAccess is RealDbConnectionBase)
            {
                ICdcSource source = ((RealDbConnectionBase)targetAccess).CreateStatementBuilder(Options.f);
                return source.Vw(Q, values);
            }
            return targetAccess.yj(Q, values, mode);
        }

        /// <summary>
        /// Pipeline: run the source query, wrap it in FiniteValueRowSet, then optionally
        /// MappedRowSet, ResultSetDecorator, a marker or row-number layer and TrialRowSet, and
        /// finally IncrementalReadRowSet. The transfer writes the rows into statement.bs() and a
        /// one-row status result is returned. The finally block closes the outermost wrapper and
        /// logs the total time.
        /// </summary>
        private DbConnection2 CacheRows()
        {
            long startTime = Clock.O();
            BulkOperationBase2 transfer = GetBulkTransfer();
            ConnectionBuilder statement = F.cq();
            string sql;
            int mode = G;
            ColumnCollection2 sourceColumns = null;
            bool localView = false;
            bool mapColumns = Options.B(1);
            IQueryNode query = statement.q();
            bool multiColumn = true;
            if (query is ColumnSource)
            {
                // G is overridden by mode 2 when h is 0 or 1. With a column-source query,
                // LoadOptions set h to 1 only if M() was true.
                if (Options.h <= 1)
                {
                    mode = 2;
                }
                // A QueryBlock with exactly one field that is not a NamedQueryBlock counts as
                // single-column. MappedRowSet receives this through multiColumn.
                if (query is QueryBlock && ((QueryBlock)query).GetFieldList().C() == 1 && !(query is NamedQueryBlock))
                {
                    multiColumn = false;
                }
                // Column metadata is fetched only for a mapped single-column source. It comes from
                // targetAccess when present, otherwise from j, and is cached per qualified name.
                if (mapColumns && !multiColumn)
                {
                    QueryField field = query.bs();
                    string key = StringUtil.cH(field.GetQualifiedName());
                    if (!columnCache.ContainsKey(key))
                    {
                        if (targetAccess == null)
                        {
                            columnCache.Swap(key, new ColumnCollection2(j.yN(field.GetSchemaName(), field.GetTableName(), field.GetColumnName())));
                        }
                        else
                        {
                            columnCache.Swap(key, new ColumnCollection2(targetAccess.TQ(field.GetSchemaName(), field.GetTableName(), field.GetColumnName())));
                        }
                    }
                    sourceColumns = columnCache.GetItem(key);
                }
                FormulaPrinter printer = FormulaPrinter.C();
                printer.MM(j.si());
                printer.g(query);
                sql = printer.p();
            }
            else
            {
                // The literal's text is run as a local view, and the single-column and metadata
                // logic above is skipped.
                LiteralNode literal = (LiteralNode)query;
                sql = literal.g();
                localView = true;
            }
            DbConnection2 rows = ExecuteSource(sql, epo, mode, localView);
            long fetchTime = Clock.O();
            if (epq != null)
            {
                epq.LogDetail(2, "[" + j.t() + "|Q-Id]\t[SQL |Cache ] ", "Retrieving the live ResultSet is finished. Elapsed time: " + (fetchTime - startTime) + "ms", "SQL ", "Cache ");
            }
            rows = new FiniteValueRowSet(rows);
            // Mapping applies when option bit 1 is set, fjp is positive, or bindings holds
            // entries.
            if (mapColumns || Options.fjp > 0 || (bindings != null && bindings.C() > 0))
            {
                ColumnCollection2 mappedColumns = sourceColumns;
                // When fjx and g are both set, MappedRowSet gets no source column metadata even if
                // it was fetched above.
                if (Options.fjx && Options.g)
                {
                    mappedColumns = null;
                }
                rows = new MappedRowSet(rows, mappedColumns, bindings, Options, multiColumn);
            }
            IColumnMapper mapper = BuildColumnMapper(transfer);
            if (mapper != null)
            {
                SqlText text = new SqlText(sql, query, CommandKind.Select);
                rows = new ResultSetDecorator(mapper, text, rows);
            }
            // With e and CDC, only a RowNumberRowSet may be added (when fjx and g). With e and no
            // CDC, f selects CdcMarkerRowSet, otherwise DeletedMarkerRowSet. Without e, f selects
            // CdcMarkerRowSet, and DeletedMarkerRowSet is added only when N matches SoftDelete
            // through Qn.
            if (Options.e)
            {
                if (changeDataCapture)
                {
                    if (Options.fjx && Options.g)
                    {
                        rows = new RowNumberRowSet(rows, Options.fjz);
                    }
                    if (epq != null)
                    {
                        epq.LogDetail(2, "[" + j.t() + "|Q-Id]\t[SQL |Cache ] ", "Change data capture is always employing the soft_delete mechanism whatever the ReplicateOption is set to", "SQL ", "Cache ");
                    }
                }
                else
                {
                    if (Options.f)
                    {
                        rows = new CdcMarkerRowSet(rows);
                        Options.A = ((CdcMarkerRowSet)rows).FindFirstRegularName();
                    }
                    else
                    {
                        rows = new DeletedMarkerRowSet(rows);
                    }
                }
            }
            else
            {
                if (Options.f)
                {
                    rows = new CdcMarkerRowSet(rows);
                    Options.A = ((CdcMarkerRowSet)rows).FindFirstRegularName();
                }
                else
                {
                    if (StringUtil.Qn(Options.N, "SoftDelete"))
                    {
                        rows = new DeletedMarkerRowSet(rows);
                    }
                }
            }
            long transformTime = Clock.O();
            if (epq != null)
            {
                epq.LogDetail(2, "[" + j.t() + "|Q-Id]\t[SQL |Cache ] ", "Transforming ResultSet is finished. Elapsed time: " + (transformTime - fetchTime) + "ms", "SQL ", "Cache ");
            }
            try
            {
                // A positive j.ene caps the rows through TrialRowSet; zero or a negative value
                // adds no cap.
                if (j.ene > 0)
                {
                    rows = new TrialRowSet(rows, j.ene);
                }
                // Must be the outermost wrapper: after the transfer, the code casts rows back to
                // IncrementalReadRowSet to read the last value and key for the status row.
                rows = new IncrementalReadRowSet(rows, Options, changeDataCapture);
                AlterResult transferResult = transfer.yA(rows, statement.bs(), Options);
                return BuildStatusResult(transferResult, j, ((IncrementalReadRowSet)rows).GetLastValue(), ((IncrementalReadRowSet)rows).GetKeyString());
            }
            catch (System.Exception e)
            {
                if (epq != null)
                {
                    epq.LogDetail(0, "[" + j.t() + "|Q-Id]\t[META|Cache ] ", "Cache failed: " + StringUtil.vb(e), "META", "Cache ");
                }
                throw;
            }
            finally
            {
                // The close error is swallowed so that it cannot hide a transfer exception or stop
                // the timing log.
                try
                {
                    if (rows != null)
                    {
                        rows.HH();
                    }
                }
                catch (System.Exception)
                {
                }
                long endTime = Clock.O();
                if (epq != null)
                {
                    epq.LogDetail(2, "[" + j.t() + "|Q-Id]\t[SQL |Cache ] ", "Caching is finished. Elapsed time: " + (endTime - startTime) + "ms", "SQL ", "Cache ");
                }
            }
        }

        /// <summary>
        /// If the target's metadata lookup throws, returns null, or returns no columns, an empty
        /// status result comes back and nothing runs. Otherwise the select runs with mode G and no
        /// mapping or marker layers, and its rows go through IncrementalReadRowSet into the same
        /// bulk transfer.
        /// </summary>
        public DbConnection2 DeleteFromCache()
        {
            ConnectionBuilder statement = F.cq();
            ColumnMetadata[] targetColumns;
            QueryField target;
            try
            {
                target = statement.bs();
                targetColumns = GetDataAccess().TQ(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
            }
            catch (System.Exception)
            {
                targetColumns = null;
            }
            if (targetColumns == null || targetColumns.Length == 0)
            {
                if (epq != null)
                {
                    epq.LogDetail(2, "[" + j.t() + "|Q-Id]\t[META|Cache ] ", "Skipping GetDeleted: The Destination table does not exist.", "META", "Cache ");
                }
                return BuildStatusResult(new AlterResult(), j, null, null);
            }
            BulkOperationBase2 transfer = GetBulkTransfer();
            SelectStatement2 select = (SelectStatement2)statement.q();
            FormulaPrinter printer = FormulaPrinter.C();
            printer.MM(j.si());
            printer.g(select);
            string sql = printer.p();
            DbConnection2 rows = ExecuteSource(sql, epo, G, false);
            try
            {
                rows = new IncrementalReadRowSet(rows, Options, changeDataCapture);
                AlterResult transferResult = transfer.yA(rows, statement.bs(), Options);
                return BuildStatusResult(transferResult, j, ((IncrementalReadRowSet)rows).GetLastValue(), ((IncrementalReadRowSet)rows).GetKeyString());
            }
            catch (System.Exception e)
            {
                if (epq != null)
                {
                    epq.LogDetail(0, "[" + j.t() + "|Q-Id]\t[META|Cache ] ", "Delete from Cache failed: " + StringUtil.vb(e), "META", "Cache ");
                }
                throw;
            }
            finally
            {
                try
                {
                    if (rows != null)
                    {
                        rows.HH();
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// A key is registered only when Options.fjn is not already set, and it is stored there.
        /// Otherwise null is returned, so the caller never removes a key it did not create.
        /// </summary>
        private string AcquireCacheKey()
        {
            string result;
            if (StringUtil.yv(Options.fjn))
            {
                result = (EntryRegistry.GetOrAddKey(this, DateTimeValue.S()));
                EntryRegistry.SetFlag(result, true);
                Options.fjn = result;
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Removes the registry entry and clears Options.fjn. A key rejected by yv, such as the
        /// null from AcquireCacheKey, does nothing.
        /// </summary>
        private void ReleaseCacheKey(string cacheKey)
        {
            if (!StringUtil.yv(cacheKey))
            {
                EntryRegistry.Remove(cacheKey);
                Options.fjn = null;
            }
        }

        /// <summary>
        /// An explicit or named transaction wins and must be a BulkOperationBase2. Otherwise the
        /// self-created ownTransfer is used. Either failure throws.
        /// </summary>
        private BulkOperationBase2 GetBulkTransfer()
        {
            if (transaction != null)
            {
                if (!(transaction is BulkOperationBase2))
                {
                    throw new System.Exception("Unable to cast the DataContext to IBulkTransfer");
                }
                return (BulkOperationBase2)transaction;
            }
            else
            {
                if (ownTransfer == null)
                {
                    throw new System.Exception("Unable to cast the DataContext to IBulkTransfer");
                }
                return ownTransfer;
            }
        }

        /// <summary>
        /// Same priority as GetBulkTransfer. The fallback requires ownTransfer to also be a
        /// BaseProvider.
        /// </summary>
        private BaseProvider GetDataAccess()
        {
            if (transaction != null)
            {
                return transaction;
            }
            else
            {
                if (!(ownTransfer is BaseProvider))
                {
                    throw new System.Exception("Unable to cast the Transfer to IDataAccess");
                }
                return (BaseProvider)ownTransfer;
            }
        }

        /// <summary>
        /// Returns null for an id rejected by yv or for an unknown key. The return inside the try
        /// still runs the finally block, so the lock is always released.
        /// </summary>
        private BaseProvider FindTransaction(string transactionId)
        {
            SynchronizedTable<string, BaseProvider> table = default(SynchronizedTable<string, BaseProvider>);
            if (!StringUtil.yv(transactionId))
            {
                string key = StringUtil.cI(transactionId);
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(table = openTransactions, ref lockTaken);
                    if (openTransactions.ContainsKey(key))
                    {
                        return openTransactions.GetItem(key);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(table);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns columnMapper unchanged, possibly null, unless names need normalising (V &gt; 0
        /// or x) or the transfer is a SqlSyncSchemaDriver. Otherwise it builds an
        /// IdentifierColumnMapper, places any existing mapper before it in a CompositeMapper, and
        /// returns that.
        /// </summary>
        private IColumnMapper BuildColumnMapper(BulkOperationBase2 transfer)
        {
            IColumnMapper mapper = columnMapper;
            bool normalizeNames = Options.V > 0 || Options.x;
            bool isSyncDriver = transfer is SqlSyncSchemaDriver;
            if (!normalizeNames && !isSyncDriver)
            {
                return mapper;
            }
            IdentifierColumnMapper identifierMapper = new IdentifierColumnMapper();
            if (normalizeNames)
            {
                identifierMapper.SetRowLimit(Options.V);
                identifierMapper.SetIncludeDeleted(Options.x);
            }
            if (isSyncDriver)
            {
                string pattern = null;
                string query = "SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = 'IDENTIFIER_PATTERN'";
                SessionContext context = new SessionContext(SqlText.g(query), 1, null, null);
                ConnectionHandle handle = null;
                DbConnection2 reader = null;
                try
                {
                    handle = ((SqlSyncSchemaDriver)transfer).CreateQueryExecutor(context);
                    reader = ((SqlSyncSchemaDriver)transfer).ExecuteQuery(handle, null, 0);
                    if (reader.HP())
                    {
                        // Only the first column of the first row is read, as type 16; no row
                        // leaves pattern null.
                        pattern = (string)reader.VD(0, 16);
                    }
                }
                catch (System.Exception ex)
                {
                    // A failed lookup is only logged, and the mapper is then built without a
                    // pattern.
                    if (epq != null)
                    {
                        epq.LogListDetail(3, "[" + j.t() + "|Q-Id]\t[{1}|{2}]", " Unable to get the identifier pattern to normalize the column name, error: {0}", new string[] {
							StringUtil.vb(ex),
							"META",
							"Cache "
						}, "META", "Cache ");
                    }
                }
                finally
                {
                    // Reader and handle are closed in separate try blocks, so a failure closing
                    // the reader still lets the handle be closed.
                    try
                    {
                        if (reader != null)
                        {
                            reader.HH();
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    try
                    {
                        if (handle != null)
                        {
                            handle.KU();
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                // A pattern is set only when the lookup produced one that yv accepts.
                if (!StringUtil.yv(pattern))
                {
                    identifierMapper.SetIdentifierPattern(pattern);
                }
            }
            if (mapper != null)
            {
                return new CompositeMapper(mapper, identifierMapper);
            }
            return identifierMapper;
        }

        /// <summary>
        /// Produces one row of five cells: the last incremental value, result.U, the last key, and
        /// then either an empty error code with the message from result.h or two nulls. The row
        /// count is also set to result.U.
        /// </summary>
        private static DbConnection2 BuildStatusResult(AlterResult result, DataConnection connection, object lastValue, string lastKey)
        {
            CellBatch row = new CellBatch();
            row.Add(lastValue);
            row.Add(result.U);
            row.Add(lastKey);
            if (result.h != null)
            {
                row.Add("");
                row.Add(StringUtil.vb(result.h));
            }
            else
            {
                row.Add(null);
                row.Add(null);
            }
            ColumnMetadata[] columns = new ColumnMetadata[]
			{
				CreateColumn("LAST_RECORD_MAX_TIME", 6, 0),
				CreateColumn("AFFECTED_ROWS", 11, 0),
				CreateColumn("LAST_PRIMARY_KEY", 16, 2000),
				CreateColumn("LAST_ERROR_CODE", 16, 50),
				CreateColumn("LAST_ERROR_MESSAGE", 16, 2000)
			};
            ValueList<CellBatch> rows = new ValueList<CellBatch>();
            rows.Add(row);
            CachedResultSet resultSet = new CachedResultSet((IConnectionSettings)connection, columns, rows);
            resultSet.SetRowCount(result.U);
            resultSet.Reset();
            return resultSet;
        }

        /// <summary>
        /// Builds a fixed descriptor in which the given name serves as both names and only type and
        /// size vary.
        /// </summary>
        private static ExtendedDescriptor CreateColumn(string name, int dataType, int size)
        {
            return new ExtendedDescriptor(-1, "", "", "", "", name, name, dataType, 0, size, 0, 0, false, false, false, true, true, false, false, null, null, null);
        }

        /// <summary>
        /// Converts statement items into name/value pairs with lower-cased names and values read
        /// through be().i(""). A null or empty list gives null instead of an empty table.
        /// </summary>
        private static SynchronizedTable<string, string> ToPropertyMap(ColumnList<IContextItem> items)
        {
            if (items != null && items.C() > 0)
            {
                SynchronizedTable<string, string> properties = new SynchronizedTable<string, string>();
                using (ItemSequence<IContextItem> sequence = items.n())
                {
                    while (sequence.MoveNext())
                    {
                        IContextItem item = sequence.Current;
                        properties.Swap(item.p().ToLower(), item.v().be().i(""));
                    }
                }
                return properties;
            }
            return null;
        }

        /// <summary>
        /// Static, so transactions opened by one CacheCommand can be committed or rolled back by
        /// another. Every access in this class locks on this instance with Monitor.
        /// </summary>
        public static SynchronizedTable<string, BaseProvider> openTransactions = new SynchronizedTable<string, BaseProvider>();
    }
}

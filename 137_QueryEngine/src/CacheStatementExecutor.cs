/*
 * Runs cache statements against a cache connection. ValidateQuery checks the parsed statement and
 * PrepareQuery picks the connection: a named transaction from the shared static Transactions
 * table, an injected data access, or a newly created cache connection. ExecuteCore then sends the
 * statement to one handler: open, commit or roll back a named transaction, rename a table, copy
 * source rows into the cache through an ILogSink (CacheData), or run an mtX statement
 * (IsCancelled). Options must be built by LoadOptions, through RefreshResultName, before
 * validation and execution, and SetQuery clears it so the next refresh rebuilds it. Handlers that
 * write rows report the outcome as a one-row, five-column reader built by CreateResult.
 */
using System;
using System.Threading;

namespace QueryEngine
{
    internal class CacheStatementExecutor : QueryCommandBase
    {
        /// <summary>
        /// Null until LoadOptions fills it. ValidateQuery, ExecuteCore, CacheData and Release all
        /// read it, so it must be loaded before they run.
        /// </summary>
        public SyncOptions Options;
        /// <summary>
        /// Either injected through SetDataAccess or replaced in PrepareQuery by the connection of a
        /// named transaction. When set, it takes priority over bulkTransfer in GetBulkTransfer and
        /// GetDataAccess.
        /// </summary>
        private IExecutionSource dataAccess;
        /// <summary>
        /// When non-null, ExecuteSql, Cancel and the table-definition lookup in CacheData go
        /// through this source instead of the connection.
        /// </summary>
        private IExecutionSource sourceAccess;
        /// <summary>
        /// A cache connection that PrepareQuery creates only when there is no transaction id and no
        /// other connection. Release closes it and clears it.
        /// </summary>
        private ILogSink bulkTransfer;
        /// <summary>
        /// Optional mapper supplied by the caller. BuildColumnMapper places it in front of a
        /// ColumnNameMapper when one is needed.
        /// </summary>
        private IStatusListener columnMapper;
        /// <summary>
        /// Passed to MappedRowSource. A non-empty list alone is enough to add that wrapper in
        /// CacheData.
        /// </summary>
        private NodeList<ColumnDefinition> filters;

        /// <summary>
        /// Caching is enabled by default, so ValidateQuery requires the provider to support it.
        /// </summary>
        public CacheStatementExecutor()
            : this(true)
        {
        }

        /// <summary>
        /// Column metadata per table, keyed by the mU form of the table's g() name. It is filled on
        /// first use in CacheData, and only when columns are mapped and the row cache is off.
        /// </summary>
        private SyncHashtable<string, ColumnMetadataCollection> tableDefinitions = new SyncHashtable<string, ColumnMetadataCollection>();

        /// <summary>
        /// When true, ExecuteSql reads through the source's change feed (yr/GetChanges) and
        /// CacheData takes the change-capture wrapping path.
        /// </summary>
        private bool changeDataCapture = false;

        /// <summary>
        /// Set by Prepare. While true, ExecuteCore leaves the query statistic open and Release ends
        /// it, so the statistic covers the whole prepared lifetime.
        /// </summary>
        private bool prepared = false;

        /// <summary>
        /// b sets CacheEnabled. When it is true, ValidateQuery rejects providers without
        /// ProviderFeature.D.
        /// </summary>
        public CacheStatementExecutor(bool b)
        {
            CacheEnabled = b;
        }

        public void SetDataAccess(IExecutionSource b)
        {
            dataAccess = b;
        }

        public void SetColumnMapper(IStatusListener b)
        {
            columnMapper = b;
        }

        public void SetFilters(NodeList<ColumnDefinition> b)
        {
            filters = b;
        }

        /// <summary>
        /// Options is cleared so the next RefreshResultName parses the new statement's options
        /// rather than keeping the previous query's.
        /// </summary>
        public override void SetQuery(CommandParameter b)
        {
            base.SetQuery(b);
            Options = null;
        }

        /// <summary>
        /// The base refresh runs first. LoadOptions does nothing when Options is already set or
        /// there is no Connection.
        /// </summary>
        public override void RefreshResultName()
        {
            base.RefreshResultName();
            LoadOptions();
        }

        /// <summary>
        /// Closes the cache connection created in PrepareQuery, ends the statistic left open by a
        /// prepared run, then hands off to the base release.
        /// </summary>
        public override void Release()
        {
            // bulkTransfer is typed as ILogSink, so it is only closed through oh() when it also
            // implements IExecutionSource, as the one from CreateCacheConnection does.
            bool flag = !(bulkTransfer is IExecutionSource);
            if (!flag)
            {
                ((IExecutionSource)bulkTransfer).oh();
            }
            bulkTransfer = null;
            flag = !prepared;
            if (!flag)
            {
                // Options.evg holds the id stored by BeginQueryStat. EndQueryStat ignores an empty
                // id, so a statistic that never started is harmless here.
                EndQueryStat(Options.evg);
            }
            base.Release();
        }

        public override IResultCursor Prepare()
        {
            // The flag is set before the base call, so any execution during or after preparation
            // defers EndQueryStat to Release.
            prepared = true;
            IResultCursor result = base.Prepare();
            return result;
        }

        protected internal override void ValidateQuery()
        {
            base.ValidateQuery();
            mhP statement;
            DbObject node;
            // When caching is enabled the provider must report ProviderFeature.D; otherwise the
            // whole statement is refused before any other check.
            bool flag = CacheEnabled && !Connection.HasProviderFlag(ProviderFeature.D);
            if (flag)
            {
                throw ErrorFactory2.g("CacheStatement", "The provider does not allow the \"{0}\" operation.", new object[1]
				{
					"CACHE"
				});
            }
            flag = base.CurrentQuery == null;
            if (flag)
            {
                throw ErrorFactory2.g("ExecutionException", "Invalid query [{0}].", new object[1]
				{
					"<NULL>"
				});
            }
            flag = base.CurrentQuery.BD() == null;
            if (flag)
            {
                throw ErrorFactory2.g("ExecutionException", "Invalid query [{0}].", new object[1]
				{
					base.CurrentQuery.M()
				});
            }
            statement = base.CurrentQuery.BD();
            node = statement.Gu();
            // A statement with no node is only valid when GA() or Gl() holds; rename carries its
            // table names elsewhere, and Gl() statements need no connection in PrepareQuery.
            flag = node == null;
            if (flag)
            {
                flag = !statement.GA() && !statement.Gl();
                if (flag)
                {
                    throw ErrorFactory2.g("ExecutionException", "Invalid query [{0}].", new object[1]
					{
						base.CurrentQuery.M()
					});
                }
            }
            else
            {
                // ColumnSet and mtX statements move rows, so the batch size must be at least 1. A
                // transaction size below -1 is rejected only when G is set, meaning the statement
                // names no transaction. For example, i = 0 always fails, and e = -2 fails only
                // without a transaction id.
                flag = node is mtX || node is ColumnSet;
                if (flag)
                {
                    flag = Options.i < 1;
                    if (flag)
                    {
                        throw new Exception(ErrorFactory2.x("Invalid batch size: [{0}]", new object[1] { Options.i }));
                    }
                    flag = Options.G && Options.e < -1;
                    if (flag)
                    {
                        throw new Exception(ErrorFactory2.x("Invalid transaction size: [{0}]", new object[1] { Options.e }));
                    }
                }
                else
                {
                    // Any other node must be a ParameterValue, whose text CacheData runs as raw
                    // SQL.
                    flag = !(node is ParameterValue);
                    if (flag)
                    {
                        throw ErrorFactory2.g("ExecutionException", "Unsupported cache query: {0}", new object[1]
						{
							QueryCommandBase.CreateDbFactory().mt(node)
						});
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the connection for the statement before execution; Gl() statements skip this
        /// step.
        /// </summary>
        protected internal override void PrepareQuery()
        {
            mhP statement = base.CurrentQuery.BD();
            string i = statement.Gm();
            bool flag = statement.Gl();
            if (flag)
            {
            }
            else
            {
                // With no transaction id, a new cache connection is created and os() is called on
                // it. This only happens when neither an injected data access nor an earlier cache
                // connection exists, so repeated preparation reuses the first one.
                flag = StringUtil.wF(i);
                if (flag)
                {
                    flag = dataAccess != null || bulkTransfer != null;
                    if (!flag)
                    {
                        IExecutionSource connection = Connection.CreateCacheConnection(true);
                        bulkTransfer = (ILogSink)connection;
                        connection.os();
                    }
                }
                else
                {
                    // A named transaction overrides any injected data access with the connection
                    // stored by OpenTransaction, and an unknown id fails here rather than at
                    // execution.
                    dataAccess = FindTransaction(i);
                    flag = dataAccess == null;
                    if (flag)
                    {
                        throw ErrorFactory2.g("ExecutionException", "The transaction [{0}] does not exist.", new object[1]
						{
							i
						});
                    }
                }
            }
        }

        /// <summary>
        /// Sends the statement to exactly one handler, checked in a fixed order: open (z), commit
        /// (Gs), rollback (GG), rename (GA), ColumnSet or ParameterValue to CacheData, mtX to
        /// IsCancelled. Anything else throws.
        /// </summary>
        protected internal override DataReader ExecuteCore()
        {
            // TrackStatement only records the statement and returns it unchanged.
            mhP statement = TrackStatement(base.CurrentQuery.BD());
            DbObject node = statement.Gu();
            string id = statement.Gm();
            // Returns an id only when this call started the statistic. It returns null when one is
            // already running, and EndQueryStat then does nothing.
            string text = BeginQueryStat();
            GDN.C("Execute Cache", new object[1]
			{
				base.CurrentQuery.M()
			});
            DataReader result;
            bool flag;
            try
            {
                flag = statement.z();
                if (flag)
                {
                    result = OpenTransaction(id);
                }
                else
                {
                    flag = statement.Gs();
                    if (flag)
                    {
                        result = CommitTransaction(id);
                    }
                    else
                    {
                        flag = statement.GG();
                        if (flag)
                        {
                            result = RollbackTransaction(id);
                        }
                        else
                        {
                            flag = statement.GA();
                            if (flag)
                            {
                                result = this.RenameTable(statement.fu(), statement.Gc());
                            }
                            else
                            {
                                flag = (node is ColumnSet || statement.Gu() is ParameterValue);
                                if (flag)
                                {
                                    result = CacheData();
                                }
                                else
                                {
                                    flag = (node is mtX);
                                    if (flag)
                                    {
                                        result = IsCancelled();
                                    }
                                    else
                                    {
                                        throw ErrorFactory2.g("CacheStatement", "Unsupported cache query: {0}", new object[1]
										{
											QueryCommandBase.CreateDbFactory().mt(statement.Gu())
										});
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // A prepared executor keeps the statistic open; Release ends it instead.
                flag = !prepared;
                if (flag)
                {
                    EndQueryStat(text);
                }
            }
            return result;
        }

        /// <summary>
        /// Logs the row count, lets the base class wrap the reader, then hands the wrapped reader
        /// to the schema loader under this command's result name.
        /// </summary>
        protected internal override DataReader WrapResult(DataReader resultSet)
        {
            long num = resultSet.RowCount();
            bool flag = base.CurrentQuery.BD() != null;
            if (flag)
            {
                // A statement tree exists for every cache statement, so this message is the normal
                // path. The offline-mode query log below only applies when BD() is null.
                Connection.WriteLog(MessageFormatter.F("Cache: {0} rows inserted or updated.", new object[1]
				{
					num
				}), 1, "META", "Cache ");
            }
            else
            {
                flag = Connection.IsOfflineMode();
                if (flag)
                {
                    DbUtilities.LogQueryExecuted((ISessionContext)Connection, base.CurrentQuery, base.ExecutionMode, num, LastExecutionTicks);
                }
            }
            resultSet = base.WrapResult(resultSet);
            IdentityLog log = Connection.GetSchemaLoader();
            log.Q(this.GetResultName(), base.CurrentQuery, resultSet);
            DataReader result = resultSet;
            return result;
        }

        /// <summary>
        /// Logs the cancel request. Without a source connection it defers to the base cancel;
        /// otherwise it flags cancelRequested and asks the source to cancel the current Statement,
        /// which does nothing when no statement has been issued yet.
        /// </summary>
        public override void Cancel()
        {
            bool flag = DialectInfo != null;
            if (flag)
            {
                DialectInfo.WriteEntry(4, "[" + Connection.GetConnectionId() + "|Q-Id]\t[EXEC|Orignl] ", "Cancel SQL: '" + base.CurrentQuery.M() + "'.", "EXEC", "Orignl");
            }
            flag = sourceAccess == null;
            if (flag)
            {
                base.Cancel();
            }
            else
            {
                flag = base.Statement != null;
                if (flag)
                {
                    cancelRequested = true;
                    sourceAccess.ba(base.Statement);
                }
            }
        }

        /// <summary>
        /// Builds Options once from the masked connection string merged with the statement's own
        /// option list (ToOptionTable), then derives the flag fields from both.
        /// </summary>
        private void LoadOptions()
        {
            bool flag = Options != null || Connection == null;
            if (!flag)
            {
                ulA parsed = null;
                try
                {
                    parsed = ulA.M(Connection.GetConnectionStringMasked(), ToOptionTable(base.CurrentQuery.BD().GP()), null);
                }
                catch (Exception ex)
                {
                    // Parse failures are rethrown as a plain Exception carrying only the message
                    // text from jE.
                    throw new Exception(StringUtil.jE(ex));
                }
                flag = StringUtil.wF(parsed.ewo);
                if (flag)
                {
                    // An empty ewo gets a fixed default; the value later becomes Options.evk.
                    parsed.ewo = "evdefen_c_temp";
                }
                mhP statement = base.CurrentQuery.BD();
                statement = ((statement == null) ? new mhP((EmptyDialect)null) : statement);
                DbObject node = statement.Gu();
                Options = new SyncOptions();
                // h depends on the statement: 1 when e() holds, otherwise 3 for ColumnSet or
                // ParameterValue, 4 for mtX, and 0 for anything else. CacheData forces execution
                // mode 2 when h is 1 or less.
                flag = !statement.e();
                if (flag)
                {
                    flag = node is ColumnSet || node is ParameterValue;
                    if (flag)
                    {
                        Options.h = 3;
                    }
                    else
                    {
                        flag = node is mtX;
                        if (flag)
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
                // T starts as 58 or 0, and bit 1 is added on top. For example, evx true, O() false
                // and ewh true give 58 | 1 = 59.
                flag = (!statement.O() && parsed.evx);
                if (flag)
                {
                    Options.T = 58;
                }
                else
                {
                    Options.T = 0;
                }
                flag = (statement.A() || parsed.ewh);
                if (flag)
                {
                    Options.T |= 1;
                }
                // W collects one bit per flag: 1 from Q() or J, 2 from evz, 4 from A. With J and A
                // set and evz clear, W is 5.
                Options.W = 0;
                flag = (statement.Q() || parsed.J);
                if (flag)
                {
                    Options.W |= 1;
                }
                flag = parsed.evz;
                if (flag)
                {
                    Options.W |= 2;
                }
                flag = parsed.A;
                if (flag)
                {
                    Options.W |= 4;
                }
                // ewm takes precedence over y: b is 1 if ewm is set, otherwise 2 if y is set,
                // otherwise 0.
                flag = parsed.ewm;
                if (flag)
                {
                    Options.b = 1;
                }
                else
                {
                    flag = parsed.y;
                    if (flag)
                    {
                        Options.b = 2;
                    }
                    else
                    {
                        Options.b = 0;
                    }
                }
                Options.F = false;
                Options.i = parsed.ewa;
                Options.e = parsed.ewn;
                Options.r = parsed.ewf;
                Options.evg = null;
                // o is the inverse of K, and m is 0 when L is set, else 1.
                Options.o = !parsed.K;
                Options.f = parsed.ewg;
                // G is true when the statement names no transaction. ValidateQuery checks the
                // transaction size only in that case.
                Options.G = StringUtil.wF(statement.Gm());
                Options.m = (parsed.L ? 0 : 1);
                Options.Q = parsed.u;
                Options.u = parsed.ewb;
                Options.evj = true;
                Options.evk = parsed.ewo;
                Options.evl = parsed.T;
                Options.O = parsed.ewr;
                Options.s = parsed.ews;
                Options.evm = parsed.m;
                Options.evn = parsed.ewt;
                Options.w = parsed.b;
                // N and K are three-state: 0 for an empty value, 1 when Ax reports true, 2
                // otherwise. If Ax throws, the error is ignored and any field not yet assigned
                // keeps its SyncOptions default.
                try
                {
                    Options.N = (StringUtil.wF(parsed.exa) ? 0 : (StringUtil.Ax(parsed.exa, false) ? 1 : 2));
                    Options.K = (StringUtil.wF(parsed.exb) ? 0 : (StringUtil.Ax(parsed.exb, false) ? 1 : 2));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Reports the statement, with the connection's cached catalog and schema, to a uGe tracker
        /// as a Cache-type command parameter. The statement passes through unchanged.
        /// </summary>
        private mhP TrackStatement(mhP b)
        {
            uGe tracker = new uGe();
            tracker.A(Connection.GetCachedCatalog());
            tracker.W(Connection.GetCachedSchema());
            tracker.V(7);
            CommandParameter parameter = new CommandParameter((string)null, (DbObject)b, OperationType.Cache);
            tracker.Dl(parameter);
            mhP result = b;
            return result;
        }

        /// <summary>
        /// Creates a dedicated cache connection for a new transaction id and registers it in the
        /// shared Transactions table.
        /// </summary>
        private DataReader OpenTransaction(string b)
        {
            bool flag = StringUtil.wF(b);
            if (flag)
            {
                throw ErrorFactory2.g("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            bool lockTaken = false;
            IExecutionSource connection;
            string key;
            SyncHashtable<string, IExecutionSource> transactions = null;
            try
            {
                // The check for an existing id and the insert happen under one lock on the shared
                // table, so two executors opening the same id cannot both succeed.
                Monitor.Enter(transactions = Transactions, ref lockTaken);
                // Ids are stored under their mY form, and commit, rollback and FindTransaction use
                // the same form, so every lookup matches the key stored here.
                key = StringUtil.mY(b);
                flag = transactions.ContainsKey(key);
                if (flag)
                {
                    throw ErrorFactory2.g("ExecutionException", "Transaction [{0}] is already open.", new object[1]
					{
						b
					});
                }
                // The connection is only stored after os() and oo() succeed; if either throws,
                // nothing is added to the table.
                connection = Connection.CreateCacheConnection(true);
                connection.os();
                connection.oo();
                transactions.Put(key, connection);
            }
            finally
            {
                flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(transactions);
                }
            }
            flag = DialectInfo != null;
            if (flag)
            {
                DialectInfo.WriteEntry(3, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] ", "The transaction '" + b + "' is opened.", "SQL ", "Transc");
            }
            // Transaction commands return the same QueryBuilder reader as commit and rollback.
            DataReader result = new QueryBuilder(Connection, null).x(0).R();
            return result;
        }

        /// <summary>
        /// Calls ob() and then oh() on the transaction's connection and removes it from the shared
        /// table, all under the table lock. An unknown or empty id throws.
        /// </summary>
        private DataReader CommitTransaction(string b)
        {
            bool flag = StringUtil.wF(b);
            if (flag)
            {
                throw ErrorFactory2.g("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            bool lockTaken = false;
            IExecutionSource connection;
            string key;
            SyncHashtable<string, IExecutionSource> transactions = null;
            try
            {
                Monitor.Enter(transactions = Transactions, ref lockTaken);
                key = StringUtil.mY(b);
                flag = transactions.ContainsKey(key);
                if (flag)
                {
                    connection = transactions.Get(key);
                }
                else
                {
                    throw ErrorFactory2.g("ExecutionException", "The transaction [{0}] does not exist.", new object[1]
					{
						b
					});
                }
                // If ob() or oh() throws, Remove is skipped and the id stays registered.
                connection.ob();
                connection.oh();
                transactions.Remove(key);
            }
            finally
            {
                flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(transactions);
                }
            }
            flag = DialectInfo != null;
            if (flag)
            {
                DialectInfo.WriteEntry(3, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] ", "The transaction '" + b + "' is committed.", "SQL ", "Transc");
            }
            DataReader result = new QueryBuilder(Connection, null).x(0).R();
            return result;
        }

        /// <summary>
        /// Same sequence as CommitTransaction, except oD() runs before oh(). A failure there also
        /// leaves the id registered.
        /// </summary>
        private DataReader RollbackTransaction(string b)
        {
            bool flag = StringUtil.wF(b);
            if (flag)
            {
                throw ErrorFactory2.g("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            bool lockTaken = false;
            IExecutionSource connection;
            string key;
            SyncHashtable<string, IExecutionSource> transactions = null;
            try
            {
                Monitor.Enter(transactions = Transactions, ref lockTaken);
                key = StringUtil.mY(b);
                flag = transactions.ContainsKey(key);
                if (flag)
                {
                    connection = transactions.Get(key);
                }
                else
                {
                    throw ErrorFactory2.g("ExecutionException", "The transaction [{0}] does not exist.", new object[1]
					{
						b
					});
                }
                connection.oD();
                connection.oh();
                transactions.Remove(key);
            }
            finally
            {
                flag = !lockTaken;
                if (!flag)
                {
                    Monitor.Exit(transactions);
                }
            }
            flag = DialectInfo != null;
            if (flag)
            {
                DialectInfo.WriteEntry(3, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] ", "The transaction '" + b + "' is rollbacked.", "SQL ", "Transc");
            }
            DataReader result = new QueryBuilder(Connection, null).x(0).R();
            return result;
        }

        /// <summary>
        /// Both the current name b.A() and the new name i must be non-empty. A ColumnAlteration
        /// that renames b to i is rendered through the default dialect and run on GetDataAccess(),
        /// which is the injected or transaction connection, else the cache connection.
        /// </summary>
        private DataReader RenameTable(TableInfo b, string i)
        {
            bool flag = b == null || StringUtil.wF(b.A()) || StringUtil.wF(i);
            if (flag)
            {
                throw new Exception("Cannot rename table without original name and new name");
            }
            ColumnChange change = new SourceExpression(new TableInfo(i));
            ColumnAlteration alteration = new ColumnAlteration((EmptyDialect)null);
            alteration.O(change);
            alteration.KP(b);
            SqlDialect dialect = SqlDialect.U();
            dialect.n(alteration);
            DbRequest request = new DbRequest(CommandParameter.A(dialect.C()), 1, null, null);
            flag = DialectInfo != null;
            if (flag)
            {
                DialectInfo.WriteEntry(4, "[" + Connection.GetConnectionId() + "|Q-Id]\t[EXEC|Orignl] ", "Executing SQL: '" + request.C().M() + "'.", "EXEC", "Orignl");
            }
            try
            {
                // The issued statement is kept in base.Statement so the rest of the command can
                // reach it.
                base.Statement = GetDataAccess().oG(request);
                DataReader reader = GetDataAccess().lu(base.Statement, new ExecutionContext(), 0);
                flag = DialectInfo != null;
                if (flag)
                {
                    DialectInfo.WriteEntry(3, "[" + Connection.GetConnectionId() + "|Q-Id]\t[EXEC|Orignl] ", "Executed SQL: '" + request.C().M() + "'.", "EXEC", "Orignl");
                }
                DataReader result = reader;
                return result;
            }
            catch (Exception ex)
            {
                flag = DialectInfo != null;
                if (flag)
                {
                    // Failures are logged at level 1 and rethrown unchanged.
                    DialectInfo.WriteEntry(1, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Transc] ", "Error: " + StringUtil.jE(ex), "SQL ", "Transc");
                }
                throw;
            }
        }

        /// <summary>
        /// Runs SQL text b with context i and flags m. o marks b as raw SQL. Without a source
        /// connection it goes through a new query command; with one, it goes through that source
        /// directly.
        /// </summary>
        private DataReader ExecuteSql(string b, ExecutionContext i, int m, bool o)
        {
            bool flag = sourceAccess == null;
            QueryCommandBase command;
            IChangeSource changes;
            if (flag)
            {
                // Raw SQL gets a DirectQueryStatement initialized on this connection. Rendered SQL
                // goes through StatementBuilder, and an AutoCacheQuery result is switched to mode
                // 1.
                flag = o;
                if (flag)
                {
                    command = new DirectQueryStatement();
                    command.Initialize(Connection);
                    command.SetQuery(new CommandParameter(b, null, 0));
                    command.SetPosition(1);
                    command.RefreshResultName();
                }
                else
                {
                    command = new StatementBuilder().CreateStatement(Connection, 1, b);
                    flag = command is AutoCacheQuery;
                    if (flag)
                    {
                        ((AutoCacheQuery)command).SetMode(1);
                    }
                }
                // Options.r is applied as the command timeout, so LoadOptions must have run.
                command.SetTimeout(Options.r);
                command.SetFlags(m);
                DataReader result = command.Execute(i);
                return result;
            }
            // Raw text is wrapped as-is, while rendered SQL goes through CommandParameter.A.
            flag = o;
            if (flag)
            {
                base.Statement = sourceAccess.oG(new DbRequest(new CommandParameter(b, null, 0), 1));
            }
            else
            {
                base.Statement = sourceAccess.oG(new DbRequest(CommandParameter.A(b), 1));
            }
            base.Statement.SetPosition(Options.r);
            // With change capture on and a DatabaseMetaDataBase source, rows come from its change
            // feed, built from evv and evw, instead of a plain execution.
            flag = changeDataCapture && sourceAccess is DatabaseMetaDataBase;
            if (flag)
            {
                changes = ((DatabaseMetaDataBase)sourceAccess).yr(Options.evv, Options.evw);
                DataReader result = changes.GetChanges(base.Statement, i);
                return result;
            }
            {
                DataReader result = sourceAccess.lu(base.Statement, i, m);
                return result;
            }
        }

        /// <summary>
        /// Reads rows from the live source, wraps the reader in a fixed order, writes it into the
        /// cache table with the sink's lJ, and reports the result through CreateResult. Elapsed
        /// times come from differences of ByteCopy.R() and are logged in ms.
        /// </summary>
        private DataReader CacheData()
        {
            long num = ByteCopy.R();
            ILogSink transfer = GetBulkTransfer();
            mhP statement = base.CurrentQuery.BD();
            string sql;
            int mode = base.ExecutionMode;
            ColumnMetadataCollection tableDefineCache = null;
            bool rawSql = false;
            bool mapColumns = Options.A(1);
            DbObject m = statement.Gu();
            bool useCache = true;
            bool flag;
            // ColumnSet nodes are rendered to SQL through the dialect. A ParameterValue node
            // supplies its SQL text directly and is run as raw SQL.
            if (m is ColumnSet)
            {
                // h of 1 or less forces execution mode 2 instead of the command's own mode.
                if (Options.h <= 1)
                {
                    mode = 2;
                }
                // A JoinStatement whose H() list holds exactly one entry and that is not a
                // SimpleSelect turns the row cache off.
                if (m is JoinStatement && ((JoinStatement)m).H().fv() == 1 && !(m is SimpleSelect))
                {
                    useCache = false;
                }
                // Table definitions are only loaded when columns are mapped and the row cache is
                // off. Otherwise tableDefineCache stays null.
                flag = !mapColumns || useCache;
                if (!flag)
                {
                    TableInfo table = m.fu();
                    string text2 = StringUtil.mU(table.g());
                    flag = !tableDefinitions.ContainsKey(text2);
                    if (flag)
                    {
                        flag = sourceAccess == null;
                        if (flag)
                        {
                            tableDefinitions.Put(text2, new ColumnMetadataCollection(Connection.GetTableColumns(table.I(), table.V(), table.A())));
                        }
                        else
                        {
                            tableDefinitions.Put(text2, new ColumnMetadataCollection(sourceAccess.Eq(table.I(), table.V(), table.A(), null)));
                        }
                    }
                    tableDefineCache = tableDefinitions.Get(text2);
                }
                SqlDialect dialect = SqlDialect.U();
                dialect.mF(Connection.GetTracer());
                dialect.n(m);
                sql = dialect.C();
            }
            else
            {
                ParameterValue parameterValue = (ParameterValue)m;
                sql = parameterValue.d();
                rawSql = true;
            }
            DataReader reader = ExecuteSql(sql, Parameters, mode, rawSql);
            long num2 = ByteCopy.R();
            flag = DialectInfo != null;
            if (flag)
            {
                DialectInfo.WriteEntry(2, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "Retrieving the live ResultSet is finished. Elapsed time: " + (num2 - num) + "ms", "SQL ", "Cache ");
            }
            // NonFiniteToNullRowSource is always the innermost wrapper. Every later wrapper sees
            // its rows.
            reader = new NonFiniteToNullRowSource(reader);
            // MappedRowSource is added when columns are mapped, Q is positive, or filters are
            // present. With both c and J set, it gets no table definitions.
            flag = (mapColumns || Options.Q > 0 || (filters != null && filters.fv() > 0));
            if (flag)
            {
                ColumnMetadataCollection definitions = tableDefineCache;
                flag = (Options.c && Options.J);
                if (flag)
                {
                    definitions = null;
                }
                reader = new MappedRowSource(reader, definitions, filters, Options, useCache);
            }
            // BuildColumnMapper may return null, and then column names pass through unmapped.
            IStatusListener mapper = BuildColumnMapper(transfer);
            flag = mapper != null;
            if (flag)
            {
                CommandParameter parameter = new CommandParameter(sql, m, OperationType.Query);
                reader = new MappedResultSet(mapper, parameter, reader);
            }
            // The evp branch decides how deletions and sync columns are handled. With change
            // capture, GzK is added only when c and J are set. Without it, SyncColumnsRowSource
            // (last argument false) always refreshes evu, and otherwise DeletedMarkerRowSource is
            // always added.
            flag = Options.evp;
            if (flag)
            {
                flag = changeDataCapture;
                if (flag)
                {
                    flag = (Options.c && Options.J);
                    if (flag)
                    {
                        reader = new GzK(reader, Options.C);
                    }

                    flag = DialectInfo != null;
                    if (flag)
                    {
                        DialectInfo.WriteEntry(2, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "Change data capture is always employing the soft_delete mechanism whatever the ReplicateOption is set to", "SQL ", "Cache ");
                    }
                }
                else
                {
                    flag = Options.evv;
                    if (flag)
                    {
                        reader = new SyncColumnsRowSource(reader, Options.evw, Options.evh, Options.F, false);
                        Options.evu = ((SyncColumnsRowSource)reader).FindFirstVisibleName();
                    }
                    else
                    {
                        reader = new DeletedMarkerRowSource(reader);
                    }
                }
            }
            else
            {
                // Without evp, SyncColumnsRowSource gets true as its last argument and only fills
                // evu when it is still empty. DeletedMarkerRowSource is added only when evn
                // matches "SoftDelete".
                flag = (Options.evv);
                if (flag)
                {
                    reader = new SyncColumnsRowSource(reader, Options.evw, Options.evh, Options.F, true);
                    flag = StringUtil.wF(Options.evu);
                    if (flag)
                    {
                        Options.evu = ((SyncColumnsRowSource)reader).FindFirstVisibleName();
                    }
                }
                else
                {
                    flag = StringUtil.Ay(Options.evn, "SoftDelete");
                    if (flag)
                    {
                        reader = new DeletedMarkerRowSource(reader);
                    }
                }
            }

            long num3 = ByteCopy.R();
            flag = DialectInfo != null;
            if (flag)
            {
                DialectInfo.WriteEntry(2, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "Transforming ResultSet is finished. Elapsed time: " + (num3 - num2) + "ms", "SQL ", "Cache ");
            }
            DataReader result;
            try
            {
                // CheckpointRowSource must stay the outermost wrapper: the casts below read its
                // checkpoint after lJ has consumed it, and another wrapper after it would break
                // them.
                flag = Connection.timeout > 0;
                if (flag)
                {
                    reader = new TrialRowSource(reader, Connection.timeout);
                }
                reader = new CheckpointRowSource(reader, Options, changeDataCapture);
                TableAlterResult alterResult = transfer.lJ(reader, statement.fu(), Options);
                result = CreateResult(alterResult, Connection, ((CheckpointRowSource)reader).GetCheckpointValue(), ((CheckpointRowSource)reader).GetCheckpointText());
                return result;
            }
            catch (Exception ex)
            {
                if (DialectInfo != null)
                {
                    DialectInfo.WriteEntry(0, "[" + Connection.GetConnectionId() + "|Q-Id]\t[META|Cache ] ", "Cache failed: " + StringUtil.jE(ex), "META", "Cache ");
                }
                throw;
            }
            finally
            {
                try
                {
                    // Closing the outermost reader is the cleanup for the whole wrapper chain, and
                    // errors from it are ignored so they cannot hide the real outcome.
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
                catch (Exception)
                {
                }
                long num4 = ByteCopy.R();
                if (DialectInfo != null)
                {
                    DialectInfo.WriteEntry(2, "[" + Connection.GetConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "Caching is finished. Elapsed time: " + (num4 - num) + "ms", "SQL ", "Cache ");
                }
            }
        }

        /// <summary>
        /// Runs the mtX statement and writes its rows through the sink with lJ. First it checks
        /// that the destination table has columns; if the lookup fails or returns none, it returns
        /// an empty result with null checkpoints without running anything.
        /// </summary>
        public DataReader IsCancelled()
        {
            mhP statement = base.CurrentQuery.BD();
            IColumnInfo[] list;
            TableInfo table;
            try
            {
                table = statement.fu();
                list = GetDataAccess().Eq(table.I(), table.V(), table.A(), null);
            }
            catch (Exception)
            {
                list = null;
            }
            ILogSink transfer;
            mtX deleteNode;
            SqlDialect dialect;
            string str;
            DataReader resultSet;
            bool flag = (list == null || list.Length == 0);
            if (flag)
            {
                if (DialectInfo != null)
                {
                    DialectInfo.WriteEntry(2, "[" + Connection.GetConnectionId() + "|Q-Id]\t[META|Cache ] ", "Skipping GetDeleted: The Destination table does not exist.", "META", "Cache ");
                }
                return CreateResult(new TableAlterResult(), Connection, null, null);
            }
            transfer = GetBulkTransfer();
            deleteNode = (mtX)statement.Gu();
            dialect = SqlDialect.U();
            dialect.mF(Connection.GetTracer());
            dialect.n(deleteNode);
            str = dialect.C();
            // Always runs as rendered, not raw, SQL and uses the command's own execution mode,
            // with no forced mode or extra wrappers except the checkpoint reader.
            resultSet = ExecuteSql(str, Parameters, base.ExecutionMode, false);
            DataReader result;
            TableAlterResult alterResult;
            try
            {
                resultSet = new CheckpointRowSource(resultSet, Options, changeDataCapture);
                alterResult = transfer.lJ(resultSet, statement.fu(), Options);
                result = CreateResult(alterResult, Connection, ((CheckpointRowSource)resultSet).GetCheckpointValue(), ((CheckpointRowSource)resultSet).GetCheckpointText());
                return result;
            }
            catch (Exception ex)
            {
                if (DialectInfo != null)
                {
                    DialectInfo.WriteEntry(0, "[" + Connection.GetConnectionId() + "|Q-Id]\t[META|Cache ] ", "Delete from Cache failed: " + StringUtil.jE(ex), "META", "Cache ");
                }
                throw;
            }
            finally
            {
                try
                {
                    if (resultSet != null)
                    {
                        resultSet.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Starts a statistic only when none is recorded in Options.evg and returns its id;
        /// otherwise it returns null. A nested execution therefore cannot end a statistic it did
        /// not start.
        /// </summary>
        private string BeginQueryStat()
        {
            bool flag = StringUtil.wF(Options.evg);
            string result;
            if (flag)
            {
                string text = QueryStatProvider.C(this, TimeValueBox.M());
                QueryStatProvider.F(text, true);
                Options.evg = text;
                result = text;
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Empty ids are ignored. Otherwise the statistic ends and evg is cleared so the next
        /// BeginQueryStat can start a new one.
        /// </summary>
        private void EndQueryStat(string b)
        {
            bool flag = StringUtil.wF(b);
            if (!flag)
            {
                QueryStatProvider.W(b);
                Options.evg = null;
            }
        }

        /// <summary>
        /// Prefers the injected or transaction connection, which must implement ILogSink, and falls
        /// back to the cache connection from PrepareQuery. With neither, it throws.
        /// </summary>
        private ILogSink GetBulkTransfer()
        {
            ILogSink result;
            bool flag = dataAccess != null;
            if (flag)
            {
                flag = (dataAccess is ILogSink);
                if (flag)
                {
                    result = (ILogSink)dataAccess;
                }
                else
                {
                    throw new Exception("Unable to cast the DataContext to IBulkTransfer");
                }
            }
            else
            {
                flag = bulkTransfer == null;
                if (flag)
                {
                    throw new Exception("Unable to cast the DataContext to IBulkTransfer");
                }
                result = bulkTransfer;
            }
            return result;
        }

        /// <summary>
        /// Same preference as GetBulkTransfer. The fallback cache connection must also be an
        /// IExecutionSource.
        /// </summary>
        private IExecutionSource GetDataAccess()
        {
            IExecutionSource result;
            bool flag = dataAccess != null;
            if (flag)
            {
                result = dataAccess;
            }
            else
            {
                flag = !(bulkTransfer is IExecutionSource);
                if (flag)
                {
                    throw new Exception("Unable to cast the Transfer to IDataAccess");
                }
                result = (IExecutionSource)bulkTransfer;
            }
            return result;
        }

        /// <summary>
        /// Returns the connection of a registered transaction, or null for an empty or unknown id.
        /// Returning inside the try still runs the finally, so the lock is always released.
        /// </summary>
        private IExecutionSource FindTransaction(string b)
        {
            bool flag = !StringUtil.wF(b);
            if (flag)
            {
                string key = StringUtil.mY(b);
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(Transactions, ref lockTaken);
                    flag = Transactions.ContainsKey(key);
                    if (flag)
                    {
                        IExecutionSource result = Transactions.Get(key);
                        return result;
                    }
                }
                finally
                {
                    flag = !lockTaken;
                    if (!flag)
                    {
                        Monitor.Exit(Transactions);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a ColumnNameMapper when the length limit f is positive, o is set, or sink b is a
        /// SqlSchemaProvider. If a caller-supplied mapper exists it runs first, inside a
        /// ChainedColumnMapper. When none of these apply, the caller's mapper is returned
        /// unchanged, possibly null.
        /// </summary>
        private IStatusListener BuildColumnMapper(ILogSink b)
        {
            IStatusListener mapper = columnMapper;
            bool flag = (Options.f > 0 || Options.o);
            bool flag2 = b is SqlSchemaProvider;
            if (flag || flag2)
            {
                ColumnNameMapper nameMapper = new ColumnNameMapper();
                if (flag)
                {
                    nameMapper.SetLengthLimit(Options.f);
                    nameMapper.SetUseAlias(Options.o);
                }
                flag = flag2;
                if (flag)
                {
                    // For a SqlSchemaProvider, an identifier pattern is read from SYS_SQLINFO. If
                    // it cannot be read, a level-3 entry is logged and the mapper works without a
                    // pattern.
                    string text = null;
                    string text2 = "SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = 'IDENTIFIER_PATTERN'";
                    DbRequest request = new DbRequest(CommandParameter.A(text2), 1, null, null);
                    IResultCursor cursor = null;
                    DataReader reader = null;
                    try
                    {
                        cursor = ((SqlSchemaProvider)b).oG(request);
                        reader = ((SqlSchemaProvider)b).lu(cursor, null, 0);
                        flag = reader.HasRows();
                        if (flag)
                        {
                            text = (string)reader.GetMappedValue(0, 16);
                        }
                    }
                    catch (Exception ex)
                    {
                        flag = DialectInfo != null;
                        if (flag)
                        {
                            DialectInfo.WriteFullList(3, "[" + Connection.GetConnectionId() + "|Q-Id]\t[{1}|{2}]", " Unable to get the identifier pattern to normalize the column name, error: {0}", new string[]
							{
								StringUtil.jE(ex),
								"META",
								"Cache "
							}, "META", "Cache ");
                        }
                    }
                    finally
                    {
                        // Reader and cursor are cleaned up separately, so a failure closing one
                        // still lets the other be reset. Both errors are ignored.
                        try
                        {
                            flag = reader != null;
                            if (flag)
                            {
                                reader.Close();
                            }
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            flag = cursor != null;
                            if (flag)
                            {
                                cursor.Reset();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    flag = StringUtil.wF(text);
                    if (!flag)
                    {
                        nameMapper.SetIdentifierPattern(text);
                    }
                }
                if (mapper != null)
                {
                    IStatusListener result = new ChainedColumnMapper(mapper, nameMapper);
                    return result;
                }
                return nameMapper;
            }
            return mapper;
        }

        /// <summary>
        /// Builds the one-row result shared by the row-writing handlers: checkpoint value m,
        /// affected rows b.M, checkpoint text o, then error code and message. When b.G holds an
        /// error, the code is an empty string and the message is jE(b.G); otherwise both are null.
        /// </summary>
        private static DataReader CreateResult(TableAlterResult b, DataConnection i, object m, string o)
        {
            JsonArray values = new JsonArray();
            values.Add(m);
            values.Add(b.M);
            values.Add(o);
            bool flag = b.G != null;
            if (flag)
            {
                values.Add("");
                values.Add(StringUtil.jE(b.G));
            }
            else
            {
                values.Add(null);
                values.Add(null);
            }
            IColumnInfo[] array = new IColumnInfo[5];
            int num = 0;
            array[num++] = CreateColumn("LAST_RECORD_MAX_TIME", 6, 0);
            array[num++] = CreateColumn("AFFECTED_ROWS", 11, 0);
            array[num++] = CreateColumn("LAST_PRIMARY_KEY", 16, 2000);
            array[num++] = CreateColumn("LAST_ERROR_CODE", 16, 50);
            array[num++] = CreateColumn("LAST_ERROR_MESSAGE", 16, 2000);
            JsonColumnList<JsonArray> rows = new JsonColumnList<JsonArray>();
            rows.Add(values);
            mKB resultSet = new mKB((ISessionContext)i, array, rows);
            // The affected-row count is also passed to the reader's M before F() is called.
            resultSet.M(b.M);
            resultSet.F();
            DataReader result = resultSet;
            return result;
        }

        /// <summary>
        /// Builds a result column that uses name b for both name slots, with type i and the value m
        /// in the size position. All other metadata is fixed.
        /// </summary>
        private static ColumnDefinition3 CreateColumn(string b, int i, int m)
        {
            ColumnDefinition3 result = new ColumnDefinition3(-1, "", "", "", "", b, b, i, 0, m, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return result;
        }

        /// <summary>
        /// Returns null for a null or empty list; otherwise each option's name, lowercased with
        /// ToLower, maps to its value text. LoadOptions merges these into the connection-string
        /// options.
        /// </summary>
        private static SyncHashtable<string, string> ToOptionTable(NodeList<mhl> b)
        {
            bool flag = !(b == null || b.fv() <= 0);
            if (flag)
            {
                SyncHashtable<string, string> options = new SyncHashtable<string, string>();
                IExpressionEnumerator<mhl> enumerator = b.fr();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        mhl current = enumerator.Current;
                        options.Put(current.A().ToLower(), current.C().fr().Q(""));
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
                return options;
            }
            return null;
        }

        /// <summary>
        /// Static and shared by every executor in the process, keyed by the mY form of the
        /// transaction id. Each access in this class locks the table itself.
        /// </summary>
        public static SyncHashtable<string, IExecutionSource> Transactions = new SyncHashtable<string, IExecutionSource>();
    }
}

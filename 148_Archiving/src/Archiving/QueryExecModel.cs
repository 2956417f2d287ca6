/*
 * Runs SQL requests for a connection: each request is either passed unchanged to the wrapped
 * source or broken into an evaluated plan and run here. Execute picks the route, with
 * ExecuteInput, ExecuteDecomposed, ExecuteTree and PushDown as the stages below it; joined UPDATE
 * statements go through ExecuteJoinedUpdate, which can turn one statement into a SELECT and then
 * one UPDATE per row. Tracing uses a per-thread key stored on the root request, so nested calls on
 * the same request find the same tracer. Plan objects built here all share one ExecLock.
 * Transaction and catalog calls are forwarded to the source through overridable On... hooks.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Archiving
{
    /// <summary>
    /// Acts as a ConnectionCore itself while wrapping another ConnectionCore, so instances can be
    /// stacked; IsDelegated and HasResultProcessor depend on what sits below in that stack.
    /// </summary>
    internal class QueryExecModel : 
        BaseExecModel,
        ConnectionCore
    {
        /// <summary>
        /// The wrapped source that requests and metadata calls are forwarded to; the constructor
        /// requires it to be non-null and not this instance.
        /// </summary>
        private ConnectionCore source;
        /// <summary>
        /// Reached through GetConnection; supplies settings, tracing, the rule registry and the
        /// data source used for pushed-down execution.
        /// </summary>
        private ConnectionBase2 connection;
        /// <summary>
        /// Options given at construction; InitializePageSize stores the computed size into them
        /// through SetTimeout.
        /// </summary>
        private ExecutionOptions options;
        /// <summary>
        /// One lock object per instance, passed to every plan built by CreateLocalStatement and
        /// used by ExecuteDecomposed and ExecuteNonQuery.
        /// </summary>
        private ExecLock execLock = new ExecLock();
        public static bool traceEnabled = false;
        public static int traceLevel = 0;
        /// <summary>
        /// Shared by all instances; each new instance takes the current value and then increments
        /// it, so the first instance gets 0.
        /// </summary>
        private static int instanceCounter;
        /// <summary>
        /// Appears in the trace text built by DescribeInstance when Execute enters the model.
        /// </summary>
        private int instanceNumber = QueryExecModel.instanceCounter++;
        /// <summary>
        /// Looked up by GetTracer with the key stored on a request; when the key is missing from
        /// this store, GetTracer falls back to Wkx.e().
        /// </summary>
        private static KeyedStore<string, ILogger> tracers = new KeyedStore<string, ILogger>();
        public static bool useDistinct = false;
        public static bool traceVerbose = false;

        /// <summary>
        /// Builds the per-thread tracer key from the thread name followed by its managed id, so a
        /// thread named Worker with id 7 gives Worker7; an unnamed thread yields only the id, since
        /// concatenating a null string adds nothing.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720")]
        [ExcludeFromCodeCoverage]
        public static string GetThreadKey()
        {
            string str = Thread.CurrentThread.Name + Thread.CurrentThread.ManagedThreadId.ToString();
            return str;
        }

        /// <summary>
        /// Uses ExecutionOptions.Default when no options are passed.
        /// </summary>
        public QueryExecModel(DbConnection2 _dc, ConnectionCore _exec)
          : this(_dc, _exec, ExecutionOptions.Default)
        {
        }

        /// <summary>
        /// The order of steps matters: options must be assigned before InitializePageSize writes
        /// into them, and the source checks run before anything is registered on the connection.
        /// </summary>
        public QueryExecModel(DbConnection2 _dc, ConnectionCore _exec, ExecutionOptions _modelInfo)
        {
            // A cast rather than an as-conversion, so a DbConnection2 that is not a
            // ConnectionBase2 makes the constructor throw InvalidCastException.
            this.connection = (ConnectionBase2) _dc;
            this.source = _exec;
            Precondition.RQ(this.source != null, "You should pass data source instance to ExecModel c-tor");
            // Passing this as the source would make every forwarding method below call itself.
            Precondition.RQ(!object.ReferenceEquals((object) this.source, (object) this), "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");
            // RegisterRules skips a null connection, but InitializePageSize still reads settings
            // from it, so the connection must not be null.
            this.RegisterRules();
            this.options = _modelInfo;
            this.InitializePageSize();
        }

        /// <summary>
        /// Gives the tracer bound to the root request; a null request, a missing key or a key not
        /// present in the store all lead to Wkx.e().
        /// </summary>
        public static ILogger GetTracer(QueryRequest dataQuery)
        {
            if (dataQuery == null)
                return Wkx.e();
            // The value read here is the one Execute stores for root requests through
            // GetThreadKey.
            string key = (string) dataQuery.GetLazyHolder().O().O((object) "TracerIdStatementStateStoreKey");
            return key == null || !QueryExecModel.tracers.ContainsKey(key) ? Wkx.e() : QueryExecModel.tracers.e(key);
        }

        public ConnectionBase2 GetConnection()
        {
            return this.connection;
        }

        /// <summary>
        /// Builds a plan for the request and logs the time taken; ExecuteDecomposed,
        /// IsJoinedUpdate, ExecuteRecursiveQuery and BuildInListExpression's caller rely on the
        /// PlanKind that TN() reports on the result.
        /// </summary>
        public IPlanTree EvaluateQuery(QueryRequest dataQuery)
        {
            // A source that is itself an IColumnResolver evaluates the plan; otherwise the
            // connection supplies a client handler.
            IColumnResolver resolver = this.source is IColumnResolver ? (IColumnResolver) this.source : this.GetConnection().CreateClientHandler();
            long num = Clock.j();
            // Statements for which AsDropTable() gives a SelectStatement go through Nx with the
            // plan owner; all others go through NJ with the whole request.
            IPlanTree plan = dataQuery.kk().O().AsDropTable() != null ? resolver.Nx(dataQuery.kk()) : resolver.NJ(dataQuery);
            // The elapsed time is the difference between two Clock.j() readings, logged at Info
            // level.
            QueryExecModel.GetTracer(dataQuery).TE(string.Format(" (evaluated in {0} msec)", (object) (Clock.j() - num)), LogLevel.Info);
            return plan;
        }

        public ExecutionOptions GetCacheSettings()
        {
            return this.options;
        }

        /// <summary>
        /// Returns the connection's store, not the wrapped source, so pushed UPDATEs and recursive
        /// queries skip any model stacked below this one.
        /// </summary>
        public ConnectionCore GetDataSource()
        {
            return this.GetConnection().GetStore();
        }

        /// <summary>
        /// Wraps the request, statement, parameters and hints in a QueryContext2 and may first run
        /// merge-join analysis on it.
        /// </summary>
        public QueryTree CreateRowSource(QueryRequest dataQuery, SqlStatement qem, CommandParameterList @params, PlanContext hints)
        {
            QueryContext2 context = new QueryContext2(dataQuery, new PlanOwner(qem, dataQuery.kk().q()), @params, hints);
            QueryTree sqlUnit;
            // A request that is already a QueryTree skips the merge analysis, as do read-only
            // options and a true DisableMergeOptimization setting (default false).
            bool skipMerge = dataQuery is QueryTree;
            if (!skipMerge)
            {
                skipMerge = this.options.IsReadOnly() || this.connection.GetBoolSetting("DisableMergeOptimization", false);
                if (!skipMerge)
                    context.AnalyzeMergeJoin(qem.AsQueryBlock(), this);
            }
            sqlUnit = context;
            return sqlUnit;
        }

        /// <summary>
        /// Delegated statements go to the source model's CreateStatement; LimitNode statements and
        /// any statement under a non-model source are built here.
        /// </summary>
        public virtual ChainPlan CreateStatement(SqlStatement2 query, QueryContext trans, ObjectName table, JoinMode type)
        {
            ChainPlan plan = this.IsDelegated(query) ? ((BaseExecModel) this.source).CreateStatement(query, trans, table, type) : this.CreateLocalStatement(query, trans, table, type);
            return plan;
        }

        /// <summary>
        /// A request that is not a QueryTree counts as a root; Execute uses this to decide whether
        /// to store the tracer key.
        /// </summary>
        public virtual bool IsRootQuery(QueryRequest sqlUnit)
        {
            bool flag = !(sqlUnit is QueryTree);
            return flag;
        }

        public virtual string DescribeInstance(int instanceNumber)
        {
            string str = "instance #" + Convert.ToString(instanceNumber);
            return str;
        }

        /// <summary>
        /// Writes the user's SQL to the connection tracer at level 3 and does nothing when the
        /// connection has no tracer.
        /// </summary>
        public void LogUserQuery(QueryRequest dataQuery)
        {
            ConnectionBase2 conn = this.GetConnection();
            ConnectionLogger logger = conn.GetTracer();
            if (logger != null)
            {
                // The source text is preferred; when it is null the statement node's ToString is
                // logged instead.
                string cmdText = dataQuery.kk().O().GetSourceText();
                if (cmdText == null)
                    cmdText = dataQuery.kk().O().GetNode().ToString();
                // The _userconnection setting and the request's database name are attached to the
                // log entry along with the message.
                string str = conn.GetStringSetting("_userconnection");
                string text = "Executing query: [{0}]";
                object[] args = new object[1]{ (object) cmdText };
                string msg = MessageTemplates.Format(text, args);
                logger.dd(3, LogEntry.ExecNormalize.WithNode(str).WithSession(dataQuery.GetDatabaseName()), msg, new object[0]);
            }
        }

        /// <summary>
        /// Looks up a shared result set for the statement's table, walking from the request up
        /// through its parent QueryTree contexts; returns null when the chain has no match.
        /// </summary>
        internal static SliceResolver FindSharedResultSet(QueryRequest dataQuery, ILogger tracer)
        {
            string name = (string) null;
            string dataSourceName = (string) null;
            // Each step of the chain is null-checked, so a request without a table returns null
            // right away.
            if (dataQuery.kk() != null && dataQuery.kk().O() != null && dataQuery.kk().O().AsQueryBlock() != null && dataQuery.kk().O().AsQueryBlock().NN() != null)
            {
                ObjectName tableName = dataQuery.kk().O().AsQueryBlock().NN();
                // When nl() is false on the table name, no lookup is made; otherwise H() gives the
                // data source name and X() the name logged as the alias.
                if (tableName.nl())
                {
                    dataSourceName = tableName.H();
                    name = tableName.X();
                }
                else
                    return (SliceResolver) null;
            }
            else
                return (SliceResolver) null;
            // A plain QueryRequest never enters the loop and gets null.
            while (dataQuery is QueryTree)
            {
                QueryTree tree = (QueryTree) dataQuery;
                // The first context in the chain that returns an owner for the data source name
                // wins; contexts nearer the request are tried first.
                ISourceOwner owner = tree.GetScalarResult(dataSourceName);
                if (owner != null)
                {
                    SliceResolver resolver = new SliceResolver(tree, dataSourceName, name, owner);
                    string[] strArray = new string[5]{ "Shared result set for data source name: ", dataSourceName, "; ", null, null };
                    string str;
                    // The log text tells whether this alias creates the shared set or consumes one
                    // that already has a target; ExecuteDecomposed makes the same split.
                    if (!resolver.HasTarget())
                        str = "instantiated for alias: ";
                    else
                        str = "consumed by alias: ";
                    strArray[3] = str;
                    strArray[4] = name;
                    string msg = string.Concat(strArray);
                    tracer.TE(msg, LogLevel.Detail);
                    return resolver;
                }
                else
                {
                    // Moves one level up; reaching a parent that is not a QueryTree ends the
                    // search with null.
                    dataQuery = tree.GetParentContext();
                    if (!(dataQuery is QueryTree))
                        return (SliceResolver) null;
                }
            }
            return (SliceResolver) null;
        }

        /// <summary>
        /// Computes the page size from connection settings and stores it through
        /// options.SetTimeout; Fixed and ConnectionString modes throw when the result is not
        /// positive, while any other mode accepts whatever value results.
        /// </summary>
        private void InitializePageSize()
        {
            string str1 = "Other";
            // A missing PageSizeMode setting counts as Other, the cache-size branch.
            string str2 = this.connection.GetStringSettingOr(ContextKey.PageSizeMode, str1);
            int num1 = -1;
            int num2;
            bool flag = true;
            if (NameUtil.O(str2, "Fixed"))
            {
                int i = this.connection.GetIntSettingOr(ContextKey.PageSize, num1);
                // Fixed mode multiplies the PageSize setting by 5: a setting of 20 gives 100, and
                // a missing setting keeps -1, giving -5 and then the exception below.
                num2 = 5 * i;
            }
            else if (NameUtil.O(str2, "ConnectionString"))
            {
                // ConnectionString mode reads the PageSize property as text; a missing or
                // unparsable value is only logged, leaving -1, which becomes -5 and throws.
                int num3 = num1;
                string value = this.connection.GetStringSetting("PageSize");
                if (value != null)
                {
                    try
                    {
                        num3 = int.Parse(value);
                    }
                    catch (Exception ex)
                    {
                        ConnectionLogger logger = this.connection.GetTracer();
                        if (logger != null)
                            ExecRequest.j(2, "Wrong connection property 'PageSize' value: " + value + "[" + ex.Message + "]", logger);
                    }
                }
                else
                {
                    ConnectionLogger logger = this.connection.GetTracer();
                    if (logger != null)
                        ExecRequest.j(2, "Connection property 'PageSize' is not initialized", logger);
                }
                // Same factor as Fixed mode, so a property of 40 gives 200.
                num2 = 5 * num3;
            }
            else
            {
                // Other mode clears the flag, so no exception is thrown here; a missing or bad
                // SQLEngineCacheSize leaves -1, which is stored as is and not multiplied.
                int num3 = -1;
                flag = false;
                string value = this.connection.GetStringSetting("SQLEngineCacheSize");
                if (value != null)
                {
                    try
                    {
                        num3 = int.Parse(value);
                    }
                    catch (Exception ex)
                    {
                        ConnectionLogger logger = this.connection.GetTracer();
                        if (logger != null)
                            ExecRequest.j(2, "Wrong connection property 'SQLEngineCacheSize' (default value will be used): " + value + "[" + ex.Message + "]", logger);
                    }
                }
                num2 = num3;
            }
            // The flag is true only in the Fixed and ConnectionString branches.
            if (num2 <= 0 && flag)
                throw new Exception("Page size is either wrong or not assigned.");
            this.options.SetTimeout(num2);
        }

        /// <summary>
        /// Builds the plan object for a statement: set operations on LimitNode get one of three
        /// union-style plans, picked by QT(), and every other statement gets an FMk; all receive
        /// this instance's ExecLock.
        /// </summary>
        private ChainPlan CreateLocalStatement(SqlStatement2 query, QueryContext trans, ObjectName table, JoinMode type)
        {
            // Multi-threaded only when the join mode is Parallel and the statement is a QueryBlock
            // with GetDistinct() true; any other combination is single-threaded.
            bool isMultiThreaded = type == JoinMode.Parallel && query is QueryBlock && ((QueryBlock) query).GetDistinct();
            ChainPlan plan;
            if (query is LimitNode)
            {
                LimitNode node = (LimitNode) query;
                // Except and UnionDistinct have their own plan classes; every other value falls to
                // UnionQuery.
                switch (node.QT())
                {
                    case FFk.Except:
                        plan = new UnionExceptQuery(this.source, this, node, type, this.execLock, isMultiThreaded, trans);
                        break;
                    case FFk.UnionDistinct:
                        plan = new DistinctUnionQuery(this.source, this, node, type, this.execLock, isMultiThreaded, trans);
                        break;
                    default:
                        plan = new UnionQuery(this.source, this, node, type, this.execLock, isMultiThreaded, trans);
                        break;
                }
            }
            else
                plan = new FMk(this.source, this, table, type, this.execLock, isMultiThreaded, trans);
            return plan;
        }

        /// <summary>
        /// Opens a ResultSetCursor over the tree and returns it opened; the tracer hears the start
        /// message and, in the finally block, the outcome.
        /// </summary>
        private CacheReader ExecuteTree(QueryTree sqlUnit, int fetchSize, AggregateStep ctx, string tracingMessage)
        {
            ResultSetCursor cursor = new ResultSetCursor(this);
            Exception exception = (Exception) null;
            ILogger tracer = QueryExecModel.GetTracer(sqlUnit);
            try
            {
                bool flag;
                // Any missing link in the chain counts as not distinct; when distinct, the trace
                // message gets a marker prefix.
                if (sqlUnit.kk() != null && sqlUnit.kk().O() != null && sqlUnit.kk().O().AsQueryBlock() != null)
                    flag = sqlUnit.kk().O().AsQueryBlock().GetDistinct();
                else
                    flag = false;
                tracer.TN((QueryRequest) sqlUnit, flag ? " ++ distinct projection ++ " + tracingMessage : tracingMessage);
                // When Open throws, the exception is rethrown unchanged after being recorded for
                // the trace.
                cursor.Open(sqlUnit, fetchSize, ctx);
                return cursor;
            }
            catch (Exception ex)
            {
                exception = ex;
                throw;
            }
            finally
            {
                // Runs on both paths, with the exception null on success and the cursor on
                // failure.
                tracer.TQ(exception, cursor);
            }
        }

        /// <summary>
        /// Logs the user query and runs it on the connection's store, not the wrapped source; the
        /// result or the exception goes to the tracer in the finally block.
        /// </summary>
        private CacheReader ExecutePushedUpdate(QueryRequest query, CommandParameterList @params, int _maxRows)
        {
            CacheReader result = (CacheReader) null;
            Exception exception = (Exception) null;
            ILogger tracer = QueryExecModel.GetTracer(query);
            try
            {
                this.LogUserQuery(query);
                tracer.TN(query, "UPDATE pushed to the top data access.");
                result = this.GetDataSource().Execute(query, @params, _maxRows);
            }
            catch (Exception ex)
            {
                exception = ex;
                throw;
            }
            finally
            {
                tracer.TQ(exception, result);
            }
            return result;
        }

        /// <summary>
        /// Runs an UPDATE whose SET values need work first. Each assignment value becomes a clause,
        /// a parameter or a scalar subquery; subqueries are resolved to constants. Without extra
        /// sources, one rewritten UPDATE is pushed down. With sources, a SELECT gathers new values
        /// plus key columns, and one UPDATE per result row is pushed, with the affected counts
        /// summed.
        /// </summary>
        private CacheReader ExecuteJoinedUpdate(QueryRequest dataQuery, SelectStatement update, CommandParameterList @params, int _maxRows)
        {
            // NN() gives the target table, I() the extra sources, and NQ() the assignment list
            // that the loop below walks.
            ObjectName target = update.NN();
            BufferList<ObjectName> sources = update.I();
            BufferList<Clause> assignments = update.NQ();
            BufferList<Clause> values = new BufferList<Clause>();
            ColumnNode[] subQueries = new ColumnNode[assignments.L()];
            // values and subQueries stay parallel to assignments: position i holds either a
            // resolved value or, for a subquery, null in values and the ColumnNode in subQueries.
            for (int i = 0; i < assignments.L(); i++)
            {
                Clause assignment = assignments.w(i);
                Expression value = assignment.Na();
                // A value that is already a Clause is used as it is.
                if (value is Clause)
                {
                    subQueries[i] = (ColumnNode) null;
                    values.Add((Clause) assignment.Na());
                }
                else if (value is ParameterExpression)
                {
                    values.Add(new TableNode((ParameterExpression) value));
                }
                else
                {
                    // Only a ColumnInfoSource whose block is a ColumnNode, and not a
                    // SelectStatement from the global namespace, counts as a scalar subquery; it
                    // is resolved later.
                    if (value is ColumnInfoSource)
                    {
                        QueryBlock block = ((ColumnInfoSource) value).G();
                        if (block is ColumnNode && !(block is global::SelectStatement))
                        {
                            subQueries[i] = (ColumnNode) block;
                            values.Add((Clause) null);
                            continue;
                        }
                    }
                    // Any other expression type ends the whole UPDATE with error 393220 before
                    // anything runs.
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport(393220, "Expression cannot be assigned in UPDATE statement"));
                }
            }
            // Replaces each null placeholder with the single value its subquery returned, so after
            // this call every position in values holds a clause.
            values = this.ResolveSetSubqueries(values, subQueries, @params);
            CacheReader result;
            // A null or empty source list means the target alone is updated, so a single statement
            // is enough.
            if (sources == null || sources.L() == 0)
            {
                // Works on the statement from NB() so the assignments can be replaced without
                // touching the list read by the loop below.
                update = (SelectStatement) update.NB();
                BufferList<Clause> newAssignments = update.NQ();
                for (int i = 0; i < assignments.L(); i++)
                {
                    Clause assignment = assignments.w(i);
                    // Positions whose value differs by reference from the assignment get a new
                    // ColumnExpression built from the old assignment's parts and the value's Np().
                    if (!object.ReferenceEquals(assignments.w(i), values.w(i)))
                        newAssignments.M(i, new ColumnExpression(assignment.NY(), assignment.D(), assignment.U(), values.w(i).Np()));
                }
                // The updated list is stored back on the statement before it is wrapped and pushed
                // down as one UPDATE.
                update.ua(newAssignments);
                result = this.ExecutePushedUpdate(this.CreateRowSource(dataQuery, new SqlStatement((SqlStatement2) update), @params, (PlanContext) null), @params, _maxRows);
            }
            else
            {
                // The target is added as one more select item after the assignment values, so the
                // SELECT returns new values first and identifying columns after them.
                values.Add(new ArgumentPlaceholder(target));
                // The SELECT gets the UPDATE's values, NE() part, sources and U() part, and is
                // normalized with the connection's column filter before it runs.
                ColumnNode select = new ColumnNode(update.V());
                select.ua(values);
                select.uF(update.NE());
                select.q(sources);
                select.M(update.U());
                SqlStatement selectStatement = new SqlStatement((SqlStatement2) select);
                SqlStatement.NormalizeStatement(selectStatement, this.connection, this.connection.GetColumnFilter());
                QueryTree selectUnit = this.CreateRowSource(dataQuery, selectStatement, @params, (PlanContext) null);
                // Runs with 0 as the row limit and on the connection's store.
                CacheReader rows = this.GetDataSource().Execute(selectUnit, @params, 0);
                // The SET part is built once and reused for every row; only the WHERE part changes
                // from row to row.
                HtmlWriter setClause = new HtmlWriter("UPDATE ");
                DriverProvider provider = DriverProvider.Qm();
                setClause.pF(provider.L(target)).pF(" SET ");
                CommandParameterList updateParams = new CommandParameterList();
                ColumnDefinition[] columns = rows.GetColumns();
                // One parameter per result column, named by position from 1, with its precision
                // taken from the column; only the first assignments-count columns appear in SET.
                for (int i = 0; i < columns.Length; i++)
                {
                    // Column index 0 becomes parameter 1, so the SET text refers to @1, @2 and so
                    // on in assignment order.
                    string paramName = (i + 1).ToString();
                    CommandParameter parameter = new CommandParameter(paramName, columns[i].Precision(), (object) null);
                    updateParams.Add(parameter);
                    // With two assignments and four result columns, the pieces read UPDATE target
                    // SET [a]=@1, [b]=@2; columns 3 and 4 go to the WHERE part instead.
                    if (i < assignments.L())
                    {
                        if (i > 0)
                            setClause.pF(", ");
                        setClause.pF("[").pF(assignments.w(i).D()).pF("]");
                        setClause.pF("=@").pF(paramName);
                    }
                }
                // Sum of the GetMaxRows() values reported by each per-row update.
                int count = 0;
                while (rows.Advance())
                {
                    // A new statement per row: the shared SET text, then WHERE, then conditions
                    // for the columns past the assignments.
                    HtmlWriter statement = new HtmlWriter().pF(setClause).pF(" WHERE ");
                    for (int i = 0; i < columns.Length; i++)
                    {
                        CommandParameter parameter = updateParams.w(i);
                        object value = rows.GetValue(i);
                        parameter.M(value);
                        // Every parameter gets the row's value, but only the trailing columns
                        // become WHERE conditions.
                        if (i >= assignments.L())
                        {
                            // The first condition has no AND in front, because AND is added only
                            // when i is greater than the assignment count.
                            if (i > assignments.L())
                                statement.pF(" AND ");
                            statement.pF("[").pF(columns[i].AliasName()).pF("]");
                            // A null key value is matched with IS NULL, since comparing with =@n
                            // would not match a null.
                            if (value == null)
                                statement.pF(" IS NULL");
                            else
                                statement.pF("=@").pF(parameter.e());
                        }
                    }
                    // Each row's text is parsed into a new statement and run with updateParams,
                    // not the caller's parameters.
                    QueryTree updateUnit = this.CreateRowSource(dataQuery, SqlStatement.Parse(statement.ToString()), @params, (PlanContext) null);
                    CacheReader updated = this.ExecutePushedUpdate(updateUnit, updateParams, _maxRows);
                    count += updated.GetMaxRows();
                }
                // The summed count is returned as a single-value result, so the caller sees one
                // number and not the rows.
                result = new IntValueNode(count);
            }
            return result;
        }

        /// <summary>
        /// Runs each scalar subquery in the SET clause and puts its value into values at the same
        /// index; non-subquery positions are left as they are.
        /// </summary>
        private BufferList<Clause> ResolveSetSubqueries(BufferList<Clause> values, ColumnNode[] subQueries, CommandParameterList @params)
        {
            for (int i = 0; i < subQueries.Length; i++)
            {
                ColumnNode subQuery = subQueries[i];
                if (subQuery == null)
                    continue;
                // A subquery whose NQ() does not hold exactly one item fails with error 393217
                // before it runs.
                if (subQuery.NQ().L() != 1)
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport(393217, "Multiple values cannot be assigned in the SET clause"));
                ConnectionCore dataSource = this.GetDataSource();
                // Runs on the connection's store through a request made by CreateResult, with the
                // caller's parameters and no row limit.
                CacheReader rows = dataSource.Execute(this.CreateResult(new PlanOwner(new SqlStatement((SqlStatement2) subQuery), 1)), @params, 0);
                // Called before the first Advance, so reading starts at the first row.
                rows.TryResetTo(-1);
                // Zero rows is an error, not a null assignment.
                if (!rows.Advance())
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport("Result of the SELECT query in the SET clause is empty."));
                // The first column's value is wrapped as a constant parameter with that column's
                // precision.
                Clause value = new TableNode(new ParameterExpression(new AggregateCall(rows.GetColumns()[0].Precision(), rows.GetValue(0), (Settings) null)));
                // A second row is also an error, so exactly one row is accepted.
                if (rows.Advance())
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport("Result of the SELECT query is not scalar value in the SET clause."));
                values.M(i, value);
            }
            return values;
        }

        /// <summary>
        /// Runs a tree reached again while another query is executing. With forExecSQL it is run
        /// here through ExecuteTree; otherwise only SELECT is accepted and it is pushed to the
        /// connection's store with the tree's own plan.
        /// </summary>
        public CacheReader ExecuteRecursiveQuery(QueryTree sqlUnit, int fetchSize, bool forExecSQL)
        {
            ILogger tracer = QueryExecModel.GetTracer(sqlUnit);
            // The step is built from the statement node, the connection, the options and the
            // tracer.
            if (forExecSQL)
            {
                PlanOwner owner = sqlUnit.kk();
                AggregateStep step = new AggregateStep(owner.O().GetNode(), this.GetConnection(), this.options, tracer);
                bool flag = true;
                // Plans are evaluated unless the statement is a ColumnSet that is not distinct;
                // non-ColumnSet statements are always evaluated.
                if (owner.O().AsQueryBlock() is ColumnSet)
                    flag = ((ColumnSet) owner.O().AsQueryBlock()).IsDistinct();
                if (flag)
                {
                    // Evaluates and attaches the plan with true as the second argument, the same
                    // value ExecuteDecomposed uses for plans that are neither PassThrough nor
                    // Complex.
                    IPlanTree plan = this.EvaluateQuery(sqlUnit);
                    step.D(plan, true);
                    tracer.Tu(plan, step.V());
                }
                // When the evaluation is skipped, the trace message says so, so the step runs
                // without a plan attached.
                return this.ExecuteTree(sqlUnit, fetchSize, step, "Direct recursion" + (flag ? "" : " (re-evaluation bypassed)"));
            }
            // Anything other than a SELECT fails here with error 393220 and the statement text
            // from DriverProvider.
            if (!QueryExecModel.JoinChecker.IsForwardOnly(sqlUnit.kk()))
                throw ExceptionFactory.CreateDefaultError(new ErrorReport(393220, "Provider doesn't support query: " + DriverProvider.Qm().pJ(sqlUnit.kk().O().GetNode())));
            tracer.TE("Pushing query to the top IDataAccess recursively", LogLevel.Verbose);
            this.LogUserQuery(sqlUnit);
            ConnectionCore dataSource = this.GetDataSource();
            tracer.FR(sqlUnit);
            // Uses sqlUnit.GetPlan() rather than the caller's parameters.
            return dataSource.Execute(sqlUnit, sqlUnit.GetPlan(), fetchSize);
        }

        /// <summary>
        /// Transaction hooks on the source are forwarded without any check for a null source.
        /// </summary>
        public virtual void BeginTransactionOnSource()
        {
            this.source.BeginTransactionOnSource();
        }

        public virtual void EndTransactionOnSource()
        {
            this.source.EndTransactionOnSource();
        }

        /// <summary>
        /// Returns the wrapped source; HasResultProcessor follows this chain down.
        /// </summary>
        public virtual ConnectionCore GetInnerSource()
        {
            return this.source;
        }

        /// <summary>
        /// Handles a PassThrough meta query whose table MetadataHelpers accepts; for any other
        /// table it returns null and PushDown goes on with the source.
        /// </summary>
        private CacheReader ExecuteMetaPassThrough(QueryRequest query, CommandParameterList @params, int _maxRows, ExpressionRewriter ctx)
        {
            SqlStatement qem = query.kk().O();
            ObjectName table = qem.GetNode().NN();
            // A statement without a table returns null, as does a table that IsMySqlEvdeFenSource
            // rejects with its three name parts.
            if (table == null || !MetadataHelpers.IsMySqlEvdeFenSource(table.V(), table.n(), table.H()))
                return (CacheReader) null;
            // The statement is rewritten with the connection's GetSelf() before a row source is
            // made, and the rewriter passed in runs it.
            qem = xl.K(qem, this.connection.GetSelf());
            QueryTree sqlUnit = this.CreateRowSource(query, qem, @params, (PlanContext) null);
            return ctx.Execute(sqlUnit, @params, _maxRows);
        }

        /// <summary>
        /// Tries to answer the request as a metadata query; returns null when the source is a
        /// TranslatorBase, when the request is nested, or when the plan kind is neither PassThrough
        /// nor Complex.
        /// </summary>
        public CacheReader TryExecuteMetaQuery(QueryRequest query, CommandParameterList @params, int _maxRows)
        {
            // These early returns happen before the try block, so the tracer hears nothing for
            // them.
            if (this.source is TranslatorBase)
                return (CacheReader) null;
            if (query.IsNested())
                return (CacheReader) null;
            CacheReader result = (CacheReader) null;
            Exception exception = (Exception) null;
            ILogger tracer = QueryExecModel.GetTracer(query);
            try
            {
                tracer.TN(query, "Ensure meta query context.");
                DbConnection2 dbConnection = query.GetConnectionInfo();
                // The rewriter is built on GetSelf() when the connection is a ConnectionBase2, and
                // on the connection itself otherwise.
                ExpressionRewriter ctx = new ExpressionRewriter(dbConnection is ConnectionBase2 ? ((ConnectionBase2) dbConnection).GetSelf() : dbConnection);
                IPlanTree plan = ctx.ApplyVisitor(query);
                PlanKind kind = plan.TN();
                tracer.TE("Look for meta-query context with meta-query evaluation", LogLevel.Info);
                // PassThrough may still give null from ExecuteMetaPassThrough; Complex always runs
                // a tree and returns its cursor.
                switch (kind)
                {
                    case PlanKind.PassThrough:
                        result = this.ExecuteMetaPassThrough(query, @params, _maxRows, ctx);
                        return result;
                    case PlanKind.Complex:
                        AggregateStep step = new AggregateStep(query.kk().O().GetNode(), this.GetConnection(), this.options, tracer);
                        step.D(plan, false);
                        tracer.Tu(plan, step.V());
                        QueryTree sqlUnit = this.CreateRowSource(query, query.kk().O(), @params, (PlanContext) null);
                        result = this.ExecuteTree(sqlUnit, _maxRows, step, "Execution of complex meta-data or mixed meta-data/data query.");
                        return result;
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                throw;
            }
            finally
            {
                tracer.TQ(exception, result);
            }
            // Reached for any other plan kind; the finally block has already reported a null
            // result.
            return (CacheReader) null;
        }

        /// <summary>
        /// Sends the request to the wrapped source and traces it; with needsFormatGeneration, a
        /// meta query is tried first and the source's result is then cut by ApplyLimit.
        /// </summary>
        private CacheReader PushDown(QueryRequest query, CommandParameterList @params, int _maxRows, string tracingMessage, bool needsFormatGeneration)
        {
            CacheReader result = (CacheReader) null;
            Exception exception = (Exception) null;
            ILogger tracer = QueryExecModel.GetTracer(query);
            try
            {
                tracer.TN(query, tracingMessage);
                // A non-null meta result is returned right away and is not passed through
                // ApplyLimit.
                if (needsFormatGeneration)
                {
                    result = this.TryExecuteMetaQuery(query, @params, _maxRows);
                    if (result != null)
                        return result;
                }
                result = this.source.Execute(query, @params, _maxRows);
                // Only the format-generation path applies the start position; the bypass paths in
                // Execute return the source's result unchanged.
                return needsFormatGeneration ? this.ApplyLimit(query, result) : result;
            }
            catch (Exception ex)
            {
                exception = ex;
                throw;
            }
            finally
            {
                tracer.TQ(exception, result);
            }
        }

        /// <summary>
        /// Runs the input query through ExecuteDecomposed and, when a result processor sits in the
        /// source chain, builds a client-side result on top of it.
        /// </summary>
        private CacheReader ExecuteInput(QueryRequest dataQuery, CommandParameterList @params, int _maxRows, string comment)
        {
            SqlStatement dka = dataQuery.kk().O();
            // A statement without a query block cannot run: its own Failure is thrown if set,
            // otherwise a generic exception.
            if (dka.AsQueryBlock() == null)
            {
                Exception ex = dka.Failure;
                if (ex == null)
                    ex = new Exception("Wrong query object");
                throw ex;
            }
            // Cloned before ExecuteDecomposed, which may replace the owner's statement through
            // FixUniqueAliases, so the post-processing below sees the statement as it was on
            // entry.
            SqlStatement qem = (SqlStatement) dka.Clone();
            bool evaluateOnClient = this.connection.GetBoolSettingOr(ContextKey.EvaluateOnClient, false);
            bool hasProcessor = QueryExecModel.HasResultProcessor(this.GetDataSource());
            // Alias fixing applies only when neither client evaluation is on nor a result
            // processor sits in the chain.
            bool inDMLContext = !evaluateOnClient && !hasProcessor;
            CacheReader prepRS = this.ExecuteDecomposed(dataQuery, @params, _maxRows, comment, inDMLContext);
            // The raw result is returned when no processor exists, when the node has a table from
            // NN(), or when the cache settings are not safe.
            if (!hasProcessor || qem.GetNode().NN() != null || !this.GetCacheSettings().IsSafe())
                return prepRS;
            QueryBlock query = qem.AsQueryBlock();
            bool sortOnClient = evaluateOnClient;
            if (query != null)
            {
                SqlStatement2 statement;
                // For set operations, sorting moves to the client and a select list is rebuilt
                // from the result's columns, so ordering applies to the combined rows.
                if (query is LimitNode)
                {
                    sortOnClient = true;
                    BufferList<Clause> columns = new BufferList<Clause>();
                    ColumnDefinition[] source = prepRS.GetColumns();
                    int index = 0;
                    int length = source.Length;
                    while (index < length)
                    {
                        ColumnDefinition column = source[index];
                        // A blank default value gives a plain alias expression; otherwise the
                        // column is addressed through an ObjectName made from name, type name and
                        // default value.
                        Clause clause = StringUtil.IsBlank(column.DefaultValue()) ? (Clause) new ColumnExpression(column.AliasName(), column.DefaultExpression()) : (Clause) new ColumnExpression(ObjectName.O(column.Name(), column.TypeName(), column.DefaultValue()).QT(), column.AliasName(), column.DefaultExpression());
                        clause.Cd(new iqa(column));
                        columns.Add(clause);
                        ++index;
                    }
                    ColumnNode node = new ColumnNode((StatementContext) null);
                    node.ua(columns);
                    ObjectName tableName = query.NN();
                    ObjectName alias = (ObjectName) null;
                    // A statement without a table gets the DUMMY alias.
                    if (tableName == null)
                        alias = ObjectName.U("DUMMY").QT();
                    else
                        alias = (ObjectName) tableName.NB();
                    node.uv(alias);
                    statement = node;
                }
                else
                {
                    // The rewrite with the result's columns is done only when the query passes
                    // HasValidSyntax; otherwise its node is used unchanged.
                    if (query.HasValidSyntax())
                        qem = xl.D(qem, prepRS);
                    statement = qem.GetNode();
                }
                // The processed result uses sortOnClient, which is true for set operations and
                // otherwise follows the EvaluateOnClient setting.
                return new CommandResultBuilder(this.connection, prepRS).O(new ExpressionBuilder(), statement, sortOnClient).O();
            }
            return prepRS;
        }

        /// <summary>
        /// Decomposes and runs a request. Unless the request already has a subquery plan, a plan is
        /// evaluated: PassThrough pushes the whole request to the source, possibly through a shared
        /// result set, and other kinds are attached to the step, which may give a result at once.
        /// Otherwise the tree is opened through ExecuteTree.
        /// </summary>
        private CacheReader ExecuteDecomposed(QueryRequest query, CommandParameterList @params, int _maxRows, string tracingMessage, bool inDMLContext)
        {
            CacheReader result = (CacheReader) null;
            Exception exception = (Exception) null;
            ILogger tracer = QueryExecModel.GetTracer(query);
            try
            {
                tracer.TN(query, tracingMessage);
                // Set operations are excluded from alias fixing.
                if (inDMLContext && !(query.kk().O().AsQueryBlock() is LimitNode))
                    this.FixUniqueAliases(query, tracer);
                SqlStatement qem = query.kk().O();
                QueryBlock block = qem.AsQueryBlock();
                // Called on the shared ExecLock before the step is built.
                this.GetExecLock().c();
                AggregateStep ctx = new AggregateStep(block, this.GetConnection(), this.options, tracer);
                // A QueryTree that already holds a subquery plan skips evaluation and goes
                // straight to ExecuteTree, as does any request when the source is null.
                bool hasPlan = query is QueryTree && ((QueryTree) query).HasSubqueryPlan();
                QueryTree sqlUnit;
                if (!hasPlan && this.source != null)
                {
                    IPlanTree plan = this.EvaluateQuery(query);
                    switch (plan.TN())
                    {
                        // A resolver that already has a target gives its result without running
                        // the query; otherwise the query runs once and, if a resolver exists, its
                        // result is handed to Resolve.
                        case PlanKind.PassThrough:
                            SliceResolver resolver = QueryExecModel.FindSharedResultSet(query, tracer);
                            if (resolver != null && resolver.HasTarget())
                                return resolver.Create();
                            // true for needsFormatGeneration, so meta-query handling and
                            // ApplyLimit apply on this path.
                            result = this.PushDown(query, @params, _maxRows, "ExecModel is bypassed because the source is able to process the query entirely.", true);
                            // No shared result set for this table, so the pushed result is
                            // returned as it is.
                            if (resolver == null)
                                return result;
                            // When Resolve gives null, the pushed result is returned instead.
                            CacheReader resolved = resolver.Resolve(result);
                            return resolved == null ? result : resolved;
                        // Complex plans are attached with false, all other non-PassThrough kinds
                        // with true; ExecuteRecursiveQuery and TryExecuteMetaQuery use the same
                        // two values.
                        case PlanKind.Complex:
                            ctx.D(plan, false);
                            break;
                        default:
                            ctx.D(plan, true);
                            break;
                    }
                    tracer.Tu(plan, ctx.V());
                    sqlUnit = query is QueryTree ? (QueryTree) query : this.CreateRowSource(query, qem, @params, (PlanContext) null);
                    // A non-null result from the step ends execution here without ExecuteTree.
                    CacheReader bound = ctx.f(sqlUnit, _maxRows, this, this.connection);
                    if (bound != null)
                    {
                        result = bound;
                        return bound;
                    }
                }
                else
                    sqlUnit = query is QueryTree ? (QueryTree) query : this.CreateRowSource(query, qem, @params, (PlanContext) null);
                // Reached when the step gave no result or when evaluation was skipped.
                result = this.ExecuteTree(sqlUnit, _maxRows, ctx, "Decompose and execute evaluated query");
                return result;
            }
            catch (Exception ex)
            {
                exception = ex;
                throw;
            }
            finally
            {
                tracer.TQ(exception, result);
            }
        }

        /// <summary>
        /// Works on a clone of the owner's statement and stores it back only when the iJT check
        /// reports true, so the owner keeps its statement otherwise.
        /// </summary>
        private void FixUniqueAliases(QueryRequest dataQuery, ILogger tracer)
        {
            PlanOwner owner = dataQuery.kk();
            SqlStatement qem1 = (SqlStatement) owner.O().Clone();
            // The rewrite below applies the single FixUniqueAlias rule set to true, using the
            // connection.
            if (new iJT(qem1, false).lW(qem1))
            {
                tracer.TE("Aliases were removed from the original query.", LogLevel.Detail);
                ild ild = new ild();
                ild.I(RuleKind.FixUniqueAlias, (object) true);
                qem1.Rewrite(ild.X(), this.connection);
                tracer.TE("FixUniqueAlias normalization was applied to the query.", LogLevel.Detail);
                // Replaces the statement in the owner, so later reads of the request see the
                // rewritten one.
                owner.L(qem1);
            }
        }

        /// <summary>
        /// Main entry point. Picks one route: bypass through PushDown; joined UPDATE; PushDown for
        /// other non-SELECT or delegated statements; or the model path through ExecuteInput, which
        /// may run a second time with a rewritten query after an Fqd signal.
        /// </summary>
        public CacheReader Execute(QueryRequest query, CommandParameterList @params, int _maxRows)
        {
            // Only root requests get the thread key, so nested requests keep the key set by their
            // root and reach the same tracer.
            bool forExecSQL = this.IsRootQuery(query);
            if (forExecSQL)
                query.GetLazyHolder().s((object) "TracerIdStatementStateStoreKey", (object) QueryExecModel.GetThreadKey());
            ILogger tracer = QueryExecModel.GetTracer(query);
            if (forExecSQL)
                tracer.xp();
            // Read before the bypass check, though used only on the routes after it.
            PlanOwner owner = query.kk();
            bool flag;
            // An EvdeFenConnection supplies the flag from HasCachedFlag; other connections parse
            // it from a string setting, defaulting to false.
            if (this.connection is EvdeFenConnection)
                flag = ((EvdeFenConnection) this.connection).HasCachedFlag();
            else
                flag = StringUtil.ParseBool(this.connection.GetStringSetting(""), false);
            // The bypass route passes false for needsFormatGeneration, so the source's result is
            // returned untouched.
            if (flag || query.IsNested())
                return this.PushDown(query, @params, _maxRows, "Pass through statement. Bypassing ExecModel.", false);
            CacheReader result = (CacheReader) null;
            Exception exception = (Exception) null;
            // The model path is taken only for a SELECT that is not delegated; everything else
            // goes through this branch.
            if (!(QueryExecModel.JoinChecker.IsForwardOnly(owner) && !this.IsDelegated(owner.O().GetNode())))
            {
                // Without a source there is nowhere to push the query, so error 393220 carries the
                // statement text.
                if (this.source == null)
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport(393220, "Provider doesn't support query: " + owner.O().GetSourceText()));
                // IsJoinedUpdate evaluates a plan, so that check runs before the plain pushdown.
                if (this.IsJoinedUpdate(query))
                {
                    try
                    {
                        SelectStatement update = owner.O().AsDropTable();
                        tracer.TN((SqlStatement2) update, "Joined UPDATE or UPDATE with SELECT queries in the SET is being executed.");
                        result = this.ExecuteJoinedUpdate(query, update, @params, _maxRows);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        throw;
                    }
                    finally
                    {
                        tracer.TQ(exception, result);
                    }
                    return result;
                }
                else
                    return this.PushDown(query, @params, _maxRows, "Query is not executed by ExecModel; pushing it down.", false);
            }
            else
            {
                // Trace entry differs for root and nested calls; both carry the instance number.
                try
                {
                    if (forExecSQL)
                    {
                        tracer.ig(query, "Entering ExecModel (" + this.DescribeInstance(this.instanceNumber) + "). New Query.", true, this.instanceNumber);
                        tracer.TE("ExecModel is going to execute new query", LogLevel.Detail);
                    }
                    else
                        tracer.ig(query, "Entering ExecModel (" + this.DescribeInstance(this.instanceNumber) + ").", false, this.instanceNumber);
                    // Holds the Fqd from the previous attempt; null on the first pass means the
                    // query runs as it is.
                    Fqd failure = (Fqd) null;
                    // With the post-decrement test the body runs at most twice: once as given and
                    // once rewritten after a caught Fqd.
                    int attempts = 1;
                    do
                    {
                        try
                        {
                            string comment = (string) null;
                            if (failure != null)
                            {
                                SqlStatement statement = query.kk().O();
                                ExpressionRewriter2 rewriter;
                                // The failure's y() value chooses the rewrite; a value not listed
                                // gives a null rewriter and the error below.
                                switch (failure.y())
                                {
                                    // Rewrites the statement node to invert the join named by the
                                    // failure.
                                    case Fqd.YJ.InvertJoin:
                                        rewriter = new FMC(statement.GetNode(), failure, tracer);
                                        comment = "Re-execution with inverted join";
                                        break;
                                    // The failure's j() gives a pair; its right side is the
                                    // subquery, replaced by an IN list built by running it.
                                    case Fqd.YJ.SubqueryToList:
                                        ContextPair pair = (ContextPair) failure.j();
                                        IAliased subQuery = pair.Right();
                                        Comparison inList = this.BuildInListExpression(query, subQuery, @params, pair.Left());
                                        rewriter = new Fqr(subQuery, inList);
                                        comment = "Re-execution with sub-query node converted to expression list";
                                        break;
                                    // Sets disable_merge_join to Yes on the request and uses a
                                    // filter with no comment text, so the default message is
                                    // traced.
                                    case Fqd.YJ.DisableMergeJoin:
                                        rewriter = new AcceptAllFilter();
                                        query.SetSetting("disable_merge_join", "Yes");
                                        break;
                                    default:
                                        rewriter = (ExpressionRewriter2) null;
                                        break;
                                }
                                // A null rewriter or one whose ShouldInclude rejects the statement
                                // ends execution with the internal modification error.
                                if (rewriter == null || !rewriter.ShouldInclude(statement))
                                    throw ExceptionFactory.CreateDefaultError(new ErrorReport("Internal query modification error."));
                            }
                            // The first successful ExecuteInput result is returned; any exception
                            // other than Fqd leaves the loop and is rethrown.
                            result = this.ExecuteInput(query, @params, _maxRows, comment ?? "Executing input query");
                            return result;
                        }
                        catch (Fqd retry)
                        {
                            failure = retry;
                        }
                    }
                    while (attempts-- > 0);
                    // Reached when the second attempt also raised Fqd.
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport("Internal query modification error."));
                }
                catch (Exception ex)
                {
                    exception = ex;
                    throw;
                }
                finally
                {
                    // Every exit from the model path reaches the tracer, including the early
                    // return from the loop.
                    tracer.TQ(exception, result);
                }
            }
        }

        /// <summary>
        /// Wraps the result so it starts at the block's start position; a missing query block or a
        /// negative position returns the result unchanged.
        /// </summary>
        private CacheReader ApplyLimit(QueryRequest dataQuery, CacheReader sRes)
        {
            QueryBlock block = dataQuery.kk().O().AsQueryBlock();
            if (block == null)
                return sRes;
            int num = block.StartPosition();
            if (num < 0)
                return sRes;
            // Position-aware cursors get a wrapper that keeps that ability; all others get the
            // plain limiting cursor.
            if (sRes is IPositionCursor)
                return new LimitedPositionCursor((IPositionCursor) sRes, num);
            return new LimitedCursor(sRes, num);
        }

        /// <summary>
        /// Only SelectStatement nodes count; for them a plan is evaluated, and any kind other than
        /// PassThrough or Partial means the UPDATE must be run here.
        /// </summary>
        private bool IsJoinedUpdate(QueryRequest query)
        {
            if (!(query.kk().O().GetNode() is SelectStatement))
                return false;
            IPlanTree plan = this.EvaluateQuery(query);
            PlanKind kind = plan.TN();
            switch (kind)
            {
                case PlanKind.PassThrough:
                case PlanKind.Partial:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// A model below handles non-set-operation statements; set operations on LimitNode are
        /// always built locally.
        /// </summary>
        private bool IsDelegated(SqlStatement2 query)
        {
            bool flag = this.source is BaseExecModel && !(query is LimitNode);
            return flag;
        }

        /// <summary>
        /// Adds a fixed set of commands to the connection each time an instance is built; a null
        /// connection is skipped.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031")]
        [SuppressMessage("Microsoft.Design", "CA1062")]
        private void RegisterRules()
        {
            if (this.connection == null)
                return;
            this.connection.AddCommand(new FMr());
            this.connection.AddCommand(new FMh());
            this.connection.AddCommand(new FMa());
            this.connection.AddCommand(new FMG());
            this.connection.AddCommand(new FMN());
            this.connection.AddCommand(new FMb());
            this.connection.AddCommand(new FMy());
            this.connection.AddCommand(new FMO());
            this.connection.AddCommand(new FMJ());
            this.connection.AddCommand(new FMP());
            this.connection.AddCommand(new FMM());
            this.connection.AddCommand(new FMx());
            this.connection.AddCommand(new FMs());
            this.connection.AddCommand(new FMl());
            this.connection.AddCommand(new FMq());
            this.connection.AddCommand(new FMz());
            this.connection.AddCommand(new Fxk());
            this.connection.AddCommand(new Fxi());
        }

        /// <summary>
        /// Runs a subquery and turns its first column into a list of string constants for an IN
        /// comparison, so the outer query can run without the subquery.
        /// </summary>
        private Comparison BuildInListExpression(QueryRequest dataQuery, IAliased query, CommandParameterList @params, DataValue ins)
        {
            QueryRequest dataQuery1 = this.CreateRowSource(dataQuery, new SqlStatement((SqlStatement2) query.Qi()), @params, (PlanContext) null);
            ItemList2<Expression> values = new ItemList2<Expression>();
            CacheReader rows = (CacheReader) null;
            try
            {
                // Runs through ExecuteInput with no row limit and its own trace comment.
                rows = this.ExecuteInput(dataQuery1, @params, 0, "Executing sub-query IN (SELECT ...) filter");
                while (rows.Advance())
                {
                    // Each value is turned into a string by BC() on the given DataValue; an empty
                    // result gives an empty list.
                    string str = ins.BC(rows.GetValue(0));
                    values.Add(new ParameterExpression(new AggregateCall(ValueKind.String, str)));
                }
            }
            finally
            {
                // The result is closed even when reading or conversion throws.
                if (rows != null)
                    rows.Close();
            }
            // The left side comes from the subquery node cast to Comparison, so the node must be a
            // Comparison.
            return new Comparison(((Comparison) query).Qi(), ComparisonOperator.In, new MultiValueNode(values.ToTypedArray(typeof (Expression))));
        }

        /// <summary>
        /// Prefers the request the source builds; a null source, or a source giving null, leads to
        /// an IProcedureAware built on this connection.
        /// </summary>
        public QueryRequest CreateResult(PlanOwner _query)
        {
            QueryRequest request1 = this.source == null ? (QueryRequest) null : this.source.CreateResult(_query);
            QueryRequest request2;
            if (request1 != null)
                request2 = request1;
            else
                request2 = new IProcedureAware(this.GetConnection(), _query);
            return request2;
        }

        /// <summary>
        /// Null without a source.
        /// </summary>
        public QueryResult GetRowInfo(QueryRequest dataQuery)
        {
            QueryResult queryResult = this.source == null ? (QueryResult) null : this.source.GetRowInfo(dataQuery);
            return queryResult;
        }

        public NamedValueSet[] GetTypeInfos()
        {
            NamedValueSet[] typeInfos = this.GetTypeInfosBase();
            return typeInfos;
        }

        public RoutineInfo[] GetTableInfo(string sql)
        {
            RoutineInfo[] routines = this.GetCatalogs(sql);
            return routines;
        }

        /// <summary>
        /// Forwards through ClearCache to the source's ResetState.
        /// </summary>
        public void ResetState()
        {
            this.ClearCache();
        }

        public bool GetAutoCommit()
        {
            bool flag = this.OnGetAutoCommit();
            return flag;
        }

        public void SetAutoCommit(bool autoCommit)
        {
            this.OnSetAutoCommit(autoCommit);
        }

        public void BeginTransaction()
        {
            this.OnBeginTransaction();
        }

        public void CommitTransaction()
        {
            this.OnCommitTransaction();
        }

        public void RollbackTransaction()
        {
            this.OnRollbackTransaction();
        }

        public int GetIsolationLevel()
        {
            int num = this.OnGetIsolationLevel();
            return num;
        }

        public void SetIsolationLevel(int newLevel)
        {
            this.OnSetIsolationLevel(newLevel);
        }

        public void Flush()
        {
        }

        public TableInfo[] GetTables(string catalog, string schemaPattern, string tableNamePattern, string[] types)
        {
            TableInfo[] tables = this.OnGetTables(catalog, schemaPattern, tableNamePattern, types);
            return tables;
        }

        public ColumnDefinition[] GetColumns(string catalog, string schemaPattern, string tableNamePattern, string columnNamePattern)
        {
            // When FME.O accepts the table pattern, the columns come from FME.M() and the source
            // is not asked.
            ColumnDefinition[] columns = FME.O(tableNamePattern) ? FME.M().GetColumns() : this.OnGetColumns(catalog, schemaPattern, tableNamePattern, columnNamePattern);
            return columns;
        }

        public KeyInfo[] GetPrimaryKeys(string catalog, string schemaPattern, string table)
        {
            KeyInfo[] keys = this.OnGetPrimaryKeys(catalog, schemaPattern, table);
            return keys;
        }

        public ColumnMetadata2[] GetForeignKeys(string primaryCatalog, string primarySchemaPattern, string primaryTableNamePattern, int type)
        {
            ColumnMetadata2[] keys = this.OnGetForeignKeys(primaryCatalog, primarySchemaPattern, primaryTableNamePattern, type);
            return keys;
        }

        public TableSchema[] GetIndexes(string catalog, string schemaPattern, string tableName)
        {
            TableSchema[] indexes = this.OnGetIndexes(catalog, schemaPattern, tableName);
            return indexes;
        }

        public ProcedureInfo[] GetProcedures(string catalog, string schemaPattern, string procedureNamePattern)
        {
            ProcedureInfo[] procedures = this.OnGetProcedures(catalog, schemaPattern, procedureNamePattern);
            return procedures;
        }

        public ParameterInfo2[] GetProcedureParameters(string catalog, string schemaPattern, string procedureNamePattern)
        {
            ParameterInfo2[] parameters = this.OnGetProcedureParameters(catalog, schemaPattern, procedureNamePattern);
            return parameters;
        }

        public ProcedureInfo[] GetFunctions(string catalog, string schemaPattern, string functionNamePattern)
        {
            ProcedureInfo[] functions = this.OnGetFunctions(catalog, schemaPattern, functionNamePattern);
            return functions;
        }

        public ParameterInfo2[] GetFunctionParameters(string catalog, string schemaPattern, string functionNamePattern)
        {
            ParameterInfo2[] parameters = this.OnGetFunctionParameters(catalog, schemaPattern, functionNamePattern);
            return parameters;
        }

        /// <summary>
        /// Forwards to the source only when the options are strict and a source exists; otherwise
        /// f() is called on the shared ExecLock.
        /// </summary>
        public void ExecuteNonQuery(QueryRequest obj)
        {
            if (this.source != null && this.options.IsStrict())
                this.source.ExecuteNonQuery(obj);
            else
                this.GetExecLock().f();
        }

        protected ExecLock GetExecLock()
        {
            return this.execLock;
        }

        /// <summary>
        /// Each On... hook passes source != null and an override hint to Precondition.RQ before
        /// forwarding; subclasses without a source override these.
        /// </summary>
        protected virtual bool OnGetAutoCommit()
        {
            Precondition.RQ(this.source != null, "You should override the method: onGetAutoCommit");
            bool flag = this.source.GetAutoCommit();
            return flag;
        }

        protected virtual void OnSetAutoCommit(bool isOn)
        {
            Precondition.RQ(this.source != null, "You should override the method: onSetAutoCommit");
            this.source.SetAutoCommit(isOn);
        }

        protected virtual void OnBeginTransaction()
        {
            Precondition.RQ(this.source != null, "You should override the method: onBeginTransaction");
            this.source.BeginTransaction();
        }

        protected virtual void OnCommitTransaction()
        {
            Precondition.RQ(this.source != null, "You should override the method: onCommitTransaction");
            this.source.CommitTransaction();
        }

        protected virtual void OnRollbackTransaction()
        {
            Precondition.RQ(this.source != null, "You should override the method: onRollbackTransaction");
            this.source.RollbackTransaction();
        }

        protected virtual int OnGetIsolationLevel()
        {
            Precondition.RQ(this.source != null, "You should override the method: onGetIsolationLevel");
            int num = this.source.GetIsolationLevel();
            return num;
        }

        protected virtual void OnSetIsolationLevel(int newLevel)
        {
            Precondition.RQ(this.source != null, "You should override the method: onSetIsolationLevel");
            this.source.SetIsolationLevel(newLevel);
        }

        protected virtual TableInfo[] OnGetTables(string catalog, string schemaPattern, string tableNamePattern, string[] types)
        {
            Precondition.RQ(this.source != null, "You should override the method: onGetTables");
            TableInfo[] tables = this.source.GetTables(catalog, schemaPattern, tableNamePattern, types);
            return tables;
        }

        protected virtual ColumnDefinition[] OnGetColumns(string catalog, string schemaPattern, string tableNamePattern, string columnNamePattern)
        {
            Precondition.RQ(this.source != null, "You should override the method: onGetColumns");
            ColumnDefinition[] columns = this.source.GetColumns(catalog, schemaPattern, tableNamePattern, columnNamePattern);
            return columns;
        }

        protected virtual KeyInfo[] OnGetPrimaryKeys(string catalog, string schemaPattern, string table)
        {
            Precondition.RQ(this.source != null, "You should override the method: getPrimaryKeys");
            KeyInfo[] keys = this.source.GetPrimaryKeys(catalog, schemaPattern, table);
            return keys;
        }

        /// <summary>
        /// This hook and OnGetIndexes are not virtual, unlike the other hooks.
        /// </summary>
        protected ColumnMetadata2[] OnGetForeignKeys(string primaryCatalog, string primarySchemaPattern, string primaryTableNamePattern, int type)
        {
            Precondition.RQ(this.source != null, "You should override the method: getForeignKeys");
            ColumnMetadata2[] keys = this.source.GetForeignKeys(primaryCatalog, primarySchemaPattern, primaryTableNamePattern, type);
            return keys;
        }

        protected TableSchema[] OnGetIndexes(string catalog, string schemaPattern, string tableName)
        {
            Precondition.RQ(this.source != null, "You should override the method: onGetIndexes");
            TableSchema[] indexes = this.source.GetIndexes(catalog, schemaPattern, tableName);
            return indexes;
        }

        protected virtual ProcedureInfo[] OnGetProcedures(string catalog, string schemaPattern, string procedureNamePattern)
        {
            Precondition.RQ(this.source != null, "You should override the method: onGetProcedures");
            ProcedureInfo[] procedures = this.source.GetProcedures(catalog, schemaPattern, procedureNamePattern);
            return procedures;
        }

        protected virtual ParameterInfo2[] OnGetProcedureParameters(string catalog, string schemaPattern, string procedureNamePattern)
        {
            Precondition.RQ(this.source != null, "You should override the method: onGetProcedureParameters");
            ParameterInfo2[] parameters = this.source.GetProcedureParameters(catalog, schemaPattern, procedureNamePattern);
            return parameters;
        }

        protected virtual ProcedureInfo[] OnGetFunctions(string catalog, string schemaPattern, string functionNamePattern)
        {
            Precondition.RQ(this.source != null, "You should override the method: onGetFunctions");
            ProcedureInfo[] functions = this.source.GetFunctions(catalog, schemaPattern, functionNamePattern);
            return functions;
        }

        protected virtual ParameterInfo2[] OnGetFunctionParameters(string catalog, string schemaPattern, string functionNamePattern)
        {
            Precondition.RQ(this.source != null, "You should override the method: onGetFunctionParameters");
            ParameterInfo2[] parameters = this.source.GetFunctionParameters(catalog, schemaPattern, functionNamePattern);
            return parameters;
        }

        /// <summary>
        /// These three forward straight to the source without the precondition the On... hooks
        /// pass.
        /// </summary>
        public virtual NamedValueSet[] GetTypeInfosBase()
        {
            NamedValueSet[] typeInfos = this.source.GetTypeInfos();
            return typeInfos;
        }

        public virtual RoutineInfo[] GetCatalogs(string sql)
        {
            RoutineInfo[] routines = this.source.GetTableInfo(sql);
            return routines;
        }

        public virtual void ClearCache()
        {
            this.source.ResetState();
        }

        /// <summary>
        /// Walks the source chain through GetInnerSource and reports whether any level is a zP; a
        /// null chain gives false.
        /// </summary>
        private static bool HasResultProcessor(ConnectionCore exec)
        {
            while (exec != null)
            {
                if (exec is zP)
                    return true;
                exec = exec.GetInnerSource();
            }
            return false;
        }

        /// <summary>
        /// Groups the statement-kind test used by Execute and ExecuteRecursiveQuery.
        /// </summary>
        private sealed class JoinChecker
        {
            public static bool IsForwardOnly(PlanOwner query)
            {
                // True only when the statement kind equals StatementKind.Select; compared through
                // object.Equals on boxed values.
                bool flag = object.Equals((object) query.O().GetKind(), (object) StatementKind.Select);
                return flag;
            }
        }
    }
}

/*
 * Runs SQL statements for a provider by deciding, per statement, whether the wrapped source (cur)
 * can handle it directly or the engine must split it into a plan. CreateTable is the entry point.
 * It sends pass-through statements, plain non-queries and fully pushable queries straight to cur.
 * It emulates UPDATEs that cur cannot run by selecting rows and issuing one UPDATE per row.
 * Everything else goes through PlanBuilder and CursorSource. Diagnostics are written to a
 * per-thread tracer found through a key that CreateTable stores in the top-level statement's
 * parameters, and every execution path reports its outcome (exception or null, plus result) to
 * that tracer in a finally block.
 */
namespace DataProvider {
    using System;
    using System.Threading;

    /// <summary>
    /// Wraps one IStatementBuilder (cur) and answers both the factory and statement-builder
    /// interfaces: query work is planned here, while connection, transaction and metadata calls are
    /// forwarded to cur through overridable On* hooks.
    /// </summary>
    internal class QueryExecModel : IFactory, IStatementBuilder {

        /// <summary>
        /// Concatenates the thread name and managed thread id, e.g. name "Worker" and id 7 give
        /// "Worker7", and a null name gives just "7"; CreateTable stores this key so GetTracer can
        /// find the tracer for the current thread.
        /// </summary>
        static public string GetThreadKey() { var returnString = Thread.CurrentThread.Name + Thread.CurrentThread.ManagedThreadId; return returnString; }
        private static int instanceCounter;
        /// <summary>
        /// Takes the shared counter's value at construction and then advances it, so the first
        /// instance gets 0 and the next 1; the number appears only in trace messages via
        /// DescribeInstance.
        /// </summary>
        private int instanceId = instanceCounter++;
        /// <summary>
        /// The wrapped source; queries that need no planning, pushed-down statements and all
        /// metadata and transaction calls end up here.
        /// </summary>
        private IStatementBuilder cur;
        private IDatabaseEx database;
        /// <summary>
        /// Cached once in the constructor; IsHandledBySource uses it to decide whether CreateNode
        /// may hand a node to cur.
        /// </summary>
        private bool sourceIsFactory;
        private QueryOptions2 options;
        public static bool DebugEnabled = false;
        public static int ReExecutionCount = 0;
        /// <summary>
        /// Static map from thread key to tracer, shared by all instances; GetTracer reads it and
        /// falls back to NullTracer when the key is absent.
        /// </summary>
        private static readonly ConnectionProperties<string, IDiagnosticsReporter> tracers = new ConnectionProperties<string, IDiagnosticsReporter>();
        /// <summary>
        /// Passed to every UnionQuery and PushdownQueryModel node created here; ExecuteQuery marks
        /// it not ready before planning and Attach may mark it ready.
        /// </summary>
        private readonly ReadyFlag readyFlag = new ReadyFlag();

        public static bool TraceEnabled = false;
        public static bool VerboseEnabled = false;

        public QueryExecModel(IDatabase dataModel, IStatementBuilder dataSource) : this(dataModel, dataSource, QueryOptions2.DefaultOptions) { }



        /// <summary>
        /// Order matters: options must be assigned before ConfigurePageSize, because that method
        /// writes the computed capacity into options.
        /// </summary>
        public QueryExecModel(IDatabase dataModel, IStatementBuilder dataSource, QueryOptions2 optimLevel) {
            database = (IDatabaseEx)dataModel;
            cur = dataSource;
            Assertions.q(cur != null, "You should pass data source instance to ExecModel c-tor");
            Assertions.q(cur != this, 
                "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");

            // Evaluated once; a source that is also an IFactory can build nodes itself for
            // anything except CompoundSource.
            sourceIsFactory = cur is IFactory;

            RegisterAggregateFunctions();
            options = optimLevel;
            ConfigurePageSize();
        }



        public IDatabaseEx GetDefaultOptions() { return database; }
        /// <summary>
        /// Translates a statement into a cursor state that tells callers how much of it the source
        /// can run (see PlanKind in ExecuteQuery and RequiresUpdateEmulation). The translator is
        /// cur when cur is an ICursorFactory, otherwise the database's result set factory. Elapsed
        /// milliseconds are reported to the statement's tracer at verbose level.
        /// </summary>
        public ICursorState CreateToken(EvdeFenStatement a) {
            ICursorFactory _evaluator = (cur is ICursorFactory)
                ? (ICursorFactory)cur
                : GetDefaultOptions().GetResultSetFactory();

            var beginTime = Clock.r();
            // When the target's AsCase() is null the whole statement is translated; otherwise only
            // its options are passed, through TranslateRequest.
            ICursorState evaluated = a.GetOptions().GetTarget().AsCase() == null ? _evaluator.Translate(a) : _evaluator.TranslateRequest(a.GetOptions());

            IDiagnosticsReporter tracer = GetTracer(a);
            tracer.ReportNamed($" (evaluated in {Clock.r() - beginTime} msec)", TraceLevel.Verbose);

            return evaluated;
        }
        public QueryOptions2 GetContextOptions() { return options; }
        /// <summary>
        /// The parent factory is the database's header-info builder; ExecuteOnTop, ExecuteUpdate,
        /// ResolveSubqueryAssignments and CreateScope send statements there instead of to cur.
        /// </summary>
        public IStatementBuilder GetParentFactory() { return GetDefaultOptions().GetHeaderInfo(); }


        /// <summary>
        /// Builds a scoped context that pairs the parsed statement with the index of the caller's
        /// options, so rewritten or generated SQL runs with the caller's parameter values and
        /// execution state.
        /// </summary>
        public IScopeContext CreateContext(EvdeFenStatement a, ParsedStatement d, TypedValueList f, ExecutionState2 i) { return new ScopedQueryContext(a, new NamedItem(d, a.GetOptions().GetIndex()), f, i); }

        /// <summary>
        /// Sends every node except CompoundSource to cur when cur is an IFactory; otherwise the
        /// engine builds a UnionQuery or PushdownQueryModel node.
        /// </summary>
        public virtual INode CreateNode(ColumnSchemaRow rootExpression, ICompilationContext ef, QualifiedName f, ColumnKind i) {
            // decide if we need to handle the statement in our engine, or it can be
            // executed directly against the provider.
            return IsHandledBySource(rootExpression) ? ((IFactory)cur).CreateNode(rootExpression, ef, f, i) : CreateEngineNode(rootExpression, ef, f, i);
        }

        /// <summary>
        /// Any statement that is already an IScopeContext was created by this engine for a nested
        /// run, so only other statements count as top level.
        /// </summary>
        public virtual bool IsTopLevel(EvdeFenStatement a) { return !(a is IScopeContext); }

        public virtual string DescribeInstance(int a) { return "instance #" + Convert.ToString(a); }

        /// <summary>
        /// Only writes a log entry, with the statement text and process id, when the database has
        /// an event log; nothing is released. ExecuteOnTop and CreateScope call it before pushing a
        /// statement to the parent factory.
        /// </summary>
        public void ReleaseToken(EvdeFenStatement a) {
            var dm = GetDefaultOptions();

            Logger ll = dm.GetEventLog();
            if(ll != null) {
                var src = a.GetOptions().GetTarget().GetText();
                // Falls back to the node's ToString when the target carries no original text, so
                // the log entry always shows some form of the query.
                if(src == null)
                    src = a.GetOptions().GetTarget().GetNode().ToString();

                string n = dm.GetConnectionOption("_userconnection");
                string m = LocalizedMessages2.Format("Executing query: [{0}]", new object[] { src });

                ll.a(3, LogEntry.ExecNormalizeLog.WithPrefix(n).WithProcessId(a.GetId()), m, new object[0]);
            }
        }

        /// <summary>
        /// Computes the engine's maximum capacity from the PageSizeMode setting (default "Other")
        /// and stores it in options. In "Fixed" mode the capacity is five times the PageSize
        /// setting. In "ConnectionString" mode it is five times the parsed PageSize connection
        /// option. Any other mode uses SQLEngineCacheSize unchanged.
        /// </summary>
        private void ConfigurePageSize() {
            var optimLevel = database.GetStringSetting(ConnectionOption.PageSizeMode, "Other");

            int i;
            bool fixedSize = true;

            if(StringHelper2.EqualsIgnoreCase(optimLevel, "Fixed")) {
                i = database.GetIntSetting(ConnectionOption.PageSize, -1);
                // Example: PageSize 200 gives 1000; an unset PageSize keeps -1, gives -5 and
                // causes the exception below.
                i *= 5;
            } else if(StringHelper2.EqualsIgnoreCase(optimLevel, "ConnectionString")) {
                int pageSize = -1;
                string str2 = database.GetConnectionOption("PageSize");
                if(str2 != null) {
                    try {
                        pageSize = Int32.Parse(str2);
                    } catch(Exception ex) {
                        Logger log = database.GetEventLog();
                        if(log != null)
                            QueryEngineContext.WriteDiagnostic(2, "Wrong connection property 'PageSize' value: " + str2 + "[" + ex.Message + "]", log);
                    }
                } else {
                    Logger log = database.GetEventLog();
                    if(log != null)
                        QueryEngineContext.WriteDiagnostic(2, "Connection property 'PageSize' is not initialized", log);
                }

                // Example: PageSize "40" in the connection string gives 200.
                i = 5 * pageSize;
            } else {
                int cache = -1;
                // Cache mode is not fixed, so a missing or unparsable SQLEngineCacheSize leaves -1
                // and is passed on to SetMaxCapacity without an exception.
                fixedSize = false;

                string str = database.GetConnectionOption("SQLEngineCacheSize");
                if(str != null) {
                    try {
                        cache = Int32.Parse(str);
                    } catch(Exception ex) {
                        Logger log = database.GetEventLog();
                        if(log != null)
                            QueryEngineContext.WriteDiagnostic(2, "Wrong connection property 'SQLEngineCacheSize' (default value will be used): " + str + "[" + ex.Message + "]", log);
                    }
                }

                i = cache;
            }

            // Only the two fixed modes reject a non-positive capacity; cache mode may pass -1
            // through.
            if(i <= 0 && fixedSize) {
                throw new Exception("Page size is either wrong or not assigned.");
            }

            options.SetMaxCapacity(i);
        }

        /// <summary>
        /// The flag f is true only for a top-level SelectStatement whose d() returns true; it is
        /// passed into whichever node is built, along with cur, this engine and the shared ready
        /// flag.
        /// </summary>
        private INode CreateEngineNode(ColumnSchemaRow a, ICompilationContext ef, QualifiedName d, ColumnKind i) {
            bool f = (i == ColumnKind.TopLevel) && (a is SelectStatement) && ((SelectStatement)a).d();

            return (a is CompoundSource)
                ? (INode)new UnionQuery(cur, this, (CompoundSource)a, i, readyFlag, f, ef)
                : new PushdownQueryModel(cur, this, d, i, readyFlag, f, ef);
        }

        /// <summary>
        /// Looks up the tracer by the key that CreateTable stored under
        /// "TracerIdStatementStateStoreKey"; a null statement, a missing key or an unregistered key
        /// all yield NullTracer, so callers never need a null check.
        /// </summary>
        public static IDiagnosticsReporter GetTracer(EvdeFenStatement a) {
            if(a == null)
                return NullTracer.GetInstance();

            var key = (string)a.GetParameterCollection().m("TracerIdStatementStateStoreKey");
            return key != null && tracers.ContainsKey(key) ? tracers.j(key) : NullTracer.GetInstance();
        }
        /// <summary>
        /// Opens a CursorSource over a prepared plan and returns it. The exception variable is set
        /// only in the catch block and the exception is rethrown, so the finally block reports null
        /// on success and the real error on failure.
        /// </summary>
        private ResultSet ExecuteDecomposed(IScopeContext a, int d, PlanBuilder f, string i) {
            var reExecutionStat = new CursorSource(this);
            Exception exception = null;
            IDiagnosticsReporter tracer = GetTracer(a);

            try {
                // Each link is checked for null so that statements without a select target still
                // execute; only then does hasDistinct change the trace label.
                var hasDistinct = a.GetOptions() != null && a.GetOptions().GetTarget() != null && a.GetOptions().GetTarget().AsSelect() != null && a.GetOptions().GetTarget().AsSelect().d();
                tracer.Execute(a, hasDistinct ? " ++ distinct projection ++ " + i : i);

                reExecutionStat.Open(a, d, f);
            } catch(Exception e) {
                exception = e;
                throw;
            } finally {
                tracer.ReportException(exception, reExecutionStat);
            }

            return reExecutionStat;
        }

        /// <summary>
        /// Logs the statement and then runs it on the parent factory rather than on cur; it is used
        /// for UPDATEs that had to be rewritten, including the per-row UPDATEs built by
        /// ExecuteUpdate.
        /// </summary>
        private ResultSet ExecuteOnTop(EvdeFenStatement a, TypedValueList d, int f) {
            ResultSet result = null;
            Exception ex = null;
            IDiagnosticsReporter tracer = GetTracer(a);
            try {
                ReleaseToken(a);
                tracer.Execute(a, "UPDATE pushed to the top data access.");
                result = GetParentFactory().CreateTable(a, d, f);
            } catch(Exception e) {
                ex = e;
                throw;
            } finally {
                tracer.ReportException(ex, result);
            }

            return result;
        }
        /// <summary>
        /// Emulates an UPDATE that cur cannot run as a whole. First, every SET value is turned into
        /// a node, and scalar subqueries are resolved to constants. Without extra source tables,
        /// the rewritten UPDATE runs once on the parent factory. With joined tables, a SELECT
        /// yields the new values plus all columns of the target table, and one keyed UPDATE is
        /// issued per returned row. The returned CountResult carries the sum of rows affected.
        /// </summary>
        private ResultSet ExecuteUpdate(EvdeFenStatement a, UpdateStatement2 d, TypedValueList f, int i) {
            var head = d.GX();
            var tails = d.GetTables();

            var initials = d.GetColumns();
            var squashed = new ItemList2<SqlNode>();
            var assignExprs = new DerivedTable[initials.GetCount()];

            // Slot schemaIdx of squashed always matches SET column schemaIdx. Nodes are kept,
            // plain values are wrapped as constants, and a derived table gets a null placeholder
            // with its subquery stored in assignExprs. Any other form throws.
            for(var schemaIdx = 0; schemaIdx < initials.GetCount(); schemaIdx++) {
                var assign = initials.GetAt(schemaIdx);
                var he = assign.GL();

                if(he is SqlNode) {
                    assignExprs[schemaIdx] = null;
                    squashed.Add((SqlNode)assign.GL());
                    continue;
                }

                if(he is ValueExpression) {
                    squashed.Add(new ConstantWrapper((ValueExpression)he));
                    continue;
                }

                if(he is SourceExpression) {
                    var expr = ((SourceExpression)he).GetSource();

                    // Only a DerivedTable that is not an IDefaultNode can be assigned; every other
                    // source expression is rejected with the same message as unknown forms.
                    if(expr is DerivedTable && !(expr is IDefaultNode))
                        assignExprs[schemaIdx] = (DerivedTable)expr;
                    else
                        throw new Exception("Expression cannot be assigned in UPDATE statement");

                    squashed.Add(null);
                    continue;
                }

                throw new Exception("Expression cannot be assigned in UPDATE statement");
            }

            // Replaces each null placeholder with the single value its subquery returns, so no
            // null entries remain after this call.
            squashed = ResolveSubqueryAssignments(squashed, assignExprs, f);

            // No extra source tables: the statement is cloned so the caller's parse tree is not
            // altered, resolved values are written into the clone's SET columns, and the clone is
            // pushed to the parent factory.
            if(tails == null || tails.GetCount() == 0) {
                d = (UpdateStatement2)d.Clone();

                var updated = d.GetColumns();

                for(var schemaIdx = 0; schemaIdx < initials.GetCount(); schemaIdx++) {
                    var orig = initials.GetAt(schemaIdx);
                    var squashedOrig = squashed.GetAt(schemaIdx);

                    // An entry that is the very same object as the original column is left
                    // untouched; any other entry gets a new ColumnExpression that keeps the
                    // original column's parts with the resolved value.
                    if(orig == squashedOrig)
                        continue;

                    updated.SetAt(schemaIdx, new ColumnExpression(orig.Gk(), orig.q(), orig.l(), squashedOrig.Gi()));
                }

                d.SetColumns(updated);

                return ExecuteOnTop(CreateContext(a, new ParsedStatement(d), f, null), f, i);
            }

            // The wildcard of the target table is appended after the SET values, so the SELECT's
            // columns are: one per SET column, then every column of the target table, which later
            // serve as the row key.
            squashed.Add(new WildcardSource(head));

            var reExecutable = new DerivedTable(d.d());
            reExecutable.ac(squashed);
            reExecutable.af(d.GetWhere());
            reExecutable.C(tails);
            reExecutable.U(d.Y());

            var newQueryHolder = new ParsedStatement(reExecutable);
            ParsedStatement.NormalizeAndLog(newQueryHolder, database, database.GetRowReader());

            var evalQuery = CreateContext(a, newQueryHolder, f, null);
            // Runs the generated SELECT through the parent factory; its rows drive the per-row
            // UPDATEs below.
            var src = GetParentFactory().CreateTable(evalQuery, f, 0);

            var evalQuerySql = new SqlBuilder("UPDATE ");
            var dialect = IdentifierFormatter.I();
            evalQuerySql.NM(dialect.Al(head)).NM(" SET ");

            var key_to_expr_assign_stmts = new TypedValueList();
            var src_schema = src.GetColumns();

            // Declares one parameter per result column, named "1", "2", and so on. Example: SET a,
            // b on a table with columns x, y gives four columns and the prefix "UPDATE t SET
            // [a]=@1, [b]=@2".
            for(var ii = 0; ii < src_schema.Length; ii++) {
                var param_name = (ii + 1).ToString();
                var param_value = new TypedValue(param_name, src_schema[ii].GetPort(), null);
                key_to_expr_assign_stmts.Add(param_value);

                if(ii < initials.GetCount()) {
                    if(ii > 0)
                        evalQuerySql.NM(", ");
                    evalQuerySql.NM("[").NM(initials.GetAt(ii).q()).NM("]");
                    evalQuerySql.NM("=@").NM(param_name);
                }
            }

            var rows_affected = 0;

            // The WHERE clause is rebuilt for each row because a null key value becomes "IS NULL"
            // rather than a parameter. In the example above this gives "... WHERE [x]=@3 AND
            // [y]=@4" (the column names come from GetPassword). All parameter values are refreshed
            // from the current row first.
            while(src.MoveNext()) {
                var where = new SqlBuilder().NM(evalQuerySql).NM(" WHERE ");

                for(var ii = 0; ii < src_schema.Length; ii++) {
                    var value = key_to_expr_assign_stmts.p(ii);
                    var assign_value = src.GetValue(ii);
                    value.SetValue(assign_value);

                    if(ii < initials.GetCount())
                        continue;

                    // AND is added only from the second key column on; the first key column sits
                    // at index initials.GetCount().
                    if(ii > initials.GetCount())
                        where.NM(" AND ");
                    where.NM("[").NM(src_schema[ii].GetPassword()).NM("]");

                    if(assign_value == null)
                        where.NM(" IS NULL");
                    else
                        where.NM("=@").NM(value.GetText());
                }

                var q = CreateContext(a, ParsedStatement.ParseSingle(where.ToString()), f, null);
                // Each row's statement is parsed fresh and sent to the parent factory;
                // GetCurrentIndex of its result is added to the running total.
                rows_affected += ExecuteOnTop(q, key_to_expr_assign_stmts, i).GetCurrentIndex();
            }

            return new CountResult(rows_affected);
        }

        /// <summary>
        /// Runs each stored SET subquery on the parent factory and writes its result into the
        /// matching slot as a typed constant. The count from Ga() must be exactly 1. The result
        /// must hold exactly one row: no rows throws, and a second row throws. Slots without a
        /// subquery are skipped.
        /// </summary>
        private ItemList2<SqlNode> ResolveSubqueryAssignments(ItemList2<SqlNode> a, DerivedTable[] d, TypedValueList f) {
            for(var ii = 0; ii < d.Length; ii++) {
                var expr = d[ii];

                if(expr == null)
                    continue;

                if(expr.Ga().GetCount() != 1)
                    throw new Exception("Multiple values cannot be assigned in the SET clause");

                var src = GetParentFactory();
                var squashed_src = src.CreateTable(CreateTableHandle(new NamedItem(new ParsedStatement(expr), 1)), f, 0);

                // Moves the cursor before the first row so that the first MoveNext lands on row
                // one.
                squashed_src.SeekTo(-1);

                if(!squashed_src.MoveNext())
                    throw new Exception("Result of the SELECT query in the SET clause is empty.");

                SqlNode squashed_value = new ConstantWrapper(new ValueExpression(new SqlValue(squashed_src.GetColumns()[0].GetPort(), squashed_src.GetValue(0), null)));

                // A second MoveNext that succeeds means more than one row came back, which is
                // rejected.
                if(squashed_src.MoveNext())
                    throw new Exception("Result of the SELECT query is not scalar value in the SET clause.");

                a.SetAt(ii, squashed_value);
            }

            return a;
        }

        /// <summary>
        /// With f true, builds a plan and executes it through ExecuteDecomposed. Translation and
        /// plan initialisation are skipped only when the target is an AliasScope whose IsFlagged()
        /// is false. With f false, only non-queries are accepted and they are sent to the parent
        /// factory with the statement's own result source as parameters.
        /// </summary>
        public ResultSet CreateScope(IScopeContext a, int d, bool f) {
            var tracer = GetTracer(a);
            ResultSet result;

            if(f) {
                var namedItem = a.GetOptions();
                var stat = new PlanBuilder(namedItem.GetTarget().GetNode(), GetDefaultOptions(), options, tracer);

                var reassembly = true;

                if(namedItem.GetTarget().AsSelect() is AliasScope)
                    reassembly = ((AliasScope)namedItem.GetTarget().AsSelect()).IsFlagged();

                if(reassembly) {
                    var eq = CreateToken(a);

                    stat.Initialize(eq, true);

                    tracer.ReportSymbol(eq, stat.GetStep());
                }

                result = ExecuteDecomposed(a, d, stat, "Direct recursion" + (reassembly ? "" : " (re-evaluation bypassed)"));
            } else {
                // Anything other than a non-query throws here, quoting the formatted node text in
                // the message.
                if(!StatementKindChecker.IsNonQuery(a.GetOptions())) {
                    throw new Exception("Provider doesn't support query: " + IdentifierFormatter.I().Ak(a.GetOptions().GetTarget().GetNode()));
                }

                tracer.ReportNamed("Pushing query to the top IDataAccess recursively", TraceLevel.Info);
                ReleaseToken(a);
                var cur = GetParentFactory();

                tracer.ReportLocation(a);
                result = cur.CreateTable(a, a.GetResultSource(), d);
            }

            return result;
        }

        public virtual void Initialize() { cur.Initialize(); }
        public virtual void Close() { cur.Close(); }
        public virtual IStatementBuilder GetInner() { return cur; }
        /// <summary>
        /// Runs the statement directly on cur. When p is true a select's row limit is applied by
        /// ApplyLimit. The return happens inside try, so the finally block still reports the
        /// assigned result.
        /// </summary>
        private ResultSet ExecuteOnSource(EvdeFenStatement a, TypedValueList d, int f, string i, bool p) {
            ResultSet result = null;
            Exception exception = null;
            var tracer = GetTracer(a);

            try {
                tracer.Execute(a, i);
                result = cur.CreateTable(a, d, f);

                return p ? ApplyLimit(a, result) : result;
            } catch(Exception e) {
                exception = e;
                throw;
            } finally {
                tracer.ReportException(exception, result);
            }
        }

        /// <summary>
        /// Plans and runs a SELECT. It throws the target's own Error, or a generic one, when the
        /// target is not a select. Frozen scope contexts, or a null cur, skip translation and go
        /// straight to ExecuteDecomposed. Otherwise the PlanKind decides: FullPushdown runs on cur
        /// with the limit applied, NoPushdown and every other kind initialise the plan with false
        /// and true respectively, and a non-null result from stat.Lookup is returned before
        /// decomposition.
        /// </summary>
        private ResultSet ExecuteQuery(EvdeFenStatement emArg, TypedValueList values, int i, string ef) {
            var namedItem = emArg.GetOptions();
            var q = namedItem.GetTarget().AsSelect();

            if(q == null) {
                var src = namedItem.GetTarget().Error;
                if(src == null)
                    src = new Exception("Wrong query object");

                throw src;
            }

            ResultSet result = null;
            Exception exception = null;
            var tracer = GetTracer((EvdeFenStatement)emArg);

            try {
                tracer.Execute(q, ef);
                // The shared ready flag is cleared before any node is built for this query; Attach
                // may set it again.
                GetReadyFlag().MarkNotReady();
                var stat = new PlanBuilder(q, GetDefaultOptions(), options, tracer);
                var expert = emArg is IScopeContext && ((IScopeContext)emArg).IsFrozen();
                IScopeContext active = null;

                if(!(expert || cur == null)) {
                    var eq = CreateToken(emArg);
                    var level = eq.GetState();

                    switch(level) {
                        case PlanKind.FullPushdown:
                            result = ExecuteOnSource(emArg, values, i, "ExecModel is bypassed because the source is able to process the whole query.",
                                true);
                            return result;
                        case PlanKind.NoPushdown:
                            stat.Initialize(eq, false);
                            break;
                        default:
                            stat.Initialize(eq, true);
                            break;
                    }

                    tracer.ReportSymbol(eq, stat.GetStep());

                    // An existing scope context is reused so nested runs keep their state; a plain
                    // statement gets a new context wrapping its own target and values.
                    active = emArg is IScopeContext rt ? rt : CreateContext(emArg, emArg.GetOptions().GetTarget(), values, null);

                    var tmp_result = stat.Lookup(active, i, this, database);
                    if(tmp_result != null) {
                        result = tmp_result;

                        return result;
                    }
                } else
                    active = emArg is IScopeContext rt ? rt : CreateContext(emArg, emArg.GetOptions().GetTarget(), values, null);

                result = ExecuteDecomposed(active, i, stat, "Decompose and execute evaluated query");
            } catch(Exception ex) {
                exception = ex;
                throw;
            } finally {
                tracer.ReportException(exception, result);
            }

            return result;
        }

        /// <summary>
        /// Entry point for every statement. It registers the thread key on top-level calls and
        /// chooses one of four routes: pass-through, plain non-query push-down, UPDATE emulation,
        /// or engine execution with at most one rewrite retry. All non-pass-through routes report
        /// their outcome to the tracer in finally.
        /// </summary>
        public ResultSet CreateTable(EvdeFenStatement a, TypedValueList d, int f) {
            var top = IsTopLevel(a);

            // Only the top-level call stores the key; nested contexts find the same tracer through
            // the parameter collection they share with it.
            if(top)
                a.GetParameterCollection().n("TracerIdStatementStateStoreKey", GetThreadKey());

            var tracer = GetTracer(a);

            if(top)
                tracer.ReportAll();

            var namedItem = a.GetOptions();
            ResultSet qopRes;
            bool passThrough;

            // A ConnectionContext reports the pass-through setting itself; for any other database
            // the setting is read from the connection option with an empty name.
            if(database is ConnectionContext)
                passThrough = ((ConnectionContext)database).IsPassthroughEnabled();
            else
                passThrough = StringUtil.tX(database.GetConnectionOption(""), false);

            if(passThrough) {
                qopRes = ExecuteOnSource(a, d, f, "Pass through statement. Bypassing ExecModel.", false);
            } else {
                ResultSet result = null;
                Exception exception = null;

                // Non-queries that cur cannot take as nodes are either pushed down or, for UPDATEs
                // that translate to neither full nor partial push-down, emulated by ExecuteUpdate.
                if(StatementKindChecker.IsNonQuery(namedItem) && !IsHandledBySource(namedItem.GetTarget().GetNode())) {
                    if(cur == null) {
                        throw new Exception("Provider doesn't support query: " + namedItem.GetTarget().GetText());
                    }

                    if(!RequiresUpdateEmulation(a)) {
                        qopRes = ExecuteOnSource(a, d, f, "Query is not executed by ExecModel; pushing it down.", false);
                    } else {
                        try {
                            var dm = (UpdateStatement2)namedItem.GetTarget().AsCase();
                            tracer.Execute(dm, "Joined UPDATE or UPDATE with SELECT queries in the SET is being executed.");

                            result = ExecuteUpdate(a, dm, d, f);
                        } catch(Exception ex) {
                            exception = ex;
                            throw;
                        } finally {
                            tracer.ReportException(exception, result);
                        }

                        qopRes = result;
                    }
                } else {
                    try {
                        if(top) {
                            tracer.ReportIssue(a, "Entering ExecModel (" + DescribeInstance(instanceId) + "). New Query.", true, instanceId);
                            tracer.ReportNamed("ExecModel is going to execute new query", TraceLevel.Summary);
                        } else
                            tracer.ReportIssue(a, "Entering ExecModel (" + DescribeInstance(instanceId) + ").", false, instanceId);

                        QueryRewriteException previous = null;
                        // With attemptsLeft at 1 the loop runs at most twice. The first pass
                        // executes the query as given. If it throws QueryRewriteException, the
                        // test 1 > 0 passes and a second pass rewrites the tree and executes it
                        // again. A second rewrite exception fails 0 > 0 and ends in the generic
                        // error below.
                        var attemptsLeft = 1;

                        do {
                            try {
                                String reexecReason = null;

                                if(previous != null) {
                                    var origin = a.GetOptions().GetTarget();
                                    QueryRewriterBase iteration;

                                    // The previous exception selects the rewrite. InvertJoin
                                    // rebuilds the join order, ExpandSubquery replaces a subquery
                                    // with a literal IN list computed now, and any other kind
                                    // leaves no rewriter, which throws.
                                    switch(previous.GetErrorKind()) {
                                        case QueryRewriteException.ErrorKind.InvertJoin: {
                                                iteration = new JoinInverter(origin.GetNode(), previous, tracer);
                                                reexecReason = "Re-execution with inverted join";
                                            }
                                            break;
                                        case QueryRewriteException.ErrorKind.ExpandSubquery: {
                                                var iterationSource = (NodePair)previous.GetErrorData();
                                                var p_withExprAsSourceIt = iterationSource.GetValue();
                                                var p_this_subselectResultValues = ExpandSubqueryFilter(a, p_withExprAsSourceIt, d, iterationSource.GetStart());

                                                iteration = new ExpressionSubstitutor(p_withExprAsSourceIt, p_this_subselectResultValues);
                                                reexecReason = "Re-execution with sub-query node converted to expression list";
                                            }
                                            break;
                                        default:
                                            iteration = null;
                                            break;
                                    }

                                    // The rewriter edits the original target in place; if it
                                    // reports no change, retrying would repeat the same failure,
                                    // so this throws instead.
                                    if(iteration == null || !iteration.VisitNode(origin))
                                        throw new Exception("Internal query modification error.");
                                }

                                result = ExecuteQuery(a, d, f, reexecReason == null ? "Executing input query" : reexecReason);

                                return result;
                            } catch(QueryRewriteException ex) {
                                previous = ex;
                            }
                        } while(attemptsLeft-- > 0);

                        throw new Exception("Internal query modification error.");
                    } catch(Exception ex) {
                        exception = ex;
                        throw;
                    } finally {
                        tracer.ReportException(exception, result);
                    }
                }
            }

            return qopRes;
        }

        /// <summary>
        /// Leaves the result unwrapped when the statement is not a select or when q.K() is
        /// negative; otherwise it is wrapped with that bound, as a BoundedCursor when it is an
        /// IDataReader2 and as a BoundedReader otherwise.
        /// </summary>
        private ResultSet ApplyLimit(EvdeFenStatement a, ResultSet d) {
            var q = a.GetOptions().GetTarget().AsSelect();
            if(q == null)
                return d;

            var max = q.K();
            if(max < 0)
                return d;

            return (d is IDataReader2) ? (ResultSet)new BoundedCursor((IDataReader2)d, max) : new BoundedReader(d, max);
        }

        /// <summary>
        /// Only UpdateStatement2 targets are considered; among them, FullPushdown and
        /// PartialPushdown go to cur, and every other plan kind requires emulation.
        /// </summary>
        private bool RequiresUpdateEmulation(EvdeFenStatement a) {
            if(!(a.GetOptions().GetTarget().GetNode() is UpdateStatement2))
                return false;

            var _evaluated = CreateToken(a);
            var assign = _evaluated.GetState();

            switch(assign) {
                case PlanKind.FullPushdown:
                    return false;
                case PlanKind.PartialPushdown:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// CompoundSource nodes are always built by the engine, even when cur is a factory.
        /// </summary>
        private bool IsHandledBySource(ColumnSchemaRow a) { return sourceIsFactory && !(a is CompoundSource); }

        /// <summary>
        /// Registers eighteen aggregate and window function objects with the database, one
        /// SetCommandOptions call each; it does nothing when no database was given.
        /// </summary>
        private void RegisterAggregateFunctions() {
            if(database == null) return;
            ((IDatabase)database).SetCommandOptions(new CountFunction2());
            ((IDatabase)database).SetCommandOptions(new CountBigFunction2());
            ((IDatabase)database).SetCommandOptions(new AverageFunction2());
            ((IDatabase)database).SetCommandOptions(new MedianFunction());
            ((IDatabase)database).SetCommandOptions(new StDevFunction());
            ((IDatabase)database).SetCommandOptions(new StDevPFunction());
            ((IDatabase)database).SetCommandOptions(new VarFunction());
            ((IDatabase)database).SetCommandOptions(new VarPFunction());
            ((IDatabase)database).SetCommandOptions(new SumFunction2());
            ((IDatabase)database).SetCommandOptions(new MinFunction2());
            ((IDatabase)database).SetCommandOptions(new MaxFunction2());
            ((IDatabase)database).SetCommandOptions(new StringAggFunction2());
            ((IDatabase)database).SetCommandOptions(new RankFunction());
            ((IDatabase)database).SetCommandOptions(new DenseRankFunction());
            ((IDatabase)database).SetCommandOptions(new RowNumberFunction2());
            ((IDatabase)database).SetCommandOptions(new NTileFunction());
            ((IDatabase)database).SetCommandOptions(new PercentRankFunction());
            ((IDatabase)database).SetCommandOptions(new LagFunction());
        }
        /// <summary>
        /// Runs the subquery made from d.tu() through ExecuteQuery and turns the first column of
        /// every row into a string literal using i.ToText. It returns an IN predicate with d.r() on
        /// the left. Example: rows 3 and 5 give an IN list of two string literals. The result set
        /// is released in finally even if reading fails.
        /// </summary>
        private ComparePredicate ExpandSubqueryFilter(EvdeFenStatement a, IJoinNode d, TypedValueList f, ValueConverter3 i) {
            var p_withInNonExprAsSourceIt = CreateContext(a, new ParsedStatement(d.tu()), f, null);

            var p_withInNonExpr_subselectResultValues = new RecordList2<Expression>();
            ResultSet subquery_output = null;

            try {
                subquery_output = ExecuteQuery(p_withInNonExprAsSourceIt, f, 0, "Executing sub-query IN (SELECT ...) filter");
                while(subquery_output.MoveNext()) {
                    var val = i.ToText(subquery_output.GetValue(0));
                    p_withInNonExpr_subselectResultValues.Add(new ValueExpression(new SqlValue(LiteralKind.String, val)));
                }
            } finally {
                if(subquery_output != null)
                    subquery_output.Release();
            }

            var vexpr = new ExpressionGroup(p_withInNonExpr_subselectResultValues.ToTypedArray(typeof(Expression)));
            return new ComparePredicate(d.r(), ComparisonKind.In, vexpr);
        }

        /// <summary>
        /// Lets cur create the handle first and falls back to a QueryHandleBase bound to the
        /// database only when cur is null or returns null.
        /// </summary>
        public EvdeFenStatement CreateTableHandle(NamedItem a) {
            var holder = cur?.CreateTableHandle(a);
            if(holder != null)
                return holder;

            return new QueryHandleBase(GetDefaultOptions(), a);
        }

        public DescriptorSet BeginScope(EvdeFenStatement a) {
            // Returns null when there is no source.
            var cursor = cur?.BeginScope(a);
            return cursor;
        }

        /// <summary>
        /// Each public connection, transaction and metadata call goes to an On* hook whose name may
        /// differ from it, e.g. GetIndexes calls OnGetPrimaryKeys. Each hook ends by calling the
        /// same-named public method on cur, so a subclass can intercept by overriding the hook.
        /// </summary>
        public ProviderEntry[] GetDatabases() { return OnGetDatabases(); }
        public FieldGroup[] GetSchemas(string a) { return OnGetSchemas(a); }
        public void Open() { OnOpen(); }
        public bool IsRoot() { return OnGetAutoCommit(); }
        public void SetAutoCommit(bool a) { OnSetAutoCommit(a); }
        public void BeginTransaction() { OnBeginTransaction(); }
        public void Commit() { OnCommitTransaction(); }
        public void Rollback() { OnRollbackTransaction(); }
        public int GetTransactionDepth() { return OnGetIsolationLevel(); }
        public void SetTimeout(int a) { OnSetIsolationLevel(a); }
        public void Reset3() { }
        public ColumnKey[] GetTables(string a, string d, string f, string[] i) { return OnGetTables(a, d, f, i); }
        /// <summary>
        /// A table name that DummyRowSet treats as reserved gets the dummy row set's column list
        /// without asking the source.
        /// </summary>
        public ConnectionSettings5[] GetColumns(string a, string d, string f, string i) { return DummyRowSet.IsReservedWord(f) ? DummyRowSet.CreateDefault().GetColumns() : OnGetColumns(a, d, f, i); }
        public ConnectionDescriptor[] GetIndexes(string a, string d, string f) { return OnGetPrimaryKeys(a, d, f); }
        public ColumnDescriptor3[] GetProcedures(string a, string d, string f, int i) { return OnGetForeignKeys(a, d, f, i); }
        public ParameterDescriptor[] GetKeys(string a, string d, string f) { return OnGetIndexes(a, d, f); }
        public SchemaEntry[] GetSequences(string a, string d, string f) { return OnGetProcedures(a, d, f); }
        public ColumnInfo2[] GetConstraints(string a, string d, string f) { return OnGetProcedureParameters(a, d, f); }
        public SchemaEntry[] GetTriggers(string a, string d, string f) { return OnGetFunctions(a, d, f); }
        public ColumnInfo2[] GetUniqueKeys(string a, string d, string f) { return OnGetFunctionParameters(a, d, f); }

        /// <summary>
        /// Marks the shared ready flag directly when there is no source or the options are not
        /// optional; otherwise the attach is left to cur.
        /// </summary>
        public void Attach(EvdeFenStatement a) { if(cur == null || !options.IsOptional()) GetReadyFlag().MarkReady(); else cur.Attach(a); }
        protected ReadyFlag GetReadyFlag() { return readyFlag; }

        /// <summary>
        /// Each hook in this group stops with the quoted message when cur is missing, telling a
        /// subclass that built the engine without a source which method it must override.
        /// </summary>
        protected virtual bool OnGetAutoCommit() {
            Assertions.q(cur != null, "You should override the method: onGetAutoCommit");
            return cur.IsRoot();
        }

        protected virtual void OnSetAutoCommit(bool a) {
            Assertions.q(cur != null, "You should override the method: onSetAutoCommit");
            cur.SetAutoCommit(a);
        }

        protected virtual void OnBeginTransaction() {
            Assertions.q(cur != null, "You should override the method: onBeginTransaction");
            cur.BeginTransaction();
        }

        protected virtual void OnCommitTransaction() {
            Assertions.q(cur != null, "You should override the method: onCommitTransaction");
            cur.Commit();
        }

        protected virtual void OnRollbackTransaction() {
            Assertions.q(cur != null, "You should override the method: onRollbackTransaction");
            cur.Rollback();
        }

        protected virtual int OnGetIsolationLevel() {
            Assertions.q(cur != null, "You should override the method: onGetIsolationLevel");
            return cur.GetTransactionDepth();
        }

        protected virtual void OnSetIsolationLevel(int a) {
            Assertions.q(cur != null, "You should override the method: onSetIsolationLevel");
            cur.SetTimeout(a);
        }

        protected virtual ColumnKey[] OnGetTables(string a, string d, string f, string[] i) {
            Assertions.q(cur != null, "You should override the method: onGetTables");
            return cur.GetTables(a, d, f, i);
        }

        protected virtual ConnectionSettings5[] OnGetColumns(string a, string d, string f, string i) {
            Assertions.q(cur != null, "You should override the method: onGetColumns");
            return cur.GetColumns(a, d, f, i);
        }

        protected virtual ConnectionDescriptor[] OnGetPrimaryKeys(string a, string d, string f) {
            Assertions.q(cur != null, "You should override the method: getPrimaryKeys");
            return cur.GetIndexes(a, d, f);
        }

        /// <summary>
        /// Unlike most hooks, this one and OnGetIndexes are not virtual, so subclasses cannot
        /// replace them.
        /// </summary>
        protected ColumnDescriptor3[] OnGetForeignKeys(string a, string d, string f, int i) {
            Assertions.q(cur != null, "You should override the method: getForeignKeys");
            return cur.GetProcedures(a, d, f, i);
        }

        protected ParameterDescriptor[] OnGetIndexes(string a, string d, string f) {
            Assertions.q(cur != null, "You should override the method: onGetIndexes");
            return cur.GetKeys(a, d, f);
        }

        protected virtual SchemaEntry[] OnGetProcedures(string a, string d, string f) {
            Assertions.q(cur != null, "You should override the method: onGetProcedures");
            return cur.GetSequences(a, d, f);
        }

        protected virtual ColumnInfo2[] OnGetProcedureParameters(string a, string d, string f) {
            Assertions.q(cur != null, "You should override the method: onGetProcedureParameters");
            return cur.GetConstraints(a, d, f);
        }

        protected virtual SchemaEntry[] OnGetFunctions(string a, string d, string f) {
            Assertions.q(cur != null, "You should override the method: onGetFunctions");
            return cur.GetTriggers(a, d, f);
        }

        protected virtual ColumnInfo2[] OnGetFunctionParameters(string a, string d, string f) {
            Assertions.q(cur != null, "You should override the method: onGetFunctionParameters");
            return cur.GetUniqueKeys(a, d, f);
        }

        /// <summary>
        /// These three hooks use cur without the assertion the other hooks make.
        /// </summary>
        public virtual ProviderEntry[] OnGetDatabases() { return cur.GetDatabases(); }
        public virtual FieldGroup[] OnGetSchemas(string a) { return cur.GetSchemas(a); }
        public virtual void OnOpen() { cur.Open(); }

        /// <summary>
        /// Classifies a statement by the kind its target reports; CreateTable and CreateScope use
        /// it to separate non-queries from queries.
        /// </summary>
        private sealed class StatementKindChecker {
            public static bool IsNonQuery(NamedItem a) { return a.GetTarget().GetKind() == CommandKind.NonQuery; }
        }
    }

    /// <summary>
    /// Result returned by ExecuteUpdate: it exposes the summed row count through GetCurrentIndex,
    /// the same member ExecuteUpdate reads from each per-row UPDATE result.
    /// </summary>
    internal sealed class CountResult : ForwardingAccessor {
        public CountResult(int count) { this.count = count; }
        public override int GetCurrentIndex() { return count; }
        private int count = 0;
    }
}

/*
 * Runs pushed-down queries for a scan and hands the results back to the base composer as
 * IResultReader objects. ComposeQuery classifies the scan (pivot or unpivot, join, table-valued
 * function, or sub-query/CTE) to pick the query and its trace message. It then either builds a
 * direct result for expression, values and remote-source nodes, or passes the scan to
 * ExecutePushedQuery. ExecutePushedQuery tries its shortcuts in a fixed order: a dummy result, a
 * table-function helper, a cached result set, a metadata-only result, a sliced query and a
 * vertical slice, and only then executes the pushed plan on a connection. Schema-only behavior
 * (value 2) travels through these paths and is switched on whenever the visitor's JO reports true
 * for the scan. MarkPending, AppendColumnMappings and AdvanceRowPosition share the pendingRows
 * flag to decide whether a reader row should be turned into parameter mappings.
 */
using System;

namespace Compression
{
    using System.Collections.Generic;

    internal class RemoteQueryComposer : QueryComposerBase<IResultReader>
    {
        /// <summary>
        /// Behavior code passed when a mocked query is pushed straight to the provider, regardless
        /// of the behavior the caller asked for.
        /// </summary>
        private const int DefaultBehavior = 0;
        /// <summary>
        /// Behavior code compared against and assigned throughout; when it reaches a
        /// metadata-capable scan, TryCreateMetadataResult can answer without executing anything.
        /// </summary>
        private const int SchemaOnlyBehavior = 2;

        /// <summary>
        /// Executes pushed plans when internalExecution is false, and always receives directly
        /// pushed mocked queries.
        /// </summary>
        private ConnectionHandle connection;
        private NodeFactory nodeFactory;
        /// <summary>
        /// True only for ExecutionMode.ls; it is passed to every visitor.IV call and makes
        /// ExecutePushedQuery use nodeFactory.Ed() instead of connection.
        /// </summary>
        private bool internalExecution;
        /// <summary>
        /// Read once in the constructor, so later changes to the factory's setting are not seen;
        /// copied into every ColumnMapping built by AppendColumnMappings.
        /// </summary>
        private bool subqueryPushEnabled;
        /// <summary>
        /// Set by MarkPending and AdvanceRowPosition, cleared by AppendColumnMappings once it finds
        /// no row; AdvanceRow is only called while it is true.
        /// </summary>
        private bool pendingRows = false;


        internal RemoteQueryComposer(ConnectionHandle handle,
                    NodeFactory factory,
                    UriResolver scan,
                    ExecutionMode mode,
                    ComposeOptions options,
                    bool composeFlag,
                    CompositionState state)
            : base(scan, mode, options, composeFlag, state)
        {
            connection = handle;
            this.nodeFactory = factory;
            internalExecution = (mode == ExecutionMode.ls);
            subqueryPushEnabled = factory.Ex().VI(ColumnKind.eY, false);
        }

        protected override ColumnInfo[] GetResultColumns(IResultReader reader, IVisitor visitor)
        {
            ColumnInfo[] columns = reader.GetColumns();
            return columns;
        }

        /// <summary>
        /// A null reader is tolerated, so callers may close a result that was never created.
        /// </summary>
        protected override void CloseResult(IResultReader reader)
        {
            bool isNull = (reader == null);
            if (!isNull)
            {
                reader.Close();
            }
        }

        /// <summary>
        /// The if-chain checks scan.z(), then scan.P(), then scan.tm(), then scan.l(), and the
        /// first match decides the branch. query stays null for pushed joins and table-valued
        /// functions, which therefore always go through ExecutePushedQuery. The behavior argument
        /// may be raised to schema-only before it is passed on.
        /// </summary>
        protected override IResultReader ComposeQuery(IVisitor visitor,
                               UriResolver scan,
                               ColumnInfo[] columns,
                               ParameterSet parameters,
                               int behavior)
        {
            ExecutionTracer tracer = LogProvider.s((IStatement)visitor.gb().xn());
            string message = "Composing individual query to push";
            bool pushJoin = false;

            SchemaRestrictions query = null;
            bool check = (scan.z() != null);
            if (check)
            {
                // Retrieving a Pivot or Unpivot query
                QueryPlan plan = visitor.IV(internalExecution, false, scan);
                query = plan.gg()[0].N();

                // Aliases can be null when no column resolution was needed; II receives them
                // either way.
                string[] aliases = this.GetPivotColumnAliases(query.nU(), scan, visitor, columns, parameters);

                query = visitor.II(query, scan, aliases);
                // When II yields null the default message is kept and the scan falls through to
                // ExecutePushedQuery.
                check = (query != null);
                if (check)
                {
                    message = "*** Construct and execute internal " + (scan.z().e() == PivotKind.d3 ? "pivot" : "unpivot") + " query ***" + "\n\t" + query;
                }
            }
            else
            {
                check = (scan.P() != null);
                if (check)
                {
                    string name = scan.G();
                    // Only a non-empty name starting with this literal prefix marks the join as
                    // pushed. Every other name gets a plan built here, so its first operation can
                    // be traced.
                    check = (Equality.D(name) || !name.StartsWith("mj1234567890"));
                    if (!check)
                    {
                        pushJoin = true;
                    }
                    else
                    {
                        QueryPlan plan = visitor.IV(internalExecution, false, scan);
                        query = plan.gg()[0].N();
                    }
                    message = (pushJoin ? "*** Pushing join ***" : "*** Executing nested join ***");
                }
                else
                {
                    check = scan.tm();
                    if (check)
                    {
                        message = "*** Executing TVF-query ***";
                    }
                    else
                    {
                        query = scan.l();
                        check = (query != null);
                        if (check)
                        {
                            check = (query is CteReference);
                            if (check)
                            {
                                bool recursive = ((CteReference)query).c();
                                string cteName = ((CteReference)query).a();
                                message = "*** Executing " + (recursive ? "recursive " : "union ") + "CTE query of name '" + cteName + "' ***" + "\n\t" + query;
                            }
                            else
                            {
                                message = "*** Executing sub-query ***" + "\n\t" + query;
                            }

                            // The visitor is only consulted when the caller did not already ask
                            // for schema-only. nZ is called before JO, and a true JO downgrades
                            // this execution to schema-only.
                            check = (behavior == SchemaOnlyBehavior);
                            if (!check)
                            {
                                visitor.nZ(scan);
                                check = visitor.JO(scan);
                                if (check)
                                {
                                    behavior = SchemaOnlyBehavior;
                                    message = "*** Executing sub-query (schema-only parent query detected) ***" + "\n\t" + query;
                                }
                            }
                        }
                    }
                }
            }

            IResultReader result = null;
            System.Exception failure = null;
            try
            {
                // The trace call differs depending on whether a query node exists; pushed joins
                // and table-valued functions only log the message.
                check = (query == null);
                if (!check)
                {
                    tracer.UO((IOperation)query, message);
                }
                else
                {
                    tracer.ER(message);
                }

                // Only a non-null ExpressionExpression, ValuesNode or RemoteSource query is built
                // directly. Everything else, including sub-queries and CTEs, is executed from the
                // scan, which builds its own plan.
                result = (query != null && (query is ExpandExpression || query is ValuesNode || query is RemoteSource)
                        ? this.BuildDirectResult(query, parameters, behavior, visitor)
                        : this.ExecutePushedQuery(scan, visitor, behavior));
            }
            catch (System.Exception exception)
            {
                // The exception is kept so the finally block can report it, then rethrown
                // unchanged.
                failure = exception;
                throw;
            }
            finally
            {
                // Runs on success and failure; on failure result is still null.
                tracer.Uq(failure, result);
            }

            IResultReader composed = result;
            return composed;
        }

        /// <summary>
        /// Returns one alias per resolved column, or null when the pivot kind is not d3 and no
        /// property is a ComplexTypeMarker or named "*". Only those cases need the real column
        /// list.
        /// </summary>
        private string[] GetPivotColumnAliases(IExpressionList<EntityProperty> properties, UriResolver scan, IVisitor visitor, ColumnInfo[] columns, ParameterSet parameters)
        {
            bool resolveColumns = (scan.z().e() == PivotKind.d3);
            bool check = resolveColumns;
            if (!check)
            {
                ExpressionEnumerator<EntityProperty> enumerator = properties.e();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        EntityProperty property = enumerator.Current;
                        check = ((property is ComplexTypeMarker) || Equality.u(property.i(), "*"));
                        if (check)
                        {
                            resolveColumns = true;
                            break;
                        }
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

            ColumnInfo[] resolved = null;
            check = resolveColumns;
            if (check)
            {
                // Columns come from source metadata when Equality.j holds for the scan. Otherwise
                // a rebuilt copy of the scan is composed recursively with SchemaOnlyBehavior, and
                // its reader supplies the columns.
                check = Equality.j(scan);
                if (check)
                {
                    resolved = this.nodeFactory.Ex().Kn(scan.m(), scan.e(), scan.G());
                }
                else
                {
                    UriResolver innerScan = UriResolver.y(scan.m(), scan.e(), scan.G()).e(scan.h()).o(scan.v()).j(scan.P()).Q(scan.l()).h(scan.B()).m(scan.i()).u(null).D();
                    IResultReader inner = this.ComposeQuery(visitor, innerScan, columns, parameters, SchemaOnlyBehavior);

                    resolved = inner.GetColumns();
                }
            }

            check = (resolved == null);
            if (!check)
            {
                string[] aliases = new string[resolved.Length];

                var seen = new HashSet<string>();
                for (int index = 0; index < resolved.Length; index++)
                {
                    ColumnInfo column = resolved[index];
                    // A non-empty JF() value wins over v() as the alias.
                    string alias = (!Equality.D(column.JF()) ? column.JF() : column.v());
                    string key = alias.ToLower();
                    // Duplicates are detected case-insensitively: "Id" followed by "ID" both map
                    // to key "id", so the second one triggers TraceHelper.r with the pivot name.
                    // The alias is still stored afterwards.
                    check = seen.Contains(key);
                    if (check)
                    {
                        string pivotName = scan.z().m();
                        TraceHelper.r(alias, UriResolver.i(pivotName).D());
                    }
                    seen.Add(key);
                    aliases[index] = alias;
                }

                return aliases;
            }

            return null;
        }

        /// <summary>
        /// Returns null unless Equality.j holds for the scan, scan.B() is null and every property
        /// in the first operation's projection is an EntityTypeMarker. An empty projection passes
        /// the check. When all conditions hold, the columns are fetched from metadata and wrapped
        /// in a row-less ColumnMappedResult instead of running the query.
        /// </summary>
        private IResultReader TryCreateMetadataResult(SourceContext context,
                     UriResolver scan,
                     QueryOperation[] operations,
                     ExecutionTracer tracer)
        {
            bool check = (Equality.j(scan));
            if (!check)
            {
                return null;
            }

            check = (scan.B() != null);
            if (check)
            {
                return null;
            }

            IExpressionList<EntityProperty> properties = operations[0].N().nU();
            ExpressionEnumerator<EntityProperty> enumerator = properties.e();
            try
            {
                while (enumerator.MoveNext())
                {
                    EntityProperty property = enumerator.Current;
                    check = (property is EntityTypeMarker);
                    if (!check)
                    {
                        return null;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            // With several operations only a short message is logged; a single operation logs its
            // query text.
            string message = operations.Length > 1 ? "Sliced pushed query replaced with metadata request" : "Pushed query replaced with metadata request:" + "\n\t" + operations[0].N();
            tracer.UK(message, LogLevel.Debug);

            ColumnInfo[] metadata = context.Kn(scan.m(), scan.e(), scan.G());
            return this.CreateColumnMappedResult(scan.h(), properties, ColumnConverter.B(metadata));
        }

        /// <summary>
        /// Shortcuts are tried in order, and the first one that yields a reader wins. The order
        /// matters: cached and dummy results avoid building a plan at all, while the metadata check
        /// needs the plan's operations.
        /// </summary>
        private IResultReader ExecutePushedQuery(UriResolver scan,
                     IVisitor visitor,
                     int behavior)
        {
            // A dummy-column scan returns the default dummy set unless some condition for its
            // table reports YE() as true; in that case normal execution continues.
            bool check = (!DummyResultSet.IsDummyColumn(scan));
            if (!check)
            {
                bool hasCondition = false;
                ItemEnumerator<ConditionItem> conditions = visitor.nH(scan.h()).i();
                try
                {
                    while (conditions.MoveNext())
                    {
                        ConditionItem condition = conditions.Current;
                        check = (condition.YE());
                        if (check)
                        {
                            hasCondition = true;
                            break;
                        }
                    }
                }
                finally
                {
                    if (conditions != null)
                    {
                        ((IDisposable)conditions).Dispose();
                    }
                }

                check = hasCondition;
                if (!check)
                {
                    return DummyResultSet.CreateDefault();
                }
            }

            check = (TableFunctionHelper.X(scan));
            if (check)
            {
                return TableFunctionHelper.y(scan.B());
            }

            IStatement statement = visitor.gb().xn();
            check = (statement is PlanCache);
            if (check)
            {
                // A cached result set is looked up by the scan's G() name only when the statement
                // is a PlanCache.
                CachedResultSet cached = ((PlanCache)statement).YE(scan.G());
                check = (cached != null);
                if (check)
                {
                    return cached;
                }
            }

            SourceContext context = this.nodeFactory.Ex();

            QueryPlan plan = visitor.IV(internalExecution, false, scan);
            l(plan.gx());

            QueryOperation[] operations = plan.gg();

            ExecutionTracer tracer = LogProvider.s((IStatement)visitor.gb().xn());

            // An expected empty result forces schema-only for the rest of this method, which
            // includes the metadata shortcut just below.
            check = (visitor.JO(scan));
            if (check)
            {
                behavior = SchemaOnlyBehavior;
                string message = "Pushed query assigned with CCmdBehavior.SCHEMA_ONLY because the empty resultset is expected:" + "\n\t" + operations[0].N();
                tracer.UK(message, LogLevel.Debug);
            }

            check = (behavior == SchemaOnlyBehavior);
            if (check)
            {
                IResultReader metadataResult = this.TryCreateMetadataResult(context, scan, operations, tracer);
                check = (metadataResult != null);
                if (check)
                {
                    return metadataResult;
                }
            }

            // reenter is true when visitor.JK or plan.gE() holds, or when the join info for the
            // scan is a PushedJoinInfo whose i() is true. It is passed to SlicedQuery and selects
            // nodeFactory.qJ for the single-operation path.
            bool reenter = (visitor.JK(scan) || plan.gE());
            if (!reenter)
            {
                object joinInfo = visitor.gb().xE().c(scan);
                reenter = (joinInfo is PushedJoinInfo && ((PushedJoinInfo)joinInfo).i());
            }

            // More than one operation, or gF holding for the table, routes to SlicedQuery. If the
            // sliced query exposes no columns, a metadata-backed empty result over the first
            // operation's projection is returned instead.
            check = (operations.Length > 1 || visitor.gb().gF(scan.h()));
            if (check)
            {
                var sliced = new SlicedQuery(visitor, operations, scan, internalExecution, connection, this.nodeFactory, behavior, reenter);

                check = (sliced.GetColumns() == null);
                if (check)
                {
                    ColumnInfo[] metadata = context.Kn(scan.m(), scan.e(), scan.G());
                    return this.CreateColumnMappedResult(scan.h(), operations[0].N().nU(), ColumnConverter.B(metadata));
                }

                return sliced;
            }

            // A vertical slice is only tried for non-schema-only requests on a PushedJoinInfo with
            // i() set. A null slice result is logged and execution falls through to a normal push.
            check = (behavior != SchemaOnlyBehavior);
            if (check)
            {
                object sliceInfo = visitor.gb().xE().c(scan);
                check = (sliceInfo is PushedJoinInfo && ((PushedJoinInfo)sliceInfo).i());
                if (check)
                {
                    RemoteSource slice = new VerticalSliceQuery(((PushedJoinInfo)sliceInfo).o());
                    slice.l(operations[0].N());

                    visitor.gb().xn().RU(operations[0].N().nR(), visitor.gb().xn().Yx(scan));
                    tracer.UK("Slicing the pushed query vertically: " + operations[0].N(), LogLevel.Info);

                    IResultReader sliceResult = this.ExecuteVerticalSlice(slice, behavior, visitor, reenter);
                    check = (sliceResult != null);
                    if (check)
                    {
                        return sliceResult;
                    }

                    tracer.UK("Slicing the pushed query vertically did not succeed: " + operations[0].N(), LogLevel.Debug);
                }
            }

            // Past the slicing check at most one operation remains, so only operations[0] is
            // pushed.
            PlanCache pushed = this.nodeFactory.KW(visitor.gb().xn(), operations[0], null, visitor.gb().xx());

            SchemaRestrictions pushedNode = operations[0].N();
            // When the operation has no N() node, its D() text is logged instead.
            string queryText = pushedNode == null ? operations[0].D() : pushedNode.ToString();
            tracer.UK("Composed query to push " + (reenter ? "(re-entering ExecModel for evaluation) " : "") + (behavior == SchemaOnlyBehavior ? "(schema only) " : "") + ": \n" + queryText, LogLevel.Info);

            // YJ is called on the pushed plan before either the re-entry or the connection path
            // runs.
            this.nodeFactory.YJ(pushed);
            check = (reenter);
            if (check)
            {
                return this.nodeFactory.qJ(pushed, pushed.CR(), behavior);
            }

            ConnectionHandle target = internalExecution ? this.nodeFactory.Ed() : connection;

            tracer.EU(pushed);
            // For a table-valued function: when TraceHelper.Q holds, Fd(true) is set and execution
            // continues. Otherwise, unless VO("", false) or pushed.CF() allows it, the scan is
            // either answered through a MetadataQuery or its G() name must equal one entry of the
            // VV string list.
            check = (scan.tm());
            if (check)
            {
                bool functionAllowed = ((context.VO("", false)) || (pushed.CF()));

                check = TraceHelper.Q(scan);
                if (check)
                {
                    pushed.Fd(true);
                }
                else
                {
                    check = functionAllowed;
                    if (!check)
                    {
                        check = MetadataQuery.D(scan);
                        if (check)
                        {
                            ConnectionHandle metadataQuery = new MetadataQuery(context, context.FF());
                            return metadataQuery.qJ(pushed, pushed.CR(), behavior);
                        }

                        string[] functions = (context.VV(ColumnKind.eX, null) as string[]);
                        bool supported = false;
                        // The loop stops at the first match. A null or non-string[] VV result
                        // leaves supported false, which throws.
                        for (int index = 0; functions != null && index < functions.Length && !supported; index++)
                        {
                            supported = (Equality.u(scan.G(), functions[index]));
                        }

                        if (!supported)
                        {
                            throw new Exception("Table value function [" + scan.G() + "] is not supported");
                        }
                    }
                }
            }

            IResultReader result = target.qJ(pushed, pushed.CR(), behavior);
            return result;
        }

        private IResultReader CreateColumnMappedResult(string tableName, IExpressionList<EntityProperty> properties, ColumnInfo[] columns)
        {
            // The returned reader has no rows, only columns mapped to the projection.
            IResultReader result = new RemoteQueryComposer.ColumnMappedResult(tableName, properties, columns);
            return result;
        }

        /// <summary>
        /// The slice is wrapped in its own QueryOperation and PlanCache and executed through xE().m
        /// with the factory and its context; a null return tells the caller to fall back.
        /// </summary>
        private IResultReader ExecuteVerticalSlice(RemoteSource slice, int behavior, IVisitor visitor, bool reenter)
        {
            PlanCache pushed = this.nodeFactory.KW(visitor.gb().xn(), new QueryOperation((IOperation)slice), null, null);
            IResultReader result = visitor.gb().xE().m(pushed, behavior, this.nodeFactory, this.nodeFactory.Ex());
            return result;
        }

        /// <summary>
        /// Returns null when the visitor has no source table for the query; otherwise calls e with
        /// the visitor's gb() before returning it.
        /// </summary>
        private SourceTable PrepareSourceTable(SchemaRestrictions query, IVisitor visitor)
        {
            SourceTable table = visitor.Jq(query);
            SourceTable result;
            bool check = (table != null);
            if (!check)
            {
                result = (null);
            }
            else
            {
                table.e(visitor.gb());
                result = (table);
            }

            return result;
        }

        /// <summary>
        /// Same lookup as PrepareSourceTable, but binds the given parameters to the table instead.
        /// </summary>
        private SourceTable BindSourceTable(SchemaRestrictions query, IVisitor visitor, ParameterSet parameters)
        {
            SourceTable table = visitor.Jq(query);
            SourceTable result;
            bool check = (table != null);
            if (!check)
            {
                result = (null);
            }
            else
            {
                table.G(parameters);
                result = (table);
            }

            return result;
        }

        protected bool IsSubqueryPushEnabled()
        {
            bool enabled = this.subqueryPushEnabled;
            return enabled;
        }

        /// <summary>
        /// When cL() is true, the source table is prepared (no parameters) or bound, attached to
        /// the plan, and the result is marked prepared. A MockedSource whose k() is true and which
        /// passes IsDirectlyPushable bypasses nodeFactory and runs on connection with
        /// DefaultBehavior. Other mocked sources are prepared unless i() holds, and all remaining
        /// node types are not prepared.
        /// </summary>
        protected IResultReader BuildDirectResult(SchemaRestrictions query,
                       ParameterSet parameters,
                       int behavior,
                       IVisitor visitor)
        {
            PlanCache pushed = this.nodeFactory.KW(visitor.gb().xn(), new QueryOperation((IOperation)query), null, null);

            bool prepared = false;

            bool check = !(this.cL());
            if (!check)
            {
                SourceTable table = (parameters == null ? this.PrepareSourceTable(query, visitor) : this.BindSourceTable(query, visitor, parameters));
                check = (table != null);
                if (check)
                {
                    pushed.YY(table);
                }

                prepared = (true);
            }
            else
            {
                check = (query is MockedSource);
                if (check)
                {
                    check = (((MockedSource)query).k() && this.IsDirectlyPushable(query));
                    if (check)
                    {
                        ExecutionTracer tracer = LogProvider.s((IStatement)pushed);
                        tracer.UK("Part of the mocked query pushed directly to provider: " + query, LogLevel.Info);
                        tracer.EU(pushed);
                        // DefaultBehavior is used here even if the caller requested schema-only.
                        IResultReader direct = connection.qJ(pushed, pushed.CR(), DefaultBehavior);
                        return direct;
                    }

                    prepared = (!((MockedSource)query).i());
                }
            }

            IResultReader result = this.nodeFactory.Ib(pushed, behavior, prepared);
            return result;
        }

        /// <summary>
        /// Rejects a projection containing an ExpressionNode3 whose inner query's nR() name is
        /// matched by DummyNames.m, or a DistinctSpec with a non-null P(). An empty projection, or
        /// any other projection, is pushable.
        /// </summary>
        private bool IsDirectlyPushable(SchemaRestrictions query)
        {
            bool pushable;
            ExpressionEnumerator<EntityProperty> enumerator = query.nU().e();
            try
            {
                while (enumerator.MoveNext())
                {
                    EntityProperty property = enumerator.Current;
                    bool check = property is ExpressionNode3;
                    if (check)
                    {
                        ExpressionItem item = (ExpressionItem)((ExpressionNode3)property).nd();
                        SchemaRestrictions inner = item.m();
                        check = (inner.nR() != null && DummyNames.m(inner.nR().G()));
                        if (check)
                        {
                            pushable = false;
                            return pushable;
                        }
                    }

                    check = (property is DistinctSpec);
                    if (check)
                    {
                        check = (((DistinctSpec)property).P() != null);
                        if (check)
                        {
                            pushable = false;
                            return pushable;
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            pushable = true;
            return pushable;
        }

        /// <summary>
        /// Moves the reader to the cze position and arms pendingRows, so the next
        /// AppendColumnMappings call reads a row.
        /// </summary>
        protected override void MarkPending(IResultReader reader)
        {
            reader.NavigateTo(ResultBehaviorFlags.cze);
            this.pendingRows = true;
        }

        /// <summary>
        /// Each call consumes one reader row and appends one ColumnMapping per column to the given
        /// set, returning that same set. A null reader, pendingRows being false, or the end of the
        /// rows returns null and clears pendingRows. Short-circuiting means AdvanceRow is not
        /// called when nothing is pending.
        /// </summary>
        protected override ParameterSet AppendColumnMappings(IResultReader reader,
                                  ParameterSet parameters)
        {
            bool check = (reader != null && (this.pendingRows && reader.AdvanceRow()));
            ParameterSet result;
            if (!check)
            {
                this.pendingRows = false;
                result = (null);
            }
            else
            {
                ColumnInfo[] columns = reader.GetColumns();
                for (int index = 0; index < columns.Length; index++)
                {
                    // Each mapping pairs the row value at that index with the column's P() and the
                    // subquery-push flag.
                    parameters.nb(new ColumnMapping(reader.GetValue(index), columns[index].P(), this.subqueryPushEnabled));
                }

                result = (parameters);
            }

            return result;
        }

        /// <summary>
        /// The reader is cast directly to ISlicedSource. The inner row count is returned when
        /// IsSentinel(-1) is true, and -1 otherwise.
        /// </summary>
        protected override int GetCurrentPosition(IResultReader reader)
        {
            int position;
            bool check = !((ISlicedSource)reader).IsSentinel(-1);
            if (!check)
            {
                position = (((ISlicedSource)reader).GetInnerRowCount());
            }
            else
            {
                position = (-1);
            }

            return position;
        }

        /// <summary>
        /// Like GetCurrentPosition, but it also requires the source to be open and re-arms
        /// pendingRows when it reports a position.
        /// </summary>
        protected override int AdvanceRowPosition(IResultReader reader)
        {
            int position;
            bool check = !(((ISlicedSource)reader).IsOpen() && ((ISlicedSource)reader).IsSentinel(-1));
            if (!check)
            {
                this.pendingRows = true;
                position = (((ISlicedSource)reader).GetInnerRowCount());
            }
            else
            {
                position = (-1);
            }

            return position;
        }

        /// <summary>
        /// Settings are forwarded unchanged to the reader.
        /// </summary>
        protected override void ApplyRowSettings(IResultReader reader, CommandSettings settings)
        {
            reader.BindParameters(settings);
            return;
        }

        /// <summary>
        /// Reader that carries column metadata only: it never advances, reports zero rows and
        /// returns null for every value.
        /// </summary>
        private sealed class ColumnMappedResult : IResultReader
        {
            private ColumnInfo[] columns;

            public ColumnMappedResult(string tableName, IExpressionList<EntityProperty> properties, ColumnInfo[] source)
            {
                this.columns = source;
                bool check = (source == null);
                if (check)
                {
                    // A null source yields an empty column array rather than null, so ColumnCount
                    // returns 0.
                    this.columns = new ColumnInfo[0];
                }
                else
                {
                    RowList<ColumnInfo> mapped = new RowList<ColumnInfo>();
                    int ordinal = 0;
                    // For each property in order, non-pseudo source columns are scanned. An exact
                    // name match adds one definition named by the property's w() and ends that
                    // property's scan. A ComplexTypeMarker or "*" property adds every non-pseudo
                    // column under its own name. Ordinals run on across properties: with
                    // properties [Name, Age] and source [Id, Name, Age], the definitions get
                    // ordinals 0 and 1.
                    for (int index = 0; index < properties.j(); index++)
                    {
                        EntityProperty property = properties.o(index);
                        foreach (ColumnInfo column in source)
                        {
                            // Columns whose IsPseudoColumn extended property equals "true" are
                            // never mapped.
                            check = (Equality.u(column.WY("IsPseudoColumn"), "true"));
                            if (check)
                            {
                                continue;
                            }

                            check = (Equality.u(column.v(), property.i()));
                            if (check)
                            {
                                ColumnDefinition definition = ColumnDefinition.P(ordinal++, column.h(), tableName, column.v(), property.w(), column);
                                mapped.Add(definition);
                                break;
                            }

                            if ((check = (!(property is ComplexTypeMarker) && !Equality.u("*", property.i()))) == false)
                            {
                                ColumnDefinition definition = ColumnDefinition.P(ordinal++, column.h(), tableName, column.v(), column.v(), column);
                                mapped.Add(definition);
                            }
                        }
                    }

                    // The mapped list replaces the source only when mapped.bC() is below the
                    // source length. For example, 1 mapped out of 3 source columns gives a
                    // 1-element array; when all columns are mapped, the original source array,
                    // pseudo-columns included, is kept.
                    check = (mapped.bC() >= this.columns.Length);
                    if (!check)
                    {
                        this.columns = mapped.B(typeof(ColumnInfo));
                    }
                }
            }

            public bool IsCancelled()
            {
                bool cancelled = false;
                return cancelled;
            }

            /// <summary>
            /// Always false, so any consumer loop sees an empty result.
            /// </summary>
            public bool AdvanceRow()
            {
                bool advanced = false;
                return advanced;
            }

            public bool NavigateTo(int position)
            {
                bool moved = false;
                return moved;
            }

            public void Close()
            {
                return;
            }

            public ColumnInfo[] GetColumns()
            {
                ColumnInfo[] result = this.columns;
                return result;
            }

            public object GetValue(int column)
            {
                object value = null;
                return value;
            }

            public object GetValueAt(int row,
                             int column)
            {
                object value = null;
                return value;
            }

            public int ColumnCount()
            {
                // Reflects the columns after mapping, not the original source count.
                int count = this.columns.Length;
                return count;
            }

            public int RowCount()
            {
                int count = 0;
                return count;
            }

            public void BindParameters(CommandSettings settings)
            {
                return;
            }
        }
    }
}

/*
 * Abstract base for statement rewriters: a subclass implements CreateStatement, and GetStatement
 * builds the result once and returns the cached copy afterwards. CreateForKind picks the subclass
 * from the planner's current stage. Static helpers evaluate function calls through the statement's
 * query builder, wrap a query as a named nested select, collect subexpressions that are absent
 * from a source list and constant when they are function calls, and generate names from a counter
 * shared by every handler.
 */
using System.Diagnostics;


namespace QueryRewriting
{
    /// <summary>Base of the helpers that build a modified statement; the concrete helper is created in <see cref="CreateForKind"/>.</summary>
    /// <remarks>
    /// Helper implements the logic to modify the queries.<br/>
    /// A unique postfix is added to generated names in order to avoid conflicts
    /// between aliases or tables names.
    /// </remarks>
    internal abstract class StatementHandler
    {
        ///<summary>The statement.</summary>
        readonly QueryPlanner statement;

        ///<summary>The created statement for final query.</summary>
        private ColumnSetNode createdStatement;

        /// <summary>Creates the modified statement.</summary>
        /// <param name="stmt">The statement.</param>
        /// <param name="node">The state node.</param>
        /// <returns>The modified statement or <b>null</b>.</returns>
        protected abstract ColumnSetNode CreateStatement(QueryPlanner stmt, IStateNode node);

        /// <summary>Initializes a new instance of the <see cref="StatementHandler" /> class.</summary>
        /// <param name="s">The statement.</param>
        public StatementHandler(QueryPlanner s)
        {
            statement = s;
        }

        /// <summary>Gets the statement for modification.</summary>
        /// <param name="node">The state node.</param>
        /// <remarks>
        /// The modified statement is created only once per helper.
        /// </remarks>
        public ColumnSetNode GetStatement(IStateNode node)
        {
            ColumnSetNode getResult;
            // Only a non-null result is cached; when CreateStatement returns null, every later
            // call tries again.
            if (createdStatement == null)
            {
                createdStatement = BuildStatement(node);
            }

            getResult = createdStatement;
            return getResult;
        }

        private ColumnSetNode BuildStatement(IStateNode node)
        {
            ColumnSetNode result = CreateStatement(statement, node);

            if (result != null)
            {
                // Logs only built statements, at Debug level, through the node's tracer, using
                // this handler's and the result's ToString.
                QueryExecutionModel.GetTracer(node).Qa($"Mocking statement created by {this} : {result}", LogLevel.Debug);
            }

            return result;
        }

        /// <summary>
        /// Gets a value indicating whether helper is intended to be optional.
        /// </summary>
        /// <value>
        /// <b>true</b> if helper is intended to be optional; otherwise, <b>false</b>.
        /// </value>
        public virtual bool IsEmpty()
        {
            // Handlers are not optional unless a subclass overrides this.
            const bool getResult = false;
            return getResult;
        }

        #region Static members

        /// <summary>Evaluates a function call node.</summary>
        /// <param name="f">The function call to process.</param>
        /// <param name="parent">The statement.</param>
        protected static IExpression EvaluateNode(AliasedColumn f, QueryPlanner parent)
        {
            // A new builder is resolved on every call from the planner's query tree and settings.
            IQueryBuilder builder = ResolveRoot(parent);

            IExpression result = builder.BuildQuery(f, false);

            return result;
        }

        /// <summary>Gets the query builder of the statement.</summary>
        /// <param name="s">The statement.</param>
        protected static IQueryBuilder ResolveRoot(QueryPlanner s)
        {
            QueryNode tree = s.GetQueryTree();
            IConnectionHost source = s.GetSettings();
            IQueryBuilder builder = source.rM(tree);

            return builder;
        }

        internal static SelectNode CreateNamedNode(SelectNode query, string alias, Expression condition)
        {
            // Passes a fresh item list, so no caller list receives the wildcard.
            SelectNode getResult = CreateNamedNodeCore(query, alias, condition, new ExpressionList<Expression2>());
            return getResult;
        }

        internal static SelectNode CreateNamedNodeCore(SelectNode query, string alias, Expression condition, ExpressionList<Expression2> items)
        {
            // query is nested under alias, and a wildcard over that nested query is passed to
            // items.S with 0 before the list becomes the new node's items; the new node also takes
            // query.p(), the nested source and condition.
            SelectQuery source = SelectQuery.StartNestedQuery(query).W(alias).W();

            Expression2 wildcard = new WildcardExpression((SelectQuery)source.GetResult());

            items.S(0, wildcard);

            SelectNode node = new SelectNode(query.p());
            node.ix(items);
            node.iM(source);
            node.A(condition);
            return node;
        }

        protected static bool CollectMatches(Expression f, ResultList<object> source, ExpressionList<Expression2> found, QueryPlanner stmt, bool checkSource)
        {
            bool getResult;
            // Variables and procedure calls are never collected and stop the descent.
            if (f is VariableExpression || f is ProcedureCall)
            {
                getResult = false;
            }
            else
            {
                // matches means f passes both checks: it compares as MatchKind.None with every
                // item of source (tested only when checkSource is set and source is non-null),
                // and, if it is a function call, evaluates to a constant.
                bool matches = true;

                if (checkSource && source != null)
                {
                    foreach (var item in source)
                    {
                        if (QueryPlanner.CompareNodes(f, item) != QueryPlanner.MatchKind.None)
                        {
                            matches = false;
                            break;
                        }
                    }
                }

                if (matches && f is AliasedColumn)
                {
                    IExpression evaluated = EvaluateNode((AliasedColumn)f, stmt);

                    if (!evaluated.IsConstant())
                    {
                        matches = false;
                    }
                }

                // A passing Expression2 is collected whole and its children are not visited, so
                // only the largest passing subtrees land in found.
                if (matches && f is Expression2)
                {
                    found.Add((Expression2)f);
                    return true;
                }

                // Otherwise children are visited; they are compared with source only when f
                // failed, since !matches becomes their checkSource. Their results are ignored, and
                // the return value reflects f alone.
                if (f is AliasedColumn)
                {
                    foreach (var argument in ((AliasedColumn)f).U())
                    {
                        CollectMatches(argument, source, found, stmt, !matches);
                    }
                }
                else if (f is LogicalCondition)
                {
                    LogicalCondition b = (LogicalCondition)f;

                    CollectMatches(b.GetLeft(), source, found, stmt, !matches);
                    CollectMatches(b.GetRight(), source, found, stmt, !matches);
                }
                else if (f is BinaryExpression)
                {
                    BinaryExpression c = (BinaryExpression)f;

                    CollectMatches(c.U(), source, found, stmt, !matches);
                    CollectMatches(c.N(), source, found, stmt, !matches);
                }
                else if (f is WrapperNode)
                {
                    CollectMatches(((WrapperNode)f).E(), source, found, stmt, !matches);
                }
                else if (f is ArgumentHolder)
                {
                    Expression[] operands = ((ArgumentHolder)f).X();
                    foreach (Expression operand in operands)
                    {
                        CollectMatches(operand, source, found, stmt, !matches);
                    }
                }
                getResult = matches;
            }

            return getResult;
        }

        public static StatementHandler CreateForKind(QueryPlanner planner)
        {
            StatementHandler handler;
            // Any stage not listed gets the general QueryRewriter.
            switch (planner.GetCurrentStage())
            {
                case ContextKey.EmptySelect:
                    handler = new EmptySelectExpander(planner);
                    break;
                case ContextKey.Flatten:
                    handler = new FlatteningRewriter(planner);
                    break;
                case ContextKey.Grouping:
                    handler = new GroupingRewriter(planner);
                    break;
                case ContextKey.Aggregate:
                    handler = new AggregateRewriter(planner);
                    break;
                case ContextKey.Projection:
                    handler = new ProjectionRewriter(planner);
                    break;
                case ContextKey.OrderBy:
                    handler = new OrderByRewriter(planner);
                    break;
                case ContextKey.Offset:
                    handler = new OffsetRewriter(planner);
                    break;
                case ContextKey.NestedQuery:
                    handler = new NestedQueryRewriter(planner);
                    break;
                case ContextKey.Forward:
                    handler = new ForwardingRewriter(planner);
                    break;
                case ContextKey.Copy:
                    handler = new CopyingRewriter(planner);
                    break;
                case ContextKey.AliasReplace:
                    handler = new AliasReplacer(planner);
                    break;
                case ContextKey.DefaultRewrite:
                    handler = new DefaultQueryRewriter(planner);
                    break;
                default:
                    handler = new QueryRewriter(planner);
                    break;
            }

            return handler;
        }

        public static string CreateUniqueName(string prefix)
        {
            // The counter starts at 1000 and is shared by all handlers: prefix "t" gives "t1000",
            // then "t1001" on the next call from any handler.
            string name = prefix + counter++;
            return name;
        }

        #endregion

        private static int counter = 1000;
    }
}

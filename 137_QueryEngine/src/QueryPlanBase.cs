/*
 * Defines plan variants that may rewrite a select statement before execution, returning null when
 * they do not rewrite. QueryPlanBase turns a single-table select into an outer query over a
 * derived table built from the select, remapping columns and ordering through ute.
 * ParameterFreePlan wraps the select as a derived table under a generated alias and moves clauses
 * between the inner and outer query. LimitedQueryPlan also pushes a constant limit plus offset
 * into the inner query, and the remaining plans never rewrite. Every variant here reports CanReuse
 * as false.
 */
namespace QueryEngine
{
    internal class QueryPlanBase : utN
    {
        public QueryPlanBase(QueryPlan2 plan) : base(plan)
        {
        }

        public override bool CanReuse()
        {
            bool canReuse = false;
            return canReuse;
        }

        /// <summary>
        /// Rewrites order items in terms of the derived table: it collects the expressions they
        /// reference, asks ute.e for a mapping, and rebuilds each item with the mapped expression
        /// and its other three properties copied.
        /// </summary>
        public static NodeList<OrderItem> BuildResults(QueryPlan2 plan, NodeList<OrderItem> orderItems, TableInfo derivedTable, NodeList<Expression> outerColumns, NodeList<Expression> innerColumns, SyncHashtable<string, string> aliases, NodeList<Expression> parts)
        {
            NodeList<OrderItem> results = new NodeList<OrderItem>();
            {
                // Null or empty input gives an empty list and leaves the input untouched.
                bool hasItems = orderItems != null && orderItems.fv() != 0;
                if (!hasItems)
                {
                    return results;
                }

                ItemList<object> levelItems = plan.S(IExecutionLevel.bm);
                NodeList<Expression> referenced = new NodeList<Expression>();
                {
                    IExpressionEnumerator<OrderItem> enumerator = orderItems.fr();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            OrderItem item = enumerator.Current;
                            // Each item's expression adds the expressions it needs to referenced,
                            // given the plan's items at level bm.
                            ute.g(item.B(), levelItems, referenced, plan, true);
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((System.IDisposable)enumerator).Dispose();
                        }
                    }
                }

                SyncHashtable<Expression, Expression> mapping = ute.e(plan, referenced, derivedTable, outerColumns, innerColumns, aliases, parts);
                {
                    IExpressionEnumerator<OrderItem> enumerator = orderItems.fr();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            OrderItem item = enumerator.Current;
                            Expr mapped = ute.H(item.B(), mapping);
                            OrderItem result = new OrderItem(mapped, item.x(), item.I(), item.n());
                            results.Add(result);
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((System.IDisposable)enumerator).Dispose();
                        }
                    }
                }

                // The caller's list is emptied after copying, so the rewritten items exist only in
                // the returned list.
                orderItems.Clear();
                return results;
            }
        }

        protected override ColumnSet TryRewrite(QueryPlan2 plan, ExecutableCommand command)
        {
            DbObject statement = plan.Q();
            {
                bool isSelect = statement is JoinStatement;
                if (!isSelect) 
                {
                    return null;
                }

                NodeList<TableInfo> tables = ((JoinStatement)statement).H();
                TableInfo firstTable = tables != null && tables.fv() > 0 ? tables.A(0) : null;
                // Only a statement with exactly one table, for which ID() is false, is rewritten;
                // anything else returns null.
                bool isSingleTable = firstTable != null && tables.fv() <= 1 && !firstTable.ID();
                if (!isSingleTable) 
                {
                    return null;
                }

                // Two copies come from the same statement: the inner one becomes the derived table
                // and the outer one selects from it.
                ScopedNode outer = new ScopedNode((JoinStatement)statement);
                ScopedNode inner = new ScopedNode((JoinStatement)statement);
                // U and C are cleared on the inner copy, and Kr and ci on the outer one, before
                // the outer takes inner.mt() through g.
                inner.U((Expr)null);
                inner.C(null);
                outer.Kr(null);
                outer.ci(null);
                outer.g(new NodeList<Expr>(), inner.mt());
                string alias = statement.A();
                string tableName = statement.fu().C();

                // The derived table keeps the original alias and table name.
                TableInfo derivedTable = new TableInfo((ColumnSet)inner, alias, tableName);
                outer.KP(derivedTable);
                NodeList<Expression> columns = inner.fJ();
                NodeList<Expression> outerColumns = new NodeList<Expression>();
                outer.KX(outerColumns);
                NodeList<Expression> innerColumns = new NodeList<Expression>();
                inner.KX(innerColumns);
                {
                    // ute.g fills outerColumns and innerColumns from the select's columns; if it
                    // reports false the whole rewrite is abandoned.
                    bool failed = !ute.g(plan, columns, derivedTable, outerColumns, innerColumns, null, outer.GetParts());
                    if (failed) 
                    {
                        return null;
                    }

                    // Ordering is taken from the inner copy and set on the outer query;
                    // BuildResults empties the inner list.
                    NodeList<OrderItem> orderItems = BuildResults(plan, inner.my(), derivedTable, outerColumns, innerColumns, null, outer.GetParts());
                    outer.ca(orderItems);
                    return outer;
                }
            }
        }
    }

    internal class ParameterFreePlan : QueryPlanBase
    {
        public ParameterFreePlan(QueryPlan2 plan) : base(plan)
        {
        }

        /// <summary>
        /// Returns true when the function's name is not a keyword, or any AggregateTerm argument,
        /// checked recursively, contains such a call; arguments of other kinds are ignored.
        /// </summary>
        private static bool HasNonKeywordCall(AggregateTerm function)
        {
            {
                bool isKeyword = SelectPlanBuilder.IsKeyword(function.e());
                if (!isKeyword) 
                {
                    return true;
                }

                IExpressionEnumerator<Expr> arguments = function.V().fr();
                try
                {
                    while (arguments.MoveNext())
                    {
                        Expr argument = arguments.Current;
                        {
                            bool isCall = argument is AggregateTerm;
                            if (isCall) 
                            {
                                isCall = !HasNonKeywordCall((AggregateTerm)argument);
                                if (!isCall) 
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (arguments != null)
                    {
                        ((System.IDisposable)arguments).Dispose();
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when no column is an AggregateTerm containing a non-keyword call; an empty list
        /// also gives true.
        /// </summary>
        private static bool LacksNonKeywordCalls(NodeList<Expression> columns)
        {
            IExpressionEnumerator<Expression> enumerator = columns.fr();
            try
            {
                while (enumerator.MoveNext())
                {
                    Expression column = enumerator.Current;
                    {
                        bool isCall = column is AggregateTerm;
                        if (isCall) 
                        {
                            isCall = !HasNonKeywordCall((AggregateTerm)column);
                            if (!isCall) 
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }

            return true;
        }

        public override bool CanReuse()
        {
            bool canReuse = false;
            return canReuse;
        }

        protected override ColumnSet TryRewrite(QueryPlan2 plan, ExecutableCommand command)
        {
            DbObject statement = plan.Q();
            {
                bool isSelect = statement is JoinStatement;
                if (!isSelect) 
                {
                    return null;
                }

                JoinStatement select = (JoinStatement)plan.Q().fq();
                Expr savedClause = select.U();
                Expr outerClause = select.O();
                // The U() clause is kept only when present and the plan has nothing at level bq;
                // either way it is cleared from the select.
                bool keepsClause = savedClause != null && plan.S(IExecutionLevel.bq) == null;
                select.U((Expr)null);
                if (!keepsClause) 
                {
                    select.C(null);
                    TableInfo table = statement.fu();
                    object state = plan.B(table);
                    // The table's parse state must be a final ParseState before the select can
                    // become a ScopedNode.
                    bool isFinal = state is ParseState && ((ParseState)state).IsFinal();
                    if (isFinal) 
                    {
                        // Simple means no fK(), no saved clause, empty mh() and my(), no fw() or
                        // Y(), and only keyword calls among the columns.
                        bool isSimple = !select.fK() && savedClause == null && (select.mh() == null || select.mh().fv() == 0) && (select.my() == null || select.my().fv() == 0) && select.fw() == null && select.Y() == null && LacksNonKeywordCalls(select.fJ());
                        if (isSimple) 
                        {
                            select = new ScopedNode(select, true, true);
                            if (outerClause != null)
                            {
                                // The outer clause, through fq(), is attached to the command for
                                // the select's table.
                                command.Attach(select.fu(), (Expr)outerClause.fq());
                            }
                        }
                    }
                }

                // The alias comes from RowProvider.M applied to a fixed string.
                string alias = RowProvider.M("mq1234567890");
                JoinStatement wrapper = CreateWrapperQuery(select, alias, outerClause);
                if (!keepsClause) 
                {
                    // Without keepsClause, the saved U() value is set on the wrapper through C().
                    wrapper.C(savedClause);
                }

                return wrapper;
            }
        }

        /// <summary>
        /// Builds a query selecting all columns from inner under the given alias, taking C() from
        /// inner and U() from outerClause.
        /// </summary>
        internal static JoinStatement CreateWrapperQuery(JoinStatement inner, string alias, Expr outerClause)
        {
            TableInfo derivedTable = new TableInfo((ColumnSet)inner, alias);
            Expression allColumns = new ProjectionClause((TableInfo)derivedTable.fq());
            NodeList<Expression> columns = new NodeList<Expression>();
            columns.Add(allColumns);
            JoinStatement wrapper = new JoinStatement(inner.C());
            wrapper.KX(columns);
            wrapper.KP(derivedTable);
            wrapper.U(outerClause);
            JoinStatement result = wrapper;
            return result;
        }
    }

    internal sealed class LimitedQueryPlan : ParameterFreePlan
    {
        public LimitedQueryPlan(QueryPlan2 plan) : base(plan)
        {
        }

        protected override ColumnSet TryRewrite(QueryPlan2 plan, ExecutableCommand command)
        {
            JoinStatement wrapper = (JoinStatement)base.TryRewrite(plan, command);
            {
                bool missing = wrapper == null;
                if (missing) 
                {
                    return null;
                }

                Expr limit = wrapper.O();
                // Only a BoolConstant O() value, with nothing at level bp, is adjusted.
                bool isConstantLimit = limit is BoolConstant && plan.S(IExecutionLevel.bp) == null;
                if (isConstantLimit) 
                {
                    int offset = wrapper.n();
                    int count = wrapper.L();
                    // For example, offset 10 and count 5 set the inner query's U() to 15; a count
                    // of -1 or an offset of 0 leaves the inner query alone.
                    bool hasOffset = count > -1 && offset > 0;
                    if (hasOffset) 
                    {
                        count += offset;
                        BoolConstant innerLimit = new BoolConstant(new MarkerStyle(11, (object)count, (Alias)null));
                        // The inner query is read back from the wrapper's derived table.
                        JoinStatement inner = (JoinStatement)wrapper.fu().L();
                        inner.U((Expr)innerLimit);
                    }
                }

                return wrapper;
            }
        }
    }

    internal class NullQueryPlan : ParameterFreePlan
    {
        public NullQueryPlan(QueryPlan2 plan) : base(plan)
        {
        }

        protected override ColumnSet TryRewrite(QueryPlan2 plan, ExecutableCommand command)
        {
            // Always null; PassThroughPlan and ExtendedPassThroughPlan inherit this.
            ColumnSet result = null;
            return result;
        }
    }

    internal class PassThroughPlan : NullQueryPlan
    {
        public PassThroughPlan(QueryPlan2 plan) : base(plan)
        {
        }
    }

    internal class ExtendedPassThroughPlan : PassThroughPlan
    {
        public ExtendedPassThroughPlan(QueryPlan2 plan) : base(plan)
        {
        }
    }

    internal sealed class SealedNullPlan : ExtendedPassThroughPlan
    {
        public SealedNullPlan(QueryPlan2 plan) : base(plan)
        {
        }

        protected override ColumnSet TryRewrite(QueryPlan2 plan, ExecutableCommand command)
        {
            ColumnSet result = null;
            return result;
        }
    }
}

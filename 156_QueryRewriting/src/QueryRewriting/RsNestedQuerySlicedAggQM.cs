/*
 * Four rewriters in one inheritance chain, each overriding CreateStatement to turn a SELECT into
 * an outer query over a derived inner query. ProjectionRewriter turns HAVING into an outer WHERE,
 * and OrderByRewriter splits ORDER BY between the two levels. NestedQueryRewriter moves LIMIT and,
 * in most cases, OFFSET outward, and OffsetRewriter runs that step and then gives the inner query
 * a limit that covers the offset. The static helpers RewriteCondition, ReplaceImplicitItems and
 * RebuildOrderItems are also used by AggregateRewriter. Terms are collected before
 * QueryRewriter.BuildAliasMap builds the map that SubstituteTerm applies.
 */
namespace QueryRewriting
{
    internal class ProjectionRewriter : AggregateRewriter
    {
        public ProjectionRewriter(QueryPlanner stmt) : base(stmt)
        {
        }

        /// <summary>
        /// The result is cast back to PredicateNode, so the substitution must leave a predicate at
        /// the root or the cast throws.
        /// </summary>
        private static PredicateNode SubstituteCondition(PredicateNode expr, PropertyDictionary<Expression2, Expression2> map)
        {
            PredicateNode rexpr = (PredicateNode)QueryRewriter.SubstituteTerm(expr, map);
            return rexpr;
        }

        /// <summary>
        /// Leaves the list unchanged when every item is marked implicit_item, an empty list
        /// included. Otherwise each marked item is replaced at its index by a NULL constant under
        /// its alias, keeping its descriptor. Example: [a, b*, c*] becomes [a, NULL AS b, NULL AS
        /// c], while [b*] stays as is.
        /// </summary>
        protected static void ReplaceImplicitItems(ExpressionList<Expression2> select_list, IStateNode stmt)
        {
            int num_hidden_items = 0;
            int i = 0;
            while (i < select_list.GetCount())
            {
                ColumnDescriptor sl_col = select_list.GetAt(i).GetDescriptor();
                if (sl_col != null)
                {
                    ColumnInfo2 info = sl_col.GetColumnInfo();
                    if (info != null && info.ResolveText("implicit_item") != null)
                    {
                        num_hidden_items++;
                    }
                }
                i++;
            }
            if (num_hidden_items == select_list.GetCount())
            {
                return;
            }

            // stmt must be a CacheRequest for this cast, which is reached whenever at least one
            // item is not implicit.
            IQueryTracer qme1 = QueryExecutionModel.GetTracer((CacheRequest)stmt);
            for (i = 0; i < select_list.GetCount(); i++)
            {
                Expression2 sl_item = select_list.GetAt(i);
                ColumnDescriptor sl_col = sl_item.GetDescriptor();
                if (sl_col != null)
                {
                    ColumnInfo2 info = sl_col.GetColumnInfo();
                    if (info != null && info.ResolveText("implicit_item") != null)
                    {
                        Expression2 now_col_new = new ColumnAlias(sl_item.GetAlias(), new VariableExpression(SqlValue.CreateNull()), true);
                        now_col_new.SetDescriptor(sl_col);
                        // Removing and inserting at the same index keeps the count and positions,
                        // so the index loop stays valid.
                        select_list.RemoveAt(i);
                        select_list.InsertAt(i, now_col_new);
                        qme1.TraceMarkedText("Implicitly queried column replaced with NULL constant.", LogLevel.Info);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the parts of condition that match the Having clauses, maps them onto the new
        /// select lists and substitutes them; null gives null.
        /// </summary>
        public static PredicateNode RewriteCondition(IStateNode state, QueryPlanner stmt, PredicateNode condition, SelectQuery source,
            ExpressionList<Expression2> ss_select_list, ExpressionList<Expression2> nsq_select_list,
            PropertyDictionary<string, string> slicedAggrMap, ExpressionList<Expression2> output_cols)
        {
            if (condition == null)
                return null;

            ResultList<object> having_cols = stmt.GetClauses(ContextKey.Having);
            ExpressionList<Expression2> terms = new ExpressionList<Expression2>();
            StatementHandler.CollectMatches(condition, having_cols, terms, stmt, true);
            PropertyDictionary<Expression2, Expression2> map = QueryRewriter.BuildAliasMap(state, stmt, terms, source,
                ss_select_list, nsq_select_list, slicedAggrMap, output_cols);
            return SubstituteCondition(condition, map);
        }

        /// <summary>
        /// Requires a SELECT with exactly one source that has no WHERE. The outer clone drops
        /// WHERE, FROM, GROUP BY and sources but keeps ORDER BY, LIMIT and OFFSET. The inner keeps
        /// WHERE and GROUP BY and drops LIMIT, OFFSET, ORDER BY and HAVING.
        /// </summary>
        protected override ColumnSetNode CreateStatement(QueryPlanner stmt, IStateNode opt_ctx)
        {
            QueryNode tree = stmt.GetQueryTree();
            if (!(tree is SelectNode))
                return null;

            ExpressionList<SelectQuery> sources = ((SelectNode)tree).GetSources();
            if (!(sources != null && sources.GetCount() == 1 && !sources.GetAt(0).HasWhere()))
                return null;

            // Outer is cloned before inner is trimmed, so it still carries the clauses inner
            // loses.
            SelectNode inner = (SelectNode)tree.Clone();
            SelectNode outer = (SelectNode)inner.Clone();
            outer.SetWhere(null);
            outer.SetFrom(null);
            outer.SetGroupBy(new ExpressionList<Expression>(), inner.GetGroupingFlag());
            outer.SetSources(new ExpressionList<SelectQuery>());
            inner.SetLimit((Expression)null);
            inner.SetOffset(null);
            inner.SetOrderBy(new ExpressionList<OrderItem>());
            inner.SetHaving(null);

            ExpressionList<Expression2> nsq_select_list = inner.GetSelectList();
            ExpressionList<Expression2> select_list = new ExpressionList<Expression2>();
            using (ListEnumerator<Expression2> it = nsq_select_list.Enumerate())
            {
                while (it.MoveNext())
                {
                    Expression2 col = it.Current;
                    // Each outer item references an inner alias and is named and aliased by it.
                    select_list.Add(new ColumnReference(col.GetAlias(), col.GetAlias()));
                }
            }
            outer.SetSelectList(select_list);

            // HAVING is read here, before it is cleared on the outer below; its matched terms feed
            // the alias map, and the substituted result becomes the outer WHERE.
            PredicateNode having = outer.GetHaving();
            ResultList<object> having_cols = stmt.GetClauses(ContextKey.Having);
            ExpressionList<Expression2> terms = new ExpressionList<Expression2>();
            StatementHandler.CollectMatches(having, having_cols, terms, stmt, true);

            string alias = sources.GetAt(0).GetAlias();
            string name = sources.GetAt(0).GetName();
            SelectQuery source = SelectQuery.StartBuilder(name).WithQuery(inner).WithAlias(alias).Build();
            outer.SetFrom(source);

            PropertyDictionary<Expression2, Expression2> map = QueryRewriter.BuildAliasMap(opt_ctx, stmt, terms, source,
                select_list, nsq_select_list, null, new ExpressionList<Expression2>());
            inner.SetSelectList(nsq_select_list);
            PredicateNode new_where = SubstituteCondition(having, map);
            outer.SetWhere(new_where);
            outer.SetHaving(null);
            // Implicit items in the inner list become NULL constants only after the mapping is
            // done.
            ReplaceImplicitItems(nsq_select_list, opt_ctx);
            return outer;
        }
    }

    internal class OrderByRewriter : ProjectionRewriter
    {
        public OrderByRewriter(QueryPlanner stmt) : base(stmt)
        {
        }

        public override bool IsEmpty()
        {
            bool mergedGroupBy = false;
            return mergedGroupBy;
        }

        /// <summary>
        /// Matches by reference, or any OrderItem whose expression is == to this item's.
        /// </summary>
        private static bool IsSameItem(OrderItem item, object other)
        {
            if (other == item)
                return true;
            if (other is OrderItem)
                return ((OrderItem)other).GetExpression() == item.GetExpression();
            return false;
        }

        /// <summary>
        /// Keeps a pushed prefix in order_by and returns a full rewritten copy for the outer. An
        /// item stops pushing when it is found in the OrderBy clauses or CollectMatches fails, and
        /// pushing never resumes, so the pushed items form a prefix. Every item still adds its
        /// terms to the map. Example: [a, b, c] with c in the clauses gives num_pushed 2, trims
        /// order_by to [a, b] and returns [a', b', c'].
        /// </summary>
        public static ExpressionList<OrderItem> RebuildOrderItems(bool pushable, QueryPlanner stmt, IStateNode state,
            ExpressionList<OrderItem> order_by, SelectQuery source, ExpressionList<Expression2> ss_select_list,
            ExpressionList<Expression2> nsq_select_list, PropertyDictionary<string, string> slicedAggrMap,
            ExpressionList<Expression2> output_cols)
        {
            ExpressionList<OrderItem> new_order_by = new ExpressionList<OrderItem>();
            if (order_by == null || order_by.GetCount() == 0)
                return new_order_by;

            ResultList<object> order_by_cols = stmt.GetClauses(ContextKey.OrderBy);
            ExpressionList<Expression2> terms = new ExpressionList<Expression2>();
            int num_pushed = 0;
            using (ListEnumerator<OrderItem> it = order_by.Enumerate())
            {
                while (it.MoveNext())
                {
                    OrderItem item = it.Current;
                    // The loop ends at the first match, and once pushable is false no later item
                    // is checked.
                    for (int i = 0; pushable && i < order_by_cols.GetCount(); i++)
                    {
                        pushable = !IsSameItem(item, order_by_cols.GetAt(i));
                    }
                    if (!StatementHandler.CollectMatches(item.GetExpression(), order_by_cols, terms, stmt, true))
                        pushable = false;
                    if (pushable)
                        num_pushed++;
                }
            }

            PropertyDictionary<Expression2, Expression2> map = QueryRewriter.BuildAliasMap(state, stmt, terms, source,
                ss_select_list, nsq_select_list, slicedAggrMap, output_cols);
            int pos = 0;
            // Nothing pushed: every item goes to the result and order_by is emptied.
            if (num_pushed == 0)
            {
                using (ListEnumerator<OrderItem> it = order_by.Enumerate())
                {
                    while (it.MoveNext())
                    {
                        OrderItem item = it.Current;
                        Expression expr = QueryRewriter.SubstituteTerm(item.GetExpression(), map);
                        new_order_by.Add(new OrderItem(expr, item.IsDescending(), item.GetNullsOrder(), item.GetCollation()));
                    }
                }
                order_by.Clear();
            }
            else
            {
                string pushed_items = "";
                using (ListEnumerator<OrderItem> it = order_by.Enumerate())
                {
                    while (it.MoveNext())
                    {
                        OrderItem item = it.Current;
                        Expression expr = QueryRewriter.SubstituteTerm(item.GetExpression(), map);
                        new_order_by.Add(new OrderItem(expr, item.IsDescending(), item.GetNullsOrder(), item.GetCollation()));
                        if (pos < num_pushed)
                            pushed_items = pushed_items + pos + ",";
                        pos++;
                    }
                }
                // Stores the pushed positions as a comma-terminated list such as "0,1," in the
                // workspace, then trims order_by from the end down to num_pushed items.
                state.GetWorkspaceLayout().Put("__partially_pushed_order_by_items__", pushed_items);
                while (order_by.GetCount() > num_pushed)
                {
                    order_by.RemoveAt(order_by.GetCount() - 1);
                }
            }

            return new_order_by;
        }

        /// <summary>
        /// Same one-source, no-WHERE precondition. The outer drops WHERE, HAVING and GROUP BY, and
        /// the inner drops LIMIT and OFFSET. The select list is rewritten into fresh lists with no
        /// name map, then ORDER BY is split so its pushable prefix stays on the inner and the outer
        /// gets every item.
        /// </summary>
        protected override ColumnSetNode CreateStatement(QueryPlanner stmt, IStateNode opt_ctx)
        {
            QueryNode tree = stmt.GetQueryTree();
            if (!(tree is SelectNode))
                return null;

            ExpressionList<SelectQuery> sources = ((SelectNode)tree).GetSources();
            SelectQuery first = sources != null && sources.GetCount() > 0 ? sources.GetAt(0) : null;
            if (!(first != null && sources.GetCount() <= 1 && !first.HasWhere()))
                return null;

            SelectQuery table = tree.GetSourceQuery();
            object binding = stmt.GetParameter((IResultHolder)table);
            DerivedQueryBuilder outer = new DerivedQueryBuilder((SelectNode)tree);
            // Evaluates as (sliced BindingInfo) or TimeSpanSlicer; either gives an inner built
            // with the finalized flag and Aggregated output.
            DerivedQueryBuilder inner = binding is BindingInfo && ((BindingInfo)binding).IsSliced() || binding is TimeSpanSlicer
                ? new DerivedQueryBuilder((SelectNode)tree, true, DerivedQueryBuilder.OutputFlags.Aggregated)
                : new DerivedQueryBuilder((SelectNode)tree);
            inner.SetLimit((Expression)null);
            ((ColumnSetNode)inner).SetOffset(null);
            outer.SetWhere(null);
            outer.SetHaving(null);
            outer.SetGroupBy(new ExpressionList<Expression>(), inner.GetGroupingFlag());

            string name = tree.GetName();
            string alias = tree.GetSourceQuery().GetAlias();
            SelectQuery source = SelectQuery.StartBuilder(name).WithQuery(inner).WithAlias(alias).Build();
            outer.SetFrom(source);

            ExpressionList<Expression2> select_list = inner.GetSelectList();
            ExpressionList<Expression2> ss_select_list = new ExpressionList<Expression2>();
            outer.SetSelectList(ss_select_list);
            ExpressionList<Expression2> nsq_select_list = new ExpressionList<Expression2>();
            inner.SetSelectList(nsq_select_list);

            if (!QueryRewriter.RewriteAll(opt_ctx, stmt, select_list, source, ss_select_list, nsq_select_list,
                (PropertyDictionary<string, string>)null, outer.GetOutputColumns()))
                return null;

            // If the planner forbids pushing, no item stays on the inner ORDER BY.
            bool pushable = stmt.CanPushOrderBy(true);
            ExpressionList<OrderItem> order_by = RebuildOrderItems(pushable, stmt, opt_ctx, inner.GetOrderBy(), source,
                ss_select_list, nsq_select_list, null, outer.GetOutputColumns());
            outer.SetOrderBy(order_by);
            ProjectionRewriter.ReplaceImplicitItems(nsq_select_list, opt_ctx);
            return outer;
        }
    }

    internal class NestedQueryRewriter : OrderByRewriter
    {
        public NestedQueryRewriter(QueryPlanner stmt) : base(stmt)
        {
        }

        /// <summary>
        /// True when the call's own name is an aggregate function or any AliasedColumn argument
        /// contains one, searched recursively; arguments of other kinds are not looked into.
        /// </summary>
        private static bool ContainsAggregate(AliasedColumn call)
        {
            if (SelectBinder.IsAggregateFunction(((Expression2)call).GetName()))
                return true;

            using (ListEnumerator<Expression> it = call.GetArguments().Enumerate())
            {
                while (it.MoveNext())
                {
                    Expression arg = it.Current;
                    if (arg is AliasedColumn && ContainsAggregate((AliasedColumn)arg))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when no AliasedColumn item contains an aggregate; an empty list gives true.
        /// </summary>
        private static bool HasNoAggregates(ExpressionList<Expression2> select_list)
        {
            using (ListEnumerator<Expression2> it = select_list.Enumerate())
            {
                while (it.MoveNext())
                {
                    Expression2 col = it.Current;
                    if (col is AliasedColumn && ContainsAggregate((AliasedColumn)col))
                        return false;
                }
            }

            return true;
        }

        public override bool IsEmpty()
        {
            bool mergedGroupBy = false;
            return mergedGroupBy;
        }

        /// <summary>
        /// LIMIT is removed from the inner clone and passed to CreateNamedNode for the outer.
        /// OFFSET stays on the inner only when the Offset clause lookup is null, not merely empty;
        /// otherwise it moves to the outer too. Example: LIMIT 10 OFFSET 5 with a non-null lookup
        /// gives a bare inner and an outer with LIMIT 10 OFFSET 5.
        /// </summary>
        protected override ColumnSetNode CreateStatement(QueryPlanner stmt, IStateNode opt_ctx)
        {
            QueryNode tree = stmt.GetQueryTree();
            if (!(tree is SelectNode))
                return null;

            SelectNode inner = (SelectNode)stmt.GetQueryTree().Clone();
            Expression offset = inner.GetOffset();
            Expression limit = inner.GetLimit();
            bool keep_offset = offset != null && stmt.GetClauses(ContextKey.Offset) == null;
            inner.SetLimit((Expression)null);
            if (!keep_offset)
            {
                inner.SetOffset(null);
                SelectQuery table = tree.GetSourceQuery();
                object binding = stmt.GetParameter((IResultHolder)table);
                if (binding is BindingInfo && ((BindingInfo)binding).IsSliced())
                {
                    // Only a plain projection of a sliced table (no DISTINCT, OFFSET, GROUP BY,
                    // ORDER BY, filters or aggregates) gets the limit bound to the source as well,
                    // when a limit exists.
                    bool simple = !inner.IsDistinct() && offset == null
                        && (inner.GetGroupBy() == null || inner.GetGroupBy().GetCount() == 0)
                        && (inner.GetOrderBy() == null || inner.GetOrderBy().GetCount() == 0)
                        && (inner.GetWhere() == null && inner.GetHaving() == null)
                        && HasNoAggregates(inner.GetSelectList());
                    if (simple)
                    {
                        // The plain projection is wrapped in an Aggregated builder, and a clone of
                        // the limit is bound to its source query through opt_ctx.
                        inner = new DerivedQueryBuilder(inner, true, DerivedQueryBuilder.OutputFlags.Aggregated);
                        if (limit != null)
                        {
                            opt_ctx.BindResolved(inner.GetSourceQuery(), (Expression)limit.Clone());
                        }
                    }
                }
            }

            string name = StatementHandler.CreateUniqueName("NESTED_QUERY_mq1234567890");
            SelectNode outer = StatementHandler.CreateNamedNode(inner, name, limit);
            if (!keep_offset)
            {
                // The saved offset, possibly null, goes to the outer.
                outer.SetOffset(offset);
            }
            return outer;
        }
    }

    internal class OffsetRewriter : NestedQueryRewriter
    {
        public OffsetRewriter(QueryPlanner stmt) : base(stmt)
        {
        }

        /// <summary>
        /// Runs NestedQueryRewriter first. If the limit is a VariableExpression and the Limit
        /// clause lookup is null, the inner gets limit plus offset, so it returns enough rows for
        /// the outer OFFSET. Example: LIMIT 10 OFFSET 5 gives the inner LIMIT 15, while the outer
        /// keeps LIMIT 10 OFFSET 5. A limit value below 0 or an offset of 0 or less leaves the
        /// inner without a limit.
        /// </summary>
        protected override ColumnSetNode CreateStatement(QueryPlanner stmt, IStateNode opt_ctx)
        {
            SelectNode outer = (SelectNode)base.CreateStatement(stmt, opt_ctx);
            if (outer == null)
                return null;

            Expression limit = outer.GetLimit();
            bool push_limit = limit is VariableExpression && stmt.GetClauses(ContextKey.Limit) == null;
            if (push_limit)
            {
                int offset = outer.GetOffsetValue();
                int limit_value = outer.GetLimitValue();
                if (limit_value > -1 && offset > 0)
                {
                    limit_value += offset;
                    VariableExpression new_limit = new VariableExpression(new SqlValue(11, limit_value, (FormatOptions)null));
                    SelectNode inner = (SelectNode)outer.GetSourceQuery().GetNestedSource();
                    inner.SetLimit((Expression)new_limit);
                }
            }

            return outer;
        }
    }
}

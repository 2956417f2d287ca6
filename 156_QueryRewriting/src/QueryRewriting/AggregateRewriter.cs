/*
 * Rewrites a single-source SELECT whose sliced-aggregate clauses all match
 * SqlQueryValidator.SecondaryLock into an outer aggregating query over a derived inner query, and
 * hands other SELECTs to FlatteningRewriter. CreateStatement checks the statement's shape and
 * calls BuildAggregateQuery once in sliced mode. When HAVING or ORDER BY is present it calls it
 * again in plain mode over that result, then keeps only output columns under one alias prefix.
 * BuildAggregateQuery leaves select-list, ORDER BY and HAVING rewriting to QueryRewriter,
 * OrderByRewriter and ProjectionRewriter, which share the new outer and inner select lists. A
 * finalized rewrite whose nested source has a WHERE stores a SlicedAggregate workspace entry,
 * which HasNoSlicedAggregate looks up.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    /// This class takes care of queries involving certain aggregate queries and adds
    /// subqueries to the appropriate locations.
    /// </summary>
    internal class AggregateRewriter : FlatteningRewriter
    {
        /// <summary>
        /// Filled only in the static constructor and then passed as the aggregate-name map in
        /// sliced mode; AVG and any other name have no entry.
        /// </summary>
        private static PropertyDictionary<string, string> slicedAggrMap;

        static AggregateRewriter()
        {
            slicedAggrMap = new PropertyDictionary<string, string>();
            // COUNT pairs with SUM, while SUM, MIN and MAX pair with themselves.
            slicedAggrMap.Put("COUNT", "SUM");
            slicedAggrMap.Put("SUM", "SUM");
            slicedAggrMap.Put("MIN", "MIN");
            slicedAggrMap.Put("MAX", "MAX");
        }

        public AggregateRewriter(QueryPlanner stmt) : base(stmt)
        {
        }

        public override bool IsEmpty()
        {
            bool mergedGroupBy = false;
            return mergedGroupBy;
        }

        /// <summary>
        /// True only when the SlicedAggregates list has at least one entry and every entry is the
        /// same object as SqlQueryValidator.SecondaryLock (!= on object compares references); null,
        /// empty or any other entry gives false.
        /// </summary>
        private static bool IsSlicedAggregation(QueryPlanner stmt)
        {
            ResultList<object> sliced_cols = stmt.GetClauses(ContextKey.SlicedAggregates);
            if (sliced_cols == null || sliced_cols.GetCount() == 0)
                return false;

            using (RowEnumerator<object> it = sliced_cols.Enumerate())
            {
                while (it.MoveNext())
                {
                    if (it.Current != SqlQueryValidator.SecondaryLock)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when the root's workspace layout has a SlicedAggregate entry, which
        /// CreateStatement stores for finalized rewrites.
        /// </summary>
        public static bool HasNoSlicedAggregate(IWriterCursor sstmt)
        {
            bool slicedAgg = sstmt.GetRoot().GetWorkspaceLayout().Lookup("SlicedAggregate") != null;
            return slicedAgg;
        }

        /// <summary>
        /// Requires sliced aggregation and no GROUP BY. Each aggregate must then be the right side
        /// of a binding key whose value is a BindingInfo, or a ProcedureCall compared in WHERE by
        /// an expression whose left side is an ArgumentHolder. The first aggregate meeting neither
        /// gives false, and an empty list gives true.
        /// </summary>
        public static bool CanRewriteAggregate(QueryPlanner stmt)
        {
            if (!IsSlicedAggregation(stmt))
                return false;

            ResultList<object> group_by_cols = stmt.GetClauses(ContextKey.GroupBy);
            if (group_by_cols != null && group_by_cols.GetCount() > 0)
                return false;

            PropertyDictionary<object, object> bindings = stmt.GetBindings();
            bool has_bindings = bindings != null && bindings.GetCount() > 0;
            QueryNode tree = stmt.GetQueryTree();
            ResultList<object> aggregates = stmt.GetClauses(ContextKey.Aggregates);
            using (RowEnumerator<object> it = aggregates.Enumerate())
            {
                while (it.MoveNext())
                {
                    object aggregate = it.Current;
                    object binding = null;
                    if (has_bindings)
                    {
                        // Linear scan per aggregate; the first BinaryExpression key whose right
                        // side is this aggregate wins, and later matches are ignored.
                        foreach (object key in bindings.GetKeys())
                        {
                            if (key is BinaryExpression && ((BinaryExpression)key).GetRight() == aggregate)
                            {
                                binding = bindings.Get(key);
                                break;
                            }
                        }
                    }

                    // No matching key, or a binding of another type, falls through to the WHERE
                    // check.
                    if (binding is BindingInfo)
                        continue;

                    if (aggregate is ProcedureCall)
                    {
                        BinaryExpression comparison = FindComparison(tree.GetWhere(), (Expression)aggregate);
                        if (comparison != null && comparison.GetLeft() is ArgumentHolder)
                            continue;
                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Depth-first, left before right, through nested LogicalConditions only; any other node
        /// kind ends that branch with null, so comparisons inside other expression kinds aren't
        /// found.
        /// </summary>
        private static BinaryExpression FindComparison(Expression node, Expression target)
        {
            if (node is LogicalCondition)
            {
                LogicalCondition condition = (LogicalCondition)node;
                BinaryExpression found = FindComparison(condition.GetLeft(), target);
                if (found != null)
                    return found;
                return FindComparison(condition.GetRight(), target);
            }

            if (node is BinaryExpression && ((BinaryExpression)node).GetRight() == target)
                return (BinaryExpression)node;

            return null;
        }

        /// <summary>
        /// Only a LogicalCondition or BinaryExpression root is walked; a null or other root is left
        /// as it is.
        /// </summary>
        private static void MarkPseudoColumns(PredicateNode condition)
        {
            if (condition == null)
                return;

            if (condition is LogicalCondition)
            {
                LogicalCondition logical = (LogicalCondition)condition;
                MarkPseudoColumn(logical.GetLeft());
                MarkPseudoColumn(logical.GetRight());
            }
            else if (condition is BinaryExpression)
            {
                BinaryExpression comparison = (BinaryExpression)condition;
                MarkPseudoColumn(comparison.GetLeft());
                MarkPseudoColumn(comparison.GetRight());
            }
        }

        /// <summary>
        /// Tags every ColumnReference reached through logical, comparison, binary-operator and
        /// argument-holder nodes; other node kinds stop the descent.
        /// </summary>
        private static void MarkPseudoColumn(Expression node)
        {
            if (node == null)
                return;

            if (node is ColumnReference)
            {
                ColumnReference column = (ColumnReference)node;
                ColumnDescriptor descriptor = column.GetDescriptor();
                // Missing descriptor or column info is created here, with the info seeded from the
                // column's name and alias, so even unresolved columns carry the tag.
                if (descriptor == null)
                {
                    descriptor = new ColumnDescriptor(null);
                }
                ColumnInfo2 info = descriptor.GetColumnInfo();
                if (info == null)
                {
                    info = new ColumnInfo2(column.GetName(), column.GetAlias());
                }
                // A one-entry property table with IsVirtualPseudoColumn set to true is combined
                // with the info, and the descriptor is reattached, which matters when it was just
                // created.
                PropertyDictionary<string, string> properties = new PropertyDictionary<string, string>();
                properties.Put("IsVirtualPseudoColumn", "true");
                descriptor.SetColumnInfo(ColumnInfo2.WithProperties(info, (System.Collections.Hashtable)properties));
                column.SetDescriptor(descriptor);
            }
            else if (node is LogicalCondition)
            {
                LogicalCondition logical = (LogicalCondition)node;
                MarkPseudoColumn(logical.GetLeft());
                MarkPseudoColumn(logical.GetRight());
            }
            else if (node is BinaryExpression)
            {
                BinaryExpression comparison = (BinaryExpression)node;
                MarkPseudoColumn(comparison.GetLeft());
                MarkPseudoColumn(comparison.GetRight());
            }
            else if (node is BinaryOperator)
            {
                BinaryOperator op = (BinaryOperator)node;
                MarkPseudoColumn(op.GetLeftOperand());
                MarkPseudoColumn(op.GetRightOperand());
            }
            else if (node is ArgumentHolder)
            {
                Expression[] args = ((ArgumentHolder)node).GetArguments();
                for (int i = 0; i < args.Length; i++)
                {
                    MarkPseudoColumn(args[i]);
                }
            }
        }

        /// <summary>
        /// Builds an outer and an inner query from sstmt. The inner keeps FROM, WHERE and GROUP BY
        /// but loses LIMIT, OFFSET and HAVING; the outer reads from the inner, loses WHERE and
        /// HAVING, and groups only in sliced mode. The outer always uses Aggregated output; the
        /// inner uses Aggregated when finalized or when keep_output is false, and None otherwise.
        /// Returns null when the select-list rewrite fails.
        /// </summary>
        private static DerivedQueryBuilder BuildAggregateQuery(QueryPlanner stmt, IStateNode state, SelectNode sstmt, bool sliced_aggregation, bool keep_output, bool finalized)
        {
            PredicateNode having = sstmt.GetHaving();
            DerivedQueryBuilder outer = new DerivedQueryBuilder(sstmt, false, DerivedQueryBuilder.OutputFlags.Aggregated);
            DerivedQueryBuilder inner = new DerivedQueryBuilder(sstmt, finalized,
                finalized ? DerivedQueryBuilder.OutputFlags.Aggregated
                    : keep_output ? DerivedQueryBuilder.OutputFlags.None : DerivedQueryBuilder.OutputFlags.Aggregated);
            inner.SetLimit((Expression)null);
            ((ColumnSetNode)inner).SetOffset(null);
            inner.SetHaving(null);
            outer.SetWhere(null);
            outer.SetHaving(null);

            string name = ((QueryNode)sstmt).GetName();
            string alias = sstmt.GetSourceQuery().GetAlias();
            SelectQuery source = SelectQuery.StartBuilder(name).WithQuery(inner).WithAlias(alias).Build();
            outer.SetFrom(source);

            // The inner's original select list is saved, then both queries get fresh empty lists
            // that RewriteAll and the ORDER BY, GROUP BY and HAVING steps below work on.
            ExpressionList<Expression2> select_list = inner.GetSelectList();
            ExpressionList<Expression2> ss_select_list = new ExpressionList<Expression2>();
            outer.SetSelectList(ss_select_list);
            ExpressionList<Expression2> nsq_select_list = new ExpressionList<Expression2>();
            inner.SetSelectList(nsq_select_list);

            PropertyDictionary<string, string> aggr_map = sliced_aggregation ? slicedAggrMap : null;
            if (!QueryRewriter.RewriteAll(state, stmt, select_list, source, ss_select_list, nsq_select_list, aggr_map, outer.GetOutputColumns()))
                return null;

            // With pushable false, RebuildOrderItems pushes nothing: every item is substituted
            // into the outer ORDER BY and the list it was given is cleared.
            ExpressionList<OrderItem> order_by = OrderByRewriter.RebuildOrderItems(false, stmt, state, inner.GetOrderBy(), source,
                ss_select_list, nsq_select_list, aggr_map, outer.GetOutputColumns());
            outer.SetOrderBy(order_by);

            // Each Expression2 grouping key must come from the inner query. A key whose name
            // equals an inner item's alias is kept. Otherwise it is cloned into the inner list,
            // unless that list has a * item, and the outer groups by a reference to its alias.
            // Example: inner [x AS total] with GROUP BY region appends region to the inner list.
            if (sliced_aggregation)
            {
                ExpressionList<Expression> group_by = inner.GetGroupBy();
                ExpressionList<Expression> new_group_by = new ExpressionList<Expression>();
                using (ListEnumerator<Expression> it = group_by.Enumerate())
                {
                    while (it.MoveNext())
                    {
                        Expression item = it.Current;
                        if (!(item is Expression2))
                        {
                            new_group_by.Add(item);
                            continue;
                        }

                        Expression2 column = (Expression2)item;
                        bool selected = false;
                        bool has_star = false;
                        // One pass sets both flags, and each flag stays set once true.
                        using (ListEnumerator<Expression2> cols = nsq_select_list.Enumerate())
                        {
                            while (cols.MoveNext())
                            {
                                Expression2 col = cols.Current;
                                if (!selected && StringUtil.NamesEqual(col.GetAlias(), column.GetName()))
                                    selected = true;
                                if (!has_star && StringUtil.NamesEqual(col.GetName(), "*"))
                                    has_star = true;
                            }
                        }

                        if (selected)
                        {
                            new_group_by.Add(column);
                        }
                        else
                        {
                            if (!has_star)
                                nsq_select_list.Add((Expression2)column.Clone());
                            new_group_by.Add(new ColumnReference(column.GetAlias()));
                        }
                    }
                }
                outer.SetGroupBy(new_group_by, inner.GetGroupingFlag());
            }
            else
            {
                outer.SetGroupBy(new ExpressionList<Expression>(), false);
            }

            if (having == null)
                return outer;

            // In sliced mode the outer groups, so the rewritten condition stays HAVING; in the
            // plain pass the outer has an empty GROUP BY, so it becomes a WHERE over the derived
            // rows.
            PredicateNode new_having = ProjectionRewriter.RewriteCondition(state, stmt, having, source,
                ss_select_list, nsq_select_list, aggr_map, outer.GetOutputColumns());
            if (sliced_aggregation)
                outer.SetHaving(new_having);
            else
                outer.SetWhere(new_having);
            return outer;
        }

        /// <summary>
        /// Returns null for a non-SELECT tree, for a tree that is already a DerivedQueryBuilder, or
        /// when a build fails; non-sliced statements go to the flattening base.
        /// </summary>
        protected override ColumnSetNode CreateStatement(QueryPlanner stmt, IStateNode opt_ctx)
        {
            QueryNode tree = stmt.GetQueryTree();
            if (!(tree is SelectNode))
                return null;
            if (tree is DerivedQueryBuilder)
                return null;
            if (!IsSlicedAggregation(stmt))
                return base.CreateStatement(stmt, opt_ctx);

            bool finalized = stmt.IsFinalized();
            ExpressionList<SelectQuery> sources = ((SelectNode)tree).GetSources();
            SelectQuery first = sources != null && sources.GetCount() > 0 ? sources.GetAt(0) : null;
            // Exactly one source, with no WHERE of its own, is required.
            if (!(first != null && sources.GetCount() <= 1 && !first.HasWhere()))
                return null;

            DerivedQueryBuilder aggregate_query = BuildAggregateQuery(stmt, opt_ctx, (SelectNode)tree, true, true, finalized);
            if (aggregate_query == null)
                return null;

            // The plain second pass wraps the sliced result, so HAVING turns into an outer WHERE
            // and ORDER BY is applied over the aggregated rows.
            if (((SelectNode)tree).GetHaving() != null || ((SelectNode)tree).GetOrderBy().GetCount() > 0)
            {
                aggregate_query = BuildAggregateQuery(stmt, opt_ctx, aggregate_query, false, false, false);
                if (aggregate_query == null)
                    return null;
            }

            // Only output columns whose alias starts with this fixed prefix survive; the list is
            // cleared and refilled with them in their original order.
            ExpressionList<Expression2> hidden_cols = new ExpressionList<Expression2>();
            using (ListEnumerator<Expression2> it = aggregate_query.GetOutputColumns().Enumerate())
            {
                while (it.MoveNext())
                {
                    Expression2 col = it.Current;
                    if (col.GetAlias() != null && col.GetAlias().StartsWith("HPC0123456789"))
                        hidden_cols.Add(col);
                }
            }
            aggregate_query.GetOutputColumns().Clear();
            aggregate_query.GetOutputColumns().AddAll((ICollection<Expression2>)hidden_cols);

            // For a finalized statement, a WHERE on the nested source stores the SlicedAggregate
            // entry and tags the columns in that WHERE.
            if (finalized)
            {
                PredicateNode where_cond = aggregate_query.GetSourceQuery() != null && aggregate_query.GetSourceQuery().GetNestedSource() != null
                    ? aggregate_query.GetSourceQuery().GetNestedSource().GetWhere()
                    : null;
                if (where_cond != null)
                {
                    opt_ctx.GetWorkspaceLayout().Put("SlicedAggregate", true);
                    MarkPseudoColumns(where_cond);
                }
            }

            return aggregate_query;
        }
    }
}

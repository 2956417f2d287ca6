/*
 * Flattens derived tables into the query that selects from them. For each plain block, nested
 * queries are normalized first through ErrorCollectingVisitor, and then the block's lists and
 * conditions are copied into a NormalizationState. A subquery used as the primary field, and each
 * joined subquery that cannot be optimized, is checked by EnsureSupported and merged by
 * MergeSubquery. MergeSubquery rewrites outer references through TargetColumnRewriter and
 * AggregateRewriter2 and appends the inner query's parts. The join chain is rebuilt around the
 * merged field, and the state is written back into the block at the end.
 */
using System;
namespace QueryEngine
{
internal sealed class QueryNormalizer : ChainedVisitor
{
	public QueryNormalizer(ChainedVisitor b, System.Collections.Generic.IList<System.Exception> c):base(b, c)
	{
	}

    public override void Visit(IQueryNode b, Context c)
    {
        bool x = b is ColumnSource;
        if (x)
        {
            x = b is WrappedQuery;
            if (x)
            {
                Visit(((WrappedQuery)b).GetInnerQuery(), c);
                Visit(((WrappedQuery)b).GetRightQuery(), c);
            }
            else
            {
                ColumnSource query = (ColumnSource)b;
                ErrorCollectingVisitor collector = new ErrorCollectingVisitor(this, Errors, c);
                query.Accept(collector);
                // Blocks with no primary field, or whose primary field has a sort spec, are only
                // visited for their nested queries.
                QueryField primary = query.GetPrimaryField();
                if (null != primary && null == primary.GetSortSpec())
                {
                    QueryNormalizer.NormalizationState state = QueryNormalizer.NormalizationState.FromSelect((QueryBlock)query);
                    if (primary.HasNestedQuery())
                    {
                        // This call is not inside a try, so an unsupported primary subquery stops
                        // the processing of this block and the exception propagates out of Visit.
                        EnsureSupported(query, primary.GetNestedQuery());

                        // MergeSubquery reads the parts of the inner primary field, so an inner
                        // query without one is first given a field named NO_TABLE_QUERY_TABLE.
                        if (null == primary.GetNestedQuery().GetPrimaryField())
                        {
                            primary.GetNestedQuery().SetPrimaryField(new QueryField("NO_TABLE_QUERY_TABLE"));
                        }

                        QueryField merged = MergeSubquery(state, primary.GetNestedQuery(), primary.GetAlias());
                        // The merged field comes back without the outer join chain, so the chain
                        // is appended again. Each join condition is then rewritten so that
                        // references to the subquery alias resolve to the inner expressions.
                        if (primary.HasTableRef())
                        {
                            TargetColumnRewriter rewriter = new TargetColumnRewriter(new QueryField(primary.GetNestedQuery(), primary.GetAlias()));
                            primary = TreeRewriter.AppendJoin(merged, primary.GetTableRef().GetTarget(), primary.GetTableRef().GetJoinType(),
                                       primary.GetTableRef().IsOuter(), primary.GetTableRef().IsNatural(), primary.GetTableRef().GetCondition());
                            // current follows the original chain of targets while primary is
                            // replaced join by join; the loop ends at the first target without a
                            // table reference.
                            for (QueryField current = primary; current.HasTableRef(); )
                            {
                                Binding join = current.GetTableRef();
                                Expression condition = (Expression)TreeRewriter.ReplaceSubtree(join.GetCondition(), null, rewriter);
                                Binding replacement = new Binding(join.GetJoinType(), join.GetTarget(), condition, join.IsNatural(), join.IsOuter());
                                primary = TreeRewriter.ReplaceJoin(primary, join, replacement);
                                current = join.GetTarget();
                            }
                        }
                        else
                        {
                            primary = merged;
                        }
                    }
                    // Walks the joins of the rebuilt chain. current advances before the checks, so
                    // the continue after a recorded failure moves on to the next join instead of
                    // repeating the same one.
                    for (QueryField current = primary; current.HasTableRef(); )
                    {
                        Binding join = current.GetTableRef();
                        current = join.GetTarget();
                        if (current.HasNestedQuery())
                        {
                            // Only joined subqueries that cannot be optimized are merged. A
                            // rejected one has its error recorded and stays in place as a derived
                            // table.
                            if (!join.GetTarget().GetNestedQuery().CanOptimize())
                            {
                                try
                                {
                                    EnsureSupported(query, join.GetTarget().GetNestedQuery());
                                }
                                catch (System.Exception error)
                                {
                                    Errors.Add(error);
                                    continue;
                                }
                                QueryField merged = MergeSubquery(state, current.GetNestedQuery(), join.GetTarget().GetAlias());
                                QueryField target = merged;
                                // Joins hanging off the subquery's field are carried over to the
                                // merged field. The join that pointed at the subquery now points
                                // at the merged field, with its condition rewritten against the
                                // inner select list.
                                if (current.HasTableRef())
                                {
                                    target = TreeRewriter.AppendJoin(target, current.GetTableRef().GetTarget(),
                                               current.GetTableRef().GetJoinType(), current.GetTableRef().IsOuter(),
                                               current.GetTableRef().IsNatural(), current.GetTableRef().GetCondition());
                                }
                                Expression condition = (Expression)TreeRewriter.ReplaceSubtree(join.GetCondition(), null, new TargetColumnRewriter(new QueryField(current.GetNestedQuery(), current.GetAlias())));
                                Binding replacement = new Binding(join.GetJoinType(), target, condition, join.IsNatural(), join.IsOuter());
                                primary = TreeRewriter.ReplaceJoin(primary, join, replacement);
                            }
                        }
					}
					// Everything gathered in the state, including conditions combined during
					// merges, replaces the block's own values; SetJoins is also told whether the
					// block aggregates.
					query.SetPrimaryField(primary);
                    query.SetTableSources(state.Columns);
                    ((QueryBlock)query).SetWhereCondition(state.Grouping);
                    query.SetHavingCondition(state.Filter);
                    query.SetSelectItems(state.Sources);
                    ((QueryBlock)query).SetJoins(state.Expressions, query.IsAggregate());
                    query.SetSortKey(state.SortKey);
                    query.SetLimitKey(state.LimitKey);
                }
            }
        }
    }

	/// <summary>
	/// Folds inner query c, known to the outer query as alias d, into state b and returns the field
	/// the outer query should use in its place. Outer parts are rewritten with TargetColumnRewriter
	/// and inner parts with AggregateRewriter2. Inner list items are appended after the outer ones.
	/// </summary>
	private QueryField MergeSubquery(QueryNormalizer.NormalizationState b, ColumnSource c, string d)
	{
        // When QueryShapeChecker finds a matching item among the inner sources, the outer Filter
        // is ANDed into Grouping and cleared, so it is not combined with the inner Filter below.
        bool matching = QueryShapeChecker.HasMatchingItem(c.GetTableSources());
        if (matching)
        {
            b.Grouping = (Expression)(TreeRewriter.CombineWithAnd(b.Grouping, b.Filter));
            b.Filter = null;
		}

		int count = b.Columns.Size();

        TargetColumnRewriter rewriter = new TargetColumnRewriter(new QueryField(c, d));
        for (int index = 0; index < count; index++)
		{
            ColumnBase column = b.Columns.ItemAt(index);
            // Only projections that are unqualified or qualified with d are rewritten; projections
            // on other joined tables stay as they are.
            if (column is ColumnProjection && (column.GetTable() == null || StringUtil.AreEqual(column.GetTable().GetAlias(), d)))
            {
				ColumnBase replaced = (ColumnBase)(TreeRewriter.ReplaceSubtree(column, null, rewriter));
				b.Columns.SetItemAt(index, replaced);
			}
		}

        AggregateRewriter2 aggregateRewriter = new AggregateRewriter2(new QueryField(c, d));
        b.Filter = (Expression)(TreeRewriter.ReplaceSubtree(b.Filter, null, rewriter));
        // The outer Filter is rewritten against the inner select list before the inner having
        // condition, qualified through AggregateRewriter2, is ANDed on. Grouping is built the same
        // way from the inner where condition, which is added without any rewriting.
        b.Filter = (Expression)(TreeRewriter.CombineWithAnd(b.Filter, TreeRewriter.ReplaceSubtree(c.GetHavingCondition(), null, aggregateRewriter)));
        b.Grouping = (Expression)(TreeRewriter.ReplaceSubtree(b.Grouping, null, rewriter));
        b.Grouping = (Expression)(TreeRewriter.CombineWithAnd(b.Grouping, ((QueryBlock)c).GetWhereCondition()));

        ColumnList<OrderItem> items = b.Sources;
        for (int index = 0; index < items.Size(); index++)
        {
            OrderItem item = items.ItemAt(index);
            ExpressionBase expression = item.GetExpression();
            if (expression is ResultColumn)
            {
                ColumnBase replaced = (ColumnBase)TreeRewriter.ReplaceSubtree(expression, null, rewriter);
                // Reference comparison shows whether the rewriter changed anything, so unchanged
                // items keep their OrderItem object. A replacement with an explicit alias is
                // rebuilt under the same name with a false flag.
                if (replaced != expression)
                {
                    if (replaced.HasExplicitAlias())
                    {
                        replaced = (ColumnBase)new ExpressionBuilder().WithOperand(replaced).WithExplicitAlias(replaced.GetName(), false).Build();
                    }
                    item = new OrderItem(replaced, item.GetDirection(), item.GetNullsOrder(), item.GetCollation());
                    items.SetItemAt(index, item);
                }
            }
        }
        // Inner items follow the outer ones: with outer items p and q and inner item r, the list
        // becomes p, q, r.
        ColumnList<OrderItem> innerItems = c.GetSelectItems();
        for (int index = 0; index < innerItems.Size(); index++)
        {
            OrderItem item = innerItems.ItemAt(index);
            ExpressionBase replaced = TreeRewriter.ReplaceSubtree(item.GetExpression(), null, aggregateRewriter);
            if (replaced != item.GetExpression())
            {
                item = new OrderItem(replaced, item.GetDirection(), item.GetNullsOrder(), item.GetCollation());
            }
            b.Sources.Add(item);
        }
        // we have to ensure that the columns are correct as well.
        ColumnList<ExpressionBase> expressions = b.Expressions;
        for (int index = 0; index < expressions.Size(); index++)
        {
            ExpressionBase expression = expressions.ItemAt(index);
            ExpressionBase replaced = TreeRewriter.ReplaceSubtree(expression, null, rewriter);
            if (replaced != expression)
            {
                if (replaced is ColumnBase && ((ColumnBase)replaced).HasExplicitAlias())
                {
                    b.Expressions.SetItemAt(index, new ExpressionBuilder().WithOperand(replaced).WithExplicitAlias(((ColumnBase)replaced).GetName(), false).Build());
                }
                else
                {
                    b.Expressions.SetItemAt(index, replaced);
                }
            }
        }
        using (ItemSequence<ExpressionBase> joins = c.GetJoinList().Enumerate())
        {
            while (joins.MoveNext())
            {
                b.Expressions.Add(TreeRewriter.ReplaceSubtree(joins.Current, null, aggregateRewriter));
            }
        }
        // Inner sort and limit keys take precedence over outer ones; EnsureSupported has already
        // rejected the case where both queries carry a sort or limit key.
        if (c.GetSortKey() != null)
		{
			b.SortKey = c.GetSortKey();
		}
		if (c.GetLimitKey() != null)
		{
			b.LimitKey = c.GetLimitKey();
		}

        QueryField result;
        // With index items, the inner primary field is returned unchanged, alias included.
        // Otherwise a copy is made under alias d with a null table reference, which is why callers
        // append the outer join chain again.
        if (c.GetIndexItems().Size() > 0)
        {
            result = c.GetPrimaryField();
        }
        else
        {
            result = new QueryField(c.GetPrimaryField().GetSchemaName(), c.GetPrimaryField().GetTableName(), c.GetPrimaryField().GetColumnName(), d, null, c.GetPrimaryField().GetParentField(), c.GetPrimaryField().GetNestedQuery(), c.GetPrimaryField().GetGroupSpec(), c.GetPrimaryField().GetAggregateSpec(), c.GetPrimaryField().GetSortSpec());
        }
        return result;
	}

	/// <summary>
	/// Returns false for a wrapped inner query. For a block, all three conditions must hold. The
	/// outer query has no index items or the inner block has neither a where nor a having
	/// condition; no FromItem is among the inner sources; and no inner source uses an alias defined
	/// in the same list while the outer query has joins. Inner sources a AS x and x + 1 with one
	/// outer join therefore give false.
	/// </summary>
	private static bool CanMerge(ColumnSource b, ColumnSource c)
	{
		bool result;
        bool notWrapped = !(c is WrappedQuery);
        if (notWrapped)
        {
			QueryBlock block = (QueryBlock)c;
            bool hasFromItem = false;
            using (ItemSequence<ColumnBase> items = block.GetTableSources().Enumerate())
            {
                while (items.MoveNext())
                {
                    ColumnBase item = items.Current;
                    if (item is FromItem)
                    {
                        hasFromItem = true;
                        break;
                    }
                }
            }
            bool aliasReferenced = HasAliasReference(c.GetTableSources()) && b.GetJoinList().Size() > 0;

            result = (b.GetIndexItems().Size() <= 0 || block.GetHavingCondition() == null && block.GetWhereCondition() == null) && !hasFromItem && !aliasReferenced;
        }
        else
        {
            result = false;
        }
        return result;
	}

	/// <summary>
	/// True as soon as one RoutineReference in the list has non-null options.
	/// </summary>
	private static bool HasRoutineWithOptions(ColumnList<ColumnBase> b)
	{
        using (ItemSequence<ColumnBase> items = b.Enumerate())
        {
            while (items.MoveNext())
            {
                ColumnBase item = items.Current;
                if (item is RoutineReference && ((RoutineReference)item).GetOptions() != null)
                {
                    return true;
                }
            }
        }
        return false;
	}

    /// <summary>
    /// Throws the normalization error, naming outer query b, unless every condition below holds for
    /// merging inner query c; otherwise it returns without effect.
    /// </summary>
    private static void EnsureSupported(ColumnSource b, ColumnSource c)
    {
        bool isBlock = c is QueryBlock;
        bool simpleHaving = (b.GetHavingCondition() == null || b.GetHavingCondition() is ParentRef);
        bool noIndexItems = (0 == c.GetIndexItems().Size());
        bool noJoins = !b.GetPrimaryField().HasTableRef();

        // Index items on the inner query are tolerated only when the outer primary field has no
        // joins.
        bool flatShape = noIndexItems || noJoins;

        bool outerSimple = !QueryShapeChecker.HasMatchingItem(b.GetTableSources()) && (0 == b.GetJoinList().Size());
        bool innerSimple = !QueryShapeChecker.HasMatchingItem(c.GetTableSources()) && (0 == c.GetJoinList().Size());
        bool noRoutineOptions = !HasRoutineWithOptions(c.GetTableSources());
        // An expandable inner query passes only when it cannot be optimized and has exactly one
        // source.
        bool expandable = !c.IsExpandable() || (c.IsExpandable() && !c.CanOptimize() && c.GetTableSources().Size() == 1);

        bool validJoinState = false;
        bool singleField = true;
        if (c is QueryBlock)
        {
            singleField = ((QueryBlock)c).GetFieldList().Size() <= 1;
        }
        // Both sides simple passes. A simple outer side with a complex inner side passes only
        // without outer joins and with a null or ParentRef having condition. A complex outer side
        // passes only with a simple inner side.
        if (outerSimple && innerSimple)
        {
            validJoinState = true;
		}
		else
        {
            if (outerSimple)
            {
                if (noJoins && simpleHaving)
                {
					validJoinState = true;
				}
			}
            else
            {
                if (innerSimple)
                {
                    validJoinState = true;
                }
            }
		}
        bool innerLimited = c.GetSortKey() != null || c.GetLimitKey() != null;
        bool bothLimited = (b.GetLimitKey() != null || b.GetSortKey() != null) && (c.GetLimitKey() != null || c.GetSortKey() != null);
        // An inner sort or limit key is rejected when the outer query can be optimized or is not
        // simple, and bothLimited rejects sort or limit keys on both sides.
        bool limitConflict = innerLimited && (b.CanOptimize() || !outerSimple);
        bool distinct = c.IsDistinct();
        // With an inner primary field this is true. Without one, it is true only when the outer
        // side has no joins, is simple and has a null or ParentRef having condition.
        bool hasPrimary = c.GetPrimaryField() != null || (c.GetPrimaryField() != null || !noJoins || !outerSimple ? false : simpleHaving);
        // Select items may come from one side only: at least one of the two lists must be null or
        // empty.
        bool selectItemsFree = (b.GetSelectItems() == null || b.GetSelectItems().Size() == 0) || (c.GetSelectItems() == null || c.GetSelectItems().Size() == 0);
        if (!CanMerge(b, c) || !isBlock || !flatShape || !validJoinState || bothLimited || !singleField || limitConflict || distinct || !expandable || !hasPrimary || !noRoutineOptions || !selectItemsFree)
        {
            string title = "Normalization No Support Exception";
            string message = "Normalization is not supported for the SQL statement '{0}'.";
            object[] arguments = new object[] { b.ToString() };
            throw ErrorFactory2.Create(title, message, arguments);
        }
    }

    /// <summary>
    /// Collects the names of explicitly aliased items, then reports whether any item refers to one
    /// of those names.
    /// </summary>
    private static bool HasAliasReference(ColumnList<ColumnBase> b)
	{
        TypedList<string> aliases = new TypedList<string>();
        using (ItemSequence<ColumnBase> items = b.Enumerate())
        {
			while (items.MoveNext())
			{
                ColumnBase item = items.Current;
                if (item.HasExplicitAlias())
                {
                    aliases.Add(item.GetName());
				}
			}
		}
        using (ItemSequence<ColumnBase> items = b.Enumerate())
        {
            while (items.MoveNext())
            {
                ColumnBase item = items.Current;
                if (ReferencesAlias(aliases, item))
                {
                    return true;
                }
            }
        }
        return false;
	}

    /// <summary>
    /// Searches routine arguments and both sides of binary and leaf expressions. A ResultColumn
    /// matches when it has no explicit alias and its name equals a collected alias; other node
    /// kinds do not match.
    /// </summary>
    private static bool ReferencesAlias(TypedList<string> b, ExpressionBase c)
    {
        if (c is RoutineReference)
        {
            ColumnList<ExpressionBase> arguments = ((RoutineReference)c).GetArguments();
            using (ItemSequence<ExpressionBase> items = arguments.Enumerate())
            {
                while (items.MoveNext())
                {
                    if (ReferencesAlias(b, items.Current))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        if (c is BinaryExpression)
        {
            if (ReferencesAlias(b, ((BinaryExpression)c).GetLeft()))
            {
                return true;
            }
            return ReferencesAlias(b, ((BinaryExpression)c).GetRight());
        }
        if (c is LeafExpression)
        {
            if (ReferencesAlias(b, ((LeafExpression)c).GetLeft()))
            {
                return true;
            }
            return ReferencesAlias(b, ((LeafExpression)c).GetRight());
        }
        if (c is ResultColumn)
        {
            ResultColumn column = (ResultColumn)c;
            // Without this check, every aliased item would match its own alias.
            if (column.HasExplicitAlias())
            {
                return false;
            }
            using (Cursor2<string> names = b.CreateEnumerator())
            {
                while (names.MoveNext())
                {
                    if (StringUtil.AreEqual(names.Current, column.GetName()))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Working copy of an outer block's parts during merging: Columns holds table sources,
    /// Expressions the join list, Sources the select items, Filter the having condition and
    /// Grouping the where condition.
    /// </summary>
    private sealed class NormalizationState
	{
        public ColumnList<ColumnBase> Columns;
        public Expression Filter;
        public Expression Grouping;
        public ColumnList<ExpressionBase> Expressions;
        public ColumnList<OrderItem> Sources;
        public ExpressionBase SortKey;
        public ExpressionBase LimitKey;
        public static QueryNormalizer.NormalizationState FromSelect(QueryBlock b)
        {
            QueryNormalizer.NormalizationState state = new QueryNormalizer.NormalizationState();
            state.Columns = b.GetTableSources();
            state.Expressions = b.GetJoinList();
            state.Sources = b.GetSelectItems();
            state.Filter = b.GetHavingCondition();
            state.Grouping = b.GetWhereCondition();
            state.SortKey = b.GetSortKey();
            state.LimitKey = b.GetLimitKey();
            return state;
        }
    }
}
}

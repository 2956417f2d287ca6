/*
 * Folds inner queries used as tables into the query that selects from them. Visit first lets
 * ChildRewriter flatten nested queries, then snapshots the outer query's clauses into one
 * SelectState. It then processes the main table and, along its join chain, each joined table that
 * passes SH(). For each such table, EnsureMergeable vets the inner query and MergeSubquery moves
 * the inner query's filter, Having, relations, sources, limit and ordering into the shared state,
 * mapping references to the alias through ReferenceRewriter and TableAliasRewriter. Join
 * conditions are rewritten with the same mapping, and the state is written back to the query only
 * at the end. A rejected main table aborts Visit with an exception, while a rejected joined table
 * is recorded in ciq and skipped.
 */
namespace QueryRewriting
{
    internal sealed class SubqueryFlattener : RewriterBase
    {
        public SubqueryFlattener(RewriterBase parent, CacheList<System.Exception> errors) : base(parent, errors)
        {
        }

        public override void Visit(TableStatement statement, VisitContext context)
        {
            if (statement is JobHandle)
            {
                if (statement is ColumnPair)
                {
                    Visit(((ColumnPair)statement).n(), context);
                    Visit(((ColumnPair)statement).k(), context);
                }
                else
                {
                    JobHandle query = (JobHandle)statement;
                    ChildRewriter childRewriter = new ChildRewriter(this, ciq, context);
                    query.Accept(childRewriter);
                    SqlTable table = query.GetTable();
                    // Only queries with a table whose Sd() is null are flattened; all others keep
                    // their clauses as they were.
                    if (null != table && table.Sd() == null)
                    {
                        // Capture runs once per query, so merges of the main table and of every
                        // joined table accumulate into this same state.
                        SubqueryFlattener.SelectState state = SubqueryFlattener.SelectState.Capture((Builder)query);
                        if (table.SH())
                        {
                            // Unlike the joined tables below, a failure here is not caught, so the
                            // whole Visit stops and the query is left unchanged.
                            EnsureMergeable(query, table.F());
                            if (null == table.F().GetTable())
                            {
                                // An inner query without a table gets the NO_TABLE_QUERY_TABLE
                                // marker, the same name AggregateRewriter checks for when it
                                // clears a query's table.
                                table.F().SetTable(SqlTable.W("NO_TABLE_QUERY_TABLE").k());
                            }
                            SqlTable merged = MergeSubquery(state, table.F(), table.A());
                            // When the outer table had joins, the first of them is reattached at
                            // the end of the merged table's chain. Then every join condition along
                            // the new chain, including any joins the merged table brought with it,
                            // is rewritten with the mapping for this alias.
                            if (table.SF())
                            {
                                ReferenceRewriter rewriter = new ReferenceRewriter(SqlTable.p(table.F()).d(table.A()).d());
                                table = ExpressionRewriter.AttachJoinPredicate(merged, table.c().V(), table.c().d(), table.c().n(), table.c().c(), table.c().A());
                                SqlTable current = table;
                                while (current.SF())
                                {
                                    SqlJoin join = current.c();
                                    Condition condition = (Condition)ExpressionRewriter.RewriteExpression(join.A(), null, rewriter);
                                    SqlJoin rewritten = new SqlJoin(join.d(), join.V(), condition, join.c(), join.n());
                                    table = ExpressionRewriter.ReplaceJoinPredicate(table, join, rewritten);
                                    // The walk follows the original join's V(), which stays the
                                    // same object in the rebuilt chain because only the condition
                                    // was swapped.
                                    current = join.V();
                                }
                            }
                            else
                            {
                                table = merged;
                            }
                        }
                        // Second pass: each table reached along the joins of the possibly merged
                        // main table is merged when it passes SH(), its inner query is not
                        // materialized and that query has no GetForeignKey value.
                        SqlTable cursor = table;
                        while (cursor.SF())
                        {
                            SqlJoin join = cursor.c();
                            cursor = join.V();
                            if (cursor.SH())
                            {
                                if (!join.V().F().IsMaterialized() && null == join.V().F().GetForeignKey())
                                {
                                    try
                                    {
                                        EnsureMergeable(query, join.V().F());
                                    }
                                    catch (System.Exception exception)
                                    {
                                        // The error is recorded and this join is skipped. The
                                        // cursor has already advanced, so the loop goes on with
                                        // the next table.
                                        ciq.Add(exception);
                                        continue;
                                    }
                                    SqlTable merged = MergeSubquery(state, cursor.F(), join.V().A());
                                    SqlTable joinedTable = merged;
                                    if (cursor.SF())
                                    {
                                        // The merged replacement takes over the joins that
                                        // followed the joined table.
                                        joinedTable = ExpressionRewriter.AttachJoinPredicate(joinedTable, cursor.c().V(), cursor.c().d(), cursor.c().n(), cursor.c().c(), cursor.c().A());
                                    }
                                    // cursor is the same table as join.V() here, so the mapping is
                                    // built from that table's inner query and alias.
                                    Condition condition = (Condition)ExpressionRewriter.RewriteExpression(join.A(), null, new ReferenceRewriter(SqlTable.p(cursor.F()).d(cursor.A()).d()));
                                    SqlJoin rewritten = new SqlJoin(join.d(), joinedTable, condition, join.c(), join.n());
                                    // The cursor is not moved to the rebuilt table, so the walk
                                    // continues along the chain it was already following.
                                    table = ExpressionRewriter.ReplaceJoinPredicate(table, join, rewritten);
                                }
                            }
                        }
                        query.SetTable(table);
                        // The state is written back in one place after all merges. y receives the
                        // accumulated sources together with the query's own fP() value.
                        query.SetColumns(state.Columns);
                        ((Builder)query).x(state.Having);
                        query.ApplyForeignKey(state.Filter);
                        query.Bq(state.Relations);
                        ((Builder)query).y(state.Sources, query.fP());
                        query.F(state.Limit);
                        query.J(state.OrderBy);
                    }
                }
            }
        }

        /// <summary>
        /// Merges one inner query, reached under the given alias, into the shared state and returns
        /// the table that replaces it. rewriter maps the outer query's references to the alias into
        /// the inner query's terms. aliasRewriter is applied to the inner query's own expressions
        /// before they join the outer clauses.
        /// </summary>
        private SqlTable MergeSubquery(SubqueryFlattener.SelectState state, JobHandle subquery, string alias)
        {
            // When the inner columns hold no item that QueryShapeChecks flags, the outer filter is
            // moved into Having. For example, Filter x>1 with Having null becomes Having x>1 with
            // Filter null.
            if (!QueryShapeChecks.ContainsUnsupportedItem(subquery.GetColumns()))
            {
                state.Having = (Condition)ExpressionRewriter.CombineConditions(state.Having, state.Filter);
                state.Filter = null;
            }
            int count = state.Columns.V();
            ReferenceRewriter rewriter = new ReferenceRewriter(SqlTable.p(subquery).d(alias).d());
            for (int index = 0; index < count; index++)
            {
                ColumnReference2 column = state.Columns.d(index);
                if (column is AllColumnsRef)
                {
                    continue;
                }
                // Columns qualified with another table are skipped. Unqualified columns, and those
                // qualified with this alias, are rewritten.
                if (null != column.GetTable() && !Compare.sm(column.GetTable().A(), alias))
                {
                    continue;
                }
                ColumnReference2 rewritten = (ColumnReference2)ExpressionRewriter.RewriteExpression(column, null, rewriter);
                state.Columns.t(index, rewritten);
            }
            TableAliasRewriter aliasRewriter = new TableAliasRewriter(SqlTable.p(subquery).d(alias).d());
            state.Filter = (Condition)ExpressionRewriter.RewriteExpression(state.Filter, null, rewriter);
            // The inner query's GetForeignKey value, after the alias mapping, is And-combined with
            // the outer filter.
            state.Filter = (Condition)ExpressionRewriter.CombineConditions(state.Filter, ExpressionRewriter.RewriteExpression(subquery.GetForeignKey(), null, aliasRewriter));
            state.Having = (Condition)ExpressionRewriter.RewriteExpression(state.Having, null, rewriter);
            // The inner H() value is added to Having as it is, without any mapping.
            state.Having = (Condition)ExpressionRewriter.CombineConditions(state.Having, ((Builder)subquery).H());
            for (int index = 0; index < state.Relations.V(); index++)
            {
                AliasedExpression relation = state.Relations.d(index);
                Expression key = relation.r();
                if (key is ColumnReference)
                {
                    ColumnReference2 rewrittenKey = (ColumnReference2)ExpressionRewriter.RewriteExpression(key, null, rewriter);
                    if (rewrittenKey != key)
                    {
                        // A rewritten key with IsNullable true is copied with its alias kept and
                        // the flag passed as false.
                        if (rewrittenKey.IsNullable())
                        {
                            rewrittenKey = (ColumnReference2)new ExpressionCopyBuilder().WithExpression(rewrittenKey).WithAliasAndFlag(rewrittenKey.GetAlias(), false).Build();
                        }
                        relation = new AliasedExpression(rewrittenKey, relation.Q(), relation.k(), relation.G());
                        state.Relations.t(index, relation);
                    }
                }
            }
            // The inner query's lh() items, after the alias mapping, are appended after the outer
            // relations.
            for (int index = 0; index < subquery.lh().V(); index++)
            {
                AliasedExpression relation = subquery.lh().d(index);
                Expression rewrittenKey = ExpressionRewriter.RewriteExpression(relation.r(), null, aliasRewriter);
                if (rewrittenKey != relation.r())
                {
                    relation = new AliasedExpression(rewrittenKey, relation.Q(), relation.k(), relation.G());
                }
                state.Relations.Add(relation);
            }
            // Outer sources follow the same pattern as the relations: only entries the mapping
            // changed are replaced.
            for (int index = 0; index < state.Sources.V(); index++)
            {
                Expression source = state.Sources.d(index);
                Expression rewritten = ExpressionRewriter.RewriteExpression(source, null, rewriter);
                if (rewritten == source)
                {
                    continue;
                }
                if (rewritten is ColumnReference2 && ((ColumnReference2)rewritten).IsNullable())
                {
                    state.Sources.t(index, new ExpressionCopyBuilder().WithExpression(rewritten).WithAliasAndFlag(((ColumnReference2)rewritten).GetAlias(), false).Build());
                }
                else
                {
                    state.Sources.t(index, rewritten);
                }
            }
            using (ItemEnumerator<Expression> enumerator = subquery.fo().H())
            {
                while (enumerator.MoveNext())
                {
                    Expression source = enumerator.Current;
                    state.Sources.Add(ExpressionRewriter.RewriteExpression(source, null, aliasRewriter));
                }
            }
            // The inner limit and ordering override the outer ones only when they are set.
            // EnsureMergeable already rejects cases where both queries carry one.
            if (null != subquery.x())
            {
                state.Limit = subquery.x();
            }
            if (null != subquery.O())
            {
                state.OrderBy = subquery.O();
            }
            SqlTable result;
            // An inner query with fD() items keeps its own table, with its joins. Otherwise a copy
            // is returned with W given the outer alias and null passed where the other rebuilds
            // pass the join.
            if (subquery.fD().V() > 0)
            {
                result = subquery.GetTable();
            }
            else
            {
                result = SqlTable.k(subquery.GetTable().d(), subquery.GetTable().H(), subquery.GetTable().V()).W(alias).A(null).V(subquery.GetTable().n()).F(subquery.GetTable().F()).b(subquery.GetTable().y()).x(subquery.GetTable().z()).z(subquery.GetTable().Sd()).k();
            }
            return result;
        }

        /// <summary>
        /// Returns true only when every test holds. There must be no PlaceholderItem column in the
        /// inner query. Its columns must not refer to an aliased sibling while the outer fo() is
        /// non-empty. Its limit or ordering must not meet an outer query that is materialized or
        /// not plain. Either the outer fD() is empty or the inner query has neither a GetForeignKey
        /// value nor H().
        /// </summary>
        private static bool CanMergeInto(JobHandle outer, JobHandle inner, bool outerWithoutGrouping)
        {
            Builder innerSelect = (Builder)inner;
            bool hasPlaceholder = false;
            using (ItemEnumerator<ColumnReference2> enumerator = innerSelect.GetColumns().H())
            {
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is PlaceholderItem)
                    {
                        hasPlaceholder = true;
                        break;
                    }
                }
            }
            bool aliasReferenced = ReferencesAliasedColumn(innerSelect.GetColumns()) && outer.fo().V() > 0;
            bool hasLimitOrOrder = null != innerSelect.x() || innerSelect.O() != null;
            bool limitConflicts = hasLimitOrOrder && (outer.IsMaterialized() || !outerWithoutGrouping);
            // Because && binds tighter than ||, this reads as outer fD() empty OR (both inner
            // values null).
            bool noExtraFilters = 0 == outer.fD().V() || null == innerSelect.GetForeignKey() && null == innerSelect.H();
            bool mergeable = noExtraFilters && !limitConflicts && !hasPlaceholder && !aliasReferenced;
            return mergeable;
        }

        /// <summary>
        /// Returns true at the first Call column whose n() is not null; any other column type is
        /// ignored.
        /// </summary>
        private static bool HasWindowFunction(ItemList<ColumnReference2> columns)
        {
            using (ItemEnumerator<ColumnReference2> enumerator = columns.H())
            {
                while (enumerator.MoveNext())
                {
                    ColumnReference2 column = enumerator.Current;
                    if (column is Call && ((Call)column).n() != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Throws the ErrorFactory exception, naming the outer query, unless every condition below
        /// holds; it returns nothing on success. For example, an outer query that is plain but has
        /// joins, paired with an inner query that is not plain, leaves shapeAllowed false and
        /// throws.
        /// </summary>
        private static void EnsureMergeable(JobHandle outer, JobHandle inner)
        {
            bool isSelect = inner is Builder;
            bool simpleFilter = null == outer.GetForeignKey() || outer.GetForeignKey() is Parameter;
            bool noInnerJoins = 0 == inner.fD().V();
            bool noOuterJoins = !outer.GetTable().SF();
            // An inner query without fD() items is always acceptable here; otherwise the outer
            // table must have no joins.
            bool joinsAllowed = noInnerJoins ? true : noOuterJoins;
            bool outerPlain = !QueryShapeChecks.ContainsUnsupportedItem(outer.GetColumns()) && 0 == outer.fo().V();
            bool innerPlain = !QueryShapeChecks.ContainsUnsupportedItem(inner.GetColumns()) && 0 == inner.fo().V();
            bool noWindowFunction = !HasWindowFunction(inner.GetColumns());
            bool hasIndexes = null != inner.GetIndexes() && inner.GetIndexes().V() > 0;
            // When inner.H() is true, the inner query must not be materialized and must have
            // exactly one column.
            bool distinctAllowed = !inner.H() || inner.H() && !inner.IsMaterialized() && 1 == inner.GetColumns().V();
            bool shapeAllowed = false;
            bool singleSource = true;
            bool bothLimited = (null != outer.O() || null != outer.x()) && (null != inner.O() || null != inner.x());
            bool innerFlag = inner.s();
            // A missing inner table is accepted only in the case where Visit can install the
            // NO_TABLE_QUERY_TABLE marker: no outer joins, a plain outer query and a simple
            // filter.
            bool hasTable = null != inner.GetTable() || (noOuterJoins && outerPlain && simpleFilter);
            if (inner is Builder)
            {
                singleSource = ((Builder)inner).d().V() <= 1;
            }
            // Both plain, or only the inner one plain, is accepted. A plain outer query alone also
            // needs no outer joins and a simple filter, and when neither is plain the shape is
            // rejected.
            if (outerPlain && innerPlain)
            {
                shapeAllowed = true;
            }
            else if (outerPlain)
            {
                if (noOuterJoins && simpleFilter)
                {
                    shapeAllowed = true;
                }
            }
            else if (innerPlain)
            {
                shapeAllowed = true;
            }
            bool relationsAllowed = null == outer.lh() || 0 == outer.lh().V() || null == inner.lh() || 0 == inner.lh().V();
            bool mergeable = !(inner is ColumnPair) && CanMergeInto(outer, inner, outerPlain) && isSelect != false && joinsAllowed != false && shapeAllowed != false && !bothLimited && singleSource != false && !innerFlag && distinctAllowed != false && hasTable != false && noWindowFunction != false && relationsAllowed != false && !hasIndexes;
            if (!mergeable)
            {
                throw ErrorFactory.c("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", outer.ToString());
            }
        }

        /// <summary>
        /// First collects the aliases of all columns whose IsNullable() is true, then reports
        /// whether any column's expression refers to one of those aliases.
        /// </summary>
        private static bool ReferencesAliasedColumn(ItemList<ColumnReference2> columns)
        {
            CacheList<string> aliases = new CacheList<string>();
            using (ItemEnumerator<ColumnReference2> enumerator = columns.H())
            {
                while (enumerator.MoveNext())
                {
                    ColumnReference2 column = enumerator.Current;
                    if (column.IsNullable())
                    {
                        aliases.Add(column.GetAlias());
                    }
                }
            }
            using (ItemEnumerator<ColumnReference2> enumerator = columns.H())
            {
                while (enumerator.MoveNext())
                {
                    ColumnReference2 column = enumerator.Current;
                    if (ReferencesAlias(aliases, column))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Recurses through Call arguments and through both sides of Pair and Binary nodes. A
        /// ColumnReference counts only when its IsNullable() is false and its GetAlias() matches a
        /// collected alias under Compare.sm, and any other node type yields false.
        /// </summary>
        private static bool ReferencesAlias(CacheList<string> aliases, Expression expression)
        {
            if (expression is Call)
            {
                ItemList<Expression> arguments = ((Call)expression).I();
                using (ItemEnumerator<Expression> enumerator = arguments.H())
                {
                    while (enumerator.MoveNext())
                    {
                        Expression argument = enumerator.Current;
                        if (ReferencesAlias(aliases, argument))
                        {
                            return true;
                        }
                    }
                }
            }
            else if (expression is Pair)
            {
                if (ReferencesAlias(aliases, ((Pair)expression).I()))
                {
                    return true;
                }
                if (ReferencesAlias(aliases, ((Pair)expression).n()))
                {
                    return true;
                }
            }
            else if (expression is Binary)
            {
                if (ReferencesAlias(aliases, ((Binary)expression).s()))
                {
                    return true;
                }
                if (ReferencesAlias(aliases, ((Binary)expression).O()))
                {
                    return true;
                }
            }
            else if (expression is ColumnReference)
            {
                ColumnReference column = (ColumnReference)expression;
                if (column.IsNullable())
                {
                    return false;
                }
                using (Cursor<string> cursor = aliases.H())
                {
                    while (cursor.MoveNext())
                    {
                        string alias = cursor.Current;
                        if (Compare.sm(alias, column.GetAlias()))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Holds the outer query's clauses for one Visit call. Every MergeSubquery call updates it,
        /// and Visit copies it back to the query at the end.
        /// </summary>
        private sealed class SelectState
        {
            public ItemList<ColumnReference2> Columns;
            public Condition Filter;
            public Condition Having;
            public ItemList<Expression> Sources;
            public ItemList<AliasedExpression> Relations;
            public Expression Limit;
            public Expression OrderBy;

            /// <summary>
            /// Filter is taken from GetForeignKey and Having from H(). Each field starts from the
            /// query's current value.
            /// </summary>
            public static SubqueryFlattener.SelectState Capture(Builder select)
            {
                SubqueryFlattener.SelectState state = new SubqueryFlattener.SelectState();
                state.Columns = select.GetColumns();
                state.Sources = select.fo();
                state.Relations = select.lh();
                state.Filter = select.GetForeignKey();
                state.Having = select.H();
                state.Limit = select.x();
                state.OrderBy = select.O();
                return state;
            }
        }
    }
}

/*
 * Rewrites a query whose item list holds OVER-clause terms so that each such term is read from a
 * derived subquery, which is then joined back to the outer query on that term's partition
 * expressions. RewriteQuery first collects every IGroupTerm that carries a WindowSpec. It throws
 * if the query also has GROUP BY terms, and returns null, meaning no rewrite, when a term is not
 * an aggregate, has window ORDER BY or a frame, or when nothing qualifies. For each collected term
 * it builds a subquery and an AND-ed equality condition. It then nests all subqueries as inner
 * joins beneath the existing FROM sources and installs the result as the query's source.
 */
namespace QueryEngine
{
    /// <summary>
    /// 非実体化処理
    /// <br/>
    /// &lt;OVER句&gt;のリモート実行
    /// </summary>
    internal sealed class WindowQueryRewriter : QueryRewriterBase
    {
        public WindowQueryRewriter(ColumnDef hqry, IQueryProvider oplctx) : base(hqry, oplctx)
        {
        }

        /// <returns>非実体化処理を行ったクエリ構文</returns>
        protected override ColumnDef RewriteQuery(ColumnDef root)
        {
            // Only IReferenceGroup roots are handled; null tells the caller no rewrite took place.
            if (!(root is IReferenceGroup))
            {
                return null;
            }

            IReferenceList<INode> tblList = root.vv();
            // Stays null until the first term with a WindowSpec is seen, so null after the loop
            // means the query has no OVER clause.
            Off<IGroupTerm> tableLists = null;
            IReferenceEnumerator<INode> items = tblList.S();
            try
            {
                while (items.MoveNext())
                {
                    INode exp = items.Current;
                    if (!(exp is IGroupTerm))
                    {
                        continue;
                    }
                    IGroupTerm tbl = (IGroupTerm)exp;
                    WindowSpec qt = tbl.i();
                    if (qt == null)
                    {
                        continue;
                    }
                    if (tableLists == null)
                    {
                        tableLists = new Off<IGroupTerm>();
                    }
                    // A single windowed term that is not an aggregate abandons the rewrite for the
                    // whole query.
                    if (!SelectPlanner.IsAggregateFunction(tbl.C()))
                    {
                        return null;
                    }
                    tableLists.Add(tbl);
                }
            }
            finally
            {
                if (items != null)
                {
                    ((System.IDisposable)items).Dispose();
                }
            }

            if (tableLists == null)
            {
                return null;
            }

            IReferenceList<ITerm> groupBy = root.Pw();
            if (groupBy != null && groupBy.H() > 0)
            {
                throw new System.Exception("Cannot use GROUP BY in a query containing OVER clause.");
            }

            IReferenceGroup query = (IReferenceGroup)root.vg();
            IReferenceList<INode> selList = query.vv();
            Off<IQueryClause> tableList = new Off<IQueryClause>();
            Off<OrderSpec> conditions = new Off<OrderSpec>();

            ItemEnumerator<IGroupTerm> windows = tableLists.d();
            try
            {
                while (windows.MoveNext())
                {
                    IGroupTerm tbl = windows.Current;
                    WindowSpec qt = tbl.i();
                    IReferenceList<ITerm> partitions = qt.V();
                    IReferenceList<IOrderItem> orders = qt.W();
                    // Window ORDER BY or a frame cannot be expressed by this subquery-and-join
                    // form, so either one cancels the rewrite.
                    if (orders != null && orders.H() > 0)
                    {
                        return null;
                    }
                    WindowFrame frame = qt.M();
                    if (frame != null)
                    {
                        return null;
                    }

                    string name = tbl.S();
                    // The "_partition" suffix is added to the name from StrategyBase.NextName, and
                    // the result serves as both arguments after subQuery in the IQueryClause.
                    string alias = StrategyBase.NextName(tbl.C()) + "_partition";
                    IGroupTerm convTable = new IGroupTerm(tbl.C(), name, tbl.o());
                    IReferenceList<INode> convSelList = new IReferenceList<INode>();
                    convSelList.Add(convTable);
                    IReferenceGroup subQuery = (IReferenceGroup)root.vg();
                    subQuery.vD(convSelList);
                    // The subquery is given this term's partitions and an empty order list, and it
                    // selects only the term plus the partition expressions added below.
                    subQuery.e(partitions, false);
                    subQuery.vb(new IReferenceList<IOrderItem>());
                    IQueryClause sq = new IQueryClause(subQuery, alias, alias);

                    // Positions in selList are taken to match tblList, so the index found by
                    // reference identity on tblList is reused to swap in the ColumnExpr.
                    for (int index = 0; index < tblList.H(); index++)
                    {
                        if (object.ReferenceEquals(tblList.r(index), tbl))
                        {
                            INode cref = new ColumnExpr(sq, name);
                            selList.RemoveAt(index);
                            selList.W(index, cref);
                            break;
                        }
                    }

                    Off<ISpanTerm> cols = new Off<ISpanTerm>();
                    IReferenceEnumerator<ITerm> partitionItems = partitions.S();
                    try
                    {
                        while (partitionItems.MoveNext())
                        {
                            ITerm partition = partitionItems.Current;
                            if (!(partition is INode))
                            {
                                return null;
                            }
                            // vg() is called twice so that the outer equality and the subquery
                            // item each get their own result.
                            INode topcol = (INode)partition.vg();
                            INode subcol = (INode)partition.vg();
                            convSelList.Add(subcol);
                            // Each condition compares the outer partition expression with the
                            // subquery column of the same name.
                            cols.Add(new ISpanTerm((ITerm)topcol, ColumnCategory.Equal, (ITerm)new ColumnExpr(sq, topcol.S())));
                        }
                    }
                    finally
                    {
                        if (partitionItems != null)
                        {
                            ((System.IDisposable)partitionItems).Dispose();
                        }
                    }

                    // Folds left with AND: partitions a, b, c give ((a = sq.a AND b = sq.b) AND c
                    // = sq.c). With no partitions, expr stays null.
                    OrderSpec expr = null;
                    if (cols.S() > 0)
                    {
                        expr = cols.PQ(0);
                        for (int i = 1; i < cols.S(); i++)
                        {
                            expr = new IPairTerm(expr, FilterOperator2.And, cols.PQ(i));
                        }
                    }
                    tableList.Add(sq);
                    conditions.Add(expr);
                }
            }
            finally
            {
                if (windows != null)
                {
                    ((System.IDisposable)windows).Dispose();
                }
            }

            IReferenceCondition on = null;
            // Builds from the last subquery backward. For [sq0, sq1], sq1 is wrapped with no
            // predicate first, and that inner join is then attached to sq0, so sq0 ends up
            // outermost.
            for (int i = tableList.S() - 1; i >= 0; i--)
            {
                IQueryClause joined = PredicateRewriter.WithPredicate(tableList.PQ(i), on);
                OrderSpec condition = conditions.PQ(i);
                on = new IReferenceCondition(FeatureKind2.Inner, joined, condition);
            }

            IReferenceList<IQueryClause> fromList = query.k();
            bool singleSource = fromList.H() == 1;
            // Each FROM source from the last down to index 1 takes the current chain, reusing the
            // kind and condition stored on the source before it. If that stored condition is null,
            // the rewrite is abandoned.
            for (int i = fromList.H() - 1; i >= 1; i--)
            {
                IQueryClause joined = PredicateRewriter.WithPredicate(fromList.r(i), on);
                IReferenceCondition previous = fromList.r(i - 1).F();
                if (previous == null)
                {
                    return null;
                }
                on = new IReferenceCondition(previous.W(), joined, previous.q());
            }

            // The first FROM source ends up holding the whole join chain and becomes the query's
            // single source.
            IQueryClause source = PredicateRewriter.WithPredicate(fromList.r(0), on);
            query.vD(selList);
            query.vw(source);
            if (singleSource)
            {
                i(source);
            }
            return query;
        }
    }
}

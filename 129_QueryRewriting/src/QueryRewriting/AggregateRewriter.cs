/*
 * Rewrites the select list of queries after ChildRewriter has first processed their nested parts.
 * ColumnPair statements are not rewritten themselves; both halves are visited recursively instead.
 * A query counts as table-less when QueryShapeChecks.IsSimpleAggregation accepts it or when its
 * table name is the NO_TABLE_QUERY_TABLE marker that SubqueryFlattener installs. For such a query,
 * the table and the values set through L, F, J, x, y and Bq are all cleared. For every other
 * query, some Call columns are replaced in place by NamedItem entries that keep the call's alias,
 * while SUM calls and other COUNT forms are left as they are.
 */
namespace QueryRewriting
{
    internal sealed class AggregateRewriter : RewriterBase
    {
        public AggregateRewriter(RewriterBase parent, CacheList<System.Exception> errors) : base(parent, errors)
        {
        }

        /// <summary>
        /// Statements that are not JobHandle pass through untouched, and nothing is returned; all
        /// changes are made on the statement object itself.
        /// </summary>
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
                    Builder select = (Builder)statement;
                    ChildRewriter childRewriter = new ChildRewriter(this, ciq, context);
                    // Children are rewritten before the shape checks, so the checks see the
                    // already-rewritten nested queries.
                    select.Accept(childRewriter);
                    if (QueryShapeChecks.IsSimpleAggregation(select) || Compare.sm("NO_TABLE_QUERY_TABLE", ((TableStatement)select).GetTableName()))
                    {
                        // The whole group is reset together: null goes to the single-value
                        // setters, and fresh empty lists go to L, y and Bq, with y also given
                        // false.
                        select.SetTable(null);
                        select.L(new ItemList<SqlTable>());
                        select.F(null);
                        select.J(null);
                        select.x(null);
                        select.y(new ItemList<Expression>(), false);
                        select.Bq(new ItemList<AliasedExpression>());
                    }
                    else
                    {
                        // Columns are replaced with columns.t at the same index and none are added
                        // or removed, so the index-based loop stays aligned with the list.
                        ItemList<ColumnReference2> columns = select.GetColumns();
                        for (int index = 0; index < columns.V(); index++)
                        {
                            ColumnReference2 column = columns.d(index);
                            if (column is Call)
                            {
                                Call call = (Call)column;
                                string name = ((ColumnReference2)call).GetName();
                                bool skip = false;
                                // SUM and COUNT are compared against Compare.yt of the name, but
                                // the DISTINCT test further down uses the inner call's raw name.
                                if (Compare.sm("SUM", Compare.yt(name)))
                                {
                                    skip = true;
                                }
                                if (Compare.sm("COUNT", Compare.yt(name)) || Compare.sm("COUNT_BIG", Compare.yt(name)))
                                {
                                    // Only the first argument is examined. For example,
                                    // COUNT(DISTINCT 5) aliased c becomes the literal 1 aliased c,
                                    // whatever the original literal was.
                                    Expression argument = call.I().d(0);
                                    if (argument is Call)
                                    {
                                        Call inner = (Call)argument;
                                        if (Compare.sm("DISTINCT", ((ColumnReference2)inner).GetName()) && inner.I().d(0) is Literal)
                                        {
                                            ConstantInfo one = new ConstantInfo(LiteralKind.Number, "1");
                                            columns.t(index, new NamedItem(call.GetAlias(), new Literal(one)));
                                            // Continuing here keeps the replaced column from
                                            // reaching the later checks.
                                            continue;
                                        }
                                    }
                                    // Any COUNT or COUNT_BIG not rewritten above is kept
                                    // unchanged.
                                    skip = true;
                                }
                                if (skip)
                                {
                                    continue;
                                }
                                // Remaining calls are rewritten only when TableHelper.c accepts
                                // the name and the first argument is a Literal. For example, f(7)
                                // aliased v, with f accepted, becomes 7 aliased v.
                                if (!TableHelper.c(name))
                                {
                                    continue;
                                }
                                if (!(call.I().d(0) is Literal))
                                {
                                    continue;
                                }
                                // The existing Literal object is reused as the NamedItem's value.
                                columns.t(index, new NamedItem(call.GetAlias(), (Literal)call.I().d(0)));
                            }
                        }
                    }
                }
            }
        }
    }
}

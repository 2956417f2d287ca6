/*
 * Rewrite first checks the statement kind, the clause markers and the table list. It then calls
 * Split with aggregate handling, and may call Split a second time on that result without it. Split
 * builds two SelectBuilders from its query and puts the inner one into a derived table under the
 * outer one. It then sends select columns, subquery items and the condition through
 * ExpressionRewriter2.CollectSelectedColumns, SubqueryColumnRewriter.RewriteSubqueries and
 * ProjectionRewriter2.ExpandProjection. Those helpers share outerColumns, selectedColumns and the
 * outer builder's c() list. When aggregating they also share CombiningAggregates. At the end,
 * Rewrite trims the result's c() list to columns with a fixed alias prefix.
 */
namespace QueryRewriting {
    using System;




    using System.Transactions;

    using fv1508m.kLC;

    using fv1508m.ke0;

    using kz6eb89;

    using fo754r;

    using jUU.zabhih;

    using jf3519l;


    using ln394l;

using System.IO;using System.Xml;using System.Data;using System.Data.Common;using System.Text.RegularExpressions;

using k6;

    /// <summary>
    /// Splits an aggregate query over a single table into an inner query
    /// and an outer query that aggregates the inner results again.
    /// </summary>
    internal class AggregateRewriter2 : NestedFlattener {
        /// <summary>
        /// Aggregates whose partial results can be combined by a higher level aggregate function.
        /// </summary>
        private static KeyedMap<string, string> CombiningAggregates;
        /// <summary>
        /// Each aggregate is paired with the function that combines its inner partial results:
        /// COUNT with SUM, SUM with SUM, MIN with MIN and MAX with MAX. AVG and every other name
        /// have no entry.
        /// </summary>
        static AggregateRewriter2() {
            CombiningAggregates = new KeyedMap<string, string>();
            CombiningAggregates.c("COUNT", "SUM");
            CombiningAggregates.c("SUM", "SUM");
            CombiningAggregates.c("MIN", "MIN");
            CombiningAggregates.c("MAX", "MAX");
        }
        public AggregateRewriter2(RewriteOptions options)
            : base(options)
        {

        }
        public override bool IsFlattenable() {
            bool flattenable = false;
            return flattenable;
        }
        /// <summary>
        /// Returns the outer builder, or null when CollectSelectedColumns fails. plainInner picks
        /// the inner SelectMode cast. aggregate decides three things: whether CombiningAggregates
        /// reaches the helpers, whether group items are rebuilt, and whether the mapped condition
        /// goes to x or to ApplyForeignKey on the outer side.
        /// </summary>
        private static SelectBuilder Split(RewriteOptions options, Builder query, bool aggregate, bool plainInner)
        {
            // Read up front but mapped only at the end, because the alias map needs outerColumns
            // and selectedColumns already filled by the column and item steps.
            Condition where = query.H();
            SelectBuilder outer = new SelectBuilder(query, false, (SelectBuilder.SelectMode)2);
            SelectBuilder inner = new SelectBuilder(query, false, (SelectBuilder.SelectMode)(plainInner ? 0 : 2));
            // Both builders start from query, so each null here clears a part on one side only: F,
            // J and x on the inner side, ApplyForeignKey and x on the outer side.
            inner.F(null);
            inner.J(null);
            inner.x(null);
            outer.ApplyForeignKey(null);
            outer.x(null);
            string tableName = ((TableStatement)query).GetTableName();
            string alias = query.GetTable().A();
            // derived is the table every later alias mapping is keyed against. The helpers reach
            // inner columns only through it.
            SqlTable derived = SqlTable.W(tableName).F(inner).W(alias).k();
            outer.SetTable(derived);
            ItemList<ColumnReference2> innerColumns = inner.GetColumns();
            ItemList<ColumnReference2> outerColumns = new ItemList<ColumnReference2>();
            outer.SetColumns(outerColumns);
            ItemList<ColumnReference2> selectedColumns = new ItemList<ColumnReference2>();
            inner.SetColumns(selectedColumns);
            bool collected = ExpressionRewriter2.CollectSelectedColumns(options, innerColumns, derived, outerColumns, selectedColumns, aggregate ? CombiningAggregates : null, outer.c());
            if (!collected) {
                return null;
            }
            // Subquery items of the inner builder are mapped with the same lists and moved to the
            // outer builder. RewriteSubqueries clears the list it is given.
            ItemList<AliasedExpression> items = SubqueryColumnRewriter.RewriteSubqueries(options, inner.lh(), derived, outerColumns, selectedColumns, aggregate ? CombiningAggregates : null, outer.c());
            outer.Bq(items);
            if (aggregate) {
                ItemList<Expression> groupItems = inner.fo();
                ItemList<Expression> outerGroupItems = new ItemList<Expression>();
                // Non-column group expressions pass to the outer list unchanged. Each column is
                // checked against the inner select list first.
                foreach (Expression item in groupItems) {
                    bool isColumn = item is ColumnReference2;
                    if (!isColumn) {
                        outerGroupItems.Add(item);
                        continue;
                    }
                    bool aliasSelected = false;
                    bool starSelected = false;
                    ColumnReference2 column = (ColumnReference2)item;
                    // One scan sets aliasSelected when NameHelper.O holds for a selected alias and
                    // the column's name. It sets starSelected when NameHelper.O holds for a
                    // selected name and "*". Neither flag is ever reset.
                    foreach (ColumnReference2 selected in selectedColumns) {
                        bool skipAlias = aliasSelected || !NameHelper.O(selected.GetAlias(), column.GetName());
                        if (!skipAlias) {
                            aliasSelected = true;
                        }
                        bool skipStar = starSelected || !NameHelper.O(selected.GetName(), "*");
                        if (!skipStar) {
                            starSelected = true;
                        }
                    }
                    // Cases: with no matching alias and no star, a clone of the column joins the
                    // inner list and the outer item is a new ColumnReference from the column's
                    // alias. With a star but no alias, no clone is added and the outer item is
                    // still built from the alias. With a matching alias, the column object itself
                    // becomes the outer item.
                    bool hasAlias = aliasSelected;
                    if (!hasAlias) {
                        bool hasStar = starSelected;
                        if (!hasStar) {
                            selectedColumns.Add((ColumnReference2)column.Clone());
                        }
                        outerGroupItems.Add(new ColumnReference(column.GetAlias()));
                    }
                    else {
                        outerGroupItems.Add(column);
                    }
                }

                outer.y(outerGroupItems, inner.fP());
            }
            else {
                outer.y(new ItemList<Expression>(), false);
            }

            // Without a condition the outer query is finished at this point.
            bool noWhere = where == null;
            if (noWhere) {
                return outer;
            }
            // The condition is re-expressed over derived with the same lists and function table.
            // The aggregate case sets it through x, the other through ApplyForeignKey, the two
            // outer parts cleared to null at the start.
            Condition condition = ProjectionRewriter2.ExpandProjection(options, where, derived, outerColumns, selectedColumns, aggregate ? CombiningAggregates : null, outer.c());
            bool having = aggregate;
            if (!having) {
                outer.ApplyForeignKey(condition);
            }
            else {
                outer.x(condition);
            }
            return outer;
        }
        /// <summary>
        /// Returns null when the statement is not a Builder, is a SelectBuilder, or Split fails. It
        /// also returns null unless the table list is non-null, V() is 1 and the first table's SF()
        /// is false. The base NestedFlattener rewrite runs instead when J((ErrorKind)4) gives null,
        /// a list whose Yq() is 0, or any marker other than ClauseMarkers.S. That marker check
        /// comes before the table check.
        /// </summary>
        protected override JobHandle Rewrite(RewriteOptions options, ExecutionContext context) {
            TableStatement statement = options.k();
            bool supported = statement is Builder;
            if (!supported) {
                return null;
            }
            supported = !(statement is SelectBuilder);
            if (!supported) {
                return null;
            }
            CacheList<object> markers = options.J((ErrorKind)4);
            supported = markers != null && markers.Yq() != 0;
            if (!supported) {
                return base.Rewrite(options, context);
            }
            // Markers are compared by reference. One different marker hands the whole statement to
            // the base rewrite.
            foreach (object marker in markers) {
                supported = marker == ClauseMarkers.S;
                if (!supported) {
                    return base.Rewrite(options, context);
                }
            }
            ItemList<SqlTable> tables = ((Builder)statement).d();
            SqlTable first = tables != null && tables.V() > 0 ? tables.d(0) : null;
            bool singleTable = first != null && tables.V() <= 1 && !first.SF();
            if (!singleTable)
            {
                return null;
            }
            SelectBuilder result = Split(options, (Builder)statement, true, true);
            bool failed = result == null;
            if (failed) {
                return null;
            }
            // If the original statement has an H() value or lh() items, the first result is split
            // again. This pass uses aggregate false and the non-plain mode, wrapping it in one
            // more derived table.
            bool simple = ((Builder)statement).H() == null && !(((Builder)statement).lh().V() > 0);
            if (!simple) {
                result = Split(options, result, false, false);
            }

            if (result == null)
                return null;

            // Only columns of c() whose alias starts with the fixed prefix survive. The list is
            // cleared and refilled with them.
            var pseudoColumns = new ItemList<ColumnReference2>();
            foreach (var column in result.c())
                if (column.GetAlias() != null && column.GetAlias().StartsWith("HPC0123456789"))
                    pseudoColumns.Add(column);
            result.c().Clear();
            result.c().y(pseudoColumns);

            return result;
        }
    }
}

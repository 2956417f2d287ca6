/*
 * Splits a single-table Builder into an outer SelectBuilder over a derived table that wraps an
 * inner SelectBuilder. Select columns and subquery items move out through alias mapping with no
 * function table. The inner side uses the (SelectBuilder.SelectMode)2 constructor when options.A
 * for the source table gives a kfp whose Q() holds. RewriteSubqueries is also the static item step
 * that AggregateRewriter2.Split calls.
 */
namespace QueryRewriting {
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

internal class SubqueryColumnRewriter : ProjectionRewriter2 {
        public SubqueryColumnRewriter(RewriteOptions options) : base(options) {
        }
        public override bool IsFlattenable() {
            bool flattenable = false;
            return flattenable;
        }
        /// <summary>
        /// Returns a new list; null input or V() of 0 gives an empty one before options is touched.
        /// Each rewritten item keeps the Q(), k() and G() values of its source. The input list is
        /// cleared after all items are copied.
        /// </summary>
        public static ItemList<AliasedExpression> RewriteSubqueries(RewriteOptions options, ItemList<AliasedExpression> items, SqlTable table, ItemList<ColumnReference2> outerColumns, ItemList<ColumnReference2> innerColumns, KeyedMap<string, string> functions, ItemList<ColumnReference2> extraColumns) {
            ItemList<AliasedExpression> result = new ItemList<AliasedExpression>();
            bool hasItems = items != null && items.V() != 0;
            if (!hasItems) {
                return result;
            }
            CacheList<object> markers = options.J((ErrorKind)6);
            ItemList<ColumnReference2> referenced = new ItemList<ColumnReference2>();
            // Every item is scanned before the map is built, so one map covers references from all
            // items.
            foreach (AliasedExpression item in items) {
                SqlHelper.d(item.r(), markers, referenced, options, true);
            }
            KeyedMap<ColumnReference2, ColumnReference2> map = ExpressionRewriter2.BuildAliasMap(options, referenced, table, outerColumns, innerColumns, functions, extraColumns);
            foreach (AliasedExpression item in items) {
                Expression expression = ExpressionRewriter2.SubstituteColumns(item.r(), map);
                AliasedExpression rewritten = new AliasedExpression(expression, item.Q(), item.k(), item.G());
                result.Add(rewritten);
            }
            items.Clear();
            return result;
        }
        protected override JobHandle Rewrite(RewriteOptions options, ExecutionContext context) {
            TableStatement statement = options.k();
            bool supported = statement is Builder;
            if (!supported) {
                return null;
            }
            ItemList<SqlTable> tables = ((Builder)statement).d();
            SqlTable first = tables != null && tables.V() > 0 ? tables.d(0) : null;
            bool singleTable = first != null && tables.V() <= 1 && !first.SF();
            if (!singleTable)
            {
                return null;
            }
            SqlTable table = statement.GetTable();
            object info = options.A(table);
            bool sourceFlagged = info is kfp && ((kfp)info).Q();
            SelectBuilder outer = new SelectBuilder((Builder)statement);
            SelectBuilder inner = sourceFlagged ? new SelectBuilder((Builder)statement, true, (SelectBuilder.SelectMode)2) : new SelectBuilder((Builder)statement);
            inner.F(null);
            inner.J(null);
            outer.ApplyForeignKey(null);
            outer.x(null);
            outer.y(new ItemList<Expression>(), inner.fP());
            string tableName = statement.GetTableName();
            string alias = statement.GetTable().A();
            SqlTable derived = SqlTable.W(tableName).F(inner).W(alias).k();
            outer.SetTable(derived);
            ItemList<ColumnReference2> innerColumns = inner.GetColumns();
            ItemList<ColumnReference2> outerColumns = new ItemList<ColumnReference2>();
            outer.SetColumns(outerColumns);
            ItemList<ColumnReference2> selectedColumns = new ItemList<ColumnReference2>();
            inner.SetColumns(selectedColumns);
            // The function table is null here, so unlike the aggregate pass in
            // AggregateRewriter2.Split no combining functions are supplied. A failed collection
            // returns null.
            bool collected = ExpressionRewriter2.CollectSelectedColumns(options, innerColumns, derived, outerColumns, selectedColumns, null, outer.c());
            if (!collected) {
                return null;
            }
            ItemList<AliasedExpression> items = RewriteSubqueries(options, inner.lh(), derived, outerColumns, selectedColumns, null, outer.c());
            outer.Bq(items);
            // Implicit columns are nulled in selectedColumns, the list set on inner, after the
            // items have moved to outer.
            ProjectionRewriter2.NullifyImplicitColumns(selectedColumns, context);
            return outer;
        }
    }
}

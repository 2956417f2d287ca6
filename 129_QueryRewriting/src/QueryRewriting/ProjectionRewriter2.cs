/*
 * Splits a single-table Builder into an outer query over a derived table that wraps an inner
 * clone. The outer condition is re-expressed through an alias map built against that derived
 * table. ExpandProjection is the same mapping as a static step, and AggregateRewriter2.Split calls
 * it with its own column lists and function table. NullifyImplicitColumns runs after the split on
 * the inner select list.
 */
namespace QueryRewriting {
    using System.Diagnostics;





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

    internal class ProjectionRewriter2 : AggregateRewriter2 {
        public ProjectionRewriter2(RewriteOptions options)
            : base(options)
        {

        }
        /// <summary>
        /// The substituted expression is cast back to Condition, so substitution must yield a
        /// Condition or the cast throws.
        /// </summary>
        private static Condition SubstituteCondition(Condition condition, KeyedMap<ColumnReference2, ColumnReference2> map) {
            Condition result = (Condition)ExpressionRewriter2.SubstituteColumns((Expression)condition, map);
            return result;
        }
        /// <summary>
        /// The first pass counts columns whose metadata source has an entry for
        /// QueryTranslator.ImplicitItemName. If every column counts, including an empty list,
        /// nothing changes, so the list never becomes all replacements. Otherwise each such column
        /// is swapped at its own index for a NamedItem that keeps its alias and metadata and holds
        /// a Literal of ConstantInfo.t(). One trace message is written per swap.
        /// </summary>
        protected static void NullifyImplicitColumns(ItemList<ColumnReference2> columns, ExecutionContext context) {
            int implicitCount = 0;
            for (int index = 0; index < columns.V(); index++) {
                ColumnReference2 column = columns.d(index);
                ColumnProperties properties = column.GetMetadata();
                if (properties != null) {
                    Column source = properties.d();
                    if (source != null && source.BY(QueryTranslator.ImplicitItemName) != null) {
                        implicitCount++;
                    }
                }
            }
            if (implicitCount == columns.V()) {
                return;
            }
            ITracer tracer = TraceFactory.c((ContextHost)context);
            for (int index = 0; index < columns.V(); index++) {
                ColumnReference2 column = columns.d(index);
                ColumnProperties properties = column.GetMetadata();
                if (properties != null) {
                    Column source = properties.d();
                    if (source != null && source.BY(QueryTranslator.ImplicitItemName) != null) {
                        ColumnReference2 replacement = new NamedItem(column.GetAlias(), new Literal(ConstantInfo.t()), true);
                        replacement.SetMetadata(properties);
                        columns.RemoveAt(index);
                        columns.p(index, replacement);
                        tracer.NP("Implicitly queried column replaced with NULL constant.", (TraceLevel)2);
                    }
                }
            }
        }
        /// <summary>
        /// Returns null for a null condition. Otherwise it fills referenced through SqlHelper.d
        /// with the markers from options.J((ErrorKind)5). It then builds the map from those
        /// references and the caller's lists and function table, and returns the substituted
        /// condition.
        /// </summary>
        public static Condition ExpandProjection(RewriteOptions options, Condition condition, SqlTable table, ItemList<ColumnReference2> outerColumns, ItemList<ColumnReference2> innerColumns, KeyedMap<string, string> functions, ItemList<ColumnReference2> extraColumns) {
            bool missing = condition == null;
            if (!missing) {
                CacheList<object> markers = options.J((ErrorKind)5);
                ItemList<ColumnReference2> referenced = new ItemList<ColumnReference2>();
                SqlHelper.d((Expression)condition, markers, referenced, options, true);
                KeyedMap<ColumnReference2, ColumnReference2> map = ExpressionRewriter2.BuildAliasMap(options, referenced, table, outerColumns, innerColumns, functions, extraColumns);
                Condition result = SubstituteCondition(condition, map);
                return result;
            }
            return null;
        }
        /// <summary>
        /// Returns null unless the statement is a Builder whose table list has V() of 1 and whose
        /// first table's SF() is false. The inner and outer builders are successive clones. Each
        /// side then has its own parts cleared before the derived table links them.
        /// </summary>
        protected override JobHandle Rewrite(RewriteOptions options, ExecutionContext context) {
            TableStatement statement = options.k();

            bool supported = statement is Builder;
            if (!supported) {
                return null;
            }

            ItemList<SqlTable> tables = ((Builder)statement).d();
            // tables.d(0) is read after the count check, so an empty non-null list is skipped.
            bool singleTable = tables != null && tables.V() == 1 && !tables.d(0).SF();
            if (!singleTable)
            {
                return null;
            }

            Builder inner = (Builder)statement.Clone();
            Builder outer = (Builder)inner.Clone();
            outer.ApplyForeignKey(null);
            outer.SetTable(null);
            outer.y(new ItemList<Expression>(), inner.fP());
            outer.L(new ItemList<SqlTable>());
            inner.F(null);
            inner.J(null);
            inner.Bq(new ItemList<AliasedExpression>());
            inner.x(null);
            ItemList<ColumnReference2> innerColumns = inner.GetColumns();

            ItemList<ColumnReference2> outerColumns = new ItemList<ColumnReference2>();
            foreach (ColumnReference2 column in innerColumns)
                outerColumns.Add(new ColumnReference(column.GetAlias(), column.GetAlias()));
            outer.SetColumns(outerColumns);
            Condition where = outer.H();
            CacheList<object> markers = options.J((ErrorKind)5);
            ItemList<ColumnReference2> referenced = new ItemList<ColumnReference2>();
            // referenced is filled before derived exists. BuildAliasMap later keys those
            // references against derived, using no function table and a fresh empty extra list.
            SqlHelper.d((Expression)where, markers, referenced, options, true);

            string alias = tables.d(0).A();
            string tableName = tables.d(0).V();
            SqlTable derived = SqlTable.W(tableName).F(inner).W(alias).k();
            outer.SetTable(derived);
            KeyedMap<ColumnReference2, ColumnReference2> map = ExpressionRewriter2.BuildAliasMap(options, referenced, derived, outerColumns, innerColumns, null, new ItemList<ColumnReference2>());
            // innerColumns goes back onto inner after mapping. The mapped condition reaches outer
            // through ApplyForeignKey, and implicit columns are nulled last.
            inner.SetColumns(innerColumns);
            Condition condition = SubstituteCondition(where, map);
            outer.ApplyForeignKey(condition);
            outer.x(null);
            NullifyImplicitColumns(innerColumns, context);
            return outer;
        }
    }
}

/*
 * Rewrites a statement by nesting a copy of it under a generated alias and then selecting from
 * that nested query. The inner column list comes from a per-column map: each original column is
 * replaced by the columns mapped to it, or kept as a clone when its lookup is null. If the inner
 * list ends up empty, the wrapper's output is cleared and the inner list takes the columns of the
 * first table that FindFirstSourceTable finds. Item columns are then appended to the outer list
 * once each, and the columns that mapping introduced are passed to the outer builder.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class EmptySelectExpander : SqlHelper
    {
        public EmptySelectExpander(RewriteOptions options) : base(options) { }

        protected override JobHandle Rewrite(RewriteOptions options, ExecutionContext context)
        {
            CacheList<object> items = options.J((ErrorKind)0);

            // Returns null, with no builder made, when there are no items or when the statement
            // from options.k() is a ColumnPair.
            if (items == null || items.Yq() == 0) return null;
            if (options.k() is ColumnPair) return null;

            SqlHelper.ColumnMap columnMap = this.BuildColumnMap(options, items);
            ItemList<ColumnReference2> originalColumns = options.k().GetColumns();
            Builder select = (Builder)options.k().Clone();
            ItemList<ColumnReference2> innerColumns = new ItemList<ColumnReference2>();
            ItemList<ColumnReference2> addedColumns = new ItemList<ColumnReference2>();

            ColumnReference2 column;
            ItemList<ColumnReference2> mapped;

            ItemEnumerator<ColumnReference2> enumerator = originalColumns.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    column = enumerator.Current;
                    mapped = columnMap.d(column);
                    // BuildColumnMap stores a list for every column, so an empty list adds nothing
                    // here and that column drops out of the inner select.
                    if (mapped == null) { innerColumns.Add((ColumnReference2)column.Clone()); continue; }

                    ColumnReference2 mappedColumn;
                    ItemEnumerator<ColumnReference2> mappedEnumerator = mapped.H();
                    try
                    {
                        while (mappedEnumerator.MoveNext())
                        {
                            mappedColumn = mappedEnumerator.Current;
                            // This is a reference comparison: a mapped column that is the original
                            // object stays in the inner list but is not counted as added.
                            if (mappedColumn != column) addedColumns.Add(mappedColumn);
                            innerColumns.Add(mappedColumn);
                        }
                    }
                    finally
                    {
                        if (mappedEnumerator != null) mappedEnumerator.Dispose();
                    }
                }
            }
            finally
            {
                if (enumerator != null) enumerator.Dispose();
            }

            // This is captured before any expansion below, so the empty case depends on the mapped
            // columns alone. For example, two columns that both map to empty lists give a count of
            // 0.
            bool selectIsEmpty = innerColumns.V() == 0;

            select = new SelectBuilder(select, true, (SelectBuilder.SelectMode)1);
            select.SetColumns(innerColumns);

            string alias = SqlHelper.d("mq1234567890");
            Builder wrapper = SqlHelper.d(select, alias, null);
            ItemList<ColumnReference2> outerColumns = wrapper.GetColumns();
            if (selectIsEmpty)
            {
                ITracer tracer = TraceFactory.c((ContextHost)context);
                tracer.WriteMessage("Mocking with nested query having an empty SELECT list.", (TraceLevel)2);
                outerColumns.Clear();

                // If no source table is found, the inner list stays empty and the outer list holds
                // only the item columns added below.
                SqlTable source = FindFirstSourceTable(select.d());
                if (source != null)
                {
                    ItemList<ColumnReference2> sourceColumns = QueryTranslator.GetSelectColumns(options.z(), source);
                    innerColumns.y(sourceColumns);

                    // The column listing is only built when the tracer is not a NullTracer and
                    // there is at least one column to list.
                    if (!(tracer is NullTracer) && sourceColumns != null && sourceColumns.V() > 0)
                    {
                        ExpressionFactory factory = ExpressionFactory.c();
                        SqlBuilder message = new SqlBuilder("Empty SELECT list is expanded implicitly with:\"\n");

                        ColumnReference2 sourceColumn;
                        ItemEnumerator<ColumnReference2> sourceEnumerator = sourceColumns.H();
                        try
                        {
                            while (sourceEnumerator.MoveNext())
                            {
                                sourceColumn = sourceEnumerator.Current;
                                message.XX("\t\tSqlColumn: ").XX(factory.J(sourceColumn));
                                message.XX("\n");
                            }
                        }
                        finally
                        {
                            if (sourceEnumerator != null) sourceEnumerator.Dispose();
                        }
                        tracer.WriteMessage(message.ToString(), (TraceLevel)2);
                    }
                }
            }

            // Each item is appended once, with repeats detected by the set's equality on the item
            // objects. Items that are not ColumnReference2 are skipped.
            HashSet<object> added = new HashSet<object>();

            object item;
            Cursor<object> cursor = items.H();
            try
            {
                while (cursor.MoveNext())
                {
                    item = cursor.Current;
                    if (item is ColumnReference2 && !added.Contains(item)) { outerColumns.Add((ColumnReference2)item); added.Add(item); }
                }
            }
            finally
            {
                if (cursor != null) cursor.Dispose();
            }

            SelectBuilder result = new SelectBuilder(wrapper, false, (SelectBuilder.SelectMode)0);
            result.c().y(addedColumns);

            return result;
        }

        /// <summary>
        /// Searches one table tree depth first. Null, SA() or Sn() ends that branch. Sc() returns
        /// the table itself. With SF(), the table is returned unless SH() holds, in which case the
        /// table of its join table.c() is searched. SV() then searches table.n(), which is also
        /// reached when the SF() search found nothing. Returns null when no branch yields a table.
        /// </summary>
        private static SqlTable FindSourceTable(SqlTable table)
        {
            if (table == null || table.SA() || table.Sn()) return null;

            if (table.Sc()) return table;

            if (table.SF())
            {
                if (!table.SH()) return table;

                SqlTable joined = FindSourceTable(table.c().V());
                if (joined != null) return joined;
            }

            if (table.SV())
            {
                SqlTable inner = FindSourceTable(table.n());
                if (inner != null) return inner;
            }

            return null;
        }

        /// <summary>
        /// Tries each table in list order and returns the first non-null FindSourceTable result.
        /// Returns null for a null list or when none qualifies.
        /// </summary>
        private static SqlTable FindFirstSourceTable(ItemList<SqlTable> tables)
        {
            if (tables == null) return null;

            SqlTable table;
            ItemEnumerator<SqlTable> enumerator;
            enumerator = tables.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    table = enumerator.Current;
                    SqlTable source = FindSourceTable(table);
                    if (source != null) return source;
                }
            }
            finally
            {
                if (enumerator != null) enumerator.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Gives every statement column its own fresh list, which SqlHelper.d fills from the items.
        /// The result is an entry per column, possibly with an empty list.
        /// </summary>
        private SqlHelper.ColumnMap BuildColumnMap(RewriteOptions options, CacheList<object> items)
        {
            ItemList<ColumnReference2> columns = options.k().GetColumns();
            SqlHelper.ColumnMap columnMap = new SqlHelper.ColumnMap();
            ColumnReference2 column;
            ItemList<ColumnReference2> mapped;
            ItemEnumerator<ColumnReference2> enumerator = columns.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    column = enumerator.Current;
                    mapped = new ItemList<ColumnReference2>();
                    SqlHelper.d((Expression)column, items, mapped, options, true);
                    columnMap.d((Expression)column, mapped);
                }
            }
            finally
            {
                if (enumerator != null) enumerator.Dispose();
            }
            return columnMap;
        }
    }
}

/*
 * Turns a plain single-table SELECT whose one aggregate is MIN or MAX over a non-nullable column
 * into the same query sorted on that column with a limit of one row. Apply first screens the node
 * with IsNotOptimizable. FindAggregates then picks the aggregate from a clone and checks its
 * column through IsNullableColumn, and RewriteAsOrderedLimit edits the clone. The clone is checked
 * through the query context made in the constructor, and only a Found result copies its columns,
 * ordering and limit back onto the original node. Exceptions in Apply are added to Errors instead
 * of escaping.
 */
using System;
using System.Data.Common;

namespace QueryRewriting
{
    internal sealed class AggregateOptimizer : ResultRewriter
    {
        /// <summary>
        /// Stays null when the host cannot create it, and CanHandle then returns false for every
        /// node.
        /// </summary>
        private IQueryContext queryContext = null;

        public AggregateOptimizer(ProviderKind kind, IConnectionHost host, IDataSource source, ResultList<System.Exception> errors) : base(kind, source, errors)
        {
            try
            {
                // Any failure here is swallowed and leaves queryContext null.
                this.queryContext = host.CreateOutputWriter();
            }
            catch (System.Exception)
            {
            }
        }

        public override void Apply(QueryNode node, QueryScope scope)
        {
            try
            {
                bool flag = !(node is SelectNode);
                if (!flag)
                {
                    flag = AggregateOptimizer.IsNotOptimizable((SelectNode) node);
                    if (!flag)
                    {
                        // Work happens on a clone, so the original node keeps its shape when the
                        // aggregate search fails, the check rejects the rewrite, or an exception
                        // is thrown midway.
                        SelectNode copy = (SelectNode) node.Clone();
                        // A null result means some select item blocks the rewrite, and an empty
                        // one means there was no MIN or MAX to rewrite; both leave the node
                        // untouched.
                        ResultList<AliasedColumn> aggregates = this.FindAggregates(copy.GetFrom(), copy.GetColumns());
                        flag = aggregates != null && !aggregates.IsEmpty();
                        if (flag)
                        {
                            this.RewriteAsOrderedLimit(copy, aggregates);
                            // The rewritten clone is wrapped as a command and passed to the query
                            // context, and only a Found key result accepts it.
                            IKeyStoreSource probe = this.queryContext.GetItem2(new ConnectionSource(new ICommandText((QueryNode) copy), 1));
                            flag = probe.GetKeyInfo() == ResultKind.Found;
                            if (flag)
                            {
                                // Only columns, ORDER BY and LIMIT are copied back, which are the
                                // three parts RewriteAsOrderedLimit changes.
                                node.SetColumns(copy.GetColumns());
                                ((SelectNode) node).SetOrderBy(copy.GetOrderBy());
                                ((SelectNode) node).SetLimit(copy.GetLimit());
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                this.Errors.Add(ex);
            }
        }

        protected internal override bool CanHandle(QueryNode node)
        {
            // Only the Min and Max kinds are handled, and only when the constructor managed to
            // obtain a query context.
            bool result = (this.Kind == ProviderKind.Min || this.Kind == ProviderKind.Max) && this.queryContext != null && ResultRewriter.IsSupported(node);
            return result;
        }

        /// <summary>
        /// Example: for Kind Max and SELECT MAX(price) AS top FROM items, the select list becomes
        /// the column price carrying alias top, ORDER BY becomes price descending, and LIMIT
        /// becomes the integer literal 1. Min gives an ascending sort instead.
        /// </summary>
        private void RewriteAsOrderedLimit(SelectNode select, ResultList<AliasedColumn> aggregates)
        {
            ExpressionList<OrderItem> orderBy = new ExpressionList<OrderItem>();
            using (RowEnumerator<AliasedColumn> enumerator = aggregates.GetItems())
            {
                while (enumerator.MoveNext())
                {
                    AliasedColumn current = enumerator.Current;
                    ColumnReference column = (ColumnReference) current.GetArguments().ItemAt(0);
                    SortDirection direction = (this.Kind == ProviderKind.Max) ? SortDirection.Descending : SortDirection.Ascending;
                    orderBy.Add(new OrderItem(column, direction, false, false));
                    // The aggregate is located in the clone's list by IndexOf, and when found the
                    // aggregate call is swapped for the bare column it sorted on.
                    int index = select.GetColumns().IndexOf(current);
                    bool flag = index != -1;
                    if (flag)
                    {
                        bool hasAlias = current.HasAlias();
                        if (hasAlias)
                        {
                            // The rebuilt reference keeps table, name, qualifiers and flags and
                            // takes the aggregate's alias, so the output column name stays the
                            // same.
                            column = new ColumnReference(column.GetTable(), column.GetName(), current.GetAlias(), column.GetQualifiers(), true, column.GetFlags());
                        }

                        select.GetColumns().SetAt(index, column);
                    }
                }
            }

            // Replaces any existing ordering, which IsNotOptimizable has already required to be
            // empty.
            select.SetOrderBy(orderBy);
            select.SetLimit(new VariableExpression(new SqlValue(ValueKind.Integer, "1")));
        }

        /// <summary>
        /// Returns false only when the select has no GROUP BY, modifiers, HAVING, ORDER BY, LIMIT,
        /// TOP or DISTINCT, reads a single table per NameNormalizer.IsSingleTable, and has at most
        /// one source and no joins.
        /// </summary>
        private static bool IsNotOptimizable(SelectNode select)
        {
            ExpressionList<Expression> groupBy = select.GetGroupBy();
            bool simple = false;
            if (groupBy == null || groupBy.IsEmpty())
            {
                if (((QueryNode) select).GetModifiers() == null || ((QueryNode) select).GetModifiers().IsEmpty())
                {
                    if (select.GetHaving() == null)
                    {
                        if (select.GetOrderBy() == null || select.GetOrderBy().IsEmpty())
                        {
                            if (select.GetLimit() == null && select.GetTop() == null && !select.IsDistinct() && NameNormalizer.IsSingleTable(select.GetFrom()))
                            {
                                if (select.GetSources() == null || select.GetSources().Count() <= 1)
                                {
                                    simple = select.GetJoins() == null || !(select.GetJoins().Count() > 0);
                                }
                            }
                        }
                    }
                }
            }

            bool result = !simple;
            return result;
        }

        /// <summary>
        /// Each select item must be a ColumnAlias, which is allowed and skipped, or an aggregate
        /// call, and any other item returns null. An aggregate qualifies only if its name matches
        /// MIN or MAX for the current Kind ignoring case, its first argument is a column reference,
        /// it has no filter and its column is not nullable.
        /// </summary>
        private ResultList<AliasedColumn> FindAggregates(SelectQuery from, ExpressionList<Expression2> columns)
        {
            ResultList<AliasedColumn> aggregates = new ResultList<AliasedColumn>();
            using (ListEnumerator<Expression2> enumerator = columns.GetItems())
            {
                while (enumerator.MoveNext())
                {
                    Expression2 current = enumerator.Current;
                    bool flag = current is AliasedColumn;
                    if (flag)
                    {
                        AliasedColumn aggregate = (AliasedColumn) current;
                        ExpressionList<Expression> arguments = aggregate.GetArguments();
                        string name = (this.Kind == ProviderKind.Max) ? "MAX" : "MIN";
                        flag = StringHelper.EqualsIgnoreCase(name, current.GetName()) && !arguments.IsEmpty() && arguments.ItemAt(0) is ColumnReference && aggregate.GetFilter() == null;
                        if (!flag)
                        {
                            return null;
                        }

                        ColumnReference column = (ColumnReference) arguments.ItemAt(0);
                        // An unqualified column is looked up in the query's FROM table.
                        SelectQuery table = column.GetTable();
                        flag = table == null;
                        if (flag)
                        {
                            table = from;
                        }

                        // MIN and MAX skip NULLs while a sort does not, so a column that may hold
                        // NULLs, or whose nullability is unknown, stops the rewrite.
                        flag = this.IsNullableColumn(table, column.GetName());
                        if (flag)
                        {
                            return null;
                        }

                        // A second aggregate could come from another row than the first one's
                        // extreme row, so only a single aggregate is rewritten.
                        flag = !aggregates.IsEmpty();
                        if (flag)
                        {
                            return null;
                        }

                        aggregates.Add(aggregate);
                    }
                    else
                    {
                        flag = current is ColumnAlias;
                        if (!flag)
                        {
                            return null;
                        }
                    }
                }
            }

            return aggregates;
        }

        /// <summary>
        /// Looks the column up, ignoring case, in the column list loaded for the table's catalog,
        /// schema and name. An empty list, a missing column or an exception during loading all
        /// yield true, so doubtful columns count as nullable.
        /// </summary>
        private bool IsNullableColumn(SelectQuery table, string column)
        {
            try
            {
                ColumnInfo2[] infos = this.DataSource.LoadColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                bool flag = infos != null && infos.Length > 0;
                if (flag)
                {
                    for (int i = 0; i < infos.Length; i++)
                    {
                        ColumnInfo2 info = infos[i];
                        bool flag2 = StringUtil2.EqualsIgnoreCase(column, info.GetColumnName());
                        if (flag2)
                        {
                            return info.IsNullable();
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return true;
        }
    }
}

/*
 * Two statement handlers. AliasResolver tells SubqueryRewriter whether an aliased call should be
 * expanded and which terms to take from its source. It uses a private tree walker that gathers
 * column references and nested aliased columns that evaluate to nullable expressions.
 * EmptySelectExpander splits a join's select list into an outer query, holding the columns named
 * in the Columns clause, and a derived inner query holding the rest. When nothing is left for the
 * inner query, it fills it with the schema columns of the first base table it finds.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    internal class AliasResolver : SubqueryRewriter
    {
        public AliasResolver(QueryPlanner stmt) : base(stmt)
        {
        }

        /// <summary>
        /// Expands only when the walk records at least one nested nullable aliased column; column
        /// references alone don't count.
        /// </summary>
        protected override bool ShouldExpand(QueryPlanner stmt, AliasedColumn call)
        {
            AliasCollector collector = new AliasCollector(stmt);
            collector.Analyze(call);
            bool expand = !collector.PeekCurrentNode().IsEmpty();
            return expand;
        }

        /// <summary>
        /// Runs a fresh walk and returns the column references first, then the aliased columns,
        /// each in visit order.
        /// </summary>
        protected override ExpressionList<Expression2> GetSourceTerms(QueryPlanner stmt, SelectQuery source, AliasedColumn call)
        {
            AliasCollector collector = new AliasCollector(stmt);
            collector.Analyze(call);
            ExpressionList<Expression2> aggregates = collector.PeekCurrentNode();
            ExpressionList<Expression2> columns = collector.GetColumnItems();
            ExpressionList<Expression2> terms = new ExpressionList<Expression2>();
            if (!columns.IsEmpty())
            {
                terms.AddAll((ICollection<Expression2>)columns);
            }
            terms.AddAll((ICollection<Expression2>)aggregates);
            return terms;
        }

        protected override string[] GetNameParts()
        {
            string[] parts = new string[2];
            parts[0] = "ReplaceAliasInOrderBy";
            parts[1] = "ReplaceAliasInHaving";
            return parts;
        }

        /// <summary>
        /// Its lists are filled by Analyze and never cleared, so each caller creates its own
        /// instance.
        /// </summary>
        private sealed class AliasCollector : SqlTreeRewriter
        {
            private readonly QueryPlanner planner;
            /// <summary>
            /// Counts RewriteExpression calls since Analyze and is never decremented, so it equals
            /// 1 only for the root and is above 1 for everything visited after it.
            /// </summary>
            private int depth;
            private readonly ExpressionList<Expression2> aggregates = new ExpressionList<Expression2>();
            private readonly ExpressionList<Expression2> columns = new ExpressionList<Expression2>();

            public AliasCollector(QueryPlanner planner)
            {
                this.planner = planner;
            }

            public void Analyze(AliasedColumn call)
            {
                depth = 0;
                RewriteExpression((Expression2)call);
            }

            /// <summary>
            /// Hides the base member of the same name and returns the collected aliased columns.
            /// </summary>
            public new ExpressionList<Expression2> PeekCurrentNode()
            {
                return aggregates;
            }

            public ExpressionList<Expression2> GetColumnItems()
            {
                return columns;
            }

            protected override bool VisitNode(QueryNode node)
            {
                return true;
            }

            protected override Expression RewriteOperand(Expression expr)
            {
                if (expr is VariableExpression)
                    return expr;
                return base.RewriteOperand(expr);
            }

            /// <summary>
            /// A ProcedureCallNode is not descended into. An AliasedColumn that evaluates to a
            /// nullable expression is recorded unless it is the root, and its arguments are not
            /// walked. Other aliased columns go to the base walk, and every ColumnReference is
            /// recorded. Example: root f(g(x)) with g nullable records g(x) and never reaches x,
            /// while a nullable root records nothing.
            /// </summary>
            protected override Expression2 RewriteExpression(Expression2 expr)
            {
                depth++;
                if (expr is ProcedureCallNode)
                    return expr;

                if (expr is AliasedColumn)
                {
                    IExpression evaluated = StatementHandler.EvaluateNode((AliasedColumn)expr, planner);
                    if (evaluated != null && evaluated.IsNullable())
                    {
                        if (depth > 1)
                        {
                            aggregates.Add(expr);
                        }
                        return expr;
                    }
                }
                else if (expr is ColumnReference)
                {
                    columns.Add(expr);
                    return expr;
                }

                return base.RewriteExpression(expr);
            }
        }
    }

    internal class EmptySelectExpander : StatementHandler
    {
        public EmptySelectExpander(QueryPlanner stmt) : base(stmt)
        {
        }

        /// <summary>
        /// Returns null unless the Columns clause has entries and the tree is a JoinNode. Items
        /// found in that clause stay on the outer query, and every other item is cloned into an
        /// inner query built from a clone of the join. Example: SELECT a, b, c with Columns [a]
        /// gives outer [a] over inner [b, c].
        /// </summary>
        protected override ColumnSetNode CreateStatement(QueryPlanner stmt, IStateNode opt_ctx)
        {
            ResultList<object> kept_cols = stmt.GetClauses(ContextKey.Columns);
            if (!(kept_cols != null && !kept_cols.IsEmpty()))
                return null;
            if (!(stmt.GetQueryTree() is JoinNode))
                return null;

            ExpressionList<Expression2> select_list = stmt.GetQueryTree().GetSelectList();
            ExpressionList<Expression2> nsq_select_list = new ExpressionList<Expression2>();
            SelectNode inner = new DerivedQueryBuilder((SelectNode)stmt.GetQueryTree().Clone(), true, DerivedQueryBuilder.OutputFlags.Expanded);
            inner.SetSelectList(nsq_select_list);
            string name = StatementHandler.CreateUniqueName("NESTED_QUERY_mq1234567890");
            SelectNode outer = StatementHandler.CreateNamedNode(inner, name, null);
            ExpressionList<Expression2> outer_select_list = outer.GetSelectList();
            using (ListEnumerator<Expression2> it = select_list.Enumerate())
            {
                while (it.MoveNext())
                {
                    Expression2 col = it.Current;
                    if (kept_cols.Contains(col))
                        outer_select_list.Add(col);
                    else
                        nsq_select_list.Add((Expression2)col.Clone());
                }
            }

            // When every item was kept, the outer list is emptied, and the inner takes the schema
            // columns of the first base table found, or none if there is no table. The outer is
            // then rebuilt from the Columns clause.
            if (nsq_select_list.IsEmpty())
            {
                // opt_ctx must be a CacheRequest here, or the cast throws InvalidCastException.
                IQueryTracer tracer = QueryExecutionModel.GetTracer((CacheRequest)opt_ctx);
                tracer.TraceMarkedText("Mocking with nested query having an empty SELECT list.", LogLevel.Info);
                outer_select_list.Clear();
                SelectQuery table = FindFirstBaseTable(inner.GetSources());
                if (table != null)
                {
                    ExpressionList<Expression2> table_cols = SchemaColumnExpander.Expand(stmt.GetSettings(), table);
                    nsq_select_list.AddAll((ICollection<Expression2>)table_cols);
                    // The column listing is built only for a tracer other than NullTraceWriter and
                    // a non-empty expansion.
                    if (!(tracer is NullTraceWriter || table_cols == null || table_cols.IsEmpty()))
                    {
                        Printer printer = Printer.GetDefault();
                        TextBuilder message = new TextBuilder("Empty SELECT list is expanded implicitly with:\"\n");
                        using (ListEnumerator<Expression2> it = table_cols.Enumerate())
                        {
                            while (it.MoveNext())
                            {
                                Expression2 col = it.Current;
                                message.Append("\t\tSqlColumn: ").Append(printer.Print(col));
                                message.Append("\n");
                            }
                        }
                        tracer.TraceMarkedText(message.ToString(), LogLevel.Info);
                    }
                }

                // Re-adds the Expression2 entries in clause order; the set drops repeats by its
                // equality, so a column listed twice appears once.
                HashSet<object> added = new HashSet<object>();
                using (RowEnumerator<object> it = kept_cols.Enumerate())
                {
                    while (it.MoveNext())
                    {
                        object col = it.Current;
                        if (col is Expression2 && !added.Contains(col))
                        {
                            outer_select_list.Add((Expression2)col);
                            added.Add(col);
                        }
                    }
                }
            }

            return new DerivedQueryBuilder(outer, false, DerivedQueryBuilder.OutputFlags.None);
        }

        /// <summary>
        /// Only a named source without a source of its own qualifies, and an empty one is returned
        /// at once. With a WHERE, a source lacking a nested source is the answer; otherwise the
        /// WHERE's query is searched, then the parent chain. Returns null when every path fails.
        /// </summary>
        private static SelectQuery FindBaseTable(SelectQuery source)
        {
            if (!(source != null && !source.HasSource() && !source.HasNoName()))
                return null;
            if (source.IsEmpty())
                return source;

            if (source.HasWhere())
            {
                if (!source.HasNestedSource())
                    return source;
                SelectQuery nested = FindBaseTable(source.GetWhere().GetQuery());
                if (nested != null)
                    return nested;
            }

            if (source.HasParent())
            {
                SelectQuery parent = FindBaseTable(source.GetParent());
                if (parent != null)
                    return parent;
            }

            return null;
        }

        /// <summary>
        /// Returns the first base table found in list order, or null for a null list or when none
        /// is found.
        /// </summary>
        private static SelectQuery FindFirstBaseTable(ExpressionList<SelectQuery> sources)
        {
            if (sources == null)
                return null;

            using (ListEnumerator<SelectQuery> it = sources.Enumerate())
            {
                while (it.MoveNext())
                {
                    SelectQuery table = FindBaseTable(it.Current);
                    if (table != null)
                        return table;
                }
            }

            return null;
        }
    }
}

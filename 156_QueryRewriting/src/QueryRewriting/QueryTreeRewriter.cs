/*
 * Binds table-qualified column references in SELECT statements to the FROM sources they name,
 * walking joins and nested queries. Visit handles each SELECT by collecting its sources and
 * handing a ReferenceResolver to RewriteSelect, which passes the select list, join conditions,
 * WHERE, HAVING, GROUP BY and ORDER BY through QueryExpressionUtils.RewriteExpression. The
 * resolver's Compare accepts nested-query conditions and table-qualified references, and Merge
 * turns a reference into an aliased expression tied to its source or sends a nested SELECT back
 * through RewriteSelect with a resolver whose inner sources come first. Failures while rewriting a
 * joined parent query are collected in Errors.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace QueryRewriting
{
    internal sealed class QueryTreeRewriter : ExpressionVisitor
    {
        /// <summary>
        /// Shared by every instance for collecting sources at the top level and in nested
        /// resolvers.
        /// </summary>
        private static IRecordMatcher matcher = new NameComparisonOptions(true);

        /// <summary>
        /// Carries the sources a reference may bind to, the current select list, and a mode naming
        /// the clause being rewritten.
        /// </summary>
        internal sealed class ReferenceResolver : INodeComparer
        {
            private readonly ExpressionList<SelectQuery> sources;

            private readonly ExpressionList<Expression2> columns;

            private QueryTreeRewriter owner;

            private IDataSource dataSource;

            /// <summary>
            /// WithMode sets this field on the same instance and returns it, so a mode stays in
            /// force for later uses of this resolver until changed again.
            /// </summary>
            private ResolveMode mode = ResolveMode.Default;

            public ReferenceResolver(ExpressionList<SelectQuery> sources, ExpressionList<Expression2> columns, QueryTreeRewriter owner, IDataSource dataSource)
            {
                this.sources = sources;
                this.columns = columns;
                this.owner = owner;
                this.dataSource = dataSource;
            }

            public QueryTreeRewriter.ReferenceResolver WithMode(ResolveMode mode)
            {
                this.mode = mode;
                return this;
            }

            /// <summary>
            /// A resolver for a nested SELECT over its own FROM sources followed by these sources,
            /// so inner aliases bind first and outer ones remain reachable.
            /// </summary>
            internal QueryTreeRewriter.ReferenceResolver ForNested(SelectNode select)
            {
                // Order matters: Merge takes the first source whose alias matches, so an inner
                // alias hides an outer one of the same name. The new resolver starts in the
                // default mode and uses the nested select's own columns.
                ExpressionList<SelectQuery> scoped = new ExpressionList<SelectQuery>();
                ExpressionList<SelectQuery> inner = NameNormalizer.CollectSources(select, QueryTreeRewriter.matcher);
                for (int i = 0; i < inner.Count(); i++)
                {
                    scoped.Add(inner.ItemAt(i));
                }

                for (int i = 0; i < this.sources.Count(); i++)
                {
                    scoped.Add(this.sources.ItemAt(i));
                }

                return new QueryTreeRewriter.ReferenceResolver(scoped, select.GetColumns(), this.owner, this.dataSource);
            }

            /// <summary>
            /// Returns true for nested-query conditions and for column references that name a table
            /// without schema or catalog; unqualified references and references with a schema or
            /// catalog return false. Merge casts to exactly these two node kinds.
            /// </summary>
            public bool Compare(Expression node, Expression parent)
            {
                bool result;
                if ((node as TerminalCondition) != null)
                {
                    result = true;
                    return result;
                }

                bool flag = node is ColumnReference && ((ColumnReference) node).GetTable() != null;
                if (!flag)
                {
                    result = false;
                    return result;
                }

                SelectQuery table = ((ColumnReference) node).GetTable();
                flag = table.GetSchema() != null || table.GetCatalog() != null;
                if (flag)
                {
                    result = false;
                    return result;
                }

                flag = this.mode != ResolveMode.OrderBy && this.mode != ResolveMode.GroupBy && this.mode != ResolveMode.Having;
                if (!flag)
                {
                    bool found = false;
                    ColumnReference column = (ColumnReference) node;
                    using (ListEnumerator<Expression2> enumerator = this.columns.GetItems())
                    {
                        while (enumerator.MoveNext())
                        {
                            Expression2 current = enumerator.Current;
                            flag = current.HasAlias() && StringUtil2.EqualsIgnoreCase(current.GetAlias(), column.GetName()) && column.GetTable() == null;
                            if (flag)
                            {
                                found = true;
                                break;
                            }
                        }
                    }

                    flag = found;
                    if (flag)
                    {
                        result = false;
                        return result;
                    }
                }

                result = true;
                return result;
            }

            public Expression Merge(Expression node, Expression parent)
            {
                bool flag = node is TerminalCondition;
                Expression result;
                if (flag)
                {
                    // The nested SELECT gets its own resolver, so inner aliases bind first and outer
                    // ones remain reachable.
                    SelectNode sub = (SelectNode) ((TerminalCondition) node).GetSource();
                    // A nested query without FROM has nothing to bind; either way the node itself
                    // is returned, with the nested select changed in place.
                    if (sub.GetFrom() != null)
                    {
                        this.owner.RewriteSelect(sub, this.ForNested(sub), this.dataSource);
                    }
                    result = node;
                    return result;
                }

                ColumnReference column = (ColumnReference) node;
                SelectQuery match = null;
                using (ListEnumerator<SelectQuery> enumerator = this.sources.GetItems())
                {
                    while (enumerator.MoveNext())
                    {
                        SelectQuery current = enumerator.Current;
                        // The reference's table alias is compared to each source's alias ignoring
                        // case; the first match wins, and with no match the reference is returned
                        // unchanged.
                        flag = StringUtil2.EqualsIgnoreCase(column.GetTable().GetAlias(), current.GetAlias());
                        if (flag)
                        {
                            match = current;
                            break;
                        }
                    }
                }

                flag = match == null;
                Expression result2;

                if (flag)
                {
                    result2 = column;
                }
                else
                {
                    flag = column.HasAlias();
                    if (flag)
                    {
                        // The built expression ties the column to its matching source and keeps
                        // the reference's alias when it has one.
                        result2 = new AliasBuilder().WithExpression(column).WithSource(match).WithAlias(column.GetAlias()).Build();
                    }
                    else
                    {
                        result2 = new AliasBuilder().WithExpression(column).WithSource(match).Build();
                    }
                }

                result = result2;
                return result;
            }
        }

        public QueryTreeRewriter(ExpressionVisitor parent, ResultList<System.Exception> errors) : base(parent, errors)
        {
        }

        /// <summary>
        /// Joins are split into their two sides; any other ColumnSetNode is taken as a SelectNode,
        /// walked with an ErrorCollectingWalker and then rewritten only when it has a FROM clause.
        /// </summary>
        public override void Visit(QueryNode node, IDataSource source, QueryScope scope)
        {
            bool flag = node as ColumnSetNode != null;
            if (flag)
            {
                flag = node as JoinNode != null;
                if (flag)
                {
                    this.Visit(((JoinNode) node).GetLeft(), source, scope);
                    this.Visit(((JoinNode) node).GetRight(), source, scope);
                }
                else
                {
                    SelectNode select = (SelectNode) node;
                    ErrorCollectingWalker walker = new ErrorCollectingWalker(this, this.Errors, source, scope);
                    walker.Walk(select);
                    flag = select.GetFrom() != null;
                    if (flag)
                    {
                        ExpressionList<SelectQuery> sources = NameNormalizer.CollectSources(select, QueryTreeRewriter.matcher);
                        QueryTreeRewriter.ReferenceResolver resolver = new QueryTreeRewriter.ReferenceResolver(sources, select.GetColumns(), this, source);
                        this.RewriteSelect(select, resolver, source);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the parts of the select in a fixed order: select list, join chain, WHERE,
        /// HAVING, GROUP BY, ORDER BY. Because WithMode changes the resolver itself, HAVING, GROUP
        /// BY and ORDER BY each set their mode just before use, and the resolver keeps the last
        /// mode set when this returns.
        /// </summary>
        private void RewriteSelect(SelectNode select, QueryTreeRewriter.ReferenceResolver resolver, IDataSource source)
        {
            bool flag;
            ExpressionList<Expression2> columns = select.GetColumns();
            ExpressionList<Expression2> rewritten = new ExpressionList<Expression2>();
            for (int i = 0; i < columns.Count(); i++)
            {
                Expression2 column = columns.ItemAt(i);
                flag = column as ProcedureCallNode != null;
                if (flag)
                {
                    // A procedure call in the select list keeps its node, but the query inside it
                    // is rewritten with a nested resolver so its own sources bind first.
                    ProcedureCall call = (ProcedureCall) ((ProcedureCallNode) column).GetInner();
                    ColumnSetNode query = call.GetQuery();
                    flag = query.GetFrom() != null;
                    if (flag)
                    {
                        this.RewriteSelect((SelectNode) query, resolver.ForNested((SelectNode) query), source);
                    }

                    rewritten.Add(column);
                }
                else
                {
                    Expression2 item = (Expression2) QueryExpressionUtils.RewriteExpression(column, null, resolver);
                    rewritten.Add(item);
                }
            }

            select.SetColumns(rewritten);
            SelectQuery from = select.GetFrom();
            // GetWhere on the FROM source yields the first link of the join chain, and each joined
            // source's GetWhere yields the next, until null.
            TableSource join = from.GetWhere();
            while (join != null)
            {
                PredicateNode condition = join.GetCondition();
                SelectQuery joined = join.GetSource();
                // A joined source with a parent query is handled by wrapping that parent in a
                // fresh SELECT with an empty select list and visiting it; an exception is added to
                // Errors so the remaining joins still get rewritten.
                flag = joined.HasParent();
                if (flag)
                {
                    SelectNode nested = new SelectNode((ConnectionOptions) null);
                    nested.SetColumns(new ExpressionList<Expression2>());
                    nested.SetFrom(joined.GetParent());
                    try
                    {
                        this.Visit(nested, source, QueryScope.Create(nested));
                    }
                    catch (System.Exception ex)
                    {
                        this.Errors.Add(ex);
                    }

                    // If visiting put a different FROM on the wrapper, the joined source is
                    // rebuilt around it, keeping its name, alias and link to the next join, with
                    // hints, pivot, unpivot and sample cleared.
                    flag = joined.GetParent() != nested.GetFrom();
                    if (flag)
                    {
                        joined = SelectQuery.StartQualified(null, null, joined.GetName()).WithAlias(joined.GetAlias()).WithWhere(joined.GetWhere()).WithSubquery(nested.GetFrom()).WithHints(null).WithPivot(null).WithUnpivot(null).WithSample(null).Build();
                    }
                }

                // A rebuilt source needs a new TableSource with the same join type, condition and
                // outer and lateral flags, swapped into the FROM tree; join is moved to it so the
                // condition step below replaces the right link.
                flag = joined != join.GetSource();
                if (flag)
                {
                    TableSource replacement = new TableSource(join.GetJoinType(), joined, join.GetCondition(), join.IsOuter(), join.IsLateral());
                    from = QueryExpressionUtils.ReplaceFilter(from, join, replacement);
                    join = replacement;
                }

                // The ON condition is rewritten with the same resolver, and the link is replaced
                // again only when the rewrite returned a new object.
                PredicateNode rewrittenCondition = (PredicateNode) QueryExpressionUtils.RewriteExpression(condition, null, resolver);
                flag = condition != rewrittenCondition;
                if (flag)
                {
                    from = QueryExpressionUtils.ReplaceFilter(from, join, new TableSource(join.GetJoinType(), join.GetSource(), rewrittenCondition, join.IsOuter(), join.IsLateral()));
                }

                // The walk continues from the joined source, which may be the rebuilt one.
                join = joined.GetWhere();
            }

            select.SetFrom(from);
            flag = select.GetWhereClause() != null;
            if (flag)
            {
                select.SetWhereClause((PredicateNode) QueryExpressionUtils.RewriteExpression(select.GetWhereClause(), null, resolver));
            }

            flag = select.GetHaving() != null;
            if (flag)
            {
                select.SetHaving((PredicateNode) QueryExpressionUtils.RewriteExpression(select.GetHaving(), null, resolver.WithMode(ResolveMode.Having)));
            }

            ExpressionList<Expression> groupBy = select.GetGroupBy();
            for (int i = 0; i < groupBy.Count(); i++)
            {
                Expression item = groupBy.ItemAt(i);
                Expression rewrittenItem = QueryExpressionUtils.RewriteExpression(item, null, resolver.WithMode(ResolveMode.GroupBy));
                // GROUP BY and ORDER BY items are replaced only when the rewrite returned a
                // different object; the others stay as they were.
                flag = rewrittenItem != item;
                if (flag)
                {
                    groupBy.SetAt(i, rewrittenItem);
                }
            }

            select.SetGroupBy(groupBy, select.GetGroupingOption());
            ExpressionList<OrderItem> orderBy = select.GetOrderBy();
            for (int i = 0; i < orderBy.Count(); i++)
            {
                OrderItem orderItem = orderBy.ItemAt(i);
                Expression rewrittenExpression = QueryExpressionUtils.RewriteExpression(orderItem.GetExpression(), null, resolver.WithMode(ResolveMode.OrderBy));
                flag = rewrittenExpression != orderItem.GetExpression();
                if (flag)
                {
                    orderBy.SetAt(i, new OrderItem(rewrittenExpression, orderItem.GetDirection(), orderItem.GetNullsFirst(), orderItem.GetNullsLast()));
                }
            }

            select.SetOrderBy(orderBy);
        }
    }
}

/*
 * Rewrites a query's ordering and select list around select items. Set operations are visited
 * branch by branch, and a plain scope has its nested queries visited first. When h() holds and a
 * select source is non-deterministic, order items are mapped onto select columns through
 * ParameterNameCollector. The whole query is then moved into a nested query that the outer scope
 * reads by ColumnRef. Otherwise, when h() holds, there are no filters and no aggregate is
 * selected, the select sources are copied into the filters and m(false) is applied.
 */
using System;
using System.ComponentModel.Design;

namespace DataProviders
{
    internal sealed class ColumnAliasRewriter : RewriteVisitor
    {
        public ColumnAliasRewriter(RewriteVisitor parent, ItemList<System.Exception> errors) : base(parent, errors) { }

        public override void Visit(CommandParameters node, ExecutionState state)
        {
            if (node is Mix)
            {
                Mix setOperation = (Mix)node;
                this.Visit(setOperation.GetInner(), state);
                this.Visit(setOperation.GetOuter(), state);
                return;
            }
            node.Accept(new NestedQueryVisitor(this, b, state));
            QueryScope scope = (QueryScope)node;
            if (scope.GetPrimaryItem() == null)
            {
                return;
            }
            if (scope.h() && ExpressionAnalyzer.ContainsNonDeterministic(scope.GetSources()))
            {
                ExprList<OrderItem> joins = scope.GetJoins();
                if (joins != null && joins.j() > 0)
                {
                    ExprList<OrderItem> rewritten = (ExprList<OrderItem>)joins.Mk();
                    // CollectNames must run before IsLess and Min, since both read the items and
                    // keys it stores. IsLess decides whether an order expression can be expressed
                    // through a select item, and Min returns the replacement.
                    ParameterNameCollector collector = new ParameterNameCollector();
                    collector.CollectNames(scope.GetSources());
                    for (int k = 0; k < rewritten.j(); k++)
                    {
                        OrderItem item = rewritten.P(k);
                        SqlExpr expression = item.C();
                        // One order expression that cannot be matched ends the visit for this
                        // scope, so SetJoins and the wrap below are both skipped.
                        if (!collector.IsLess(expression, null))
                        {
                            return;
                        }
                        SqlExpr replacement = collector.Min(expression, null);
                        // Min returns the same object when no function key matches, for example
                        // for a ColumnRef that IsLess accepted by its j() alone; such items are
                        // kept. A replacement OrderItem keeps s(), F() and v() of the old one.
                        if (!object.ReferenceEquals(replacement, expression))
                        {
                            rewritten.m(k, new OrderItem(replacement, item.s(), item.F(), item.v()));
                        }
                    }
                    scope.SetJoins(rewritten);
                }
                // The outer query selects one ColumnRef per source, built from that source's j(),
                // and uses the same references as its filters, so both line up one to one with the
                // inner select list.
                ExprList<ExprNode> columns = new ExprList<ExprNode>();
                ExprList<ExprNode> sources = new ExprList<ExprNode>();
                foreach (ExprNode source in scope.GetSources())
                {
                    sources.Add(source);
                    columns.Add(new ColumnRef(source.j()));
                }
                ExprList<SqlExpr> filters = new ExprList<SqlExpr>();
                foreach (ExprNode column in columns)
                {
                    filters.Add(column);
                }
                // The inner query takes the original select list, where, condition, filters,
                // grouping, primary item and IsDistinct, with an empty order list, so only the
                // outer scope orders. It is aliased with the primary item's schema name.
                QueryScope inner = new QueryScope(sources, scope.GetWhere(), scope.GetCondition(), new ExprList<OrderItem>(), scope.GetFilters(), scope.IsGrouped(), scope.GetPrimaryItem(), ((CommandParameters)scope).W(), scope.IsDistinct(), null, null, false, ((CommandParameters)scope).l());
                Mid nested = Mid.ForNestedQuery(inner).WithAlias(scope.GetPrimaryItem().GetSchemaName()).Build();
                scope.SetSources(columns);
                scope.SetFilters(filters, scope.IsGrouped());
                scope.SetPrimaryItem(nested);
                scope.m(false);
                scope.SetCondition(null);
                scope.SetWhere(null);
            }
            else if (scope.h() && scope.GetFilters().j() == 0 && !ExpressionAnalyzer.ContainsAggregate(scope.GetSources()))
            {
                ExprList<SqlExpr> filters = scope.GetFilters();
                foreach (ExprNode source in scope.GetSources())
                {
                    if (source.h())
                    {
                        filters.Add(new ColumnRef(source.j()));
                    }
                    else
                    {
                        filters.Add(source);
                    }
                }
                scope.m(false);
                scope.SetFilters(filters, scope.IsGrouped());
            }
        }

        internal sealed class ParameterNameCollector : IPairComparer
        {
            private ExprList<ExprNode> items;
            private ItemList<string> keys;
            private ColumnNamer namer;

            /// <summary>
            /// If ColumnNamer.Y() throws, namer stays null. IsLess then returns false, so the
            /// caller stops before any order rewrite.
            /// </summary>
            public ParameterNameCollector()
            {
                try { namer = ColumnNamer.Y(); }
                catch (System.Exception) { }
            }

            public void CollectNames(ExprList<ExprNode> items)
            {
                this.items = items;
                keys = new ItemList<string>();
                foreach (ExprNode item in items)
                {
                    // keys stays the same length as items, because a null is added for each item
                    // that is not a FuncCall or whose naming throws. Index g therefore refers to
                    // the same item in both lists.
                    bool added = false;
                    try
                    {
                        if (namer != null && item is FuncCall)
                        {
                            keys.Add(namer.s(item));
                            added = true;
                        }
                    }
                    catch (System.Exception) { }
                    if (!added)
                    {
                        keys.Add(null);
                    }
                }
            }

            public bool IsLess(SqlExpr expression, SqlExpr other)
            {
                if (namer == null || !(expression is ExprNode))
                {
                    return false;
                }
                // A ColumnRef whose j() matches a select item's j() under KeywordValidator.QO is
                // accepted at once; otherwise it is named like any other expression.
                if (expression is ColumnRef)
                {
                    ColumnRef column = (ColumnRef)expression;
                    for (int g = 0; g < items.j(); g++)
                    {
                        ExprNode item = items.P(g);
                        if (KeywordValidator.QO(column.j(), item.j()))
                        {
                            return true;
                        }
                    }
                }
                string key;
                try { key = namer.s(expression); }
                catch (System.Exception)
                {
                    return false;
                }
                for (int g = 0; g < items.j(); g++)
                {
                    string candidate = keys.GetItemAt(g);
                    // Entries for which KeywordValidator.uh holds are skipped. A remaining entry
                    // must equal the key exactly: ordering by f(x) with select list [f(x), y]
                    // matches index 0 if namer.s gives the same key for both f(x) nodes.
                    if (KeywordValidator.uh(candidate))
                    {
                        continue;
                    }
                    if (key.Equals(candidate))
                    {
                        return true;
                    }
                }
                return false;
            }

            public SqlExpr Min(SqlExpr expression, SqlExpr other)
            {
                if (namer == null || !(expression is ExprNode))
                {
                    return expression;
                }
                string key;
                try { key = namer.s(expression); }
                catch (System.Exception) { return expression; }
                for (int g = 0; g < items.j(); g++)
                {
                    ExprNode item = items.P(g);
                    string candidate = keys.GetItemAt(g);
                    if (KeywordValidator.uh(candidate))
                    {
                        continue;
                    }
                    // The first matching select item wins and is referred to by a new ColumnRef
                    // from its j(). With no match, the input comes back unchanged, and the caller
                    // reads that as no replacement.
                    if (key.Equals(candidate))
                    {
                        return new ColumnRef(item.j());
                    }
                }
                return expression;
            }
        }
    }
}

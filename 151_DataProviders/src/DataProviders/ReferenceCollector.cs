/*
 * Collects the column references that can be reached from a condition tree by walking it
 * recursively from the top. Collect makes a new list and starts at VisitCondition. Five mutually
 * recursive visitors then branch on the runtime type: condition, general expression, node, query
 * and joined item. They share that one list and add entries to it in the order of the walk. Only
 * ColumnRef nodes are added. Named references and parameters are followed to their targets, and
 * any type that no branch matches adds nothing.
 */
using System;

namespace DataProviders
{
    internal sealed class ReferenceCollector
    {
        /// <summary>
        /// A null condition matches none of the type checks in VisitCondition, so the result is an
        /// empty list.
        /// </summary>
        public static ItemList<ExprNode> Collect(ValueExpr condition)
        {
            ItemList<ExprNode> result = new ItemList<ExprNode>();
            VisitCondition(result, condition);
            ItemList<ExprNode> collected = result;
            return collected;
        }
        private static void VisitNode(ItemList<ExprNode> list, ExprNode node)
        {
            SqlExpr argument;
            // Each branch here sets flag to the negation of a type test, so `if (!flag)` runs the
            // branch for a matching type. The same pattern is used throughout.
            bool flag = !(node is FuncCall);
            if (!flag)
            {
                // Each argument of a function call is visited as a general expression, so column
                // references nested inside calls are collected too.
                ExprEnumerator<SqlExpr> arguments = ((FuncCall)node).X().GetItemEnumerator();
                try
                {
                    while (arguments.MoveNext())
                    {
                        argument = arguments.Current;
                        VisitExpr(list, argument);
                    }
                }
                finally
                {
                    // The enumerator is disposed even when a nested visit throws.
                    flag = arguments == null;
                    if (!flag)
                    {
                        ((IDisposable)arguments).Dispose();
                    }
                }
            }
            else
            {
                // A NamedReference or ParameterExpr is not added itself. Its GetTarget() result is
                // visited instead, so a reference that resolves to a column adds that ColumnRef.
                flag = (node is NamedReference || node is ParameterExpr);
                if (!flag)
                {
                    // Only ColumnRef ends up in the list. Any other ExprNode type stops the walk
                    // at this point.
                    flag = !(node is ColumnRef);
                    if (!flag)
                    {
                        list.Add(node);
                    }
                }
                else
                {
                    VisitExpr(list, node.GetTarget());
                }
            }
        }
        /// <summary>
        /// Visits the item's source query first. If GetArguments() returns a join, it then visits
        /// j() as a condition, recurses into h() as the next item, and finally visits each
        /// expression from GetJoinSpec().N(), in that order.
        /// </summary>
        private static void VisitItem(ItemList<ExprNode> list, Mid item)
        {
            VisitQuery(list, item.GetSource());
            JoinNode join = item.GetArguments();
            SqlExpr expr;
            // With a null join only the source query is visited.
            bool flag = join == null;
            if (!flag)
            {
                VisitCondition(list, join.j());
                VisitItem(list, join.h());
                ExprEnumerator<SqlExpr> exprs = item.GetJoinSpec().N().GetItemEnumerator();
                try
                {
                    while (exprs.MoveNext())
                    {
                        expr = exprs.Current;
                        VisitExpr(list, expr);
                    }
                }
                finally
                {
                    flag = exprs == null;
                    if (!flag)
                    {
                        ((IDisposable)exprs).Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// A Mix visits its inner query before its outer one. A QueryScope visits its sources, then
        /// its condition, then its items. Other query types contribute nothing.
        /// </summary>
        private static void VisitQuery(ItemList<ExprNode> list, QueryNode query)
        {
            Mix combined;
            QueryScope scope;
            ExprNode source;
            Mid item;
            bool flag = !(query is Mix);
            if (!flag)
            {
                combined = (Mix)query;
                VisitQuery(list, combined.GetInner());
                VisitQuery(list, combined.GetOuter());
            }
            else
            {
                flag = !(query is QueryScope);
                if (!flag)
                {
                    scope = (QueryScope)query;
                    ExprEnumerator<ExprNode> sources = scope.GetSources().GetItemEnumerator();
                    try
                    {
                        while (sources.MoveNext())
                        {
                            source = sources.Current;
                            VisitNode(list, source);
                        }
                    }
                    finally
                    {
                        flag = sources == null;
                        if (!flag)
                        {
                            ((IDisposable)sources).Dispose();
                        }
                    }
                    // The scope condition is visited after every source and before any item, so
                    // its references appear between theirs in the list.
                    VisitCondition(list, scope.GetCondition());
                    ExprEnumerator<Mid> items = scope.GetItems().GetItemEnumerator();
                    try
                    {
                        while (items.MoveNext())
                        {
                            item = items.Current;
                            VisitItem(list, item);
                        }
                    }
                    finally
                    {
                        flag = items == null;
                        if (!flag)
                        {
                            ((IDisposable)items).Dispose();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The type checks run in this order and only the first match is handled, so an object that
        /// passes several checks is visited as an ExprNode first. A null expression matches nothing
        /// and is skipped.
        /// </summary>
        private static void VisitExpr(ItemList<ExprNode> list, SqlExpr expr)
        {
            SqlExpr element;
            bool flag = !(expr is ExprNode);
            if (!flag)
            {
                VisitNode(list, (ExprNode)expr);
            }
            else
            {
                flag = !(expr is ScopeLink);
                if (!flag)
                {
                    // A ScopeLink leads into a subquery, which is walked through VisitQuery.
                    VisitQuery(list, ((ScopeLink)expr).GetScope());
                }
                else
                {
                    flag = !(expr is BinaryExpression);
                    if (!flag)
                    {
                        VisitExpr(list, ((BinaryExpression)expr).h());
                        VisitExpr(list, ((BinaryExpression)expr).j());
                    }
                    else
                    {
                        flag = !(expr is ValueExpr);
                        if (!flag)
                        {
                            // A ValueExpr goes back to VisitCondition, which closes the mutual
                            // recursion between the two visitors.
                            VisitCondition(list, (ValueExpr)expr);
                        }
                        else
                        {
                            flag = !(expr is ArrayNode);
                            if (!flag)
                            {
                                // Array elements are visited in index order.
                                SqlExpr[] elements = ((ArrayNode)expr).X();
                                int index = 0;
                                while (index < elements.Length)
                                {
                                    element = elements[index];
                                    VisitExpr(list, element);
                                    index++;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Dispatches on the condition's runtime type, in the same first-match-wins order as
        /// VisitExpr.
        /// </summary>
        private static void VisitCondition(ItemList<ExprNode> list, ValueExpr condition)
        {
            CaseExpr caseExpr;
            ParenExpr paren;
            UnionNode union;
            CaseNode caseNode;
            SqlExpr nested;
            BinaryExpr binary;
            bool flag = !(condition is CaseExpr);
            if (!flag)
            {
                caseExpr = (CaseExpr)condition;
                // For a CaseExpr, j() is visited before Q().
                VisitExpr(list, caseExpr.j());
                VisitExpr(list, caseExpr.Q());
            }
            else
            {
                flag = !(condition is ParenExpr);
                if (!flag)
                {
                    paren = (ParenExpr)condition;
                    VisitExpr(list, paren.r());
                }
                else
                {
                    flag = !(condition is UnionNode);
                    if (!flag)
                    {
                        union = (UnionNode)condition;
                        // For a UnionNode, only the query returned by O() is visited.
                        VisitQuery(list, union.O());
                    }
                    else
                    {
                        flag = !(condition is CaseNode);
                        if (!flag)
                        {
                            caseNode = (CaseNode)condition;
                            VisitExpr(list, caseNode.VJ());
                            nested = caseNode.Vn();
                            // Vn() may be null. When it is set, it must be a ScopeLink, or the
                            // cast below throws.
                            flag = nested == null;
                            if (!flag)
                            {
                                VisitQuery(list, ((ScopeLink)nested).GetScope());
                            }
                        }
                        else
                        {
                            flag = !(condition is BinaryExpr);
                            if (!flag)
                            {
                                binary = (BinaryExpr)condition;
                                // When VJ() is null, both VJ() and Vn() are skipped, but Vk()
                                // below is still visited.
                                flag = binary.VJ() == null;
                                if (!flag)
                                {
                                    VisitExpr(list, binary.VJ());
                                    // Vn() is visited only when QO returns false for "PREDICT
                                    // TRUE" and Vc().
                                    flag = KeywordValidator.QO("PREDICT TRUE", binary.Vc());
                                    if (!flag)
                                    {
                                        VisitExpr(list, binary.Vn());
                                    }
                                }
                                VisitExpr(list, binary.Vk());
                            }
                        }
                    }
                }
            }
        }
    }
}

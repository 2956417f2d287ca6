/*
 * Gives a query scope that has no primary item a placeholder table named by DummyName.
 * Non-QueryNode nodes are ignored, set operations are visited branch by branch, and nested queries
 * are visited first. A scope that already has a primary item is left alone.
 */
using System;
using System.ComponentModel.Design;

namespace DataProviders
{
    internal sealed class DummyQueryRewriter : RewriteVisitor
    {
        public DummyQueryRewriter(RewriteVisitor parent, ItemList<System.Exception> errors) : base(parent, errors) { }

        public override void Visit(CommandParameters node, ExecutionState state)
        {
            if (!(node is QueryNode))
            {
                return;
            }
            if (node is Mix)
            {
                Mix setOperation = (Mix)node;
                this.Visit(setOperation.GetInner(), state);
                this.Visit(setOperation.GetOuter(), state);
                return;
            }
            node.Accept(new NestedQueryVisitor(this, b, state));
            QueryScope scope = (QueryScope)node;
            if (scope.GetPrimaryItem() != null)
            {
                return;
            }
            // Before the placeholder is set, non-empty order items are replaced by an empty list,
            // and non-empty filters are replaced by an empty list with grouping turned off.
            if (scope.GetJoins() != null && scope.GetJoins().j() > 0)
            {
                scope.SetJoins(new ExprList<OrderItem>());
            }
            if (scope.GetFilters() != null && scope.GetFilters().j() > 0)
            {
                scope.SetFilters(new ExprList<SqlExpr>(), false);
            }
            scope.SetPrimaryItem(Mid.ForName(DummyName).i());
        }

        private static readonly string DummyName = "#DUMMY";
    }
}

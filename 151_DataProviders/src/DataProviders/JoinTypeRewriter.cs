/*
 * Replaces the table items of a multi-source scope with one nested join of the configured joinMode
 * and no join condition. Non-QueryNode nodes are ignored, set operations are visited branch by
 * branch, and nested queries are visited first.
 */
using System;
using System.ComponentModel.Design;

namespace DataProviders
{
    internal class JoinTypeRewriter : RewriteVisitor
    {
        private MergeMode joinMode;

        public JoinTypeRewriter(RewriteVisitor parent, ItemList<System.Exception> errors, MergeMode joinMode) : base(parent, errors) { this.joinMode = joinMode; }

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
            QueryScope scope = (QueryScope)node;
            scope.Accept(new NestedQueryVisitor(this, b, state));
            if (!ExpressionAnalyzer.HasMultipleSources(scope))
            {
                return;
            }
            ExprList<Mid> items = scope.GetItems();
            ValueExpr condition = node.GetCondition();
            Mid joined = items.P(items.j() - 1);
            // Items are folded from the right: for [A, B, C] the loop builds B join C, then A join
            // (B join C). For outer modes, a right side that already has arguments is first
            // wrapped through Mid.ForJoin(...).B().
            for (int l = items.j() - 1; l >= 1; l--)
            {
                Mid left = items.P(l - 1);
                bool outer = joinMode == MergeMode.LeftOuter || joinMode == MergeMode.RightOuter || joinMode == MergeMode.FullOuter;
                if (joined.HasArguments() && outer)
                {
                    joined = Mid.ForJoin(joined).B();
                }
                joined = ConditionBuilder.M(left, joined, joinMode, false, false, null);
            }
            ExprList<Mid> result = new ExprList<Mid>();
            result.Add(joined);
            scope.SetItems(result);
            // The condition read before the items were replaced is set again afterwards.
            scope.SetCondition(condition);
        }
    }
}

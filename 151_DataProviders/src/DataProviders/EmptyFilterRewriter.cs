/*
 * Set operations are visited branch by branch, and nested queries are visited first. Then a scope
 * with a primary item whose h() holds and whose select list is a single VariableRef gets m(false)
 * and the shared integer literal 1 passed to X.
 */
using System;
using System.ComponentModel.Design;

namespace DataProviders
{
    internal sealed class EmptyFilterRewriter : RewriteVisitor
    {
        public EmptyFilterRewriter(RewriteVisitor parent, ItemList<System.Exception> errors) : base(parent, errors) { }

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
            // Only an exact one-item select list qualifies; two sources, or one source that is not
            // a VariableRef, leave the scope unchanged.
            if (scope.h() && scope.GetSources().j() == 1 && scope.GetSources().P(0) is VariableRef)
            {
                scope.m(false);
                scope.X(OneLiteral);
            }
        }

        private static readonly Literal OneLiteral = new Literal(new LiteralFactory(LiteralType.Integer, "1"));
    }
}

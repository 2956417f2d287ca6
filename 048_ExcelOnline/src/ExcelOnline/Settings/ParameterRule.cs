/*
 * Walks a QueryNode tree for the nul-boolean kinds. At a SelectQuery it descends into u() and S();
 * at every other node it runs a ParameterRewriter built from the given rewriters list. An
 * exception anywhere in the walk is recorded in the shared errors list.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class ParameterRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;
        private System.Collections.Generic.IList<IRewriter> rewriters;

        public ParameterRule(RuleKind kind, RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors, System.Collections.Generic.IList<IRewriter> rewriters): base(kind, options)
        {
            this.errors = errors;
            this.rewriters = rewriters;
        }

        protected internal override void Apply(IExpression expression)
        {
            try
            {
                RewriteParameters((QueryNode) expression, rewriters);
            }
            catch (System.Exception ex)
            {
                this.errors.Add(ex);
            }
        }

        protected internal override bool Matches(IExpression expression)
        {
            // IsSimpleCall is true only for a QueryNode, so this amounts to testing for QueryNode,
            // and nodes that IsSimpleCall would reject still match.
            bool result = NormalizationRule.IsSimpleCall(expression) || expression is QueryNode;
            return result;
        }

        private static QueryNode RewriteParameters(QueryNode node, System.Collections.Generic.IList<IRewriter> rewriters)
        {
            QueryNode result;
            if (node is SelectQuery)
            {
                SelectQuery query = (SelectQuery) node;
                QueryNode left = query.u();
                QueryNode right = query.S();
                // The recursive calls' return values are discarded; each call returns the node it
                // was given.
                RewriteParameters(left, rewriters);
                RewriteParameters(right, rewriters);
                result = node;
            }
            else
            {
                var rewriter = new ParameterRewriter(rewriters);
                var wrapper = new ExpressionWrapper((IExpression) node);
                rewriter.DO(wrapper);
                // The cast comes after DO. A node that is not an IDefinition is rewritten first
                // and then throws InvalidCastException; Apply records it, and any right-hand
                // subtree not yet visited is skipped.
                IDefinition definition = (IDefinition) node;
                result = definition;
            }
            return result;
        }
    }
}

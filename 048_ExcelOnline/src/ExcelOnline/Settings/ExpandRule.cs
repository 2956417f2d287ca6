/*
 * Applies a fresh ScopeRewriter, with no inner rewriter, for FLATTEN_UNION whenever IsSimpleCall
 * accepts the expression.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class ExpandRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public ExpandRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.FLATTEN_UNION, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // Nothing is caught here, so an exception from the rewriter ends the whole Normalize
            // pass.
            new ScopeRewriter(null, errors).L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

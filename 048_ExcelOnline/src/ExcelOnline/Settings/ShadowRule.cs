/*
 * For OPTIMIZE_STMT_UNION, runs a fresh ShadowRewriter, with no inner rewriter and the shared
 * errors list, on expressions that IsSimpleCall accepts.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class ShadowRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public ShadowRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.OPTIMIZE_STMT_UNION, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            Rewriter rewriter = new ShadowRewriter(null, errors);
            // Exceptions from L are not caught, so they end the Normalize pass.
            rewriter.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

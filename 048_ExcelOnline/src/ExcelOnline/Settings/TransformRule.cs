/*
 * For REWRITE_CONSTANT_PK, runs a fresh TransformRewriter, with no inner rewriter and the shared
 * errors list, on expressions that IsSimpleCall accepts.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class TransformRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public TransformRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REWRITE_CONSTANT_PK, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            Rewriter rewriter = new TransformRewriter(null, this.errors);
            // This call is not wrapped in a try. An exception here leaves Normalize, and the rules
            // after this one do not run.
            rewriter.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

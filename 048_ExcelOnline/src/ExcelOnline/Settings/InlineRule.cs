/*
 * For RESTRICT_REMOVE_TEMPORAL_BOOL, runs a fresh InlineRewriter, with no inner rewriter and the
 * shared errors list, on expressions that IsSimpleCall accepts.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class InlineRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public InlineRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.RESTRICT_REMOVE_TEMPORAL_BOOL, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            InlineRewriter rewriter = new InlineRewriter(null, errors);
            // There is no try here, so an exception from L stops Normalize and skips every rule
            // queued after this one.
            rewriter.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

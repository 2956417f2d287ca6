/*
 * For SPLIT_CASE_WHEN_THEN, a fresh MergeRewriter with no inner rewriter and the shared errors
 * list runs on expressions that IsSimpleCall accepts.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class MergeRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public MergeRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.SPLIT_CASE_WHEN_THEN, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            MergeRewriter rewriter = new MergeRewriter(null, errors);
            // An exception from L propagates out of Normalize, and the remaining rules do not run.
            rewriter.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

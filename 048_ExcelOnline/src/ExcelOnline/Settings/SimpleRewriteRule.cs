/*
 * Runs a lone SimpleRewriter for REMOVE_MARKED_ROOT on expressions that IsSimpleCall accepts.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class SimpleRewriteRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public SimpleRewriteRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REMOVE_MARKED_ROOT, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // ProbeRule and ScanRule use the same SimpleRewriter class inside longer chains. Here
            // it has no inner rewriter, carries REMOVE_MARKED_ROOT, and its exceptions are not
            // caught.
            SimpleRewriter rewriter = new SimpleRewriter(RuleKind.REMOVE_MARKED_ROOT, null, errors);
            rewriter.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

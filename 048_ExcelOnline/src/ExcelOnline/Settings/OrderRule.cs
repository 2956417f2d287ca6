/*
 * For TRANSLATE_CASE, runs an OrderRewriter that wraps a fresh ArgumentRewriter on expressions
 * that IsSimpleCall accepts.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class OrderRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public OrderRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.TRANSLATE_CASE, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // Both rewriters get the same shared errors list. L receives the expression uncast,
            // and nothing here catches exceptions.
            var rewriter = new OrderRewriter(new ArgumentRewriter(null, this.errors), this.errors);
            rewriter.L(expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

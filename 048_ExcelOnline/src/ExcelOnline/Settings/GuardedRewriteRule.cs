/*
 * Wraps the expression and hands it to a fresh FlattenRewriter's DO for REWRITE_NATURAL_JOINS,
 * when IsSimpleCall accepts it.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class GuardedRewriteRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public GuardedRewriteRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REWRITE_NATURAL_JOINS, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            var wrapper = new ExpressionWrapper(expression);
            // The wrapper is built before the try. Only exceptions from constructing
            // FlattenRewriter or from DO land in the errors list; an exception from the wrapper
            // leaves Apply.
            try
            {
                new FlattenRewriter().DO(wrapper);
            }
            catch (System.Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

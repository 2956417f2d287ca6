/*
 * Wraps the expression in an ExpressionWrapper and hands it to a fresh ScopeCloser's DO for
 * REWRITE_NATURAL_OUTER_JOINS.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class GuardedExpandRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public GuardedExpandRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REWRITE_NATURAL_OUTER_JOINS, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            var wrapper = new ExpressionWrapper(expression);
            // Any exception is added to the shared errors list instead of being thrown, so
            // Normalize moves on to the next queued rule.
            try
            {
                new ScopeCloser().DO(wrapper);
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

/*
 * Runs a fresh LiftRewriter's DO on the wrapped expression for REMOVE_DUP_VIEW when IsSimpleCall
 * accepts it.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class GuardedLiftRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public GuardedLiftRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REMOVE_DUP_VIEW, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // Exceptions go into the shared errors list rather than out of Normalize, so later
            // rules still run. Callers must inspect the list to notice a failure.
            try
            {
                new LiftRewriter().DO(new ExpressionWrapper(expression));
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

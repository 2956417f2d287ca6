/*
 * For REMOVE_SELF_CHECK, a fresh SimplifyRewriter's DO runs on the wrapped expression whenever
 * IsSimpleCall accepts it.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class GuardedSimplifyRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public GuardedSimplifyRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REMOVE_SELF_CHECK, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // Building the wrapper, building the rewriter and calling DO all sit inside the try.
            // Any failure among them is appended to the shared errors list, and Normalize
            // continues.
            try
            {
                new SimplifyRewriter().DO(new ExpressionWrapper(expression));
            }
            catch (System.Exception ex)
            {
                this.errors.Add(ex);
            }
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

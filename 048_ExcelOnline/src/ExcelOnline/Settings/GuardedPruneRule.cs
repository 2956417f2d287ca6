/*
 * For REMOVE_COLUMN_UNIQ_DUP_CHECK, a fresh PruneRewriter's DO runs on the expression wrapped in
 * an ExpressionWrapper, for expressions that IsSimpleCall accepts.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class GuardedPruneRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public GuardedPruneRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REMOVE_COLUMN_UNIQ_DUP_CHECK, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // A failure is appended to the errors list that the Normalizer shares with every rule,
            // and it is not rethrown.
            try
            {
                new PruneRewriter().DO(new ExpressionWrapper(expression));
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

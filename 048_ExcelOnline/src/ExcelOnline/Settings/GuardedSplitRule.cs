/*
 * For REMOVE_COMPOSITE_FOREIGN_KEY, passes the wrapped expression to a fresh LIB's DO and records
 * any exception in the shared errors list.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class GuardedSplitRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public GuardedSplitRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REMOVE_COMPOSITE_FOREIGN_KEY, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            try
            {
                new LIB().DO(new ExpressionWrapper(expression));
            }
            catch (System.Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool Matches(IExpression expression)
        {
            // This test is wider than IsSimpleCall: any QueryNode matches whatever its wT() or
            // hZ() return, and an ILiteral matches too. Apply does no cast, so both kinds reach
            // DO.
            bool result = expression is QueryNode || expression is ILiteral;
            return result;
        }
    }
}

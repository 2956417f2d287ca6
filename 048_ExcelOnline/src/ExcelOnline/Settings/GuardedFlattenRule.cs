/*
 * For REMOVE_ORPHAN_ROOT_CROSS_JOIN, passes the wrapped expression to a fresh FoldRewriter's DO
 * and records any exception in the shared errors list.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class GuardedFlattenRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public GuardedFlattenRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REMOVE_ORPHAN_ROOT_CROSS_JOIN, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // Catching here lets Normalize continue with later rules after a failure.
            try
            {
                new FoldRewriter().DO(new ExpressionWrapper(expression));
            }
            catch (System.Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result;
            // Unlike IsSimpleCall, this test never looks at hZ(). A QueryNode whose hZ() is null
            // still matches, as long as wT().C() is not zero.
            if (!(expression is QueryNode))
            {
                result = false;
            }
            else
            {
                if ((expression.wT().C() == 0))
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }
    }
}

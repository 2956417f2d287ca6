/*
 * Runs a fresh ClosureRewriter for OPTIMIZE_CONST_IN_CLAUSE on expressions that IsSimpleCall
 * accepts, except for one narrow definition shape.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class ClosureRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public ClosureRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.OPTIMIZE_CONST_IN_CLAUSE, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // The rewriter has no inner rewriter and gets the shared errors list. Nothing here
            // catches its exceptions, so a failure leaves Normalize and skips the rules after this
            // one.
            Rewriter rewriter = new ClosureRewriter(null, errors);
            rewriter.L(expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result;
            if (!NormalizationRule.IsSimpleCall(expression))
            {
                result = false;
            }
            else
            {
                QueryNode node = (QueryNode) expression;
                // IsSimpleCall has already confirmed a QueryNode with a non-null hZ(), so
                // hZ().VB() is not called on null. The rule declines only when all three tests
                // hold.
                if ((node is IDefinition && node.hZ().VB() && ((IDefinition) node).R().C() == 1))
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

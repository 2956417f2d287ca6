/*
 * For REMOVE_FROM_PROVIDER, runs a SingleRewriter on a QueryNode that passes IsSimpleCall and
 * whose wx() is non-null with C() equal to 1.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class SingleArgRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public SingleArgRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REMOVE_FROM_PROVIDER, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            new SingleRewriter(null, errors).L(expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            // && stops at the first false test. The QueryNode casts therefore run only after
            // IsSimpleCall has confirmed the type, and wx().C() only runs when wx() is non-null.
            bool result = NormalizationRule.IsSimpleCall(expression) && ((QueryNode) expression).wx() != null && ((QueryNode) expression).wx().C() == 1;
            return result;
        }
    }
}

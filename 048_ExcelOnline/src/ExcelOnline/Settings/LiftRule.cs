/*
 * Applies a fresh ParamRewriter for PROPAGATE_CONST_IN, with no inner rewriter and the shared
 * errors list, to expressions that IsSimpleCall accepts.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class LiftRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public LiftRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.PROPAGATE_CONST_IN, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            var rewriter = new ParamRewriter(null, errors);
            // The rewriter gets the options held by the base class. Exceptions are not caught and
            // end the Normalize pass.
            rewriter.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

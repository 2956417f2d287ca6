/*
 * Runs a fresh LBp for REMOVE_EMPTY_CLONING, built with a null first argument and the shared
 * errors list, on expressions that IsSimpleCall accepts.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class NestRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public NestRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REMOVE_EMPTY_CLONING, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            LBp rewriter = new LBp(null, errors);
            // Exceptions from L are not caught here and end the Normalize pass.
            rewriter.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

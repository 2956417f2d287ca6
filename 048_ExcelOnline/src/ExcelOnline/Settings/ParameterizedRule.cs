/*
 * One rule class serves both TRANSLATE_BOOLEAN_COMPARISON and TRANSLATE_BOOLEAN_SELECT, running a
 * ParameterizedRewriter on expressions that IsSimpleCall accepts. Exceptions are not caught.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class ParameterizedRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public ParameterizedRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors, RuleKind kind): base(kind, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // The kind picks the WrapperKind: TRANSLATE_BOOLEAN_COMPARISON gives
            // VALUE_SELECT_OR_COMPARISON, and any other kind gives PURE_SELECT.
            var rewriter = new ParameterizedRewriter(null, errors, kind == RuleKind.TRANSLATE_BOOLEAN_COMPARISON ? WrapperKind.VALUE_SELECT_OR_COMPARISON : WrapperKind.PURE_SELECT);
            rewriter.L(expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

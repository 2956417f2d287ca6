/*
 * For RESTRICT_WIDEN_FROM_ROOT_ATTR, a fresh OperandFolder with no inner rewriter and the shared
 * errors list runs L on each expression that IsSimpleCall accepts.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class FoldRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public FoldRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.RESTRICT_WIDEN_FROM_ROOT_ATTR, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            var folder = new OperandFolder(null, errors);
            // Exceptions from the folder are not caught and propagate out of Normalize.
            folder.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

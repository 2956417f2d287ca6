/*
 * For PROPAGATE_SIGN, a fresh DeclarationRewriter with no inner rewriter and the shared errors
 * list runs L on each expression that IsSimpleCall accepts.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class DeclarationRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public DeclarationRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.PROPAGATE_SIGN, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            DeclarationRewriter rewriter = new DeclarationRewriter(null, errors);
            // When Apply is reached through Run this cast holds, because IsSimpleCall is true only
            // for a QueryNode.
            rewriter.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

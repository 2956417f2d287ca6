/*
 * For REWRITE_TABLE_SELECT, runs a ScopeRewriter wrapping a SuffixRewriter on expressions that
 * IsSimpleCall accepts.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class ReplaceRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public ReplaceRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REWRITE_TABLE_SELECT, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // Casting null to Rewriter selects the constructor overload whose first parameter is
            // Rewriter. The true argument matches the one RecheckRule passes.
            Rewriter rewriter = new SuffixRewriter((Rewriter) null, this.errors, true);
            rewriter = new ScopeRewriter(rewriter, this.errors);
            rewriter.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

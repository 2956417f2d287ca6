/*
 * For REMOVE_DUP_CHECK, builds a chain of three rewriters and runs it on expressions that
 * IsSimpleCall accepts, without catching exceptions.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class PrefixRewriteRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public PrefixRewriteRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REMOVE_DUP_CHECK, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // Each new rewriter takes the previous one as its first argument. L is called on the
            // ScopeRewriter, which holds the SuffixRewriter, which in turn holds the
            // PrefixRewriter.
            Rewriter rewriter = new PrefixRewriter(null, errors);
            rewriter = new SuffixRewriter(rewriter, errors);
            rewriter = new ScopeRewriter(rewriter, errors);
            rewriter.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            bool result = NormalizationRule.IsSimpleCall(expression);
            return result;
        }
    }
}

/*
 * Fires for OPTIMIZE_RESTRICT_RIGHT when an ExpressionScanner finds an IHeaderNode having clause,
 * then runs a chain of Simple, Prefix, Suffix and Scope rewriters.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class ScanRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public ScanRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.OPTIMIZE_RESTRICT_RIGHT, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // This is the same four-rewriter chain as ProbeRule, differing only in the kind given
            // to SimpleRewriter. The outermost ScopeRewriter receives L.
            Rewriter rewriter = new SimpleRewriter(RuleKind.OPTIMIZE_RESTRICT_RIGHT, null, this.errors);
            rewriter = new PrefixRewriter(rewriter, this.errors);
            rewriter = new SuffixRewriter(rewriter, this.errors);
            rewriter = new ScopeRewriter(rewriter, this.errors);
            rewriter.L((QueryNode) expression, options);
        }

        protected internal override bool Matches(IExpression expression)
        {
            var scanner = new ExpressionScanner();
            try
            {
                expression.pN(scanner);
            }
            catch (System.Exception ex)
            {
                // A scan failure is recorded but does not rule out a match; the header flag set so
                // far still decides.
                this.errors.Add(ex);
            }
            bool result = scanner.HasHeader();
            return result;
        }
    }
}

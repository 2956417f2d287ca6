/*
 * Fires for OPTIMIZE_RIGHT_COL only when an ExpressionScanner finds an ITerminalNode having
 * clause, then runs a chain of four rewriters.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class ProbeRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public ProbeRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.OPTIMIZE_RIGHT_COL, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            // Built innermost first: a SimpleRewriter tagged OPTIMIZE_RIGHT_COL, then Prefix,
            // Suffix and Scope rewriters, each wrapping the one before. L goes to the outermost.
            Rewriter rewriter = new SimpleRewriter(RuleKind.OPTIMIZE_RIGHT_COL, null, errors);
            rewriter = new PrefixRewriter(rewriter, errors);
            rewriter = new SuffixRewriter(rewriter, errors);
            rewriter = new ScopeRewriter(rewriter, errors);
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
                // The scan error is recorded, but the flag is still read, so a terminal clause
                // seen before the failure still makes the rule match.
                errors.Add(ex);
            }
            bool result = scanner.HasTerminal();
            return result;
        }
    }
}

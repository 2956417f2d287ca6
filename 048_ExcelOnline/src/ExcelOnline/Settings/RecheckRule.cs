/*
 * Fires for REMOVE_RIGHT_OUTER_JOIN when an ExpressionScanner reports a QueryNode whose S() is
 * true, then runs a SingleArg, Expand and Suffix rewriter chain.
 */
using System;
namespace ExcelOnline.Settings
{
    internal sealed class RecheckRule : NormalizationRule
    {
        private System.Collections.Generic.IList<System.Exception> errors;

        public RecheckRule(RewriteOptions options, System.Collections.Generic.IList<System.Exception> errors): base(RuleKind.REMOVE_RIGHT_OUTER_JOIN, options)
        {
            this.errors = errors;
        }

        protected internal override void Apply(IExpression expression)
        {
            Rewriter rewriter = new SingleArgRewriter(null, errors);
            rewriter = new ExpandRewriter(rewriter, errors);
            // This SuffixRewriter gets an extra true argument that the ProbeRule and ScanRule
            // chains do not pass.
            rewriter = new SuffixRewriter(rewriter, errors, true);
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
                // As in ProbeRule, a scan failure is recorded, and whatever flag was set before
                // the failure still decides the match.
                errors.Add(ex);
            }
            bool result = scanner.HasNamed();
            return result;
        }
    }
}

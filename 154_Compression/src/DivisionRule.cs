/*
 * Runs a chain of Hfm (for HAS.bL), HSf, HSm and Hfc, outermost last, when an ExpressionScanner
 * pass finds an HgR operator node.
 */
using System;
namespace Compression
{
	internal sealed class DivisionRule : NormalizationRule
	{
		public DivisionRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.bL, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HTg rewriter = new Hfm(HAS.bL, null, errors);
			rewriter = new HSf(rewriter, errors);
			rewriter = new HSm(rewriter, errors);
			rewriter = new Hfc(rewriter, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			// If the scan throws, the error is kept and the flag still reflects every node seen
			// before the throw.
			ExpressionScanner scanner = new ExpressionScanner();
			try
			{
				tree.WK(scanner);
			}
			catch (Exception thrown)
			{
				errors.Add(thrown);
			}
			return scanner.HasNegation();
		}
	}
}

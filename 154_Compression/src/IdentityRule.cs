/*
 * Runs the chain HSb inside HSu inside an HSm built with true, but only when an ExpressionScanner
 * pass reports HasChanged.
 */
using System;
namespace Compression
{
	internal sealed class IdentityRule : NormalizationRule
	{
		public IdentityRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.bz, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HTg rewriter = new HSb(null, errors);
			rewriter = new HSu(rewriter, errors);
			rewriter = new HSm(rewriter, errors, true);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			// A throwing scan is logged, and its partial result still decides.
			ExpressionScanner scanner = new ExpressionScanner();
			try
			{
				tree.WK(scanner);
			}
			catch (Exception thrown)
			{
				errors.Add(thrown);
			}
			return scanner.HasChanged();
		}
	}
}

/*
 * Runs Hfm for HAS.bN, wrapped by HSf, HSm and Hfc, when an ExpressionScanner pass meets an HRX
 * operator node.
 */
using System;
namespace Compression
{
	internal sealed class LogRule : NormalizationRule
	{
		public LogRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.bN, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HTg rewriter = new Hfm(HAS.bN, null, errors);
			rewriter = new HSf(rewriter, errors);
			rewriter = new HSm(rewriter, errors);
			rewriter = new Hfc(rewriter, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			// The scan's exceptions go to errors; the flag then reflects only the nodes reached
			// before the failure.
			ExpressionScanner scanner = new ExpressionScanner();
			try
			{
				tree.WK(scanner);
			}
			catch (Exception thrown)
			{
				errors.Add(thrown);
			}
			return scanner.HasRoot();
		}
	}
}

/*
 * Runs a bare HSj rewriter on plain terms; SignSwapRule uses the same HSj class as the inner
 * rewriter for three of its modes.
 */
using System;
namespace Compression
{
	internal sealed class TrigRule : NormalizationRule
	{
		public TrigRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.bK, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HSj rewriter = new HSj(null, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

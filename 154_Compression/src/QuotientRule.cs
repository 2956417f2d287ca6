/*
 * Applies a single HSO rewriter to plain terms; nothing here catches exceptions, so one from X
 * ends the current Normalize pass.
 */
using System;
namespace Compression
{
	internal sealed class QuotientRule : NormalizationRule
	{
		public QuotientRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.v, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HSO rewriter = new HSO(null, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

/*
 * Runs one HSP rewriter on plain terms; ExpressionNormalizer adds it right after the SignSwapRule
 * kinds when Ne() is true.
 */
using System;
namespace Compression
{
	internal sealed class SortRule : NormalizationRule
	{
		public SortRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.ao, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HSP rewriter = new HSP(null, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

/*
 * Runs a single HqH rewriter, built with no inner rewriter and the shared error list, over any
 * tree that IsPlainTerm accepts.
 */
using System;
namespace Compression
{
	internal sealed class CancelRule : NormalizationRule
	{
		public CancelRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.bI, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HqH rewriter = new HqH(null, errors);
			rewriter.X(tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

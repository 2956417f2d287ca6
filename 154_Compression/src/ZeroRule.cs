/*
 * Runs a single HST rewriter over trees that IsPlainTerm accepts; any exception from X propagates
 * out of Run to Normalize.
 */
using System;
namespace Compression
{
	internal sealed class ZeroRule : NormalizationRule
	{
		public ZeroRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.bv, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HST rewriter = new HST(null, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

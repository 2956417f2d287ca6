/*
 * Chains HSf inside HSm inside Hfc and runs the outer Hfc on plain terms; unlike most rules here,
 * its kind comes from the caller, HAS.u in ExpressionNormalizer.
 */
using System;
namespace Compression
{
	internal sealed class DistributionRule : NormalizationRule
	{
		public DistributionRule(HAS kind, EvaluationContext context, RowList<Exception> errors) : base(kind, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HTg rewriter = new HSf(null, errors);
			rewriter = new HSm(rewriter, errors);
			rewriter = new Hfc(rewriter, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

/*
 * Runs an HSV rewriter when a plain term's Jq() holds exactly one entry.
 */
using System;
namespace Compression
{
	internal sealed class SingleTermRule : NormalizationRule
	{
		public SingleTermRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.bO, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			new HSV(null, errors).X(tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			// Jq() is null-checked before j(), so a missing list rejects the tree rather than
			// throwing.
			return NormalizationRule.IsPlainTerm(tree) && ((SchemaRestrictions)tree).Jq() != null && ((SchemaRestrictions)tree).Jq().j() == 1;
		}
	}
}

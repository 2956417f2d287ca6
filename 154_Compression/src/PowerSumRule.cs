/*
 * Passes plain terms to a new PPk's Ip through a QueryOperation wrapper; any exception is stored
 * in errors instead of leaving Normalize.
 */
using System;

namespace Compression
{
	internal sealed class PowerSumRule : NormalizationRule
	{
		public PowerSumRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.bb, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			try
			{
				(new PPk()).Ip(new QueryOperation(tree));
			}
			catch (Exception thrown)
			{
				errors.Add(thrown);
			}
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

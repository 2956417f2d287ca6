/*
 * Wraps the tree in a QueryOperation before the try and passes it to a new PHm's Ip on plain
 * terms, logging Ip's exceptions to errors.
 */
using System;

namespace Compression
{
	internal sealed class ReciprocalRule : NormalizationRule
	{
		public ReciprocalRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.p, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			QueryOperation query = new QueryOperation(tree);
			try
			{
				(new PHm()).Ip(query);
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

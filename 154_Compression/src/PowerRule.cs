/*
 * Runs a new PHA's Ip over a QueryOperation built from the tree, for plain terms; the wrapper is
 * built outside the try, so only Ip's exceptions are caught.
 */
using System;

namespace Compression
{
	internal sealed class PowerRule : NormalizationRule
	{
		public PowerRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.n, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			QueryOperation query = new QueryOperation(tree);
			try
			{
				(new PHA()).Ip(query);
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

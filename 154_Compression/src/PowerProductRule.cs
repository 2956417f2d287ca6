/*
 * Passes the tree, wrapped in a QueryOperation, to a new PPE's Ip on plain terms; exceptions are
 * added to errors so later rules still run.
 */
using System;

namespace Compression
{
	internal sealed class PowerProductRule : NormalizationRule
	{
		public PowerProductRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.cx, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			try
			{
				(new PPE()).Ip(new QueryOperation(tree));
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

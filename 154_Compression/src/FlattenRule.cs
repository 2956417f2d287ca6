/*
 * Passes the tree in a QueryOperation to a new PPY's Ip, storing any exception in errors.
 */
using System;

namespace Compression
{
	internal sealed class FlattenRule : NormalizationRule
	{
		public FlattenRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.bw, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			try
			{
				(new PPY()).Ip(new QueryOperation(tree));
			}
			catch (Exception thrown)
			{
				errors.Add(thrown);
			}
		}

		protected internal override bool CanApply(IOperation tree)
		{
			bool result;
			// Looser than IsPlainTerm: nR() may be null, so only a non-zero nU().j() on a
			// SchemaRestrictions is required.
			if (tree is SchemaRestrictions)
			{
				result = tree.nU().j() != 0;
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}

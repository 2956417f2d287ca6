/*
 * Runs one HfA rewriter with no inner rewriter over plain terms; the SchemaRestrictions cast
 * relies on the IsPlainTerm check in CanApply.
 */
using System;

namespace Compression
{
	internal sealed class ProductRule : NormalizationRule
	{
		public ProductRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.X, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HTg rewriter = new HfA(null, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

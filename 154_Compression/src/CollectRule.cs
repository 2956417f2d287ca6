/*
 * Applies one HSq rewriter to plain terms; the cast to SchemaRestrictions holds because Run calls
 * Apply only after IsPlainTerm accepted the tree.
 */
using System;
namespace Compression
{
	internal sealed class CollectRule : NormalizationRule
	{
		public CollectRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.bu, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HSq rewriter = new HSq(null, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

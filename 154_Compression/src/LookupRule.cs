/*
 * Runs one HSi rewriter on plain terms; the cast is valid because IsPlainTerm already confirmed a
 * SchemaRestrictions.
 */
using System;
namespace Compression
{
	internal sealed class LookupRule : NormalizationRule
	{
		public LookupRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.bM, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HSi rewriter = new HSi(null, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

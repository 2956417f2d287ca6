/*
 * Runs an Hfc rewriter with no inner rewriter on plain terms; anything it throws leaves Normalize
 * and skips the later rules.
 */
using System;
namespace Compression
{
	internal sealed class ConstantFoldRule : NormalizationRule
	{
		public ConstantFoldRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.ch, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			new Hfc(null, errors).X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

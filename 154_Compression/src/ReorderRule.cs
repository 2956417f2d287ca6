/*
 * Runs a single HVZ rewriter, built with a null first argument and the shared errors, over trees
 * that IsPlainTerm accepts.
 */
using System;
namespace Compression
{
	internal sealed class ReorderRule : NormalizationRule
	{
		public ReorderRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.cc, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HVZ rewriter = new HVZ(null, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

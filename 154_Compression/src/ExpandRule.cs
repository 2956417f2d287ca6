/*
 * Runs Hfc wrapped around an HSm built with its third argument true, on plain terms; the (HTg)
 * cast on null selects the HSm constructor overload taking an inner rewriter.
 */
using System;
namespace Compression
{
	internal sealed class ExpandRule : NormalizationRule
	{
		public ExpandRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.cf, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HTg rewriter = new HSm((HTg)null, errors, true);
			rewriter = new Hfc(rewriter, errors);
			rewriter.X((SchemaRestrictions)tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

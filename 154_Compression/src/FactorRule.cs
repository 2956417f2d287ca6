/*
 * Runs one HSH rewriter on plain terms; unlike the other rewriters here, HSH also receives the
 * tree itself in its constructor as well as in X.
 */
using System;
namespace Compression
{
	internal sealed class FactorRule : NormalizationRule
	{
		public FactorRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.cq, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HSH rewriter = new HSH((HTg)null, errors, tree);
			rewriter.X(tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

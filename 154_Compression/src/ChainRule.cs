/*
 * Wraps an HSX rewriter inside an HTZ rewriter and runs the outer one on plain terms; exceptions
 * from X are not caught here.
 */
using System;
namespace Compression
{
	internal sealed class ChainRule : NormalizationRule
	{
		public ChainRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.cg, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			HTZ rewriter = new HTZ(new HSX(null, errors), errors);
			rewriter.X(tree, context);
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

/*
 * Runs an HSw rewriter whose ExecutionMode is chosen from the rule's kind, for the four kinds
 * ExpressionNormalizer sends here, on plain terms.
 */
using System;
namespace Compression
{
	internal sealed class SignSwapRule : NormalizationRule
	{
		public SignSwapRule(HAS kind, EvaluationContext context, RowList<Exception> errors) : base(kind, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			// Kind m gets mode t with a null inner argument; t, W and ai get modes m, ai and W
			// around an HSj; any other kind leaves the rewriter null and does nothing.
			HSw rewriter = null;
			if (HAS.m.Equals(kind))
			{
				rewriter = new HSw(null, errors, ExecutionMode.t);
			}
			else if (HAS.t.Equals(kind))
			{
				rewriter = new HSw(new HSj(null, errors), errors, ExecutionMode.m);
			}
			else if (HAS.W.Equals(kind))
			{
				rewriter = new HSw(new HSj(null, errors), errors, ExecutionMode.ai);
			}
			else if (HAS.ai.Equals(kind))
			{
				rewriter = new HSw(new HSj(null, errors), errors, ExecutionMode.W);
			}
			if (rewriter != null)
			{
				rewriter.X((SchemaRestrictions)tree, context);
			}
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

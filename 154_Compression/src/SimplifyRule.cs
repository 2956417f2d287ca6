/*
 * Handles two tree shapes: plain terms go through PHf, and compound terms through an HqX rewriter.
 */
using System;

namespace Compression
{
	internal sealed class SimplifyRule : NormalizationRule
	{
		public SimplifyRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.cq, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			// Plain is tested first and wins if both tests hold; only the PHf path catches
			// exceptions, while those from HqX leave Normalize.
			if (NormalizationRule.IsPlainTerm(tree))
			{
				try
				{
					(new PHf()).Ip(new QueryOperation(tree));
				}
				catch (Exception thrown)
				{
					errors.Add(thrown);
				}
			}
			else if (NormalizationRule.IsCompoundTerm(tree))
			{
				HqX rewriter = new HqX(null, errors);
				rewriter.X(tree, context);
			}
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree) || NormalizationRule.IsCompoundTerm(tree);
		}
	}
}

/*
 * Sends a PHc visitor, built from the context, through the tree's WK on plain terms; exceptions
 * during the walk are collected in errors.
 */
using System;

namespace Compression
{
	internal sealed class PrintRule : NormalizationRule
	{
		public PrintRule(EvaluationContext context, RowList<Exception> errors) : base(HAS.ba, context, errors)
		{
		}

		protected internal override void Apply(IOperation tree)
		{
			PHc visitor = new PHc(context);
			try
			{
				tree.WK(visitor);
			}
			catch (Exception thrown)
			{
				errors.Add(thrown);
			}
		}

		protected internal override bool CanApply(IOperation tree)
		{
			return NormalizationRule.IsPlainTerm(tree);
		}
	}
}

/*
 * Hands each non-ValuesNode part of a query, with a fixed list of HfL references, to a PHT
 * visitor; ValuesNode queries are split, and both halves are handled recursively.
 */
using System;

namespace Compression
{
	internal sealed class RewriteRule : NormalizationRule
	{
		private readonly RowList<HfL> crossReferences;

		public RewriteRule(HAS kind, EvaluationContext context, RowList<Exception> errors, RowList<HfL> crossReferences) : base(kind, context, errors)
		{
			this.crossReferences = crossReferences;
		}

		protected internal override void Apply(IOperation tree)
		{
			try
			{
				Rewrite((SchemaRestrictions)tree, crossReferences);
			}
			catch (Exception thrown)
			{
				errors.Add(thrown);
			}
		}

		protected internal override bool CanApply(IOperation tree)
		{
			// Any SchemaRestrictions passes, including one that IsPlainTerm would reject.
			return NormalizationRule.IsPlainTerm(tree) || tree is SchemaRestrictions;
		}

		private static SchemaRestrictions Rewrite(SchemaRestrictions query, RowList<HfL> references)
		{
			SchemaRestrictions result;
			// Recursion goes through e() and G() until it reaches a non-ValuesNode, so nested
			// ValuesNode trees are handled at every depth.
			if (query is ValuesNode)
			{
				ValuesNode values = (ValuesNode)query;
				SchemaRestrictions left = values.e();
				SchemaRestrictions right = values.G();
				Rewrite(left, references);
				Rewrite(right, references);
				result = query;
			}
			else
			{
				PHT visitor = new PHT(references);
				QueryOperation wrapper = new QueryOperation((IOperation)query);
				visitor.Ip(wrapper);
				result = (ExpandExpression)query;
			}
			return result;
		}
	}
}

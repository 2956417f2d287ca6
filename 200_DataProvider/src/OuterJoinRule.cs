/*
 * Rewrites query nodes through a NotPushdownRewriter and filterable column, update or parameter
 * nodes through a BooleanSimplifier.
 */
using System;

namespace DataProvider
{
	internal sealed class OuterJoinRule : NormalizationRule
	{

		public OuterJoinRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.QQ,  context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			// A node that passes both tests takes only the query path; errors from
			// NotPushdownRewriter go to Errors, while the BooleanSimplifier path has no catch
			// here.
			if (NormalizationRule.IsQuery(node))
			{
				try
				{
					new NotPushdownRewriter().VisitNode(new ParsedStatement(node));
					return;
				}
				catch (Exception item)
				{
					Errors.Add(item);
					return;
				}
			}
			if (NormalizationRule.IsFilterable(node))
			{
				BooleanSimplifier simplifier = new BooleanSimplifier(null, this.Errors);
				simplifier.q(node, this.Context);
			}
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node) || NormalizationRule.IsFilterable(node);
			return result;
		}
	}
}

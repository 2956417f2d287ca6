/*
 * Applies a GroupByPushdownRewriter, with no next stage and the shared error list, to nodes
 * accepted by IsQuery; exceptions are not caught in this rule.
 */
using System;

namespace DataProvider
{
	internal sealed class DistinctRule : NormalizationRule
	{
		public DistinctRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.jl, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			GroupByPushdownRewriter rewriter = new GroupByPushdownRewriter(null, this.Errors);
			rewriter.q((SelectStatement)node, this.Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node);
			return result;
		}
	}
}

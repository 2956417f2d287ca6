/*
 * Applies a NormalizingRewriter configured with StageKind.Bo, no next stage and the shared error
 * list to each node accepted by IsQuery.
 */
using System;

namespace DataProvider
{
	internal sealed class SubqueryRule : NormalizationRule
	{
		public SubqueryRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.Bo, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			NormalizingRewriter rewriter = new NormalizingRewriter(StageKind.Bo, null, this.Errors);
			rewriter.q((SelectStatement)node, this.Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node);
			return result;
		}
	}
}

/*
 * Applies a NormalizationRewriter, with no next stage and the shared error list, to each node
 * accepted by IsQuery, passing the rule's lookup context.
 */
using System;

namespace DataProvider
{
	internal sealed class UnionRule : NormalizationRule
	{

		public UnionRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.YO, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			NormalizationRewriter rewriter = new NormalizationRewriter(null, this.Errors);
			rewriter.q((SelectStatement)node, this.Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node);
			return result;
		}
	}
}

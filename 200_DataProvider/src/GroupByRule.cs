/*
 * Applies an AggregateRewriter, built with no next stage and the shared error list, to nodes
 * accepted by IsQuery, passing the rule's lookup context along.
 */
using System;

namespace DataProvider
{
	internal sealed class GroupByRule : NormalizationRule
	{

		public GroupByRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.jm, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			AggregateRewriter rewriter = new AggregateRewriter(null, this.Errors);
			rewriter.q((SelectStatement)node, this.Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node);
			return result;
		}
	}
}

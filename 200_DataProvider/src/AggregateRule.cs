/*
 * Applies a SubqueryRewriter, built with no next stage and sharing the rule's error list, to each
 * node that NormalizationRule.IsQuery accepts, passing the rule's lookup context.
 */
using System;

namespace DataProvider
{
	internal sealed class AggregateRule : NormalizationRule
	{

		public AggregateRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.Vc, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			SubqueryRewriter rewriter = new SubqueryRewriter(null, this.Errors);
			rewriter.q((SelectStatement)node, this.Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node);
			return result;
		}
	}
}

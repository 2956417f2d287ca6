/*
 * Applies a NullPredicateSimplifier, with no next stage and the shared error list, to each node
 * accepted by IsQuery, passing the rule's lookup context.
 */
using System;

namespace DataProvider
{
	internal sealed class LimitRule : NormalizationRule
	{
		public LimitRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.bg, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			NullPredicateSimplifier simplifier = new NullPredicateSimplifier(null, this.Errors);
			simplifier.q((SelectStatement)node, this.Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node);
			return result;
		}
	}
}

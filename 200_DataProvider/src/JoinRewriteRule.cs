/*
 * Configures a TrailingOperatorApplier from the rule's Kind and applies it to nodes accepted by
 * IsQuery.
 */
using System;

namespace DataProvider
{
	internal sealed class JoinRewriteRule : NormalizationRule
	{
		public JoinRewriteRule(StageKind kind, ILookupProvider context, RecordList2<Exception> errors) : base(kind, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			TrailingOperatorApplier applier = null;
			// Nl uses the applier alone with ColumnKind.tO; hl, ml and Ol chain it to a
			// JoinChainCollapser with ColumnKind My, IU and iE; any other kind leaves applier null
			// and the rule does nothing.
			if (StageKind.Nl == this.Kind)
			{
				applier = new TrailingOperatorApplier(null, this.Errors, ColumnKind.tO);
			}
			else if (StageKind.hl == this.Kind)
			{
				applier = new TrailingOperatorApplier(new JoinChainCollapser(null, this.Errors), this.Errors, ColumnKind.My);
			}
			else if (StageKind.ml == this.Kind)
			{
				applier = new TrailingOperatorApplier(new JoinChainCollapser(null, this.Errors), this.Errors, ColumnKind.IU);
			}
			else if (StageKind.Ol == this.Kind)
			{
				applier = new TrailingOperatorApplier(new JoinChainCollapser(null, this.Errors), this.Errors, ColumnKind.iE);
			}
			if (applier == null)
			{
				return;
			}
			applier.q((SelectStatement)node, this.Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node);
			return result;
		}
	}
}

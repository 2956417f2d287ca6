/*
 * Runs a CombineCriteriaRewriter, given no next stage, the shared error list and the node itself,
 * over each node that IsQuery accepts.
 */
using System;

namespace DataProvider
{
	internal sealed class PredicatePushdownRule : NormalizationRule
	{
		public PredicatePushdownRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.QQ, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			CombineCriteriaRewriter rewriter = new CombineCriteriaRewriter((RewriteStage)null, this.Errors, node);
			rewriter.q(node, this.Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node);
			return result;
		}
	}
}

/*
 * Applies a three-stage rewrite chain to nodes accepted by IsQuery, passing the rule's lookup
 * context.
 */
using System;

namespace DataProvider
{
	internal sealed class ProjectionRule : NormalizationRule
	{
		public ProjectionRule(StageKind kind, ILookupProvider context, RecordList2<Exception> errors) : base(kind, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			RewriteStage stage = new NormalizationVisitor(null, this.Errors);
			// Each stage takes the one built before it as its next, so SubqueryRewriter is
			// outermost and NormalizationVisitor ends the chain.
			stage = new ColumnExpander(stage, this.Errors);
			stage = new SubqueryRewriter(stage, this.Errors);
			stage.q((SelectStatement)node, this.Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node);
			return result;
		}
	}
}

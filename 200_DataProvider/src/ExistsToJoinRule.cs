/*
 * Applies a DuplicateColumnRenamer2 stage, with no next stage and the shared error list, to each
 * node that IsQuery accepts, passing the rule's lookup context.
 */
using System;

namespace DataProvider
{
	internal sealed class ExistsToJoinRule : NormalizationRule
	{

		public ExistsToJoinRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.Uf, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			RewriteStage stage = new DuplicateColumnRenamer2(null, this.Errors);
			stage.q((SelectStatement)node, this.Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node);
			return result;
		}
	}
}

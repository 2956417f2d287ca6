/*
 * Applies a ColumnResolver2 stage to query nodes, skipping one narrow case of derived table.
 */
using System;

namespace DataProvider
{
	internal sealed class SingleRowRule : NormalizationRule
	{
		public SingleRowRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.xR, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			RewriteStage stage = new ColumnResolver2(null, this.Errors);
			stage.q(node, this.Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result;
			if (!NormalizationRule.IsQuery(node))
			{
				result = false;
				return result;
			}
			SelectStatement statement = (SelectStatement)node;
			// Skipped: a derived table whose source table IsPlain and whose r() list holds exactly
			// one item; every other query matches.
			if (statement is DerivedTable && statement.GetSourceTable().IsPlain() && ((DerivedTable)statement).r().GetCount() == 1)
			{
				result = false;
				return result;
			}
			result = true;
			return result;
		}
	}
}

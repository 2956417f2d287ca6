/*
 * Runs a ColumnAliasRewriter over a ParsedStatement wrapping any select statement with at least
 * one column; unlike IsQuery, Matches does not require a source table.
 */
using System;

namespace DataProvider
{
	internal sealed class ApplyRemovalRule : NormalizationRule
	{
		public ApplyRemovalRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.Gg, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			try
			{
				new ColumnAliasRewriter().VisitNode(new ParsedStatement(node));
			}
			catch (Exception item)
			{
                Errors.Add(item);
            }
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result;
			if (!(node is SelectStatement))
			{
				result = false;
				return result;
			}
			result = (node.GetColumns().GetCount() != 0);
			return result;
		}
	}
}

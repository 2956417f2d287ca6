/*
 * Runs a NegationRewriter over a ParsedStatement for any select or update statement, collecting
 * exceptions in Errors.
 */
using System;

namespace DataProvider
{
	internal sealed class SetOperationRule : NormalizationRule
	{

		public SetOperationRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.PP, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			try
			{
				new NegationRewriter().VisitNode(new ParsedStatement(node));
			}
			catch (Exception item)
			{
				Errors.Add(item);
			}
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			// Unlike IsQuery, no column count or source table is required here.
			bool result = node is SelectStatement || node is UpdateStatement2;
			return result;
		}
	}
}

/*
 * Runs an OperatorInverter over a ParsedStatement wrapping each node that IsQuery accepts, adding
 * any exception to Errors so the remaining rules still run.
 */
using System;

namespace DataProvider
{
	internal sealed class ConstantFoldRule : NormalizationRule
	{
		public ConstantFoldRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.Ze, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			ParsedStatement statement = new ParsedStatement(node);
			try
			{
				new OperatorInverter().VisitNode(statement);
			}
			catch (Exception item)
			{
                Errors.Add(item);
            }
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node);
			return result;
		}
	}
}

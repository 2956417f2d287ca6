/*
 * Runs a CaseExpressionRewriter over a ParsedStatement wrapping each node accepted by IsQuery, and
 * records any thrown exception in Errors instead of rethrowing it.
 */
using System;

namespace DataProvider
{
	internal sealed class FlattenRule : NormalizationRule
	{

		public FlattenRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.Af, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			ParsedStatement statement = new ParsedStatement(node);
			try
			{
				new CaseExpressionRewriter().VisitNode(statement);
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

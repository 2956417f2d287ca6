/*
 * Runs a NormalFormRewriter over a ParsedStatement wrapping each node accepted by IsQuery; any
 * exception is added to Errors so the remaining rules still run.
 */
using System;

namespace DataProvider
{
	internal sealed class MergeSubqueriesRule : NormalizationRule
	{

		public MergeSubqueriesRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.bf, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			ParsedStatement statement = new ParsedStatement(node);
			try
			{
				new NormalFormRewriter().VisitNode(statement);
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

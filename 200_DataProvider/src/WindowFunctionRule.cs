/*
 * Applies a SortClearer stage to query nodes whose tD() list is present and holds exactly one
 * element; a null or longer list leaves the node untouched.
 */
using System;

namespace DataProvider
{
	internal sealed class WindowFunctionRule : NormalizationRule
	{

		public WindowFunctionRule(ILookupProvider context, RecordList2<Exception> errors) : base(StageKind.SL, context, errors)
		{
		}

		protected internal override void ApplyRule(ColumnSchemaRow node)
		{
			new SortClearer(null, this.Errors).q(node, this.Context);
		}

		protected internal override bool Matches(ColumnSchemaRow node)
		{
			bool result = NormalizationRule.IsQuery(node) && ((SelectStatement)node).tD() != null && ((SelectStatement)node).tD().GetCount() == 1;
			return result;
		}
	}
}

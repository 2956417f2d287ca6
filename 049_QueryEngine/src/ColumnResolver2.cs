/*
 * Runs the shared ConcatRewriter over every item in a query block's column list through
 * TreeRewriter.ReplaceSubtree, then stores the list back on the node. A wrapped query is handled
 * by visiting its inner and right queries, and nodes that are not a ColumnSource are skipped.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace QueryEngine
{
	internal sealed class ColumnResolver2 : ChainedVisitor
	{

	#region 'Variables'
		private readonly ConcatRewriter concatRewriter = new ConcatRewriter();
	#endregion

	#region 'Constructors'

		public ColumnResolver2(ChainedVisitor parent, IList<Exception> errors) : base(parent, errors)
		{

		}
	#endregion

	#region 'Methods'

		public override void Visit(IQueryNode node, Context context)
		{
			if (!(node is ColumnSource))
			{
			}
			else if (node is WrappedQuery)
			{
				Visit(((WrappedQuery)node).GetInnerQuery(), context);
				Visit(((WrappedQuery)node).GetRightQuery(), context);
			}
			else
			{
				ColumnList<ColumnBase> columns = node.GetTableSources();
				int k = 0;
				while (k < columns.Count())
				{
					ColumnBase column = node.GetTableSources().Get(k);
					// Each item is passed with no parent, and only items that come back as a
					// different object are written back at the same position.
					var rewritten = (ColumnBase)TreeRewriter.ReplaceSubtree(column, null, concatRewriter);

					if (column != rewritten)
					{
						columns.Set(k, rewritten);
					}

					k++;
				}

				node.SetTableSources(columns);
			}

		}

	#endregion

	#region 'Classes'

	#endregion
	}
}

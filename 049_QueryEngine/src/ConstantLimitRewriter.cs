/*
 * Replaces DISTINCT with LIMIT 1 on a query block that has a primary field and exactly one column
 * item, where that item is a ColumnReference2. A wrapped query is handled by visiting its inner
 * and right queries.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace QueryEngine
{
	internal sealed class ConstantLimitRewriter : ChainedVisitor
	{

	#region 'Variables'
		/// <summary>
		/// One shared integer literal 1, set as the limit on every block this class rewrites.
		/// </summary>
		private static readonly ColumnRef LimitOne = new ColumnRef(new ColumnMeta(ValueKind.Integer, "1"));
	#endregion

	#region 'Constructors'

		public ConstantLimitRewriter(ChainedVisitor parent, IList<Exception> errors) : base(parent, errors)
		{

		}
	#endregion

	#region 'Methods'

		public override void Visit(IQueryNode node, Context context)
		{
			if (node is WrappedQuery)
			{
				Visit(((WrappedQuery)node).GetInnerQuery(), context);
				Visit(((WrappedQuery)node).GetRightQuery(), context);
			}
			else
			{
				ErrorCollectingVisitor collector = new ErrorCollectingVisitor(this, Errors, context);
				node.Accept(collector);
				QueryBlock query = (QueryBlock)node;
				if (query.GetPrimaryField() == null)
				{
					return;
				}

				if (query.HasDistinct() && query.GetTableSources().Count() == 1 && query.GetTableSources().Get(0) is ColumnReference2)
				{
					query.SetDistinct(false);
					query.SetLimit(LimitOne);
				}
			}

		}

	#endregion

	#region 'Classes'

	#endregion
	}
}

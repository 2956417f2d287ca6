/*
 * Gives a query block that has no primary field a placeholder QueryField named #DUMMY, after
 * running the error collector over it. Blocks that already have a primary field are left as they
 * are, and a wrapped query is visited through its inner and right queries.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace QueryEngine
{
	internal sealed class DummyNameRewriter : ChainedVisitor
	{

	#region 'Variables'
		private static readonly string DummyName = "#DUMMY";
	#endregion

	#region 'Constructors'

		public DummyNameRewriter(ChainedVisitor parent, IList<Exception> errors) : base(parent, errors)
		{

		}
	#endregion

	#region 'Methods'

		public override void Visit(IQueryNode node, Context context)
		{
			if (!(node is ColumnSource))
			{
				return;
			}
			else if (node is WrappedQuery)
			{
				Visit(((WrappedQuery)node).GetInnerQuery(), context);
				Visit(((WrappedQuery)node).GetRightQuery(), context);
			}
			else
			{
				ErrorCollectingVisitor collector = new ErrorCollectingVisitor(this, Errors, context);
				node.Accept(collector);

				QueryBlock query = (QueryBlock)node;

				if (query.GetPrimaryField() != null)
				{
					return;
				}

				query.SetPrimaryField(new QueryField(DummyName));
			}

		}

	#endregion

	#region 'Classes'

	#endregion
	}
}

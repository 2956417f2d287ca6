using System;
using System.Collections.Generic;


namespace QueryEngine
{
	/// <summary>Provides Normalization for SQL trees.</summary>
	internal sealed class GroupByClearer : ChainedVisitor
	{
		/// <summary>Initializes a new instance of GroupByClearer with the specified srv and warnings.</summary>
		public GroupByClearer(ChainedVisitor srv, IList<Exception> warnings) : base(srv, warnings)
		{
		}

		/// <summary>Performs the Normalization step for a SQL tree.</summary>
		/// <param name="resultNode">The root node of the SQL tree to examine.</param>
		/// <param name="context">The context to resolve against.</param>
		public override void Visit(IQueryNode resultNode, Context context)
		{
			if (!(resultNode is ColumnSource))
			{
				return;
			}

			if (resultNode is WrappedQuery)
			{
				Visit(((WrappedQuery)resultNode).GetInnerQuery(), context);
				Visit(((WrappedQuery) resultNode).GetRightQuery(), context);

				return;
			}

			QueryBlock queryBlock = (QueryBlock)resultNode;

			ErrorCollectingVisitor errorCollector = new ErrorCollectingVisitor(this, base.Errors, context);
			queryBlock.Accept(errorCollector);

			// Clear the list when it holds a single empty expression list - this is an optimization.
			if (queryBlock.GetJoinList() != null && queryBlock.GetJoinList().C() == 1 &&
				queryBlock.GetJoinList().t(0) is ExpressionList && ((ExpressionList)queryBlock.GetJoinList().t(0)).GetItems().Length == 0)
			{
				ColumnList<ExpressionBase> groups = queryBlock.GetJoinList();
				groups.Clear();
			}
		}
	}
}

/*
 * When QueryShapeChecker.HasSingleColumn accepts a query block, folds the block's field list from
 * the end into a single joined field, using the join type given at construction and no join
 * condition. That field then becomes the whole list. A wrapped query is visited through its inner
 * and right queries, and nodes that are not a ColumnSource are skipped.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace QueryEngine
{
	internal sealed class JoinChainRewriter : ChainedVisitor
	{

	#region 'Variables'
		private ExecMode joinType;
	#endregion

	#region 'Constructors'
		public JoinChainRewriter(ChainedVisitor parent, IList<Exception> errors, ExecMode joinType) : base(parent, errors)
		{
			this.joinType = joinType;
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
				QueryBlock query = (QueryBlock)node;
				var collector = new ErrorCollectingVisitor(this, Errors, context);
				query.Accept(collector);

				if (!QueryShapeChecker.HasSingleColumn(query))
				{
					return;
				}

				var fields = query.GetFieldList();

				var having = node.GetHavingCondition();
				var chain = fields.Get(fields.Count() - 1);

				// For fields A, B, C this yields A joined to (B joined to C). With an outer join
				// type, a chain that already carries a table ref is first wrapped in an unnamed
				// QueryField.
				for (var i = fields.Count() - 1; i >= 1; i--)
				{
					var previous = fields.Get(i - 1);
					bool isOuter = (ExecMode.LeftOuter == joinType || ExecMode.RightOuter == joinType || ExecMode.FullOuter == joinType);

					if (chain.HasTableRef() && isOuter)
					{
						chain = new QueryField((string)null, chain);
					}

					chain = TreeRewriter.AppendJoin(previous, chain, joinType, false, false, null);
				}

				var merged = new ColumnList<QueryField>();
				merged.Add(chain);

				query.SetFieldList(merged);
				query.SetHavingCondition(having);
			}

		}

	#endregion

	#region 'Classes'

	#endregion
	}
}

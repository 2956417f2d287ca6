/*
 * In query blocks whose column list passes QueryShapeChecker.HasMatchingItem, replaces each COUNT
 * whose first argument is a DISTINCT call with a single COUNT_DISTINCT call, comparing names
 * without regard to case. A wrapped query is visited through its inner and right queries, and
 * nodes that are not a ColumnSource are skipped.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace QueryEngine
{
	internal sealed class CountDistinctRewriter : ChainedVisitor
	{

	#region 'Constructors'

		public CountDistinctRewriter(ChainedVisitor parent, IList<Exception> errors) : base(parent, errors)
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
				QueryBlock query = ((QueryBlock)node);
				ErrorCollectingVisitor collector = new ErrorCollectingVisitor(this, Errors, context);
				query.Accept(collector);
				if (QueryShapeChecker.HasMatchingItem(query.GetTableSources()))
				{
					for (int k = 0; k < query.GetTableSources().Count(); k++)
					{
						ColumnBase column = query.GetTableSources().Get(k);
						if (!(column is RoutineReference))
						{
							continue;
						}
						if (!StringUtil.EqualsIgnoreCase("COUNT", column.GetName()))
						{
							continue;
						}

						RoutineReference count = (RoutineReference)column;
						ExpressionBase argument = count.GetArguments().Get(0);

						if (!(argument is RoutineReference))
						{
							continue;
						}

						RoutineReference distinct = (RoutineReference)argument;

						if (!StringUtil.EqualsIgnoreCase("DISTINCT", distinct.GetName()))
						{
							continue;
						}

						// For example COUNT(DISTINCT(x)) AS n becomes COUNT_DISTINCT(x) AS n. The
						// alias comes from COUNT and the arguments from DISTINCT, and the item is
						// replaced at the same position, so the number of items stays the same.
						RoutineReference countDistinct = new RoutineReference("COUNT_DISTINCT", count.GetAlias(), distinct.GetArguments());
						query.GetTableSources().Set(k, countDistinct);

					}
				}
			}

		}

	#endregion

	#region 'Classes'

	#endregion
	}
}

/*
 * Replaces DISTINCT on a query block with grouping, in one of two ways. When
 * QueryShapeChecker.HasMatchingItem accepts the column list, the block becomes an outer query over
 * a new inner block that holds its original contents, and it selects and groups by the inner
 * columns' aliases. Otherwise, if the list from GetJoinList is empty, that list is filled with the
 * columns and DISTINCT is cleared. Blocks with no primary field are skipped.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace QueryEngine
{
	internal sealed class ProjectionExpander : ChainedVisitor
	{

	#region 'Constructors'

		public ProjectionExpander(ChainedVisitor parent, IList<Exception> errors) : base(parent, errors)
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

				if (query.HasDistinct() && QueryShapeChecker.HasMatchingItem(query.GetTableSources()))
				{
					var outerColumns = new ColumnList<ColumnBase>();
					var innerColumns = new ColumnList<ColumnBase>();

					foreach (ColumnBase column in query.GetTableSources())
					{
						innerColumns.Add(column);
						// Outer columns refer to the inner ones by alias; a column without one is
						// referred to by its own expression.
						string alias = column.GetAlias();
						outerColumns.Add(!string.IsNullOrEmpty(alias) ? new ResultColumn(alias) : column);
					}

					var grouping = new ColumnList<ExpressionBase>();
					foreach (ColumnBase column in outerColumns)
					{
						grouping.Add(column);
					}

					// The inner block keeps the original columns, conditions, lists, distinct
					// flag, limit and offset. The outer block reads it as a source aliased like
					// the original primary field; for example, columns a AS p and b give outer
					// columns p and b, grouped by both.
					var inner = new QueryBlock(innerColumns, query.GetWhereCondition(), query.GetHavingCondition(), query.GetSelectItems(), query.GetJoinList(), query.IsAggregate(), query.GetPrimaryField(), node.GetParent(), query.IsDistinct(), query.GetLimit(), query.GetOffset(), false, node.GetDialect());
					var source = new QueryField((ColumnSource)inner, query.GetPrimaryField().GetAlias());

					query.SetTableSources(outerColumns);
					query.SetJoins(grouping, query.IsAggregate());
					query.SetPrimaryField(source);
					query.SetDistinct(false);
					query.SetHavingCondition(null);
				}
				else if (query.HasDistinct() && 0 == query.GetJoinList().Count())
				{
					// The block's own list is filled in place and then set back on the block.
					var grouping = query.GetJoinList();

					foreach (ColumnBase column in query.GetTableSources())
					{
						if (column.HasExplicitAlias())
						{
							grouping.Add(new ResultColumn(column.GetAlias()));
						}
						else
						{
							grouping.Add(column);
						}
					}

					query.SetDistinct(false);
					query.SetJoins(grouping, query.IsAggregate());
				}
			}

		}
	#endregion

	#region 'Classes'

	#endregion
	}
}

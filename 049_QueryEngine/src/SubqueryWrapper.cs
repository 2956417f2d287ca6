using System;
using System.Collections.Generic;
using System.Web;

namespace QueryEngine
{
	/// <summary>
	/// Emulates a FULL OUTER JOIN as the UNION of a left-outer copy and a right-outer copy, then
	/// selects from that union under a generated alias.
	/// </summary>
	internal sealed class SubqueryWrapper : ChainedVisitor
	{

	#region 'Variables'
		private int aliasCounter = 0;
	#endregion

	#region 'Constructors'

		public SubqueryWrapper(ChainedVisitor parent, IList<Exception> errors) : base(parent, errors)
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
				QueryBlock query = (QueryBlock)node;
				if (query.GetPrimaryField() != null)
				{
					ErrorCollectingVisitor collector = new ErrorCollectingVisitor(this, Errors, context);
					query.Accept(collector);

					var primary = query.GetPrimaryField();
					if (primary.HasTableRef() && ExecMode.FullOuter == primary.GetTableRef().GetJoinType())
					{
						var bindings = query.GetIndexItems();
						var leftChain = this.BuildJoinChain(query.GetPrimaryField(), bindings, ExecMode.LeftOuter);
						var rightChain = this.BuildJoinChain(query.GetPrimaryField(), bindings, ExecMode.RightOuter);

						WrappedQuery union = new WrappedQuery(CopyQuery(leftChain, query), node.GetDialect());
						union.SetOptions(JoinFlag.Union);
						union.SetRightQuery(CopyQuery(rightChain, query));
						// The counter makes the aliases unique within one visitor: q0, q1 and so
						// on.
						var source = new QueryField(union, "q" + (aliasCounter++));

						var columns = new ColumnList<ColumnBase>();
						columns.Add(new ColumnProjection(new QueryField(source.GetAlias())));

						query.SetTableSources(columns);
						query.SetPrimaryField(source);
						// Filters and grouping already sit in both union branches, so the outer
						// query clears them to avoid applying them twice. Order, limit and offset
						// stay on the outer query so they apply once to the whole union.
						query.SetWhereCondition(null);
						query.SetJoins(new ColumnList<ExpressionBase>(), false);
						query.SetHavingCondition(null);
					}
				}
			}

		}

		/// <summary>
		/// Builds a fresh chain from the root, giving full-join bindings the given join type; every
		/// binding keeps its condition and flags, and other bindings keep their join type.
		/// </summary>
		private QueryField BuildJoinChain(QueryField root, ColumnList<Binding> bindings, ExecMode joinType)
		{
			QueryField chain = new QueryField(root.GetNameParts(), root.GetColumnName(), root.GetAlias(), null, root.GetParentField(), root.GetNestedQuery(), root.GetGroupSpec(), root.GetAggregateSpec(), root.GetSortSpec());

			foreach (Binding binding in bindings)
			{
				chain = TreeRewriter.AppendJoin(chain, binding.GetRightField(),
					binding.GetJoinType() == ExecMode.FullOuter ? joinType : binding.GetJoinType(),
					binding.IsLateral(), binding.IsNatural(), binding.GetCondition());
			}

			return chain;
		}

		private QueryBlock CopyQuery(QueryField source, QueryBlock original)
		{
			// Both branches share the original source, filter and grouping clause objects rather
			// than copies; order, limit and offset stay on the outer query.
			QueryBlock copy = new QueryBlock((SqlDialect2)null);
			copy.SetTableSources(original.GetTableSources());
			copy.SetPrimaryField(source);
			copy.SetWhereCondition(original.GetWhereCondition());
			copy.SetJoins(original.GetJoinList(), original.IsAggregate());
			copy.SetHavingCondition(original.GetHavingCondition());
			copy.SetLimit(null);
			copy.SetOffset(null);
			copy.SetSelectItems(new ColumnList<OrderItem>());
			return copy;
		}
	#endregion

	#region 'Classes'

	#endregion
	}
}

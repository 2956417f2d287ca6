/*
 * Rebuilds a query block whose bindings are all inner or cross joins into a left-deep chain of
 * inner joins, moving predicates from the having condition into the joins they connect. Predicates
 * that TreeRewriter.SplitPredicates puts in its first list are matched to joins by table alias
 * through FindJoinCondition and TakeCondition. Each predicate is used at most once, and the rest
 * are joined back with AND as the new having condition.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace QueryEngine
{
	internal sealed class JoinMerger : ChainedVisitor
	{

	#region 'Constructors'

		public JoinMerger(ChainedVisitor parent, IList<Exception> errors) : base(parent, errors)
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
				if (query.GetPrimaryField() == null)
				{
					return;
				}

				ErrorCollectingVisitor collector = new ErrorCollectingVisitor(this, Errors, context);
				query.Accept(collector);
				bool mergeable = true;
				var bindings = query.GetIndexItems();
				ColumnList<QueryField> fields = new ColumnList<QueryField>();

				var primary = query.GetPrimaryField();
				// The field is copied with no table ref and no parent, so only bare fields go into
				// the new chain.
				fields.Add(new QueryField(primary.GetSchemaName(), primary.GetTableName(), primary.GetColumnName(), primary.GetAlias(), null, null, primary.GetNestedQuery(), primary.GetGroupSpec(), primary.GetAggregateSpec(), primary.GetSortSpec()));

				ColumnList<Expression> conditions = new ColumnList<Expression>();

				foreach (Binding binding in bindings)
				{
					// Any other join type, or a right field that has a parent, leaves the query
					// untouched. conditions[i] belongs to the binding that attached fields[i + 1].
					if (!((ExecMode.Inner == binding.GetJoinType() || ExecMode.Cross == binding.GetJoinType()) && !binding.GetRightField().HasParent()))
					{
						mergeable = false;
						break;
					}

					var right = binding.GetRightField();

					fields.Add(new QueryField(right.GetSchemaName(), right.GetTableName(), right.GetColumnName(), right.GetAlias(), null, null, right.GetNestedQuery(), right.GetGroupSpec(), right.GetAggregateSpec(), right.GetSortSpec()));
					conditions.Add(binding.GetCondition());
				}

				if (!mergeable)
				{
					return;
				}

				var equalities = new ColumnList<LeafExpression>();
				var remaining = new ColumnList<LeafExpression>();

				TreeRewriter.SplitPredicates(node.GetHavingCondition(), equalities, remaining);

				if (fields.Count() < 2 || equalities.Count() == 0)
				{
					return;
				}

				var joined = fields.Get(0);
				// Join i attaches fields[i + 1] with its own binding condition, ANDed with at most
				// one predicate that ties it to any of fields[0..i]. For example, with tables a, b
				// and c, a predicate a.x = c.y is placed on the second join.
				for (var i = 0; i < fields.Count() - 1; i++)
				{
					var condition = conditions.Get(i);
					Expression match = this.FindJoinCondition(equalities, 0, i, i + 1, fields);
					match = (Expression)TreeRewriter.CombineWithAnd(condition, match);
					var next = fields.Get(i + 1);
					joined = TreeRewriter.AppendJoin(joined, next, ExecMode.Inner, false, false, match);
				}

				Expression combined = null;
				// Predicates from the first list that no join used are placed after the others. If
				// there are no predicates at all, the having condition becomes null.
				remaining.AddRange(equalities);
				foreach (LeafExpression predicate in remaining)
				{
					if (null == combined)
					{
						combined = predicate;
					}
					else
					{
						combined = new BinaryExpression(combined, Connective.And, predicate);
					}
				}

				node.SetPrimaryField(joined);
				node.SetHavingCondition(combined);
			}

		}

		private LeafExpression FindJoinCondition(ColumnList<LeafExpression> candidates, int start, int end, int targetIndex, ColumnList<QueryField> fields)
		{
			QueryField target = fields.Get(targetIndex);
			var index = start;
			while (index <= end)
			{
				{
					LeafExpression found = this.TakeCondition(candidates, fields.Get(index), target);
					if (found != null)
					{
						return found;
					}
				}
				index++;
			}

			return null;
		}

		/// <summary>
		/// Finds the first candidate whose two sides' table aliases match the two fields in either
		/// order, ignoring case, and removes it from the list. Both sides must be ResultColumns for
		/// the casts to hold.
		/// </summary>
		private LeafExpression TakeCondition(ColumnList<LeafExpression> candidates, QueryField first, QueryField second)
		{
			int found = -1;
			for (int k = 0; k < candidates.Count(); k++)
			{
				var leftColumn = (ResultColumn)candidates.Get(k).GetLeft();
				var leftTable = leftColumn.GetTable();
				var rightColumn = (ResultColumn)candidates.Get(k).GetRight();
				var rightTable = rightColumn.GetTable();

				if (StringUtil.EqualsIgnoreCase(leftTable.GetAlias(), first.GetAlias()) && StringUtil.EqualsIgnoreCase(rightTable.GetAlias(), second.GetAlias()))
				{
					found = k;
					break;
				}

				if (StringUtil.EqualsIgnoreCase(leftTable.GetAlias(), second.GetAlias()) && StringUtil.EqualsIgnoreCase(rightTable.GetAlias(), first.GetAlias()))
				{
					found = k;
					break;
				}
			}

			LeafExpression result = null;
			if (found != -1)
			{
				result = candidates.Get(found);
				candidates.RemoveAt(found);
			}

			return result;
		}
	#endregion

	#region 'Classes'

	#endregion
	}
}

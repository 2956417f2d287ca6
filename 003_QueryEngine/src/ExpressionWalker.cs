/*
 * Walks a condition tree depth-first and collects every CommandType node it reaches into one list
 * shared by all the visit methods. The methods call one another recursively to descend through
 * logical, negated, exists and comparison conditions, expression operands and lists, and function
 * arguments. They also enter subqueries, including select columns, WHERE clauses, sources and
 * joins. Each type test fails on null, so missing parts such as an absent WHERE clause or escape
 * expression are skipped. The list order is the order in which nodes were reached.
 */
using System;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal sealed class ExpressionWalker
	{
		/// <summary>
		/// Starts a new list on each call, so results never carry over between calls.
		/// </summary>
		public static ResultList<NamedExpression> CollectNodes(Condition condition)
		{
			ResultList<NamedExpression> nodes = new ResultList<NamedExpression>();
			ExpressionWalker.VisitCondition(nodes, condition);
			return nodes;
		}

		/// <summary>
		/// A FunctionCall2 is only descended into, and never added itself. ExpressionReference and
		/// BinaryExpression descend through Inner(). Only CommandType nodes end up in the list, and
		/// other named expressions are dropped.
		/// </summary>
		private static void VisitNamedExpression(ResultList<NamedExpression> nodes, NamedExpression expression)
		{
			if (expression is FunctionCall2)
			{
				ListEnumerator<SqlExpression> enumerator = ((FunctionCall2)expression).GetArguments().T();
				try
				{
					while (enumerator.MoveNext())
					{
						SqlExpression current = enumerator.Current;
						ExpressionWalker.VisitExpression(nodes, current);
					}
					// Returning inside the try still runs the finally block, so the enumerator is
					// disposed.
					return;
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			if (expression is ExpressionReference || expression is BinaryExpression)
			{
				ExpressionWalker.VisitExpression(nodes, expression.Inner());
				return;
			}
			if (expression is CommandType)
			{
				nodes.Add(expression);
			}
		}

		/// <summary>
		/// The subquery is always visited. The join condition, the joined table (recursively) and
		/// the table details are visited only when a join clause exists.
		/// </summary>
		private static void VisitTableReference(ResultList<NamedExpression> nodes, TableReference2 table)
		{
			ExpressionWalker.VisitQueryTarget(nodes, table.GetSubquery());
			AliasRef joinClause = table.GetJoinClause();
			if (joinClause != null)
			{
				ExpressionWalker.VisitCondition(nodes, joinClause.G());
				ExpressionWalker.VisitTableReference(nodes, joinClause.v());
				ExpressionWalker.VisitNamedExpression(nodes, table.GetDetails());
			}
		}

		/// <summary>
		/// For a join, both sides are walked. For a select, the walk covers columns, then the WHERE
		/// clause, then each source. Any other target adds nothing.
		/// </summary>
		private static void VisitQueryTarget(ResultList<NamedExpression> nodes, IQueryTarget target)
		{
			if (target is JoinQuery)
			{
				JoinQuery joinQuery = (JoinQuery)target;
				ExpressionWalker.VisitQueryTarget(nodes, joinQuery.GetBaseQuery());
				ExpressionWalker.VisitQueryTarget(nodes, joinQuery.GetJoinQuery());
				return;
			}
			if (target is SelectQuery)
			{
				SelectQuery selectQuery = (SelectQuery)target;
				ListEnumerator<NamedExpression> columnEnumerator = selectQuery.GetColumns().T();
				try
				{
					while (columnEnumerator.MoveNext())
					{
						NamedExpression current = columnEnumerator.Current;
						ExpressionWalker.VisitNamedExpression(nodes, current);
					}
				}
				finally
				{
					if (columnEnumerator != null)
					{
						((IDisposable)columnEnumerator).Dispose();
					}
				}
				ExpressionWalker.VisitCondition(nodes, selectQuery.GetWhereClause());
				ListEnumerator<TableReference2> sourceEnumerator = selectQuery.GetSources().T();
				try
				{
					while (sourceEnumerator.MoveNext())
					{
						TableReference2 current2 = sourceEnumerator.Current;
						ExpressionWalker.VisitTableReference(nodes, current2);
					}
				}
				finally
				{
					if (sourceEnumerator != null)
					{
						((IDisposable)sourceEnumerator).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Dispatches on runtime type in a fixed order, and the first matching test wins. An
		/// unmatched kind or a null contributes nothing.
		/// </summary>
		private static void VisitExpression(ResultList<NamedExpression> nodes, SqlExpression expression)
		{
			if (expression is NamedExpression)
			{
				ExpressionWalker.VisitNamedExpression(nodes, (NamedExpression)expression);
				return;
			}
			if (expression is ExpressionWrapper2)
			{
				ExpressionWalker.VisitQueryTarget(nodes, ((ExpressionWrapper2)expression).GetQuery());
				return;
			}
			if (expression is BinaryOperands)
			{
				ExpressionWalker.VisitExpression(nodes, ((BinaryOperands)expression).k());
				ExpressionWalker.VisitExpression(nodes, ((BinaryOperands)expression).U());
				return;
			}
			if (expression is Condition)
			{
				ExpressionWalker.VisitCondition(nodes, (Condition)expression);
				return;
			}
			// Each item of the list is visited in array order.
			if (expression is ExpressionList2)
			{
				SqlExpression[] array = ((ExpressionList2)expression).GetItems();
				for (int i = 0; i < array.Length; i++)
				{
					SqlExpression item = array[i];
					ExpressionWalker.VisitExpression(nodes, item);
				}
			}
		}

		private static void VisitCondition(ResultList<NamedExpression> nodes, Condition condition)
		{
			if (condition is LogicalCondition)
			{
				LogicalCondition logicalCondition = (LogicalCondition)condition;
				ExpressionWalker.VisitExpression(nodes, logicalCondition.Left());
				ExpressionWalker.VisitExpression(nodes, logicalCondition.Right());
				return;
			}
			if (condition is NotCondition)
			{
				NotCondition notCondition = (NotCondition)condition;
				ExpressionWalker.VisitExpression(nodes, notCondition.GetOperand());
				return;
			}
			if (condition is ExpressionNode)
			{
				ExpressionNode expressionNode = (ExpressionNode)condition;
				ExpressionWalker.VisitQueryTarget(nodes, expressionNode.GetContext());
				return;
			}
			// ExistsCondition is tested before the general comparison branch. Its right side, when
			// present, is cast to ExpressionWrapper2 and its query is walked, instead of being
			// treated as a plain operand.
			if (condition is ExistsCondition)
			{
				ExistsCondition existsCondition = (ExistsCondition)condition;
				ExpressionWalker.VisitExpression(nodes, existsCondition.Left());
				SqlExpression right = ((ComparisonCondition)existsCondition).Right();
				if (right != null)
				{
					ExpressionWalker.VisitQueryTarget(nodes, ((ExpressionWrapper2)right).GetQuery());
					return;
				}
			}
			else if (condition is ComparisonCondition)
			{
				ComparisonCondition comparisonCondition = (ComparisonCondition)condition;
				// The right operand is visited only when a left operand exists. The escape
				// expression is visited in either case.
				if (comparisonCondition.Left() != null)
				{
					ExpressionWalker.VisitExpression(nodes, comparisonCondition.Left());
					// When HX matches the custom operator against "PREDICT TRUE", the right
					// operand is not walked.
					if (!MetadataHelper.HX("PREDICT TRUE", comparisonCondition.GetCustomOperator()))
					{
						ExpressionWalker.VisitExpression(nodes, comparisonCondition.Right());
					}
				}
				ExpressionWalker.VisitExpression(nodes, comparisonCondition.Escape());
			}
		}
	}
}

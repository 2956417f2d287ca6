/*
 * Rebinds columns according to the clause being rewritten. In WHERE and HAVING every column is
 * qualified with the given table, while in ORDER BY and GROUP BY each column is matched against
 * the current node's columns through QueryNormalizer.RebindColumn. Function calls in WHERE have
 * their arguments rewritten the same way, and binary and aggregate expressions are left unchanged.
 */
using System;

namespace QueryEngine
{
	internal sealed class TableConditionRewriter : ConditionRewriter
	{

		private TableReference2 table;

		public TableConditionRewriter(TableReference2 table)
		{
			this.table = table;
		}

		protected override NamedExpression Rewrite(NamedExpression node)
		{
			if (node is CommandType)
			{
				NamedExpression column = node;
				if (phase == ParameterMode.Where || phase == ParameterMode.Having)
				{
					// Only the name is kept, so any alias on the column is dropped here.
					node = new CommandType(table, column.Name());
				}
				else if (phase == ParameterMode.OrderBy)
				{
					node = QueryNormalizer.RebindColumn(column, currentNode.GetColumns());
				}
				else if (phase == ParameterMode.GroupBy)
				{
					node = QueryNormalizer.RebindColumn(column, currentNode.GetColumns());
				}
			}
			else if (!(node is BinaryExpression || node is ColumnExpression))
			{
				if (node is FunctionCall2 && phase == ParameterMode.Where)
				{
					FunctionCall2 function = (FunctionCall2)node;
					ExpressionList<SqlExpression> args = new ExpressionList<SqlExpression>();
					ListEnumerator<SqlExpression> iter = function.GetArguments().CreateEnumerator();
					try
					{
						while (iter.MoveNext())
						{
							SqlExpression arg = iter.Current;
							args.Add(Rewrite(arg));
						}
					}
					finally
					{
						if (iter != null)
						{
							((IDisposable)iter).Dispose();
						}
					}
					// The rebuilt call is created without an alias.
					node = new FunctionCall2(function.Name(), args);
				}
			}
			NamedExpression result = node;
			return result;
		}

		/// <summary>
		/// Order items change only in the ORDER BY phase and only when their expression is a named
		/// expression; the sort order, null order and position are carried over.
		/// </summary>
		protected override IOrderItem Rewrite(IOrderItem item)
		{
			if (phase == ParameterMode.OrderBy)
			{
				if (item.GetExpression() is NamedExpression)
				{
					NamedExpression expression = Rewrite((NamedExpression)item.GetExpression());
					item = new IOrderItem(expression, item.GetSortOrder(), item.GetNullOrder(), item.GetPosition());
				}
			}
			IOrderItem result = item;
			return result;
		}
	}
}

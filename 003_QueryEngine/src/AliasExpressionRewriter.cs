/*
 * Rewrites column references that point at a derived table so they name the columns its subquery
 * actually produces. VisitColumn finds the subquery column whose alias matches the reference, and
 * Resolve builds a replacement shaped by the kind of that match: plain column, function call,
 * aggregate, binary expression or expression reference. VisitCondition walks logical, comparison
 * and NOT conditions through VisitNode so their column operands reach VisitColumn. Function and
 * binary parts of a match are re-qualified with TableAliasRewriter against the referencing
 * column's table.
 */
using System;

namespace QueryEngine
{
	internal sealed class AliasExpressionRewriter : SqlExpressionRewriter
	{

		/// <summary>
		/// The table whose subquery's select list supplies the columns that references resolve
		/// against; VisitColumn reads that subquery's columns on every visit.
		/// </summary>
		internal TableReference2 Table;

		protected internal AliasExpressionRewriter(TableReference2 table)
		{
			Table = table;
		}

		protected internal override NamedExpression VisitColumn(CommandType column)
		{
			NamedExpression rewritten = column;
			NamedExpression match = QueryShapeHelpers.FindColumnMatch(column, Table.GetSubquery().GetColumns());
			// A star matches the subquery's first column. Inside function arguments, such as
			// COUNT(*), the star is left unchanged.
			if (column is StarColumn)
			{
				if (State != VisitState.Argument)
				{
					rewritten = Resolve(match, column);
				}
			}
			else if (match != null)
			{
				rewritten = Resolve(match, column);
				// Inside a function argument a renamed plain column is rebuilt from only its table
				// and name, so the argument carries no alias.
				if (State == VisitState.Argument && rewritten.IsRenamed() && rewritten is CommandType)
				{
					rewritten = new CommandType(rewritten.TableName(), rewritten.Name());
				}
			}
			NamedExpression result = rewritten;
			return result;
		}

		/// <summary>
		/// Logical, comparison and NOT conditions are rebuilt from their visited children, and a
		/// new condition object is built even when no child changed. Any other condition is
		/// returned unchanged.
		/// </summary>
		protected internal override Condition VisitCondition(Condition condition)
		{
			Condition rewritten = condition;
			if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				SqlExpression left = VisitNode(logical.Left());
				SqlExpression right = VisitNode(logical.Right());
				rewritten = new LogicalCondition(left, logical.GetOperator(), right);
			}
			else if (condition is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)condition;
				SqlExpression left = VisitNode(comparison.Left());
				SqlExpression right = VisitNode(comparison.Right());
				rewritten = new ComparisonCondition(left, comparison.GetOperator(), comparison.GetCustomOperator(), right, comparison.Escape());
			}
			else if (condition is NotCondition)
			{
				NotCondition not = (NotCondition)condition;
				rewritten = new NotCondition(VisitNode(not.GetOperand()));
			}
			Condition result = rewritten;
			return result;
		}

		/// <summary>
		/// Builds the replacement for a reference from its matched subquery column. When match is
		/// null, no branch applies and null is returned.
		/// </summary>
		private static NamedExpression Resolve(NamedExpression match, NamedExpression column)
		{
			NamedExpression resolved = match;
			if (match is CommandType)
			{
				if (column != null)
				{
					if (column is StarColumn)
					{
						if (!(match is StarColumn))
						{
							if (column.TableName() != null)
							{
								TableReference2 table = column.TableName();
								if (match.TableName() != null)
								{
									TableReference2 matchTable = match.TableName();
									TableReference2 columnTable = column.TableName();
									// For a star, the referencing column's table is kept unless
									// the matched column names a table whose display name differs,
									// ignoring case.
									if (!MetadataHelper.EqualsIgnoreCase(matchTable.GetDisplayName(), columnTable.GetDisplayName()))
									{
										table = match.TableName();
									}
								}
								if (match.IsRenamed())
								{
									resolved = new CommandType(table, match.Name(), match.Alias());
								}
								else
								{
									resolved = new CommandType(table, match.Name());
								}
							}
							else
							{
								resolved = match;
							}
						}
					}
					else
					{
						TableReference2 table = column.TableName();
						if (column.IsRenamed())
						{
							resolved = new CommandType(table, match.Name(), column.Alias());
						}
						else
						{
							// Example: an outer reference x matched to subquery column a AS x
							// becomes column a of the outer reference's table, aliased x, so the
							// outer name survives; when both names are equal, no alias is added.
							bool renamed = true;
							string matchName = match.Name();
							string columnName = column.Name();
							if (matchName.Equals(columnName))
							{
								renamed = false;
							}
							if (renamed)
							{
								resolved = new CommandType(table, matchName, columnName);
							}
							else
							{
								resolved = new CommandType(table, matchName);
							}
						}
					}
				}
				else
				{
					resolved = (NamedExpression)match.Clone();
				}
			}
			else if (match is FunctionCall2)
			{
				FunctionCall2 function = (FunctionCall2)match;
				if (column != null)
				{
					ExpressionList<SqlExpression> args = new ExpressionList<SqlExpression>();
					// Each argument of the matched function is re-qualified to the referencing
					// column's table, and the rebuilt call takes the reference's alias.
					TableAliasRewriter visitor = new TableAliasRewriter(column.TableName());
					ListEnumerator<SqlExpression> iter = function.GetArguments().CreateEnumerator();
					try
					{
						while (iter.MoveNext())
						{
							SqlExpression arg = iter.Current;
							visitor.Apply(arg);
							SqlExpression rewrittenArg = visitor.GetResult();
							args.Add(rewrittenArg);
						}
					}
					finally
					{
						if (iter != null)
						{
							((IDisposable)iter).Dispose();
						}
					}
					resolved = new FunctionCall2(match.Name(), column.Alias(), args);
				}
				else
				{
					resolved = (NamedExpression)match.Clone();
				}
			}
			else if (match is ColumnExpression)
			{
				if (column != null)
				{
					// Aggregate, binary and expression-reference matches keep their inner
					// definition but take the referencing column's alias.
					resolved = new ColumnExpression(column.Alias(), (ColumnDefinition2)match.Inner());
				}
				else
				{
					resolved = (NamedExpression)match.Clone();
				}
			}
			else if (match is BinaryExpression)
			{
				if (column != null)
				{
					TableAliasRewriter visitor = new TableAliasRewriter(column.TableName());
					visitor.Apply(match);
					BinaryExpression binary = (BinaryExpression)visitor.GetResult();
					resolved = new BinaryExpression(column.Alias(), (BinaryOperands)binary.Inner());
				}
				else
				{
					resolved = (NamedExpression)match.Clone();
				}
			}
			else if (match is ExpressionReference)
			{
				if (column != null)
				{
					resolved = new ExpressionReference(column.Alias(), (ExpressionWrapper2)match.Inner());
				}
				else
				{
					resolved = (NamedExpression)match.Clone();
				}
			}
			NamedExpression result = resolved;
			return result;
		}
	}
}

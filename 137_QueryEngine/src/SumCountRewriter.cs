/*
 * Rewrites a query whose select list holds only COUNT or SUM calls over a constant 1, and whose
 * WHERE is one comparison of such a call with an integer constant. The query is split in two. An
 * inner copy computes a single COUNT(*) over the source with no WHERE. An outer query reads that
 * value for every select column and applies the comparison to it. IsCountOrSum both tests terms
 * and fills the terms field, which must end up non-empty.
 */
using System;
using System.Data.Common;


namespace QueryEngine
{
	internal sealed class SumCountRewriter : ColumnResolverBase
	{
		private ItemList<AggregateTerm> terms = new ItemList<AggregateTerm>();
		private static string sumName = "SUM";
		private static string countName = "COUNT";

		public SumCountRewriter(ExecutableCommand command, ICommandFactory factory) : base(command, factory)
		{
		}

		private AggregateTerm CreateCountAll()
		{
			NodeList<Expr> arguments = new NodeList<Expr>();
			arguments.Add(new ProjectionClause());
			AggregateTerm count = new AggregateTerm(countName, arguments);
			return count;
		}

		/// <summary>
		/// Builds a new term on each call, so each use gets its own object.
		/// </summary>
		private AggregateTerm GetCountAll()
		{
			AggregateTerm count = CreateCountAll();
			return count;
		}

		private bool IsIntegerConstant(Expr expression, bool requireOne)
		{
			MarkerStyle constant = expression.GetConstant();
			bool matches;
			// requireOne is set for the aggregate's own argument, so COUNT(2) fails. The constant
			// in the comparison may have any value of type code 11.
			if (constant == null || constant.GetTypeCode() != 11 || requireOne && !(constant.GetInt(-1000) == 1))
			{
				matches = false;
			}
			else
			{
				matches = true;
			}
			return matches;
		}

		private bool IsCountOrSum(Expr expression)
		{
			FunctionResult function = this.FindReference(expression);
			bool result;
			if (function == null)
			{
				result = false;
			}
			else if (IdentifierUtil.NamesEqual(function.GetName(), countName) || IdentifierUtil.NamesEqual(function.GetName(), sumName))
			{
				NodeList<Expr> arguments = ((AggregateTerm)expression).GetArguments();
				if (arguments != null && arguments.Size() == 1 && this.IsIntegerConstant(arguments.Get(0), true))
				{
					// Unlike in MinMaxRewriter, terms here are collected only when the function
					// passes IsPlainTable.
					if (this.IsPlainTable(function))
					{
						terms.Add((AggregateTerm)expression);
					}
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		private ComparisonNode RewriteCondition(CaptureFilter condition)
		{
			ComparisonNode result;
			if (!(condition is ComparisonNode))
			{
				result = null;
			}
			else
			{
				ComparisonNode comparison = (ComparisonNode)condition;
				// Either side may hold the aggregate. It is replaced by a column named with the
				// alias of a new COUNT(*) term, while operator and constant stay in place. Calling
				// IsCountOrSum here adds the term to terms again.
				if (IsCountOrSum(comparison.GetLeft()) && this.IsIntegerConstant(comparison.GetRight(), false))
				{
					result = new ComparisonNode(new ColumnExpression(GetCountAll().GetAlias()), comparison.GetOperator(), comparison.GetRight());
				}
				else if (IsCountOrSum(comparison.GetRight()) && this.IsIntegerConstant(comparison.GetLeft(), false))
				{
					result = new ComparisonNode(comparison.GetLeft(), comparison.GetOperator(), new ColumnExpression(GetCountAll().GetAlias()));
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		protected override ColumnSet ResolveSource(ExecutableCommand command)
		{
			ColumnSet statement = command.GetTable().GetQuery().GetStatement();
			ColumnSet result;
			if (!(statement is JoinStatement))
			{
				result = null;
			}
			else if (statement.GetGroupBy() != null && statement.GetGroupBy().Size() > 0)
			{
				result = null;
			}
			else if (statement.GetOrderBy() != null && statement.GetOrderBy().Size() > 0)
			{
				result = null;
			}
			else
			{
				TableInfo source = statement.GetSource();
				if (source.IsDerived() || source.IsNative() || source.IsView() || source.IsApplied())
				{
					result = null;
				}
				else
				{
					bool allMatch = true;
					IExpressionEnumerator<Expression> columns = statement.GetColumns().CreateEnumerator();
					try
					{
						while (allMatch && columns.MoveNext())
						{
							Expression column = columns.Current;
							if (!IsCountOrSum(column))
							{
								allMatch = false;
							}
						}
					}
					finally
					{
						if (columns != null)
						{
							((IDisposable)columns).Dispose();
						}
					}
					if (!allMatch)
					{
						result = null;
					}
					else
					{
						// A missing WHERE gives null here, so queries without one are not
						// rewritten.
						ComparisonNode condition = RewriteCondition(((JoinStatement)statement).GetWhere());
						if (condition == null)
						{
							result = null;
						}
						else if (terms.CountItems() == 0)
						{
							result = null;
						}
						else
						{
							// Example: SELECT COUNT(1) AS n FROM t WHERE COUNT(1) > 5. The inner
							// query becomes SELECT COUNT(*) FROM t. The outer query selects that
							// count as n from the inner query, with WHERE count > 5.
							JoinStatement inner = (JoinStatement)statement.DeepCopy();
							TableInfo derived = new TableInfo((ColumnSet)inner, statement.GetAlias(), statement.GetSource().GetAlias());
							NodeList<Expression> outerColumns = new NodeList<Expression>();
							columns = statement.GetColumns().CreateEnumerator();
							try
							{
								while (columns.MoveNext())
								{
									Expression column = columns.Current;
									// Every column, SUM(1) included, reads the same count value
									// under its own alias.
									Expression reference = new ColumnExpression(derived, GetCountAll().GetAlias(), column.GetAlias());
									outerColumns.Add(reference);
								}
							}
							finally
							{
								if (columns != null)
								{
									((IDisposable)columns).Dispose();
								}
							}
							JoinStatement outer = (JoinStatement)statement.DeepCopy();
							outer.SetGroupBy(null);
							NodeList<Expression> innerColumns = new NodeList<Expression>();
							innerColumns.Add(GetCountAll());
							inner.SetGroupBy(null);
							inner.SetWhere(null);
							inner.SetColumns(innerColumns);
							outer.SetSource(derived);
							outer.SetWhere(condition);
							outer.SetColumns(outerColumns);
							result = outer;
						}
					}
				}
			}
			return result;
		}
	}
}

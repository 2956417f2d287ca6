/*
 * Rewrites a single-table query whose select list holds only MIN or MAX calls over a column into a
 * query that reads one sorted row. ResolveSource first checks the statement: no GROUP BY, ORDER BY
 * or WHERE, exactly one table, and a source that is not derived, native, a view or applied.
 * IsMinOrMax then checks each column and collects qualifying terms into the terms field, which the
 * second pass reads. CreatePlan decides from the request's evaluation mode whether a plan is built
 * at all.
 */
using System;
using System.Data.Common;


namespace QueryEngine
{
	internal sealed class MinMaxRewriter : ColumnResolverBase
	{
		private static string minName = "MIN";
		private static string maxName = "MAX";
		/// <summary>
		/// Filled by IsMinOrMax during ResolveSource and read straight afterwards. It is instance
		/// state and is never cleared, so it keeps terms from any earlier call.
		/// </summary>
		private ItemList<AggregateTerm> terms = new ItemList<AggregateTerm>();

		public MinMaxRewriter(ExecutableCommand command, ICommandFactory factory) : base(command, factory)
		{
		}

		private bool IsMinOrMax(Expr expression)
		{
			FunctionResult function = this.FindReference(expression);
			bool result;
			if (function == null)
			{
				result = false;
			}
			else if (IdentifierUtil.NamesEqual(function.GetName(), minName) || IdentifierUtil.NamesEqual(function.GetName(), maxName))
			{
				NodeList<Expr> arguments = ((AggregateTerm)expression).GetArguments();
				// The call needs exactly one argument, and that argument must be a column
				// reference; any other argument fails the check.
				if (arguments != null && arguments.Size() == 1 && arguments.Get(0) is ColumnExpression)
				{
					// Only terms whose function fails IsPlainTable are collected. A term that
					// passes still counts as a match but adds nothing to terms.
					if (!this.IsPlainTable(function))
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
				JoinStatement select = (JoinStatement)statement;
				if (select.GetWhere() != null)
				{
					result = null;
				}
				else
				{
					NodeList<TableInfo> tables = select.GetTables();
					if (tables == null || tables.Size() != 1)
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
							bool eligible = true;
							IExpressionEnumerator<Expression> columns = statement.GetColumns().CreateEnumerator();
							try
							{
								while (eligible && columns.MoveNext())
								{
									Expression column = columns.Current;
									if (!this.IsMinOrMax(column))
									{
										eligible = false;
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
							// All collected terms must name the same column and the same function.
							// Each one adds a reference to that column on a copy of the source,
							// keeping the term's alias.
							ColumnExpression firstColumn = null;
							AggregateTerm firstTerm = null;
							NodeList<Expression> innerColumns = null;
							if (eligible)
							{
								using (ColumnEnumerator<AggregateTerm> items = this.terms.CreateEnumerator())
								{
									while (eligible && items.MoveNext())
									{
										AggregateTerm term = items.Current;
										NodeList<Expr> arguments = term.GetArguments();
										if (arguments == null || arguments.Size() > 1)
										{
											eligible = false;
										}
										else
										{
											Expr argument = arguments.Get(0);
											if (!(argument is ColumnExpression))
											{
												eligible = false;
											}
											else
											{
												ColumnExpression column = (ColumnExpression)argument;
												if (firstColumn == null)
												{
													firstColumn = column;
													firstTerm = term;
												}
												else if (!IdentifierUtil.NamesEqual(firstColumn.GetName(), column.GetName()) || !IdentifierUtil.NamesEqual(firstTerm.GetName(), term.GetName()))
												{
													eligible = false;
												}
												if (eligible)
												{
													ColumnExpression reference = new ColumnExpression((TableInfo)source.Copy(), column.GetName(), term.GetAlias());
													if (innerColumns == null)
													{
														innerColumns = new NodeList<Expression>();
													}
													innerColumns.Add(reference);
												}
											}
										}
									}
								}
							}
							// If every MIN or MAX passed IsPlainTable, terms stays empty and
							// firstColumn stays null, so nothing is rewritten.
							if (!eligible || firstColumn == null)
							{
								result = null;
							}
							else
							{
								// Example: SELECT MAX(a) AS x FROM t. The inner query becomes
								// SELECT t.a AS x FROM t ORDER BY t.a descending with limit 1. The
								// outer query selects MAX(x) from that inner query, aliased with
								// t's alias.
								bool ascending = IdentifierUtil.NamesEqual(firstTerm.GetName(), minName);
								JoinStatement inner = (JoinStatement)statement.DeepCopy();
								inner.SetColumns(innerColumns);
								Expression orderColumn = new ColumnExpression((TableInfo)source.Copy(), firstColumn.GetName());
								OrderItem order = new OrderItem(orderColumn, ascending ? SortDirection.Ascending : SortDirection.Descending, true, false);
								NodeList<OrderItem> orderBy = new NodeList<OrderItem>();
								orderBy.Add(order);
								inner.SetOrderBy(orderBy);
								// One row is enough because the ordering puts the wanted extreme
								// first.
								inner.SetLimit(new BoolConstant(DataKind.Int, "1"));
								NodeList<Expression> outerColumns = new NodeList<Expression>();
								IExpressionEnumerator<Expression> innerItems = innerColumns.CreateEnumerator();
								try
								{
									while (innerItems.MoveNext())
									{
										Expression column = innerItems.Current;
										NodeList<Expr> arguments = new NodeList<Expr>();
										arguments.Add(new ColumnExpression(column.GetAlias()));
										AggregateTerm aggregate = new AggregateTerm(ascending ? minName : maxName, arguments);
										outerColumns.Add(aggregate);
									}
								}
								finally
								{
									if (innerItems != null)
									{
										((IDisposable)innerItems).Dispose();
									}
								}
								TableInfo derived = new TableInfo((ColumnSet)inner, source.GetAlias());
								JoinStatement outer = new JoinStatement(statement.GetDialect());
								outer.SetSource(derived);
								outer.SetColumns(outerColumns);
								result = outer;
							}
						}
					}
				}
			}
			return result;
		}

		protected override SourcePlan CreatePlan(BuildContext context, ExecutableCommand session, bool cacheable)
		{
			DbRequest request = session.GetTable();
			ITransactionState state = context.GetResolver(request);
			EvaluationMode mode = state.GetState();
			SourcePlan plan;
			// Group mode builds a plan only when a fresh analysis of the query text reports it
			// supported. GroupSimple never gets a plan, and every other mode takes the base plan.
			switch (mode)
			{
				case EvaluationMode.Group:
					QueryPlan2 grouping = new QueryPlan2(request.GetQuery().GetText(), context.GetConfig(), context.GetRegistry());
					grouping.Analyze(state, false);
					// Tracing is switched by a static flag on ExecutionModel; when on, it records
					// the analyzed level for the state's flagged items.
					if (ExecutionModel.tracingSchema)
					{
						ExecutionModel.TracePushLevel(state.GetFlaggedItems(), grouping.GetLevel());
					}
					if (grouping.IsSupported())
					{
						plan = base.CreatePlan(context, session, cacheable);
					}
					else
					{
						plan = null;
					}
					break;
				case EvaluationMode.GroupSimple:
					plan = null;
					break;
				default:
					plan = base.CreatePlan(context, session, cacheable);
					break;
			}
			return plan;
		}
	}
}

/*
 * Rewrites a parsed query through a chosen sequence of normalization steps and gathers the
 * failures of individual steps instead of stopping. GetSteps turns the options into a fixed step
 * order. NormalizeAll runs each step through ApplyStep, catching and collecting any exception.
 * Normalize stores the collected exceptions for GetError. Most steps take a SelectQuery apart,
 * rewrite some of its clauses or sources, and build a new SelectQuery from the parts. Several
 * helpers also change in place the column, sort order, expression and source lists and the
 * function argument lists they are given. Shapes a step cannot handle raise an exception through
 * ThrowNotSupported, which becomes a collected failure.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	/// <summary>
	/// Only the error of the last Normalize call is instance state; every rewrite helper is static,
	/// so the instance serves only to pair a Normalize call with the GetError that follows it.
	/// </summary>
	internal sealed class QueryNormalizer
	{
		/// <summary>
		/// Set when Normalize collected at least one step failure; each call clears it first, so a
		/// later successful call on the same instance reports no error.
		/// </summary>
		private JoinErrorException error;

		/// <summary>
		/// Returns the rewritten statement even when some steps failed. A failed step leaves the
		/// tree as it was before that step, so the result still carries every step that succeeded.
		/// Callers should read GetError before calling Normalize again on the same instance,
		/// because the next call replaces it. The error list is created fresh for each call and
		/// handed to JoinErrorException under the name normalize.
		/// </summary>
		public ISqlExpression Normalize(NormalizationOptions options, ISqlExpression statement)
		{
			ResultList<Exception> errors = new ResultList<Exception>();
			ISqlExpression result = NormalizeAll(options, statement, errors);
			// Only a non-empty error list produces an error object, so GetError is null when
			// every step succeeded.
			this.error = null;
			if (errors.h() > 0)
			{
				this.error = new JoinErrorException("normalize", errors);
			}
			return result;
		}

		/// <summary>
		/// Returns null unless the last call to Normalize had a failing step.
		/// </summary>
		public Exception GetError()
		{
			return this.error;
		}

		/// <summary>
		/// Steps run in the order GetSteps produced them. Nothing runs unless the input is an
		/// IQueryTarget that passes IsComplete. The IsComplete test is repeated before each step,
		/// so once a step returns a statement that fails it, every later step is skipped without
		/// adding an error. An exception from a step is appended to errors, result keeps its value
		/// from before that step, and the loop moves on to the next step.
		/// </summary>
		private static ISqlExpression NormalizeAll(NormalizationOptions options, ISqlExpression statement, IList<Exception> errors)
		{
			ISqlExpression result = statement;
			ResultList<NormalizationStep> steps = GetSteps(options);
			if (statement is IQueryTarget && IsComplete(statement))
			{
				for (int i = 0; i < steps.h(); i++)
				{
					try
					{
						if (IsComplete(result))
						{
							result = ApplyStep(steps.Ru(i), result);
						}
					}
					catch (Exception ex)
					{
						errors.Add(ex);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Sends one step to its rewrite helper, casting the statement to IQueryTarget.
		/// NormalizeAll checks that type before the first step, and every helper returns an
		/// IQueryTarget, so the cast holds for later steps as well. The four implicit-join steps
		/// share NormalizeImplicitJoin, each with its own CursorOptions value. TableQueries runs
		/// only when statement.Qb() has a subquery somewhere in its parent or join chain. Otherwise
		/// the statement comes back unchanged, as it does for any step without a branch here.
		/// </summary>
		private static ISqlExpression ApplyStep(NormalizationStep step, ISqlExpression statement)
		{
			ISqlExpression result = statement;
			if (step == NormalizationStep.ImplicitCrossJoin)
			{
				result = NormalizeImplicitJoin((IQueryTarget)result, CursorOptions.Cross);
			}
			else if (step == NormalizationStep.ImplicitFullJoin)
			{
				result = NormalizeImplicitJoin((IQueryTarget)result, CursorOptions.Full);
			}
			else if (step == NormalizationStep.ImplicitNaturalJoin)
			{
				result = NormalizeImplicitJoin((IQueryTarget)result, CursorOptions.Natural);
			}
			else if (step == NormalizationStep.ImplicitInnerJoin)
			{
				result = NormalizeImplicitJoin((IQueryTarget)result, CursorOptions.Inner);
			}
			else if (step == NormalizationStep.TableQueries && HasNestedQuery(statement.Qb()))
			{
				result = NormalizeTableQueries((IQueryTarget)result);
			}
			else if (step == NormalizationStep.OuterJoinConditions)
			{
				result = NormalizeOuterJoinConditions((IQueryTarget)result);
			}
			else if (step == NormalizationStep.TableAliases)
			{
				result = ResolveTableAliases((IQueryTarget)result);
			}
			else if (step == NormalizationStep.CriteriaSubQueries)
			{
				result = NormalizeCriteriaSubQueries((IQueryTarget)result);
			}
			else if (step == NormalizationStep.Negations)
			{
				result = PushDownNegations((IQueryTarget)result);
			}
			else if (step == NormalizationStep.ComparisonOrder)
			{
				result = NormalizeComparisonOrder((IQueryTarget)result);
			}
			else if (step == NormalizationStep.UniqueColumnAliases)
			{
				result = MakeColumnAliasesUnique((IQueryTarget)result);
			}
			else if (step == NormalizationStep.FunctionExpressions)
			{
				result = WrapExpressionsInFunctions((IQueryTarget)result);
			}
			else if (step == NormalizationStep.NestedQueryTableNames)
			{
				result = NormalizeNestedQueryTableNames((IQueryTarget)result);
			}
			else if (step == NormalizationStep.RightJoins)
			{
				result = NormalizeRightJoins((IQueryTarget)result);
			}
			else if (step == NormalizationStep.ConstantConditions)
			{
				result = RemoveConstantConditions((IQueryTarget)result);
			}
			else if (step == NormalizationStep.SimpleAggregates)
			{
				result = NormalizeSimpleAggregate((IQueryTarget)result);
			}
			else if (step == NormalizationStep.FunctionAliases)
			{
				result = AliasFunctions((IQueryTarget)result);
			}
			else if (step == NormalizationStep.NestedJoins)
			{
				result = NormalizeNestedJoins((IQueryTarget)result);
			}
			return result;
		}

		/// <summary>
		/// Gives each unaliased ColumnExpression, BinaryExpression and ExpressionReference a
		/// generated alias and writes the replacement back into the list in place. One counter is
		/// shared by the three kinds and moves on only when a name is used. For [x AS a, p + q, y],
		/// with y an unaliased ColumnExpression, the binary gets Column0 and y gets Column1.
		/// Aliased columns and columns of any other kind are left as they are.
		/// </summary>
		public static void NameUnnamedColumns(ExpressionList<NamedExpression> columns)
		{
			int counter = 0;
			for (int i = 0; i < columns.r(); i++)
			{
				NamedExpression column = columns.E(i);
				if (column is ColumnExpression)
				{
					if (column.Alias() == null)
					{
						string name = "Column" + counter++;
						ColumnExpression expression = (ColumnExpression)column;
						// The replacement wraps the old column's Inner() part, cast to the type
						// each kind is built from, so the alias is the only thing that changes.
						column = new ColumnExpression(name, (ColumnDefinition2)expression.Inner());
						columns.v(i, column);
					}
				}
				else if (column is BinaryExpression)
				{
					if (column.Alias() == null)
					{
						string name = "Column" + counter++;
						BinaryExpression binary = (BinaryExpression)column;
						column = new BinaryExpression(name, (BinaryOperands)binary.Inner());
						columns.v(i, column);
					}
				}
				else if (column is ExpressionReference)
				{
					if (column.Alias() == null)
					{
						string name = "Column" + counter++;
						ExpressionReference reference = (ExpressionReference)column;
						column = new ExpressionReference(name, (ExpressionWrapper2)reference.Inner());
						columns.v(i, column);
					}
				}
			}
		}

		public static void InitializeOptions(IQueryTarget query)
		{
			query.Qb(new TableReferenceCollector());
		}

		/// <summary>
		/// Appends a count suffix to column aliases that clash with other columns of the same list,
		/// changing the list in place. Entries are visited from last to first, and each renamed
		/// entry is already in the list when earlier entries are counted. Example with three
		/// columns aliased id from the same table: the last sees two clashes and becomes id2. The
		/// middle one sees only the first, since id2 no longer matches, and becomes id1. The first
		/// sees none and stays id. A null list is ignored.
		/// </summary>
		private static void MakeAliasesUnique(ExpressionList<NamedExpression> columns, TableReference2 table)
		{
			if (columns != null)
			{
				for (int i = columns.r() - 1; i >= 0; i--)
				{
					NamedExpression column = columns.E(i);
					// Only non-star CommandType columns and FunctionCall2 columns get renamed, but
					// any column of the list with the same alias counts toward the suffix.
					if ((column is CommandType && !(column is StarColumn)) || column is FunctionCall2)
					{
						string alias = column.Alias();
						int count = 0;
						if (alias != null)
						{
							for (int j = 0; j < columns.r(); j++)
							{
								NamedExpression other = columns.E(j);
								if (j == i)
								{
									continue;
								}
								if (other.Alias() != null)
								{
									bool matched = false;
									if (alias.Equals(other.Alias()))
									{
										// Two same-alias columns clash when StringUtil2.n holds
										// for their table aliases. When only one side is
										// qualified, the other side is compared through table, the
										// first source the caller passes. When neither is
										// qualified they always clash.
										if (other.TableName() != null && column.TableName() != null)
										{
											if (StringUtil2.n(other.TableName().GetAlias(), column.TableName().GetAlias()))
											{
												matched = true;
											}
										}
										else if (other.TableName() != null)
										{
											if (StringUtil2.n(other.TableName().GetAlias(), table.GetAlias()))
											{
												matched = true;
											}
										}
										else if (column.TableName() != null)
										{
											if (StringUtil2.n(column.TableName().GetAlias(), table.GetAlias()))
											{
												matched = true;
											}
										}
										else
										{
											matched = true;
										}
									}
									if (matched)
									{
										count++;
									}
								}
							}
							if (count > 0)
							{
								// The suffix is the number of clashing other columns, not a
								// running index, which is why processing from the end yields
								// distinct names.
								string name = alias + count;
								if (column is CommandType)
								{
									// A CommandType keeps its table, name and source and only
									// takes the new alias; a function keeps its name and argument
									// list.
									column = new CommandType(column.TableName(), column.Name(), name, column.Source());
								}
								else if (column is FunctionCall2)
								{
									column = new FunctionCall2(column.Name(), name, ((FunctionCall2)column).GetArguments());
								}
								columns.v(i, column);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects the column references inside a projection expression into a new list. Each is
		/// passed through RebindColumn against columns, so a name that points at a select-list
		/// alias is replaced by the aliased column. Functions, binary expressions, comparisons,
		/// AND/OR and NOT are walked recursively, left operand before right. ColumnExpression
		/// arguments are added as they stand. Any other leaf, including a null function argument,
		/// adds nothing. Entries that come back from nested calls pass through RebindColumn a
		/// second time in AddRebound.
		/// </summary>
		public static ExpressionList<NamedExpression> FlattenProjection(SqlExpression expression, ExpressionList<NamedExpression> columns)
		{
			ExpressionList<NamedExpression> result = new ExpressionList<NamedExpression>();
			if (expression is FunctionCall2)
			{
				FunctionCall2 function = (FunctionCall2)expression;
				ListEnumerator<SqlExpression> arguments = function.GetArguments().T();
				try
				{
					while (arguments.MoveNext())
					{
						SqlExpression argument = arguments.Current;
						if (argument is CommandType)
						{
							result.Add(RebindColumn((NamedExpression)argument, columns));
						}
						else if (argument is ColumnExpression)
						{
							result.Add((NamedExpression)argument);
						}
						else if (argument is BinaryExpression || argument is FunctionCall2)
						{
							AddRebound(result, FlattenProjection((NamedExpression)argument, columns), columns);
						}
						else if (argument is BinaryOperands)
						{
							// A bare BinaryOperands argument is wrapped in an unaliased
							// BinaryExpression so the recursive call can take it apart through its
							// BinaryExpression branch.
							BinaryExpression binary = new BinaryExpression((string)null, (BinaryOperands)argument);
							AddRebound(result, FlattenProjection(binary, columns), columns);
						}
						else
						{
							AddRebound(result, FlattenProjection(argument, columns), columns);
						}
					}
				}
				finally
				{
					// The enumerator is disposed in finally, so an exception thrown by a rebinding
					// still releases it; the same pattern recurs in every loop over a
					// ListEnumerator here.
					if (arguments != null)
					{
						((IDisposable)arguments).Dispose();
					}
				}
			}
			else if (expression is BinaryExpression)
			{
				// Left and right operand results are both added with rebinding, in left-to-right
				// order.
				BinaryOperands operands = (BinaryOperands)((BinaryExpression)expression).Inner();
				if (operands.k() is NamedExpression)
				{
					ExpressionList<NamedExpression> left = FlattenProjection((NamedExpression)operands.k(), columns);
					ListEnumerator<NamedExpression> enumerator = left.T();
					try
					{
						while (enumerator.MoveNext())
						{
							result.Add(RebindColumn(enumerator.Current, columns));
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
				if (operands.U() is NamedExpression)
				{
					AddRebound(result, FlattenProjection((NamedExpression)operands.U(), columns), columns);
				}
			}
			else if (expression is CommandType)
			{
				result.Add(RebindColumn((NamedExpression)expression, columns));
			}
			else if (expression is ComparisonCondition)
			{
				AddRebound(result, FlattenProjection(((ComparisonCondition)expression).Left(), columns), columns);
				AddRebound(result, FlattenProjection(((ComparisonCondition)expression).Right(), columns), columns);
			}
			else if (expression is LogicalCondition)
			{
				AddRebound(result, FlattenProjection(((LogicalCondition)expression).Left(), columns), columns);
				AddRebound(result, FlattenProjection(((LogicalCondition)expression).Right(), columns), columns);
			}
			else if (expression is NotCondition)
			{
				AddRebound(result, FlattenProjection(((NotCondition)expression).GetOperand(), columns), columns);
			}
			return result;
		}

		/// <summary>
		/// Appends each item to target after another RebindColumn pass. target is changed in place;
		/// items is only read.
		/// </summary>
		private static void AddRebound(ExpressionList<NamedExpression> target, ExpressionList<NamedExpression> items, ExpressionList<NamedExpression> columns)
		{
			ListEnumerator<NamedExpression> enumerator = items.T();
			try
			{
				while (enumerator.MoveNext())
				{
					target.Add(RebindColumn(enumerator.Current, columns));
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// Maps column references that name a select-list alias back to the underlying column. A
		/// renamed CommandType loses its alias. An unqualified one is replaced by
		/// FindAliasedColumn's match, which may be a function or another expression. A qualified
		/// one keeps its table but takes the matched column's name. Example: with t.amount AS total
		/// in columns, both total and t.total become t.amount. StarColumn references, names with no
		/// match and any other expression kinds come back as given.
		/// </summary>
		public static NamedExpression RebindColumn(NamedExpression expression, ExpressionList<NamedExpression> columns)
		{
			NamedExpression result = expression;
			if (expression is FunctionCall2)
			{
				FunctionCall2 function = (FunctionCall2)expression;
				ExpressionList<SqlExpression> arguments = new ExpressionList<SqlExpression>();
				bool changed = false;
				ListEnumerator<SqlExpression> enumerator = function.GetArguments().T();
				try
				{
					while (enumerator.MoveNext())
					{
						SqlExpression argument = enumerator.Current;
						if (argument is NamedExpression)
						{
							NamedExpression rebound = RebindColumn((NamedExpression)argument, columns);
							arguments.Add(rebound);
							// Reference inequality signals a change, so the function is rebuilt
							// only when an argument came back as a new object; otherwise the
							// original function object is returned.
							if (rebound != argument)
							{
								changed = true;
							}
						}
						else
						{
							arguments.Add(argument);
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				if (changed)
				{
					result = new FunctionCall2(function.Name(), function.Alias(), arguments);
				}
				else
				{
					result = function;
				}
			}
			else if (expression is BinaryExpression)
			{
				// A BinaryExpression is always rebuilt, even when neither operand changed. Because
				// of this, a function that holds a binary argument always counts as changed in the
				// branch above and is rebuilt as well.
				BinaryExpression binary = (BinaryExpression)expression;
				BinaryOperands operands = (BinaryOperands)binary.Inner();
				SqlExpression left = operands.k();
				SqlExpression right = operands.U();
				if (left is NamedExpression)
				{
					left = RebindColumn((NamedExpression)left, columns);
				}
				if (right is NamedExpression)
				{
					right = RebindColumn((NamedExpression)right, columns);
				}
				result = new BinaryExpression(binary.Alias(), new BinaryOperands(operands.G(), left, right));
			}
			else if (!(expression is StarColumn) && expression is CommandType)
			{
				CommandType column = (CommandType)expression;
				if (column.IsRenamed())
				{
					result = new CommandType(column.TableName(), column.Name());
				}
				else if (column.TableName() == null)
				{
					result = FindAliasedColumn(column, columns);
				}
				else
				{
					NamedExpression aliased = FindAliasedColumn(column, columns);
					result = new CommandType(column.TableName(), aliased.Name());
				}
			}
			return result;
		}

		/// <summary>
		/// True at the first FunctionCall2 column for which MetadataHelper.HX holds with "IF" and
		/// the function's name. The loop stops there, and the enumerator is still disposed in
		/// finally.
		/// </summary>
		private static bool ContainsIfFunction(ExpressionList<NamedExpression> columns)
		{
			bool result = false;
			ListEnumerator<NamedExpression> enumerator = columns.T();
			try
			{
				while (enumerator.MoveNext())
				{
					NamedExpression current = enumerator.Current;
					if (current is FunctionCall2 && MetadataHelper.HX("IF", current.Name()))
					{
						result = true;
						break;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// True as soon as one column passes IsExpression. Functions whose arguments contain
		/// arithmetic do not count here; only a top-level BinaryExpression or BinaryOperands does.
		/// </summary>
		private static bool ContainsExpression(ExpressionList<NamedExpression> columns)
		{
			bool result = false;
			ListEnumerator<NamedExpression> enumerator = columns.T();
			try
			{
				while (enumerator.MoveNext())
				{
					if (IsExpression(enumerator.Current))
					{
						result = true;
						break;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Searches comparison operands and both sides of AND/OR trees for operands that pass
		/// IsExpression. The right side is checked only when the left found nothing. NOT
		/// conditions, other condition kinds and null yield false, so WrapExpressionsInFunctions
		/// leaves those untouched. Both sides of a LogicalCondition are cast to Condition, so a
		/// side that is not a Condition throws InvalidCastException.
		/// </summary>
		private static bool ConditionHasExpressions(Condition condition)
		{
			bool result = false;
			if (condition is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)condition;
				SqlExpression left = comparison.Left();
				SqlExpression right = comparison.Right();
				if (IsExpression(left) || IsExpression(right))
				{
					result = true;
				}
			}
			else if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				result = ConditionHasExpressions((Condition)logical.Left());
				if (!result)
				{
					result = ConditionHasExpressions((Condition)logical.Right());
				}
			}
			return result;
		}

		/// <summary>
		/// Only BinaryExpression and BinaryOperands count; columns, functions, constants and null
		/// do not.
		/// </summary>
		private static bool IsExpression(SqlExpression expression)
		{
			bool result = false;
			if (expression is BinaryExpression || expression is BinaryOperands)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Turns an arithmetic operand into an EXPR function call whose single argument is the
		/// BinaryOperands. Later processing then sees a function rather than a raw operator tree. A
		/// BinaryExpression hands its alias to the function; a bare BinaryOperands gives none. Any
		/// other input yields null, so callers test IsExpression first.
		/// </summary>
		private static FunctionCall2 WrapExpression(SqlExpression expression)
		{
			FunctionCall2 result = null;
			ExpressionList<SqlExpression> arguments = new ExpressionList<SqlExpression>();
			if (expression is BinaryOperands)
			{
				arguments.Add(expression);
				result = new FunctionCall2("EXPR", (string)null, arguments);
			}
			else if (expression is BinaryExpression)
			{
				BinaryExpression binary = (BinaryExpression)expression;
				BinaryOperands operands = (BinaryOperands)binary.Inner();
				arguments.Add(operands);
				result = new FunctionCall2("EXPR", binary.Alias(), arguments);
			}
			return result;
		}

		/// <summary>
		/// Applies WrapExpression to the arithmetic operands of comparisons. It recurses into
		/// AND/OR sides only where ConditionHasExpressions finds something, so sides without
		/// arithmetic keep their identity. A comparison is always rebuilt with its operator, custom
		/// operator and escape. NOT and other condition kinds are returned as they are.
		/// </summary>
		private static Condition WrapConditionExpressions(Condition condition)
		{
			Condition result = condition;
			if (condition is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)condition;
				SqlExpression left = comparison.Left();
				if (IsExpression(left))
				{
					left = WrapExpression(left);
				}
				SqlExpression right = comparison.Right();
				if (IsExpression(right))
				{
					right = WrapExpression(right);
				}
				result = new ComparisonCondition(left, comparison.GetOperator(), comparison.GetCustomOperator(), right, comparison.Escape());
			}
			else if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				SqlExpression left = logical.Left();
				if (left is Condition && ConditionHasExpressions((Condition)left))
				{
					left = WrapConditionExpressions((Condition)left);
				}
				SqlExpression right = logical.Right();
				if (right is Condition && ConditionHasExpressions((Condition)right))
				{
					right = WrapConditionExpressions((Condition)right);
				}
				result = new LogicalCondition(left, logical.GetOperator(), right);
			}
			return result;
		}

		/// <summary>
		/// Renames clashing aliases in the select list through MakeAliasesUnique, using the first
		/// source for unqualified columns. It then copies every clause into a new SelectQuery. The
		/// column list passed to the new query is the same object that was changed in place. As in
		/// every rebuild of an existing query here, the rebuilt query is given query.U() through j.
		/// Queries other than SelectQuery pass through unchanged.
		/// </summary>
		private static IQueryTarget MakeColumnAliasesUnique(IQueryTarget query)
		{
			IQueryTarget result;
			if (query is SelectQuery)
			{
				SelectQuery select = (SelectQuery)query;
				ExpressionList<NamedExpression> columns = select.GetColumns();
				Condition having = select.GetHavingClause();
				Condition where = select.GetWhereClause();
				ExpressionList<IOrderItem> sortOrders = select.GetSortOrders();
				ExpressionList<SqlExpression> expressions = select.GetExpressions();
				ExpressionList<TableReference2> sources = select.GetSources();
				ExpressionList<ColumnDefinition2> definitions = select.M();
				bool distinct = select.IsDistinct();
				SqlExpression limit = select.w();
				SqlExpression offset = ((IQueryTarget)select).q();
				MakeAliasesUnique(columns, select.FirstSource());
				IQueryTarget rebuilt = new SelectQuery(columns, having, where, sortOrders, expressions, select.IsAggregate(), sources, definitions, distinct, limit, offset, ((IQueryTarget)select).n(), query.l());
				rebuilt.j(query.U());
				result = rebuilt;
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Gives a function column an alias equal to its own name when MetadataHelper.HX matches
		/// that name against exactly one function column, which is itself. With SUM(a), COUNT(b),
		/// SUM(c), both SUM calls count two and stay unaliased, while COUNT counts one and becomes
		/// COUNT AS COUNT. Functions that are already renamed keep their alias but still count
		/// toward duplicates. The column list is changed in place and the same query object is
		/// returned.
		/// </summary>
		private static IQueryTarget AliasFunctions(IQueryTarget query)
		{
			ExpressionList<NamedExpression> columns = query.Qg();
			ResultList<FunctionCall2> functions = new ResultList<FunctionCall2>();
			for (int i = 0; i < columns.r(); i++)
			{
				NamedExpression column = columns.E(i);
				if (column is FunctionCall2)
				{
					functions.Add((FunctionCall2)column);
				}
			}
			for (int i = 0; i < columns.r(); i++)
			{
				NamedExpression column = columns.E(i);
				if (column is FunctionCall2)
				{
					FunctionCall2 function = (FunctionCall2)column;
					if (!function.IsRenamed())
					{
						int count = 0;
						for (int j = 0; j < functions.h(); j++)
						{
							FunctionCall2 other = functions.Ru(j);
							if (MetadataHelper.HX(other.Name(), function.Name()))
							{
								count++;
							}
						}
						if (1 == count)
						{
							FunctionCall2 aliased = new FunctionCall2(function.Name(), function.Name(), function.GetArguments());
							columns.v(i, aliased);
						}
					}
				}
			}
			return query;
		}

		/// <summary>
		/// Rewrites the select list, WHERE and HAVING so arithmetic appears only inside EXPR
		/// function calls, and IF calls in the select list become CASE calls. Nothing is rebuilt
		/// unless at least one of the three parts needs it. When only WHERE or HAVING need it, the
		/// original column list object is reused rather than copied.
		/// </summary>
		private static IQueryTarget WrapExpressionsInFunctions(IQueryTarget query)
		{
			IQueryTarget result;
			if (query is SelectQuery)
			{
				SelectQuery select = (SelectQuery)query;
				ExpressionList<NamedExpression> columns = select.GetColumns();
				Condition having = select.GetHavingClause();
				Condition where = select.GetWhereClause();
				ExpressionList<IOrderItem> sortOrders = select.GetSortOrders();
				ExpressionList<SqlExpression> expressions = select.GetExpressions();
				ExpressionList<TableReference2> sources = select.GetSources();
				ExpressionList<ColumnDefinition2> definitions = select.M();
				bool distinct = select.IsDistinct();
				SqlExpression limit = select.w();
				SqlExpression offset = ((IQueryTarget)select).q();
				bool columnsHaveExpressions = ContainsExpression(columns) || ContainsIfFunction(columns);
				bool whereHasExpressions = ConditionHasExpressions(where);
				bool havingHasExpressions = ConditionHasExpressions(having);
				ExpressionList<NamedExpression> newColumns = new ExpressionList<NamedExpression>();
				if (columnsHaveExpressions || whereHasExpressions || havingHasExpressions)
				{
					if (columnsHaveExpressions)
					{
						for (int i = 0; i < columns.r(); i++)
						{
							NamedExpression column = columns.E(i);
							// A column that passes IsExpression is replaced by its EXPR wrapper,
							// which keeps the column's alias if the column is a BinaryExpression.
							if (IsExpression(column))
							{
								FunctionCall2 wrapped = WrapExpression(column);
								newColumns.Add(wrapped);
							}
							else if (column is FunctionCall2 && MetadataHelper.HX("IF", column.Name()))
							{
								FunctionCall2 function = (FunctionCall2)column;
								ExpressionList<SqlExpression> arguments = new ExpressionList<SqlExpression>();
								// IF(c, a, b) becomes CASE(null, c, a, b). The arguments are a
								// null first entry followed by the IF arguments in their original
								// order, and the IF's alias is kept.
								arguments.Add(null);
								ListEnumerator<SqlExpression> enumerator = function.GetArguments().T();
								try
								{
									while (enumerator.MoveNext())
									{
										arguments.Add(enumerator.Current);
									}
								}
								finally
								{
									if (enumerator != null)
									{
										((IDisposable)enumerator).Dispose();
									}
								}
								FunctionCall2 caseFunction = new FunctionCall2("CASE", function.Alias(), arguments);
								newColumns.Add(caseFunction);
							}
							else
							{
								newColumns.Add(column);
							}
						}
					}
					else
					{
						newColumns = columns;
					}
					if (whereHasExpressions)
					{
						where = WrapConditionExpressions(where);
					}
					if (havingHasExpressions)
					{
						having = WrapConditionExpressions(having);
					}
					SelectQuery rebuilt = new SelectQuery(newColumns, having, where, sortOrders, expressions, select.IsAggregate(), sources, definitions, distinct, limit, offset, ((IQueryTarget)select).n(), query.l());
					rebuilt.j(query.U());
					result = rebuilt;
				}
				else
				{
					result = query;
				}
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Appends joined at the very end of table's join chain, following each existing join's
		/// target recursively. Every table on the path is copied with a new join, so the input
		/// chain is not modified. Example: appending C to A -&gt; B yields a new A whose join holds
		/// a new B that now joins C. The existing joins keep their type and condition; only the new
		/// last join uses joinType and condition.
		/// </summary>
		private static TableReference2 AppendJoin(TableReference2 table, TableReference2 joined, CursorOptions joinType, Condition condition)
		{
			TableReference2 result = table;
			if (table.GetJoinClause() != null)
			{
				AliasRef join = table.GetJoinClause();
				TableReference2 next = AppendJoin(join.v(), joined, joinType, condition);
				AliasRef newJoin = new AliasRef(join.l(), next, join.G());
				result = new TableReference2(result.GetCatalog(), result.GetSchema(), result.GetTableName(), result.GetAlias(), newJoin, result.GetParent(), result.GetSubquery(), result.GetDetails());
			}
			else
			{
				AliasRef newJoin = new AliasRef(joinType, joined, condition);
				result = new TableReference2(result.GetCatalog(), result.GetSchema(), result.GetTableName(), result.GetAlias(), newJoin, result.GetParent(), result.GetSubquery(), result.GetDetails());
			}
			return result;
		}

		/// <summary>
		/// condition is a one-element in/out slot. On a match, the matched comparison is returned
		/// and the slot keeps what remains. Example: a.id = b.id AND a.x &gt; 1, with sources
		/// aliased a and b, returns a.id = b.id and leaves a.x &gt; 1. A bare matching comparison
		/// leaves null. When nothing matches, the slot is untouched and null is returned.
		/// </summary>
		private static ComparisonCondition ExtractJoinCondition(Condition[] condition, TableReference2 left, TableReference2 right)
		{
			ComparisonCondition result = null;
			bool matched = false;
			Condition current = condition[0];
			if (current is LogicalCondition)
			{
				ComparisonCondition comparison = null;
				LogicalCondition logical = (LogicalCondition)current;
				if (logical.GetOperator() == LogicalOperator.And)
				{
					// Only a top-level AND is searched, and only its two direct children; the left
					// child is tried first. A child must pass IsColumnEquality before
					// MatchesColumns is asked. Nested ANDs and OR trees are not searched.
					SqlExpression first = logical.Left();
					SqlExpression second = logical.Right();
					if (first is ComparisonCondition && QueryShapeHelpers.IsColumnEquality((ComparisonCondition)first))
					{
						comparison = (ComparisonCondition)first;
						matched = QueryShapeHelpers.MatchesColumns(comparison, left.GetAlias(), right.GetAlias());
					}
					if (matched)
					{
						result = comparison;
						condition[0] = (Condition)second;
					}
					else
					{
						if (second is ComparisonCondition && QueryShapeHelpers.IsColumnEquality((ComparisonCondition)second))
						{
							comparison = (ComparisonCondition)second;
							matched = QueryShapeHelpers.MatchesColumns(comparison, left.GetAlias(), right.GetAlias());
						}
						if (matched)
						{
							result = comparison;
							condition[0] = (Condition)first;
						}
					}
				}
			}
			else if (current is ComparisonCondition)
			{
				// A bare comparison is checked by MatchesColumns alone, without the
				// IsColumnEquality test applied to AND children.
				matched = QueryShapeHelpers.MatchesColumns((ComparisonCondition)current, left.GetAlias(), right.GetAlias());
				if (matched)
				{
					result = (ComparisonCondition)current;
					condition[0] = null;
				}
			}
			return result;
		}

		/// <summary>
		/// Works only when every join reported by GetJoins is an inner join and the first source
		/// has ON conditions that AllConditionsSupported rejects. In that case, comparisons that
		/// are not column equalities move out of the ON clauses into WHERE. A null first source or
		/// fully supported conditions leave the query as it was, as do any non-inner join and any
		/// query other than a SelectQuery.
		/// </summary>
		private static IQueryTarget NormalizeOuterJoinConditions(IQueryTarget query)
		{
			IQueryTarget result;
			if (query is SelectQuery)
			{
				SelectQuery select = (SelectQuery)query;
				ExpressionList<NamedExpression> columns = select.GetColumns();
				Condition having = select.GetHavingClause();
				Condition where = select.GetWhereClause();
				ExpressionList<IOrderItem> sortOrders = select.GetSortOrders();
				ExpressionList<SqlExpression> expressions = select.GetExpressions();
				TableReference2 firstSource = select.FirstSource();
				ExpressionList<ColumnDefinition2> definitions = select.M();
				bool distinct = select.IsDistinct();
				SqlExpression limit = select.w();
				SqlExpression offset = ((IQueryTarget)select).q();
				ExpressionList<AliasRef> joins = select.GetJoins();
				bool allInner = true;
				if (joins != null)
				{
					ListEnumerator<AliasRef> enumerator = joins.T();
					try
					{
						while (enumerator.MoveNext())
						{
							AliasRef join = enumerator.Current;
							if (CursorOptions.Inner != join.l())
							{
								allInner = false;
								break;
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
				if (!allInner)
				{
					result = query;
				}
				else if (firstSource == null || QueryShapeHelpers.AllConditionsSupported(firstSource.GetJoinClause()))
				{
					result = query;
				}
				else
				{
					// MoveJoinConditions reads and returns the table and WHERE through one-element
					// arrays. Afterwards conditions[0] holds the original WHERE ANDed with the
					// comparisons moved out of ON clauses.
					TableReference2[] tables = new TableReference2[] { firstSource };
					Condition[] conditions = new Condition[] { where };
					MoveJoinConditions(tables, conditions);
					// Unqualified columns are then bound to a table reference built from the first
					// source's alias alone. The select list is changed in place, while sort
					// orders, expressions, HAVING and the new WHERE are rebuilt.
					TableReference2 aliasTable = new TableReference2(firstSource.GetAlias());
					ExpressionList<TableReference2> aliasTables = new ExpressionList<TableReference2>();
					aliasTables.Add(aliasTable);
					RebindColumns(aliasTables, columns);
					sortOrders = RebindSortOrders(sortOrders, aliasTables);
					expressions = RebindExpressions(expressions, aliasTables);
					having = RebindCondition(aliasTables, having);
					where = RebindCondition(aliasTables, conditions[0]);
					// The rebuilt query takes query.RW() in the position where the other rebuilds
					// pass IsAggregate, and uses the relinked join chain as its source.
					SelectQuery rebuilt = new SelectQuery(columns, having, where, sortOrders, expressions, query.RW(), tables[0], definitions, distinct, limit, offset, ((IQueryTarget)select).n(), query.l());
					rebuilt.j(query.U());
					result = rebuilt;
				}
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// For each source whose tree contains a right join, FlattenJoinChain first puts every join
		/// at the top of its own level. ConvertRightJoins then turns each right join into a left
		/// join, and the result is written back into the sources list in place. The query is
		/// rebuilt only when at least one source changed.
		/// </summary>
		private static IQueryTarget NormalizeRightJoins(IQueryTarget query)
		{
			IQueryTarget result;
			if (query is SelectQuery)
			{
				SelectQuery select = (SelectQuery)query;
				ExpressionList<NamedExpression> columns = select.GetColumns();
				Condition having = select.GetHavingClause();
				Condition where = select.GetWhereClause();
				ExpressionList<IOrderItem> sortOrders = select.GetSortOrders();
				ExpressionList<SqlExpression> expressions = select.GetExpressions();
				ExpressionList<ColumnDefinition2> definitions = select.M();
				bool distinct = select.IsDistinct();
				SqlExpression limit = select.w();
				SqlExpression offset = ((IQueryTarget)select).q();
				ExpressionList<TableReference2> sources = select.GetSources();
				bool changed = false;
				for (int i = 0; i < sources.r(); i++)
				{
					TableReference2 source = sources.E(i);
					if (ContainsRightJoin(source))
					{
						changed = true;
						TableReference2 flattened = FlattenJoinChain(source);
						TableReference2 converted = ConvertRightJoins(flattened);
						sources.v(i, converted);
					}
				}
				if (changed)
				{
					SelectQuery rebuilt = new SelectQuery(columns, having, where, sortOrders, expressions, query.RW(), sources, definitions, distinct, limit, offset, ((IQueryTarget)select).n(), query.l());
					rebuilt.j(query.U());
					result = rebuilt;
				}
				else
				{
					result = query;
				}
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Collapses parenthesized join groups into one chain per source. A source with a parent
		/// group is flattened first. If the result still contains a join, IsReducibleJoin decides
		/// whether it is flattened again; if not, the step fails through ThrowNotSupported. Sources
		/// are replaced in the list in place. Only the parent case sets changed, so the query is
		/// rebuilt only when some source had a parent.
		/// </summary>
		private static IQueryTarget NormalizeNestedJoins(IQueryTarget query)
		{
			IQueryTarget result;
			if (query is SelectQuery)
			{
				SelectQuery select = (SelectQuery)query;
				ExpressionList<NamedExpression> columns = select.GetColumns();
				Condition having = select.GetHavingClause();
				Condition where = select.GetWhereClause();
				ExpressionList<IOrderItem> sortOrders = select.GetSortOrders();
				ExpressionList<SqlExpression> expressions = select.GetExpressions();
				ExpressionList<ColumnDefinition2> definitions = select.M();
				bool distinct = select.IsDistinct();
				SqlExpression limit = select.w();
				SqlExpression offset = ((IQueryTarget)select).q();
				ExpressionList<TableReference2> sources = select.GetSources();
				bool changed = false;
				for (int i = 0; i < sources.r(); i++)
				{
					TableReference2 source = sources.E(i);
					if (source.HasParent())
					{
						TableReference2 flattened = FlattenNestedJoin(source);
						sources.v(i, flattened);
						changed = true;
						source = flattened;
					}
					if (QueryShapeHelpers.ContainsJoin(source))
					{
						if (QueryShapeHelpers.IsReducibleJoin(source))
						{
							TableReference2 flattened = FlattenNestedJoin(source);
							sources.v(i, flattened);
						}
						else
						{
							ThrowNotSupported("normalizeNestedJoin", query);
						}
					}
				}
				if (changed)
				{
					SelectQuery rebuilt = new SelectQuery(columns, having, where, sortOrders, expressions, query.RW(), sources, definitions, distinct, limit, offset, ((IQueryTarget)select).n(), query.l());
					rebuilt.j(query.U());
					result = rebuilt;
				}
				else
				{
					result = query;
				}
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Rewrites a chain A J1 B J2 C level by level. On each pass, what has been built so far is
		/// wrapped in a new unnamed TableReference2 and the next table is appended to it. The
		/// appended table is stripped of its own join and keeps the original join type and
		/// condition, so each join ends up at the top of its own level, which ConvertRightJoins
		/// needs. The first table is taken from its parent if it has one; otherwise it is rebuilt
		/// from its subquery or table name, with its alias. Null and join-free input come back
		/// unchanged.
		/// </summary>
		private static TableReference2 FlattenJoinChain(TableReference2 table)
		{
			TableReference2 result;
			if (table == null || table.GetJoinClause() == null)
			{
				result = table;
			}
			else
			{
				TableReference2 current;
				if (table.HasParent())
				{
					current = table.GetParent();
				}
				else if (table.HasSubquery())
				{
					current = new TableReference2(table.GetSubquery(), table.GetAlias());
				}
				else
				{
					current = new TableReference2(table.GetTableName(), table.GetAlias());
				}
				AliasRef join = table.GetJoinClause();
				do
				{
					TableReference2 next = join.v();
					TableReference2 joined = new TableReference2(next.GetCatalog(), next.GetSchema(), next.GetTableName(), next.GetAlias(), (AliasRef)null, next.GetParent(), next.GetSubquery(), next.GetDetails());
					current = new TableReference2((string)null, current);
					current = AppendJoin(current, joined, join.l(), join.G());
					join = next.GetJoinClause();
				}
				while (join != null);
				result = current;
			}
			return result;
		}

		/// <summary>
		/// Descends to the innermost parent and starts from a copy of it with no join and no
		/// parent, then appends joins on the way back out. At a reducible level, the list starts
		/// with the level's own join and is passed with that join's target to ParameterKind.G. Each
		/// entry of the list is then appended in order, its joined side replaced by its innermost
		/// parent stripped of join and parent. At other levels, the single join is appended as it
		/// stands.
		/// </summary>
		private static TableReference2 FlattenNestedJoin(TableReference2 table)
		{
			TableReference2 result;
			if (table.HasParent())
			{
				TableReference2 parent = table.GetParent();
				result = FlattenNestedJoin(parent);
			}
			else
			{
				result = new TableReference2(table.GetCatalog(), table.GetSchema(), table.GetTableName(), table.GetAlias(), (AliasRef)null, (TableReference2)null, table.GetSubquery(), table.GetDetails());
			}
			if (QueryShapeHelpers.IsReducibleJoin(table))
			{
				ExpressionList<AliasRef> joins = new ExpressionList<AliasRef>();
				if (table.HasJoinClause())
				{
					joins.Add(table.GetJoinClause());
					ParameterKind.G(joins, table.GetJoinClause().v());
				}
				for (int i = 0; i < joins.r(); i++)
				{
					AliasRef join = joins.E(i);
					TableReference2 joined = join.v();
					while (joined.HasParent())
					{
						joined = joined.GetParent();
					}
					TableReference2 plain = new TableReference2(joined.GetCatalog(), joined.GetSchema(), joined.GetTableName(), joined.GetAlias(), (AliasRef)null, (TableReference2)null, joined.GetSubquery(), joined.GetDetails());
					result = AppendJoin(result, plain, join.l(), join.G());
				}
			}
			else
			{
				AliasRef join = table.GetJoinClause();
				result = AppendJoin(result, join.v(), join.l(), join.G());
			}
			return result;
		}

		/// <summary>
		/// Rewrites A RIGHT JOIN B ON c as B LEFT JOIN A ON c, recursing into parents and into the
		/// joined side. Only the top join of each level is checked, so callers flatten the chain
		/// first. Input with neither a join nor a parent is returned unchanged.
		/// </summary>
		private static TableReference2 ConvertRightJoins(TableReference2 table)
		{
			TableReference2 result;
			if (table == null || !(table.HasJoinClause() || table.HasParent()))
			{
				result = table;
			}
			else
			{
				// Parents are converted first, so a right join inside a parenthesized group is
				// handled before this level. The table is copied only when the parent actually
				// changed.
				if (table.HasParent())
				{
					TableReference2 parent = table.GetParent();
					TableReference2 convertedParent = ConvertRightJoins(parent);
					if (parent != convertedParent)
					{
						table = new TableReference2(table.GetCatalog(), table.GetSchema(), table.GetTableName(), table.GetAlias(), table.GetJoinClause(), convertedParent, table.GetSubquery(), table.GetDetails());
					}
				}
				if (table.GetJoinClause() != null)
				{
					AliasRef join = table.GetJoinClause();
					if (CursorOptions.Right == join.l())
					{
						// For A RIGHT JOIN B, B becomes the new outer table after its own groups
						// are converted, and A becomes the joined side. A parent group is wrapped
						// as it is, a subquery keeps its name and alias, a details-based reference
						// is rebuilt from its details, and otherwise A is copied without its join.
						TableReference2 joined = join.v();
						if (joined.HasParent())
						{
							joined = ConvertRightJoins(joined);
						}
						TableReference2 newLeft = joined;
						if (table.HasParent())
						{
							TableReference2 parent = table.GetParent();
							joined = new TableReference2((string)null, parent);
						}
						else if (table.HasSubquery())
						{
							joined = new TableReference2(table.GetSubquery(), table.GetTableName(), table.GetAlias());
						}
						else if (table.HasDetails())
						{
							joined = new TableReference2(table.GetDetails());
						}
						else
						{
							joined = new TableReference2(table.GetCatalog(), table.GetSchema(), table.GetTableName(), table.GetAlias(), (AliasRef)null, table.GetParent(), table.GetSubquery(), table.GetDetails());
						}
						// The new left join keeps the old condition and the values the old join
						// returns from B() and h(). Only the join type and the two sides change.
						join = new AliasRef(CursorOptions.Left, joined, join.G(), join.B(), join.h());
						table = new TableReference2(newLeft.GetCatalog(), newLeft.GetSchema(), newLeft.GetTableName(), newLeft.GetAlias(), join, newLeft.GetParent(), newLeft.GetSubquery(), newLeft.GetDetails());
					}
					else if (join.v().HasParent())
					{
						TableReference2 converted = ConvertRightJoins(join.v());
						if (join.v() != converted)
						{
							join = new AliasRef(join.l(), converted, join.G(), join.B(), join.h());
							table = new TableReference2(table.GetCatalog(), table.GetSchema(), table.GetTableName(), table.GetAlias(), join, table.GetParent(), table.GetSubquery(), table.GetDetails());
						}
					}
				}
				result = table;
			}
			return result;
		}

		/// <summary>
		/// True when a right join appears anywhere in the source, its parent group, or along its
		/// join chain. A table with no join of its own is still searched through its parent.
		/// </summary>
		private static bool ContainsRightJoin(TableReference2 table)
		{
			bool result = false;
			if (table != null && (table.HasJoinClause() || table.HasParent()))
			{
				if (table.HasParent())
				{
					result = ContainsRightJoin(table.GetParent());
				}
				if (!result && table.HasJoinClause())
				{
					AliasRef join = table.GetJoinClause();
					// The first right join found ends the search; the joined side is searched only
					// past joins of other types.
					if (CursorOptions.Right == join.l())
					{
						result = true;
					}
					else
					{
						result = ContainsRightJoin(join.v());
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the join as it is when it has no condition. Otherwise it copies the join with
		/// its condition's unqualified columns bound to tables through RebindCondition.
		/// </summary>
		private static AliasRef RebindJoinCondition(AliasRef join, ExpressionList<TableReference2> tables)
		{
			AliasRef result = join;
			if (join.G() != null)
			{
				Condition condition = RebindCondition(tables, join.G());
				result = new AliasRef(join.l(), join.v(), condition, join.B(), join.h());
			}
			return result;
		}

		/// <summary>
		/// Builds a new list, so the caller's sort order list is left intact. Only items whose
		/// expression is an unqualified NamedExpression are rebuilt, through RebindUnqualified,
		/// with the item's other parts copied from current. All other items are reused as they are.
		/// </summary>
		private static ExpressionList<IOrderItem> RebindSortOrders(ExpressionList<IOrderItem> sortOrders, ExpressionList<TableReference2> tables)
		{
			ExpressionList<IOrderItem> result = new ExpressionList<IOrderItem>();
			ListEnumerator<IOrderItem> enumerator = sortOrders.T();
			try
			{
				while (enumerator.MoveNext())
				{
					IOrderItem current = enumerator.Current;
					SqlExpression expression = current.j();
					if (expression is NamedExpression)
					{
						NamedExpression column = (NamedExpression)current.j();
						if (null == column.TableName())
						{
							column = RebindUnqualified(tables, column);
							result.Add(new IOrderItem(column, current.v(), current.f(), current.P()));
						}
						else
						{
							result.Add(current);
						}
					}
					else
					{
						result.Add(current);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a new list in which only unqualified NamedExpression entries are replaced through
		/// RebindUnqualified; every other entry is reused in its original position.
		/// </summary>
		private static ExpressionList<SqlExpression> RebindExpressions(ExpressionList<SqlExpression> expressions, ExpressionList<TableReference2> tables)
		{
			ExpressionList<SqlExpression> result = new ExpressionList<SqlExpression>();
			ListEnumerator<SqlExpression> enumerator = expressions.T();
			try
			{
				while (enumerator.MoveNext())
				{
					SqlExpression current = enumerator.Current;
					if (current is NamedExpression)
					{
						NamedExpression column = (NamedExpression)current;
						if (null == column.TableName())
						{
							result.Add(RebindUnqualified(tables, column));
						}
						else
						{
							result.Add(current);
						}
					}
					else
					{
						result.Add(current);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Moves ON conditions that are not column equalities into WHERE along the first source's
		/// join chain. Example: for A JOIN B ON a.x = b.x AND b.y &gt; 5 with WHERE W, the ON keeps
		/// a.x = b.x and WHERE becomes W AND b.y &gt; 5. Both the table and WHERE come in and go
		/// out through one-element arrays. A chain with no joins leaves the table as it was.
		/// </summary>
		private static void MoveJoinConditions(TableReference2[] tables, Condition[] conditions)
		{
			TableReference2 first = tables[0];
			TableReference2 result = tables[0];
			Condition original = conditions[0];
			// conditions[0] is cleared so it collects only the moved conditions. The original
			// WHERE is combined with them at the end and placed first in the AND.
			conditions[0] = null;
			TableReference2 current = first;
			SequenceView<TableReference2> chain = new SequenceView<TableReference2>();
			AliasRef join = current.GetJoinClause();
			while (join != null)
			{
				Condition condition = join.G();
				// ON conditions that are a single column equality are kept whole; anything else is
				// handed to SplitJoinCondition.
				if (!QueryShapeHelpers.IsColumnEquality(condition))
				{
					Condition[] parts = new Condition[] { condition };
					SplitJoinCondition(parts, conditions);
					join = new AliasRef(join.l(), join.v(), parts[0], join.B(), join.h());
				}
				// Each table on the chain is copied with its possibly trimmed join, but the copy
				// still points at the original next table; the backward loop below relinks the
				// copies.
				current = new TableReference2(current.GetCatalog(), current.GetSchema(), current.GetTableName(), current.GetAlias(), join, current.GetParent(), current.GetSubquery(), current.GetDetails());
				chain.Add(current);
				current = join.v();
				join = current.GetJoinClause();
			}
			if (chain.r() > 0)
			{
				result = chain.T(0);
				// Walks the copies from the end. The last copy is used as it is, and each earlier
				// copy is rebuilt to point at the chain built so far. For copies [A', B', C'], the
				// step at i = 2 links B' to C', the step at i = 1 links A' to that, and the result
				// is A' -> B' -> C'.
				for (int i = chain.r() - 1; i >= 1; i--)
				{
					TableReference2 next = i == chain.r() - 1 ? chain.T(i) : result;
					TableReference2 previous = chain.T(i - 1);
					AliasRef previousJoin = previous.GetJoinClause();
					previous = new TableReference2(previous.GetCatalog(), previous.GetSchema(), previous.GetTableName(), previous.GetAlias(), new AliasRef(previousJoin.l(), next, previousJoin.G(), previousJoin.B(), previousJoin.h()), previous.GetParent(), previous.GetSubquery(), previous.GetDetails());
					result = previous;
				}
			}
			tables[0] = result;
			if (original != null)
			{
				if (conditions[0] != null)
				{
					conditions[0] = new LogicalCondition(original, LogicalOperator.And, conditions[0]);
				}
				else
				{
					conditions[0] = original;
				}
			}
		}

		/// <summary>
		/// Splits an ON condition into the part that stays and the part that moves to WHERE,
		/// through two one-element in/out arrays. A comparison that fails IsColumnEquality moves
		/// entirely, ANDed after whatever conditions[0] already holds, and leaves null behind. An
		/// AND recurses into each side that is not a column equality and rebuilds itself from what
		/// stays. Anything else, an OR included, stays whole and moves nothing.
		/// </summary>
		private static void SplitJoinCondition(Condition[] joinCondition, Condition[] conditions)
		{
			Condition current = joinCondition[0];
			Condition remaining = joinCondition[0];
			Condition existing = conditions[0];
			Condition moved = conditions[0];
			if (current is LogicalCondition && ((LogicalCondition)current).GetOperator() == LogicalOperator.And)
			{
				LogicalCondition logical = (LogicalCondition)joinCondition[0];
				Condition left = (Condition)logical.Left();
				Condition[] leftParts = new Condition[] { left };
				bool leftSplit = false;
				bool rightSplit = false;
				if (!QueryShapeHelpers.IsColumnEquality(left))
				{
					SplitJoinCondition(leftParts, conditions);
					leftSplit = true;
				}
				Condition right = (Condition)logical.Right();
				Condition[] rightParts = new Condition[] { right };
				if (!QueryShapeHelpers.IsColumnEquality(right))
				{
					SplitJoinCondition(rightParts, conditions);
					rightSplit = true;
				}
				// If both sides moved away, the ON condition becomes null; if one side moved, the
				// AND reduces to the side that stayed.
				if (leftSplit || rightSplit)
				{
					if (leftParts[0] != null && rightParts[0] != null)
					{
						remaining = new LogicalCondition(leftParts[0], logical.GetOperator(), rightParts[0]);
						moved = conditions[0];
					}
					else if (leftParts[0] != null)
					{
						remaining = leftParts[0];
						moved = conditions[0];
					}
					else if (rightParts[0] != null)
					{
						remaining = rightParts[0];
						moved = conditions[0];
					}
					else
					{
						remaining = null;
						moved = conditions[0];
					}
				}
			}
			else if (current is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)current;
				if (!QueryShapeHelpers.IsColumnEquality(comparison))
				{
					remaining = null;
					if (moved != null)
					{
						moved = new LogicalCondition(existing, LogicalOperator.And, comparison);
					}
					else
					{
						moved = comparison;
					}
				}
			}
			joinCondition[0] = remaining;
			conditions[0] = moved;
		}

		/// <summary>
		/// Turns the several sources of a query accepted by IsCompound into one join chain of
		/// joinType. For an inner join there must be exactly two sources, and WHERE must satisfy
		/// MatchesJoinCondition; the matching comparison is taken out of WHERE and becomes the ON
		/// condition. Otherwise the step fails. Other join types use no condition.
		/// </summary>
		private static IQueryTarget NormalizeImplicitJoin(IQueryTarget query, CursorOptions joinType)
		{
			IQueryTarget result;
			if (QueryShapeHelpers.IsCompound(query))
			{
				SelectQuery select = (SelectQuery)query;
				ExpressionList<NamedExpression> columns = select.GetColumns();
				Condition having = select.GetHavingClause();
				Condition where = select.GetWhereClause();
				ExpressionList<IOrderItem> sortOrders = select.GetSortOrders();
				ExpressionList<SqlExpression> expressions = select.GetExpressions();
				ExpressionList<TableReference2> sources = select.GetSources();
				ExpressionList<ColumnDefinition2> definitions = select.M();
				bool distinct = select.IsDistinct();
				SqlExpression limit = select.w();
				SqlExpression offset = ((IQueryTarget)select).q();
				bool hasJoinCondition = false;
				if (joinType == CursorOptions.Inner)
				{
					hasJoinCondition = 2 == sources.r() && QueryShapeHelpers.MatchesJoinCondition(where, sources.E(0), sources.E(1));
				}
				bool supported = (joinType == CursorOptions.Inner && hasJoinCondition) || joinType != CursorOptions.Inner;
				if (!supported)
				{
					ThrowNotSupported("normalizeImplicitJoin", query);
				}
				ComparisonCondition joinCondition = null;
				if (hasJoinCondition)
				{
					Condition[] conditions = new Condition[] { where };
					joinCondition = ExtractJoinCondition(conditions, sources.E(0), sources.E(1));
					where = conditions[0];
				}
				// The chain is built backwards: starting from the last source, each earlier source
				// gets the chain so far appended to its end. For sources A, B, C this gives B -> C
				// at i = 2 and A -> B -> C at i = 1, and every join uses joinType and the same
				// joinCondition.
				TableReference2 joined = select.GetSources().E(select.GetSources().r() - 1);
				// Subquery sources are normalized recursively with the same join type and then
				// rebuilt, keeping their name and alias.
				if (joined.HasSubquery())
				{
					joined = new TableReference2(NormalizeImplicitJoin(joined.GetSubquery(), joinType), joined.GetTableName(), joined.GetAlias());
				}
				for (int i = sources.r() - 1; i >= 1; i--)
				{
					TableReference2 source = sources.E(i - 1);
					if (source.HasSubquery())
					{
						source = new TableReference2(NormalizeImplicitJoin(source.GetSubquery(), joinType), source.GetTableName(), source.GetAlias());
					}
					joined = AppendJoin(source, joined, joinType, joinCondition);
				}
				SelectQuery rebuilt = new SelectQuery(columns, having, where, sortOrders, expressions, select.IsAggregate(), joined, definitions, distinct, limit, offset, ((IQueryTarget)select).n(), query.l());
				rebuilt.j(select.U());
				result = rebuilt;
			}
			else if (query is SelectQuery && HasNestedQuery(query.Qb()))
			{
				SelectQuery select = (SelectQuery)query;
				TableReference2 firstSource = select.FirstSource();
				if (firstSource.HasSubquery())
				{
					IQueryTarget subquery = firstSource.GetSubquery();
					IQueryTarget normalized = NormalizeImplicitJoin(subquery, joinType);
					firstSource = new TableReference2((string)null, (string)null, firstSource.GetTableName(), firstSource.GetAlias(), firstSource.GetJoinClause(), (TableReference2)null, normalized, (FunctionCall2)null);
				}
				query.Qu(firstSource);
				result = query;
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Points every qualified column reference at the table object found for its alias among
		/// the tables that QueryShapeHelpers.FlattenSources lists. This covers the columns, WHERE,
		/// HAVING, extra expressions, sort orders, and the joins inside each source. The column,
		/// expression, sort order and source lists are updated in place, while the conditions are
		/// rebuilt.
		/// </summary>
		private static IQueryTarget ResolveTableAliases(IQueryTarget query)
		{
			IQueryTarget result;
			if (query is SelectQuery)
			{
				SelectQuery select = (SelectQuery)query;
				ExpressionList<NamedExpression> columns = select.GetColumns();
				Condition having = select.GetHavingClause();
				Condition where = select.GetWhereClause();
				ExpressionList<IOrderItem> sortOrders = select.GetSortOrders();
				ExpressionList<SqlExpression> expressions = select.GetExpressions();
				ExpressionList<TableReference2> sources = select.GetSources();
				ExpressionList<ColumnDefinition2> definitions = select.M();
				ExpressionList<TableReference2> tables = QueryShapeHelpers.FlattenSources(query);
				bool distinct = select.IsDistinct();
				SqlExpression limit = select.w();
				SqlExpression offset = ((IQueryTarget)select).q();
				columns = ResolveColumns(columns, tables);
				where = ResolveCondition(where, tables);
				having = ResolveCondition(having, tables);
				expressions = ResolveExpressions(expressions, tables);
				sortOrders = ResolveSortOrders(sortOrders, tables);
				for (int i = 0; i < sources.r(); i++)
				{
					TableReference2 source = sources.E(i);
					source = ResolveTableReference(source, tables);
					sources.v(i, source);
				}
				IQueryTarget rebuilt = new SelectQuery(columns, having, where, sortOrders, expressions, select.IsAggregate(), sources, definitions, distinct, limit, offset, ((IQueryTarget)select).n(), query.l());
				rebuilt.j(query.U());
				result = rebuilt;
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Only WHERE is rewritten, so HAVING keeps its NOTs. For a SelectQuery the query is always
		/// rebuilt, even when WHERE held no negation.
		/// </summary>
		private static IQueryTarget PushDownNegations(IQueryTarget query)
		{
			IQueryTarget result;
			if (query is SelectQuery)
			{
				SelectQuery select = (SelectQuery)query;
				ExpressionList<NamedExpression> columns = select.GetColumns();
				Condition having = select.GetHavingClause();
				Condition where = select.GetWhereClause();
				ExpressionList<IOrderItem> sortOrders = select.GetSortOrders();
				ExpressionList<SqlExpression> expressions = select.GetExpressions();
				ExpressionList<TableReference2> sources = select.GetSources();
				ExpressionList<ColumnDefinition2> definitions = select.M();
				bool distinct = select.IsDistinct();
				SqlExpression limit = select.w();
				SqlExpression offset = ((IQueryTarget)select).q();
				where = PushNegation(where);
				SelectQuery rebuilt = new SelectQuery(columns, having, where, sortOrders, expressions, select.IsAggregate(), sources, definitions, distinct, limit, offset, ((IQueryTarget)select).n(), query.l());
				rebuilt.j(query.U());
				result = rebuilt;
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Only WHERE is rewritten, and a SelectQuery is always rebuilt, even when no comparison
		/// was swapped.
		/// </summary>
		private static IQueryTarget NormalizeComparisonOrder(IQueryTarget query)
		{
			IQueryTarget result;
			if (query is SelectQuery)
			{
				SelectQuery select = (SelectQuery)query;
				ExpressionList<NamedExpression> columns = select.GetColumns();
				Condition having = select.GetHavingClause();
				Condition where = select.GetWhereClause();
				ExpressionList<IOrderItem> sortOrders = select.GetSortOrders();
				ExpressionList<SqlExpression> expressions = select.GetExpressions();
				ExpressionList<TableReference2> sources = select.GetSources();
				ExpressionList<ColumnDefinition2> definitions = select.M();
				bool distinct = select.IsDistinct();
				SqlExpression limit = select.w();
				SqlExpression offset = ((IQueryTarget)select).q();
				where = SwapOperands(where);
				SelectQuery rebuilt = new SelectQuery(columns, having, where, sortOrders, expressions, select.IsAggregate(), sources, definitions, distinct, limit, offset, ((IQueryTarget)select).n(), query.l());
				rebuilt.j(query.U());
				result = rebuilt;
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Simplifies WHERE and HAVING with RemoveConstants. A null result leaves that clause empty
		/// in the rebuilt query.
		/// </summary>
		private static IQueryTarget RemoveConstantConditions(IQueryTarget query)
		{
			IQueryTarget result;
			if (query is SelectQuery)
			{
				SelectQuery select = (SelectQuery)query;
				ExpressionList<NamedExpression> columns = select.GetColumns();
				Condition having = select.GetHavingClause();
				Condition where = select.GetWhereClause();
				ExpressionList<IOrderItem> sortOrders = select.GetSortOrders();
				ExpressionList<SqlExpression> expressions = select.GetExpressions();
				ExpressionList<TableReference2> sources = select.GetSources();
				ExpressionList<ColumnDefinition2> definitions = select.M();
				bool distinct = select.IsDistinct();
				SqlExpression limit = select.w();
				SqlExpression offset = ((IQueryTarget)select).q();
				bool changed = false;
				Condition newWhere = (Condition)RemoveConstants(where);
				if (newWhere != where)
				{
					changed = true;
				}
				Condition newHaving = (Condition)RemoveConstants(having);
				if (newHaving != where)
				{
					changed = true;
				}
				if (changed)
				{
					SelectQuery rebuilt = new SelectQuery(columns, newHaving, newWhere, sortOrders, expressions, select.IsAggregate(), sources, definitions, distinct, limit, offset, ((IQueryTarget)select).n(), query.l());
					rebuilt.j(query.U());
					result = rebuilt;
				}
				else
				{
					result = query;
				}
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Simplifies an AND or OR tree by evaluating resolved operands. null in the result means
		/// that the condition constrains nothing and can be dropped. A resolved true comparison on
		/// its own is also dropped.
		/// </summary>
		private static SqlExpression RemoveConstants(SqlExpression expression)
		{
			SqlExpression result = expression;
			if (expression is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)expression;
				SqlExpression left = logical.Left();
				SqlExpression right = logical.Right();
				if (LogicalOperator.And == logical.GetOperator())
				{
					// Under AND, a resolved true side is dropped and the other side is simplified.
					// For example, L AND x > 5 becomes x > 5 when L is resolved and evaluates
					// true. Only the first resolved side is examined; the second side is not
					// evaluated then.
					if (left.IsResolved())
					{
						DataValue value = left.Evaluate();
						if (value.GetBool(true))
						{
							result = RemoveConstants(right);
						}
						else
						{
							// A false side under AND makes the whole condition false, so that side
							// is kept.
							result = left;
						}
					}
					else if (right.IsResolved())
					{
						DataValue value = right.Evaluate();
						if (value.GetBool(true))
						{
							result = RemoveConstants(left);
						}
						else
						{
							result = right;
						}
					}
					else
					{
						// With neither side resolved, both are simplified. A side that vanished
						// constrains nothing, so the AND reduces to the other side, or to null
						// when both vanished.
						SqlExpression newLeft = RemoveConstants(left);
						SqlExpression newRight = RemoveConstants(right);
						if (newLeft != null && newRight != null)
						{
							result = new LogicalCondition(newLeft, LogicalOperator.And, newRight);
						}
						else if (newLeft != null)
						{
							result = newLeft;
						}
						else if (newRight != null)
						{
							result = newRight;
						}
						else
						{
							result = null;
						}
					}
				}
				else if (LogicalOperator.Or == logical.GetOperator())
				{
					// Under OR, a resolved true side makes the whole condition always true, so it
					// is dropped as null. A resolved false side is dropped and the other side is
					// simplified instead.
					if (left.IsResolved())
					{
						DataValue value = left.Evaluate();
						if (value.GetBool(false))
						{
							result = null;
						}
						else
						{
							result = RemoveConstants(right);
						}
					}
					else if (right.IsResolved())
					{
						DataValue value = right.Evaluate();
						if (value.GetBool(false))
						{
							result = null;
						}
						else
						{
							result = RemoveConstants(left);
						}
					}
					else
					{
						// If either simplified side vanished, that side is always true, so the
						// whole OR constrains nothing and becomes null as well.
						SqlExpression newLeft = RemoveConstants(left);
						SqlExpression newRight = RemoveConstants(right);
						if (newLeft != null && newRight != null)
						{
							result = new LogicalCondition(newLeft, LogicalOperator.Or, newRight);
						}
						else if (newLeft != null)
						{
							result = null;
						}
						else if (newRight != null)
						{
							result = null;
						}
						else
						{
							result = null;
						}
					}
				}
			}
			else if (expression is NotCondition)
			{
				NotCondition not = (NotCondition)expression;
				SqlExpression operand = not.GetOperand();
				// For a NOT whose operand is resolved, a false operand drops the NOT as null, and
				// a true operand is replaced by a ComparisonCondition with null operands and the
				// IsNull operator. An unresolved operand is simplified, and the NOT is rebuilt
				// only if the operand changed and did not vanish; otherwise the original NOT
				// stays.
				if (operand.IsResolved())
				{
					DataValue value = operand.Evaluate();
					if (value.GetBool(true))
					{
						result = new ComparisonCondition((SqlExpression)null, ToggleFlag.IsNull, (SqlExpression)null);
					}
					else
					{
						result = null;
					}
				}
				else
				{
					SqlExpression newOperand = RemoveConstants(operand);
					if (newOperand != operand && newOperand != null)
					{
						result = new NotCondition(newOperand);
					}
				}
			}
			else if (expression is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)expression;
				// A resolved comparison that evaluates false stays in the tree; only a true one is
				// dropped.
				if (comparison.IsResolved() && comparison.Evaluate().GetBool(false))
				{
					result = null;
				}
			}
			return result;
		}

		/// <summary>
		/// Puts the column on the left when a comparison has a ColumnDefinition2 on the left and a
		/// CommandType on the right, mirroring the operator. With L a ColumnDefinition2, L &lt; t.x
		/// becomes t.x &gt; L, while = and &lt;&gt; only swap sides. Other operators, such as LIKE,
		/// and every other operand shape are left as they are. AND/OR trees are walked recursively
		/// and always rebuilt; NOT subtrees are not entered.
		/// </summary>
		private static Condition SwapOperands(Condition condition)
		{
			Condition result = condition;
			if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				SqlExpression left = logical.Left();
				SqlExpression right = logical.Right();
				if (left is Condition)
				{
					left = SwapOperands((Condition)left);
				}
				if (right is Condition)
				{
					right = SwapOperands((Condition)right);
				}
				result = new LogicalCondition(left, logical.GetOperator(), right);
			}
			else if (condition is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)condition;
				if (comparison.Right() is CommandType && comparison.Left() is ColumnDefinition2)
				{
					switch (comparison.GetOperator())
					{
					case ToggleFlag.Equal:
						result = new ComparisonCondition(comparison.Right(), ToggleFlag.Equal, comparison.Left());
						break;
					case ToggleFlag.Greater:
						result = new ComparisonCondition(comparison.Right(), ToggleFlag.Less, comparison.Left());
						break;
					case ToggleFlag.GreaterOrEqual:
						result = new ComparisonCondition(comparison.Right(), ToggleFlag.LessOrEqual, comparison.Left());
						break;
					case ToggleFlag.Less:
						result = new ComparisonCondition(comparison.Right(), ToggleFlag.Greater, comparison.Left());
						break;
					case ToggleFlag.LessOrEqual:
						result = new ComparisonCondition(comparison.Right(), ToggleFlag.GreaterOrEqual, comparison.Left());
						break;
					case ToggleFlag.NotEqual:
						result = new ComparisonCondition(comparison.Right(), ToggleFlag.NotEqual, comparison.Left());
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Walks AND/OR trees and replaces each NOT with the negation of its operand from Negate.
		/// Example: NOT (a = 1 AND b &gt; 2) becomes a &lt;&gt; 1 OR b &lt;= 2. Only condition
		/// nodes are visited, so a NOT reachable only through something else, such as an operand,
		/// is not rewritten. The operand of a NOT is cast to Condition.
		/// </summary>
		private static Condition PushNegation(Condition condition)
		{
			Condition result = condition;
			if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				SqlExpression left = logical.Left();
				SqlExpression right = logical.Right();
				if (left is Condition)
				{
					left = PushNegation((Condition)left);
				}
				if (right is Condition)
				{
					right = PushNegation((Condition)right);
				}
				result = new LogicalCondition(left, logical.GetOperator(), right);
			}
			else if (condition is NotCondition)
			{
				Condition operand = (Condition)((NotCondition)condition).GetOperand();
				result = Negate(operand);
			}
			return result;
		}

		/// <summary>
		/// Returns a condition equal to NOT condition. AND and OR swap by De Morgan's laws, and the
		/// new NOT sides are pushed down again. A double negation cancels, with the inner operand
		/// pushed down. Comparisons take the complementary operator. ExistsCondition,
		/// ExpressionNode, and comparisons using IsNull, In, Between, Custom or any other operator
		/// get an explicit NotCondition.
		/// </summary>
		private static Condition Negate(Condition condition)
		{
			Condition result = condition;
			if (condition is ExistsCondition)
			{
				result = new NotCondition(condition);
			}
			else if (condition is ExpressionNode)
			{
				result = new NotCondition(condition);
			}
			else if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				SqlExpression left = logical.Left();
				SqlExpression right = logical.Right();
				LogicalOperator negatedOperator;
				if (logical.GetOperator() == LogicalOperator.And)
				{
					negatedOperator = LogicalOperator.Or;
				}
				else
				{
					negatedOperator = LogicalOperator.And;
				}
				result = PushNegation(new LogicalCondition(new NotCondition(left), negatedOperator, new NotCondition(right)));
			}
			else if (condition is NotCondition)
			{
				result = PushNegation((Condition)((NotCondition)condition).GetOperand());
			}
			else if (condition is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)condition;
				switch (comparison.GetOperator())
				{
				case ToggleFlag.Equal:
					result = new ComparisonCondition(comparison.Left(), ToggleFlag.NotEqual, comparison.Right());
					break;
				case ToggleFlag.Greater:
					result = new ComparisonCondition(comparison.Left(), ToggleFlag.LessOrEqual, comparison.Right());
					break;
				case ToggleFlag.GreaterOrEqual:
					result = new ComparisonCondition(comparison.Left(), ToggleFlag.Less, comparison.Right());
					break;
				case ToggleFlag.Less:
					result = new ComparisonCondition(comparison.Left(), ToggleFlag.GreaterOrEqual, comparison.Right());
					break;
				case ToggleFlag.LessOrEqual:
					result = new ComparisonCondition(comparison.Left(), ToggleFlag.Greater, comparison.Right());
					break;
				case ToggleFlag.NotEqual:
					result = new ComparisonCondition(comparison.Left(), ToggleFlag.Equal, comparison.Right());
					break;
				case ToggleFlag.Like:
					result = new ComparisonCondition(comparison.Left(), ToggleFlag.NotLike, comparison.Right());
					break;
				case ToggleFlag.NotLike:
					result = new ComparisonCondition(comparison.Left(), ToggleFlag.Like, comparison.Right());
					break;
				case ToggleFlag.IsNull:
				case ToggleFlag.In:
				case ToggleFlag.Between:
					result = new NotCondition(comparison);
					break;
				case ToggleFlag.Custom:
					// A custom operator has no known complement, so it keeps an explicit NOT, as does
					// any operator not listed.
				default:
					result = new NotCondition(comparison);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Replaces WHERE comparisons against a subquery with an inner join to the subquery's table
		/// through RewriteCriteriaSubQuery. The first source and WHERE are passed to it in
		/// one-element arrays. The possibly extended first source is written back at index 0 of the
		/// sources list in place, and a SelectQuery is always rebuilt.
		/// </summary>
		private static IQueryTarget NormalizeCriteriaSubQueries(IQueryTarget query)
		{
			IQueryTarget result;
			if (query is SelectQuery)
			{
				SelectQuery select = (SelectQuery)query;
				ExpressionList<NamedExpression> columns = select.GetColumns();
				Condition having = select.GetHavingClause();
				Condition where = select.GetWhereClause();
				ExpressionList<IOrderItem> sortOrders = select.GetSortOrders();
				ExpressionList<SqlExpression> expressions = select.GetExpressions();
				TableReference2 firstSource = select.FirstSource();
				ExpressionList<TableReference2> sources = select.GetSources();
				ExpressionList<ColumnDefinition2> definitions = select.M();
				bool distinct = select.IsDistinct();
				SqlExpression limit = select.w();
				SqlExpression offset = ((IQueryTarget)select).q();
				TableReference2[] tables = new TableReference2[] { firstSource };
				Condition[] conditions = new Condition[] { where };
				RewriteCriteriaSubQuery(columns, tables, conditions);
				firstSource = tables[0];
				where = conditions[0];
				sources.v(0, firstSource);
				SelectQuery rebuilt = new SelectQuery(columns, having, where, sortOrders, expressions, select.IsAggregate(), sources, definitions, distinct, limit, offset, ((IQueryTarget)select).n(), query.l());
				rebuilt.j(query.U());
				result = rebuilt;
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Gathers the sources that hold a subquery, plus every table along their join chains that
		/// holds one, in chain order. Sources with no nested query anywhere are skipped entirely. A
		/// source whose nested query sits only in a parent group contributes nothing unless some
		/// joined table has a subquery.
		/// </summary>
		private static ExpressionList<TableReference2> CollectNestedQueryTables(ExpressionList<TableReference2> sources)
		{
			ExpressionList<TableReference2> result = new ExpressionList<TableReference2>();
			ListEnumerator<TableReference2> enumerator = sources.T();
			try
			{
				while (enumerator.MoveNext())
				{
					TableReference2 current = enumerator.Current;
					if (HasNestedQuery(current))
					{
						if (current.HasSubquery())
						{
							result.Add(current);
						}
						if (current.HasJoinClause())
						{
							AliasRef join = current.GetJoinClause();
							TableReference2 joined;
							do
							{
								joined = join.v();
								if (joined.HasSubquery())
								{
									result.Add(joined);
								}
								join = joined.GetJoinClause();
							}
							while (joined.HasJoinClause());
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Picks the table a column belongs to. A subquery table matches by MetadataHelper.HH on
		/// the aliases; for an unqualified column it can also match through FindColumnMatch in the
		/// subquery's Qg() list. Any other table matches by HH on the aliases. When the list has
		/// exactly one table, that table is used even without a match, and it is returned as the
		/// original object. The first match ends the search, and null means no table was found.
		/// </summary>
		private static TableReference2 FindTable(NamedExpression column, ExpressionList<TableReference2> tables)
		{
			TableReference2 result = null;
			string alias = null;
			if (column.TableName() != null)
			{
				alias = column.TableName().GetAlias();
			}
			ListEnumerator<TableReference2> enumerator = tables.T();
			try
			{
				while (enumerator.MoveNext())
				{
					TableReference2 table = enumerator.Current;
					bool found = false;
					TableReference2 match = null;
					if (table.HasSubquery())
					{
						if (MetadataHelper.HH(table.GetAlias(), alias))
						{
							found = true;
							match = table;
						}
						else if (null == alias)
						{
							NamedExpression matchedColumn = QueryShapeHelpers.FindColumnMatch(column, table.GetSubquery().Qg());
							if (matchedColumn != null)
							{
								found = true;
								match = table;
							}
						}
					}
					else if (MetadataHelper.HH(table.GetAlias(), alias))
					{
						found = true;
						match = table;
					}
					else if (1 == tables.r())
					{
						found = true;
						result = table;
					}
					if (found)
					{
						if (result == null)
						{
							// A plain table comes back as a new name-and-alias reference and a
							// subquery table as a clone. A match that has a join or parent group
							// ends the search with null.
							if (IsPlainTable(match))
							{
								result = new TableReference2(match.GetTableName(), match.GetAlias());
							}
							else if (match.HasSubquery())
							{
								result = (TableReference2)match.Clone();
							}
						}
						break;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Binds unqualified columns to the subquery tables of the sources when any source holds a
		/// nested query. The select list is rebound in place, the first source's join condition is
		/// rebound, and the sort orders, expressions, HAVING and WHERE are rebuilt. When the first
		/// source has a join and GetJoins().r() is not 1, the step fails through ThrowNotSupported.
		/// </summary>
		private static IQueryTarget NormalizeNestedQueryTableNames(IQueryTarget query)
		{
			IQueryTarget result;
			if (query is SelectQuery)
			{
				SelectQuery select = (SelectQuery)query;
				ExpressionList<NamedExpression> columns = select.GetColumns();
				Condition having = select.GetHavingClause();
				Condition where = select.GetWhereClause();
				ExpressionList<IOrderItem> sortOrders = select.GetSortOrders();
				ExpressionList<SqlExpression> expressions = select.GetExpressions();
				ExpressionList<TableReference2> sources = select.GetSources();
				ExpressionList<ColumnDefinition2> definitions = select.M();
				if (AnyNestedQuery(sources))
				{
					TableReference2 firstSource = select.FirstSource();
					bool hasJoin = firstSource.HasJoinClause();
					bool singleJoin = 1 == select.GetJoins().r();
					if (!(!hasJoin || singleJoin))
					{
						ThrowNotSupported("normalizeNestedQueryTableName", query);
					}
					ExpressionList<TableReference2> tables = CollectNestedQueryTables(sources);
					RebindColumns(tables, columns);
					if (hasJoin)
					{
						AliasRef join = RebindJoinCondition(firstSource.GetJoinClause(), tables);
						firstSource = new TableReference2(firstSource.GetCatalog(), firstSource.GetSchema(), firstSource.GetTableName(), firstSource.GetAlias(), join, firstSource.GetParent(), firstSource.GetSubquery(), firstSource.GetDetails());
						sources.v(0, firstSource);
					}
					sortOrders = RebindSortOrders(sortOrders, tables);
					expressions = RebindExpressions(expressions, tables);
					having = RebindCondition(tables, having);
					where = RebindCondition(tables, where);
					SelectQuery rebuilt = new SelectQuery(columns, having, where, sortOrders, expressions, select.IsAggregate(), sources, definitions, select.IsDistinct(), select.w(), ((IQueryTarget)select).q(), ((IQueryTarget)select).n(), query.l());
					rebuilt.j(query.U());
					result = rebuilt;
				}
				else
				{
					result = query;
				}
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Rewrites a comparison whose right side is an ExpressionWrapper2 subquery into an inner
		/// join from the outer table to the subquery's first table. Recursion through AND/OR
		/// handles each such comparison in the tree, and both sides of a LogicalCondition extend
		/// the same tables[0]. The subquery must have no aggregate column and an empty RJ() list,
		/// or the step fails. Comparisons of other shapes are left in place.
		/// </summary>
		private static void RewriteCriteriaSubQuery(ExpressionList<NamedExpression> columns, TableReference2[] tables, Condition[] conditions)
		{
			Condition condition = conditions[0];
			if (condition is ExistsCondition || condition is ComparisonCondition)
			{
				TableReference2 table = tables[0];
				ComparisonCondition comparison = (ComparisonCondition)condition;
				if (comparison.Right() is ExpressionWrapper2)
				{
					ExpressionWrapper2 wrapper = (ExpressionWrapper2)comparison.Right();
					IQueryTarget subquery = wrapper.GetQuery();
					bool supported = !ContainsAggregate(subquery.Qg()) && subquery.RJ().r() == 0;
					if (!supported)
					{
						ThrowNotSupported("normalizeCriteriaSubQuery", subquery);
					}
					string outerAlias = table.GetAlias();
					string innerAlias = subquery.Qb().GetAlias();
					// When both sides use the same alias they are told apart by suffixes: outer t
					// and inner t become t1 and t2.
					if (outerAlias.Equals(innerAlias))
					{
						outerAlias += "1";
						innerAlias += "2";
					}
					TableReference2 innerTable = new TableReference2(subquery.Qb().GetCatalog(), subquery.Qb().GetSchema(), subquery.Qb().GetTableName(), innerAlias);
					TableReference2 outerAliasTable = new TableReference2(table.GetCatalog(), table.GetSchema(), outerAlias, outerAlias);
					ExpressionList<TableReference2> outerTables = new ExpressionList<TableReference2>();
					outerTables.Add(outerAliasTable);
					TableReference2 innerAliasTable = new TableReference2(innerTable.GetCatalog(), table.GetSchema(), innerAlias, innerAlias);
					ExpressionList<TableReference2> innerTables = new ExpressionList<TableReference2>();
					innerTables.Add(innerAliasTable);
					// The join condition compares the outer left column, bound to the outer alias,
					// with a column named after the subquery's first Qg() entry, bound to the
					// inner alias. It uses the original operator and custom operator.
					ComparisonCondition joinCondition = new ComparisonCondition((SqlExpression)RebindUnqualified(outerTables, (NamedExpression)comparison.Left()), comparison.GetOperator(), comparison.GetCustomOperator(), (SqlExpression)RebindUnqualified(innerTables, new CommandType(subquery.Qg().E(0).Name())));
					AliasRef join = new AliasRef(CursorOptions.Inner, innerTable, (Condition)joinCondition);
					table = AppendJoin(new TableReference2(table.GetCatalog(), table.GetSchema(), table.GetTableName(), outerAlias, table.GetJoinClause(), table.GetParent(), table.GetSubquery(), table.GetDetails()), innerTable, join.l(), join.G());
					tables[0] = table;
					// The comparison itself disappears from the condition. Its slot now holds
					// subquery.QV() rebound to the inner alias, and the outer select list is
					// rebound to the outer alias in place.
					conditions[0] = RebindCondition(innerTables, subquery.QV());
					RebindColumns(outerTables, columns);
				}
			}
			else if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				SqlExpression left = logical.Left();
				Condition[] leftParts = new Condition[] { (Condition)left };
				SqlExpression right = logical.Right();
				Condition[] rightParts = new Condition[] { (Condition)right };
				RewriteCriteriaSubQuery(columns, tables, leftParts);
				RewriteCriteriaSubQuery(columns, tables, rightParts);
				// When both parts were rewritten to nothing, conditions[0] becomes null.
				if (leftParts[0] != null && rightParts[0] != null)
				{
					conditions[0] = new LogicalCondition(leftParts[0], logical.GetOperator(), rightParts[0]);
				}
				else if (leftParts[0] != null)
				{
					conditions[0] = leftParts[0];
				}
				else if (rightParts[0] != null)
				{
					conditions[0] = rightParts[0];
				}
				else
				{
					conditions[0] = null;
				}
			}
		}

		/// <summary>
		/// Writes each column, bound through RebindUnqualified, back into the same list.
		/// </summary>
		private static void RebindColumns(ExpressionList<TableReference2> tables, ExpressionList<NamedExpression> columns)
		{
			for (int i = 0; i < columns.r(); i++)
			{
				NamedExpression column = RebindUnqualified(tables, columns.E(i));
				columns.v(i, column);
			}
		}

		/// <summary>
		/// Rebuilds a condition tree so that unqualified column operands are bound to tables
		/// through RebindUnqualified. An ExistsCondition has its left side rebound. ExpressionNode
		/// conditions and null come back unchanged. Comparison operands that already carry a table
		/// are kept.
		/// </summary>
		private static Condition RebindCondition(ExpressionList<TableReference2> tables, Condition condition)
		{
			Condition result = condition;
			if (condition is ExistsCondition)
			{
				ExistsCondition exists = (ExistsCondition)condition;
				NamedExpression left = RebindUnqualified(tables, (NamedExpression)exists.Left());
				result = new ExistsCondition(left, exists.GetSubquery(), exists.Right(), exists.GetOperator());
			}
			else if (!(condition is ExpressionNode))
			{
				if (condition is NotCondition)
				{
					NotCondition not = (NotCondition)condition;
					result = new NotCondition(RebindCondition(tables, (Condition)not.GetOperand()));
				}
				else if (condition is LogicalCondition)
				{
					LogicalCondition logical = (LogicalCondition)condition;
					SqlExpression left = logical.Left();
					SqlExpression right = logical.Right();
					if (left is Condition)
					{
						left = RebindCondition(tables, (Condition)left);
					}
					if (right is Condition)
					{
						right = RebindCondition(tables, (Condition)right);
					}
					result = new LogicalCondition(left, logical.GetOperator(), right);
				}
				else if (condition is ComparisonCondition)
				{
					ComparisonCondition comparison = (ComparisonCondition)condition;
					SqlExpression left = comparison.Left();
					SqlExpression right = comparison.Right();
					if (left is NamedExpression)
					{
						NamedExpression column = (NamedExpression)left;
						if (column.TableName() == null)
						{
							left = RebindUnqualified(tables, column);
						}
					}
					if (right is NamedExpression)
					{
						NamedExpression column = (NamedExpression)right;
						if (column.TableName() == null)
						{
							right = RebindUnqualified(tables, column);
						}
					}
					result = new ComparisonCondition(left, comparison.GetOperator(), comparison.GetCustomOperator(), right, comparison.Escape());
				}
			}
			return result;
		}

		/// <summary>
		/// Binds an unqualified CommandType to the table FindTable picks. A star becomes a
		/// StarColumn of that table, and an explicit alias is kept. The column stays as it is when
		/// no table is found. Function arguments are rebound in the function's own argument list,
		/// and the same function object is returned. A BinaryExpression is rebuilt.
		/// </summary>
		private static NamedExpression RebindUnqualified(ExpressionList<TableReference2> tables, NamedExpression expression)
		{
			NamedExpression result = expression;
			if (expression is CommandType)
			{
				if (null == expression.TableName())
				{
					TableReference2 table = FindTable(expression, tables);
					if (table != null)
					{
						if (expression is StarColumn)
						{
							result = new StarColumn(table);
						}
						else
						{
							CommandType column = (CommandType)expression;
							result = column.IsRenamed() ? new CommandType(table, column.Name(), column.Alias()) : new CommandType(table, column.Name());
						}
					}
				}
			}
			else if (expression is FunctionCall2)
			{
				FunctionCall2 function = (FunctionCall2)expression;
				for (int i = 0; i < function.GetArguments().r(); i++)
				{
					SqlExpression argument = function.GetArguments().E(i);
					if (argument is NamedExpression)
					{
						argument = RebindUnqualified(tables, (NamedExpression)argument);
						function.GetArguments().v(i, argument);
					}
				}
			}
			else if (expression is BinaryExpression)
			{
				BinaryExpression binary = (BinaryExpression)expression;
				BinaryOperands operands = (BinaryOperands)binary.Inner();
				SqlExpression left = operands.k();
				SqlExpression right = operands.U();
				if (left is NamedExpression)
				{
					left = RebindUnqualified(tables, (NamedExpression)left);
				}
				if (right is NamedExpression)
				{
					right = RebindUnqualified(tables, (NamedExpression)right);
				}
				result = new BinaryExpression(binary.Alias(), new BinaryOperands(operands.G(), left, right));
			}
			return result;
		}

		/// <summary>
		/// Decides whether inner can be folded into outer. Inner must be a SelectQuery with at most
		/// one source, and outer and inner must not both have joins. A query is plain when it has
		/// no aggregate column and an empty RJ() list. Two plain queries merge. A plain outer query
		/// with a non-plain inner one merges only when each has exactly one column. A non-plain
		/// outer query merges with a plain inner one, but not when the inner query has a w() value.
		/// Two non-plain queries never merge.
		/// </summary>
		private static bool CanMergeQuery(IQueryTarget outer, IQueryTarget inner)
		{
			bool isSelect = inner is SelectQuery;
			bool innerWithoutJoins = !HasAnyJoins(inner);
			bool outerWithoutJoin = !outer.Qb().HasJoinClause();
			bool joinsAllowed = innerWithoutJoins || outerWithoutJoin;
			bool outerPlain = !ContainsAggregate(outer.Qg()) && 0 == outer.RJ().r();
			bool innerPlain = !ContainsAggregate(inner.Qg()) && 0 == inner.RJ().r();
			bool shapesMatch = false;
			bool singleSource = true;
			bool innerHasLimit = inner.w() != null;
			bool limitConflict = innerHasLimit && !outerPlain;
			if (inner is SelectQuery)
			{
				singleSource = ((SelectQuery)inner).GetSources().r() <= 1;
			}
			if (outerPlain && innerPlain)
			{
				shapesMatch = true;
			}
			else if (outerPlain)
			{
				if (1 == outer.Qg().r() && 1 == inner.Qg().r())
				{
					shapesMatch = true;
				}
			}
			else if (innerPlain)
			{
				shapesMatch = true;
			}
			return isSelect && joinsAllowed && shapesMatch && singleSource && !limitConflict;
		}

		/// <summary>
		/// When QueryShapeHelpers.IsSimpleAggregate accepts the query, it is replaced by a new
		/// SelectQuery with a null translator whose columns are set from query.Qg(). Every other
		/// clause is dropped.
		/// </summary>
		private static IQueryTarget NormalizeSimpleAggregate(IQueryTarget query)
		{
			IQueryTarget result;
			if (QueryShapeHelpers.IsSimpleAggregate(query))
			{
				SelectQuery select = new SelectQuery((IQueryTranslator)null);
				select.SetColumns(query.Qg());
				result = select;
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Folds subqueries of the FROM part into the query. A subquery directly under the first
		/// source is merged through MergeNestedQuery when CanMergeQuery allows it; otherwise the
		/// step fails. Then, when the first join's target holds a nested query, MergeJoinedQueries
		/// merges the joined subqueries, provided that subquery has no joins of its own. Queries
		/// without nested sources pass through unchanged.
		/// </summary>
		private static IQueryTarget NormalizeTableQueries(IQueryTarget query)
		{
			IQueryTarget result;
			if (query is SelectQuery)
			{
				SelectQuery select = (SelectQuery)query;
				if (HasNestedQuery(query.Qb()))
				{
					if (query.Qb().HasSubquery())
					{
						IQueryTarget subquery = query.Qb().GetSubquery();
						if (CanMergeQuery(query, subquery))
						{
							select = MergeNestedQuery((SelectQuery)query, query.Qb());
						}
						else
						{
							ThrowNotSupported("normalizeTableExprWithQuery", query);
						}
					}
					// Only the first join's target is tested here; MergeJoinedQueries then walks
					// the whole chain and fails on any subquery it cannot merge.
					bool joinedQuery = HasAnyJoins(query) && HasNestedQuery(query.Qb().GetJoinClause().v());
					if (joinedQuery)
					{
						IQueryTarget joinedSubquery = query.Qb().GetJoinClause().v().GetSubquery();
						if (!HasAnyJoins(joinedSubquery))
						{
							TableReference2 firstSource = select.FirstSource();
							TableReference2[] tables = new TableReference2[] { firstSource };
							select = MergeJoinedQueries(select, tables);
						}
						else
						{
							ThrowNotSupported("normalizeTableExprWithQuery", query);
						}
					}
				}
				result = select;
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// True when the reference, its parent group or any table along its join chain holds a
		/// subquery, searched recursively. A reference that has a subquery itself is not searched
		/// further, and null yields false.
		/// </summary>
		private static bool HasNestedQuery(TableReference2 table)
		{
			bool result = false;
			if (null == table)
			{
				return result;
			}
			if (table.GetSubquery() != null)
			{
				result = true;
			}
			else if (table.GetParent() != null)
			{
				result = HasNestedQuery(table.GetParent());
			}
			if (!result)
			{
				AliasRef join = table.GetJoinClause();
				while (join != null)
				{
					TableReference2 joined = join.v();
					if (HasNestedQuery(joined))
					{
						result = true;
						break;
					}
					join = joined.GetJoinClause();
				}
			}
			return result;
		}

		/// <summary>
		/// True as soon as one source passes HasNestedQuery; an empty list yields false.
		/// </summary>
		private static bool AnyNestedQuery(ExpressionList<TableReference2> tables)
		{
			bool result = false;
			ListEnumerator<TableReference2> enumerator = tables.T();
			try
			{
				while (enumerator.MoveNext())
				{
					if (HasNestedQuery(enumerator.Current))
					{
						result = true;
						break;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps the smaller of two limits when both are ColumnDefinition2 values, comparing
		/// GetInt(-1) of each. Outer 10 and inner 5 give 5. An outer limit of null with an inner 5
		/// gives 5. When other is not a ColumnDefinition2, current is kept whatever it is.
		/// </summary>
		private static SqlExpression MinLimit(SqlExpression current, SqlExpression other)
		{
			SqlExpression result = current;
			if (other is ColumnDefinition2)
			{
				if (current is ColumnDefinition2)
				{
					int currentValue = current.Evaluate().GetInt(-1);
					int otherValue = other.Evaluate().GetInt(-1);
					if (otherValue < currentValue)
					{
						result = other;
					}
				}
				else
				{
					result = other;
				}
			}
			return result;
		}

		/// <summary>
		/// Plain tables come back unchanged. Otherwise, a parent group is resolved recursively, and
		/// the join's target and condition are resolved, with the join rebuilt around them. The
		/// join branch builds on the table that already carries the resolved parent, so both
		/// changes survive.
		/// </summary>
		private static TableReference2 ResolveTableReference(TableReference2 table, ExpressionList<TableReference2> tables)
		{
			TableReference2 result = table;
			if (!IsPlainTable(table))
			{
				if (table.HasParent())
				{
					TableReference2 parent = ResolveTableReference(table.GetParent(), tables);
					table = new TableReference2(table.GetCatalog(), table.GetSchema(), table.GetTableName(), table.GetAlias(), table.GetJoinClause(), parent, table.GetSubquery(), table.GetDetails());
					result = table;
				}
				if (table.HasJoinClause())
				{
					AliasRef join = table.GetJoinClause();
					Condition condition = ResolveCondition(join.G(), tables);
					TableReference2 joined = ResolveTableReference(join.v(), tables);
					join = new AliasRef(join.l(), joined, condition);
					result = new TableReference2(table.GetCatalog(), table.GetSchema(), table.GetTableName(), table.GetAlias(), join, table.GetParent(), table.GetSubquery(), table.GetDetails());
				}
			}
			return result;
		}

		/// <summary>
		/// Merges the subquery under table into the outer query and returns a new SelectQuery. The
		/// subquery is normalized and alias-resolved first. Outer columns that refer to it are
		/// expanded into its expressions. Its conditions, HAVING, RF() and RJ() entries and limit
		/// are combined with the outer ones. Finally, the outer first source is replaced by the
		/// subquery's sources or first table.
		/// </summary>
		private static SelectQuery MergeNestedQuery(SelectQuery query, TableReference2 table)
		{
			ExpressionList<NamedExpression> columns = query.GetColumns();
			Condition having = query.GetHavingClause();
			Condition where = query.GetWhereClause();
			ExpressionList<IOrderItem> sortOrders = query.GetSortOrders();
			ExpressionList<SqlExpression> expressions = query.GetExpressions();
			bool distinct = query.IsDistinct();
			SqlExpression limit = query.w();
			SqlExpression offset = ((IQueryTarget)query).q();
			ExpressionList<ColumnDefinition2> definitions = query.M();
			TableReference2 firstSource = query.FirstSource();
			IQueryTarget original = table.GetSubquery();
			IQueryTarget nested;
			if (QueryShapeHelpers.IsSimpleAggregate(original))
			{
				// A simple-aggregate subquery is not normalized further. If it has no first
				// source, it is given one named NO_TABLE_QUERY_TABLE through original.Qu.
				if (null == original.Qb())
				{
					original.Qu(new TableReference2("NO_TABLE_QUERY_TABLE"));
				}
				nested = original;
			}
			else
			{
				nested = NormalizeTableQueries(original);
			}
			// Alias resolution runs on the nested query before its columns are read. The table
			// reference is rebuilt around nested only when a new query object came back.
			nested = ResolveTableAliases(nested);
			ExpressionList<NamedExpression> nestedColumns = nested.Qg();
			if (original != nested)
			{
				table = new TableReference2(nested, table.GetTableName(), table.GetAlias());
			}
			// Outer columns that carry this table's alias or no table at all are replaced by the
			// subquery's own expressions through ExpandColumns.
			columns = ExpandColumns(columns, table);
			if (HasJoins(nested))
			{
				// When the nested query has joins, an AliasResolver keyed by MetadataHelper.HG of
				// the table alias runs over a CacheQuery that wraps the outer query. The columns
				// are stored on query first, and every clause is read back afterwards from query,
				// because the resolver is handed the query object rather than these locals.
				TypedHashtable<string, ExpressionList<NamedExpression>> aliases = new TypedHashtable<string, ExpressionList<NamedExpression>>();
				string key = MetadataHelper.HG(table.GetAlias());
				aliases.Set(key, nestedColumns);
				AliasResolver resolver = new AliasResolver(aliases);
				query.SetColumns(columns);
				CacheQuery cacheQuery = new CacheQuery(null, query, QueryOperator.Select);
				resolver.Evaluate(cacheQuery);
				columns = query.GetColumns();
				where = query.GetWhereClause();
				having = query.GetHavingClause();
				sortOrders = query.GetSortOrders();
				expressions = query.GetExpressions();
			}
			// When the nested query has QV(), RF() or RJ() content and no joins, a
			// TableConditionRewriter built from the outer first source's alias runs over it before
			// its clauses are merged.
			bool plainNested = nested.QV() == null && nested.RF().r() <= 0 && !(nested.RJ().r() > 0);
			if (!plainNested)
			{
				if (!HasAnyJoins(nested))
				{
					TableConditionRewriter rewriter = new TableConditionRewriter(new TableReference2(firstSource.GetAlias(), firstSource.GetAlias()));
					rewriter.Evaluate(new CacheQuery(null, nested, QueryOperator.Select));
				}
			}
			// WHERE is rebound against the subquery's qualified columns and then ANDed with the
			// nested QV(). HAVING is ANDed with the nested HAVING, using a clone of the outer one.
			// Nested RF() and RJ() entries are appended to the outer lists in place, and the limit
			// becomes the smaller one through MinLimit.
			ExpressionList<NamedExpression> qualifiedColumns = GetQualifiedColumns(table);
			where = RebindConditionColumns(where, qualifiedColumns);
			where = CombineAnd(where, nested.QV());
			having = CombineAndCopy(having, ((SelectQuery)nested).GetHavingClause());
			sortOrders = AppendSortOrders(sortOrders, nested.RF());
			expressions = AppendExpressions(expressions, nested.RJ());
			limit = MinLimit(limit, nested.w());
			SelectQuery result;
			if (QueryShapeHelpers.IsCompound(nested))
			{
				// A compound nested query hands its sources to the result. This is refused when
				// the outer first source already has a join, since that join would have nowhere to
				// attach.
				if (firstSource.HasJoinClause())
				{
					ThrowNotSupported("resolveMainTableWithQuery", query);
				}
				ExpressionList<TableReference2> sources = ((SelectQuery)nested).GetSources();
				SelectQuery rebuilt = new SelectQuery(columns, having, where, sortOrders, expressions, query.IsAggregate(), sources, definitions, distinct, limit, offset, ((IQueryTarget)query).n(), query.l());
				rebuilt.j(query.U());
				result = rebuilt;
			}
			else
			{
				TableReference2 newSource = firstSource;
				string tableName = firstSource.GetTableName();
				// A first source whose table name starts with NESTED_QUERY is replaced by the
				// nested query's own first table, without a subquery. Without an outer join, it
				// takes the nested join chain and parent, and keeps the nested alias only when the
				// nested query has joins. With an outer join, it keeps the outer alias, join chain
				// and parent.
				if (tableName.StartsWith("NESTED_QUERY"))
				{
					TableReference2 nestedSource = nested.Qb();
					if (firstSource.GetJoinClause() == null)
					{
						string alias = HasJoins(nested) ? nestedSource.GetAlias() : firstSource.GetAlias();
						newSource = new TableReference2(nestedSource.GetCatalog(), nestedSource.GetSchema(), nestedSource.GetTableName(), alias, nestedSource.GetJoinClause(), nestedSource.GetParent(), (IQueryTarget)null, firstSource.GetDetails());
					}
					else
					{
						newSource = new TableReference2(nestedSource.GetCatalog(), nestedSource.GetSchema(), nestedSource.GetTableName(), firstSource.GetAlias(), firstSource.GetJoinClause(), firstSource.GetParent(), (IQueryTarget)null, firstSource.GetDetails());
					}
				}
				SelectQuery rebuilt = new SelectQuery(columns, having, where, sortOrders, expressions, query.IsAggregate(), newSource, definitions, distinct, limit, offset, ((IQueryTarget)query).n(), query.l());
				rebuilt.j(query.U());
				result = rebuilt;
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the first table's join chain, starting from a copy of the first table with no
		/// join and no parent. Each joined subquery that CanMergeQuery accepts and that has no QV()
		/// is merged into query, and the query accumulates these merges. The subquery's place in
		/// the chain is then taken by a table named by subquery.I(), with the joined alias. Any
		/// other joined subquery fails the step. The final chain goes back through tables[0] and
		/// into the rebuilt query.
		/// </summary>
		private static SelectQuery MergeJoinedQueries(SelectQuery query, TableReference2[] tables)
		{
			TableReference2 first = tables[0];
			AliasRef join = first.GetJoinClause();
			TableReference2 result = new TableReference2(first.GetCatalog(), first.GetSchema(), first.GetTableName(), first.GetAlias(), (AliasRef)null, (TableReference2)null, first.GetSubquery(), first.GetDetails());
			while (join != null)
			{
				TableReference2 joined = join.v();
				if (joined.HasSubquery())
				{
					IQueryTarget subquery = joined.GetSubquery();
					bool withoutWhere = null == subquery.QV();
					if (CanMergeQuery(query, subquery) && withoutWhere)
					{
						query = MergeNestedQuery(query, joined);
						TableReference2 mergedTable = new TableReference2(joined.GetCatalog(), joined.GetSchema(), subquery.I(), joined.GetAlias());
						result = AppendJoin(result, mergedTable, join.l(), join.G());
					}
					else
					{
						ThrowNotSupported("normalizeTableExprWithQuery", query);
					}
				}
				else
				{
					// A plain joined table is appended to the chain built so far without its own
					// join, which the loop follows next.
					result = AppendJoin(result, new TableReference2(joined.GetCatalog(), joined.GetSchema(), joined.GetTableName(), joined.GetAlias(), (AliasRef)null, joined.GetParent(), joined.GetSubquery(), joined.GetDetails()), join.l(), join.G());
				}
				join = joined.GetJoinClause();
			}
			tables[0] = result;
			SelectQuery rebuilt = new SelectQuery(query.GetColumns(), query.GetHavingClause(), query.GetWhereClause(), query.GetSortOrders(), query.GetExpressions(), query.IsAggregate(), tables[0], query.M(), query.IsDistinct(), query.w(), ((IQueryTarget)query).q(), ((IQueryTarget)query).n(), query.l());
			rebuilt.j(query.U());
			return rebuilt;
		}

		/// <summary>
		/// Adds the items to target and returns that same list, so the caller's list is changed in
		/// place.
		/// </summary>
		private static ExpressionList<IOrderItem> AppendSortOrders(ExpressionList<IOrderItem> target, ExpressionList<IOrderItem> items)
		{
			ListEnumerator<IOrderItem> enumerator = items.T();
			try
			{
				while (enumerator.MoveNext())
				{
					target.Add(enumerator.Current);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return target;
		}

		/// <summary>
		/// Adds the items to target and returns that same list; the outer query's expression list
		/// is therefore extended in place.
		/// </summary>
		private static ExpressionList<SqlExpression> AppendExpressions(ExpressionList<SqlExpression> target, ExpressionList<SqlExpression> items)
		{
			ListEnumerator<SqlExpression> enumerator = items.T();
			try
			{
				while (enumerator.MoveNext())
				{
					target.Add(enumerator.Current);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return target;
		}

		/// <summary>
		/// Replaces each entry through ResolveColumn and returns the same list object.
		/// </summary>
		private static ExpressionList<NamedExpression> ResolveColumns(ExpressionList<NamedExpression> columns, ExpressionList<TableReference2> tables)
		{
			for (int i = 0; i < columns.r(); i++)
			{
				NamedExpression column = columns.E(i);
				column = ResolveColumn(column, tables);
				columns.v(i, column);
			}
			return columns;
		}

		/// <summary>
		/// Returns the first column whose alias StringUtil2.n matches with the given name. A
		/// CommandType match comes back as a copy without its alias, and any other match is
		/// returned as the shared object itself. Without a match, or for input that is not a
		/// CommandType, the column comes back as given.
		/// </summary>
		private static NamedExpression FindAliasedColumn(NamedExpression column, ExpressionList<NamedExpression> columns)
		{
			NamedExpression result = column;
			if (column is CommandType)
			{
				ListEnumerator<NamedExpression> enumerator = columns.T();
				try
				{
					while (enumerator.MoveNext())
					{
						NamedExpression current = enumerator.Current;
						string name = column.Name();
						if (name != null && StringUtil2.n(name, current.Alias()))
						{
							if (column is CommandType)
							{
								if (current is CommandType)
								{
									result = new CommandType(current.TableName(), current.Name());
								}
								else
								{
									result = current;
								}
							}
							break;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves only NamedExpression entries, writing them back into the same list; other
		/// entries stay in place.
		/// </summary>
		private static ExpressionList<SqlExpression> ResolveExpressions(ExpressionList<SqlExpression> expressions, ExpressionList<TableReference2> tables)
		{
			for (int i = 0; i < expressions.r(); i++)
			{
				SqlExpression expression = expressions.E(i);
				if (expression is NamedExpression)
				{
					NamedExpression column = (NamedExpression)expression;
					column = ResolveColumn(column, tables);
					expressions.v(i, column);
				}
			}
			return expressions;
		}

		/// <summary>
		/// Rebuilds each sort item whose expression is a NamedExpression around the resolved column
		/// and stores it back into the same list.
		/// </summary>
		private static ExpressionList<IOrderItem> ResolveSortOrders(ExpressionList<IOrderItem> sortOrders, ExpressionList<TableReference2> tables)
		{
			for (int i = 0; i < sortOrders.r(); i++)
			{
				IOrderItem sortOrder = sortOrders.E(i);
				if (sortOrder.j() is NamedExpression)
				{
					NamedExpression column = (NamedExpression)sortOrder.j();
					column = ResolveColumn(column, tables);
					sortOrder = new IOrderItem(column, sortOrder.v(), sortOrder.f(), sortOrder.P());
					sortOrders.v(i, sortOrder);
				}
			}
			return sortOrders;
		}

		/// <summary>
		/// Rebuilds AND/OR trees recursively and resolves the qualified column operands of
		/// comparisons through ResolveColumn. An ExistsCondition is rebuilt only when its left side
		/// is a NamedExpression. ExpressionNode conditions and null come back unchanged.
		/// </summary>
		private static Condition ResolveCondition(Condition condition, ExpressionList<TableReference2> tables)
		{
			Condition result = condition;
			if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				SqlExpression left = logical.Left();
				SqlExpression right = logical.Right();
				if (left is Condition)
				{
					left = ResolveCondition((Condition)left, tables);
				}
				if (right is Condition)
				{
					right = ResolveCondition((Condition)right, tables);
				}
				result = new LogicalCondition(left, logical.GetOperator(), right);
			}
			else if (!(condition is ExpressionNode))
			{
				if (condition is NotCondition)
				{
					NotCondition not = (NotCondition)condition;
					Condition operand = ResolveCondition((Condition)not.GetOperand(), tables);
					result = new NotCondition(operand);
				}
				else if (condition is ExistsCondition)
				{
					ExistsCondition exists = (ExistsCondition)condition;
					SqlExpression left = exists.Left();
					if (left is NamedExpression)
					{
						NamedExpression column = ResolveColumn((NamedExpression)left, tables);
						result = new ExistsCondition(column, exists.GetSubquery(), exists.Right(), exists.GetOperator());
					}
				}
				else if (condition is ComparisonCondition)
				{
					ComparisonCondition comparison = (ComparisonCondition)condition;
					SqlExpression left = comparison.Left();
					SqlExpression right = comparison.Right();
					if (left is NamedExpression)
					{
						left = ResolveColumn((NamedExpression)left, tables);
					}
					if (right is NamedExpression)
					{
						right = ResolveColumn((NamedExpression)right, tables);
					}
					result = new ComparisonCondition(left, comparison.GetOperator(), comparison.GetCustomOperator(), right, comparison.Escape());
				}
			}
			return result;
		}

		/// <summary>
		/// Works like ResolveCondition, but rebinds comparison operands through RebindColumn
		/// against a column list, so references to subquery aliases become the subquery's qualified
		/// columns. ExistsCondition, ExpressionNode and null come back unchanged.
		/// </summary>
		private static Condition RebindConditionColumns(Condition condition, ExpressionList<NamedExpression> columns)
		{
			Condition result = condition;
			if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				SqlExpression left = logical.Left();
				SqlExpression right = logical.Right();
				if (left is Condition)
				{
					left = RebindConditionColumns((Condition)left, columns);
				}
				if (right is Condition)
				{
					right = RebindConditionColumns((Condition)right, columns);
				}
				result = new LogicalCondition(left, logical.GetOperator(), right);
			}
			else if (!(condition is ExpressionNode))
			{
				if (condition is NotCondition)
				{
					NotCondition not = (NotCondition)condition;
					Condition operand = RebindConditionColumns((Condition)not.GetOperand(), columns);
					result = new NotCondition(operand);
				}
				else if (!(condition is ExistsCondition) && condition is ComparisonCondition)
				{
					ComparisonCondition comparison = (ComparisonCondition)condition;
					SqlExpression left = comparison.Left();
					SqlExpression right = comparison.Right();
					if (left is NamedExpression)
					{
						left = RebindColumn((NamedExpression)left, columns);
					}
					if (right is NamedExpression)
					{
						right = RebindColumn((NamedExpression)right, columns);
					}
					result = new ComparisonCondition(left, comparison.GetOperator(), comparison.GetCustomOperator(), right, comparison.Escape());
				}
			}
			return result;
		}

		/// <summary>
		/// False for a null query; otherwise true when query.RR().r() is above zero.
		/// </summary>
		private static bool HasJoins(IQueryTarget query)
		{
			return query != null && query.RR().r() > 0;
		}

		/// <summary>
		/// Returns the subquery's columns, in order, for use by RebindColumn. Unless the subquery's
		/// C() holds, each column is rewritten by a TableAliasRewriter built from the subquery's
		/// first source alias and the outer alias. A null rewriter result keeps the original
		/// column.
		/// </summary>
		private static ExpressionList<NamedExpression> GetQualifiedColumns(TableReference2 table)
		{
			ExpressionList<NamedExpression> result = new ExpressionList<NamedExpression>();
			ExpressionList<NamedExpression> columns = table.GetSubquery().Qg();
			ListEnumerator<NamedExpression> enumerator = columns.T();
			try
			{
				while (enumerator.MoveNext())
				{
					NamedExpression current = enumerator.Current;
					NamedExpression column = current;
					if (!table.GetSubquery().C())
					{
						TableReference2 aliasTable = new TableReference2(table.GetSubquery().Qb().GetAlias(), table.GetAlias());
						SqlExpressionRewriter rewriter = new TableAliasRewriter(aliasTable);
						rewriter.Apply(current);
						NamedExpression rewritten = (NamedExpression)rewriter.GetResult();
						if (rewritten != null)
						{
							column = rewritten;
						}
					}
					result.Add(column);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// ANDs two conditions. When one is null the other is returned, and two nulls give null.
		/// </summary>
		private static Condition CombineAnd(Condition first, Condition second)
		{
			Condition result = first;
			if (first != null && second != null)
			{
				result = new LogicalCondition(first, LogicalOperator.And, second);
			}
			else if (first != null)
			{
				result = first;
			}
			else if (second != null)
			{
				result = second;
			}
			return result;
		}

		/// <summary>
		/// Like CombineAnd, but the first condition is cloned before it is placed under the new
		/// AND, so the second keeps its own object.
		/// </summary>
		private static Condition CombineAndCopy(Condition first, Condition second)
		{
			Condition result = first;
			if (second != null)
			{
				if (first != null)
				{
					result = new LogicalCondition((SqlExpression)first.Clone(), LogicalOperator.And, second);
				}
				else
				{
					result = second;
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a new column list in which every column carrying table's alias, or carrying no
		/// table, is expanded against the subquery. A star yields one entry per subquery column.
		/// Function columns are added as they are. Each other column is produced by rewriting the
		/// star against a one-column query wrapped under the outer table name and alias. A non-star
		/// column is rewritten against table itself. Columns of other tables are kept.
		/// </summary>
		private static ExpressionList<NamedExpression> ExpandColumns(ExpressionList<NamedExpression> columns, TableReference2 table)
		{
			ExpressionList<NamedExpression> result = new ExpressionList<NamedExpression>();
			for (int i = 0; i < columns.r(); i++)
			{
				NamedExpression column = columns.E(i);
				ExpressionList<NamedExpression> nestedColumns = new ExpressionList<NamedExpression>();
				bool matched = false;
				if (column.TableName() != null)
				{
					string alias = MetadataHelper.HG(column.TableName().GetAlias());
					if (MetadataHelper.HH(alias, table.GetAlias()))
					{
						nestedColumns = table.GetSubquery().Qg();
						matched = true;
					}
				}
				else
				{
					nestedColumns = table.GetSubquery().Qg();
					matched = true;
				}
				if (matched)
				{
					if (column is StarColumn)
					{
						ListEnumerator<NamedExpression> enumerator = nestedColumns.T();
						try
						{
							while (enumerator.MoveNext())
							{
								NamedExpression current = enumerator.Current;
								if (current is FunctionCall2)
								{
									result.Add(current);
								}
								else
								{
									ExpressionList<NamedExpression> singleColumn = new ExpressionList<NamedExpression>();
									singleColumn.Add(current);
									TableReference2 source;
									if (current.TableName() != null)
									{
										source = current.TableName();
									}
									else
									{
										TableReference2 firstSource = table.GetSubquery().Qb();
										// A subquery column without its own table takes a
										// name-and-alias reference to the subquery's first source.
										source = new TableReference2(firstSource.GetTableName(), firstSource.GetAlias());
									}
									SelectQuery singleQuery = new SelectQuery(singleColumn, (Condition)null, (Condition)null, new ExpressionList<IOrderItem>(), new ExpressionList<SqlExpression>(), false, source, new ExpressionList<ColumnDefinition2>(), false, (SqlExpression)null, (SqlExpression)null, false, (IQueryTranslator)null);
									TableReference2 singleTable = new TableReference2((string)null, (string)null, table.GetTableName(), table.GetAlias(), (AliasRef)null, (TableReference2)null, (IQueryTarget)singleQuery, (FunctionCall2)null);
									AliasExpressionRewriter rewriter = new AliasExpressionRewriter(singleTable);
									rewriter.Apply(column);
									result.Add((NamedExpression)rewriter.GetResult());
								}
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
					}
					else
					{
						AliasExpressionRewriter rewriter = new AliasExpressionRewriter(table);
						rewriter.Apply(column);
						column = (NamedExpression)rewriter.GetResult();
						result.Add(column);
					}
				}
				else
				{
					result.Add(column);
				}
			}
			return result;
		}

		/// <summary>
		/// A table is plain only when it has no subquery, no parent group and no join.
		/// </summary>
		private static bool IsPlainTable(TableReference2 table)
		{
			return !table.HasSubquery() && !table.HasParent() && !table.HasJoinClause();
		}

		/// <summary>
		/// Points a qualified CommandType at the table FindTable picks when that is a different
		/// object from its current table. A star stays a StarColumn, and an alias is kept.
		/// CommandType function arguments are resolved in the function's own argument list. A
		/// BinaryExpression is rebuilt with resolved operands, and anything else comes back as
		/// given.
		/// </summary>
		private static NamedExpression ResolveColumn(NamedExpression expression, ExpressionList<TableReference2> tables)
		{
			NamedExpression result = expression;
			if (expression is CommandType && expression.TableName() != null)
			{
				TableReference2 original = expression.TableName();
				TableReference2 table = FindTable(expression, tables);
				if (table != null && table != original)
				{
					if (expression is StarColumn)
					{
						result = new StarColumn(table);
					}
					else
					{
						result = expression.IsRenamed() ? new CommandType(table, expression.Name(), expression.Alias()) : new CommandType(table, expression.Name());
					}
				}
			}
			else if (expression is FunctionCall2)
			{
				FunctionCall2 function = (FunctionCall2)expression;
				for (int i = 0; i < function.GetArguments().r(); i++)
				{
					SqlExpression argument = function.GetArguments().E(i);
					if (argument is CommandType)
					{
						argument = ResolveColumn((NamedExpression)argument, tables);
						function.GetArguments().v(i, argument);
					}
				}
			}
			else if (expression is BinaryExpression)
			{
				BinaryExpression binary = (BinaryExpression)expression;
				BinaryOperands operands = (BinaryOperands)binary.Inner();
				SqlExpression left = operands.k();
				SqlExpression right = operands.U();
				if (left is NamedExpression)
				{
					left = ResolveColumn((NamedExpression)left, tables);
				}
				if (right is NamedExpression)
				{
					right = ResolveColumn((NamedExpression)right, tables);
				}
				result = new BinaryExpression(binary.Alias(), new BinaryOperands(operands.G(), left, right));
			}
			return result;
		}

		/// <summary>
		/// A statement counts as complete only when statement.Qg().r() is not zero and
		/// statement.Qb() is not null; NormalizeAll runs no step on anything else.
		/// </summary>
		private static bool IsComplete(ISqlExpression statement)
		{
			bool result = true;
			if (statement.Qg().r() == 0)
			{
				result = false;
			}
			if (statement.Qb() == null)
			{
				result = false;
			}
			return result;
		}

		private static bool HasAnyJoins(IQueryTarget query)
		{
			return query != null && query.RR().r() > 0;
		}

		/// <summary>
		/// True as soon as one column passes IsAggregateExpression; the enumerator is disposed even
		/// on that early exit.
		/// </summary>
		private static bool ContainsAggregate(ExpressionList<NamedExpression> columns)
		{
			bool result = false;
			ListEnumerator<NamedExpression> enumerator = columns.T();
			try
			{
				while (enumerator.MoveNext())
				{
					if (IsAggregateExpression(enumerator.Current))
					{
						result = true;
						break;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// A function that IsAggregateFunction accepts counts as an aggregate unless its only
		/// argument is a ColumnDefinition2. A SUM whose single argument is a ColumnDefinition2 does
		/// not count, while a SUM over a column does. Other functions count when any argument does,
		/// searched recursively, so UPPER(SUM(x)) is an aggregate. Non-function expressions never
		/// count.
		/// </summary>
		private static bool IsAggregateExpression(SqlExpression expression)
		{
			bool result = false;
			if (expression is FunctionCall2)
			{
				FunctionCall2 function = (FunctionCall2)expression;
				ExpressionList<SqlExpression> arguments = function.GetArguments();
				if (!QueryShapeHelpers.IsAggregateFunction(function.Name()))
				{
					ListEnumerator<SqlExpression> enumerator = arguments.T();
					try
					{
						while (enumerator.MoveNext())
						{
							if (IsAggregateExpression(enumerator.Current))
							{
								result = true;
								break;
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
				else
				{
					bool singleDefinition = 1 == arguments.r() && arguments.E(0) is ColumnDefinition2;
					if (!singleDefinition)
					{
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Always throws the exception built by ErrorFactory2.I. The text of the statement is taken
		/// from the dialect's Wy, the dialect coming from statement.l() when it is set and from
		/// IDialect.r() otherwise. Inside a step, this exception is caught by NormalizeAll and
		/// recorded as that step's failure.
		/// </summary>
		private static void ThrowNotSupported(string method, ISqlExpression statement)
		{
			IQueryTranslator translator = statement.l();
			IDialect dialect;
			if (null != translator)
			{
				dialect = IDialect.E(statement.l());
			}
			else
			{
				dialect = IDialect.r();
			}
			string message = "Normalization is not supported for the SQL statement '{0}'.";
			object[] arguments = new object[] { dialect.Wy(statement) };
			throw ErrorFactory2.I(method, message, arguments);
		}

		/// <summary>
		/// Builds the step order from the options. At most one implicit-join step is taken, with
		/// natural first, then full, then cross, then inner. The other steps follow in a fixed
		/// order: nested query table names, right joins, nested joins, table queries, simple
		/// aggregates, outer join conditions, criteria subqueries, negations, comparison order,
		/// constant conditions, function aliases, unique column aliases, function expressions, and
		/// table aliases last. Later steps see the output of earlier ones, so reordering changes
		/// results.
		/// </summary>
		private static ResultList<NormalizationStep> GetSteps(NormalizationOptions options)
		{
			ResultList<NormalizationStep> steps = new ResultList<NormalizationStep>();
			if (options.s())
			{
				steps.Add(NormalizationStep.ImplicitNaturalJoin);
			}
			else if (options.w())
			{
				steps.Add(NormalizationStep.ImplicitFullJoin);
			}
			else if (options.M())
			{
				steps.Add(NormalizationStep.ImplicitCrossJoin);
			}
			else if (options.G())
			{
				steps.Add(NormalizationStep.ImplicitInnerJoin);
			}
			if (options.us())
			{
				steps.Add(NormalizationStep.NestedQueryTableNames);
			}
			if (options.uu())
			{
				steps.Add(NormalizationStep.RightJoins);
			}
			if (options.uG())
			{
				steps.Add(NormalizationStep.NestedJoins);
			}
			if (options.q())
			{
				steps.Add(NormalizationStep.TableQueries);
			}
			if (options.uJ())
			{
				steps.Add(NormalizationStep.SimpleAggregates);
			}
			if (options.k())
			{
				steps.Add(NormalizationStep.OuterJoinConditions);
			}
			if (options.D())
			{
				steps.Add(NormalizationStep.CriteriaSubQueries);
			}
			if (options.P())
			{
				steps.Add(NormalizationStep.Negations);
			}
			if (options.I())
			{
				steps.Add(NormalizationStep.ComparisonOrder);
			}
			if (options.uM())
			{
				steps.Add(NormalizationStep.ConstantConditions);
			}
			if (options.ut())
			{
				steps.Add(NormalizationStep.FunctionAliases);
			}
			if (options.a())
			{
				steps.Add(NormalizationStep.UniqueColumnAliases);
			}
			if (options.v())
			{
				steps.Add(NormalizationStep.FunctionExpressions);
			}
			if (options.l())
			{
				steps.Add(NormalizationStep.TableAliases);
			}
			return steps;
		}
	}
}

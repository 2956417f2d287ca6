/*
 * Evaluates one comparison for the query engine and also turns it into SQL predicate text for
 * push-down. The constructor picks one Comparator strategy from the operator, or set membership
 * when the extended node is a CastNode2. SetContext must run before any evaluation, because it
 * hands the comparator its context and operands. At run time CompareOperands delegates to that
 * comparator, which yields True, False or Unknown. BuildPredicate works separately: it decides on
 * push-down, expands value lists into batched IN or equality parts, substitutes parameter values,
 * remaps columns and attaches a join hint.
 */
using System;
using System.Text.RegularExpressions;

namespace QueryEngine
{
	internal class ComparisonFilter : NamedExpression, IExpression, IObjectCollection
	{
		private CompareOp compareOp;
		private Comparator comparator;
		private ProjectionItem projection;
		/// <summary>
		/// Makes HasChildren true without real child nodes, which also stops SetContext from
		/// forcing MatchState.True.
		/// </summary>
		private bool forceChildren;
		/// <summary>
		/// True for every operator except Is, IsNot and unrecognised ones, and never set for a
		/// constant operand. BuildPredicate substitutes parameters and remaps columns only when it
		/// is true.
		/// </summary>
		private bool hasCustomComparer = false;

		public ComparisonFilter(ComparisonNode node, IExpression parent, ProjectionItem projectionItem, bool hasChildNodes) : base(node.GetName(), parent, node)
		{
			compareOp = node.GetOperator();
			projection = projectionItem;
			forceChildren = hasChildNodes;

			// A CastNode2 extended node skips the operator switch, so a constant operand uses set
			// membership whatever compareOp holds.
			if (IsConstantOperand())
			{
				comparator = new SetMembershipComparator();
				return;
			}

			switch (compareOp)
			{
				case CompareOp.Equal:
				case CompareOp.Identical:
					comparator = new EqualComparator();
					hasCustomComparer = true;
					break;
				case CompareOp.GreaterThan:
					comparator = new GreaterThanComparator();
					hasCustomComparer = true;
					break;
				case CompareOp.GreaterOrEqual:
					comparator = new GreaterOrEqualComparator();
					hasCustomComparer = true;
					break;
				case CompareOp.LessThan:
					comparator = new LessThanComparator();
					hasCustomComparer = true;
					break;
				case CompareOp.LessOrEqual:
					comparator = new LessOrEqualComparator();
					hasCustomComparer = true;
					break;
				case CompareOp.NotEqual:
					comparator = new NotEqualComparator();
					hasCustomComparer = true;
					break;
				case CompareOp.Is:
					comparator = new EqualAllowNullComparator();
					break;
				case CompareOp.IsNot:
					comparator = new NotEqualAllowNullComparator();
					break;
				case CompareOp.Like:
					// The escape string is a single backslash.
					comparator = new LikeComparator("\\");
					hasCustomComparer = true;
					break;
				case CompareOp.In:
					comparator = new InListComparator();
					hasCustomComparer = true;
					break;
				case CompareOp.NotIn:
					comparator = new NotInListComparator();
					hasCustomComparer = true;
					break;
				case CompareOp.Never:
					comparator = new NeverMatchComparator();
					hasCustomComparer = true;
					break;
				default:
					comparator = new UnknownComparator();
					break;
			}
		}

		public bool HasCustomComparer()
		{
			bool value = hasCustomComparer;

			return value;
		}

		
		public override ProjectionItem GetMetadata()
		{
			ProjectionItem value = projection;

			return value;
		}

		
		public CompareOp GetColumnType()
		{
			CompareOp value = compareOp;

			return value;
		}

		
		public bool IsConstantOperand()
		{
			bool value = this.GetExtended() is CastNode2;

			return value;
		}

		
		/// <summary>
		/// True only for In; BuildPredicate then expands a literal right-hand list into batched
		/// parts.
		/// </summary>
		public bool IsNullOperator()
		{
			bool value = compareOp == CompareOp.In;

			return value;
		}

		
		/// <summary>
		/// True for Is and IsNot; BuildPredicate turns push-down off for these unless the table is
		/// already in the context's visited set.
		/// </summary>
		public bool IsStringOperator()
		{
			bool value = compareOp == CompareOp.Is || compareOp == CompareOp.IsNot;

			return value;
		}

		
		public override void SetContext(IQueryContext context)
		{
			base.SetContext(context);

			
			// Must run before CompareOperands, since Comparator.Evaluate reads the context stored
			// here; LikeComparator also precompiles a root pattern at this point.
			comparator.Initialize(context, GetLeftOperand(), GetRightOperand());

			bool alwaysTrue = (GetLeftOperand().IsEmpty() || GetRightOperand().IsEmpty()) && !(this.IsExpanded() || this.HasChildren());

			bool skip = !alwaysTrue;
			if (!skip)
			{
				Append(MatchState.True);
			}
		}

		
		public override bool IsLeaf()
		{
			bool value = true;

			return value;
		}

		
		public override bool HasChildren()
		{
			bool value = base.HasChildren() || forceChildren;

			return value;
		}
		
		public override bool IsExpanded()
		{
			// A projection alone counts as expanded, which also blocks the forced MatchState.True
			// in SetContext.
			bool value = projection != null || base.IsExpanded();

			return value;
		}

		
		public override string GetText()
		{
			// Null when there is no projection or the projection has no alias.
			string value = projection == null ? null : projection.GetAlias() == null ? null : projection.GetAlias().GetName();

			return value;
		}

		
		/// <summary>
		/// Produces the SQL text, push-down flag, constant outcome and optional join hint for this
		/// condition. The value-list branches may return early with a direct IN clause or with
		/// batched parts. Otherwise the extended ComparisonNode is used, possibly rewritten by
		/// ReplaceParameters and RemapColumns. EvaluateConstant then fills in the result while it
		/// is still null.
		/// </summary>
		internal PredicateResult BuildPredicate(QueryPlan2 plan, bool pushDown, TableInfo table, ColumnSortedMap columnMap, NodeSet parameters, IQueryContext context)
		{
			bool? result;

			// Push-down is cancelled only when it was requested, the operator is Is or IsNot, and
			// the table is not in the visited set.
			bool j = !pushDown || !IsStringOperator() || context.GetVisited().Contains(table);
			if (!j)
			{
				pushDown = false;
			}

			if (!pushDown)
			{
				result = true;
			}
			else
			{
				result = null;
			}

			j = !IsConstantOperand();

			if (!j)
			{
				ExpressionNode2 left = GetLeftOperand();
				ExpressionNode2 right = GetRightOperand();

				// A column compared with a value list comes here. When the column's key name does
				// not match the table name, nothing is built here and the general condition below
				// is used.
				j = !(right is ValueListOperand) || !(left is ColumnReference2);
				if (!j)
				{
					j = !IdentifierUtil.NamesEqual(((ColumnReference2)left).GetKey().GetName(), table.GetName());
					if (!j)
					{
						// With push-down requested and enabled the local filter is marked as always
						// true here and the whole condition is pushed below; otherwise the value list
						// is pushed as an IN clause.
						j = !pushDown || !plan.IsPushDownEnabled();
						if (!j)
						{
							Append(MatchState.True);
						}
						else
						{
							// Built only when ContainsAll over the plan's correlated items is
							// false; otherwise control falls through to the general condition.
							j = this.ContainsAll(plan.GetItems(IExecutionLevel.Correlated));
							if (!j)
							{
								pushDown = true;
								result = null;

								Expr leftExpression = ((ComparisonNode)this.GetExtended()).GetLeft();
								Expr[] keys =
								{
									leftExpression
								};

								object state = plan.GetParseState(this.GetExtended());

								// A parse state with HasState() true lets the value rows be split
								// into batched parts. A null batch, from no rows, falls back to
								// the single IN clause.
								j = !(state is ParseState) || !((ParseState)state).HasState();
								if (!j)
								{
									ItemList<ItemList<Expr>> rows = ((ValueListOperand)right).GetValueRows();

									PredicateResult batched = BuildBatchedPredicate((ParseState)state, keys, rows, pushDown, result);

									j = batched == null;
									if (!j)
									{
										return batched;
									}
								}

								string inClause = ((ValueListOperand)right).GetInClause();

								// A missing IN clause becomes IN (NULL) with the result forced to
								// false.
								j = !(inClause == null);
								if (!j)
								{
									result = false;
									inClause = "IN (NULL)";
								}

								SqlBuilder builder = new SqlBuilder();

								SqlDialect dialect = SqlDialect.GetDefault();
								builder.Append(dialect.FormatExpression(leftExpression));
								builder.Append(" ").Append(inClause);

								return new PredicateResult(pushDown, builder.ToString(), result, null);
							}
						}
					}
				}
				else
				{
					// Row-value comparison: a tuple of columns against a list of tuples, batched
					// with a Tuple parse state of depth -1.
					j = !(right is RowValueListOperand) || !(left is RowValueOperand);
					if (!j)
					{
						j = !pushDown || !plan.IsPushDownEnabled();
						if (!j)
						{
							Append(MatchState.True);
						}
						else
						{
							j = this.ContainsAll(plan.GetItems(IExecutionLevel.Correlated));
							if (!j)
							{
								pushDown = true;
								result = null;

								RowValueOperand rowOperand = (RowValueOperand)left;

								// GetColumns may return null for this table. In that case, or when
								// there are no rows, result becomes false and the general
								// condition below is still formatted.
								Expr[] keys = rowOperand.GetColumns(table);

								j = keys == null;
								if (!j)
								{
									ItemList<ItemList<Expr>> rows = ((ValueListOperand)right).GetValueRows();
									
									PredicateResult batched = BuildBatchedPredicate(new ParseState(ParseState.StateKind.Tuple, -1), keys, rows, pushDown, result);

									j = batched == null;
									if (!j)
									{
										return batched;
									}
								}

								result = false;
							}
						}
					}
				}
			}
			else
			{
				j = !IsNullOperator();
				if (!j)
				{
					// A non-constant In with a literal ExprList on the right is turned into one
					// single-value row per item and batched the same way.
					object state = plan.GetParseState(this.GetExtended());

					j = !(state is ParseState) || !((ParseState)state).HasState();
					if (!j)
					{
						Expr rightExpression = ((ComparisonNode)this.GetExtended()).GetRight();

						j = !(rightExpression is ExprList);
						if (!j)
						{
							Expr leftExpression = ((ComparisonNode)this.GetExtended()).GetLeft();

							Expr[] keys =
							{
								leftExpression
							};

							Expr[] items = ((ExprList)rightExpression).GetItems();

							
							ItemList<ItemList<Expr>> rows = new ItemList<ItemList<Expr>>();

							foreach (Expr item in items)
							{
								ItemList<Expr> row = new ItemList<Expr>();
								row.Add(item);
								rows.Add(row);
							}

							PredicateResult batched = BuildBatchedPredicate((ParseState)state, keys, rows, pushDown, result);

							j = batched == null;
							if (!j)
							{
								return batched;
							}
						}
					}
				}
			}

			ComparisonNode condition = (ComparisonNode)this.GetExtended();

			j = pushDown || !HasCustomComparer();
			if (!j)
			{
				condition = ReplaceParameters(condition, parameters);
				condition = RemapColumns(condition, columnMap);

				// The test is by reference, so any newly built node counts as a change and turns
				// push-down on. A null node, from a parameter with HasValue() true, also sets
				// result to false.
				j = condition == this.GetExtended();
				if (!j)
				{
					pushDown = true;
					result = condition != null ? (bool?)null : false;
				}
			}

			result = EvaluateConstant(result);

			return new PredicateResult(pushDown, SqlDialect.GetDefault().FormatCondition(condition), result, BuildJoinHint(columnMap, context));
		}

		
		/// <summary>
		/// Keeps a known result. Otherwise, only when both operands are root and neither is a
		/// SubQueryBase, it resolves the filter with no row, mapping MatchState.True to true and
		/// anything else to false. A failing Resolve is swallowed and leaves the result null.
		/// </summary>
		private bool? EvaluateConstant(bool? constant)
		{
			bool? result;

			bool n = !constant.HasValue;
			if (!n)
			{
				result = constant;
			}
			else
			{
				ExpressionNode2 left = GetLeftOperand();
				ExpressionNode2 right = GetRightOperand();

				n = !right.IsRoot() || !left.IsRoot() || right is SubQueryBase || left is SubQueryBase;
				if (!n)
				{
					try
					{
						IValueNode value = this.Resolve(null);
						constant = value == MatchState.True;
					}
					catch (Exception)
					{

					}
				}

				result = constant;
			}

			return result;
		}

		
		/// <summary>
		/// Returns the same node when no operand is a parameter in the given set, and a new node
		/// with literal constants when one is. Returns null when a resolved parameter's HasValue()
		/// is true.
		/// </summary>
		private ComparisonNode ReplaceParameters(ComparisonNode condition, NodeSet parameters)
		{
			Expr left = condition.GetLeft();
			Expr right = condition.GetRight();

			CompareOp op = condition.GetOperator();

			ExpressionNode2 leftOperand = GetLeftOperand();

			bool r = !parameters.Contains((IExpression)leftOperand) || !(leftOperand is ParameterOperand);
			if (!r)
			{
				IValueNode value = leftOperand.Resolve(null);

				r = !value.HasValue();

				if (!r)
				{
					return null;
				}

				left = new BoolConstant(new MarkerStyle(value.GetSize(), value.GetValue(), null));
				// Clearing condition forces a new ComparisonNode at the end, which BuildPredicate
				// detects by reference.
				condition = null;
			}

			ExpressionNode2 rightOperand = GetRightOperand();

			r = !parameters.Contains((IExpression)rightOperand) || !(rightOperand is ParameterOperand);
			if (!r)
			{
				IValueNode value = rightOperand.Resolve(null);

				r = !value.HasValue();

				if (!r)
				{
					return null;
				}

				right = new BoolConstant(new MarkerStyle(value.GetSize(), value.GetValue(), null));
				condition = null;
			}

			return condition != null ? condition : new ComparisonNode(left, op, right);
		}

		
		/// <summary>
		/// Null passes through, and an empty or null map leaves the node unchanged. A new node is
		/// built only when both sides remap; otherwise the original is returned.
		/// </summary>
		private ComparisonNode RemapColumns(ComparisonNode condition, ColumnSortedMap columnMap)
		{
			bool m = !(condition == null);
			if (!m)
			{
				return null;
			}

			m = columnMap != null && columnMap.KeyCount() != 0;
			if (!m)
			{
				return condition;
			}

			Expr left = RemapColumn(GetLeftOperand(), condition.GetLeft(), columnMap);

			m = !(left == null);
			if (!m)
			{
				return condition;
			}

			Expr right = RemapColumn(GetRightOperand(), condition.GetRight(), columnMap);

			m = !(right == null);
			if (!m)
			{
				return condition;
			}

			return new ComparisonNode(left, condition.GetOperator(), right);
		}

		
		/// <summary>
		/// A root column reference keeps its expression, and a non-root one becomes a
		/// ColumnExpression of its mapped key and tag. An unmapped non-root column, or any operand
		/// that is not a column reference, returns null.
		/// </summary>
		private Expr RemapColumn(ExpressionNode2 operand, Expr expression, ColumnSortedMap columnMap)
		{
			bool n = !(operand is ColumnReference2);
			if (!n)
			{
				n = !operand.IsRoot();
				if (!n)
				{
					return expression;
				}

				ColumnReference2 column = (ColumnReference2)operand;

				n = columnMap.ContainsKey(column);
				if (!n)
				{
					return null;
				}

				ColumnReference2 mapped = columnMap.GetValue22(column);

				return new ColumnExpression(mapped.GetKey(), mapped.GetTag());
			}

			return null;
		}

		
		/// <summary>
		/// Turns one batch into a single condition, the key list IN a list of row lists, and adds
		/// it as one part; for example, one key and two rows give one IN condition holding two
		/// one-value lists.
		/// </summary>
		private void AddInClause(ItemList<PredicatePart> parts, ItemList<ItemList<Expr>> rows, Expr[] keys, bool pushDown, bool? result)
		{
			ExprList[] lists = new ExprList[rows.CountItems()];

			int n = 0;

			while (n < rows.CountItems())
			{
				ItemList<Expr> row = rows.GetAt(n);

				Expr[] values = row.ToArrayOf(typeof(Expr));

				lists[n] = new ExprList(values);

				n++;
			}

			ExprList valueList = new ExprList(lists);
			ExprList keyList = new ExprList(keys);

			ComparisonNode condition = new ComparisonNode(keyList, CompareOp.In, valueList);

			parts.Add(new PredicatePart(pushDown, SqlDialect.GetDefault().FormatCondition(condition), result, true, null));
		}

		
		/// <summary>
		/// Returns null for a null or empty row list so callers fall back to their own SQL.
		/// Otherwise every part carries the same pushDown and result, and the outcome is exclusive
		/// only when the state says so and its depth exceeds 1.
		/// </summary>
		private PredicateResult BuildBatchedPredicate(ParseState state, Expr[] keys, ItemList<ItemList<Expr>> rows, bool pushDown, bool? result)
		{
			bool j = rows == null || rows.CountItems() == 0;
			if (j)
			{
				return null;
			}

			ItemList<PredicatePart> parts = new ItemList<PredicatePart>();

			bool exclusive = state.IsExclusive();

			// Row-set states group rows into chunks of GetDepth() rows, one IN part per chunk:
			// five rows with depth 2 give parts of 2, 2 and 1. A depth below 1 never matches a
			// count, so all rows end up in the trailing part.
			j = !state.IsRowSet();
			if (!j)
			{
				ItemList<ItemList<Expr>> batch = new ItemList<ItemList<Expr>>();

				using (ColumnEnumerator<ItemList<Expr>> enumerator = rows.CreateEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ItemList<Expr> row = enumerator.Current;
						batch.Add(row);
						if (batch.CountItems() == state.GetDepth())
						{
							AddInClause(parts, batch, keys, pushDown, result);
							batch.Clear();
						}
					}
				}

				j = batch.CountItems() > 0;

				if (j)
				{
					AddInClause(parts, batch, keys, pushDown, result);
				}
			}
			else
			{
				// Otherwise each row becomes its own part, key0 = value0 AND key1 = value1 and so
				// on, which requires keys to be at least as long as every row.
				using (ColumnEnumerator<ItemList<Expr>> enumerator = rows.CreateEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ItemList<Expr> row = enumerator.Current;

						Expr value = row.GetAt(0);
						Expr key = keys[0];

						CaptureFilter condition = new ComparisonNode(key, CompareOp.Equal, value);

						for (int v = 1; v < row.CountItems(); v++)
						{
							value = row.GetAt(v);
							key = keys[v];

							ComparisonNode next = new ComparisonNode(key, CompareOp.Equal, value);

							condition = new BinaryNode(condition, LogicalOperator.And, next);
						}

						parts.Add(new PredicatePart(pushDown, SqlDialect.GetDefault().FormatCondition(condition), result, true, null));
					}
				}
			}
			return new PredicateResult(parts, exclusive && state.GetDepth() > 1);
		}

		
		/// <summary>
		/// Only builds a hint when the registry is enabled and both operands are column references.
		/// The root, non-subquery side becomes the bound column, with the right side preferred. The
		/// other side is the target, translated through the column map when it is present there.
		/// </summary>
		private JoinHint BuildJoinHint(ColumnSortedMap columnMap, IQueryContext context)
		{
			bool r = context.GetRegistry().IsEnabled();
			if (!r)
			{
				return null;
			}

			ColumnReference2 boundColumn = null;
			ColumnReference2 targetColumn = null;
			r = !(GetLeftOperand() is ColumnReference2) || !(GetRightOperand() is ColumnReference2);
			if (!r)
			{
				ColumnReference2 left = (ColumnReference2)GetLeftOperand();
				ColumnReference2 right = (ColumnReference2)GetRightOperand();

				r = !right.IsRoot() || right is SubQueryBase;
				if (!r)
				{
					targetColumn = left;
					boundColumn = right;
				}
				else
				{
					r = !left.IsRoot() || left is SubQueryBase;
					if (!r)
					{
						targetColumn = right;
						boundColumn = left;
					}
				}
			}

			r = boundColumn == null;
			if (!r)
			{
				HintCondition condition = new HintCondition(new ColumnBinding(boundColumn, context.GetState()), compareOp, HintSource.Column);
				HintConditionList conditions = new HintConditionList();
				conditions.Add(condition);
				r = columnMap == null || !columnMap.ContainsKey(targetColumn);
				if (!r)
				{
					targetColumn = columnMap.GetValue22(targetColumn);
				}
				return new JoinHint(new ColumnBinding(targetColumn, context.GetState()), conditions);
			}

			return null;
		}

		
		/// <summary>
		/// Evaluation goes entirely through the comparator chosen in the constructor; the rules
		/// variant below adds nothing.
		/// </summary>
		protected override IValueNode CompareOperands(IValueNode left, IValueNode right)
		{
			IValueNode value = comparator.Evaluate(left, right);

			return value;
		}

		
		protected override IValueNode CompareOperandsWithRules(IValueNode left, IValueNode right)
		{
			IValueNode value = this.CompareOperands(left, right);

			return value;
		}

		
		/// <summary>
		/// Matches the regex metacharacters { } ( ) [ ] . + * ? ^ $ |, which EscapeRegex prefixes
		/// with a backslash. The backslash itself is not in the set, so the LIKE escape character
		/// survives escaping.
		/// </summary>
		private static Regex RegexSpecialChars = new Regex("[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");

		
		/// <summary>
		/// Strategy base: Evaluate returns Unknown when HasNullOperand is true and otherwise defers
		/// to Compare with the context given to Initialize. By default, an operand with HasValue()
		/// true makes HasNullOperand true.
		/// </summary>
		private abstract class Comparator
		{
			public RowFlags Evaluate(IValueNode left, IValueNode right)
			{
				bool i = !this.HasNullOperand(left, right);

				RowFlags value;
				if (!i)
				{
					value = MatchState.Unknown;
				}
				else
				{
					value = this.Compare(left, right, context);
				}

				return value;
			}

			public void Initialize(IQueryContext queryContext, ExpressionNode2 left, ExpressionNode2 right)
			{
				context = queryContext;

				SetOperands(left, right);
			}

			/// <summary>
			/// Hook for comparators that prepare from the operand expressions; the base does
			/// nothing.
			/// </summary>
			public virtual void SetOperands(ExpressionNode2 left, ExpressionNode2 right)
			{
			}

			protected Comparator()
			{
			}

			
			protected abstract MatchState Compare(IValueNode left, IValueNode right, IQueryContext queryContext);

			
			protected virtual bool HasNullOperand(IValueNode left, IValueNode right)
			{
				bool value = left.HasValue() || right.HasValue();

				return value;
			}

			private IQueryContext context;
		}

		
		private sealed class GreaterThanComparator : ComparisonFilter.Comparator
		{
			public GreaterThanComparator()
			{
			}

			
			protected override MatchState Compare(IValueNode left, IValueNode right, IQueryContext queryContext)
			{
				MatchState value = left.CompareValue(right, queryContext) > 0 ? MatchState.True : MatchState.False;

				return value;
			}
		}

		
		private sealed class GreaterOrEqualComparator : ComparisonFilter.Comparator
		{
			public GreaterOrEqualComparator()
			{
			}

			
			protected override MatchState Compare(IValueNode left, IValueNode right, IQueryContext queryContext)
			{
				MatchState value = left.CompareValue(right, queryContext) >= 0 ? MatchState.True : MatchState.False;

				return value;
			}
		}

		private class EqualComparator : ComparisonFilter.Comparator
		{
			public EqualComparator()
			{
			}

			
			protected override MatchState Compare(IValueNode left, IValueNode right, IQueryContext queryContext)
			{
				MatchState value = left.CompareValue(right, queryContext) == 0 ? MatchState.True : MatchState.False;

				return value;
			}
		}

		private class NotEqualComparator : ComparisonFilter.Comparator
		{
			public NotEqualComparator()
			{
			}

			
			protected override MatchState Compare(IValueNode left, IValueNode right, IQueryContext queryContext)
			{
				MatchState value = left.CompareValue(right, queryContext) == 0 ? MatchState.False : MatchState.True;

				return value;
			}
		}

		
		private sealed class LessThanComparator : ComparisonFilter.Comparator
		{
			public LessThanComparator()
			{
			}

			
			protected override MatchState Compare(IValueNode left, IValueNode right, IQueryContext queryContext)
			{
				MatchState value = left.CompareValue(right, queryContext) < 0 ? MatchState.True : MatchState.False;

				return value;
			}
		}

		
		private sealed class LessOrEqualComparator : ComparisonFilter.Comparator
		{
			public LessOrEqualComparator()
			{
			}

			
			protected override MatchState Compare(IValueNode left, IValueNode right, IQueryContext queryContext)
			{
				MatchState value = left.CompareValue(right, queryContext) <= 0 ? MatchState.True : MatchState.False;

				return value;
			}
		}

		/// <summary>
		/// Used for Is: disabling the null check lets Compare run even when an operand's HasValue()
		/// is true.
		/// </summary>
		private sealed class EqualAllowNullComparator : ComparisonFilter.EqualComparator
		{
			public EqualAllowNullComparator()
			{
			}

			
			protected override bool HasNullOperand(IValueNode left, IValueNode right)
			{
				bool value = false;

				return value;
			}
		}

		
		/// <summary>
		/// Used for IsNot; as with Is, Compare always runs.
		/// </summary>
		private sealed class NotEqualAllowNullComparator : ComparisonFilter.NotEqualComparator
		{
			public NotEqualAllowNullComparator()
			{
			}

			
			protected override bool HasNullOperand(IValueNode left, IValueNode right)
			{
				bool value = false;

				return value;
			}
		}

		
		private sealed class LikeComparator : ComparisonFilter.Comparator
		{
			public LikeComparator(string escapeCharacter)
			{
				escape = escapeCharacter;
			}

			
			/// <summary>
			/// A root right operand is compiled once here; otherwise Compare recompiles the pattern
			/// from the right value on every call.
			/// </summary>
			public override void SetOperands(ExpressionNode2 left, ExpressionNode2 right)
			{
				bool h = !right.IsRoot();
				if (!h)
				{
					this.CompilePattern(right);
					isPrecompiled = true;
				}
			}

			
			private string EscapeRegex(string text)
			{
				string value = ComparisonFilter.RegexSpecialChars.Replace(text, "\\$0");

				return value;
			}

			
			/// <summary>
			/// Looks at the first escape-plus-wildcard pair and counts the run of escape characters
			/// ending at it; an odd count makes that wildcard literal. With escape \, a\%b% becomes
			/// a%b.* with its escape dropped, while in a\\% the count is 2, so the % still becomes
			/// .*. With no pair, index is -1, the loop never runs and every wildcard is replaced.
			/// </summary>
			private string ReplaceWildcard(string text, string wildcard, string replacement)
			{
				int count = 0;
				int index = text.IndexOf(escape + wildcard);
				int position = index;

				while (position >= 0)
				{
					string character = LikeMatcher.Slice(text, position, position + 1);
					if (!character.Equals(escape))
					{
						break;
					}

					count++;
					position--;
				}

				bool r = count % 2 > 0;
				if (r)
				{
					string head = LikeMatcher.Slice(text, 0, index);
					string tail = ReplaceWildcard(LikeMatcher.SliceFrom(text, index + 2), wildcard, replacement);

					string value = head.Replace(wildcard, replacement) + wildcard + tail;

					return value;
				}

				return text.Replace(wildcard, replacement);
			}

			
			/// <summary>
			/// After metacharacter escaping, % becomes .* and _ becomes a dot. Escaped [, ] and ^
			/// are then restored, so LIKE bracket classes work as regex classes. The result is
			/// anchored, so ab_[xy]% becomes ^ab.[xy].*$.
			/// </summary>
			private string ToRegexPattern(string text)
			{
				text = EscapeRegex(text);

				text = ReplaceWildcard(text, "%", ".*");
				text = ReplaceWildcard(text, "_", ".");

				text = text.Replace(escape + "[", "[");
				text = text.Replace(escape + "]", "]");
				text = text.Replace(escape + "^", "^");

				string value = "^" + text + "$";

				return value;
			}

			
			/// <summary>
			/// A null pattern node, or one whose HasValue() is true, leaves pattern null, which
			/// Compare reports as Unknown. Otherwise matching ignores case and lets a dot match
			/// newlines.
			/// </summary>
			private void CompilePattern(IValueNode patternNode)
			{
				bool i = patternNode != null && !patternNode.HasValue();
				if (!i)
				{
					pattern = null;
				}
				else
				{
					string text = patternNode.GetValue().ToString();

					string regexText = ToRegexPattern(text);

					pattern = new Regex(regexText, RegexOptions.IgnoreCase | RegexOptions.Singleline);
				}
			}

			
			/// <summary>
			/// Only the left operand is checked; the pattern side is handled through a null
			/// pattern.
			/// </summary>
			protected override bool HasNullOperand(IValueNode left, IValueNode right)
			{
				bool value = left.HasValue();

				return value;
			}

			
			protected override MatchState Compare(IValueNode left, IValueNode right, IQueryContext queryContext)
			{
				bool k = isPrecompiled;
				if (!k)
				{
					this.CompilePattern(right);
				}

				k = !(pattern == null);
				if (!k)
				{
					return MatchState.Unknown;
				}

				return pattern.IsMatch(left.GetValue().ToString()) ? MatchState.True : MatchState.False;
			}

			private Regex pattern;
			private string escape;
			private bool isPrecompiled;
		}

		
		/// <summary>
		/// Always False, never Unknown, since the null check is disabled.
		/// </summary>
		private sealed class NeverMatchComparator : ComparisonFilter.Comparator
		{
			public NeverMatchComparator()
			{
			}

			
			protected override bool HasNullOperand(IValueNode left, IValueNode right)
			{
				bool value = false;

				return value;
			}

			
			protected override MatchState Compare(IValueNode left, IValueNode right, IQueryContext queryContext)
			{
				MatchState value = MatchState.False;

				return value;
			}
		}

		
		/// <summary>
		/// Used for In and as the base for NotIn and set membership, with the null check off.
		/// Compare gives False when the left operand's HasValue() is true or when no item matches.
		/// </summary>
		private class InListComparator : ComparisonFilter.Comparator
		{
			public InListComparator()
			{
			}

			
			protected override bool HasNullOperand(IValueNode left, IValueNode right)
			{
				bool value = false;

				return value;
			}

			
			/// <summary>
			/// Returns false unless the list is an IJoinRowSet, and stops at the first item
			/// comparing equal to the value.
			/// </summary>
			protected virtual bool MatchesAnyItem(IValueNode value, IValueNode list, IQueryContext queryContext)
			{
				bool m = list is IJoinRowSet;
				if (!m)
				{
					return false;
				}

				using (ColumnEnumerator<IValueNode> enumerator = ((IJoinRowSet)list).CreateEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IValueNode item = enumerator.Current;

						m = !(item.CompareValue(value, queryContext) == 0);
						if (!m)
						{
							return true;
						}
					}
				}

				return false;
			}

			
			protected override MatchState Compare(IValueNode left, IValueNode right, IQueryContext queryContext)
			{
				MatchState value = left.HasValue() || !this.MatchesAnyItem(left, right, queryContext) ? MatchState.False : MatchState.True;

				return value;
			}
		}

		/// <summary>
		/// Used for every constant operand: Unknown when the right side's HasValue() is true,
		/// otherwise the ValueSetOperand is asked for membership. A right side of another type
		/// fails the cast with InvalidCastException.
		/// </summary>
		private sealed class SetMembershipComparator : ComparisonFilter.InListComparator
		{
			public SetMembershipComparator()
			{
			}

			
			protected override bool HasNullOperand(IValueNode left, IValueNode right)
			{
				bool value = right.HasValue();

				return value;
			}

			
			protected override bool MatchesAnyItem(IValueNode value, IValueNode list, IQueryContext queryContext)
			{
				bool result = ((ValueSetOperand)list).ContainsValue(value);

				return result;
			}
		}

		
		private sealed class NotInListComparator : ComparisonFilter.InListComparator
		{
			public NotInListComparator()
			{
			}

			
			/// <summary>
			/// True only when the left operand's HasValue() is false and no item matches.
			/// </summary>
			protected override MatchState Compare(IValueNode left, IValueNode right, IQueryContext queryContext)
			{
				MatchState value = left.HasValue() || this.MatchesAnyItem(left, right, queryContext) ? MatchState.False : MatchState.True;

				return value;
			}
		}

		
		/// <summary>
		/// Fallback for unrecognised operators: every evaluation is Unknown.
		/// </summary>
		private sealed class UnknownComparator : ComparisonFilter.Comparator
		{
			public UnknownComparator()
			{
			}

			
			protected override MatchState Compare(IValueNode left, IValueNode right, IQueryContext queryContext)
			{
				MatchState value = MatchState.Unknown;

				return value;
			}
		}
	}
}

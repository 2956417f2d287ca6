/*
 * Decides which filter, ORDER BY and LIMIT/OFFSET parts of a multi-table query can be pushed down
 * to each source table, and renders them as per-table SQL suffixes. PlanPushdown should run first:
 * it fills nodeTable from join conditions and builds rowIndex, which GetIndexedRows, TryPlanLimit
 * and ValidateOrderColumns use without a null check. BuildSql calls ComputeColumnSql, which clears
 * and refills pushedCriteria through CollectPushdownCriteria, then turns each table's criteria
 * into WHERE text and appends ORDER BY, LIMIT and OFFSET. Join conditions seed a ConditionCache
 * once per planner, and that cache decides where IS NOT NULL criteria are added. TryPlanLimit
 * records a limited table and row count, which HasLimitedLiteral and GetLimitFor read later.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
	internal class PushdownPlanner
	{
		/// <summary>
		/// Tracks each column key from GetKey across the joins that recorded it: whether every
		/// recorded flag was true, and which filter last recorded false.
		/// </summary>
		internal sealed class ConditionCache : PropertyDictionary<string, ConditionCache.ConditionEntry>
		{
			/// <summary>
			/// Accumulates observations for one column key: allMatch stays true only while every
			/// recorded flag is true, and failingFilter holds the filter of the most recent false
			/// observation.
			/// </summary>
			internal sealed class ConditionEntry
			{
				public ConditionEntry(bool matches, FilterPredicate filter)
				{
					allMatch = matches;
					Update(matches, filter);
				}

				private void Update(bool matches, FilterPredicate filter)
				{
					if (!matches)
					{
						failingFilter = filter;
					}
				}

				public void Merge(bool matches, FilterPredicate filter)
				{
					// Same as allMatch && matches, so an entry never recovers once a false is
					// recorded. Example: flags true, false, true leave allMatch false.
					allMatch = !allMatch ? false : matches;
					Update(matches, filter);
				}

				public bool AllMatch()
				{
					return allMatch;
				}

				public bool IsFailingFilter(FilterPredicate filter)
				{
					return failingFilter == filter;
				}

				private bool allMatch;
				private FilterPredicate failingFilter;
			}

			private string GetKey(ColumnExpression2 column)
			{
				// Keys ignore case, so label "T1" with caption "Id" and label "t1" with caption
				// "ID" share the key "t1:id".
				string key = (column.GetLabel() + ":" + column.GetCaption()).ToLower();
				return key;
			}

			/// <summary>
			/// The first observation for a key creates its entry; later ones are merged into it, so
			/// a column that several joins record ends unresolved if any of them passed false.
			/// </summary>
			public void Record(ColumnExpression2 column, bool matches, FilterPredicate filter)
			{
				string key = GetKey(column);
				if (ContainsKey(key))
				{
					Y(key).Merge(matches, filter);
				}
				else
				{
					W(key, new ConditionEntry(matches, filter));
				}
			}

			/// <summary>
			/// True only when the column was recorded and at least one observation was false; a
			/// column never recorded gives false.
			/// </summary>
			public bool HasUnresolved(ColumnExpression2 column)
			{
				string key = GetKey(column);
				return ContainsKey(key) && !Y(key).AllMatch();
			}

			/// <summary>
			/// True when this exact filter object is the most recent failing filter recorded for
			/// the column; a column never recorded gives false.
			/// </summary>
			public bool IsSatisfiedBy(ColumnExpression2 column, FilterPredicate filter)
			{
				string key = GetKey(column);
				return ContainsKey(key) && Y(key).IsFailingFilter(filter);
			}
		}

		/// <summary>
		/// Working LIMIT and OFFSET. CollectPushdownCriteria sets both to -1 when the limit cannot
		/// be pushed and restores them from the initial values otherwise, so repeated calls never
		/// build on an earlier outcome.
		/// </summary>
		private int limit;
		private int initialLimit;
		private int offset;
		private int initialOffset;
		private QueryPlanner planner;
		private IWriterCursor cursor;
		/// <summary>
		/// Built once by EnsureRowIndex at the end of PlanPushdown, after nodeTable has been
		/// filled.
		/// </summary>
		private RowIndex rowIndex;
		/// <summary>
		/// Created, together with innerTables, by the first CollectJoinConditions call that finds
		/// join conditions; later calls reuse both unchanged.
		/// </summary>
		private ConditionCache conditionCache;
		/// <summary>
		/// Tables gathered while walking the join chain in CollectJoinConditions: cleared at each
		/// LEFT or FULL join and no longer extended once a RIGHT or FULL join is passed. Passed on
		/// to RewriteCriteria.
		/// </summary>
		private HashSet<SelectQuery> innerTables;
		/// <summary>
		/// Set by TryPlanLimit to the table opposite the key-covered one; limitedCount is the row
		/// count tied to it and is 0 whenever no table is set.
		/// </summary>
		private SelectQuery limitedTable;
		private int limitedCount;
		/// <summary>
		/// Cached once a non-empty list of partially pushed ORDER BY positions has been read from
		/// the workspace layout.
		/// </summary>
		private HashSet<string> partiallyPushedItems;
		private NodeTable nodeTable = new NodeTable();
		/// <summary>
		/// Makes PlanPushdown do its work only once per planner.
		/// </summary>
		private bool planned = false;
		/// <summary>
		/// Per-table criteria from the latest ComputeColumnSql call; BuildSql and IsColumnFiltered
		/// read it.
		/// </summary>
		private PropertyDictionary<SelectQuery, PushedCriteria> pushedCriteria = new PropertyDictionary<SelectQuery, PushedCriteria>();
		/// <summary>
		/// Per-table literal text; HasLimitedLiteral needs one for limitedTable before a LIMIT can
		/// be pushed.
		/// </summary>
		private PropertyDictionary<SelectQuery, string> columnLiterals = new PropertyDictionary<SelectQuery, string>();

		public PushdownPlanner(int limit, int offset, IWriterCursor cursor)
		{
			// Both values are kept twice: working copies that CollectPushdownCriteria may reset,
			// and initial copies it restores them from.
			this.limit = this.initialLimit = limit;
			this.offset = initialOffset = offset;
			this.cursor = cursor;
			this.planner = cursor.GetPath();
		}

		private bool IsEqualityOperator(ConditionOperator op)
		{
			return op.Equals(ConditionOperator.EQUAL);
		}

		private bool IsAnd(LogicalOperator op)
		{
			return op.Equals(LogicalOperator.AND);
		}

		private bool AllInnerJoins(ResultList<SelectQuery> tables)
		{
			// True at once for the short case tested first; otherwise false as soon as a table's
			// join source has a kind other than INNER. Tables without a join source do not count.
			if (tables.ra() <= 1)
			{
				return true;
			}

			RowEnumerator<SelectQuery> tableEnumerator = tables.c();
			using (tableEnumerator as IDisposable)
			{
				while (tableEnumerator.MoveNext())
				{
					SelectQuery table = tableEnumerator.Current;
					if (table.HasWhere() && table.GetWhere().p() != JoinKind.INNER)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Walks the conditions in order and sorts them by their flags: join conditions, conditions
		/// that always block LIMIT, ORDER BY windows (IsDirty) and filters (HasChildren). Filters
		/// become per-table criteria in criteriaByTable, and a pushed ORDER BY goes to
		/// orderByByTable and is removed from conditions. Along the way it decides whether
		/// LIMIT/OFFSET can still be pushed, then adds IS NOT NULL criteria derived from the join
		/// conditions.
		/// </summary>
		private void CollectPushdownCriteria(ResultList<ITreeNode> conditions, ResultList<SelectQuery> tables, SelectQuery table,
		               PropertyDictionary<SelectQuery, PushedCriteria> criteriaByTable, PropertyDictionary<SelectQuery, string> orderByByTable,
		               ResultList<ITreeNode> orderWindows, bool strict)
		{
			Printer printer = Printer.b();
			// Grouped planning lets ORDER BY and LIMIT push even when no limited literal is set.
			bool grouped = this.planner != null && this.planner.GetPlanMode() == ResultKind.Grouped;
			bool singleTable = tables.ra() == 1;
			// LIMIT can go down only with a single table, and only when planning is grouped or
			// TryPlanLimit marked that table and it has a literal.
			bool limitPushable = singleTable && (grouped || HasLimitedLiteral(tables.LB(0)));
			bool multipleTerms = false;
			// Gathered before the loop, which may remove ORDER BY conditions from the list; the
			// first call that finds join conditions also builds conditionCache.
			ResultList<FilterPredicate> joinConditions = this.CollectJoinConditions(conditions);

			for (int index = 0; index < conditions.ra(); index++)
			{
				ITreeNode condition = conditions.LB(index);
				if (condition.IsSelected())
				{
					// A join condition keeps LIMIT pushable only for a table marked with a limited
					// literal.
					limitPushable = limitPushable && HasLimitedLiteral(tables.LB(0));
				}
				else if (condition.IsExpanded() || condition.IsVisible() || condition.IsHidden())
				{
					limitPushable = false;
				}
				else if (condition.IsDirty())
				{
					string orderBy = null;
					// Once a filter producing multiple terms has been seen, later ORDER BY
					// conditions are not pushed; BuildSql attaches ORDER BY only when it emits a
					// single statement.
					if ((grouped || GetPartiallyPushedOrderItems() != null) && !multipleTerms)
					{
						orderBy = BuildOrderByClause(condition, tables, orderWindows, printer);
						if (orderBy != null)
						{
							// The partial-order marker contains no "ORDER BY", so in that mode
							// nothing is stored for the table, yet the condition is still removed.
							if (orderBy.Contains("ORDER BY"))
							{
								orderByByTable.W(table, orderBy);
							}
							// Stepping index back keeps the loop from skipping the element that
							// moves into the removed slot.
							conditions.RemoveAt(index--);
						}
					}

					// An ORDER BY left unpushed also blocks the LIMIT.
					limitPushable = limitPushable && orderBy != null;
				}
				else if (condition.HasChildren())
				{
					bool selectStage = this.planner.HasSelectStage();
					if (!selectStage)
					{
						limitPushable = false;
					}

					bool innerOnly = this.AllInnerJoins(tables);
					// Columns are mapped through the row index only when the index exists and
					// every join is INNER.
					RowSource2 rows = rowIndex == null || !innerOnly ? null : rowIndex.I();

					RowEnumerator<SelectQuery> tableEnumerator = tables.c();
					using (tableEnumerator as IDisposable)
					{
						while (tableEnumerator.MoveNext())
						{
							SelectQuery current = tableEnumerator.Current;
							KeySet keys = new KeySet();
							PushedCriteria criteria = this.BuildCriteria(condition, current, rows, keys, strict, false);
							if (criteria == null)
							{
								continue;
							}

							criteria.Normalize();
							if (criteria.HasMultipleTerms())
							{
								multipleTerms = true;
							}

							// Only criteria reporting always-true (and only with a select stage)
							// or always-false are stored; any other criteria block LIMIT.
							if (criteria.IsAlwaysTrue())
							{
								if (selectStage)
								{
									criteriaByTable.W(current, criteria);
								}
							}
							else if (criteria.IsAlwaysFalse())
							{
								criteriaByTable.W(current, criteria);
							}
							else
							{
								limitPushable = false;
							}
						}
					}
				}
			}

			if (!limitPushable)
			{
				// -1 marks both as not pushed: BuildSql emits LIMIT only for limit >= 0 and OFFSET
				// only for offset > 0.
				limit = -1;
				offset = -1;
			}
			else
			{
				limit = this.initialLimit;
				offset = initialOffset;
			}

			// Runs after the LIMIT decision, so the IS NOT NULL criteria it adds never affect it.
			this.AddNullRejectingCriteria(joinConditions, tables, criteriaByTable, printer);
		}

		/// <summary>
		/// Returns the selected conditions cast to FilterPredicate, or null when there are none. On
		/// the first call that finds some, it walks the join chain from the query tree's start
		/// table and records every join column in conditionCache: an INNER join records false for
		/// both sides, LEFT records false for left-side columns only, RIGHT for right-side columns
		/// only, and FULL records true for both.
		/// </summary>
		private ResultList<FilterPredicate> CollectJoinConditions(ResultList<ITreeNode> conditions)
		{
			ResultList<FilterPredicate> joinConditions = null;
			for (int index = 0; index < conditions.ra(); index++)
			{
				ITreeNode condition = conditions.LB(index);
				if (condition.IsSelected())
				{
					if (joinConditions == null)
					{
						joinConditions = new ResultList<FilterPredicate>();
					}
					joinConditions.Add((FilterPredicate)condition);
				}
			}

			if (joinConditions == null)
			{
				return null;
			}

			if (conditionCache != null)
			{
				return joinConditions;
			}

			conditionCache = new ConditionCache();
			innerTables = new HashSet<SelectQuery>();
			SelectQuery table = cursor.GetPath().GetQueryTree().Tv();
			innerTables.Add(table);
			ResultList<SelectQuery> outerTables = new ResultList<SelectQuery>();
			bool rightJoinFound = false;
			bool fullJoinFound = false;
			// Each step follows the current table's join source; outerTables holds every table
			// already passed, and these are the candidates for left-side columns.
			while (table.HasWhere())
			{
				outerTables.Add(table);
				TableSource source = table.GetWhere();
				JoinKind kind = source.p();
				if (kind == JoinKind.LEFT)
				{
					innerTables.Clear();
				}
				else if (kind == JoinKind.FULL)
				{
					fullJoinFound = true;
					innerTables.Clear();
				}
				else if (kind == JoinKind.RIGHT)
				{
					rightJoinFound = true;
				}

				// The table advances before the join condition search, so the continue below still
				// makes progress through the chain.
				table = source.V();
				if (!(rightJoinFound || fullJoinFound))
				{
					innerTables.Add(table);
				}

				FilterPredicate joinCondition = null;
				RowEnumerator<FilterPredicate> joinEnumerator = joinConditions.c();
				using (joinEnumerator as IDisposable)
				{
					while (joinEnumerator.MoveNext())
					{
						FilterPredicate candidate = joinEnumerator.Current;
						// The join source is matched by reference against each condition's
						// GetSourceB, and the first match wins.
						if (source == candidate.GetSourceB())
						{
							joinCondition = candidate;
							break;
						}
					}
				}

				if (joinCondition == null)
				{
					continue;
				}

				ResultList<ColumnExpression2> leftColumns = new ResultList<ColumnExpression2>();
				ResultList<ColumnExpression2> rightColumns = new ResultList<ColumnExpression2>();
				SplitJoinColumns(joinCondition, leftColumns, outerTables, rightColumns, table);

				RowEnumerator<ColumnExpression2> columnEnumerator = leftColumns.c();
				using (columnEnumerator as IDisposable)
				{
					while (columnEnumerator.MoveNext())
					{
						conditionCache.Record(columnEnumerator.Current, kind != JoinKind.INNER && kind != JoinKind.LEFT, joinCondition);
					}
				}

				columnEnumerator = rightColumns.c();
				using (columnEnumerator as IDisposable)
				{
					while (columnEnumerator.MoveNext())
					{
						conditionCache.Record(columnEnumerator.Current, kind != JoinKind.INNER && kind != JoinKind.RIGHT, joinCondition);
					}
				}
			}

			return joinConditions;
		}

		/// <summary>
		/// For each table, looks at join conditions accepted by CollectNullRejectingColumns and,
		/// for each of their columns that the table owns and conditionCache marks unresolved, adds
		/// a "column IS NOT NULL" criterion. With a single table, when the condition is that
		/// column's last failing filter, it first tries pushing the join condition itself through
		/// BuildCriteria with outer set, and uses that instead when it reduces to always-true or
		/// always-false.
		/// </summary>
		private void AddNullRejectingCriteria(ResultList<FilterPredicate> joinConditions, ResultList<SelectQuery> tables,
		               PropertyDictionary<SelectQuery, PushedCriteria> criteriaByTable, Printer printer)
		{
			if (joinConditions == null || joinConditions.ra() == 0)
			{
				return;
			}

			if (conditionCache.Y() == 0)
			{
				return;
			}

			TextBuilder builder = new TextBuilder();
			RowEnumerator<SelectQuery> tableEnumerator = tables.c();
			using (tableEnumerator as IDisposable)
			{
				while (tableEnumerator.MoveNext())
				{
					SelectQuery table = tableEnumerator.Current;
					PushedCriteria criteria = null;

					RowEnumerator<FilterPredicate> joinEnumerator = joinConditions.c();
					using (joinEnumerator as IDisposable)
					{
						while (joinEnumerator.MoveNext())
						{
							FilterPredicate joinCondition = joinEnumerator.Current;
							ResultList<ColumnExpression2> columns = new ResultList<ColumnExpression2>();
							if (!CollectNullRejectingColumns(joinCondition, columns))
							{
								continue;
							}

							RowEnumerator<ColumnExpression2> columnEnumerator = columns.c();
							using (columnEnumerator as IDisposable)
							{
								while (columnEnumerator.MoveNext())
								{
									ColumnExpression2 column = columnEnumerator.Current;
									if (!conditionCache.HasUnresolved(column))
									{
										continue;
									}

									SelectQuery owner = column.GetNodeOwner();
									if (!StringUtil.NamesEqual(table.GetAlias(), owner.GetAlias()))
									{
										continue;
									}

									// At most one such criteria is built per table; once it is
									// set, later matching columns are skipped entirely, including
									// the IS NOT NULL path.
									if (tables.ra() == 1 && conditionCache.IsSatisfiedBy(column, joinCondition))
									{
										if (criteria != null)
										{
											continue;
										}

										KeySet keys = new KeySet();
										PushedCriteria single = this.BuildCriteria(joinCondition, table, null, keys, false, true);
										if (single != null)
										{
											single.Normalize();
											if (single.IsAlwaysTrue() || single.IsAlwaysFalse())
											{
												criteria = criteria == null ? single : criteria.CrossJoin(single);
												continue;
											}
										}
									}

									if (!cursor.GetStack().BR())
									{
										continue;
									}

									// The criterion's condition uses a generated placeholder
									// column entered on the cursor; its text is the printed column
									// followed by " IS NOT NULL".
									ColumnExpression2 placeholder = new GeneratedColumn(new VariableExpression(SqlValue.F()), (ITreeNode)null, (string)null);
									placeholder.Enter(cursor);
									builder.k(0);
									builder.Md(printer.CO(column.GetNodeB()));
									builder.Md(" IS NOT NULL");
									PushedCriteria notNull = new PushedCriteria(true, builder.ToString(), default(bool?),
										FilterPredicate2.BuildColumnCondition(column.GetNodeParent(), placeholder, (OrderedColumnMap)null, cursor, ConditionOperator.IS_NOT_NULL, (TimeSpanSlicer)null),
										true, cursor);
									// Each IS NOT NULL criterion is merged at once; the
									// join-condition criteria gathered above is merged once per
									// table after the loops.
									MergeCriteria(table, notNull, criteriaByTable);
								}
							}
						}
					}

					MergeCriteria(table, criteria, criteriaByTable);
				}
			}
		}

		private void MergeCriteria(SelectQuery table, PushedCriteria criteria, PropertyDictionary<SelectQuery, PushedCriteria> criteriaByTable)
		{
			// Null criteria change nothing.
			if (criteria == null)
			{
				return;
			}

			// New criteria are combined with any stored ones through CrossJoin. The merged result
			// is stored only when it reports always-true or always-false; otherwise it is not
			// stored, and the table alone goes to the one-argument W.
			PushedCriteria merged = criteriaByTable.ContainsKey(table) ? criteriaByTable.Y(table).CrossJoin(criteria) : criteria;
			merged.Normalize();
			if (merged.IsAlwaysTrue() || merged.IsAlwaysFalse())
			{
				criteriaByTable.W(table, merged);
			}
			else
			{
				criteriaByTable.W(table);
			}
		}

		/// <summary>
		/// Accepts only AND nodes and the listed comparison operators; an OR node or any other
		/// operator rejects the whole condition, and other node types pass without a kind check.
		/// Non-root column children are collected, other children are checked recursively, and a
		/// node with no child list or any rejected child gives false. Columns collected before a
		/// rejection stay in the list, so callers pass a fresh list and drop it on false.
		/// </summary>
		private bool CollectNullRejectingColumns(ITreeNode condition, ResultList<ColumnExpression2> columns)
		{
			if (condition is LogicalNode)
			{
				LogicalOperator op = ((LogicalNode)condition).l();
				if (!op.Equals(LogicalOperator.AND))
				{
					return false;
				}
			}
			else if (condition is FilterPredicate2)
			{
				ConditionOperator op = ((FilterPredicate2)condition).GetKind();
				if (!(op.Equals(ConditionOperator.EQUAL) ||
				      op.Equals(ConditionOperator.GREATER_THAN_OR_EQUAL) ||
				      op.Equals(ConditionOperator.LESS_THAN) ||
				      op.Equals(ConditionOperator.NOT_EQUAL) ||
				      op.Equals(ConditionOperator.GREATER_THAN) ||
				      op.Equals(ConditionOperator.LESS_THAN_OR_EQUAL) ||
				      op.Equals(ConditionOperator.LIKE)))
				{
					return false;
				}
			}

			ResultList<ILeafNode> children = condition.GetChildren();
			if (children == null)
			{
				return false;
			}

			RowEnumerator<ILeafNode> childEnumerator = children.c();
			using (childEnumerator as IDisposable)
			{
				while (childEnumerator.MoveNext())
				{
					ILeafNode child = childEnumerator.Current;
					if (child is ColumnExpression2)
					{
						if (!child.IsRoot())
						{
							columns.Add((ColumnExpression2)child);
						}
					}
					else if (!CollectNullRejectingColumns(child, columns))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Recursively sorts the condition's non-root columns: a column whose owner alias matches
		/// rightTable goes to rightColumns, one matching any of leftTables goes to leftColumns, and
		/// the rest are dropped. The right side is tested first, so a column whose alias matches
		/// both ends up on the right.
		/// </summary>
		private void SplitJoinColumns(ITreeNode condition, ResultList<ColumnExpression2> leftColumns, ResultList<SelectQuery> leftTables, ResultList<ColumnExpression2> rightColumns, SelectQuery rightTable)
		{
			ResultList<ILeafNode> children = condition.GetChildren();
			if (children == null)
			{
				return;
			}

			RowEnumerator<ILeafNode> childEnumerator = children.c();
			using (childEnumerator as IDisposable)
			{
				while (childEnumerator.MoveNext())
				{
					ILeafNode child = childEnumerator.Current;
					if (!(child is ColumnExpression2))
					{
						SplitJoinColumns(child, leftColumns, leftTables, rightColumns, rightTable);
						continue;
					}

					if (child.IsRoot())
					{
						continue;
					}

					SelectQuery owner = ((ColumnExpression2)child).GetNodeOwner();
					if (StringUtil.NamesEqual(rightTable.GetAlias(), owner.GetAlias()))
					{
						rightColumns.Add((ColumnExpression2)child);
					}
					else
					{
						RowEnumerator<SelectQuery> tableEnumerator = leftTables.c();
						using (tableEnumerator as IDisposable)
						{
							while (tableEnumerator.MoveNext())
							{
								if (StringUtil.NamesEqual(tableEnumerator.Current.GetAlias(), owner.GetAlias()))
								{
									leftColumns.Add((ColumnExpression2)child);
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the comma-separated list from the workspace layout and, after a non-empty read,
		/// writes an empty string back, so the items are consumed once and then served from the
		/// field. When none are found the result is null and is not cached, so the layout is read
		/// again on the next call.
		/// </summary>
		private HashSet<string> GetPartiallyPushedOrderItems()
		{
			if (partiallyPushedItems != null)
			{
				return partiallyPushedItems;
			}

			object value = cursor.GetRoot().GetWorkspaceLayout().D("__partially_pushed_order_by_items__");
			string text = value is string ? (string)value : null;
			string[] items = StringUtil2.Ue(text, true, ",");
			HashSet<string> result = null;
			if (items != null && items.Length > 0)
			{
				result = new HashSet<string>();
				for (int index = 0; index < items.Length; index++)
				{
					// Entries are compared with key positions as text in BuildOrderByClause, for
					// example "0" or "2".
					result.Add(items[index]);
				}

				cursor.GetRoot().GetWorkspaceLayout().W("__partially_pushed_order_by_items__", "");
			}

			partiallyPushedItems = result;
			return partiallyPushedItems;
		}

		private ExpressionList<OrderItem> AppendOrderItem(bool unwrapAlias, ExpressionList<OrderItem> items, OrderItem item)
		{
			if (items == null)
			{
				items = new ExpressionList<OrderItem>();
			}

			// In partial-item mode, an item wrapping an AliasedColumn that passes the check is
			// rebuilt as a new OrderItem from that column, keeping the item's other arguments;
			// otherwise the item is added as given.
			if (unwrapAlias)
			{
				bool aliased = (item.X() is AliasedColumn) && (((AliasedColumn)item.X()).U().l() == 1);
				if (aliased)
				{
					item = new OrderItem(((AliasedColumn)item.X()).U().t(0), item.b(), item.p(), item.G());
				}
			}

			items.Add(item);
			return items;
		}

		/// <summary>
		/// Splits one OrderedWindow into a leading run of keys that can be pushed and a remainder.
		/// Outside partial-item mode a key must be bound to the tables and must not already be
		/// among the pushed ORDER BY clauses; in partial-item mode its position must be listed.
		/// Returns null when nothing is pushed, the marker string in partial-item mode, and
		/// otherwise " ORDER BY " followed by the printed items.
		/// </summary>
		private string BuildOrderByClause(ITreeNode condition, ResultList<SelectQuery> tables, ResultList<ITreeNode> orderWindows, Printer printer)
		{
			if (!(condition is OrderedWindow))
			{
				return null;
			}

			// Windows already in orderWindows mean a split was done, and nothing more is pushed.
			if (orderWindows.ra() > 0)
			{
				return null;
			}

			HashSet<string> partialItems = GetPartiallyPushedOrderItems();
			bool hasPartialItems = partialItems != null;
			// Pushing needs either the planner's consent or a partial-item list.
			if (!this.planner.CanPushOrderBy(true) && !hasPartialItems)
			{
				return null;
			}

			ResultList<object> pushedClauses = GetClauses(ContextKey.OrderBy);
			OrderedWindow window = (OrderedWindow)condition;
			ResultList<ILeafNode> keys = window.ToList();
			if (keys == null || keys.ra() == 0)
			{
				return null;
			}

			ExpressionList<OrderItem> pushedItems = null;
			ExpressionList<OrderItem> remainingItems = null;
			int pushedCount = 0;
			bool pushable = true;
			// pushable only ever goes from true to false, so only a prefix is pushed. Example:
			// keys on t1, t2, t1 with only t1 in tables give pushed [first] and remaining [second,
			// third]; partial items "0,2" push only the first key.
			for (int index = 0; index < keys.ra(); index++)
			{
				ILeafNode key = keys.LB(index);
				OrderItem item = window.GetOrderKey(key);
				if (item == null)
				{
					break;
				}

				if (hasPartialItems)
				{
					pushable = pushable && partialItems.Contains(index.ToString());
				}
				else
				{
					pushable = pushable && IsBoundToTables(key, tables);
					if (!pushable)
					{
						if (pushedItems == null)
						{
							// If the first key cannot be bound, no ORDER BY is pushed at all.
							return null;
						}

						remainingItems = AppendOrderItem(hasPartialItems, remainingItems, item);
						continue;
					}

					if (pushedClauses != null)
					{
						RowEnumerator<object> clauseEnumerator = pushedClauses.c();
						using (clauseEnumerator as IDisposable)
						{
							while (clauseEnumerator.MoveNext())
							{
								// An item already present (the same object) among the pushed ORDER
								// BY clauses is not pushed again.
								if (ReferenceEquals(clauseEnumerator.Current, item))
								{
									pushable = false;
									break;
								}
							}
						}
					}
				}

				if (pushable)
				{
					pushedItems = AppendOrderItem(hasPartialItems, pushedItems, item);
					pushedCount++;
				}
				else
				{
					remainingItems = AppendOrderItem(hasPartialItems, remainingItems, item);
				}
			}

			if (pushedItems == null)
			{
				return null;
			}

			// With a remainder, two windows are added to orderWindows: the pushed prefix, built
			// from the pushed items' expressions and the first pushedCount keys, and the remaining
			// keys after it.
			if (remainingItems != null)
			{
				ExpressionList<Expression> expressions = new ExpressionList<Expression>();
				ListEnumerator<OrderItem> itemEnumerator = pushedItems.c();
				using (itemEnumerator as IDisposable)
				{
					while (itemEnumerator.MoveNext())
					{
						expressions.Add(itemEnumerator.Current.X());
					}
				}

				OrderedWindow pushedWindow = new OrderedWindow(expressions, null, null);
				for (int index = 0; index < pushedCount; index++)
				{
					pushedWindow.Swap(null, keys.LB(index));
				}

				OrderedWindow remainingWindow = new OrderedWindow(null, remainingItems, null);
				for (int index = pushedCount; index < keys.ra(); index++)
				{
					remainingWindow.Swap(null, keys.LB(index));
				}

				QueryExecutionModel.GetTracer((CacheRequest)cursor.GetRoot()).Qa("ORDER BY will be pushed with partial list : " + Printer.b().CE(pushedItems), LogLevel.Debug);
				orderWindows.Add(pushedWindow);
				orderWindows.Add(remainingWindow);
			}

			if (hasPartialItems)
			{
				// The marker tells CollectPushdownCriteria the order was handled without producing
				// ORDER BY text.
				return "__partially_pushed_order_by_items__";
			}

			TextBuilder builder = new TextBuilder();
			// The leading space lets BuildSql append this directly after the WHERE text.
			builder.Md(" ORDER BY ").Md(printer.CE(pushedItems));
			return builder.ToString();
		}

		/// <summary>
		/// Builds pushed criteria recursively: a FilterPredicate2 leaf is tested for pushability
		/// and rewritten by RewriteCriteria with innerTables; a LogicalNode combines the results
		/// for I() and S() by CrossJoin under AND and UnionWith otherwise; a NotOperator2
		/// simplifies its child's result. Any other node, or any null sub-result, gives null, which
		/// callers treat as nothing to push.
		/// </summary>
		private PushedCriteria BuildCriteria(ITreeNode condition, SelectQuery table, RowSource2 rows, KeySet keys, bool strict, bool outer)
		{
			if (condition is FilterPredicate2)
			{
				// A column map is only needed when a row source can translate columns of other
				// tables.
				OrderedColumnMap columnMap = rows == null ? null : new OrderedColumnMap();
				// Outer criteria are checked against the OuterWhere clauses, all others against
				// the Where clauses.
				bool pushable = IsPushable(condition, table, outer ? this.GetClauses(ContextKey.OuterWhere) : this.GetClauses(ContextKey.Where), rows, columnMap, keys);
				return ((FilterPredicate2)condition).RewriteCriteria(pushable, table, columnMap, keys, cursor, strict, innerTables);
			}

			if (condition is LogicalNode)
			{
				LogicalNode logical = (LogicalNode)condition;
				PushedCriteria left = this.BuildCriteria(logical.I(), table, rows, keys, strict, outer);
				if (left == null)
				{
					return null;
				}

				PushedCriteria right = this.BuildCriteria(logical.S(), table, rows, keys, strict, outer);
				if (right == null)
				{
					return null;
				}

				return logical.l() == LogicalOperator.AND ? left.CrossJoin(right) : left.UnionWith(right);
			}

			if (condition is NotOperator2)
			{
				NotOperator2 not = (NotOperator2)condition;
				PushedCriteria inner = this.BuildCriteria(not.GetChildren().LB(0), table, rows, keys, strict, outer);
				if (inner == null)
				{
					return null;
				}

				return inner.Simplify();
			}

			return null;
		}

		private ResultList<object> GetClauses(ContextKey key)
		{
			return this.planner.GetClauses(key);
		}

		/// <summary>
		/// True when every child is bound and the node itself is either root or a ColumnExpression2
		/// whose owner alias matches one of tables. Unlike ReferencesTables, a node with children
		/// is still checked itself, so a parent that is neither root nor a column gives false.
		/// </summary>
		private bool IsBoundToTables(ILeafNode node, ResultList<SelectQuery> tables)
		{
			ResultList<ILeafNode> children = node.GetChildren();
			if (children != null)
			{
				RowEnumerator<ILeafNode> childEnumerator = children.c();
				using (childEnumerator as IDisposable)
				{
					while (childEnumerator.MoveNext())
					{
						if (!this.IsBoundToTables(childEnumerator.Current, tables))
						{
							return false;
						}
					}
				}
			}

			if (node.IsRoot())
			{
				return true;
			}

			if (!(node is ColumnExpression2))
			{
				return false;
			}

			ColumnExpression2 column = (ColumnExpression2)node;
			RowEnumerator<SelectQuery> tableEnumerator = tables.c();
			using (tableEnumerator as IDisposable)
			{
				while (tableEnumerator.MoveNext())
				{
					if (StringUtil.NamesEqual(column.GetNodeOwner().GetAlias(), tableEnumerator.Current.GetAlias()))
					{
						return true;
					}
				}
			}

			return false;
		}

		private bool IsPushable(ITreeNode node, SelectQuery table, ResultList<object> clauses, RowSource2 rows, OrderedColumnMap columnMap, KeySet keys)
		{
			// A node reporting HasAllValues for the clause list is never pushable; a
			// SubqueryFilter is recorded in keys, and otherwise the column map is cleared.
			if (((IValueHolder)node).HasAllValues(clauses))
			{
				if (node is SubqueryFilter && keys != null)
				{
					keys.Add((SubqueryFilter)node);
				}
				else if (columnMap != null)
				{
					columnMap.Clear();
				}

				return false;
			}

			ResultList<ILeafNode> children = node.GetChildren();
			if (children != null)
			{
				bool result = true;
				RowEnumerator<ILeafNode> childEnumerator = children.c();
				using (childEnumerator as IDisposable)
				{
					while (childEnumerator.MoveNext())
					{
						if (!IsPushable(childEnumerator.Current, table, clauses, rows, columnMap, keys))
						{
							// With neither a map nor a key set to fill, the first failing child
							// ends the walk; otherwise every child is visited so each can record
							// its mapping or key.
							if (columnMap == null && keys == null)
							{
								return false;
							}

							result = false;
						}
					}
				}

				return result;
			}

			if (node.IsRoot())
			{
				return true;
			}

			if (!(node is ColumnExpression2))
			{
				if (columnMap != null)
				{
					columnMap.Clear();
				}

				return false;
			}

			ColumnExpression2 column = (ColumnExpression2)node;
			// A column owned by the target table is pushable as is.
			if (StringUtil.NamesEqual(column.GetNodeOwner().GetAlias(), table.GetAlias()))
			{
				return true;
			}

			if (rows == null)
			{
				return false;
			}

			// A column of another table is not pushable, but a mapped equivalent from the row
			// source is recorded; columnMap is non-null here because BuildCriteria creates it
			// whenever rows is given.
			ColumnExpression2 mapped = rows.F(column, table);
			if (mapped != null)
			{
				columnMap.Replace22(column, mapped);
			}

			return false;
		}

		/// <summary>
		/// Builds the node set for a join condition: a FilterPredicate2 goes to
		/// BuildConditionNodeSet, and a LogicalNode combines its sides with CombineNodes under AND
		/// or CombineNodesDiff otherwise. Any other node gives null.
		/// </summary>
		private NodeSet BuildNodeSet(ITreeNode condition, SelectQuery table, ResultList<SelectQuery> tables, bool hasSource, bool isInner, Mode mode, TableMetaDataResolver resolver)
		{
			if (condition is FilterPredicate2)
			{
				return BuildConditionNodeSet((FilterPredicate2)condition, table, tables, hasSource, isInner, mode);
			}

			if (condition is LogicalNode)
			{
				LogicalNode logical = (LogicalNode)condition;
				Mode childMode = mode;
				// Under a non-AND operator the child mode becomes the lower of Partial and mode by
				// Mode.CompareTo, so a mode already below Partial is kept.
				if (!this.IsAnd(logical.l()))
				{
					childMode = Mode.Partial;
					if (childMode.CompareTo(mode) > 0)
					{
						childMode = mode;
					}
				}

				NodeSet left = this.BuildNodeSet(logical.I(), table, tables, hasSource, isInner, childMode, resolver);
				NodeSet right = this.BuildNodeSet(logical.S(), table, tables, hasSource, isInner, childMode, resolver);
				return logical.l() == LogicalOperator.AND ? NodeTable.CombineNodes(left, right, childMode, resolver) : NodeTable.CombineNodesDiff(left, right, childMode, resolver);
			}

			return null;
		}

		/// <summary>
		/// Links this table's column in a comparison to the columns of the other tables. The entry
		/// mode is None for complex criteria, mode for equality, and at most Partial for other
		/// operators. Every child must be a non-leaf ColumnExpression2, and each foreign one must
		/// reference tables, else null. The result also needs one column of table and at least one
		/// other column.
		/// </summary>
		private NodeSet BuildConditionNodeSet(FilterPredicate2 condition, SelectQuery table, ResultList<SelectQuery> tables, bool hasSource, bool isInner, Mode mode)
		{
			Conjunction matches = null;
			ColumnExpression2 filterColumn = null;
			Mode entryMode;
			if (condition.IsComplexCriteria())
			{
				entryMode = Mode.None;
			}
			else if (IsEqualityOperator(condition.GetKind()))
			{
				entryMode = mode;
			}
			else
			{
				entryMode = Mode.Partial;
				if (entryMode.CompareTo(mode) > 0)
				{
					entryMode = mode;
				}
			}

			RowEnumerator<ILeafNode> childEnumerator = condition.GetChildren().c();
			using (childEnumerator as IDisposable)
			{
				while (childEnumerator.MoveNext())
				{
					ILeafNode child = childEnumerator.Current;
					if (!(child is ColumnExpression2))
					{
						return null;
					}

					if (child.IsLeaf())
					{
						return null;
					}

					if (StringUtil.NamesEqual(((ColumnRef2)child).vj().GetAlias(), table.GetAlias()))
					{
						// If several children belong to table, the last one wins.
						filterColumn = (ColumnExpression2)child;
					}
					else
					{
						if (!ReferencesTables(child, tables))
						{
							return null;
						}

						// Under Partial, for a join that has a source and is not INNER, the mode
						// drops to None unless the column is root and the condition HasStrategy;
						// the drop carries over to later children.
						if (entryMode == Mode.Partial && hasSource && !isInner)
						{
							if (!(child.IsRoot() && condition.HasStrategy()))
							{
								entryMode = Mode.None;
							}
						}

						if (matches == null)
						{
							matches = new Conjunction();
						}

						matches.Add(new NodeEntry(new DecisionNode((ColumnExpression2)child, cursor.GetComparer()), condition.GetKind(), entryMode));
					}
				}
			}

			if (filterColumn == null || matches == null)
			{
				return null;
			}

			DecisionNode node = new DecisionNode(filterColumn, cursor.GetComparer());
			Disjunction disjunction = new Disjunction(node, matches);
			return new NodeSet(node, disjunction, cursor);
		}

		/// <summary>
		/// True when every child references tables; only a node without children is checked itself,
		/// as root or as a ColumnRef2 whose vj() alias matches one of tables.
		/// </summary>
		private bool ReferencesTables(ITreeNode node, ResultList<SelectQuery> tables)
		{
			ResultList<ILeafNode> children = node.GetChildren();

			if (children != null && children.ra() != 0)
			{
				RowEnumerator<ILeafNode> childEnumerator = children.c();
				using (childEnumerator as IDisposable)
				{
					while (childEnumerator.MoveNext())
					{
						if (!ReferencesTables(childEnumerator.Current, tables))
						{
							return false;
						}
					}
				}

				return true;
			}

			if (node.IsRoot())
			{
				return true;
			}

			if (!(node is ColumnRef2))
			{
				return false;
			}

			SelectQuery owner = ((ColumnRef2)node).vj();
			RowEnumerator<SelectQuery> tableEnumerator = tables.c();
			using (tableEnumerator as IDisposable)
			{
				while (tableEnumerator.MoveNext())
				{
					if (StringUtil.NamesEqual(owner.GetAlias(), tableEnumerator.Current.GetAlias()))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Recurses up the parent chain first, so ancestors are added before their descendants;
		/// after that, the table handled here is the one reached through the parent's join source.
		/// Its node set is built against the tables visited so far, so only columns of earlier
		/// tables can form matches, and the table is then marked visited.
		/// </summary>
		private void AddJoinNodes(FilterPredicate joinCondition, SelectQuery table, ResultList<SelectQuery> visited, bool hasSource, bool isInner, TableMetaDataResolver resolver)
		{
			if (table.HasParent())
			{
				table = table.GetParent();
				AddJoinNodes(joinCondition, table, visited, hasSource, isInner, resolver);
				table = table.GetWhere().V();
			}

			NodeSet nodes = this.BuildNodeSet(joinCondition, table, visited, hasSource, isInner, Mode.Full, resolver);
			nodeTable.AddNode(table, nodes, resolver);

			visited.Add(table);
		}

		/// <summary>
		/// Works only once; later calls return at once, even with other arguments. Only conditions
		/// that are not visible, dirty or hidden, that have children and that are FilterPredicate
		/// contribute nodes, each with a fresh visited list walking all tables in order. The row
		/// index is then built from the resulting node table.
		/// </summary>
		public void PlanPushdown(ResultList<ITreeNode> conditions, ResultList<SelectQuery> tables, TableMetaDataResolver resolver)
		{
			if (planned)
			{
				return;
			}

			RowEnumerator<ITreeNode> conditionEnumerator = conditions.c();
			using (conditionEnumerator as IDisposable)
			{
				while (conditionEnumerator.MoveNext())
				{
					ITreeNode condition = conditionEnumerator.Current;
					if (condition.IsVisible() || condition.IsDirty())
					{
						continue;
					}

					if (!(condition.HasChildren() && !condition.IsHidden()))
					{
						continue;
					}

					if (!(condition is FilterPredicate))
					{
						continue;
					}

					FilterPredicate joinCondition = (FilterPredicate)condition;
					TableSource source = joinCondition.GetSourceB();
					bool hasSource = source != null;
					bool isInner = hasSource && source.p().Equals(JoinKind.INNER);
					ResultList<SelectQuery> visited = new ResultList<SelectQuery>();
					RowEnumerator<SelectQuery> tableEnumerator = tables.c();
					using (tableEnumerator as IDisposable)
					{
						while (tableEnumerator.MoveNext())
						{
							AddJoinNodes(joinCondition, tableEnumerator.Current, visited, hasSource, isInner, resolver);
						}
					}
				}
			}

			EnsureRowIndex(tables, resolver);
			planned = true;
		}

		private void EnsureRowIndex(ResultList<SelectQuery> tables, TableMetaDataResolver resolver)
		{
			// The index is built once and reused by later calls.
			if (rowIndex != null)
			{
				return;
			}

			rowIndex = new RowIndex(tables, nodeTable, resolver, QueryExecutionModel.GetTracer((CacheRequest)cursor.GetRoot()));
		}

		public ResultList<ColumnExpression2> GetIndexedRows(ResultList<SelectQuery> tables)
		{
			// Requires PlanPushdown to have run, since rowIndex is used without a null check.
			ResultList<ColumnExpression2> rows = rowIndex.I().xC(tables);
			return rows;
		}

		public NodeSet GetPlanForColumn(SelectQuery table, int column, TableMetaDataResolver resolver)
		{
			NodeSet nodes = nodeTable.SliceNode(table, column, Mode.Full, resolver);
			return nodes;
		}

		/// <summary>
		/// Forms the cross product: AppendAnd is called for every left/right pair and adds to
		/// combined. Two left and three right filters give six calls.
		/// </summary>
		private ResultList<FilterNode> CombineFilters(ResultList<FilterNode> left, ResultList<FilterNode> right)
		{
			ResultList<FilterNode> combined = new ResultList<FilterNode>();

			RowEnumerator<FilterNode> leftEnumerator = left.c();
			using (leftEnumerator as IDisposable)
			{
				while (leftEnumerator.MoveNext())
				{
					FilterNode leftFilter = leftEnumerator.Current;

					RowEnumerator<FilterNode> rightEnumerator = right.c();
					using (rightEnumerator as IDisposable)
					{
						while (rightEnumerator.MoveNext())
						{
							leftFilter.AppendAnd(rightEnumerator.Current, combined, cursor);
						}
					}
				}
			}

			return combined;
		}

		public PropertyDictionary<SelectQuery, string> ComputeColumnSql(ResultList<ITreeNode> conditions, ResultList<SelectQuery> tables, SelectQuery table, ResultList<ITreeNode> orderWindows, bool strict)
		{
			// Criteria from any earlier call are dropped before collecting.
			pushedCriteria.Clear();

			PropertyDictionary<SelectQuery, string> orderByByTable = new PropertyDictionary<SelectQuery, string>();
			CollectPushdownCriteria(conditions, tables, table, pushedCriteria, orderByByTable, orderWindows, strict);
			return orderByByTable;
		}

		/// <summary>
		/// Produces one SQL suffix per combined filter term, or a single suffix when there are
		/// none, each with WHERE text (plus extraWhere), an optional ORDER BY, and LIMIT/OFFSET.
		/// stopOnFalse is also passed on as the strict flag for building criteria.
		/// </summary>
		public PushdownResult BuildSql(ResultList<ITreeNode> conditions, ResultList<SelectQuery> tables, SelectQuery table, ResultList<ITreeNode> orderWindows, string extraWhere, bool stopOnFalse)
		{
			PropertyDictionary<SelectQuery, string> orderByByTable = ComputeColumnSql(conditions, tables, table, orderWindows, stopOnFalse);
			ResultList<FilterNode> filters = new ResultList<FilterNode>();
			bool partial = false;

			RowEnumerator<SelectQuery> tableEnumerator = tables.c();
			using (tableEnumerator as IDisposable)
			{
				while (tableEnumerator.MoveNext())
				{
					SelectQuery current = tableEnumerator.Current;
					PushedCriteria criteria = pushedCriteria.ContainsKey(current) ? pushedCriteria.Y(current) : null;

					if (criteria == null)
					{
						continue;
					}

					// A disjunctive criteria on any table marks the whole result as partial.
					if (criteria.IsDisjunction())
					{
						partial = true;
					}

					if (stopOnFalse && criteria.IsAlwaysFalse())
					{
						// An always-false table under stopOnFalse ends the build with no
						// statements and offset -1.
						return new PushdownResult(new string[0], partial, -1);
					}

					ResultList<FilterNode> terms = criteria.GetTerms();
					// Filters of different tables are multiplied out, so each statement ANDs one
					// term from every table that has criteria.
					filters = filters.ra() > 0 ? CombineFilters(filters, terms) : terms;
				}
			}

			string[] statements = new string[filters.ra() > 0 ? filters.ra() : 1];

			bool pendingLimit = planner.HasPendingLimit(offset);
			bool postFilter = statements.Length == 1 && planner.HasPostFilter();
			int rowLimit = -1;
			// Example: limit 10 with offset 5 gives LIMIT 15 and no OFFSET when there is no post
			// filter; with a post filter, which needs a single statement, it gives LIMIT 10 OFFSET
			// 5.
			if (limit >= 0 && pendingLimit)
			{
				rowLimit = limit;
				if (offset > 0 && !postFilter)
				{
					rowLimit += offset;
				}
			}

			int rowOffset = -1;
			if (offset > 0 && postFilter)
			{
				rowOffset = offset;
			}

			string orderBy = null;
			if (statements.Length == 1)
			{
				// ORDER BY is attached only to a single statement, and a table with none gives an
				// empty string.
				orderBy = orderByByTable.ContainsKey(table) ? orderByByTable.Y(table) : "";
			}

			TextBuilder builder = new TextBuilder();
			for (int index = 0; index < statements.Length; index++)
			{
				string where = index < filters.ra() ? filters.LB(index).GetClause() : null;
				builder.k(0);
				// extraWhere is ANDed after the pushed filter, or stands alone when there is no
				// filter.
				if (!StringUtil.IsNullOrEmpty(extraWhere) && !StringUtil.IsNullOrEmpty(where))
				{
					builder.Md("WHERE ").Md(where).Md(" AND ").Md(extraWhere);
				}
				else if (!StringUtil.IsNullOrEmpty(where))
				{
					builder.Md("WHERE ").Md(where);
				}
				else if (!StringUtil.IsNullOrEmpty(extraWhere))
				{
					builder.Md("WHERE ").Md(extraWhere);
				}

				if (!StringUtil.IsNullOrEmpty(orderBy))
				{
					builder.Md(orderBy);
				}

				if (rowLimit >= 0)
				{
					builder.Md(" LIMIT ").Md((object)rowLimit);
				}

				if (rowOffset > 0)
				{
					builder.Md(" OFFSET ").Md((object)rowOffset);
				}

				statements[index] = builder.ToString();
			}

			PushdownResult result = new PushdownResult(statements, partial, rowOffset);
			return result;
		}

		public bool IsColumnFiltered(SelectQuery table)
		{
			// Reflects the latest ComputeColumnSql call: true only for stored criteria reporting
			// always-false.
			PushedCriteria criteria = pushedCriteria.ContainsKey(table) ? pushedCriteria.Y(table) : null;
			bool filtered = criteria != null && criteria.IsAlwaysFalse();
			return filtered;
		}

		/// <summary>
		/// For each column, scans the keys with a matching name; covered takes the SS() value of
		/// the most recent match, and a false value stops the key scan for that column only. With
		/// no name match at all the result is false.
		/// </summary>
		private bool CoversKey(ColumnInfo2[] keys, ResultList<ColumnExpression2> columns)
		{
			bool covered = false;
			RowEnumerator<ColumnExpression2> columnEnumerator = columns.c();
			using (columnEnumerator as IDisposable)
			{
				while (columnEnumerator.MoveNext())
				{
					ColumnExpression2 column = columnEnumerator.Current;
					foreach (ColumnInfo2 key in keys)
					{
						if (StringUtil.NamesEqual(column.GetNodeText(), key.J()))
						{
							covered = key.SS();
							if (!covered)
							{
								break;
							}
						}
					}
				}
			}

			return covered;
		}

		private bool ContainsJoinKind(JoinKind kind, ResultList<JoinKind> kinds)
		{
			// A null list contains no kind.
			if (kinds != null)
			{
				RowEnumerator<JoinKind> kindEnumerator = kinds.c();
				using (kindEnumerator as IDisposable)
				{
					while (kindEnumerator.MoveNext())
					{
						if (kind == kindEnumerator.Current)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Stores other, not limited, as limitedTable when count is positive, and keeps count only
		/// when that table is non-null. A pair is returned only when count is positive, other is
		/// non-null and skipped is true; otherwise null.
		/// </summary>
		private JoinKeyPair SetLimitTarget(SelectQuery limited, SelectQuery other, int count, bool skipped)
		{
			limitedTable = count > 0 ? other : null;
			limitedCount = limitedTable == null ? 0 : count;
			JoinKeyPair pair = limitedCount > 0 && skipped != false ? new JoinKeyPair(limited, other) : null;
			return pair;
		}

		private JoinKeyPair ClearLimitTarget()
		{
			JoinKeyPair pair = SetLimitTarget(null, null, 0, false);
			return pair;
		}

		private bool HasLimitedLiteral(SelectQuery table)
		{
			// Requires the same table object as limitedTable and a stored literal for it.
			bool result = limitedTable == table && columnLiterals.ContainsKey(table);
			return result;
		}

		public void SetColumnLiteral(SelectQuery table, string literal)
		{
			// A null literal is ignored, leaving any existing literal in place.
			if (literal != null)
			{
				columnLiterals.W(table, literal);
			}
		}

		public bool RemoveColumnLiteral(SelectQuery table)
		{
			if (!columnLiterals.ContainsKey(table))
			{
				return false;
			}

			columnLiterals.W(table);
			return true;
		}

		public string GetColumnLiteral(SelectQuery table)
		{
			string literal = columnLiterals.ContainsKey(table) ? columnLiterals.Y(table) : null;
			return literal;
		}

		public int GetLimitFor(JoinKind kind)
		{
			IQueryOptions options = planner.GetOptions();
			// Uses the option limit only when the options allow it for this join kind and it is
			// positive; otherwise the recorded count is returned.
			bool limited = options.p() && ContainsJoinKind(kind, options.U()) && options.W() > 0;
			if (!limited)
			{
				return limitedCount;
			}

			int optionLimit = options.W();
			// Example: recorded 50 with option 100 gives 50; recorded 0 gives 100; recorded 200
			// gives 100.
			int result = limitedCount > 0 && optionLimit >= limitedCount ? limitedCount : optionLimit;
			return result;
		}

		/// <summary>
		/// Tries to mark one side of a single join for row limiting, which requires one selected
		/// FilterPredicate join of kind INNER, LEFT or RIGHT, a row source, and tables that pass
		/// the source and name checks. Each check that fails calls ClearLimitTarget, which also
		/// returns null.
		/// </summary>
		internal JoinKeyPair TryPlanLimit(ResultList<SelectQuery> tables, ResultList<ITreeNode> conditions)
		{
			if (limitedTable != null)
			{
				// Once a target is set, the call returns null and leaves it unchanged.
				return null;
			}

			IQueryOptions options = this.planner.GetOptions();
			if (!(options.J() || options.p()))
			{
				return ClearLimitTarget();
			}

			ITreeNode joinCondition = null;
			RowEnumerator<ITreeNode> conditionEnumerator = conditions.c();
			using (conditionEnumerator as IDisposable)
			{
				while (conditionEnumerator.MoveNext())
				{
					ITreeNode condition = conditionEnumerator.Current;
					if (!condition.IsSelected())
					{
						continue;
					}

					if (joinCondition != null)
					{
						// A second join condition clears the target.
						return ClearLimitTarget();
					}

					joinCondition = condition;
				}
			}

			if (!(joinCondition is FilterPredicate))
			{
				return ClearLimitTarget();
			}

			JoinKind kind = ((FilterPredicate)joinCondition).GetSourceB().p();
			if (!(kind == JoinKind.INNER || kind == JoinKind.RIGHT || kind == JoinKind.LEFT))
			{
				return ClearLimitTarget();
			}

			if (tables.ra() != 2)
			{
				return ClearLimitTarget();
			}

			RowSource2 rows = rowIndex.I();
			if (rows == null)
			{
				return ClearLimitTarget();
			}

			int rowLimit;
			// The query's own limit is used when it is set and still pending; otherwise the option
			// limit must be positive. Example: initialLimit 10, initialOffset 5 and no post filter
			// give 15.
			if (!(this.initialLimit < 0 || !cursor.GetPath().HasPendingLimit(offset)))
			{
				rowLimit = this.initialLimit;
				if (!(initialOffset <= 0 || cursor.GetPath().HasPostFilter()))
				{
					rowLimit += initialOffset;
				}
			}
			else
			{
				int optionLimit = options.p() ? options.W() : 0;
				if (optionLimit <= 0)
				{
					return ClearLimitTarget();
				}

				rowLimit = optionLimit;
			}

			ResultList<ColumnExpression2> leftColumns = new ResultList<ColumnExpression2>();
			ResultList<ColumnExpression2> rightColumns = new ResultList<ColumnExpression2>();
			ResultList<SelectQuery> leftTables = new ResultList<SelectQuery>();
			leftTables.Add(tables.LB(0));

			SplitJoinColumns(joinCondition, leftColumns, leftTables, rightColumns, tables.LB(1));

			bool skipped = false;
			// The second table is examined before the first; skipped records that the second did
			// not cover its keys.
			for (int index = 1; index >= 0; index--)
			{
				SelectQuery table = tables.LB(index);
				if (table.HasNestedSource() || table.HasSource() || NameNormalizer.X(table.GetName()))
				{
					return ClearLimitTarget();
				}

				ResultList<ColumnExpression2> indexedColumns = rows.xi(table);
				if (indexedColumns == null)
				{
					return ClearLimitTarget();
				}

				ColumnInfo2[] keys = cursor.GetCurrent().nn(table.GetCatalog(), table.GetSchema(), table.GetName());
				if (keys.Length == 0)
				{
					return ClearLimitTarget();
				}

				if (CoversKey(keys, indexedColumns))
				{
					// The table also has to be joined on columns that cover its keys.
					bool joinedOnKey = CoversKey(keys, index == 0 ? leftColumns : rightColumns);

					SelectQuery limited = null;
					SelectQuery other = null;
					if (joinedOnKey)
					{
						// index is 0 or 1, so limited is this table and other the opposite one;
						// for index 1, limited is the second table and other the first.
						limited = tables.LB(index % 2);
						other = tables.LB((index + 1) % 2);
					}

					// When the join does not cover the keys, other is null and the target is
					// cleared.
					return SetLimitTarget(limited, other, rowLimit, skipped);
				}

				skipped = true;
			}

			return ClearLimitTarget();
		}

		/// <summary>
		/// Forces a replan when the first unselected filter with children contains complex criteria
		/// on an AbstractTerm, the planner has no parameter for that term, the criteria reports
		/// HasAllValues for the Where clauses, and its operand maps through the row source for some
		/// table. It returns early with fewer than the required tables or without a row source.
		/// </summary>
		public void ValidateOrderColumns(ResultList<SelectQuery> tables, ResultList<ITreeNode> conditions)
		{
			if (tables.ra() < 2)
			{
				return;
			}

			RowSource2 rows = rowIndex.I();
			if (rows == null)
			{
				return;
			}

			FilterPredicate2 criteria = null;
			RowEnumerator<ITreeNode> conditionEnumerator = conditions.c();
			using (conditionEnumerator as IDisposable)
			{
				while (conditionEnumerator.MoveNext())
				{
					ITreeNode condition = conditionEnumerator.Current;
					if (condition.IsSelected() || !condition.HasChildren())
					{
						continue;
					}

					// Only the first eligible condition is searched.
					criteria = FindComplexCriteria(condition);
					break;
				}
			}

			if (criteria == null || !(criteria.GetSourceA() is AbstractTerm))
			{
				return;
			}

			AbstractTerm term = (AbstractTerm)criteria.GetSourceA();

			bool notPushed = !criteria.HasAllValues(this.planner.GetClauses(ContextKey.Where));
			if (!(this.planner.GetParameter((IResultHolder)term) == null && !notPushed))
			{
				return;
			}

			for (int index = 0; index < tables.ra(); index++)
			{
				SelectQuery table = tables.LB(index);
				ILeafNode operand = criteria.I();

				if (!(operand is ColumnExpression2))
				{
					continue;
				}

				ColumnExpression2 mapped = rows.F((ColumnExpression2)operand, table);
				if (mapped == null)
				{
					continue;
				}

				// The operand is the same for every table, so the first table it maps to throws.
				throw new ModificationException(ModificationException.ModificationErrorKind.Replan, new NodePair(cursor.Push(false), term));
			}
		}

		/// <summary>
		/// Depth-first search through AND nodes only, left side first, for a FilterPredicate2 with
		/// complex criteria; any other node gives null.
		/// </summary>
		private FilterPredicate2 FindComplexCriteria(ITreeNode condition)
		{
			if (condition is FilterPredicate2)
			{
				if (((FilterPredicate2)condition).IsComplexCriteria())
				{
					return (FilterPredicate2)condition;
				}
			}
			else if (condition is LogicalNode)
			{
				LogicalNode logical = (LogicalNode)condition;
				if (logical.l() == LogicalOperator.AND)
				{
					FilterPredicate2 found = FindComplexCriteria(logical.I());
					if (found != null)
					{
						return found;
					}

					return FindComplexCriteria(logical.S());
				}
			}

			return null;
		}

		/// <summary>
		/// Result of BuildSql: the statements, whether any table's criteria was disjunctive, and
		/// the offset emitted in the SQL, or -1 when no OFFSET was emitted.
		/// </summary>
		public sealed class PushdownResult
		{
			private string[] statements;
			private bool partial;
			private int offset;

			public PushdownResult(string[] statements, bool partial, int offset)
			{
				this.statements = statements;
				this.partial = partial;
				this.offset = offset;
			}

			public string[] GetStatements()
			{
				return statements;
			}

			public bool IsPartial()
			{
				return partial;
			}

			public int GetOffset()
			{
				return offset;
			}
		}
	}
}

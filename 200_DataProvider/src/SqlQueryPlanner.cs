/*
 * Turns query filter expressions into per-table SQL text (a WHERE clause, an optional ORDER BY,
 * and LIMIT/OFFSET when paging can run at the source) and tracks join constraints and value
 * intervals across the joined tables. BuildTextFilters and BuildPagedStatements run
 * CollectFilters, which classifies each expression, builds a PivotFilterSet per table through
 * BuildFilterSet and IsSupported, decides whether paging can be pushed down, and then adds IS NOT
 * NULL filters from the join constraints that CollectJoinConditions indexes. Initialize fills the
 * interval map and creates the propagator; TryGetCursorHint and ValidateJoinPlan read that
 * propagator without a null check, so Initialize must run before them. The filter sets, raw
 * clauses and cursor state are instance fields shared between these calls.
 */
using System;
using System.Collections.Generic;
namespace DataProvider
{
	internal class SqlQueryPlanner
	{
		/// <summary>
		/// Limit actually emitted. CollectFilters sets it to -1 (no limit) when paging cannot be
		/// pushed down, otherwise back to requestedLimit.
		/// </summary>
		private int currentLimit;

		/// <summary>
		/// Limit passed to the constructor; it is never changed afterwards, so CollectFilters can
		/// restore currentLimit from it.
		/// </summary>
		private int requestedLimit;

		/// <summary>
		/// Offset actually emitted; follows the same -1 / restore rule as currentLimit.
		/// </summary>
		private int currentOffset;

		private int requestedOffset;

		private PlanBuilder planBuilder;

		private ICompilationContext context;

		private CriteriaPropagator propagator;

		/// <summary>
		/// Built lazily by the first CollectJoinConditions call that finds join conditions, then
		/// reused unchanged by later calls.
		/// </summary>
		private SqlQueryPlanner.ConstraintIndex constraintIndex;

		/// <summary>
		/// Tables reached along the join chain before any left or full join; a right or full join
		/// clears it. Passed to BuildPredicate.
		/// </summary>
		private HashSet<QualifiedName> joinedTables;

		/// <summary>
		/// Table chosen by SetCursor; IsCursorTable also requires a raw clause registered for it.
		/// </summary>
		private QualifiedName cursorTable;

		/// <summary>
		/// Zero whenever no cursor table is set.
		/// </summary>
		private int cursorLimit;

		/// <summary>
		/// Filled by Initialize through AddIntervals, read by GetPlan and handed to the propagator
		/// when it is created.
		/// </summary>
		private IntervalMap intervalMap = new IntervalMap();

		/// <summary>
		/// Makes Initialize run only once per instance.
		/// </summary>
		private bool initialized = false;

		/// <summary>
		/// Per-table filter sets from the latest BuildTextFilters call; cleared at the start of
		/// each call and read by BuildPagedStatements and HasFilter.
		/// </summary>
		private ConnectionProperties<QualifiedName, PivotFilterSet> filterSets = new ConnectionProperties<QualifiedName, PivotFilterSet>();

		private ConnectionProperties<QualifiedName, string> rawClauses = new ConnectionProperties<QualifiedName, string>();

		public SqlQueryPlanner(int limit, int offset, ICompilationContext context)
		{
			currentLimit = (requestedLimit = limit);
			currentOffset = (requestedOffset = offset);
			this.context = context;
			// The plan builder is cached here, but CollectJoinConditions and TryGetCursorHint also
			// call context.GetTypes() directly.
			planBuilder = context.GetTypes();
		}

		private bool IsEquality(ComparisonKind kind)
		{
			return kind.Equals(ComparisonKind.Equal);
		}

		private bool IsAnd(CompareOperator op)
		{
			return op.Equals(CompareOperator.And);
		}

		/// <summary>
		/// True when there is at most one table, or when every table either has no join condition
		/// or has an inner one. A single left, right or full join turns equivalences off; for
		/// tables A and B where B is left-joined this returns false.
		/// </summary>
		private bool CanUseEquivalences(RecordList2<QualifiedName> tables)
		{
			if (tables.Length() <= 1)
			{
				return true;
			}
			using (ItemEnumerator<QualifiedName> enumerator = tables.CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					QualifiedName table = enumerator.Current;
					bool innerOrUnjoined = !table.HasCondition() || table.GetCondition().GetKind() == ColumnKind.Inner;
					if (!innerOrUnjoined)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Walks the expressions in order and sorts them by kind: join conditions, ordering
		/// (static) expressions and constant filters. Filter sets per table go into filters and
		/// ORDER BY text goes into textFilters. pushDownPaging starts true only for a single table,
		/// and any expression that cannot be pushed down completely clears it. At the end the
		/// current limit and offset are set from that flag, then null-rejection filters are merged
		/// in.
		/// </summary>
		private void CollectFilters(RecordList2<IExpression> expressions, RecordList2<QualifiedName> tables, ConnectionProperties<QualifiedName, PivotFilterSet> filters, ConnectionProperties<QualifiedName, string> textFilters, bool strict)
		{
			IdentifierFormatter formatter = IdentifierFormatter.GetInstance();
			bool simpleMode = this.planBuilder != null && this.planBuilder.GetMode() == PlanKind.Simple;
			bool singleTable = tables.Length() == 1;
			// Example: one table in simple mode starts as true; two tables always start as false,
			// so paging is never pushed down for joins.
			bool pushDownPaging = singleTable && (simpleMode || this.IsCursorTable(tables.GetAt(0)));
			bool alwaysFalse = false;
			// Join conditions are gathered before the loop because the loop can remove expressions
			// from the list while it walks it.
			RecordList2<IEntrySet> joinConditions = this.CollectJoinConditions(expressions);
			for (int index = 0; index < expressions.Length(); index++)
			{
				IExpression expression = expressions.GetAt(index);
				// For a join condition, paging survives only when the first table is the
				// registered cursor table.
				if (expression.IsReturn())
				{
					pushDownPaging = (pushDownPaging && this.IsCursorTable(tables.GetAt(0)));
				}
				else if (expression.IsSimple() || expression.IsNullable() || expression.IsAssignment())
				{
					pushDownPaging = false;
				}
				else if (expression.IsStatic())
				{
					string orderBy = null;
					// ORDER BY text is attempted only for a single table in simple mode, and only
					// until some constant filter has simplified to always-false.
					if (singleTable && simpleMode && !alwaysFalse)
					{
						using (ItemEnumerator<QualifiedName> enumerator = tables.CreateEnumerator())
						{
							while (enumerator.MoveNext())
							{
								QualifiedName table = enumerator.Current;
								orderBy = this.BuildOrderBy(expression, table, formatter);
								if (orderBy != null)
								{
									textFilters.Put(table, orderBy);
									// The decrement makes the loop visit the same position again,
									// because the next expression shifts into the removed slot.
									expressions.RemoveAt(index--);
								}
							}
						}
					}
					// An ordering expression that produced no ORDER BY text (including one that
					// was never tried) stops paging.
					pushDownPaging = (pushDownPaging && orderBy != null);
				}
				else if (expression.IsConstant())
				{
					bool hasBacking = this.planBuilder.HasBacking();
					if (!hasBacking)
					{
						pushDownPaging = false;
					}
					bool useEquivalences = this.CanUseEquivalences(tables);
					// Equivalences are used only after Initialize has created the propagator and
					// only when CanUseEquivalences allows it for these joins.
					ColumnEquivalences equivalences = (this.propagator == null || !useEquivalences) ? null : this.propagator.GetEquivalences();
					using (ItemEnumerator<QualifiedName> enumerator = tables.CreateEnumerator())
					{
						while (enumerator.MoveNext())
						{
							QualifiedName table = enumerator.Current;
							// Columns reported as unsupported are collected per table but not used
							// after the call.
							FieldSet unsupported = new FieldSet();
							PivotFilterSet filterSet = this.BuildFilterSet(expression, table, equivalences, unsupported, strict, false);
							if (filterSet != null)
							{
								filterSet.Simplify();
								// Sets alwaysFalse, which only stops later ORDER BY attempts. The
								// branches below decide what is stored and whether paging stays
								// possible.
								if (filterSet.IsAlwaysFalse())
								{
									alwaysFalse = true;
								}
								// An always-true set is stored only when the plan builder has
								// backing; an unknown set is always stored; any other result is
								// not stored and stops paging.
								if (filterSet.IsAlwaysTrue())
								{
									if (hasBacking)
									{
										filters.Put(table, filterSet);
									}
								}
								else if (filterSet.IsUnknown())
								{
									filters.Put(table, filterSet);
								}
								else
								{
									pushDownPaging = false;
								}
							}
							else
							{
								pushDownPaging = false;
							}
						}
					}
				}
			}
			// -1 means no LIMIT or OFFSET; BuildPagedStatements emits LIMIT only for a value of 0
			// or more and OFFSET only above zero.
			if (!pushDownPaging)
			{
				this.currentLimit = -1;
				this.currentOffset = -1;
			}
			else
			{
				this.currentLimit = this.requestedLimit;
				this.currentOffset = this.requestedOffset;
			}
			// Runs after the loop so the IS NOT NULL filters merge into the filter sets built
			// above.
			this.AddNullRejections(joinConditions, tables, filters, formatter);
		}

		/// <summary>
		/// Returns the join-condition expressions as IEntrySet, or null when there are none. The
		/// first call that finds any also walks the join chain from the root table to fill
		/// joinedTables and constraintIndex; later calls return the list without rebuilding.
		/// </summary>
		private RecordList2<IEntrySet> CollectJoinConditions(RecordList2<IExpression> expressions)
		{
			RecordList2<IEntrySet> conditions = null;
			for (int index = 0; index < expressions.Length(); index++)
			{
				IExpression expression = expressions.GetAt(index);
				if (expression.IsReturn())
				{
					if (conditions == null)
					{
						conditions = new RecordList2<IEntrySet>();
					}
					conditions.Add((IEntrySet)expression);
				}
			}
			if (conditions == null)
			{
				return null;
			}
			if (this.constraintIndex != null)
			{
				return conditions;
			}
			this.constraintIndex = new SqlQueryPlanner.ConstraintIndex();
			this.joinedTables = new HashSet<QualifiedName>();
			QualifiedName table = this.context.GetTypes().GetRoot().GetTable();
			this.joinedTables.Add(table);
			RecordList2<QualifiedName> visited = new RecordList2<QualifiedName>();
			bool leftJoined = false;
			bool fullJoined = false;
			// Each table's join condition points to the next table. visited holds the tables
			// before the current join, so SplitColumns can tell outer columns from inner ones.
			while (table.HasCondition())
			{
				visited.Add(table);
				Projection join = table.GetCondition();
				ColumnKind kind = join.GetKind();
				// Example: root A inner-joins B, and B left-joins C, gives joinedTables {A, B},
				// because after a left join no further tables are added. For A right-joining B,
				// the set is cleared and then B is added, giving {B}.
				if (kind == ColumnKind.Right)
				{
					this.joinedTables.Clear();
				}
				else if (kind == ColumnKind.Full)
				{
					fullJoined = true;
					this.joinedTables.Clear();
				}
				else if (kind == ColumnKind.Left)
				{
					leftJoined = true;
				}
				table = join.GetTable();
				if (!(leftJoined || fullJoined))
				{
					this.joinedTables.Add(table);
				}
				IEntrySet condition = null;
				using (ItemEnumerator<IEntrySet> enumerator = conditions.CreateEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IEntrySet candidate = enumerator.Current;
						// Matches the join to its condition by reference identity with the
						// condition's source projection.
						if ((object)join == (object)candidate.GetSource())
						{
							condition = candidate;
							break;
						}
					}
				}
				if (condition != null)
				{
					RecordList2<ITypeNode> outerColumns = new RecordList2<ITypeNode>();
					RecordList2<ITypeNode> innerColumns = new RecordList2<ITypeNode>();
					this.SplitColumns(condition, outerColumns, visited, innerColumns, table);
					using (ItemEnumerator<ITypeNode> enumerator = outerColumns.CreateEnumerator())
					{
						while (enumerator.MoveNext())
						{
							ITypeNode column = enumerator.Current;
							// For the four join kinds, outer columns are marked required only for
							// Left and keep the existing condition for Left and Full. So an inner
							// join stores the condition, and a right join marks outer columns as
							// pending.
							this.constraintIndex.AddConstraint(column, kind != ColumnKind.Inner && kind != ColumnKind.Full && kind != ColumnKind.Right, kind != ColumnKind.Inner && kind != ColumnKind.Right, condition);
						}
					}
					using (ItemEnumerator<ITypeNode> enumerator = innerColumns.CreateEnumerator())
					{
						while (enumerator.MoveNext())
						{
							ITypeNode column = enumerator.Current;
							// Mirror of the outer rule: inner columns are required only for Right
							// and keep the existing condition for Right and Full, so a left join
							// leaves the inner side's columns pending.
							this.constraintIndex.AddConstraint(column, kind != ColumnKind.Inner && kind != ColumnKind.Full && kind != ColumnKind.Left, kind != ColumnKind.Inner && kind != ColumnKind.Left, condition);
						}
					}
				}
			}
			return conditions;
		}

		/// <summary>
		/// For every table, looks at each join condition that is an AND tree of null-rejecting
		/// comparisons and at each of its pending, non-literal columns owned by that table. With a
		/// single table, it first tries to push the condition itself as a join filter. Otherwise,
		/// when the options are recursive, it adds a "column IS NOT NULL" filter for that table.
		/// </summary>
		private void AddNullRejections(RecordList2<IEntrySet> conditions, RecordList2<QualifiedName> tables, ConnectionProperties<QualifiedName, PivotFilterSet> filters, IdentifierFormatter formatter)
		{
			if (conditions == null || conditions.Length() == 0)
			{
				return;
			}
			// A non-null conditions list means CollectJoinConditions has already built
			// constraintIndex, so this dereference relies on that order of calls.
			if (this.constraintIndex.GetCount() == 0)
			{
				return;
			}
			SqlBuilder builder = new SqlBuilder();
			using (ItemEnumerator<QualifiedName> tableEnumerator = tables.CreateEnumerator())
			{
				while (tableEnumerator.MoveNext())
				{
					QualifiedName table = tableEnumerator.Current;
					PivotFilterSet combined = null;
					using (ItemEnumerator<IEntrySet> conditionEnumerator = conditions.CreateEnumerator())
					{
						while (conditionEnumerator.MoveNext())
						{
							IEntrySet condition = conditionEnumerator.Current;
							RecordList2<ITypeNode> columns = new RecordList2<ITypeNode>();
							// The column list is new for each condition, so columns gathered
							// before a failed check are dropped.
							if (!this.CollectNullRejectingColumns((IExpression)condition, columns))
							{
								continue;
							}
							using (ItemEnumerator<ITypeNode> columnEnumerator = columns.CreateEnumerator())
							{
								while (columnEnumerator.MoveNext())
								{
									ITypeNode column = columnEnumerator.Current;
									if (!this.constraintIndex.IsPending(column))
									{
										continue;
									}
									QualifiedName owner = column.GetOwner();
									if (!StringHelper2.EqualsIgnoreCase(table.GetAlias(), owner.GetAlias()))
									{
										continue;
									}
									if (tables.Length() == 1 && this.constraintIndex.MatchesCondition(column, condition))
									{
										// After one pushed condition has been accepted for this
										// table, later matching columns are skipped, and they get
										// no IS NOT NULL filter either.
										if (combined != null)
										{
											continue;
										}
										FieldSet unsupported = new FieldSet();
										PivotFilterSet filterSet = this.BuildFilterSet((IExpression)condition, table, (ColumnEquivalences)null, unsupported, false, true);
										if (filterSet != null)
										{
											filterSet.Simplify();
											// An accepted set becomes the table's combined filter,
											// merged after all conditions are scanned; a set that
											// is rejected or missing falls through to the IS NOT
											// NULL path.
											if (filterSet.IsAlwaysTrue() || filterSet.IsUnknown())
											{
												combined = ((combined == null) ? filterSet : combined.Combine(filterSet, this.context));
												continue;
											}
										}
									}
									if (!this.context.GetOptions().IsRecursive())
									{
										continue;
									}
									// The NULL literal is prepared against the context before it
									// becomes the right operand of the IsNot correlation pair.
									AliasedOperator nullValue = new AliasedOperator(new ValueExpression(SqlValue.GetNullValue()), (IExpression)null, (string)null);
									nullValue.Prepare(this.context);
									// The builder is reused for every column, so it is cleared
									// first.
									builder.SetLength(0);
									builder.Append(formatter.Quote(column.GetColumnPath()));
									builder.Append(" IS NOT NULL");
									PivotFilterSet notNull = new PivotFilterSet(true, builder.ToString(), (bool?)null, ComparisonFilter.BuildCorrelationPair(column.AsColumn(), nullValue, null, this.context, ComparisonKind.IsNot), true);
									this.MergeFilter(table, notNull, filters);
								}
							}
						}
					}
					this.MergeFilter(table, combined, filters);
				}
			}
		}

		/// <summary>
		/// Combines filter with any set already stored for the table. If the simplified result is
		/// neither always-true nor unknown, the table's entry is removed, which also drops the
		/// filter that was there before. A null filter changes nothing.
		/// </summary>
		private void MergeFilter(QualifiedName table, PivotFilterSet filter, ConnectionProperties<QualifiedName, PivotFilterSet> filters)
		{
			if (filter == null)
			{
				return;
			}
			PivotFilterSet merged;
			if (filters.ContainsKey(table))
			{
				merged = filters.Get(table).Combine(filter, this.context);
			}
			else
			{
				merged = filter;
			}
			merged.Simplify();
			if (merged.IsAlwaysTrue() || merged.IsUnknown())
			{
				filters.Put(table, merged);
			}
			else
			{
				filters.Remove(table);
			}
		}

		/// <summary>
		/// Returns true only when the tree contains nothing but AND nodes, comparisons using Equal,
		/// the four ordering operators, NotEqual or Like, and other nodes whose children also pass.
		/// Non-literal column nodes are appended to columns. An OR node, any other comparison kind,
		/// or a node with a null subtree fails the whole tree.
		/// </summary>
		private bool CollectNullRejectingColumns(IExpression expression, RecordList2<ITypeNode> columns)
		{
			if (expression is CompoundTerm)
			{
				CompareOperator op = ((CompoundTerm)expression).GetOperator();
				if (!op.Equals(CompareOperator.And))
				{
					return false;
				}
			}
			else if (expression is ComparisonFilter)
			{
				ComparisonKind kind = ((ComparisonFilter)expression).GetOperatorCode();
				bool rejectsNull = kind.Equals(ComparisonKind.Equal) || kind.Equals(ComparisonKind.GreaterOrEqual) || kind.Equals(ComparisonKind.LessThan) || kind.Equals(ComparisonKind.NotEqual) || kind.Equals(ComparisonKind.GreaterThan) || kind.Equals(ComparisonKind.LessOrEqual) || kind.Equals(ComparisonKind.Like);
				if (!rejectsNull)
				{
					return false;
				}
			}
			RecordList2<IBaseNode> children = expression.GetSubtree();
			if (children == null)
			{
				return false;
			}
			using (ItemEnumerator<IBaseNode> enumerator = children.CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IBaseNode child = enumerator.Current;
					if (child is ITypeNode)
					{
						if (!child.IsLiteral())
						{
							columns.Add((ITypeNode)child);
						}
					}
					else if (!this.CollectNullRejectingColumns((IExpression)child, columns))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Recursively sorts the non-literal column references in expression: columns whose owner
		/// alias matches newTable go to innerColumns, and columns owned by any visited table go to
		/// outerColumns. Aliases are compared ignoring case, and columns of any other table are
		/// dropped.
		/// </summary>
		private void SplitColumns(IExpression expression, RecordList2<ITypeNode> outerColumns, RecordList2<QualifiedName> visited, RecordList2<ITypeNode> innerColumns, QualifiedName newTable)
		{
			RecordList2<IBaseNode> children = expression.GetSubtree();
			if (children == null)
			{
				return;
			}
			using (ItemEnumerator<IBaseNode> enumerator = children.CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IBaseNode child = enumerator.Current;
					if (!(child is ITypeNode))
					{
						this.SplitColumns(child, outerColumns, visited, innerColumns, newTable);
						continue;
					}
					if (child.IsLiteral())
					{
						continue;
					}
					QualifiedName owner = ((ITypeNode)child).GetOwner();
					if (StringHelper2.EqualsIgnoreCase(newTable.GetAlias(), owner.GetAlias()))
					{
						innerColumns.Add((ITypeNode)child);
						continue;
					}
					using (ItemEnumerator<QualifiedName> tableEnumerator = visited.CreateEnumerator())
					{
						while (tableEnumerator.MoveNext())
						{
							QualifiedName table = tableEnumerator.Current;
							if (StringHelper2.EqualsIgnoreCase(table.GetAlias(), owner.GetAlias()))
							{
								outerColumns.Add((ITypeNode)child);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the ORDER BY fragment with a leading space, because BuildPagedStatements appends
		/// it directly after the WHERE text. Returns null unless the plan is complete, the
		/// expression is a WindowOperator supported under the OrderBy list, and it has at least one
		/// order item.
		/// </summary>
		private string BuildOrderBy(IExpression expression, QualifiedName table, IdentifierFormatter formatter)
		{
			if (!this.planBuilder.IsComplete())
			{
				return null;
			}
			if (!(expression is WindowOperator))
			{
				return null;
			}
			if (!this.IsSupported(expression, table, this.GetAllowed(ArgumentKind.OrderBy), null, null, null))
			{
				return null;
			}
			ItemList2<AliasedExpression> orderItems = ((WindowOperator)expression).GetOrderItems();
			if (orderItems == null || orderItems.GetCount() == 0)
			{
				return null;
			}
			SqlBuilder builder = new SqlBuilder();
			builder.Append(" ORDER BY ").Append(formatter.FormatOrderList(orderItems));
			return builder.ToString();
		}

		/// <summary>
		/// Builds the filter set for one table recursively. Comparisons become predicates; for AND
		/// or OR nodes both sides must succeed, with AND combined through Combine and anything else
		/// through Intersect; a NOT node applies CombineAll to its operand. Any other node type, or
		/// a failed side, gives null, which callers treat as not pushable.
		/// </summary>
		private PivotFilterSet BuildFilterSet(IExpression expression, QualifiedName table, ColumnEquivalences equivalences, FieldSet unsupported, bool strict, bool forJoin)
		{
			if (expression is ComparisonFilter)
			{
				// A correlation map exists only when equivalences are given, so IsSupported can
				// record partner columns from other tables.
				CorrelationMap correlations = (equivalences == null) ? null : new CorrelationMap();
				// Join filters are checked against the Join argument list and ordinary filters
				// against the Where list; BuildPredicate receives the result rather than being
				// skipped.
				bool supported = this.IsSupported(expression, table, forJoin ? this.GetAllowed(ArgumentKind.Join) : this.GetAllowed(ArgumentKind.Where), equivalences, correlations, unsupported);
				return ((ComparisonFilter)expression).BuildPredicate(this.planBuilder, supported, table, correlations, unsupported, this.context, strict, this.joinedTables);
			}
			if (expression is CompoundTerm)
			{
				CompoundTerm term = (CompoundTerm)expression;
				PivotFilterSet left = this.BuildFilterSet(term.GetLeft(), table, equivalences, unsupported, strict, forJoin);
				if (left == null)
				{
					return null;
				}
				PivotFilterSet right = this.BuildFilterSet(term.GetRight(), table, equivalences, unsupported, strict, forJoin);
				if (right == null)
				{
					return null;
				}
				return (term.GetOperator() == CompareOperator.And) ? left.Combine(right, this.context) : left.Intersect(right);
			}
			if (expression is NotFilter)
			{
				NotFilter notFilter = (NotFilter)expression;
				PivotFilterSet inner = this.BuildFilterSet((IExpression)notFilter.GetSubtree().GetAt(0), table, equivalences, unsupported, strict, forJoin);
				if (inner == null)
				{
					return null;
				}
				return inner.CombineAll(this.context);
			}
			return null;
		}

		private RecordList2<object> GetAllowed(ArgumentKind kind)
		{
			return this.planBuilder.GetList(kind);
		}

		/// <summary>
		/// Checks that expression and all its descendants appear in the allowed list and refer only
		/// to literals or to columns of table. When correlations or unsupported are given, every
		/// child is still visited after a failure, so all unsupported leaves are recorded and all
		/// partners collected; with both null it stops at the first failure.
		/// </summary>
		private bool IsSupported(IExpression expression, QualifiedName table, RecordList2<object> allowed, ColumnEquivalences equivalences, CorrelationMap correlations, FieldSet unsupported)
		{
			if (!((IMatchable)expression).MatchesAny(allowed))
			{
				// A cache leaf node is recorded as unsupported only when a set is supplied;
				// otherwise the correlations gathered so far are discarded.
				if (expression is CacheLeafNode && unsupported != null)
				{
					unsupported.Add(expression);
				}
				else if (correlations != null)
				{
					correlations.Clear();
				}
				return false;
			}
			RecordList2<IBaseNode> children = expression.GetSubtree();
			if (children != null)
			{
				bool allSupported = true;
				using (ItemEnumerator<IBaseNode> enumerator = children.CreateEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IBaseNode child = enumerator.Current;
						if (!this.IsSupported(child, table, allowed, equivalences, correlations, unsupported))
						{
							if (correlations == null && unsupported == null)
							{
								return false;
							}
							allSupported = false;
						}
					}
				}
				return allSupported;
			}
			if (expression.IsLiteral())
			{
				return true;
			}
			if (!(expression is ITypeNode))
			{
				if (correlations != null)
				{
					correlations.Clear();
				}
				return false;
			}
			ITypeNode column = (ITypeNode)expression;
			if (StringHelper2.EqualsIgnoreCase(column.GetOwner().GetAlias(), table.GetAlias()))
			{
				return true;
			}
			if (equivalences == null)
			{
				return false;
			}
			// A column from another table is still unsupported, but its equivalent column in table
			// is recorded. On the BuildFilterSet path, correlations is non-null whenever
			// equivalences is non-null.
			ITypeNode partner = equivalences.FindPartner(column, table);
			if (partner != null)
			{
				correlations.Put22(column, partner);
			}
			return false;
		}

		/// <summary>
		/// Builds value intervals for table from a comparison or an AND/OR tree; any other node
		/// gives null. For OR, the boundary mode is raised to at least Partial under
		/// BoundaryMode.CompareTo. Example: Full under OR stays Full if it compares at or above
		/// Partial, otherwise it becomes Partial. AND results go through Merge, others through
		/// MergeWithRange.
		/// </summary>
		private IntervalSet BuildIntervals(IExpression expression, QualifiedName table, RecordList2<QualifiedName> visited, bool hasSource, bool innerJoin, BoundaryMode mode, MetadataCache2 cache)
		{
			if (expression is ComparisonFilter)
			{
				return this.BuildComparisonIntervals((ComparisonFilter)expression, table, visited, hasSource, innerJoin, mode);
			}
			if (expression is CompoundTerm)
			{
				CompoundTerm term = (CompoundTerm)expression;
				BoundaryMode effectiveMode = mode;
				if (!this.IsAnd(term.GetOperator()))
				{
					effectiveMode = BoundaryMode.Partial;
					if (effectiveMode.CompareTo(mode) <= 0)
					{
						effectiveMode = mode;
					}
				}
				IntervalSet left = this.BuildIntervals(term.GetLeft(), table, visited, hasSource, innerJoin, effectiveMode, cache);
				IntervalSet right = this.BuildIntervals(term.GetRight(), table, visited, hasSource, innerJoin, effectiveMode, cache);
				return (term.GetOperator() == CompareOperator.And) ? IntervalMap.Merge(left, right, effectiveMode, cache) : IntervalMap.MergeWithRange(left, right, effectiveMode, cache);
			}
			return null;
		}

		/// <summary>
		/// Turns one comparison into an interval on the column of table, bounded by fragments built
		/// from operands of already-visited tables. Both a column of this table and at least one
		/// fragment are needed; any operand that is not a non-leaf ITypeNode gives null.
		/// </summary>
		private IntervalSet BuildComparisonIntervals(ComparisonFilter comparison, QualifiedName table, RecordList2<QualifiedName> visited, bool hasSource, bool innerJoin, BoundaryMode parentMode)
		{
			FragmentList fragments = null;
			ITypeNode column = null;
			BoundaryMode mode;
			// A literal operand forces Exact mode, equality keeps the parent's mode, and other
			// operators take the greater of Partial and the parent's mode.
			if (comparison.HasLiteralOperand())
			{
				mode = BoundaryMode.Exact;
			}
			else if (this.IsEquality(comparison.GetOperatorCode()))
			{
				mode = parentMode;
			}
			else
			{
				mode = BoundaryMode.Partial;
				if (mode.CompareTo(parentMode) <= 0)
				{
					mode = parentMode;
				}
			}
			using (ItemEnumerator<IBaseNode> enumerator = comparison.GetSubtree().CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IBaseNode operand = enumerator.Current;
					if (!(operand is ITypeNode))
					{
						return null;
					}
					if (operand.IsLeaf())
					{
						return null;
					}
					if (StringHelper2.EqualsIgnoreCase(((ColumnExprBase)operand).GetOwner().GetAlias(), table.GetAlias()))
					{
						column = (ITypeNode)operand;
					}
					else
					{
						if (!this.RefersOnlyTo(operand, visited))
						{
							return null;
						}
						// On a non-inner join, a Partial bound is made Exact unless the operand is
						// a literal and the comparison uses a strategy. The change carries over to
						// later operands of the same comparison.
						if (mode == BoundaryMode.Partial && hasSource && !innerJoin)
						{
							if (!(operand.IsLiteral() && comparison.UsesStrategy()))
							{
								mode = BoundaryMode.Exact;
							}
						}
						if (fragments == null)
						{
							fragments = new FragmentList();
						}
						// Example: for t.a > u.b with t as table and u already visited, column is
						// t.a and one GreaterThan fragment on u.b is added.
						fragments.Add(new Fragment(new Endpoint((ITypeNode)operand, this.context.GetCache()), comparison.GetOperatorCode(), mode));
					}
				}
			}
			if (column == null || fragments == null)
			{
				return null;
			}
			Endpoint endpoint = new Endpoint(column, this.context.GetCache());
			Disjunction disjunction = new Disjunction(endpoint, fragments);
			return new IntervalSet(endpoint, disjunction, this.context);
		}

		/// <summary>
		/// True when every leaf below expression is a literal or a column whose owner alias matches
		/// one of tables, ignoring case. Any other leaf type gives false, and with an empty table
		/// list any column gives false.
		/// </summary>
		private bool RefersOnlyTo(IExpression expression, RecordList2<QualifiedName> tables)
		{
			RecordList2<IBaseNode> children = expression.GetSubtree();
			if (children == null || children.Length() == 0)
			{
				if (expression.IsLiteral())
				{
					return true;
				}
				if (!(expression is ColumnExprBase))
				{
					return false;
				}
				QualifiedName owner = ((ColumnExprBase)expression).GetOwner();
				using (ItemEnumerator<QualifiedName> enumerator = tables.CreateEnumerator())
				{
					while (enumerator.MoveNext())
					{
						QualifiedName table = enumerator.Current;
						if (StringHelper2.EqualsIgnoreCase(owner.GetAlias(), table.GetAlias()))
						{
							return true;
						}
					}
				}
				return false;
			}
			using (ItemEnumerator<IBaseNode> enumerator = children.CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IBaseNode child = enumerator.Current;
					if (!this.RefersOnlyTo(child, tables))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Processes parent tables first through recursion. It then continues with the table that
		/// the parent's join condition points to, builds that table's intervals, merges them into
		/// the map and marks the table visited.
		/// </summary>
		private void AddIntervals(IEntrySet condition, QualifiedName table, RecordList2<QualifiedName> visited, bool hasSource, bool innerJoin, MetadataCache2 cache)
		{
			if (table.HasParent())
			{
				table = table.GetParent();
				this.AddIntervals(condition, table, visited, hasSource, innerJoin, cache);
				table = table.GetCondition().GetTable();
			}
			IntervalSet intervals = this.BuildIntervals(condition, table, visited, hasSource, innerJoin, BoundaryMode.Full, cache);
			this.intervalMap.AddOrMerge(table, intervals, cache);
			// Order matters: comparisons accept another table's operand only once that table is in
			// visited. With tables A then B, A gets no cross-table bounds and B can be bounded by
			// A's columns.
			visited.Add(table);
		}

		/// <summary>
		/// Runs once; later calls return at once even with different arguments. Each qualifying
		/// condition gets a fresh visited list, so tables are bounded only by tables earlier in the
		/// same walk. The propagator is then created over the finished interval map.
		/// </summary>
		public void Initialize(RecordList2<IExpression> expressions, RecordList2<QualifiedName> tables, MetadataCache2 cache)
		{
			if (this.initialized)
			{
				return;
			}
			using (ItemEnumerator<IExpression> enumerator = expressions.CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IExpression expression = enumerator.Current;
					// Only constant, non-assignment IEntrySet expressions that are neither
					// nullable nor static produce intervals.
					if (expression.IsNullable() || expression.IsStatic())
					{
						continue;
					}
					if (!(expression.IsConstant() && !expression.IsAssignment()))
					{
						continue;
					}
					if (!(expression is IEntrySet))
					{
						continue;
					}
					IEntrySet condition = (IEntrySet)expression;
					Projection source = condition.GetSource();
					bool hasSource = source != null;
					bool innerJoin = hasSource && source.GetKind().Equals(ColumnKind.Inner);
					RecordList2<QualifiedName> visited = new RecordList2<QualifiedName>();
					using (ItemEnumerator<QualifiedName> tableEnumerator = tables.CreateEnumerator())
					{
						while (tableEnumerator.MoveNext())
						{
							QualifiedName table = tableEnumerator.Current;
							this.AddIntervals(condition, table, visited, hasSource, innerJoin, cache);
						}
					}
				}
			}
			this.EnsurePropagator(tables, cache);
			this.initialized = true;
		}

		private void EnsurePropagator(RecordList2<QualifiedName> tables, MetadataCache2 cache)
		{
			if (this.propagator == null)
			{
				// The context factory must be an EvdeFenStatement, or the cast throws
				// InvalidCastException.
				this.propagator = new CriteriaPropagator(tables, this.intervalMap, cache, QueryExecModel.FromStatement((EvdeFenStatement)this.context.GetFactory()));
			}
		}

		public IntervalSet GetPlan(QualifiedName table, int index, MetadataCache2 cache)
		{
			// Reads the interval map for table in Full mode; the index is passed through
			// unchanged.
			IntervalSet result = this.intervalMap.Apply(table, index, BoundaryMode.Full, cache);
			return result;
		}

		/// <summary>
		/// Cartesian AND of two clause lists, ordered by the left list first. Two left clauses and
		/// three right clauses give six; an empty list on either side gives an empty result.
		/// </summary>
		private RecordList2<PivotFilterClause> CrossAnd(RecordList2<PivotFilterClause> left, RecordList2<PivotFilterClause> right)
		{
			RecordList2<PivotFilterClause> result = new RecordList2<PivotFilterClause>();
			using (ItemEnumerator<PivotFilterClause> leftEnumerator = left.CreateEnumerator())
			{
				while (leftEnumerator.MoveNext())
				{
					PivotFilterClause leftClause = leftEnumerator.Current;
					using (ItemEnumerator<PivotFilterClause> rightEnumerator = right.CreateEnumerator())
					{
						while (rightEnumerator.MoveNext())
						{
							PivotFilterClause rightClause = rightEnumerator.Current;
							result.Add(leftClause.And(rightClause, this.context));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Rebuilds filterSets and the current limit and offset as a side effect, and returns only
		/// the ORDER BY fragments, keyed by table.
		/// </summary>
		public ConnectionProperties<QualifiedName, string> BuildTextFilters(RecordList2<IExpression> expressions, RecordList2<QualifiedName> tables, bool strict)
		{
			this.filterSets.Clear();
			ConnectionProperties<QualifiedName, string> textFilters = new ConnectionProperties<QualifiedName, string>();
			this.CollectFilters(expressions, tables, this.filterSets, textFilters, strict);
			return textFilters;
		}

		/// <summary>
		/// Produces one statement body per combination of the tables' filter clauses, or a single
		/// body when there are no clauses. Example: table A with clauses a1 and a2 and table B with
		/// b1, b2 and b3 gives six bodies, a1 AND b1 through a2 AND b3. Tables without a filter set
		/// do not multiply the count.
		/// </summary>
		public SqlQueryPlanner.PlannedQuery BuildPagedStatements(RecordList2<IExpression> expressions, RecordList2<QualifiedName> tables, string where, bool strict)
		{
			ConnectionProperties<QualifiedName, string> textFilters = this.BuildTextFilters(expressions, tables, strict);
			RecordList2<PivotFilterClause> clauses = new RecordList2<PivotFilterClause>();
			bool negated = false;
			using (ItemEnumerator<QualifiedName> enumerator = tables.CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					QualifiedName table = enumerator.Current;
					PivotFilterSet filterSet = this.filterSets.ContainsKey(table) ? this.filterSets.Get(table) : null;
					if (filterSet == null)
					{
						continue;
					}
					if (filterSet.IsNegatedFlag())
					{
						negated = true;
					}
					// In strict mode a single unknown filter set aborts planning with no
					// statements and offset -1.
					if (strict && filterSet.IsUnknown())
					{
						return new SqlQueryPlanner.PlannedQuery(new string[0], negated, -1);
					}
					RecordList2<PivotFilterClause> tableClauses = filterSet.GetClauses();
					clauses = ((clauses.Length() > 0) ? this.CrossAnd(clauses, tableClauses) : tableClauses);
				}
			}
			string[] statements = new string[(clauses.Length() > 0) ? clauses.Length() : 1];
			bool allowsEmpty = this.planBuilder.AllowsEmpty(this.currentOffset);
			// OFFSET is emitted separately only for a single statement whose plan builder reports
			// something pending; otherwise the offset is folded into the limit.
			bool separateOffset = statements.Length == 1 && this.planBuilder.HasPending();
			int limit = -1;
			// Example: limit 10 and offset 20 give LIMIT 30 with no OFFSET when folded, or LIMIT
			// 10 OFFSET 20 when separate. Both need AllowsEmpty to pass and the limit to be 0 or
			// more.
			if (this.currentLimit >= 0 && allowsEmpty)
			{
				limit = this.currentLimit;
				if (this.currentOffset > 0 && !separateOffset)
				{
					limit += this.currentOffset;
				}
			}
			int offset = -1;
			if (this.currentOffset > 0 && separateOffset)
			{
				offset = this.currentOffset;
			}
			string orderBy = null;
			// ORDER BY is used only for a single statement and is looked up under the first table;
			// an empty string means none.
			if (statements.Length == 1)
			{
				QualifiedName key = tables.GetAt(0);
				orderBy = (textFilters.ContainsKey(key) ? textFilters.Get(key) : "");
			}
			SqlBuilder builder = new SqlBuilder();
			for (int index = 0; index < statements.Length; index++)
			{
				// With no clauses there is one statement and no clause, so only the caller's where
				// text can appear.
				string clause = (index < clauses.Length()) ? clauses.GetAt(index).GetSql() : null;
				builder.SetLength(0);
				// The clause comes first and the caller's where text is ANDed after it; with
				// neither, the body starts directly with ORDER BY or LIMIT, or is empty.
				if (!StringHelper2.IsNullOrEmpty(where) && !StringHelper2.IsNullOrEmpty(clause))
				{
					builder.Append("WHERE ").Append(clause).Append(" AND ").Append(where);
				}
				else if (!StringHelper2.IsNullOrEmpty(clause))
				{
					builder.Append("WHERE ").Append(clause);
				}
				else if (!StringHelper2.IsNullOrEmpty(where))
				{
					builder.Append("WHERE ").Append(where);
				}
				if (!StringHelper2.IsNullOrEmpty(orderBy))
				{
					builder.Append(orderBy);
				}
				if (limit >= 0)
				{
					builder.Append(" LIMIT ").Append((object)limit);
				}
				if (offset > 0)
				{
					builder.Append(" OFFSET ").Append((object)offset);
				}
				statements[index] = builder.ToString();
			}
			// The negated flag fills PlannedQuery's second argument, read back through
			// IsCacheable. The returned offset is -1 unless OFFSET was emitted separately.
			return new SqlQueryPlanner.PlannedQuery(statements, negated, offset);
		}

		/// <summary>
		/// True only when the table's last filter set is unknown; always-true sets and missing
		/// entries give false.
		/// </summary>
		public bool HasFilter(QualifiedName table)
		{
			PivotFilterSet filterSet = this.filterSets.ContainsKey(table) ? this.filterSets.Get(table) : null;
			bool result = filterSet != null && filterSet.IsUnknown();
			return result;
		}

		/// <summary>
		/// For each column, checks every setting whose GetPassword() value equals the column name,
		/// ignoring case, and takes its AllowBatch value. A false match stops the scan for that
		/// column only, so a later column can set the result back to true. No match gives false.
		/// </summary>
		private bool HasBatchColumn(ConnectionSettings5[] settings, RecordList2<ITypeNode> columns)
		{
			bool result = false;
			using (ItemEnumerator<ITypeNode> enumerator = columns.CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ITypeNode column = enumerator.Current;
					for (int index = 0; index < settings.Length; index++)
					{
						ConnectionSettings5 setting = settings[index];
						if (StringHelper2.EqualsIgnoreCase(column.GetName(), setting.GetPassword()))
						{
							result = setting.AllowBatch();
							if (!result)
							{
								break;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A null kinds list counts as not containing the kind.
		/// </summary>
		private bool ContainsKind(ColumnKind kind, RecordList2<ColumnKind> kinds)
		{
			if (kinds != null)
			{
				using (ItemEnumerator<ColumnKind> enumerator = kinds.CreateEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ColumnKind current = enumerator.Current;
						if (kind == current)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A limit of zero or less clears the cursor; otherwise second becomes the cursor table
		/// with that limit. A key pair is returned only when a cursor was set and the tables were
		/// swapped. Passing a null second clears it as well, because cursorLimit then falls to 0.
		/// </summary>
		private JoinKeyPair SetCursor(QualifiedName first, QualifiedName second, int limit, bool swapped)
		{
			this.cursorTable = ((limit <= 0) ? null : second);
			this.cursorLimit = ((this.cursorTable == null) ? 0 : limit);
			JoinKeyPair result = (this.cursorLimit > 0 && swapped) ? new JoinKeyPair(first, second) : null;
			return result;
		}

		private JoinKeyPair ClearCursor()
		{
			JoinKeyPair result = this.SetCursor(null, null, 0, false);
			return result;
		}

		/// <summary>
		/// Compares by reference, and also requires a raw clause registered for the table.
		/// </summary>
		private bool IsCursorTable(QualifiedName table)
		{
			bool result = (object)this.cursorTable == (object)table && this.rawClauses.ContainsKey(table);
			return result;
		}

		public void SetRawClause(QualifiedName table, string clause)
		{
			// A null clause is ignored, so it never removes an existing entry.
			if (clause != null)
			{
				this.rawClauses.Put(table, clause);
			}
		}

		public bool RemoveRawClause(QualifiedName table)
		{
			if (!this.rawClauses.ContainsKey(table))
			{
				return false;
			}
			this.rawClauses.Remove(table);
			return true;
		}

		public string GetRawClause(QualifiedName table)
		{
			string result = this.rawClauses.ContainsKey(table) ? this.rawClauses.Get(table) : null;
			return result;
		}

		/// <summary>
		/// Example: a forward option offset of 500 with cursorLimit 100 gives 100, with cursorLimit
		/// 0 gives 500, and an offset of 50 gives 50. Without a forward option listing this kind
		/// and a positive offset, the result is cursorLimit (0 when no cursor).
		/// </summary>
		public int GetEffectiveLimit(ColumnKind kind)
		{
			QueryOptions2 options = this.planBuilder.GetFactory();
			bool useOptions = options.IsForward() && this.ContainsKind(kind, options.GetItems()) && options.GetOffset() > 0;
			if (useOptions)
			{
				int value = options.GetOffset();
				return (this.cursorLimit > 0 && value >= this.cursorLimit) ? this.cursorLimit : value;
			}
			return this.cursorLimit;
		}

		/// <summary>
		/// Picks one of exactly two tables, joined by exactly one inner, left or right condition,
		/// to act as a cursor. Options must be nullable or forward, and equivalences must exist.
		/// Each failing check clears the cursor and returns null; an existing cursor is left alone.
		/// </summary>
		internal JoinKeyPair TryGetCursorHint(RecordList2<QualifiedName> tables, RecordList2<IExpression> expressions)
		{
			if (this.cursorTable != null)
			{
				return null;
			}
			QueryOptions2 options = this.planBuilder.GetFactory();
			bool nullable = options.IsNullable();
			bool enabled = nullable || options.IsForward();
			if (!enabled)
			{
				return this.ClearCursor();
			}
			IExpression joinCondition = null;
			using (ItemEnumerator<IExpression> enumerator = expressions.CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IExpression expression = enumerator.Current;
					if (expression.IsReturn())
					{
						if (joinCondition != null)
						{
							return this.ClearCursor();
						}
						joinCondition = expression;
					}
				}
			}
			if (!(joinCondition is IEntrySet))
			{
				return this.ClearCursor();
			}
			ColumnKind kind = ((IEntrySet)joinCondition).GetSource().GetKind();
			if (!(kind == ColumnKind.Inner || kind == ColumnKind.Left || kind == ColumnKind.Right))
			{
				return this.ClearCursor();
			}
			if (tables.Length() != 2)
			{
				return this.ClearCursor();
			}
			ColumnEquivalences equivalences = this.propagator.GetEquivalences();
			if (equivalences == null)
			{
				return this.ClearCursor();
			}
			int limit;
			// Limit example: requested limit 10 and offset 5 give 15 unless something is pending.
			// Without a usable requested limit, a positive forward option offset is used instead.
			if (this.requestedLimit >= 0 && this.context.GetTypes().AllowsEmpty(this.currentOffset))
			{
				limit = this.requestedLimit;
				if (this.requestedOffset > 0 && !this.context.GetTypes().HasPending())
				{
					limit += this.requestedOffset;
				}
			}
			else
			{
				int optionLimit = options.IsForward() ? options.GetOffset() : 0;
				if (optionLimit <= 0)
				{
					return this.ClearCursor();
				}
				limit = optionLimit;
			}
			RecordList2<ITypeNode> outerColumns = new RecordList2<ITypeNode>();
			RecordList2<ITypeNode> innerColumns = new RecordList2<ITypeNode>();
			RecordList2<QualifiedName> firstTables = new RecordList2<QualifiedName>();
			firstTables.Add(tables.GetAt(0));
			// Outer columns are the join condition's columns owned by the first table, and inner
			// columns those owned by the second table.
			this.SplitColumns(joinCondition, outerColumns, firstTables, innerColumns, tables.GetAt(1));
			bool swapped = false;
			// The second table is tried first. If its equivalent columns have no batch setting,
			// swapped is set and the first table is tried.
			for (int index = 1; index >= 0; index--)
			{
				QualifiedName table = tables.GetAt(index);
				bool plainTable = !table.HasSource() && !table.HasOptions() && !SqlTypeMapper.IsHashPrefixed(table.GetName());
				if (!plainTable)
				{
					return this.ClearCursor();
				}
				RecordList2<ITypeNode> columns = equivalences.SelectBySource(table);
				if (columns == null)
				{
					return this.ClearCursor();
				}
				ConnectionSettings5[] settings = this.context.GetLogger().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				if (settings.Length == 0)
				{
					return this.ClearCursor();
				}
				if (this.HasBatchColumn(settings, columns))
				{
					bool matched = this.HasBatchColumn(settings, (index == 0) ? outerColumns : innerColumns);
					QualifiedName first = null;
					QualifiedName second = null;
					if (matched)
					{
						// first is the table that passed and second is the other one, which
						// becomes the cursor table. Example: index 0 passing after index 1 failed
						// gives cursor tables[1] and returns the pair (tables[0], tables[1]).
						first = tables.GetAt(index % 2);
						second = tables.GetAt((index + 1) % 2);
					}
					return this.SetCursor(first, second, limit, swapped);
				}
				swapped = true;
			}
			return this.ClearCursor();
		}

		/// <summary>
		/// Looks at the first constant expression that is not a join condition and finds an
		/// AND-reachable comparison with a literal operand. If that comparison's condition is a
		/// join node with no cached entry and the comparison matches the Where list, it throws when
		/// its first operand has an equivalent column in any table.
		/// </summary>
		public void ValidateJoinPlan(RecordList2<QualifiedName> tables, RecordList2<IExpression> expressions)
		{
			if (tables.Length() < 2)
			{
				return;
			}
			ColumnEquivalences equivalences = this.propagator.GetEquivalences();
			if (equivalences == null)
			{
				return;
			}
			ComparisonFilter comparison = null;
			using (ItemEnumerator<IExpression> enumerator = expressions.CreateEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IExpression expression = enumerator.Current;
					if (expression.IsReturn() || !expression.IsConstant())
					{
						continue;
					}
					comparison = this.FindLiteralComparison(expression);
					// Only the first such expression is searched, even when it holds no literal
					// comparison.
					break;
				}
			}
			if (comparison == null || !(comparison.GetCondition() is IJoinNode))
			{
				return;
			}
			IJoinNode joinNode = (IJoinNode)comparison.GetCondition();
			bool unsupported = !comparison.MatchesAny(this.planBuilder.GetList(ArgumentKind.Where));
			if (!(this.planBuilder.GetCached((IProvider)joinNode) == null && !unsupported))
			{
				return;
			}
			for (int index = 0; index < tables.Length(); index++)
			{
				QualifiedName table = tables.GetAt(index);
				IBaseNode operand = comparison.GetFirstOperand();
				if (operand is ITypeNode)
				{
					ITypeNode partner = equivalences.FindPartner((ITypeNode)operand, table);
					if (partner != null)
					{
						throw new QueryRewriteException(QueryRewriteException.ErrorKind.UnsupportedJoin, new NodePair(this.context.GetMatcher(false), joinNode));
					}
				}
			}
		}

		/// <summary>
		/// Depth-first search through AND nodes, left side first; OR nodes and other node types are
		/// not searched.
		/// </summary>
		private ComparisonFilter FindLiteralComparison(IExpression expression)
		{
			if (expression is ComparisonFilter)
			{
				if (((ComparisonFilter)expression).HasLiteralOperand())
				{
					return (ComparisonFilter)expression;
				}
			}
			else if (expression is CompoundTerm)
			{
				CompoundTerm term = (CompoundTerm)expression;
				if (term.GetOperator() == CompareOperator.And)
				{
					ComparisonFilter found = this.FindLiteralComparison(term.GetLeft());
					if (found != null)
					{
						return found;
					}
					return this.FindLiteralComparison(term.GetRight());
				}
			}
			return null;
		}

		/// <summary>
		/// Result of BuildPagedStatements: statement bodies beginning with WHERE, ORDER BY or
		/// LIMIT, a flag, and the separate offset, which is -1 when none was emitted.
		/// </summary>
		public sealed class PlannedQuery
		{
			private string[] statements;

			private bool cacheable;

			private int offset;

			public PlannedQuery(string[] statements, bool cacheable, int offset)
			{
				this.statements = statements;
				this.cacheable = cacheable;
				this.offset = offset;
			}

			public string[] GetStatements()
			{
				return this.statements;
			}

			public bool IsCacheable()
			{
				return this.cacheable;
			}

			public int GetOffset()
			{
				return this.offset;
			}
		}

		/// <summary>
		/// Keys entries by the lowercased label and kind, so columns whose labels differ only in
		/// case share one entry.
		/// </summary>
		internal sealed class ConstraintIndex : ConnectionProperties<string, SqlQueryPlanner.ConstraintIndex.ConstraintEntry>
		{
			private string GetKey(ITypeNode column)
			{
				string result = (column.GetLabel() + ":" + column.GetKind()).ToLower();
				return result;
			}

			/// <summary>
			/// The first call for a key creates the entry; later calls merge into it.
			/// </summary>
			public void AddConstraint(ITypeNode column, bool required, bool keepCondition, IEntrySet condition)
			{
				string key = this.GetKey(column);
				if (this.ContainsKey(key))
				{
					this.Get(key).Merge(required, keepCondition, condition);
				}
				else
				{
					this.Put(key, new SqlQueryPlanner.ConstraintIndex.ConstraintEntry(required, keepCondition, condition));
				}
			}

			/// <summary>
			/// A column is pending unless every join that added it marked it required, because
			/// Merge ANDs the flag.
			/// </summary>
			public bool IsPending(ITypeNode column)
			{
				string key = this.GetKey(column);
				bool result = this.ContainsKey(key) && !this.Get(key).IsRequired();
				return result;
			}

			/// <summary>
			/// Compares the stored condition by reference.
			/// </summary>
			public bool MatchesCondition(ITypeNode column, IEntrySet condition)
			{
				string key = this.GetKey(column);
				bool result = this.ContainsKey(key) && this.Get(key).RefersTo(condition);
				return result;
			}

			public ConstraintIndex()
			{
			}

			/// <summary>
			/// required is ANDed across merges. The condition is stored only when keepCondition is
			/// false, so a later non-keep call replaces it and a keep call leaves it unchanged.
			/// </summary>
			internal sealed class ConstraintEntry
			{
				private bool required;

				private IEntrySet condition;

				public ConstraintEntry(bool required, bool keepCondition, IEntrySet condition)
				{
					this.required = required;
					this.SetCondition(keepCondition, condition);
				}

				private void SetCondition(bool keepCondition, IEntrySet condition)
				{
					if (!keepCondition)
					{
						this.condition = condition;
					}
				}

				public void Merge(bool required, bool keepCondition, IEntrySet condition)
				{
					this.required = (this.required && required);
					this.SetCondition(keepCondition, condition);
				}

				public bool IsRequired()
				{
					return this.required;
				}

				public bool RefersTo(IEntrySet condition)
				{
					bool result = (object)this.condition == (object)condition;
					return result;
				}
			}
		}
	}
}

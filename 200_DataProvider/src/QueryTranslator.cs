/*
 * Decides how much of a parsed statement the connected data source can run, and returns a
 * TranslationResult graded Full, Partial or None. SetSchemaProvider loads the Allow flags and the
 * formula mode from the provider's options. Translate or TranslateRequest then, under a lock on
 * the instance, resets the per-call state in TranslateCore and dispatches by statement shape.
 * ValidateStatement walks a select's parts, downgrading the shared result and recording each
 * unsupported piece in failures by ArgumentKind and in unsupportedItems. For some filter
 * predicates it probes whether a native query works and stores a SlicingSpec in columnMappings,
 * and the collections are attached to the result at the end.
 */
using System;

namespace DataProvider
{
	internal class QueryTranslator : ICursorFactory
	{
		public QueryTranslator()
		{
		}
		
		/// <summary>
		/// Each Allow flag stays false until LoadCapabilities sets it from the provider's options,
		/// so with no provider set, or one that is not a ConnectionContext, every feature gated by
		/// these flags is rejected.
		/// </summary>
		protected bool AllowCount;
		
		protected bool AllowAvg;
		
		protected bool AllowMax;
		
		protected bool AllowMin;
		
		protected bool AllowSum;
		
		protected bool AllowCountDistinct;
		
		protected bool AllowStdev;
		
		protected bool AllowStdevp;
		
		protected bool AllowVar;
		
		protected bool AllowVarp;
		
		protected bool AllowLeftJoins;
		
		protected bool AllowRightJoins;
		
		protected bool AllowFullJoins;
		
		protected bool AllowInnerJoins;
		
		protected bool AllowCrossJoins;
		
		protected bool AllowNaturalJoins;
		
		protected bool AllowCommaJoins;
		
		protected bool AllowSubqueries;
		
		protected bool AllowHaving;
		
		protected bool AllowOrderBy;
		
		protected bool AllowGroupBy;
		
		protected bool AllowDistinct;
		
		protected bool AllowLimit;
		
		protected bool AllowOffset;
		
		protected bool AllowNestedTables;
		
		protected bool AllowUnion;
		
		/// <summary>
		/// Set by LoadCapabilities and defaulting to PartialMode; it is compared with PartialMode
		/// and NoFormulaMode to choose how filter conditions are judged.
		/// </summary>
		protected string formulaName;
		
		protected IDatabase schemaProvider;
		
		protected NamedItem request;
		
		protected EvdeFenStatement context;
		
		private TranslationResult result;
		
		public static string FullMode = "Full";
		
		public static string PartialMode = "Partial";
		
		public static string NoFormulaMode = "NoFormula";
		
		/// <summary>
		/// Recorded as the Where failure item in partial formula mode, so the Where entry holds a
		/// non-null item even when no specific node failed.
		/// </summary>
		public static object FailureSentinel = new object();
		
		public static object NullSentinel = new object();
		
		/// <summary>
		/// Stays null until AddUnsupportedItem first runs, so a result can carry null blockers.
		/// </summary>
		protected RecordList2<object> unsupportedItems;
		
		/// <summary>
		/// Stays null until AddColumnMapping first runs; the result receives it even when null.
		/// </summary>
		private ConnectionProperties<object, object> columnMappings;
		
		/// <summary>
		/// A key may map to an empty list, because RecordFailure creates the key even when given a
		/// null item.
		/// </summary>
		protected ConnectionProperties<ArgumentKind, RecordList2<object>> failures = new ConnectionProperties<ArgumentKind, RecordList2<object>>();
		
		/// <summary>
		/// Filled by CollectSubqueries and read by ValidateStatement and TryBuildNativeQuery;
		/// compound branches add to the same list during one call.
		/// </summary>
		protected RecordList2<ComparePredicate> aggregateColumns = new RecordList2<ComparePredicate>();
		
		public virtual ICursorState Translate(EvdeFenStatement statement)
		{
			// The lock serialises calls because context, request, result and the collections are
			// instance fields rewritten on every call; overlapping calls would otherwise mix their
			// state.
			lock (this)
			{
				this.context = statement;
				this.request = statement.GetOptions();
				// Only a ConnectionContext provider has the request passed through
				// ConnectionHelper.FilterUnusedColumns with its extension columns; any other
				// provider translates the options unchanged.
				if (this.schemaProvider is ConnectionContext)
				{
					ConnectionContext connection = (ConnectionContext)this.schemaProvider;
					return this.TranslateCore(ConnectionHelper.FilterUnusedColumns(this.request, connection.GetExtensionColumns()));
				}
				return this.TranslateCore(this.request);
			}
		}
		
		public virtual ICursorState TranslateRequest(NamedItem item)
		{
			// Checked before the lock is taken. A request with neither AsCase nor AsFrom,
			// select-only ones included, is answered None here, and context is not updated on this
			// path.
			bool isSupportedKind = item.GetTarget().AsCase() != null || item.GetTarget().AsFrom() != null;
			if (!isSupportedKind)
			{
				return new TranslationResult(PlanKind.None);
			}
			lock (this)
			{
				this.request = item;
				return this.TranslateCore(this.request);
			}
		}
		
		public void SetSchemaProvider(IDatabase provider)
		{
			this.schemaProvider = provider;
			// Capabilities are read only when a provider is assigned, so this must run before
			// translating; options changed later on the provider take effect only after calling it
			// again.
			this.LoadCapabilities();
		}
		
		public IDatabase GetSchemaProvider()
		{
			return this.schemaProvider;
		}
		
		protected internal virtual ICursorState TranslateSelect(UpdateStatement2 statement)
		{
			// The result starts Full on each call, so the first Partial sticks. An AsCase
			// statement is None only when its table list is null or empty and every column passes
			// HasOnlySupportedExpressions; for example, one listed table gives Partial without
			// looking at the columns.
			if (!this.IsTableListEmpty(statement.GetTables()))
			{
				this.result.SetStatus(PlanKind.Partial);
				return this.result;
			}
			if (!this.HasOnlySupportedExpressions(statement.GetColumns()))
			{
				this.result.SetStatus(PlanKind.Partial);
				return this.result;
			}
			this.result.SetStatus(PlanKind.None);
			return this.result;
		}
		
		protected internal virtual bool IsTableListEmpty(ItemList2<QualifiedName> tables)
		{
			return tables == null || tables.GetCount() == 0;
		}
		
		protected internal virtual bool HasOnlySupportedExpressions(ItemList2<SqlNode> columns)
		{
			ItemListEnumerator<SqlNode> enumerator = columns.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					SqlNode column = enumerator.Current;
					// A column fails only when GL() yields a SourceExpression whose source is a
					// DerivedTable but not an IDefaultNode; any other column shape passes.
					if (column.GL() is SourceExpression)
					{
						if (((SourceExpression)column.GL()).GetSource() is DerivedTable)
						{
							if (!(((SourceExpression)column.GL()).GetSource() is IDefaultNode))
							{
								return false;
							}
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
			return true;
		}
		
		protected internal virtual ICursorState RejectExpression(ParameterNode node)
		{
			// This base version answers None for every AsFrom statement; subclasses can override
			// it.
			this.result.SetStatus(PlanKind.None);
			return this.result;
		}
		
		protected internal virtual ICursorState ValidateStatement(SelectStatement statement)
		{
			// Both branches are validated first into the same result and failure maps, then the
			// union itself is checked, and the compound's own columns and clauses are still
			// checked below.
			if (statement is CompoundSource)
			{
				CompoundSource compound = (CompoundSource)statement;
				this.ValidateStatement(compound.GetLeft());
				this.ValidateStatement(compound.GetRight());
				if (!this.IsUnionSupported(compound))
				{
					this.result.SetStatus(PlanKind.None);
					this.RecordFailure(null, ArgumentKind.Union);
				}
			}
			else if (statement is IDefaultNode)
			{
				// An IDefaultNode statement is None outright; its Source failure is recorded with
				// a null item, which only creates the key.
				this.result.SetStatus(PlanKind.None);
				this.RecordFailure(null, ArgumentKind.Source);
			}
			ItemListEnumerator<SqlNode> columnEnumerator = statement.GetColumns().GetEnumerator();
			try
			{
				while (columnEnumerator.MoveNext())
				{
					SqlNode column = columnEnumerator.Current;
					// Each unsupported select column downgrades the result only to Partial, not
					// None, and is kept as a Select failure.
					if (!this.IsAggregateSupported(column))
					{
						this.result.SetStatus(PlanKind.Partial);
						this.RecordFailure(column, ArgumentKind.Select);
					}
				}
			}
			finally
			{
				if (columnEnumerator != null)
				{
					((IDisposable)columnEnumerator).Dispose();
				}
			}
			// A DerivedTable checks every entry of r(), while any other statement checks only
			// GetSourceTable(); a failing table makes the result None.
			if (statement is DerivedTable)
			{
				ItemListEnumerator<QualifiedName> tableEnumerator = ((DerivedTable)statement).r().GetEnumerator();
				try
				{
					while (tableEnumerator.MoveNext())
					{
						QualifiedName table = tableEnumerator.Current;
						if (!this.IsColumnSupported(table))
						{
							this.result.SetStatus(PlanKind.None);
							this.RecordFailure(table, ArgumentKind.Table);
						}
					}
				}
				finally
				{
					if (tableEnumerator != null)
					{
						((IDisposable)tableEnumerator).Dispose();
					}
				}
			}
			else
			{
				if (!this.IsColumnSupported(statement.GetSourceTable()))
				{
					this.result.SetStatus(PlanKind.None);
					this.RecordFailure(statement.GetSourceTable(), ArgumentKind.Table);
				}
			}
			// Each entry is judged by IsJoinKindSupported, and one unsupported kind makes the
			// whole result None.
			ItemList2<Projection> joins = statement.GetConditions();
			if (joins != null)
			{
				ItemListEnumerator<Projection> joinEnumerator = joins.GetEnumerator();
				try
				{
					while (joinEnumerator.MoveNext())
					{
						Projection join = joinEnumerator.Current;
						if (!this.IsJoinKindSupported(join))
						{
							this.result.SetStatus(PlanKind.None);
							this.RecordFailure(join, ArgumentKind.Join);
						}
					}
				}
				finally
				{
					if (joinEnumerator != null)
					{
						((IDisposable)joinEnumerator).Dispose();
					}
				}
			}
			if (statement is DerivedTable)
			{
				ItemList2<QualifiedName> tables = ((DerivedTable)statement).r();
				// Several tables in a comma list are rejected when comma joins are not allowed.
				if (tables != null && tables.GetCount() > 1 && !this.AllowCommaJoins)
				{
					this.result.SetStatus(PlanKind.None);
					this.RecordFailure(tables, ArgumentKind.Join);
				}
			}
			if (statement.Gy() != null)
			{
				// In partial formula mode the filter is always Partial. IsConditionSupported runs
				// only for the unsupported items it records and its answer is ignored. The
				// ContainsKey test skips the sentinel when Where was already recorded, for example
				// by an earlier compound branch sharing this map.
				if (StringUtil.tA(QueryTranslator.PartialMode, this.formulaName))
				{
					this.result.SetStatus(PlanKind.Partial);
					this.IsConditionSupported(statement.Gy());
					if (!this.failures.ContainsKey((object)ArgumentKind.Where))
					{
						this.RecordFailure(QueryTranslator.FailureSentinel, ArgumentKind.Where);
					}
				}
				else
				{
					// In other modes a failing filter gives Partial and a Where key with no item,
					// which HasBlockedFormula then scans as empty.
					if (!this.IsConditionSupported(statement.Gy()))
					{
						this.result.SetStatus(PlanKind.Partial);
						this.RecordFailure(null, ArgumentKind.Where);
					}
				}
				// Collection runs after the Where failures are recorded, because
				// TryBuildNativeQuery consults them through HasBlockedFormula.
				this.CollectSubqueries(statement.Gy());
				// The loop covers every predicate collected so far in this call, including those
				// from compound branches validated earlier, and TryBuildNativeQuery declines once
				// more than one exists. For example, a UNION with an IN list on each side maps the
				// left one during the left pass, while the right pass sees two and maps none.
				for (int index = 0; index < this.aggregateColumns.Length(); index++)
				{
					ComparePredicate predicate = this.aggregateColumns.GetAt(index);
					// When Gk() gives no table, the table comes from the request target's select,
					// not from the statement being validated.
					QualifiedName table = ((ColumnExpression)predicate.r()).Gk();
					if (table == null)
					{
						table = this.request.GetTarget().AsSelect().GetSourceTable();
					}
					try
					{
						// A null answer or a DetailedException leaves the predicate unmapped
						// without changing the result's state.
						object slicing = this.TryBuildNativeQuery(predicate, table, predicate.B());
						if (slicing != null)
						{
							this.AddColumnMapping(predicate, slicing);
						}
					}
					catch (DetailedException)
					{
					}
				}
			}
			// An unsupported d() only downgrades the result to Partial, and no failure entry is
			// recorded for it.
			if (statement.d())
			{
				if (!this.IsDistinctSupported(statement))
				{
					this.result.SetStatus(PlanKind.Partial);
				}
			}
			if (statement.tD() != null)
			{
				ItemListEnumerator<Expression> groupEnumerator = statement.tD().GetEnumerator();
				try
				{
					while (groupEnumerator.MoveNext())
					{
						Expression grouping = groupEnumerator.Current;
						if (!this.IsGroupBySupported(grouping))
						{
							this.result.SetStatus(PlanKind.Partial);
							this.RecordFailure(grouping, ArgumentKind.GroupBy);
						}
					}
				}
				finally
				{
					if (groupEnumerator != null)
					{
						((IDisposable)groupEnumerator).Dispose();
					}
				}
			}
			// Only a DerivedTable is asked for x(); a failing one gives Partial and a Having key
			// with no item.
			if (statement is DerivedTable && ((DerivedTable)statement).x() != null)
			{
				if (!this.IsHavingSupported(((DerivedTable)statement).x()))
				{
					this.result.SetStatus(PlanKind.Partial);
					this.RecordFailure(null, ArgumentKind.Having);
				}
			}
			if (statement.GetAnnotations() != null)
			{
				ItemListEnumerator<AliasedExpression> orderEnumerator = statement.GetAnnotations().GetEnumerator();
				try
				{
					while (orderEnumerator.MoveNext())
					{
						AliasedExpression ordering = orderEnumerator.Current;
						if (!this.IsOrderBySupported(ordering))
						{
							this.result.SetStatus(PlanKind.Partial);
							this.RecordFailure(ordering, ArgumentKind.OrderBy);
						}
					}
				}
				finally
				{
					if (orderEnumerator != null)
					{
						((IDisposable)orderEnumerator).Dispose();
					}
				}
			}
			if (statement.E() != null)
			{
				if (!this.IsLimitSupported(statement.E()))
				{
					this.result.SetStatus(PlanKind.Partial);
					this.RecordFailure(statement.E(), ArgumentKind.Limit);
				}
			}
			if (statement.W() != null)
			{
				Expression offset = statement.W();
				int offsetValue = -1;
				// Only a literal offset is read. A non-literal offset, or a literal that cannot
				// convert, stays -1, so it is still checked; an offset of 0 never is.
				if (offset.GJ())
				{
					SqlValue value = offset.GM();
					try
					{
						offsetValue = value.ToInt(-1);
					}
					catch (Exception)
					{
					}
				}
				if (offsetValue != 0 && !this.IsOffsetSupported(offset))
				{
					this.result.SetStatus(PlanKind.Partial);
					this.RecordFailure(statement.W(), ArgumentKind.Offset);
				}
			}
			// The hook runs before the final state is read, so an override can still downgrade the
			// result and have blockers attached.
			this.OnStatementValidated(statement);
			// Blockers and failures are attached only for Partial or None, while the column map is
			// attached in every case and may be null.
			if (this.result.GetState() == PlanKind.Partial || this.result.GetState() == PlanKind.None)
			{
				this.result.SetBlockers(this.unsupportedItems);
				this.result.SetFailures(this.failures);
			}
			this.result.SetColumnMap(this.columnMappings);
			return this.result;
		}
		
		protected internal virtual bool IsJoinKindSupported(Projection join)
		{
			bool supported;
			// Any ColumnKind without its own case counts as unsupported.
			switch (join.q())
			{
				case ColumnKind.Left:
				supported = this.AllowLeftJoins;
				break;
				case ColumnKind.Right:
				supported = this.AllowRightJoins;
				break;
				case ColumnKind.Full:
				supported = this.AllowFullJoins;
				break;
				case ColumnKind.Inner:
				supported = this.AllowInnerJoins;
				break;
				case ColumnKind.Cross:
				supported = this.AllowCrossJoins;
				break;
				case ColumnKind.Natural:
				supported = this.AllowNaturalJoins;
				break;
				case ColumnKind.Comma:
				supported = this.AllowCommaJoins;
				break;
				default:
				supported = false;
				break;
			}
			return supported;
		}
		
		protected internal virtual bool IsAggregateSupported(SqlNode node)
		{
			// A function is rejected when q() matches a disallowed aggregate name, when the plan
			// factory cannot resolve it or resolves it to AggregateFunction3, or when a nested
			// FunctionCall argument fails the same test. COUNT and COUNT_BIG share AllowCount, and
			// other argument kinds are not inspected. For example, with AllowSum true, SUM over a
			// nested call passes only if that inner call passes too.
			if (node is FunctionCall)
			{
				string name = node.q();
				if (!this.AllowCount && (StringUtil.tA("COUNT", name) || StringUtil.tA("COUNT_BIG", name)))
				{
					return false;
				}
				if (!this.AllowAvg && StringUtil.tA("AVG", name))
				{
					return false;
				}
				if (!this.AllowMax && StringUtil.tA("MAX", name))
				{
					return false;
				}
				if (!this.AllowMin && StringUtil.tA("MIN", name))
				{
					return false;
				}
				if (!this.AllowSum && StringUtil.tA("SUM", name))
				{
					return false;
				}
				if (!this.AllowCountDistinct && StringUtil.tA("COUNT_DISTINCT", name))
				{
					return false;
				}
				if (!this.AllowStdev && StringUtil.tA("STDEV", name))
				{
					return false;
				}
				if (!this.AllowStdevp && StringUtil.tA("STDEVP", name))
				{
					return false;
				}
				if (!this.AllowVar && StringUtil.tA("VAR", name))
				{
					return false;
				}
				if (!this.AllowVarp && StringUtil.tA("VARP", name))
				{
					return false;
				}
				// Without a provider, or when GetQueryPlan returns null, the resolution test is
				// skipped; an exception from Resolve counts as unresolved.
				if (this.schemaProvider != null)
				{
					INodeFactory factory = this.schemaProvider.GetQueryPlan(this.request.GetTarget().GetNode());
					if (factory != null)
					{
						IDataNode function;
						try
						{
							function = factory.Resolve(node.q(), 2, null);
						}
						catch (Exception)
						{
							function = null;
						}
						if (function == null || function is AggregateFunction3)
						{
							return false;
						}
					}
				}
				ItemListEnumerator<Expression> arguments = ((FunctionCall)node).GP().GetEnumerator();
				try
				{
					while (arguments.MoveNext())
					{
						Expression argument = arguments.Current;
						if (argument is FunctionCall && !this.IsAggregateSupported((SqlNode)argument))
						{
							return false;
						}
					}
				}
				finally
				{
					if (arguments != null)
					{
						((IDisposable)arguments).Dispose();
					}
				}
				return true;
			}
			// Node kinds not listed here are rejected.
			if (node is ColumnItem)
			{
				return this.AllowSubqueries;
			}
			if (node is ColumnExpression)
			{
				return true;
			}
			if (node is ConstantWrapper)
			{
				// A provider that is not a ConnectionContext does not allow constant columns.
				return this.schemaProvider is ConnectionContext && ((ConnectionContext)this.schemaProvider).GetBoolSetting(ConnectionOption.AllowConstantColumns, false);
			}
			return false;
		}
		
		protected internal virtual bool IsColumnSupported(QualifiedName table)
		{
			// A table reference is refused when it nests a source without AllowNestedTables,
			// carries options or ordering, or has a name that SqlTypeMapper.IsEmptyOrDummy flags.
			if (!this.AllowNestedTables && table.HasSource())
			{
				return false;
			}
			if (table.HasOptions())
			{
				return false;
			}
			if (table.HasOrdering())
			{
				return false;
			}
			if (SqlTypeMapper.IsEmptyOrDummy(table.GetName()))
			{
				return false;
			}
			return true;
		}
		
		protected internal virtual bool IsConditionSupported(Expression condition)
		{
			if (condition is BinaryPredicate)
			{
				BinaryPredicate binary = (BinaryPredicate)condition;
				// Both sides are evaluated before they are combined, so unsupported items from the
				// right side are still recorded when the left side has already failed.
				bool leftSupported = this.IsConditionSupported(binary.GetLeft());
				bool rightSupported = this.IsConditionSupported(binary.GetRight());
				return leftSupported && rightSupported;
			}
			if (condition is PredicateWrapper2)
			{
				return this.IsConditionSupported(((PredicateWrapper2)condition).d());
			}
			if (condition is ValuePredicate)
			{
				return this.AllowSubqueries;
			}
			// This test comes before the ComparePredicate one, so a node that is both takes this
			// path. It passes only when subqueries are allowed and either nested tables are
			// allowed or the source table has no source of its own; otherwise the tu() value is
			// recorded as unsupported.
			if (condition is IJoinNode)
			{
				if (this.AllowSubqueries && (this.AllowNestedTables || !((IJoinNode)condition).tu().GetSourceTable().HasSource()))
				{
					return true;
				}
				this.AddUnsupportedItem(((IJoinNode)condition).tu());
				return false;
			}
			if (condition is ComparePredicate)
			{
				// Operands are checked only in NoFormula mode or without subquery support;
				// otherwise a comparison is accepted as it is.
				if (StringUtil.tA(QueryTranslator.NoFormulaMode, this.formulaName) || !this.AllowSubqueries)
				{
					ComparePredicate comparison = (ComparePredicate)condition;
					bool leftSupported = this.IsFunctionSupported(comparison.r());
					bool rightSupported = this.IsFunctionSupported(comparison.C());
					return leftSupported && rightSupported;
				}
			}
			return true;
		}
		
		protected internal virtual bool IsFunctionSupported(Expression expression)
		{
			// Function calls are inspected only in NoFormula mode, where each argument goes back
			// through IsConditionSupported; outside that mode any call passes.
			if (expression is FunctionCall && StringUtil.tA(QueryTranslator.NoFormulaMode, this.formulaName))
			{
				FunctionCall call = (FunctionCall)expression;
				if (this.schemaProvider != null)
				{
					INodeFactory factory = this.schemaProvider.GetQueryPlan(this.request.GetTarget().GetNode());
					if (factory != null)
					{
						IDataNode function = null;
						try
						{
							function = factory.Resolve(call.q(), 2, null);
						}
						catch (Exception)
						{
							function = null;
						}
						if (function == null || function is AggregateFunction3)
						{
							return false;
						}
					}
				}
				ItemListEnumerator<Expression> arguments = call.GP().GetEnumerator();
				try
				{
					while (arguments.MoveNext())
					{
						Expression argument = arguments.Current;
						if (!this.IsConditionSupported(argument))
						{
							return false;
						}
					}
				}
				finally
				{
					if (arguments != null)
					{
						((IDisposable)arguments).Dispose();
					}
				}
				return true;
			}
			if (expression is SourceExpression)
			{
				// The item is recorded here, so callers need not add it again.
				if (!this.AllowSubqueries)
				{
					this.AddUnsupportedItem(expression);
				}
				return this.AllowSubqueries;
			}
			return true;
		}
		
		protected internal virtual void CollectSubqueries(Expression condition)
		{
			if (condition is BinaryPredicate)
			{
				BinaryPredicate binary = (BinaryPredicate)condition;
				this.CollectSubqueries(binary.GetLeft());
				this.CollectSubqueries(binary.GetRight());
			}
			else if (condition is PredicateWrapper2)
			{
				PredicateWrapper2 wrapper = (PredicateWrapper2)condition;
				this.CollectSubqueries(wrapper.d());
			}
			else if (condition is ComparePredicate)
			{
				ComparePredicate comparison = (ComparePredicate)condition;
				// A comparison is collected when it is an IN against an ExpressionGroup or is an
				// IJoinNode, and in both cases r() must be a ColumnExpression. Node kinds other
				// than these three are ignored, so predicates under other wrappers are never
				// reached.
				bool collect = (comparison.d() == ComparisonKind.In && comparison.C() is ExpressionGroup || condition is IJoinNode) && comparison.r() is ColumnExpression;
				if (collect)
				{
					this.aggregateColumns.Add(comparison);
				}
			}
		}
		
		protected internal virtual object TryBuildNativeQuery(ComparePredicate predicate, QualifiedName table, string columnName)
		{
			try
			{
				bool isValueList = predicate.C() is ExpressionGroup;
				// Eligible only when at most one predicate was collected in this call, the
				// provider has no CustomSlicing setting, a value list has at most 10 entries in
				// its q() array, and HasBlockedFormula reports the predicate clean. For example,
				// an IN list of 11 values returns null before any schema lookup.
				bool eligible = this.aggregateColumns.Length() <= 1 && this.schemaProvider.GetSettingValue(ConnectionOption.CustomSlicing) == null && (!isValueList || ((ExpressionGroup)predicate.C()).q().Length <= 10) && this.HasBlockedFormula(predicate);
				if (!eligible)
				{
					return null;
				}
				ColumnInfoCollection columns = ConnectionHelper.CreateTableReader(this.schemaProvider, table.GetCatalog(), table.GetSchema(), table.GetName());
				ConnectionSettings5 column = columns.GetRowByName(columnName);
				if (this.MatchesSchemaColumn(columns, column, columnName))
				{
					DerivedTable probe = QueryTranslator.BuildProbeQuery(table, column);
					if (probe == null)
					{
						return null;
					}
					// The probe select is translated through the provider's own result-set
					// factory, and only a Full answer yields a SlicingSpec: Subquery for an
					// IJoinNode, tested first, and ValueList for a value list.
					ICursorFactory factory = ((IDatabaseEx)this.schemaProvider).GetResultSetFactory();
					ICursorState state = factory.Translate(new QueryHandleBase(this.schemaProvider, new NamedItem(new ParsedStatement((ColumnSchemaRow)probe), 1)));
					if (state.GetState() == PlanKind.Full)
					{
						if (predicate is IJoinNode)
						{
							return new SlicingSpec(SlicingSpec.SlicingMode.Subquery);
						}
						if (isValueList)
						{
							return new SlicingSpec(SlicingSpec.SlicingMode.ValueList);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception in these steps, including a failing cast to IDatabaseEx, is
				// rethrown wrapped in a ParseException.
				throw new ParseException(ex);
			}
			return null;
		}
		
		protected internal virtual bool MatchesSchemaColumn(ColumnInfoCollection columns, ConnectionSettings5 column, string columnName)
		{
			return columns.q(columnName) && (column.AllowBatch() || !StringUtil.vO(column.GetCollation()));
		}
		
		protected internal virtual bool IsHavingSupported(Predicate having)
		{
			if (having == null)
			{
				return true;
			}
			if (!this.AllowHaving)
			{
				return false;
			}
			return this.IsConditionSupported(having);
		}
		
		protected internal virtual bool IsOrderBySupported(AliasedExpression ordering)
		{
			return this.AllowOrderBy;
		}
		
		protected internal virtual bool IsGroupBySupported(Expression grouping)
		{
			return this.AllowGroupBy;
		}
		
		protected internal virtual bool IsDistinctSupported(SelectStatement statement)
		{
			return this.AllowDistinct;
		}
		
		protected internal virtual bool IsLimitSupported(Expression limit)
		{
			return this.AllowLimit;
		}
		
		protected internal virtual bool IsOffsetSupported(Expression offset)
		{
			return this.AllowOffset;
		}
		
		protected internal virtual bool IsUnionSupported(CompoundSource compound)
		{
			return this.AllowUnion;
		}
		
		protected internal virtual bool HasFeature(string feature)
		{
			// Any provider other than a ConnectionContext reports no features, which leaves every
			// Allow flag false.
			if (this.schemaProvider is ConnectionContext)
			{
				return ((ConnectionContext)this.schemaProvider).HasOption(feature);
			}
			return false;
		}
		
		protected internal virtual string[] GetReservedWords()
		{
			return DriverConfig.GetOperators();
		}
		
		protected internal void RecordFailure(object item, ArgumentKind kind)
		{
			RecordList2<object> items;
			// The list for a kind is created on first use. A null item only makes sure the key
			// exists, which the Where checks in ValidateStatement rely on, and each non-null item
			// also goes to unsupportedItems.
			if (!this.failures.ContainsKey((object)kind))
			{
				items = new RecordList2<object>();
				this.failures.I(kind, items);
			}
			else
			{
				items = this.failures.j(kind);
			}
			if (item != null)
			{
				items.Add(item);
				this.AddUnsupportedItem(item);
			}
		}
		
		protected internal void AddUnsupportedItem(object item)
		{
			if (this.unsupportedItems == null)
			{
				this.unsupportedItems = new RecordList2<object>();
			}
			this.unsupportedItems.Add(item);
		}
		
		protected internal void AddColumnMapping(object key, object value)
		{
			if (this.columnMappings == null)
			{
				this.columnMappings = new ConnectionProperties<object, object>();
			}
			this.columnMappings.I(key, value);
		}
		
		/// <summary>
		/// Every per-call collection is replaced with a new instance rather than cleared, so a
		/// result returned by an earlier call keeps the lists it was given.
		/// </summary>
		private ICursorState TranslateCore(NamedItem item)
		{
			this.request = item;
			this.result = new TranslationResult(PlanKind.Full);
			this.unsupportedItems = null;
			this.failures = new ConnectionProperties<ArgumentKind, RecordList2<object>>();
			this.columnMappings = null;
			this.aggregateColumns = new RecordList2<ComparePredicate>();
			// Only an item whose GetIndex() is 1 is examined. Any other index, or a statement
			// matching none of the three shapes, is reported Full, and AsSelect is tried before
			// AsCase and AsFrom.
			if (item.GetIndex() == 1)
			{
				ParsedStatement statement = item.GetTarget();
				if (statement.GetNode() == null)
				{
					return new TranslationResult(PlanKind.None);
				}
				if (statement.AsSelect() != null)
				{
					return this.ValidateStatement(statement.AsSelect());
				}
				if (statement.AsCase() != null)
				{
					return this.TranslateSelect(statement.AsCase());
				}
				if (statement.AsFrom() != null)
				{
					return this.RejectExpression(statement.AsFrom());
				}
			}
			return new TranslationResult(PlanKind.Full);
		}
		
		private void LoadCapabilities()
		{
			// The aggs option turns on every aggregate except COUNT_DISTINCT, which needs
			// countdistinct itself. For example, the options aggs and outerjoins make AllowSum and
			// AllowLeftJoins true but leave AllowCountDistinct and AllowFullJoins false.
			bool aggregates = this.HasFeature("aggs");
			this.AllowCount = aggregates || this.HasFeature("count");
			this.AllowAvg = aggregates || this.HasFeature("avg");
			this.AllowMax = aggregates || this.HasFeature("max");
			this.AllowMin = aggregates || this.HasFeature("min");
			this.AllowSum = aggregates || this.HasFeature("sum");
			this.AllowCountDistinct = this.HasFeature("countdistinct");
			this.AllowStdev = aggregates || this.HasFeature("stdev");
			this.AllowStdevp = aggregates || this.HasFeature("stdevp");
			this.AllowVar = aggregates || this.HasFeature("var");
			this.AllowVarp = aggregates || this.HasFeature("varp");
			bool joins = this.HasFeature("joins");
			// outerjoins covers only left and right joins, while joins covers every join kind.
			bool outerJoins = this.HasFeature("outerjoins");
			this.AllowLeftJoins = joins || outerJoins || this.HasFeature("leftjoins");
			this.AllowRightJoins = joins || outerJoins || this.HasFeature("rightjoins");
			this.AllowFullJoins = joins || this.HasFeature("fulljoins");
			this.AllowInnerJoins = joins || this.HasFeature("innerjoins");
			this.AllowCrossJoins = joins || this.HasFeature("crossjoins");
			this.AllowNaturalJoins = joins || this.HasFeature("natualjoins");
			this.AllowCommaJoins = joins || this.HasFeature("commajoins");
			this.AllowSubqueries = this.HasFeature("subqueries");
			this.AllowUnion = this.HasFeature("union");
			this.AllowHaving = this.HasFeature("having");
			this.AllowOrderBy = this.HasFeature("orderby");
			this.AllowGroupBy = this.HasFeature("groupby");
			this.AllowDistinct = this.HasFeature("distinct");
			this.AllowLimit = this.HasFeature("limit");
			this.AllowOffset = this.HasFeature("offset");
			this.AllowNestedTables = this.HasFeature("nestedtables");
			// The formula mode defaults to PartialMode; a ConnectionContext supplies its own
			// setting, and any other provider reads OperationRegistry.FormatOptions.
			if (this.schemaProvider is ConnectionContext)
			{
				this.formulaName = ((ConnectionContext)this.schemaProvider).GetStringSetting(ConnectionOption.FormulaMode, QueryTranslator.PartialMode);
			}
			else
			{
				this.formulaName = OperationRegistry.FormatOptions.r(ConnectionOption.FormulaMode, QueryTranslator.PartialMode);
			}
		}
		
		/// <summary>
		/// Empty hook called near the end of ValidateStatement for every statement validated, each
		/// compound branch included.
		/// </summary>
		protected internal virtual void OnStatementValidated(SelectStatement statement)
		{
		}
		
		/// <summary>
		/// Despite its name, this returns false when the predicate is among recorded Where failures
		/// or blockers, and true when it is clean. The eligibility test above requires it
		/// to be true.
		/// </summary>
		protected internal virtual bool HasBlockedFormula(ComparePredicate predicate)
		{
			ItemEnumerator<object> enumerator;
			if (this.failures != null && this.failures.ContainsKey((object)ArgumentKind.Where))
			{
				enumerator = this.failures.j(ArgumentKind.Where).CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						if (this.ReferencesColumn(enumerator.Current, predicate))
						{
							return false;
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
			// unsupportedItems holds every non-null item RecordFailure stored, plus items added
			// directly by the condition checks.
			if (this.unsupportedItems != null)
			{
				enumerator = this.unsupportedItems.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						if (this.ReferencesColumn(enumerator.Current, predicate))
						{
							return false;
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
			return true;
		}
		
		protected internal virtual bool ReferencesColumn(object item, ComparePredicate predicate)
		{
			if (item is BinaryPredicate)
			{
				return this.ReferencesColumn(((BinaryPredicate)item).GetLeft(), predicate) || this.ReferencesColumn(((BinaryPredicate)item).GetRight(), predicate);
			}
			if (item is PredicateWrapper2)
			{
				return this.ReferencesColumn(((PredicateWrapper2)item).d(), predicate);
			}
			// Leaves match by reference identity with the predicate or its C() value, not by
			// structure. For example, a recorded BinaryPredicate whose right side is this very
			// predicate object matches, but an equal copy would not.
			return (object)predicate == item || (object)predicate.C() == item;
		}
		
		/// <summary>
		/// Builds a select of the single column, filtered by comparing it for equality with a
		/// literal chosen by GetPort(). A code of 16 gives the string X, a code that
		/// DataTypeNames.U accepts gives the number 1, and 9 gives the string from StringUtil.H().
		/// Any other code returns null, and TryBuildNativeQuery then returns null.
		/// </summary>
		private static DerivedTable BuildProbeQuery(QualifiedName table, ConnectionSettings5 column)
		{
			ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
			ColumnExpression reference = new ColumnExpression(table, column.GetPassword());
			columns.Add(reference);
			ValueExpression value;
			int typeCode = column.GetPort();
			if (typeCode == 16)
			{
				value = new ValueExpression(LiteralKind.String, "X");
			}
			else if (DataTypeNames.U(typeCode))
			{
				value = new ValueExpression(LiteralKind.Number, "1");
			}
			else if (typeCode == 9)
			{
				value = new ValueExpression(LiteralKind.String, StringUtil.H());
			}
			else
			{
				return null;
			}
			ComparePredicate condition = new ComparePredicate((Expression)reference, ComparisonKind.Equal, (Expression)value);
			return new DerivedTable(columns, (Predicate)null, (Predicate)condition, (ItemList2<AliasedExpression>)null, (ItemList2<Expression>)null, false, table, (ItemList2<ValueExpression>)null, false, (Expression)null, (Expression)null, false, (SqlDialect)null);
		}
	}
}

/*
 * Decides whether a parsed query can be handed to a connection and returns a ValidationState of
 * Supported, Partial or Unsupported. SetContext comes first: it stores the connection, and
 * LoadFeatures turns its capability names into the has* flags and reads the pushdown mode into
 * partialMarker. ResolveLeft then runs Validate under a lock on the instance. Validate resets the
 * per-run fields and passes the parsed query to ValidateQuery, which checks each clause. A failed
 * check lowers the state through Transition and records the offending node under its
 * ExecutionLevel and in the deferred list, and both travel back on the state.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Resources;
using System.Management;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal class QueryValidator : IScopeProvider
	{
		public QueryValidator()
		{
		}

		/// <summary>
		/// Pushdown-mode values, compared against partialMarker with StringUtil.Qn.
		/// </summary>
		public static string FullMarker = "Full";

		public static string PartialMarker = "Partial";
		public static string NoFormulaMarker = "NoFormula";

		/// <summary>
		/// Added as the Having error item in Partial mode when that level has no entry yet, so the
		/// level's list is not empty.
		/// </summary>
		public static object SyncRootA = new object();

		public static object SyncRootB = new object();

		/// <summary>
		/// Capability flags, all false until SetContext runs LoadFeatures.
		/// </summary>
		protected bool hasCountAggregate;

		protected bool hasAvgAggregate;

		protected bool hasMaxAggregate;

		protected bool hasMinAggregate;

		protected bool hasSumAggregate;

		protected bool hasCountDistinct;

		protected bool hasStdev;

		protected bool hasStdevP;

		protected bool hasVar;

		protected bool hasVarP;

		protected bool hasLeftJoins;

		protected bool hasRightJoins;

		protected bool hasFullJoins;

		protected bool hasInnerJoins;

		protected bool hasCrossJoins;

		protected bool hasNaturalJoins;

		protected bool hasCommaJoins;

		protected bool hasSubqueries;

		protected bool hasHaving;

		protected bool hasOrderBy;

		protected bool hasGroupBy;

		protected bool hasLimit;

		protected bool hasOffset;

		protected bool hasNestedTables;

		protected bool hasUnion;

		/// <summary>
		/// Pushdown mode read by LoadFeatures. The Partial and NoFormula values change how HAVING
		/// and comparison operands are checked.
		/// </summary>
		protected string partialMarker = null;

		protected AdapterOptions provider = null;

		/// <summary>
		/// Set by Validate. The function lookups in IsAggregateAllowed, IsOperandAllowed and
		/// LinkGroupColumns read the session from it.
		/// </summary>
		protected SessionContext request = null;

		/// <summary>
		/// Replaced by Validate on each run. ValidateQuery writes to it without a null check, so
		/// Validate or SetState must have run first.
		/// </summary>
		private ValidationState state = null;

		/// <summary>
		/// Holds every non-null recorded error item plus each subquery operand rejected in
		/// IsOperandAllowed; null until the first one is added.
		/// </summary>
		private TypedList<object> deferred = null;

		/// <summary>
		/// Started afresh in Validate, so entries from an earlier query do not stay for the next
		/// one on the same instance.
		/// </summary>
		private SynchronizedTable<ExecutionLevel, TypedList<object>> errorsByLevel = new SynchronizedTable<ExecutionLevel, TypedList<object>>();

		/// <summary>
		/// Created on the first AddAnnotation; null when a run adds none.
		/// </summary>
		private SynchronizedTable<object, object> annotations = null;

		public virtual IMappingSource ResolveLeft(SessionContext c)
		{
			IMappingSource e;

			// Validate overwrites request, state and the error collections, so runs on one
			// instance are serialized.
			lock (this)
			{
				if (this.provider is DataConnection)
				{
					DataConnection connection = (DataConnection)this.provider;
					// For a DataConnection, the session context is first passed through
					// ColumnBinder.f with the connection's DD value.
					e = this.Validate(ColumnBinder.f(c, connection.DD()));
				}
				else
				{
					e = this.Validate(c);
				}
				return e;
			}
		}

		public virtual IMappingSource ResolveRight(SessionContext c)
		{
			// Every call gets a fresh Unsupported result.
			return new ValidationState(CacheDecision.Unsupported);
		}

		/// <summary>True connection that the optimizer can use to check server-specific characteristics</summary> 
		public void SetContext(AdapterOptions c)
		{
			// The cast throws InvalidCastException for a non-null context that is not a
			// DataConnection. A null context is stored and leaves every capability flag false.
			this.provider = (DataConnection)c;
			this.LoadFeatures();
		}

		public AdapterOptions GetContext()
		{
			return this.provider;
		}

		public SynchronizedTable<object, object> GetAnnotations()
		{
			return this.annotations;
		}

		/// <summary>Validate the parsed query against the capabilities of the connection</summary> 
		protected internal virtual IMappingSource ValidateQuery(ColumnSource c)
		{
			if (c is WrappedQuery)
			{
				// Both sides are validated into the same state first, so a failure inside either
				// one lowers the whole result. The wrapper itself then goes through the checks
				// below as well.
				WrappedQuery wrapped = (WrappedQuery)c;
				this.ValidateQuery(wrapped.GetInnerQuery());
				this.ValidateQuery(wrapped.GetRightQuery());
				if (!this.IsUnionAllowed(wrapped))
				{
					this.state.Transition(CacheDecision.Unsupported);
					this.RecordError(null, ExecutionLevel.Union);
				}
			}
			else if (c is NamedQueryBlock)
			{
				// Always Unsupported. With a null item, the DerivedTable level gets an empty list
				// and nothing goes into deferred.
				this.state.Transition(CacheDecision.Unsupported);
				this.RecordError(null, ExecutionLevel.DerivedTable);
			}
			using (ItemSequence<ColumnBase> columns = c.GetTableSources().n())
			{
				while (columns.MoveNext())
				{
					ColumnBase column = columns.Current;
					if (this.IsAggregateAllowed(column))
					{
						continue;
					}
					// An item from GetTableSources that IsAggregateAllowed rejects lowers the
					// result only to Partial, unlike the Unsupported outcome for fields and joins.
					this.state.Transition(CacheDecision.Partial);
					this.RecordError(column, ExecutionLevel.Aggregate);
				}
			}
			// A QueryBlock has each entry of its field list checked; any other source has only its
			// primary field checked.
			if (c is QueryBlock)
			{
				using (ItemSequence<QueryField> fields = ((QueryBlock)c).GetFieldList().n())
				{
					while (fields.MoveNext())
					{
						QueryField field = fields.Current;
						if (this.IsSourceAllowed(field))
						{
							continue;
						}
						this.state.Transition(CacheDecision.Unsupported);
						this.RecordError(field, ExecutionLevel.Table);
					}
				}
			}
			else if (!this.IsSourceAllowed(c.GetPrimaryField()))
			{
				this.state.Transition(CacheDecision.Unsupported);
				this.RecordError(c.GetPrimaryField(), ExecutionLevel.Table);
			}
			if (c.GetIndexItems() != null)
			{
				using (ItemSequence<Binding> bindings = c.GetIndexItems().n())
				{
					while (bindings.MoveNext())
					{
						Binding binding = bindings.Current;
						if (this.IsClauseAllowed(binding))
						{
							continue;
						}
						this.state.Transition(CacheDecision.Unsupported);
						this.RecordError(binding, ExecutionLevel.Join);
					}
				}
			}
			// More than one table source without comma-join support counts as unsupported.
			if (c is QueryBlock && ((QueryBlock)c).GetFieldList() != null && ((QueryBlock)c).GetFieldList().C() > 1 && !this.hasCommaJoins)
			{
				this.state.Transition(CacheDecision.Unsupported);
				this.RecordError(((QueryBlock)c).GetFieldList(), ExecutionLevel.Join);
			}
			if (c.GetHavingCondition() != null)
			{
				this.LinkGroupColumns(c.GetHavingCondition());
				// In Partial mode HAVING always lowers the result to Partial. IsExpressionAllowed
				// still runs because IsOperandAllowed records rejected subqueries in deferred as
				// it walks the condition.
				if (StringUtil.Qn(PartialMarker, this.partialMarker))
				{
					state.Transition(CacheDecision.Partial);
					this.IsExpressionAllowed(c.GetHavingCondition());
					if (!errorsByLevel.ContainsKey(ExecutionLevel.Having))
					{
						this.RecordError(SyncRootA, ExecutionLevel.Having);
					}
				}
				else if (!this.IsExpressionAllowed(c.GetHavingCondition()))
				{
					// In other modes the state drops only when the condition fails.
					this.state.Transition(CacheDecision.Partial);
					this.RecordError(null, ExecutionLevel.Having);
				}
			}
			// Each GetJoinList item is judged by IsGroupByAllowed and recorded under
			// ExecutionLevel.GroupBy.
			if (c.GetJoinList() != null)
			{
				using (ItemSequence<ExpressionBase> items = c.GetJoinList().n())
				{
					while (items.MoveNext())
					{
						ExpressionBase item = items.Current;
						if (this.IsGroupByAllowed(item))
						{
							continue;
						}
						this.state.Transition(CacheDecision.Partial);
						this.RecordError(item, ExecutionLevel.GroupBy);
					}
				}
			}
			// WHERE is checked only on a QueryBlock.
			if (c is QueryBlock && ((QueryBlock)c).GetWhereCondition() != null && !this.IsWhereAllowed(((QueryBlock)c).GetWhereCondition()))
			{
				this.state.Transition(CacheDecision.Partial);
				this.RecordError(null, ExecutionLevel.Where);
			}
			// GetSelectItems yields OrderItems, each judged by IsOrderByAllowed.
			if (c.GetSelectItems() != null)
			{
				using (ItemSequence<OrderItem> orderItems = c.GetSelectItems().n())
				{
					while (orderItems.MoveNext())
					{
						OrderItem orderItem = orderItems.Current;
						if (this.IsOrderByAllowed(orderItem))
						{
							continue;
						}
						this.state.Transition(CacheDecision.Partial);
						this.RecordError(orderItem, ExecutionLevel.OrderBy);
					}
				}
			}
			if (c.v() != null && !this.IsLimitAllowed(c.v()))
			{
				this.state.Transition(CacheDecision.Partial);
				this.RecordError(c.v(), ExecutionLevel.Limit);
			}
			if (c.a() != null)
			{
				ExpressionBase offset = c.a();
				// An offset that is not a constant, or that fails to convert, stays -1 and is still
				// checked; only OFFSET 0 never degrades the result.
				int num = -1;
				if (offset.bQ())
				{
					ColumnMeta value = offset.be();
					try
					{
						num = value.a(-1);
					}
					catch (Exception)
					{
					}
				}
				// For example, OFFSET 0 passes even when hasOffset is false. OFFSET 5, a
				// non-constant offset or one that fails to convert all fail in that case and lower
				// the result to Partial.
				if (num != 0 && !this.IsOffsetAllowed(offset))
				{
					this.state.Transition(CacheDecision.Partial);
					this.RecordError(c.a(), ExecutionLevel.Offset);
				}
			}
			// OnValidated runs before the result collections are attached.
			this.OnValidated(c);
			// Error collections are attached only to a Partial or Unsupported result, so a
			// Supported result keeps null lists. Annotations are attached in every case.
			if (this.state.GetKind() == CacheDecision.Partial || this.state.GetKind() == CacheDecision.Unsupported)
			{
				this.state.SetErrors(this.deferred);
				this.state.SetErrorsByCode(this.errorsByLevel);
			}
			this.state.SetAnnotations(this.annotations);
			return this.state;
		}

		/// <summary>Check if the join is supported</summary> 
		protected internal virtual bool IsClauseAllowed(Binding c)
		{
			// Maps each join kind to its flag; a kind with no case is rejected.
			switch (c.J())
			{
			case ExecMode.Left:
				return this.hasLeftJoins;
			case ExecMode.Right:
				return this.hasRightJoins;
			case ExecMode.Full:
				return this.hasFullJoins;
			case ExecMode.Inner:
				return this.hasInnerJoins;
			case ExecMode.Cross:
				return this.hasCrossJoins;
			case ExecMode.Natural:
				return this.hasNaturalJoins;
			case ExecMode.Comma:
				return this.hasCommaJoins;
			default:
				return false;
			}
		}

		/// <summary>Check if the aggregate or column expression is supported</summary> 
		protected internal virtual bool IsAggregateAllowed(ColumnBase c)
		{
			if (c is RoutineReference)
			{
				string str = c.h();
				string str1 = c.C();
				// COUNT and COUNT_BIG share one flag. For example, with hasStdev false, a routine
				// named STDEV is rejected here.
				if (!this.hasCountAggregate && (StringUtil.Qn("COUNT", str) || StringUtil.Qn("COUNT_BIG", str)))
				{
					return false;
				}
				if (!this.hasAvgAggregate && StringUtil.Qn("AVG", str))
				{
					return false;
				}
				if (!this.hasMaxAggregate && StringUtil.Qn("MAX", str))
				{
					return false;
				}
				if (!this.hasMinAggregate && StringUtil.Qn("MIN", str))
				{
					return false;
				}
				if (!this.hasSumAggregate && StringUtil.Qn("SUM", str))
				{
					return false;
				}
				if (!this.hasCountDistinct && StringUtil.Qn("COUNT_DISTINCT", str))
				{
					return false;
				}
				if (!this.hasStdev && StringUtil.Qn("STDEV", str))
				{
					return false;
				}
				if (!this.hasStdevP && StringUtil.Qn("STDEVP", str))
				{
					return false;
				}
				if (!this.hasVar && StringUtil.Qn("VAR", str))
				{
					return false;
				}
				if (!this.hasVarP && StringUtil.Qn("VARP", str))
				{
					return false;
				}
				// When the connection offers a lookup, the name is resolved with VI(name, 2,
				// null), and an exception counts as not found. Only a function that is found and
				// is not an AggregateFunction is rejected.
				if (this.provider != null)
				{
					Lookup lookup = this.provider.HQ(this.request.GetSession().B());
					if (lookup != null)
					{
						FunctionDefinition function = null;
						try
						{
							function = lookup.VI(c.h(), 2, null);
						}
						catch (Exception)
						{
						}
						if (function != null && !(function is AggregateFunction))
						{
							return false;
						}
					}
				}
				// Nested routine arguments are checked recursively; other argument kinds are not
				// checked.
				using (ItemSequence<ExpressionBase> arguments = ((RoutineReference)c).GetArguments().n())
				{
					while (arguments.MoveNext())
					{
						ExpressionBase argument = arguments.Current;
						if (argument is RoutineReference && !this.IsAggregateAllowed((ColumnBase)argument))
						{
							return false;
						}
					}
				}
				return true;
			}
			// A FromItem needs subquery support, and a ResultColumn is always accepted.
			if (c is FromItem)
			{
				return this.hasSubqueries;
			}
			if (c is ResultColumn)
			{
				return true;
			}
			// Any remaining kind, SchemaNode included, is rejected, since both branches of the
			// conditional give false.
			if (!(c is ColumnReference2))
			{
				return (!(c is SchemaNode) ? false : false);
			}
			// Column references are pushed only when the connection setting allows it. The default
			// is false, as it is when the provider is not a DataConnection.
			return this.provider is DataConnection && ((DataConnection)this.provider).Gy(SettingKey.AllowColumnReferences, false);
		}

		/// <summary>Check if the table is supported</summary> 
		protected internal virtual bool IsSourceAllowed(QueryField c)
		{
			// A field with HasGroupSpec or HasAggregate true, or whose column name
			// DataTypeMapper.Y flags, is always rejected. A nested query is rejected only without
			// nested-table support.
			if (!this.hasNestedTables && c.HasNestedQuery())
			{
				return false;
			}
			if (c.HasGroupSpec())
			{
				return false;
			}
			if (c.HasAggregate())
			{
				return false;
			}
			if (DataTypeMapper.Y(c.GetColumnName()))
			{
				return false;
			}
			return true;
		}

		/// <summary>Check if the condition is supported</summary> 
		protected internal virtual bool IsExpressionAllowed(ExpressionBase c)
		{
			if (c is BinaryExpression)
			{
				BinaryExpression binary = (BinaryExpression)c;
				// Both sides are evaluated before the results are combined, so subqueries on the
				// right are still deferred when the left has already failed.
				bool flag = this.IsExpressionAllowed(binary.v());
				bool flag1 = this.IsExpressionAllowed(binary.t());
				if (!flag || !flag1)
				{
					return false;
				}
				return true;
			}
			if (c is ConditionWrapper)
			{
				return this.IsExpressionAllowed(((ConditionWrapper)c).GetInner());
			}
			if (c is ParentRef)
			{
				return this.hasSubqueries;
			}
			// A ChildRef also fails when its source's primary field holds a nested query and
			// nested tables are unsupported.
			if (c is ChildRef)
			{
				if (!this.hasNestedTables && ((ChildRef)c).Y().GetPrimaryField().HasNestedQuery())
				{
					return false;
				}
				return this.hasSubqueries;
			}
			// Other non-leaf nodes are accepted as they are.
			if (!(c is LeafExpression))
			{
				return true;
			}
			// Leaf operands are inspected only in NoFormula mode or without subquery support. For
			// example, in Partial mode with subqueries supported, any leaf passes unchecked.
			if (StringUtil.Qn(NoFormulaMarker, this.partialMarker) || !this.hasSubqueries)
			{
				LeafExpression leaf = (LeafExpression)c;
				bool flag2 = this.IsOperandAllowed(leaf.L());
				bool flag3 = this.IsOperandAllowed(leaf.M());
				if (!flag2 || !flag3)
				{
					return false;
				}
				return true;
			}
			return true;
		}

		/// <summary>Check if the operand of a comparison is supported</summary> 
		protected internal virtual bool IsOperandAllowed(ExpressionBase c)
		{
			// Routine operands are inspected only in NoFormula mode. They follow the same lookup
			// rule as IsAggregateAllowed, and each argument goes through IsExpressionAllowed.
			if (c is RoutineReference && StringUtil.Qn(NoFormulaMarker, this.partialMarker))
			{
				RoutineReference routine = (RoutineReference)c;
				if (this.provider != null)
				{
					Lookup lookup = this.provider.HQ(this.request.GetSession().B());
					if (lookup != null)
					{
						FunctionDefinition function = null;
						try
						{
							function = lookup.VI(routine.h(), 2, null);
						}
						catch (Exception)
						{
							function = null;
						}
						if (function != null && !(function is AggregateFunction))
						{
							return false;
						}
					}
				}
				using (ItemSequence<ExpressionBase> arguments = routine.GetArguments().n())
				{
					while (arguments.MoveNext())
					{
						ExpressionBase argument = arguments.Current;
						if (c is RoutineReference && !this.IsExpressionAllowed(argument))
						{
							return false;
						}
					}
				}
				return true;
			}
			// All other operands pass except subqueries. A rejected subquery is added to deferred
			// only, not to errorsByLevel.
			if (!(c is SubqueryClause))
			{
				return true;
			}
			if (!this.hasSubqueries)
			{
				this.RecordDeferred(c);
			}
			return this.hasSubqueries;
		}

		/// <summary>Annotate IN comparisons on result columns with the looked-up value</summary> 
		private void LinkGroupColumns(ExpressionBase c)
		{
			if (c is BinaryExpression)
			{
				BinaryExpression binary = (BinaryExpression)c;
				this.LinkGroupColumns(binary.v());
				this.LinkGroupColumns(binary.t());
				return;
			}
			if (c is ConditionWrapper)
			{
				ConditionWrapper wrapper = (ConditionWrapper)c;
				this.LinkGroupColumns(wrapper.GetInner());
				return;
			}
			if (!(c is LeafExpression))
			{
				return;
			}
			LeafExpression leaf = (LeafExpression)c;
			// Read as ((IN with a list) or ChildRef) and a ResultColumn on the left, since &&
			// binds tighter than ||.
			if ((leaf.g() == AtomKind.In && leaf.M() is ExpressionList || c is ChildRef) && leaf.L() is ResultColumn)
			{
				string c1 = StringUtil.Qs(((ResultColumn)leaf.L()).C(), this.request.GetSession().Z().M());
				object obj = this.LookupFunction(c1, ((LeafExpression)c).v());
				// The base LookupFunction returns null, so no annotation is added unless it is
				// overridden.
				if (obj != null)
				{
					this.AddAnnotation(c, obj);
				}
			}
		}

		protected internal virtual object LookupFunction(string c, string e)
		{
			object obj = null;
			return obj;
		}

		/// <summary>Check if the WHERE condition is supported</summary> 
		protected internal virtual bool IsWhereAllowed(ExpressionBase c)
		{
			if (c == null)
			{
				return true;
			}
			// WHERE is gated on hasHaving, the "having" capability; no separate WHERE flag is
			// read.
			if (!this.hasHaving)
			{
				return false;
			}
			return this.IsExpressionAllowed(c);
		}

		/// <summary>Check if the ORDER BY item is supported</summary> 
		protected internal virtual bool IsOrderByAllowed(OrderItem c)
		{
			// Like the other single-flag checks below, this ignores its argument and returns the
			// capability read by LoadFeatures.
			return this.hasOrderBy;
		}

		/// <summary>Check if the GROUP BY item is supported</summary> 
		protected internal virtual bool IsGroupByAllowed(ExpressionBase c)
		{
			return this.hasGroupBy;
		}

		/// <summary>Check if the LIMIT clause is supported</summary> 
		protected internal virtual bool IsLimitAllowed(ExpressionBase c)
		{
			return this.hasLimit;
		}

		/// <summary>Check if the OFFSET clause is supported</summary> 
		protected internal virtual bool IsOffsetAllowed(ExpressionBase c)
		{
			return this.hasOffset;
		}

		/// <summary>Check if the UNION clause is supported</summary> 
		protected internal virtual bool IsUnionAllowed(WrappedQuery c)
		{
			return this.hasUnion;
		}

		/// <summary>Check if the connection supports a capability</summary> 
		protected internal virtual bool HasFeature(string c)
		{
			// Any provider that is not a DataConnection reports no capability, so every flag stays
			// false.
			if (this.provider is DataConnection)
			{
				return ((DataConnection)this.provider).HU(c);
			}
			return false;
		}

		protected internal virtual string[] GetKeywords()
		{
			return ProviderConfig.GetOperators();
		}

		protected internal void RecordError(object c, ExecutionLevel e)
		{
			TypedList<object> items;
			// The level's list is created on first use. A null item still creates it, which makes
			// ContainsKey true for that level without touching deferred; the Having check relies
			// on this.
			if (!this.errorsByLevel.ContainsKey(e))
			{
				items = new TypedList<object>();
				this.errorsByLevel.Swap(e, items);
			}
			else
			{
				items = this.errorsByLevel.GetItem(e);
			}
			if (c != null)
			{
				items.Add(c);
				this.RecordDeferred(c);
			}
		}

		protected internal void RecordDeferred(object c)
		{
			if (this.deferred == null)
			{
				this.deferred = new TypedList<object>();
			}
			this.deferred.Add(c);
		}

		protected internal void AddAnnotation(object c, object e)
		{
			if (this.annotations == null)
			{
				this.annotations = new SynchronizedTable<object, object>();
			}
			this.annotations.Swap(c, e);
		}

		protected internal IMappingSource SetState(CacheDecision c)
		{
			// Creates a Supported state when none exists; Transition then only keeps or tightens
			// it.
			if (this.state == null)
			{
				this.state = new ValidationState(CacheDecision.Supported);
			}
			this.state.Transition(c);
			return this.state;
		}

		private IMappingSource Validate(SessionContext c)
		{
			IMappingSource result;
			this.request = c;
			// Resets the per-run state, including the error map and the annotations.
			this.state = new ValidationState(CacheDecision.Supported);
			this.deferred = null;
			this.errorsByLevel = new SynchronizedTable<ExecutionLevel, TypedList<object>>();
			this.annotations = null;
			// Only a session whose id is 1 is analyzed; any other id is reported Supported without
			// checks.
			if (c.GetId() != 1)
			{
				result = new ValidationState(CacheDecision.Supported);
			}
			else
			{
				SqlText sql = c.GetSession();
				// A null B() gives Unsupported. A null Z(), the value otherwise passed to
				// ValidateQuery, gives Supported.
				if (sql.B() == null)
				{
					result = new ValidationState(CacheDecision.Unsupported);
				}
				else if (sql.Z() == null)
				{
					result = new ValidationState(CacheDecision.Supported);
				}
				else
				{
					result = this.ValidateQuery(sql.Z());
				}
			}
			return result;
		}

		private void LoadFeatures()
		{
			// "aggs" switches on every basic aggregate except COUNT_DISTINCT, which only
			// "countdistinct" controls.
			bool flag = this.HasFeature("aggs");
			this.hasCountAggregate = (flag ? true : this.HasFeature("count"));
			this.hasAvgAggregate = (flag ? true : this.HasFeature("avg"));
			this.hasMaxAggregate = (flag ? true : this.HasFeature("max"));
			this.hasMinAggregate = (flag ? true : this.HasFeature("min"));
			this.hasSumAggregate = (flag ? true : this.HasFeature("sum"));
			this.hasCountDistinct = this.HasFeature("countdistinct");
			this.hasStdev = (flag ? true : this.HasFeature("stdev"));
			this.hasStdevP = (flag ? true : this.HasFeature("stdevp"));
			this.hasVar = (flag ? true : this.HasFeature("var"));
			this.hasVarP = (flag ? true : this.HasFeature("varp"));
			// "joins" switches on every join kind, while "outerjoins" switches on only left and
			// right. For example, with just "outerjoins", FULL still needs "fulljoins".
			bool flag1 = this.HasFeature("joins");
			bool flag2 = this.HasFeature("outerjoins");
			this.hasLeftJoins = (flag1 || flag2 ? true : this.HasFeature("leftjoins"));
			this.hasRightJoins = (flag1 || flag2 ? true : this.HasFeature("rightjoins"));
			this.hasFullJoins = (flag1 ? true : this.HasFeature("fulljoins"));
			this.hasInnerJoins = (flag1 ? true : this.HasFeature("innerjoins"));
			this.hasCrossJoins = (flag1 ? true : this.HasFeature("crossjoins"));
			this.hasNaturalJoins = (flag1 ? true : this.HasFeature("natualjoins"));
			this.hasCommaJoins = (flag1 ? true : this.HasFeature("commajoins"));
			this.hasSubqueries = this.HasFeature("subqueries");
			this.hasUnion = this.HasFeature("union");
			this.hasHaving = this.HasFeature("having");
			this.hasOrderBy = this.HasFeature("orderby");
			this.hasGroupBy = this.HasFeature("groupby");
			this.hasLimit = this.HasFeature("limit");
			this.hasOffset = this.HasFeature("offset");
			this.hasNestedTables = this.HasFeature("nestedtables");
			// The pushdown mode comes from the connection's setting, defaulting to PartialMarker.
			// Without a DataConnection it comes from FeatureSwitches.Current2 instead.
			if (this.provider is DataConnection)
			{
				this.partialMarker = ((DataConnection)this.provider).GA(SettingKey.PushdownMode, QueryEngine.QueryValidator.PartialMarker);
				return;
			}
			this.partialMarker = FeatureSwitches.Current2.E(SettingKey.PushdownMode, QueryEngine.QueryValidator.PartialMarker);
		}

		/// <summary>Called after the parsed query has been validated</summary> 
		protected internal virtual void OnValidated(ColumnSource c)
		{
		}
	}
}

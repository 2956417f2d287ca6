/*
 * Decides whether a parsed query can be handed to a data adapter by checking each construct it
 * uses against feature flags read from the adapter's options. SetContext must run first: it stores
 * the options and LoadFeatures turns named features into the Allow flags and the formula-support
 * mode. ResolveLeft then calls Validate, which resets the per-run state and, for a session whose
 * id is 1, walks the query with ValidateQuery. ValidateQuery asks one small predicate per clause
 * and moves the shared ValidationState to Reject whenever one fails. Errors gathered through
 * AddError are attached to the result only when it ends as Reject.
 */
using System;
using System.Text;
namespace QueryEngine
{
	internal class QueryValidator2 : IScopeProvider
	{
		/// <summary>
		/// Feature flags, all false until SetContext runs LoadFeatures; each one gates a single
		/// construct in ValidateQuery and its helpers.
		/// </summary>
		protected bool AllowCount;
		protected bool AllowAvg, AllowMax, AllowMin, AllowSum, AllowCountDistinct, AllowStdev, AllowStdevp, AllowVar, AllowVarp, AllowLeftJoins, AllowRightJoins, AllowFullJoins, AllowInnerJoins, AllowCrossJoins, AllowNaturalJoins, AllowCommaJoins, AllowSubqueries, AllowHaving, AllowOrderBy, AllowGroupBy, AllowLimit, AllowOffset;
		/// <summary>
		/// Compared case-insensitively with PartialFormula and NoFormula to choose how HAVING
		/// conditions and functions are checked.
		/// </summary>
		protected string FormulaKind;
		protected AdapterOptions Context;
		protected SessionContext Request;
		/// <summary>
		/// Result of the current run, replaced by Validate; ValidateQuery and its recursive calls
		/// all move this same object, so a rejection in an inner query also marks the outer result.
		/// </summary>
		private ValidationState state;
		/// <summary>
		/// Created lazily by AddError and cleared by Validate, so each run starts with no errors.
		/// </summary>
		private TypedList<object> errors = null;
		/// <summary>
		/// Attached to every result that ValidateQuery returns, whether or not it rejects.
		/// </summary>
		private SynchronizedTable<object, object> annotations = null;
		public virtual IMappingSource ResolveLeft(SessionContext session)
		{
			// Validate overwrites the shared Request, state and errors fields, so the lock keeps
			// two calls through this method from mixing one run's state into another.
			lock (this)
			{
				// With a DataConnection, the session is first bound against the connection's
				// sessions, and the bound result is what gets validated.
				if (Context is DataConnection)
				{
					DataConnection connection = ((DataConnection)(Context));
					return Validate(ColumnBinder.Bind(session, connection.GetSessions()));
				}
				return Validate(session);
			}
		}
		/// <summary>
		/// Ignores the session and always returns a fresh Defer result.
		/// </summary>
		public virtual IMappingSource ResolveRight(SessionContext session)
		{
			IMappingSource result = new ValidationState(CacheDecision.Defer);
			return result;
		}
		/// <summary>
		/// Flags are recomputed on every call, so switching options here changes every later
		/// validation.
		/// </summary>
		public virtual void SetContext(AdapterOptions options)
		{
			Context = options;
			LoadFeatures();
		}
		public AdapterOptions GetContext()
		{
			AdapterOptions options = Context;
			return options;
		}
		/// <summary>
		/// Requires Validate to have set state and Request first; IsAggregateAllowed and
		/// IsFunctionAllowed read Request when a lookup is available.
		/// </summary>
		protected internal virtual IMappingSource ValidateQuery(ColumnSource query)
		{
			if (query is WrappedQuery)
			{
				// Both halves of a wrapped query are checked with the same shared state, and their
				// return values are not needed because they return that same object.
				state.Transition(CacheDecision.Defer);
				{
					WrappedQuery wrapped = (WrappedQuery)(query);
					ValidateQuery(wrapped.GetInnerQuery());
					ValidateQuery(wrapped.GetRightQuery());
				}
			}
			else
			{
				if (query is NamedQueryBlock)
				{
					state.Transition(CacheDecision.Defer);
				}
			}
			{
				// Every table source is checked, and any one that fails rejects the whole query.
				ItemSequence<ColumnBase> sources = query.GetTableSources().Iterate();
				try
				{
					while (sources.MoveNext())
					{
						ColumnBase source = sources.Current;
						if (!IsAggregateAllowed(source))
						{
							state.Transition(CacheDecision.Reject);
						}
					}
				}
				finally
				{
					if (sources != null)
					{
						sources.Dispose();
					}
				}
			}
			if (query is QueryBlock)
			{
				{
					// A QueryBlock checks each entry of its field list; any other query checks
					// only its primary field.
					ItemSequence<QueryField> fields = ((QueryBlock)(query)).GetFieldList().Iterate();
					try
					{
						while (fields.MoveNext())
						{
							QueryField field = fields.Current;
							if (!IsSourceAllowed(field))
							{
								state.Transition(CacheDecision.Reject);
							}
						}
					}
					finally
					{
						if (fields != null)
						{
							fields.Dispose();
						}
					}
				}
			}
			else
			{
				if (!IsSourceAllowed(query.GetPrimaryField()))
				{
					state.Transition(CacheDecision.Reject);
				}
			}
			{
				ColumnList<Binding> items = query.GetIndexItems();
				if (items != null)
				{
					// Stops at the first binding whose join type is not allowed.
					ItemSequence<Binding> bindings = items.Iterate();
					try
					{
						while (bindings.MoveNext())
						{
							Binding binding = bindings.Current;
							if (!IsProjectionAllowed(binding))
							{
								state.Transition(CacheDecision.Reject);
								break;
							}
						}
					}
					finally
					{
						if (bindings != null)
						{
							bindings.Dispose();
						}
					}
				}
			}
			if (query is QueryBlock)
			{
				{
					ColumnList<QueryField> list = ((QueryBlock)(query)).GetFieldList();
					// A field list with more than one entry is rejected when comma joins are not
					// allowed.
					if (list != null && list.Count() > 1 && !AllowCommaJoins)
					{
						state.Transition(CacheDecision.Reject);
					}
				}
			}
			// In partial-formula mode a HAVING condition always rejects, but IsPredicateAllowed
			// still runs so that any subquery errors it records can be attached.
			if (query.GetHavingCondition() != null)
			{
				if (StringUtil.EqualsIgnoreCase(PartialFormula, FormulaKind))
				{
					state.Transition(CacheDecision.Reject);
					IsPredicateAllowed(query.GetHavingCondition());
				}
				else
				{
					if (!IsPredicateAllowed(query.GetHavingCondition()))
					{
						state.Transition(CacheDecision.Reject);
					}
				}
			}
			if (query.GetJoinList() != null)
			{
				{
					// Each item of the join list is checked with IsGroupByAllowed, so the groupby
					// feature decides it.
					ItemSequence<ExpressionBase> groups = query.GetJoinList().Iterate();
					try
					{
						while (groups.MoveNext())
						{
							ExpressionBase group = groups.Current;
							if (!IsGroupByAllowed(group))
							{
								state.Transition(CacheDecision.Reject);
							}
						}
					}
					finally
					{
						if (groups != null)
						{
							groups.Dispose();
						}
					}
				}
			}
			if (query is QueryBlock)
			{
				// The where condition goes through IsHavingAllowed, so it needs the having feature
				// and must also pass IsPredicateAllowed; a null condition passes.
				if (!IsHavingAllowed(((QueryBlock)(query)).GetWhereCondition()))
				{
					state.Transition(CacheDecision.Reject);
				}
			}
			if (query.GetSelectItems() != null)
			{
				{
					// Each item here is checked with IsOrderByAllowed, which depends only on the
					// orderby feature.
					ItemSequence<OrderItem> orders = query.GetSelectItems().Iterate();
					try
					{
						while (orders.MoveNext())
						{
							OrderItem order = orders.Current;
							if (!IsOrderByAllowed(order))
							{
								state.Transition(CacheDecision.Reject);
							}
						}
					}
					finally
					{
						if (orders != null)
						{
							orders.Dispose();
						}
					}
				}
			}
			if (query.GetLimit() != null)
			{
				if (!IsLimitAllowed(query.GetLimit()))
				{
					state.Transition(CacheDecision.Reject);
				}
			}
			if (query.GetOffset() != null)
			{
				ExpressionBase offset = query.GetOffset();
				// A non-literal offset, or a literal that cannot be read as an int, leaves count
				// at -1, so the offset flag is still consulted for it. For example, OFFSET 0
				// passes even when offsets are off, and OFFSET 5 needs AllowOffset.
				int count = -1;
				if (offset.IsLiteral())
				{
					ColumnMeta meta = offset.Evaluate();
					try
					{
						// Any failure while reading the literal is swallowed, and count keeps its
						// default of -1.
						count = meta.GetInt(-1);
					}
					catch (Exception)
					{
					}
				}
				// A count of exactly 0 skips the check, so the offset feature is asked only for
				// other values or for unreadable ones.
				if (count != 0 && !IsOffsetAllowed(offset))
				{
					state.Transition(CacheDecision.Reject);
				}
			}
			// Errors are attached only on Reject; for Accept or Defer the list stays on the
			// validator and is cleared by the next Validate.
			if (state.GetKind() == CacheDecision.Reject)
			{
				state.SetErrors(errors);
			}
			state.SetAnnotations(annotations);
			IMappingSource result = state;
			return result;
		}
		/// <summary>
		/// Maps a binding's join type to its flag; any join type not listed falls to the default
		/// and fails.
		/// </summary>
		protected internal virtual bool IsProjectionAllowed(Binding binding)
		{
			switch (binding.GetJoinType())
			{
				case ExecMode.LeftJoin:
				{
					return AllowLeftJoins;
				}
				case ExecMode.RightJoin:
				{
					return AllowRightJoins;
				}
				case ExecMode.FullJoin:
				{
					return AllowFullJoins;
				}
				case ExecMode.InnerJoin:
				{
					return this.AllowInnerJoins;
				}
				case ExecMode.CrossJoin:
				{
					return AllowCrossJoins;
				}
				case ExecMode.NaturalJoin:
				{
					return AllowNaturalJoins;
				}
				case ExecMode.CommaJoin:
				{
					return AllowCommaJoins;
				}
				default:
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Accepts a column as a source: routine calls must pass the named-aggregate flags, the
		/// lookup, and the same check on every nested call; subquery sources need AllowSubqueries;
		/// result columns always pass; anything else fails.
		/// </summary>
		protected internal virtual bool IsAggregateAllowed(ColumnBase column)
		{
			if (column is RoutineReference)
			{
				string name = column.GetName();
				string qualifier = column.GetQualifier();
				// Names are matched case-insensitively, so count and COUNT are treated alike.
				if (!AllowCount && (StringUtil.EqualsIgnoreCase("COUNT", name) || StringUtil.EqualsIgnoreCase("COUNT_BIG", name)))
				{
					return false;
				}
				if (!this.AllowAvg && StringUtil.EqualsIgnoreCase("AVG", name))
				{
					return false;
				}
				if (!this.AllowMax && StringUtil.EqualsIgnoreCase("MAX", name))
				{
					return false;
				}
				if (!AllowMin && StringUtil.EqualsIgnoreCase("MIN", name))
				{
					return false;
				}
				if (!AllowSum && StringUtil.EqualsIgnoreCase("SUM", name))
				{
					return false;
				}
				// COUNT_DISTINCT has its own flag that the aggs feature does not set.
				if (!AllowCountDistinct && StringUtil.EqualsIgnoreCase("COUNT_DISTINCT", name))
				{
					return false;
				}
				if (!this.AllowStdev && StringUtil.EqualsIgnoreCase("STDEV", name))
				{
					return false;
				}
				if (!AllowStdevp && StringUtil.EqualsIgnoreCase("STDEVP", name))
				{
					return false;
				}
				if (!this.AllowVar && StringUtil.EqualsIgnoreCase("VAR", name))
				{
					return false;
				}
				if (!AllowVarp && StringUtil.EqualsIgnoreCase("VARP", name))
				{
					return false;
				}
				if (Context != null)
				{
					// When a lookup exists, the name must resolve to an AggregateFunction; an
					// unknown name, or a lookup that throws, leaves function null and fails. With
					// no context or no lookup this step is skipped.
					Lookup lookup = Context.GetLookup(Request.GetSession().GetCatalog());
					if (lookup != null)
					{
						FunctionDefinition function = null;
						try
						{
							function = lookup.FindFunction(column.GetName(), 2, null);
						}
						catch (Exception)
						{
							function = null;
						}
						if (!(function is AggregateFunction))
						{
							return false;
						}
					}
				}
				{
					// Only arguments that are themselves routine calls are checked, recursively;
					// other arguments do not affect the result.
					ItemSequence<ExpressionBase> arguments = ((RoutineReference)(column)).GetArguments().Iterate();
					try
					{
						while (arguments.MoveNext())
						{
							ExpressionBase argument = arguments.Current;
							if (argument is RoutineReference && !IsAggregateAllowed((ColumnBase)(argument)))
							{
								return false;
							}
						}
					}
					finally
					{
						if (arguments != null)
						{
							arguments.Dispose();
						}
					}
				}
				return true;
			}
			if (column is FromItem)
			{
				return this.AllowSubqueries;
			}
			if (column is ResultColumn)
			{
				return true;
			}
			if (column is ColumnReference2)
			{
				// A context that is not a DataConnection does not support column references.
				return Context is DataConnection && ((DataConnection)(Context)).GetBoolean(SettingKey.SupportsColumnReferences, false);
			}
			return false;
		}
		/// <summary>
		/// A null field passes; a field with a nested query, a group spec, an aggregate, or a
		/// column name that DataTypeMapper flags as unsupported fails.
		/// </summary>
		protected internal virtual bool IsSourceAllowed(QueryField field)
		{
			if (field == null)
			{
				return true;
			}
			if (field.HasNestedQuery())
			{
				return false;
			}
			if (field.HasGroupSpec())
			{
				return false;
			}
			if (field.HasAggregate())
			{
				return false;
			}
			if (DataTypeMapper.IsUnsupportedType(field.GetColumnName()))
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Walks a condition tree: binary nodes need both sides to pass, wrappers defer to their
		/// inner node, subquery references need AllowSubqueries, and leaves are checked only in
		/// some modes.
		/// </summary>
		protected internal virtual bool IsPredicateAllowed(ExpressionBase expression)
		{
			if (expression is BinaryExpression)
			{
				BinaryExpression binary = (BinaryExpression)(expression);
				// Both sides are evaluated before they are combined, so errors from the right side
				// are recorded even when the left side has already failed.
				bool left = IsPredicateAllowed(binary.GetLeft());
				bool right = IsPredicateAllowed(binary.GetRight());
				if (left && right)
				{
					return true;
				}
				return false;
			}
			if (expression is ConditionWrapper)
			{
				return IsPredicateAllowed(((ConditionWrapper)(expression)).GetInner());
			}
			if (expression is ParentRef)
			{
				return this.AllowSubqueries;
			}
			if (expression is ChildRef)
			{
				// A child subquery whose primary field holds its own nested query fails even when
				// subqueries are allowed.
				if (((ChildRef)(expression)).GetQuery().GetPrimaryField().HasNestedQuery())
				{
					return false;
				}
				return this.AllowSubqueries;
			}
			if (expression is LeafExpression)
			{
				// Leaf operands are checked only in NoFormula mode or when subqueries are off;
				// otherwise any leaf passes.
				if (StringUtil.EqualsIgnoreCase(NoFormula, FormulaKind) || !this.AllowSubqueries)
				{
					LeafExpression leaf = (LeafExpression)(expression);
					bool left = IsFunctionAllowed(leaf.GetLeft());
					bool right = IsFunctionAllowed(leaf.GetRight());
					if (left && right)
					{
						return true;
					}
					return false;
				}
			}
			return true;
		}
		protected internal virtual bool IsFunctionAllowed(ExpressionBase expression)
		{
			// Routine calls are restricted only in NoFormula mode, where each must resolve to an
			// aggregate; in other modes they pass. For example, with FormulaKind "Partial" any
			// function call returns true here.
			if (expression is RoutineReference && StringUtil.EqualsIgnoreCase(NoFormula, FormulaKind))
			{
				RoutineReference routine = (RoutineReference)(expression);
				if (Context != null)
				{
					Lookup lookup = Context.GetLookup(Request.GetSession().GetCatalog());
					if (lookup != null)
					{
						FunctionDefinition function = null;
						try
						{
							function = lookup.FindFunction(routine.GetName(), 2, null);
						}
						catch (Exception)
						{
							function = null;
						}
						if (!(function is AggregateFunction))
						{
							return false;
						}
					}
				}
				{
					ItemSequence<ExpressionBase> arguments = routine.GetArguments().Iterate();
					try
					{
						while (arguments.MoveNext())
						{
							ExpressionBase argument = arguments.Current;
							if (argument is RoutineReference && !IsFunctionAllowed(argument))
							{
								return false;
							}
						}
					}
					finally
					{
						if (arguments != null)
						{
							arguments.Dispose();
						}
					}
				}
				return true;
			}
			// A disallowed subquery records an error as well as failing, and that error reaches
			// the result only if the query ends as Reject.
			if (expression is SubqueryClause)
			{
				bool allowed = this.AllowSubqueries;
				if (!allowed)
				{
					AddError(expression);
				}
				return this.AllowSubqueries;
			}
			return true;
		}
		/// <summary>
		/// A null condition passes without checking the having flag.
		/// </summary>
		protected internal virtual bool IsHavingAllowed(Expression condition)
		{
			if (condition != null)
			{
				if (!AllowHaving)
				{
					return false;
				}
				return IsPredicateAllowed(condition);
			}
			return true;
		}
		protected internal virtual bool IsOrderByAllowed(OrderItem item)
		{
			return AllowOrderBy;
		}
		protected internal virtual bool IsGroupByAllowed(ExpressionBase expression)
		{
			return AllowGroupBy;
		}
		protected internal virtual bool IsLimitAllowed(ExpressionBase expression)
		{
			return AllowLimit;
		}
		protected internal virtual bool IsOffsetAllowed(ExpressionBase expression)
		{
			return AllowOffset;
		}
		/// <summary>
		/// With any context that is not a DataConnection every feature is off, so LoadFeatures
		/// leaves all Allow flags false.
		/// </summary>
		protected internal virtual bool HasFeature(string feature)
		{
			if (Context is DataConnection)
			{
				return ((DataConnection)(Context)).IsFeatureEnabled(feature);
			}
			return false;
		}
		protected internal virtual string[] GetFeatureNames()
		{
			String[] names = ProviderConfig.GetOperators();
			return names;
		}
		protected internal void AddError(Object error)
		{
			if (errors == null)
			{
				errors = new TypedList<object>();
			}
			errors.Add(error);
		}
		/// <summary>
		/// For a session id other than 1 the result is a fresh Accept without any checks; a missing
		/// catalog gives Defer, and a missing query falls through to Accept.
		/// </summary>
		private IMappingSource Validate(SessionContext session)
		{
			Request = session;
			// State and errors are reset before the early returns, so even an unchecked call
			// discards the previous run's errors.
			state = new ValidationState(CacheDecision.Accept);
			errors = null;
			if (session.GetId() == 1)
			{
				SqlText text = session.GetSession();
				if (text.GetCatalog() == null)
				{
					return new ValidationState(CacheDecision.Defer);
				}
				if (text.GetQuery() != null)
				{
					return ValidateQuery(text.GetQuery());
				}
			}
			return new ValidationState(CacheDecision.Accept);
		}
		private void LoadFeatures()
		{
			// The aggs feature turns on every named aggregate except COUNT_DISTINCT.
			bool aggregates = HasFeature("aggs");
			AllowCount = aggregates || HasFeature("count");
			this.AllowAvg = aggregates || HasFeature("avg");
			this.AllowMax = aggregates || HasFeature("max");
			AllowMin = aggregates || HasFeature("min");
			AllowSum = aggregates || HasFeature("sum");
			AllowCountDistinct = HasFeature("countdistinct");
			this.AllowStdev = aggregates || HasFeature("stdev");
			AllowStdevp = aggregates || HasFeature("stdevp");
			this.AllowVar = aggregates || HasFeature("var");
			AllowVarp = aggregates || HasFeature("varp");
			bool joins = HasFeature("joins");
			// outerjoins covers only left and right joins; full joins need joins or their own
			// feature.
			bool outerJoins = HasFeature("outerjoins");
			AllowLeftJoins = joins || outerJoins || HasFeature("leftjoins");
			AllowRightJoins = joins || outerJoins || HasFeature("rightjoins");
			AllowFullJoins = joins || HasFeature("fulljoins");
			this.AllowInnerJoins = joins || HasFeature("innerjoins");
			AllowCrossJoins = joins || HasFeature("crossjoins");
			AllowNaturalJoins = joins || HasFeature("natualjoins");
			AllowCommaJoins = joins || HasFeature("commajoins");
			AllowSubqueries = HasFeature("subqueries");
			AllowHaving = HasFeature("having");
			AllowOrderBy = HasFeature("orderby");
			AllowGroupBy = HasFeature("groupby");
			AllowLimit = HasFeature("limit");
			AllowOffset = HasFeature("offset");
			if (Context is DataConnection)
			{
				// Formula mode defaults to PartialFormula when the setting is absent, so HAVING
				// conditions reject unless the setting names another mode.
				FormulaKind = ((DataConnection)(Context)).GetString(SettingKey.FormulaSupport, PartialFormula);
			}
			else
			{
				FormulaKind = FeatureSwitches.Current2.GetString(SettingKey.FormulaSupport, PartialFormula);
			}
		}
		public QueryValidator2()
		{
		}
		/// <summary>
		/// Mode names compared case-insensitively with FormulaKind; FullFormula is not tested
		/// directly, so any value other than the partial or no-formula names takes the default
		/// branches.
		/// </summary>
		public static string FullFormula = "Full";
		public static string PartialFormula = "Partial";
		public static string NoFormula = "NoFormula";
	}
}

/*
 * Decides how much of a query request a data provider can run, returning a plan marked Supported,
 * Partial or Unsupported. SetContext must run first: it calls LoadFeatures, which reads the
 * provider's feature names into the boolean flags that every Is…Allowed check consults. Validate
 * locks the instance and calls ValidateRequest, which resets the shared plan, request and
 * pending-item fields. ValidateStatement then walks one statement clause by clause. Any check that
 * fails sets Partial on that one shared plan, and IsValueAllowed records the offending values as
 * pending items.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ExcelOnline.Settings
{
	internal class QueryValidator : ValidatorBase
	{
		/// <summary>
		/// Entry point for callers. Without an earlier SetContext, every flag is false and ModeName
		/// is null, so almost every clause is rejected.
		/// </summary>
		public virtual QueryPlan Validate(QueryRequest request)
		{
			// The lock is needed because ValidateRequest overwrites the Request, plan and
			// pendingItems fields. Two concurrent calls would otherwise mix their results.
			Monitor.Enter(this);
			QueryPlan result;
			try
			{
				if (this.Context is DataProvider2)
				{
					DataProvider2 provider = (DataProvider2)this.Context;
					// Only DataProvider2 contexts send the request through QueryRewriter.m before
					// it is checked. Other providers see it unchanged.
					result = this.ValidateRequest(QueryRewriter.m(request, provider.Th()));
				}
				else
				{
					result = this.ValidateRequest(request);
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
			return result;
		}

		/// <summary>
		/// Ignores the request and always yields a fresh Unsupported plan.
		/// </summary>
		public virtual QueryPlan RejectRequest(QueryRequest request)
		{
			QueryPlan result = new PlanResult(PlanStatus.Unsupported);
			return result;
		}

		/// <summary>
		/// Assigning a context also refreshes every feature flag and ModeName. Replacing the
		/// provider later therefore re-derives the capabilities.
		/// </summary>
		public virtual void SetContext(IDataProvider context)
		{
			this.Context = context;
			this.LoadFeatures();
		}

		public IDataProvider GetContext()
		{
			IDataProvider result = this.Context;
			return result;
		}

		/// <summary>
		/// Results accumulate on this.plan, which ValidateRequest creates. Recursive calls write to
		/// the same plan, so their return values can be ignored.
		/// </summary>
		protected internal virtual QueryPlan ValidateStatement(QueryNode node)
		{
			if (node is SelectQuery)
			{
				this.plan.SetStatus(PlanStatus.Unsupported);
				SelectQuery query = (SelectQuery)node;
				// The nested statements are validated into the same plan and pending list as the
				// outer one.
				this.ValidateStatement(query.u());
				this.ValidateStatement(query.S());
			}
			else if (node is IQueryStatement)
			{
				this.plan.SetStatus(PlanStatus.Unsupported);
			}
			// Each ColumnEntry that fails IsFunctionAllowed marks Partial. The loop continues so
			// that later entries are still checked.
			foreach (ColumnEntry entry in node.wT().H())
			{
				if (!this.IsFunctionAllowed(entry))
				{
					this.plan.SetStatus(PlanStatus.Partial);
				}
			}
			bool isDefinition = node is IDefinition;
			if (isDefinition)
			{
				foreach (SelectItem item in ((IDefinition)node).R().H())
				{
					if (!this.IsSourceAllowed(item))
					{
						this.plan.SetStatus(PlanStatus.Partial);
					}
				}
			}
			else if (!this.IsSourceAllowed(node.hZ()))
			{
				this.plan.SetStatus(PlanStatus.Partial);
			}
			ColumnCollection<IJoinClause> joins = node.wQ();
			if (joins != null)
			{
				// The first disallowed join is enough. Further joins could only set Partial again,
				// so the loop stops.
				foreach (IJoinClause join in joins.H())
				{
					if (!this.IsJoinAllowed(join))
					{
						this.plan.SetStatus(PlanStatus.Partial);
						break;
					}
				}
			}
			isDefinition = (node is IDefinition);
			if (isDefinition)
			{
				ColumnCollection<SelectItem> items = ((IDefinition)node).R();
				// This test is skipped when the collection is null. It applies only to IDefinition
				// nodes.
				if (items != null && items.C() > 1 && !this.CommaJoinAllowed)
				{
					this.plan.SetStatus(PlanStatus.Partial);
				}
			}
			if (node.wY() != null)
			{
				// In Partial mode, any node.wY() value marks Partial unconditionally.
				// IsConditionAllowed still runs for its side effect: IsValueAllowed adds rejected
				// clauses to the pending list.
				if (ValueHelper.Iv(QueryValidator.PartialLabel, this.ModeName))
				{
					this.plan.SetStatus(PlanStatus.Partial);
					this.IsConditionAllowed(node.wY());
				}
				else if (!this.IsConditionAllowed(node.wY()))
				{
					this.plan.SetStatus(PlanStatus.Partial);
				}
			}
			if (node.wx() != null)
			{
				foreach (IExpression2 group in node.wx().H())
				{
					if (!this.IsGroupAllowed(group))
					{
						this.plan.SetStatus(PlanStatus.Partial);
					}
				}
			}
			isDefinition = (node is IDefinition);
			if (isDefinition)
			{
				if (!this.IsHavingAllowed(((IDefinition)node).k()))
				{
					this.plan.SetStatus(PlanStatus.Partial);
				}
			}
			if (node.wh() != null)
			{
				foreach (IAttribute order in node.wh().H())
				{
					if (!this.IsOrderAllowed(order))
					{
						this.plan.SetStatus(PlanStatus.Partial);
					}
				}
			}
			if (node.u() != null && !this.IsLimitAllowed(node.u()))
			{
				this.plan.SetStatus(PlanStatus.Partial);
			}
			if (node.n() != null)
			{
				IExpression2 offset = node.n();
				// count stays -1 when the offset has no counter or the counter throws. In that case
				// the offset feature is still checked. OFFSET 0 never forces Partial.
				int count = -1;
				if (offset.ws())
				{
					ILimitCounter counter = offset.wv();
					try
					{
						count = counter.u(-1);
					}
					catch (Exception)
					{
					}
				}
				if (count != 0 && !this.IsOffsetAllowed(offset))
				{
					this.plan.SetStatus(PlanStatus.Partial);
				}
			}
			// Pending items are attached only to a Partial plan. Formulas are attached whatever
			// the status.
			if (this.plan.GetStatus() == PlanStatus.Partial)
			{
				this.plan.SetPendingItems(this.pendingItems);
			}
			this.plan.SetFormulas(this.annotations);
			return this.plan;
		}

		/// <summary>
		/// Maps each join kind to its flag. A kind not listed here is rejected.
		/// </summary>
		protected internal virtual bool IsJoinAllowed(IJoinClause join)
		{
			bool result;
			switch (join.W())
			{
			case JoinKind.Left:
				result = this.LeftJoinAllowed;
				break;
			case JoinKind.Right:
				result = this.RightJoinAllowed;
				break;
			case JoinKind.Full:
				result = this.FullJoinAllowed;
				break;
			case JoinKind.Inner:
				result = this.InnerJoinAllowed;
				break;
			case JoinKind.Cross:
				result = this.CrossJoinAllowed;
				break;
			case JoinKind.Natural:
				result = this.NaturalJoinAllowed;
				break;
			case JoinKind.Comma:
				result = this.CommaJoinAllowed;
				break;
			default:
				result = false;
				break;
			}
			return result;
		}

		/// <summary>
		/// Checks run in order, and the first disabled aggregate that matches rejects the entry.
		/// COUNT and COUNT_BIG share CountAllowed. COUNT_DISTINCT depends only on
		/// CountDistinctAllowed, because "aggs" does not grant it.
		/// </summary>
		protected internal virtual bool IsFunctionAllowed(ColumnEntry entry)
		{
			bool result;
			if (entry is IAggregateFunction)
			{
				string name = entry.n();
				string qualifier = entry.C();
				if (!this.CountAllowed && (ValueHelper.Iv("COUNT", name) || ValueHelper.Iv("COUNT_BIG", name)))
				{
					result = false;
				}
				else if (!this.AvgAllowed && ValueHelper.Iv("AVG", name))
				{
					result = false;
				}
				else if (!this.MaxAllowed && ValueHelper.Iv("MAX", name))
				{
					result = false;
				}
				else if (!this.MinAllowed && ValueHelper.Iv("MIN", name))
				{
					result = false;
				}
				else if (!this.SumAllowed && ValueHelper.Iv("SUM", name))
				{
					result = false;
				}
				else if (!this.CountDistinctAllowed && ValueHelper.Iv("COUNT_DISTINCT", name))
				{
					result = false;
				}
				else if (!this.StdevAllowed && ValueHelper.Iv("STDEV", name))
				{
					result = false;
				}
				else if (!this.StdevpAllowed && ValueHelper.Iv("STDEVP", name))
				{
					result = false;
				}
				else if (!this.VarAllowed && ValueHelper.Iv("VAR", name))
				{
					result = false;
				}
				else if (!this.VarpAllowed && ValueHelper.Iv("VARP", name))
				{
					result = false;
				}
				else
				{
					// The registry lookup runs only when both the context and the registry are
					// non-null. A lookup that throws, returns null, or returns UnresolvedFunction
					// rejects the entry.
					if (this.Context != null)
					{
						IFunctionRegistry registry = this.Context.DU(this.Request.X().k());
						if (registry != null)
						{
							IFunctionInfo function;
							try
							{
								function = registry.rB(entry.n(), 2, null);
							}
							catch (Exception)
							{
								function = null;
							}
							if (function == null || function is UnresolvedFunction)
							{
								return false;
							}
						}
					}
					// Nested aggregate arguments are checked recursively, so SUM(MAX(x)) needs
					// both SUM and MAX to be allowed.
					foreach (IExpression2 argument in ((IAggregateFunction)entry).L().H())
					{
						if (argument is IAggregateFunction && !this.IsFunctionAllowed((ColumnEntry)argument))
						{
							return false;
						}
					}
					result = true;
				}
			}
			else if (entry is IColumnReference)
			{
				result = this.SubqueriesAllowed;
			}
			else if (entry is INamedParameter)
			{
				result = true;
			}
			else if (entry is IFormulaExpression)
			{
				// Formula expressions are allowed only on a DataProvider2 whose NK call returns
				// true. NK receives false as its second argument.
				result = this.Context is DataProvider2 && ((DataProvider2)this.Context).NK(ColumnKind.SupportsFormulas, false);
			}
			else if (entry is IRawExpression)
			{
				result = false;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// A null source is accepted. Any of the four tests on the item rejects it.
		/// </summary>
		protected internal virtual bool IsSourceAllowed(SelectItem item)
		{
			bool result;
			if (item == null)
			{
				result = true;
			}
			else if (item.Va())
			{
				result = false;
			}
			else if (item.VF())
			{
				result = false;
			}
			else if (item.VR())
			{
				result = false;
			}
			else if (global::ValueHelper.m(item.G()))
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Both operands are evaluated before they are combined, with no short-circuit. This way
		/// the right side still records its pending items when the left side fails.
		/// </summary>
		protected internal virtual bool IsConditionAllowed(IExpression2 expression)
		{
			bool result;
			if (expression is IBinaryExpression)
			{
				IBinaryExpression binary = (IBinaryExpression)expression;
				bool leftAllowed = this.IsConditionAllowed(binary.R());
				bool rightAllowed = this.IsConditionAllowed(binary.k());
				if (leftAllowed && rightAllowed)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else if (expression is IUnaryExpression)
			{
				result = this.IsConditionAllowed(((IUnaryExpression)expression).t());
			}
			else if (expression is IHeaderNode)
			{
				result = this.SubqueriesAllowed;
			}
			else if (expression is ITerminalNode)
			{
				if (((ITerminalNode)expression).m().hZ().Va())
				{
					result = false;
				}
				else
				{
					result = this.SubqueriesAllowed;
				}
			}
			else if (expression is IComparisonExpression && (ValueHelper.Iv(QueryValidator.NoFormulaLabel, this.ModeName) || !this.SubqueriesAllowed))
			{
				IComparisonExpression comparison = (IComparisonExpression)expression;
				bool leftAllowed = this.IsValueAllowed(comparison.m());
				bool rightAllowed = this.IsValueAllowed(comparison.y());
				if (leftAllowed && rightAllowed)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// The aggregate branch applies only in NoFormula mode. It repeats the registry lookup from
		/// IsFunctionAllowed and then checks each argument as a condition.
		/// </summary>
		protected internal virtual bool IsValueAllowed(IExpression2 expression)
		{
			bool result;
			if (expression is IAggregateFunction && ValueHelper.Iv(QueryValidator.NoFormulaLabel, this.ModeName))
			{
				if (this.Context != null)
				{
					IFunctionRegistry registry = this.Context.DU(this.Request.X().k());
					if (registry != null)
					{
						IFunctionInfo function;
						try
						{
							function = registry.rB(((ColumnEntry)expression).n(), 2, null);
						}
						catch (Exception)
						{
							function = null;
						}
						if (function == null || function is UnresolvedFunction)
						{
							return false;
						}
					}
				}
				foreach (IExpression2 argument in ((IAggregateFunction)expression).L().H())
				{
					if (expression is IAggregateFunction && !this.IsConditionAllowed(argument))
					{
						return false;
					}
				}
				result = true;
			}
			else if (expression is IUnsupportedClause)
			{
				result = this.SubqueriesAllowed;
				if (!result)
				{
					// A clause rejected because subqueries are off is queued here.
					// ValidateStatement later attaches the queue to a Partial plan.
					this.AddPending(expression);
				}
				result = this.SubqueriesAllowed;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// A missing clause passes. An existing one needs HavingAllowed, and then its condition
		/// must pass as well.
		/// </summary>
		protected internal virtual bool IsHavingAllowed(IHavingClause having)
		{
			bool result;
			if (having != null)
			{
				if (!this.HavingAllowed)
				{
					result = false;
				}
				else
				{
					result = this.IsConditionAllowed(having);
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		protected internal virtual bool IsOrderAllowed(IAttribute attribute)
		{
			bool result = this.OrderByAllowed;
			return result;
		}

		protected internal virtual bool IsGroupAllowed(IExpression2 expression)
		{
			bool result = this.GroupByAllowed;
			return result;
		}

		protected internal virtual bool IsLimitAllowed(IExpression2 expression)
		{
			bool result = this.LimitAllowed;
			return result;
		}

		protected internal virtual bool IsOffsetAllowed(IExpression2 expression)
		{
			bool result = this.OffsetAllowed;
			return result;
		}

		/// <summary>
		/// Without a DataProvider2 context, no feature is ever reported. All flags then come out
		/// false.
		/// </summary>
		protected internal virtual bool HasFeature(string feature)
		{
			bool result;
			if (this.Context is DataProvider2)
			{
				result = ((DataProvider2)this.Context).DZ(feature);
			}
			else
			{
				result = false;
			}
			return result;
		}

		protected internal virtual string[] GetRequiredFeatureNames()
		{
			string[] result = FeatureNames.j();
			return result;
		}

		/// <summary>
		/// The list is created lazily. ValidateRequest resets it to null for each request, so items
		/// never carry over between validations.
		/// </summary>
		protected internal void AddPending(object item)
		{
			if (this.pendingItems == null)
			{
				this.pendingItems = new IssueList<object>();
			}
			this.pendingItems.Add(item);
		}

		/// <summary>
		/// Unlike pendingItems, the annotation map is not reset per request. SetFormulas receives
		/// every pair added since the map was created.
		/// </summary>
		protected internal void AddAnnotation(object key, object value)
		{
			if (this.annotations == null)
			{
				this.annotations = new ColumnIndexMap<object, object>();
			}
			this.annotations.n(key, value);
		}

		/// <summary>
		/// Each call starts from a fresh Supported plan. The early returns create separate
		/// PlanResult objects instead of returning this.plan.
		/// </summary>
		private QueryPlan ValidateRequest(QueryRequest request)
		{
			this.Request = request;
			this.plan = new PlanResult(PlanStatus.Supported);
			this.pendingItems = null;
			// The statement is inspected only when request.i() equals 1. Any other value is
			// reported as Supported without checks.
			if (request.i() == 1)
			{
				ExpressionWrapper wrapper = request.X();
				if (wrapper.k() == null)
				{
					return new PlanResult(PlanStatus.Unsupported);
				}
				if (wrapper.o() != null)
				{
					return this.ValidateStatement(wrapper.o());
				}
			}
			return new PlanResult(PlanStatus.Supported);
		}

		/// <summary>
		/// Umbrella features widen several flags at once. For example, "aggs" with "outerjoins"
		/// enables all aggregates except COUNT_DISTINCT, plus left and right joins. Full, inner,
		/// cross, natural and comma joins stay off unless "joins" or their own names are present.
		/// </summary>
		private void LoadFeatures()
		{
			bool allAggregates = this.HasFeature("aggs");
			this.CountAllowed = (allAggregates || this.HasFeature("count"));
			this.AvgAllowed = (allAggregates || this.HasFeature("avg"));
			this.MaxAllowed = (allAggregates || this.HasFeature("max"));
			this.MinAllowed = (allAggregates || this.HasFeature("min"));
			this.SumAllowed = (allAggregates || this.HasFeature("sum"));
			this.CountDistinctAllowed = this.HasFeature("countdistinct");
			this.StdevAllowed = (allAggregates || this.HasFeature("stdev"));
			this.StdevpAllowed = (allAggregates || this.HasFeature("stdevp"));
			this.VarAllowed = (allAggregates || this.HasFeature("var"));
			this.VarpAllowed = (allAggregates || this.HasFeature("varp"));
			bool allJoins = this.HasFeature("joins");
			bool outerJoins = this.HasFeature("outerjoins");
			this.LeftJoinAllowed = (allJoins || outerJoins || this.HasFeature("leftjoins"));
			this.RightJoinAllowed = (allJoins || outerJoins || this.HasFeature("rightjoins"));
			this.FullJoinAllowed = (allJoins || this.HasFeature("fulljoins"));
			this.InnerJoinAllowed = (allJoins || this.HasFeature("innerjoins"));
			this.CrossJoinAllowed = (allJoins || this.HasFeature("crossjoins"));
			this.NaturalJoinAllowed = (allJoins || this.HasFeature("natualjoins"));
			this.CommaJoinAllowed = (allJoins || this.HasFeature("commajoins"));
			this.SubqueriesAllowed = this.HasFeature("subqueries");
			this.HavingAllowed = this.HasFeature("having");
			this.OrderByAllowed = this.HasFeature("orderby");
			this.GroupByAllowed = this.HasFeature("groupby");
			this.LimitAllowed = this.HasFeature("limit");
			this.OffsetAllowed = this.HasFeature("offset");
			// ModeName comes from the provider's QueryMode setting when the context is a
			// DataProvider2. Otherwise it comes from OperationRegistry.DefaultFormat. Both calls
			// pass PartialLabel as the second argument.
			if (this.Context is DataProvider2)
			{
				this.ModeName = ((DataProvider2)this.Context).Nr(ColumnKind.QueryMode, QueryValidator.PartialLabel);
				return;
			}
			this.ModeName = OperationRegistry.DefaultFormat.q(ColumnKind.QueryMode, QueryValidator.PartialLabel);
		}

		public QueryValidator()
		{
		}

		/// <summary>
		/// These labels are compared with ModeName to choose the Partial and NoFormula behaviours
		/// in the checks above.
		/// </summary>
		public static string FullLabel = "Full";

		public static string PartialLabel = "Partial";

		public static string NoFormulaLabel = "NoFormula";

		protected bool CountAllowed;

		protected bool AvgAllowed;

		protected bool MaxAllowed;

		protected bool MinAllowed;

		protected bool SumAllowed;

		protected bool CountDistinctAllowed;

		protected bool StdevAllowed;

		protected bool StdevpAllowed;

		protected bool VarAllowed;

		protected bool VarpAllowed;

		protected bool LeftJoinAllowed;

		protected bool RightJoinAllowed;

		protected bool FullJoinAllowed;

		protected bool InnerJoinAllowed;

		protected bool CrossJoinAllowed;

		protected bool NaturalJoinAllowed;

		protected bool CommaJoinAllowed;

		protected bool SubqueriesAllowed;

		protected bool HavingAllowed;

		protected bool OrderByAllowed;

		protected bool GroupByAllowed;

		protected bool LimitAllowed;

		protected bool OffsetAllowed;

		/// <summary>
		/// Read by ValidateStatement, IsConditionAllowed and IsValueAllowed to switch between the
		/// mode-specific rules.
		/// </summary>
		protected string ModeName;

		protected IDataProvider Context;

		protected QueryRequest Request;

		private PlanResult plan;

		private IssueList<object> pendingItems;

		private ColumnIndexMap<object, object> annotations;
	}
}

/*
 * Decides how much of a parsed query a data provider can run itself, and caches schema metadata.
 * QueryPlanBuilder reads capability flags from the provider once in SetProvider. BuildPlan then
 * walks the query tree under a lock, lowering a PlanResult from Supported to Partial or
 * Unsupported. On that plan it records the offending nodes by IssueKind, a list of pending items
 * and any resolved formulas. CachingProviderFactory picks a schema provider from connection
 * settings, and CachedSchemaProvider keeps schema and field lookups in memory in front of another
 * source, while ColumnComparer orders FieldInfo records by catalog, schema, table and column.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace ExcelOnline.Settings
{
  /// <summary>
  /// Holds per-run state that Analyze resets on every call, so one instance validates one query at
  /// a time. SetProvider must run before BuildPlan; otherwise every capability flag keeps its
  /// default false.
  /// </summary>
  internal class QueryPlanBuilder : ValidatorBase
  {
    /// <summary>
    /// Capability flags, filled only by LoadFeatures from provider feature names. A false flag
    /// makes the matching part of the query Partial or Unsupported in ValidateQuery.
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
    protected bool AllowLimit;
    protected bool AllowOffset;
    protected bool AllowNestedTables;
    protected bool AllowUnion;
    /// <summary>
    /// Compared case-insensitively against PartialFormula and NoFormula. It chooses how WHERE
    /// clauses and comparisons are judged, and LoadFeatures passes PartialFormula as the default
    /// when reading it.
    /// </summary>
    protected string FormulaLevel;
    protected IDataProvider Provider;
    /// <summary>
    /// Set by Analyze. IsAggregateAllowed, IsExpressionValid and CollectFormulas read its
    /// expression context and root, so they only work during a validation run.
    /// </summary>
    protected QueryRequest Request;
    /// <summary>
    /// currentPlan, pendingItems and formulas are per-run state reset by Analyze. pendingItems and
    /// formulas stay null until the first item is added.
    /// </summary>
    private PlanResult currentPlan;
    private IssueList<object> pendingItems;
    private ColumnIndexMap<object, object> formulas;
    public static string FullFormula = "Full";
    public static string PartialFormula = "Partial";
    public static string NoFormula = "NoFormula";
    /// <summary>
    /// Identity-only sentinels that carry no data and are told apart by reference. MissingValue
    /// stands for a WHERE issue that has no specific node.
    /// </summary>
    public static object MissingValue = new object();
    public static object EmptyMarker = new object();
    /// <summary>
    /// Maps each IssueKind to the nodes that triggered it. A kind can be present with an empty list
    /// when AddIssue was called with a null item.
    /// </summary>
    private ColumnIndexMap<IssueKind, IssueList<object>> issuesByKind = new ColumnIndexMap<IssueKind, IssueList<object>>();
    /// <summary>
    /// The lock serializes runs because Analyze overwrites the shared per-run fields, and two
    /// concurrent calls would otherwise mix their issues. For a DataProvider2, the request first
    /// passes through QueryRewriter with that provider's options, so validation sees the rewritten
    /// tree.
    /// </summary>
    public virtual QueryPlan BuildPlan(QueryRequest request)
    {
      QueryPlan plan;
      lock (this)
      {
        if (Provider is DataProvider2)
        {
          var dataProvider = (DataProvider2)Provider;
          plan = this.Analyze(QueryRewriter.Rewrite(request, dataProvider.GetRewriteOptions()));
        }
        else
        {
          plan = this.Analyze(request);
        }
      }

      QueryPlan result = plan;
      return result;
    }

    /// <summary>
    /// Returns a fresh Unsupported plan without looking at the request.
    /// </summary>
    public virtual QueryPlan CreateEmptyPlan(QueryRequest request)
    {
      QueryPlan plan = new PlanResult(PlanStatus.Unsupported);
      return plan;
    }

    /// <summary>
    /// Reloads every capability flag at once, so switching providers replaces all earlier flags.
    /// The cast requires the argument to be a DataProvider2 or null.
    /// </summary>
    public void SetProvider(IDataProvider provider)
    {
      Provider = (DataProvider2)provider;
      LoadFeatures();
    }

    public IDataProvider GetProvider()
    {
      IDataProvider provider = Provider;
      return provider;
    }

    /// <summary>
    /// Checks one query node, and for a SelectQuery both of its branches first; all of them write
    /// into the same currentPlan and issue map set up by Analyze. Each failed check lowers the
    /// status through SetStatus, which never raises it back, and records the node under its
    /// IssueKind. Column, WHERE, GROUP BY, HAVING, ORDER BY, LIMIT and OFFSET failures give
    /// Partial. Union, statement, table and join failures give Unsupported.
    /// </summary>
    protected internal virtual QueryPlan ValidateQuery(QueryNode node)
    {
      // Branches are validated before the union check itself, so their issues are listed ahead of
      // the union's own.
      if (node is SelectQuery)
      {
        var union = (SelectQuery)node;
        ValidateQuery(union.GetLeft());
        ValidateQuery(union.GetRight());
        if (!IsUnionAllowed(union))
        {
          currentPlan.SetStatus(PlanStatus.Unsupported);
          AddIssue(null, IssueKind.Union);
        }
      }
      else if (node is IQueryStatement)
      {
        // Any other statement node is unsupported outright. A null item is recorded, so only the
        // Statement key is created and nothing is added to pendingItems.
        currentPlan.SetStatus(PlanStatus.Unsupported);
        AddIssue(null, IssueKind.Statement);
      }

      // Each output column goes through IsAggregateAllowed, and a rejected column only lowers the
      // plan to Partial.
      foreach (ColumnEntry column in node.GetColumns())
      {
        if (!this.IsAggregateAllowed(column))
        {
          currentPlan.SetStatus(PlanStatus.Partial);
          AddIssue(column, IssueKind.Column);
        }
      }

      // Definitions list their tables directly; other nodes expose a single table through
      // GetTable.
      if (node is IDefinition)
      {
        foreach (SelectItem item in ((IDefinition)node).GetTables())
        {
          if (!IsSelectItemAllowed(item))
          {
            currentPlan.SetStatus(PlanStatus.Unsupported);
            AddIssue(item, IssueKind.Table);
          }
        }
      }
      else if (!IsSelectItemAllowed(node.GetTable()))
      {
        currentPlan.SetStatus(PlanStatus.Unsupported);
        AddIssue(node.GetTable(), IssueKind.Table);
      }

      ColumnCollection<IJoinClause> joins = node.GetJoins();
      if (joins != null)
      {
        foreach (IJoinClause join in joins)
        {
          if (!this.IsJoinKindAllowed(join))
          {
            currentPlan.SetStatus(PlanStatus.Unsupported);
            AddIssue(join, IssueKind.Join);
          }
        }
      }

      // More than one table in the FROM list counts as a comma join, so two tables need
      // AllowCommaJoins. The whole table collection is recorded as one issue item.
      if (node is IDefinition)
      {
        ColumnCollection<SelectItem> tables = ((IDefinition)node).GetTables();
        if (tables != null && tables.GetCount() > 1 && !AllowCommaJoins)
        {
          currentPlan.SetStatus(PlanStatus.Unsupported);
          AddIssue(tables, IssueKind.Join);
        }
      }

      // Formulas are collected first in every mode. In PartialFormula mode the plan is marked
      // Partial even when every condition passes, and the result of IsConditionAllowed is
      // discarded, so it runs only for the pending items it may add. MissingValue is recorded only
      // if no WHERE issue exists yet, for example from a union branch. In other modes only a
      // failed condition marks Partial, and it is recorded with a null item.
      if (node.GetWhere() != null)
      {
        CollectFormulas(node.GetWhere());
        if (ValueHelper.EqualsIgnoreCase(PartialFormula, FormulaLevel))
        {
          currentPlan.SetStatus(PlanStatus.Partial);
          this.IsConditionAllowed(node.GetWhere());
          if (!issuesByKind.ContainsKey(IssueKind.Where))
          {
            AddIssue(MissingValue, IssueKind.Where);
          }
        }
        else if (!this.IsConditionAllowed(node.GetWhere()))
        {
          currentPlan.SetStatus(PlanStatus.Partial);
          AddIssue(null, IssueKind.Where);
        }
      }

      // Each grouping is checked on its own. With AllowGroupBy false, GROUP BY a, b, c records
      // three GroupBy items.
      if (node.GetGroupBy() != null)
      {
        foreach (IExpression2 grouping in node.GetGroupBy())
        {
          if (!this.IsGroupByAllowed(grouping))
          {
            currentPlan.SetStatus(PlanStatus.Partial);
            AddIssue(grouping, IssueKind.GroupBy);
          }
        }
      }

      // HAVING exists only on definitions; other node kinds skip this check.
      if (node is IDefinition && ((IDefinition)node).GetHaving() != null)
      {
        if (!IsHavingAllowed(((IDefinition)node).GetHaving()))
        {
          currentPlan.SetStatus(PlanStatus.Partial);
          AddIssue(null, IssueKind.Having);
        }
      }

      if (node.GetOrderBy() != null)
      {
        foreach (IAttribute ordering in node.GetOrderBy())
        {
          if (!this.IsOrderByAllowed(ordering))
          {
            currentPlan.SetStatus(PlanStatus.Partial);
            AddIssue(ordering, IssueKind.OrderBy);
          }
        }
      }

      // The limit expression itself is recorded, so the plan's issue list points at the exact
      // node.
      if (node.GetLimit() != null)
      {
        if (!this.IsLimitAllowed(node.GetLimit()))
        {
          currentPlan.SetStatus(PlanStatus.Partial);
          AddIssue(node.GetLimit(), IssueKind.Limit);
        }
      }

      // A zero offset is never checked. A non-literal offset, or a literal whose conversion
      // throws, keeps offsetValue at -1 and is still checked.
      if (node.GetOffset() != null)
      {
        IExpression2 offset = node.GetOffset();
        int offsetValue = -1;
        if (offset.IsLiteral())
        {
          ILimitCounter literal = offset.GetLiteral();
          try
          {
            offsetValue = literal.ToInt32(-1);
          }
          catch (Exception)
          {
          }
        }

        // Example: OFFSET 0 gives offsetValue 0 and skips the check. OFFSET 10 gives 10 and is
        // rejected when AllowOffset is false.
        if (offsetValue != 0 && !IsOffsetAllowed(offset))
        {
          currentPlan.SetStatus(PlanStatus.Partial);
          AddIssue(node.GetOffset(), IssueKind.Offset);
        }
      }

      // Subclass hook, called after all built-in checks and before the status test below. An
      // override can still add issues or change the status, and they will be attached.
      OnQueryValidated(node);
      // The pending items and the issue map are attached only to Partial or Unsupported plans, so
      // a Supported plan carries neither. Formulas are attached in every case and may be null.
      if (currentPlan.GetStatus() == PlanStatus.Partial || currentPlan.GetStatus() == PlanStatus.Unsupported)
      {
        currentPlan.SetPendingItems(pendingItems);
        currentPlan.SetIssuesByKind(issuesByKind);
      }

      currentPlan.SetFormulas(formulas);
      QueryPlan result = currentPlan;
      return result;
    }

    /// <summary>
    /// Maps each join kind to its flag. Any kind not listed is rejected.
    /// </summary>
    protected internal virtual bool IsJoinKindAllowed(IJoinClause join)
    {
      bool allowed;
      switch (join.GetKind())
      {
        case JoinKind.Left:
          allowed = AllowLeftJoins;
          break;
        case JoinKind.Right:
          allowed = AllowRightJoins;
          break;
        case JoinKind.Full:
          allowed = AllowFullJoins;
          break;
        case JoinKind.Inner:
          allowed = AllowInnerJoins;
          break;
        case JoinKind.Cross:
          allowed = AllowCrossJoins;
          break;
        case JoinKind.Natural:
          allowed = AllowNaturalJoins;
          break;
        case JoinKind.Comma:
          allowed = AllowCommaJoins;
          break;
        default:
          allowed = false;
          break;
      }

      return allowed;
    }

    /// <summary>
    /// Judges one select-list entry. For an aggregate, the name is first tested against the
    /// disabled flags, matched case-insensitively, and COUNT and COUNT_BIG share AllowCount. A name
    /// that passes must also resolve in the provider's function registry when both exist, and every
    /// nested aggregate argument must pass the same test recursively. Other entry kinds are decided
    /// by their type alone.
    /// </summary>
    protected internal virtual bool IsAggregateAllowed(ColumnEntry column)
    {
      bool allowed;
      if (column is IAggregateFunction)
      {
        var name = column.GetName();
        var qualifier = column.GetQualifier();
        if (!AllowCount && (ValueHelper.EqualsIgnoreCase("COUNT", name) || ValueHelper.EqualsIgnoreCase("COUNT_BIG", name)))
        {
          allowed = false;
        }
        else if (!this.AllowAvg && ValueHelper.EqualsIgnoreCase("AVG", name))
        {
          allowed = false;
        }
        else if (!AllowMax && ValueHelper.EqualsIgnoreCase("MAX", name))
        {
          allowed = false;
        }
        else if (!AllowMin && ValueHelper.EqualsIgnoreCase("MIN", name))
        {
          allowed = false;
        }
        else if (!AllowSum && ValueHelper.EqualsIgnoreCase("SUM", name))
        {
          allowed = false;
        }
        else if (!AllowCountDistinct && ValueHelper.EqualsIgnoreCase("COUNT_DISTINCT", name))
        {
          allowed = false;
        }
        else if (!AllowStdev && ValueHelper.EqualsIgnoreCase("STDEV", name))
        {
          allowed = false;
        }
        else if (!AllowStdevp && ValueHelper.EqualsIgnoreCase("STDEVP", name))
        {
          allowed = false;
        }
        else if (!AllowVar && ValueHelper.EqualsIgnoreCase("VAR", name))
        {
          allowed = false;
        }
        else if (!AllowVarp && ValueHelper.EqualsIgnoreCase("VARP", name))
        {
          allowed = false;
        }
        else
        {
          // The registry is fetched for the current request's context, so this needs Request from
          // Analyze. A lookup that throws counts as not found, and so does an UnresolvedFunction
          // result.
          if (Provider != null)
          {
            IFunctionRegistry registry = Provider.GetFunctionRegistry(Request.GetExpression().GetContext());
            if (registry != null)
            {
              IFunctionInfo function;
              try
              {
                function = registry.FindFunction(column.GetName(), 2, null);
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

          // Only arguments that are themselves aggregates are checked. For example, SUM(MAX(x)) is
          // rejected when MAX is disabled, even though SUM is enabled.
          foreach (IExpression2 argument in ((IAggregateFunction)column).GetArguments())
          {
            if (argument is IAggregateFunction && !this.IsAggregateAllowed((ColumnEntry)argument))
            {
              return false;
            }
          }

          allowed = true;
        }
      }
      else if (column is IColumnReference)
      {
        // A column reference entry is accepted exactly when subqueries are enabled.
        allowed = AllowSubqueries;
      }
      else if (column is INamedParameter)
      {
        // Named parameters are always accepted in the select list.
        allowed = true;
      }
      else if (column is IFormulaExpression)
      {
        // Formulas count as supported only when the provider is a DataProvider2 that enables
        // them, and the default is false.
        allowed = Provider is DataProvider2 && ((DataProvider2)Provider).GetBoolean(ColumnKind.SupportsFormulas, false);
      }
      else if (column is IRawExpression)
      {
        // Raw expressions and any unrecognised entry type are rejected.
        allowed = false;
      }
      else
      {
        allowed = false;
      }

      return allowed;
    }

    /// <summary>
    /// A table source passes only if it is a plainly named table. Nested ones need
    /// AllowNestedTables, functions and subqueries are rejected here in every case, and an empty
    /// table name is rejected.
    /// </summary>
    protected internal virtual bool IsSelectItemAllowed(SelectItem item)
    {
      bool allowed;
      if (!AllowNestedTables && item.IsNested())
      {
        allowed = false;
      }
      else if (item.IsFunction())
      {
        allowed = false;
      }
      else if (item.IsSubquery())
      {
        allowed = false;
      }
      else if (global::ValueHelper.IsEmpty(item.GetTableName()))
      {
        allowed = false;
      }
      else
      {
        allowed = true;
      }

      return allowed;
    }

    /// <summary>
    /// Walks a condition tree and returns true only if every leaf passes. Both sides of a binary
    /// node are evaluated before they are combined, so the right side still adds its pending items
    /// through IsExpressionValid even when the left side has already failed.
    /// </summary>
    protected internal virtual bool IsConditionAllowed(IExpression2 condition)
    {
      bool allowed;
      if (condition is IBinaryExpression)
      {
        var binary = (IBinaryExpression)condition;
        var leftAllowed = this.IsConditionAllowed(binary.GetLeft());
        var rightAllowed = this.IsConditionAllowed(binary.GetRight());
        if (leftAllowed && rightAllowed)
        {
          allowed = true;
        }
        else
        {
          allowed = false;
        }
      }
      else if (condition is IUnaryExpression)
      {
        allowed = this.IsConditionAllowed(((IUnaryExpression)condition).GetOperand());
      }
      else if (condition is IHeaderNode)
      {
        // Subquery header nodes follow AllowSubqueries.
        allowed = AllowSubqueries;
      }
      else if (condition is ITerminalNode)
      {
        // For a subquery leaf, a nested table is rejected first when nested tables are off;
        // otherwise the result is AllowSubqueries.
        if (!AllowNestedTables && ((ITerminalNode)condition).GetSubquery().GetTable().IsNested())
        {
          allowed = false;
        }
        else
        {
          allowed = AllowSubqueries;
        }
      }
      else if (condition is IComparisonExpression && (ValueHelper.EqualsIgnoreCase(NoFormula, FormulaLevel) || !AllowSubqueries))
      {
        // Comparisons are inspected only in NoFormula mode or when subqueries are disabled;
        // otherwise they reach the final branch and pass. Example: in PartialFormula mode with
        // subqueries enabled, any comparison is accepted unchecked.
        var comparison = (IComparisonExpression)condition;
        var leftAllowed = IsExpressionValid(comparison.GetLeft());
        var rightAllowed = IsExpressionValid(comparison.GetRight());
        if (leftAllowed && rightAllowed)
        {
          allowed = true;
        }
        else
        {
          allowed = false;
        }
      }
      else
      {
        // Any other node kind passes.
        allowed = true;
      }

      return allowed;
    }

    /// <summary>
    /// Checks one side of a comparison. Aggregates get a registry lookup only in NoFormula mode,
    /// and then each argument is run through IsConditionAllowed. An IUnsupportedClause depends on
    /// AllowSubqueries and, when rejected, goes into pendingItems with no IssueKind entry.
    /// Everything else is valid.
    /// </summary>
    protected internal virtual bool IsExpressionValid(IExpression2 expression)
    {
      bool valid;
      if (expression is IAggregateFunction && ValueHelper.EqualsIgnoreCase(NoFormula, FormulaLevel))
      {
        var aggregate = (IAggregateFunction)expression;
        // Uses the same registry rule as IsAggregateAllowed: a missing registry skips the lookup,
        // while a throwing lookup or an UnresolvedFunction rejects the aggregate.
        if (Provider != null)
        {
          var registry = Provider.GetFunctionRegistry(Request.GetExpression().GetContext());
          if (registry != null)
          {
            IFunctionInfo function = null;
            try
            {
              function = registry.FindFunction(((ColumnEntry)aggregate).GetName(), 2, null);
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

        foreach (IExpression2 argument in aggregate.GetArguments())
        {
          if (expression is IAggregateFunction && !this.IsConditionAllowed(argument))
          {
            return false;
          }
        }

        valid = true;
      }
      else if (expression is IUnsupportedClause)
      {
        if (!AllowSubqueries)
        {
          AddPending(expression);
        }

        valid = AllowSubqueries;
      }
      else
      {
        valid = true;
      }

      return valid;
    }

    /// <summary>
    /// Descends only through binary and unary nodes to find comparisons with a named parameter on
    /// the left. Each one must be either an equality against a constant or a comparison node that
    /// is also an ITerminalNode. For every match, whatever ResolveFormula returns is recorded,
    /// keyed by the comparison node.
    /// </summary>
    private void CollectFormulas(IExpression2 expression)
    {
      if (expression is IBinaryExpression)
      {
        var binary = (IBinaryExpression)expression;
        CollectFormulas(binary.GetLeft());
        CollectFormulas(binary.GetRight());
      }
      else if (expression is IUnaryExpression)
      {
        var unary = (IUnaryExpression)expression;
        CollectFormulas(unary.GetOperand());
      }
      else if (expression is IComparisonExpression)
      {
        var comparison = (IComparisonExpression)expression;
        bool isMatch = (comparison.GetOperator() == ComparisonOperator.Equal && comparison.GetRight() is IConstantExpression || expression is ITerminalNode) && comparison.GetLeft() is INamedParameter;
        if (isMatch)
        {
          // The parameter name is qualified with the text of the request's root expression before
          // the lookup.
          string name = ValueHelper.QualifyName(((INamedParameter)comparison.GetLeft()).GetName(), ((IExpression)Request.GetExpression().GetRoot()).GetText());
          object formula = ResolveFormula(name, ((IComparisonExpression)expression).GetText());
          if (formula != null)
          {
            this.RecordFormula(expression, formula);
          }
        }
      }
    }

    /// <summary>
    /// Returns null here, so CollectFormulas records nothing unless a subclass overrides this with
    /// a lookup by qualified name and comparison text.
    /// </summary>
    protected internal virtual object ResolveFormula(string name, string text)
    {
      object formula = null;
      return formula;
    }

    /// <summary>
    /// A null clause is accepted. A present one needs AllowHaving and then must pass
    /// IsConditionAllowed.
    /// </summary>
    protected internal virtual bool IsHavingAllowed(IHavingClause having)
    {
      bool allowed;
      if (having != null)
      {
        if (!AllowHaving)
        {
          allowed = false;
        }
        else
        {
          allowed = this.IsConditionAllowed(having);
        }
      }
      else
      {
        allowed = true;
      }

      return allowed;
    }

    /// <summary>
    /// These checks ignore their argument and return the flag, so every item of that kind gets the
    /// same answer.
    /// </summary>
    protected internal virtual bool IsOrderByAllowed(IAttribute ordering)
    {
      bool allowed = AllowOrderBy;
      return allowed;
    }

    protected internal virtual bool IsGroupByAllowed(IExpression2 grouping)
    {
      bool allowed = AllowGroupBy;
      return allowed;
    }

    protected internal virtual bool IsLimitAllowed(IExpression2 limit)
    {
      bool allowed = AllowLimit;
      return allowed;
    }

    protected internal virtual bool IsOffsetAllowed(IExpression2 offset)
    {
      bool allowed = this.AllowOffset;
      return allowed;
    }

    protected internal virtual bool IsUnionAllowed(SelectQuery query)
    {
      bool allowed = this.AllowUnion;
      return allowed;
    }

    /// <summary>
    /// Any provider that is not a DataProvider2, including null, reports no features, which leaves
    /// every capability flag false.
    /// </summary>
    protected internal virtual bool HasFeature(string feature)
    {
      bool supported;
      if (Provider is DataProvider2)
      {
        supported = ((DataProvider2)Provider).SupportsFeature(feature);
      }
      else
      {
        supported = false;
      }

      return supported;
    }

    protected internal virtual string[] GetSupportedNames()
    {
      string[] names = FeatureNames.GetAll();
      return names;
    }

    /// <summary>
    /// Creates the list for the kind even when item is null, so the kind counts as present in later
    /// ContainsKey checks. A non-null item is added both to its kind's list and to pendingItems.
    /// </summary>
    protected internal void AddIssue(object item, IssueKind kind)
    {
      IssueList<object> items;
      bool exists = issuesByKind.ContainsKey(kind);
      if (!exists)
      {
        items = new IssueList<object>();
        issuesByKind.Set(kind, items);
      }
      else
      {
        items = issuesByKind.Get(kind);
      }

      if (item != null)
      {
        items.Add(item);
        AddPending(item);
      }
    }

    /// <summary>
    /// Creates the list lazily, so a run with no pending items hands null to the plan.
    /// </summary>
    protected internal void AddPending(object item)
    {
      if (pendingItems == null)
      {
        pendingItems = new IssueList<object>();
      }

      pendingItems.Add(item);
    }

    /// <summary>
    /// Creates the map lazily, so a run that resolves no formulas leaves the plan's formulas null.
    /// </summary>
    protected internal void RecordFormula(object expression, object formula)
    {
      if (formulas == null)
      {
        formulas = new ColumnIndexMap<object, object>();
      }

      formulas.Set(expression, formula);
    }

    /// <summary>
    /// Resets all per-run state, then validates only single-statement requests. A request with zero
    /// or several statements, or one with no root, returns a fresh Supported plan without any
    /// checks, and a missing context returns Unsupported. Only the root path returns currentPlan
    /// with its recorded issues.
    /// </summary>
    private QueryPlan Analyze(QueryRequest request)
    {
      Request = request;
      currentPlan = new PlanResult(PlanStatus.Supported);
      pendingItems = null;
      issuesByKind = new ColumnIndexMap<IssueKind, IssueList<object>>();
      formulas = null;
      if (request.GetStatementCount() == 1)
      {
        ExpressionWrapper expression = request.GetExpression();
        if (expression.GetContext() == null)
        {
          return new PlanResult(PlanStatus.Unsupported);
        }
        else if (expression.GetRoot() != null)
        {
          return ValidateQuery(expression.GetRoot());
        }
      }

      return new PlanResult(PlanStatus.Supported);
    }

    /// <summary>
    /// Turns provider feature names into flags, where group names widen access. "aggs" enables
    /// every aggregate flag except count-distinct, which only its own name sets. "joins" enables
    /// all join kinds, and "outerjoins" enables left and right joins but not full. Example: a
    /// provider with only "outerjoins" and "innerjoins" allows LEFT, RIGHT and INNER, but rejects
    /// FULL and CROSS.
    /// </summary>
    private void LoadFeatures()
    {
      bool allAggregates = this.HasFeature("aggs");
      AllowCount = allAggregates || this.HasFeature("count");
      this.AllowAvg = allAggregates || this.HasFeature("avg");
      AllowMax = allAggregates || this.HasFeature("max");
      AllowMin = allAggregates || this.HasFeature("min");
      AllowSum = allAggregates || this.HasFeature("sum");
      AllowCountDistinct = this.HasFeature("countdistinct");
      AllowStdev = allAggregates || this.HasFeature("stdev");
      AllowStdevp = allAggregates || this.HasFeature("stdevp");
      AllowVar = allAggregates || this.HasFeature("var");
      AllowVarp = allAggregates || this.HasFeature("varp");
      bool allJoins = this.HasFeature("joins");
      bool outerJoins = this.HasFeature("outerjoins");
      AllowLeftJoins = allJoins || outerJoins || this.HasFeature("leftjoins");
      AllowRightJoins = allJoins || outerJoins || this.HasFeature("rightjoins");
      AllowFullJoins = allJoins || this.HasFeature("fulljoins");
      AllowInnerJoins = allJoins || this.HasFeature("innerjoins");
      AllowCrossJoins = allJoins || this.HasFeature("crossjoins");
      AllowNaturalJoins = allJoins || this.HasFeature("natualjoins");
      AllowCommaJoins = allJoins || this.HasFeature("commajoins");
      AllowSubqueries = this.HasFeature("subqueries");
      this.AllowUnion = this.HasFeature("union");
      AllowHaving = this.HasFeature("having");
      AllowOrderBy = this.HasFeature("orderby");
      AllowGroupBy = this.HasFeature("groupby");
      AllowLimit = this.HasFeature("limit");
      this.AllowOffset = this.HasFeature("offset");
      AllowNestedTables = this.HasFeature("nestedtables");
      bool isDataProvider = Provider is DataProvider2;
      if (isDataProvider)
      {
        // PartialFormula is passed as the default whether the mode is read from the provider or,
        // for other providers, from the default format.
        FormulaLevel = ((DataProvider2)Provider).GetString(ColumnKind.FormulaMode, PartialFormula);
      }
      else
      {
        FormulaLevel = OperationRegistry.DefaultFormat.GetString(ColumnKind.FormulaMode, PartialFormula);
      }
    }

    /// <summary>
    /// Empty by default. ValidateQuery calls it once per validated node, including each union
    /// branch.
    /// </summary>
    protected internal virtual void OnQueryValidated(QueryNode node)
    {
    }
  }

  /// <summary>
  /// Carries the outcome of one validation run. Only the status is set at construction; the issue,
  /// pending and formula collections are set afterwards and may stay null.
  /// </summary>
  internal class PlanResult : QueryPlan
  {
    private PlanStatus status;
    private IssueList<object> pendingItems;
    private ColumnIndexMap<IssueKind, IssueList<object>> issuesByKind;
    private ColumnIndexMap<object, object> formulas;
    public PlanResult(PlanStatus status)
    {
      this.status = status;
    }

    /// <summary>
    /// Status only moves toward worse. Partial cannot replace Unsupported, Supported cannot replace
    /// Partial or Unsupported, and Unsupported always replaces the current value. Example: Partial,
    /// then Unsupported, then Partial ends as Unsupported.
    /// </summary>
    public void SetStatus(PlanStatus status)
    {
      if (status == PlanStatus.Partial)
      {
        if (this.status == PlanStatus.Unsupported)
        {
          return;
        }
      }
      else if (status == PlanStatus.Supported)
      {
        if (this.status == PlanStatus.Unsupported || this.status == PlanStatus.Partial)
        {
          return;
        }
      }

      this.status = status;
    }

    public void SetPendingItems(IssueList<object> items)
    {
      this.pendingItems = items;
    }

    public void SetIssuesByKind(ColumnIndexMap<IssueKind, IssueList<object>> issues)
    {
      issuesByKind = issues;
    }

    public void SetFormulas(ColumnIndexMap<object, object> formulas)
    {
      this.formulas = formulas;
    }

    public PlanStatus GetStatus()
    {
      PlanStatus result = status;
      return result;
    }

    public QueryRequest GetRequest()
    {
      QueryRequest request = null;
      return request;
    }

    public IssueList<object> GetPendingItems()
    {
      IssueList<object> items = this.pendingItems;
      return items;
    }

    public ColumnIndexMap<IssueKind, IssueList<object>> GetIssuesByKind()
    {
      ColumnIndexMap<IssueKind, IssueList<object>> issues = issuesByKind;
      return issues;
    }

    public ColumnIndexMap<object, object> GetFormulas()
    {
      ColumnIndexMap<object, object> result = formulas;
      return result;
    }
  }

  internal sealed class CachingProviderFactory
  {
    public SchemaProviderBase CreateSchemaProvider(ConnectionProperties settings)
    {
      SchemaProviderBase provider;
      // Caching is chosen only when "cachemetadata" converts to true, and false is passed as the
      // default for that conversion. Otherwise a DirectSchemaProvider is built.
      bool noCache = !ValueHelper.ToBoolean(settings.GetProperty("cachemetadata"), false);
      if (!noCache)
      {
        // SchemaCachePrefix is read only on the caching path and passed as read to the persistent
        // cache.
        string prefix = settings.GetProperty("SchemaCachePrefix");
        provider = new CachedSchemaProvider(new PersistentSchemaCache(settings, prefix), settings);
      }
      else
      {
        provider = new DirectSchemaProvider(settings);
      }

      SchemaProviderBase result = provider;
      return result;
    }
  }

  /// <summary>
  /// Keeps in-memory copies of schema-info and field-descriptor lookups over an inner source. Every
  /// other getter, and all setters, go straight to the inner source without touching these copies.
  /// Open, Invalidate and Refresh are forwarded only when the inner source is itself a
  /// SchemaProviderBase.
  /// </summary>
  internal sealed class CachedSchemaProvider : SchemaProviderBase
  {
    private ISchemaSource inner;
    private ColumnIndexMap<string, SchemaInfo[]> schemaCache;
    private ColumnIndexMap<string, FieldDescriptor[]> columnCache;
    /// <summary>
    /// Guards both cache maps. Lookups hold it across the inner fetch, so concurrent misses are
    /// serialized even for different keys.
    /// </summary>
    private object syncRoot = new object();
    public CachedSchemaProvider(ISchemaSource source, ConnectionProperties settings) : base(settings)
    {
      inner = source;
      this.schemaCache = new ColumnIndexMap<string, SchemaInfo[]>();
      columnCache = new ColumnIndexMap<string, FieldDescriptor[]>();
    }

    public override void Open()
    {
      if (inner is SchemaProviderBase)
      {
        ((SchemaProviderBase)inner).Open();
      }
    }

    /// <summary>
    /// Empties the field-descriptor map under the lock and forwards the call to the inner source
    /// when it supports it.
    /// </summary>
    public override void ClearCache()
    {
      lock (syncRoot)
      {
        columnCache.Clear();
        if (inner is SchemaProviderBase)
        {
          ((SchemaProviderBase)inner).ClearCache();
        }
      }
    }

    public override void Invalidate(string catalog, string schema, string table, string kind, string name)
    {
      if (inner is SchemaProviderBase)
      {
        ((SchemaProviderBase)inner).Invalidate(catalog, schema, table, kind, name);
      }
    }

    public override void Refresh()
    {
      if (inner is SchemaProviderBase)
      {
        ((SchemaProviderBase)inner).Refresh();
      }
    }

    public override Location[] GetLocations()
    {
      Location[] locations = inner.GetLocations();
      return locations;
    }

    public override ItemInfo[] GetItems(string catalog)
    {
      ItemInfo[] items = inner.GetItems(catalog);
      return items;
    }

    /// <summary>
    /// Any stored array counts as a hit, including an empty one. A null result from the inner
    /// source is not stored, so the next call fetches again.
    /// </summary>
    public override SchemaInfo[] GetSchemaInfos(string catalog, string schema, string table, string[] types)
    {
      SchemaInfo[] infos = null;
      lock (syncRoot)
      {
        infos = FindSchemaInfos(catalog, schema, table, types);
        if (infos == null)
        {
          infos = inner.GetSchemaInfos(catalog, schema, table, types);
          CacheSchemaInfos(catalog, schema, table, types, infos);
        }
      }

      SchemaInfo[] result = infos;
      return result;
    }

    public override TableInfo[] GetTableInfos(string catalog, string schema, string table)
    {
      TableInfo[] tables = inner.GetTableInfos(catalog, schema, table);
      return tables;
    }

    /// <summary>
    /// Unlike schema infos, an empty cached array counts as a miss and is fetched again. A table
    /// reported with no fields is therefore queried on every call.
    /// </summary>
    public override FieldDescriptor[] GetFieldDescriptors(string catalog, string schema, string table)
    {
      FieldDescriptor[] fields = null;
      lock (syncRoot)
      {
        fields = FindFieldDescriptors(catalog, schema, table);
        if (fields == null || fields.Length == 0)
        {
          fields = inner.GetFieldDescriptors(catalog, schema, table);
          CacheFieldDescriptors(catalog, schema, table, fields);
        }
      }

      FieldDescriptor[] result = fields;
      return result;
    }

    public override ProcedureParamInfo[] GetProcedureParams(string catalog, string schema, string procedure)
    {
      ProcedureParamInfo[] parameters = inner.GetProcedureParams(catalog, schema, procedure);
      return parameters;
    }

    public override FieldInfo[] GetFieldInfos(string catalog, string schema, string table)
    {
      FieldInfo[] fields = inner.GetFieldInfos(catalog, schema, table);
      return fields;
    }

    public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
    {
      PrimaryKeyInfo[] keys = inner.GetPrimaryKeys(catalog, schema, table);
      return keys;
    }

    public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction)
    {
      ForeignKeyInfo[] keys = inner.GetForeignKeys(catalog, schema, table, direction);
      return keys;
    }

    public override void SetLocations(Location[] locations)
    {
      inner.SetLocations(locations);
    }

    public override void SetItems(string catalog, ItemInfo[] items)
    {
      inner.SetItems(catalog, items);
    }

    public override void SetSchemaInfos(string catalog, string schema, string table, string[] types, SchemaInfo[] infos)
    {
      inner.SetSchemaInfos(catalog, schema, table, types, infos);
    }

    public override void SetTableInfos(string catalog, string schema, string table, TableInfo[] tables)
    {
      inner.SetTableInfos(catalog, schema, table, tables);
    }

    public override void SetFieldDescriptors(string catalog, string schema, string table, FieldDescriptor[] fields)
    {
      inner.SetFieldDescriptors(catalog, schema, table, fields);
    }

    public override void SetProcedureParams(string catalog, string schema, string procedure, ProcedureParamInfo[] parameters)
    {
      inner.SetProcedureParams(catalog, schema, procedure, parameters);
    }

    public override void SetFieldInfos(string catalog, string schema, string table, FieldInfo[] fields)
    {
      inner.SetFieldInfos(catalog, schema, table, fields);
    }

    public override void SetPrimaryKeys(string catalog, string schema, string table, PrimaryKeyInfo[] keys)
    {
      inner.SetPrimaryKeys(catalog, schema, table, keys);
    }

    public override void SetForeignKeys(string catalog, string schema, string table, int direction, ForeignKeyInfo[] keys)
    {
      inner.SetForeignKeys(catalog, schema, table, direction, keys);
    }

    /// <summary>
    /// Keys the entry by catalog, schema and table, with the table type appended and no separator.
    /// This matches the key GetSchemaInfos builds for a single requested type: a type list holding
    /// only TABLE gives the same suffix. Any array already under that key is replaced by a
    /// one-element array.
    /// </summary>
    public override void AddSchemaInfo(SchemaInfo info)
    {
      string key = OrdinalKeyBuilder.Build(info.GetCatalog(), info.GetSchema(), info.GetTable());
      bool noType = ValueHelper.IsNullOrEmpty(info.GetTableType());
      if (!noType)
      {
        key += info.GetTableType();
      }

      lock (syncRoot)
      {
        this.schemaCache.Set(key, new SchemaInfo[] { info });
      }

      if (inner is SchemaProviderBase)
      {
        ((SchemaProviderBase)inner).AddSchemaInfo(info);
      }
    }

    /// <summary>
    /// Stores fields under the same key GetFieldDescriptors builds, replacing any cached array,
    /// then forwards the call to the inner source.
    /// </summary>
    public override void AddFieldDescriptors(SelectItem item, FieldDescriptor[] fields)
    {
      string key = OrdinalKeyBuilder.Build(item.GetCatalog(), item.GetSchema(), item.GetTableName());
      lock (syncRoot)
      {
        columnCache.Set(key, fields);
      }

      if (inner is SchemaProviderBase)
      {
        ((SchemaProviderBase)inner).AddFieldDescriptors(item, fields);
      }
    }

    /// <summary>
    /// Uses the inner source's lock object when it has one, and this provider's own syncRoot
    /// otherwise.
    /// </summary>
    public override object GetSyncObject(string catalog, string schema, string table, string kind)
    {
      object syncObject;
      if (inner is SchemaProviderBase)
      {
        syncObject = ((SchemaProviderBase)inner).GetSyncObject(catalog, schema, table, kind);
      }
      else
      {
        syncObject = syncRoot;
      }

      return syncObject;
    }

    /// <summary>
    /// Only a PersistentSchemaCache inner source supplies its own cache lock; any other source
    /// falls back to syncRoot.
    /// </summary>
    public override object GetCacheSyncObject(string catalog, string schema, string table, string kind)
    {
      object syncObject;
      if (inner is PersistentSchemaCache)
      {
        syncObject = ((PersistentSchemaCache)inner).GetCacheSyncObject(catalog, schema, table, kind);
      }
      else
      {
        syncObject = syncRoot;
      }

      return syncObject;
    }

    public override long GetCacheSize()
    {
      long size;
      if (inner is SchemaProviderBase)
      {
        ((SchemaProviderBase)inner).GetCacheSize();
      }

      size = 0L;
      return size;
    }

    /// <summary>
    /// Types are joined with a NUL character after the base key, so TABLE and VIEW give the base
    /// key plus "TABLE\0VIEW". The same types in a different order are cached under a separate key.
    /// </summary>
    private void CacheSchemaInfos(string catalog, string schema, string table, string[] types, SchemaInfo[] infos)
    {
      lock (syncRoot)
      {
        if (infos != null)
        {
          string key = OrdinalKeyBuilder.Build(catalog, schema, table);
          if (types != null && types.Length > 0)
          {
            key += ValueHelper.Join("\0", types);
          }

          this.schemaCache.Set(key, infos);
        }
      }
    }

    private void CacheFieldDescriptors(string catalog, string schema, string table, FieldDescriptor[] fields)
    {
      lock (syncRoot)
      {
        if (fields != null)
        {
          string key = OrdinalKeyBuilder.Build(catalog, schema, table);
          columnCache.Set(key, fields);
        }
      }
    }

    /// <summary>
    /// Must build the key exactly as CacheSchemaInfos does; any difference would make every lookup
    /// miss and refetch.
    /// </summary>
    private SchemaInfo[] FindSchemaInfos(string catalog, string schema, string table, string[] types)
    {
      string key = OrdinalKeyBuilder.Build(catalog, schema, table);
      if (types != null && types.Length > 0)
      {
        key += ValueHelper.Join("\0", types);
      }

      SchemaInfo[] infos;
      if (this.schemaCache.ContainsKey(key))
      {
        infos = this.schemaCache.Get(key);
      }
      else
      {
        infos = null;
      }

      return infos;
    }

    private FieldDescriptor[] FindFieldDescriptors(string catalog, string schema, string table)
    {
      string key = OrdinalKeyBuilder.Build(catalog, schema, table);
      FieldDescriptor[] fields;
      if (columnCache.ContainsKey(key))
      {
        fields = columnCache.Get(key);
      }
      else
      {
        fields = null;
      }

      return fields;
    }
  }

  internal class ColumnComparer : ComparerListBase<FieldInfo>
  {
    public ColumnComparer() : base(new FieldInfo[0])
    {
    }

    /// <summary>
    /// Orders by catalog, then schema, table and column, stopping at the first difference. When
    /// either argument is null, the two compare equal. Example: two fields with the same catalog
    /// and schema but tables A and B are ordered by table alone.
    /// </summary>
    public override int Compare(FieldInfo first, FieldInfo second)
    {
      int comparison, result;
      if (first != null && second != null)
      {
        comparison = this.CompareText(first.GetCatalog(), second.GetCatalog());
        if (comparison != 0)
        {
          result = comparison;
        }
        else
        {
          comparison = this.CompareText(first.GetSchema(), second.GetSchema());
          if (comparison != 0)
          {
            result = comparison;
          }
          else
          {
            comparison = this.CompareText(first.GetTable(), second.GetTable());
            if (comparison != 0)
            {
              result = comparison;
            }
            else
            {
              result = this.CompareText(first.GetColumn(), second.GetColumn());
            }
          }
        }
      }
      else
      {
        result = 0;
      }

      return result;
    }

    /// <summary>
    /// Matches the column name case-insensitively and returns the matching FieldInfo part. An
    /// unrecognised name falls back to the table name.
    /// </summary>
    protected internal override string GetFieldValue(FieldInfo field, string name)
    {
      string value;
      if (ValueHelper.EqualsIgnoreCase("CatalogName", name))
      {
        value = field.GetCatalog();
      }
      else if (ValueHelper.EqualsIgnoreCase("SchemaName", name))
      {
        value = field.GetSchema();
      }
      else if (ValueHelper.EqualsIgnoreCase("TableName", name))
      {
        value = field.GetTable();
      }
      else if (ValueHelper.EqualsIgnoreCase("ColumnName", name))
      {
        value = field.GetColumn();
      }
      else
      {
        value = field.GetTable();
      }

      return value;
    }

    protected internal override string GetDisplayKey(FieldInfo field)
    {
      string key = null;
      return key;
    }
  }
}

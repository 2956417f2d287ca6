/*
 * Decides how much of a parsed SQL request a connected data source can run itself, and reports
 * Supported, PartiallySupported or Unsupported. It also returns the blocking nodes, errors grouped
 * by clause, and replacement bindings for some WHERE comparisons. SetCurrentState stores the
 * schema context and reads feature flags and the formula mode from it. GetItemByRef and FindItem
 * then call ValidateRequest under a lock on the instance, which resets every per-run field and
 * dispatches by statement kind. ValidateSelect visits each clause in turn, consults an overridable
 * Is*Allowed hook, and records failures through AddError and TrackUnsupported.
 */
using System;

namespace QueryRewriting
{
  internal class SqlQueryValidator : IQueryContext
  {
    /// <summary>
    /// Formula modes, matched against FormulaMode with StringUtil2.uQ; Partial is also the default
    /// that LoadFeatures falls back to.
    /// </summary>
    public static string FullFormulaMode = "Full";
    public static string PartialFormulaMode = "Partial";
    public static string NoFormulaMode = "NoFormula";
    /// <summary>
    /// Placeholder recorded under ContextKey.Where in partial formula mode when the WHERE walk
    /// added no error of its own, so in that mode the Where key is set whenever a WHERE clause is
    /// seen.
    /// </summary>
    public static Object FormulaErrorKey = new Object();
    public static Object SecondaryLock = new Object();
    /// <summary>
    /// Feature flags stay false until LoadFeatures sets them from the schema context;
    /// RestrictedQueryValidator never reaches LoadFeatures, so there they stay false.
    /// </summary>
    protected bool CountAllowed = false;
    protected bool AvgAllowed = false;
    protected bool MaxAllowed = false;
    protected bool MinAllowed = false;
    protected bool SumAllowed = false;
    protected bool CountDistinctAllowed = false;
    protected bool StdevAllowed = false;
    protected bool StdevpAllowed = false;
    protected bool VarAllowed = false;
    protected bool VarpAllowed = false;
    protected bool LeftJoinsAllowed = false;
    protected bool RightJoinsAllowed = false;
    protected bool FullJoinsAllowed = false;
    protected bool InnerJoinsAllowed = false;
    protected bool CrossJoinsAllowed = false;
    protected bool NaturalJoinsAllowed = false;
    protected bool CommaJoinsAllowed = false;
    protected bool SubqueriesAllowed = false;
    protected bool HavingAllowed = false;
    protected bool OrderByAllowed = false;
    protected bool GroupByAllowed = false;
    protected bool DistinctAllowed = false;
    protected bool LimitAllowed = false;
    protected bool OffsetAllowed = false;
    protected bool NestedTablesAllowed = false;
    protected bool UnionAllowed = false;
    protected bool CteAllowed = false;
    /// <summary>
    /// Changes how WHERE comparisons are judged in ValidateSelect, IsExpressionAllowed and
    /// IsOperandAllowed.
    /// </summary>
    protected string FormulaMode = null;
    protected IConnectionHost SchemaContext = null;
    protected ConnectionSource CurrentRequest = null;
    protected CacheRequest CurrentQuery = null;
    /// <summary>
    /// Created fresh by ValidateRequest for each run; the Validate* methods write into it, so they
    /// rely on ValidateRequest having run first.
    /// </summary>
    private StateContext ValidationState;
    /// <summary>
    /// Nodes that blocked support, in the order found; null until the first TrackUnsupported, and
    /// it can hold one node more than once.
    /// </summary>
    protected ResultList<object> UnsupportedNodes = null;
    /// <summary>
    /// Per-clause error lists; a key can map to an empty list when AddError got a null node, so the
    /// presence of the key, not the list contents, marks the clause as failing.
    /// </summary>
    protected PropertyDictionary<ContextKey, ResultList<object>> ErrorsByCode = new PropertyDictionary<ContextKey, ResultList<object>>();
    /// <summary>
    /// Map from comparison to binding, produced by aggregate rewriting; null until AddReplacement
    /// runs, and handed to SetCallbacks even while still null.
    /// </summary>
    protected internal PropertyDictionary<object, object> Replacements = null;
    /// <summary>
    /// Candidate WHERE comparisons gathered by CollectAggregates for the select currently being
    /// validated.
    /// </summary>
    protected ResultList<BinaryExpression> AggregateCalls = new ResultList<BinaryExpression>();

    public IKeyStoreSource GetItem2(ConnectionSource e)
    {
      // Binds the request to the current schema context and validates it through the same locked
      // path as any cached request.
      return this.GetItemByRef(new ConnectedCacheRequest(this.SchemaContext, e));
    }

    public virtual IKeyStoreSource GetItemByRef(CacheRequest e)
    {
      // The lock serializes runs on one instance because every run overwrites the shared per-run
      // fields; concurrent callers on the same instance wait here.
      lock (this)
      {
        this.CurrentQuery = e;
        this.CurrentRequest = e.GetWorkspaceOptions();
        // For a Connection, the request is first passed through ColumnMapRewriter.t with the
        // connection's API call columns, and that result is what gets validated.
        if (this.SchemaContext is Connection)
        {
          Connection connection = (Connection) this.SchemaContext;
          return this.ValidateRequest(ColumnMapRewriter.t(this.CurrentRequest, connection.GetApiCallColumns()));
        }
        return this.ValidateRequest(this.CurrentRequest);
      }
    }

    public virtual IKeyStoreSource FindItem(ConnectionSource e)
    {
      // Command text with neither an update statement (SY) nor a simple select (SS) is rejected
      // here before the lock, so a query holding only a select gets Unsupported on this path;
      // CurrentQuery is left untouched.
      if (e.q().SY() == null && e.q().SS() == null)
        return new StateContext(ResultKind.Unsupported);
      lock (this)
      {
        this.CurrentRequest = e;
        return this.ValidateRequest(this.CurrentRequest);
      }
    }

    public virtual void SetCurrentState(IConnectionHost e)
    {
      this.SchemaContext = e;
      // Feature flags are read only here, so a validator must be given its context before
      // validating and again whenever the context changes.
      this.LoadFeatures();
    }

    public IConnectionHost GetCurrentState()
    {
      return this.SchemaContext;
    }

    protected internal virtual IKeyStoreSource ValidateFromClause(UpdateStatement e)
    {
      // The update gets PartiallySupported when it has FROM tables or an assignment whose value is
      // a non-INTO select subquery, and Unsupported only when it has neither.
      if (!this.IsEmptyList(e.GetFromTables()) || !this.AreColumnsAllowed(e.GetAssignments()))
        this.ValidationState.SetState(ResultKind.PartiallySupported);
      else
        this.ValidationState.SetState(ResultKind.Unsupported);
      return this.ValidationState;
    }

    protected internal virtual bool IsEmptyList(ExpressionList<SelectQuery> e)
    {
      // A null list counts as empty, the same as a list with zero items.
      return e == null || e.l() == 0;
    }

    protected internal virtual bool AreColumnsAllowed(ExpressionList<Expression2> e)
    {
      ListEnumerator<Expression2> enumerator = e.c();
      try
      {
        while (enumerator.MoveNext())
        {
          Expression2 current = enumerator.Current;
          // An assignment fails when its value is a procedure call wrapping a SelectNode; a
          // SelectIntoNode is excluded from that test and passes.
          if (current.TM() is ProcedureCall && ((ProcedureCall) current.TM()).N() is SelectNode && !(((ProcedureCall) current.TM()).N() is SelectIntoNode))
            return false;
        }
      }
      finally
      {
        if (enumerator != null)
          ((IDisposable) enumerator).Dispose();
      }
      return true;
    }

    protected internal virtual IKeyStoreSource ValidateUnknownSource(SimpleSelect e)
    {
      // Every simple select reaching this path is reported Unsupported, with no errors recorded.
      this.ValidationState.SetState(ResultKind.Unsupported);
      return this.ValidationState;
    }

    protected internal virtual IKeyStoreSource ValidateSelect(ColumnSetNode e)
    {
      // Both branches of a union are validated first, writing into the same state and error map,
      // before the union itself is checked; a failing union is recorded under Union with no node.
      if (e is JoinNode)
      {
        JoinNode union = (JoinNode) e;
        this.ValidateSelect(union.t());
        this.ValidateSelect(union.E());
        if (!this.IsUnionAllowed(union))
        {
          this.ValidationState.SetState(ResultKind.Unsupported);
          this.AddError(null, ContextKey.Union);
        }
      }
      else if (e is SelectIntoNode)
      {
        // SELECT INTO is never allowed; the error carries no node, so only the Statement key marks
        // it.
        this.ValidationState.SetState(ResultKind.Unsupported);
        this.AddError(null, ContextKey.Statement);
      }
      // Without a schema context the builder stays null and every hook receives null;
      // IsUnsupportedFunction then treats functions as supported.
      IQueryBuilder builder = null;
      if (this.SchemaContext != null)
        builder = this.SchemaContext.GetCommand(e);
      // A rejected select-list item lowers the result only to PartiallySupported, while a rejected
      // table, join or union sets Unsupported.
      ListEnumerator<Expression2> columnEnumerator = e.Th().c();
      try
      {
        while (columnEnumerator.MoveNext())
        {
          Expression2 current = columnEnumerator.Current;
          if (!this.IsFunctionAllowed(current, builder))
          {
            this.ValidationState.SetState(ResultKind.PartiallySupported);
            this.AddError(current, ContextKey.Column);
          }
        }
      }
      finally
      {
        if (columnEnumerator != null)
          ((IDisposable) columnEnumerator).Dispose();
      }
      if (e is SelectNode)
      {
        // A SelectNode checks every table in its FROM list; other column-set nodes check only
        // their main table Tv().
        ListEnumerator<SelectQuery> tableEnumerator = ((SelectNode) e).k().c();
        try
        {
          while (tableEnumerator.MoveNext())
          {
            SelectQuery current = tableEnumerator.Current;
            if (!this.IsColumnAllowed(current))
            {
              this.ValidationState.SetState(ResultKind.Unsupported);
              this.AddError(current, ContextKey.Table);
            }
          }
        }
        finally
        {
          if (tableEnumerator != null)
            ((IDisposable) tableEnumerator).Dispose();
        }
      }
      else if (!this.IsColumnAllowed(e.Tv()))
      {
        this.ValidationState.SetState(ResultKind.Unsupported);
        this.AddError(e.Tv(), ContextKey.Table);
      }
      ExpressionList<TableSource> joins = e.Lr();
      if (joins != null)
      {
        // Each join is judged by its kind in IsJoinAllowed; the builder is passed along for
        // overrides.
        ListEnumerator<TableSource> joinEnumerator = joins.c();
        try
        {
          while (joinEnumerator.MoveNext())
          {
            TableSource current = joinEnumerator.Current;
            if (!this.IsJoinAllowed(current, builder))
            {
              this.ValidationState.SetState(ResultKind.Unsupported);
              this.AddError(current, ContextKey.Join);
            }
          }
        }
        finally
        {
          if (joinEnumerator != null)
            ((IDisposable) joinEnumerator).Dispose();
        }
      }
      if (e is SelectNode)
      {
        ExpressionList<SelectQuery> tables = ((SelectNode) e).k();
        // Two or more tables in the FROM list form an implicit join, so they need
        // IsNestedSelectAllowed, which by default follows the comma-join flag.
        if (tables != null && tables.l() > 1 && !this.IsNestedSelectAllowed((SelectNode) e, builder))
        {
          this.ValidationState.SetState(ResultKind.Unsupported);
          this.AddError(tables, ContextKey.Join);
        }
      }
      if (e.Tf() != null)
      {
        // In partial formula mode any WHERE clause makes the result PartiallySupported;
        // IsExpressionAllowed runs only to record offending nodes, and FormulaErrorKey is added
        // when that walk left no Where entry.
        if (StringUtil2.uQ(PartialFormulaMode, this.FormulaMode))
        {
          this.ValidationState.SetState(ResultKind.PartiallySupported);
          this.IsExpressionAllowed(e.Tf(), builder);
          if (!this.ErrorsByCode.ContainsKey(ContextKey.Where))
            this.AddError(FormulaErrorKey, ContextKey.Where);
        }
        else if (!this.IsExpressionAllowed(e.Tf(), builder))
        {
          this.ValidationState.SetState(ResultKind.PartiallySupported);
          this.AddError(null, ContextKey.Where);
        }
        // Aggregate rewriting needs a schema context; AggregateCalls is rebuilt here, so each
        // union branch sees only its own WHERE candidates.
        if (this.SchemaContext != null)
        {
          this.AggregateCalls = new ResultList<BinaryExpression>();
          this.CollectAggregates((Expression) e.Tf());
          for (int index = 0; index < this.AggregateCalls.ra(); ++index)
          {
            BinaryExpression comparison = this.AggregateCalls.LB(index);
            // A comparison's table is the one its left column is qualified with, or the select's
            // main table when the column has no qualifier.
            SelectQuery source = ((ColumnReference) comparison.U()).TB() != null ? ((ColumnReference) comparison.U()).TB() : e.Tv();
            // A LogException from the rewrite is swallowed, so one failed probe leaves only that
            // comparison without a replacement.
            try
            {
              object replacement = this.TryRewriteAggregate(comparison, source, comparison.b());
              if (replacement != null)
                this.AddReplacement(comparison, replacement);
            }
            catch (LogException)
            {
            }
          }
        }
      }
      // A disallowed DISTINCT lowers the state without adding an error or a node.
      if (e.p() && !this.IsDistinctAllowed(e))
        this.ValidationState.SetState(ResultKind.PartiallySupported);
      if (e.Ls() != null)
      {
        ListEnumerator<Expression> groupEnumerator = e.Ls().c();
        try
        {
          while (groupEnumerator.MoveNext())
          {
            Expression current = groupEnumerator.Current;
            if (!this.IsGroupByAllowed(current, builder))
            {
              this.ValidationState.SetState(ResultKind.PartiallySupported);
              this.AddError(current, ContextKey.GroupBy);
            }
          }
        }
        finally
        {
          if (groupEnumerator != null)
            ((IDisposable) groupEnumerator).Dispose();
        }
      }
      // HAVING is only checked on a SelectNode, and a rejected HAVING is recorded with no node.
      if (e is SelectNode && ((SelectNode) e).N() != null && !this.IsHavingAllowed(((SelectNode) e).N(), builder))
      {
        this.ValidationState.SetState(ResultKind.PartiallySupported);
        this.AddError(null, ContextKey.Having);
      }
      if (e.Lg() != null)
      {
        ListEnumerator<OrderItem> orderEnumerator = e.Lg().c();
        try
        {
          while (orderEnumerator.MoveNext())
          {
            OrderItem current = orderEnumerator.Current;
            if (!this.IsOrderByAllowed(current, builder))
            {
              this.ValidationState.SetState(ResultKind.PartiallySupported);
              this.AddError(current, ContextKey.OrderBy);
            }
          }
        }
        finally
        {
          if (orderEnumerator != null)
            ((IDisposable) orderEnumerator).Dispose();
        }
      }
      // A disallowed LIMIT is recorded with its expression as the offending node.
      if (e.V() != null && !this.IsLimitAllowed(e.V()))
      {
        this.ValidationState.SetState(ResultKind.PartiallySupported);
        this.AddError(e.V(), ContextKey.Limit);
      }
      if (e.U() != null)
      {
        Expression offset = e.U();
        // An offset that is not a constant, or cannot be read, stays -1 and is still checked.
        int offsetValue = -1;
        if (offset.Tw())
        {
          SqlValue constant = offset.Ta();
          try
          {
            // -1 is passed as the fallback; only a zero offset is never treated as needing
            // support.
            offsetValue = constant.F(-1);
          }
          catch (Exception)
          {
          }
        }
        if (offsetValue != 0 && !this.IsOffsetAllowed(offset))
        {
          this.ValidationState.SetState(ResultKind.PartiallySupported);
          this.AddError(e.U(), ContextKey.Offset);
        }
      }
      // Runs after every clause and before results are attached, so an override can still change
      // the state or the errors.
      this.OnValidated(e);
      // Offending nodes and errors are attached only when the result is not Supported, while
      // replacements are attached in every case.
      if (this.ValidationState.GetKeyInfo() == ResultKind.PartiallySupported || this.ValidationState.GetKeyInfo() == ResultKind.Unsupported)
      {
        this.ValidationState.SetResultSet(this.UnsupportedNodes);
        this.ValidationState.SetBindings(this.ErrorsByCode);
      }
      this.ValidationState.SetCallbacks(this.Replacements);
      return this.ValidationState;
    }

    protected internal virtual bool IsJoinAllowed(TableSource e, IQueryBuilder f)
    {
      // Each join kind maps to one flag; any kind not listed is rejected.
      switch (e.p())
      {
        case JoinKind.Left:
          return this.LeftJoinsAllowed;
        case JoinKind.Right:
          return this.RightJoinsAllowed;
        case JoinKind.Full:
          return this.FullJoinsAllowed;
        case JoinKind.Inner:
          return this.InnerJoinsAllowed;
        case JoinKind.Cross:
          return this.CrossJoinsAllowed;
        case JoinKind.Natural:
          return this.NaturalJoinsAllowed;
        case JoinKind.Comma:
          return this.CommaJoinsAllowed;
        default:
          return false;
      }
    }

    protected internal virtual bool IsNestedSelectAllowed(SelectNode e, IQueryBuilder f)
    {
      // Multiple FROM tables are treated as comma joins, so this defaults to that flag.
      return this.CommaJoinsAllowed;
    }

    protected internal virtual bool IsFunctionAllowed(Expression2 e, IQueryBuilder f)
    {
      // A function call's name is compared with each aggregate name, and the call fails when that
      // aggregate's flag is off; COUNT and COUNT_BIG share CountAllowed. With a schema context,
      // IsUnsupportedFunction asks the builder as well.
      if (e is AliasedColumn)
      {
        string name = e.F();
        if ((this.CountAllowed || !StringUtil2.uQ("COUNT", name) && !StringUtil2.uQ("COUNT_BIG", name)) && ((this.AvgAllowed || !StringUtil2.uQ("AVG", name)) && ((this.MaxAllowed || !StringUtil2.uQ("MAX", name)) && ((this.MinAllowed || !StringUtil2.uQ("MIN", name)) && ((this.SumAllowed || !StringUtil2.uQ("SUM", name)) && ((this.CountDistinctAllowed || !StringUtil2.uQ("COUNT_DISTINCT", name)) && ((this.StdevAllowed || !StringUtil2.uQ("STDEV", name)) && ((this.StdevpAllowed || !StringUtil2.uQ("STDEVP", name)) && ((this.VarAllowed || !StringUtil2.uQ("VAR", name)) && ((this.VarpAllowed || !StringUtil2.uQ("VARP", name)) && (this.SchemaContext == null || !this.IsUnsupportedFunction(e, f))))))))))))
        {
          // Arguments are checked recursively, but only those that are themselves function calls;
          // for example, SUM(COUNT(x)) with SUM allowed and COUNT disallowed fails at the inner
          // call.
          ListEnumerator<Expression> enumerator = ((AliasedColumn) e).U().c();
          try
          {
            while (enumerator.MoveNext())
            {
              Expression current = enumerator.Current;
              if (current is AliasedColumn && !this.IsFunctionAllowed((AliasedColumn) current, f))
                return false;
            }
          }
          finally
          {
            if (enumerator != null)
              ((IDisposable) enumerator).Dispose();
          }
          return true;
        }
        return false;
      }
      // Subquery columns need the subqueries flag and plain column references always pass. Aliased
      // columns follow the connection's SupportsAliasedColumns option, which is false without a
      // Connection, and any other item is rejected.
      if (e is ProcedureCallNode)
        return this.SubqueriesAllowed;
      if (e is ColumnReference)
        return true;
      if (e is ColumnAlias)
        return this.SchemaContext is Connection ? ((Connection) this.SchemaContext).GetBoolOptionOr(OptionKey.SupportsAliasedColumns, false) : false;
      return false;
    }

    protected internal virtual bool IsColumnAllowed(SelectQuery e)
    {
      // The table fails when it is null, when it has a nested source and nested tables are off,
      // when HasSource or HasModifiers is true, or when NameNormalizer.O accepts its name; only a
      // table clearing all of these passes.
      return e == null ? false : (this.NestedTablesAllowed || !e.HasNestedSource() ? (e.HasSource() ? false : (!e.HasModifiers() ? (NameNormalizer.O(e.GetName()) ? false : true) : false)) : false);
    }

    protected internal virtual bool IsExpressionAllowed(Expression e, IQueryBuilder f)
    {
      if (e is LogicalCondition)
      {
        LogicalCondition condition = (LogicalCondition) e;
        // The non-short-circuit & visits both sides even after the left fails, so every offending
        // node in an AND/OR tree gets tracked.
        return this.IsExpressionAllowed(condition.GetLeft(), f) & this.IsExpressionAllowed(condition.GetRight(), f);
      }
      if (e is WrapperNode)
        return this.IsExpressionAllowed(((WrapperNode) e).E(), f);
      // A TerminalCondition needs the subqueries flag.
      if (e is TerminalCondition)
        return this.SubqueriesAllowed;
      if (e is AbstractTerm)
      {
        // A subquery term is rejected and tracked when subqueries are off, or when nested tables
        // are off and the subquery's main table has a nested source.
        if (!this.SubqueriesAllowed || !this.NestedTablesAllowed && ((AbstractTerm) e).A().Tv().HasNestedSource())
        {
          this.TrackUnsupported(((AbstractTerm) e).A());
          return false;
        }
        return true;
      }
      // Comparisons are inspected only in no-formula mode or when subqueries are off, and
      // otherwise pass. EXISTS and NOT EXISTS are rejected here, and both operands are evaluated
      // before combining so each one gets tracked.
      if (e is BinaryExpression && (StringUtil2.uQ(NoFormulaMode, this.FormulaMode) || !this.SubqueriesAllowed))
      {
        BinaryExpression comparison = (BinaryExpression) e;
        ConditionOperator op = comparison.G();
        if (op == ConditionOperator.Exists || op == ConditionOperator.NotExists)
          return false;
        bool leftAllowed = this.IsOperandAllowed(comparison.U(), f);
        bool rightAllowed = this.IsOperandAllowed(comparison.N(), f);
        return leftAllowed && rightAllowed;
      }
      return true;
    }

    protected internal virtual bool IsOperandAllowed(Expression e, IQueryBuilder f)
    {
      // Outside no-formula mode, or for an operand that is not a function call, only a procedure
      // call is judged: it needs the subqueries flag and is tracked when it fails, and anything
      // else passes.
      if (!(e is AliasedColumn) || !StringUtil2.uQ(NoFormulaMode, this.FormulaMode))
      {
        if (e is ProcedureCall)
        {
          if (!this.SubqueriesAllowed)
            this.TrackUnsupported(e);
          return this.SubqueriesAllowed;
        }
        return true;
      }
      // In no-formula mode a function call fails if the builder rejects it; otherwise each of its
      // arguments must pass IsExpressionAllowed.
      if (this.SchemaContext != null && this.IsUnsupportedFunction((AliasedColumn) e, f))
        return false;
      ListEnumerator<Expression> enumerator = ((AliasedColumn) e).U().c();
      try
      {
        while (enumerator.MoveNext())
        {
          Expression current = enumerator.Current;
          if (e is AliasedColumn && !this.IsExpressionAllowed(current, f))
            return false;
        }
      }
      finally
      {
        if (enumerator != null)
          ((IDisposable) enumerator).Dispose();
      }
      return true;
    }

    protected internal virtual void CollectAggregates(Expression e)
    {
      // Walks AND/OR and wrapper nodes the same way IsExpressionAllowed does, and collects leaf
      // comparisons.
      if (e is LogicalCondition)
      {
        LogicalCondition condition = (LogicalCondition) e;
        this.CollectAggregates(condition.GetLeft());
        this.CollectAggregates(condition.GetRight());
      }
      else if (e is WrapperNode)
      {
        this.CollectAggregates(((WrapperNode) e).E());
      }
      else
      {
        if (!(e is BinaryExpression))
          return;
        BinaryExpression comparison = (BinaryExpression) e;
        // A candidate has a column reference on the left and is either an IN comparison with an
        // ArgumentHolder on the right, or a comparison that is also an AbstractTerm.
        if (!((comparison.G() == ConditionOperator.In && comparison.N() is ArgumentHolder || e is AbstractTerm) && comparison.U() is ColumnReference))
          return;
        this.AggregateCalls.Add(comparison);
      }
    }

    protected internal virtual object TryRewriteAggregate(BinaryExpression e, SelectQuery f, string j)
    {
      try
      {
        bool flag = e.N() is ArgumentHolder;
        // No rewrite happens when more than one candidate exists, when QueryPassthrough is set, or
        // when an IN list holds more than 10 values (11 values gives null). It is also skipped
        // when IsRewritableAggregate returns true, which means no Where error or unsupported node
        // refers to this comparison.
        if (this.AggregateCalls.ra() > 1 || (this.SchemaContext.GetOption(OptionKey.QueryPassthrough) != null || flag && ((ArgumentHolder) e.N()).X().Length > 10) || this.IsRewritableAggregate(e))
          return null;
        // The table's columns are fetched by catalog, schema and name; the compared column must
        // exist there and pass HasMatchingColumn.
        ColumnList2 columns = ColumnMapRewriter.D(this.SchemaContext, f.GetCatalog(), f.GetSchema(), f.GetName());
        ColumnInfo2 column = columns.ColumnByName(j);
        if (this.HasMatchingColumn(columns, column, j))
        {
          SelectNode probe = BuildProbeQuery(f, column);
          if (probe == null)
            return null;
          // The probe query is validated by the validator that CreateOutputWriter returns, which
          // requires SchemaContext to be a ConnectionBase.
          IKeyStoreSource result = ((ConnectionBase) this.SchemaContext).CreateOutputWriter().GetItemByRef(new ConnectedCacheRequest(this.SchemaContext, new ConnectionSource(new ICommandText((QueryNode) probe), 1)));
          // When the probe is fully supported, a subquery-term comparison gets a Scalar binding
          // and an IN list gets a ValueList binding; any other outcome returns null.
          if (result.GetKeyInfo() == ResultKind.Supported)
          {
            if (e is AbstractTerm)
              return new BindingInfo(BindingInfo.Ex.Scalar);
            if (flag)
              return new BindingInfo(BindingInfo.Ex.ValueList);
          }
        }
      }
      catch (Exception ex)
      {
        // Every exception, including those from the probe, leaves wrapped in an EncodingException.
        throw new EncodingException(ex);
      }
      return null;
    }

    protected internal virtual bool HasMatchingColumn(ColumnList2 e, ColumnInfo2 f, string j)
    {
      // True when the list reports column j and the column's SS() is true or its SY() is not empty
      // by StringUtil2.CZ.
      return e.Y(j) && (f.SS() || !StringUtil2.CZ(f.SY()));
    }

    protected internal virtual bool IsHavingAllowed(PredicateNode e, IQueryBuilder f)
    {
      // A missing HAVING passes; otherwise the having flag must be on and the condition must pass
      // IsExpressionAllowed.
      return e == null ? true : (this.HavingAllowed ? this.IsExpressionAllowed(e, f) : false);
    }

    protected internal virtual bool IsOrderByAllowed(OrderItem e, IQueryBuilder f)
    {
      // An EXISTS or NOT EXISTS ordering key is rejected even when ORDER BY is enabled.
      Expression x = e.X();
      if (x is BinaryExpression)
      {
        BinaryExpression comparison = (BinaryExpression) x;
        ConditionOperator op = comparison.G();
        if (op == ConditionOperator.Exists || op == ConditionOperator.NotExists)
          return false;
      }
      return this.OrderByAllowed;
    }

    protected internal virtual bool IsGroupByAllowed(Expression e, IQueryBuilder f)
    {
      // A ColumnDefinition in GROUP BY is always rejected, whatever the flag.
      return e is ColumnDefinition ? false : this.GroupByAllowed;
    }

    protected internal virtual bool IsDistinctAllowed(ColumnSetNode e)
    {
      return this.DistinctAllowed;
    }

    protected internal virtual bool IsLimitAllowed(Expression e)
    {
      return this.LimitAllowed;
    }

    protected internal virtual bool IsOffsetAllowed(Expression e)
    {
      return this.OffsetAllowed;
    }

    protected internal virtual bool IsUnionAllowed(JoinNode e)
    {
      return this.UnionAllowed;
    }

    protected internal virtual bool IsCteAllowed(ExpressionList<NamedSource> e)
    {
      return this.CteAllowed;
    }

    protected internal virtual bool IsFeatureEnabled(string e)
    {
      // Without a Connection every feature reports off, so LoadFeatures then leaves all flags
      // false.
      if (this.SchemaContext is Connection)
        return ((Connection) this.SchemaContext).IsBulkOperationEnabled(e);
      return false;
    }

    protected internal virtual string[] GetKeywords()
    {
      return DriverMetadata.GetOperators();
    }

    protected internal virtual void AddError(Object d, ContextKey f)
    {
      ResultList<object> errors;
      // The key is created even when d is null, so a clause can be marked failing without a node;
      // non-null nodes also go into UnsupportedNodes.
      if (!this.ErrorsByCode.ContainsKey(f))
      {
        errors = new ResultList<object>();
        this.ErrorsByCode.W(f, errors);
      }
      else
        errors = this.ErrorsByCode.Y(f);
      if (d == null)
        return;
      errors.Add(d);
      this.TrackUnsupported(d);
    }

    protected internal virtual void TrackUnsupported(Object d)
    {
      // Created on first use, with no check for repeats.
      if (this.UnsupportedNodes == null)
        this.UnsupportedNodes = new ResultList<object>();
      this.UnsupportedNodes.Add(d);
    }

    protected internal void AddReplacement(object key, object value)
    {
      if (this.Replacements == null)
        this.Replacements = new PropertyDictionary<object, object>();
      this.Replacements.W(key, value);
    }

    private IKeyStoreSource ValidateRequest(ConnectionSource e)
    {
      this.CurrentRequest = e;
      // State, ErrorsByCode, Replacements and AggregateCalls are reset on every run, so nothing
      // carries over between calls on the same instance.
      this.ValidationState = new StateContext(ResultKind.Supported);
      this.UnsupportedNodes = null;
      this.ErrorsByCode = new PropertyDictionary<ContextKey, ResultList<object>>();
      this.Replacements = null;
      this.AggregateCalls = new ResultList<BinaryExpression>();
      // Only a request whose W() is 1 is inspected; any other kind, or command text holding none
      // of the recognised parts, is reported Supported.
      if (e.W() == 1)
      {
        ICommandText text = e.q();
        // Command text with no query node is Unsupported.
        if (text.c() == null)
          return new StateContext(ResultKind.Unsupported);
        if (text.l() != null)
        {
          // Common table expressions are checked before the select, and a disallowed one fails the
          // whole request without recording errors.
          ExpressionList<NamedSource> commonTables = ((QueryNode) text.l()).V();
          if (commonTables != null && commonTables.l() > 0 && !this.IsCteAllowed(commonTables))
            return new StateContext(ResultKind.Unsupported);
          return this.ValidateSelect(text.l());
        }
        if (text.SY() != null)
          return this.ValidateFromClause(text.SY());
        if (text.SS() != null)
          return this.ValidateUnknownSource(text.SS());
      }
      return new StateContext(ResultKind.Supported);
    }

    private void LoadFeatures()
    {
      // The "aggs" feature switches on every aggregate except COUNT DISTINCT, which needs its own
      // "countdistinct" feature.
      bool flag1 = this.IsFeatureEnabled("aggs");
      this.CountAllowed = flag1 || this.IsFeatureEnabled("count");
      this.AvgAllowed = flag1 || this.IsFeatureEnabled("avg");
      this.MaxAllowed = flag1 || this.IsFeatureEnabled("max");
      this.MinAllowed = flag1 || this.IsFeatureEnabled("min");
      this.SumAllowed = flag1 || this.IsFeatureEnabled("sum");
      this.CountDistinctAllowed = this.IsFeatureEnabled("countdistinct");
      this.StdevAllowed = flag1 || this.IsFeatureEnabled("stdev");
      this.StdevpAllowed = flag1 || this.IsFeatureEnabled("stdevp");
      this.VarAllowed = flag1 || this.IsFeatureEnabled("var");
      this.VarpAllowed = flag1 || this.IsFeatureEnabled("varp");
      // The "joins" feature enables every join kind; "outerjoins" enables left and right joins but
      // not full joins, which need "joinsfull".
      bool flag2 = this.IsFeatureEnabled("joins");
      bool flag3 = this.IsFeatureEnabled("outerjoins");
      this.LeftJoinsAllowed = flag2 || flag3 || this.IsFeatureEnabled("leftjoins");
      this.RightJoinsAllowed = flag2 || flag3 || this.IsFeatureEnabled("rightjoins");
      this.FullJoinsAllowed = flag2 || this.IsFeatureEnabled("joinsfull");
      this.InnerJoinsAllowed = flag2 || this.IsFeatureEnabled("innerjoins");
      this.CrossJoinsAllowed = flag2 || this.IsFeatureEnabled("crossjoins");
      this.NaturalJoinsAllowed = flag2 || this.IsFeatureEnabled("naturaljoins");
      this.CommaJoinsAllowed = flag2 || this.IsFeatureEnabled("commajoins");
      this.SubqueriesAllowed = this.IsFeatureEnabled("subqueries");
      this.UnionAllowed = this.IsFeatureEnabled("union");
      this.HavingAllowed = this.IsFeatureEnabled("having");
      this.OrderByAllowed = this.IsFeatureEnabled("orderby");
      this.GroupByAllowed = this.IsFeatureEnabled("groupby");
      this.DistinctAllowed = this.IsFeatureEnabled("distinct");
      this.LimitAllowed = this.IsFeatureEnabled("limit");
      this.OffsetAllowed = this.IsFeatureEnabled("offset");
      this.NestedTablesAllowed = this.IsFeatureEnabled("nestedtables");
      this.CteAllowed = this.IsFeatureEnabled("cte");
      // The formula mode comes from the connection's PushdownFormulaMode option, or from the
      // global configuration options otherwise, with Partial as the default either way.
      if (this.SchemaContext is Connection)
        this.FormulaMode = ((Connection) this.SchemaContext).GetStringOptionOr(OptionKey.PushdownFormulaMode, PartialFormulaMode);
      else
        this.FormulaMode = SapCommandRegistry.ConfigurationOptions.U(OptionKey.PushdownFormulaMode, PartialFormulaMode);
    }

    /// <summary>
    /// Empty hook, called once for each validated select, including each union branch.
    /// </summary>
    protected internal virtual void OnValidated(ColumnSetNode e)
    {
    }

    protected internal virtual bool IsRewritableAggregate(BinaryExpression e)
    {
      // Returns false as soon as this comparison, or its right operand, appears in a Where error
      // entry or a tracked unsupported node. True means nothing refers to it, and
      // TryRewriteAggregate then skips it.
      if (this.ErrorsByCode != null && this.ErrorsByCode.ContainsKey(ContextKey.Where))
      {
        RowEnumerator<object> enumerator = this.ErrorsByCode.Y(ContextKey.Where).c();
        try
        {
          while (enumerator.MoveNext())
          {
            if (this.ReferencesAggregate(enumerator.Current, e))
              return false;
          }
        }
        finally
        {
          if (enumerator != null)
            ((IDisposable) enumerator).Dispose();
        }
      }
      if (this.UnsupportedNodes != null)
      {
        RowEnumerator<object> enumerator = this.UnsupportedNodes.c();
        try
        {
          while (enumerator.MoveNext())
          {
            if (this.ReferencesAggregate(enumerator.Current, e))
              return false;
          }
        }
        finally
        {
          if (enumerator != null)
            ((IDisposable) enumerator).Dispose();
        }
      }
      return true;
    }

    protected internal virtual bool ReferencesAggregate(object e, BinaryExpression f)
    {
      if (e is LogicalCondition)
        return this.ReferencesAggregate(((LogicalCondition) e).GetLeft(), f) || this.ReferencesAggregate(((LogicalCondition) e).GetRight(), f);
      // Matching is by reference: a node matches when it is the comparison itself or its right
      // operand, looking through AND/OR and wrapper nodes.
      return !(e is WrapperNode) ? (object) f == e || (object) f.N() == e : this.ReferencesAggregate(((WrapperNode) e).E(), f);
    }

    private static SelectNode BuildProbeQuery(SelectQuery e, ColumnInfo2 f)
    {
      ExpressionList<Expression2> columns = new ExpressionList<Expression2>();
      // The probe selects just this column from the table, filtered by equality with a constant
      // chosen by data type.
      ColumnReference column = new ColumnReference(e, f.J());
      columns.Add(column);
      VariableExpression value;
      int dataType = f.m();
      // Type 16 gets the string "X", numeric types per TypeMapper.F get 1, and type 9 gets the
      // string from StringUtil2.V(); any other type returns null, so no rewrite is tried.
      if (dataType == 16)
        value = new VariableExpression(ValueKind.String, "X");
      else if (TypeMapper.F(dataType))
        value = new VariableExpression(ValueKind.Number, "1");
      else if (dataType == 9)
        value = new VariableExpression(ValueKind.String, StringUtil2.V());
      else
        return null;
      BinaryExpression filter = new BinaryExpression((Expression) column, ConditionOperator.Equal, (Expression) value);
      return new SelectNode(columns, (PredicateNode) null, (PredicateNode) filter, (ExpressionList<OrderItem>) null, (ExpressionList<Expression>) null, false, e, (ExpressionList<VariableExpression>) null, false, (Expression) null, (Expression) null, false, (ConnectionOptions) null);
    }

    private bool IsUnsupportedFunction(Expression2 e, IQueryBuilder f)
    {
      // CurrentRequest must be set before this runs, because its query is read before the builder
      // check.
      QueryNode query = this.CurrentRequest.q().c();
      // Without a builder the function is treated as supported.
      if (f == null)
        return false;
      SelectQuery source = e.TB() == null ? query.Tv() : e.TB();
      // The builder must accept the function against its table, meaning its own qualifier or else
      // the main table. BuildParameter with the function name must then return a non-null result
      // that is not a FunctionNames, and a throw counts as unsupported.
      if (!f.Process(source, (AliasedColumn) e, true))
        return true;
      IExpression expression;
      try
      {
        expression = f.BuildParameter(e.F(), 2, null);
      }
      catch (Exception)
      {
        expression = null;
      }
      return expression == null || expression is FunctionNames;
    }
  }
}

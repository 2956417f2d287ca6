/*
 * Turns the rows of a compiled subquery into a de-duplicated set of key values and renders them as
 * an IN or IS [NOT] DISTINCT FROM list, a list of value rows, or bound criteria columns for the
 * outer query. ChooseResultPlan reads the subquery result through CanUseRow, ShouldContinue and
 * SetResult, storing keys in a KeyTupleCollection. The Build* methods read that set back through
 * GetCachedPlan. When reading stops at rowLimit with rows still left, the open reader is kept in
 * pendingResult. ExecuteSubQuery then reuses it, and cache bypass and plan clearing also depend on
 * it. The nested SlicingOptimizer runs once per subquery compile and may pass a row count into the
 * inner query.
 */
namespace QueryRewriting
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using EvdeFen.Sql;
  internal class KeyListCriteria : SubQueryPlanBase
  {
    /// <summary>
    /// rowLimit of -1 means no cap and -2 means it is derived from the result's row count on first
    /// use; it starts from the options value. minRowLimit holds the index fetch size, or -1 when
    /// there is none.
    /// </summary>
    private int rowLimit, minRowLimit = -1;
    /// <summary>
    /// Filled only while keepOrder is set, in the order keys were first read, and cleared after
    /// every GetValueRows call.
    /// </summary>
    private ValueList<IDataValue> orderedKeys = new ValueList<IDataValue>();
    private bool fetchAll = false, resultReady = false, exhausted = false, negated = false, keepOrder = false, nativeOrder;
    /// <summary>
    /// Non-null only while reading stopped with rows still unread; the same reader is then resumed
    /// instead of running the subquery again.
    /// </summary>
    private DataReaderWrapper pendingResult = null;
    private bool nullSafe;
    private readonly SlicingOptimizer optimizer;
    /// <summary>
    /// Checks that the outer query and the subquery are single-source selects over the same table
    /// without aggregates. If so, passes the outer query's limit plus offset into the subquery.
    /// </summary>
    public sealed class SlicingOptimizer
    {
      private SourceItem outerQuery = null;
      private ConfigReader config = null;
      private ValueList<MappingSpec> tables = null;
      private ColumnDescriptor[] columns = null;
      public SlicingOptimizer(ISqlContext context, ValueList<MappingSpec> tableList)
      {
        this.outerQuery = context.pw().k().B();
        this.config = context.pl();
        this.tables = tableList;
      }
      /// <summary>
      /// Walks an expression tree and reports true when it holds an aggregate routine or, with
      /// checkColumns, a named column that no signed column of its table matches. Array items, pair
      /// sides, routine arguments, logical operands and comparison operands are checked
      /// recursively; any other node kind counts as safe.
      /// </summary>
      private bool IsUnsafe(SchemaNode node, bool checkColumns)
      {
        if ((node is NamedExpression) && checkColumns)
        {
          MappingSpec table = ((NamedExpression) node).GetOwner();
          if (table == null)
          {
            // A column with no owner is only resolvable when exactly one table is in the list.
            if (tables.lK() != 1)
              return true;
            table = tables.RX(0);
          }
          // Loaded once on first need and reused for every later node. A null answer from config
          // makes the node unsafe.
          if (columns == null)
            if ((columns = config.Kd(table.j(), table.L(), table.M())) == null)
              return true;
          foreach (ColumnDescriptor column in columns)
            if (column.IsSigned() && IdentifierUtils.C(column.GetSchemaName(), table.M()) && IdentifierUtils.C(column.GetNativeTypeName(), ((NamedExpression) node).GetName()))
              return false;
          return true;
        }
        else if (node is ArrayExpression)
        {
          foreach (SchemaNode item in ((ArrayExpression) node).GetItems())
            if (IsUnsafe(item, checkColumns))
              return true;
        }
        else if (node is ColumnPair)
        {
          return IsUnsafe(((ColumnPair) node).t(), checkColumns) || IsUnsafe(((ColumnPair) node).D(), checkColumns);
        }
        else if (node is RoutineReference)
        {
          if (QueryTranslator2.IsAggregateName(((RoutineReference) node).GetName()))
          {
            return true;
          }
          foreach (SchemaNode argument in ((RoutineReference) node).GetArguments())
            if (IsUnsafe(argument, checkColumns))
              return true;
        }
        else if (node is LogicalExpression)
        {
          return IsUnsafe(((LogicalExpression) node).o(), checkColumns) || IsUnsafe(((LogicalExpression) node).s(), checkColumns);
        }
        else if (node is ComparisonExpression)
        {
          return IsUnsafe(((ComparisonExpression) node).D(), checkColumns) || IsUnsafe(((ComparisonExpression) node).L(), checkColumns);
        }
        return false;
      }
      /// <summary>
      /// Accepts only a SelectStatement2 with Rl() and RQ() false, no q(), wV() absent or passing
      /// G(), only safe select references and order expressions, and a t() whose j() is 1. Order
      /// expressions are never column-checked.
      /// </summary>
      private bool IsSimpleSelect(SourceItem source, bool checkColumns)
      {
        if (!(source != null && source is SelectStatement2))
          return false;
        if (source.Rl() || source.RQ())
          return false;
        if (source.wV() != null && !source.wV().G())
          return false;
        if (((SelectStatement2) source).q() != null)
          return false;
        foreach (NamedReference reference in source.Rg())
          if (IsUnsafe(reference, checkColumns))
            return false;
        foreach (OrderItem order in source.RH())
          if (IsUnsafe(order.C(), false))
            return false;
        ColumnCollection<MappingSpec> sources = ((SelectStatement2) source).t();
        return sources != null && sources.j() == 1;
      }
      public void Optimize(ISessionChannel channel)
      {
        SourceItem inner = channel.pw().k().B();
        // Stops when the compiled channel has no inner query or that query already has q() or j().
        if (inner == null || inner.q() != null || inner.j() != null) return;
        if (outerQuery.q() == null || !outerQuery.RH().G()) return;
        if (!IsSimpleSelect(outerQuery, false) || !IsSimpleSelect(inner, true)) return;
        if (!IdentifierUtils.C(outerQuery.Rn().M(), inner.Rn().M()) || !IdentifierUtils.C(outerQuery.Rn().L(), inner.Rn().L())) return;
        TableRef source = outerQuery.Ry();
        // The inner query must be exactly the q() of the outer query's JoinSource, and that join's
        // D() expression must pass the column check.
        if (source == null || !(source is JoinSource) || ((JoinSource) source).q() != inner) return;
        if (IsUnsafe(((JoinSource) source).D(), true)) return;
        // Example: P() of 10 and i() of 5 give 15, written as a numeric literal into the inner
        // query; a negative P() leaves the inner query untouched.
        int limit = outerQuery.P();
        if (limit < 0) return;
        int offset = outerQuery.i();
        if (offset > 0) limit += offset;
        SchemaNode literal = new RowMatch(new LiteralValue(LiteralKind.Number, System.Convert.ToString(limit)));
        inner.C(literal);
      }
    }
    /// <summary>
    /// Registers a dependency when every non-constant part of the condition comes from one source.
    /// Marks null-safe mode for IS [NOT] DISTINCT FROM.
    /// </summary>
    internal KeyListCriteria(ColumnReference column, string alias, ColumnExpression condition, bool option, IConnectionFactory factory, IExecutionContext context, SlicingOptimizer optimizer) : base(column, alias, condition, option, true, factory, context)
    {
      this.optimizer = optimizer;
      this.nativeOrder = factory.GetOptions().wk();
      String sourceName = this.GetCommonSourceName(condition);
      if (sourceName != null)
        context.RegisterDependency(sourceName, column, this);
      if ((this.rowLimit = factory.GetOptions().G()) != -1)
      {
        // Any NegatedExpression among the condition's ancestors removes the row cap and marks the
        // criteria as negated, which later stops GetDegree from rewriting rowLimit.
        for (IFieldSet parent = condition.wS(); parent != null; parent = parent.wS()) if (parent is NegatedExpression)
          {
            this.rowLimit = -1;
            this.negated = true;
            break;
          }
      }
      this.minRowLimit = this.GetIndexFetchSize(condition);
      // With fetchAll set, ShouldContinue ignores rowLimit until DisableFetchAll is called.
      this.fetchAll = true;
      ComparisonOp op = condition.v();
      this.nullSafe = op.Equals(ComparisonOp.IsDistinctFrom) || op.Equals(ComparisonOp.IsNotDistinctFrom);
    }
    /// <summary>
    /// Returns the one source name shared by every non-constant item. Returns null for a null
    /// condition, an empty item list, all-constant items or two differing names.
    /// </summary>
    private String GetCommonSourceName(IFieldSet condition)
    {
      if (condition == null)
        return null;
      ValueList<ITableRow> items = SqlHelper.s(condition);
      if (items.lK() == 0)
        return null;
      String name = null;
      foreach (ITableRow item in items)
      {
        if (item.IsConstant())
          continue;
        if (name == null)
          name = item.bm().v();
        else if (!IdentifierUtils.C(name, item.bm().v()))
          return null;
      }
      return name;
    }
    private int GetIndexFetchSize(IFieldSet condition)
    {
      // Only an IndexDescriptor whose mO() is true supplies a size; anything else yields -1.
      Object index = condition is ColumnExpression ? this.GetPlanContext().GetContext().N(((ColumnExpression) condition).bf()) : null;
      int size = -1;
      if (index is IndexDescriptor && ((IndexDescriptor) index).mO())
        size = ((IndexDescriptor) index).mn();
      return size;
    }
    /// <summary>
    /// Resolves the pending -2 limit from the row count. Example: count 30 with minRowLimit 50
    /// gives 50, count 80 gives 80, count 0 gives -1. It always returns true.
    /// </summary>
    private bool InitRowLimit(DataReaderWrapper result)
    {
      if (this.rowLimit == -2)
      {
        int count = GetRowCount(result);
        if (count > 0)
          this.rowLimit = count < this.minRowLimit ? this.minRowLimit : count;
        else
          this.rowLimit = -1;
      }
      return true;
    }
    protected bool IsNullSafeMode()
    {
      return nullSafe;
    }
    protected SlicingOptimizer GetOptimizer()
    {
      return optimizer;
    }
    public override void ApplyPlanContext(IExecutionContext context)
    {
      base.ApplyPlanContext(context);
    }
    protected override BoundColumnNode CreateOperator(ColumnReference column, string alias, IFieldSet condition, bool option, IConnectionFactory factory, IExecutionContext context)
    {
      BoundColumnNode result = new KeyListCriteria(column, alias, (ColumnExpression) condition, option, factory, context, optimizer);
      return result;
    }
    protected override bool IsValidResult(DataReaderWrapper result)
    {
      bool valid = result.pO() == 1;
      return valid;
    }
    protected override bool ShouldRecompute(bool changed)
    {
      // Only a change while no result is held and the subquery is not exhausted triggers
      // recomputation.
      bool recompute = changed && !this.resultReady && !this.exhausted;
      return recompute;
    }
    /// <summary>
    /// keepOrder starts from the options flag and is also turned on when the statement setting
    /// names the compiled query's table. The table is compared only when IdentifierUtils.j rejects
    /// the setting.
    /// </summary>
    protected override ISessionChannel CompileSubQuery(SourceItem source, SubQueryHolder holder)
    {
      ISessionChannel channel = base.CompileSubQuery(source, holder);
      optimizer.Optimize(channel);
      this.keepOrder = this.nativeOrder;
      Object setting = this.GetPlanContext().GetStatement().pJ().E("TableWithNativeOrderForSlicingKeys");
      String tableName = setting is String ? (String) setting : null;
      if (!IdentifierUtils.j(tableName))
      {
        MappingSpec table;
        bool noTable = (table = channel.pw().k().j().Rn()) == null;
        this.keepOrder |= !noTable && IdentifierUtils.C(tableName, table.u());
      }
      return channel;
    }
    protected override DataReaderWrapper ExecuteSubQuery(bool option, int count)
    {
      // A pending reader is resumed in place of a new execution.
      DataReaderWrapper result = this.pendingResult != null ? this.pendingResult : base.ExecuteSubQuery(option, count);
      return result;
    }
    /// <summary>
    /// With a pending reader the loop resumes without calling pV(); otherwise pV() must succeed
    /// before the row limit is resolved. The finally block runs on either path, so GetDegree
    /// rewrites rowLimit on every call unless negated.
    /// </summary>
    protected bool CanUseRow(DataReaderWrapper result)
    {
      try
      {
        return this.pendingResult != null || (result.pV() && this.InitRowLimit(result));
      }
      finally
      {
        if (!this.negated)
          this.rowLimit = this.GetPlanContext().GetDegree(rowLimit);
      }
    }
    /// <summary>
    /// True while fetchAll is set or rowLimit is zero or negative; otherwise only while fewer than
    /// rowLimit rows are read.
    /// </summary>
    protected bool ShouldContinue(int count)
    {
      return this.fetchAll || this.rowLimit <= 0 || count < this.rowLimit;
    }
    /// <summary>
    /// exhausted is set only when this pass began without a pending reader and found no more rows.
    /// With rows left, the reader is kept for the next pass.
    /// </summary>
    protected void SetResult(bool hasMore, DataReaderWrapper result)
    {
      this.exhausted = this.pendingResult == null && !hasMore;
      this.pendingResult = hasMore ? result : null;
      this.resultReady = true;
    }
    /// <summary>
    /// The first column's size becomes the key type. Every row is read as one key, and TryAddKey
    /// drops duplicates, so count counts rows rather than distinct keys.
    /// </summary>
    protected override IDataValue ChooseResultPlan(DataReaderWrapper result)
    {
      if (result == null) return null;
      ColumnDescriptor[] columns = result.pd();
      int valueType = columns[0].GetColumnSize();
      KeyTupleCollection keys = new KeyTupleCollection(valueType, this.GetPlanContext());
      int count = 0;
      bool hasRow = this.CanUseRow(result);
      while (hasRow && this.ShouldContinue(count))
      {
        ++count;
        Object value = result.ln(0);
        IDataValue key = new ConstantCell(value, valueType, this.GetPlanContext().IsEnabled());
        bool added = keys.TryAddKey(key);
        if (added && this.keepOrder)
          this.orderedKeys.Add(key);
        hasRow = result.pV();
      }

      // hasRow is still true when the loop stopped on the limit, which keeps the reader pending.
      this.SetResult(hasRow, result);
      return keys;
    }
    public override bool ShouldBypassCache()
    {
      bool bypass = this.pendingResult != null;
      return bypass;
    }
    public bool TryReset(bool clear)
    {
      this.resultReady = false;
      bool result;
      if (clear)
      {
        this.pendingResult = null;
        result = true;
      }
      else result = this.ShouldBypassCache();
      return result;
    }
    public String BuildSqlText(bool refresh)
    {
      String sql = this.BuildInSql(refresh);
      return sql;
    }
    public ValueList<ITableRow[]> BuildSqlColumns(bool refresh)
    {
      ValueList<ITableRow[]> rows = this.BuildCriteriaColumns(refresh);
      return rows;
    }
    /// <summary>
    /// Returns null when there is no plan or P() is zero. orderedKeys is cleared in every case, so
    /// a later call with keepOrder sees no ordered keys until ChooseResultPlan runs again.
    /// </summary>
    public ValueList<SchemaNode[]> GetValueRows(bool refresh)
    {
      try
      {
        KeyTupleCollection keys = (KeyTupleCollection) this.GetCachedPlan(refresh);
        return keys == null || keys.P() == 0 ? null : BuildValueRows(keys);
      }
      finally
      {
        this.orderedKeys.Clear();
      }
    }
    protected virtual ValueList<SchemaNode[]> BuildValueRows(IDataValue values)
    {
      ValueList<SchemaNode[]> rows = new ValueList<SchemaNode[]>();
      KeyTupleCollection collection = (KeyTupleCollection) values;
      // With keepOrder the first-read order is used; otherwise the collection's own key order is
      // used.
      ICollection<IDataValue> keys = !this.keepOrder ? collection.Keys : (ICollection<IDataValue>) this.orderedKeys;
      foreach (IDataValue key in keys)
      {
        // Null-only keys produce a row only in null-safe mode.
        if (key.HasOnlyNullKey() && !this.IsNullSafeMode()) continue;
        String text = this.GetPlanContext().GetCollection(false).ed(key.GetRawValue());
        SchemaNode[] cells = new SchemaNode[1];
        cells[0] = new RowMatch(new LiteralValue(LiteralKind.String, text));
        SchemaNode[] row = cells;
        rows.Add(row);
      }
      return rows;
    }
    /// <summary>
    /// Builds e.g. IN ('a','b'). Null keys become NULL only in null-safe mode, keys whose ed() text
    /// is null are skipped, and quotes are doubled, so it's becomes 'it''s'. If nothing follows the
    /// prefix, null is returned.
    /// </summary>
    protected virtual String BuildInSql(bool refresh)
    {
      KeyTupleCollection keys = (KeyTupleCollection) this.GetCachedPlan(refresh);
      if (keys == null || keys.P() == 0)
        return null;
      ComparisonOp op = ((ColumnExpression) this.wS()).v();
      String prefix = op.Equals(ComparisonOp.In) ? "IN (" : (op.Equals(ComparisonOp.IsNotDistinctFrom) ? "IS NOT DISTINCT FROM (" : "IS DISTINCT FROM ("), text;
      TextBuilder builder = new TextBuilder().ZT(prefix);
      int start = builder.Y();
      bool appended = false;
      foreach (IDataValue key in keys.Keys)
      {
        if (key.HasOnlyNullKey())
        {
          if (this.IsNullSafeMode())
          {
            builder.ZT(appended ? ",NULL" : "NULL");
            appended = true;
          }
        }
        else
        {
          if ((text = this.GetPlanContext().GetCollection(false).ed(key.GetRawValue())) != null)
          {
            builder.ZT(appended ? ",'" : "'").ZT(text.Replace("'", "''")).ZT("'");
            appended = true;
          }
        }
      }
      if (builder.Y() == start)
        return null;
      builder.ZT(")");
      return builder.ToString();
    }
    protected virtual ValueList<ITableRow[]> BuildCriteriaColumns(bool refresh)
    {
      KeyTupleCollection keys = (KeyTupleCollection) this.GetCachedPlan(refresh);
      if (keys == null || keys.P() == 0)
        return null;
      ValueList<ITableRow[]> rows = new ValueList<ITableRow[]>();
      foreach (IDataValue key in keys.Keys)
      {
        // Null-only keys never produce criteria columns here, whatever the mode.
        if (key.HasOnlyNullKey()) continue;
        String text = this.GetPlanContext().GetCollection(false).ed(key.GetRawValue());
        RowMatch literal = new RowMatch(new LiteralValue(LiteralKind.String, text));
        ColumnBinding binding = new ColumnBinding(literal, this.wS(), this.ba());
        binding.Bind(this.GetPlanContext());
        ITableRow[] cells = new ITableRow[1];
        cells[0] = binding;
        ITableRow[] row = cells;
        rows.Add(row);
      }
      // Returns null when rows.D() holds, so callers get either null or the built list.
      return rows.D() ? null : rows;
    }
    public override bool IsOwnedBy(Object owner)
    {
      // Matches either the bound column itself or the i() of that column when it is a
      // ColumnReference.
      bool owned = this.bX() == owner || (this.bX() is ColumnReference && ((ColumnReference) this.bX()).i() == owner);
      return owned;
    }
    public void EnableFetchAll()
    {
      fetchAll = true;
    }
    public void DisableFetchAll()
    {
      fetchAll = false;
    }
    public override void ClearCurrentPlan()
    {
      // The plan is kept while a reader is pending, because later passes still add to it.
      if (pendingResult != null)
      {
        return;
      }
      base.ClearCurrentPlan();
    }
    public void ClearResult()
    {
      if (pendingResult != null)
      {
        // Any exception from pK() is ignored, so the reference is always dropped and
        // ClearCurrentPlan can then clear the plan.
        try
        {
          pendingResult.pK();
        }
        catch (Exception)
        {
        }
        pendingResult = null;
      }
      ClearCurrentPlan();
    }
    /// <summary>
    /// Uses mT() of an IOrdinalProvider. For an IBitSet, it recurses into a RowSource's N() when
    /// that is an IOrdinalProvider, else uses GetPosition(). Any other result gives 0.
    /// </summary>
    public static int GetRowCount(DataReaderWrapper result)
    {
      if (result is IOrdinalProvider) return ((IOrdinalProvider) result).mT();
      if (result is IBitSet)
      {
        if (result is RowSource && ((RowSource) result).N() is IOrdinalProvider) return GetRowCount(((RowSource) result).N());
        return ((IBitSet) result).GetPosition();
      }
      return 0;
    }
  }
}

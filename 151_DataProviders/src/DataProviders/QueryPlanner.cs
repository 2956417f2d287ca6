/*
 * Works out which parts of a query (filters, sort order, row limit and offset) can be pushed down
 * into per-table statement text, and builds that text. BuildStatements calls BuildClauseMap, which
 * runs CollectFilters. CollectFilters turns each predicate node into a FilterClause through
 * BuildFilter and IsPushable, indexes join conditions in a ConditionIndex, adds join-derived
 * filters, and stores the results in the shared filters map and the limit and offset fields.
 * BuildStatements then crosses the per-table fragments into one or more WHERE/ORDER
 * BY/LIMIT/OFFSET strings. Plan builds per-table PlanExpressions once and creates rowSources,
 * which ChoosePivot and ValidateJoins read without a null check, so Plan has to run before them.
 */
using System;
using System.Collections.Generic;

namespace DataProviders {
  internal class QueryPlanner {
    /// <summary>
    /// The working limit and offset are set to -1 by CollectFilters when they cannot be pushed, and
    /// are otherwise restored from the original values. ChoosePivot reads the original values
    /// directly.
    /// </summary>
    private int limit, originalLimit;
    private int offset, originalOffset;
    /// <summary>
    /// Fetched once from session.wf() in the constructor and read by most planning steps.
    /// </summary>
    private QueryOptions options;
    private ISession session;
    /// <summary>
    /// Stays null until Plan calls EnsureRowSources. CollectFilters passes no column scope while it
    /// is null.
    /// </summary>
    private RowSourceCache rowSources = null;
    /// <summary>
    /// Collects the PlanExpressions registered by AddExpression, which GetExpression later reads
    /// back by table and index.
    /// </summary>
    private ExpressionFactory expressions = new ExpressionFactory();
    /// <summary>
    /// Makes Plan a no-op after its first complete run on this instance.
    /// </summary>
    private bool planned = false;
    /// <summary>
    /// Holds the per-table filters. BuildClauseMap clears it on every call, so it only reflects the
    /// most recent CollectFilters pass.
    /// </summary>
    private TypeMap<Mid, FilterClause> filters = new TypeMap<Mid, FilterClause>();
    /// <summary>
    /// Holds per-table strings set through SetClause. Within this class they are only tested for
    /// presence by IsPivotWithClause.
    /// </summary>
    private TypeMap<Mid, string> clauses = new TypeMap<Mid, string>();

    /// <summary>
    /// Both are built lazily by the first IndexJoinConditions call that finds join-condition nodes,
    /// and are then reused by every later call.
    /// </summary>
    private QueryPlanner.ConditionIndex conditionIndex = null;
    private HashSet<Mid> visibleTables = null;
    /// <summary>
    /// Written only by SetPivot. While pivotTable is non-null, ChoosePivot returns immediately
    /// without choosing again.
    /// </summary>
    private Mid pivotTable = null;
    private int pivotLimit = 0;

    /// <summary>
    /// Holds the generated statements, whether any filter was flagged with r(), and the offset that
    /// was actually written (-1 when no OFFSET was emitted).
    /// </summary>
    public sealed class QueryPlan {
      private string[] statements;
      private bool approximate;
      private int offset;

      public QueryPlan(string[] statements, bool approximate, int offset) { 
        this.statements = statements;
        this.approximate = approximate;
        this.offset = offset;
      }
      public string[] GetStatements() { return statements; } 
      public bool IsApproximate() { return approximate; } 
      public int GetOffset() { return offset; } 
    } 

    /// <summary>
    /// Tracks, per join column, whether every join that mentioned it marked it complete, and which
    /// condition it was last recorded with. Keys are lower-cased, so the same column spelled in
    /// different case shares one entry.
    /// </summary>
    internal sealed class ConditionIndex : TypeMap<string, ConditionIndex.IndexEntry> {

      private string KeyOf(IRowNode column) {
        string s = (column.tM() + ":" + column.tV()).ToLower();
        return s;
      }

      /// <summary>
      /// The first record for a key creates an entry, and later records for the same key merge into
      /// it.
      /// </summary>
      public void Record(IRowNode column, bool complete, bool ignoreSource, IElementNode source) {
        string s = KeyOf(column);
        if (ContainsKey(s))
          B(s).Merge(complete, ignoreSource, source);
        else
          e(s, new ConditionIndex.IndexEntry(complete, ignoreSource, source));
      }

      /// <summary>
      /// A column that was never recorded is not pending. Only a recorded column whose merged entry
      /// is incomplete counts as pending.
      /// </summary>
      public bool IsPending(IRowNode column) {
        string s = KeyOf(column);
        return ContainsKey(s) && !B(s).IsComplete();
      }

      /// <summary>
      /// Compares by reference against the stored source. If every record for the key ignored its
      /// source, the stored source is null and only a null argument matches.
      /// </summary>
      public bool IsSatisfiedBy(IRowNode column, IElementNode source) {
        string s = KeyOf(column);
        return ContainsKey(s) && B(s).MatchesSource(source);
      }

      internal sealed class IndexEntry {
        private bool complete;
        private IElementNode source;

        public IndexEntry(bool complete, bool ignoreSource, IElementNode source) {
          this.complete = complete;
          SetSource(ignoreSource, source);
        }

        /// <summary>
        /// With ignoreSource the previous source is kept, so the entry holds the source of the last
        /// record that did not ignore it.
        /// </summary>
        private void SetSource(bool ignoreSource, IElementNode source) {
          if (!ignoreSource)
            this.source = source;
        }

        public void Merge(bool complete, bool ignoreSource, IElementNode source) {
          // Works like a logical AND: completeness stays true only while every record says true.
          // For example, records of true then false give false, and false then true also gives
          // false.
          this.complete = !this.complete ? false : complete;
          SetSource(ignoreSource, source);
        }

        public bool IsComplete() { return complete; }
        public bool MatchesSource(IElementNode source) { return this.source == source; }
      }
    }

    /// <summary>
    /// Only ColumnKind.C passes. BuildLeafExpression keeps the caller's level for this kind and
    /// lowers it for every other kind.
    /// </summary>
    private bool IsEquality(ColumnKind kind) {
      return kind.Equals(ColumnKind.C);
    }

    private bool IsAnd(LogicalOperator op) {
      return op.Equals(LogicalOperator.A);
    }

    /// <summary>
    /// With zero or one table the result is true without inspecting any joins. With more tables,
    /// any table that has arguments whose merge mode is not MergeMode.X makes the result false.
    /// </summary>
    private bool AllJoinsInner(ItemList<Mid> tables) {
      if (tables.CountItems() > 1) {
        foreach (Mid table in tables)
          if (table.HasArguments() && table.GetArguments().e() != MergeMode.X) {
            return false;
          }
      }
      return true;
    }

    /// <summary>
    /// Limit and offset are copied into both the working and the original fields, so CollectFilters
    /// can restore them after disabling them.
    /// </summary>
    public QueryPlanner(int limit, int offset, ISession session) {
      this.limit = originalLimit = limit;
      this.offset = originalOffset = offset;
      this.session = session;
      options = session.wf();
    }

    /// <summary>
    /// Recursively sorts the row-node leaves of a join condition, skipping those with to(). A leaf
    /// whose owner's schema name matches table goes to ownColumns. Otherwise it goes to
    /// otherColumns if it matches any table in previous, and is dropped if it matches none.
    /// </summary>
    private void SplitJoinColumns(ITreeNode node, ItemList<IRowNode> otherColumns, ItemList<Mid> previous, ItemList<IRowNode> ownColumns, Mid table) {
      ItemList<IBranchNode> children = node.tn();
      if (children != null)
        foreach (IBranchNode child in children) {
          if (child is IRowNode) {
            if (child.to()) continue;
            Mid owner = ((IRowNode) child).Eq();

            if (TextUtil.N(table.GetSchemaName(), owner.GetSchemaName())) {
              ownColumns.Add((IRowNode) child);
            }
            else
              foreach (Mid other in previous)
                if (TextUtil.N(other.GetSchemaName(), owner.GetSchemaName())) {
                  otherColumns.Add((IRowNode) child);
                  break;
                }
          }
          else
            SplitJoinColumns((ITreeNode) child, otherColumns, previous, ownColumns, table);
        }
    }

    /// <summary>
    /// Walks the nodes in order and decides three things: whether limit and offset can still be
    /// pushed (canLimit), which ORDER BY text goes into orderMap, and which filter goes into
    /// filterMap for each table. canLimit starts true only for a single table that is in
    /// compatibility mode S or is the pivot table with a clause.
    /// </summary>
    private void CollectFilters(ItemList<ITreeNode> nodes, ItemList<Mid> tables, TypeMap<Mid, FilterClause> filterMap, TypeMap<Mid, string> orderMap, bool strict) {
      ColumnNamer namer = ColumnNamer.Y();
      bool compatible = options != null && options.h() == CompatibilityMode.S;
      bool singleTable = tables.CountItems() == 1;
      bool canLimit = singleTable && (compatible || IsPivotWithClause(tables.GetItemAt(0)));
      bool orderBlocked = false;

      // Runs before the loop so that conditionIndex and visibleTables exist when BuildFilter hands
      // visibleTables to the leaf predicates.
      ItemList<IElementNode> joins = IndexJoinConditions(nodes);
      for (int i = 0; i < nodes.CountItems(); i ++) {
        ITreeNode node = nodes.GetItemAt(i);

        // The && short-circuits, so tables.GetItemAt(0) is only consulted while canLimit is still
        // true, which already implies there is exactly one table.
        if (node.td()) {
          canLimit = canLimit && IsPivotWithClause(tables.GetItemAt(0));
        }
        else if (node.tp() || node.tc() || node.tL()) {
          canLimit = false;
        }
        else if (node.tk()) {
          // ORDER BY is only built for a single table in compatibility mode, and only before any
          // filter has set orderBlocked. When it is built, the node is removed and i is stepped
          // back so the next node is not skipped.
          string orderBy = null;
          if (singleTable && compatible && !orderBlocked)
            foreach (Mid table in tables) {
              orderBy = BuildOrderBy(node, table, namer);
              if (orderBy != null) {
                orderMap.e(table, orderBy);
                nodes.RemoveAt (i -- );
              }
            }
          // A sort node that produced no ORDER BY text turns canLimit off.
          canLimit = canLimit && orderBy != null;
        }
        else if (node.ty()) {
          // When options.l() is false, filters with T() are not stored and the limit is also
          // dropped.
          bool canPush = options.l();
          if (!canPush) canLimit = false;

          bool innerOnly = AllJoinsInner(tables);
          // A scope is passed only when rowSources exists and every join uses MergeMode.X. With a
          // null scope, IsPushable rejects columns belonging to other tables instead of mapping
          // them.
          ColumnScope scope = rowSources == null || !innerOnly ? null : rowSources.X();
          foreach (Mid table in tables) {
            // Each table gets a fresh MatchState, so matches recorded for one table never carry
            // over into the next.
            MatchState state = new MatchState();
            FilterClause filter = BuildFilter(node, table, scope, state, strict, false);
            if (filter != null) {
              filter.j();

              // A filter with l() blocks every ORDER BY node that comes after it in the loop.
              if (filter.l())
                orderBlocked = true;

              // A filter with T() is stored only when canPush is true, a filter with W() is always
              // stored, and any other filter (or none at all) turns canLimit off.
              if (filter.T()) {
                if (canPush) filterMap.e(table, filter);
              }
              else if (filter.W())
                filterMap.e(table, filter);
              else
                canLimit = false;
            }
            else
              canLimit = false;
          }
        }
      }

      // Every pass recomputes these values from the originals, so one pass that disables them does
      // not affect the next.
      if (!canLimit)
        { limit = -1; offset = -1; }
      else
        { limit = originalLimit; offset = originalOffset; }
      // Join-derived filters are merged into the same map after the loop, on top of the predicate
      // filters already stored there.
      AddJoinFilters(joins, tables, filterMap, namer);
    }

    /// <summary>
    /// Returns the td() nodes, or null when there are none. On its first non-null call it also
    /// walks the join chain, starting from session.wf().A().Ma() and following GetArguments().h(),
    /// recording which tables are visible and how each join column is constrained.
    /// </summary>
    private ItemList<IElementNode> IndexJoinConditions(ItemList<ITreeNode> nodes) {
      ItemList<IElementNode> joins = null;
      for (int i = 0; i < nodes.CountItems(); i ++) {
        ITreeNode node = nodes.GetItemAt(i);
        if (node.td()) {
          if (joins == null) joins = new ItemList<IElementNode>();
          joins.Add((IElementNode) node);
        }
      }
      if (joins == null) return null;
      if (conditionIndex != null) return joins;

      conditionIndex = new ConditionIndex();
      visibleTables = new HashSet<Mid>();
      Mid table = session.wf().A().Ma();

      visibleTables.Add(table);

      ItemList<Mid> previous = new ItemList<Mid>();
      bool leftSeen = false, fullSeen = false;

      // Each step adds the current table to previous before moving on, so the columns of the next
      // table are split against all the tables that came before it.
      while (table.HasArguments()) {
        previous.Add(table);
        JoinNode join = table.GetArguments();
        MergeMode kind = join.e();

        // D restarts the visible set, and S restarts it and sets fullSeen. After S or O, no later
        // table is added. For example, in T1 -X-> T2 -O-> T3, T1 and T2 are visible and T3 is not.
        if (kind == MergeMode.D)
          visibleTables.Clear();
        else if (kind == MergeMode.S) {
          fullSeen = true;
          visibleTables.Clear();
        }
        else if (kind == MergeMode.O)
          leftSeen = true;

        table = join.h();
        if (!leftSeen && !fullSeen)
          visibleTables.Add (table);

        IElementNode condition = null;

        // The condition is matched to the join by reference through EH(). A join with no matching
        // condition is skipped after the table has already advanced, so the walk still moves
        // forward.
        foreach (IElementNode candidate in joins)
          if (join == candidate.EH())
            { condition = candidate; break; }
        if (condition == null) continue;

        ItemList<IRowNode> otherColumns = new ItemList<IRowNode>(), ownColumns = new ItemList<IRowNode>();
        SplitJoinColumns((ITreeNode) condition, otherColumns, previous, ownColumns, table);

        // Columns of earlier tables count as complete unless the mode is X, S or D, and keep the
        // condition unless it is X or D. Own columns count as complete unless the mode is X, S or
        // O, and keep the condition unless it is X or O. With X, every column is recorded as
        // incomplete and without a source.
        foreach (IRowNode column in otherColumns)
          conditionIndex.Record (column, kind != MergeMode.X && kind != MergeMode.S && kind != MergeMode.D, 
              kind != MergeMode.X && kind != MergeMode.D, condition);

        foreach (IRowNode column in ownColumns)
          conditionIndex.Record (column, kind != MergeMode.X && kind != MergeMode.S && kind != MergeMode.O, 
              kind != MergeMode.X && kind != MergeMode.O, condition);
      }

      return joins;
    }

    /// <summary>
    /// For each table, looks at the pending columns it owns in join conditions that are pure
    /// conjunctions. It pushes the whole condition as a filter where possible, and otherwise adds
    /// "IS NOT NULL" filters when session.wq().JQ() allows it.
    /// </summary>
    private void AddJoinFilters(ItemList<IElementNode> joins, ItemList<Mid> tables, TypeMap<Mid, FilterClause> filterMap, ColumnNamer namer) {
      if (joins == null || joins.CountItems() == 0) return;
      // joins is non-null here only because IndexJoinConditions found join nodes, and that call
      // has already built conditionIndex.
      if (conditionIndex.F() == 0) return;

      SqlStringBuilder builder = new SqlStringBuilder();

      foreach (Mid table in tables) {
        FilterClause joinFilter = null;

        foreach (IElementNode join in joins) {
          ItemList<IRowNode> columns = new ItemList<IRowNode>();
          if (!CollectConjunctColumns((ITreeNode) join, columns))
            continue;

          foreach (IRowNode column in columns) {
            if (!conditionIndex.IsPending(column)) continue;

            Mid owner = column.Eq();
            if (!TextUtil.N(table.GetSchemaName(), owner.GetSchemaName())) continue;

            // The whole condition is only tried with a single table and a matching recorded
            // source. Once a join filter exists, further such columns are skipped without adding
            // not-null filters.
            if (tables.CountItems() == 1 && conditionIndex.IsSatisfiedBy(column, join)) {
              if (joinFilter != null)
                continue;
                
              MatchState state = new MatchState();
              FilterClause filter = BuildFilter((ITreeNode) join, table, null, state, false, true);

              if (filter != null) {
                filter.j();
                // A null filter, or one with neither T() nor W(), falls through to the not-null
                // path below.
                if (filter.T() || filter.W()) {
                  // Conditions are combined with the two-argument i, the same call BuildFilter
                  // uses for LogicalOperator.A.
                  joinFilter = joinFilter == null ? filter : joinFilter.i (filter, session);
                  continue;
                }
              }
            }

            if (!session.wq().JQ()) continue;

            IRowNode literal = new ReferenceSource (new Literal (LiteralFactory.W()), null, null);
            literal.Ma (session);

            // The builder is reused for every column, so it is reset before each clause is
            // written.
            builder.T (0);
            builder.SL (namer.s (column.RJ()));
            builder.SL (" IS NOT NULL");

            // Each not-null filter is merged right away, so several pending columns of one table
            // pile up in filterMap.
            FilterClause notNull = new FilterClause (true, builder.ToString(), null, 
                LeafPredicate.W (column.Ry(), literal, null, session, ColumnKind.W), true);
            MergeFilter(table, notNull, filterMap);
          }
        }

        // Merged once per table after all joins are done. MergeFilter ignores a null filter.
        MergeFilter(table, joinFilter, filterMap);
      }
    }

    /// <summary>
    /// Combines the new filter with any stored one and keeps the result only if it has T() or W().
    /// Otherwise the table's entry is removed, dropping the earlier filter as well.
    /// </summary>
    private void MergeFilter(Mid table, FilterClause filter, TypeMap<Mid, FilterClause> filterMap) {
      if (filter == null) return;

      FilterClause merged;
      if (filterMap.ContainsKey(table))
        merged = filterMap.B(table).i(filter, session);
      else
        merged = filter;

      merged.j();

      if (merged.T() || merged.W())
        filterMap.e(table, merged);
      else
        filterMap.X(table);
    }

    /// <summary>
    /// Returns false if a MUL other than LogicalOperator.A, or a LeafPredicate whose kind is
    /// outside C, E, J, z, F, B and Q, appears anywhere, or if a node reached by the recursion has
    /// a null child list. Otherwise it collects every row-node child that does not have to(). Nodes
    /// of other types pass the type check unchanged.
    /// </summary>
    private bool CollectConjunctColumns(ITreeNode node, ItemList<IRowNode> columns) {
      if (node is MUL) {
        LogicalOperator op = ((MUL) node).C();
        if (!op.Equals(LogicalOperator.A)) return false;
      } else if (node is LeafPredicate) {
        ColumnKind kind = ((LeafPredicate) node).K();
        if (!kind.Equals(ColumnKind.C) && !kind.Equals(ColumnKind.E) && !kind.Equals(ColumnKind.J) && !kind.Equals(ColumnKind.z)
            && !kind.Equals(ColumnKind.F) && !kind.Equals(ColumnKind.B) && !kind.Equals(ColumnKind.Q))
          return false;
      }

      ItemList<IBranchNode> children = node.tn();
      if (children == null) return false;
      foreach (IBranchNode child in children) {
        if (child is IRowNode) {
          if (!child.to()) columns.Add((IRowNode) child);
        }
        else if (!CollectConjunctColumns((ITreeNode) child, columns))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Needs options.W() and a SortablePredicate whose whole subtree passes IsPushable under the
    /// OrderBy option list. The returned text starts with a space so it can follow a WHERE clause
    /// directly.
    /// </summary>
    private string BuildOrderBy(ITreeNode node, Mid table, ColumnNamer namer) {
      if (!options.W()) return null;

      if (node is SortablePredicate) {
        if (IsPushable(node, table, GetOption(OptionKey.OrderBy), null, null, null)) {
          ExprList<OrderItem> orders = ((SortablePredicate) node).W();
          if (orders == null || orders.j() == 0)
            return null;
          SqlStringBuilder builder = new SqlStringBuilder();
          builder.SL(" ORDER BY ").SL(namer.Oi(orders));
          return builder.ToString();
        }
      }
      return null;
    }

    /// <summary>
    /// Builds a FilterClause recursively. A leaf asks the predicate itself, a MUL needs both sides
    /// to be non-null, and a WrapperPredicate wraps its first child with Y. Any other node type
    /// gives null, and a null left side returns before the right side is built.
    /// </summary>
    private FilterClause BuildFilter(ITreeNode node, Mid table, ColumnScope scope, MatchState state, bool strict, bool joinFilter) {
      if (node is LeafPredicate) {
        // Bindings exist only when a scope is given, which is the only case where IsPushable maps
        // columns of other tables.
        ParamBindings bindings = scope == null? null: new ParamBindings();
        // Join filters are checked against the JoinFilter option list, and ordinary filters
        // against OptionKey.R.
        bool pushable = IsPushable(node, table, joinFilter? GetOption(OptionKey.JoinFilter): GetOption(OptionKey.R), scope, bindings, state);
        return ((LeafPredicate) node).e(this.options, pushable, table, bindings, state, session, strict, visibleTables);
      }
      
      if (node is MUL) {
        MUL logical = (MUL) node;
        ITreeNode left = logical.h();
        FilterClause leftFilter = BuildFilter(left, table, scope, state, strict, joinFilter);
        
        if (leftFilter == null) return null;
        
        ITreeNode right = logical.D();
        FilterClause rightFilter = BuildFilter(right, table, scope, state, strict, joinFilter);
        
        if (rightFilter == null) return null;

        // AND nodes combine through the session overload of i, and every other operator uses the
        // one-argument overload.
        return logical.C() == LogicalOperator.A? leftFilter.i (rightFilter, session) : leftFilter.i (rightFilter);
      }

      if (node is WrapperPredicate) {
        WrapperPredicate wrapper = (WrapperPredicate) node;
        FilterClause inner = BuildFilter((ITreeNode) wrapper.tn().GetItemAt (0), table, scope, state, strict, joinFilter);

        if (inner == null) return null;

        return inner.Y (session);
      }

      return null;
    }

    private ItemList<object> GetOption(OptionKey key) {
      return options.i (key);
    }

    /// <summary>
    /// A node whose Md(allowed) is true is not pushable; as a BoundGroup it is added to state,
    /// otherwise the bindings are cleared. Without bindings or state, the first failing child ends
    /// the walk. With them, every child is still visited so matches and mappings are collected.
    /// </summary>
    private bool IsPushable(ITreeNode node, Mid table, ItemList<object> allowed, ColumnScope scope, ParamBindings bindings, MatchState state) {
      if (((IAttributeHolder) node).Md(allowed)) {
        if (node is BoundGroup && state != null)
          state.Add(node);
        else
          if (bindings != null) bindings.Clear();
        return false;
      }

      ItemList<IBranchNode> children = node.tn();
      if (children != null) {
        bool pushable = true;
        foreach (IBranchNode child in children) {
          if (!IsPushable((ITreeNode) child, table, allowed, scope, bindings, state)) {
            if (bindings == null && state == null)
              return false;
            else
              pushable = false;
          }
        }
        return pushable;
      }
      else if (node.to()) {
        return true;
      }
      else if (node is IRowNode) {
        IRowNode column = (IRowNode) node;
        bool sameTable = TextUtil.N(column.Eq().GetSchemaName(), table.GetSchemaName());
        if (sameTable) return true;
        // A column from another table is never pushable. When a scope exists, its mapping is
        // recorded in bindings, which BuildFilter always creates alongside a scope.
        if (scope == null) return false;

        IRowNode mapped = scope.Y (column, table);
        if (mapped != null) bindings.pn (column, mapped);
        return false;
      }
      if (bindings != null) bindings.Clear();
      return false;
    }

    /// <summary>
    /// At AND nodes the children keep the caller's level. Any other operator lowers it to
    /// ExpressionLevel.N, unless the level is already lower. Both children are built even when one
    /// of them is null.
    /// </summary>
    private PlanExpression BuildExpression(ITreeNode node, Mid table, ItemList<Mid> tables, bool joined, bool inner, ExpressionLevel level, EmitContext context) {
      if (node is LeafPredicate)
        return BuildLeafExpression((LeafPredicate) node, table, tables, joined, inner, level);
      
      if (node is MUL) {
        MUL logical = (MUL) node;
        ExpressionLevel childLevel = level;        
        if (!IsAnd(logical.C())) {
          childLevel = ExpressionLevel.N;
          if (childLevel.CompareTo (level) > 0) childLevel = level;
        }

        ITreeNode left = logical.h();
        PlanExpression leftExpression = BuildExpression(left, table, tables, joined, inner, childLevel, context);
        ITreeNode right = logical.D();
        PlanExpression rightExpression = BuildExpression(right, table, tables, joined, inner, childLevel, context);

        return logical.C() == LogicalOperator.A? 
            ExpressionFactory.W (leftExpression, rightExpression, childLevel, context) : 
            ExpressionFactory.O (leftExpression, rightExpression, childLevel, context);
      }

      return null;
    }

    /// <summary>
    /// Builds an expression that relates the column of this table to columns of tables already in
    /// tables. It returns null unless exactly that shape is found: at least one own column and at
    /// least one term.
    /// </summary>
    private PlanExpression BuildLeafExpression(LeafPredicate predicate, Mid table, ItemList<Mid> tables, bool joined, bool inner, ExpressionLevel level) {
      TermList terms = null;
      IRowNode ownColumn = null;

      ExpressionLevel termLevel;
      // r() forces level V, kind C keeps the caller's level, and every other kind is capped at N.
      if (predicate.r())
        termLevel = ExpressionLevel.V;
      else if (IsEquality(predicate.K()))
        termLevel = level;
      else {
        termLevel = ExpressionLevel.N;
        if (termLevel.CompareTo (level) > 0) termLevel = level;
      }

      foreach (IBranchNode child in predicate.tn()) {
        if (!(child is IRowNode)) return null;
        if (child.tS()) return null;

        // If several children belong to this table, the last one wins as ownColumn.
        if (TextUtil.N(((GroupNode)child).Eq().GetSchemaName(), table.GetSchemaName())) { ownColumn = (IRowNode) child; continue; }

        if (!ReferencesOnly((ITreeNode) child, tables)) return null;

        // Once a non-inner join raises termLevel to V, it stays V for every later child of the
        // same predicate.
        if (termLevel == ExpressionLevel.N && joined && !inner && !(child.to() && predicate.l()))
          termLevel = ExpressionLevel.V;

        if (terms == null) terms = new TermList();
        terms.Add (new ExpressionTerm (new ColumnExpression ((IRowNode) child, session.bI()), predicate.K(), termLevel));
      }

      if (ownColumn == null || terms == null) return null;

      ColumnExpression target = new ColumnExpression (ownColumn, session.bI());
      ExpressionBlock block = new ExpressionBlock (target, terms);
      return new PlanExpression (target, block, session);
    }

    /// <summary>
    /// Leaves pass if they have to() or are GroupNodes owned by one of the listed tables. An inner
    /// node passes only if all of its children pass.
    /// </summary>
    private bool ReferencesOnly(ITreeNode node, ItemList<Mid> tables) {
      ItemList<IBranchNode> children = node.tn();
      if (children == null || children.CountItems() == 0) {
        if (node.to())
          return true;
        if (!(node is GroupNode))
          return false;

        Mid owner = ((GroupNode) node).Eq();
        foreach (Mid table in tables)
          if (TextUtil.N(owner.GetSchemaName(), table.GetSchemaName())) return true;
        return false;
      }

      foreach (IBranchNode child in children)
        if (!ReferencesOnly((ITreeNode) child, tables)) return false;

      return true;
    }

    /// <summary>
    /// Handles the parent chain first, so ancestor tables are in added before this table's
    /// expression is built. This table is then re-read from its parent's join target. Because added
    /// only holds tables already processed, a condition can only reference earlier tables.
    /// </summary>
    private void AddExpression(IElementNode condition, Mid table, ItemList<Mid> added, bool joined, bool inner, EmitContext context) {
      if (table.HasParent()) {
        table = table.GetParent();
        AddExpression(condition, table, added, joined, inner, context);
        table = table.GetArguments().h();
      }

      PlanExpression expression = BuildExpression((ITreeNode) condition, table, added, joined, inner, ExpressionLevel.O, context);
      expressions.v (table, expression, context);
      added.Add (table);
    }

    /// <summary>
    /// Considers only IElementNode conditions with ty() that lack tc(), tk() and tL(). Each
    /// condition gets a fresh added list, so the ordering constraint restarts for every condition.
    /// </summary>
    public void Plan(ItemList<ITreeNode> nodes, ItemList<Mid> tables, EmitContext context) {
      if (planned) return;

      foreach (ITreeNode node in nodes) {
        if (node.tc() || node.tk()) continue;
        if (!node.ty() || node.tL()) continue;

        if (!(node is IElementNode)) continue;
        IElementNode condition = (IElementNode) node;

        JoinNode join = condition.EH();
        // A condition counts as inner only when it belongs to a join whose mode is MergeMode.X.
        bool joined = join != null, inner = joined && join.e().Equals(MergeMode.X);
        ItemList<Mid> added = new ItemList<Mid>();

        foreach (Mid table in tables)
          AddExpression (condition, table, added, joined, inner, context);
      }
      EnsureRowSources (tables, context);
      planned = true;
    }

    /// <summary>
    /// The cache is built only once. Later calls with different tables leave the existing cache
    /// unchanged.
    /// </summary>
    private void EnsureRowSources (ItemList<Mid> tables, EmitContext context) {
      if (rowSources == null)
        rowSources = new RowSourceCache (tables, expressions, context, SessionAuthenticator.e (session.wR()));
    }

    public PlanExpression GetExpression (Mid table, int index, EmitContext context) {
      // Reads at ExpressionLevel.O, the same level AddExpression uses when it registers
      // expressions.
      PlanExpression expression = expressions.h (table, index, ExpressionLevel.O, context);
      return expression;
    }

    /// <summary>
    /// Cross product in left-major order: 2 fragments times 3 fragments gives 6 combined fragments.
    /// </summary>
    private ItemList<ClauseFragment> CombineFragments (ItemList<ClauseFragment> first, ItemList<ClauseFragment> second) {
      ItemList<ClauseFragment> combined = new ItemList<ClauseFragment>();
      foreach (ClauseFragment left in first)
        foreach (ClauseFragment right in second)
          combined.Add (left.i (right, session));

      return combined;
    }

    /// <summary>
    /// Apart from returning the ORDER BY map, this call rewrites filters, limit and offset as side
    /// effects.
    /// </summary>
    public TypeMap<Mid, string> BuildClauseMap(ItemList<ITreeNode> nodes, ItemList<Mid> tables, bool strict) {
      filters.Clear();

      TypeMap<Mid, string> orderMap = new TypeMap<Mid, string>();
      CollectFilters(nodes, tables, filters, orderMap, strict);

      return orderMap;
    }

    /// <summary>
    /// Produces one statement per combined fragment, or a single statement when there are none. In
    /// strict mode, any filter with W() ends planning with an empty statement array and offset -1.
    /// </summary>
    public QueryPlanner.QueryPlan BuildStatements (ItemList<ITreeNode> nodes, ItemList<Mid> tables, string where, bool strict) {
      TypeMap<Mid, string> orderMap = BuildClauseMap(nodes, tables, strict);

      ItemList<ClauseFragment> fragments = new ItemList<ClauseFragment>();
      bool approximate = false;

      foreach (Mid table in tables) {
        FilterClause filter = filters.ContainsKey (table) ? filters.B (table): null;
        if (filter == null) continue;
        if (filter.r()) approximate = true;

        if (strict && filter.W())
          return new QueryPlan (new string [0], approximate, -1);

        ItemList<ClauseFragment> tableFragments = filter.h();
        fragments = fragments.CountItems() > 0 ? CombineFragments (fragments, tableFragments) : tableFragments;
      }

      // For example, two fragments on one table and three on another give six statements, and no
      // filters at all give one statement with no condition.
      string [] statements = new string [fragments.CountItems() > 0 ? fragments.CountItems() : 1];

      // OFFSET is only written for a single statement when options.T() allows it. Otherwise the
      // offset is folded into the limit: with limit 10 and offset 5, the statement gets LIMIT 15
      // and no OFFSET. A limit of -1 from CollectFilters means neither is written.
      bool limitSupported = options.e (offset), offsetSupported = statements.Length == 1 && options.T();
      int rowLimit = -1;
      if (limit >= 0 && limitSupported)
        { rowLimit = limit; if (offset > 0 && !offsetSupported) rowLimit += offset; }

      int rowOffset = -1;
      if (offset > 0 && offsetSupported) rowOffset = offset;

      string orderBy = null;
      // Only a single statement gets ORDER BY, taken from the first table's entry, with an empty
      // string when there is none.
      if (statements.Length == 1) {
        Mid table = tables.GetItemAt (0);
        orderBy = orderMap.ContainsKey (table)? orderMap.B (table): "";
      }

      SqlStringBuilder builder = new SqlStringBuilder();
      for (int i = 0; i < statements.Length; i ++) {
        string condition = i < fragments.CountItems()? fragments.GetItemAt (i).Y(): null;

        builder.T(0);
        // The fragment comes first and the where text is appended after AND as given. For example,
        // a fragment of a=1 and a where of b=2 give WHERE a=1 AND b=2.
        if (!TextUtil.K (where) && !TextUtil.K (condition))
          builder.SL ("WHERE ").SL(condition).SL(" AND ").SL(where);
        else if (!TextUtil.K (condition))
          builder.SL("WHERE ").SL(condition);
        else if (!TextUtil.K (where))
          builder.SL("WHERE ").SL(where);

        if (!TextUtil.K (orderBy))
          builder.SL (orderBy);

        if (rowLimit >= 0)
          builder.SL (" LIMIT ").SL (rowLimit);

        if (rowOffset > 0)
          builder.SL (" OFFSET ").SL(rowOffset);

        statements [i] = builder.ToString();
      }

      return new QueryPlan (statements, approximate, rowOffset);
    }

    /// <summary>
    /// True only when the table has a stored filter and that filter has W().
    /// </summary>
    public bool HasFilter(Mid table) {
      FilterClause filter = filters.ContainsKey(table) ? filters.B(table) : null;
      return filter != null && filter.W();      
    }

    /// <summary>
    /// For each column, every metadata entry with a matching name (TextUtil.N on Ez and Vt) sets
    /// found to that entry's tI(), and a false value stops the inner scan. The result is the value
    /// set for the last matched column. For example, if a is true and b is false the result is
    /// false, and if a is false and b is true it is true. An empty list gives false.
    /// </summary>
    private bool IsKeyMatch(ColumnInfo[] metadata, ItemList<IRowNode> columns) {
      bool found = false;
      foreach (IRowNode column in columns) {
        foreach (ColumnInfo info in metadata) {
          if (TextUtil.N (column.Ez(), info.Vt())) {
            found = info.tI();
            if (!found)
              break;
          }
        }
      }
      return found;
    }

    /// <summary>
    /// A null list contains nothing.
    /// </summary>
    private bool ContainsKind (MergeMode kind, ItemList<MergeMode> kinds) {
      if (kinds != null) {
        foreach (MergeMode candidate in kinds)
          if (kind == candidate) return true;
      }
      return false;
    }

    /// <summary>
    /// A rowLimit of zero or less, or a null pivot, clears both fields. A pair is returned only
    /// when a limit is set and swapped is true. For example, rowLimit 20 with pivot P and swapped
    /// true gives pivotLimit 20 and a PivotPair.
    /// </summary>
    private PivotPair SetPivot (Mid driver, Mid pivot, int rowLimit, bool swapped) {
      pivotTable = rowLimit <= 0 ? null: pivot;
      pivotLimit = pivotTable == null ? 0: rowLimit;
      return pivotLimit > 0 && swapped ? new PivotPair (driver, pivot) : null;
    }

    private PivotPair ClearPivot () {
      return SetPivot (null, null, 0, false);
    }

    /// <summary>
    /// Compares by reference, so only the exact Mid instance stored as pivot matches.
    /// </summary>
    private bool IsPivotWithClause(Mid table) {
      return pivotTable == table && clauses.ContainsKey(table);
    }

    /// <summary>
    /// A null clause is ignored, so RemoveClause is the only way to drop an entry.
    /// </summary>
    public void SetClause(Mid table, string clause) {
      if (clause != null) clauses.e (table, clause);
    }

    public bool RemoveClause(Mid table) {
      if (!clauses.ContainsKey(table)) return false;
  
      clauses.X(table);
      return true;
    }

    public string GetClause(Mid table) {
      return clauses.ContainsKey(table)? clauses.B(table): null;
    }

    /// <summary>
    /// The select limit applies only when select.e() is true, the kind is in select.C(), and U() is
    /// positive; a positive pivot limit then caps it. For example, select 100 with pivot 20 gives
    /// 20, and select 10 with pivot 20 gives 10. Otherwise pivotLimit is returned, which is 0 when
    /// no pivot is set.
    /// </summary>
    public int GetLimit (MergeMode kind) {
      SelectOptions select = options.Y();
      bool useSelectLimit = select.e() && ContainsKind(kind, select.C()) && select.U() > 0;

      if (useSelectLimit) {
        int selectLimit = select.U();
        return pivotLimit > 0 && selectLimit >= pivotLimit ? pivotLimit : selectLimit;
      }

      return pivotLimit;
    }

    /// <summary>
    /// Requires exactly one td() node, which must be an IElementNode with mode X, D or O, plus
    /// exactly two tables and a scope. Tables are checked second first; the first one whose source
    /// columns pass IsKeyMatch decides the outcome. Every failed check clears the pivot and returns
    /// null.
    /// </summary>
    internal PivotPair ChoosePivot (ItemList<Mid> tables, ItemList<ITreeNode> nodes) {
      if (pivotTable != null) return null;

      SelectOptions select = options.Y ();
      bool enabled = select.X () || select.e ();
      if (!enabled) return ClearPivot ();

      ITreeNode joinCondition = null;
      foreach (ITreeNode node in nodes)
        if (node.td()) {
          if (joinCondition != null) return ClearPivot();
          joinCondition = node;
        }

      if (!(joinCondition is IElementNode)) return ClearPivot();
      MergeMode kind = ((IElementNode) joinCondition).EH().e();

      if (kind != MergeMode.X && kind != MergeMode.D && kind != MergeMode.O)
        return ClearPivot();

      if (tables.CountItems() != 2) return ClearPivot();

      ColumnScope scope = rowSources.X();
      if (scope == null) return ClearPivot();

      int rowLimit;
      // With originalLimit 10, originalOffset 5 and options.T() false, rowLimit becomes 15.
      // Without a usable limit, a positive select limit is used instead.
      if (this.originalLimit >= 0 && session.wf().e(offset)) {
        rowLimit = this.originalLimit;
        if (originalOffset > 0 && !session.wf().T()) rowLimit += originalOffset;
      }
      else {
        int selectLimit = select.e() ? select.U () : 0;
        if (selectLimit <= 0) return ClearPivot();
        rowLimit = selectLimit;
      }

      ItemList<IRowNode> firstColumns = new ItemList<IRowNode>();
      ItemList<IRowNode> secondColumns = new ItemList<IRowNode>();
      ItemList<Mid> first = new ItemList<Mid>();
      first.Add (tables.GetItemAt(0));
      // firstColumns receives the join columns of the first table, and secondColumns those owned
      // by the second.
      SplitJoinColumns (joinCondition, firstColumns, first, secondColumns, tables.GetItemAt (1));

      bool swapped = false;
      for (int i = 1; i >= 0; i --) {
        Mid table = tables.GetItemAt (i);
        if (table.HasSource() || table.HasJoinSpec() || FunctionNames.C (table.GetTableName()))
          return ClearPivot ();
        
        ItemList<IRowNode> sourceColumns = scope.i (table);
        if (sourceColumns == null) return ClearPivot ();
        ColumnInfo[] metadata = session.ww ().nV (table.GetRawText (), table.GetAliasName(), table.GetTableName ());
        if (metadata.Length == 0) return ClearPivot ();
        
        bool keyed = IsKeyMatch (metadata, sourceColumns);
        // If this table's join columns are also key columns, it becomes the driver and the other
        // table the pivot. Otherwise both stay null and SetPivot clears the pivot. swapped is true
        // only when the second table failed and the first is being checked.
        if (keyed) {
          bool joinKeyed = IsKeyMatch (metadata, i == 0 ? firstColumns: secondColumns);

          Mid driver = null, pivot = null;
          if (joinKeyed) {
            driver = tables.GetItemAt (i % 2);
            pivot = tables.GetItemAt ((i + 1) % 2);
          }
          return SetPivot (driver, pivot, rowLimit, swapped);
        }
        swapped = true;
      }
      return ClearPivot ();    
    }

    /// <summary>
    /// Examines only the first node that has ty() without td(). It throws a PlanException when that
    /// node's r() leaf compares a CaseNode that options.Y does not handle and that the R option
    /// list allows, and the leaf's row-node operand maps to a column in any of the tables through
    /// the scope.
    /// </summary>
    public void ValidateJoins (ItemList<Mid> tables, ItemList<ITreeNode> nodes) {
      if (tables.CountItems() < 2) return;

      ColumnScope scope = rowSources.X ();
      if (scope == null) return;

      LeafPredicate predicate = null;
      foreach (ITreeNode node in nodes) {
        if (!node.td() && node.ty()) {
          predicate = FindPredicate (node);
          break;
        }
      }

      if (predicate == null || predicate.Ex () == null || !(predicate.Ex() is CaseNode))
        return;
      
      CaseNode caseNode = (CaseNode) predicate.Ex();
      bool restricted = !predicate.Md (options.i (OptionKey.R));

      if (options.Y ((IObjectHolder) caseNode) != null || restricted)
        return;

      for (int i = 0; i < tables.CountItems (); i ++) {
        Mid table = tables.GetItemAt (i);
        // The operand does not depend on the table, so only the scope lookup changes from one
        // iteration to the next.
        IBranchNode operand = predicate.h();

        if (!(operand is IRowNode))
          continue;

        IRowNode mapped = scope.Y((IRowNode) operand, table);
        if (mapped != null)
          throw new PlanException (PlanException.KC.A, new ExceptionDetail (session.Ek (false), caseNode));
      }
    }

    /// <summary>
    /// Depth-first search through AND nodes, left before right, for the first leaf with r(). Any
    /// other operator, or any other node type, yields null.
    /// </summary>
    private LeafPredicate FindPredicate (ITreeNode node) {
      if (node is LeafPredicate && ((LeafPredicate) node).r())
        return (LeafPredicate) node;

      if (node is MUL) {
        MUL logical = (MUL) node;

        if (IsAnd (logical.C())) {
          LeafPredicate found = FindPredicate (logical.h ());
          if (found != null) return found;
          return FindPredicate (logical.D ());
        }
      }

      return null;
    }
  }
}

/*
 * Joins one table into a chain of operators. Each operator reads its table through a TState that
 * subclasses create, read, close and release via the abstract hooks, and it may hand combined rows
 * to a child operator. Open must run first: it builds the state, binds columns, sets up conditions
 * and filters, and opens the child at the next column offset. The Root operator pulls its own rows
 * one at a time, sends them down the chain, and then projects, groups and limits what comes back.
 * Every other operator loops over its own rows for each incoming outer row. Outer joins record
 * matched keys so GatherRows can add padded rows for those that never matched.
 */
namespace DataProvider
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// TState is whatever row source a subclass uses. This class only passes it back to the abstract
  /// hooks and, when it implements IBufferedState, asks it about paging.
  /// </summary>
  internal abstract class JoinOperator<TState> : IResultSetInfo, IJoinOperator
  {
    /// <summary>
    /// Counter given to each RowWriter that FetchRow fills. RestartState sets it back to 0, so the
    /// first row after a restart gets 1.
    /// </summary>
    private int rowSequence;
    private TState state;
    private TableRef table;
    private JoinKind joinKind;
    /// <summary>
    /// Range map from the context, set only on non-Root operators and passed to every RowBuffer
    /// that FillBuffer creates.
    /// </summary>
    private OrderedStore<IColumnPredicate, RowBucket> rangeMap;
    private ColumnInfo[] ownColumns;
    private ColumnInfo[] outerColumns;
    private int pageSize;
    private INode tableFilter;
    /// <summary>
    /// Keys from ee() of outer rows that matched at least once. It is null unless the join is
    /// LeftOuter or FullOuter, and null again after CollectUnmatchedOuterRows.
    /// </summary>
    private Dictionary<int, object> matchedOuterKeys;
    private Dictionary<int, object> matchedInnerKeys;
    /// <summary>
    /// Outer rows that have not matched yet, keyed by ee(). MarkMatched removes an entry when a
    /// later inner row matches.
    /// </summary>
    private ColumnIndex unmatchedOuterRows;
    /// <summary>
    /// Result count at which a Root batch counts as full. SetLimits sets it and asserts it is at
    /// least 10.
    /// </summary>
    private int resultLimit;
    private bool aggregating;
    private bool restart;
    private ItemList<INode> conditions;
    /// <summary>
    /// Becomes true in PrepareConditions when any aggregate's eF() is true. FlushGroups then runs
    /// the per-group Lookup pass.
    /// </summary>
    private bool needsPostFilter;
    /// <summary>
    /// First left condition list entry; its remaining entries go to leftExtras. FlushGroups uses it
    /// to choose which group rows to keep.
    /// </summary>
    private INode leftFilter;
    private ItemList<INode> leftExtras;
    private INode rightFilter;
    private ItemList<INode> rightExtras;
    /// <summary>
    /// Number of leading conditions that form the output columns. Conditions past this index act as
    /// filters or group/order keys. It stays -1 until Open sets it for Root.
    /// </summary>
    private int conditionCount;
    /// <summary>
    /// True when a Root batch stopped early because of the limit or a full batch. The next PullRows
    /// then goes on reading instead of advancing the child chain.
    /// </summary>
    private bool batchPending;
    private ItemList<IChildList> results;
    /// <summary>
    /// True from the moment a state is created until NextRow first reads from it. NeedsNewState
    /// uses it so a state that was never read is not rebuilt.
    /// </summary>
    private bool stateUnused;
    private int ownColumnCount;
    /// <summary>
    /// Position of this operator's first column within the combined row. The child is opened at
    /// columnOffset plus ownColumnCount.
    /// </summary>
    private int columnOffset;
    private bool childProducesRows;
    private IJoinOperator child;
    private ColumnMap groupMap;
    private ColumnMap secondaryMap;
    private ColumnInfo[] outputColumns;
    /// <summary>
    /// Block of this table's rows loaded by FillBuffer. When it is set, NextRow and RestartState
    /// use it instead of the state.
    /// </summary>
    private RowBuffer buffer;
    /// <summary>
    /// Set when there are aggregates but no grouping. FlushGroups then makes one group from a
    /// padded empty row even when nothing matched.
    /// </summary>
    private bool emitEmptyGroup;
    /// <summary>
    /// Rows still allowed by limit plus offset; int.MaxValue means no limit. CountRow lowers it,
    /// and LimitReached is true at 0.
    /// </summary>
    private int remaining;
    /// <summary>
    /// Shared placeholder value stored for every key in the matched-key dictionaries; only the keys
    /// are checked.
    /// </summary>
    private static object marker = new object();
    /// <summary>
    /// A limit and offset below 0 mean none. HasMoreRows turns them into remaining and a count of
    /// rows to skip.
    /// </summary>
    private int limit;
    private int offset;
    private ThroughputTracker tracker;
    private ITreeContext context;
    /// <summary>
    /// Shared by all instances. Each new ThroughputTracker takes the next number as the table id in
    /// its log lines.
    /// </summary>
    private static int trackerCount = 0;
    protected abstract ColumnInfo[] ResolveColumns(TState source, ColumnList columns);
    protected abstract void ReleaseState(TState source);
    protected abstract TState CreateState(ITreeContext treeContext, TableRef tableRef, ColumnInfo[] columns, bool ranged);
    protected abstract void CloseState(TState source);
    protected abstract IChildList FetchRow(TState source, IChildList row);
    protected abstract int GetBufferedRows(TState source);
    protected abstract int GetTotalRows(TState source);
    protected abstract void ApplyFilter(TState source, FilterSpec filter);
    protected JoinOperator(TableRef tableRef, JoinKind kind)
    {
      rowSequence = 0;
      this.state = default(TState);
      this.table = null;
      pageSize = 100;
      this.needsPostFilter = false;
      batchPending = false;
      this.leftExtras = new ItemList<INode>();
      rightExtras = new ItemList<INode>();
      this.conditionCount = -1;
      results = new ItemList<IChildList>();
      childProducesRows = false;
      emitEmptyGroup = false;
      remaining = int.MaxValue;
      limit = -1;
      offset = -1;
      aggregating = false;
      this.table = tableRef;
      joinKind = kind;
      // The local is true for non-streaming kinds, so only Inner, outer and Cross joins get a
      // tracker. FillBuffer, which uses it, is reached only through IsStreamingJoin checks.
      bool streaming = !this.IsStreamingJoin();
      if (!streaming)
      {
        tracker = new ThroughputTracker();
      }
    }

    private bool LimitReached()
    {
      bool reached = remaining == 0;
      return reached;
    }

    private void CountRow(bool grouped, bool secondary)
    {
      // A grouped row is counted later, when its group is flushed, and a secondary row when
      // FlushSecondary emits it. For example, Project calls CountRow(true, true), which lowers
      // remaining only when neither groupMap nor secondaryMap exists. FlushSecondary's
      // CountRow(false, false) always lowers it while it is above 0.
      bool counted = groupMap == null || !grouped;
      if (!counted)
      {
      }
      else
      {
        counted = secondaryMap == null || !secondary;
        if (counted)
        {
          counted = remaining <= 0;
          if (!counted)
          {
            remaining--;
          }
        }
      }
    }

    private bool IsBatchFull()
    {
      // When aggregating, the limit is int.MaxValue, so a batch never counts as full. Every row
      // has to reach its group before FlushGroups runs.
      bool full = GetResults().G() >= (aggregating ? int.MaxValue : resultLimit);
      return full;
    }

    private ItemList<IChildList> MatchRows(IChildList outer, IChildList inner)
    {
      Assertions.Assert(joinKind.Equals(JoinKind.Root) || outer != null);
      ItemList<IChildList> matches;
      // Root has no outer row: it returns the single inner row it was given, or null when its
      // source has run out. PullRows takes that null as the end of its own rows.
      bool joined = !joinKind.Equals(JoinKind.Root);
      if (!joined)
      {
        joined = !(inner == null);
        if (!joined)
        {
          return null;
        }

        matches = new ItemList<IChildList>();
        matches.Add(inner);
        return matches;
      }

      matches = new ItemList<IChildList>();
      // Reads the rest of this table's rows for this outer row. Each combined row that passes
      // tableFilter (or every row when there is none) is kept and its keys are marked matched.
      while (inner != null)
      {
        IChildList row = this.CombineRows(outer, inner);
        bool accepted = this.tableFilter == null || this.tableFilter.Evaluate(row).Equals(StepOutcome.S);
        if (accepted)
        {
          matches.Add(row);
          this.MarkMatched(outer, inner);
        }

        inner = this.NextRow();
      }

      // An outer row with no accepted inner row is remembered for outer-join padding; a later
      // match removes it again.
      bool found = !(matches.G() == 0);
      if (!found)
      {
        this.RememberUnmatched(outer);
      }

      return matches;
    }

    private IChildList CombineRows(IChildList outer, IChildList inner)
    {
      // With no inner row, the outer row's ed() copy gets RowMarkers.d once per own column through
      // @in. With no outer row, the inner row's ed() copy gets one ib(RowMarkers.d) call per
      // column before columnOffset. For example, offset 3 and 2 own columns give 2 markers on the
      // outer side or 3 on the inner side.
      if (inner == null)
      {
        outer = outer.ed();
        for (int index = 0; index < this.ownColumnCount; index++)
        {
          outer.@in(RowMarkers.d);
        }
      }
      else if (outer == null)
      {
        outer = inner.ed();
        for (int index = 0; index < columnOffset; index++)
        {
          outer.ib(RowMarkers.d);
        }
      }
      else
      {
        outer = outer.ed();
        outer.iw(inner);
      }

      return outer;
    }

    private void RestartState(IChildList row)
    {
      try
      {
        // When a buffer holds the rows, only the buffer is reset for the new outer row, and the
        // state stays where it is.
        bool unbuffered = buffer == null;
        if (!unbuffered)
        {
          buffer.Reset(row);
          return;
        }

        // A state is rebuilt only when it has been read and is not a buffered state whose ax() is
        // true. In every case CloseState runs next and the row counter starts again.
        unbuffered = !this.NeedsNewState();
        if (!unbuffered)
        {
          this.RecreateState();
        }

        this.CloseState(state);
        rowSequence = 0;
      }
      catch (System.Exception ex)
      {
        throw ex;
      }
    }

    private IChildList NextRow()
    {
      try
      {
        bool unbuffered = buffer == null;
        if (!unbuffered)
        {
          return buffer.ReadNext();
        }
        else
        {
          stateUnused = false;
          return this.FetchRow(state, new RowWriter(rowSequence = rowSequence + 1));
        }
      }
      catch (System.Exception ex)
      {
        throw ex;
      }
    }

    private bool IsBuffered()
    {
      bool buffered = state is IBufferedState && ((IBufferedState)state).am();
      return buffered;
    }

    private bool NeedsNewState()
    {
      // A state that was never read never needs rebuilding. An unbuffered state that was read
      // always does.
      bool fresh = !stateUnused;
      if (!fresh)
      {
        return false;
      }

      fresh = IsBuffered();
      if (!fresh)
      {
        return true;
      }

      bool needed = !((IBufferedState)state).ax();
      return needed;
    }

    private int GetPagesPerBlock()
    {
      bool buffered = IsBuffered();
      if (buffered)
      {
        // The page count comes from a buffered state's aP() when it is positive; otherwise it is
        // 1.
        int pages = ((IBufferedState)state).aP();
        if (pages > 0)
        {
          return pages;
        }
      }

      return 1;
    }

    private void SetPageRequest(int pages)
    {
      // Page requests go only to buffered states; for any other state the call does nothing.
      bool buffered = !IsBuffered();
      if (!buffered)
      {
        ((IBufferedState)state).Lx(pages);
      }
    }

    private int GetBufferedRowCount()
    {
      try
      {
        bool buffered = !this.IsBuffered();
        if (!buffered)
        {
          return this.GetBufferedRows(state);
        }

        // -1 means the state is not buffered. FillBuffer only checks these counts when the state
        // is buffered.
        return -1;
      }
      catch (System.Exception ex)
      {
        throw ex;
      }
    }

    private int GetRemainingRowCount()
    {
      try
      {
        bool buffered = !this.IsBuffered();
        if (!buffered)
        {
          return GetTotalRows(state);
        }

        return -1;
      }
      catch (System.Exception ex)
      {
        throw ex;
      }
    }

    private ItemList<IChildList> JoinRow(IChildList outer, bool reset)
    {
      // reset=true restarts this table's source for the new outer row. false keeps reading where
      // the last call stopped, as Root does between single rows.
      bool keep = !reset;
      if (!keep)
      {
        this.RestartState(outer);
      }

      IChildList inner = this.NextRow();
      ItemList<IChildList> matches = this.MatchRows(outer, inner);
      // A null result (Root with no rows left) or an empty one is returned as is, so the caller
      // can tell the end of input apart from no matches.
      keep = matches != null && matches.G() != 0;
      if (!keep)
      {
        return matches;
      }

      ItemList<IChildList> joined = new ItemList<IChildList>();
      joined.D(child == null ? matches : child.PullRows(matches));
      return joined;
    }

    private ItemList<IChildList> Project(ItemList<IChildList> rows, bool force)
    {
      // With no conditions the rows are returned as they are, and nothing is counted against the
      // limit.
      bool none = conditions.Count == 0;
      if (!none)
      {
        ItemList<IChildList> projected = new ItemList<IChildList>();
        using (Cursor<IChildList> cursor = rows.u())
        {
          while (cursor.MoveNext())
          {
            IChildList row = cursor.Current;
            if (this.LimitReached())
            {
              break;
            }

            CompositeCondition groupKey = null;
            bool accepted = true;
            // Only conditions from the end down to conditionCount are checked, so output columns
            // are never used as filters. Correlated ones are skipped because tableFilter handles
            // them. Checking stops at the first rejection.
            for (int index = conditions.Count - 1; index >= this.conditionCount && accepted; index--)
            {
              INode condition = conditions[index];
              if (condition.IsCorrelated())
              {
                continue;
              }

              IListItem value = condition.Evaluate(row);
              bool keyed = condition.IsGrouped() || condition.HasOrderBy();
              if (keyed)
              {
                groupKey = (CompositeCondition)value;
              }
              else
              {
                Assertions.Assert(value is StepOutcome);
                // force accepts the row whatever the filter result. FlushGroups uses it to build
                // the empty-input group.
                accepted = force || value.Equals(StepOutcome.S);
              }
            }

            if (!accepted)
            {
              continue;
            }

            RowWriter output = new RowWriter(row.ea());
            if (groupMap != null)
            {
              // The first row for a key becomes the group's row; aggregates in later rows with
              // that key are folded into it through Ft.
              groupMap.AddIfAbsent(groupKey, output);
            }

            // Columns are written in this order: output conditions, right extras starting at
            // conditionCount, then left extras after those. This matches the indexes
            // PrepareConditions assigns and the trailing columns the flush methods strip.
            AppendValues(row, output, conditions, this.conditionCount, 0, groupMap, groupKey, force);
            AppendValues(row, output, rightExtras, rightExtras.G(), this.conditionCount, groupMap, groupKey, force);
            AppendValues(row, output, leftExtras, leftExtras.G(), this.conditionCount + rightExtras.G(), groupMap, groupKey, force);
            projected.Add(output);
            this.CountRow(true, true);
          }
        }

        return projected;
      }

      return rows;
    }

    private void AppendValues(IChildList row, RowWriter output, ItemList<INode> nodes, int count, int start, ColumnMap map, CompositeCondition key, bool force)
    {
      for (int index = 0; index < count; index++)
      {
        INode node = nodes[index];
        // Nodes whose IsDescending() is true are handled as AggregateInfo. Ft gets the group's
        // stored row and the node's absolute column index (index + start) before the value is
        // evaluated and appended.
        bool plain = !node.IsDescending();
        if (!plain)
        {
          ((AggregateInfo)node).Ft(map.GetRequired(key), index + start, force);
        }

        IListItem value = node.Evaluate(row);
        output.@in(value);
      }
    }

    public void SetLimits(int rowLimit, int rowOffset, int batchLimit, int blockSize)
    {
      this.limit = rowLimit;
      this.offset = rowOffset;
      this.resultLimit = batchLimit;
      this.pageSize = blockSize;
      Assertions.Assert(resultLimit >= 10);
      // The child gets -1 for limit and offset, so only the operator that receives them applies
      // them; batch and block sizes apply to the whole chain.
      bool alone = child == null;
      if (!alone)
      {
        child.SetLimits(-1, -1, batchLimit, blockSize);
      }
    }

    public ItemList<IChildList> PullRows(ItemList<IChildList> rows)
    {
      // results is the only list this operator returns, so every call clears it. Callers that keep
      // the returned list see it refilled by the next call.
      this.results.Clear();
      bool reset;
      ItemList<IChildList> batch;
      bool go = !this.LimitReached();
      if (!go)
      {
        return this.GetResults();
      }

      go = !joinKind.Equals(JoinKind.Root);
      if (!go)
      {
        // When the child chain produces rows and no batch is pending, CanAdvance fills the next
        // block of buffers first. Its answer becomes the reset flag for the first JoinRow.
        reset = restart;
        go = !childProducesRows || batchPending;
        if (!go)
        {
          reset = this.CanAdvance(restart);
        }

        this.batchPending = false;
        do
        {
          batch = this.JoinRow((IChildList)null, reset);
          while (batch != null)
          {
            GetResults().D(this.Project(batch, false));
            // Root is not a streaming kind, so it stops on the limit or a full batch. batchPending
            // makes the next call go on reading without advancing the chain.
            go = !this.LimitReached() && (this.IsStreamingJoin() || !IsBatchFull());
            if (!go)
            {
              batchPending = true;
              break;
            }

            batch = this.JoinRow((IChildList)null, false);
          }

          // After this table runs out, the child chain moves to its next block, and this table is
          // restarted for another pass while room remains.
          reset = true;
          go = childProducesRows && !IsBatchFull() && !this.LimitReached() && this.CanAdvance(false);
        }
        while (go);
        // When there are no results, or when aggregating, the padded unmatched rows from
        // GatherRows are projected as well. That way outer-join rows also reach the groups.
        go = GetResults().G() != 0 && !aggregating;
        if (!go)
        {
          GetResults().D(this.Project(GatherRows(), false));
        }

        // FlushGroups must run first. It strips the left extras, which are the last columns, so
        // the right extras are last when FlushSecondary strips them.
        this.FlushGroups();
        this.FlushSecondary();
        return this.GetResults();
      }

      // For a non-Root operator each incoming row is an outer row; it is joined from a fresh start
      // of this table and passed on through the child.
      using (Cursor<IChildList> cursor = rows.u())
      {
        while (cursor.MoveNext())
        {
          IChildList row = cursor.Current;
          GetResults().D(this.JoinRow(row, true));
        }
      }

      return this.GetResults();
    }

    public ItemList<IChildList> GatherRows()
    {
      ItemList<IChildList> rows = new ItemList<IChildList>();
      // Unmatched outer rows come first, then unmatched inner rows. Both collectors clear their
      // tracking, so a second call adds nothing from this operator.
      rows.D(CollectUnmatchedOuterRows());
      rows.D(CollectUnmatchedInnerRows());
      ItemList<IChildList> childRows;
      bool more;
      bool alone = child == null;
      if (!alone)
      {
        childRows = new ItemList<IChildList>();
        // With a child, the padded rows are passed through it, once per child buffer block while a
        // streaming child can advance. The child's own unmatched rows come last.
        more = this.IsStreamingJoin() && child.CanAdvance(true);
        do
        {
          childRows.D(child.PullRows(rows));
          alone = more && child.CanAdvance(false);
        }
        while (alone);
        childRows.D(this.child.GatherRows());
        rows = childRows;
      }

      return rows;
    }

    public IChildList PadRow(IChildList row)
    {
      for (int index = 0; index < this.ownColumnCount; index++)
      {
        // Each own column gets a NullValue, and the child pads its columns after them. The row
        // then has the full width of the chain.
        row.@in(new NullValue((object)null));
      }

      IChildList padded = child == null ? row : child.PadRow(row);
      return padded;
    }

    private void PrepareConditions()
    {
      int aggregates = 0;
      int groups = 0;
      int orders = 0;
      INode node;
      using (Cursor<INode> cursor = conditions.u())
      {
        while (cursor.MoveNext())
        {
          node = cursor.Current;
          node.Bind(this.context);
          // Nodes with IsDescending() true are counted as aggregates. Any aggregate, group or
          // order condition turns on aggregating and creates groupMap.
          if (node.IsDescending())
          {
            aggregates++;
            this.needsPostFilter = this.needsPostFilter || ((AggregateInfo)node).eF();
          }

          if (node.IsGrouped())
          {
            groups++;
          }

          if (node.HasOrderBy())
          {
            orders++;
          }
        }
      }

      bool plain = aggregates <= 0 && groups <= 0 && !(orders > 0);
      if (!plain)
      {
        aggregating = true;
        groupMap = new ColumnMap();
      }

      // Extra columns get indexes from conditionCount upward, right extras first and then left
      // extras. For example, with conditionCount 3, two right extras and one left extra, the
      // indexes are 3, 4 and 5.
      int index = this.conditionCount;
      if (rightFilter != null)
      {
        secondaryMap = new ColumnMap();
        using (Cursor<INode> cursor = rightExtras.u())
        {
          while (cursor.MoveNext())
          {
            node = cursor.Current;
            node.SetIndex(index++);
          }
        }

        rightFilter.Bind(this.context);
      }

      if (leftFilter != null)
      {
        using (Cursor<INode> cursor = leftExtras.u())
        {
          while (cursor.MoveNext())
          {
            node = cursor.Current;
            node.SetIndex(index++);
          }
        }

        leftFilter.Bind(this.context);
      }

      emitEmptyGroup = aggregates > 0 && groups == 0;
    }

    private void InitializeOuterTracking()
    {
      // Inner and Cross joins track nothing. RightOuter and FullOuter record matched inner keys;
      // LeftOuter and FullOuter record matched and unmatched outer rows.
      bool outer = joinKind.Equals(JoinKind.RightOuter) || joinKind.Equals(JoinKind.LeftOuter) || joinKind.Equals(JoinKind.FullOuter);
      if (!outer)
      {
      }
      else
      {
        outer = joinKind.Equals(JoinKind.LeftOuter);
        if (!outer)
        {
          matchedInnerKeys = new Dictionary<int, object>();
        }

        outer = joinKind.Equals(JoinKind.RightOuter);
        if (!outer)
        {
          unmatchedOuterRows = new ColumnIndex();
          matchedOuterKeys = new Dictionary<int, object>();
        }
      }
    }

    private void FlushGroups()
    {
      // With no groups and no empty-group request there is nothing to flush; this also covers a
      // null groupMap.
      bool pending = groupMap != null && groupMap.Count != 0;
      if (!pending)
      {
        pending = emitEmptyGroup;
        if (!pending)
        {
          return;
        }

        // A padded zero-row is projected with force=true so its aggregates are set up under the
        // group key. That gives a single result row when the input was empty.
        IChildList empty = PadRow(new RowWriter(0));
        ItemList<IChildList> rows = new ItemList<IChildList>();
        rows.Add(empty);
        Project(rows, true);
      }

      emitEmptyGroup = false;
      // Projected rows were already merged into their groups, so the results are rebuilt from the
      // group rows alone.
      GetResults().Clear();
      try
      {
        bool postProcess = needsPostFilter || leftFilter != null || rightFilter != null;
        if (!postProcess)
        {
          foreach (IChildList row in groupMap.Values)
          {
            if (LimitReached())
            {
              return;
            }

            GetResults().Add(row);
            CountRow(false, true);
          }
        }
        else
        {
          foreach (IChildList row in groupMap.Values)
          {
            if (LimitReached())
            {
              break;
            }

            // Each aggregate in the output columns does its Lookup on the group row before the
            // left filter is checked.
            for (int index = 0; index < conditionCount; index++)
            {
              INode node = conditions[index];
              if (node.IsDescending())
              {
                ((AggregateInfo)node).Lookup(row);
              }
            }

            if (leftFilter == null)
            {
              GetResults().Add(row);
              CountRow(false, true);
            }
            else if (leftFilter.Lookup(row).Equals(StepOutcome.S))
            {
              int extra = leftExtras.G();
              // The left extras are the last columns of the row; they are removed from the end
              // once the row has passed, so only output and right-extra columns are left.
              for (int column = row.Count - 1; column >= 0 && extra > 0; column--)
              {
                row.RemoveAt(column);
                extra--;
              }

              GetResults().Add(row);
              CountRow(false, true);
            }
          }
        }
      }
      finally
      {
        // Clearing in finally empties the groups even when the limit ends the loop or the first
        // branch returns early.
        groupMap.Clear();
      }
    }

    private void FlushSecondary()
    {
      bool none = !(rightFilter != null);
      if (!none)
      {
        try
        {
          using (Cursor<IChildList> cursor = GetResults().u())
          {
            while (cursor.MoveNext())
            {
              IChildList row = cursor.Current;
              // The key comes from rightFilter.Lookup on the full row, before the trailing
              // right-extra columns are removed.
              CompositeCondition key = (CompositeCondition)rightFilter.Lookup(row);
              int extra = rightExtras.G();
              for (int column = row.Count - 1; column >= 0 && extra > 0; column--)
              {
                row.RemoveAt(column);
                extra--;
              }

              secondaryMap.H(key, row);
            }
          }

          GetResults().Clear();
          // Rows are emitted in the order of secondaryMap.Values and always count against the
          // limit, since this is the last step.
          foreach (IChildList row in secondaryMap.Values)
          {
            if (LimitReached())
            {
              break;
            }

            GetResults().Add(row);
            CountRow(false, false);
          }
        }
        finally
        {
          secondaryMap.Clear();
        }
      }
    }

    private void MarkMatched(IChildList outer, IChildList inner)
    {
      int innerKey, outerKey;
      bool untracked = matchedInnerKeys == null;
      if (!untracked)
      {
        // Keys come from ee() on each row; a key is stored only once no matter how many rows match
        // it.
        innerKey = inner.ee();
        untracked = matchedInnerKeys.ContainsKey(innerKey);
        if (!untracked)
        {
          matchedInnerKeys.Add(innerKey, marker);
        }
      }

      untracked = matchedOuterKeys == null;
      if (!untracked)
      {
        outerKey = outer.ee();
        untracked = matchedOuterKeys.ContainsKey(outerKey);
        if (!untracked)
        {
          matchedOuterKeys.Add(outerKey, marker);
        }

        untracked = unmatchedOuterRows == null;
        if (!untracked)
        {
          // An outer row remembered as unmatched after an earlier empty pass is removed once any
          // inner row matches it.
          unmatchedOuterRows.Remove(outerKey);
        }
      }
    }

    private void RememberUnmatched(IChildList outer)
    {
      if (unmatchedOuterRows != null)
      {
        int key = outer.ee();
        // An outer row that has matched before is not added back when a later pass finds no match.
        if (!matchedOuterKeys.ContainsKey(key))
        {
          unmatchedOuterRows.AddColumn(key, outer);
        }
      }
    }

    private ItemList<IChildList> CollectUnmatchedInnerRows()
    {
      ItemList<IChildList> rows = new ItemList<IChildList>();
      bool tracked = !(matchedInnerKeys == null);
      if (!tracked)
      {
        return rows;
      }

      // The buffer is set aside so RestartState and NextRow work on the state itself. The whole
      // table is then read again, not just the current block, and the buffer is put back in
      // finally.
      RowBuffer saved = buffer;
      buffer = null;
      try
      {
        RestartState(null);
        tracked = saved == null;
        if (!tracked)
        {
          // For a buffered source, one page is read at a time. The outer loop keeps reading while
          // GetRemainingRowCount is above 0.
          SetPageRequest(1);
          GetBufferedRowCount();
        }

        IChildList row;
        do
        {
          row = NextRow();
          while (row != null)
          {
            if (!matchedInnerKeys.ContainsKey(row.ee()))
            {
              // Combining with a null outer row puts padding before the row, for the columns of
              // earlier tables.
              rows.Add(CombineRows(null, row));
            }

            row = NextRow();
          }

          tracked = saved != null && GetRemainingRowCount() > 0;
        }
        while (tracked);
      }
      finally
      {
        buffer = saved;
      }

      // Setting this to null stops inner tracking in MarkMatched and makes a later call return an
      // empty list.
      matchedInnerKeys = null;
      return rows;
    }

    private ItemList<IChildList> CollectUnmatchedOuterRows()
    {
      ItemList<IChildList> rows = new ItemList<IChildList>();
      bool tracked = !(unmatchedOuterRows == null);
      if (!tracked)
      {
        return rows;
      }

      using (Cursor<IChildList> cursor = unmatchedOuterRows.GetAllColumns().u())
      {
        while (cursor.MoveNext())
        {
          IChildList row = cursor.Current;
          rows.Add(CombineRows(row, null));
        }
      }

      // Both outer tracking fields are set to null, so MarkMatched and RememberUnmatched stop
      // tracking outer rows from here on.
      unmatchedOuterRows = null;
      matchedOuterKeys = null;
      return rows;
    }

    public ItemList<IChildList> GetResults()
    {
      ItemList<IChildList> current = results;
      return current;
    }

    public IResultSetInfo AsOperator()
    {
      IResultSetInfo self = this;
      return self;
    }

    public int GetResultCount()
    {
      int count = results.G();
      return count;
    }

    public void Open(ITreeContext treeContext, int columnStart, ColumnInfo[] columns)
    {
      Assertions.Assert(columnStart >= 0);
      this.context = treeContext;
      this.outerColumns = columns;
      this.columnOffset = columnStart;
      // The planner gets the limit only when there is no positive offset; otherwise it gets -1.
      this.context.InitializePlanner(offset <= 0 ? limit : -1, -1);
      this.RecreateState();
      Assertions.Assert(!(state == null));
      ColumnList schema = context.GetSchemaAccessor();
      ownColumns = ResolveOwnColumns(schema);
      ownColumnCount = ownColumns.Length;
      this.RegisterOwnColumns();
      bool alone = child == null;
      if (!alone)
      {
        // The child is opened with the outer columns followed by this table's columns. For
        // example, 2 outer and 3 own columns give 5 combined columns and a child offset of
        // columnOffset + 3.
        int outerCount = outerColumns == null ? 0 : outerColumns.Length;
        int ownCount = ownColumns.Length;
        ColumnInfo[] combined = new ColumnInfo[outerCount + ownCount];
        for (int index = 0; index < outerCount; index++)
        {
          combined[index] = outerColumns[index];
        }

        for (int index = 0; index < ownCount; index++)
        {
          combined[outerCount + index] = ownColumns[index];
        }

        child.Open(context, columnOffset + this.ownColumnCount, combined);
      }

      alone = !joinKind.Equals(JoinKind.Root);
      if (!alone)
      {
        // Only Root builds the condition list. The cached plan runs before AssignTables so that
        // constant terms it puts in are given this table. PrepareConditions needs the extras that
        // SplitConditions fills.
        conditions = context.NormalizeConditions();
        this.ApplyCachedPlan();
        conditionCount = context.GetConditionCount();
        leftFilter = SplitConditions(context.GetLeftConditions(), leftExtras);
        rightFilter = SplitConditions(context.GetRightConditions(), rightExtras);
        AssignTables(conditions);
        PrepareConditions();
        childProducesRows = child != null && child.CanProduceRows();
      }
      else
      {
        this.InitializeOuterTracking();
        rangeMap = context.GetRangeMap(table, columnOffset);
      }

      // This runs for every kind, so a non-Root operator can also filter its combined rows with a
      // correlated condition.
      this.FindTableFilter();
    }

    private void RecreateState()
    {
      TState created;
      bool none = state == null;
      if (!none)
      {
        // An existing state is released first; ResetOperator(false) does not touch the child.
        this.ResetOperator(false);
      }

      // Non-Root operators ask for a ranged state; Root reads its table in full.
      created = CreateState(context, table, outerColumns, this.UsesRangeScan());
      stateUnused = !(created == null);
      state = created;
    }

    private void FindTableFilter()
    {
      using (Cursor<INode> cursor = context.NormalizeConditions().u())
      {
        while (cursor.MoveNext())
        {
          INode node = cursor.Current;
          // The first correlated condition for which NameUtil.q on its name and table.M() returns
          // 0 becomes the table filter; any later ones are ignored.
          bool other = !node.IsCorrelated() || NameUtil.q(node.GetName(), table.M()) != 0;
          if (!other)
          {
            tableFilter = node;
            node.Bind(this.context);
            return;
          }
        }
      }
    }

    private INode SplitConditions(ItemList<INode> source, ItemList<INode> extras)
    {
      // The first entry is the filter node and the rest are extras; an empty source gives null and
      // no extras.
      extras.Clear();
      bool none = source.G() <= 0;
      if (!none)
      {
        for (int index = 1; index < source.G(); index++)
        {
          extras.Add(source.iJ(index));
        }

        return source.iJ(0);
      }

      return null;
    }

    private bool UsesRangeScan()
    {
      return !joinKind.Equals(JoinKind.Root);
    }

    private ColumnInfo[] ResolveOwnColumns(ColumnList schema)
    {
      ColumnInfo[] columns = ResolveColumns(state, schema);
      return columns;
    }

    private void RegisterOwnColumns()
    {
      RegisterColumns(table, context, ownColumns);
    }

    private void ApplyCachedPlan()
    {
      LockedQueryCache cache = context.GetContext();
      bool cached = cache != null && cache.HasEntries();
      if (!cached)
      {
      }
      else
      {
        ApplyPlanToSteps(cache, conditions);
      }
    }

    private void AssignTables(ItemList<INode> nodes)
    {
      using (Cursor<INode> cursor = nodes.u())
      {
        while (cursor.MoveNext())
        {
          INode node = cursor.Current;
          INode root = node;
          INode parent = node.GetParent();
          // Climbs to the topmost parent, because a constant term put in by the cached plan can
          // sit above the listed node.
          while (parent != null)
          {
            root = parent;
            parent = root.GetParent();
          }

          if (root is ConstantColumnTerm)
          {
            ((ConstantColumnTerm)root).SetDefinition(table);
          }
        }
      }
    }

    public void SetChild(IJoinOperator next)
    {
      this.child = next;
    }

    public bool HasMoreRows(bool reset)
    {
      this.restart = reset;
      int skip = 0;
      bool keep = !reset;
      if (!keep)
      {
        // A reset works out the rows allowed again. For example, limit 10 and offset 5 give
        // remaining 15 and skip 5, so the first 5 rows pulled are dropped.
        remaining = int.MaxValue;
        keep = limit < 0;
        if (!keep)
        {
          remaining = limit;
          keep = offset < 0;
          if (!keep)
          {
            remaining = remaining + offset;
            skip = offset;
          }
        }
      }

      ItemList<IChildList> rows = this.PullRows(null);
      // rows is this operator's results list. The nested HasMoreRows(false) call refills it in
      // place, so the loop goes on skipping in the next batch.
      while (skip > 0 && rows != null && rows.G() > 0)
      {
        while (skip > 0 && rows.G() > 0)
        {
          rows.RemoveAt(0);
          skip--;
        }

        if (!(rows.G() <= 0))
        {
          return true;
        }

        this.HasMoreRows(false);
      }

      bool any = rows != null && rows.G() > 0;
      return any;
    }

    public bool CanProduceRows()
    {
      // Only a streaming kind whose child chain is also streaming can produce rows.
      bool produces = IsStreamingJoin() && (child == null || child.CanProduceRows());
      return produces;
    }

    public bool CanAdvance(bool reset)
    {
      bool advanced = false;
      bool alone = child == null;
      if (!alone)
      {
        // Advancing works like an odometer, with the child as the lower digit. If the child has
        // another block, nothing else is needed unless reset is set. If the child has run out and
        // reset is false, this operator loads its next block and restarts the child. If the child
        // has run out and reset is true, the result is false.
        advanced = child.CanAdvance(reset);
        alone = advanced;
        if (!alone)
        {
          alone = !reset;
          if (!alone)
          {
            return false;
          }

          return IsStreamingJoin() && this.FillBuffer(false) && child.CanAdvance(true);
        }

        alone = reset;
        if (!alone)
        {
          return true;
        }
      }

      alone = IsStreamingJoin();
      if (!alone)
      {
        return advanced;
      }

      // For streaming kinds the result is whether the fill loaded any rows. On reset it is true
      // even when the fill loaded nothing.
      return this.FillBuffer(reset) ? true : reset;
    }

    private bool IsStreamingJoin()
    {
      bool streaming = joinKind.Equals(JoinKind.Inner) || joinKind.Equals(JoinKind.RightOuter) || joinKind.Equals(JoinKind.LeftOuter) || joinKind.Equals(JoinKind.FullOuter) || joinKind.Equals(JoinKind.Cross);
      return streaming;
    }

    private bool FillBuffer(bool reset)
    {
      RowBuffer filling = buffer;
      bool appended = filling == null;
      if (!appended)
      {
        filling.Clear();
      }
      else
      {
        filling = new RowBuffer(rangeMap, ownColumns, outerColumns);
      }

      // The buffer is set aside during the fill so RestartState and NextRow read from the state
      // rather than from the old block.
      buffer = null;
      int available = -1;
      int pages = GetPagesPerBlock();
      bool buffered = IsBuffered();
      appended = !reset;
      if (!appended)
      {
        RestartState(null);
        available = GetBufferedRowCount();
      }
      else
      {
        // Outside a reset, the tracker times the last cycle and picks the page count, which is
        // then sent to the state as its page request.
        tracker.SampleTicks();
        pages = tracker.ComputeAdjustedBatch();
        SetPageRequest(pages);
        available = GetRemainingRowCount();
      }

      int requested = pages;
      tracker.MarkPulse(requested);
      int blocks = pages;
      while (blocks > 0 && (!buffered || available > 0))
      {
        // A buffered state fills each block with as many rows as it reports; any other state fills
        // up to pageSize. A block that comes up short means the source is used up, and the loop
        // stops.
        int wanted = buffered ? available : pageSize;
        filling.SetLimit(filling.GetBufferedCount() + wanted);
        int before = filling.GetBufferedCount();
        do
        {
          appended = filling.TryAppend(this.NextRow());
        }
        while (appended);
        if (!(filling.GetBufferedCount() - before >= wanted))
        {
          break;
        }

        blocks--;
        if (blocks > 0)
        {
          available = GetRemainingRowCount();
        }
        else if (reset && filling.GetBufferedCount() < pageSize)
        {
          blocks = pages;
          requested = requested + pages;
          available = GetRemainingRowCount();
        }
      }

      tracker.SetLastBatch(requested);
      // The page request is set back to 1 so reads outside this method, such as
      // CollectUnmatchedInnerRows, fetch one page at a time.
      SetPageRequest(1);
      int count = filling.GetBufferedCount();
      buffer = filling;
      // The tracker stores the change in buffered rows since the last fill, which the next
      // SampleTicks uses.
      tracker.UpdateDelta(count);
      bool filled = count > 0;
      return filled;
    }

    public void ResetOperator(bool deep)
    {
      this.ReleaseState(state);
      state = default(TState);
      // Only a deep reset reaches the child; RecreateState uses a shallow one.
      bool shallow = !deep || child == null;
      if (!shallow)
      {
        child.ResetOperator(deep);
      }
    }

    public int GetColumnCount()
    {
      int count = GetOutputColumns().Length;
      return count;
    }

    public ColumnInfo[] GetOutputColumns()
    {
      ItemList<ColumnInfo> columns;
      int ordinal;
      if (outputColumns != null)
      {
        return outputColumns;
      }

      columns = new ItemList<ColumnInfo>();
      ordinal = 0;
      // Each output condition can add several columns through AsArray, numbered one after another.
      // For example, parts of size 1 and 3 give ordinals 0 to 3. The array is built once and then
      // reused.
      for (int index = 0; index < conditionCount; index++)
      {
        INode node = conditions.iJ(index);
        INode[] parts = node.AsArray();
        for (int part = 0; part < parts.Length; part++)
        {
          INode piece = parts[part];
          ColumnInfo column = piece.CreateMetadata(ordinal);
          Assertions.Assert(!(column == null));
          columns.Add(column);
          ordinal++;
        }
      }

      outputColumns = columns.M(typeof(ColumnInfo));
      ColumnInfo[] result = outputColumns;
      return result;
    }

    public void SetFilter(FilterSpec filter)
    {
      // The filter goes to this table's state and then down the whole child chain.
      this.ApplyFilter(state, filter);
      bool alone = child == null;
      if (!alone)
      {
        child.SetFilter(filter);
      }
    }

    protected virtual void RegisterColumns(TableRef tableRef, ITreeContext treeContext, ColumnInfo[] columns)
    {
      bool qualified = !(tableRef.o() == null);
      bool scoped = !(tableRef.u() == null);
      TypedHashtable<string, ColumnInfo> byName = new TypedHashtable<string, ColumnInfo>();
      foreach (ColumnInfo column in columns)
      {
        // The key is C() when o() is set, otherwise X()::G() when u() is set, and otherwise X().
        // Keys are lower-cased, and Replace means a later column with the same key wins.
        string key = qualified ? column.C() : scoped ? column.X() + "::" + column.G() : column.X();
        byName.Replace(key.ToLower(), column);
      }

      ItemList<TableRef> leaves = SelectResolver.GetLeafNodes(tableRef);
      treeContext.BindConditions(qualified, scoped, leaves, byName, columns, columnOffset);
    }

    protected virtual void ApplyPlanToSteps(LockedQueryCache cache, ItemList<INode> nodes)
    {
      INode node;
      using (Cursor<INode> cursor = nodes.u())
      {
        while (cursor.MoveNext())
        {
          node = cursor.Current;
          this.ApplyPlanToNode(cache, node);
        }
      }
    }

    private void ApplyPlanToNode(LockedQueryCache cache, INode node)
    {
      INode childNode;
      SqlValue value;
      // The plan is applied only at leaves. A leaf with a cached value is replaced in its parent
      // by a ConstantColumnTerm holding that value.
      bool leaf = node.GetChildren() == null;
      if (!leaf)
      {
        using (Cursor<ChildNode> cursor = node.GetChildren().u())
        {
          while (cursor.MoveNext())
          {
            childNode = cursor.Current;
            this.ApplyPlanToNode(cache, childNode);
          }
        }
      }
      else
      {
        value = cache.Find(node);
        leaf = value == null;
        if (!leaf)
        {
          node.GetParent().ReplaceNode((ChildNode)node, new ConstantColumnTerm(new BindingExpression(value), node.GetParent(), node.GetQualifier()));
        }
      }
    }

    /// <summary>
    /// Decides how many pages each FillBuffer call reads, from how the time per row changes between
    /// fills.
    /// </summary>
    private sealed class ThroughputTracker
    {
      private long[] ticks;
      private float[] timePerRow;
      private float[] acceleration;
      private static int DefaultStep = 2;
      private float trend;
      private int step;
      private int lastBatch;
      private int treatedRows;
      private int rowDelta;
      private int tableId;
      private int cycle;
      public ThroughputTracker()
      {
        ticks = new long[2];
        timePerRow = new float[2];
        acceleration = new float[2];
        step = DefaultStep;
        treatedRows = 0;
        rowDelta = 0;
        tableId = trackerCount = trackerCount + 1;
      }

      private float GetTimePerRow()
      {
        float value = timePerRow[1];
        return value;
      }

      private float GetAcceleration()
      {
        float value = acceleration[1];
        return value;
      }

      private float GetTrend()
      {
        float value = trend;
        return value;
      }

      public void MarkPulse(int batch)
      {
        // The timestamp taken at the start of each fill is the start point of the next SampleTicks
        // interval.
        ticks[1] = System.DateTime.Now.Ticks;
        cycle++;
        lastBatch = batch;
      }

      public void SetLastBatch(int batch)
      {
        lastBatch = batch;
      }

      public void SampleTicks()
      {
        ticks[0] = ticks[1];
        ticks[1] = System.DateTime.Now.Ticks;
        timePerRow[0] = timePerRow[1];
        // The time per row is the ticks since the last pulse divided by the rows buffered last
        // time, or by 1,000,000 when none were. Acceleration is its change divided by the row
        // change, again 1,000,000 when that change is 0. The trend is the change in acceleration,
        // with its sign flipped when the row count went down.
        timePerRow[1] = (float)(ticks[1] - ticks[0]) / (float)(treatedRows == 0 ? 1000000 : treatedRows);
        acceleration[0] = acceleration[1];
        acceleration[1] = (timePerRow[1] - timePerRow[0]) / (rowDelta == 0 ? 1000000 : rowDelta);
        trend = (acceleration[1] - acceleration[0]) * (rowDelta >= 0 ? 1 : -1);
      }

      public void UpdateDelta(int rows)
      {
        rowDelta = rows - treatedRows;
        treatedRows = rows;
      }

      public int ComputeAdjustedBatch()
      {
        int batch = lastBatch;
        float accel = GetAcceleration();
        float change = GetTrend();
        // A negative trend, or a positive trend with negative acceleration, adds 2*step pages. For
        // example, 5 becomes 9.
        bool steady = !(change < 0) && (!(change > 0) || !(accel < 0));
        if (!steady)
        {
          batch += step * 2;
        }
        else
        {
          // A positive trend with positive acceleration takes step pages away, but only while the
          // batch is above step. For example, 5 becomes 3, while 2 stays 2. A zero trend leaves
          // the batch unchanged.
          steady = !(change > 0) || !(accel > 0);
          if (!steady)
          {
            steady = batch <= step;
            if (!steady)
            {
              batch -= step;
            }
          }
        }

        // When logging is on, each adjustment is logged with the table id, cycle number, time per
        // row, rows buffered and new page count.
        steady = !QueryContext.IsLoggingEnabled();
        if (!steady)
        {
          string message = string.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}", tableId, cycle, GetTimePerRow(), treatedRows, batch);
          QueryContext.LogInformation("Joining:" + message);
        }

        int result = batch;
        return result;
      }
    }
  }
}

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DataProvider {
  /// <summary>
  /// Evaluates one table of a join chain, and at the root also grouping, HAVING, matchers, ORDER
  /// BY, DISTINCT, LIMIT and OFFSET. Each operator holds at most one child, which it feeds its
  /// combined rows to, so a chain of tables is evaluated left to right.
  /// </summary>
  internal abstract class QueryOperator<TReader>: IChildList, INode, IHolder2 {
    private int rowIndex = 0;
    private int rowNumber = 0;
    private TReader reader;
    private QualifiedName table = null;
    private ColumnKind joinKind;
    private IExpression joinFilter;
    private HashSet<int> matchedLeft;
    private HashSet<int> matchedRight;
    private ConnectionProperties<int, IChildCollection> unmatchedLeft;
    private ConnectionProperties<int, IChildCollection> unmatchedRight;
    private int blockSize = 100;
    private int batchSize;
    private bool unlimitedBatch;
    private bool canStopEarly;
    private bool restart;
    private bool hasFunctionAggregate = false;
    private bool pending = false;
    private bool readerFresh;
    private IntervalSet intervals;
    private ConnectionSettings5[] columns;
    private ConnectionSettings5[] outerColumns;
    private RecordList2<IExpression> selectItems;
    private IExpression havingFilter;
    private RecordList2<IExpression> havingItems = new RecordList2<IExpression>();
    private IExpression orderKey;
    private RecordList2<IExpression> orderItems = new RecordList2<IExpression>();
    private RecordList2<INodeMatcher> matchers;
    private RecordList2<RecordList2<IExpression>> matcherItems = new RecordList2<RecordList2<IExpression>>();
    private int selectCount = -1;
    private int columnCount;
    private int columnOffset;
    private RecordList2<IChildCollection> rows = new RecordList2<IChildCollection>();
    private UniqueRowSet distinctRows;
    private INode child;
    private IBucketMap groups;
    private IMultiMap<IOrderedChildren, IChildCollection> orderedRows;
    private ConnectionSettings5[] itemsArray;
    private JoinCursor joinCursor;
    private bool childIsRoot =  false;
    private bool needsEmptyGroup = false;
    private int remaining = int.MaxValue;
    private int limit = -1;
    private int offset = -1;
    private ReadyFlag readyFlag;
    private CycleTimer timer;
    private FieldCounter counter;
    private IEmitContext context;
    private IRegionAnalyzer region;
    protected abstract ConnectionSettings5[] GetColumns(TReader source, IEmitContext emitContext);
    protected abstract void ReleaseRow(TReader source);
    protected abstract TReader CreateRow(IEmitContext emitContext, QualifiedName name, ConnectionSettings5[] settings, IChildCollection row, int flags);
    protected abstract void CloseRow(TReader source);
    protected abstract IChildCollection FetchNext(TReader source, IChildCollection row);
    protected abstract int CountRowsBefore(TReader source);
    protected abstract int CountRowsAfter(TReader source);
    protected abstract void WriteDetails(TReader source, IConnectionHandler handler);
    protected QueryOperator(QualifiedName name, ColumnKind kind, ReadyFlag ready, bool distinct, ICompilationContext compilation) {
      table = name;
      region = new NullRowSource();
      joinKind = kind;
      if (this.IsBlockJoin())
        timer = new CycleTimer();
      counter = new FieldCounter(name);
      readyFlag = ready;
      if (distinct)
        distinctRows = new UniqueRowSet(compilation);
    }
    protected bool IsLimitReached() {
      return remaining == 0;
    }
    /// <summary>
    /// Counts a row against LIMIT only when no later stage (distinct, grouping, ordering, matchers)
    /// will count it. Each flag says this call comes before that stage, so the row is counted once,
    /// at the last stage that exists.
    /// </summary>
    private void ConsumeRow(bool grouped, bool ordered, bool distinct, bool matched) {
      if (distinct && distinctRows != null)
        return;
      if (grouped && groups != null)
        return;
      if (ordered && orderedRows != null)
        return;
      if (matched && matchers != null)
        return;
      if (remaining > 0)
        remaining--;
    }
    /// <summary>
    /// Early stop for plain grouping under LIMIT: once exactly limit groups exist, they become the
    /// result. remaining is set to 0 to end the scan.
    /// </summary>
    private RecordList2<IChildCollection> TakeGroupsAsRows() {
      if (!canStopEarly)
        return null;
      if (groups.Keys().Count != limit)
        return null;
      RecordList2<IChildCollection> result = new RecordList2<IChildCollection>();
      int index = 0;
      foreach (IChildBucket bucket in groups.Values()) {
        // Result rows are numbered from 1.
        bucket.RemoveAt2(++index);
        result.Add(bucket);
      }
      groups.Clear();
      remaining = 0;
      return result;
    }
    private bool IsBatchFull() {
      return GetChildren().Length() >= (
        unlimitedBatch ? Int32.MaxValue : batchSize
      );
    }
    private RecordList2<IChildCollection> ReadMatches(IChildCollection left) {
      Assertions.Check(joinKind == ColumnKind.Root ||
        left != null
      );
      IChildCollection right = ReadNextRow();
      if (joinKind == ColumnKind.Root) {
        if (right == null)
          return null;
        RecordList2<IChildCollection> single = new RecordList2<IChildCollection>();
        single.Add(right);
        return single;
      }
      RecordList2<IChildCollection> matches = new RecordList2<IChildCollection>();
      int count;
      for (count = 0; right != null; count++) {
        readyFlag.EnsureReady();
        IChildCollection combined = CombineRows(left, right);
        // Only a True filter result joins the rows. False and unknown both count as no match.
        bool accepted = joinFilter == null || joinFilter.Wrap(combined).Equals(BooleanLiteral.True);
        if (accepted) {
          matches.Add(combined);
          MarkMatched(left, right);
        } else
          this.TrackUnmatchedRight(right);
        // The region analyzer may end the scan of right rows early; count == 0 marks the first
        // row. The call with null afterwards closes its current pass.
        if (region.Analyze(right, accepted, count == 0))
          break;
        right = ReadNextRow();
      }
      region.Analyze(null, false, false);
      if (matches.Length() == 0)
        TrackUnmatchedLeft(left);
      // An anti join yields no joined rows. Left rows without any match surface later through
      // GetUnmatchedLeftRows.
      if (joinKind == ColumnKind.Anti)
        matches.Clear();
      return matches;
    }
    private IChildCollection CombineRows(IChildCollection left, IChildCollection right) {
      // Right missing: the left row is padded with columnCount nulls for this table's columns.
      // Left missing: the right row's copy has columnOffset items removed to build the outer row.
      // Both sides present: the rows are concatenated.
      if (right ==  null) {
        left = left.GetSlice();
        for (int index = 0; index < columnCount; index++)
          left.AddItem(LiteralValue.NullLiteral);
      } else if (left == null) {
        left = right.GetSlice();
        for (int index = 0; index < columnOffset; index++)
          left.RemoveItem(LiteralValue.NullLiteral);
      } else {
        left = left.GetSlice();
        left.AddRange(right);
      }
      return left;
    }
    private void OpenCursor(IChildCollection row) {
      try {
        counter.RecordRow(joinCursor != null);
        if (joinCursor != null) {
          joinCursor.BeginScan(row);
          return;
        }
        if (NeedsReopen()) {
          this.PushFilterToChild();
          OpenReader(false, row);
        }
        // rowIndex restarts at 0 so that the next FetchNext asks for row 1.
        CloseRow(reader);
        rowIndex = 0;
      } catch (Exception) { throw; }
    }
    private IChildCollection ReadNextRow() {
      IChildCollection result;
      try {
        if (joinCursor != null)
          return joinCursor.Next();
        readerFresh = false;
        IChildCollection row = region.GetCurrentRow();
        if (row == null)
          row = FetchNext(
            reader, new ValueSequence(++rowIndex)
          );
        counter.RecordMatch(row);
        result = row;
      } catch (Exception) { throw; }
      return result;
    }
    private bool IsPagedReader() {
      return reader is IDataReader2 && ((IDataReader2)reader).IsForwardOnly();
    }
    private bool NeedsReopen() {
      // A fresh reader is used as is. A paged, forward-only reader is reopened only when it holds
      // no active result.
      if (readerFresh || !this.CanSkipNext())
        return false;
      if (!IsPagedReader())
        return true;
      return !((IDataReader2)reader).HasActiveResult();
    }
    private int GetPageSize() {
      if (IsPagedReader()) {
        int size = ((IDataReader2)reader).GetFetchDirection();
        if (size > 0)
          return size;
      }
      // A non-paged reader, or one reporting no positive size, counts as one page.
      return 1;
    }
    private void SetPageSize(int size) {
      if (IsPagedReader())
        ((IDataReader2)reader).SetFetchSize(size);
    }
    private int GetRowsBefore() {
      try {
        // -1 means the available count is unknown for non-paged readers.
        if (!IsPagedReader())
          return -1;
        return CountRowsBefore(reader);
      } catch (Exception) { throw; }
    }
    private int GetRowsAfter() {
      try {
        if (!IsPagedReader())
          return -1;
        return CountRowsAfter(reader);
      } catch (Exception) { throw; }
    }
    private RecordList2<IChildCollection> ReadJoined(IChildCollection left, bool reopen) {
      if (reopen)
        OpenCursor(left);
      RecordList2<IChildCollection> matches = this.ReadMatches(left);
      if (matches == null || matches.Length() == 0)
        return matches;
      RecordList2<IChildCollection> result =
        new RecordList2<IChildCollection>();
      result.AddAll(child == null ?
        matches : child.SetChildren(matches)
      );
      return result;
    }
    private RecordList2<IChildCollection> EvaluateRows(RecordList2<IChildCollection> input, bool force) {
      if (selectItems.Count == 0)
        return input;
      RecordList2<IChildCollection> result = new RecordList2<IChildCollection>();
      foreach (IChildCollection row in input) {
        if (this.IsLimitReached())
          break;
        IEntryList entries = null;
        bool accepted = true;
        // Items after selectCount are evaluated from last to first. Grouping keys, nullable or
        // static, supply the bucket entries. Every other trailing item must yield a boolean that
        // decides whether the row is kept, and force keeps the row regardless, as for the
        // synthetic empty group.
        for(int index = selectItems.Count - 1; index >= selectCount && accepted; index--) {
          IExpression item = selectItems[index];
          if (item.IsReturn())
            continue;
          IElement value = item.Wrap(row);
          if (item.IsNullable() || item.IsStatic()) {
            entries = (IEntryList)value;
            item.Bind(groups);
          } else {
            Assertions.Check(value is BooleanLiteral);
            accepted = force || value.Equals(BooleanLiteral.True);
          }
        }
        if (!accepted)
          continue;
        BooleanLiteral outcome;
        // Repeated while the columns report True, so one source row can fill several targets.
        do {
          IChildCollection target = null;
          RecordList2<object[]> targets = null;
          bool isNew = false;
          if (groups != null) {
            if (entries == null) {
              // A row with no key entries goes into a single bucket keyed by null.
              IChildBucket bucket = new ColumnGroup(row.GetCount(), true, entries);
              groups.Add2(entries, bucket);
              target = bucket;
            } else {
              for (IEntryList entry =
                entries.NextRowSet(true);
                entry != null;
                entry = entries.NextRowSet(false)
              ) {
                if (targets == null)
                  targets = new RecordList2<object[]>();
                IChildBucket bucket = new ColumnGroup(row.GetCount(), true, entry);
                groups.Add2(entry, bucket);
                targets.Add(new object[] { entry, bucket });
                target = bucket;
              }
            }
            // No bucket produced means no key combination, so the row is dropped.
            if (target == null)
              break;
          } else {
            ValueSequence sequence = matchers == null ? new ValueSequence(row.GetCount()) :
              new ColumnGroup(row.GetCount(), true, (IEntryList)null);
            // Without grouping, each row gets a running number, reset on restart.
            sequence.RemoveAt2(++rowNumber);
            target = sequence;
            isNew = true;
          }
          bool stop = false;
          if (entries == null || targets == null) {
            outcome = EvaluateColumns(row, target, entries, force);
            if (outcome == BooleanLiteral.Unknown)
              stop = true;
            else if (isNew)
              result.Add(target);
          } else {
            outcome = BooleanLiteral.False;
            stop = true;
            foreach (object[] pair in targets) {
              entries = (IEntryList)pair[0];
              target = (IChildBucket)pair[1];
              BooleanLiteral evaluated = EvaluateColumns(row, target, entries, force);
              stop = stop && outcome == BooleanLiteral.Unknown;
              if (evaluated == BooleanLiteral.True)
                outcome = BooleanLiteral.True;
            }
          }
          if (stop)
            break;
          // All four flags are true, so this only counts toward LIMIT when no later stage will
          // count the row.
          this.ConsumeRow(true, true, true, true);
          RecordList2<IChildCollection> grouped = TakeGroupsAsRows();
          if (grouped != null) {
            result = grouped;
            return result;
          }
        } while (outcome == BooleanLiteral.True);
      }
      return result;
    }
    private BooleanLiteral EvaluateColumns(IChildCollection source, IChildCollection target, IEntryList entries, bool force) {
      BooleanLiteral outcome = AppendValues(source, target, selectItems, selectCount, 0,
        groups, entries, force
      );
      if (outcome == BooleanLiteral.Unknown)
        return outcome;
      AppendValues(source, target, orderItems, orderItems.Length(), selectCount,
        groups, entries, force
      );
      AppendValues(source, target, havingItems, havingItems.Length(), selectCount +
        orderItems.Length(), groups, entries, force
      );
      // Target row layout: select values, then order keys, then HAVING values, then each matcher's
      // items. With selectCount 3, two order items and one HAVING item, the matchers start at 6.
      int start = selectCount + orderItems.Length() + havingItems.Length();
      foreach (RecordList2<IExpression> items in matcherItems) {
        AppendValues(source, target, items, items.Length(),
          start, groups, entries, force
        );
        start += items.Length();
      }
      return outcome;
    }
    private BooleanLiteral AppendValues(IChildCollection source, IChildCollection target, RecordList2<IExpression> items, int count, int start,
      IBucketMap buckets, IEntryList entries, bool force
    ) {
      BooleanLiteral outcome = BooleanLiteral.False;
      for (int index = 0; index < count; index++) {
        IExpression item = items[index];
        if (item.IsSimple())
          ((IFunctionNode)item).Resolve(buckets.Find(entries), index + start, force);
        IElement value;
        if (item is INodeMatcher)
          value = ((INodeMatcher)item).MergeNodes(source, target,
            index + start
          );
        else
          value = item.Wrap(source);
        if (item is IResolver) {
          if (value is IRowValueRef)
            outcome = BooleanLiteral.Unknown;
          else
            outcome = BooleanLiteral.True;
        }
        target.AddItem(value);
      }
      return outcome;
    }
    public void SetBounds(int rowLimit, int rowOffset, int batch, int block) {
      limit = rowLimit;
      offset = rowOffset;
      batchSize = batch;
      blockSize = block;
      // The batch size must be at least 10.
      Assertions.Check(batchSize >= 10);
      if (child != null)
        child.SetBounds(-1, -1, batch, block);
    }
    public RecordList2<IChildCollection> SetChildren(RecordList2<IChildCollection> input) {
      GetChildren().Clear();
      // On restart, row numbering starts again from 1.
      if (restart)
        rowNumber = 0;
      if (IsLimitReached())
        return GetChildren();
      if (joinKind != ColumnKind.Root) {
        foreach (IChildCollection row in input)
          GetChildren().AddAll(ReadJoined(row, region.IsClosed()));
      } else {
        bool reopen = restart;
        if (childIsRoot && !pending)
          reopen = this.SetFlag(restart);
        do {
          bool more;
          do {
            pending = false;
            for (RecordList2<IChildCollection> batch = ReadJoined(null, reopen);
              batch != null;
              batch = ReadJoined(null, false)
            ) {
              readyFlag.EnsureReady();
              GetChildren().AddAll(EvaluateRows(batch, false));
              // Reading stops when LIMIT is hit or, outside block joins, when the batch is full.
              // pending marks the read as unfinished, so the next call continues without
              // reopening.
              if (IsLimitReached() || (!IsBlockJoin() && IsBatchFull())) {
                pending = true;
                break;
              }
            }
            reopen = !pending;
            // For a root child, further child blocks are pulled while there is room and no limit
            // has been reached.
            more = childIsRoot && !IsBatchFull() && !IsLimitReached() &&
              this.SetFlag(false);
          } while (more);
          // If nothing was produced, the outer and unmatched rows are evaluated instead.
          if (GetChildren().Length() == 0)
            GetChildren().AddAll(EvaluateRows(this.GetChildBucket(), false));
        } while (!EmitGroups(!pending));
        ApplyMatchers();
        ApplyOrdering();
      }
      return GetChildren();
    }
    public RecordList2<IChildCollection> GetDistinctRows(RecordList2<IChildCollection> input) {
      RecordList2<IChildCollection> distinct = null;
      if (IsLimitReached())
        return distinct;
      do {
        RecordList2<IChildCollection> fetched = this.SetChildren(input);
        if (fetched == null || fetched.Length() == 0)
          return fetched;
        distinct = new RecordList2<IChildCollection>();
        try {
          foreach (IChildCollection row in fetched) {
            if (distinctRows.AddDistinct(row)) {
              distinct.Add(row);
              this.ConsumeRow(false, false, false,
                false
              );
              if (IsLimitReached())
                return distinct;
            }
          }
        } finally {
          // rows always ends up as the distinct result, even if AddDistinct throws.
          rows = distinct;
        }
      } while (distinct.Length() == 0);
      return distinct;
    }
    public RecordList2<IChildCollection> GetChildBucket() {
      RecordList2<IChildCollection> result = new RecordList2<IChildCollection>();
      result.AddAll(GetUnmatchedLeftRows());
      result.AddAll(GetUnmatchedRightRows());
      if (child != null) {
        RecordList2<IChildCollection> childRows = new RecordList2<IChildCollection>();
        if (result.Length() > 0) {
          // For block joins the child buffer is refilled until it is exhausted, so every outer row
          // is joined against all child blocks.
          bool repeat = IsBlockJoin() && child.SetFlag(true);
          do {
            childRows.AddAll(child.SetChildren(result));
          } while (repeat && child.SetFlag(false));
        }
        childRows.AddAll(child.GetChildBucket());
        result = childRows;
      }
      return result;
    }
    public IChildCollection ReplaceChildren(IChildCollection row) {
      for (int index = 0; index < columnCount; index++)
        row.AddItem(new ValueHolder2(null));
      return child == null ? row : child.ReplaceChildren(row);
    }
    private void AnalyzeSelectItems() {
      int simpleCount = 0;
      int groupedCount = 0;
      int abstractCount = 0;
      int staticCount = 0;
      int sealedCount = 0;
      IExpression lastGrouped = null;
      foreach (IExpression item in selectItems) {
        item.Prepare(context.GetContext());
        if (item.IsSimple()) {
          ++simpleCount;
          hasFunctionAggregate |= ((IFunctionNode)item).IsFunction();
        }
        if (item.IsNullable())
        {
          ++groupedCount;
          if (item.IsAbstract())
            ++abstractCount;
          else {
            lastGrouped = item;
          }
        }
        if (item.IsStatic())
          ++staticCount;
        if (item.IsSealedExpression())
          ++sealedCount;
      }
      var position = selectCount;
      if (orderKey != null) {
        orderedRows = new SortedKeyDictionary<IOrderedChildren, IChildCollection>(context.GetContext());
        foreach (IExpression item in orderItems)
          item.SetArity(position++);
        orderKey.Prepare(context.GetContext());
      }
      if (havingFilter != null) {
        foreach (IExpression item in havingItems) {
          item.SetArity(position++);
          if (item.IsSimple())
            ++simpleCount;
        }
        havingFilter.Prepare(context.GetContext());
      }
      if (matchers != null)
        for (int index = 0; index < matchers.Length(); index++) {
          INodeMatcher matcher = matchers.GetAt(index);
          RecordList2<IExpression> items = matcherItems.GetAt(index);
          matcher.Skip(position);
          foreach (IExpression item in items)
            item.SetArity(position++);
          ++sealedCount;
        }
      bool havingOnly = simpleCount == 0 && groupedCount == 0 && havingFilter != null;
      if (simpleCount > 0 || groupedCount > 0 || staticCount > 0 || havingOnly) {
        // Stopping early is only valid for pure grouping under LIMIT with no aggregates, static
        // items, ordering, matchers or HAVING, and only when every child is an inner join.
        bool stopEarly = limit >= 0 && groupedCount > 0 && simpleCount == 0 &&
          staticCount ==
          0 && orderKey == null && sealedCount == 0 && CanStopAtLimit(lastGrouped)
            &&
          havingFilter == null;
        if (stopEarly)
          canStopEarly = child == null ||
            child.IsComplete();
        unlimitedBatch = abstractCount == 0;
        // Static items are only allowed when no grouped item is abstract.
        if (!unlimitedBatch && staticCount > 0)
          throw new Exception(
            "ORDER BY cannot be used in this expression."
          );
        groups = new ExpressionMap(
          context.GetContext());
      }
      if (sealedCount > 0)
        unlimitedBatch = true;
      // Aggregates without GROUP BY, or HAVING alone, must still return one row for empty input.
      // EmitGroups builds it.
      needsEmptyGroup = simpleCount > 0 && groupedCount == 0 ||
        havingOnly;
    }
    private void InitOuterTracking() {
      if (joinKind == ColumnKind.RightOuter ||
        joinKind == ColumnKind.FullOuter
        ) {
        matchedRight = new HashSet<int>();
        unmatchedRight = new ConnectionProperties<int,
          IChildCollection>();
      }
      if (joinKind == ColumnKind.LeftOuter ||
        joinKind == ColumnKind.FullOuter ||
        joinKind ==
        ColumnKind.Anti
        ) {
        matchedLeft = new HashSet<int>();
        unmatchedLeft = new ConnectionProperties<
          int, IChildCollection>();
      }
    }
    private void AddResultRow(IChildCollection row, int index, bool ordered) {
      row.RemoveAt2(index);
      GetChildren().Add(row);
      this.ConsumeRow(false, ordered,
        true, ordered);
    }
    private bool EmitGroups(bool stopped) {
      if (groups == null ||
        groups.IsEmptyBucket()
      ) {
        if (!needsEmptyGroup)
          return true;
        IChildCollection empty = ReplaceChildren(
          new ValueSequence(0));
        RecordList2<IChildCollection> single = new RecordList2<IChildCollection>();
        single.Add(empty);
        EvaluateRows(single, true);
      }
      needsEmptyGroup = false;
      GetChildren().Clear();
      RecordList2<IEntryList> emitted = new RecordList2<IEntryList>();
      int index = 0;
      try {
        if (!(hasFunctionAggregate || havingFilter != null || orderKey != null)) {
          foreach(IChildBucket bucket in groups.Values()) {
            // Sealed buckets may still grow, so they are held back until the input has stopped.
            if (bucket.IsSealed() && !stopped)
              continue;
            if (this.IsLimitReached()) {
              stopped = true;
              return true;
            }
            emitted.Add(bucket.GetCookie());
            AddResultRow(bucket, ++index, true);
          }
        } else {
          foreach (IChildBucket bucket in groups.Values()) {
            if (bucket.IsSealed() && !stopped)
              continue;
            if (this.IsLimitReached()) {
              stopped = true;
              return true;
            }
            emitted.Add(bucket.GetCookie());
            for (int position = 0; position < selectCount; position++) {
              IExpression item = selectItems[position];
              if (item.IsSimple()) {
                item.Unwrap(bucket);
              }
            }
            if (havingFilter == null) {
              AddResultRow(bucket, ++index, true);
              continue;
            }
            if (havingFilter.Unwrap(bucket).Equals(BooleanLiteral.True))
              AddResultRow(bucket, ++index, true);
          }
        }
        return stopped || GetChildren().Length() > 0;
      } finally {
        // After a stop, all buckets are passed as trimmed (null). Otherwise only the buckets just
        // emitted are trimmed, which keeps the held-back ones.
        groups.Trim(stopped ? null : emitted);
      }
    }
    private void ApplyMatchers() {
      if (matchers == null)
        return;
      RecordList2<IChildCollection> matched = null;
      foreach (INodeMatcher matcher in matchers) {
        if (matched == null)
          matched = GetChildren();
        foreach (IChildCollection row in matched)
          matcher.Replace(row, matched.Length());
        matched = matcher.FindMatches(
          context.GetContext());
      }
      if (matched != null && GetChildren() != matched) {
        GetChildren().Clear();
        foreach (IChildCollection row in matched) {
          if (this.IsLimitReached())
            break;
          GetChildren().Add(
            row);
          this.ConsumeRow(
            false, true,
            true, false
          );
        }
      }
    }
    private void ApplyOrdering() {
      if (orderKey == null)
        return;
      try {
        foreach (IChildCollection row in GetChildren()) {
          ExprListNode key = (ExprListNode)orderKey.Unwrap(row);
          // The trailing order key columns are removed before storing, so output rows exclude
          // them. At most the row's own count is removed.
          for (int count = orderItems.Length(); row.Count > 0 && count > 0; --count)
            row.RemoveAt(row.Count - 1);
          orderedRows.Put22(key, row);
        }
        GetChildren().Clear();
        int index = 0;
        foreach (IChildCollection row in orderedRows.Values()) {
          if (this.IsLimitReached())
            break;
          AddResultRow(row, ++index, false);
        }
      } finally {
        // The sorted buffer is emptied even when ordering throws.
        orderedRows.Clear();
      }
    }
    private void MarkMatched(IChildCollection left, IChildCollection right) {
      if (matchedRight != null) {
        int rightKey = right.GetCount();
        if (!matchedRight.Contains(rightKey))
          matchedRight.Add(rightKey);
        if (unmatchedRight.ContainsKey(rightKey))
          unmatchedRight.RemoveKey(rightKey);
      }
      if (matchedLeft != null) {
        int leftKey = left.GetCount();
        if (!matchedLeft.Contains(leftKey))
          matchedLeft.Add(leftKey);
        if (unmatchedLeft.ContainsKey(leftKey))
          unmatchedLeft.RemoveKey(leftKey);
      }
    }
    private void TrackUnmatchedLeft(IChildCollection row) {
      if (unmatchedLeft == null)
        return;
      int key = row.GetCount();
      if (matchedLeft.Contains(key))
        return;
      unmatchedLeft.Put(key, row);
    }
    private void TrackUnmatchedRight(IChildCollection row) {
      if (unmatchedRight == null)
        return;
      int key = row.GetCount();
      if (matchedRight.Contains(key))
        return;
      unmatchedRight.Put(key, row);
    }
    private RecordList2<IChildCollection> GetUnmatchedRightRows() {
      RecordList2<IChildCollection> result = new RecordList2<IChildCollection>();
      if (matchedRight == null || unmatchedRight.Size() == 0)
        return result;
      foreach (IChildCollection row in unmatchedRight.Values) {
        if (matchedRight.Contains(row.GetCount()))
          continue;
        result.Add(CombineRows(null, row));
      }
      // Tracking is dropped after one read, so outer rows are emitted only once.
      matchedRight = null;
      unmatchedRight = null;
      return result;
    }
    private RecordList2<IChildCollection> GetUnmatchedLeftRows() {
      RecordList2<IChildCollection> result = new RecordList2<IChildCollection>();
      if (unmatchedLeft == null)
        return result;
      foreach (IChildCollection row in unmatchedLeft.Values)
        result.Add(CombineRows(row, null));
      unmatchedLeft = null;
      matchedLeft = null;
      return result;
    }
    public RecordList2<IChildCollection> GetChildren() {
      return rows;
    }
    public IChildList GetParentList() {
      return this;
    }
    public int GetIndexValue() {
      return GetChildren().Length();
    }
    public void Render(IEmitContext emitContext, int offsetColumns, ConnectionSettings5[] parentColumns) {
      Assertions.Check(offsetColumns >= 0);
      context = emitContext;
      context.InitializePlanner(limit, offset);
      outerColumns = parentColumns;
      columnOffset = offsetColumns;
      OpenReader(true, null);
      Assertions.Check(reader != null);
      columns = this.LoadColumns();
      columnCount = columns.Length;
      BindColumns();
      if (child != null) {
        // Child columns are the outer columns followed by this table's own. Its offset shifts by
        // columnCount, so with offset 2 and 3 own columns the child starts at 5.
        int outerCount = outerColumns == null ? 0 : outerColumns.Length;
        int ownCount = columns.Length;
        ConnectionSettings5[] combined = new
          ConnectionSettings5[outerCount + ownCount];
        for (int index = 0; index < outerCount; index++)
          combined[index] = outerColumns
          [index];
        for (int index = 0; index < ownCount; index++)
          combined[outerCount + index] = columns[index];
        child.Render(context, columnOffset + columnCount
            ,
          combined
        );
      }
      if (joinKind == ColumnKind.Root) {
        selectItems = context.GetNodes();
        selectCount = context.GetDepth();
        havingFilter = SplitFirst(context.GetLeftNodes(),
          havingItems
        );
        orderKey = SplitFirst(context.GetRightNodes(), orderItems);
        foreach (RecordList2<IExpression> group in context.GetGroupedNodes()) {
          RecordList2<IExpression> rest = new
            RecordList2<IExpression>();
          var head = SplitFirst(group, rest);
          if (!(head is INodeMatcher))
            continue;
          if (matchers == null)
            matchers = new RecordList2<INodeMatcher>();
          matchers.Add((INodeMatcher)head);
          matcherItems.Add(rest);
        }
        BindRootExpressions(selectItems);
        AnalyzeSelectItems();
        childIsRoot = child != null && child
          .IsRoot();
      } else {
        InitOuterTracking();
        intervals = context.PlanFor(table, columnOffset);
        if (intervals != null && intervals.GetRangeCount() > 0)
          region = context.SelectJoinStrategy(table);
      }
      FindJoinFilter();
    }
    private void BindRootExpressions(RecordList2<IExpression> items) {
      foreach (IExpression item in items) {
        IExpression root = item;
        IExpression parent;
        // Walks up to the top-level expression, which is the one bound to this table.
        for (parent = item.GetParentExpression();
          parent != null; root = parent, parent = root.GetParentExpression())
          {
        }
        if (root is IHandleNode)
          ((IHandleNode)root).Bind(table);
      }
    }
    /// <summary>
    /// Early stop is refused if any selected item has a grouped ancestor inside the last grouped
    /// item's subtree.
    /// </summary>
    private bool CanStopAtLimit(IExpression item) {
      if (item == null || !item.IsNullable())
        return false;
      HashSet<IBaseNode> nodes = new HashSet<IBaseNode>();
      foreach (IBaseNode node in item.GetSubtree())
        nodes.Add(node);
      for (int index = 0; index < selectCount; index++) {
        IExpression selected = selectItems.GetAt(index);
        if (SelectClauseBuilder.FindGroupedAncestor(selected, nodes, context.GetContext()) !=
          null
        )
          return false;
      }
      return true;
    }
    private void OpenReader(bool initial, IChildCollection row) {
      if (reader != null)
        SetVisible(false);
      int flags = context.GetContext().GetFlags();
      // Block-fetching joins override the context flags unless the context is already paged.
      if (UsesBlockFetch() && !SchemaFlags.IsPaged(flags))
        flags =
          16;
      bool pushDown = initial && (
        this.HasChildFilter() ||
        this.IsPlainScan()
      );
      if (pushDown)
        flags = 2;
      if (child != null && joinKind == ColumnKind.Root)
        context.LoadServerFlag();
      TReader opened = CreateRow(context, table, outerColumns
        , row, flags
        );
      // A reader opened with pushed-down filtering is not treated as fresh, so the next cursor
      // open may reopen it.
      readerFresh = opened != null
        && !pushDown;
      reader = opened;
    }
    public void SetBinding(QualifiedName target) {
      int count = context.CountRows(joinKind);
      if (count > 0) {
        if (joinFilter != null &&
          joinCursor != null
        ) {
          IDiagnosticsReporter reporter = QueryExecModel.GetReporter((
            EvdeFenStatement)
            context.GetContext().GetFactory()
            );
          string filter = joinCursor.BuildFilter(
              count, context.GetContext().GetOptions().GetDialect(),
              context.GetContext().GetFactory().GetFormatter(), reporter
            )
            ;
          if (filter != null) {
            reporter.ReportNamed(
              "[*] Detailed joining filter has been built: " + filter, TraceLevel.Info
            );
            context.SetFilter(
              target, filter
            );
          }
        }
      }
    }
    public ColumnKind GetCursor() {
      return joinKind;
    }
    private bool HasChildFilter() {
      if (joinKind != ColumnKind.Root)
        return false;
      if (child ==
        null
      )
        return false;
      return context.CountRows(child.GetCursor()) > 0;
    }
    protected bool IsPlainScan() {
      if (joinKind != ColumnKind.Inner)
        return false;
      return CrossApplyRewriter.IsCrossApplyAlias(table);
    }
    protected void ClearOffset(int count) {
      if (count > 0)
        offset = -1;
    }
    private void PushFilterToChild() {
      if (HasChildFilter())
        child.SetBinding(table);
    }
    private void FindJoinFilter() {
      foreach (IExpression item in context.GetNodes()) {
        if (item.IsReturn() && StringHelper2.EqualsIgnoreCase(
          item.GetKind(), table.GetAlias()
          )) {
          joinFilter = item;
          item.Prepare(context.GetContext());
          return;
        }
      }
    }
    private IExpression SplitFirst(RecordList2<IExpression> source, RecordList2<IExpression> rest) {
      rest.Clear();
      if (source.Length() > 0) {
        for (int index = 1; index < source
          .
          Length(); index++)
          rest.Add(source.GetAt(index));
        return source.GetAt(0);
      }
      return null;
    }
    private bool UsesBlockFetch() {
      return IsBlockJoin();
    }
    private ConnectionSettings5[] LoadColumns() {
      return GetColumns(reader, context);
    }
    private void BindColumns() {
      BindSources(table, context, columns);
    }
    public void Attach(INode node) {
      child = node;
      counter.SetParent(child.GetHolderNode());
    }
    public bool SetEnabled(bool first) {
      int skip = 0;
      if (first) {
        // OFFSET rows are also read and then skipped, so they count toward the limit. LIMIT 10
        // with OFFSET 5 allows 15 rows.
        remaining = int.MaxValue;
        if (limit >= 0) {
          remaining = limit;
          if (offset > 0)
            remaining += offset;
        }
        if (offset > 0)
          skip = offset;
      }
      RecordList2<IChildCollection> result;
      try {
        do {
          restart = first;
          ResetState();
          result = distinctRows == null ?
            this.SetChildren(null) :
            GetDistinctRows(null);
          first = !this.IsDone(result);
        } while (first);
        // Skipped rows are removed from the front. A batch emptied by skipping triggers a further
        // fetch, without resetting the limit.
        while (skip > 0 && result != null && result.Length() > 0) {
          while (skip > 0 && result.Length() > 0) {
            result.RemoveAt(0);
            --skip;
          }
          if (result.Length() > 0)
            break;
          this.SetEnabled(false);
        }
      } catch (NotReadyException) {
        return false;
      }
      return result != null && result.Length() > 0;
    }
    public bool IsRoot() {
      return IsBlockJoin() && (child == null || child.IsRoot());
    }
    public bool IsComplete() {
      return joinKind == ColumnKind.Inner && (
        child == null ||
        child.IsComplete()
      );
    }
    /// <summary>
    /// Advances the join buffers depth-first. When the child is exhausted on a later call, this
    /// table refills its block and the child restarts from its first block.
    /// </summary>
    public bool SetFlag(bool first) {
      bool childResult = false;
      if (child != null) {
        childResult = child.SetFlag(first);
        if (!childResult) {
          if (!first)
            return this.IsBlockJoin() && FillJoinBuffer(false
              ) && child.SetFlag(true);
          return false;
        }
        if (!first)
          return true;
      }
      if (!this.IsBlockJoin())
        return childResult;
      return FillJoinBuffer(first) || first;
    }
    private bool IsBlockJoin() {
      // Block joins apply only to non-root tables that are not cross-apply aliases and whose
      // region is reachable. Only those get a CycleTimer.
      return !CrossApplyRewriter.IsCrossApplyAlias(table) && joinKind !=
        ColumnKind.Root &&
        region.IsReachable();
    }
    private bool FillJoinBuffer(bool first) {
      JoinCursor cursor = joinCursor;
      if (cursor != null)
        cursor.Clear();
      else
        cursor = new JoinCursor(intervals, columns, outerColumns);
      // Cleared while filling, so ReadNextRow reads from the reader rather than from the cursor
      // being built. It is set again at the end of the fill.
      joinCursor = null;
      int available = -1;
      int pages = this.GetPageSize();
      bool paged = IsPagedReader();
      if (first) {
        // With joinCursor null, this goes down the reopen path and resets rowIndex, so the block
        // starts from the first source row.
        OpenCursor(null);
        available = GetRowsBefore();
      } else {
        // Only later fills adapt the page count from measured timing. The first fill uses the
        // reader's own page size.
        timer.Tick();
        pages = timer.EstimateRows();
        this.SetPageSize(pages);
        available = GetRowsAfter();
      }
      int total = pages;
      timer.MarkCycle(total);
      int left = pages;
      // Each round adds one page worth of rows: the reader's reported row count when paged, or
      // blockSize otherwise. A paged reader with nothing available stops the loop.
      while ((left > 0) && (!paged || available > 0)) {
        int step = paged ? available : blockSize;
        cursor.SetLimit(cursor.Count2() + step);
        int before = cursor.Count2();
        if (unmatchedRight == null) {
          while (cursor.AddRow(ReadNextRow()))
            ;
        } else for (IChildCollection row = ReadNextRow(); row != null;
          row = ReadNextRow()
        ) {
          // Every right row read is remembered as unmatched first. MarkMatched removes it once
          // some left row joins with it, so the outer rows left at the end are only the ones never
          // joined.
          unmatchedRight.Put(row.GetCount(), row);
          if (!cursor.AddRow(row))
            break;
        }
        // A sliced query returns its whole slice in one read, so further rounds are not attempted.
        if (reader is SlicedQuery)
          break;
        // Fewer rows than requested means the source is exhausted.
        if (cursor.Count2() - before < step)
          break;
        --left;
        if (left > 0)
          available = GetRowsAfter();
        else
          if (first) {
            // On the first fill, if the buffer holds fewer than blockSize rows, another full run
            // of pages is granted and counted into the total estimate.
            if (cursor.Count2() < blockSize) {
            left = pages;
            total += pages;
            available = GetRowsAfter();
          }
        }
      }
      timer.SetEstimate(total);
      // The page size is restored to 1 so that row-by-row reads outside block filling are not
      // affected.
      this.SetPageSize(1);
      int count = cursor.Count2();
      joinCursor = cursor;
      // Records the row delta used by the next Tick. Returns false when the fill produced no rows,
      // which ends the block loop.
      timer.SetRowDelta(count);
      return count > 0;
    }
    public INameResolver2 GetHolderNode() {
      return counter;
    }
    public void SetVisible(bool all) {
      ReleaseRow(reader);
      reader = default(TReader);
      if (all && child != null)
        child.SetVisible(all);
      if (joinKind == ColumnKind.Root)
        context.ReleaseNodes();
      if (distinctRows != null)
        distinctRows.Clear();
    }
    public int GetLevel() {
      return this.GetItemsArray().Length;
    }
    public ConnectionSettings5[] GetItemsArray() {
      // Computed once, then cached.
      if (itemsArray != null)
        return itemsArray;
      RecordList2<ConnectionSettings5> result = new RecordList2<ConnectionSettings5>();
      int column = 0;
      for (int index = 0; index < selectCount; index++) {
        IExpression item = selectItems.GetAt(index);
        if (item is ColumnSource)
          continue;
        int position = 0;
        foreach (IExpression argument in item.GetArguments()) {
          ConnectionSettings5 setting = argument.GetRange(column, position);
          Assertions.Check(setting != null);
          result.Add(setting);
          position++;
          column++;
        }
      }
      itemsArray = result.ToTypedArray(typeof(ConnectionSettings5));
      return itemsArray;
    }
    public void SetOwner(IConnectionHandler handler) {
      WriteDetails(reader, handler);
      if (child != null)
        child.SetOwner(handler);
    }
    protected virtual void BindSources(QualifiedName name, IEmitContext emitContext, ConnectionSettings5[] settings) {
      bool hasSource = name.GetSource() != null;
      bool hasParent = name.GetParent() != null;
      ConnectionProperties<string, RecordList2<ConnectionSettings5>> byName = new ConnectionProperties<string,
        RecordList2<ConnectionSettings5>>();
      foreach (ConnectionSettings5 setting in settings) {
        // Key by unit name when a source is set, by unit and display name when a parent is set,
        // else by GetPassword, lowercased.
        string key = hasSource ? setting.GetUnitName() :
          hasParent ? setting.GetUnitName() + "::" + setting.GetDisplayName() :
          setting.GetPassword();
        RecordList2<ConnectionSettings5> list =
          new RecordList2<ConnectionSettings5>();
        list.Add(setting);
        byName.Put(key.ToLower(),
          list);
      }
      RecordList2<QualifiedName> parts = SelectClauseBuilder.SplitExpression(name);
      emitContext.ProcessNodes(hasSource, hasParent, parts, byName, settings, columnOffset);
    }
    protected virtual bool CanSkipNext() {
      return true;
    }
    protected virtual void ResetState() {
    }
    protected virtual bool IsDone(RecordList2<IChildCollection> result) {
      return true;
    }
    /// <summary>
    /// Times each block-fill cycle and adjusts the pages per block from the trend of the time per
    /// row.
    /// </summary>
    private sealed class CycleTimer {
      private static int defaultStep
        = 2;
      private long[] ticks;
      private float[] timePerRow;
      private float[] acceleration;
      private float trend;
      private static int instanceCount
        = 0;
      private int step = defaultStep;
      private int estimate = 0;
      private int treatedRows = 0;
      private int rowDelta = 0;
      private int tableId;
      private int cycle = 0;
      private float GetTimePerRow() {
        return timePerRow[1];
      }
      private float GetAcceleration() {
        return acceleration[1];
      }
      private float GetTrend() {
        return trend;
      }
      public void MarkCycle(int pages) {
        this.ticks[1] = DateTime.Now.Ticks;
        this.cycle++;
        estimate = pages;
      }
      public void SetEstimate(int pages) {
        estimate = pages;
      }
      public void Tick() {
        ticks[0] = ticks[1];
        ticks[1] = DateTime.Now.Ticks;
        timePerRow[0] = timePerRow[1];
        // Ticks elapsed since the last cycle divided by the rows treated so far. With no rows yet
        // it divides by 1,000,000 instead of zero. For example, 5,000,000 ticks over 250 rows
        // gives 20,000 ticks per row.
        timePerRow[1] = (float)(ticks[1] - ticks[0]) / (float)(treatedRows == 0 ? 1000000 : treatedRows);
        acceleration[0] = acceleration[1];
        // Change in time per row divided by the change in row count, again using 1,000,000 when
        // the delta is zero. A rise from 20,000 to 20,500 over 100 new rows gives 5.
        acceleration[1] = (timePerRow[1] - timePerRow[0]) / (rowDelta == 0 ? 1000000 : rowDelta);
        // The sign is flipped when the row count shrank, so a positive trend always means the cost
        // per row is growing with more rows.
        trend = (acceleration[1] - acceleration[0]) * (rowDelta >= 0 ? 1 : -1);
      }
      public void SetRowDelta(int rowCount) {
        rowDelta = rowCount - treatedRows;
        treatedRows = rowCount;
      }
      /// <summary>
      /// With step 2 and an estimate of 10, a falling trend, or a rising trend with negative
      /// acceleration, gives 14 pages. A rising trend with positive acceleration gives 8. The
      /// estimate never drops to the step or below, so 2 stays 2.
      /// </summary>
      public int EstimateRows() {
        var pages = estimate;
        var slope = GetAcceleration();
        var change = GetTrend();
        if (change < 0 || (change > 0 && slope < 0))
          pages += step * 2;
        else if (change > 0 && slope > 0) {
          if (pages > step)
            pages -= step;
        }
        if (QueryExecModel.TraceJoins) {
          var message = string.Format(
            "[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}",
            tableId, cycle,
            GetTimePerRow(),
            treatedRows, pages);
          System.Console.Out.WriteLine("Joining:" + message);
        }
        return pages;
      }
      public CycleTimer() {
        this.ticks = new long[2];
        timePerRow = new float[2];
        acceleration = new float[2];
        tableId = ++instanceCount;
      }
    }
    /// <summary>
    /// Per-table counters, looked up by lowercased qualified name. Unknown names are passed to the
    /// parent, and -1 is returned when there is none.
    /// </summary>
    private sealed class FieldCounter : INameResolver2 {
      private INameResolver2 parent;
      private string name;
      private int matchCount;
      private long elapsed = 0;
      private int rowCount;
      private int cursorRowCount;
      private bool finished = false;
      public FieldCounter(QualifiedName table) {
        name = table.GetQualifiedName().ToLower();
      }
      private void Finish() {
        RecordMatch(null);
      }
      public int GetIndex(string key) {
        if (!StringHelper2.EqualsIgnoreCase(key, name))
          return parent == null ? -1 :
            parent.GetIndex(key);
        this.Finish();
        return matchCount;
      }
      public long GetLongValue(string key) {
        if (!StringHelper2.EqualsIgnoreCase(key, name))
          return parent == null ? - 1L :
            parent.GetLongValue(key);
        this.Finish();
        return elapsed;
      }
      public int GetSymbolIndex(string key) {
        if (!StringHelper2.EqualsIgnoreCase(key, name))
          return parent == null ? -1 :
            parent.GetSymbolIndex(key);
        this.Finish();
        return rowCount;
      }
      public int GetTypeIndex(string key) {
        if (!StringHelper2.EqualsIgnoreCase(key, name))
          return parent == null ? -1 :
            parent.GetTypeIndex(key);
        this.Finish();
        return cursorRowCount;
      }
      public void SetParent(INameResolver2 resolver) {
        parent = resolver;
      }
      public void RecordRow(bool fromCursor) {
        // The clock starts at the first non-cursor row.
        if (rowCount == 0)
          elapsed = Clock.GetTimestamp();
        if (fromCursor)
          ++cursorRowCount;
        else
          ++rowCount;
      }
      public void RecordMatch(IChildCollection row) {
        if (row != null) {
          ++matchCount;
          return;
        }
        // The start time becomes a duration only once; later calls keep the first value.
        if (!finished) {
          elapsed = Clock.GetTimestamp() - elapsed;
          finished = true;
        }
      }
    }
  }

}

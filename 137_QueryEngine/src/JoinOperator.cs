using System;
using System.Collections;
using System.Collections.Generic;
namespace QueryEngine
{
  internal abstract class JoinOperator<TQuery> : IChildSource, IDocumentNode2, IHasSession {
    private int innerRowNumber;
    private int outputRowNumber;
    private TQuery innerQuery;
    private TableInfo table;
    private JoinKind joinKind;
    private IExpression onCondition;
    private HashSet<int> matchedLeft;
    private HashSet<int> matchedRight;
    private SyncHashtable<int, IRow> unmatchedLeft;
    private int defaultBlockSize;
    private int batchSize;
    private bool unlimitedBatch;
    private bool canStopEarly;
    private bool resetRequested;
    private bool hasDirtyAggregates;
    private bool batchFull;
    private bool innerFresh;
    private JoinPlan joinPlan;
    private IColumnInfo[] innerColumns;
    private IColumnInfo[] outerColumns;
    private ItemList<IExpression> selectExpressions;
    private IExpression havingCondition;
    private ItemList<IExpression> havingExpressions;
    private IExpression groupByKey;
    private ItemList<IExpression> groupByExpressions;
    private ItemList<GroupedExpression> groupedExpressions;
    private ItemList<ItemList<IExpression>> groupedExpressionArgs;
    private int selectColumnCount;
    private int innerColumnCount;
    private int outerColumnCount;
    private ItemList<IRow> rows;
    private IDocumentNode2 nextNode;
    private IVisitor3 valueMap;
    private IMultiMap<IGroupKey,IRow> groups;
    private IColumnInfo[] onColumns;
    private BufferedRowList rowBuffer;
    private bool nextNodeSelected;
    private bool needsEmptyGroup;
    private int remainingRows;
    private int limit;
    private int offset;
    private ISession2 session;
    private JoinOperator<TQuery>.JoinTimer timer;
    private JoinOperator<TQuery>.JoinStatistics statistics;
    private IDocumentModel model;
    /// <summary>
    /// Returns the columns of the inner query that are used to join it with the outer rows.
    /// </summary>
    /// <param name="innerTable">
    /// <br />[in] The inner query.
    /// </param>
    /// <param name="queryProvider">
    /// <br />[in] A context of the query.
    /// </param>
    /// <returns>
    /// <br />A list with columns.
    /// </returns>
    protected abstract IColumnInfo[] CreateColumns(TQuery innerTable, IDocumentModel queryProvider);
    protected abstract void DisposeState(TQuery innerTable);
    protected abstract TQuery CreateState(IDocumentModel queryProvider, TableInfo rewriter, IColumnInfo[] usedcolumns, IRow parentRow,
      int offSet);
    protected abstract void CloseState(TQuery innerQuery);
    protected abstract IRow ReadRow(TQuery innerQuery, IRow requirements);
    protected abstract int CountRows(TQuery innerQuery);
    protected abstract int CountPending(TQuery innerQuery);
    protected abstract void BindFilter(TQuery innerQuery, IVisitor2 dispenser);
    protected JoinOperator(TableInfo joinedTable,JoinKind kind,ISession2 querySession) {
      innerRowNumber = 0;
      outputRowNumber = 0;
      innerQuery = default(TQuery);
      table = null;
      defaultBlockSize = 100;
      hasDirtyAggregates = false;
      batchFull = false;
      havingExpressions = new ItemList<IExpression>();
      groupByExpressions = new ItemList<IExpression>();
      groupedExpressionArgs = new ItemList<ItemList<IExpression>>();
      selectColumnCount = -1;
      rows = new ItemList<IRow>();
      nextNodeSelected = false;
      needsEmptyGroup = false;
      remainingRows = int.MaxValue;
      limit = -1;
      offset = -1;
      unlimitedBatch = false;
      table = joinedTable;
      joinKind = kind;
      if (IsAsync()) {
        timer = new JoinOperator<TQuery>.JoinTimer();
      }
      statistics = new JoinOperator<TQuery>.JoinStatistics(joinedTable);
      session = querySession;
    }
    protected bool IsLimitReached() {
      return remainingRows == 0;
    }
    private void DecrementRemaining(bool countable,bool grouped) {
      if (valueMap == null || !countable) {
        if (groups != null && grouped) { return; }
        if (remainingRows > 0) {
          remainingRows--;
        }
      }
    }
    private ItemList<IRow> CollectEarlyResult() {
      ItemList<IRow> result;
      if (!canStopEarly) {
        result = null;
      } else {
        // Early stop applies only when the number of distinct keys equals the limit exactly. At
        // that point the buffered values are renumbered from 1, returned, and the limit is marked
        // as reached.
        if (valueMap.GetKeys().Count != limit) {
          result = null;
        } else {
          result = new ItemList<IRow>();
          int number = 0;
          using (IEnumerator<IExpressionValue> values = valueMap.GetValues().GetEnumerator()) {
            while (values.MoveNext()) {
              IExpressionValue value = values.Current;
              value.Truncate(++number);
              result.Add(value);
            }
          }
          valueMap.Clear();
          remainingRows = 0;
          return result;
        }
      }
      return null;
    }
    private bool IsBatchFull() {
      return GetChildren2().CountItems() >= (unlimitedBatch ? int.MaxValue : batchSize);
    }
    private ItemList<IRow> JoinRow(IRow left, IRow right) {
      Check.IsTrue((joinKind == JoinKind.Primary) || (left != null));
      ItemList<IRow> result;
      if (joinKind == JoinKind.Primary) {
        if (right == null) {
          return null;
        } else {
          result = new ItemList<IRow>();
          result.Add(right);
          return result;
        }
      } else {
        result = new ItemList<IRow>();
        // Every remaining inner row is tested against the ON condition for this left row. Matches
        // are recorded for the outer and anti join bookkeeping.
        for (;right != null;right = this.NextInnerRow()) {
          session.ThrowIfCancelled();
          IRow joined = CombineRows(left,right);
          if ((onCondition == null) || (onCondition.Resolve(joined).Equals(MatchState.True))) {
            result.Add(joined);
            MarkMatched(left,right);
          }
        }
        if (result.CountItems() == 0) {
          MarkUnmatched(left);
        }
        // An anti join keeps only the match bookkeeping. Its unmatched left rows are produced
        // later by GetChildren.
        if (joinKind == JoinKind.Anti) {
          result.Clear();
        }
        return result;
      }
    }
    private IRow CombineRows(IRow left,IRow right) {
      if (right == null) {
        // A left row with no inner match is padded with one null value per inner column.
        left = left.Clone2();
        for (int index = 0;index < innerColumnCount;index++) {
          left.AddNode(RowFlags.NullValue);
        }
      } else if (left == null) {
        left = right.Clone2();
        for (int index = 0;index < outerColumnCount;index++) {
          left.RemoveNode(RowFlags.NullValue);
        }
      } else {
        left = left.Clone2();
        left.AppendList(right);
      }
      return left;
    }
    /// <summary>
    /// With a buffer, the inner rows are replayed from memory for this parent row. Otherwise the
    /// query is reopened when needed and rewound to row 0.
    /// </summary>
    private void ResetInner(IRow parentRow) {
      statistics.RecordRead(rowBuffer!=null);
      if (rowBuffer != null) {
        rowBuffer.ReturnRow(parentRow);
        return;
      }
      if (NeedsReopen()) {
        ApplyDetailedFilter();
        OpenInner(false,parentRow);
      }
      this.CloseState(innerQuery);
      innerRowNumber = 0;
    }
    private IRow NextInnerRow() {
      if (rowBuffer != null) { return rowBuffer.NextRow(); }
      innerFresh = false;
      IRow row = ReadRow(innerQuery,new ExpressionList(++innerRowNumber));
      statistics.RecordRow(row);
      return row;
    }
    private bool IsPaged() {
      return ((innerQuery is IBitSet) && ((IBitSet)innerQuery).IsValid());
    }
    private bool NeedsReopen() {
      // A freshly opened query needs no reopen. A paged query reopens only while pages remain.
      if (innerFresh) {
        return false;
      }
      if (!this.AllowsPrefetch()) {
        return false;
      }
      if (!this.IsPaged()) {
        return true;
      }
      return (!((IBitSet)innerQuery).IsEmpty());
    }
    private int GetPageCount() {
      int pages;
      if (this.IsPaged()) {
        pages = ((IBitSet)innerQuery).GetLength();
        if (pages > 0) { return pages; }
      }
      return 1;
    }
    private void SetPageCount(int pages) {
      if (this.IsPaged()) {
        ((IBitSet)innerQuery).SetBit(pages);
      }
    }
    private int CountInnerRows() {
      if (!this.IsPaged()) { return -1; }
      return this.CountRows(innerQuery);
    }
    private int CountInnerPending() {
      if (!this.IsPaged()) { return -1; }
      return this.CountPending(innerQuery);
    }
    private ItemList<IRow> ReadJoined(IRow left,bool reset) {
      if (reset) {
        ResetInner(left);
      }
      IRow right = this.NextInnerRow();
      ItemList<IRow> joined = JoinRow(left,right);
      if ((joined == null) || (joined.CountItems() == 0)) {
        return joined;
      }
      ItemList<IRow> result = new ItemList<IRow>();
      result.AddAll(nextNode == null ? joined : nextNode.SetChildren(joined));
      return result;
    }
    private ItemList<IRow> ApplySelect(ItemList<IRow> source,bool keepAll) {
      if (selectExpressions.Count == 0) { return source; }
      ItemList<IRow> result = new ItemList<IRow>();
      ColumnEnumerator<IRow> sourceRows = source.CreateEnumerator();
      try {
        while (sourceRows.MoveNext()) {
          IRow row = sourceRows.Current;
          if (this.IsLimitReached()) { break; }

          IExpressionKey key = null;
          bool accepted = true;
          // The hidden trailing expressions, those at index selectColumnCount and above, are
          // scanned from last to first. Key expressions supply the grouping key, and every other
          // expression must resolve to a MatchState that filters the row unless keepAll is set.
          for (int index = selectExpressions.Count - 1;index >= selectColumnCount && accepted;index--) {
            IExpression expression = selectExpressions[index];
            if (!expression.IsExpanded()) {
              IValueNode value = expression.Resolve(row);
              if (expression.IsEnabled() || expression.IsVisible()) {
                key = (IExpressionKey)value;
                expression.SetHandlers(valueMap);
              } else {
                Check.IsTrue(value is MatchState);
                accepted = keepAll || value.Equals(MatchState.True);
              }
            }
          }

          if (accepted) {
            MatchState state;
            do {
              IRow output = null;
              ItemList<object[ ]> keyedOutputs = null;
              bool isNew = false;
              if (valueMap != null) {
                if (key == null) {
                  IExpressionValue created = new ResultRow(row.GetFirstIndex(),true,key);
                  valueMap.Put(key,created);
                  output = created;
                } else {
                  // A compound key is split into its parts. Each part gets its own ResultRow in
                  // valueMap, and the parts are evaluated separately below.
                  for (IExpressionKey part = key.SetOrdered(true);part != null;part = key.SetOrdered(false)) {
                    if (keyedOutputs == null) {
                      keyedOutputs = new ItemList<object[ ]>();
                    }
                    IExpressionValue created = new ResultRow(row.GetFirstIndex(),true,part);
                    valueMap.Put(part,created);
                    keyedOutputs.Add(new object[ ]{part,created});
                    output = created;
                  }
                }
                // With a value map, a row that produced no output ends the inner loop.
                if (output == null) { break; }
              } else {
                // Without a value map every accepted row becomes a new output row, numbered by the
                // running outputRowNumber.
                ExpressionList numbered = groupedExpressions == null ? new ExpressionList(row.GetFirstIndex()) : new ResultRow(row.GetFirstIndex(),true,null);
                numbered.Truncate(++outputRowNumber);
                output = numbered;
                isNew = true;
              }
              bool stop = false;
              // The single key path and the unkeyed path evaluate once. A false state drops the
              // row, and only newly created outputs are added to the result.
              if ((key == null) || (keyedOutputs == null)) {
                state = EvaluateAll(row,output,key,keepAll);
                if (state == MatchState.False) {
                  stop = true;
                } else if (isNew) {
                  result.Add(output);
                }
              } else {
                state = MatchState.Unknown;
                stop = true;
                ColumnEnumerator<object[ ]> entries = keyedOutputs.CreateEnumerator();
                try {
                  while (entries.MoveNext()) {
                    object[ ] entry = entries.Current;
                    MatchState entryState;
                    do {
                      key = (IExpressionKey)entry[0];
                      output = (IExpressionValue)entry[1];
                      entryState = EvaluateAll(row,output,key,keepAll);
                      stop = stop && (state == MatchState.False);
                    } while (entryState == MatchState.True);
                  } 
                } finally {
                  ((IDisposable)entries).Dispose();
                }
              }
              if (stop) { break; }
              // Each accepted output decrements the remaining count, but only when no value map is
              // in use. Grouped rows with groups present never decrement here.
              DecrementRemaining(true,true);
              ItemList<IRow> earlyResult = this.CollectEarlyResult();
              if (earlyResult != null) {
                return earlyResult;
              }
            } while (state == MatchState.True);
          }
        }
      } finally {
        ((IDisposable)sourceRows).Dispose();
      }
      return result;
    }
    private MatchState EvaluateAll(IRow row,IRow output,IExpressionKey key,bool keepAll) {
      MatchState state = this.EvaluateExpressions(row,output,selectExpressions,selectColumnCount,0,valueMap,key,keepAll);
      if (state == MatchState.False) {
        return state;
      }
      // The group-by, having and grouped-argument values are appended after the select columns in
      // this fixed order. The positions match the levels assigned in PrepareExpressions.
      this.EvaluateExpressions(row,output,groupByExpressions,groupByExpressions.CountItems(),selectColumnCount,valueMap,key,keepAll);
      this.EvaluateExpressions(row,output,havingExpressions,havingExpressions.CountItems(),selectColumnCount + groupByExpressions.CountItems(),valueMap,key,keepAll);
      int position = (selectColumnCount + groupByExpressions.CountItems()) + havingExpressions.CountItems();
      ColumnEnumerator<ItemList<IExpression> > argumentLists = groupedExpressionArgs.CreateEnumerator();
      try {
        while (argumentLists.MoveNext()) {
          ItemList<IExpression> arguments = argumentLists.Current;
          this.EvaluateExpressions(row,output,arguments,arguments.CountItems(),position,valueMap,key,keepAll);
          position += arguments.CountItems();
        }
      } finally {
        ((IDisposable)argumentLists).Dispose();
      }
      return state;
    }
    private MatchState EvaluateExpressions(IRow row,IRow output,ItemList<IExpression> expressions,int count,int start,IVisitor3 values,IExpressionKey key,bool keepAll) {
      MatchState state = MatchState.Unknown;
      for (int index = 0;index < count;index++) {
        IExpression expression = expressions[index];
        // Hidden expressions are aggregates. Their children are inserted into the value stored for
        // the key before the value is resolved.
        if (expression.IsHidden()) {
          ((IAggregateExpression)expression).InsertChildren(values.Get(key),index + start,keepAll);
        }
        IValueNode value;
        if (expression is GroupedExpression) {
          value = ((GroupedExpression)expression).Splice(row,output,index + start);
        } else {
          value = expression.Resolve(row);
        }
        // A deferrable expression sets the match state, and a null marker value counts as no
        // match. When several are present, the last one decides.
        if (expression is IDeferrable) {
          state = (value is INullMarker) ? MatchState.False : MatchState.True;
        }
        output.AddNode(value);
      }
      return state;
    }
    public void SetBounds(int newLimit,int newOffset,int newBatchSize,int newBlockSize) {
      limit = newLimit;
      offset = newOffset;
      batchSize = newBatchSize;
      defaultBlockSize = newBlockSize;
      Check.IsTrue(batchSize >= 10);
      if (nextNode != null) {
        nextNode.SetBounds( - 1,- 1,newBatchSize,newBlockSize);
      }
    }
    /// <summary>
    /// Returns the list of rows, that are created from the left and the right input rows.
    /// </summary>
    /// <param name="leftRows">
    /// <br />[in] The left rows, elements of the input left query.
    /// </param>
    /// <returns>
    /// <br />A list with the new row(s).
    /// </returns>
    public ItemList<IRow> SetChildren(ItemList<IRow> leftRows) {
      rows.Clear();
      if (resetRequested) {
        outputRowNumber = 0;
      }
      if (IsLimitReached()) {
        return GetChildren2();
      }
      // The primary node drives the join. The other kinds join each incoming outer row against a
      // fresh pass over the inner source.
      if (joinKind == JoinKind.Primary) {
        bool reset = resetRequested;
        if (nextNodeSelected && !batchFull) {
          reset = SetSelected(resetRequested);
        }
        do {
          batchFull = false;
          do {
            ItemList<IRow> joined = ReadJoined(null,reset);
            for (; joined != null;joined = ReadJoined(null,false)) {
              session.ThrowIfCancelled();
              GetChildren2().AddAll(ApplySelect(joined,false));
              // Reading stops at the limit, or, for a non-buffered node, once a batch of batchSize
              // rows has been collected.
              if (this.IsLimitReached() || !this.IsAsync() && this.IsBatchFull()) {
                batchFull = true;
                break;
              }
            }
            // After a full batch the inner source keeps its position. Otherwise the next selected
            // block is read from the start.
            reset = !batchFull;
          } while (nextNodeSelected && !this.IsBatchFull() && !this.IsLimitReached() && SetSelected(false));
          // When no joined rows were produced, the unmatched rows of the outer joins are selected
          // instead.
          if (GetChildren2().CountItems() == 0) {
            GetChildren2().AddAll(ApplySelect(GetChildren(),false));
          }
        } while (!FlushGroups(!batchFull));
        ApplyGroupedExpressions();
        ApplyGroupBy();
      } else {
        ColumnEnumerator<IRow> leftEnumerator = leftRows.CreateEnumerator();
        try {
          while (leftEnumerator.MoveNext()) {
            IRow left = leftEnumerator.Current;
            GetChildren2().AddAll(ReadJoined(left,true));
          }
        } finally {
          ((IDisposable)leftEnumerator).Dispose();
        }
      }
      return GetChildren2();
    }
    /// <summary>
    /// Returns the rows that the outer joins produce for the unmatched input rows.
    /// </summary>
    /// <returns>
    /// <br />A list with the new row(s).
    /// </returns>
    public ItemList<IRow> GetChildren() {
      ItemList<IRow> result = new ItemList<IRow>();
      result.AddAll(GetUnmatchedLeft());
      result.AddAll(this.GetUnmatchedRight());
      if (nextNode != null) {
        ItemList<IRow> joined = new ItemList<IRow>();
        if (result.CountItems() > 0) {
          bool more = IsAsync() && nextNode.SetSelected(true);
          do {
            joined.AddAll(nextNode.SetChildren(result));
          } while (more && nextNode.SetSelected(false));
        }
        joined.AddAll(nextNode.GetChildren());
        result = joined;
      }
      return result;
    }
    /// <summary>
    /// Adds a blank row of the inner table to the left row, got on input.
    /// </summary>
    /// <param name="row">
    /// <br />[in] The left row.
    /// </param>
    /// <returns>
    /// <br />The joining row.
    /// </returns>
    public IRow Transform(IRow row) {
      for (int index = 0;index < innerColumnCount;index++) {
        row.AddNode(new IntegerConstant(null));
      }
      return (nextNode == null) ? row : nextNode.Transform(row);
    }
    private void PrepareExpressions() {
      int aggregateCount = 0;
      int keyedCount = 0;
      int orderedKeyCount = 0;
      int orderingCount = 0;
      int groupedCount = 0;
      bool onlyHaving = false;
      IExpression unorderedKey = null;
      ColumnEnumerator<IExpression> selectEnumerator = selectExpressions.CreateEnumerator();
      try {
        while (selectEnumerator.MoveNext()) {
          IExpression expression = selectEnumerator.Current;
          expression.SetContext(model.GetContext());
          if (expression.IsHidden()) {
            ++aggregateCount;
            hasDirtyAggregates = hasDirtyAggregates || ((IAggregateExpression)expression).IsDirty();
          }
          if (expression.IsEnabled()) {
            ++keyedCount;
            if (expression.IsChecked()) {
              ++orderedKeyCount;
            } else {
              unorderedKey = expression;
            }
          }
          if (expression.IsVisible()) {
            ++orderingCount;
          }
          if (expression.IsFocused()) {
            ++groupedCount;
          }
        }
      } finally {
        ((IDisposable)selectEnumerator).Dispose();
      }
      int position = selectColumnCount;
      if (groupByKey != null) {
        groups = new OrderedMap<IGroupKey,IRow>(model.GetContext());
        ColumnEnumerator<IExpression> groupByEnumerator = groupByExpressions.CreateEnumerator();
        try {
          while (groupByEnumerator.MoveNext()) {
            IExpression expression = groupByEnumerator.Current;
            expression.SetLevel(position++);
          }
        } finally {
          ((IDisposable)groupByEnumerator).Dispose();
        }
        groupByKey.SetContext(model.GetContext());
      }
      if (havingCondition != null) {
        ColumnEnumerator<IExpression> havingEnumerator = havingExpressions.CreateEnumerator();
        try {
          while (havingEnumerator.MoveNext()) {
            IExpression expression = havingEnumerator.Current;
            expression.SetLevel(position++);
            if (expression.IsHidden()) {
              aggregateCount++;
            }
          }
        } finally {
          ((IDisposable)havingEnumerator).Dispose();
        }
        havingCondition.SetContext(model.GetContext());
      }
      if (groupedExpressions != null) {
        for (int index = 0;index < groupedExpressions.CountItems();index++) {
          GroupedExpression grouped = groupedExpressions.GetAt(index);
          ItemList<IExpression> arguments = groupedExpressionArgs.GetAt(index);
          ColumnEnumerator<IExpression> argumentEnumerator = arguments.CreateEnumerator();
          try {
            while (argumentEnumerator.MoveNext()) {
              IExpression expression = argumentEnumerator.Current;
              expression.SetLevel(position++);
            }
          } finally {
            ((IDisposable)argumentEnumerator).Dispose();
          }
          grouped.SetChildren(arguments);
          groupedCount++;
        }
      }
      onlyHaving = (((aggregateCount == 0) && (keyedCount == 0)) && (havingCondition != null));
      if ((((aggregateCount > 0) || (keyedCount > 0)) || (orderingCount > 0)) || onlyHaving) {
        // Stopping early is possible only with a limit, key expressions present, and no
        // aggregates, ordering, grouping or HAVING clause. It also requires that no select column
        // depends on the unordered key.
        bool stopEarly = ((((limit >= 0) && (keyedCount > 0)) && (aggregateCount == 0)) && (orderingCount == 0)) && (((groupByKey == null) && (groupedCount == 0)) 
          && this.IsIndependentOrder(unorderedKey) && (havingCondition == null));
        if (stopEarly) {
          canStopEarly = (nextNode == null) || nextNode.IsActive();
        }
        // Batches are unlimited when no key is ordered. ORDER BY combined with an ordered key is
        // rejected.
        unlimitedBatch = orderedKeyCount == 0;
        if (!unlimitedBatch && (orderingCount > 0)) {
          throw new System.Exception("ORDER BY cannot be used in this expression.");
        }
        valueMap = new ExpressionValueMap(model.GetContext());
      }
      if (groupedCount > 0) {
        unlimitedBatch = true;
      }
      // An empty group is needed when there are aggregates without keys, or when HAVING is used
      // alone.
      needsEmptyGroup = ((aggregateCount > 0) && (keyedCount == 0)) || onlyHaving;
    }
    private void CreateMatchSets() {
      if ((joinKind == JoinKind.Right) || (joinKind == JoinKind.Full)) {
        matchedRight = new HashSet<int>();
      }
      if ((joinKind == JoinKind.Left) || (joinKind == JoinKind.Full) || (joinKind == JoinKind.Anti)) {
        unmatchedLeft = new SyncHashtable<int,IRow>();
        matchedLeft = new HashSet<int>();
      }
    }
    private void AddOutputRow(IRow row,int number,bool grouped) {
      row.Truncate(number);
      GetChildren2().Add(row);
      DecrementRemaining(false,grouped);
    }
    /// <summary>
    /// This writes the keyed or aggregated values into the output. When no values exist and an
    /// empty group is required, for example for an aggregate without GROUP BY, one blank row is
    /// evaluated first.
    /// </summary>
    private bool FlushGroups(bool finished) {
      if ((valueMap == null) || valueMap.IsEmpty()) {
        if (!needsEmptyGroup) { return true; }
        IRow emptyRow = this.Transform(new ExpressionList(0));
        ItemList<IRow> emptyRows = new ItemList<IRow>();
        emptyRows.Add(emptyRow);
        ApplySelect(emptyRows,true);
      }
      needsEmptyGroup = false;
      GetChildren2().Clear();
      ItemList<IExpressionKey> flushedKeys = new ItemList<IExpressionKey>();
      int number = 0;
      try {
        // The fast path applies when there are no dirty aggregates, no HAVING clause and no GROUP
        // BY. In that case the values are emitted as they are, without being evaluated again.
        if (!hasDirtyAggregates && (havingCondition == null) && (groupByKey == null)) {
          foreach (IExpressionValue value in valueMap.GetValues()) {
            // Values that are still sorted are held back until the input is finished, because
            // later rows could still change them.
            if (!value.IsSorted() || finished) {
              if (IsLimitReached()) {
                return finished = true;
              }
              flushedKeys.Add(value.GetIterator());
              AddOutputRow(value,++number,true);
            }
          }
          return finished || GetChildren2().CountItems() > 0;
        }
        foreach (IExpressionValue value in valueMap.GetValues()) {
          if (!value.IsSorted() || finished) {
            if (IsLimitReached()) {
              return finished = true;
            }
            flushedKeys.Add(value.GetIterator());
            for (int index = 0;index < selectColumnCount;index++) {
              IExpression expression = selectExpressions[index];
              if (expression.IsHidden()) {
                expression.Evaluate(value);
              }
            }
            if (havingCondition == null) {
              AddOutputRow(value,++number,true);
            } else if (havingCondition.Evaluate(value).Equals(MatchState.True)) {
              AddOutputRow(value,++number,true);
            }
          }
        }
        return finished || GetChildren2().CountItems() > 0;
      } finally {
        // Only the flushed keys are removed while more input is pending. Once finished, null is
        // passed, which leaves the whole map to RemoveKeys.
        valueMap.RemoveKeys((!finished) ? flushedKeys : null);
      }
    }
    private void ApplyGroupedExpressions() {
      if (groupedExpressions == null) { return; }
      ItemList<IRow> current = null;
      ColumnEnumerator<GroupedExpression> groupedEnumerator = groupedExpressions.CreateEnumerator();
      try {
        while (groupedEnumerator.MoveNext()) {
          GroupedExpression grouped = groupedEnumerator.Current;
          if (current == null) {
            current = GetChildren2();
          }
          ColumnEnumerator<IRow> rowEnumerator = current.CreateEnumerator();
          try {
            while (rowEnumerator.MoveNext()) {
              IRow row = rowEnumerator.Current;
              grouped.Insert(row,current.CountItems());
            }
          } finally {
            ((IDisposable)rowEnumerator).Dispose();
          }
          current = grouped.GetChildren(model.GetContext());
        }
      } finally {
        ((IDisposable)groupedEnumerator).Dispose();
      }
      if ((current != null) && (GetChildren2() != current)) {
        GetChildren2().Clear();
        GetChildren2().AddAll(current);
      }
    }
    private void ApplyGroupBy() {
      if (groupByKey == null) { return; }
      try {
        ColumnEnumerator<IRow> rowEnumerator = GetChildren2().CreateEnumerator();
        try {
          while (rowEnumerator.MoveNext()) {
            IRow row = rowEnumerator.Current;
            IJoinRowSet groupKey = (IJoinRowSet)groupByKey.Evaluate(row);
            int remaining = groupByExpressions.CountItems();
            // The trailing group-by columns are removed from each row before it is stored under
            // its group key. Replace22 keeps one row per key.
            for (int index = row.Count - 1;(index >= 0) && (remaining > 0);index--,remaining--) {
              row.RemoveAt(index);
            }
            groups.Replace22(groupKey,row);
          }
        } finally {
          ((IDisposable)rowEnumerator).Dispose();
        }
        GetChildren2().Clear();
        int number = 0;
        foreach (IRow grouped in groups.GetValues()) {
          if (this.IsLimitReached()) { break; }
          AddOutputRow(grouped,++number,false);
        }
      } finally {
        // The group map is cleared even when an exception is thrown, so the next batch starts
        // empty.
        groups.Clear();
      }
    }
    private void MarkMatched(IRow left,IRow right) {
      if (matchedRight != null) {
        int rightIndex = right.GetFirstIndex();
        if (!matchedRight.Contains(rightIndex)) {
          matchedRight.Add(rightIndex);
        }
      }
      if (matchedLeft != null) {
        int leftIndex = left.GetFirstIndex();
        if (!matchedLeft.Contains(leftIndex)) {
          matchedLeft.Add(leftIndex);
        }
        if ((unmatchedLeft != null) && unmatchedLeft.ContainsKey(leftIndex)) {
          unmatchedLeft.Remove(leftIndex);
        }
      }
    }
    private void MarkUnmatched(IRow left) {
      if (unmatchedLeft == null) { return; }
      int leftIndex = left.GetFirstIndex();
      // A left row that matched earlier, in any block, is never recorded as unmatched.
      if (matchedLeft.Contains(leftIndex)) { return; }
      unmatchedLeft.Put(leftIndex,left);
    }
    private ItemList<IRow> GetUnmatchedRight() {
      ItemList<IRow> result = new ItemList<IRow>();
      if (matchedRight == null) { return result; }
      // The buffer is detached so the inner source is read directly. It is restored in the finally
      // block even when the read fails.
      BufferedRowList buffer = rowBuffer;
      rowBuffer = null;
      try {
        ResetInner(null);
        if (buffer != null) {
          SetPageCount(1);
          CountInnerRows();
        }
        for (IRow row = this.NextInnerRow();row != null;row = this.NextInnerRow()) {
          if (matchedRight.Contains(row.GetFirstIndex())) {
            continue;
          }
          result.Add(CombineRows(null,row));
        }
        // For paged sources, the remaining pages are drained until none are pending.
        while ((buffer != null) && (this.CountInnerPending() > 0)) {
          for (IRow row = this.NextInnerRow();row != null;row = this.NextInnerRow()) {
            if (matchedRight.Contains(row.GetFirstIndex())) {
              continue;
            }
            result.Add(CombineRows(null,row));
          }
        }
      } finally {
        rowBuffer = buffer;
      }
      // Unmatched rows are produced only once per join, so the match set is released afterwards.
      matchedRight = null;
      return result;
    }
    private ItemList<IRow> GetUnmatchedLeft() {
      ItemList<IRow> result = new ItemList<IRow>();
      if (unmatchedLeft == null) { return result; }
      IEnumerator values = unmatchedLeft.Values.GetEnumerator();
      try {
        while (values.MoveNext()) {
          IRow left = (IRow)values.Current;
          result.Add(CombineRows(left,null));
        }
      } finally {
        IDisposable disposable = values as IDisposable;
        if (disposable != null) {
          disposable.Dispose();
        }
      }
      // The unmatched left rows are likewise produced only once.
      unmatchedLeft = null;
      matchedLeft = null;
      return result;
    }
    /// <summary>
    /// Returns the list of rows read by the last call.
    /// </summary>
    /// <returns>
    /// <br />A list with the rows.
    /// </returns>
    public ItemList<IRow> GetChildren2() {
      ItemList<IRow> result = rows;
      return result;
    }
    /// <summary>
    /// Returns this node as a child source.
    /// </summary>
    /// <returns>
    /// <br />A reference to the interface.
    /// </returns>
    public IChildSource GetOwner() {
      IChildSource owner = this;
      return owner;
    }
    /// <summary>
    /// Returns the number of rows read by the last call.
    /// </summary>
    /// <returns>
    /// <br />Count of rows.
    /// </returns>
    public int GetIndex() {
      int count = rows.CountItems();
      return count;
    }
    /// <summary>
    /// Prepares the join operation.
    /// </summary>
    /// <param name="documentModel">
    /// <br />[in] The context.
    /// </param>
    /// <param name="outerCount">
    /// <br />[in] The number of columns of the outer rows.
    /// </param>
    /// <param name="outerColumnInfos">
    /// <br />[in] The columns of the outer rows.
    /// </param>
    public void Initialize(IDocumentModel documentModel,int outerCount,IColumnInfo[] outerColumnInfos) {
      Check.IsTrue(outerCount >= 0);
      model = documentModel;
      outerColumns = outerColumnInfos;
      outerColumnCount = outerCount;
      // Resize must run before OpenInner, since the inner query is created from the model.
      model.Resize(limit,offset);
      OpenInner(true,null);
      Check.IsTrue(innerQuery != null);
      innerColumns = GetInnerColumns();
      innerColumnCount = innerColumns.Length;
      this.RegisterInnerColumns();
      if (nextNode != null) {
        int outerLength = outerColumns == null ? 0 : outerColumns.Length;
        int innerLength = innerColumns.Length;
        IColumnInfo[] allColumns = new IColumnInfo[outerLength + innerLength];
        for (int index = 0;index < outerLength;index++) {
          allColumns[index] = outerColumns[index];
        }
        for (int index = 0;index < innerLength;index++) {
          allColumns[outerLength + index] = innerColumns[index];
        }
        // The next node receives the outer columns followed by this node's inner columns.
        nextNode.Initialize(model,outerColumnCount + innerColumnCount,allColumns);
      }
      if (joinKind == JoinKind.Primary) {
        selectExpressions = model.GetRoots();
        selectColumnCount = model.GetNodeCount();
        havingCondition = SplitHead(model.GetLeaves(),havingExpressions);
        groupByKey = SplitHead(model.GetAllNodes(),groupByExpressions);
        ColumnEnumerator<ItemList<IExpression> > nodeGroups = model.GetNodeGroups().CreateEnumerator();
        try {
          while (nodeGroups.MoveNext()) {
            ItemList<IExpression> nodeGroup = nodeGroups.Current;
            ItemList<IExpression> arguments = new ItemList<IExpression>();
            IExpression head = SplitHead(nodeGroup,arguments);
            if (!(head is GroupedExpression)) {
              continue;
            }
            if (groupedExpressions == null) {
              groupedExpressions = new ItemList<GroupedExpression>();
            }
            groupedExpressions.Add((GroupedExpression)head);
            groupedExpressionArgs.Add(arguments);
          }
        } finally {
          ((IDisposable)nodeGroups).Dispose();
        }
        BindTableKeys(selectExpressions);
        PrepareExpressions();
        nextNodeSelected = (nextNode != null) && nextNode.IsSelected();
      } else {
        this.CreateMatchSets();
        joinPlan = model.CreateNode(table,outerColumnCount);
      }
      this.FindOnCondition();
    }
    private bool IsIndependentOrder(IExpression key) {
      if ((key == null) || !key.IsEnabled()) { return false; }
      HashSet<ExpressionNode2> siblings = new HashSet<ExpressionNode2>();
      ColumnEnumerator<ExpressionNode2> siblingEnumerator = key.GetSiblings().CreateEnumerator();
      try {
        while (siblingEnumerator.MoveNext()) {
          ExpressionNode2 sibling = siblingEnumerator.Current;
          siblings.Add(sibling);
        }
      } finally {
        ((IDisposable)siblingEnumerator).Dispose();
      }
      for (int index = 0;index < selectColumnCount;index++) {
        IExpression expression = selectExpressions.GetAt(index);
        IExpression dependent = SelectPlanBuilder.FindDependency(expression,siblings,model.GetContext());
        if (dependent != null) {
          return false;
        }
      }
      return true;
    }
    private void OpenInner(bool initial,IRow parentRow) {
      if (innerQuery != null) {
        SetVisible(false);
      }
      int mode = model.GetContext().GetPageMode();
      // Buffered reads fall back to mode 16 when the page mode does not support paging. The first
      // open for a detailed filter or a secondary path uses mode 2.
      if (IsBuffered() && !PageOps.SupportsPaging(mode)) {
        mode = 16;
      }
      bool secondary = initial && (UsesDetailedFilter() || UsesSecondaryPath());
      if (secondary) {
        mode = 2;
      }
      innerQuery = CreateState(model,table,outerColumns,parentRow,mode);
      // A query opened in secondary mode is not treated as fresh, so the next reset reopens it.
      innerFresh = innerQuery != null && (!secondary);
    }
    /// <summary>
    /// Returns the detailed joining filter built from the buffered inner rows, or null.
    /// </summary>
    /// <returns></returns>
    public string GetLabel() {
      return onCondition != null && rowBuffer != null ? rowBuffer.BuildCacheKey(model.GetContext().GetOptions().GetOffset(),model.GetContext().GetOptions().GetLabel(),model.GetContext().GetSettings().GetDialect()) : null;
    }
    /// <summary>
    /// Returns true, if the join type of the query corresponds to any join type in the list.
    /// </summary>
    /// <param name="kinds">
    /// <br />[in] List with join types.
    /// </param>
    /// <returns>
    /// <br />false if not matched, true if yes.
    /// </returns>
    public bool Apply(ItemList<JoinKind> kinds) {
      if (kinds != null) {
        ColumnEnumerator<JoinKind> kindEnumerator = kinds.CreateEnumerator();
        try {
          while (kindEnumerator.MoveNext()) {
            JoinKind kind = kindEnumerator.Current;
            if (joinKind == kind) { return true; }
          }
        } finally {
          ((IDisposable)kindEnumerator).Dispose();
        }
      }
      return false;
    }
    private bool UsesDetailedFilter() {
      if (joinKind != JoinKind.Primary) {
        return false;
      }
      if (nextNode == null) {
        return false;
      }
      QueryOptions options = model.GetContext().GetOptions();
      return options.IsDistinct() && nextNode.Apply(options.GetOrderTerms());
    }
    protected bool UsesSecondaryPath() {
      if (joinKind != JoinKind.Inner) {
        return false;
      }
      return CrossApplyRewriter.HasCrossApplyPrefix(table);
    }
    private void ApplyDetailedFilter() {
      string filter = (UsesDetailedFilter()) ? nextNode.GetLabel() : null;
      if (filter == null) { return; }
      if (ExecutionModel.tracingEnabled) {
        ExecutionModel.WriteTrace("[*] Built detailed joining filter: " + filter);
      }
      model.Rename(table,filter);
    }
    private void FindOnCondition() {
      ColumnEnumerator<IExpression> roots = model.GetRoots().CreateEnumerator();
      try {
        while (roots.MoveNext()) {
          IExpression expression = roots.Current;
          if ((expression.IsExpanded()) && (IdentifierUtil.CompareCaseInsensitive(expression.GetText(),table.GetAlias()) == 0)) {
            onCondition = expression;
            expression.SetContext(model.GetContext());
            return;
          }
        }
      } finally {
        ((IDisposable)roots).Dispose();
      }
    }
    private IExpression SplitHead(ItemList<IExpression> source,ItemList<IExpression> rest) {
      rest.Clear();
      if (source.CountItems() <= 0) { return null; }
      for (int index = 1;index < source.CountItems();index++) {
        rest.Add(source.GetAt(index));
      }
      return source.GetAt(0);
    }
    private bool IsBuffered() {
      return this.IsAsync();
    }
    private IColumnInfo[] GetInnerColumns() {
      return CreateColumns(innerQuery,model);
    }
    private void RegisterInnerColumns() {
      RegisterColumns(table,model,innerColumns);
    }
    private void BindTableKeys(ItemList<IExpression> expressions) {
      ColumnEnumerator<IExpression> expressionEnumerator = expressions.CreateEnumerator();
      try {
        while (expressionEnumerator.MoveNext()) {
          IExpression expression = expressionEnumerator.Current;
          IExpression root = expression;
          for (IExpression parent = expression.GetParent();parent != null;parent = root.GetParent()) {
            root = parent;
          }
          if (root is TableRef) {
            ((TableRef)root).SetKey(table);
          }
        }
      } finally {
        ((IDisposable)expressionEnumerator).Dispose();
      }
    }
    /// <summary>
    /// Assigns the node that is joined next.
    /// </summary>
    /// <param name="node">
    /// <br />[in] The next node.
    /// </param>
    public void SetParent(IDocumentNode2 node) {
      nextNode = node;
      statistics.SetNext(nextNode.GetSession());
    }
    /// <summary>
    /// Reads the rows of the query.
    /// </summary>
    /// <param name="reset">
    /// <br />[in] If true, the limit and offset are applied from the start.
    /// </param>
    /// <returns>
    /// <br />true if rows were read, false otherwise.
    /// </returns>
    public bool SetFlag(bool reset) {
      int toSkip = 0;
      if (reset) {
        remainingRows = int.MaxValue;
        if (limit >= 0) {
          remainingRows = limit;
          // remainingRows counts the offset rows as well, because they are produced first and only
          // removed afterwards. For example, limit 10 with offset 5 gives 15.
          if (offset > 0) {
            remainingRows += offset;
          }
        }
        if (offset > 0) {
          toSkip = offset;
        }
      }
      ItemList<IRow> result;
      try {
        // ShouldRetry returning false repeats the join with reset set to true. The base
        // implementation returns true, so it runs once.
        do {
          resetRequested = reset;
          this.OnBeforeJoin();
          result = SetChildren(null);
          reset = !ShouldRetry(result);
        } while (reset);
        // The offset is applied after the join by dropping rows from the front of the result. When
        // a whole batch is consumed by the skip, the next batch is read and skipping continues.
        while (toSkip > 0 && result != null && result.CountItems() > 0) {
          for (; toSkip > 0 && result.CountItems() > 0;toSkip--) {
            result.RemoveAt(0);
          }
          if (result.CountItems() > 0) {
            break;
          }
          SetFlag(false);
        }
      } catch (JoinAbortException) {
        return false;
      }
      return result != null && result.CountItems() > 0;
    }
    public bool IsSelected() {
      return (this.IsAsync()) && ((nextNode == null) || nextNode.IsSelected());
    }
    public bool IsActive() {
      return (joinKind == JoinKind.Inner) && ((nextNode == null) || nextNode.IsActive());
    }
    public bool SetSelected(bool first) {
      bool selected = false;
      if (nextNode != null) {
        selected = nextNode.SetSelected(first);
        if (!selected) {
          if (first) {
            return false;
          }
          // When the next node is exhausted, this node refills its own buffer and restarts the
          // next node from its first block.
          return this.IsAsync() && FillBuffer(false) && nextNode.SetSelected(true);
        }
        if (!first) {
          return true;
        }
      }
      // For a buffered join this refills the inner buffer. The first call still reports true when
      // nothing was buffered, so the first pass always runs.
      return (!this.IsAsync()) ? selected : (FillBuffer(first) ? true : first);
    }
    private bool IsAsync() {
      // A cross-apply table is never read asynchronously. Among the other tables, only non-primary
      // joins are buffered.
      if (CrossApplyRewriter.HasCrossApplyPrefix(table)) {
        return false;
      }
      return joinKind != JoinKind.Primary;
    }
    private bool FillBuffer(bool first) {
      BufferedRowList buffer = rowBuffer;
      if (buffer != null) {
        buffer.Clear();
      } else {
        buffer = new BufferedRowList(joinPlan,innerColumns,outerColumns);
      }
      rowBuffer = null;
      int pending = - 1;
      int pages = GetPageCount();
      bool paged = this.IsPaged();
      if (first) {
        ResetInner(null);
        pending = CountInnerRows();
      } else {
        // On a refill the timing is measured before the next page count is computed. ComputeRows
        // uses the time per row of the block that was just consumed.
        timer.UpdateTiming();
        pages = timer.ComputeRows();
        SetPageCount(pages);
        pending = this.CountInnerPending();
      }
      int totalPages = pages;
      timer.MarkCycle(totalPages);
      int remaining = pages;
      // Loads inner rows in blocks until the page budget is spent or the source stops filling a
      // whole block. A short block means the inner source is exhausted, so the loop ends early
      // instead of asking for more pages.
      while ((remaining > 0) && (!paged || pending > 0)) {
        int blockSize = paged ? pending : defaultBlockSize;
        buffer.SetBatchSize(buffer.GetCount() + blockSize);
        int before = buffer.GetCount();
        bool added;
        do {
          added = buffer.TryAddRow(this.NextInnerRow());
        } while (added);
        if (buffer.GetCount() - before < blockSize) {
          break;
        }
        remaining--;
        if (remaining > 0) {
          pending = CountInnerPending();
        } else if (first && buffer.GetCount() < defaultBlockSize) {
          remaining = pages;
          totalPages += pages;
          pending = CountInnerPending();
        }
      }
      timer.SetTreatedRows(totalPages);
      // The page count is set back to 1 after buffering, so any later direct read of the inner
      // query fetches a single page.
      SetPageCount(1);
      int count = buffer.GetCount();
      rowBuffer = buffer;
      timer.SetBlockSize(count);
      return count > 0;
    }
    /// <summary>
    /// Returns the read statistics of the join.
    /// </summary>
    /// <returns>
    /// <br />A reference to the statistics object.
    /// </returns>
    public ILengthReader GetSession() {
      ILengthReader result = statistics;
      return result;
    }
    /// <summary>
    /// Closes the inner query.
    /// </summary>
    /// <param name="all">
    /// <br />[in] If true, closes also the inner queries of the following nodes.
    /// </param>
    public void SetVisible(bool all) {
      this.DisposeState(innerQuery);
      innerQuery = default(TQuery);
      if (all && nextNode != null) {
        nextNode.SetVisible(all);
      }
      if (joinKind == JoinKind.Primary) {
        model.Clear();
      }
    }
    /// <summary>
    /// Returns the count of the columns produced by the select expressions.
    /// </summary>
    /// <returns>
    /// <br />The count.
    /// </returns>
    public int GetDepth() {
      int count = this.GetValues().Length;
      return count;
    }
    /// <summary>
    /// Returns the columns produced by the select expressions.
    /// </summary>
    /// <returns>
    /// <br />The list of columns.
    /// </returns>
    public IColumnInfo[] GetValues() {
      if (onColumns != null) {
        return onColumns;
      }
      ItemList<IColumnInfo> columns = new ItemList<IColumnInfo>();
      for (int position = 0,index = 0;index < selectColumnCount;index++) {
        IExpression expression = selectExpressions.GetAt(index);
        if (expression is OperandWrapper) {
          continue;
        }
        int part = 0;
        foreach (IExpression element in expression.GetPath()) {
          IColumnInfo column = element.GetRange(position,part);
          Check.IsTrue(column != null);
          columns.Add(column);
          part++;
          position++;
        }
      }
      onColumns = columns.ToArrayOf(typeof(IColumnInfo));
      return onColumns;
    }
    /// <summary>
    /// Binds the visitor to the inner query of this and the following nodes.
    /// </summary>
    /// <param name="visitor">
    /// <br />[in] The visitor.
    /// </param>
    public void Accept(IVisitor2 visitor) {
      BindFilter(innerQuery,visitor);
      if (nextNode != null) {
        nextNode.Accept(visitor);
      }
    }
    protected virtual void RegisterColumns(TableInfo rewriter,IDocumentModel context,IColumnInfo[] addedAllColumns) {
      bool derived = (rewriter.GetDerivedSource() != null);
      bool joined = (rewriter.GetJoinSource() != null);
      SyncHashtable<string,ItemList<IColumnInfo> > columnsByName = new SyncHashtable<string,ItemList<IColumnInfo> >();
      foreach (IColumnInfo column in addedAllColumns) {
        // Column keys are stored in lower case. Derived sources use the plain name, joined sources
        // use "name::table", and all others use the qualified name.
        string name = derived ? column.GetName() : (joined ? ((column.GetName()) + ("::" + column.GetTableName())) : column.GetQualifiedName());
        ItemList<IColumnInfo> named = new ItemList<IColumnInfo>();
        named.Add(column);
        columnsByName.Put(name.ToLower(),named);
      }
      ItemList<TableInfo> operands = SelectPlanBuilder.ExpandOperands(rewriter);
      context.Process(derived,joined,operands,columnsByName,addedAllColumns,outerColumnCount);
    }
    protected virtual bool AllowsPrefetch() {
      return true;
    }
    protected virtual void OnBeforeJoin() { }
    protected virtual bool ShouldRetry(ItemList<IRow> table) {
      return true;
    }
    private sealed class JoinTimer {
      private long[ ] ticks;
      private float[ ] timePerRow;
      private float[ ] timeDelta;
      private float acceleration;
      private int step;
      private int pages;
      private int blockSize;
      private int blockDelta;
      private int tableNumber;
      private int cycle;
      private float GetTimePerRow() {
        float result = timePerRow[1];
        return result;
      }
      private float GetTimeDelta() {
        float result = timeDelta[1];
        return result;
      }
      private float GetAcceleration() {
        float result = acceleration;
        return result;
      }
      public void MarkCycle(int newPages) {
        ticks[1] = System.DateTime.Now.Ticks;
        ++cycle;
        pages = newPages;
      }
      public void SetTreatedRows(int newPages) {
        pages = newPages;
      }
      public void UpdateTiming() {
        ticks[0] = ticks[1];
        ticks[1] = System.DateTime.Now.Ticks;
        timePerRow[0] = timePerRow[1];
        // Time per row is the ticks since the last cycle divided by the last block size. When the
        // block size is still 0 the divisor is 1000000, which keeps the value finite on the first
        // cycle.
        timePerRow[1] = (float)(ticks[1] - ticks[0]) / (float)((blockSize == 0 ? 1000000 : blockSize));
        timeDelta[0] = timeDelta[1];
        // The change in time per row is divided by the change in block size, with 1000000 used
        // when the size did not change. Acceleration is the difference of two such deltas, and its
        // sign is flipped when the block shrank.
        timeDelta[1] = (timePerRow[1] - timePerRow[0]) / ((blockDelta == 0 ? 1000000 : blockDelta));
        acceleration = (timeDelta[1] - timeDelta[0]) * ((blockDelta >= 0 ? 1 : -1));
      }
      public void SetBlockSize(int size) {
        blockDelta = size - (blockSize);
        blockSize = size;
      }
      public int ComputeRows() {
        int result = pages;
        float delta = GetTimeDelta();
        float accel = GetAcceleration();
        // Pages per block grow by 2 * step, which is 4 with the default step of 2, when
        // acceleration is negative, or when acceleration is positive and the delta is negative.
        // Pages shrink by step only when both acceleration and delta are positive and the current
        // count is above step. In every other case the count stays as it is.
        if (!(accel < 0.0f) && (!(accel > 0.0f) || !(delta < 0.0f))) {
          if ((accel > 0.0f) && (delta > 0.0f)) {
            if (result > step) {
              result -= step;
            }
          }
        } else {
          result += (step * 2);
        }

        if (ExecutionModel.flagX) {
          string message = String.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}",
            tableNumber,cycle,GetTimePerRow(),blockSize,result);
          Console.Out.WriteLine("Joining:" + message);
        }

        return result;
      }
      public JoinTimer() {
        ticks = new long[2];
        timePerRow = new float[2];
        timeDelta = new float[2];
        step = JoinTimer.DefaultStep;
        blockSize = 0;
        blockDelta = 0;
        tableNumber = ++(JoinOperator<TQuery>.tableCounter);
      }
      private const int DefaultStep = 2;
    }
    private sealed class JoinStatistics : ILengthReader {
      private ILengthReader next;
      private string tableName;
      private int rowCount;
      private long elapsed;
      private int readCount;
      private int bufferedReadCount;
      private bool finished;
      public JoinStatistics(TableInfo table) {
        tableName = table.GetName().ToLower();
      }
      private void Finish() {
        RecordRow(null);
      }
      /// <summary>
      /// A statistics query for another table is passed to the next node, and -1 is returned when
      /// there is none.
      /// </summary>
      public int GetIntLength(string name) {
        if (!IdentifierUtil.NamesEqual(name,tableName)) {
          return (next == null) ? - 1 : next.GetIntLength(name);
        }
        Finish();
        return rowCount;
      }
      public long GetLongLength(string name) {
        if (!IdentifierUtil.NamesEqual(name,tableName)) {
          return (next == null) ? - 1L : next.GetLongLength(name);
        }
        Finish();
        return elapsed;
      }
      public int GetShortLength(string name) {
        if (!IdentifierUtil.NamesEqual(name,tableName)) {
          return (next == null) ? - 1 : next.GetShortLength(name);
        }
        Finish();
        return readCount;
      }
      public int GetByteLength(string name) {
        if (!IdentifierUtil.NamesEqual(name,tableName)) {
          return (next == null) ? - 1 : next.GetByteLength(name);
        }
        Finish();
        return bufferedReadCount;
      }
      public void SetNext(ILengthReader reader) {
        next = reader;
      }
      public void RecordRead(bool buffered) {
        // The start timestamp is taken on the first direct read. RecordRow(null) later replaces it
        // with the elapsed time, and that happens only once.
        if (readCount == 0) {
          elapsed = ByteCopy.GetTimestamp();
        }
        if (buffered) {
          bufferedReadCount++;
        } else {
          readCount++;
        }
      }
      public void RecordRow(IRow row) {
        if (row != null) {
          rowCount++;
        } else if (!finished) {
          elapsed = ByteCopy.GetTimestamp() - elapsed;
          finished = true;
        }
      }
    }
    private static int tableCounter;
  }
}

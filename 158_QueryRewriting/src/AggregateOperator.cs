/*
 * Computes a window aggregate over buffered input rows. Bind moves the partition and order
 * specifications out of the operands, and TryBind may then adopt a row store or sort index that
 * another operator already filled under the same name. Fill runs once per input row: it groups the
 * row by partition key and adds it to the sorted index. Finish then either evaluates whole groups,
 * or walks the index through ProcessRows, where the nested BoundaryTracker keeps frame slots and
 * writes each row's result at GetUpperBound(). Reset clears any store, index or buffer that is
 * left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QueryRewriting;
using EvdeFen.Postgres;
using jgS.iu;
using EvdeFen.Sql;
using System.Linq;
namespace QueryRewriting {
  internal sealed class AggregateOperator : ExecutionContext, IValueScope, IFieldSet, IValueHolder {
    /// <summary>
    /// These are sentinels, compared by reference. A store or index table entry that holds one
    /// marks a name that is registered but not yet filled, so TryBind refuses it and Fill builds
    /// its own.
    /// </summary>
    internal static IRecordCollection EmptyRowStore = new NullKeyMap(null);
    internal static IKeyedCollection<IValueList, IRowList2> EmptyIndexMap = new KeyedSortedMap<IValueList, IRowList2>(null);
    /// <summary>
    /// Partition groups keyed by partition value. Each entry is the group's first row, and Fill
    /// uses that row's capacity as the group's row count.
    /// </summary>
    private IRecordCollection rowStore;
    private IFieldSet partitionSpec;
    /// <summary>
    /// Sorted index from order key to row. Fill fills it and Finish walks it in key order.
    /// </summary>
    private IKeyedCollection<IValueList, IRowList2> indexMap;
    private IFieldSet orderSpec;
    /// <summary>
    /// First row of the whole input when there is neither a partition nor an order; every later row
    /// copies its result from it.
    /// </summary>
    private IRowList2 firstRow;
    private IRowList2 currentRow;
    /// <summary>
    /// Column where this operator's key value sits in currentRow; its operand values follow from
    /// offset + 1.
    /// </summary>
    private int offset;
    private int currentIndex;
    /// <summary>
    /// The following fields hold state from the latest SetCurrent, exposed through GetMaxRows,
    /// IsDescending and GetTotalCount.
    /// </summary>
    private int rowOrder;
    private bool groupStart;
    private int groupOffset;
    private int groupSize;
    private string indexName = "";
    private string storeName = "";
    private IIdentityStore buffer;
    private LookupTable<string, object> options;
    private BoundaryTracker boundaries;
    private bool functionResolved;
    /// <summary>
    /// With no arguments, a ColumnBinding operand is supplied in place of null. Routines marked to
    /// ignore nulls get an options table that carries the ignore_nulls flag.
    /// </summary>
    public AggregateOperator(RoutineReference routine, ResultPair frame, IFieldSet source) : base(routine, source) {
      boundaries = new BoundaryTracker(frame, this);
      functionResolved = routine.GetName().i() != null && !routine.GetName().i().G();
      bool hasArguments = routine.GetArguments() != null && routine.GetArguments().j() != 0;
      if (!hasArguments) {
        ReplaceOperand(null, new ColumnBinding(RowMatch.E(), (IFieldSet)this, ""));
      }
      bool ignoreNulls = routine is IgnorableRoutineReference && ((IgnorableRoutineReference)routine).IsIgnore();
      if (ignoreNulls) {
        options = new LookupTable<string, object>();
        options.j("ignore_nulls", true);
      }
    }
    /// <summary>
    /// The same six names that get their own processors in CreateRowOperator. They are stored
    /// upper-cased so IsPassThrough can match them regardless of case.
    /// </summary>
    private static readonly HashSet<string> PassThroughFunctions = new HashSet<string>();
    static AggregateOperator() {
      PassThroughFunctions.Add(FunctionNames.T.ToUpper());
      PassThroughFunctions.Add(FunctionNames.f.ToUpper());
      PassThroughFunctions.Add(FunctionNames.X.ToUpper());
      PassThroughFunctions.Add(FunctionNames.a.ToUpper());
      PassThroughFunctions.Add(FunctionNames.K.ToUpper());
      PassThroughFunctions.Add(FunctionNames.Y.ToUpper());
    }
    /// <summary>
    /// Replaces one value in place: removing and then inserting at the same index keeps the row's
    /// length and the positions of the other columns.
    /// </summary>
    private static void ReplaceAt(IRowList2 row, int index, IDataValue value) {
      row.RemoveAt(index);
      row.Insert(index, value);
    }
    /// <summary>
    /// Stores the frame row, its order comparison, the new-group flag and the group's offset and
    /// size, then calls JT(null). GetRowKey(null) and GetRowKeys(null) read currentRow, which is
    /// set here before that call.
    /// </summary>
    private void SetCurrent(IRowList2 row, IRowList2 source, int order, bool isGroupStart, int start, int size) {
      pH(source, false);
      currentRow = row;
      rowOrder = order;
      groupStart = isGroupStart;
      groupOffset = start;
      groupSize = size;
      JT(null);
    }
    /// <summary>
    /// Builds a list with this operator at index 0, followed by every child that is neither a
    /// partition nor an order specification, all ahead of what the list already held. For example,
    /// a list [A] with children c1 and c2 becomes [this, c1, c2, A].
    /// </summary>
    public ValueList<IFieldSet> CollectRows(ValueList<IFieldSet> list) {
      if (list == null) {
        list = new ValueList<IFieldSet>();
      }
      list.Insert(0, this);
      int position = 1;
      using (Enumerator2<IFieldValue> children = GetChildren2().M()) {
        while (children.MoveNext()) {
          IFieldSet child = (IFieldSet)children.Current;
          if (!child.IV() && !child.IT()) {
            list.Insert(position++, child);
          }
        }
      }
      return list;
    }
    public IDataValue Open(IRowList2 row, IRowList2 source, int index) {
      currentIndex = index;
      bX(index);
      pH(source, true);
      return JT(row);
    }
    /// <summary>
    /// Open sets currentIndex, and so does Finish, which holds it at 0 during processing and at
    /// GetUpperBound() afterwards.
    /// </summary>
    protected override int GetCurrentIndex() {
      return currentIndex;
    }
    /// <summary>
    /// Picks a specialised processor by function name, for the same six names as
    /// PassThroughFunctions; any other function uses the base processor. X and a share
    /// DirectionalProcessor and differ only in its last argument.
    /// </summary>
    protected override RowProcessor CreateRowOperator(IFieldValue field, IExecutionContext context) {
      ErrorInfo column = field.pa(-1, 0);
      RowProcessor processor;
      if (IdentifierUtils.C(wf(), FunctionNames.X)) {
        processor = new DirectionalProcessor(this, column, context, false);
      }
      else if (IdentifierUtils.C(wf(), FunctionNames.a)) {
        processor = new DirectionalProcessor(this, column, context, true);
      }
      else if (IdentifierUtils.C(wf(), FunctionNames.f)) {
        processor = new CountProcessor(this, column, context);
      }
      else if (IdentifierUtils.C(wf(), FunctionNames.T)) {
        processor = new TotalProcessor(this, column, context);
      }
      else if (IdentifierUtils.C(wf(), FunctionNames.K)) {
        processor = new MinProcessor(this, column, context);
      }
      else if (IdentifierUtils.C(wf(), FunctionNames.Y)) {
        processor = new MaxProcessor(this, column, context);
      }
      else {
        processor = base.CreateRowOperator(field, context);
      }
      return processor;
    }
    /// <summary>
    /// Tries to adopt a store and an index that another operator registered and filled under this
    /// operator's names. It returns true only when an order specification's index is registered and
    /// filled, and either there is no partition or the registered store is filled too. A partition
    /// without an order never binds. For example, with both specs, a filled store and an index
    /// entry still holding EmptyIndexMap, rowStore is adopted but the result is false.
    /// </summary>
    public bool TryBind(LookupTable<string, IRecordCollection> stores, LookupTable<string, IKeyedCollection<IValueList, IRowList2>> indexes) {
      bool bound = partitionSpec == null;
      if (partitionSpec != null && stores.ContainsKey(storeName)) {
        var store = stores.t(storeName);
        if (!object.ReferenceEquals(store, EmptyRowStore)) {
          if (orderSpec == null) {
            return false;
          }
          rowStore = store;
          bound = true;
        }
      }
      if (orderSpec != null && indexes.ContainsKey(indexName)) {
        var index = indexes.t(indexName);
        if (!object.ReferenceEquals(index, EmptyIndexMap)) {
          indexMap = index;
          return bound;
        }
      }
      return false;
    }
    /// <summary>
    /// Called once per input row; total is the row count passed on to SetCurrent. Without a
    /// partition or an order, every row takes the first row's result. Otherwise rows are grouped
    /// here unless a filled shared store was adopted, and indexed unless a filled shared index
    /// exists.
    /// </summary>
    public void Fill(IRowList2 row, int total, LookupTable<string, IRecordCollection> stores, LookupTable<string, IKeyedCollection<IValueList, IRowList2>> indexes) {
      if (partitionSpec == null && orderSpec == null) {
        i();
        if (firstRow == null) {
          firstRow = row;
        }
        SetCurrent(row, firstRow, 0, false, 0, total);
        ReplaceAt(row, GetUpperBound(), firstRow.RX(GetUpperBound()));
      }
      else {
        if (partitionSpec != null) {
          bool unordered = orderSpec == null;
          bool ownStore = !stores.ContainsKey(storeName) || (object)stores.t(storeName) == (object)EmptyRowStore;
          // Grouping runs when there is no order, or when this operator builds the store itself
          // rather than reusing a filled shared one.
          if (unordered || ownStore) {
            i();
            IRowList key = (IRowList)partitionSpec.Evaluate(row);
            key.Je(true);
            IRowList2 group = rowStore.TryGet(key);
            if (group == null) {
              // The first row of a partition becomes its group entry, and its capacity, reset to 0
              // here, counts the group's rows. For example, three rows of one partition leave it
              // at 3, which ProcessRows later reads as the group length.
              row.SetCapacity(0);
              rowStore.AddIfAbsent(key, (IRowCollection)row);
              if (unordered) {
                SetCurrent(row, row, 0, true, 0, total);
              }
              group = row;
            }
            else if (unordered) {
              // Later rows of an unordered partition take the group's current result from its
              // first row.
              SetCurrent(row, group, 0, false, 0, total);
              ReplaceAt(row, GetUpperBound(), group.RX(GetUpperBound()));
            }
            group.SetCapacity(group.GetCapacity() + 1);
          }
        }
        // Rows are indexed only when no filled index is registered under indexName.
        if (orderSpec != null && (!indexes.ContainsKey(indexName) || object.ReferenceEquals(indexes.t(indexName), EmptyIndexMap))) {
          var sortKey = (IValueList)orderSpec.Evaluate(row);
          sortKey.Je(false);
          indexMap.Put222(sortKey, row);
        }
      }
    }
    /// <summary>
    /// Publishes the store and the index under their names when those names are registered, so a
    /// later TryBind by another operator finds them filled. Without an order, the groups (or the
    /// single first row) are evaluated and null is returned. With an order, ProcessRows walks the
    /// index into a new buffer that passes to the caller; the field is cleared so Reset does not
    /// release it.
    /// </summary>
    public IIdentityStore Finish(IExecutionContext context, int limit, LookupTable<string, IRecordCollection> stores, LookupTable<string, IKeyedCollection<IValueList, IRowList2>> indexes) {
      i();
      bool sharedStore = stores.ContainsKey(storeName);
      if (sharedStore) {
        stores.j(storeName, rowStore);
      }
      if (orderSpec == null) {
        if (partitionSpec == null) {
          Evaluate(firstRow);
          return null;
        }
        foreach (IRowCollection group in rowStore.fn()) {
          Evaluate(group);
        }
        // A store that was not published for sharing is emptied once its groups are evaluated.
        if (!sharedStore) {
          rowStore.Clear();
        }
        return null;
      }
      bool sharedIndex = indexes.ContainsKey(indexName);
      if (sharedIndex) {
        indexes.j(indexName, indexMap);
      }
      currentIndex = 0;
      buffer = new ResultBuffer(context.CreateBufferedRowSet());
      // The walk is direct when base.j() is false. Otherwise it runs in two passes and records
      // every key comparison in a list for the replay.
      ProcessRows(!base.j(), true, indexMap.GetKeys(), indexMap.GetValues(), buffer, 0, indexMap.GetKeys().Count, base.j() ? new ValueList<int>() : null, partitionSpec, context, limit);
      currentIndex = GetUpperBound();
      buffer.yV(indexMap.GetValues(), limit);
      if (!sharedIndex) {
        indexMap.Clear();
      }
      IIdentityStore result = buffer;
      buffer = null;
      return result;
    }
    /// <summary>
    /// Walks rows in index order, paired with their sort keys when keys is given. In direct mode
    /// each row advances the frame tracker and receives its result. Otherwise rows are held per
    /// partition in pending and replayed through a direct call when the partition ends; in that
    /// call keys is null and orders supplies the comparisons saved by the first pass. The loop
    /// stops when either enumerator ends, or once a partition change finds target already holding
    /// limit rows.
    /// </summary>
    private void ProcessRows(bool direct, bool record, ICollection<IValueList> keys, ICollection<IRowList2> rows, IIdentityStore target, int start, int size, ValueList<int> orders, IFieldSet partition, IExecutionContext context, int limit) {
      IRowList2 currentGroup = null;
      IValueList previousKey = null;
      int groupLength = size;
      int groupStartOffset = start;
      ResultBuffer pending = direct ? null : new ResultBuffer(context.CreateBufferedRowSet());
      try {
        IEnumerator<IValueList> keyEnumerator = keys != null ? keys.GetEnumerator() : null;
        int position = 0;
        bool newGroup = true;
        bool limitReached = false;
        IEnumerator<IRowList2> rowEnumerator = rows.GetEnumerator();
        while (rowEnumerator.MoveNext() && (keyEnumerator == null || keyEnumerator.MoveNext()) && !limitReached) {
          IRowList2 row = rowEnumerator.Current;
          // Copies the row's value at GetUpperBound() into the tracker, so new frame slots start
          // from it.
          boundaries.CaptureRow(row, GetUpperBound());
          if (record) {
            target.cl(row);
          }
          int order;
          if (keyEnumerator != null) {
            IValueList key = keyEnumerator.Current;
            // A key equal to the previous one gives order 0 and leaves previousKey unchanged, so a
            // run of peers is compared against its first key. For the first row, or when the frame
            // kind is Rows, every row counts as distinct with order 1.
            if (previousKey != null && !boundaries.IsNoLimit()) {
              key.Je(true);
              try {
                order = key.nO(previousKey, context);
                if (order != 0) {
                  previousKey = key;
                }
              }
              finally {
                key.Je(false);
              }
            }
            else {
              previousKey = key;
              order = 1;
            }
            if (orders != null) {
              orders.Add(order);
            }
          }
          else {
            // During a replay the comparisons come from the list filled by the first pass, indexed
            // there by the partition's offset plus the position.
            order = orders.RX(start + position);
          }
          // Only a row whose key differs from the previous one can start a new partition or
          // advance the frame; peers share the frame position of the row before them.
          if (order != 0) {
            if (partition != null) {
              IRowList partitionKey = (IRowList)partition.Evaluate(row);
              partitionKey.Je(true);
              IRowList2 group = rowStore.TryGet(partitionKey);
              // At a new partition, two-pass mode replays the rows held so far as one group, and
              // groupStartOffset moves past them, for example from 0 to 3 after a partition of
              // three rows. groupLength then becomes the new group's row count as counted by Fill.
              if ((object)group != (object)currentGroup) {
                if (!direct && pending.mI() > 0) {
                  ProcessRows(true, false, null, pending.mb(), pending, groupStartOffset, pending.mI(), orders, null, context, int.MaxValue);
                  pending.mJ();
                  groupStartOffset += groupLength;
                }
                newGroup = true;
                limitReached = target.mI() >= limit;
                currentGroup = group;
                groupLength = group.GetCapacity();
              }
            }
            if (direct) {
              boundaries.Advance(newGroup, groupLength);
            }
          }
          if (!direct) {
            pending.aH(row);
          }
          else {
            // Each frame slot is updated with this row as the current row.
            using (Enumerator2<IRowList2> frameRows = boundaries.GetRows().M()) {
              while (frameRows.MoveNext()) {
                SetCurrent(row, frameRows.Current, order, newGroup, groupStartOffset, groupLength);
              }
            }
            // The tracker stores a result in the row now, or later once enough following rows have
            // been seen.
            boundaries.AddGroupRow(row);
            newGroup = false;
          }
          position++;
        }
        // At the end, direct mode writes results to rows still waiting for following rows, and
        // two-pass mode replays the last partition.
        if (direct) {
          boundaries.FlushPending();
        }
        else {
          ProcessRows(true, false, null, pending.mb(), pending, groupStartOffset, pending.mI(), orders, null, context, int.MaxValue);
        }
      }
      finally {
        if (pending != null) {
          // The temporary buffer is released even when processing throws.
          pending.ap();
        }
      }
    }
    /// <summary>
    /// True for the six functions with their own processors, or when the frame is anything other
    /// than the forms IsUnbounded accepts.
    /// </summary>
    public bool IsPassThrough() {
      return PassThroughFunctions.Contains(wf().ToUpper()) || !boundaries.IsUnbounded();
    }
    public string GetStoreName() {
      return storeName;
    }
    public string GetIndexName() {
      return indexName;
    }
    /// <summary>
    /// Releases a buffer the operator still owns, and empties the store and the index. Finish
    /// clears the buffer field after handing the buffer out, so a returned buffer is not released
    /// here.
    /// </summary>
    public void Reset() {
      if (buffer != null) {
        buffer.ap();
        buffer = null;
      }
      if (rowStore != null) {
        rowStore.Clear();
      }
      if (indexMap != null) {
        indexMap.Clear();
      }
    }
    public override ValueList<IFieldValue> GetChildren2() {
      return base.GetChildren2();
    }
    /// <summary>
    /// Moves the partition and order specifications out of the operands into their own fields,
    /// creating a fresh store or index for each and taking the sharing name from a WindowSortSpec.
    /// The walk runs over a copy, so the ReplaceOperand calls do not alter the list being
    /// enumerated. Other operands stay in place.
    /// </summary>
    public override void Bind(IExecutionContext context) {
      base.Bind(context);
      ValueList<IFieldValue> operands = G();
      if (operands != null) {
        var copy = new ValueList<IFieldValue>();
        copy.N((ICollection<IFieldValue>)operands);
        using (Enumerator2<IFieldValue> items = copy.M()) {
          while (items.MoveNext()) {
            IFieldValue item = items.Current;
            if (item.IT()) {
              rowStore = new NullKeyMap(context);
              partitionSpec = (IFieldSet)item;
              if (item is WindowSortSpec) {
                storeName = ((WindowSortSpec)item).GetSignature();
              }
            }
            else if (item.IV()) {
              indexMap = new IndexStore<IValueList, IRowList2>(context);
              orderSpec = (IFieldSet)item;
              if (item is WindowSortSpec) {
                indexName = ((WindowSortSpec)item).BuildKeyString();
              }
            }
            else {
              continue;
            }
            ReplaceOperand(item, null);
          }
        }
      }
      if (boundaries.HasBounds() && !functionResolved) {
        RowProcessor.M(wf());
      }
      A(partitionSpec, orderSpec, boundaries.HasBounds());
      N();
    }
    /// <summary>
    /// With a null row, the operand values come from currentRow, one per operand, starting after
    /// the key column. For example, with offset 4 and two operands they are columns 5 and 6.
    /// Returns null when there are no operands.
    /// </summary>
    protected override ValueList<IDataValue> GetRowKeys(IRowList2 row) {
      if (row != null) {
        return base.GetRowKeys(row);
      }
      ValueList<IDataValue> keys = null;
      if (G() != null) {
        keys = new ValueList<IDataValue>();
        int column = offset + 1;
        for (int index = 0; index < G().lK(); index++) {
          keys.Add(currentRow.RX(column));
          column++;
        }
      }
      return keys;
    }
    /// <summary>
    /// A null row means the key is read from currentRow at offset.
    /// </summary>
    protected override IDataValue GetRowKey(IRowList2 row) {
      IDataValue key = row == null ? currentRow.RX(offset) : base.GetRowKey(row);
      return key;
    }
    /// <summary>
    /// Returns the order comparison stored by the latest SetCurrent: nonzero when the row's sort
    /// key differed from the previous one, and 0 for a peer or for unordered input.
    /// </summary>
    public int GetMaxRows() {
      return rowOrder;
    }
    /// <summary>
    /// Returns the new-group flag stored by the latest SetCurrent.
    /// </summary>
    public bool IsDescending() {
      return groupStart;
    }
    /// <summary>
    /// Returns the group size stored by the latest SetCurrent: the Fill total for unordered input,
    /// or the partition's row count during ordered processing.
    /// </summary>
    public int GetTotalCount() {
      return groupSize;
    }
    public void SetOffset(int value) {
      offset = value;
    }
    public override bool IsOrdered() {
      return false;
    }
    public override bool IsGrouped() {
      return false;
    }
    public override bool SupportsBatching() {
      return true;
    }
    public LookupTable<string, object> GetOptions() {
      return options;
    }
    /// <summary>
    /// Tracks one frame per group during ordered processing. It keeps a rotating list of slot rows,
    /// each with an accumulator in column 0, and queues rows whose result must wait for following
    /// rows. Advance runs for each distinct sort key, AddGroupRow for every row, and FlushPending
    /// at the end of each group.
    /// </summary>
    private sealed class BoundaryTracker {
      private readonly ExecutionContext owner;
      /// <summary>
      /// True when the frame's key equals NullKind.Rows. Every row then counts as distinct, and
      /// FlushPending does not shrink the group.
      /// </summary>
      private bool noLimit;
      /// <summary>
      /// The upper limit 1073741822 also stands for an unbounded side, so preceding + following + 1
      /// stays within int: 2 × 1073741822 + 1 = 2147483645.
      /// </summary>
      private static string BoundaryErrorMessage = "Boundary value should be a positive number of the integer type in the range 1-" + (1073741822);
      private BoundaryTerm lowerBound;
      private BoundaryTerm upperBound;
      private readonly IRowList2 currentValue;
      private int valueIndex;
      private int windowEnd;
      private int slotCount;
      private int groupLength;
      private readonly ValueList<IRowList2> rows = new ValueList<IRowList2>();
      private int preceding = 1073741823;
      private int following = 0;
      private int followingInGroup = 0;
      private int precedingInGroup = 0;
      private int position = -1;
      private int frameSize = 1073741823;
      private bool startBatch = true;
      private readonly BatchQueue batches = new BatchQueue();
      /// <summary>
      /// FIFO of peer rows that share one frame position; Take returns null once the queue is
      /// empty.
      /// </summary>
      private sealed class RowBatch {
        internal void Add(IRowList2 row) {
          queue.Enqueue(row);
        }
        internal IRowList2 Take() {
          IRowList2 row = queue.Count > 0 ? queue.Dequeue() : null;
          return row;
        }
        private System.Collections.Generic.Queue<IRowList2> queue = new System.Collections.Generic.Queue<IRowList2>();
      }
      /// <summary>
      /// Queue of batches, oldest first, that also remembers the latest batch started so peer rows
      /// can join it.
      /// </summary>
      private sealed class BatchQueue : System.Collections.Generic.Queue<RowBatch> {
        private RowBatch current;
        internal RowBatch StartBatch() {
          current = new RowBatch();
          Enqueue(current);
          return current;
        }
        internal RowBatch Current() {
          return current;
        }
        internal RowBatch TakeBatch() {
          return Dequeue();
        }
        internal bool IsEmpty() {
          return Count == 0;
        }
      }
      /// <summary>
      /// Without a frame, both bounds stay null, and InitializeBounds then reads them as unbounded
      /// preceding through current row.
      /// </summary>
      internal BoundaryTracker(ResultPair frame, ExecutionContext owner) {
        if (frame != null) {
          noLimit = frame.GetKey().Equals(NullKind.Rows);
          lowerBound = frame.GetLower();
          upperBound = frame.GetUpper();
        }
        this.owner = owner;
        valueIndex = 0;
        currentValue = new ExpressionList(0);
        InitializeBounds();
      }
      private Exception CreateBoundaryError() {
        return ExceptionFactory.r(new ErrorRecord(ErrorCode.InvalidValue, BoundaryErrorMessage));
      }
      /// <summary>
      /// Accepts only a RowMatch. A literal must have P() equal to 11 and an int value; any other
      /// node is read through GetSqlValue. The result must lie in 1..1073741822, or the boundary
      /// error is thrown.
      /// </summary>
      private int ParseBoundary(SchemaNode node) {
        if (!(node is RowMatch)) {
          throw CreateBoundaryError();
        }
        var literal = (RowMatch)node;
        int value;
        if (literal.C()) {
          if (literal.P() != 11) {
            throw CreateBoundaryError();
          }
          object raw = literal.F();
          if (!(raw is int)) {
            throw CreateBoundaryError();
          }
          value = (int)raw;
        }
        else {
          LiteralValue sqlValue = node.GetSqlValue();
          if (sqlValue == null) {
            throw CreateBoundaryError();
          }
          value = sqlValue.N(-1);
        }
        if (value <= 0 || value > 1073741822) {
          throw CreateBoundaryError();
        }
        return value;
      }
      /// <summary>
      /// Unbounded preceding or following maps to 1073741822, and CURRENT ROW maps to 0. For
      /// example, 2 PRECEDING AND 1 FOLLOWING gives preceding 2, following 1 and frameSize 4.
      /// </summary>
      private void InitializeBounds() {
        preceding = lowerBound == null || lowerBound.wd().Equals(BoundaryKind.UnboundedPreceding) ? 1073741822 : lowerBound.wd().Equals(BoundaryKind.CurrentRow) ? 0 : ParseBoundary(lowerBound.wO());
        following = upperBound == null || upperBound.wd().Equals(BoundaryKind.CurrentRow) ? 0 : upperBound.wd().Equals(BoundaryKind.UnboundedFollowing) ? 1073741822 : ParseBoundary(upperBound.wO());
        frameSize = preceding + following + 1;
        groupLength = frameSize;
        windowEnd = groupLength;
      }
      /// <summary>
      /// Clamps the frame to a group of length rows. For example, with 3 rows and a frame of 2
      /// preceding and 1 following, followingInGroup is 1, precedingInGroup is 2, windowEnd is 4
      /// and slotCount is min(4, 3) = 3.
      /// </summary>
      private void Resize(int length) {
        groupLength = length;
        followingInGroup = System.Math.Min(groupLength, following);
        precedingInGroup = System.Math.Min(groupLength, preceding);
        windowEnd = followingInGroup + precedingInGroup + 1;
        slotCount = System.Math.Min(frameSize, groupLength);
      }
      /// <summary>
      /// Results still waiting from the previous group are written before its slots are discarded.
      /// </summary>
      private void ResetGroup(int length) {
        FlushPending();
        position = -1;
        Resize(length);
        rows.Clear();
      }
      /// <summary>
      /// Equivalent to precedingInGroup &gt;= groupLength, meaning the preceding part covers the
      /// whole group. For 3 rows with unbounded preceding through current row, windowEnd 4 is more
      /// than 3 + 0.
      /// </summary>
      private bool IsFilling() {
        return windowEnd > groupLength + followingInGroup;
      }
      /// <summary>
      /// Outside filling, the slots rotate. With windowEnd 4 and slotCount 4, position 5 gives
      /// first slot (5 − 4 + 1) % 4 = 2 and last slot (5 − 4) % 4 = 1. Before position 4 the last
      /// slot is −1, which matches no index.
      /// </summary>
      private int GetFirstSlot() {
        return IsFilling() ? 0 : System.Math.Max(0, position - windowEnd + 1) % slotCount;
      }
      private int GetLastSlot() {
        return IsFilling() ? -1 : System.Math.Max(-1, position - windowEnd) % slotCount;
      }
      public bool IsNoLimit() {
        return noLimit;
      }
      public bool HasBounds() {
        return lowerBound != null || upperBound != null;
      }
      /// <summary>
      /// Keeps only the row's value at index, in a row sized like the source, as the template that
      /// Advance clones for new slots.
      /// </summary>
      public void CaptureRow(IRowList2 row, int index) {
        currentValue.Clear();
        currentValue.SetCapacity(row.GetCapacity());
        currentValue.Add(row.RX(index));
      }
      /// <summary>
      /// Starts a new batch for AddGroupRow, then grows the slot list until it has more than
      /// max(first, needed) entries, where needed is min(position, followingInGroup +
      /// precedingInGroup) once filling is over. At a group's first position every slot gets wS();
      /// after that, only the last slot does.
      /// </summary>
      public void Advance(bool isNewGroup, int length) {
        if (isNewGroup) {
          ResetGroup(length);
        }
        position++;
        startBatch = true;
        int needed = position > 0 && !IsFilling() ? System.Math.Min(position, followingInGroup + precedingInGroup) : 0;
        int first = GetFirstSlot();
        int last = GetLastSlot();
        while (System.Math.Max(first, needed) >= rows.lK()) {
          rows.Add(currentValue.Clone());
        }
        for (int index = 0; index < rows.lK(); index++) {
          IRowList2 frameRow = rows.RX(index);
          var accumulator = (IRowWriter)frameRow.RX(valueIndex);
          if (owner.Y()) {
            accumulator = accumulator.wf();
            owner.Evaluate(frameRow);
          }
          if (position == 0 || index == last) {
            accumulator.wS();
          }
          ReplaceAt(frameRow, valueIndex, accumulator);
        }
      }
      /// <summary>
      /// The first slot's accumulator supplies the result for rows that are complete.
      /// </summary>
      private IRowWriter GetAccumulator() {
        IRowList2 frameRow = rows.RX(GetFirstSlot());
        var accumulator = (IRowWriter)frameRow.RX(valueIndex);
        if (!owner.Y()) {
          accumulator = accumulator.wf();
        }
        return accumulator;
      }
      /// <summary>
      /// With no following rows, the result is written at once. Otherwise the first row at each
      /// position opens a batch and peer rows join it. Once `following` batches are already queued,
      /// the oldest batch is taken and its rows get the current accumulator. For example, with
      /// following 1, the first key's rows wait and are written when the second key's first row
      /// arrives.
      /// </summary>
      public void AddGroupRow(IRowList2 row) {
        IRowWriter accumulator = GetAccumulator();
        if (following <= 0) {
          ReplaceAt(row, owner.GetUpperBound(), accumulator);
          return;
        }
        bool waiting;
        RowBatch batch;
        if (startBatch) {
          startBatch = false;
          waiting = batches.Count < following;
          batch = batches.StartBatch();
        }
        else {
          waiting = true;
          batch = batches.Current();
        }
        batch.Add(row);
        if (waiting) {
          return;
        }
        batch = batches.TakeBatch();
        while (batch != null && (row = batch.Take()) != null) {
          ReplaceAt(row, owner.GetUpperBound(), accumulator);
        }
      }
      /// <summary>
      /// Writes results to every batch still queued at the end of the group. Unless the frame kind
      /// is Rows, the group is first shrunk to position + 1 rows. Each remaining batch then moves
      /// position on by one and takes the first slot's accumulator.
      /// </summary>
      public void FlushPending() {
        if (owner.Y()) {
          using (Enumerator2<IRowList2> pending = rows.M()) {
            while (pending.MoveNext()) {
              owner.Evaluate(pending.Current);
            }
          }
        }
        if (!batches.IsEmpty()) {
          if (!IsNoLimit()) {
            Resize(position + 1);
          }
          while (!batches.IsEmpty()) {
            position++;
            IRowWriter accumulator = GetAccumulator();
            RowBatch batch = batches.TakeBatch();
            IRowList2 row;
            while (batch != null && (row = batch.Take()) != null) {
              ReplaceAt(row, owner.GetUpperBound(), accumulator);
            }
          }
        }
      }
      /// <summary>
      /// True when there is no lower bound. Outside Rows mode, it is also true for UNBOUNDED
      /// PRECEDING up to CURRENT ROW or with no upper bound. &amp;&amp; binds tighter than ||, so
      /// noLimit does not affect the first case.
      /// </summary>
      public bool IsUnbounded() {
        return lowerBound == null || !IsNoLimit() && lowerBound.wd().Equals(BoundaryKind.UnboundedPreceding)
          && (upperBound == null || upperBound.wd().Equals(BoundaryKind.CurrentRow));
      }
      public ValueList<IRowList2> GetRows() {
        return rows;
      }
    }
  }
}

/*
 * Buffers query rows up to a capacity and reads them back, and runs a forward-only cursor over a
 * batch processor built from a chain of builders. BoundedPool keeps rows either in a plain list in
 * insertion order or, when key columns are given, in a PoolIndex sorted by key. In the index, each
 * stored key also links to its successor, so Seek can walk a key range by following links.
 * SearchableSortedList adds ceiling, higher and lower key lookups, which PoolIndex uses to splice
 * those links on insert and to find where a range starts. QueryCursor builds its processor in Open
 * and then serves rows through IsAtEnd and the value getters.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace QueryEngine {
  // Stores results so that we don't have to recompute them.
  // Rows can optionally be indexed by their key columns.

  internal class BoundedPool : ResultList<INodeList> {
    // Maximum # of entries in the pool
    private int capacity;

    // Read position when the pool has no index
    private int position = 0;

    // Index over the key columns, only created when key information is sent in
    private BoundedPool.PoolIndex index = null;

    /// <summary>
    /// A capacity of zero or below is raised to 1. Without keys, or with an empty key map, index
    /// stays null and every method falls back to the inherited list.
    /// </summary>
    public BoundedPool(int capacity, SortedMap<IRowItem, FlagState> keys) : base() {
      // The capacity is at least 1.
      this.capacity = capacity < 1 ? 1 : capacity;

      // We only create the index if key information is sent in.
      bool noKeys = keys == null || !(keys.GetKeyCount() > 0);
      if (!noKeys) {
        index = new BoundedPool.PoolIndex(keys);
      }
    }

    /// <summary>
    /// With an index, reading is positioned on the key range that matches the row. Without one, the
    /// row is ignored and reading restarts at the first stored row.
    /// </summary>
    public void Seek(INodeList row) {
      if (index != null) {
        index.Seek(row);
      }
      position = 0;
    }

    public INodeList Next() {
      INodeList result;
      if (index != null) {
        result = index.Next();
      } else if (position + 1 <= base.GetCount()) {
        int current = position;
        position = current + 1;
        result = GetAt(current);
      } else {
        result = null;
      }
      return result;
    }

    /// <summary>
    /// Returns whether there is still room after adding the row. With capacity 3, the first two
    /// calls return true and the third returns false. A null row is not stored and returns false. A
    /// false result does not block later calls from adding more rows.
    /// </summary>
    public bool Store(INodeList row) {
      bool hasRoom;
      if (row == null) {
        hasRoom = false;
      } else if (index != null) {
        index.Insert(row);
        hasRoom = index.Count < capacity;
      } else {
        Add(row);
        hasRoom = base.GetCount() < capacity;
      }
      return hasRoom;
    }

    /// <summary>
    /// With an index, Store never adds to the inherited list, so only the index count is
    /// meaningful.
    /// </summary>
    public new int GetCount() {
      int count = index != null ? index.Count : base.GetCount();
      return count;
    }

    /// <summary>
    /// Successor links are dropped before the index is emptied, and the inherited list is cleared
    /// for the unindexed case.
    /// </summary>
    public override void Clear() {
      if (index != null) {
        index.ClearLinks();
      }
      base.Clear();
    }

    private sealed class KeyComparer : IComparer<IRowList> {
      public int Compare(IRowList a, IRowList b) {
        int result = a.IndexOf(b);
        return result;
      }
    }

    /// <summary>
    /// A key row built from the key column values of one stored row, plus a link to the next key in
    /// sort order. Here Clone returns that link and AddAll replaces it.
    /// </summary>
    private sealed class RowKey : RowBuffer, IRowList, INodeList, IList<INodeItem>, ICollection<INodeItem>, IEnumerable<INodeItem>, System.Collections.IEnumerable {
      // Link to the sort successor of this key
      private IRowList next;

      public RowKey(int size) : base(size) {
      }

      /// <summary>
      /// Compares item by item with CompareValue and returns the first non-zero result. A null
      /// other sorts after everything and the same instance is equal. When all compared items
      /// match, the difference in size decides.
      /// </summary>
      public int IndexOf(IRowList other) {
        if (other == null) {
          return int.MaxValue;
        }
        if (this == other) {
          return 0;
        }
        int position = 0;
        Cursor<INodeItem> items = GetCursor();
        try {
          while (items.MoveNext()) {
            INodeItem item = items.Current;
            INodeItem otherItem = other.GetAt(position);
            int compare = item.CompareValue(otherItem);
            if (compare != 0) {
              return compare;
            }
            position++;
          }
        } finally {
          if (items != null) {
            ((IDisposable) items).Dispose();
          }
        }
        return GetSize() - other.GetSize();
      }

      public IRowList Clone() {
        IRowList result = next;
        return result;
      }

      public void AddAll(IRowList value) {
        next = value;
      }
    }

    /// <summary>
    /// Maps key rows to stored rows, with a successor chain threaded through the keys. lowKey and
    /// highKey are sentinel keys set by Seek, and current is the scan position that Next advances.
    /// </summary>
    private sealed class PoolIndex : SearchableSortedList<IRowList, INodeList> {
      private IRowList lowKey;

      private IRowList highKey;

      private IRowList current;

      private ResultList<IRowItem> keyColumns;

      private SortedMap<IRowItem, FlagState> keyMap;

      /// <summary>
      /// The column list keeps the key map's own key order, which fixes the position of each value
      /// inside every RowKey.
      /// </summary>
      public PoolIndex(SortedMap<IRowItem, FlagState> keys) : base(new BoundedPool.KeyComparer()) {
        ResultList<IRowItem> columns = new ResultList<IRowItem>();
        foreach (IRowItem column in keys.Keys) {
          columns.Add(column);
        }
        keyColumns = columns;
        keyMap = keys;
      }

      // Helper routines to speed sorting up

      private void BuildBounds(INodeList row) {
        // Both bounds get the same value per key column, taken from the first part registered for
        // that column in keyMap. A column with no parts adds null to both. The bounds differ only
        // in the size given to each RowKey.
        IRowList low = new BoundedPool.RowKey(0);
        IRowList high = new BoundedPool.RowKey(int.MaxValue);
        Cursor<IRowItem> columns = keyColumns.GetCursor();
        try {
          while (columns.MoveNext()) {
            IRowItem column = columns.Current;
            ResultList<INodeBase> parts = keyMap.Lookup(column);
            INodeItem lowValue = null;
            INodeItem highValue = null;
            Cursor<INodeBase> partCursor = parts.GetCursor();
            try {
              if (partCursor.MoveNext()) {
                INodeBase part = partCursor.Current;
                lowValue = part.GetValue(row);
                highValue = part.GetValue(row);
              }
            } finally {
              if (partCursor != null) {
                ((IDisposable) partCursor).Dispose();
              }
            }
            low.AddItem(lowValue);
            high.AddItem(highValue);
          }
        } finally {
          if (columns != null) {
            ((IDisposable) columns).Dispose();
          }
        }
        lowKey = low;
        highKey = high;
      }

      private IRowList CreateKey(INodeList row) {
        BoundedPool.RowKey key = new BoundedPool.RowKey(row.GetSize());
        Cursor<IRowItem> columns = keyColumns.GetCursor();
        try {
          while (columns.MoveNext()) {
            INodeBase column = columns.Current;
            key.AddItem(column.GetValue(row));
          }
        } finally {
          if (columns != null) {
            ((IDisposable) columns).Dispose();
          }
        }
        IRowList result = key;
        return result;
      }

      public void Insert(INodeList row) {
        IRowList key = this.CreateKey(row);
        // The new key is linked before it is added. If a smaller key exists, the new key is
        // spliced between it and that key's old successor. Otherwise it points at the next greater
        // key. With keys 10 and 30, inserting 20 makes 10 point at 20 and 20 point at 30.
        // SortedList.Add throws when an equal key is already present.
        IRowList lower = this.GetLowerKey(key);
        if (lower != null) {
          IRowList successor = lower.Clone();
          lower.AddAll(key);
          key.AddAll(successor);
        } else {
          key.AddAll(base.GetHigherKey(key));
        }
        Add(key, row);
      }

      public void Seek(INodeList row) {
        // An empty index has no key to scan, so the scan state is cleared and Next returns nothing.
        this.current = null;
        if (Count != 0) {
          BuildBounds(row);
          // The scan starts at the first stored key at or above the low bound. lowKey is only a
          // sentinel that links there, so the first Next moves onto a real key.
          IRowList first = this.GetCeilingKey(lowKey);
          lowKey.AddAll(first);
          highKey.AddAll(null);
          this.current = lowKey;
        }
      }

      /// <summary>
      /// Follows the successor link and returns that key's row while the key still sorts below
      /// highKey. Reaching the end of the chain, or a key at or above highKey, clears current, so
      /// later calls return null until the next Seek.
      /// </summary>
      public INodeList Next() {
        INodeList result;
        if (this.current == null) {
          result = null;
        } else {
          this.current = this.current.Clone();
          if (this.current == null) {
            result = null;
          } else if (this.current.IndexOf(highKey) < 0) {
            result = base[this.current];
          } else {
            this.current = null;
            result = null;
          }
        }
        return result;
      }

      public void ClearLinks() {
        IEnumerator<IRowList> keys = Keys.GetEnumerator();
        try {
          while (keys.MoveNext()) {
            IRowList key = keys.Current;
            key.AddAll(null);
          }
        } finally {
          if (keys != null) {
            keys.Dispose();
          }
        }
        Clear();
      }
    }
  }

  // A SortedList that can also find the keys next to a given key.
  internal class SearchableSortedList<TKey, TValue> : SortedList<TKey, TValue> {

    public SearchableSortedList(IComparer<TKey> comparer) : base(comparer) {
    }

    // Binary search for the index closest to the given key.
    private int FindNearestIndex(TKey key) {
      // Narrows low and high until they meet and returns low, which stays within 0 to Count - 1.
      // Callers then step one place depending on how the key found there compares. For keys 10,
      // 20, 30 and key 20, middle 1 holds 20 >= 20, so high becomes 0 and 0 is returned.
      IList<TKey> keys = Keys;
      IComparer<TKey> comparer = Comparer;
      int low = 0;
      int high = keys.Count - 1;
      while (low < high) {
        int middle = (high + low) / 2;
        if (comparer.Compare(keys[middle], key) >= 0) {
          high = middle - 1;
        } else {
          low = middle + 1;
        }
      }
      return low;
    }

    // The next key is the first on the right strictly greater than n
    public TKey GetHigherKey(TKey key) {
      if (Count == 0) {
        return default(TKey);
      }
      int position = FindNearestIndex(key);
      if (!(Comparer.Compare(Keys[position], key) > 0)) {
        position++;
      }
      return position < Count ? Keys[position] : default(TKey);
    }

    // The next key is the first on the right greater than, or equal, to n
    public TKey GetCeilingKey(TKey key) {
      if (Count == 0) {
        return default(TKey);
      }
      // In that example, 10 at index 0 is below 20, so position moves to 1 and 20 is returned. A
      // key above every stored key yields default(TKey).
      int position = FindNearestIndex(key);
      if (!(Comparer.Compare(Keys[position], key) >= 0)) {
        position++;
      }
      return position < Count ? Keys[position] : default(TKey);
    }

    // The previous key is the first on the left strictly less than n
    public TKey GetLowerKey(TKey key) {
      if (Count == 0) {
        return default(TKey);
      }
      // For key 20, index 0 holds 10, which is already smaller, so 10 is returned. When no key is
      // smaller, position drops to -1 and default(TKey) is returned.
      int position = FindNearestIndex(key);
      if (!(Comparer.Compare(Keys[position], key) < 0)) {
        position--;
      }
      return position >= 0 && position < Count ? Keys[position] : default(TKey);
    }
  }

  internal class QueryCursor : IRowSet {

    private IBatchProcessor processor;

    private ITableStore store;

    private IQueryExecutor executor;

    private ResultList<QueryParameter> parameters;

    private int fetchSize;

    private int cacheSize;

    // we use this variable to keep track of where in the results we are
    private int rowIndex = 0;

    // We start at -1, so that is the default for seek.
    public static int BeforeFirst = -1;

    private static int DefaultFetchSize = 10;

    private static int DefaultCacheSize = 10000;

    private static string FetchSizeSetting = "FETCHSIZE";

    private static string CacheSizeSetting = "OPTCACHE";

    // Reads the fetch and cache sizes from the store's settings.
    internal QueryCursor(ITableStore store, IQueryExecutor executor, ResultList<QueryParameter> parameters) : base() {
      this.store = store;
      this.executor = executor;
      this.parameters = parameters;
      fetchSize = DefaultFetchSize;
      cacheSize = DefaultCacheSize;

      // A missing setting, or one int.Parse rejects, keeps the default of 10 rows per fetch and
      // 10000 cached rows.
      string setting = this.store.GetStringSetting(FetchSizeSetting);
      if (setting != null) {
        try {
          fetchSize = int.Parse(setting);
        } catch (Exception) {
        }
      }

      setting = this.store.GetStringSetting(CacheSizeSetting);
      if (setting != null) {
        try {
          cacheSize = int.Parse(setting);
        } catch (Exception) {
        }
      }
    }

    private SingleResultWriter CreateResultWriter() {
      SingleResultWriter writer = new SingleResultWriter(store);
      return writer;
    }

    private ChainedBuilder CreateBuilder(IExecutionState state, bool isJoin) {
      ChainedBuilder builder = isJoin ? new OffsetChainBuilder(store, executor, state, fetchSize, cacheSize) : new ChainedBuilder(store, executor, state, fetchSize, cacheSize);
      return builder;
    }

    private SelectQueryBuilder CreateSelectBuilder(IQueryTarget query) {
      SelectQueryBuilder builder = new SelectQueryBuilder(store, executor, (SelectQuery) query, null);
      return builder;
    }

    private UnionQueryBuilder CreateUnionBuilder(IQueryTarget query) {
      UnionQueryBuilder builder = new UnionQueryBuilder(store, executor, (JoinQuery) query, null);
      return builder;
    }

    private object GetCurrentValue(int column) {
      // Reads the row at rowIndex, so IsAtEnd must first move rowIndex off BeforeFirst. After
      // Reset there is no processor and the value is null.
      object value = processor == null ? null : processor.GetLog().GetRows()[rowIndex].GetAt(column).GetRawValue();
      return value;
    }

    // Flushes and releases the current processor, if one exists

    private void Close() {
      if (processor != null) {
        processor.Flush();
      }
      processor = null;
    }

    // Builds the processor for the query.

    internal void Open(IQueryTarget query, ExpressionClassifier classifier) {
      // Any previous processor is replaced without being flushed; only Reset flushes.
      processor = BuildProcessor(query, parameters, classifier);
      processor.ApplyFlag(true);
    }

    protected virtual IBatchProcessor BuildProcessor(IQueryTarget query, ResultList<QueryParameter> queryParameters, ExpressionClassifier classifier) {
      SingleResultWriter writer = CreateResultWriter();
      // The query node is chained into the result writer first. The writer's state then takes the
      // parameters and is passed to the builder, and the node is chained into the builder, whose
      // result becomes the processor.
      NodeBase<ITableStore> node = CreateNode(query);
      node.Chain<IExecutionState>(writer);
      writer.GetResult().AddRows(queryParameters, classifier);
      ChainedBuilder builder = this.CreateBuilder(writer.GetResult(), query is JoinQuery);
      node.Chain<IBatchProcessor>(builder);
      IBatchProcessor result = builder.GetResult();
      rowIndex = BeforeFirst;
      return result;
    }

    private NodeBase<ITableStore> CreateNode(IQueryTarget query) {
      NodeBase<ITableStore> node = query is JoinQuery ? (NodeBase<ITableStore>) CreateUnionBuilder(query) : CreateSelectBuilder(query);
      return node;
    }

    private bool ResetPosition() {
      bool result;
      if (processor == null) {
        result = false;
      } else {
        bool hasRows = processor.GetLog().GetRows().Count > 0;
        rowIndex = BeforeFirst;
        result = hasRows;
      }
      return result;
    }

    public bool IsAtEnd() {
      bool result;
      if (processor == null) {
        result = false;
      } else {
        // While rowIndex stays inside the buffered rows, the result is true. Past the end,
        // rowIndex becomes 0 and the result comes from ApplyFlag(false); with 3 buffered rows, the
        // fourth call lands here.
        rowIndex++;
        int count = processor.GetLog().GetRows().Count;
        if (rowIndex < count) {
          result = true;
        } else {
          rowIndex = BeforeFirst + 1;
          result = processor.ApplyFlag(false);
        }
      }
      return result;
    }

    public object GetValue(int column) {
      object value = this.GetCurrentValue(column);
      return value;
    }

    public bool HasRows() {
      bool result = false;
      return result;
    }

    public ColumnInfo[] GetColumns() {
      // GetColumns, GetColumnCount, GetRowCount, MoveToIndex and Accept call the processor
      // directly, so they need Open to have run with no Reset after it.
      ColumnInfo[] columns = processor.GetFields();
      return columns;
    }

    public void Reset() {
      this.Close();
    }

    public int GetColumnCount() {
      int count = processor.GetCount();
      return count;
    }

    public bool MoveToIndex(int index) {
      bool result;
      // Only BeforeFirst is accepted; any other index returns false without moving.
      if (index == BeforeFirst) {
        processor.ApplyFlag(true);
        result = ResetPosition();
      } else {
        result = false;
      }
      return result;
    }

    public int GetRowCount() {
      int count = processor.GetItemCount();
      return count;
    }

    public object GetValueAt(int column, int type) {
      object value = this.GetCurrentValue(column);
      object result;
      // A null value or a type of -1 returns the raw value. A matching column type returns it as
      // is, except that DateTime is wrapped in DateTimeValue. Any other type goes through text: 42
      // becomes "42" and is converted using the column's size.
      if (value == null) {
        result = value;
      } else if (type == -1) {
        result = value;
      } else {
        ColumnInfo[] columns = this.GetColumns();
        if (type == columns[column].GetDataType()) {
          if (value is DateTime) {
            result = new DateTimeValue((DateTime) value);
          } else {
            result = value;
          }
        } else {
          int size = columns[column].GetSize();
          string text = Convert.ToString(value);
          result = ValueConverter.Default.ConvertValue(text, type, size);
        }
      }
      return result;
    }

    public void Accept(ICompletable completion) {
      processor.SetCompletion(completion);
    }
  }

}//namespace

/*
 * Evaluates a window function over rows fed one at a time through Apply and finished by Flush.
 * Bind pulls the PARTITION BY and ORDER BY items out of the children and creates the partition
 * table and the sorted row map, so it must run before any rows arrive. Without ORDER BY, each row
 * is accumulated on arrival into the first row or into its partition's first row. With ORDER BY,
 * Apply only sorts the rows, and Flush accumulates them through ProcessRows, which walks peer
 * groups and partitions. SetState stores the per-row state that GetIndex, IsAscending and GetOrder
 * return.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryRewriting
{
  sealed class SchemaNode : WindowFunctionNode, IRowConsumer, IValueNode, IOrderedNode {
    private PartitionTable partitions;
    private IValueNode partitionBy;
    private SortedRowMap<SortKey, Row> sortedRows;
    private IValueNode orderBy;
    private Row firstRow;
    private Row currentRow;
    /// <summary>
    /// Column in currentRow that holds this node's own value; the window item values follow from
    /// offset+1.
    /// </summary>
    private int offset;
    /// <summary>
    /// Last peer comparison result passed to SetState; a nonzero value marks the first row of a new
    /// sort-key group.
    /// </summary>
    private int comparison;
    private bool newGroup;
    private ItemList<Row> groupRows;
    private int groupStart;
    private int groupSize;
    private ContextVariableDictionary<string, object> options;
    /// <summary>
    /// Upper-cased names of the six functions that IsKeyword recognizes, filled once by the static
    /// constructor.
    /// </summary>
    private static HashSet<string> keywordFunctions;

    static SchemaNode() {
      keywordFunctions= new HashSet<string>();
      keywordFunctions.Add(FunctionNames.Lead.ToUpper());
      keywordFunctions.Add(FunctionNames.Lag.ToUpper());
      keywordFunctions.Add(FunctionNames.FirstValue.ToUpper());
      keywordFunctions.Add(FunctionNames.LastValue.ToUpper());
      keywordFunctions.Add(FunctionNames.NthValue.ToUpper());
      keywordFunctions.Add(FunctionNames.Ntile.ToUpper());
    }

    public SchemaNode(FunctionCall si, IValueNode sLMaps) : base(si, sLMaps) {
      // A call with no arguments gets a null literal node through ReplaceChild.
      if (si.GetArguments()==null||si.GetArguments().Length()==0) {
        ReplaceChild(null, new LiteralNode(Literal.Null(), this, ""));
      }
      // options stays null unless the call ignores nulls, so GetOptions can return null.
      if (si is NamedFunctionCall&&((NamedFunctionCall) si).IgnoresNulls()) {
        options= new ContextVariableDictionary<string, object>();
        options.Set("ignore_nulls", true);
      }
    }

    /// <summary>
    /// Removes and then inserts at the same index, so the value takes slot col and later slots keep
    /// their positions.
    /// </summary>
    private static void ReplaceAt(Row rows, int col, Value en) {
      rows.RemoveAt(col);
      rows.Insert(col, en);
    }

    /// <summary>
    /// Loads the arguments from expected at the result index, records the state that the getters
    /// return, then calls ComputeValue with no target row.
    /// </summary>
    private void SetState(Row row, Row expected, int device, bool newRows, ItemList<Row> newRowsEnumerator, int rowsSkipped, int rowsTaken) {
      LoadArguments(expected, GetResultIndex(), false);
      currentRow= row;
      comparison= device;
      newGroup= newRows;
      groupRows= newRowsEnumerator;
      groupStart= rowsSkipped;
      groupSize= rowsTaken;
      ComputeValue(null);
    }

    /// <summary>
    /// Puts this node at index 0 and the window items other than ORDER BY and PARTITION BY at
    /// indexes 1, 2 and so on, ahead of anything already in dest. A null dest gets a new list.
    /// </summary>
    public ItemList<IValueNode> CollectInputs(ItemList<IValueNode> dest) {
      if (dest==null) {
        dest= new ItemList<IValueNode>();
      }
      dest.Insert(0, this);
      int i= 1;
      {
        ItemEnumerator<WindowItem> items= GetRows().Iterate();
        while (items.MoveNext()) {
          WindowItem item= items.Current;
          bool skip= item.IsOrderBy()||item.IsPartitionBy();
          if (skip) {
            continue;
          }
          dest.Insert(i++, item);
        }
      }
      return dest;
    }

    /// <summary>
    /// Sets the column, loads from's arguments at col and computes the value into to.
    /// </summary>
    public Value InsertAt(Row to, Row from, int col) {
      SetColumn(col);
      LoadArguments(from, col, true);
      Value result= ComputeValue(to);
      return result;
    }

    /// <summary>
    /// FIRST_VALUE and LAST_VALUE share BoundaryValueOperator and are told apart by its last flag
    /// (false or true). LAG, LEAD, NTH_VALUE and NTILE each get their own operator, and every other
    /// name falls back to the base operator.
    /// </summary>
    protected override WindowOperator CreateOperator(WindowItem expander, ConnectionContext cc) {
      ProcedureInfo alias= expander.GetProcedureInfo(-1, 0);
      WindowOperator result;
      if (TextUtil.AreEqual(GetFunctionName(), FunctionNames.FirstValue)) {
        result= new BoundaryValueOperator(this, alias, cc, false);
      }
      else {
        if (TextUtil.AreEqual(GetFunctionName(), FunctionNames.LastValue)) {
          result= new BoundaryValueOperator(this, alias, cc, true);
        }
        else {
          if (TextUtil.AreEqual(GetFunctionName(), FunctionNames.Lag)) {
            result= new LagOperator(this, alias, cc);
          }
          else {
            if (TextUtil.AreEqual(GetFunctionName(), FunctionNames.Lead)) {
              result= new LeadOperator(this, alias, cc);
            }
            else {
              if (TextUtil.AreEqual(GetFunctionName(), FunctionNames.NthValue)) {
                result= new NthValueOperator(this, alias, cc);
              }
              else {
                if (TextUtil.AreEqual(GetFunctionName(), FunctionNames.Ntile)) {
                  result= new NtileOperator(this, alias, cc);
                }
                else {
                  result= base.CreateOperator(expander, cc);
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Without PARTITION BY or ORDER BY, the first row seen carries the accumulation for all rows,
    /// and each row receives that row's current result value. With PARTITION BY, the first row of
    /// each partition is its head, whose count ends as the partition's row count; without ORDER BY,
    /// rows accumulate into the head at once. With ORDER BY, the row is only stored under its sort
    /// key, and accumulation waits for Flush.
    /// </summary>
    public void Apply(Row row, int rowIndex) {
      if (partitionBy==null&&orderBy==null) {
        Prepare();
        if (firstRow==null) {
          firstRow= row;
        }
        SetState(row, firstRow, 0, false, null, 0, rowIndex);
        ReplaceAt(row, GetResultIndex(), firstRow.Get(GetResultIndex()));
      }
      else {
        if (partitionBy!=null) {
          bool unordered= orderBy==null;
          Prepare();
          PartitionKey key= (PartitionKey) partitionBy.Evaluate(row);
          key.SetLocked(true);
          Row partitionHead= partitions.Find(key);
          if (partitionHead==null) {
            // Count is set to 0 and then raised by the increment below, so a partition of three
            // rows leaves its head with count 3.
            row.SetCount(0);
            partitions.Put(key, row);
            if (unordered) {
              SetState(row, row, 0, true, null, 0, rowIndex);
            }
            partitionHead= row;
          }
          else {
            if (unordered) {
              SetState(row, partitionHead, 0, false, null, 0, rowIndex);
              ReplaceAt(row, GetResultIndex(), partitionHead.Get(GetResultIndex()));
            }
          }
          partitionHead.SetCount(partitionHead.GetCount()+1);
        }
        if (orderBy!=null) {
          SortKey key= (SortKey) orderBy.Evaluate(row);
          // The key is stored unlocked; ProcessRows locks it only around Compare.
          key.SetLocked(false);
          sortedRows.Add(key, row);
        }
      }
    }

    /// <summary>
    /// Without ORDER BY the accumulation is already done, so only the heads are evaluated and null
    /// is returned: firstRow alone, or each partition head, after which the partitions are cleared.
    /// With ORDER BY, the sorted rows go to ProcessRows. When no buffering is needed it accumulates
    /// directly; otherwise it first records each row's peer comparison so that rows can be replayed
    /// partition by partition.
    /// </summary>
    public ItemList<Row> Flush(ConnectionContext cc) {
      Prepare();
      if (orderBy==null) {
        if (partitionBy==null) {
          Evaluate(firstRow);
          return null;
        }
        {
          IEnumerator<DataRecord> records= partitions.Values().GetEnumerator();
          while (records.MoveNext()) {
            DataRecord record= records.Current;
            Evaluate(record);
          }
        }
        partitions.Clear();
        return null;
      }

      ItemList<Row> result= ProcessRows(!RequiresBuffering(), sortedRows.Keys(), sortedRows.Values(), new ItemList<Row>(), 0, sortedRows.Keys().Count, RequiresBuffering() ? new ItemList<int>() : null, partitionBy, cc);
      sortedRows.Clear();
      return result;
    }

    /// <summary>
    /// When keys is null, each row's comparison result with the previous key is read from results
    /// at start plus the row's index, as recorded by the buffering pass. device != 0 marks the start of a new peer
    /// group.
    /// </summary>
    private ItemList<Row> ProcessRows(bool apply, ICollection<SortKey> keys, ICollection<Row> rows, ItemList<Row> dest, int start, int size, ItemList<int> results, IValueNode partitionNode, ConnectionContext cc) {
      // groupFirst carries the running accumulation; at each peer-group start it is replaced by a
      // copy, so rows of earlier groups keep the earlier copy.
      Row previousHead= null;
      Row groupFirst= null;
      SortKey lastKey= null;
      int currentSize= size;
      int currentStart= start;
      // In buffering mode (apply false), rows wait in pending until their partition ends, and a
      // recursive apply pass then replays them.
      ItemList<Row> pending= apply ? null : new ItemList<Row>();
      IEnumerator<SortKey> keyEnumerator= keys==null ? null : keys.GetEnumerator();
      int index= 0;
      bool isNewGroup= true;
      IEnumerator<Row> rowEnumerator= rows.GetEnumerator();
      // With keys null, only rows drive the loop and the device values come from results.
      while (rowEnumerator.MoveNext()&&(keyEnumerator==null||keyEnumerator.MoveNext())) {
        Row row= rowEnumerator.Current;
        if (groupFirst==null) {
          groupFirst= row;
        }
        // The recursive replay passes pending as both rows and dest, so rows are not added twice.
        if (dest!=rows) {
          dest.Add(row);
        }
        int device;
        if (keyEnumerator!=null) {
          SortKey key= keyEnumerator.Current;
          // For example, sort keys 5, 5, 7 give device 1, then 0, then a nonzero value, so the
          // first two rows form one peer group and 7 starts another.
          if (lastKey==null) {
            lastKey= key;
            device= 1;
          }
          else {
            key.SetLocked(true);
            try {
              device= key.Compare(lastKey, cc);
              if (device!=0) {
                lastKey= key;
              }
            }
            finally {
              key.SetLocked(false);
            }
          }
          if (results!=null) {
            results.Add(device);
          }
        }
        else {
          device= results.Get(start+index);
        }
        if (device!=0) {
          if (partitionNode!=null) {
            PartitionKey partitionKey= (PartitionKey) partitionNode.Evaluate(row);
            partitionKey.SetLocked(true);
            Row head= partitions.Find(partitionKey);
            // A different head means a new partition. The pending rows of the previous partition
            // are replayed, currentStart moves past them by that partition's size, and currentSize
            // becomes the new head's count.
            if (head!=previousHead) {
              if (!apply&&pending.Size()>0) {
                ProcessRows(true, null, pending, pending, currentStart, pending.Size(), results, null, cc);
                pending.Clear();
                currentStart+= currentSize;
              }
              isNewGroup= true;
              previousHead= head;
              currentSize= head.GetCount();
            }
          }
          // The continue skips the pending.Add further down, so each row is queued only once.
          if (!apply) {
            pending.Add(row);
            index++;
            continue;
          }
          groupFirst= groupFirst.Copy();
          AccumulatorValue accumulated= ((AccumulatorValue) groupFirst.Get(GetResultIndex())).Clone();
          // With a frame, the copy is evaluated with the previous accumulator before the clone
          // replaces it.
          if (HasFrame()) {
            Evaluate(groupFirst);
          }
          // At a partition start the accumulator state is reset and device is set to 1 for
          // SetState.
          if (isNewGroup) {
            accumulated.ResetState();
            device= 1;
          }
          ReplaceAt(groupFirst, GetResultIndex(), accumulated);
        }
        if (!apply) {
          pending.Add(row);
        }
        else {
          SetState(row, groupFirst, device, isNewGroup, dest, currentStart, currentSize);
          isNewGroup= false;
          AccumulatorValue value= (AccumulatorValue) groupFirst.Get(GetResultIndex());
          // With a frame, the row shares groupFirst's accumulator object and so sees that object's
          // later state; without one, each row keeps a clone of the state at this point.
          if (!HasFrame()) {
            value= value.Clone();
          }
          ReplaceAt(row, GetResultIndex(), value);
        }
        index++;
      }
      // After the loop, the last group is evaluated, or in buffering mode the last partition's
      // pending rows are replayed.
      if (groupFirst!=null) {
        if (apply) {
          Evaluate(groupFirst);
        }
        else {
          ProcessRows(true, null, pending, pending, currentStart, pending.Size(), results, null, cc);
        }
      }
      ItemList<Row> result= dest;
      return result;
    }

    /// <summary>
    /// Matches without regard to case by upper-casing the function name against the upper-cased
    /// set.
    /// </summary>
    public bool IsKeyword() {
      bool result= keywordFunctions.Contains(GetFunctionName().ToUpper());
      return result;
    }

    public override ItemList<WindowItem> GetRows() {
      ItemList<WindowItem> result= base.GetRows();
      return result;
    }

    /// <summary>
    /// Walks a copy of the window items, so detaching items with ReplaceChild leaves the list being
    /// walked untouched. The PARTITION BY item gets a hash partition table and the ORDER BY item a
    /// tree-sorted row map; if more than one of a kind appears, the last one wins. Both are passed
    /// to Prepare before CompleteBind.
    /// </summary>
    public override void Bind(ConnectionContext cc) {
      base.Bind(cc);
      ItemList<WindowItem> items= GetWindowItems();
      if (items!=null) {
        ItemList<WindowItem> itemsCopy= new ItemList<WindowItem>();
        itemsCopy.AddAll(items);
        ItemEnumerator<WindowItem> itemEnumerator= itemsCopy.Iterate();
        while (itemEnumerator.MoveNext()) {
          WindowItem item= itemEnumerator.Current;
          if (item.IsPartitionBy()) {
            partitions= new HashPartitionTable(cc);
            partitionBy= item;
          }
          else {
            if (item.IsOrderBy()) {
              sortedRows= new TreeRowMap<SortKey, Row>(cc);
              orderBy= item;
            }
            else {
              continue;
            }
          }
          ReplaceChild(item, null);
        }
      }
      Prepare(partitionBy, orderBy);
      CompleteBind();
    }

    protected override Value ResolveNode(Row row) {
      Value result= base.ResolveNode(row);
      Value current= result;
      return current;
    }

    /// <summary>
    /// With vals null, the outputs are read from currentRow, one per window item, starting at
    /// offset+1. The result is null when the node has no window items.
    /// </summary>
    protected override ItemList<Value> CollectOutputs(Row vals) {
      ItemList<Value> outputs;
      if (vals!=null) {
        outputs= base.CollectOutputs(vals);
      }
      else {
        ItemList<Value> result= null;
        if (GetWindowItems()!=null) {
          result= new ItemList<Value>();
          int pos= offset+1;
          int i= 0;
          while (i<GetWindowItems().Size()) {
            result.Add(currentRow.Get(pos));
            ++i;
            ++pos;
          }
        }
        outputs= result;
      }
      return outputs;
    }

    /// <summary>
    /// With rows null, the value comes from currentRow at offset, as set by SetState and SetOffset.
    /// </summary>
    protected override Value ResolveOutput(Row rows) {
      Value result= rows==null ? currentRow.Get(offset) : base.ResolveOutput(rows);
      return result;
    }

    /// <summary>
    /// Returns the peer comparison result stored by SetState.
    /// </summary>
    public int GetIndex() {
      int result= comparison;
      return result;
    }

    /// <summary>
    /// Returns the new-group flag stored by SetState.
    /// </summary>
    public bool IsAscending() {
      bool result= newGroup;
      return result;
    }

    /// <summary>
    /// Returns the size stored by SetState: the partition's count in ProcessRows, or the rowIndex
    /// passed in the unordered Apply paths.
    /// </summary>
    public int GetOrder() {
      int result= groupSize;
      return result;
    }

    public void SetOffset(int col) {
      offset= col;
    }

    public override bool IsCorrelated() {
      bool result= false;
      return result;
    }

    public override bool IsRepeatable() {
      bool result= false;
      return result;
    }

    public override bool IsPreserving() {
      bool result= true;
      return result;
    }

    public ContextVariableDictionary<string, object> GetOptions() {
      ContextVariableDictionary<string, object> result= options;
      return result;
    }
  }
}

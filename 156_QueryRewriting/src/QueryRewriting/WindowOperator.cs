/*
 * Computes window aggregates over merged row lists and builds pivot columns from key/value pairs.
 * WindowOperator sorts its operands into a partition node and an order node in Enter, and gathers
 * rows per partition or per order key in ApplyMerge. ExpandMerge then walks the ordered rows
 * through ProcessRows, which drives a FrameCursor ring buffer of aggregate states and writes each
 * row's result into the row's ordinal slot. Partition and order tables can be shared between
 * operators through the dictionaries passed to CanMerge, ApplyMerge and ExpandMerge, keyed by
 * partitionKey and orderKey. OrderCompleter re-sorts rows inside runs of equal group keys,
 * DefaultRowSource collects key/value pairs into a NullableKeyMap per state, and PivotOperator
 * reads that map through PivotAggregator to emit one column per pivot name.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class WindowOperator : AggregateExpression, IMergeNode, ITreeNode, IValueHolder
    {
        /// <summary>
        /// Sentinel compared by reference in CanMerge and ApplyMerge: a shared partition table
        /// equal to it counts as absent.
        /// </summary>
        internal static ITableNode EmptyIndex;
        /// <summary>
        /// Sentinel for order tables, compared by reference the same way EmptyIndex is.
        /// </summary>
        internal static ITable<IOrderedItems, IItemList> EmptyMap;
        /// <summary>
        /// Rows keyed by partition descriptor; each stored row also keeps the partition's row count
        /// in its depth.
        /// </summary>
        private ITableNode partitionTable;
        /// <summary>
        /// Operand found visible in Enter; null when there is no partitioning.
        /// </summary>
        private ITreeNode partitionNode;
        /// <summary>
        /// Rows keyed by order key; ExpandMerge reads its keys and values in key order.
        /// </summary>
        private ITable<IOrderedItems, IItemList> orderTable;
        /// <summary>
        /// Operand found dirty in Enter; null when there is no ordering.
        /// </summary>
        private ITreeNode orderNode;
        /// <summary>
        /// With neither partition nor order, the first row seen holds the one aggregate shared by
        /// every row.
        /// </summary>
        private IItemList firstRow;
        private IItemList currentRow;
        /// <summary>
        /// Position in currentRow of the value read when evaluation runs with a null item; operands
        /// follow it directly.
        /// </summary>
        private int valueIndex;
        /// <summary>
        /// Reported through GetArgCountForWindow; ExpandMerge holds it at 0 while rows are
        /// processed.
        /// </summary>
        private int argCount;
        /// <summary>
        /// Peer comparison for the current row, 0 when its order key ties with the previous one.
        /// </summary>
        private int compareResult;
        private bool isFirstRow;
        private ResultList<IItemList> outputRows;
        private int partitionOffset;
        private int frameEnd;
        private PropertyDictionary<string, object> options;
        private FrameCursor frame;
        private bool hasOrdering;
        /// <summary>
        /// Upper-cased keys for which IsReady holds whatever the frame is.
        /// </summary>
        private static HashSet<string> rowFunctionNames;
        private string orderKey = "";
        private string partitionKey = "";

        static WindowOperator()
        {
            EmptyIndex = new NullableKeyMap(null);
            EmptyMap = new SortedMap2<IOrderedItems, IItemList>(null);
            rowFunctionNames = new HashSet<string>();
            // Names are stored upper-cased because IsReady upper-cases GetKey() before the lookup.
            rowFunctionNames.Add(FunctionNames.K.ToUpper());
            rowFunctionNames.Add(FunctionNames.x.ToUpper());
            rowFunctionNames.Add(FunctionNames.m.ToUpper());
            rowFunctionNames.Add(FunctionNames.o.ToUpper());
            rowFunctionNames.Add(FunctionNames.j.ToUpper());
            rowFunctionNames.Add(FunctionNames.P.ToUpper());
        }

        /// <summary>
        /// Builds the frame from the range clause, records whether an ordering exists, and adjusts
        /// operands and options from ctx.
        /// </summary>
        public WindowOperator(AliasedColumn ctx, QzF range, ITreeNode queryKernel) : base(ctx, queryKernel)
        {
            frame = new FrameCursor(range, this);
            hasOrdering = ctx.F().R() != null && !ctx.F().R().t();
            // When ctx.U() is null or has l() of zero, a GeneratedColumn holding a missing value
            // is swapped in as the operand.
            bool c = ctx.U() != null && ctx.U().l() != 0;
            if (!c)
            {
                Swap(null, new GeneratedColumn(VariableExpression.GetMissing(), this, ""));
            }
            // Only an AggregateWithContext whose V() is true gets an options dictionary, with
            // "ignore_nulls" set to true; otherwise GetOptions returns null.
            c = !(ctx is AggregateWithContext) || !((AggregateWithContext)ctx).V();
            if (!c)
            {
                options = new PropertyDictionary<string, object>();
                options.W("ignore_nulls", true);
            }
        }

        /// <summary>
        /// Removing and then inserting at the same index swaps one element and keeps the list
        /// length and the positions of all other items.
        /// </summary>
        private static void ReplaceItem(IItemList item, int index, IObjectHolder2 el)
        {
            item.RemoveAt(index);
            item.Insert(index, el);
        }

        /// <summary>
        /// Loads the per-row fields read back through HasNullOperand, IsFirstRow, GetFrameEnd and
        /// the null-item paths of CollectValues and EvaluateInner, then evaluates once. The fields
        /// must be set before FindItem(null), since that evaluation reads currentRow and
        /// valueIndex.
        /// </summary>
        private void SetState(IItemList sourceItem, IItemList member, int memberGroupSize, bool first, ResultList<IItemList> newMember, int columnIndex, int end)
        {
            SetFlagged(member, false);
            currentRow = sourceItem;
            compareResult = memberGroupSize;
            isFirstRow = first;
            outputRows = newMember;
            partitionOffset = columnIndex;
            frameEnd = end;
            // A null item makes EvaluateInner and CollectValues read from currentRow rather than
            // from the argument.
            FindItem(null);
        }

        public ResultList<ITreeNode> Transform(ResultList<ITreeNode> memberKernels)
        {
            bool c = memberKernels == null;
            if (c)
            {
                memberKernels = new ResultList<ITreeNode>();
            }
            // This operator always goes first; the count i keeps the kept children right behind it
            // in order.
            memberKernels.Insert(0, this);
            int i = 1;
            foreach (ILeafNode vg in GetChildren())
            {
                ITreeNode kernel = vg;
                // Children that are dirty or visible are left out; the others are inserted right
                // after this node in their original order.
                c = !kernel.IsDirty() && !kernel.IsVisible();
                if (!c)
                {
                    continue;
                }
                memberKernels.Insert(i++, kernel);
            }
            return memberKernels;
        }

        /// <summary>
        /// Records index both as the argument count and as the ordinal, flags member, and evaluates
        /// item.
        /// </summary>
        public IObjectHolder2 Choose(IItemList item, IItemList member, int index)
        {
            argCount = index;
            SetOrdinal(index);
            SetFlagged(member, true);
            IObjectHolder2 result = FindItem(item);
            return result;
        }

        protected override int GetArgCountForWindow()
        {
            return argCount;
        }

        /// <summary>
        /// Picks a dedicated WindowFunction subclass when GetKey() matches one of six names,
        /// comparing through StringUtil.NamesEqual; any other key falls back to the base class.
        /// Every branch uses the same column from node.GetRange(-1, 0).
        /// </summary>
        protected override WindowFunction CreateWindow(ILeafNode node, IWriterCursor cursor)
        {
            ColumnInfo3 column = node.GetRange(-1, 0);
            WindowFunction function;
            if (StringUtil.NamesEqual(GetKey(), FunctionNames.m))
            {
                function = new OffsetRowFunction(this, column, cursor, false);
            }
            else if (StringUtil.NamesEqual(GetKey(), FunctionNames.o))
            {
                function = new OffsetRowFunction(this, column, cursor, true);
            }
            else if (StringUtil.NamesEqual(GetKey(), FunctionNames.x))
            {
                function = new LeadRowFunction(this, column, cursor);
            }
            else if (StringUtil.NamesEqual(GetKey(), FunctionNames.K))
            {
                function = new NtileFunction(this, column, cursor);
            }
            else if (StringUtil.NamesEqual(GetKey(), FunctionNames.j))
            {
                function = new PercentRankFunction(this, column, cursor);
            }
            else if (StringUtil.NamesEqual(GetKey(), FunctionNames.P))
            {
                function = new LagFunction(this, column, cursor);
            }
            else
            {
                function = base.CreateWindow(node, cursor);
            }
            return function;
        }

        /// <summary>
        /// Adopts tables other operators have shared. It returns false whenever orderNode is null,
        /// or the order table under orderKey is missing or is EmptyMap. Given a shared order table
        /// it returns true when there is no partition node, or when a real partition table was
        /// found under partitionKey and adopted. A partition node with no shared table yields
        /// false.
        /// </summary>
        public bool CanMerge(PropertyDictionary<string, ITableNode> e, PropertyDictionary<string, ITable<IOrderedItems, IItemList>> hash)
        {
            bool result = partitionNode == null;
            bool c = partitionNode == null || !e.ContainsKey(partitionKey);
            if (!c)
            {
                ITableNode table = e.Y(partitionKey);
                c = table == EmptyIndex;
                if (!c)
                {
                    if (orderNode == null)
                    {
                        return false;
                    }
                    partitionTable = table;
                    result = true;
                }
            }
            c = orderNode == null || !hash.ContainsKey(orderKey);
            if (!c)
            {
                ITable<IOrderedItems, IItemList> ordered = hash.Y(orderKey);
                c = ordered == EmptyMap;
                if (!c)
                {
                    orderTable = ordered;
                    return result;
                }
            }
            return false;
        }

        public void ApplyMerge(IItemList rg, int spanLength, PropertyDictionary<string, ITableNode> e, PropertyDictionary<string, ITable<IOrderedItems, IItemList>> membersIdx)
        {
            // Without partitioning or ordering the whole input is one group: each row is fed into
            // firstRow's aggregate, and its ordinal slot then takes the item held in firstRow's
            // slot.
            if (partitionNode == null && orderNode == null)
            {
                Initialize();
                if (firstRow == null)
                {
                    firstRow = rg;
                }
                SetState(rg, firstRow, 0, false, null, 0, spanLength);
                ReplaceItem(rg, GetOrdinal(), firstRow.GetItemAt(GetOrdinal()));
                return;
            }
            bool c = partitionNode == null;
            if (!c)
            {
                bool c1 = orderNode == null;
                bool c2 = !e.ContainsKey(partitionKey) || e.Y(partitionKey) == EmptyIndex;
                if (c1 || c2)
                {
                    Initialize();

                    // The descriptor is set reversed before the lookup; ProcessRows sets it the
                    // same way before it looks up the same table.
                    ISortedItemList partitionDesc = (ISortedItemList)partitionNode.FindOwner(rg);
                    partitionDesc.SetReversed(true);
                    IItemList partitionRow = partitionTable.GetEntry(partitionDesc);
                    // First row of a new partition: it becomes the partition's stored row, with
                    // its depth cleared to 0 so it can count rows.
                    if (partitionRow == null)
                    {
                        rg.TrimTo(0);
                        partitionTable.PutEntry(partitionDesc, (ISortedList)rg);
                        if (c1)
                        {
                            // With no ordering the partition row is its own aggregate holder and
                            // is flagged as the first row.
                            SetState(rg, rg, 0, true, null, 0, spanLength);
                        }
                        partitionRow = rg;
                    }
                    else
                    {
                        if (c1)
                        {
                            // Later rows of an unordered partition feed the stored row's aggregate
                            // and take the item held in its ordinal slot.
                            SetState(rg, partitionRow, 0, false, null, 0, spanLength);
                            ReplaceItem(rg, GetOrdinal(), partitionRow.GetItemAt(GetOrdinal()));
                        }
                    }
                    // Raises the depth by one per row, so for a partition of 3 rows it ends at 3;
                    // ProcessRows reads this as the partition size.
                    partitionRow.TrimTo(partitionRow.GetDepth() + 1);
                }
            }

            // Rows are indexed by order key unless a real shared order table already exists under
            // orderKey.
            if (!(orderNode == null || (membersIdx.ContainsKey(orderKey) && membersIdx.Y(orderKey) != EmptyMap)))
            {
                IOrderedItems member = (IOrderedItems)orderNode.FindOwner(rg);
                // Keys are stored unreversed; ProcessRows reverses them only while comparing and
                // restores them in a finally block.
                member.SetReversed(false);
                orderTable.Replace22(member, rg);
            }
        }

        /// <summary>
        /// Emits results once all rows are merged. It publishes this operator's tables to the
        /// shared dictionaries when their keys are present. With ordering it runs ProcessRows over
        /// the order table and returns the rows, clearing the table unless it was shared. Without
        /// ordering it evaluates firstRow or each partition row and returns null.
        /// </summary>
        public ResultList<IItemList> ExpandMerge(IWriterCursor scriptWriter, int spanLength, PropertyDictionary<string, ITableNode> e, PropertyDictionary<string, ITable<IOrderedItems, IItemList>> membersIdx)
        {
            Initialize();

            bool shared = e.ContainsKey(partitionKey);
            if (shared)
            {
                e.W(partitionKey, partitionTable);
            }
            bool c = orderNode == null;
            if (!c)
            {
                bool c2 = membersIdx.ContainsKey(orderKey);
                if (c2)
                {
                    membersIdx.W(orderKey, orderTable);
                }
                argCount = 0;
                // A framed window starts ProcessRows in collecting mode with a compareResults
                // list, so each partition can be replayed once its size is known; otherwise rows
                // are processed in one pass.
                ResultList<IItemList> rows = ProcessRows(!IsFramed(), orderTable.GetKeys(), orderTable.GetValues(), new ResultList<IItemList>(), 0, orderTable.GetKeys().Count, IsFramed() ? new ResultList<int>() : null, partitionNode, scriptWriter, spanLength);
                argCount = GetOrdinal();
                // A shared order table is left intact for the operator that owns it.
                if (!c2)
                {
                    orderTable.Clear();
                }
                return rows;
            }
            else
            {
                if (partitionNode == null)
                {
                    FindOwner(firstRow);
                    return null;
                }
                // Each stored partition row holds its partition's finished aggregate and is
                // evaluated once.
                foreach (ISortedList partitionRow in partitionTable.hQ())
                {
                    FindOwner(partitionRow);
                }
                if (!shared)
                {
                    partitionTable.Clear();
                }
                return null;
            }
        }

        /// <summary>
        /// Walks ordered rows and their keys in step. With e true, each row feeds every buffered
        /// frame aggregate and is pushed into the frame. With e false, rows are gathered per
        /// partition into pendingRows and replayed by a recursive call with e true, no keys, no
        /// partition node, no span limit, and output set to pendingRows so replayed rows are not
        /// added twice.
        /// </summary>
        private ResultList<IItemList> ProcessRows(bool e, ICollection<IOrderedItems> orderKeys, ICollection<IItemList> rows, ResultList<IItemList> output,
                                OG offset, int partitionSize, ResultList<int> compareResults, ITreeNode kernel, IWriterCursor rg, int spanLength)
        {
            IItemList currentPartition = null;
            IOrderedItems previousKey = null;
            int size = partitionSize;
            int rowOffset = offset;
            // pendingRows exists only in collecting mode.
            ResultList<IItemList> pendingRows = e ? null : new ResultList<IItemList>();
            IEnumerator<IOrderedItems> keyEnumerator = orderKeys != null ? orderKeys.GetEnumerator() : null;
            int rowIndex = 0;
            bool first = true;
            bool full = false;
            IEnumerator<IItemList> rowEnumerator = rows.GetEnumerator();
            // The loop stops early once full is set, which happens only at a partition change when
            // output already holds spanLength rows.
            while (rowEnumerator.MoveNext() && (keyEnumerator == null || keyEnumerator.MoveNext()) && !full)
            {
                IItemList row = rowEnumerator.Current;
                frame.SetRowValue(row, GetOrdinal());
                if (output != rows)
                {
                    output.Add(row);
                }
                int compare;
                if (keyEnumerator != null)
                {
                    IOrderedItems key = keyEnumerator.Current;
                    // A first row, or any row while HasUnboundedStart() is true, counts as a new
                    // peer group with compare 1. Other rows compare with the last key that started
                    // a group, so ties give 0.
                    if (previousKey != null && !frame.HasUnboundedStart())
                    {
                        key.SetReversed(true);
                        try
                        {
                            compare = key.CompareItems(previousKey, rg);
                            if (compare != 0)
                            {
                                previousKey = key;
                            }
                        }
                        finally
                        {
                            key.SetReversed(false);
                        }
                    }
                    else
                    {
                        previousKey = key;
                        compare = 1;
                    }
                    if (compareResults != null)
                    {
                        compareResults.Add(compare);
                    }
                }
                else
                {
                    // On the replay pass there are no keys, so the comparison recorded on the
                    // first pass is reused by its index there: the partition's offset plus the row
                    // index.
                    compare = compareResults.LB(rowOffset + rowIndex);
                }
                // Partition switches and frame advances happen only at the first row of a peer
                // group, so tied rows share one frame position.
                if (compare != 0)
                {
                    if (kernel != null)
                    {
                        ISortedItemList partitionDesc = (ISortedItemList)kernel.FindOwner(row);
                        partitionDesc.SetReversed(true);
                        IItemList partitionRow = partitionTable.GetEntry(partitionDesc);
                        if (partitionRow != currentPartition)
                        {
                            // Entering a new partition replays the previous partition's rows, then
                            // moves rowOffset past them by that partition's size.
                            if (!e && pendingRows.ra() > 0)
                            {
                                ProcessRows(true, null, pendingRows, pendingRows, rowOffset, pendingRows.ra(), compareResults, null, rg, int.MaxValue);
                                pendingRows.Clear();
                                rowOffset += size;
                            }
                            first = true;
                            // spanLength limits output only in whole partitions, because the check
                            // runs when a partition begins.
                            full = output.ra() >= spanLength;
                            currentPartition = partitionRow;
                            // Size comes from the depth ApplyMerge kept as the partition's row
                            // count.
                            size = partitionRow.GetDepth();
                        }
                    }
                    if (e)
                    {
                        // In a replay call the first row still sees first true, so the frame
                        // restarts with the replayed partition's size.
                        frame.AdvanceFrame(first, size);
                    }
                }
                if (!e)
                {
                    pendingRows.Add(row);
                }
                else
                {
                    // Each buffered state takes this row, with the peer comparison and first flag
                    // visible to the window function through the getters.
                    foreach (IItemList member in frame.GetBuffer())
                    {
                        SetState(row, member, compare, first, output, rowOffset, size);
                    }
                    frame.PushRow(row);
                    first = false;
                }
                rowIndex++;
            }
            if (e)
            {
                // Outstanding aggregates are written once no rows remain.
                frame.Flush();
            }
            else
            {
                // The final partition is never followed by a switch, so it is replayed here.
                ProcessRows(true, null, pendingRows, pendingRows, rowOffset, pendingRows.ra(), compareResults, null, rg, int.MaxValue);
            }
            return output;
        }

        /// <summary>
        /// Ready when the key is one of the registered row function names or the frame is not
        /// unlimited.
        /// </summary>
        public bool IsReady()
        {
            bool ready = rowFunctionNames.Contains(GetKey().ToUpper()) || !frame.IsUnlimited();
            return ready;
        }

        public string GetName()
        {
            string name = partitionKey;
            return name;
        }

        public string GetLabel2()
        {
            string label = orderKey;
            return label;
        }

        public void ResetAll()
        {
            bool c = partitionTable == null;
            if (!c)
                partitionTable.Clear();
            c = orderTable == null;
            if (!c)
            {
                orderTable.Clear();
            }
        }

        public override ResultList<ILeafNode> GetChildren()
        {
            ResultList<ILeafNode> children = base.GetChildren();
            return children;
        }

        /// <summary>
        /// Sorts the operands. A visible operand becomes the partition node with a new
        /// NullableKeyMap, and a dirty one becomes the order node with a new SortedMap2. Either
        /// takes its key string when it is an OrderedWindow and is swapped out of the operand list;
        /// other operands stay. A frame clause with no ordering throws.
        /// </summary>
        public override void Enter(IWriterCursor context)
        {
            base.Enter(context);
            ResultList<ILeafNode> membersKernelType = GetOperandList();
            ResultList<ILeafNode> kernelType;
            bool c = membersKernelType != null;
            ILeafNode kernel;
            if (c)
            {
                kernelType = new ResultList<ILeafNode>();
                // Iteration runs over a copy of the operand list because Swap is called inside the
                // loop.
                kernelType.c(membersKernelType);
                foreach (ILeafNode vg1 in kernelType)
                {
                    kernel = vg1;
                    c = kernel.IsVisible();
                    if (c)
                    {
                        // When several operands are visible, the last one replaces any earlier
                        // partition node and table.
                        partitionTable = new NullableKeyMap(context);
                        partitionNode = kernel;
                        c = kernel is OrderedWindow;
                        if (c)
                        {
                            partitionKey = ((OrderedWindow)kernel).PartitionKeyString();
                        }
                    }
                    else
                    {
                        c = kernel.IsDirty();
                        if (c)
                        {
                            orderTable = new SortedMap2<IOrderedItems, IItemList>(context);
                            orderNode = kernel;
                            c = kernel is OrderedWindow;
                            if (c)
                            {
                                orderKey = ((OrderedWindow)kernel).ToKeyString();
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    Swap(kernel, null);
                }
            }
            c = frame.HasBounds() && !hasOrdering;
            if (c)
            {
                // Bounds need an ordering; ThrowOrderByRequiredForFrame is called with GetKey().
                WindowFunction.ThrowOrderByRequiredForFrame(GetKey());
            }
            Dispatch(partitionNode, orderNode, frame.HasBounds());
            Uninitialize();
        }

        /// <summary>
        /// A non-null item goes to the base class. A null item reads as many values from currentRow
        /// as there are operands, starting right after valueIndex: valueIndex 4 with two operands
        /// gives items 5 and 6. With no operand list the result is null.
        /// </summary>
        protected override ResultList<IObjectHolder2> CollectValues(IItemList item)
        {
            ResultList<IObjectHolder2> values;
            bool c = item == null;
            if (!c)
            {
                values = base.CollectValues(item);
                return values;
            }
            values = null;
            c = GetOperandList() != null;
            if (!c)
            {
                return values;
            }
            values = new ResultList<IObjectHolder2>();
            int index = valueIndex + 1;
            int count = 0;
            while (count < GetOperandList().ra())
            {
                values.Add(currentRow.GetItemAt(index));
                count++;
                index++;
            }
            return values;
        }

        /// <summary>
        /// A null item reads the single value at valueIndex from currentRow.
        /// </summary>
        protected override IObjectHolder2 EvaluateInner(IItemList item)
        {
            IObjectHolder2 value = item == null ? currentRow.GetItemAt(valueIndex) : base.EvaluateInner(item);
            return value;
        }

        public int HasNullOperand()
        {
            return compareResult;
        }

        public bool IsFirstRow()
        {
            return isFirstRow;
        }

        /// <summary>
        /// Holds spanLength from ApplyMerge, or the partition size from ProcessRows.
        /// </summary>
        public int GetFrameEnd()
        {
            return frameEnd;
        }

        /// <summary>
        /// Sets the column read by null-item evaluation.
        /// </summary>
        public void SetLevel(int index)
        {
            valueIndex = index;
        }

        public override bool IsExpanded()
        {
            bool expanded = false;
            return expanded;
        }

        public override bool IsLocked()
        {
            bool locked = false;
            return locked;
        }

        public override bool IsNew()
        {
            bool isNew = true;
            return isNew;
        }

        public PropertyDictionary<string, object> GetOptions()
        {
            PropertyDictionary<string, object> result = options;
            return result;
        }

        /// <summary>
        /// Ring buffer of aggregate states for a bounded frame. AdvanceFrame moves one position per
        /// peer group, resets the slot being reused and grows the buffer up to the window size.
        /// PushRow assigns the aggregate at the start slot to finished rows, holding rows back in
        /// per-group queues when the frame has following rows. Flush drains those queues at
        /// partition end.
        /// </summary>
        private sealed class FrameCursor
        {
            private readonly AggregateExpression owner;
            private bool isRowsFrame;
            private ExpressionPair startBound;
            private ExpressionPair endBound;
            private readonly IItemList template;
            private int columnIndex;
            private int windowSpan;
            private int bufferSize;
            private int partitionSize;
            private readonly ResultList<IItemList> buffer = new ResultList<IItemList>();
            /// <summary>
            /// Defaults are overwritten by InitBounds in the constructor.
            /// </summary>
            private int preceding = 1073741823;
            private int following = 0;
            private int followingInPartition = 0;
            private int precedingInPartition = 0;
            private int position = -1;
            private int fullSpan = 1073741823;
            private bool isFirst = true;
            private readonly RowQueueList pending = new RowQueueList();

            /// <summary>
            /// A null range leaves both bounds null, which InitBounds reads as unbounded preceding
            /// through current row.
            /// </summary>
            internal FrameCursor(QzF range, AggregateExpression kernel)
            {
                bool hasRange = range != null;
                if (hasRange)
                {
                    isRowsFrame = range.k().Equals(wQz.Rows);
                    startBound = range.S();
                    endBound = range.c();
                }
                owner = kernel;
                columnIndex = 0;
                template = new ExpressionList3(0);
                InitBounds();
            }

            private Exception BoundaryError()
            {
                Exception error = ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(ErrorCode.BoundaryValueRange, BoundaryMessage));
                return error;
            }

            /// <summary>
            /// Accepts a VariableExpression that is either named, with scope id 11 and a boxed int
            /// value, or unnamed with a non-null scope whose F(-1) gives the value. Any other shape
            /// and any value outside 1 to 1073741822 throws BoundaryError, so 0 is rejected and
            /// current row must be written as CurrentRow.
            /// </summary>
            private int ParseBoundary(Expression bound)
            {
                VariableExpression variable = bound as VariableExpression;
                if (variable == null)
                {
                    throw BoundaryError();
                }
                int value;
                if (variable.HasName())
                {
                    if (variable.GetScopeId() != 11)
                    {
                        throw BoundaryError();
                    }
                    object literal = variable.GetValue();
                    if (!(literal is int))
                    {
                        throw BoundaryError();
                    }
                    value = (int)literal;
                }
                else
                {
                    SqlValue parameter = variable.GetScope();
                    if (parameter == null)
                    {
                        throw BoundaryError();
                    }
                    value = parameter.F(-1);
                }
                if (value <= 0 || value > 1073741822)
                {
                    throw BoundaryError();
                }
                return value;
            }

            private void InitBounds()
            {
                // Unbounded preceding is 1073741822 and CurrentRow is 0; a null end bound means
                // CurrentRow.
                preceding = startBound == null || startBound.GetKey().Equals(wQH.UnboundedPreceding) ? 1073741822 : startBound.GetKey().Equals(wQH.CurrentRow) ? 0 : ParseBoundary(startBound.GetValue());
                following = endBound == null || endBound.GetKey().Equals(wQH.CurrentRow) ? 0 : endBound.GetKey().Equals(wQH.UnboundedFollowing) ? 1073741822 : ParseBoundary(endBound.GetValue());
                // Example: 2 PRECEDING AND 1 FOLLOWING gives 2 + 1 + 1 = 4. Both unbounded gives
                // 2147483645, which still fits in an int.
                fullSpan = preceding + following + 1;
                partitionSize = fullSpan;
                windowSpan = partitionSize;
            }

            /// <summary>
            /// Clamps both sides to the partition. With preceding 2, following 1 and size 5:
            /// followingInPartition 1, precedingInPartition 2, windowSpan 4, bufferSize 4. With
            /// size 1: windowSpan 3 and bufferSize 1.
            /// </summary>
            private void ResetSize(int size)
            {
                partitionSize = size;
                followingInPartition = Math.Min(partitionSize, following);
                precedingInPartition = Math.Min(partitionSize, preceding);
                windowSpan = followingInPartition + precedingInPartition + 1;
                bufferSize = Math.Min(fullSpan, partitionSize);
            }

            /// <summary>
            /// Flush comes first so the queued rows of the last partition are written before
            /// positions and sizes are reset.
            /// </summary>
            private void Restart(int size)
            {
                Flush();
                position = -1;
                ResetSize(size);
                buffer.Clear();
            }

            /// <summary>
            /// True when the clamped window is larger than the partition plus its following rows:
            /// size 1 above gives 3 &gt; 2. Unbounded preceding with no following rows overflows
            /// for every partition size.
            /// </summary>
            private bool IsOverflow()
            {
                return windowSpan > partitionSize + followingInPartition;
            }

            /// <summary>
            /// Slot holding the aggregate for the current position. Example: windowSpan 4,
            /// bufferSize 4, position 5 gives max(0, 2) % 4 = 2; overflow always uses slot 0.
            /// </summary>
            private int GetStartIndex()
            {
                return IsOverflow() ? 0 : Math.Max(0, position - windowSpan + 1) % bufferSize;
            }

            /// <summary>
            /// Slot reused for a new aggregate. Position 5 above gives 1 % 4 = 1, while position 2
            /// gives -1, which matches no slot; overflow also gives -1.
            /// </summary>
            private int GetCurrentIndex()
            {
                return IsOverflow() ? -1 : Math.Max(-1, position - windowSpan) % bufferSize;
            }

            /// <summary>
            /// Returns isRowsFrame as it stands, so it is true for a ROWS frame.
            /// </summary>
            public bool HasUnboundedStart()
            {
                return isRowsFrame;
            }

            public bool HasBounds()
            {
                return startBound != null || endBound != null;
            }

            /// <summary>
            /// Loads template with the row's depth and its value at index; AdvanceFrame copies
            /// template into new buffer slots.
            /// </summary>
            public void SetRowValue(IItemList row, int index)
            {
                template.Clear();
                template.TrimTo(row.GetDepth());
                template.Add(row.GetItemAt(index));
            }

            /// <summary>
            /// Moves to the next peer group, restarting first when e is true, and marks the next
            /// PushRow as the first row of a new group.
            /// </summary>
            public void AdvanceFrame(bool e, int size)
            {
                if (e)
                {
                    Restart(size);
                }
                position++;
                isFirst = true;
                // Buffer length must reach max(start, min) + 1. Example: windowSpan 4 gives 2
                // slots at position 1 and 4 slots from position 3 onward, since min never exceeds
                // windowSpan - 1.
                int min = position > 0 && !IsOverflow() ? Math.Min(position, followingInPartition + precedingInPartition) : 0;

                int start = GetStartIndex();

                int current = GetCurrentIndex();
                while (Math.Max(start, min) >= buffer.ra())
                {
                    buffer.Add(template.Copy());
                }
                for (int i = 0; i < buffer.ra(); ++i)
                {
                    IItemList row = buffer.LB(i);
                    AggregateState item = (AggregateState)row.GetItemAt(columnIndex);

                    // For a streaming owner the slot's row is evaluated through FindOwner, and the
                    // slot keeps a clone of its state.
                    if (owner.CanStream())
                    {
                        item = item.Clone();
                        owner.FindOwner(row);
                    }

                    // Position 0 clears every slot for a new partition; afterwards only the slot
                    // at GetCurrentIndex is cleared for reuse.
                    if (position == 0 || i == current)
                    {
                        item.Reset();
                    }

                    ReplaceItem(row, columnIndex, item);
                }
            }

            private AggregateState GetAggregate()
            {
                int index = GetStartIndex();
                IItemList row = buffer.LB(index);
                AggregateState state = (AggregateState)row.GetItemAt(columnIndex);
                // A non-streaming owner gets a clone, so rows assigned later do not share the
                // buffered state.
                if (!owner.CanStream())
                {
                    state = state.Clone();
                }

                return state;
            }

            public void PushRow(IItemList rg)
            {
                AggregateState state = GetAggregate();
                // Without following rows the current aggregate is final and the row takes it at
                // once.
                if (following <= 0)
                {
                    ReplaceItem(rg, owner.GetOrdinal(), state);
                    return;
                }

                bool ready;
                RowQueue queue;

                // The first row of a peer group opens a new queue; with following set to 1, the
                // second group finds one queue waiting and releases it.
                if (isFirst)
                {
                    isFirst = false;
                    // Count is read before the new queue is added, so following earlier groups
                    // must already be waiting.
                    ready = pending.Count >= following;
                    queue = pending.StartQueue();
                }
                else
                {
                    ready = false;
                    queue = pending.GetCurrentQueue();
                }
                queue.Enqueue2(rg);

                // Queue.Dequeue throws on an empty queue, but ready implies that at least the
                // queue just started is present.
                if (ready)
                {
                    queue = pending.DequeueQueue();
                    while (queue != null && (rg = queue.Dequeue2()) != null)
                    {
                        ReplaceItem(rg, owner.GetOrdinal(), state);
                    }
                }
            }

            /// <summary>
            /// Evaluates buffered rows for a streaming owner, then gives each waiting peer group
            /// the aggregate one position further on.
            /// </summary>
            public void Flush()
            {
                if (owner.CanStream())
                {
                    foreach (IItemList row in buffer)
                    {
                        owner.FindOwner(row);
                    }
                }
                if (pending.IsEmpty())
                {
                    return;
                }
                // For a non-ROWS frame the sizes are clamped to the positions actually seen before
                // the queues drain.
                if (!HasUnboundedStart())
                {
                    ResetSize(position + 1);
                }

                while (!pending.IsEmpty())
                {
                    position++;
                    AggregateState state = GetAggregate();
                    RowQueue queue = pending.DequeueQueue();
                    IItemList rg;
                    while (queue != null && (rg = queue.Dequeue2()) != null)
                    {
                        ReplaceItem(rg, owner.GetOrdinal(), state);
                    }
                }
            }

            /// <summary>
            /// Unlimited with no start bound, or when a non-ROWS frame runs from unbounded
            /// preceding to current row or has no end bound.
            /// </summary>
            public bool IsUnlimited()
            {
                bool unlimited = startBound == null || (!HasUnboundedStart() && startBound.GetKey().Equals(wQH.UnboundedPreceding) && (endBound == null || endBound.GetKey().Equals(wQH.CurrentRow)));
                return unlimited;
            }

            public ResultList<IItemList> GetBuffer()
            {
                ResultList<IItemList> rows = buffer;
                return rows;
            }

            private static string BoundaryMessage = string.Concat("Boundary value should be a positive number of the integer type in the range 1-", 1073741822);

            /// <summary>
            /// FIFO of peer-group queues; current is the queue most recently started and takes
            /// further rows of the same group.
            /// </summary>
            private sealed class RowQueueList : Queue<RowQueue>
            {
                private RowQueue current;

                internal RowQueue StartQueue()
                {
                    current = new RowQueue();
                    Enqueue(current);
                    return current;
                }

                internal RowQueue GetCurrentQueue()
                {
                    return current;
                }

                internal RowQueue DequeueQueue()
                {
                    return Dequeue();
                }

                internal bool IsEmpty()
                {
                    return Count == 0;
                }
            }

            private sealed class RowQueue
            {
                private readonly Queue<IItemList> queue = new Queue<IItemList>();

                internal void Enqueue2(IItemList item)
                {
                    queue.Enqueue(item);
                }

                internal IItemList Dequeue2()
                {
                    // Returns null when empty, which ends the draining loops in PushRow and Flush.
                    return queue.Count > 0 ? queue.Dequeue() : null;
                }
            }
        }
    }

    /// <summary>
    /// Re-sorts rows by an order key within each run of consecutive rows that share a group key.
    /// Rows are buffered in a sorted map and emitted whenever the group key changes.
    /// </summary>
    internal sealed class OrderCompleter
    {
        private ITreeNode groupNode;
        private ITreeNode orderNode;
        private IWriterCursor cursor;
        private ISortedItemList lastKey;
        private SortedMap2<ISortedItemList, IItemList> pendingRows;

        /// <summary>
        /// Activates only when the first kernel is visible and the second is dirty; otherwise
        /// groupNode stays null and OrderRows returns its input unchanged.
        /// </summary>
        public void Initialize(ResultList<ITreeNode> memberKernels, IWriterCursor ctx)
        {
            bool c = memberKernels == null || !(memberKernels.ra() > 1);
            if (!c)
            {
                ITreeNode @group = memberKernels.LB(0);
                ITreeNode orderKernel = memberKernels.LB(1);
                c = !@group.IsVisible() || !orderKernel.IsDirty();
                if (!c)
                {
                    groupNode = @group;
                    orderNode = orderKernel;
                }
            }

            cursor = ctx;

            c = groupNode != null;
            if (!c)
            {
                return;
            }
            // The warning is logged before either kernel is entered.
            QueryExecutionModel.GetTracer((CacheRequest)ctx.GetRoot()).Qa("ORDER BY will be completed with partial list : " + Printer.b().CE(((OrderedWindow)orderNode).GetOrderKeys()), LogLevel.Warning);
            orderNode.Enter(ctx);
            groupNode.Enter(ctx);
            pendingRows = new SortedMap2<ISortedItemList, IItemList>(ctx);
        }

        private void FlushRows(ResultList<IItemList> d)
        {
            IItemList rg;
            foreach (IItemList row in pendingRows.GetValues())
            {
                rg = row;
                d.Add(rg);
            }

            pendingRows.Clear();
        }

        /// <summary>
        /// Returns sorted rows of every group finished so far. With l false the current group stays
        /// in pendingRows and lastKey is kept, so the next call can extend that group; l true
        /// flushes it.
        /// </summary>
        public ResultList<IItemList> OrderRows(ResultList<IItemList> rgs, bool l)
        {
            bool c = groupNode == null;
            if (c)
            {
                return rgs;
            }
            ResultList<IItemList> d = new ResultList<IItemList>();
            foreach (IItemList row in rgs)
            {
                IItemList rg = row;
                ISortedItemList rDesc = (ISortedItemList)groupNode.FindItem(rg);

                // Only a change of group key flushes; the first row ever only sets lastKey.
                c = lastKey != null && lastKey.CompareItems(rDesc, cursor) != 0;
                if (c)
                {
                    FlushRows(d);
                }

                lastKey = rDesc;

                ISortedItemList rDesc1 = (ISortedItemList)orderNode.FindItem(rg);

                pendingRows.Replace22(rDesc1, rg);
            }

            c = l;
            if (c)
            {
                FlushRows(d);
            }
            return d;
        }
    }

    /// <summary>
    /// Pivot operator whose rows each carry a NullableKeyMap in their last item, spread into one
    /// output column per pivot name.
    /// </summary>
    internal sealed class PivotOperator : UnpivotBase
    {
        private bool hasPivotCount;
        private ResultList<string> pivotColumns;
        private PivotAggregator aggregator;

        public PivotOperator(AliasedColumn ctx, ITreeNode kernel) : base(ctx.t(), kernel)
        {
            ParseArguments(ctx);
        }

        /// <summary>
        /// ctx.U() must be non-null with l() of at least 2: entry 0 gives the aggregation name and
        /// entries 1 onward give the pivot column names.
        /// </summary>
        private void ParseArguments(AliasedColumn ctx)
        {
            bool c = ctx.U() != null && !(ctx.U().l() < 2);
            if (!c)
            {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord("Wrong pivot data."));
            }

            pivotColumns = new ResultList<string>();
            for (int index = 1; index < ctx.U().l(); index++)
            {
                Expression argument = ctx.U().t(index);
                string name = ((Expression2)argument).F();
                pivotColumns.Add(name);
            }
            string aggregation = ((Expression2)ctx.U().t(0)).F();
            // A match of the aggregation name with this marker string makes missing pivot cells
            // read as zero rather than null.
            hasPivotCount = StringUtil.NamesEqual(aggregation, "_@@@PIVOT_COUNT_AGGREGATION@@@_");
        }

        /// <summary>
        /// An ordering whose key equals a pivot column name stops here without calling the base
        /// method.
        /// </summary>
        public override void FilterPivotColumns(ILeafNode item, ILeafNode ordering)
        {
            bool c = ordering != null;
            if (c)
            {
                foreach (string name in pivotColumns)
                {
                    c = !StringUtil.NamesEqual(ordering.GetKey(), name);
                    if (!c)
                    {
                        return;
                    }
                }
            }
            base.FilterPivotColumns(item, ordering);
        }

        public override void PrepareAggregator(IWriterCursor context)
        {
            base.PrepareAggregator(context);
            // Built after base.PrepareAggregator, with U() giving the column array, which must
            // line up with pivotColumns.
            aggregator = new PivotAggregator(U(), pivotColumns, hasPivotCount);
        }

        protected override void OnFinish(IWriterCursor jw)
        {
        }

        /// <summary>
        /// One output column per pivot name. All type attributes are copied from the first kernel's
        /// column range; the operator's key and the pivot name both appear twice.
        /// </summary>
        protected override ColumnInfo3[] BuildOutputColumns()
        {
            ITreeNode[] kernels = F();
            bool c = kernels != null && kernels.Length >= 1;
            if (!c)
            {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Pivot column should be specified."));
            }

            ColumnInfo3 source = kernels[0].GetRange(kernels[0].GetWidth(), 0);

            ColumnInfo3[] columns = new ColumnInfo3[pivotColumns.ra()];
            int index = 0;
            foreach (string name in pivotColumns)
            {
                ColumnInfo3 column = new ColumnInfo3(GetOrdinal(), source.c(), source.k(), GetKey(), GetKey(), name, name, source.m(), source.X(), source.l(), source.H(), source.U(), source.R(), source.G(), source.O(), source.Z(), source.Si(), source.SS(), source.Sc(), null, null, null);

                columns[index++] = column;
            }

            return columns;
        }

        /// <summary>
        /// The same aggregator instance is returned for every row, so its cells hold only the most
        /// recently loaded row.
        /// </summary>
        protected override IItemCollection GetRowAggregator(IItemList row)
        {
            aggregator.LoadRow(row.GetItemAt(row.Count - 1));
            IItemCollection result = aggregator;
            return result;
        }

        protected override IObjectHolder2 GetCell(IItemCollection item, int a)
        {
            IObjectHolder2 cell = (IObjectHolder2)item.GetItemAt(a);
            return cell;
        }
    }

    /// <summary>
    /// Aggregate whose window function gathers key/value pairs into a NullableKeyMap held by each
    /// state.
    /// </summary>
    internal sealed class DefaultValueOperator : AggregateExpression
    {
        public DefaultValueOperator(AliasedColumn ctx, ITreeNode kernel) : base(ctx, kernel)
        {
        }

        protected override WindowFunction CreateWindow(ILeafNode node, IWriterCursor cursor)
        {
            WindowFunction function = new DefaultRowSource(this, node.GetRange(-1, 1), cursor);
            return function;
        }

        private sealed class DefaultRowSource : WindowFunction
        {
            public DefaultRowSource(DefaultValueOperator owner, ColumnInfo2 column, IWriterCursor cursor) : base(owner, column, cursor)
            {
            }

            /// <summary>
            /// When the row has no item at index, the state gets a new empty map to collect pairs
            /// into.
            /// </summary>
            protected override AggregateState SelectRow(IItemList row, int index, bool flag)
            {
                AggregateState state = base.SelectRow(row, index, flag);
                if (!(row.Count > index))
                {
                    NullableKeyMap table = new NullableKeyMap(GetContext());
                    state.SetHeldObject(table);
                }
                return state;
            }

            /// <summary>
            /// value must be a KeyBase whose item 0 is the key and item 1 the value. The key is
            /// wrapped in a single-key table, and an entry is created for a key not yet in the map
            /// before item is passed to its hu method.
            /// </summary>
            protected override IObjectHolder2 Compute(AggregateState state, IObjectHolder2 value)
            {
                KeyBase pair = (KeyBase)value;
                IObjectHolder2 key = pair.LB(0);
                IObjectHolder2 item = pair.LB(1);
                ISortedItemList keyTable = PivotAggregator.CreateKeyTable(key);
                NullableKeyMap table = (NullableKeyMap)state.GetHeldObject();
                ISortedList entry = table.GetEntry(keyTable);
                if (entry == null)
                {
                    entry = new FlaggedList(0, true, keyTable);
                    table.PutEntry(keyTable, entry);
                }
                entry.hu(item);
                return state;
            }
        }
    }

    /// <summary>
    /// Presents one pivoted row as an item collection: LoadRow fills values from a row's key map,
    /// and GetItemAt reads them by column index.
    /// </summary>
    internal sealed class PivotAggregator : IItemCollection
    {
        private ColumnInfo2[] columns;
        private IObjectHolder2[] values;
        private ISortedItemList[] keys;
        private bool hasPivotCount;

        /// <summary>
        /// Wraps one value in an ascending single-key list, so pivot names and keys from
        /// DefaultRowSource are looked up in the same form.
        /// </summary>
        public static ISortedItemList CreateKeyTable(IObjectHolder2 rg)
        {
            bool ascending = true;
            string name = "";
            ISortedItemList keyTable = CriteriaBase.A(ascending, name, null, new int[1] { 1 }, new int[1] { 1 });
            keyTable.AddItem(rg);
            return keyTable;
        }

        private int position = -1;

        /// <summary>
        /// Builds one lookup key per column from columnNames at the same index, so columnNames
        /// needs at least columns.Length entries.
        /// </summary>
        public PivotAggregator(ColumnInfo2[] columns, ResultList<string> columnNames, bool hasPivotCount)
        {
            this.columns = columns;
            values = new IObjectHolder2[this.columns.Length];
            keys = new ISortedItemList[this.columns.Length];
            int index = 0;
            while (index < this.columns.Length)
            {
                keys[index] = CreateKeyTable(new ValueNode2(columnNames.LB(index), 16, false));
                index++;
            }
            this.hasPivotCount = hasPivotCount;
        }

        /// <summary>
        /// Only item 0 of each matching entry is used; the cursor position is rewound.
        /// </summary>
        public void LoadRow(IObjectHolder2 rg)
        {
            NullableKeyMap table = (NullableKeyMap)rg.GetHeldObject();
            int j = 0;
            while (j < columns.Length)
            {
                bool c = table.ContainsKey(keys[j]);
                if (c)
                {
                    values[j] = table.GetEntry(keys[j]).LB(0);
                }
                else
                {
                    // A missing key gives ZeroSmall under the pivot count marker and Null
                    // otherwise.
                    values[j] = hasPivotCount ? Literal.ZeroSmall : Literal.Null;
                }
                j++;
            }
            position = -1;
        }

        public bool IsEmpty()
        {
            bool c = false;
            return c;
        }

        /// <summary>
        /// Acts as a one-shot cursor: it returns true once after LoadRow or ContainsIndex(-1),
        /// moving position from -1 to 0, and false afterwards.
        /// </summary>
        public bool IsReadOnly()
        {
            bool c;
            bool first = position + 1 <= 0;
            if (!first)
            {
                c = false;
            }
            else
            {
                position++;
                c = true;
            }
            return c;
        }

        /// <summary>
        /// Only -1 is accepted; it rewinds the cursor so IsReadOnly returns true once more.
        /// </summary>
        public bool ContainsIndex(int index)
        {
            bool c;
            bool reset = index == -1;
            if (!reset)
            {
                c = false;
            }
            else
            {
                position = -1;
                c = true;
            }
            return c;
        }

        public void ClearItems()
        {
        }

        public ColumnInfo2[] GetAllItems()
        {
            ColumnInfo2[] result = columns;
            return result;
        }

        /// <summary>
        /// Indexes outside the column range give null rather than throwing.
        /// </summary>
        public object GetItemAt(int index)
        {
            object ca;
            bool c = index >= 0 && index < columns.Length;
            if (!c)
            {
                ca = null;
            }
            else
            {
                ca = values[index];
            }
            return ca;
        }

        /// <summary>
        /// The column index is ignored; rowIndex selects the column value.
        /// </summary>
        public object GetItemPair(int rowIndex, int columnIndex)
        {
            object ca = GetItemAt(rowIndex);
            return ca;
        }

        public int GetItemCount()
        {
            int count = columns.Length;
            return count;
        }

        public int GetItemCapacity()
        {
            int capacity = 0;
            return capacity;
        }

        public void AddItem(IMessageSink sink)
        {
        }
    }
}

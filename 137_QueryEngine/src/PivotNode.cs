/*
 * Aggregates pivot input as a window function that can be grouped and ordered. SetContext takes an
 * enabled argument as the group expression and a visible one as the order expression, and removes
 * them from the argument list. Insert is then called for each row: with neither expression all
 * rows share one default row, with a group expression rows are keyed into groupMap, and with an
 * order expression they are stored in orderedRows. GetChildren ends the pass by evaluating the
 * group rows, or by walking the ordered rows to give each peer set its own counter copy and frame
 * bounds.
 */
using System.Collections.Generic;

namespace QueryEngine {
    internal sealed class PivotNode : WindowAggregate, GroupedExpression, IExpression, IObjectCollection {
        private IVisitor3 groupMap;

        private IExpression groupExpression;

        private IMultiMap<IGroupKey, IRow> orderedRows;

        private IExpression orderExpression;

        private IRow defaultRow;

        private int columnLevel;

        private IValueNode currentValue;

        private int frameStart;

        private bool rangeFrame;

        private int frameEnd;

        public PivotNode(AggregateTerm dataEngine, IExpression aggregationParent) : base(dataEngine, aggregationParent) {
            // A term with no V() entries gets a TableRef child holding BoolConstant.V(), appended
            // through the base Swap.
            bool flag = (dataEngine.V() != null && dataEngine.V()
                .fv() != 0);
            if (!flag) {
                base.Swap(null, new TableRef(BoolConstant.V(), (IExpression)this, ""));
            }
        }

        /// <summary>
        /// Replaces the entry at position while keeping the row length the same.
        /// </summary>
        private static void ReplaceAt(IRow addingPoint, int position, IValueNode addedItem) {
            addingPoint.RemoveAt(position);
            addingPoint.Insert(position, addedItem);
        }

        /// <summary>
        /// Accumulates the value at columnLevel of subGroupPoint into defaultSubGroupPoint. The
        /// value and frame fields are set before Resolve(null): a null point makes
        /// GetArgumentResult return currentValue, and the frame getters below return these fields.
        /// </summary>
        private void PrepareGroup(IRow subGroupPoint, IRow defaultSubGroupPoint, int groupByColumnsCount, bool isFK, int groupByViewColumnsPositionsCount) {
            InsertChildren(defaultSubGroupPoint, GetLevel(), false);
            currentValue = subGroupPoint.GetAt(columnLevel);
            frameStart = groupByColumnsCount;
            rangeFrame = isFK;
            frameEnd = groupByViewColumnsPositionsCount;
            Resolve(null);
        }

        public IValueNode Splice(IRow addingPoint, IRow readPoint, int groupByColumnsCount) {
            SetLevel(groupByColumnsCount);
            InsertChildren(readPoint, groupByColumnsCount, true);
            IValueNode result = Resolve(addingPoint);
            return result;
        }

        public void Insert(IRow addingPoint, int groupByViewColumnsPositionsCount) {
            // With neither expression, the first row becomes the shared default row. Every later
            // row is accumulated into it and then receives the default row's entry at this node's
            // level, so all rows share one result.
            bool num = groupExpression != null || orderExpression != null;
            if (!num) {
                BeginCollecting();
                if (defaultRow == null) {
                    defaultRow = addingPoint;
                }
                PrepareGroup(addingPoint, defaultRow, 0, false, groupByViewColumnsPositionsCount);
                ReplaceAt(addingPoint, GetLevel(), defaultRow.GetAt(GetLevel()));
                return;
            }
            if (groupExpression != null) {
                bool num2 = orderExpression == null;
                BeginCollecting();
                IExpressionKey groupKey = (IExpressionKey)groupExpression.Evaluate(addingPoint);
                groupKey.fJ(true);
                IRow groupRow = groupMap.Get(groupKey);
                // A new group stores the row itself as the group row and starts it with
                // Truncate(0). The value is accumulated at once only when rows are not ordered,
                // with the range flag set for the group's first row.
                if (groupRow == null) {
                    addingPoint.Truncate(0);
                    groupMap.Put(groupKey, (IExpressionValue)addingPoint);
                    if (num2) {
                        PrepareGroup(addingPoint, addingPoint, 0, true, groupByViewColumnsPositionsCount);
                    }
                    groupRow = addingPoint;
                } else if (num2) {
                    PrepareGroup(addingPoint, groupRow, 0, false, groupByViewColumnsPositionsCount);
                    ReplaceAt(addingPoint, GetLevel(), groupRow.GetAt(GetLevel()));
                }
                // Each row added to a group passes GetTotal() + 1 to Truncate on the group row.
                // When the ordered walk enters a new group, GetChildren reads that group's
                // GetTotal() as the frame end.
                groupRow.Truncate(groupRow.GetTotal() + 1);
            }
            // Ordered rows are only stored here, under a writable order key; their accumulation
            // waits for GetChildren.
            if (orderExpression != null) {
                IGroupKey orderKey = (IGroupKey)orderExpression.Evaluate(addingPoint);
                orderKey.SetReadOnly(false);
                orderedRows.Replace22(orderKey, addingPoint);
            }
        }

        /// <summary>
        /// Ends the pass. With an order expression it returns the rows in order-key order;
        /// otherwise it evaluates the group rows or the default row and returns null.
        /// </summary>
        public ItemList<IRow> GetChildren(IQueryContext processInfo) {
            BeginCollecting();
            if (orderExpression != null) {
                ItemList<IRow> rows = new ItemList<IRow>();
                IRow currentGroup = null;
                IRow groupRow = null;
                IGroupKey lastKey = null;
                // The frame end starts as the number of order keys and becomes a group's total
                // when the walk enters a new group.
                int num = orderedRows.GetKeys().Count;
                foreach (IGroupKey key in orderedRows.GetKeys()) {
                    IRow row = orderedRows.GetValue22(key);
                    rows.Add(row);
                    int num2;
                    // num2 holds the comparison with the previous key: 1 for the first row, 0 for
                    // a peer with an equal key, and nonzero when the key changes. For keys A, A,
                    // B, the first and third rows open new peer sets and the second shares the
                    // first's counter.
                    if (lastKey == null) {
                        lastKey = key;
                        groupRow = row;
                        num2 = 1;
                    } else {
                        // The key is read-only only during the comparison, and the finally block
                        // makes it writable again even if Compare throws.
                        key.SetReadOnly(true);
                        try {
                            num2 = key.Compare(lastKey, processInfo);
                            if (num2 != 0) {
                                lastKey = key;
                            }
                        } finally {
                            key.SetReadOnly(false);
                        }
                    }
                    bool flag = false;
                    // A new peer set clones the current group row and copies its counter. The
                    // clone is evaluated with the previous counter and then receives the copy.
                    // When a new group begins, the copy is reset and the frame start goes back to
                    // 1.
                    if (num2 != 0) {
                        if (groupExpression != null) {
                            IExpressionKey groupKey = (IExpressionKey)groupExpression.Evaluate(row);
                            groupKey.fJ(true);
                            IRow foundGroup = groupMap.Get(groupKey);
                            if (foundGroup != currentGroup) {
                                currentGroup = foundGroup;
                                flag = true;
                                num = foundGroup.GetTotal();
                            }
                        }
                        groupRow = groupRow.Clone2();
                        CounterValue counter = ((CounterValue)groupRow.GetAt(GetLevel())).CloneWithCount();
                        Evaluate(groupRow);
                        if (flag) {
                            counter.Reset();
                            num2 = 1;
                        }
                        ReplaceAt(groupRow, GetLevel(), counter);
                    }
                    PrepareGroup(row, groupRow, num2, flag, num);
                    CounterValue item = (CounterValue)groupRow.GetAt(GetLevel());
                    // Without a final pass, each row gets its own copy of the counter; with one,
                    // rows in a peer set share one counter object.
                    if (!HasFinalPass()) {
                        item = item.CloneWithCount();
                    }
                    ReplaceAt(row, GetLevel(), item);
                }
                // The last group row is evaluated here, because inside the loop only a key change
                // triggers an evaluation.
                if (groupRow != null) {
                    Evaluate(groupRow);
                }
                // The stored rows are cleared after use, as the groups are in the unordered path;
                // the default row is kept.
                orderedRows.Clear();
                return rows;
            }
            if (groupExpression != null) {
                using (IEnumerator<IExpressionValue> enumerator2 = groupMap.Gi()
                    .GetEnumerator()) {
                    while (enumerator2.MoveNext()) {
                        IExpressionValue current2 = enumerator2.Current;
                        Evaluate(current2);
                    }
                }
                groupMap.Clear();
                return null;
            }
            Evaluate(defaultRow);
            return null;
        }

        public override ItemList<ExpressionNode2> GetSiblings() {
            ItemList<ExpressionNode2> result = base.GetSiblings();
            return result;
        }

        public override void SetContext(IQueryContext processInfo) {
            base.SetContext(processInfo);
            // Walks a copy of the arguments, since each one is passed to base.Swap with a null
            // replacement. If several arguments are enabled, or several are visible, the last of
            // each kind is kept, and each assignment creates a fresh map.
            ItemList<ExpressionNode2> arguments = GetArgumentList();
            if (arguments != null) {
                ItemList<ExpressionNode2> argumentsCopy = new ItemList<ExpressionNode2>();
                argumentsCopy.AddAll(arguments);
                foreach (ExpressionNode2 item in argumentsCopy.CreateEnumerator()) {
                    if (item.IsEnabled()) {
                        groupMap = new ExpressionValueMap(processInfo);
                        groupExpression = item;
                    } else if (item.IsVisible()) {
                        orderedRows = new OrderedMap<IGroupKey, IRow>(processInfo);
                        orderExpression = item;
                    }
                    base.Swap(item, null);
                }
            }
            this.ValidateArguments(groupExpression, orderExpression);
            EndCollecting();
        }

        protected override ItemList<IValueNode> EvaluateArguments(IRow point) {
            // No argument list is produced; the argument value reaches the aggregate through
            // GetArgumentResult instead.
            ItemList<IValueNode> result = null;
            return result;
        }

        protected override IValueNode ComputeResult(IRow point) {
            IValueNode value = base.ComputeResult(point);
            return value;
        }

        protected override IValueNode GetArgumentResult(IRow point) {
            // A null point, as passed by PrepareGroup, yields the value captured there.
            IValueNode result = ((point == null) ? currentValue : base.GetArgumentResult(point));
            return result;
        }

        protected override int GetFrameStart() {
            int result = frameStart;
            return result;
        }

        protected override bool UsesRangeFrame() {
            bool result = rangeFrame;
            return result;
        }

        protected override int GetFrameEnd() {
            int result = frameEnd;
            return result;
        }

        public void SetChildren(ItemList<IExpression> children) {
            // columnLevel, the row position that PrepareGroup reads, comes from the first child
            // and is left unchanged when the list is empty.
            if (children.CountItems() > 0) {
                this.columnLevel = children.GetAt(0)
                    .GetLevel();
            }
        }

        public override bool IsHidden() {
            bool result = false;
            return result;
        }

        public override bool IsChecked() {
            bool result = false;
            return result;
        }

        public override bool IsFocused() {
            bool result = true;
            return result;
        }
    }
}

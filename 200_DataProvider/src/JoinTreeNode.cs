/*
 * Evaluates an aggregate call over rows that may be split by a group expression and ordered by an
 * order expression. Prepare picks out those two child expressions and gives each a map. Replace is
 * then called once per row to bind it at once or file it under its group and order key.
 * FindMatches finishes the groups, or walks the ordered rows through WriteGroups. BindGroup places
 * the state for one row in fields that GetValues, IsLastGroup, GetGroupEnd and the null-row
 * overrides read back. Prepare ends with Deactivate, and Replace and FindMatches call Activate.
 */
namespace DataProvider {
    internal sealed class JoinTreeNode : AggregateCallExpression, INodeMatcher, IExpression, IMatchable {
        /// <summary>
        /// Maps each group key to the first row seen for that group; that row carries the group's
        /// shared state.
        /// </summary>
        private IBucketMap groupMap;
        /// <summary>
        /// Child expression that yields the group key, taken in Prepare from a child that reports
        /// IsNullable.
        /// </summary>
        private IExpression groupNode;
        /// <summary>
        /// Map from order key to rows. WriteGroups walks its keys and values side by side.
        /// </summary>
        private IMultiMap<IOrderedChildren, IChildCollection> orderMap;
        /// <summary>
        /// Child expression that yields the order key, taken in Prepare from a child that reports
        /// IsStatic.
        /// </summary>
        private IExpression orderNode;
        /// <summary>
        /// First row seen when there is neither a group nor an order expression; every later row is
        /// bound to it.
        /// </summary>
        private IChildCollection firstRow;
        /// <summary>
        /// The fields from here to groupEnd are set by BindGroup for the row being computed, and
        /// are read back by the accessors and the null-row overrides below.
        /// </summary>
        private IChildCollection currentRow;
        /// <summary>
        /// Position of the input value in currentRow, with the child values following it; set by
        /// Skip.
        /// </summary>
        private int inputIndex;
        /// <summary>
        /// Order-key comparison for the current row: 0 for a tie with the previous row, nonzero
        /// when the key changes or a group starts. The unordered paths of Replace always pass 0.
        /// </summary>
        private int rankStep;
        private bool groupStart;
        private RecordList2<IChildCollection> groupRows;
        private int groupOffset;
        private int groupEnd;
        /// <summary>
        /// Non-null only for calls set up with ignore_nulls.
        /// </summary>
        private ConnectionProperties<string, object> options;

        /// <summary>
        /// Fills in the upper-cased names of the six functions that HasMatch recognises.
        /// </summary>
        static JoinTreeNode() {
            rankingFunctions = new System.Collections.Generic.HashSet<string>();
            rankingFunctions.Add(AggregateFunction3.NTileName.ToUpper());
            rankingFunctions.Add(AggregateFunction3.RowNumberName.ToUpper());
            rankingFunctions.Add(AggregateFunction3.RankName.ToUpper());
            rankingFunctions.Add(AggregateFunction3.DenseRankName.ToUpper());
            rankingFunctions.Add(AggregateFunction3.PercentRankName.ToUpper());
            rankingFunctions.Add(AggregateFunction3.LagName.ToUpper());
        }
        private static System.Collections.Generic.HashSet<string> rankingFunctions;

        public JoinTreeNode(FunctionCall call, IExpression parent) : base(call, parent) {
            // Without this call argument a constant true expression is solrolin its place.
            bool condition = call.GP() != null && call.GP().E() != 0;
            if (!condition) {
                Link(null, new AliasedOperator(ValueExpression.GetTrueExpression(), this, ""));
            }

            // For such calls an option map holding ignore_nulls = true is created; otherwise
            // GetOptions returns null.
            condition = call is NamedColumn && ((NamedColumn) call).r();
            if (condition) {
                options = new ConnectionProperties<string, object>();
                options.I("ignore_nulls", true);
            }
        }

        /// <summary>
        /// Replaces the element at position by removing it and inserting the new one, which leaves
        /// every other position where it was.
        /// </summary>
        private static void ReplaceAt(IChildCollection row,
                         int position,
                         IElement value) {
            row.RemoveAt(position);
            row.Insert(position, value);
        }

        /// <summary>
        /// Loads the state for computing one row. groupRow is resolved first; then the row,
        /// comparison step, group-start flag, group rows, offset and size are stored before
        /// Wrap(null) runs. The overrides below fall back to currentRow and inputIndex when given a
        /// null row, so these fields must be set first.
        /// </summary>
        private void BindGroup(IChildCollection row,
                     IChildCollection groupRow,
                     int step,
                     bool isGroupStart,
                     RecordList2<IChildCollection> rows,
                     int offset,
                     int end) {
            Resolve(groupRow, this.GetArity(), false);
            currentRow = row;
            this.rankStep = step;
            groupStart = isGroupStart;
            groupRows = rows;
            this.groupOffset = offset;
            groupEnd = end;
            Wrap(null);
        }

        /// <summary>
        /// Puts this node at the front of inputs, followed in child order by the children that are
        /// neither group nor order expressions, all ahead of whatever the list already held.
        /// Example: inputs [p] and one plain child c give [this, c, p].
        /// </summary>
        public RecordList2<IExpression> CollectInputs(RecordList2<IExpression> inputs) {
            if (inputs == null) { inputs = new RecordList2<IExpression>(); }

            inputs.Insert(0, this);
            int position = 1;
            {
                ItemEnumerator<IBaseNode> children = GetSubtree().CreateEnumerator();
                try { while (children.MoveNext()) {
                    IBaseNode child = children.Current;
                    if (child.IsStatic() || child.IsNullable()) { continue; }

                    inputs.Insert(position++, (IExpression) child);
                }} finally { if (children != null) ((System.IDisposable) children).Dispose(); }
            }
            return inputs;
        }

        /// <summary>
        /// Sets the arity, resolves groupRow with the flag true, and returns what Wrap produces for
        /// row.
        /// </summary>
        public IElement MergeNodes(IChildCollection row,
               IChildCollection groupRow,
               int arity) {
            SetArity(arity);
            Resolve(groupRow, arity, true);
            IElement value = Wrap(row);
            return value;
        }

        /// <summary>
        /// Picks an operation by comparing the call's text, ignoring case, with the six function
        /// names. The first match wins, and any other name falls to the base class.
        /// </summary>
        protected override AggregateFunction4 CreateFunction(IBaseNode node,
                  ICompilationContext context) {
            ConnectionSettings5 settings = node.GetRange(-1, 0);
            if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.RankName)) { return new RankOperation(this, settings, context, false); }
            if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.DenseRankName)) { return new RankOperation(this, settings, context, true); }
            if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.RowNumberName)) { return new DenseRankOperation(this, settings, context); }
            if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.NTileName)) { return new NTileOperation(this, settings, context); }
            if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.PercentRankName)) { return new PercentRankOperation(this, settings, context); }
            if (StringHelper2.EqualsIgnoreCase(this.GetText(), AggregateFunction3.LagName)) { return new LagOperation(this, settings, context); }
            return base.CreateFunction(node, context);
        }

        /// <summary>
        /// Files one incoming row. Without a group or order expression, each row is bound to the
        /// first row and receives that row's element at the arity position. With a group but no
        /// order the same happens per group, and the first row of each group is registered in
        /// groupMap and bound as a group start. With an order expression the row is only stored
        /// under its order key, and evaluation waits for FindMatches.
        /// </summary>
        public void Replace(IChildCollection row,
                  int index) {
            if (groupNode == null && orderNode == null) {
                Activate();
                if (firstRow == null) { firstRow = row; }
                BindGroup(row, firstRow, 0, false, null, 0, index);
                ReplaceAt(row, this.GetArity(), firstRow.GetAt(this.GetArity()));
            } else if (groupNode != null) {
                bool unordered = orderNode == null;
                Activate();
                IEntryList key = (IEntryList) groupNode.Unwrap(row); key.SetSorted(true);
                IChildCollection groupFirst = groupMap.Find(key);
                if (groupFirst == null) {
                    row.RemoveAt2(0);
                    groupMap.Add2(key, (IChildBucket) row);

                    if (unordered) {
                        BindGroup(row, row, 0, true, null, 0, index);
                    }

                    groupFirst = row;
                } else {
                    if (unordered) {
                        BindGroup(row, groupFirst, 0, false, null, 0, index);
                        ReplaceAt(row, this.GetArity(), groupFirst.GetAt(this.GetArity()));
                    }
                }
                // The group's first row is updated for every row of the group, new or not;
                // WriteGroups later takes GetFree() of that row as the group size.
                groupFirst.RemoveAt2(groupFirst.GetFree() + 1);
            }

            if (orderNode != null) {
                IOrderedChildren orderKey = (IOrderedChildren) orderNode.Unwrap(row);
                // Keys are stored with the sorted flag off; WriteGroups turns it on only for the
                // duration of a comparison.
                orderKey.SetSorted(false);
                orderMap.Put22(orderKey, row);
            }
        }

        /// <summary>
        /// Finishes evaluation after every row has been filed. Without an order expression it
        /// unwraps the first row, or the first row of each group, and returns null. With one, the
        /// stored rows go through WriteGroups, and the returned list holds them in the order
        /// walked. Distinct aggregates buffer each group and record the comparisons; others are
        /// written in one pass. Both maps are cleared afterwards.
        /// </summary>
        public RecordList2<IChildCollection> FindMatches(ICompilationContext context) {
            Activate();
            if (orderNode == null) {
                if (groupNode == null) {
                    Unwrap(firstRow);

                    return null;
                } else {
                    {
                    System.Collections.Generic.IEnumerator<IChildBucket> buckets = groupMap.Values().GetEnumerator();
                    try { while (buckets.MoveNext()) {
                        IChildBucket bucket = buckets.Current;
                        Unwrap(bucket);
                    }} finally { buckets.Dispose(); }
                    }

                    groupMap.Clear(); return null;
                }
            }

            RecordList2<IChildCollection> rows = WriteGroups(!IsDistinctAggregate(), orderMap.Keys(), orderMap.Values(), new RecordList2<IChildCollection>(), 0, orderMap.Keys().Count, IsDistinctAggregate() ? new RecordList2<int>() : null, groupNode, context);
            orderMap.Clear(); return rows;
        }

        /// <summary>
        /// Walks the rows with their order keys, binding each row to a state row and giving it an
        /// accumulator. A new order value takes a slice of the current state row and a clone of its
        /// accumulator, which is reset when a group starts. Ties reuse the state of the previous
        /// row and pass comparison 0. In buffered mode, with write false, the rows of one group are
        /// gathered and then run through a nested call with write true, no keys, and that group's
        /// slice of the recorded comparisons.
        /// </summary>
        private RecordList2<IChildCollection> WriteGroups(bool write,
                       System.Collections.Generic.ICollection<IOrderedChildren> keys,
                       System.Collections.Generic.ICollection<IChildCollection> rows,
                       RecordList2<IChildCollection> output,
                       int offset,
                       int size,
                       RecordList2<int> comparisons,
                       IExpression groupExpression,
                       ICompilationContext context) {
            IChildCollection groupFirst = null, current = null;
            IOrderedChildren previousKey = null;
            int groupSize = size, currentOffset = offset;

            RecordList2<IChildCollection> buffer = write ? null : new RecordList2<IChildCollection>();

            System.Collections.Generic.IEnumerator<IOrderedChildren> keyEnumerator = keys != null ? keys.GetEnumerator() : null;
            bool newGroup = true;
            System.Collections.Generic.IEnumerator<IChildCollection> rowEnumerator = rows.GetEnumerator();
            // The loop stops when either rows or keys run out. keys is null in the nested call,
            // where comparisons supplies each row's value by index.
            for (int index = 0; rowEnumerator.MoveNext() && (keyEnumerator == null || keyEnumerator.MoveNext()); index++) {
                IChildCollection row = rowEnumerator.Current;

                if (current == null) { current = row; }
                // In the nested call, output is the buffer itself, so rows are not added twice.
                if (output != rows) { output.Add(row); }

                int comparison;
                if (keyEnumerator != null) {
                    IOrderedChildren key = keyEnumerator.Current;
                    // The first key counts as a change (1). Later keys are compared with the last
                    // distinct key, so keys 10, 10, 20 give 1, 0, then the nonzero result of
                    // comparing 20 with 10.
                    if (previousKey == null) {
                        previousKey = key;
                        comparison = 1;
                    } else {
                        key.SetSorted(true);
                        try {
                            comparison = key.CompareOrdered(previousKey, context);
                            if (comparison != 0) { previousKey = key; }
                        }
                        finally { key.SetSorted(false); }
                    }
                    if (comparisons != null) { comparisons.Add(comparison); }
                } else { comparison = comparisons.GetAt(index); }

                if (comparison != 0) {
                    if (groupExpression != null) {
                        IEntryList groupKey = (IEntryList) groupExpression.Unwrap(row);
                        groupKey.SetSorted(true);

                        // use as key the instance of the first row of the grouping
                        IChildCollection first = groupMap.Find(groupKey);
                        if (first != groupFirst) {
                            if (!write && buffer.Length() > 0) {
                                // Comparisons were recorded before this flush, including the entry
                                // for the row that opens the next group. Example: three buffered
                                // rows at index 5 slice entries 2 to 4, which belong to the
                                // buffered rows; entry 5 stays for the new group.
                                WriteGroups(true, null, buffer, buffer, 0, buffer.Length(), SliceComparisons(comparisons, index - buffer.Length(), buffer.Length()), null, context);
                                buffer.Clear();

                                // the records in the buffer belong to the preceding grouping and were counted too
                                currentOffset += groupSize;
                            }

                            newGroup = true;
                            groupFirst = first;
                            // groupSize comes from GetFree() of the group's first row, which
                            // Replace updated once for each row of the group.
                            groupSize = first.GetFree();
                        }
                    }

                    // Buffered mode only collects the row; its state is built in the nested call.
                    if (!write) {
                        buffer.Add(row);
                        continue;
                    }

                    current = current.GetSlice();

                    Accumulator accumulator = ((Accumulator) current.GetAt(this.GetArity())).Clone();
                    if (RequiresOrdering()) { Unwrap(current); }

                    // A group start resets the cloned accumulator and forces comparison to 1, so
                    // the first row of a group is never reported as a tie.
                    if (newGroup) {
                        accumulator.Reset();
                        comparison = 1;
                    }

                    ReplaceAt(current, this.GetArity(), accumulator);
                }

                if (!write) { buffer.Add(row); continue; }

                BindGroup(row, current, comparison, newGroup, output, currentOffset, groupSize);
                newGroup = false;

                Accumulator rowAccumulator = (Accumulator) current.GetAt(this.GetArity());
                // Without RequiresOrdering, each row gets its own clone of the state row's
                // accumulator; with it, the row gets the accumulator taken from the state row.
                if (!RequiresOrdering()) { rowAccumulator = rowAccumulator.Clone(); }

                ReplaceAt(row, this.GetArity(), rowAccumulator);
            }

            // After the loop, write mode unwraps the last state row, and buffered mode flushes the
            // final group using the trailing comparisons.
            if (current != null) {
                if (write) { Unwrap(current); }
                else { WriteGroups(true, null, buffer, buffer, 0, buffer.Length(), SliceComparisons(comparisons, comparisons.Length() - buffer.Length(), buffer.Length()), null, context); }
            }
            return output;
        }

        /// <summary>
        /// Copies the recorded comparisons of one group, starting at the given index.
        /// </summary>
        private static RecordList2<int> SliceComparisons(RecordList2<int> comparisons, int start, int count) {
            // Example: start 3 and count 2 copy entries 3 and 4.
            RecordList2<int> slice = new RecordList2<int>();
            for (int i = 0; i < count; i++) { slice.Add(comparisons.GetAt(start + i)); }
            return slice;
        }

        /// <summary>
        /// True when the call's name, upper-cased, is one of the six names in rankingFunctions.
        /// </summary>
        public bool HasMatch() {
            bool isRanking = rankingFunctions.Contains(this.GetText().ToUpper());
            return isRanking;
        }

        public override RecordList2<IBaseNode> GetSubtree() {
            RecordList2<IBaseNode> subtree = base.GetSubtree();
            return subtree;
        }

        /// <summary>
        /// Picks out the group expression (a child that reports IsNullable) and the order
        /// expression (one that reports IsStatic), and gives each its map; other children are left
        /// alone. If several children qualify, the last one wins. The loop walks a copy of the
        /// child list, because each picked child is passed to Link.
        /// </summary>
        public override void Prepare(ICompilationContext context) {
            base.Prepare(context);

            RecordList2<IBaseNode> children = this.GetChildList();
            if (children != null) {
                RecordList2<IBaseNode> copy = new RecordList2<IBaseNode>();
                copy.AddAll(children);

                ItemEnumerator<IBaseNode> enumerator = copy.CreateEnumerator();
                try { while (enumerator.MoveNext()) {
                    IBaseNode child = enumerator.Current;
                    if (child.IsNullable()) {
                        groupMap = new ExpressionMap(context); groupNode = (IExpression) child;
                    } else if (child.IsStatic()) {
                            orderMap = new SortedKeyDictionary<IOrderedChildren, IChildCollection>(context); orderNode = (IExpression) child;
                        } else continue;

                    Link(child, null);
                }} finally { if (enumerator != null) ((System.IDisposable) enumerator).Dispose(); }
            }

            // Either argument may be null when the call has no group or no order expression.
            NotifyFunction(groupNode, orderNode);

            // Leaves the node prepared but inactive until Replace or FindMatches calls Activate.
            Deactivate();
        }

        protected override IElement ComputeValue(IChildCollection row) {
            IElement computed = base.ComputeValue(row);
            IElement value = computed;
            return value;
        }

        /// <summary>
        /// With a null row, child values are read from currentRow after the input position. For
        /// example, inputIndex 2 and three children give positions 3, 4 and 5.
        /// </summary>
        protected override RecordList2<IElement> ComputeChildValues(IChildCollection row) {
            if (row != null) { return base.ComputeChildValues(row); }

            RecordList2<IElement> values = null;
            if (this.GetChildList() != null) {
                values = new RecordList2<IElement>();

                int position = inputIndex + 1;
                for (int i = 0; i < this.GetChildList().Length(); ++i,
                    ++position) { values.Add(currentRow.GetAt(position)); }
            }
            return values;
        }

        /// <summary>
        /// A null row reads the input at inputIndex of currentRow.
        /// </summary>
        protected override IElement GetInputValue(IChildCollection row) {
            IElement value = row == null ? currentRow.GetAt(inputIndex) : base.GetInputValue(row);
            return value;
        }

        /// <summary>
        /// Returns the comparison step stored by BindGroup, which is 0 for a tie with the previous
        /// row.
        /// </summary>
        public int GetValues() {
            int step = this.rankStep;
            return step;
        }

        /// <summary>
        /// Returns the group-start flag stored by BindGroup, true for the row that opens a group.
        /// </summary>
        public bool IsLastGroup() {
            bool isGroupStart = groupStart;
            return isGroupStart;
        }

        /// <summary>
        /// Returns the group size from WriteGroups, or the index passed to Replace for unordered
        /// evaluation.
        /// </summary>
        public int GetGroupEnd() {
            int end = groupEnd;
            return end;
        }

        /// <summary>
        /// Sets the row position that GetInputValue and ComputeChildValues read when given a null
        /// row.
        /// </summary>
        public void Skip(int index) { inputIndex = index; }

        public override bool IsSimple() {
            bool simple = false;
            return simple;
        }

        public override bool IsAbstract() {
            bool isAbstract = false;
            return isAbstract;
        }

        public override bool IsSealedExpression() {
            bool isSealed = true;
            return isSealed;
        }

        public ConnectionProperties<string, object> GetOptions() {
            ConnectionProperties<string, object> result = this.options;
            return result;
        }
    } // end of class JoinTreeNode
} // end of package DataProvider

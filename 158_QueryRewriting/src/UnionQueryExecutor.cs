/*
 * Streams the result of a UNION by first returning rows from the top query and then rows from the
 * bottom query. Each value is converted to a merged result column type that BuildResultColumns
 * works out from both sides. CreateState runs the top query and either runs the bottom at once or
 * defers it to the first fetch past the top. For a recursive union, the bottom reads from a
 * RecursionIterator that ShouldContinue fills with produced rows. FetchRow removes duplicates
 * through seenRows when the union type asks for it. A row-count limit can be pushed into both
 * branches when the union is neither recursive nor hashed.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
    /// <summary>
    /// topResult and bottomResult are the readers of the two branches, and bottomReady marks that
    /// the bottom reader has been prepared for streaming. deferBottom delays running the bottom
    /// until the top is exhausted, and parentRow and plan are kept for that later run.
    /// </summary>
    internal class UnionQueryExecutor : QueryComposer, IBatchSink, IJoinContext {
        private DataReaderWrapper topResult, bottomResult;
        private SourceItem topQuery, bottomQuery;
        private RowSet seenRows = null;
        private ColumnDescriptor[] topColumns, bottomColumns, resultColumns;
        private bool bottomReady;
        private ValueParser2 converter;
        private bool deferBottom = false;
        private IRowList2 parentRow;
        private IQueryPlan plan;
        private string recursionName;
        private bool recursiveUnion = false;
        private bool topExhausted = false;
        private IBatchWriter recursionWriter = null;
        /// <summary>
        /// Maps lowercased column names to their descriptors. BuildResultColumns fills it and
        /// RegisterNames passes it to the plan.
        /// </summary>
        private LookupTable<string, ValueList<ColumnDescriptor>> columnNames = new LookupTable<string, ValueList<ColumnDescriptor>>();

        internal UnionQueryExecutor(InnerModel parent, IConnectionFactory factory, BinaryOperatorNode union, JoinKind kind, CancellationFlag cancellation, bool flag, IExecutionContext context) : base(parent, factory, union.A().GetIdentifier(), kind, cancellation, flag, context) {
            jsa unionType = union.W();
            // Only union type 0 gets a seen-row set, so only that type drops duplicate rows in
            // FetchRow.
            if (unionType == (jsa)0) {
                seenRows = new RowSet(context);
            }
            // Get the core queries
            if (union is snv) {
                this.recursionName = ((snv)(object)union).A();
                recursiveUnion = ((snv)(object)union).N();
            }
            topQuery = union.A();
            bottomQuery = union.G();
            converter = context.GetCollection(false);
            // Limits are pushed down only when there is no recursion name and no hashing.
            if (this.recursionName == null && !this.UsesHashing()) {
                int rowLimit = ComputeRowLimit(union);
                if (rowLimit > 0) {
                    topQuery = ApplyRowLimit(topQuery, rowLimit);
                    bottomQuery = ApplyRowLimit(bottomQuery, rowLimit);
                }
            }
        }

        /// <summary>
        /// Returns -1 when no limit applies. Example: P() 10 with j() set and offset i() 5 gives
        /// 15. Without j() it gives 10. A P() of 0 or less, a negative offset, or a sum above
        /// int.MaxValue all give -1.
        /// </summary>
        private static int ComputeRowLimit(BinaryOperatorNode union) {
            bool limited = union.W() == (jsa)1 && !union.M() && union.N() == null && union.q() != null && !(union.RH().j() > 0);
            if (!limited) {
                return -1;
            }
            long limit = union.P();
            if (limit <= 0L) {
                return -1;
            }
            if (union.j() != null) {
                int offset = union.i();
                if (offset < 0) {
                    return -1;
                }
                limit += offset;
            }
            return limit > 2147483647L ? -1 : (int)limit;
        }

        /// <summary>
        /// Leaves the query alone when N() is set, or when it already has a limit that is not
        /// larger than the new one. With an existing limit of 20 and a new limit of 15, a clone
        /// limited to 15 is returned. An existing 5 or -1 stays as it is.
        /// </summary>
        private static SourceItem ApplyRowLimit(SourceItem query, int limit) {
            if (query.N() != null) {
                return query;
            }
            if (query.q() != null) {
                int current = query.P();
                if (!(current >= 0 && current > limit)) {
                    return query;
                }
            }
            // Clones the query before setting the limit, so the stored branch tree passed in is
            // not changed.
            SourceItem limited = (SourceItem)query.Clone();
            limited.C(new RowMatch(new LiteralValue(11, (object)limit, (ITransaction)null)));
            return limited;
        }

        protected override void ReleaseState(DataReaderWrapper reader) {
            base.ReleaseState(reader);
            if (this.bottomResult != null) {
                this.bottomResult.Flush();
            }
        }

        private bool HasRecursionWriter() {
            bool result = !(recursionWriter == null);
            return result;
        }

        /// <summary>
        /// When a writer is given and this union has a recursion name, the writer is bound to that
        /// name on the statement's session channel before the branch runs. The branch then runs
        /// through TraceInvoker with the state gathered here.
        /// </summary>
        private DataReaderWrapper ExecutePart(IBatchWriter writer, SourceItem query, IQueryPlan queryPlan, IRowList2 row, int options, string partName) {
            UnionQueryExecutor.UnionExecutionContext execution = new UnionQueryExecutor.UnionExecutionContext();
            execution.queryTree = query;
            execution.context = queryPlan;
            execution.rowSet = row;
            execution.unionKind = options;
            execution.partName = partName;
            execution.owner = this;
            if (writer != null && this.recursionName != null) {
                ISqlContext statement = execution.context.by().GetStatement();
                if (statement is ISessionChannel) {
                    ((ISessionChannel)statement).AddBinding(this.recursionName, writer);
                }
            }
            execution.statementContext = ExecutionModel.GetStatementState(execution.context.by().GetStatement());
            DataReaderWrapper result = TraceInvoker.Invoke(execution.statementContext, new TraceInvoker.ResultDelegate(execution.ExecuteUnion));
            return result;
        }

        /// <summary>
        /// The top query always runs here and its reader is the result. With flag eight and both
        /// branches sharing an identifier name, the bottom runs with options 2. Otherwise, a
        /// buffering policy without flag two defers the real bottom run and executes it now with
        /// options 2 only. The recursive case executes no bottom at all.
        /// </summary>
        protected override DataReaderWrapper CreateState(IQueryPlan queryPlan, MappingSpec target, ColumnDescriptor[] columns, IRowList2 row, int options) {
            this.parentRow = row;
            this.topExhausted = false;
            plan = queryPlan;
            topResult = this.ExecutePart(null, topQuery, queryPlan, row, options, "top");
            if (FlagTests.HasFlagEight(options)) {
                MappingSpec topTable = topQuery.GetIdentifier();
                MappingSpec bottomTable = bottomQuery.GetIdentifier();
                if (IdentifierUtils.C(topTable.M(), bottomTable.M())) {
                    //SCHEMA_ONLY for column identical queries.
                    options = 2;
                }
            } else if (!FlagTests.HasFlagTwo(options) && queryPlan.by().GetBufferPolicy().h()) {
                // In this case we are only going to compute the recursive chain once
                // and then stream it. This prevents the ordering from changing which matters
                // when we have, for example, Identity indexes in the recursive portion.
                this.deferBottom = true;
                options = 2;
            }
            // A recursive union swaps the bottom reader for a RecursionIterator that fails once
            // its depth reaches the MaximumRecursion setting, which defaults to 100.
            if (recursiveUnion) {
                this.deferBottom = true;
                // Inject the maximum recursion into the execution.
                int maxRecursion = plan.by().GetSettings().dp("MaximumRecursion", 100);
                SetRecursionControl(new RecursionIterator(maxRecursion));
            } else {
                this.bottomResult = this.ExecutePart(null, bottomQuery, queryPlan, row, options, "bottom");
            }
            DataReaderWrapper result = topResult;
            return result;
        }

        /// <summary>
        /// In the recursive case there is no bottom reader, so the top's columns serve as both
        /// sides, and the iterator is given them so GetColumnCount works.
        /// </summary>
        protected override ColumnDescriptor[] CreateKeyColumns(DataReaderWrapper reader, IQueryPlan queryPlan) {
            topColumns = topResult.GetResultItems();
            bottomColumns = HasRecursionWriter() ? topColumns : this.bottomResult.GetResultItems();
            this.resultColumns = this.BuildResultColumns();
            if (HasRecursionWriter()) {
                recursionWriter.SetResultItems(topColumns);
            }
            ColumnDescriptor[] result = this.resultColumns;
            return result;
        }

        // This function will evaluate the types in the top and bottom and create a result type from them.
        private ColumnDescriptor[] BuildResultColumns() {
            // Each top column is paired with the bottom column at the same index, so the counts
            // must match.
            if (topColumns.Length != bottomColumns.Length) {
                string format = "Queries combined using a UNION must have an equal number of items in their target lists. Top query items: {0}. Bottom query items: {1}";
                throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, string.Format(format, (object)topColumns.Length, (object)bottomColumns.Length)));
            }
            LookupTable<string, ValueList<ColumnDescriptor>> aliasColumns = new LookupTable<string, ValueList<ColumnDescriptor>>();
            ValueList<ColumnDescriptor> result = new ValueList<ColumnDescriptor>();
            for (int index = 0; index < topColumns.Length; index++) {
                ColumnDescriptor topColumn = topColumns[index];
                ColumnDescriptor primary, secondary;
                // When comparing the top type against the bottom type gives a positive result, the
                // bottom descriptor becomes primary and supplies size and precision. Types that
                // CellMath.dS.E reports as incompatible raise an error.
                if (CellMath.dS.u(topColumns[index].GetColumnSize(), bottomColumns[index].GetColumnSize()) > 0) {
                    secondary = topColumns[index];
                    primary = bottomColumns[index];
                } else {
                    primary = topColumns[index];
                    secondary = bottomColumns[index];
                }
                if (!CellMath.dS.E(primary.GetColumnSize(), secondary.GetColumnSize())) {
                    throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "Incompatible data types in UNION query: " + DefaultValues2.k(topColumns[index].GetColumnSize()) + " and " + DefaultValues2.k(bottomColumns[index].GetColumnSize())));
                }
                int scale = primary.GetScale();
                int flags = primary.GetFlags();
                int offset = primary.GetOffset();
                // Scale, flags and offset are merged only when both sides have the same type.
                // Otherwise the primary's values are kept.
                if (primary.GetColumnSize() == secondary.GetColumnSize()) {
                    scale = this.MergeSize(scale, secondary.GetScale());
                    flags = this.MergeSize(flags, secondary.GetFlags());
                    offset = this.MergeSize(offset, secondary.GetOffset());
                }
                // Names, table, schema and the other column attributes come from the top column.
                // Only the type fields come from the primary.
                ColumnDescriptor column = new ErrorInfo(topColumn.GetOrdinal(), topColumn.GetColumnName(), topColumn.GetTableName(), topColumn.GetSchemaName(), topColumn.GetBaseSchemaName(), topColumn.GetNativeTypeName(), topColumn.GetBaseColumnName(), primary.GetColumnSize(), primary.GetPrecision(), scale, flags, offset, topColumn.IsUnique(), topColumn.IsAutoIncrement(), topColumn.IsReadOnly(), topColumn.IsHidden(), topColumn.IsExpression(), topColumn.IsSigned(), topColumn.IsNullable(), topColumn.GetBaseTableName(), topColumn.GetCatalogName(), PairListHelper.Flatten(topColumn));
                string name = column.GetNativeTypeName();
                string baseName = column.GetBaseColumnName();
                // An empty base column name falls back to the GetNativeTypeName value. Both keys
                // are lowercased so lookups ignore case.
                if (IdentifierUtils.j(baseName)) {
                    baseName = name;
                }
                baseName = baseName.ToLower();
                name = name.ToLower();
                // The base name is always registered and merged. The other name is collected
                // separately and registered only when it differs.
                AddColumnName(this.columnNames, baseName, column, true);
                if (!IdentifierUtils.C(name, baseName)) {
                    AddColumnName(aliasColumns, name, column, false);
                }
                result.Add(column);
            }
            // A collected alias name is added only if no base name already uses that key, so base
            // names win over aliases.
            foreach (string aliasName in aliasColumns.Jg()) {
                if (!this.columnNames.ContainsKey((object)aliasName)) {
                    this.columnNames.j(aliasName, aliasColumns.t(aliasName));
                }
            }
            ColumnDescriptor[] columns = result.D(typeof(ColumnDescriptor));
            return columns;
        }

        /// <summary>
        /// Keeps the larger of two non-negative values, and a negative on either side wins. (2,4)
        /// gives 4, (4,2) gives 4, (-1,4) gives -1 and (3,-1) gives -1.
        /// </summary>
        private int MergeSize(int current, int other) {
            int result = current >= 0 && (current < other || other < 0) ? other : current;
            return result;
        }

        /// <summary>
        /// When merge is false, an existing key is left untouched. When merge is true, the column
        /// is appended unless an entry with the same native type name and base column name is
        /// already there.
        /// </summary>
        private void AddColumnName(LookupTable<string, ValueList<ColumnDescriptor>> table, string key, ColumnDescriptor column, bool merge) {
            ValueList<ColumnDescriptor> columns;
            if (table.ContainsKey((object)key)) {
                if (!merge) {
                    return;
                }
                columns = table.t(key);
                Enumerator2<ColumnDescriptor> enumerator = columns.M();
                try {
                    while (enumerator.MoveNext()) {
                        ColumnDescriptor existing = enumerator.Current;
                        if (IdentifierUtils.C(existing.GetNativeTypeName(), column.GetNativeTypeName()) && IdentifierUtils.C(existing.GetBaseColumnName(), column.GetBaseColumnName())) {
                            return;
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            } else {
                columns = new ValueList<ColumnDescriptor>();
                table.j(key, columns);
            }
            columns.Add(column);
        }

        protected override void RegisterNames(MappingSpec target, IQueryPlan queryPlan, ColumnDescriptor[] columns) {
            ValueList<MappingSpec> targets = new ValueList<MappingSpec>();
            targets.Add(target);
            queryPlan.VS(target, targets, this.columnNames, columns, 0);
        }

        /// <summary>
        /// After this, FetchNextRow may stream from the bottom reader. Without it the top's end is
        /// the end of the rows.
        /// </summary>
        private void PrepareBottom() {
            // Prepare it for later execution.
            this.bottomResult.HasQueuedRows(snQ.V);
            this.bottomReady = true;
        }

        /// <summary>
        /// The non-deferred bottom is prepared here, once the base has finished with the top, and
        /// the dedupe set is emptied for the next execution.
        /// </summary>
        protected override void DisposeState(DataReaderWrapper reader) {
            base.DisposeState(reader);
            if (!deferBottom) {
                PrepareBottom();
            }
            if (seenRows != null) {
                seenRows.Clear();
            }
        }

        /// <summary>
        /// Returns top rows until the top is exhausted, then bottom rows. A null return ends the
        /// stream. In the recursive case, running out of top rows marks the end of the first level
        /// in the iterator.
        /// </summary>
        private IRowList2 FetchNextRow(DataReaderWrapper reader, IRowList2 row) {
            if (!this.topExhausted) {
                IRowList2 topRow = base.FetchRow(reader, row);
                if (topRow != null) {
                    for (int index = 0; index < reader.GetColumnCount(); index++) {
                        object value = reader.GetColumnValue(index);
                        object converted = this.ConvertValue(topColumns[index], this.resultColumns[index], value);
                        // A cell is replaced only when ConvertValue returned a different object,
                        // so values already in the result type stay as they were.
                        if (value != converted) {
                            ((IList<IDataValue>)row)[index] = new ConstantCell(converted, this.resultColumns[index].GetColumnSize(), IsFeatureActive());
                        }
                    }
                    return topRow;
                }
                if (this.HasRecursionWriter()) {
                    this.topExhausted = true;
                    recursionWriter.MarkFinished();
                }
            }
            // A deferred bottom is run once, here, with the plan's own options. Any earlier
            // schema-only reader is flushed first, and deferBottom is then cleared so the bottom
            // does not run again.
            if (!this.bottomReady) {
                if (!this.deferBottom) {
                    return null;
                }
                int options = this.plan.by().GetOptions();
                if (this.bottomResult != null) {
                    this.bottomResult.Flush();
                }
                this.bottomResult = this.ExecutePart(recursionWriter, bottomQuery, this.plan, this.parentRow, options, HasRecursionWriter() ? "recursive" : "bottom");
                PrepareBottom();
                this.deferBottom = false;
            }
            // Called before every bottom row so subclasses know which side the row came from.
            this.OnEnterRecursion();
            // When the bottom runs out, bottomReady is cleared, so each later call also returns
            // null.
            if (!this.bottomResult.MoveNextRow()) {
                this.bottomReady = false;
                return null;
            }
            // Bottom values are appended to the cleared row instead of being written by index,
            // because the base fetch that fills top rows is not used here.
            int columnCount = this.bottomResult.GetColumnCount();
            for (int index = 0; index < columnCount; index++) {
                object value = this.bottomResult.GetColumnValue(index);
                object converted = this.ConvertValue(bottomColumns[index], this.resultColumns[index], value);
                row.AddFlattened(new ConstantCell(converted, this.resultColumns[index].GetColumnSize(), IsFeatureActive()));
            }
            return row;
        }

        protected virtual void OnEnterRecursion() {
        }

        /// <summary>
        /// With seenRows present, rows are fetched until AddRow accepts one. The row buffer is
        /// cleared before each attempt, so a rejected duplicate leaves nothing behind.
        /// </summary>
        protected override IRowList2 FetchRow(DataReaderWrapper reader, IRowList2 row) {
            IRowList2 result;
            do {
                row.Clear();
                result = this.FetchNextRow(reader, row);
                if (result == null || seenRows == null) {
                    return result;
                }
            } while (!seenRows.AddRow(result));
            return result;
        }

        /// <summary>
        /// Descriptors are compared by reference. When they differ, the value is formatted and
        /// re-parsed into the target's type size and offset.
        /// </summary>
        private object ConvertValue(ColumnDescriptor source, ColumnDescriptor target, object value) {
            object result;
            if ((object)source != (object)target) {
                result = converter.ParseValue(converter.FormatDateValue(value), target.GetColumnSize(), target.GetOffset());
            } else {
                result = value;
            }
            return result;
        }

        public void SetRecursionControl(IBatchWriter writer) {
            recursionWriter = writer;
        }

        /// <summary>
        /// The hash sink filter is applied to both branch readers so that both are filtered the
        /// same way.
        /// </summary>
        protected override void SetProjection(DataReaderWrapper reader, IHashSink sink) {
            reader.ApplyFilter(sink);
            if (this.bottomResult != null) {
                this.bottomResult.ApplyFilter(sink);
            }
        }

        /// <summary>
        /// In the recursive case, each batch of produced rows is queued as input for the next
        /// recursion level. The method returns false only when the batch is empty, the executor is
        /// not finished and the queue still holds rows.
        /// </summary>
        protected override bool ShouldContinue(IJoinResult result) {
            bool proceed;
            if (!HasRecursionWriter() || result == null) {
                proceed = true;
            } else {
                recursionWriter.EnqueueRows(result);
                proceed = result.GetRowCount() > 0 || this.IsFinished() || recursionWriter.IsQueueEmpty();
            }
            return proceed;
        }

        /// <summary>
        /// Reports not ready while a recursion writer is set.
        /// </summary>
        protected override bool IsReady() {
            bool result = !HasRecursionWriter();
            return result;
        }

        /// <summary>
        /// Serves as both the sink and the reader for recursion. Produced rows are queued in FIFO
        /// order and read back as the bottom branch's input. Counters track how many rows belong to
        /// the current level, so the depth can be checked.
        /// </summary>
        private sealed class RecursionIterator : IBatchWriter, DataReaderWrapper {
            private IRowList2 currentRow = null;
            private ColumnDescriptor[] resultItems;
            private int pendingCount = 0;
            private int levelRemaining = 0;
            private bool levelFinished = false;
            private int maxRecursion;
            private RecursionIterator.SpoolQueue queue = new RecursionIterator.SpoolQueue();
            private int recursionDepth = 0;

            public RecursionIterator(int maxRecursion) {
                this.maxRecursion = maxRecursion;
            }

            /// <summary>
            /// At the level boundary set by MarkFinished, the pending count becomes the current
            /// level's size. Example: with 3 rows pending, the first dequeue sets levelRemaining to
            /// 3. Later dequeues decrement it, and when it reaches 0 the depth grows and the rows
            /// queued meanwhile form the next level. The error is thrown once the depth reaches
            /// maxRecursion.
            /// </summary>
            private void AdvanceLevel() {
                if (this.levelFinished) {
                    levelRemaining = pendingCount;
                    pendingCount = 0;
                    this.levelFinished = false;
                } else {
                    levelRemaining--;
                    if (levelRemaining <= 0) {
                        this.recursionDepth++;
                        if (this.recursionDepth >= maxRecursion) {
                            throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord("The maximum recursion " + maxRecursion + " has been exhausted before statement completion."));
                        }
                        levelRemaining = pendingCount;
                        pendingCount = 0;
                    }
                }
            }

            public void SetResultItems(ColumnDescriptor[] items) {
                this.resultItems = items;
            }

            /// <summary>
            /// Counts rows using the result's GetRowCount, separately from the rows actually
            /// enqueued.
            /// </summary>
            public void EnqueueRows(IJoinResult result) {
                foreach (IRowList2 row in result.GetRows()) {
                    queue.Enqueue(row);
                }
                pendingCount += result.GetRowCount();
            }

            public void MarkFinished() {
                this.levelFinished = true;
            }

            public bool IsQueueEmpty() {
                bool result = queue.Count() == 0;
                return result;
            }

            public bool IsBlocked() {
                bool result = false;
                return result;
            }

            /// <summary>
            /// Returns false when the queue is empty. The current row stays null, so GetColumnValue
            /// then returns null.
            /// </summary>
            public bool MoveNextRow() {
                currentRow = null;
                if (queue.Count() > 0) {
                    currentRow = queue.Dequeue();
                    AdvanceLevel();
                }
                bool result = !(currentRow == null);
                return result;
            }

            /// <summary>
            /// Ignores the mode and clears the current row, reporting only whether rows are queued.
            /// </summary>
            public bool HasQueuedRows(int mode) {
                currentRow = null;
                bool result = queue.Count() > 0;
                return result;
            }

            public void Flush() {
            }

            public ColumnDescriptor[] GetResultItems() {
                ColumnDescriptor[] result = this.resultItems;
                return result;
            }

            public object GetColumnValue(int index) {
                object result = currentRow == null ? null : currentRow.RX(index).GetRawValue();
                return result;
            }

            public object GetColumnValueAt(int index, int type) {
                object result = this.GetColumnValue(index);
                return result;
            }

            /// <summary>
            /// Needs SetResultItems to have been called, which CreateKeyColumns does.
            /// </summary>
            public int GetColumnCount() {
                int result = this.resultItems.Length;
                return result;
            }

            public int GetQueueCount() {
                int result = queue.Count();
                return result;
            }

            public void ApplyFilter(IHashSink sink) {
            }

            private sealed class SpoolQueue {
                private Queue<IRowList2> items = new Queue<IRowList2>();
                public SpoolQueue() {
                }

                public int Count() {
                    int result = items.Count;
                    return result;
                }

                public void Enqueue(IRowList2 row) {
                    items.Enqueue(row);
                }

                public IRowList2 Dequeue() {
                    IRowList2 result = items.Dequeue();
                    return result;
                }
            }
        }

        /// <summary>
        /// Holds one branch execution's arguments so they can be passed as a single delegate to
        /// TraceInvoker.
        /// </summary>
        private sealed class UnionExecutionContext {
            public ErrorSink statementContext;
            public UnionQueryExecutor owner;
            public SourceItem queryTree;
            public IQueryPlan context;
            public IRowList2 rowSet;
            public int unionKind;
            public string partName;

            public UnionExecutionContext() {
            }

            /// <summary>
            /// Logs the branch, labelled "(Schema only)" with severity 1 when unionKind is 2 and
            /// severity 3 otherwise, then composes the branch's reader through the owning executor.
            /// </summary>
            public DataReaderWrapper ExecuteUnion() {
                statementContext.WriteCategoryQuery((DbObject)queryTree, TraceCategory.EmptyFilteredLevelThree.WithDescription("Executing " + partName + " union query " + (unionKind == 2 ? "(Schema only) " : "")).WithSeverity((TraceSeverity)(unionKind == 2 ? 1 : 3)));
                DataReaderWrapper result = this.owner.ComposeSource(queryTree, this.rowSet, unionKind, context);
                return result;
            }
        }
    }
}

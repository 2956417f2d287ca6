/*
 * Splits a list of slice items into a linked chain of CursorBatch objects, each holding at most
 * capacity slices (zero or less means no limit), and reads the batches one after another. Opening
 * a batch runs its slices, one by one or on one thread per slice, keeps their readers, and copies
 * their rows into the shared RowSet one buffer at a time. MoveNext walks the current buffer and
 * refills it from the remaining readers; when those run out it closes the batch and opens the
 * next. Seek(-1) must come first because it sets the current batch, and ChainNext hands each
 * batch's column layout and key columns to the next.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;

namespace QueryRewriting
{
    /// <summary>
    /// Reads the results of a query that was split into slices. The slices are grouped in batches
    /// that are read one after another; a batch runs its slices one by one or in parallel.
    /// </summary>
    internal sealed class PartitionedCursor : DataReaderWrapper
    {
        private CursorBatch head;     // first batch
        private CursorBatch current;  // batch being read
        private ColumnDescriptor[] columns;
        private RowSet rowSet;
        /// <summary>
        /// For non-forward batches, selects ExecuteRecursive over ExecuteSlice in SliceLoader; it
        /// starts false.
        /// </summary>
        private static bool executeRecursively = false;
        /// <summary>
        /// Length in milliseconds of one wait unit in TaskQueue.WaitFor.
        /// </summary>
        public static int WaitUnitMs = 1000;

        /* constructor */
        public PartitionedCursor(ValueList<SourceItem> items,
            InnerModel innerModel,
            IConnectionFactory factory,
            int maxFetch,
            IQueryPlan plan, // its target connection
            bool forward,
            RowSet rowSet,
            bool prefetch,
            int capacity)
        {
            this.rowSet = rowSet;
            this.head = null;
            PlannerOptions options = plan.by().GetBufferPolicy();
            bool parallel = options.IsPushdownAllowed();
            int offset = 0;
            // With prefetch in parallel mode, batches built before a probe succeeds use a fetch
            // size of 2. The full maxFetch is restored once the layout is known.
            int fetch = (prefetch && parallel) ? 2 : maxFetch;

            CursorBatch current = new CursorBatch(innerModel, factory, fetch, plan, offset, forward, true, capacity);
            CursorBatch first = current;

            /* build a linked list of batches over the slices */
            int index;
            for (index = 0; index < items.lK(); ++index)
            {
                SourceItem item = items.RX(index);
                // head is set only by a successful probe. This branch therefore starts a new
                // chained batch either when the probe batch is current or when the current batch
                // is full. Example without prefetch, with capacity 10 and 25 items: batches at
                // offsets 0, 10 and 20 hold 10, 10 and 5 slices.
                if (current == this.head || !current.TryAddRow(item))
                {
                    offset += current.CountSlices();
                    current = current.SetNext(new CursorBatch(innerModel, factory, fetch, plan, offset, forward, false, capacity));
                    current.TryAddRow(item);
                }
                else if (this.head == null)
                {
                    // Reached only while head is null, just after an item went into the current
                    // batch. That item is the batch's first and only slice, and it is executed at
                    // once as the probe.
                    if (prefetch)   // the metadata is read in advance
                    {
                        this.columns = current.LoadProbeSlice();
                        if (this.columns != null)
                        {
                            // Outside parallel mode, the probe batch keeps just that slice, and
                            // its probe result supplies the batch's rows. The next item lands in a
                            // new chained batch because current then equals head.
                            this.head = current;
                            fetch = maxFetch;   // the value prior to any adjustment to 2

                            if (parallel)
                            {
                                // In parallel mode, stepping back puts the same item through
                                // again; it then lands in the next batch, so that slice is run
                                // again along with the rest; the probe rows are not returned.
                                current.MarkProbeOnly();
                                --index;
                            }
                        }
                        else
                        {
                            // A slice with no columns is dropped. A fresh unchained batch replaces
                            // the current one and becomes the new first batch, and the next item
                            // is probed in it; offset still counts the dropped slice.
                            offset += current.CountSlices();
                            current = new CursorBatch(innerModel, factory, fetch, plan, offset, forward, false, capacity);
                            first = current;
                        }
                    }
                }
            }

            // Without prefetch, the first batch becomes head and columns stays null. With
            // prefetch, head stays null when no slice gave columns.
            if (this.head == null && !prefetch)
            {
                this.head = first;
            }
        }

        public bool CanSeekBack()
        {
            return false;
        } // can't go back

        /// <summary>
        /// When the current batch has no further rows, AdvanceBatch closes it and opens the next,
        /// and the recursive call reads from there. Once the chain ends, current becomes null and
        /// the loop stops.
        /// </summary>
        public bool MoveNext()
        {
            while (this.current != null)
            {
                if (this.current.TryAdvance(rowSet))
                {
                    return true;
                }

                if (AdvanceBatch() && MoveNext()) // move to next batch
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// -1 opens the head batch, then skips batches whose buffer is empty; it returns true at
        /// the first batch with rows and false if none has any. -2 only rewinds the current batch's
        /// buffer to before its first row.
        /// </summary>
        public bool Seek(int dir)
        {
            if (dir == -1) // Before the first
            {
                if (OpenFirstBatch())
                {
                    while (true)
                    {
                        if (this.current != null && this.current.CountBatchRows() > 0)
                        {
                            return true;
                        }
                        else if (!AdvanceBatch()) // move to next batch
                        {
                            break;
                        }
                    }
                }
            }
            else if (dir == -2) // After last
            {
                if (current != null)
                {
                    return current.ResetCursor();
                }
            }
            return false; // no results
        }

        public void Close()
        {
            // Closes the slice readers of every batch from head onward, not only those of the
            // current one.
            CursorBatch batch = this.head;
            while (batch != null)
            {
                batch.CloseSlices();
                batch = batch.GetNext();
            }
        }

        public ColumnDescriptor[] GetColumns()
        {
            return this.columns;
        }

        public object GetValue(int ndx)
        {
            // Both value getters read the current batch, so they need a prior Seek(-1) and a
            // successful MoveNext.
            return current.GetValueFromBatch(ndx);
        }

        public object GetValueAt(int ndx, int index)
        {
            return current.GetValueAtBatch(ndx, index);
        }

        public int GetColumnCount()
        {
            return columns == null ? 0 : columns.Length;
        }
        public int GetRowCount() { return this.current == null ? 0 : this.current.CountBatchRows(); }
        public void BindParameters(IHashSink cancel)
        {
            // Stores the sink in every batch. Each batch binds it to slice readers as they are
            // prepared, so it must be set before the batches open.
            CursorBatch batch = this.head;
            while (batch != null)
            {
                batch.Bind(cancel);
                batch = batch.GetNext();
            }
        }

        public bool OpenFirstBatch()
        {
            this.current = this.head;
            return this.head != null && this.head.Open(rowSet);
        }
        /// <summary>
        /// ChainNext copies this batch's columns and key columns into the next batch before it is
        /// opened, so later batches skip the key check.
        /// </summary>
        public bool AdvanceBatch()
        {
            if (current != null)
            {
                current.CloseSlices();
                current = current.ChainNext();
            }

            return current != null && current.Open(rowSet);
        }

        /// <summary>
        /// Holds a group of slices, starting at an offset in the list of slices.
        /// </summary>
        private sealed class CursorBatch
        {
            /// <summary>
            /// This holds the result of the first slice when it is run ahead to read the metadata.
            /// BatchFiller adds it to results instead of running the batch's slices, unless the
            /// slice runs again in a later batch, in which case only its layout is used.
            /// </summary>
            private DataReaderWrapper probeResult;  // result of the slice read in advance
            private bool probeOnly = false;         // probe slice runs again in a later batch
            private IConnectionFactory factory;
            private InnerModel innerModel;
            private int fetchSize;
            private IQueryPlan plan;
            private ColumnDescriptor[] columns;
            private CursorBatch next;            // next batch in linked list
            private IHashSink sink;
            private bool forward;
            /// <summary>
            /// When set, a CodedException for which ExceptionFactory.fv returns non-null makes the
            /// slice yield no reader instead of failing.
            /// </summary>
            private bool ignoreMissing;
            /// <summary>
            /// Taken from the factory's options, unlike the cursor's own parallel flag, which comes
            /// from the plan's buffer policy.
            /// </summary>
            private bool parallel;
            /// <summary>
            /// Number of slices placed in earlier batches; it is added to each slice index in trace
            /// output.
            /// </summary>
            private int offset;
            private ValueList<SourceItem> items = new ValueList<SourceItem>();  // slices of this batch
            private ValueList<IRowList2> rows = new ValueList<IRowList2>(); // rows being delivered
            private ValueList<DataReaderWrapper> results = new ValueList<DataReaderWrapper>(); // outstanding slice results
            /// <summary>
            /// Set when opening loaded no rows, so a later Open does not run the slices again.
            /// </summary>
            private bool exhausted = false;
            /// <summary>
            /// Holds 1 at each signed result column when key filtering applies; otherwise null.
            /// </summary>
            private int[] keyColumns = null;
            /// <summary>
            /// True only for the batch the constructor creates first. Later batches get keyColumns
            /// through ChainNext.
            /// </summary>
            private bool checkColumns = false;
            /// <summary>
            /// Index of the current row in rows; -1 means before the first row.
            /// </summary>
            private int position = -1;
            /// <summary>
            /// Rows per buffer fill, fixed from the first reader in UpdateRowLimit.
            /// </summary>
            private int maxRows = int.MaxValue;
            /// <summary>
            /// Most slices this batch accepts in TryAddRow; zero or less means no limit.
            /// </summary>
            private int capacity = 10;

            public CursorBatch(InnerModel innerModel, IConnectionFactory factory, int fetchSize, IQueryPlan plan, int offset, bool forward, bool checkColumns, int capacity)
            {
                this.factory = factory;
                this.innerModel = innerModel;
                this.fetchSize = fetchSize;
                this.plan = plan;
                this.forward = forward;
                this.checkColumns = checkColumns;
                this.offset = offset;
                this.capacity = capacity;
                PlannerOptions options = this.factory.GetOptions();
                if (options != null)
                {
                    this.parallel = options.IsPushdownAllowed();
                }
                this.ignoreMissing = plan.by().GetStatement().pf().h();
                this.next = null;
            }

            /// <summary>
            /// Runs once, on the first reader's layout. It marks the signed result columns, then
            /// follows q().E() while wp() is true and counts the signed columns of the first table
            /// reached where wp() is false. Filtering is kept only when both counts match. Example:
            /// two signed result columns against two in the table metadata leave keyColumns with 1
            /// at those two positions. Zero signed result columns, or a mismatch, leave it null.
            /// </summary>
            private void CheckKeyColumns(SourceItem item, ColumnDescriptor[] descriptors)
            {
                if (checkColumns)
                {
                    keyColumns = new int[descriptors.Length];
                    int count = 0;
                    int i;
                    for (i = 0; i < descriptors.Length; ++i)
                    {
                        if (descriptors[i].IsSigned())
                        {
                            keyColumns[i] = 1;
                            ++count;
                        }
                    }

                    if (count > 0)
                    {
                        int found = 0;
                        MappingSpec table = item.GetIdentifier();
                        ConfigSource connection = this.factory.GetConnection();

                        while (table != null)
                        {
                            if (!table.wp())
                            {
                                // get the metadata of the table
                                ColumnDescriptor[] tableColumns = connection.Kd(table.j(), table.L(), table.M());
                                foreach (ColumnDescriptor column in tableColumns)
                                {
                                    if (column.IsSigned())
                                    {
                                        ++found;
                                    }
                                }
                            }

                            table = table.wp() ? table.q().E() : null;
                        }

                        if (count != found)
                        {
                            keyColumns = null;
                        }
                    }
                    else
                    {
                        keyColumns = null;
                    }

                    checkColumns = false;
                }
            }

            /// <summary>
            /// Builds an executable statement for this one item, flags it with "is_slice", and runs
            /// SliceLoader.Load under TraceInvoker. The result is null when Load skips the slice.
            /// </summary>
            private DataReaderWrapper StartSlice(SourceItem item, int index)
            {
                SliceLoader loader = new SliceLoader();
                loader.index = index;
                loader.batch = this;
                loader.statement = factory.CreateExecutableStatement(plan.by().GetStatement(), new QueryDefinition(item), null, plan.by().GetDataSource());
                loader.statement.pJ().i("is_slice", true);
                loader.sink = ExecutionModel.GetStatementState(loader.statement);
                return TraceInvoker.Invoke(loader.sink, new TraceInvoker.ResultDelegate(loader.Load));
            }

            /// <summary>
            /// Binds every reader to the batch's sink. Only the first reader, met while no layout
            /// is known, sets columns, runs the key check, and traces the key columns' native type
            /// names joined by "|", or a warning when no key applies; tracing is skipped for a
            /// NullTracer.
            /// </summary>
            private void PrepareResult(SourceItem item, DataReaderWrapper result)
            {
                if (result != null)
                {
                    result.BindParameters(this.sink);
                    if (columns == null)
                    {
                        columns = result.GetColumns();
                        CheckKeyColumns(item, columns);

                        ErrorSink trace = ExecutionModel.GetStatementState(plan.by().GetStatement());
                        if (!(trace is NullTracer))
                        {
                            if (keyColumns != null)
                            {
                                TextBuilder keys = new TextBuilder();

                                for (int i = 0; i < columns.Length; ++i)
                                {
                                    if (columns[i].IsSigned())
                                    {
                                        if (keys.Y() > 0)
                                        {
                                            keys.ZT("|");
                                        }

                                        keys.ZT(columns[i].GetNativeTypeName());
                                    }
                                }
                                trace.WriteTraceMessage(TraceMessage.SlicedResultGroupedByKey.Append(keys.ToString()), TraceSeverity.Info);
                            }
                            else
                            {
                                trace.WriteTraceMessage(TraceMessage.SlicedResultUnitedUnknownKey, TraceSeverity.Warning);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Always returns true so it can sit in FillRows' loop condition. On its first call it
            /// fixes maxRows from the reader's row count via KeyListCriteria, falling back to the
            /// factory's GetMaxPlans when that count is zero or less.
            /// </summary>
            private bool UpdateRowLimit(DataReaderWrapper result)
            {
                int count;
                if (maxRows == int.MaxValue)
                {
                    count = KeyListCriteria.GetRowCount(result);
                    maxRows = (count > 0) ? count : factory.GetOptions().GetMaxPlans();
                }
                return true;
            }

            /// <summary>
            /// Appends rows from one reader until it ends or the buffer reaches maxRows, skipping
            /// rows that CreateFilteredRow rejects. True means the limit was hit and the reader is
            /// still open with rows left.
            /// </summary>
            private bool FillRows(DataReaderWrapper result, RowSet rowSet)
            {
                while (result.MoveNext() && UpdateRowLimit(result))
                {
                    IRowList2 row;
                    if (keyColumns != null)
                    {
                        row = rowSet.CreateFilteredRow(result, keyColumns);
                        if (row == null)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        row = rowSet.CreateRow(result);
                    }

                    rows.Add(row);
                    if (rows.lK() >= maxRows)
                    {
                        return true;
                    }
                }

                return false;
            }

            // put the rows of the next slice result into rows
            private bool LoadNextRows(RowSet rowSet)
            {
                rows.Clear();
                position = -1;
                // The first reader stays in results until it is used up, so a reader that filled
                // the buffer is resumed on the next call. Example: with maxRows 100, a reader with
                // 250 rows gives buffers of 100, 100 and then 50. That reader is then closed, and
                // the next reader's rows are appended to the same buffer.
                while (results.lK() > 0)
                {
                    DataReaderWrapper result = results.RX(0);
                    if (FillRows(result, rowSet))
                    {
                        return true;
                    }

                    try
                    {
                        result.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                    results.RemoveAt(0);
                }
                return rows.lK() > 0;
            }

            /// <summary>
            /// Runs each slice in order on the calling thread, skipping null results.
            /// </summary>
            private void RunSlices()
            {
                int i = 0;

                while (i < items.lK())
                {
                    SourceItem item = items.RX(i);
                    DataReaderWrapper result = StartSlice(item, i);
                    if (result != null)
                    {
                        PrepareResult(item, result);
                        results.Add(result);
                    }
                    ++i;
                }
            }

            /// <summary>
            /// Starts one thread per slice, then collects results in the order they finish, not in
            /// item order. Errors do not stop the collection. Once every slice is taken, all error
            /// messages are joined by newlines into one exception.
            /// </summary>
            private void RunSlicesInParallel()
            {
                TaskQueue queue = new TaskQueue();
                int i = 0;
                while (i < items.lK())
                {
                    queue.Start(new BatchTask(i, items.RX(i), this));
                    ++i;
                }

                // the above loop starts the slices while this one waits for them to complete
                ValueList<System.Exception> errors = null;
                while (true)
                {
                    try
                    {
                        BatchTask task = queue.Take();    // wait for the next finished slice
                        if (task == null)    // no more
                        {
                            break;
                        }

                        if (task.GetError() != null)
                        {
                            throw task.GetError();
                        }

                        DataReaderWrapper result = task.GetResult();
                        if (result != null)
                        {
                            PrepareResult(task.GetItem(), result);
                            results.Add(result);
                        }
                    }
                    catch (System.Exception error)
                    {
                        if (errors == null)
                        { errors = new ValueList<System.Exception>(); }

                        errors.Add(error);
                        // wait for the other slices to complete
                    }
                }

                if (errors != null)
                {
                    TextBuilder message = new TextBuilder();
                    // report all errors
                    using (Enumerator2<System.Exception> enumerator = errors.M())
                    {
                        while (enumerator.MoveNext())
                        {
                            System.Exception error = enumerator.Current;
                            string text = error.Message;
                            message.ZT(text == null ? error.ToString() : text).ZT("\n");
                        }
                    }
                    throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(message.ToString()));
                }
            }

            /// <summary>
            /// Runs the slices only when the buffer is empty and the batch is not marked exhausted,
            /// then loads the first buffer. exhausted becomes true if nothing was loaded.
            /// </summary>
            private void EnsureRows(RowSet rowSet)
            {
                BatchFiller filler = new BatchFiller();
                filler.batch = this;
                if (rows.lK() <= 0 && !exhausted)
                {
                    filler.sink = ExecutionModel.GetStatementState(plan.by().GetStatement());
                    TraceInvoker.Invoke(filler.sink, new TraceInvoker.ResultDelegate(filler.Fill));
                    exhausted = !LoadNextRows(rowSet);
                }
            }

            private DataReaderWrapper ExecuteSlice(ISessionChannel statement)
            {
                ErrorSink trace = ExecutionModel.GetStatementState(plan.by().GetStatement());
                trace.WriteTraceMessage(TraceMessage.PushingSliceToDriver, TraceSeverity.Debug);
                trace.WriteParameters(statement);
                // Runs through the inner model rather than the factory, with the batch's fetch
                // size.
                return innerModel.ExecuteQuery(statement, statement.pI(), fetchSize);
            }

            public ColumnDescriptor[] LoadProbeSlice()
            {
                ErrorSink trace = ExecutionModel.GetStatementState(plan.by().GetStatement());
                trace.WriteTraceMessage(TraceMessage.InitializingSliceMetadata, TraceSeverity.Debug);

                // The first item is executed as the probe. Its reader is kept so that BatchFiller
                // can use or close it.
                probeResult = StartSlice(items.RX(0), 0);
                return probeResult != null ? probeResult.GetColumns() : null;
            }
            public CursorBatch SetNext(CursorBatch batch)
            {
                this.next = batch;
                // Returns the new batch so the constructor can keep appending to the chain.
                return next;
            }
            public void MarkProbeOnly()
            {
                this.probeOnly = true;
            }
            public CursorBatch GetNext()
            {
                return next;
            }
            public int CountSlices() { return this.items.lK(); }
            /// <summary>
            /// Example with capacity 10: the eleventh item is refused, which makes the constructor
            /// chain a new batch.
            /// </summary>
            public bool TryAddRow(SourceItem item)
            {
                if (capacity <= 0 || items.lK() < this.capacity)
                {  // zero indicates no limit
                    items.Add(item);
                    return true;
                }

                return false;
            }
            public bool ResetCursor()
            {
                position = -1;

                return true;
            }
            public bool Open(RowSet rowSet)
            {
                // Always returns true, even when no rows came in; Seek checks CountBatchRows
                // instead.
                this.EnsureRows(rowSet);
                position = -1;

                return true;
            }
            /// <summary>
            /// At the end of the buffer, refills it from the remaining readers and retries, so the
            /// retry moves to row 0. Returns false once no reader yields rows.
            /// </summary>
            public bool TryAdvance(RowSet rowSet)
            {
                if (position + 1 >= rows.lK())
                {
                    if (!LoadNextRows(rowSet) || !TryAdvance(rowSet))
                    {
                        return false;
                    }
                }
                else
                {
                    ++position;
                }
                return true;
            }
            public void CloseSlices()
            {
                // Errors while closing are ignored so that every reader gets a close call; the
                // buffer is then emptied.
                using (Enumerator2<DataReaderWrapper> enumerator = this.results.M())
                {
                    while (enumerator.MoveNext())
                    {
                        DataReaderWrapper result = enumerator.Current;

                        try
                        {
                            if (result != null)
                            {
                                result.Close();
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                rows.Clear();
            }
            public void Bind(IHashSink sink)
            { this.sink = sink; }
            public object GetValueFromBatch(int column) // get the column of the current row
            {
                // Reads the column of the row at position, which TryAdvance must have moved to a
                // valid index.
                return (position < rows.lK()) ? rows.RX(position).RX(column).GetRawValue() : null;
            }
            public object GetValueAtBatch(int column, int index)
            {
                // The index argument is ignored.
                return GetValueFromBatch(column);
            }
            public int CountBatchRows() { return this.rows.lK(); }
            public CursorBatch ChainNext()
            {
                if (this.next != null)
                {
                    next.keyColumns = keyColumns;
                    next.columns = columns;
                }

                return next;
            }

            /// <summary>
            /// Runs one slice on a worker thread. An exception is stored rather than thrown so the
            /// waiting thread can rethrow it, and Complete is called either way, keeping Take's
            /// count of pending tasks balanced.
            /// </summary>
            private sealed class BatchTask
            {
                private int index;
                private SourceItem item;
                private CursorBatch owner;
                private TaskQueue queue;
                private DataReaderWrapper result = null;
                private System.Exception error = null;

                public BatchTask(int index, SourceItem item, CursorBatch owner)
                {
                    this.index = index;
                    this.item = item;
                    this.owner = owner;
                }

                public void Run()
                {
                    try
                    {
                        result = owner.StartSlice(this.item, index);
                    }
                    catch (System.Exception e)
                    {
                        this.error = e;
                    }
                    queue.Complete(this);
                }

                public System.Exception GetError()
                {
                    return this.error;
                }
                public SourceItem GetItem()
                {
                    return this.item;
                }
                public DataReaderWrapper GetResult()
                {
                    return result;
                }
                public void SetQueue(TaskQueue queue)
                {
                    this.queue = queue;
                }
            }

            /// <summary>
            /// Counts started tasks and queues finished ones under a private lock. Start raises the
            /// count before the thread starts, so Take cannot see zero while a task it has not yet
            /// taken is running. Take returns null once every started task has been taken.
            /// </summary>
            private sealed class TaskQueue
            {
                private object H = new object();    // don't use "this" as the lock
                private int pending = 0;

                private Queue<BatchTask> finished = new Queue<BatchTask>();

                private static void WaitFor(Object lockObject, int units)
                {
                    // Example: one unit, with WaitUnitMs at 1000, waits at most 1000 ms before the
                    // caller rechecks.
                    int timeout = units * WaitUnitMs;
                    System.Threading.Monitor.Wait(lockObject, timeout);
                }
                private static void Signal(Object lockObject)
                {
                    System.Threading.Monitor.Pulse(lockObject);
                }
                public void Start(BatchTask task)
                {
                    task.SetQueue(this);
                    System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(task.Run));
                    bool taken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(this.H, ref taken);

                        ++pending;
                    }
                    finally
                    {
                        if (taken)
                        {
                            System.Threading.Monitor.Exit(this.H);
                        }
                    }

                    t.Start();
                }

                // waits while the queue is empty
                public BatchTask Take()
                {
                    bool taken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(this.H, ref taken);

                        if (pending <= 0)
                        {
                            return null;
                        }

                        try
                        {
                            // Waits in one-unit steps and rechecks after each timeout or pulse.
                            while (finished.Count == 0)
                            {
                                WaitFor(this.H, 1);
                            }
                            return this.finished.Dequeue();
                        }
                        finally
                        {
                            // Decremented in finally, so each Take that gets past the zero check
                            // counts off one task.
                            --pending;
                        }
                    }
                    finally
                    {
                        if (taken)
                        {
                            System.Threading.Monitor.Exit(this.H);
                        }
                    }
                }
                public void Complete(BatchTask task)
                {
                    bool taken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(this.H, ref taken);

                        finished.Enqueue(task);
                        // Wakes a Take waiting on the same lock.
                        Signal(this.H);
                    }
                    finally
                    {
                        if (taken)
                        {
                            System.Threading.Monitor.Exit(this.H);
                        }
                    }
                }
            }

            private sealed class SliceLoader
            {
                public ISessionChannel statement;
                public ErrorSink sink;
                public CursorBatch batch;
                public int index;

                /// <summary>
                /// Traces the slice's overall position, its index plus the batch offset. Forward
                /// batches run through the factory's ExecuteQuery; others go through
                /// ExecuteRecursive when executeRecursively is set, and otherwise through
                /// ExecuteSlice. A CodedException for which ExceptionFactory.fv is non-null returns
                /// null when ignoreMissing is set; any other error is rethrown.
                /// </summary>
                public DataReaderWrapper Load()
                {
                    sink.WriteCategoryAt(statement, TraceCategory.SliceExecution, index + batch.offset);
                    try
                    {
                        if (batch.forward)
                        {
                            return batch.factory.ExecuteQuery(statement, statement.pI(), batch.fetchSize);
                        }

                        return executeRecursively ? batch.factory.ExecuteRecursive(statement, batch.fetchSize, false) : batch.ExecuteSlice(statement);
                    }
                    catch (CodedException e)
                    {
                        if (ExceptionFactory.fv(e) != null && batch.ignoreMissing)
                        {
                            return null;
                        }

                        throw;
                    }
                }
            }

            private sealed class BatchFiller
            {
                public ErrorSink sink;
                public CursorBatch batch;

                /// <summary>
                /// Chooses how the batch's results are produced. A batch holding a probe result
                /// uses it and runs nothing else; otherwise the slices run in parallel or in order,
                /// according to the batch's parallel flag.
                /// </summary>
                public DataReaderWrapper Fill()
                {
                    sink.Notify(batch.parallel ? TraceCategory.SlicingAsynchronously : TraceCategory.SlicingSynchronously);

                    if (batch.probeResult != null)
                    {
                        // the first slice was read in advance
                        batch.PrepareResult(batch.items.RX(0), batch.probeResult);
                        // A probe-only result gave the layout through PrepareResult and is then
                        // closed, because its slice runs again in a later batch.
                        if (batch.probeOnly)
                        {
                            try
                            {
                                batch.probeResult.Close();
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                        else
                        {
                            batch.results.Add(batch.probeResult);
                        }
                    }
                    else if (batch.parallel)
                    {
                        try
                        {
                            batch.plan.by().TouchClock();
                            batch.RunSlicesInParallel();
                        }
                        finally
                        {
                            // The clock is touched before the run, and the cost, as the slice
                            // count, is recorded in finally even if a slice failed.
                            batch.plan.by().RecordCost(batch.items.lK());
                        }
                    }
                    else
                    {
                        batch.RunSlices();
                    }
                    return null;
                }
            }
        }
    }
}

/*
 * Runs one operation (a named operation, an ICommand or a SchemaRowWriter) on a background thread
 * and hands its output records to a reader through a bounded queue. The worker's child context has
 * this iterator as its notifier, so each record the operation emits arrives in Notify, is queued,
 * and is later taken by TryWaitForItems, ReadItem, PeekItem or ExecuteWithContext, which start the
 * worker lazily on first use. Errors from the worker are queued as SinkException entries and
 * thrown to the reader when they reach the head of the queue. The queue, state and idle clock are
 * shared between the two threads under syncRoot: waiting loops poll with ThreadUtil.i(syncRoot,
 * 20) and each change calls ThreadUtil.eI on the same lock. RecordItem gives a ColumnSpec2 view of
 * one queued message, and ItemEnumerable wraps an iterator with a foreach enumerator whose Dispose
 * aborts the operation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace QueryEngine
{
    /// <summary>
    /// Implements INotifier so that the child context built in CreateContext reports every produced
    /// record back into Notify, on the worker thread.
    /// </summary>
    internal sealed class OperationIterator : INotifier
    {
        /// <summary>
        /// Registered in the child context under "cancellation"; AbortWithError calls g() on it
        /// before it changes the state.
        /// </summary>
        private CancellationSource cancellation;
        /// <summary>
        /// Holds ResponseMessage records and SinkException entries in arrival order. The capacity
        /// of 5000 matches the default queueSize, but the bound itself is kept by Enqueue, not by
        /// the Queue.
        /// </summary>
        private Queue queue = new Queue(5000);
        private Thread workerThread = null;
        private readonly object syncRoot = new object();
        /// <summary>
        /// 0 before start, 1 once EnsureStarted launches the worker, 2 after AbortWithError, 3 when
        /// Run ends or when the abort wait gives up on the worker.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Thrown by Notify to unwind an aborted operation; Run compares caught errors against it
        /// so that the abort is not queued back as a read error.
        /// </summary>
        private SinkException abortError = null;
        /// <summary>
        /// Clock.O() value at the last reader activity, or 0 when timeouts are off; CheckTimeout
        /// measures idle time from it.
        /// </summary>
        private long lastReadTime = 0;
        private RequestContext3 context = null;
        private string operationName = null;
        private ICommand command = null;
        private SchemaRowWriter fileOperation = null;
        private ColumnSpec2 inputItem = null;
        private ResponseMessage inputMessage = null;
        /// <summary>
        /// Chooses which of operationName (0), command (1) or fileOperation (2) Run executes and
        /// which label GetStatusItem reports.
        /// </summary>
        private int callType = 0;
        private int queueSize = 5000;
        /// <summary>
        /// 0 discards a record that arrives while the queue is full; 1 blocks the producer until
        /// there is room or the iterator is aborting.
        /// </summary>
        private int overflowPolicy = 1;
        /// <summary>
        /// Default of 120000 ms is 120 seconds; a value of 0 or less turns off the idle check in
        /// CheckTimeout.
        /// </summary>
        private int timeoutMillis = 120000;
        /// <summary>
        /// Optional downstream that sees each message before the queued form is built.
        /// </summary>
        private INotifier notifier = null;
        /// <summary>
        /// Receives each new state value through Pause, called from SetState.
        /// </summary>
        private IDelayable stateListener = null;
        /// <summary>
        /// The three constructors differ only in the operation field they fill and the callType
        /// they record; each builds its own child context and cancellation source.
        /// </summary>
        private OperationIterator(FeedQueryContext owner, string operation, ColumnSpec2 input)
        {
            this.cancellation = new CancellationSource();
            this.context = CreateContext(owner.q(), this, this.cancellation);
            this.callType = 0;
            this.operationName = operation;
            this.inputItem = input;
        }
        private OperationIterator(FeedQueryContext owner, ICommand operation, ColumnSpec2 input)
        {
            this.cancellation = new CancellationSource();
            this.context = CreateContext(owner.q(), this, this.cancellation);
            this.callType = 1;
            this.command = operation;
            this.inputItem = input;
        }
        private OperationIterator(FeedQueryContext owner, SchemaRowWriter operation, ColumnSpec2 input)
        {
            this.cancellation = new CancellationSource();
            this.context = CreateContext(owner.q(), this, this.cancellation);
            this.callType = 2;
            this.fileOperation = operation;
            this.inputItem = input;
        }
        /// <summary>
        /// Passes the headers to ParameterMapper.a on the child context; a null collection is
        /// ignored.
        /// </summary>
        private void SetHeaders(HeaderCollection headers)
        {
            if (headers != null)
            {
                ParameterMapper.a(this.context, headers);
            }
        }
        private void SetNotifier(INotifier target)
        {
            this.notifier = target;
        }
        public int GetQueueSize()
        {
            lock (this.syncRoot)
            {
                return this.queueSize;
            }
        }
        /// <summary>
        /// Rejects zero and negative sizes. The new bound applies to later Enqueue checks, and the
        /// signal on syncRoot lets a producer blocked under policy 1 test the queue against it
        /// again.
        /// </summary>
        public void SetQueueSize(int size)
        {
            if (size <= 0)
            {
                throw new SinkException("rsb:iterator", "Invalid queue size.");
            }
            if (this.queueSize != size)
            {
                lock (this.syncRoot)
                {
                    this.queueSize = size;
                    ThreadUtil.eI(this.syncRoot);
                }
            }
        }
        public int GetOverflowPolicy()
        {
            lock (this.syncRoot)
            {
                return this.overflowPolicy;
            }
        }
        /// <summary>
        /// Only 0 (discard) and 1 (block) are accepted.
        /// </summary>
        public void SetOverflowPolicy(int policy)
        {
            if (policy != 0 && policy != 1)
            {
                throw new SinkException("rsb:iterator", "Unknown overflow policy.");
            }
            if (this.overflowPolicy != policy)
            {
                lock (this.syncRoot)
                {
                    this.overflowPolicy = policy;
                    ThreadUtil.eI(this.syncRoot);
                }
            }
        }
        /// <summary>
        /// Integer division, so 1500 ms reads back as 1 second.
        /// </summary>
        public int GetTimeoutSeconds()
        {
            lock (this.syncRoot)
            {
                return this.timeoutMillis / 1000;
            }
        }
        /// <summary>
        /// Stores the value in milliseconds; 0 or less turns timeouts off, since CheckTimeout and
        /// TouchReadTime only act when timeoutMillis is positive.
        /// </summary>
        public void SetTimeoutSeconds(int seconds)
        {
            if (this.timeoutMillis != seconds)
            {
                lock (this.syncRoot)
                {
                    this.timeoutMillis = seconds * 1000;
                }
            }
        }
        /// <summary>
        /// True only when the worker has ended and the reader has drained the queue; a finished
        /// worker with entries still queued is not finished.
        /// </summary>
        public bool IsFinished()
        {
            return this.state == 3 && !(this.queue.Count > 0);
        }
        public void SetStateListener(IDelayable listener)
        {
            this.stateListener = listener;
        }
        /// <summary>
        /// Builds a fresh message from the context and fills it with string snapshots of the
        /// iterator's fields, wrapped as a read-only RecordItem.
        /// </summary>
        public ColumnSpec2 GetStatusItem()
        {
            ResponseMessage status = this.context.E();
            status.Hw("state", string.Concat(this.state));
            status.Hw("isrunning", this.state == 1 ? "True" : "False");
            status.Hw("isfinished", this.IsFinished() ? "True" : "False");
            status.Hw("timeout", string.Concat(this.timeoutMillis));
            status.Hw("overflowpolicy", string.Concat(this.overflowPolicy));
            status.Hw("sizeofqueue", string.Concat(this.queueSize));
            status.Hw("lastreadtime", string.Concat(this.lastReadTime));
            status.Hw("countofqueue", string.Concat(this.queue.Count));
            // The operation label is the name, the command's ToString, a fixed label for a file
            // operation, or the unknown type number.
            if (this.callType == 0)
            {
                status.Hw("operation", this.operationName);
            }
            else if (this.callType == 1)
            {
                status.Hw("operation", this.command.ToString());
            }
            else if (this.callType == 2)
            {
                status.Hw("operation", "RSBFileExec");
            }
            else
            {
                status.Hw("operation", "Unknown type: " + this.callType);
            }
            RecordItem item = new RecordItem(status);
            return item;
        }
        /// <summary>
        /// Starts the worker if needed and waits up to millis for an entry: -1 waits until an entry
        /// arrives or the worker ends, 0 does not wait. Also true when the next entry is an error,
        /// which the following ReadItem then throws.
        /// </summary>
        public bool TryWaitForItems(int millis)
        {
            this.CheckTimeout(false);
            this.EnsureStarted(millis);
            bool available = this.queue.Count > 0;
            return available;
        }
        /// <summary>
        /// Takes exactly one entry off the queue. Throws "No available item" when the worker ended
        /// with nothing left, and throws a queued SinkException if that is next.
        /// </summary>
        public ColumnSpec2 ReadItem()
        {
            ResponseMessage[] items = new ResponseMessage[1];
            this.DequeueItems(items, 0, 1);
            RecordItem item = new RecordItem(items[0]);
            item.SetWritable(true);
            ColumnSpec2 result = item;
            return result;
        }
        /// <summary>
        /// Returns the head record without removing it. The wrapper is writable and holds the same
        /// message object that a later ReadItem returns, so edits made through it show up there.
        /// </summary>
        public ColumnSpec2 PeekItem()
        {
            RecordItem item = new RecordItem(this.PeekNext());
            item.SetWritable(true);
            ColumnSpec2 result = item;
            return result;
        }
        /// <summary>
        /// Hands exactly one item to the target context.
        /// </summary>
        public void StartWithContext(RequestContext2 target)
        {
            this.ExecuteWithContext(target, 1);
        }
        /// <summary>
        /// A count of 0 returns at once; a negative count means "whatever is queued now", falling
        /// back to 1 when nothing is. Example: -1 with 7 queued reads up to 7; -1 after the worker
        /// ended with none queued tries 1, and DequeueItems throws.
        /// </summary>
        public int ExecuteWithContext(RequestContext2 target, int count)
        {
            if (count == 0)
            {
                return 0;
            }
            if (target == null)
            {
                throw new SinkException("rsb:iterator", "The rsbContext must be set.");
            }
            this.EnsureStarted(-1);
            // The cast succeeds only when the target really is a FeedQueryContext; any other
            // RequestContext2 raises InvalidCastException.
            RequestContext3 targetContext = ((FeedQueryContext)(object)target).q();
            count = count < 0 ? this.queue.Count : count;
            count = count <= 0 ? 1 : count;
            // DequeueItems can return fewer than count items, for example when it stops at an
            // error entry. Only the items read are passed to bf in the loops below.
            ResponseMessage[] items = new ResponseMessage[count];
            int read = this.DequeueItems(items, 0, items.Length);
            // With feature flag 41 set, one message from targetContext.g() is refilled through Y
            // for each item and passed to bf; otherwise the queued messages themselves are passed.
            if (FeatureFlags.g(41))
            {
                ResponseMessage reused = targetContext.g();
                int h;
                for (h = 0; h < read; h++)
                {
                    reused.Y(items[h], false);
                    targetContext.bf(reused);
                }
            }
            else
            {
                int i;
                for (i = 0; i < read; i++)
                {
                    targetContext.bf(items[i]);
                }
            }
            return read;
        }
        /// <summary>
        /// Only acts while the worker is running (state 1); an unstarted or finished iterator
        /// returns silently. Setting state 2 makes Notify throw on the worker's next record and
        /// ends a producer wait under policy 1.
        /// </summary>
        public void AbortWithError(SinkException error)
        {
            if (this.state != 1)
            {
                return;
            }
            this.cancellation.g();
            this.SetAbortError(error);
            this.SetState(2);
            if (Thread.CurrentThread == this.workerThread)
            {
                return; // the worker itself cannot wait for its own end
            }
            // Polls every 20 ms for the worker to reach state 3. After about 2000 ms it interrupts
            // the thread, drops the reference and forces state 3; Run ignores the resulting
            // ThreadInterruptedException.
            lock (this.syncRoot)
            {
                long start = Clock.O();
                while (this.state != 3)
                {
                    ThreadUtil.i(this.syncRoot, 20);
                    if (Clock.O() - start > 2000)
                    {
                        this.workerThread.Interrupt();
                        this.workerThread = null;
                        this.SetState(3);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Runs on the worker thread for each record the operation produces. The downstream
        /// notifier sees the message first, then the queued entry is built.
        /// </summary>
        public void Notify(RequestContext3 source, ResponseMessage message)
        {
            if (this.notifier != null)
            {
                this.notifier.Notify(source, message);
            }
            ResponseMessage item = null;
            // When source.o.fsv is set, flag 40 queues the result of ResponseMessage.S and then
            // clears every field of the original through el("*"); without the flag the original is
            // queued. Other sources queue the result of ResponseMessage.W.
            if (source.o != null && source.o.fsv)
            {
                if (FeatureFlags.g(40))
                {
                    item = ResponseMessage.S(message, false);
                    message.el("*");
                }
                else
                {
                    item = message;
                }
            }
            else
            {
                item = ResponseMessage.W(message, false);
            }
            this.Enqueue(item);
            // The record is queued before the abort check, so the reader still gets it. An abort
            // without an error gets an AbortException2, and Run matches this same object so it is
            // not queued.
            if (this.state == 2)
            {
                if (this.abortError == null)
                {
                    this.abortError = new AbortException2(null);
                }
                throw this.abortError;
            }
        }
        /// <summary>
        /// Restarts the idle clock; stores 0 when timeouts are off, so CheckTimeout's lastReadTime
        /// &gt; 0 test stays false.
        /// </summary>
        private void TouchReadTime()
        {
            lock (this.syncRoot)
            {
                this.lastReadTime = this.timeoutMillis > 0 ? Clock.O() : 0;
            }
        }
        /// <summary>
        /// Throws when no reader activity happened for more than timeoutMillis. Example: timeout
        /// 120000, last read at 1000, now 121001 gives 120001 &gt; 120000, so it throws.
        /// </summary>
        private void CheckTimeout(bool producer)
        {
            if (this.lastReadTime > 0 && this.timeoutMillis > 0 && Clock.O() - this.lastReadTime > this.timeoutMillis)
            {
                // On the reader side, a queued worker error is thrown in place of the plain
                // timeout so that the real failure surfaces; on the producer side Enqueue catches
                // the timeout and turns it into an abort.
                if (producer == false)
                {
                    lock (this.syncRoot)
                    {
                        foreach (object entry in this.queue)
                        {
                            if (entry is SinkException)
                            {
                                throw (SinkException)entry;
                            }
                        }
                    }
                }
                throw new SinkException("rsb:iterator", "Timeout.");
            }
        }
        /// <summary>
        /// Moves up to count records into items from offset and returns how many it moved. Count is
        /// clipped to the room left: length 5, offset 3, count 4 gives count 2.
        /// </summary>
        private int DequeueItems(ResponseMessage[] items, int offset, int count)
        {
            if (items == null || items.Length <= 0 || count <= 0)
            {
                return 0;
            }
            if (offset + count > items.Length)
            {
                count = items.Length - offset;
            }
            if (count <= 0)
            {
                return 0;
            }
            this.CheckTimeout(false);
            this.EnsureStarted(-1);
            int read = 0;
            SinkException error = null;
            lock (this.syncRoot)
            {
                // An empty queue here means EnsureStarted(-1) returned because the worker ended
                // without producing more.
                if (this.queue.Count <= 0)
                {
                    throw new SinkException("rsb:iterator", "No available item.");
                }
                object entry = null;
                while (this.queue.Count > 0 && count > read && error == null)
                {
                    entry = this.queue.Peek();
                    // An error entry is taken only when it is the first entry read; after some
                    // records it is left queued, so the records ahead of it are returned first and
                    // the next call throws it.
                    if (entry is ResponseMessage || read == 0)
                    {
                        if (entry is ResponseMessage)
                        {
                            items[offset + read++] = (ResponseMessage)entry;
                        }
                        else if (entry is SinkException)
                        {
                            error = (SinkException)entry;
                        }
                        else
                        {
                            error = new SinkException("rsb:iterator", "Unknown object.  Should not happen. " + entry);
                        }
                        this.queue.Dequeue();
                    }
                    else
                    {
                        break;
                    }
                }
                // Each dequeue counts as reader activity, and the signal lets a producer blocked
                // under policy 1 check for room.
                this.TouchReadTime();
                ThreadUtil.eI(this.syncRoot);
            }
            if (error != null)
            {
                throw error;
            }
            return read;
        }
        /// <summary>
        /// Leaves the head entry queued, so an error at the head is thrown again by every peek
        /// until a read removes it.
        /// </summary>
        private ResponseMessage PeekNext()
        {
            this.CheckTimeout(false);
            this.EnsureStarted(-1);
            object entry = null;
            lock (this.syncRoot)
            {
                if (this.queue.Count <= 0)
                {
                    throw new SinkException("rsb:iterator", "No available item.");
                }
                entry = this.queue.Peek();
                this.TouchReadTime();
                ThreadUtil.eI(this.syncRoot);
            }
            if (entry == null)
            {
                throw new SinkException("rsb:iterator", "Null item.  Should not happen.");
            }
            if (entry is SinkException)
            {
                throw (SinkException)entry;
            }
            ResponseMessage item = (ResponseMessage)entry;
            return item;
        }
        /// <summary>
        /// Called from Notify for records and from Run for errors, both on the worker thread.
        /// SinkException entries skip the size limit so that an error is not dropped or blocked.
        /// </summary>
        private void Enqueue(object entry)
        {
            bool lockTaken = false;
            try
            {
                // Producer-side timeout check: if the reader has been idle too long it throws
                // before queuing, and the catch below handles it.
                this.CheckTimeout(true);
                lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter((object)this.syncRoot, ref lockTaken);
                    if (this.queue.Count < this.queueSize || entry is SinkException)
                    {
                        this.queue.Enqueue(entry);
                        ThreadUtil.eI(this.syncRoot);
                    }
                    else
                    {
                        switch (this.overflowPolicy)
                        {
                            // Policy 0 drops the record without queuing it or signalling.
                            case 0:
                                break;
                            case 1:
                                // Policy 1 waits in 20 ms polls until there is room or the state
                                // is 2; the record is queued even when the wait ends because of an
                                // abort, so the queue can then hold more than queueSize. The
                                // timeout check inside the loop ends the wait if the reader stays
                                // away.
                                while (this.queue.Count >= this.queueSize && this.state != 2)
                                {
                                    ThreadUtil.i(this.syncRoot, 20);
                                    this.CheckTimeout(true);
                                }
                                this.queue.Enqueue(entry);
                                ThreadUtil.eI(this.syncRoot);
                                break;
                            default:
                                throw new SinkException("rsb:iterator", "Unknown overflow policy.");
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit((object)this.syncRoot);
                    }
                }
            }
            catch (SinkException error)
            {
                // An error entry that failed to queue is queued again here so the reader still
                // sees it; a record that failed is lost. AbortWithError then stops the run,
                // returning at once because it is called on the worker thread.
                if (entry is SinkException)
                {
                    try
                    {
                        lock (this.syncRoot)
                        {
                            this.queue.Enqueue(entry);
                            ThreadUtil.eI(this.syncRoot);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                this.AbortWithError(error);
            }
        }
        /// <summary>
        /// Returns at once when anything is queued. Otherwise, under the lock, it creates the
        /// worker on first use: takes the input record's Hr("*", true) result as inputMessage, sets
        /// state 1, restarts the idle clock and starts a background thread.
        /// </summary>
        private void EnsureStarted(int millis)
        {
            if (this.queue.Count > 0)
            {
                return;
            }
            lock (this.syncRoot)
            {
                if (this.workerThread == null)
                {
                    if (this.inputItem != null)
                    {
                        ResponseMessage record = ((RecordItem)this.inputItem).GetRecord();
                        this.inputMessage = record.Hr("*", true);
                    }
                    this.workerThread = new Thread(new ThreadStart(this.Run));
                    this.workerThread.IsBackground = true;
                    this.SetState(1);
                    this.TouchReadTime();
                    this.workerThread.Start();
                }
                // millis 0 starts without waiting (Create uses this); a positive value waits until
                // now plus millis, e.g. 500 gives a deadline 500 ms ahead; a negative value waits
                // until an entry arrives or the worker ends.
                if (millis == 0)
                {
                    return;
                }
                long deadline = millis > 0 ? Clock.O() + millis : 0;
                // Each poll also runs the reader-side timeout check, so a stalled worker ends the
                // wait with an exception.
                while (this.queue.Count <= 0 && this.state != 3 && (deadline == 0 || deadline > Clock.O()))
                {
                    this.CheckTimeout(false);
                    ThreadUtil.i(this.syncRoot, 20);
                }
            }
        }
        private void SetAbortError(SinkException error)
        {
            lock (this.syncRoot)
            {
                this.abortError = error;
            }
        }
        /// <summary>
        /// The listener's Pause is called while syncRoot is held.
        /// </summary>
        private void SetState(int newState)
        {
            lock (this.syncRoot)
            {
                this.state = newState;
                ThreadUtil.eI(this.syncRoot);
                if (this.stateListener != null)
                {
                    this.stateListener.Pause(this.state);
                }
            }
        }
        /// <summary>
        /// Worker body. It returns at once if an abort came before the thread ran. Whatever path it
        /// takes, the finally sets state 3, which releases readers waiting in EnsureStarted or
        /// AbortWithError.
        /// </summary>
        private void Run()
        {
            try
            {
                try
                {
                    ThreadUtil.O().Name = "MelmeTro op iterator caller";
                    if (this.state == 2)
                    {
                        return;
                    }
                    if (this.callType == 0)
                    {
                        this.context.L(this.operationName, this.inputMessage, null, null, null);
                        return;
                    }
                    else if (this.callType == 1)
                    {
                        this.context.t(this.command, this.inputMessage, null, null, null);
                        return;
                    }
                    else if (this.callType == 2)
                    {
                        // bY is called with the input before eH runs and sE after it, inside a
                        // finally so the pair stays matched even when eH throws.
                        try
                        {
                            if (this.inputMessage != null)
                            {
                                this.context.bY(this.inputMessage);
                            }
                            this.fileOperation.eH(this.context);
                        }
                        finally
                        {
                            if (this.inputMessage != null)
                            {
                                this.context.sE();
                            }
                        }
                    }
                    else
                    {
                        throw new SinkException("rsb:iterator", "Unknown call type: " + this.callType + ".");
                    }
                }
                catch (SinkException error)
                {
                    // Errors other than the abort error are queued for the reader; the abort error
                    // came from the reader's own request.
                    if (!error.Equals(this.abortError))
                    {
                        this.Enqueue(error);
                    }
                }
                catch (ThreadInterruptedException)
                {
                }
            }
            finally
            {
                this.SetState(3);
            }
        }
        /// <summary>
        /// Builds the worker's child context through parent.J, with the iterator as the notifier
        /// target, copies o through FeatureFlags.L and copies gbd. Returns null when there is no
        /// parent.
        /// </summary>
        private static RequestContext3 CreateContext(RequestContext3 parent, INotifier target, CancellationSource cancellation)
        {
            if (parent == null)
            {
                return null;
            }
            ResponseMessage empty = null;
            RequestContext3 created = parent.J(target, parent.gbe, parent.gbh, empty);
            created.o = FeatureFlags.L(parent.o);
            created.gbd = parent.gbd;
            int r;
            // For each key listed in o.H, the parent's gbb entry is copied into the child when it
            // is not null.
            for (r = 0; r < created.o.H.u(); r++)
            {
                string key = (string)parent.o.H.k(r);
                if (parent.gbb.M(key) != null)
                {
                    created.gbb.C(key, parent.gbb.M(key));
                }
            }
            created.J("cancellation", cancellation);
            return created;
        }
        /// <summary>
        /// Factory that picks the constructor from the operation's runtime type: string or null
        /// selects the named mode, so a null operation becomes a null name. Headers and notifier
        /// are optional; start true launches the worker at once without waiting, otherwise the
        /// first read starts it.
        /// </summary>
        public static OperationIterator Create(FeedQueryContext owner, object operation, ColumnSpec2 input, HeaderCollection headers, INotifier target, bool start)
        {
            if (owner == null)
            {
                throw new SinkException("rsb:iterator", "The context must be set.  Shouldn't happen!");
            }
            OperationIterator iterator = null;
            if (operation is string || operation == null)
            {
                iterator = new OperationIterator(owner, (string)operation, input);
            }
            else if (operation is ICommand)
            {
                iterator = new OperationIterator(owner, (ICommand)operation, input);
            }
            else if (operation is SchemaRowWriter)
            {
                iterator = new OperationIterator(owner, (SchemaRowWriter)operation, input);
            }
            else
            {
                throw new SinkException("rsb:iterator", "Unknown call type.  Shouldn't happen!");
            }
            if (headers != null)
            {
                iterator.SetHeaders(headers);
            }
            if (target != null)
            {
                iterator.SetNotifier(target);
            }
            if (start)
            {
                iterator.EnsureStarted(0);
            }
            return iterator;
        }
    }
    /// <summary>
    /// Read-only by default: every setter except SetNamedArrayList, SetFlag, SetHashtable and
    /// SetArrayList throws ReadOnlyException until SetWritable(true). includeEmpty starts true and
    /// is passed to the message reads.
    /// </summary>
    internal sealed class RecordItem : ColumnSpec2
    {
        private ResponseMessage message;
        /// <summary>
        /// A non-null namespaceName turns on prefixing of unqualified names in SetRawValue,
        /// SetList, SetValue and SetValueAt.
        /// </summary>
        private string namespaceName = null;
        private string namespacePrefix = null;
        private bool writable = false;
        private bool includeEmpty = true;
        public RecordItem(ResponseMessage record)
        {
            message = record;
        }
        public RecordItem(ResponseMessage record, bool isWritable)
        {
            message = record;
            writable = isWritable;
        }
        public void SetIncludeEmpty(bool value)
        {
            includeEmpty = value;
        }
        /// <summary>
        /// With namespace "a", the name "x" becomes "a:x" while "b:x" stays as given.
        /// </summary>
        public void SetRawValue(string name, string value)
        {
            if (writable == false)
            {
                throw new ReadOnlyException();
            }
            if (namespaceName != null && name.IndexOf(':') == -1)
            {
                name = namespacePrefix + name;
            }
            message.HP(name, value);
        }
        public void SetList(string name, CellBatch values)
        {
            if (writable == false)
            {
                throw new ReadOnlyException();
            }
            if (namespaceName != null && name.IndexOf(":") == -1)
            {
                name = namespacePrefix + name;
            }
            message.M(name, values);
        }
        /// <summary>
        /// A null list is ignored; a plain ArrayList is wrapped in a new CellBatch, and the
        /// writable check happens in SetList.
        /// </summary>
        public void SetNamedArrayList(string name, ArrayList values)
        {
            if (values == null)
            {
                return;
            }
            CellBatch batch = null;
            if (values is CellBatch)
            {
                batch = (CellBatch)values;
            }
            else
            {
                batch = new CellBatch(values);
            }
            this.SetList(name, batch);
        }
        public void RemoveField(string name)
        {
            if (writable == false)
            {
                throw new ReadOnlyException();
            }
            message.el(name);
        }
        /// <summary>
        /// Accepts only another RecordItem whose E() matches this one. In list form it replaces u
        /// and k with gq and gg; otherwise it calls u(record.B()). Then it appends each of the
        /// source's ND entries to this message's ND list unless both calls return the same list
        /// object.
        /// </summary>
        public void CopyFrom(ColumnSpec2 source)
        {
            if (writable == false)
            {
                throw new ReadOnlyException();
            }
            RecordItem other = null;
            if (source is RecordItem)
            {
                other = (RecordItem)source;
            }
            else
            {
                throw new SinkException("rsb:item", "The item specified to copy the values from is not an MelmeTro item.");
            }
            ResponseMessage record = other.GetRecord();
            if (record.E() != this.message.E())
            {
                throw new SinkException("rsb:item", "You can only copy from similar items.");
            }
            if (record.E())
            {
                message.gq(record.u());
                message.gg(record.k());
                ObjectList targetChildren = message.ND();
                ObjectList sourceChildren = record.ND();
                if (targetChildren != sourceChildren)
                {
                    int h;
                    for (h = 0; h < sourceChildren.h(); h++)
                    {
                        ResponseMessage child = (ResponseMessage)sourceChildren.E(h);
                        targetChildren.Add(child);
                    }
                }
            }
            else
            {
                message.u(record.B());
                ObjectList targetChildren = message.ND();
                ObjectList sourceChildren = record.ND();
                if (targetChildren != sourceChildren)
                {
                    int h;
                    for (h = 0; h < sourceChildren.h(); h++)
                    {
                        ResponseMessage child = (ResponseMessage)sourceChildren.E(h);
                        targetChildren.Add(child);
                    }
                }
            }
        }
        public int GetCount(string name)
        {
            int count = message.M(name);
            return count;
        }
        public string GetString(string name)
        {
            string value = message.HK(name, this.includeEmpty);
            return value;
        }
        /// <summary>
        /// The index is zero-based here and one-based for the message: index 0 becomes IA(name,
        /// includeEmpty, 1).
        /// </summary>
        public string GetStringAt(string name, int index)
        {
            string value = message.IA(name, this.includeEmpty, index + 1);
            return value;
        }
        public string GetStringByIndex(int index)
        {
            string value = message.O(index);
            return value;
        }
        public string GetStringAtIndex(int index, int position)
        {
            string value = message.HK(index, position);
            return value;
        }
        public int GetIntValue(string name)
        {
            int value = message.Ho(name, includeEmpty);
            return value;
        }
        public int GetIntByIndex(int index)
        {
            int value = message.a(index);
            return value;
        }
        public ResponseMessage GetRecord()
        {
            ResponseMessage record = message;
            return record;
        }
        public string ResolveName(string name)
        {
            string resolved = message.eP(name);
            return resolved;
        }
        public bool IsWritable()
        {
            bool result = writable;
            return result;
        }
        /// <summary>
        /// Passes null as the name to GetFieldValues; HF's result for a null name is used as the
        /// field-name list.
        /// </summary>
        public string[] GetFieldNames()
        {
            string[] names = this.GetFieldValues(null);
            return names;
        }
        /// <summary>
        /// Each CellBatch entry is cast to string, so a non-string entry raises
        /// InvalidCastException.
        /// </summary>
        public string[] GetFieldValues(string name)
        {
            CellBatch values = message.HF(name, includeEmpty);
            string[] array = new string[values.u()];
            int h;
            for (h = 0; h < values.u(); h++)
            {
                array[h] = (string)values.C(h);
            }
            string[] result = array;
            return result;
        }
        public void SetValue(string name, string value)
        {
            if (writable == false)
            {
                throw new ReadOnlyException();
            }
            if (namespaceName != null && name.IndexOf(':') == -1)
            {
                name = namespacePrefix + name;
            }
            message.Hb(name, value);
        }
        /// <summary>
        /// List messages take the zero-based index through IT; others get a suffixed name with a
        /// one-based number, so index 2 writes "name#3".
        /// </summary>
        public void SetValueAt(string name, string value, int index)
        {
            if (writable == false)
            {
                throw new ReadOnlyException();
            }
            if (namespaceName != null && name.IndexOf(':') == -1)
            {
                name = namespacePrefix + name;
            }
            if (message.E())
            {
                message.IT(name, value, index);
            }
            else
            {
                message.Hb(name + "#" + (index + 1), value);
            }
        }
        public void SetValueByIndex(int index, string value)
        {
            if (writable == false)
            {
                throw new ReadOnlyException();
            }
            message.Hb(index, value);
        }
        public void SetValueAtIndex(int index, string value, int position)
        {
            if (writable == false)
            {
                throw new ReadOnlyException();
            }
            message.IT(index, value, position);
        }
        /// <summary>
        /// A null name is ignored, so a prefix that has been set stays in force.
        /// </summary>
        public void SetNamespace(string name)
        {
            if (name != null)
            {
                namespaceName = name;
                namespacePrefix = name + ":";
            }
        }
        public void SetAttribute(string name, string value)
        {
            if (writable == false)
            {
                throw new ReadOnlyException();
            }
            message.HD(name, value);
        }
        public void SetWritable(bool value)
        {
            writable = value;
        }
        /// <summary>
        /// Builds an HTML table with one row per value, using GetIntValue as each field's value
        /// count. Example: field "x" with count 2 gives rows "x#1" and "x#2"; count 1 gives "x". A
        /// field whose reads throw is skipped.
        /// </summary>
        public override string ToString()
        {
            string html = "<table>";
            string[] names = this.GetFieldNames();
            int h;
            for (h = 0; h < names.Length; h++)
            {
                try
                {
                    int count = this.GetIntValue(names[h]);
                    int e;
                    for (e = 0; e < count; e++)
                    {
                        string label = names[h];
                        if (count > 1)
                        {
                            label = label + "#" + (e + 1);
                        }
                        string value = this.GetStringAt(names[h], e);
                        html = html + "<tr>";
                        html = html + "<td>" + label + "</td>";
                        html = html + "<td>" + value + "</td>";
                        html = html + "</tr>";
                    }
                }
                catch (Exception)
                {
                }
            }
            html = html + "</table>";
            string result = html;
            return result;
        }
        public void SetFlag(bool value)
        {
            message.v(value);
        }
        public bool IsListItem()
        {
            bool result = message.E();
            return result;
        }
        public Hashtable GetHashtable()
        {
            Hashtable table = message.u();
            return table;
        }
        /// <summary>
        /// A plain Hashtable is wrapped in a new HeaderCollection before it is passed to gq.
        /// </summary>
        public void SetHashtable(Hashtable table)
        {
            HeaderCollection headers = null;
            if (table is HeaderCollection)
            {
                headers = (HeaderCollection)table;
            }
            else
            {
                headers = new HeaderCollection(table);
            }
            message.gq(headers);
        }
        public ArrayList GetArrayList()
        {
            ArrayList list = message.k();
            return list;
        }
        /// <summary>
        /// A plain ArrayList is wrapped in a new CellBatch before it is passed to gg.
        /// </summary>
        public void SetArrayList(ArrayList list)
        {
            CellBatch batch = null;
            if (list is CellBatch)
            {
                batch = (CellBatch)list;
            }
            else
            {
                batch = new CellBatch(list);
            }
            message.gg(batch);
        }
    }
    /// <summary>
    /// Both constructors create the iterator without starting it, so the worker starts on the first
    /// wait, read or enumeration.
    /// </summary>
    internal sealed class ItemEnumerable : IItemSource, IEnumerable<ColumnSpec2>, IEnumerable
    {
        private OperationIterator iterator = null;
        public ItemEnumerable(FeedQueryContext owner, string operation, ColumnSpec2 input)
        {
            iterator = OperationIterator.Create(owner, operation, input, null, null, false);
        }
        public ItemEnumerable(FeedQueryContext owner, ICommand operation, ColumnSpec2 input)
        {
            iterator = OperationIterator.Create(owner, operation, input, null, null, false);
        }
        public int GetQueueSize()
        {
            int size = iterator.GetQueueSize();
            return size;
        }
        public void SetQueueSize(int size)
        {
            iterator.SetQueueSize(size);
        }
        public int GetOverflowPolicy()
        {
            int policy = iterator.GetOverflowPolicy();
            return policy;
        }
        public void SetOverflowPolicy(int policy)
        {
            iterator.SetOverflowPolicy(policy);
        }
        public int GetTimeoutSeconds()
        {
            int seconds = iterator.GetTimeoutSeconds();
            return seconds;
        }
        public void SetTimeoutSeconds(int seconds)
        {
            iterator.SetTimeoutSeconds(seconds);
        }
        /// <summary>
        /// Passes -1, so it waits with no limit until an entry is queued or the worker ends, unless
        /// the idle timeout throws first.
        /// </summary>
        public bool WaitAny()
        {
            bool available = iterator.TryWaitForItems(-1);
            return available;
        }
        public bool WaitForItems(int millis)
        {
            bool available = iterator.TryWaitForItems(millis);
            return available;
        }
        public ColumnSpec2 ReadItem()
        {
            ColumnSpec2 item = iterator.ReadItem();
            return item;
        }
        public ColumnSpec2 PeekItem()
        {
            ColumnSpec2 item = iterator.PeekItem();
            return item;
        }
        public void StartWithContext(RequestContext2 target)
        {
            iterator.StartWithContext(target);
        }
        public void Abort()
        {
            iterator.AbortWithError(null);
        }
        public void AbortWithError(SinkException error)
        {
            iterator.AbortWithError(error);
        }
        public ColumnSpec2 GetStatusItem()
        {
            ColumnSpec2 status = iterator.GetStatusItem();
            return status;
        }
        public bool IsFinished()
        {
            bool finished = iterator.IsFinished();
            return finished;
        }
        /// <summary>
        /// Every enumerator returned here reads the same shared queue, so an item read by one is
        /// not seen by another, and disposing any of them aborts the shared operation.
        /// </summary>
        public IEnumerator<ColumnSpec2> GetEnumerator()
        {
            IEnumerator<ColumnSpec2> enumerator = new ItemEnumerable.ItemEnumerator(iterator);
            return enumerator;
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator enumerator = this.GetEnumerator();
            return enumerator;
        }
        public sealed class ItemEnumerator : IEnumerator<ColumnSpec2>, IDisposable, IEnumerator
        {
            private OperationIterator iterator = null;
            private ColumnSpec2 current = null;
            public ItemEnumerator(OperationIterator source)
            {
                iterator = source;
            }
            /// <summary>
            /// Aborts the operation when a foreach loop exits; a SinkException from the abort is
            /// swallowed so that leaving the loop does not throw, and a finished iterator makes the
            /// abort a no-op.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    iterator.AbortWithError(null);
                }
                catch (SinkException)
                {
                }
            }
            /// <summary>
            /// Waits without limit; returns false once the worker has ended and the queue is empty.
            /// A queued error is thrown by ReadItem here rather than ending the loop.
            /// </summary>
            public bool MoveNext()
            {
                bool moved;
                if (iterator.TryWaitForItems(-1))
                {
                    this.current = iterator.ReadItem();
                    moved = true;
                }
                else
                {
                    this.current = null;
                    moved = false;
                }
                return moved;
            }
            /// <summary>
            /// Read entries have already been removed from the queue and cannot be replayed.
            /// </summary>
            public void Reset()
            {
                throw new SinkException("rsb:iterator", "Reset is not supported.");
            }
            /// <summary>
            /// Null before the first MoveNext and after MoveNext returns false.
            /// </summary>
            public ColumnSpec2 Current
            {
                get
                {
                    ColumnSpec2 item = this.current;
                    return item;
                }
            }
            object IEnumerator.Current
            {
                get
                {
                    object item = this.current;
                    return item;
                }
            }
        }
    }
}

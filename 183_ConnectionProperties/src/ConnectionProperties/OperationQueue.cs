/*
 * Runs a named operation, a route definition or a file operation on a background worker thread
 * inside a child request context, and buffers every record the run emits in a bounded queue that
 * callers pull from. Records reach Dispatch on the worker thread, are copied and handed to
 * Enqueue, which applies the size limit and the overflow policy. Readers go through EnsureStarted,
 * which starts the worker on first demand, and then ReadItems or PeekNext take entries from the
 * head under the shared sync lock. Worker failures are queued as exception entries, so they
 * surface in order after the records before them. Stop cancels a running operation, and an idle
 * timeout measured from the last read ends both sides. RecordItem exposes a record as an IItem,
 * and ItemCollection with its Enumerator wraps the queue as a readable, enumerable collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace ConnectionProperties {
    /// <summary>
    /// Producer/consumer bridge: sync guards the queue, the settings and the state, and most
    /// changes to them are followed by ThreadHelper.P on sync while it is still held.
    /// </summary>
    internal sealed class OperationQueue : IQueueHost {
        /// <summary>
        /// Every constructor creates a fresh token and stores it in the child context under
        /// "cancellation", and Stop calls i() on it.
        /// </summary>
        private CancelToken cancelToken = null;		// original op-cancellation token
        /// <summary>
        /// Holds a mix of AttributeItem records and QueueException entries. The initial capacity
        /// matches the default limit, but only maxQueueSize limits how far it grows.
        /// </summary>
        private Queue queue = new Queue(5000);
        private Thread thread = null;
        private readonly Object sync = new Object();
        /// <summary>
        /// Moves NOT_STARTED to RUNNING in EnsureStarted, to NEW_REQUIRED_INPUT when Stop cancels,
        /// and to FINISHED when Run ends or Stop gives up waiting.
        /// </summary>
        private int state = DIR_NOT_STARTED;
        /// <summary>
        /// Set by Stop. Dispatch throws it on the worker thread to unwind the operation, and Run
        /// compares against it so that this same exception is not queued for the reader.
        /// </summary>
        private QueueException cancelException = null;
        /// <summary>
        /// Zero means no idle clock is running. Touch sets it, and CheckTimeout only fires while it
        /// is positive.
        /// </summary>
        private long lastReadTime = 0;
        private RequestContext context = null;
        private string operation = null;
        private CallDefinition command = null;
        private FileOperation fileOperation = null;
        /// <summary>
        /// Expected to be a RecordItem, because EnsureStarted casts it to take the parameters view
        /// handed to the run.
        /// </summary>
        private IItem input = null;
        private AttributeItem parameters = null;
        /// <summary>
        /// Value 2 marks a FileOperation run. Run and DescribeState both choose their branch by
        /// this value.
        /// </summary>
        private int callType = 0;			// it's an operation: 0, it's an object: 1
        private int maxQueueSize = 5000;		// default size of queue
        private int overflowPolicy = OVERFLOW_POLICY_WAIT;// overflow policy is wait (block) until queue has space.
        /// <summary>
        /// Kept in milliseconds. GetTimeoutSeconds divides by 1000, so 1500 reads back as 1.
        /// </summary>
        private int timeout = 120000;		// timeout default is 2 min.
        private IQueueHost host = null;
        private IStateListener stateListener = null;     // caller for showing progress
        private const int OVERFLOW_POLICY_NOWAIT = 0;
        private const int OVERFLOW_POLICY_WAIT = 1;
        private const int DIR_NOT_STARTED = 0;
        private const int DIR_RUNNING = 1;
        private const int DIR_NEW_REQUIRED_INPUT = 2;
        private const int DIR_FINISHED = 3;
        /// <summary>
        /// Each constructor creates its own cancel token and child context, passing this instance
        /// to the child as its IQueueHost.
        /// </summary>
        private OperationQueue(CallBuilder builder, string operation, IItem input) {
            cancelToken = new CancelToken();
            context = OperationQueue.CreateContext(builder.GetContext(), this, cancelToken);
            callType = 0;
            this.operation = operation;
            this.input = input;
        }
        private OperationQueue(CallBuilder builder, CallDefinition command, IItem input) {
            cancelToken = new CancelToken();
            context = OperationQueue.CreateContext(builder.GetContext(), this, cancelToken);
            callType = 1;
            this.command = command;
            this.input = input;
        }
        private OperationQueue(CallBuilder builder, FileOperation fileOperation, IItem input) {
            cancelToken = new CancelToken();
            context = OperationQueue.CreateContext(builder.GetContext(), this, cancelToken);
            callType = 2;
            this.fileOperation = fileOperation;
            this.input = input;
        }
        private void ApplyProperties(PropertyMap properties) {
            if (properties != null) {
                ScriptEngine.F(context, properties);
            }
        }
        /// <summary>
        /// An outer host that is given each dispatched record before this queue copies it.
        /// </summary>
        private void SetHost(IQueueHost host) {
            this.host = host;
        }
        /// <summary>
        /// Reads under sync so a value set from another thread is seen.
        /// </summary>
        public int GetMaxQueueSize() {
            bool lockTaken = false;
            int size;
            try {
                Monitor.Enter(sync, ref lockTaken);
                size = maxQueueSize;
            } finally {
                if (lockTaken) {
                    Monitor.Exit(sync);
                }
            }
            return size;
        }
        /// <summary>
        /// Zero or negative sizes are rejected, and an unchanged size skips the lock. A producer
        /// blocked in Enqueue's WAIT loop compares against maxQueueSize on every pass, so a larger
        /// size lets it continue.
        /// </summary>
        public void SetMaxQueueSize(int size) {
            bool lockTaken;
            if (size <= 0) {
                throw new QueueException("rsb:iterator", "Invalid queue size.");
            }
            if (this.maxQueueSize != size) {
                lockTaken = false;
                try {
                    Monitor.Enter(sync, ref lockTaken);
                    this.maxQueueSize = size;
                    ThreadHelper.P(sync);
                } finally {
                    if (lockTaken) {
                        Monitor.Exit(sync);
                    }
                }
            }
        }
        public int GetOverflowPolicy() {
            bool lockTaken = false;
            int policy;
            try {
                Monitor.Enter(sync, ref lockTaken);
                policy = overflowPolicy;
            } finally {
                if (lockTaken) {
                    Monitor.Exit(sync);
                }
            }
            return policy;
        }
        /// <summary>
        /// Only the two constants are accepted: NOWAIT (0) drops records that arrive while the
        /// queue is full, and WAIT (1) blocks the producer until there is room.
        /// </summary>
        public void SetOverflowPolicy(int policy) {
            bool lockTaken;
            if (policy != OVERFLOW_POLICY_WAIT && policy != OVERFLOW_POLICY_NOWAIT) {
                throw new QueueException("rsb:iterator", "Unknown overflow policy.");
            }
            if (overflowPolicy != policy) {
                lockTaken = false;
                try {
                    Monitor.Enter(sync, ref lockTaken);
                    overflowPolicy = policy;
                    ThreadHelper.P(sync);
                } finally {
                    if (lockTaken) {
                        Monitor.Exit(sync);
                    }
                }
            }
        }
        /// <summary>
        /// Integer division, so 120000 ms gives 120 and 1500 ms gives 1.
        /// </summary>
        public int GetTimeoutSeconds() {
            bool lockTaken = false;
            int seconds;
            try {
                Monitor.Enter(sync, ref lockTaken);
                seconds = timeout / 1000;
            } finally {
                if (lockTaken) {
                    Monitor.Exit(sync);
                }
            }
            return seconds;
        }
        /// <summary>
        /// Seconds are stored as milliseconds. A value of zero or below turns the idle timeout off,
        /// because Touch and CheckTimeout both require timeout &gt; 0.
        /// </summary>
        public void SetTimeoutSeconds(int seconds) {
            bool lockTaken;
            if (this.timeout != seconds) {
                lockTaken = false;
                try {
                    Monitor.Enter(sync, ref lockTaken);
                    timeout = seconds * 1000;
                } finally {
                    if (lockTaken) {
                        Monitor.Exit(sync);
                    }
                }
            }
        }
        /// <summary>
        /// True only after the worker has ended and every entry, queued exceptions included, has
        /// been taken out. State and count are read without taking sync.
        /// </summary>
        public bool IsFinished() {
            bool finished = false;
            if (state == DIR_FINISHED && queue.Count <= 0) {
                finished = true;
            }
            return finished;
        }
        public void SetStateListener(IStateListener listener) {
            stateListener = listener;
        }
        /// <summary>
        /// Builds a snapshot of the settings and counters with every value as a string. The
        /// operation attribute shows the name, the route's ToString, or a fixed label for file
        /// runs.
        /// </summary>
        public IItem DescribeState() {
            AttributeItem info = context.NewItem();
            info.SetAttribute("state", state + "");
            info.SetAttribute("isrunning", (state == DIR_RUNNING) ? "True" : "False");
            info.SetAttribute("isfinished", IsFinished() ? "True" : "False");
            info.SetAttribute("timeout", timeout + "");
            info.SetAttribute("overflowpolicy", overflowPolicy + "");
            info.SetAttribute("sizeofqueue", maxQueueSize + "");
            info.SetAttribute("lastreadtime", lastReadTime + "");
            info.SetAttribute("countofqueue", queue.Count + "");
            if (callType == 0)
                info.SetAttribute("operation", operation);
            else if (callType == 1)
                info.SetAttribute("operation", command.ToString());
            else if (callType == 2)
                info.SetAttribute("operation", "RSBFileExec");
            else
                info.SetAttribute("operation", "Unknown type: " + callType);
            IItem result = new RecordItem(info);
            return result;
        }
        /// <summary>
        /// Checks the idle timeout first, which may throw, then starts the worker if needed and
        /// waits for an entry. A wait of 0 returns at once, and a negative wait lasts until an
        /// entry arrives or the worker finishes. A queued exception also counts as available, so
        /// the following read throws it.
        /// </summary>
        public bool HasItemWithin(int waitMillis) {
            CheckTimeout(false);
            EnsureStarted(waitMillis);
            bool available = queue.Count > 0;
            return available;
        }
        /// <summary>
        /// Reads exactly one entry. ReadItems throws when nothing is left or the head is an
        /// exception, so items[0] is filled whenever it returns. The result is made writable so
        /// callers can change it.
        /// </summary>
        public IItem ReadItem() {
            AttributeItem[] items = new AttributeItem[1];
            ReadItems(items, 0, 1);
            RecordItem item = new RecordItem(items[0]);
            item.SetWritable(true);
            IItem result = item;
            return result;
        }
        /// <summary>
        /// Returns the head without removing it, so a following ReadItem returns the same record.
        /// </summary>
        public IItem ReadItemNow() {
            RecordItem item = new RecordItem(PeekNext());
            item.SetWritable(true);
            IItem result = item;
            return result;
        }
        /// <summary>
        /// Forwards a single record to the given context's callback.
        /// </summary>
        public void RunWithContext(ContextHandle handle) {
            TransferItems(handle, 1);
        }
        /// <summary>
        /// A count of 0 returns without starting the worker. A negative count means everything
        /// queued after waiting: with 3 entries queued it reads up to 3. If the queue is still
        /// empty, the count becomes 1 so that ReadItems throws "No available item." instead of
        /// returning nothing.
        /// </summary>
        public int TransferItems(ContextHandle handle, int count) {
            if (count == 0) {
                return 0;
            } else {
                if (handle == null) {
                    throw new QueueException("rsb:iterator", "The rsbContext must be set.");
                }
                EnsureStarted(-1);
                // The handle must actually be a CallBuilder, or the cast throws
                // InvalidCastException.
                RequestContext target = ((CallBuilder)handle).GetContext();
                count = (count < 0) ? queue.Count : count;
                count = (count <= 0) ? 1 : count;
                AttributeItem[] items = new AttributeItem[count];
                int read = ReadItems(items, 0, items.Length);
                // With this flag on, each record is copied into the target's current output item
                // and that one item is passed to the callback. Otherwise the queued record itself
                // is passed.
                if (FeatureFlags.g(41)) {
                    AttributeItem output = target.PeekOutput();
                    for (int i = 0; i < read; i++) {
                        output.AssignFrom(items[i], false);
                        target.InvokeCallback(output);
                    }
                }
                else {
                    for (int i = 0; i < read; i++) {
                        target.InvokeCallback(items[i]);
                    }
                }
                return read;
            }
        }
        /// <summary>
        /// Only acts while RUNNING. It cancels the token, stores the error for Dispatch to rethrow,
        /// and switches state so that Dispatch throws and Enqueue's wait loop stops. Unless it runs
        /// on the worker itself, it then waits on sync until Run's finally block sets FINISHED.
        /// </summary>
        public void Stop(QueueException error) {
            if (state != DIR_RUNNING) {
                return; // nothing is running yet
            }
            else {
                cancelToken.i(); // cancel the operation
                SetCancelException(error); // cache used for giving a capability to exit the op-iteration
                SetState(DIR_NEW_REQUIRED_INPUT); // wait until the op terminates
                // Enqueue calls Stop on the worker thread after a producer-side timeout, and in
                // that case control must return to Dispatch so it can throw.
                if (Thread.CurrentThread == thread) {
                    return; // the worker itself cannot wait for its own end
                }
                bool lockTaken = false;
                try {
                    Monitor.Enter(sync, ref lockTaken);
                    long start = Clock.b();
                    // Waits in 20-unit steps. Once the Clock.b difference passes 2000, it
                    // interrupts the worker, whose Run ignores ThreadInterruptedException, and
                    // marks the queue finished itself.
                    while (state != DIR_FINISHED) {
                        ThreadHelper.c(sync, 20);
                        if (Clock.b() - start > 2000) {
                            thread.Interrupt();
                            thread = null;
                            SetState(DIR_FINISHED);
                            break;
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(sync);
                    }
                }
            }
        }
        /// <summary>
        /// Called with each record the run produces, on the worker thread. The outer host sees the
        /// original record first, and then a copy is queued.
        /// </summary>
        public void Dispatch(RequestContext source, AttributeItem item) {
            if (host != null) {
                host.Dispatch(source, item);
            }
            AttributeItem copy = null;
            // When the source options have dlp set, flag 40 picks a snapshot followed by clearing
            // the original, and otherwise the item itself is queued. Without dlp, a duplicate is
            // queued so later changes to the producer's item do not reach the reader.
            if (source.Options != null && source.Options.dlp) {
                if (FeatureFlags.g(40)) {
                    copy = AttributeItem.Snapshot(item, false);
                    // Empty out values of the current batch so that only the response 
                    // from actual processing is captured as the output
                    // of the exec operation
                    item.ClearAttribute("*");
                } else {
                    copy = item;
                }
            }
            else {
                copy = AttributeItem.Duplicate(item, false);
            }
            this.Enqueue(copy);
            // The record is queued before this check. Throwing here then unwinds the running
            // operation, using the error Stop stored, or a general AbortException when Stop was
            // given null.
            if (state == DIR_NEW_REQUIRED_INPUT) {
                if (cancelException == null)
                    cancelException = new AbortException(null); // general cancellation at this point
                throw cancelException;
            }
        }
        /// <summary>
        /// Restarts the idle clock. With the timeout off it stores 0, so CheckTimeout never fires.
        /// </summary>
        private void Touch() {
            bool lockTaken = false;
            try {
                Monitor.Enter(sync, ref lockTaken);
                lastReadTime = timeout > 0 ? Clock.b() : 0L;
            } finally {
                if (lockTaken) {
                    Monitor.Exit(sync);
                }
            }
        }
        /// <summary>
        /// Throws once more than timeout has passed since the last Touch. The reader side first
        /// throws any queued exception, so a worker failure is reported instead of a plain timeout.
        /// The producer side throws "Timeout." directly, which Enqueue catches in order to stop the
        /// run.
        /// </summary>
        private void CheckTimeout(bool producer) {
            if (lastReadTime > 0 && timeout > 0 && (Clock.b() - lastReadTime) > this.timeout) { // time out exists
                if (producer == false) {
                    bool lockTaken = false;
                    try {
                        Monitor.Enter(sync, ref lockTaken);
                        foreach (Object entry in queue) {
                            if (entry is QueueException) {
                                throw (QueueException)entry;
                            }
                        }
                    } finally {
                        if (lockTaken) {
                            Monitor.Exit(sync);
                        }
                    }
                }
                throw new QueueException("rsb:iterator", "Timeout.");
            }
        }
        /// <summary>
        /// Clamps count to fit the array: for length 5, offset 3 and count 4, count becomes 2. An
        /// empty array or a count of zero or below returns 0 without starting the worker.
        /// </summary>
        private int ReadItems(AttributeItem[] items, int offset, int count) {
            if (items == null || items.Length <= 0 || count <= 0) {
                return 0;
            } else if (offset + count > items.Length) {
                count = (items.Length - offset);
            }
            if (count <= 0) {
                return 0;
            } else {
                CheckTimeout(false);
                EnsureStarted(-1);
                int read = 0;
                QueueException error = null;
                lock (sync) {
                    // Still empty after EnsureStarted(-1) means the worker finished with nothing
                    // left.
                    if (queue.Count <= 0) {
                        throw new QueueException("rsb:iterator", "No available item.");
                    }
                    Object entry = null;
                    while (queue.Count > 0 && count > read && error == null) {
                        entry = queue.Peek();
                        // An exception entry is taken only when it is at the head with nothing
                        // read yet. If records came first, they are returned and the exception
                        // stays queued to be thrown by the next call.
                        if (entry is AttributeItem || read <= 0) {
                            if (entry is AttributeItem) {
                                items[offset + (read++)] = (AttributeItem)entry;
                            } else if (entry is QueueException) {
                                error = (QueueException)entry;
                            } else {
                                error = new QueueException("rsb:iterator", "Unknown object.  Should not happen. " + entry);
                            }
                            queue.Dequeue();
                        }
                        else {
                            break;
                        }
                    }
                    // Monitor locks are reentrant, so Touch can take sync again while this lock is
                    // held. Each successful read restarts the idle clock.
                    Touch();
                    ThreadHelper.P(sync);
                }
                if (error != null) {
                    throw error;
                }
                return read;
            }
        }
        /// <summary>
        /// Makes the same checks as ReadItems but leaves the entry queued. An exception at the head
        /// is thrown and stays in place until a ReadItems call removes it.
        /// </summary>
        private AttributeItem PeekNext() {
            CheckTimeout(false);
            EnsureStarted(-1);
            Object entry = null;
            lock (sync) {
                if (queue.Count <= 0) {
                    throw new QueueException("rsb:iterator", "No available item.");
                }
                entry = queue.Peek();
                Touch();
                ThreadHelper.P(sync);
            }
            if (entry == null) {
                throw new QueueException("rsb:iterator", "Null item.  Should not happen.");
            }
            else if (entry is QueueException) {
                throw (QueueException)entry;
            }
            AttributeItem item = (AttributeItem)entry;
            return item;
        }

        /// <summary>
        /// Runs on the producer thread. Exception entries bypass the size limit, so a failure
        /// report is never dropped or blocked.
        /// </summary>
        private void Enqueue(Object entry) {
            try {
                CheckTimeout(true);
                lock (sync) {
                    if (!(queue.Count >= maxQueueSize && !(entry is QueueException))) {
                        queue.Enqueue(entry);
                        ThreadHelper.P(sync);
                    } else {
                        // With the queue full, NOWAIT drops the record without any error.
                        switch (overflowPolicy) {
                            case OVERFLOW_POLICY_NOWAIT:	// drop the item
                                break;
                            case OVERFLOW_POLICY_WAIT:	// block until queue has space
                                // Rechecks every 20 units until there is room or Stop has switched
                                // the state. After a stop, the entry is queued even if the queue
                                // is still full.
                                while (queue.Count >= maxQueueSize && this.state != DIR_NEW_REQUIRED_INPUT) {
                                    ThreadHelper.c(sync, 20);
                                    CheckTimeout(true); // check timeout
                                }
                                queue.Enqueue(entry);
                                ThreadHelper.P(sync);
                                break;
                            default:
                                throw new QueueException("rsb:iterator", "Unknown overflow policy.");
                        }
                    }
                }
            } catch (QueueException error) {
                // Keeps a worker failure visible to the reader even when queuing it was what timed
                // out. Stop then runs on the worker thread, stores the error and returns, so
                // Dispatch throws it and Run does not queue it again.
                if (entry is QueueException) {
                    try {
                        lock (sync) {
                            queue.Enqueue(entry);
                            ThreadHelper.P(sync);
                        }
                    } catch (Exception) { }
                }
                Stop(error);
            }
        }
        /// <summary>
        /// Starts the worker lazily, only when the queue is empty and no thread exists yet. State
        /// is set to RUNNING and the idle clock started before Start, so Run's first check and the
        /// timeout both see a running queue.
        /// </summary>
        private void EnsureStarted(int waitMillis) {
            if (queue.Count <= 0) {
                lock (sync) {
                    if (thread == null) {
                        if (input != null) {
                            AttributeItem record = ((RecordItem)input).GetRecord();
                            // Takes the parameters from the input record just before the run
                            // starts. An input that is not a RecordItem fails this cast.
                            parameters = record.CreateView("*", true);
                        }
                        thread = new Thread(new ThreadStart(this.Run));
                        thread.IsBackground = true;
                        // start thread.
                        SetState(DIR_RUNNING);
                        Touch();

                        thread.Start();
                    }
                    // A wait of 0, as used by Create with start set, launches the worker without
                    // blocking.
                    if (waitMillis == 0) {
                        return;
                    }
                    // Deadline 0 means no limit. With waitMillis 500, the deadline is 500 past the
                    // current Clock.b value. CheckTimeout inside the loop can throw while waiting.
                    long deadline = (waitMillis > 0) ? (Clock.b() + waitMillis) : 0;
                    while (queue.Count <= 0 && this.state != DIR_FINISHED && (deadline == 0 || deadline > Clock.b())) {
                        CheckTimeout(false);
                        ThreadHelper.c(sync, 20);
                    }
                }
            }
        }
        private void SetCancelException(QueueException error) {
            bool lockTaken = false;
            try {
                Monitor.Enter(sync, ref lockTaken);
                cancelException = error;
            } finally {
                if (lockTaken) {
                    Monitor.Exit(sync);
                }
            }
        }
        /// <summary>
        /// The listener is called while sync is still held, with the new state.
        /// </summary>
        private void SetState(int newState) {
            bool lockTaken = false;
            try {
                Monitor.Enter(sync, ref lockTaken);
                this.state = newState;
                ThreadHelper.P(sync);
                if (stateListener != null) {
                    stateListener.IG(this.state);
                }
            } finally {
                if (lockTaken) {
                    Monitor.Exit(sync);
                }
            }
        }
        /// <summary>
        /// Worker body. It returns at once if Stop switched the state between Start and this point.
        /// For file operations, the parameters are pushed onto the context only for the duration of
        /// the call.
        /// </summary>
        private void Run() {
            try {
                ThreadHelper.H().Name = "MelmeTro op iterator caller";
                if (state == DIR_NEW_REQUIRED_INPUT) {
                    return;
                }
                if (callType == 0) {
                    context.RunNamed(operation, parameters, null, null, null);
                } else if (callType == 1) {
                    context.RunRoute(command, parameters, null, null, null);
                } else if (callType == 2) {
                    try {
                        if (parameters != null) {
                            context.PushItem(parameters);
                        }
                        fileOperation.CV(context);
                    }
                    finally {
                        if (parameters != null) {
                            context.PopItem();
                        }
                    }
                } else {
                    throw new QueueException("rsb:iterator", "Unknown call type: " + callType + ".");
                }
            } catch (QueueException error) {
                // Queues the run's failure for the reader unless it is the cancel error Stop
                // stored. The finally block marks the queue FINISHED, which ends the readers' wait
                // loops.
                if (!error.Equals(cancelException))
                    Enqueue(error);
            } catch (ThreadInterruptedException) {
            } finally {
                SetState(DIR_FINISHED);
            }
        }
        /// <summary>
        /// A null parent yields a null context. The child gets the parent's streams, a copy of its
        /// options and its enabled flag, plus each parent item whose name is listed in the options'
        /// dlh collection.
        /// </summary>
        private static RequestContext CreateContext(RequestContext parent, IQueueHost host, CancelToken token) {
            if (parent == null) {
                return null;
            }
            else {
                AttributeItem output = null;
                RequestContext child = parent.CreateChildContext(host, parent.ResponseStream, parent.stream, output);
                child.Options = FeatureFlags.O(parent.Options);
                child.IsEnabled = parent.IsEnabled;
                for (int i = 0; i < child.Options.dlh.y(); i++) {
                    string name = (string)parent.Options.dlh.s(i);
                    if (parent.Items.a(name) != null) {
                        child.Items.j(name, parent.Items.a(name));
                    }
                }
                // respect to cancellation token
                child.SetObject("cancellation", token);
                return child;
            }
        }
        /// <summary>
        /// A null call or a string uses the named-operation constructor, so a null call gives
        /// callType 0 with a null operation. Properties are applied after construction, once the
        /// context exists. With start set, the worker is launched without waiting.
        /// </summary>
        public static OperationQueue Create(CallBuilder builder, object call, IItem input, PropertyMap properties, IQueueHost host, bool start) {
            if (builder == null) {
                throw new QueueException("rsb:iterator", "The context must be set.  Shouldn't happen!");
            }
            OperationQueue result = null;
            if (call == null || call is string) {
                result = new OperationQueue(builder, (string)call, input);
            } else if (call is CallDefinition) {
                result = new OperationQueue(builder, (CallDefinition)call, input);
            } else if (call is FileOperation) {
                result = new OperationQueue(builder, (FileOperation)call, input);
            } else {
                throw new QueueException("rsb:iterator", "Unknown call type.  Shouldn't happen!");
            }
            if (properties != null) {
                result.ApplyProperties(properties);
            }
            if (host != null) {
                result.SetHost(host);
            }
            if (start) {
                result.EnsureStarted(0);
            }
            OperationQueue created = result;
            return created;
        }
    }
    /// <summary>
    /// IItem view over an AttributeItem, read-only by default: every setter except SetArrayList,
    /// SetPrefix, SetProperties and SetList(ArrayList) checks writable first. rawMode, true by
    /// default, is passed to the name-based reads.
    /// </summary>
    internal sealed class RecordItem : IItem {
        private AttributeItem record = null;
        private string prefix = null;
        private string prefixWithColon = null;
        private bool writable = false;
        private bool rawMode = true;
        public RecordItem(AttributeItem record) {
            this.record = record;
        }
        public RecordItem(AttributeItem record, bool writable) {
            this.record = record;
            this.writable = writable;
        }
        public void SetRawMode(bool rawMode) {
            this.rawMode = rawMode;
        }
        /// <summary>
        /// Names without a colon get the prefix, and the value is appended rather than replacing
        /// the existing one.
        /// </summary>
        public void SetValue(string name, string value) {
            if (!writable) {
                throw new ItemReadOnlyException();
            }
            if (prefix != null && name.IndexOf(':') == -1) {
                name = prefixWithColon + name;
            }
            record.AppendAttribute(name, value);
        }
        public void SetList(string name, ItemList values) {
            if (!writable) {
                throw new ItemReadOnlyException();
            }
            if (prefix != null && name.IndexOf(":") == -1) {
                name = prefixWithColon + name;
            }
            record.SetValuesFor(name, values);
        }
        /// <summary>
        /// A null list is ignored. The writable check happens in SetList.
        /// </summary>
        public void SetArrayList(string name, ArrayList values) {
            if (values != null) {
                ItemList list = null;
                if (values is ItemList) {
                    list = (ItemList)(object)values;
                }
                else {
                    list = new ItemList(values);
                }
                SetList(name, list);
            }
        }
        public void SetFlag(string name) {
            if (!writable) {
                throw new ItemReadOnlyException();
            }
            record.ClearAttribute(name);
        }
        /// <summary>
        /// Needs write access and a RecordItem source, and both must be of the same kind, since the
        /// XOR throws when the target's IsHashBased and the source's IsListItem differ. Source
        /// children are appended to the target's list unless both records share the same list.
        /// </summary>
        public void CopyFrom(IItem other) {
            if (!writable) {
                throw new ItemReadOnlyException();
            }
            RecordItem source = null;
            if (other is RecordItem) {
                source = (RecordItem)(object)other;
            }
            else {
                throw new QueueException("rsb:item", "The item specified to copy the values from is not an MelmeTro item.");
            }
            AttributeItem sourceRecord = source.GetRecord();
            if (record.IsHashBased() ^ other.IsListItem()) {
                throw new QueueException("rsb:item", "You can only copy from similar items.");
            }
            if (sourceRecord.IsHashBased()) {
                record.SetKeys(sourceRecord.GetKeys());
                record.SetValues(sourceRecord.GetValues());
                IRecordList targetChildren = record.EnsureChildren();
                IRecordList sourceChildren = sourceRecord.EnsureChildren();
                if (targetChildren != sourceChildren) {
                    for (int i = 0; i < sourceChildren.L(); i++) {
                        AttributeItem child = (AttributeItem)sourceChildren.L(i);
                        targetChildren.Add(child);
                    }
                }
            }
            else {
                record.SetHash(sourceRecord.GetHash());
                IRecordList targetChildren = record.EnsureChildren();
                IRecordList sourceChildren = sourceRecord.EnsureChildren();
                if (targetChildren != sourceChildren) {
                    for (int i = 0; i < sourceChildren.L(); i++) {
                        AttributeItem child = (AttributeItem)sourceChildren.L(i);
                        targetChildren.Add(child);
                    }
                }
            }
        }
        public int GetCount(string name) {
            int position = record.GetKeyPosition(name);
            return position;
        }
        public string GetString(string name) {
            string value = record.GetAttribute(name, rawMode);
            return value;
        }
        /// <summary>
        /// Callers pass 0-based indexes, but the record expects 1-based ones, so index 0 becomes 1.
        /// </summary>
        public string GetIndexedString(string name, int index) {
            string value = record.GetIndexedValue(name, rawMode, index + 1);
            return value;
        }
        public string GetStringByIndex(int index) {
            string value = record.GetValueAtIndex(index);
            return value;
        }
        public string GetStringAt(int index, int position) {
            string value = record.GetArrayValue(index, position);
            return value;
        }
        public int GetValueCount(string name) {
            int count = record.CountAttr(name, rawMode);
            return count;
        }
        public int GetValueCountAt(int index) {
            int count = record.CountValuesAt(index);
            return count;
        }
        public AttributeItem GetRecord() {
            AttributeItem result = record;
            return result;
        }
        public string GetTextValue(string name) {
            string value = record.GetSetting(name);
            return value;
        }
        public bool IsWritable() {
            bool result = writable;
            return result;
        }
        public string[] GetKeys() {
            string[] keys = GetKeysFor(null);
            return keys;
        }
        /// <summary>
        /// A null name lists every key, which is how GetKeys uses it. Each returned value is cast
        /// to string.
        /// </summary>
        public string[] GetKeysFor(string name) {
            ItemList values = record.QueryValues(name, rawMode);
            string[] keys = new string[values.y()];
            for (int i = 0; i < values.y(); i++) {
                keys[i] = (string)(values.F(i));
            }
            string[] result = keys;
            return result;
        }
        public void SetText(string name, string value) {
            if (!writable) {
                throw new ItemReadOnlyException();
            }
            if (prefix != null && name.IndexOf(':') == -1) {
                name = prefixWithColon + name;
            }
            record.SetAttr(name, value);
        }
        /// <summary>
        /// A hash-based record is set by position. Otherwise the index is folded into the name, so
        /// index 0 of "a" becomes "a#1".
        /// </summary>
        public void SetTextAt(string name, string value, int index) {
            if (!writable) {
                throw new ItemReadOnlyException();
            }
            if (prefix != null && name.IndexOf(':') == -1) {
                name = prefixWithColon + name;
            }
            if (record.IsHashBased()) {
                record.SetAttrAt(name, value, index);
            } else {
                record.SetAttr(name + "#" + (index + 1), value);
            }
        }
        public void SetTextByIndex(int index, string value) {
            if (!writable) {
                throw new ItemReadOnlyException();
            }
            record.SetValueAt(index, value);
        }
        public void SetTextAtIndex(int index, string value, int position) {
            if (!writable) {
                throw new ItemReadOnlyException();
            }
            record.SetArrayValue(index, value, position);
        }
        /// <summary>
        /// A null prefix leaves any earlier prefix in place.
        /// </summary>
        public void SetPrefix(string prefix) {
            if (prefix != null) {
                this.prefix = prefix;
                prefixWithColon = prefix + ":";
            }
        }
        public void SetAttribute(string name, string value) {
            if (!writable) {
                throw new ItemReadOnlyException();
            }
            record.SetSetting(name, value);
        }
        public void SetWritable(bool writable) {
            this.writable = writable;
        }
        /// <summary>
        /// Builds an HTML table with one row per value, labelling multi-valued keys name#1, name#2
        /// and so on. A key whose read throws is skipped.
        /// </summary>
        public override string ToString() {
            string html = "<table>";
            string[] keys = GetKeys();
            for (int i = 0; i < keys.Length; i++) {
                try {
                    int count = GetValueCount(keys[i]);
                    string value;
                    for (int j = 0; j < count; j++) {
                        string label = keys[i];
                        if (count > 1) {
                            label = label + "#" + (j + 1);
                        }
                        value = GetIndexedString(keys[i], j);
                        html += "<tr>";
                        html = html + "<td>" + label + "</td>";
                        html = html + "<td>" + value + "</td>";
                        html += "</tr>";
                    }
                } catch (Exception) {
                }
            }
            html += "</table>";
            string result = html;
            return result;
        }
        public void SetPersistent(bool persistent) {
            record.SetVectorMode(persistent);
        }
        public bool IsListItem() {
            bool result = record.IsHashBased();
            return result;
        }
        public Hashtable GetProperties() {
            Hashtable properties = record.GetKeys();
            return properties;
        }
        /// <summary>
        /// Tables that are not already PropertyMaps are wrapped before being stored.
        /// </summary>
        public void SetProperties(Hashtable properties) {
            PropertyMap map = null;
            if (properties is PropertyMap) {
                map = (PropertyMap)(object)properties;
            }
            else {
                map = new PropertyMap(properties);
            }
            record.SetKeys(map);
        }
        public ArrayList GetList() {
            ArrayList values = record.GetValues();
            return values;
        }
        /// <summary>
        /// Lists that are not already ItemLists are wrapped before being stored.
        /// </summary>
        public void SetList(ArrayList values) {
            ItemList list = null;
            if (values is ItemList) {
                list = (ItemList)(object)values;
            }
            else {
                list = new ItemList(values);
            }
            record.SetValues(list);
        }
    }
    /// <summary>
    /// Constructors create the queue without starting it, so the worker starts on the first
    /// HasItems, Read or Execute call.
    /// </summary>
    internal sealed class ItemCollection : ItemCollectionBase, IEnumerable<IItem>, IEnumerable {
        private OperationQueue queue = null;
        public ItemCollection(CallBuilder builder, string operation, IItem input) {
            queue = OperationQueue.Create(builder, operation, input, null, null, false);
        }
        public ItemCollection(CallBuilder builder, CallDefinition command, IItem input) {
            queue = OperationQueue.Create(builder, command, input, null, null, false);
        }
        public int GetMaxSize() {
            int size = queue.GetMaxQueueSize();
            return size;
        }
        public void SetMaxSize(int size) {
            queue.SetMaxQueueSize(size);
        }
        public int GetOverflowPolicy() {
            int policy = queue.GetOverflowPolicy();
            return policy;
        }
        public void SetOverflowPolicy(int policy) {
            queue.SetOverflowPolicy(policy);
        }
        public int GetTimeoutSeconds() {
            int seconds = queue.GetTimeoutSeconds();
            return seconds;
        }
        public void SetTimeoutSeconds(int seconds) {
            queue.SetTimeoutSeconds(seconds);
        }
        /// <summary>
        /// Waits without a deadline until an entry arrives or the worker finishes.
        /// </summary>
        public bool HasItems() {
            bool available = queue.HasItemWithin(-1);
            return available;
        }
        public bool HasItemsWithin(int waitMillis) {
            bool available = queue.HasItemWithin(waitMillis);
            return available;
        }
        public IItem Read() {
            IItem item = queue.ReadItem();
            return item;
        }
        public IItem ReadImmediate() {
            IItem item = queue.ReadItemNow();
            return item;
        }
        public void Execute(ContextHandle handle) {
            queue.RunWithContext(handle);
        }
        /// <summary>
        /// Passes null, so Dispatch unwinds the run with a general AbortException.
        /// </summary>
        public void Stop() {
            queue.Stop(null);
        }
        public void StopWithError(QueueException error) {
            queue.Stop(error);
        }
        public IItem Describe() {
            IItem info = queue.DescribeState();
            return info;
        }
        public bool IsFinished() {
            bool finished = queue.IsFinished();
            return finished;
        }

        /// <summary>
        /// Every enumerator shares the one queue, so records taken by one are not seen by another.
        /// </summary>
        public IEnumerator<IItem> GetEnumerator() {
            IEnumerator<IItem> enumerator = new Enumerator(queue);
            return enumerator;
        }
        IEnumerator IEnumerable.GetEnumerator() {
            IEnumerator enumerator = this.GetEnumerator();
            return enumerator;
        }
        /// <summary>
        /// Forward-only: MoveNext blocks until a record arrives or the worker finishes, and throws
        /// any exception the worker queued. Dispose stops the run and ignores QueueException.
        /// </summary>
        public sealed class Enumerator : IEnumerator<IItem>, IDisposable, IEnumerator {
            private OperationQueue queue = null;
            private IItem current = null;
            public Enumerator(OperationQueue queue) {
                this.queue = queue;
            }
            public void Dispose() {
                try {
                    queue.Stop(null);
                } catch (QueueException) {
                }
            }
            public bool MoveNext() {
                if (queue.HasItemWithin(-1)) {
                    current = queue.ReadItem();
                    return true;
                } else {
                    current = null;
                    return false;
                }
            }
            /// <summary>
            /// Records are removed as they are read, so there is nothing to rewind to.
            /// </summary>
            public void Reset() {
                throw new QueueException("rsb:iterator", "Reset is not supported.");
            }
            /// <summary>
            /// Null before the first MoveNext and after the last one.
            /// </summary>
            public IItem Current {
                get {
                    IItem item = current;
                    return item;
                }
            }
            object IEnumerator.Current {
                get {
                    object item = current;
                    return item;
                }
            }
        }
    }
}

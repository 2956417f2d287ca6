/*
 * Prefetches query pages concurrently through a fixed ring of BufferSlot objects. A background
 * worker waits on syncLock for queued tokens, moves each one into activePages and starts an async
 * request for it in the next write slot, holding one semaphore permit per running request. The
 * caller reads slots in the same ring order. FetchPage starts the first request itself when a slot
 * was never used, and otherwise reads the slot's running request, marks it read and returns the
 * permit. As rows arrive, each slot passes the rows@next token to OnRowsReceived, which queues it
 * and wakes the worker. Close stops the worker, ends running requests and sends their tokens to
 * sys_resultset_close.rsd.
 */
namespace QueryEngine
{
    using System;
    using System.Threading;
    using System.Data;
    using EvdeFen.Raldebex.AmazonDynamoDB;

    /**
     * This state object indicates that the resultset at the current state has
     * more pages to fetch.
     */
    internal sealed class ThreadedPageBuffer : PageProviderBase
    {
        /// <summary>
        /// Number of slots and semaphore permits: 1 when an HTTP test file is present, otherwise
        /// the MaxThreads option with a default of 5.
        /// </summary>
        protected internal int SlotCount;
        /// <summary>
        /// Tokens taken off the queue whose pages have not been read yet; together with
        /// PendingTokens, AdvancePage uses it to decide whether more pages remain.
        /// </summary>
        protected internal System.Collections.Generic.LinkedList<System.String> activePages;
        /// <summary>
        /// Guards PendingTokens and activePages, and is the monitor the worker waits on for new
        /// tokens.
        /// </summary>
        protected internal object syncLock = new System.Object();

        /** The page tasks. */
        private ThreadedPageBuffer.BufferSlot[] slots;
        /// <summary>
        /// Set by Close or by a worker failure; the worker, StartPage's waits and AdvancePage's
        /// spin all check it.
        /// </summary>
        private bool closing;
        /// <summary>
        /// The failure that stopped the worker, if any; AdvancePage throws it to the reader.
        /// </summary>
        private volatile Exception workerError;
        private bool closed = false;
        /// <summary>
        /// One permit per slot. A permit is held from the moment a request starts until FetchPage
        /// has read that request's page.
        /// </summary>
        private System.Threading.Semaphore semaphore = null;
        /// <summary>
        /// Both indexes start at 0, but writeIndex is incremented before use. With 5 slots, the
        /// first worker request therefore goes to slot 1, while the first page is read from slot 0.
        /// </summary>
        private int readIndex;
        private int writeIndex;
        /// <summary>
        /// How long FetchPage waits on a slot whose page was already read.
        /// </summary>
        private int waitSeconds;

        /** Used to determine duplicate tokens. */
        private System.String lastToken = null;
        private Thread workerThread = null;

        /**
         * Initializes the state and starts fetching pages.
         */
        public ThreadedPageBuffer(DataProviderBase provider,
                 DataConnection connection,
                 IDocumentEditor document,
                 ConnectionContext3 parameters,
                 IResultCursor cursor,
                 DbRequest request,
                 System.Object tag,
                 int pageSize) : base(provider, connection, document, parameters, cursor, request, tag, pageSize)
        {
            readIndex = 0;
            writeIndex = 0;

            // Determine the background size.
            if (DbUtilities.HasHttpTestFile((IResultSource)connection))
            {
                SlotCount = 1;
            }
            else
            {
                SlotCount = connection.GetIntOption("MaxThreads", 5);
            }

            slots = new ThreadedPageBuffer.BufferSlot[SlotCount];

            int size = base.Connection.GetTimeout();
            // A connection timeout that is zero or negative falls back to 30.
            waitSeconds = size > 0 ? size : 30;

            // Initialize a page tasks.
            activePages = new System.Collections.Generic.LinkedList<System.String>();
            // Every permit starts free.
            semaphore = new System.Threading.Semaphore(SlotCount, SlotCount);

            for (int m = 0; m < SlotCount; m++)
            {
                slots[m] = new ThreadedPageBuffer.BufferSlot(this);
                slots[m].slotIndex = m;
            }

            // Start the background thread.
            if (workerThread == null)
            {
                // The worker starts at construction, so it can request pages for queued tokens
                // before the reader asks for them.
                workerThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.RunWorker));
                workerThread.IsBackground = true;
                workerThread.Start();
            }
        }

        /**
         * Gets the next buffered page.
         *  @return the page if it is available, otherwise null.
         */
        protected internal override ItemList<IDocumentNode> FetchPage()
        {
            ItemList<IDocumentNode> page;
            // Uses the slot for the current read position.
            int i = readIndex % slots.Length;
            ThreadedPageBuffer.BufferSlot resource = slots[i];
            lock (resource)
            {
                // State 0 means the slot has never been used. The first page is requested here on
                // the caller's thread with the unmodified parameters, and it holds a permit just
                // like a worker request.
                if (resource.state == 0)
                {
                    semaphore.WaitOne();
                    resource.nextToken = null;
                    resource.startTicks = ByteCopy.GetTicks();
                    {
                        IStatementExecutor msg = base.Provider.CreateAsyncExecutor(base.Document, Cursor, Request, Parameters, resource);
                        resource.activeStream = new RetryingExecutor(base.Connection, msg);
                        resource.activeStream.ExecuteOnce();
                        resource.activeCall = msg;
                        // As soon as this is set our background thread can make changes and
                        // use all these fields...
                        resource.state = 1;
                    }
                }
                else if (resource.state == 2)
                {
                    // State 2 means this slot's page was already read and no new request has
                    // started. The loop waits in 20-step pulses until a request begins or
                    // waitSeconds pass (30 adds 30000 to the current ticks), and returns null if
                    // none begins.
                    long endWaiting = waitSeconds *
                                      1000 + ByteCopy.GetTicks();
                    // Wait until it is available or the time is up.
                    while (resource.state == 2 &&
                              ByteCopy.GetTicks() < endWaiting)
                    {
                        MonitorHelper.Wait(resource, 20);
                    }
                    if (resource.state == 2)
                    {
                        return null;
                    } // If not available
                }
                try
                {
                    try
                    {
                        // ReadPage takes the rows from the slot's running request; afterwards,
                        // tokens stored by a parallel scan are queued.
                        resource.pageResult = ReadPage(resource.activeStream);
                        page = resource.pageResult;
                        LoadTokensFromState();
                    }
                    catch (CdcException e)
                    {
                        // When KeyNotFoundError is in the cause chain and ThrowsKeyNotFound is not
                        // set, the error is kept as SuppressedError and an empty page is returned.
                        Boolean qq = StringUtil.HasCause(e, typeof(KeyNotFoundError));
                        if (qq && !base.Connection.GetBoolOption("ThrowsKeyNotFound", false))
                        {
                            resource.state = 2;
                            this.SuppressedError = e;
                            page = new ItemList<IDocumentNode>();
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
                finally
                {
                    // Whether reading succeeded or failed, the token leaves activePages, the slot
                    // is marked read and its permit is released so the worker can reuse the slot.
                    if (!StringUtil.IsNullOrEmpty(resource.requestToken))
                    {
                        RemoveActivePage(resource.requestToken);
                    }
                    resource.state = 2;
                    semaphore.Release(1);
                }
                // Counts and logs the page while the rows are still attached to the slot.
                CountPage(resource);
                // The slot lets go of the rows once they are handed out.
                resource.pageResult = null;
            } // sync
            return page;
        }

        public override String CurrentToken()
        {
            // The next token reported to the slot being read, or null when none has arrived.
            int i = readIndex % slots.Length;
            ThreadedPageBuffer.BufferSlot resource = slots[i];
            return resource.nextToken;
        }

        public override Boolean AdvancePage()
        {
            int i;
            lock (syncLock)
            {
                // With no queued tokens and no requests waiting to be read, the result is
                // finished.
                if (base.PendingTokens.Count == 0 && activePages.Count == 0)
                {
                    return false;
                }
            }
            i = 0;
            // Moves to the next slot in the ring; with 5 slots, readIndex 5 wraps around to slot
            // 0.
            Interlocked.Increment(ref readIndex);
            i = readIndex;
            int page = i % slots.Length;
            ThreadedPageBuffer.BufferSlot resource = slots[page];
            // Spins until the worker has started a request in the next slot. There is no timeout;
            // once closing is set (Close or a worker failure) it returns false, or throws the
            // worker's failure.
            while (resource.state != 1)
            {
                if (closing)
                {
                    if (workerError != null)
                    {
                        throw new CdcException("", ExceptionFormatter.GetMessage(workerError), workerError);
                    }
                    return false;
                }
                lock (resource)
                {
                    MonitorHelper.Wait(resource, 20);
                }
            }
            BufferedPage = null;
            return true;
        }

        public override void Close()
        {
            if (closed) return;
            // closing is set before taking syncLock, so the worker, StartPage and AdvancePage see
            // it without needing the lock.
            closing = true;
            lock (syncLock)
            {
                // Close all the child resources.
                try
                {
                    for (int i = 0; i < slots.Length; i++)
                    {
                        // Query is called on every request that is still running, with errors
                        // ignored, before remote states are closed.
                        if (slots[i].state == 1)
                        {
                            try
                            {
                                slots[i].activeCall.Query();
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }

                    IteratorRegistry.Release(base.Connection, Request.GetIteratorKey());
                    CloseRemoteStates();
                    base.Close();
                }
                finally
                {
                    // closed is set even when closing fails, so later calls return at once.
                    closed = true;
                }
            }
        }

        public override void SetToken(String h)
        {
            // After closing begins, no new tokens are accepted.
            if (closing) return;
            if (StringUtil.IsNullOrEmpty(h))
            {
                // ignore fetching page for empty token, stop it
            }
            else if (!StringUtil.IsNullOrEmpty(lastToken) && lastToken.Equals(h))
            {
                // ignore fetching page for duplicated token
            }
            else
            {
                // Queues the token and wakes the worker; a repeat of the last token is ignored.
                EnqueuePage(h);
                lastToken = h;
            }
        }

        /*
         * Closes the remote states of the pages that are still running
         * in the background.
         */
        private void CloseRemoteStates()
        {
            ItemList<System.String> tokens = null;

            // find if any background task exist and have pointers to remote states
            for (int ii = 0; ii < slots.Length; ii++)
            {
                ThreadedPageBuffer.BufferSlot resource = slots[ii];
                // Only running slots (state 1) add their request tokens. A slot started for the
                // first page in FetchPage has a null requestToken.
                if (resource.state == 1)
                {
                    if (tokens == null)
                    {
                        tokens = new ItemList<System.String>();
                    }

                    // collect remote state token ids.
                    tokens.Add(slots[ii].requestToken);
                }
            }

            // if there were pending background tasks collected, issue
            // sys_resultset_close to close remote states.
            ConnectionContext3 list = new ConnectionContext3();
            if (tokens != null)
            {
                list.Set("pagetoken", tokens);
            }

            // Iterator ids registered on the connection are added when there are any.
            ItemList<String> iteratorid = IteratorRegistry.GetIteratorIds(base.Connection);
            if (iteratorid != null)
            {

                list.Set("iteratorid", iteratorid);

            }

            // call it
            ResourceKey request = new ResourceKey(null,
                                        Request,
                                        null,
                                        0,
                                        "sys_resultset_close.rsd",
                                        -1,
                                        AuthMode.None,
                                        list);
            ICommandFactory srv = base.Provider.GetCommandFactory();
            // Nothing is sent when no sys_resultset_close.rsd binding is found.
            Binding receptionist = srv.FindBinding((System.String)request.GetResource());

            // issue a close.
            if (receptionist != null)
            {
                IDocumentEditor close = srv.CreateDocument(request, null);
                close.SetProperty("statestore", base.Document.GetProperty("statestore"));
                srv.Execute(close, receptionist);
            }
        }

        /// <summary>
        /// PulseAll wakes the worker waiting in RunWorker.
        /// </summary>
        protected internal void EnqueuePage(System.String s)
        {
            lock (syncLock)
            {
                base.PendingTokens.Enqueue(s);
                MonitorHelper.PulseAll(syncLock);
            }
        }

        protected internal void EnqueueTokens(String[] strs)
        {
            lock (syncLock)
            {
                foreach (System.String s in strs)
                {
                    base.PendingTokens.Enqueue(s);
                }
                MonitorHelper.PulseAll(syncLock);
            }
        }

        protected internal void LoadTokensFromState()
        {
            // If we have some tokens for previous parallel execution of the query, use these tokens.
            // For example, some database drivers support Parallel Scan( such as OracleNdp/dynamodb ),
            // each parallel scan has a different token.
            if (base.Document.GetProperty("statestore") != null)
            {
                IFileCache statestore = (IFileCache)base.Document.GetProperty("statestore");
                PageTokenList token = (PageTokenList)statestore.Fetch("tokenlist");
                if (token != null)
                {
                    // TakeTokens empties the stored list, so each stored token is queued once.
                    EnqueueTokens(token.TakeTokens());
                }
            }
        }

        /// <summary>
        /// Called from BufferSlot.Render as row payloads arrive. It queues the payload's rows@next
        /// token so the worker starts the following page. Nothing is queued when execution is final
        /// or deferred, the token is empty, closing is set, or the token equals lastToken or the
        /// slot's own nextToken, so a repeated "t3" is queued only once.
        /// </summary>
        protected internal void OnRowsReceived(ThreadedPageBuffer.BufferSlot rsp,
                                    RowPayload msg)
        {
            // Skip when this is the final or deferred execution.
            if (PageOps.IsFinalExecution(base.Flags) ||
                  PageOps.IsDeferredExecution(base.Flags))
            {
                return;
            }

            System.String s = msg.GetString("rows@next", false);
            if (StringUtil.IsNullOrEmpty(s) ||
                       closing)
            {
                return;
            }

            if (!StringUtil.IsNullOrEmpty(lastToken) && lastToken.Equals(s))
            {
                return;
            }

            if (rsp.nextToken != null && rsp.nextToken.Equals(s))
            {
                return;
            }

            rsp.nextToken = s;
            lastToken = s;
            EnqueuePage(s);
        }

        private void RemoveActivePage(System.String token)
        {
            lock (syncLock)
            {
                activePages.Remove(token);
            }
        }

        /// <summary>
        /// Moves the head of PendingTokens into activePages under one lock, so AdvancePage never
        /// finds the token in neither collection; returns null when nothing is queued.
        /// </summary>
        private System.String DequeuePage()
        {
            System.String next = null;
            lock (syncLock)
            {
                if (base.PendingTokens.Count > 0)
                {
                    next = base.PendingTokens.Dequeue();
                    activePages.AddFirst(next);
                }
            }
            return next;
        }


        /// <summary>
        /// Starts the request for one token in the next write slot. It polls in 200-step waits for
        /// a free permit, then waits for the slot's earlier request to be read (state leaving 1),
        /// and returns early if closing is set. Finally it starts an async request with rows@next
        /// set to the token and marks the slot 1.
        /// </summary>
        private void StartPage(System.String msg)
        {
            // A null token from an empty queue does nothing.
            if (StringUtil.IsNullOrEmpty(msg)) return;
            bool acquired = false;
            try
            {
                lock (slots)
                {
                    int next = System.Threading.Interlocked.Increment(ref writeIndex);
                    ThreadedPageBuffer.BufferSlot resource = slots[next % slots.Length];
                    // Wait until the slot is no longer busy, then claim it.
                    while (!semaphore.WaitOne(200))
                    {
                        if (closing) return;
                    }
                    acquired = true;
                    while (resource.state == 1)
                    {
                        if (closing)
                        {
                            // The permit acquired above is given back when giving up.
                            semaphore.Release(1);
                            return;
                        }
                        lock (resource)
                        {
                            MonitorHelper.Wait(resource, 20);
                        }
                    }
                    lock (resource)
                    {
                        this.PageStartTicks = ByteCopy.GetTicks();
                        ConnectionContext3 setlist = PageProviderBase.CopyParameters(Parameters);
                        setlist.Set("rows@next", msg);
                        resource.nextToken = null;
                        // requestToken lets FetchPage remove the token from activePages and lets
                        // CloseRemoteStates report it.
                        resource.requestToken = msg;
                        resource.startTicks = ByteCopy.GetTicks();
                        IStatementExecutor requestMessage = base.Provider.CreateAsyncExecutor(base.Document, Cursor, Request, setlist, resource);
                        resource.activeStream = new RetryingExecutor(base.Connection, requestMessage);
                        resource.activeStream.ExecuteOnce();
                        resource.activeCall = requestMessage;
                        resource.state = 1;
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is logged, any permit taken is released, and the wrapped error
                // reaches RunWorker, which stores it.
                LogError(e);
                if (acquired) semaphore.Release(1);
                throw new CdcException("", ExceptionFormatter.GetMessage(e), e);
            }
        }

        private void LogError(System.Exception e)
        {
            base.Connection.WriteErrorLog(e, 0);
        }

        /// <summary>
        /// Logs every page. Rows are added to TotalRows unless the slot has no next token while
        /// StartTicks is positive.
        /// </summary>
        private void CountPage(ThreadedPageBuffer.BufferSlot r)
        {
            if (StringUtil.IsNullOrEmpty(r.nextToken) &&
                   StartTicks > 0)
            {
                LogPage(base.Connection, r);
            }
            else
            {
                TotalRows += (r.pageResult == null ? 0 : r.pageResult.CountItems());
                LogPage(base.Connection, r);
            }
        }


        /// <summary>
        /// Writes, for example, "Page successful: 50 results (120 ms)", with the time taken as
        /// completedTicks minus startTicks, followed by an abbreviated NextPage token when one is
        /// set.
        /// </summary>
        private static void LogPage(DataConnection connection, ThreadedPageBuffer.BufferSlot slot)
        {
            int records = slot.pageResult == null ? 0 : slot.pageResult.CountItems();
            SqlBuilder builder = new SqlBuilder();
            builder.Append(MessageFormatter.Format("Page successful: {0} results ({1} ms)", records, slot.completedTicks - slot.startTicks));
            if (slot.nextToken != null)
            {
                builder.Append(" ").Append(MessageFormatter.Format("NextPage: [{0}]", StringUtil.Abbreviate(slot.nextToken)));
            }
            connection.WriteLog(builder.ToString(), 2, "EXEC", "Page  ");
        }


        /// <summary>
        /// Waits on syncLock in 200-step pulses until a token is queued or closing is set, then
        /// starts a request for that token. A failure is stored in workerError and sets closing, so
        /// the next pass returns and AdvancePage rethrows the failure.
        /// </summary>
        private void RunWorker()
        {
            while (true)
            {
                try
                {
                    lock (syncLock)
                    { // block and wait produce a notify
                        while (!closing && base.PendingTokens.Count == 0)
                        {
                            MonitorHelper.Wait(syncLock, 200);
                        }
                    }
                    if (closing)
                    {
                        return;
                    }

                    StartPage(DequeuePage());
                }
                catch (Exception e)
                {
                    workerError = e;
                    closing = true;
                    LogError(e);
                }
            }
        }


        /// <summary>
        /// One request slot: state 0 never used, 1 request running, 2 page read. It is passed to
        /// CreateAsyncExecutor; Render forwards each row payload to OnRowsReceived, and SetIndex(3)
        /// stamps the completion time.
        /// </summary>
        internal sealed class BufferSlot : IRenderer,
                                   IIndexSetter
        {
            private ThreadedPageBuffer owner;

            public int state = 0;
            public IStatementExecutor activeCall = null;
            public RetryingExecutor activeStream = null;
            /// <summary>
            /// Rows read by FetchPage; cleared to null once they are counted and logged.
            /// </summary>
            public ItemList<IDocumentNode> pageResult = new ItemList<IDocumentNode>();
            public System.String nextToken = null;
            /// <summary>
            /// Token the worker started this slot's request with; it stays null for the first page.
            /// </summary>
            public System.String requestToken = null;
            public int slotIndex = 0;

            // Used for diagnostics.
            public long startTicks = 0;
            public long completedTicks = 0;

            public BufferSlot(ThreadedPageBuffer b)
            {
                owner = b;
            }

            public void Render(Destination b, RowPayload f)
            {
                // Check if this has a follow-on page.
                owner.OnRowsReceived(this, f);
            }

            public void SetIndex(int b)
            {
                // Only index 3 is recorded, as completedTicks for the page log.
                if (b == 3)
                {
                    completedTicks = ByteCopy.GetTicks();
                }
            }
        }
    }
}

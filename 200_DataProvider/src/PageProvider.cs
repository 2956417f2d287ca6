/*
 * Fetches a paged query in parallel. A background dispatcher thread takes continuation tokens from
 * PendingNames and starts a request for each on a PageWorker slot, while the consumer walks the
 * same slots in order. Slots are chosen round-robin: the consumer uses currentIndex, the
 * dispatcher uses dispatchIndex, and a semaphore caps issued but uncollected requests at
 * threadCount. A worker's state is 0 before first use, 1 once a request is issued, and 2 once
 * FetchBatch has collected it. New tokens come from rows@next values reported back through
 * PageWorker and from the state store's token list, and syncLock guards PendingNames and
 * inFlightTokens. Close sets closing, which stops the dispatcher and every wait loop.
 */
namespace DataProvider {
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections.Generic;
    using System.Threading;

    internal sealed class PageProvider : PageProviderBase {
        /// <summary>
        /// Set when the connection has an HTTP test file. It forces a single worker and makes the
        /// dispatcher issue one token per fetchRequested signal.
        /// </summary>
        private readonly bool serialMode;
        protected internal int threadCount;
        /// <summary>
        /// Tokens the dispatcher has taken whose rows have not yet been collected. Together with
        /// PendingNames, this list decides whether any more pages remain.
        /// </summary>
        protected internal LinkedList<string> inFlightTokens;
        private PageWorker[] workers;
        private bool closing;
        /// <summary>
        /// Error that stopped DispatchLoop; WaitForNextRows rethrows it once it sees closing.
        /// </summary>
        private volatile Exception dispatchError;
        /// <summary>
        /// Page index of the consumer. WaitForNextRows increments it before waiting, and the slot
        /// used is currentIndex % workers.Length.
        /// </summary>
        private int currentIndex;
        protected internal object syncLock = new object();
        /// <summary>
        /// Page index of the dispatcher. Dispatch increments it before choosing a slot, so the slot
        /// it uses is one past the stored value.
        /// </summary>
        private int dispatchIndex;
        private bool closed = false;
        /// <summary>
        /// Set to 1 by the consumer and back to 0 by DispatchLoop. It is read only in serialMode,
        /// where each 1 lets one token through.
        /// </summary>
        private int fetchRequested = 0;
        private int timeoutSeconds;
        /// <summary>
        /// Counts free request slots. A slot is taken before each request is issued and given back
        /// when FetchBatch has collected its rows or when Dispatch fails or stops.
        /// </summary>
        private Semaphore workerSlots = null;
        /// <summary>
        /// Last token queued. SetCommandText and OnRowsNextReceived skip a token equal to it, so
        /// the same page is not requested twice in a row.
        /// </summary>
        private string lastToken = null;
        private Thread dispatcher = null;

        public PageProvider(RsbContextBase context, ConnectionContext connection, RequestContext request, CookieJar parameters, EvdeFenStatement statement, NamedItem item, object source, int mode) : base(context, connection, request, parameters, statement, item, source, mode) {
            currentIndex = 0;
            // currentIndex starts at 0 and dispatchIndex normally does too. The first page then
            // goes to slot 0 through FetchBatch, and the first dispatched token goes to slot 1,
            // matching the consumer's first increment. With 4 workers, pages 0 to 4 use slots 0,
            // 1, 2, 3, 0.
            dispatchIndex = GetStartIndex(Metadata);
            serialMode = ConnectionHelper.HasHttpTestFile(connection);
            if (serialMode) {
                threadCount = 1;
            } else {
                // Outside serial mode the worker count is the metadata's total pages, or the
                // MaxThreads value (5 as default argument) when there is no metadata. It is never
                // below 1, so a MaxThreads of 0 still gives one worker.
                threadCount = Math.Max(Metadata != null ? Metadata.GetTotalPages() : connection.GetIntValue("MaxThreads", 5), 1);
            }

            workers = new PageWorker[threadCount];
            int timeout = Logger.GetTimeoutSeconds2();
            // A non-positive timeout falls back to 30 seconds; FetchBatch waits at most this long
            // for a dispatched page.
            this.timeoutSeconds = timeout > 0 ? timeout : 30;
            this.inFlightTokens = new LinkedList<string>();
            // Initial and maximum counts are both threadCount, so at most that many requests are
            // outstanding at once.
            workerSlots = new Semaphore(threadCount, threadCount);
            for (int index = 0; index < threadCount; index++) {
                workers[index] = new PageWorker(this);
                workers[index].threadIndex = index;
            }
            if (dispatcher == null) {
                // As a background thread the dispatcher does not keep the process alive; it
                // returns once closing is set.
                dispatcher = new Thread(new ThreadStart(DispatchLoop));
                dispatcher.IsBackground = true;
                dispatcher.Start();
            }
        }

        private static int GetStartIndex(PaginationInfo info) {
            int start;
            // For the no-pagination type, the start is one below the total page count, so the
            // first dispatch increments to the total. With 4 pages and 4 workers, that lands on
            // slot 0. Any other type, or missing metadata, starts at 0.
            if (info != null && info.GetPaginationType() == PaginationInfo.TypeNone) {
                start = info.GetTotalPages() - 1;
            } else {
                start = 0;
            }
            return start;
        }

        protected internal override RecordList2<AttributeCollection2> FetchBatch() {
            // In serial forward-only mode the consumer signals first, because the dispatcher holds
            // tokens back until fetchRequested is 1.
            if (serialMode && Metadata != null && Metadata.IsForwardOnly()) {
                Interlocked.Exchange(ref this.fetchRequested, 1);
            }
            int slot = currentIndex % workers.Length;
            PageWorker worker = workers[slot];
            RecordList2<AttributeCollection2> rows;
            lock (worker) {
                // Forward-only reads do not issue the request themselves. They wait, holding the
                // worker's lock, until the dispatcher has moved the slot out of state 0.
                if (Metadata != null && Metadata.IsForwardOnly()) {
                    while (worker.state == 0) {
                        ThreadHelper.U(worker, 100);
                    }
                }
                // State 0 means nothing was issued for this slot yet, which is the first page. It
                // is started here with the base parameters and no rows@next value, after a
                // semaphore slot is taken. requestToken is not set on this path.
                if (worker.state == 0) {
                    workerSlots.WaitOne();
                    worker.nextToken = null;
                    worker.startTicks = Clock.r();
                    worker.pagingActivity = WorkerFactory.Instance.CreateLogger(S3Constants.S3ProviderName + ".paging.nextpage");
                    worker.pagingActivity.Record("page.threadindex", "" + worker.threadIndex);
                    worker.pagingActivity.Open();
                    IEntryLoader loader = Connection.CreateTableReader(StateStore, Owner, Statement, base.Parameters, worker);
                    worker.executor = new RetryingExecutor(Logger, loader);
                    worker.executor.ExecuteInner();
                    worker.pagingActivity.Reset();
                    worker.pendingQuery = loader;
                    worker.state = 1;
                } else if (worker.state == 2) {
                    // State 2 means this slot's last page was collected and the dispatcher has not
                    // yet issued the next one. A timeoutSeconds of 30 puts the deadline 30000 past
                    // the Clock.r() reading, and a slot still in state 2 after that yields null.
                    long deadline = this.timeoutSeconds * 1000 + Clock.r();
                    while (worker.state == 2 && Clock.r() < deadline) {
                        ThreadHelper.U(worker, 20);
                    }
                    if (worker.state == 2) {
                        return null;
                    }
                }

                try {
                    try {
                        worker.currentResults = CollectRows(worker.executor);
                        rows = worker.currentResults;
                        // Tokens the request left in the state store's token list are queued for
                        // dispatch once the rows are in.
                        LoadTokensFromState();
                    } catch (DetailedException ex) {
                        // When StringUtil.CU matches the exception against HttpStatusException and
                        // ThrowsKeyNotFound is off, the page counts as empty and the error is kept
                        // in LastError. Any other DetailedException propagates.
                        bool notFound = StringUtil.CU(ex, typeof(HttpStatusException));
                        if (notFound && ! Logger.GetBoolValue("ThrowsKeyNotFound", false)) {
                            worker.state = 2;
                            LastError = ex;
                            rows = new RecordList2<AttributeCollection2> { };
                        } else {
                            throw ;
                        }
                    }
                } finally {
                    // Whether rows arrived or not, the token leaves inFlightTokens, the slot is
                    // marked collected, and its semaphore slot is freed so the dispatcher can
                    // reuse it.
                    if (!StringUtil.vO(worker.requestToken)) {
                        RemoveInFlightToken(worker.requestToken);
                    }
                    worker.state = 2;
                    try {
                        // Semaphore.Release throws when the count would pass threadCount; that
                        // error is rewrapped with its text.
                        workerSlots.Release(1);
                    } catch (Exception releaseError) {
                        throw new Exception(("[PageProvider] Failed to release semaphore, error: " + StringUtil.xB(releaseError)), releaseError);
                    }
                }
                // Rows are added to MaxRows and logged before currentResults is cleared, since
                // FinishPage and LogPage read the count from it.
                FinishPage(worker);
                worker.currentResults = null;
            }
            return rows;
        }

        public override string GetToken() {
            // Reads the nextToken of the consumer's current slot. Dispatch clears it when a new
            // request starts, so it stays null until the rows@next callback for that request has
            // run.
            int index = currentIndex;
            int slot = index % workers.Length;
            PageWorker worker = workers[slot];
            string token = worker.nextToken;
            return token;
        }

        /// <summary>
        /// Returns false when no token is queued and none is in flight. Otherwise it advances to
        /// the next slot and spins until that worker has an issued request (state 1), or returns
        /// false once closing is set, or throws the error that stopped dispatch.
        /// </summary>
        public override bool WaitForNextRows() {
            if (serialMode) {
                // In serial mode this asks the dispatcher for one more token.
                Interlocked.Exchange(ref this.fetchRequested, 1);
            }
            lock (syncLock) {
                // Checked under syncLock because the dispatcher moves tokens from PendingNames to
                // inFlightTokens under the same lock. A token in either collection means a page is
                // still to come.
                if (PendingNames.Count == 0 && this.inFlightTokens.Count == 0) {
                    return false;
                }
            }
            int index = 0;
            // The consumer moves to the next slot first, matching the dispatcher's
            // increment-then-choose order.
            Interlocked.Increment(ref currentIndex);
            index = currentIndex;
            int slot = index % workers.Length;
            PageWorker worker = workers[slot];
            // The worker's lock is held only around each ThreadHelper.U call, so Dispatch can take
            // it to issue the request. A stopped dispatcher shows up as an exception if it left an
            // error, and otherwise as no more rows.
            while (worker.state != 1) {
                if (closing) {
                    if (dispatchError != null) {
                        throw new DetailedException("", ExceptionFormatter.T(dispatchError), dispatchError);
                    }
                    return false;
                }
                lock (worker) {
                    ThreadHelper.U(worker, 20);
                }
            }
            CachedRows = null;
            return true;
        }

        public override void Close() {
            // Close runs only once; closed is set in the finally block even when a step fails.
            if (this.closed) {
                return;
            }
            ConnectionHelper.LogQueryEnd(Logger, Statement.GetTarget(), 0, MaxRows, base.CreatedTicks);
            // closing is set before syncLock is taken, so the dispatcher and every wait loop stop
            // instead of issuing or waiting for more pages.
            closing = true;
            lock (syncLock) {
                try {
                    for (int index = 0; index < workers.Length; index++) {
                        // Each worker still holding an issued request has its loader run once
                        // more, with any error ignored. Only then are the iterator reset and the
                        // server result set closed.
                        if (workers[index].state == 1) {
                            try {
                                workers[index].pendingQuery.ExecuteQueryWithRetry();
                            } catch (Exception) {
                            }
                        }
                    }
                    PagedQueryCommand.ResetIterator(Logger, Statement.GetName());
                    CloseServerResultSet();
                    base.Close();
                } finally {
                    this.closed = true;
                }
            }
        }

        public override void SetCommandText(string token) {
            // A token is ignored once closing is set, when StringUtil.vO is true for it, or when
            // it equals lastToken.
            if (closing) {
                return;
            }
            if (StringUtil.vO(token)) {
                return;
            }
            if ((!StringUtil.vO(lastToken)) && lastToken.Equals(token)) {
                return;
            }
            EnqueueToken(token);
            lastToken = token;
        }

        private void CloseServerResultSet() {
            RecordList2<string> openTokens = null;
            // Only workers in state 1 hold an issued but uncollected request, so only their
            // requestTokens are sent as pagetoken.
            for (int index = 0; index < workers.Length; index++) {
                PageWorker worker = workers[index];
                if (worker.state == 1) {
                    if (openTokens == null) {
                        openTokens = new RecordList2<string> { };
                    }
                    openTokens.Add(workers[index].requestToken);
                }
            }
            CookieJar closeParameters = new CookieJar { };
            if (openTokens != null) {
                closeParameters.U("pagetoken", openTokens);
            }
            var iteratorKeys = PagedQueryCommand.GetIteratorKeys(Logger);
            if (iteratorKeys != null) {
                closeParameters.U("iteratorid", iteratorKeys);
            }
            // The close script runs only if ResolveScript finds it, and it receives the statestore
            // entry from StateStore.
            ExecutionRequest request = new ExecutionRequest(null, Statement, null, 0, "sys_resultset_close.rsd", -1, (AccessMode)0, closeParameters);
            ScriptContext script = Connection.GetSchemaReader();
            ScriptLocation location = script.ResolveScript(request.GetState());
            if (location != null) {
                RequestContext context = script.BuildCommand(request, null);
                context.XD("statestore", this.StateStore.Lk("statestore"));
                script.RunScript(context, location);
            }
        }

        protected internal void EnqueueToken(string token) {
            lock (syncLock) {
                PendingNames.Enqueue(token);
                // ThreadHelper.U is called on syncLock while that lock is held, the same lock
                // DispatchLoop waits with. It is called once per token here and once per batch in
                // EnqueueTokens.
                ThreadHelper.U(syncLock);
            }
        }

        protected internal void EnqueueTokens(string[] tokens) {
            lock (syncLock) {
                foreach (string token in tokens) {
                    PendingNames.Enqueue(token);
                }
                ThreadHelper.U(syncLock);
            }
        }

        protected internal void LoadTokensFromState() {
            if (this.StateStore.Lk("statestore") != null) {
                // Draining the tokenlist queue means each stored token is queued for dispatch
                // once.
                var entry = (ICacheEntry)this.StateStore.Lk("statestore");
                var queue = (PendingMessageQueue)entry.Fetch("tokenlist");
                if (queue != null) {
                    var tokens = queue.DrainMessages();
                    this.EnqueueTokens(tokens);
                }
            }
        }

        protected internal void OnRowsNextReceived(PageWorker worker, RowSource source) {
            // When SchemaFlags.U or SchemaFlags.r is true for Mode, no follow-up token is queued.
            if (SchemaFlags.U(Mode) || SchemaFlags.r(Mode)) {
                return;
            }
            string token = source.Xh("rows@next", false);
            // A token equal to lastToken or to this worker's own nextToken is dropped, so repeated
            // callbacks for one response queue it only once. Otherwise it becomes the slot's
            // nextToken, which GetToken returns.
            if ((!StringUtil.vO(token)) && ! closing) {
                if ((!StringUtil.vO(lastToken)) && lastToken.Equals(token)) {
                    return;
                }
                if (worker.nextToken != null && worker.nextToken.Equals(token)) {
                    return;
                }
                worker.nextToken = token;
                lastToken = token;
                EnqueueToken(token);
            }
        }

        private void RemoveInFlightToken(string token) {
            lock (syncLock) {
                this.inFlightTokens.Remove(token);
            }
        }

        private string TakeNextToken() {
            string token = null;
            lock (syncLock) {
                if (PendingNames.Count > 0) {
                    token = PendingNames.Dequeue();
                    // The token is dequeued and recorded as in flight in one locked step, so a
                    // check under syncLock always finds it in one of the two collections.
                    this.inFlightTokens.AddFirst(token);
                }
            }
            string result = token;
            return result;
        }

        private void Dispatch(string token) {
            // A token for which StringUtil.vO is true is skipped before any semaphore slot is
            // taken.
            if (StringUtil.vO(token)) {
                return;
            }
            bool acquired = false;
            try {
                lock (workers) {
                    // Slots are picked round-robin: with 5 workers and dispatchIndex 4, the
                    // increment gives 5 and slot 0.
                    var index = Interlocked.Increment(ref dispatchIndex);
                    var worker = workers[index % workers.Length];
                    // A free semaphore slot is awaited in waits of 200 ms, so closing can end the
                    // wait.
                    while (!workerSlots.WaitOne(200)) {
                        if (closing) {
                            return;
                        }
                    }
                    acquired = true;
                    // A slot still in state 1 holds a request the consumer has not collected. The
                    // dispatcher waits for FetchBatch to move it to state 2, and gives its
                    // semaphore slot back if closing is set meanwhile.
                    while (worker.state == 1) {
                        if (closing) {
                            workerSlots.Release(1);
                            return;
                        }
                        lock (worker) {
                            ThreadHelper.U(worker, 20);
                        }
                    }
                    lock (worker) {
                        Timestamp = Clock.r();
                        // Parameters are copied so the rows@next value goes only to this request.
                        var requestParameters = PageProviderBase.CopyParameters(Parameters);
                        requestParameters.U("rows@next", token);
                        // nextToken is cleared for the new request. requestToken is kept for
                        // removal from inFlightTokens and for Close, and pendingQuery is kept so
                        // Close can run it. State 1, which WaitForNextRows waits for, is set last,
                        // after the request has started.
                        worker.nextToken = null;
                        worker.requestToken = token;
                        worker.startTicks = Clock.r();
                        worker.pagingActivity = WorkerFactory.Instance.CreateLogger(S3Constants.S3ProviderName + ".paging.nextpage");
                        worker.pagingActivity.Record("page.threadindex", "" + worker.threadIndex);
                        worker.pagingActivity.Open();
                        IEntryLoader loader = Connection.CreateTableReader(StateStore, Owner, Statement, requestParameters, worker);
                        worker.executor = new RetryingExecutor(Logger, loader);
                        worker.executor.ExecuteInner();
                        worker.pagingActivity.Reset();
                        worker.pendingQuery = loader;
                        worker.state = 1;
                    }
                }
            } catch (Exception ex) {
                // Any failure gives back the semaphore slot if one was taken, then rethrows as
                // DetailedException, which DispatchLoop stores as dispatchError.
                LogError(ex);
                if (acquired) {
                    workerSlots.Release(1);
                }
                throw new DetailedException("", ExceptionFormatter.T(ex), ex);
            }
        }

        private void LogError(Exception error) {
            Logger.GetEventLog().bV(0, LogEntry.InfoLog, error);
        }

        private void FinishPage(PageWorker worker) {
            // MaxRows totals the rows of every collected page, and Close logs it as the query's
            // row count.
            int count = worker.currentResults == null ? 0 : worker.currentResults.Length();
            MaxRows += count;
            worker.pagingActivity.Record("page.size", "" + count);
            worker.pagingActivity.Close();
            if (! StringUtil.vO(worker.nextToken) || base.CreatedTicks > 0L) {
                LogPage(Logger, worker);
            } else {
                LogPage(Logger, worker);
            }
        }

        private static void LogPage(ConnectionContext connection, PageWorker worker) {
            int count = worker.currentResults == null ? 0 : worker.currentResults.Length();
            SqlBuilder message = new SqlBuilder { };
            // Duration is completedTicks, set by the state-3 callback, minus the startTicks set
            // when the request was issued.
            message.NM(LocalizedMessages2.Format("Page successful: {0} results ({1} ms)", count, (worker.completedTicks - worker.startTicks)));
            if (worker.nextToken != null) {
                var rules = new RedactionRules();
                // The next-page token goes through RedactionRules with the access token names
                // before it is written to the log.
                String redacted = rules.RedactWithKeys(worker.nextToken, "key_value", RedactionRules.AccessTokenNames);
                message.NM(" ").NM(LocalizedMessages2.Format("NextPage: [{0}]", redacted));
            }
            connection.WriteLog(2, LogEntry.ExecPageLog, message.ToString());
        }

        private void DispatchLoop() {
            while (true) {
                try {
                    lock (syncLock) {
                        // Repeats ThreadHelper.U on syncLock with 200 until a token is queued or
                        // closing is set. In serial mode it then also waits for fetchRequested and
                        // resets it to 0, so one token goes out per consumer request.
                        while (! closing && PendingNames.Count == 0) {
                            ThreadHelper.U(syncLock, 200);
                        }
                        if (serialMode) {
                            while (! closing && this.fetchRequested == 0) {
                                ThreadHelper.U(syncLock, 200);
                            }
                            Interlocked.Exchange(ref this.fetchRequested, 0);
                        }
                    }
                    if (closing) {
                        return;
                    }
                    // Dispatch runs outside syncLock, so tokens can still be queued while it waits
                    // for a slot.
                    Dispatch(TakeNextToken());
                } catch (Exception ex) {
                    // Any error stops the loop for good: closing makes the next iteration return
                    // and makes WaitForNextRows throw dispatchError.
                    dispatchError = ex;
                    closing = true;
                    LogError(ex);
                }
            }
        }
        
        /// <summary>
        /// One request slot. The provider passes it to each table reader it creates, and its
        /// callbacks report rows@next tokens and the completion time back to the provider.
        /// </summary>
        internal sealed class PageWorker :  IRegistrar, IIndexResetter {
            public PageWorker(PageProvider provider) {
                owner = provider;
            }
            private PageProvider owner;
            public ActivityLogger pagingActivity;
            /// <summary>
            /// 0 before first use, 1 while a request is issued and uncollected, 2 after FetchBatch
            /// has collected it.
            /// </summary>
            public int state = 0;
            public IEntryLoader pendingQuery = null;
            public RetryingExecutor executor = null;
            public RecordList2<AttributeCollection2> currentResults = new RecordList2<AttributeCollection2>();
            public string nextToken = null;
            public string requestToken = null;
            public int threadIndex = 0;
            public long startTicks = 0;
            public long completedTicks = 0;

            public void OnRowsReceived(ResultWriter writer, RowSource source) {
                owner.OnRowsNextReceived(this, source);
            }

            public void OnStateChanged(int newState) {
                // Only state 3 is acted on: it records completedTicks for the page duration in
                // LogPage and does not change the state field.
                if (newState == 3) {
                    completedTicks = Clock.r();
                }
            }
        }
    }
}

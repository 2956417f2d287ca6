/*
 * Two paged result-set readers that follow next-page tokens. ParallelPagingReader keeps a fixed
 * ring of PageSlot entries: a background worker takes tokens from the shared pendingNames queue
 * and starts a fetch in the slot picked by writeIndex. Readers advance readIndex through HasRows
 * and collect each slot's rows in BuildResults. A semaphore with one permit per slot caps how many
 * fetches can be started but not yet read, and syncRoot guards both token collections. Tokens
 * arrive from row events, MarkItem and the state store's token list; Execute sets stopping and
 * sends unread tokens to a close script. SequentialPagingReader instead fetches one page per
 * BuildResults call on the calling thread and queues the token found in the page's last row.
 */
using EvdeFen;
using EvdeFen.Core;
using EvdeFen.Core.C3;
using EvdeFen.Core.Capabilities;
using EvdeFen.Core.Collections;
using EvdeFen.Core.Converters;
using EvdeFen.Core.Diagnostics;
using EvdeFen.Core.Extensions;
using EvdeFen.Sql;
using EvdeFen.Sql.Expressions;
using EvdeFen.Sql.Providers;
using EvdeFen.Sql.Providers.Z;
using EvdeFen.Sql.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace QueryRewriting {
    /// <summary>
    /// Slot state runs 0 (unused), 1 (fetch started, rows not yet read) and 2 (read and released);
    /// BuildResults and FetchPage move it forward, while HasRows, Execute and CloseResultSets test
    /// it.
    /// </summary>
    internal class ParallelPagingReader : ResultSetProvider {

        /// <summary>
        /// When set there is a single slot, and the worker starts a fetch only after a reader sets
        /// readRequested, so pages are fetched one request at a time.
        /// </summary>
        private readonly bool throttled;
        protected internal int ThreadCount;
        /// <summary>
        /// Tokens the worker has taken off pendingNames whose page has not been read yet;
        /// BuildResults removes each one after reading its slot, and HasRows keeps returning true
        /// while any remain.
        /// </summary>
        protected internal LinkedList<string> PendingTokens;
        protected internal InterruptHandler InterruptCallback;
        /// <summary>
        /// Ring of ThreadCount slots; readIndex and writeIndex are both taken modulo its length.
        /// </summary>
        private ParallelPagingReader.PageSlot[] slots;
        private bool stopping = false;
        /// <summary>
        /// Advanced by HasRows before each page after the first, so the first page is read from
        /// slot 0.
        /// </summary>
        private int readIndex = 0;
        /// <summary>
        /// Incremented by the worker before use, so its first fetch goes to slot (initial value +
        /// 1) modulo the slot count.
        /// </summary>
        private int writeIndex;
        private int pageWaitSeconds; // seconds to wait for a released page slot
        protected internal object syncRoot = new object();
        private bool closed = false;
        /// <summary>
        /// 0/1 flag set by readers in throttled mode and cleared by the worker each time it lets
        /// one fetch through.
        /// </summary>
        private int readRequested = 0;
        private Semaphore slotSemaphore = null;
        private string lastToken = null;
        private Thread workerThread = null;
        /// <summary>
        /// Set when RunWorker catches an exception; volatile so reader threads see the write, and
        /// HasRows rethrows it wrapped once it sees stopping.
        /// </summary>
        private volatile System.Exception workerError = null;

        public ParallelPagingReader(ProviderBase2 command, Connection settings, RequestContext ns, FPS ps, CacheRequest cacheRequest, ConnectionSource source, object state, int operationTimeout) : base(command, settings, ns, ps, cacheRequest, source, state, operationTimeout) {
            this.writeIndex = ParallelPagingReader.GetInitialWriteIndex(this.pager);
            this.throttled = ColumnMapRewriter.k(settings);
            // Throttled mode uses one slot; otherwise the count comes from pager.N() or the
            // MaxThreads setting (default 5) and is never below 1, e.g. MaxThreads 0 still gives
            // one slot.
            if (this.throttled)
                this.ThreadCount = 1;
            else
                this.ThreadCount = Math.Max(this.pager != null ? this.pager.N() : settings.GetSettingInt("MaxThreads", 5), 1);
            this.InterruptCallback = new InterruptHandler();
            // Registered here under interruptcallback; Execute signals it and clears the entry.
            this.registry.sj("interruptcallback", (object) this.InterruptCallback);
            this.slots = new ParallelPagingReader.PageSlot[this.ThreadCount];
            int timeout = this.connection.GetTimeout();
            // A timeout of 0 or less falls back to 30 seconds for BuildResults' wait on a released
            // slot.
            this.pageWaitSeconds = timeout > 0 ? timeout : 30;
            this.PendingTokens = new LinkedList<string>();
            // Initial and maximum count both equal ThreadCount, so at most ThreadCount started
            // fetches hold a permit at once; BuildResults returns each permit after its page is
            // read.
            this.slotSemaphore = new System.Threading.Semaphore(this.ThreadCount, this.ThreadCount);
            for (int index = 0; index < this.ThreadCount; ++index) {
                this.slots[index] = new ParallelPagingReader.PageSlot(this);
                this.slots[index].Index = index;
            }

            // The worker starts before any read; as a background thread it does not keep the
            // process alive, and it ends once stopping is set.
            if (this.workerThread == null) {
                this.workerThread = new System.Threading.Thread(new ThreadStart(this.RunWorker));
                this.workerThread.IsBackground = true;
                this.workerThread.Start();
            }
        }

        /// <summary>
        /// Worked example with four slots: when U() equals PagingConfig.E and N() is 4 the index
        /// starts at 3, so the worker's first Increment gives 4 and fills slot 0; otherwise it
        /// starts at 0 and the first worker fetch lands in slot 1, leaving slot 0 to the page
        /// BuildResults starts from the original parameters.
        /// </summary>
        private static int GetInitialWriteIndex(PagingConfig query) {
            int result;
            if (query != null && query.U() == PagingConfig.E)
                result = query.N() - 1;
            else
                result = 0;
            return result;
        }

        /// <summary>
        /// Reads the page of the slot at readIndex, starting the fetch itself when the slot was
        /// never used, then marks the slot released and returns its permit. Returns null if a
        /// released slot is not refilled within pageWaitSeconds.
        /// </summary>
        protected internal override ResultList<ResultRow> BuildResults() {
            
            // In throttled mode with pager.b() set, reading a page also counts as a request,
            // letting the worker start one more fetch.
            if( this.throttled && this.pager != null && this.pager.b() ) {
                System.Threading.Interlocked.Exchange(ref this.readRequested, 1);
            }

            int actualThreadIndex = this.readIndex % this.slots.Length;
            ParallelPagingReader.PageSlot threadEntry = this.slots[actualThreadIndex];
            ResultList<ResultRow> result;
            lock (threadEntry) {

                // spin until the requested page has started fetching
                if (this.pager != null && this.pager.b()) {
                    // With pager.b() set an unused slot is not fetched here; the loop holds until
                    // the worker has moved it off 0.
                    while (threadEntry.state == 0) {
                        FbQ.U(threadEntry, 100);
                    }
                }

                // A slot still at 0 has had no worker fetch; it is run with this.parameters, so no
                // rows@next token is added, after taking a permit the same way FetchPage does.
                if (threadEntry.state == 0) {
                    this.slotSemaphore.WaitOne();

                    threadEntry.NextToken = null;

                    threadEntry.StartTicks = ArrayCopier.E();
                    threadEntry.Statement = ServiceLocator.a.S(ServiceNames.H + ".paging.nextpage");
                    threadEntry.Statement.U("page.threadindex", "" + threadEntry.Index);
                    threadEntry.Statement.c();

                    // The slot is passed as the event sink so the fetch's events reach
                    // OnRowsNextReceived through PageSlot.OnEvent and can queue the next token.
                    OperationBase dataOperation = this.settings.CreateCommandHandle(this.registry, this.state, this.procedure, this.parameters, (IEventSink2) threadEntry);
                    threadEntry.Fetcher = new RequestExecutor(this.connection, dataOperation);
                    threadEntry.Fetcher.X();

                    threadEntry.Statement.A();
                    threadEntry.Result = dataOperation;
                    threadEntry.state = 1;
                } else if (threadEntry.state == 2) {
                    // wait until connection's page has been enumerated
                    long deadline = this.pageWaitSeconds * 1000 + ArrayCopier.E();
                    while ((threadEntry.state == 2) && (ArrayCopier.E() < deadline)) {
                        FbQ.U(threadEntry, 20);
                    }

                    // Still released at the deadline: return null without reading, and without
                    // touching the semaphore.
                    if (threadEntry.state == 2) {
                        return null;
                    }
                }
                try {
                    try {
                        threadEntry.Rows = this.R(threadEntry.Fetcher);
                        result = threadEntry.Rows;
                        // Tokens held in the state store's tokenlist are queued after every
                        // successful page read.
                        this.LoadTokenList();
                    } catch (LogException ex) {
                        // Protocol errors recognised by ExceptionConverter become an empty page,
                        // with the error kept in lastError2, unless ThrowsKeyNotFound is true; any
                        // other LogException propagates, and the finally block still releases the
                        // slot.
                        if (ExceptionConverter.FindProtocolErrorKind(ex) != null && this.connection.GetSettingBool("ThrowsKeyNotFound", false) == false) {
                            threadEntry.state = 2; // release connection
                            this.lastError2 = ex;
                            result = new ResultList<ResultRow>();
                        } else {
                            throw;
                        }
                    }
                } finally {
                    // When the slot had a token (CZ false) it is dropped from PendingTokens
                    // whether the read succeeded or not, so HasRows stops counting it.
                    if (StringUtil2.CZ(threadEntry.PageToken) == false) {
                        this.RemovePendingToken(threadEntry.PageToken);
                    }

                    // State 2 lets FetchPage reuse the slot; the Release pairs with the WaitOne
                    // taken when this slot's fetch started.
                    threadEntry.state = 2; // release connection
                    try {
                        this.slotSemaphore.Release(1);
                    } catch (Exception exc) {
                        // A Release past the semaphore's maximum throws SemaphoreFullException,
                        // which is wrapped with a paging-specific record.
                        throw ExceptionConverter.WrapWithRecord(exc, new ErrorRecord("Failed to release semaphore during parallel paging"));
                    }
                }
                // Runs only when the read did not throw; Rows is cleared afterwards so the slot
                // does not keep the page.
                this.CompletePage(threadEntry);
                threadEntry.Rows = null;
            }
            return result;
        }

        /// <summary>
        /// Gives the rows@next value recorded for the slot at readIndex while its page was fetched,
        /// or null when none was seen.
        /// </summary>
        public override string GetSql() {
            int i = this.readIndex;
            int index = i % this.slots.Length;
            ParallelPagingReader.PageSlot threadEntry = this.slots[index];
            string result = threadEntry.NextToken;
            return result;
        }

        /// <summary>
        /// Moves to the next slot and waits until its fetch has started; returns false when no
        /// token is queued or pending, or when stopping is set without a worker error.
        /// </summary>
        public override bool HasRows() {
            if (this.throttled) {
                System.Threading.Interlocked.Exchange(ref this.readRequested, 1);
            }
            lock (this.syncRoot) {
                if (this.pendingNames.Count == 0 && this.PendingTokens.Count == 0)
                    return false;
            }
            int i = 0;
            System.Threading.Interlocked.Increment(ref this.readIndex);
            i = readIndex;
            int index = i % this.slots.Length;
            ParallelPagingReader.PageSlot threadEntry = this.slots[index];
            // The loop exits only through state 1 or stopping, so a slot the worker never fills
            // keeps the caller here until Execute or a worker failure sets stopping.
            while (threadEntry.state != 1) {
                if (this.stopping) {
                    if (this.workerError != null)
                        throw ExceptionConverter.WrapWithRecord(this.workerError,
                            new ErrorRecord("Failed to request the next page during parallel paging"));
                    return false;
                }
                lock (threadEntry) {
                    FbQ.U(threadEntry, 20);
                }
            }
            this.results = null;
            return true;
        }

        /// <summary>
        /// Closes once; later calls return at once because closed is set in the finally block
        /// below.
        /// </summary>
        public override void Execute() {
            if (this.closed)
                return;
            else {
                // Set before taking syncRoot so the worker, FetchPage and HasRows loops notice it
                // and leave.
                this.stopping = true;

                lock (this.syncRoot) {
                    try {
                        for (int i = 0; i < this.slots.Length; i++) {
                            // Only slots still in flight (state 1) are flushed or have Qz called;
                            // exceptions from them are swallowed so closing continues.
                            if (this.slots[i].state == 1) {
                                try {
                                    OperationBase operation = this.slots[i].Result;
                                    if (operation is IFlushable) {
                                        ((IFlushable) operation).Flush();
                                    } else {
                                        operation.Qz();
                                    }
                                } catch (System.Exception) { }
                            }
                        }

                        // CloseResultSets runs while slot states are untouched, since it reports
                        // the tokens of slots still at 1.
                        ThrottledIterator.ForgetScope(this.connection, this.procedure.V());

                        this.CloseResultSets();
                        base.Execute();
                    } finally {
                        // The interrupt callback is signalled and unregistered even if closing
                        // throws, and closed is set in the same block, so a failed close is not
                        // attempted again.
                        if (this.InterruptCallback != null) {
                            this.InterruptCallback.S();                            
                            this.registry.sj("interruptcallback", null);
                        }
                        this.closed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Ignored after stopping, for tokens CZ flags, and for a repeat of lastToken; only an
        /// immediate repeat is caught, e.g. A, B, A queues A twice.
        /// </summary>
        public override void MarkItem(string nextPageToken) {
            if (this.stopping == true)
                return;
            if (StringUtil2.CZ(nextPageToken))
                return;
            if (StringUtil2.CZ(this.lastToken) == false && this.lastToken.Equals(nextPageToken))
                return;
            this.EnqueueToken(nextPageToken);
            this.lastToken = nextPageToken;
        }

        /// <summary>
        /// Collects tokens of pages started but not read, plus ThrottledIterator keys, and passes
        /// them as pagetoken and iteratorid to the sys_resultset_close.rsd script; when the script
        /// does not resolve nothing is sent.
        /// </summary>
        private void CloseResultSets() {
            ResultList<string> list = null;
            for (int index = 0; index < this.slots.Length; ++index) {
                ParallelPagingReader.PageSlot threadEntry = this.slots[index];

                if (threadEntry.state == 1) {
                    if (list == null)
                        list = new ResultList<string>();
                    list.Add(this.slots[index].PageToken);
                }
            }
            FPS props = new FPS();
            if (list != null)
                props.b("pagetoken", list);
            ResultList<string> value = ThrottledIterator.ListIteratorKeys(this.connection);
            if (value != null)
                props.b("iteratorid", value);
            ScriptRequest closeRequest = new ScriptRequest(null, this.procedure, null, 0, "sys_resultset_close.rsd", -1, default(ActionKind), props);
            ScriptRepository repository = this.settings.GetBuilder();
            ObjectInfo keyedTask = repository.ResolveFile((string) closeRequest.GetText());
            if (keyedTask == null)
                return;
            RequestContext task = repository.Execute(closeRequest, (RequestResult) null);
            task.sj("statestore", this.registry.Bn("statestore"));
            repository.ApplyFile(task, keyedTask);
        }

        /// <summary>
        /// Both enqueue methods hold syncRoot and call FbQ.S on it, the same object RunWorker waits
        /// on while the queue is empty.
        /// </summary>
        protected internal void EnqueueToken(string pageToken) {
            lock (this.syncRoot) {
                this.pendingNames.Enqueue(pageToken);
                FbQ.S(this.syncRoot);
            }
        }

        protected internal void EnqueueTokens(string[] pageTokens) {
            lock (this.syncRoot) {
                foreach (string pageToken in pageTokens) {
                    this.pendingNames.Enqueue(pageToken);
                }
                FbQ.S(this.syncRoot);
            }
        }

        /// <summary>
        /// State-store tokens are queued as they are, without the lastToken check that MarkItem and
        /// OnRowsNextReceived apply.
        /// </summary>
        protected internal virtual void LoadTokenList() {
            IHandlerRegistry stateStore = (IHandlerRegistry) this.registry.Bn("statestore");
            if (this.registry.Bn("statestore") != null)
            {
                QwF tokens = (QwF) (object) stateStore.GetHandler("tokenlist");
                if (tokens != null)
                {
                    string[] tokenList = tokens.A();
                    this.EnqueueTokens(tokenList);
                }
            }
        }

        /// <summary>
        /// Called through PageSlot.OnEvent during a page fetch; when mode has bit two or eight set,
        /// tokens are not followed. A token equal to lastToken or to the slot's current NextToken
        /// is dropped, so repeated events for one page queue its next token once.
        /// </summary>
        internal virtual void OnRowsNextReceived(ParallelPagingReader.PageSlot info, ResultSource record) {
            if (CacheFlagTests.HasBitTwo(this.mode) || CacheFlagTests.HasBitEight(this.mode))
                return;
            
            string str = record.sy("rows@next", false);
            if (!StringUtil2.CZ(str) && this.stopping == false) {
                if (StringUtil2.CZ(this.lastToken) == false && this.lastToken.Equals(str))
                    return;

                if (info.NextToken == null || !info.NextToken.Equals(str))
                    info.NextToken = (str);
                else
                    return;

                this.lastToken = str;
                this.EnqueueToken(str);
            }
        }

        private void RemovePendingToken(string tokenKey) {
            lock (this.syncRoot) {
                this.PendingTokens.Remove(tokenKey);
            }
        }

        /// <summary>
        /// Moves the head of pendingNames to the front of PendingTokens under one lock, so HasRows
        /// never finds the token in neither list; returns null when the queue is empty.
        /// </summary>
        private string DequeueToken() {
            string pageToken = null;
            lock (this.syncRoot) {
                if (this.pendingNames.Count > 0) {
                    pageToken = this.pendingNames.Dequeue();
                    this.PendingTokens.AddFirst(pageToken);
                }
            }
            return pageToken;
        }

        /// <summary>
        /// Starts a fetch for one token: take a permit (polled every 200 ms so stopping is
        /// noticed), wait until the target slot is no longer in flight, then run the query with
        /// rows@next set to the token.
        /// </summary>
        private void FetchPage(string pageToken) {
            if (StringUtil2.CZ(pageToken))
                return;

            ParallelPagingReader.PageSlot[] pageList = this.slots;
            // Locking the slot array serialises slot selection and filling.
            lock (pageList) {
                int index = System.Threading.Interlocked.Increment(ref this.writeIndex) % this.slots.Length;
                ParallelPagingReader.PageSlot threadEntry = this.slots[index];
                while (!this.slotSemaphore.WaitOne(200)) {
                    if (this.stopping)
                        return;
                }

                // wait until the slot's previous page is no longer being fetched
                while (threadEntry.state == 1) {
                    if (this.stopping) {
                        this.slotSemaphore.Release(1);
                        return;
                    }
                    lock (threadEntry) {
                        FbQ.U(threadEntry, 20);
                    }
                }

                lock (threadEntry) {
                    // The base startTicks and the slot's StartTicks are both reset for this page.
                    this.startTicks = ArrayCopier.E();

                    FPS ps = ResultSetProvider.p(this.parameters);
                    ps.b("rows@next", pageToken);
                    threadEntry.NextToken = null;
                    threadEntry.PageToken = pageToken;
                    threadEntry.StartTicks = ArrayCopier.E();
                    threadEntry.Statement = ServiceLocator.a.S(ServiceNames.H + ".paging.nextpage");
                    threadEntry.Statement.U("page.threadindex", "" + threadEntry.Index);
                    threadEntry.Statement.c();
                    OperationBase operation = this.settings.CreateCommandHandle(this.registry, this.state, this.procedure, ps, (IEventSink2) threadEntry);
                    threadEntry.Fetcher = new RequestExecutor(this.connection, operation);
                    threadEntry.Fetcher.X();
                    threadEntry.Statement.A();
                    threadEntry.Result = operation;
                    threadEntry.state = 1;
                }
            }
        }

        private void LogError(System.Exception ex) {
            this.connection.GetClientIdentity().dd(0, (IChainBuilder) LogCategory.InfoGeneral, ex);
        }

        /// <summary>
        /// Adds Rows.ra() (0 when Rows is null) to stateId, records the same figure as page.size on
        /// the slot's Statement, then logs the page.
        /// </summary>
        private void CompletePage(ParallelPagingReader.PageSlot info) {
            int num = info.Rows == null ? 0 : info.Rows.ra();
            this.stateId += num;
            info.Statement.U("page.size", "" + num);
            info.Statement.D();
            ParallelPagingReader.LogPage(this.connection, info);
        }

        /// <summary>
        /// Logs at level 2 under ExecPage with the duration taken as EndTicks - StartTicks, where
        /// EndTicks is stamped by PageSlot.SetDepth at depth 3; the NextToken part is added only
        /// when one was recorded.
        /// </summary>
        private static void LogPage(Connection props, ParallelPagingReader.PageSlot info) {
            int num = info.Rows == null ? 0 : info.Rows.ra();
            TextBuilder stringBuilder = new TextBuilder();
            stringBuilder.Md(LogMessages.Format("Page successful: {0} results ({1} ms)", new object[] { num, info.EndTicks - info.StartTicks }));
            if (info.NextToken != null) {
                PS wgV = new PS();
                string expression = wgV.l(info.NextToken, "key_value", PS.f);
                stringBuilder.Md(" ").Md(LogMessages.Format("NextPage: [{0}]", new object[] { expression }));
            }
            props.LogMessage(2, LogCategory.ExecPage, stringBuilder.ToString(), new object[0]);
        }

        /// <summary>
        /// Under syncRoot the worker waits for a queued token and, when throttled, for
        /// readRequested, which it clears; dequeuing and fetching happen outside the lock so
        /// enqueuers are not blocked during a fetch. Any exception sets workerError and stopping,
        /// so the next pass exits and HasRows rethrows the error.
        /// </summary>
        private void RunWorker() {
            while (true) {

                try {
                    lock (this.syncRoot) {
                        // Block until token has been added into the queue
                        while (!this.stopping && this.pendingNames.Count == 0) {
                            FbQ.U(this.syncRoot, 200);
                        }

                        // in throttled mode, wait until a reader requests the next page
                        if (this.throttled) {
                            while (!this.stopping && this.readRequested == 0) {
                                FbQ.U(this.syncRoot, 200);
                            }
                            System.Threading.Interlocked.Exchange(ref this.readRequested, 0);
                        }
                    }

                    // Checked after leaving the lock so stopping during either wait ends the
                    // thread without dequeuing.
                    if (this.stopping)
                        break;
                    this.FetchPage(this.DequeueToken());

                } catch (System.Exception ex) {
                    this.workerError = ex;
                    this.stopping = true;
                    this.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Per-slot fetch state shared by the worker, readers and the fetch's event callbacks;
        /// readers and FetchPage lock the slot itself while changing it.
        /// </summary>
        internal sealed class PageSlot : IEventSink2, IDepthSetter {
            private ParallelPagingReader owner;

            public ServiceChannel Statement;
            public int state = 0;
            public OperationBase Result = null;
            public RequestExecutor Fetcher = null;
            public ResultList<ResultRow> Rows = new ResultList<ResultRow>();
            public string NextToken = null;
            public string PageToken = null;
            public int Index = 0;
            public long StartTicks = 0;
            public long EndTicks = 0;

            public PageSlot(ParallelPagingReader owner) {
                this.owner = owner;
            }

            public void OnEvent(RequestBuilder builder, ResultSource record) {
                this.owner.OnRowsNextReceived(this, record);
            }

            /// <summary>
            /// Only depth 3 stamps EndTicks, the end time LogPage uses.
            /// </summary>
            public void SetDepth(int depth) {
                if (depth == 3) {
                    this.EndTicks = ArrayCopier.E();
                }
            }
        }

    }



    /// <summary>
    /// Fetches pages one at a time on the caller's thread from the same pendingNames queue;
    /// nextToken mirrors the queue head for GetSql.
    /// </summary>
    internal class SequentialPagingReader : ResultSetProvider, IStatement {
        private string nextToken = null;
        private string lastToken = null;
        private bool closed;

        public SequentialPagingReader(ProviderBase2 command, Connection settings, RequestContext ns, FPS ps, CacheRequest cacheRequest, ConnectionSource source, object state, int operationTimeout) : base(command, settings, ns, ps, cacheRequest, source, state, operationTimeout) {
            closed = false;
        }
        
        /// <summary>
        /// Returns the cached page until HasRows clears results; otherwise runs one query with the
        /// next queued token, or with the original parameters when the queue is empty.
        /// </summary>
        protected internal override ResultList<ResultRow> BuildResults() {
            if( base.results != null ) return base.results;

            string pageToken = null;
            if( this.pendingNames.Count > 0 ) pageToken = this.pendingNames.Dequeue();

            FPS ips;
            if( StringUtil2.CZ( pageToken ) == false ) {
                ips = ResultSetProvider.p( this.parameters );
                ips.b( "rows@next", pageToken );
                this.lastToken = pageToken;
            } else {
                ips = this.parameters;
            }

            // A startTicks of 0 marks the first page, which also resets stateId; startTicks is set
            // again at the end of every call.
            if( this.startTicks == 0 ) {
                this.startTicks = ArrayCopier.E();
                this.stateId = 0;
            }

            ServiceChannel statement = ServiceLocator.a.S( ServiceNames.H + ".paging.nextpage" );
            try {
                statement.c();

                OperationBase task = this.settings.CreateResultHandle( this.registry, this.state, ips );
                ResultSetProvider.p( this.connection, task );

                base.results = task.Qz();
                statement.U( "page.size", "" + base.results.ra() );
                this.stateId += base.results.ra();
            } finally {
                if( statement != null ) ((IDisposable) statement).Dispose();
            }

            // setting, or resetting, the next token for the next request
            if (base.results.ra() > 0) {
                ResultRow record = base.results.LB(base.results.ra() - 1);
                pageToken = record.Br("rows@next");

                // Queueing the next token, making sure not to repeat it
                if( !StringUtil2.CZ( pageToken ) && ( StringUtil2.CZ( this.lastToken ) || ( this.lastToken.Equals( pageToken ) == false ) ) ) {
                    this.pendingNames.Enqueue( pageToken );
                }

            }

            // add the tokens kept in the state store
            if (this.registry.Bn("statestore") != null) {
                IHandlerRegistry stateStore = (IHandlerRegistry)this.registry.Bn("statestore");
                QwF tokens = (QwF) (object) stateStore.GetHandler("tokenlist");
                if (tokens != null) {
                    string[] tokenList = tokens.A();
                    foreach (string token in tokenList) {
                        this.pendingNames.Enqueue(token);
                    }
                }
            }

            if (this.pendingNames.Count > 0) {
                this.nextToken = this.pendingNames.Peek(); 
            } else { 
                this.nextToken = null; 
            }

            // Logged only when hasMore is set, with the token now at the head of the queue and
            // this page's ra().
            if (this.hasMore) this.LogPagingState(this.nextToken, base.results.ra());
            this.startTicks = ArrayCopier.E();
            return base.results;
        }

        public override string GetSql() {
            string text = this.nextToken;
            return text;
        }

        /// <summary>
        /// True only while a token is queued and mode has neither bit two nor bit eight; clearing
        /// results makes the next BuildResults run a new query instead of returning the cached
        /// page.
        /// </summary>
        public override bool HasRows() {
            bool isOpen;
            if (CacheFlagTests.HasBitTwo(this.mode) || CacheFlagTests.HasBitEight(this.mode)) {
                isOpen = false;
            } else if (this.pendingNames.Count > 0) {
                base.results = null;
                isOpen = true;
            } else {
                isOpen = false;
            }
            return isOpen;
        }

        /// <summary>
        /// Sends every still-queued token to sys_resultset_close.rsd when that script resolves;
        /// base.Execute runs even if this throws, but closed is set only after a close without
        /// exceptions.
        /// </summary>
        public override void Execute() {
            if (this.closed)
                return;
            try {
                FPS ps = new FPS();
                ResultList<string> list = null;

                if (this.pendingNames.Count > 0) {
                    string[] arr = this.pendingNames.ToArray();
                    for (int index = 0; index < arr.Length; ++index) {
                        if (list == null)
                            list = new ResultList<string>();
                        list.Add(arr[index]);
                    }
                }

                if (list != null)
                    ps.b("pagetoken", list);
                ScriptRequest closeRequest = new ScriptRequest(null, this.procedure, null, 0, "sys_resultset_close.rsd", -1, default(ActionKind), ps);
                ScriptRepository repository = this.settings.GetBuilder();
                ObjectInfo keyedTask = repository.ResolveFile((string)closeRequest.GetText());
                if (keyedTask != null) {
                    RequestContext task = repository.Execute(closeRequest, (RequestResult)null);
                    task.sj("statestore", this.registry.Bn("statestore"));
                    repository.ApplyFile(task, keyedTask);
                }
            } finally {
                base.Execute();
            }

            this.closed = true;
        }

        /// <summary>
        /// Same rules as the parallel reader's MarkItem, minus the stopping check.
        /// </summary>
        public override void MarkItem(string nextPageToken) {
            if (StringUtil2.CZ(nextPageToken))
                return;
            if (StringUtil2.CZ(this.lastToken) == false && this.lastToken.Equals(nextPageToken))
                return;
            this.pendingNames.Enqueue(nextPageToken);
            this.lastToken = nextPageToken;
        }

        internal void LogPagingState(string pageToken, int pageSize) {
            ColumnMapRewriter.k(this.connection, pageToken, pageSize, this.startTicks);
        }

    }

}

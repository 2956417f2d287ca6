/*
 * Fetches result pages concurrently: a background dispatcher thread takes continuation tokens from
 * a shared queue and starts an asynchronous request on the next slot of a fixed ring, while the
 * reading thread walks the same ring in order through FetchPage and LoadRows. Each slot cycles
 * through idle (0), in flight (1) and read (2), and a semaphore sized to the thread count caps
 * slots dispatched but not yet read. Row callbacks feed each page's next token back into the queue
 * until Close or a dispatcher error stops paging. Serial paging uses one slot and dispatches only
 * after the reader asks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Archiving
{
    internal class ParallelPageReader : PageProviderBase
    {
        /// <summary>
        /// Guards both token queues and is the object the dispatcher waits on for new tokens or an
        /// advance request.
        /// </summary>
        protected internal object syncLock = new object();

        private bool closed = false;

        protected internal int threadCount;

        /// <summary>
        /// Set to 1 by the reader in serial paging and cleared by the dispatcher, so each reader
        /// request releases at most one dispatch.
        /// </summary>
        private int advanceRequested = 0;

        /// <summary>
        /// Counts slots that may still be dispatched; acquired when a request starts and released
        /// after LoadRows reads that slot's page, or when a stopped dispatch abandons it.
        /// </summary>
        private System.Threading.Semaphore slotSemaphore = null;

        /// <summary>
        /// Tokens taken off the pending queue whose page has not yet been read; FetchPage treats
        /// these as outstanding work.
        /// </summary>
        protected internal System.Collections.Generic.LinkedList<string> pendingTokens2;

        private string lastToken = null;

        /// <summary>
        /// Set by Close or by a dispatcher failure; the dispatcher, the waiting loops and token
        /// intake all stop on it.
        /// </summary>
        private bool stopped;

        /// <summary>
        /// Ring of slots, one per thread; the reader and the dispatcher address it with separate
        /// counters modulo its length.
        /// </summary>
        private ParallelPageReader.PageSlot[] slots;

        private int readIndex;

        /// <summary>
        /// Dispatcher position, incremented before use, so with no resume context the first
        /// dispatched token goes to slot 1 (slot 0 when there is one slot), after the reader's slot
        /// 0.
        /// </summary>
        private int dispatchIndex;

        private readonly bool serialPaging;

        /// <summary>
        /// Seconds LoadRows waits for a read slot to be refilled before giving up; the connection
        /// timeout, or 30 when that is 0 or less.
        /// </summary>
        private int pageTimeoutSeconds;

        private System.Threading.Thread dispatcherThread = null;

        // The error that stopped the dispatcher, if any.
        private volatile System.Exception dispatchError = null;

        public ParallelPageReader(DataProviderBase provider, EvdeFenConnection connection, IConnectionContext context, ConnectionSettings settings, QueryRequest request, PlanOwner plan, object stateObject, int mode)
            : base(provider, connection, context, settings, request, plan, stateObject, mode)
        {
            int timeout;
            this.readIndex = 0;
            this.dispatchIndex = ParallelPageReader.GetInitialDispatchIndex(this.cacheHandle);
            this.serialPaging = ConnectionFactory3.RequiresSerialPaging((DbConnection2)connection);
            if (this.serialPaging)
            {
                this.threadCount = 1;
            }
            else
            {
                // Serial paging forces one thread; otherwise the paging context's thread count or
                // MaxThreads (default 5) is used, raised to at least 1 so the ring and semaphore
                // are never empty.
                this.threadCount = System.Math.Max((this.cacheHandle == null) ? connection.GetIntSetting("MaxThreads", 5) : this.cacheHandle.GetThreadCount(), 1);
            }
            this.slots = new ParallelPageReader.PageSlot[this.threadCount];
            timeout = this.connection.GetTimeout();
            this.pageTimeoutSeconds = ((timeout > 0) ? timeout : 30);
            this.pendingTokens2 = new System.Collections.Generic.LinkedList<string>();
            // Initial and maximum counts equal the ring size, so every slot can be in flight at
            // once.
            this.slotSemaphore = new System.Threading.Semaphore(this.threadCount, this.threadCount);
            for (int index = 0; index < this.threadCount; index++)
            {
                this.slots[index] = new ParallelPageReader.PageSlot(this);
                this.slots[index].slotIndex = index;
            }
            if (this.dispatcherThread == null)
            {
                this.dispatcherThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.RunDispatcher));
                this.dispatcherThread.IsBackground = true;
                this.dispatcherThread.Start();
            }
        }

        /// <summary>
        /// When resuming, starting at one less than the stored thread count makes the first
        /// increment wrap to slot 0; with 4 threads it starts at 3 and the first dispatch uses 4 %
        /// 4 = 0.
        /// </summary>
        private static int GetInitialDispatchIndex(PagingContext context)
        {
            if (context != null && context.GetMode() == PagingContext.ResumeMode)
            {
                return context.GetThreadCount() - 1;
            }
            return 0;
        }

        /// <summary>
        /// Reads the page for the slot at readIndex: starts the request itself if the slot was
        /// never used, waits for the dispatcher if the slot was already read, then blocks on the
        /// results and frees the slot for reuse.
        /// </summary>
        protected internal override ItemList2<IConfigSource> LoadRows()
        {
            // In sequential serial paging the reader signals the dispatcher before waiting, since
            // the slot will only fill through a dispatch.
            if (this.serialPaging && this.cacheHandle != null && this.cacheHandle.IsSequential())
            {
                System.Threading.Interlocked.Exchange(ref this.advanceRequested, 1);
            }
            int index = this.readIndex % this.slots.Length;
            ParallelPageReader.PageSlot slot = this.slots[index];
            lock (slot)
            {
                if (this.cacheHandle != null && this.cacheHandle.IsSequential())
                {
                    // A sequential paging context never starts requests here; it waits until the
                    // dispatcher has moved the slot out of the idle state.
                    while (slot.state == 0)
                    {
                        SyncUtil.Wait(slot, 100);
                    }
                }
                if (slot.state == 0)
                {
                    // Only an idle slot, as for the first page, starts its request inline with the
                    // unmodified parameters; it takes a semaphore permit just as a dispatch does.
                    this.slotSemaphore.WaitOne();
                    slot.currentToken = null;
                    slot.slotStartTime = Clock.CurrentMillis();
                    slot.request = ServiceRegistry.Current.CreateSpan(ProductInfo.Prefix + ".paging.nextpage");
                    slot.request.SetTag("page.threadindex", String.Concat((object)slot.slotIndex));
                    slot.request.Start();
                    IRequestContext call = this.factory.CreateAsyncCall(base.registry, this.state, this.source, this.parameters, (IRowListener)slot);
                    slot.pageFetcher = new RetryPolicy((DbConnection2)this.connection, call);
                    slot.pageFetcher.RunInner();
                    slot.request.Detach();
                    slot.activeCall = call;
                    slot.state = 1;
                }
                else if (slot.state == 2)
                {
                    // A slot already read waits for the dispatcher to start its next page; if none
                    // starts within pageTimeoutSeconds, null is returned.
                    long deadline = (long)this.pageTimeoutSeconds * 1000L + Clock.CurrentMillis();
                    while (slot.state == 2 && Clock.CurrentMillis() < deadline)
                    {
                        SyncUtil.Wait(slot, 20L);
                    }
                    if (slot.state == 2)
                    {
                        return null;
                    }
                }
                ItemList2<IConfigSource> rows;
                try
                {
                    slot.pageRows = this.ReadResults(slot.pageFetcher);
                    rows = slot.pageRows;
                    // Cancel queues any tokens held in the state store's token list, so they are
                    // dispatched after this page.
                    this.Cancel();
                }
                catch (LogException ex)
                {
                    // A message-only error is kept in error and yields an empty page unless
                    // ThrowsKeyNotFound is set; any other LogException propagates after the
                    // finally block, skipping CompletePage.
                    if (ExceptionFactory.GetMessageOnlyException(ex) != null && this.connection.GetBoolSetting("ThrowsKeyNotFound", false) == false)
                    {
                        slot.state = 2;
                        this.error = ex;
                        rows = new ItemList2<IConfigSource>();
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    if (!StringUtil.IsBlank(slot.requestToken))
                    {
                        this.RemoveInFlight(slot.requestToken);
                    }
                    // Whatever the outcome the slot is marked read and its permit returned, so the
                    // dispatcher can reuse it; the slot's request token is dropped from
                    // pendingTokens2 first.
                    slot.state = 2;
                    try
                    {
                        this.slotSemaphore.Release(1);
                    }
                    catch (System.Exception releaseError)
                    {
                        throw ExceptionFactory.ConvertException(releaseError, new ErrorReport("Failed to release semaphore during parallel paging"));
                    }
                }
                this.CompletePage(slot);
                slot.pageRows = null;
                return rows;
            }
        }

        /// <summary>
        /// Returns the next-page token recorded by the current read slot, or null if none was
        /// recorded.
        /// </summary>
        public override string GetToken()
        {
            int current = this.readIndex;
            int index = current % this.slots.Length;
            ParallelPageReader.PageSlot slot = this.slots[index];
            string token = slot.currentToken;
            return token;
        }

        /// <summary>
        /// Reports whether another page can be read and moves the reader to the next slot, waiting
        /// until the dispatcher has started it; with no token pending or in flight it returns
        /// false.
        /// </summary>
        public override bool FetchPage()
        {
            if (this.serialPaging)
            {
                System.Threading.Interlocked.Exchange(ref this.advanceRequested, 1);
            }
            lock (this.syncLock)
            {
                if (base.pendingTokens.Count == 0 && this.pendingTokens2.Count == 0)
                {
                    return false;
                }
            }
            int current = 0;
            System.Threading.Interlocked.Increment(ref this.readIndex);
            current = this.readIndex;
            int index = current % this.slots.Length;
            ParallelPageReader.PageSlot slot = this.slots[index];
            // The reader blocks until the slot is in flight; a stopped dispatcher ends the wait,
            // rethrowing its stored error if it failed.
            while (slot.state != 1)
            {
                if (this.stopped)
                {
                    if (this.dispatchError != null)
                    {
                        throw ExceptionFactory.ConvertException(this.dispatchError,
                            new ErrorReport("Failed to request the next page during parallel paging"));
                    }
                    return false;
                }
                lock (slot)
                {
                    SyncUtil.Wait(slot, 20L);
                }
            }
            this.resultRows = null;
            return true;
        }

        /// <summary>
        /// A second call returns at once. Reports the query end, stops the dispatcher, waits for
        /// in-flight requests ignoring their errors, then runs the result-set close script and the
        /// base close.
        /// </summary>
        public override void Close()
        {
            if (this.closed)
            {
                return;
            }
            ConnectionFactory3.ReportQueryEnd(this.connection, this.source.GetStatement(), 0, this.tokenIndex, this.startTicks, this.pageCursor);
            // Setting stopped first makes the dispatcher and any waiting dispatch give up before
            // in-flight calls are awaited.
            this.stopped = true;
            lock (this.syncLock)
            {
                try
                {
                    for (int index = 0; index < this.slots.Length; index++)
                    {
                        if (this.slots[index].state == 1)
                        {
                            try
                            {
                                this.slots[index].activeCall.WaitForResult();
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                    IteratorRegistry.Release(this.connection, this.source.GetQueryId());
                    this.CloseServerResultSet();
                    base.Close();
                }
                finally
                {
                    // closed is set even if cleanup throws, so a failed close is not repeated.
                    this.closed = true;
                }
            }
        }

        /// <summary>
        /// Blank tokens, a repeat of the last queued token, and any token after stopping are
        /// ignored.
        /// </summary>
        public override void SetNextToken(string token)
        {
            if (this.stopped)
            {
                return;
            }
            if (StringUtil.IsBlank(token))
            {
                return;
            }
            if (!StringUtil.IsBlank(this.lastToken) && this.lastToken.Equals(token))
            {
                return;
            }
            this.EnqueueToken(token);
            this.lastToken = token;
        }

        /// <summary>
        /// Runs the sys_resultset_close.rsd script if the metadata store has it, passing tokens of
        /// slots still in flight as "pagetoken" and registered iterator ids as "iteratorid".
        /// </summary>
        private void CloseServerResultSet()
        {
            ItemList2<string> activeTokens = null;
            for (int index = 0; index < this.slots.Length; index++)
            {
                ParallelPageReader.PageSlot slot = this.slots[index];
                if (slot.state == 1)
                {
                    if (activeTokens == null)
                    {
                        activeTokens = new ItemList2<string>();
                    }
                    activeTokens.Add(this.slots[index].requestToken);
                }
            }
            ConnectionSettings settings = new ConnectionSettings();
            if (activeTokens != null)
            {
                settings.Set("pagetoken", activeTokens);
            }
            ItemList2<string> iteratorIds = IteratorRegistry.GetIteratorIds((DbConnection2)this.connection);
            if (iteratorIds != null)
            {
                settings.Set("iteratorid", iteratorIds);
            }
            PlanBuilder plan = new PlanBuilder(null, this.source, null, 0, "sys_resultset_close.rsd", -1, AuthRequestMode.None, settings);
            MetadataStore store = this.factory.GetMetadataStore();
            RequestInfo2 script = store.FindScript((string)plan.GetScriptName());
            if (script != null)
            {
                IConnectionContext closeContext = store.CreateContext(plan, (BatchCollector)null);
                closeContext.SetValue("statestore", base.registry.GetValue("statestore"));
                store.Execute(closeContext, script);
            }
        }

        protected internal void EnqueueToken(string token)
        {
            lock (this.syncLock)
            {
                base.pendingTokens.Enqueue(token);
                // Signalling syncLock lets the dispatcher's wait end as soon as a token arrives
                // rather than at its timeout.
                SyncUtil.PulseAll(this.syncLock);
            }
        }

        protected internal void EnqueueTokens(string[] tokens)
        {
            lock (this.syncLock)
            {
                string[] values = tokens;
                for (int index = 0; index < values.Length; index++)
                {
                    string token = values[index];
                    base.pendingTokens.Enqueue(token);
                }
                SyncUtil.PulseAll(this.syncLock);
            }
        }

        /// <summary>
        /// Queues every token from the state store's token list in one locked batch; does nothing
        /// without a state store or list.
        /// </summary>
        protected internal virtual void Cancel()
        {
            if (base.registry.GetValue("statestore") != null)
            {
                CacheBase store = (CacheBase)base.registry.GetValue("statestore");
                TokenList tokenList = (TokenList)(object)store.Get("tokenlist");
                if (tokenList != null)
                {
                    string[] tokens = tokenList.GetTokens();
                    this.EnqueueTokens(tokens);
                }
            }
        }

        /// <summary>
        /// Called for each row a slot's request delivers; a new rows@next value is recorded on the
        /// slot for GetToken and queued for dispatch.
        /// </summary>
        internal virtual void HandleSlotResult(ParallelPageReader.PageSlot slot, RowPayload row)
        {
            // Rows arriving after cancellation or timeout queue nothing, so paging winds down.
            if (ArgumentChecks.IsCancelled(pageMode) || ArgumentChecks.IsTimedOut(pageMode))
            {
                return;
            }
            string token = row.GetString("rows@next", false);
            if (!StringUtil.IsBlank(token) && !stopped)
            {
                if (!StringUtil.IsBlank(this.lastToken) && this.lastToken.Equals(token))
                {
                    return;
                }
                // Drops a token this slot already reported, in addition to the last token queued
                // by any source.
                if (slot.currentToken != null && slot.currentToken.Equals(token))
                {
                    return;
                }
                slot.currentToken = token;
                this.lastToken = token;
                this.EnqueueToken(token);
            }
        }

        private void RemoveInFlight(string token)
        {
            lock (this.syncLock)
            {
                this.pendingTokens2.Remove(token);
            }
        }

        /// <summary>
        /// Moves the head token into pendingTokens2 inside one lock, so FetchPage never sees it
        /// missing from both queues; returns null when the queue is empty.
        /// </summary>
        private string DequeueToken()
        {
            string token = null;
            lock (this.syncLock)
            {
                if (base.pendingTokens.Count > 0)
                {
                    token = base.pendingTokens.Dequeue();
                    this.pendingTokens2.AddFirst(token);
                }
            }
            string result = token;
            return result;
        }

        /// <summary>
        /// Starts the request for one token on the next dispatch slot: waits for a semaphore
        /// permit, then for the slot's previous page to be read, then issues an asynchronous call
        /// with rows@next set on a copy of the parameters.
        /// </summary>
        private void DispatchPage(string token)
        {
            if (StringUtil.IsBlank(token))
            {
                return;
            }
            lock (this.slots)
            {
                int index = System.Threading.Interlocked.Increment(ref this.dispatchIndex);
                ParallelPageReader.PageSlot slot = this.slots[index % this.slots.Length];
                // Polls for the permit every 200 ms so a stop can end the wait.
                while (!this.slotSemaphore.WaitOne(200))
                {
                    if (this.stopped)
                    {
                        return;
                    }
                }
                while (slot.state == 1)
                {
                    if (this.stopped)
                    {
                        // The permit taken above is returned since no request will start.
                        this.slotSemaphore.Release(1);
                        return;
                    }
                    lock (slot)
                    {
                        SyncUtil.Wait(slot, 20L);
                    }
                }
                lock (slot)
                {
                    this.lastPageTicks = Clock.CurrentMillis();
                    ConnectionSettings settings = PageProviderBase.CloneParameters(this.parameters);
                    settings.Set("rows@next", token);
                    slot.currentToken = null;
                    slot.requestToken = token;
                    slot.slotStartTime = Clock.CurrentMillis();
                    slot.request = ServiceRegistry.Current.CreateSpan(ProductInfo.Prefix + ".paging.nextpage");
                    slot.request.SetTag("page.threadindex", String.Concat((object)slot.slotIndex));
                    slot.request.Start();
                    IRequestContext call = this.factory.CreateAsyncCall(base.registry, this.state, this.source, settings, (IRowListener)slot);
                    slot.pageFetcher = new RetryPolicy((DbConnection2)this.connection, call);
                    slot.pageFetcher.RunInner();
                    slot.request.Detach();
                    slot.activeCall = call;
                    // Marking the slot in flight last is what releases FetchPage's wait for this
                    // slot.
                    slot.state = 1;
                }
            }
        }

        private void LogError(System.Exception error)
        {
            this.connection.GetTracer().Write(0, LogEntry.InfoGeneral, error);
        }

        /// <summary>
        /// Adds the page's row count to tokenIndex, the total reported at close, and ends the page
        /// span with its size.
        /// </summary>
        private void CompletePage(ParallelPageReader.PageSlot slot)
        {
            int count = (slot.pageRows == null) ? 0 : slot.pageRows.GetLength();
            this.tokenIndex += count;
            slot.request.SetTag("page.size", String.Concat((object)count));
            slot.request.End();
            ParallelPageReader.LogPageResult(this.connection, slot);
        }

        private static void LogPageResult(EvdeFenConnection connection, ParallelPageReader.PageSlot slot)
        {
            int count = (slot.pageRows == null) ? 0 : slot.pageRows.GetLength();
            HtmlWriter message = new HtmlWriter();
            // Duration uses slotEndTime, which only a status 3 callback sets.
            message.Append(MessageTemplates.Format("Page successful: {0} results ({1} ms)", new object[] { count, slot.slotEndTime - slot.slotStartTime }));
            if (slot.currentToken != null)
            {
                SecretRedactor redactor = new SecretRedactor();
                string redactedToken = redactor.RedactWith(slot.currentToken, "key_value", SecretRedactor.TokenNames);
                message.Append(" ").Append(MessageTemplates.Format("NextPage: [{0}]", new object[] { redactedToken }));
            }
            connection.WriteLog(2, LogEntry.ExecPage, message.ToString(), new object[0]);
        }

        /// <summary>
        /// Dispatcher loop: waits for a token, and in serial paging also for a reader request, then
        /// dispatches outside syncLock so readers can queue tokens meanwhile.
        /// </summary>
        private void RunDispatcher()
        {
            while (true)
            {
                try
                {
                    lock (this.syncLock)
                    {
                        while (!this.stopped && base.pendingTokens.Count == 0)
                        {
                            SyncUtil.Wait(this.syncLock, 200L);
                        }
                        if (this.serialPaging)
                        {
                            while (!this.stopped && this.advanceRequested == 0)
                            {
                                SyncUtil.Wait(this.syncLock, 200L);
                            }
                            // Clearing the flag consumes the request, so the next page waits for
                            // the reader's next FetchPage or LoadRows.
                            System.Threading.Interlocked.Exchange(ref this.advanceRequested, 0);
                        }
                    }
                    if (this.stopped)
                    {
                        return;
                    }
                    this.DispatchPage(this.DequeueToken());
                }
                catch (System.Exception error)
                {
                    // Any dispatch error stops the dispatcher for good; the loop then exits at the
                    // stopped check. The error is kept for the reader.
                    this.dispatchError = error;
                    this.stopped = true;
                    this.LogError(error);
                }
            }
        }

        /// <summary>
        /// Per-slot state shared between the reader, the dispatcher and the request callbacks that
        /// report rows and status.
        /// </summary>
        internal sealed class PageSlot : IRowListener, IStatusListener
        {
            public MetadataStatement request;
            /// <summary>
            /// 0 idle, 1 request in flight, 2 page read.
            /// </summary>
            public int state = 0;
            public IRequestContext activeCall = null;
            public RetryPolicy pageFetcher = null;
            public ItemList2<IConfigSource> pageRows = new ItemList2<IConfigSource>();
            /// <summary>
            /// currentToken is the next-page token this slot's rows reported; requestToken is the
            /// token the slot's request was sent with.
            /// </summary>
            public string currentToken = null;
            public string requestToken = null;
            public int slotIndex = 0;
            public long slotStartTime = 0L;
            public long slotEndTime = 0L;
            private ParallelPageReader owner;
            public PageSlot(ParallelPageReader owner)
            {
                this.owner = owner;
            }

            public void OnRowReceived(ResultSource source, RowPayload row)
            {
                owner.HandleSlotResult(this, row);
            }

            public void OnStatusChanged(int status)
            {
                if (status == 3)
                {
                    slotEndTime = Clock.CurrentMillis();
                }
            }
        }
    }
}

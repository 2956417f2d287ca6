/*
 * Fetches result pages in parallel using a fixed ring of PageSlot objects, one per allowed thread,
 * each holding at most one running request. A background thread loops until a token is in the ezj
 * queue, moves it into InFlightTokens and dispatches it round-robin to a slot. The consumer walks
 * the same ring with readIndex, waits in HasMorePages for its slot to reach state 1, and reads the
 * results in NextPage. Tokens come from callers, from rows@next values in responses via
 * PageSlot.Notify, and from the statestore token list. A semaphore limits running requests to
 * ThreadCount.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using dlj;
using dlx;

namespace QueryEngine
{
    // A parallel page buffer that executes multiple requests simultaneously.
    internal sealed class PrefetchReader : PageReaderBase
    {
        /// <summary>
        /// Slot count and number of semaphore permits: 1 unless both HTTP test-file settings pass
        /// StringUtil.yv, otherwise MaxThreads (default 5).
        /// </summary>
        protected internal int ThreadCount;

        /// <summary>
        /// Tokens taken off the queue whose pages have not been read yet; HasMorePages counts them
        /// as pending work.
        /// </summary>
        protected internal LinkedList<string> InFlightTokens;
        /// <summary>
        /// Guards ezj and InFlightTokens, and is the object the worker loop checks for new tokens.
        /// </summary>
        protected internal object SyncRoot = new object();
        public PrefetchReader(CredentialManagerBase credentials, DataConnection connection, RequestContext2 request, HeaderCollection parameters, ConnectionHandle handle, SessionContext session, object userState, int pageSize)
            : base(credentials, connection, request, parameters, handle, session, userState, pageSize)
        {
            this.readIndex     = 0;
            this.dispatchIndex = 0;

            bool multiThreaded = StringUtil.yv(connection.Hb("HTTPTestFile"))
                && StringUtil.yv(connection.Hb("GenerateHTTPTestFile"));
            if (!multiThreaded)
                this.ThreadCount = 1;
            else
                this.ThreadCount = connection.Gj("MaxThreads", 5);

            this.slots = new PageSlot[this.ThreadCount];

            // The wait limit for a consumed slot comes from j.sn(), and 30 seconds is used when
            // that value is 0 or less.
            int timeoutSec = this.j.sn();
            this.timeoutSeconds = timeoutSec > 0 ? timeoutSec : 30;

            this.InFlightTokens = new LinkedList<string>();

            // The semaphore starts full, with ThreadCount permits.
            this.throttle = new Semaphore(this.ThreadCount, this.ThreadCount);

            for (int i = 0; i < this.ThreadCount; i++)
            {
                this.slots[i] = new PageSlot(this);
                this.slots[i].SlotIndex = i;
            }
            // The worker starts last, after the slots, semaphore and token list exist, because Run
            // uses all of them. As a background thread it does not keep the process alive.
            if (this.worker == null)
            {
                this.worker = new System.Threading.Thread(new ThreadStart(this.Run));
                this.worker.IsBackground = true;
                this.worker.Start();
            }
        }

        // Forwarded methods. ======================================================================

        protected internal override TypedList<ColumnSpec2> NextPage()
        {
            // Reads the slot that HasMorePages last moved readIndex to; e.g. with 5 slots,
            // readIndex 7 reads slot 2.
            int idx = this.readIndex % this.slots.Length;
            PageSlot task = this.slots[idx];
            TypedList<ColumnSpec2> result;

            Monitor.Enter(task);
            try
            {
                // State 0 means the slot has never run, which happens for slot 0 on the first
                // call. The initial request with the base parameters is started here on the
                // calling thread, taking one permit.
                if (task.State == 0)
                {
                    throttle.WaitOne();  // Limit the max threads.

                    task.NextToken = null;
                    task.StartTime = Clock.O();

                    IResultSource sm = JobScheduler.g(this.eze, this.ezf, base.e, base.B, task);

                    task.FetchTask = new RetryingExecutor(this.j, sm);
                    task.FetchTask.ExecuteOnce();
                    task.Query = sm;

                    task.State = 1;
                }
                else if (task.State == 2)
                {
                    // Wait before changing outcome.
                    long timeoutMillisecs = ((long) this.timeoutSeconds * 1000) + Clock.O();
                    // A slot already consumed is re-checked through ckQ.h until timeoutSeconds
                    // pass, in case it has been dispatched again. If it is still 2, null is
                    // returned and the semaphore is not touched.
                    while (task.State == 2 && Clock.O() <= timeoutMillisecs)
                        ckQ.h(task, 20);

                    if (task.State == 2) return null;
                }

                try
                {
                    // Results come from u applied to the slot's executor; LoadSavedTokens then
                    // moves any tokens saved in the statestore list into the queue.
                    task.PageResult = this.u(task.FetchTask);

                    result = task.PageResult;

                    this.LoadSavedTokens();
                }
                catch (SinkException err)
                {
                    // A KeyNotFoundError becomes an empty page and is kept in Q unless
                    // ThrowsKeyNotFound is set. Any other SinkException propagates after the
                    // finally block runs.
                    if (!StringUtil.HO(err, typeof(KeyNotFoundError)) || this.j.Vz("ThrowsKeyNotFound", false))
                        throw;

                    task.State = 2;     // Change outcome.
                    this.Q = err;

                    result = new TypedList<ColumnSpec2>();
                }
                finally
                {
                    // On success or failure, the slot's token leaves InFlightTokens, the slot is
                    // marked consumed (2), and its permit is returned so the dispatcher can reuse
                    // the slot.
                    if (!StringUtil.yv(task.Token))
                        this.CompleteToken(task.Token);

                    task.State = 2;

                    throttle.Release(1);  // Restore one max thread count.
                }

                // Logging runs before PageResult is cleared, because LogCompletion counts its
                // rows.
                LogCompletion(task);
                task.PageResult = null;
            }
            finally
            {
                Monitor.Exit(task);
            }

            return result;
        }

        public override string GetCurrentToken()
        {
            int idx = this.readIndex % this.slots.Length;
            PageSlot task = this.slots[idx];
            // This is the rows@next token that ProcessNextToken recorded for the current slot, or
            // null if that slot's response has given none.
            string pagetoken = task.NextToken;

            return pagetoken;
        }

        public override bool HasMorePages()
        {
            lock (this.SyncRoot)
            {
                // Iteration ends only when no token is queued and none is in flight, so a token
                // still being fetched keeps it going.
                if (this.ezj.Count == 0 && this.InFlightTokens.Count == 0)
                    return false;
            }

            // readIndex is advanced before waiting so that the next NextPage reads the new slot.
            // The loop re-checks until the worker has put that slot in state 1.
            int target  = Interlocked.Increment(ref this.readIndex);
            PageSlot task = this.slots[target % this.slots.Length];
            while (task.State != 1)
            {
                if (this.stopping)
                {
                    // If the worker stopped because of an error, that error is rethrown wrapped in
                    // a SinkException; otherwise iteration just ends.
                    if (this.dispatchError != null)
                        throw new SinkException("", ExceptionFormatter.R(this.dispatchError), this.dispatchError);
                    return false;
                }
                lock(task)
                {
                    ckQ.h(task, 20);
                }
            }

            this.ezh = null;

            return true;
        }

        public override void Close()
        {
            if (this.closed)
                return;

            // Close runs once. stopping is set first so the worker and dispatch loops leave their
            // waits.
            this.stopping = true;

            lock (this.SyncRoot)
            {
                try
                {
                    for (int i = 0; i < this.slots.Length; ++i)
                    {
                        // Requests still running (state 1) have their results collected and
                        // discarded, and any failure from that is ignored.
                        if (this.slots[i].State == 1)
                        {
                            try
                            {
                                this.slots[i].Query.GetResults();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    // Page state is reset for the session name of base.e. CloseIterators then
                    // sends the close request, and only then is the base reader closed. closed is
                    // set even if one of these steps throws.
                    PageIteratorCommand.ResetPage(this.j, base.e.GetName());

                    this.CloseIterators();

                    base.Close();
                }
                finally
                {
                    this.closed = true;
                }
            }
        }

        public override void SetPageToken(string st)
        {
            // Tokens are ignored after stopping, when they fail yv, or when they equal the last
            // queued token. An accepted token goes through EnqueueToken and becomes lastToken.
            if (this.stopping)
                return;

            if (StringUtil.yv(st))
                return;

            if (!StringUtil.yv(this.lastToken) && this.lastToken.Equals(st))
                return;

            this.EnqueueToken(st);

            this.lastToken = st;
        }

        // ============================================================================== !Forwarded

        private void CloseIterators()
        {
            TypedList<string> tokens = null;

            // Collects the dispatch tokens of slots still in state 1.
            for (int i = 0; i < this.slots.Length; ++i)
            {
                PageSlot task = this.slots[i];
                if (task.State == 1)
                {
                    if (tokens == null)
                        tokens = new TypedList<string>();

                    tokens.Add(this.slots[i].Token);
                }
            }

            HeaderCollection par = new HeaderCollection();
            // The pagetoken and iteratorid parameters are added only when there are values to
            // pass.
            if (tokens != null)
                par.C("pagetoken", tokens);

            TypedList<string> iteratorIds = PageIteratorCommand.ListIteratorKeys(this.j);
            if (iteratorIds != null)
                par.C("iteratorid", iteratorIds);

            CommandRequest op = new CommandRequest(null, base.e, null, 0, "sys_resultset_close.rsd", -1, AccessMode.None, par);

            // Close the state page iterators.
            DataSourceSession gr = JobScheduler.O();
            SourceLocation procDescriptor = (SourceLocation) gr.ResolveFile((string) op.GetQueryId());
            // The close request runs only when sys_resultset_close.rsd resolves, and it is given
            // this reader's statestore.
            if (procDescriptor != null)
            {
                RequestContext2 request = gr.Execute(op, null);
                request.HI("statestore", this.eze.eG("statestore"));
                gr.ApplySource(request, procDescriptor);
            }
        }

        // Outgoing token.
        protected internal void EnqueueToken(string pt)
        {
            lock(SyncRoot)
            {
                // Queuing happens under SyncRoot, the same lock the worker loop holds while
                // checking the queue count.
                this.ezj.Enqueue(pt);
                ckQ.k(SyncRoot);
            }
        }

        // Orphaned tokens.
        protected internal void EnqueueTokens(string[] pts)
        {
            lock(SyncRoot)
            {
                foreach (string pt in pts)
                    this.ezj.Enqueue(pt);

                ckQ.k(SyncRoot);
            }
        }

        protected internal void LoadSavedTokens()
        {
            // TakeTokens empties the shared statestore list, so each saved token is queued only
            // once.
            if (this.eze.eG("statestore") != null)
            {
                StateStore state  = (StateStore) this.eze.eG("statestore");
                TokenBuffer tokens = (TokenBuffer) state.sN("tokenlist");

                if (tokens != null)
                {
                    string[] pts = tokens.TakeTokens();
                    this.EnqueueTokens(pts);
                }
            }
        }

        protected internal void ProcessNextToken(PageSlot task, ResponseMessage row)
        {
            // Called from PageSlot.Notify with a response row. Nothing is queued when ezg passes
            // either flag test, when rows@next fails yv, after stopping, or when the value repeats
            // lastToken or this slot's NextToken.
            if (ColumnFlagHelper.TestFlagTwo(this.ezg) || ColumnFlagHelper.TestFlagEight(this.ezg))
                return;

            string pagetoken = row.HK("rows@next", false);
            if (StringUtil.yv(pagetoken))
                return;

            if (this.stopping)
                return;

            if (!StringUtil.yv(this.lastToken) && this.lastToken.Equals(pagetoken))
                return;

            if (task.NextToken != null && task.NextToken.Equals(pagetoken))
                return;

            // The token is recorded on the slot for GetCurrentToken and logging, then queued for
            // dispatch.
            task.NextToken = pagetoken;

            this.lastToken = pagetoken;

            this.EnqueueToken(pagetoken);
        }

        // Complete token.
        private void CompleteToken(string pt)
        {
            lock (this.SyncRoot)
            {
                this.InFlightTokens.Remove(pt);
            }
        }

        private string DequeueToken()
        {
            string pt = null;   // Returned token.

            lock(this.SyncRoot)
            {
                // The head token moves from the queue to the front of InFlightTokens in one locked
                // step, so HasMorePages never sees it in neither collection. Returns null when the
                // queue is empty.
                if (this.ezj.Count > 0)
                {
                    pt = this.ezj.Dequeue();
                    this.InFlightTokens.AddFirst(pt);
                }
            }

            return pt;
        }

        // Blocking method.
        private void DispatchToken(string pt)
        {
            // A token that fails yv, including the null from an empty queue, is dropped.
            if (StringUtil.yv(pt))
                return;

            bool acquired = false;
            try
            {
                PageSlot task;
                // Locking slots serialises dispatches. dispatchIndex starts at 0 and is
                // incremented before use, so the first token goes to slot 1 while slot 0 holds the
                // initial page; e.g. with 3 slots, tokens go to slots 1, 2, 0, 1, and so on.
                lock(this.slots)
                {
                    int i = Interlocked.Increment(ref this.dispatchIndex);
                    task = this.slots[i % this.slots.Length];

                    // A permit is taken with 200 ms waits so a stop is noticed. NextPage returns
                    // this permit after the slot is read.
                    while (!this.throttle.WaitOne(200))
                    {
                        if (this.stopping)
                            return;
                    }
                    acquired = true;

                    // Get free resource. Blocks if all busy.
                    while (task.State == 1)
                    {
                        if (this.stopping)
                        {
                            this.throttle.Release(1);
                            return;
                        }
                        lock(task)
                        {
                            ckQ.h(task, 20);
                        }
                    }

                    lock(task)
                    {
                        this.C = Clock.O();

                        // The parameters are q(base.B) with rows@next set to the dispatched token.
                        HeaderCollection ab = PageReaderBase.q(base.B);
                        ab.C("rows@next", pt);

                        task.NextToken = null;
                        task.Token = pt;
                        task.StartTime = Clock.O();

                        IResultSource sm = JobScheduler.g(this.eze, this.ezf, base.e, ab, task);

                        task.FetchTask = new RetryingExecutor(this.j, sm);
                        task.FetchTask.ExecuteOnce();
                        task.Query = sm;

                        // State 1 is set last, after the request has started, because HasMorePages
                        // and NextPage treat state 1 as ready to read.
                        task.State = 1;
                    }
                }

            }
            catch (Exception err)
            {
                // On failure the error is reported, any permit taken here is returned, and a
                // SinkException goes up to Run, which stores it and stops the reader.
                this.ReportError(err);
                if (acquired)
                    this.throttle.Release(1);
                throw new SinkException("", ExceptionFormatter.R(err), err);
            }
        }

        private void ReportError(Exception err)
        {
            this.j.VU(err, 0);
        }

        private void LogCompletion(PageSlot task)
        {
            // When the slot has no next token and base.w is positive, only the log line is
            // written; otherwise the page's row count is added to W first.
            if (StringUtil.yv(task.NextToken) && base.w > 0)
                WritePageLog(this.j, task);       // Last page.
            else
            {
                this.W += task.PageResult == null ? 0 : task.PageResult.CountItems();
                WritePageLog(this.j, task);
            }
        }

        private static void WritePageLog(DataConnection eu, PageSlot task)
        {
            int count = task.PageResult == null ? 0 : task.PageResult.CountItems();

            TextBuilder logMessage = new TextBuilder();
            // The duration is EndTime minus StartTime, and EndTime is set only by Pause(3).
            logMessage.NV(LogFormat.k("Page successful: {0} results ({1} ms)", count, task.EndTime - task.StartTime));
            if (task.NextToken != null)
            {
                TextBuilder separator = logMessage.NV(" ");
                separator.NV(LogFormat.k("NextPage: [{0}]", StringUtil.xA(task.NextToken)));
            }
            eu.Tl(logMessage.ToString(), 2, "EXEC", "Page  ");
        }

        // Run thread.
        private void Run()
        {
            // Loops until stopping, taking one queued token at a time and dispatching it; a
            // dispatch can block on permits or a busy slot. An exception is stored in
            // dispatchError, sets stopping and is reported, and the next pass then returns.
            while (true)
            {
                try
                {
                    lock (this.SyncRoot)
                    {
                        while (!this.stopping && this.ezj.Count == 0)
                        {
                            ckQ.h(this.SyncRoot, 200);
                        }
                    }

                    // Stop thread.
                    if (this.stopping)
                        return;

                    string pagetoken = this.DequeueToken();
                    this.DispatchToken(pagetoken);
                }
                catch (Exception err)
                {
                    this.dispatchError = err;
                    this.stopping = true;
                    this.ReportError(err);
                }
            }
        }

        // Members.
        private             PageSlot[]  slots;
        /// <summary>
        /// Set by Close or by a worker failure; the worker, dispatch and HasMorePages loops check
        /// it.
        /// </summary>
        private             bool        stopping;
        /// <summary>
        /// Volatile because the worker thread writes it and HasMorePages reads it on the consumer
        /// thread.
        /// </summary>
        private volatile    Exception   dispatchError   = null;
        /// <summary>
        /// Ring positions: readIndex for the consumer and dispatchIndex for the worker. Both are
        /// advanced with Interlocked.Increment and taken modulo the slot count.
        /// </summary>
        private             int         readIndex;
        private             int         dispatchIndex;
        private             int         timeoutSeconds;
        private             bool        closed          = false;
        private             Semaphore   throttle        = null;
        /// <summary>
        /// The most recent token queued, used to drop immediate repeats from callers and responses.
        /// </summary>
        private             string      lastToken       = null;
        private             Thread      worker          = null;
        // Subtypes.

        internal sealed class PageSlot : INotifier, IDelayable
        {
            /// <summary>
            /// One request slot in the ring. It forwards Notify to its owner's ProcessNextToken and
            /// records EndTime on Pause(3).
            /// </summary>
            public PageSlot(PrefetchReader on)
            {
                this.owner = on;
            }

            public void Notify(RequestContext3 ux, ResponseMessage row)
            {
                this.owner.ProcessNextToken(this, row);
            }

            public void Pause(int cs)
            {
                if (cs == 3)
                {
                    this.EndTime  = Clock.O();
                }
            }

            // Members.

            private PrefetchReader owner;
            /// <summary>
            /// 0 never started, 1 request running, 2 consumed. It is written only while the slot's
            /// own monitor is held.
            /// </summary>
            public int State = 0;
            public IResultSource Query = null;
            public RetryingExecutor FetchTask = null;
            public TypedList<ColumnSpec2> PageResult = new TypedList<ColumnSpec2>();
            /// <summary>
            /// NextToken is the following token reported by this slot's response. Token is the
            /// token the slot was dispatched with, which is null for the initial page.
            /// </summary>
            public string NextToken = null;
            public string Token = null;
            public int SlotIndex = 0;
            public long StartTime = 0L;
            public long EndTime = 0L;
        }
    }
}

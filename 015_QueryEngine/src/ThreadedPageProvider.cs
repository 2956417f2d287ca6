/*
 * Reads pages concurrently on a fixed set of workers. A background dispatcher thread takes queued
 * continuation tokens and starts a cursor for each on the next worker in turn, while IsOpen and
 * FetchBatch walk the workers in the same round-robin order and collect their rows. Tokens reach
 * the queue through SetText, from records seen while a page is still being read, and from the
 * state store's token list. A semaphore sized to the worker count limits pages started but not yet
 * read, and Open stops dispatching and sends a close request for unread pages.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SysTraceException = System.Exception;

namespace QueryEngine {
    internal sealed class ThreadedPageProvider : PageProviderBase {
        protected internal int ThreadCount;
        /// <summary>
        /// Tokens handed to a worker but not yet read; together with pendingNames they tell IsOpen
        /// whether more pages can come.
        /// </summary>
        protected internal LinkedList<string> ActiveTokens;
        private PageWorker[] workers;
        private bool stopping;
        /// <summary>
        /// Set on the dispatcher thread and rethrown, wrapped, from IsOpen on the reading thread.
        /// </summary>
        private volatile SysTraceException dispatchError;
        /// <summary>
        /// readIndex and dispatchIndex both start at 0 and advance in step. The first page uses
        /// worker 0, and the nth dispatched token and the nth IsOpen both use worker n modulo the
        /// worker count. With 5 workers, tokens go to workers 1, 2, 3, 4, 0, 1 and are read in that
        /// order.
        /// </summary>
        private int readIndex;
        private int dispatchIndex;
        private int timeoutSeconds;
        protected internal object SyncRoot = new object();
        private bool closed = false;
        private Semaphore slots = null;
        private string lastToken = null;
        private Thread dispatcherThread = null;
        public ThreadedPageProvider(OperationBase a, ConnectionBase c, IDocumentNode d, ConnectionParams g, DbCommandRequest o, object s, int u) : base(a, c, d, g, o, s, u) {
            this.readIndex = 0;
            this.dispatchIndex = 0;
            // MaxThreads, with 5 as fallback, sets both the worker count and the semaphore's
            // slots; a timeout of 0 or less becomes 30.
            this.ThreadCount = c.GetIntSetting("MaxThreads", 5);
            this.workers = new PageWorker[ThreadCount];
            var v = this.Resolver.GetTimeout();
            this.timeoutSeconds = v > 0 ? v : 30;
            this.ActiveTokens = new LinkedList<string>();
            this.slots = new Semaphore(ThreadCount, ThreadCount);
            for (var w = 0; w < ThreadCount; w++) {
                this.workers[w] = new PageWorker(this);
                this.workers[w].Index = w;
            }

            // The dispatcher starts from the constructor and runs as a background thread until
            // stopping is set or it fails.
            if (this.dispatcherThread == null) {
                this.dispatcherThread = new Thread(new ThreadStart(this.DispatchLoop));
                this.dispatcherThread.IsBackground = true;
                this.dispatcherThread.Start();
            }

        }

        /// <summary>
        /// Reads the worker at readIndex while holding its lock. State 0 means the worker was never
        /// started, so the first page is started here with the unchanged Options. State 2 means its
        /// last page was already read, so it waits for the dispatcher to restart it and returns
        /// null after the timeout.
        /// </summary>
        protected internal override Off<IEntry> FetchBatch() {
            PageWorker w = default;

            var a = this.readIndex % this.workers.Length;
            var d = this.workers[(a)];
            IRowFetcher g;
            long o;
            var u = false;
            Off<IEntry> v;

            try {
                Monitor.Enter(w = d, ref u);

                if (d.State == 0) {
                    // This start takes a semaphore slot just as the dispatcher's starts do; the
                    // finally below returns it once the rows are collected.
                    this.slots.WaitOne();
                    d.NextToken = null;
                    d.StartTicks = Clock.F();
                    g = this.Host.CreateCursor(this.Registry, this.state, this.Source, this.Options, d);
                    d.Reader = new RetryingOperation(this.Resolver, g);
                    d.Reader.Reconnect();
                    d.Request = g;
                    d.State = 1;
                } else if (d.State == 2) {
                    o = this.timeoutSeconds * 1000 + Clock.F();

                    while (d.State == 2 && Clock.F() < o)
                        ArrayUtil.B(d, 20);

                    if (d.State == 2)
                        return null;
                }

                try {
                    d.Rows = this.Collect(d.Reader);
                    v = d.Rows;
                    this.LoadTokenList();
                } catch (ResourceNotFoundException) {
                    d.State = 2;
                    throw;
                } finally {
                    if (!StringHelper.Ev(d.CurrentToken))
                        this.RemoveActiveToken(d.CurrentToken);

                    d.State = 2;
                    this.slots.Release(1);
                }

                this.ReportPage(d);
                d.Rows = null;
            } finally {
                if (u)
                    Monitor.Exit(w);
            }

            return v;
        }

        public override string GetSourceName() {
            // Returns the next token recorded by the worker currently being read, or null if its
            // page carried none.
            var a = this.readIndex;
            var c = a % this.workers.Length;
            var d = this.workers[(c)];
            var g = d.NextToken;
            return g;
        }

        public override bool IsOpen() {
            var o = false;

            try {
                Monitor.Enter(this.SyncRoot, ref o);

                // No queued and no active tokens means no further page will be dispatched.
                if (pendingNames.Count == 0 && this.ActiveTokens.Count == 0)
                    return false;
            } finally {
                if (o)
                    Monitor.Exit(this.SyncRoot);
            }

            var a = 0;
            // Advancing readIndex selects the next worker; the loop then waits until that worker
            // is started (State 1) or stopping is set.
            Interlocked.Increment(ref this.readIndex);
            a = this.readIndex;
            var c = a % this.workers.Length;
            var d = this.workers[(c)];

            while (d.State != 1 && !this.stopping) {
                var g = false;

                try {
                    Monitor.Enter(d, ref g);
                    ArrayUtil.B(d, 20);
                } finally {
                    if (g)
                        Monitor.Exit(d);
                }
            }

            // If stopping ended the wait, a dispatcher failure is raised as a ConnectionException;
            // otherwise the data simply ends.
            if (d.State != 1) {
                if (this.dispatchError != null)
                    throw new ConnectionException("", CryptoException.e(this.dispatchError), this.dispatchError);
                return false;
            }

            this.ResultPages = null;
            return true;
        }

        /// <summary>
        /// Closes rather than opens. Setting stopping ends the dispatcher and token intake.
        /// GetFetched is called on every started worker with its exceptions ignored, then the
        /// iterator is disposed, a close request is sent and the base provider is closed. closed is
        /// set even if a step throws, so later calls return at once.
        /// </summary>
        public override void Open() {
            if (this.closed)
                return;

            this.stopping = true;
            var o = false;

            try {
                Monitor.Enter(this.SyncRoot, ref o);

                try {
                    for (var a = 0; a < workers.Length; a++) {
                        if (workers[a].State == 1)
                            try {
                                workers[a].Request.GetFetched();
                            } catch (SysTraceException) {
                            }
                    }

                    UserConnectionPageIterator.DisposeIterator(this.Resolver, this.Source.G());
                    this.CloseResultSet();
                    base.Open();
                } finally {
                    this.closed = true;
                }
            } finally {
                if (o)
                    Monitor.Exit(this.SyncRoot);
            }
        }

        public override void SetText(string a) {
            if (this.stopping)
                return;

            if (StringHelper.Ev(a))
                return;

            if (StringHelper.Ev(this.lastToken) || !this.lastToken.Equals(a)) {
                this.EnqueueToken(a);
                this.lastToken = a;
            }
        }

        #region Protected
        /// <summary>
        /// Sends sys_resultset_close with the current tokens of all started workers under pagetoken
        /// and any iterator keys under iteratorid, but only when the factory's p finds something
        /// for the script name.
        /// </summary>
        private void CloseResultSet() {
            Off<string> a = null;

            for (var c = 0; c < workers.Length; c++) {
                var d = workers[(c)];

                if (d.State == 1) {
                    if (a == null)
                        a = new Off<string>();

                    a.Add(this.workers[c].CurrentToken);
                }
            }

            var g = new ConnectionParams();

            if (a != null)
                g.S((object)"pagetoken", (object)a);

            var o = UserConnectionPageIterator.GetIteratorKeys(this.Resolver);

            if (o != null)
                g.S((object)"iteratorid", (object)o);

            var s = yGq.G("sys_resultset_close.rsd", g);
            var u = this.Host.GetRequestFactory();
            var v = u.p((string)s.B());

            if (v != null) {
                var w = u.d(s, (ybl)null);
                w.NZ("statestore", this.Registry.hb("statestore"));
                u.U(w, v);
            }
        }

        /// <summary>
        /// Holds one page's cursor, rows, tokens and timing; State is 0 before its first page, 1
        /// once a cursor is started and 2 after its rows were read.
        /// </summary>
        internal sealed class PageWorker : IStatementVisitor, IIndexSetter {
            private ThreadedPageProvider owner;
            public int State = 0;
            public IRowFetcher Request = null;
            public RetryingOperation Reader = null;
            public Off<IEntry> Rows = new Off<IEntry>();
            public string NextToken = null;
            public string CurrentToken = null;
            public int Index = 0;
            public long StartTicks = 0L;
            public long EndTicks = 0L;

            public PageWorker(ThreadedPageProvider a) {
                this.owner = a;
            }

            /// <summary>
            /// Forwards each visited record to UpdateNextToken, so a next-page token can be queued
            /// while this page is still being read.
            /// </summary>
            public void VisitStatement(ExecutionContext a, ResultRecord c) {
                this.owner.UpdateNextToken(this, c);
            }

            public void SetIndex(int a) {
                if (a == 3)
                    this.EndTicks = Clock.F();
            }
        }

        protected internal void EnqueueToken(string a) {
            var c = false;

            try {
                Monitor.Enter(SyncRoot, ref c);
                pendingNames.Enqueue(a);
                ArrayUtil.n(SyncRoot);
            } finally {
                if (c)
                    Monitor.Exit(SyncRoot);
            }
        }

        protected internal void EnqueueTokens(string[] a) {
            var c = false;

            try {
                Monitor.Enter(SyncRoot, ref c);

                foreach (string d in a)
                    pendingNames.Enqueue(d);

                ArrayUtil.n(SyncRoot);
            } finally {
                if (c)
                    Monitor.Exit(this.SyncRoot);
            }
        }

        protected internal void LoadTokenList() {
            if (Registry.hb("statestore") != null) {
                var a = (IEventRegistry)Registry.hb("statestore");
                var c = (PageTokenList)a.GetEvent("tokenlist");

                if (c != null) {
                    var d = c.TakeTokens();
                    EnqueueTokens(d);
                }
            }
        }

        /// <summary>
        /// A rows@next value that differs from lastToken and from the worker's own NextToken
        /// becomes that worker's NextToken and is queued at once, so the dispatcher can start the
        /// next page while this one is read. Nothing is queued in the yAv.j or yAv.e page modes or
        /// once stopping is set.
        /// </summary>
        protected internal void UpdateNextToken(PageWorker a, ResultRecord c) {
            if (yAv.j(this.pageMode) || yAv.e(this.pageMode))
                return;

            var d = c.su("rows@next", false);

            if (!StringHelper.Ev(d) && !this.stopping) {
                if (StringHelper.Ev(this.lastToken) || !this.lastToken.Equals(d)) {
                    if (a.NextToken != null && a.NextToken.Equals(d)) {
                        return;
                    }

                    a.NextToken = d;
                    this.lastToken = d;
                    this.EnqueueToken(d);
                }
            }
        }

        private void RemoveActiveToken(string a) {
            var c = false;

            try {
                Monitor.Enter(SyncRoot, ref c);
                ActiveTokens.Remove(a);
            } finally {
                if (c)
                    Monitor.Exit(SyncRoot);
            }
        }

        /// <summary>
        /// A dequeued token moves to ActiveTokens under the same lock, so IsOpen never sees it in
        /// neither collection.
        /// </summary>
        private string DequeueToken() {
            string a = null;
            var c = false;

            try {
                Monitor.Enter(SyncRoot, ref c);

                if (pendingNames.Count > 0) {
                    a = pendingNames.Dequeue();
                    ActiveTokens.AddFirst(a);
                }
            } finally {
                if (c)
                    Monitor.Exit(SyncRoot);
            }

            return a;
        }

        /// <summary>
        /// Runs on the dispatcher thread under the workers lock. It picks the next worker by
        /// dispatchIndex, waits in 200 ms steps for a semaphore slot, then waits while that worker
        /// still holds an unread page, and finally starts a cursor with the token as rows@next.
        /// Stopping during either wait returns without starting and releases the slot if it was
        /// taken; any exception releases a held slot and is rethrown as a ConnectionException.
        /// </summary>
        private void StartPage(string a) {
            var acquired = false;
            try {
                var c = 0;
                PageWorker d;

                if (!StringHelper.Ev(a)) {

                    lock (this.workers) {
                        c = Interlocked.Increment(ref this.dispatchIndex);
                        d = workers[c % workers.Length];
                        while (!slots.WaitOne(200)) {
                            if (this.stopping)
                                return;
                        }
                        acquired = true;

                        while (d.State == 1) {
                            if (this.stopping) {
                                this.slots.Release(1);
                                return;
                            }
                            var g = false;

                            try {
                                Monitor.Enter(d, ref g);
                                ArrayUtil.B(d, 20);
                            } finally {
                                if (g)
                                    Monitor.Exit(d);
                            }
                        }

                        lock (d) {
                            this.LastTick = Clock.F();
                            var o = PageProviderBase.CloneOptions(this.Options);
                            o.S((object)"rows@next", (object)a);
                            d.NextToken = null;
                            d.CurrentToken = a;
                            d.StartTicks = Clock.F();
                            var s = this.Host.CreateCursor(this.Registry, this.state, this.Source, o, d);
                            d.Reader = new RetryingOperation(this.Resolver, s);
                            d.Reader.Reconnect();
                            d.Request = s;
                            d.State = 1;
                        }
                    }
                }
            } catch (SysTraceException s) {
                this.LogError(s);
                if (acquired)
                    this.slots.Release(1);
                throw new ConnectionException("", CryptoException.e(s), s);
            }
        }

        private void LogError(System.Exception a) {
            this.Resolver.LogErrorException(a, 0);
        }

        private void ReportPage(PageWorker a) {
            // PageSize gains this page's rows except when the worker has no next token and
            // StartTime is positive; the page is logged either way.
            if (StringHelper.Ev(a.NextToken) && this.StartTime > 0L) {
                LogPage(this.Resolver, a);
            } else {
                this.PageSize += a.Rows.S();
                LogPage(this.Resolver, a);
            }
        }

        private static void LogPage(ConnectionBase a, PageWorker c) {
            TextBuilder d = new TextBuilder();
            TextBuilder s = d;
            var u = "Page successful: {0} results ({1} ms).";
            var g = new object[2];
            g[0] = c.Rows.S();
            g[1] = c.EndTicks - c.StartTicks;
            s.Ys(MessageFormatter.y(u, g));

            if (c.NextToken != null) {
                var w = "NextPage: [{0}].";
                g = new object[1];
                g[0] = c.NextToken;
                d.Ys(" ").Ys(MessageFormatter.y(w, g));
            }

            a.LogErrorText(d.ToString(), 2);
        }

        /// <summary>
        /// Waits under SyncRoot until a token is queued or stopping is set, then starts a page for
        /// the next token. Any exception is saved for IsOpen, sets stopping and ends the thread.
        /// </summary>
        private void DispatchLoop() {
            while (true) {
                try {
                    var a = false;

                    try {
                        Monitor.Enter(this.SyncRoot, ref a);

                        while (!this.stopping && pendingNames.Count == 0) {
                            ArrayUtil.B(this.SyncRoot, 200);
                        }
                    } finally {
                        if (a)
                            Monitor.Exit(this.SyncRoot);
                    }

                    if (this.stopping)
                        return;

                    this.StartPage(DequeueToken());
                } catch (SysTraceException c) {
                    this.dispatchError = c;
                    this.stopping = true;
                    this.LogError(c);
                    break;
                }
            }

            return;
        }
        #endregion
    }
}

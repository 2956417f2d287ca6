using System;
using System.Collections.Generic;
using System.Threading;

namespace dds240O {
    internal sealed class LIF : LIk {
        /// <summary>
        /// Slot count; it is always at least 1, and both slot indexes are taken modulo it.
        /// </summary>
        protected internal int I;
        /// <summary>
        /// Tokens taken from brx whose slot has not been read yet. rH counts them as pending work,
        /// so it does not return false while a fetch is still in progress.
        /// </summary>
        protected internal LinkedList<string> y;

        private readonly bool serialMode;

        internal static char[] O;

        /// <summary>
        /// Lock object guarding brx and y, and the monitor passed to OCI.v and OCI.Q by the fetch
        /// loop and the token producers.
        /// </summary>
        protected internal object bsa = new object();
        private dQ[] pages;
        private bool stopped;
        /// <summary>
        /// Written by FetchLoop and read by rH on the reader thread, which rethrows it as kR once
        /// stopped is set.
        /// </summary>
        private volatile System.Exception fetchError;
        private bool closed = false;
        private int readIndex;
        private int fetchIndex;
        /// <summary>
        /// Used only in serial mode: jp and rH set it to 1, and FetchLoop resets it to 0 before
        /// each fetch, so one page is fetched per reader request.
        /// </summary>
        private int fetchSignal = 0;
        private int pageTimeoutSeconds;
        private Semaphore fetchSlots = null;
        private string lastToken = null;
        private Thread fetchThread = null;

        public LIF(PU owner, nX connection, OOg operation, Oky inputs, me metadata, gOR table, object state, int flags) : base(owner, connection, operation, inputs, metadata, table, state, flags) {
            this.readIndex = 0;
            this.fetchIndex = LIF.GetInitialFetchIndex(t);
            serialMode = sL.w(connection);
            if (serialMode) {
                I = 1;
            } else {
                // Max(..., 1) keeps at least one slot when the configured count is zero or
                // negative.
                I = System.Math.Max((t != null ? t.o() : connection.XX("MaxThreads", 5)), 1);
            }
            pages = new dQ[I];

            int timeout = base.y.xa();
            // A non-positive value falls back to 30 seconds; jp uses this limit when waiting for a
            // slot to be refilled.
            pageTimeoutSeconds = timeout > 0 ? timeout : 30;

            y = new LinkedList<string>();
            fetchSlots = new Semaphore(I, I);
            for (int i = 0; i < I; i++) {
                pages[i] = new dQ(this);
                pages[i].t = i;
            }

            if (fetchThread == null) {
                fetchThread = new Thread(this.FetchLoop);
                fetchThread.IsBackground = true;
                fetchThread.Start();
            }
        }

        private static int GetInitialFetchIndex(LIm threading) {
            if(threading != null && threading.v() == (LIm.n)) {
                return threading.o() - 1;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Reads slot readIndex % I. A slot in state 0 has never been filled, so jp starts the
        /// request itself from base.Q with no token; this is how the first page is fetched. A slot
        /// in state 2 has already been read, so jp waits for the fetcher to refill it until the
        /// deadline. If the slot is still in state 2 after that, jp returns null.
        /// </summary>
        protected internal override LCd<OWV> jp() {
            if (serialMode && (t != null && t.C())) {
                Interlocked.Exchange(ref fetchSignal, 1);
            }
            LCd<OWV> result;
            int slot = this.readIndex % pages.Length;
            dQ page = pages[slot];
            lock (page) {
                if (t != null && t.C()) {
                    while (page.G == 0) {
                        OCI.v((object)(page), 100);
                    }
                }

                if (page.G == 0) {
                    fetchSlots.WaitOne();
                    page.P = (null);
                    page.a = OkX.Y();
                    page.b = Un.v.T(LIt.n + ".paging.nextpage");
                    page.b.a(("page.threadindex"), ("" + page.t));
                    page.b.d();
                    Lgj call = D.g(base.h, brr, k, base.Q, (LIC)page);
                    page.h = (new LFg(base.y, call));
                    page.h.jD();
                    page.b.m();
                    page.E = (call);
                    page.G = (1);
                } else if (page.G == 2) {
                    // The deadline is pageTimeoutSeconds*1000 past OkX.Y(); the default of 30
                    // gives 30000.
                    long deadline = this.pageTimeoutSeconds * 1000 + OkX.Y();
                    while (page.G == 2 && OkX.Y() < deadline) {
                        OCI.v((object)(page), 20);
                    }

                    if (page.G == 2) {
                        return null;
                    }
                }
                try {
                    // After the rows are read, d() appends any state store tokens to the queue for
                    // the fetcher.
                    page.g = U(page.h);
                    result = page.g;
                    d();
                } catch (kR e) {
                    // When ThrowsKeyNotFound is set, an LOU error yields an empty page and is
                    // stored in brt; any other kR is rethrown.
                    if (jd.Ub(e, typeof(LOU)) && base.y.Xt("ThrowsKeyNotFound", false)) {
                        page.G = (2);
                        brt = (e);
                        result = new LCd<OWV>();
                    } else {
                        throw;
                    }
                } finally {
                    // This finally block runs even when the error is rethrown. It removes the
                    // token from the in-flight list, marks the slot consumed and returns its
                    // permit, so a failed read does not leave a permit taken.
                    if (!jd.tP(page.Y)) {
                        this.RemoveInFlight(page.Y);
                    }

                    page.G = (2);
                    try {
                        fetchSlots.Release(1);
                    } catch (System.Exception releaseError) {
                        throw new System.Exception("[PageProvider] Failed to release semaphore, error: "
                            + jd.wi(releaseError), releaseError);
                    }
                }
                CompletePage(page);
                // The rows are cleared from the slot once logged, so the slot does not keep them
                // after it is reused.
                page.g = null;
            }
            return result;
        }

        /// <summary>
        /// Returns the next token recorded by v for the current slot's response, or null if none
        /// has arrived.
        /// </summary>
        public override string rp() {
            int index = readIndex;
            int slot = index % pages.Length;
            dQ page = pages[slot];
            string token = page.P;
            return token;
        }

        /// <summary>
        /// Returns false when nothing is queued and nothing is in flight. Otherwise it increments
        /// readIndex and waits until the fetcher has started a request into that slot.
        /// </summary>
        public override bool rH() {
            if (serialMode) {
                Interlocked.Exchange(ref fetchSignal, 1);
            }

            lock (bsa) {
                if (brx.Count == 0 && this.y.Count == 0) {
                    return false;
                }
            }

            int i = 0;
            Interlocked.Increment(ref this.readIndex);
            i = this.readIndex;
            int slot = i % pages.Length;
            dQ page = pages[slot];
            // Waits until the fetcher has started a request into the next slot. This loop has no
            // timeout; once stopped is set (Kz or a fetch failure) it returns false, or throws the
            // fetch failure.
            while (page.G != 1) {
                if (this.stopped) {
                    if (this.fetchError != null) {
                        throw new kR("", OCW.F(this.fetchError), this.fetchError);
                    }
                    return false;
                }
                lock (page) {
                    OCI.v((object)(page), 20);
                }
            }

            // Clears the cached page so the next read goes to the new slot.
            brv = null;
            return true;
        }

        /// <summary>
        /// A second call returns at once. stopped is set first so the wait loops in FetchLoop,
        /// FetchPage and rH exit. The close steps run under bsa, and closed is set in finally even
        /// if they throw.
        /// </summary>
        public override void Kz() {
            if (closed) {
                return;
            }

            sL.U(base.y, this.k.B(), 0, base.P, M);
            this.stopped = true;
            lock (this.bsa) {
                try {
                    for (int i = 0; i < pages.Length; i++) {
                        // Slots still in state 1 have a request in progress; KI is called on each,
                        // and its errors are ignored so closing goes on.
                        if (pages[i].G == 1) {
                            try {
                                pages[i].E.KI();
                            } catch (System.Exception) {
                            }
                        }
                    }

                    LFI.d(base.y, this.k.k());
                    this.CloseResultSet();
                    base.Kz();
                }
                finally {
                    this.closed = (true);
                }
            }
        }

        /// <summary>
        /// Ignored after stop. Empty tokens and repeats of lastToken are dropped; lastToken is
        /// shared with v, so a token already queued from a response is not queued twice.
        /// </summary>
        public override void tW(string token) {
            if (this.stopped) {
                return;
            }

            if (jd.tP(token)) {
                return;
            }
            if (jd.tP(lastToken) || !lastToken.Equals(token)) {
                this.d(token);
                lastToken = token;
            }
        }

        /// <summary>
        /// Tokens of slots still in state 1 are passed as "pagetoken", and any iterator ids from
        /// LFI.rc as "iteratorid". sys_resultset_close.rsd runs with the state store only when
        /// engine.C returns a script for it.
        /// </summary>
        private void CloseResultSet() {
            LCd<string> tokens = null;
            for (int i = 0; i < pages.Length; i++) {
                dQ page = pages[i];
                if (page.G == 1) {
                    if (tokens == null) {
                        tokens = new LCd<string>();
                    }
                    tokens.Add(pages[i].Y);
                }
            }
            Oky inputs = new Oky();
            if (tokens != null) {
                inputs.T(("pagetoken"), tokens);
            }
            LCd<string> iterators = LFI.rc(base.y);
            if (iterators != null) {
                inputs.T(("iteratorid"), iterators);
            }
            Pg closeCall = new Pg(null, k, null, 0, "sys_resultset_close.rsd", -1, (zP) 0, inputs);
            Pt engine = D.v();
            PL script = engine.C((string) closeCall.P());
            if (script != null) {
                OOg call = engine.Op(closeCall, null);
                call.rO(("statestore"), base.h.qe("statestore"));
                engine.OX(call, script);
            }
        }

        /// <summary>
        /// Enqueues under bsa and calls OCI.Q on the same object, which FetchLoop waits on.
        /// </summary>
        protected internal void d(string token) {
            lock (bsa) {
                this.brx.Enqueue(token);
                OCI.Q(this.bsa);
            }
        }

        protected internal void C(string[] tokens) {
            lock (bsa) {
                foreach (var token in tokens) {
                    this.brx.Enqueue(token);
                }
                OCI.Q(this.bsa);
            }
        }

        /// <summary>
        /// The state store's token list is read on each call and all of its tokens are queued
        /// through C.
        /// </summary>
        protected internal void d() {
            if (base.h.qe("statestore") != null) {
                LOk stateStore = ((LOk) base.h.qe("statestore"));
                LIU tokenList = (LIU) stateStore.Ky("tokenlist");
                if (tokenList != null) {
                    string[] tokens = tokenList.F();
                    C(tokens);
                }
            }
        }

        /// <summary>
        /// Called from dQ.OI when a response arrives. After the AO checks, an empty token or a
        /// stopped pager is ignored. A token equal to lastToken or to this slot's own P is not
        /// queued again. A new token is stored in page.P, so rp can return it, and then queued.
        /// </summary>
        protected internal void v(dQ page, OOz response) {
            if (AO.v(base.b) || AO.U(base.b)) {
                return;
            }

            string token = response.rr("rows@next", false);
            if (jd.tP(token) || this.stopped) {
                return;
            }

            if (jd.tP(lastToken) || !lastToken.Equals(token)) {
                if (page.P != null && page.P.Equals(token)) {
                    return;
                }

                page.P = token;
                this.lastToken = token;
                this.d(token);
            }
        }

        private void RemoveInFlight(string token) {
            lock (bsa) {
                this.y.Remove(token);
            }
        }

        /// <summary>
        /// Dequeuing and adding to y happen under the same lock that rH uses. A token is therefore
        /// always in one of the two collections, and rH cannot see both empty while a fetch is
        /// still pending.
        /// </summary>
        private string TakeNextToken() {
            string token = null;
            lock (this.bsa) {
                if (brx.Count > 0) {
                    token = brx.Dequeue();
                    this.y.AddFirst(token);
                }
            }
            string result = token;
            return result;
        }

        /// <summary>
        /// lock(pages) assigns slots one at a time. A permit is awaited in 200 ms slices while
        /// checking stopped. The code then waits while the target slot is in state 1, meaning it
        /// has not been read yet. G is set to 1 only after the call is assigned to E, so rH and Kz
        /// never see state 1 without a request.
        /// </summary>
        private void FetchPage(string token) {
            if (jd.tP(token)) {
                return;
            }
            bool acquired = false;
            try {
                lock (pages) {
                    int next = Interlocked.Increment(ref this.fetchIndex);
                    dQ page = pages[next % pages.Length];
                    while (!fetchSlots.WaitOne(200)) {
                        if (this.stopped) {
                            return;
                        }
                    }
                    acquired = true;
                    while (page.G == 1) {
                        if (this.stopped) {
                            // The permit was already acquired here, so it is returned before
                            // giving up.
                            fetchSlots.Release(1);
                            return;
                        }
                        lock (page) {
                            OCI.v((object)(page), 20);
                        }
                    }

                    lock (page) {
                        brs = OkX.Y();
                        Oky request = LIk.a(base.Q);
                        request.T(("rows@next"), token);
                        page.P = null;
                        page.Y = token;
                        page.a = OkX.Y();
                        page.b = Un.v.T(LIt.n + ".paging.nextpage");
                        page.b.a(("page.threadindex"), ("" + page.t));
                        page.b.d();
                        Lgj call = D.g(base.h, brr, k, request, (LIC)page);
                        page.h = (new LFg(base.y, call));
                        page.h.jD();
                        page.b.m();
                        page.E = (call);
                        page.G = (1);
                    }
                }
            } catch (System.Exception error) {
                LogError(error);
                // The permit is returned only if this call took it. The error is then rethrown,
                // which ends FetchLoop.
                if (acquired) {
                    fetchSlots.Release(1);
                }
                throw new kR(
                    ""
                    , OCW.F(error)
                    , error);
            }
        }

        private void LogError(System.Exception error) {
            base.y.LX().pL(0, FR.b, error);
        }

        private void CompletePage(dQ page) {
            // Adds this page's row count to base.P and records it on the span before x is called.
            int count = page.g == null ? 0 : page.g.jD();
            base.P += count;
            page.b.a(("page.size"), "" + count);
            page.b.x();
            if (jd.tP(page.P) && M > 0) {
                LogPage(base.y, page);
            } else {
                LogPage(base.y, page);
            }
        }

        private static void LogPage(nX connection, dQ page) {
            int count = page.g == null ? 0 : page.g.jD();
            OFj message = new OFj();
            // Duration is page.l - page.a: a is set when the request starts and l when dQ.rL
            // receives state 3.
            message.WW(Pj.n("Page successful: {0} results ({1} ms)", count, (page.l - page.a)));
            if (page.P != null) {
                Cq masker = new Cq();
                // The next token is masked through Cq before it is written to the log.
                string maskedToken = masker.m(page.P, ("key_value"), Cq.R);
                message.WW((" ")).WW(Pj.n("NextPage: [{0}]", maskedToken));
            }

            connection.pL(2, FR.x, message.ToString());
        }

        /// <summary>
        /// Waits under bsa until a token is queued or stopped is set, then, in serial mode, until
        /// fetchSignal is raised, which is cleared before fetching. stopped is checked again
        /// outside the lock before each fetch.
        /// </summary>
        private void FetchLoop() {
            while (true) {
                try {
                    lock (this.bsa) {
                        while (!this.stopped && this.brx.Count == 0) {
                            OCI.v((object)(this.bsa), 200);
                        }

                        if (serialMode) {
                            while (!this.stopped && fetchSignal == 0) {
                                OCI.v(bsa, 200);
                            }
                            Interlocked.Exchange(ref fetchSignal, 0);
                        }
                    }
                    if (this.stopped) {
                        return;
                    }
                    FetchPage(this.TakeNextToken());
                } catch (System.Exception error) {
                    // Any fetch error ends the background loop for good. The reader then gets the
                    // error.
                    fetchError = error;
                    stopped = true;
                    LogError(error);
                }
            }
        }

        /// <summary>
        /// Per-slot state shared between LIF's fetcher and reader threads, using these fields: G is
        /// 0, 1 or 2 as set by LIF; E and h hold the request; g holds the rows read; P is the next
        /// token from the response; Y is the token the request was sent with; t is the slot index;
        /// a and l are start and end times.
        /// </summary>
        internal sealed class dQ : LIC, LIj {
            public Us b;
            private LIF owner;
            public int G = 0;
            public Lgj E = null;
            public LFg h = null;
            public LCd<OWV> g = new LCd<OWV>();
            public string P = null;
            public string Y = null;
            public int t = 0;
            public long a = 0;
            public long l = 0;

            public dQ(LIF pager) {
                this.owner = pager;
            }

            public void OI(OWF source, OOz response) {
                this.owner.v(this, response);
            }

            /// <summary>
            /// Only state 3 records the end time that LogPage uses for the page duration.
            /// </summary>
            public void rL(int state) {
                if (state == 3) {
                    l = OkX.Y();
                }
            }
        }
    }
}

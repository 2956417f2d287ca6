/*
 * LIH fetches pages one at a time on the caller's thread. jp sends the next queued token (or the
 * base request first) and caches the page in brv until rH clears it. It then queues the next token
 * from the last row and from the state store's token list. Kz passes any tokens still queued to
 * the result set close script.
 */
using System;

namespace dds240O {
    internal sealed class LIH : LIk, Lgq {
        private string nextToken;
        private string lastToken;
        private bool closed;

        public LIH(PU owner, nX connection, OOg operation, Oky inputs, me metadata, gOR table, object state, int flags) : base(owner, connection, operation, inputs, metadata, table, state, flags) {
            this.closed = false;
        }

        protected internal override LCd<OWV> jp() {
            // Returns the cached page, so repeated jp calls between rH calls do not fetch again.
            if (brv != null) {
                return brv;
            }

            string token = null;
            if (brx.Count > 0) {
                token = brx.Dequeue();
            }

            Oky request;
            if (!jd.tP(token)) {
                request = LIk.a(Q);
                request.T(("rows@next"), token);
                this.lastToken = token;
            }
            else {
                request = Q;
            }

            // A brs of zero marks the first page; the start time is taken and the row total P is
            // reset.
            if (brs == 0) {
                brs = OkX.Y();
                P = 0;
            }

            Us pageSpan = Un.v.T(LIt.n + ".paging.nextpage");
            try {
                pageSpan.d();
                Lgj call = D.o(h, brr, request);
                LIk.T(y, call);
                brv = call.KI();
                pageSpan.a(("page.size"), ("" + brv.jD()));
                P += brv.jD();
            } finally {
                if (pageSpan != null) {
                    ((System.IDisposable) pageSpan).Dispose();
                }
            }

            if (brv.jD() > 0) {
                OWV lastRow = brv.rc(brv.jD() - 1);
                token = lastRow.WH("rows@next");
                // Only the last row's token is queued, and only if it differs from the token just
                // sent.
                if (!jd.tP(token) && (jd.tP(this.lastToken) || !this.lastToken.Equals(token))) {
                    brx.Enqueue(token);
                }
            }

            // The state store's token list is appended after each page, after the page's own
            // token.
            if (h.qe("statestore") != null) {
                LOk stateStore = ((LOk) this.h.qe("statestore"));
                LIU tokenList = (LIU) stateStore.Ky("tokenlist");
                if (tokenList != null) {
                    string[] tokens = tokenList.F();
                    for (int i = 0; i < tokens.Length; i++) {
                        brx.Enqueue((tokens[i]));
                    }
                }
            }

            if (brx.Count > 0) {
                nextToken = brx.Peek();
            } else {
                nextToken = null;
            }

            // Page logging runs only when bry is set.
            if (bry) {
                g(nextToken, brv.jD());
            }

            brs = OkX.Y();
            return brv;
        }

        /// <summary>
        /// Returns the head of the queue after the last fetch, which is the token for the next
        /// page, not the one just used.
        /// </summary>
        public override string rp() {
            var token = nextToken;
            return token;
        }

        /// <summary>
        /// While tokens are queued it clears brv so the next jp fetches. The AO checks on b end
        /// paging early.
        /// </summary>
        public override bool rH() {
            if (AO.v(b) || AO.U(b)) {
                return false;
            }

            if (brx.Count > 0) {
                this.brv = null;
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// The queue is copied with ToArray, not drained. base.Kz runs in finally, but closed is
        /// set only if the whole call completes.
        /// </summary>
        public override void Kz() {
            if (closed == true) {
                return;
            }
            if (bry) {
                sL.U(y, this.k.B(), 0, P, base.M);
            }

            try {
                Oky inputs = new Oky();
                LCd<string> tokens = null;
                if (brx.Count > 0) {
                    // Only tokens still waiting in the queue are sent as "pagetoken"; with none,
                    // the close script runs without that input.
                    string[] array = this.brx.ToArray();
                    for (int i = 0; i < array.Length; i++) {
                        if (tokens == null) {
                            tokens = new LCd<string>();
                        }

                        tokens.Add(array[i]);
                    }
                }

                if (tokens != null) {
                    inputs.T(("pagetoken"), tokens);
                }

                Pg closeCall = new Pg(null, this.k, null, 0, "sys_resultset_close.rsd", -1, (zP) 0, inputs);
                Pt engine = D.v();
                PL script = engine.C((string) closeCall.P());
                if (script != null) {
                    OOg call = engine.Op(closeCall, null);
                    call.rO(("statestore"), h.qe("statestore"));
                    engine.OX(call, script);
                }
            }
            finally {
                base.Kz();
            }

            closed = true;
        }

        public override void tW(string token) {
            if (jd.tP(token)) {
                return;
            }
            // Consecutive repeats of the same token are dropped; lastToken is also set by jp when
            // a token is sent.
            if (jd.tP(lastToken) || !lastToken.Equals(token)) {
                this.brx.Enqueue(token);
                lastToken = token;
            }
        }

        internal void g(string token, int count) {
            sL.E(y, token, count, brs);
        }
    }
}

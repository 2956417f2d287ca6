/*
 * Reads pages one after another by continuation token. FetchBatch sends the next queued token as
 * rows@next and reads a page. It then queues the token found on the page's last row, plus any
 * drained from the state store's token list, and IsOpen reports more pages while tokens wait. Open
 * sends a close request naming the tokens still queued and then closes the base provider.
 */
using System;

namespace QueryEngine {
    internal sealed class SequentialPageProvider : PageProviderBase, IDataSetSource {
        private string nextToken;
        private string lastToken;
        private bool closed;

        public SequentialPageProvider(OperationBase a, ConnectionBase c, IDocumentNode d, ConnectionParams g, DbCommandRequest m, object o, int s) : base(a, c, d, g, m, o, s) {
            closed = false;
        }

        protected internal override Off<IEntry> FetchBatch() {

            // The page is cached until IsOpen clears it, so repeated calls without IsOpen return
            // the same page.
            if (this.ResultPages != null)
                return this.ResultPages;

            ConnectionParams a;
            var c = (string)null;

            if (pendingNames.Count > 0)
                c = pendingNames.Dequeue();

            // When the dequeued token passes this check, it is set as rows@next on options from
            // CloneOptions and becomes lastToken; otherwise the stored Options are used.
            if (!StringHelper.Ev(c)) {
                a = PageProviderBase.CloneOptions(this.Options);
                a.S((object)"rows@next", (object)c);
                this.lastToken = c;
            } else {
                a = this.Options;
            }

            // On the first fetch PageSize restarts at 0 and then sums rows over all pages; Open
            // passes it to ConnectionHelper.r.
            if (this.LastTick == 0L) {
                this.LastTick = Clock.F();
                this.PageSize = 0;
            }

            var d = this.Host.CreateReader(this.Registry, this.state, a);

            PageProviderBase.Validate(this.Resolver, d);
            this.ResultPages = d.GetFetched();
            this.PageSize += this.ResultPages.S();

            if (this.ResultPages.S() > 0) {
                var g = this.ResultPages.PQ(this.ResultPages.S() - 1);
                // The last row's rows@next is queued unless it matches lastToken, so a page
                // pointing at the token just used is not fetched again.
                c = g.hA("rows@next");

                if (!StringHelper.Ev(c) && (StringHelper.Ev(lastToken) || !this.lastToken.Equals(c)))
                    pendingNames.Enqueue(c);
            }

            if (Registry.hb("statestore") != null) {
                var o = (IEventRegistry)this.Registry.hb("statestore");
                var s = (PageTokenList)o.GetEvent("tokenlist");

                if (s != null) {
                    var u = s.TakeTokens();

                    for (var t = 0; t < u.Length; t++)
                        pendingNames.Enqueue(u[t]);
                }
            }

            if (pendingNames.Count > 0)
                this.nextToken = pendingNames.Peek();
            else
                this.nextToken = null;

            // c now holds the token from the last row when the page had rows, otherwise the token
            // used for the request.
            this.LogPage(c, this.ResultPages.S());
            this.LastTick = Clock.F();
            return this.ResultPages;
        }

        public override string GetSourceName() {
            string a = this.nextToken;
            return a;
        }

        public override bool IsOpen() {
            // Queued tokens are ignored in the page modes where yAv.j or yAv.e is true.
            if (yAv.j(this.pageMode) || yAv.e(this.pageMode)) {
                return false;
            } else if (pendingNames.Count > 0) {
                this.ResultPages = null;
                return true;
            }

            return false;
        }

        public override void Open() {
            ConnectionParams a;
            Off<string> c;

            // closed is set only when the close request completes without throwing; the base Open
            // runs in either case.
            if (this.closed)
                return;

            ConnectionHelper.r(Resolver, this.Source.M(), 0, this.PageSize, StartTime);

            try {
                a = new ConnectionParams();
                c = null;

                if (pendingNames.Count > 0) {
                    var d = pendingNames.ToArray();
                    for (var g = 0; g < d.Length; g++) {
                        if (c == null)
                            c = new Off<string>();

                        c.Add(d[g]);
                    }
                }

                if (c != null)
                    a.S((object)"pagetoken", (object)c);

                var m = yGq.G("sys_resultset_close.rsd", a);
                var o = Host.GetRequestFactory();
                var s = o.p((string)m.B());

                // The close request runs only when the factory's p finds something for its name.
                if (s != null) {
                    var t = o.d(m, (ybl)null);
                    t.NZ("statestore", Registry.hb("statestore"));
                    o.U(t, s);
                }
            } finally {
                base.Open();
            }

            this.closed = true;
        }

        public override void SetText(string a) {
            if (StringHelper.Ev(a))
                return;

            // A token equal to lastToken is dropped, so handing the same token twice queues it
            // once.
            if (StringHelper.Ev(this.lastToken) || !this.lastToken.Equals(a)) {
                pendingNames.Enqueue(a);
                this.lastToken = a;
            }
        }
        #region Private
        private void LogPage(string a, int c) {
            ConnectionHelper.V(Resolver, a, (long)c, this.LastTick);
        }
        #endregion
    }
}

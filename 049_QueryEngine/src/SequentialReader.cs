/*
 * Reads pages one at a time on the caller's thread. NextPage takes the next token from the ezj
 * queue, or uses the base parameters when none is queued, runs the request and keeps the page in
 * ezh. It then queues the rows@next token from the last row and any tokens drained from the
 * statestore list. HasMorePages answers from the queue and clears ezh so the next NextPage fetches
 * again. Close passes the remaining queued tokens to a sys_resultset_close.rsd request before
 * closing the base reader. With read-ahead on, which is the default, it also logs each page and
 * reports totals on Close.
 */
using System;
using System.Collections.Generic;

using dlj;
using dlx;

namespace QueryEngine
{
    // A serial page buffer.
    internal sealed class SequentialReader : PageReaderBase, ReaderBase
    {
        public SequentialReader(CredentialManagerBase credentials, DataConnection connection, RequestContext2 request, HeaderCollection parameters, ConnectionHandle handle, SessionContext session, object userState, int pageSize)
            : base(credentials, connection, request, parameters, handle, session, userState, pageSize)
        {
            this.closed        = false;
        }

        public void DisableReadAhead()
        {
            this.readAhead = false;
        }

        // Forwarded methods. ======================================================================

        protected internal override TypedList<ColumnSpec2> NextPage()
        {
            // A page already fetched since the last HasMorePages is returned again without a new
            // request.
            if (this.ezh != null)
                return this.ezh;

            string pagetoken = null;
            if (this.ezj.Count > 0)
                pagetoken = this.ezj.Dequeue();

            HeaderCollection pars;

            // With a token, the parameters are copied through q and rows@next is set. lastToken
            // records the token so the same one is not queued twice in a row.
            if (!StringUtil.yv(pagetoken))
            {
                pars = PageReaderBase.q(this.B);
                pars.C("rows@next", pagetoken);

                this.lastToken = pagetoken;
            }
            else
            {
                pars = this.B;
            }

            // On the first fetch C is set from Clock.O() and W is reset to 0. C is refreshed after
            // every page.
            if (this.C == 0)
            {
                this.C = Clock.O();
                this.W = 0;
            }

            IResultSource sm = JobScheduler.J(this.eze, this.ezf, pars);
            PageReaderBase.v(this.j, sm);

            this.ezh = sm.GetResults();
            // W accumulates row counts across all pages.
            this.W += this.ezh.CountItems();

            // Queue the next pagetoken from this page.
            if (this.ezh.CountItems() > 0)
            {
                // Only the last row's rows@next is read, and it is queued unless it fails yv or
                // equals lastToken. An empty page queues nothing, so iteration ends unless other
                // tokens are pending.
                ColumnSpec2 lastRow = this.ezh.GetAt(this.ezh.CountItems() - 1);
                pagetoken = lastRow.eo("rows@next");
                if (!StringUtil.yv(pagetoken) && (StringUtil.yv(this.lastToken) || !this.lastToken.Equals(pagetoken)))
                    this.ezj.Enqueue(pagetoken);
            }

            // Tokens saved in the shared statestore are appended after the page's own next token.
            if (this.eze.eG("statestore") != null)
            {
                StateStore gr  = this.eze.eG("statestore") as StateStore;
                TokenBuffer tokens = gr.sN("tokenlist") as TokenBuffer;

                if (tokens != null)
                {
                    string[] pts = tokens.TakeTokens();   // Clears token list.
                    int i;
                    for (i = 0; i < pts.Length; ++i)
                        this.ezj.Enqueue(pts[i]);
                }
            }

            // currentToken is the head of the queue, which is the token the next fetch will use,
            // and null once nothing is queued.
            if (this.ezj.Count > 0)
                this.currentToken = this.ezj.Peek();
            else
                this.currentToken = null;

            // LogPage uses C, which still holds the time recorded at the end of the previous
            // fetch, or the first fetch's start.
            if (this.readAhead)
                this.LogPage(this.currentToken, this.ezh.CountItems());

            this.C = Clock.O();
            return this.ezh;
        }

        public override string GetCurrentToken()
        {
            return this.currentToken;
        }

        public override bool HasMorePages()
        {
            // Stops when ezg passes either flag test or no token is queued. Otherwise ezh is
            // cleared so NextPage fetches with the queued token.
            if (ColumnFlagHelper.TestFlagTwo(this.ezg) || ColumnFlagHelper.TestFlagEight(this.ezg))
                return false;

            if (this.ezj.Count == 0)
                return false;

            this.ezh = null;

            return true;
        }

        public override void Close()
        {
            if (this.closed)
                return;

            // Totals are reported only with read-ahead on; BufferedReader turns it off and reports
            // its own.
            if (this.readAhead)
                ColumnBinder.R((IConnectionSettings) this.j, this.e.GetSession(), 0, (long) this.W, this.w);

            try
            {
                HeaderCollection par = new HeaderCollection();

                TypedList<string> tokens = null;
                if (this.ezj.Count > 0)
                {
                    // Each still-queued token is passed as a pagetoken value to the close request.
                    string[] pts = this.ezj.ToArray();

                    for (int i = 0; i < pts.Length; ++i)
                    {
                        if (tokens == null)
                            tokens = new TypedList<string>();

                        tokens.Add(pts[i]);
                    }
                }

                if (tokens != null)
                    par.C("pagetoken", tokens);

                // Close the state page iterators.
                CommandRequest op = new CommandRequest(null, this.e, null, 0, "sys_resultset_close.rsd", -1, AccessMode.None, par);
                DataSourceSession gr = JobScheduler.O();
                SourceLocation procDescriptor = (SourceLocation) gr.ResolveFile((string) op.GetQueryId());
                if (procDescriptor != null)
                {
                    RequestContext2 request = gr.Execute(op, null);
                    request.HI("statestore", this.eze.eG("statestore"));
                    gr.ApplySource(request, procDescriptor);
                }
            }
            finally
            {
                // base.Close runs even if the close request throws, but closed is set only after
                // the try block finishes without an exception.
                base.Close();
            }

            this.closed = true;
        }

        // ============================================================================== !Forwarded

        // Outgoing token.
        public override void SetPageToken(string pt)
        {
            // Tokens that fail yv are dropped, as is an immediate repeat of lastToken; an accepted
            // token becomes the new lastToken.
            if (StringUtil.yv(pt))
                return;

            // Same as last token.
            if (!StringUtil.yv(this.lastToken) && this.lastToken.Equals(pt))
                return;

            this.ezj.Enqueue(pt);

            this.lastToken = pt;
        }

        internal void LogPage(string token, int length)
        {
            ColumnBinder.E(this.j, token, (long) length, this.C);
        }

        // Members.
        private string      currentToken;
        private string      lastToken;
        private bool        closed;
        /// <summary>
        /// True until DisableReadAhead is called. It controls per-page logging in NextPage and the
        /// totals report in Close.
        /// </summary>
        private bool        readAhead       = true;
    }
}

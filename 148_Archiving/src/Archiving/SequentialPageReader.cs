/*
 * Fetches result pages one at a time on the calling thread, using the base class's queue of
 * continuation tokens. Each LoadRows call takes the next queued token (or none for the first
 * page), runs the request synchronously and caches the rows until FetchPage clears them. It then
 * queues the next-page token from the last row plus any tokens held in the state store. Close
 * reports the query end and passes unused tokens to a result-set close script.
 */
using System;
using System.Text;

namespace Archiving
{
    internal class SequentialPageReader : PageProviderBase, IPageProvider
    {
        private bool closed;

        /// <summary>
        /// Token at the head of the queue after the latest load, returned by GetToken for logging.
        /// </summary>
        private string nextToken;

        /// <summary>
        /// Most recently requested or accepted token; a token equal to it is not queued again,
        /// which stops a page from being refetched in a loop.
        /// </summary>
        private string lastToken;

        public SequentialPageReader(DataProviderBase provider, EvdeFenConnection connection, IConnectionContext context, ConnectionSettings settings, QueryRequest request, PlanOwner plan, object stateObject, int mode)
            : base(provider, connection, context, settings, request, plan, stateObject, mode)
        {
            closed = false;
        }

        protected internal override ItemList2<IConfigSource> LoadRows()
        {
            // Repeated calls return the same page until FetchPage clears resultRows.
            if (this.resultRows != null)
            {
                return this.resultRows;
            }
            string token = null;
            if (base.pendingTokens.Count > 0)
            {
                token = base.pendingTokens.Dequeue();
            }
            ConnectionSettings settings;
            if (!StringUtil.IsBlank(token))
            {
                settings = PageProviderBase.CloneParameters(this.parameters);
                settings.Set("rows@next", token);
                this.lastToken = token;
            }
            else
            {
                // Without a token the request uses the original parameters, which fetches the
                // first page; token requests work on a copy so the shared parameters never carry
                // rows@next.
                settings = this.parameters;
            }
            // Zero marks the first load: timing and the row counter tokenIndex start here.
            if (this.lastPageTicks == 0L)
            {
                this.lastPageTicks = Clock.CurrentMillis();
                this.tokenIndex = 0;
            }
            MetadataStatement span = ServiceRegistry.Current.CreateSpan(ProductInfo.Prefix + ".paging.nextpage");
            try
            {
                span.Start();
                IRequestContext call = this.factory.CreateCall(this.registry, this.state, settings);
                PageProviderBase.Execute(this.connection, call);
                this.resultRows = call.WaitForResult();
                span.SetTag("page.size", String.Concat((object)this.resultRows.GetLength()));
                this.tokenIndex += this.resultRows.GetLength();
            }
            finally
            {
                if (span != null)
                {
                    ((System.IDisposable)span).Dispose();
                }
            }
            if (this.resultRows.GetLength() > 0)
            {
                IConfigSource lastRow = this.resultRows.GetItem(this.resultRows.GetLength() - 1);
                // Only the last row's rows@next is read. Example: after requesting with token "A",
                // a last row carrying "A" is ignored, while "B" is queued.
                token = lastRow.GetString("rows@next");
                if (!StringUtil.IsBlank(token))
                {
                    if (StringUtil.IsBlank(this.lastToken) || !this.lastToken.Equals(token))
                    {
                        base.pendingTokens.Enqueue(token);
                    }
                }
            }
            // Tokens from the state store's token list are queued every time a page loads, without
            // the duplicate check applied above.
            if (this.registry.GetValue("statestore") != null)
            {
                CacheBase store = (CacheBase)this.registry.GetValue("statestore");
                TokenList tokenList = (TokenList)(object)store.Get("tokenlist");
                if (tokenList != null)
                {
                    string[] tokens = tokenList.GetTokens();
                    for (int index = 0; index < tokens.Length; index++)
                    {
                        string storedToken = tokens[index];
                        base.pendingTokens.Enqueue(storedToken);
                    }
                }
            }
            if (base.pendingTokens.Count > 0)
            {
                this.nextToken = base.pendingTokens.Peek();
            }
            else
            {
                this.nextToken = null;
            }
            // LogPage runs before lastPageTicks is refreshed, so the reported time spans from the
            // previous page (or the first load) to now.
            if (this.isOpen)
            {
                this.LogPage(this.nextToken, this.resultRows.GetLength());
            }
            this.lastPageTicks = Clock.CurrentMillis();
            return this.resultRows;
        }

        public override string GetToken()
        {
            string token = this.nextToken;
            return token;
        }

        public override bool FetchPage()
        {
            if (ArgumentChecks.IsCancelled(pageMode) || ArgumentChecks.IsTimedOut(pageMode))
            {
                return false;
            }
            // True only when a token is queued; clearing resultRows makes the next LoadRows issue
            // a new request instead of returning the cached page.
            if (base.pendingTokens.Count > 0)
            {
                base.resultRows = null;
                return true;
            }
            return false;
        }

        public override void Close()
        {
            if (this.closed)
            {
                return;
            }
            if (this.isOpen)
            {
                ConnectionFactory3.ReportQueryEnd(this.connection, this.source.GetStatement(), 0, this.tokenIndex, this.startTicks, this.pageCursor);
            }
            try
            {
                ConnectionSettings settings = new ConnectionSettings();
                ItemList2<string> remainingTokens = null;
                // Queued tokens that were never fetched are passed to the close script under
                // "pagetoken".
                if (base.pendingTokens.Count > 0)
                {
                    string[] tokens = base.pendingTokens.ToArray();
                    for (int index = 0; index < tokens.Length; index++)
                    {
                        string token = tokens[index];
                        if (remainingTokens == null)
                        {
                            remainingTokens = new ItemList2<string>();
                        }
                        remainingTokens.Add(token);
                    }
                }
                if (remainingTokens != null)
                {
                    settings.Set("pagetoken", remainingTokens);
                }
                PlanBuilder plan = new PlanBuilder(null, this.source, null, 0, "sys_resultset_close.rsd", -1, AuthRequestMode.None, settings);
                MetadataStore store = this.factory.GetMetadataStore();
                RequestInfo2 script = store.FindScript((string)plan.GetScriptName());
                if (script != null)
                {
                    IConnectionContext closeContext = store.CreateContext(plan, (BatchCollector)null);
                    closeContext.SetValue("statestore", this.registry.GetValue("statestore"));
                    store.Execute(closeContext, script);
                }
            }
            finally
            {
                base.Close();
            }
            // closed is set only when the close script and base.Close finish without throwing.
            this.closed = true;
        }

        public override void SetNextToken(string token)
        {
            if (StringUtil.IsBlank(token))
            {
                return;
            }
            if (!StringUtil.IsBlank(this.lastToken) && this.lastToken.Equals(token))
            {
                return;
            }
            base.pendingTokens.Enqueue(token);
            this.lastToken = token;
        }

        /// <summary>
        /// Elapsed time is measured from lastPageTicks, the end of the previous load.
        /// </summary>
        internal void LogPage(string token, int rowCount)
        {
            ConnectionFactory3.ReportPage(this.connection, token, (long)rowCount, this.lastPageTicks);
        }
    }
}

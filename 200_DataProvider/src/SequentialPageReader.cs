/*
 * Reads a paged query one page at a time on the caller's thread. FetchBatch requests a page with
 * the first queued continuation token as rows@next, or with the base parameters when none is
 * queued. It caches the rows until WaitForNextRows clears them. Tokens come from the last row's
 * rows@next value, from the state store's token list and from SetCommandText, and all wait in
 * PendingNames. Close sends any still-queued tokens to the result-set close script.
 */
namespace DataProvider {
    using System;

    internal sealed class SequentialPageReader : PageProviderBase, IQueryState {
        private string nextToken;
        private string lastToken;
        private bool closed;

        public SequentialPageReader(RsbContextBase context, ConnectionContext connection, RequestContext request, CookieJar parameters, EvdeFenStatement statement, NamedItem item, object source, int mode) : base(context, connection, request, parameters, statement, item, source, mode) {
            closed = false;
        }

        protected internal override RecordList2<AttributeCollection2> FetchBatch() {
            // Repeated calls return the same cached page until WaitForNextRows clears CachedRows.
            if (CachedRows != null) {
                return CachedRows;
            }
            string token = null;
            if (PendingNames.Count > 0) {
                token = PendingNames.Dequeue();
            }
            CookieJar requestParameters;
            // With a token, the parameters are copied before rows@next is set, so the shared
            // Parameters stay unchanged. Without one, the first page uses them as they are.
            if (! StringUtil.vO(token)) {
                requestParameters = PageProviderBase.CopyParameters(Parameters);
                requestParameters.U("rows@next", token);
                this.lastToken = token;
            } else {
                requestParameters = Parameters;
            }
            // Timestamp 0 marks the first fetch. It starts the timing and resets MaxRows, which
            // then totals rows over all pages.
            if (Timestamp == 0L) {
                Timestamp = Clock.r();
                MaxRows = 0;
            }
            ActivityLogger activity = WorkerFactory.Instance.CreateLogger(S3Constants.S3ProviderName + ".paging.nextpage");
            try {
                activity.Open();
                IEntryLoader loader = Connection.CreateReader(StateStore, Owner, requestParameters);
                PageProviderBase.ValidateResults(Logger, loader);
                CachedRows = loader.ExecuteQueryWithRetry();
                activity.Record("page.size", "" + CachedRows.Length());
                MaxRows += CachedRows.Length();
            } finally {
                if (activity != null) {
                    ((IDisposable)activity).Dispose();
                }
            }
            if (CachedRows.Length() > 0) {
                var lastRow = CachedRows.GetAt(CachedRows.Length() - 1);
                token = lastRow.Lf("rows@next");
                // The last row's rows@next is queued only when it differs from the token just
                // requested, so a page that repeats its own token does not loop.
                if (! StringUtil.vO(token) && (StringUtil.vO(this.lastToken) || (!this.lastToken.Equals(token)))) {
                    PendingNames.Enqueue(token);
                }
            }
            if (StateStore.Lk("statestore") != null) {
                var entry = (ICacheEntry)StateStore.Lk("statestore");
                var queue = (PendingMessageQueue)entry.Fetch("tokenlist");
                if (queue != null) {
                    var tokens = queue.DrainMessages();
                    // Tokens drained from the state store are queued after the one from the rows,
                    // in the order they are stored.
                    for (int index = 0; index < tokens.Length; index++) {
                        PendingNames.Enqueue(tokens[index]);
                    }
                }
            }
            // nextToken is the head of the queue, read without removing it; GetToken returns it.
            if (PendingNames.Count > 0) {
                nextToken = PendingNames.Peek();
            } else {
                nextToken = null;
            }
            if (IsActive) {
                ReportPageSize(nextToken, CachedRows.Length());
            }
            Timestamp = Clock.r();
            return CachedRows;
        }

        public override string GetToken() {
            string token = nextToken;
            return token;
        }

        public override bool WaitForNextRows() {
            // When SchemaFlags.U or SchemaFlags.r is true for Mode, there are no further rows.
            if (SchemaFlags.U(Mode) || SchemaFlags.r(Mode)) {
                return false;
            }
            if (PendingNames.Count > 0) {
                CachedRows = null;
                return true;
            }
            return false;
        }

        public override void Close() {
            if (closed) {
                return;
            }
            if (IsActive) {
                ConnectionHelper.LogQueryEnd(Logger, Statement.GetTarget(), 0, MaxRows, CreatedTicks);
            }
            try {
                var closeParameters = new CookieJar();
                RecordList2<string> openTokens = null;
                // Tokens still queued belong to pages never fetched and are passed as pagetoken.
                // With none queued, the parameter is left out.
                if (PendingNames.Count > 0) {
                    var tokens = PendingNames.ToArray();
                    for (int index = 0; index < tokens.Length; index++) {
                        if (openTokens == null) {
                            openTokens = new RecordList2<string> { };
                        }
                        openTokens.Add(tokens[index]);
                    }
                }
                if (openTokens != null) {
                    closeParameters.U("pagetoken", openTokens);
                }
                ExecutionRequest request = new ExecutionRequest(null, Statement, null, 0, "sys_resultset_close.rsd", -1, (AccessMode)0, closeParameters);
                ScriptContext script = Connection.GetSchemaReader();
                ScriptLocation location = script.ResolveScript(request.GetState());
                if (location != null) {
                    RequestContext context = script.BuildCommand(request, null);
                    context.XD("statestore", this.StateStore.Lk("statestore"));
                    script.RunScript(context, location);
                }
            } finally {
                // base.Close runs even if the script fails. closed is set only when both return
                // normally, so a failed Close can run again.
                base.Close();
            }
            closed = true;
        }

        public override void SetCommandText(string token) {
            if (StringUtil.vO(token)) {
                return;
            }
            // A token equal to lastToken is dropped.
            if (StringUtil.vO(this.lastToken) || (!this.lastToken.Equals(token))) {
                PendingNames.Enqueue(token);
                this.lastToken = token;
            }
        }

        internal void ReportPageSize(string token, int count) {
            ConnectionHelper.LogPageResult(Logger, token, count, Timestamp);
        }
    }
}

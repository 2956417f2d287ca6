/*
 * Produces pages on a background worker thread and hands them to the caller through a PageBuffer.
 * FetchPage and TryAdvance start the worker on first use and then block on the buffer for up to
 * timeoutMs. The worker runs the command for the first page and then once per queued token. It
 * queues the "rows@next" value from each page's last row and any tokens from the context's
 * "statestore" entry, and marks the buffer done when it ends. Worker errors are kept in
 * workerError or pendingError and rethrown to the caller only when the buffer yields nothing.
 * RequestStream and TryDeliverStreamedPage push a SyncOperation's outputs into the same buffer.
 */
using System;
using System.Threading;

using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class StreamingPageSource : PageProviderBase, IStreamingPage
    {
        private bool needsFirstPage;
        private int timeoutMs;
        private string lastQueuedToken;
        private PageBuffer pageBuffer;
        private volatile System.Exception workerError;
        private volatile SyncOperation streamOperation;
        private volatile bool streamRequested;
        private string currentToken = null;
        private Thread workerThread = null;


        public StreamingPageSource(MetadataProviderBase command, DataConnection connection, IFileSystemView context, ColumnEncodings resultProps, ISqlContext ops, IOptions result, object connobj, int format)
          : base(command, connection, context, resultProps, ops, result, connobj, format)
        {
            // Buffer size comes from connection property 109, default 5 pages; PageBuffer replaces
            // a non-positive value with 500.
            this.pageBuffer = new PageBuffer(connection.GetIntProperty((ConnectionFlag) 109, 5), connection);
            // Seconds to milliseconds: the default 60 gives 60000. A result of 0 lets PageBuffer
            // wait with no deadline.
            this.timeoutMs = this.settings.GetTimeoutOr(60) * 1000;
            // Makes the worker run one fetch even before any token is queued.
            this.needsFirstPage = true;
        }


        protected internal override ValueList<IStringList> FetchPage()
        {
            this.EnsureWorkerStarted();
            ValueList<IStringList> page = this.pageBuffer.TakePage(this.timeoutMs);
            // A null page means the buffer was drained after the worker finished or was cancelled.
            // A stored worker error is rethrown then; otherwise an empty page is returned. Errors
            // deferred into pendingError do not surface here.
            if (page == null && this.workerError != null)
                throw this.workerError;
            return page ?? new ValueList<IStringList>();
        }


        public override bool TryAdvance()
        {
            // Flag two and flag eight modes never read past the first page.
            if (FlagTests.HasFlagTwo(this.fetchMode) || FlagTests.HasFlagEight(this.fetchMode))
                return false;
            this.EnsureWorkerStarted();
            if (this.pageBuffer.TryWaitForPage(this.timeoutMs))
            {
                // Clearing the cache makes the next GetRows call fetch instead of returning the
                // previous page.
                this.bufferedRows = null;
                return true;
            }
            if (this.workerError != null)
                throw this.workerError;
            return false;
        }


        public override string GetNextToken()
        {
            string local = this.currentToken;
            return local;
        }


        public override void EnqueueToken(string value)
        {
            // Values that StringUtil.uu accepts are ignored, as is a repeat of the last queued
            // token. "A","A","B" queues A then B, while "A","B","A" queues all three.
            if (StringUtil.uu(value))
                return;
            if (!StringUtil.uu(this.lastQueuedToken) && this.lastQueuedToken.Equals(value))
                return;
            pendingTokens.Enqueue(value);
            this.lastQueuedToken = value;
        }


        public override void ReleaseResources()
        {
            try
            {
                // Interrupt comes first so a worker blocked in a Monitor.Wait inside the buffer
                // gets ThreadInterruptedException. Cancel then drops queued pages and makes
                // further adds fail.
                if (this.workerThread != null)
                    this.workerThread.Interrupt();
                this.pageBuffer.Cancel();
                // The worker is joined only after RequestStream has been accepted for the current
                // request.
                if (this.streamRequested)
                    this.WaitForWorker();
            }
            finally
            {
                base.ReleaseResources();
            }
        }


        private void WaitForWorker()
        {
            if (this.workerThread == null)
                return;
            // Waits at most timeoutMs, or 60000 when that is not positive. Join returns after the
            // limit even if the worker is still running; as a background thread, the worker does
            // not keep the process alive.
            int num = this.timeoutMs > 0 ? this.timeoutMs : 60000;
            this.workerThread.Join(num);
        }


        private void EnsureWorkerStarted()
        {
            // One worker per instance: once it has exited, workerThread stays set, so later calls
            // only drain the buffer and then get empty pages.
            if (this.workerThread != null)
                return;
            this.workerThread = new Thread(new ThreadStart(this.RunWorker));
            this.workerThread.IsBackground = true;
            this.workerThread.Start();
        }


        private bool HasPendingTokens()
        {
            return pendingTokens.Count > 0;
        }


        private void FetchNextPage()
        {
            string str = null;
            if (pendingTokens.Count > 0)
                str = pendingTokens.Dequeue();
            ColumnEncodings requestParameters;
            // A token requests the following page through a copy of the parameters with
            // "rows@next" set. With no token, the shared parameters are used unchanged, as for the
            // first page.
            if (!StringUtil.uu(str))
            {
                requestParameters = PageProviderBase.CloneParameters(this.parameters);
                requestParameters.u("rows@next", str);
                this.currentToken = str;
            }
            else
            {
                requestParameters = this.parameters;
            }

            // Timing and the row count start at the first fetch.
            if (this.lastFetchTicks == 0L)
            {
                this.lastFetchTicks = ArrayUtil.h();
                this.rowsFetched = 0;
            }
            ValueList<IStringList> page = null;
            ICursorHandle local = Tracer.e.P(Constants2.r + ".paging.nextpage");
            try
            {
                local.k();
                // Recording the request resets streamRequested, so a stream request applies only
                // to the request made here.
                IRowProvider request = this.command.CreateQuery(this.context, this.stateKey, requestParameters);
                this.CaptureStreamOperation(request);
                // RunAndThrowOnError throws the first retry error before ExecuteForResultWithRetry
                // supplies the page rows.
                PageProviderBase.RunAndThrowOnError(this.connection, request);
                page = request.ExecuteForResultWithRetry();
                this.rowsFetched += page.lK();
                // The tag carries the running total, not this page's size.
                local.L("page.size", string.Concat((object) this.rowsFetched));
                if (page.lK() > 0)
                {
                    // Blocks while the buffer is full; after a stop it returns false and the page
                    // is not queued.
                    this.pageBuffer.TryAdd(page);
                    IStringList lastRow = page.RX(page.lK() - 1);
                    str = lastRow.Hg("rows@next");
                    // A token equal to currentToken is not queued again, so a page whose last row
                    // repeats the token used to fetch it ends the chain. For example, a page
                    // fetched with "t5" that ends with "t5" queues nothing.
                    if (!StringUtil.uu(str) && (StringUtil.uu(this.currentToken) || !this.currentToken.Equals(str)))
                        pendingTokens.Enqueue(str);
                }
            }
            finally
            {
                if (local != null)
                    ((IDisposable) local).Dispose();
            }


            // Tokens from a "tokenlist" entry in the state store are appended after every fetch.
            if (this.context.HV("statestore") != null)
            {
                IResultWriter store = (IResultWriter) this.context.HV("statestore");
                TokenList tokens = (TokenList) store.RQ("tokenlist");
                if (tokens != null)
                {
                    string[] strArray = tokens.j();
                    int index = 0;
                    while (index < strArray.Length)
                    {
                        pendingTokens.Enqueue(strArray[index]);
                        ++index;
                    }
                }
            }
            // lastQueuedToken becomes the head of the queue, which is the token for the next
            // fetch, or null when the queue is empty; EnqueueToken compares against it.
            this.lastQueuedToken = pendingTokens.Count <= 0 ? null : pendingTokens.Peek();
            // An empty page is not reported once a stream has been requested; pages delivered by
            // TryDeliverStreamedPage report their own progress.
            if (!(this.streamRequested && page.lK() == 0))
                this.ReportProgress(this.lastQueuedToken, page.lK());
            this.lastFetchTicks = ArrayUtil.h();
            this.needsFirstPage = false;
        }


        private void CaptureStreamOperation(IRowProvider socketres)
        {
            this.streamOperation = socketres is SyncOperation ? (SyncOperation) socketres : null;
            this.streamRequested = false;
        }


        /// <summary>
        /// Accepted only when the latest request was a SyncOperation.
        /// </summary>
        public bool RequestStream()
        {
            if (this.streamOperation == null)
                return false;
            this.streamRequested = true;
            return true;
        }


        /// <summary>
        /// Moves the SyncOperation's current outputs into the buffer, blocking while it is full.
        /// Returns false when there is nothing to deliver, and throws once the buffer has been
        /// stopped or cancelled.
        /// </summary>
        public bool TryDeliverStreamedPage()
        {
            if (!this.streamRequested || this.streamOperation == null)
                return false;
            ValueList<IStringList> page = this.streamOperation.GetOutputsOrEmpty();
            if (page.lK() == 0)
                return false;
            if (!this.pageBuffer.TryAdd(page))
                throw ExceptionFactory.r(new ErrorRecord((ErrorCode) 12, 0, "The query was closed before the next page of the streamed result set could be delivered."));
            this.rowsFetched += page.lK();
            this.ReportProgress(null, page.lK());
            this.lastFetchTicks = ArrayUtil.h();
            return true;
        }


        public void CancelWorker()
        {
            // RequestStop makes further adds fail but leaves queued pages for the consumer. The
            // consumer is released once the worker's finally calls MarkProducerDone.
            this.pageBuffer.RequestStop();
            if (this.workerThread == null)
                return;
            this.workerThread.Interrupt();
        }


        private void ReportProgress(string token, int rowcount)
        {
            DataTypeConverter.Va(this.connection, token, rowcount, this.lastFetchTicks);
        }


        private void RunWorker()
        {
            using (ExceptionScope scope = ExceptionScope.Begin())
            {
                try
                {
                    while (!scope.IsHandled())
                    {
                        // Exits once the first page has been fetched and no token is pending, or
                        // when the exception scope reports handled.
                        if (!this.needsFirstPage && !this.HasPendingTokens())
                            break;
                        this.FetchNextPage();
                    }
                }
                catch (Exception ex)
                {
                    // Same split as GetRows. Recognised errors with paging support go to
                    // pendingError, so FetchPage returns empty pages instead of throwing; other
                    // errors are rethrown by FetchPage or TryAdvance.
                    if (ExceptionFactory.fv(ex) != null && this.supportsPaging)
                        this.pendingError = ex;
                    else
                        this.workerError = ex;
                }
                finally
                {
                    // Runs on every exit, so a consumer blocked in TakePage or TryWaitForPage is
                    // released once the queue drains.
                    this.pageBuffer.MarkProducerDone();
                }

            }
        }
    }
}

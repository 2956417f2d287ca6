/*
 * Reads a paged query on a background thread and delivers rows through a PageQueue; FetchBatch and
 * WaitForNextRows both throw. StartReaderThread runs ReadLoop, which fetches the first page and
 * then one page per queued token. Each row's column values are written into the buffer in
 * columnNames order. Continuation tokens come from each page's last row, from the state store's
 * token list and from SetCommandText. An error ends the loop and is kept in LastError or
 * readerError, and the buffer's p call runs however the loop ends.
 */
namespace DataProvider {
    using System;
    using System.Threading;

    internal sealed class ThreadedPageReader : PageProviderBase {
        private static readonly string AffectRowsColumn = "AffectRows";
        public ThreadedPageReader(RsbContextBase context, ConnectionContext connection, RequestContext request, CookieJar parameters, EvdeFenStatement statement, NamedItem item, object source, int mode) : base(context, connection, request, parameters, statement, item, source, mode) {
            this.item = item;
            this.connection = connection;
            // Buffer capacity comes from option 102 with 15 as the default argument. The timeout
            // is the tk result times 1000, so 20 gives 20000, and 0 or a negative result gives -1.
            this.pageBuffer = new PageQueue(connection.GetIntSetting((ConnectionOption)102, 15), connection);
            this.timeoutMillis = StringUtil.tk(connection.GetConnectionOption("Timeout"), - 1) * 1000;
            this.timeoutMillis = timeoutMillis <= 0 ? -1 : this.timeoutMillis;
            this.firstFetch = true;
            // Column names and buffer sizing are fixed here, before any page is written, since
            // WriteRowsToBuffer indexes values by columnNames.
            InitializeBuffer();
        }

        public override bool WaitForNextRows() {
            throw new DetailedException("", ErrorFactory5.q("Feature is not supported."));
        }

        public PageQueue MarkInactive() {
            // Returns pageBuffer without changing any state.
            PageQueue buffer = pageBuffer;
            return buffer;
        }

        private PageQueue pageBuffer;
        private ConnectionContext connection;
        private NamedItem item;
        private string currentToken = null;
        private Thread readerThread = null;
        private System.Exception readerError;
        private bool firstFetch;
        private int timeoutMillis;
        private string nextToken;
        private string[] columnNames;

        public override string GetToken() {
            string token = currentToken;
            return token;
        }

        public override void SetCommandText(string token) {
            if (StringUtil.vO(token)) {
                return;
            }
            // A token equal to nextToken is dropped.
            if (StringUtil.vO(nextToken) || (!this.nextToken.Equals(token))) {
                PendingNames.Enqueue(token);
                this.nextToken = token;
            }
        }

        public override void Close() {
            try {
                // Interrupt is requested first; base.Close runs even if that step throws.
                if (readerThread != null) {
                    readerThread.Interrupt();
                }
            } finally {
                base.Close();
            }
        }

        public void StartReaderThread() {
            // Only the first call starts a thread; later calls do nothing.
            if (readerThread == null) {
                readerThread = new Thread(new ThreadStart(ReadLoop));
                readerThread.IsBackground = true;
                readerThread.Start();
            }
        }

        public System.Exception GetLastError2() {
            System.Exception error = readerError;
            return error;
        }

        protected internal override RecordList2<AttributeCollection2> FetchBatch() {
            throw new DetailedException("", ErrorFactory5.q("Feature is not supported."));
        }

        private bool HasPendingTokens() {
            if (PendingNames.Count > 0) {
                return true;
            }
            return false;
        }
        private void FetchNextPage() {
            string token = null;
            if (PendingNames.Count > 0) {
                token = PendingNames.Dequeue();
            }
            CookieJar requestParameters;
            // A copied parameter set carries rows@next, and currentToken remembers the token for
            // the repeat check below.
            if (!StringUtil.vO(token)) {
                requestParameters = PageProviderBase.CopyParameters(Parameters);
                requestParameters.U("rows@next", token);
                currentToken = token;
            } else {
                requestParameters = Parameters;
            }
            if (Timestamp == 0L) {
                Timestamp = Clock.r();
                MaxRows = 0;
            }
            RecordList2<AttributeCollection2> rows = null;
            ActivityLogger activity = WorkerFactory.Instance.CreateLogger(S3Constants.S3ProviderName + ".paging.nextpage");
            try {
                activity.Open();
                IEntryLoader loader = Connection.CreateReader(StateStore, Owner, requestParameters);
                PageProviderBase.ValidateResults(connection, loader);
                rows = loader.ExecuteQueryWithRetry();
                MaxRows += rows.Length();
                // page.size is recorded from MaxRows, the running total over all pages, not from
                // this page's count.
                activity.Record("page.size", "" + MaxRows);
                // Rows go into the buffer before the next token is read. An empty page writes
                // nothing and queues no token from its rows.
                if (rows.Length() > 0) {
                    WriteRowsToBuffer(pageBuffer, rows);
                    var lastRow = rows.GetAt(rows.Length() - 1);
                    token = lastRow.Lf("rows@next");
                    // The last row's token is queued only if it differs from the token just
                    // requested.
                    if (!StringUtil.vO(token) && (StringUtil.vO(currentToken) || (!currentToken.Equals(token)))) {
                        PendingNames.Enqueue(token);
                    }
                }
            } finally {
                if (activity != null) {
                    ((IDisposable)activity).Dispose();
                }
            }
            if (StateStore.Lk("statestore") != null) {
                var entry = (ICacheEntry)StateStore.Lk("statestore");
                var queue = (PendingMessageQueue)entry.Fetch("tokenlist");
                if (queue != null) {
                    var tokens = queue.DrainMessages();
                    for (int index = 0; index < tokens.Length; index++) {
                        PendingNames.Enqueue(tokens[index]);
                    }
                }
            }
            if (PendingNames.Count > 0) {
                nextToken = PendingNames.Peek();
            } else {
                nextToken = null;
            }
            // rows holds the loader's result here, because a failed load throws out of this method
            // before this point.
            ReportPageSize(nextToken, rows.Length());
            Timestamp = Clock.r();
            // After the first page, ReadLoop continues only while tokens are queued.
            firstFetch = false;
            return;
        }

        private void InitializeBuffer() {
            // For CommandKind.G the buffer gets one column per selected column; for any other kind
            // it gets the single AffectRows column.
            if (item.GetTarget().GetKind().Equals(CommandKind.G)) {
                columnNames = GetSelectColumns();
            } else {
                columnNames = new String[] {AffectRowsColumn};
            }
            string pageSizeText = connection.GetConnectionOption("PageSize");
            if (pageSizeText != null) {
                try {
                    // PageSize 100 with 4 columns gives RJ a size of 400. A PageSize that
                    // int.Parse rejects, or any failure in RJ, is ignored and leaves the buffer as
                    // constructed.
                    int pageSize = int.Parse(pageSizeText);
                    pageBuffer.RJ(pageSize * columnNames.Length, columnNames);
                } catch (Exception) {
                }
            }
            return;
        }

        private string[] GetSelectColumns() {
            var target = item.GetTarget();
            var columns = target.GetNode().o();
            string[] names = new string[columns.GetCount()];
            for (int index = 0; index < columns.GetCount(); index++) {
                names[index] = columns.GetAt(index);
            }
            return names;
        }

        private void WriteRowsToBuffer(PageQueue buffer, RecordList2<AttributeCollection2> rows) {
            IRowCursor cursor = buffer.XL();
            ItemEnumerator<AttributeCollection2> enumerator = rows.CreateEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    AttributeCollection2 row = enumerator.Current;
                    // Each row starts with cursor.Xy, followed by one Ra call per column index,
                    // passing null for a null value and ToString otherwise.
                    cursor.Xy();
                    for (int index = 0; index < columnNames.Length; index++) {
                        var value = row.Lf(columnNames[index]);
                        cursor.Ra(index, value == null ? null : value.ToString());
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // buffer.hk receives the cursor once, after every row of the page has been written.
            buffer.hk(cursor);
        }

        private void ReportPageSize(string token, int count) {
            ConnectionHelper.LogPageResult(connection, token, count, Timestamp);
        }

        private void ReadLoop() {
            try {
                while (true) {
                    // The first pass runs even with no token queued, and the loop ends at the
                    // first pass where firstFetch is false and the queue is empty. If page 1's
                    // last row carries token A, a second pass fetches A; if that page queues
                    // nothing, the loop ends.
                    if (firstFetch || HasPendingTokens()) {
                        FetchNextPage();
                    } else {
                        break;
                    }
                }
            } catch (Exception ex) {
                // When StringUtil.CU matches the error against HttpStatusException and
                // ThrowsKeyNotFound is off, the error is kept as LastError. Any other error goes
                // to readerError, which GetLastError2 returns.
                bool notFound = StringUtil.CU(ex, typeof(HttpStatusException));
                if (notFound && !connection.GetBoolValue("ThrowsKeyNotFound", false)) {
                    LastError = ex;
                } else {
                    readerError = ex;
                }
            } finally {
                // pageBuffer.p is called whether the loop ended normally or through an error.
                pageBuffer.p();
            }
        }
    }
}

/*
 * Fetches a query result page by page on one background thread and writes each page into a
 * PagePool for another object to read. StartWorker starts RunWorker, which calls FetchNextPage
 * once for the first page and then again while continuation tokens remain queued. Each fetch runs
 * the statement, with rows@next set to the dequeued token when there is one, and copies every row
 * into a pool job using the column names chosen in InitializeBuffer. Each fetch then queues the
 * next token found on the last row, plus any tokens left in the document's statestore. When the
 * loop ends, the pool is marked complete. Failures are either kept as SuppressedError or stored in
 * workerError for the reader to raise.
 */
namespace QueryEngine
{
    using System;
    using System.Data;
    using System.Threading;
    using EvdeFen.Raldebex.AmazonDynamoDB;

    /**
     * Simple provider buffers incoming rows into memory.
     */
    internal sealed class AsyncPageProvider : PageProviderBase
    {
        /// <summary>
        /// True until the first fetch finishes, so RunWorker fetches once even though no token is
        /// queued yet.
        /// </summary>
        private bool firstFetch;


        /// <summary>
        /// Head of PendingTokens after the last fetch; SetToken compares against it to drop
        /// repeats.
        /// </summary>
        private System.String peekToken;
        private System.String[] columnNames;

        private PagePool pool;


        private DataConnection dataConnection;
        private DbRequest dbRequest;

        /// <summary>
        /// Set by RunWorker for failures that are not suppressed and read through GetWorkerError
        /// after the pool stops giving pages.
        /// </summary>
        private System.Exception workerError;

        /// <summary>
        /// Token used for the most recent fetch; CurrentToken returns it, and FetchNextPage will
        /// not queue a next token equal to it.
        /// </summary>
        private System.String lastToken = null;
        private Thread worker = null;
        /// <summary>
        /// Single column name used for statements other than Select.
        /// </summary>
        private static readonly System.String AffectRowsColumn = "AffectRows";

        private int timeoutMs;

        public AsyncPageProvider(DataProviderBase provider,
                     DataConnection connection,
                     IDocumentEditor document,
                     ConnectionContext3 parameters,
                     IResultCursor cursor,
                     DbRequest request,
                     Object tag,
                     int size) : base(provider,
                                          connection,
                                          document,
                                          parameters,
                                          cursor,
                                          request,
                                          tag,
                                          size)
        {
            dbRequest = request;
            dataConnection = connection;
            // Pool capacity comes from PageBufferSize, or 15 when that option is not set.
            pool = new PagePool(connection.GetOptionInt(ConnectionOption.PageBufferSize, 15), connection);
            // Seconds to milliseconds: "20" gives 20000, while 0, negative or unparsable values
            // end up as -1.
            timeoutMs = (StringUtil.ParseInt(connection.GetOptionString("Timeout"), -1) * 1000);
            timeoutMs = timeoutMs <= 0 ? -1 : timeoutMs;
            firstFetch = true;
            // Needs dbRequest and dataConnection, so it must come after they are assigned.
            InitializeBuffer();
        }

        /// <summary>
        /// The worker thread drives paging here, so callers can neither advance nor fetch pages
        /// directly.
        /// </summary>
        public override bool AdvancePage()
        {
            throw new CdcException("", ErrorFactory2.Format("Feature is not supported."));
        }

        public PagePool GetBuffer()
        {
            return pool;
        }

        public override System.String CurrentToken()
        {
            return lastToken;
        }

        /// <summary>
        /// Queues a token for the worker. Empty tokens and a token equal to peekToken are dropped,
        /// so SetToken("t1") called twice with no fetch in between queues "t1" once.
        /// </summary>
        public override void SetToken(String h)
        {
            if (StringUtil.IsNullOrEmpty(h))
            {
                // ignore fetching page for empty token, stop it
            }
            else if (!StringUtil.IsNullOrEmpty(peekToken) && peekToken.Equals(h))
            {
                // ignore fetching page for duplicated token
            }
            else
            {
                PendingTokens.Enqueue(h);
                peekToken = h;
            }
        }

        /// <summary>
        /// Interrupt only takes effect while the worker is blocked waiting, sleeping or joining;
        /// base.Close runs even if interrupting throws.
        /// </summary>
        public override void Close()
        {
            try
            {
                if (worker != null)
                {
                    worker.Interrupt();
                }
            }
            finally
            {
                base.Close();
            }
        }

        public void StartWorker()
        {
            // Later calls keep the first thread. It is a background thread, so it does not keep
            // the process alive.
            if (worker == null)
            {
                worker = new Thread(new ThreadStart(this.RunWorker));
                worker.IsBackground = true;
                worker.Start();
            }
        }

        /// <summary>
        /// Null until RunWorker stores a failure that was not suppressed.
        /// </summary>
        public System.Exception GetWorkerError()
        {
            return workerError;
        }

        protected internal override ItemList<IDocumentNode> FetchPage()
        {
            throw new CdcException("", ErrorFactory2.Format("Feature is not supported."));
        }

        private Boolean HasPendingTokens()
        {
            if (PendingTokens.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs one page of the query. A dequeued token is set as rows@next on a copy of
        /// Parameters, so the shared parameters stay unchanged. With no token, the statement runs
        /// on Parameters themselves, which gives the first page.
        /// </summary>
        private void FetchNextPage()
        {
            // Check for tokens ahead.
            ConnectionContext3 cs;
            System.String next = null;
            if (PendingTokens.Count > 0)
            {
                next = PendingTokens.Dequeue();
            }
            if (!StringUtil.IsNullOrEmpty(next))
            {
                cs = PageProviderBase.CopyParameters(Parameters);
                cs.Set("rows@next", next);
                lastToken = next;
            }
            else
            {
                cs = Parameters;
            }

            // Timing and the row total are reset only when no page timing has started yet.
            if (PageStartTicks == 0L)
            {
                PageStartTicks = ByteCopy.GetTicks();
                TotalRows = 0;
            }

            IStatementExecutor @as = base.Provider.CreateExecutor(Document, Cursor, cs);
            PageProviderBase.PrepareExecutor(dataConnection, @as);

            ItemList<IDocumentNode> gs = @as.Query();
            // Rows are counted as the query returns them, before they are copied into the pool.
            TotalRows += gs.CountItems();
            if (gs.CountItems() > 0)
            {
                FillBuffer(this.pool, gs);
                // The continuation token is read from the last row. It is queued unless it is
                // empty or equal to lastToken, so a page fetched with "t7" that reports "t7" again
                // is not fetched again.
                IDocumentNode records = gs.GetAt(gs.CountItems() - 1);
                next = records.GetValue("rows@next");
                if (!(StringUtil.IsNullOrEmpty(next) ||
                        (!StringUtil.IsNullOrEmpty(lastToken) &&
                            lastToken.Equals(next))))
                {
                    PendingTokens.Enqueue(next);
                }
            }
            // If we have some tokens for previous parallel execution of the query, use these tokens.
            // For example, some database drivers support Parallel Scan( such as OracleNdp/dynamodb ),
            // each parallel scan has a different token.
            if (Document.GetProperty("statestore") != null)
            {
                IFileCache statestore = (IFileCache)Document.GetProperty("statestore");
                PageTokenList token = (PageTokenList)statestore.Fetch("tokenlist");
                if (token != null)
                {
                    // TakeTokens empties the stored list, so each stored token is queued only
                    // once.
                    String[] array = token.TakeTokens();
                    for (int indexer = 0; indexer < array.Length; indexer++)
                    {
                        PendingTokens.Enqueue(array[indexer]);
                    }
                }
            }

            // peekToken is left null when nothing is queued, and that null is the token written to
            // the page log.
            if (PendingTokens.Count > 0)
            {
                peekToken = PendingTokens.Peek();
            }
            else
            {
                peekToken = null;
            }

            LogPage(peekToken, gs.CountItems());
            // Timing restarts so the next page's log counts only that page.
            PageStartTicks = ByteCopy.GetTicks();
            // After this point the worker keeps looping only while tokens remain queued.
            firstFetch = false;
        }

        private void InitializeBuffer()
        {
            // Select statements buffer their own query columns; every other operation gets the
            // single AffectRows column.
            if (dbRequest.GetStatement().GetOperationType() == OperationType.Select)
            {
                columnNames = GetColumnNames();
            }
            else
            {
                columnNames = new System.String[] { AffectRowsColumn };
            }

            // The pool is initialised only when PageSize is set. Its capacity is rows times
            // columns: PageSize "100" with 4 columns gives 400. A value that does not parse is
            // ignored, and the pool keeps the state it was constructed with.
            System.String s = dataConnection.GetOptionString("PageSize");

            if (s != null)
            {
                try
                {
                    int p = int.Parse(s);

                    pool.Initialize(p * columnNames.Length, columnNames);
                }
                catch (Exception)
                {
                }
            }
        }

        private System.String[] GetColumnNames()
        {
            CommandParameter dso = dbRequest.GetStatement();
            NodeList<string> fields = dso.GetQuery().GetColumnNames();
            System.String[] r = new System.String[fields.GetCount()];
            for (int i = 0; i < fields.GetCount(); i++)
            {
                r[i] = fields.GetItem(i);
            }
            return r;
        }

        /// <summary>
        /// Writes every row of a query page into one pool job, one cell per entry of columnNames in
        /// that order. A missing value stays null and any other value is stored as its ToString
        /// text.
        /// </summary>
        private void FillBuffer(PagePool p,
                         ItemList<IDocumentNode> row)
        {
            IBatchWriter r = p.NextJob();
            ColumnEnumerator<IDocumentNode> enumerator = row.CreateEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    IDocumentNode record = enumerator.Current;
                    r.AddRow();
                    for (int j = 0; j < columnNames.Length; j++)
                    {
                        System.Object obj = record.GetValue(columnNames[j]);
                        r.SetCell(j, obj == null ? null : obj.ToString());
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            // The job goes back to the pool only after all rows are written.
            p.ReturnJob(r);
        }

        private void LogPage(System.String lastToken,
                         int records)
        {
            DbUtilities.LogPageResult(dataConnection,
                             lastToken,
                             records,
                             PageStartTicks);
        }

        /// <summary>
        /// Fetches the first page, then one page per queued token, and stops when none remain. A
        /// failure whose cause chain holds KeyNotFoundError is kept as SuppressedError unless
        /// ThrowsKeyNotFound is set. Every other failure goes to workerError.
        /// </summary>
        private void RunWorker()
        {
            try
            {
                while (true)
                {
                    if (firstFetch || HasPendingTokens())
                    {
                        FetchNextPage();
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                Boolean qq = StringUtil.HasCause(e, typeof(KeyNotFoundError));
                if (qq && !dataConnection.GetBoolOption("ThrowsKeyNotFound", false))
                {
                    SuppressedError = e;
                }
                else
                {
                    workerError = e;
                }
            }
            finally
            {
                // MarkComplete runs after both success and failure, so in every case the pool is
                // told that no more pages will follow.
                pool.MarkComplete();
            }
        }
    }
}

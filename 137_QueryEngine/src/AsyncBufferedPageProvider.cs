/*
 * Exposes pages of a query result that a background thread produces. The constructor builds an
 * AsyncPageProvider and keeps the PagePool that this provider fills. The first AdvancePage records
 * the start time and starts the provider's worker. Each AdvancePage call then takes the next
 * finished batch from the pool, adds its rows to the total and logs it. CurrentPage returns that
 * batch, while token, page result, row source and error lookups go straight to the provider. Close
 * logs the row count for the whole query, then clears the pool's queues and closes the provider.
 */
namespace QueryEngine
{
    using System;
    using System.Threading;
    using EvdeFen.Raldebex.AmazonDynamoDB;

    /**
     * Simple provider buffers incoming rows into memory.
     */
    internal sealed class AsyncBufferedPageProvider
    : IPageSource,
      IReadableRecord
    {
        /// <summary>
        /// Created in the constructor and closed by Close; its worker thread runs the queries and
        /// writes batches into the pool.
        /// </summary>
        private AsyncPageProvider provider;

        /// <summary>
        /// Same object the provider writes to, so the batches its worker fills are the ones
        /// WaitForPage hands back here.
        /// </summary>
        private PagePool pool;

        private IBatchInfo currentBatch;

        private DataConnection connection;
        private DbRequest request;

        private int timeoutMs;

        /// <summary>
        /// Stays zero until the first AdvancePage, which uses that zero to record the start and
        /// start the worker once.
        /// </summary>
        private Int64 startTicks;

        /// <summary>
        /// Sum of the row counts of every batch handed out, reported by Close.
        /// </summary>
        private Int64 totalRows;

        public AsyncBufferedPageProvider(DataProviderBase a,
                     DataConnection b,
                     IDocumentEditor d,
                     ConnectionContext3 e,
                     IResultCursor f,
                     DbRequest h,
                     System.Object i,
                     int k)
        {
            connection = b;
            provider = new AsyncPageProvider(a,
                            b,
                            d,
                            e,
                            f,
                            h,
                            i,
                            k);
            pool = provider.GetBuffer();
            request = h;

            // The Timeout option is in seconds and is multiplied by 1000: "30" gives 30000. "0", a
            // negative value or an unparsable one (parsed as -1, giving -1000) becomes -1, and so
            // does a missing option.
            System.String qt = b.GetOptionString("Timeout");
            if (!StringUtil.IsNullOrEmpty(qt))
            {
                timeoutMs = (StringUtil.ParseInt(qt, -1)) * 1000;
                if (timeoutMs <= 0)
                {
                    timeoutMs = -1;
                }
            }
            else
            {
                timeoutMs = -1;
            }
        }


        public void Close()
        {
            DbUtilities.LogQueryExecuted((ISessionContext)connection,
                             request.GetStatement(),
                             0,
                             totalRows,
                             startTicks);
            pool.ClearQueues();
            provider.Close();
        }

        public IBatchInfo CurrentPage()
        {
            return currentBatch;
        }

        public Boolean AdvancePage()
        {
            // Taken before the wait and passed to the page log as its timing value.
            Int64 ltime = ByteCopy.GetTicks();
            if (startTicks == 0)
            {
                startTicks = ltime;
                provider.StartWorker();
            }

            // When no batch comes back, an error stored by the worker is rethrown here as
            // CdcException so it is not lost on the background thread; otherwise false ends
            // paging.
            currentBatch = pool.WaitForPage(timeoutMs);

            if (currentBatch != null)
            {
                System.String lastToken = provider.CurrentToken();
                totalRows += currentBatch.GetRowCount();
                LogPage(lastToken,
                       currentBatch.GetRowCount(),
                       ltime);
            }
            else
            {
                System.Exception e = provider.GetWorkerError();
                if (e != null)
                {
                    throw new CdcException("AsyncBufferPageProvider", StringUtil.GetExceptionMessage(e), e);
                }
            }
            return currentBatch != null;
        }

        public System.String CurrentToken()
        {
            return provider.CurrentToken();
        }

        /// <summary>
        /// Rows are only available as batches through CurrentPage, so reading rows directly is
        /// rejected.
        /// </summary>
        public ItemList<IDocumentNode> ReadRows()
        {
            throw new CdcException("", ErrorFactory2.Format("Feature is not supported."));
        }

        public ItemList<IDocumentNode> GetPageResult()
        {
            return provider.GetPageResult();
        }

        public ColumnMetadataCollection GetRowSource()
        {
            return provider.GetRowSource();
        }

        public System.Exception GetError()
        {
            return provider.GetError();
        }

        private void LogPage(System.String lastToken,
                         int records,
                         Int64 timing)
        {
            DbUtilities.LogPageResult(connection,
                             lastToken,
                             records,
                             timing);
        }
    }
}

/*
 * Presents the pages of a SyncPageProvider as batches taken from a PagePool. The constructor
 * creates both, turns off the provider's own logging with EnableFetch and stores the pool on the
 * document under BufferName. The first AdvancePage reads with the initial parameters; each later
 * call first asks the provider to move on to its next queued token. Every AdvancePage then
 * triggers the provider's row read and waits for a batch from the pool, counting and logging it.
 * Close logs the query total, closes the provider and then clears the pool.
 */
namespace QueryEngine
{
    using System;

    using EvdeFen.Raldebex.AmazonDynamoDB;

    /**
     * Simple provider buffers incoming rows into memory.
     */
    internal sealed class QueryPageBufferProvider : IPageSource,
                                IReadableRecord
    {
        /// <summary>
        /// Document property key under which the pool is published.
        /// </summary>
        public readonly System.String BufferName = "QueryPageBuffer";

        /// <summary>
        /// True until the first AdvancePage, which must read the first page without moving the
        /// provider past it.
        /// </summary>
        private Boolean firstPage;

        private IPageBufferOwner pool;
        private SyncPageProvider provider;

        private int timeoutMs;

        private IBatchInfo currentBatch;


        private DataConnection connection;
        private DbRequest request;

        /// <summary>
        /// Taken at construction, so the log written by Close covers the whole life of the query.
        /// </summary>
        private Int64 startTicks;

        private Int64 totalRows;

        public QueryPageBufferProvider(DataProviderBase a,
                     DataConnection b,
                     IDocumentEditor d,
                     ConnectionContext3 e,
                     IResultCursor f,
                     DbRequest h,
                     System.Object k,
                     int n)
        {
            connection = b;
            provider = new SyncPageProvider(a,
                            b,
                            d,
                            e,
                            f,
                            h,
                            k,
                            n);
            // Pool capacity comes from PageBufferSize, or 15 when that option is not set.
            pool = new PagePool(b.GetOptionInt(ConnectionOption.PageBufferSize, 15), b);

            firstPage = true;
            // Page and query logging happen here, so the provider's own logs are turned off.
            provider.EnableFetch();
            request = h;
            startTicks = ByteCopy.GetTicks();

            // See if there is a timeout.
            System.String qt = b.GetOptionString("Timeout");
            // Seconds to milliseconds: "10" gives 10000, while 0, negative or unparsable values
            // become -1.
            if (!StringUtil.IsNullOrEmpty(qt))
            {
                timeoutMs = (StringUtil.ParseInt(qt, -1)) * 1000;
                if (timeoutMs <= 0)
                {
                    timeoutMs = -1;
                }
            }

            // Code that holds the document can reach the pool through this property.
            d.SetProperty(BufferName,
                     pool);
        }

        public IBatchInfo CurrentPage()
        {
            return currentBatch;
        }

        public void Close()
        {
            DbUtilities.LogQueryExecuted((ISessionContext)connection, request.GetStatement(), 0, totalRows, startTicks);
            provider.Close();
            pool.ClearQueues();
        }

        /// <summary>
        /// Returns false once the provider has no queued token, or when no batch comes back from
        /// the pool.
        /// </summary>
        public Boolean AdvancePage()
        {
            Boolean hRs;
            if (!firstPage)
            {
                hRs = provider.AdvancePage();
                if (!hRs)
                {
                    return false;
                }
            }
            firstPage = false;

            // Taken before reading and passed to the page log as its timing value.
            Int64 st = ByteCopy.GetTicks();
            // The rows this returns are not used; the batch handed out comes from the pool.
            provider.ReadRows();
            currentBatch = pool.WaitForPage(timeoutMs);
            if (currentBatch != null)
            {
                System.String lastToken = CurrentToken();
                totalRows += currentBatch.GetRowCount();
                LogPage(lastToken,
                       currentBatch.GetRowCount(),
                       st);
            }

            return (currentBatch != null);
        }

        public System.String CurrentToken()
        {
            return provider.CurrentToken();
        }

        public ItemList<IDocumentNode> ReadRows()
        {
            return provider.ReadRows();
        }

        public ItemList<IDocumentNode> GetPageResult()
        {
            return provider.GetPageResult();
        }

        public ColumnMetadataCollection GetRowSource()
        {
            return provider.GetRowSource();
        }

        /**
         * Get the exception if it exists.
         *
         *  @return The exception that occurred, otherwise null.
         */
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

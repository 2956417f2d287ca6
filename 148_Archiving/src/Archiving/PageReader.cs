/*
 * Serves query results page by page by driving a SequentialPageReader and taking finished pages
 * from a page buffer sized by the PageBufferSize setting (default 15) and published in the
 * connection context under "QueryPageBuffer". TryAdvance reads pages into the reader until the
 * buffer reports filled, then takes the next page with the configured timeout. CloseReader reports
 * the query end with the counted rows and releases the reader and buffer.
 */
using System;
using System.Threading;

namespace Archiving
{
    internal class PageReader : PageCursorBase, IPageProvider
    {
        private bool isFirstPage;
        private IPageBuffer pageBuffer;
        private SequentialPageReader pageReader;
        private int timeoutMillis;
        private BufferedPage currentPage;
        private EvdeFenConnection connection;
        private PlanOwner planOwner;
        private long queryStartTicks; // Query start time
        private long iteratedRows; // Iterated rows

        public PageReader(DataProviderBase provider, EvdeFenConnection connection, IConnectionContext context, ConnectionSettings parameters, QueryRequest request, PlanOwner planOwner, object state, int pageMode)
            : base()
        {
            this.connection = connection;
            this.pageReader = new SequentialPageReader(provider, connection, context, parameters, request, planOwner, state, pageMode);
            this.pageBuffer = new PageBuffer(connection.GetIntSettingOr(ContextKey.PageBufferSize, 15), connection);
            this.isFirstPage = true;
            this.pageReader.Cancel();
            this.planOwner = planOwner;
            queryStartTicks = Clock.CurrentMillis();
            string timeout = connection.GetStringSetting("Timeout");
            if (!StringUtil.IsBlank(timeout))
            {
                // Timeout is given in seconds: "20" becomes 20000 ms, while "0" or a negative
                // value becomes -1; a blank setting leaves the field at 0.
                this.timeoutMillis = StringUtil.ParseInt(timeout, -1) * 1000;
                if (this.timeoutMillis <= 0)
                {
                    this.timeoutMillis = -1;
                }
            }
            context.SetValue("QueryPageBuffer", pageBuffer);
        }

        public BufferedPage GetCurrentPage()
        {
            BufferedPage page = currentPage;
            return page;
        }

        public void CloseReader()
        {
            ConnectionFactory3.ReportQueryEnd(this.connection, planOwner.GetStatement(), 0, iteratedRows, queryStartTicks, this.pageReader.GetSession());
            this.pageReader.Close();
            this.pageBuffer.Release();
        }

        public bool TryAdvance()
        {
            long start = Clock.CurrentMillis();
            // The first pass reads rows without FetchPage because the reader's initial request is
            // the first page; later passes need FetchPage to report another page, or the advance
            // fails.
            while (!this.pageBuffer.IsFilled())
            {
                if (!(this.isFirstPage || this.pageReader.FetchPage()))
                {
                    return false;
                }
                this.isFirstPage = false;
                this.pageReader.ReadRows();
            }
            // A null page from the buffer ends the advance without changing the row count.
            this.currentPage = this.pageBuffer.Take(this.timeoutMillis);
            if (this.currentPage == null)
            {
                return false;
            }
            // iteratedRows accumulates across pages and is the row total reported by CloseReader.
            iteratedRows += this.currentPage.RowCount();
            LogPage(GetNextToken(), this.currentPage.RowCount(), start);
            return true;
        }

        public string GetNextToken()
        {
            string token = this.pageReader.GetToken();
            return token;
        }

        /// <summary>
        /// Calls ReadRows again on the reader, whereas GetPageRows returns the rows from LastRows.
        /// </summary>
        public ItemList2<IConfigSource> GetBatch()
        {
            ItemList2<IConfigSource> rows = this.pageReader.ReadRows();
            return rows;
        }

        public ItemList2<IConfigSource> GetPageRows()
        {
            ItemList2<IConfigSource> rows = this.pageReader.LastRows();
            return rows;
        }

        public ColumnCollection GetStatus()
        {
            ColumnCollection columns = this.pageReader.GetMetadata();
            return columns;
        }

        public System.Exception GetError()
        {
            System.Exception error = this.pageReader.GetError();
            return error;
        }

        private void LogPage(string token, int rowCount, long start)
        {
            ConnectionFactory3.ReportPage(this.connection, token, (long)rowCount, start);
        }
    }
}

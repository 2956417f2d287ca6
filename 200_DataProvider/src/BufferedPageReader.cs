/*
 * Wraps a SequentialPageReader and hands rows to the caller through a PageQueue, not straight from
 * the reader. WaitForNextRows drives the reader while pageQueue.XN() is true. It then takes the
 * next row set from the queue with the configured timeout and counts its rows for the closing log.
 * Token, status, error and page reads pass straight through to the wrapped reader. Close logs the
 * query end, then closes the reader and then the queue.
 */
namespace DataProvider {
    using System;
    
    internal sealed class BufferedPageReader : IQueryStateExtended, IQueryState {
        public BufferedPageReader(RsbContextBase context, ConnectionContext connection, RequestContext request, CookieJar parameters, EvdeFenStatement statement, NamedItem item, object source, int mode) {
            this.connection = connection;
            this.reader = new SequentialPageReader(context, connection, request, parameters, statement, item, source, mode);
            // The queue size comes from connection option 102, with 15 passed as the default
            // argument.
            this.pageQueue = new PageQueue(connection.GetIntSetting((ConnectionOption)102, 15), connection);
            this.firstFetch = true;
            reader.MarkInactive();
            this.item = item;
            this.startTicks = Clock.r();
            string timeoutText = connection.GetConnectionOption("Timeout");
            // When StringUtil.vO is true for the option text, the field keeps its initial -1.
            // Otherwise the tk result is scaled by 1000: 20 becomes 20000, and 0 or any negative
            // result is stored as -1.
            if (! StringUtil.vO(timeoutText)) {
                this.timeoutMillis = StringUtil.tk(timeoutText, - 1) * 1000;
                if (this.timeoutMillis <= 0) {
                    this.timeoutMillis = - 1;
                }
            }
            request.XD(BufferName, this.pageQueue);
        }

        private bool firstFetch;
        private ITransactionScope pageQueue;
        private SequentialPageReader reader;
        private int timeoutMillis = - 1;
        private IRowSet currentRows;
        private ConnectionContext connection;
        private NamedItem item;
        private long startTicks;
        private long rowCount;
        public readonly string BufferName = "QueryPageBuffer";
        
        public IRowSet GetCurrentRows() {
            IRowSet rows = this.currentRows;
            return rows;
        }

        public void Close() {
            ConnectionHelper.LogQueryEnd(connection, item.GetTarget(), 0, rowCount, startTicks);
            reader.Close();
            this.pageQueue.XO();
        }

        public bool WaitForNextRows() {
            long started = Clock.r();
            // The first pass reads a page without asking the reader for more rows. Later passes
            // stop with false as soon as the reader reports no next page. The rows ReadPage
            // returns are not kept here; what the caller gets comes from pageQueue.hL below.
            while (this.pageQueue.XN()) {
                if ((!firstFetch) && !this.reader.WaitForNextRows()) {
                    return false;
                }
                firstFetch = false;
                this.reader.ReadPage();
            }
            this.currentRows = this.pageQueue.hL(this.timeoutMillis);
            // A null from hL ends the read with false and leaves currentRows null.
            if (this.currentRows == null) {
                return false;
            }
            // rowCount totals every page, so Close can log the full row count of the query.
            this.rowCount += this.currentRows.XX();
            ReportPage(this.GetToken(), this.currentRows.XX(), started);
            return true;
        }

        public string GetToken() {
            string token = reader.GetToken();
            return token;
        }

        public RecordList2<AttributeCollection2> ReadPage() {
            RecordList2<AttributeCollection2> rows = reader.ReadPage();
            return rows;
        }

        public RecordList2<AttributeCollection2> PeekRows() {
            RecordList2<AttributeCollection2> rows = reader.PeekRows();
            return rows;
        }

        public ColumnInfoCollection GetStatus() {
            ColumnInfoCollection status = reader.GetStatus();
            return status;
        }

        public System.Exception GetLastError() {
            System.Exception error = reader.GetLastError();
            return error;
        }

        private void ReportPage(string token, int count, long started) {
            ConnectionHelper.LogPageResult(connection, token, count, started);
        }
    }
}

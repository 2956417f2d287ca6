/*
 * Wraps a SequentialReader with read-ahead turned off and serves pages from pageQueue, which is
 * registered on the request under BufferKey. Each HasMorePages call asks the inner reader for its
 * next page, then takes the current grid from pageQueue through sc, passing the timeout. The row
 * count of each grid is accumulated and logged. Close reports the total rows and start time, then
 * closes the inner reader and pageQueue. Token, statistics and error queries go straight to the
 * inner reader.
 */
using System;

namespace QueryEngine
{
    internal sealed class BufferedReader : ExtendedRowSource, ReaderBase
    {
        public BufferedReader(CredentialManagerBase credentials, DataConnection connection, RequestContext2 request, HeaderCollection parameters, ConnectionHandle handle, SessionContext session, object userState, int pageSize)
        {
            this.connection = connection;
            this.reader	= new SequentialReader(credentials, connection, request, parameters, handle, session, userState, pageSize);

            this.pageQueue 	= new FQe(connection.GV(SettingKey.PageBufferSize, 15), connection);	

            this.firstPage	= true;
            // Turning off read-ahead stops the inner reader from logging each page and from
            // reporting totals on Close; this class does both itself.
            this.reader.DisableReadAhead();
            this.sessionContext	= session;
            this.startTime	= Clock.O();

            // When StringUtil.yv(timeout) is false, the value is parsed with Qj (default -1) and
            // multiplied by 1000, and any result of 0 or less is stored as -1; e.g. a parse result
            // of 30 gives 30000. Otherwise timeoutMillis keeps its default of 0.
            string timeout = connection.Hb("Timeout");
            if (!StringUtil.yv(timeout))
            {
                this.timeoutMillis       = StringUtil.Qj(timeout, -1) * 1000;
                if (this.timeoutMillis <= 0)
                    this.timeoutMillis   = -1;
            }

            // BufferKey is an instance field initialiser, so it is already set when pageQueue is
            // published on the request here.
            request.HI(this.BufferKey, this.pageQueue);
        }

        public StringGrid GetCurrentBuffer()							{	return this.currentBuffer;	}

        public void Close()						
        {
            // Reports the accumulated rowCount and startTime before the inner reader and pageQueue
            // are closed.
            ColumnBinder.R((IConnectionSettings) this.connection, this.sessionContext.GetSession(), 0, this.rowCount, this.startTime);

            this.reader.Close();
            this.pageQueue.xG();
        }

        public bool HasMorePages()						
        {
            // The first call always goes on, so the first page is requested once. Later calls stop
            // when the inner reader has nothing more. The inner HasMorePages also clears its
            // cached page, so the following NextPage fetches anew.
            if (!this.firstPage && !this.reader.HasMorePages())
                return false;

            this.firstPage      = false;

            long started = Clock.O();

            this.reader.NextPage();
            // A null grid from pageQueue ends iteration, because the method then returns false.
            this.currentBuffer    = this.pageQueue.sc(this.timeoutMillis);

            if (this.currentBuffer != null)
            {
                string position = this.GetCurrentToken();

                this.rowCount	+= this.currentBuffer.Fe();
                this.LogPage(position, this.currentBuffer.Fe(), started);
            }

            return this.currentBuffer != null;
        }

        public string GetCurrentToken()						
        {
            return this.reader.GetCurrentToken();
        }

        public TypedList<ColumnSpec2> NextPage()						
        {
            return this.reader.NextPage();
        }

        public TypedList<ColumnSpec2> GetBufferedRows()						
        {
            return this.reader.GetBufferedRows();
        }

        public ColumnCollection2 GetStatistics()									
        {
            return this.reader.GetStatistics();
        }

        public System.Exception GetLastError()				
        {
            return this.reader.GetLastError();
        }

        private void LogPage(string position, int length, long time)
        {
            ColumnBinder.E(this.connection, position, (long) length, time);
        }

        // Members.
        public readonly string BufferKey = "QueryPageBuffer";
        private bool	firstPage;
        private FlM 	pageQueue;
        private SequentialReader 	reader;
        /// <summary>
        /// 0 when there is no Timeout setting, -1 when the parsed value was 0 or less, otherwise
        /// milliseconds.
        /// </summary>
        private int 	timeoutMillis;
        private StringGrid 	currentBuffer;
        private DataConnection 	connection;
        private SessionContext 			sessionContext;
        private long 	startTime;
        private long 	rowCount;
    }
}

/*
 * Reads the pages of a procedure run by a ProcedureCore, pulling each page from the core's page
 * pool and logging every fetch. HasRows drives the reading: its first call starts the core, and
 * each call takes the next record source, which Prepare then returns. Other queries are passed
 * straight to the core.
 */
using System;
using System.Data.Common;

namespace QueryRewriting
{
    internal class ProcedureReader : IPreparedStatement, IStatement
    {
        private ProcedureCore core;

        private PagePool pagePool;

        private IRecordSource records;

        private Connection connection;

        private ConnectionSource source;

        private int timeout;

        private long startTicks;

        private long rowCount;

        public ProcedureReader(ProviderBase2 provider, Connection connection, RequestContext context, PropertyMap parameters, CacheRequest request, ConnectionSource source, object state, int mode) : base()
        {
            this.connection = connection;
            this.core = new ProcedureCore(provider, connection, context, parameters, request, source, state, mode);
            this.pagePool = this.core.GetPagePool();
            this.source = source;
            // The Timeout setting is read as seconds and turned into milliseconds, so 30 gives
            // 30000. A missing or unparsable value (parsed as -1), zero or a negative value all
            // end as -1.
            this.timeout = StringUtil2.ParseInt(connection.GetSettingString("Timeout"), -1) * 1000;
            this.timeout = ((this.timeout <= 0) ? -1 : this.timeout);
        }

        public void Execute()
        {
            // The page pool is unwound before the core runs again.
            this.pagePool.Unwind();
            this.core.Execute();
        }

        public IRecordSource Prepare()
        {
            IRecordSource result = this.records;
            return result;
        }

        public bool HasRows()
        {
            // The same tick value marks the start on the first call and is passed to the fetch
            // log.
            long now = ArrayCopier.GetTicks();
            bool flag = this.startTicks == 0L;
            if (flag)
            {
                this.startTicks = now;
                this.core.Start();
            }

            // Waits up to the timeout for the next page; a null page means no more rows, and a
            // failure recorded by the core is rethrown in that case.
            this.records = this.pagePool.GetRecord(this.timeout);
            flag = this.records != null;
            if (flag)
            {
                string text = this.core.GetSql();
                // rowCount accumulates each page's GetMaxIndex.
                this.rowCount += (long) this.records.GetMaxIndex();
                this.ReportFetch(text, this.records.GetMaxIndex(), now);
            }
            else
            {
                System.Exception ex = this.core.GetFailure();
                flag = ex != null;
                if (flag)
                {
                    throw ex;
                }
            }

            bool result = this.records != null;
            return result;
        }

        public string GetSql()
        {
            string result = this.core.GetSql();
            return result;
        }

        public ResultList<ResultRow> GetParameters()
        {
            // Always throws; this reader offers no parameter rows.
            throw ExceptionConverter.WrapRecord(MessageFormatter2.Format("Feature is not supported.", new object[0]).ToErrorRecord());
        }

        public ResultList<ResultRow> GetResults()
        {
            ResultList<ResultRow> result = this.core.GetResults();
            return result;
        }

        public ColumnList2 GetReader()
        {
            ColumnList2 result = this.core.GetReader();
            return result;
        }

        public System.Exception GetError()
        {
            System.Exception result = this.core.GetError();
            return result;
        }

        private void ReportFetch(string sql, int count, long ticks)
        {
            ColumnMapRewriter.LogFetch(this.connection, sql, (long) count, ticks);
        }
    }
}

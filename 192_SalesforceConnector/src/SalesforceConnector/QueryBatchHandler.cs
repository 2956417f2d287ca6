/*
 * Picks the operation that serves a query call and hands it to the context. An existing job and
 * batch go to BatchResultsHandler, which resumes that job's results. Otherwise the query mode
 * picks BatchQueryExecutor for "sql" or ReportQueryJob for any other mode. GetQueryMode decides
 * the mode and throws when neither ids nor a query can be used.
 */
namespace SalesforceConnector
{
    /**
     * @class QueryBatchHandler
     * @description
     * Executes a SOQL or SQL query.
     * This stored procedure can be called multiple
     * times while fetching next set of records, using the existing job and batch.
     */
    internal partial class QueryBatchHandler : IOperation
    {
        public void Execute(IStatementContext context)
        {
            string query = context.Dx("query");
            string jobId = context.Dx("jobid");
            string batchId = context.Dx("batchid");
            QueryBatchHandler.QueryMode mode = this.GetQueryMode(context, jobId, batchId, query);
            bool skipErrors = DataUtils.Ar(context.Dx("skiperrors"), false);
            // skipErrors is read for every mode, but only the new-query path reads chunk size and
            // concurrency mode.
            bool h = !(mode == QueryBatchHandler.QueryMode.ExistingJob);
            int chunkSize;
            string concurrencyMode;
            if (!h)
            {
                context.Du(new BatchResultsHandler(jobId, batchId, skipErrors));
            }
            else
            {
                chunkSize = DataUtils.Ae(context.Dx("chunksize"), 30000);
                concurrencyMode = DataUtils.AL(context.Dx("concurrencymode"), "parallel");
                // The range is 0 to 250000 inclusive, so -1 or 250001 throws. 30000 is the default
                // value passed to Ae.
                h = chunkSize >= 0 && !(chunkSize > 250000);
                if (!h)
                {
                    throw ErrorMessageCatalog.CreateException("500", "ChunkSize should be an integer between 0 and 250,000.", new object[0]);
                }
                h = !(mode == QueryBatchHandler.QueryMode.Sql);
                if (!h)
                {
                    context.Du(new BatchQueryExecutor(query, concurrencyMode, chunkSize, skipErrors));
                }
                else
                {
                    // GetQueryMode yields only ExistingJob, Sql or Soql, so reaching this branch
                    // means Soql.
                    h = !(mode == QueryBatchHandler.QueryMode.Soql);
                    if (!h)
                    {
                        context.Du(new ReportQueryJob(query, concurrencyMode, chunkSize, skipErrors));
                    }
                }
            }
        }

        QueryBatchHandler.QueryMode GetQueryMode(IStatementContext context, string jobId, string batchId, string query)
        {
            QueryBatchHandler.QueryMode mode;
            // An existing job needs both ids to fail the sg test; one id alone falls through to
            // the query path.
            if (!(DataUtils.sg(batchId) || DataUtils.sg(jobId)))
            {
                mode = QueryBatchHandler.QueryMode.ExistingJob;
            }
            else
            {
                bool h = DataUtils.sg(query);
                if (!h)
                {
                    string queryMode = DataUtils.AL(context.Dx("querymode"), "soql");
                    // Only a mode that AM matches to "sql" selects Sql; any other value, including
                    // the "soql" default, selects Soql.
                    mode = DataUtils.AM(queryMode, "sql") ? QueryBatchHandler.QueryMode.Sql : QueryBatchHandler.QueryMode.Soql;
                }
                else
                {
                    throw ErrorMessageCatalog.CreateException("500", "QueryBatch: Query or BatchId and JobId should be specified to execute this stored procedure.", new object[0]);
                }
            }
            return mode;
        }

        public string GetOutputName()
        {
            string name = null;
            return name;
        }
    }
}

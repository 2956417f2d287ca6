using System;
using System.Data.Common;
using System.Linq;

namespace SalesforceConnector
{
    /// <summary>
    /// Stored proc to retrieve existing job and batch results
    /// </summary>
    internal sealed class BatchResultsHandler : SalesforceDataLoader, IOperation, IBulkResultListener
    {
        /// <summary>
        /// Job and batch ids are fixed when the handler is built, and ApplyJobFilter stamps them on
        /// every returned row.
        /// </summary>
        readonly string jobId;
        readonly string batchId;
        readonly bool skipErrors;

        /// <summary>
        /// @class BatchResultsHandler
        /// </summary>
        /// <description>
        /// stored proc to get for job and batch query. Retrieves existing job and batch results to keep state between stored procedure execution calls.
        /// </description>
        /// <param name="jobId">JobId of existing job</param>
        /// <param name="batchId">BatchId of existing batch</param>
        /// <param name="skipErrors">When true, errors are not thrown</param>
        internal BatchResultsHandler(string jobId, string batchId, bool skipErrors)
        {
            this.jobId = jobId;
            this.batchId = batchId;
            this.skipErrors = skipErrors;
        }

        /// <summary>
        /// @fn Execute
        /// </summary>
        /// <description>
        /// perform query
        /// </description>
        /// <param name="context">the query and all other inputs</param>
        public void Execute(IStatementContext context)
        {
            base.Initialize(context);
            string resultId = this.requestSettings.RP("resultid");
            string nextPage = this.requestSettings.RP("rows@next");
            bool noNextPage = DataUtils.sg(nextPage);
            string state;
            // A non-empty continuation token means this call resumes paging. Otherwise the job and
            // batch are checked first and a new token is built from scratch.
            if (!noNextPage)
            {
                nextPage = this.ParseNextResultId(resultId, nextPage);
            }
            else
            {
                this.CheckJobFailures(this.jobId);
                state = this.GetBatchState(this.jobId, batchId);
                nextPage = this.BuildResultToken(resultId, state, batchId, this.jobId);
            }
            // The fetch uses whatever resultid, jobid and batchid the branch above last wrote into
            // requestSettings, so those writes must come before this call.
            serviceContext.wS(new BulkResultFetcher(), this.requestSettings, this);
            // The token is tested again because ParseNextResultId and BuildResultToken return null
            // once no further results remain.
            noNextPage = DataUtils.sg(nextPage);
            if (!noNextPage)
            {
                // Passing the remaining token to the page provider lets the next call resume
                // through rows@next.
                IPageProvider pageProvider = (IPageProvider)serviceContext.DZ("pageprovider");
                pageProvider.jl(nextPage);
            }
        }

        /// <summary>
        /// @fn CheckJobFailures
        /// </summary>
        /// <description>
        /// Gets the job and checks if any batch or record has failed.
        /// </description>
        /// <param name="jobId">Job Id</param>
        void CheckJobFailures(string jobId)
        {
            this.requestSettings.FZ("id", jobId);
            IResultRow[] jobs = serviceContext.FP(new GetJobAction(), this.requestSettings);
            // A null or empty job list counts as a failure, which throws unless skipErrors is set.
            bool noJob = jobs == null || !(jobs.Length > 0);
            if (!noJob)
            {
                int batchesFailed = DataUtils.Ae(jobs[0].RP("numberbatchesfailed"), 0);
                int recordsFailed = DataUtils.Ae(jobs[0].RP("numberrecordsfailed"), 0);
                // The job passes only when neither failure count is above zero.
                noJob = batchesFailed <= 0 && !(recordsFailed > 0);
                if (!noJob)
                {
                    this.ReportError("Query Batch", "Specified job failed. Number of batches failed:" + batchesFailed + ". Number of records failed:" + recordsFailed);
                }
                // Returning here keeps the "Failed to get specified job" error for the missing-job
                // case only.
                return;
            }
            this.ReportError("Query Batch", "Failed to get specified job");
        }

        /// <summary>
        /// @fn GetBatchState
        /// </summary>
        /// <description>
        /// Gets the status of the batch and checks if the batch has failed.
        /// </description>
        /// <param name="jobId">Job Id</param>
        /// <param name="batchId">Batch Id</param>
        /// <returns>The batch status</returns>
        string GetBatchState(string jobId, string batchId)
        {
            this.requestSettings.FZ("jobid", jobId);
            this.requestSettings.FZ("batchid", batchId);
            IResultRow[] batches = serviceContext.FP(new GetBatchAction(), this.requestSettings);
            // Exactly one batch row is required. Zero or several rows fall through to the throw
            // below, which ignores skipErrors.
            bool l = batches == null || !(batches.Length == 1);
            if (!l)
            {
                string state = batches[0].RP("state");
                string id = batches[0].RP("id");
                l = (DataUtils.AM(id, batchId) && !DataUtils.AM(state, "FAILED")) && !DataUtils.AM(state, "NOTPROCESSED") && !(DataUtils.Ae(batches[0].RP("numberrecordsfailed"), 0) > 0);
                if (!l)
                {
                    this.ReportError("Query Batch", "Batch failed with state: " + state + ". State message:" + batches[0].RP("StateMessage"));
                }
                // The state is returned even after a skipped error; BuildResultToken stops polling
                // on FAILED or NOTPROCESSED.
                return state;
            }
            // Chooses between two messages depending on batchId. This throw is not governed by
            // skipErrors.
            throw new SoapFaultException("Query Batch", DataUtils.sg(batchId) ? "Failed to create batch." : "Failed to get specified batch.");
        }

        /// <summary>
        /// @fn GetBatchResultIds
        /// </summary>
        /// <description>
        /// Gets the result ids of the batch, or the given result id when one is specified.
        /// </description>
        /// <param name="jobId">Job Id</param>
        /// <param name="batchId">Batch Id</param>
        /// <param name="resultId">Existing resultId</param>
        /// <returns>The result ids</returns>
        SortableList<string> GetBatchResultIds(string jobId, string batchId, string resultId)
        {
            SortableList<string> resultIds = new SortableList<string>();
            // When a resultId is given, the service call is bypassed and that id becomes the only
            // entry.
            bool hasResultId = !DataUtils.sg(resultId);
            if (!hasResultId)
            {
                this.requestSettings.FZ("jobid", jobId);
                this.requestSettings.FZ("batchid", batchId);
                IResultRow[] results = serviceContext.FP(new GetBatchResultsAction(), this.requestSettings);
                bool noResults = results == null || !(results.Length > 0);
                if (!noResults)
                {
                    foreach (IResultRow result in results)
                    {
                        // Falls back to the "result" column when "id" is not usable. The id is
                        // added before the error is reported, so with skipErrors set the list
                        // still holds it.
                        string id = !DataUtils.sg(result.RP("id")) ? result.RP("id") : result.RP("result");
                        resultIds.Add(id);
                        if (DataUtils.sg(id))
                        {
                            this.ReportError("Batch Query", "Batch result failed. Error:" + result.RP("Errors_Message"));
                        }
                    }
                }
                else
                {
                    this.ReportError("Query Batch", "Failed to get results for batch:" + batchId);
                }
            }
            else
            {
                resultIds.Add(resultId);
            }
            return resultIds;
        }

        /// <summary>
        /// @fn ParseNextResultId
        /// </summary>
        /// <description>
        /// Reads the next result id from the page token and sets it for the current execution.
        /// </description>
        /// <param name="resultId">Existing resultId</param>
        /// <param name="nextResultId">Token to identify next resultId</param>
        /// <returns>The remaining token, or null when it holds no results.</returns>
        string ParseNextResultId(string resultId, string nextResultId)
        {
            SqlBuilder builder = new SqlBuilder();
            string[] parts = DataUtils.Sc(nextResultId, "|");
            // A token with no "Results" section yields null, which ends paging.
            bool s = !nextResultId.Contains("Results");
            string remaining;
            if (!s)
            {
                // A token with three '|' parts keeps its results section in the third part,
                // otherwise in the second. parts[0] is always the job id.
                string[] z = DataUtils.Sc(parts.Length == 3 ? parts[2] : parts[1], ";");
                string resultsKey = z[0];
                int l = 0;
                while (l < DataUtils.Sc(z[1], ",").Length)
                {
                    // The first entry is the result fetched on this call, and its settings are
                    // written here. Later entries rebuild a shorter results section.
                    s = !(l == 0);
                    if (!s)
                    {
                        resultId = DataUtils.Sc(z[1], ",")[0];
                        this.requestSettings.FZ("resultid", resultId);
                        this.requestSettings.FZ("jobid", parts[0]);
                        // The batch id is recovered by removing the "Results" prefix from the key.
                        this.requestSettings.FZ("batchid", DataUtils.FS(resultsKey, "Results", ""));
                    }
                    else
                    {
                        builder.Rb(builder.X() == 0 ? "Results" + resultsKey + "|" + DataUtils.Sc(z[1], ",")[l]
                            : "," + DataUtils.Sc(z[1], ",")[l]);
                    }
                    l++;
                }
                // Cuts the consumed id out of the token. When entries remain, only "id," is
                // removed. When none remain, no token is left.
                remaining = builder.X() > 0 ? DataUtils.FS(nextResultId, resultId + ",", "") : null;
            }
            else
            {
                remaining = null;
            }
            return remaining;
        }

        /// <summary>
        /// @fn BuildResultToken
        /// </summary>
        /// <description>
        /// Waits until the batch completes or fails, sets the first result and generates the token for the remaining results.
        /// </description>
        /// <param name="resultId">resultIds</param>
        /// <param name="state">batch state</param>
        /// <param name="batchId">batchId</param>
        /// <param name="jobId">jobId</param>
        /// <returns>The page token, or null when there are no further results.</returns>
        string BuildResultToken(string resultId, string state, string batchId, string jobId)
        {
            SqlBuilder resultsBuilder = new SqlBuilder();
            // Polls until the state is COMPLETED, FAILED or NOTPROCESSED. Each poll goes through
            // GetBatchState, which can throw on a failed or not-processed batch.
            while (!DataUtils.AM(state, "COMPLETED") && !DataUtils.AM(state, "FAILED") && !DataUtils.AM(state, "NOTPROCESSED"))
            {
                state = this.GetBatchState(jobId, batchId);
            }
            bool u = !DataUtils.AM(state, "COMPLETED");
            string s;
            if (!u)
            {
                SortableList<string> resultIds = this.GetBatchResultIds(jobId, batchId, resultId);
                int l = 0;
                // The first result id is served on this call. The others are listed after
                // "Results<batchId>;", separated by commas.
                while (l < resultIds.q())
                {
                    u = !(l == 0);
                    if (!u)
                    {
                        this.requestSettings.FZ("resultid", resultIds.m(0));
                        this.requestSettings.FZ("batchid", batchId);
                        this.requestSettings.FZ("jobid", jobId);
                    }
                    else
                    {
                        resultsBuilder.Rb(resultsBuilder.X() == 0 ? "Results" + batchId + ";" + resultIds.m(l) : "," + resultIds.m(l));
                    }
                    l++;
                }
            }
            // When the batch has only one result, the builder stays empty and no token is
            // returned.
            u = !(resultsBuilder.X() == 0);
            if (!u)
            {
                s = null;
            }
            else
            {
                SqlBuilder tokenBuilder = new SqlBuilder();
                // For job J, batch B, state COMPLETED and ids r1, r2, r3, this yields
                // "J|BatchesB;COMPLETED" followed by the results section "ResultsB;r2,r3".
                string batchState = batchId + ";" + state;
                tokenBuilder.Rb(tokenBuilder.X() == 0 ? jobId + "|Batches" + batchState : "," + batchState);
                tokenBuilder.Rb("|");
                tokenBuilder.Rb(resultsBuilder);
                s = tokenBuilder.ToString();
            }
            return s;
        }

        /// <summary>
        /// @fn ReportError
        /// </summary>
        /// <description>
        /// Throw an error unless errors are skipped
        /// </description>
        /// <param name="function">Function name</param>
        /// <param name="message">Error message</param>
        void ReportError(string function, string message)
        {
            // When skipErrors is true, every reported error is dropped and execution continues.
            bool skip = this.skipErrors;
            if (!skip)
            {
                throw new SoapFaultException(function, message);
            }
        }

        public string GetOutputName()
        {
            string name = null;
            return name;
        }

        public void ApplyJobFilter(IResultRow row)
        {
            // Each row carries the job and batch ids so that a later call can resume the same job.
            row.FZ("QueryJobId", this.jobId);
            row.FZ("QueryBatchId", batchId);
            serviceContext.xI();
        }
    }
}

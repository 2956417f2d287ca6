/*
 * Collects job listings and per-job errors, page by page.
 */
namespace BigQueryConnector
{
    internal interface IJobWriter : XHl, IStatusSink
    {
        /// <summary>
        /// cancel is an array, so a value a handler writes into it reaches the caller.
        /// </summary>
        void OnPage(int page, int count, bool[] cancel);
        void AddJob(string project, string jobId, string location, int state, string type, long bytesProcessed, int errorCount, string created, string user, bool isDone);
        void AddJobError(string jobId, string reason, string location, string message, int line, int column, string details);
    }
}

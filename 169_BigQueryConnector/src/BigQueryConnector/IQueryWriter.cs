/*
 * Collects query job records, each with timing, size, user and state.
 */
namespace BigQueryConnector
{
    internal interface IQueryWriter : XHl, IStatusSink
    {
        void AddQuery(string jobId, string query, int state, long startTime, long endTime, long totalBytes, string user, string location, string statementType, int priority);
    }
}

/*
 * Collects table listings, partitions, detailed table info, fields and statistics, page by page.
 */
namespace BigQueryConnector
{
    internal interface IRoutineTable : XHl, IStatusSink
    {
        void AddTable(string project, string dataset, string name, string type, string description, long rowCount);
        void AddPartition(string project, string dataset, string name, long rowCount);
        void AddTableInfo(string project, string dataset, string name, long rowCount, string type, long sizeBytes, long modified, string location, string description);
        /// <summary>
        /// cancel is an array, so a value a handler writes into it is seen by the caller after the
        /// call.
        /// </summary>
        void OnPage(int page, int count, bool[] cancel);
        void AddField(string table, string name, string type, string mode);
        void AddStatistic(int kind, string name, long value, long total, string unit);
    }
}

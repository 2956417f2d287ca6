/*
 * Collects table listings with partitions, columns and properties, page by page, and records the
 * token for the next page.
 */
namespace BigQueryConnector
{
    internal interface ITableWriter : XHl, IStatusSink
    {
        void AddTable(string project, string dataset, int ordinal, string name, long rowCount, string type, string description, string created, string modified, bool isPartitioned, bool isClustered, int flags);
        /// <summary>
        /// cancel is an array, so a value a handler writes into it reaches the caller.
        /// </summary>
        void OnPage(int page, int count, bool[] cancel);
        void AddPartition(string name, int start, int end);
        void AddColumn(string table, string name, string type, bool isNullable, int ordinal);
        void AddProperty(string table, string key, string value, string type, string scope);
        void SetNextPageToken(string token);
    }
}

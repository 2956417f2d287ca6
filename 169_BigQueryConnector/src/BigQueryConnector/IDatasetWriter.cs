/*
 * Collects dataset listings and their access entries, page by page.
 */
namespace BigQueryConnector
{
    internal interface IDatasetWriter : XHl, IStatusSink
    {
        void AddDatasetAccess(string dataset, string role, string entity, int entityType, string domain, string view);
        /// <summary>
        /// cancel is an array, so a value a handler writes into it is read by the caller after the
        /// call.
        /// </summary>
        void OnPage(int page, int count, bool[] cancel);
        void AddDataset(string project, string dataset, string name, string description, int tableCount, string location, string created, long expiration, string labels, bool isDefault);
    }
}

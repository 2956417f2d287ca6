/*
 * Collects view listings with columns, query text and whether each view is materialized, page by
 * page.
 */
namespace BigQueryConnector
{
    internal interface IViewWriter : XHl, IStatusSink
    {
        void OnPage(int page, int count, bool[] cancel);
        void AddColumn(string view, string name, int ordinal, string type, string mode, string description);
        void AddView(string project, string dataset, string name, int columnCount, string query, string description, long created, string modified, string labels, string location, bool isMaterialized, string type);
    }
}

/*
 * Collects model listings and their features, page by page, with a cancel array that handlers can
 * write to.
 */
namespace BigQueryConnector
{
    internal interface IModelWriter : XHl, IStatusSink
    {
        void OnPage(int page, int count, bool[] cancel);
        void AddModel(string project, string dataset, string name, int type, string description, long created, string location);
        void AddFeature(string model, string name, string type, int ordinal);
    }
}

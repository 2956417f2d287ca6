/*
 * Handles either a failure with its context or a list of records.
 */
namespace BigQueryConnector
{
    internal interface IDocumentHandler
    {
        void HandleFailure(ConnectionContext context);
        void HandleResponse(ItemList<ConfigRecord> records);
    }
}

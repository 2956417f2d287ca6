/*
 * Saves to or loads from a given connection context.
 */
namespace BigQueryConnector
{
    internal interface IDocumentSaver
    {
        void Save(ConnectionContext context);
        void Load(ConnectionContext context);
    }
}

/*
 * Derives a name from a connection context.
 */
namespace BigQueryConnector
{
    internal interface INameProvider
    {
        string GetName(ConnectionContext context);
    }
}

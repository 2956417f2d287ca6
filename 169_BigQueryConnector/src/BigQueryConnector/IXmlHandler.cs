/*
 * Handles one connection context per call.
 */
namespace BigQueryConnector
{
    internal interface IXmlHandler
    {
        void Handle(ConnectionContext context);
    }
}

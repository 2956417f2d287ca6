/*
 * Subclass of ConnectorException that passes a message and details to its base.
 */
namespace QueryRewriting
{
    internal sealed class QueryRewriteException : ConnectorException
    {
        public QueryRewriteException(string message, string details) : base(message, details)
        {
        }
    }
}

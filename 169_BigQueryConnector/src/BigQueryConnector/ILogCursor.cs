/*
 * Receives an error or a final completion status.
 */
namespace BigQueryConnector
{
    internal interface ILogCursor
    {
        void OnError(int errorCode, string description);
        void OnComplete(int status);
    }
}

/*
 * Receives the events of a request and response exchange, from connecting through headers, cookies
 * and redirects to transfer progress and disconnecting.
 */
namespace BigQueryConnector
{
    internal interface IColumnWriter : IStatusSink
    {
        void OnConnected(int statusCode, string description);
        void OnConnectionStatus(string connectionEvent, int statusCode, string description);
        void OnDisconnected(int statusCode, string description);
        void OnHeader(string field, string value);
        void OnRedirect(string location, bool[] accept);
        void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void OnStatus(string httpVersion, int statusCode, string description);
        void OnStartTransfer(int direction);
        /// <summary>
        /// Unlike the similar writer interfaces, OnTransfer here carries no byte array, only a byte
        /// count and a percentage.
        /// </summary>
        void OnTransfer(int direction, long bytesTransferred, int percentDone);
        void OnEndTransfer(int direction);
        void OnError(int errorCode, string description);
        void OnLog(int logLevel, string message, string logType);
    }
}

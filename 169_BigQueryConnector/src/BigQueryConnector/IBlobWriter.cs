/*
 * Receives the events of one request and response exchange, from connecting through headers,
 * cookies, redirects and transfer progress to disconnecting, on top of the IStatusSink members.
 */
namespace BigQueryConnector
{
    internal interface IBlobWriter : IStatusSink
    {
        void OnAttributes(string name, string path, string[] keys, string[] values);
        void OnHeaders(string[] names, string[] values);
        void OnConnected(int statusCode, string description);
        void OnConnectionStatus(string connectionEvent, int statusCode, string description);
        void OnDisconnected(int statusCode, string description);
        void OnEndTransfer(int direction);
        void OnError(int errorCode, string description);
        void OnHeader(string field, string value);
        /// <summary>
        /// accept is an array rather than a bool, so a value a handler stores in it is still
        /// visible to the caller after the call returns.
        /// </summary>
        void OnRedirect(string location, bool[] accept);
        void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void OnStatus(string httpVersion, int statusCode, string description);
        void OnLog(int logLevel, string message, string logType);
        void OnStartTransfer(int direction);
        void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }
}

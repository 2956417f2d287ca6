/*
 * Receives request and response events: connection status, headers, cookies, redirects, transfer
 * progress with data, errors and logs, on top of the IStatusSink members.
 */
namespace BigQueryConnector
{
    internal interface IFileSink : IStatusSink
    {
        void OnConnected(int statusCode, string description);
        void OnConnectionStatus(string connectionEvent, int statusCode, string description);
        void OnDisconnected(int statusCode, string description);
        void OnEndTransfer(int direction);
        void OnError(int errorCode, string description);
        void OnHeader(string field, string value);
        void OnLog(int logLevel, string message, string logType);
        /// <summary>
        /// accept is an array, so a value a handler stores in it is visible to the caller after the
        /// call.
        /// </summary>
        void OnRedirect(string location, bool[] accept);
        void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void OnStartTransfer(int direction);
        void OnStatus(string httpVersion, int statusCode, string description);
        void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }
}

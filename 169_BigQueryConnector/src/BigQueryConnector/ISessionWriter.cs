/*
 * Receives the events of a request and response exchange: connecting, headers, cookies, redirects,
 * status, listed items, parameters, transfer progress with data, errors, logs and disconnecting.
 */
namespace BigQueryConnector
{
    internal interface ISessionWriter : IStatusSink
    {
        void OnConnected(int statusCode, string description);
        void OnConnectionStatus(string connectionEvent, int statusCode, string description);
        void OnDisconnected(int statusCode, string description);
        void OnHeader(string field, string value);
        /// <summary>
        /// accept is an array, so a value a handler writes into it is seen by the caller.
        /// </summary>
        void OnRedirect(string location, bool[] accept);
        void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void OnStatus(string httpVersion, int statusCode, string description);
        void OnLog(int logLevel, string message, string logType);
        void OnItem(string id, string name, string type, string size, string modified, string path);
        void OnParameter(string name, string value);
        void OnStartTransfer(int direction);
        void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void OnEndTransfer(int direction);
        void OnError(int errorCode, string description);
    }
}

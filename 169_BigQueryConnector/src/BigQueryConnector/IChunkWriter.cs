/*
 * Receives the events of a request and response exchange, from connecting and headers through
 * transfer progress to disconnecting, plus name-value parameters and directory-style entries.
 */
namespace BigQueryConnector
{
    internal interface IChunkWriter : IStatusSink
    {
        void OnConnected(int statusCode, string description);
        void OnConnectionStatus(string connectionEvent, int statusCode, string description);
        void OnDisconnected(int statusCode, string description);
        void OnHeader(string field, string value);
        /// <summary>
        /// accept is an array, so a value a handler writes into it is seen by the caller after the
        /// call.
        /// </summary>
        void OnRedirect(string location, bool[] accept);
        void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void OnStatus(string httpVersion, int statusCode, string description);
        void OnLog(int logLevel, string message, string logType);
        void OnStartTransfer(int direction);
        void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void OnEndTransfer(int direction);
        void OnError(int errorCode, string description);
        void OnParameter(string name, string value);
        /// <summary>
        /// Sizes and timestamps of an entry arrive as strings, so a handler that needs numbers
        /// parses them itself.
        /// </summary>
        void OnEntry(int index, string id, string name, string type, string size, string created, string modified, string owner, string path, string tag);
    }
}

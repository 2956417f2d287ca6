/*
 * Receives the events of a message-based connection: connecting, incoming data, pings, readiness
 * to send, headers, cookies, redirects, errors, logs and disconnecting.
 */
namespace BigQueryConnector
{
    internal interface IMessageWriter : IStatusSink
    {
        void OnConnected(int statusCode, string description);
        void OnConnectionStatus(string connectionEvent, int statusCode, string description);
        /// <summary>
        /// endOfMessage and endOfLine mark where a piece of incoming data stops, so one message may
        /// span several calls.
        /// </summary>
        void OnDataIn(int dataFormat, byte[] text, bool endOfMessage, bool endOfLine);
        void OnPing(byte[] payload, bool isResponse);
        void OnDisconnected(int statusCode, string description);
        void OnError(int errorCode, string description);
        void OnHeader(string field, string value);
        void OnReadyToSend();
        void OnRedirect(string location, bool[] accept);
        void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void OnLog(int logLevel, string message, string logType);
    }
}

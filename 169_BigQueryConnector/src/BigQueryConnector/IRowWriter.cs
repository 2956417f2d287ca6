/*
 * Receives the events of a command and reply session: connecting, items started, confirmed and
 * completed, begin and end markers, transfers carrying command and response text, headers,
 * messages, replies and disconnecting.
 */
namespace BigQueryConnector
{
    internal interface IRowWriter : IStatusSink
    {
        void OnConnected(int statusCode, string description);
        void OnConnectionStatus(string connectionEvent, int statusCode, string description);
        void OnDisconnected(int statusCode, string description);
        void OnError(int errorCode, string description);
        void OnItemStarted(int index, string name, int size, string value);
        void OnItemCompleted(int index, string name, int size, string value);
        void OnLog(int logLevel, string message, string logType);
        /// <summary>
        /// accept is an array, so a value the handler writes into it reaches the caller after the
        /// call.
        /// </summary>
        void OnItemConfirm(int index, string name, int size, string value, bool[] accept);
        void OnBegin(int index, string name);
        void OnEnd(int index, string name);
        void OnTransfer(int direction, string name, int percentDone, string command, string response, byte[] data);
        void OnHeader(string field, string value, string path);
        void OnMessage(string id, string sender, string recipient, string subject, string text);
        void OnReply(string id, string command, string response, int code, string text);
    }
}

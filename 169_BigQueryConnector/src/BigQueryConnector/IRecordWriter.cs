/*
 * Receives the events of a listing exchange: connecting, headers, attributes and elements with
 * paths, listed items and records, transfer progress, redirects and disconnecting.
 */
namespace BigQueryConnector
{
    internal interface IRecordWriter : IStatusSink
    {
        void OnConnectionStatus(string connectionEvent, int statusCode, string description);
        void OnHeader(string field, string value);
        void OnAttribute(string name, string value, string path);
        void OnElement(string name, string value, string path);
        void OnItem(string name, string path, string owner, string type, string modified, long size);
        void OnRecord(string id, long size, string name, string type, string owner, string created, string modified, string path, string tag);
        void OnConnected(int statusCode, string description);
        void OnStartTransfer(int direction);
        /// <summary>
        /// Unlike most of the writer interfaces, transfer data arrives as a string rather than
        /// bytes.
        /// </summary>
        void OnTransfer(int direction, long bytesTransferred, int percentDone, string text);
        void OnEndTransfer(int direction);
        void OnDisconnected(int statusCode, string description);
        /// <summary>
        /// accept is an array, so a value a handler writes into it reaches the caller.
        /// </summary>
        void OnRedirect(string location, bool[] accept);
    }
}

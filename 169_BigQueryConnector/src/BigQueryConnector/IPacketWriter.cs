/*
 * Receives connection status, messages, errors, transfer start, progress with data, end, and
 * disconnection.
 */
namespace BigQueryConnector
{
    internal interface IPacketWriter : IStatusSink
    {
        void OnConnectionStatus(string connectionEvent, int statusCode, string description);
        void OnMessage(string text);
        void OnError(int errorCode, string description);
        void OnStartTransfer(int direction);
        void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void OnEndTransfer(int direction);
        void OnDisconnected(int statusCode, string description);
    }
}

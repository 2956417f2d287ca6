/*
 * Receives connection details, transfer start, progress and end, errors and log lines for a
 * transfer.
 */
namespace BigQueryConnector
{
    internal interface IConnectionWriter : IStatusSink
    {
        void OnConnectionInfo(string host, bool secure, long size, string description);
        void OnStartTransfer(int direction);
        void OnError(int errorCode, string description);
        void OnLog(int logLevel, string message, string logType);
        /// <summary>
        /// OnProgress reports both the bytes moved so far and the expected total alongside the
        /// percentage.
        /// </summary>
        void OnProgress(int direction, long bytesTransferred, long totalBytes, int percentDone);
        void OnEndTransfer(int direction);
        void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }
}

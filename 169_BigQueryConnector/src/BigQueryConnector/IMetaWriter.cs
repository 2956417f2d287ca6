/*
 * Receives listed items with a size and directory flag, server certificate checks, secure status,
 * errors and logs.
 */
namespace BigQueryConnector
{
    internal interface IMetaWriter
    {
        void OnError(int errorCode, string description);
        void OnItem(int index, string name, int size, string value, bool isDirectory);
        void OnLog(int logLevel, string message, string logType);
        /// <summary>
        /// accept is an array, so a value a handler writes into it reaches the caller.
        /// </summary>
        void OnServerAuthentication(string remoteHost, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void OnSecureStatus(string remoteHost, int remotePort, string message);
    }
}

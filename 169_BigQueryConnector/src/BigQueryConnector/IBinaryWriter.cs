/*
 * Receives callbacks from a secure connection about certificate requests, server certificate
 * checks, status, errors and log lines.
 */
namespace BigQueryConnector
{
    internal interface IBinaryWriter
    {
        void OnCertificateRequest(byte[] data, string subject, string issuer, string algorithm, int keySize, int flags);
        /// <summary>
        /// accepted is a plain bool passed by value, so a handler cannot hand a decision back
        /// through it.
        /// </summary>
        void OnServerAuthentication(byte[] certEncoded, string subject, string issuer, string status, bool accepted);
        void OnError(int errorCode, string description);
        void OnStatus(string host, int port, string message, int code);
        void OnLog(int logLevel, string message, string logType);
        void OnMessage(string message);
    }
}

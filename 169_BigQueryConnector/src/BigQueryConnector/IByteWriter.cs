/*
 * Carries the same secure-connection callbacks as IBinaryWriter, declared in a different order.
 */
namespace BigQueryConnector
{
    internal interface IByteWriter
    {
        void OnCertificateRequest(byte[] data, string subject, string issuer, string algorithm, int keySize, int flags);
        /// <summary>
        /// As in IBinaryWriter, accepted is a plain bool, so a handler cannot return a decision
        /// through it.
        /// </summary>
        void OnServerAuthentication(byte[] certEncoded, string subject, string issuer, string status, bool accepted);
        void OnStatus(string host, int port, string message, int code);
        void OnError(int errorCode, string description);
        void OnMessage(string message);
        void OnLog(int logLevel, string message, string logType);
    }
}

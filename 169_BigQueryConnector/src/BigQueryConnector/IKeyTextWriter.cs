/*
 * Receives certificate, recipient and key events, requests for a passphrase, and errors.
 */
namespace BigQueryConnector
{
    internal interface IKeyTextWriter
    {
        void OnCertificate(string issuer, string serialNumber, string subjectKeyId, byte[] certEncoded);
        void OnRecipient(string issuer, string serialNumber, string subjectKeyId, string algorithm);
        /// <summary>
        /// passphrase and cancel are arrays, so a handler can hand back a passphrase or a cancel
        /// flag to the caller.
        /// </summary>
        void OnPassphrase(string keyId, string[] passphrase, string userId, bool[] cancel);
        void OnKey(string keyId, string userId);
        void OnError(int errorCode, string description);
    }
}

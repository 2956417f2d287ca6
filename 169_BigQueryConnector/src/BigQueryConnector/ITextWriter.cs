/*
 * Receives recipient and certificate details and errors; ISignatureWriter builds on it.
 */
namespace BigQueryConnector
{
    internal interface ITextWriter
    {
        void OnError(int errorCode, string description);
        void OnRecipient(string issuer, string serialNumber, string subjectKeyId, string algorithm);
        void OnCertificate(string issuer, string serialNumber, string subjectKeyId, byte[] certEncoded);
    }
}

/*
 * Adds reports of signature validity, trust and expiry to ITextWriter.
 */
namespace BigQueryConnector
{
    internal interface ISignatureWriter : ITextWriter
    {
        void OnSignatureInfo(string signer, string status, bool isValid, bool isTrusted, bool isExpired);
    }
}

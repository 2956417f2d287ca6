/*
 * Receives field values with their type, format and path, plus ranges, certificates and errors.
 */
namespace BigQueryConnector
{
    internal interface IFieldWriter
    {
        void OnError(int errorCode, string description);
        void OnField(int index, string name, string value, bool isNull, string type, string format, string path);
        void OnRange(int start, int end);
        void OnCertificate(byte[] certEncoded, string subject, byte[] key, string issuer, int flags, int status);
    }
}

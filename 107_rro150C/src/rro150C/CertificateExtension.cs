/*
 * Holds an extension's OID string and value bytes as passed in. Clone is shallow, so a clone
 * shares the same value array.
 */
namespace rro150C
{
    internal sealed class CertificateExtension : WSN
    {
        string oid = "";
        byte[] value = new byte[0];
        public CertificateExtension(string extensionOid, byte[] extensionValue)
        {
            this.oid = extensionOid;
            value = extensionValue;
        }
        public string GetOid()
        {
            return this.oid;
        }
        public byte[] GetValue()
        {
            return value;
        }
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}

/*
 * Encodes a SEQUENCE of a CertBagType identifier and a value wrapped in a [0] tag
 * (ContextTaggedNode built with 160). The value is read only when the identifier equals
 * 1.2.840.113549.1.9.22.1, in which case it goes into a new X509CertificateValue. For any other
 * identifier the tagged value is not read, and decoding goes straight to H.
 */
namespace Aggregates
{
    internal sealed class CertBag : Asn1Element
    {
        public CertBag() {k = 48;}
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            CertId.Encode(content);
            CertValue.Encode(content);
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            offset = CertId.Decode(buffer, offset);
            int result;
            bool flag = CertId.X;
            if (!flag)
            {
                result = offset;
            }
            else
            {
                flag = !CertId.Identifier.Equals("1.2.840.113549.1.9.22.1");
                if (!flag)
                {
                    // A fresh X509CertificateValue is passed on each decode. If CertValue then
                    // leaves X false, H is skipped.
                    offset = CertValue.DecodeTagged(buffer, offset, new X509CertificateValue());
                    flag = CertValue.X;
                    if (!flag)
                    {
                        return offset;
                    }
                }
                offset = H(buffer, offset);
                result = offset;
            }
            return result;
        }
        internal CertBagType CertId = new CertBagType();
        internal ContextTaggedNode CertValue = new ContextTaggedNode(160);
    }
}

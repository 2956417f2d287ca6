/*
 * Encodes a SEQUENCE of an ExtensionOid named Version followed by an OctetStringElement. Decoding
 * reads them in that order and returns early when either leaves X false. KeyBag derives from this
 * class unchanged.
 */
namespace Aggregates
{
    internal class PrivateKeyBag : Asn1Element
    {
        public PrivateKeyBag() {k = 48;}
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            Version.Encode(content);
            PrivateKey.Encode(content);
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            offset = Version.Decode(buffer, offset);
            int result;
            bool flag = Version.X;
            if (!flag)
            {
                result = offset;
            }
            else
            {
                offset = PrivateKey.Decode(buffer, offset);
                flag = PrivateKey.X;
                if (!flag)
                {
                    result = offset;
                }
                else
                {
                    offset = H(buffer, offset);
                    result = offset;
                }
            }
            return result;
        }
        internal ExtensionOid Version = new ExtensionOid();
        internal OctetStringElement PrivateKey = new OctetStringElement();
    }
}

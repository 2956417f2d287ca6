/*
 * Encodes a SEQUENCE holding a ConstructedOctetString followed by a PrimitiveOctetString. Both are
 * always written and both are expected when reading, in that order. Decoding stops at the current
 * offset as soon as one of them leaves X false. NameAttribute uses this as PrivateKey when its
 * version is 0.
 */
namespace Aggregates
{
    internal sealed class OctetStringChoice : Asn1Element
    {
        public OctetStringChoice() {k = 48;}
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            ConstructedValue.Encode(content);
            PrimitiveValue.Encode(content);
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            offset = ConstructedValue.Decode(buffer, offset);
            int result;
            bool flag = ConstructedValue.X;
            if (!flag)
            {
                result = offset;
            }
            else
            {
                offset = PrimitiveValue.Decode(buffer, offset);
                flag = PrimitiveValue.X;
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
        internal ConstructedOctetString ConstructedValue = new ConstructedOctetString();
        internal PrimitiveOctetString PrimitiveValue = new PrimitiveOctetString();
    }
}

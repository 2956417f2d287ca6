/*
 * Encodes a SEQUENCE of an AttributeType followed by a value of any shape, held as a plain
 * Asn1Element. RelativeDistinguishedName creates these as its children. Decoding stops at the
 * current offset if either part leaves X false.
 */
namespace Aggregates
{
    internal sealed class AttributeTypeAndValue : Asn1Element
    {
        /// <summary>
        /// Value.W(false) is set once, in the constructor, so it is in place before any encode or
        /// decode of the value.
        /// </summary>
        public AttributeTypeAndValue() {k = 48; Value.W(false);}
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            Type.Encode(content);
            Value.Encode(content);
            content.nk();
            writer.a(content.nu());
        }
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            offset = Type.Decode(buffer, offset);
            int result;
            bool flag = Type.X;
            if (!flag)
            {
                result = offset;
            }
            else
            {
                offset = Value.Decode(buffer, offset);
                flag = Value.X;
                if (!flag)
                {
                    result = offset;
                }
                else
                {
                    // y() runs on the value only after it decoded with X true, and before this
                    // element's H call.
                    Value.y();
                    offset = H(buffer, offset);
                    result = offset;
                }
            }
            return result;
        }
        internal AttributeType Type = new AttributeType();
        internal Asn1Element Value = new Asn1Element();
    }
}

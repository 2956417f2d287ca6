/*
 * Holds a SET (49, that is 0x31) of Attribute children. When gav is set, Decode also keeps a copy
 * of this element's identifier and length bytes in Header. The base Decode runs first, and Header
 * is filled only while it is still null, so only the first qualifying decode records it.
 */
namespace Aggregates
{
    internal sealed class AttributeValueSet : ConstructedElement
    {
        public AttributeValueSet() {k = 49;}
        public override int Decode(byte[] buffer, int offset)
        {
            int result = base.Decode(buffer, offset);
            int length;
            bool flag = !gav || Header != null;
            if (!flag)
            {
                // The second byte holds the DER length. If its high bit is set, its low seven bits
                // count the length bytes that follow: 0x82 means two more, so Header gets 2 + 2 =
                // 4 bytes. Otherwise Header is just the identifier byte and that one short-form
                // length byte.
                length = buffer[offset + 1] & 0xFF;
                flag = (length & 0x80) <= 0;
                if (!flag)
                {
                    length &= ~0x80;
                    Header = new byte[2 + length];
                    for (int index = 0; index < Header.Length; index++)
                    {
                        Header[index] = buffer[offset + index];
                    }
                }
                else
                {
                    Header = new byte[] { buffer[offset], buffer[offset + 1] };
                }
            }
            return result;
        }
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            for (int index = 0; index < this.children.Count; index++)
            {
                bool flag = this.children[index] is Attribute;
                if (!flag)
                {
                    throw new Asn1Exception(222, "Type validation error in SetOfAttributeValues.");
                }
                ((Attribute)this.children[index]).Encode(content);
            }
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            gas = Asn1Utils.M(buffer, offset, this.f);
            int result = base.DecodeContent(buffer, offset);
            return result;
        }
        protected internal override Asn1Element CreateChild()
        {
            Asn1Element child = new Attribute();
            return child;
        }
        /// <summary>
        /// Stays null unless Decode ran with gav set.
        /// </summary>
        internal byte[] Header = null;
    }
}

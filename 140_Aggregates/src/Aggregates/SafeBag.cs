/*
 * Encodes a SEQUENCE of an object identifier, a value wrapped in a [0] tag, and a SET (49) of
 * Pkcs12Attribute that may be left out. Decoding picks the value type from ContentType: KeyBag for
 * 1.2.840.113549.1.12.10.1.2, CertBag for 1.2.840.113549.1.12.10.1.3 and EncryptedKeyBag for
 * 1.2.840.113549.1.12.10.1.1. Any other identifier skips the tagged value entirely. The attribute
 * set is then decoded when bytes remain and CheckAttributes, run once per instance, saw 49 at the
 * current offset.
 */
namespace Aggregates
{
    internal sealed class SafeBag : Asn1Element
    {
        public SafeBag() {k = 48;}
        /// <summary>
        /// Encodes the provided SafeBag to the provided bit stream.
        /// </summary>
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            ContentType.Encode(content);
            TaggedContentValue.Encode(content);
            bool flag = !Attributes.M();
            if (!flag)
            {
                // F(49) is reapplied on every encode, just before the set is written.
                Attributes.F(49);
                Attributes.Encode(content);
            }
            content.H(k);
            writer.a(content.nu());
        }
        /// <summary>
        /// Decodes the provided byte array to the SafeBag data type.
        /// </summary>
        protected internal override int DecodeContent(byte[] buffer, int offset)
        {
            offset = ContentType.Decode(buffer, offset);
            int result;
            bool flag = ContentType.X;
            if (!flag)
            {
                result = offset;
            }
            else
            {
                flag = !ContentType.Identifier.Equals("1.2.840.113549.1.12.10.1.2");
                if (!flag)
                {
                    // Each branch passes a fresh bag object, and a value that leaves X false
                    // returns the offset directly, skipping the attributes and H.
                    offset = TaggedContentValue.DecodeTagged(buffer, offset, new KeyBag());
                    flag = TaggedContentValue.X;
                    if (!flag)
                    {
                        return offset;
                    }
                }
                else
                {
                    flag = !ContentType.Identifier.Equals("1.2.840.113549.1.12.10.1.3");
                    if (!flag)
                    {
                        offset = TaggedContentValue.DecodeTagged(buffer, offset, new CertBag());
                        flag = TaggedContentValue.X;
                        if (!flag)
                        {
                            return offset;
                        }
                    }
                    else
                    {
                        flag = !ContentType.Identifier.Equals("1.2.840.113549.1.12.10.1.1");
                        if (!flag)
                        {
                            offset = TaggedContentValue.DecodeTagged(buffer, offset, new EncryptedKeyBag());
                            flag = TaggedContentValue.X;
                            if (!flag)
                            {
                                return offset;
                            }
                        }
                    }
                }
                // The remaining-bytes test uses the whole buffer length, so whatever byte follows
                // the tagged value is handed to CheckAttributes.
                flag = offset >= buffer.Length;
                if (!flag)
                {
                    flag = attributesChecked;
                    if (!flag)
                    {
                        CheckAttributes(buffer, offset);
                    }
                    flag = !Attributes.M();
                    if (!flag)
                    {
                        offset = Attributes.Decode(buffer, offset);
                    }
                }
                offset = H(buffer, offset);
                result = offset;
            }
            return result;
        }
        private void CheckAttributes(byte[] buffer, int offset)
        {
            // Both outcomes call D here, so a byte other than 49 marks Attributes with D(false).
            // Other presence checks in this set only call D(true).
            bool flag = !(c(buffer, offset) == 49);
            if (!flag)
            {
                Attributes.D(true);
            }
            else
            {
                Attributes.D(false);
            }
            attributesChecked = true;
        }
        internal ObjectIdentifier ContentType = new ObjectIdentifier();
        internal ContextTaggedNode TaggedContentValue = new ContextTaggedNode(160);
        internal Pkcs12AttributeSet Attributes = new Pkcs12AttributeSet();
        /// <summary>
        /// Once set, later decodes on this instance skip CheckAttributes and reuse the earlier D
        /// setting.
        /// </summary>
        private bool attributesChecked = false;
    }
}

/*
 * Keeps an X.400 address as raw element bytes inside an element whose tag the caller supplies (163
 * from GeneralName). The parts are the required standard attributes, then optional domain-defined
 * attributes and optional extension attributes. Nothing inside them is interpreted, and Encode
 * writes each stored element back as it is.
 */
namespace QueryRewriting
{
    /// <summary>
    /// X.400 address (ORAddress) as used in GeneralName
    /// </summary>
    internal sealed class OrAddress
    {
        public void Decode(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            StandardAttributes = parser.ReadOctetString();

            // The domain-defined attributes are recognised only by the SEQUENCE tag (48). Any
            // other tag is left for the next check.
            if (parser.HasMoreChildren())
            {
                int uniTag = parser.ReadTag();

                if (uniTag == 48)
                {	// Sequence
                    DomainDefinedAttributes = parser.ReadOctetString();
                }
            }

            // The extension attributes are taken only when the remaining element is a SET (49).
            if (parser.HasMoreChildren())
            {
                int uniTag = parser.ReadTag();
                if (uniTag == 49)
                {	// Set
                    ExtensionAttributes = parser.ReadOctetString();
                }
            }

            parser.EndElement();
        }

        public void Encode(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            // The standard attributes are always written, so they must hold a complete element
            // even when the object is built in code.
            builder.WriteRawContent(this.StandardAttributes);

            if (this.DomainDefinedAttributes != null)
            {
                builder.WriteRawContent(this.DomainDefinedAttributes);
            }

            if (ExtensionAttributes != null)
            {
                builder.WriteRawContent(ExtensionAttributes);
            }

            builder.EndElement();
        }

        public byte[] StandardAttributes = CryptoSettings.a;
        public byte[] DomainDefinedAttributes = null;
        public byte[] ExtensionAttributes = null;
    }
}

/*
 * Holds a SEQUENCE (48) of RelativeDistinguishedName children, and CreateChild returns a fresh one
 * on each call. Encode writes the children in list order and throws Asn1Exception code 222 for any
 * entry, null included, of another type. ConstructedOctetString decodes into one of these.
 */
namespace Aggregates
{
    internal sealed class RdnSequence2 : ConstructedElement
    {
        public RdnSequence2() {k = 48;}
        /// <summary>
        /// Encodes the provided RDNSequence to the provided bit stream.
        /// </summary>
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            for (int index = 0; index < this.children.Count; index++)
            {
                bool flag = this.children[index] is RelativeDistinguishedName;
                if (!flag)
                {
                    throw new Asn1Exception(222, "Type validation error in RDNSequence.");
                }
                ((RelativeDistinguishedName)this.children[index]).Encode(content);
            }
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override Asn1Element CreateChild()
        {
            Asn1Element child = new RelativeDistinguishedName();
            return child;
        }
    }
}

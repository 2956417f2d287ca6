/*
 * Holds a SET (49) of AttributeTypeAndValue children, and CreateChild returns a fresh one on each
 * call. Encode writes the children in list order and throws Asn1Exception code 222 for any entry,
 * null included, that is not an AttributeTypeAndValue.
 */
namespace Aggregates
{
    internal sealed class RelativeDistinguishedName : ConstructedElement
    {
        public RelativeDistinguishedName() {k = 49;}
        /// <summary>
        /// Encodes the provided RelativeDistinguishedName to the provided bit stream.
        /// </summary>
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            for (int index = 0; index < this.children.Count; index++)
            {
                bool flag = this.children[index] is AttributeTypeAndValue;
                if (!flag)
                {
                    throw new Asn1Exception(222, "Type validation error in RDNSequence.");
                }
                ((AttributeTypeAndValue)this.children[index]).Encode(content);
            }
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override Asn1Element CreateChild()
        {
            Asn1Element child = new AttributeTypeAndValue();
            return child;
        }
    }
}

/*
 * Holds a SET (49) of Pkcs12Attribute children, and CreateChild returns a fresh Pkcs12Attribute on
 * each call. Encode writes the children in list order and throws Asn1Exception code 222 for any
 * entry, null included, that is not a Pkcs12Attribute.
 */
namespace Aggregates
{
    internal sealed class Pkcs12AttributeSet : ConstructedElement
    {
        public Pkcs12AttributeSet() {k = 49;}
        /// <summary>
        /// Encodes the provided PKCS12Attr to the provided bit stream.
        /// </summary>
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            for (int index = 0; index < this.children.Count; index++)
            {
                bool flag = this.children[index] is Pkcs12Attribute;
                if (!flag)
                {
                    throw new Asn1Exception(222, "Type validation error in PKCS12AttrSet.");
                }
                ((Pkcs12Attribute)this.children[index]).Encode(content);
            }
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override Asn1Element CreateChild()
        {
            Asn1Element child = new Pkcs12Attribute();
            return child;
        }
    }
}

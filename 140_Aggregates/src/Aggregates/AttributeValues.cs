/*
 * Holds a SET (49) whose children are plain Asn1Element instances, so values are kept without
 * being interpreted. Encode writes them back in list order inside one set, and CreateChild returns
 * a fresh Asn1Element on each call.
 */
namespace Aggregates
{
    internal sealed class AttributeValues : ConstructedElement
    {
        public AttributeValues() {k = 49;}
        /// <summary>
        /// Encodes the provided SetOfAttributeValues to the provided bit stream.
        /// </summary>
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            for (int index = 0; index < this.children.Count; index++)
            {
                // Every element derives from Asn1Element here, so in practice only a null entry
                // fails this test and throws Asn1Exception code 222.
                bool flag = this.children[index] is Asn1Element;
                if (!flag)
                {
                    throw new Asn1Exception(222, "Type validation error in SetOfAttributeValues.");
                }
                ((Asn1Element)this.children[index]).Encode(content);
            }
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override Asn1Element CreateChild()
        {
            Asn1Element child = new Asn1Element();
            return child;
        }
    }
}

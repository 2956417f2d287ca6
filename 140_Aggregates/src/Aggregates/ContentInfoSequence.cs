/*
 * Holds a SEQUENCE (48) of ContentInfo2 children, and CreateChild returns a fresh ContentInfo2 on
 * each call. Encode writes the children in list order and throws Asn1Exception code 222 for any
 * entry, null included, that is not a ContentInfo2.
 */
namespace Aggregates
{
    internal sealed class ContentInfoSequence : ConstructedElement
    {
        public ContentInfoSequence() {k = 48;}
        /// <summary>
        /// Encodes the provided ContentInfos to the provided bit stream.
        /// </summary>
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            for (int index = 0; index < this.children.Count; index++)
            {
                bool flag = this.children[index] is ContentInfo2;
                if (!flag)
                {
                    throw new Asn1Exception(222, "Type validation error in ContentInfos.");
                }
                ((ContentInfo2)this.children[index]).Encode(content);
            }
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override Asn1Element CreateChild()
        {
            Asn1Element child = new ContentInfo2();
            return child;
        }
    }
}

/*
 * Holds a SEQUENCE (48) of AlgorithmIdentifier2 children, and CreateChild returns a fresh
 * AlgorithmIdentifier2 on each call. Encode writes the children in list order inside one sequence
 * and throws Asn1Exception code 222 when any entry, including a null one, is not an
 * AlgorithmIdentifier2.
 */
namespace Aggregates
{
    internal sealed class AlgorithmIdentifierList : ConstructedElement
    {
        public AlgorithmIdentifierList() {k = 48;}
        public override void Encode(Asn1Writer writer)
        {
            Asn1Writer content = new Asn1Writer();
            for (int index = 0; index < this.children.Count; index++)
            {
                bool flag = this.children[index] is AlgorithmIdentifier2;
                if (!flag)
                {
                    throw new Asn1Exception(222, "Type validation error in RDNSequence.");
                }
                ((AlgorithmIdentifier2)this.children[index]).Encode(content);
            }
            content.H(k);
            writer.a(content.nu());
        }
        protected internal override Asn1Element CreateChild()
        {
            Asn1Element child = new AlgorithmIdentifier2();
            return child;
        }
    }
}

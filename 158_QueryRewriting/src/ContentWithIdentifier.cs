/*
 * Holds an AsnElement identifier followed by a BIT STRING payload inside a caller-chosen tag. Read
 * and write handle the two children in the same order, and KeyIdentifierChoice uses the class
 * under tag 161.
 */
namespace QueryRewriting
{
    internal sealed class ContentWithIdentifier
    {
        public AsnElement Identifier = new AsnElement();
        public byte[] Content = EmptyArrays.edg;

        public void ReadImplicitContent(AsnParser a, int tag)
        {
            a.BeginElement(tag);
            this.Identifier.k(a);
            this.Content = a.ReadBitString();
            // The element is closed with EndElement.
            a.EndElement();
        }

        public void WriteImplicitContent(AsnBuilder a, int tag)
        {
            a.BeginElement(tag);
            this.Identifier.B(a);
            a.WriteBitString(this.Content);
            a.EndElement();
        }        
    }
}

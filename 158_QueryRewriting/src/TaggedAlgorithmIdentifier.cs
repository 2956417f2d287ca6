/*
 * Reads and writes an OID and one raw parameters element inside a caller-chosen tag, and both are
 * required. RecipientInfoChoice uses it under tag 164, and Parameters is written back as read
 * through WriteRawContent.
 */
namespace QueryRewriting
{
    internal sealed class TaggedAlgorithmIdentifier
    {
        public string Oid = "";
        public byte[] Parameters = EmptyArrays.edg;

        public void ReadTaggedAlgorithmIdentifier(AsnParser a, int tag)
        {
            a.BeginElement(tag);
            this.Oid = a.ReadObjectIdentifier();
            this.Parameters = a.ReadRawElement();
            a.EndElement();
        }

        public void WriteTaggedAlgorithmIdentifier(AsnBuilder a, int tag)
        {
            a.BeginElement(tag);
            a.WriteObjectIdentifier(this.Oid);
            a.WriteRawContent(this.Parameters);
            a.EndElement();
        }        
    }
}

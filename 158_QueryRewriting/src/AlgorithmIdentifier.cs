/*
 * Reads and writes an OID plus one raw parameters element inside a caller-chosen tag. Read and
 * write visit the same children in the same order, and neither part is optional.
 */
namespace QueryRewriting
{
    internal sealed class AlgorithmIdentifier
    {
        public void ReadAlgorithmIdentifier(AsnParser a, int tag)
        {
            a.BeginElement(tag);
            Oid = a.ReadObjectIdentifier();
            Parameters = a.ReadRawElement();
            a.EndElement();
        }

        public void WriteAlgorithmIdentifier(AsnBuilder a, int tag)
        {
            a.BeginElement(tag);
            a.WriteObjectIdentifier(Oid);
            a.WriteRawContent(Parameters);
            a.EndElement();
        }

        public string Oid = "";
        public byte[] Parameters = EmptyArrays.edg;
    }
}

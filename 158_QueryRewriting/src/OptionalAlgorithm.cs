/*
 * Reads and writes a SEQUENCE of an OID and an optional raw parameters element. Parameters stays
 * null when absent on read and is written only when non-null, so its absence survives a round
 * trip.
 */
namespace QueryRewriting
{
    internal sealed class OptionalAlgorithm
    {
        public void ReadOptionalAlgorithm(AsnParser a)
        {
            a.BeginSequence();
            this.Oid = a.ReadObjectIdentifier();
            if (a.HasMoreChildren())
                this.Parameters = a.ReadRawElement();
            a.EndSequence();
        }

        public void WriteOptionalAlgorithm(AsnBuilder a)
        {
            a.BeginSequence();
            a.WriteObjectIdentifier(this.Oid);
            if (this.Parameters != null) a.WriteRawContent(this.Parameters);
            a.EndSequence();
        }

        public string Oid = "";
        public byte[] Parameters = null;
    }
}

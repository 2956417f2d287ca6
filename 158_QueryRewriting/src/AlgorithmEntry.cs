/*
 * Reads a SEQUENCE of raw algorithm content followed by an optional DistinguishedName; Parameters
 * stays null when the sequence ends after the first child.
 */
namespace QueryRewriting
{
    internal sealed class AlgorithmEntry
    {
        public byte[] Algorithm = EmptyArrays.edg;
        public DistinguishedName Parameters = null;

        public void ReadAlgorithmEntry(AsnParser d)
        {
            d.BeginSequence();
            this.Algorithm = d.ReadContent();
            if (d.HasMoreChildren())
            {
                this.Parameters = new DistinguishedName();
                this.Parameters.Decode(d);
            }
            d.EndSequence();
        }
    }
}

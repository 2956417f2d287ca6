/*
 * Reads and writes a SEQUENCE of an algorithm element and a digest OCTET STRING. TimestampInfo
 * uses it for its message imprint, and both methods visit the two children in the same order.
 */
namespace QueryRewriting
{
    internal sealed class DigestInfo
    {
        public void ReadDigestInfo(AsnParser decoder)
        {
            decoder.BeginSequence();
            this.Algorithm.k(decoder);
            this.Digest = decoder.ReadContent();
            decoder.EndSequence();
        }

        public void WriteDigestInfo(AsnBuilder encoder)
        {
            encoder.BeginSequence();
            this.Algorithm.B(encoder);
            encoder.WriteOctetString(this.Digest);
            encoder.EndSequence();
        }

        public AsnElement Algorithm = new AsnElement();
        public byte[] Digest = EmptyArrays.edg;
    }
}

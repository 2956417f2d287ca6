/*
 * Reads and writes a SEQUENCE of an optional algorithm element, a digest OCTET STRING and an
 * optional trailing DistinguishedName.
 */
namespace QueryRewriting
{
    internal sealed class DigestAlgorithmIdentifier
    {
        public byte[] Digest = EmptyArrays.edg;
        public AsnElement HashAlgorithm = new AsnElement();

        public DistinguishedName Parameters = null;

        public void ReadDigestAlgorithmIdentifier(AsnParser a)
        {
            a.BeginSequence();
            // Only a leading SEQUENCE (tag 48) is taken as the algorithm; otherwise the SHA-256
            // OID is assumed. Write always emits HashAlgorithm, so re-encoding makes that default
            // explicit.
            if (a.PeekTag() == 48)
                HashAlgorithm.k(a);
            else
                HashAlgorithm.r = "2.16.840.1.101.3.4.2.1";
            this.Digest = a.ReadContent();
            if (a.HasMoreChildren())
            {
                this.Parameters = new DistinguishedName();
                this.Parameters.Decode(a);
            }
            a.EndSequence();
        }

        public void WriteDigestAlgorithmIdentifier(AsnBuilder a)
        {
            a.BeginSequence();
            HashAlgorithm.B(a);
            a.WriteOctetString(this.Digest);
            if (this.Parameters != null)
                Parameters.Encode(a);
            a.EndSequence();
        }
    }
}

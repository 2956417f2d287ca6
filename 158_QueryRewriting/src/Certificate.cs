/*
 * Reads and writes a certificate as one sequence of three parts in fixed order: the to-be-signed
 * body, the signature algorithm element and the signature bits. Decode and Encode mirror each
 * other.
 */
namespace QueryRewriting
{
    internal sealed class Certificate
    {
        public TbsCertificate Tbs = new TbsCertificate();
        public AsnElement SignatureAlgorithm = new AsnElement();
        public byte[] SignatureValue = EmptyArrays.edg;

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            this.Tbs.Decode(parser);
            this.SignatureAlgorithm.k(parser);
            this.SignatureValue = parser.ReadBitString();
            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            this.Tbs.Encode(builder);
            this.SignatureAlgorithm.B(builder);
            builder.WriteBitString(this.SignatureValue);
            builder.EndSequence();
        }

    }
}

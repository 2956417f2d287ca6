/*
 * Wraps an attribute certificate body, a signature algorithm element and the signature bits inside
 * one element whose tag the caller supplies. Decode and Encode handle the parts in the same order.
 */
namespace QueryRewriting
{
    internal sealed class AttributeCertificate
    {
        public AttributeCertificateInfo Info = new AttributeCertificateInfo();
        public AsnElement SignatureAlgorithm = new AsnElement();
        public byte[] Signature = EmptyArrays.edg;

        public void Decode(AsnParser parser, int tag)
        {
            parser.BeginElement(tag);

            this.Info.Decode(parser);

            this.SignatureAlgorithm.k(parser);

            // Signature is read after Info and the algorithm, matching the write order in Encode.
            this.Signature = parser.ReadBitString();

            parser.EndElement();
        }

        public void Encode(AsnBuilder builder, int tag)
        {
            builder.BeginElement(tag);

            this.Info.Encode(builder);

            this.SignatureAlgorithm.B(builder);

            builder.WriteBitString(this.Signature);

            builder.EndElement();
        }

    }
}

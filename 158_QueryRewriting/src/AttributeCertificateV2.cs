/*
 * Frames a version 2 attribute certificate body, its signature algorithm element and the signature
 * bits inside one element with a caller-given tag. Encode writes the parts in the order Decode
 * reads them.
 */
namespace QueryRewriting
{
    internal sealed class AttributeCertificateV2
    {
        public AttributeCertificateInfoV2 Info = new AttributeCertificateInfoV2();
        public AsnElement SignatureAlgorithm = new AsnElement();
        public byte[] Signature = EmptyArrays.edg;

        public void Decode(AsnParser parser, int tag)
        {
            parser.BeginElement(tag);

            Info.Decode(parser);

            this.SignatureAlgorithm.k(parser);

            this.Signature = parser.ReadBitString();

            parser.EndElement();
        }

        public void Encode(AsnBuilder builder, int tag)
        {
            builder.BeginElement(tag);

            Info.Encode(builder);

            this.SignatureAlgorithm.B(builder);

            builder.WriteBitString(this.Signature);

            builder.EndElement();
        }
    }
}

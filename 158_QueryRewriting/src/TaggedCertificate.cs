/*
 * Frames a versioned certificate body, an algorithm element and the signature bits inside one
 * element with a caller-given tag; CertificateChoice uses it for the 0xA0 form.
 */
namespace QueryRewriting
{
    internal sealed class TaggedCertificate
    {
        public VersionedCertificate Body = new VersionedCertificate();
        public AsnElement Algorithm = new AsnElement();
        public byte[] Signature = EmptyArrays.edg;

        public void Decode(AsnParser parser, int tag)
        {
            parser.BeginElement(tag);

            this.Body.Decode(parser);

            this.Algorithm.k(parser);

            this.Signature = parser.ReadBitString();

            parser.EndElement();
        }

        public void Encode(AsnBuilder builder, int tag)
        {
            builder.BeginElement(tag);

            this.Body.Encode(builder);

            this.Algorithm.B(builder);

            builder.WriteBitString(this.Signature);

            builder.EndElement();
        }

    }
}

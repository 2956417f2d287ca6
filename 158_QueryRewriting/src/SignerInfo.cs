/*
 * Reads and writes one signer entry as a sequence: version, identifier, digest algorithm, optional
 * signed attributes, signature algorithm, signature bytes and optional unsigned attributes. Decode
 * records the raw bytes of the signed-attribute block in Trailer, and Encode sets the attribute
 * set tags to 0xA0 and 0xA1 before writing them.
 */
namespace QueryRewriting
{
    internal sealed class SignerInfo
    {
        public int Version = 0;

        public SignerIdentifier Identifier = new SignerIdentifier();
        public AsnElement DigestAlgorithm = new AsnElement();

        public AttributeSet3 SignedAttributes = null;
        public AsnElement SignatureAlgorithm = new AsnElement();

        public byte[] Signature = EmptyArrays.edg;

        public AttributeSet3 UnsignedAttributes = null;

        public byte[] Trailer = EmptyArrays.edg;

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            this.Version = parser.DecodeInteger();

            this.Identifier.Decode(parser);

            this.DigestAlgorithm.k(parser);

            int tag = parser.PeekTag();
            // Signed attributes are present only under tag 160 (0xA0). BeginRawData and EndRawData
            // bracket them so that Trailer holds the bytes of that block.
            if (tag == 160)
            {
                parser.BeginRawData();
                this.SignedAttributes = new AttributeSet3(tag);
                this.SignedAttributes.ReadAttributes(parser);

                this.Trailer = parser.EndRawData();
            }

            this.SignatureAlgorithm.k(parser);

            this.Signature = parser.ReadContent();

            // Unsigned attributes come last and only under tag 161 (0xA1); any other trailing tag
            // is left unread before EndSequence.
            if (parser.HasMoreChildren())
            {
                tag = parser.PeekTag();
                if (tag == 161)
                {
                    this.UnsignedAttributes = new AttributeSet3(tag);
                    this.UnsignedAttributes.ReadAttributes(parser);
                }
            }

            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            builder.WriteInteger(this.Version);
            this.Identifier.Encode(builder);
            this.DigestAlgorithm.B(builder);

            if (this.SignedAttributes != null)
            {
                this.SignedAttributes.Tag = 0xA0;
                this.SignedAttributes.WriteAttributes(builder);
            }

            this.SignatureAlgorithm.B(builder);

            builder.WriteOctetString(this.Signature);

            if (this.UnsignedAttributes != null)
            {
                this.UnsignedAttributes.Tag = 0xA1;
                this.UnsignedAttributes.WriteAttributes(builder);
            }

            builder.EndSequence();
        }

    }
}

/*
 * Decodes and encodes a version 2 attribute certificate body as one sequence in fixed order:
 * version, holder, issuer, algorithm, serial, validity and attributes, then two optional trailers.
 * Holder and Issuer are always present as objects, so their own Decode and Encode choose the inner
 * form.
 */
namespace QueryRewriting
{
    internal sealed class AttributeCertificateInfoV2
    {
        /// <summary>
        /// Defaults to 1, but Decode always overwrites it with the integer it reads first.
        /// </summary>
        public int Version = 1;

        public HolderSource Holder = new HolderSource();
        public AttributeCertIssuer Issuer = new AttributeCertIssuer();
        public AsnElement SignatureAlgorithm = new AsnElement();
        public byte[] SerialNumber = EmptyArrays.edg;
        public DateRange Validity = new DateRange();

        public byte[] IssuerUniqueId = null;

        public System.Collections.Generic.List<Extension> Extensions = null;
        public AttributeSet3 Attributes = new AttributeSet3(48);

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            this.Version = parser.DecodeInteger();
            this.Holder.Decode(parser);

            this.Issuer.Decode(parser);

            this.SignatureAlgorithm.k(parser);

            this.SerialNumber = parser.ReadContent();

            this.Validity.Decode(parser);
            this.Attributes.ReadAttributes(parser);

            // Each optional check runs once and in this order, so tag 3 is only recognized ahead
            // of tag 48, and each peek is guarded by HasMoreChildren.
            if (parser.HasMoreChildren() && parser.PeekTag() == 3)
            {
                this.IssuerUniqueId = parser.ReadBitString();
            }

            if (parser.HasMoreChildren() && parser.PeekTag() == 48)
            {
                this.Extensions = new System.Collections.Generic.List<Extension>();
                Extension.DecodeList(parser, this.Extensions);
            }

            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            builder.WriteInteger(this.Version);

            this.Holder.Encode(builder);

            this.Issuer.Encode(builder);

            this.SignatureAlgorithm.B(builder);

            builder.WriteInteger(this.SerialNumber);

            this.Validity.Encode(builder);
            this.Attributes.WriteAttributes(builder);

            if (this.IssuerUniqueId != null)
            {
                builder.WriteBitString(this.IssuerUniqueId);
            }

            if (this.Extensions != null)
            {
                Extension.EncodeList(this.Extensions, builder);
            }

            builder.EndSequence();
        }

    }
}

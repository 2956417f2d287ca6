/*
 * Reads and writes the to-be-signed part of a certificate as one sequence: an optional, explicitly
 * tagged version, then serial, algorithm, issuer, validity, subject and key info in fixed order,
 * then optional unique ids and extensions. Decode accepts the trailing items by tag in a loop, and
 * Encode writes only those that are non-null.
 */
namespace QueryRewriting
{
    internal sealed class TbsCertificate
    {
        public int Version = 0;
        public byte[] SerialNumber = EmptyArrays.edg;
        public AsnElement SignatureAlgorithm = new AsnElement();
        public MBD Issuer = new MBD();
        public Validity ValidityPeriod = new Validity();
        public MBD Subject = new MBD();
        public SubjectPublicKeyInfo PublicKeyInfo = new SubjectPublicKeyInfo();
        public byte[] IssuerUniqueId = null;
        public byte[] SubjectUniqueId = null;

        public System.Collections.Generic.List<Extension> Extensions = null;

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            int tag = parser.PeekTag();

            // The version sits inside a 0xA0 wrapper and is optional; without it Version is 0.
            // Encode writes the wrapper only for a non-zero version, so it reproduces both cases;
            // for example, version 2 is written as 0xA0 around the integer 2.
            if (tag == 0xA0)
            {
                parser.BeginElement(0xA0);
                this.Version = parser.DecodeInteger();
                parser.EndElement();
            }
            else
            {
                this.Version = 0;
            }

            this.SerialNumber = parser.ReadOctetString();
            this.SignatureAlgorithm.k(parser);
            this.Issuer.r(parser);
            this.ValidityPeriod.Decode(parser);
            this.Subject.r(parser);
            this.PublicKeyInfo.Decode(parser);

            // Trailing tags 129 (0x81) and 130 (0x82) fill the issuer and subject unique ids, 163
            // (0xA3) wraps the extension list, and any other tag throws 446. A repeated tag
            // overwrites the earlier value.
            while (parser.HasMoreChildren())
            {
                tag = parser.PeekTag();
                if (tag == 129)
                {
                    this.IssuerUniqueId = parser.ReadBitString();
                }
                else if (tag == 130)
                {
                    this.SubjectUniqueId = parser.ReadBitString();
                }
                else if (tag == 163)
                {
                    // The extensions sit in two layers: the 0xA3 wrapper opened here and the
                    // tag-48 list element opened by Extension.DecodeList.
                    parser.BeginElement(tag);
                    this.Extensions = new System.Collections.Generic.List<Extension>();
                    Extension.DecodeList(parser, this.Extensions);
                    parser.EndElement();
                }
                else
                {
                    throw new As4Exception(446, "Unsupported TBSCertificate tag " + tag);
                }
            }

            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            if (this.Version != 0)
            {
                builder.BeginElement(0xA0);
                builder.WriteInteger(this.Version);
                builder.EndElement();
            }

            builder.WriteInteger(this.SerialNumber);
            this.SignatureAlgorithm.B(builder);
            this.Issuer.N(builder);
            this.ValidityPeriod.Encode(builder);
            this.Subject.N(builder);
            this.PublicKeyInfo.Encode(builder);
            if (this.IssuerUniqueId != null)
            {
                builder.WriteTaggedBitString(129, this.IssuerUniqueId);
            }

            if (this.SubjectUniqueId != null)
            {
                builder.WriteTaggedBitString(130, this.SubjectUniqueId);
            }

            if (this.Extensions != null)
            {
                builder.BeginElement(0xA3);
                Extension.EncodeList(this.Extensions, builder);
                builder.EndElement();
            }

            builder.EndSequence();
        }

    }
}

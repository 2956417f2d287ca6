/*
 * Holds one of five certificate forms, chosen on decode by the next tag and on encode by which
 * field is set. Tags 0xA0 to 0xA3 select the tagged forms and any other tag is read as a plain
 * certificate; Encode checks the fields in that same order and writes the first non-null one.
 */
namespace QueryRewriting
{
    internal sealed class CertificateChoice
    {
        public TaggedCertificate OtherCertificate = null;
        public AttributeCertificate AttributeCert = null;
        public AttributeCertificateV2 AttributeCertV2 = null;
        public OtherCertFormat OtherFormat = null;
        public Certificate PlainCertificate = null;

        public void Decode(AsnParser parser)
        {
            int tag = parser.PeekTag();
            if (tag == 0xA0)
            {
                this.OtherCertificate = new TaggedCertificate();
                this.OtherCertificate.Decode(parser, tag);
            }
            else if (tag == 0xA1)
            {
                // The whole 0xA1 element is read first and then decoded from a copy with its own
                // parser, so the outer parser is already past it in either case. An exception from
                // that inner decode is caught here and not passed on.
                byte[] raw = parser.ReadRawElement();
                try
                {
                    AsnParser inner = new AsnParser(raw);
                    this.AttributeCert = new AttributeCertificate();
                    this.AttributeCert.Decode(inner, tag);
                }
                catch (System.Exception)
                {
                }
            }
            else if (tag == 0xA2)
            {
                this.AttributeCertV2 = new AttributeCertificateV2();
                this.AttributeCertV2.Decode(parser, tag);
            }
            else if (tag == 0xA3)
            {
                this.OtherFormat = new OtherCertFormat();
                this.OtherFormat.Decode(parser, tag);
            }
            else
            {
                // Any tag outside 0xA0 to 0xA3 falls through to Certificate.Decode, which opens a
                // sequence.
                this.PlainCertificate = new Certificate();
                this.PlainCertificate.Decode(parser);
            }
        }

        public void Encode(AsnBuilder builder)
        {
            if (this.OtherCertificate != null)
            {
                this.OtherCertificate.Encode(builder, 0xA0);
            }
            else if (this.AttributeCert != null)
            {
                this.AttributeCert.Encode(builder, 0xA1);
            }
            else if (this.AttributeCertV2 != null)
            {
                this.AttributeCertV2.Encode(builder, 0xA2);
            }
            else if (this.OtherFormat != null)
            {
                this.OtherFormat.Encode(builder, 0xA3);
            }
            else if (this.PlainCertificate != null)
            {
                this.PlainCertificate.Encode(builder);
            }
            else
            {
                // Reached when all five fields are null, as with a fresh instance.
                throw new As4Exception(445, "Empty CertificateChoices");
            }
        }

    }
}

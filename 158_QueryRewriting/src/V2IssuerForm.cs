/*
 * Reads and writes a caller-tagged element with up to three optional parts: a general-name list
 * under tag 48, an issuer name under 0xA0 and an issuer digest under 0xA1. Decode checks each part
 * once and in that order, guarding each peek with HasMoreChildren. Encode writes back only the
 * non-null parts in the same order, so an empty element round-trips with all three null.
 */
namespace QueryRewriting
{
    internal sealed class V2IssuerForm
    {
        public System.Collections.Generic.List<GeneralName> EntityNames = null;
        public DistinguishedName IssuerName = null;
        public ObjectDigestInfo IssuerDigest = null;

        public void Decode(AsnParser parser, int tag)
        {
            parser.BeginElement(tag);

            if (parser.HasMoreChildren() && parser.PeekTag() == 48)
            {
                this.EntityNames = new System.Collections.Generic.List<GeneralName>();
                GeneralName.DecodeList(parser, this.EntityNames);
            }

            if (parser.HasMoreChildren() && parser.PeekTag() == 0xA0)
            {
                this.IssuerName = new DistinguishedName();
                this.IssuerName.DecodeTagged(parser, 0xA0);
            }

            if (parser.HasMoreChildren() && parser.PeekTag() == 0xA1)
            {
                this.IssuerDigest = new ObjectDigestInfo();
                this.IssuerDigest.Decode(parser, 0xA1);
            }

            parser.EndElement();
        }

        public void Encode(AsnBuilder builder, int tag)
        {
            builder.BeginElement(tag);
            if (this.EntityNames != null)
            {
                GeneralName.EncodeList(this.EntityNames, builder);
            }

            if (this.IssuerName != null)
            {
                this.IssuerName.EncodeTagged(builder, 0xA0);
            }

            if (this.IssuerDigest != null)
            {
                this.IssuerDigest.Encode(builder, 0xA1);
            }

            builder.EndElement();
        }

    }
}

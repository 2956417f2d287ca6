/*
 * Holds a CMS signer identifier CHOICE: a subject key identifier under primitive tag [0] (128), or
 * an issuer-and-serial SEQUENCE for any other tag. Decode fills one field. Encode prefers
 * IssuerAndSerialNumber, then the key identifier, and throws PgpException when neither is set.
 */
namespace QueryRewriting
{
    /// <summary> CMS SignerIdentifier: issuer and serial number, or subject key identifier [0]</summary>
    internal sealed class SignerIdentifier
    {
        public void Decode(Asn1Parser parser)
        {
            int sTag = parser.ReadTag();

            if (sTag == 128)
            {
                SubjectKeyIdentifier = parser.ReadValueBytes();
            }
            else
            {
                IssuerAndSerialNumber = new PrimitiveValue();
                IssuerAndSerialNumber.Decode(parser);
            }
        }

        public void Encode(Asn1Builder builder)
        {
            if (IssuerAndSerialNumber != null)
            {
                IssuerAndSerialNumber.Encode(builder);
            }
            else if (SubjectKeyIdentifier != null)
            {
                // The key identifier bytes are written as one primitive [0] element.
                builder.WriteElement(128, this.SubjectKeyIdentifier);
            }
            else
            {
                throw new PgpException(445, "SignerIdentifier must be specified.");
            }
        }

        public PrimitiveValue IssuerAndSerialNumber = null;
        public byte[] SubjectKeyIdentifier = null;
    }
}

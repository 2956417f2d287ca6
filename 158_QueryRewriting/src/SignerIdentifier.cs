/*
 * Holds a signer identity in one of two forms: a raw key identifier under tag 128, or an
 * issuer-and-serial sequence for any other tag. Encode prefers IssuerSerial when both are set and
 * throws 445 when neither is.
 */
namespace QueryRewriting
{
    internal sealed class SignerIdentifier
    {
        public IssuerAndSerialNumber IssuerSerial = null;

        public byte[] SubjectKeyIdentifier = null;

        public void Decode(AsnParser parser)
        {
            int tag = parser.PeekTag();
            if (tag == 128)
            {
                this.SubjectKeyIdentifier = parser.ReadContent();
            }
            else
            {
                this.IssuerSerial = new IssuerAndSerialNumber();

                this.IssuerSerial.Decode(parser);
            }
        }

        public void Encode(AsnBuilder builder)
        {
            if (this.IssuerSerial != null)
            {
                this.IssuerSerial.Encode(builder);
            }
            else if (this.SubjectKeyIdentifier != null)
            {
                // The key identifier goes out under tag 128, the same tag Decode checks for.
                builder.WriteElement(128, this.SubjectKeyIdentifier);
            }
            else
            {
                throw new As4Exception(445, "SignerIdentifier must be specified.");
            }
        }

    }
}

/*
 * Handles one entry of a CMS certificate set. The next tag chooses the form: an extended
 * certificate ([0], 160), a version 1 attribute certificate ([1], 161), a version 2 attribute
 * certificate ([2], 162), an other-format certificate ([3], 163), or, for any other tag, a plain
 * X.509 certificate. Decode fills exactly one field and leaves the rest null. Encode writes the
 * first non-null field in that same order and throws PgpException when all are null.
 */
using System;

namespace QueryRewriting
{
    /// <summary>CertificateChoices as defined in RFC 5652</summary>
    internal sealed class CertificateRecord
    {
        public void Decode(Asn1Parser parser)
        {
            int attTag = parser.ReadTag();

            if (attTag == 160)
            {
                ExtendedCertificate = new ExtendedCertificate();
                ExtendedCertificate.Decode(parser, attTag);
            }
            else if (attTag == 161)
            {
                // For [1] the whole element is taken as bytes and decoded by a separate parser, so
                // the outer parser has already moved past it whatever happens inside.
                byte[] certTmp = parser.ReadOctetString();
                try
                {
                    Asn1Parser certBuf = new Asn1Parser(certTmp);

                    AttributeCertificateV1 = new AttributeCertificateV1();
                    // The field is assigned before Decode runs, so if decoding throws, the
                    // exception is caught below and the object keeps whatever was read so far.
                    AttributeCertificateV1.Decode(certBuf, attTag);
                }
                catch (Exception)
                {
                }
            }
            else if (attTag == 162)
            {
                AttributeCertificateV2 = new AttributeCertificateV2();
                AttributeCertificateV2.Decode(parser, attTag);
            }
            else if (attTag == 163)
            {
                OtherCertificate = new OtherCertificateFormat();
                OtherCertificate.Decode(parser, attTag);
            }
            else
            {
                // Any unlisted tag, including a plain SEQUENCE (48), goes to CertificateItem.
                Certificate = new CertificateItem();
                Certificate.Decode(parser);
            }
        }

        public void Encode(Asn1Builder builder)
        {
            // If several fields were set in code, only the first one in this order is written.
            if (ExtendedCertificate != null)
            {
                ExtendedCertificate.Encode(builder, 160);
            }
            else if (AttributeCertificateV1 != null)
            {
                AttributeCertificateV1.Encode(builder, 161);
            }
            else if (AttributeCertificateV2 != null)
            {
                AttributeCertificateV2.Encode(builder, 162);
            }
            else if (OtherCertificate != null)
            {
                OtherCertificate.Encode(builder, 163);
            }
            else if (Certificate != null)
            {
                Certificate.Encode(builder);
            }
            else
            {
                throw new PgpException(445, "Empty CertificateChoices");
            }
        }

        public CertificateItem Certificate = null;
        public ExtendedCertificate ExtendedCertificate = null;		// [0]
        public AttributeCertificateV1 AttributeCertificateV1 = null;		// [1]
        public AttributeCertificateV2 AttributeCertificateV2 = null;		// [2]
        public OtherCertificateFormat OtherCertificate = null;		// [3]
    }
}

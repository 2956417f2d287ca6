/*
 * Reads and writes a certificate in another format inside an element whose tag the caller supplies
 * (163 from CertificateRecord): the format OID, then the certificate as raw element bytes that are
 * never interpreted and are written back as they are.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    ///  OtherCertificateFormat ::= SEQUENCE {
    ///     otherCertFormat OBJECT IDENTIFIER,
    ///     otherCert       ANY DEFINED BY otherCertFormat }
    /// </summary>
    internal sealed class OtherCertificateFormat
    {
        public void Decode(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            FormatOid = parser.ReadOid();
            // The element after the OID is taken whole, whatever its type.
            Certificate = parser.ReadOctetString();

            parser.EndElement();
        }

        public void Encode(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            builder.WriteOidString(FormatOid);
            builder.WriteRawContent(Certificate);

            builder.EndElement();
        }

        public String FormatOid = "";
        public byte[] Certificate = CryptoSettings.a;
    }
}

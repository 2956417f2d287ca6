/*
 * Wraps an extended certificate in an element whose tag the caller supplies (160 from
 * CertificateRecord). It holds the info, the signature algorithm and the signature BIT STRING,
 * read and written in that order.
 */
namespace QueryRewriting
{
    /// <summary>
    /// Extended certificate: info, signature algorithm and signature.
    /// </summary>
    internal sealed class ExtendedCertificate
    {
        public void Decode(Asn1Parser parser, int tag)
        {
            // ExpectTag takes the caller's tag in place of a SEQUENCE header, and EndElement
            // closes it after the signature.
            parser.ExpectTag(tag);

            Info.Decode(parser);
            SignatureAlgorithm.Decode(parser);
            Signature = parser.ReadBitString();

            parser.EndElement();
        }

        public void Encode(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            Info.Encode(builder);
            SignatureAlgorithm.Encode(builder);
            builder.WriteBitString(Signature);

            builder.EndElement();
        }

        public ExtendedCertificateInfo Info = new ExtendedCertificateInfo();
        public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
        public byte[] Signature = CryptoSettings.a;
    }
}

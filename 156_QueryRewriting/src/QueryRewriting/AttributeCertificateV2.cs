/*
 * Reads and writes a version 2 attribute certificate inside an element whose tag the caller
 * supplies. Its body is AttributeCertificateInfo, followed by the signature algorithm and the
 * signature BIT STRING, in the same order for decoding and encoding.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// Version 2 attribute certificate as defined in RFC 3281
    /// </summary>
    internal sealed class AttributeCertificateV2
    {
        public void Decode(Asn1Parser parser, int tag)
        {
            // CertificateRecord passes 162 ([2]) here. That tag stands in for the outer SEQUENCE
            // header, and EndElement closes it after the signature.
            parser.ExpectTag(tag);

            Info.Decode(parser);
            this.SignatureAlgorithm.Decode(parser);
            Signature = parser.ReadBitString();

            parser.EndElement();
        }

        public void Encode(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            Info.Encode(builder);
            this.SignatureAlgorithm.Encode(builder);
            builder.WriteBitString(Signature);

            builder.EndElement();
        }

        public AttributeCertificateInfo Info = new AttributeCertificateInfo();
        public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
        public byte[] Signature = CryptoSettings.a;
    }
}

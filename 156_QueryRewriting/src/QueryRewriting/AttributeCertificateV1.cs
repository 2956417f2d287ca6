/*
 * Reads and writes a version 1 attribute certificate inside an element whose tag the caller
 * supplies. The element holds the info, the signature algorithm and the signature BIT STRING, in
 * that order for both directions.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// Version 1 attribute certificate
    /// </summary>
    internal sealed class AttributeCertificateV1
    {
        public void Decode(Asn1Parser parser, int tag)
        {
            // CertificateRecord passes 161 here. That tag takes the place of a SEQUENCE header, so
            // no BeginSequence is used.
            parser.ExpectTag(tag);

            Info.Decode(parser);
            SignatureAlgorithm.Decode(parser);
            Signature = parser.ReadBitString();

            parser.EndElement();
        }

        public void Encode(Asn1Builder builder, int tag)
        {
            // The caller must pass the same tag it decoded with, or the output will not match the
            // input.
            builder.BeginElement(tag);

            Info.Encode(builder);	// Sequence
            SignatureAlgorithm.Encode(builder);	// Sequence
            builder.WriteBitString(Signature);

            builder.EndElement();
        }

        public AttributeCertificateInfoV1 Info = new AttributeCertificateInfoV1();
        public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
        public byte[] Signature = CryptoSettings.a;
    }
}

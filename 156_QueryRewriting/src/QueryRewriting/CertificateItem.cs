/*
 * Reads and writes a whole X.509 certificate: a SEQUENCE of the TBS part, the signature algorithm
 * and the signature BIT STRING, in that order for both directions.
 */
namespace QueryRewriting
{
    /// <summary> X.509 certificate: TBSCertificate, signature algorithm and signature value.</summary>
    internal sealed class CertificateItem
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();

            TbsCertificate.Decode(parser);
            SignatureAlgorithm.Decode(parser);
            Signature = parser.ReadBitString();

            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            TbsCertificate.Encode(builder);
            SignatureAlgorithm.Encode(builder);
            builder.WriteBitString(Signature);

            builder.EndSequence();
        }

        public TbsCertificate TbsCertificate = new TbsCertificate();
        public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
        /// <summary>
        /// Encode writes this value back as stored. Nothing here recomputes it when TbsCertificate
        /// changes.
        /// </summary>
        public byte[] Signature = CryptoSettings.a;
    }
}

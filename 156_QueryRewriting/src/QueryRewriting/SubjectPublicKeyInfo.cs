/*
 * Reads and writes a public key description, a SEQUENCE of an algorithm identifier and the key BIT
 * STRING, and compares two such descriptions.
 */
using System;

namespace QueryRewriting
{
    /// <summary> SubjectPublicKeyInfo: algorithm identifier and public key bits.</summary>
    internal sealed class SubjectPublicKeyInfo
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();

            Algorithm.Decode(parser);
            PublicKey = parser.ReadBitString();

            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            Algorithm.Encode(builder);
            builder.WriteBitString(PublicKey);

            builder.EndSequence();
        }

        /// <summary>
        /// Only the two AlgorithmOid values and the key bytes, checked with StringHelper2.GG, take
        /// part in the comparison; other AlgorithmIdentifier data is ignored. Null or another type
        /// gives false.
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            bool result = false;
            if (obj is SubjectPublicKeyInfo)
            {
                SubjectPublicKeyInfo other = (SubjectPublicKeyInfo)obj;
                result = other.Algorithm.AlgorithmOid.Equals(Algorithm.AlgorithmOid) && StringHelper2.GG(other.PublicKey, PublicKey);
            }

            return result;
        }

        public AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
        public byte[] PublicKey = CryptoSettings.a;
    }
}

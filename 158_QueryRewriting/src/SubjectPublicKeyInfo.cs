/*
 * Reads and writes a public key as a sequence of an algorithm element and key bits, and compares
 * two such keys by both parts.
 */
namespace QueryRewriting
{
    internal sealed class SubjectPublicKeyInfo
    {
        public AsnElement Algorithm = new AsnElement();
        public byte[] SubjectPublicKey = EmptyArrays.edg;

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            this.Algorithm.k(parser);
            this.SubjectPublicKey = parser.ReadBitString();
            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            this.Algorithm.B(builder);
            builder.WriteBitString(this.SubjectPublicKey);
            builder.EndSequence();
        }

        /// <summary>
        /// Returns true only when the Algorithm.r values are equal by Equals and StringHelper.B
        /// accepts the two key byte arrays; any other type, including null, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ( ! (obj is SubjectPublicKeyInfo))
            {
                return false;
            }

            SubjectPublicKeyInfo other = (SubjectPublicKeyInfo)obj;
            if (other.Algorithm.r.Equals(this.Algorithm.r))
            {
                if (StringHelper.B(other.SubjectPublicKey, this.SubjectPublicKey))
                {
                    return true;
                }
            }

            return false;
        }

    }
}

namespace QueryEngine
{
    /// <summary>
    /// Subject public key bit string.
    /// </summary>
    internal sealed class SubjectPublicKeyBitString : CGh
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SubjectPublicKeyBitString()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="bits">Bit string.</param>
        public SubjectPublicKeyBitString(byte[] bits) : base(bits)
        {
        }
    }
}

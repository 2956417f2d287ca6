/*
 * RSA key parts, with the public exponent as a uint and all other parts as byte arrays; a public
 * key uses only publicExponent and modulus.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct RsaKey {
        
        public uint publicExponent;
        
        public byte[] modulus;
        
        public byte[] prime1;
        
        public byte[] prime2;
        
        /// <summary>
        /// Chinese remainder values: exponent1 is d mod (p-1), exponent2 is d mod (q-1), and
        /// coefficient is the inverse of q mod p.
        /// </summary>
        public byte[] exponent1;
        
        public byte[] exponent2;
        
        public byte[] coefficient;
        
        public byte[] privateExponent;
    }
}

/*
 * Mirrors the CryptoAPI RSAPUBKEY header: magic, modulus length in bits (2048 means 256 modulus
 * bytes), and public exponent.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct RSAPUBKEY {
        
        public int magic;

        public int bitlen;

        public int pubexp;
    }
}

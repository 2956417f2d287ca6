#region Using


#endregion

namespace QueryRewriting
{
    /// <summary>
    /// Constants for the OpenPGP packages.
    /// </summary>
    internal sealed class AlgorithmTables
    {
        public AlgorithmTables()
        {
        }

        /// <summary>OpenPGP hash algorithm constants.</summary>
        public static byte[] SymmetricCipherIds = { 8, 9, 10, 11, 2, 1, 3, 12, 14 };

        /// <summary>OpenPGP hash algorithm constants (RFC 4880).</summary>
        public static byte[] CipherIdsShort = { 8, 9, 10, 11, 2, 1, 3 };

        /// <summary>OpenPGP hash algorithm constants (SHA-2 and SHA-1 only).</summary>
        public static byte[] CipherIdsTiny = { 8, 9, 10, 2 };

        /// <summary>OpenPGP public key algorithm constants.</summary>
        public static byte[] HashIds = { 1, 16, 17, 19, 22, 27, 28 };

        /// <summary>OpenPGP signature algorithm constants.</summary>
        public static byte[] HashIdsShort = { 1, 17, 19 };

        /// <summary>OpenPGP symmetric key algorithm constants.</summary>
        public static byte[] CompressionIds = { 9, 8, 7, 4, 10, 1, 2, 3 };

        /// <summary>OpenPGP symmetric key algorithm constants (AES only).</summary>
        public static byte[] CompressionIdsShort = { 9, 8, 7 };

        /// <summary>OpenPGP symmetric key algorithm constants (Triple-DES and AES).</summary>
        public static byte[] CompressionIdsAlt = { 2, 9, 8, 7 };

        /// <summary>
        /// Shares the array from CryptoSettings, so changes to it show in both places.
        /// </summary>
        public static byte[] DefaultIds = CryptoSettings.DefaultSymmetricAlgorithms;

        /// <summary>
        /// OpenPGP compression algorithm preference list.
        /// </summary>
        public static byte[] SpecialIds = { 1, 2, 3, 0 };

        /// <summary>
        /// OpenPGP AEAD preference list as pairs of symmetric algorithm and AEAD mode.
        /// </summary>
        public static byte[] SignatureIds = { 9, 2, 9, 3, 8, 2, 8, 3, 7, 2, 7, 3 };

        /// <summary>NIST P-256 oid = 1.2.840.10045.3.1.7</summary>
		public static byte[] EcPublicKeyOid = { 0x2A, unchecked((byte)0x86), 0x48, unchecked((byte)0xCE), 0x3D, 0x03, 0x01, 0x07 };
        /// <summary>NIST P-384 oid = 1.3.132.0.34</summary>
		public static byte[] CurveOidA = { 0x2B, unchecked((byte)0x81), 0x04, 0x00, 0x22 };
        /// <summary>NIST P-521 oid = 1.3.132.0.35</summary>
		public static byte[] CurveOidB = { 0x2B, unchecked((byte)0x81), 0x04, 0x00, 0x23};
        /// <summary>secp256k1 oid = 1.3.132.0.10</summary>
        public static byte[] CurveOidC = { 0x2B, unchecked((byte)0x81), 0x04, 0x00, 0x0A };
        /// <summary>Ed25519 oid = 1.3.6.1.4.1.11591.15.1</summary>
        public static byte[] OidKeyA = { 0x2B, 0x06, 0x01, 0x04, 0x01, unchecked((byte)0xDA), 0x47, 0x0F, 0x01 };
        /// <summary>Curve25519 oid = 1.3.6.1.4.1.3029.1.5.1</summary>
		public static byte[] OidKeyB = { 0x2B, 0x06, 0x01, 0x04, 0x01, unchecked((byte) 0x97), 0x55, 0x01, 0x05, 0x01};
        /// <summary>brainpoolP256r1 oid = 1.3.36.3.3.2.8.1.1.7</summary>
        public static byte[] OidCertA = { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x07 };
        /// <summary>brainpoolP384r1 oid = 1.3.36.3.3.2.8.1.1.11</summary>
		public static byte[] OidCertB = { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0B };
        /// <summary>brainpoolP512r1 oid = 1.3.36.3.3.2.8.1.1.13</summary>
		public static byte[] OidCertC = { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0D};
    }
}

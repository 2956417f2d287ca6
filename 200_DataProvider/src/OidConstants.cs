/*
 * Shared static byte arrays: the first eight list algorithm identifiers in order, and the others
 * hold encoded curve object identifiers.
 */
namespace DataProvider
{
    /// <summary>
    /// Preferred algorithm lists and curve OIDs used for OpenPGP keys.
    /// </summary>
    internal sealed class OidConstants
    {
        public static byte[] HashAlgorithms = { 2, 8, 9, 10, 11, 1, 3 };
        /// <summary>
        /// Each Fips list, and DefaultSymmetricAlgorithms, holds only values that also appear in
        /// the matching full list.
        /// </summary>
        public static byte[] FipsHashAlgorithms = { 8, 9, 10, 2 };
        public static byte[] PublicKeyAlgorithms = { 1, 16, 17, 19, 22 };
        public static byte[] FipsPublicKeyAlgorithms = { 1, 17, 19 };
        public static byte[] SymmetricAlgorithms = { 3, 2, 9, 8, 7, 4, 10, 1 };
        public static byte[] FipsSymmetricAlgorithms = { 9, 8, 7 };
        public static byte[] DefaultSymmetricAlgorithms = { 2, 9, 8, 7 };
        /// <summary>
        /// UserIdentity copies all four entries when a user id has no self-signature.
        /// </summary>
        public static byte[] CompressionAlgorithms = { 1, 2, 3, 0 };
        public static byte[] CurveP256Oid = { 0x2a, unchecked(0x86), 0x48, unchecked(0xce), 0x3d, 0x03, 0x01, 0x07 };
        public static byte[] CurveP384Oid = { 0x2b, unchecked(0x81), 0x04, 0x00, 0x22 };
        public static byte[] CurveP521Oid = { 0x2b, unchecked(0x81), 0x04, 0x00, 0x23 };
        public static byte[] CurveSecp256k1Oid = { 0x2b, unchecked(0x81), 0x04, 0x00, 0x0a };
        public static byte[] Ed25519Oid = { 0x2b, 0x06, 0x01, 0x04, 0x01, unchecked(0xda), 0x47, 0x0f, 0x01 };
        public static byte[] Curve25519Oid = { 0x2b, 0x06, 0x01, 0x04, 0x01, unchecked(0x97), 0x55, 0x01, 0x05, 0x01 };
        public static byte[] BrainpoolP256r1Oid = { 0x2b, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x07 };
        public static byte[] BrainpoolP384r1Oid = { 0x2b, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0b };
        public static byte[] BrainpoolP512r1Oid = { 0x2b, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0d };
    }
}

/*
 * Shared static tables of algorithm identifier bytes and curve OID bytes, grouped by the
 * preference or curve each field name gives.
 */
namespace Compression
{
  internal sealed class KeyAlgorithmData
  {
    /// <summary>
    /// Public static arrays, so every user of the class shares the same instances.
    /// </summary>
    public static byte[] SymmetricAlgorithmPreferences = new byte[]{2, 8, 9, 10, 11, 1, 3};
    public static byte[] HashAlgorithmPreferences = new byte[]{8, 9, 10, 2};
    public static byte[] CompressionAlgorithmPreferences = new byte[]{1, 16, 17, 19, 22};
    public static byte[] AeadAlgorithmPreferences = new byte[]{1, 17, 19};
    public static byte[] ExtendedSymmetricAlgorithms = new byte[]{3, 2, 9, 8, 7, 4, 10, 1};
    public static byte[] SymmetricAlgorithmsAes = new byte[]{9, 8, 7};
    public static byte[] SymmetricAlgorithmsLegacy = new byte[]{2, 9, 8, 7};
    /// <summary>
    /// CertifiedUserId.EncodeHeader writes this table with a count of 4 when it has no primary
    /// signature.
    /// </summary>
    public static byte[] PublicKeyAlgorithms = new byte[]{1, 2, 3, 0};
    public static byte[] EcdsaP256Oid = new byte[]{42, 134, 72, 206, 61, 3, 1, 7};
    public static byte[] SecP384r1Oid = new byte[]{43, 129, 4, 0, 34};
    public static byte[] SecP521r1Oid = new byte[]{43, 129, 4, 0, 35};
    public static byte[] SecP256k1Oid = new byte[]{43, 129, 4, 0, 10};
    public static byte[] Ed25519Oid = new byte[]{43, 6, 1, 4, 1, 218, 71, 15, 1};
    public static byte[] X25519Oid = new byte[]{43, 6, 1, 4, 1, 151, 85, 1, 5, 1};
    public static byte[] BrainpoolP256r1Oid = new byte[]{43, 36, 3, 3, 2, 8, 1, 1, 7};
    public static byte[] BrainpoolP384r1Oid = new byte[]{43, 36, 3, 3, 2, 8, 1, 1, 11};
    public static byte[] BrainpoolP512r1Oid = new byte[]{43, 36, 3, 3, 2, 8, 1, 1, 13};
    public KeyAlgorithmData()
    {
    }
  }
}

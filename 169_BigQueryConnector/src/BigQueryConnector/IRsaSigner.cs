/*
 * Wraps an RSA key held as RSAParameters for import, export, generation and clearing, and signs,
 * verifies, encrypts and decrypts with it.
 */
using System.Security.Cryptography;

namespace BigQueryConnector
{
    internal interface IRsaSigner
    {
        void ImportParameters(RSAParameters parameters);
        void Clear();
        RSAParameters ExportParameters();
        RSAParameters GenerateKey(int keySize);
        byte[] Encrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string maskHashAlgorithm);
        byte[] Decrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string maskHashAlgorithm);
        /// <summary>
        /// maskHashAlgorithm and saltLength are the settings that PSS signing needs, alongside the
        /// usePss choice.
        /// </summary>
        byte[] Sign(byte[] hash, string hashAlgorithm, bool usePss, string maskHashAlgorithm, int saltLength);
        bool Verify(byte[] hash, byte[] signature, string hashAlgorithm, bool usePss, string maskHashAlgorithm, int saltLength, bool strict);
    }
}

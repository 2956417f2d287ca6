/*
 * Holds a DSA key that can be imported, exported, generated or cleared, and signs or verifies data
 * with a named hash algorithm.
 */
using System.Security.Cryptography;

namespace BigQueryConnector
{
    internal interface IDsaKeyStore
    {
        void ImportParameters(DSAParameters parameters);
        void Clear();
        DSAParameters ExportParameters();
        DSAParameters GenerateKey(int keySize);
        byte[] Sign(byte[] data, string hashAlgorithm, int format);
        bool Verify(byte[] data, byte[] signature, string hashAlgorithm);
    }
}

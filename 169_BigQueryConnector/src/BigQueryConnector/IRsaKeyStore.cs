/*
 * Holds a key of type meI that can be imported, exported, generated, sized or cleared, and uses it
 * to sign, verify, encrypt, and derive keys or secrets with a peer key.
 */
namespace BigQueryConnector
{
    internal interface IRsaKeyStore
    {
        void ImportKey(meI key);
        void Clear();
        meI ExportKey();
        meI GenerateKey(int keySize);
        void SetKeySize(int keySize);
        byte[] Sign(byte[] hash);
        bool Verify(byte[] hash, byte[] signature);
        /// <summary>
        /// useOaep selects OAEP padding, and label is the OAEP label.
        /// </summary>
        byte[] Encrypt(byte[] data, bool useOaep, byte[] label);
        bool VerifyData(byte[] data, byte[] signature, bool usePss, byte[] salt);
        byte[] DeriveKey(meI peerKey, int keyLength, byte[] salt, byte[] info, byte[] secret);
        byte[] DeriveSecret(meI peerKey, string hashAlgorithm, byte[] salt, byte[] info, byte[] label, byte[] context, byte[] secret);
    }
}

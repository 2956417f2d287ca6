/*
 * Holds a DSA key in a DsaEngine and forwards signing and verification to it, keeping its own copy
 * of the imported DSAParameters. ImportParameters replaces the engine before loading the key.
 * GetParameters returns the stored copy, not anything read back from the engine, so
 * ExportParameters does not change what GetParameters returns.
 */
namespace DataProvider
{
    internal sealed class DsaKeyBase : IDsaKeyPair
    {
        public void ImportParameters(System.Security.Cryptography.DSAParameters p)
        {
            dsaEngine = new DsaEngine();
            dsaEngine.Sf(p);
            parameters = p;
        }
        public System.Security.Cryptography.DSAParameters GetParameters()
        {
            System.Security.Cryptography.DSAParameters p = parameters;
            return p;
        }
        public System.Security.Cryptography.DSAParameters ExportParameters(int keySize)
        {
            dsaEngine.KeySize = keySize;
            System.Security.Cryptography.DSAParameters p = dsaEngine.U(true, false);
            return p;
        }
        public void Reset()
        {
            dsaEngine.C();
        }
        public byte[] SignHash(byte[] data, string hashName, int saltLength)
        {
            dsaEngine.q(saltLength);
            byte[] results = dsaEngine.A(data, hashName);
            return results;
        }
        public bool VerifySignature(byte[] data, byte[] signature, string hashName)
        {
            // The signature moves ahead of the hash name and the data in the call to U.
            bool results = dsaEngine.U(signature, hashName, data);
            return results;
        }

        #region Private Data...

        private DsaEngine dsaEngine = new DsaEngine();

        // Key bits.
        private System.Security.Cryptography.DSAParameters parameters = new System.Security.Cryptography.DSAParameters();

        #endregion
    }
}

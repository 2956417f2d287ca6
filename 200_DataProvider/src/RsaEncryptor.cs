/*
 * Holds an RSA key in an RsaEngine and forwards encryption, decryption, signing and verification
 * to it unchanged. ImportParameters replaces the engine before loading the key and keeps its own
 * copy of the RSAParameters, which ExportCurrentParameters returns. ExportParameters instead sets
 * the engine's KeySize and returns what the engine produces, without touching that copy.
 */
namespace DataProvider
{
    internal sealed class RsaEncryptor : IRsaKeyPair
    {
        public void ImportParameters( System.Security.Cryptography.RSAParameters p )
        {
            rsaEngine = new RsaEngine();
            rsaEngine.ImportParameters( p );
            parameters = p;
        }
        public System.Security.Cryptography.RSAParameters ExportCurrentParameters()
        {
            System.Security.Cryptography.RSAParameters p = parameters;
            return p;
        }
        public System.Security.Cryptography.RSAParameters ExportParameters( int keySize )
        {
            rsaEngine.KeySize = keySize;
            System.Security.Cryptography.RSAParameters p = rsaEngine.F( true, false );
            return p;
        }
        public void ClearKey()
        {
            rsaEngine.K();
        }
        public byte[] DecryptData( byte[] data, bool doOAEP, byte[] pszLabel, string mgfHashName, string hashName )
        {
            byte[] results = rsaEngine.q( data, doOAEP, pszLabel, mgfHashName, hashName );
            return results;
        }
        public byte[] EncryptData( byte[] data, bool doOAEP, byte[] pszLabel, string mgfHashName, string hashName )
        {
            byte[] results = rsaEngine.s( data, doOAEP, pszLabel, mgfHashName, hashName );
            return results;
        }
        public byte[] SignHash( byte[] data, string hashName, bool includesMGF, string mgfHashName, int saltLength )
        {
            byte[] results = rsaEngine.E( data, hashName, includesMGF, mgfHashName, saltLength );
            return results;
        }
        public bool VerifySignature( byte[] signature, byte[] data, string hashName, bool includesMGF, string mgfHashName, int saltLength, bool ignoreNull )
        {
            // Signature and data swap places here: data goes first to Y and signature third, while
            // ignoreNull passes through last.
            bool results = rsaEngine.Y( data, hashName, signature, includesMGF, mgfHashName, saltLength, ignoreNull );
            return results;
        }

        #region Private Data

        /// <summary>
        /// Initialized here, so calls made before ImportParameters reach an engine rather than a
        /// null field.
        /// </summary>
        private RsaEngine rsaEngine = new RsaEngine();

        // Key bits.
        private System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();

        #endregion
    }
}

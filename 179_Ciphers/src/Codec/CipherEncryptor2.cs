/*
 * Encrypts 16-byte blocks by expanding the key once into 40 primary and 1024 secondary words.
 * BlockEngine.EncryptBlock then runs on blockBuffer whenever the Block120 base calls
 * TransformCore.
 */
namespace Codec
{
    internal sealed class CipherEncryptor2 : Block120
    {
        private CertificateLoader.DigestState keys;
        internal CipherEncryptor2(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding)
                : base(iv, 16, 16, mode, padding)
        {
            keys = new CertificateLoader.DigestState();
            keys.Primary = new uint[40];
            keys.Secondary = new uint[1024];
            // Key expansion happens only here, so one instance can be reused across many blocks,
            // as the flags below declare.
            BlockEngine.ScheduleKey(key, keys.Primary, keys.Secondary);
            canReuseTransform = true;
            canTransformMultipleBlocks = true;
        }
        
        protected override void TransformCore()
        {
            BlockEngine.EncryptBlock(blockBuffer, keys.Primary, keys.Secondary);
        }
    }
}

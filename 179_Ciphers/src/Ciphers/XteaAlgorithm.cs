/*
 * Configures a DesAlgorithm subclass that accepts 16- or 24-byte keys and checks each 8-byte
 * section of a key when it is set. It returns TripleDesTransform for decryption and
 * TripleDesEncryptor for encryption, and passes them the inherited mode and padding.
 */
namespace Ciphers {
    using System.Security.Cryptography;

    internal class XteaAlgorithm : DesAlgorithm
    {
        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            return new TripleDesTransform(key, iv, base.ModeValue, base.PaddingValue);
        }
        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            return new TripleDesEncryptor(key, iv, base.ModeValue, base.PaddingValue);
        }
        public XteaAlgorithm()
        {
            KeySizes[] sizes = new KeySizes[1];
            // Legal sizes run from 128 to 192 bits in 64-bit steps, so only 16-byte and 24-byte
            // keys pass.
            sizes[0] = new KeySizes(128, 192, 64);
            this.LegalKeySizesValue = sizes;
            base.KeySizeValue = 128;
        }
        public override void SetKey(byte[] key)
        {
            base.SetKey(key);
            DesAlgorithm.ValidateKey(base.KeyValue, 0);
            DesAlgorithm.ValidateKey(base.KeyValue, 8);
            // Only a 24-byte key has a third 8-byte section; a 16-byte key has sections at offsets
            // 0 and 8 only.
            if (this.KeyValue.Length == 24)
            {
                DesAlgorithm.ValidateKey(base.KeyValue, 16);
            }
        }
        [System.Security.SecuritySafeCritical]
        static XteaAlgorithm()
        {
            ResourceProvider.RegisterResourceResolver();
        }
        internal sealed class KeyContainer
        {
            internal byte[] Bytes;
            internal KeyContainer()
            {
            }
        }
    }
}

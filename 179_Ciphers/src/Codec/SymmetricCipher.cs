/*
 * Sets up an algorithm with a fixed 128-bit block and keys of 128 to 256 bits, defaulting to a
 * 256-bit key, CBC and no padding. Each new CipherEncryptor2 or CipherDecryptor2 receives the mode
 * and padding current at the time it is created.
 */
namespace Codec
{
    internal class SymmetricCipher : Base64Helpers
    {
        public SymmetricCipher()
        {
            // Key sizes run from 128 to 256 bits in 8-bit steps, so 136 or 200 bits are legal but
            // 130 is not.
            LegalKeySizesValue = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(128, 256, 8) };
            LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(128, 128, 0) };
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = System.Security.Cryptography.CipherMode.CBC;
            PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }
        
        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            return new CipherDecryptor2(key, iv, ModeValue, PaddingValue);
        }
        
        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            return new CipherEncryptor2(key, iv, ModeValue, PaddingValue);
        }
        
        public override void GenerateKey()
        {
            SetKey(CryptoSetup.GetRandomBytes(KeySizeValue / 8));
        }
        
        public override void GenerateIV()
        {
            // The IV length follows the feedback size, not the block size; with the default of 128
            // bits it is 16 bytes.
            SetIV(CryptoSetup.GetRandomBytes(FeedbackSizeValue / 8));
        }
        
        public override void SetKey(byte[] key)
        {
            base.SetKey(key);
        }
        
    }
}

/*
 * Sets up a CBC block cipher with 128-bit blocks and no padding. It fills keys and IVs from
 * RandomSource and passes the key, IV, mode and padding to separate transform classes for
 * encryption and decryption.
 */
using System.Security.Cryptography;

namespace App.Querying
{
    class CbcCipher : CipherAlgorithmBase
    {
        public CbcCipher()
        {
            // Allowed keys run from 128 to 256 bits in 64-bit steps, so 128, 192 or 256 bits.
            LegalKeySizesValue = new KeySizes[]
            {
                new KeySizes(128, 256, 64)
            };
            LegalBlockSizesValue = new KeySizes[]
            {
                new KeySizes(128, 128, 0)
            };

            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;

            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        public override void GenerateKey()
        {
            // With the default size, 256 / 8 gives a 32-byte key.
            SetKey(RandomSource.NextBytes((KeySizeValue / 8)));
        }

        public override void GenerateIV()
        {
            // The IV length comes from the feedback size: 128 / 8 gives 16 bytes, one block.
            SetIV(RandomSource.NextBytes((FeedbackSizeValue / 8)));
        }

        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            ICryptoTransform ret = new FeedbackTransform(key, iv, ModeValue, PaddingValue);
            return ret;
        }

        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            ICryptoTransform ret = new EncryptTransform(key, iv, ModeValue, PaddingValue);
            return ret;
        }
    }
}

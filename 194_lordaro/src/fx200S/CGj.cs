/*
 * Sets up a SymmetricAlgorithm with 128-bit blocks and 128, 192 or 256-bit keys. It defaults to a
 * 256-bit key, CBC mode and no padding, and passes the transforms to CGE for encryption and CGp
 * for decryption.
 */
using System.Security.Cryptography;


namespace fx200S {
    internal class CGj: SymmetricCipherBase {
        public CGj() {
            base.LegalKeySizesValue = new KeySizes[] {new KeySizes(128, 256, 64)};
            base.LegalBlockSizesValue = new KeySizes[] {new KeySizes(128, 128, 0)};
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        /// <summary>
        /// KeySizeValue / 8 bytes from CmA.z, 32 for the default key, are stored through HS, which
        /// clones them; GenerateIV does the same with 16 bytes.
        /// </summary>
        public override void GenerateKey() {
            HS(CmA.z(KeySizeValue / 8));
        }

        public override void GenerateIV() {
            Ht(CmA.z(BlockSizeValue / 8));
        }

        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
            ICryptoTransform cryptoTransform = new CGp(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
            return cryptoTransform;
        }

        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
            ICryptoTransform cryptoTransform = new CGE(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
            return cryptoTransform;
        }
    }
}

/*
 * Configures a symmetric algorithm with a fixed 64-bit block, keys of 8 to 128 bits in 8-bit
 * steps, a 64-bit default key, CBC mode and no padding. It hands out BlockEncryptor and
 * BlockDecryptor transforms built from a key, an IV and the mode and padding current at that
 * moment. GenerateKey and GenerateIV take their byte counts from the configured sizes, and two
 * static helpers act only when a selector XOR a key hits a set value.
 */
using System;
namespace Codec
{
    internal class BlockCipher64 : Base64Helpers
    {
        public BlockCipher64()
        {
            this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(8, 128, 8) };
            this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(64, 64, 0) };
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 64;
            ModeValue = System.Security.Cryptography.CipherMode.CBC;
            PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }
        public override void GenerateKey()
        {
            // KeySizeValue is in bits, so the default 64 asks for 8 bytes, and a 128-bit key would
            // ask for 16.
            Ⴐ(CryptoSetup.ႤႠ(KeySizeValue / 8));
        }
        public override void GenerateIV()
        {
            // The IV length follows the feedback size rather than the key size, so 64 bits gives 8
            // bytes.
            Ⴓ(CryptoSetup.ႤႠ(FeedbackSizeValue / 8));
        }
        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            // Mode and padding are read at call time, so changes made after construction reach the
            // new transform.
            System.IDisposable transform = new BlockDecryptor(key, iv, ModeValue, PaddingValue);
            return (System.Security.Cryptography.ICryptoTransform)(object)transform;
        }
        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            System.IDisposable transform = new BlockEncryptor(key, iv, ModeValue, PaddingValue);
            System.Security.Cryptography.ICryptoTransform result = (object)transform as System.Security.Cryptography.ICryptoTransform;
            Asn1Sequence.DecodeTable[358] = (byte)((Asn1Sequence.DecodeTable[358] | LookupTables.Table[20]) & 255);
            return result;
        }
        static BlockCipher64()
        {
            PacketCodec.RegisterResourceResolver();
        }
        /// <summary>
        /// A (selector ^ key) of 44 sets BlockSize and 45 sets FeedbackSize. For example, selector
        /// 45 with key 0 sets FeedbackSize, and any other result changes nothing.
        /// </summary>
        internal static void ConfigureSizes<TAlgorithm>(TAlgorithm algorithm, int size, int selector, int key) where TAlgorithm : System.Security.Cryptography.SymmetricAlgorithm
        {
            switch ((selector ^ key) - 44)
            {
                case 0:
                    algorithm.BlockSize = size;
                    break;
                case 1:
                    algorithm.FeedbackSize = size;
                    break;
            }
        }
        internal static string BuildErrorText(short code, int key)
        {
            // Returns null unless code XOR key is exactly 94.
            if ((code ^ key) - 94 == 0)
            {
                return nsoftware.Sys.Internal.Public.NSSystem.FormatLastError();
            }
            return null;
        }
    }
}

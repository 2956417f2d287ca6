/*
 * Configures a block-cipher algorithm object with one legal key size of 128 bits and one legal
 * block size of 64 bits, CBC mode and no padding, then builds transforms from it. CreateEncryptor
 * hands the key, IV, mode, padding, stored blockBits, flags and feedback size to dCz, and
 * CreateDecryptor passes the same set to djt. m and J change blockBits and flags only for
 * transforms created afterwards, and m leaves BlockSizeValue as it is.
 */
using System.Diagnostics.CodeAnalysis;

namespace dds240O
{
    // -------------------------------------------------------------------------
    internal class dCP : dOC
    {
        /// <summary>
        /// Block size in bits that goes to each transform; it starts at 64 to match BlockSizeValue,
        /// but m sets it independently of that field.
        /// </summary>
        private int blockBits = 0;

        private int flags = 0;

        // -------------------------------------------------------------
        public dCP()
        {
            LegalKeySizesValue = new System.Security.Cryptography.KeySizes[1];
            LegalKeySizesValue[0] = new System.Security.Cryptography.KeySizes(128, 128, 0);
            LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[1];
            LegalBlockSizesValue[0] = new System.Security.Cryptography.KeySizes(64, 64, 0);
            blockBits = 64;
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = System.Security.Cryptography.CipherMode.CBC;
            PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }

        // -------------------------------------------------------------
        public override void GenerateKey()
        {
            // KeySizeValue is 128 here, so 16 bytes are requested.
            VS(ddq.xc(KeySizeValue / 8));
        }

        // -------------------------------------------------------------
        public override void GenerateIV()
        {
            // BlockSizeValue is 64 here, so this requests 8 bytes.
            Vu(ddq.xc(BlockSizeValue / 8));
        }

        // -------------------------------------------------------------
        public void m(int value)
        {
            blockBits = value;
        }

        // -------------------------------------------------------------
        public void J(int value)
        {
            flags = value;
        }

        // -------------------------------------------------------------
        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            // Create a decryptor and return it
            System.Security.Cryptography.ICryptoTransform returnValue = new djt(rgbKey, rgbIV, ModeValue, PaddingValue, blockBits, flags, FeedbackSizeValue);
            return returnValue;
        }

        // -------------------------------------------------------------
        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            // Create an encryptor and return it
            System.Security.Cryptography.ICryptoTransform returnValue = new dCz(rgbKey, rgbIV, ModeValue, PaddingValue, blockBits, flags, FeedbackSizeValue);
            return returnValue;
        }
    }
}

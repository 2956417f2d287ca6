/*
 * Provides an AES-CBC algorithm with no padding that defaults to 256-bit keys. Each
 * CreateEncryptor or CreateDecryptor call builds an independent PrimitiveCipherTransform from the
 * given key and IV plus the current mode, padding and feedback size.
 */
using System.Security.Cryptography;

namespace Aggregates
{
    /// <summary>
    /// CNG AES CBC mode algorithm.
    /// </summary>
    internal sealed class PrimitiveAesCbc : PrimitiveSymmetricAlgorithm
    {
        ///<inheritdoc />
        public PrimitiveAesCbc()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };

            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            // A 256-bit default key means GenerateKey produces 32 bytes.
            KeySizeValue = 256;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }


        #region mdy151
         public override ICryptoTransform CreateDecryptor(
           byte[] rgbKey,
           byte[] rgbIV)
        {
            // Each call gets a new transform. false selects decryption, and the key and IV are
            // used as passed, not taken from this object.
            ICryptoTransform decryptor = new PrimitiveCipherTransform(
                rgbKey,
                rgbIV,
                false,
                this.ModeValue,
                this.PaddingValue,
                FeedbackSize);

            return decryptor;
        }
         #endregion mdy151

        #region mdy152
         public override ICryptoTransform CreateEncryptor(
           byte[] rgbKey,
           byte[] rgbIV)
         {
             ICryptoTransform encryptor = new PrimitiveCipherTransform(
                        rgbKey,
                        rgbIV,
                        true,
                        this.ModeValue,
                        this.PaddingValue,
                        FeedbackSize);

             return encryptor;
         }

         #endregion 
        
        ///<inheritdoc/>
        public override void GenerateIV()
        {
            // BlockSizeValue is 128 bits, so the IV is 16 random bytes.
            wg(SecureRandom.CO(BlockSizeValue / 8));
        }

        ///<inheritdoc/>
        public override void GenerateKey()
        {
            SetKey(SecureRandom.CO(KeySizeValue / 8));
        }
    }

}

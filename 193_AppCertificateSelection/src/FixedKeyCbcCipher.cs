/*
 * Sets up a CBC cipher with a 256-bit default key, 128-bit blocks and no padding, and builds its
 * encrypt and decrypt transforms as CbcEncryptor and CbcDecryptor from the given key and IV.
 */
using System.Security.Cryptography;


namespace App.CertificateSelection
{
  internal class FixedKeyCbcCipher : CipherBase
  {
    public FixedKeyCbcCipher()
    {
      // The range 128 to 256 in steps of 64 allows 128-, 192- and 256-bit sizes.
      LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
      LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
      BlockSizeValue = 128;
      FeedbackSizeValue = 128;
      KeySizeValue = 256;
      ModeValue = CipherMode.CBC;
      PaddingValue = PaddingMode.None;
    }

    public override void GenerateKey()
    {
      // 256 / 8 gives a 32-byte key.
      this.SetKey(CryptoFactory.GetRandomBytes(KeySizeValue / 8));
    }

    public override void GenerateIV()
    {
      // 128 / 8 gives a 16-byte IV, one block long.
      this.SetIV(CryptoFactory.GetRandomBytes(FeedbackSizeValue / 8));
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
      ICryptoTransform transform = new CbcDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue, BlockSizeValue / 8);
      return transform;
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
      ICryptoTransform transform = new CbcEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue, BlockSizeValue / 8);
      return transform;
    }
  }
}

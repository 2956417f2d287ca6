/*
 * Sets up a block cipher with a fixed 128-bit block, keys of 128, 192 or 256 bits (256 by
 * default), CBC mode and no padding. It builds encrypt and decrypt transforms from the mode,
 * padding and feedback size current at the time of the call.
 */
using System.Security.Cryptography;

namespace esp220t
{
internal class jXL : SymmetricCipherBase
{
  public jXL ()
  {
    KeySizes[] sizes = new KeySizes[1];
    sizes[0] = new KeySizes (128, 256, 64);
    this.LegalKeySizesValue = sizes;
    sizes = new KeySizes[1];
    sizes[0] = new KeySizes (128, 128, 0);
    this.LegalBlockSizesValue = sizes;
    this.BlockSizeValue = 128;
    this.FeedbackSizeValue = 128;
    this.KeySizeValue = 256;
    this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
    this.PaddingValue = PaddingMode.None;
    return;
  }

  public override void GenerateKey ()
  {
    // Sizes are in bits, so the default 256-bit key asks for 32 bytes.
    this.jW (jQo.r (this.KeySizeValue / 8));
    return;
  }

  public override void GenerateIV ()
  {
    this.jI (jQo.r (this.BlockSizeValue / 8));
    return;
  }

  public override ICryptoTransform CreateDecryptor (byte[] key, byte[] iv)
  {
    ICryptoTransform transform;
    // Mode value 7 gets a separate transform built only from the key and a direction flag, and the
    // IV is not passed to it.
    if (this.ModeValue == (CipherMode) 7)
      {
      transform = new jQb (key, false);
      return transform;
      }

    transform = new jXX (key, iv, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
    return transform;
  }

  public override ICryptoTransform CreateEncryptor (byte[] key, byte[] iv)
  {
    ICryptoTransform transform;
    if (this.ModeValue == (CipherMode) 7)
      {
      transform = new jQb (key, true);
      return transform;
      }

    transform = new jXo (key, iv, this.ModeValue, this.PaddingValue, this.FeedbackSizeValue);
    return transform;
  }
}
}

using System;
using System.Security;
using System.Security.Cryptography;
namespace fn240G {
  /// <summary>
  /// Triple DES algorithm that defaults to a 192-bit key, 64-bit blocks, CBC mode and no padding,
  /// and hands out RPD transforms rather than the framework's own.
  /// </summary>
  internal sealed class RPS : RiX {
    public RPS() {
      LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 192, 64) };
      LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
      KeySizeValue = 192;
      BlockSizeValue = 64;
      FeedbackSizeValue = 64;
      ModeValue = CipherMode.CBC;
      PaddingValue = PaddingMode.None;
    }

    /// <summary>
    /// Creates a symmetric Triple DES decryptor object with the specified Key and 
    /// initialization vector (IV). 
    /// </summary>
    /// <param name="key">The secret key for the symmetric algorithm.</param>
    /// <param name="iv">The IV for the symmetric algorithm.</param>
    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
      // Mode, padding and feedback size are captured now, so later changes to this object do not
      // affect a transform already created.
      ICryptoTransform ret = new RPD(
        key, iv, false, ModeValue, PaddingValue, FeedbackSize
      );
      return ret;
    }

    /// <summary>
    /// Creates a symmetric Triple DES encryptor object with the specified Key and 
    /// initialization vector (IV). 
    /// </summary>
    /// <param name="key">The secret key for the symmetric algorithm.</param>
    /// <param name="iv">The IV for the symmetric algorithm.</param>
    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
      ICryptoTransform ret = new RPD(
        key, iv, true, ModeValue, PaddingValue, FeedbackSize
      );
      return ret;
    }

    /// <summary>
    /// Overridden to expand a double-length key to triple length
    /// </summary>
    public override void OC(byte[] value) {
      // A 16-byte key K1|K2 becomes K1|K2|K1 (24 bytes), so two-key Triple DES reaches the base
      // setter as a triple-length key. Other lengths pass through unchanged.
      if (value.Length == 16) {
        byte[] newKey = new byte[24];
        Array.Copy(value, 0, newKey, 0, 16);
        Array.Copy(value, 0, newKey, 16, 8);
        value = newKey;
      }
      base.OC(value);
    }

    /// <summary>
    /// Generates a random initialization vector (IV) to be used for the algorithm.
    /// </summary>
    public override void GenerateIV() {
      // BlockSizeValue is in bits, so this draws 64 / 8 = 8 random bytes.
      Of(Rgb.ll(BlockSizeValue / 8));
    }

    /// <summary>
    /// Generates a random Key to be used for the algorithm.
    /// </summary>
    public override void GenerateKey() {
      // This goes through OC, so a generated key follows the same length handling as a key set
      // directly.
      OC(Rgb.ll(KeySizeValue / 8));
    }
  }
}

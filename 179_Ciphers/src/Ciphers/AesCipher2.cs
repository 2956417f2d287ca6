/*
 * Configures a symmetric algorithm with 128-bit blocks, CBC mode and no padding, and hands all
 * encryption and decryption to TwofishEncryptor and TwofishDecryptor built from the given key and
 * IV.
 */
namespace Ciphers {
  using System.Security.Cryptography;

  internal class AesCipher2 : CipherBase {
    public AesCipher2() {
      // Keys may be 128 to 256 bits in 8-bit steps; the default set below is 256 bits.
      LegalKeySizesValue = new KeySizes[1] {new KeySizes(128, 256, 8)};
      LegalBlockSizesValue = new KeySizes[1] {new KeySizes(128, 128, 0)};
      BlockSizeValue = 128;
      FeedbackSizeValue = 128;
      KeySizeValue = 256;
      ModeValue = CipherMode.CBC;
      PaddingValue = PaddingMode.None;
    }

    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
      return new TwofishDecryptor(key, iv, ModeValue, PaddingValue);
    }

    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
      return new TwofishEncryptor(key, iv, ModeValue, PaddingValue);
    }

    public override void GenerateKey() {
      SetKey(CryptoHelper2.GenerateRandomBytes(KeySizeValue / 8));
    }

    public override void GenerateIV() {
      // Uses the 128-bit feedback size, so the IV is 16 bytes, one full block.
      SetIV(CryptoHelper2.GenerateRandomBytes(FeedbackSizeValue / 8));
    }

    public override void SetKey(byte[] key) {
      base.SetKey(key);
    }

    [System.Security.SecuritySafeCritical]
    static AesCipher2() {
      ResourceProvider.RegisterResourceResolver();
    }
  }
}

/*
 * Encrypts 16-byte blocks. The constructor passes the key, a 40-word table and a 1024-word table
 * to ႳႰႳ.Ⴓ once. TransformBlock2 then hands InputBuffer and both tables to ႳႰႳ.Ⴍ for every block,
 * whatever the mode.
 */
namespace Ciphers {
  using System.Security.Cryptography;

  internal sealed class TwofishEncryptor : BlockCipherTransform {
    private uint[] sboxWords;

    internal TwofishEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding) {
      TempWords = new uint[40];
      this.sboxWords = new uint[1024];
      ႳႰႳ.Ⴓ(key, TempWords, this.sboxWords);
      ReuseEnabled = true;
      MultiBlockEnabled = true;
    }

    protected override void TransformBlock2() {
      ႳႰႳ.Ⴍ(InputBuffer, TempWords, this.sboxWords);
    }

    [System.Security.SecuritySafeCritical]
    static TwofishEncryptor() {
      ResourceProvider.RegisterResourceResolver();
    }
  }
}

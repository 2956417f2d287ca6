/*
 * Transforms 16-byte blocks. The constructor passes the key, a 40-word table and a 1024-word table
 * to ႳႰႳ.Ⴓ once. ProcessBlock then calls ႳႰႳ.Ⴀ with those tables, or calls ႳႰႳ.Ⴍ in CFB and OFB;
 * ႳႰႳ.Ⴍ is the same call TwofishEncryptor uses.
 */
namespace Ciphers {
  using System.Security.Cryptography;

  internal sealed class TwofishDecryptor : SymmetricTransformBase2 {
    private DsopHandler.HashState state;

    internal TwofishDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding) {
      state = new DsopHandler.HashState();
      state.Words = new uint[40];
      this.StateWords = new uint[1024];
      ႳႰႳ.Ⴓ(key, state.Words, this.StateWords);
      ReuseEnabled = true;
      MultiBlockEnabled = true;
    }

    protected override void ProcessBlock() {
      bool decrypt;
      // Feedback modes CFB and OFB run the forward routine in both directions; every other mode
      // takes the ႳႰႳ.Ⴀ path.
      if (Mode == CipherMode.CFB) {
        decrypt = false;
      } else {
        decrypt = Mode != CipherMode.OFB;
      }
      if (decrypt) {
        ႳႰႳ.Ⴀ(InputBuffer, state.Words, this.StateWords);
      } else {
        ႳႰႳ.Ⴍ(InputBuffer, state.Words, this.StateWords);
      }
    }

    [System.Security.SecuritySafeCritical]
    static TwofishDecryptor() {
      ResourceProvider.RegisterResourceResolver();
    }

    [System.Security.SecuritySafeCritical]
    internal static void WriteLog<T0>(T0 message, object[] args, char selector, char key) where T0 : class {
      // Logs only when key XOR selector is 6, as with 'g' and 'a'; message must be a string, or
      // the cast throws InvalidCastException.
      if ((key ^ selector) - 6 == 0) {
        TraceSink.ErrorLogger.X((string) (object) message, args);
      }
    }

    internal sealed class HashPair {
      internal System.Security.Cryptography.HashAlgorithm primaryHash;
      internal System.Security.Cryptography.HashAlgorithm secondaryHash;

      internal HashPair() {}
    }

    internal sealed class KeyState {
      internal int count;
      internal System.Collections.ArrayList items;

      internal KeyState() {}
    }
  }
}

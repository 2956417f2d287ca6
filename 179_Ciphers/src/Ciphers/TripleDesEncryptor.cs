/*
 * Encrypts 8-byte blocks in place with DesCore.EncryptBlock, using three key tables. The
 * constructor builds these once with ByteWordConverter.Ⴗ from the key at offsets 0, 8 and 16. Each
 * TransformBlock2 call then runs InputBuffer through the chain.
 */
namespace Ciphers {
  using System;
  using System.Security.Cryptography;

  internal sealed class TripleDesEncryptor : BlockCipherTransform {
    private ResponseProcessor.UintTables tables;

    internal TripleDesEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding) {
      tables = new ResponseProcessor.UintTables();
      ScratchWords = new uint[32];
      tables.Words = new uint[32];
      tables.Keys = new uint[32];
      ByteWordConverter.Ⴗ(key, 0, ScratchWords);
      ByteWordConverter.Ⴗ(key, 8, tables.Words);
      if (key.Length == 24) {
        tables.Keys = new uint[32];
        ByteWordConverter.Ⴗ(key, 16, tables.Keys);
      } else {
        // This shares the first table rather than copying it, so a key that is not 24 bytes long
        // runs the chain as first, second, first.
        tables.Keys = ScratchWords;
      }
      ReuseEnabled = true;
      MultiBlockEnabled = true;
    }

    protected override void TransformBlock2() {
      DesCore.EncryptBlock(InputBuffer, ScratchWords, tables.Words, tables.Keys);
    }

    [System.Security.SecuritySafeCritical]
    static TripleDesEncryptor() {
      ResourceProvider.RegisterResourceResolver();
    }

    [System.Security.SecuritySafeCritical]
    internal static object CloneOrNull<T0>(T0 table, char selector, int key) where T0 : System.Collections.Hashtable {
      object result = default;
      // Returns Hashtable.Clone's shallow copy only when key XOR selector is 42; any other pair
      // yields null.
      if ((key ^ selector) - 42 == 0) {
        result = table.Clone();
      } else {
        result = null;
      }
      return result;
    }

    [System.Security.SecuritySafeCritical]
    internal static string GetCertSubject(System.IntPtr certificate, char selector, short key) {
      string subject = default;
      // Reads the subject only when selector XOR key is 37, as with 'A' and 100; otherwise the
      // result is null.
      if ((selector ^ key) - 37 == 0) {
        subject = nsoftware.Sys.Internal.Public.CertLib.GetSubject(certificate);
      } else {
        subject = null;
      }
      return subject;
    }
  }
}

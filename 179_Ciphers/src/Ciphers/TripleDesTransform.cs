/*
 * Runs DesCore over 8-byte blocks with three key tables that are built once in the constructor.
 * ProcessBlock chooses the direction from the cipher mode on each call.
 */
namespace Ciphers {
  using System;
  using System.Security.Cryptography;

  internal sealed class TripleDesTransform : SymmetricTransformBase2 {
    private uint[] thirdKeys;
    private MelmeTro.core.MySplitLine.UIntBlocks keyBlocks;

    internal TripleDesTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding) {
      keyBlocks.Keys = new uint[32];
      keyBlocks.Blocks = new uint[32];
      thirdKeys = new uint[32];
      ByteWordConverter.Ⴗ(key, 0, keyBlocks.Keys);
      ByteWordConverter.Ⴗ(key, 8, keyBlocks.Blocks);
      // A 24-byte key gives a separate third table; otherwise the third table is the first one, so
      // the chain is first, second, first.
      if (key.Length == 24) {
        thirdKeys = new uint[32];
        ByteWordConverter.Ⴗ(key, 16, thirdKeys);
      } else {
        thirdKeys = keyBlocks.Keys;
      }
      ReuseEnabled = true;
      MultiBlockEnabled = true;
    }

    protected override void ProcessBlock() {
      bool decrypt;
      // CFB and OFB use the forward cipher for both encryption and decryption, so only other
      // modes, such as CBC, call DecryptBlock.
      if (Mode == CipherMode.CFB) {
        decrypt = false;
      } else {
        decrypt = Mode != CipherMode.OFB;
      }
      if (decrypt) {
        DesCore.DecryptBlock(InputBuffer, keyBlocks.Keys, keyBlocks.Blocks, thirdKeys);
      } else {
        DesCore.EncryptBlock(InputBuffer, keyBlocks.Keys, keyBlocks.Blocks, thirdKeys);
      }
    }

    [System.Security.SecuritySafeCritical]
    static TripleDesTransform() {
      ResourceProvider.RegisterResourceResolver();
    }

    [System.Security.SecuritySafeCritical]
    internal static byte[] LongToBytes(long value, int key, char selector) {
      byte[] result = default;
      // The value's 8 bytes come back in machine byte order only when selector XOR key is 33, as
      // with '!' and 0; otherwise the result is null.
      if ((selector ^ key) - 33 == 0) {
        result = System.BitConverter.GetBytes(value);
      } else {
        result = null;
      }
      return result;
    }
  }
}

/*
 * Transforms the first 8 bytes of a block in place, for the triple-DES transforms. The bytes are
 * read as two little-endian 32-bit words, passed with three key tables to ByteWordConverter.Ⴗ and
 * Ⴐ, and then written back. DecryptBlock mirrors EncryptBlock: it takes the tables in reverse
 * order and swaps Ⴗ and Ⴐ.
 */
namespace Ciphers {
  internal sealed class DesCore : XteaAlgorithm {
    internal static void EncryptBlock(byte[] block, uint[] firstKeys, uint[] secondKeys, uint[] thirdKeys) {
      uint[] words = new uint[2];
      int index;
      int offset = index = 0;
      while (index < 2) {
        // Bytes are packed little-endian, so 01 02 03 04 becomes 0x04030201; the left-to-right
        // evaluation keeps offset advancing in byte order.
        words[index] = (uint) (block[offset++] & 255 | block[offset++] << 8 & 65280 | block[offset++] << 16 & 16711680) | (uint) block[offset++] << 24 & 4278190080U;
        index++;
      }
      ByteWordConverter.Ⴗ(words, firstKeys);
      ByteWordConverter.Ⴐ(words, secondKeys);
      ByteWordConverter.Ⴗ(words, thirdKeys);
      index = offset = 0;
      while (index < 2) {
        block[offset++] = (byte) words[index];
        block[offset++] = (byte) (words[index] >> 8);
        block[offset++] = (byte) (words[index] >> 16);
        block[offset++] = (byte) (words[index] >> 24);
        index++;
      }
    }

    internal static void DecryptBlock(byte[] block, uint[] firstKeys, uint[] secondKeys, uint[] thirdKeys) {
      uint[] words = new uint[2];
      int index;
      int offset = index = 0;
      while (index < 2) {
        words[index] = (uint) (block[offset++] & 255 | block[offset++] << 8 & 65280 | block[offset++] << 16 & 16711680) | (uint) block[offset++] << 24 & 4278190080U;
        index++;
      }
      // The third table comes first and the first table last, the reverse of EncryptBlock's order.
      ByteWordConverter.Ⴐ(words, thirdKeys);
      ByteWordConverter.Ⴗ(words, secondKeys);
      ByteWordConverter.Ⴐ(words, firstKeys);
      index = offset = 0;
      while (index < 2) {
        block[offset++] = (byte) words[index];
        block[offset++] = (byte) (words[index] >> 8);
        block[offset++] = (byte) (words[index] >> 16);
        block[offset++] = (byte) (words[index] >> 24);
        index++;
      }
    }

    public DesCore() {}

    [System.Security.SecuritySafeCritical]
    static DesCore() {
      ResourceProvider.RegisterResourceResolver();
    }

    [System.Security.SecuritySafeCritical]
    internal static void AppendAll<T0, T1>(T1 list, T0 items, int selector, int key) where T0 : System.Collections.ICollection where T1 : System.Collections.ArrayList {
      // Items are added only when selector XOR key is 104, as with selector 100 and key 12; any
      // other pair leaves the list unchanged.
      if ((selector ^ key) - 104 == 0) {
        list.AddRange(items);
      }
    }
  }
}

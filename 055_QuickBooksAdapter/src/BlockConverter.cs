/*
 * Transforms one 8-byte block in place with three keyed passes. The bytes are packed into two
 * 32-bit words. BlockMixer then encrypts them with key1, decrypts with key2 and encrypts with
 * key3. The words are unpacked back into the same array.
 */
namespace QuickBooksAdapter {
	internal sealed class BlockConverter : CipherHelperBase {
		internal static void EncryptBlock(byte[] block, uint[] key1, uint[] key2, uint[] key3) {
			uint[] words = new uint[2];
			int i, k;
			k = 0;
			for (i = 0; i < 2; i++) {
				// Packs four bytes little-endian: for example, bytes 01 02 03 04 give 0x04030201.
				// The block must hold at least 8 bytes.
				words[i] = (uint)(block[k++] & 255 | block[k++] << 8 & 65280 | block[k++] << 16 & 16711680) | (uint)block[k++] << 24 & 4278190080u;
			}
			BlockMixer.Encrypt(words, key1);
			BlockMixer.Decrypt(words, key2);
			BlockMixer.Encrypt(words, key3);
			k = 0;
			for (i = 0; i < 2; i++) {
				block[k++] = (byte)words[i];
				block[k++] = (byte)(words[i] >> 8);
				block[k++] = (byte)(words[i] >> 16);
				block[k++] = (byte)(words[i] >> 24);
			}
		}
		internal static void DecryptBlock(byte[] block, uint[] key1, uint[] key2, uint[] key3) {
			uint[] words = new uint[2];
			int i, k;
			k = 0;
			for (i = 0; i < 2; i++) {
				words[i] = (uint)(block[k++] & 255 | block[k++] << 8 & 65280 | block[k++] << 16 & 16711680) | (uint)block[k++] << 24 & 4278190080u;
			}
			// Inverts EncryptBlock by running the opposite steps in reverse key order, starting
			// with key3.
			BlockMixer.Decrypt(words, key3);
			BlockMixer.Encrypt(words, key2);
			BlockMixer.Decrypt(words, key1);
			k = 0;
			for (i = 0; i < 2; i++) {
				block[k++] = (byte)words[i];
				block[k++] = (byte)(words[i] >> 8);
				block[k++] = (byte)(words[i] >> 16);
				block[k++] = (byte)(words[i] >> 24);
			}
		}
	}
}

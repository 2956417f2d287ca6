/*
 * Derives key bytes in the PBKDF2 style with HMAC-SHA1. Each 20-byte block XORs together
 * iterationCount chained HMAC outputs, and DeriveKey joins the blocks, trimming the last one to
 * the requested length. All three fields must be set, either through the constructor or directly,
 * before DeriveKey is called.
 */
namespace Archiving {

	internal sealed class Pbkdf2KeyGenerator {
		internal byte[] salt = null;
		internal byte[] password = null;
		internal int iterationCount = 0;
		public Pbkdf2KeyGenerator() {}
		public Pbkdf2KeyGenerator(byte[] salt, byte[] password, int iterationCount) {
			this.salt = salt;
			this.password = password;
			this.iterationCount = iterationCount;
		}
		private byte[] Hmac(byte[] key, byte[] data) {
			return CryptoFactory.ComputeMac("hmacsha1", key, data);
		}
		private byte[] ComputeBlock(byte[] key, byte[] data, int blockIndex) {
			// Four bytes follow the data; only the last one gets the block number, so the three
			// before it stay zero.
			byte[] input = new byte[data.Length + 4];
			ArrayUtil.Copy(data, 0, input, 0, data.Length);
			input[data.Length + 3] = (byte)blockIndex;
			byte[] current = input;
			byte[] result = new byte[20];
			// With iterationCount 0 the loop never runs and the block comes back as all zeros.
			for (int i = 1; i <= iterationCount; i++) {
				current = Hmac(key, current);
				for (int n = 0; n < current.Length; n++) {
					result[n] ^= current[n];
				}
			}
			return result;
		}
		public byte[] DeriveKey(int length) {
			int blockSize = 20;
			// Example for length 32: blockCount = 1 + 31/20 = 2, padding = 40 - 32 = 8,
			// lastBlockSize = 12, so 20 bytes go to offset 0 and 12 to offset 20.
			int blockCount = 1 + (length - 1) / blockSize;
			int padding = blockSize * blockCount - length;
			int lastBlockSize = blockSize - padding;
			byte[] key = new byte[length];
			for (int n = 0; n < blockCount; n++) {
				// The salt is passed as the HMAC key and the password as the data.
				byte[] block = ComputeBlock(salt, password, n + 1);
				int count = blockSize;
				if (n + 1 == blockCount) {
					count = lastBlockSize;
				}
				ArrayUtil.Copy(block, 0, key, 20 * n, count);
			}
			return key;
		}
	}
}

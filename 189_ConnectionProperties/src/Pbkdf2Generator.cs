/*
 * Derives key bytes with HMAC-SHA1 in PBKDF2's block-and-XOR form: DeriveKey builds enough 20-byte
 * blocks from salt, password and iterationCount and copies them into the key.
 */
namespace ConnectionProperties
{
	internal sealed class Pbkdf2Generator
	{
        internal byte[] salt = null;
		internal byte[] password = null;
		internal int iterationCount = 0;

		public Pbkdf2Generator() {}

		public Pbkdf2Generator(byte[] salt, byte[] password, int iterationCount)
		{
			this.salt = salt;
			this.password = password;
			this.iterationCount = iterationCount;
		}
		
		private byte[] Hmac(byte[] key, byte[] data)
		{
			byte[] result;
			result = CipherFactory.l("hmacsha1", key, data);
			return result;
		}

		/// <summary>
		/// Starts from data plus four bytes whose last holds blockIndex, then on each round hashes
		/// the previous digest with key and XORs it into the 20-byte result.
		/// </summary>
		private byte[] ComputeBlock(byte[] key, byte[] data, int blockIndex)
		{
			int pos;
			byte[] digest;
			byte[] block;
			int iteration;
			byte[] first = new byte[data.Length+4];

			ArrayUtil.xL(data, 0, first, 0, data.Length);
			first[data.Length+3] = (byte) blockIndex;

			digest = first;
			block = new byte [20];

			for(iteration = 1; iteration <= iterationCount; iteration++)
			{
				digest = Hmac(key, digest);
				
				for (pos = 0;pos < digest.Length;pos++)
				{
					block[pos] ^= digest[pos];
				}
			}

			return block;
		}

		/// <summary>
		///  This is the main method
		/// </summary>
		public byte[] DeriveKey(int keyLength)
		{
			int hashLength = 20;
			int blockCount;
			// Blocks are rounded up: keyLength 32 gives 1 + 31/20 = 2 blocks, padding 8, and the
			// last block supplies 12 bytes.
			blockCount = 1 + (keyLength - 1) / hashLength;
			int padding = (hashLength * blockCount) - keyLength;
			int lastLength = hashLength - padding;
			
			byte[] key = new byte[keyLength];
			for(int blockNumber = 0; blockNumber < blockCount; blockNumber++)
			{
			 	byte[] block = ComputeBlock(salt, password, blockNumber + 1);
			 
				int copyLength = hashLength;
			 
				if (blockNumber+1 == blockCount)
				{
					copyLength = lastLength;
				}
			 
				ArrayUtil.xL(block, 0, key, 20*blockNumber, copyLength);
			}
			return key;
		}
	}
}

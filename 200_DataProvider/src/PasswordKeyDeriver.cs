/*
 * Derives a key of any requested length by chaining keyed hashes. DeriveKey asks ComputeBlock for
 * numbered 20-byte blocks and concatenates them, trimming the last block to fit. Each block XORs
 * together iterations successive HMAC outputs, starting from a seed followed by a block counter.
 */
namespace DataProvider
{
    using System.Security.Cryptography;

    internal sealed class PasswordKeyDeriver
    {
        internal byte[] salt = null;
        internal byte[] password = null;
        internal int iterations = 0;
        public PasswordKeyDeriver()
        {
        }
        public PasswordKeyDeriver(byte[] salt, byte[] password, int iterations)
        {
            this.salt = salt;
            this.password = password;
            this.iterations = iterations;
        }

        private byte[] ComputeHmac(byte[] key, byte[] data)
        {
            byte[] hash = ArrayUtil.A("hmacsha1", key, data);
            return hash;
        }

        /// <summary>
        /// The four counter bytes appended to the seed are zero except the last, which holds the
        /// low eight bits of blockIndex; block 1 appends 00 00 00 01. Zero iterations return 20
        /// zero bytes, and the XOR loop needs each hash output to be at most 20 bytes long.
        /// </summary>
        private byte[] ComputeBlock(byte[] key, byte[] seed, int blockIndex)
        {
            byte[] input = new byte[seed.Length + 4];
            IoUtil.CopyRange(seed, 0, input, 0, seed.Length);
            input[seed.Length + 3] = unchecked((byte)blockIndex);
            byte[] current = input;
            byte[] result = new byte[20];
            int round;
            for (round = 1; round <= iterations; round++)
            {
                current = ComputeHmac(key, current);
                for (int j = 0; j < current.Length; j++)
                {
                    result[j] ^= current[j];
                }
            }

            byte[] block = result;
            return block;
        }

        /// <summary>
        /// For length 32, blockCount is 1 + 31/20 = 2 and padding is 40 - 32 = 8, so the second
        /// block contributes 12 bytes at offset 20. Length 0 gives one block with nothing copied
        /// and an empty key.
        /// </summary>
        public byte[] DeriveKey(int length)
        {
            int blockSize = 20;
            int blockCount = 1 + ((length - 1) / blockSize);
            int padding = (blockSize * blockCount) - length;
            int lastBlockSize = blockSize - padding;
            byte[] key = new byte[length];
            int c;
            for (c = 0; c < blockCount; c++)
            {
                byte[] block = ComputeBlock(salt, password, c + 1);
                int count = blockSize;
                if (c + 1 == blockCount)
                {
                    count = lastBlockSize;
                }

                IoUtil.CopyRange(block, 0, key, 20 * c, count);
            }

            byte[] result = key;
            return result;
        }
    }
}

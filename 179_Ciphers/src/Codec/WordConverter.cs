/*
 * Applies a three-key encrypt-decrypt-encrypt sequence to one 8-byte block in place. The bytes are
 * read as two little-endian 32-bit words, passed through KeyExpander once with each key, and
 * written back in the same byte order. ProcessBlockInverse undoes ProcessBlock by running the
 * opposite steps with the keys in reverse order.
 */
namespace Codec
{
    internal sealed class WordConverter : TeaAlgorithm
    {
        internal static void ProcessBlock(byte[] block, uint[] firstKey, uint[] secondKey, uint[] thirdKey)
        {
            uint[] words = ReadWords(block);
            KeyExpander.EncryptWords(words, firstKey);
            KeyExpander.DecryptWords(words, secondKey);
            KeyExpander.EncryptWords(words, thirdKey);
            WriteWords(words, block);
        }

        internal static void ProcessBlockInverse(byte[] block, uint[] firstKey, uint[] secondKey, uint[] thirdKey)
        {
            uint[] words = ReadWords(block);
            KeyExpander.DecryptWords(words, thirdKey);
            KeyExpander.EncryptWords(words, secondKey);
            KeyExpander.DecryptWords(words, firstKey);
            WriteWords(words, block);
        }

        private static uint[] ReadWords(byte[] block)
        {
            uint[] words = new uint[2];
            int offset = 0;
            for (int index = 0; index < 2; index++)
            {
                // Bytes are assembled least significant first, so 01 02 03 04 becomes 0x04030201;
                // only the first 8 bytes of block are read.
                words[index] = (uint)(block[offset++] & 255 | block[offset++] << 8 & 65280 | block[offset++] << 16 & 16711680) | (uint)block[offset++] << 24 & 4278190080u;
            }

            return words;
        }

        private static void WriteWords(uint[] words, byte[] block)
        {
            int offset = 0;
            for (int index = 0; index < 2; index++)
            {
                // Mirrors ReadWords byte for byte, so reading and then writing leaves the block
                // unchanged.
                block[offset++] = (byte)words[index];
                block[offset++] = (byte)(words[index] >> 8);
                block[offset++] = (byte)(words[index] >> 16);
                block[offset++] = (byte)(words[index] >> 24);
            }
        }

        public WordConverter()
        {
        }
    }
}

/*
 * Provides the block-level primitives. A key is read as four big-endian 32-bit words. Each 8-byte
 * block is split into two big-endian halves, mixed for a given number of rounds, and written back
 * in place. DecryptBlock undoes EncryptBlock only when both calls get the same key words and round
 * count.
 */
namespace Ciphers {
    using System.Security.Cryptography;

    internal sealed class XteaBlockCore : SymmetricCipher
    {
        private static uint ReadUInt32(byte[] buffer, int offset)
        {
            // Reads big-endian, so bytes 01 02 03 04 give 0x01020304; each mask keeps a shifted
            // byte in its own position.
            return ((uint)(buffer[offset] << 24 & -16777216) | (uint)(buffer[offset + 1] << 16 & 16711680) | (uint)(buffer[offset + 2] << 8 & 65280) | (uint)(buffer[offset + 3] & 255));
        }
        private static void WriteUInt32(uint value, byte[] buffer, int offset)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
        internal static void LoadKeyWords(byte[] key, uint[] words)
        {
            int e;
            for (e = 0; e < 4; e++)
            {
                // The key needs at least 16 bytes, and words needs at least four entries.
                words[e] = XteaBlockCore.ReadUInt32(key, e * 4);
            }
        }
        internal static void EncryptBlock(byte[] block, uint[] key, int rounds)
        {
            uint h = 2654435769u;
            uint i = 0u;
            uint p = XteaBlockCore.ReadUInt32(block, 0);
            uint s = XteaBlockCore.ReadUInt32(block, 4);
            for (int x = 0; x < rounds; x++)
            {
                // Each round advances i by h first. It then updates p from s using key words 0 and
                // 1, and then updates s from the new p using words 2 and 3.
                i += h;
                p += (s << 4) + key[0] ^ s + i ^ (s >> 5) + key[1];
                s += (p << 4) + key[2] ^ p + i ^ (p >> 5) + key[3];
            }
            XteaBlockCore.WriteUInt32(p, block, 0);
            XteaBlockCore.WriteUInt32(s, block, 4);
        }
        internal static void DecryptBlock(byte[] block, uint[] key, int rounds)
        {
            uint h = 2654435769u;
            // i starts where encryption ended, at h times rounds modulo 2^32; for 32 rounds,
            // 2654435769 × 32 wraps to 3337565984.
            uint i = (rounds == 32) ? 3337565984u : ((uint)((int)h * rounds));
            uint p = XteaBlockCore.ReadUInt32(block, 0);
            uint s = XteaBlockCore.ReadUInt32(block, 4);
            for (int x = 0; x < rounds; x++)
            {
                // The steps run in reverse: s is undone before p, and i drops by h only after both
                // halves.
                s -= (p << 4) + key[2] ^ p + i ^ (p >> 5) + key[3];
                p -= (s << 4) + key[0] ^ s + i ^ (s >> 5) + key[1];
                i -= h;
            }
            XteaBlockCore.WriteUInt32(p, block, 0);
            XteaBlockCore.WriteUInt32(s, block, 4);
        }
        [System.Security.SecuritySafeCritical]
        static XteaBlockCore()
        {
            ResourceProvider.RegisterResourceResolver();
        }
    }
}

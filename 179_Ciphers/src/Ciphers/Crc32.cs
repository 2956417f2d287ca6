using System;

namespace Ciphers
{
    /// <summary>
    /// CRC-32 checksum using the reflected 0xEDB88320 polynomial.
    /// </summary>
    internal sealed class Crc32 : IChunkStream
    {
        [System.Security.SecuritySafeCritical]
        static Crc32()
        {
            ResourceProvider.RegisterResourceResolver();
            XorMask = 0xffffffffu;
            _crc32lookup = new uint[256];
            InitializeLookupTable();
        }

        static readonly uint[] _crc32lookup;
        internal static uint XorMask;
        uint crcValue = 0;
        public Crc32()
        {
            InitializeLookupTable();
        }

        /// <summary>
        /// Fills the lookup table with the CRC-32 value of every byte.
        /// </summary>
        static void InitializeLookupTable()
        {
            for (uint index = 0; index < 256; index++)
            {
                uint entry = index;
                for (int bit = 0; bit < 8; bit++)
                    entry = (entry & 1) != 0 ? (entry >> 1) ^ 0xEDB88320u : entry >> 1;
                _crc32lookup[index] = entry;
            }
        }

        /// <summary>
        /// Gets the CRC-32 hash code.
        /// </summary>
        /// <returns>
        /// The 32-bit hash value.
        /// </returns>
        public long GetChunkLength()
        {
            // The uint widens to a non-negative long, in the range 0 to 0xFFFFFFFF.
            return crcValue;
        }

        /// <summary>
        /// Updates the hash with a single byte.
        /// </summary>
        /// <param name="value">The byte value.</param>
        public void UpdateByte(int value)
        {
            // The state is kept un-inverted between calls so the getters return the finished CRC.
            // Each update re-applies the all-ones mask before processing and removes it
            // afterwards.
            crcValue = crcValue ^ XorMask;
            // Only the low 8 bits of value are used, because of the 0xFF mask. The low byte of the
            // state, XORed with the input, selects a table entry, which is then folded into the
            // state shifted right by one byte.
            crcValue = _crc32lookup[(crcValue ^ value) & 0xFF] ^ (crcValue >> 8);
            crcValue = crcValue ^ XorMask;
        }

        /// <summary>
        /// Transforms the block.
        /// </summary>
        /// <param name="buffer">The input bytes.</param>
        /// <param name="offset">The index of the first byte.</param>
        /// <param name="count">The number of bytes.</param>
        public void WriteChunk(byte[] buffer, int offset, int count)
        {
            //Figure out what the base index/byte counts are
            int baseIdx = offset;
            int baseCount = count;
            int cntOffset = 0;
            //Invert the accumulator
            crcValue = crcValue ^ XorMask;
            //Run the transformations
            while (cntOffset < baseCount)
            {
                // The caller must keep offset + count within the buffer, or indexing throws. If
                // count is zero or negative, the loop is skipped and the two inversions cancel,
                // leaving the CRC unchanged.
                crcValue = _crc32lookup[(crcValue ^ buffer[baseIdx + cntOffset]) & 0xFF] ^ ((crcValue >> 8) & 0xffffffu);
                cntOffset++;
            }
            //Invert the accumulator
            crcValue = crcValue ^ XorMask;
        }

        /// <summary>
        /// Gets the hash.
        /// </summary>
        /// <returns>
        /// The hash.
        /// </returns>
        public byte[] ReadChunk()
        {
            long hash = GetChunkLength();
            // The bytes are big-endian, so element 0 holds bits 31 to 24 of the hash.
            byte[] result = new byte[sizeof(Int32)];
            for (int index = 0; index < sizeof(Int32); ++index)
                result[index] = (byte)((hash >> ((sizeof(Int32) - 1 - index) * 8)) & 0xFF);
            //Spit back the byte array we've built
            return result;
        }
    }
}

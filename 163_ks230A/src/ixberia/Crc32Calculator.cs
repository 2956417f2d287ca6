/*
 * Computes a 32-bit cyclic redundancy check over byte ranges and exposes the 256-entry lookup
 * table, which the match finder also reads for hashing. Use Init, then Update any number of times,
 * then GetDigest; a new instance starts in the Init state.
 */
namespace ixberia
{
    internal sealed class Crc32Calculator
    {
        public static readonly uint[] Table;

        static Crc32Calculator()
        {
            Table = new uint[256];
            // Each entry is its index after eight least-significant-bit-first steps of shifting
            // right and xoring the constant when the dropped bit was 1.
            for (uint i = 0; i < 256u; i++)
            {
                uint value = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((value & 1u) != 0u)
                    {
                        value = (value >> 1) ^ 3988292384u;
                    }
                    else
                    {
                        value >>= 1;
                    }
                }
                Table[i] = value;
            }
        }

        public void Init()
        {
            _value = uint.MaxValue;
        }

        public void Update(byte[] data, uint offset, uint size)
        {
            for (uint i = 0; i < size; i++)
            {
                // The low state byte xored with the data byte picks the table entry, which is then
                // xored with the state shifted right by 8.
                _value = Table[(byte)_value ^ data[offset + i]] ^ (_value >> 8);
            }
        }

        public void Update(byte[] data, int offset, int size)
        {
            for (int i = 0; i < size; i++)
            {
                _value = Table[(byte)_value ^ data[offset + i]] ^ (_value >> 8);
            }
        }

        public uint GetDigest()
        {
            return _value ^ uint.MaxValue;
        }

        private uint _value = uint.MaxValue;
    }
}

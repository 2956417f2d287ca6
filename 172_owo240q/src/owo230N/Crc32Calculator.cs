/*
 * Computes a table-driven, bit-reflected 32-bit CRC. The static table is built once. Each instance
 * keeps a running register: Reset sets it to all ones, Update folds bytes into it, and GetValue
 * XORs it with all ones.
 */
using System;

namespace owo230N {
    internal sealed class Crc32Calculator {
        public static readonly uint[] Table = new uint[256];

        static Crc32Calculator() {
            {
                // Each entry is the byte value shifted right eight times, with the constant XORed
                // in whenever the bit shifted out is 1.
                for (uint index = 0; index < 256; index++) {
                    var value = index;

                    {
                        for (var bit = 0; bit < 8; bit++) {
                            if ((value & 1) != 0) {
                                value = (value >> 1) ^ 3988292384u;
                            } else {
                                value >>= 1;
                            }
                        }
                    }

                    Table[index] = value;
                }
            }
        }

        public void Reset() {
            crc = UInt32.MaxValue;
        }

        public void Update(byte[] data, uint offset, uint count) {
            {
                for (uint e = 0; e < count; e++) {
                    // The register's low byte XOR the data byte picks the table entry, and the
                    // rest of the register shifts down eight bits.
                    crc = Table[(byte)(crc) ^ data[offset + e]] ^ (crc >> 8);
                }
            }
        }

        public void Update(byte[] data, int offset, int count) {
            {
                for (uint e = 0; e < count; e++) {
                    crc = Table[(byte)(crc) ^ data[offset + e]] ^ (crc >> 8);
                }
            }
        }

        public uint GetValue() {
            return crc ^ UInt32.MaxValue;
        }

        private uint crc = 4294967295;
    }
}

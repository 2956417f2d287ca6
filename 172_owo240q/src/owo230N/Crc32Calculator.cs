using System;

namespace owo230N {
    internal sealed class Crc32Calculator {
        public static readonly uint[] dou = new uint[256];

        static Crc32Calculator() {
            {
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

                    dou[index] = value;
                }
            }
        }

        public void W() {
            crc = UInt32.MaxValue;
        }

        public void W(byte[] data, uint offset, uint count) {
            {
                for (uint e = 0; e < count; e++) {
                    crc = dou[(byte)(crc) ^ data[offset + e]] ^ (crc >> 8);
                }
            }
        }

        public void A(byte[] data, int offset, int count) {
            {
                for (uint e = 0; e < count; e++) {
                    crc = dou[(byte)(crc) ^ data[offset + e]] ^ (crc >> 8);
                }
            }
        }

        public uint A() {
            uint result = crc ^ UInt32.MaxValue;
            return result;
        }

        private uint crc = 4294967295;
    }
}

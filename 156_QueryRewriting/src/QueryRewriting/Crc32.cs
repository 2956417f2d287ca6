/*
 * Computes a running CRC-32 over byte ranges. The static constructor fills a 256-entry lookup
 * table once, each Update call folds more bytes into the register, and GetChecksum returns the
 * register with every bit inverted. Start from a new instance or call Reset first. GetChecksum
 * does not reset the register, so later updates extend the same checksum.
 */
namespace QueryRewriting {
	internal sealed class Crc32 {
		public static readonly uint[] crcTable;

		static Crc32() {
			Crc32.crcTable = new uint[256];
			uint num = 0u;
			while (num < 256u) {
				uint num2 = num;
				for (int num3 = 0; num3 < 8; num3++) {
					if ((num2 & 1u) != 0u) {
						num2 = (num2 >> 1 ^ 3988292384u);
					}
					else {
						num2 >>= 1;
					}
				}
				Crc32.crcTable[num] = num2;
				num += 1u;
			}
		}

		public void Reset() {
			this.crc = uint.MaxValue;
		}

		public void UpdateBytes(byte[] buffer, uint offset, uint count) {
			for (uint num = 0u; num < count; num += 1u) {
				this.crc = (Crc32.crcTable[(byte)this.crc ^ buffer[offset + num]] ^ this.crc >> 8);
			}
		}

		public void Update(byte[] buffer, int offset, int count) {
			for (uint num = 0u; num < count; num += 1u) {
				this.crc = (Crc32.crcTable[(byte)this.crc ^ buffer[offset + (int)num]] ^ this.crc >> 8);
			}
		}

		public uint GetChecksum() {
			return this.crc ^ uint.MaxValue;
		}

		private uint crc = uint.MaxValue;
	}
}

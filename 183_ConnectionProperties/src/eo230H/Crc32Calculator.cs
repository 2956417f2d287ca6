namespace eo230H
{
	 sealed internal class Crc32Calculator
	{
		public static readonly uint[] p;
		static Crc32Calculator() {
			p = new uint[256];
			for (uint i = 0; i < 256; i++) {
				uint entry = i;
				for (int bit = 0; bit < 8; bit++) {
					if ((entry & 1) != 0) {
						entry = ((entry >> 1) ^ 3988292384);
					}
					else {
						entry >>= 1;
					}
				}
				p[i] = entry;
			}
		}
		private uint crc = uint.MaxValue;

		public void Xs() {
			crc = uint.MaxValue;
		}
		public void I(byte[] data, uint offset, uint count) {
			for (uint index = 0; index < count; index++)
			{
				// The low register byte XOR the input byte picks the table entry, which is then
				// XORed with the register shifted right by eight.
				crc = p[(byte)crc ^ data[offset + index]] ^ (crc >> 8);
			}
		}
		public void S(byte[] data, int offset, int count) {
			for (uint index = 0; index < count; index++)
			{
				crc = p[(byte)crc ^ data[offset + index]] ^ (crc >> 8);
			}
		}
		public uint Xh() {
			return crc ^ uint.MaxValue;
		}



	}
}

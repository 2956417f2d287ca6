/*
 * Computes a CRC-32 checksum incrementally using a 256-entry table built once from the reflected
 * polynomial 0xEDB88320. The running value starts at all ones, Update folds in bytes, and Finish
 * inverts it without resetting, so call Reset before starting a new checksum.
 */
namespace fi240Q
{
	internal sealed class Crc32Calculator
	{
		static Crc32Calculator()
		{
			Crc32Calculator.Table = new uint[256];
			for (uint entry = 0U; entry < 256U; entry += 1U)
			{
				uint value = entry;
				for (int bit = 0; bit < 8; bit++)
				{
					if ((value & 1U) != 0U)
					{
						value = value >> 1 ^ 0xEDB88320U;
					}
					else
					{
						value >>= 1;
					}
				}
				Crc32Calculator.Table[(int)entry] = value;
			}
		}

		public void Reset()
		{
			this.crc = uint.MaxValue;
		}

		public void Update(byte[] data, uint offset, uint count)
		{
			uint index = 0U;
			while (index < count)
			{
				// The low byte of crc xored with the data byte selects the table entry.
				this.crc = Crc32Calculator.Table[(byte)this.crc ^ data[offset + index]] ^ this.crc >> 8;
				index += 1U;
			}
		}

		public void Update(byte[] data, int offset, int count)
		{
			uint index = 0U;
			while (index < count)
			{
				this.crc = Crc32Calculator.Table[(byte)this.crc ^ data[offset + index]] ^ this.crc >> 8;
				index += 1U;
			}
		}

		public uint Finish()
		{
			return this.crc ^ uint.MaxValue;
		}

		public static readonly uint[] Table;

		private uint crc = uint.MaxValue;
	}
}

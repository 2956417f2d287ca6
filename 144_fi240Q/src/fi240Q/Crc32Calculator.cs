namespace fi240Q
{
	internal sealed class Crc32Calculator
	{
		static Crc32Calculator()
		{
			Crc32Calculator.D = new uint[256];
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
				Crc32Calculator.D[(int)entry] = value;
			}
		}

		public void I()
		{
			this.crc = uint.MaxValue;
		}

		public void e(byte[] data, uint offset, uint count)
		{
			uint index = 0U;
			while (index < count)
			{
				this.crc = Crc32Calculator.D[(byte)this.crc ^ data[offset + index]] ^ this.crc >> 8;
				index += 1U;
			}
		}

		public void j(byte[] data, int offset, int count)
		{
			uint index = 0U;
			while ((long)index < (long)count)
			{
				this.crc = Crc32Calculator.D[(byte)this.crc ^ data[(long)offset + (long)index]] ^ this.crc >> 8;
				index += 1U;
			}
		}

		public uint r()
		{
			uint result = this.crc ^ uint.MaxValue;
			return result;
		}

		public static readonly uint[] D;

		private uint crc = uint.MaxValue;
	}
}

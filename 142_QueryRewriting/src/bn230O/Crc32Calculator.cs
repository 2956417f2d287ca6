/*
 * Keeps a running table-driven checksum over byte ranges. The static constructor builds the
 * 256-entry lookup table once for all instances, and Reset or construction sets the register to
 * all ones. Any number of Update calls then fold bytes in, and Finish returns the register with
 * every bit inverted.
 */
using System.Security.Cryptography;


using bn230O;
namespace bn230O
{
	internal sealed class Crc32Calculator
	{
		static Crc32Calculator()
		{
			Crc32Calculator.Table = new uint[256];
			uint index = 0u;
			while (index < 256u)
			{
				// Each entry is its index shifted right eight times, with the constant XORed in
				// whenever the bit shifted out is 1.
				uint entry = index;
				int bit = 0;
				while (bit < 8)
				{
					if ((entry & 1u) != 0u)
					{
						entry = entry >> 1 ^ 3988292384u;
					}
					else
					{
						entry >>= 1;
					}
					bit++;
				}
				Crc32Calculator.Table[index] = entry;
				index += 1u;
			}
		}

		public Crc32Calculator()
		{
		}

		public void Reset()
		{
			this.crc = uint.MaxValue;
		}

		public void Update(byte[] data, uint offset, uint count)
		{
			uint num = 0u;
			// Processes data[offset] up to data[offset + count - 1]; a count of 0 leaves the
			// register unchanged.
			while (num < count)
			{
				this.crc = (Crc32Calculator.Table[(byte)this.crc ^ data[offset + num]] ^ this.crc >> 8);
				num += 1u;
			}
		}

		public void Update(byte[] data, int offset, int count)
		{
			uint num = 0u;
			while (num < count)
			{
				this.crc = (Crc32Calculator.Table[(byte)this.crc ^ data[offset + num]] ^ this.crc >> 8);
				num += 1u;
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

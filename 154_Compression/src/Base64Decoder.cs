/*
 * Turns text bytes into binary by looking each byte up in a 128-entry table, gathering four table
 * values into a group and emitting one to three bytes per group. Bytes of 128 or more, and bytes
 * whose entry is negative, are skipped and do not count toward a group. A partly filled group
 * stays in the instance between Decode calls, so input may be split at any point.
 */
using System;

namespace Compression
{
	internal sealed class Base64Decoder
	{
		private static sbyte[] decodeTable;

		private static int decodeTableLength;

		/// <summary>
		/// Together with quadLength this carries a partial group across calls, so each instance
		/// belongs to a single input stream.
		/// </summary>
		private sbyte[] quad = new sbyte[4];

		private int quadLength = 0;

		static Base64Decoder()
		{
			Base64Decoder.decodeTable = new sbyte[128];
			Base64Decoder.decodeTableLength = (int)Base64Decoder.decodeTable.Length;
			sbyte[] values = new sbyte[]
			{
				-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
				-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
				-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 62, -1, -1, -1, 63,
				52, 53, 54, 55, 56, 57, 58, 59, 60, 61, -1, -1, -1, 99, -1, -1,
				-1, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14,
				15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, -1, -1, -1, -1, -1,
				-1, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40,
				41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51
			};
			Array.Copy(values, Base64Decoder.decodeTable, values.Length);
		}

		public Base64Decoder()
		{
		}

		public byte[] Decode(byte[] data, int offset, int count)
		{
			int num = count + offset;
			ResultBuffer resultBuffer = new ResultBuffer();
			int num1 = offset;
			while (num1 < num)
			{
				while (this.quadLength < 4)
				{
					if (num1 >= num)
					{
						// Input ran out mid-group; the values gathered so far remain in quad for
						// the next call.
						return resultBuffer.G();
					}
					if (data[num1] < Base64Decoder.decodeTableLength && Base64Decoder.decodeTable[data[num1]] >= 0)
					{
						sbyte[] numArray = this.quad;
						int num2 = this.quadLength;
						this.quadLength = num2 + 1;
						numArray[num2] = Base64Decoder.decodeTable[data[num1]];
					}
					num1++;
				}
				// A 99 in the last slot gives two bytes, a 99 in the last two slots gives one
				// byte, and anything else gives three.
				int num3 = (this.quad[3] == 99 ? (this.quad[2] == 99 ? 1 : 2) : 3);
				switch (num3)
				{
					case 1:
					{
						resultBuffer.k((byte)((this.quad[0] << 2 | this.quad[1] >> 4) & 255));
						break;
					}
					case 2:
					{
						resultBuffer.k((byte)((this.quad[0] << 2 | this.quad[1] >> 4) & 255));
						resultBuffer.k((byte)((this.quad[1] << 4 | this.quad[2] >> 2) & 255));
						break;
					}
					case 3:
					{
						// Example: values 19, 22, 5 and 46 give 76|1 = 77, then (352|1)&255 = 97,
						// then (320|46)&255 = 110.
						resultBuffer.k((byte)((this.quad[0] << 2 | this.quad[1] >> 4) & 255));
						resultBuffer.k((byte)((this.quad[1] << 4 | this.quad[2] >> 2) & 255));
						resultBuffer.k((byte)((this.quad[2] << 6 | (byte)this.quad[3]) & 255));
						break;
					}
				}
				this.quadLength = 0;
			}
			byte[] numArray1 = resultBuffer.G();
			return numArray1;
		}
	}
}

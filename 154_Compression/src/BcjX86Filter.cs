/*
 * Rewrites in place the 32-bit relative operand after each x86 E8 or E9 opcode byte: to an
 * absolute address when encoding, and back when decoding. bL runs Convert over a buffer and
 * advances position by the bytes it finished, while prevMask carries opcode state across calls;
 * qUU resets both. Convert leaves the last 4 bytes of a buffer unfinished, so the caller must pass
 * them again at the front of the next buffer.
 */
using System;

namespace Compression
{
	/// <summary>
	/// BCJ filter for x86 call and jump instructions.
	/// </summary>
	internal sealed class BcjX86Filter : FilterBase
	{
		internal int prevMask;

		internal int position = 0;

		public void qUU()
		{
			this.prevMask = 0;
			this.position = 0;
		}

		public int bL(byte[] buffer, int size, bool encode)
		{
			int result = this.Convert(buffer, size, this.position, this.prevMask, encode);
			this.position += result;
			int num = result;
			return num;
		}

		public byte[] qUp()
		{
			byte[] result = new byte[0];
			return result;
		}

		public void qUH(byte[] properties)
		{
		}

		private static bool IsTestByte(int b)
		{
			b &= 255;
			bool result = (b == 0 || b == 255);
			return result;
		}

		private int Convert(byte[] data, int size, int pos, int state, bool encoding)
		{
			byte[] maskToAllowed = new byte[]
			{
				1,
				1,
				1,
				0,
				1,
				0,
				0,
				0
			};
			byte[] maskToBitNumber = new byte[]
			{
				0,
				1,
				2,
				2,
				3,
				3,
				3,
				3
			};
			int bufferPos = 0;
			int mask = state & 7;
			// Fewer than 5 bytes cannot hold an opcode plus its operand, so 0 is returned and
			// nothing changes.
			if (size < 5)
			{
				return 0;
			}
			pos += 5;
			int prevPos = -1;
			while (true)
			{
				int i = bufferPos;
				int end = size - 4;
				while (i < end && (data[i] & 254) != 232)
				{
					i++;
				}
				bufferPos = i;
				if (i >= end)
				{
					break;
				}
				prevPos = bufferPos - prevPos;
				if (prevPos > 3)
				{
					mask = 0;
				}
				else
				{
					mask = mask << prevPos - 1 & 7;
					if (mask != 0)
					{
						byte b = data[i + 4 - maskToBitNumber[mask]];
						if (maskToAllowed[mask] == 0 || BcjX86Filter.IsTestByte(b))
						{
							prevPos = bufferPos;
							mask = (mask << 1 & 7 | 1);
							bufferPos++;
							continue;
						}
					}
				}
				prevPos = bufferPos;
				// Only operands whose top byte is 0x00 or 0xFF are converted. Encoding at stream
				// position 0 with the opcode at offset 16 and operand 0x100 gives 0 + 5 + 16 +
				// 0x100 = 0x115, and decoding subtracts the same 21.
				if (BcjX86Filter.IsTestByte(data[i + 4]))
				{
					int src = data[i + 4] << 24 | data[i + 3] << 16 | data[i + 2] << 8 | data[i + 1];
					int dest;
					while (true)
					{
						if (encoding)
						{
							dest = pos + bufferPos + src;
						}
						else
						{
							dest = src - (pos + bufferPos);
						}
						if (mask == 0)
						{
							break;
						}
						int index = maskToBitNumber[mask] * 8;
						int b = dest >> 24 - index & 255;
						if (!BcjX86Filter.IsTestByte(b))
						{
							break;
						}
						src = (dest ^ (1 << 32 - index) - 1);
					}
					// The top byte is rebuilt from bit 24 of dest as 0x00 or 0xFF, so the operand
					// stays sign-extended.
					data[i + 4] = (byte)(~((dest >> 24 & 1) - 1) & 255);
					data[i + 3] = (byte)(dest >> 16 & 255);
					data[i + 2] = (byte)(dest >> 8 & 255);
					data[i + 1] = (byte)(dest & 255);
					bufferPos += 5;
				}
				else
				{
					mask = (mask << 1 & 7 | 1);
					bufferPos++;
				}
			}
			prevPos = bufferPos - prevPos;
			this.prevMask = (prevPos > 3) ? 0 : (mask << prevPos - 1 & 7);
			return bufferPos;
		}
	}
}

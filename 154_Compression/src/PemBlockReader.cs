/*
 * Finds the text between a begin marker and an end marker in data that arrives in blocks. It tells
 * the caller which slice of each block to use through Feed's result and the pending bytes, offset
 * and length. awaitingHeader stays true until the start of the input has been compared with
 * beginMarker, and inBody (returned by IsComplete) is set once the whole marker has matched. In
 * the body, a '-' near a block's end starts holding bytes in buffer, so that marker never reaches
 * the caller.
 */
using System;

namespace Compression
{
	internal sealed class PemBlockReader
	{
		public static byte[] beginMarker = ArrayUtilities.iQ("-----BEGIN CMS-----");

		public static byte[] endMarker = ArrayUtilities.iQ("-----END CMS-----");

		private bool awaitingHeader = true;

		private bool inBody = false;

		private byte[] pendingBytes = null;

		private int pendingOffset = 0;

		private int pendingLength = 0;

		private ResultBuffer buffer = new ResultBuffer();

		public PemBlockReader()
		{
		}

		public byte[] GetPendingBytes()
		{
			byte[] numArray = this.pendingBytes;
			return numArray;
		}

		public int GetPendingOffset()
		{
			int num = this.pendingOffset;
			return num;
		}

		public int GetPendingLength()
		{
			int num = this.pendingLength;
			return num;
		}

		public bool IsComplete()
		{
			bool flag = this.inBody;
			return flag;
		}

		public byte[] TakeBlock()
		{
			if (this.inBody)
			{
				bool flag = ResultBuffer.k(this.buffer.G(), PemBlockReader.endMarker);
				if (!flag)
				{
					throw new PgpException(10000, "Invalid PEM data.");
				}
			}
			// Returns bytes still held while a header is awaited and clears both flags; otherwise
			// it returns null.
			if (this.awaitingHeader && !this.inBody && this.buffer.h() > 0)
			{
				byte[] numArray = this.buffer.G();
				this.buffer.m();
				this.awaitingHeader = this.inBody = false;
				return numArray;
			}
			return null;
		}

		public bool Feed(byte[] data, int offset, int count)
		{
			bool flag = false;
			if (this.awaitingHeader)
			{
				// Only enough bytes to finish the 19-byte beginMarker are taken, e.g. with 5
				// already held, at most 14 more.
				int num = PemBlockReader.beginMarker.Length - this.buffer.h();
				if (count < num)
				{
					num = count;
				}
				this.buffer.G(data, offset, offset + num);
				bool flag1 = !ResultBuffer.v(PemBlockReader.beginMarker, this.buffer.G());
				// The start does not match, so the input is treated as unmarked, and the held
				// bytes plus the rest of the block are released.
				if (flag1)
				{
					this.awaitingHeader = false;
					if (num != this.buffer.h())
					{
						this.buffer.G(data, offset + num, offset + count);
						this.pendingBytes = this.buffer.G();
						this.pendingOffset = 0;
						this.pendingLength = (int)this.pendingBytes.Length;
						flag = true;
					}
					else
					{
						flag = false;
					}
				}
				else if (this.buffer.h() == PemBlockReader.beginMarker.Length)
				{
					this.buffer.m();
					offset += num;
					count -= num;
					this.pendingBytes = data;
					this.pendingOffset = offset;
					this.pendingLength = count;
					this.inBody = true;
					this.awaitingHeader = false;
					flag = true;
				}
				else
				{
					// The input matches so far but is incomplete, so nothing is released and the
					// comparison continues with the next block.
					this.pendingBytes = ByteDefaults.ekh;
					this.pendingOffset = this.pendingLength = 0;
					return true;
				}
				this.buffer.m();
			}
			if (this.inBody && this.buffer.h() > 0)
			{
				this.buffer.G(data, offset, offset + count);
				if (this.buffer.h() > PemBlockReader.endMarker.Length)
				{
					byte[] numArray = this.buffer.th((int)PemBlockReader.endMarker.Length);
					for (int i = 0; i < (int)numArray.Length; i++)
					{
						if (numArray[i] != 32 && numArray[i] != 9 && numArray[i] != 13 && numArray[i] != 10)
						{
							throw new PgpException(10000, "Invalid PEM data.");
						}
					}
					this.buffer.Q((int)PemBlockReader.endMarker.Length);
				}
				this.pendingBytes = ByteDefaults.ekh;
				this.pendingOffset = 0;
				this.pendingLength = 0;
				return true;
			}
			else if (this.inBody)
			{
				// Only the last endMarker.Length + 8 bytes are searched for '-', e.g. from offset
				// 4071 in a full 4096-byte block, and the pending slice stops just before that
				// byte.
				int num1 = Math.Max(offset, offset + count - (int)PemBlockReader.endMarker.Length - 8);
				for (int j = num1; j < offset + count; j++)
				{
					if (data[j] == 45)
					{
						this.buffer.G(data, j, offset + count);
						if (this.buffer.h() > PemBlockReader.endMarker.Length)
						{
							byte[] numArray1 = this.buffer.th((int)PemBlockReader.endMarker.Length);
							for (int k = 0; k < (int)numArray1.Length; k++)
							{
								if (numArray1[k] != 32 && numArray1[k] != 9 && numArray1[k] != 13 && numArray1[k] != 10)
								{
									throw new PgpException(10000, "Invalid PEM data.");
								}
							}
							this.buffer.Q((int)PemBlockReader.endMarker.Length);
						}
						this.pendingBytes = data;
						this.pendingOffset = offset;
						this.pendingLength = j - offset;
						return true;
					}
				}
			}
			return flag;
		}
	}
}

/*
 * Packs variable-width bit fields low bit first into a growable byte array and hands finished
 * bytes out through ReadBytes. WriteIndex marks the end of the written bytes and ReadIndex how far
 * callers have drained them. Both indexes snap back to 0 once everything is drained, and that is
 * what IsEmpty tests.
 */
using System;
using System.Linq;

namespace ConnectionProperties
{
	internal sealed class BitOutputBuffer
	{
		protected internal byte[] Data;

		internal int ReadIndex;

		internal int WriteIndex;

		internal int BitAccumulator;

		internal int BitCount;

		internal int FlushThreshold;

		public BitOutputBuffer()
		{
			Data = new byte[33068];
			// Twenty bytes below the array length, so WriteBits can still store its two bytes
			// after its room check passes.
			FlushThreshold = 33048;
		}

		public void Reset()
		{
			ReadIndex = 0;
			WriteIndex = 0;
			BitAccumulator = 0;
			BitCount = 0;
		}

		public void Grow()
		{
			byte[] larger = new byte[Data.Length * 2];
			ArrayUtil.xL(Data, 0, larger, 0, Data.Length);
			Data = larger;
			FlushThreshold = Data.Length - 20;
		}

		public void FlushBits()
		{
			bool hasRoom = !(WriteIndex == Data.Length);
			if (!hasRoom)
			{
				Grow();
			}
			bool noBits = BitCount <= 0;
			if (!noBits)
			{
				Data[WriteIndex++] = (byte)BitAccumulator;
			}
			bool singleByte = BitCount <= 8;
			if (!singleByte)
			{
				Data[WriteIndex++] = (byte)(BitAccumulator >> 8);
			}
			BitAccumulator = 0;
			BitCount = 0;
		}

		public void WriteBits(int value, int bits)
		{
			// value must have no bits above `bits`, or they land in later fields. Example: 14
			// pending bits plus a 5-bit write gives 19, so two bytes are emitted and 3 bits stay
			// pending.
			BitAccumulator |= value << BitCount;
			BitCount += bits;
			bool partial = BitCount < 16;
			if (!partial)
			{
				bool hasRoom = WriteIndex <= FlushThreshold;
				if (!hasRoom)
				{
					Grow();
				}
				Data[WriteIndex++] = (byte)BitAccumulator;
				Data[WriteIndex++] = (byte)(BitAccumulator >> 8);
				BitAccumulator >>= 16;
				BitCount -= 16;
			}
		}

		public bool IsEmpty()
		{
			bool empty = WriteIndex == 0;
			return empty;
		}

		public int ReadBytes(byte[] target, int offset, int count)
		{
			int result;
			bool fewBits = BitCount < 8;
			if (!fewBits)
			{
				Data[WriteIndex++] = (byte)BitAccumulator;
				BitAccumulator >>= 8;
				BitCount -= 8;
			}
			count = System.Math.Min(count, WriteIndex - ReadIndex);
			ArrayUtil.xL(Data, ReadIndex, target, offset, count);
			ReadIndex += count;
			bool drained = ReadIndex == WriteIndex;
			if (drained)
			{
				ReadIndex = WriteIndex = 0;
			}
			result = count;
			return result;
		}
	}
}

/*
 * Accumulates integer slots and two counters, filled and pending, by appending other buffers one
 * after another. Each append grows the backing array first, then copies the other buffer's slots
 * after this buffer's used region. If the other buffer has no slot array, a 1 is written for each
 * of its filled entries instead. The counters are summed, and the other buffer's error replaces
 * this one only when it is non-null.
 */
using System;

using EvdeFen.Sql;

namespace QueryRewriting
{
	internal class SegmentBuffer
	{
		public int FilledCount;
		public int PendingCount;
		public Exception LastError;
		public int[] Slots;

		public SegmentBuffer()
		{
			this.FilledCount = 0;
			this.PendingCount = 0;
		}

		public void Append(SegmentBuffer other)
		{
			// EnsureCapacity adds this buffer's own used count to the argument, so only the
			// incoming entry count is passed here.
			this.EnsureCapacity(other.FilledCount + other.PendingCount);

			if (other.Slots != null)
			{
				ArrayCopier.Y(other.Slots, 0, this.Slots, this.FilledCount + this.PendingCount, other.FilledCount + other.PendingCount);
			}
			else
			{
				for (int i = 0; i < other.FilledCount; i++)
				{
					this.Slots[this.FilledCount + this.PendingCount + i] = 1;
				}
			}
			this.FilledCount += other.FilledCount;
			this.PendingCount += other.PendingCount;

			if (other.LastError != null)
			{
				this.LastError = other.LastError;
			}
		}

		private void EnsureCapacity(int minLength)
		{
			bool fillOwn = this.Slots == null;
			if (fillOwn)
			{
				this.Slots = new int[0x400];
			}
			while (this.Slots.Length < (minLength + this.FilledCount + this.PendingCount))
			{
				if (this.Slots.Length == 0x7fffffff)
				{
					break;
				}
				// Doubling from 1024: with 1000 used and 100 incoming, 1100 is needed, so the
				// array grows once to 2048. A shift past the int range turns negative, so the
				// length is clamped to int.MaxValue, and the check above ends the loop there.
				int newLength = this.Slots.Length << 1;
				if (newLength < 0)
				{
					newLength = 0x7fffffff;
				}
				int[] destinationArray = new int[newLength];
				Array.Copy(this.Slots, 0, destinationArray, 0, Math.Min(this.Slots.Length, this.FilledCount + this.PendingCount));
				this.Slots = destinationArray;
			}
			if (fillOwn)
			{
				// A buffer without slots stores its filled entries as 1.
				for (int i = 0; i < this.FilledCount && i < this.Slots.Length; i++)
				{
					this.Slots[i] = 1;
				}
			}
		}
	}
}

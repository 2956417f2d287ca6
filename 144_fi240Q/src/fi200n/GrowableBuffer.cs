/*
 * Collects bytes written in pieces into one growing array and hands back a copy of just the
 * written part. Write checks the range, grows the array when needed, then appends. Reset sets the
 * length to zero but keeps the array, so later writes reuse the capacity.
 */
using System;
namespace fi200n
{
	internal sealed class GrowableBuffer
	{
		protected byte[] buffer;
		private int length;
		[System.Runtime.CompilerServices.SpecialName]
		protected int GetLength()
		{
			return this.length;
		}
		[System.Runtime.CompilerServices.SpecialName]
		private void SetLength(int value)
		{
			this.length = value;
		}
		public GrowableBuffer() : this(32)
		{
		}
		public GrowableBuffer(int capacity)
		{
			if (capacity > 0)
			{
				this.buffer = new byte[capacity];
			}
			else
			{
				throw new System.ArgumentException();
			}
		}
		public void Write(byte[] data, int offset, int count)
		{
			// The last test catches int overflow: offset 10 with count int.MaxValue wraps
			// negative.
			if (offset < 0 || offset > data.Length || count < 0 || offset + count > data.Length || offset + count < 0)
			{
				throw new System.IndexOutOfRangeException();
			}
			if (count == 0)
			{
				return;
			}
			int newLength = this.GetLength() + count;
			if (newLength > this.buffer.Length)
			{
				// With capacity 32, length 30 and 5 new bytes, newLength is 35, so the array grows
				// to Max(64, 35) = 64.
				byte[] newBuffer = new byte[System.Math.Max(this.buffer.Length << 1, newLength)];
				System.Array.Copy(this.buffer, 0, newBuffer, 0, this.GetLength());
				this.buffer = newBuffer;
			}
			System.Array.Copy(data, offset, this.buffer, this.GetLength(), count);
			this.SetLength(newLength);
		}

		public void Reset()
		{
			this.SetLength(0);
		}
		public byte[] ToArray()
		{
			byte[] copy = new byte[this.GetLength()];
			System.Array.Copy(this.buffer, 0, copy, 0, this.GetLength());
			return copy;
		}
		public int Count()
		{
			return this.GetLength();
		}

	}
}

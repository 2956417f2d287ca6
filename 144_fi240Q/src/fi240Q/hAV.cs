/*
 * Fixed-size byte buffer with a write position; it is rented from an hAd pool and handed back to
 * that pool by Q.
 */
#pragma warning disable
using System;

namespace fi240Q
{
	internal class hAV
	{
		private byte[] data;

		private int position;

		private hAd pool;

		public hAV(int size, hAd owner)
		{
			this.data = new byte[size];
			this.position = 0;
			this.pool = owner;
		}

		public byte[] C()
		{
			return this.data;
		}

		public int L()
		{
			return this.position;
		}

		public int A()
		{
			return this.data.Length;
		}

		public void Gi(int value)
		{
			this.position = value;
		}

		/// <summary>
		/// The position is reset first, so the next renter starts writing at 0.
		/// </summary>
		public void Q()
		{
			this.position = 0;
			if (this.pool != null)
			{
				this.pool.k(this);
			}
		}

		/// <summary>
		/// Appends count bytes at the current position. For example, with 1024 bytes and position
		/// 1000, a count of 30 throws, because 1030 exceeds 1024.
		/// </summary>
		public void C(byte[] source, int offset, int count)
		{
			if (this.L() + count > this.A())
			{
				throw new Exception("Buffer size is not enough.");
			}
			htM.F(source, offset, this.data, this.position, count);
			this.position += count;
		}
	}
}

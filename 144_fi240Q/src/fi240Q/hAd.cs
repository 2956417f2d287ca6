/*
 * Pool of hAV buffers in three fixed size tiers, plus a list for larger sizes. F rents from the
 * first tier whose size is at least the request, reusing a queued buffer when one exists and
 * otherwise allocating a new one. k, reached through hAV.Q, queues a returned buffer by its exact
 * length. Every queue and list access happens under syncRoot, and allocated sums the bytes of
 * newly created buffers until r resets it.
 */
#pragma warning disable

namespace fi240Q
{
	internal class hAd
	{
		private readonly int smallSize;

		private readonly int mediumSize;

		private readonly int largeSize;

		private readonly object syncRoot = new object();

		private SimpleQueue<hAV> smallBuffers = new SimpleQueue<hAV>();

		private SimpleQueue<hAV> mediumBuffers = new SimpleQueue<hAV>();

		private SimpleQueue<hAV> largeBuffers = new SimpleQueue<hAV>();

		private OGI<hAV> otherBuffers = new OGI<hAV>();

		private long allocated = 0L;

		public hAd(int small, int medium, int large)
		{
			this.smallSize = small;
			this.mediumSize = medium;
			this.largeSize = large;
		}

		/// <summary>
		/// Tiers are tested in order, so with sizes 512, 4096 and 65536, a request of 1000 gets a
		/// 4096-byte buffer and a request of 100000 goes to RentOther.
		/// </summary>
		public hAV F(int size)
		{
			hAV buffer;
			if (size <= this.smallSize)
			{
				buffer = this.RentSmall();
			}
			else
			{
				if (size <= this.mediumSize)
				{
					buffer = this.RentMedium();
				}
				else
				{
					if (size <= this.largeSize)
					{
						buffer = this.RentLarge();
					}
					else
					{
						buffer = this.RentOther(size);
					}
				}
			}
			return buffer;
		}

		/// <summary>
		/// A buffer whose length matches no tier is kept only if it is longer than the medium size;
		/// any other buffer is not pooled and is left to the garbage collector.
		/// </summary>
		public void k(hAV buffer)
		{
			if (buffer != null)
			{
				if (buffer.A() == this.smallSize)
				{
					this.ReturnSmall(buffer);
				}
				else
				{
					if (buffer.A() == this.mediumSize)
					{
						this.ReturnMedium(buffer);
					}
					else
					{
						if (buffer.A() == this.largeSize)
						{
							this.ReturnLarge(buffer);
						}
						else
						{
							if (buffer.A() > this.mediumSize)
							{
								this.ReturnOther(buffer);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops every pooled buffer and zeroes the counter; buffers still rented keep a reference
		/// to this pool and are queued again when returned.
		/// </summary>
		public void r()
		{
			lock (this.syncRoot)
			{
				this.allocated = 0L;
				this.smallBuffers.v();
				this.mediumBuffers.v();
				this.largeBuffers.v();
				this.otherBuffers.Clear();
			}
		}

		private hAV RentSmall()
		{
			lock (this.syncRoot)
			{
				if (this.smallBuffers.r() > 0)
				{
					return this.smallBuffers.p();
				}
				else
				{
					this.allocated += this.smallSize;
					return new hAV(this.smallSize, this);
				}
			}
		}

		private void ReturnSmall(hAV buffer)
		{
			lock (this.syncRoot)
			{
				this.smallBuffers.e(buffer);
			}
		}

		private hAV RentMedium()
		{
			lock (this.syncRoot)
			{
				if (this.mediumBuffers.r() > 0)
				{
					return this.mediumBuffers.p();
				}
				else
				{
					this.allocated += this.mediumSize;
					return new hAV(this.mediumSize, this);
				}
			}
		}

		private void ReturnMedium(hAV buffer)
		{
			lock (this.syncRoot)
			{
				this.mediumBuffers.e(buffer);
			}
		}

		private hAV RentLarge()
		{
			lock (this.syncRoot)
			{
				if (this.largeBuffers.r() > 0)
				{
					return this.largeBuffers.p();
				}
				else
				{
					this.allocated += this.largeSize;
					return new hAV(this.largeSize, this);
				}
			}
		}

		private void ReturnLarge(hAV buffer)
		{
			lock (this.syncRoot)
			{
				this.largeBuffers.e(buffer);
			}
		}

		/// <summary>
		/// First fit: takes the first pooled buffer at least as long as the request, which may be
		/// much larger than what was asked for.
		/// </summary>
		private hAV RentOther(int size)
		{
			lock (this.syncRoot)
			{
				for (int index = 0; index < this.otherBuffers.fU(); index++)
				{
					hAV candidate = this.otherBuffers.US(index);
					if (size <= candidate.A())
					{
						this.otherBuffers.RemoveAt(index);
						return candidate;
					}
				}
				// New buffers of other sizes get a power-of-two length, so 100000 becomes 131072
				// and can later serve any request up to that size.
				int rounded = this.RoundUpToPowerOfTwo(size);
				this.allocated += rounded;
				return new hAV(rounded, this);
			}
		}

		private void ReturnOther(hAV buffer)
		{
			lock (this.syncRoot)
			{
				this.otherBuffers.Add(buffer);
			}
		}

		/// <summary>
		/// Spreads the highest set bit of value - 1 into all lower bits, then adds one: 5000 gives
		/// 4999, then 8191, then 8192. Exact powers of two come back unchanged. Above 2^30 the
		/// increment wraps to int.MinValue, and the array allocation that follows throws.
		/// </summary>
		private int RoundUpToPowerOfTwo(int value)
		{
			value--;
			value |= value >> 1;
			value |= value >> 2;
			value |= value >> 4;
			value |= value >> 8;
			value |= value >> 16;
			return ++value;
		}
	}
}

/*
 * Pools CiN byte buffers in three fixed-size tiers plus a list of larger ones, all under one lock.
 * P picks the first tier that fits, reusing a queued buffer or allocating one; buffers come back
 * through b, usually via CiN.R, which clears the count and then hands the buffer to its owner.
 */
namespace rcp240Y
{
	internal class Ciw
	{
		/// <summary>Small buffer block size, in bytes</summary>
		private readonly int smallBufferSize;

		/// <summary>Large buffer block size, in bytes</summary>
		private readonly int largeBufferSize;

		/// <summary>Large-large buffer block size, in bytes</summary>
		private readonly int largeLargeBufferSize;

		/// <summary>Lock object for the buffer pools</summary>
		private readonly object syncRoot = new object ();

		/// <summary>Buffer pool with small buffers</summary>
		private Cid<CiN> smallBuffers = new Cid<CiN> ();

		/// <summary>Buffer pool with large buffers</summary>
		private Cid<CiN> largeBuffers = new Cid<CiN> ();

		/// <summary>Buffer pool with large-large buffers</summary>
		private Cid<CiN> largeLargeBuffers = new Cid<CiN> ();

		/// <summary>Buffers bigger than the large-large block size</summary>
		private KJV<CiN> oversizedBuffers = new KJV<CiN> ();

		/// <summary>The memory allocated for buffers, in bytes</summary>
		private long memoryUsage = 0L;

		/// <summary>
		/// The checks in P assume small &lt;= large &lt;= largeLarge; every pool starts empty and
		/// fills on demand.
		/// </summary>
		public Ciw (int smallBufferSize, int largeBufferSize, int largeLargeBufferSize)
		{
			this.smallBufferSize = smallBufferSize;
			this.largeBufferSize = largeBufferSize;
			this.largeLargeBufferSize = largeLargeBufferSize;
		}

		/// <summary>
		/// With tiers 1024, 8192 and 65536, P(5000) gets an 8192-byte buffer and P(70000) takes the
		/// oversized path.
		/// </summary>
		public CiN P (int size)
		{
			CiN buffer;

			if (size <= smallBufferSize) {
				buffer = TakeSmallBuffer ();
			} else if (size <= largeBufferSize) {
				buffer = TakeLargeBuffer ();
			} else if (size <= largeLargeBufferSize) {
				buffer = TakeLargeLargeBuffer ();
			} else {
				buffer = TakeOversizedBuffer (size);
			}

			return buffer;
		}

		/// <summary>
		/// Matching is by capacity; a capacity equal to no tier and not above largeBufferSize is
		/// not pooled. A buffer returned twice is queued twice and can later go to two callers.
		/// </summary>
		public void b (CiN buffer)
		{
			if (buffer == null) {
				return;
			}

			if (buffer.Y () == smallBufferSize) {
				ReturnSmallBuffer (buffer);
			} else if (buffer.Y () == largeBufferSize) {
				ReturnLargeBuffer (buffer);
			} else if (buffer.Y () == largeLargeBufferSize) {
				ReturnLargeLargeBuffer (buffer);
			} else if (buffer.Y () > largeBufferSize) {
				ReturnOversizedBuffer (buffer);
			}
		}

		/// <summary>
		/// Each tier taker reuses the oldest queued buffer or allocates a new one; memoryUsage only
		/// grows and is never reduced on return.
		/// </summary>
		private CiN TakeSmallBuffer ()
		{
			lock (syncRoot) {
				if (smallBuffers.Nc () > 0) {
					return smallBuffers.NJ ();
				}

				memoryUsage += smallBufferSize;

				return new CiN (smallBufferSize, this);
			}
		}

		private void ReturnSmallBuffer (CiN buffer)
		{
			lock (syncRoot) {
				smallBuffers.X (buffer);
			}
		}

		private CiN TakeLargeBuffer ()
		{
			lock (syncRoot) {
				if (largeBuffers.Nc () > 0) {
					return largeBuffers.NJ ();
				}

				memoryUsage += largeBufferSize;

				return new CiN (largeBufferSize, this);
			}
		}

		private void ReturnLargeBuffer (CiN buffer)
		{
			lock (syncRoot) {
				largeBuffers.X (buffer);
			}
		}

		private CiN TakeLargeLargeBuffer ()
		{
			lock (syncRoot) {
				if (largeLargeBuffers.Nc () > 0) {
					return largeLargeBuffers.NJ ();
				}

				memoryUsage += largeLargeBufferSize;

				return new CiN (largeLargeBufferSize, this);
			}
		}

		private void ReturnLargeLargeBuffer (CiN buffer)
		{
			lock (syncRoot) {
				largeLargeBuffers.X (buffer);
			}
		}

		/// <summary>
		/// First fit: with 2097152 and 8388608 listed, a 3000000 request skips the first and
		/// removes the second.
		/// </summary>
		private CiN TakeOversizedBuffer (int size)
		{
			lock (syncRoot) {
				for (int index = 0; index < oversizedBuffers.mB (); index++) {
					CiN buffer = oversizedBuffers.fQ (index);

					if (size <= buffer.Y ()) {
						oversizedBuffers.RemoveAt (index);

						return buffer;
					}
				}

				int bufferSize = RoundUpToPowerOfTwo (size);
				memoryUsage += bufferSize;

				return new CiN (bufferSize, this);
			}
		}

		private void ReturnOversizedBuffer (CiN buffer)
		{
			lock (syncRoot) {
				oversizedBuffers.Add (buffer);
			}
		}

		/// <summary>
		/// Spreads the highest set bit downward, then adds one: 100000 gives 99999, then 131071,
		/// then 131072, and exact powers stay the same. Above 2^30 it wraps to int.MinValue, and
		/// allocating that throws.
		/// </summary>
		private int RoundUpToPowerOfTwo (int value)
		{
			value--;
			value |= value >> 1;
			value |= value >> 2;
			value |= value >> 4;
			value |= value >> 8;
			value |= value >> 16;
			value++;

			return value;
		}
	}
}
